// Test harness: runs the program as the host does (Example.Host), in this process, on the engine stand-in's
// frame loop, and starts the data server stand-in as a process on a free local port.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Session : IDisposable
    {
        public readonly Example.Activity activity = new Example.Activity(null);
        bool m_Loaded;

        static Session()
        {
            // Each test run keeps its cache and options in a folder of its own.
            Environment.SetEnvironmentVariable("VALDEZO_DATA_PATH", Path.Combine(Path.GetTempPath(), "valdezo-tests-" + Guid.NewGuid().ToString("N")));
        }

        public Session()
        {
            EngineLoop.Reset();
            Host.Start(activity);
            Assert.True(WaitFor("unityReady"), "no unityReady");
        }

        public void Send(string line)
        {
            if (line.StartsWith("MessageReceiver Load")) m_Loaded = true;
            Host.Send(line);
        }

        /// <summary>Runs frames until the host got the call (each arrival is taken once).</summary>
        public bool WaitFor(string call, double timeout = 30)
        {
            return EngineLoop.RunUntil(() => activity.Take(call), timeout);
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) EngineLoop.Step();
        }

        public void Dispose()
        {
            // A load leaves the Manager's session live, and after an Unload the next Load waits for a Reset
            // (Unload drops the start scene's Settings and Prefabs): the program's own Reset ends it.
            if (m_Loaded)
            {
                Host.Send("MessageReceiver Reset");
                WaitFor("unityReady", 10);
            }
            // Unload clears the Manager's events that this session's scenes subscribed.
            Host.Send("MessageReceiver Unload");
            WaitFor("unityUnloadDone", 10);
            EngineLoop.Reset();
        }
    }

    public sealed class DataServer : IDisposable
    {
        public readonly int port;
        Process m_Process;

        public static string SampleRoot
        {
            get { return Path.Combine(RepoRoot, "stubs", "DataServer", "sample"); }
        }

        public static string RepoRoot
        {
            get { return Path.GetDirectoryName(Path.GetDirectoryName(ThisFile())); }
        }

        static string ThisFile([System.Runtime.CompilerServices.CallerFilePath] string path = null)
        {
            return path;
        }

        public DataServer(int port = 0, string root = null)
        {
            this.port = port == 0 ? FreePort() : port;
            var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "DataServer.dll")}\" {this.port} \"{root ?? SampleRoot}\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            m_Process = Process.Start(psi);
            m_Process.ErrorDataReceived += (s, e) => { };
            m_Process.BeginErrorReadLine();
            var line = m_Process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("listening")) Dispose();
            Assert.StartsWith("listening", line);
        }

        public string url
        {
            get { return "http://127.0.0.1:" + port + "/"; }
        }

        public string LoadLine(string projectID = "1001", string extra = "")
        {
            return "MessageReceiver Load {\"projectID\":\"" + projectID + "\",\"projectName\":\"Sample\",\"dataServer\":\"" + url +
                "\",\"mobileNetworkDownload\":\"1\",\"userID\":\"2001\",\"userType\":\"2\",\"portraitWidth\":\"720\",\"portraitHeight\":\"1280\"" + extra + "}";
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        public void Dispose()
        {
            try { m_Process.Kill(); m_Process.WaitForExit(5000); } catch { }
        }
    }
}
