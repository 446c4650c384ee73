// Stand-in for Unity IAP's UnityEngine.Purchasing.ConfigurationBuilder (the billing service is not here): collects
// the products the game defines.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The store-specific id is the Google Play one (the device is an Android one), else the product id.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, storeIDs.ForStore(GooglePlay.Name) ?? id, type));
            return this;
        }
    }
}
