/*
 * Name and value pair, both plain strings, serialized as a data contract and used as an
 * instrument's initial states.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
    [DataContract]
    public class StateConfiguration
    {
        private string _name;
        [DataMember]
        public string Name { get { return _name; } set { _name = value; } }

        private string _value;
        [DataMember]
        public string Value { get { return _value; } set { _value = value; } }
    }
}
