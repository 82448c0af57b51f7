using System.Collections.Generic;
using PolyBoolCS;
using TeltaZo;

namespace Plot2014
{
    /// <summary>
    /// Picks segments by their fill flags. The five public methods differ only in the table they
    /// pass to Select, and each table needs at least 16 entries.
    /// </summary>
    internal class SegmentSelector
    {
        private static readonly int[] processPaneTable;
        private static readonly int[] joinActionTable;
        private static readonly int[] disableRegistryTable;
        private static readonly int[] freeClientTable;
        private static readonly int[] orderIconTable;

        public static SegmentList ProcessPane(SegmentList segments, BuildLog buildLog) => Select(segments, processPaneTable, buildLog);
        public static SegmentList JoinAction(SegmentList segments, BuildLog buildLog) => Select(segments, joinActionTable, buildLog);
        public static SegmentList DisableRegistry(SegmentList segments, BuildLog buildLog) => Select(segments, disableRegistryTable, buildLog);
        public static SegmentList FreeClient(SegmentList segments, BuildLog buildLog) => Select(segments, freeClientTable, buildLog);
        public static SegmentList OrderIcon(SegmentList segments, BuildLog buildLog) => Select(segments, orderIconTable, buildLog);

        private static SegmentList Select(SegmentList segments, int[] selection, BuildLog buildLog)
        {

            SegmentList active = new SegmentList();
            foreach (Segment segment in segments)
            {
                // Four flags form an index from 0 to 15: myFill's flags are 8 and 4, and otherFill's are 2
                // and 1. A null otherFill or a null below counts as false. For example, myFill.above
                // plus otherFill.below gives 8 | 1 = 9.
                int bitMask = (segment.myFill.above ? 8 : 0) | (segment.myFill.below.GetValueOrDefault() ? 4 : 0) | (segment.otherFill != null && segment.otherFill.above ? 2 : 0) | (segment.otherFill != null && segment.otherFill.below.GetValueOrDefault() ? 1 : 0);
                int value = selection[bitMask];
                // A value of 0 drops the segment. A value of 1 or 2 sets one of the new flags.
                // Output segments always get a fresh myFill and a null otherFill.
                if (value != 0)
                {
                    active.Add(new Segment
                    {
                        id = buildLog != null ? buildLog.SegmentId() : -1,
                        start = segment.start,
                        end = segment.end,
                        myFill = new SegmentFill()
                        {
                            above = value == 1, below = value == 2
                        },
                        otherFill = null
                    });
                }
            }
            if (buildLog != null) buildLog.Selected(active);
            return active;
        }
    }
}
