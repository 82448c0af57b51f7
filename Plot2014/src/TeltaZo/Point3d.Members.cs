using System;

namespace TeltaZo
{
    public partial class Point3d
    {
        public bool IsValid => !isNull;
        public bool isValid => !isNull;
        public bool zIsNull => Defs.IsNull(z);
        public Point2d p => new Point2d(x, y);
        public Point2d tr2d() => new Point2d(x, y);
        public double Length() => length;
        public double magnitude() => length;
        public double distanceTo(Point3d p2) => Dist(p2);
        public Point3d Add(Point3d p2) => this + p2;
        /// <summary>Vector from this point to p2.</summary>
        public Point3d Vector(Point3d p2) => p2 - this;
        /// <summary>Copy scaled to unit length (an undefined or zero vector is copied as is).</summary>
        public Point3d Normalized() { Point3d r = Copy(); r.Normalize(); return r; }
        public void UpdateLength() => Normalize();
        public Point3d Transformed(Transform3d t) => this * t;
        /// <summary>Transform that takes the plane normal to this vector into the XY plane.</summary>
        public Transform3d ToTransf2d() => Transform3d.ToPlane(this);

        public static Point3d Cross(Point3d a, Point3d b) => a.CrossProduct(b);
        public static Point3d operator %(Point3d a, Point3d b) => a.CrossProduct(b);
        public static double Dot(Point3d a, Point3d b) => a.DotProduct(b);
        public static double Distance(Point3d a, Point3d b) => a.Dist(b);
        public static double CosAngle(Point3d a, Point3d b)
        {
            double l = a.length * b.length;
            return l.AlmostZero() ? 1 : Math.Max(-1, Math.Min(1, a.DotProduct(b) / l));
        }
    }
}
