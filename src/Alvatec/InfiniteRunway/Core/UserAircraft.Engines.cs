namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The aircraft as its engines' start sequences read it.
    /// </summary>
    public partial class UserAircraft
    {
        public bool IsOnGround => State.IsOnGround;

        public bool IsParkingBrakeEngaged => IsBraking;

        public bool ParkingBrakeEngaged => IsBraking;

        public float Throttle => FlightCommands.Thrust;

        /// <summary>
        /// The thrust levers rest in the idle detent: not pulled into reverse.
        /// </summary>
        public bool EngineIdleLocked => !State.ReverseThrustState;

        /// <summary>
        /// Ground power held on through an engine's start.
        /// </summary>
        public bool ForceExternalGOH { get; set; }
    }
}
