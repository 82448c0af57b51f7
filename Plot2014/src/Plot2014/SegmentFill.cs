namespace Plot2014
{
    internal class SegmentFill
    {
        public bool above;
        /// <summary>
        /// Nullable; SegmentSelector.Select treats null the same as false.
        /// </summary>
        public bool? below;

        public override string ToString()
        {
            return DialogDesigner.ProcessPane(SolutionResolver.ProcessPane(4530), above, below);
        }
    }
}
