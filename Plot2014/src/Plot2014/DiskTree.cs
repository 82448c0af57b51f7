/*
 * Holds a list of PointLists with a flag, builds a summary string in ToString, and through the
 * nested proxy lets the debugger show the lists as one flat array instead of List internals.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PolyBoolCS;

namespace Plot2014
{
    [DebuggerTypeProxy(typeof(XmlFileInfo))]
    internal class DiskTree
    {
        public List<PointList> generatorDisposed;
        public bool hd;

        public override string ToString()
        {
            // Formats with a string from SolutionResolver, the list count from PointListsCount and
            // the hd flag.
            return DialogDesigner.ProcessPane(SolutionResolver.ProcessPane(4575), PointListsCount.ProcessPane(generatorDisposed), hd);
        }

        public sealed class XmlFileInfo
        {
            private readonly ICollection<PointList> items;
            /// <summary>
            /// Keeps the tree's list by reference, so the proxy reads whatever the list holds when
            /// the debugger evaluates it.
            /// </summary>
            public XmlFileInfo(DiskTree tree) { items = tree.generatorDisposed; }
            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public PointList[] ProcessPane
            {
                get
                {
                    // The array is sized to Count at the moment of reading and CopyTo fills it
                    // from index 0.
                    var array = PackageDictionary.ProcessPane(items.Count);
                    items.CopyTo(array, 0);
                    return array;
                }
            }
        }
    }
}
