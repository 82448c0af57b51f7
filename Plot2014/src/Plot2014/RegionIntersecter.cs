using System.Collections.Generic;
using Clipper2Lib;

namespace Plot2014
{
    /// <summary>
    /// Collects regions and gives the segments that bound their even-odd fill, with every
    /// crossing resolved (the clipping itself is done by the Clipper2 library).
    /// </summary>
    internal class RegionIntersecter
    {
        private readonly bool selfIntersection;
        private readonly BuildLog buildLog;
        private readonly PathsD regions = new PathsD();

        public RegionIntersecter(bool selfIntersection, BuildLog buildLog)
        {
            this.selfIntersection = selfIntersection;
            this.buildLog = buildLog;
        }

        /// <summary>Adds one closed region.</summary>
        public void AddRegion(PointList region)
        {
            PathD path = new PathD(region.Count);
            foreach (PolyBoolCS.Point p in region) path.Add(new PointD(p.x, p.y));
            regions.Add(path);
        }

        /// <summary>Segments of the boundary, each from one vertex of a result ring to the next.</summary>
        public SegmentList Calculate(bool inverted)
        {
            PathsD res = Clipper.Union(regions, new PathsD(), FillRule.EvenOdd, 8);
            SegmentList segments = new SegmentList();
            foreach (PathD path in res)
                for (int i = 0; i < path.Count; i++)
                {
                    PointD a = path[i], b = path[(i + 1) % path.Count];
                    Segment seg = new Segment { start = new PolyBoolCS.Point(a.x, a.y), end = new PolyBoolCS.Point(b.x, b.y) };
                    seg.myFill.above = !inverted;
                    if (buildLog != null) seg.id = buildLog.SegmentId();
                    segments.Add(seg);
                }
            if (buildLog != null) buildLog.Selected(segments);
            return segments;
        }
    }

    /// <summary>Typed null: "no fixed points".</summary>
    internal static class PluginTable { internal static readonly List<TeltaZo.Point2d> generatorDisposed = null; }
}
