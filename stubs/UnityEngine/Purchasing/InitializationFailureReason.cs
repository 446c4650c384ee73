// Stand-in for Unity IAP's UnityEngine.Purchasing.InitializationFailureReason (the billing service is not here):
// the stand-in always initializes, so no reason is ever reported.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }
}
