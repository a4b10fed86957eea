using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Alvatec.Framework {
	/// <summary>
	/// A database read from a stream. The file starts with the number of sections, the offset of
	/// each section and the offset of the array area. Arrays are registered in the order they are
	/// stored there (unless given an offset) and read by the name AddArray returns; a record section
	/// holds a count, the offset of each record from the section start and the records, each its
	/// length and its bytes.
	/// </summary>
	public partial class DatabaseFilesystem {
		private Stream stream;
		private long[] sectionOffsets;
		private long nextArrayOffset;
		private readonly Dictionary<string, long> arrayOffsets = new Dictionary<string, long>();

		public long Header { get; private set; }

		public long HeaderPadding { get; private set; }

		public DatabaseFilesystem(Stream stream) {
			this.stream = stream;
			long position = 0;
			sectionOffsets = new long[ReadGlobal<int>(ref position)];
			ReadArray(ref position, sectionOffsets);
			nextArrayOffset = ReadGlobal<long>(ref position);
			Header = position;
		}

		public long BaseOffset(int section) {
			return sectionOffsets[section];
		}

		public void PadHeader(int bytes) {
			HeaderPadding += bytes;
		}

		/// <summary>
		/// Pads so that position falls on a multiple of alignment.
		/// </summary>
		public void PadHeader(long position, int alignment) {
			HeaderPadding += (alignment - position % alignment) % alignment;
		}

		public T ReadGlobal<T>(ref long position) where T : unmanaged {
			var value = new T[1];
			ReadArray(ref position, value);
			return value[0];
		}

		public void ReadArray<T>(ref long position, T[] values) where T : unmanaged {
			ReadBytes(position, values);
			position += (long)values.Length * Unsafe.SizeOf<T>();
		}

		/// <summary>
		/// The array at position, its length in bytes held in the eight bytes before it.
		/// </summary>
		public T[] ReadArray<T>(long position) where T : unmanaged {
			long lengthAt = position - 8;
			var values = new T[ReadGlobal<long>(ref lengthAt) / Unsafe.SizeOf<T>()];
			ReadBytes(position, values);
			return values;
		}

		public void ReadBytes<T>(long position, T[] values) where T : unmanaged {
			var bytes = MemoryMarshal.AsBytes(values.AsSpan());
			lock (stream) {
				stream.Position = position;
				stream.ReadExactly(bytes);
			}
		}

		public string AddArray<T>(long count) where T : unmanaged {
			return AddArray<T>(nextArrayOffset, count);
		}

		public string AddArray<T>(long offset, long count) where T : unmanaged {
			string name = typeof(T).Name + arrayOffsets.Count;
			arrayOffsets.Add(name, offset);
			nextArrayOffset = Math.Max(nextArrayOffset, offset + count * Unsafe.SizeOf<T>());
			return name;
		}

		/// <summary>
		/// Reads the element at index past position in the array, and moves position past it.
		/// </summary>
		public T Read<T>(ref long position, string array, ulong index) where T : unmanaged {
			long at = arrayOffsets[array] + position + (long)index * Unsafe.SizeOf<T>();
			T value = ReadGlobal<T>(ref at);
			position += Unsafe.SizeOf<T>();
			return value;
		}

		public T ReadArrayElement<T>(string array, long index) where T : unmanaged {
			long at = arrayOffsets[array] + index * Unsafe.SizeOf<T>();
			return ReadGlobal<T>(ref at);
		}

		/// <summary>
		/// The record of that id: its section is the id's top four bits, its index the rest.
		/// </summary>
		public byte[] ReadRecord(uint id) {
			long table = BaseOffset((int)(id >> 28));
			long position = table;
			int count = ReadGlobal<int>(ref position);
			long index = id & 0x0FFFFFFF;
			if (index >= count)
				return null;
			position += index * 8;
			position = table + ReadGlobal<long>(ref position);
			var record = new byte[ReadGlobal<int>(ref position)];
			ReadBytes(position, record);
			return record;
		}
	}
}
