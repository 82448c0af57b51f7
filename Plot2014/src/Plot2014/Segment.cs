using PolyBoolCS;

namespace Plot2014
{
    internal class Segment
    {
        public Point start;
        public Point end;
        /// <summary>
        /// Stays -1 unless a step log assigns a value in SegmentSelector.Select.
        /// </summary>
        public int id = -1;
        public SegmentFill myFill = new SegmentFill();
        public SegmentFill otherFill;

        public override string ToString()
        {
            return QueueResolver.ProcessPane(SolutionResolver.ProcessPane(4473), start, end, myFill);
        }
    }
}
