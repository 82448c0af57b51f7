// Stand-in for Triangle.NET (TriangleNet.Mesh): triangulates the input through NetTopologySuite's conforming
// Delaunay builder, removes the triangles outside the segments (unless Convex) and, with Quality, refines
// (circumcentres, or midpoints of encroached segments) until MaxArea and MinAngle hold.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;
using TriangleNet.Data;
using TriangleNet.Geometry;

namespace TriangleNet
{
    public enum TriangulationAlgorithm { Dwyer, Incremental, SweepLine }

    public class Behavior
    {
        public bool ConformingDelaunay { get; set; }
        public TriangulationAlgorithm Algorithm { get; set; }
        public bool Quality { get; set; }
        public double MinAngle { get; set; } = 20;
        public double MaxAngle { get; set; } = 180;
        public double MaxArea { get; set; } = -1;
        public bool Convex { get; set; }
    }

    public class Mesh
    {
        static readonly GeometryFactory gf = new GeometryFactory();
        readonly List<Coordinate> pts = new List<Coordinate>();
        readonly Dictionary<(double, double), int> index = new Dictionary<(double, double), int>();
        List<(int a, int b)> segs = new List<(int, int)>();
        List<int[]> tris = new List<int[]>();
        bool carve;
        List<Geometry.Point> holes = new List<Geometry.Point>();

        public Behavior Behavior { get; } = new Behavior();
        public ICollection<Vertex> Vertices { get; private set; } = new List<Vertex>();
        public ICollection<Data.Triangle> Triangles { get; private set; } = new List<Data.Triangle>();

        int Add(double x, double y)
        {
            if (!index.TryGetValue((x, y), out int i))
            {
                i = pts.Count;
                index[(x, y)] = i;
                pts.Add(new Coordinate(x, y));
            }
            return i;
        }

        public void Triangulate(InputGeometry input)
        {
            pts.Clear(); index.Clear(); segs.Clear();
            var ids = input.points.Select(p => Add(p.X, p.Y)).ToList();
            foreach (var s in input.segments)
                if (s[0] >= 0 && s[1] >= 0 && s[0] < ids.Count && s[1] < ids.Count && ids[s[0]] != ids[s[1]])
                    segs.Add((ids[s[0]], ids[s[1]]));
            segs = segs.GroupBy(s => Key(s.a, s.b)).Select(g => g.First()).ToList();
            holes = input.holes;
            carve = segs.Count > 0 && (!Behavior.Convex || holes.Count > 0);
            Planarize();
            // Segments the builder cannot take (e.g. crossing ones) are dropped: the convex hull is meshed.
            try { Build(); }
            catch (Exception) when (segs.Count > 0) { segs.Clear(); carve = false; Build(); }
            for (int round = 0; Behavior.Quality && round < 60 && pts.Count < 50000; round++)
            {
                // A run that fails (sites too close, e.g. at a very small input angle) keeps the last good mesh.
                var keep = (pts: pts.ToList(), segs: segs.ToList(), tris);
                if (!Refine()) break;
                try { Build(); }
                catch (Exception)
                {
                    pts.Clear(); index.Clear(); keep.pts.ForEach(p => Add(p.X, p.Y));
                    segs = keep.segs; tris = keep.tris;
                    break;
                }
            }
            Publish();
        }

        // Conforming Delaunay runs over all points; new (Steiner) points split the segment they lie on, and a
        // segment still missing from the edges (cocircular points) is split at its midpoint and the run repeated.
        void Build()
        {
            for (int run = 0; ; run++)
            {
                int n0 = pts.Count;
                var b = new ConformingDelaunayTriangulationBuilder();
                b.SetSites(gf.CreateMultiPointFromCoords(pts.ToArray()));
                if (segs.Count > 0)
                    b.Constraints = gf.CreateMultiLineString(segs.Select(s => gf.CreateLineString(new[] { pts[s.a], pts[s.b] })).ToArray());
                tris = new List<int[]>();
                foreach (var g in b.GetTriangles(gf).Geometries)
                {
                    var c = g.Coordinates;
                    var t = new[] { Add(c[0].X, c[0].Y), Add(c[1].X, c[1].Y), Add(c[2].X, c[2].Y) };
                    if (Cross(t[0], t[1], t[2]) < 0) { var k = t[1]; t[1] = t[2]; t[2] = k; }
                    tris.Add(t);
                }
                for (int v = n0; v < pts.Count; v++)
                    for (int k = 0; k < segs.Count; k++)
                        if (OnSegment(pts[v], segs[k])) { Split(k, v); break; }
                var edges = new HashSet<(int, int)>(tris.SelectMany(t => new[] { Key(t[0], t[1]), Key(t[1], t[2]), Key(t[2], t[0]) }));
                var missing = Enumerable.Range(0, segs.Count).Where(k => !edges.Contains(Key(segs[k].a, segs[k].b))).ToList();
                if (missing.Count == 0 || tris.Count == 0 || run >= 10) break;
                foreach (int k in missing) { var m = Mid(segs[k]); Split(k, Add(m.X, m.Y)); }
            }
            if (carve) Carve();
        }

        // Like Triangle: segments are split at the points lying on them and where they cross each other.
        void Planarize()
        {
            for (int k = 0; k < segs.Count; k++)
            {
                var (a, b) = segs[k];
                int on = Enumerable.Range(0, pts.Count).Where(v => v != a && v != b && OnSegment(pts[v], segs[k])).DefaultIfEmpty(-1).First();
                if (on >= 0) { Split(k--, on); continue; }
                for (int j = k + 1; j < segs.Count; j++)
                {
                    Coordinate p = pts[a], r = new Coordinate(pts[b].X - p.X, pts[b].Y - p.Y), q = pts[segs[j].a];
                    var w = new Coordinate(pts[segs[j].b].X - q.X, pts[segs[j].b].Y - q.Y);
                    double d = r.X * w.Y - r.Y * w.X;
                    if (d == 0) continue;
                    double t = ((q.X - p.X) * w.Y - (q.Y - p.Y) * w.X) / d, u = ((q.X - p.X) * r.Y - (q.Y - p.Y) * r.X) / d;
                    if (t <= 1e-12 || t >= 1 - 1e-12 || u <= 1e-12 || u >= 1 - 1e-12) continue;
                    int x = Add(p.X + t * r.X, p.Y + t * r.Y);
                    Split(j, x); Split(k--, x);
                    break;
                }
            }
        }

        void Split(int k, int v)
        {
            segs.Add((v, segs[k].b));
            segs[k] = (segs[k].a, v);
        }

        double Cross(int a, int b, int c) =>
            (pts[b].X - pts[a].X) * (pts[c].Y - pts[a].Y) - (pts[c].X - pts[a].X) * (pts[b].Y - pts[a].Y);

        bool OnSegment(Coordinate p, (int a, int b) s)
        {
            Coordinate a = pts[s.a], b = pts[s.b];
            double len = a.Distance(b), t = ((p.X - a.X) * (b.X - a.X) + (p.Y - a.Y) * (b.Y - a.Y)) / (len * len);
            return t > 0 && t < 1 && Math.Abs((b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X)) / len < 1e-9 * len;
        }

        static (int, int) Key(int a, int b) => a < b ? (a, b) : (b, a);

        // Like Triangle without -c: triangles reachable from the hull through edges that are not segments go;
        // so do those reachable from a hole point, with or without -c.
        void Carve()
        {
            var segSet = new HashSet<(int, int)>(segs.Select(s => Key(s.a, s.b)));
            var edges = new Dictionary<(int, int), List<int>>();
            for (int i = 0; i < tris.Count; i++)
                for (int j = 0; j < 3; j++)
                {
                    var k = Key(tris[i][j], tris[i][(j + 1) % 3]);
                    if (!edges.TryGetValue(k, out var l)) edges[k] = l = new List<int>();
                    l.Add(i);
                }
            var dead = new bool[tris.Count];
            var queue = new Queue<int>();
            foreach (var e in edges)
                if (!Behavior.Convex && e.Value.Count == 1 && !segSet.Contains(e.Key) && !dead[e.Value[0]]) { dead[e.Value[0]] = true; queue.Enqueue(e.Value[0]); }
            foreach (var h in holes)
            {
                int n = pts.Count;
                pts.Add(new Coordinate(h.X, h.Y));
                int i = tris.FindIndex(t => Cross(t[0], t[1], n) >= 0 && Cross(t[1], t[2], n) >= 0 && Cross(t[2], t[0], n) >= 0);
                pts.RemoveAt(n);
                if (i >= 0 && !dead[i]) { dead[i] = true; queue.Enqueue(i); }
            }
            while (queue.Count > 0)
            {
                var t = tris[queue.Dequeue()];
                for (int j = 0; j < 3; j++)
                {
                    var k = Key(t[j], t[(j + 1) % 3]);
                    if (segSet.Contains(k)) continue;
                    foreach (int n in edges[k])
                        if (!dead[n]) { dead[n] = true; queue.Enqueue(n); }
                }
            }
            tris = tris.Where((t, i) => !dead[i]).ToList();
        }

        // Adds circumcentres of bad triangles (worst first), or splits the segments they encroach.
        bool Refine()
        {
            double maxArea = Behavior.MaxArea, minAngle = Behavior.MinAngle * Math.PI / 180;
            var segSet = new HashSet<(int, int)>(segs.Select(s => Key(s.a, s.b)));
            var bad = new List<(int[] t, double score)>();
            foreach (var t in tris)
            {
                double area = Cross(t[0], t[1], t[2]) / 2, angle = double.MaxValue;
                bool between = false;// smallest angle lies between two segments: no refinement can widen it
                for (int j = 0; j < 3; j++)
                {
                    Coordinate p = pts[t[j]], q = pts[t[(j + 1) % 3]], r = pts[t[(j + 2) % 3]];
                    double a = Math.Abs(Math.Atan2((q.X - p.X) * (r.Y - p.Y) - (q.Y - p.Y) * (r.X - p.X), (q.X - p.X) * (r.X - p.X) + (q.Y - p.Y) * (r.Y - p.Y)));
                    if (a < angle) { angle = a; between = segSet.Contains(Key(t[j], t[(j + 1) % 3])) && segSet.Contains(Key(t[j], t[(j + 2) % 3])); }
                }
                if ((maxArea > 0 && area > maxArea) || (angle < minAngle && !between))
                    bad.Add((t, maxArea > 0 ? area / maxArea + minAngle / Math.Max(angle, 1e-12) : 1 / Math.Max(angle, 1e-12)));
            }
            var split = new SortedSet<int>();
            var centres = new List<(Coordinate c, double r)>();
            foreach (var (t, _) in bad.OrderByDescending(x => x.score))
            {
                Coordinate a = pts[t[0]], b = pts[t[1]], c = pts[t[2]];
                double d = 2 * (a.X * (b.Y - c.Y) + b.X * (c.Y - a.Y) + c.X * (a.Y - b.Y));
                double a2 = a.X * a.X + a.Y * a.Y, b2 = b.X * b.X + b.Y * b.Y, c2 = c.X * c.X + c.Y * c.Y;
                var cc = new Coordinate((a2 * (b.Y - c.Y) + b2 * (c.Y - a.Y) + c2 * (a.Y - b.Y)) / d,
                                        (a2 * (c.X - b.X) + b2 * (a.X - c.X) + c2 * (b.X - a.X)) / d);
                double radius = cc.Distance(a);
                int enc = segs.FindIndex(s => cc.Distance(Mid(s)) < pts[s.a].Distance(pts[s.b]) / 2);
                if (enc >= 0) split.Add(enc);
                else if (!Inside(cc)) continue;
                else if (centres.All(o => o.c.Distance(cc) > Math.Max(o.r, radius) / 2)) centres.Add((cc, radius));
            }
            foreach (int k in split) { var m = Mid(segs[k]); Split(k, Add(m.X, m.Y)); }
            int before = pts.Count;
            foreach (var (c, _) in centres) Add(c.X, c.Y);
            return split.Count > 0 || pts.Count > before;
        }

        Coordinate Mid((int a, int b) s) => new Coordinate((pts[s.a].X + pts[s.b].X) / 2, (pts[s.a].Y + pts[s.b].Y) / 2);

        bool Inside(Coordinate p)
        {
            int n = pts.Count;
            pts.Add(p);
            bool r = tris.Any(t => Cross(t[0], t[1], n) >= 0 && Cross(t[1], t[2], n) >= 0 && Cross(t[2], t[0], n) >= 0);
            pts.RemoveAt(n);
            return r;
        }

        void Publish()
        {
            var vs = pts.Select((p, i) => new Vertex(i, p.X, p.Y)).ToList();
            Vertices = vs;
            Triangles = tris.Select(t => new Data.Triangle(vs[t[0]], vs[t[1]], vs[t[2]])).ToList();
        }

        // One Laplacian pass: every vertex off the segments and the mesh border moves to the mean of its neighbours.
        public void Smooth()
        {
            var fixedV = new HashSet<int>(segs.SelectMany(s => new[] { s.a, s.b }));
            var edgeCount = new Dictionary<(int, int), int>();
            var nbr = new Dictionary<int, HashSet<int>>();
            foreach (var t in tris)
                for (int j = 0; j < 3; j++)
                {
                    int a = t[j], b = t[(j + 1) % 3];
                    var k = Key(a, b);
                    edgeCount[k] = edgeCount.TryGetValue(k, out int c) ? c + 1 : 1;
                    (nbr.TryGetValue(a, out var na) ? na : nbr[a] = new HashSet<int>()).Add(b);
                    (nbr.TryGetValue(b, out var nb) ? nb : nbr[b] = new HashSet<int>()).Add(a);
                }
            foreach (var e in edgeCount.Where(e => e.Value == 1)) { fixedV.Add(e.Key.Item1); fixedV.Add(e.Key.Item2); }
            var moved = nbr.Where(n => !fixedV.Contains(n.Key))
                           .ToDictionary(n => n.Key, n => new Coordinate(n.Value.Average(i => pts[i].X), n.Value.Average(i => pts[i].Y)));
            foreach (var m in moved) pts[m.Key] = m.Value;
            index.Clear();
            for (int i = 0; i < pts.Count; i++) index[(pts[i].X, pts[i].Y)] = i;
            Publish();
        }
    }
}
