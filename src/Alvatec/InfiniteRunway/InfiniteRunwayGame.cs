using System;
#if A || ANDROID
using Android.Runtime;
using Xamarin.Essentials;
#endif
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.IO.MemoryMappedFiles;
using System.Runtime.ExceptionServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#if ANDROID
using Android.Graphics;
#endif
#if IPHONE
using CoreGraphics;
using Foundation;
using UIKit;
using XamarinEssentialsApp;
#endif
using Alvatec.Framework;
using Alvatec.Framework.Networking;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.LocalAPI;
using InfiniteRunwayOlympus;
using Microsoft.Xna.Framework.Input;
#if PLATFORM_GOOGLIANS
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views.InputMethods;
using Google.SignIn;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
#endif
#if !NOT_STEAMWORKS
using Alvatec.SteamWrapper;
#endif
using System.Net.NetworkInformation;
using System.Net.Http;
using Alvatec.InfiniteRunway.Utils;
using Task = System.Threading.Tasks.Task;

namespace Alvatec.InfiniteRunway
{
    public partial class InfiniteRunwayGame : Game
    {
        private APIConnectionManager apiConnectionManager;
        private ApplicationSettings settings;

        public ApplicationSettings Settings { get => settings; set => settings = value; }

        protected WindowContainer windowContainer;
        protected InfiniteRunwayCore infiniteRunway;

        private RenleLixCloudService cloudService;
        private AuthManager authManager;
        private PackageManager packageManager;

        public RenleLixCloudService CloudService { get => cloudService; private set => cloudService = value; }

        public Situation CurrentSituation => infiniteRunway.CurrentSituation;

        /// <summary>
        /// The session joined on the server; before one, an empty one.
        /// </summary>
        public Cloud.SessionInfo CurrentServerInfo => RenleLixCloudService.CurrentSession ?? new Cloud.SessionInfo();
        public AuthManager AuthManager { get => authManager; set => authManager = value; }
        public PackageManager PackageManager { get => packageManager; set => packageManager = value; }

        private static InfiniteRunwayGame instance;

        public static InfiniteRunwayGame Instance { get => instance; private set => instance = value; }

        private GraphicsDeviceManager graphics;
        public GraphicsDeviceManager Graphics { get => graphics; set => graphics = value; }

        private CommandsManager _commandManager;
        public CommandsManager CommandManager { get => _commandManager; set => _commandManager = value; }

        private InputService _inputService;
        public InputService InputService { get => _inputService; set => _inputService = value; }


        private float deltaTime = 0;
        public float TotalGameTime { get => (float)UptimeInSeconds; set => deltaTime = value; }

        private int oldScreenWidth = 0;
        private int oldScreenHeight = 0;

        private DisplayOrientation lastOrientation;

        private int mainRenderTargetWidth = 0;
        public int MainRenderTargetHeight { get => mainRenderTargetHeight; set => mainRenderTargetHeight = value; }
        private int mainRenderTargetHeight = 0;
        public int MainRenderTargetWidth { get => mainRenderTargetWidth; set => mainRenderTargetWidth = value; }

        /// <summary>
        /// The scene's depth and environment map for the frame being drawn; null while none is made.
        /// </summary>
        public Texture2D CurrentDepthTexture { get; set; }
        public TextureCube CurrentEnvironment { get; set; }

        private static bool installerChecked = false;
        private static bool isOfficial = false;

        public static bool IsOfficial
        {
            get => isOfficial;
        }

        RemoteLogSystem remoteLogSystem;

        private Alvatec.Framework.Utils.NetworkConnectionTester connectionTester;

        RenderTarget2D mainRenderTarget;
        RenderTargetBinding[] mainRenderTargetBinding;

        public RenleLixAPIClient APIClient;

        private RenderingResolution currentRenderingResolution;
        private MultisamplingQuality currentMultisamplingQuality;

        public RenderTarget2D MainRenderTarget => mainRenderTarget;

        private RenderingContext renderingContext;
        public RenderingContext RenderingContext
        {
            get => renderingContext;
            set => renderingContext = value;
        }

        private StringBuilder profilerString;
        private float lastCursorX;
        private float lastCursorY;
        private Stopwatch cursorStopWatch;
        private VisualTouch touchFeedback;

        public InfiniteRunwayGame()
        {
            // The saved settings are read before this is the game: the setters that apply a value
            // to the game (full screen) wait for it to have its graphics.
            LoadSettings();
            Instance = this;
            CloudService = new RenleLixCloudService();

            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = settings.Resolution.Width;
            graphics.PreferredBackBufferHeight = settings.Resolution.Height;
            setFullscreenModeFromSettings();
            graphics.PreparingDeviceSettings += Graphics_PreparingDeviceSettings;
            graphics.DeviceResetting += Graphics_DeviceResetting;
            graphics.DeviceReset += Graphics_DeviceReset;
            Window.ClientSizeChanged += OnResize;
            Window.KeyDown += InputManager.KeyDown;
            Activated += InfiniteRunwayGame_Activated;
            Deactivated += InfiniteRunwayGame_Deactivated;
            Content = new Microsoft.Xna.Framework.Content.StandInEffectContentManager(Services);
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Reads Settings.json from the app data folder; a first start gets the defaults.
        /// </summary>
        private void LoadSettings()
        {
            var path = Path.Combine(FileSystem.AppDataRoot, SettingsFilename);
            settings = File.Exists(path) ? Newtonsoft.Json.JsonConvert.DeserializeObject<ApplicationSettings>(File.ReadAllText(path)) : new ApplicationSettings();
            ApplicationSettings.Instance = settings;
        }

        /// <summary>
        /// Writes the settings to Settings.json in the app data folder.
        /// </summary>
        public void SaveSettings()
        {
            Directory.CreateDirectory(FileSystem.AppDataRoot);
            File.WriteAllText(Path.Combine(FileSystem.AppDataRoot, SettingsFilename), Newtonsoft.Json.JsonConvert.SerializeObject(settings));
        }

        private void LogException(string message, Exception e)
        {
#if IPHONE
            nint code;

            if(string.IsNullOrEmpty(message))
                code = e == null ? -1 : e.HResult;
            else
                code = message.GetHashCode();

            NSError error = new NSError(new NSString("InfiniteRunwayGame"), code, new NSDictionary());

            MMP.LogNSError(error);
#endif
        }

        private void SetFullscreenMode()
        {
            try
            {
#if A || ANDROID
                if (settings.fullscreenMode && (int)Build.VERSION.SdkInt >= 19)
                {
                    graphics.IsFullScreen = true;
                    return;
                }
#else
                graphics.IsFullScreen = true;
#endif
                //Get Dessktop resolution
                int desktopWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
                int desktopHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

                //Calculate new resolution depending on the device
                settings.Resolution = new Resolution((int)(desktopWidth * 100 / Resolution.baseResolution[graphics.PreferredBackBufferWidth]),
                                                               (int)(desktopHeight * 100 / Resolution.baseResolution[graphics.PreferredBackBufferHeight]));

#if ANDROID
                if (settings.fullscreenMode)
                {
                    (Services.GetService(typeof(INative)) as AndroidNative).HideNavigationBar();
                    MainActivity.SetFullScreenModeFromImport(true);
                }
                else
                {
                    (Services.GetService(typeof(INative)) as AndroidNative).ShowNavigationBar();
                    MainActivity.SetFullScreenModeFromImport(false);
                }
#endif
                    
                graphics.PreferredBackBufferWidth = settings.Resolution.Width;
                graphics.PreferredBackBufferHeight = settings.Resolution.Height;

                graphics.ApplyChanges();
            }
            catch (PlatformNotSupportedException)
            {
                System.Diagnostics.Debug.WriteLine("MultiSampleAntiAlias is not supported");
            }
            catch (NoSuitableGraphicsDeviceException)
            {
                System.Diagnostics.Debug.WriteLine("MultiSampleAntiAlias is not supported");
            }
            catch (System.Exception e)
            {
                SendLog(e, false, "CSharpSetMultisampling_Android");
            }
        }

        public void setFullscreenModeFromSettings()
        {
            graphics.IsFullScreen = settings.fullscreenMode;
        }

        public static void SendLog(System.Exception e, bool previousLog, string diagnosticsID = null)
        {
            if (!previousLog)
            {
                Instance.remoteLogSystem.LastLog.detail = false;

                if (diagnosticsID != null)
                {
                    Instance.remoteLogSystem.LastLog.diagnosticsID = diagnosticsID;
                }
                else if (e != null)
                    Instance.remoteLogSystem.LastLog.diagnosticsID = e.ToString().ToSHA1() + "|" + glUtil.api_key + "|"; 

                if (UIManager.Instance != null && UIManager.Instance.CurrentPanel != null && e != null)
                    UIManager.Instance.ShowLoading(() => Instance.remoteLogSystem.SendClientLog(e));

                Instance.remoteLogSystem.LastLog = null;
            }
            else
                Instance.remoteLogSystem.LastLog.detail = true;

        }

        private void MotionHelper_Calibrated(object sender, EventArgs e)
        {
            if (_inputService != null && mainRenderTarget != null && RectangleUtil.IntersectPoint(0, 0, mainRenderTarget.Width, mainRenderTarget.Height, _inputService.MousePosition.X, _inputService.MousePosition.Y))
                _inputService.MotionHelper.SetCursorOrigin(_inputService.MousePosition);
        }

#if IPHONE
        /// <summary>
        /// Called when [orientation is changed].
        /// </summary>
        /// <param name="newOrientation">The new orientation.</param>
        public void Window_OrientationChanged(DisplayOrientation newOrientation)
        {
            authManager.OrientationChanged();
        }
#endif
        /// <summary>
        /// Called when [resize].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public void OnResize(object sender, EventArgs e)
        {
            GameWindow window = (GameWindow)sender;
            if (windowContainer == null)
                return;

            PlatformManager.ScreenWidth = window.ClientBounds.Width;
            PlatformManager.ScreenHeight = window.ClientBounds.Height;
            windowContainer.WindowWidth = window.ClientBounds.Width;
            windowContainer.WindowHeight = window.ClientBounds.Height;

            if (lastOrientation != window.CurrentOrientation)
            {
                if (_inputService != null)
                    _inputService.TouchHelper.cancel();
                lastOrientation = window.CurrentOrientation;
            }

            int newWidth = windowContainer.Bounds.Width;
            int newHeight = windowContainer.Bounds.Height;

            if (newWidth < 1 || newHeight < 1)
                return;

            if (oldScreenHeight != newHeight || oldScreenWidth != newWidth)
            {
                mainRenderTargetWidth = (int)((float)mainRenderTargetHeight * ((float)newWidth / (float)newHeight));
                createMainRenderTarget();

                oldScreenWidth = (int)newWidth;
                oldScreenHeight = (int)newHeight;

                if (UIManager.Instance != null)
                    UIManager.Instance.onWindowSizeChanged(windowContainer.Bounds.Width, windowContainer.Bounds.Height);
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            APIClient = new RenleLixAPIClient();
            APIClient.ManifestReceived += APIClient_ManifestReceived;
            APIClient.StateReceived += Client_StateReceived;

            renderingContext = new RenderingContext(Content, GraphicsDevice, null);

            apiConnectionManager = new APIConnectionManager();
            apiConnectionManager.Start();

            _inputService = new InputService(Window.Handle);
            _commandManager = new CommandsManager();
            _commandManager.Initialize();
            remoteLogSystem = new RemoteLogSystem(new IPEndPoint(IPAddress.Loopback, RemoteLogPort));
            authManager = new AuthManager();
            packageManager = new PackageManager();
            weatherManagerService = new WeatherManagerService(this);
            new SystemStatusService(this);
            // The sound system starts here on the desktop, as the platforms' own starters start theirs.
            Alvatec.Framework.Audio.fModSoundSystem.Initialize();
            Services.AddService(new AircraftSoundSystem());
            new ATC.NotamsManager(this);
            new ATC.SpeechSystem(this);
            // The scenery editor's and the builders' lines and markers are queued here and drawn after the frame.
            var debugRenderer = new DebugRenderer(this, SamplerState.LinearClamp);
            Services.AddService(debugRenderer);
            Components.Add(debugRenderer);
            // The core's planet reads its tile sets from the global configuration, so it is there before the core starts.
            globalConfiguration = ApiCall.GetGlobalConfig().GetAwaiter().GetResult();
            // Then the aircraft catalogue, and the packages of each aircraft's default livery (with what they depend on).
            if (packageManager.DownloadAirplanesManifest().GetAwaiter().GetResult())
                foreach (AircraftDataModel aircraft in AircraftManager.AircraftDataModels)
                    packageManager.DownloadPackage(aircraft.DefaultLivery.Package);

            base.Initialize();
            InitializeTargetElapsedTime();
            BeginTick();

            redirectDebugFile();
        }

        #region event handlers

        void APIClient_ManifestReceived(object sender, EventArgs e)
        {
            if (InfiniteRunwayOlympus.Startup.RunwayManager.UserRunways.Count == 0)
            {
                foreach (Alvatec.InfiniteRunway.LocalAPI.Runway addonRunway in ((RenleLixAPIClient)sender).Manifest.Runways)
                    if (Global.AirportManager.Airports.ContainsKey(addonRunway.Airport) &&
                        Global.AirportManager.Airports[addonRunway.Airport].Runways.Any(p => p.Name.ToLower() == addonRunway.Runway.ToLower()))
                        new Runway(
                            InfiniteRunwayOlympus.Startup.RunwayManager,
                            Global.AirportManager.Airports[addonRunway.Airport].Runways.First(p => p.Name.ToLower() == addonRunway.Runway.ToLower()),
                            addonRunway, true);
            }
            else
            {
                foreach (Alvatec.InfiniteRunway.LocalAPI.Runway addonRunway in ((RenleLixAPIClient)sender).Manifest.Runways)
                    if (Global.AirportManager.Airports.ContainsKey(addonRunway.Airport) &&
                        Global.AirportManager.Airports[addonRunway.Airport].Runways.Any(p => p.Name.ToLower() == addonRunway.Runway.ToLower()) &&
                        InfiniteRunwayOlympus.Startup.RunwayManager.UserRunways.Find(p => p.Airport == addonRunway.Airport && p.Designator == addonRunway.Runway) == null)
                        new Runway(
                            InfiniteRunwayOlympus.Startup.RunwayManager,
                            Global.AirportManager.Airports[addonRunway.Airport].Runways.First(p => p.Name.ToLower() == addonRunway.Runway.ToLower()),
                            addonRunway, true);
            }
        }

        void Client_StateReceived(object sender, EventArgs e)
        {
            ((RenleLixAPIClient)sender).ApplyState();

            foreach (DataRecordDocument dataRecordDocument in APIClient.DataRecordDocument.DataRecordDocuments)
                if (dataRecordDocument.Document.TotalDurationMilliseconds == 0)
                    FileHandler.CreateMP4File(dataRecordDocument.Name);
        }

        #endregion

        private void InitializeTargetElapsedTime()
        {
            graphics.SynchronizeWithVerticalRetrace = settings.VerticleSync && settings.MaxRefreshRate >= applicationToMaxRefreshRate();
            if (graphics.SynchronizeWithVerticalRetrace)
                InactiveSleepTime = TimeSpan.FromSeconds(1d / applicationToMaxRefreshRate());

            if (settings.MaxRefreshRate == 0)
                IsFixedTimeStep = false;
            else
            {
                IsFixedTimeStep = true;
                TargetElapsedTime = TimeSpan.FromMilliseconds(1000f / settings.MaxRefreshRate);
            }

            graphics.ApplyChanges();
        }

        private void Graphics_DeviceResetting(object sender, EventArgs e)
        {
        }

        private void Graphics_DeviceReset(object sender, EventArgs e)
        {
            Reload();
        }

        private void Graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            if (Resolution.MaxMultisampling(1.0f) < settings.AntiAliasingSamplingN0)
            {
                e.GraphicsDeviceInformation.PresentationParameters.DepthStencilFormat = DepthFormat.Depth24Stencil8;
                e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = Resolution.MaxMultisampling(1.0f);
                e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
            }

            e.GraphicsDeviceInformation.PresentationParameters.HardwareModeSwitch = settings.fullscreenMode;

            // Settings prior to creating buffers
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth = settings.Resolution.Width;
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight = settings.Resolution.Height;
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferFormat = SurfaceFormat.Color;
            e.GraphicsDeviceInformation.PresentationParameters.IsFullScreen = settings.fullscreenMode;
            e.GraphicsDeviceInformation.PresentationParameters.PresentationInterval = settings.VerticleSync ? PresentInterval.One : PresentInterval.Immediate;

#if A || ANDROID
            e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
#endif
        }

        private void InfiniteRunwayGame_Activated(object sender, EventArgs e)
        {
            Info("InfiniteRunwayGame_Activated");

            if (apiConnectionManager == null)
            {
                try
                {
                    apiConnectionManager = new APIConnectionManager();
                    apiConnectionManager.Start();
                }
                catch (Exception eException)
                {
                    LogException("InfiniteRunwayGame_Activated", eException);
                }
            }
        }

        private void InfiniteRunwayGame_Deactivated(object sender, EventArgs e)
        {
            Info("InfiniteRunwayGame_Deactivated");
        }

        protected void UpdateInDraw(GameTime gameTime)
        {
            deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (windowContainer != null)
                windowContainer.Update(gameTime);
        }

        public void BeginTick()
        {
            try
            {
                StateObject state = connectionTester != null ? connectionTester.State : null;
                if (state != null && !state.IsOpen() && apiConnectionManager != null)
                {
                    // Initialize new network connection 
                    connectionTester.Reconnect(GetServerAddress());

                    UIManager.Instance.CurrentPanel.OnNetworkDropped();
                    UIManager.Instance.ResetBackAction();
                }
            }
            catch (Exception e)
            {
                Info("Failed BeginTick -1");
            }

            try
            {
                if (infiniteRunway != null)
                {
                    infiniteRunway.BeginTick();
                }
            }
            catch (Exception e)
            {
                Info("Failed BeginTick 1, " + e.Message);
            }

            try
            {
                Input.MapFeaturesToHide.Clear();

                if (mainRenderTarget == null)
                    return;
            }
            catch (Exception e)
            {
                Info("Failed BeginTick 2, " + e.Message);
            }

            try
            {
                if (_inputService != null)
                    _inputService.Update(deltaTime);
            }
            catch (Exception e)
            {
                Info("Failed BeginTick 3, " + e.Message);
            }

            try
            {
                GraphicsDevice.SetRenderTarget(mainRenderTarget);
                mainRenderTargetBinding = GraphicsDevice.GetRenderTargets();
            }
            catch (Exception e)
            {
                Info("Failed BeginTick 4, " + e.Message);
            }
        }

        /// <summary>
        /// The window shows the splash screen while the core loads the world and the player is
        /// signed in.
        /// </summary>
        protected override void LoadContent()
        {
            windowContainer = new WindowContainer(Window.ClientBounds.Width, Window.ClientBounds.Height, new WindowContainer.PaddingRectangle());
            windowContainer.Pages = new Stack<PageBase>(new PageBase[] { new SplashScreenPage() });
            mainRenderTargetHeight = GraphicsDevice.PresentationParameters.BackBufferHeight;
            OnResize(Window, EventArgs.Empty);

            infiniteRunway = new InfiniteRunwayCore(GraphicsDevice);
            CloudService.InitializeStandaloneIAP();
            Task.Run(() => authManager.InitializeAuthentication());
        }

        protected override void Update(GameTime gameTime)
        {
            BeginTick();
            InputManager.NextFrame();
            Shaders.TotalTime = (float)UptimeInSeconds;

            while (mainThreadActions.TryDequeue(out Action action))
                action();
            Dispatcher.ExecuteInvokes();

            if (infiniteRunway.InitializationComplete && windowContainer.CurrentPage is SplashScreenPage)
                windowContainer.Navigate(new IntroPage(), true);

            try
            {
                currentResolution = settings.Resolution;

                if (APIClient != null)
                    APIClient.Update(gameTime);

                if (windowContainer != null)
                    windowContainer.Update(gameTime);
            }
            catch (Exception e)
            {
                SendLog(e, false, "CSharpUpdateRunwayInGameUpdate_Android");
            }

            try
            {
                if (_inputService != null)
                {
                    _inputService.MouseHelper.DiabledCursor = true;
                    _inputService.LateUpdate();
                }
            }
            catch (Exception e)
            {
                SendLog(e, false, "CSharpUpdateRunwayInInputService_Android");
            }

            _inputService?.ClearFrameEvents();

            // The game's services (the weather, the systems' status) update as its components.
            base.Update(gameTime);
        }

        public void UpdatePostEffectQuad()
        {
            renderingContext.UpdatePostEffectQuad();
        }

        public void RenderPostEffectQuad(VertexPositionNormalColorTexture[] vertices, ref Vector2D pixel)
        {
            renderingContext.RenderPostEffectQuad(vertices, ref pixel);
        }

        protected override void Draw(GameTime gameTime)
        {
            infiniteRunway.Draw(gameTime, renderingContext);
            GraphicsDevice.SetRenderTarget(mainRenderTarget);

            renderingContext.Begin();
            windowContainer.Render(renderingContext);
            renderingContext.End();

            EndTick();

            GraphicsDevice.SetRenderTarget(null);
            renderingContext.Begin();
            renderingContext.DrawImage(mainRenderTarget, GraphicsDevice.Viewport.Bounds);
            renderingContext.End();

            base.Draw(gameTime);
        }

        public void EndTick()
        {
            if (infiniteRunway != null)
                infiniteRunway.EndTick();

            if (mainRenderTarget == null)
                return;

            GraphicsDevice.SetRenderTargets(mainRenderTargetBinding);
        }

        private void SaveRenderTarget(string path, string filename)
        {
            EndScreenshot();

            var dir = new DirectoryInfo(path ?? ".");
            dir.Create();

            var pngFile = extractFreeFileName(Path.Combine(dir.FullName, filename), screenshotContext.Scale > 1 ? ".png" : ".jpg");
            var jpegFile = Path.Combine(dir.FullName, Path.ChangeExtension(pngFile, ".jpg"));

            WriteDebug($"Save PNG {pngFile}");

#if ANDROID
            if (screenshotContext.ScratchFile != null)
            {
                Task.Factory.StartNew(() =>
                {
                    Bitmap screenshot;
                    using (screenshotContext.ScratchFile)
                    using (screenshotContext.ScratchFileAccessor)
                    {
                        screenshot = Bitmap.CreateBitmap(screenshotContext.RenderTarget.Width, screenshotContext.RenderTarget.Height, Bitmap.Config.Argb4444!);
                        screenshot.CopyPixelsFromBuffer(NioUtils.AsIntBuffer(new UnmanagedMemoryStream(screenshotContext.ScratchPtr, screenshotContext.ScratchFileAccessor.Capacity)));
                    }

                    File.Delete(screenshotContext.ScratchFilePath);

                    var stream = File.OpenWrite(pngFile);
                    if (!screenshot.Compress(Bitmap.CompressFormat.Png!, 100, stream))
                        WriteDebug($"Could not compress PNG {pngFile}");
                    stream.Dispose();

                    var jpg = File.OpenWrite(jpegFile);
                    screenshot.Compress(Bitmap.CompressFormat.Jpeg, 100, jpg);
                    jpg.Dispose();

                    screenshot.Dispose();

                    Dispatcher.Dispatch(() =>
                    {
                        ModalAlert.Show("Xamarin Essentials Alert", "Screenshot saved", new[] { new ModalAlertButton { Text = "ok" } });
                        WriteDebug("Saved screenshot");
                    });
                });
            }
            else
#endif
            {
                using (FileStream png = File.Create(pngFile!))
                {
                    if (!FileNator.SaveAsPNG(screenshotContext.RenderTarget, png, screenshotContext.RenderTarget.Width, screenshotContext.RenderTarget.Height))
                    {
                        WriteDebug("Saving failed");
                        throw new Exception("Unable to save screenshot");
                    }
                }

                WriteDebug("Making 888 JPEG copy");
                Texture2D newVersion = XNAUtil.CopyAndMutateSurfaceFormat(screenshotContext.RenderTarget, SurfaceFormat.Color);

                WriteDebug("Saving JPEG copy");
                using (FileStream jpeg = File.Create(jpegFile!))
                {
                    if (!FileNator.SaveAsJPEG(newVersion, jpeg, newVersion.Width, newVersion.Height))
                    {
                        WriteDebug("Saving failed");
                        throw new Exception("Unable to save JPEG");
                    }
                }
                newVersion.Dispose();

                WriteDebug("Saved");
            }
        }

        public void Screenshot(string filename, bool immediate = false) => Screenshot(null!, filename, immediate);

        public void Screenshot(string path, string filename, bool immediate = false)
        {
            WriteDebug("Screenshot requested");

            if (immediate)
            {
                if (screenshotContext.Capturing)
                {
                    WriteDebug("Too early");
                    return;
                }
                SaveRenderTarget(path, filename);
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    while (true)
                    {
                        if (screenshotContext.Capturing)
                        {
                            Thread.Yield();
                            continue;
                        }

                        RunOnMainThread(() => SaveRenderTarget(path, filename));
                        break;
                    }
                });
            }

            WriteDebug("Exited method");
        }

        public void Screenshot() => Screenshot(null!, "screenshot.png", false);

        /// <summary>
        /// A screenshot at a multiple of the screen's resolution (1, 2, 4, ...).
        /// </summary>
        public void Screenshot(int scale)
        {
            screenshotContext.Scale = scale;
            Screenshot();
        }

        /// <summary>
        /// Whether a screenshot is being captured, and how far it is (0 to 1).
        /// </summary>
        public bool IsCapturingScreenshot(out double amount)
        {
            amount = screenshotContext.TotalFrameCount == 0 ? 1 : (double)screenshotContext.FrameCount / screenshotContext.TotalFrameCount;
            return screenshotContext.Capturing;
        }

        /// <summary>
        /// Sets whether the cursor should be shown when pointing at the app.
        /// </summary>
        public bool ShowCursor
        {
            set => IsMouseVisible = value;
        }

        /// <summary>
        /// Called when a memory warning is received.
        /// </summary>
        internal void MemoryWarningReceived()
        {
            if (infiniteRunway != null)
                infiniteRunway.MemoryWarningReceived();
        }

        public GlobalConfiguration GlobalConfiguration { get => globalConfiguration; set => globalConfiguration = value; }

        public WeatherManagerService WeatherManagerService { get => weatherManagerService; set => weatherManagerService = value; }

        private const string SettingsFilename = "Settings.json";
        private bool loadPending;
        private bool savePending;

        private GlobalConfiguration globalConfiguration;
        private WeatherManagerService weatherManagerService;
        private bool terminating;
        private bool loaded;

        ScreenshotContext screenshotContext;

        private static string fileImport;

        public static string ImportedFile { get => fileImport; internal set => fileImport = value; }

        /// <summary>
        /// The remote log server listens on this loopback port.
        /// </summary>
        public const int RemoteLogPort = 10114;

        private static readonly Stopwatch uptime = Stopwatch.StartNew();
        private static TextWriter debugWriter = TextWriter.Null;
        private readonly ConcurrentQueue<Action> mainThreadActions = new ConcurrentQueue<Action>();
        private Resolution currentResolution;

        public static double UptimeInSeconds => uptime.Elapsed.TotalSeconds;

        /// <summary>
        /// Debug text goes to debug.log in the app data folder.
        /// </summary>
        private void redirectDebugFile()
        {
            Directory.CreateDirectory(FileSystem.AppDataRoot);
            debugWriter = TextWriter.Synchronized(new StreamWriter(Path.Combine(FileSystem.AppDataRoot, "debug.log")) { AutoFlush = true });
        }

        public static void WriteDebug(string text)
        {
            debugWriter.WriteLine(text);
        }

        private static void Info(string text)
        {
            WriteDebug(text);
        }

        /// <summary>
        /// Switches the language of the texts; pages already built keep theirs.
        /// </summary>
        public static void SetCultureInfo(CultureInfo culture, bool startup)
        {
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            Alvatec.InfiniteRunway.Resources.AppResources.Culture = culture;
        }

        private void Reload()
        {
            createMainRenderTarget();
        }

        /// <summary>
        /// The pages and the scene are drawn into this target, then scaled onto the window.
        /// </summary>
        private void createMainRenderTarget()
        {
            mainRenderTarget?.Dispose();
            mainRenderTarget = new RenderTarget2D(GraphicsDevice, Math.Max(1, mainRenderTargetWidth), Math.Max(1, mainRenderTargetHeight), false,
                SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 0, RenderTargetUsage.PreserveContents);
        }

        private string GetServerAddress()
        {
            return settings.CloudServer;
        }

        /// <summary>
        /// Runs the action on the game's thread at the start of the next update.
        /// </summary>
        public void RunOnMainThread(Action action)
        {
            mainThreadActions.Enqueue(action);
        }

        /// <summary>
        /// MonoGame does not tell the display's refresh rate: 60 Hz is taken.
        /// </summary>
        private int applicationToMaxRefreshRate()
        {
            return 60;
        }

        /// <summary>
        /// The screenshot is the last frame drawn.
        /// </summary>
        private void EndScreenshot()
        {
            screenshotContext.RenderTarget = mainRenderTarget;
            screenshotContext.Capturing = false;
        }

        /// <summary>
        /// The path with the extension, or with " (2)", " (3)", ... before it if that file exists.
        /// </summary>
        private static string extractFreeFileName(string path, string extension)
        {
            string name = Path.ChangeExtension(path, extension);
            for (int i = 2; File.Exists(name); i++)
                name = Path.ChangeExtension(path, null) + " (" + i + ")" + extension;
            return name;
        }

        public struct ScreenshotContext
        {
            internal int Scale;

            /// <summary>
            /// Whether a screenshot is currently being performed.
            /// </summary>
            internal bool Capturing;

            internal int Width, Height;

            internal int FrameCount;
            internal int TotalFrameCount;
            internal byte[] FrameBuffer;

            internal RenderTarget2D RenderTarget;

            internal string ScratchFilePath;
            internal MemoryMappedFile ScratchFile;
            internal MemoryMappedViewAccessor ScratchFileAccessor;
            internal IntPtr ScratchPtr;
        }
    }
}
