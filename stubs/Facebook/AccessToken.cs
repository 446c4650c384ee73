// Stand-in for the Facebook SDK's Facebook.Unity.AccessToken (the sign-in service is not here): nobody is logged in,
// so there is no current token.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }

        public string UserId { get; }
    }
}
