/*
 * Defines a Button subclass that replaces the base rendering and click hooks and also takes raw
 * finger press and release events. Its font choices are kept as int values, and its size as
 * separate width and height ints.
 */
using Newtonsoft.Json.Linq;
using Microsoft.Xna.Framework;
using Alvatec.Framework;
using Alvatec.Iap;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    class UpgradeButton
        : Button
    {
        // ============================================
        // === Private variables
        // ============================================
        private int textFont;
        private int glyphFont;
        private int buttonWidth;
        private int buttonHeight;
        private int width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
        private int height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UpgradeButton()
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(RenderingContext context)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnButtonClicked()
        {
        }
        /// <summary>
        /// These two overrides are internal, so only code in this assembly can route touches to
        /// them, while OnButtonClicked stays protected for derived types.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
        }
    }
}
