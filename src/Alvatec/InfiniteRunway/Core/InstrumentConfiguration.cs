/*
 * Holds one instrument's settings as a data contract, so a data-contract serializer reads and
 * writes its node names, instrument, index, name, inputs, initial states and group. The runtime
 * handle is kept out of that data. Each property reads and writes its private field with no
 * checks, so null arrays and any index pass through unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
    [DataContract]
    public class InstrumentConfiguration
    {
        /// <summary>
        /// Filled on deserialization; a member absent from the data keeps its default.
        /// </summary>
        private string[] _nodeNames;
        [DataMember]
        public string[] NodeNames { get { return _nodeNames; } set { _nodeNames = value; } }

        private string _instrument;
        [DataMember]
        public string Instrument { get { return _instrument; } set { _instrument = value; } }

        private int _index;
        [DataMember]
        public int Index { get { return _index; } set { _index = value; } }

        private string _name;
        [DataMember]
        public string Name { get { return _name; } set { _name = value; } }

        private string[] _inputs;
        [DataMember]
        public string[] Inputs { get { return _inputs; } set { _inputs = value; } }

        private StateConfiguration[] _initialStates;
        [DataMember]
        public StateConfiguration[] InitialStates { get { return _initialStates; } set { _initialStates = value; } }

        /// <summary>
        /// Marked DataMember although internal, so the serializer still writes and reads it.
        /// </summary>
        private string _group;
        [DataMember]
        internal string Group { get { return _group; } set { _group = value; } }

        /// <summary>
        /// Ignored by the serializer and set-only, so it is assigned from inside this assembly and
        /// never appears in the data.
        /// </summary>
        private InstrumentHandle _handle;
        [IgnoreDataMember]
        internal InstrumentHandle Handle { set { _handle = value; } }
    }
}
