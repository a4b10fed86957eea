/*
 * Event data holding a settable product list and single product, both null until set.
 */
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.Utils
{
    public class RestoreTransactionEventArgs : EventArgs
    {
        public List<Product> RestoredProducts { get; set; }
        public Product ProductRestored { get; set; }
    }
}
