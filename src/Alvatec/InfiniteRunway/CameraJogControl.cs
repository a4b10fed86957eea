/*
 * A JogControl subclass that overrides rollover handling and item drawing. It has an
 * EventHandler-shaped method for a current-column-change event.
 */
namespace Alvatec.InfiniteRunway
{
    using System;
    using System.Runtime.CompilerServices;
    using Alvatec.Framework;
    using Alvatec.InfiniteRunway;
    using Alvatec.InfiniteRunway.Core;
    using Alvatec.InfiniteRunway.UI;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    
    public class CameraJogControl
        : JogControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CameraJogControl()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void CameraJogControl_CurrentColumnChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// x and y come by ref, so whatever the override leaves in them is what the caller sees
        /// afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void HandleRollover(ref int x, ref int y, bool rollover)
        {
        }

        /// <summary>
        /// Each call gets the item, its rectangle, whether to draw a background, and the item's
        /// index together with the total count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DrawItem(RenderingContext context, ref Rectangle rectangle, JogControlItem item, bool showBackground, int index, int count)
        {
        }
    }
}
