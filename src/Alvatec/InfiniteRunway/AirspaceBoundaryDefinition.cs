/*
 * Serializable airspace boundary record holding a latitude/longitude pair, the Arc latitude,
 * longitude, distance and bearing, a BoundaryViaType and an End flag. Protobuf reads members by
 * their tags 1 to 8, so renumbering them breaks existing data.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
  [ProtoContract]
  [DataContract]
  public class AirspaceBoundaryDefinition
  {
    [ProtoMember(1)]
    [DataMember]
    public double Latitude { get; set; }

    [ProtoMember(2)]
    [DataMember]
    public double Longitude { get; set; }

    [ProtoMember(3)]
    [DataMember]
    public double ArcLatitude { get; set; }

    [ProtoMember(4)]
    [DataMember]
    public double ArcLongitude { get; set; }

    [ProtoMember(5)]
    [DataMember]
    public float ArcDistance { get; set; }

    [ProtoMember(6)]
    [DataMember]
    public float ArcBearing { get; set; }

    [ProtoMember(7)]
    [DataMember]
    public BoundaryViaType BoundaryType { get; set; }

    [ProtoMember(8)]
    [DataMember]
    public bool End { get; set; }
  }
}
