// Stand-in for the Unity engine: Time, advanced by EngineLoop.Step.
namespace UnityEngine
{
    public static partial class Time
    {
        internal static double s_Time, s_SinceLevelLoad;
        // The thread that steps the frame loop; as in the engine, time is read on it alone.
        static int s_MainThread;
        public static float time
        {
            get
            {
                if (s_MainThread != 0 && s_MainThread != System.Environment.CurrentManagedThreadId)
                    throw new System.InvalidOperationException("get_time can only be called from the main thread.");
                return (float)s_Time;
            }
        }
        public static float deltaTime { get; private set; }
        public static float timeSinceLevelLoad { get { return (float)s_SinceLevelLoad; } }
        public static float realtimeSinceStartup { get { return (float)EngineLoop.RealTime; } }
        public static int frameCount { get; private set; }

        internal static void Advance(double dt) { s_MainThread = System.Environment.CurrentManagedThreadId; frameCount++; deltaTime = (float)dt; s_Time += dt; s_SinceLevelLoad += dt; }
        internal static void Reset() { s_MainThread = 0; frameCount = 0; deltaTime = 0; s_Time = 0; s_SinceLevelLoad = 0; }
    }
}
