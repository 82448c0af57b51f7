using System;

namespace ModelLibrary.MacroKernel.MacroMath
{
	/// <summary>
	/// LU decomposition with partial pivoting of a square matrix: the rows of A, reordered by the
	/// pivot vector, equal L*U, with L unit lower triangular and U upper triangular (both kept in
	/// one array). Matrix.Det, Matrix.Solve and the subspace iteration use it.
	/// </summary>
	public class LUDecomposition
	{
		private readonly double[,] LU;
		private readonly int n;
		private readonly int[] piv;
		private readonly int pivSign;

		public LUDecomposition(Matrix A)
		{
			if (A.R != A.C)
				throw new ArgumentException("(LUDecomposition): La matrice non è quadrata.");
			n = A.R;
			LU = new double[n, n];
			for (int i = 0; i < n; i++)
				for (int j = 0; j < n; j++)
					LU[i, j] = A[i, j];
			piv = new int[n];
			for (int i = 0; i < n; i++)
				piv[i] = i;
			pivSign = 1;
			for (int k = 0; k < n; k++)
			{
				// The row with the largest entry in column k becomes the pivot row.
				int p = k;
				for (int i = k + 1; i < n; i++)
					if (Math.Abs(LU[i, k]) > Math.Abs(LU[p, k]))
						p = i;
				if (p != k)
				{
					for (int j = 0; j < n; j++)
					{
						double t = LU[p, j]; LU[p, j] = LU[k, j]; LU[k, j] = t;
					}
					int tp = piv[p]; piv[p] = piv[k]; piv[k] = tp;
					pivSign = -pivSign;
				}
				// A zero pivot leaves the column as it is: the matrix is singular, Det gives 0
				// and Solve refuses.
				if (LU[k, k] == 0)
					continue;
				for (int i = k + 1; i < n; i++)
				{
					LU[i, k] /= LU[k, k];
					for (int j = k + 1; j < n; j++)
						LU[i, j] -= LU[i, k] * LU[k, j];
				}
			}
		}

		/// <summary>True when no pivot of U is zero.</summary>
		private bool IsNonsingular
		{
			get
			{
				for (int j = 0; j < n; j++)
					if (LU[j, j] == 0)
						return false;
				return true;
			}
		}

		/// <summary>Determinant: the product of the pivots, with the sign of the row permutation.</summary>
		public double Det()
		{
			double d = pivSign;
			for (int j = 0; j < n; j++)
				d *= LU[j, j];
			return d;
		}

		/// <summary>X such that A*X = B, column by column.</summary>
		public Matrix Solve(Matrix B)
		{
			if (B.R != n)
				throw new ArgumentException("(LUDecomposition.Solve): Le matrici non hanno dimensioni compatibili.");
			if (!IsNonsingular)
				throw new InvalidOperationException("(LUDecomposition.Solve): La matrice è singolare.");
			int m = B.C;
			double[,] X = new double[n, m];
			for (int i = 0; i < n; i++)
				for (int j = 0; j < m; j++)
					X[i, j] = B[piv[i], j];
			// L*Y = P*B
			for (int k = 0; k < n; k++)
				for (int i = k + 1; i < n; i++)
					for (int j = 0; j < m; j++)
						X[i, j] -= X[k, j] * LU[i, k];
			// U*X = Y
			for (int k = n - 1; k >= 0; k--)
			{
				for (int j = 0; j < m; j++)
					X[k, j] /= LU[k, k];
				for (int i = 0; i < k; i++)
					for (int j = 0; j < m; j++)
						X[i, j] -= X[k, j] * LU[i, k];
			}
			return new Matrix(X);
		}
	}
}
