using System.Collections.Generic;
using Alvatec.InfiniteRunway.Utils;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The app's data: the products the store has restored.
    /// </summary>
    public class AppData
    {
        private readonly List<Product> restoredProducts = new List<Product>();

        public static AppData CurrentAppData { get; } = new AppData();

        public List<Product> GetRestoredProducts()
        {
            return restoredProducts;
        }

        public void RestoreProduct(Product product)
        {
            if (product != null && !restoredProducts.Contains(product))
                restoredProducts.Add(product);
        }
    }
}
