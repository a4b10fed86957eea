/*
 * Maps a content manifest with report reasons, callsigns, tips and regions onto one internal data
 * contract. Each member is bound to a lower-case key through DataMember's Name.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Utils;

namespace Alvatec.RenleLix.Utils.Download_Manager
{
	[DataContract]
	class ContentManifest
	{
		[DataMember(Name = "reportReasons")]
		public ReportReason[] ReportReasons {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		ReportReason[] reportReasons;

		[DataMember(Name = "callsigns")]
		public CallsignManifest Callsigns {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		CallsignManifest callsigns;

		[DataMember(Name = "tips")]
		public string[] Tips {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		string[] tips;

		/// <summary>
		/// The key "regions" differs from the property name RegionList. Renaming the property
		/// leaves the format unchanged, but changing Name means existing manifests no longer map
		/// onto it.
		/// </summary>
		[DataMember(Name = "regions")]
		public RegionInfo[] RegionList {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		RegionInfo[] regionList;
	}
}
