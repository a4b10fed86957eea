using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A jog control as the controller's camera button is written: made from its items' names,
    /// framed and coloured, with a minimap of markers and the item changed under its other name.
    /// </summary>
    public partial class JogControl
    {
        public JogControl(List<string> items) : this()
        {
            foreach (var item in items)
                Items.Add(new JogControlItem { Text = item });
        }

        public Minimap Minimap { get; } = new Minimap();

        public int CornerRadius { get; set; }
        public Color ButtonBorderColor { get; set; }
        public Color MapBorderColor { get; set; }
        public Color BorderColor { get; set; }
        public Color PaddingColor { get; set; }
        public int ButtonSize { get; set; }
        public int ButtonPadding { get; set; }

        public Rectangle Frame { get { return Bounds; } set { Bounds = value; } }

        public event EventHandler<JogControlItemChangedEventArgs> ItemChanged { add { SelectedItemChanged += value; } remove { SelectedItemChanged -= value; } }

        public JogControlItem GetItem(string name)
        {
            return Items.Find(i => i.Text == name);
        }

        /// <summary>
        /// The arrows follow the items at each draw.
        /// </summary>
        public void UpdateChevrons()
        {
        }
    }

    public partial class JogControlItem
    {
        public string Name => Text;

        public FlightIcon MarkerImage { get; set; }
    }

    /// <summary>
    /// The small map of a jog control and the markers on it.
    /// </summary>
    public class Minimap
    {
        public List<MapMarker> Markers { get; } = new List<MapMarker>();
    }

    public class MapMarker
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// An aircraft's map icon: its flight rule and size, drawn in its fill, outline and highlight.
    /// </summary>
    public class FlightIcon
    {
        public FlightIcon(WeatherFlightRule flightRule, int size, Color fill, Color outline, Color highlight)
        {
        }
    }
}
