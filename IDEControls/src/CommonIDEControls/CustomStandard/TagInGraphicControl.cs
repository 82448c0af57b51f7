/*
 * Pairs an untyped graphic object with an associated object and an EventOn flag; each member is a
 * plain get/set with no checks.
 */
namespace CommonIDEControls.CustomStandard
{
    public class TagInGraphicControl
    {
        private object _graphicObj;
        private object _obj;
        private bool _eventOn;

        public object GraphicObj
        {
            get { return _graphicObj; }
            set { _graphicObj = value; }
        }

        public object Obj
        {
            get { return _obj; }
            set { _obj = value; }
        }

        public bool EventOn
        {
            get { return _eventOn; }
            set { _eventOn = value; }
        }
    }
}
