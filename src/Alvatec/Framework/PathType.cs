namespace Alvatec.Framework
{
    // A path can also be defined as a closest approach: either being an infinite straigh line, or a straight line path segment.
    public enum PathType
    {
        /// <summary>
        /// Complete is zero and therefore the default path type.
        /// </summary>
        Complete,
        ClosestApproach
    };
}
