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

        /// <summary>
        /// The flights logged on this device, kept with the settings' statistics.
        /// </summary>
        public List<Cloud.LogbookEntry> LogbookEntries
        {
            get { return ApplicationSettings.Instance.Statistics.LogbookEntries; }
            set { ApplicationSettings.Instance.Statistics.LogbookEntries = value; }
        }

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
