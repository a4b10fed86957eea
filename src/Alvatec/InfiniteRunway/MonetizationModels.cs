/*
 * Defines store product keys for subscription tiers as string constants, each the text "item"
 * followed by 32 hexadecimal digits. Only the monthly pro subscription key is also turned into a
 * Guid. That happens when the class is first initialized, by dropping the four-character prefix.
 */
namespace Alvatec.InfiniteRunway
{
    public class UserGroups
    {
    }
    public class Subscriptions
    {
        public const string OneMonthFullAccess = "item8ad4638a1a0545ee946ccadd2f468460";
        public const string Beta = "item6f5336984cdf419ba8f20b3929b003fa";
        public const string YearlyFullAccess = "item8948881879e2458e92f767259895e9a5";
        public const string OneMonthBasic = "item7b11746140774073b83b3914dce30fdd";
        public const string YearlyFullAccessConsumable = "item8e4f54ca00fe492aae8cc4d3a3ea745e";
        public const string OneMonthBasicConsumable = "itemd06f3cf0134f43acb7f754a3eb47c082";

        public const string SixMonthsPro = "item0418d43860ed4a00ac60423bd0213ee7";
        public const string OneMonthPro = "itema27cdb3ba7c74d6b804fe06f912deb0a";
        public const string YearPro = "iteme8d3f08c69d44a6dbedda7be8b4610b5";
        public const string SixMonthsProSub = "item0f00a6fd496c4fd48d06d284c2eecd4b";
        /// <summary>
        /// If this key changes, it must keep the four-character prefix and 32 hex digits after it.
        /// Otherwise the Guid parse throws and the whole class fails to initialize.
        /// </summary>
        public const string OneMonthProSub = "item2ed1852beba343158fa0d0eee3a0d64c";
        public const string YearProSub = "item49f73910946a42929f92c6ba2f1efcf5";
        /// <summary>
        /// The store's id of the monthly pro subscription: the hexadecimal part of its key.
        /// </summary>
        public static readonly System.Guid OneMonthProSubID = new System.Guid(OneMonthProSub.Substring(4));
    }
}
