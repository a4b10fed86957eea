/*
 * Key/value configuration delivered as a data contract, where every key and value is a string.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
	[DataContract]
	public class ConfigurationKeyValuePair
    {
		[DataMember]
		public string Key { get; set; }
		[DataMember]
		public string Value { get; set; }
    }

	[DataContract]
	public class GlobalConfiguration
	{
		[DataMember]
		public ConfigurationKeyValuePair[] Configuration { get; set; }

		/// <summary>
		/// Has no DataMember while the class is a DataContract, so contract-based serializers
		/// neither read nor write it.
		/// </summary>
		public bool IsValid { get; set; }
    }
}
