/*
 * Keeps a Canvas and a TextBlock for a message. The constructor and Show take message text plus a
 * horizontal alignment, UpdateMessage takes only new text, and Hide takes no arguments.
 */
using Alvatec.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    class WaitDialog
    {
        // ============================================
        // === Constructors/Destructors
        // ============================================
        #region Constructors/Destructors
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WaitDialog(string message, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center)
        {
        }
        /// <summary>
        /// Omitting the alignment passes HorizontalAlignment.Center, the same default the
        /// constructor uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Show(string messageText, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMessage(string newMessage)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Hide()
        {
        }
        #endregion Methods

        private Canvas canvas;
        private TextBlock message;
    }
}
