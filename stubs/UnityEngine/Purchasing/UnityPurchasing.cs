// Stand-in for Unity IAP's UnityEngine.Purchasing.UnityPurchasing (the billing service is not here): initializes at
// once with the products the builder defines; every purchase is declined unless a test's own call lets it through.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        internal static bool purchasesSucceed;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener, builder.products);
            listener.OnInitialized(controller, controller);
        }

        /// <summary>
        /// For tests only: lets the following purchases be paid. Their receipts still validate nowhere.
        /// </summary>
        public static void SetPurchasesSucceedForTests(bool succeed)
        {
            purchasesSucceed = succeed;
        }
    }
}
