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

        private void SetTakeoffAircraftPosition(Runway runway, RunwayEnd runwayEnd)
        {
        }

        internal void SetAircraftPosition(Situation situation) {}

        public void SetLandingPosition(Runway runway, RunwayEnd runwayEnd, float distance) {}

        internal void SetAircraftPositionAtNearestFinalApproach(Airport airport, float distance) {}
    }
}
