using Alvatec.Framework.Sim;
using Alvatec.Logging;

namespace Alvatec.InfiniteRunway.Core
{
    public class PropertyPathParser
    {
        public PropertyPathParser()
        {
            
        }
    }
}
