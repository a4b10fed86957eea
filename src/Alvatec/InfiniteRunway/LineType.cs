/*
 * Line styles for ground markings, grouped by numeric range: 1 to 9 are plain painted lines, 51 to
 * 59 their high-contrast forms, 20 to 22 roadway markings and 101 to 106 lighted lines. Each
 * high-contrast member is its plain counterpart plus 50, e.g. TaxiwayCenterLine 1 and
 * HighContrastTaxiwayCenterLine 51. The values are the protobuf encoding, so they must stay fixed.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public enum LineType
    {
        /// <summary>
        /// Zero is the enum's default, so an unset field reads as no line.
        /// </summary>
        [ProtoEnum]
        Nothing = 0,

        [ProtoEnum]
        TaxiwayCenterLine = 1,
        [ProtoEnum]
        TaxiwayBoundaryBrokenLine = 2,
        [ProtoEnum]
        DoubleBoundaryLine = 3,
        [ProtoEnum]
        RunwayHoldPosition = 4,
        [ProtoEnum]
        NonRunwayHoldPosition = 5,
        [ProtoEnum]
        ILSHold = 6,
        [ProtoEnum]
        TaxiwayCenterline2 = 7,
        [ProtoEnum]
        WidelySeparatedYellow = 8,
        [ProtoEnum]
        WidelySeparatedBrokenDoubleYellow = 9,
        //High Contrast
        [ProtoEnum]
        HighContrastTaxiwayCenterLine = 51,
        [ProtoEnum]
        HighContrastTaxiwayBoundaryBrokenLine = 52,
        [ProtoEnum]
        HighContrastDoubleBoundaryLine = 53,
        [ProtoEnum]
        HighContrastRunwayHoldPosition = 54,
        [ProtoEnum]
        HighContrastNonRunwayHoldPosition = 55,
        [ProtoEnum]
        HighContrastILSHold = 56,
        [ProtoEnum]
        HighContrastTaxiwayCenterline2 = 57,
        [ProtoEnum]
        HighContrastWidelySeparatedYellow = 58,
        [ProtoEnum]
        HighContrastWidelySeparatedBrokenDoubleYellow = 59,
        /// <summary>
        /// Roadway values 20 to 22 sit numerically between the plain and high-contrast ranges,
        /// though declared after both.
        /// </summary>
        [ProtoEnum]
        RoadwayMarking = 20,
        [ProtoEnum]
        RoawdayMarkingCheckerBoard = 21,
        [ProtoEnum]
        RoadwayCenterline = 22, 
        /// <summary>
        /// Values above 100 name lights rather than paint.
        /// </summary>
        [ProtoEnum]
        TaxiwayCenterlineLights = 101,
        [ProtoEnum]
        TaxiwayEdgeLights = 102,
        [ProtoEnum]
        HoldLights = 103,
        [ProtoEnum]
        PuslatingAmberLights = 104,
        [ProtoEnum]
        RunwaySafetyZoneCenterlineLights = 105,
        [ProtoEnum]
        CritizalZoneLights = 106,
    }
}
