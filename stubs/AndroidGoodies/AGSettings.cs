// Stand-in for Android Goodies' DeadMosquito.AndroidGoodies.AGSettings (no Android device here): there is no
// settings page to open.
namespace DeadMosquito.AndroidGoodies
{
    public static class AGSettings
    {
        public static void OpenApplicationDetailsSettings(string package)
        {
        }
    }
}
