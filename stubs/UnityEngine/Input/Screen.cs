// Stand-in for the Unity engine: Screen (size and orientation are state that the host or a test sets).
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static partial class Screen
    {
        const int kDefaultWidth = 1080, kDefaultHeight = 1920;
        static ScreenOrientation s_Orientation = ScreenOrientation.Portrait;

        /// <summary>
        /// Fixed at 1080 by 1920 until set; Unity reports the real display size.
        /// </summary>
        public static int width { get; private set; } = kDefaultWidth;
        public static int height { get; private set; } = kDefaultHeight;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = -2;

        public static ScreenOrientation orientation
        {
            get { return s_Orientation; }
            set
            {
                bool wantPortrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                bool wantLandscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                if ((wantPortrait && width > height) || (wantLandscape && height > width)) { int w = width; width = height; height = w; }
                s_Orientation = value;
            }
        }

        /// <summary>
        /// Takes effect at once here; Unity applies a new resolution at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }

        internal static void ResetState()
        {
            width = kDefaultWidth; height = kDefaultHeight; fullScreen = true; sleepTimeout = -2;
            s_Orientation = ScreenOrientation.Portrait;
        }
    }
}
