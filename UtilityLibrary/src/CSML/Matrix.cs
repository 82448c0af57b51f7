using System;

namespace UtilityLibrary.CSML
{
    /// <summary>
    /// Dense real matrix, indices 0-based. Vectors are one-column matrices.
    /// </summary>
    public class Matrix
    {
        double[,] a;

        public Matrix(int n) : this(n, n) { }
        public Matrix(int m, int n) { a = new double[m, n]; }
        public Matrix(double[] v)
        {
            a = new double[v.Length, 1];
            for (int i = 0; i < v.Length; i++) a[i, 0] = v[i];
        }

        public int RowCount => a.GetLength(0);
        public int ColumnCount => a.GetLength(1);

        public double Read(int i, int j) => a[i, j];
        public void Set(int i, int j, double v) => a[i, j] = v;
        public void SetReal(int i, int j, double v) => a[i, j] = v;
        public void Incr(int i, int j, double v) => a[i, j] += v;
        /// <summary>Entry i of the first column.</summary>
        public double Get(int i) => a[i, 0];

        public double[] GetColumn(int j)
        {
            var c = new double[RowCount];
            for (int i = 0; i < c.Length; i++) c[i] = a[i, j];
            return c;
        }

        public void SetZero() => Array.Clear(a, 0, a.Length);
        public void SetZero(int m, int n) => a = new double[m, n];
        public void CopyFrom(Matrix o) => a = (double[,])o.a.Clone();
        public Matrix Clone() => new Matrix(0) { a = (double[,])a.Clone() };

        public double Maximum()
        {
            double max = double.MinValue;
            foreach (var v in a) if (v > max) max = v;
            return max;
        }

        public Matrix Transpose()
        {
            var t = new Matrix(ColumnCount, RowCount);
            for (int i = 0; i < RowCount; i++)
                for (int j = 0; j < ColumnCount; j++) t.a[j, i] = a[i, j];
            return t;
        }

        public static Matrix Identity(int n)
        {
            var m = new Matrix(n);
            for (int i = 0; i < n; i++) m.a[i, i] = 1;
            return m;
        }

        /// <summary>Square matrix with the entries of the column vector v on its diagonal.</summary>
        public static Matrix Diag(Matrix v)
        {
            var m = new Matrix(v.RowCount);
            for (int i = 0; i < v.RowCount; i++) m.a[i, i] = v.a[i, 0];
            return m;
        }

        public Matrix DiagVector()
        {
            var v = new Matrix(Math.Min(RowCount, ColumnCount), 1);
            for (int i = 0; i < v.RowCount; i++) v.a[i, 0] = a[i, i];
            return v;
        }

        /// <summary>Lower triangle with the diagonal; the rest is zero.</summary>
        public Matrix ExtractLowerTrapeze()
        {
            var m = new Matrix(RowCount, ColumnCount);
            for (int i = 0; i < RowCount; i++)
                for (int j = 0; j <= i && j < ColumnCount; j++) m.a[i, j] = a[i, j];
            return m;
        }

        public Matrix ExtractUpperTrapeze()
        {
            var m = new Matrix(RowCount, ColumnCount);
            for (int i = 0; i < RowCount; i++)
                for (int j = i; j < ColumnCount; j++) m.a[i, j] = a[i, j];
            return m;
        }

        /// <summary>
        /// LU with partial pivoting, in place: afterwards this holds L (unit diagonal, not stored)
        /// below the diagonal and U on and above it. Returns P with P * A = L * U.
        /// </summary>
        public Matrix LUSafe()
        {
            int n = RowCount;
            var p = Identity(n);
            for (int k = 0; k < n; k++)
            {
                int piv = k;
                for (int i = k + 1; i < n; i++) if (Math.Abs(a[i, k]) > Math.Abs(a[piv, k])) piv = i;
                if (a[piv, k] == 0) throw new InvalidOperationException("Matrix is singular.");
                if (piv != k)
                    for (int j = 0; j < n; j++)
                    {
                        double t = a[k, j]; a[k, j] = a[piv, j]; a[piv, j] = t;
                        t = p.a[k, j]; p.a[k, j] = p.a[piv, j]; p.a[piv, j] = t;
                    }
                for (int i = k + 1; i < n; i++)
                {
                    a[i, k] /= a[k, k];
                    for (int j = k + 1; j < n; j++) a[i, j] -= a[i, k] * a[k, j];
                }
            }
            return p;
        }

        /// <summary>Solves this * x = b for lower triangular this; b is overwritten with x.</summary>
        public void ForwardInsertion(Matrix b)
        {
            for (int c = 0; c < b.ColumnCount; c++)
                for (int i = 0; i < RowCount; i++)
                {
                    double s = b.a[i, c];
                    for (int k = 0; k < i; k++) s -= a[i, k] * b.a[k, c];
                    b.a[i, c] = s / a[i, i];
                }
        }

        /// <summary>Solves this * x = b for upper triangular this; b is overwritten with x.</summary>
        public void BackwardInsertion(Matrix b)
        {
            for (int c = 0; c < b.ColumnCount; c++)
                for (int i = RowCount - 1; i >= 0; i--)
                {
                    double s = b.a[i, c];
                    for (int k = i + 1; k < RowCount; k++) s -= a[i, k] * b.a[k, c];
                    b.a[i, c] = s / a[i, i];
                }
        }

        public Matrix Inverse()
        {
            var lu = Clone();
            var x = lu.LUSafe();
            (lu.ExtractLowerTrapeze() - Diag(lu.DiagVector()) + Identity(RowCount)).ForwardInsertion(x);
            lu.ExtractUpperTrapeze().BackwardInsertion(x);
            return x;
        }

        static Matrix Combine(Matrix x, Matrix y, double s)
        {
            if (x.RowCount != y.RowCount || x.ColumnCount != y.ColumnCount) throw new ArgumentException("Matrix dimensions differ.");
            var m = new Matrix(x.RowCount, x.ColumnCount);
            for (int i = 0; i < x.RowCount; i++)
                for (int j = 0; j < x.ColumnCount; j++) m.a[i, j] = x.a[i, j] + s * y.a[i, j];
            return m;
        }

        public static Matrix operator +(Matrix x, Matrix y) => Combine(x, y, 1);
        public static Matrix operator -(Matrix x, Matrix y) => Combine(x, y, -1);

        public static Matrix operator *(Matrix x, Matrix y)
        {
            if (x.ColumnCount != y.RowCount) throw new ArgumentException("Matrix dimensions differ.");
            var m = new Matrix(x.RowCount, y.ColumnCount);
            for (int i = 0; i < x.RowCount; i++)
                for (int k = 0; k < x.ColumnCount; k++)
                {
                    double v = x.a[i, k];
                    if (v != 0)
                        for (int j = 0; j < y.ColumnCount; j++) m.a[i, j] += v * y.a[k, j];
                }
            return m;
        }
    }
}
