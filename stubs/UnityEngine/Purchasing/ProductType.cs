// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductType (the billing service is not here).
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
