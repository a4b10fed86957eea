using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Alvatec.Physics;
using Alvatec.Framework;
using System.ComponentModel;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Placement on the planet at a situation's runway, final approach or airport.
    /// </summary>
    public partial class UserAircraft
    {
        private Planet planet;

        /// <summary>
        /// On the runway end's threshold, on its wheels, heading down the runway, at rest with the
        /// throttle at idle.
        /// </summary>
        private void SetTakeoffAircraftPosition(Runway runway, RunwayEnd runwayEnd)
        {
            RunwayEndDefinition end = runwayEnd == RunwayEnd.High ? runway.Definition.HighEnd : runway.Definition.LowEnd;
            FlightCommands.ThrottleAxis.OverrideValue = 1000;
            SetAircraftPosition(end.Location, (float)end.Location.Altitude + Configuration.ResetAltitudeOffset, end.Heading, 0, 0);
        }

        internal void SetAircraftPosition(Situation situation) {}

        /// <summary>
        /// On the runway end's extended centre line, distance metres before it and on a 3 degree
        /// glide path above it, heading down the runway at the final approach speed (knots), with
        /// the final approach flaps and the gear down.
        /// </summary>
        public void SetLandingPosition(Runway runway, RunwayEnd runwayEnd, float distance)
        {
            RunwayEndDefinition end = runwayEnd == RunwayEnd.High ? runway.Definition.HighEnd : runway.Definition.LowEnd;
            SetFlapsIndex(Configuration.FinalApproachFlapsIndex);
            SetGearState(GearState.Down);
            SetAircraftPosition(Runway.ProjectFinalApproach(end, distance), (float)end.Location.Altitude + distance * MathF.Tan(MathHelper.ToRadians(3)), end.Heading,
                FlightSimUtils.ConvertKnotsToMetersPerSecond(Configuration.FinalApproachResetSpeed), 0);
        }

        internal void SetAircraftPositionAtNearestFinalApproach(Airport airport, float distance)
        {
            if (NearestRunwayEnd(airport, out Runway runway, out RunwayEnd runwayEnd))
                SetLandingPosition(runway, runwayEnd, distance);
        }

        /// <summary>
        /// The airport nearest the aircraft in the aviation database, with its runways; null when
        /// none is within its search range.
        /// </summary>
        private Airport NearestAirport
        {
            get
            {
                AirportDefinition definition = InfiniteRunwayCore.Instance.AviationDataManager.GetNearestAirport(State.Location);
                return definition == null ? null : InfiniteRunwayCore.Instance.AirportManager.GetAirport(definition);
            }
        }

        /// <summary>
        /// Of the airport's runways, the end nearest the aircraft; false without an airport.
        /// </summary>
        private bool NearestRunwayEnd(Airport airport, out Runway nearest, out RunwayEnd nearestEnd)
        {
            nearest = null;
            nearestEnd = RunwayEnd.Low;
            double nearestDistance = double.MaxValue;
            foreach (Runway runway in airport?.Runways ?? new Runway[0])
            {
                foreach (RunwayEnd end in new[] { RunwayEnd.Low, RunwayEnd.High })
                {
                    double distance = Coordinate.Distance(State.Location, (end == RunwayEnd.High ? runway.Definition.HighEnd : runway.Definition.LowEnd).Location);
                    if (distance < nearestDistance)
                    {
                        nearest = runway;
                        nearestEnd = end;
                        nearestDistance = distance;
                    }
                }
            }
            return nearest != null;
        }
    }
}
