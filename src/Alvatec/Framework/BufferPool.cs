namespace Alvatec.Framework
{
    /// <summary>
    /// Generic base of the resource pools; Texture2DPool fixes it to Texture2D.
    /// </summary>
    public class BufferPool<T>
    {
    }
}
