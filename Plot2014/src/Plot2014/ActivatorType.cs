using PolyBoolCS;

namespace Plot2014
{
    internal class ActivatorType
    {
        public Point gz;
        public Point childId;
        /// <summary>
        /// Stays -1 unless a step log assigns a value in StoreLayout.Select.
        /// </summary>
        public int generatorDisposed = -1;
        public DockingPaneCollection ha = new DockingPaneCollection();
        public DockingPaneCollection hb;

        public override string ToString()
        {
            return QueueResolver.ProcessPane(SolutionResolver.ProcessPane(4473), gz, childId, ha);
        }
    }
}
