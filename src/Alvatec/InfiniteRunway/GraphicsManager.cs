/*
 * Plots named series of doubles as line graphs on screen. Callers push values by name into a
 * static registry, and the registry lazily creates a graph with a computed screen rectangle the
 * first time a name appears. Each frame, Render draws every registered graph. A graph scales its
 * samples between their current minimum and maximum to fit its rectangle. Pushed values are
 * appended and kept until Clear is called or Render runs while disabled, which empties the
 * registry.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{

    // Represents Graph of specific point on map
    public class GraphicItem
    {
        protected RenderingContext context;
        private string name;
        private Color color;
        private object propertyDescriptorOwner;
        private List<double> data;
        private int font;

        /// <summary>
        /// Recomputed from all data on every Render call, so the vertical scale follows the values
        /// currently in the list.
        /// </summary>
        private double Min;
        private double Max;

        public string Name { set { name = value; } }

        public Color Color { set { color = value; } }

        public object PropertyDescriptorOwner { set { propertyDescriptorOwner = value; } }
        public Rectangle Bounds { get; set; }

        public List<double> Data { set { data = value; } }

        /// <summary>
        /// Each new graph registers the same font name and size with FontManager and keeps the
        /// returned handle for drawing its title.
        /// </summary>
        public GraphicItem()
        {
            context = RenderingContext.Current;
            data = new List<double>();
            font = FontManager.RegisterFont("Arial Italic", 12);
        }

        /// <summary>
        /// With no data, Min stays double.MaxValue and Max stays double.MinValue. Max - Min then
        /// overflows to negative infinity, which is not zero, so Render draws the name while its
        /// loop draws no segments.
        /// </summary>
        void CalculateMinMax()
        {
            Min = double.MaxValue;
            Max = double.MinValue;
            foreach (double datum in data)
            {
                if (datum < Min)
                {
                    Min = datum;
                }
                if (datum > Max)
                {
                    Max = datum;
                }
            }
        }

        public void AddValue(double value)
        {
            data.Add(value);
        }

        public void Render()
        {
            //
            // Render the frame.
            //
            RenderingContext.Current.PrimitiveBatch.DrawQuad(new Vector4(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height), 1, 1, new Vector3(0, 1, 1), 0.5f);
            //
            // Then the contents.
            //
            CalculateMinMax();
            // When every sample is equal, the range is zero. Only the frame is drawn, which avoids
            // dividing by zero when scaling y.
            if ((float)(Max - Min) != 0.0)
            {
                RenderingContext.Current.PrimitiveBatch.Begin();
                FontManager.DrawText(font, name, new Vector3(Bounds.X, Bounds.Y + Bounds.Height, 0), color);
                int i = 0;
                // Horizontal step per sample, keeping 10 pixels spare. Example: a width of 300 and
                // 29 samples give sx = 10, so sample i sits at x = 10i + 5.
                float sx = (float)(Bounds.Width - 10) / data.Count;
                float ox = (Bounds.X);
                float oy = (Bounds.Y + Bounds.Height - 10);
                float px = 0;
                float py = 0;
                for (; i < data.Count; i++)
                {
                    float x = (i * sx) + sx / 2;
                    // Scales the sample into 0..Height-30, and the draw call subtracts it from oy
                    // so that larger values appear higher. Example: with Height 200, the maximum
                    // maps to y = 170 and is drawn at Bounds.Y + 190 - 170 = Bounds.Y + 20.
                    float y = ((float)(data[i] - Min) / (float)(Max - Min)) * (Bounds.Height - 30);
                    // The first sample has no predecessor, so its segment starts and ends at the
                    // same point.
                    if (i == 0)
                    {
                        px = x;
                        py = y;
                    }
                    // Each segment from the previous point to the current one is drawn as a quad
                    // one pixel tall.
                    RenderingContext.Current.PrimitiveBatch.DrawQuad(new Vector3(ox + px, oy - py, 0), color, new Vector3(ox + x, oy - y, 0), color, new Vector3(ox + x, oy - y - 1, 0), color, new Vector3(ox + px, oy - py - 1, 0), color);
                    px = x;
                    py = y;
                }
                RenderingContext.Current.PrimitiveBatch.End();
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the context, the empty data list and
        /// the font handle already exist before name, colour and bounds are set.
        /// </summary>
        public GraphicItem(string name, Rectangle bounds, Color col) : this()
        {
            this.name = name;
            this.color = col;
            this.Bounds = bounds;
        }
    }

    // This class handles the generation of all graphs
    public class GraphicsManager
    {
        protected static int CurrentX;
        protected static int CurrentY;

        protected static int margin = 20;

        private static bool enabled;
        /// <summary>
        /// The registry is static and keyed by series name, so every caller pushing the same name
        /// feeds the same graph.
        /// </summary>
        private static Dictionary<string, GraphicItem> graphs = new Dictionary<string, GraphicItem>();
        public static bool Enabled { set { enabled = value; } }

        // Draws all graphs
        public static void Render()
        {
            // Disabling does not only hide the graphs: the next Render discards them with all
            // their data, so re-enabling starts from empty graphs.
            if (!enabled)
            {
                graphs.Clear();
                return;
            }

            foreach (GraphicItem item in graphs.Values)
                item.Render();
        }

        // Adds a value to the named graph
        public static void PushData(string name, double value, Color color)
        {
            if (!enabled) return;

            if (graphs.ContainsKey(name) == false)
            {
                // Graphs from this overload are a third of the viewport in each dimension and are
                // stacked in one column at x = 0. The n-th graph, counted across both overloads,
                // sits at y = n × h, so a third graph starts at 2h.
                int w = RenderingContext.Current.Device.Viewport.Width / 3;
                int h = RenderingContext.Current.Device.Viewport.Height / 3;

                Rectangle bounds = new Rectangle(0, (graphs.Count) * h, w, h);

                GraphicItem item = new GraphicItem(name, bounds, color);
                graphs.Add(name, item);
            }

            graphs[name].AddValue(value);
        }

        // Adds a value to the named graph
        public static void PushData(string name, double value)
        {
            if (!enabled) return;

            if (graphs.ContainsKey(name) == false)
            {
                int w = RenderingContext.Current.Device.Viewport.Width / 4;
                int h = RenderingContext.Current.Device.Viewport.Height / 4;

                // Graphs from this overload are a quarter of the viewport and fill a 4×4 grid row
                // by row. Example: when five graphs already exist, the new one goes to column 1,
                // row 1. Because the index is the total count, mixing both overloads shifts
                // positions.
                Rectangle bounds = new Rectangle(graphs.Count % 4 * w, graphs.Count / 4 * h, w, h);

                GraphicItem item = new GraphicItem(name, bounds, Color.White);
                graphs.Add(name, item);
            }

            graphs[name].AddValue(value);

        }

        public static void Clear()
        {
            if (graphs != null) graphs.Clear();
        }
    }
}
