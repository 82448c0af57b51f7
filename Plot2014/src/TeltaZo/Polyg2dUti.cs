/*
 * Runs Boolean operations (intersection, union, difference) on closed Polyg2d outlines by turning
 * them into PolyBoolCS polygons, calling PolyBool, and turning the resulting regions back into
 * Polyg2d values. On the way back, the result regions are sorted into a containment tree. Each
 * top-level region becomes an outer boundary with its directly nested regions appended as holes,
 * and regions nested one level deeper start new outer boundaries. The public list operations throw
 * AreaNotClosedException if any input is null or open. The class also builds a gift-wrapping
 * convex hull, an area-weighted centre, a total area and a 500 by 500 bitmap preview.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PolyBoolCS;
using System.Linq;

namespace TeltaZo
{
    public static class Polyg2dUti
    {
        /// <summary>
        /// Normalize is called on the caller's polygon itself, not on a copy, before its points are
        /// copied into a single region.
        /// </summary>
        private static Polygon ToPolygon(this Polyg2d polyg)
        {
            Polygon result = new Polygon();
            result.regions = new List<Region>();
            polyg.Normalize(true, 1e-08);

            Region region = new Region();
            foreach (Point2d p in polyg)
                region.Add(new PolyBoolCS.Point(p.X, p.Y));

            result.regions.Add(region);

            return result;
        }

        /// <summary>
        /// Gives one region per input polygon without merging them, so overlapping inputs stay as
        /// separate regions of the same Polygon.
        /// </summary>
        private static Polygon ToPolygon(this List<Polyg2d> polygs)
        {
            Polygon result = new Polygon();
            result.regions = new List<Region>();

            foreach (Polyg2d p in polygs)
            {
                p.Normalize(true, 1e-08);

                Region region = new Region();
                foreach (Point2d point in p)
                    region.Add(new PolyBoolCS.Point(point.X, point.Y));

                result.regions.Add(region);
            }

            return result;
        }

        private static List<Polyg2d> ToPolyg2dList(this Polygon polygon)
        {
            return BuildPolygs(polygon);
        }

        /// <summary>
        /// A null list gives null, but an empty list or a null polyg2 gives a new empty list,
        /// because nothing can intersect with nothing.
        /// </summary>
        public static List<Polyg2d> And(this List<Polyg2d> polygs1, Polyg2d polyg2)
        {
            if (polygs1 == null)
                return null;
            if (polygs1.Count == 0 || polyg2 == null)
                return new List<Polyg2d>();

            List<Polyg2d> polyg2s = new List<Polyg2d>();
            polyg2s.Add(polyg2);

            return polygs1.And(polyg2s);
        }

        /// <summary>
        /// Every polygon in both lists must be non-null and closed, or AreaNotClosedException is
        /// thrown before PolyBool runs.
        /// </summary>
        public static List<Polyg2d> And(this List<Polyg2d> polygs1, List<Polyg2d> polygs2)
        {
            foreach (Polyg2d p in polygs1)
                if (p == null || p.IsOpen)
                    throw new AreaNotClosedException();

            foreach (Polyg2d p in polygs2)
                if (p == null || p.IsOpen)
                    throw new AreaNotClosedException();

            PolyBool polyBool = new PolyBool();

            return ToPolyg2dList(polyBool.Intersect(ToPolygon(polygs1), ToPolygon(polygs2)));
        }

        public static List<Polyg2d> Or(this List<Polyg2d> polygs1, List<Polyg2d> polygs2)
        {
            foreach (Polyg2d p in polygs1)
                if (p == null || p.IsOpen)
                    throw new AreaNotClosedException();

            foreach (Polyg2d p in polygs2)
                if (p == null || p.IsOpen)
                    throw new AreaNotClosedException();

            PolyBool polyBool = new PolyBool();

            return ToPolyg2dList(polyBool.Union(ToPolygon(polygs1), ToPolygon(polygs2)));
        }

        /// <summary>
        /// A null polyg2 returns polygs1 itself rather than a copy, so callers may share the list.
        /// </summary>
        public static List<Polyg2d> Or(this List<Polyg2d> polygs1, Polyg2d polyg2)
        {
            if (polyg2 == null)
                return polygs1;

            List<Polyg2d> polyg2s = new List<Polyg2d>();
            polyg2s.Add(polyg2);

            return polygs1.Or(polyg2s);
        }

        /// <summary>
        /// Only regions with at least three points enter the tree, which also gives IsRegionInside
        /// and CloseRegion the points they index. The root node has a null region, and its children
        /// are the outermost regions.
        /// </summary>
        private static List<Polyg2d> BuildPolygs(Polygon polygon)
        {
            RegionCollector collector;
            collector.regions = new List<Region>();

            RegionNode root = CreateNode(null);
            for (int i = 0; i < polygon.regions.Count; i++)
            {
                Region region = polygon.regions[i];
                if (region.Count >= 3)
                    InsertRegion(root, region);
            }

            // Each top-level child adds its outer boundary, with holes appended, to the collector,
            // and deeper islands are added recursively as further entries.
            for (int i = 0; i < root.children.Count; i++)
                AddOuter(root.children[i], ref collector);

            List<Polyg2d> result = new List<Polyg2d>();
            foreach (Region region in collector.regions)
                result.Add(ToPolyg2d(region));

            return result;
        }

        /// <summary>
        /// Starts from polygs1 as one multi-region Polygon and subtracts each polygs2 entry in
        /// turn, so every step works on the result of the one before.
        /// </summary>
        public static List<Polyg2d> Difference(this List<Polyg2d> polygs1, List<Polyg2d> polygs2)
        {
            foreach (Polyg2d p in polygs1)
                if (p == null || p.IsOpen)
                    throw new AreaNotClosedException();

            foreach (Polyg2d p in polygs2)
                if (p == null || p.IsOpen)
                    throw new AreaNotClosedException();

            PolyBool polyBool = new PolyBool();
            Polygon region = polygs1.ToPolygon();
            foreach (Polyg2d polyg in polygs2)
            {
                try { region = polyBool.Difference(region, polyg.ToPolygon()); }
                catch (Exception)
                {
                    // If PolyBool throws on this subtrahend, the step is retried once with
                    // polyg.Offset(0.01, true); an exception from the retry propagates to the
                    // caller.
                    region = polyBool.Difference(region, polyg.Offset(0.01, true).ToPolygon());
                }
            }

            return ToPolyg2dList(region);
        }

        /// <summary>
        /// If polygs2 is null or empty, polyg1 is returned in a new list without the closed-outline
        /// check or normalization.
        /// </summary>
        public static List<Polyg2d> Difference(this Polyg2d polyg1, List<Polyg2d> polygs2)
        {
            if (polyg1 == null || polyg1.Count == 0)
                return new List<Polyg2d>();
            if (polygs2 == null || polygs2.Count == 0)
            {
                List<Polyg2d> polyg1s = new List<Polyg2d>();
                polyg1s.Add(polyg1);
                return polyg1s;
            }
            List<Polyg2d> polyg1s_3 = new List<Polyg2d>();
            polyg1s_3.Add(polyg1);
            
            return polyg1s_3.Difference(polygs2);
        }

        /// <summary>
        /// A null polyg2 returns polygs1 itself unchanged.
        /// </summary>
        public static List<Polyg2d> Difference(this List<Polyg2d> polygs1, Polyg2d polyg2)
        {
            if (polyg2 == null)
                return polygs1;
            List<Polyg2d> polyg2s = new List<Polyg2d>();
            polyg2s.Add(polyg2);
            
            return polygs1.Difference(polyg2s);
        }

        /// <summary>
        /// Gift wrapping starts at the point with the smallest Y; the strict comparison keeps the
        /// first such point on ties. Each step picks the point needing the smallest turn from the
        /// current heading. For example, with (0,0),(2,0),(1,1),(2,2),(0,2) and the usual
        /// counterclockwise angle, it visits (2,0) at 0°, (2,2) at 90° and (0,2) at 90°, then stops
        /// on (0,0).
        /// </summary>
        public static Polyg2d ConvexHull(List<Point2d> vPoints)
        {
            if (vPoints == null)
                return null;
            if (vPoints.Count == 0)
                return new Polyg2d();

            Point2d lowest = Defs.Null;
            int lowestIndex = -1;
            for (int i = 0; i < vPoints.Count; i++)
            {
                Point2d point = vPoints[i];
                if (lowestIndex < 0 || point.Y < lowest.Y)
                {
                    lowestIndex = i;
                    lowest = point;
                }
            }

            Polyg2d hull = new Polyg2d();
            hull.Add(lowest);

            // The heading is the absolute direction of the last hull edge and starts as the
            // default Angle.
            Angle direction = new Angle();

            Point2d current = lowest;
            while (vPoints.Count > 0)
            {
                int next = -1;
                double minAngle = Defs.Null;
                Angle nextDirection = new Angle();
                for (int i = 0; i < vPoints.Count; i++)
                {
                    Point2d point = vPoints[i];
                    // Points that coincide with the current point are skipped, since they have no
                    // direction.
                    if (point.Dist(current) < 1e-8) continue;
                    // Normalizing to 0 to 360 turns the angle relative to the heading into a turn
                    // that is never negative, so the smallest value is the tightest turn.
                    Angle angle = (new Vector2d(current, point).Angle - direction).Normalized(Angle.NormalizationType.V0_360);
                    if (next < 0 || angle.rad < minAngle)
                    {
                        next = i;
                        minAngle = angle.rad;
                        // Adding the heading back stores the absolute direction of the chosen edge
                        // for the next step.
                        nextDirection = angle + direction;
                    }
                }
                // Reaching the index of the starting point again closes the hull; vPoints is never
                // shrunk, so this break is the only exit from the loop.
                if (next == lowestIndex)
                    break;

                hull.Add(vPoints[next]);
                current = vPoints[next];

                direction = nextDirection;
            }

            hull.SetClosed(true);

            return hull;
        }

        /// <summary>
        /// Sums each Centroid weighted by its Area and divides by the total. An empty list, or a
        /// zero total, returns the accumulated point undivided.
        /// </summary>
        public static Point2d MassCenter(this List<Polyg2d> polygs)
        {
            double totalArea = 0.0;
            Point2d mc = new Point2d();
            foreach (Polyg2d polyg in polygs)
            {
                double area = polyg.Area;
                totalArea = totalArea + area;
                mc = mc + polyg.Centroid * area;
            }
            if (!totalArea.IsZero())
                mc = mc / totalArea;

            return mc;
        }

        /// <summary>
        /// Sums polyg.Area over the list; an empty list gives 0.
        /// </summary>
        public static double Area(this List<Polyg2d> polygs)
        {
            double result = 0.0;

            foreach (Polyg2d polyg in polygs)
                result = result + polyg.Area;
            
            return result;
        }

        /// <summary>
        /// The box starts from Defs.Null and grows by the box of each non-null polygon, then is
        /// fitted into the 500 by 500 image with a margin of 20.
        /// </summary>
        public static void SaveAsImage(this List<Polyg2d> polygs, string filename)
        {
            if (polygs == null || polygs.Count == 0)
                return;

            DRect bbox = Defs.Null;
            foreach (Polyg2d polyg in polygs)
                if (polyg != null)
                    bbox = bbox.Union(polyg.BoundingBox);
            using (System.Drawing.Bitmap renderBitmap = new System.Drawing.Bitmap(500, 500))
            {

                using (PlotBitmap drv = new PlotBitmap(renderBitmap, new PlotOptions()))
                {
                    Viewport2d vp2d = bbox.Fit(new DRect(0, 0, 500, 500), 20, true).ToViewport();
                    drv.Viewport = vp2d;
                    drv.Graphics.Clear(System.Drawing.Color.White);

                    foreach (Polyg2d polyg in polygs)
                    {
                        if (polyg == null)
                            continue;

                        // A clone is drawn unfilled so the caller's polygon keeps its fill
                        // setting.
                        Polyg2d polygMask = polyg.Clone();
                        polygMask.SetFilled(false);
                        drv.Draw(polygMask);
                    }
                }
                // Save runs after the PlotBitmap has been disposed, but while the bitmap itself is
                // still alive.
                renderBitmap.Save(filename);
            }
        }

        /// <summary>
        /// Containment is judged by a single probe: the midpoint of the region's first edge, tested
        /// with IsInside against container.
        /// </summary>
        internal static bool IsRegionInside(Region region, Region container)
        {
            double midX = (region[0].x + region[1].x) / 2.0;
            double midY = (region[0].y + region[1].y) / 2.0;
            return new PolyBoolCS.Point(midX, midY).IsInside(container);
        }

        private static RegionNode CreateNode(Region region)
        {
            RegionNode result = new RegionNode();
            result.region = region;
            result.children = new List<RegionNode>();
            return result;
        }

        /// <summary>
        /// Descends into the first child that contains the new region. If none contains it, the
        /// region becomes a child of parent and adopts any siblings it contains.
        /// </summary>
        private static void InsertRegion(RegionNode parent, Region region)
        {
            for (int i = 0; i < parent.children.Count; i++)
            {
                RegionNode child = parent.children[i];
                if (IsRegionInside(region, child.region))
                {
                    InsertRegion(child, region);
                    return;
                }
            }
            RegionNode node = CreateNode(region);
            for (int i = 0; i < parent.children.Count; i++)
            {
                RegionNode child = parent.children[i];
                if (IsRegionInside(child.region, region))
                {
                    node.children.Add(child);
                    parent.children.RemoveAt(i);
                    // RemoveAt shifts the later children down one place, so i steps back so that
                    // the next child is not skipped.
                    i--;
                }
            }
            parent.children.Add(node);
        }

        /// <summary>
        /// Returns a new region and leaves the input unchanged. The shoelace sum is twice the
        /// signed area: for (0,0),(1,0),(1,1),(0,1) it is 2. Outer boundaries are kept with a sum
        /// of at least 0 and holes are turned to a negative sum, and then the first point is
        /// repeated at the end.
        /// </summary>
        internal static Region CloseRegion(Region region, bool negative)
        {
            double shoelaceSum = 0.0;
            double x = region[region.Count - 1].x;
            double y = region[region.Count - 1].y;
            Region result = new Region();
            for (int i = 0; i < region.Count; i++)
            {
                double x2 = region[i].x;
                double y2 = region[i].y;
                result.Add(new PolyBoolCS.Point(x2, y2));
                shoelaceSum += y2 * x - x2 * y;
                x = x2;
                y = y2;
            }
            // The region is reversed only when its current sign differs from the requested one.
            if (shoelaceSum < 0.0 != negative)
                result.Reverse();
            result.Add(new PolyBoolCS.Point(result[0].x, result[0].y));
            return result;
        }

        /// <summary>
        /// The outer boundary is followed, in the same point list, by each direct child closed as a
        /// hole.
        /// </summary>
        private static void AddOuter(RegionNode node, ref RegionCollector collector)
        {
            Region region = CloseRegion(node.region, false);
            for (int i = 0; i < node.children.Count; i++)
                region.AddRange(BuildHole(node.children[i], ref collector));
            collector.regions.Add(region);
        }

        /// <summary>
        /// Grandchildren are islands inside the hole and are added to the collector as separate
        /// outer boundaries before the hole's own points are returned.
        /// </summary>
        private static Region BuildHole(RegionNode node, ref RegionCollector collector)
        {
            for (int i = 0; i < node.children.Count; i++)
                AddOuter(node.children[i], ref collector);
            return CloseRegion(node.region, true);
        }

        /// <summary>
        /// When holes were appended, the final point closes the last hole, so the distance check
        /// compares it with the outer boundary's first point.
        /// </summary>
        internal static Polyg2d ToPolyg2d(Region region)
        {
            Polyg2d polyg2d = new Polyg2d();
            foreach (PolyBoolCS.Point p in region)
                polyg2d.Add(p.x, p.y);
            // A closed region repeats its first point at the end; dropping that repeat lets
            // SetClosed close the outline without a doubled vertex. The last point is removed only
            // when it lies within 1e-08 of the first.
            if (polyg2d.Count > 0 &&
                polyg2d[0].Distance(polyg2d[polyg2d.Count - 1]) <= 1e-08)
                polyg2d.RemoveAt(polyg2d.Count - 1);

            polyg2d.SetClosed(true);

            return polyg2d;
        }

        /// <summary>
        /// A node of the containment tree; the root has a null region.
        /// </summary>
        private class RegionNode
        {
            internal Region region;

            internal List<RegionNode> children;
        }

        /// <summary>
        /// Holds the shared output list that AddOuter and BuildHole append to as they walk the
        /// tree.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct RegionCollector
        {
            public List<Region> regions;
        }
    }
}
