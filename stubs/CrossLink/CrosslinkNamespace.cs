// Stand-in for the cross-promotion plugin's Crosslink namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace Crosslink
{
    internal static class CrosslinkNamespace
    {
    }
}
