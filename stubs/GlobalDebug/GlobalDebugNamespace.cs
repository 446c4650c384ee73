// Stand-in for the GlobalDebug package's GlobalDebug namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace GlobalDebug
{
    internal static class GlobalDebugNamespace
    {
    }
}
