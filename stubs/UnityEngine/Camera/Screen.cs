// Stand-in for the engine's Screen and Resolution: a window size and mode that SetResolution changes, and a fixed list of resolutions.
namespace UnityEngine
{
    public struct Resolution
    {
        internal Resolution(int width, int height) { this.width = width; this.height = height; }

        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static Resolution currentResolution { get { return new Resolution(width, height); } }

        /// <summary>The resolutions the stand-in's display offers, smallest first.</summary>
        public static Resolution[] resolutions
        {
            get { return new[] { new Resolution(1280, 720), new Resolution(1366, 768), new Resolution(1600, 900), new Resolution(1920, 1080), new Resolution(2560, 1440) }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset() { SetResolution(1920, 1080, true); }
    }
}
