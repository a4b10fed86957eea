/*
 * Selects a configuration's fuel-tank weight points from all of its weight points, keeping their
 * original order.
 */
using System.Linq;
using Alvatec.Physics;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// A configuration's weight points by kind.
    /// </summary>
    public class WeightPointGroups
    {
        public WeightPointGroups(WeightPointDefinition[] weightPoints)
        {
            // A null array gives an empty FuelTanks instead of throwing.
            FuelTanks = (weightPoints ?? new WeightPointDefinition[0]).Where(w => w.WeightPointType == WeightPointType.FuelTank).ToArray();
        }

        public WeightPointDefinition[] FuelTanks { get; }
    }
}
