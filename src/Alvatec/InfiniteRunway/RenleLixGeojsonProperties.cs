namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The "renlelix" property of every feature of an airport's GeoJSON: what kind of scenery object
    /// the feature is, and the model or building settings that the geometry does not carry.
    /// </summary>
    public class RenleLixGeojsonProperties
    {
        public SceneryObjectType ObjectType { get; set; }
        public string ModelRefName { get; set; }
        public AnimationState[] AnimationStates { get; set; }
        public string Facade { get; set; }
        public FacadeAssignmentItem[] FacadeAssignments { get; set; }
        public float RoofOrientation { get; set; }
        public float RoofDepth { get; set; }
    }
}
