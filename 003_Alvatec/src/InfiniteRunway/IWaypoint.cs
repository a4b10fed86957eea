using ProtoBuf;

namespace Alvatec.InfiniteRunway {
    [ProtoContract]
    public interface IWaypoint {
        [ProtoMember(3)]
        Coordinate Location { get; set; }
        [ProtoMember(1)]
        string ICAO { get; set; }
        [ProtoMember(2)]
        string Name { get; set; }
    }
    /// <summary>
    /// Values are implicit from 0, so NoBeacon is the default. Only append new members.
    /// </summary>
    [ProtoContract]
    public enum BeconType { 
        [ProtoEnum]
        NoBeacon, 
        [ProtoEnum]
        CivilianAirport, 
        [ProtoEnum]
        CivilianSeaplaneBase, 
        [ProtoEnum]
        Heliport, 
        [ProtoEnum]
        MilitaryAirport 
    }
    /// <summary>
    /// Values are implicit from 0 to 3, so only append new members.
    /// </summary>
    [ProtoContract]
    public enum BuildingType { [ProtoEnum]AirportTerminal, [ProtoEnum]AirportHangar, [ProtoEnum]AirportFBO, [ProtoEnum]Building }
    /// <summary>
    /// No member is 0, which is the value default(LightingObjectType) holds.
    /// </summary>
    [ProtoContract]
    public enum LightingObjectType { [ProtoEnum]VASI = 1, [ProtoEnum]PAPI4L = 2, [ProtoEnum]PAPI4R = 3, [ProtoEnum]SpaceShuttlePapi = 4, [ProtoEnum]TriColorVasi = 5, [ProtoEnum]RunwayGuard = 6 }
    /// <summary>
    /// Each HighContrast value is the plain marking plus 50, e.g. TaxiwayCenterLine 1 becomes 51.
    /// Roadway markings use 20 to 22 and lights use 101 to 106. The numbers are serialized, not the
    /// declaration order, so keep them fixed.
    /// </summary>
    [ProtoContract]
    public enum LineType { 
        [ProtoEnum]Nothing = 0,
        [ProtoEnum]TaxiwayCenterLine = 1, 
        [ProtoEnum]TaxiwayBoundaryBrokenLine = 2, 
        [ProtoEnum]DoubleBoundaryLine = 3, 
        [ProtoEnum]RunwayHoldPosition = 4, 
        [ProtoEnum]NonRunwayHoldPosition = 5, 
        [ProtoEnum]ILSHold = 6, 
        [ProtoEnum]TaxiwayCenterline2 = 7, 
        [ProtoEnum]WidelySeparatedYellow = 8, 
        [ProtoEnum]WidelySeparatedBrokenDoubleYellow = 9, 
        [ProtoEnum]HighContrastTaxiwayCenterLine = 51, 
        [ProtoEnum]HighContrastTaxiwayBoundaryBrokenLine = 52, 
        [ProtoEnum]HighContrastDoubleBoundaryLine = 53, 
        [ProtoEnum]HighContrastRunwayHoldPosition = 54, 
        [ProtoEnum]HighContrastNonRunwayHoldPosition = 55, 
        [ProtoEnum]HighContrastILSHold = 56, 
        [ProtoEnum]HighContrastTaxiwayCenterline2 = 57, 
        [ProtoEnum]HighContrastWidelySeparatedYellow = 58, 
        [ProtoEnum]HighContrastWidelySeparatedBrokenDoubleYellow = 59,
        [ProtoEnum]RoadwayMarking = 20, 
        [ProtoEnum]RoawdayMarkingCheckerBoard = 21, 
        [ProtoEnum]RoadwayCenterline = 22, 
        [ProtoEnum]TaxiwayCenterlineLights = 101, 
        [ProtoEnum]TaxiwayEdgeLights = 102, 
        [ProtoEnum]HoldLights = 103, 
        [ProtoEnum]PuslatingAmberLights = 104, 
        [ProtoEnum]RunwaySafetyZoneCenterlineLights = 105,
        [ProtoEnum]CritizalZoneLights = 106 
    }
}
