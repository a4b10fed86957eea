namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// What a loaded aircraft model carries in its Tag: whether it is one unified model, its
    /// wheels included.
    /// </summary>
    public class RenderableModel
    {
        public bool IsUnifiedModel { get; set; }
    }
}
