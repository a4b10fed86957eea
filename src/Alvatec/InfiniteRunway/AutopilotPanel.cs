/*
 * A Canvas of a given width and height that holds paired label and status TextBlocks for the
 * autopilot, altitude and heading. It overrides Render.
 */
namespace Alvatec.InfiniteRunway
{
    using System.Runtime.CompilerServices;
    using Alvatec.Framework;
    using Alvatec.RenleLix;
    using Alvatec.RenleLix.Aircraft;
    using Alvatec.RenleLix.UI;
    using Alvatec.InfiniteRunway;
    using Alvatec.InfiniteRunway.Core;
    using Alvatec.InfiniteRunway.UI;
    using Alvatec.Terrain;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    
    public class AutopilotPanel : Canvas
    {
        TextBlock autopilotLabel;
        TextBlock autopilotStatusLabel;

        TextBlock altLabel;
        TextBlock altStatusLabel;

        TextBlock hdgLabel;
        TextBlock hdgStatusLabel;

        /// <summary>
        /// Width and height go unchanged to the Canvas base constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AutopilotPanel(int width, int height)
            : base(width, height)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(RenderingContext context)
        {
        }
    }
}
