// Stand-in for Microsoft.Xna.Framework (XNA 4.0), not served for net48: Matrix, real math
// (right-handed, row vectors: v' = v * M, translation in M41..M43).
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Matrix : IEquatable<Matrix>
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;
        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }
        public static Matrix Identity => new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
        float[] ToArray() => new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
        static Matrix FromArray(float[] a) => new Matrix(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], a[8], a[9], a[10], a[11], a[12], a[13], a[14], a[15]);

        public static Matrix CreateRotationX(float a) { float c = (float)Math.Cos(a), s = (float)Math.Sin(a); var m = Identity; m.M22 = c; m.M23 = s; m.M32 = -s; m.M33 = c; return m; }
        public static Matrix CreateRotationY(float a) { float c = (float)Math.Cos(a), s = (float)Math.Sin(a); var m = Identity; m.M11 = c; m.M13 = -s; m.M31 = s; m.M33 = c; return m; }
        public static Matrix CreateRotationZ(float a) { float c = (float)Math.Cos(a), s = (float)Math.Sin(a); var m = Identity; m.M11 = c; m.M12 = s; m.M21 = -s; m.M22 = c; return m; }
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 target, Vector3 up)
        {
            Vector3 z = Vector3.Normalize(cameraPosition - target), x = Vector3.Normalize(Vector3.Cross(up, z)), y = Vector3.Cross(z, x);
            return new Matrix(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                              -Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1);
        }
        public static Matrix CreateOrthographic(float width, float height, float near, float far) =>
            new Matrix(2 / width, 0, 0, 0, 0, 2 / height, 0, 0, 0, 0, 1 / (near - far), 0, 0, 0, near / (near - far), 1);
        public static Matrix Multiply(Matrix a, Matrix b) => a * b;
        public static Matrix operator *(Matrix a, Matrix b)
        {
            float[] x = a.ToArray(), y = b.ToArray(), r = new float[16];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) for (int k = 0; k < 4; k++) r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return FromArray(r);
        }
        public static Matrix operator +(Matrix a, Matrix b) { float[] x = a.ToArray(), y = b.ToArray(); for (int i = 0; i < 16; i++) x[i] += y[i]; return FromArray(x); }
        public static Matrix operator *(Matrix a, float k) { float[] x = a.ToArray(); for (int i = 0; i < 16; i++) x[i] *= k; return FromArray(x); }
        public static Matrix operator /(Matrix a, float d) { float[] x = a.ToArray(); for (int i = 0; i < 16; i++) x[i] /= d; return FromArray(x); }
        public static Matrix Transpose(Matrix m)
        {
            float[] x = m.ToArray(), r = new float[16];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) r[j * 4 + i] = x[i * 4 + j];
            return FromArray(r);
        }
        /// <summary>Gauss-Jordan inverse with partial pivoting.</summary>
        public float Determinant()
        {
            float a = M33 * M44 - M34 * M43, b = M32 * M44 - M34 * M42, c = M32 * M43 - M33 * M42;
            float d = M31 * M44 - M34 * M41, e = M31 * M43 - M33 * M41, f = M31 * M42 - M32 * M41;
            return M11 * (M22 * a - M23 * b + M24 * c) - M12 * (M21 * a - M23 * d + M24 * e)
                 + M13 * (M21 * b - M22 * d + M24 * f) - M14 * (M21 * c - M22 * e + M23 * f);
        }

        public static Matrix Invert(Matrix m)
        {
            float[] f = m.ToArray(); var a = new double[4, 8];
            for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) a[i, j] = f[i * 4 + j]; a[i, 4 + i] = 1; }
            for (int c = 0; c < 4; c++)
            {
                int p = c; for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                for (int j = 0; j < 8; j++) { var t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                double d = a[c, c]; for (int j = 0; j < 8; j++) a[c, j] /= d;
                for (int r = 0; r < 4; r++) if (r != c) { double k = a[r, c]; for (int j = 0; j < 8; j++) a[r, j] -= k * a[c, j]; }
            }
            var o = new float[16]; for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) o[i * 4 + j] = (float)a[i, 4 + j];
            return FromArray(o);
        }
        public static bool operator ==(Matrix a, Matrix b) => a.Equals(b);
        public static bool operator !=(Matrix a, Matrix b) => !a.Equals(b);
        public bool Equals(Matrix o) { float[] x = ToArray(), y = o.ToArray(); for (int i = 0; i < 16; i++) if (x[i] != y[i]) return false; return true; }
        public override bool Equals(object o) => o is Matrix m && Equals(m);
        public override int GetHashCode() { int h = 0; foreach (var v in ToArray()) h = h * 31 ^ v.GetHashCode(); return h; }
    }
}
