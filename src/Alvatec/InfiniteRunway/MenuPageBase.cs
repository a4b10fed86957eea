/*
 * Base for the menu pages: it loads the layout file it is given and wires the segment selector,
 * the optional Ok and Back buttons and the aircraft button. The server, location and Ok buttons
 * start hidden. When a non-live situation is already selected, the constructor launches Fly at
 * once. Fly routes by play mode: Free and Override go to the game page, first fetching a live
 * scenario's initial data when it is missing, while other modes fetch a replay before navigating,
 * and only while the cloud service is live. Udpate shows scenario loading errors as one alert at a
 * time.
 */
namespace Alvatec.InfiniteRunway
{
	using Alvatec.Framework;
	using Alvatec.InfiniteRunway.Cloud;

    using Foundation;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
		using Microsoft.Xna.Framework.Input;
	using Sim;
    using Sim.Physics;
    using System;
		using UIKit;
		using Xamarin.Essentials;
    using MonoGame.Framework.Utilities;
		using MonoGame.Framework;
		using Alvatec.Utilities;

		/// <summary>
		/// Menu page base.
		/// </summary>
		public class MenuPageBase : PageBase
    {
        private Button aircraftButton;
        private Button locationButton;
        private Button serverButton;
        protected Button okButton;
        private Situation currentSituation;

        protected Button backButton;
        private Grid connectedGrid;
        private Grid connectingGrid;
        private UI.ATCJobBoardControl flightStatusControl;

        /// <summary>
        /// Defines the playMode.
        /// </summary>
        private PlayMode playMode;

        /// <summary>
        /// Guards Udpate so that only one loading-error alert is open; it is cleared when that
        /// alert is dismissed.
        /// </summary>
        bool isShowingLoadingErrorAlert;

        /// <summary>
        /// Gets or sets the PlayMode.
        /// </summary>
        public PlayMode PlayMode
        {
            // Write-only; Fly and OnNavigatedTo read the field at call time, so setting it changes
            // their later behaviour.
            set { playMode = value; }
        }

        public MenuPageBase(string file, PlayMode playMode) : base()
        {
            GoogleAnalyticsIOS.OpenGl();

            ignoreTranslation = true;

            this.file = file;
            this.playMode = playMode;

            Initialize();

							// Setup controls and set their default look.
							((ButtonSelector)GetElementById("ButtonsGrid")).SelectedSegmentChanged += (a, b) =>
							{
									if (Current.SituationSelected != null)
									{
											CloudService.OnLocationScreenExited(Current.SituationSelected, this);
									}

									if (CloudService.IsLive)
									{
											UpdateLiveModeStatus();
									}
							};

							// Ok and Back are optional in a layout, so they are wired only when
							// present as buttons.
							if (GetElementById("OkButton") is Button)
							{
									((Button)GetElementById("OkButton")).ButtonClicked += okButton_ButtonClicked;
							}

							if (GetElementById("BackButton") is Button)
							{
									((Button)GetElementById("BackButton")).ButtonClicked += backButton_ButtonClicked;
							}

							aircraftButton = (Button)GetElementById("AircraftButton");

							aircraftButton.ButtonClicked += delegate
							{
									// playMode here is the constructor parameter captured by the
									// lambda, so a later PlayMode assignment does not change the
									// mode handed to AircraftPage.
									AlvatecNavigator.NavigateForwards(new AircraftPage(playMode));
							};

							serverButton = (Button)GetElementById("ServerButton");
            serverButton.Visible = false;
            if (serverButton.Visible)
            {
                serverButton.ButtonClicked += delegate {
                    AlvatecNavigator.NavigateForwards(new liveatcpage());
                };
            }

            locationButton = (Button)GetElementById("LocationsButton");

            locationButton.Visible = false;
            if (locationButton.Visible == true)
            {
                locationButton.ButtonClicked += delegate {
                };
            }
            
            okButton = GetElementById("OkButton") as Button;
            if (okButton != null)
            {
                okButton.Visible = false;

                okButton.SetVisible(false, 0f);
            }

            // Fly is async void, so construction resumes as soon as Fly first awaits or returns;
            // in Free or Override mode, it may already push the game page from here.
            if (Current.SituationSelected != null && Current.SituationSelected.IsLiveScenario == false)
                Fly();
        }

				public override void OnNavigatedTo()
				{
						// Assumes Current.AircraftSelected is set. In Traffic mode, the server
						// button label follows AssetManager.NightLighting, and a value outside the
						// three cases leaves the label unchanged.
						aircraftButton.Label = Language.Instance.GetTag("aircraftTag") + ": " + Current.AircraftSelected.Title;
						if (playMode == PlayMode.Traffic)
						{
								switch (AssetManager.NightLighting)
								{
										case NightLighting.AllAirports:
												serverButton.Label = Language.Instance.GetTag("onTag");
												break;

										case NightLighting.NearAirports:
												serverButton.Label = Language.Instance.GetTag("nearTag");
												break;

										case NightLighting.TrafficFollowing:
												serverButton.Label = Language.Instance.GetTag("followTag");
												break;
								}
						}
						else
						{
								serverButton.Label = Language.Instance.GetTag("noOverlayTag");
						}

						base.OnNavigatedTo();


				}

        private void okButton_ButtonClicked(object sender, EventArgs e)
        {
            AlvatecNavigator.NavigateBackwards();
        }

        /// <summary>
        /// Sets invalidateInputState and looks up the live controls before branching. In Free or
        /// Override mode, a false result from GetInitialDataAsync returns without navigating,
        /// leaving the user on the menu. In other modes nothing happens unless the cloud service is
        /// live; then the replay callback sets Game.CurrentFile only for a non-null replay, and it
        /// navigates on the main thread either way.
        /// </summary>
        protected virtual async void Fly()
        {
            invalidateInputState = true;

            InitializeLiveControls();

            currentSituation = Current.SituationSelected;

            if (playMode == PlayMode.Free || playMode == PlayMode.Override)
            {
                if (backButton != null)
                    backButton.Hide();

                if (IsLiveScenario == false)
                    GoToGamePage();
                else
                {
                    // See if the location has initial data, to allow offline play
                    // Otherwise gets the data
                    if (Current.SituationSelected.InitialData == null)
                    {
                        if (await Current.SituationSelected.GetInitialDataAsync() == false)
                        {
                            return;
                        }
                    }

                    GoToGamePage();
                }

            }
            else
            {
                if (Game.CloudService.IsLive)
                {
                    if (IsLiveScenario == false && okButton != null)
                    {
                        okButton.Visible = false;
                    }

                    Game.CloudService.GetReplaysAsync(cloudReplay =>
                    {
                        if (cloudReplay != null)
                            Game.CurrentFile = CloudService.DownloadReplay(cloudReplay);

                        InvokeOnMainThread(GoToGamePage);
                    });

                    return;
                }
            }
        }

        private void GoToGamePage()
        {
            // This is an input setting on the framework's Touch type, so it stays in effect for
            // every page after this one.
            Alvatec.Framework.Input.Touch.MaximumIntervalBetweenDoubleTaps = 0;
            AlvatecNavigator.NavigateForwards(new GamePage(playMode));
        }

        private void InitializeLiveControls()
        {
            // Both grids are assigned only when the layout has both; otherwise the fields keep
            // their earlier values or null.
            if (GetElementById("ConnectedGrid") is Grid && GetElementById("ConnectingGrid") is Grid)
            {
                connectedGrid = (Grid)GetElementById("ConnectedGrid");
                connectingGrid = (Grid)GetElementById("ConnectingGrid");
            }

            if (GetElementById("FlightStatusControl") is UI.ATCJobBoardControl)
            {
                flightStatusControl = (UI.ATCJobBoardControl)GetElementById("FlightStatusControl");
                flightStatusControl.SituationSelected = Current.SituationSelected;
            }
        }

        private void signinButton_ButtonClicked()
        {
            AlvatecNavigator.NavigateForwards(new LoginAuthPage("", false, false));
        }

        private void backButton_ButtonClicked(object sender, EventArgs e)
        {
            AlvatecNavigator.NavigateBackwards();
        }

				public override void Udpate(float dt)
				{
						base.Udpate(dt);

						// ShowLoadingError is reset and the guard is set before the alert opens,
						// so later frames do not stack alerts. Dismissing the alert clears the
						// selected situation and, when present, the job board's content area.
						if (isShowingLoadingErrorAlert == false && Current.SituationSelected != null && Current.SituationSelected.ShowLoadingError)
						{
								isShowingLoadingErrorAlert = true;
								Current.SituationSelected.ShowLoadingError = false;

								var alert = ModalAlert.Show(Language.Instance.GetTag("errorLoadingScenarioTag"),
										delegate
										{
												isShowingLoadingErrorAlert = false;
												Current.SituationSelected = null;

												if (flightStatusControl != null)
														((GameContentArea)flightStatusControl.ContentArea).Clear();
										});
						}

						// UpdateButtonText is private and empty here, so this call has no effect.
						if (CloudService.IsLive)
						{
								UpdateButtonText();
						}
				}

        /// <summary>
        /// Hook for subclasses, called after a segment change while the cloud service is live; it
        /// is empty here.
        /// </summary>
        protected virtual void UpdateLiveModeStatus()
        {
        }

        private void UpdateButtonText()
        {
        }
		}
}
