/*
 * Stores a float rectangle as position plus size, derives its right and bottom edges, and carries
 * protobuf-net field numbers so it can be serialized.
 */
using ProtoBuf;

namespace Alvatec.Framework
{
    /// <summary>
    /// Single-precision counterpart of XNA's Rectangle: X/Y is the Left/Top corner.
    /// </summary>
    [ProtoContract]
    public struct RectangleF
    {
        /// <summary>
        /// The ProtoMember numbers are the field tags written to the wire, so renumbering them
        /// breaks reading data saved earlier.
        /// </summary>
        [ProtoMember(1)]
        public float X;
        [ProtoMember(2)]
        public float Y;
        [ProtoMember(3)]
        public float Width;
        [ProtoMember(4)]
        public float Height;

        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float Left { get { return X; } }

        public float Right { get { return X + Width; } }

        public float Top { get { return Y; } }

        public float Bottom { get { return Y + Height; } }
    }
}
