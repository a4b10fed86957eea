/*
 * Keeps the loads of the flying aircraft. A page lists the aircraft's weight points, other than
 * structure, grouped by kind in a data grid, and puts the selected kind's loads on sliders in a
 * WeightAndBalanceList. A slider move writes the mass into the shared weight point definition or
 * fuel tank through a WeightViewModel, and the list passes the row on to the page. The page then
 * levels the tanks if asked, applies the weights to the aircraft and refreshes the totals and fuel
 * figures. When the page is left, WeightAndBalanceSettings copies the current loads into the entry
 * for the aircraft's configuration ID and writes all entries to one file under the app data folder
 * through Alvatec.Framework.Serializer.
 */
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway;

using ProtoBuf;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using System.IO;
using Microsoft.Xna.Framework.Content;
using Alvatec.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Physics;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Saved loads for every aircraft, one AircraftWeightAndBalanceData per configuration ID, read
    /// and written as a whole file.
    /// </summary>
    [ProtoContract]
    public class WeightAndBalanceSettings
    {
        /// <summary>
        /// The aircraft's entry takes its loads as they are now: each weight point other than its
        /// structure (passengers, cargo, loads the pilot sets) and each fuel tank (the fuel in it),
        /// by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateData(AircraftConfiguration configuration, GenericFuelTank[] fuelTanks)
        {
            // Tank-type weight points are dropped here and replaced by their tanks, each named by
            // the tank; null arrays count as empty. For example, definitions [Structure,
            // GenericUserConfigurable Bags 40, FuelTank Wing] with one tank Left holding 120.5
            // give [Bags 40, Left 120.5].
            var entries = (configuration.WeightPointDefinitions ?? new WeightPointDefinition[0])
                .Where(w => w.WeightPointType != WeightPointType.Structure && w.WeightPointType != WeightPointType.FuelTank)
                .Select(w => new WeightPointEntry { Name = w.Name, Mass = w.Mass })
                .Concat((fuelTanks ?? new GenericFuelTank[0]).Select(t => new WeightPointEntry { Name = t.Name, Mass = (float)t.Remaining }));
            // Only the first entry with the ID is used; with none, a new entry is appended, which
            // builds a new array and replaces the field.
            var data = aircraftData.FirstOrDefault(a => a.ID == configuration.ID);
            if (data == null)
                aircraftData = aircraftData.Append(data = new AircraftWeightAndBalanceData { ID = configuration.ID }).ToArray();
            // The list is replaced, not merged, so a load no longer in the configuration drops out
            // of the saved entry.
            data.WeightPoints = entries.ToArray();
        }
        private static string WeightAndBalanceSettingsFilename;
        /// <summary>
        /// Never null: the initializer and the setter both give an empty array in place of null, so
        /// UpdateData can search and append without a check.
        /// </summary>
        private AircraftWeightAndBalanceData[] aircraftData = new AircraftWeightAndBalanceData[0];
        [ProtoMember(1)]
        public AircraftWeightAndBalanceData[] AircraftData
        {
            get { return aircraftData; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                aircraftData = value ?? new AircraftWeightAndBalanceData[0];
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightAndBalanceSettings()
        {
        }
        
        /// <summary>
        /// File.Create truncates an existing file, so each save rewrites every aircraft's entry;
        /// errors from the file system are not caught here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveData(WeightAndBalanceSettings data)
        {
            using (var stream = File.Create(WeightAndBalanceSettingsFilename))
                Alvatec.Framework.Serializer.Serialize(stream, data);
        }

        /// <summary>
        /// The settings saved last, or none yet.
        /// </summary>
        public static WeightAndBalanceSettings LoadData()
        {
            // A missing file gives empty settings; errors from opening the file are not caught
            // here.
            if (!File.Exists(WeightAndBalanceSettingsFilename))
                return new WeightAndBalanceSettings();
            using (var stream = File.OpenRead(WeightAndBalanceSettingsFilename))
                return Alvatec.Framework.Serializer.Deserialize<WeightAndBalanceSettings>(stream);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeightAndBalanceSettings()
        {
            // The save path is built once, when the class is first used, as a file named
            // WeightAndBalance.bin under the app data folder.
            WeightAndBalanceSettingsFilename = Path.Combine(FileSystem.AppDataRoot,
                "WeightAndBalance.bin");
        }
    }

    /// <summary>
    /// One aircraft's saved loads. The ProtoMember numbers are the field numbers in the saved file,
    /// so changing them stops older files from reading back into these properties.
    /// </summary>
    [ProtoContract]
    public class AircraftWeightAndBalanceData
    {
        /// <summary>
        /// Starts empty; the setter stores whatever it is given, null included.
        /// </summary>
        private WeightPointEntry[] weightPoints = new WeightPointEntry[0];

        [ProtoMember(1)]
        public Guid ID
        {
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        [ProtoMember(2)]
        public WeightPointEntry[] WeightPoints
        {
            get { return weightPoints; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                weightPoints = value;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AircraftWeightAndBalanceData()
        {
        }
    }

    /// <summary>
    /// A named mass as UpdateData copies it: a definition's Mass or a tank's Remaining cast to
    /// float.
    /// </summary>
    [ProtoContract]
    public class WeightPointEntry
    {
        private string name;
        private float mass;
        [ProtoMember(1)]
        public string Name
        {
            get { return name; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                name = value;
            }
        }
        [ProtoMember(2)]
        public float Mass
        {
            get { return mass; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                mass = value;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightPointEntry()
        {
        }
    }

    /// <summary>
    /// Built entirely in its constructor from the layout; its view models wrap the live objects of
    /// UserAircraft.Instance as they were when the page was made.
    /// </summary>
    public class WeightAndBalancePage : PageBase
    {
        private DataGrid weightsDataGrid;

        private TextBlock totalWeightTextBlock;
        private TextBlock maxTakeOffWeightTextBlock;
        private TextBlock maxLandingWeightTextBlock;
        private TextBlock currentPercentageTextBlock;
        private TextBlock currentWeightKgTextBlock;
        private TextBlock currentWeightLitersTextBlock;
        private Button reset10PercentButton;
        private Button reset50PercentButton;
        private Button reset75PercentButton;
        private Button unitsButton;
        private CheckBox synchronizeTanksCheckbox;
        private Grid syncCheckboxContainer;

        private Situation situation;

        private WeightAndBalanceList list;
        /// <summary>
        /// The group on the sliders. It is null only when there are no groups, and then
        /// InitializeLists puts every load on the sliders.
        /// </summary>
        private WeightGroupViewModel selectedGroup;

        /// <summary>
        /// One view model per non-structure weight point, built once in InitializeUI; the groups
        /// hold these same objects, so a change made through one shows in the other.
        /// </summary>
        private List<WeightViewModel> allWeights;

        public Situation Situation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                situation = value;
            }
        }

        private bool isDisposed;
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeightAndBalancePage()
        {
            
        }

        /// <summary>
        /// The loads of the flight's aircraft: its layout UI/Pages/WeightAndBalancePage.xml.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightAndBalancePage()
        {
            // The layout must be loaded before InitializeUI, which finds every element in it by
            // name.
            Load("UI/Pages/WeightAndBalancePage.xml");
            backgroundColor = Color.Black * 0.8f;
            InitializeUI();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Destroy()
        {
            // The back button also ends here, so closing the page is a step back in navigation.
            AlvatecNavigator.NavigateBackwards();
        }

        /// <summary>
        /// The loads are kept with the aircraft's weight and balance settings as the page is left.
        /// </summary>
        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();
            var aircraft = UserAircraft.Instance;
            // With no flying aircraft, nothing is recorded or written.
            if (aircraft == null)
                return;
            var settings = AircraftManager.Instance.WeightAndBalance;
            // The view models wrote their masses straight into the configuration and the tanks, so
            // these are the slider values.
            settings.UpdateData(aircraft.Configuration, aircraft.Systems.FuelTanks);
            WeightAndBalanceSettings.SaveData(settings);
        }
        
        /// <summary>
        /// The aircraft's loads (its weight points but its structure, a fuel tank's with the fuel in
        /// it) by kind in the table, the selected kind's on sliders, the totals against the limits
        /// and the fuel's state; without an aircraft or loads to set the page says so.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeUI()
        {
            // Each name must match an element in the layout.
            containerGrid = FindElement<Grid>("containerGrid");
            actionButtonGrid = FindElement<Grid>("actionButtonGrid");
            disabledOverlay = FindElement<Grid>("disabledOverlay");
            disabledTextBlock = FindElement<TextBlock>("disabledTextBlock");
            infoTextBlock = FindElement<TextBlock>("infoTextBlock");
            weightsDataGrid = FindElement<DataGrid>("weightsDataGrid");
            totalWeightTextBlock = FindElement<TextBlock>("totalWeightTextBlock");
            maxTakeOffWeightTextBlock = FindElement<TextBlock>("maxTakeOffWeightTextBlock");
            maxLandingWeightTextBlock = FindElement<TextBlock>("maxLandingWeightTextBlock");
            currentPercentageTextBlock = FindElement<TextBlock>("currentPercentageTextBlock");
            currentWeightKgTextBlock = FindElement<TextBlock>("currentWeightKgTextBlock");
            currentWeightLitersTextBlock = FindElement<TextBlock>("currentWeightLitersTextBlock");
            fuelBurnTextBlock = FindElement<TextBlock>("fuelBurnTextBlock");
            flightTimeTextBlock = FindElement<TextBlock>("flightTimeTextBlock");
            reset10PercentButton = FindElement<Button>("reset10PercentButton");
            reset50PercentButton = FindElement<Button>("reset50PercentButton");
            reset75PercentButton = FindElement<Button>("reset75PercentButton");
            unitsButton = FindElement<Button>("unitsButton");
            synchronizeTanksCheckbox = FindElement<CheckBox>("synchronizeTanksCheckbox");
            syncCheckboxContainer = FindElement<Grid>("syncCheckboxContainer");

            // The three buttons fill every tank to 10, 50 or 75 percent of its capacity.
            reset10PercentButton.ButtonClicked += (s, e) => ResetWeight(0.1f);
            reset50PercentButton.ButtonClicked += (s, e) => ResetWeight(0.5f);
            reset75PercentButton.ButtonClicked += (s, e) => ResetWeight(0.75f);
            unitsButton.ButtonClicked += unitsButton_ButtonClicked;
            FindElement<Button>("backButton").ButtonClicked += (s, e) => Destroy();
            weightsDataGrid.ListBox.ItemHeight = WeightAndBalanceList.ItemHeight;
            weightsDataGrid.CellRendering += WeightsDataGrid_CellRendering;
            // If the selected item is not a group, null included, the last group stays; the
            // sliders are rebuilt either way.
            weightsDataGrid.SelectedIndexChanged += (s, e) =>
            {
                selectedGroup = weightsDataGrid.SelectedItem as WeightGroupViewModel ?? selectedGroup;
                InitializeLists();
            };

            list = new WeightAndBalanceList();
            list.SliderPositionChanged += list_SliderPositionChanged;
            containerGrid.AddChild(0, 0, list);

            var aircraft = UserAircraft.Instance;
            var tanks = aircraft?.Systems?.FuelTanks ?? new GenericFuelTank[0];
            // Each load is paired with the tank whose WeightPoint is that definition; when there
            // is none, the tank is null and the load keeps its mass in the definition.
            allWeights = (aircraft?.Configuration.WeightPointDefinitions ?? new WeightPointDefinition[0])
                .Where(w => w.WeightPointType != WeightPointType.Structure)
                .Select(w => new WeightViewModel(w, tanks.FirstOrDefault(t => t.WeightPoint == w)))
                .ToList();
            // GroupBy keeps the order in which kinds first appear, so the first group, which the
            // sliders show first, is the kind of the first non-structure definition.
            var groups = allWeights.GroupBy(w => w.Definition.WeightPointType)
                .Select(g => new WeightGroupViewModel { Type = g.Key, WeightPoints = g.ToList() })
                .ToList();
            weightsDataGrid.ItemsSource = groups;
            selectedGroup = groups.FirstOrDefault();

            infoTextBlock.Text = aircraft == null ? "Weight and balance" : "Weight and balance: " + (aircraft.AircraftDataModel?.Name ?? "aircraft");
            // The overlay covers the page when there is nothing to set, and its text tells a
            // missing aircraft apart from one without loads.
            disabledOverlay.Visible = allWeights.Count == 0;
            disabledTextBlock.Text = aircraft == null ? "No aircraft is flying" : "This aircraft has no loads to set";
            // The refuel buttons show only for an aircraft with tanks.
            actionButtonGrid.Visible = tanks.Length > 0;

            // The sliders, the units label and the totals are filled for the first time.
            InitializeLists();
            UpdateUnitsButton();
            UpdateCurrentMass();
        }

        /// <summary>
        /// Draws nothing of its own: the data grid's cells take the row's texts; the kind shown on
        /// the sliders is outlined.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WeightsDataGrid_CellRendering(DataGrid grid, RenderingContext context, object item, string value, DataGridColumnDefinition column, Rectangle rowBounds, int columnIndex, Rectangle cellBounds, Color foreground)
        {
            // The test is by reference against the group object; the outline is a 1-pixel white
            // border with no fill.
            if (item == selectedGroup)
                context.DrawRectangle(cellBounds, Color.Transparent, Color.White, 1);
        }

        /// <summary>
        /// The fuel the engines have burnt so far is forgotten.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ResetFuelConsumption()
        {
            // A missing aircraft or missing systems gives no tanks, and nothing is reset.
            foreach (var tank in UserAircraft.Instance?.Systems?.FuelTanks ?? new GenericFuelTank[0])
                tank.ResetConsumption();
        }

        /// <summary>
        /// The fuel: how full the tanks are, its mass and volume, what the engines burn now and for
        /// how long the fuel lasts at that rate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowFuelStats()
        {
            // Only the tank kind counts; a tank-type definition with no tank is counted by its
            // definition's mass and MaxMass.
            var fuel = allWeights.Where(w => w.Definition.WeightPointType == WeightPointType.FuelTank).ToList();
            // For example, 300 kg in tanks of 400 kg capacity shows 75%; with no capacity the
            // share shows 0 rather than dividing by zero.
            float mass = fuel.Sum(w => w.Mass), capacity = fuel.Sum(w => (float)w.MaxMass);
            currentPercentageTextBlock.Text = string.Format("Fuel: {0:0}%", capacity > 0 ? mass / capacity * 100 : 0);
            currentWeightKgTextBlock.Text = WeightViewModel.FormatMass(mass);
            // Volume is mass over the density 0.804, so 402 kg shows as 500 l.
            currentWeightLitersTextBlock.Text = string.Format("{0:0} l", mass / WeightViewModel.fuelDensity);

            // The engines' FuelFlow values are summed and multiplied by 3600 to give the hourly
            // figure shown; for example, 0.05 per second gives 180 per hour.
            float burn = (UserAircraft.Instance?.Systems?.Engines ?? new IAircraftEngine[0]).Sum(e => e.FuelFlow) * 3600;
            fuelBurnTextBlock.Text = "Fuel burn: " + WeightViewModel.FormatMass(burn) + "/h";
            // Endurance is mass over burn, in hours: 300 kg at 180 kg/h is 1.667 h, shown as 1:40;
            // with no burn it shows a dash.
            flightTimeTextBlock.Text = burn > 0 ? "Endurance: " + TimeSpan.FromHours(mass / burn).ToString(@"h\:mm") : "Endurance: -";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateUnitsButton()
        {
            unitsButton.Text = ApplicationSettings.Instance.WeightUnits == WeightUnits.Pounds ? "Units: lbs" : "Units: kg";
        }

        /// <summary>
        /// Switches the weights between kilograms and pounds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void unitsButton_ButtonClicked(object sender, EventArgs e)
        {
            var settings = ApplicationSettings.Instance;
            // The setting flips between the two units; the label and totals are written again so
            // the page follows it, and the sliders' texts pick it up as they are drawn.
            settings.WeightUnits = settings.WeightUnits == WeightUnits.Pounds ? WeightUnits.Kilograms : WeightUnits.Pounds;
            UpdateUnitsButton();
            UpdateCurrentMass();
        }

        /// <summary>
        /// The sliders show the selected kind's loads; the tanks can be kept level when there are
        /// several.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeLists()
        {
            // The rows are rebuilt on each change of group.
            list.ClearItems();
            foreach (var weight in selectedGroup?.WeightPoints ?? allWeights)
                list.AddItem(weight);
            // Levelling applies only to the fuel kind with two or more tanks, so the checkbox is
            // shown just then.
            syncCheckboxContainer.Visible = selectedGroup?.Type == WeightPointType.FuelTank && selectedGroup.WeightPoints.Count > 1;
        }

        /// <summary>
        /// A tank's fuel set with the tanks kept level fills the others to the same share of
        /// their capacity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void list_SliderPositionChanged(object sender, EventArgs e)
        {
            // The sender is the row control, as WeightAndBalanceList passes it on; its model has
            // already taken the new mass.
            var changed = (sender as WeightAndBalanceList.WeightItemControl)?.DataModel;
            if (changed != null && synchronizeTanksCheckbox.Checked && changed.Definition.WeightPointType == WeightPointType.FuelTank && changed.MaxMass > 0)
            {
                // For example, 150 kg in a 300 kg tank is a level of 0.5, so a 200 kg tank is set
                // to 100 kg; each set clamps the mass and raises MassChanged, which moves that
                // tank's slider.
                float level = changed.Mass / changed.MaxMass;
                foreach (var weight in allWeights.Where(w => w != changed && w.Definition.WeightPointType == WeightPointType.FuelTank))
                    weight.Mass = level * weight.MaxMass;
            }
            UpdateCurrentMass();
        }

        /// <summary>
        /// Fills every tank to the fraction p of its capacity, as if just refuelled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetWeight(float p)
        {
            // For example, p = 0.5 with a capacity of 400 kg gives 200 kg; loads that are not
            // tanks keep their masses.
            foreach (var weight in allWeights.Where(w => w.Definition.WeightPointType == WeightPointType.FuelTank))
                weight.Mass = p * weight.MaxMass;
            // The burnt fuel is forgotten after the tanks are filled, as at a fresh start.
            ResetFuelConsumption();
            UpdateCurrentMass();
        }

        /// <summary>
        /// The aircraft takes its loads as its weight: the total against the maximum take-off and
        /// landing weights, and each kind's in the table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCurrentMass()
        {
            var aircraft = UserAircraft.Instance;
            // ApplyWeights runs before the configuration's weights are read, so the total follows
            // the masses just set; with no aircraft, the three totals show 0.
            aircraft?.ApplyWeights();
            var configuration = aircraft?.Configuration;
            totalWeightTextBlock.Text = "Total: " + WeightViewModel.FormatMass(configuration?.Weight ?? 0);
            maxTakeOffWeightTextBlock.Text = "Max take-off: " + WeightViewModel.FormatMass(configuration?.MaxTakeoffWeight ?? 0);
            maxLandingWeightTextBlock.Text = "Max landing: " + WeightViewModel.FormatMass(configuration?.MaxLandingWeight ?? 0);
            // The grid is refreshed so each group's total is summed again.
            weightsDataGrid.RefreshDataGrid();
            ShowFuelStats();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(RenderingContext context)
        {
            // The 80% black set in the constructor is drawn under the page's elements.
            context.DrawRectangle(Bounds, backgroundColor);
            base.Render(context);
        }

        private Grid actionButtonGrid;
        private Grid disabledOverlay;
        private Grid containerGrid;
        private TextBlock disabledTextBlock;
        public TextBlock currentWeightTextBlock
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        private TextBlock fuelBurnTextBlock;

        private TextBlock flightTimeTextBlock;
        private Color backgroundColor;
        private int font1;

        private int font2;

        private StringBuilder builder;

        private TextBlock infoTextBlock;

        /// <summary>
        /// A load on the page: one weight point, with its fuel tank when it has one. It holds no
        /// mass of its own; reads and writes go to the tank's Remaining or the definition's Mass,
        /// which are the aircraft's own objects.
        /// </summary>
        public class WeightViewModel
        {
            /// <summary>
            /// Fuel density in kg per litre, used for every litre figure on the page.
            /// </summary>
            public const float fuelDensity = 0.804f;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public WeightViewModel(WeightPointDefinition definition, GenericFuelTank tank)
            {
                this.definition = definition;
                this.tank = tank;
                // The name comes from the tank, else the definition, else the kind's name.
                Name = tank?.Name ?? definition.Name ?? definition.WeightPointType.ToString();
            }

            /// <summary>
            /// Raised on every write to Mass, even when clamping leaves the value unchanged.
            /// </summary>
            public event EventHandler MassChanged;

            public WeightPointDefinition Definition
            {
                get { return definition; }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    definition = value;
                }
            }

            public string Name
            {
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                set;
            }

            /// <summary>
            /// The mass in the units the settings give, a tank's with its volume.
            /// </summary>
            public string MassString
            {
                // For example, 402 kg of fuel shows as 402 kg (500 l).
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return tank == null ? MassStringShort : string.Format("{0} ({1:0} l)", MassStringShort, Mass / fuelDensity); }
            }

            public string MassStringShort
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return FormatMass(Mass); }
            }

            /// <summary>
            /// A mass in kg shown in the units the settings give.
            /// </summary>
            internal static string FormatMass(float kilograms)
            {
                // Rounded to whole units: 80.6 kg shows as 81 kg, or is converted by
                // FlightSimUtils when the setting is pounds.
                return ApplicationSettings.Instance.WeightUnits == WeightUnits.Pounds
                    ? string.Format("{0:0} lbs", FlightSimUtils.ConvertKgsToLbs(kilograms))
                    : string.Format("{0:0} kg", kilograms);
            }

            /// <summary>
            /// The load's mass in kg, between its limits: the fuel in a tank, else the weight
            /// point's.
            /// </summary>
            public float Mass
            {
                get { return tank != null ? (float)tank.Remaining : definition.Mass; }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    // For example, 500 on a 400 kg tank is stored as 400, and anything below
                    // MinMass is stored as MinMass.
                    float mass = MathHelper.Clamp(value, MinMass, MaxMass);
                    if (tank != null)
                        tank.Remaining = mass;
                    else
                        definition.Mass = mass;
                    MassChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Cut to a whole number, so a capacity of 399.9 gives 399.
            /// </summary>
            public int MaxMass
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return (int)(tank != null ? tank.Capacity : definition.MaxMass); }
            }

            /// <summary>
            /// A tank can always be emptied to 0; other loads keep their definition's floor.
            /// </summary>
            public int MinMass
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return tank != null ? 0 : (int)definition.MinMass; }
            }

            private WeightPointDefinition definition;

            private GenericFuelTank tank;
        }
    }

    /// <summary>
    /// A row of the data grid: one kind of load and its view models, the same objects as the page's
    /// list.
    /// </summary>
    public class WeightGroupViewModel
    {
        private WeightPointType type;
        private List<WeightAndBalancePage.WeightViewModel> weightPoints;
        public string Name
        {
            // Fuel and user-set loads have their own names; any other kind shows its enum name.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return type == WeightPointType.FuelTank ? "Fuel" : type == WeightPointType.GenericUserConfigurable ? "Other loads" : type.ToString(); }
        }

        public WeightPointType Type
        {
            get { return type; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Summed afresh on each read and then rounded, so 40.4 and 40.4 give 81.
        /// </summary>
        public int TotalWeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (int)Math.Round(weightPoints.Sum(w => w.Mass)); }
        }

        public List<WeightAndBalancePage.WeightViewModel> WeightPoints
        {
            get { return weightPoints; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                weightPoints = value;
            }
        }

        public string MassStringShort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return WeightAndBalancePage.WeightViewModel.FormatMass(TotalWeight); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightGroupViewModel()
        {
        }
    }

    /// <summary>
    /// A scrolling list of slider rows, one WeightItemControl per load in a grid; a slider move on
    /// any row is raised again as SliderPositionChanged, with the row as the sender.
    /// </summary>
    public class WeightAndBalanceList : ScrollViewer
    {
        public static int ItemHeight;
        private List<WeightItemControl> controls;
        private Grid grid;
        private Canvas canvas;
        public event EventHandler SliderPositionChanged;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeightAndBalanceList()
        {
            // Every row is 70 pixels high; the page gives the data grid's rows the same height.
            ItemHeight = 70;
        }
        /// <summary>
        /// Its rows are a grid's, one under the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightAndBalanceList()
        {
            controls = new List<WeightItemControl>();
            grid = new Grid();
            AddChild(grid);
        }

        /// <summary>
        /// The rows' grid (once made) is as wide as the list and as high as its rows.
        /// </summary>
        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            // For example, 5 rows of 70 in a list 200 high give a grid 350 high to scroll; 2 rows
            // still fill the 200.
            if (grid != null)
                grid.Bounds = new Rectangle(Bounds.X, Bounds.Y, Bounds.Width, Math.Max((int)TotalHeight, Bounds.Height));
        }

        /// <summary>
        /// One row: the load's name and mass over a slider bound to its view model.
        /// </summary>
        public class WeightItemControl : Canvas
        {
            public Slider ValueSlider
            {
                get { return valueSlider; }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    valueSlider = value;
                }
            }
            /// <summary>
            /// The row follows its load's mass, however it is changed.
            /// </summary>
            public WeightAndBalancePage.WeightViewModel DataModel
            {
                get { return dataModel; }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    // The old model's handler comes off before the new one goes on, so a reused
                    // row follows only one load.
                    if (dataModel != null)
                        dataModel.MassChanged -= DataModel_MassChanged;
                    dataModel = value;
                    dataModel.MassChanged += DataModel_MassChanged;
                    // The name is taken once here and is not read again.
                    itemName = value.Name;
                    UpdateBindings();
                }
            }

            private void DataModel_MassChanged(object sender, EventArgs e)
            {
                // Any change to the mass, whether from this slider or from elsewhere such as
                // levelling or the refuel buttons, moves the slider to match.
                UpdateBindings();
            }

            /// <summary>
            /// The load's name and mass over its slider.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Render(RenderingContext context)
            {
                context.DrawString(itemName, Bounds.X + 10, Bounds.Y + 4, font1, Color.White);
                string mass = dataModel.MassString;
                // The mass is right-aligned by measuring its width, so it ends 10 pixels from the
                // row's right edge.
                context.DrawString(mass, Bounds.Right - 10 - context.MeasureString(font2, mass).X, Bounds.Y + 4, font2, Color.White);
                base.Render(context);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void UpdateBindings()
            {
                // Limits and value are copied from the model to the slider each time, never the
                // other way round.
                valueSlider.Minimum = dataModel.MinMass;
                valueSlider.Maximum = dataModel.MaxMass;
                valueSlider.Value = dataModel.Mass;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override void OnBoundsChanged()
            {
                base.OnBoundsChanged();
                MeasureElements();
            }
            /// <summary>
            /// The slider (once made) takes the row's lower half.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void MeasureElements()
            {
                // For example, a row at y 100 that is 70 high and 300 wide puts the slider at x+10
                // and y 135, 280 wide and 35 high.
                if (valueSlider != null)
                    valueSlider.Bounds = new Rectangle(Bounds.X + 10, Bounds.Y + Bounds.Height / 2, Bounds.Width - 20, Bounds.Height / 2);
            }
            /// <summary>
            /// A mass slid to is the load's, and the list tells of it.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public WeightItemControl(WeightAndBalanceList parent)
            {
                // Both fields hold the list.
                this.parent = parentGrid = parent;
                font1 = UIUtils.GetFontForCurrentDpi(Theme.DefaultFontFamily, Theme.TextSizes.Normal);
                // Name and mass use the same font.
                font2 = font1;
                valueSlider = new Slider();
                valueSlider.SliderPositionChanged += (s, e) =>
                {
                    // The model takes the mass first, clamped and written to the aircraft, so the
                    // page's handler reads the new value when the list passes the move on.
                    dataModel.Mass = e.Value;
                    this.parent.ValueSlider_SliderPositionChanged(this, e);
                };
                AddChild(valueSlider);
            }
            private Slider valueSlider;

            private WeightAndBalancePage.WeightViewModel dataModel;

            private WeightAndBalanceList parentGrid;
            private WeightAndBalanceList parent;
            private int font1;
            private int font2;
            private string itemName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddItem(WeightAndBalancePage.WeightViewModel viewModel)
        {
            // The row goes in at the index equal to the count before it is added, so rows follow
            // the order of AddItem calls.
            var control = new WeightItemControl(this) { DataModel = viewModel };
            grid.RowDefinitions.Add(new RowDefinition { Height = ItemHeight });
            grid.AddChild(0, controls.Count, control);
            controls.Add(control);
            // The height is recomputed and the grid resized to the new row count.
            TotalHeight = controls.Count * ItemHeight;
            OnBoundsChanged();
        }

        /// <summary>
        /// A row's slider moved: the row is the sender.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValueSlider_SliderPositionChanged(object sender, SliderPositionChangedEventArgs e)
        {
            SliderPositionChanged?.Invoke(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ClearItems()
        {
            // Rows, row definitions and height all go back to empty, ready for the next group's
            // AddItem calls.
            foreach (var control in controls)
                grid.RemoveChild(control);
            controls.Clear();
            grid.RowDefinitions.Clear();
            TotalHeight = 0;
        }
    }

}
