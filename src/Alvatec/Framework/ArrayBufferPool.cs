using System.Buffers;

namespace Alvatec.Framework
{
    /// <summary>
    /// Shared pool of reusable arrays; Rent may return an array longer than asked for.
    /// </summary>
    public class ArrayBufferPool<T>
    {
        public static ArrayPool<T> Shared { get { return ArrayPool<T>.Shared; } }
    }
}
