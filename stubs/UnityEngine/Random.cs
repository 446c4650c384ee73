// Stand-in for Unity's UnityEngine.Random (the engine is not here): Range over a System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        // From 0 to 1, both included.
        public static float value
        {
            get { return (float)(_random.Next(0, 16777217) / 16777216.0); }
        }

        // The int form excludes max; with max equal to min it returns min.
        public static int Range(int min, int max)
        {
            if (max > min)
            {
                return _random.Next(min, max);
            }
            return max == min ? min : _random.Next(max + 1, min + 1);
        }

        // The float form includes both ends.
        public static float Range(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }
    }
}
