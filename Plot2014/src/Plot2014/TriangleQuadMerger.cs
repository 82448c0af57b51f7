/*
 * Turns a triangulation into quadrilaterals by merging pairs of triangles that share an edge.
 * Either constructor builds one PointNode per point and one TriangleCell per triangle, registers
 * each cell with its three vertex nodes, then runs Generate. Generate repeatedly removes the
 * highest-scoring adjacent pair until no pair qualifies. Leftover triangles are either kept as
 * three-corner QuadCorners or split into three quads around new centroid and edge-midpoint points
 * appended to Points. Quads hold indices into Points, whose first entries line up with nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaZo;
using Polyg = TeltaZo.Polyg2d;

namespace Plot2014
{
    class TriangleQuadMerger
    {
        IEnumerable<Point2d> extraPoints;
        List<PointNode> nodes;
        List<TriangleCell> cells;
        List<Point2d> points;
        List<QuadCorners> quads;
        public TriangleQuadMerger(Polyg polygon, bool splitTriangles, IEnumerable<Point2d> extraPoints = null)
        {
            this.extraPoints = extraPoints;
            points = polygon.ToList();
            nodes = new List<PointNode>();
            for (int k = 0; k < polygon.NumPt; k++)
            {
                nodes.Add(new PointNode { I = k, P = polygon.GetPoint(k) });
            }
            if (extraPoints != null)
            {
                foreach (Point2d p in extraPoints)
                {
                    points.Add(p);
                    nodes.Add(new PointNode { I = nodes.Count, P = p });
                }
            }
            cells = new List<TriangleCell>();
            foreach (Polyg.Triangle t in polygon.DelaunayTriangle(extraPoints, PluginTable.generatorDisposed))
            {
                TriangleCell tlc = new TriangleCell
                {
                    I1 = t.i1,
                    I2 = t.i2,
                    I3 = t.i3,
                    Tri = new Triangle2d(nodes[t.i1].P, nodes[t.i2].P, nodes[t.i3].P)
                };
                // Tri must be set before this call, because CreateBroder reads Tri.Center; Broder,
                // Pred and MinY are all needed by Generate.
                tlc.CreateBroder(nodes);
                cells.Add(tlc);
                nodes[t.i1].TriangleListCellContainingThisPoint.Add(tlc);
                nodes[t.i2].TriangleListCellContainingThisPoint.Add(tlc);
                nodes[t.i3].TriangleListCellContainingThisPoint.Add(tlc);
            }

            Generate(splitTriangles);
        }
        public TriangleQuadMerger(List<Point2d> points, List<Polyg.Triangle> triangles, bool splitTriangles)
        {
            // The caller's list itself is kept, so points appended later by IndexOfPoint also
            // appear in it.
            this.points = points;
            nodes = new List<PointNode>();
            for (int k = 0; k < points.Count; k++)
            {
                nodes.Add(new PointNode { I = k, P = points[k] });
            }
            cells = new List<TriangleCell>();
            foreach (Polyg.Triangle t in triangles)
            {
                TriangleCell tlc = new TriangleCell
                {
                    I1 = t.i1,
                    I2 = t.i2,
                    I3 = t.i3,
                    Tri = new Triangle2d(nodes[t.i1].P, nodes[t.i2].P, nodes[t.i3].P)
                };
                tlc.CreateBroder(nodes);
                cells.Add(tlc);
                nodes[t.i1].TriangleListCellContainingThisPoint.Add(tlc);
                nodes[t.i2].TriangleListCellContainingThisPoint.Add(tlc);
                nodes[t.i3].TriangleListCellContainingThisPoint.Add(tlc);
            }
            Generate(splitTriangles);
        }
        internal IEnumerable<QuadCorners> Quads { get { return quads; } }
        internal IEnumerable<Point2d> Points { get { return points; } }
        void Generate(bool splitTriangles)
        {
            quads = new List<QuadCorners>();

            // Each pass rescans every remaining cell and merges only the single best pair, so the
            // result is greedy and order-dependent.
            while (cells.Count >= 2)
            {
                HashSet<TriangleCell> visited = new HashSet<TriangleCell>();
                TriangleCell best1 = null;
                TriangleCell best2 = null;
                double bestScore = double.MinValue;
                // Cells are visited by ascending MinY; with strict > in the score test, the
                // earliest pair in this order wins ties.
                foreach (var item in cells.OrderBy(m => m.MinY))
                {
                    // Marking the cell before scanning its neighbours means each unordered pair is
                    // scored once: later cells skip this one.
                    visited.Add(item);
                    // Candidates are cells touching any of the three vertices, including ones
                    // sharing only a single vertex, which PairScore rejects. cells.Contains
                    // filters out cells already merged, because the node lists are never pruned.
                    foreach (TriangleCell tlc2 in nodes[item.I1].TriangleListCellContainingThisPoint.Union(nodes[item.I2].TriangleListCellContainingThisPoint).Union(nodes[item.I3].TriangleListCellContainingThisPoint).Where(m => !visited.Contains(m) && cells.Contains(m)).OrderBy(m => m.MinY))
                    {
                        double p = PairScore(item, tlc2);
                        if (!Defs.IsNull(p) && p > bestScore)
                        {
                            bestScore = p;
                            best1 = item;
                            best2 = tlc2;
                        }
                    }
                }
                // No remaining pair passes PairScore, so the rest stay as triangles.
                if (best1 == null)
                {
                    break;
                }
                cells.Remove(best1);
                cells.Remove(best2);
                quads.Add(MakeQuad(best1, best2));
            }
            // The remaining unpaired triangles are handled here. When splitTriangles is false,
            // each one is kept as a QuadCorners whose I4 is Defs.Null.
            foreach (TriangleCell tlc in cells)
            {
                int dr = tlc.I1, dt = tlc.I2, dv = tlc.I3;
                Point2d p1 = points[dr], p2 = points[dt], p3 = points[dv];
                if (!splitTriangles)
                {
                    quads.Add(new QuadCorners { I1 = dr, I2 = dt, I3 = dv });
                }
                else
                {
                    // The centroid and the three edge midpoints go through IndexOfPoint. This lets
                    // neighbouring split triangles share midpoint indices. For corners dr, dt, dv,
                    // the three quads below each run midpoint, corner, midpoint, centroid around
                    // one corner.
                    int k = IndexOfPoint(new Point2d((p1.X + p2.X + p3.X) / 3, (p1.Y + p2.Y + p3.Y) / 3));
                    int k1 = IndexOfPoint(new Point2d((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                    int k2 = IndexOfPoint(new Point2d((p2.X + p3.X) / 2, (p2.Y + p3.Y) / 2));
                    int k3 = IndexOfPoint(new Point2d((p3.X + p1.X) / 2, (p3.Y + p1.Y) / 2));
                    quads.Add(new QuadCorners { I1 = k3, I2 = dr, I3 = k1, I4 = k });
                    quads.Add(new QuadCorners { I1 = k1, I2 = dt, I3 = k2, I4 = k });
                    quads.Add(new QuadCorners { I1 = k2, I2 = dv, I3 = k3, I4 = k });
                }
            }

        }
        /// <summary>
        /// This matches a point within 1e-8, so a midpoint on an edge shared by two split triangles
        /// gets one index. Unmatched points are appended, which grows Points, and the
        /// returned index is the new last slot.
        /// </summary>
        int IndexOfPoint(Point2d p)
        {
            int index = 0;
            foreach (Point2d node in points)
            {
                if (node.DistanceTo(p) < 1e-8)
                {
                    return index;
                }
                index++;
            }
            points.Add(p);
            return index;
        }
        static bool FindSharedEdge(TriangleCell hand, TriangleCell tab, out int common, out int handc, out int handAdj, out int tabAdj)
        {
            // Broder is sorted, so checking pairs (k, k+1 mod 3) for k = 0..2 covers all three
            // edges of hand. Testing both other positions in tab makes the match independent of
            // tab's order.
            common = handc = handAdj = tabAdj = Defs.Null;
            for (int k = 0; k < 3; k++)
            {
                int hki = hand.Broder[k];
                int tki = tab.Broder.IndexOf(hki);
                if (tki >= 0)
                {
                    int hn = hand.Broder[(k + 1) % 3], tn = tab.Broder[(tki + 1) % 3];
                    if (hn == tn)
                    {
                        // The shared edge is handAdj to common. For example, hand [1,4,7] and tab
                        // [4,7,9] match at k=1, giving common 7, handc 1, handAdj 4, tabAdj 9.
                        common = hand.Broder[(k + 1) % 3];
                        handc = hand.Broder[(k + 2) % 3];
                        handAdj = hand.Broder[k];
                        tabAdj = tab.Broder[(tki + 2) % 3];
                        return true;
                    }
                    tn = tab.Broder[(tki + 2) % 3];
                    if (hn == tn)
                    {
                        common = hand.Broder[(k + 1) % 3];
                        handc = hand.Broder[(k + 2) % 3];
                        handAdj = hand.Broder[k];
                        tabAdj = tab.Broder[(tki + 1) % 3];
                        return true;
                    }
                }
            }
            return false;
        }

        static QuadCorners MakeQuad(TriangleCell hand, TriangleCell tab)
        {
            // The return value is ignored; this is only reached for pairs PairScore accepted,
            // which already found a shared edge.
            FindSharedEdge(hand, tab, out int idx, out int handc, out int handAdj, out int tabAdj);
            // The order common, handc, handAdj, tabAdj walks the quad boundary, so the shared edge
            // (I1 to I3) becomes its diagonal.
            return new QuadCorners { I1 = idx, I2 = handc, I3 = handAdj, I4 = tabAdj };
        }

        double PairScore(TriangleCell hand, TriangleCell tab)
        {
            if (!FindSharedEdge(hand, tab, out int idx, out int handc, out int handAdj, out int tabAdj))
            {
                return Defs.Null;
            }
            // The four corners are built in MakeQuad's order and the pair is rejected when
            // CheckZeroArea returns false.
            Polyg polyg = new Polyg();
            polyg.AddPoint(nodes[idx].P);
            polyg.AddPoint(nodes[handc].P);
            polyg.AddPoint(nodes[handAdj].P);
            polyg.AddPoint(nodes[tabAdj].P);
            if (!polyg.CheckZeroArea())
            {
                return Defs.Null;
            }
            // A larger difference in Pred (the X of Tri.Center) scores higher, so pairs spread
            // further apart in X merge first.
            return Math.Abs(hand.Pred - tab.Pred);

        }
        class PointNode
        {
            internal int I;
            internal Point2d P;
            /// <summary>
            /// Gets every cell with this point as a vertex; Generate uses it to find neighbour
            /// candidates.
            /// </summary>
            internal List<TriangleCell> TriangleListCellContainingThisPoint = new List<TriangleCell>();
        }
        class TriangleCell
        {
            internal int I1, I2, I3;
            internal Triangle2d Tri;

            internal double Pred;

            internal double MinY;
            /// <summary>
            /// Holds the three vertex indices in ascending order, which FindSharedEdge's cyclic
            /// edge walk relies on.
            /// </summary>
            internal List<int> Broder = new List<int>();
            internal void CreateBroder(List<PointNode> nodes)
            {
                Pred = Tri.Center.X;
                Broder.Add(I1);
                Broder.Add(I2);
                Broder.Add(I3);
                Broder.Sort();
                var a = nodes[I1];
                var b = nodes[I2];
                var c = nodes[I3];
                // MinY, the lowest vertex Y, sets the scan order in Generate.
                MinY = MathUti.Min<double>(a.P.Y, b.P.Y, c.P.Y);
            }
        }
        public class QuadCorners
        {
            internal int I1, I2, I3;
            /// <summary>
            /// Left as Defs.Null when a triangle is kept unsplit, marking a three-corner entry.
            /// </summary>
            internal int I4 = Defs.Null;
        }
    }
}
