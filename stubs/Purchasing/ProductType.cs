// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductType: the kinds of store products.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
