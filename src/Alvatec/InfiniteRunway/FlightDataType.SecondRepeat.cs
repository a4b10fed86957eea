/*
 * Kinds of flight, navigation, environment and device readouts, valued 0 to 48 in declaration
 * order with Unknown at 0. DataContract writes them by member name, so renaming a member breaks
 * stored data, and inserting one renumbers every member after it.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;

    [DataContract]
    public enum FlightDataType {
        [EnumMember]
        Unknown,
        [EnumMember]
        Airspeed,
        [EnumMember]
        Altitude,
        [EnumMember]
        Heading,
        [EnumMember]
        VerticalSpeed,
        [EnumMember]
        AltitudeAGL,
        [EnumMember]
        GroundSpeed,
        [EnumMember]
        GForces,
        [EnumMember]
        HeadingTrue,
        /// <summary>
        /// The FlightPlan readouts occupy 9 to 15 as one consecutive block.
        /// </summary>
        [EnumMember]
        FlightPlanDistanceToDest,
        [EnumMember]
        FlightPlanETEToNext,
        [EnumMember]
        FlightPlanETEToDest,
        [EnumMember]
        FlightPlanLegOffset,
        [EnumMember]
        FlightPlanDistanceToNext,
        [EnumMember]
        FlightPlanBearingToNext,
        [EnumMember]
        FlightPlanNextWaypoint,
        [EnumMember]
        NearestAirport,
        [EnumMember]
        AirplaneLoad,
        [EnumMember]
        ConnectionState,
        [EnumMember]
        NearestTraffic,
        [EnumMember]
        AssignedRunway,
        [EnumMember]
        CurrentFrequency,
        [EnumMember]
        Server,
        /// <summary>
        /// The four Weather readouts take the values 23 to 26.
        /// </summary>
        [EnumMember]
        WeatherWinds,
        [EnumMember]
        WeatherTemperature,
        [EnumMember]
        WeatherPressure,
        [EnumMember]
        WeatherVisibility,
        [EnumMember]
        NetworkType,
        [EnumMember]
        BatteryStatus,
        /// <summary>
        /// LocalTimeReal (29) and ZuluTimeReal (30) are separate members from LocalTime (34) and
        /// ZuluTime (35), each with its own value.
        /// </summary>
        [EnumMember]
        LocalTimeReal,
        [EnumMember]
        ZuluTimeReal,
        [EnumMember]
        FlightTime,
        [EnumMember]
        N1,
        [EnumMember]
        Yoke,
        [EnumMember]
        LocalTime,
        [EnumMember]
        ZuluTime,
        [EnumMember]
        TimeZone,
        [EnumMember]
        CameraLocation,
        [EnumMember]
        AirplaneLocation,
        /// <summary>
        /// The Fuel readouts take the values 39 to 42.
        /// </summary>
        [EnumMember]
        FuelFlow,
        [EnumMember]
        FuelRemaining,
        [EnumMember]
        FuelUsed,
        [EnumMember]
        FuelDump,
        [EnumMember]
        Landings,
        [EnumMember]
        Autopilot,
        [EnumMember]
        Bearing1,
        [EnumMember]
        Bearing2,
        [EnumMember]
        VNAV,
        /// <summary>
        /// AOA is the last member at 48, so a loop up to AOA inclusive covers all 49 members.
        /// </summary>
        [EnumMember]
        AOA
    }
}
