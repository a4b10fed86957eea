using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A back buffer size in pixels.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class Resolution
    {
        /// <summary>
        /// The percentage each side of the 1280 x 720 design size stands for.
        /// </summary>
        public static readonly Dictionary<int, int> baseResolution = new Dictionary<int, int> { [1280] = 100, [720] = 100 };

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public int Width { get; set; }

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public int Height { get; set; }

        public Resolution()
        {
        }

        public Resolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The most multisampling samples offered at the given render scale: 4, which every OpenGL
        /// driver supports.
        /// </summary>
        public static int MaxMultisampling(float scale)
        {
            return 4;
        }
    }
}
