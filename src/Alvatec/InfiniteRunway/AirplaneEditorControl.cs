/*
 * Edits an aircraft configuration in two property grids, one for the aircraft object and one for
 * the atmosphere configuration held by the core, and saves it as JSON after confirmation.
 * Assigning a non-null Configuration runs Refresh, which builds a wing, part and lift-table tree
 * on the configuration and hands it to the object grid. A click in either grid enables the
 * properties button only when the selection is a PartLiftParameters. Pressing that button opens a
 * reused WingEditorControl beside this control on the current page. Saving reads
 * ConfigurationFilename for the path and AirplaneDataModel for the confirmation text.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public class AirplaneEditorControl : Grid
    {
        PropertyGrid2 propertyGrid;
        AircraftConfiguration configuration;
        PropertyGrid2 atmospherePropertyGrid;
        /// <summary>
        /// Created on the first press of the properties button and reused afterwards; null until
        /// then.
        /// </summary>
        WingEditorControl wingEditorControl;
        Button propertiesButton;

        public AirplaneEditorControl()
        {
            // The XAML is loaded with a 0.125 custom multiplier and DPI scaling so its sizes are
            // read under those settings; afterwards the multiplier gets its saved value back and
            // the scaling type is set to Resolution.
            float oldCustomMultiplier = DisplayInformation.CustomMultiplier;
            DisplayInformation.CustomMultiplier = 0.125f;
            UIUtils.ScalingType = ScalingType.Dpi;

            var canvas = XamlLoader.Load(@"UI/Pages/AirplaneEditorControl.xaml");
            // Only the first child of the loaded canvas is added to this grid.
            this.AddChild(0, 0, canvas.Children.First());

            // Controls are looked up by name and cast with as, so a name absent from the XAML
            // gives null and the following subscription throws NullReferenceException.
            Button cancelButton = canvas.FindControl("cancelButton") as Button;
            cancelButton.ButtonClicked += new EventHandler(CancelButton_ButtonClicked);

            Button saveButton = canvas.FindControl("saveButton") as Button;
            saveButton.ButtonClicked += new EventHandler(SaveButton_ButtonClicked);

            propertiesButton = canvas.FindControl("propertiesButton") as Button;
            propertiesButton.ButtonClicked += new EventHandler(PropertiesButton_ButtonClicked);


            this.propertyGrid = canvas.FindControl("objectPropertyGrid") as PropertyGrid2;
            propertyGrid.ShowAllProperties = true;
            propertyGrid.ItemClicked += new EventHandler<ItemClickedEventArgs>(PropertyGrid_ItemClicked);
            this.atmospherePropertyGrid = canvas.FindControl("atmospherePropertyGrid") as PropertyGrid2;
            atmospherePropertyGrid.ShowAllProperties = true;
            // Both grids share one click handler.
            atmospherePropertyGrid.ItemClicked += new EventHandler<ItemClickedEventArgs>(PropertyGrid_ItemClicked);
            UIUtils.ScalingType = ScalingType.Resolution;
            DisplayInformation.CustomMultiplier = oldCustomMultiplier;
        }
       
        private void SaveButton_ButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // The file is written only when the user picks OK. Write errors are caught inside
                // the callback, and the outer catch covers failures raised while showing the
                // dialog.
                ModalAlert.Show("Airplane Editor", $"Confirm overwriting {AirplaneDataModel.Name}", "OK", "Cancel", true, (ModalAlert.ModalAlertResult result) => {
                    if (result == ModalAlert.ModalAlertResult.OK)
                    {
                        try
                        {
                            Serializer.SerializeJsonToFile<AircraftConfiguration>(ConfigurationFilename, Configuration);
                        }
                        catch (Exception ex)
                        {
                            ModalAlert.Show("Error saving file");
                            Log.ShowException(ex);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                ModalAlert.Show("Error saving file");
                Log.ShowException(ex);
            }
        }

        /// <summary>
        /// Acts only when the selected value is a PartLiftParameters; any other selection does
        /// nothing.
        /// </summary>
        private void PropertiesButton_ButtonClicked(object sender, EventArgs e)
        {
            var item = GetSelectedItemValue();
            if(item is PartLiftParameters)
            {
                if (wingEditorControl == null)
                {
                    wingEditorControl = new WingEditorControl() { Visibility = false };
                }
                // The reused editor is added to the current page's UI manager only when it is not
                // already a child there.
                if(!WindowContainer.Instance.CurrentPage.UIManager.Children.Contains(wingEditorControl))
                {
                    WindowContainer.Instance.CurrentPage.UIManager.AddChild(wingEditorControl);
                }
                // Placed flush with this control's right edge and top, as a square whose side
                // equals this control's width.
                wingEditorControl.Bounds = new Rectangle(this.TransformedBounds.Right, TransformedBounds.Y, TransformedBounds.Width, TransformedBounds.Width);
                // The editor gets the same instance held in the configuration, so its edits land
                // directly in Configuration.
                wingEditorControl.Parameters = (PartLiftParameters)item;
                wingEditorControl.Visibility = true;

                wingEditorControl.Refresh();
            }
        }
        private void PropertyGrid_ItemClicked(object sender, ItemClickedEventArgs e)
        {
            // Reads the object grid's selection even when the click came from the atmosphere grid.
            var item = GetSelectedItemValue();
            if(item is PartLiftParameters)
            {
                // An editor that is already visible follows the new selection; a hidden one is not
                // reopened here.
                if(wingEditorControl != null && wingEditorControl.Visibility)
                {
                    wingEditorControl.Parameters = (PartLiftParameters)item;
                    wingEditorControl.Visibility = true;
                    wingEditorControl.Refresh();
                }
                propertiesButton.Enabled = true;
            }
            else
            {
                propertiesButton.Enabled = false;
            }
        }
        private object GetSelectedItemValue()
        {
            // Only an array of PropertyItemDataModel2 counts as a selection, and only its first
            // element is used; anything else returns null, which disables the properties button.
            var item = this.propertyGrid.SelectedItem as PropertyItemDataModel2[];
            if (item == null)
            {
                return null;
            }
            object retval = null;
            // An ArrayIndex of -1 means the property value itself is wanted; otherwise the
            // property holds an array and the element at that index is read through reflection.
            if (item[0].ArrayIndex != -1)
            {
                retval = ((Array)item[0].Property.GetValue(item[0].Instance)).GetValue(item[0].ArrayIndex);
            }
            else
            {
                retval = (item[0].Property.GetValue(item[0].Instance));
            }
            return retval;
        }
        public override bool Visibility
        {
            get
            {
                return base.Visibility;
            }
            set
            {
                base.Visibility = value;
            }
        }
        public AircraftConfiguration Configuration { 
            get { return this.configuration; }
            set
            {
                // A null value is stored without refreshing, so the grids keep showing the
                // previous objects.
                this.configuration = value;
                if(value != null)
                {
                    Refresh();
                }
            }
        }
        public string ConfigurationFilename { get; internal set; }
        public AircraftDataModel AirplaneDataModel { get; internal set; }

        private void CancelButton_ButtonClicked(object sender, EventArgs e)
        {
            this.Visibility = false;
        }

        public override void Render(RenderingContext context)
        {
            // Row height and font size are reapplied every frame, so the row height tracks the
            // current DPI scale.
            this.propertyGrid.ItemHeight = 20.ScaleForCurrentDPI();
            this.propertyGrid.FontSize = 9;
            this.atmospherePropertyGrid.ItemHeight = 20.ScaleForCurrentDPI();
            this.atmospherePropertyGrid.FontSize = 9;
            base.Render(context);

        }

        /// <summary>
        /// Requires a non-null Configuration. Each call replaces Configuration.Wings with a new
        /// tree and sets the back-references part.Wing and p.Part, which the wing editor reads
        /// through Parameters.Part.
        /// </summary>
        internal void Refresh()
        {
            List<WingWrapper> wingsParameters = new List<WingWrapper>();
            foreach(var wing in Configuration.WingDefinitions)
            {
                var wingParameters = new WingWrapper() { Name = wing.Name };
                List<PartWrapper> partParameters = new List<PartWrapper>();
                foreach(var part in wing.WingPartDefinitions)
                {
                    part.Wing = wing;
                    var partParameter = new PartWrapper() { Name = part.Name };
                    List<PartLiftParameters> parameters = new List<PartLiftParameters>();
                    // Root tables come before tip tables. For wing Main and part Inner, the tables
                    // are named Main/Inner/Root/ and Main/Inner/Tip/, so all tables at one end of
                    // a part share a name.
                    foreach(var p in part.RootLiftParametersTable)
                    {
                        p.Part = part;
                        p.Name = $"{wing.Name}/{part.Name}/Root/";
                        parameters.Add(p);
                    }
                    foreach (var p in part.TipLiftParametersTable)
                    {
                        p.Part = part;
                        p.Name = $"{wing.Name}/{part.Name}/Tip/";
                        parameters.Add(p);
                    }
                    partParameter.Parameters = parameters.ToArray();
                    partParameters.Add(partParameter);
                }
                wingParameters.Parts = partParameters.ToArray();
                wingsParameters.Add(wingParameters);
            }
            Configuration.Wings = wingsParameters.ToArray();
            // The grid is given the configuration only after Wings is rebuilt, so it shows the new
            // tree.
            this.propertyGrid.SelectedObjects = new object[] { Configuration };
            // The atmosphere grid changes only when the core, its atmosphere and that
            // configuration all exist; otherwise it keeps its previous selection.
            if (InfiniteRunwayCore.Instance != null && InfiniteRunwayCore.Instance.Atmosphere != null && InfiniteRunwayCore.Instance.Atmosphere.Configuration != null)
            {
                this.atmospherePropertyGrid.SelectedObjects = new object[] { InfiniteRunwayCore.Instance.Atmosphere.Configuration };
            }
        }
    }
}
