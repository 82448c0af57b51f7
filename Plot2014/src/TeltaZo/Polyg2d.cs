using System;
using System.Collections.Generic;
using System.Linq;
using TeltaZo.ClipperLib;

namespace TeltaZo
{
    /// <summary>Polygon (or polyline) in the plane.</summary>
    [Serialize("TeltaZo.Polyg2d", null, true, int.MaxValue, false, 0, false, false, false)]
    [AlternateNames("TeltaZo.TPolyg2d")]
    public partial class Polyg2d : List<Point2d>, ISerializable, IAssignable<Polyg2d>
    {
        /// <summary>Vertex indices of one triangle.</summary>
        public struct Triangle
        {
            public int i1, i2, i3;
        }

        private bool mClosed;
        private bool mFilled;
        private bool snap;

        [Serialize("Closed", false, true, int.MaxValue, false, 0, false, false, false)]
        public bool closed { get => mClosed; set { mClosed = value; if (!value) mFilled = false; } }

        [Serialize("Filled", false, true, int.MaxValue, false, 0, false, false, false)]
        public bool filled { get => mFilled; set { mFilled = value; if (value) mClosed = true; } }

        public bool Closed { get => closed; set => closed = value; }
        public bool Filled { get => filled; set => filled = value; }
        public bool IsOpen => !closed;
        public bool IsRing { get; set; }
        /// <summary>Plane the outline belongs to, when it comes from a 3D one.</summary>
        public Plane Plane { get; set; }
        public int count => Count;
        public int NumPt => Count;
        public int Height => Count;

        public Polyg2d() { }
        public Polyg2d(IEnumerable<Point2d> points, bool closed = false) : base(points) { mClosed = closed; }
        public Polyg2d(Polyg2d p) : this(p.Select(x => new Point2d(x)), p.closed) { mFilled = p.mFilled; IsRing = p.IsRing; Plane = p.Plane; }
        public Polyg2d(Polyg3d p) : this(p.Select(x => new Point2d(x.x, x.y)), p.closed) { mFilled = p.filled; }

        /// <summary>The rectangle's four corners, counterclockwise.</summary>
        public Polyg2d(DRect r, bool closed) : this(new[] { new Point2d(r.pMin.x, r.pMin.y), new Point2d(r.pMax.x, r.pMin.y),
            new Point2d(r.pMax.x, r.pMax.y), new Point2d(r.pMin.x, r.pMax.y) }, closed) { }

        public Polyg2d SetClosed(bool value) { closed = value; return this; }
        public Polyg2d SetFilled(bool value) { filled = value; return this; }
        public Polyg2d Close(bool value) => SetClosed(value);
        public Polyg2d close(bool value) => SetClosed(value);
        /// <summary>When on, a point equal to the last one is not added again.</summary>
        public Polyg2d SnapAndCorrect(bool value) { snap = value; return this; }

        public new Polyg2d Add(Point2d p)
        {
            if (!(snap && Count > 0 && this[Count - 1].Dist(p) < 1e-8)) base.Add(p);
            return this;
        }
        public Polyg2d Add(double x, double y) => Add(new Point2d(x, y));
        public Polyg2d AddPoint(Point2d p) => Add(p);
        public Polyg2d add(Point2d p) => Add(p);
        public Point2d GetPoint(int i) => this[i];

        public Polyg2d Clone() => new Polyg2d(this);
        public Polyg2d Copy() => new Polyg2d(this);
        public Polyg3d tr3d(double z) => new Polyg3d(this, z);

        public void Assign(Polyg2d o)
        {
            Clear();
            AddRange(o);
            mClosed = o.mClosed;
            mFilled = o.mFilled;
        }

        /// <summary>Shoelace area, positive when counterclockwise.</summary>
        public double SgnArea()
        {
            double s = 0;
            for (int i = 0, j = Count - 1; i < Count; j = i++)
                s += this[j].x * this[i].y - this[i].x * this[j].y;
            return s / 2;
        }
        public double AbsArea() => Math.Abs(SgnArea());
        public double Area => AbsArea();
        public double area => AbsArea();
        /// <summary>True when the outline encloses a non-zero area.</summary>
        public bool CheckZeroArea() => !AbsArea().AlmostZero();

        public Point2d Centroid
        {
            get
            {
                double a = SgnArea(), cx = 0, cy = 0;
                if (a.AlmostZero())
                    return Count == 0 ? new Point2d() : new Point2d(this.Average(p => p.x), this.Average(p => p.y));
                for (int i = 0, j = Count - 1; i < Count; j = i++)
                {
                    double f = this[j].x * this[i].y - this[i].x * this[j].y;
                    cx += (this[j].x + this[i].x) * f;
                    cy += (this[j].y + this[i].y) * f;
                }
                return new Point2d(cx / (6 * a), cy / (6 * a));
            }
        }

        public DRect BoundingBox
        {
            get
            {
                DRect r = new DRect(Defs.Null);
                foreach (Point2d p in this)
                    r = r.Union(new DRect(p));
                return r;
            }
        }
        public DRect boundingBox => BoundingBox;
        public DRect DRect => BoundingBox;

        public bool IsPointInside(Point2d p) => p.IsInside(this);

        /// <summary>Sides from each vertex to the next, with the closing side when closed.</summary>
        public IEnumerable<Line2d> Lines
        {
            get
            {
                for (int i = 0; i + 1 < Count; i++) yield return new Line2d(this[i], this[i + 1]);
                if (closed && Count > 2) yield return new Line2d(this[Count - 1], this[0]);
            }
        }
        public IEnumerable<Line2d> outline => Lines;

        /// <summary>Drops repeated points (and the closing repeat of the first point when closed) within tol.</summary>
        public void Normalize(bool closed, double tol)
        {
            for (int i = Count - 1; i > 0; i--)
                if (this[i].Dist(this[i - 1]) < tol) RemoveAt(i);
            if (closed && Count > 1 && this[Count - 1].Dist(this[0]) < tol) RemoveAt(Count - 1);
        }

        /// <summary>Removes repeated points and, if removeCollinear, vertices lying on the line of their neighbours.</summary>
        public Polyg2d simplify(bool removeCollinear, double tol)
        {
            Normalize(closed, tol);
            if (removeCollinear)
                for (int i = Count - 1; i >= 0 && Count > 2; i--)
                {
                    if (!closed && (i == 0 || i == Count - 1)) continue;
                    Point2d a = this[(i + Count - 1) % Count], b = this[i], c = this[(i + 1) % Count];
                    if (Math.Abs((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) < tol * Math.Max(1, a.Dist(c))) RemoveAt(i);
                }
            return this;
        }
        public Polyg2d Simplify(bool removeCollinear) => simplify(removeCollinear, 1e-8);

        /// <summary>Outline moved outwards by delta (inwards when negative), with mitred corners.</summary>
        public Polyg2d Offset(double delta, bool closed)
        {
            var path = new Clipper2Lib.PathD(this.Select(p => new Clipper2Lib.PointD(p.x, p.y)));
            if (!Clipper2Lib.Clipper.IsPositive(path)) path.Reverse();
            var res = Clipper2Lib.Clipper.InflatePaths(new Clipper2Lib.PathsD { path }, delta, Clipper2Lib.JoinType.Miter,
                closed ? Clipper2Lib.EndType.Polygon : Clipper2Lib.EndType.Butt);
            Polyg2d r = new Polyg2d { mClosed = closed, mFilled = mFilled };
            var best = res.OrderByDescending(p => Math.Abs(Clipper2Lib.Clipper.Area(p))).FirstOrDefault();
            if (best != null) foreach (var p in best) r.Add(p.x, p.y);
            return r;
        }
        public Polyg2d Expanded(double delta, bool validate = true) => Offset(delta, true);

        public List<IntPoint> ToInt() => this.Select(p => p.ToInt()).ToList();

        /// <summary>
        /// Delaunay triangles of the polygon and the extra points inside it; indices refer to the
        /// vertices followed by the extra points.
        /// </summary>
        public IEnumerable<Triangle> DelaunayTriangle(IEnumerable<Point2d> extraPoints, object options)
        {
            List<Point2d> pts = new List<Point2d>(this);
            if (extraPoints != null) pts.AddRange(extraPoints);
            var geom = new TriangleNet.Geometry.InputGeometry();
            foreach (Point2d p in pts) geom.AddPoint(p.x, p.y);
            for (int i = 0; i < Count; i++) geom.AddSegment(i, (i + 1) % Count);
            var mesh = new TriangleNet.Mesh();
            mesh.Triangulate(geom);
            int Index(TriangleNet.Data.Vertex v) => pts.FindIndex(p => Math.Abs(p.x - v.X) < 1e-9 && Math.Abs(p.y - v.Y) < 1e-9);
            List<Triangle> res = new List<Triangle>();
            foreach (TriangleNet.Data.Triangle t in mesh.Triangles)
            {
                Triangle tr = new Triangle { i1 = Index(t.GetVertex(0)), i2 = Index(t.GetVertex(1)), i3 = Index(t.GetVertex(2)) };
                if (tr.i1 < 0 || tr.i2 < 0 || tr.i3 < 0) continue;
                Point2d c = (pts[tr.i1] + pts[tr.i2] + pts[tr.i3]) / 3.0;
                if (c.IsInside(this)) res.Add(tr);
            }
            return res;
        }

        public void Read(ISerializerReader reader)
        {
            Clear();
            foreach (SerializableChildDef el in reader.Children)
                if (el.Name == "Point") Add(el.Read<Point2d>());
        }

        public void Write(ISerializerWriter writer)
        {
            foreach (var point in this)
                writer.Write("Point", point, false);
        }
    }
}
