/*
 * Sources: NAV1 to NAV4 are 0 to 3, ADF1 is 4, ADF2 is 5 and GPS is 6.
 */
namespace Alvatec.InfiniteRunway {
    public enum NavSource {
        NAV1, NAV2, NAV3, NAV4, ADF1, ADF2, GPS
    }
}
