/*
 * Builds, edits and searches an airport's taxiway graph. World-space nodes and edges live in
 * graphNodes and graphEdges, which edges reference by list index. Nodes are added through a
 * merge-by-distance step, edges get lat/lon bounds when added, and snapping and removal helpers
 * keep positions and bounds in step. CreateAStarGraph then turns the lists into AStarNode objects
 * at the same indices, and the path queries, the start-location check and the debug overlay all
 * run on those nodes. SaveTaxiwayGraph writes both lists into the cache under the airport's ICAO
 * code.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public partial class AirportPackageDataModel
    {
        enum AirportLoadFailureReason
        {
            Unknown,
            DownloadFailure,
            ModelLoadFailure
        }

        public enum AirportFileSource
        {
            FileSystem,
            Database
        }

        /// <summary>
        /// Returns true for an empty string because the loop never runs, and false as soon as any
        /// character is not an upper-case letter, so "RWY1" or "RW Y" give false.
        /// </summary>
        bool IsAllUpper(string input)
        {
            for (int i = 0; i < input.Length; i++)
            {
                if (!Char.IsUpper(input[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Runs a Category A path search from every start location to every end of every runway and
        /// stores a TaxiwayGraphState per runway end identifier. A path through both a hold-short
        /// node and a runway node is OK, one through only one of them is Partial, and a missing
        /// path or one through neither is Unreachable.
        /// </summary>
        public void CheckTaxiwayGraph()
        {
            // Search radius handed to GetNearestNode for both the start location and the runway
            // end, in the units Geodesy.Distance returns.
            double maxDistance = 75;
            StringBuilder sb = new StringBuilder();
            int count = 0;

            List<SceneryManagerStartLocation> objectsToCheck = new List<SceneryManagerStartLocation>();

            foreach (var objectIndex in Objects)
            {
                var obj = GetObjectInfo(objectIndex);

                if (obj.ObjectType == SceneryObjectType.StartLocation)
                {
                    objectsToCheck.Add(obj as SceneryManagerStartLocation);
                }
            }

            foreach (var start in objectsToCheck)
            {
                // Coordinate takes longitude first and latitude second, the same order
                // CreateAStarGraph uses.
                Coordinate position = new Coordinate(start.longitude, start.latitude);

                foreach (var runway in this.Airport.Runways)
                {
                    foreach (var rwEnd in runway.Definition.RunwayEnds)
                    {
                        var path = GetPath(position, rwEnd.Location, maxDistance, Category.A);
                        // GetPath gives null when no graph node lies within maxDistance of either
                        // the start location or the runway end.
                        if (path == null)
                        {
                            start.TaxiwayGraphState[rwEnd.Identifier] = TaxiwayGraphState.Unreachable;
                            continue;
                        }

                        string lastHoldShort = string.Empty;

                        sb.Clear();
                        bool hasRunway = false;
                        bool hasHoldShort = false;

                        foreach (var edge in path.Edges)
                        {
                            // The cast relies on each node's Tag holding a GraphNodeType, which
                            // CreateAStarGraph supplies when it builds the nodes. Only each edge's
                            // End node is classified, so the node the path starts from never
                            // counts toward hold-short or runway.
                            GraphNodeType nodeType = (GraphNodeType)edge.End.Tag;
                            if (nodeType == GraphNodeType.Holdshort)
                            {
                                sb.AppendFormat("(Hold) {0}, ", edge.End.Name);
                                hasHoldShort = true;
                            }
                            else if (nodeType == GraphNodeType.RunwayEdge)
                            {
                                sb.AppendFormat("(Runway) {0}, ", edge.End.Name);
                                hasRunway = true;
                            }
                            else if (nodeType == GraphNodeType.RunwayCenterline)
                            {
                                sb.AppendFormat("(Runway) {0}, ", edge.End.Name);
                                hasRunway = true;
                            }

                            if (!string.IsNullOrEmpty(edge.Name) && edge.Name.Length < 3 && edge.Name != lastHoldShort)
                            {
                                sb.AppendFormat("{0}, ", edge.Name);
                                lastHoldShort = edge.Name;
                            }
                        }

                        // The non-short-circuit operators give the same result as && and || here.
                        // For example, a path with a hold-short node but no runway node fails the
                        // first test, passes the second and is marked Partial.
                        if (hasHoldShort & hasRunway)
                            start.TaxiwayGraphState[rwEnd.Identifier] = TaxiwayGraphState.OK;
                        else if (hasHoldShort | hasRunway)
                            start.TaxiwayGraphState[rwEnd.Identifier] = TaxiwayGraphState.Partial;
                        else
                            start.TaxiwayGraphState[rwEnd.Identifier] = TaxiwayGraphState.Unreachable;
                    }
                }
                // Progress is computed before count is incremented, so with four start locations
                // the reports are 0, 25, 50 and 75 percent. An empty list never enters the loop,
                // so the division cannot run with a zero count.
                TaxiwayProcessingState = string.Format("Checking taxiway layout: {0}%", Math.Round((float)(count * 100) / objectsToCheck.Count));
                count++;
            }
        }

        /// <summary>
        /// Rebuilds aStarNodes so that entry i matches graphNodes[i], which is what lets the edges'
        /// StartNodeIndex and EndNodeIndex address the new nodes directly. Only Aircraft and
        /// RunwayCenterline edges become connections. Every connection is made in both directions
        /// with the same arguments, so the search graph is undirected whatever direction an edge
        /// was stored in.
        /// </summary>
        void CreateAStarGraph()
        {
            aStarNodes.Clear();

            for (int i = 0; i < graphNodes.Count; i++)
            {
                var graphNode = graphNodes[i];
                var wp = graphNode.Position;

                double lat, lon, height;
                // WorldToLatLon yields radians here, hence the ToDegrees conversion before
                // building the Coordinate.
                Geodesy.WorldToLatLon(Ellipsoid.Default, ref wp, out lat, out lon, out height);

                AStarNode node = new AStarNode(new Coordinate(MathHelperD.ToDegrees(lon), MathHelperD.ToDegrees(lat)), graphNode.Name, graphNode.NodeType);
                aStarNodes.Add(node);
            }

            for (int i = 0; i < graphEdges.Count; i++)
            {
                var graphEdge = graphEdges[i];
                if (graphEdge.Usage == Usage.Aircraft || graphEdge.Usage == Usage.RunwayCenterline)
                {
                    var startNode = aStarNodes[graphEdge.StartNodeIndex];
                    var endNode = aStarNodes[graphEdge.EndNodeIndex];

                    string taxiwayName = string.Empty;

                    // Names of three characters or fewer are kept and longer ones become empty.
                    // For example, "A1" is kept, while "Apron" is stored as "".
                    if (graphEdge.Name.Length < 4)
                        taxiwayName = graphEdge.Name;

                    startNode.Connect(endNode, 1, (float)graphEdge.MaxCategory, taxiwayName, graphEdge.Usage == Usage.RunwayCenterline);
                    endNode.Connect(startNode, 1, (float)graphEdge.MaxCategory, taxiwayName, graphEdge.Usage == Usage.RunwayCenterline);
                }
            }

            // The graph counts as present only with at least three nodes.
            this.HasTaxiwayGraph = (graphNodes.Count > 2);
        }

        /// <summary>
        /// Writes two DataContract documents back to back into one stream, nodes first and then
        /// edges, so any reader has to deserialize them in that order. The stream is rewound before
        /// it is passed to the cache so the write starts at the beginning. Any exception is
        /// swallowed, and the caller gets no sign that the save failed.
        /// </summary>
        private void SaveTaxiwayGraph()
        {
            try
            {
                var nodeSerializer = new DataContractSerializer(typeof(GraphNode[]));
                var edgeSerializer = new DataContractSerializer(typeof(GraphEdge[]));

                using (MemoryStream ms = new MemoryStream())
                {
                    nodeSerializer.WriteObject(ms, graphNodes.ToArray());
                    edgeSerializer.WriteObject(ms, graphEdges.ToArray());
                    ms.Seek(0, SeekOrigin.Begin);
                    cache.Write(this.AirportProperties.ICAO + "_taxidata", ms, string.Empty, DateTimeOffset.UtcNow);
                }
            }
            catch (Exception)
            {
            }
        }

        private void LoadTaxiwayGraph()
        {
        }

        /// <summary>
        /// Checks every RunwayEdge-usage edge, measuring from the node's position to the closest
        /// point MathUtils.ClosestPointOnLine gives for the edge's two end positions, and keeps the
        /// nearest one closer than 80. Because any accepted distance is below 80, minDistance stays
        /// at double.MaxValue only when nothing qualified, and then the result is a default
        /// GraphEdge with a false return.
        /// </summary>
        bool GetNearestRunwayEdge(GraphNode node, out GraphEdge result)
        {
            double minDistance = double.MaxValue;
            double maxDistance = 80;
            GraphEdge foundEdge = new GraphEdge();

            for (int i = 0; i < this.graphEdges.Count; i++)
            {
                GraphEdge edge = this.graphEdges[i];
                if (edge.Usage == Usage.RunwayEdge)
                {
                    GraphNode start = this.graphNodes[edge.StartNodeIndex];
                    GraphNode end = this.graphNodes[edge.EndNodeIndex];

                    Vector3D wp1 = start.Position;
                    Vector3D wp2 = end.Position;
                    Vector3D wp3 = node.Position;

                    Vector3D point = MathUtils.ClosestPointOnLine(ref wp1, ref wp2, ref wp3);
                    var diff = wp3 - point;
                    var d = diff.Length();
                    if (d < minDistance && d < maxDistance)
                    {
                        foundEdge = edge;
                        minDistance = d;
                    }
                }
            }

            result = new GraphEdge();
            if (minDistance < double.MaxValue)
            {
                result = foundEdge;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Direction matters: an edge stored from b to a does not match a query for a to b. The
        /// search is a linear scan of all edges.
        /// </summary>
        bool EdgeExists(int startNode, int endNode)
        {
            for (int i = 0; i < this.graphEdges.Count; i++)
            {
                GraphEdge edge = this.graphEdges[i];
                if (startNode == edge.StartNodeIndex && endNode == edge.EndNodeIndex)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Updates every stored edge with this exact start and end, not just the first one. Each
        /// match is read, changed and written back at the same index. The reverse direction is left
        /// untouched.
        /// </summary>
        void SetEdgeCategory(int startNode, int endNode, Category category)
        {
            for (int i = 0; i < this.graphEdges.Count; i++)
            {
                GraphEdge edge = this.graphEdges[i];
                if (startNode == edge.StartNodeIndex && endNode == edge.EndNodeIndex)
                {
                    edge.MaxCategory = category;
                    this.graphEdges[i] = edge;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first existing node within 0.5 units instead of adding a
        /// duplicate. For example, after adding (0,0,0), adding (0.3,0,0) returns the same index,
        /// while (0.6,0,0) adds a new node. A merged node takes the new type only if its own type
        /// is Unknown, a non-empty name always overwrites the old one, and the first match in list
        /// order wins rather than the nearest.
        /// </summary>
        int AddGraphNode(Vector3D position, GraphNodeType type = GraphNodeType.Unknown, string name = "")
        {
            for (int i = 0; i < graphNodes.Count; i++)
            {
                var node = graphNodes[i];
                Vector3D wp2 = node.Position;

                double distance;
                Vector3D.Distance(ref position, ref wp2, out distance);

                double min = 0.5;
                if (distance < min)
                {
                    if (node.NodeType == GraphNodeType.Unknown && type != GraphNodeType.Unknown)
                        node.NodeType = type;

                    if (!string.IsNullOrEmpty(name))
                        node.Name = name;

                    graphNodes[i] = node;
                    return i;
                }
            }

            // Each new node takes the next globalNodeID, so global IDs keep increasing across all
            // additions.
            graphNodes.Add(new GraphNode() { Position = position, NodeType = type, Name = name, GlobalID = globalNodeID++ });

            return graphNodes.Count - 1;
        }

        /// <summary>
        /// Unlike AddGraphNode, this sets the node type unconditionally, so passing Unknown clears
        /// a known type. The bounds of every edge touching the node are recomputed afterwards,
        /// because the Bounds intersection test in SnapToNearestEdge would otherwise work on stale
        /// boxes.
        /// </summary>
        void UpdateGraphNodePosition(int nodeIndex, Vector3D newPosition, GraphNodeType type)
        {
            var node = graphNodes[nodeIndex];
            node.Position = newPosition;
            node.NodeType = type;

            graphNodes[nodeIndex] = node;

            // Update edge bounding boxes
            for (int i = 0; i < graphEdges.Count; i++)
            {
                var currentEdge = graphEdges[i];

                if (currentEdge.StartNodeIndex == nodeIndex || currentEdge.EndNodeIndex == nodeIndex)
                {
                    ComputeEdgeBounds(ref currentEdge);
                    graphEdges[i] = currentEdge;
                }
            }
        }

        /// <summary>
        /// Bounds need both node indices to point at existing entries in graphNodes, so the nodes
        /// have to be added before the edge.
        /// </summary>
        void AddEdge(GraphEdge edge)
        {
            ComputeEdgeBounds(ref edge);
            graphEdges.Add(edge);
        }

        /// <summary>
        /// Fills MinCoords, MaxCoords and Bounds from the two end nodes' latitude and longitude, in
        /// the radians WorldToLatLon returns, and sets Distance to the geodesic length. A self-loop
        /// returns early and keeps whatever bounds the edge already had. Both node lookups run
        /// before that check, so even a self-loop needs a valid index.
        /// </summary>
        void ComputeEdgeBounds(ref GraphEdge edge)
        {
            Coordinate a = new Coordinate(double.MaxValue, double.MaxValue);
            Coordinate b = new Coordinate(double.MinValue, double.MinValue);

            var node1 = graphNodes[edge.StartNodeIndex];
            var node2 = graphNodes[edge.EndNodeIndex];

            if (edge.StartNodeIndex == edge.EndNodeIndex)
                return;

            double lat, lon, lat2, lon2, height;
            Geodesy.WorldToLatLon(Ellipsoid.Default, ref node1.Position, out lat, out lon, out height);
            Geodesy.WorldToLatLon(Ellipsoid.Default, ref node2.Position, out lat2, out lon2, out height);

            a.Latitude = (float)Math.Min(lat, a.Latitude);
            a.Longitude = (float)Math.Min(lon, a.Longitude);
            b.Latitude = (float)Math.Max(lat, b.Latitude);
            b.Longitude = (float)Math.Max(lon, b.Longitude);

            a.Latitude = (float)Math.Min(lat2, a.Latitude);
            a.Longitude = (float)Math.Min(lon2, a.Longitude);
            b.Latitude = (float)Math.Max(lat2, b.Latitude);
            b.Longitude = (float)Math.Max(lon2, b.Longitude);

            edge.MinCoords = a;
            edge.MaxCoords = b;
            edge.Bounds = new RectangleD(a.Longitude, a.Latitude, b.Longitude - a.Longitude, b.Latitude - a.Latitude);
            // Widening the box keeps a purely north-south or east-west edge from having zero width
            // or height, so Intersects can still detect it.
            edge.Bounds.Inflate(0.000001, 0.000001);
            edge.Distance = Geodesy.Distance(Ellipsoid.Default, lat, lon, lat2, lon2);
        }

        /// <summary>
        /// Projects Point onto the segment from a to b and clamps the result to the segment's ends.
        /// For example, with a=(0,0,0) and b=(10,0,0), Point (4,3,0) gives dot 4 and returns
        /// (4,0,0), Point (-2,1,0) returns a, and Point (12,1,0) returns b.
        /// </summary>
        Vector3D PointOnLine(ref Vector3D a, ref Vector3D b, ref Vector3D Point)
        {
            // Get vector between point and line origin
            Vector3D delta = Point - a;

            // Get line vector
            Vector3D lineVec = b - a;
            double max_dist = lineVec.Length();

            // Normalize line vector for dot product
            lineVec.Normalize();

            // Get dot product
            double dot = Vector3D.Dot(lineVec, delta);

            if (dot < 0.0)
                return a;

            if (dot > max_dist)
                return b;

            lineVec *= (dot);

            return a + lineVec;
        }


        /// <summary>
        /// Moves either endpoint of line2 onto line1 when it lies within a tolerance of line1,
        /// giving the moved node a type taken from line1's usage. The bounding-box test first
        /// rejects pairs that cannot be close. End positions are copied before any move, so the
        /// second test still measures against line1's original positions.
        /// </summary>
        void SnapToNearestEdge(GraphEdge line1, GraphEdge line2)
        {
            if (!line1.Bounds.Intersects(line2.Bounds))
                return;

            // Don't snap if lines are joined together
            if (line1.StartNodeIndex == line2.EndNodeIndex || line2.StartNodeIndex == line1.EndNodeIndex)
                return;

            var ln1Node1 = graphNodes[line1.StartNodeIndex];
            var ln1Node2 = graphNodes[line1.EndNodeIndex];

            var ln2Node3 = graphNodes[line2.StartNodeIndex];
            var ln2Node4 = graphNodes[line2.EndNodeIndex];

            Vector3D node1 = ln1Node1.Position;
            Vector3D node2 = ln1Node2.Position;
            Vector3D node3 = ln2Node3.Position;

            Vector3D node4 = ln2Node4.Position;

            // An Aircraft or other line1 usage leaves the type as Unknown, and
            // UpdateGraphNodePosition then writes that Unknown over the moved node's type.
            GraphNodeType newNodeType = GraphNodeType.Unknown;

            if (line1.Usage == Usage.RunwayEdge)
                newNodeType = GraphNodeType.RunwayEdge;
            else if (line1.Usage == Usage.RunwayCenterline)
                newNodeType = GraphNodeType.RunwayCenterline;
            else if (line1.Usage == Usage.HoldShort)
                newNodeType = GraphNodeType.Holdshort;

            // The tolerance is 0.1 by default and 1 when either line is a RunwayEdge. Aircraft or
            // RunwayCenterline on either line raises it to 2, overriding the runway-edge value, so
            // a RunwayEdge line1 with an Aircraft line2 gets 2.
            double maxDistance = 0.1;
            if (line2.Usage == Usage.RunwayEdge || line1.Usage == Usage.RunwayEdge)
                maxDistance = 1;

            if (line2.Usage == Usage.Aircraft || line1.Usage == Usage.RunwayCenterline || line1.Usage == Usage.Aircraft || line2.Usage == Usage.RunwayCenterline)
                maxDistance = 2;

            // If distance from point to line is less than tolerance, attach point to line
            {
                double distance = MathUtils.DistanceFromLine(ref node1, ref node2, ref node3);
                Vector3D point = MathUtils.ClosestPointOnLine(ref node1, ref node2, ref node3);

                if (distance < maxDistance)
                {
                    UpdateGraphNodePosition(line2.StartNodeIndex, point, newNodeType);
                }
            }

            {
                double distance = MathUtils.DistanceFromLine(ref node1, ref node2, ref node4);
                Vector3D point = MathUtils.ClosestPointOnLine(ref node1, ref node2, ref node4);

                if (distance < maxDistance)
                {
                    UpdateGraphNodePosition(line2.EndNodeIndex, point, newNodeType);
                }
            }
        }

        /// <summary>
        /// Removes every edge whose start lies exactly at position1 and whose end lies exactly at
        /// position2, since the distances must be at most 0. Direction matters, and the nodes
        /// themselves stay in graphNodes.
        /// </summary>
        bool RemoveEdgeBetweenPositions(Vector3D position1, Vector3D position2)
        {
            bool removed = false;

            for (int i = 0; i < graphEdges.Count; i++)
            {
                var edge = graphEdges[i];
                var wp1 = graphNodes[edge.StartNodeIndex].Position;
                var wp2 = graphNodes[edge.EndNodeIndex].Position;

                double d1, d2;
                Vector3D.Distance(ref position1, ref wp1, out d1);
                Vector3D.Distance(ref position2, ref wp2, out d2);

                if (d1 <= 0 && d2 <= 0)
                {
                    graphEdges.RemoveAt(i);
                    // Stepping back after RemoveAt keeps the edge that shifted into slot i from
                    // being skipped.
                    i--;
                    removed = true;
                }
            }

            return removed;
        }

        /// <summary>
        /// Debug overlay that draws labelled nodes and edge midpoints, edge lines, and a live path
        /// from the node nearest the camera to the node nearest the editor cursor. It indexes
        /// aStarNodes alongside graphNodes, so it expects CreateAStarGraph to have run after the
        /// last node was added. Labels are drawn twice, offset by one pixel in black and then in
        /// white, to give a drop shadow.
        /// </summary>
        public void DrawTaxiwayNetwork(RenderingContext context)
        {
            if (InfiniteRunwayCore.Instance.CurrentCamera == null)
                return;

            // Near and far planes of 1 and 25000 are used for all projections in this method. A
            // projected Z below 1 is taken as inside that depth range.
            var projection = InfiniteRunwayCore.Instance.CurrentCamera.GetProjectionMatrix(InfiniteRunwayGame.Instance.Graphics.GraphicsDevice.Viewport.AspectRatio, 1.0, 25000);
            var viewport = new Viewport(0, 0, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferWidth, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferHeight);

            ShadingData shd = InfiniteRunwayCore.Instance.ShadingData;

            UIUtils.GetFontForCurrentDpi("Consolas", Theme.TextSizes.Small);
            int mediumFont = UIUtils.GetFontForCurrentDpi("Consolas", Theme.TextSizes.Medium);

            for (int i = 0; i < graphNodes.Count; i++)
            {
                var node = graphNodes[i];
                var aStarNode = aStarNodes[i];

                bool doRender = true;
                bool renderDetails = true;

                Vector3D wp = node.Position;

                Vector3D cameraPos = InfiniteRunwayCore.Instance.CurrentCamera.Position;

                double distance1 = Geodesy.Distance(Ellipsoid.Default, wp, cameraPos);
                // Nodes farther than 150 from the camera are skipped, which keeps the labels
                // readable.
                if (distance1 > 150)
                    continue;

                if (node.NodeType != GraphNodeType.Unknown)
                    renderDetails = true;

                if (doRender)
                {
                    Vector3D p2 = MathHelperD.Project(viewport, node.Position, projection, shd.viewD, MatrixD.Identity);

                    if (p2.Z < 1)
                    {
                        context.DrawCircle((float)p2.X, (float)p2.Y, UIUtils.ScaleForCurrentDPI(5), Color.Red, 2, 0f, 360f);

                        if (renderDetails)
                        {
                            string t = string.Format("{0} ({1})", node.NodeType, node.Name); 

                            context.DrawString(t, (int)p2.X + 1, (int)p2.Y - UIUtils.ScaleForCurrentDPI(25) + 1, mediumFont, Color.Black);
                            context.DrawString(t, (int)p2.X, (int)p2.Y - UIUtils.ScaleForCurrentDPI(25), mediumFont, Color.White);
                        }
                    }
                }
            }

            // Render edges
            bool doRenderEdge;

            for (int i = 0; i < graphEdges.Count; i++)
            {
                var edge = graphEdges[i];
                var node1 = graphNodes[graphEdges[i].StartNodeIndex];
                var node2 = graphNodes[graphEdges[i].EndNodeIndex];

                doRenderEdge = true;

                // Each edge is labelled at the midpoint of its two end positions, with the same
                // 150 cutoff measured from that midpoint.
                var p1 = (node1.Position + node2.Position) * 0.5;

                Vector3D cameraPos = InfiniteRunwayCore.Instance.CurrentCamera.Position;

                double distance1 = Geodesy.Distance(Ellipsoid.Default, p1, cameraPos);
                if (distance1 > 150)
                    continue;

                if (doRenderEdge)
                {
                    Vector3D p3 = MathHelperD.Project(viewport, p1, projection, shd.viewD, MatrixD.Identity);
                    if (p3.Z < 1)
                    {
                        context.DrawCircle((float)p3.X, (float)p3.Y, UIUtils.ScaleForCurrentDPI(5), Color.Red, 2, 0f, 360f);

                        string t = string.Format("{0} ({1})", edge.Name, edge.MaxCategory);

                        context.DrawString(t, (int)p3.X + 1, (int)p3.Y - UIUtils.ScaleForCurrentDPI(55) + 1, mediumFont, Color.Black);
                        context.DrawString(t, (int)p3.X, (int)p3.Y - UIUtils.ScaleForCurrentDPI(55), mediumFont, Color.White);
                    }
                }
            }

            // Render lines between edges
            context.BeginPath();
            // All edge lines go into one path that is stroked once. Unlike the labels, they are
            // not culled by distance, only by the depth test on both ends.
            for (int i = 0; i < graphEdges.Count; i++)
            {
                var edge = graphEdges[i];
                var node1 = graphNodes[edge.StartNodeIndex];
                var node2 = graphNodes[edge.EndNodeIndex];

                var p1 = node1.Position;
                var p2 = node2.Position;

                var s1 = MathHelperD.Project(viewport, p1, projection, shd.viewD, MatrixD.Identity);
                var s2 = MathHelperD.Project(viewport, p2, projection, shd.viewD, MatrixD.Identity);

                if (s1.Z < 1 && s2.Z < 1)
                {
                    context.AddLine((float)s1.X, (float)s1.Y, (float)s2.X, (float)s2.Y);
                }
            }
            context.Stroke(Color.Red, 1f);

            if (this.aStarNodes != null && this.aStarNodes.Count > 0)
            {
                // No distance limit is applied, so any non-empty node list yields both endpoints.
                double minDistance = double.MaxValue;
                AStarNode minNode1 = null;
                foreach (var node in this.aStarNodes)
                {
                    var camera = InfiniteRunwayCore.Instance.CurrentCamera;

                    double distance = Geodesy.Distance(Ellipsoid.Default, node.Position.LatitudeRad, node.Position.LongitudeRad, camera.Location.LatitudeRad, camera.Location.LongitudeRad);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        minNode1 = node;
                    }
                }

                double minDistance2 = double.MaxValue;
                AStarNode minNode2 = null;
                foreach (var node in this.aStarNodes)
                {
                    double distance = Geodesy.Distance(Ellipsoid.Default, node.Position.LatitudeRad, node.Position.LongitudeRad, SceneryEditor.CursorLocation.LatitudeRad, SceneryEditor.CursorLocation.LongitudeRad);
                    if (distance < minDistance2)
                    {
                        minDistance2 = distance;
                        minNode2 = node;
                    }
                }

                if (minNode1 != null && minNode2 != null)
                {
                    StringBuilder sb = new StringBuilder();
                    // Searches with category value 3 and runways excluded.
                    var path = new PathFinder().FindPath(minNode1, minNode2, 1, 3, false);

                    // The path is drawn at the airport elevation converted from feet, not at each
                    // node's own height.
                    double elevation = FlightSimUtils.ConvertFeetToMeters(this.Airport.Definition.ElevationInFeet);

                    int highlightEnd = -1;
                    if (path.Edges.Count > 0)
                    {
                        // The highlighted step changes every 100 ms and walks backward from the
                        // path's end, and Math.Abs keeps it non-negative after TickCount wraps to
                        // negative. With 5 edges, a remainder of 1 gives 4, which highlights the
                        // last edge. A remainder of 0 gives 5, which no counter reaches, so during
                        // that tick nothing is highlighted.
                        highlightEnd = path.Edges.Count - Math.Abs((Environment.TickCount / 100) % path.Edges.Count);
                    }

                    Vector3D wp1, wp2;

                    string lastTaxiwayName = String.Empty;

                    int counter = 0;
                    foreach (var edge in path.Edges)
                    {
                        Geodesy.LatLonToWorld(Ellipsoid.Default, edge.Start.Position.LatitudeRad, edge.Start.Position.LongitudeRad, elevation, out wp1, out _);
                        Geodesy.LatLonToWorld(Ellipsoid.Default, edge.End.Position.LatitudeRad, edge.End.Position.LongitudeRad, elevation, out wp2, out _);

                        double distance = Geodesy.Distance(Ellipsoid.Default, edge.Start.Position.LatitudeRad, edge.Start.Position.LongitudeRad, edge.End.Position.LatitudeRad, edge.End.Position.LongitudeRad);

                        Vector3D s1 = MathHelperD.Project(viewport, wp1, projection, shd.viewD, MatrixD.Identity);
                        Vector3D s2 = MathHelperD.Project(viewport, wp2, projection, shd.viewD, MatrixD.Identity);

                        if (s1.Z < 1 && s2.Z < 1)
                        {
                            context.DrawCircle((float)s1.X, (float)s1.Y, UIUtils.ScaleForCurrentDPI(5), Color.Red, 1, 0f, 360f);
                            context.DrawCircle((float)s2.X, (float)s2.Y, UIUtils.ScaleForCurrentDPI(5), Color.Red, 1, 0f, 360f);

                            // counter only advances for edges that pass the depth test, so with
                            // some edges off screen the highlight index counts visible edges only.
                            context.DrawLine(new Vector2((float)s1.X, (float)s1.Y), new Vector2((float)s2.X, (float)s2.Y), highlightEnd == counter++ ? Color.Magenta : Color.LightGreen, 5);

                            Vector3D diff = s1 - s2;

                            // The name is drawn only when the segment spans more than 55 scaled
                            // pixels on screen and more than 30 in geodesic distance.
                            if (diff.Length() > UIUtils.ScaleForCurrentDPI(55) && distance > 30)
                            {
                                Vector3D center = (s1 + s2) / 2;
                                string t2 = edge.Name;
                                context.DrawString(t2, (int)center.X + 1, (int)center.Y - UIUtils.ScaleForCurrentDPI(25) + 1, mediumFont, Color.Black);
                                context.DrawString(t2, (int)center.X, (int)center.Y - UIUtils.ScaleForCurrentDPI(25), mediumFont, Color.White);
                            }

                            var nodeType = (GraphNodeType)edge.Start.Tag;
                            if (nodeType == GraphNodeType.Holdshort || nodeType == GraphNodeType.RunwayEdge)
                                sb.AppendFormat("(Hold) {0}, ", edge.Start.Name);

                            if (!string.IsNullOrEmpty(edge.Name) && edge.Name.Length < 3 && edge.Name != lastTaxiwayName)
                            {
                                sb.AppendFormat("{0}, ", edge.Name);
                                lastTaxiwayName = edge.Name;
                            }

                            context.DrawCircle((float)s1.X, (float)s1.Y, UIUtils.ScaleForCurrentDPI(4), Color.Magenta, 1.5f, 0f, 360f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects RunwayEdge nodes whose name matches "Low-High", ignoring case. For example,
        /// runway ends 09 and 27 match a node named "09-27". The array is empty when nothing
        /// matches.
        /// </summary>
        public Coordinate[] GetRunwayEntryLocations(RunwayDefinition runway)
        {
            var key = string.Format("{0}-{1}", runway.LowEnd.Identifier, runway.HighEnd.Identifier);
            List<Coordinate> result = new List<Coordinate>();

            for (int i = 0; i < aStarNodes.Count; i++)
            {
                var node = aStarNodes[i];
                if ((GraphNodeType)node.Tag == GraphNodeType.RunwayEdge)
                {
                    if (string.Compare(node.Name, key, true) == 0)
                    {
                        result.Add(node.Position);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns the closest node strictly within maxDistance. It returns null when aStarNodes is
        /// empty or nothing is close enough, and on a tie keeps the first node found.
        /// </summary>
        private AStarNode GetNearestNode(Coordinate location, double maxDistance)
        {
            double minDistance = double.MaxValue;
            AStarNode minNode1 = null;
            foreach (var node in this.aStarNodes)
            {
                double distance = Geodesy.Distance(Ellipsoid.Default, location.LatitudeRad, location.LongitudeRad, node.Position.LatitudeRad, node.Position.LongitudeRad);
                if (distance < minDistance && distance < maxDistance)
                {
                    minDistance = distance;
                    minNode1 = node;
                }
            }

            return minNode1;
        }

        /// <summary>
        /// Snaps both coordinates to their nearest graph nodes and returns null if either has none
        /// within maxDistance. The category is passed to FindPath as a float, the same form as the
        /// MaxCategory values given to Connect.
        /// </summary>
        public AStarPath GetPath(Coordinate from, Coordinate to, double maxDistance, Category category = Category.A, bool includeRunways = false)
        {
            var min1 = GetNearestNode(from, maxDistance);
            var min2 = GetNearestNode(to, maxDistance);

            if (min1 != null && min2 != null)
            {
                var path = new PathFinder();
                return path.FindPath(min1, min2, 1, (float)category, includeRunways);
            }

            return null;
        }

        /// <summary>
        /// Finds one path per consecutive pair of points and returns null for fewer than two
        /// points. A leg whose end has no nearby node is dropped, so result entries stop lining up
        /// with legs. For example, with three points and the middle one unmatched, both legs are
        /// skipped and the array is empty.
        /// </summary>
        public AStarPath[] GetPath(List<Coordinate> points, double maxDistance, Category category = Category.A, bool includeRunways = false)
        {
            if (points.Count <= 1)
                return null;

            List<AStarPath> result = new List<AStarPath>();

            for (int i = 0; i < points.Count - 1; i++)
            {
                var point1 = points[i];
                var point2 = points[i + 1];

                var min1 = GetNearestNode(point1, maxDistance);
                var min2 = GetNearestNode(point2, maxDistance);

                if (min1 != null && min2 != null)
                {
                    var path = new PathFinder();
                    var foundPath = path.FindPath(min1, min2, 1, (float)category, includeRunways);
                    result.Add(foundPath);
                }
            }

            return result.ToArray();
        }
    }
}
