/*
 * A UIControl subclass that holds navigation state handles, an ILS context menu and its item-click
 * handler, two string builders, and the current glide-path info and distance. It overrides the
 * base control's render, update, touch, long-press and dispose hooks.
 */
namespace Alvatec.InfiniteRunway
{
    using System;
    using System.Text;
    using System.Runtime.CompilerServices;
    using Alvatec.Framework;
    using Alvatec.InfiniteRunway.Core;
    using Alvatec.InfiniteRunway.UI;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class ApproachInfoControl
        : UIControl
    {
        /// <summary>
        /// These four arrays are static, so every ApproachInfoControl instance shares one set. The
        /// menu, builders and glide-path fields belong to each instance.
        /// </summary>
        static StateHandle[] navNameState;
        static StateHandle[] navBearingState;
        static StateHandle[] navDistanceState;
        static StateHandle[] navTunedState;

        ContextMenuEx ilsMenu;
        StringBuilder builder;

        GlidePathInfo currentGlidePathInfo;
        float currentDistance;

        StringBuilder cache;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApproachInfoControl()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(RenderingContext context)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CheckLongPress()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnLongPress(TouchActionEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
        }

        /// <summary>
        /// Has the EventHandler signature, so it can be attached to any event of that type, such as
        /// a menu's item-click event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ilsMenu_MenuItemClicked(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update(float p)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
        }
    }
}
