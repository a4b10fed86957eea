using System;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Switches the views set on the running simulation.
    /// </summary>
    [Flags]
    public enum GameFlags
    {
        HideModelVisible = 1
    }
}
