namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// One loaded asset: its name, the file it came from, its type and the loaded object.
    /// </summary>
    public class ArrayElement
    {
        public string Name;
        public string File;
        public ApplicationInfo.AssetTypes Type;
        public object Asset;
    }
}
