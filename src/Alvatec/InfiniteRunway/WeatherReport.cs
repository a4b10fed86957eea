/*
 * Defines an airport weather report message that derives from PacketBase and carries cloud layers
 * of floor, ceiling and coverage. Members tagged with both DataMember and a ProtoMember number
 * form the wire contract for DataContract and protobuf-net serialization, while the rest exist
 * only in memory. A flight-rule category is derived from Visibility whenever Status is Available.
 */
using System;
using System.Runtime.Serialization;
using RenleLix.Cloud.Multiplayer.Shared;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
  [DataContract]
  [ProtoContract]
  public class CloudLayer
  {
    /// <summary>
    /// Each ProtoMember number identifies its value in protobuf output, so renumbering breaks
    /// reading data written earlier.
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    public int Floor { get; set; }
    [DataMember]
    [ProtoMember(2)]
    public int Ceiling { get; set; }
    [DataMember]
    [ProtoMember(3)]
    public CloudCoverage Coverage { get; set; }
  }
  [DataContract]
  [ProtoContract]
  public class WeatherReport: PacketBase {

    [DataMember]
    [ProtoMember(1)]
    public string ICAO { get; set; }
    [DataMember]
    [ProtoMember(2)]
    public float Temperature { get; set; }
    [DataMember]
    [ProtoMember(3)]
    public float DewPoint { get; set; }
    [DataMember]
    [ProtoMember(4)]
    public short WindDirection { get; set; }
    [DataMember]
    [ProtoMember(5)]
    public short WindSpeed { get; set; }
    [DataMember]
    [ProtoMember(6)]
    public short WindGust { get; set; }
    [DataMember]
    [ProtoMember(7)]
    public float Altimeter { get; set; }
    [DataMember]
    [ProtoMember(8)]
    public float Visibility { get; set; }
    [DataMember]
    [ProtoMember(9)]
    public string RawData { get; set; }
    [DataMember]
    [ProtoMember(10)]
    public DateTime ReportTimeUTC { get; set; }
    [DataMember]
    [ProtoMember(12)]
    public string RawTAF { get; set; }
    [DataMember]
    [ProtoMember(13)]
    public bool NoWindInformation {
      get; set;
    }
    /// <summary>
    /// Having no DataMember or ProtoMember tag, both layer arrays and the variable-wind values
    /// below are left out by these opt-in serializers.
    /// </summary>
    public CloudLayer[] CloudLayers { get; set; }

    public WeatherLayer[] WeatherLayers {
      get; set;
    }

    [ProtoIgnore]
    [IgnoreDataMember]
    public WeatherReportStatus Status { get; set; }
    WeatherFlightRule weatherFlightRule;
    [ProtoIgnore]
    [IgnoreDataMember]
    public WeatherFlightRule WeatherFlightRule {
      // While Status is Available, each read recomputes the category and overwrites any set value:
      // visibility 2000 gives IFR, 3000 gives MVFR and 5000 gives VFR. Otherwise the last stored
      // value is returned.
      get {
        if (Status == WeatherReportStatus.Available) {
          if (Visibility <= 2000) {
            weatherFlightRule = WeatherFlightRule.IFR;
          } else if (Visibility < 5000) {
            weatherFlightRule = WeatherFlightRule.MVFR;
          } else {
            weatherFlightRule = WeatherFlightRule.VFR;
          }
        }
        return weatherFlightRule; }
      set {
        weatherFlightRule = value;
      }
    }
    public bool VariableWinds { get; set; }
    public float VariableWindsStartDirection { get; set; }
    public float VariableWindsEndDirection { get; set; }
  }
}
