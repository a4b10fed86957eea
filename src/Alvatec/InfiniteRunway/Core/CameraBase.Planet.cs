using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The ground under the camera, as the planet's terrain gives it.
    /// </summary>
    public abstract partial class CameraBase
    {
        private Planet planet;
        private static Planet.ElevationQuery? elevationQuery;

        partial void QueryGroundElevation(Vector3D normal)
        {
            planet = InfiniteRunwayCore.Instance?.Earth;
            if (planet == null)
            {
                return;
            }
            if (elevationQuery == null)
            {
                elevationQuery = planet.CreateElevationQuery();
            }
            Geodesy.NormalToLatLon(ref normal, out double lat, out double lon);
            // The planet answers a few frames after it is first asked; until then the last
            // answer stands.
            if (planet.QueryElevation(elevationQuery.Value, lat, lon, ref elevationQueryResult))
            {
                groundElevation = elevationQueryResult;
            }
        }
    }
}
