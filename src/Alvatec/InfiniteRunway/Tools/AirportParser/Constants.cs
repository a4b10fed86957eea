/*
 * Integer row codes that airport data rows are matched against. The frequency kinds take the
 * contiguous range 50 to 56. The pavement, line and boundary starts take 110, 120 and 130, and
 * 1301 is a separate four-digit code.
 */
namespace Alvatec.InfiniteRunway.Tools.AirportParser
{
    /// <summary>
    /// Row codes of the airport data files.
    /// </summary>
    public static class Constants
    {
        public const int CodeMiscFrequency = 50;
        public const int CodeUnicomFrequency = 51;
        public const int CodeClearanceDeliveryFrequency = 52;
        public const int CodeGroundFrequency = 53;
        public const int CodeTowerFrequency = 54;
        public const int CodeApproachFrequency = 55;
        public const int CodeDepartureFrequency = 56;
        public const int CodePavementStart = 110;
        public const int CodeLineStart = 120;
        public const int CodeBoundaryStart = 130;
        public const int codeStartLocationMeta = 1301;
    }
}
