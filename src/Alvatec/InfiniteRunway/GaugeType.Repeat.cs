using System;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Type of data gauge to display</summary>
    public enum GaugeType
    {
        /// <summary>Vertical speed displayed using a magenta number on a block of gold</summary>
        VerticalSpeedIndicator,
        /// <summary>Airspeed displayed as a tape from 30 to 80</summary>
        AirspeedIndicator,
        /// <summary>Fuel displayed as a tape from E to F</summary>
        FuelIndicator,
    }
}
