/*
 * Show puts nothing on screen and calls the callback with true at once, ignoring the duration.
 */
using System;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class PurchaseInfoControl
    {
        static TextBlock infoTextBlock;

        public PurchaseInfoControl()
        {
        }

        public static void Show(string duration, Action<bool> completed)
        {
            completed(true);
        }


        /// <summary>
        /// Stretches the text block to its parent's transformed width, keeping its position and
        /// height.
        /// </summary>
        private static void SetTextBlockSizes(TextBlock textBlock)
        {
            var bounds = textBlock.Bounds;
            bounds.Width = textBlock.Parent.TransformedBounds.Width;
            textBlock.Bounds = bounds;
        }
    }
}
