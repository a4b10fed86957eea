namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A source that puts its rows into a list box's factory itself.
    /// </summary>
    public interface IFactoryItemSupplier
    {
        void SupplyItems(ListItemFactory factory);
    }
}
