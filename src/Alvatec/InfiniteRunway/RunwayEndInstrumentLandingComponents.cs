/*
 * Struct pairing a Glideslope and a Localizer, serialized as protobuf fields 1 and 2 and labelled
 * through PropertyName attributes.
 */
using Alvatec.Framework;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
  [ProtoContract]
  public struct RunwayEndInstrumentLandingComponents
  {
    [ProtoMember(1)]
    [Alvatec.Framework.Utils.PropertyName("Glideslope", "", 0)]
    public Glideslope Glideslope { get; set; }

    [ProtoMember(2)]
    [Alvatec.Framework.Utils.PropertyName("Localizer", "", 0)]
    public Localizer Localizer { get; set; }
  }
}
