/*
 * Declares a processor whose constructor and static ProcessFuelData method both have empty bodies,
 * so neither creating one nor calling ProcessFuelData reads or changes any state.
 */
using System.IO.Compression;


using System.Runtime.Serialization.Json;


using ProtoBuf;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System.Runtime.CompilerServices;
using System.IO.Compression;
using LZ4;

namespace Alvatec.InfiniteRunway.Utils
{
    public class FuelDataProcessor
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FuelDataProcessor()
        {}
        /// <summary>
        /// Processes the fuel data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ProcessFuelData()
        {}
    }
}
