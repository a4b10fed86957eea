/*
 * Holds the GPS's next waypoint coordinate, its name and a nav-mode flag as plain settable values.
 * Update, given the frame's time step, picks a new waypoint only while nav mode is on.
 */
namespace Alvatec.InfiniteRunway.Core
{
    using Alvatec.InfiniteRunway;

    /// <summary>
    /// Every setter and SetDirectTo ignore their input. navModeEnabled stays false, so Update does
    /// nothing.
    /// </summary>
    public class GPS : IGPS
    {
        /// <summary>
        /// Defaults to off, so Update skips waypoint picking until NavModeEnabled is set to true.
        /// </summary>
        private bool navModeEnabled = false;

        private Coordinate nextWaypoint;

        public Coordinate NextWaypoint
        {
            get { return nextWaypoint; }
            set { nextWaypoint = value; }
        }

        public bool NavModeEnabled
        {
            get { return navModeEnabled; }
            set { navModeEnabled = value; }
        }

        private string nextWaypointName;

        public string NextWaypointName
        {
            get { return nextWaypointName; }
            set { nextWaypointName = value; }
        }

        public void SetDirectTo(string ICAOCode)
        {

        }

        public void Update(float DeltaTime)
        {
            // The time step is not used here; only this flag decides.
            if (this.navModeEnabled)
            {
                this.PickNewWaypoint();
            }
        }

        private void PickNewWaypoint()
        {
            
        }
    }
}
