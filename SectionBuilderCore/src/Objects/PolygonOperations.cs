/*
 * Computes area-weighted section properties (area, mass, centroid and second moments) of polygonal
 * regions by triangulating them with Triangle.NET. A Polygon first gets an outline, either a
 * rectangle or a closed ring of points, and may then get holes; doMesh triangulates the outline
 * through MeshMaker and stores the mesh, its area, statistics and quality. Mass, Baricentro and
 * the inertia properties are recomputed from the current mesh triangles on every read and fall
 * back to zero or null when no mesh exists. PolygonOperations combines several meshed polygons
 * into a total mass, a combined centroid and a 2x2 inertia matrix using parallel-axis sums.
 */
using System;
using System.Collections.Generic; 
using System.Linq;
using TriangleNet;
using TriangleNet.Data;
using TriangleNet.Geometry;
using TriangleNet.IO;
using TriangleNet.Tools;

namespace SectionBuilderCore.Objects
{
    public static class PolygonOperations
    {
        /// <summary>
        /// Mass-weighted mean of polygon centroids; for example, mass 2 at x=0 and mass 1 at x=3
        /// give x=(0+3)/3=1. A polygon without a mesh has a null Baricentro, so reading its X
        /// throws, and a total mass of zero yields NaN or infinity.
        /// </summary>
        public static Point calculateCenterOfMass(List<Polygon> polygons)
        {
            Point center = new Point();
            double cp_sum_y = 0;
            double cp_sum_x = 0;
            foreach (Polygon polygon in polygons) {
                cp_sum_x = cp_sum_x + polygon.Baricentro.X * polygon.Mass;
                cp_sum_y = cp_sum_y + polygon.Baricentro.Y * polygon.Mass;
            } 
            double mass = calculateTotalMass(polygons);
            return new Point(cp_sum_x / mass, cp_sum_y / mass);
        }

        public static double calculateTotalMass(List<Polygon> polygons)
        {
            double mass = 0;
            foreach (var polygon in polygons) 
                mass = mass + polygon.Mass;
 
            return mass;
        }

        /// <summary>
        /// Parallel-axis sum: each polygon adds its own moment plus mass times its offset from the
        /// combined centroid. For example, mass 2, InerziaZ 1 and an X offset of 1 add 1+2*1*1=3 to
        /// [0][0]. The result is symmetric, with X terms at [0][0], Y terms at [1][1] and the
        /// product term off the diagonal.
        /// </summary>
        public static double[][] calculateInerziaMatrix(List<Polygon> polygons)
        {
            double sw_y = 0;
            double sw_yx = 0;
            double sw_x = 0;
            Point centerOfMass = calculateCenterOfMass(polygons);
            foreach (Polygon polygon in polygons) {
                sw_y = sw_y + polygon.InerziaZ + polygon.Mass * (polygon.Baricentro.X - centerOfMass.X) * (polygon.Baricentro.X - centerOfMass.X) ;
                sw_yx = sw_yx + polygon.InerziaZY + polygon.Mass * (polygon.Baricentro.X - centerOfMass.X) * (polygon.Baricentro.Y - centerOfMass.Y) ;
                sw_x = sw_x + polygon.InerziaY + polygon.Mass * (polygon.Baricentro.Y - centerOfMass.Y) * (polygon.Baricentro.Y - centerOfMass.Y) ;

            }

            double[][] inerziaMatrix = { new double[2], new double[2] };
            inerziaMatrix[0][0] = sw_y;
            inerziaMatrix[0][1] = sw_yx;
            inerziaMatrix[1][0] = sw_yx;
            inerziaMatrix[1][1] = sw_x;

            return inerziaMatrix;
        }

    }

    public class Polygon
    {
        /// <summary>
        /// Replaced by SetRectangle and by the point-list doMesh, so holes must be inserted after
        /// either of them.
        /// </summary>
        public InputGeometry input { get; set; }
        public double anchorPointZ { get; set; }
        public double anchorPointY { get; set; }

        public Mesh Mesh { get; set; }
        private double _mass;
        private double _area;
        public double Area { get; set; }
        public TriangleNet.Tools.Statistic statistic { get; set; }
        public TriangleNet.Tools.QualityMeasure quality { get; set; }
        /// <summary>
        /// The getter recomputes from the mesh each time and never reads _mass, so a value set here
        /// does not show up when reading.
        /// </summary>
        public double Mass
        {
            get
            {
                return GetMass();
            }
            set
            {
                _mass = value;
            }
        }

        private Point _baricentro;

        public Point Baricentro
        {
            get
            {
                return  GetPolygonBaricentro();
            }
            set
            {
                _baricentro = value;
            }
        }

        private double _inerziaZ;

        public double InerziaZ
        {
            get
            {
                return GetInerziaZ();
            }
            set
            {
                _inerziaZ = value;
            }
        }

        private double _inerziaY;

        public double InerziaY
        {
            get
            {
                return GetInerziaY();
            }
            set
            {
                _inerziaZ = value;
            }
        }

        private double _inerziaZY;

        public double InerziaZY
        {
            get
            {
                return GetInerziaZY();
            }
            set
            {
                _inerziaZ = value;
            }
        }


        /// <summary>
        /// Corners run counterclockwise from the lower left around the centre (Gz, Gy); for example
        /// Gz=0, Gy=0, B=4, H=2 give (-2,-1), (2,-1), (2,1), (-2,1), and segment 3-0 closes the
        /// loop.
        /// </summary>
        public  void SetRectangle(double Gz, double Gy,double B,double H)
        {
            input = new InputGeometry();
            input.AddPoint(Gz - B / 2, Gy - H / 2);
            input.AddPoint(Gz + B / 2, Gy - H / 2);
            input.AddPoint(Gz + B / 2, Gy + H / 2);
            input.AddPoint(Gz - B / 2, Gy + H / 2);
            input.AddSegment(0, 1);
            input.AddSegment(1, 2);
            input.AddSegment(2, 3);
            input.AddSegment(3, 0);
            anchorPointZ = Gz;
            anchorPointY = Gy;
        }

        /// <summary>
        /// The last segment joins index size-1 back to 0, so three points give segments 0-1, 1-2
        /// and 2-0. Because meshing follows at once, holes inserted later only take effect after
        /// calling the seven-parameter doMesh again.
        /// </summary>
        public void doMesh(List<Point> points, double MaxArea=100, bool ConformingDelaunay=true, bool SweepLine =false,bool ParamQualityChecked =true, bool ParamConvexChecked=false, double MinAngle=20, double MaxAngle = 180)
        {
            input = new InputGeometry();
            foreach (Point p in points)
            {
                input.AddPoint(p.X, p.Y);
            }
            var size = points.Count;
            for (int i = 0; i < size; i++)
            {
                input.AddSegment(i, (i + 1 == size) ? 0 : i + 1);
            }
            this.doMesh(ConformingDelaunay, SweepLine, ParamQualityChecked, ParamConvexChecked, MinAngle, MaxAngle, MaxArea);
        }

        // metodo para inserir buraco
        public void insertHole(List<Point> Points)
        {
            // Without an outline the call does nothing.
            if (this.input != null)
            {
                // New points are numbered after the existing ones; a rectangle plus a three-point
                // hole gives indices 4, 5, 6 and segments 4-5, 5-6, 6-4.
                int valor = input.Points.Count();

                for (int i = 0; i < Points.Count; i++)
                {
                    input .AddPoint(Points[i].X, Points[i].Y);
                }
                for (int i = valor; i < valor + Points.Count - 1; i++)
                {
                    input.AddSegment(i, i + 1);
                }
                input.AddSegment(valor + Points.Count - 1, valor);
                // If no seed is found, the hole boundary is still added as segments but no hole
                // marker is set, so its inside is meshed too.
                Point seed = holeSeed(Points);
                if (seed != null)
                {
                    input.AddHole(seed.X, seed.Y);
                }
            }
           
        }

        // Point strictly inside the ring, taken on a horizontal line through its mid height.
        private static Point holeSeed(List<Point> ring)
        {
            if (ring.Count < 3) return null;
            // Scans at mid height so the line crosses the ring away from its top and bottom
            // extremes.
            double y = (ring.Min(p => p.Y) + ring.Max(p => p.Y)) / 2;
            List<double> xs = new List<double>();
            for (int i = 0; i < ring.Count; i++)
            {
                Point a = ring[i];
                Point b = ring[(i + 1) % ring.Count];
                // The half-open comparison counts a vertex lying on the line only once and skips
                // horizontal edges, so b.Y-a.Y is never zero in the interpolation.
                if ((a.Y > y) != (b.Y > y))
                    xs.Add(a.X + (y - a.Y) * (b.X - a.X) / (b.Y - a.Y));
            }
            // Sorted crossings pair up as inside intervals by the even-odd rule; the midpoint of
            // the widest pair is used. For the square from 0 to 2, y=1 gives crossings 0 and 2 and
            // seed (1,1).
            xs.Sort();
            Point seed = null;
            double width = 0;
            for (int i = 0; i + 1 < xs.Count; i += 2)
            {
                if (xs[i + 1] - xs[i] > width)
                {
                    width = xs[i + 1] - xs[i];
                    seed = new Point((xs[i] + xs[i + 1]) / 2, y);
                }
            }
            return seed;
        }


        /// <summary>
        /// Triangulates the current input, then refreshes Area and the statistics; an existing
        /// quality object is reused rather than replaced.
        /// </summary>
        public void doMesh(bool ConformingDelaunay, bool SweepLine, bool ParamQualityChecked, bool ParamConvexChecked, double MinAngle, double MaxAngle, double MaxArea)
        {
           
           MeshMaker MyMeshMaker = new MeshMaker();
            Mesh = MyMeshMaker.Triangulate(input, ConformingDelaunay, SweepLine, ParamQualityChecked, ParamConvexChecked, MinAngle, MaxAngle, MaxArea);
            totalArea(Mesh);

            statistic = new Statistic();
            statistic.Update(Mesh, 10);
            if (quality == null) { quality = new QualityMeasure(); }
            quality.Update(Mesh);
            MyMeshMaker = null;
        }

        /// <summary>
        /// Needs a mesh from doMesh first; Area is not recomputed after smoothing.
        /// </summary>
        public void refineMesh()
        {
            Mesh.Smooth();
        }

        /// <summary>
        /// Resets Area before summing so repeated calls do not accumulate.
        /// </summary>
        public void totalArea(Mesh mesh)
        {
            Area = 0;
            for (int i = 0; i < mesh.Triangles.Count; i++)
            {
                Area = Area + mesh.Triangles.ElementAt(i).Area;
            }
        }

        /// <summary>
        /// Density stays 1 for every triangle, so the mass equals the summed triangle areas; it is
        /// 0 without a mesh.
        /// </summary>
        public double GetMass()
        {
            double sum = 0;
            double _density = 1;
            if (Mesh != null)
            {
                foreach (var tri in Mesh.Triangles)
                {
                    if (tri.MaterialKey == 0) _density = 1;
                    sum = sum + (tri.Area * _density);
                }
                return sum;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Area-weighted average of triangle centroids divided by Mass; returns null without a mesh
        /// and NaN for a mesh of zero area.
        /// </summary>
        public Point GetPolygonBaricentro()
        {

            if (Mesh != null)
            {
                double sumX = 0;
                double sumY = 0;
                double _density = 1;
                foreach (var tri in Mesh.Triangles)
                {
                    if (tri.MaterialKey == 0) _density = 1;

                    sumX = sumX + (tri.Baricentro.X * _density * tri.Area);
                    sumY = sumY + (tri.Baricentro.Y * _density * tri.Area);
                }
                return new Point(sumX  / Mass, sumY  / Mass);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each triangle is treated as a point mass at its centroid, weighted by area, with squared
        /// X offsets from the polygon centroid.
        /// </summary>
        public double GetInerziaZ()
        {
            if (Mesh != null)
            {
                double sw_x = 0;
                double _density = 1;
                Point centerOfMass = Baricentro;

                foreach (Triangle tri in Mesh.Triangles)
                {
                    if (tri.MaterialKey == 0) _density = 1;
                    sw_x = sw_x + (tri.Baricentro.X - centerOfMass.X) * (tri.Baricentro.X - centerOfMass.X) * _density * tri.Area;
                }
                return sw_x;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Same scheme as GetInerziaZ, using squared Y offsets.
        /// </summary>
        public double GetInerziaY()
        {
            if (Mesh != null)
            {
                double sw_y = 0;
                double _density = 1;
                Point centerOfMass = Baricentro;

                foreach (Triangle tri in Mesh.Triangles)
                {
                    if (tri.MaterialKey == 0) _density = 1;

                    sw_y = sw_y + (tri.Baricentro.Y - centerOfMass.Y) * (tri.Baricentro.Y - centerOfMass.Y) * _density * tri.Area;
                }

                return sw_y;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Signed sum of X times Y offsets; terms cancel when the mesh is symmetric about a
        /// centroid axis.
        /// </summary>
        public double GetInerziaZY()
        {
            if (Mesh != null)
            {
                double sw_yx = 0;
                double _density = 1;
                Point centerOfMass = Baricentro;
 
                foreach (Triangle tri in Mesh.Triangles)
                {
                    if (tri.MaterialKey == 0) _density = 1;

                    sw_yx = sw_yx + (tri.Baricentro.Y - centerOfMass.Y) * (tri.Baricentro.X - centerOfMass.X) * _density * tri.Area;
                }
                return sw_yx;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Each getter recomputes Baricentro, so the mesh is walked several times; the layout
        /// matches calculateInerziaMatrix.
        /// </summary>
        public double[][] GetInerziaMatrix()
        {
            double[][] Inerzia = { new double[2], new double[2] };
            Inerzia[0][0] = InerziaZ;
            Inerzia[0][1] = InerziaZY;
            Inerzia[1][0] = InerziaZY;
            Inerzia[1][1] = InerziaY;
            return Inerzia;
        }
    }



}
