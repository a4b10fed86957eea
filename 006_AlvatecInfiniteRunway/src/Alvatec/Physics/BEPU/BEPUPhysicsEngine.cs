namespace Alvatec.Physics.BEPU
{
    using InfiniteRunway;
    using BEPUphysics;
    using Microsoft.Xna.Framework;

    public class BEPUPhysicsEngine
    {
        private BEPUphysics.Space _space = new BEPUphysics.Space();
        private Coordinate tmpOriginLocation;

        public Space Space
        {
            get => _space;
            private set => _space = value;
        }

        private bool recenterRequested;
        private float _timeStep;

        public float TimeStep { set => _timeStep = value; }

        /// <summary>
        /// Steps with the fixed TimeStep. The dt passed in is ignored, so TimeStep must be set
        /// before the first update.
        /// </summary>
        public void Update(float dt)
        {
            Space.Update(_timeStep);
        }

        private void DoRecenter()
        {
        }

        public void SetGravity(Vector3 v)
        {
            Space.ForceUpdater.Gravity = v;
        }

        internal void RequestRecenter(Coordinate originLocation, bool force = false)
        {
        }

        public Coordinate OriginLocation { set => tmpOriginLocation = value; }
    }
}
