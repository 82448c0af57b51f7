/*
 * Adds a membership test for sequences of Point2d that treats two points as equal when their
 * distance is near zero, rather than comparing references.
 */
using System.Collections.Generic;
using TeltaZo;

namespace Plot2014
{
    internal static class Point2dExtensions
    {
        //ContainsPoint
        //-------------------------------------------------------------------
        public static bool ContainsPoint(this IEnumerable<Point2d> points, Point2d point)
        {
            // A null sequence, null point or Null point gives false.
            if (points == null || point == null || point.isNull)
            {
                return false;
            }

            foreach (Point2d p in points)
            {
                if (p.Dist(point).AlmostZero())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
