using System;

namespace TeltaZo
{
    public partial class Line2d
    {
        public Line2d(Point3d p1, Point3d p2) : this(p1.x, p1.y, p2.x, p2.y) { }
        public Point2d from { get => _p1; set => _p1 = value; }
        public Point2d to { get => _p2; set => _p2 = value; }
        public Point2d Start { get => _p1; set => _p1 = value; }
        public Point2d End { get => _p2; set => _p2 = value; }
        public double Length => length;
        public double Length2d() => length;
        public bool Valid => !IsNull() && length > 1e-8;
        public Point2d Middle => mid;
        /// <summary>Direction (zero for a zero-length line).</summary>
        public Angle Angle => angle ?? new Angle();
        public Angle GetAngle() => angle;

        /// <summary>Distance of p from the infinite line.</summary>
        public double Dist(Point2d p) => DistAbs(p);
        /// <summary>Position of p along the segment: 0 at p1, 1 at p2.</summary>
        public double Abscissa(Point2d p) => Position(p);
        /// <summary>Same start, direction scaled by k.</summary>
        public Line2d Mul(double k) => new Line2d(_p1, _p1 + (_p2 - _p1) * k);
        /// <summary>Crossing of the two infinite lines (a null point when parallel).</summary>
        public Point2d IntersectWithLine(Line2d l) => Intersect(l);
        /// <summary>Crossing of the two segments (a null point when they do not cross).</summary>
        public Point2d IntersectWith(Line2d l) => ClipIntersect(l);
        /// <summary>Crossing of the two segments, or null.</summary>
        public static Point2d Intersection(Line2d a, Line2d b)
        {
            Point2d p = a.ClipIntersect(b);
            return p ? p : null;
        }
    }

    public partial class Point2d
    {
        public double DistanceFrom(Point2d p) => Dist(p);
    }
}

namespace TeltaZo
{
    public partial class Point2d
    {
        /// <summary>Midpoint of the segment.</summary>
        public Point2d(Line2d l) : this((l.p1.x + l.p2.x) / 2, (l.p1.y + l.p2.y) / 2) { }
        /// <summary>Vector from a to b.</summary>
        public Point2d(Point2d a, Point2d b) : this(b.x - a.x, b.y - a.y) { }
    }
}
