using System;

namespace TeltaZo
{
    public partial class Transform2d
    {
        /// <summary>Separator of the serialized values.</summary>
        private const string splitterv = ";";
        public static Transform2d Translate(double x, double y) => Move(x, y);
        public static Transform2d Translate(Point2d p) => Move(p);
        public static Transform2d Translation(double x, double y) => Move(x, y);
        public static Transform2d Translation(Point2d p) => Move(p);
        public static Transform2d Scaling(double x, double y) => Scale(x, y);
        /// <summary>Fits source into target leaving the given border.</summary>
        public static Transform2d Fit(DRect source, DRect target, double border, bool centered) => Reposition(source, target, border, centered);
        public Transform2d Inverse() => inverted;
        public System.Drawing.Drawing2D.Matrix ToMatrix() => this;
        public Transform3d ToTransform3d() => To3d();
    }

    public partial class Transform3d
    {
        public static Transform3d Translate(Point3d p) => Move(p);
        public static Transform3d Translation(Point3d p) => Move(p);
        public static Transform3d translation(double x, double y, double z) => Move(x, y, z);
        public static Transform3d MoveToOrigin(Point3d p) => Move(-p);
        public static Transform3d fromTransform2d(Transform2d t) => new Transform3d(t);
        public static Transform3d RotateToZ(Point3d normal) => ToPlane(normal);
        public static Transform3d FromDirection(Point3d direction) => ToPlane(direction);
        /// <summary>The points, as a polygon whose own plane Project uses.</summary>
        public static Polyg3d BestFitMatrix(Point3d[] points) => new Polyg3d(points);

        /// <summary>
        /// Rotation that takes the direction of normal onto the Z axis, so the plane normal to it
        /// maps onto the XY plane (identity for the Z axis itself).
        /// </summary>
        public static Transform3d ToPlane(Point3d normal)
        {
            Point3d n = normal.Normalized();
            Point3d u = Math.Abs(n.x) < 0.9 ? new Point3d(1, 0, 0) - n * n.x : new Point3d(0, 1, 0) - n * n.y;
            u = u.Normalized();
            Point3d v = n.CrossProduct(u);
            Transform3d t = new Transform3d();
            for (int i = 0; i < 3; i++)
            {
                t[i, 0] = u[i];
                t[i, 1] = v[i];
                t[i, 2] = n[i];
            }
            return t;
        }

        private double Det3() =>
            this[0, 0] * (this[1, 1] * this[2, 2] - this[1, 2] * this[2, 1])
            - this[0, 1] * (this[1, 0] * this[2, 2] - this[1, 2] * this[2, 0])
            + this[0, 2] * (this[1, 0] * this[2, 1] - this[1, 1] * this[2, 0]);

        /// <summary>Mean linear scale factor (cube root of the volume scale).</summary>
        public double GetFullScale() => Math.Pow(Math.Abs(Det3()), 1.0 / 3.0);
        public bool hasReverse => Math.Abs(Det3()) > 1e-12;
        public Transform3d GetReverse() => inverted;
        public Transform3d Inverse() => inverted;
        public Transform3d inverse() => inverted;
        public void Set(Transform3d t) => Assign(t);
        public Transform2d ToTransform2d() => To2d();
    }
}

namespace TeltaZo
{
    /// <summary>Oriented segment used as a direction.</summary>
    public class Vector2d : Line2d
    {
        public Vector2d(double x1, double y1, double x2, double y2) : base(x1, y1, x2, y2) { }
        public Vector2d(Point2d p1, Point2d p2) : base(p1, p2) { }
        public Vector2d Transform(Transform2d t) { Line2d l = this * t; return new Vector2d(l.p1, l.p2); }
        public Angle ToAngle() => Angle;
    }
}
