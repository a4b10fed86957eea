using System;

namespace Alvatec.InfiniteRunway.Core
{
	/// <summary>
	/// This class aut-pilots an aircraft.
	/// </summary>
	public interface IAutopilot : IDisposable
	{
		#region Public

		/// <summary>
		/// Autopilot commands the flight commands based on the aircraft state.
		/// </summary>
		void Update(float dt);

		/// <summary>
		/// If true, the autopilot attempts to maintain the target bank angle (Y axis).
		/// </summary>
		bool EnableBankAngle { get; set; }

		/// <summary>
		/// If true, the autopilot attempts to maintain the target heading.
		/// </summary>
		bool EnableHeading { get; set; }

		/// <summary>
		/// If true, the autopilot attempts to maintain the target climb rate in feet per minute.
		/// </summary>
		bool EnableClimbRate { get; set; }

		/// <summary>
		/// If true, the autopilot attempts to maintain the target altitude in feet.
		/// </summary>
		bool EnableAltitude { get; set; }

		/// <summary>
		/// If true, the autopilot attempts to maintain the target speed in knots.
		/// </summary>
		bool EnableSpeed { get; set; }

		/// <summary>
		/// If true, the autopilot heads to target waypoint.
		/// </summary>
		bool EnableNavMode { get; set; }

		/// <summary>
		/// If true, automatically adjusts the target climb rate to 
		/// maintain target speed in knots (by trading off speed and climb).
		/// </summary>
		bool EnableAirspeedClimb { get; set; }
		
		/// <summary>
		/// Nav mode target waypoint.
		/// </summary>
		Coordinate TargetWaypoint { get; set; }

		/// <summary>
		/// If true, the autopilot won't automaticall disengage if the plane is inverted. 
		/// </summary>
		bool DisableAutoDisengage { get; set; }

		/// <summary>
		/// Heading target.
		/// </summary>
		float TargetHeading { get; set; }
		
		/// <summary>
		/// Climb rate target.
		/// </summary>
		float TargetClimbRate { get; set; }

		/// <summary>
		/// Bank angle target.
		/// </summary>
		float TargetBankAngle { get; set; }

		/// <summary>
		/// Altitude target in feet.
		/// </summary>
		float TargetAltitude { get; set; }

		/// <summary>
		/// Speed target in knots.
		/// </summary>
		float TargetSpeed { get; set; }

		/// <summary>
		/// Returns true if the autopilot is engaged.
		/// </summary>
		bool Enabled { get; }

		/// <summary>
		/// Bank angle PID controller.
		/// </summary>
		PIDController BankAngleController { get; }

		/// <summary>
		/// Heading PID controller.
		/// </summary>
		PIDController HeadingController { get; }

		/// <summary>
		/// Climb rate PID controller.
		/// </summary>
		PIDController ClimbRateController { get; }

		/// <summary>
		/// Altitude PID controller.
		/// </summary>
		PIDController AltitudeController { get; }

		/// <summary>
		/// Speed PID controller.
		/// </summary>
		PIDController SpeedController { get; }

		/// <summary>
		/// Airspeed-climb PID controller.
		/// </summary>
		PIDController AirspeedClimbController  { get; }

		/// <summary>
		/// Flight commands object that the autopilot modifies. This include inputs to engine, rudder, ailerons, throttle and flaps.
		/// </summary>
		FlightCommands FlightCommands { get; set; }

		/// <summary>
		/// Aircraft state object that is used as inputs for the autopilot, flight engine and missile tracker.
		/// </summary>
		AircraftState AircraftState { get; set; }

		#endregion

		#region Events

		/// <summary>
		/// Invoked whenever the target altitude has changed.
		/// </summary>
		event EventHandler TargetAltitudeChanged;

		/// <summary>
		/// Invoked whenever the target heading has changed.
		/// </summary>
		event EventHandler TargetHeadingChanged;

		/// <summary>
		/// Invoked whenever the target climb rate has changed.
		/// </summary>
		event EventHandler TargetClimbRateChanged;

		/// <summary>
		/// Invoked whenever the target speed has changed.
		/// </summary>
		event EventHandler TargetSpeedChanged;

		#endregion

		#region Methods

		/// <summary>
		/// Activates the autopilot.
		/// </summary>
		void Activate();

		/// <summary>
		/// Shuts down the autopilot.
		/// </summary>
		void Deactivate();

		#endregion
	}
}
