using System.Buffers;

namespace Alvatec.Framework
{
    /// <summary>
    /// Rents arrays of at least the asked length and takes them back for reuse, handing on to
    /// the runtime's shared ArrayPool.
    /// </summary>
    public class ArrayBufferPool<T>
    {
        public static ArrayBufferPool<T> Shared { get; } = new ArrayBufferPool<T>();

        public T[] Rent(int minimumLength)
        {
            return ArrayPool<T>.Shared.Rent(minimumLength);
        }

        public void Return(T[] array)
        {
            ArrayPool<T>.Shared.Return(array);
        }
    }
}
