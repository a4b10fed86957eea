using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Type of datum displayed by a flight data gauge</summary>
    public enum FlightDataType
    {
        /// <summary>Unknown type</summary>
        Unknown,
        /// <summary>Indicated airspeed</summary>
        Airspeed,
        /// <summary>Indicated altitude</summary>
        Altitude,
        /// <summary>Heading</summary>
        Heading,
        /// <summary>Vertical speed</summary>
        VerticalSpeed,
        /// <summary>Altitude above ground</summary>
        AltitudeAGL,
        /// <summary>Ground speed</summary>
        GroundSpeed,
        /// <summary>Current g-forces</summary>
        GForces,
        /// <summary>True heading</summary>
        HeadingTrue,
        /// <summary>Remaining flight-plan distance</summary>
        FlightPlanDistanceToDest,
        /// <summary>ETE to next waypoint</summary>
        FlightPlanETEToNext,
        /// <summary>ETE to destination</summary>
        FlightPlanETEToDest,
        /// <summary>Nav leg offset</summary>
        FlightPlanLegOffset,
        /// <summary>Distance to next waypoint</summary>
        FlightPlanDistanceToNext,
        /// <summary>Bearing to next waypoint</summary>
        FlightPlanBearingToNext,
        /// <summary>Next waypoint</summary>
        FlightPlanNextWaypoint,
        /// <summary>Nearest airport and distance</summary>
        NearestAirport,
        /// <summary>Airplane load</summary>
        AirplaneLoad,
        /// <summary>Connection state</summary>
        ConnectionState,
        /// <summary>Nearest traffic and distance</summary>
        NearestTraffic,
        /// <summary>Assigned runway for takeoff</summary>
        AssignedRunway,
        /// <summary>Current ATC frequency</summary>
        CurrentFrequency,
        /// <summary>Server info</summary>
        Server,
        /// <summary>Wind</summary>
        WeatherWinds,
        /// <summary>Temperature</summary>
        WeatherTemperature,
        /// <summary>Pressure</summary>
        WeatherPressure,
        /// <summary>Visibility</summary>
        WeatherVisibility,
        /// <summary>Network type</summary>
        NetworkType,
        /// <summary>Battery status</summary>
        BatteryStatus,
        /// <summary>Local realtime</summary>
        LocalTimeReal,
        /// <summary>Zulu realtime</summary>
        ZuluTimeReal,
        /// <summary>Flight duration</summary>
        FlightTime,
        /// <summary>N1</summary>
        N1,
        /// <summary>Yoke position</summary>
        Yoke,
        /// <summary>Local time</summary>
        LocalTime,
        /// <summary>Zulu time</summary>
        ZuluTime,
        /// <summary>Time zone</summary>
        TimeZone,
        /// <summary>Camera location</summary>
        CameraLocation,
        /// <summary>Airplane location</summary>
        AirplaneLocation,
        /// <summary>Fuel flow</summary>
        FuelFlow,
        /// <summary>Fuel remaining</summary>
        FuelRemaining,
        /// <summary>Fuel used</summary>
        FuelUsed,
        /// <summary>Fuel dump</summary>
        FuelDump,
        /// <summary>Landings</summary>
        Landings,
        /// <summary>Autopilot</summary>
        Autopilot,
        /// <summary>Bearing for nav instrument 1</summary>
        Bearing1,
        /// <summary>Bearing for nav instrument 2</summary>
        Bearing2,
        /// <summary>Vertical rate control</summary>
        VNAV
    }
}
