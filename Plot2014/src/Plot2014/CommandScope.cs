using System.Collections.Generic;
using System.Diagnostics;

namespace Plot2014
{
    /// <summary>
    /// A list of segments, shown flat in the debugger through OutlineOptions.
    /// </summary>
    [DebuggerTypeProxy(typeof(OutlineOptions))]
    internal class CommandScope : List<ActivatorType>
    {

        public bool generatorDisposed;
        public CommandScope() : base() { }
        public CommandScope(int capacity) : base(capacity) { }

        public override string ToString()
        {
            return BuilderList.ProcessPane(SolutionResolver.ProcessPane(4659), VectorEventArgs.JoinAction(this));
        }

        public sealed class OutlineOptions
        {
            private readonly ICollection<ActivatorType> segments;
            public OutlineOptions(CommandScope scope) { segments = scope; }
            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public ActivatorType[] ProcessPane
            {
                // Each debugger read copies the segments into a new array, so the view never
                // changes the list.
                get
                {
                    var array = new ActivatorType[segments.Count];
                    segments.CopyTo(array, 0);
                    return array;
                }
            }
        }
    }
}
