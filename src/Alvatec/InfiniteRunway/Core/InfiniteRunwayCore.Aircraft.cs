using System;
using Alvatec.Physics.BEPU;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The player's aircraft and the physics it flies in. The aircraft exists during a flight: the
    /// flight's start makes it (its body from the physics engine, then Initialize from the data
    /// model, placed at the start location). Each frame the aircraft updates, then the physics
    /// steps and its sounds follow it.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public const float PhysicsTimeStep = 1 / 60f;

        public UserAircraft Aircraft { get; private set; }

        /// <summary>
        /// The aircraft the cameras and instruments follow.
        /// </summary>
        public AircraftBase CurrentAircraft => Aircraft;

        public BEPUPhysicsEngine PhysicsEngine { get; private set; }

        partial void InitializeAircraft()
        {
            PhysicsEngine = new BEPUPhysicsEngine { TimeStep = PhysicsTimeStep };
            PhysicsEngine.Initialize();
        }

        /// <summary>
        /// Starts the flight of the run situation: the aircraft of its plane, its engines running,
        /// placed at its start location heading down the runway, the cameras following it, its
        /// sounds, then the world plays.
        /// </summary>
        public void StartGame()
        {
            Situation situation = RunSituation;
            UserAircraft aircraft = new UserAircraft { AircraftPhysics = PhysicsEngine.CreateAircraft() };
            aircraft.Initialize(situation.CurrentPlane, Guid.Empty, ApplicationSettings.Instance.TextureQuality, false);
            SituationStartLocation start = situation.StartLocation;
            // The physics works in single precision about an origin at the start location.
            PhysicsEngine.OriginLocation = start.Location;
            // The aircraft stands on its wheels there: its reset altitude offset above the ground.
            aircraft.SetAircraftPosition(start.Location, (float)start.Location.Altitude + aircraft.Configuration.ResetAltitudeOffset, start.RunwayDefinition == null ? 0 : (start.RunwayEnd == RunwayEnd.High ? start.RunwayDefinition.HighEnd : start.RunwayDefinition.LowEnd).Heading, 0, 0);
            // It is held there until the world about it has loaded.
            aircraft.EnablePhysics = false;
            // The engines run from the start unless the settings leave them to the pilot.
            if (ApplicationSettings.Instance.AutoStartEngine)
                aircraft.Systems.AutoStart(true);
            Aircraft = aircraft;
            SimInterface.Instance.Aircraft = aircraft;
            SetCamerasTarget(aircraft);
            CurrentCamera?.Activate();
            SoundManager.Start(aircraft);
            ReplayManager.StartSession();
            GameState = GameState.Playing;
        }

        /// <summary>
        /// The flight's aircraft goes, with its body and its sounds, and the cameras stop following it.
        /// </summary>
        private void DestroyAircraft()
        {
            if (Aircraft == null)
                return;
            SetCamerasTarget(null);
            SoundManager.Stop();
            Aircraft.Destroy();
            Aircraft = null;
            SimInterface.Instance.Aircraft = null;
        }

        private void SetCamerasTarget(AircraftBase aircraft)
        {
            foreach (CameraContainer container in CameraContainers)
                foreach (CameraBase camera in container.Cameras)
                    camera.TargetAircraft = aircraft;
        }

        partial void UpdateAircraft(float dt)
        {
            if (Aircraft == null)
                return;
            // The ground under the aircraft is there once the world about it has loaded.
            Aircraft.EnablePhysics |= Earth.IsReady;
            Aircraft.Update(dt);
            PhysicsEngine.Update(dt);
            SoundManager.Update();
        }
    }
}
