using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The page stack as the live pages name it, and the layout of the page to come.
    /// </summary>
    public partial class WindowContainer
    {
        public string NextPage { get; set; }

        public Stack<PageBase> NavigationStack => Pages;
    }
}
