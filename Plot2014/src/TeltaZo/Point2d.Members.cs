using System;
using System.Collections.Generic;
using TeltaZo.ClipperLib;

namespace TeltaZo
{
    public partial class Point2d
    {
        public double X { get => _x; set => _x = value; }
        public double Y { get => _y; set => _y = value; }
        public double xd { get => _x; set => _x = value; }
        public double yd { get => _y; set => _y = value; }
        public bool isNull => IsNull();
        public bool IsValid() => !IsNull();
        public double Length => length;
        /// <summary>Direction of the vector from the origin (zero for a zero vector).</summary>
        public Angle Angle => angle ?? new Angle();

        public double distance(Point2d p) => Dist(p);
        public double Distance(Point2d p) => Dist(p);
        public double DistanceTo(Point2d p) => Dist(p);
        public double dist(Point2d p) => Dist(p);
        public double GetModule(Point2d p) => Dist(p);
        public static double Distance(Point2d a, Point2d b) => a.Dist(b);

        public bool IsTheSameAs(Point2d p) => p != null && Dist(p) < 1e-8;
        public bool Belongs(Polyg2d polyg) => IsInside(polyg);
        public bool Belongs(DRect r) => IsInside(r);
        public bool BelongDRect(DRect r) => IsInside(r);
        public bool IsOnLine(Line2d l, bool isInfinite) => IsInside(l, isInfinite);
        public bool IsInsideTriangle(Point2d p1, Point2d p2, Point2d p3, bool optimistic) => IsInside(p1, p2, p3, optimistic);

        /// <summary>Unit vector of the same direction (a copy of a zero vector).</summary>
        public Point2d Normalized() => normalized;
        public Point2d Transform(Transform2d t) => this * t;
        public Point3d tr3d(double z) => new Point3d(_x, _y, z);
        public string ToJS() => asJS;

        /// <summary>Point scaled to the integer grid of the clipping library.</summary>
        public IntPoint ToInt() => new IntPoint(Math.Round(_x * GenericPolyg.Scale), Math.Round(_y * GenericPolyg.Scale));
    }

    public static class IntPointEx
    {
        public static Point2d ToPoint2d(this IntPoint p) => new Point2d(p.X / GenericPolyg.Scale, p.Y / GenericPolyg.Scale);
    }
}

namespace TeltaZo
{
    public static class IntRectEx
    {
        public static DRect ToDRect(this IntRect r) =>
            new DRect(r.left / GenericPolyg.Scale, r.top / GenericPolyg.Scale, r.right / GenericPolyg.Scale, r.bottom / GenericPolyg.Scale);
    }

    public partial class GenericPolyg
    {
        /// <summary>Outlines and holes, for GenericPolyg3D.</summary>
        internal List<List<IntPoint>> Outlines { get => outlines; set => outlines = value; }
        internal List<List<IntPoint>> Holes { get => holes; set => holes = value; }
        public void Triangulate(out List<Point2d> vVertices, out List<Three<int>> vTriangles) => GetTriangles(out vVertices, out vTriangles);
    }

    /// <summary>Merges the triangles of a triangulation into quads (Plot2014.TriangleQuadMerger does the work).</summary>
    internal class QuadConverter
    {
        public readonly IEnumerable<Point2d> vertices;
        public readonly List<Quad> quads = new List<Quad>();
        public struct Quad { public int i1, i2, i3, i4; }

        public QuadConverter(List<Point2d> points, List<Polyg2d.Triangle> triangles, bool splitTriangles)
        {
            var merger = new Plot2014.TriangleQuadMerger(points, triangles, splitTriangles);
            vertices = merger.Points;
            foreach (var c in merger.Quads) quads.Add(new Quad { i1 = c.I1, i2 = c.I2, i3 = c.I3, i4 = c.I4 });
        }
    }
}
