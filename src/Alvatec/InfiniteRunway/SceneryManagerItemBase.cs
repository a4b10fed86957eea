/*
 * Holds the state shared by the scenery item types here: geographic position and altitude, name,
 * IDs, rendering figures such as polygon count and camera distance, a frozen flag, and the
 * ObjectType tag that several subclass constructors set. Setting Name stores the value and then
 * calls the virtual ValidateName. That method is an empty hook which subclasses override to
 * recompute state derived from the name.
 */
using System;


using Newtonsoft.Json;

using Alvatec.Framework;
using Alvatec.Framework.Utils;

namespace Alvatec.InfiniteRunway
{
    public class SceneryManagerItemBase
    {
        [PropertyName("[DEV] ID", "Dev", -1)] 
        public int ID { get; set; }
        
        [PropertyName("Latitude", "", 0)] 
        public double latitude { get; set; }
        [PropertyName("Longitude", "", 1)] 
        public double longitude { get; set; }
        [PropertyName("Altitude", "", 2)]
        public float Altitude { get; set; }
        public float AltitudeAGL;

        [PropertyName("Name", "", -1)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                // This runs after the field is assigned, so an override already sees the new Name.
                ValidateName();
            }
        }

        protected virtual void ValidateName()
        {
        }

        protected string name;
        public Action<int, float> Update;

        internal float DistanceFromCamera;
        public float Radius
        {
            get;
            internal set;
        }
        [PropertyName("[DEV] Model ID", "Dev", -1)] 
        public int ModelID         { get; internal set; }
        public bool Rendered { get; internal set; }
        public int PolygonCount { get; internal set; }



        public bool Frozen { get; set; }
        public SceneryObjectType ObjectType
        {
            get;
            set;
        }
        public bool SkipSaving
        {
            get;
            internal set;
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
