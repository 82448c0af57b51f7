using System.Collections.Generic;
using PolyBoolCS;

namespace Plot2014
{
    /// <summary>
    /// Step log of the segment selection and chaining: each call appends one step (its name and
    /// data), and SegmentId hands out consecutive segment ids.
    /// </summary>
    internal class BuildLog
    {
        internal readonly List<KeyValuePair<string, object>> steps = new List<KeyValuePair<string, object>>();
        private int nextSegmentId;

        private void Push(string type, object data) => steps.Add(new KeyValuePair<string, object>(type, data));

        public int SegmentId() => nextSegmentId++;
        public void Selected(SegmentList segments) => Push(nameof(Selected), segments);
        public void ChainStart(Segment segment) => Push(nameof(ChainStart), segment);
        public void ChainConnect(int index1, int index2) => Push(nameof(ChainConnect), new[] { index1, index2 });
        public void ChainNew(Point pt1, Point pt2) => Push(nameof(ChainNew), new[] { pt1, pt2 });
        public void ChainMatch(int index) => Push(nameof(ChainMatch), index);
        public void ChainJoin(int index1, int index2) => Push(nameof(ChainJoin), new[] { index1, index2 });
        public void ChainRemoveHead(int index, Point pt) => Push(nameof(ChainRemoveHead), new object[] { index, pt });
        public void ChainRemoveTail(int index, Point pt) => Push(nameof(ChainRemoveTail), new object[] { index, pt });
        public void ChainClose(int index) => Push(nameof(ChainClose), index);
        public void ChainAddHead(int index, Point pt) => Push(nameof(ChainAddHead), new object[] { index, pt });
        public void ChainAddTail(int index, Point pt) => Push(nameof(ChainAddTail), new object[] { index, pt });
        public void ChainReverse(int index) => Push(nameof(ChainReverse), index);
    }

    /// <summary>Value type reset by EditorAttribute.ProcessPane; no member is used.</summary>
    internal struct DatabaseEventArgs { }

    /// <summary>Element type of the arrays made by ProcessInfo.ProcessPane; no member is used.</summary>
    internal struct ActivityScope { }
}
