/*
 * Base type for API connections; its Dispose does nothing, and APITCPConnection overrides it.
 */
using System;

namespace Alvatec.InfiniteRunway
{
    public class APIConnection : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}
