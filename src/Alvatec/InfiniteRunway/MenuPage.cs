/*
 * MenuPageBase is the shared pre-flight menu, and MultiplayerMenuPage and ATCMenuPage bind it to
 * their layout and play mode. The constructor sets the cloud service's LiveMode and ControllerMode
 * from the play mode and wires the navigation buttons, keeping the aircraft, location and server
 * buttons hidden. OnNavigatedTo picks a session if none is set and reads the runway's current
 * situation. For a live situation it either warns about being signed out or builds the job board
 * control, then shows and labels the buttons. Udpate swaps the connected and connecting grids and
 * refreshes credits and ATC rank. Fly checks the start location and connectivity, then
 * GoToGamePage starts or replays a session.
 */
using RenleLix.DataTypes;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Resources;
using Alvatec.InfiniteRunway.UI;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public class MenuPageBase : PageBase
    {
        private Button aircraftButton;
        private Button locationButton;
        private Button serverButton;
        protected Button okButton;
        /// <summary>
        /// Captured in OnNavigatedTo. UpdateLiveModeStatus and UpdateButtonText read this copy, not
        /// runway.CurrentSituation.
        /// </summary>
        private Situation currentSituation;
        protected Button backButton;

        private Grid connectedGrid;
        private Grid connectingGrid;

        /// <summary>
        /// Null until InitializeLiveControls runs. While it is null, UpdateLiveModeStatus leaves
        /// the live details alone.
        /// </summary>
        private ATCJobBoardControl flightStatusControl = null;

        private PlayMode pm;
        /// <summary>
        /// Only pm changes here. LiveMode and ControllerMode were set from the constructor's mode
        /// and are not recomputed.
        /// </summary>
        public PlayMode PlayMode { [MethodImpl(MethodImplOptions.NoInlining)] set => pm = value; }
        
        /// <summary>
        /// Keeps the NOTAM modal to at most one showing per page instance.
        /// </summary>
        private bool modalShown = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MenuPageBase(string file, PlayMode playMode)
        {
            Load(file);

            pm = playMode;
            // The multiplayer and ATC menus play in the live session (ATC as its controller), so
            // their situation is a live one; the others set up a situation of their own.
            CloudService.LiveMode = pm == PlayMode.Multiplayer || pm == PlayMode.ATC;
            CloudService.ControllerMode = pm == PlayMode.ATC;

            locationButton = FindElement<Button>("locationButton");
            locationButton.ButtonClicked += (object a, EventArgs b) => GoToPage(ApplicationPage.WorldMapPage);
            // This and the next two buttons stay hidden until OnNavigatedTo gets past its early
            // returns.
            locationButton.Hide();

            aircraftButton = FindElement<Button>("aircraftButton");
            aircraftButton.ButtonClicked += (object a, EventArgs b) => GoToPage(ApplicationPage.AircraftPage);
            aircraftButton.Hide();

            serverButton = FindElement<Button>("serverButton");
            serverButton.ButtonClicked += (object a, EventArgs b) => GoToPage(ApplicationPage.MultiplayerServerPage);
            serverButton.Hide();

            backButton = FindElement<Button>("backButton");
            okButton = FindElement<Button>("okButton");
            okButton.ButtonClicked += okButton_ButtonClicked;

            connectedGrid = FindElement<Grid>("connectedGrid");
            connectingGrid = FindElement<Grid>("connectingGrid");
            
            backButton.ButtonClicked += backButton_ButtonClicked;
            // The signufButton is hidden here and again in OnNavigatedTo.
            FindElement<Button>("signufButton").Hide();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnNavigatedTo()
        {
            var signufButton = FindElement<Button>("signufButton");

            // The back button is shown only while the network is connected. The ?. guards a null
            // button.
            if (Network.IsConnected)
            {
                backButton?.Show();
            }
            else
            {
                backButton?.Hide();
            }
            
            // With no session chosen, the preferred one is taken while the cloud still offers it, else the first.
            if (RenleLixCloudService.CurrentSession == null)
                ChooseSession();

            // Without a current situation the method returns here, and the three selection buttons
            // stay hidden.
            currentSituation = this.runway.CurrentSituation;
            if (currentSituation == null)
            {
                return;
            }
            
            // Frozen false marks a live situation. Frozen situations skip the sign-in check and
            // the live controls.
            if (currentSituation.Frozen == false)
            {
                //This is a live situation
                if (!Flurry.IsSessionValid())
                {
                    //Show a warning if they are not logged in
                    new ModalAlert(AlertStyle.OkCancel, "mmplrAtcNotSignedInWarning", res => {
                        // Ok logs the event and flies anyway. Cancel logs the event and goes to
                        // the login intro page.
                        switch (res)
                        {
                            case ModalAlert.ModalAlertResult.Ok:
                                Flurry.LogEvent("Continued/OfflineSave");
                                Fly();
                                break;

                            case ModalAlert.ModalAlertResult.Cancel:
                                GoToPage(ApplicationPage.LoginIntroPage);
                                Flurry.LogEvent("Clicked/OfflineSaveLogin");
                                break;
                        }
                    });
                    // Returning here skips the live controls and the button setup. Only the
                    // alert's Ok path continues, straight into Fly.
                    return;
                }

                // Reached only when the session is valid.
                InitializeLiveControls();
            }

            aircraftButton.Show();
            locationButton.Show();
            serverButton?.Show();
            
            signufButton.Hide();
            
            // UpdateButtonText reads currentSituation, which the early return above guarantees is
            // non-null here.
            UpdateButtonText();

            if (!modalShown && Map.Instance.Notams != null && Map.Instance.Notams.Any(n => n.ShowModal))
            {
                modalShown = true;
                // Shows the first NOTAM flagged ShowModal, using its Title and
                // FormattedModalMessage.
                ModalAlert.ShowModal(ModalAlert.Types.SimpleOkButton, Map.Instance.Notams.Where(n => n.ShowModal).First().Title, Map.Instance.Notams.Where(n => n.ShowModal).First().FormattedModalMessage(), res => { });
            }
        }

        /// <summary>
        /// Without an answer from the cloud the menu flies in no chosen session, as before.
        /// </summary>
        private async void ChooseSession()
        {
            try
            {
                // If this throws HttpRequestException, the empty catch leaves CurrentSession null,
                // and the next OnNavigatedTo tries again.
                var sessions = await MultiplayerServerPage.GetSessions();
                Dispatcher.BeginInvoke(() =>
                {
                    // ??= keeps any session set in the meantime. If no Id matches
                    // PreferredSession, the first session is taken, and an empty list leaves it
                    // null.
                    RenleLixCloudService.CurrentSession ??= sessions.FirstOrDefault(x => Guid.Parse(x.Id) == ApplicationSettings.Instance.PreferredSession) ?? sessions.FirstOrDefault();
                    // The server label is built from runway.CurrentServerInfo.Name, not from the
                    // session just chosen.
                    serverButton.Text = Lang.GetWithFormat("mmplSelectedServerButton", " " + this.runway.CurrentServerInfo.Name);
                });
            }
            catch (HttpRequestException)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void okButton_ButtonClicked(object sender, EventArgs e)
        {
            Debug.WriteLine("okButton_ButtonClicked");
            // OK flies only in WorldMap mode. The multiplayer and ATC subclasses pass other modes,
            // so their OK does nothing here unless PlayMode is set.
            if (pm == PlayMode.WorldMap)
            {
                Fly();
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Fly()
        {
            // A flight starts from the location picked on the map: without one, the menu says so.
            if (this.runway.CurrentSituation.StartLocation == null)
            {
                ModalAlert.ShowModal(ModalAlert.Types.SimpleOkButton, AppResources.Global_Warning, AppResources.MenuPageBase_NoLocationSelected, res => { });
                return;
            }

            // The callback gets true when connected. False asks whether to play without saving
            // progress.
            this.ExecuteWhenConnectedToInternet(result =>
            {
                if (result == true)
                {
                    GoToGamePage();
                }
                else
                {
                    ModalAlert.ShowModal(ModalAlert.Types.OkCancelButtons, "Not Logged In", "You are not logged in, so your progress will not be saved. Are you sure you want to continue?", res =>
                    {
                        if (res == ModalAlert.ModalAlertResult.Ok)
                        {
                            GoToGamePage();
                        }

                        if (res == ModalAlert.ModalAlertResult.Cancel)
                        {
                            // Cancel leaves for the main page instead of flying.
                            GoToPage(ApplicationPage.MainPage);
                        }
                    });
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GoToGamePage()
        {
            Debug.WriteLine("GoToGamePage");
            // The replay menu plays the recording it opened; the other menus start a live session.
            if (pm == PlayMode.Replay)
                Session.Replay(LiveReplaySystem.CurrentFile);
            else
                Session.Start();
            // ATC opens the ATC game page, and every other mode, Replay and WorldMap included,
            // opens the multiplayer game page.
            GoToPage(pm == PlayMode.ATC ? ApplicationPage.ATCGamePage : ApplicationPage.MultiplayerGamePage);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeLiveControls()
        {
            // The status grid is hidden while the loading grid shows. UpdateLiveModeStatus later
            // switches between loading and position grids.
            FindElement<Grid>("statusControlGrid").PlayAnimation().Hide();
            FindElement<Grid>("loadingControlsGrid").Show();
            
            flightStatusControl = null;
            // Each visit to a live situation makes a fresh job board control and adds it to
            // statusControlGrid.
            flightStatusControl = new ATCJobBoardControl();
            FindElement<Grid>("statusControlGrid").AddChild(flightStatusControl);
            FindElement<Grid>("statusControlGrid").PlayAnimation();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void signinButton_ButtonClicked()
        {
            GoToPage(ApplicationPage.LoginIntroPage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void backButton_ButtonClicked(object sender, EventArgs e)
        {
            GoToPage(ApplicationPage.MainPage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Udpate(float dt)
        {
            // The grids are toggled only when connectivity differs from connectedGrid's
            // visibility, so an unchanged state touches nothing.
            if (Network.IsConnected != connectedGrid.Visible)
            {
                connectedGrid.Show(Network.IsConnected);
                connectingGrid.Hide(Network.IsConnected);
            }

            if (Network.IsConnected == true)
            {
                // Live details are refreshed only while connected.
                UpdateLiveModeStatus();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void UpdateLiveModeStatus()
        {
            if (currentSituation == null || currentSituation.Frozen == true)
            {
                return;
            }
            
            //This is a live situation. Update the details.
            if (flightStatusControl is null)
            {
                return;
            }

            var situation = currentSituation;

            // The two grids are complementary: Preloading true shows loading, and Preloading false
            // shows the flight position.
            FindElement<Grid>("loadingControlsGrid").Visible = situation.Preloading == true;
            FindElement<Grid>("flightPositionGrid").Visible = situation.Preloading == false;

            // The cast to long drops any fractional part, so a value of 1234.9 shows as "1234".
            FindElement<TextBlock>("totalCreditsTextBlock").Text = ((long)this.runway.CloudService.UserInfo.Credits).ToString();
            FindElement<TextBlock>("atcRankTextBlock").Text = this.runway.CloudService.UserInfo.ATCRank.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateButtonText()
        {
            AirportDefinition departureAirport;
            // The labels come from the user plane's flight plan.
            FlightPlan flightPlan = currentSituation.FlightSimulator.FlightPlanManager.GetFlightPlan(PlaneIndex.User);
            
            // as yields null when the departure is not an AirportDefinition, which selects the
            // fallbacks below.
            departureAirport = flightPlan.Departure as AirportDefinition;

            FindElement<Button>("aircraftButton").Text = Lang.GetWithFormat("mmplSelectedAircraftButton", " " + currentSituation.CurrentPlane.Name);
            FindElement<Button>("serverButton").Text = Lang.GetWithFormat("mmplSelectedServerButton", " " + this.runway.CurrentServerInfo.Name);

            // Fallback order: the airport's name, then the departure's own Name, then for a tour
            // the ICAO of the first stop on the flight path at TourStop, then DepartureICAO in
            // upper case.
            if (departureAirport != null)
            {
                FindElement<Button>("locationButton").Text = Lang.GetWithFormat("mmplSelectedLocationButton", " " + departureAirport.Name);
            }
            else
            {
                if (flightPlan.Departure != null)
                {
                    FindElement<Button>("locationButton").Text = Lang.GetWithFormat("mmplSelectedLocationButton", " " + flightPlan.Departure.Name);
                }
                else if (currentSituation is TourSituation  stuation)
                {
                    // Both the formatted label and the ICAO are upper-cased, so a first stop of
                    // "klax" ends the label with "KLAX".
                    FindElement<Button>("locationButton").Text = Lang.GetWithFormat("mmplSelectedLocationButton", " ").ToUpper() + stuation.GetFlightPath(currentSituation.SituationParameters.TourStop)[0].AirportICAO.ToUpper();
                }
                else
                {
                    FindElement<Button>("locationButton").Text = Lang.GetWithFormat("mmplSelectedLocationButton", " " + flightPlan.DepartureICAO.ToUpper());
                }
            }
            FindElement<Button>("okButton").Text = Lang.GetWithFormat("g_fly");
        }
    }

    /// <summary>
    /// Uses the base menu in Multiplayer mode, then overwrites the aircraft and location labels
    /// with "AS PER SERVER".
    /// </summary>
    public class MultiplayerMenuPage : MenuPageBase
    {
        public MultiplayerMenuPage() : base("UI/Pages/MenuPage.xml", PlayMode.Multiplayer) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            FindElement<Button>("aircraftButton").Text = Lang.GetWithFormat("mmplSelectedAircraftButton", " AS PER SERVER");
            FindElement<Button>("serverButton").Text = Lang.GetWithFormat("mmplSelectedServerButton", " " + this.runway.CurrentServerInfo.Name);
            FindElement<Button>("locationButton").Text = Lang.GetWithFormat("mmplSelectedLocationButton", " AS PER SERVER");
        }
    }

    /// <summary>
    /// Uses the base menu in ATC mode, which also sets ControllerMode, and shows planeImage and
    /// locationImage after the base setup.
    /// </summary>
    public class ATCMenuPage : MenuPageBase
    {
        public ATCMenuPage() : base("UI/Pages/ATCMenuPage.xml", PlayMode.ATC) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            FindElement<Button>("planeImage").Show();
            FindElement<Button>("locationImage").Show();
        }
    }
}
