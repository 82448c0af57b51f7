using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace TeltaZo
{
    /// <summary>
    /// One element of a serialized tree, shared by the XML and the binary formats: a name, the
    /// type written for it (or null), its text when it is a plain value, and its children.
    /// </summary>
    internal sealed class SerialNode
    {
        public string Name;
        public string Type;
        public string Value;
        public bool IsNull;
        /// <summary>Lengths of a multi-dimensional array, comma separated.</summary>
        public string Dims;
        public readonly List<SerialNode> Children = new List<SerialNode>();

        public SerialNode(string name) { Name = name; }
    }

    /// <summary>
    /// Turns objects into <see cref="SerialNode"/> trees and back. Members marked with
    /// <see cref="SerializeAttribute"/>, <see cref="SerializeListAttribute"/> or
    /// <see cref="SerializeDictionaryAttribute"/> are written as children named after the attribute
    /// (or the member); an <see cref="ISerializable"/> object then adds its own children through
    /// Write, and gets back in Read the children that no member took. An
    /// <see cref="ISerializableAsValue"/> object is written as its text.
    /// </summary>
    internal static class SerialTree
    {
        internal const string ItemName = "Item", KeyName = "Key", ValueName = "Value";

        #region members
        internal sealed class MemberDef
        {
            public string Name;
            public string OldName;
            public string ItemName;
            public Type Type;
            public MemberInfo Member;

            public object Get(object o) => Member is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)Member).GetValue(o, null);

            public bool CanSet => Member is FieldInfo f ? !f.IsInitOnly : ((PropertyInfo)Member).GetSetMethod(true) != null;

            public void Set(object o, object v)
            {
                if (Member is FieldInfo f) f.SetValue(o, v);
                else ((PropertyInfo)Member).SetValue(o, v, null);
            }
        }

        private static readonly ConcurrentDictionary<Type, MemberDef[]> members = new ConcurrentDictionary<Type, MemberDef[]>();

        /// <summary>Serialized members of t, base class first; a member overridden or hidden lower down counts once.</summary>
        internal static MemberDef[] Members(Type t) => members.GetOrAdd(t, BuildMembers);

        private static MemberDef[] BuildMembers(Type t)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var chain = new List<Type>();
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType) chain.Insert(0, b);
            var list = new List<MemberDef>();
            foreach (Type b in chain)
                foreach (MemberInfo m in b.GetFields(flags).Cast<MemberInfo>().Concat(b.GetProperties(flags)))
                {
                    // The marks come first: nothing else is asked of an unmarked member, whose type
                    // may not load (a WPF type under Mono).
                    MemberDef d = Marked(m);
                    if (d == null) continue;
                    if (m is PropertyInfo p && (p.GetIndexParameters().Length > 0 || p.GetGetMethod(true) == null)) continue;
                    list.RemoveAll(x => x.Name == d.Name);
                    list.Add(d);
                }
            if (list.Count == 0 && !typeof(ISerializable).IsAssignableFrom(t))
            {
                // A type with no marked member (a plain struct such as a vector) keeps its public
                // fields and its public read-write properties.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (!f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(new MemberDef { Name = f.Name, Type = f.FieldType, Member = f });
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null
                        && !typeof(Delegate).IsAssignableFrom(p.PropertyType) && list.All(x => x.Name != p.Name))
                        list.Add(new MemberDef { Name = p.Name, Type = p.PropertyType, Member = p });
            }
            return list.ToArray();
        }

        private static MemberDef Marked(MemberInfo m)
        {
            if (m.IsDefined(typeof(CompilerGeneratedAttribute), false)) return null;
            if (Attribute.GetCustomAttribute(m, typeof(SerializeAttribute), true) is SerializeAttribute s)
            {
                // Only isToSerialize leaves a member out: the ignore mark (BaseObject's Key and name)
                // is written too, since the model's Read files every element under its Key.
                if (!s.isToSerialize) return null;
                return new MemberDef { Name = s.name ?? m.Name, OldName = s.RealName, Type = TypeOf(m), Member = m };
            }
            if (Attribute.GetCustomAttribute(m, typeof(SerializeListAttribute), true) is SerializeListAttribute l)
                return new MemberDef { Name = l.name ?? m.Name, ItemName = l.elementName, Type = TypeOf(m), Member = m };
            if (Attribute.GetCustomAttribute(m, typeof(SerializeDictionaryAttribute), true) is SerializeDictionaryAttribute d)
                return new MemberDef { Name = d.name ?? m.Name, ItemName = d.elementKey, Type = TypeOf(m), Member = m };
            return null;
        }

        private static Type TypeOf(MemberInfo m) => m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
        #endregion

        #region type names
        private static readonly ConcurrentDictionary<string, Type> typesByName = new ConcurrentDictionary<string, Type>();
        private static Dictionary<string, Type> aliases;
        private static readonly object aliasLock = new object();

        /// <summary>Name written for a type: its class-level [Serialize] name, else its full name.</summary>
        internal static string TypeName(Type t)
        {
            if (!t.IsGenericType && t.GetCustomAttributes(typeof(SerializeAttribute), false).FirstOrDefault() is SerializeAttribute s && !string.IsNullOrEmpty(s.name))
                return s.name;
            return t.FullName ?? t.Name;
        }

        /// <summary>Type written under name (full name, [Serialize] name or [AlternateNames]), searched in the loaded assemblies; null when none.</summary>
        internal static Type ResolveType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (typesByName.TryGetValue(name, out Type known)) return known;
            Type t = Aliases(false).TryGetValue(name, out Type a) ? a : null;
            if (t == null)
                try { t = Type.GetType(name, FindAssembly, (asm, n, ic) => asm != null ? asm.GetType(n, false, ic) : FindLoaded(n), false); }
                catch (Exception) { t = null; }
            if (t == null && Aliases(true).TryGetValue(name, out a)) t = a;
            if (t != null) typesByName[name] = t;
            return t;
        }

        private static Assembly FindAssembly(AssemblyName an)
        {
            Assembly found = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == an.Name);
            if (found != null) return found;
            try { return Assembly.Load(an); } catch (Exception) { return null; }
        }

        private static Type FindLoaded(string name)
        {
            Type t = Type.GetType(name, false);
            if (t != null) return t;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = asm.GetType(name, false);
                if (t != null) return t;
            }
            return null;
        }

        private static Dictionary<string, Type> Aliases(bool rebuild)
        {
            lock (aliasLock)
            {
                if (aliases != null && !rebuild) return aliases;
                var map = new Dictionary<string, Type>();
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (asm.IsDynamic) continue;
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                    catch (Exception) { continue; }
                    foreach (Type t in types)
                    {
                        object[] attrs;
                        try { attrs = t.GetCustomAttributes(false); } catch (Exception) { continue; }
                        foreach (object o in attrs)
                        {
                            if (o is SerializeAttribute s && !string.IsNullOrEmpty(s.name) && !map.ContainsKey(s.name)) map[s.name] = t;
                            if (o is AlternateNamesAttribute an && an.Names != null)
                                foreach (string n in an.Names)
                                    if (!string.IsNullOrEmpty(n) && !map.ContainsKey(n)) map[n] = t;
                        }
                    }
                }
                return aliases = map;
            }
        }
        #endregion

        #region plain values
        private static bool IsText(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan)
                || t == typeof(Guid) || t == typeof(System.Drawing.Color) || typeof(ISerializableAsValue).IsAssignableFrom(t);
        }

        private static string ToText(object v)
        {
            IFormatProvider inv = CultureInfo.InvariantCulture;
            switch (v)
            {
                case string s: return s;
                case bool b: return b ? "true" : "false";
                case double d: return d.ToString("R", inv);
                case float f: return f.ToString("R", inv);
                case DateTime dt: return dt.ToString("o", inv);
                case TimeSpan ts: return ts.ToString("c", inv);
                case System.Drawing.Color c: return c.IsEmpty ? "" : c.ToArgb().ToString("X8", inv);
                case ISerializableAsValue sv: return sv.SerializableValue;
                case Enum e: return e.ToString();
                case IFormattable fo: return fo.ToString(null, inv);
                default: return v.ToString();
            }
        }

        private static object FromText(string s, Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            IFormatProvider inv = CultureInfo.InvariantCulture;
            if (t == typeof(string)) return s;
            s = s ?? "";
            if (t.IsEnum) return ParseEnum(s, t);
            if (t == typeof(bool)) return s.Trim() == "1" || bool.Parse(s.Trim());
            if (t == typeof(char)) return s.Length > 0 ? s[0] : '\0';
            if (t == typeof(DateTime)) return DateTime.Parse(s, inv, DateTimeStyles.RoundtripKind);
            if (t == typeof(TimeSpan)) return TimeSpan.ParseExact(s, "c", inv);
            if (t == typeof(Guid)) return Guid.Parse(s);
            if (t == typeof(System.Drawing.Color))
                return s.Length == 0 ? System.Drawing.Color.Empty : System.Drawing.Color.FromArgb(int.Parse(s, NumberStyles.HexNumber, inv));
            if (typeof(ISerializableAsValue).IsAssignableFrom(t))
            {
                var sv = (ISerializableAsValue)Create(t);
                sv.SerializableValue = s;
                return sv;
            }
            return Convert.ChangeType(s, t, inv);
        }

        private static object ParseEnum(string s, Type t)
        {
            s = s.Trim();
            try { return Enum.Parse(t, s, true); }
            catch (ArgumentException) { }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                string n = (f.GetCustomAttribute<NameAttribute>()?.Name) ?? f.GetCustomAttribute<SerializeAttribute>()?.name;
                if (n != null && string.Equals(n, s, StringComparison.OrdinalIgnoreCase)) return f.GetValue(null);
            }
            throw new InvalidDataException("'" + s + "' is no value of " + t.FullName);
        }
        #endregion

        #region write
        private sealed class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        /// <summary>State of one writing pass.</summary>
        internal sealed class WriteContext
        {
            public bool WriteNulls;
            /// <summary>Makes the writer handed to an <see cref="ISerializable"/> for the node it fills.</summary>
            public Func<SerialNode, ISerializerWriter> MakeWriter;
            public readonly HashSet<object> Open = new HashSet<object>(new RefComparer());
        }

        /// <summary>Node for value. The type is written when writeType is set or the value is not exactly of the declared type.</summary>
        internal static SerialNode Build(string name, object value, Type declared, bool writeType, WriteContext ctx, string itemName = null)
        {
            var n = new SerialNode(name);
            if (value == null) { n.IsNull = true; return n; }
            Type t = value.GetType();
            Type decl = declared == null ? null : Nullable.GetUnderlyingType(declared) ?? declared;
            if (writeType || (decl != null && t != decl)) n.Type = TypeName(t);
            if (IsText(t)) { n.Value = ToText(value); return n; }
            itemName = string.IsNullOrEmpty(itemName) ? ItemName : itemName;
            if (value is ISerializable) { WriteObject(n, value, t, ctx); return n; }
            if (value is Array arr)
            {
                if (arr.Rank > 1) n.Dims = string.Join(",", Enumerable.Range(0, arr.Rank).Select(i => arr.GetLength(i).ToString(CultureInfo.InvariantCulture)));
                Type et = t.GetElementType();
                foreach (object o in arr) n.Children.Add(Build(itemName, o, et, false, ctx));
                return n;
            }
            if (value is IDictionary dict)
            {
                Type[] kv = GenericArgs(t, typeof(IDictionary<,>)) ?? new[] { typeof(object), typeof(object) };
                foreach (DictionaryEntry e in dict)
                {
                    var item = new SerialNode(itemName);
                    item.Children.Add(Build(KeyName, e.Key, kv[0], false, ctx));
                    item.Children.Add(Build(ValueName, e.Value, kv[1], false, ctx));
                    n.Children.Add(item);
                }
                return n;
            }
            Type[] ea = GenericArgs(t, typeof(ICollection<>));
            if (value is IList || ea != null)
            {
                Type et = ea?[0] ?? typeof(object);
                foreach (object o in (IEnumerable)value) n.Children.Add(Build(itemName, o, et, false, ctx));
                return n;
            }
            WriteObject(n, value, t, ctx);
            return n;
        }

        private static void WriteObject(SerialNode n, object value, Type t, WriteContext ctx)
        {
            bool byRef = !t.IsValueType;
            if (byRef && !ctx.Open.Add(value))
                throw new InvalidOperationException("Serialization: " + t.FullName + " refers back to itself through '" + n.Name + "'");
            try
            {
                foreach (MemberDef m in Members(t))
                {
                    object v;
                    try { v = m.Get(value); }
                    catch (TargetInvocationException ex)
                    {
                        Trace.WriteLine("Serialization: " + t.FullName + "." + m.Member.Name + " not written: " + ex.InnerException?.Message);
                        continue;
                    }
                    if (v == null && !ctx.WriteNulls) continue;
                    n.Children.Add(Build(m.Name, v, m.Type, false, ctx, m.ItemName));
                }
                if (value is ISerializable s) s.Write(ctx.MakeWriter(n));
            }
            finally
            {
                if (byRef) ctx.Open.Remove(value);
            }
        }

        private static Type[] GenericArgs(Type t, Type open)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == open) return t.GetGenericArguments();
            Type i = t.GetInterfaces().FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == open);
            return i?.GetGenericArguments();
        }
        #endregion

        #region read
        internal static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.IsAbstract || t.IsInterface) throw new InvalidDataException("Serialization: no concrete type to create for " + t.FullName);
            ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return c != null ? c.Invoke(null) : FormatterServices.GetUninitializedObject(t);
        }

        /// <summary>
        /// Value read from n as the declared type (or the type written in the node when it fits).
        /// existing, when of that very type, is filled in place instead of a new object.
        /// </summary>
        internal static object Read(SerialNode n, Type declared, object existing, Func<IList<SerialNode>, ISerializerReader> makeReader)
        {
            declared = declared ?? typeof(object);
            if (n.IsNull) return declared.IsValueType && Nullable.GetUnderlyingType(declared) == null ? Activator.CreateInstance(declared) : null;
            Type t = declared;
            if (n.Type != null)
            {
                Type rt = ResolveType(n.Type);
                if (rt != null && t.IsAssignableFrom(rt)) t = rt;
            }
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t == typeof(object) && n.Children.Count == 0) return n.Value;
            if (IsText(t)) return FromText(n.Value, t);
            bool reuse = existing != null && existing.GetType() == t && !t.IsValueType;
            if (typeof(ISerializable).IsAssignableFrom(t)) return ReadObject(n, t, reuse ? existing : Create(t), makeReader);
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                int[] dims = n.Dims == null ? new[] { n.Children.Count } : n.Dims.Split(',').Select(x => int.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                Array arr = Array.CreateInstance(et, dims);
                int[] idx = new int[dims.Length];
                foreach (SerialNode c in n.Children)
                {
                    arr.SetValue(Read(c, et, null, makeReader), idx);
                    for (int k = dims.Length - 1; k >= 0; k--)
                    {
                        if (++idx[k] < dims[k]) break;
                        idx[k] = 0;
                    }
                }
                return arr;
            }
            if (typeof(IDictionary).IsAssignableFrom(t))
            {
                var dict = (IDictionary)(reuse ? existing : Create(t));
                dict.Clear();
                Type[] kv = GenericArgs(t, typeof(IDictionary<,>)) ?? new[] { typeof(object), typeof(object) };
                foreach (SerialNode item in n.Children)
                {
                    SerialNode k = item.Children.FirstOrDefault(c => c.Name == KeyName), v = item.Children.FirstOrDefault(c => c.Name == ValueName);
                    if (k == null) continue;
                    dict[Read(k, kv[0], null, makeReader)] = v == null ? null : Read(v, kv[1], null, makeReader);
                }
                return dict;
            }
            Type[] ea = GenericArgs(t, typeof(ICollection<>));
            if (typeof(IList).IsAssignableFrom(t) || ea != null)
            {
                object coll = reuse ? existing : Create(t);
                Type et = ea?[0] ?? typeof(object);
                if (coll is IList list)
                {
                    list.Clear();
                    foreach (SerialNode c in n.Children) list.Add(Read(c, et, null, makeReader));
                }
                else
                {
                    Type ic = typeof(ICollection<>).MakeGenericType(et);
                    ic.GetMethod("Clear").Invoke(coll, null);
                    MethodInfo add = ic.GetMethod("Add");
                    foreach (SerialNode c in n.Children) add.Invoke(coll, new[] { Read(c, et, null, makeReader) });
                }
                return coll;
            }
            return ReadObject(n, t, reuse ? existing : Create(t), makeReader);
        }

        private static object ReadObject(SerialNode n, Type t, object obj, Func<IList<SerialNode>, ISerializerReader> makeReader)
        {
            var left = new List<SerialNode>(n.Children);
            foreach (MemberDef m in Members(t))
            {
                SerialNode c = left.FirstOrDefault(x => x.Name == m.Name) ?? (m.OldName == null ? null : left.FirstOrDefault(x => x.Name == m.OldName));
                if (c == null) continue;
                left.Remove(c);
                try
                {
                    object current = null;
                    if (!m.Type.IsValueType) current = m.Get(obj);
                    object v = Read(c, m.Type, current, makeReader);
                    if (m.CanSet) m.Set(obj, v);
                }
                catch (TargetInvocationException ex)
                {
                    Trace.WriteLine("Serialization: " + t.FullName + "." + m.Member.Name + " not read: " + ex.InnerException?.Message);
                }
            }
            if (obj is ISerializable s) s.Read(makeReader(left));
            return obj;
        }
        #endregion
    }

    /// <summary>A child met while reading, read on demand as the type the caller asks for.</summary>
    internal sealed class SerialChildDef : SerializableChildDef
    {
        private readonly SerialNode node;
        private readonly Func<IList<SerialNode>, ISerializerReader> makeReader;

        internal SerialChildDef(SerialNode node, Func<IList<SerialNode>, ISerializerReader> makeReader)
        {
            this.node = node;
            this.makeReader = makeReader;
        }

        public override string Name => node.Name;

        public override T Read<T>()
        {
            object v = SerialTree.Read(node, typeof(T), null, makeReader);
            return v == null ? default(T) : (T)v;
        }

        public override object Read(Type type) => SerialTree.Read(node, type, null, makeReader);

        public override void Read(object target)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            SerialTree.Read(node, target.GetType(), target, makeReader);
        }
    }
}
