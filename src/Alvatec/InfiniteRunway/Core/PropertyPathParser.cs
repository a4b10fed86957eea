/*
 * Declares a parser type that has only a parameterless constructor.
 */
using Alvatec.Framework.Vars;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public class PropertyPathParser
    {
        public PropertyPathParser()
        {
            
        }
    }
}
