// Stand-in for Unity's UnityEngine.SystemInfo (the engine is not here): an Android 9 phone.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Generic Android Device"; }
        }

        public static int systemMemorySize
        {
            get { return 3072; }
        }

        public static string operatingSystem
        {
            get { return "Android OS 9 / API-28"; }
        }
    }
}
