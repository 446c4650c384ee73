// Stand-in for Unity IAP's UnityEngine.Purchasing.IDs (the billing service is not here): a product's id per store.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class IDs
    {
        readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                idByStore[store] = id;
            }
        }

        internal string ForStore(string store)
        {
            return idByStore.TryGetValue(store, out string id) ? id : null;
        }
    }
}
