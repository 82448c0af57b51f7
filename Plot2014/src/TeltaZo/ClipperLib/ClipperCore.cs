using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace TeltaZo.ClipperLib
{
    /// <summary>Point with integer (scaled) coordinates.</summary>
    public struct IntPoint
    {
        public long X;
        public long Y;
        public IntPoint(long x, long y) { X = x; Y = y; }
        public IntPoint(double x, double y) { X = (long)x; Y = (long)y; }
        public IntPoint(IntPoint pt) { X = pt.X; Y = pt.Y; }
    }

    public static class IntPathEx
    {
        /// <summary>Bounding rectangle of the path (left/top hold the minima).</summary>
        public static IntRect GetBounds(this List<IntPoint> path)
        {
            if (path.Count == 0) return new IntRect();
            IntRect r = new IntRect(path[0].X, path[0].Y, path[0].X, path[0].Y);
            foreach (IntPoint p in path)
            {
                if (p.X < r.left) r.left = p.X;
                if (p.X > r.right) r.right = p.X;
                if (p.Y < r.top) r.top = p.Y;
                if (p.Y > r.bottom) r.bottom = p.Y;
            }
            return r;
        }
    }

    public struct IntRect
    {
        public long left, top, right, bottom;
        public IntRect(long l, long t, long r, long b) { left = l; top = t; right = r; bottom = b; }
    }

    /// <summary>
    /// Boolean operations on integer paths (subject and clip), done by the Clipper2 library.
    /// </summary>
    public class Clipper
    {
        private readonly C2.Paths64 subjects = new C2.Paths64();
        private readonly C2.Paths64 clips = new C2.Paths64();

        public Clipper(int InitOptions = 0) { }

        public bool AddPath(List<IntPoint> pg, PolyType polyType, bool closed) => AddPaths(new List<List<IntPoint>> { pg }, polyType, closed);

        public bool AddPaths(List<List<IntPoint>> ppg, PolyType polyType, bool closed)
        {
            bool added = false;
            foreach (List<IntPoint> pg in ppg)
            {
                if (pg.Count < (closed ? 3 : 2)) continue;
                C2.Path64 p = new C2.Path64(pg.Count);
                foreach (IntPoint ip in pg) p.Add(new C2.Point64(ip.X, ip.Y));
                (polyType == PolyType.ptSubject ? subjects : clips).Add(p);
                added = true;
            }
            return added;
        }

        /// <summary>
        /// Fills solution with the result paths and isHole with one flag per path (holes wind
        /// negatively).
        /// </summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType fillType, List<bool> isHole)
        {
            solution.Clear();
            isHole?.Clear();
            C2.Clipper64 c = new C2.Clipper64();
            c.AddSubject(subjects);
            c.AddClip(clips);
            C2.Paths64 res = new C2.Paths64();
            C2.ClipType ct = clipType == ClipType.ctIntersection ? C2.ClipType.Intersection : clipType == ClipType.ctUnion ? C2.ClipType.Union
                : clipType == ClipType.ctDifference ? C2.ClipType.Difference : C2.ClipType.Xor;
            C2.FillRule fr = fillType == PolyFillType.pftEvenOdd ? C2.FillRule.EvenOdd : fillType == PolyFillType.pftNonZero ? C2.FillRule.NonZero
                : fillType == PolyFillType.pftPositive ? C2.FillRule.Positive : C2.FillRule.Negative;
            if (!c.Execute(ct, fr, res)) return false;
            foreach (C2.Path64 p in res)
            {
                List<IntPoint> path = new List<IntPoint>(p.Count);
                foreach (C2.Point64 pt in p) path.Add(new IntPoint(pt.X, pt.Y));
                solution.Add(path);
                isHole?.Add(!C2.Clipper.IsPositive(p));
            }
            return true;
        }
    }
}
