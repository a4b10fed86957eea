namespace LibTessDotNet
{
   	/// <summary>
   	/// Only Clockwise and CounterClockwise override the contour's own winding.
   	/// </summary>
   	public enum ContourOrientation
	{
		/// <summary>
		///   Contour orientation is based on the signed area of the contour.
		/// </summary>
		Original,
		/// <summary>
		///   Forces the contour orientation to be clockwise.
		/// </summary>
		Clockwise,
		/// <summary>
		///   Forces the contour orientation to be counter-clockwise.
		/// </summary>
		CounterClockwise
	}
    
    /// <summary>
    /// ConnectedPolygons also gives neighbour information, while BoundaryContours returns outlines
    /// rather than triangles.
    /// </summary>
    public enum ElementType
    {
        /// <summary>
        /// A polygon with more than three vertices is split into several triangles.
        /// </summary>
        Polygons,
        /// <summary>
        /// Connected polygons are split into triangles.
        /// Each triangle will share an edge with its neighbour.
        /// </summary>
        ConnectedPolygons,
        /// <summary>
        /// Returns a list of groups containing the vertices that
        /// construct a bounding contour around the polygon.
        /// </summary>
        BoundaryContours
    };
    
    /// <summary>
    /// With overlapping contours, EvenOdd leaves the overlap empty while NonZero fills it.
    /// </summary>
    public enum WindingRule
    {
        /// <summary>
        /// Every other region of the polygon is filled.
        /// </summary>
        EvenOdd,
        /// <summary>
        /// Any region with a winding number != 0 is filled.
        /// </summary>
        NonZero,
        /// <summary>
        /// Any region with a winding number > 0 is filled.
        /// </summary>
        Positive,
        /// <summary>
        /// Any region with a winding number &lt; 0 is filled.
        /// </summary>
        Negative,
        /// <summary>
        /// Any region with <c>|winding number| >= 2</c> is filled.
        /// </summary>
        AbsGeqTwo,
    }
}
