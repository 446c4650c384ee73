// Stand-in for Unity IAP's UnityEngine.Purchasing.PurchaseFailureReason (the billing service is not here).
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        ProductUnavailable,
        ExistingPurchasePending,
        DuplicateTransaction
    }
}
