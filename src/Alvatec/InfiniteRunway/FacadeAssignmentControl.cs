/*
 * Provides an editor panel for choosing the facade texture set of the selected procedural building
 * and assigning single facades from that set to selected wall segments. Each action looks up the
 * building from the first selected object ID, rewrites its FacadeDefinition or FacadeAssignmemts,
 * and then calls InvalidateBuildings so the airport manager rebuilds it. Changing the set while
 * assignments exist goes through a confirmation alert and clears the assignments; Reset then
 * reloads the facade list from the new set. Update recomputes the assign button on every call from
 * the segment selection, and Render refreshes the texture button caption from the building's
 * current set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using static Alvatec.InfiniteRunway.BuildingBuilder;
using Point = Microsoft.Xna.Framework.Point;

namespace Alvatec.InfiniteRunway
{
    public class FacadeAssignmentControl : Grid
    {

        #region Private Variables
        /// <summary>
        /// Facade set last applied through the Facade setter; it is compared with facadeListbox's
        /// selection to decide whether a change needs confirmation, and written back into that list
        /// when the user cancels.
        /// </summary>
        private BuildingBuilder.FacadesDefinition facade;
        /// <summary>
        /// Guard set around every programmatic write to facadeListbox.SelectedItem; while it is
        /// true the Facade setter returns at once, so a nested call during that write cannot run
        /// the change logic a second time.
        /// </summary>
        private bool ignoreChange;
        /// <summary>
        /// Shows the facades of the building's current set, as loaded by Reset; its selected index
        /// becomes FacadeIndex for new assignments.
        /// </summary>
        private ListBox facadeItemsListbox;
        private ListBox facadeListbox;
        /// <summary>
        /// Created on the first texture-button click, so its event handlers are attached only once.
        /// </summary>
        private UI.ContextMenuEx facadeSelectionMenu;
        private Button assignButton;
        private Button changeTextureButton;

        /// <summary>
        /// Setting this changes the selected building's texture set and empties its facade
        /// assignments. When a facade is already stored and the list selection differs from it, the
        /// change is confirmed first if the building has assignments, and applied straight away if
        /// it has none.
        /// </summary>
        public BuildingBuilder.FacadesDefinition Facade
        {
            get
            {
                return facade;
            }
            set
            {
                // Nested call made while this control is itself updating the list selection.
                if (ignoreChange)
                {
                    return;
                }
                // This branch runs only when all three conditions hold; a first assignment (facade
                // null), no list selection, or a list already showing the stored facade goes to
                // the unconditional path below.
                if (facade != null && facadeListbox.SelectedItem != null && !facade.Equals(facadeListbox.SelectedItem))
                {
                    // Requires at least one selected object; index 0 is read without a length
                    // check.
                    var existingObjectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(AirportEditorControl.CurrentSelectionInfo.ObjectIDs[0]);
                    if (existingObjectInfo is SceneryManagerProceduralBuildingItem)
                    {
                        var building = existingObjectInfo as SceneryManagerProceduralBuildingItem;
                        // No assignments would be lost, so the new set is applied without asking.
                        if (building.FacadeAssignmemts == null || building.FacadeAssignmemts.Length == 0)
                        {
                            // The list is synced under the guard so the setter is not re-entered,
                            // then the set is stored on both the building and the control.
                            this.ignoreChange = true;
                            this.facadeListbox.SelectedItem = value;
                            this.ignoreChange = false;
                            building.FacadeDefinition = value;
                            this.facade = value;
                            // Old assignments index facades of the previous set, so they are
                            // cleared whenever the set changes.
                            building.FacadeAssignmemts = new FacadeAssignmentItem[] { };
                            // Reloads facadeItemsListbox from the new set before the buildings are
                            // rebuilt.
                            this.Reset();
                            Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
                        }
                        else
                        {
                            // The change is deferred to the alert callback; until the user
                            // answers, the building and this.facade still hold the old set.
                            ModalAlert.Show(
                                "RenleLix",
                                "Changing building texture will reset facade assignments\nProceed?",
                                "OK",
                                "Cancel",
                                result =>
                                {
                                    if (result == ModalAlert.ModalAlertResult.OK)
                                    {
                                        this.ignoreChange = true;
                                        this.facadeListbox.SelectedItem = value;
                                        this.ignoreChange = false;
                                        building.FacadeDefinition = value;
                                        this.facade = value;
                                        building.FacadeAssignmemts = new FacadeAssignmentItem[] { };
                                        this.Reset();
                                        Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
                                    }
                                    else
                                    {
                                        //revert
                                        this.ignoreChange = true;
                                        // this.facade was not changed on this path, so writing it
                                        // back restores the previous list selection.
                                        this.facadeListbox.SelectedItem = this.facade;
                                        this.ignoreChange = false;

                                    }
                                }
                            );
                        }
                    }

                }
                else
                {
                    // Unconditional path: the control's own state is updated even when the
                    // selected object is not a procedural building, but the building and the
                    // facade list change only when it is one.
                    this.ignoreChange = true;
                    this.facadeListbox.SelectedItem = value;
                    this.ignoreChange = false;
                    this.facade = value;

                    var existingObjectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(AirportEditorControl.CurrentSelectionInfo.ObjectIDs[0]);
                    if (existingObjectInfo is SceneryManagerProceduralBuildingItem)
                    {
                        (existingObjectInfo as SceneryManagerProceduralBuildingItem).FacadeDefinition = value;
                        (existingObjectInfo as SceneryManagerProceduralBuildingItem).FacadeAssignmemts = new FacadeAssignmentItem[] { };
                        this.Reset();
                        Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
                    }
                }
            }
        }

        private BuildingBuilder.FacadeVerticalSection section;

        public BuildingBuilder.FacadeVerticalSection Section
        {
            get
            {
                return section;
            }
            set
            {
                this.section = value;
            }
        }

        /// <summary>
        /// Reused by FacadeListBox_RenderingItem for each row's caption instead of building a new
        /// string per draw.
        /// </summary>
        private System.Text.StringBuilder stringBuilder = new StringBuilder();

        #endregion

        public FacadeAssignmentControl()
        {
            // Scaling is DPI-based only while the page is parsed, so the loaded controls are sized
            // by DPI and anything created afterwards goes back to resolution scaling.
            UIUtils.ScalingType = ScalingType.Dpi;
            var root = XamlLoader.Load("UI/Pages/FacadeAssignmentControl.xaml");
            UIUtils.ScalingType = ScalingType.Resolution;
            // Hosts the page's first top-level element in cell 0,0 of this grid.
            this.AddChild(0, 0, root.Children.First());

            // Every named control must exist in the page; the as-casts are used without null
            // checks, so a missing name throws here.
            var closeButton = root.FindControl("closeButton") as Button;
            closeButton.ShowOutline = false;
            closeButton.ImageGlyphFontSize = 20;
            // An icon glyph replaces the text label.
            closeButton.ImageGlyph = "\uE82E";
            closeButton.Text = string.Empty;
            closeButton.ButtonClicked += CloseButton_ButtonClicked;


            assignButton = root.FindControl("assignButton") as Button;
            assignButton.ButtonClicked += AssignButton_ButtonClicked;

            var resetAssignmentsButton = root.FindControl("resetAssignments") as Button;
            resetAssignmentsButton.ButtonClicked += ResetAssignments_ButtonClicked;

            changeTextureButton = root.FindControl("changeTextureButton") as Button;
            changeTextureButton.ButtonClicked += ChangeTextureButton_ButtonClicked;

            facadeItemsListbox = root.FindControl("facadeItemsListbox") as ListBox;
            facadeItemsListbox.RenderingItem += FacadeListBox_RenderingItem;
            // Initial row height only; FacadeListBox_RenderingItem sets it to the row width on
            // every draw.
            facadeItemsListbox.ItemHeight = UIUtils.ScaleForCurrentDPI(120);
            facadeItemsListbox.SelectedIndexChanged += FacadeListBox_SelectedIndexChanged;

            // Not shown: it holds the facade sets so the Facade setter can keep the current one
            // selected.
            facadeListbox = new ListBox { ItemsSource = ProceduralBuildingManager.ObjectDefinitions };
        }

        /// <summary>
        /// A cleared selection (null) is ignored, so the stored facade set stays in place.
        /// </summary>
        private void FacadeListbox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(facadeListbox.SelectedItem != null)
            {
                this.Facade = (BuildingBuilder.FacadesDefinition)this.facadeListbox.SelectedItem;
            }
        }

        /// <summary>
        /// Draws a facade set's albedo inset by 5 scaled pixels, with its name centred over it and
        /// shadowed by a black copy one pixel down and right.
        /// </summary>
        private void FacadeListbox_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            var _item = item as BuildingBuilder.FacadesDefinition;

            var font = UIUtils.GetFontForCurrentDpi(Theme.FontTypes.Medium, Theme.TextSizes.Small);

            var offset = UIUtils.ScaleForCurrentDPI(5);
            var textBounds = bounds;
            textBounds.Inflate(-offset, -offset);

            context.DrawImage(_item.Albedo, textBounds);
            context.DrawString(_item.Name, bounds.X + 1, bounds.Y + 1,
                bounds.Width, bounds.Height, font, Color.Black, TextFormatFlags.Middle);

            context.DrawString(_item.Name, bounds.X, bounds.Y,
                bounds.Width, bounds.Height, font,
                foreground, TextFormatFlags.Middle);
        }
        #region Private Methods

        private void ChangeTextureButton_ButtonClicked(object sender, EventArgs e)
        {
            // Built and wired once; later clicks reuse the same menu.
            if (facadeSelectionMenu == null)
            {
                facadeSelectionMenu = new UI.ContextMenuEx();
                facadeSelectionMenu.ItemClicked += FacadeSelectionMenu_ItemClicked;
                facadeSelectionMenu.ItemHeight = UIUtils.ScaleForCurrentDPI(200);
                facadeSelectionMenu.RenderingItem += FacadeSelectionMenu_RenderingItem;
            }


            var button = sender as Button;

            // The source is reassigned on every click, so the menu reflects the current definition
            // list.
            facadeSelectionMenu.ItemsSource = ProceduralBuildingManager.ObjectDefinitions;
            // Opens at the top-left corner of the clicked button, in transformed coordinates.
            facadeSelectionMenu.Open(new Vector2(button.TransformedBounds.X, button.TransformedBounds.Y));
        }

        private void FacadeSelectionMenu_RenderingItem(ListBox list, RenderingContext context, object menuItem, Rectangle bounds, Color foreground, int rowIndex)
        {
            // Menu items carry the facade set in DataContext rather than being the set itself.
            var item = (menuItem as UI.ContextMenuItemEx).DataContext as BuildingBuilder.FacadesDefinition;

            context.DrawRectangle(bounds, Color.Black, Color.Transparent, 1);

            // The selected row gets an additional orange rectangle over the black one.
            if (list.SelectedIndex == rowIndex)
            {
                context.DrawRectangle(bounds, Color.Transparent, Color.Orange, 1);
            }

            var font = UIUtils.GetFontForCurrentDpi(Theme.FontTypes.Medium, Theme.TextSizes.Medium);

            var offset = UIUtils.ScaleForCurrentDPI(5);
            var textBounds = bounds;
            textBounds.Inflate(-offset, -offset);

            context.DrawImage(item.Albedo, textBounds);
            context.DrawString(item.Name, bounds.X + 1, bounds.Y + 1,
                bounds.Width, bounds.Height, font, Color.Black, TextFormatFlags.Middle);
            context.DrawString(item.Name, bounds.X, bounds.Y,
                bounds.Width, bounds.Height, font, foreground, TextFormatFlags.Middle);
        }

        /// <summary>
        /// Applies the set picked in the menu to the selected building by the same rule as the
        /// Facade setter: at once when there are no assignments, otherwise only after OK. Unlike
        /// the setter it leaves this.facade and facadeListbox unchanged, and Cancel does nothing.
        /// </summary>
        private void FacadeSelectionMenu_ItemClicked(object sender, EventArgs e)
        {
            var existingObjectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(AirportEditorControl.CurrentSelectionInfo.ObjectIDs[0]);
            if (existingObjectInfo is SceneryManagerProceduralBuildingItem)
            {
                var building = existingObjectInfo as SceneryManagerProceduralBuildingItem;
                if (building.FacadeAssignmemts == null || building.FacadeAssignmemts.Length == 0)
                {
                    building.FacadeDefinition = facadeSelectionMenu.SelectedItem as FacadesDefinition;
                    building.FacadeAssignmemts = new FacadeAssignmentItem[] { };
                    this.Reset();
                    Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
                }
                else
                {
                    ModalAlert.Show(
                        "RenleLix",
                        "Changing building texture will reset facade assignments\nProceed?",
                        "OK",
                        "Cancel",
                        result =>
                        {
                            if (result == ModalAlert.ModalAlertResult.OK)
                            {
                                // SelectedItem is read when the alert closes, not at the moment
                                // the item was clicked.
                                building.FacadeDefinition = facadeSelectionMenu.SelectedItem as FacadesDefinition;
                                building.FacadeAssignmemts = new FacadeAssignmentItem[] { };
                                this.Reset();
                                Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
                            }
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Always asks for confirmation, even when there is nothing to clear. On OK the assignments
        /// become an empty array and buildings are rebuilt; the facade set and facadeItemsListbox
        /// are left as they are.
        /// </summary>
        private void ResetAssignments_ButtonClicked(object sender, EventArgs e)
        {
            var existingObjectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(AirportEditorControl.CurrentSelectionInfo.ObjectIDs[0]);
            if (existingObjectInfo is SceneryManagerProceduralBuildingItem)
            {
                var building = existingObjectInfo as SceneryManagerProceduralBuildingItem;

                {
                    ModalAlert.Show(
                        "RenleLix",
                        "Reset facade assignments?",
                        "OK",
                        "Cancel",
                        result =>
                        {
                            if (result == ModalAlert.ModalAlertResult.OK)
                            {
                                building.FacadeAssignmemts = new FacadeAssignmentItem[] { };
                                Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
                            }
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Adds one assignment per selected segment, each covering just that segment and pointing
        /// at the facade selected in facadeItemsListbox.
        /// </summary>
        private void AssignButton_ButtonClicked(object sender, EventArgs e)
        {
            var existingObjectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(AirportEditorControl.CurrentSelectionInfo.ObjectIDs[0]);
            if (existingObjectInfo is SceneryManagerProceduralBuildingItem)
            {
                var building = existingObjectInfo as SceneryManagerProceduralBuildingItem;

                // Starts from a copy of the existing assignments so new entries are appended; a
                // null array is treated as empty.
                var facadeAssignments = new List<FacadeAssignmentItem>();
                if (building.FacadeAssignmemts != null)
                {
                    facadeAssignments = building.FacadeAssignmemts.ToList();
                }

                for (var i = 0; i < AirportEditorControl.CurrentSelectionInfo.SegmentIndices.Length; i++)
                {
                    var segmentIndex = AirportEditorControl.CurrentSelectionInfo.SegmentIndices[i];

                    // Example: segments 2 and 5 selected with facade row 1 give {FacadeIndex 1,
                    // Length 1, StartIndex 2} and {FacadeIndex 1, Length 1, StartIndex 5}.
                    // Segments that already have an assignment are not checked, so assigning again
                    // adds a second entry rather than replacing the first.
                    var item = new FacadeAssignmentItem()
                    {
                        FacadeIndex = facadeItemsListbox.SelectedIndex,
                        Length = 1,
                        StartIndex = segmentIndex
                    };

                    facadeAssignments.Add(item);
                }

                // The array is replaced as a whole, then buildings are rebuilt to show the new
                // facades.
                building.FacadeAssignmemts = facadeAssignments.ToArray();
                Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
            }
        }

        #region public methods
        /// <summary>
        /// Loads facadeItemsListbox with the facades of the selected building's set and sets the
        /// assign button from the type of the selected object. When the building has no set, the
        /// list keeps its previous contents. The Enabled value written here lasts only until the
        /// next Update, which recomputes it from the segment selection.
        /// </summary>
        public void Reset()
        {
            if (AirportEditorControl.CurrentSelectionInfo.ObjectIDs == null || AirportEditorControl.CurrentSelectionInfo.ObjectIDs.Length == 0)
            {
                this.assignButton.Enabled = false;
                return;
            }
            var existingObjectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(AirportEditorControl.CurrentSelectionInfo.ObjectIDs[0]);
            if (existingObjectInfo is SceneryManagerProceduralBuildingItem)
            {
                var facadeDef = (existingObjectInfo as SceneryManagerProceduralBuildingItem).FacadeDefinition;
                if(facadeDef != null)
                {
                    this.facadeItemsListbox.ItemsSource = facadeDef.Facades;
                }


                this.assignButton.Enabled = true;
            }
            else
            {
                this.assignButton.Enabled = false;
            }
        }
        #endregion

        /// <summary>
        /// Assign is enabled exactly when at least one segment is selected, whatever type of object
        /// is selected.
        /// </summary>
        public override void Update(float p)
        {
            if (AirportEditorControl.CurrentSelectionInfo != null &&
                AirportEditorControl.CurrentSelectionInfo.SegmentIndices != null &&
                AirportEditorControl.CurrentSelectionInfo.SegmentIndices.Length > 0)
                assignButton.Enabled = true;
            else
                assignButton.Enabled = false;

            base.Update(p);
            
        }
        #endregion
        #region ListBox
        private void FacadeListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void FacadeListBox_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            var _item = item as BuildingBuilder.FacadeDefinition;
            // Row height follows the row width, so rows become square on the next layout.
            list.ItemHeight = bounds.Width;
            var font = UIUtils.GetFontForCurrentDpi(Theme.FontTypes.Medium, Theme.TextSizes.Small);

            var offset = UIUtils.ScaleForCurrentDPI(5);

            // Space reserved below the preview; the preview is a square of side bounds.Height
            // minus this, centred horizontally.
            var buttonBounds = UIUtils.ScaleForCurrentDPI(20);
            var height = bounds.Height - buttonBounds;




            var textBounds = new Rectangle(bounds.X + (bounds.Width - height) / 2, bounds.Y, height, height);
            var textHeight2 = UIUtils.ScaleForCurrentDPI(3);
            // Shrinks the square by 3 scaled pixels at top and bottom, so it becomes 6 pixels
            // shorter but keeps its width.
            textBounds.Inflate(0, -UIUtils.ScaleForCurrentDPI(3));

            // Each vertical section gets an equal slice, rounded down by integer division, and x
            // (a vertical coordinate) starts at the lowest slice. Example: a preview 90 pixels
            // high with 3 sections gives slices of 30 drawn at Bottom-30, Bottom-60 and Bottom-90,
            // so section 0 is at the bottom.
            var y = textBounds.Height / _item.VerticalSections.Length;
            var x = textBounds.Bottom - y;

            for (int i = 0; i < _item.VerticalSections.Length; i++)
            {

                var tileSection = _item.VerticalSections[i];

                var newTileBounds = new Rectangle(textBounds.X, x, textBounds.Width / 1, y);

                // Sections without a texture are skipped and x does not move, so the next textured
                // section takes their slot.
                if (tileSection.ParentDefinition != null && tileSection.ParentDefinition.Albedo != null)
                {
                    var w = tileSection.ParentDefinition.Albedo.Width;
                    var h = tileSection.ParentDefinition.Albedo.Height;

                    // UV fractions scale to texture pixels and the casts truncate; for example uvX
                    // 0.25 and uvWidth 0.5 on a 512-wide albedo give a source rect starting at x
                    // 128 that is 256 wide.
                    var albedoSourceRect = new Rectangle(
                        (int)(tileSection.uvX * w),
                        (int)(tileSection.uvY * h),
                        (int)(tileSection.uvWidth * w),
                        (int)(tileSection.uvHeight * h));

                    // Bilinear clamp applies only to this draw and is popped right after it, so
                    // other rendering keeps its sampler state.
                    context.PushSamplerState(Renderer.BilinearClamp);
                    context.DrawImage(tileSection.ParentDefinition.Albedo, newTileBounds, albedoSourceRect, Color.White);
                    context.Pop();


                    x -= y;
                }

            }

            // The selected row is outlined in the foreground colour.
            if (list.SelectedIndex == rowIndex)
            {
                context.DrawRectangle(bounds, Color.Transparent, foreground, 1);
            }


            this.stringBuilder.Clear();
            // A missing or empty name is shown as "Unknown".
            this.stringBuilder.AppendFormat("{0}", String.IsNullOrEmpty(_item.Name) ? "Unknown" : _item.Name);
            // The black copy one pixel down and right acts as a shadow behind the foreground text
            // drawn next.
            context.DrawString(stringBuilder, bounds.X + 1, bounds.Y + 1,
                bounds.Width, bounds.Height, font, Color.Black, TextFormatFlags.Middle);

            context.DrawString(stringBuilder, bounds.X, bounds.Y,
                bounds.Width, bounds.Height, font,
                foreground, TextFormatFlags.Middle);

            context.DrawRectangle(this.Bounds, Color.Transparent, Color.Red, 1);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Goes through the Facade setter, so the selected building's set may change, its
        /// assignments may be cleared or a confirmation may be shown, all before Section is stored.
        /// </summary>
        public void SetTileDefinition(BuildingBuilder.FacadesDefinition facade, BuildingBuilder.FacadeVerticalSection section)
        {
            Facade = facade;
            Section = section;

            var w = Facade.Albedo.Width;
            var h = Facade.Albedo.Height;

            var albedoSourceRect = new Rectangle(
                (int)Math.Round(section.uvX * w),
                (int)(section.uvY * h),
                (int)(section.uvWidth * w),
                (int)(section.uvHeight * h));
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Hides the panel and returns the editor to normal mode; the building is not changed.
        /// </summary>
        private void CloseButton_ButtonClicked(object sender, EventArgs e)
        {
            Visibility = false;
            SceneryEditor.CurrentMode = EditorMode.Normal;
        }

        private void TilesListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var w = Facade.Albedo.Width;
            var h = Facade.Albedo.Width;

            var albedoSourceRect = new Rectangle(
                (int)Math.Round(this.Section.uvX * w),
                (int)(this.Section.uvY * h),
                (int)(this.Section.uvWidth * w),
                (int)(this.Section.uvHeight * h));
        }
        #endregion

        public override void Render(RenderingContext context)
        {
            // The caption is recomputed on every render from the building, so it follows changes
            // made anywhere, not only through this panel.
            if (AirportEditorControl.CurrentSelectionInfo != null && AirportEditorControl.CurrentSelectionInfo.ObjectIDs.Length > 0)
            {
                var existingObjectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(AirportEditorControl.CurrentSelectionInfo.ObjectIDs[0]);
                // When the selected object is not a procedural building, the caption keeps
                // whatever it last showed.
                if (existingObjectInfo is SceneryManagerProceduralBuildingItem)
                {
                    var facade = (existingObjectInfo as SceneryManagerProceduralBuildingItem).FacadeDefinition;
                    if (facade != null)
                    {
                        this.changeTextureButton.Text = facade.Name;
                    }
                    else
                    {
                        this.changeTextureButton.Text = "Assign Texture";
                    }
                }
            }
            else
            {
                this.changeTextureButton.Text = "Assign Texture";
            }

            // The border is drawn before the children so they are painted over it.
            context.DrawRectangle(TransformedBounds, Color.Black, Color.Transparent);

            base.Render(context);
        }
    }
}
