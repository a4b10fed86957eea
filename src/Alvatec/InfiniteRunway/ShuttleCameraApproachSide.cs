/*
 * Places a fixed tower camera at a set coordinate, lifted 300 meters above the KEDW airport
 * elevation, and gives it a display name.
 */
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class ShuttleCameraApproachSide : TowerCamera
    {
        protected override void UpdateCameraPosition()
        {
            AirportDefinition airport = SimInterface.Instance.AviationData.GetAirportDefinition("KEDW");
            cameraPosition = InfiniteRunwayCore.Instance.Earth.GetPosition(new Coordinate(-117.8247604370117, 34.92351913452148));

            // The elevation is converted from feet before 300 is added, so the offset is in meters
            // and is applied on the Y component.
            cameraPosition += new Vector3(0, FlightSimUtils.ConvertFeetToMeters((float)airport.Elevation) + 300, 0);
            CapCameraElevation(ref cameraPosition);
        }

        public override string ToString()
        {
            return "Shuttle Camera 2";
        }
    }
}
