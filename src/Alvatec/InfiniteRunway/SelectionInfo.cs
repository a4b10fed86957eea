namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// What the editor has selected: whole objects, or points or segments of the one object's path.
    /// </summary>
    public class SelectionInfo
    {
        public int[] ObjectIDs { get; set; }
        public SelectionType Type { get; set; }
        public int[] PointIndices { get; set; }
        public int[] SegmentIndices { get; set; }
    }
}
