// Stand-in for the social-platforms package's SocialPlatforms.FacebookConnection namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace SocialPlatforms.FacebookConnection
{
    internal static class FacebookConnectionNamespace
    {
    }
}
