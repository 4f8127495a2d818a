// The host: plays the Android activity and the Unity player that embed the module. It registers the
// roots of scenes 0, 1 and 2, loads scene 0, runs frames, prints every unity* call it receives and
// sends each line "<object> <method> [argument]" of standard input by SendMessage, as
// UnitySendMessage does. "wait <unityCall>" holds the next lines until that call has come in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using VELNELIA.VALDEZO;
using VELNELIA.VALDEZO.Internal;
using VELNELIA.VALDEZO.UI;
using VELNELIA.VALDEZO.VR;

namespace Example
{
    public static class Host
    {
        public static void RegisterScenes()
        {
            SceneManager.RegisterScene(0, "Start", typeof(Manager), typeof(MessageReceiver), typeof(Settings), typeof(Prefabs));
            SceneManager.RegisterScene(1, "UI", typeof(NUI), typeof(NUIStart), typeof(NUILoading), typeof(OLNectwork), typeof(OLManager), typeof(SpeechManager));
            SceneManager.RegisterScene(2, "VR", typeof(VRManager), typeof(VRSpeechManager));
        }

        /// <summary>Registers the activity as UnityPlayer.currentActivity and loads scene 0.</summary>
        public static void Start(Activity activity)
        {
            RegisterScenes();
            AndroidJavaClass.RegisterStatic("com.unity3d.player.UnityPlayer", "currentActivity", new AndroidJavaObject(activity));
            SceneManager.LoadScene(0);
        }

        /// <summary>UnitySendMessage: "<object> <method> [argument]".</summary>
        public static void Send(string line)
        {
            var parts = line.Split(new[] { ' ' }, 3);
            var target = GameObject.Find(parts[0]);
            if (target == null) { Console.Error.WriteLine("no object " + parts[0]); return; }
            if (parts.Length > 2) target.SendMessage(parts[1], parts[2]);
            else target.SendMessage(parts[1]);
        }

        static void Main(string[] args)
        {
            var activity = new Activity(Console.Out);
            var lines = new BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            string waiting = null;
            float quitAt = -1;
            EngineLoop.onFrameEnd += () =>
            {
                while (true)
                {
                    if (waiting != null && !activity.Take(waiting)) return;
                    waiting = null;
                    if (!lines.TryTake(out var line))
                    {
                        // At the end of the input the frames run one more second, so that the work the
                        // last lines started can finish.
                        if (lines.IsCompleted && quitAt < 0) quitAt = Time.realtimeSinceStartup + 1;
                        if (quitAt >= 0 && Time.realtimeSinceStartup > quitAt) Application.Quit();
                        return;
                    }
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    if (line.StartsWith("wait ")) { waiting = line.Substring(5).Trim(); continue; }
                    Send(line);
                }
            };
            Start(activity);
            EngineLoop.Run();
        }
    }

    /// <summary>The host's activity: each unity* method the module calls is printed and counted.</summary>
    public class Activity
    {
        readonly System.IO.TextWriter m_Out;
        readonly Dictionary<string, int> m_Calls = new Dictionary<string, int>();
        public readonly List<string> calls = new List<string>();

        public Activity(System.IO.TextWriter output) { m_Out = output; }

        /// <summary>Consumes one arrival of the call; false while none has come in.</summary>
        public bool Take(string name)
        {
            lock (m_Calls)
            {
                if (!m_Calls.TryGetValue(name, out var n) || n == 0) return false;
                m_Calls[name] = n - 1;
                return true;
            }
        }

        void Got(string name, params string[] args)
        {
            lock (m_Calls)
            {
                m_Calls[name] = m_Calls.TryGetValue(name, out var n) ? n + 1 : 1;
                var line = args.Length == 0 ? name : name + " " + string.Join(" | ", args);
                calls.Add(line);
                m_Out?.WriteLine(line);
                m_Out?.Flush();
            }
        }

        public void unityReady() { Got("unityReady"); }
        public void unityLandscape() { Got("unityLandscape"); }
        public void unityProtrait() { Got("unityProtrait"); }
        public void unityOpenPlan(string roomID) { Got("unityOpenPlan", roomID); }
        public void unityCloseRemote(string state) { Got("unityCloseRemote", state); }
        public void unityDisplayDialog(string message, string ok, string cancel) { Got("unityDisplayDialog", message, ok, cancel); }
        public void unityShareRoom(string roomID) { Got("unityShareRoom", roomID); }
        public void unityUnloadDone() { Got("unityUnloadDone"); }
        public void unityLoadDone() { Got("unityLoadDone"); }
        public void unityIntro() { Got("unityIntro"); }
        public void unitySupports() { Got("unitySupports"); }
        public void unityRoads() { Got("unityRoads"); }
        public void unityRoomType(string id) { Got("unityRoomType", id); }
        public void unityOpenSpeechControl() { Got("unityOpenSpeechControl"); }
        public void unityCloseSpeechControl() { Got("unityCloseSpeechControl"); }
        public void unityInitSpeechControl() { Got("unityInitSpeechControl"); }
    }
}
