/*
 * Contract for a named fuel tank exposing capacity, remaining amount and level.
 */
using Microsoft.Xna.Framework;
namespace Alvatec.InfiniteRunway.Core
{
    public interface IFuelTank
    {
        double Capacity { get; set; }
        double Remaining { get; set; }
        double Level { get; set; }
        string Name { get; set; }
    }
}
