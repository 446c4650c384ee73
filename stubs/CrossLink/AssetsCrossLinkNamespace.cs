// Stand-in for the cross-promotion plugin's Assets.CrossLink namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace Assets.CrossLink
{
    internal static class AssetsCrossLinkNamespace
    {
    }
}
