/*
 * One recorded frame of a flight: the aircraft's saved state, the input axis values, a table of
 * aircraft properties, a timestamp, the simulator commands of that moment and the frame's index.
 * Each piece is set through its own property, and only the state and the properties can be read
 * back through properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;

using ProtoBuf;

using System.IO.Compression;

namespace Alvatec.InfiniteRunway
{
    public class FlightKeyFrame
    {
        private SavedAircraftState aircraftState;
        private float[] axisValues;
        /// <summary>
        /// Keyed by an int per property; the values are objects, so a reader must cast each one to
        /// its own type.
        /// </summary>
        private Dictionary<int, object> properties;
        private long time;
        private Core.SimulatorCommand[] commands;
        private int index;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FlightKeyFrame()
        {
        }
        /// <summary>
        /// Index of the keyframe
        /// </summary>
        public int Index
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
        /// <summary>
        /// State of the aircraft
        /// </summary>
        public SavedAircraftState AircraftState
        {
            get { return aircraftState; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                aircraftState = value;
            }
        }

        /// <summary>
        /// Axis values
        /// </summary>
        public float[] AxisValues
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Arrays are reference types, so the frame holds the caller's array, and later
                // changes to it show in the frame.
                axisValues = value;
            }
        }
        /// <summary>
        /// Aircraft properties
        /// </summary>
        public Dictionary<int, object> Properties
        {
            get { return properties; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The dictionary is kept by reference, not copied.
                properties = value;
            }
        }
        /// <summary>
        /// Time stamp of the keyframe
        /// </summary>
        public long Time
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                time = value;
            }
        }
        /// <summary>
        /// Simulator commands
        /// </summary>
        public Core.SimulatorCommand[] Commands
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                commands = value;
            }
        }
    }
}
