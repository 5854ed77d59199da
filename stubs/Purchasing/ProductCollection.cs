// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductCollection: the store's products by id.
using System.Linq;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; private set; }

        /// <summary>
        /// Null when the store has no product with that id.
        /// </summary>
        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }
}
