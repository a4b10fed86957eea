/*
 * Lets the user browse a map and pick one of the current airport's ATC frequencies from a list.
 * BuildATCFacilityList fills the list box with one ApplicationMenuItem per frequency of the
 * airport, each with an ATCFacilityEntry in its Tag. Rows the user's ATC rating allows are wired
 * to okButton_ButtonClicked, which plays a sound and selects and centers the matching ATCItem on
 * the map. In the other direction, tapping a map item runs mapControl_SelectedItemChanged, which
 * switches between the flight and ATC info panels and highlights the matching row. Udpate rebuilds
 * the list every 5 seconds while tab "1" is open, and the map's key is kept in the core instance
 * between visits.
 */
using Alvatec.Framework;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.InfiniteRunway.UI;
using System.Diagnostics;
using Alvatec.InfiniteRunway.Core;
using HorizontalTextAlign = Alvatec.Framework.HorizontalAlignment;
using VerticalTextAlign = Alvatec.Framework.VerticalAlignment;
using Sound = Alvatec.InfiniteRunway.UISound.OneShot;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Data for one ATC frequency row, stored in the list item's Tag.
    /// </summary>
    [Preserve( AllMembers = true)]
    public class ATCFacilityEntry
    {
        private string facilityName;
        private string facilityInfo;
        private Frequency frequency;
        private AirportDefinition airport;
        private bool isChecked;
        private System.Guid frequencyID;
        private FacilityState facilityState;

        public string FacilityName
        { set { facilityName = value; } }

        public string FacilityInfo
        { set { facilityInfo = value; } }

        public Frequency Frequency
        { set { frequency = value; } }

        public AirportDefinition Airport
        { set { airport = value; } }

        public bool Checked
        { set { isChecked = value; } }

        /// <summary>
        /// This is the entry's only property with a getter: okButton_ButtonClicked reads it and
        /// looks up the map item keyed by the ID's string form.
        /// </summary>
        public System.Guid FrequencyID
        { get { return frequencyID; } set { frequencyID = value; } }

        /// <summary>
        /// BuildATCFacilityList sets NotChecked first and changes it to Checked only for rows the
        /// user's ATC rating allows.
        /// </summary>
        public FacilityState FacilityState
        { set { facilityState = value; } }
    }

    /// <summary>
    /// Map page for choosing an ATC facility at the current airport, or for looking around during
    /// flight.
    /// </summary>
    [Preserve( AllMembers = true)]
    public class LocationPage : PageBase
    {
        /// <summary>
        /// The page writes to this object as well as reading it: ShowAirportControl stores the
        /// tapped airport as its CurrentAirport, and OnNavigatedTo then passes that airport to the
        /// map.
        /// </summary>
        private Situation situation;
        private ControlsListBox atcFacilitiesListBox;
        private MapControl mapControl;
        /// <summary>
        /// Font sizes for the row text, set in the constructor: 32 for the facility name and 18 for
        /// the frequency line.
        /// </summary>
        private int largeFont;
        private int smallFont;
        /// <summary>
        /// Chooses which info panel shows first and whether the constructor builds the facility
        /// list at once.
        /// </summary>
        private bool ATCSelection;
        /// <summary>
        /// The airport the list was last built for; BuildATCFacilityList overwrites it on each
        /// rebuild.
        /// </summary>
        private AirportDefinition currentAirport;
        private TextBlock selectedItemTextBlock;
        private Button upgradeButton;
        private ItemSearchControl searchControl;
        private MapItemInfoControl mapInfoControlFlight;
        private MapItemInfoControl mapInfoControlATC;
        /// <summary>
        /// Started in the constructor and restarted on each timed rebuild, so it measures the time
        /// since the last rebuild.
        /// </summary>
        private Stopwatch atcDataTimer;
        private TabControl propertyTabControl;
        private Button broadcastButton;

        public Situation Situation
        {
            set { situation = value; }
        }

        /// <summary>
        /// If ATCSelection is true, the facility list is built at once and its first row is
        /// selected.
        /// </summary>
        public LocationPage(Situation situation, bool ATCSelection = false)
        {
            this.ATCSelection = ATCSelection;
            this.situation = situation;
            largeFont = 32;
            smallFont = 18;

            // Starts the clock that Udpate uses to limit list rebuilds.
            atcDataTimer = Stopwatch.StartNew();

            LoadFromXaml("Xaml/LocationPage.xaml");

            // Each lookup finds a named control in the layout loaded just above, so LoadFromXaml
            // must run before any of these.
            atcFacilitiesListBox = resizeGrid.Get<ControlsListBox>("ATCFacilitiesListBox");
            mapControl = resizeGrid.Get<MapControl>("LocationPageMapControl");
            searchControl = resizeGrid.Get<ItemSearchControl>("ItemSearchControl");
            mapInfoControlFlight = resizeGrid.Get<MapItemInfoControl>("MapItemInfoControlFlight");
            mapInfoControlATC = resizeGrid.Get<MapItemInfoControl>("MapItemInfoControlATC");
            broadcastButton = resizeGrid.Get<Button>("LocationPageETCButton");
            broadcastButton.ButtonClicked += delegate { ShowBroadcastNotice(); };
            resizeGrid.Get<Button>("BackButton").ButtonClicked += delegate { NavigateBack(); };
            propertyTabControl = resizeGrid.Get<TabControl>("PropertyTabControl");

            this.mapControl.SelectedItemChanged += this.mapControl_SelectedItemChanged;

            UIManager.IsMapDebug = true;

            mapInfoControlFlight.IsVisible = !ATCSelection;
            mapInfoControlATC.IsVisible = ATCSelection;

            searchControl.SelectionChanged += searchControl_SelectionChanged;

            // Read before the list is built, so the constructor's list belongs to the situation's
            // airport at construction time.
            currentAirport = situation.CurrentAirport;

            if (ATCSelection)
            {
                BuildATCFacilityList(currentAirport);
                if (atcFacilitiesListBox.ChildCount > 0)
                {
                    // Each row BuildATCFacilityList adds is an ApplicationMenuItem, so the first
                    // child can be selected directly.
                    var controlA = atcFacilitiesListBox.Children[0] as ApplicationMenuItem;
                    controlA.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// This always shows the flight info panel, whatever ATCSelection was when the page was
        /// built.
        /// </summary>
        public override void OnNavigatedTo()
        {
            var view = mapControl;

            // The search control is given the ATC facilities entry each time the page is shown.
            searchControl.AppendSearch("ATC Facilities");

            this.mapInfoControlFlight.IsVisible = true;
            this.mapInfoControlATC.IsVisible = false;

            // The map is given its airport, application manager, aircraft and situation again on
            // every visit, so it picks up any airport stored into the situation since the last
            // one.
            this.mapControl.CurrentAirport = this.situation.CurrentAirport;
            this.mapControl.ApplicationManager = InfiniteRunwayCore.Instance.ApplicationManager;
            this.mapControl.Aircraft = InfiniteRunwayCore.Instance.Aircraft;
            this.mapControl.Situation = this.situation;
            // The map key is saved in OnNavigatedFrom and restored here so the map keeps its state
            // between visits.
            this.mapControl.Key = InfiniteRunwayCore.Instance.MapKey;
        }

        public override void OnNavigatedFrom(PageBase nextPage)
        {
            InfiniteRunwayCore.Instance.MapKey = mapControl.Key;
            this.atcFacilitiesListBox.ControlSelected -= new ControlSelectedDelegate(this.okButton_ButtonClicked);
        }


        void searchControl_SelectionChanged(object sender, EventArgs e)
        {
            // Only SearchReference selections are handled; anything else, or no selection, leaves
            // the map as it is.
            var data = searchControl.SelectedItem as SearchReference;
            if (data == null)
                return;

            // Airports are selected on the map. Aircraft, ATC and waypoint references only move
            // the view to their position. Any other reference type does nothing.
            switch (data.ReferenceType)
            {
                case SearchReferenceTypes.Aircraft:
                    mapControl.CenterScreen(data.Position);
                    break;
                case SearchReferenceTypes.ATC:
                    mapControl.CenterScreen(data.Position);
                    break;
                case SearchReferenceTypes.Airport:
                    mapControl.SelectAirport(data.Airport);
                    break;
                case SearchReferenceTypes.Waypoint:
                    mapControl.CenterScreen(data.Position);
                    break;
            }
        }

        protected void RefreshData()
        {
        }

        private void mapControl_SelectedItemChanged(object sender, EventArgs e)
        {
            // Exact type checks: a subclass of these item types goes to the final else branch.
            if (mapControl.SelectedItem.GetType() == typeof(Alvatec.InfiniteRunway.AirportItem))
            {
                Alvatec.InfiniteRunway.AirportItem airportItem = ((Alvatec.InfiniteRunway.AirportItem)(mapControl.SelectedItem));

                Alvatec.InfiniteRunway.AirportDefinition airport = airportItem.Airport;

                ShowAirportControl(airport);

            }
            else if (mapControl.SelectedItem.GetType() == typeof(Alvatec.InfiniteRunway.ATCItem))
            {
                // The flight panel is hidden first; ShowAirportControl then shows the ATC panel,
                // or the flight panel again if the item has no airport.
                Alvatec.InfiniteRunway.ATCItem item = (Alvatec.InfiniteRunway.ATCItem)(mapControl.SelectedItem);
                if (this.mapInfoControlFlight.IsVisible)
                    this.mapInfoControlFlight.IsVisible = false;
                ShowAirportControl(item.Airport);
                // Selects the list row whose frequency ID matches the tapped ATC item; only the
                // first match is selected.
                foreach (var control in atcFacilitiesListBox.Children)
                {
                    var menuItem = control as ApplicationMenuItem;
                    if (menuItem != null)
                    {
                        if (object.Equals(menuItem.FrequencyID, item.MapDataItem.Entry.FrequencyID))
                        {
                            menuItem.IsSelected = true;
                            break;
                        }
                    }
                }
            }
            else if (mapControl.SelectedItem.GetType() == typeof(Alvatec.InfiniteRunway.AircraftItem))
            {
                // Aircraft and all other item types show the flight panel and hide the ATC panel.
                this.mapInfoControlFlight.IsVisible = true;
                this.mapInfoControlATC.IsVisible = false;
            }
            else
            {
                this.mapInfoControlFlight.IsVisible = true;
                this.mapInfoControlATC.IsVisible = false;
            }
        }

        /// <summary>
        /// The parameter has the same name as the field, so this method changes the situation's
        /// airport but never the field currentAirport.
        /// </summary>
        private void ShowAirportControl (AirportDefinition currentAirport)
        {
            if (currentAirport == null)
            {
                this.mapInfoControlFlight.IsVisible = true;
                this.mapInfoControlATC.IsVisible = false;
            }
            else
            {
                this.mapInfoControlFlight.IsVisible = false;
                this.mapInfoControlATC.IsVisible = true;
                this.situation.CurrentAirport = currentAirport;
            }
        }
        public override void Udpate(float dt)
        {
            // Tab "1" rebuilds the facility list at most once every 5000 ms, e.g. after 5.2 s.
            switch (propertyTabControl.SelectedPage)
            {
                case "0":
                this.RefreshData ();
                    break;
                    case "1":
                    if (this.atcDataTimer.ElapsedMilliseconds > 5000)
                    {
                        // The clock restarts before the rebuild, so the next rebuild comes 5 s
                        // after this one even when the map has no airport.
                        this.atcDataTimer.Restart();
                        // The list follows the airport currently shown on the map, which may
                        // differ from the one the page opened with.
                        var currentAirport = this.mapControl.CurrentAirport;
                        if (currentAirport != null)
                            this.BuildATCFacilityList(currentAirport);
                    }
                break;
            }
        }
        
        private void okButton_ButtonClicked(object sender, EventArgs e)
        {
                int i = 0;
                // With no sender, index 0 is used and the first row is selected.
                if (sender != null)
                    i = this.atcFacilitiesListBox.Children.IndexOf((ApplicationMenuItem)sender);
        
        
                // IndexOf gives -1 when the sender is not one of the list's rows; such a call does
                // nothing.
                if (i != -1)
                {
                    // Requires the "Listbox.Flick" sound to be loaded.
                    Sound flickSound = this.UIManager.ApplicationManager.Sounds["Listbox.Flick"];
                    flickSound.Play();

                    // The entry's FrequencyID is turned into a string and used as the map item
                    // key; the result is cast to ATCItem to select it.
                    var entry = atcFacilitiesListBox.Children[i].Tag as ATCFacilityEntry;

                    var item = mapControl.GetItemByKey(entry.FrequencyID.ToString());

                    this.mapControl.SelectItem((ATCItem)item);
                    this.mapControl.CenterScreen(item.Position);
                }
            
        }
        #region Items source

        /// <summary>
        /// Clears the list, then adds one row for each facility that is also one of this airport's
        /// frequencies; the frequency value is shown with 3 decimal places, e.g. 118.300.
        /// </summary>
        private void BuildATCFacilityList(AirportDefinition airport)
        {
            // Rows are cleared first, so each rebuild replaces the whole list instead of adding to
            // it.
            atcFacilitiesListBox.Children.Clear();

            currentAirport = airport;
            foreach (var item in InfiniteRunwayCore.Instance.ApplicationManager.AtcFacility.Facilitys)
            {
                var frequency = item;
                // Only facilities whose frequency is listed among the airport's frequencies get a
                // row; all others are skipped.
                if (!currentAirport.Frequencies.Contains(frequency))
                    continue;

                var facilityName = frequency.FacilityName;
                var facilityInfo = frequency.FrequencyType.ToString() + " " + frequency.FrequencyValue.ToString("f3");
                var entry = new ATCFacilityEntry
                {
                    FacilityName = facilityName,
                    FacilityInfo = facilityInfo,
                    Frequency = frequency,
                    Airport = currentAirport,
                    Checked = false,
                    FrequencyID = frequency.FrequencyID,
                    FacilityState = FacilityState.NotChecked
                };

                var menuItem = new ApplicationMenuItem(item.FrequencyID);
                menuItem.Tag = entry;

                // Both text lines sit 55 percent across the row, the name at 60 percent down and
                // the frequency line at 30 percent; input is off so that taps reach the menu item.
                var nameText = new TextBlock(facilityName);
                nameText.PercentPositionX(.55f);
                nameText.PercentPositionY(.6f);
                nameText.PercentWidth(1f);
                nameText.PercentHeight(1f);
                nameText.HorizontalTextAlign = HorizontalTextAlign.Center;
                nameText.VerticalTextAlign = VerticalTextAlign.Middle;
                nameText.FontSize = largeFont;
                nameText.Foreground = Colors.White;
                nameText.IsProcessingInput = false;
                menuItem.Add(nameText);

                var infoText = new TextBlock(facilityInfo);
                infoText.PercentWidth(1f);
                infoText.PercentHeight(1f);
                infoText.PercentPositionX(.55f);
                infoText.PercentPositionY(.3f);
                infoText.HorizontalTextAlign = HorizontalTextAlign.Center;
                infoText.VerticalTextAlign = VerticalTextAlign.Middle;
                infoText.FontSize = smallFont;
                infoText.Foreground = Colors.White;
                infoText.IsProcessingInput = false;
                menuItem.Add(infoText);

                // The status control is always added, empty or not, so locked and unlocked rows
                // keep the same left-side layout.
                var atcStatus = new UIControl();
                // A StaffedFacility value of 2 shows the status icon; any other value leaves it
                // empty.
                if (item.StaffedFacility == 2)
                {
                    atcStatus.BackgroundImage = InfiniteRunwayCore.Instance.ApplicationManager.GetImage("Images/Spinner/AtcStatus");
                }

                else
                {
                    atcStatus.BackgroundImage = null;
                }
                atcStatus.PercentHeight(.45f);
                atcStatus.PercentWidth(.055f);
                atcStatus.Margin = new Margin(9, 0, 0, 0);
                atcStatus.Alignment = Dock.Left;

                menuItem.Add(atcStatus);

                // Compared with each facility's RequiredRatings as integers: a facility needing
                // rating 3 is locked for a user rated 2 and open for one rated 3.
                var atcRating = InfiniteRunwayCore.Instance.ApplicationManager.CurrentAtcRating;
                // Rows above the user's rating are rebuilt with a lock image and get no selection
                // handler, so they cannot be picked; only rows the user can use are marked
                // Checked.
                if ((int)item.RequiredRatings > atcRating)
                {
                    var tex = InfiniteRunwayCore.Instance.ApplicationManager.GetImage("Images/music_lock");
                    var image = new UIControl();
                    image.PercentHeight(1f);
                    image.PercentWidth(1f);
                    image.Margin = new Margin(4, 0, 0, 0);
                    image.BackgroundImage = tex;

                    // The text blocks are moved into the grid, so the item's controls are cleared
                    // to keep them from being added twice.
                    var grid = new Grid(new ManualLayout());
                    grid.Add(nameText);
                    grid.Add(infoText);
                    grid.Add(image);
                    // After clearing, a locked row holds only the status icon and the grid with
                    // the texts and lock image.
                    menuItem.Controls.Clear();
                    menuItem.Add(atcStatus);
                    menuItem.Add(grid);
                }
                else
                {
                    // Only unlocked rows get the selection handler that selects and centers the
                    // facility on the map.
                    entry.FacilityState = FacilityState.Checked;

                    menuItem.ControlSelected += this.okButton_ButtonClicked;
                }

                atcFacilitiesListBox.Children.Add(menuItem);
            }
        }
        #endregion

        private void SelectAirport(AirportDefinition airport)
        {
            // The map item is looked up with the airport ID's string form; when no item has that
            // key, an exception is thrown instead of moving the map.
            var position = mapControl.GetItemByKey(airport.ID.ToString());

            if (position == null)
                throw new Exception("Avoid null");

            this.mapControl.CenterScreen(position.Position);
            selectedItemTextBlock.Text = airport.ICAO + " , " + airport.Name;
        }

        public Button okButton { set { } }

        #region Button Pressed

        void ShowBroadcastNotice ()
        {
            new ModalAlert("RenleLix",
                Colors.DarkGray, "Broadcast feature will be available soon.", ModalAlert.ModalButtons.OkCancel);

        }

        /// <summary>
        /// Pops the page, then moves the map back to the aircraft.
        /// </summary>
        void NavigateBack()
        {
            UIManager.PopCurrentPage();
            this.mapControl.MapPosition = InfiniteRunwayCore.Instance.Aircraft.Position;
        }
        #endregion
    }
}
