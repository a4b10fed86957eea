/*
 * Serializable record pairing aircraft type strings with a float offset, exposed to protobuf, data
 * contracts and PropertyName labels.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
  [ProtoContract]
  [DataContract]
  public class GateStop
  {
    [ProtoMember(1)]
    [DataMember]
    [Alvatec.Framework.Utils.PropertyName("Aircraft Types", "", 1)]
    public string[] Types { get; set; }

    [ProtoMember(2)]
    [DataMember]
    [Alvatec.Framework.Utils.PropertyName("Offset", "", 1)]
    public float Offset { get; set; }

    public GateStop()
    {
    }
  }
}
