/*
 * Represents a 3D line segment by two endpoint points and provides geometric operations on it:
 * projection, distances, interpolation and extension. A line counts as valid only when both
 * endpoints convert to true. Most operators and queries check this first and return the invalid
 * input or `Defs.Null` instead of computing. Arithmetic operators work on a copy made through the
 * copying constructor, so the operand's endpoints are never changed. `Expand` is built on
 * `Direction`, and `point` is built on `z`.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Cell = System.Int32;
using Idx = System.Int32;

namespace TeltaZo
{
    [XmlRoot(ElementName = "TeltaZo.TLine3d")]
    [AlternateNames("TeltaZo.TLine3d")]
    public partial class Line3d : ICopyable<Line3d>, ICloneable<Line3d>
    {
        private Point3d _p1;
        private Point3d _p2;
        [Serialize]
        public Point3d p1 { get => _p1; set => _p1 = value; }
        [Serialize]
        public Point3d p2 { get => _p2; set => _p2 = value; }

        /// <summary>
        /// Builds a line whose two endpoints are both set from the null marker.
        /// </summary>
        public static implicit operator Line3d(Defs.TNull dummy)
        {
            Line3d l3 = new Line3d();
            l3.p1 = dummy;
            l3.p2 = dummy;
            return l3;
        }
        /// <summary>
        /// Converts each endpoint with `To2d` and drops depth.
        /// </summary>
        public static explicit operator Line2d(Line3d l)
        {
            Line2d l2 = new Line2d();
            l2.p1 = l.p1.To2d();
            l2.p2 = l.p2.To2d();
            return l2;
        }
        public Line2d To2d()
        {
            return (Line2d)this;
        }
        public Line3d()
        {
            p1 = new Point3d();
            p2 = new Point3d();
        }
        /// <summary>
        /// Copies both endpoints, so this line does not share point objects with `l`.
        /// </summary>
        public void Assign(Line3d l)
        {
            p1 = l.p1.Copy();
            p2 = l.p2.Copy();
        }

        public Line3d(double p1x, double p1y, double p1z, double p2x, double p2y, double p2z) : this()
        {
            this.p1.x = p1x;
            this.p1.y = p1y;
            this.p1.z = p1z;
            this.p2.x = p2x;
            this.p2.y = p2y;
            this.p2.z = p2z;
        }
        /// <summary>
        /// Copies coordinates into the fresh points made by `this()`, so the caller's points are
        /// not shared.
        /// </summary>
        public Line3d(Point3d p1, Point3d p2) : this()
        {
            this.p1.x = p1.x;
            this.p1.y = p1.y;
            this.p1.z = p1.z;
            this.p2.x = p2.x;
            this.p2.y = p2.y;
            this.p2.z = p2.z;
        }
        /// <summary>
        /// Places both endpoints at the same depth `z`, giving a horizontal segment.
        /// </summary>
        public Line3d(Line2d l, double z = 0) : this()
        {
            this.p1.x = l.p1.x;
            this.p1.y = l.p1.y;
            this.p1.z = z;
            this.p2.x = l.p2.x;
            this.p2.y = l.p2.y;
            this.p2.z = z;
        }
        public Line3d(Line3d obj) : this()
        {
            this.p1.x = obj.p1.x;
            this.p1.y = obj.p1.y;
            this.p1.z = obj.p1.z;
            this.p2.x = obj.p2.x;
            this.p2.y = obj.p2.y;
            this.p2.z = obj.p2.z;
        }
        public Line3d Copy()
        {

            Line3d obj = new Line3d(this);
            return obj;
        }

        /// <summary>
        /// Behaves the same as `Copy`; both go through the copying constructor.
        /// </summary>
        public Line3d Clone()
        {
            Line3d obj = new Line3d(this);
            return obj;
        }
        public override string ToString()
        {
            return "<" + p1 + "-" + p2 + ">";
        }
        public double length
        {
            get { return p1.Dist(p2); }
        }
        /// <summary>
        /// An invalid line is returned as the same instance, not a copy.
        /// </summary>
        public static Line3d operator *(Line3d l, Transform3d t)
        {
            if (!l)
            {
                return l;
            }
            Line3d transformed = l.Copy();
            transformed.p1 = transformed.p1 * t;
            transformed.p2 = transformed.p2 * t;
            return transformed;
        }
        public static implicit operator bool(Line3d l)
        {
            return l.p1 && l.p2;
        }
        public static bool operator true(Line3d l)
        {
            return l.p1 && l.p2;
        }
        public static bool operator false(Line3d l)
        {
            return !(l.p1 && l.p2);
        }

        public static Line3d operator +(Line3d l, Point3d p)
        {
            Line3d res = l.Copy();
            if (res)
            {
                res.p1 += p;
                res.p2 += p;
            }
            return res;
        }
        public static Line3d operator -(Line3d l, Point3d p)
        {
            Line3d res = l.Copy();
            if (res)
            {
                res.p1 -= p;
                res.p2 -= p;
            }
            return res;
        }
        public static Line3d operator *(Line3d l, double v)
        {
            Line3d res = l.Copy();
            if (res)
            {
                res.p1 = res.p1 * v;
                res.p2 = res.p2 * v;
            }
            return res;
        }
        /// <summary>
        /// Dividing by zero does not throw; both endpoints of the copy are set to the null marker.
        /// </summary>
        public static Line3d operator /(Line3d l, double v)
        {
            Line3d res = l.Copy();
            if (res)
            {
                if (v == 0)
                {
                    res.p1.Assign(Defs.Null);
                    res.p2.Assign(Defs.Null);
                }
                else
                {
                    res.p1 = res.p1 / v;
                    res.p2 = res.p2 / v;
                }
            }
            return res;
        }
        /// <summary>
        /// Compares unit direction vectors in both signs, so segments pointing opposite ways still
        /// count as parallel; for example (0,0,0)-(1,0,0) and (5,5,5)-(3,5,5) match.
        /// </summary>
        public bool IsParallel(Line3d l2)
        {
            if (!this || !l2)
            {
                return false;
            }
            Point3d v1 = (p2 - p1).Normalized();
            Point3d v2 = (l2.p2 - l2.p1).Normalized();
            if (v1.Dist(v2) < 1e-8 || v1.Dist(-v2) < 1e-8)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Measures to the infinite line through the endpoints, not to the segment, because
        /// `Project` does not clamp.
        /// </summary>
        public double Dist(Point3d p)
        {
            Point3d mid = Project(p);
            return p.Dist(mid);
        }
        /// <summary>
        /// Orthogonal projection onto the infinite line; `m` is the squared segment length.
        /// Example: p1=(0,0,0), p2=(2,0,0), p=(1,1,0) gives m=4 and returns (1,0,0).
        /// </summary>
        public Point3d Project(Point3d p)
        {
            if (!this)
            {
                return Defs.Null;
            }
            double x1 = p1.x, y1 = p1.y, z1 = p1.z;
            double x2 = p2.x, y2 = p2.y, z2 = p2.z;
            double xp = p.x, yp = p.y, zp = p.z;
            double m = (x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2) + (z1 - z2) * (z1 - z2);
            // A zero-length segment has no direction, and continuing would divide by `m`.
            if (m.Abs() < 1e-8)
            {
                return Defs.Null;
            }
            return new Point3d(xp - (x1 * (y1 * (y2 - yp) - y2 * y2 + y2 * yp + (z1 - z2) * (z2 - zp)) - x2 * (y1 * y1 - y1 * (y2 + yp) + y2 * yp + z1 * z1 - z1 * (z2 + zp) + z2 * zp) + xp * (y1 * y1 - 2 * y1 * y2 + y2 * y2 + z1 * z1 - 2 * z1 * z2 + z2 * z2)) / m,
                   (y2 - y1) * (x1 * (x2 - xp) - x2 * x2 + x2 * xp + y1 * (y2 - yp) - y2 * y2 + y2 * yp + (z1 - z2) * (z2 - zp)) / m + y2,
                   (z2 - z1) * (x1 * (x2 - xp) - x2 * x2 + x2 * xp + y1 * (y2 - yp) - y2 * y2 + y2 * yp + (z1 - z2) * (z2 - zp)) / m + z2);
        }
        /// <summary>
        /// Returns the point `delta` length units from p1 toward p2, or behind p1 if `delta` is
        /// negative. Example: p1=(0,0,0), p2=(0,3,4), length 5, delta 10 gives (0,6,8).
        /// </summary>
        public Point3d Direction(double delta)
        {
            // Equal endpoints would make `length` zero and the division below undefined.
            if (p1 == p2)
            {
                return Defs.Null;
            }
            double dx = p2.x - p1.x;
            double dy = p2.y - p1.y;
            double dz = p2.z - p1.z;
            double v = length;
            return this.p1 + new Point3d(delta * dx / v, delta * dy / v, delta * dz / v);
        }
        /// <summary>
        /// `delta` is a fraction of the segment: 0 gives p1, 1 gives p2, 0.5 gives the midpoint.
        /// </summary>
        public Point3d DirectionByPercentage(double delta)
        {
            if (p1 == p2)
            {
                return Defs.Null;
            }
            double dx = p2.x - p1.x;
            double dy = p2.y - p1.y;
            double dz = p2.z - p1.z;
            return this.p1 + new Point3d(delta * dx, delta * dy, delta * dz);
        }
        public Point3d mid
        {
            get
            {
                if (!this)
                {
                    return Defs.Null;
                }
                Point3d mid = new Point3d();
                mid.x = (p1.x + p2.x) / 2;
                mid.y = (p1.y + p2.y) / 2;
                mid.z = (p1.z + p2.z) / 2;
                return mid;
            }
        }
        /// <summary>
        /// Swaps the endpoint references in place; `inverted` does the same on a copy.
        /// </summary>
        public void Invert()
        {
            Point3d v;
            v = p1;
            p1 = p2;
            p2 = v;
        }
        public Line3d inverted
        {
            get
            {
                Line3d ln = new Line3d(this);
                ln.Invert();
                return ln;
            }
        }
        /// <summary>
        /// Interpolates the line's height at a 2D position. It uses whichever of x or y changes
        /// more, to keep the division stable. Example: p1=(0,0,0), p2=(4,1,8), p.x=1 gives 2.
        /// </summary>
        public double z(Point2d p)
        {
            if (!p)
            {
                return Defs.Null;
            }
            double dx = p2.x - p1.x, dy = p2.y - p1.y, dz = p2.z - p1.z;
            // A vertical segment has no single height at a 2D point, so it yields the null marker.
            if (dx.Abs() > 1e-8 || dy.Abs() > 1e-8)
            {
                if (dx.Abs() > dy.Abs())
                {
                    return p1.z + dz * (p.x - p1.x) / dx;
                }
                return p1.z + dz * (p.y - p1.y) / dy;
            }
            return Defs.Null;
        }
        public Point3d point(Point2d p)
        {
            if (!this || !p)
            {
                return Defs.Null;
            }
            Point3d point = new Point3d(p, z(p));
            return point;
        }
        /// <summary>
        /// Returns the parameter of `p` along the line, where p1 is 0 and p2 is 1. It reads only
        /// the axis with the largest extent and does not check that `p` lies on the line. Example:
        /// p1=(0,0,0), p2=(4,1,0), p=(2,0,0) gives 0.5.
        /// </summary>
        public double Position(Point3d p)
        {
            if (!p1 || !p2 || p1.Dist(p2).Zero())
            {
                return Defs.Null;
            }
            double dx = p2.x - p1.x;
            double dy = p2.y - p1.y;
            double dz = p2.z - p1.z;
            double dxa = dx.Abs();
            double dya = dy.Abs();
            double dza = dz.Abs();
            // Ties fall through to y or z; the chosen axis always has a nonzero extent because the
            // zero-length case returned above.
            if ((dxa > dya) && (dxa > dza))
            {
                return (p.x - p1.x) / dx;
            }
            else
            {
                if (dya > dza)
                {
                    return (p.y - p1.y) / dy;
                }
                else
                {
                    return (p.z - p1.z) / dz;
                }
            }
        }
        public void Expand(double value)
        {
           Expand(value, value);
        }
        public Line3d Expanded(double value)
        {
            return Expanded(value, value);
        }
        /// <summary>
        /// Moves p1 back by `v1` and p2 forward by `v2`. Negative values shorten the segment.
        /// </summary>
        public void Expand(double v1, double v2)
        {
            // Length is saved before p1 moves, because `Direction` recomputes `length` from the
            // new p1.
            double dl = length;
            if (!v1.Zero())
            {
                p1 = this.Direction(-v1);
            }
            if (!v2.Zero())
            {
                // Measured from the already moved p1, so `dl + v1 + v2` lands `v2` beyond the old
                // p2. Example: (0,0,0)-(10,0,0) with (2,3) becomes (-2,0,0)-(13,0,0).
                p2 = this.Direction(dl + v1 + v2);
            }
        }
        public Line3d Expanded(double v1, double v2)
        {
            Line3d res = new Line3d(this);
            res.Expand(v1, v2);
            return res;
        }
    }
}
