/*
 * Describes one named property to component-model consumers such as a property grid, keeping the
 * value behind BaseObject's name-keyed GetValue and SetValue instead of a real member. The
 * constructor records the owning type and the value type, which the overrides report back. Reads
 * and writes cast the component to BaseObject and pass the descriptor's Name.
 */
using System;
using System.ComponentModel;

namespace Objects
{
    public class CustomPropertyDescriptor : PropertyDescriptor
    {
        private Type _ComponentType;
        private Type _PropertyType;

        public CustomPropertyDescriptor(Type type, string PropertyName, Type PropertyType, params Attribute[] attr)
            : base(PropertyName, attr)
        {
            _ComponentType = type;
            _PropertyType = PropertyType;
        }

        /// <summary>
        /// A component that is not a BaseObject makes the cast throw InvalidCastException, before
        /// any value is stored.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            ((BaseObject)component).SetValue(Name, value);
        }

        public override object GetValue(object component)
        {
            return ((BaseObject)component).GetValue(Name);
        }

        /// <summary>
        /// The value is never resettable or marked for serialization, and ResetValue does nothing,
        /// so designers have no default to restore.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override Type PropertyType
        {
            get { return _PropertyType; }
        }

        public override void AddValueChanged(object component, EventHandler handler)
        {
            base.AddValueChanged(component, handler);
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type ComponentType
        {
            get { return _ComponentType; }
        }
    }
}
