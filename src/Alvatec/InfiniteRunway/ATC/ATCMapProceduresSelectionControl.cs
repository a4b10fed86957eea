/*
 * Shows an airport's procedures as a toggle list over a map and keeps the parent map's
 * SelectedProcedures collection in step with those toggles. The constructor loads the layout and
 * adds itself to the current page's UI manager. It then loads procedure data, builds one
 * ProcedureModel per procedure, marks the ones the map already shows, and rebuilds the map's
 * selection. Press, move and release handlers measure vertical drag, so only a short touch toggles
 * a row. Each toggle removes all of the airport's procedures from the map and re-adds the selected
 * ones, or all of them when none is selected. Close removes the control from the UI manager and
 * disposes it, and Dispose unhooks the pause handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Alvatec.Framework.AviationData;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.ATC
{
    public class ATCMapProceduresSelectionControl : Grid
    {
        /// <summary>
        /// Pairs a procedure with the on or off state of its row toggle.
        /// </summary>
        private class ProcedureModel
        {
            public Procedure Procedure { get; set; }
            public bool Selected { get; set; }

            /// <summary>
            /// Row text and glyphs come from Listbox_RenderingItem, not from this method.
            /// </summary>
            public override string ToString()
            {
                return string.Empty;
            }
        }

        private AirportDefinition airport;
        private MapControl parentMapControl;
        private ListBox listbox;
        private Slider opacitySlider;
        /// <summary>
        /// Stays null when airport.Procedures is null after loading; Close, the clear-all handler
        /// and the release handler skip their work in that case.
        /// </summary>
        private ProcedureModel[] allProcedures;
        private int imageGlyphFont;
        /// <summary>
        /// Signed sum of vertical finger movement since the last press, positive when the finger
        /// moves up because each step adds the previous Y minus the new Y.
        /// </summary>
        private float totalDistanceMoved;
        private Vector2 lastMovedPosition;

        public ATCMapProceduresSelectionControl(AirportDefinition airport, MapControl parentMapControl)
        {
            // Dpi scaling applies only while the layout file is loaded, then Resolution scaling is
            // restored for everything else.
            UIUtils.ScalingType = ScalingType.Dpi;
            Canvas c = XamlLoader.Load("UI/Pages/ATCMapProceduresSelectionControl.xaml");
            UIUtils.ScalingType = ScalingType.Resolution;
            this.AddChild(0, 0, c.Children.First());

            // The same UI manager is used by Close to remove this control.
            WindowContainer.Instance.CurrentPage.UIManager.AddChild(this);

            this.airport = airport;
            this.parentMapControl = parentMapControl;

            this.parentMapControl.ShowProcedures = true;
            // Always show departure and arrival procedures. Do not show approaches by default.
            this.parentMapControl.ProcedureFilter = new ProcedureType[]
            {
                ProcedureType.STAR,
                ProcedureType.Track,
                ProcedureType.SID,
            };

            this.listbox = c.FindControl("proceduresListbox") as ListBox;

            InfiniteRunwayCore.Instance.AviationDataManager.LoadProcedureData(airport);

            if (airport.Procedures != null)
            {
                this.allProcedures = airport.Procedures.Select(x => new ProcedureModel()
                {
                    Procedure = x,
                    Selected = false
                }).ToArray();

                // Counts procedures already on the map; if it stays 0, the rebuild below adds
                // every procedure, so an empty selection means show all.
                int selectedCount = 0;

                // Determine which procedures from the menu model have already been selected by the user.
                foreach (var item in this.allProcedures)
                {
                    if (parentMapControl.SelectedProcedures.Contains(item.Procedure))
                    {
                        selectedCount++;
                        item.Selected = true;
                    }
                }

                // Reset model by clearing all then re-adding to force a model update event.
                foreach (var item in this.allProcedures)
                {
                    // Only this airport's procedures are removed; other entries in the collection
                    // are left alone.
                    parentMapControl.SelectedProcedures.Remove(item.Procedure);
                }

                // If there are is nothing selected then we need to add everything.
                foreach (var item in this.allProcedures)
                {
                    // Example: with 5 procedures and 2 marked, only those 2 are re-added; with
                    // none marked, all 5 are added while every model stays unselected.
                    if (item.Selected || selectedCount == 0)
                    {
                        parentMapControl.SelectedProcedures.Add(item.Procedure);
                    }
                }

                listbox.ItemsSource = this.allProcedures;
            }

            listbox.RenderingItem += Listbox_RenderingItem;
            listbox.FingerMoved += Listbox_FingerMoved;
            listbox.FingerReleased += Listbox_FingerReleased;
            listbox.FingerPressed += Listbox_FingerPressed;

            Button clearAllButton = c.FindControl("clearAllButton") as Button;
            clearAllButton.ButtonClicked += ClearAllButton_ButtonClicked;

            this.opacitySlider = c.FindControl("opacitySlider") as Slider;
            this.opacitySlider.SliderPositionChanged += OpacitySlider_SliderPositionChanged;

            InfiniteRunwayCore.Instance.AviationDataManager.LoadProcedureData(this.airport);

            // Font for the toggle glyphs drawn in Listbox_RenderingItem.
            this.imageGlyphFont = UIUtils.GetFontForCurrentDpi("RenleLix", Theme.TextSizes.Large);

            // Starts at the map's current opacity; OpacitySlider_SliderPositionChanged writes
            // changes back.
            this.opacitySlider.Value = parentMapControl.ProceduresOpacity;

            Button closeButton = c.FindControl("closeButton") as Button;
            closeButton.ShowOutline = false;
            closeButton.ImageGlyphFontSize = 20;
            closeButton.ImageGlyph = "\uE82E";
            closeButton.Text = string.Empty;
            closeButton.ButtonClicked += CloseButton_ButtonClicked;

            // Pausing the core closes the panel; Dispose unsubscribes this handler.
            InfiniteRunwayCore.Instance.Paused += Instance_Paused;
        }

        public override void Dispose()
        {
            InfiniteRunwayCore.Instance.Paused -= Instance_Paused;
            base.Dispose();
        }

        private void Instance_Paused(object sender, EventArgs e)
        {
            this.Close();
        }

        private void CloseButton_ButtonClicked(object sender, EventArgs e)
        {
            this.Close();
        }

        public void Close()
        {
            if (this.allProcedures != null)
            {
                // When no toggle is on, the map was showing every procedure as the show-all
                // default, so the loop removes them all on close; if any toggle is on, the map
                // keeps that selection.
                bool anySelected = this.allProcedures.Where(x => x.Selected).Any();

                if (!anySelected)
                {
                    foreach (var item in this.allProcedures)
                    {
                        if (!item.Selected)
                        {
                            parentMapControl.SelectedProcedures.Remove(item.Procedure);
                        }
                    }
                }
            }

            // Removal comes before Dispose, which also detaches the Paused handler.
            WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(this);
            this.Dispose();
        }

        private void OpacitySlider_SliderPositionChanged(object sender, SliderPositionChangedEventArgs e)
        {
            this.parentMapControl.ProceduresOpacity = opacitySlider.Value;
        }

        private void ClearAllButton_ButtonClicked(object sender, EventArgs e)
        {
            if (this.allProcedures == null)
            {
                return;
            }

            // Puts every procedure of the airport on the map, then turns all toggles off, matching
            // the rule that no selection means show all.
            foreach (var item in this.allProcedures)
            {
                if (!parentMapControl.SelectedProcedures.Contains(item.Procedure))
                {
                    parentMapControl.SelectedProcedures.Add(item.Procedure);
                }
            }

            foreach (var item in this.allProcedures)
            {
                item.Selected = false;
            }
        }

        private void Listbox_FingerPressed(object sender, TouchActionEventArgs e)
        {
            // Each press restarts the drag measurement used by the release handler.
            this.totalDistanceMoved = 0f;
            this.lastMovedPosition = e.Position;
        }

        private void Listbox_FingerMoved(object sender, TouchActionEventArgs e)
        {
            this.totalDistanceMoved += this.lastMovedPosition.Y - e.Position.Y;
            this.lastMovedPosition = e.Position;
        }

        private void Listbox_FingerReleased(object sender, TouchActionEventArgs e)
        {
            if (this.allProcedures == null)
            {
                return;
            }

            // A drag shorter than 20 DPI-scaled units counts as a tap; a longer one is treated as
            // scrolling and changes nothing.
            if (Math.Abs(this.totalDistanceMoved) < UIUtils.ScaleForCurrentDPI(20))
            {
                // With no selected item nothing is toggled, but the map selection is still rebuilt
                // below.
                if (listbox.SelectedItem != null)
                {
                    var selectedProcedure = listbox.SelectedItem as ProcedureModel;
                    selectedProcedure.Selected = !selectedProcedure.Selected;
                }

                // Example: turning off the last active toggle gives 0 here, so the loop below
                // re-adds every procedure.
                int selectedCount = this.allProcedures.Where(x => x.Selected).Count();

                // Reset model by clearing all then re-adding to force a model update event.
                foreach (var item in this.allProcedures)
                {
                    parentMapControl.SelectedProcedures.Remove(item.Procedure);
                }

                // If there are is nothing selected then we need to add everything.
                foreach (var item in this.allProcedures)
                {
                    if (item.Selected || selectedCount == 0)
                    {
                        parentMapControl.SelectedProcedures.Add(item.Procedure);
                    }
                }
            }
        }

        private void Listbox_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            var p = item as ProcedureModel;

            var sb = new StringBuilder();

            // Transitions starting with "RW" add the rest of their identifier, so "RW27L" becomes
            // "27L" followed by a comma.
            int rwyCount = 0;
            foreach (var transition in p.Procedure.Transitions)
            {
                if (transition.TransitionIdentifier.StartsWith("RW"))
                {
                    sb.Append(transition.TransitionIdentifier.Substring(2));
                    sb.Append(",");
                    rwyCount++;
                }
            }
            // No runway transitions gives "All Rwys"; more than 3 replaces the list with a count
            // such as "4 Rwys"; 1 to 3 keeps the list and drops the trailing comma.
            if (rwyCount == 0)
            {
                sb.Append("All Rwys");
            }
            else if (rwyCount > 3)
            {
                sb.Clear();
                sb.AppendDecimal(rwyCount);
                sb.Append(" Rwys");
            }
            else
            {
                sb.Remove(sb.Length - 1, 1);
            }

            string mainText = $"{p.Procedure.ProcedureType} - {p.Procedure.Identifier}";

            // The index wraps over the palette; with 8 colors, index 10 would use color 2.
            Color procedureColor = UIUtils.ProcedureColors[p.Procedure.Index % UIUtils.ProcedureColors.Length];

            context.DrawString(mainText, ref bounds, list.Font, procedureColor, VerticalAlignment.Top, HorizontalAlignment.Left);
            // Runway text is confined to a width reduced by the row height.
            context.DrawString(sb, bounds.X, bounds.Y, bounds.Width - bounds.Height, bounds.Height, list.Font, foreground);

            // The toggle glyph is drawn orange when on and white when off, in a width reduced by a
            // tenth of the row height.
            if ((item as ProcedureModel).Selected)
            {
                context.DrawString(Alvatec.Framework.Images.Android.ToggleOn, bounds.X, bounds.Y, bounds.Width - bounds.Height / 10, bounds.Height, this.imageGlyphFont, Color.Orange);
            }
            else
            {
                context.DrawString(Alvatec.Framework.Images.Android.ToggleOff, bounds.X, bounds.Y, bounds.Width - bounds.Height / 10, bounds.Height, this.imageGlyphFont, Color.White);
            }
        }


        public override void Update(float p)
        {
            // Always take up the entire dialog.
            UpdateLayout();
            base.Update(p);
        }
    }
}
