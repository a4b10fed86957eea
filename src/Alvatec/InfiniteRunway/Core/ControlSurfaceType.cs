/*
 * Lists the kinds of movable aircraft surfaces and devices, from primary controls and their trims
 * to air brake, thrust reverser and wing fold.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum ControlSurfaceType
    {
        Rudder,
        LeftAileron,
        RightAileron,
        Elevator,
        LeftTailElevator,
        RightTailElevator,
        Flaps,
        LeftWingFlaperons,
        RightWingFlaperons,
        AirBrake,
        ElevatorTrim,
        AileronTrim,
        RudderTrim,
        RudderAileronBoth,
        Multifunction,
        ThrustReverser,
        WingFold
    }
}
