using System;

namespace Alvatec.InfiniteRunway.LocalAPI
{
    /// <summary>
    /// Describes one state entry: its path, its runtime type and its ID.
    /// </summary>
    public struct StateInfo
    {
        /// <summary>
        /// The variable path of the state
        /// </summary>
        public string Path;

        /// <summary>
        /// The Type of the state
        /// </summary>
        public Type Type;

        /// <summary>
        /// The unique state ID
        /// </summary>
        public int ID;
    }
}
