/*
 * Lists the surfaces a runway shoulder can have, as a protobuf-serializable enum.
 */
namespace Alvatec.InfiniteRunway
{
	using ProtoBuf;

	[ProtoContract]
    public enum ShoulderSurfaceType
    {
		/// <summary>None.</summary>
		[ProtoEnum]
		NoSurface = 0,
        /// <summary>Asphalt.</summary>
		[ProtoEnum]
		Asphalt = 1,
		/// <summary>Concrete.</summary>
		[ProtoEnum]
		Concrete = 2,
		/// <summary>
		/// Alias of NoSurface, sharing value 0.
		/// </summary>
		[ProtoEnum]
		None = NoSurface,
    }
}
