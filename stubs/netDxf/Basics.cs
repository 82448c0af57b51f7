// Stand-in for netDxf (namespace netDxf): the vector and colour types the project's DXF export and import use.
using System;

namespace netDxf
{
    public struct Vector2
    {
        public Vector2(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Vector3
    {
        public Vector3(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(double s, Vector3 v) => new Vector3(s * v.X, s * v.Y, s * v.Z);
        public static double Distance(Vector3 a, Vector3 b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y) + (a.Z - b.Z) * (a.Z - b.Z));
        public static Vector3 Normalize(Vector3 v) => (1 / Distance(v, new Vector3())) * v;
    }

    /// <summary>AutoCAD colour index (1-255, 256 = by layer), with an optional true colour.</summary>
    public class AciColor
    {
        internal int? Rgb;
        public AciColor(short index) { Index = index; }
        public short Index { get; set; }

        internal static AciColor ByLayer => new AciColor(256);

        /// <summary>Keeps the colour and takes the nearest index for readers without true colours.</summary>
        public static AciColor FromTrueColor(int argb)
        {
            var c = System.Drawing.Color.FromArgb(argb);
            short best = 7; double d = double.MaxValue;
            for (short i = 1; i < 256; i++)
            {
                var p = IndexColor(i);
                double e = Math.Pow(p.R - c.R, 2) + Math.Pow(p.G - c.G, 2) + Math.Pow(p.B - c.B, 2);
                if (e < d) { d = e; best = i; }
            }
            return new AciColor(best) { Rgb = argb & 0xFFFFFF };
        }

        public System.Drawing.Color ToColor() => Rgb.HasValue ? System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(Rgb.Value)) : IndexColor(Index);

        // The AutoCAD palette: 1-9 named colours, 10-249 24 hues x 5 shades (odd = half saturated), 250-255 greys.
        static System.Drawing.Color IndexColor(int i)
        {
            int[][] named = { new[] { 255, 0, 0 }, new[] { 255, 255, 0 }, new[] { 0, 255, 0 }, new[] { 0, 255, 255 }, new[] { 0, 0, 255 },
                              new[] { 255, 0, 255 }, new[] { 255, 255, 255 }, new[] { 128, 128, 128 }, new[] { 192, 192, 192 } };
            if (i >= 1 && i <= 9) return System.Drawing.Color.FromArgb(named[i - 1][0], named[i - 1][1], named[i - 1][2]);
            if (i >= 250 && i <= 255) { int g = (int)Math.Round(51 + (i - 250) * 40.8); return System.Drawing.Color.FromArgb(g, g, g); }
            if (i < 10 || i > 255) return System.Drawing.Color.Black;
            double h = (i / 10 - 1) * 15 / 60.0, v = new[] { 1, 0.65, 0.5, 0.3, 0.15 }[i % 10 / 2], s = i % 2 == 0 ? 1 : 0.5;
            Func<double, int> ch = n => { double k = (n + h) % 6; return (int)Math.Round(255 * v * (1 - s * Math.Max(0, Math.Min(Math.Min(k, 4 - k), 1)))); };
            return System.Drawing.Color.FromArgb(ch(5), ch(3), ch(1));
        }
    }
}

namespace netDxf.Header
{
    public enum DxfVersion { AutoCad2000, AutoCad2004, AutoCad2007, AutoCad2010 }

    public class HeaderVariables
    {
        public DxfVersion AcadVer { get; set; } = DxfVersion.AutoCad2000;
        public Units.LinearUnitType LUnits { get; set; } = Units.LinearUnitType.Decimal;
        public short LUprec { get; set; } = 4;
        public bool PLineGen { get; set; }
        public double LtScale { get; set; } = 1;
    }
}

namespace netDxf.Units
{
    public enum LinearUnitType { Scientific = 1, Decimal, Engineering, Architectural, Fractional }
}
