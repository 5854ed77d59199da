// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductMetadata: a product's price as the store gives it.
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public ProductMetadata(string currencyCode, decimal localizedPrice)
        {
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string isoCurrencyCode { get; private set; }

        public decimal localizedPrice { get; private set; }
    }
}
