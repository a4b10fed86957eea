using System;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Core
{
	/// <summary>
	/// Aircraft state read by the simulator core; only the two time values can be set from outside,
	/// every other value is read-only to callers.
	/// </summary>
	public class SimulatorEnvironment : IEnvironment
	{
		/// <summary>
		/// The local date and time.
		/// </summary>
		public DateTime CurrentTime { get; set; }

		/// <summary>
		/// The UTC date and time.
		/// </summary>
		public DateTime CurrentTimeUtc { get; set; }

		/// <summary>
		/// The magnetic variation at the aircraft current position.
		/// </summary>
		public float MagneticVariation { get; private set; }

		/// <summary>
		/// The current altitude of the aircraft above ground level (AGL).
		/// </summary>
		public float AltitudeAGL { get; private set; }

		/// <summary>
		/// The current altitude of the aircraft above mean sea level (MSL).
		/// </summary>
		public float AltitudeMSL { get; private set; }

		/// <summary>
		/// The current indicated airspeed of the aircraft.
		/// </summary>
		public float AirspeedIndicated { get; private set; }

		/// <summary>
		/// The current vertical speed (or climb rate) of the aircraft.
		/// </summary>
		public float VerticalSpeed { get; private set; }

		/// <summary>
		/// The current ground speed of the aircraft.
		/// </summary>
		public float GroundSpeed { get; private set; }

		/// <summary>
		/// The current heading (referenced to true north) of the aircraft.
		/// </summary>
		public float HeadingTrue { get; private set; }

		/// <summary>
		/// The current heading (referenced to magnetic north) of the aircraft.
		/// </summary>
		public float HeadingMagnetic { get; private set; }

		/// <summary>
		/// True if the aircraft is currently on ground, else False. 
		/// </summary>
		public bool IsOnGround { get; private set; }
	}
}
