/*
 * Reports the app's state as a data contract deriving from APIResponse: app and API versions,
 * logged-in user, display width and height as integers, device name, app state and play mode.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway;

namespace Alvatec.PRIRETRO
{
	[DataContract]
	public class PRIRETROStatus : APIResponse
	{
		/// <summary>
		/// Strings default to null, and DataContractSerializer writes null members unless
		/// EmitDefaultValue is false, which none of these members set.
		/// </summary>
		private String appVersion;
		private String apiVersion;
		private String loggedInUser;
		private int displayWidth;
		private int displayHeight;
		private String deviceName;
		private String appState;
		private String playMode;

		/// <summary>
		/// DataMember sets no Name, so the members are serialized under the property names, such as
		/// AppVersion and ApiVersion.
		/// </summary>
		[DataMember]
		public string AppVersion {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public String ApiVersion {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public String LoggedInUser {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public int DisplayWidth {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public int DisplayHeight {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public String DeviceName {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public String AppState {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public String PlayMode {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}
	}
}
