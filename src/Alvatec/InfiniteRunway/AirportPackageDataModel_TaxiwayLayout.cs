/*
 * Builds the airport's taxi graph of nodes and edges from the package's scenery objects, then
 * hands it to SaveTaxiwayGraph and CreateAStarGraph. Aircraft taxi lines are cut into short
 * segments and added to the shared graphNodes and graphEdges lists. So are a centerline and four
 * outline lines made from each runway. Later passes snap runway edges, centerlines and taxi edges
 * onto one another, split crossing edges at new intersection nodes, drop duplicate edges, repoint
 * edges away from coincident nodes and label hold-short nodes. Each pass first rebuilds its edge
 * index lists, because the pass before it may have changed graphEdges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class AirportPackageDataModel
    {

        /// <summary>
        /// Runs the whole rebuild in one call and reports progress through TaxiwayProcessingState.
        /// Any earlier graph is discarded at the start. Each later pass reads the node positions
        /// and edges left by the passes before it, so the order of the passes matters.
        /// </summary>
        public void BuildTaxiwayLayout()
        {

            // Each pass below overwrites TaxiwayProcessingState with its own progress message.
            TaxiwayProcessingState = String.Format("Creating taxiway layout, please wait...");

            // Both lists are cleared and globalNodeID is reset with them, so every call starts
            // from an empty graph.
            graphEdges.Clear();
            graphNodes.Clear();
            globalNodeID = 0;

            // Collects every line that will become graph edges: the aircraft taxi lines taken from
            // the scenery, plus the lines made for each runway.
            List<SceneryManagerTaxiwayLine> TaxiLines = new List<SceneryManagerTaxiwayLine>();

            foreach (var objectID in Objects)
            {
                // Only objects of type TaxiLine or Runway add anything; all other object types are
                // ignored.
                var layout = GetObjectInfo(objectID);

                if (layout.ObjectType == SceneryObjectType.TaxiLine)
                {
                    var taxiway = layout as SceneryManagerTaxiwayLine;
                    // A taxi line whose Usage is anything other than Aircraft is left out of the
                    // graph.
                    if (taxiway.Usage == Usage.Aircraft)
                        TaxiLines.Add(taxiway);

                }
                else if (layout.ObjectType == SceneryObjectType.Runway)
                {
                    // Each runway yields five lines, all named after the runway: one centerline
                    // and four outline edges.
                    var runway = layout as SceneryManagerRunway;
                    // The two runway end points are registered as nodes before any taxi line is
                    // processed.
                    AddGraphNode(runway.BezierPoints[0], GraphNodeType.Unknown, "");
                    AddGraphNode(runway.BezierPoints[1], GraphNodeType.Unknown, "");

                    Vector3D l, h;
                    // Each centerline end is placed 1 unit from a stored runway end point, along
                    // the heading of that runway end. The heading is converted from degrees to
                    // radians.
                    Geodesy.Destination(Ellipsoid.Default, runway.BezierPoints[0], 1, MathHelperD.ToRadians(runway.Runway.LowEnd.Heading), out l);
                    Geodesy.Destination(Ellipsoid.Default, runway.BezierPoints[1], 1, MathHelperD.ToRadians(runway.Runway.HighEnd.Heading), out h);

                    SceneryManagerTaxiwayLine taxiway = new SceneryManagerTaxiwayLine();
                    taxiway.BezierPoints = new List<Vector3D>();
                    taxiway.BezierPoints.Add(l);
                    taxiway.BezierPoints.Add(h);
                    taxiway.ObjectType = SceneryObjectType.TaxiLine;
                    taxiway.Usage = Usage.RunwayCenterline;
                    // The centerline gets Category F. The four outline lines below are left with
                    // the default category.
                    taxiway.Category = Category.F;
                    taxiway.Name = String.Format("{0}", runway.Runway.ToString());
                    TaxiLines.Add(taxiway);

                    // Moving half the runway width at heading +90 and -90 from each end gives four
                    // corners: a and b at the low end, c and d at the high end. With a width of
                    // 45, each corner lies 22.5 units to one side of its end point.
                    var w = runway.Runway.Width;
                    Vector3D a, b, c, d;
                    Geodesy.Destination(Ellipsoid.Default, runway.BezierPoints[0], w / 2.0, MathHelperD.ToRadians(runway.Runway.LowEnd.Heading + 90), out a);
                    Geodesy.Destination(Ellipsoid.Default, runway.BezierPoints[0], w / 2.0, MathHelperD.ToRadians(runway.Runway.LowEnd.Heading - 90), out b);
                    Geodesy.Destination(Ellipsoid.Default, runway.BezierPoints[1], w / 2.0, MathHelperD.ToRadians(runway.Runway.HighEnd.Heading + 90), out c);
                    Geodesy.Destination(Ellipsoid.Default, runway.BezierPoints[1], w / 2.0, MathHelperD.ToRadians(runway.Runway.HighEnd.Heading - 90), out d);

                    
                    //// A, D
                    taxiway = new SceneryManagerTaxiwayLine();
                    // The outline lines are A-D, B-C, B-A and C-D. Points a and d come from the
                    // +90 offset at the low end and the -90 offset at the high end; b and c come
                    // from the reverse offsets.
                    taxiway.BezierPoints = new List<Vector3D>();
                    taxiway.BezierPoints.Add(a);
                    taxiway.BezierPoints.Add(d);
                    taxiway.ObjectType = SceneryObjectType.TaxiLine;
                    taxiway.Usage = Usage.RunwayEdge;
                    taxiway.Name = String.Format("{0}", runway.Runway.ToString());
                    TaxiLines.Add(taxiway);

                    //// B, C
                    taxiway = new SceneryManagerTaxiwayLine();
                    taxiway.BezierPoints = new List<Vector3D>();
                    taxiway.BezierPoints.Add(b);
                    taxiway.BezierPoints.Add(c);
                    taxiway.ObjectType = SceneryObjectType.TaxiLine;
                    taxiway.Usage = Usage.RunwayEdge;
                    taxiway.Name = String.Format("{0}", runway.Runway.ToString());
                    TaxiLines.Add(taxiway);

                    //// B, A
                    taxiway = new SceneryManagerTaxiwayLine();
                    taxiway.BezierPoints = new List<Vector3D>();
                    taxiway.BezierPoints.Add(b);
                    taxiway.BezierPoints.Add(a);
                    taxiway.ObjectType = SceneryObjectType.TaxiLine;
                    taxiway.Usage = Usage.RunwayEdge;
                    taxiway.Name = String.Format("{0}", runway.Runway.ToString());
                    TaxiLines.Add(taxiway);

                    //// C, D
                    taxiway = new SceneryManagerTaxiwayLine();
                    taxiway.BezierPoints = new List<Vector3D>();
                    taxiway.BezierPoints.Add(c);
                    taxiway.BezierPoints.Add(d);
                    taxiway.ObjectType = SceneryObjectType.TaxiLine;
                    taxiway.Usage = Usage.RunwayEdge;
                    taxiway.Name = String.Format("{0}", runway.Runway.ToString());
                    TaxiLines.Add(taxiway);
                }
            }

            // Distance under which a line end counts as touching another edge's line in the
            // intersection passes.
            double tolSmall = 0.0001;
            for (int l = 0; l < TaxiLines.Count; l++)
            {
                // The progress text changes only on every hundredth line.
                if (l % 100 == 0)
                {
                    TaxiwayProcessingState = String.Format("Snapping nodes: {0}%", Math.Round((float)l / (float)TaxiLines.Count * 100.0f));
                }

                var layout = TaxiLines[l];

                // usage is a local override used for node types and edge Usage below; layout.Usage
                // itself is not changed.
                var usage = layout.Usage;
                string name = layout.Name;

                // Hold-short and ILS critical-area paint is treated as HoldShort in the graph.
                if (layout.PaintLineType == LineType.HoldShortCat2_HoldShortNarrow || layout.PaintLineType == LineType.ILS_CAT2_RWY_Critical_Area)
                    usage = Usage.HoldShort;

                // These paint types become Unknown, so their segments get Unknown nodes and match
                // none of the usage lists used by the later passes.
                if (layout.PaintLineType == LineType.RunwayEnhancedCenterlinePaint || layout.PaintLineType == LineType.ILS_CAT2_RWY_ReadyForTakeOff || layout.PaintLineType == LineType.Relocated_Threshold)
                    usage = Usage.Unknown;

                var splineLayout = new List<Vector3D>();

                // Runway outline and hold-short lines keep their control points as they are. This
                // test reads the stored Usage, not the override above.
                if (layout.Usage == Usage.RunwayEdge || layout.Usage == Usage.HoldShort)
                    splineLayout = layout.BezierPoints;
                else
                {
                    // Every other line is densified: each segment between control points gets
                    // extra points every 10 units along the straight vector joining them.
                    for (int j = 0; j < layout.BezierPoints.Count - 1; j++)
                    {
                        int pp = j, pc = j + 1;
                        Vector3D p = layout.BezierPoints[pp], c = layout.BezierPoints[pc];
                        splineLayout.Add(p);

                        var vectorBetween = c - p;
                        var distInBetween = vectorBetween.Length();
                        var stepDirn = vectorBetween;
                        stepDirn.Normalize();

                        var stepSize = 10.0;
                        if (distInBetween > stepSize)
                        {
                            // One is subtracted because the far point is added separately. For a
                            // length of 35, Round(3.5)=4 and minus 1 gives 3 points, at 10, 20 and
                            // 30. A length of 15 gives 1 point at 10, and 12 gives none.
                            // Math.Round rounds halves to even, so a length of 25 gives
                            // Round(2.5)=2 and only one point.
                            var noSteps = Math.Round(distInBetween / stepSize) - 1;
                            var nxtSplineStep = stepSize;
                            for (int p2 = 0; p2 < noSteps; p2++)
                            {
                                var pt = (p + (stepDirn * nxtSplineStep));
                                splineLayout.Add(pt);
                                nxtSplineStep += stepSize;
                            }
                        }

                        // Each segment adds only its start point, so the last control point is
                        // added once, after the final segment. A line with fewer than two points
                        // yields no spline points and so no edges.
                        if (j + 1 == layout.BezierPoints.Count - 1)
                            splineLayout.Add(c);
                    }
                }


                // Each pair of consecutive spline points becomes one edge. The edge carries the
                // line's category, direction, name and ID, plus the overridden usage.
                for (int j = 0; j < splineLayout.Count - 1; j++)
                {

                    int pp = j, pc = j + 1;
                    var p = splineLayout[pp];
                    var c = splineLayout[pc];

                    // The node type follows the overridden usage; any usage not listed gives
                    // Unknown nodes.
                    var nodeType = GraphNodeType.Unknown;
                    if (usage == Usage.RunwayEdge)
                        nodeType = GraphNodeType.RunwayEdge;
                    else if (usage == Usage.RunwayCenterline)
                        nodeType = GraphNodeType.RunwayCenterline;
                    else if (usage == Usage.HoldShort)
                        nodeType = GraphNodeType.Holdshort;
                    else if (usage == Usage.Aircraft)
                        nodeType = GraphNodeType.Taxiway;

                    var pid = AddGraphNode(p, nodeType);
                    var cid = AddGraphNode(c, nodeType);

                    // If both points resolve to the same node index, no edge is added.
                    if (pid != cid)
                    {
                        AddEdge(new GraphEdge() { StartNodeIndex = pid, EndNodeIndex = cid, MaxCategory = layout.Category, Direction = layout.Direction, Name = name, SceneryObjectID = layout.ID, Usage = usage });
                    }


                }
            }

            // These lists hold indices into graphEdges, grouped by Usage: rwyedges for runway
            // outline edges, rwylines for centerlines and linesOtherEdges for aircraft taxi edges.
            // Hold-short and Unknown edges are in none of them.
            List<int> rwyedges = new List<int>();
            List<int> rwylines = new List<int>();
            List<int> linesOtherEdges = new List<int>();
            for (int k = 0; k < graphEdges.Count; k++)
            {
                var edge = graphEdges[k];

                if (edge.Usage == Usage.RunwayCenterline)
                    rwylines.Add(k);

                if (edge.Usage == Usage.RunwayEdge)
                    rwyedges.Add(k);

                if (edge.Usage == Usage.Aircraft)
                    linesOtherEdges.Add(k);
            }

            // First pass: each runway outline edge is passed to SnapToNearestEdge together with
            // every aircraft taxi edge.
            for (int r = 0; r < rwyedges.Count; r++)
            {
                if (r % 100 == 0)
                {
                    TaxiwayProcessingState = String.Format("Snapping nodes: {0}%", Math.Round((float)r / (float)graphEdges.Count * 100.0f));
                }

                var e1 = graphEdges[rwyedges[r]];

                for (int r2 = 0; r2 < linesOtherEdges.Count; r2++)
                {
                    if (r != r2)
                    {
                        var e2 = graphEdges[linesOtherEdges[r2]];

                        SnapToNearestEdge(e1, e2);
                    }
                }

            }

            // The lists are emptied and refilled from graphEdges before each pass, so their
            // indices match the list's current contents.
            rwyedges.Clear();
            rwylines.Clear();
            linesOtherEdges.Clear();

            for (int k = 0; k < graphEdges.Count; k++)
            {
                var edge = graphEdges[k];

                if (edge.Usage == Usage.RunwayCenterline)
                    rwylines.Add(k);

                if (edge.Usage == Usage.RunwayEdge)
                    rwyedges.Add(k);

                if (edge.Usage == Usage.Aircraft)
                    linesOtherEdges.Add(k);
            }

            // Second pass: each centerline edge is passed to SnapToNearestEdge together with every
            // aircraft taxi edge.
            for (int r = 0; r < rwylines.Count; r++)
            {
                if (r % 100 == 0)
                {
                    TaxiwayProcessingState = String.Format("Snapping to centerlines: {0}%", Math.Round((float)r / (float)graphEdges.Count * 100.0f));
                }

                var e1 = graphEdges[rwylines[r]];

                for (int r2 = 0; r2 < linesOtherEdges.Count; r2++)
                {
                    var e2 = graphEdges[linesOtherEdges[r2]];

                    SnapToNearestEdge(e1, e2);
                }

            }

            rwyedges.Clear();
            rwylines.Clear();
            linesOtherEdges.Clear();

            for (int k = 0; k < graphEdges.Count; k++)
            {
                var edge = graphEdges[k];

                if (edge.Usage == Usage.RunwayCenterline)
                    rwylines.Add(k);

                if (edge.Usage == Usage.RunwayEdge)
                    rwyedges.Add(k);

                if (edge.Usage == Usage.Aircraft)
                    linesOtherEdges.Add(k);
            }

            // Third pass: aircraft taxi edges are snapped against one another. The l != l2 test
            // keeps an edge from being paired with itself.
            for (int l = 0; l < linesOtherEdges.Count; l++)
            {
                if (l % 100 == 0)
                {
                    TaxiwayProcessingState = String.Format("Snapping other lines: {0}%", Math.Round((float)l / (float)graphEdges.Count * 100.0f));
                }

                var e1 = graphEdges[linesOtherEdges[l]];

                for (int l2 = 0; l2 < linesOtherEdges.Count; l2++)
                {
                    if (l != l2)
                    {
                        var e2 = graphEdges[linesOtherEdges[l2]];
                        SnapToNearestEdge(e1, e2);
                    }
                }
            }

            rwyedges.Clear();
            rwylines.Clear();
            linesOtherEdges.Clear();

            for (int k = 0; k < graphEdges.Count; k++)
            {
                var edge = graphEdges[k];

                if (edge.Usage == Usage.RunwayCenterline)
                    rwylines.Add(k);

                if (edge.Usage == Usage.RunwayEdge)
                    rwyedges.Add(k);

                if (edge.Usage == Usage.Aircraft)
                    linesOtherEdges.Add(k);
            }

            // Intersect lines with centerlines

            for (int l = 0; l < rwylines.Count; l++)
            {
                // Fourth pass: each centerline edge r1 is tested against every aircraft taxi edge
                // r2, and the two are split where they meet.
                var r1 = graphEdges[rwylines[l]];
                for (int l2 = 0; l2 < linesOtherEdges.Count; l2++)
                {
                    var r2 = graphEdges[linesOtherEdges[l2]];

                    if (l % 100 == 0)
                    {
                        TaxiwayProcessingState = String.Format("Creating Centerline Intersections: {0}%", Math.Round((float)l / (float)graphEdges.Count * 100.0f));
                    }

                    // Overlapping Bounds act as a quick filter; only overlapping pairs go on to
                    // the geodesic tests.
                    if (r1.Bounds.Intersects(r2.Bounds))
                    {
                        var s1 = graphNodes[r1.StartNodeIndex];
                        var e1 = graphNodes[r1.EndNodeIndex];

                        var s2 = graphNodes[r2.StartNodeIndex];
                        var e2 = graphNodes[r2.EndNodeIndex];

                        var edge1s = s1.Position;
                        var edge1e = e1.Position;

                        var edge2s = s2.Position;
                        var edge2e = e2.Position;

                        Vector3D edge1sNormal, edge1eNormal, edge2sNormal, edge2eNormal;
                        double height, ignoredHeight;
                        // The end points are turned into normal vectors for Geodesy.Intersection.
                        // Only the height of r1's start is kept, and any new intersection node is
                        // placed back at that height.
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge1s, out edge1sNormal, out height);
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge1e, out edge1eNormal, out ignoredHeight);
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge2s, out edge2sNormal, out ignoredHeight);
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge2e, out edge2eNormal, out ignoredHeight);

                        bool removedEdge = false;
                        var intersectedPos = Vector3D.Zero;

                        // First test: the distance from r1's end to the closest point on the line
                        // through r2. Below tolSmall, the two edges count as touching at r1's end.
                        var pointOnLine = MathUtils.ClosestPointOnLine(ref edge2s, ref edge2e, ref edge1e);
                        var contactVector = edge1e - pointOnLine;
                        var dist = contactVector.Length();

                        var intersected = Geodesy.Intersection(ref edge1sNormal, ref edge1eNormal, ref edge2sNormal, ref edge2eNormal, out intersectedPos);

                        // If the ends touch but the geodesic test finds no crossing, r1's end
                        // itself becomes the split point.
                        if (dist < tolSmall && !intersected)
                        {
                            intersectedPos = edge1eNormal;
                        }

                        if (dist < tolSmall || intersected)
                        {
                            Geodesy.NormalToWorld(Ellipsoid.Default, ref intersectedPos, height, out Vector3D worldIntersected);

                            // AddGraphNode is called on the existing end points to get their node
                            // indices, which are compared with the intersection node's index
                            // below.
                            int start1ID = AddGraphNode(edge1s);
                            int end1id = AddGraphNode(edge1e);

                            int start2ID = AddGraphNode(edge2s);
                            int end2id = AddGraphNode(edge2e);

                            // The new node takes its type and name from r1 when r1 is a runway
                            // edge or centerline. A hold-short r1 gives a Holdshort node with no
                            // name; any other r1 gives Unknown.
                            var nt = GraphNodeType.Unknown;
                            string name = String.Empty;

                            if (r1.Usage == Usage.RunwayEdge)
                            {
                                nt = GraphNodeType.RunwayEdge;
                                name = r1.Name;
                            }
                            else if (r1.Usage == Usage.RunwayCenterline)
                            {
                                nt = GraphNodeType.RunwayCenterline;
                                name = r1.Name;
                            }
                            else if (r1.Usage == Usage.HoldShort)
                                nt = GraphNodeType.Holdshort;

                            var intersectedNodeIndex = AddGraphNode(worldIntersected, nt, name);

                            // The split pieces get whichever of the two categories has the higher
                            // enum value: values 2 and 5 give 5.
                            var maxCat = (Category)Math.Max((int)r1.MaxCategory, (int)r2.MaxCategory);

                            // r1 is split only if the intersection node is not already one of its
                            // ends. If a piece already exists, SetEdgeCategory sets it to maxCat
                            // instead of adding the piece again.
                            if (intersectedNodeIndex != start1ID && intersectedNodeIndex != end1id)
                            {
                                removedEdge = RemoveEdgeBetweenPositions(edge1s, edge1e);

                                if (!EdgeExists(start1ID, intersectedNodeIndex))
                                    AddEdge(new GraphEdge() { StartNodeIndex = start1ID, EndNodeIndex = intersectedNodeIndex, MaxCategory = maxCat, SceneryObjectID = r1.SceneryObjectID, Name = r1.Name, Usage = r1.Usage });
                                else
                                    SetEdgeCategory(start1ID, intersectedNodeIndex, maxCat);

                                if (!EdgeExists(intersectedNodeIndex, end1id))
                                    AddEdge(new GraphEdge() { StartNodeIndex = intersectedNodeIndex, EndNodeIndex = end1id, MaxCategory = maxCat, SceneryObjectID = r1.SceneryObjectID, Name = r1.Name, Usage = r1.Usage });
                                else
                                    SetEdgeCategory(intersectedNodeIndex, end1id, maxCat);
                            }

                            // r2 is split the same way, but only when it is an aircraft or
                            // centerline edge. Whether its removal succeeded is not recorded.
                            if (intersectedNodeIndex != start2ID && intersectedNodeIndex != end2id)
                            {
                                if (r2.Usage == Usage.Aircraft || r2.Usage == Usage.RunwayCenterline)
                                {
                                    RemoveEdgeBetweenPositions(edge2s, edge2e);

                                    if (!EdgeExists(start2ID, intersectedNodeIndex))
                                        AddEdge(new GraphEdge() { StartNodeIndex = start2ID, EndNodeIndex = intersectedNodeIndex, MaxCategory = maxCat, SceneryObjectID = r2.SceneryObjectID, Name = r2.Name, Usage = r2.Usage });
                                    else
                                        SetEdgeCategory(start2ID, intersectedNodeIndex, maxCat);

                                    if (!EdgeExists(intersectedNodeIndex, end2id))
                                        AddEdge(new GraphEdge() { StartNodeIndex = intersectedNodeIndex, EndNodeIndex = end2id, MaxCategory = maxCat, SceneryObjectID = r2.SceneryObjectID, Name = r2.Name, Usage = r2.Usage });
                                    else
                                        SetEdgeCategory(intersectedNodeIndex, end2id, maxCat);
                                }
                            }

                            // Once r1 has been removed, l is stepped back and the inner loop is
                            // left. The same centerline list position is then scanned again
                            // against graphEdges as it now stands.
                            if (removedEdge)
                            {
                                l--;
                                break;
                            }
                        }


                        // Second test: the same check for r1's start point. It runs even after the
                        // first test split the edges, as long as r1's removal reported false.
                        var pointOnLine2 = MathUtils.ClosestPointOnLine(ref edge2s, ref edge2e, ref edge1s);
                        var contactVector2 = edge1s - pointOnLine2;
                        var dist2 = contactVector2.Length();

                        var intersected2 = Geodesy.Intersection(ref edge1sNormal, ref edge1eNormal, ref edge2sNormal, ref edge2eNormal, out intersectedPos);

                        if ((dist2 < tolSmall) && !intersected2)
                        {
                            intersectedPos = edge1sNormal;
                        }

                        if (dist2 < tolSmall || intersected2)
                        {
                            Geodesy.NormalToWorld(Ellipsoid.Default, ref intersectedPos, height, out Vector3D worldIntersected);

                            int start1ID = AddGraphNode(edge1s);
                            int end1id = AddGraphNode(edge1e);

                            int start2ID = AddGraphNode(edge2s);
                            int end2id = AddGraphNode(edge2e);

                            // In this test, the new node takes its type and name from r2 instead
                            // of r1.
                            var nt = GraphNodeType.Unknown;
                            string name = String.Empty;
                            if (r2.Usage == Usage.RunwayEdge)
                            {
                                nt = GraphNodeType.RunwayEdge;
                                name = r2.Name;
                            }
                            else if (r2.Usage == Usage.RunwayCenterline)
                            {
                                nt = GraphNodeType.RunwayCenterline;
                                name = r2.Name;
                            }
                            else if (r2.Usage == Usage.HoldShort)
                                nt = GraphNodeType.Holdshort;

                            var intersectedNodeIndex = AddGraphNode(worldIntersected, nt, name);

                            var maxCat = (Category)Math.Max((int)r1.MaxCategory, (int)r2.MaxCategory);

                            if (intersectedNodeIndex != start1ID && intersectedNodeIndex != end1id)
                            {
                                removedEdge = RemoveEdgeBetweenPositions(edge1s, edge1e);

                                // Pieces made by this test get " (1)" or " (2)" added to the
                                // parent edge's name.
                                if (!EdgeExists(start1ID, intersectedNodeIndex))
                                    AddEdge(new GraphEdge() { StartNodeIndex = start1ID, EndNodeIndex = intersectedNodeIndex, MaxCategory = maxCat, SceneryObjectID = r1.SceneryObjectID, Name = r1.Name + " (1)", Usage = r1.Usage });
                                else
                                    SetEdgeCategory(start1ID, intersectedNodeIndex, maxCat);

                                if (!EdgeExists(intersectedNodeIndex, end1id))
                                    AddEdge(new GraphEdge() { StartNodeIndex = intersectedNodeIndex, EndNodeIndex = end1id, MaxCategory = maxCat, SceneryObjectID = r1.SceneryObjectID, Name = r1.Name + " (2)", Usage = r1.Usage });
                                else
                                    SetEdgeCategory(intersectedNodeIndex, end1id, maxCat);
                            }

                            // In this test, r2 is split only when it is an aircraft edge.
                            if (intersectedNodeIndex != start2ID && intersectedNodeIndex != end2id && r2.Usage == Usage.Aircraft)
                            {
                                RemoveEdgeBetweenPositions(edge2s, edge2e);

                                if (!EdgeExists(start2ID, intersectedNodeIndex))
                                    AddEdge(new GraphEdge() { StartNodeIndex = start2ID, EndNodeIndex = intersectedNodeIndex, MaxCategory = maxCat, SceneryObjectID = r2.SceneryObjectID, Name = r2.Name + " (1)", Usage = r2.Usage });
                                else
                                    SetEdgeCategory(start2ID, intersectedNodeIndex, maxCat);

                                if (!EdgeExists(intersectedNodeIndex, end2id))
                                    AddEdge(new GraphEdge() { StartNodeIndex = intersectedNodeIndex, EndNodeIndex = end2id, MaxCategory = maxCat, SceneryObjectID = r2.SceneryObjectID, Name = r2.Name + " (2)", Usage = r2.Usage });
                                else
                                    SetEdgeCategory(intersectedNodeIndex, end2id, maxCat);
                            }

                            if (removedEdge)
                            {
                                l--;
                                break;
                            }
                        }
                    }
                }
            }

            rwyedges.Clear();
            rwylines.Clear();
            linesOtherEdges.Clear();

            for (int k = 0; k < graphEdges.Count; k++)
            {
                var edge = graphEdges[k];

                if (edge.Usage == Usage.RunwayCenterline)
                    rwylines.Add(k);

                if (edge.Usage == Usage.RunwayEdge)
                    rwyedges.Add(k);

                if (edge.Usage == Usage.Aircraft)
                    linesOtherEdges.Add(k);
            }

            // Fifth pass: each runway outline edge e1 is tested against every aircraft taxi edge
            // e2.
            for (int r = 0; r < rwyedges.Count; r++)
            {
                var e1 = graphEdges[rwyedges[r]];

                for (int r2 = 0; r2 < linesOtherEdges.Count; r2++)
                {
                    var e2 = graphEdges[linesOtherEdges[r2]];

                    if (r % 100 == 0)
                    {
                        TaxiwayProcessingState = String.Format("Creating Edges Intersections: {0}%", Math.Round((float)r / (float)graphEdges.Count * 100.0f));
                    }

                    if (e1.Bounds.Intersects(e2.Bounds))
                    {
                        var s1 = graphNodes[e1.StartNodeIndex];
                        var e1e = graphNodes[e1.EndNodeIndex];

                        var s2 = graphNodes[e2.StartNodeIndex];
                        var e2e = graphNodes[e2.EndNodeIndex];

                        var edge1s = s1.Position;
                        var edge1e = e1e.Position;

                        var edge2s = s2.Position;
                        var edge2e = e2e.Position;

                        Vector3D edge1sNormal, edge1eNormal, edge2sNormal, edge2eNormal;
                        double height, ignoredHeight;
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge1s, out edge1sNormal, out height);
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge1e, out edge1eNormal, out ignoredHeight);
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge2s, out edge2sNormal, out ignoredHeight);
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge2e, out edge2eNormal, out ignoredHeight);


                        var intersectedPos = Vector3D.Zero;

                        // Distance from each end of e2 to the line through e1.
                        var dist = MathUtils.DistanceFromLine(ref edge1s, ref edge1e, ref edge2s);
                        var dist2 = MathUtils.DistanceFromLine(ref edge1s, ref edge1e, ref edge2e);

                        var intersected = Geodesy.Intersection(ref edge1sNormal, ref edge1eNormal, ref edge2sNormal, ref edge2eNormal, out intersectedPos);

                        // An end of e2 that lies exactly on e1's line (distance 0.0) is tagged as
                        // a RunwayEdge node with e1's name and stored back, and the pair is not
                        // split. If both ends qualify, only the start is tagged.
                        if(dist == 0.0)
                        {
                            intersected = false;
                            s2.Name = e1.Name;
                            s2.NodeType = GraphNodeType.RunwayEdge;

                            graphNodes[e2.StartNodeIndex] = s2;
                        }
                        else if(dist2 == 0.0)
                        {
                            intersected = false;
                            e2e.Name = e1.Name;
                            e2e.NodeType = GraphNodeType.RunwayEdge;
                            
                            graphNodes[e2.EndNodeIndex] = e2e;
                        }
                        
                        // On a crossing, a node is added at the intersection and two edges join
                        // e2's ends to it. Here start1ID and end1id hold e2's end nodes. Neither
                        // e1 nor e2 is removed, and EdgeExists is not checked.
                        if (intersected)
                        {
                            Geodesy.NormalToWorld(Ellipsoid.Default, ref intersectedPos, height, out Vector3D worldIntersected);

                            int start1ID = AddGraphNode(edge2s);
                            int end1id = AddGraphNode(edge2e);

                            var nt = GraphNodeType.Unknown;
                            string name = String.Empty;
                            if (e1.Usage == Usage.RunwayEdge)
                            {
                                nt = GraphNodeType.RunwayEdge;
                                name = e1.Name;
                            }
                            else if (e1.Usage == Usage.RunwayCenterline)
                            {
                                nt = GraphNodeType.RunwayCenterline;
                                name = e1.Name;
                            }
                            else if (e1.Usage == Usage.HoldShort)
                                nt = GraphNodeType.Holdshort;

                            // The node takes e1's type and name. Since e1 comes from rwyedges,
                            // that is normally RunwayEdge.
                            var intersectedNodeIndex = AddGraphNode(worldIntersected, nt, name);

                            var maxCat = (Category)Math.Max((int)e1.MaxCategory, (int)e2.MaxCategory);

                            AddEdge(new GraphEdge() { StartNodeIndex = start1ID, EndNodeIndex = intersectedNodeIndex, MaxCategory = maxCat, SceneryObjectID = e2.SceneryObjectID, Name = e2.Name, Usage = e2.Usage });
                            AddEdge(new GraphEdge() { StartNodeIndex = intersectedNodeIndex, EndNodeIndex = end1id, MaxCategory = maxCat, SceneryObjectID = e2.SceneryObjectID, Name = e2.Name, Usage = e2.Usage });

                        }
                    }
                }
            }

            rwyedges.Clear();
            rwylines.Clear();
            linesOtherEdges.Clear();

            for (int k = 0; k < graphEdges.Count; k++)
            {
                var edge = graphEdges[k];

                if (edge.Usage == Usage.RunwayCenterline)
                    rwylines.Add(k);

                if (edge.Usage == Usage.RunwayEdge)
                    rwyedges.Add(k);

                // This last list also holds hold-short edges, so hold-short lines are split
                // against taxi edges and against each other.
                if (edge.Usage == Usage.Aircraft || edge.Usage == Usage.HoldShort)
                    linesOtherEdges.Add(k);
            }

            for (int r = 0; r < linesOtherEdges.Count; r++)
            {
                // Splits in this pass add and remove edges while the index list stays as it was
                // built, so any index at or beyond graphEdges.Count is skipped.
                if (linesOtherEdges[r] >= graphEdges.Count)
                    continue;

                var e1 = graphEdges[linesOtherEdges[r]];

                for (int r2 = 0; r2 < linesOtherEdges.Count; r2++)
                {
                    // A pair whose two entries point at the same edge is skipped.
                    if (linesOtherEdges[r] == linesOtherEdges[r2])
                        continue;

                    if (r2 >= linesOtherEdges.Count)
                        continue;

                    if (linesOtherEdges[r2] >= graphEdges.Count)
                        continue;

                    var e2 = graphEdges[linesOtherEdges[r2]];

                    if (r % 100 == 0)
                    {
                        TaxiwayProcessingState = String.Format("Creating line Intersections: {0}%", Math.Round((float)r / (float)graphEdges.Count * 100.0f));
                    }

                    if (e1.Bounds.Intersects(e2.Bounds))
                    {
                        // Edges already joined end to start are skipped, because they meet at an
                        // existing node.
                        if (e1.StartNodeIndex == e2.EndNodeIndex || e1.EndNodeIndex == e2.StartNodeIndex)
                            continue;

                        var s1 = graphNodes[e1.StartNodeIndex];
                        var e1e = graphNodes[e1.EndNodeIndex];

                        var s2 = graphNodes[e2.StartNodeIndex];
                        var e2e = graphNodes[e2.EndNodeIndex];

                        var edge1s = s1.Position;
                        var edge1e = e1e.Position;

                        var edge2s = s2.Position;
                        var edge2e = e2e.Position;

                        Vector3D edge1sNormal, edge1eNormal, edge2sNormal, edge2eNormal;
                        double height, ignoredHeight;
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge1s, out edge1sNormal, out height);
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge1e, out edge1eNormal, out ignoredHeight);
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge2s, out edge2sNormal, out ignoredHeight);
                        Geodesy.WorldToNormal(Ellipsoid.Default, ref edge2e, out edge2eNormal, out ignoredHeight);

                        bool removedEdge = false;
                        var intersectedPos = Vector3D.Zero;

                        // Same two tests as the centerline pass: first e1's end, then e1's start,
                        // against the line through e2, each using tolSmall or a geodesic crossing.
                        var pointOnLine = MathUtils.ClosestPointOnLine(ref edge2s, ref edge2e, ref edge1e);
                        var contactVector = edge1e - pointOnLine;
                        var dist = contactVector.Length();

                        var intersected = Geodesy.Intersection(ref edge1sNormal, ref edge1eNormal, ref edge2sNormal, ref edge2eNormal, out intersectedPos);

                        if (dist < tolSmall && !intersected)
                        {
                            intersectedPos = edge1eNormal;
                        }

                        if (dist < tolSmall || intersected)
                        {
                            Geodesy.NormalToWorld(Ellipsoid.Default, ref intersectedPos, height, out Vector3D worldIntersected);

                            int start1ID = AddGraphNode(edge1s);
                            int end1id = AddGraphNode(edge1e);

                            int start2ID = AddGraphNode(edge2s);
                            int end2id = AddGraphNode(edge2e);

                            // The intersection node becomes Holdshort if either edge is a
                            // hold-short edge, unless e1 is a runway edge or centerline.
                            var nt = GraphNodeType.Unknown;
                            string name = String.Empty;
                            if (e1.Usage == Usage.RunwayEdge)
                            {
                                nt = GraphNodeType.RunwayEdge;
                                name = e1.Name;
                            }
                            else if (e1.Usage == Usage.RunwayCenterline)
                            {
                                nt = GraphNodeType.RunwayCenterline;
                                name = e1.Name;
                            }
                            else if (e1.Usage == Usage.HoldShort || e2.Usage == Usage.HoldShort)
                                nt = GraphNodeType.Holdshort;

                            var intersectedNodeIndex = AddGraphNode(worldIntersected, nt, name);

                            var maxCat = (Category)Math.Max((int)e1.MaxCategory, (int)e2.MaxCategory);

                            if (intersectedNodeIndex != start1ID && intersectedNodeIndex != end1id)
                            {
                                removedEdge = RemoveEdgeBetweenPositions(edge1s, edge1e);

                                if (!EdgeExists(start1ID, intersectedNodeIndex))
                                    AddEdge(new GraphEdge() { StartNodeIndex = start1ID, EndNodeIndex = intersectedNodeIndex, MaxCategory = maxCat, SceneryObjectID = e1.SceneryObjectID, Name = e1.Name, Usage = e1.Usage });
                                else
                                    SetEdgeCategory(start1ID, intersectedNodeIndex, maxCat);

                                if (!EdgeExists(intersectedNodeIndex, end1id))
                                    AddEdge(new GraphEdge() { StartNodeIndex = intersectedNodeIndex, EndNodeIndex = end1id, MaxCategory = maxCat, SceneryObjectID = e1.SceneryObjectID, Name = e1.Name, Usage = e1.Usage });
                                else
                                    SetEdgeCategory(intersectedNodeIndex, end1id, maxCat);
                            }

                            // In the end-point test, e2 is split when it is an aircraft or
                            // centerline edge. In the start-point test below, it is split only
                            // when it is an aircraft edge.
                            if (intersectedNodeIndex != start2ID && intersectedNodeIndex != end2id)
                            {
                                if (e2.Usage == Usage.Aircraft || e2.Usage == Usage.RunwayCenterline)
                                {
                                    RemoveEdgeBetweenPositions(edge2s, edge2e);

                                    if (!EdgeExists(start2ID, intersectedNodeIndex))
                                        AddEdge(new GraphEdge() { StartNodeIndex = start2ID, EndNodeIndex = intersectedNodeIndex, MaxCategory = maxCat, SceneryObjectID = e2.SceneryObjectID, Name = e2.Name, Usage = e2.Usage });
                                    else
                                        SetEdgeCategory(start2ID, intersectedNodeIndex, maxCat);

                                    if (!EdgeExists(intersectedNodeIndex, end2id))
                                        AddEdge(new GraphEdge() { StartNodeIndex = intersectedNodeIndex, EndNodeIndex = end2id, MaxCategory = maxCat, SceneryObjectID = e2.SceneryObjectID, Name = e2.Name, Usage = e2.Usage });
                                    else
                                        SetEdgeCategory(intersectedNodeIndex, end2id, maxCat);
                                }
                            }

                            // Stepping r back re-scans the same list position after e1 has been
                            // replaced in graphEdges.
                            if (removedEdge)
                            {
                                r--;
                                break;
                            }
                        }


                        var pointOnLine2 = MathUtils.ClosestPointOnLine(ref edge2s, ref edge2e, ref edge1s);
                        var contactVector2 = edge1s - pointOnLine2;
                        var dist2 = contactVector2.Length();

                        var intersected2 = Geodesy.Intersection(ref edge1sNormal, ref edge1eNormal, ref edge2sNormal, ref edge2eNormal, out intersectedPos);

                        if ((dist2 < tolSmall) && !intersected2)
                        {
                            intersectedPos = edge1sNormal;
                        }

                        if (dist2 < tolSmall || intersected2)
                        {
                            Geodesy.NormalToWorld(Ellipsoid.Default, ref intersectedPos, height, out Vector3D worldIntersected);

                            int start1ID = AddGraphNode(edge1s);
                            int end1id = AddGraphNode(edge1e);

                            int start2ID = AddGraphNode(edge2s);
                            int end2id = AddGraphNode(edge2e);

                            var nt = GraphNodeType.Unknown;
                            string name = String.Empty;
                            if (e2.Usage == Usage.RunwayEdge)
                            {
                                nt = GraphNodeType.RunwayEdge;
                                name = e2.Name;
                            }
                            else if (e2.Usage == Usage.RunwayCenterline)
                            {
                                nt = GraphNodeType.RunwayCenterline;
                                name = e2.Name;
                            }
                            else if (e1.Usage == Usage.HoldShort || e2.Usage == Usage.HoldShort)
                                nt = GraphNodeType.Holdshort;

                            var intersectedNodeIndex = AddGraphNode(worldIntersected, nt, name);

                            var maxCat = (Category)Math.Max((int)e1.MaxCategory, (int)e2.MaxCategory);

                            if (intersectedNodeIndex != start1ID && intersectedNodeIndex != end1id)
                            {
                                removedEdge = RemoveEdgeBetweenPositions(edge1s, edge1e);

                                if (!EdgeExists(start1ID, intersectedNodeIndex))
                                    AddEdge(new GraphEdge() { StartNodeIndex = start1ID, EndNodeIndex = intersectedNodeIndex, MaxCategory = maxCat, SceneryObjectID = e1.SceneryObjectID, Name = e1.Name, Usage = e1.Usage });
                                else
                                    SetEdgeCategory(start1ID, intersectedNodeIndex, maxCat);

                                if (!EdgeExists(intersectedNodeIndex, end1id))
                                    AddEdge(new GraphEdge() { StartNodeIndex = intersectedNodeIndex, EndNodeIndex = end1id, MaxCategory = maxCat, SceneryObjectID = e1.SceneryObjectID, Name = e1.Name, Usage = e1.Usage });
                                else
                                    SetEdgeCategory(intersectedNodeIndex, end1id, maxCat);
                            }

                            if (intersectedNodeIndex != start2ID && intersectedNodeIndex != end2id)
                            {
                                if (e2.Usage == Usage.Aircraft)
                                {
                                    RemoveEdgeBetweenPositions(edge2s, edge2e);

                                    if (!EdgeExists(start2ID, intersectedNodeIndex))
                                        AddEdge(new GraphEdge() { StartNodeIndex = start2ID, EndNodeIndex = intersectedNodeIndex, MaxCategory = maxCat, SceneryObjectID = e2.SceneryObjectID, Name = e2.Name, Usage = e2.Usage });
                                    else
                                        SetEdgeCategory(start2ID, intersectedNodeIndex, maxCat);

                                    if (!EdgeExists(intersectedNodeIndex, end2id))
                                        AddEdge(new GraphEdge() { StartNodeIndex = intersectedNodeIndex, EndNodeIndex = end2id, MaxCategory = maxCat, SceneryObjectID = e2.SceneryObjectID, Name = e2.Name, Usage = e2.Usage });
                                    else
                                        SetEdgeCategory(intersectedNodeIndex, end2id, maxCat);
                                }
                            }

                            if (removedEdge)
                            {
                                r--;
                                break;
                            }
                        }
                    }
                }
            }

            // Edge cleanup: for each pair of edges with the same start and end node, the copy
            // found later is marked. With duplicates at indices 3 and 7, e = 3 marks 7. At e = 7,
            // index 7 is already marked, so 3 is kept.
            List<int> remove = new List<int>();
            for (int e = 0; e < graphEdges.Count; e++)
            {
                var edge = graphEdges[e];
                if (e % 100 == 0)
                {
                    TaxiwayProcessingState = String.Format("Cleaning Up Duplicates: {0}%", Math.Round((float)e / (float)graphEdges.Count * 100.0f));
                }

                for (int e2 = 0; e2 < graphEdges.Count; e2++)
                {
                    if (e != e2)
                    {
                        var ed2 = graphEdges[e2];
                        if (edge.StartNodeIndex == ed2.StartNodeIndex && edge.EndNodeIndex == ed2.EndNodeIndex)
                        {
                            if (!remove.Contains(e))
                            {
                                remove.Add(e2);
                            }

                        }
                    }
                }
            }

            // Removing from the highest index down keeps the remaining marked indices valid.
            foreach (var r in remove.OrderByDescending(x => x))
            {
                graphEdges.RemoveAt(r);
            }

            // Node cleanup: edges that reference a node at the same Position as another node are
            // repointed to the node found first. With nodes 4 and 9 at one position, n = 4 marks
            // both and moves edge ends from 9 to 4. At n = 9 both are marked, so the mapping is
            // not reversed. The nodes stay in graphNodes; only edge references change.
            remove = new List<int>();
            for (int n = 0; n < graphNodes.Count; n++)
            {
                var n1 = graphNodes[n];

                if (n % 100 == 0)
                {
                    TaxiwayProcessingState = String.Format("Removing Duplicates: {0}%", Math.Round((float)n / (float)graphEdges.Count * 100.0f));
                }

                for (int n2 = 0; n2 < graphNodes.Count; n2++)
                {
                    if (n != n2)
                    {
                        if(!remove.Contains(n2) || !remove.Contains(n))
                        {
                            var n3 = graphNodes[n2];
                            // Positions are compared with the == operator of Vector3D.
                            if (n1.Position == n3.Position)
                            {
                                remove.Add(n); remove.Add(n2);
                                for (int e2 = 0; e2 < graphEdges.Count; e2++)
                                {
                                    var e2n = graphEdges[e2];
                                    if (e2n.StartNodeIndex == n2)
                                    {
                                        e2n.StartNodeIndex = n;
                                    }
                                    if (e2n.EndNodeIndex == n2)
                                    {
                                        e2n.EndNodeIndex = n;
                                    }
                                    // The updated edge is stored back at the same index.
                                    graphEdges[e2] = e2n;
                                }

                            }
                        }

                    }
                }
            }

            // Final tagging: each Holdshort node takes the name of the runway edge found by
            // GetNearestRunwayEdge. If none is found, the node keeps its name.
            for (int n = 0; n < graphNodes.Count; n++)
            {
                var n1 = graphNodes[n];

                if (n % 100 == 0)
                {
                    TaxiwayProcessingState = String.Format("Tagging Nodes 3: {0}%", Math.Round((float)n / (float)graphNodes.Count * 100.0f));
                }

                if(n1.NodeType == GraphNodeType.Holdshort)
                {
                    GraphEdge nrunwayEdge;
                    if(GetNearestRunwayEdge(n1, out nrunwayEdge))
                    {
                        n1.Name = nrunwayEdge.Name;
                        graphNodes[n] = n1;
                    }
                }

            }

            // Saving and building the A* graph come last, after every node and edge edit.
            SaveTaxiwayGraph();
            CreateAStarGraph();

        }
    }
}
