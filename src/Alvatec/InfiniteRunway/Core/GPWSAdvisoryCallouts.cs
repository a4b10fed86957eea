/*
 * Advisory height callouts. None is 0 and the default.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum GPWSAdvisoryCallouts
    {
        None,
        /// <summary>
        /// Values are positions, not heights: Ten is 1 and OneThousand is 11.
        /// </summary>
        Ten,
        Twenty,
        Thirty,
        Forty,
        Fifty,
        OneHundred,
        TwoHundred,
        ThreeHundred,
        FourHundred,
        FiveHundred,
        OneThousand,
        TwentyFiveHundred
    }
}
