/*
 * Purchase states of a store product. Unavailable is 0, so it is the default value.
 */
namespace Alvatec.InfiniteRunway.Cloud
{
    public enum ProductState
    {
        Unavailable,
        Purchased,
        Purchasing,
        NotPurchased,
    }
}
