// Stand-in for Unity IAP's UnityEngine.Purchasing.Security.AppleReceipt (the billing service is not here).
using System;

namespace UnityEngine.Purchasing.Security
{
    public class AppleReceipt
    {
        public string bundleID;
        public DateTime receiptCreationDate;
        public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts;
    }
}
