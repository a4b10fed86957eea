/*
 * Defines the data records for an aviation data set, mostly as protobuf-net contracts: airports,
 * VORs, NDBs, airways and fixes under one AviationData root, plus runways, runway ends, airport
 * navaids, ground layout shapes, lighting, viewpoints and airspaces. The classes are mostly plain
 * property bags whose ProtoMember tags fix the binary layout, and whose ProtoInclude tags let a
 * base-typed field or list come back as the right subtype. Airspace is the one type with
 * behaviour: GetById loads a record through the inherited ReadRecord, and AddBoundingPoint feeds
 * ComputeBounds, which rewrites the serialized Bounds from the unserialized point list.
 * MessageReceivedEventArgs is a separate event payload that is not serialized by protobuf-net.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Root of the serialized aviation data set. The ProtoMember numbers are the wire contract:
    /// changing or reusing one breaks reading data already written.
    /// </summary>
    [ProtoContract]
    [DataContractAttribute]
    public class AviationData
    {
        /// <summary>
        /// All lists start empty so callers can add without a null check.
        /// </summary>
        public AviationData()
        {
            // protobuf-net runs this constructor by default before reading, so items read from the
            // wire are appended to these empty lists. A data contract read skips constructors, so
            // it leaves Airways and Fixes null.
            Airports = new List<AirportDefinition>();
            VORS = new List<VOR>();
            NDBS = new List<NDB>();
            Airways = new List<Airway>();
            Fixes = new List<Fix>();
        }
        
        #region Airports

        /// <summary>
        /// Tag 1 is written as a repeated field, one nested message per airport in list order, so
        /// that order survives a round trip.
        /// </summary>
        [ProtoMember(1)]
        [DataMember()]
        public List<AirportDefinition> Airports { get; set; }

        #endregion

        #region VORs

        /// <summary>
        /// Each entry is a VOR, whose only member beyond NavaidBase is SlavedVariation.
        /// </summary>
        [ProtoMember(2)]
        [DataMember()]
        public List<VOR> VORS { get; set; }

        #endregion

        #region NDBs

        /// <summary>
        /// The attribute order is swapped here compared with the lists above, which changes
        /// nothing; the tag number alone decides the wire field.
        /// </summary>
        [DataMember()]
        [ProtoMember(3)]
        public List<NDB> NDBS { get; set; }

        #endregion

        #region Airways

        /// <summary>
        /// Airways and Fixes carry no DataMember, so only protobuf-net writes them; a data contract
        /// serializer skips them.
        /// </summary>
        [ProtoMember(4)]
        public List<Airway> Airways { get; set; }

        #endregion

        #region Fixes

        /// <summary>
        /// Fix has no members of its own, so each entry carries only what NavaidBase serializes.
        /// </summary>
        [ProtoMember(5)]
        public List<Fix> Fixes { get; set; }

        #endregion
    }

    /// <summary>
    /// Fix adds no members of its own; every field comes from NavaidBase.
    /// </summary>
    [ProtoContract]
    public class Fix : NavaidBase
    { }

    /// <summary>
    /// Airway is also an IWaypoint, so it can be used wherever a waypoint location is expected.
    /// </summary>
    [ProtoContract]
    public class Airway : IWaypoint
    {
        #region IWaypoint

        /// <summary>
        /// This is the IWaypoint location and is stored apart from StartLocation and EndLocation;
        /// nothing here keeps it consistent with them.
        /// </summary>
        [ProtoMember(1)]
        public Coordinate Location { get; set; }

        #endregion

        #region Identifier

        [ProtoMember(2)]
        public string Identifier { get; set; }

        #endregion

        #region Name

        [ProtoMember(3)]
        public string Name { get; set; }

        #endregion

        #region ICAO

        [ProtoMember(4)]
        public string ICAO { get; set; }

        #endregion

        #region Start Location

        /// <summary>
        /// Each end of the airway is kept twice: as a coordinate here and as an identifier string
        /// in StartID or EndID, and nothing in this class checks that the two agree.
        /// </summary>
        [ProtoMember(5)]
        public Coordinate StartLocation { get; set; }

        #endregion

        #region EndLocation

        [ProtoMember(6)]
        public Coordinate EndLocation { get; set; }

        #endregion

        #region StartID

        [ProtoMember(7)]
        public string StartID { get; set; }

        #endregion

        #region EndID

        [ProtoMember(8)]
        public string EndID { get; set; }

        #endregion

        #region MinAltitude

        /// <summary>
        /// No check keeps MinAltitude at or below MaxAltitude; both default to 0 when unset.
        /// </summary>
        [ProtoMember(9)]
        public float MinAltitude { get; set; }

        #endregion

        #region MaxAltitude

        [ProtoMember(10)]
        public float MaxAltitude { get; set; }

        #endregion

        #region Names

        /// <summary>
        /// Names stays null unless assigned. An empty array writes no elements, so protobuf-net
        /// reads it back as null rather than empty.
        /// </summary>
        [ProtoMember(11)]
        public string[] Names { get; set; }

        #endregion

        #region Type

        [ProtoMember(12)]
        public AirwayType Type { get; set; }

        #endregion
    }

    /// <summary>
    /// NDB adds nothing to NavaidBase; its distinct type is the only way to tell an NDB record from
    /// other navaids.
    /// </summary>
    [ProtoContract]
    public class NDB : NavaidBase
    { 
    }

    [ProtoContract]
    public class VOR : NavaidBase
    {
        #region SlavedVariation

        /// <summary>
        /// Tag 1 is numbered within VOR's own nested message, so it does not collide with tags used
        /// by NavaidBase.
        /// </summary>
        [ProtoMember(1)]
        public float SlavedVariation { get; set; }

        #endregion
    }

    /// <summary>
    /// ProtoInclude tags 250, 300 and 350 tell protobuf-net which subtype to rebuild; they must not
    /// clash with AirportNavaid's own member numbers 1 and 2.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(250, typeof(Localizer))]
    [ProtoInclude(300, typeof(Glideslope))]
    [ProtoInclude(350, typeof(Marker))]
    public class AirportNavaid : NavaidBase
    { 
        #region Bearing

        /// <summary>
        /// Bearing shares AirportNavaid's tag space with the ProtoInclude tags 250, 300 and 350.
        /// </summary>
        [ProtoMember(1)]
        public float Bearing { get; set; }

        #endregion

        #region Runway

        /// <summary>
        /// Links the navaid to a runway by identifier string, not by an object reference.
        /// </summary>
        [ProtoMember(2)]
        public string Runway { get; set; }

        #endregion
    }

    /// <summary>
    /// Localizer has no members of its own; its type alone marks it, and ProtoInclude tag 250 on
    /// AirportNavaid rebuilds it as a Localizer.
    /// </summary>
    [ProtoContract]
    public class Localizer : AirportNavaid
    { }

    [ProtoContract]
    public class Glideslope : AirportNavaid
    {
        #region GlideSlopeAngle

        /// <summary>
        /// Tag 1 here sits in Glideslope's own nested message, so it does not clash with Bearing,
        /// which also uses tag 1 one level up.
        /// </summary>
        [ProtoMember(1)]
        public float GlideSlopeAngle { get; set; }

        #endregion
    }

    [ProtoContract]
    public class Marker : AirportNavaid
    {
        #region Type

        /// <summary>
        /// Marker's Type is independent of the Type properties on Airway and Beacon; it only uses
        /// the MarkerType enum.
        /// </summary>
        [ProtoMember(1)]
        public MarkerType Type { get; set; }

        #endregion
    }

    [ProtoContract]
    public class BuildingPart
    {
        #region Height

        /// <summary>
        /// Nothing ties Height, Base and Levels together, so a part can state any number of levels
        /// for any height.
        /// </summary>
        [ProtoMember(1)]
        public float Height { get; set; }

        #endregion

        #region Base

        [ProtoMember(2)]
        public float Base { get; set; }

        #endregion

        #region Levels

        [ProtoMember(3)]
        public int Levels { get; set; }

        #endregion

        #region Footprint

        /// <summary>
        /// Footprint is never created by a constructor, so it stays null until assigned or read.
        /// </summary>
        [ProtoMember(4)]
        public Alvatec.Framework.Vector2D[] Footprint { get; set; }

        #endregion
    }

    [ProtoContract]
    public class WindSock
    {
        #region Lighted

        /// <summary>
        /// A lit and an unlit windsock differ only by this flag.
        /// </summary>
        [ProtoMember(1)]
        public bool Lighted { get; set; }

        #endregion

        #region Location

        [ProtoMember(2)]
        public Coordinate Location { get; set; }

        #endregion
    }

    [ProtoContract]
    public class Beacon
    {
        #region Location

        [ProtoMember(1)]
        public Coordinate Location { get; set; }

        #endregion

        #region Name

        [ProtoMember(2)]
        public string Name { get; set; }

        #endregion

        #region Type

        /// <summary>
        /// BeconType is used under its own spelling; the property is named Type.
        /// </summary>
        [ProtoMember(3)]
        public BeconType Type { get; set; }

        #endregion
    }

    [ProtoContract]
    public class ShapeData
    {
        /// <summary>
        /// Points starts empty, and protobuf-net appends the nodes it reads to this list.
        /// </summary>
        public ShapeData()
        {
            Points = new List<PathNode>();
        }
        
        #region Name

        [ProtoMember(1)]
        public string Name { get; set; }

        #endregion

        #region Points

        [ProtoMember(2)]
        public List<PathNode> Points { get; set; }

        #endregion

        #region TextureGrainOrientation

        /// <summary>
        /// A plain float with no range check; the value is stored exactly as given.
        /// </summary>
        [ProtoMember(3)]
        public float TextureGrainOrientation { get; set; }

        #endregion

        #region SurfaceType

        [ProtoMember(4)]
        public SurfaceType SurfaceType { get; set; }

        #endregion
    }

    /// <summary>
    /// Points is not created here, so it stays null until assigned or filled by deserialization.
    /// </summary>
    [ProtoContract]
    public class Taxiway
    {
        public Taxiway()
        {
        }

        #region Points

        /// <summary>
        /// Since no constructor creates this list, code that enumerates a Taxiway's Points must
        /// handle null.
        /// </summary>
        [ProtoMember(1)]
        public List<PathNode> Points { get; set; }

        #endregion
    }

    /// <summary>
    /// Each node pairs a Location with a second coordinate, ControlPoint, plus separate paint and
    /// light line types and a node type.
    /// </summary>
    [ProtoContract]
    public class PathNode
    {
        #region Location

        [ProtoMember(1)]
        public Coordinate Location { get; set; }

        #endregion

        #region ControlPoint

        [ProtoMember(2)]
        public Coordinate ControlPoint { get; set; }

        #endregion

        #region PaintLineType

        [ProtoMember(3)]
        public LineType PaintLineType { get; set; }

        #endregion

        #region LightLineType

        [ProtoMember(4)]
        public LineType LightLineType { get; set; }

        #endregion

        #region NodeType

        [ProtoMember(5)]
        public NodeType NodeType { get; set; }

        #endregion

        /// <summary>
        /// Shows only Location, so the node reads as a plain coordinate in debug views.
        /// </summary>
        public override string ToString()
        {
            // If Location is null, string.Format renders it as an empty string, so the result is
            // "".
            return string.Format("{0}", Location);
        }
    }

    [ProtoContract]
    public class StartLocation
    {
        #region Location

        [ProtoMember(1)]
        public Coordinate Location { get; set; }

        #endregion

        #region Orientation

        [ProtoMember(2)]
        public float Orientation { get; set; }

        #endregion

        #region Name

        [ProtoMember(3)]
        public string Name { get; set; }

        #endregion

        /// <summary>
        /// Members 4 to 7 sit outside regions but are serialized like the rest; their tags continue
        /// after Name's tag 3.
        /// </summary>
        [ProtoMember(4)]
        public RampStartType StartType { get; set; }
        /// <summary>
        /// EquipmentTypes is a raw byte rather than an enum, so no meaning for its values is
        /// defined in this file.
        /// </summary>
        [ProtoMember(5)]
        public byte EquipmentTypes { get; set; }
        [ProtoMember(6)]
        public RampSize Size { get; set; }
        [ProtoMember(7)]
        public RampOperationType OperationType { get; set; }
    }

    [ProtoContract]
    public class LightingObject
    {
        #region RunwayIdentifier

        /// <summary>
        /// Ties the lighting object to a runway by identifier string only.
        /// </summary>
        [ProtoMember(1)]
        public string RunwayIdentifier { get; set; }

        #endregion

        #region Location

        [ProtoMember(2)]
        public Coordinate Location { get; set; }
        #endregion

        #region LightingObjectType

        /// <summary>
        /// The property shares its type's name, which C# allows; inside this class
        /// LightingObjectType resolves to the property where a member is expected.
        /// </summary>
        [ProtoMember(3)]
        public LightingObjectType LightingObjectType { get; set; }

        #endregion

        #region Orientation

        [ProtoMember(4)]
        public float Orientation { get; set; }

        #endregion

        #region GlideSlope

        /// <summary>
        /// GlideSlope is independent of the Glideslope navaid class; it is just a float on this
        /// record.
        /// </summary>
        [ProtoMember(5)]
        public float GlideSlope { get; set; }

        #endregion

        #region Description

        [ProtoMember(6)]
        public string Description { get; set; }

        #endregion

        #region Position

        /// <summary>
        /// Position has no ProtoMember, so it is never serialized and comes back as the default
        /// vector after loading.
        /// </summary>
        public Vector3 Position { get; set; }

        #endregion
    }

    [ProtoContract]
    public class Viewpoint
    {
        #region Location

        [ProtoMember(1)]
        public Coordinate Location { get; set; }

        #endregion

        #region Altitude

        [ProtoMember(2)]
        public float Altitude { get; set; }

        /// <summary>
        /// Elevation is a read-only alias of Altitude with no ProtoMember, so it is not written
        /// separately and always equals Altitude.
        /// </summary>
        public float Elevation { get { return Altitude; } }

        #endregion

        #region Name

        [ProtoMember(3)]
        public string Name { get; set; }

        #endregion
    }

    [ProtoContract]
    public class RunwayDefinition
    {
        /// <summary>
        /// RunwayEnds is not created here, so it stays null until assigned or read, and LowEnd,
        /// HighEnd and ToString throw until then.
        /// </summary>
        public RunwayDefinition()
        {
        }

        #region Properties
        #region Width

        [ProtoMember(1)]
        public float Width { get; set; }

        #endregion

        #region Runway/Taxiway Surface

        [ProtoMember(2)]
        public SurfaceType Surface { get; set; }
        #endregion

        #region Shoulder Surface

        [ProtoMember(3)]
        public ShoulderSurfaceType ShoulderSurface { get; set; }

        #endregion

        #region HasEdgeLights

        [ProtoMember(4)]
        public bool HasEdgeLights { get; set; }

        #endregion

        #region HasCenterlineLights

        [ProtoMember(5)]
        public bool HasCenterlineLights { get; set; }

        #endregion

        #region End Points

        /// <summary>
        /// Index 0 is the low end and index 1 the high end, as read by LowEnd and HighEnd; entries
        /// past index 1 are stored but never read by this class.
        /// </summary>
        [ProtoMember(6)]
        public RunwayEndDefinition[] RunwayEnds { get; set; }

        #endregion

        #region Elevation

        [ProtoMember(7)]
        public float Elevation { get; set; }

        #endregion

        #region Length

        [ProtoMember(8)]
        public float Length { get; set; }
        #endregion
        #endregion

        #region LowEnd

        /// <summary>
        /// Expects RunwayEnds to hold at least two entries; with fewer, or a null array, this and
        /// HighEnd throw.
        /// </summary>
        public RunwayEndDefinition LowEnd
        {
            get
            {
                // Throws NullReferenceException when RunwayEnds is null and
                // IndexOutOfRangeException when it is empty.
                return RunwayEnds[0];
            }
        }

        #endregion

        #region HighEnd

        public RunwayEndDefinition HighEnd
        {
            get
            {
                return RunwayEnds[1];
            }
        }

        /// <summary>
        /// Primary and Secondary are fixed aliases: Primary is always index 0 and Secondary index
        /// 1, whatever the ends' headings.
        /// </summary>
        public RunwayEndDefinition Primary => LowEnd;
        public RunwayEndDefinition Secondary => HighEnd;

        #endregion

        /// <summary>
        /// Reads both ends, so it fails the same way on a runway without two ends, e.g. "09-27"
        /// needs ends "09" and "27".
        /// </summary>
        public override string ToString()
        {
            // A null end Identifier is rendered as empty by string.Format, so a high end without
            // one gives "09-".
            return string.Format("{0}-{1}", LowEnd.Identifier, HighEnd.Identifier);
        }

    }

    [ProtoContract]
    public class RunwayEndDefinition
    {
        /// <summary>
        /// The end's id in the aviation database and the procedures (indices into the airport's
        /// Procedures) that leave from it and lead to it.
        /// </summary>
        public uint Id { get; set; }
        /// <summary>
        /// Id, Departures and Arrivals have no ProtoMember, so after a protobuf read Id is 0 and
        /// both lists are empty until code fills them. The lists are get-only, so callers add to
        /// them but cannot replace them.
        /// </summary>
        public List<uint> Departures { get; } = new List<uint>();
        public List<uint> Arrivals { get; } = new List<uint>();

        public RunwayEndDefinition()
        {
            // Markers starts empty; Glideslope and Localizer stay null when the end has none.
            this.Markers = new List<Marker>();
        }

        #region Properties
        #region Overrun

        [ProtoMember(1)]
        public float Overrun { get; set; }

        #endregion

        #region DisplacedThreshold

        [ProtoMember(2)]
        public float DisplacedThreshold { get; set; }

        #endregion

        #region Lights

        [ProtoMember(3)]
        public RunwayLightType Lights { get; set; }

        #endregion

        #region Markings

        [ProtoMember(4)]
        public RunwayMarkingType Markings { get; set; }

        #endregion

        #region TouchdownLighting

        [ProtoMember(5)]
        public bool TouchdownLighting { get; set; }

        #endregion

        #region REILType

        [ProtoMember(6)]
        public RunwayEndIdentifierLightType REILType { get; set; }

        #endregion

        #region Location

        /// <summary>
        /// The end's position, stored apart from the runway-level Elevation and Length.
        /// </summary>
        [ProtoMember(7)]
        public Coordinate Location { get; set; }
        #endregion

        #region Identifier

        [ProtoMember(8)]
        public string Identifier { get; set; }

        #endregion

        #region Glideslope

        /// <summary>
        /// Glideslope and Localizer are single objects per end, while Markers holds any number of
        /// Marker records.
        /// </summary>
        [ProtoMember(9)]
        public Glideslope Glideslope { get; set; }

        #endregion

        #region Localizer

        [ProtoMember(10)]
        public Localizer Localizer { get; set; }

        #endregion

        #region Markers

        /// <summary>
        /// protobuf-net appends the markers it reads to the list the constructor made. Assigning
        /// null here leaves code that enumerates Markers open to a NullReferenceException.
        /// </summary>
        [ProtoMember(11)]
        public List<Marker> Markers { get; set; }

        #endregion

        #region Heading

        /// <summary>
        /// Heading is stored per end; nothing here derives it from the two end locations.
        /// </summary>
        [ProtoMember(12)]
        public float Heading { get; set; }

        #endregion
        #endregion
    }

    /// <summary>
    /// Base for the drawing steps of an airspace outline, kept in order in Airspace.Commands.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(1, typeof(PointCommand))]
    [ProtoInclude(2, typeof(ArcCommand))]
    [ProtoInclude(3, typeof(ArcCommand2))]
    [ProtoInclude(4, typeof(CircleCommand))]
    public class AirspaceCommand
    { }

    /// <summary>
    /// The outline is drawn by applying each command in Airspace.Commands in list order, so
    /// reordering the list changes the shape.
    /// </summary>
    [ProtoContract]
    public class PointCommand : AirspaceCommand
    {
        #region Location

        [ProtoMember(1)]
        public Coordinate Location { get; set; }
        #endregion
    }

    /// <summary>
    /// Describes an arc by center, radius and start and end angles, with WindingOrder giving the
    /// direction of travel.
    /// </summary>
    [ProtoContract]
    public class ArcCommand : AirspaceCommand
    {
        #region WindingOrder

        /// <summary>
        /// WindingOrder is declared first but carries tag 5; the tags, not the declaration order,
        /// define the wire layout.
        /// </summary>
        [ProtoMember(5)]
        public WindingOrder WindingOrder { get; set; }

        #endregion

        #region Center

        [ProtoMember(1)]
        public Coordinate Center { get; set; }

        #endregion

        #region Radius

        [ProtoMember(2)]
        public float Radius { get; set; }

        #endregion

        #region StartAngle

        [ProtoMember(3)]
        public float StartAngle { get; set; }

        #endregion

        #region EndAngle

        [ProtoMember(4)]
        public float EndAngle { get; set; }

        #endregion
    }

    /// <summary>
    /// Unlike ArcCommand, this arc is given by a center and two coordinates instead of a radius and
    /// angles, and its WindingOrder uses tag 4.
    /// </summary>
    [ProtoContract]
    public class ArcCommand2 : AirspaceCommand
    {
        #region WindingOrder

        [ProtoMember(4)]
        public WindingOrder WindingOrder { get; set; }

        #endregion

        #region Center

        [ProtoMember(1)]
        public Coordinate Center { get; set; }

        #endregion

        #region Point1

        [ProtoMember(2)]
        public Coordinate Point1 { get; set; }

        #endregion

        #region Point2

        [ProtoMember(3)]
        public Coordinate Point2 { get; set; }

        #endregion
    }

    /// <summary>
    /// A full circle needs only a center and a radius, so it has no winding order.
    /// </summary>
    [ProtoContract]
    public class CircleCommand : AirspaceCommand
    {
        #region Center

        [ProtoMember(1)]
        public Coordinate Center { get; set; }

        #endregion

        #region Radius

        [ProtoMember(2)]
        public float Radius { get; set; }

        #endregion
    }

    [ProtoContract]
    public class Airspace : DataSource
    {
        /// <summary>
        /// Loads the record with the given id through the inherited ReadRecord and returns it typed
        /// as Airspace; any failure handling is left to ReadRecord.
        /// </summary>
        public static Airspace GetById(Alvatec.Framework.DatabaseFilesystem dataSource, uint id)
        {
            return ReadRecord<Airspace>(dataSource, id);
        }

        #region Class

        /// <summary>
        /// Class is declared first but carries tag 7; tags 1 through 9 are all taken in this class.
        /// </summary>
        [ProtoMember(7)]
        public AirspaceClass Class { get; set; }

        #endregion

        #region Name

        [ProtoMember(1)]
        public string Name { get; set; }

        #endregion

        #region Floor

        /// <summary>
        /// Floor and Ceiling are plain ints, and no check keeps Floor at or below Ceiling.
        /// </summary>
        [ProtoMember(2)]
        public int Floor { get; set; }

        #endregion

        #region Ceiling

        [ProtoMember(3)]
        public int Ceiling { get; set; }

        #endregion

        #region Information

        [ProtoMember(4)]
        public string Information { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Holds the base-typed AirspaceCommand, and the ProtoInclude tags on that class let
        /// protobuf-net rebuild each item as its concrete subtype.
        /// </summary>
        [ProtoMember(5)]
        public List<AirspaceCommand> Commands { get; set; }

        #endregion

        #region Bounds

        [ProtoMember(6)]
        public Alvatec.Framework.RectangleF Bounds { get; set; }

        #endregion

        /// <summary>
        /// ID is stored in the record itself as an int, while GetById takes a uint that is passed
        /// straight to ReadRecord.
        /// </summary>
        [ProtoMember(8)]
        public int ID { get; set; }

        /// <summary>
        /// The outline as latitude and longitude pairs in degrees, one after the other.
        /// </summary>
        [ProtoMember(9)]
        public double[] Coordinates { get; set; }

        /// <summary>
        /// Commands and Bounds are set up front so a newly built airspace never exposes null for
        /// them.
        /// </summary>
        public Airspace()
        {
            // protobuf-net appends read commands to this list. A read of field 6 replaces this
            // default Bounds.
            Commands = new List<AirspaceCommand>();
            Bounds = new Alvatec.Framework.RectangleF();
        }

        public override string ToString()
        {
            // Example: Name "Alpha" and Information "Info" give "Alpha (Info)"; a null Information
            // gives "Alpha ()".
            return string.Format("{0} ({1})", Name, Information);
        }

        /// <summary>
        /// Not serialized; only the Bounds computed from these points is written.
        /// </summary>
        List<Microsoft.Xna.Framework.Vector2> boundingPoints = new List<Vector2>();

        /// <summary>
        /// Recomputes the whole box on every add, so adding n points costs O(n²) in total.
        /// </summary>
        internal void AddBoundingPoint(float x, float y)
        {
            // The point is added before recomputing, so the new Bounds already includes it.
            boundingPoints.Add(new Vector2(x, y));
            ComputeBounds();
        }

        /// <summary>
        /// With no points the extremes stay at their float limits, giving a rectangle with negative
        /// width and height. Example: points (1,2) and (4,7) give X 1, Y 2, width 3, height 5.
        /// </summary>
        public void ComputeBounds()
        {
            // The extremes start at the opposite float limits, so the first point replaces all
            // four of them.
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            foreach (var point in boundingPoints)
            {
                minX = Math.Min(minX, point.X);
                maxX = Math.Max(maxX, point.X);
                minY = Math.Min(minY, point.Y);
                maxY = Math.Max(maxY, point.Y);
            }
            // With no points, maxX minus minX is float.MinValue minus float.MaxValue, which
            // overflows to negative infinity for both width and height.
            Bounds = new Alvatec.Framework.RectangleF(minX, minY, maxX - minX, maxY - minY);
        }
    }

    /// <summary>
    /// A plain event payload with no serialization attributes, carrying the emitter's position and
    /// its Frequency.
    /// </summary>
    public class MessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Backing fields with pass-through accessors and no validation; a new instance holds the
        /// zero vector and the default Frequency.
        /// </summary>
        private Vector3 _EmitterPosition;

        public Vector3 EmitterPosition
        {
            get { return _EmitterPosition; }
            set { _EmitterPosition = value; }
        }

        private Frequency _Frequency;

        public Frequency Frequency
        {
            get { return _Frequency; }
            set { _Frequency = value; }
        }
    }
}
