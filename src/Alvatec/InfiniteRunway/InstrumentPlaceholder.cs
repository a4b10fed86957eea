/*
 * Offers the same Create, Update and Destroy entry points as a real display, but each Update only
 * fills the instrument area with a near-black rectangle, and Create and Destroy keep no state.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using static System.Net.Mime.MediaTypeNames;

namespace Alvatec.InfiniteRunway
{
    public static class InstrumentPlaceholder
    {
        public static void Update(InstrumentHandle handle, GameTime gameTime,
            RenderingContext rc, int width, int height)
        {
            rc.DrawRectangle(0, 0, width, height, new Color(16, 16, 16), Color.Transparent, 1, 0, 0, 0, 0);
        }

        public static void Destroy(InstrumentHandle handle)
        {

        }

        public static void Create(InstrumentHandle handle, string name, string[] inputs)

        {
        }
    }
}
