/*
 * Builds the full-screen scenery editor page as a three-by-three grid. The centre cell holds a
 * layout loaded from XAML, and the outer rows and columns are sized to the device's touch safe
 * zone. Initialize wires a menu button that toggles pause and creates free and orbit editor
 * cameras aimed at the start airport. It also fills a jog control with every camera container and
 * its cameras, so picking an entry switches the game camera. Each Render re-syncs the grid bounds
 * to the transformed size, draws the children, and writes airport, selection and save status into
 * a hidden text block's area.
 */
using System;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using System.Text;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class SceneryEditorPage : Grid
    {
        private UIControl layoutRoot;
        private JogControl cameraJog;
        private bool disableSelectionChangeUpdates = false;
        private TextBlock bottomBarText;
        private AirportEditorControl airportEditorControl;

        private StringBuilder builder = new StringBuilder();

        public SceneryEditorPage()
        {
            DisableSmartScaling = true;
            Initialize();
        }

        public override void Render(RenderingContext context)
        {
            // Bounds are re-synced before drawing so the grid lays out at the current transformed
            // size every frame.
            RefreshBounds();            
            base.Render(context);

            // The text block is hidden during setup; only its rectangle is used, as the area for
            // the status text drawn here.
            Rectangle bottomBarTextBounds = bottomBarText.TransformedBounds;
            AirportDefinition currentAirport = airportEditorControl.CurrentAirport;
            if (currentAirport != null)
            {
                var font = UIUtils.GetFontForCurrentDpi("SegoeWP", 10);

                // Until the first save, LastSaveTime stays at DateTime.MinValue and the label
                // reads N/A.
                string saveText = "N/A";
                if (airportEditorControl.LastSaveTime != DateTime.MinValue)
                    saveText = TimeUtils.GetTimeDifferenceString(airportEditorControl.LastSaveTime);

                // While the taxiway graph is being built or checked, the status bar shows only the
                // processing state instead of the airport line.
                if (airportEditorControl.BuildingTaxiwayGraph || airportEditorControl.CheckingTaxiwayNetwork)
                {
                    context.DrawString($"{SceneryEditor.CurrentAirport.sceneryDataModel.TaxiwayProcessingState}",
                        bottomBarTextBounds.X, bottomBarTextBounds.Y, bottomBarTextBounds.Width, bottomBarTextBounds.Height,
                        font, Color.White, TextFormatFlags.Left);
                }
                else
                {
                    // Download progress text takes priority; the selection description is built
                    // only when that text is empty.
                    var osmStats = new StringBuilder(airportEditorControl.osmDownloadStringBuilder.ToString());

                    if (osmStats.Length == 0)
                    {
                        // With one selected ID, the line gives its name and type, plus the length
                        // for taxi lines and the point count for path items with selected points.
                        // Several IDs give just a count, and no selection leaves the line empty.
                        if (SceneryEditor.CurrentGizmo != null && SceneryEditor.CurrentGizmo.IDs != null)
                        {
                            if (SceneryEditor.CurrentGizmo.IDs.Length == 1)
                            {
                                var obj = SceneryEditor.CurrentAirport.sceneryDataModel.GetObjectInfo(SceneryEditor.CurrentGizmo.IDs[0]);
                                if (obj != null)
                                {

                                    osmStats.AppendFormat("Selected: {0} [{1}]", obj.Name, obj.ObjectType);

                                    if (obj.ObjectType == SceneryObjectType.TaxiLine)
                                    {
                                        osmStats.AppendFormat(" ({0:#0.00} meters)", ((obj as SceneryManagerTaxiwayLine).GetLength()));
                                    }

                                    if (obj is PathBasedSceneryItem && AirportEditorControl.CurrentSelectionInfo.PointIndices.Length > 0)
                                    {
                                        osmStats.AppendFormat(" - {0} points", AirportEditorControl.CurrentSelectionInfo.PointIndices.Length);
                                    }
                                }
                            }
                            else
                            {
                                osmStats.AppendFormat("Selected: {0} items", SceneryEditor.CurrentGizmo.IDs.Length);
                            }
                        }
                        else
                        {
                            osmStats.Clear();
                        }
                    }

                    // Argument order differs from print order: {0} is the ICAO code and {5} an
                    // asterisk when the scenery data is modified. They are followed by {1} the
                    // name, {2} the object count (0 without a data model) and {4} the last-save
                    // text, with {3} the stats on a second line.
                    context.DrawString(string.Format("{0}{5} - {1} - {2} objects - Last Saved {4}\n{3}", currentAirport.ICAO, currentAirport.Name, SceneryEditor.CurrentAirport != null && SceneryEditor.CurrentAirport.sceneryDataModel != null ? SceneryEditor.CurrentAirport.sceneryDataModel.ItemsCount : 0, osmStats.ToString(), saveText,
                        AirportEditorControl.SceneryDataModel != null && AirportEditorControl.SceneryDataModel.Modified ? "*" : string.Empty),
                        bottomBarTextBounds.X, bottomBarTextBounds.Y, bottomBarTextBounds.Width, bottomBarTextBounds.Height,
                        font, Color.White, TextFormatFlags.Left);
                }


                var mode_font = UIUtils.GetFont("SegoeWP", Theme.TextSizes.Normal);

                // The builder is reused across frames and cleared each time. The mode and battery
                // lines are drawn right- and bottom-aligned in the same rectangle as the status
                // line.
                builder.Clear();
                builder.AppendFormat("Mode: {0}\n", SceneryEditor.CurrentMode);
                builder.Append("Battery:");
                builder.Append("N/A");

                context.DrawString(builder.ToString(),
                    bottomBarTextBounds.X, bottomBarTextBounds.Y, bottomBarTextBounds.Width, bottomBarTextBounds.Height,
                     mode_font, Color.White, TextFormatFlags.RightBottom | TextFormatFlags.WordBreak);
            }
        }

        private void RefreshBounds()
        {
            // Copies the transformed size into Bounds and re-measures with it, marking layout
            // dirty so the grid recomputes its cells.
            IsLayoutDirty = true;
            var layoutBounds = Bounds;
            layoutBounds.Width = TransformedBounds.Width;
            layoutBounds.Height = TransformedBounds.Height;
            Bounds = layoutBounds;
            Measure(new Size(TransformedBounds.Width, TransformedBounds.Height));
        }

        private void Initialize()
        {
            // The scaling type is switched to Dpi only around the XAML load and restored
            // afterwards, so only the page's markup is scaled that way.
            UIUtils.ScalingType = ScalingType.Dpi;
            Canvas layoutCanvas = XamlLoader.LoadPage("UI/Pages/SceneryEditorPage.xaml");
            UIUtils.ScalingType = ScalingType.Resolution;

            // The first child of the loaded canvas becomes the page content.
            layoutRoot = layoutCanvas.Children.First();

            // There are three rows and three columns. The outer ones are absolute and start at
            // zero until OnBoundsChanged sets them to the touch safe zone, and the star-sized
            // middle cell (1,1) holds the layout.
            RowDefinitions.Clear();
            RowDefinitions.Add(new RowDefinition { Height = 0, IsAbsolute = true});
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition { Height = 0, IsAbsolute = true});
            
            ColumnDefinitions.Clear();
            ColumnDefinitions.Add(new ColumnDefinition { Width = 0, IsAbsolute = true });
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition { Width = 0, IsAbsolute = true });

            AddChild(1, 1, layoutRoot);            

            InitializeCameraButton();


            // Controls are looked up by name after the layout is added. The menu button toggles
            // the core pause flag and shows only an icon glyph, with no text, background or
            // outline.
            var backButton = FindControl("menuButton") as Button;
            backButton.ButtonClicked += (a,b)=>
            {
                InfiniteRunwayCore.Instance.IsPaused = !InfiniteRunwayCore.Instance.IsPaused;
            };

            backButton.ImageGlyph = "\uE828";
            backButton.ImageGlyphFontSize = 30;
            backButton.Text = string.Empty;
            backButton.ShowBackground = false;
            backButton.ShowOutline = false;

            bottomBarText = FindControl("bottomBarText") as TextBlock;
            bottomBarText.Visibility = false;



            airportEditorControl = (FindControl("airportEditorControl") as AirportEditorControl);

            #region Create different cameras


            var core = InfiniteRunwayCore.Instance;
            // Gets the start airport's position in world coordinates: the elevation is converted
            // from feet to meters, and latitude and longitude are converted to radians for the
            // default ellipsoid.
            double sceneryElevation = FlightSimUtils.ConvertFeetToMeters(core.CurrentSituation.StartLocation.AirportDefinition.ElevationInFeet);

            var planeCoord = core.CurrentSituation.StartLocation.AirportDefinition.Location;
            Framework.Vector3D worldPosd, worldForwardd;
            Framework.Geodesy.LatLonToWorld(Framework.Ellipsoid.Default, Framework.MathHelperD.ToRadians(planeCoord.Latitude), Framework.MathHelperD.ToRadians(planeCoord.Longitude), sceneryElevation, out worldPosd, out worldForwardd);


            // The editor cameras join the first GroundCameras container, so one must exist in
            // CameraContainers.
            var onGroundCamera = core.CameraContainers
                .Where(x=>x is GroundCameras)
                .FirstOrDefault();


            // The two cameras differ only in the constructor flag, and both are aimed at the
            // airport position; the free one becomes current.
            var SceneryFreeCamera = new SceneryEditorCamera(false);
            SceneryFreeCamera.UseTargetPosition = true;
            SceneryFreeCamera.TargetPosition = worldPosd;
            onGroundCamera.AddCamera(SceneryFreeCamera);

            var SceneryOrbitCamera = new SceneryEditorCamera(true);
            SceneryOrbitCamera.UseTargetPosition = true;
            SceneryOrbitCamera.TargetPosition = worldPosd;
            onGroundCamera.AddCamera(SceneryOrbitCamera);


            core.SetCurrentCamera(SceneryFreeCamera);

            #endregion
            // Runs after the current camera is set, so the jog item for the current container is
            // the one marked selected.
            CreateCameraItems();
        }

        private void InitializeCameraButton()
        {
            // Jog control that browses containers at the top level and their cameras as children,
            // with its header shown below.
            cameraJog = FindControl("cameraButton") as JogControl;
            cameraJog.ItemsAlignment = JogItemsAlignment.Horizontal;
            cameraJog.ForceShowVerticalArrows = true;
            cameraJog.EnableSingleTapBrowse = true;
            cameraJog.EnableSwipeRollover = true;
            cameraJog.EnableVerticalSlideRollover = true;
            cameraJog.HeaderPosition = HeaderPosition.Bottom;

            cameraJog.ImageGlyph = "\uE822";
            cameraJog.ImageGlyphFontSize = 25;

            cameraJog.SelectionMethod = SelectionMethod.Jog;

            // The header shows container/CURRENTCAMERA for a container item, or the upper-cased
            // camera name for a camera item.
            cameraJog.HoveredItemChanged += (sender, e) =>
            {
                CameraContainer container = e.Item.Tag as CameraContainer;
                CameraBase item = e.Item.Tag as CameraBase;
                if (container != null)
                {
                    cameraJog.HeaderText = string.Format("{0}/{1}", container.Name, container.CurrentCamera.ToString().ToUpper());
                } else if (item != null)
                {
                    cameraJog.HeaderText = $"{item.ToString().ToUpper()}";
                }
            };

            // When the popup opens on a container with cameras, the hover moves to the child for
            // the container's current camera; an IndexOf result of -1 is clamped to the first
            // child.
            cameraJog.PopupShowing += (a, b) =>
            {
                var selectedItem = cameraJog.SelectedItem;

                var selectedContainer = selectedItem.Tag as CameraContainer;
                if (selectedItem.Children.Count > 0)
                {
                    int cameraIndex = selectedContainer.Cameras.IndexOf(selectedContainer.CurrentCamera);
                    cameraIndex = Math.Max(0, cameraIndex);
                    cameraJog.HoveredItem = selectedItem.Children[cameraIndex];
                }                
            };

            cameraJog.SelectedItemChanged += (sender, e) =>
            {
                // While this flag is set, selection changes do not touch the cameras.
                if (disableSelectionChangeUpdates)
                    return;

                // Picking a camera makes it current and moves the selection back to its parent
                // container item; picking a container switches cameras by the container's type.
                if (e.Item.Tag is CameraBase)
                {
                    InfiniteRunwayCore.Instance.SetCurrentCamera(e.Item.Tag as CameraBase);
                    cameraJog.SelectedItem = e.Item.Parent;
                }
                else
                {
                    InfiniteRunwayCore.Instance.SetCurrentCameraContainer(e.Item.Tag.GetType());
                }
            };
        }

        private void CreateCameraItems()
        {
            // Adds one top-level item per container, tagged with it, and one child per camera,
            // tagged and linked back through Parent. The container equal to the current one is
            // selected.
            foreach (var container in InfiniteRunwayCore.Instance.CameraContainers)
            {
                var containerItem = new JogControlItem { Text = container.ToString(), Tag = container };
                cameraJog.Items.Add(containerItem);

                if (InfiniteRunwayCore.Instance.CurrentCameraContainer.Equals(container))
                    cameraJog.SelectedItem = containerItem;

                for (int i = 0; i < container.Cameras.Count; ++i)
                {
                    var camera = container.Cameras[i];

                    var cameraItem = new JogControlItem { Text = camera.ToString(), Tag = camera };
                    cameraItem.Parent = containerItem;
                    containerItem.Children.Add(cameraItem);
                }
            }
        }

        protected override void OnBoundsChanged()
        {            
            // The base constructor sets the first bounds before the grid has its rows.
            if (RowDefinitions == null)
                return;
            // The outer rows and columns take the safe-zone padding, so the centre cell with the
            // layout stays inside the touch safe area.
            var touchPadding = WindowContainer.Instance.TouchSafeZone;
            RowDefinitions[0].Height = touchPadding.Top;
            RowDefinitions[2].Height = touchPadding.Bottom;

            ColumnDefinitions[0].Width = touchPadding.Left;
            ColumnDefinitions[2].Width = touchPadding.Right;

            base.OnBoundsChanged();
        }
    }
}
