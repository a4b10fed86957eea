using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alvatec.PRIRETRO
{
	/// <summary>
	/// One controller or pilot transmission relayed to the device. Received tells incoming messages
	/// apart from ones this user sent.
	/// </summary>
	[DataContract]
	public class APIATCMessage : APIResponse
	{
		private bool received;
		private string emitterUserName;
		private string emitterCallsign;
		private string message;
		private string synthesizableMessage;
		private string frequencyName;

		[DataMember]
		public bool Received {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		/// <summary>
		/// This is a Guid, so clients can tell apart senders that share a callsign or user name.
		/// </summary>
		[DataMember]
		public Guid EmitterID {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public string EmitterUserName {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public string EmitterCallsign {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public string Message {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		/// <summary>
		/// This is kept separate from Message, so text meant for speech can differ from the
		/// displayed text.
		/// </summary>
		[DataMember]
		public string SynthesizableMessage {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		/// <summary>
		/// This matches APIFrequencyInfo.FrequencyID, which ties the message to a frequency in the
		/// list response.
		/// </summary>
		[DataMember]
		public Guid FrequencyID {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public string FrequencyName {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}
	}
}
