// Stand-in for the Facebook SDK's Facebook.Unity.FB (the sign-in service is not here): initialized, nobody logged
// in; a log-in reports it was cancelled and a Graph API call fails as not logged in.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized
        {
            get { return true; }
        }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null)
            {
                callback(new FacebookResult("{\"cancelled\":true}", null, true));
            }
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            if (callback != null)
            {
                callback(new FacebookResult("{\"error\":{\"message\":\"not logged in\"}}", "not logged in", false));
            }
        }
    }
}
