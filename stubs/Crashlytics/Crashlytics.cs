// Stand-in for Fabric's Fabric.Crashlytics.Crashlytics (the crash reporter is not here): what the game reports goes
// nowhere.
namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void SetUserIdentifier(string identifier)
        {
        }

        public static void SetKeyValue(string key, string value)
        {
        }
    }
}
