using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using VELNELIA.VALDEZO;
using Xunit;

// The options job's "next run": `dotnet Tests.dll` with DOTNET_STARTUP_HOOKS naming this assembly runs
// this before the (empty) test program's Main. UTILITY_TESTS_RUN is "projectID|key to read|key to set|value".
internal class StartupHook
{
    public static void Initialize()
    {
        string job = Environment.GetEnvironmentVariable("UTILITY_TESTS_RUN");
        if (job == null) return;
        string[] a = job.Split('|');
        for (IEnumerator e = Cache.Init(a[0]); e.MoveNext();) { }
        Console.WriteLine("[" + Config.GetOption(a[1]) + "]");
        Config.SetOption(a[2], a[3]);
    }
}

namespace Tests
{
    // The program's utilities through their public calls: options, cache, LZMA, LZW, Loom, UCoroutine, UDictionary.
    public class UtilityTests
    {
        static UtilityTests()
        {
            // The cache and options of this test run go to the harness's folder.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Session).TypeHandle);
        }

        static void Init(string projectID)
        {
            for (IEnumerator e = Cache.Init(projectID); e.MoveNext();) { }
        }

        static string NextRun(string job)
        {
            var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Tests.dll") + "\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            psi.Environment["DOTNET_STARTUP_HOOKS"] = Path.Combine(AppContext.BaseDirectory, "Tests.dll");
            psi.Environment["UTILITY_TESTS_RUN"] = job;
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(30000), "the next run did not end");
                Assert.True(p.ExitCode == 0, err.Result);
                return output.Trim();
            }
        }

        // Options live in the cache's "Config" file as an encoded string dictionary; a key asked for and
        // missing is stored empty; what one run sets the next run reads, and back.
        [Fact]
        public void OptionsAreKeptInTheConfigFileAcrossRuns()
        {
            string project = "u8opt" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Init(project);
            Assert.False(Cache.Exists("Config"));
            Assert.Equal("", Config.GetOption("offline"));
            Assert.True(Cache.Exists("Config"));
            Config.SetOption("version", "3");
            Config.SetOption("tips", "一,二");
            Config.SetOption("version", "4");
            Assert.Equal("4", Config.GetOption("version"));
            Assert.Equal("一,二", Config.GetOption("tips"));
            string json = Cache.ReadText("Config");
            var stored = JsonMapper.ToObject<Dictionary<string, string>>(json);
            Assert.Equal(new[] { "offline", "tips", "version" }, stored.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal("", stored["offline"]);
            Assert.DoesNotContain("version", File.ReadAllText(Path.Combine(Cache.path, Cache.EncryptPath("Config"))));

            Assert.Equal("[4]", NextRun(project + "|version|fromNext|yes"));
            Assert.Equal("yes", Config.GetOption("fromNext"));
            Assert.Equal("", Config.GetOption("unknown"));
        }

        // Files under temporaryCachePath/AssetBundles/<projectID>, names hashed segment by segment.
        [Fact]
        public void CacheWritesReadsAndForgetsFilesPerProject()
        {
            Init("u8a");
            Assert.Equal(Application.temporaryCachePath + "/AssetBundles/u8a", Cache.path);
            Cache.Clear();
            Cache.Write("AssetBundles/Main", new byte[] { 1, 2, 3, 4, 5 });
            Cache.Write("AssetBundles/Data", new byte[] { 7 });
            Cache.Write("note", "hello 世界");
            long length;
            Assert.True(Cache.Exists("AssetBundles/Main", out length));
            Assert.Equal(5, length);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, Cache.Read("AssetBundles/Main"));
            Assert.Equal("hello 世界", Cache.ReadText("note"));
            Assert.NotEqual("hello 世界", Encoding.UTF8.GetString(Cache.Read("note")));
            string hashed = Cache.EncryptPath("AssetBundles/Main");
            Assert.Equal(2, hashed.Split('/').Length);
            Assert.DoesNotContain("Main", hashed);
            Assert.True(File.Exists(Cache.path + "/" + hashed));
            Assert.StartsWith(Cache.EncryptPath("AssetBundles", false) + "/", hashed);
            byte[] bytes;
            Assert.True(Cache.TryRead("AssetBundles/Data", out bytes));
            Assert.Equal(new byte[] { 7 }, bytes);

            Init("u8b");
            Assert.False(Cache.Exists("AssetBundles/Main", out length));
            Assert.Equal(0, length);
            Assert.False(Cache.TryRead("AssetBundles/Main", out bytes));
            Assert.Empty(bytes);
            Assert.Throws<FileNotFoundException>(() => Cache.Read("AssetBundles/Main"));

            Init("u8a");
            Cache.Delete("AssetBundles/Main");
            Cache.Delete("AssetBundles/Main");
            Assert.False(Cache.Exists("AssetBundles/Main"));
            Assert.True(Cache.Exists("AssetBundles/Data"));
            Cache.Clear("AssetBundles");
            Assert.False(Cache.Exists("AssetBundles/Data"));
            Assert.True(Cache.Exists("note"));
            Cache.Clear();
            Assert.False(Cache.Exists("note"));
            Assert.True(Directory.Exists(Cache.path));
        }

        // Compress gives 5 property bytes, the 8-byte length and the data, and no more; Decompress, file to
        // file, gives back the input; broken data fails.
        [Fact]
        public void LzmaCompressedBytesDecompressFromFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "u8lzma" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string packed = Path.Combine(dir, "in.lzma"), unpacked = Path.Combine(dir, "out");
                var inputs = new[] { new byte[0], Encoding.UTF8.GetBytes("{\"a\":\"aaaaaaaa\",\"b\":\"房型\"}"), Enumerable.Range(0, 300000).Select(i => (byte)(i * 7 % 251)).ToArray() };
                foreach (byte[] input in inputs)
                {
                    byte[] c = LZMA.Compress(input);
                    Assert.Equal(new byte[] { 0x5D, 0, 0, 0x40, 0 }, c.Take(5));
                    Assert.Equal(input.Length, BitConverter.ToInt64(c, 5));
                    Assert.True(c.Length < 13 + input.Length / 2 + 32, "compressed size " + c.Length);
                    File.WriteAllBytes(packed, c);
                    LZMA.Decompress(packed, unpacked);
                    Assert.Equal(input, File.ReadAllBytes(unpacked));
                }
                byte[] bad = LZMA.Compress(inputs[2]);
                for (int i = 13; i < bad.Length; i++) bad[i] ^= 0x5A;
                File.WriteAllBytes(packed, bad);
                Assert.Throws<InvalidDataException>(() => LZMA.Decompress(packed, unpacked));
            }
            finally { Directory.Delete(dir, true); }
        }

        // Codes 0..255 are the characters themselves, new ones count up from 256; text goes in as its UTF-8
        // bytes, so Chinese text round-trips too.
        [Fact]
        public void LzwRoundTripsTextWideCharactersToo()
        {
            List<int> codes = LZW.Compress("TOBEORNOTTOBEORTOBEORNOT");
            Assert.Equal(new[] { 84, 79, 66, 69, 79, 82, 78, 79, 84, 256, 258, 260, 265, 259, 261, 263 }, codes);
            Assert.Equal("TOBEORNOTTOBEORTOBEORNOT", LZW.Decompress(codes));
            foreach (string text in new[] { "{\"name\":\"aaaaaaaaaaaaaaaa\",\"floors\":[1,2,3]}", "ÿÿÿÿÿÿ", "x", "ab中", "{\"modeFormat\":\"3室2厅\"}" })
                Assert.Equal(text, LZW.Decompress(LZW.Compress(text)));
            Assert.Empty(LZW.Compress(""));
        }

        // RunOnUnity from another thread runs on the frame loop's thread at the next frame, or after its
        // delay; RunAsync runs off it.
        [Fact]
        public void LoomRunsOnTheFrameLoopAndOnThePool()
        {
            EngineLoop.Reset();
            try
            {
                // The engine stand-in's reset destroys an earlier test's Loom, so one is placed as its Awake allows.
                new GameObject("Loom").AddComponent<Loom>();
                EngineLoop.Step();
                int loopThread = Thread.CurrentThread.ManagedThreadId;
                var ran = new List<bool>();
                var worker = new Thread(() => Loom.RunOnUnity(() => ran.Add(Thread.CurrentThread.ManagedThreadId == loopThread)));
                worker.Start();
                worker.Join();
                Assert.Empty(ran);
                EngineLoop.Step();
                Assert.Equal(new[] { true }, ran);
                // With a delay from another thread, it runs once the frame clock has passed it.
                Exception thrown = null;
                var delayer = new Thread(() => { try { Loom.RunOnUnity(() => ran.Add(true), 0.5f); } catch (Exception e) { thrown = e; } });
                delayer.Start();
                delayer.Join();
                Assert.Null(thrown);
                EngineLoop.Step();
                Assert.Single(ran);
                Assert.True(EngineLoop.RunUntil(() => ran.Count == 2, 5), "the delayed action never runs");

                int asyncThread = 0;
                Loom.RunAsync(() => asyncThread = Thread.CurrentThread.ManagedThreadId);
                Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref asyncThread) != 0, 10000));
                Assert.NotEqual(loopThread, asyncThread);
            }
            finally { EngineLoop.Reset(); }
        }

        static IEnumerator Steps(List<string> log, string name, int frames)
        {
            log.Add(name + "<");
            for (int i = 0; i < frames; i++) yield return null;
            log.Add(name + ">");
        }

        // Start runs a routine on the frame loop, Stop ends one, StopAll ends every one; an instance runs
        // its queued routines one at a time, Priority putting one first without running it twice.
        [Fact]
        public void UCoroutineStartsStopsAndQueues()
        {
            EngineLoop.Reset();
            try
            {
                var log = new List<string>();
                Coroutine a = UCoroutine.Start(Steps(log, "a", 3));
                UCoroutine.Start(Steps(log, "b", 3));
                UCoroutine.Stop(a);
                UCoroutine.Stop(null);
                for (int i = 0; i < 5; i++) EngineLoop.Step();
                Assert.Equal(new[] { "a<", "b<", "b>" }, log);

                log.Clear();
                UCoroutine.Start(Steps(log, "c", 2));
                UCoroutine.Start(Steps(log, "d", 2));
                UCoroutine.StopAll();
                for (int i = 0; i < 4; i++) EngineLoop.Step();
                Assert.Equal(new[] { "c<", "d<" }, log);

                log.Clear();
                var queue = new UCoroutine();
                CoroutineCallback q1 = () => Steps(log, "q1", 2), q2 = () => Steps(log, "q2", 2), q3 = () => Steps(log, "q3", 1);
                queue.Add(q1);
                queue.Add(q2);
                queue.Add(q3);
                Assert.True(queue.isRunning);
                queue.Priority(q3);
                queue.Priority(q3);
                queue.Priority(() => Steps(log, "p", 1));
                Assert.True(EngineLoop.RunUntil(() => !queue.isRunning, 5));
                Assert.Equal(new[] { "q1<", "q1>", "p<", "p>", "q3<", "q3>", "q2<", "q2>" }, log);

                // A queue whose loop StopAll halted starts a loop again at its next Add.
                log.Clear();
                queue.Add(() => Steps(log, "s", 3));
                UCoroutine.StopAll();
                queue.Add(q3);
                Assert.True(EngineLoop.RunUntil(() => !queue.isRunning, 5));
                Assert.Equal(new[] { "s<", "q3<", "q3>" }, log);
            }
            finally { EngineLoop.Reset(); }
        }

        // Reset makes the heading the device faces the view's straight ahead from the next read on; the tilt
        // stays.
        [Fact]
        public void GyroResetRecentersTheHeading()
        {
            EngineLoop.Reset();
            try
            {
                Gyro.Init();
                // The attitude that reads as the base turned by a given rotation.
                Func<Quaternion, Quaternion> attitude = turn => { Quaternion raw = Quaternion.Euler(-90, 0, 0) * turn; return new Quaternion(raw.x, raw.y, -raw.z, -raw.w); };
                // Upright facing on is straight ahead (this read also ends a recenter that a VR exit left).
                Input.gyro.attitude = attitude(Quaternion.identity);
                Assert.True(Vector3.Distance(Gyro.rotation * Vector3.forward, Vector3.forward) < 1e-3f);
                // Tilted 10 down and turned 40.
                Input.gyro.attitude = attitude(Quaternion.Euler(10, 40, 0));
                Assert.InRange(Gyro.rotation.eulerAngles.y, 39.9f, 40.1f);
                Gyro.Reset();
                Assert.InRange(Gyro.rotation.eulerAngles.y, 39.9f, 40.1f);
                Assert.True(Vector3.Distance(Gyro.rotation * Vector3.forward, Quaternion.Euler(10, 0, 0) * Vector3.forward) < 1e-3f);
            }
            finally { EngineLoop.Reset(); }
        }

        // A step queued while a run ends (its unused assets unloading) is run by that run.
        [Fact]
        public void LoadingRunsAStepQueuedAsItsRunEnds()
        {
            EngineLoop.Reset();
            CoroutineCallback start = Loading.loadStartEvent, end = Loading.loadEndEvent;
            Loading.loadStartEvent = Loading.loadEndEvent = null;
            try
            {
                var log = new List<string>();
                Loading.Clear();
                Loading.Load(() => Steps(log, "a", 0));
                EngineLoop.Step();
                Loading.Load(() => Steps(log, "b", 0));
                Assert.True(EngineLoop.RunUntil(() => !Loading.isLoading, 5));
                Assert.Equal(new[] { "a<", "a>", "b<", "b>" }, log);
            }
            finally { Loading.loadStartEvent = start; Loading.loadEndEvent = end; Loading.Clear(); EngineLoop.Reset(); }
        }

        // Each enabled Lightmap holds the slot of its textures, and the slot empties when its last user goes,
        // also when an object comes back to another slot because its old one was taken meanwhile.
        [Fact]
        public void LightmapSlotsEmptyWhenTheirLastUserGoes()
        {
            EngineLoop.Reset();
            LightmapSettings.lightmaps = new LightmapData[0];
            try
            {
                Func<string, Lightmap> make = name =>
                {
                    var go = new GameObject(name);
                    go.SetActive(false);
                    var l = go.AddComponent<Lightmap>();
                    l.far = new Texture2D(1, 1);
                    return l;
                };
                Lightmap a = make("a"), b = make("b");
                a.gameObject.SetActive(true);
                a.gameObject.SetActive(false);
                b.gameObject.SetActive(true);
                a.gameObject.SetActive(true);
                Assert.Equal(1, a.GetComponent<MeshRenderer>().lightmapIndex);
                a.gameObject.SetActive(false);
                b.gameObject.SetActive(false);
                Assert.All(LightmapSettings.lightmaps, d => Assert.Null(d.lightmapFar));
            }
            finally { LightmapSettings.lightmaps = new LightmapData[0]; EngineLoop.Reset(); }
        }

        // A Size's two hidden label objects go when it is disabled, so enabling it again makes no more.
        [Fact]
        public void SizeLabelsGoWithTheSizeWhenItIsDisabled()
        {
            EngineLoop.Reset();
            try
            {
                var size = new GameObject("Size").AddComponent<Size>();
                string id = size.GetInstanceID().ToString();
                Func<int> labels = () => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith(id));
                Assert.Equal(2, labels());
                size.gameObject.SetActive(false);
                size.gameObject.SetActive(true);
                Assert.Equal(2, labels());
                size.enabled = false;
                Assert.Equal(0, labels());
            }
            finally { EngineLoop.Reset(); }
        }

        // The two-list dictionary as the room groups, type boxes and builds use it: keys and values stay
        // paired through insert, remove and a range with a key already present; a value finds its key.
        [Fact]
        public void UDictionaryKeepsKeysAndValuesPaired()
        {
            EngineLoop.Reset();
            try
            {
                var boxes = new UDictionaryGameObject();
                GameObject g1 = new GameObject("g1"), g2 = new GameObject("g2"), g3 = new GameObject("g3");
                boxes.Add("x", g1);
                boxes.Add("y", g2);
                Assert.Equal("y", boxes[g2]);
                boxes[g2] = "z";
                boxes.Insert(1, new MKeyValuePair<string, GameObject>("i", g3));
                Assert.Equal(new[] { "x", "i", "z" }, boxes.keys);
                Assert.Equal(new[] { g1, g3, g2 }, boxes.values);
                Assert.Throws<ArgumentException>(() => boxes.Add("i", g1));
                Assert.True(boxes.Remove("i"));
                Assert.False(boxes.Remove("i"));
                Assert.Equal(new[] { "x", "z" }, boxes.keys);
                Assert.Equal(new[] { g1, g2 }, boxes.values);

                var more = new UDictionaryGameObject();
                more.Add("z", g1);
                more.Add("v", g3);
                boxes.AddRange(more);
                Assert.Equal(new[] { "x", "z", "v" }, boxes.keys);
                Assert.Equal(new[] { g1, g2, g3 }, boxes.values);
            }
            finally { EngineLoop.Reset(); }
        }
    }
}
