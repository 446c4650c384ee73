// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductMetadata (the billing service is not here): no store
// answers with prices, so a product shows "—" for its price and its id for its title.
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        internal ProductMetadata(string title)
        {
            localizedTitle = title;
        }

        public string localizedPriceString { get; } = "—";

        public decimal localizedPrice { get; }

        public string localizedTitle { get; }

        public string isoCurrencyCode { get; } = string.Empty;
    }
}
