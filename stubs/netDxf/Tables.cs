// Stand-in for netDxf (namespace netDxf.Tables): the layer, text style, line type and viewport table records.
namespace netDxf.Tables
{
    public class Layer
    {
        public Layer(string name) { Name = name; }
        public string Name { get; }
        public AciColor Color { get; set; } = new AciColor(7);
    }

    public class TextStyle
    {
        public TextStyle(string font) { Name = font; }
        public string Name { get; }
    }

    public class LineType
    {
        internal readonly string Name, Description;
        internal readonly double[] Pattern;
        LineType(string name, string description, params double[] pattern) { Name = name; Description = description; Pattern = pattern; }

        internal static readonly LineType Continuous = new LineType("CONTINUOUS", "Solid line");
        public static LineType Dot => new LineType("DOT", ". . . .", 0, -0.25);
        public static LineType Dashed => new LineType("DASHED", "__ __ __", 0.5, -0.25);
        public static LineType DashDot => new LineType("DASHDOT", "__ . __ .", 0.5, -0.25, 0, -0.25);
    }

    /// <summary>The active viewport (*Active): what the drawing shows when opened.</summary>
    public class VPort
    {
        public Vector2 ViewCenter { get; set; }
        public double ViewHeight { get; set; } = 10;
        public double ViewAspectRatio { get; set; } = 1;
    }
}
