// Stands in for the app store's consumable purchase type (no store on the desktop).
namespace Alvatec.InfiniteRunway.Store
{
    public class ConsumablePurchase
    {
    }
}
