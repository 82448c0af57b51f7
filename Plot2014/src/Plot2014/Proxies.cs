using System;
using System.Collections.Generic;
using System.Globalization;
using PolyBoolCS;
using TeltaZo;

namespace Plot2014
{
    // Small helpers that the obfuscated code calls in place of plain expressions.

    internal static class BuilderList { internal static string ProcessPane(string format, object a) => string.Format(format, a); }
    internal static class DialogDesigner { internal static string ProcessPane(string format, object a, object b) => string.Format(format, a, b); }
    internal static class QueueResolver { internal static string ProcessPane(string format, object a, object b, object c) => string.Format(format, a, b, c); }
    internal static class DebugWriteLine { internal static void ProcessPane(string message) => System.Diagnostics.Debug.WriteLine(message); }

    internal static class SegmentListCount
    {
        internal static int ProcessPane(SegmentList segments) => segments.Count;
        internal static int JoinAction(SegmentList segments) => segments.Count;
    }

    internal static class PointListCount
    {
        internal static int ProcessPane(PointList points) => points.Count;
        internal static int JoinAction(PointList points) => points.Count;
    }

    internal static class NewPointLists { internal static List<PointList> ProcessPane() => new List<PointList>(); }
    internal static class PointListsCount { internal static int ProcessPane(List<PointList> list) => list.Count; }
    internal static class PointListsItem { internal static PointList ProcessPane(List<PointList> list, int i) => list[i]; }
    internal static class PointListsAdd { internal static void ProcessPane(List<PointList> list, PointList item) => list.Add(item); }
    internal static class PointListsRemoveAt { internal static void ProcessPane(List<PointList> list, int i) => list.RemoveAt(i); }
    internal static class PointListAdd { internal static void ProcessPane(PointList list, Point p) => list.Add(p); }
    internal static class PointListInsert { internal static void ProcessPane(PointList list, int i, Point p) => list.Insert(i, p); }
    internal static class PointListRemoveAt { internal static void ProcessPane(PointList list, int i) => list.RemoveAt(i); }
    internal static class PointListItem { internal static Point ProcessPane(PointList list, int i) => list[i]; }
    internal static class PointListReverse { internal static void ProcessPane(PointList list) => list.Reverse(); }
    internal static class PointListAddRange { internal static void ProcessPane(PointList a, PointList b) => a.AddRange(b); }

    /// <summary>Point comparisons with the tolerance of the segment chainer.</summary>
    internal static class PointTolerance
    {
        private const double Eps = 1e-10;

        /// <summary>Both points coincide.</summary>
        internal static bool PointsSame(Point a, Point b) => Math.Abs(a.x - b.x) < Eps && Math.Abs(a.y - b.y) < Eps;

        /// <summary>The three points lie on one line.</summary>
        internal static bool PointsCollinear(Point a, Point b, Point c) =>
            Math.Abs((a.x - b.x) * (b.y - c.y) - (b.x - c.x) * (a.y - b.y)) < Eps;
    }

    // Struct field setters used by the point structs' constructors.
    internal static class ClientTable { internal static void ProcessPane(ref ResourceInfo p, int v) => p.index = v; }
    internal static class TemplateContext { internal static void ProcessPane(ref ResourceInfo p, double v) => p.X = v; }
    internal static class ImageService { internal static void ProcessPane(ref ResourceInfo p, double v) => p.Y = v; }
    internal static class ControlHelper { internal static double ProcessPane(ref ResourceInfo p) => p.X; }
    internal static class StubTable { internal static double ProcessPane(ref ResourceInfo p) => p.Y; }
    internal static class DeploymentSettings { internal static void ProcessPane(ref VectorStack s, int v) => s.Index = v; }
    internal static class ServerLayout { internal static void ProcessPane(ref VectorStack s, DatabaseStream v) => s.Q = v; }
    internal static class StreamDesigner { internal static void ProcessPane(ref ActivatorCollection s, IEnumerable<DatabaseStream> v) => s.Points = v; }
    internal static class RegistrySet { internal static void ProcessPane(ref ActivatorCollection s, int v) => s.Index = v; }
    internal static class ComponentProvider { internal static void ProcessPane(ref SolutionDictionary s, DatabaseStream[] v) => s.Points = v; }
    internal static class ViewSettings { internal static void ProcessPane(ref SolutionDictionary s, int v) => s.Index = v; }

    // Number and text helpers of Matrix and Parabola.
    internal static class ToolboxOptions { internal static bool ProcessPane(double v) => Math.Abs(v) < 1e-8; }
    internal static class DriveStream { internal static int ProcessPane(object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
    internal static class AssistantConverter { internal static double ProcessPane(Matrix m, int i, int j) => m[i, j]; }
    internal static class DatabaseConverter { internal static string ProcessPane(double v, bool local) => v.ConvertToString(local); }
    internal static class MethodService { internal static string ProcessPane(string[] values) => string.Concat(values); }
    internal static class DockingPaneStream { internal static string[] ProcessPane(string s, char[] separators) => s.Split(separators); }
    internal static class MenuType { internal static double ProcessPane(string s, IFormatProvider provider) => double.Parse(s, provider); }
    internal static class PaneSerializer { internal static IFormatProvider ProcessPane() => CultureInfo.InvariantCulture; }
    internal static class PcitureQueue { internal static double ProcessPane(Defs.TNull v) => v; }

    /// <summary>Typed null passed as "no step log".</summary>
    internal sealed class AssistantEventArgs { internal static readonly BuildLog generatorDisposed = null; }
}

namespace Plot2014
{
    /// <summary>Typed null: the empty data of a matrix with no cells.</summary>
    internal static class LineScope { internal static readonly double[] generatorDisposed = null; }
}

namespace Plot2014
{
    using System.Collections.Generic;
    using TeltaZo;
    using TeltaZo.ClipperLib;

    // Helpers of GenericPolyg3D.
    internal static class DeploymentEventArgs { internal static Transform3d ProcessPane(Point3d normal) => Transform3d.ToPlane(normal); }
    internal static class Pciture { internal static Point3d ProcessPane(Point3d p, Transform3d t) => p * t; }
    internal static class SolutionTree { internal static double ProcessPane(Point3d p) => p.z; }
    internal static class BuilderResolver { internal static Transform3d ProcessPane(Transform3d t) => t.inverted; }
    internal static class ToolbarScope { internal static Transform3d ProcessPane(Transform3d a, Transform3d b) => a * b; }
    internal static class RegistrySerializer { internal static Point3d ProcessPane(Plane p) => p.Normal; }
    internal static class StoreService { internal static Point3d ProcessPane(IList<Point3d> points, int i) => points[i]; }
    internal static class EmulatorConverter { internal static Polyg3d ProcessPane(Polyg3d p, Transform3d t) => p * t; }
    internal static class ContextManager { internal static Polyg2d ProcessPane(Polyg3d p) => p.To2d(); }
    internal static class SymbolContext { internal static void ProcessPane(GenericPolyg gp, Polyg2d p) => gp.AddPolyg(p); }
    internal static class ProcessService { internal static void JoinAction(GenericPolyg gp, Polyg2d p, bool isHole) => gp.Add(p, isHole); }
    internal static class ResourceLayout { internal static Transform3d ProcessPane(Transform3d t) => new Transform3d(t); }
    internal static class DeviceSettings { internal static GenericPolyg3D ProcessPane(GenericPolyg3D gp) => new GenericPolyg3D(gp); }
    internal static class NodeEditor { internal static void ProcessPane(GenericPolyg3D gp, Polyg3d p) => gp.AddPolyg(p); }
    internal static class RegistryInvoker { internal static void ProcessPane(GenericPolyg3D gp, Polyg3d p) => gp.AddHole(p); }
    internal static class ConfigSettings { internal static Clipper ProcessPane(int options) => new Clipper(options); }
    internal static class QueueInvoker { internal static bool ProcessPane(Clipper c, List<List<IntPoint>> paths, PolyType type, bool closed) => c.AddPaths(paths, type, closed); }
    internal static class ConfigTable { internal static List<List<IntPoint>> ProcessPane() => new List<List<IntPoint>>(); }
    internal static class NetworkScope { internal static List<bool> ProcessPane() => new List<bool>(); }
    internal static class ClientToken
    {
        internal static bool ProcessPane(Clipper c, ClipType type, List<List<IntPoint>> solution, PolyFillType fill, List<bool> isHole) => c.Execute(type, solution, fill, isHole);
    }
    internal static class StoreManager { internal static GenericPolyg3D ProcessPane() => new GenericPolyg3D(); }
    internal static class DiskQueue { internal static GenericPolyg ProcessPane(List<List<IntPoint>> paths, List<bool> isHole) => new GenericPolyg(paths, isHole); }
    internal static class AspectSerializer { internal static GenericPolyg3D ProcessPane(GenericPolyg3D a, GenericPolyg3D b) => a | b; }
    internal static class FormStream { internal static double ProcessPane(GenericPolyg gp) => gp.area; }
    internal static class NetworkCollection
    {
        internal static void JoinAction(GenericPolyg gp, out List<Point2d> vertices, out List<Three<int>> triangles) => gp.GetTriangles(out vertices, out triangles);
    }
    internal static class FunctionDesigner
    {
        internal static void ProcessPane(GenericPolyg gp, double gridSpacing, out List<Point2d> vertices, out List<Three<int>> triangles, List<Point2d> fixedPoints) =>
            gp.GetTriangles(gridSpacing, out vertices, out triangles, fixedPoints);
    }
    internal static class TextFileTable { internal static void ProcessPane(List<Point3d> list, Point3d p) => list.Add(p); }
    internal static class PathDictionary { internal static Point3d ProcessPane(Point2d p, double z) => new Point3d(p, z); }
    internal static class DirectoryInvoker { internal static Polyg3d ProcessPane() => new Polyg3d(); }
    internal static class ControlSet { internal static void ProcessPane(Polyg3d pol, Point3d p) => pol.Add(p); }
    internal static class MemoryLayout { internal static void ProcessPane(Polyg3d pol, bool closed) => pol.SetClosed(closed); }
    internal static class DatabaseCollection { internal static List<Point2d> ProcessPane() => new List<Point2d>(); }
    internal static class EditorFactory { internal static void ProcessPane(List<Point2d> list, Point2d p) => list.Add(p); }
    internal static class TemplateLoader { internal static Point2d ProcessPane(Point3d p) => p.tr2d(); }
}
