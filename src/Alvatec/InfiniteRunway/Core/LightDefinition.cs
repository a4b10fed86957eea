/*
 * Data contract whose only serialized member is a light definition's type.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
    [DataContract]
    public class LightDefinition
    {
        private LightDefinitionType _type;
        [DataMember]
        public LightDefinitionType Type { get { return _type; } set { _type = value; } }
    }
}
