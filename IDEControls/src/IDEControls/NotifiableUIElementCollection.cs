/*
 * Routes the collection's Add to the logical parent's AddChild, whose result becomes the index.
 * The parent must implement INotifiableParent; with a null parent nothing is added and -1 is
 * returned.
 */
using System.Windows;
using System.Windows.Controls;

namespace IDEcontrols
{
    public class NotifiableUIElementCollection : UIElementCollection
    {
        INotifiableParent parent;
        public NotifiableUIElementCollection(UIElement visualParent, FrameworkElement logicalParent)
            : base(visualParent, logicalParent)
        {
            parent = (INotifiableParent)logicalParent;
        }
        public override int Add(UIElement element)
        {
            if (parent != null)
                return parent.AddChild(element);
            return -1;
        }

    }
}
