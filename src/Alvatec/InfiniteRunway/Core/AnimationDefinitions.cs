/*
 * Holds a serializable description of an animation: its type, the node names it drives and a time
 * multiplier, each tagged for both data-contract and protobuf serialization under fixed member
 * numbers 1 to 3.
 */
using ProtoBuf;
using System.Runtime.Serialization;
namespace Alvatec.InfiniteRunway.Core
{
    [DataContract]
    [ProtoContract]
	public class AnimationDefinitions
	{
		AnimationType animationType;
		string[] nodes;

        protected float timeMultiplier;

        #region Public properties

        /// <summary>
        /// Protobuf identifies fields by these member numbers, so renumbering them makes data
        /// written earlier read into the wrong fields.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public AnimationType AnimationType { get => animationType; set => animationType = value; }

        [DataMember]
        [ProtoMember(2)]
        public string[] Nodes { get => nodes; set => nodes = value; }

        [DataMember]
        [ProtoMember(3)]
        public float TimeMultiplier { get => timeMultiplier; set => timeMultiplier = value; }

        /// <summary>
        /// The model animation made from this definition.
        /// </summary>
        public int ID { get; set; } = -1;

        #endregion
    }
}
