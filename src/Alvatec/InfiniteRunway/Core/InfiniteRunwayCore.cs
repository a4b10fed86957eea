using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The simulator's core, one per game: it loads the world on a worker thread, then advances it
    /// once a frame from the game's BeginTick. Each part of the world (scenery, aircraft, ATC, ...)
    /// sits in its own partial file and hooks in through the partial methods below.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public static InfiniteRunwayCore Instance { get; private set; }

        /// <summary>
        /// Raised on the game's thread, in the first tick after the world has loaded.
        /// </summary>
        public event Action InitializationCompleted;

        public event EventHandler Paused;

        public bool InitializationComplete { get; private set; }

        public GameState GameState { get; set; }

        public InAppPurchaseManager InAppPurchaseManager { get; private set; }

        public TimeController TimeController { get; private set; }

        public Simulation Simulation { get; } = new Simulation();

        /// <summary>
        /// Scales the simulated time: 1 is real time.
        /// </summary>
        public float TimeMultiplier { get; set; } = 1;

        /// <summary>
        /// While set, IsPaused cannot be set to true.
        /// </summary>
        public bool DisablePause { get; set; }

        /// <summary>
        /// Pauses without showing the pause page.
        /// </summary>
        public bool HidePausePage { get; set; }

        public bool ShowDebug { get; set; }

        /// <summary>
        /// The fog the scene's effects draw.
        /// </summary>
        public EffectFeature.Fog FogQuality { get; set; } = EffectFeature.Fog.Exponential2;

        public bool NeedReLogin { get; set; }

        public bool ScreenshotCapture { get; set; }

        /// <summary>
        /// The first error the core ran into, kept until ClearException.
        /// </summary>
        public Exception Exception { get; private set; }

        private readonly GraphicsDevice graphicsDevice;
        private bool isPaused;
        private Task initialization;
        private readonly Stopwatch tickTime = new Stopwatch();

        public bool IsPaused
        {
            get { return isPaused; }
            set
            {
                if (value && DisablePause || value == isPaused)
                    return;
                isPaused = value;
                Paused?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool PausedState
        {
            get { return IsPaused; }
            set { IsPaused = value; }
        }

        public InfiniteRunwayCore(GraphicsDevice graphicsDevice)
        {
            Instance = this;
            this.graphicsDevice = graphicsDevice;
            GameState = GameState.Loading;
            InAppPurchaseManager = new PlayStoreManager();
            TimeController = new TimeController();
            initialization = Task.Run(() =>
            {
                InitializeSituation();
                InitializeAircraft();
                InitializeCameras();
                InitializeScenery();
                InitializeATC();
                InitializeReplay();
                InitializeInstruments();
            });
        }

        partial void InitializeSituation();
        partial void InitializeScenery();
        partial void InitializeAircraft();
        partial void InitializeCameras();
        partial void InitializeATC();
        partial void InitializeReplay();
        partial void InitializeInstruments();
        partial void UpdateScenery(float dt);
        partial void UpdateAircraft(float dt);
        partial void UpdateCameras(float dt);
        partial void UpdateATC(float dt);
        partial void UpdateReplay(float dt);
        partial void DrawScenery(float dt);
        partial void DrawInstruments(GameTime gameTime, RenderingContext context);

        /// <summary>
        /// Advances the world by the time since the last tick, scaled by TimeMultiplier; while
        /// paused only the clock warning check runs and the view follows the aircraft, which a
        /// reset moves.
        /// </summary>
        public void BeginTick()
        {
            float dt = (float)tickTime.Elapsed.TotalSeconds * TimeMultiplier;
            tickTime.Restart();

            if (!InitializationComplete)
            {
                if (!initialization.IsCompleted)
                    return;
                if (initialization.Exception != null && Exception == null)
                    Exception = initialization.Exception.InnerException;
                InitializationComplete = true;
                GameState = GameState.MainMenu;
                InitializationCompleted?.Invoke();
            }

            TimeController.Update(IsPaused ? 0 : dt);
            if (IsPaused)
            {
                UpdateCameras(0);
                return;
            }

            try
            {
                UpdateScenery(dt);
                UpdateAircraft(dt);
                UpdateCameras(dt);
                UpdateATC(dt);
                UpdateReplay(dt);
            }
            catch (Exception e)
            {
                Exception = Exception ?? e;
            }
        }

        /// <summary>
        /// Draws the world and the cockpit instruments into the render targets bound now; the
        /// instruments leave their canvas bound.
        /// </summary>
        public void Draw(GameTime gameTime, RenderingContext context)
        {
            if (!InitializationComplete)
                return;
            DrawScenery((float)gameTime.ElapsedGameTime.TotalSeconds);
            DrawInstruments(gameTime, context);
        }

        public void EndTick()
        {
        }

        public void MemoryWarningReceived()
        {
            GC.Collect();
        }

        public void ClearException()
        {
            Exception = null;
        }

        public void DisplayText(string format, params object[] items)
        {
            Console.WriteLine(format, items);
        }
    }
}
