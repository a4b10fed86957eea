/*
 * Describes radio frequencies by type, position, integer frequency value, identifier and facility
 * code. APIFrequencyInfoList wraps an array of them as an APIResponse payload.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway;

namespace Alvatec.PRIRETRO
{
	/// <summary>
	/// This class is not an APIResponse itself; it travels as an element of
	/// APIFrequencyInfoList.Frequencies.
	/// </summary>
	[DataContract]
	public class APIFrequencyInfo
	{
		private string type;
		private double longitude;
		private double latitude;
		/// <summary>
		/// The value is stored as an int rather than a floating-point number, so it has no
		/// fractional part.
		/// </summary>
		private int integerFrequency;
		private string facilityCode;

		[DataMember]
		public string Type {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public double Longitude {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public double Latitude {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public int IntegerFrequency {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public Guid FrequencyID {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public String FacilityCode {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}
	}

	[DataContract]
	public class APIFrequencyInfoList : APIResponse
	{
		private APIFrequencyInfo[] frequencies;

		[DataMember]
		public APIFrequencyInfo[] Frequencies {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}
	}
}
