/*
 * Two records for an aircraft's special actions and the animations they use. A DataContract
 * serializer writes and reads only the members marked DataMember, so a member added without that
 * attribute is lost on save and load.
 */
using System.Runtime.Serialization;
using Alvatec.RenleLix.Atc;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using AudioPlayer = Alvatec.Framework.AudioPlayer;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// An action by name and ActionID, with the animation, requirement and object groups it refers
    /// to by string and whether it repeats.
    /// </summary>
    [DataContract]
    public class SpecialActionItem
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public float Position {get;set;}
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
    /// <summary>
    /// The animation nodes, by name, and a time multiplier.
    /// </summary>
    [DataContract]
    public class SpecialActionAnimation
    {
        [DataMember]
        public string[] NodeNames { get; set; }
        [DataMember]
        public float TimeMultiplier { get; set; }
    }
}
