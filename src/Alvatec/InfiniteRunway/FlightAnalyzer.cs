using System.Runtime.Serialization;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Determines if the player has caused damage to the aircraft.
    /// </summary>
    public class FlightAnalyzer
    {
        private float runwayCheckerTime;
        private int overspeedingMessageID;

        /// <summary>
        /// The aircraft in play currently.
        /// </summary>
        public AircraftBase Aircraft { get; set; }

        /// <summary>
        /// Binds the analyzer to one aircraft. The aircraft can also be replaced later through the
        /// property.
        /// </summary>
        public FlightAnalyzer(AircraftBase aircraft)
        {
            Aircraft = aircraft;
        }

        /// <summary>
        /// Generic update for the instance, begins checking if the player has damaged the aircraft.
        /// </summary>
        /// <param name="dt">Time change since last invocation.</param>
        public virtual void Update(float dt)
        {
            // The runway check runs before the speed check on every update.
            UpdateCurrentRunway(dt);
            UpdateFlightSpeed(dt);
        }

        /// <summary>
        /// Does nothing at present, so the per-update work happens in UpdateFlightSpeed and its
        /// overrides.
        /// </summary>
        private void UpdateCurrentRunway(float dt)
        {
        }

        /// <summary>
        /// Determines all tracked damage cases.
        /// </summary>
        /// <param name="dt">Time change since last invocation.</param>
        protected virtual void UpdateFlightSpeed(float dt)
        {

        }

        /// <summary>
        /// Renders damage info onto instruments.
        /// </summary>
        public virtual void Render()
        {
            
        }
    }
}
