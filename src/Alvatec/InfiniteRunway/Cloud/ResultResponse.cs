/*
 * Wraps a single boolean result, which reads false until it is set.
 */
namespace Alvatec.InfiniteRunway.Cloud
{
    public class ResultResponse
    {
        public bool result { get; set; }
    }
}
