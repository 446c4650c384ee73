// Stand-in for Unity's UnityEngine.Time (the engine is not here): one virtual clock that the frame runner (PlayerLoop) advances.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup => time;
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            time += seconds;
            deltaTime = seconds;
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = 0;
            frameCount = 0;
        }
    }
}
