// Stand-in for Fabric's Fabric.Crashlytics.Crashlytics (the crash reporter is not here): keeps the user id and the
// key/value pairs the game reports in memory.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        static string userIdentifier;
        static readonly Dictionary<string, string> keyValues = new Dictionary<string, string>();

        public static void SetUserIdentifier(string identifier)
        {
            userIdentifier = identifier;
        }

        public static void SetKeyValue(string key, string value)
        {
            keyValues[key] = value;
        }
    }
}
