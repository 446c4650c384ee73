// Stand-in for the store-configuration package's StoreConfigurations namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace StoreConfigurations
{
    internal static class StoreConfigurationsNamespace
    {
    }
}
