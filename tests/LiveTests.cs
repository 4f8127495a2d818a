// The live two-person presentation: the relay stand-in, OLNectwork's handshake, OLManager's snapshots
// and close, SocketClient's framing and HTcpProtocol against a peer on this machine.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using VELNELIA.VALDEZO;
using VELNELIA.VALDEZO.Live;
using Xunit;

namespace Tests
{
    public class LiveTests
    {
        const string Room = "0000002001";

        // The relay stand-in as a process on a free port.
        sealed class Relay : IDisposable
        {
            public readonly int port = DataServer.FreePort();
            readonly Process m_Process;

            public Relay()
            {
                m_Process = Start(Path.Combine(AppContext.BaseDirectory, "RelayServer.dll") + " " + port, null);
                var line = m_Process.StandardOutput.ReadLine();
                if (line != "listening " + port) Stop(m_Process);
                Assert.Equal("listening " + port, line);
            }

            public void Dispose() { Stop(m_Process); }
        }

        // A second host: the example as a process, fed lines on standard input.
        sealed class HostProcess : IDisposable
        {
            readonly Process m_Process;
            readonly BlockingCollection<string> m_Calls = new BlockingCollection<string>();

            public HostProcess(params string[] lines)
            {
                m_Process = Start(Path.Combine(AppContext.BaseDirectory, "Example.dll"), Path.Combine(Path.GetTempPath(), "valdezo-tests-" + Guid.NewGuid().ToString("N")));
                m_Process.OutputDataReceived += (s, e) => { if (e.Data != null) m_Calls.Add(e.Data); };
                m_Process.BeginOutputReadLine();
                foreach (var l in lines) Line(l);
            }

            public void Line(string line) { m_Process.StandardInput.WriteLine(line); m_Process.StandardInput.Flush(); }

            public bool WaitFor(string call, double seconds)
            {
                // The in-process host keeps running frames meanwhile, so the other party keeps working.
                string got = null;
                return EngineLoop.RunUntil(() => { while (got != call && m_Calls.TryTake(out got)) { } return got == call; }, seconds);
            }

            public void Dispose() { Stop(m_Process); }
        }

        // A raw party: a TCP client speaking the relay's framing.
        sealed class Raw : IDisposable
        {
            readonly TcpClient m_Client = new TcpClient();
            readonly Stream m_Stream;

            public Raw(int port)
            {
                m_Client.Connect(IPAddress.Loopback, port);
                m_Stream = m_Client.GetStream();
            }

            public void Send(string body) { Send(Encoding.UTF8.GetBytes(body)); }

            public void Send(byte[] body)
            {
                var frame = Encoding.UTF8.GetBytes(body.Length.ToString().PadLeft(6, '0')).Concat(body).ToArray();
                m_Stream.Write(frame, 0, frame.Length);
            }

            System.Threading.Tasks.Task<byte[]> m_Pending;

            // The next frame's body, running the in-process host's frames while it waits.
            public byte[] Read(double seconds = 20)
            {
                Assert.True(TryRead(seconds, out var body), "no frame");
                return body;
            }

            // As Read; a frame not yet come is still read by the next call.
            public bool TryRead(double seconds, out byte[] body)
            {
                if (m_Pending == null)
                    m_Pending = System.Threading.Tasks.Task.Run(() => { var h = ReadAll(m_Stream, 6); return ReadAll(m_Stream, int.Parse(Encoding.UTF8.GetString(h))); });
                bool done = EngineLoop.RunUntil(() => m_Pending.IsCompleted, seconds);
                body = done ? m_Pending.Result : null;
                if (done) m_Pending = null;
                return done;
            }

            public string ReadText(double seconds = 20) { return Encoding.UTF8.GetString(Read(seconds)); }

            public void Dispose() { m_Client.Close(); }
        }

        static Process Start(string args, string dataPath)
        {
            var psi = new ProcessStartInfo("dotnet", args) { RedirectStandardOutput = true, RedirectStandardInput = true, RedirectStandardError = true, UseShellExecute = false };
            if (dataPath != null) psi.Environment["VALDEZO_DATA_PATH"] = dataPath;
            var p = Process.Start(psi);
            p.ErrorDataReceived += (s, e) => { };
            p.BeginErrorReadLine();
            return p;
        }

        static void Stop(Process p)
        {
            try { p.Kill(); p.WaitForExit(5000); } catch { }
        }

        static byte[] ReadAll(Stream s, int n)
        {
            var b = new byte[n];
            for (int pos = 0; pos < n;)
            {
                int r = s.Read(b, pos, n - pos);
                if (r <= 0) throw new EndOfStreamException();
                pos += r;
            }
            return b;
        }

        // A session whose Loom runs: the engine stand-in's reset between tests destroys the program's
        // Loom, whose Init then does nothing, so each test places one in the scene as its Awake allows.
        static Session LiveSession()
        {
            var s = new Session();
            new GameObject("Loom").AddComponent<Loom>();
            return s;
        }

        static string Load(DataServer ds, int relayPort, string userID, string userType, string remoteUserID)
        {
            return ds.LoadLine("1001", ",\"isRemote\":\"1\",\"remoteServer\":\"127.0.0.1," + relayPort + "\",\"remoteUserID\":\"" + remoteUserID + "\"")
                .Replace("\"userID\":\"2001\",\"userType\":\"2\"", "\"userID\":\"" + userID + "\",\"userType\":\"" + userType + "\"");
        }

        static string Body(string user, string type, string payload) { return "1004" + Room + user + type + payload; }

        [Fact]
        public void ConsultantAndViewerHandshakeThroughTheRelayAndTheViewerFollows()
        {
            using (var ds = new DataServer())
            using (var relay = new Relay())
            using (var consultant = new HostProcess())
            using (var s = LiveSession())
            {
                consultant.Line("wait unityReady");
                consultant.Line(Load(ds, relay.port, "2001", "0", "3001"));
                consultant.Line("wait unityLoadDone");
                consultant.Line("MessageReceiver Intro");
                s.Send(Load(ds, relay.port, "3001", "1", "2001"));
                Assert.True(s.WaitFor("unityLoadDone", 60), "viewer not loaded");
                Assert.True(consultant.WaitFor("unityLoadDone", 30), "consultant not loaded");

                // The consultant's layer-1 toggle reaches the viewer's.
                var intro = Manager.nui.landscape.first.buttons.intro;
                Assert.True(EngineLoop.RunUntil(() => intro.isOn, 20), "intro not followed");
                // The session panel: the consultant's avatar from the data server, and the running time.
                var remote = Manager.nui.remote;
                Assert.True(EngineLoop.RunUntil(() => remote.avatar.texture != remote.defaultAvatar && remote.avatar.texture.width > 0, 20), "no avatar");
                Assert.Matches(@"^00:00:\d\d$", remote.timeLabel.text);

                // A camera snapshot in the room is applied at once, not one message later.
                using (var raw = new Raw(relay.port))
                {
                    raw.Send("1002" + Room + "0000002001");
                    Assert.Equal("90001002", raw.ReadText());
                    var snap = new OLData();
                    snap.p1.intro = 1;
                    snap.csd = new ControlsData { active = 1, angleH = 33, angleV = 22, distance = 444, targetX = 100, targetY = 0, targetZ = -200 };
                    raw.Send(Encoding.UTF8.GetBytes(Body("0000002001", "002", "")).Concat(OLData.GetBytes(snap)).ToArray());
                    var data = Manager.main.controls.data;
                    Assert.True(EngineLoop.RunUntil(() => data.angleHA == 33 && data.angleVA == 22 && data.distance == 444, 20), "camera not applied");
                    Assert.True(intro.isOn);

                    consultant.Line("MessageReceiver CloseRemote 0");
                    Assert.True(consultant.WaitFor("unityCloseRemote 0", 20));
                    string got;
                    while ((got = raw.ReadText()).StartsWith("1004")) { }
                    Assert.Equal("1006" + Room + "0000002001", got);
                }
            }
        }

        // A raw viewer in the room, and the consultant's load up to the viewer's side of the version
        // handshake.
        static void ConsultantLoads(DataServer ds, Relay relay, Raw viewer, Session s)
        {
            viewer.Send("1002" + Room + "0000003001");
            Assert.Equal("90001002", viewer.ReadText());
            s.Send(Load(ds, relay.port, "2001", "0", "3001"));
            Assert.Equal(Body("0000002001", "998", "2.1"), viewer.ReadText());
            viewer.Send(Body("0000003001", "998", "2.1"));
        }

        [Fact]
        public void ConsultantSendsItsCameraAndItsEndButtonClosesTheSession()
        {
            using (var ds = new DataServer())
            using (var relay = new Relay())
            using (var viewer = new Raw(relay.port))
            using (var s = LiveSession())
            {
                ConsultantLoads(ds, relay, viewer, s);
                // Then ready once the consultant asks.
                string got;
                while ((got = viewer.ReadText()) != Body("0000002001", "999", "")) Assert.Equal(Body("0000002001", "998", "2.1"), got);
                viewer.Send(Body("0000003001", "999", ""));
                Assert.True(s.WaitFor("unityLoadDone", 60));

                // A key held while a UI object is selected is not a camera move, and sends nothing.
                var ctrls = Manager.main.controls;
                ctrls.data.angleHA = 13;
                EventSystem.current.SetSelectedGameObject(Manager.nui.remote.ok.gameObject);
                Input.SetKey(KeyCode.W, true);
                s.Frames(2);
                Input.SetKey(KeyCode.W, false);
                EventSystem.current.SetSelectedGameObject(null);
                // A camera move while a key is held goes out as a snapshot with the camera active.
                ctrls.data.angleHA = 47;
                Input.SetKey(KeyCode.W, true);
                s.Frames(2);
                Input.SetKey(KeyCode.W, false);
                OLData snap = null;
                do
                {
                    var body = viewer.Read();
                    Assert.Equal(Body("0000002001", "", ""), Encoding.UTF8.GetString(body, 0, 24));
                    if (Encoding.UTF8.GetString(body, 24, 3) == "002") snap = OLData.GetData(body.Skip(27).ToArray());
                } while (snap == null || snap.csd.active != 1);
                Assert.Equal(1, snap.csd.active);
                Assert.Equal(Mathf.RoundToInt(ctrls.data.angleHA), snap.csd.angleH);

                // The end-session button: the panel stops taking taps, the host is told, and the relay tells the viewer.
                ExecuteEvents.Execute(Manager.nui.remote.ok.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                Assert.False(Manager.nui.remote.canvasGroup.blocksRaycasts);
                Assert.True(s.WaitFor("unityCloseRemote", 20));
                Assert.Equal("unityCloseRemote 0", s.activity.calls.Last(c => c.StartsWith("unityCloseRemote")));
                while ((got = viewer.ReadText()).StartsWith("1004")) { }
                Assert.Equal("1006" + Room + "0000002001", got);
            }
        }

        // A consultant who hangs up while the project is still loading: once it has loaded, no dialog
        // about the closed link.
        [Fact]
        public void ConsultantHangingUpWhileLoadingGetsNoDialogAfterTheLoad()
        {
            using (var ds = new DataServer())
            using (var relay = new Relay())
            using (var viewer = new Raw(relay.port))
            using (var s = LiveSession())
            {
                bool hungUp = false;
                OLNectwork.remoteState += m => { if (!hungUp && m.StartsWith("加载电子沙盘中")) { hungUp = true; s.Send("MessageReceiver CloseRemote 0"); } };
                ConsultantLoads(ds, relay, viewer, s);
                Assert.True(s.WaitFor("unityCloseRemote", 30), "not closed");
                Assert.True(s.WaitFor("unityLoadDone", 60), "not loaded");
                s.Frames(30);
                Assert.DoesNotContain(s.activity.calls, c => c.StartsWith("unityDisplayDialog"));
            }
        }

        // A viewer whose consultant never answers, answers an older version, never gets ready, or
        // whose relay is not there: the dialog the code shows, then OK closes with the code's state.
        [Theory]
        [InlineData(null, "连接超时，请重新尝试.", 2)]
        [InlineData("1.0", "对方版本过低，请提醒对方升级后重新尝试.", 2)]
        [InlineData("2.1", "等待超时,请挂重新尝试.", 2)]
        [InlineData("refused", "连接服务器出错，请重新尝试", 1)]
        public void ViewerShowsTheDialogOfEachFailure(string consultantVersion, string message, int state)
        {
            using (var ds = new DataServer())
            using (var relay = new Relay())
            using (var consultant = new Raw(relay.port))
            using (var s = LiveSession())
            {
                consultant.Send("1002" + Room + "0000002001");
                Assert.Equal("90001002", consultant.ReadText());
                bool joined = false, loaded = false;
                OLNectwork.remoteState += m => { joined |= m.StartsWith("连接服务器成功"); loaded |= m.StartsWith("等待对方加载"); };
                s.Send(Load(ds, consultantVersion == "refused" ? DataServer.FreePort() : relay.port, "3001", "1", "2001"));
                try
                {
                    if (consultantVersion != "refused")
                    {
                        Assert.True(EngineLoop.RunUntil(() => joined, 30), "not in the room");
                        if (consultantVersion != null)
                        {
                            // The viewer's join may not have reached the relay yet, so the version goes out
                            // every half second until answered, as the consultant's own code sends it.
                            byte[] answer = null;
                            for (int i = 0; i < 40 && answer == null; i++)
                            {
                                consultant.Send(Body("0000002001", "998", consultantVersion));
                                consultant.TryRead(0.5, out answer);
                            }
                            Assert.Equal(Body("0000003001", "998", "2.1"), answer == null ? "no frame" : Encoding.UTF8.GetString(answer));
                        }
                        if (consultantVersion == "2.1")
                            Assert.True(EngineLoop.RunUntil(() => loaded, 60), "not loaded");
                        // The waits count game seconds, so from here the frames run at a fixed half second.
                        EngineLoop.fixedDeltaTime = 0.5;
                    }
                    Assert.True(s.WaitFor("unityDisplayDialog", 60), "no dialog");
                }
                finally { EngineLoop.fixedDeltaTime = 0; }
                Assert.Equal("unityDisplayDialog " + message + " | 确定 | ", s.activity.calls.Last(c => c.StartsWith("unityDisplayDialog")));
                Assert.DoesNotContain("unityLoadDone", s.activity.calls);
                s.Send("MessageReceiver DisplayDialogReturn 2");
                Assert.True(s.WaitFor("unityCloseRemote", 10));
                Assert.Equal("unityCloseRemote " + state, s.activity.calls.Last(c => c.StartsWith("unityCloseRemote")));
            }
        }

        [Fact]
        public void NormalStartConnectsToNothing()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var ds = new DataServer())
                using (var s = LiveSession())
                {
                    s.Send(ds.LoadLine("1001", ",\"remoteServer\":\"127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port + "\""));
                    Assert.True(s.WaitFor("unityLoadDone", 60));
                    s.Frames(10);
                    Assert.False(listener.Pending());
                }
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void SocketClientSplitsAndJoinsFramesAndReportsClose()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var bodies = new BlockingCollection<string>();
                var closed = new ManualResetEventSlim();
                var client = new SocketClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, b => bodies.Add(Encoding.UTF8.GetString(b)), () => closed.Set());
                var state = client.Connect();
                using (var peer = listener.AcceptTcpClient())
                {
                    var stream = peer.GetStream();
                    Assert.True(SpinWait.SpinUntil(() => state.isDone, 5000));
                    Assert.Equal(string.Empty, state.error);

                    // Several frames in one write, then one frame over several writes.
                    var one = Encoding.UTF8.GetBytes("000003abc000000000002de");
                    stream.Write(one, 0, one.Length);
                    foreach (var part in new[] { "00", "0005h", "el", "lo" })
                    {
                        stream.Write(Encoding.UTF8.GetBytes(part), 0, part.Length);
                        Thread.Sleep(50);
                    }
                    var got = new List<string>();
                    for (int i = 0; i < 4; i++) { Assert.True(bodies.TryTake(out var b, 5000)); got.Add(b); }
                    Assert.Equal(new[] { "abc", "", "de", "hello" }, got);

                    var sent = client.Send(Encoding.UTF8.GetBytes("000002hi"));
                    Assert.True(SpinWait.SpinUntil(() => sent.isDone, 5000));
                    Assert.Equal("000002hi", Encoding.UTF8.GetString(ReadAll(stream, 8)));
                }
                Assert.True(closed.Wait(5000), "close not reported");
                Assert.False(client.connected);
                // A send once the close is over fails with Disconnect.
                Thread.Sleep(200);
                var late = client.Send(Encoding.UTF8.GetBytes("000002hi"));
                Assert.True(late.isDone);
                Assert.Equal("Disconnect", late.error);

                // Nothing listening: the connect fails with an error.
                var refused = new SocketClient("127.0.0.1", DataServer.FreePort(), b => { }).Connect();
                Assert.True(SpinWait.SpinUntil(() => refused.isDone, 6000));
                Assert.NotEqual(string.Empty, refused.error);
            }
            finally { listener.Stop(); }
        }

        // A relay at an IPv6 address is reached.
        [Fact]
        public void SocketClientConnectsToAnIPv6Address()
        {
            var listener = new TcpListener(IPAddress.IPv6Loopback, 0);
            listener.Start();
            try
            {
                var client = new SocketClient("::1", ((IPEndPoint)listener.LocalEndpoint).Port, b => { });
                var state = client.Connect();
                Assert.True(SpinWait.SpinUntil(() => state.isDone, 6000));
                Assert.Equal(string.Empty, state.error);
                Assert.True(client.connected);
                client.Close();
            }
            finally { listener.Stop(); }
        }

        // OLNectwork sends as soon as the connect is done: the client is connected by then, every time.
        [Fact]
        public void SocketClientIsConnectedOnceItsConnectIsDone()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                for (int i = 0; i < 200; i++)
                {
                    var client = new SocketClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, b => { });
                    var state = client.Connect();
                    using (var peer = listener.AcceptTcpClient())
                    {
                        Assert.True(SpinWait.SpinUntil(() => state.isDone, 5000));
                        Assert.True(client.connected, "done but not connected at connect " + i);
                        client.Close();
                    }
                }
            }
            finally { listener.Stop(); }
        }

        // A first connect that is refused is retried until a listener comes up; then the operation-room
        // command goes out, sends follow, fixed-size packets are queued in order, other known sizes go to
        // the feedback, and across threads a packet reaches the frame loop as a copy.
        [Fact]
        public void HTcpProtocolRetriesARefusedConnectAndTalksToThePeer()
        {
            int port = DataServer.FreePort();
            var listener = new TcpListener(IPAddress.Loopback, port);
            var tcp = HTcpProtocol.GetInstance();
            var feedback = new BlockingCollection<string>();
            try
            {
                EngineLoop.Reset();
                new GameObject("Loom").AddComponent<Loom>();
                tcp.OperationRoomCom = Encoding.UTF8.GetBytes("ROOM");
                tcp.StanLength = 10;
                tcp.Feedback = (b, len) => feedback.Add(Encoding.UTF8.GetString(b, 0, len));
                tcp.Connect("127.0.0.1", port);
                Thread.Sleep(1000);
                listener.Start();
                using (var peer = listener.AcceptTcpClient())
                {
                    var stream = peer.GetStream();
                    Assert.Equal("ROOM", Encoding.UTF8.GetString(ReadAll(stream, 4)));
                    Assert.True(SpinWait.SpinUntil(() => tcp.IsConnected, 5000));
                    tcp.SendMessage(Encoding.UTF8.GetBytes("hello"));
                    Assert.Equal("hello", Encoding.UTF8.GetString(ReadAll(stream, 5)));

                    foreach (var p in new[] { "packet-one", "packet-two", "10091000" })
                    {
                        stream.Write(Encoding.UTF8.GetBytes(p), 0, p.Length);
                        Thread.Sleep(100);
                    }
                    Assert.True(feedback.TryTake(out var fb, 5000));
                    Assert.Equal("10091000", fb);
                    Assert.Equal(new[] { "packet-one", "packet-two" }, tcp.ReceQueueData.Select(b => Encoding.UTF8.GetString(b)).ToArray());

                    var onUnity = new List<string>();
                    tcp.UseCrossCall = true;
                    tcp.ReceiveUnity = b => onUnity.Add(Encoding.UTF8.GetString(b));
                    stream.Write(Encoding.UTF8.GetBytes("packet-3rd"), 0, 10);
                    Assert.True(EngineLoop.RunUntil(() => onUnity.Count == 1, 5));
                    Assert.Equal("packet-3rd", onUnity[0]);
                }
                // The first peer's close is reported before the second part, so its report can't be taken for the second's.
                Assert.True(feedback.TryTake(out var firstClose, 5000), "first close not reported");
                Assert.Equal("10091000", firstClose);

                // With no operation-room command the connect still starts receiving, a packet split
                // across two reads is joined, and the peer's close is reported as the network broken.
                tcp.CloseSocket(true);
                tcp.UseCrossCall = false;
                tcp.OperationRoomCom = null;
                tcp.StanLength = 10;
                tcp.ReceQueueData.Clear();
                tcp.Connect("127.0.0.1", port);
                using (var peer = listener.AcceptTcpClient())
                {
                    var stream = peer.GetStream();
                    Assert.True(SpinWait.SpinUntil(() => tcp.IsConnected, 5000));
                    foreach (var p in new[] { "pack", "et-one" })
                    {
                        stream.Write(Encoding.UTF8.GetBytes(p), 0, p.Length);
                        Thread.Sleep(100);
                    }
                    Assert.True(SpinWait.SpinUntil(() => tcp.ReceQueueData.Count == 1, 5000), "split packet lost");
                    Assert.Equal("packet-one", Encoding.UTF8.GetString(tcp.ReceQueueData.Peek()));
                }
                Assert.True(feedback.TryTake(out var broken, 5000), "close not reported");
                Assert.Equal("10091000", broken);
                Assert.False(tcp.IsConnected);
            }
            finally
            {
                tcp.CloseSocket(true);
                listener.Stop();
                EngineLoop.Reset();
            }
        }
    }
}
