using System;

namespace ModelLibrary.MacroKernel.MacroMath
{
	/// <summary>
	/// Eigenvalues and eigenvectors of a real symmetric matrix, by cyclic Jacobi rotations:
	/// A = V*D*V', with D diagonal (eigenvalues in ascending order) and V orthogonal (column k is
	/// the unit eigenvector of the k-th eigenvalue). Matrix.EigenProblem, and through it the
	/// generalized problem K x = w B x, use it on symmetric stiffness and mass matrices; a matrix
	/// that is not symmetric is refused.
	/// </summary>
	public class EigenvalueDecomposition
	{
		private const int MaxSweeps = 100;
		private readonly int n;
		private readonly double[] d;
		private readonly double[,] V;

		public EigenvalueDecomposition(Matrix A)
		{
			if (A.R != A.C)
				throw new ArgumentException("(EigenvalueDecomposition): La matrice non è quadrata.");
			n = A.R;
			double[,] a = new double[n, n];
			double max = 0;
			for (int i = 0; i < n; i++)
				for (int j = 0; j < n; j++)
				{
					a[i, j] = A[i, j];
					max = Math.Max(max, Math.Abs(a[i, j]));
				}
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					if (Math.Abs(a[i, j] - a[j, i]) > 1e-9 * Math.Max(1, max))
						throw new ArgumentException("(EigenvalueDecomposition): La matrice non è simmetrica.");
					a[i, j] = a[j, i] = 0.5 * (a[i, j] + a[j, i]);
				}
			V = new double[n, n];
			for (int i = 0; i < n; i++)
				V[i, i] = 1;

			for (int sweep = 0; sweep < MaxSweeps; sweep++)
			{
				double off = 0, diag = 0;
				for (int p = 0; p < n; p++)
				{
					diag += a[p, p] * a[p, p];
					for (int q = p + 1; q < n; q++)
						off += a[p, q] * a[p, q];
				}
				if (off == 0 || off <= 1e-30 * diag)
					break;
				for (int p = 0; p < n - 1; p++)
					for (int q = p + 1; q < n; q++)
					{
						double apq = a[p, q];
						if (apq == 0)
							continue;
						// The rotation angle zeroes a[p, q]: t = tan of the angle, the smaller root
						// of t^2 + 2 theta t - 1 = 0.
						double theta = (a[q, q] - a[p, p]) / (2 * apq);
						double t = (theta >= 0 ? 1 : -1) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
						double c = 1 / Math.Sqrt(t * t + 1), s = t * c;
						for (int k = 0; k < n; k++)
						{
							double akp = a[k, p], akq = a[k, q];
							a[k, p] = c * akp - s * akq;
							a[k, q] = s * akp + c * akq;
						}
						for (int k = 0; k < n; k++)
						{
							double apk = a[p, k], aqk = a[q, k];
							a[p, k] = c * apk - s * aqk;
							a[q, k] = s * apk + c * aqk;
						}
						for (int k = 0; k < n; k++)
						{
							double vkp = V[k, p], vkq = V[k, q];
							V[k, p] = c * vkp - s * vkq;
							V[k, q] = s * vkp + c * vkq;
						}
					}
			}

			d = new double[n];
			for (int i = 0; i < n; i++)
				d[i] = a[i, i];
			// Ascending order, eigenvector columns moved along with their eigenvalues.
			for (int i = 0; i < n - 1; i++)
			{
				int k = i;
				for (int j = i + 1; j < n; j++)
					if (d[j] < d[k])
						k = j;
				if (k == i)
					continue;
				double t = d[i]; d[i] = d[k]; d[k] = t;
				for (int r = 0; r < n; r++)
				{
					t = V[r, i]; V[r, i] = V[r, k]; V[r, k] = t;
				}
			}
		}

		/// <summary>Diagonal matrix of the eigenvalues.</summary>
		public Matrix GetD()
		{
			double[,] D = new double[n, n];
			for (int i = 0; i < n; i++)
				D[i, i] = d[i];
			return new Matrix(D);
		}

		/// <summary>Matrix whose columns are the eigenvectors.</summary>
		public Matrix GetV()
		{
			return new Matrix(V);
		}
	}
}
