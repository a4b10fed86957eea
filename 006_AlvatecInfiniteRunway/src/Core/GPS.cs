namespace Alvatec.InfiniteRunway.Core
{
    using Alvatec.InfiniteRunway;

    /// <summary>
    /// Every setter and SetDirectTo ignore their input. navModeEnabled stays false, so Update does
    /// nothing.
    /// </summary>
    public class GPS : IGPS
    {
        private bool navModeEnabled = false;

        public Coordinate NextWaypoint
        {
            set
            {

            }
        }

        public bool NavModeEnabled
        {
            set
            {

            }
        }

        private string nextWaypointName;

        public string NextWaypointName
        {
            set
            {

            }
        }

        public void SetDirectTo(string ICAOCode)
        {

        }

        public void Update(float DeltaTime)
        {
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
