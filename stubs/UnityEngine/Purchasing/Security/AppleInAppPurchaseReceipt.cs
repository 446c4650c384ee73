// Stand-in for Unity IAP's UnityEngine.Purchasing.Security.AppleInAppPurchaseReceipt (the billing service is not
// here).
using System;

namespace UnityEngine.Purchasing.Security
{
    public class AppleInAppPurchaseReceipt
    {
        public int quantity;
        public string productID;
        public string transactionID;
        public string originalTransactionIdentifier;
        public DateTime purchaseDate;
        public DateTime originalPurchaseDate;
        public DateTime subscriptionExpirationDate;
        public DateTime cancellationDate;
    }
}
