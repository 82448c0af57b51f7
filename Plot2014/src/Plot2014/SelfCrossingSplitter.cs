/*
 * Breaks a self-crossing outline into simple loops. The constructor runs two passes in order.
 * SplitAtIntersections feeds the sides one by one to AddLine, which cuts both the new side and the
 * earlier edges at each crossing, so vEdges stays one path in outline order over shared vertex
 * indexes in vPoints. ExtractLoops then walks that path and cuts off a polygon whenever it returns
 * to a vertex already on it.
 */
using System.Collections.Generic;
using TeltaZo;

namespace Plot2014
{
    class SelfCrossingSplitter
    {
        Polyg2d outline;
        /// <summary>
        /// Distinct vertexes; edges refer to them by index, so a crossing point is one shared
        /// vertex for every edge passing through it.
        /// </summary>
        List<Point2d> vPoints = new List<Point2d>();

        private class Edge
        {
            internal int startIndex;
            internal int endIndex;
            internal Line2d line;
        }

        private class Crossing
        {
            internal SelfCrossingSplitter.Edge edge;
            internal Line2d line;
            internal Line2d edgeLine;
            internal Point2d point;
            internal double distance;
        }

        /// <summary>
        /// Edges kept in path order, each ending where the next begins; ExtractLoops depends on
        /// this order.
        /// </summary>
        List<Edge> vEdges = new List<Edge>();

        List<Polyg2d> vPolyg2d = new List<Polyg2d>();

        internal IEnumerable<Polyg2d> Polygons
        {
            get
            {
                return vPolyg2d;
            }
        }

        internal SelfCrossingSplitter(Polyg2d outline)
        {
            // The caller's polygon is copied before simplifying, so it is left unchanged.
            this.outline = outline.Copy().Simplify(true);
            SplitAtIntersections();
            ExtractLoops();
        }

        private void AddLine(Line2d line)
        {
            List<Crossing> crossings = null;
            foreach (Edge edge in vEdges)
            {
                // Edges sharing an exact endpoint with the new side, such as the previous side,
                // are skipped so a shared vertex is not reported as a crossing.
                if (edge.line.Start == line.Start || edge.line.Start == line.End || edge.line.End == line.Start || edge.line.End == line.End)
                {
                    continue;
                }
                Point2d I = edge.line.IntersectWith(line);
                if (I.IsValid())
                {
                    if (crossings == null)
                    {
                        crossings = new List<Crossing>();
                    }
                    Crossing crossing = new Crossing();
                    crossing.edge = edge;
                    crossing.line = line;
                    crossing.edgeLine = edge.line;
                    crossing.point = I;
                    crossing.distance = line.Start.DistanceFrom(I);
                    crossings.Add(crossing);
                }
            }
            Point2d start = line.Start;
            if (crossings != null)
            {
                // Sorting by distance from the side's start lets the side be cut into consecutive
                // pieces running from start to end.
                crossings.Sort((x, y) => x.distance.CompareTo(y.distance));

                foreach (Crossing crossing in crossings)
                {
                    int index = AddPointToList(crossing.point);
                    // A crossing at the side's own start or end adds no piece of the side here,
                    // though the crossed edge is still split.
                    if (crossing.point != line.Start && crossing.point != line.End)
                    {
                        Edge part = new Edge();
                        part.startIndex = AddPointToList(start);
                        part.endIndex = index;
                        part.line = new Line2d(start, crossing.point);
                        vEdges.Add(part);
                        start = crossing.point;
                    }
                    // The crossed edge is split in place: a piece from its old start to the
                    // crossing is inserted just before it, and the edge itself is shortened to
                    // begin at the crossing, keeping vEdges in path order. The piece must be built
                    // before Start is moved.
                    int pos = vEdges.IndexOf(crossing.edge);
                    Edge before = new Edge();
                    before.startIndex = crossing.edge.startIndex;
                    before.endIndex = index;
                    before.line = new Line2d(crossing.edge.line.Start, crossing.point);
                    vEdges.Insert(pos, before);
                    crossing.edge.startIndex = index;
                    crossing.edge.line.Start = crossing.point;
                }
            }
            Edge last = new Edge();
            last.startIndex = AddPointToList(start);
            last.endIndex = AddPointToList(line.End);
            last.line = new Line2d(start, line.End);
            vEdges.Add(last);
        }

        /// <summary>
        /// Linear search: a point that IsTheSameAs an existing vertex reuses its index, so
        /// crossings found from different edges merge into one vertex.
        /// </summary>
        private int AddPointToList(Point2d p)
        {
            foreach (Point2d v in vPoints)
            {
                if (p.IsTheSameAs(v))
                {
                    return vPoints.IndexOf(v);
                }
            }
            vPoints.Add(p);
            return vPoints.Count - 1;
        }

        private void SplitAtIntersections()
        {
            // Each side is checked only against edges from earlier sides, so every crossing pair
            // is found once, when the later of the two sides is added.
            foreach (Line2d line in outline.Lines)
            {
                if (vPoints.Count == 0)
                {
                    AddPointToList(line.Start);
                }
                AddLine(line);
            }
        }

        private Polyg2d GetPolyg2dFromVectorWithIdsOfVertexes(List<int> points)
        {
            Polyg2d newPoly = new Polyg2d();
            foreach (int index in points)
            {
                newPoly.Add(vPoints[index]);
            }
            newPoly.SnapAndCorrect(true);
            return newPoly;
        }

        private void ExtractLoops()
        {
            // points is the open path of vertex indexes walked so far. Example: a bowtie A,B,C,D
            // whose sides AB and CD cross at X gives edges A–X, X–B, B–C, C–X, X–D, D–A. The path
            // grows to A,X,B,C, then C–X closes loop X,B,C and cuts the path back to A,X. It grows
            // to A,X,D, and D–A closes loop A,X,D.
            List<int> points = new List<int>();
            foreach (Edge edge in vEdges)
            {
                if (points.Count == 0)
                {
                    points.Add(edge.startIndex);
                }
                int pos = points.IndexOf(edge.endIndex);
                if (pos >= 0)
                {
                    Polyg2d res = GetPolyg2dFromVectorWithIdsOfVertexes(points.GetRange(pos, points.Count - pos));
                    // Loops of zero area are not kept, but the path is still cut back below.
                    if (!Math2d.IsZero(res.Area))
                    {
                        vPolyg2d.Add(res);
                    }
                    // Keeps the revisited vertex as the path's tip so the walk continues from it.
                    points.RemoveRange(pos + 1, points.Count - pos - 1);
                }
                else
                {
                    points.Add(edge.endIndex);
                }
            }
        }
    }
}
