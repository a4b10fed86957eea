/*
 * Holds a list of path figures with a stroke width and turns them into GPU buffers on demand.
 * Compile feeds every figure's segments through a fresh GraphicsDevicePathGeometryContext, which
 * sets vertexBuffer, indexBuffer, Bounds and the four draw ranges. Dispose releases the buffers.
 * Changing Figures or StrokeWidth after Compile leaves the buffers as they were until Compile runs
 * again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public class PathGeometry : IDisposable
    {
        #region Fields
        internal VertexBuffer vertexBuffer;
        internal IndexBuffer indexBuffer;
        /// <summary>
        /// Each range is (first vertex in the combined buffer, vertex count, start index, triangle
        /// count); all are zero until Compile sets them.
        /// </summary>
        internal Tuple<int, int, int, int> anchorStencilDrawParams = Tuple.Create(0, 0, 0, 0);
        internal Tuple<int, int, int, int> curveStencilDrawParams = Tuple.Create(0, 0, 0, 0);
        internal Tuple<int, int, int, int> lineStrokeStencilDrawParams = Tuple.Create(0, 0, 0, 0);
        internal Tuple<int, int, int, int> coverDrawParams = Tuple.Create(0, 0, 0, 0);
        #endregion

        #region Properties

        /// <summary>
        /// Gets the figures that make up this geometry.
        /// </summary>
        public IList<PathFigure> Figures { get; private set; }

        public FillRule FillRule { get; set; }

        public float StrokeWidth { get; set; }

        /// <summary>
        /// Gets the bounding rectangle for this Geometry.
        /// </summary>
        public RectangleF Bounds { get; internal set; }

        /// <summary>
        /// Only Compile sets this, and it stays true after figures are added or StrokeWidth
        /// changes.
        /// </summary>
        public bool Compiled { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Initializes a new instance of the PathGeometry class.
        /// </summary>
        public PathGeometry(IEnumerable<PathFigure> figures, FillRule fillRule, float strokeWidth)
        {
            // The figures are enumerated into a new list, so later changes to the passed
            // collection don't reach Figures; null gives an empty list.
            Figures = new List<PathFigure>();

            if (figures != null)
            {
                foreach (var f in figures)
                {
                    Figures.Add(f);
                }
            }

            FillRule = fillRule;
            StrokeWidth = strokeWidth;
        }

        /// <summary>
        /// Defaults: no figures, non-zero fill rule, stroke width 1.
        /// </summary>
        public PathGeometry()
            : this(null, FillRule.NonZero, 1.0f)
        { }

        public void AddPathGeometry(PathGeometry pathGeometry)
        {
            if (pathGeometry == null)
            {
                throw new ArgumentNullException("pathGeometry");
            }

            // Appends the other geometry's figures after the existing ones; buffers are not
            // rebuilt until Compile runs.
            foreach (var f in pathGeometry.Figures)
            {
                Figures.Add(f);
            }
        }

        /// <summary>
        /// isFilled applies to every figure, while each segment passes on its own IsStroked.
        /// Segment types other than the four tested are skipped. A new context per call means the
        /// buffers come from these figures alone.
        /// </summary>
        public void Compile(GraphicsDevice device, bool isFilled)
        {
            GraphicsDevicePathGeometryContext gdpgc = new GraphicsDevicePathGeometryContext(device, StrokeWidth);

            foreach (var figure in Figures)
            {
                gdpgc.BeginFigure(figure.StartPoint, isFilled, figure.IsClosed);

                foreach (var segment in figure.Segments)
                {
                    if (segment is LineSegment)
                    {
                        var lineSegment = segment as LineSegment;
                        gdpgc.AddPoint(lineSegment.EndPoint, segment.IsStroked);
                    }
                    else if (segment is PolyLineSegment)
                    {
                        var polyLineSegment = segment as PolyLineSegment;
                        foreach (var point in polyLineSegment.Points)
                        {
                            // Each polyline point is its own straight segment from the previous
                            // pen position.
                            gdpgc.AddPoint(point, segment.IsStroked);
                        }
                    }
                    else if (segment is QuadraticBezierSegment)
                    {
                        var quadraticBezierSegment = segment as QuadraticBezierSegment;
                        gdpgc.QuadraticBezierTo(
                                quadraticBezierSegment.ControlPoint,
                                quadraticBezierSegment.EndPoint,
                                segment.IsStroked);
                    }
                    else if (segment is CubicBezierSegment)
                    {
                        var cubicBezierSegment = segment as CubicBezierSegment;

                        gdpgc.CubicBezierTo(
                            cubicBezierSegment.ControlPoint1,
                            cubicBezierSegment.ControlPoint2,
                            cubicBezierSegment.EndPoint,
                            segment.IsStroked);
                    }
                }


                // Closes the figure back to its start if it is marked closed; must follow that
                // figure's segments.
                gdpgc.EndFigure();
            }

            // SetData disposes the previous buffers before creating new ones, so repeated compiles
            // replace rather than add buffers.
            gdpgc.SetData(this);
            this.Compiled = true;
        }
        #endregion

        #region Dispose Pattern
        
        /// <summary>
        /// Returns a value that indicates whether this PathGeometry has been disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call does nothing. With disposing false the buffers are only dereferenced,
            // not disposed.
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    if (indexBuffer != null)
                    {
                        indexBuffer.Dispose();
                    }

                    if (vertexBuffer != null)
                    {
                        vertexBuffer.Dispose();
                    }
                }

                indexBuffer = null;
                vertexBuffer = null;
                IsDisposed = true;
            }
        }
        #endregion
    }
}
