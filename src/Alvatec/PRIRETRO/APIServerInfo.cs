/*
 * Describes one reachable server as a data contract: its addresses, port, device, version, state,
 * aircraft and livery strings. Unlike the response types, it does not derive from APIResponse.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.PRIRETRO
{
	[DataContractAttribute]
	public class APIServerInfo
	{
		/// <summary>
		/// This is an array, so one server can be listed under several addresses that all share the
		/// single Port.
		/// </summary>
		private String[] addresses;
		private int port;
		private String deviceId;
		private String version;
		private String deviceName;
		private String state;
		private String aircraft;
		private String livery;

		[DataMemberAttribute]
		public String[] Addresses {
			get { return addresses; }
			set { addresses = value; }
		}

		[DataMemberAttribute]
		public int Port {
			get { return port; }
			set { port = value; }
		}

		/// <summary>
		/// The property is internal but marked DataMember, so DataContractSerializer still includes
		/// it in the contract; the visibility only limits code outside the assembly.
		/// </summary>
		[DataMemberAttribute]
		internal String DeviceID {
			get { return deviceId; }
			set { deviceId = value; }
		}

		[DataMemberAttribute]
		internal String Version {
			get { return version; }
			set { version = value; }
		}

		[DataMemberAttribute]
		internal String DeviceName {
			get { return deviceName; }
			set { deviceName = value; }
		}

		/// <summary>
		/// It carries no DataMember, so it is never serialized and exists only on the local object.
		/// </summary>
		internal DateTime LastUpdated { get; set; }

		[DataMemberAttribute]
		internal String State {
			get { return state; }
			set { state = value; }
		}

		[DataMemberAttribute]
		internal String Aircraft {
			get { return aircraft; }
			set { aircraft = value; }
		}

		[DataMemberAttribute]
		internal String Livery {
			get { return livery; }
			set { livery = value; }
		}
	}
}
