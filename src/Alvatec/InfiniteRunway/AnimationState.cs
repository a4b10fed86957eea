using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Saved state of one animation of a placed scenery model. Setting the percentage marks the state
    /// dirty, so the next render sends it to the model; a negative percentage means not set yet.
    /// </summary>
    [DataContract]
    public class AnimationState
    {
        private float percentage;

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int AnimationIndex { get; set; }

        [DataMember]
        public float Percentage
        {
            get { return percentage; }
            set
            {
                percentage = value;
                IsDirty = true;
            }
        }

        [DataMember]
        public bool Autoplay { get; set; }

        public bool IsDirty { get; set; }
    }
}
