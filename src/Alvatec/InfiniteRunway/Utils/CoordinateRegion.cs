using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Alvatec.Framework;

using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Utils
{
    /// <summary>
    /// Represents a geographical region formed from a series of coordinate points.
    /// </summary>
    public class CoordinateRegion
    {

        /// <summary>
        /// Sets the points.
        /// </summary>
        /// <value>
        /// The points.
        /// </value>
        public List<Coordinate> Points
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {}
        }

        /// <summary>
        /// Cached rectangle around the points. UpdateBounds is named as the step that refreshes it.
        /// </summary>
        RectangleD bounds;

        /// <summary>
        /// Updates the points used to determine if a given coordinate is within the region.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateBounds()
        {
        }

        
    }
}
