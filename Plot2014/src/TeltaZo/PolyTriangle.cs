/*
 * Holds a triangulated polygon as a vertex list plus triangles given as index triples into that
 * list. The Polyg3d constructor triangulates by ear clipping. It keeps a list of uncut vertex
 * indexes and takes one ear at a time from GetPointTriangle, until fewer than three remain or no
 * ear is found. IsInside decides containment by a winding-angle sum, both for the remaining
 * polygon and for a candidate triangle.
 */
using System;
using System.Collections.Generic;

namespace TeltaZo
{
    public class PolyTriangle : ICopyable<PolyTriangle>
    {
        public List<Point3d> vVertex;
        public List<ThreeInteger> vTriangles;
        public PolyTriangle()
        {
            vVertex = new List<Point3d>();
            vTriangles = new List<ThreeInteger>();
        }

        public PolyTriangle(Polyg3d pol)
        {
            this.vVertex = ReflectUti.Clone<Point3d>(pol);
            vTriangles = new List<ThreeInteger>();
            List<int> points = new List<int>();
            for (int i = 0; i < pol.Count; i++)
            {
                points.Add(i);
            }
            ThreeInteger newTri;
            // Example: for a square 0,1,2,3, the first call cuts ear 0,1,2 leaving 0,2,3. The
            // second returns 0,2,3 and empties the list, and the third returns null.
            while ((newTri = GetPointTriangle(points)) != null)
            {
                vTriangles.Add(newTri);
            }
        }

        private ThreeInteger GetPointTriangle(List<int> polIndex)
        {
            if (polIndex.Count < 3)
            {
                return null;
            }
            // The last three indexes form the final triangle; clearing the list makes the next
            // call return null and end the loop.
            if (polIndex.Count == 3)
            {
                ThreeInteger ear = new ThreeInteger();
                ear.i1 = polIndex[0];
                ear.i2 = polIndex[1];
                ear.i3 = polIndex[2];
                polIndex.Clear();
                return ear;
            }
            List<int> triangle = new List<int> { 0, 0, 0 };
            Point3d center = new Point3d();
            for (int i = 0; i < polIndex.Count; i++)
            {
                int p1 = i;
                int p2 = (i + 1) % polIndex.Count;
                int p3 = (i + 2) % polIndex.Count;
                triangle[0] = polIndex[p1];
                triangle[1] = polIndex[p2];
                triangle[2] = polIndex[p3];
                center.Set(0.0, 0.0, 0.0);
                center = center.Add(vVertex[triangle[0]]);
                center = center.Add(vVertex[triangle[1]]);
                center = center.Add(vVertex[triangle[2]]);
                center = center / 3.0;
                // A centroid outside the remaining polygon rejects the corner, as happens at a
                // reflex vertex.
                if (this.IsInside(polIndex, center))
                {
                    int j;
                    for (j = 0; j < polIndex.Count; j++)
                    {
                        // j, p1, p2 and p3 are positions in polIndex, so the triple's own corners
                        // are excluded; any other remaining vertex inside the triangle
                        // disqualifies it.
                        if (j != p1 && j != p2 && j != p3 && this.IsInside(triangle, vVertex[polIndex[j]]))
                        {
                            break;
                        }
                    }
                    if (j >= polIndex.Count)
                    {
                        ThreeInteger ear = new ThreeInteger();
                        ear.i1 = polIndex[p1];
                        ear.i2 = polIndex[p2];
                        ear.i3 = polIndex[p3];
                        // Only the middle vertex is removed, so its two neighbours become adjacent
                        // for later ears.
                        polIndex.RemoveAt(p2);
                        return ear;
                    }
                }
            }
            // No ear found: the constructor's loop stops and the vertexes still in the list stay
            // untriangulated.
            return null;
        }

        /// <summary>
        /// For each edge of the index polygon, the cross product of the vectors from p to the
        /// edge's two ends is weighted by the unsigned angle between them and summed. Inside a
        /// planar polygon these normals point the same way and the angles add up to 2π; outside
        /// they cancel toward zero, so π separates the two cases.
        /// </summary>
        public bool IsInside(List<int> vPolIndex, Point3d p)
        {
            Point3d tot = new Point3d();
            for (int i = 0; i < vPolIndex.Count; i++)
            {
                Point3d p1 = p.Vector(vVertex[vPolIndex[i]]);
                Point3d p2 = p.Vector(vVertex[vPolIndex[(i + 1) % vPolIndex.Count]]);
                Point3d normal = p1.CrossProduct(p2);
                normal.UpdateLength();
                normal = normal * Math.Abs(p1.VectorAngle(p2));
                tot = tot.Add(normal);
            }
            double ang = tot.magnitude();
            return ang > Math.PI;
        }

        public PolyTriangle Copy()
        {
            PolyTriangle copy = new PolyTriangle();
            copy.vVertex = ReflectUti.Clone<Point3d>(vVertex);
            copy.vTriangles = ReflectUti.Clone<ThreeInteger>(vTriangles);
            return copy;
        }

        /// <summary>
        /// Only the vertexes are transformed; the index triples stay valid because vertex order is
        /// kept.
        /// </summary>
        public static PolyTriangle operator *(PolyTriangle pt, Transform3d t)
        {
            PolyTriangle r = new PolyTriangle();
            foreach (Point3d p in pt.vVertex)
            {
                r.vVertex.Add(p * t);
            }
            r.vTriangles = ReflectUti.Clone<ThreeInteger>(pt.vTriangles);
            return r;
        }
    }
}
