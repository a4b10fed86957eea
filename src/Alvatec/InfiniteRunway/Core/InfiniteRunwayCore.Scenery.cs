/*
 * Creates, updates and draws the world: aviation data, airports, the weather model, the sky and
 * the planet. InitializeScenery builds them, registers the planet as a game service and publishes
 * the data, weather and input through SimInterface.Instance. UpdateScenery advances each one per
 * frame and feeds the weather model into the sky. DrawScenery clears with the camera's shading
 * data and then runs a fixed sequence: collect models, draw opaques, terrain, pavements, decals,
 * transparents and lights, then the editor overlay and finally the sky.
 */
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The world the flights take place in: the planet, the airports and the aviation data, and the
    /// atmosphere (its weather model and its sky).
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public Planet Earth { get; private set; }

        public AirportManager AirportManager { get; private set; }

        public AviationDataManager AviationDataManager { get; private set; }

        public Atmosphere AtmosphereModel { get; private set; }

        public AtmosphereV2 Atmosphere { get; private set; }

        partial void InitializeScenery()
        {
            AviationDataManager = new AviationDataManager();
            AirportManager = new AirportManager();
            AirportManager.Initialize();
            AtmosphereModel = new Atmosphere();
            Atmosphere = new AtmosphereV2();
            Atmosphere.Initialize();
            // graphicsDevice must already be set when InitializeScenery runs.
            Earth = new Planet(graphicsDevice, Ellipsoid.Default);
            InfiniteRunwayGame.Instance.Services.AddService(Earth);
            SimInterface.Instance = new SimInterface { AviationData = AviationDataManager, Atmosphere = AtmosphereModel, InputService = InputService.Instance };
        }

        partial void UpdateScenery(float dt)
        {
            AviationDataManager.Update(dt);
            AirportManager.Update(dt);
            AtmosphereModel.Update(dt);
            Atmosphere.Update(dt, TimeController.LocalGameTime, AtmosphereModel);
            Earth.Update();
        }

        partial void DrawScenery(float dt)
        {
            Renderer.Clear(graphicsDevice, ShadingData);
            // Animations are advanced and their updated list is cleared before any model is
            // submitted for this frame.
            SceneryModelManager.UpdateAnimations();
            SceneryModelManager.ResetUpdatedAnimationsList();
            AirportManager.RenderOpaque(dt, false);
            AircraftManager.Render();
            SceneryModelManager.Update(ShadingData.RenderProj);
            Renderer.DrawOpaques();
            Earth.Draw();
            Renderer.DrawTerrain();
            Renderer.DrawPavements();
            Renderer.DrawDecals();
            Renderer.DrawTransparents();
            AirportManager.RenderAlpha(dt);
            UserAircraft.Instance?.CurrentModel?.RenderLights(UserAircraft.Instance, ShadingData.RenderProj);
            Renderer.DrawLights();
            SceneryEditor.Render(dt, ShadingData.RenderProj);
            Atmosphere.Draw();
        }
    }
}
