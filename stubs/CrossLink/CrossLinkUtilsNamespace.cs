// Stand-in for the cross-promotion plugin's CrossLinkUtils namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace CrossLinkUtils
{
    internal static class CrossLinkUtilsNamespace
    {
    }
}
