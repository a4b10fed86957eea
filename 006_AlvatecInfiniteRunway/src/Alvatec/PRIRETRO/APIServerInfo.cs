using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Alvatec.RenleLix.Framework.Platform;
using Alvatec.RenleLix.planner_api;
using Alvatec.RenleLix.State_Engine;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Flight_Plan;
using Alvatec.InfiniteRunway.Framework.Logging;
using Alvatec.InfiniteRunway.Instructor;
using Alvatec.InfiniteRunway.Logbook;
using Alvatec.InfiniteRunway.Multiplayer;
using Alvatec.InfiniteRunway.Network;
using Alvatec.InfiniteRunway.Services;
using Alvatec.InfiniteRunway.Services.Apps;
using Instructor;

namespace Alvatec.PRIRETRO
{
	/// <summary>
	/// Describes this app instance to a connecting device. DataContractSerializer also writes the
	/// internal members marked DataMember, so they are part of the wire format despite their access
	/// level.
	/// </summary>
	[DataContractAttribute]
	public class APIServerInfo
	{
		private String[] addresses;
		private int port;
		private String deviceId;
		private String version;
		private String deviceName;
		private String state;
		private String aircraft;
		private String livery;

		/// <summary>
		/// This is an array because a device can be reachable on more than one local address, and a
		/// client may try each one.
		/// </summary>
		[DataMemberAttribute]
		public String[] Addresses {
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMemberAttribute]
		public int Port {
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMemberAttribute]
		internal String DeviceID {
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMemberAttribute]
		internal String Version {
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMemberAttribute]
		internal String DeviceName {
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
			}
		}

		/// <summary>
		/// This has no DataMember, so it is never sent. It stays local bookkeeping on the side that
		/// holds this object.
		/// </summary>
		internal DateTime LastUpdated {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		/// <summary>
		/// State, Aircraft and Livery are plain strings on the wire. Clients compare the text, so
		/// changing a value's spelling is a protocol change.
		/// </summary>
		[DataMemberAttribute]
		internal String State {
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMemberAttribute]
		internal String Aircraft {
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMemberAttribute]
		internal String Livery {
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
			}
		}
	}
}
