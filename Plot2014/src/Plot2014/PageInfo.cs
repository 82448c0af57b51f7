/*
 * Wraps a SegmentList with two flags, summarises it in ToString, and gives the debugger a flat
 * Segment array through the nested DomainQueue proxy.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Plot2014
{
    [DebuggerTypeProxy(typeof(DomainQueue))]
    internal class PageInfo
    {
        public SegmentList generatorDisposed;
        public bool he;
        public bool childId;

        public override string ToString()
        {
            // Uses the same SolutionResolver key, 4659, as PointList.ToString, with the count
            // taken from SegmentListCount.
            return BuilderList.ProcessPane(SolutionResolver.ProcessPane(4659), SegmentListCount.ProcessPane(generatorDisposed));
        }

        public sealed class DomainQueue
        {
            private readonly ICollection<Segment> segments;
            /// <summary>
            /// The SegmentList is held as an ICollection&lt;Segment&gt;, so the getter relies only
            /// on its Count and CopyTo.
            /// </summary>
            public DomainQueue(PageInfo info) { segments = info.generatorDisposed; }
            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public Segment[] ProcessPane
            {
                get
                {
                    // Sized to the current count, then filled from index 0.
                    var array = new Segment[segments.Count];
                    segments.CopyTo(array, 0);
                    return array;
                }
            }
        }
    }
}
