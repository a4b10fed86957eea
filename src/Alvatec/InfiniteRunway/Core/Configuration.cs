/*
 * Plain data classes for configuration: a wing holds parts, and each part holds lift parameters.
 * The data-contract classes describe lights and instruments, with initial states kept as name and
 * value strings. Each wrapper's Name is marked CanShow = false and is returned by ToString.
 */
using Alvatec.Framework.Utils;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Core.XPFlightModel;
using SXPFlightModel;
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
    public class TestNested
    {
        [PropertyName("Value")]
        public string Name { get; set; }
    }

    /// <summary>
    /// A wing owns its parts, and each part owns its PartLiftParameters, giving a wing, part,
    /// parameters tree.
    /// </summary>
    public class WingWrapper
    {
        public PartWrapper[] Parts { get; set; }
        [PropertyName(CanShow = false)]
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
    public class PartWrapper
    {
        public PartLiftParameters[] Parameters { get; set; }

        [PropertyName(CanShow = false)]
        public string Name { get; set; }

        public override string ToString()
        {
            // ToString returns Name, so the object prints as its name, or null when unset.
            return Name;
        }
    }

    [DataContract]
    public class LightDefinition
    {
        [DataMember]
        public LightDefinitionType Type { get; set; }


    }



    [DataContract]
    public class InstrumentConfiguration
    {
        [DataMember]
        public string[] NodeNames { get; set; }
        [DataMember]
        public string Instrument { get; set; }
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string[] Inputs { get; set; }
        [DataMember]
        public StateConfiguration[] InitialStates { get; set; }
        [DataMember]
        public string Group { get; internal set; }

        /// <summary>
        /// Handle is left out of serialized data, so after deserialization it stays at its default
        /// until code in this assembly sets it.
        /// </summary>
        [IgnoreDataMember]
        public InstrumentHandle Handle { get; internal set; }

    }

    [DataContract]
    public class StateConfiguration
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Value { get; set; }
    }

}
