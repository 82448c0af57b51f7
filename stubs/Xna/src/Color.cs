// Stand-in for Microsoft.Xna.Framework (XNA 4.0), not served for net48: Color, MathHelper, Rectangle.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public byte R, G, B, A;
        static byte C(int v) => (byte)Math.Max(0, Math.Min(255, v));
        static byte F(float v) => C((int)Math.Round(v * 255));
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { R = C(r); G = C(g); B = C(b); A = C(a); }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { R = F(r); G = F(g); B = F(b); A = F(a); }
        public Color(Vector3 v) : this(v.X, v.Y, v.Z) { }
        public Color(Vector4 v) : this(v.X, v.Y, v.Z, v.W) { }
        public Color(Color c, int a) { R = c.R; G = c.G; B = c.B; A = C(a); }
        public Color(Color c, float a) : this(c, (int)Math.Round(a * 255)) { }
        uint PackedValue => (uint)(A << 24 | B << 16 | G << 8 | R);
        Vector4 ToVector4() => new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
        public static Color Lerp(Color a, Color b, float t) => new Color(Vector4.Lerp(a.ToVector4(), b.ToVector4(), t));
        public static Color Multiply(Color c, float s) => new Color((int)(c.R * s), (int)(c.G * s), (int)(c.B * s), (int)(c.A * s));
        public static Color operator *(Color c, float s) => Multiply(c, s);
        public static Color FromNonPremultiplied(int r, int g, int b, int a) => new Color(r * a / 255, g * a / 255, b * a / 255, a);
        public static bool operator ==(Color a, Color b) => a.PackedValue == b.PackedValue;
        public static bool operator !=(Color a, Color b) => a.PackedValue != b.PackedValue;
        public bool Equals(Color o) => this == o;
        public override bool Equals(object o) => o is Color c && this == c;
        public override int GetHashCode() => (int)PackedValue;
        public override string ToString() => "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}";
        public static Color Aqua => new Color(0, 255, 255, 255);
        public static Color Black => new Color(0, 0, 0, 255);
        public static Color Blue => new Color(0, 0, 255, 255);
        public static Color Brown => new Color(165, 42, 42, 255);
        public static Color CornflowerBlue => new Color(100, 149, 237, 255);
        public static Color Cyan => new Color(0, 255, 255, 255);
        public static Color DarkBlue => new Color(0, 0, 139, 255);
        public static Color DarkCyan => new Color(0, 139, 139, 255);
        public static Color DarkGray => new Color(169, 169, 169, 255);
        public static Color DarkGreen => new Color(0, 100, 0, 255);
        public static Color DarkRed => new Color(139, 0, 0, 255);
        public static Color DeepSkyBlue => new Color(0, 191, 255, 255);
        public static Color ForestGreen => new Color(34, 139, 34, 255);
        public static Color Gold => new Color(255, 215, 0, 255);
        public static Color Goldenrod => new Color(218, 165, 32, 255);
        public static Color Gray => new Color(128, 128, 128, 255);
        public static Color Green => new Color(0, 128, 0, 255);
        public static Color IndianRed => new Color(205, 92, 92, 255);
        public static Color LightBlue => new Color(173, 216, 230, 255);
        public static Color LightGray => new Color(211, 211, 211, 255);
        public static Color LightGreen => new Color(144, 238, 144, 255);
        public static Color LightSeaGreen => new Color(32, 178, 170, 255);
        public static Color Lime => new Color(0, 255, 0, 255);
        public static Color LimeGreen => new Color(50, 205, 50, 255);
        public static Color Magenta => new Color(255, 0, 255, 255);
        public static Color Orange => new Color(255, 165, 0, 255);
        public static Color OrangeRed => new Color(255, 69, 0, 255);
        public static Color Pink => new Color(255, 192, 203, 255);
        public static Color Purple => new Color(128, 0, 128, 255);
        public static Color Red => new Color(255, 0, 0, 255);
        public static Color Silver => new Color(192, 192, 192, 255);
        public static Color SteelBlue => new Color(70, 130, 180, 255);
        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color Violet => new Color(238, 130, 238, 255);
        public static Color Wheat => new Color(245, 222, 179, 255);
        public static Color White => new Color(255, 255, 255, 255);
        public static Color Yellow => new Color(255, 255, 0, 255);
    }

    public static class MathHelper
    {
        public const float Pi = (float)Math.PI, TwoPi = (float)(2 * Math.PI), PiOver2 = (float)(Math.PI / 2);
        public static float ToRadians(float degrees) => (float)(degrees * Math.PI / 180);
        public static float ToDegrees(float radians) => (float)(radians * 180 / Math.PI);
    }

    [Serializable]
    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }
}
