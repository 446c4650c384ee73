// Stand-in for Android Goodies' DeadMosquito.AndroidGoodies.AGPermissions (no Android device here): the device has
// granted storage permission, and any requested permission is granted.
using System;
using System.Collections.Generic;

namespace DeadMosquito.AndroidGoodies
{
    public static class AGPermissions
    {
        public const string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";

        static readonly HashSet<string> granted = new HashSet<string> { WRITE_EXTERNAL_STORAGE };

        public enum PermissionStatus
        {
            Granted,
            Denied
        }

        public class PermissionRequestResult
        {
            public PermissionStatus Status;
            public bool ShouldShowRequestPermissionRationale;
        }

        public static bool IsPermissionGranted(string permission)
        {
            return granted.Contains(permission);
        }

        /// <summary>
        /// Grants each requested permission at once without asking, unlike the Android Goodies
        /// class, which asks the system and may report Denied.
        /// </summary>
        public static void RequestPermissions(string[] permissions, Action<PermissionRequestResult[]> onRequestPermissionsResults)
        {
            PermissionRequestResult[] results = new PermissionRequestResult[permissions.Length];
            for (int i = 0; i < permissions.Length; i++)
            {
                granted.Add(permissions[i]);
                results[i] = new PermissionRequestResult { Status = PermissionStatus.Granted };
            }
            onRequestPermissionsResults(results);
        }
    }
}
