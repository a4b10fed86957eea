/*
 * Path node kinds, 111 to 116, paired as plain and Bezier variants for ordinary, loop-closing and
 * terminating nodes.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public enum NodeType
    {
        [ProtoEnum]
        Node = 111,
        [ProtoEnum]
        BezierNode = 112,
        [ProtoEnum]
        ImplicitLoopCloseNode = 113,
        [ProtoEnum]
        BezierImplicitLoopCloseNode = 114,
        [ProtoEnum]
        TerminatingNode = 115,
        [ProtoEnum]
        TerminatingBezierNode = 116,
    }
}
