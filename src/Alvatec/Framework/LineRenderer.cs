/*
 * Draws world-space polylines, geodesic arcs and closed shapes on an ellipsoid by turning each
 * call into path commands on a LineGeometryContext and rendering the geometry that context hands
 * back. Callers can build a path with BeginLine, MoveTo, LineTo, GeodesicTo and the Close methods
 * and then call Stroke. Or they can use a Draw helper that builds and strokes a whole path in one
 * bracket. Nothing reaches the GPU until Draw(GameTime) calls Flush, which is given the private
 * Draw as its callback; that callback sets the line effect from the stored worldViewProjection and
 * the current viewport, then issues one indexed draw per command. Geographic helpers lift
 * latitudes, longitudes and surface normals to world points through Geodesy at a given altitude
 * before adding them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public class LineRenderer
    {
        /// <summary>
        /// Shader used for every line draw; it is loaded in the constructor and loaded again after
        /// each device reset.
        /// </summary>
        private Effect lineEffect;
        private LineGeometryContext lineGeometryContext;
        private ContentManager Content { get; set; }
        private GraphicsDevice GraphicsDevice { get; set; }
        /// <summary>
        /// Only read when the Draw callback runs during Flush, so the matrix set last before
        /// Draw(GameTime) applies to every stroke flushed then, not the one current when each
        /// stroke was added.
        /// </summary>
        private MatrixD worldViewProjection;

        public LineRenderer(ContentManager content, GraphicsDevice graphicsDevice)
        {
            Content = content;
            GraphicsDevice = graphicsDevice;
            // The device's DeviceReset event reloads the effect through LoadContent, so lineEffect
            // is replaced whenever the device resets.
            GraphicsDevice.DeviceReset += GraphicsDevice_DeviceReset;
            lineGeometryContext = new LineGeometryContext();
            LoadContent();
        }

        private void GraphicsDevice_DeviceReset(object sender, System.EventArgs e)
        {
            LoadContent();
        }

        /// <summary>
        /// Called from the constructor and from the reset handler; each call replaces lineEffect
        /// with the Line effect loaded through the content manager.
        /// </summary>
        protected void LoadContent()
        {
            lineEffect = Content.Load<Effect>("Common\\Effects\\Line");
        }

        public void SetTransform(MatrixD transform)
        {
            lineGeometryContext.SetTransform(transform);
        }

        public void SetWorldViewProjection(MatrixD worldViewProjection)
        {
            this.worldViewProjection = worldViewProjection;
        }

        public void BeginLine()
        {
            lineGeometryContext.BeginLine();
        }

        public void CloseLine()
        {
            lineGeometryContext.CloseLine();
        }

        public void MoveTo(double x, double y, double z)
        {
            lineGeometryContext.MoveTo(x, y, z);
        }

        public void LineTo(double x, double y, double z)
        {
            lineGeometryContext.LineTo(x, y, z);
        }

        public void GeodesicTo(double x, double y, double z, Ellipsoid ellipsoid)
        {
            lineGeometryContext.GeodesicTo(x, y, z, ellipsoid);
        }

        public void CloseGeodesic(Ellipsoid ellipsoid)
        {
            lineGeometryContext.CloseGeodesic(ellipsoid);
        }

        /// <summary>
        /// Strokes the path built by earlier public BeginLine, MoveTo, LineTo, GeodesicTo and Close
        /// calls; the style setters run between Save and Restore, pairing the given color, width
        /// and outline with this one Stroke call.
        /// </summary>
        public void Stroke(Color color, double width, Color outlineColor, double outlineWidth)
        {
            lineGeometryContext.Save();
            lineGeometryContext.SetColor(color);
            lineGeometryContext.SetWidth(width);
            lineGeometryContext.SetOutlineColor(outlineColor);
            lineGeometryContext.SetOutlineWidth(outlineWidth);
            lineGeometryContext.Stroke();
            lineGeometryContext.Restore();
        }

        /// <summary>
        /// Builds and strokes a fresh two-point straight segment from p0 to p1 inside one
        /// Save/Restore bracket, setting both line and outline style explicitly.
        /// </summary>
        public void DrawLine(Vector3D p0, Vector3D p1, Color color, double width, Color outlineColor, double outlineWidth)
        {
            lineGeometryContext.Save();
            lineGeometryContext.BeginLine();
            lineGeometryContext.SetColor(color);
            lineGeometryContext.SetWidth(width);
            lineGeometryContext.SetOutlineColor(outlineColor);
            lineGeometryContext.SetOutlineWidth(outlineWidth);
            lineGeometryContext.MoveTo(p0.X, p0.Y, p0.Z);
            lineGeometryContext.LineTo(p1.X, p1.Y, p1.Z);
            lineGeometryContext.Stroke();
            lineGeometryContext.Restore();
        }

        /// <summary>
        /// Only color and width are set here, so the outline color and width are whatever the
        /// context already holds. Both endpoints are lifted from surface normals to world positions
        /// at the same altitude before GeodesicTo joins them.
        /// </summary>
        public void DrawGeodesic(Ellipsoid ellipsoid, Vector3D startNormal, Vector3D endNormal, double altitude, Color color, double width)
        {
            Vector3D start = Vector3D.Zero;
            Vector3D end = Vector3D.Zero;
            Geodesy.NormalToWorld(ellipsoid, ref startNormal, altitude, out start);
            Geodesy.NormalToWorld(ellipsoid, ref endNormal, altitude, out end);

            lineGeometryContext.Save();
            lineGeometryContext.BeginLine();
            lineGeometryContext.SetColor(color);
            lineGeometryContext.SetWidth(width);
            lineGeometryContext.MoveTo(start.X, start.Y, start.Z);
            lineGeometryContext.GeodesicTo(end.X, end.Y, end.Z, ellipsoid);
            lineGeometryContext.Stroke();
            lineGeometryContext.Restore();
        }

        /// <summary>
        /// Angles are in radians; each latitude/longitude pair becomes a surface normal, and the
        /// normal-based overload does the drawing.
        /// </summary>
        public void DrawGeodesic(Ellipsoid ellipsoid, double startLatRad, double startLonRad, double endLatRad, double endLonRad, double altitude, Color color, double width)
        {
            Vector3D startNormal = Vector3D.Zero;
            Vector3D endNormal = Vector3D.Zero;
            Geodesy.LatLonToNormal(startLatRad, startLonRad, out startNormal);
            Geodesy.LatLonToNormal(endLatRad, endLonRad, out endNormal);

            DrawGeodesic(ellipsoid, startNormal, endNormal, altitude, color, width);
        }

        /// <summary>
        /// Approximates a circle of radiusInMeters around centerNormal with segmentCount vertices,
        /// each found by walking that distance from the center along an evenly stepped bearing and
        /// joined to the previous one by a geodesic arc.
        /// </summary>
        public void DrawSmallCircle(Ellipsoid ellipsoid, Vector3D centerNormal, double radiusInMeters, double altitude, int segmentCount, Color color, double width)
        {
            Vector3D normal = Vector3D.Zero;
            // Bearing 0 gives the first vertex, the one MoveTo starts the path at before
            // CloseGeodesic ends it.
            Geodesy.Destination(ellipsoid, centerNormal, radiusInMeters, 0, out normal);

            Vector3D p = Vector3D.Zero;
            Geodesy.NormalToWorld(ellipsoid, ref normal, altitude, out p);

            lineGeometryContext.Save();
            lineGeometryContext.BeginLine();
            lineGeometryContext.SetColor(color);
            lineGeometryContext.SetWidth(width);
            lineGeometryContext.MoveTo(p.X, p.Y, p.Z);
            // Starts at 1 because vertex 0 is already placed; with segmentCount of 1 or less the
            // loop does not run and the path holds only the start point before closing.
            for (int segmentIndex = 1; segmentIndex < segmentCount; ++segmentIndex)
            {
                // Even bearing steps: for segmentCount 4 the step is π/2, giving vertices at
                // bearings 0, π/2, π and 3π/2 before CloseGeodesic.
                double radBearing = segmentIndex * (2.0 * System.Math.PI / segmentCount);
                Geodesy.Destination(ellipsoid, centerNormal, radiusInMeters, radBearing, out normal);
                Geodesy.NormalToWorld(ellipsoid, ref normal, altitude, out p);
                lineGeometryContext.GeodesicTo(p.X, p.Y, p.Z, ellipsoid);
            }
            lineGeometryContext.CloseGeodesic(ellipsoid);
            lineGeometryContext.Stroke();
            lineGeometryContext.Restore();
        }

        public void DrawSmallCircle(Ellipsoid ellipsoid, double centerLatRad, double centerLonRad, double radiusInMeters, double altitude, int segmentCount, Color color, double width)
        {
            Vector3D centerNormal = Vector3D.Zero;
            Geodesy.LatLonToNormal(centerLatRad, centerLonRad, out centerNormal);
            DrawSmallCircle(ellipsoid, centerNormal, radiusInMeters, altitude, segmentCount, color, width);
        }

        /// <summary>
        /// Corners are taken as start/start, start/end, end/end and end/start in latitude/longitude
        /// order and joined by three GeodesicTo calls followed by CloseGeodesic.
        /// </summary>
        public void DrawSphericalRectangle(Ellipsoid ellipsoid, double startLatRad, double startLonRad, double endLatRad, double endLonRad, double altitude, Color color, double width)
        {
            Vector3D p0, p1, p2, p3;
            Vector3D n0, n1, n2, n3;
            Geodesy.LatLonToWorld(ellipsoid, startLatRad, startLonRad, altitude, out p0, out n0);
            Geodesy.LatLonToWorld(ellipsoid, startLatRad, endLonRad, altitude, out p1, out n1);
            Geodesy.LatLonToWorld(ellipsoid, endLatRad, endLonRad, altitude, out p2, out n2);
            Geodesy.LatLonToWorld(ellipsoid, endLatRad, startLonRad, altitude, out p3, out n3);

            lineGeometryContext.Save();
            lineGeometryContext.BeginLine();
            lineGeometryContext.SetColor(color);
            lineGeometryContext.SetWidth(width);
            lineGeometryContext.MoveTo(p0.X, p0.Y, p0.Z);
            lineGeometryContext.GeodesicTo(p1.X, p1.Y, p1.Z, ellipsoid);
            lineGeometryContext.GeodesicTo(p2.X, p2.Y, p2.Z, ellipsoid);
            lineGeometryContext.GeodesicTo(p3.X, p3.Y, p3.Z, ellipsoid);
            lineGeometryContext.CloseGeodesic(ellipsoid);
            lineGeometryContext.Stroke();
            lineGeometryContext.Restore();
        }

        /// <summary>
        /// Vertex normals are lifted to world space at one shared altitude and joined in array
        /// order by geodesic arcs, then closed. An empty array throws on the index 0 access, and a
        /// single vertex gives only a MoveTo before the close.
        /// </summary>
        public void DrawSphericalPolygon(Ellipsoid ellipsoid, Vector3D[] polygonVertexNormals, double altitude, Color color, double width)
        {
            lineGeometryContext.Save();
            lineGeometryContext.BeginLine();
            lineGeometryContext.SetColor(color);
            lineGeometryContext.SetWidth(width);
            
            Vector3D p = Vector3D.Zero;
            Geodesy.NormalToWorld(ellipsoid, ref polygonVertexNormals[0], altitude, out p);
            lineGeometryContext.MoveTo(p.X, p.Y, p.Z);
            for (int i = 1; i < polygonVertexNormals.Length; ++i)
            {
                Geodesy.NormalToWorld(ellipsoid, ref polygonVertexNormals[i], altitude, out p);
                lineGeometryContext.GeodesicTo(p.X, p.Y, p.Z, ellipsoid);
            }
            lineGeometryContext.CloseGeodesic(ellipsoid);
            lineGeometryContext.Stroke();
            lineGeometryContext.Restore();
        }

        /// <summary>
        /// Each get converts the Draw method group into a new delegate with the callback shape that
        /// Flush expects.
        /// </summary>
        private System.Action<LineGeometryContext.DrawCommand[], int, LineGeometryContext.Vertex[], int, int[], int> flushAction { get { return Draw; } }

        /// <summary>
        /// Callback passed to Flush: it receives the command array and the shared vertex and index
        /// arrays, and walks only the first drawCommandCount commands, each naming its own vertex
        /// and index range within those arrays.
        /// </summary>
        private void Draw(LineGeometryContext.DrawCommand[] drawCommands, int drawCommandCount, LineGeometryContext.Vertex[] vertices, int vertexCount, int[] indices, int indexCount)
        {
            // Lines draw with no depth test, with alpha blending and with no culling, so triangles
            // of either winding show; these device states stay set after the method returns.
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            for (int i = 0; i < drawCommandCount; ++i)
            {
                LineGeometryContext.DrawCommand drawCommand = drawCommands[i];
                
                Viewport viewport = GraphicsDevice.Viewport;
                // The parameters come from the viewport and stored matrix as they are at flush
                // time, and pass 0 is applied again before each command's draw.
                lineEffect.Parameters["feather"].SetValue(0.5f);
                lineEffect.Parameters["viewport"].SetValue(new Vector4(viewport.X, viewport.Y, viewport.Width, viewport.Height));
                lineEffect.Parameters["worldViewProj"].SetValue(worldViewProjection.ToMatrix());
                lineEffect.CurrentTechnique.Passes[0].Apply();
                // IndexCount is divided by 3 because a triangle list's primitive count is in
                // triangles; a command with 12 indices draws 4 triangles from its StartIndex and
                // StartVertex.
                GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, drawCommand.StartVertex, drawCommand.VertexCount, indices, drawCommand.StartIndex, drawCommand.IndexCount / 3, LineGeometryContext.Vertex.VertexDeclaration);
            }
        }

        /// <summary>
        /// This is the only route to the GPU: it hands the Draw callback to the context's Flush,
        /// which supplies the commands and geometry; gameTime is not read.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            lineGeometryContext.Flush(flushAction);
        }
    }
}
