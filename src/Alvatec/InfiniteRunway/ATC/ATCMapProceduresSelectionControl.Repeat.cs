/*
 * Shows a panel listing the airport's active procedures. A tap on a row toggles that procedure's
 * path overlay on the map, and a drag scrolls the list. The constructor builds the grid rows,
 * fills the list with a ProcedureModel for each active procedure, and wires up the touch, render,
 * slider and button events. The finger press, move and release handlers share totalDistanceMoved
 * to tell a tap from a scroll. A release toggles both the overlay and the model's Selected flag,
 * and the row renderer reads that flag to shade the row. The panel removes itself from the Manager
 * when closed or when the aircraft pauses.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Alvatec.InfiniteRunway.ATC
{
    public class ATCMapProceduresSelectionControl : Grid
    {
        AirportDefinition airport;
        MapControl parentMapControl;
        ListBox listbox;
        Slider opacitySlider;

        int imageGlyphFont; //font to use for symbols in the list
        float totalDistanceMoved;

        /// <summary>
        /// The same array is handed to the list box as its items, so a flag changed here shows
        /// after a Refresh.
        /// </summary>
        ProcedureModel[] allProcedures;

        /// <summary>
        /// Pairs a procedure with the on/off flag that the release handler flips and the row
        /// renderer reads.
        /// </summary>
        private class ProcedureModel
        {
            bool selected;

            public Framework.AviationData.Procedure Procedure { set; get; }
            public bool Selected
            {
                set { selected = value; }
                get { return selected; }
            }
        }

        public ATCMapProceduresSelectionControl(AirportDefinition airport, MapControl parentMapControl)
        {
            this.airport = airport;
            this.parentMapControl = parentMapControl;

            var closeIcon = TextureLibrary.LoadTexture("editor/icons/ui-close.png");
            imageGlyphFont = TextureLibrary.FindFontChars(closeIcon);
            AddRow(Settings.Instance.ScaledOne * 50);
            AddRow();

            var label = new Label("Procedures", Settings.Instance.SubtitleFontIndex);
            AddRow();
            AddRow(Settings.Instance.ScaledOne * 2, label);
            
            listbox = new ListBox();
            AddRow();
            AddRow();
            AddRow();
            AddRow();
            AddRow();
            AddRow();
            AddRow();
            AddRow();
            AddRow();
            AddRow(); //last row is instructions
            AddRow(Settings.Instance.ScaledOne * 50);
            // The list starts at row 1, column 1 and covers 13 of the 15 rows added so far, which
            // leaves row 0 and the 50-unit row 14 outside it.
            SetControl(1, 1, listbox, target_column_span: 5, target_row_span: 13);
            
            // Dispose removes this handler; until then the singleton's event keeps a reference to
            // this panel.
            AircraftClass.Instance.Paused += Instance_Paused;

            //Select the first 10 items initially
            allProcedures = airport.Procedures.Where((proc) => { return proc.Status == Framework.AviationData.ProcedureStatus.Active; })
                .Select(proc => new ProcedureModel() { Procedure = proc }).ToArray();
            // The length check ends the loop early when there are fewer than ten procedures, so an
            // empty list marks none; only the flag is set here.
            for (var i = 0; i < 10; i++)
            {
                if (allProcedures.Length > i)
                    allProcedures[i].Selected = true;
                else
                    break;
            }

            listbox.Items = allProcedures;
            // The list box's own selection is off, and ProcedureModel.Selected holds each row's
            // state instead.
            listbox.CanSelect = false;
            listbox.ShowBorder = false;
            listbox.RowHeight = Settings.Instance.ScaledOne * 30;
            listbox.FingerMoved += Listbox_FingerMoved;
            listbox.FingerPressed += Listbox_FingerPressed;
            listbox.FingerReleased += Listbox_FingerReleased;
            listbox.RenderingItem += Listbox_RenderingItem;
            
            var closeButton = AddButton(closeIcon, "", imageFontIndex: imageGlyphFont);
            closeButton.ButtonClicked += CloseButton_ButtonClicked;
            closeButton.ButtonImageFlipped = true;

            label = new Label("Select / deselect by tap, scroll by drag");
            label.Font = Settings.Instance.SmallFontIndex;
            label.Alignment = LabelAlignment.BottomLeft;
            label.Offset = new Vector2(Settings.Instance.ScaledOne * 16, 0);
            AddRow(Settings.Instance.ScaledOne * 30, label);

            label = new Label("Opacity");
            label.Foreground = Color.White;
            label.Font = Settings.Instance.SmallFontIndex;
            label.Alignment = LabelAlignment.BottomLeft;
            AddRow(Settings.Instance.ScaledOne * 30, label);
            
            // Starts at the stored opacity within the range 0 to 1, and each move writes straight
            // back to Settings.
            opacitySlider = AddSlider(Settings.Instance.OpacityPercentage, 0, 1, StartNote.High);
            opacitySlider.SliderPositionChanged += OpacitySlider_SliderPositionChanged;

            var button = AddButton(null, "Clear All");
            AddRow();
            // RowCount - 1 is the row just added, so Clear All sits in the last row, column 1.
            SetControl(this.RowCount - 1, 1, button);
            button.ButtonClicked += ClearAllButton_ButtonClicked;
        }

        public override void Dispose()
        {
            AircraftClass.Instance.Paused -= Instance_Paused;

            base.Dispose();
        }

        private void Instance_Paused(object sender, EventArgs e)
        {
            Close();
        }

        private void CloseButton_ButtonClicked(object sender, EventArgs e)
        {
            Close();
        }

        public void Close()
        {
            Manager.Instance.RemoveControl(this);
        }

        private void OpacitySlider_SliderPositionChanged(object sender, SliderPositionChangedEventArgs e)
        {
            Settings.Instance.OpacityPercentage = e.Value;
        }

        private void ClearAllButton_ButtonClicked(object sender, EventArgs e)
        {
            // Hides the drawn paths, then clears every flag so the rows lose their highlight on
            // Refresh.
            airport.HidePaths();
            foreach (var pm in allProcedures)
            {
                pm.Selected = false;
            }
            listbox.Refresh();
        }

        private void Listbox_FingerPressed(object sender, TouchActionEventArgs e)
        {
            if (listbox.PressedItem != null)
            {
                totalDistanceMoved = 0;
                // Stops the opacity slider from reacting while a finger is on a list item; the
                // release handler turns it back on.
                opacitySlider.EnableDrag = false;
            }
        }

        private void Listbox_FingerMoved(object sender, TouchActionEventArgs e)
        {
            if (listbox.Dragging)
            {
                // Only distance moved while the list is dragging counts toward telling a scroll
                // from a tap.
                totalDistanceMoved += (float)e.Distance;
            }
        }

        private void Listbox_FingerReleased(object sender, TouchActionEventArgs e)
        {
            if (listbox.PressedItem != null)
            {
                var procedure = listbox.PressedItem as ProcedureModel;
                // A press counts as a tap when it moved less than ten scaled units. With ScaledOne
                // 2 the limit is 20, so a 15-unit drift toggles the row and a 25-unit drag only
                // scrolls.
                var totalDistanceTolerance = Settings.Instance.ScaledOne * 10;
                if (totalDistanceMoved < totalDistanceTolerance)
                {
                    if (procedure.Selected)
                    {
                        procedure.Procedure.RemovePathOverlay();
                        procedure.Selected = false;
                    }
                    else
                    {
                        // Selecting draws the overlay of the procedure's first available path.
                        procedure.Procedure.AvailablePaths[0].CreatePathOverlay(false);
                        procedure.Selected = true;
                    }
                }

                listbox.Refresh();
                opacitySlider.EnableDrag = true;
            }

            // Reset on every release, whether or not an item was pressed, so the next press starts
            // from zero.
            totalDistanceMoved = 0;
        }

        private void Listbox_RenderingItem(ListBox list, RenderingContext context, object item, Microsoft.Xna.Framework.Rectangle bounds, Color foreground, int rowIndex)
        {
            var rect = bounds;
            // The fill reaches 10 scaled units left of the row and 40 past its right edge.
            rect.X -= 10 * Settings.Instance.ScaledOne;
            rect.Width += 50 * Settings.Instance.ScaledOne;

            var procedureItem = item as ProcedureModel;

            if (procedureItem.Selected)
            {
                // Selected rows get white at alpha 100 of 255 and unselected rows 50, so a
                // selection shows as a brighter band.
                context.FillRectangle(rect, Color.FromNonPremultiplied(255, 255, 255, 100));
            }
            else
            {
                context.FillRectangle(rect, Color.FromNonPremultiplied(255, 255, 255, 50));
            }

            var ileft = bounds.X;
            var itop = bounds.Y + (Settings.Instance.ScaledOne * 6);
            // With ScaledOne 1 the name starts 13 units in from the row's left edge and 6 below
            // its top.
            context.DrawText(Settings.Instance.SmallFontIndex, procedureItem.Procedure.Name, new Vector2(ileft + (5 * Settings.Instance.ScaledOne) + 8.0f, itop), Color.White);            
        }

        /// <summary>
        /// Nothing to do per frame; the panel reacts only to its events.
        /// </summary>
        public override void Update(float p)
        {
            
        }
    }
}
