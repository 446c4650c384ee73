// Stand-in for the store-configuration package's StoreConfigurationHelper (it is not here): the game only names its
// nested StoreID in a `using` alias, so the enum holds the one store this build is for.
public static class StoreConfigurationHelper
{
    public enum StoreID
    {
        GooglePlay
    }
}
