// Stand-in for Triangle.NET (TriangleNet.Geometry): the input points and segments the project hands to Mesh.Triangulate.
using System.Collections.Generic;

namespace TriangleNet.Geometry
{
    public class Point
    {
        public Point() { }
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class InputGeometry
    {
        internal readonly List<Point> points = new List<Point>();
        internal readonly List<int[]> segments = new List<int[]>();
        internal readonly List<Point> holes = new List<Point>();

        public IEnumerable<Point> Points => points;

        public void AddPoint(double x, double y) => points.Add(new Point(x, y));

        public void AddSegment(int p0, int p1) => segments.Add(new[] { p0, p1 });

        public void AddHole(double x, double y) => holes.Add(new Point(x, y));
    }
}
