/*
 * Builds an editor panel from a XAML page that adjusts how tall each vertical section of a facade
 * texture is. The constructor fills one list box with a flattened tree of definitions, their
 * facades and their vertical sections. Selecting a section calls SetTileDefinition, which stores
 * Facade and Section and loads the two jog knobs with the section's top and bottom in texture
 * pixels. Turning a knob runs UpdateTop or UpdateBottom, which write the value back into the
 * section's normalized uvY and uvHeight and invalidate buildings. Render fits the whole texture
 * into the full view with a red outline around the section, and stretches the section alone across
 * the zoomed view.
 */
using static Alvatec.InfiniteRunway.BuildingBuilder;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public class FacadeEditorControl : Grid
    {
        private Grid zoomedViewGrid;
        private Grid fullViewGrid;
        private ValueKnobControl topJogControl;
        private ValueKnobControl bottomJogControl;

        private ListBox facadesListBox;

        private Grid facadeListGrid;
        private ListBox facadeListBox;

        /// <summary>
        /// Supplies the property grid that shows whatever row is selected in the facades list.
        /// </summary>
        private AirportEditorControl airportEditorControl;

        /// <summary>
        /// Set together by SetTileDefinition; UpdateTop and UpdateBottom return early unless
        /// Facade, Section and the facade's Albedo are all set.
        /// </summary>
        public FacadesDefinition Facade { get; private set; }
        public FacadeVerticalSection Section { get; private set; }

        private StringBuilder stringBuilder = new StringBuilder();

        public FacadeEditorControl(AirportEditorControl airportEditorControl)
        {
            // DPI scaling is switched on only while the XAML page loads, then set back to
            // resolution scaling for the rest of the UI.
            UIUtils.ScalingType = ScalingType.Dpi;
            Canvas canvas = XamlLoader.Load("UI/Pages/FacadeEditor.xaml");
            UIUtils.ScalingType = ScalingType.Resolution;

            this.airportEditorControl = airportEditorControl;
            // The page's first root child goes into cell (0,0); named controls are then looked up
            // on the loaded canvas.
            AddChild(0, 0, canvas.Children.First());

            zoomedViewGrid = canvas.FindControl("zoomedViewGrid") as Grid;
            fullViewGrid = canvas.FindControl("fullViewGrid") as Grid;


            topJogControl = canvas.FindControl("topJogControl") as ValueKnobControl;
            bottomJogControl = canvas.FindControl("bottomJogControl") as ValueKnobControl;

            topJogControl.Text.Clear();
            topJogControl.Text.Append("TOP");
            topJogControl.PopoutAlignment = JogAlignment.Top;
            // This -100..100 range lasts only until a section is selected; SetTileDefinition then
            // sets it to 0 through the texture height in pixels.
            topJogControl.MaxValue = 100;
            topJogControl.MinValue = -100;
            topJogControl.Value = 0;
            topJogControl.InvertControl = true;

            topJogControl.StopValues = new float[] { 1, 5, 10, 50, 100 };
            // Every change to the top knob is written straight into the selected section.
            topJogControl.ValueChanged += (s, e) =>
            {
                UpdateTop();
            };

            bottomJogControl.Text.Clear();
            bottomJogControl.Text.Append("BOTTOM");
            bottomJogControl.PopoutAlignment = JogAlignment.Left;
            bottomJogControl.MaxValue = 100;
            bottomJogControl.MinValue = -100;
            bottomJogControl.InvertControl = true;
            bottomJogControl.Value = 0;

            bottomJogControl.StopValues = new float[] { 1, 5, 10, 50, 100 };
            // Every change to the bottom knob is written straight into the selected section.
            bottomJogControl.ValueChanged += (s, e) =>
            {
                UpdateBottom();
            };

            Button closeButton = canvas.FindControl("closeButton") as Button;
            closeButton.ShowOutline = false;
            closeButton.ImageGlyphFontSize = 20;
            closeButton.ImageGlyph = "\uE82E";
            closeButton.Text = string.Empty;
            closeButton.ButtonClicked += CloseButton_ButtonClicked;

            facadesListBox = canvas.FindControl("facadesListBox") as ListBox;
            facadesListBox.SelectedIndexChanged += FacadesListBox_SelectedIndexChanged;
            facadesListBox.RenderingItem += FacadesListBox_RenderingItem;
            facadesListBox.ItemHeight = UIUtils.ScaleForCurrentDPI(35);

            Button saveButton = canvas.FindControl("saveButton") as Button;
            saveButton.ButtonClicked += (s, e) =>
            {
                ProceduralBuildingManager.SaveFacadeDefinitions();
            };

            // Flattens the three-level tree depth-first: each definition, in name order, is
            // followed by its facades, and each facade by its vertical sections. The render
            // handler tells the rows apart by type.
            List<object> items = new List<object>();
            var sortedList = ProceduralBuildingManager.ObjectDefinitions.OrderBy(x => x.Name);
            foreach (var i in sortedList)
            {
                items.Add(i);
                foreach (var j in i.Facades)
                {
                    items.Add(j);
                    foreach (var k in j.VerticalSections)
                    {
                        items.Add(k);
                    }
                }
            }

            facadesListBox.ItemsSource = items;
        }

        private void FacadesListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (facadesListBox.SelectedItem != null)
            {
                // Any selected row is shown in the property grid, whatever its type.
                airportEditorControl.ObjectPropertyGrid.SelectedObjects = new object[] { facadesListBox.SelectedItem };
            }

            // Only vertical sections load the knobs. Selecting a definition or facade row leaves
            // Facade and Section as they were.
            if (facadesListBox.SelectedItem != null && facadesListBox.SelectedItem is FacadeVerticalSection)
            {
                var section = facadesListBox.SelectedItem as FacadeVerticalSection;
                SetTileDefinition(section.ParentDefinition, section);
            }
        }

        private void FacadesListBox_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            int altFont = list.Font;

            int textTop = UIUtils.ScaleForCurrentDPI(15);
            int imageSize = 0;


            string label = string.Empty;
            // Definition and facade rows get a dark filled background. The text indent imageSize
            // is 0 for definitions, two textTop units for facades and three for sections.
            if (item is FacadesDefinition)
            {
                context.DrawRectangle(bounds, new Color(32, 32, 32), Color.Transparent, 1, 0);

                var container = item as FacadesDefinition;
                label = string.Format("{0}", container.Name, container.Description);
            }
            else if (item is FacadeDefinition)
            {
                imageSize = textTop * 2;

                context.DrawRectangle(bounds, new Color(32, 32, 32), Color.Transparent, 1, 0);

                var definition = item as FacadeDefinition;
                label = string.Format("{0}", definition.Name);
            }
            else if (item is FacadeVerticalSection)
            {
                var segment = item as FacadeVerticalSection;
                imageSize = textTop * 3;
                if (string.IsNullOrEmpty(segment.Name))
                {
                    label = "[Floor Content] Unnamed Section";
                }
                else
                {
                    label = "[Floor Content] " + segment.Name;
                }

                int padding = UIUtils.ScaleForCurrentDPI(5);
                // Thumbnail box sits at the row's right edge and is twice as wide as the row is
                // tall. For example, a row at X 0, width 300, height 35 with padding 5 gives X 225
                // and width 70; the inflate then trims 3 scaled pixels off the top and bottom.
                Rectangle facadeRect = new Rectangle(bounds.X + bounds.Width - bounds.Height * 2 - padding, bounds.Y, bounds.Height * 2, bounds.Height);

                padding = UIUtils.ScaleForCurrentDPI(3);
                facadeRect.Inflate(0, -UIUtils.ScaleForCurrentDPI(3));

                if (segment.ParentDefinition.Albedo != null)
                {
                    float width = segment.ParentDefinition.Albedo.Width;
                    float height = segment.ParentDefinition.Albedo.Height;
                    // UVs are fractions of the texture and are turned into a pixel source
                    // rectangle. For example, uvY 0.25 on a 1024-high texture starts at row 256.
                    Rectangle source = new Rectangle((int)(segment.uvX * width), (int)(segment.uvY * height), (int)(segment.uvWidth * width), (int)(segment.uvHeight * height));

                    // The pushed sampler state is popped right after the thumbnail, so the label
                    // and later rows draw with the earlier state.
                    context.PushSamplerState(Renderer.NearestClamp);
                    context.DrawImage(segment.ParentDefinition.Albedo, facadeRect, source, Color.White);
                    context.DrawRectangle(facadeRect, Color.Transparent, foreground, 1, 0);
                    context.Pop();
                }
            }

            // Label text starts after the type's indent plus 3 scaled pixels.
            context.DrawString(label, bounds.X + UIUtils.ScaleForCurrentDPI(3) + imageSize, bounds.Y, bounds.Width, bounds.Height, altFont, foreground, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoClipping);
        }

        private void FacadeListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void FacadeListBox_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            FacadesDefinition definition = item as FacadesDefinition;

            int font = UIUtils.GetFontForCurrentDpi("SegoeWP", Theme.TextSizes.Small);
            stringBuilder.Clear();

            stringBuilder.AppendFormat("{0}", String.IsNullOrEmpty(definition.Name) ? "Unknown" : definition.Name);
            context.DrawString(stringBuilder, bounds.X, bounds.Y, bounds.Width, bounds.Height, font, foreground, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoClipping);
        }

        /// <summary>
        /// Facade and Section are stored even when there is no texture. The knobs are reloaded only
        /// when Albedo exists, and then section must be non-null because its UVs are read.
        /// </summary>
        public void SetTileDefinition(FacadesDefinition facade, FacadeVerticalSection section)
        {
            Facade = facade;
            Section = section;

            if (Facade == null || Facade.Albedo == null)
                return;

            var tex = Facade.Albedo;
            float width = Facade.Albedo.Width;
            float height = Facade.Albedo.Height;

            var source = new Rectangle((int)Math.Round(section.uvX * width), (int)(section.uvY * height), (int)(section.uvWidth * width), (int)(section.uvHeight * height));

            // Both knobs range over the texture's pixel rows: top gets the section's first row,
            // bottom the row just past its last. For example, uvY 0.25 and uvHeight 0.5 on a
            // 512-high texture give 128 and 384.
            topJogControl.MaxValue = Facade.Albedo.Height;
            topJogControl.MinValue = 0;
            topJogControl.Value = source.Y;

            bottomJogControl.MaxValue = Facade.Albedo.Height;
            bottomJogControl.MinValue = 0;
            bottomJogControl.Value = source.Y + source.Height;
        }

        private void CloseButton_ButtonClicked(object sender, EventArgs e)
        {
            // Closing only hides the panel; Facade and Section keep their values.
            Visibility = false;
        }

        private void SaveButtonClicked(object sender, EventArgs e)
        {
            ProceduralBuildingManager.SaveFacadeDefinitions();

            ModalAlert.Show("Facade files saved");
        }

        /// <summary>
        /// Moves the top edge while keeping the bottom fixed, because uvHeight shrinks by whatever
        /// uvY grows. For example, with uvY 0.25, uvHeight 0.5 on a 512-high texture and the knob
        /// at 192, uvY becomes 0.375, the delta is 0.125 and uvHeight becomes 0.375, so the bottom
        /// stays at 0.75.
        /// </summary>
        private void UpdateTop()
        {
            if (Facade == null || Section == null || Facade.Albedo == null)
                return;

            float value = topJogControl.Value;

            var tex = Facade.Albedo;
            float width = Facade.Albedo.Width;
            float height = Facade.Albedo.Height;

            float oldY = Section.uvY;

            Section.uvY = value / height;

            var yDelta = Section.uvY - oldY;

            Section.uvHeight = Section.uvHeight - yDelta;

            // Marks buildings invalid after each edit so the changed UVs take effect.
            InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
        }

        /// <summary>
        /// Moves only the bottom edge: uvHeight becomes the knob's fraction of the texture height
        /// minus uvY, and uvY stays put. For example, knob 448 on a 512-high texture with uvY 0.25
        /// gives 0.875 - 0.25 = 0.625.
        /// </summary>
        private void UpdateBottom()
        {
            if (Facade == null || Section == null || Facade.Albedo == null)
                return;

            float value = bottomJogControl.Value;

            var tex = Facade.Albedo;
            float width = Facade.Albedo.Width;
            float height = Facade.Albedo.Height;

            float ratio = value / height;

            Section.uvHeight = ratio - Section.uvY;

            InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
        }

        private void TilesListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var tex = Facade.Albedo;
            float width = Facade.Albedo.Width;
            float height = Facade.Albedo.Width;

            var source = new Rectangle((int)Math.Round(Section.uvX * width), (int)(Section.uvY * height), (int)(Section.uvWidth * width), (int)(Section.uvHeight * height));

            topJogControl.MaxValue = Facade.Albedo.Width;
            topJogControl.MinValue = 0;
            topJogControl.Value = source.Y;

            bottomJogControl.MaxValue = Facade.Albedo.Height;
            bottomJogControl.MinValue = 0;
            bottomJogControl.Value = source.Y + source.Height;
        }

        public override void Render(RenderingContext context)
        {
            context.DrawRectangle(TransformedBounds, Color.Black, Color.Transparent, 1, 0);

            if (Facade != null && Facade.Albedo != null)
            {
                float width = Facade.Albedo.Width;
                float height = Facade.Albedo.Height;
                float ratio = width / height;

                float containerRatio = fullViewGrid.TransformedBounds.Width / (float)fullViewGrid.TransformedBounds.Height;

                Rectangle destination = new Rectangle();
                // When the area is wider than the texture, the image fills the height and is
                // centered horizontally, shrinking to the width if rounding overshoots. For
                // example, a 2:1 texture in a 600x200 area becomes 400x200 at X offset 100.
                if (containerRatio > ratio)
                {
                    int height2 = fullViewGrid.TransformedBounds.Height;
                    int width2 = (int)Math.Round(height2 * (double)ratio);
                    if (width2 > fullViewGrid.TransformedBounds.Width)
                    {
                        width2 = fullViewGrid.TransformedBounds.Width;
                        height2 = (int)Math.Round(width2 / ratio);
                    }

                    destination = new Rectangle(fullViewGrid.TransformedBounds.X + (fullViewGrid.TransformedBounds.Width - width2) / 2, fullViewGrid.TransformedBounds.Y, width2, height2);
                }
                else
                {
                    // Otherwise the image fills the width and is centered vertically. For example,
                    // a 2:1 texture in a 300x300 area becomes 300x150 at Y offset 75.
                    int width2 = fullViewGrid.TransformedBounds.Width;
                    int height2 = (int)Math.Round(width2 / ratio);
                    destination = new Rectangle(fullViewGrid.TransformedBounds.X + (fullViewGrid.TransformedBounds.Width - width2) / 2, fullViewGrid.TransformedBounds.Y + (fullViewGrid.TransformedBounds.Height - height2) / 2, width2, height2);
                }

                Rectangle source = new Rectangle((int)(Section.uvX * width), (int)(Section.uvY * height), (int)(Section.uvWidth * width), (int)(Section.uvHeight * height));

                // One factor serves both axes because destination keeps the texture's aspect
                // ratio. It maps section pixels to screen pixels for the red outline; for example,
                // a 1024-wide texture shown 400 wide scales by 0.390625.
                float resizeRatio = destination.Width / width;

                var mask = new Rectangle(destination.X + (int)(source.X * resizeRatio), destination.Y + (int)(source.Y * resizeRatio), (int)(source.Width * resizeRatio), (int)(source.Height * resizeRatio));

                context.PushSamplerState(Renderer.NearestClamp);
                // The zoomed view stretches the section over the whole grid without keeping its
                // aspect ratio.
                context.DrawImage(Facade.Albedo, zoomedViewGrid.TransformedBounds, source, Color.White);
                context.DrawImage(Facade.Albedo, destination, new Rectangle(0, 0, (int)width, (int)height), Color.White);
                context.Pop();

                context.DrawRectangle(mask.X, mask.Y, mask.Width, mask.Height, Color.Transparent, Color.Red, UIUtils.ScaleForCurrentDPI(2), 0, 0, 0, 0);
            }

            // Base rendering runs last, so the grid's own children draw after the texture images.
            base.Render(context);
        }
    }
}
