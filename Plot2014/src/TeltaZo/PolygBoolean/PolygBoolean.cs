/*
 * Computes the result of a boolean polygon operation as a triangulated region and can turn it back
 * into closed outlines. The constructor runs Build at once: every polygon of every operand goes to
 * a PolyBoolCS region intersecter, the resulting segments become constraint edges for a
 * TriangleNet mesh, and only triangles whose center the operator reports as inside are kept.
 * polygs then recovers the outlines by keeping the triangle edges not shared by two kept triangles
 * and walking them into loops. If the intersecter returns no segments, vertices and triangles stay
 * null and polygs yields nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaZo.ClipperLib;
using PolyBoolCS;
using TriangleNet.Geometry;
using Plot2014;
namespace TeltaZo.PolygBoolean
{
    public class PolygBoolean
    {
        Operator op;
        public PolygBoolean(Operator op)
        {
            this.op = op;
            Build();
        }
        List<Point2d> _vertices;
        public List<Point2d> vertices
        {
            get { return _vertices; }
            private set { _vertices = value; }
        }

        List<Three<int>> _triangles;
        public List<Three<int>> triangles
        {
            get { return _triangles; }
            private set { _triangles = value; }
        }
        
        public bool Contains(Point2d p)
        {
            return op.IsPointInside(p); 
        }
        private struct MeshInput
        {
            public List<Point2d> points;
            public InputGeometry input;
        }
        public IEnumerable<Polyg2d> polygs
        {
            get
            {
                if (triangles == null) yield break;
                EdgeContext context;
                context.owner = this;
                // One more than the vertex count so that EdgeKey gives each unordered vertex pair
                // its own key.
                context.stride = vertices.Count + 1;
                context.edges = new Dictionary<int, Edge>();
                context.links = new Dictionary<int, List<int>>();
                // Each triangle edge is toggled: an edge shared by two kept triangles is added and
                // then removed, so only edges seen an odd number of times, those bordering the
                // kept region, remain.
                foreach(var tr in triangles)
                {
                    CountEdge(tr.v1, tr.v2, ref context);
                    CountEdge(tr.v1, tr.v3, ref context);
                    CountEdge(tr.v2, tr.v3, ref context);
                }
                // Builds an adjacency list over the remaining boundary edges, recorded in both
                // directions.
                foreach(var edge in context.edges.Values)
                {
                    if (!context.links.ContainsKey(edge.v1)) context.links[edge.v1] = new List<int>();
                    if (!context.links.ContainsKey(edge.v2)) context.links[edge.v2] = new List<int>();
                    context.links[edge.v1].Add(edge.v2);
                    context.links[edge.v2].Add(edge.v1);
                }
                
                while (context.edges.Count > 0)
                {
                    var startEdge = context.edges.Values.First();
                    // The start edge is removed before walking so the walk cannot turn straight
                    // back along it; the loop ends when it returns to v1.
                    RemoveEdge(startEdge.v1, startEdge.v2, ref context);
                    var onepolyg = new Polyg2d();
                    onepolyg.add(vertices[startEdge.v1]);
                    onepolyg.add(vertices[startEdge.v2]);
                    var keyStart = startEdge.v1;
                    var key = startEdge.v2;
                    while (key != keyStart)
                    {
                        // Where several boundary edges meet at one vertex, the first remaining
                        // neighbour is taken; each traversed edge is removed from both edges and
                        // links so it is used once. A vertex with no neighbour left means the
                        // boundary does not close, and an exception is thrown.
                        var next = context.links[key];
                        if (next.Count == 0) throw new Exception("BOOLEAN OPERATION ERROR ECR8");
                        var nextKey = next[0];
                        // The start vertex was already added first, so it is not appended again
                        // when the walk comes back to it.
                        if (nextKey != keyStart)
                        {
                            onepolyg.add(vertices[nextKey]);
                        }
                        RemoveEdge(key, nextKey, ref context);
                        key = nextKey;
                    }
                    onepolyg.close(true);
                    onepolyg.simplify(false, 1e-8);
                    yield return onepolyg;
                }
            }
        }
        void CountEdge(int i1, int i2, ref EdgeContext context)
        {
            int id = EdgeKey(i1, i2, ref context);
            if (!context.edges.ContainsKey(id))
            {
                context.edges[id] = new Edge() { key = id, v1 = Math.Min(i1, i2), v2 = Math.Max(i1, i2), angle = new Angle(vertices[i2] - vertices[i1]), count = 1 };
                return;
            }
            context.edges.Remove(id);
        }
        private class Edge
        {
            public int key;
            public int v1;
            public int v2;
            public int count;
            public bool done;
            public Angle angle;
        }
        void RemoveEdge(int i1, int i2, ref EdgeContext context)
        {
            context.edges.Remove(EdgeKey(i1, i2, ref context));
            context.links[i1].Remove(i2);
            context.links[i2].Remove(i1);
        }
        private struct EdgeContext
        {
            public int stride;
            public Dictionary<int, Edge> edges;
            public PolygBoolean owner;
            public Dictionary<int, List<int>> links;
        }
        int EdgeKey(int i1, int i2, ref EdgeContext context)
        {
            // For example, with 10 vertices the stride is 11, and both (3, 7) and (7, 3) give 3 +
            // 11 * 7 = 80.
            return Math.Min(i1, i2) + context.stride * Math.Max(i1, i2);
        }
        /// <summary>
        /// Merges endpoints closer than 1e-8 into an existing point by linear search; new points
        /// are appended to both the list and the TriangleNet input so their indices stay aligned
        /// for AddSegment.
        /// </summary>
        static int AddPoint(double x, double y, ref MeshInput meshInput)
        {
            var p = new Point2d(x, y);
            for (int i = 0; i < meshInput.points.Count; i++)
            {
                if (meshInput.points[i].dist(p) < 1e-8)
                {
                    return i;
                }
            }
            meshInput.points.Add(p);
            meshInput.input.AddPoint(p.x, p.y);
            return meshInput.points.Count-1;
        }


        void Build()
        {
            MeshInput meshInput = default(MeshInput);

            var intersecter = new RegionIntersecter(true, AssistantEventArgs.generatorDisposed);
            foreach (var operand in op.Operands)
            {
                foreach (var polyg in operand._polygons)
                {
                    var region = new PointList();
                    foreach (var pt in polyg)
                    {
                        region.Add(new PolyBoolCS.Point(pt.x, pt.y));
                    }
                    intersecter.AddRegion(region);
                }
            }

            var segments = intersecter.Calculate(false);

            if (segments.Count == 0) return;

            meshInput.input = new InputGeometry();
            meshInput.points = new List<Point2d>();
            foreach (Segment seg in segments) {
                var s = seg.start;
                var t = seg.end;
                var r1 = AddPoint(s.x, s.y, ref meshInput);
                var r2 = AddPoint(t.x, t.y, ref meshInput);
                meshInput.input.AddSegment(r1, r2);
            }

            var mesh = new TriangleNet.Mesh();
            mesh.Triangulate(meshInput.input);
            vertices = new List<Point2d>();
            triangles = new List<Three<int>>();

            // Vertices are copied in the mesh's enumeration order, and the triangle corner indices
            // P0 to P2 are then used to index this list.
            foreach (TriangleNet.Data.Vertex vertex in mesh.Vertices)
            {
                vertices.Add(new Point2d(vertex.X, vertex.Y));
            }

            foreach (TriangleNet.Data.Triangle tri in mesh.Triangles)
            {
                var tr2d = new Triangle2d(vertices[tri.P0], vertices[tri.P1], vertices[tri.P2]);
                // The mesh can cover area outside the result, so each triangle is kept or dropped
                // by testing its center against the operator.
                if (op.IsPointInside(tr2d.center))
                {
                    var three = new Three<int>();
                    three.v1 = tri.P0;
                    three.v2 = tri.P1;
                    three.v3 = tri.P2;
                    triangles.Add(three);
                }
            }
        }
    }
}
