namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Gives Length footprint segments of a building, from the one at StartIndex on, the facade at
    /// FacadeIndex.
    /// </summary>
    public class FacadeAssignmentItem
    {
        public int StartIndex { get; set; }
        public int Length { get; set; }
        public int FacadeIndex { get; set; }
    }
}
