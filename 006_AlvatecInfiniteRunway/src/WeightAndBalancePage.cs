using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway;

using ProtoBuf;

using System;
using System.Collections.Generic;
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
    /// Load settings stored between sessions, with one entry for each aircraft.
    /// </summary>
    [ProtoContract]
    public class WeightAndBalanceSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateData(AircraftConfiguration configuration, GenericFuelTank[] fuelTanks)
        {
        }
        private static string WeightAndBalanceSettingsFilename;
        private AircraftWeightAndBalanceData[] aircraftData;
        /// <summary>
        /// The protobuf field numbers form the saved file format; changing or reusing a number
        /// stops files that were already saved from loading into the right members.
        /// </summary>
        [ProtoMember(1)]
        public AircraftWeightAndBalanceData[] AircraftData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightAndBalanceSettings()
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveData(WeightAndBalanceSettings data)
        {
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
    /// Saved loads for one aircraft, identified by a Guid.
    /// </summary>
    [ProtoContract]
    public class AircraftWeightAndBalanceData
    {
        private WeightPointEntry[] weightPoints;

        /// <summary>
        /// Field numbers 1 and 2 are part of the stored format and must keep their current meaning.
        /// </summary>
        [ProtoMember(1)]
        public Guid ID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [ProtoMember(2)]
        public WeightPointEntry[] WeightPoints
        {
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
    /// A single named load point and its mass.
    /// </summary>
    [ProtoContract]
    public class WeightPointEntry
    {
        private string name;
        private float mass;
        /// <summary>
        /// Existing saved files map Name to field 1 and Mass to field 2.
        /// </summary>
        [ProtoMember(1)]
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                name = value;
            }
        }
        [ProtoMember(2)]
        public float Mass
        {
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
    /// Page where the pilot sets passenger, cargo and fuel loads for the current aircraft.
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
        /// <summary>
        /// The three reset buttons match the ResetWeight(float p) method below, which takes a
        /// fraction for p.
        /// </summary>
        private Button reset10PercentButton;
        private Button reset50PercentButton;
        private Button reset75PercentButton;
        private Button unitsButton;
        private CheckBox synchronizeTanksCheckbox;
        private Grid syncCheckboxContainer;

        private Situation situation;

        private WeightAndBalanceList list;
        private WeightGroupViewModel selectedGroup;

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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightAndBalancePage()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Destroy()
        {
            AlvatecNavigator.NavigateBackwards();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeUI()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WeightsDataGrid_CellRendering(DataGrid grid, RenderingContext context, object item, string value, DataGridColumnDefinition column, Rectangle rowBounds, int columnIndex, Rectangle cellBounds, Color foreground)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ResetFuelConsumption()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowFuelStats()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateUnitsButton()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void unitsButton_ButtonClicked(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeLists()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void list_SliderPositionChanged(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetWeight(float p)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCurrentMass()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(RenderingContext context)
        {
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
        /// View model for one load point, built from its definition and an optional fuel tank.
        /// </summary>
        public class WeightViewModel
        {
            /// <summary>
            /// Fuel density in kilograms per litre, used to relate a tank's mass to its volume; for
            /// example 804 kg of fuel is 1000 litres.
            /// </summary>
            public const float fuelDensity = 0.804f;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public WeightViewModel(WeightPointDefinition definition, GenericFuelTank tank)
            {
            }
            public event EventHandler MassChanged
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                add
                {
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                remove
                {
                }
            }
            public WeightPointDefinition Definition
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    definition = value;
                }
            }

            public string Name
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }

            public string MassString
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
            }

            public string MassStringShort
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
            }

            public float Mass
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }

            public int MaxMass
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
            }

            public int MinMass
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
            }

            private WeightPointDefinition definition;

            private GenericFuelTank tank;
        }
    }

    /// <summary>
    /// Groups load points of the same WeightPointType so their total mass can be shown as a single
    /// figure.
    /// </summary>
    public class WeightGroupViewModel
    {
        private WeightPointType type;
        private List<WeightAndBalancePage.WeightViewModel> weightPoints;
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
        }

        public WeightPointType Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                type = value;
            }
        }

        public int TotalWeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
        }

        public List<WeightAndBalancePage.WeightViewModel> WeightPoints
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                weightPoints = value;
            }
        }

        public string MassStringShort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightGroupViewModel()
        {
        }
    }

    /// <summary>
    /// Scrolling list that holds one slider control for each load point.
    /// </summary>
    public class WeightAndBalanceList : ScrollViewer
    {
        /// <summary>
        /// This field is static, so every list and item shares the same row height.
        /// </summary>
        public static int ItemHeight;
        private List<WeightItemControl> controls;
        private Grid grid;
        private Canvas canvas;
        public event EventHandler SliderPositionChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(RenderingContext context)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeightAndBalanceList()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightAndBalanceList()
        {
        }
        /// <summary>
        /// A single row of the list, with a slider bound to a load point's view model.
        /// </summary>
        public class WeightItemControl : Canvas
        {
            public Slider ValueSlider
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }
            public WeightAndBalancePage.WeightViewModel DataModel
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Render(RenderingContext context)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void UpdateBindings()
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override void OnBoundsChanged()
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void MeasureElements()
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public WeightItemControl(WeightAndBalanceList parent)
            {
            }
            private Slider valueSlider;

            private WeightAndBalancePage.WeightViewModel dataModel;

            /// <summary>
            /// Both parentGrid and parent are typed as WeightAndBalanceList.
            /// </summary>
            private WeightAndBalanceList parentGrid;
            private WeightAndBalanceList parent;
            private int font1;
            private int font2;
            private string itemName;
        }

        /// <summary>
        /// Adds one row for the given load point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddItem(WeightAndBalancePage.WeightViewModel viewModel)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValueSlider_SliderPositionChanged(object sender, SliderPositionChangedEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ClearItems()
        {
        }
    }

}
