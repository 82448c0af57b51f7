using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DBManagement
{
    /// <summary>
    /// Describes a type by those of its properties whose types this runtime can load. The
    /// templates carry WPF colour properties (TemplateBase.Brush and SolidColorBrush, and the same
    /// on TemplateBaseHelper); where PresentationCore is missing (Mono) TypeDescriptor fails on the
    /// whole type, and the model file could neither write nor read any template. Through this
    /// provider those properties are left out and every other one is described as the default
    /// provider does (public instance properties without index parameters that have a public
    /// getter, the derived type's first). It is registered only for a type that has a property
    /// whose type cannot be loaded, so where WPF is present nothing changes.
    /// </summary>
    internal class LoadablePropertiesProvider : TypeDescriptionProvider
    {
        /// <summary>
        /// Registers the provider for type and the types derived from it, if one of the properties
        /// of type cannot be described on this runtime.
        /// </summary>
        internal static void Register(Type type)
        {
            if (type.GetProperties(BindingFlags.Public | BindingFlags.Instance).All(IsLoadable))
            {
                return;
            }
            TypeDescriptor.AddProvider(new LoadablePropertiesProvider(TypeDescriptor.GetProvider(type)), type);
        }

        static bool IsLoadable(PropertyInfo property)
        {
            try
            {
                return property.PropertyType != null && property.GetIndexParameters() != null;
            }
            catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is TypeLoadException)
            {
                return false;
            }
        }

        LoadablePropertiesProvider(TypeDescriptionProvider parent) : base(parent)
        {
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            return new Descriptor(base.GetTypeDescriptor(objectType, instance), objectType ?? instance?.GetType());
        }

        class Descriptor : CustomTypeDescriptor
        {
            readonly Type type;

            internal Descriptor(ICustomTypeDescriptor parent, Type type) : base(parent)
            {
                this.type = type;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                var names = new HashSet<string>();
                var list = new List<PropertyDescriptor>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        if (!IsLoadable(p) || p.GetIndexParameters().Length != 0 || !names.Add(p.Name))
                        {
                            continue;
                        }
                        MethodInfo getter = p.GetGetMethod();
                        if (getter == null || getter.IsStatic)
                        {
                            continue;
                        }
                        PropertyDescriptor descriptor = TypeDescriptor.CreateProperty(type, p.Name, p.PropertyType);
                        if (Matches(descriptor, attributes))
                        {
                            list.Add(descriptor);
                        }
                    }
                }
                return new PropertyDescriptorCollection(list.ToArray(), true);
            }

            /// <summary>
            /// The rule TypeDescriptor filters members by: each attribute asked for must match the
            /// member's attribute of its type, and one the member lacks passes only when it is the
            /// attribute's default.
            /// </summary>
            static bool Matches(PropertyDescriptor descriptor, Attribute[] attributes)
            {
                if (attributes == null)
                {
                    return true;
                }
                foreach (Attribute attribute in attributes)
                {
                    Attribute own = descriptor.Attributes[attribute.GetType()];
                    if (own == null ? !attribute.IsDefaultAttribute() : !attribute.Match(own))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
