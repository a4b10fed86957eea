/*
 * Holds each instrument's data in a State struct inside a static states array, beside a shared
 * StringBuilder, three font ids and one Random. Create, Update and Destroy are the public entry
 * points and take an InstrumentHandle. CheckPowerStatus takes a State by ref so it can update the
 * array element itself. Colors come from the XNA Color type through the alias, and the public
 * LightType enum is the only nested type visible outside the class.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Color = Microsoft.Xna.Framework.Color;

namespace  Alvatec.InfiniteRunway
{
    public static class Boeing757Annunciator
    {
        /// <summary>
        /// The enum is public, so callers outside the class can name it: Annunciator is 0 and
        /// CircleOn is 1.
        /// </summary>
        public enum LightType
        {
            Annunciator,
            CircleOn
        }
        
        /// <summary>
        /// Array entries of this struct start zeroed: Text and Name are null, Initialized and
        /// BindingFound are false, and StartupLength is 0.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle BindingPropertyNameState;
            public StateHandle BindingState;
            public StateHandle TextState;
            /// <summary>
            /// The field is internal, so only this assembly can read or write the string, while
            /// TextState is public.
            /// </summary>
            internal string Text;
            public StateHandle ForegroundColorState;
            public StateHandle BackgroundColorState;
            internal StateHandle TypeState;

            /// <summary>
            /// The array stays null until something assigns it through the internal setter.
            /// </summary>
            private StateHandle[] _inputVoltageHandle;

            public StateHandle[] InputVoltageHandle
            {
                get => _inputVoltageHandle;
                internal set => _inputVoltageHandle = value;
            }

            private StateHandle[] _inputAmpDrawHandle;

            public StateHandle[] InputAmpDrawHandle
            {
                get => _inputAmpDrawHandle;
                internal set => _inputAmpDrawHandle = value;
            }

            private float _ampDraw;

            public float AmpDraw
            {
                get => _ampDraw;
                internal set => _ampDraw = value;
            }

            private float _voltage;

            public float Voltage
            {
                get => _voltage;
                internal set => _voltage = value;
            }

            private Color _foreground;

            /// <summary>
            /// The getter is public and the setter internal. An unassigned XNA Color has every
            /// component at 0, which is transparent black.
            /// </summary>
            public Color Foreground
            {
                get => _foreground;
                internal set => _foreground = value;
            }

            /// <summary>
            /// Unlike Foreground, this is a bare internal field with no property.
            /// </summary>
            internal Color Background;
            /// <summary>
            /// A new entry has LightType.Annunciator, because that member has the value 0.
            /// </summary>
            public LightType LightType;

            private double _startupLength;

            /// <summary>
            /// A double with a default of 0 until it is set.
            /// </summary>
            public double StartupLength
            {
                get => _startupLength;
                internal set => _startupLength = value;
            }

            internal bool Initialized;
            /// <summary>
            /// This is a System.Type, so it is null until assigned.
            /// </summary>
            internal Type BindingType;
            internal bool BindingFound;
        }

        private static StringBuilder stringBuilder;
        
        private static int font;
        private static int fontSmall;
        private static int lcd;

        private static State[] states;
        /// <summary>
        /// One Random is shared by every instance, because the field is static.
        /// </summary>
        private static Random random;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }
        
        /// <summary>
        /// The ref parameter means changes are made directly to the caller's State in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref State state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        /// <summary>
        /// Runs once, before the first use of any static member.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Boeing757Annunciator()
        {
        }
    }
}
