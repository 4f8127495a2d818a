using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using VELNELIA.VALDEZO;
using Xunit;

namespace Tests
{
    // The load job: Manager.Load through NetDataManager against the data server stand-in, the offline
    // start from the cache, the load error dialog and a Load without projectID.
    public class LoadTests
    {
        [Fact]
        public void LoadRaisesProgressToOneAndAppliesTheServerData()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                var progress = new List<float>();
                Manager.downloadProgressEvent += progress.Add;
                s.Send(server.LoadLine());
                Assert.True(s.WaitFor("unityLoadDone"), "no unityLoadDone");
                Assert.True(Manager.isDone);
                Assert.Contains(progress, p => p > 0 && p < 1);
                Assert.All(progress, p => Assert.InRange(p, 0f, 1f));
                Assert.Equal(1f, progress.Last());
                Assert.False(NetDataManager.offline);
                Assert.NotNull(Manager.main);

                var a = Data.GetRoomTypeData("A");
                var b = Data.GetRoomTypeData("B");
                Assert.Equal(new object[] { "3室2厅", "89", 12 }, new object[] { a.format, a.area, a.browseNumber });
                Assert.Equal(new object[] { "2室2厅", "72", 5 }, new object[] { b.format, b.area, b.browseNumber });
                // The rooms' data comes in after the room types, in the background.
                Assert.True(EngineLoop.RunUntil(() => Data.GetRoomData("1#-1-202-B").id == "1001-202", 10), "no room data");
                Assert.Equal(123.46f, Data.GetRoomData("1#-1-101-A").price, 3);
                Assert.Equal(100.2f, Data.GetRoomData("1#-1-202-B").price, 3);
                Assert.Equal("location.png", Manager.locationMap);
            }
        }

        [Fact]
        public void WithTheServerStoppedTheCachedProjectLoadsOffline()
        {
            string line;
            using (var server = new DataServer())
            using (var s = new Session())
            {
                line = server.LoadLine();
                s.Send(line);
                Assert.True(s.WaitFor("unityLoadDone"), "no unityLoadDone online");
            }
            using (var s = new Session())
            {
                s.Send(line);
                Assert.True(s.WaitFor("unityLoadDone"), "no unityLoadDone offline");
                Assert.True(NetDataManager.offline);
                Assert.True(NetDataManager.canOfflineLoad);
                Assert.NotNull(Manager.main);
                Assert.Equal(2, Data.roomTypeDatas.Count);
            }
        }

        // The options file and the bundles are found again only if their hashed names are the same
        // in the next process: the MD5 (hex) of the name followed by the project id.
        [Fact]
        public void CacheNamesAreTheSameInEveryProcess()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Session).TypeHandle); // the tests' cache folder
            var init = Cache.Init("1001");
            while (init.MoveNext()) { }
            Assert.Equal("BCF53E6EF1B7D6BEE7C4243AB0F70707/0D3C70EBD7BEC969273EB5C8D6D34E45", Cache.EncryptPath("AssetBundles/Main"));
            Assert.Equal("07884DE1232D60B1C0689ECD4979B57D", Cache.EncryptPath("Config"));
        }

        // A request that fails once and then succeeds on UWWW's own retry reports no error to those
        // waiting on WaitComplete (getVersion would otherwise start offline).
        [Fact]
        public void ARetryThatSucceedsLeavesNoError()
        {
            int port = DataServer.FreePort(), count = 0;
            var listener = new System.Net.HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = listener.GetContext();
                        ctx.Response.StatusCode = ++count == 1 ? 500 : 200;
                        var body = System.Text.Encoding.UTF8.GetBytes("answer " + count);
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                using (var s = new Session())
                {
                    var www = new UWWW("http://127.0.0.1:" + port + "/unity3d/getVersion.action");
                    bool done = false;
                    UCoroutine.Start(Wait(www, () => done = true));
                    Assert.True(EngineLoop.RunUntil(() => done, 10), "no WaitComplete");
                    Assert.Equal(new object[] { 2, "", "answer 2" }, new object[] { count, www.error, www.text });
                }
            }
            finally { listener.Close(); }
        }

        static System.Collections.IEnumerator Wait(UWWW www, Action done)
        {
            yield return www.WaitComplete();
            done();
        }

        // A project the server knows without its files: the load error dialog comes up; OK tries the
        // load again (the dialog comes back); Cancel, or an Unload while it waits, ends the load and
        // the program goes on.
        [Theory]
        [InlineData("MessageReceiver DisplayDialogReturn 3")]
        [InlineData("MessageReceiver Unload")]
        public void LoadErrorDialogRetriesOnOkAndEndsTheLoadOnCancelOrUnload(string end)
        {
            string root = Path.Combine(Path.GetTempPath(), "valdezo-load-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "1002"));
            File.WriteAllText(Path.Combine(root, "1002", "getVersion.json"), "{\"version\":\"1\",\"unityVersion\":\"2.1\",\"chooseFlag\":\"1\",\"vrFlag\":\"0\"}");
            int port = DataServer.FreePort();
            var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "DataServer.dll")}\" {port} \"{root}\"")
            { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
            try
            {
                server.ErrorDataReceived += (o, e) => { };
                server.BeginErrorReadLine();
                Assert.StartsWith("listening", server.StandardOutput.ReadLine());
                using (var s = new Session())
                {
                    s.Send("MessageReceiver Load {\"projectID\":\"1002\",\"projectName\":\"P\",\"dataServer\":\"http://127.0.0.1:" + port +
                        "\",\"mobileNetworkDownload\":\"1\",\"userID\":\"2001\",\"userType\":\"2\",\"portraitWidth\":\"720\",\"portraitHeight\":\"1280\"}");
                    Assert.True(s.WaitFor("unityDisplayDialog"), "no dialog");
                    Assert.StartsWith("unityDisplayDialog 初始化出错", s.activity.calls.Last());
                    s.Send("MessageReceiver DisplayDialogReturn 2");
                    Assert.True(s.WaitFor("unityDisplayDialog"), "OK did not load again");
                    s.Send(end);
                    // The answer must not keep the frame from ending: the frames run on a thread with a time limit.
                    bool running = false;
                    var frames = new Thread(() =>
                    {
                        s.Frames(10);
                        s.Send("MessageReceiver Landscape");
                        running = s.WaitFor("unityLandscape", 10) && (!end.EndsWith("Unload") || s.WaitFor("unityUnloadDone", 10));
                    }) { IsBackground = true };
                    frames.Start();
                    Assert.True(frames.Join(TimeSpan.FromSeconds(20)) && running, "the program stopped after " + end);
                    Assert.False(Manager.isDone);
                    Assert.DoesNotContain("unityLoadDone", s.activity.calls);
                }
            }
            finally
            {
                server.Kill();
                server.WaitForExit(5000);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void LoadWithoutProjectIDLogsAnErrorAndLoadsNothing()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                var errors = new List<string>();
                Action<LogType, string> log = (t, m) => { if (t == LogType.Error || t == LogType.Exception) errors.Add(m); };
                UnityEngine.Debug.onLog += log;
                try
                {
                    s.Send(server.LoadLine().Replace("\"projectID\":\"1001\",", ""));
                    s.Frames(30);
                }
                finally { UnityEngine.Debug.onLog -= log; }
                Assert.Contains(errors, m => m.Contains("projectID"));
                Assert.True(string.IsNullOrEmpty(Manager.projectID));
                Assert.Null(Manager.main);
                Assert.DoesNotContain(s.activity.calls, c => c.StartsWith("unityLoadDone") || c.StartsWith("unityDisplayDialog"));
            }
        }
    }
}
