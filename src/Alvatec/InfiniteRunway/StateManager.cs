/*
 * Keeps a process-wide registry of named state values of six types (bool, int, float, double,
 * string, long), each reached through an integer handle that indexes parallel arrays of read and
 * write delegates. Register either stores caller-supplied getters and setters, or, in the generic
 * internal form, keeps the value in a per-type shared array behind delegates it creates itself.
 * Reads call the read delegate at once. Writes of the five non-string types are queued in a fixed
 * command buffer and reach their write delegates only when SubmitSets runs, so a read in between
 * still sees the old value. Registration, removal, GetHandle, GetValueType and string access take
 * a recursive reader/writer lock; the other typed reads, the queued writes and the state listings
 * do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Alvatec.InfiniteRunway;

namespace Alvatec.InfiniteRunway
{
    public static class StateManager
    {
        /// <summary>
        /// Sizes every per-handle array and the command buffer, so handles run from 0 to 65535 and
        /// at most 65536 writes can be queued between two SubmitSets calls.
        /// </summary>
        const int MaxStateCount = 65536;

        /// <summary>
        /// Maps each registered name to its handle; several names may not share a handle, but one
        /// handle's slot can be handed to a new name after the old one is unregistered.
        /// </summary>
        static System.Collections.Concurrent.ConcurrentDictionary<string, StateHandle> stateLut = new System.Collections.Concurrent.ConcurrentDictionary<string, StateHandle>();

		/// <summary>
		/// Read delegates are indexed by handle, one array per type. Register treats a slot as free
		/// only when all twelve read and write arrays hold null at that index, so a state usually
		/// fills just the pair for its own type.
		/// </summary>
		static Func<bool>[] readBoolDelegates = new Func<bool>[MaxStateCount];
		static Func<int>[] readIntDelegates = new Func<int>[MaxStateCount];
		static Func<float>[] readFloatDelegates = new Func<float>[MaxStateCount];
		static Func<double>[] readDoubleDelegates = new Func<double>[MaxStateCount];
		static Func<string>[] readStringDelegates = new Func<string>[MaxStateCount];
		static Func<long>[] readLongDelegates = new Func<long>[MaxStateCount];

		/// <summary>
		/// Write delegates are indexed the same way; SubmitSets and the string SetValue are the
		/// callers that invoke them.
		/// </summary>
		static Action<bool>[] writeBoolDelegates = new Action<bool>[MaxStateCount];
		static Action<int>[] writeIntDelegates = new Action<int>[MaxStateCount];
		static Action<float>[] writeFloatDelegates = new Action<float>[MaxStateCount];
		static Action<double>[] writeDoubleDelegates = new Action<double>[MaxStateCount];
		static Action<string>[] writeStringDelegates = new Action<string>[MaxStateCount];
		static Action<long>[] writeLongDelegates = new Action<long>[MaxStateCount];

		/// <summary>
		/// Advanced only when the free-slot scan in Register finds nothing, and reset by ClearAll;
		/// handles normally come from the scan instead.
		/// </summary>
		static int stateCount = 0;

		// =======================================================
		// These shared variables are used for the fast accessor versions
		static bool[] sharedBooleans = new bool[MaxStateCount];
		static int[] sharedIntegers = new int[MaxStateCount];
		static float[] sharedFloats = new float[MaxStateCount];
		static double[] sharedDoubles = new double[MaxStateCount];
		/// <summary>
		/// May hold null, which GetValueString turns into an empty string.
		/// </summary>
		static string[] sharedStrings = new string[MaxStateCount];
		static long[] sharedLongs = new long[MaxStateCount];
		// =======================================================

		static ReaderWriterLockSlim stateLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

		// =======================================================
		// Command Set structures and commands
		static int commandSetsCount = 0;

		/// <summary>
		/// Invalid comes first, so it is the value of a zero-initialised entry, and SubmitSets has
		/// no branch for it or for String, which the string SetValue never queues.
		/// </summary>
		enum CmdSetType
		{
			Invalid,
			Float,
			Double,
			Int,
			Long,
			Bool,
			String
		}

		/// <summary>
		/// Type sits at offset 0 and handle at offset 4, while all the value fields start at offset
		/// 8 and overlap. Writing one value field overwrites the bytes of the others, so only the
		/// field named by Type is meaningful; reading FloatValue after setting IntValue would
		/// reinterpret the int's bits.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		struct CmdSet
		{
			[FieldOffset(0)]
			public CmdSetType Type;
			[FieldOffset(4)]
			public StateHandle handle;

			[FieldOffset(8)]
			public float FloatValue;
			[FieldOffset(8)]
			public double DoubleValue;
			[FieldOffset(8)]
			public int IntValue;
			[FieldOffset(8)]
			public long LongValue;
			[FieldOffset(8)]
			public bool BoolValue;
		}

		/// <summary>
		/// Pending writes, filled from index 0 up to commandSetsCount by the non-string SetValue
		/// overloads.
		/// </summary>
		static CmdSet[] CommandSets = new CmdSet[MaxStateCount];

		/// <summary>
		/// Applies the queued writes in the order they were queued, so two writes to one handle in
		/// a batch leave the later value. For example, SetValue(h, 1) and then SetValue(h, 2)
		/// followed by this call leave 2.
		/// </summary>
		public static void SubmitSets()
		{
			for (var i = 0;i < commandSetsCount;i++)
			{
				// The ref reads each entry in place instead of copying the struct.
				ref CmdSet cs = ref CommandSets[i];
				if (cs.Type == CmdSetType.Bool)
				{
					// The null-conditional call skips a handle whose write delegate of that type
					// is null, for instance one unregistered after its write was queued; the value
					// is then dropped without error.
					writeBoolDelegates[(int)cs.handle]?.Invoke(cs.BoolValue);
				}
				if (cs.Type == CmdSetType.Double)
				{
					writeDoubleDelegates[(int)cs.handle]?.Invoke(cs.DoubleValue);
				}
				if (cs.Type == CmdSetType.Float)
				{
					writeFloatDelegates[(int)cs.handle]?.Invoke(cs.FloatValue);
				}
				if (cs.Type == CmdSetType.Int)
				{
					writeIntDelegates[(int)cs.handle]?.Invoke(cs.IntValue);
				}
				if (cs.Type == CmdSetType.Long)
				{
					writeLongDelegates[(int)cs.handle]?.Invoke(cs.LongValue);
				}
			}
			// Entries are not cleared; resetting the count makes the next SetValue overwrite them
			// from index 0.
			commandSetsCount = 0;
		}
		// =======================================================


		// Added these for the tooling state viewers
		public static Type GetStateType(StateHandle handle)
        {
			// Returns the type of the first non-null read delegate in the order bool, int, float,
			// double, string, long, without taking the lock. A slot that has only write delegates,
			// or none, yields null.
			if (readBoolDelegates[(int)handle] != null) { return typeof(bool); };
			if (readIntDelegates[(int)handle] != null) { return typeof(int); }
			if (readFloatDelegates[(int)handle] != null) { return typeof(float); }
			if (readDoubleDelegates[(int)handle] != null) { return typeof(double); }
			if (readStringDelegates[(int)handle] != null) { return typeof(string); }
			if (readLongDelegates[(int)handle] != null) { return typeof(long); }
			return null;
		}

		/// <summary>
		/// Maps the six state types to codes 0 to 5; null or any other type gives -1.
		/// </summary>
		public static short GetTypeIndex(Type type)
        {
			if (type == typeof(bool)) { return 0; }
			if (type == typeof(int)) { return 1; }
			if (type == typeof(float)) { return 2; }
			if (type == typeof(double)) { return 3; }
			if (type == typeof(string)) { return 4; }
			if (type == typeof(long)) { return 5; }
			return -1;
		}

		/// <summary>
		/// Inverse of GetTypeIndex: codes 0 to 5 give the same six types, anything else gives null.
		/// </summary>
		public static Type GetTypeFromIndex(int index)
		{
			if (index == 0) { return typeof(bool); }
			if (index == 1) { return typeof(int); }
			if (index == 2) { return typeof(float); }
			if (index == 3) { return typeof(double); }
			if (index == 4) { return typeof(string); }
			if (index == 5) { return typeof(long); }
			return null;
		}

		/// <summary>
		/// One listing row: the name, the handle as an int, and the GetTypeIndex code of its type,
		/// which is -1 when the state has no read delegate.
		/// </summary>
		public struct StateManagerEntry
		{
			public string name;
			public int id;
			public int type;
		}
		public static StateManagerEntry[] GetStateList()
		{
			// The array is sized from the dictionary's count before the loop.
			StateManagerEntry[] entryList = new StateManagerEntry[stateLut.Count];
			int i = 0;
			foreach (var item in stateLut)
			{
				// The type code comes from GetStateType, so a state registered with only int
				// delegates gets type 1.
				entryList[i] = new StateManagerEntry { id = (int)item.Value, name = item.Key, type = GetTypeIndex(GetStateType(item.Value))};
				i++;
			} 
			return entryList;
		}
		public static StateManagerEntry[] GetStateListMatching(string pattern)
		{
			List<StateManagerEntry> entryList = new List<StateManagerEntry>();
			foreach (var item in stateLut)
			{
				// A null or empty pattern keeps every state. Otherwise StartsWith(string) compares
				// using the current culture.
				if (string.IsNullOrEmpty(pattern) || item.Key.StartsWith(pattern))
				{
					entryList.Add(new StateManagerEntry { id = (int)item.Value, name = item.Key, type = GetTypeIndex(GetStateType(item.Value))});
				}
			}
			return entryList.ToArray();
		}

		// Get new state index (They could be unregistered)
		internal static StateHandle Register<T>(string name, T defaultValue)
		{
			// Stays Invalid unless a slot is chosen; it is also what the catch path returns.
			StateHandle newHandle = StateHandle.Invalid;
			try
			{
				stateLock.EnterWriteLock();

				// An existing name returns its current handle unchanged; the default value is not
				// applied, even when T differs from the stored type.
				if (stateLut.TryGetValue(name, out StateHandle currentHandle))
				{
					stateLock.ExitWriteLock();
					return currentHandle;
				}

				int index = -1;
				// Picks the lowest free index, so freed handles are reused. With handles 0, 1 and
				// 2 in use and 1 unregistered, the next registration gets 1.
				for (var i = 0; i < MaxStateCount; i++)
				{
					if (readBoolDelegates[i] == null && writeBoolDelegates[i] == null
						&& readIntDelegates[i] == null && writeIntDelegates[i] == null
						&& readFloatDelegates[i] == null && writeFloatDelegates[i] == null
						&& readDoubleDelegates[i] == null && writeDoubleDelegates[i] == null
						&& readStringDelegates[i] == null && writeStringDelegates[i] == null
						&& readLongDelegates[i] == null && writeLongDelegates[i] == null
						)
					{
						index = i;
						break;
					}
				}

				// Reached only when the scan found every slot occupied.
				if (index == -1)
				{
					index = stateCount;
					stateCount++;
				}

				newHandle = (StateHandle)index;

				// Each lambda captures newHandle, which is not reassigned afterwards, so each
				// delegate pair addresses its own slot in the shared array. For a T outside the
				// six types no delegates are stored, the name is still mapped, and the slot still
				// reads as free to later scans.
				if (defaultValue is bool)
				{
					sharedBooleans[(int)newHandle] = (bool)(object)defaultValue;
					readBoolDelegates[(int)newHandle] = () =>
					{
						return sharedBooleans[(int)newHandle];
					};
					writeBoolDelegates[(int)newHandle] = (bool value) =>
					{
						sharedBooleans[(int)newHandle] = value;
					};
				}
				else if (defaultValue is int)
				{
					sharedIntegers[(int)newHandle] = (int)(object)defaultValue;
					readIntDelegates[(int)newHandle] = () =>
					{
						return sharedIntegers[(int)newHandle];
					};
					writeIntDelegates[(int)newHandle] = (int value) =>
					{
						sharedIntegers[(int)newHandle] = value;
					};
				}
				else if (defaultValue is float)
				{
					sharedFloats[(int)newHandle] = (float)(object)defaultValue;
					readFloatDelegates[(int)newHandle] = () =>
					{
						return sharedFloats[(int)newHandle];
					};
					writeFloatDelegates[(int)newHandle] = (float value) =>
					{
						sharedFloats[(int)newHandle] = value;
					};
				}
				else if (defaultValue is double)
				{
					sharedDoubles[(int)newHandle] = (double)(object)defaultValue;
					readDoubleDelegates[(int)newHandle] = () =>
					{
						return sharedDoubles[(int)newHandle];
					};
					writeDoubleDelegates[(int)newHandle] = (double value) =>
					{
						sharedDoubles[(int)newHandle] = value;
					};

				}
				else if (defaultValue is string)
				{
					sharedStrings[(int)newHandle] = (string)(object)defaultValue;
					readStringDelegates[(int)newHandle] = () =>
					{
						return sharedStrings[(int)newHandle];
					};
					writeStringDelegates[(int)newHandle] = (string value) =>
					{
						sharedStrings[(int)newHandle] = value;
					};
				}
				else if (defaultValue is long)
				{
					sharedLongs[(int)newHandle] = (long)(object)defaultValue;
					readLongDelegates[(int)newHandle] = () =>
					{
						return sharedLongs[(int)newHandle];
					};
					writeLongDelegates[(int)newHandle] = (long value) =>
					{
						sharedLongs[(int)newHandle] = value;
					};
				}

				// The name is published only after the delegates are in place.
				stateLut[name] = newHandle;

				stateLock.ExitWriteLock();
			}
			catch (Exception)
			{
				// Releases the lock if it is still held and swallows the exception, so the caller
				// gets whatever newHandle held when it failed.
				if (stateLock.IsWriteLockHeld)
				{
					stateLock.ExitWriteLock();
				}
			}

			return newHandle;
		}

		// Setup, holds the regular and go fast delegates
		public static StateHandle Register(string name, Func<bool> readBool, Action<bool> writeBool,
													  Func<int> readInt, Action<int> writeInt,
													  Func<float> readFloat, Action<float> writeFloat,
													  Func<double> readDouble, Action<double> writeDouble,
													  Func<string> readString, Action<string> writeString,
													  Func<long> readLong, Action<long> writeLong)
		{
			// Stores the caller's delegates as given. Any of them may be null, and one state may
			// expose several types at once, which GetStateType and GetValueType then rank
			// differently.
			StateHandle newHandle = StateHandle.Invalid;
			try
			{
				stateLock.EnterWriteLock();

				// On a duplicate name, TryGetValue has already set newHandle to the existing
				// handle. The exception thrown next is caught below with the lock already
				// released, so the call returns that handle and leaves its delegates unchanged.
				if (stateLut.TryGetValue(name, out newHandle))
				{
					stateLock.ExitWriteLock();
					throw new InvalidOperationException($"State already exists: {name}");
				}

				int index = -1;
				for (var i = 0; i < MaxStateCount; i++)
				{
					if (readBoolDelegates[i] == null && writeBoolDelegates[i] == null
						&& readIntDelegates[i] == null && writeIntDelegates[i] == null
						&& readFloatDelegates[i] == null && writeFloatDelegates[i] == null
						&& readDoubleDelegates[i] == null && writeDoubleDelegates[i] == null
						&& readStringDelegates[i] == null && writeStringDelegates[i] == null
						&& readLongDelegates[i] == null && writeLongDelegates[i] == null
						)
					{
						index = i;
						break;
					}
				}

				if (index == -1)
				{
					index = stateCount;
					stateCount++;
				}

				newHandle = (StateHandle)index;

				// If all twelve arguments are null, the slot still counts as free and the next
				// registration will take the same index.
				readBoolDelegates[(int)newHandle] = readBool;
				writeBoolDelegates[(int)newHandle] = writeBool;

				readIntDelegates[(int)newHandle] = readInt;
				writeIntDelegates[(int)newHandle] = writeInt;

				readFloatDelegates[(int)newHandle] = readFloat;
				writeFloatDelegates[(int)newHandle] = writeFloat;

				readDoubleDelegates[(int)newHandle] = readDouble;
				writeDoubleDelegates[(int)newHandle] = writeDouble;

				readStringDelegates[(int)newHandle] = readString;
				writeStringDelegates[(int)newHandle] = writeString;

				readLongDelegates[(int)newHandle] = readLong;
				writeLongDelegates[(int)newHandle] = writeLong;

				stateLut[name] = newHandle;

				stateLock.ExitWriteLock();
			}
			catch (Exception)
			{
				if (stateLock.IsWriteLockHeld)
				{
					stateLock.ExitWriteLock();
				}
			}

			return newHandle;			
		}
		/// <summary>
		/// Runs without the lock and leaves the shared value arrays and any queued writes as they
		/// are; a later generic Register overwrites the shared value with its default.
		/// </summary>
		internal static void ClearAll()
		{
			stateCount = 0;

			stateLut.Clear();
			for (var i = 0; i < readBoolDelegates.Length; i++)
			{
				readBoolDelegates[i] = null;
			}
			for (var i = 0; i < writeBoolDelegates.Length; i++)
			{
				writeBoolDelegates[i] = null;
			} 
			for (var i = 0; i < readIntDelegates.Length; i++)
			{
				readIntDelegates[i] = null;
			}
			for (var i = 0; i < writeIntDelegates.Length; i++)
			{
				writeIntDelegates[i] = null;
			}
			for (var i = 0; i < readFloatDelegates.Length; i++)
			{
				readFloatDelegates[i] = null;
			}
			for (var i = 0; i < writeFloatDelegates.Length; i++)
			{
				writeFloatDelegates[i] = null;
			}
			for (var i = 0; i < readDoubleDelegates.Length; i++)
			{
				readDoubleDelegates[i] = null;
			}
			for (var i = 0; i < writeDoubleDelegates.Length; i++)
			{
				writeDoubleDelegates[i] = null;
			}
			for (var i = 0; i < readStringDelegates.Length; i++)
			{
				readStringDelegates[i] = null;
			}
			for (var i = 0; i < writeStringDelegates.Length; i++)
			{
				writeStringDelegates[i] = null;
			}
			for (var i = 0; i < readLongDelegates.Length; i++)
			{
				readLongDelegates[i] = null;
			}
			for (var i = 0; i < writeLongDelegates.Length; i++)
			{
				writeLongDelegates[i] = null;
			}
		}


		/// <summary>
		/// Enumerating the ConcurrentDictionary while UnregisterHandle removes entries from it is
		/// allowed by that type. UnregisterHandle takes the write lock again, which the recursive
		/// lock policy permits. A null pattern makes StartsWith throw; the catch swallows it and
		/// nothing more is removed.
		/// </summary>
		public static void UnregisterMatching(string pattern)
		{
			try
			{
				stateLock.EnterWriteLock();

				foreach (var kvp in stateLut)
				{
					if (kvp.Key.StartsWith(pattern))
					{
						if (kvp.Value != StateHandle.Invalid)
						{
							UnregisterHandle(kvp.Key, kvp.Value);
						}
					}
				}

				stateLock.ExitWriteLock();
			}
			catch (Exception)
			{
				if (stateLock.IsWriteLockHeld)
				{
					stateLock.ExitWriteLock();
				}
			}
		}
		/// <summary>
		/// An unknown name does nothing.
		/// </summary>
		public static void Unregister(string name)
		{
			StateHandle stateHandle = StateHandle.Invalid;
			try
			{
				stateLock.EnterWriteLock();

				if (stateLut.TryGetValue(name, out stateHandle))
				{
					UnregisterHandle(name, stateHandle);
				}
				stateLock.ExitWriteLock();
			}
			catch (Exception)
			{
				if (stateLock.IsWriteLockHeld)
				{
					stateLock.ExitWriteLock();
				}
			}
		}
		/// <summary>
		/// Name and handle are used independently: the name is removed from the map and the
		/// handle's twelve delegates are cleared, which frees the slot for reuse. Shared values are
		/// left in place. A write still queued for this handle is dropped by SubmitSets, unless a
		/// new state has taken the slot, in which case that state's writer receives it.
		/// </summary>
		public static void UnregisterHandle(string name, StateHandle stateHandle)
		{
			try
			{
				stateLock.EnterWriteLock();
				stateLut.TryRemove(name, out StateHandle _);

				readBoolDelegates[(int)stateHandle] = null;
				writeBoolDelegates[(int)stateHandle] = null;

				readIntDelegates[(int)stateHandle] = null;
				writeIntDelegates[(int)stateHandle] = null;

				readFloatDelegates[(int)stateHandle] = null;
				writeFloatDelegates[(int)stateHandle] = null;

				readDoubleDelegates[(int)stateHandle] = null;
				writeDoubleDelegates[(int)stateHandle] = null;

				readStringDelegates[(int)stateHandle] = null;
				writeStringDelegates[(int)stateHandle] = null;

				readLongDelegates[(int)stateHandle] = null;
				writeLongDelegates[(int)stateHandle] = null;

				stateLock.ExitWriteLock();
			}
			catch (Exception)
			{
				if (stateLock.IsWriteLockHeld)
				{
					stateLock.ExitWriteLock();
				}
			}
		}

		// The simplest case for a bool methods
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static StateHandle Register(string name, Func<bool> readBool, Action<bool> writeBool) => Register(name, readBool, writeBool, null, null, null, null, null, null, null, null, null, null);
		// The simplest case for a int methods
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static StateHandle Register(string name, Func<int> readInt, Action<int> writeInt) => Register(name, null, null, readInt, writeInt, null, null, null, null, null, null, null, null);
		// The simplest case for a float methods
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static StateHandle Register(string name, Func<float> readFloat, Action<float> writeFloat) => Register(name, null, null, null, null, readFloat, writeFloat, null, null, null, null, null, null);
		// The simplest case for a double methods
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static StateHandle Register(string name, Func<double> readDouble, Action<double> writeDouble) => Register(name, null, null, null, null, null, null, readDouble, writeDouble, null, null, null, null);
		// The simplest case for a string methods
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static StateHandle Register(string name, Func<string> readString, Action<string> writeString) => Register(name, null, null, null, null, null, null, null, null, readString, writeString, null, null);
		// The simplest case for a long methods
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static StateHandle Register(string name, Func<long> readLong, Action<long> writeLong) => Register(name, null, null, null, null, null, null, null, null, null, null, readLong, writeLong);

		// Get state handle for properties
		public static StateHandle GetHandle(string name)
		{
			// Returns Invalid for an unknown name.
			StateHandle stateHandle = StateHandle.Invalid;
			stateLock.EnterReadLock();
			if (!stateLut.TryGetValue(name, out stateHandle))
			{
				stateLock.ExitReadLock();
				return StateHandle.Invalid;
			}
			stateLock.ExitReadLock();
			return stateHandle;
		}

		/// <summary>
		/// Tests every read delegate and keeps the last match, so precedence runs string, long,
		/// int, float, double, bool, the reverse of GetStateType. A state with both bool and int
		/// readers reports int here but bool there. A failure yields null.
		/// </summary>
		public static Type GetValueType(StateHandle stateHandle)
		{
			Type ret = null;
			try
			{
				stateLock.EnterReadLock();
				if (readBoolDelegates[(int)stateHandle] != null) ret = typeof(bool);
				if (readDoubleDelegates[(int)stateHandle] != null) ret = typeof(double);
				if (readFloatDelegates[(int)stateHandle] != null) ret = typeof(float);
				if (readIntDelegates[(int)stateHandle] != null) ret = typeof(int);
				if (readLongDelegates[(int)stateHandle] != null) ret = typeof(long);
				if (readStringDelegates[(int)stateHandle] != null) ret = typeof(string);
				stateLock.ExitReadLock();
			}
			catch (Exception)
			{
				if (stateLock.IsReadLockHeld) { 
					stateLock.ExitReadLock();
				}
			}
			return ret;
		}
		/// <summary>
		/// Uses the same precedence as GetStateType. Numbers are formatted with ToString in the
		/// current culture; a null string, or a handle with no read delegate, gives an empty
		/// string.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string GetValueString(StateHandle handle)
		{
			// Get value without locking
			if (readBoolDelegates[(int)handle] != null) return readBoolDelegates[(int)handle]().ToString();
			if (readIntDelegates[(int)handle] != null) return readIntDelegates[(int)handle]().ToString();
			if (readFloatDelegates[(int)handle] != null) return readFloatDelegates[(int)handle]().ToString();
			if (readDoubleDelegates[(int)handle] != null) return readDoubleDelegates[(int)handle]().ToString();
			if (readStringDelegates[(int)handle] != null) return readStringDelegates[(int)handle]() ?? "";
			if (readLongDelegates[(int)handle] != null) return readLongDelegates[(int)handle]().ToString();
			return "";
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetValue(StateHandle stateHandle, out bool value)
        {
			// Takes no lock and does no null check, so a handle without a bool read delegate
			// throws NullReferenceException; the int, float, double and long getters behave the
			// same way.
			value = readBoolDelegates[(int)stateHandle].Invoke();
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void SetValue(StateHandle stateHandle, bool value)
		{
			// Queues the write instead of applying it. After SetValue(h, true), GetValue(h, out
			// bool b) still returns the old value until SubmitSets runs. The int, float, double
			// and long overloads queue the same way.
			ref CmdSet cs = ref CommandSets[commandSetsCount];
			cs.Type = CmdSetType.Bool;
			cs.handle = stateHandle;
			cs.BoolValue = value;
			commandSetsCount++;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetValue(StateHandle stateHandle, out int value)
		{
			value = readIntDelegates[(int)stateHandle].Invoke();
		}
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void SetValue(StateHandle stateHandle, int value)
		{
			ref CmdSet cs = ref CommandSets[commandSetsCount];
			cs.Type = CmdSetType.Int;
			cs.handle = stateHandle;
			cs.IntValue = value;
			commandSetsCount++;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetValue(StateHandle stateHandle, out float value)
		{
			value = readFloatDelegates[(int)stateHandle].Invoke();
		}
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void SetValue(StateHandle stateHandle, float value)
		{
			ref CmdSet cs = ref CommandSets[commandSetsCount];
			cs.Type = CmdSetType.Float;
			cs.handle = stateHandle;
			cs.FloatValue = value;
			commandSetsCount++;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetValue(StateHandle stateHandle, out double value)
		{
			value = readDoubleDelegates[(int)stateHandle].Invoke();
		}
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void SetValue(StateHandle stateHandle, double value)
		{
			ref CmdSet cs = ref CommandSets[commandSetsCount];
			cs.Type = CmdSetType.Double;
			cs.handle = stateHandle;
			cs.DoubleValue = value;
			commandSetsCount++;
		}

		/// <summary>
		/// Reads under the read lock and rethrows any failure after releasing it.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetValue(StateHandle stateHandle, out string value)
		{
			try
			{
				stateLock.EnterReadLock();

				// Breaks on getting a null
				value = readStringDelegates[(int)stateHandle].Invoke();

				stateLock.ExitReadLock();
			}
			catch (Exception e)
			{
				if (stateLock.IsReadLockHeld) { 
					stateLock.ExitReadLock();
				}
				throw e;
			}
		}

		/// <summary>
		/// Unlike the other types, the string write is applied immediately under the read lock, not
		/// queued, so it is visible at once. A null write delegate is skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void SetValue(StateHandle stateHandle, string value)
		{
			try
			{
				stateLock.EnterReadLock();
				writeStringDelegates[(int)stateHandle]?.Invoke(value);
				stateLock.ExitReadLock();
			}
			catch (Exception e)
			{
				if (stateLock.IsReadLockHeld) { 
					stateLock.ExitReadLock();
				}
				throw e;
			}
		} 
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetValue(StateHandle stateHandle, out long value)
		{
			value = readLongDelegates[(int)stateHandle].Invoke();
		}
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void SetValue(StateHandle stateHandle, long value)
		{
			ref CmdSet cs = ref CommandSets[commandSetsCount];
			cs.Type = CmdSetType.Long;
			cs.handle = stateHandle;
			cs.LongValue = value;
			commandSetsCount++;
		}

		/// <summary>
		/// The typed GetValue chosen by T, which is one of the six state types.
		/// </summary>
		public static void GetValue<T>(StateHandle stateHandle, out T value)
		{
			// The typed result is boxed into an object so that a single cast to T below covers all
			// six branches.
			object v = null;
			if (typeof(T) == typeof(bool)) { GetValue(stateHandle, out bool b); v = b; }
			else if (typeof(T) == typeof(int)) { GetValue(stateHandle, out int i); v = i; }
			else if (typeof(T) == typeof(float)) { GetValue(stateHandle, out float f); v = f; }
			else if (typeof(T) == typeof(double)) { GetValue(stateHandle, out double d); v = d; }
			else if (typeof(T) == typeof(string)) { GetValue(stateHandle, out string str); v = str; }
			else if (typeof(T) == typeof(long)) { GetValue(stateHandle, out long l); v = l; }
			// For a T outside the six types, v stays null: the cast yields null for a reference
			// type and throws NullReferenceException for a value type.
			value = (T)v;
		}

		/// <summary>
		/// Dispatch uses the runtime type of value. A null string matches no type pattern and is
		/// ignored, as is any type outside the six.
		/// </summary>
		public static void SetValue<T>(StateHandle stateHandle, T value)
		{
			switch (value)
			{
				case bool b: SetValue(stateHandle, b); break;
				case int i: SetValue(stateHandle, i); break;
				case float f: SetValue(stateHandle, f); break;
				case double d: SetValue(stateHandle, d); break;
				case string str: SetValue(stateHandle, str); break;
				case long l: SetValue(stateHandle, l); break;
			}
		}

		/// <summary>
		/// Reads every listed state in handle order through its typed getter and discards the
		/// values; an exception from one state does not stop the rest. Entries with type -1 read
		/// nothing. The string getter takes the read lock again, which the recursive lock policy
		/// permits.
		/// </summary>
		internal static void DumpStates()
		{
			stateLock.EnterReadLock();
			var list = GetStateList().OrderBy(x => x.id);
			foreach (StateManagerEntry entry in list)
			{
				var t = GetTypeFromIndex(entry.type);
				try {
					if (t == typeof(bool)) { GetValue((StateHandle)entry.id, out bool _); }
					else if (t == typeof(int)) { GetValue((StateHandle)entry.id, out int _); } 
					else if (t == typeof(float)) { GetValue((StateHandle)entry.id, out float _); }  
					else if (t == typeof(double)) { GetValue((StateHandle)entry.id, out double _); } 
					else if (t == typeof(string)) { GetValue((StateHandle)entry.id, out string _); } 
					else if (t == typeof(long)) { GetValue((StateHandle)entry.id, out long _); }
				} catch (Exception)
				{
					// Suppress the exception for the moment
				}
			}
			stateLock.ExitReadLock();
		}
	}
}
