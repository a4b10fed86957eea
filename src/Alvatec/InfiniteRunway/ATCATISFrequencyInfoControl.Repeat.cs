/*
 * Shows one frequency and its controller, with four direction checkboxes for giving that
 * controller a compass assignment. The constructor loads the XAML layout, attaches its last
 * top-level child to this grid, caches the checkboxes and the name label, and styles them. Update
 * copies the checkbox states into North, South, East and West on each call. HasSpecialAssignment
 * and HeadingString therefore reflect what the user ticked only as of the latest Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway
{
    class ATCATISFrequencyInfoControl : Grid
    {
        private CheckBox northCheckbox;
        private CheckBox eastCheckbox;
        private CheckBox southCheckbox;
        private CheckBox westCheckbox;
        private TextBlock nameTextBlock;

        public bool North { get; set; }
        public bool South { get; set; }
        public bool East { get; set; }
        public bool West { get; set; }

        /// <summary>
        /// True when at least one direction is ticked, using the values copied in the last Update.
        /// </summary>
        public bool HasSpecialAssignment => North || South || East || West;

        public string HeadingString
        {
            get
            {
                var sb = new StringBuilder();

                var strs = new List<string>();

                if (North)
                {
                    strs.Add("North");
                }

                if (East)
                {
                    strs.Add("East");
                }

                if (South)
                {
                    strs.Add("South");
                }

                if (West)
                {
                    strs.Add("West");
                }

                // Directions are always listed in the order North, East, South, West. For one, two
                // or four names each gap gets " and ", e.g. "North and South" or "North and East
                // and South and West". For three names, the first gap gets ", " and the last gets
                // " and ", e.g. "North, East and West". No ticks gives an empty string.
                for (int i = 0; i < strs.Count; i++)
                {
                    var str = strs[i];
                    sb.AppendFormat("{0}", str);

                    if (i != strs.Count - 1)
                    {
                        if (strs.Count == 3)
                        {
                            if (i < strs.Count - 2)
                            {
                                sb.Append(", ");
                            }
                            else
                            {
                                sb.Append(" and ");
                            }
                        }
                        else if (i != strs.Count - 1)
                        {
                            sb.Append(" and ");
                        }
                    }
                }

                return sb.ToString().Trim(',');
            }
        }

        public Frequency Frequency { get; }

        public ATCFrequencyInfo ATCFrequency { get; }

        public ATCATISFrequencyInfoControl(Frequency frequency, ATCFrequencyInfo atcFrequency)
        {
            Frequency = frequency;
            ATCFrequency = atcFrequency;

            // Load the UI
            UIUtils.ScalingType = ScalingType.Dpi;
            // ScalingType is set to Dpi only for this load and set to Resolution right after, so
            // the layout is sized by DPI while later code runs under resolution scaling.
            var canvas = XamlLoader.Load("UI/Pages/ATCATISFrequencyInfoControl.xaml");
            UIUtils.ScalingType = ScalingType.Resolution;

            // Add the UI to the control
            AddChild(0, 0, canvas.Children.Last());

            // Get references
            northCheckbox = canvas.FindControl("northCheckbox") as CheckBox;
            eastCheckbox = canvas.FindControl("eastCheckbox") as CheckBox;
            southCheckbox = canvas.FindControl("southCheckbox") as CheckBox;
            westCheckbox = canvas.FindControl("westCheckbox") as CheckBox;
            northCheckbox.ShowOutline = false;
            eastCheckbox.ShowOutline = false;
            southCheckbox.ShowOutline = false;
            westCheckbox.ShowOutline = false;

            nameTextBlock = canvas.FindControl("nameTextBlock") as TextBlock;
            // Two lines in upper case: the friendly name, then the short frequency with "MHz - "
            // and the controller's username.
            nameTextBlock.Text = string.Format("{0}\n{1}MHz - {2}", frequency.FriendlyName, frequency.ToShortString(), atcFrequency.Username).ToUpper();
            nameTextBlock.FontSize = Theme.TextSizes.Small;
            nameTextBlock.TextWrapping = TextWrapping.NoWrap;
            nameTextBlock.TextAlignment = HorizontalAlignment.Center;
            nameTextBlock.VerticalTextAlignment = VerticalAlignment.Center;
        }

        public override void Update(float p)
        {
            // The properties are plain copies with no link back to the UI, so values set on them
            // from code are replaced by the checkbox states here.
            North = northCheckbox.Checked;
            South = southCheckbox.Checked;
            East = eastCheckbox.Checked;
            West = westCheckbox.Checked;

            base.Update(p);
        }
    }
}
