/*
 * Declares the protobuf contracts for waypoint and scenery data: the IWaypoint interface, whose
 * Location, ICAO and Name are written under fixed member numbers, and the enums for beacon,
 * building, lighting object and line types. Enum members are stored as their numbers. An alias
 * therefore shares its number with another member and cannot be told apart from it once read back.
 * SearchName is a default interface member with no ProtoMember attribute. It is computed from ICAO
 * and Name on each call and is never serialized.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway {
    [ProtoContract]
    public interface IWaypoint {
        /// <summary>
        /// Location is declared first but is member 3. The number, not the position in the
        /// declaration, identifies the field in the data.
        /// </summary>
        [ProtoMember(3)]
        Coordinate Location { get; set; }
        /// <summary>
        /// ICAO is member 1 and the first part of SearchName, so changing its value also changes
        /// what searches match.
        /// </summary>
        [ProtoMember(1)]
        string ICAO { get; set; }
        /// <summary>
        /// Name is member 2. With ICAO it builds SearchName: ICAO "ABCD" and Name "Big Field" give
        /// "abcd big field". A null part adds nothing to the concatenation, so a null ICAO leaves a
        /// leading space, as in " big field".
        /// </summary>
        [ProtoMember(2)]
        string Name { get; set; }

        /// <summary>
        /// What a search by name matches, in lower case.
        /// </summary>
        string SearchName => (ICAO + " " + Name).ToLowerInvariant();
    }
    /// <summary>
    /// Values are implicit from 0, so NoBeacon is the default. Only append new members.
    /// </summary>
    [ProtoContract]
    public enum BeconType { 
        /// <summary>
        /// NoBeacon is also the value of an unset BeconType field or variable.
        /// </summary>
        [ProtoEnum]
        NoBeacon, 
        /// <summary>
        /// CivilianAirport is 1, and AirportBeacon below shares that number. Both names read back
        /// as the same value.
        /// </summary>
        [ProtoEnum]
        CivilianAirport, 
        [ProtoEnum]
        CivilianSeaplaneBase, 
        [ProtoEnum]
        Heliport, 
        /// <summary>
        /// MilitaryAirport is 4, the highest implicit value. A new beacon kind declared after it
        /// would take 5.
        /// </summary>
        [ProtoEnum]
        MilitaryAirport,
        /// <summary>The scenery editor's name for a new airport beacon.</summary>
        [ProtoEnum]
        AirportBeacon = CivilianAirport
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
    public enum LightingObjectType { [ProtoEnum]VASI = 1, [ProtoEnum]PAPI4L = 2, [ProtoEnum]PAPI4R = 3, [ProtoEnum]SpaceShuttlePapi = 4, [ProtoEnum]TriColorVasi = 5, [ProtoEnum]RunwayGuard = 6, [ProtoEnum]SequenceBar = 7, [ProtoEnum]AirFieldIdentificationLight = 8, [ProtoEnum]PapiLight = 9 }
    /// <summary>
    /// Each HighContrast value is the plain marking plus 50, e.g. TaxiwayCenterLine 1 becomes 51.
    /// Roadway markings use 20 to 22 and lights use 101 to 106. The numbers are serialized, not the
    /// declaration order, so keep them fixed. The editor's paint styles that share a code go by both
    /// names (SolidYellow is TaxiwayCenterLine); those with no code take values from 200 on.
    /// </summary>
    [ProtoContract]
    public enum LineType { 
        /// <summary>
        /// Nothing is 0, so default(LineType) is Nothing, and it is also the None alias further
        /// down.
        /// </summary>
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
        /// <summary>
        /// These members are declared after the HighContrast block, but their explicit values of 20
        /// to 22 keep them apart from it.
        /// </summary>
        [ProtoEnum]RoadwayMarking = 20, 
        [ProtoEnum]RoawdayMarkingCheckerBoard = 21, 
        [ProtoEnum]RoadwayCenterline = 22, 
        /// <summary>
        /// The lights take 101 to 106, above the highest HighContrast marking (59) and below the
        /// editor styles that start at 200.
        /// </summary>
        [ProtoEnum]TaxiwayCenterlineLights = 101, 
        [ProtoEnum]TaxiwayEdgeLights = 102, 
        [ProtoEnum]HoldLights = 103, 
        [ProtoEnum]PuslatingAmberLights = 104, 
        [ProtoEnum]RunwaySafetyZoneCenterlineLights = 105,
        [ProtoEnum]CritizalZoneLights = 106,
        /// <summary>
        /// Each alias from here to SolidYellowBordered only renames an existing number. A switch
        /// cannot list both an alias and its original as case labels, because the compiler rejects
        /// duplicate case values.
        /// </summary>
        [ProtoEnum]DoubleDashedYellow = WidelySeparatedBrokenDoubleYellow,
        [ProtoEnum]HoldShort = RunwayHoldPosition,
        [ProtoEnum]HoldShortBordered = HighContrastRunwayHoldPosition,
        [ProtoEnum]IlsCriticalCenterline = TaxiwayCenterline2,
        [ProtoEnum]IlsCriticalCenterlineBordered = HighContrastTaxiwayCenterline2,
        /// <summary>
        /// None and Nothing are the same value, 0.
        /// </summary>
        [ProtoEnum]None = Nothing,
        [ProtoEnum]SingleDashedWhite = RoadwayCenterline,
        [ProtoEnum]SingleDashedYellow = TaxiwayBoundaryBrokenLine,
        /// <summary>
        /// SolidWhite is RoadwayMarking (20). SingleDashedWhite above is RoadwayCenterline (22).
        /// </summary>
        [ProtoEnum]SolidWhite = RoadwayMarking,
        [ProtoEnum]SolidYellow = TaxiwayCenterLine,
        [ProtoEnum]SolidYellowBordered = HighContrastTaxiwayCenterLine,
        /// <summary>
        /// The editor-only styles run consecutively from APRON at 200 to YELLOW1 at 267, which is
        /// 68 values. Numbering a new one 268 keeps it clear of every existing code.
        /// </summary>
        [ProtoEnum]APRON = 200,
        [ProtoEnum]APRON_SRTIP = 201,
        [ProtoEnum]ClosedSlashes = 202,
        [ProtoEnum]CommonNodeRightAlley = 203,
        [ProtoEnum]DottedGreen = 204,
        [ProtoEnum]DottedText = 205,
        [ProtoEnum]DottedWhite = 206,
        [ProtoEnum]DottedWhite3Dot = 207,
        [ProtoEnum]DoubleSingleDashedWhite = 208,
        [ProtoEnum]DoubleSingleDashedWhite2 = 209,
        [ProtoEnum]DoubleSolidBlack = 210,
        [ProtoEnum]DoubleSolidWhite = 211,
        [ProtoEnum]DualBroken = 212,
        [ProtoEnum]EdgeSpeedLine = 213,
        [ProtoEnum]GraphConnectionTaxiway = 214,
        [ProtoEnum]Hatched = 215,
        [ProtoEnum]HoldShortCat2_HoldShortNarrow = 216,
        [ProtoEnum]ILS_CAT2_RWY_Critical_Area = 217,
        [ProtoEnum]ILS_CAT2_RWY_ReadyForTakeOff = 218,
        [ProtoEnum]LinePavementVariant = 219,
        [ProtoEnum]LineRunwayVariant = 220,
        [ProtoEnum]Outline = 221,
        [ProtoEnum]PavementSurfaceType = 222,
        [ProtoEnum]RED1 = 223,
        [ProtoEnum]Relocated_Threshold = 224,
        [ProtoEnum]Roadway = 225,
        [ProtoEnum]RunwayEnhancedCenterlinePaint = 226,
        [ProtoEnum]RunwayHold = 227,
        [ProtoEnum]RunwayNumber = 228,
        [ProtoEnum]RunwaySurfaceType = 229,
        [ProtoEnum]RunwaySurfaceTypeBituminous = 230,
        [ProtoEnum]RunwaySurfaceTypeConcrete = 231,
        [ProtoEnum]RunwayThreshold = 232,
        [ProtoEnum]RunwayThreshold2 = 233,
        [ProtoEnum]RunwayThresholdLight = 234,
        [ProtoEnum]RunwayThresholdWhite = 235,
        [ProtoEnum]Shoulder = 236,
        [ProtoEnum]SingleDashedWhiteBoldSlanted = 237,
        [ProtoEnum]SingleDashedWhiteStopBar = 238,
        [ProtoEnum]SmallDash = 239,
        [ProtoEnum]TAXIWAY_STRIP = 240,
        [ProtoEnum]TAXI_LNE = 241,
        [ProtoEnum]TapelineBlack = 242,
        [ProtoEnum]TapelineBlackDotted = 243,
        [ProtoEnum]TapelineBlackSinglePulse = 244,
        [ProtoEnum]TapelineBlackSolid = 245,
        [ProtoEnum]TapelineBlackTriplePulse = 246,
        [ProtoEnum]TapelineBlackWithBlueReflectors = 247,
        [ProtoEnum]TapelineBlackWithGreenReflectors = 248,
        [ProtoEnum]TapelineBlackWithIntermittantTxiReflectors = 249,
        [ProtoEnum]TapelineBlackWithRedReflectors = 250,
        [ProtoEnum]TapelineBlackWithYellowCenter = 251,
        [ProtoEnum]TapelineBlackWithYellowCenterStopBar = 252,
        [ProtoEnum]TapelineBlackWithYellowCenterStopBar3Up = 253,
        [ProtoEnum]TapelineBlackWithYellowCenterStopBar4Up = 254,
        [ProtoEnum]TapelineBlackWithYellowCenterStopBar5Up = 255,
        [ProtoEnum]TapelineBlackWithYellowCenterStopBarLitUp = 256,
        [ProtoEnum]TapelineBlackWithYellowReflectors = 257,
        [ProtoEnum]TapelineYellow = 258,
        [ProtoEnum]TapelineYellowWithDotsCenterStopBar = 259,
        [ProtoEnum]TapelineYellowWithDotsSide = 260,
        [ProtoEnum]TaxiHoldBox = 261,
        [ProtoEnum]TaxiShoulderBoundary = 262,
        [ProtoEnum]Taxiway = 263,
        [ProtoEnum]TaxiwayPaintNonMoveArea = 264,
        [ProtoEnum]Thick = 265,
        [ProtoEnum]WhiteLine = 266,
        /// <summary>
        /// YELLOW1 holds the highest number in LineType.
        /// </summary>
        [ProtoEnum]YELLOW1 = 267
    }
}
