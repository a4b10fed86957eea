using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The page types before and after a navigation, and whether the old page left the stack.
    /// </summary>
    public class PageChangedEventArgs : EventArgs
    {
        public Type PreviousPage { get; private set; }
        public Type CurrentPage { get; private set; }
        public bool PreviousPageRemoved { get; private set; }

        public PageChangedEventArgs(Type previousPage, Type currentPage, bool previousPageRemoved = false)
        {
            PreviousPage = previousPage;
            CurrentPage = currentPage;
            PreviousPageRemoved = previousPageRemoved;
        }
    }
}
