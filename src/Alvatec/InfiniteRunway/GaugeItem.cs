/*
 * Holds one gauge's settings, read and written through data contracts, alongside runtime state the
 * serializer skips. Enum settings reach the serializer as string properties that parse a name when
 * set and print it when read. BindingName chooses between an AnimationBinding value and a
 * StateHandle resolved through StateManager.
 */
#region using statements

using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

#endregion

namespace Alvatec.InfiniteRunway
{
	[DataContract]
	public class GaugeItem
	{
        public GaugeItem()
        {
        }
        
		[DataMember]
		public string Name { get; set; }
        
		[DataMember]
		public string NodeName 
		{
		    get { return nodeName; }
		    set
		    {
		        nodeName = value;
                // Each assignment replaces NodeNames with a one-element array. With no Order
                // given, the serializer reads members alphabetically, so a NodeNames entry in the
                // data is read afterwards and wins.
                NodeNames = new string[] {nodeName};  // for backwards compatibility
		    }
		}

        [DataMember]
        public string[] NodeNames { get; set; }
        
        private string nodeName = string.Empty;
		[DataMember]
		public float MaxValue { get; set; }
		[DataMember]
		public float MinValue { get; internal set; }
		[IgnoreDataMember]
		public AnimationBinding Binding { get; set; }
        [IgnoreDataMember]
        public StateHandle StateHandle { get; set; }

        private BindingType bindingType;
		[DataMember]
		public BindingType BindingType 
		{ 
		    get { return bindingType; } 
		    set { bindingType = value; } 
		}

        private string bindingName = string.Empty;
        [DataMember]
        public string BindingName 
        { 
            get 
            { 
                // Every binding other than a state handle is rebuilt from the enum, so the stored
                // string matters only for state handles.
                if (Binding != AnimationBinding.StateHandle)
                {
                    return Binding.ToString();
                }
                return bindingName; 
            } 
            set
            {
                // A slash marks a state path: "a/b" selects AnimationBinding.StateHandle and
                // resolves its handle. Any other text must exactly match an AnimationBinding
                // member name, or Enum.Parse throws.
                if (value.Contains("/"))
                {
                    Binding = AnimationBinding.StateHandle;
                    StateHandle = StateManager.GetHandle(value);
                }
                else
                {
                    Binding = (AnimationBinding)Enum.Parse(typeof(AnimationBinding), value.ToString());
                }
                bindingName = value;
            } 
        }

		[IgnoreDataMember]
		public float TargetValue { get; internal set; }
		[IgnoreDataMember]
		public float CurrentValue { get; internal set; }
		
		[IgnoreDataMember]
		public int AnimationIndex { get; set; }

        [IgnoreDataMember]
        public List<int> UberConfigurationIndices { get; internal set; } = new List<int>();

		[IgnoreDataMember]
		public BindingOperation BindingOperation { get; set; }
		[DataMember]
		public string Operation 
		{
			get {return BindingOperation.ToString();}
			// Parsing by name is case-sensitive and throws for unknown names. DisplayUnits below
			// works the same way.
			set { BindingOperation = (BindingOperation)Enum.Parse(typeof(BindingOperation), value.ToString()); }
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
			get {return Units.ToString();}
			set { Units = (DisplayUnits)Enum.Parse(typeof(DisplayUnits), value.ToString()); }
		}
		
        [DataMember]
        public short SystemIndex { get; set; }
	}
}
