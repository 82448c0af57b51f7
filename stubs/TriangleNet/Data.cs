// Stand-in for Triangle.NET (TriangleNet.Data): mesh vertices and triangles, with the area, centroid and material key the project reads.
using TriangleNet.Geometry;

namespace TriangleNet.Data
{
    public class Vertex : Point
    {
        public Vertex(int id, double x, double y) : base(x, y) { ID = id; }
        public int ID { get; }
    }

    public class Triangle
    {
        readonly Vertex[] v;
        internal Triangle(Vertex a, Vertex b, Vertex c) { v = new[] { a, b, c }; }

        public int P0 => v[0].ID;
        public int P1 => v[1].ID;
        public int P2 => v[2].ID;
        public int MaterialKey { get; set; }

        public Vertex GetVertex(int index) => v[index];

        public double Area => 0.5 * System.Math.Abs((v[1].X - v[0].X) * (v[2].Y - v[0].Y) - (v[2].X - v[0].X) * (v[1].Y - v[0].Y));

        public Point Baricentro => new Point((v[0].X + v[1].X + v[2].X) / 3, (v[0].Y + v[1].Y + v[2].Y) / 3);
    }
}
