/*
 * Declares the APUState phases and APUSwitchState positions along with lifecycle entry points
 * whose parameter lists match the delegates InstrumentManager.Register takes.
 */
using Alvatec.Audio;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public static partial class GenericAPU
    {
        /// <summary>
        /// With no explicit values Off is 0, so a default-initialised field of this type reads Off.
        /// </summary>
        public enum APUState
        {
            Off,
            Starting,
            On,
            Cooldown,
        }

        /// <summary>
        /// Off is 0 here as well, and Start and On follow as 1 and 2.
        /// </summary>
        public enum APUSwitchState
        {
            Off,
            Start,
            On
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeginUpdate(InstrumentHandle handle, GameTime gameTime)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref State state)
        {
           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            
        }
    }
}
