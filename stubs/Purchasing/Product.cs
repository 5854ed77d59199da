// Stand-in for Unity IAP's UnityEngine.Purchasing.Product: a store product; hasReceipt is true only once it is paid.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool hasReceipt { get; internal set; }
    }
}
