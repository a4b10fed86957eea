/*
 * A Grid that shows one kind of flight data, chosen through DataType. It formats a title and a
 * value into separate string builders. It keeps a last value and difference plus a projected value
 * with its increase, timed by a stopwatch. Navigation and GPS state handles are static and shared
 * by every instance, while the jog control, wind indicator and yoke control belong to each
 * instance. Other code can learn of a change of data type by subscribing to DataTypeChanged.
 */
namespace Alvatec.InfiniteRunway
{
    using System.Runtime.CompilerServices;
    using System.Text;

    using Alvatec.Framework;
    using Alvatec.RenleLix;
    using Alvatec.RenleLix.UI;
    using Alvatec.InfiniteRunway.Core;
    using Alvatec.InfiniteRunway.Core.States;
    using Alvatec.InfiniteRunway.UI;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using System;

    public class FlightDataTextBlock : Grid
    {
        bool initialized;

        StringBuilder titleStringBuilder;
        StringBuilder valueStringBuiler;

        Color valueColor;

        int ItemFont;
        int HeaderFont;

        FlightDataType dataType;

        float refreshTime;
        StringBuilder cache;

        double lastValue;
        double lastDiff;

        double targetProjectedValue;
        double projectedValue;
        double projectedIncrease;
        double lastIncrease;

        /// <summary>
        /// A Stopwatch measures elapsed wall-clock time on its own, independent of the float passed
        /// to Update.
        /// </summary>
        System.Diagnostics.Stopwatch projectionUpdateTimer;

        float value;

        double percentageIncrease;
        float maxVal;

        JogControl optionsJogControl;

        Alvatec.InfiniteRunway.Core.IAircraftEngine firstEngine;

        /// <summary>
        /// Static, so one set of navigation handles serves all instances, unlike the per-instance
        /// builders and projection fields.
        /// </summary>
        static StateHandle[] navNameState;
        static StateHandle[] navBearingState;
        static StateHandle[] navDistanceState;
        static StateHandle[] navTunedState;

        /// <summary>
        /// Also static: the GPS and bearing-source handles are shared the same way as the
        /// navigation arrays.
        /// </summary>
        static StateHandle gpsBearingState;
        static StateHandle gpsNameState;
        static StateHandle gpsDistanceToNextState;
        static StateHandle gpsDesiredTrackState;
        static StateHandle[] bearingSourceState;

        WindIndicator windIndicatorControl;

        YokeControl yokeControl;

        float _touchTime;

        public FlightDataType DataType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        /// <summary>
        /// A field-like event: it is null until a handler subscribes. Raising it calls the
        /// subscribers in the order they subscribed.
        /// </summary>
        public event EventHandler DataTypeChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FlightDataTextBlock()
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
        }

        /// <summary>
        /// Matches a handler whose arguments arrive as JogControlItemChangedEventArgs rather than
        /// plain EventArgs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void optionsJogControl_SelectedItemChanged(object sender, JogControlItemChangedEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update(float p)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShowBearingSource(int index)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateProjectedValue(float p)
        {
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(RenderingContext context)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Initialize()
        {
        }

        /// <summary>
        /// Write-only, so outside code can set the value but only code inside the class can read
        /// the value field.
        /// </summary>
        public float Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
    }
}
