// Stand-in for Unity IAP's UnityEngine.Purchasing.AppleAppStore (the billing service is not here): the store's name.
namespace UnityEngine.Purchasing
{
    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }
}
