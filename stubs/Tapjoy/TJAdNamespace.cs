// Stand-in for the Tapjoy SDK's TJAd namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace TJAd
{
    internal static class TJAdNamespace
    {
    }
}
