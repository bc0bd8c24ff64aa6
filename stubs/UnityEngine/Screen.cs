// Part of the engine stand-in: Screen (a fixed-size screen whose size the host or a test may set).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        private const int StartWidth = 1280;
        private const int StartHeight = 720;

        /// <summary>Width in pixels; settable by the host and tests (the stand-in's own setter).</summary>
        public static int width { get; set; } = StartWidth;

        /// <summary>Height in pixels; settable by the host and tests (the stand-in's own setter).</summary>
        public static int height { get; set; } = StartHeight;

        /// <summary>Back to the size the engine starts with.</summary>
        internal static void Reset()
        {
            width = StartWidth;
            height = StartHeight;
        }

        public static float dpi
        {
            get { return 96f; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }

        public static Resolution[] resolutions
        {
            get { return new[] { currentResolution }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static int sleepTimeout { get; set; }

        public static bool autorotateToPortrait { get; set; }

        public static bool autorotateToPortraitUpsideDown { get; set; }
    }
}
