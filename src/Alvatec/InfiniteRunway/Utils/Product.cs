using System;
using System.Runtime.CompilerServices;
using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway.Utils
{
    /// <summary>
    /// Represents an available product in an Apple IAP serivce.
    /// </summary>
    public class Product
    {
        string _id;
        string _name;
        string _description;
        string _localizedPrice;
        string _currencyCode;
        ProductState _state;
        float _price;
        object _tag;

        /// <summary>
        /// Internal, so only this assembly can set the purchase receipt.
        /// </summary>
        string _receipt;

        /// <summary>
        /// Sets the ID
        /// </summary>
        /// <value>The ID.</value>
        public Guid ID
        {
            // Write-only. Product IDs are Guids on this side.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {}
        }

        /// <summary>
        /// Sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {}
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {}
        }
        /// <summary>
        /// Sets the localized price.
        /// </summary>
        /// <value>The localized price.</value>
        public string LocalizedPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {}
        }

        /// <summary>
        /// Sets the currency code.
        /// </summary>
        /// <value>The currency code.</value>
        public string CurrencyCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {}
        }

        /// <summary>
        /// Sets the locale.
        /// </summary>
        /// <value>The locale.</value>
        public string Locale
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {}
        }

        /// <summary>
        /// Sets the state.
        /// </summary>
        /// <value>The state.</value>
        public ProductState State
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {}
        }

        /// <summary>
        /// Sets the price.
        /// </summary>
        /// <value>The price.</value>
        public float Price
        {
            // Kept as a float alongside LocalizedPrice. The LocalizedPrice string is the one meant
            // for display.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {}
        }

        /// <summary>
        /// Sets the receipt.
        /// </summary>
        /// <value>The receipt.</value>
        internal string Receipt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {}
        }

        /// <summary>
        /// Sets a generic value tag.
        /// </summary>
        /// <value>The tag.</value>
        public object Tag
        {
            // Free slot for a caller to attach its own object to the product.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {}
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Product"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Product()
        { }
    }
}
