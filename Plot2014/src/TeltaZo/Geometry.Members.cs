using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaZo
{
    public partial class Polyg2d
    {
        public Polyg2d fill(bool value) => SetFilled(value);
        /// <summary>Reverses the vertex order when needed so that the winding is counterclockwise (ccw true) or clockwise.</summary>
        public Polyg2d counterClockwise(bool ccw)
        {
            if (SgnArea() < 0 == ccw) Reverse();
            return this;
        }
    }

    public partial class Polyg3d
    {
        public bool Smooth { get; set; }
        public bool IsRing { get; set; }
        /// <summary>Direction along which the polygon was cut, when it is a section.</summary>
        public Point3d CutDirection { get; set; }
        public bool isClosed { get => closed; set => closed = value; }
        public Polyg3d Filled(bool value) => SetFilled(value);
        public Polyg3d Close() => SetClosed(true);
        public Polyg3d AddVertex(Point3d p) => Add(p);
        public Polyg3d AddVertex(double x, double y, double z) => Add(x, y, z);
        public Polyg3d Transformed(Transform3d t) => this * t;
        public Polyg2d tr2d() => To2d();
        public Box3d extents => bounds;
        /// <summary>Mean of the vertices.</summary>
        public Point3d center => Count == 0 ? new Point3d() : new Point3d(this.Average(p => p.x), this.Average(p => p.y), this.Average(p => p.z));
        /// <summary>Normal of the polygon's plane.</summary>
        public Point3d Rot => new Plane(this).Normal;

        /// <summary>Sides from each vertex to the next, with the closing side when closed.</summary>
        public IEnumerable<Line3d> getEdges()
        {
            for (int i = 0; i + 1 < Count; i++) yield return new Line3d(this[i], this[i + 1]);
            if (closed && Count > 2) yield return new Line3d(this[Count - 1], this[0]);
        }

        /// <summary>Three vertices fixing the plane: the first, the farthest from it, and the one farthest from their line.</summary>
        public void GetPlanePars(out Point3d p1, out Point3d p2, out Point3d p3)
        {
            p1 = p2 = p3 = null;
            if (Count == 0) return;
            Point3d a = this[0];
            p1 = a;
            Point3d b = this.OrderByDescending(p => p.Dist(a)).First();
            if (b.Dist(a) < 1e-8) return;
            p2 = b;
            Point3d c = this.OrderByDescending(p => (p - a).CrossProduct(b - a).length).First();
            if ((c - a).CrossProduct(b - a).length > 1e-12) p3 = c;
        }

        /// <summary>Angle about Z of the first side (the direction that Project turns onto the X axis).</summary>
        public Angle rotationAngle(bool firstSide, bool negate)
        {
            if (Count < 2) return new Angle();
            Point3d d = this[1] - this[0];
            Angle a = new Angle(Math.Atan2(d.y, d.x));
            return negate ? -a : a;
        }

        /// <summary>Vertices with the default color.</summary>
        public IEnumerable<Plot.ColoredVertex3d> ConvertToColoredVertex(Point3d p) =>
            this.Select(v => new Plot.ColoredVertex3d { p = v, color = Statics.DefaultColor }).ToList();
    }

    public partial class Plane
    {
        /// <summary>Hidden string table of this class (markers only).</summary>
        private static readonly HiddenStrings sc = new HiddenStrings();
        public Point3d normal => Normal;
        public bool valid => IsValid;
    }

    public partial class Line3d
    {
        public Point3d from { get => _p1; set => _p1 = value; }
        public Point3d to { get => _p2; set => _p2 = value; }
        /// <summary>Point at distance d from p1 towards p2.</summary>
        public Point3d PointAt(double d) => _p1 + (_p2 - _p1).Normalized() * d;
        public double Distance(Point3d p) => Dist(p);
        /// <summary>True when both lines lie on one straight line.</summary>
        public static bool Collinear(Line3d a, Line3d b) =>
            a.IsParallel(b) && a.Dist(b.p1) < 1e-8 && a.Dist(b.p2) < 1e-8;
    }

    public partial class Triangle2d
    {
        public Point2d Center => centroid;
        public Point2d center => centroid;
        public Point2d barycenter => centroid;
    }

    public partial class Box3d
    {
        public static Box3d Union(Box3d b, Point3d p) => b | p;
        public void Merge(Point3d p) => Assign(this | p);
        public Box3d merge(Box3d b) => this | b;
        public bool isNullEnvelope => isNull;
        private void Assign(Box3d b) { pMin = b.pMin; pMax = b.pMax; }
    }

    public partial class Arc
    {
        public Polyg2d ToPolygon(Angle step) => ToPolyg(step);
    }

    public partial class Plot
    {
        public void Draw(Polyg2d polyg) => Polyg(polyg);
        public void Draw(Polyg3d polyg, IEnumerable<ColoredVertex3d> vertices, bool flag) => Draw(vertices);
    }
}
