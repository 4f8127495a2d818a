// Stand-in for the project's HTTP data server: answers the endpoints that src/ calls from a folder
// of projects. Layout of <projectsFolder>:
//   <projectId>/getVersion.json     { "version", "unityVersion", "chooseFlag", "vrFlag" }
//   <projectId>/loadModeInfo.json   { "data": [ room types: modeId, modeName, modeFormat, area, scanCount, fileName, mode3dFlag, modeFloor ] }
//   <projectId>/loadRoomInfo.json   { "addressFile", "data": [ rooms: roomId, mansionNo, unitNo, roomNo, modeId, area, price, scanCount ] }
//   <projectId>/bundles/<name>      asset bundles (file sizes make loadFileInfo's answer)
//   <projectId>/files/<name>        images: location map, plans
//   users/<userId>/<image>          a user's avatar (personHome's headName is its file name)
//   getTips.json                    { "tips": "a,b,c" }
// Each JSON answer starts with "operFlag": "1000" unless the file sets its own. An unknown
// endpoint, project, user or file answers 404.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

static class DataServer
{
    static string s_Root;
    // Views counted by addScanCount since the start, keyed "<projectId>/<modeId>".
    static readonly ConcurrentDictionary<string, int> s_ScanCounts = new ConcurrentDictionary<string, int>();
    static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out int port) || !Directory.Exists(args[1]))
        {
            Console.Error.WriteLine("usage: DataServer <port> <projectsFolder>");
            return 1;
        }
        s_Root = Path.GetFullPath(args[1]);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("listening " + port);
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        int status = 200;
        string type = "application/json; charset=utf-8";
        string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
        NameValueCollection fields = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
        byte[] body;
        try
        {
            if (ctx.Request.HasEntityBody)
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
            object answer = Answer(path, fields);
            if (answer is string file)
            {
                body = File.ReadAllBytes(file);
                type = file.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : file.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ? "image/jpeg" : "application/octet-stream";
            }
            else
                body = Encoding.UTF8.GetBytes(((JsonNode)answer).ToJsonString(s_Json));
        }
        catch (Exception e)
        {
            status = e is FileNotFoundException || e is DirectoryNotFoundException ? 404 : 500;
            type = "text/plain; charset=utf-8";
            body = Encoding.UTF8.GetBytes(e.Message);
        }
        Console.Error.WriteLine("{0} /{1} {2} -> {3}", ctx.Request.HttpMethod, path, string.Join("&", fields.AllKeys.Select(k => k + "=" + fields[k])), status);
        try
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
        catch (HttpListenerException) { }
    }

    // A JSON node to send, or the path of a file to send as it is.
    static object Answer(string path, NameValueCollection f)
    {
        switch (path)
        {
            case "user/appLogin.action":
                return Ok(null);
            case "common/getTips.action":
                return Ok(ReadObject(Path.Combine(s_Root, "getTips.json")));
            case "unity3d/getVersion.action":
                return Ok(ReadObject(Path.Combine(Project(f["projectId"]), "getVersion.json")));
            case "unity3d/loadFileInfo.action":
                var list = new JsonArray();
                foreach (string file in Directory.GetFiles(Path.Combine(Project(f["projectId"]), "bundles")).OrderBy(x => x, StringComparer.Ordinal))
                    list.Add(new JsonObject { ["name"] = Path.GetFileName(file), ["size"] = new FileInfo(file).Length });
                return Ok(new JsonObject { ["data"] = list });
            case "unity3d/loadModeInfo.action":
                string id = f["projectId"];
                JsonObject modes = ReadObject(Path.Combine(Project(id), "loadModeInfo.json"));
                foreach (JsonNode mode in modes["data"].AsArray())
                    if (s_ScanCounts.TryGetValue(id + "/" + mode["modeId"], out int views))
                        mode["scanCount"] = (int.Parse(mode["scanCount"].ToString()) + views).ToString();
                return Ok(modes);
            case "unity3d/loadRoomInfo.action":
                return Ok(ReadObject(Path.Combine(Project(f["projectId"]), "loadRoomInfo.json")));
            case "unity3d/addScanCount.action":
                s_ScanCounts.AddOrUpdate(ProjectOfMode(f["modeId"]) + "/" + f["modeId"], 1, (k, n) => n + 1);
                return Ok(null);
            case "user/personHome.action":
                string head = Directory.GetFiles(Folder(Path.Combine(s_Root, "users"), f["userId"])).Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault();
                return Ok(new JsonObject { ["headName"] = head ?? "0" });
            case "common/download.action":
                return Download(f);
        }
        throw new FileNotFoundException("no endpoint /" + path);
    }

    // mediaType 1 is an asset bundle of project downloadId (downloadType then holds the data
    // version, which every bundle of the folder shares); mediaType 0 is an image whose
    // downloadType says what downloadId names: 0 location map (a project), 1 plan (a room type's
    // modeId), 2 avatar (a user).
    static string Download(NameValueCollection f)
    {
        string id = f["downloadId"], name = f["fileName"];
        if (f["mediaType"] == "1")
            return FileIn(Path.Combine(Project(id), "bundles"), name);
        if (f["mediaType"] == "0")
            switch (f["downloadType"])
            {
                case "0": return FileIn(Path.Combine(Project(id), "files"), name);
                case "1": return FileIn(Path.Combine(Project(ProjectOfMode(id)), "files"), name);
                case "2": return FileIn(Folder(Path.Combine(s_Root, "users"), id), name);
            }
        throw new FileNotFoundException("unknown download mediaType " + f["mediaType"] + " downloadType " + f["downloadType"]);
    }

    static JsonObject Ok(JsonObject content)
    {
        var answer = new JsonObject { ["operFlag"] = "1000" };
        if (content != null)
            foreach (var kv in content)
                answer[kv.Key] = kv.Value?.DeepClone();
        return answer;
    }

    static JsonObject ReadObject(string file)
    {
        if (!File.Exists(file))
            throw new FileNotFoundException("missing " + Path.GetFileName(file));
        return JsonNode.Parse(File.ReadAllText(file)).AsObject();
    }

    static bool IsName(string name)
    {
        return !string.IsNullOrEmpty(name) && name == Path.GetFileName(name) && name != "." && name != "..";
    }

    static string Project(string id)
    {
        if (!IsName(id) || !File.Exists(Path.Combine(s_Root, id, "getVersion.json")))
            throw new FileNotFoundException("unknown project " + id);
        return Path.Combine(s_Root, id);
    }

    static string Folder(string parent, string name)
    {
        if (!IsName(name) || !Directory.Exists(Path.Combine(parent, name)))
            throw new FileNotFoundException("no folder " + Path.GetFileName(parent) + "/" + name);
        return Path.Combine(parent, name);
    }

    static string FileIn(string folder, string name)
    {
        if (!IsName(name) || !File.Exists(Path.Combine(folder, name)))
            throw new FileNotFoundException("unknown file " + name);
        return Path.Combine(folder, name);
    }

    // The project whose loadModeInfo.json holds a room type with this modeId.
    static string ProjectOfMode(string modeId)
    {
        foreach (string dir in Directory.GetDirectories(s_Root).OrderBy(x => x, StringComparer.Ordinal))
        {
            string file = Path.Combine(dir, "loadModeInfo.json");
            if (File.Exists(Path.Combine(dir, "getVersion.json")) && File.Exists(file)
                && ReadObject(file)["data"].AsArray().Any(m => m["modeId"]?.ToString() == modeId))
                return Path.GetFileName(dir);
        }
        throw new FileNotFoundException("unknown modeId " + modeId);
    }
}
