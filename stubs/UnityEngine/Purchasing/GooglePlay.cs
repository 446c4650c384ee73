// Stand-in for Unity IAP's UnityEngine.Purchasing.GooglePlay (the billing service is not here): the store's name.
namespace UnityEngine.Purchasing
{
    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }
}
