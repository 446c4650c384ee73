// Stand-in for the Facebook SDK's Facebook.Unity.AccessToken (the sign-in service is not here): the token of a log-in
// is kept on the device (PlayerPrefs, as the SDK keeps it) and counts while FB_USER still names that user (see FB).
using UnityEngine;

namespace Facebook.Unity
{
    public class AccessToken
    {
        internal const string PREF_KEY = "Facebook/AccessToken/UserId";

        AccessToken(string userId)
        {
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken
        {
            get
            {
                string userId = PlayerPrefs.GetString(PREF_KEY, string.Empty);
                var user = FB.User();
                return userId.Length > 0 && user != null && user[0].Key == userId ? new AccessToken(userId) : null;
            }
        }

        public string UserId { get; }
    }
}
