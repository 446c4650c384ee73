// Stand-in for Unity IAP's UnityEngine.Purchasing.IStoreController (the billing service is not here).
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);

        void ConfirmPendingPurchase(Product product);
    }
}
