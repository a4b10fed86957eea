/*
 * A protobuf contract for an ATC situation whose member 1 is the array of facility situations,
 * with an empty constructor and one that takes another situation.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public class ATCSituation
    {
        ATCFacilitySituation[] facilities;

        [ProtoMember(1)]
        public ATCFacilitySituation[] Facilities { set { ; } }

        public ATCSituation()
        {
        }

        public ATCSituation(ATCSituation from)
        {
        }
    }
}
