using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// One named state value; both parts are stored as strings.
    /// </summary>
    [DataContract]
    public class StateConfiguration
    {
        private string _name;
        [DataMember]
        public string Name { set { _name = value; } }

        private string _value;
        [DataMember]
        public string Value { set { _value = value; } }
    }
}
