// Stands in for LibTessDotNet's Tess: even-odd triangulation of non-crossing contours (holes bridged, then ear clipping).
using System;
using System.Collections.Generic;

namespace LibTessDotNet
{
    /// <summary>
    /// Contours are projected on the plane of their summed normal. A contour inside an odd number of
    /// others is a hole of the innermost one around it. Triangles keep the outlines' winding in 3D.
    /// </summary>
    public class Tess
    {
        private readonly List<ContourVertex[]> contours = new List<ContourVertex[]>();
        private List<double> px, py;
        private List<int> vi, prev, next;
        private List<int> elements;

        /// <summary>
        /// Kept for the callers; every run allocates its own lists.
        /// </summary>
        public bool UsePooling { get; set; }

        /// <summary>
        /// All the input vertices, or null when no triangle was made.
        /// </summary>
        public ContourVertex[] Vertices { get; private set; }

        /// <summary>
        /// Three indices into Vertices per triangle, or null when no triangle was made.
        /// </summary>
        public int[] Elements { get; private set; }

        public void AddContour(ContourVertex[] vertices)
        {
            contours.Add(vertices);
        }

        /// <summary>
        /// Fills by the even-odd rule whatever windingRule says, and always gives triangles. The
        /// contours added are used up.
        /// </summary>
        public void Tessellate(WindingRule windingRule, ElementType elementType, int polySize)
        {
            px = new List<double>(); py = new List<double>();
            vi = new List<int>(); prev = new List<int>(); next = new List<int>();
            elements = new List<int>();

            // Newell normal of all the contours picks the projection plane and its facing.
            var verts = new List<ContourVertex>();
            double nx = 0, ny = 0, nz = 0;
            foreach (var contour in contours)
            {
                for (int i = 0; i < contour.Length; i++)
                {
                    Vec3 a = contour[i].Position, b = contour[(i + 1) % contour.Length].Position;
                    nx += (double)(a.Y - b.Y) * (a.Z + b.Z);
                    ny += (double)(a.Z - b.Z) * (a.X + b.X);
                    nz += (double)(a.X - b.X) * (a.Y + b.Y);
                }
            }

            var rings = new List<List<int>>();
            var areas = new List<double>();
            foreach (var contour in contours)
            {
                var ring = new List<int>();
                for (int i = 0; i < contour.Length; i++)
                {
                    Vec3 p = contour[i].Position;
                    double u, v, sign;
                    if (Math.Abs(nz) >= Math.Abs(nx) && Math.Abs(nz) >= Math.Abs(ny)) { u = p.X; v = p.Y; sign = nz; }
                    else if (Math.Abs(ny) >= Math.Abs(nx)) { u = p.Z; v = p.X; sign = ny; }
                    else { u = p.Y; v = p.Z; sign = nx; }
                    if (sign < 0)
                    {
                        v = -v;
                    }

                    verts.Add(contour[i]);
                    int last = ring.Count > 0 ? ring[ring.Count - 1] : -1;
                    if (last >= 0 && px[last] == u && py[last] == v)
                    {
                        continue;
                    }

                    ring.Add(AddNode(u, v, verts.Count - 1));
                }

                if (ring.Count > 1 && px[ring[0]] == px[ring[ring.Count - 1]] && py[ring[0]] == py[ring[ring.Count - 1]])
                {
                    ring.RemoveAt(ring.Count - 1);
                }

                double area = 0;
                for (int i = 0; i < ring.Count; i++)
                {
                    int a = ring[i], b = ring[(i + 1) % ring.Count];
                    area += px[a] * py[b] - px[b] * py[a];
                }

                if (ring.Count >= 3 && area != 0)
                {
                    rings.Add(ring);
                    areas.Add(area);
                }
            }

            contours.Clear();

            // Even-odd: the depth of a contour is the number of contours around it.
            int n = rings.Count;
            var depth = new int[n];
            var parent = new int[n];
            for (int i = 0; i < n; i++)
            {
                parent[i] = -1;
                for (int j = 0; j < n; j++)
                {
                    // Nesting is judged only by whether each ring's first node lies inside the
                    // other rings. So contours that cross each other are not split where they
                    // meet, as LibTessDotNet's sweep splits them by adding new vertices at the
                    // crossings.
                    if (j != i && Inside(rings[j], px[rings[i][0]], py[rings[i][0]]))
                    {
                        depth[i]++;
                    }
                }
            }

            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    if (depth[i] % 2 == 1 && depth[j] == depth[i] - 1 && Inside(rings[j], px[rings[i][0]], py[rings[i][0]]))
                    {
                        parent[i] = j;
                    }
                }
            }

            for (int i = 0; i < n; i++)
            {
                if (depth[i] % 2 == 1)
                {
                    continue;
                }

                int start = Link(rings[i], areas[i] < 0);
                int count = rings[i].Count;
                var holes = new List<int>();
                for (int j = 0; j < n; j++)
                {
                    if (parent[j] == i)
                    {
                        holes.Add(Link(rings[j], areas[j] > 0));
                    }
                }

                holes.Sort((a, b) => px[b].CompareTo(px[a]));
                foreach (int h in holes)
                {
                    count += Bridge(h, start);
                }

                ClipEars(start, count);
            }

            Vertices = elements.Count > 0 ? verts.ToArray() : null;
            Elements = elements.Count > 0 ? elements.ToArray() : null;
        }

        private int AddNode(double u, double v, int vertex)
        {
            px.Add(u); py.Add(v); vi.Add(vertex); prev.Add(-1); next.Add(-1);
            return px.Count - 1;
        }

        private double Cross(int o, int a, int b)
        {
            return (px[a] - px[o]) * (py[b] - py[o]) - (py[a] - py[o]) * (px[b] - px[o]);
        }

        private bool Inside(List<int> ring, double x, double y)
        {
            bool inside = false;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                double xi = px[ring[i]], yi = py[ring[i]], xj = px[ring[j]], yj = py[ring[j]];
                if ((yi > y) != (yj > y) && x < xi + (y - yi) * (xj - xi) / (yj - yi))
                {
                    inside = !inside;
                }
            }

            return inside;
        }

        /// <summary>
        /// Links a ring into a circle, reversed if asked, and returns the node with the largest u.
        /// </summary>
        private int Link(List<int> ring, bool reverse)
        {
            int best = ring[0];
            for (int i = 0; i < ring.Count; i++)
            {
                int a = ring[i], b = ring[(i + 1) % ring.Count];
                if (reverse)
                {
                    next[b] = a; prev[a] = b;
                }
                else
                {
                    next[a] = b; prev[b] = a;
                }

                if (px[a] > px[best])
                {
                    best = a;
                }
            }

            return best;
        }

        private bool LocallyInside(int a, int b)
        {
            return Cross(prev[a], a, next[a]) >= 0
                ? Cross(prev[a], a, b) >= 0 && Cross(a, next[a], b) >= 0
                : Cross(prev[a], a, b) >= 0 || Cross(a, next[a], b) >= 0;
        }

        /// <summary>
        /// Joins hole h (clockwise, at its largest u) to a visible node of the outline by a two-way
        /// cut, and returns the number of nodes added to the outline.
        /// </summary>
        private int Bridge(int h, int start)
        {
            double hx = px[h], hy = py[h], bestX = double.MaxValue;
            int m = -1, p = start;
            do
            {
                int q = next[p];
                if (py[p] <= hy && hy <= py[q] && py[p] != py[q])
                {
                    double x = px[p] + (hy - py[p]) * (px[q] - px[p]) / (py[q] - py[p]);
                    if (x >= hx && x < bestX)
                    {
                        bestX = x;
                        m = px[p] > px[q] ? p : q;
                    }
                }

                p = q;
            }
            while (p != start);

            if (m < 0)
            {
                return 0;
            }

            // A node inside the triangle (hole node, ray hit, m) may hide m: take the one nearest the ray.
            double mx = px[m], my = py[m], bestTan = double.MaxValue;
            int bridge = m;
            p = start;
            do
            {
                bool candidate = PointInTriangle(hx, hy, bestX, hy, mx, my, px[p], py[p]) || (px[p] == mx && py[p] == my);
                if (candidate && px[p] > hx && LocallyInside(p, h))
                {
                    double tan = Math.Abs(py[p] - hy) / (px[p] - hx);
                    if (tan < bestTan || (tan == bestTan && px[p] < px[bridge]))
                    {
                        bestTan = tan;
                        bridge = p;
                    }
                }

                p = next[p];
            }
            while (p != start);

            int added = 2;
            p = h;
            do
            {
                added++;
                p = next[p];
            }
            while (p != h);

            int m2 = AddNode(px[bridge], py[bridge], vi[bridge]);
            int h2 = AddNode(hx, hy, vi[h]);
            int bridgeNext = next[bridge], holePrev = prev[h];
            next[bridge] = h; prev[h] = bridge;
            next[holePrev] = h2; prev[h2] = holePrev;
            next[h2] = m2; prev[m2] = h2;
            next[m2] = bridgeNext; prev[bridgeNext] = m2;
            return added;
        }

        private static bool PointInTriangle(double ax, double ay, double bx, double by, double cx, double cy, double x, double y)
        {
            double d1 = (bx - ax) * (y - ay) - (by - ay) * (x - ax);
            double d2 = (cx - bx) * (y - by) - (cy - by) * (x - bx);
            double d3 = (ax - cx) * (y - cy) - (ay - cy) * (x - cx);
            return (d1 >= 0 && d2 >= 0 && d3 >= 0) || (d1 <= 0 && d2 <= 0 && d3 <= 0);
        }

        private bool IsEar(int a, int b, int c)
        {
            for (int p = next[c]; p != a; p = next[p])
            {
                if (SamePlace(p, a) || SamePlace(p, b) || SamePlace(p, c))
                {
                    continue;
                }

                if (Cross(prev[p], p, next[p]) <= 0 && PointInTriangle(px[a], py[a], px[b], py[b], px[c], py[c], px[p], py[p]))
                {
                    return false;
                }
            }

            return true;
        }

        private bool SamePlace(int a, int b)
        {
            return px[a] == px[b] && py[a] == py[b];
        }

        private void ClipEars(int ear, int count)
        {
            int stop = ear;
            while (count > 2)
            {
                int a = prev[ear], c = next[ear];
                double area = Cross(a, ear, c);
                bool stuck = false;
                if (area != 0 && !(area > 0 && IsEar(a, ear, c)))
                {
                    ear = c;
                    if (ear != stop)
                    {
                        continue;
                    }

                    // A full turn without an ear: the outline crosses itself, so cut here anyway.
                    a = prev[ear]; c = next[ear];
                    area = Cross(a, ear, c);
                    stuck = true;
                }

                if (area > 0)
                {
                    elements.Add(vi[a]); elements.Add(vi[ear]); elements.Add(vi[c]);
                }

                next[a] = c; prev[c] = a;
                count--;
                ear = area == 0 && !stuck ? a : c;
                stop = ear;
            }
        }
    }
}
