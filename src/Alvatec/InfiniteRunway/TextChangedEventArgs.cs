using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A text edit about to be applied: the text before it and the text after it.
    /// </summary>
    public class TextChangedEventArgs : EventArgs
    {
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public bool Cancel { get; set; }
    }
}
