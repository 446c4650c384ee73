// Stand-in for the store-configuration package's Stores namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace Stores
{
    internal static class StoresNamespace
    {
    }
}
