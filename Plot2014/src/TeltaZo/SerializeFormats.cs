using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace TeltaZo
{
    /// <summary>
    /// Writes objects as XML: the root element is named rootName, every value is an element named
    /// as its member (or as the name handed to <see cref="Write"/>), plain values are the element's
    /// text, and the attributes "type", "null" and "dims" carry the written type, a null and the
    /// lengths of a multi-dimensional array. Names that are not valid XML names are encoded.
    /// </summary>
    public sealed class SerializeXmlWriter : ISerializerWriter
    {
        private readonly SerialNode node;
        private readonly SerialTree.WriteContext ctx;

        private SerializeXmlWriter(SerialNode node, SerialTree.WriteContext ctx)
        {
            this.node = node;
            this.ctx = ctx;
        }

        /// <summary>Adds value as a child element called name.</summary>
        public void Write(string name, object value, bool writeType = true)
        {
            node.Children.Add(SerialTree.Build(name, value, null, writeType, ctx));
        }

        internal static SerialNode Tree(string rootName, object value, bool writeType, bool writeNulls)
        {
            var ctx = new SerialTree.WriteContext { WriteNulls = writeNulls };
            ctx.MakeWriter = n => new SerializeXmlWriter(n, ctx);
            return SerialTree.Build(rootName, value, value?.GetType(), writeType, ctx);
        }

        /// <summary>
        /// Writes value to fileName under a root element called rootName. writeType records the
        /// value's type on the root; writeNulls writes members holding null (read back as null)
        /// instead of leaving them out.
        /// </summary>
        public static void WriteToFile(string fileName, string rootName, object value, bool writeType = false, bool writeNulls = false)
        {
            SerialNode root = Tree(rootName, value, writeType, writeNulls);
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false), NewLineHandling = NewLineHandling.Entitize };
            using (XmlWriter w = XmlWriter.Create(fileName, settings))
            {
                w.WriteStartDocument();
                WriteNode(w, root);
                w.WriteEndDocument();
            }
        }

        /// <summary>Same as <see cref="WriteToFile"/>, returning the XML text.</summary>
        public static string WriteToString(string rootName, object value, bool writeType = false, bool writeNulls = false)
        {
            SerialNode root = Tree(rootName, value, writeType, writeNulls);
            var sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, NewLineHandling = NewLineHandling.Entitize }))
                WriteNode(w, root);
            return sb.ToString();
        }

        private static void WriteNode(XmlWriter w, SerialNode n)
        {
            w.WriteStartElement(XmlConvert.EncodeLocalName(n.Name));
            if (n.Type != null) w.WriteAttributeString("type", n.Type);
            if (n.IsNull) w.WriteAttributeString("null", "true");
            if (n.Dims != null) w.WriteAttributeString("dims", n.Dims);
            if (n.Value != null) w.WriteString(n.Value);
            foreach (SerialNode c in n.Children) WriteNode(w, c);
            w.WriteEndElement();
        }
    }

    /// <summary>Reads what <see cref="SerializeXmlWriter"/> wrote.</summary>
    public sealed class SerializeXmlReader : ISerializerReader
    {
        private readonly IList<SerialNode> children;

        private SerializeXmlReader(IList<SerialNode> children) { this.children = children; }

        internal static ISerializerReader Make(IList<SerialNode> children) => new SerializeXmlReader(children);

        public IEnumerable<SerializableChildDef> Children => children.Select(c => (SerializableChildDef)new SerialChildDef(c, Make));

        /// <summary>Reads fileName, whose root element must be called rootName, as a T.</summary>
        public static T ReadFromFile<T>(string fileName, string rootName)
        {
            using (XmlReader r = XmlReader.Create(fileName, new XmlReaderSettings { IgnoreComments = true, IgnoreProcessingInstructions = true }))
                return Read<T>(r, rootName);
        }

        /// <summary>Reads xml, whose root element must be called rootName, into the existing target.</summary>
        public static void ReadFromString(string xml, string rootName, object target)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            SerialNode root;
            using (XmlReader r = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreComments = true, IgnoreProcessingInstructions = true }))
                root = Root(r, rootName);
            SerialTree.Read(root, target.GetType(), target, Make);
        }

        private static T Read<T>(XmlReader r, string rootName)
        {
            object v = SerialTree.Read(Root(r, rootName), typeof(T), null, Make);
            return v == null ? default(T) : (T)v;
        }

        private static SerialNode Root(XmlReader r, string rootName)
        {
            r.MoveToContent();
            SerialNode root = ReadNode(r);
            if (rootName != null && root.Name != rootName)
                throw new InvalidDataException("The file holds '" + root.Name + "', not '" + rootName + "'");
            return root;
        }

        /// <summary>Reads the element the reader stands on, leaving the reader after its end.</summary>
        private static SerialNode ReadNode(XmlReader r)
        {
            var n = new SerialNode(XmlConvert.DecodeName(r.LocalName))
            {
                Type = r.GetAttribute("type"),
                IsNull = r.GetAttribute("null") == "true",
                Dims = r.GetAttribute("dims"),
            };
            if (r.IsEmptyElement)
            {
                if (!n.IsNull) n.Value = "";
                r.Read();
                return n;
            }
            var text = new StringBuilder();
            r.Read();
            while (r.NodeType != XmlNodeType.EndElement)
            {
                switch (r.NodeType)
                {
                    case XmlNodeType.Element:
                        n.Children.Add(ReadNode(r));
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        text.Append(r.Value);
                        r.Read();
                        break;
                    default:
                        r.Read();
                        break;
                }
            }
            r.Read();
            if (n.Children.Count == 0 && !n.IsNull) n.Value = text.ToString();
            return n;
        }
    }

    /// <summary>
    /// Writes objects in a compact binary form holding the same tree as <see cref="SerializeXmlWriter"/>:
    /// a header ("TZSB", version, root name), then each node as its name, a flag byte, the type,
    /// value and dims present, and its children.
    /// </summary>
    public sealed class SerializeBinaryWriter : ISerializerWriter
    {
        internal const string Magic = "TZSB";
        internal const int Version = 1;
        internal const byte HasType = 1, HasValue = 2, IsNull = 4, HasDims = 8;

        private readonly SerialNode node;
        private readonly SerialTree.WriteContext ctx;

        private SerializeBinaryWriter(SerialNode node, SerialTree.WriteContext ctx)
        {
            this.node = node;
            this.ctx = ctx;
        }

        /// <summary>Adds value as a child called name.</summary>
        public void Write(string name, object value, bool writeType = true)
        {
            node.Children.Add(SerialTree.Build(name, value, null, writeType, ctx));
        }

        /// <summary>
        /// Writes value to fileName under a root called rootName. writeType records the value's
        /// type on the root; writeNulls writes members holding null instead of leaving them out.
        /// </summary>
        public static void WriteToFile(string fileName, string rootName, object value, bool writeType = false, bool writeNulls = false)
        {
            var ctx = new SerialTree.WriteContext { WriteNulls = writeNulls };
            ctx.MakeWriter = n => new SerializeBinaryWriter(n, ctx);
            SerialNode root = SerialTree.Build(rootName, value, value?.GetType(), writeType, ctx);
            using (var w = new BinaryWriter(File.Create(fileName), new UTF8Encoding(false)))
            {
                w.Write(Encoding.ASCII.GetBytes(Magic));
                w.Write(Version);
                WriteNode(w, root);
            }
        }

        private static void WriteNode(BinaryWriter w, SerialNode n)
        {
            w.Write(n.Name ?? "");
            byte flags = (byte)((n.Type != null ? HasType : 0) | (n.Value != null ? HasValue : 0) | (n.IsNull ? IsNull : 0) | (n.Dims != null ? HasDims : 0));
            w.Write(flags);
            if (n.Type != null) w.Write(n.Type);
            if (n.Value != null) w.Write(n.Value);
            if (n.Dims != null) w.Write(n.Dims);
            w.Write(n.Children.Count);
            foreach (SerialNode c in n.Children) WriteNode(w, c);
        }
    }

    /// <summary>Reads what <see cref="SerializeBinaryWriter"/> wrote.</summary>
    public sealed class SerializeBinaryReader : ISerializerReader
    {
        private readonly IList<SerialNode> children;

        private SerializeBinaryReader(IList<SerialNode> children) { this.children = children; }

        internal static ISerializerReader Make(IList<SerialNode> children) => new SerializeBinaryReader(children);

        public IEnumerable<SerializableChildDef> Children => children.Select(c => (SerializableChildDef)new SerialChildDef(c, Make));

        /// <summary>Reads fileName, whose root must be called rootName, as a T.</summary>
        public static T ReadFromFile<T>(string fileName, string rootName)
        {
            SerialNode root;
            using (var r = new BinaryReader(File.OpenRead(fileName), new UTF8Encoding(false)))
            {
                byte[] magic = r.ReadBytes(SerializeBinaryWriter.Magic.Length);
                if (Encoding.ASCII.GetString(magic) != SerializeBinaryWriter.Magic)
                    throw new InvalidDataException("Not a serialized binary file");
                int version = r.ReadInt32();
                if (version > SerializeBinaryWriter.Version)
                    throw new InvalidDataException("Binary file version " + version + " is newer than this program reads");
                root = ReadNode(r);
            }
            if (rootName != null && root.Name != rootName)
                throw new InvalidDataException("The file holds '" + root.Name + "', not '" + rootName + "'");
            object v = SerialTree.Read(root, typeof(T), null, Make);
            return v == null ? default(T) : (T)v;
        }

        private static SerialNode ReadNode(BinaryReader r)
        {
            var n = new SerialNode(r.ReadString());
            byte flags = r.ReadByte();
            if ((flags & SerializeBinaryWriter.HasType) != 0) n.Type = r.ReadString();
            if ((flags & SerializeBinaryWriter.HasValue) != 0) n.Value = r.ReadString();
            n.IsNull = (flags & SerializeBinaryWriter.IsNull) != 0;
            if ((flags & SerializeBinaryWriter.HasDims) != 0) n.Dims = r.ReadString();
            int count = r.ReadInt32();
            if (count < 0) throw new InvalidDataException("Corrupt binary file");
            for (int i = 0; i < count; i++) n.Children.Add(ReadNode(r));
            return n;
        }
    }
}
