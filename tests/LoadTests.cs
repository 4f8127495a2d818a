using System;
using System.Collections.Generic;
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
                // Every value the load raises is kept in order, so the last one can be checked to
                // be exactly 1 and all of them to lie within 0..1.
                var progress = new List<float>();
                Manager.downloadProgressEvent += progress.Add;
                s.Send(server.LoadLine());
                Assert.True(s.WaitFor("unityLoadDone"), "no unityLoadDone");
                Assert.True(Manager.isDone);
                // A value strictly between 0 and 1 shows progress was reported during the load and
                // not only at its end.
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
                // The prices are compared to three decimal places, so float rounding of values
                // such as 123.46 does not fail the check.
                Assert.Equal(123.46f, Data.GetRoomData("1#-1-101-A").price, 3);
                Assert.Equal(100.2f, Data.GetRoomData("1#-1-202-B").price, 3);
                Assert.Equal("location.png", Manager.locationMap);
            }
        }

        [Fact]
        public void WithTheServerStoppedTheCachedProjectLoadsOffline()
        {
            // Declared outside the first using so the same load line can be sent again after that
            // server has been disposed.
            string line;
            using (var server = new DataServer())
            using (var s = new Session())
            {
                line = server.LoadLine();
                s.Send(line);
                Assert.True(s.WaitFor("unityLoadDone"), "no unityLoadDone online");
            }
            // No DataServer is running for this session, so the load can only come from the cache
            // the first session wrote; the two room types must still be there.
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

        // A request that fails once and then succeeds on UWWW's own retry is done only then, with no
        // error (getVersion would otherwise start offline).
        [Fact]
        public void ARetryThatSucceedsLeavesNoError()
        {
            // count is only changed on the listener thread. The first request gets status 500 and
            // the second 200, each with the body "answer " plus its count.
            int port = DataServer.FreePort(), count = 0;
            var listener = new System.Net.HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // As a background thread it does not keep the test process alive. Closing the listener
            // in the finally makes GetContext throw, and the empty catch ends the loop.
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
                    Assert.True(EngineLoop.RunUntil(() => www.isDone, 10), "not done");
                    // A count of 2 means exactly one retry. The empty error and "answer 2" show
                    // the retry's result replaced the failed one.
                    Assert.Equal(new object[] { 2, "", "answer 2" }, new object[] { count, www.error, www.text });
                }
            }
            finally { listener.Close(); }
        }

        // A bundle the server lacks fails its download: the load error dialog comes up; OK with the
        // file back in place loads the project; Cancel, or an Unload while it waits, ends the load and
        // the program goes on.
        [Theory]
        [InlineData("MessageReceiver DisplayDialogReturn 2")]
        [InlineData("MessageReceiver DisplayDialogReturn 3")]
        [InlineData("MessageReceiver Unload")]
        public void AMissingBundleBringsTheLoadErrorDialogThatRetriesOrEndsTheLoad(string answer)
        {
            string root = Path.Combine(Path.GetTempPath(), "valdezo-load-" + Guid.NewGuid().ToString("N"));
            string outMesh = Path.Combine(root, "1003", "bundles", "OutMesh");
            foreach (string file in Directory.GetFiles(DataServer.SampleRoot, "*", SearchOption.AllDirectories))
            {
                // Project 1003 is the sample under an id that no other test has cached.
                string copy = Path.Combine(root, Path.GetRelativePath(DataServer.SampleRoot, file).Replace("1001", "1003"));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // With the bundle renamed, the server cannot serve it and its download fails; the
            // ".away" name lets the OK case move it back.
            File.Move(outMesh, outMesh + ".away");
            try
            {
                using (var server = new DataServer(root: root))
                using (var s = new Session())
                {
                    s.Send(server.LoadLine("1003"));
                    Assert.True(s.WaitFor("unityDisplayDialog"), "no dialog");
                    Assert.Equal("unityDisplayDialog 初始化出错，请检查您的网络. | 确定 | ", s.activity.calls.Last());
                    // The file is restored before OK is sent, so the retried download succeeds.
                    // The early return still runs the finally that deletes root.
                    if (answer.EndsWith(" 2"))
                    {
                        File.Move(outMesh + ".away", outMesh);
                        s.Send(answer);
                        Assert.True(s.WaitFor("unityLoadDone"), "OK did not load the project");
                        return;
                    }
                    s.Send(answer);
                    // The answer must not keep the frame from ending: the frames run on a thread with a time limit.
                    bool running = false;
                    // running is only set to true if Landscape is answered and, for Unload,
                    // unityUnloadDone also arrives. If the frames hang, Join's 20-second limit
                    // catches it.
                    var frames = new Thread(() =>
                    {
                        s.Frames(10);
                        s.Send("MessageReceiver Landscape");
                        running = s.WaitFor("unityLandscape", 10) && (!answer.EndsWith("Unload") || s.WaitFor("unityUnloadDone", 10));
                    }) { IsBackground = true };
                    frames.Start();
                    Assert.True(frames.Join(TimeSpan.FromSeconds(20)) && running, "the program stopped after " + answer);
                    // Neither Cancel nor Unload may finish the load.
                    Assert.False(Manager.isDone);
                    Assert.DoesNotContain("unityLoadDone", s.activity.calls);
                }
            }
            finally { Directory.Delete(root, true); }
        }

        [Fact]
        public void LoadWithoutProjectIDLogsAnErrorAndLoadsNothing()
        {
            using (var server = new DataServer())
            using (var s = new Session())
            {
                var errors = new List<string>();
                // Only Error and Exception logs are kept. The finally removes the handler so later
                // sessions' logs are not collected.
                Action<LogType, string> log = (t, m) => { if (t == LogType.Error || t == LogType.Exception) errors.Add(m); };
                UnityEngine.Debug.onLog += log;
                try
                {
                    // The comma is removed along with the pair, so the line stays well-formed JSON
                    // with just the projectID missing.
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
