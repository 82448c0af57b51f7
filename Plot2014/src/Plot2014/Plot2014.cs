/*
 * Declares fifteen sealed XmlFile classes, each with a static readonly field of its own type set
 * to null. One of them, XmlFileEditor, also wraps Transform3d.Move. A second namespace holds the
 * ClipperLib enums that select a clipping operation, offset end and join styles, a fill rule and a
 * polygon role.
 */
namespace Plot2014
{
    internal sealed class XmlFile
    {
        /// <summary>
        /// Being static readonly and initialized to null, this field stays null for the whole run,
        /// so any caller reading it must handle null; the other XmlFile classes repeat the same
        /// pattern.
        /// </summary>
        protected internal static readonly XmlFile generatorDisposed = null;
    }

    internal sealed class XmlFileCollection
    {
        internal static readonly XmlFileCollection generatorDisposed = null;
    }

    internal sealed class XmlFileContext
    {
        protected internal static readonly XmlFileContext generatorDisposed = null;
    }

    internal sealed class XmlFileConverter
    {
        internal static readonly XmlFileConverter generatorDisposed = null;
    }

    internal sealed class XmlFileEditor
    {
        internal static readonly XmlFileEditor generatorDisposed = null;
        /// <summary>
        /// Passes the three offsets to Transform3d.Move in x, y, z order and returns its result as
        /// is; no checks happen here, so NaN or infinite values reach Move unchanged.
        /// </summary>
        internal static TeltaZo.Transform3d ProcessPane(double x, double y, double z) => TeltaZo.Transform3d.Move(x, y, z);
    }

    internal sealed class XmlFileEventArgs
    {
        internal static readonly XmlFileEventArgs generatorDisposed = null;
    }

    internal sealed class XmlFileInvoker
    {
        protected internal static readonly XmlFileInvoker generatorDisposed = null;
    }

    internal sealed class XmlFileList
    {
        protected internal static readonly XmlFileList generatorDisposed = null;
    }

    internal sealed class XmlFileManager
    {
        internal static readonly XmlFileManager generatorDisposed = null;
    }

    internal sealed class XmlFileOptions
    {
        internal static readonly XmlFileOptions generatorDisposed = null;
    }

    internal sealed class XmlFileProvider
    {
        protected internal static readonly XmlFileProvider generatorDisposed = null;
    }

    internal sealed class XmlFileResolver
    {
        protected internal static readonly XmlFileResolver generatorDisposed = null;
    }

    internal sealed class XmlFileSet
    {
        protected internal static readonly XmlFileSet generatorDisposed = null;
    }

    internal sealed class XmlFileTable
    {
        internal static readonly XmlFileTable generatorDisposed = null;
    }

    internal sealed class XmlFileType
    {
        protected internal static readonly XmlFileType generatorDisposed = null;
    }
}

namespace TeltaZo.ClipperLib
{
    /// <summary>
    /// Members take ordinals 0 to 3 in declaration order, so reordering them changes any stored or
    /// compared integer value.
    /// </summary>
    public enum ClipType
    {
        ctIntersection,
        ctUnion,
        ctDifference,
        ctXor
    }

    public enum EndType
    {
        etClosedPolygon,
        etClosedLine,
        etOpenButt,
        etOpenSquare,
        etOpenRound
    }

    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter
    }

    /// <summary>
    /// Winding rules deciding which regions count as filled, from even-odd crossing parity through
    /// signed winding counts.
    /// </summary>
    public enum PolyFillType
    {
        pftEvenOdd,
        pftNonZero,
        pftPositive,
        pftNegative
    }

    /// <summary>
    /// Marks whether a path is a subject or a clip.
    /// </summary>
    public enum PolyType
    {
        ptSubject,
        ptClip
    }
}
