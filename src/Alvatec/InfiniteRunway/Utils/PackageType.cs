/*
 * Package kinds with explicit values 0 to 4. Each member is marked for data-contract
 * serialization, so it can be written and read through that contract.
 */
using System.IO.Compression;
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway.Utils;

namespace Alvatec.InfiniteRunway.Utils
{
	[DataContract]
	public enum PackageType
	{
		[EnumMember]
		Aircraft = 0,
		[EnumMember]
		Scenery = 1,
		[EnumMember]
		Mission = 2,
		[EnumMember]
		Sound = 3,
		[EnumMember]
		AircraftConfiguration = 4,
	}
}
