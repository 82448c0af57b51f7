/*
 * Pairs display text with an arbitrary attached object; ToString returns the text, so Windows
 * Forms list controls show Content while Tag carries the payload.
 */
using System.Windows.Forms;

namespace ReportBase
{
    public partial class ReportListItems
    {
        public class CBoxItem
        {
            public string Content;
            public object Tag;

            public CBoxItem(string _content, object _tag)
            {
                Content = _content;
                Tag = _tag;
            }

            public override string ToString()
            {
                return Content;
            }
        }
    }
}
