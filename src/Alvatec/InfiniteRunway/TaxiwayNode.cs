/*
 * Declares a scenery item type that adds nothing to its base.
 */
namespace Alvatec.InfiniteRunway
{
    public class TaxiwayNode : SceneryManagerItemBase
    {
    }
}
