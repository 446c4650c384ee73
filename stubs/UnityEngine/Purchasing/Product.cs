// Stand-in for Unity IAP's UnityEngine.Purchasing.Product (the billing service is not here).
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // The id serves as the title here, where Unity IAP fills metadata from the store's
            // answer.
            metadata = new ProductMetadata(definition.id);
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; }

        public bool hasReceipt
        {
            get { return receipt != null; }
        }

        public string receipt { get; internal set; }

        public string transactionID { get; internal set; }
    }
}
