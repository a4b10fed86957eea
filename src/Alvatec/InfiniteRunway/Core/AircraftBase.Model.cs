using System;
using System.Linq;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The aircraft's visual models, one per level of detail.
    /// </summary>
    public partial class AircraftBase
    {
        /// <summary>
        /// Gets or sets the current aircraft model
        /// </summary>
        /// <value>The current model.</value>
        public AircraftModel CurrentModel { get; set; }

        /// <summary>
        /// The configuration, which tells what aircraft this is.
        /// </summary>
        public AircraftConfiguration Definition => Configuration;

        public AircraftModel[] Models { get; private set; }

        /// <summary>
        /// The ground under the aircraft, for its lights' effect: the up direction there, the
        /// height above it (m) and the ground point, from the camera.
        /// </summary>
        public Vector3D aircraftUp;
        public double aircraftHeight;
        public Vector3D aircraftGround;

        /// <summary>
        /// A model for each of the configuration's model files (the levels of detail, the first
        /// the closest), in the livery of that ID or else the first; the first is the one shown.
        /// </summary>
        partial void LoadModels(AircraftDataModel dataModel, Guid livery)
        {
            string[] files = Configuration.ModelFiles;
            if (files == null || files.Length == 0)
                return;
            CurrentLivery = dataModel.Liveries?.FirstOrDefault(x => x.ID == livery) ?? dataModel.Liveries?.FirstOrDefault();
            Models = files.Select(file => new AircraftModel(this, Configuration, file, dataModel, CurrentLivery)).ToArray();
            for (int i = 0; i < Models.Length; i++)
            {
                Models[i].LODIndex = i;
                Models[i].Load(this, files[i]);
                Models[i].InitializeObjects();
                Models[i].CreateCockpitAnimations();
                Models[i].SetVisibility(i == 0);
            }
            CurrentModel = Models[0];
        }

        /// <summary>
        /// An aircraft that is not flown here (another player's): its configuration, a control surface
        /// manager with no surfaces (its models' surfaces stay at rest) and its models in the livery of that ID.
        /// </summary>
        partial void InitializeFromDataModel(AircraftDataModel model, Guid livery, TextureQuality textureQuality, bool isUserAircraft, Guid id)
        {
            IsUserAircraft = isUserAircraft;
            ID = id;
            AircraftDataModel = model;
            Configuration = model.Configuration;
            ControlSurfaceManager = new ControlSurfaceManager(this);
            LoadAircraftModel(model, livery);
        }

        /// <summary>
        /// Takes the aircraft's models out of the scene.
        /// </summary>
        partial void DestroyModels()
        {
            if (Models != null)
                foreach (AircraftModel model in Models)
                    model.Destroy();
        }

        /// <summary>
        /// The shown model follows the aircraft: its place and the ground under it, how far and
        /// how large it is from the camera, its surfaces, gauges, propellers and lights.
        /// </summary>
        partial void UpdateModel(float dt)
        {
            if (CurrentModel == null)
                return;
            MatrixD world = State.Transformation;
            ShadingData shading = InfiniteRunwayCore.Instance.ShadingData;
            Vector3D fromCamera = world.Translation - shading.cameraPositionD;
            State.DistanceFromCamera = (float)fromCamera.Length();
            // Its bounding sphere's diameter on the screen: 2r/d of the screen's height over the
            // projection's scale.
            float pixels = Configuration.BoundingRadius / State.DistanceFromCamera * shading.RenderProj.projectionF.M22 * InfiniteRunwayGame.Instance.GraphicsDevice.Viewport.Height;
            State.ScreenCoverageCm = pixels / PlatformManager.ScreenDpi * 2.54f;

            aircraftUp = Vector3D.Normalize(world.Translation);
            aircraftHeight = FlightSimUtils.ConvertFeetToMeters((double)State.AltitudeAGL);
            aircraftGround = fromCamera - aircraftUp * aircraftHeight;
            WorldF = Transformation;
            WorldF.Translation = new Vector3((float)fromCamera.X, (float)fromCamera.Y, (float)fromCamera.Z);
            WorldViewF = WorldF * shading.cameraSpaceViewF;
            WorldViewProjectionF = WorldViewF * shading.RenderProj.projectionF;

            CurrentModel.SetTransform(ref world);
            CurrentModel.SetGroundElevation(FlightSimUtils.ConvertFeetToMeters((double)(State.AltitudeMSL - State.AltitudeAGL)));
            CurrentModel.SetVisibility(true);
            CurrentModel.Update(dt);
            CurrentModel.UpdateGauges(dt);
            CurrentModel.UpdatePropeller(dt, this);
            CurrentModel.UpdateLights(dt);
        }
    }
}
