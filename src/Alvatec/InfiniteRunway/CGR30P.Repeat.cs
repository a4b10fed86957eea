/*
 * Holds the shared and per-instance data for an instrument drawn through a RenderingContext.
 * Fields declared directly on the static class exist once and are shared by every instance of the
 * instrument: the time, N1, throttle and fuel StateHandles, the logo texture, the StringBuilder,
 * the font ids and the five gauge descriptors. Data that differs per instance lives in one State
 * element of the states array. Create receives an InstrumentHandle, a name and input names, and
 * Update receives the frame's GameTime, a RenderingContext and a pixel width and height. The
 * private draw helpers take either a State by ref or a gauge descriptor by value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using System.Text;
using Alvatec.RenleLix;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public static class CGR30P
    {
        // State
        private static StateHandle localTimeState;
        /// <summary>
        /// These time handles are static, so every instance reads the same zulu and flight time
        /// handles rather than holding its own.
        /// </summary>
        private static StateHandle zuluTimeState;
        private static StateHandle flightTimeState;

        /// <summary>
        /// The engine values come in left and right pairs, as do the throttle and fuel handles
        /// below, so code touching one engine or tank has a matching field for the other.
        /// </summary>
        private static StateHandle engine1N1State;
        private static StateHandle engine2N1State;

        private static StateHandle engine1ThrottleState;
        private static StateHandle engine2ThrottleState;

        private static StateHandle fuelLeftState;
        private static StateHandle fuelRightState;

        /// <summary>
        /// Capacity and level are kept as separate handles from fuelLeftState and fuelRightState.
        /// </summary>
        private static StateHandle fuelCapacityLeftState;
        private static StateHandle fuelCapacityRightState;
        private static StateHandle fuelLevelLeftState;
        private static StateHandle fuelLevelRightState;
        // Instance State 
        private struct State
        {
            /// <summary>
            /// State is a struct, so reading an element of states into a local gives a copy;
            /// changes must go through a ref or be written back into the array to persist.
            /// </summary>
            public string Name;
            public bool IsOn;
            /// <summary>
            /// BootTime is a double, while IsBooted is a separate flag, and IsBootedState is a
            /// handle distinct from that flag.
            /// </summary>
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            /// <summary>
            /// These arrays can hold several handles per instance; they are reachable only through
            /// the setter-only properties below.
            /// </summary>
            private StateHandle[] inputVoltageHandles;
            private StateHandle[] inputAmpDrawHandles;
            private float ampDraw;
            private float voltage;

            /// <summary>
            /// Page is a plain int here, with pageState as its separate handle.
            /// </summary>
            public int Page;
            private StateHandle pageState;

            /// <summary>
            /// The property has only a setter, which stores the array into inputVoltageHandles;
            /// nothing outside the struct can read it back through this property.
            /// </summary>
            public StateHandle[] InputVoltageHandle
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { inputVoltageHandles = value; }
            }

            public StateHandle[] InputAmpDrawHandle
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { inputAmpDrawHandles = value; }
            }

            public float AmpDraw
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { ampDraw = value; }
            }

            public float Voltage
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { voltage = value; }
            }

            public StateHandle PageState
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { pageState = value; }
            }
        }

        /// <summary>
        /// Per-instance storage, one State per element, shared by all calls on this class.
        /// </summary>
        private static State[] states;

        private static Texture2D logo;
        private static StringBuilder stringBuilder;

        /// <summary>
        /// Each font is kept as an int rather than as a font object, one field per point size used.
        /// </summary>
        private static int fontDejaVuSansCondensedBold6;
        private static int fontDejaVuSansCondensedBold7;
        private static int fontDejaVuSansCondensedBold8;
        private static int fontDejaVuSansCondensedBold10;
        private static int fontDejaVuSansCondensedBold11;
        private static int fontDejaVuSansCondensedBold12;
        private static int fontDejaVuSansCondensedBold13;
        private static int fontDejaVuSansCondensedBold14;
        private static int fontDejaVuSansCondensedBold16;
        private static int fontDejaVuSansCondensedBold18;
        private static int fontDejaVuSansCondensedBold22;

        /// <summary>
        /// These descriptors are structs stored in static fields, so every instance draws from the
        /// same gauge settings and Value.
        /// </summary>
        private static CircularGaugeInfo rpmGaugeInfo;
        private static CircularGaugeInfo manifoldPressureGaugeInfo;
        private static LinearGaugeInfo fuelFlowGaugeInfo;
        private static LinearGaugeInfo oilPressureGaugeInfo;
        private static LinearGaugeInfo oilTempratureGaugeInfo;

        // Destroys an instance of this gauge
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
            
        }

        // Creates an instance of this gauge
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
             
        }

        // Updates the instrument
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {


        }


        /// <summary>
        /// The State is passed by ref so that any change lands in the caller's array element
        /// instead of a copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawLowerScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawUpperPage(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
            
        }

        /// <summary>
        /// LinearGaugeInfo is a struct passed by value, so changes made to info inside this method
        /// do not reach the static descriptor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawLinearGauge(RenderingContext rc, GameTime gameTime, Microsoft.Xna.Framework.Rectangle bounds,
            LinearGaugeInfo info)
        {
            
        }

        /// <summary>
        /// Takes the descriptor by value as well, along with its own bounds rectangle separate from
        /// the gauge's bounds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawScale(RenderingContext rc, LinearGaugeInfo info, Microsoft.Xna.Framework.Rectangle scaleBounds)
        {
            
        }

        /// <summary>
        /// Also receives CircularGaugeInfo by value; writing Value here would not update
        /// rpmGaugeInfo or manifoldPressureGaugeInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawGauge(RenderingContext rc, GameTime gameTime, Microsoft.Xna.Framework.Rectangle instrumentBounds,
            CircularGaugeInfo info)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderCircularScale(RenderingContext rc, GameTime gameTime,
            Microsoft.Xna.Framework.Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            
        }

        /// <summary>
        /// Holds a value range in MinValue and MaxValue and an angular range in StartAngle and
        /// EndAngle, alongside color and start/end value arrays.
        /// </summary>
        private struct CircularGaugeInfo
        {
            public Color[] Colors;
            public float[] StartValues;
            public float[] EndValues;
            public float MinValue;
            public float MaxValue;
            public float StartAngle;
            public float EndAngle;
            public int Precision;
            public float Value;

            private string name;
            private string units;

            /// <summary>
            /// Setter-only property: it writes the private name field, which cannot be read back
            /// through it.
            /// </summary>
            public string Name
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { name = value; }
            }

            public string Units
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { units = value; }
            }
        }

        /// <summary>
        /// Unlike CircularGaugeInfo, this struct exposes Name and Units as public fields and has an
        /// int Width in place of start and end angles.
        /// </summary>
        private struct LinearGaugeInfo
        {
            public Color[] Colors;
            public float[] StartValues;
            public float[] EndValues;
            public float MinValue;
            public float MaxValue;
            public int Width;
            public int Precision;
            public float Value;

            public string Name;
            public string Units;
        }
    }
}
