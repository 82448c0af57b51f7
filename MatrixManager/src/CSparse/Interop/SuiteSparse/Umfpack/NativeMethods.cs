// Stand-in for CSparse.Interop's binding to the native UMFPACK solver (not served): the calls the
// project makes, with the factorization handed to CSparse's managed SparseLU. Handles are GCHandles.
using System;
using System.Runtime.InteropServices;
using CSparse.Double.Factorization;
using static CSparse.Interop.SuiteSparse.Umfpack.Constants;

namespace CSparse.Interop.SuiteSparse.Umfpack
{
    public static class NativeMethods
    {
        class Symbolic { public int n, nz; }
        class Numeric { public int n; public SparseLU lu; }

        public static void umfpack_di_defaults(double[] Control)
        {
            Array.Clear(Control, 0, Control.Length);
            Control[UMFPACK_PRL] = UMFPACK_DEFAULT_PRL;
            Control[UMFPACK_PIVOT_TOLERANCE] = UMFPACK_DEFAULT_PIVOT_TOLERANCE;
            Control[UMFPACK_SYM_PIVOT_TOLERANCE] = UMFPACK_DEFAULT_SYM_PIVOT_TOLERANCE;
            Control[UMFPACK_STRATEGY] = UMFPACK_DEFAULT_STRATEGY;
            Control[UMFPACK_ORDERING] = UMFPACK_DEFAULT_ORDERING;
        }

        static int Status(double[] Info, int status)
        {
            if (Info != null) Info[UMFPACK_STATUS] = status;
            return status;
        }

        public static int umfpack_di_symbolic(int n_row, int n_col, int[] Ap, int[] Ai, double[] Ax, out IntPtr Symbolic, double[] Control, double[] Info)
        {
            Symbolic = IntPtr.Zero;
            if (Ap == null || Ai == null) return Status(Info, UMFPACK_ERROR_argument_missing);
            if (n_row <= 0 || n_col <= 0) return Status(Info, UMFPACK_ERROR_n_nonpositive);
            if (n_row != n_col || Ap.Length <= n_col || Ap[0] != 0 || Ap[n_col] > Ai.Length) return Status(Info, UMFPACK_ERROR_invalid_matrix);
            for (int j = 0; j < n_col; j++)
                for (int k = Ap[j]; k < Ap[j + 1]; k++)
                    if (Ai[k] < 0 || Ai[k] >= n_row) return Status(Info, UMFPACK_ERROR_invalid_matrix);
            Symbolic = GCHandle.ToIntPtr(GCHandle.Alloc(new Symbolic { n = n_col, nz = Ap[n_col] }));
            return Status(Info, UMFPACK_OK);
        }

        public static int umfpack_di_numeric(int[] Ap, int[] Ai, double[] Ax, IntPtr Symbolic, out IntPtr Numeric, double[] Control, double[] Info)
        {
            Numeric = IntPtr.Zero;
            var s = Symbolic == IntPtr.Zero ? null : GCHandle.FromIntPtr(Symbolic).Target as Symbolic;
            if (s == null) return Status(Info, UMFPACK_ERROR_invalid_Symbolic_object);
            if (Ap == null || Ai == null || Ax == null) return Status(Info, UMFPACK_ERROR_argument_missing);
            if (Ap.Length <= s.n || Ap[s.n] != s.nz) return Status(Info, UMFPACK_ERROR_different_pattern);
            bool sym = Control != null && Control[UMFPACK_STRATEGY] == UMFPACK_STRATEGY_SYMMETRIC;
            double tol = Control == null ? 1.0 : Control[sym ? UMFPACK_SYM_PIVOT_TOLERANCE : UMFPACK_PIVOT_TOLERANCE];
            var num = new Numeric { n = s.n };
            int status = UMFPACK_OK;
            try
            {
                var A = new CSparse.Double.SparseMatrix(s.n, s.n, Ax, Ai, Ap);
                num.lu = SparseLU.Create(A, sym ? ColumnOrdering.MinimumDegreeAtPlusA : ColumnOrdering.MinimumDegreeAtA, Math.Min(1.0, Math.Max(tol, 1e-12)));
            }
            catch (Exception)
            {
                num.lu = null;
                status = UMFPACK_WARNING_singular_matrix;
            }
            Numeric = GCHandle.ToIntPtr(GCHandle.Alloc(num));
            return Status(Info, status);
        }

        public static int umfpack_di_solve(int sys, int[] Ap, int[] Ai, double[] Ax, double[] X, double[] B, IntPtr Numeric, double[] Control, double[] Info)
        {
            var num = Numeric == IntPtr.Zero ? null : GCHandle.FromIntPtr(Numeric).Target as Numeric;
            if (num == null) return Status(Info, UMFPACK_ERROR_invalid_Numeric_object);
            if (X == null || B == null || X.Length < num.n || B.Length < num.n) return Status(Info, UMFPACK_ERROR_argument_missing);
            if (sys != UMFPACK_A) return Status(Info, UMFPACK_ERROR_invalid_system);
            if (num.lu == null)
            {
                for (int i = 0; i < num.n; i++) X[i] = double.NaN;
                return Status(Info, UMFPACK_WARNING_singular_matrix);
            }
            num.lu.Solve(B, X);
            return Status(Info, UMFPACK_OK);
        }

        public static void umfpack_di_free_symbolic(ref IntPtr Symbolic) => Free(ref Symbolic);

        public static void umfpack_di_free_numeric(ref IntPtr Numeric) => Free(ref Numeric);

        static void Free(ref IntPtr h)
        {
            if (h != IntPtr.Zero) GCHandle.FromIntPtr(h).Free();
            h = IntPtr.Zero;
        }
    }
}
