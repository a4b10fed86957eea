/*
 * Carries the previously selected and the newly selected JogControlItem when a jog control's
 * selected item changes.
 */
using System;

namespace Alvatec.InfiniteRunway
{
    public class JogControlItemChangedEventArgs : EventArgs
    {
        public JogControlItem OldItem { get; }
        public JogControlItem Item { get; }

        public JogControlItemChangedEventArgs(JogControlItem oldItem, JogControlItem item)
        {
            OldItem = oldItem;
            Item = item;
        }
    }
}
