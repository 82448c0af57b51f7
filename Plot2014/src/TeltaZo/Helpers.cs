using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace TeltaZo
{
    /// <summary>Number helpers used all over the geometry classes.</summary>
    public static class DoubleEx
    {
        public const double Eps = 1e-8;
        public static double Abs(this double v) => Math.Abs(v);
        public static bool AlmostZero(this double v) => Math.Abs(v) < Eps;
        public static bool Zero(this double v) => Math.Abs(v) < Eps;
        public static bool IsZero(this double v) => Defs.IsZero(v);
        public static bool IsNull(this double v) => Defs.IsNull(v);
        /// <summary>Text of the value; local selects the current culture instead of the invariant one.</summary>
        public static string ConvertToString(this double v, bool local) => v.ToString("R", local ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
        public static string ToSt(this double v, bool local) => v.ConvertToString(local);
        public static string Sval(this double v, bool local) => v.ConvertToString(local);
        public static double ToDouble(this string s, IFormatProvider provider) => double.Parse(s, provider);
    }

    public static class DefsLight
    {
        public static string DtoS(double v, bool local) => v.ConvertToString(local);
        public static double StoD(string s) => double.Parse(s, CultureInfo.InvariantCulture);
    }

    public static class DefaultUtils
    {
        public static string DoubleToString(double v, bool local) => v.ConvertToString(local);
    }

    public static class Converters
    {
        public static string ToString(double v, int decimals, bool local) =>
            Math.Round(v, decimals).ToString(local ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
    }

    public static class MathHelp
    {
        public static bool AlmostZero(double v) => v.AlmostZero();
    }

    public static class Math2d
    {
        public static bool IsZero(double v) => v.AlmostZero();
    }

    public static class MathUti
    {
        public static bool IsZero(double v) => v.AlmostZero();
        public static bool Epsilon(double a, double b) => Math.Abs(a - b) < DoubleEx.Eps;
        public static bool Epsilon(Point2d a, Point2d b) => Distance(a, b) < DoubleEx.Eps;
        public static double Distance(Point2d a, Point2d b) => Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static void Swap<T>(ref T a, ref T b) { T t = a; a = b; b = t; }
        public static T Min<T>(params T[] v) => v.Min();
        public static T Max<T>(params T[] v) => v.Max();

        /// <summary>Polyline along the arc with steps of at most aStep.</summary>
        public static Polyg2d Arc2Polyg(Arc arc, Angle aStep) =>
            Arc2Polyg(arc, Math.Max(1, (int)Math.Ceiling(Math.Abs(arc.deltaAng.rad) / Math.Abs(aStep.rad) - 1e-9)));

        /// <summary>Polyline along the arc made of the given number of segments.</summary>
        public static Polyg2d Arc2Polyg(Arc arc, int segments)
        {
            Polyg2d p = new Polyg2d();
            for (int i = 0; i <= segments; i++)
            {
                double a = arc.startAng.rad + arc.deltaAng.rad * i / segments;
                p.Add(arc.center.x + arc.radius * Math.Cos(a), arc.center.y + arc.radius * Math.Sin(a));
            }
            return p;
        }
    }

    public static class VectorMaster
    {
        /// <summary>True when no coordinate is null.</summary>
        public static bool IsCoherent(Point3d p) => p != null && !Defs.IsNull(p.x) && !Defs.IsNull(p.y) && !Defs.IsNull(p.z);
    }

    public static class DaltaraUti
    {
        public static bool IsZero(double v) => v.AlmostZero();
        /// <summary>Element i places from the end (0 = last).</summary>
        public static T GetRight<T>(IList<T> list, int i) => list[list.Count - 1 - i];
    }

    public static class SirioUti
    {
        public static T GetRight<T>(IList<T> list, int i) => DaltaraUti.GetRight(list, i);
    }

    public static class Statics
    {
        public static readonly Color DefaultColor = Color.Black;
    }

    public static class ColorUtil
    {
        /// <summary>Color with R, G, B multiplied by k (alpha kept).</summary>
        public static Color Scale(Color c, double k)
        {
            int S(int v) => Math.Max(0, Math.Min(255, (int)Math.Round(v * k)));
            return Color.FromArgb(c.A, S(c.R), S(c.G), S(c.B));
        }
    }

    public static class ColorUti
    {
        public static bool IsNull(Color c) => Defs.IsNull(c);
    }

    /// <summary>Hidden string tables: their text is not here, so each entry is a marker made from its number.</summary>
    public static class StringResources
    {
        public static string Get(int n) => Plot2014.SolutionResolver.ProcessPane(n);
    }

    public static class Messages
    {
        public static string Get(int n) => Plot2014.SolutionResolver.ProcessPane(n);
    }

    public sealed class HiddenStrings
    {
        public string this[int n] => Plot2014.SolutionResolver.ProcessPane(n);
    }

    public static class ReflectUti
    {
        private static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>New list holding a copy of every element.</summary>
        public static List<T> Clone<T>(List<T> list)
        {
            if (list == null) return null;
            return list.Select(x => x == null ? x : x is ICloneable<T> c ? c.Clone() : (T)memberwise.Invoke(x, null)).ToList();
        }

        public static object Create(Type type) => Activator.CreateInstance(type, true);
        public static bool IsNull(object o) => o == null;
        public static IEnumerable<T> Secure<T>(IEnumerable<T> e) => e ?? Enumerable.Empty<T>();
        public static IEnumerable<T> EnumBrowse<T>() => Enum.GetValues(typeof(T)).Cast<T>();
        public static int IndexOf<T>(IEnumerable<T> list, T value) =>
            list.Select((x, i) => new { x, i }).Where(o => EqualityComparer<T>.Default.Equals(o.x, value)).Select(o => o.i).DefaultIfEmpty(-1).First();
        public static V GetOrDefault<K, V>(IDictionary<K, V> d, K key) => d != null && key != null && d.TryGetValue(key, out V v) ? v : default(V);

        /// <summary>Name of an enum value: the [Name] or [Serialize] name when useAttribute and one is given, else the member name.</summary>
        public static string ToName(this Enum value, bool useAttribute)
        {
            FieldInfo f = value.GetType().GetField(value.ToString());
            if (useAttribute && f != null)
            {
                var n = f.GetCustomAttribute<NameAttribute>();
                if (n != null) return n.Name;
                var s = f.GetCustomAttribute<SerializeAttribute>();
                if (s?.name != null) return s.name;
            }
            return value.ToString();
        }

        public static string ToText(object o) => o == null ? "" : o is Enum e ? ToName(e, true) : o.ToString();

        /// <summary>Enum value whose member or attribute name is name, else def.</summary>
        public static T EnumFromName<T>(string name, T def, bool ignoreCase) where T : struct
        {
            StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (T v in EnumBrowse<T>())
                if (string.Equals(v.ToString(), name, cmp) || string.Equals(ToName((Enum)(object)v, true), name, cmp)) return v;
            return def;
        }

        /// <summary>Copies the fields and/or writable properties selected by flags from src onto dst.</summary>
        public static void CopyTo(object src, object dst, BindingFlags flags, bool fields, bool properties, bool copyNulls, bool ignoreErrors)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = (flags & BindingFlags.FlattenHierarchy) != 0 ? t.BaseType : null)
            {
                if (fields)
                    foreach (FieldInfo f in t.GetFields(flags | BindingFlags.DeclaredOnly))
                        Copy(() => { object v = f.GetValue(src); if (v != null || copyNulls) f.SetValue(dst, v); }, ignoreErrors);
                if (properties)
                    foreach (PropertyInfo p in t.GetProperties(flags | BindingFlags.DeclaredOnly))
                        if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                            Copy(() => { object v = p.GetValue(src); if (v != null || copyNulls) p.SetValue(dst, v); }, ignoreErrors);
            }
        }

        private static void Copy(Action a, bool ignoreErrors)
        {
            try { a(); } catch when (ignoreErrors) { }
        }
    }

    public static class PointEx
    {
        public static Point3d ToPoint3d(Point2d p) => new Point3d(p.x, p.y, 0);

        /// <summary>Sets p to the unit vector of direction a (a null angle leaves p unchanged).</summary>
        public static void Transform(Point2d p, Angle a)
        {
            if (a == null) return;
            p.x = Math.Cos(a.rad);
            p.y = Math.Sin(a.rad);
        }

        public static void WriteTo(Point2d p, ISerializerWriter writer)
        {
            writer.Write("x", p.x, false);
            writer.Write("y", p.y, false);
        }

        public static void ReadFrom(Point2d p, ISerializerReader reader)
        {
            foreach (SerializableChildDef c in reader.Children)
                if (c.Name == "x") p.x = c.Read<double>();
                else if (c.Name == "y") p.y = c.Read<double>();
        }
    }

    public static class ConvexDecomposition
    {
        /// <summary>Non-overlapping convex pieces (triangles) of the polygon.</summary>
        public static IEnumerable<Polyg3d> Split(Polyg3d p) => p.toTriangles;
    }

    public class AreaNotClosedException : Exception
    {
        public AreaNotClosedException() : base("The outline is not closed") { }
    }
}

namespace TeltaZo.Properties
{
    internal static class Resources
    {
        internal const string PrSingularMatrix = "Singular matrix";
        internal const string PrNullInstanceness = "Null point";
    }
}

namespace Daltara.Common
{
    internal static class Resx
    {
        internal const string ClipError2 = "A polygon needs at least 3 points";
    }
}

namespace DBKernel
{
    public class DaltaraException : Exception
    {
        public const int ExceptionMathDivByZeroCode = 1;
        public int Code { get; }
        public DaltaraException(int code) : base(code == ExceptionMathDivByZeroCode ? "Division by zero" : "Error " + code) { Code = code; }
    }
}

namespace SSBaseMath
{
    internal static class Plot2d
    {
        internal static readonly CultureInfo Culture = CultureInfo.InvariantCulture;
    }
}

namespace SSHelper.Resources
{
    internal static class Utility
    {
        internal const string CommaString = ";";
    }
}

namespace TeltaZo
{
    public static class PlotEx
    {
        /// <summary>Average of the colors (channel by channel).</summary>
        public static Color MeanColor(this Color[] colors)
        {
            if (colors.Length == 0) return Color.Empty;
            return Color.FromArgb((int)colors.Average(c => c.A), (int)colors.Average(c => c.R), (int)colors.Average(c => c.G), (int)colors.Average(c => c.B));
        }

        public static System.Drawing.Drawing2D.DashStyle ToDashStyle(this Plot.PenType type)
        {
            switch (type)
            {
                case Plot.PenType.Dash: return System.Drawing.Drawing2D.DashStyle.Dash;
                case Plot.PenType.Dot: return System.Drawing.Drawing2D.DashStyle.Dot;
                case Plot.PenType.DashDot: return System.Drawing.Drawing2D.DashStyle.DashDot;
                case Plot.PenType.DashDotDot: return System.Drawing.Drawing2D.DashStyle.DashDotDot;
                default: return System.Drawing.Drawing2D.DashStyle.Solid;
            }
        }
    }
}
