/*
 * Describes one cockpit control as a data contract. Members marked DataMember are written to and
 * read from serialized data. Members marked IgnoreDataMember hold runtime state, such as the
 * animation binding, state handle and current and target values, and are never serialized. Many
 * members pair a public setter with a private getter, or a public getter with an internal setter,
 * so outside code can set some values it cannot read back and read others it cannot change.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// DataContract makes serialization opt-in: a new property without DataMember is neither saved
    /// nor restored.
    /// </summary>
    [DataContract]
    public class CockpitUIItem {
        [DataMember] public string Name { get; set; }
        [DataMember] public string NodeName { get; set; }
        [DataMember] public string[] NodeNames { get; set; }
        [DataMember] public float MaxValue { get; set; }
        [DataMember] public string UIName { get; set; }
        [DataMember] public string UIGroup { get; set; }
        [DataMember] public string UIType { get; set; }
        [DataMember] public string[] UIValues { get; set; }
        [DataMember] public string[] UIFlyoutValues { get; set; }
        [DataMember] public string[] UIShortValues { get; internal set; }
        [DataMember] public float MinValue { get; internal set; }

        /// <summary>
        /// Because these members are ignored, a freshly deserialized item holds their default
        /// values until code assigns them.
        /// </summary>
        [IgnoreDataMember] public AnimationBinding Binding { private get; set; }
        [IgnoreDataMember] public StateHandle StateHandle { private get; set; }
        /// <summary>
        /// DataContractSerializer can read non-public getters of DataMember properties, so values
        /// with a private get like this one still serialize.
        /// </summary>
        [DataMember] public BindingType BindingType { private get; set; }
        [DataMember] public string BindingName { private get; set; }
        /// <summary>
        /// TargetValue and CurrentValue can be read anywhere but set only within this assembly, and
        /// they are not saved.
        /// </summary>
        [IgnoreDataMember] public float TargetValue { get; internal set; }
        [IgnoreDataMember] public float CurrentValue { get; internal set; }
        [IgnoreDataMember] public int AnimationIndex { private get; set; }
        [IgnoreDataMember] public BindingOperation BindingOperation { private get; set; }
        [DataMember] public string Operation { private get; set; }
        [DataMember] public float OperationValue { get; internal set; }
        [DataMember] public float[] InputValues { get; internal set; }
        [DataMember] public float[] AnimValues { get; internal set; }
        [DataMember] public bool Interpolate { get; internal set; }
        [DataMember] public bool IsReel { get; internal set; }
        [DataMember] public float InterpolationSpeed { get; internal set; }
        [IgnoreDataMember] public DisplayUnits Units { private get; set; }
        [DataMember] public string DisplayUnits { private get; set; }
        [DataMember] public short SystemIndex { private get; set; }
        /// <summary>
        /// A reference type marked IgnoreDataMember, so after deserialization this list stays null
        /// until assigned.
        /// </summary>
        [IgnoreDataMember] public List<int> UberConfigurationIndices { get; internal set; }
        [DataMember] public string Group { private get; set; }
    }
}
