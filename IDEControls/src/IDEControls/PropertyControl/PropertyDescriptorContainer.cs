/*
 * Pairs a property descriptor with a flag saying whether its previous value was null.
 */
using System.ComponentModel;

namespace IDEcontrols.PropertyControl
{
    class PropertyDescriptorContainer
    {
        public PropertyDescriptor PropertyDecriptor;
        public bool previousValueIsNull;

    }
}
