// Stand-in for Unity IAP's store controller behind UnityEngine.Purchasing.IStoreController (the billing service is
// not here). It also serves as the (empty) extension provider.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    class StoreController : IStoreController, IExtensionProvider
    {
        readonly IStoreListener listener;
        int transactionCount;

        internal StoreController(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection(definitions.ConvertAll(definition => new Product(definition)).ToArray());
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!UnityPurchasing.purchasesSucceed)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            transactionCount++;
            // Unity IAP takes transaction ids from the store; here they count up per controller,
            // so the first purchase gets GPA.1 and the next GPA.2.
            product.transactionID = "GPA." + transactionCount;
            product.receipt = GoogleReceipt(product);
            // The returned result is ignored, unlike Unity IAP, where Pending keeps the
            // transaction open until ConfirmPendingPurchase and Complete finishes it.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            // Nothing is pending at a store here.
        }

        /// <summary>
        /// A receipt in Google Play's shape, unsigned.
        /// </summary>
        string GoogleReceipt(Product product)
        {
            string purchase = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", product.transactionID },
                { "packageName", Application.identifier },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", "token." + product.transactionID },
                { "autoRenewing", product.definition.type == ProductType.Subscription },
            });
            string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", purchase }, { "signature", string.Empty } });
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", product.transactionID },
                { "Payload", payload },
            });
        }
    }
}
