/*
 * Declares the data-contract types used to describe models for serialization. They cover per-model
 * settings (group, path, radius, shadow sizing, textures, animations and visible groups), named
 * animation definitions, and bundles that place several models with an offset, orientation and
 * scale. A path is also paired with a model array. Only members marked DataMember belong to the
 * contract; Thumbnail, Update, SkinID and a bundle's Path are left out of it.
 */
using Alvatec.Framework;
using Alvatec.Framework.Utils;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class ModelInfo
    {
        [DataMember]
        [PropertyName("Group", "")]
        public string Group { get; set; }
        [DataMember]
        public ImportanceLevel Importance { get; set; }
        [DataMember]
        [PropertyName("Path", "")]
        public string ModelPath { get; set; }
        [DataMember]
        [PropertyName("Name", "")]
        public string Name { get; set; }
        [DataMember]
        [PropertyName("Radius", "")]
        public float Radius { get; set; }
        [DataMember]
        public ModelAnimationDefinition[] Animations { get; set; }
        [DataMember]
        [PropertyName("Helper", "(Only shown in Editor Mode)")]
        public bool Helper { get; set; }

        private float shadowXSize;
        [PropertySettings(0.1f, 10f, 0.1f)]
        [PropertyName("ShadowXSize", "", 3)]
        [DataMember]
        public float ShadowXSize { get { return shadowXSize; } set { shadowXSize = value; } }

        private float shadowZSize;
        [PropertySettings(0.1f, 10f, 0.1f)]
        [PropertyName("ShadowZSize", "", 4)]
        [DataMember]
        public float ShadowZSize { get { return shadowZSize; } set { shadowZSize = value; } }

        private float shadowZOffset;
        [PropertySettings(0f, 20f, 0.1f)]
        [PropertyName("ShadowZOffset", "", 5)]
        [DataMember]
        public float ShadowZOffset { get { return shadowZOffset; } set { shadowZOffset = value; } }

        [DataMember]
        [PropertyName("ShadowFilePath", "", 6)]
        public string ShadowFilePath { get; set; }

        [DataMember]
        [PropertyName("ModelRefName", "", 6)]
        public string ModelRefName { get; set; }

        [DataMember]
        public string[] TexturePaths { get; set; }
        [DataMember]
        public string[] VisibleGroups { get; set; }
        /// <summary>
        /// Excluded from serialization; its setter is internal to this assembly.
        /// </summary>
        [IgnoreDataMember]
        public Texture2D Thumbnail { get; internal set; }
        /// <summary>
        /// A public delegate field taking an int and a float, marked IgnoreDataMember so it never
        /// enters the serialized form.
        /// </summary>
        [IgnoreDataMember]
        public Action<int, float> Update;
        /// <summary>
        /// Carries no DataMember attribute, so under this DataContract it is neither written nor
        /// read.
        /// </summary>
        internal int SkinID;

        public override string ToString()
        {
            return Name;
        }
    }

    [DataContract]
    public class ModelAnimationDefinition
    {
        [DataMember]
        public bool Autoplay { get; set; }
        [DataMember]
        public string[] Nodes { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public float DefaultState { get; set; }
    }

    [DataContract]
    public class ModelBundle
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public ModelBundleItem[] Items { get; set; }
        /// <summary>
        /// Without DataMember, Path is not part of the bundle's serialized form.
        /// </summary>
        internal string Path;

        public override string ToString()
        {
            // Bundles show as "[Bundle] " followed by their Name, while ModelInfo shows its bare
            // Name.
            return string.Format("[Bundle] {0}", Name);
        }
    }

    [DataContract]
    public class ModelBundleItem
    {
        [DataMember]
        public string ModelPath { get; set; }
        /// <summary>
        /// Setters are internal, so outside this assembly these values can only be read.
        /// </summary>
        [DataMember]
        public float Orientation { get; internal set; }
        [DataMember]
        public Vector3D Offset { get; internal set; }
        [DataMember]
        public AnimationState[] Animations { get; internal set; }
        [DataMember]
        public float Scale { get; internal set; }
    }

    public class ModelBankFile
    {
        public string Path { get; set; }
        public ModelInfo[] Models { get; set; }
    }
}
