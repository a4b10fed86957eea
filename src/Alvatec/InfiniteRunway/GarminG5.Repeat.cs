/*
 * Declares one static class holding a per-instance State struct kept in the static states array,
 * shared StateHandle fields and integer font ids, next to the Create, Destroy, Update and Render
 * entry points. Two reel helpers at the end each draw a column of 14 consecutive numbers around a
 * given value. The column is spaced by a fixed pixel step, slid by a fractional offset, and drawn
 * between a PushMasking and a PopMasking on the RenderingContext. The two helpers differ in where
 * the column starts vertically, in the step (20 against 25 pixels), and in taking the font as a
 * parameter versus always using fontDejaVuSansCondensedBold10.
 */
using Alvatec.Framework;
using Alvatec.Physics;
using Alvatec.Richardson;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text;
using Color = Microsoft.Xna.Framework.Color;

namespace Alvatec.InfiniteRunway
{
    public static class GarminG5
    {
        /// <summary>
        /// A value type kept in the states array, so the helpers take it by ref to change the
        /// stored element rather than a copy.
        /// </summary>
        struct State
        {
            public string Name;
            public bool IsOn;
            public bool IsBooted;
            public int Page;
            public double BootTime;
            public float BatteryTime;
            public float BatteryLevel;
            public float PreviousBatteryLevel;
            public double NextBatteryUpdateTime;
            public NavSource NavSource;
            public SpeedUnits SpeedUnits;
            internal StateHandle BatteryLevelState;
            internal StateHandle PageState;
            internal StateHandle IsBootedState;
            internal StateHandle IsOnState;
            StateHandle[] inputVoltageHandle;
            StateHandle[] inputAmpDrawHandle;
            float ampDraw;
            float voltage;
            float powerLostTime;
            public StateHandle[] InputVoltageHandle
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { }
            }
            public StateHandle[] InputAmpDrawHandle
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { }
            }
            public float AmpDraw
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { }
            }
            public float Voltage
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { }
            }
            public float PowerLostTime
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { }
            }
        }

        static StateHandle bankState;
        static StateHandle pitchState;
        static StateHandle airspeedState;
        static StateHandle courseState;
        static StateHandle groundspeedState;
        static StateHandle altitudeState;
        static StateHandle verticalSpeedState;
        static StateHandle turnRateState;
        static StateHandle headingState;
        static StateHandle latitudeState;
        static StateHandle longitudeState;
        static StateHandle mmoState;
        static StateHandle vmoState;
        static StateHandle vsState;
        static StateHandle vs0State;
        static StateHandle vnoState;
        static StateHandle vneState;
        static StateHandle bestglideState;
        static StateHandle vfeState;
        static StateHandle vxState;
        static StateHandle vyState;
        static StateHandle autopilotAltitudeTargetState;
        static StateHandle autopilotHeadingTargetState;
        static StateHandle autopilotHeadingOnState;
        static StateHandle autopilotAltitudeOnState;
        static StateHandle autopilotOnState;
        static StateHandle gpsDistanceToNextState;
        static StateHandle gpsDesiredTrackState;
        static StateHandle gpsCrossTrackDistanceState;
        static StateHandle gpsNameState;
        static StateHandle gpsBearingState;
        static StateHandle gpsLatitudeState;
        static StateHandle gpsLongitudeState;
        static StateHandle gpsAltitudeState;
        static StateHandle nav1NameState;
        static StateHandle nav1BearingState;
        static StateHandle nav1GlideslopeAngleState;
        static StateHandle nav1LocalizerAngleState;
        static StateHandle nav1CourseState;
        static StateHandle nav1LatitudeState;
        static StateHandle nav1LongitudeState;
        static StateHandle nav1AltitudeState;
        static StateHandle nav1DistanceState;

        /// <summary>
        /// One State per element, shared by every caller because the class is static.
        /// </summary>
        static State[] states;
        static Texture2D logo;
        static StringBuilder stringBuilder;

        /// <summary>
        /// Integer font ids of the kind RenderReelNumber passes straight to rc.Instance2D.Render.
        /// </summary>
        static int fontDejaVuSansCondensedBold6;
        static int fontDejaVuSansCondensedBold7;
        static int fontDejaVuSansCondensedBold8;
        static int fontDejaVuSansCondensedBold10;
        static int fontDejaVuSansCondensedBold12;
        static int fontDejaVuSansCondensedBold14;
        static int fontRenleLix28;
        static float[] degrees;
        static float speedTest;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static GarminG5()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawTurnRate(RenderingContext rc)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawSlipSkid(RenderingContext rc)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawVerticalSpeed(RenderingContext rc, float verticalSpeed)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderHeadingIndicator(RenderingContext rc, float heading)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawAttitudeIndicator(RenderingContext rc, float bank, float pitch)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void UpdateHSI(ref State state, float heading, float groundSpeed, GameTime gameTime, RenderingContext rc)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderBatteryLevel(ref State state, RenderingContext rc, GameTime gameTime)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderGlidePath(ref State state, RenderingContext rc)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void AttituReference(RenderingContext rc)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderAltimeter(RenderingContext rc, float altitudeMSL)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ConvertToCurrentSpeedUnits(ref float speed, SpeedUnits speedUnits)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderAirspeed(ref State state, RenderingContext rc, float airspeed)
        {
        }

        /// <summary>
        /// Entry n, for n from 0 to 13, shows unit + n - 6, so the values run from unit - 6 to unit
        /// + 7. Each entry sits (n + floating - 6) * 20 pixels above the middle of the bounds, so
        /// floating slides the whole column by a fraction of a step. For unit 120 and floating 0.5,
        /// 120 is drawn 10 pixels above the middle and 121 is drawn 30 pixels above it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font)
        {
            // The start y is the top of the bounds plus half the digit height, minus 4. With Y 100
            // and size.Y 16 this is 100 + 8 - 4 = 104.
            int numY = (int)numberBounds.Y + (int)(size.Y / 2) - 4;
            int numX = (int)numberBounds.X;
            int width = (int)(size.X);

            // The mask is one pixel wider than the digit width on each side and 5 pixels shorter
            // than the bounds. Entries that the offset moves outside this window are clipped at
            // its edges.
            rc.PushMasking(new Rectangle((int)numberBounds.X - 1, (int)numberBounds.Y, width + 2, (int)numberBounds.Height - 5));

            // Draw the tape
            for (int n = 0; n <= 13; n++)
            {
                // The offset n - 6 puts unit itself at n = 6, with six values below it and seven
                // above.
                double unitValue = unit + (n - 6);
                float posalt = ((float)(n + floating - 6)) * 20;
                // When reelStart is set, any value under 10, negatives included, becomes an empty
                // string and its slot is left blank. Otherwise the double's own ToString text is
                // drawn.
                string unitTxt = (unitValue < 10 && reelStart) ? "" : unitValue.ToString();
                // The 2 is subtracted before the integer halving, so three-character text moves 1
                // pixel left. With width 20, x is numX + 10, or numX + 9 for three characters. y
                // subtracts the step offset, so larger values land higher on screen.
                rc.Instance2D.Render(rc, font, unitTxt, new Vector2(numX + (width - (unitTxt.Length == 3 ? 2 : 0)) / 2, numY + (numberBounds.Height / 2) - posalt),
                    Color.White);
            }

            // Pops the mask pushed above, after all 14 entries have been drawn inside it.
            rc.PopMasking();
        }

        /// <summary>
        /// Draws the same column of 14 entries as RenderReelNumber, with a 25-pixel step, a lower
        /// start and a fixed fontDejaVuSansCondensedBold10 font.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {
            // Because 1.75 is a double, 1 / 1.75 is about 0.571 rather than integer zero, so the
            // term equals size.Y * 1.75, truncated. With size.Y 10 it is 17, giving numY = Y + 13,
            // against Y + 1 for RenderReelNumber.
            int numY = (int)numberBounds.Y + (int)(size.Y / (1 / 1.75)) - 4;
            int numX = (int)numberBounds.X;
            int width = (int)(size.X);

            rc.PushMasking(new Rectangle((int)numberBounds.X - 1, (int)numberBounds.Y, width + 2, (int)numberBounds.Height - 5));

            // Draw the tape
            for (int n = 0; n <= 13; n++)
            {
                double unitValue = unit + (n - 6);
                // The step here is 25 pixels. With floating 0.2, unit sits about 5 pixels above
                // the middle and unit + 1 about 30 pixels above it.
                float posalt = ((float)(n + floating - 6)) * 25;
                string unitTxt = (unitValue < 10 && reelStart) ? "" : unitValue.ToString();
                // The horizontal placement matches RenderReelNumber; only the font is fixed in
                // this method.
                rc.Instance2D.Render(rc, fontDejaVuSansCondensedBold10, unitTxt, new Vector2(numX + (width - (unitTxt.Length == 3 ? 2 : 0)) / 2, numY + (numberBounds.Height / 2) - posalt),
                    Color.White);
            }

            // Pops the mask pushed before the loop.
            rc.PopMasking();
        }
    }
}
