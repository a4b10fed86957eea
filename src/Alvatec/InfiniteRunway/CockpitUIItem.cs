/*
 * Describes one cockpit UI control for DataContract serialization and carries its runtime
 * animation state. The enum properties Binding, BindingOperation and Units are not serialized
 * directly. They are persisted through the string properties BindingName, Operation and
 * DisplayUnits, whose setters parse text into the enum and whose getters print it back. Bone and
 * configuration indices, target and current values, animation indices and the state handle are
 * excluded from serialization and must be filled in after loading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class CockpitUIItem
    {
        private string nodeName = string.Empty;

        private BindingType bindingType;

        private string bindingName = string.Empty;

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string NodeName
        {
            get
            {
                return this.nodeName;
            }

            set
            {
                this.nodeName = value;
                // Setting NodeName replaces NodeNames with a one-element array, so whichever of
                // the two is assigned last decides the list.
                this.NodeNames = new string[] { this.nodeName };
            }
        }

        [DataMember]
        public string[] NodeNames { get; set; }

        [DataMember]
        public float MaxValue { get; set; }

        [DataMember]
        public string UIName { get; set; }

        [DataMember]
        public string UIGroup { get; set; }

        [DataMember]
        public string UIType { get; set; }

        [DataMember]
        public string[] UIValues { get; set; }

        [DataMember]
        public string[] UIFlyoutValues { get; set; }

        [DataMember]
        public string[] UIShortValues { get; internal set; }

        [DataMember]
        public float MinValue { get; internal set; }

        /// <summary>
        /// Both index lists start empty for instances created with new, and only code in this
        /// assembly can replace them.
        /// </summary>
        [IgnoreDataMember]
        public List<int> UberConfigurationIndices { get; internal set; } = new List<int>();

        [IgnoreDataMember]
        public List<int> BoneIndices { get; internal set; } = new List<int>();

        [IgnoreDataMember]
        public AnimationBinding Binding { get; set; }

        [IgnoreDataMember]
        public StateHandle StateHandle { get; set; }

        [DataMember]
        public BindingType BindingType
        {
            get
            {
                return this.bindingType;
            }

            set
            {
                this.bindingType = value;
            }
        }

        [DataMember]
        public string BindingName
        {
            get
            {
                // For a StateHandle binding this returns the free-form name the setter kept. For
                // any other binding it returns the enum member's name, so a name that parsed comes
                // back in the enum's own spelling.
                if (this.Binding == AnimationBinding.StateHandle)
                {
                    return this.bindingName;
                }

                return this.Binding.ToString();
            }

            set
            {
                // Text that does not parse as an AnimationBinding falls back to StateHandle, and
                // the raw text is stored either way. Enum.TryParse also accepts numeric text, so
                // "2" sets Binding to the value 2.
                if (!Enum.TryParse(value.ToString(), out AnimationBinding parsed))
                {
                    this.Binding = AnimationBinding.StateHandle;
                }
                else
                {
                    this.Binding = parsed;
                }

                this.bindingName = value;
            }
        }

        [IgnoreDataMember]
        public float TargetValue { get; internal set; }

        [IgnoreDataMember]
        public float CurrentValue { get; internal set; }

        [IgnoreDataMember]
        public int[] AnimationIndex { get; set; }

        [IgnoreDataMember]
        public BindingOperation BindingOperation { get; set; }

        [DataMember]
        public string Operation
        {
            get
            {
                return this.BindingOperation.ToString();
            }

            set
            {
                // Enum.Parse throws on text that names no BindingOperation member, so an unknown
                // operation makes the assignment fail instead of defaulting.
                this.BindingOperation = (BindingOperation)Enum.Parse(typeof(BindingOperation), value.ToString());
            }
        }

        [DataMember]
        public float OperationValue { get; internal set; }

        [DataMember]
        public float[] InputValues { get; internal set; }

        [DataMember]
        public float[] AnimValues { get; internal set; }

        [DataMember]
        public bool Interpolate { get; internal set; }

        [DataMember]
        public bool IsReel { get; internal set; }

        [DataMember]
        public float InterpolationSpeed { get; internal set; }

        [IgnoreDataMember]
        public DisplayUnits Units { get; set; }

        [DataMember]
        public string DisplayUnits
        {
            get
            {
                return this.Units.ToString();
            }

            set
            {
                // Same pattern as Operation: the text must name a DisplayUnits member or
                // Enum.Parse throws.
                this.Units = (DisplayUnits)Enum.Parse(typeof(DisplayUnits), value.ToString());
            }
        }

        [DataMember]
        public short SystemIndex { get; set; }

        [DataMember]
        public string Group { get; set; }
    }
}
