/*
 * Runs the in-flight page. On first show it starts the game, builds the HUD and takes its pause,
 * crash and center-message panels from it. It wires the HUD buttons to pause the flight and open
 * reset, weather, time, settings and weight-and-balance pages, and it subscribes to pause, crash,
 * position-reset and system-message events. Each frame, Udpate advances the HUD while the flight
 * plays, drives the wait dialog from login and model state, finishes a flight end once saving
 * stops, and surfaces errors and connection-retry text. EndFlight sets flightUnloading; Udpate
 * then calls ExitGame and Destroy and navigates back.
 */
#define UI_ENABLED
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Resources;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;
using System;

namespace Alvatec.InfiniteRunway
{
/// <summary>
/// Most panels and buttons held here are looked up by name in hud2, so they stay null until
/// OnNavigatedTo has built the HUD.
/// </summary>
[Preserve (AllMembers = true)]
public class GamePage : PageBase
{
	private Hud2 hud2;
	private Button calibrationButton;
	private Button traceButton;
	private AirTrafficControllerPage atcPage;
	private LiveReplayPage liveReplayPage;
	/// <summary>
	/// Set by DoEndFlight. Udpate polls it and, once the flight loader stops saving, clears it and
	/// finishes the exit.
	/// </summary>
	private bool flightUnloading = false;
	private Canvas pausedGamePanel;
	private Canvas crashGamePanel;
	private bool _showDebug;
	private Canvas waitCanvas;
	private TextBlock waitTextBlock;
	private TextBlock centerMessageTextBlock;
	private WarningMessageControl warningControl;

	/// <summary>
	/// Latches true once the wait canvas is removed. DismissWaitDialog then removes the canvas only
	/// once, and Udpate skips all of its wait-dialog checks.
	/// </summary>
	private bool waitDialogDismissed = false;
	/// <summary>
	/// Seconds summed from dt in Udpate. The spinner angle and the 3-second sound-start timeout
	/// read it.
	/// </summary>
	private float totalTime = 0;
	private bool waitForDraw = false;
	/// <summary>
	/// When true, the next Udpate while the wait dialog is up cancels login and clears the flag.
	/// </summary>
	private bool loadingCancelled = false;
	/// <summary>
	/// These hold the controls that were selected when the warning message showed.
	/// HideWarningMessageControl drops both.
	/// </summary>
	private UIControl pausedPanelFocusedControl;
	private UIControl hudFocusedControl;
	private Button reset20SecsAgoButton;
	private Button resetFinalApproachButton;
	private Button resetTakeOffButton;
	private Button weatherButton;
	private Button timeButton;
	private Button settingsButton;
	private Button weightAndBalanceButton;
	private Button crashPageResetFinalApproachButton;
	private Button crashPageReplayButton;
	private Button crashPageResetTakeoffButton;
	private Button crashPageReset20SecsAgoButton;
	private bool showSplashScreen = false;

	/// <summary>
	/// Write-only. Assigning a HUD before the page shows makes OnNavigatedTo skip its whole
	/// first-show setup, since that setup runs only while hud2 is null.
	/// </summary>
	public Hud2 Hud2
	{
		set
		{
			hud2 = value;
		}
	}

	/// <summary>
	/// The controller's page, which covers the flight in ATC mode.
	/// </summary>
	internal AirTrafficControllerPage AirTrafficControllerPage
	{
		set
		{
			atcPage = value;
		}
	}

	public bool ShowDebug
	{
		set
		{
			_showDebug = value;
		}
	}

	public TextBlock CenterMessageTextBlock
	{
		set
		{
			centerMessageTextBlock = value;
		}
	}

	/// <summary>
	/// Reads the core singleton on each access, so it follows whichever aircraft the core holds
	/// now.
	/// </summary>
	public UserAircraft Aircraft { get { return InfiniteRunwayCore.Instance.Aircraft; } }

	/// <summary>
	/// Acts only if this page added the splash and the splash is still the top page. The flag is
	/// cleared first, so a second call does nothing.
	/// </summary>
	void RemoveSplashScreen ()
	{
		if (showSplashScreen) {
			showSplashScreen = false;
			var pages = UIManager.Pages;
			var last = pages[pages.Count - 1];
			if (last is SplashScreenPage) {
				UIManager.RemovePage (last, () => { });
			}
		}
	}

	public GamePage()
	{
		// InitializePageUI reads hud2, pausedGamePanel and the other panels: the HUD is made, with
		// the flight's aircraft, when the page shows (OnNavigatedTo), which then calls it. The
		// page's own UI manager takes the HUD's panels.
		var instance = InfiniteRunwayCore.Instance;
		InitializeResizeGrid();

		if (Configuration.ShowLogOnStartup)
		{
			SplashScreenPage page = new SplashScreenPage();
			showSplashScreen = true;
			UIManager.AddPage(page, () => { RemoveSplashScreen (); });
		}
		else {
			RemoveSplashScreen ();
		}

		// If core initialization has already finished, the handler runs now; otherwise it is
		// subscribed to run later. Either way, ShowDebug takes the run situation's weather debug
		// flag.
		if (instance.InitializationComplete)
			InitializationComplete();
		else
			instance.InitializationCompleted += InitializationComplete;

		// The handler skips the fade when the center text block isn't assigned yet or is already
		// mid-fade.
		instance.TimeController.TimeWarning += delegate (object a, EventArgs b)
		{
			// "Time appears to have changed backwards, freezing for X seconds."
			if (centerMessageTextBlock != null && !centerMessageTextBlock.IsProcessingVisibility)
				centerMessageTextBlock.FadeOutIn(1, 3);
		};
	}

	/// <summary>
	/// Hides the warnings and drops the control references that ShowWarningMessage saved.
	/// </summary>
	public void HideWarningMessageControl()
	{
		warningControl.Hide ();
		hudFocusedControl = null;
		pausedPanelFocusedControl = null;
	}

	/// <summary>
	/// Needs the HUD, pause panel and warning control built in OnNavigatedTo. It deselects and
	/// stores the current selection and the HUD's selection, then raises the warning panel (ZIndex
	/// 1000, its items 1001) above the pause panel (2). It stamps LastMessageTime with the core
	/// clock and shows each pending system message when a network exists.
	/// </summary>
	public void ShowWarningMessage ()
	{
		pausedPanelFocusedControl = UIManager.SelectedControl;
		if (pausedPanelFocusedControl != null)
			pausedPanelFocusedControl.IsSelected = false;
		hudFocusedControl = hud2.getSelectedControl ();
        hud2.getControl("RootPanel").UpdateButtonsOnly (false);
        hud2.getControl("PausedGamePanel").UpdateButtonsOnly(false);
        pausedGamePanel.UpdateButtonsOnly (true);
        hud2.getControl("RootPanel").UpdateButtonsOnly (true);

        pausedGamePanel.ZIndex = 2;

		warningControl.ZIndex = 1000;
		foreach (var child in warningControl.Children)
			child.ZIndex = 1001;
		warningControl.Visible = true;
        InfiniteRunwayCore.Instance.LastMessageTime = InfiniteRunwayCore.Instance.TotalSeconds;
        if (InfiniteRunwayCore.Instance.Network != null) {
            foreach (var msg in InfiniteRunwayCore.Instance.Network.SystemMessaging.Messages) {
                warningControl.Show (msg);
            }
        }
		warningControl.BringToFront ();
		warningControl.BringToFront ();
    }

    /// <summary>
    /// Subscribed in OnNavigatedTo and removed in Destroy, together with the handler below. They
    /// keep the warning list in step with the network's system messages.
    /// </summary>
    private void SystemMessaging_MessageDeleted (object sender, DeleteMessageEventArgs e)
    {
        warningControl.RemoveItem (e.MessageID);
    }

    private void SystemMessaging_NewMessage (object sender, MessageEventArgs e)
    {
        warningControl.Show (e);
    }

    /// <summary>
    /// The run situation's flight starts here when the page first shows, with its HUD. Network
    /// must not be null here; the handlers added then are removed in Destroy, once the flight has
    /// unloaded.
    /// </summary>
    public override void OnNavigatedTo()
	{
		base.OnNavigatedTo();
        var instance = InfiniteRunwayCore.Instance;
        // A null hud2 marks the first show. Later returns to this page skip this block, so the
        // game starts and the handlers attach once per HUD.
        if (hud2 == null)
        {
            instance.StartGame();
            hud2 = new Hud2();
            pausedGamePanel = hud2.getControl<Canvas>("PausedGamePanel");
            crashGamePanel = hud2.getControl<Canvas>("CrashGamePanel");
            centerMessageTextBlock = hud2.getControl<TextBlock>("CenterMessageTextBlock");
            warningControl = new WarningMessageControl();
            instance.Paused += PausedStateChanged;
            // InitializePageUI needs hud2 and both panels assigned above.
            InitializePageUI();
            if (atcPage != null)
            {
                // The controller page sits in a canvas sized to the UI container. Its bounds are
                // copied from that canvas once it is added, so both match.
                var panel = new Canvas { Bounds = UIManager.ContainerBounds };
                panel.AddChild(atcPage);
                UIManager.AddChild(panel);
                atcPage.Bounds = panel.Bounds;
            }
            // Network must already exist here; Destroy removes these two handlers.
            InfiniteRunwayCore.Instance.Network.SystemMessaging.NewMessage += SystemMessaging_NewMessage;
            InfiniteRunwayCore.Instance.Network.SystemMessaging.MessageDeleted += SystemMessaging_MessageDeleted;
            // A replayed session shows the replay page over the flight, on the HUD's touch area.
            if (CloudService.ReplayMode)
            {
                liveReplayPage = new LiveReplayPage { Bounds = Bounds };
                UIManager.AddChild(liveReplayPage);
            }
        }
    }

    public override void OnNavigatedFrom(PageBase nextPage)
	{
		base.OnNavigatedFrom(nextPage);
	}

	/// <summary>
	/// Called from Udpate after ExitGame. Like OnNavigatedTo, it reads Network and needs the HUD to
	/// have been built.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();
        var instance = InfiniteRunwayCore.Instance;
        InfiniteRunwayCore.Instance.Network.SystemMessaging.NewMessage -= SystemMessaging_NewMessage;
        InfiniteRunwayCore.Instance.Network.SystemMessaging.MessageDeleted -= SystemMessaging_MessageDeleted;
        instance.Paused -= PausedStateChanged;
        hud2.Dispose();
        if (liveReplayPage != null)
        {
            UIManager.RemoveChild(liveReplayPage);
            liveReplayPage.Dispose();
        }
    }

    /// <summary>
    /// Needs waitCanvas set. The spinner angle is totalTime × 3.14, so 2 s gives 6.28; the canvas
    /// is then fitted to the container.
    /// </summary>
    public void CreateWaitDialog()
	{
		var half = waitCanvas.ActualHeight / 2;
		waitTextBlock = waitCanvas.Get<TextBlock>("WaitDialogTextBlock");
		var sb = waitCanvas.Get<Spinner>("WaitDialogSpinner");
		if (sb != null) // If this is null, we are rendering the saved image
			sb.Angle = this.totalTime * 3.14f;
		ResizePanel(waitCanvas);
	}

	private void DismissWaitDialog ()
	{
		// The guard turns repeat calls into no-ops, including the one from the RemovePage callback
		// in Udpate.
		if (waitDialogDismissed)
			return;
		this.waitDialogDismissed = true;
		this.UIManager.RemovePage(this.waitCanvas);
	}

	public override void Resize(int width, int height)
	{
		base.Resize(width, height);
		// The panels are the HUD's, made when the page first shows.
		if (hud2 == null)
			return;

		ResizePanel(pausedGamePanel);
		ResizePanel(crashGamePanel);
		if (waitCanvas != null)
			ResizePanel(waitCanvas);
	}

	private void ResizePanel(Canvas panel)
	{
		// Fills the whole UI container from its origin, then lays the panel out again so its
		// children follow the new size.
		panel.Bounds = new Rectangle(0, 0, UIManager.ContainerBounds.Width, UIManager.ContainerBounds.Height);
		panel.UpdateLayout();
	}

	/// <summary>
	/// Runs once, from OnNavigatedTo, after the panels are taken from the HUD. Each control is
	/// found by name in the HUD.
	/// </summary>
	private void InitializePageUI()
	{
		var instance = InfiniteRunwayCore.Instance;

		calibrationButton = hud2.getControl<Button>("CalibrationButton");
		// Stopping calibration restores it and, if the aircraft is paused, clears the paused
		// calibration state. Starting calibration sets that state when the aircraft is not paused.
		calibrationButton.ButtonClicked += delegate
		{
			if (InfiniteRunwayCore.Instance.Aircraft.IsCalibrating)
			{
				InfiniteRunwayCore.Instance.Aircraft.StopCalibrationRestore();
				if (InfiniteRunwayCore.Instance.Aircraft.Paused)
					InfiniteRunwayCore.Instance.Aircraft.AdjustPauseCalibrationState(false);
			}
			else
			{
				InfiniteRunwayCore.Instance.Aircraft.StartCalibration();
				if (!InfiniteRunwayCore.Instance.Aircraft.Paused)
					InfiniteRunwayCore.Instance.Aircraft.AdjustPauseCalibrationState(true);
			}
		};
		traceButton = hud2.getControl<Button>("TraceButton");
		traceButton.ButtonClicked += delegate
		{
			RenderStats.ShowPerfStats = !RenderStats.ShowPerfStats;
			var profilingEnabled = RenderStats.ShowPerfStats;
		};

		UiButtonsPanel buttonsPanel = (UiButtonsPanel)hud2.getControl("RootPanel");
		// Buttons in the left group dock left and those in the right group dock right; SetupButton
		// sizes each one.
		buttonsPanel.SetupButtons(delegate (Button button)
		{
			SetupButton(button, Dock.Left);
		}, delegate (Button button)
		{
			SetupButton(button, Dock.Right);
		});
		// The flight-panel buttons start shown and the pause-panel ones hidden. Both overlay
		// panels stay hidden until PausedStateChanged or a crash shows them.
		buttonsPanel.FlightPanelLeftButton.IsVisible = true;
		buttonsPanel.FlightPanelRightButton.IsVisible = true;
		buttonsPanel.PausePanelLeftButton.IsVisible = false;
		buttonsPanel.PausePanelRightButton.IsVisible = false;

		pausedGamePanel.Visible = false;
		crashGamePanel.Visible = false;

		reset20SecsAgoButton = hud2.getControl<Button>("Reset20SecsAgoButton");
		resetFinalApproachButton = hud2.getControl<Button>("ResetFinalApproachButton");
		resetTakeOffButton = hud2.getControl<Button>("ResetTakeOffButton");
		weatherButton = hud2.getControl<Button>("WeatherButton");
		weightAndBalanceButton = hud2.getControl<Button>("WeightAndBalanceButton");
        settingsButton = hud2.getControl<Button>("SettingsButton");
		settingsButton.ButtonClicked += delegate
		{
			this.UIManager.AddPage(InfiniteRunwayCore.Instance.SettingsPage);
		};
		// Settings can only be opened once the flight plays.
		settingsButton.IsEnabled = InfiniteRunwayCore.Instance.GameState == GameState.Playing;
		timeButton = hud2.getControl<Button>("TimeButton");

		SetupTimeButton(timeButton, instance);

		// Each reset hides the warnings, pauses the flight, then opens the core's reset page for
		// that point.
		reset20SecsAgoButton.ButtonClicked += delegate
		{
			HideWarningMessageControl ();
			this.TogglePausedState();

			this.UIManager.AddPage(InfiniteRunwayCore.Instance.Reset20SecsAgoPage);
		};

		resetFinalApproachButton.ButtonClicked += delegate
		{
			HideWarningMessageControl();
			this.TogglePausedState();

			this.UIManager.AddPage(InfiniteRunwayCore.Instance.ResetFinalApproachPage);
		};

		resetTakeOffButton.ButtonClicked += delegate
		{
			HideWarningMessageControl();
			this.TogglePausedState();

			this.UIManager.AddPage(InfiniteRunwayCore.Instance.ResetTakeOffPage);
		};

		weatherButton.ButtonClicked += delegate
		{
			HideWarningMessageControl();
			this.UIManager.AddPage(new WeatherPage());
		};

		weightAndBalanceButton.ButtonClicked += delegate
		{
			this.UIManager.AddPage(instance.WeightAndBalance);
		};

		// The crash panel's resets do what the pause panel's of the same name do, its replay what
		// the HUD's does; each closes the panel.
		hud2.getControl<TextBlock>("CrashPageTitleTextBlock").Text = AppResources.GameMenu_Crash;
		crashPageReset20SecsAgoButton = hud2.getControl<Button>("CrashPageReset20SecsAgoButton");
		crashPageResetFinalApproachButton = hud2.getControl<Button>("CrashPageResetFinalApproachButton");
		crashPageResetTakeoffButton = hud2.getControl<Button>("CrashPageResetTakeoffButton");
		crashPageReplayButton = hud2.getControl<Button>("CrashPageReplayButton");
		crashPageReset20SecsAgoButton.ButtonClicked += delegate { CrashPageReset(() => InfiniteRunwayCore.Instance.Reset20SecsAgoPage); };
		crashPageResetFinalApproachButton.ButtonClicked += delegate { CrashPageReset(() => InfiniteRunwayCore.Instance.ResetFinalApproachPage); };
		crashPageResetTakeoffButton.ButtonClicked += delegate { CrashPageReset(() => InfiniteRunwayCore.Instance.ResetTakeOffPage); };
		// Hides the crash panel and starts playback through the core's replay manager.
		crashPageReplayButton.ButtonClicked += delegate
		{
			crashGamePanel.Visible = false;
			InfiniteRunwayCore.Instance.ReplayManager.Play(0);
		};

		// These subscribe to the API's aircraft. A position reset hides the crash panel and pauses
		// the flight; a crash shows the crash panel.
		RenleLixAPI.Instance.Aircraft.AircraftPositionReset += AircraftPositionReset;
		RenleLixAPI.Instance.Aircraft.Crashed += OnAircraftCrashed;
	}

	/// <summary>
	/// The picker opens on the current local game time. Applying begins the game-time change and
	/// pops the picker off the page stack.
	/// </summary>
	private void SetupTimeButton(Button button, InfiniteRunwayCore instance)
	{
		button.ButtonClicked += delegate
		{
			var select = new SelectGameTime();
			select.DateTime = instance.TimeController.LocalGameTime;
			select.AppliedHandler = (gameTime) =>
				{
					instance.TimeController.BeginGameTimeSet (gameTime);
					this.UIManager.PopCurrentPage ();
				};
			this.UIManager.AddPage(select);
		};
	}

	private void SetupButton(Button button, Dock alignment)
	{
		button.Alignment = alignment;

		button.ScaleToFit = true;
		// Width comes from the root panel's PercentWidth(8). The large preferred height, together
		// with ScaleToFit, lets padding and margins settle the real height.
		button.PreferredWidth = UIManager.Container.Get("RootPanel").PercentWidth(8);
		// We allow the button padding and margins to control the size of the button
		button.PreferredHeight = 512;
	}

	/// <summary>
	/// TogglePausedState only sets pause on, so every position reset leaves the flight paused. The
	/// aircraft is no longer crashed, so the crash panel goes, whichever panel's reset it was.
	/// </summary>
	private void AircraftPositionReset(object sender, EventArgs e)
	{
		crashGamePanel.Visible = false;
		this.TogglePausedState();
	}

	private void OnAircraftCrashed(object sender, EventArgs e)
	{
		crashGamePanel.Visible = true;
	}

	/// <summary>
	/// Takes a factory, so the reset page is read from the core only when clicked. The order is:
	/// hide the panels, pause, then open the page.
	/// </summary>
	private void CrashPageReset(Func<PageBase> resetPage)
	{
		crashGamePanel.Visible = false;
		HideWarningMessageControl();
		this.TogglePausedState();
		this.UIManager.AddPage(resetPage());
	}

	/// <summary>
	/// The back key asks whether to leave the flight; its OK ends it.
	/// </summary>
	public override void OnBackKeyPressed()
	{
		BackMainMenu();
	}

	private void BackMainMenu()
	{
		UIManager.AddPage
		(new ModalAlert ("RenleLix",
			Colors.DarkGray,
			"Are you sure you\nwish to exit?", ModalAlert.ModalButtons.OkCancel, (ModalAlert.ModalAlertResult result) =>
			{
				// Cancel leaves the flight running; only the main action ends it.
				if (result == ModalAlert.ModalAlertResult.MainAction)
					EndFlight();
			}));
	}
	#region Udpate

	private void InitializationComplete ()
	{
		// With no weather, ShowDebug keeps its current value.
		if (InfiniteRunwayCore.Instance.RunSituation.Weather != null)
		{
			this.ShowDebug = InfiniteRunwayCore.Instance.RunSituation.Weather.Debug;
		}
	}

    public override void Udpate(float dt)
    {
        this.totalTime += dt;
        // The HUD follows the flight while it plays.
        if (InfiniteRunwayCore.Instance.GameState == GameState.Playing)
            hud2.Update(dt);
        // The wait-dialog checks below run only until the dialog is dismissed.
        if (RenleLixAPI.Instance != null && !this.waitDialogDismissed)
        {
            // When the dialog's text differs from the API's rich text, the dialog takes the
            // network's rich text.
            if (waitTextBlock != null && RenleLixAPI.Instance.RichText != null && waitTextBlock.RichText.Text != RenleLixAPI.Instance.RichText.Text)
                waitTextBlock.RichText = InfiniteRunwayCore.Instance.Network.RichText;
			if (loadingCancelled)
			{
				loadingCancelled = false;
				InfiniteRunwayCore.Instance.CancelLogin();
			}
			// Once network login has succeeded and the aircraft model is ready, the status text
			// switches to the weather-download message.
			if (waitDialogDismissed == false && RenleLixAPI.Instance.IsNetworkLogin && 
					RenleLixAPI.Instance.LoginStatus == true && 
					RenleLixAPI.Instance.Aircraft.ModelInitialized == true)
            {
                RichText RichText = new RichText("Downloading Weather Data...");
                RichText.AppendLine();
                RichText.DefaultColor = Colors.White;
                RichText.DefaultFont = "ExoLight";
                RichText.DefaultFontSize = 25;
                RichText.Append("Loading...", Colors.White);
                InfiniteRunwayCore.Instance.Network.RichText = RichText;
            }
            // Dismissal needs core initialization, network login, a true login status and a ready
            // model, plus either sound no longer starting or totalTime past 3. For example, with
            // sound still starting, 2.5 s keeps the dialog and 3.1 s dismisses it.
            if (waitDialogDismissed == false && InfiniteRunwayCore.Instance.InitializationComplete &&
				RenleLixAPI.Instance.IsNetworkLogin == true && 
				RenleLixAPI.Instance.LoginStatus == true && 
				RenleLixAPI.Instance.Aircraft.ModelInitialized == true && (!InfiniteRunwayCore.Instance.SoundManager.IsStarting || this.totalTime > 3 ))
			{
				DismissWaitDialog();
            }
            else
            {
                // An offline session dismisses once core initialization completes. If the canvas
                // is still on the page stack, it is removed first and dismissal runs in the
                // removal callback.
                if (waitDialogDismissed == false && RenleLixAPI.Instance.IsNetworkLogin == false && InfiniteRunwayCore.Instance.InitializationComplete == true)
                {
					if (this.UIManager.Pages.Contains(this.waitCanvas))
						this.UIManager.RemovePage(this.waitCanvas, (UIControl sender) => DismissWaitDialog ()); // Show for at least one frame
					else
						DismissWaitDialog();
                }
            }
        }

		// Once a flight is ending, exit waits until the flight loader stops saving; the selected
		// situation becomes the run situation, and if several are selected the last one found is
		// used. Then the page goes back to the menu that opened it.
		if (RenleLixAPI.Instance != null && InfiniteRunwayCore.Instance != null
			&& InfiniteRunwayCore.Instance.RunSituation != null && this.flightUnloading)
		{
			var manager = InfiniteRunwayCore.Instance.FlightLoader;
			if (!manager.IsSaving)
			{
				// Every selected situation is assigned in turn, so the last one visited wins.
				foreach (var kvp in manager.Situations)
				{
					if (kvp.Value.IsSelected)
						InfiniteRunwayCore.Instance.RunSituation = kvp.Value;
				}
				flightUnloading = false;
				InfiniteRunwayCore.Instance.ExitGame();
				Destroy();
				AlvatecNavigator.NavigateBackwards();
			}
		}

		// While either side still needs a re-login, this resets the API's values on every frame.
		if (RenleLixAPI.Instance != null && InfiniteRunwayCore.Instance != null && RenleLixAPI.Instance.IsNetworkLogin
				&& (InfiniteRunwayCore.Instance.NeedReLogin || RenleLixAPI.Instance.NeedReLogin))
			RenleLixAPI.Instance.ResetValues();

		if (InfiniteRunwayCore.Instance != null)
		{
			// Clearing the exception right after queuing the alert keeps the alert from repeating
			// on later frames. The alert's OK sends a log and exits the game.
			if (InfiniteRunwayCore.Instance.Exception != null)
			{
				var manager = UIManager;
				UIManager.AddPage(new ModalAlert("Error in Application", Colors.DarkGray,
					"The application has encountered the following error:\n\n" + InfiniteRunwayCore.Instance.Exception.ToString(),
					ModalAlert.ModalButtons.Ok, (ModalAlert.ModalAlertResult res) =>
					{
						InfiniteRunwayGame.SendLog(InfiniteRunwayCore.Instance.Exception, false, "Jordan's pcap");
						InfiniteRunwayGame.Instance.Exit();
					}));
				InfiniteRunwayCore.Instance.ClearException();
			}
		}

        if (InfiniteRunwayCore.Instance.Network != null)
        {
            if (InfiniteRunwayCore.Instance.Network.IsException)
            {
                ModalAlert alert = new ModalAlert("RenleLix",
                    Colors.DarkGray, InfiniteRunwayCore.Instance.Network.ExceptionMessage,
                    ModalAlert.ModalButtons.Ok, delegate(ModalAlert.ModalAlertResult result)
                {
                });
                InfiniteRunwayCore.Instance.Network.IsException = false;
            }
            // While the session has no server and a retry is pending, the center text counts down
            // in whole seconds, so 2.6 s left shows 3. It is not updated while the block is
            // fading.
            if (!centerMessageTextBlock.IsProcessingVisibility && (InfiniteRunwayCore.Instance.Network.SecondsUntilNextConnectionAttempt > 0) && InfiniteRunwayCore.Instance.Network.NetworkSession.Server == null)
            {
				var count = (int)Math.Round (InfiniteRunwayCore.Instance.Network.SecondsUntilNextConnectionAttempt);
				centerMessageTextBlock.Text = "Could not connect to server, retrying in " + count + " seconds.";
            }
            // The retry message goes once the session is connected.
            else if (InfiniteRunwayCore.Instance.Network.NetworkSession.Server != null && centerMessageTextBlock.Text.StartsWith("Could not connect"))
                centerMessageTextBlock.Text = null;
        }

        if (InfiniteRunwayCore.Instance.FlightSummary != null)
        {
            var flightSummary = InfiniteRunwayCore.Instance.FlightSummary;
            InfiniteRunwayCore.Instance.FlightSummary = null;
            var manager = UIManager;
        }
    }
    #endregion

    /// <summary>
    /// Non-guest users end the flight at once, and a guest controller ends it on OK of a goodbye
    /// alert. A user exception thrown inside the try opens the login dialog: success ends the
    /// flight, and cancel cancels the login.
    /// </summary>
    public void EndFlight ()
	{
		// Confirm the end flight with the users. If no atc has paid (is flight user)
		// just exit
		try
		{
			var isAtc = InfiniteRunwayCore.Instance.Network.IsGuestAtc;
			if (!isAtc)
				DoEndFlight();
			else {
				UIManager.AddPage (new ModalAlert ("Landing",
					Colors.DarkGray,
					"Thank you for flying\nwith RenleLix, please\nvisit us again soon!",
					ModalAlert.ModalButtons.Ok, (ModalAlert.ModalAlertResult result) => {
					DoEndFlight ();
				}));
			}
		}
		catch (RenleLixUserException ex)
		{
			if (InfiniteRunwayCore.Instance == null)
				throw new Exception("Instance is null", ex);

			InfiniteRunwayCore.Instance.ShowLoginDialog(UIManager, delegate
			{
				DoEndFlight();
			}, delegate ()
			{
				InfiniteRunwayCore.Instance.CancelLogin();
			});
		}
	}

	/// <summary>
	/// The API is told first. Then flightUnloading lets Udpate finish the exit once saving stops,
	/// and the core ends the game.
	/// </summary>
	private void DoEndFlight ()
	{
		RenleLixAPI.Instance.EndFlight();

		// We are unloading the flight at this time
		flightUnloading = true;
		InfiniteRunwayCore.Instance.EndGame(null);
	}

	private void TogglePausedState()
	{
		var instance = InfiniteRunwayCore.Instance;
		instance.PausedState = true;
    }

	#region Render

	public override void Render(RenderingContext context)
	{
		// The HUD's readings are taken before its panels draw.
		hud2.Render(context);
		base.Render(context);
	}

	#endregion

	#region Ui Handlers

	/// <summary>
	/// Follows the core's PausedState, showing the panel when paused and hiding it otherwise. The
	/// panel is brought to the front only when the aircraft hasn't crashed.
	/// </summary>
	private void PausedStateChanged(object sender, EventArgs e)
	{
		pausedGamePanel.Visible = InfiniteRunwayCore.Instance.PausedState;
		if (InfiniteRunwayCore.Instance.PausedState && !InfiniteRunwayCore.Instance.Aircraft.State.IsCrashed)
			pausedGamePanel.BringToFront();
	}

	void ShowWeatherNotice(object sender, TouchActionEventArgs e)
	{
		new ModalAlert("Weather",
			Colors.DarkGray,
			"The weather options in RenleLix will be replaced in a future update of the product to include more options including the option for using real-world or live weather.",
			 ModalAlert.ModalButtons.Ok, delegate(ModalAlert.ModalAlertResult result)
			 {
			 });
	}
	#endregion

}
}
