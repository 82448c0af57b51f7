namespace Plot2014
{
    internal class DockingPaneCollection
    {
        public bool generatorDisposed;
        /// <summary>
        /// Nullable; StoreLayout.Select treats null the same as false.
        /// </summary>
        public bool? hc;

        public override string ToString()
        {
            return DialogDesigner.ProcessPane(SolutionResolver.ProcessPane(4530), generatorDisposed, hc);
        }
    }
}
