using Microsoft.Xna.Framework;

namespace UtilityLibrary.Matematics
{
    /// <summary>
    /// Matrix.Determinant() for the XNA stand-in, which lacks it (an instance method there takes
    /// precedence over this one): the 4x4 determinant by 2x2 minors of the lower rows.
    /// </summary>
    internal static class MatrixDeterminant
    {
        public static float Determinant(this Matrix m)
        {
            float a = m.M33 * m.M44 - m.M34 * m.M43, b = m.M32 * m.M44 - m.M34 * m.M42, c = m.M32 * m.M43 - m.M33 * m.M42;
            float d = m.M31 * m.M44 - m.M34 * m.M41, e = m.M31 * m.M43 - m.M33 * m.M41, f = m.M31 * m.M42 - m.M32 * m.M41;
            return m.M11 * (m.M22 * a - m.M23 * b + m.M24 * c)
                 - m.M12 * (m.M21 * a - m.M23 * d + m.M24 * e)
                 + m.M13 * (m.M21 * b - m.M22 * d + m.M24 * f)
                 - m.M14 * (m.M21 * c - m.M22 * e + m.M23 * f);
        }
    }
}
