using System.Collections.Generic;
using System.Diagnostics;
using PolyBoolCS;

namespace Plot2014
{
    /// <summary>
    /// A list of points. The debugger shows them flat through DiskScope rather than as List
    /// internals.
    /// </summary>
    [DebuggerTypeProxy(typeof(DiskScope))]
    internal class OutlineResolver : List<Point>
    {

        public OutlineResolver() : base() { }
        public OutlineResolver(int capacity) : base(capacity) { }
        public override string ToString()
        {
            return BuilderList.ProcessPane(SolutionResolver.ProcessPane(4659), ComponentOptions.JoinAction(this));
        }
        public sealed class DiskScope
        {
            private readonly ICollection<Point> points;
            public DiskScope(OutlineResolver outline) { points = outline; }
            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public Point[] ProcessPane
            {
                // Each read by the debugger copies the points into a new array, so the view is a
                // snapshot.
                get
                {
                    var array = CommandCollection.ProcessPane(points.Count);
                    points.CopyTo(array, 0);
                    return array;
                }
            }
        }
    }
}
