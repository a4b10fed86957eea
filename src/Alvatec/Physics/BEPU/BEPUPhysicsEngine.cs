namespace Alvatec.Physics.BEPU
{
    using InfiniteRunway;
    using Alvatec.Framework;
    using BEPUphysics;
    using Microsoft.Xna.Framework;

    public class BEPUPhysicsEngine : IAircraftPhysicsEngine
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

        public float TimeStep { get => _timeStep; set => _timeStep = value; }

        /// <summary>
        /// The space is made with the engine, so there is nothing left to set up.
        /// </summary>
        public bool Initialize()
        {
            return true;
        }

        public IAircraftPhysics CreateAircraft()
        {
            return new AircraftPhysics(this);
        }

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

        /// <summary>
        /// The physics works in single precision in the tangent frame of OriginLocation (Y up,
        /// east X); this maps that frame into the world.
        /// </summary>
        public MatrixD PhysicsOriginLocalToWorld
        {
            get
            {
                Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(tmpOriginLocation.Latitude), MathHelperD.ToRadians(tmpOriginLocation.Longitude), tmpOriginLocation.Altitude, 0, 0, 0, out MatrixD localToWorld);
                return localToWorld;
            }
        }

        public MatrixD PhysicsOriginWorldToLocal => MatrixD.Invert(PhysicsOriginLocalToWorld);
    }
}
