/*
 * Carries one message with its emitter and frequency as a data contract deriving from APIResponse.
 * Each property is a plain read/write wrapper over its private field, so the serializer reads and
 * writes the fields through these accessors.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alvatec.PRIRETRO
{
	[DataContract]
	public class APIATCMessage : APIResponse
	{
		private bool received;
		private string emitterUserName;
		private string emitterCallsign;
		private string message;
		private string synthesizableMessage;
		private string frequencyName;
		private Guid emitterID;
		private Guid frequencyID;

		/// <summary>
		/// DataMember sets no Name, so the serialized key is the property name, and renaming any of
		/// these properties changes the wire format for whoever reads it.
		/// </summary>
		[DataMember]
		public bool Received {
			get { return received; }
			// NoInlining keeps each setter as its own call frame, so it shows up separately in
			// stack traces and profilers.
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
				received = value;
			}
		}

		/// <summary>
		/// If it is never set, this Guid stays Guid.Empty rather than null, and the same holds for
		/// FrequencyID.
		/// </summary>
		[DataMember]
		public Guid EmitterID {
			get { return emitterID; }
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
				emitterID = value;
			}
		}

		[DataMember]
		public string EmitterUserName {
			get { return emitterUserName; }
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
				emitterUserName = value;
			}
		}

		[DataMember]
		public string EmitterCallsign {
			get { return emitterCallsign; }
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
				emitterCallsign = value;
			}
		}

		[DataMember]
		public string Message {
			get { return message; }
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
				message = value;
			}
		}

		[DataMember]
		public string SynthesizableMessage {
			get { return synthesizableMessage; }
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
				synthesizableMessage = value;
			}
		}

		[DataMember]
		public Guid FrequencyID {
			get { return frequencyID; }
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
				frequencyID = value;
			}
		}

		[DataMember]
		public string FrequencyName {
			get { return frequencyName; }
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
				frequencyName = value;
			}
		}
	}
}
