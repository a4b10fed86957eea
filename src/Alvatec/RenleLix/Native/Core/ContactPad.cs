using Alvatec.Physics;
using Alvatec.RenleLix.Native.Core.Geometry;

namespace Alvatec.RenleLix.Native.Core
{
    /// <summary>
    /// Where the aircraft's weight meets the ground: the weight and ground contact of each extended
    /// gear leg (nose, left, right), the extra weight each leg carries, and the fuel dump state.
    /// </summary>
    public class ContactPad
    {
        public FuelDumpState FuelDumpState { get; set; }

        public Vector3 ExtendedLandingGearWeight { get; set; }

        public Vector3 ExtendedLandingGearGround { get; set; }

        public Vector3[] ContactWeights { get; } = new Vector3[3];

        /// <summary>
        /// The leg that carries a weight point: the nose leg for one on the centre line, else the
        /// leg on its side; -1 for a point without a region.
        /// </summary>
        public int GetIndex(Region region, Vector2 position)
        {
            if (region.IsEmpty)
                return -1;
            return position.X < 0 ? 1 : position.X > 0 ? 2 : 0;
        }
    }
}
