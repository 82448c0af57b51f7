using System;
using System.Collections.Generic;

namespace TeltaZo
{
    /// <summary>Marks a class, property or enum value as serialized under the given name.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class SerializeAttribute : Attribute
    {
        public string name;
        public object standardValue;
        public bool isToSerialize, isDynamic, isNullable, observableCollection, resetDerivedProperty, ignore, isFrozenOnLock, isChildNode;
        public int maxLenght, orderProgressive;

        public SerializeAttribute(string name = null, object standardValue = null, bool isToSerialize = true, int maxLenght = int.MaxValue,
            bool isDynamic = false, int orderProgressive = 0, bool isNullable = false, bool observableCollection = false,
            bool resetDerivedProperty = false, bool ignore = false, bool isFrozenOnLock = false, bool isChildNode = true)
        {
            this.name = name; this.standardValue = standardValue; this.isToSerialize = isToSerialize; this.maxLenght = maxLenght;
            this.isDynamic = isDynamic; this.orderProgressive = orderProgressive; this.isNullable = isNullable;
            this.observableCollection = observableCollection; this.resetDerivedProperty = resetDerivedProperty;
            this.ignore = ignore; this.isFrozenOnLock = isFrozenOnLock; this.isChildNode = isChildNode;
        }

        public string Name { get { return name; } set { name = value; } }
        /// <summary>Name the member had in older files.</summary>
        public string RealName { get; set; }
        public object DefaultValue { get { return standardValue; } set { standardValue = value; } }
        public bool IsMandatory { get; set; }
        public bool IsEncrypted { get; set; }
        public bool Changed { get; set; }
        /// <summary>Value written in place of a null.</summary>
        public int nullReplacement { get; set; }
        public int alemnetIndex { get; set; }
    }

    /// <summary>How the items of a serialized list are wrapped.</summary>
    public enum Containers { None = 0, HTML }

    /// <summary>Marks a list property: each item is written as an element named elementName.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class SerializeListAttribute : Attribute
    {
        public string name, elementName;
        public bool XMLSerializeAsAttribute, isChild, observableCollection;
        public object standardValue;
        public Containers container;

        public SerializeListAttribute(string name = null, bool XMLSerializeAsAttribute = false, object standardValue = null,
            Containers container = Containers.None, string elementName = null, bool isChild = false, bool observableCollection = false)
        {
            this.name = name; this.XMLSerializeAsAttribute = XMLSerializeAsAttribute; this.standardValue = standardValue;
            this.container = container; this.elementName = elementName; this.isChild = isChild; this.observableCollection = observableCollection;
        }

        public string Name { get { return name; } set { name = value; } }
        public string ItemName { get { return elementName; } set { elementName = value; } }
        public string rowName { get; set; }
        public bool IsMandatory { get; set; }
        public bool emptyIsDefault { get; set; }
    }

    /// <summary>Marks a dictionary property: each value is written as an element keyed by elementKey.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class SerializeDictionaryAttribute : Attribute
    {
        public string name, elementKey, keyAsAttribute;
        public bool XMLSerializeAsAttribute, isChild, observableCollection;
        public object standardValue;
        public int maxLenght;

        public SerializeDictionaryAttribute(string name, string elementKey) : this(name, false, null, 0, elementKey) { }

        public SerializeDictionaryAttribute(string name, bool XMLSerializeAsAttribute = false, object standardValue = null, int maxLenght = 0,
            string elementKey = null, string keyAsAttribute = null, bool isChild = false, bool observableCollection = false)
        {
            this.name = name; this.XMLSerializeAsAttribute = XMLSerializeAsAttribute; this.standardValue = standardValue;
            this.maxLenght = maxLenght; this.elementKey = elementKey; this.keyAsAttribute = keyAsAttribute;
            this.isChild = isChild; this.observableCollection = observableCollection;
        }
    }

    /// <summary>Name under which a member or enum value is known.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class NameAttribute : Attribute
    {
        public string Name;
        public NameAttribute(string name) { Name = name; }
    }

    /// <summary>Older type names still accepted when reading.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public class AlternateNamesAttribute : Attribute
    {
        public string[] Names;
        public AlternateNamesAttribute(params string[] names) { Names = names; }
    }

    /// <summary>An object that writes and reads its own content.</summary>
    public interface ISerializable
    {
        void Write(ISerializerWriter writer);
        void Read(ISerializerReader reader);
    }

    /// <summary>An object serialized as a single text value.</summary>
    public interface ISerializableAsValue
    {
        string SerializableValue { get; set; }
    }

    public interface ISerializerWriter
    {
        /// <summary>Writes value as a child element called name.</summary>
        void Write(string name, object value, bool writeType = true);
    }

    public interface ISerializerReader
    {
        IEnumerable<SerializableChildDef> Children { get; }
    }

    /// <summary>One child element met while reading.</summary>
    public abstract class SerializableChildDef
    {
        public abstract string Name { get; }
        public abstract T Read<T>();
        /// <summary>Reads the child's content into an existing object.</summary>
        public abstract void Read(object target);
        /// <summary>Reads the child as an object of the given type (or of the type written in the child when it derives from it).</summary>
        public abstract object Read(Type type);
    }

    public interface ICopyable<T>
    {
        T Copy();
    }

    public interface ICloneable<T>
    {
        T Clone();
    }

    public interface IAssignable<T>
    {
        void Assign(T obj);
    }

    /// <summary>Marks types whose Copy duplicates all their content.</summary>
    public interface IDeepCopy
    {
    }

    /// <summary>Null markers: a value equal to Null means "undefined".</summary>
    public static class Defs
    {
        public struct TNull
        {
            public static implicit operator double(TNull n) { return NullDouble; }
            public static implicit operator int(TNull n) { return NullInt; }
            public static implicit operator System.Drawing.Color(TNull n) { return System.Drawing.Color.Empty; }
        }

        public const double NullDouble = double.MinValue;
        public const int NullInt = int.MinValue;
        public const double Tolerance = 1e-9;
        public const string UnexpectedError = "Unexpected error";
        public static readonly TNull Null = new TNull();

        public static bool IsNull(double v) { return v == NullDouble; }
        public static bool IsNull(int v) { return v == NullInt; }
        public static bool IsNull(System.Drawing.Color c) { return c.A == 0 && c.R == 0 && c.G == 0 && c.B == 0; }
        public static bool IsZero(double v) { return Math.Abs(v) < Tolerance; }
    }
}
