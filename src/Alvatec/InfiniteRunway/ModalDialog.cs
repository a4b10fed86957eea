/*
 * A Grid that wraps a single UIControl as a dialog. Its open overloads take a position and
 * optionally bounds, and open as modal by default. It also has handlers for game pause and
 * modal-dialog changes.
 */
using Alvatec.Framework;
using Alvatec.Interfaces;
using Microsoft.Xna.Framework;
using System;

namespace Alvatec.InfiniteRunway
{
    public class ModalDialog : Grid
    {
        UIControl control;

        public ModalDialog(UIControl control) : base()
        {
        }
        private void Instance_Paused(object sender, EventArgs e)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        private void UIManager_ModalDialogChanged(object sender, EventArgs e)
        {
        }

        public void Close()
        {
        }

        /// <summary>
        /// setModal defaults to true, so callers must pass false for a non-modal open.
        /// </summary>
        internal void Open(Vector2 position, bool setModal = true)
        {
        }

        internal void Open(Vector2 position, Rectangle bounds, bool setModal = true)
        {
        }
    }
}
