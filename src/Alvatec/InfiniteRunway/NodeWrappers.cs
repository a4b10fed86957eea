/*
 * Plain data holders for scene nodes and special actions. The node wrappers carry a node's index,
 * LOD index, transform and a free tag, with engine-specific flags added on top. The special action
 * group, item and animation types are DataContract types that serialize their DataMember
 * properties, while runtime-only values stay out of the data.
 */
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    public class NodeWrapper
    {
        /// <summary>
        /// Starts at -1, so a wrapper with no assigned index can be told apart from node 0.
        /// </summary>
        public int NodeIndex { get; set; } = -1;

        public object Tag { get; set; }
        public int LODIndex { get; internal set; }

        public Matrix NodeTransform { get; set; }
    }

    public class EngineNodeWrapper : NodeWrapper
    {
        public EngineNodeType NodeType;

        public bool IsTransparent { get; set; }
        public bool IsCockpit { get; set; }

        /// <summary>
        /// Defaults to (0, 0, 1) unless replaced.
        /// </summary>
        public Vector3 RotationAxis = Vector3.UnitZ;
    }


    [DataContract]
    public class SpecialActionGroup
    {
        [DataMember]
        public string Name { get; internal set; }

        [DataMember]
        public SpecialActionItem[] Actions { get; internal set; }

        /// <summary>
        /// Runtime cursor that is left out of serialization, so a deserialized group reads 0 here.
        /// </summary>
        [IgnoreDataMember]
        public int CurrentIndex { get; set; }
    }

    [DataContract]
    public class SpecialActionItem
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public float Position { get; set; }

        [DataMember]
        public int AnimationIndex { get; set; }

        [DataMember]
        public string[] AnimationGroups { get; set; }

        [DataMember]
        public string[] Requirements { get; set; }

        [DataMember]
        public int ActionID { get; set; }

        [DataMember]
        public bool Repeat { get; set; }

        [DataMember]
        public string[] ObjectGroups { get; set; }
    }


    [DataContract]
    public class SpecialActionAnimation
    {
        [DataMember]
        public string[] NodeNames { get; set; }

        [DataMember]
        public float TimeMultiplier { get; set; }

        /// <summary>
        /// Has no DataMember in a DataContract class, so it is not serialized, and only this
        /// assembly can set it.
        /// </summary>
        public int AnimationID { get; internal set; }
    }
}
