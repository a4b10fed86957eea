/*
 * Holds a single settable text value and has no logic.
 */
namespace Alvatec.InfiniteRunway
{
    public class ATISInformation
    {
        public string Information { get; set; }
    }
}
