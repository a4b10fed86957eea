namespace RenleLix.DataTypes
{
    /// <summary>
    /// Represents the state of a product.
    /// </summary>
    public enum ProductState
    {
        /// <summary>
        /// Unavailable is the zero value, so an unset ProductState reads as Unavailable.
        /// </summary>
        Unavailable,
        Purchased,
        Purchasing,
        NotPurchased
    }
}
