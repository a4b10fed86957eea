/*
 * Pairs an ATC entity type with its list of reason strings.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    public class ReportingReasonGroup
    {
        public ATCEntityType Type { get; set; }

        public string[] Reasons { get; set; }
    }
}
