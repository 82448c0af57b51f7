using System.Collections.Generic;
using System.Diagnostics;

namespace Plot2014
{
    /// <summary>
    /// A list of segments, shown flat in the debugger through DebugView.
    /// </summary>
    [DebuggerTypeProxy(typeof(DebugView))]
    internal class SegmentList : List<Segment>
    {

        public bool generatorDisposed;
        public SegmentList() : base() { }
        public SegmentList(int capacity) : base(capacity) { }

        public override string ToString()
        {
            return BuilderList.ProcessPane(SolutionResolver.ProcessPane(4659), SegmentListCount.JoinAction(this));
        }

        public sealed class DebugView
        {
            private readonly ICollection<Segment> segments;
            public DebugView(SegmentList list) { segments = list; }
            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public Segment[] Items
            {
                // Each debugger read copies the segments into a new array, so the view never
                // changes the list.
                get
                {
                    var array = new Segment[segments.Count];
                    segments.CopyTo(array, 0);
                    return array;
                }
            }
        }
    }
}
