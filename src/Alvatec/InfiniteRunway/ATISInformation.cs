/*
 * Holds a private information string behind a write-only Information property.
 */
namespace Alvatec.InfiniteRunway
{
    public class ATISInformation
    {
        private string information;
        public string Information
        {
            set
            {
            }
        }
    }
}
