using System.Collections.Generic;
using PolyBoolCS;

namespace Plot2014
{
    /// <summary>
    /// Step log of the segment selection and chaining: each call appends one step (its name and
    /// data), and ProcessPane hands out consecutive segment ids.
    /// </summary>
    internal class ResourceType
    {
        internal readonly List<KeyValuePair<string, object>> steps = new List<KeyValuePair<string, object>>();
        private int nextSegmentId;

        private void Push(string type, object data) => steps.Add(new KeyValuePair<string, object>(type, data));

        public int ProcessPane() => nextSegmentId++;
        public void DetachIcon(CommandScope segments) => Push(nameof(DetachIcon), segments);
        public void SearchToolbar(ActivatorType segment) => Push(nameof(SearchToolbar), segment);
        public void SearchToolbar(int index1, int index2) => Push(nameof(SearchToolbar), new[] { index1, index2 });
        public void CleanServer(Point pt1, Point pt2) => Push(nameof(CleanServer), new[] { pt1, pt2 });
        public void PublishAction(int index) => Push(nameof(PublishAction), index);
        public void PublishAction(int index1, int index2) => Push(nameof(PublishAction), new[] { index1, index2 });
        public void OrderIcon(int index, Point pt) => Push(nameof(OrderIcon), new object[] { index, pt });
        public void HideDeployment(int index, Point pt) => Push(nameof(HideDeployment), new object[] { index, pt });
        public void SaveServer(int index) => Push(nameof(SaveServer), index);
        public void DeleteBuilder(int index, Point pt) => Push(nameof(DeleteBuilder), new object[] { index, pt });
        public void DetachIcon(int index, Point pt) => Push(nameof(DetachIcon), new object[] { index, pt });
        public void ExtractTreeNode(int index) => Push(nameof(ExtractTreeNode), index);
    }

    /// <summary>Value type reset by EditorAttribute.ProcessPane; no member is used.</summary>
    internal struct DatabaseEventArgs { }

    /// <summary>Element type of the arrays made by ProcessInfo.ProcessPane; no member is used.</summary>
    internal struct ActivityScope { }
}
