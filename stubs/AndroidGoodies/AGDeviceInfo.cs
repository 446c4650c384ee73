// Stand-in for Android Goodies' DeadMosquito.AndroidGoodies.AGDeviceInfo (no Android device here): answers as an
// Android 9 (API 28) device running this application.
using UnityEngine;

namespace DeadMosquito.AndroidGoodies
{
    public static class AGDeviceInfo
    {
        public static int SDK_INT
        {
            get { return 28; }
        }

        public static string GetApplicationPackage()
        {
            return Application.identifier;
        }
    }
}
