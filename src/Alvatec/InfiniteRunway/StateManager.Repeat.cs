/*
 * Central registry of named, typed state values. Names map to StateHandle objects in a concurrent
 * dictionary; Register<T> and RegisterReadonly<T> pick a typed overload by T and give it that
 * type's default value. GetValue and SetValue read and write the typed field on a handle directly,
 * without stateLock or the dictionary. Read and write delegate arrays and value arrays, one of
 * each for every one of the six supported types, are allocated at MaxStateCount entries. ClearAll
 * and DumpStates walk snapshots of the dictionary.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Collections.Concurrent;
using System.Linq;

// Suppressed Warnings
#pragma warning disable CS0108 // Member hides inherited member; missing new keyword

namespace Alvatec.InfiniteRunway
{
    public static partial class StateManager
    {
        /// <summary>
        /// Size of every per-type array; all of them are allocated at this length when the class
        /// loads.
        /// </summary>
        const int MaxStateCount = 65536;
        /// <summary>
        /// Name-to-handle map; ConcurrentDictionary allows lookups and additions from several
        /// threads without stateLock.
        /// </summary>
        static ConcurrentDictionary<string, StateHandle> stateLut = new ConcurrentDictionary<string, StateHandle>();
        static Func<Boolean>[] readBoolDelegates = new Func<Boolean>[MaxStateCount];
        static Func<Int32>[] readIntDelegates = new Func<Int32>[MaxStateCount];
        static Func<Single>[] readFloatDelegates = new Func<Single>[MaxStateCount];
        static Func<Double>[] readDoubleDelegates = new Func<Double>[MaxStateCount];
        static Func<String>[] readStringDelegates = new Func<String>[MaxStateCount];
        static Func<Int64>[] readLongDelegates = new Func<Int64>[MaxStateCount];

        /// <summary>
        /// Write counterparts of the read delegate arrays above, one array per supported type.
        /// </summary>
        static Action<Boolean>[] writeBoolDelegates = new Action<Boolean>[MaxStateCount];
        static Action<Int32>[] writeIntDelegates = new Action<Int32>[MaxStateCount];
        static Action<Single>[] writeFloatDelegates = new Action<Single>[MaxStateCount];
        static Action<Double>[] writeDoubleDelegates = new Action<Double>[MaxStateCount];
        static Action<String>[] writeStringDelegates = new Action<String>[MaxStateCount];
        static Action<Int64>[] writeLongDelegates = new Action<Int64>[MaxStateCount];

        static int stateCount = 0;
        /// <summary>
        /// Plain record of a state's name, id and type code.
        /// </summary>
        public struct StateManagerEntry
        {
            public string name;
            public int id;
            public int type;
        }
        
        /// <summary>
        /// Value storage per type at MaxStateCount entries each: about 64 KB for the bools and 512
        /// KB each for the doubles and longs.
        /// </summary>
        static bool[] sharedBooleans = new bool[MaxStateCount];
        static int[] sharedIntegers = new int[MaxStateCount];
        static float[] sharedFloats = new float[MaxStateCount];
        static double[] sharedDoubles = new double[MaxStateCount];
        static string[] sharedStrings = new string[MaxStateCount];
        static long[] sharedLongs = new long[MaxStateCount];
        static ReaderWriterLockSlim stateLock = new ReaderWriterLockSlim();

        [MethodImpl(MethodImplOptions.NoInlining)]
        static StateManager()
        {
        }

        /// <summary>
        /// Maps T to the typed Register overload, passing that type's default: false, 0, 0f, 0.0,
        /// null or 0L. Only exact type matches count, so int? or decimal reach the exception, whose
        /// message names the type.
        /// </summary>
        public static StateHandle Register<T>(string name)
        {
            var type = typeof(T);
            if (type == typeof(bool))
            {
                return Register(name, default(bool));
            }
            else if (type == typeof(int))
            {
                return Register(name, default(int));
            }
            else if (type == typeof(float))
            {
                return Register(name, default(float));
            }
            else if (type == typeof(double))
            {
                return Register(name, default(double));
            }
            else if (type == typeof(string))
            {
                return Register(name, default(string));
            }
            else if (type == typeof(long))
            {
                return Register(name, default(long));
            }
            throw new InvalidOperationException("Unsupported type " + type);
        }

        /// <summary>
        /// Same dispatch as Register&lt;T&gt;, for the RegisterReadonly overloads.
        /// </summary>
        public static StateHandle RegisterReadonly<T>(string name)
        {
            var type = typeof(T);
            if (type == typeof(bool))
            {
                return RegisterReadonly(name, default(bool));
            }
            else if (type == typeof(int))
            {
                return RegisterReadonly(name, default(int));
            }
            else if (type == typeof(float))
            {
                return RegisterReadonly(name, default(float));
            }
            else if (type == typeof(double))
            {
                return RegisterReadonly(name, default(double));
            }
            else if (type == typeof(string))
            {
                return RegisterReadonly(name, default(string));
            }
            else if (type == typeof(long))
            {
                return RegisterReadonly(name, default(long));
            }
            throw new InvalidOperationException("Unsupported type " + type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowStats()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearAll()
        {
            // allow all to be disposed
            var items = stateLut.ToArray();
            foreach (var kvp in items)
            {
                kvp.Value.DisposeImmediate();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterMatching(string pattern)
        {
            // Returns without changing anything; Unregister and UnregisterHandle do the same.
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Unregister(string name)
        {
            return;
        }
     
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterHandle(StateHandle stateHandle)
        {
            return;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void GetValue(StateHandle stateHandle, out bool value)
        {
            // Reads the handle's field directly, with no type check and no stateLock; every other
            // GetValue overload follows this pattern for its own type.
            value = stateHandle.boolValue;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void SetValue(StateHandle stateHandle, bool value)
        {
            // Writes straight to the handle without checking how it was registered.
            stateHandle.boolValue = value;
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void GetValue(StateHandle stateHandle, out int value)
        {
            value = stateHandle.intValue;
            return;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void SetValue(StateHandle stateHandle, int value)
        {
            stateHandle.intValue = value;
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void GetValue(StateHandle stateHandle, out float value)
        {
            value = stateHandle.floatValue;
            return;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void SetValue(StateHandle stateHandle, float value)
        {
            stateHandle.floatValue = value;
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void GetValue(StateHandle stateHandle, out double value)
        {
            value = stateHandle.doubleValue;
            return;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void SetValue(StateHandle stateHandle, double value)
        {
            stateHandle.doubleValue = value;
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void GetValue(StateHandle stateHandle, out string value)
        {
            value = stateHandle.stringValue;
            return;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void SetValue(StateHandle stateHandle, string value)
        {
            stateHandle.stringValue = value;
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void GetValue(StateHandle stateHandle, out long value)
        {
            value = stateHandle.longValue;
            return;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        public static void SetValue(StateHandle stateHandle, long value)
        {
            stateHandle.longValue = value;
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DumpStates()
        {
            // Takes a snapshot list so it can be sorted; String.CompareTo orders names by the
            // current culture.
            var items = stateLut.ToList();
            items.Sort ((a, b) => {
                var aVal = a.Key;
                var bVal = b.Key;
                if (aVal != null && bVal != null)
                {
                    return aVal.CompareTo(bVal);
                }
                return 0;
            });
            foreach (var kvp in items)
            {
                var state = kvp.Value;
                // Handles with id -1 are left out of the dump.
                if (state.id == -1)
                    continue;
                // Prints one line per handle with a type letter, e.g. F [name] = 1.5; a type code
                // outside these six cases prints nothing.
                switch (state.type)
                {
                    case StateHandle.TypeBoolean:
                        Console.WriteLine("B [{0}] = {1}", state.name, state.boolValue);
                        break;
                    case StateHandle.TypeInteger:
                        Console.WriteLine("I [{0}] = {1}", state.name, state.intValue);
                        break;
                    case StateHandle.TypeFloat:
                        Console.WriteLine("F [{0}] = {1}", state.name, state.floatValue);
                        break;
                    case StateHandle.TypeDouble:
                        Console.WriteLine("D [{0}] = {1}", state.name, state.doubleValue);
                        break;
                    case StateHandle.TypeString:
                        Console.WriteLine("S [{0}] = {1}", state.name, state.stringValue);
                        break;
                    case StateHandle.TypeLong:
                        Console.WriteLine("L [{0}] = {1}", state.name, state.longValue);
                        break;
                }
            }
        }
    }
}
