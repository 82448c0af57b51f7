using System.Collections.Generic;
using Clipper2Lib;

namespace PolyBoolCS
{
    /// <summary>A closed ring of points.</summary>
    public class Region : List<Point>
    {
    }

    /// <summary>A set of regions read with the even-odd rule (a region inside another is a hole).</summary>
    public class Polygon
    {
        public List<Region> regions = new List<Region>();
        public bool inverted;
    }

    /// <summary>Boolean operations between polygons, carried out by the Clipper2 library.</summary>
    public class PolyBool
    {
        public Polygon Intersect(Polygon a, Polygon b) => Run(ClipType.Intersection, a, b);
        public Polygon Union(Polygon a, Polygon b) => Run(ClipType.Union, a, b);
        public Polygon Difference(Polygon a, Polygon b) => Run(ClipType.Difference, a, b);

        private static Polygon Run(ClipType type, Polygon a, Polygon b)
        {
            ClipperD c = new ClipperD(8);
            c.AddSubject(ToPaths(a));
            c.AddClip(ToPaths(b));
            PathsD res = new PathsD();
            c.Execute(type, FillRule.EvenOdd, res);
            Polygon result = new Polygon();
            foreach (PathD path in res)
            {
                Region r = new Region();
                foreach (PointD p in path) r.Add(new Point(p.x, p.y));
                result.regions.Add(r);
            }
            return result;
        }

        private static PathsD ToPaths(Polygon poly)
        {
            PathsD paths = new PathsD();
            foreach (Region r in poly.regions)
            {
                PathD path = new PathD(r.Count);
                foreach (Point p in r) path.Add(new PointD(p.x, p.y));
                paths.Add(path);
            }
            return paths;
        }
    }

    public static class PointExtensions
    {
        /// <summary>Even-odd ray test of the point against the ring.</summary>
        public static bool IsInside(this Point p, Region region)
        {
            bool inside = false;
            for (int i = 0, j = region.Count - 1; i < region.Count; j = i++)
            {
                Point a = region[i], b = region[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }
    }
}
