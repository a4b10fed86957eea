using System;
using System.Collections.Generic;
using System.Reflection;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Instruments")]
    public class InstrumentTests
    {
        // The game's graphics device, made here, and a rendering context drawing on it.
        static RenderingContext CreateRenderingContext(Game game, out GraphicsDevice device)
        {
            ((IGraphicsDeviceManager)new GraphicsDeviceManager(game)).CreateDevice();
            device = game.GraphicsDevice;
            return (RenderingContext)Activator.CreateInstance(typeof(RenderingContext), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { null, device, null }, null);
        }

        // Needs a display: the tests run under xvfb-run (Mesa's software OpenGL).
        [Fact]
        public void InstrumentCreatedByModelNameDrawsIntoItsSlot()
        {
            using var game = new Game();
            var rc = CreateRenderingContext(game, out GraphicsDevice device);

            InstrumentManager.Initialize(device, 512, 512);
            // An instrument that fails while drawing is skipped without keeping the others from drawing
            // (nor its slot's clip from clipping theirs).
            InstrumentManager.Register("test_failing", (h, n, i) => { }, h => { }, (h, t, r, w, hh) => { r.DrawRectangle(new Rectangle(0, 0, w, hh), Color.Red, Color.Red, 1); throw new InvalidOperationException(); }, null, width: 32, height: 32);
            InstrumentManager.Create("test_failing", "test/systems/test_failing/0", new string[0]);
            // The battery (24 V) powers the transponder, which is on above 23 V.
            InstrumentManager.Create("battery", "test/systems/battery/0", new string[0]);
            string name = "test/systems/boeing_transponder_display/0";
            Assert.NotEqual(InstrumentHandle.Invalid, InstrumentManager.Create("boeing_transponder_display", name, new[] { "test/systems/battery/0" }));
            // The com radio has no power input, so it stays off and dark.
            string com = "test/systems/trig_ty91/0";
            InstrumentManager.Create("trig_ty91", com, new string[0]);
            string standby = "test/systems/boeing_engine_standby_indicator/0";
            InstrumentManager.Create("boeing_engine_standby_indicator", standby, new[] { "test/systems/battery/0" });
            // A model that nothing registered gets no slot: the invalid handle, not another instrument's, and
            // destroying it (as an aircraft does with all of its instruments) leaves the others be.
            InstrumentHandle unknown = InstrumentManager.Create("test_unknown", "test/systems/test_unknown/0", new string[0]);
            Assert.Equal(InstrumentHandle.Invalid, unknown);
            InstrumentManager.Destroy(unknown);
            InstrumentManager.Update(new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1)), rc);

            // An instrument drawn on black, the size of its slot.
            Color[] Drawn(string instrument, out int width, out int height)
            {
                InstrumentManager.GetInstrumentSize(instrument, out width, out height);
                var target = new RenderTarget2D(device, width, height);
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                InstrumentManager.DrawInstrument(instrument, rc, new Rectangle(0, 0, width, height));
                device.SetRenderTarget(null);
                var drawn = new Color[width * height];
                target.GetData(drawn);
                return drawn;
            }
            var pixels = Drawn(name, out int width, out int height);

            // Its face is (41, 28, 37), kept at 5-6-5 bits: (41, 28, 33); the code 1200 is (255, 239, 200).
            Color corner = pixels[(height - 2) * width + width - 2];
            Assert.InRange(corner.R, 37, 45);
            Assert.InRange(corner.G, 24, 32);
            Assert.InRange(corner.B, 29, 41);
            int text = 0;
            foreach (Color c in pixels)
            {
                if (c.R > 200 && c.G > 180 && c.B > 140)
                {
                    text++;
                }
            }
            Assert.True(text > 50, "text pixels: " + text);

            Assert.All(Drawn(com, out _, out _), c => Assert.Equal(Color.Black, c));

            // The engine standby indicator writes its two lower limits (850 and 946) in its left column one
            // above the other: two runs of rows with red in them below its upper limit (110).
            var limits = Drawn(standby, out width, out height);
            int runs = 0;
            bool red = false;
            for (int y = 110; y < height; y++)
            {
                bool wasRed = red;
                red = Array.Exists(limits[(y * width)..(y * width + 60)], c => c.R > 128 && c.G < 100);
                runs += red && !wasRed ? 1 : 0;
            }
            Assert.Equal(2, runs);
        }

        // A text drawn turned (the map's aircraft glyph, turned to its track) is clipped to its box as turned.
        [Fact]
        public void TextDrawnTurnedShows()
        {
            using var game = new Game();
            var rc = CreateRenderingContext(game, out GraphicsDevice device);
            var target = new RenderTarget2D(device, 64, 64);
            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            rc.Begin();
            rc.PushTranslation(32, 32);
            rc.PushRotation(2f + MathHelper.TwoPi);
            var box = new Rectangle(-12, -12, 24, 24);
            rc.DrawString("W", ref box, rc.GetFont("DejaVuSans", 20), Color.White, VerticalAlignment.Middle, HorizontalAlignment.Middle);
            rc.Pop();
            rc.Pop();
            rc.End();
            device.SetRenderTarget(null);
            var pixels = new Color[64 * 64];
            target.GetData(pixels);
            Assert.True(Array.FindAll(pixels, c => c.R > 128).Length > 20);
        }

        // Debug text is queued in the colour it is given.
        [Fact]
        public void DebugTextIsQueuedInItsColour()
        {
            using var game = new Game();
            ((IGraphicsDeviceManager)new GraphicsDeviceManager(game)).CreateDevice();
            using var debug = new DebugRenderer(game, SamplerState.LinearClamp);
            debug.Initialize();
            debug.SetTransform(MatrixD.Identity);
            debug.SetViewTransform(MatrixD.Identity, MatrixD.Identity);
            debug.DrawText(0, 0, 0, new System.Text.StringBuilder("ALT"), Color.Orange);
            GeometryContext.Vertex[] vertices = null;
            var geometry = (GeometryContext)typeof(DebugRenderer).GetField("geometryContext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(debug);
            geometry.Flush((c, cc, v, vc, i, ic) => vertices = v[..vc]);
            Assert.NotEmpty(vertices);
            Assert.All(vertices, v => Assert.Equal(Color.Orange, v.Color));
        }

        // The HUD's airspeed scale (200 x 50, 0 to 60 kt in steps of 10) draws its minor ticks within its height, right
        // of its marks, and writes its edge labels at its own edges, with nothing far below it (its ticks once ran down
        // to twice its height, and its bottom label stood as far down as the scale is wide).
        [Fact]
        public void TheHudScaleDrawsItsTicksAndLabelsWithinItself()
        {
            using var game = new Game();
            var rc = CreateRenderingContext(game, out GraphicsDevice device);
            var scale = new ValueScaleControl { Bounds = new Rectangle(0, 0, 200, 50), Min = 0, Max = 60, Interval = 10, VisibleExtends = 301, SmallTicks = 2, Value = 0 };
            scale.Update(0);
            var target = new RenderTarget2D(device, 256, 256);
            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            rc.Begin();
            scale.Render(rc);
            rc.End();
            device.SetRenderTarget(null);
            var pixels = new Color[256 * 256];
            target.GetData(pixels);
            // Its marks and labels show at the top; from 150 px down (the marks end near 110) nothing is drawn, nor
            // below its height right of its marks (which end at x 150), where the ticks are.
            Assert.True(Array.FindAll(pixels, c => c.R > 100).Length > 100);
            Assert.Empty(Array.FindAll(pixels[(150 * 256)..], c => c != Color.Black));
            for (int y = 52; y < 150; y++)
            {
                Assert.Empty(Array.FindAll(pixels[(y * 256 + 152)..(y * 256 + 256)], c => c != Color.Black));
            }
        }

        [Fact]
        public void PackedSlotsStayInsideTheTargetAndNeverOverlap()
        {
            // Slot sizes of the registered models, packed until the 1024 x 1024 target is full.
            int[,] sizes = { { 320, 72 }, { 304, 52 }, { 512, 64 }, { 256, 256 }, { 280, 224 }, { 320, 232 }, { 480, 272 }, { 160, 72 }, { 64, 64 }, { 96, 40 } };
            var packer = new RectanglePacker(1024, 1024);
            var slots = new List<Rectangle>();
            for (int i = 0; ; i++)
            {
                int w = sizes[i % 10, 0], h = sizes[i % 10, 1];
                Rectangle slot = Rectangle.Empty;
                if (!packer.TryPack(w, h, ref slot))
                {
                    Assert.Equal(Rectangle.Empty, slot);
                    break;
                }
                Assert.Equal(new Point(w, h), slot.Size);
                Assert.True(slot.X >= 0 && slot.Y >= 0 && slot.Right <= 1024 && slot.Bottom <= 1024);
                foreach (Rectangle other in slots)
                {
                    Assert.False(slot.Intersects(other), slot + " overlaps " + other);
                }
                slots.Add(slot);
            }
            // The ten sizes cover 424,128 pixels, so at least one round fits in 1,048,576.
            Assert.True(slots.Count >= 10);
        }

        // An airport added after the content load has no runways yet; the once-a-second glide-slope refresh for a
        // path to it passes over it.
        [Fact]
        public void GlideSlopeRefreshPassesOverAnAirportWhoseRunwaysAreNotBuilt()
        {
            ApplicationSettings.Instance ??= new ApplicationSettings();
            new Alvatec.InfiniteRunway.Core.InfiniteRunwayCore(null);
            var definition = new AirportDefinition { ICAO = "KTST" };
            var manager = new AirportManager();
            manager.Initialize();
            manager.AddAirport(definition);
            AirportManager.CurrentGlidePath = new GlidePathInfo { Runway = new Runway(new RunwayDefinition(), new Airport(definition)) };
            try
            {
                System.Threading.Thread.Sleep(1100);
                manager.Update(0.1f);
            }
            finally
            {
                AirportManager.CurrentGlidePath = null;
            }
        }
    }
}
