/*
 * Describes an aircraft as a data contract deriving from APIResponse: its flap configurations,
 * spoiler type, whether it has an autopilot, and its engine and fuel tank counts.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway;

namespace Alvatec.PRIRETRO
{
	[DataContract]
	public class APIAircraftInfo : APIResponse
	{
		private FlapsConfiguration[] flapsConfiguration;
		private string name;
		private bool hasAutopilot;
		private SpoilerType spoilerType;
		private int engineCount;
		private int fuelTankCount;

		/// <summary>
		/// DataMember sets no Name, so the serialized key is the property name itself, here
		/// FlapsConfiguration.
		/// </summary>
		[DataMember]
		public FlapsConfiguration[] FlapsConfiguration {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public String Name {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public bool HasAutopilot {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public SpoilerType SpoilerType {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public int EngineCount {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public int FuelTankCount {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}
	}
}
