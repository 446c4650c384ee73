// Stand-in for Unity IAP's UnityEngine.Purchasing.PurchaseProcessingResult (the billing service is not here).
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }
}
