// Stand-in for Unity's UnityEngine.Screen (the engine is not here): a 1080x1920 portrait phone screen whose settings are held.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static bool autorotateToLandscapeLeft { get; set; }

        public static bool autorotateToLandscapeRight { get; set; }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

        // -2 is Unity's SleepTimeout.SystemSetting.
        public static int sleepTimeout { get; set; } = -2;
    }
}
