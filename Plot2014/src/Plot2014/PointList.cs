/*
 * List of PolyBoolCS points with a capacity constructor, a ToString built from a SolutionResolver
 * string and PointListCount.JoinAction, and a nested proxy that copies the points into an array
 * for display.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PolyBoolCS;

namespace Plot2014
{
    /// <summary>
    /// A list of points. The debugger shows them flat through DebugView rather than as List
    /// internals.
    /// </summary>
    [DebuggerTypeProxy(typeof(DebugView))]
    internal class PointList : List<Point>
    {

        public PointList() : base() { }
        /// <summary>
        /// A negative capacity makes List&lt;T&gt; throw ArgumentOutOfRangeException.
        /// </summary>
        public PointList(int capacity) : base(capacity) { }
        public override string ToString()
        {
            return BuilderList.ProcessPane(SolutionResolver.ProcessPane(4659), PointListCount.JoinAction(this));
        }
        public sealed class DebugView
        {
            private readonly ICollection<Point> points;
            /// <summary>
            /// Stores the list itself, not a copy, so the view shows current contents.
            /// </summary>
            public DebugView(PointList outline) { points = outline; }
            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public Point[] Items
            {
                get
                {
                    // CommandCollection allocates a Point array of exactly the current count,
                    // which CopyTo fills from index 0.
                    var array = CommandCollection.ProcessPane(points.Count);
                    points.CopyTo(array, 0);
                    return array;
                }
            }
        }
    }
}
