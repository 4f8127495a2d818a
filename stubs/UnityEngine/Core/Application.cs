// Stand-in for the Unity engine: Application (paths, platform, frame rate, quit, level loading).
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static partial class Application
    {
        /// <summary>
        /// isPlaying, platform and unityVersion are fixed values here; Unity reports the real ones.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Unlike Unity, this folder sits under VALDEZO_DATA_PATH or the system temp folder.
        /// </summary>
        public static string temporaryCachePath { get { return DataPath("cache"); } }

        static string DataPath(string sub)
        {
            string root = Environment.GetEnvironmentVariable("VALDEZO_DATA_PATH");
            if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "valdezo");
            string path = Path.Combine(root, sub);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Quit() { EngineLoop.quitRequested = true; }

        public static AsyncOperation LoadLevelAsync(int index) { return SceneManager.LoadAsync(index, null, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return SceneManager.LoadAsync(index, null, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return SceneManager.LoadAsync(-1, levelName, true); }

        internal static void ResetState()
        {
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
