// Stand-in for Android Goodies' DeadMosquito.AndroidGoodies.AGSettings (no Android device here): records which
// application's settings page the game asked to open.
using System.Collections.Generic;

namespace DeadMosquito.AndroidGoodies
{
    public static class AGSettings
    {
        static readonly List<string> openedSettings = new List<string>();

        public static void OpenApplicationDetailsSettings(string package)
        {
            openedSettings.Add(package);
        }
    }
}
