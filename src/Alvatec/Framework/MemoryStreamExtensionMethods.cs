using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;

namespace Alvatec.Framework
{
    public static class MemoryStreamExtensionMethods
    {
        /// <summary>
        /// Write data from a pointer to memory.
        /// </summary>
        /// <param name="dataPtr">Pointer to the data.</param>
        /// <param name="byteOffset">Offset in bytes into the destination buffer.</param>
        /// <param name="byteLength">Length of the data in bytes.</param>
        public static void Write(this MemoryStream stream, long byteOffset, IntPtr dataPtr, int byteLength)
        {
            byte[] b = new byte[byteLength];

            Marshal.Copy(dataPtr, b, 0, byteLength);

            stream.Seek(byteOffset, SeekOrigin.Begin);
            stream.Write(b, 0, byteLength);
        }

        /// <summary>
        /// Read data from memory to pointer.
        /// </summary>
        /// <param name="dataPtr">Pointer to the data.</param>
        /// <param name="byteOffset">Offset in bytes into the source buffer.</param>
        /// <param name="byteLength">Length of the data in bytes.</param>
        public static void Read(this MemoryStream stream, long byteOffset, IntPtr dataPtr, int byteLength)
        {
            byte[] b = new byte[byteLength];

            stream.Seek(byteOffset, SeekOrigin.Begin);
            stream.Read(b, 0, byteLength);

            Marshal.Copy(b, 0, dataPtr, byteLength);
        }

        /// <summary>
        /// Write an array of structurally defined value-type data to the memory.
        /// </summary>
        /// <param name="array">Array of data to write.</param>
        /// <param name="index">Index of the first element of <paramref name="array"/> to write.</param>
        /// <param name="count">Count of the elements to write.</param>
        /// <param name="byteOffset">Offset in bytes into the destination buffer.</param>
        public static void WriteArray<T>(this MemoryStream stream, long byteOffset, T[] array, int index, int count) where T : struct
        {
            // Marshal.SizeOf gives the marshalled size, e.g. a struct of two ints is 8 bytes, so
            // index 2 gives arrayOffset 16.
            var sizeInBytes = Marshal.SizeOf(typeof(T));
            var byteLength = sizeInBytes * count;
            var arrayOffset = sizeInBytes * index;

            // Pinning keeps the GC from moving the array while its raw address is in use. The
            // handle is freed only after the copy.
            var handle = GCHandle.Alloc(array, GCHandleType.Pinned);
            var dataPtr = new IntPtr(handle.AddrOfPinnedObject().ToInt64() + arrayOffset);

            stream.Write(byteOffset, dataPtr, byteLength);

            handle.Free();
        }

        /// <summary>
        /// Write a struct.
        /// </summary>
        /// <param name="byteOffset">Offset in bytes into the destination buffer.</param>
        public static void Write<T>(this MemoryStream stream, long byteOffset, T structure, int structureByteOffset, int byteLength) where T : struct
        {
            var sizeInBytes = Marshal.SizeOf(typeof(T));

            var handle = GCHandle.Alloc(structure, GCHandleType.Pinned);
            var dataPtr = new IntPtr(handle.AddrOfPinnedObject().ToInt64() + structureByteOffset);

            stream.Write(byteOffset, dataPtr, byteLength);

            handle.Free();
        }

        /// <summary>
        /// Read a struct.
        /// </summary>
        /// <param name="byteOffset">Offset in bytes into the destination buffer.</param>
        public static void Read<T>(this MemoryStream stream, long byteOffset, ref T structure, int structureByteOffset, int byteLength) where T : struct
        {
            var sizeInBytes = Marshal.SizeOf(typeof(T));

            // GCHandle.Alloc pins a boxed copy of the struct, not the caller's variable.
            var handle = GCHandle.Alloc(structure, GCHandleType.Pinned);
            var dataPtr = new IntPtr(handle.AddrOfPinnedObject().ToInt64() + structureByteOffset);

            stream.Read(byteOffset, dataPtr, byteLength);

            // The bytes landed in the boxed copy, so reassigning from Target is what lets the
            // caller see them.
            structure = (T)handle.Target;
            handle.Free();
        }

        /// <summary>
        /// Read an array of structurally defined value-type data from the buffer.
        /// </summary>
        /// <param name="array">Array of data to read in to.</param>
        /// <param name="index">Index of the first element of <paramref name="array"/> to read in to.</param>
        /// <param name="count">Count of the elements to read.</param>
        /// <param name="byteOffset">Offset in bytes into the source buffer.</param>
        public static void ReadArray<T>(this MemoryStream stream, long byteOffset, T[] array, int index, int count) where T : struct
        {
            var sizeInBytes = Marshal.SizeOf(typeof(T));
            var byteLength = sizeInBytes * count;
            var arrayOffset = sizeInBytes * index;

            // Bytes are read into a managed buffer first and then copied into the pinned array at
            // arrayOffset.
            byte[] b = new byte[byteLength];

            stream.Seek(byteOffset, SeekOrigin.Begin);
            stream.Read(b, 0, byteLength);

            var handle = GCHandle.Alloc(array, GCHandleType.Pinned);
            var dataPtr = new IntPtr(handle.AddrOfPinnedObject().ToInt64() + arrayOffset);
            Marshal.Copy(b, 0, dataPtr, byteLength);

            handle.Free();
        }

        /// <summary>
        /// Reads a structture of type <typeparamref name="T"/> from memory.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="byteOffset">Offset in bytes into the source buffer.</param>
        /// <returns></returns>
        public static T Read<T>(this MemoryStream stream, long byteOffset) where T : struct
        {
            // A one-element array reuses the array path for a single value. The same applies to
            // Write below.
            var temp = new T[1];
            stream.ReadArray(byteOffset, temp, 0, 1);
            return temp[0];
        }

        /// <summary>
        /// Writes a structure of type <typeparamref name="T"/> to memory.
        /// </summary>
        /// <param name="byteOffset">Offset in bytes into the destination buffer.</param>
        public static void Write<T>(this MemoryStream stream, long byteOffset, T value) where T : struct
        {
            stream.WriteArray(byteOffset, new[] { value }, 0, 1);
        }
    }
}
