/*
 * Holds fixed string identifiers for subscription and access items as public constants, one per
 * item, with no state or behaviour; callers use these exact strings.
 */
namespace Alvatec.InfiniteRunway
{
	public class Subscriptions
	{		
		/// <summary>
		/// Each value is a compile-time const, so callers embed it when built and must be rebuilt
		/// after any change.
		/// </summary>
		public const string OneMonthFullAccess = 		"item8ad4638a1a0545ee946ccadd2f468460";
        public const string Beta = 						"item6f5336984cdf419ba8f20b3929b003fa";
        public const string YearlyFullAccess = 			"item8948881879e2458e92f767259895e9a5";
        public const string OneMonthBasic = 			"item7b11746140774073b83b3914dce30fdd";
        /// <summary>
        /// Consumable and Sub variants hold values distinct from their similarly named
        /// counterparts, so callers must pick the exact constant.
        /// </summary>
        public const string YearlyFullAccessConsumable ="item8e4f54ca00fe492aae8cc4d3a3ea745e";
        public const string OneMonthBasicConsumable = 	"itemd06f3cf0134f43acb7f754a3eb47c082";
        public const string SixMonthsPro = 				"item0418d43860ed4a00ac60423bd0213ee7";
		public const string OneMonthPro = 				"itema27cdb3ba7c74d6b804fe06f912deb0a";
		public const string YearPro = 					"iteme8d3f08c69d44a6dbedda7be8b4610b5";
		public const string SixMonthsProSub = 			"item0f00a6fd496c4fd48d06d284c2eecd4b";
		public const string OneMonthProSub = 			"item2ed1852beba343158fa0d0eee3a0d64c";
		public const string YearProSub = 				"item49f73910946a42929f92c6ba2f1efcf5";
	}
}
