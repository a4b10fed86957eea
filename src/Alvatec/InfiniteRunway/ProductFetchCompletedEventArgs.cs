using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A store product whose details the store fetched.
    /// </summary>
    public class ProductFetchCompletedEventArgs : EventArgs
    {
        public ClientProduct Product { get; set; }
    }

    public class ClientProduct
    {
        public string productId;
    }
}
