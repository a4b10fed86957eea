using System.Collections.Generic;
using Microsoft.Xna.Framework;

using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Utils
{
    /// <summary>
    /// Represents a geometric area made up of a series of points in the XNA coordinate system.
    /// </summary>
    public class Region
    {
        /// <summary>
        /// Sets the points.
        /// </summary>
        /// <value>
        /// The points.
        /// </value>
        public List<Vector2> Points
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {}
        }
    }
}
