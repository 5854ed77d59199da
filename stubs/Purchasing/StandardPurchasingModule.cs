// Stand-in for Unity IAP's UnityEngine.Purchasing.StandardPurchasingModule and IPurchasingModule: the store module that
// ConfigurationBuilder takes (the stand-in store is UnityPurchasing).
namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }
}
