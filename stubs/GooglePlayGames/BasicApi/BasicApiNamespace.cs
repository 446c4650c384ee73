// Stand-in for the Google Play Games plugin's GooglePlayGames.BasicApi namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace GooglePlayGames.BasicApi
{
    internal static class BasicApiNamespace
    {
    }
}
