/*
 * Plain data holder that pairs display content and an arbitrary tag with an id and a
 * tooltip-visibility flag.
 */
namespace IDEcontrols.CustomStandard
{
    public class TagInGraphicsWindow
    {
        public string Content { get; set; }
        public object Tag { get; set; }
        public int Id { get; set; }
        public bool IsToolTipVisible { get; set; }
        public double Fo { get; set; }  
    }
}
