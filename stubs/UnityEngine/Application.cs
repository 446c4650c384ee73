// Stand-in for Unity's UnityEngine.Application (the engine is not here): the app as installed on an Android 9 device.
// persistentDataPath is $GAME_DATA_PATH when set, else ~/.farmgame; OpenURL records the address, Quit sets QuitRequested.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".farmgame");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static string identifier
        {
            get { return "com.example.farmgame"; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        // The host's `network off|on` switches it.
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // No store check can be made here, so the game reports the check as unavailable.
        public static bool genuineCheckAvailable
        {
            get { return false; }
        }

        public static bool genuine
        {
            get { return false; }
        }

        public static string LastOpenedURL { get; private set; }

        public static bool QuitRequested { get; internal set; }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Errors and exceptions logged through Debug (an uncaught exception in a script is logged as one).
        public static event LogCallback logMessageReceived;

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
        }

        public static void Quit()
        {
            QuitRequested = true;
        }
    }
}
