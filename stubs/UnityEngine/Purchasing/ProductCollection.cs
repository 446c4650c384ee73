// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductCollection (the billing service is not here).
using System;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; }

        public Product WithID(string id)
        {
            return Array.Find(all, product => product.definition.id == id);
        }

        public Product WithStoreSpecificID(string id)
        {
            return Array.Find(all, product => product.definition.storeSpecificId == id);
        }
    }
}
