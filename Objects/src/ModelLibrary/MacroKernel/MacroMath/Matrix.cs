using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MatrixManager;
using TeltaZo;
using CSparse.Interop.SuiteSparse.Umfpack;

namespace ModelLibrary.MacroKernel.MacroMath
{
	[Serializable, Serialize("Matrix")]
	public class Matrix : ISerializable
	{
		public event ValueGraphErrorEventHandler ValueGraphErrorEvent;
		internal void ValueGraphErrorEvent_RaiseEvent(double ValX, double ValY)
		{
			if (ValueGraphErrorEvent != null)
			{
				ValueGraphErrorEvent(ValX, ValY);
			}
		}

		public delegate void ValueGraphErrorEventHandler(double ValX, double ValY);

		private int[] Ap;
		private int[] Ai;
		private double[] Ax;
		private double[] Control;
		private double[] Info;
		private IntPtr numeric;
		private IntPtr symbolic;
		private int N => R;
		private const int NCifreSym = 8;
		private const int NCifreFreq = 6;
		private const double Eps4 = 1E-4;

		[Serialize("R")] public int R { get; private set; }
		[Serialize("C")] public int C { get; private set; }
		private double[,] M;
		[Serialize("Sparse")] public bool sparse = false;
		/// <summary>
		/// Sparse storage is keyed by column first, then row. Keys are ushort, so sparse matrices
		/// can only address indices up to 65535. Larger indices wrap when cast.
		/// </summary>
		private Dictionary<ushort, Dictionary<ushort, double>> MDict;

		private void InitializeControl()
		{
			Info = new double[90];
			Control = new double[20];
			NativeMethods.umfpack_di_defaults(Control);
			Control[5] = 3;
		}

		/// <summary>
		/// Native factor memory is freed through UMFPACK, and the handle is zeroed so that a
		/// repeated call does nothing.
		/// </summary>
		private void ClearNumeric()
		{
			if (numeric == IntPtr.Zero)
				return;
			NativeMethods.umfpack_di_free_numeric(ref numeric);
			numeric = IntPtr.Zero;
		}

		private void ClearSymbolic()
		{
			if (symbolic == IntPtr.Zero)
				return;
			NativeMethods.umfpack_di_free_symbolic(ref symbolic);
			symbolic = IntPtr.Zero;
		}

		/// <summary>
		/// Any earlier symbolic analysis is released first, so refactorizing does not leak native
		/// memory.
		/// </summary>
		private bool SymbolicFactorization()
		{
			ClearSymbolic();
			return NativeMethods.umfpack_di_symbolic(N, N, Ap, Ai, Ax, out symbolic, Control, Info) == 0;
		}

		public void Set(SparseMatrix k)
		{
			for (int i = 0; i < N; i++)
			{
				int columnStart = k.Ap[i];
				int columnEnd = k.Ap[i + 1];
				for (int j = columnStart; j < columnEnd; j++)
				{
					this[k.GetAi(j), i] = k.GetAx(j);
				}
			}
		}

		private int NumericFactorization()
		{
			ClearNumeric();
			NativeMethods.umfpack_di_numeric(Ap, Ai, Ax, symbolic, out numeric, Control, Info);
			// Info[0] carries UMFPACK's status for the numeric step.
			return (int)Info[0];
		}

		private void Solve(double[] b, ref double[] x)
		{
			NativeMethods.umfpack_di_solve(0, Ap, Ai, Ax, x, b, numeric, Control, Info);
		}

		private Matrix Solve2(Matrix b)
		{
			var x = new double[R];
			NativeMethods.umfpack_di_solve(0, Ap, Ai, Ax, x, b.ToArray(), numeric, Control, Info);
			return new Matrix(x);
		}

		public Matrix()
		{
		}

		public Matrix(int R, int C, bool sparse = false)
		{
			this.R = R;
			this.C = C;
			this.sparse = sparse;
			if (sparse)
				MDict = new Dictionary<ushort, Dictionary<ushort, double>>();
			else
				M = new double[R, C];
		}

		public Matrix(double[,] array)
		{
			this.R = array.GetLength(0);
			this.C = array.GetLength(1);
			M = new double[R, C];
			for (int i = 0; i < R; i++)
			{
				for (int j = 0; j < C; j++)
				{
					M[i, j] = array[i, j];
				}
			}
		}

		public Matrix(double[] array)
		{
			this.R = array.Length;
			this.C = 1;
			M = new double[R, C];
			for (int i = 0; i < R; i++)
			{
				M[i, 0] = array[i];
			}
		}
		public Matrix(Matrix matrix) : this((double[,])matrix) { }

		public double this[int index1, int index2]
		{
			get
			{
				if (!sparse)
				{
					return M[index1, index2];
				}
				// Bounds are checked by hand only in sparse mode. Dense mode relies on the array's
				// own check.
				if (index1 < 0 || index1 >= R || index2 < 0 || index2 >= C)
				{
					throw new IndexOutOfRangeException("(Indicizzatore classe Matrix): Index was outside the bounds of the array.");
				}
				// Missing columns or rows read as 0.0, so absent cells and stored zeros look the
				// same to callers.
				if (MDict.TryGetValue((ushort)index2, out var mm))
				{
					if (mm.TryGetValue((ushort)index1, out var value))
					{
						return value;
					}
					else
						return 0.0;
				}
				else
					return 0.0;
			}
			set
			{
				if (!sparse)
				{
					M[index1, index2] = value;
					return;
				}

				if (index1 < 0 || index1 >= R || index2 < 0 || index2 >= C)
				{
					throw new IndexOutOfRangeException("(Indicizzatore della classe Matrix): Index was outside the bounds of the array.");
				}

				if (MDict.TryGetValue((ushort)index2, out var mm))
				{
					// Assigning a value, including 0, always stores a cell. Zeros persist until
					// RemoveZero drops them.
					mm[(ushort)index1] = value;
				}
				else
				{
					mm = new Dictionary<ushort, double>();
					mm.Add((ushort)index1, value);
					MDict.Add((ushort)index2, mm);
				}
			}
		}

		public static explicit operator double[,](Matrix matrix)
		{
			double[,] array = new double[matrix.R, matrix.C];
			for (int i = 0; i < matrix.R; i++)
			{
				for (int j = 0; j < matrix.C; j++)
				{
					array[i, j] = matrix[i, j];
				}
			}
			return array;
		}

		public override string ToString()
		{
			string ret = "";
			for (int i = 0; i < R; i++)
			{
				for (int j = 0; j < C; j++)
				{
					ret = ret + this[i, j] + "; ";
				}
				ret = ret + "\n";
			}
			return ret;
		}


		/// <summary>
		/// The result is always dense, whatever the storage of M.
		/// </summary>
		public static Matrix operator *(double d, Matrix M)
		{
			Matrix ret = new Matrix(M.R, M.C, false);
			for (int i = 0; i < M.R; i++)
			{
				for (int j = 0; j < M.C; j++)
				{
					ret[i, j] = d * M[i, j];
				}
			}
			return ret;
		}

		public static Matrix operator *(Matrix M, double d)
		{
			return d * M;
		}

		public static Matrix operator /(Matrix M, double d)
		{
			return (1 / d * M);
		}

		/// <summary>
		/// Metodo che implementa il prodotto matriciale tra due matrici, il metodo potrebbe lanciare un'eccezione nel caso in cui le dimensioni delle due matrici non ammetto un
		/// prodotto tra la loro. 
		/// Poiche il metodo è di tipo non statico, il suo richiamo deve avvenire su una matrice che viene resa parallela al parametro chiamato: 
		/// ad esempio X.Multiply(A,B) --> prodotto matriciale tra A e B che il quale risultato X = A * B
		/// </summary>
		/// <param name="A">Matrice che funge da primo operando del prodotto matriciale.</param>
		/// <param name="B">Matrice che funge da secondo operado del prodotto matriciale.</param>
		/// <exception cref="ArgumentException">Eccezione lanciata nel caso in cui non sia possibile compiere il prodotto 
		/// tra il primo operando, sulla base delle sue dimenisoni, ed il secondo operando (e viceversa).</exception>
		public void Multiply(Matrix A, Matrix B)
		{
			Matrix m = this;
			//La moltiplicazione di matrici è definita se e solo se...
			if (A.C != B.R || m.R != A.R || m.C != B.C)
			{
				throw new ArgumentException("(Matrix operator *): Le dimensioni delle due matrici non sono compatibili col prodotto matriciale.");
			}
			// Clears the target because every branch below accumulates with +=.
			m.Reset();
			//Se almeno una delle due matrici è di tipo sparse --> metodo di ottimimizzazione specifico
			if (A.sparse && B.isVector)
				foreach (var MX in A.MDict)
				{
					foreach (var M in MX.Value)
					{
						m[M.Key, 0] += M.Value * B[MX.Key, 0];
					}
				}
			else if (A.sparse && !B.sparse)
				foreach (var MX in A.MDict)
				{
					foreach (var M in MX.Value)
					{
						for (int j = 0; j < B.C; j++)
						{
							m[M.Key, j] += M.Value * B.M[MX.Key, j];
						}
					}
				}
			else if (!A.sparse && B.sparse)
				foreach (var MX in B.MDict)
				{
					foreach (var M in MX.Value)
					{
						for (int i = 0; i < A.R; i++)
						{
							m[i, MX.Key] += A.M[i, M.Key] * M.Value;
						}
					}
				}
			else if (A.sparse && B.sparse)
			{
				// Transposing B makes its rows addressable by key, so that each stored A(r, k)
				// meets only B's stored row k.
				var BT = (~B);
				foreach (var MX in A.MDict)
				{
					foreach (var M in MX.Value)
					{
						if (BT.MDict.ContainsKey(MX.Key))
							foreach (var MX2 in BT.MDict[MX.Key])
							{
								m[M.Key, MX2.Key] += M.Value * MX2.Value;
							}
					}
				}
			}
			else
			{
				if (!(A.sparse || B.sparse))
				{
					for (int i = 0; i < A.R; i++)
					{
						for (int j = 0; j < B.C; j++)
						{
							for (int k = 0; k < A.C; k++)
							{
								m.M[i, j] += A.M[i, k] * B.M[k, j];
							}
						}
					}
				}
				else
				{
					for (int i = 0; i < A.R; i++)
					{
						for (int j = 0; j < B.C; j++)
						{
							for (int k = 0; k < A.C; k++)
							{
								m[i, j] += A[i, k] * B[k, j];
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Metodo che calcola il prodotto di a per b.
		/// </summary>
		/// <param name="a">Rappresenta il primo operando del prodotto.</param>
		/// <param name="b">Rappresenta il secondo operando del prodotto.</param>
		/// <returns>Il prodotto di a per b rappresentato da una matrice di R (ottenuto come prodotto riga per colonna) righe e C (ottenuto come prodotto riga per colonna) colonne.</returns>
		public static Matrix operator *(Matrix A, Matrix B)
		{
			Matrix res = new Matrix(A.R, B.C, false);
			res.Multiply(A, B);
			return res;
		}

		public void Add(Matrix B, double fact = 1)
		{
			if (fact == 1)
			{
				for (int i = 0; i < R; i++)
				{
					for (int j = 0; j < C; j++)
					{
						M[i, j] += B.M[i, j];
					}
				}
			}
			else
			{
				for (int i = 0; i < R; i++)
				{
					for (int j = 0; j < C; j++)
					{
						M[i, j] += B.M[i, j] * fact;
					}
				}
			}
		}

		public void Subtract(Matrix A, Matrix B)
		{
			for (int i = 0; i < R; i++)
			{
				for (int j = 0; j < C; j++)
				{
					M[i, j] = A.M[i, j] - B.M[i, j];
				}
			}
		}

		public void Subtract(Matrix B, double fact = 1)
		{
			if (fact == 1)
			{
				for (int i = 0; i < R; i++)
				{
					for (int j = 0; j < C; j++)
					{
						M[i, j] -= B.M[i, j];
					}
				}
			}
			else
			{
				for (int i = 0; i < R; i++)
				{
					for (int j = 0; j < C; j++)
					{
						M[i, j] -= B.M[i, j] * fact;
					}
				}
			}
		}

		public void Multiply(double fact = 1)
		{
			if (fact != 1)
			{
				for (int i = 0; i < R; i++)
				{
					for (int j = 0; j < C; j++)
					{
						M[i, j] *= fact;
					}
				}
			}
		}

		/// <summary>
		/// Metodo che calcola la somma (il risultato dell'addizione) tra due matrici sommando gli elementi delle due matrici aventi indici omologhi.
		/// </summary>
		/// <param name="A">Matrice che funge da primo addendo dell'addizione.</param>
		/// <param name="B">Matrice che funge da secondo addendo dell'addizione.</param>
		/// <returns>Matrice risultato dell'addizione tra le matrici A e B.</returns>
		/// <exception cref="ArgumentException">Eccezione lanciata nel caso in cui le due matrici non abbiano dimensioni coerenti con l'operazione di addizione tra matrici 
		/// (le matrici devono avere lo stesso numero di righe e colonne).</exception>
		public static Matrix operator +(Matrix A, Matrix B)
		{
			Matrix C = new Matrix(A.R, A.C, false);
			if (A.R != B.R || A.C != B.C)
			{
				throw new ArgumentException("(Matrix operator +): Le dimensioni delle due matrici con sono compatibili con l'operazione di addizione tra matrici.");
			}
			for (int i = 0; i < A.R; i++)
			{
				for (int j = 0; j < A.C; j++)
				{
					C[i, j] = A[i, j] + B[i, j];
				}
			}
			return C;
		}

		/// <summary>
		/// Metodo che calcola la differenza (il risultato della sottrazione) tra due matrici sottraendo alle componenti della matrice minuendo 
		/// le componenti della matrice sottraendo aventi indici omologhi.
		/// </summary>
		/// <param name="A">Matrice che funge da minuendo nella sottrazione.</param>
		/// <param name="B">Matrice che funge da sottraendo nella sottrazione.</param>
		/// <returns>Matrice risultato della sottrazione tra le matrici A e B.</returns>
		/// <exception cref="ArgumentException">Eccezione lanciata nel caso in cui le due matrici non abbiano dimensioni coerenti con l'operazione di sottrazione tra matrici 
		/// (le matrici devono avere lo stesso numero di righe e colonne).</exception>
		public static Matrix operator -(Matrix A, Matrix B)
		{
			Matrix R = new Matrix(A.R, A.C, false);
			if (A.R != B.R || A.C != B.C)
			{
				throw new ArgumentException("(Matrix operator -): Le dimensioni delle due matrici con sono compatibili con l'operazione di addizione tra matrici.");
			}
			for (int i = 0; i < A.R; i++)
			{
				for (int j = 0; j < A.C; j++)
				{
					R.M[i, j] = A[i, j] - B[i, j];
				}
			}
			return R;
		}

		/// <summary>
		/// Overloading dell'operazione di esponenziazione ^ sulle matrici.
		/// </summary>
		/// <param name="A">Matrice che rappresenta la base della potenza.</param>
		/// <param name="esp">Esponente della potenza:
		/// <para>-1 per l'esponente -1 --> eleva la matrice base ad esponente -1 e ottiene l'inversa della matrice base (metodo delegato);</para>
		/// <para>2 per l'esponente 2 --> eleva la matrice base al quadrato <=> moltiplica la matrice per se stessa.</para></param>
		/// <returns>La matrice risultante dall'operazione di potenza, nel caso di esponente -1, la matrice rappresenta l'inversa 
		/// della matrice base, nel caso di esponente 2, la matrice rappresenta il quadrato della matrice base.</returns>
		/// <exception cref="ArgumentException">Il metodo potrebbe lanciare un'eccezione nel caso in cui la matrice base non sia quadrata, ad esempio con 
		/// matrice quadrata con determinante nullo oppure con esponente diverso da -1 e 2.</exception>
		public static Matrix operator ^(Matrix A, int esp)
		{
			Matrix risultato;
			switch (esp)
			{
				case -1:
					risultato = A.Inverse();
					break;
				case 2:
					try
					{
						risultato = A * A;
					}
					catch (ArgumentException e)
					{
						throw new ArgumentException("(Matrix operator ^): Non può effettuarsi il quadrato di una matrice non quadrata.\n[" + e.Message + "]");
					}
					break;
				default:
					throw new ArgumentException(String.Format("(Matrix operator ^): L'Esponente {0} non ammesso.", esp));
			}
			return risultato;
		}

		/// <summary>
		/// Metodo che calcola il quadrato di un punto.
		/// </summary>
		/// <param name="p">Punto di cui calcolare il quadrato.</param>
		/// <returns>Matrice quadrata del punto.</returns>
		public static Matrix square(Point3d p)
		{
			//Uso a fini limitativi solo per p3D.
			Matrix M = new Matrix(3, 3, false);
			M[0, 0] = p.x * p.x;
			M[0, 1] = M[1, 0] = p.x * p.y;
			M[0, 2] = M[2, 0] = p.x * p.z;
			M[1, 1] = p.y * p.y;
			M[1, 2] = M[2, 1] = p.y * p.z;
			M[2, 2] = p.z * p.z;
			return M;
		}

		/// <summary>
		/// Metodo che calcola il quadrato dell'inverso di un punto.
		/// </summary>
		/// <param name="p">Punto di cui calcolare il quadrato dell'inverso.</param>
		/// <returns>Matrice quadrata dell'inverso di un punto.</returns>
		public static Matrix Isquare(Point3d p)
		{
			//Uso a fini limitativi solo per p3D.
			Matrix M = new Matrix(3, 3, false);
			M[0, 0] = 1 - p.x * p.x;
			M[0, 1] = M[1, 0] = -p.x * p.y;
			M[0, 2] = M[2, 0] = -p.x * p.z;
			M[1, 1] = 1 - p.y * p.y;
			M[1, 2] = M[2, 1] = -p.y * p.z;
			M[2, 2] = 1 - p.z * p.z;
			return M;
		}

		public void Transpose()
		{
			if (sparse)
			{
				var m = new Matrix(C, R, true);
				foreach (var MT in MDict)
				{
					foreach (var M in MT.Value)
					{
						m[MT.Key, M.Key] = M.Value;
					}
				}
				MDict = m.MDict;
			}
			else
			{
				var m = new Matrix(C, R);
				for (int i = 0; i < R; i++)
				{
					for (int j = 0; j < C; j++)
					{
						m[j, i] = M[i, j];
					}
				}
				M = m.M;
			}
			int r = R;
			R = C;
			C = r;
		}

		public static Matrix operator ~(Matrix A)
		{
			if (A.sparse)
			{
				var m = new Matrix(A.C, A.R, true);
				foreach (var MT in A.MDict)
				{
					foreach (var M in MT.Value)
					{
						m[MT.Key, M.Key] = M.Value;
					}
				}
				return m;
			}
			else
			{
				var m = new Matrix(A.C, A.R);
				for (int i = 0; i < A.R; i++)
				{
					for (int j = 0; j < A.C; j++)
					{
						m[j, i] = A[i, j];
					}
				}
				return m;
			}
		}

		public static Matrix operator ^(Matrix v1, Matrix v2)
		{
			if (v1.isVector3 && v2.isVector3)
			{
				double v1x = v1[0, 0];
				double v1y = v1[1, 0];
				double v1z = v1[2, 0];

				double v2x = v2[0, 0];
				double v2y = v2[1, 0];
				double v2z = v2[2, 0];
				Matrix prod = new Matrix(3, 1, false)
				{
					[0, 0] = v1y * v2z - v2y * v1z,
					[1, 0] = v2x * v1z - v1x * v2z,
					[2, 0] = v1x * v2y - v2x * v1y
				};
				return prod;
			}
			return null;
		}

		public static double operator %(Matrix v1, Matrix v2)
		{
			if (v1.R == v2.R && v1.C == v2.C && v2.C == 1)
			{
				double sum = 0;
				for (int i = 0; i < v1.R; i++)
					sum += v1.M[i, 0] * v2.M[i, 0];
				return sum;
			}
			return 0;
		}

		public static double operator %(Matrix v1, Point3d v2)
		{
			if (v1.isVector3)
			{
				double sum = 0;
				for (int i = 0; i < v1.R; i++)
					sum += v1.M[i, 0] * v2[i];
				return sum;
			}
			return 0;
		}

		public static explicit operator Matrix(Point3d v) => ToMatrix(v);

		public static Matrix ToMatrix(Point3d p)
		{
			Matrix m = new Matrix(3, 1, false);
			if (!(p is null))
			{
				m[0, 0] = p.x;
				m[1, 0] = p.y;
				m[2, 0] = p.z;
			}
			return m;
		}

		public static Matrix I(int N)
		{
			Matrix m = new Matrix(N, N, false);
			for (int i = 0; i < N; i++)
				m.M[i, i] = 1;
			return m;
		}

		/// <summary>
		/// Metodo che trasforma una matrice M in una matrice diagonale superiore, entro un intero di tolleranza 
		/// numerica NCifre(rispetto all'ordine di grandezza del Max elemento presente nella matrice).
		/// </summary>
		/// <param name="M">Matrice da rendere diagonale superiore.</param>
		/// <param name="NCifre">Numero intero di tolleranza per cui considerare nullo ciascun elemento di M.</param>
		public static Matrix ToSymm(Matrix M, int NCifre)
		{
			Matrix M1 = null;
			if (M.R == M.C)
			{
				M1 = new Matrix(M.R, M.C, true);
				for (int i = 0; i < M.R; i++)
					for (int j = i; j < M.C; j++)
						if (M[i, j] != 0)
							M1[i, j] = M[i, j];
				M1.RemoveZero(NCifre);
			}
			return M1;
		}

		/// <summary>
		/// Builds a rotation whose columns are I, J, K, only if the three vectors are unit length,
		/// mutually orthogonal within 1e-4 and right-handed. Otherwise it returns the 3x3 identity.
		/// </summary>
		public static Matrix Q(Point3d I, Point3d J, Point3d K)
		{
			if (I.DotProduct(I) < 0.9999 || J.DotProduct(J) < 0.9999 || K.DotProduct(K) < 0.9999 ||
				Math.Abs(I.DotProduct(J)) > Eps4 || Math.Abs(I.DotProduct(K)) > Eps4 || Math.Abs(J.DotProduct(K)) > Eps4 ||
				I.CrossProduct(J).DotProduct(K) < 0.9999 || J.CrossProduct(K).DotProduct(I) < 0.9999 || K.CrossProduct(I).DotProduct(J) < 0.9999)
				return Matrix.I(3);
			return new Matrix(new double[,] { { I.x, J.x, K.x }, { I.y, J.y, K.y }, { I.z, J.z, K.z } });
		}

		public static Matrix Copy(Matrix A)
		{
			if (A == null)
				return null;
			else if (A.sparse)
			{
				Matrix m = new Matrix(A.R, A.C, true);
				foreach (var A1 in A.MDict)
				{
					foreach (var A2 in A1.Value)
					{
						m[A2.Key, A1.Key] = A2.Value;
					}
				}
				return m;
			}
			else
				return new Matrix(A);
		}

		/// <summary>
		/// Shared kernel for Dot and DoubleDot. B is walked by its sparse columns, and for each
		/// nonzero B[i,j] column i of A is added into result column j. With sym set, only rows k
		/// &lt;= j are accumulated.
		/// </summary>
		static Matrix Dot(bool sym, Matrix A, Matrix B)
		{
			// Near-zero entries of B are pruned first, so that they produce no work and no
			// spurious entries in the sparse result.
			B.RemoveZero();
			var Bdic = B.MDict;
			var res = new Matrix(A.R, B.C, true);
			Matrix a;
			foreach (var j in Bdic)
			{
				foreach (var i in j.Value)
				{
					a = A.Extract(0, i.Key, A.R, 1);
					if (sym)
					{
						for (int k = 0; k <= j.Key; k++)
						{
							if (a[k, 0] != 0)
							{
								// With sym set, every coefficient is written to (k, j), so only
								// the upper triangle is filled.
								if (i.Value == 1)
									res[k, j.Key] += a[k, 0];
								else
									res[k, j.Key] += i.Value * a[k, 0];
							}
						}
					}
					else
					{
						if (i.Value != 1)
							a *= i.Value;
						res.AddMatrix(0, j.Key, a);
					}
				}
			}
			return res;
		}
		public static Matrix Dot(Matrix A, Matrix B)
		{
			if (!B.sparse) return null;
			if (A.C != B.R) return null;
			return Dot(false, A, B);
		}
		public static Matrix DoubleDot(Matrix A, Matrix B)
		{
			if (!B.sparse) return null;
			if (A.C != B.R) return null;
			if (A.R != A.C) return null;
			// Computes B' A B in two passes. The first gives A*B, its transpose is taken, and the
			// symmetric pass then multiplies by B keeping only the k <= j entries. A must be
			// square.
			return Dot(true, ~Dot(false, A, B), B);
		}
		/// <summary>
		/// Keeps only entries whose AfferenceMatrix has N &gt; 0, compacting them in order.
		/// UncutMatrix reverses this and leaves zeros at the dropped positions.
		/// </summary>
		public static Matrix CutMatrix(Matrix source, List<AfferenceMatrix> Aff)
		{
			var ret = new Matrix(Aff.Count(a => a.N > 0), 1, false);
			int i = 0, j = 0;
			foreach (var a in Aff)
			{
				if (a.N > 0)
					ret[i++, 0] = source[j, 0];
				j++;
			}
			return ret;
		}
		public static Matrix UncutMatrix(Matrix source, List<AfferenceMatrix> Aff)
		{
			var ret = new Matrix(Aff.Count, 1, false);
			int i = 0, j = 0;
			foreach (var a in Aff)
			{
				if (a.N > 0)
					ret[j, 0] = source[i++, 0];
				j++;
			}
			return ret;
		}
		public void AddToVector(MatrixManager.Vector v)
		{
			for (int i = 0; i < R; i++)
				v[i] += M[i, 0];
		}

		public void PrintToFile(string path = null)
		{

		}
		/// <summary>
		/// Metodo a cui il chiamante può passare la posizione esatta in cui aggiungere una nuova matrice alla calling matrix. L'add si basa
		/// semplicemente sul sommare 
		/// </summary>
		/// <param name="r">Riga della matrice in cui iniziare ad aggiungere A.</param>
		/// <param name="c">Colonna della matrice in cui iniziare ad aggiungere A.</param>
		/// <param name="A">Matrice da aggiungere nella posizione indicata dalla riga e dalla colonna.</param>
		public void AddMatrix(int r, int c, Matrix A)
		{
			// The block must fit entirely inside the matrix starting at (r, c). Values are added,
			// not assigned, and zero entries are skipped so that sparse targets do not gain empty
			// cells.
			if (r >= R || r < 0 || c >= C || c < 0 || r + A.R > R || c + A.C > C)
			{
				throw new ArgumentOutOfRangeException("(Matrix.AddMatrix): Non è possibile aggiungere la matrice.");
			}
			for (int i = 0; i < A.R; i++)
			{
				for (int j = 0; j < A.C; j++)
				{
					if (A[i, j] != 0)
						this[(r + i), (c + j)] += A[i, j];
				}
			}
		}

		public void AddMatrix(int r, int c, double[] A)
		{
			if (r >= R || r < 0 || c >= C || c < 0 || r + A.Length > R || c + 1 > C)
				throw new ArgumentOutOfRangeException("(Matrix.AddMatrix): Non è possibile aggiungere la matrice.");

			for (int i = 0; i < A.Length; i++)
			{
				if (A[i] != 0)
					this[(r + i), c] += A[i];
			}
		}

		/// <summary>
		/// Same bounds rule as AddMatrix, but this one overwrites. Zeros are written too, so a
		/// sparse target gains stored zeros.
		/// </summary>
		public void SostMatrix(int r, int c, Matrix A)
		{
			if (r >= R || r < 0 || c >= C || c < 0 || r + A.R > R || c + A.C > C)
			{
				throw new ArgumentOutOfRangeException("(Matrix.SostMatrix): Non è possibile sostituire la matrice.");
			}
			for (int i = 0; i < A.R; i++)
			{
				for (int j = 0; j < A.C; j++)
				{
					this[r + i, c + j] = A[i, j];
				}
			}
		}

		/// <summary>
		/// Metodo che calcola il determinante di una matrice quadrata mediante un oggetto di classe LUDomposition 
		/// e viene usato il metodo Det() di tale classe.
		/// </summary>
		/// <returns>Determinante della matrice a.</returns>
		public double Det()
		{
			return new LUDecomposition(this).Det();
		}

		public Matrix Solve(Matrix B)
		{
			return new LUDecomposition(this).Solve(B);
		}

		public Matrix Inverse()
		{
			Matrix inverse;
			if (R == C)
			{
				try
				{
					inverse = Solve(I(R));
				}
				catch (ArgumentException e)
				{
					throw new ArgumentException("(Matrix.Inverse): Errore nell'inversione della matrice.\n[" + e.Message + "]");
				}
			}
			else
			{
				throw new ArgumentException("(Matrix.Inverse): Non si può invertire una matrice non quadrata.");
			}
			return inverse;
		}

		/// <summary>
		/// Metodo che permette di estrarre una sotto Matrice da una calling Matrix. Il metodo dovrà passare la posizione iniziale e le dimensioni di dove 
		/// iniziare ad estrarre le componenti della calling matrix utili alla Sottomatrice.
		/// </summary>
		/// <param name="r">Indice della prima riga della calling matrix da cui iniziare ad estrarre le componenti partendo dall'alto verso il basso e 
		/// da sinistra verso destra fino a riempire le dimensioni della SottoMatrice.</param>
		/// <param name="c">Indice della prima colonna della calling matrix da cui iniziare ad estrarre le componenti partendo dall'alto verso il basso e 
		/// da sinistra verso destra fino a riempire le dimensioni della SottoMatrice.</param>
		/// <param name="nr">Numero di righe che deve possedere la sottomatrice.</param>
		/// <param name="nc">Numero di colonne che deve possedere la sottomatrice.</param>
		/// <returns>Sotto Matrice di dimensioni nr per nc. Rettangolo di componeti della calling matrix che hanno come primo elemento 
		/// l'elemento posto all'indice (r, c).</returns>
		/// <exception cref="ArgumentException">Eccezione di lanciata per parametri non corretti a causa del  non corretto uso del metodo.</exception>
		public Matrix Extract(int r, int c, int nr, int nc)
		{
			// It always returns a dense matrix, even when the source is sparse.
			if (r + nr > R || c + nc > C || nr < 1 || nc < 1 || r < 0 || c < 0 || r >= R || c >= C)
			{
				throw new ArgumentException("(Matrix.Extract): Parametri non corretti.");
			}

			Matrix sotto = new Matrix(nr, nc, false);
			for (int i = 0; i < nr; i++)
			{
				for (int j = 0; j < nc; j++)
				{
					sotto[i, j] = this[r + i, c + j];
				}
			}
			return sotto;
		}

		public Point3d ToPoint3d()
		{
			Point3d v;
			if (R == 3 && C == 1)
			{
				v = new Point3d(this[0, 0], this[1, 0], this[2, 0]);
			}
			else
			{
				throw new ArgumentException("(Matrix.ToPoint3d): La matrice non può essere convertita in un vettore.");
			}
			return v;
		}

		public static Matrix FromPoint3d(Point3d p) => new Matrix(3, 1, false) { [0, 0] = p.x, [1,0] = p.y, [2,0] = p.z };
		public static Point3d ToPoint3d(Matrix p) => new Point3d(p[0, 0], p[1, 0], p[2, 0]);

		/// <summary>
		/// Metodo che calcola e restituisce il prodotto vettoriale tra un vettore e un'altro vettore, nel caso in cui almeno uno dei due non è un vettore allora 
		/// viene sollevata una eccezione.
		/// </summary>
		/// <param name="m">Altro vettore da moltiplicare con il chiamante del metodo.</param>
		/// <returns>Thr prodotto vettoriale tra this e m.</returns>
		/// <exception cref="ArgumentException">Eccezione lanciata dal metodo nel caso in cui almeno uno dei due non è un vettore a 3 componenti.</exception>
		public Matrix CrossProductVector(Matrix m)
		{
			if (!isVector3 || !m.isVector3)
			{
				throw new ArgumentException("(Matrix.CrossProductVector): Impossibile eseguire il prodotto vettoriale perchè almeno una delle due matrici non è un vettore colonna di 3 componenti.");
			}
			Point3d v1 = this.ToPoint3d();
			Point3d v2 = m.ToPoint3d();
			return FromPoint3d(v1.CrossProduct(v2));
		}

		public bool isVector => R > 0 && C == 1;
		public bool isVector3 => R == 3 && C == 1;

		/// <summary>
		/// Metodo che restituisce un vettore (un array) a partire dai primi di C elementi di una matrice.
		/// </summary>
		/// <returns>Vettore ottenuto dalla matrice.</returns>
		/// <exception cref="ArgumentException">Eccezione lanciata nel caso in cui non sia possibile ridurre la matrice ad un vettore.</exception>
		public double[] ToArray()
		{
			if (C > 1)
			{
				throw new ArgumentException("(Matrix.ToArray): non è un array ma una matrice.");
			}
			double[] v = new double[R];
			for (int i = 0; i < R; i++)
			{
				v[i] = this[i, 0];
			}
			return v;
		}

		/// <summary>
		/// Metodo che calcola e restituisce gli autovalori/autovettori di una matrice.
		/// </summary>
		/// <returns>Matrice bidimensionale delle prime due righe: nella prima riga sono posti gli autovalori, nella seconda riga le relative 
		/// componenti dell'autovettore.</returns>
		/// <exception cref="ArgumentException">Eccezione lanciata nel caso in cui la matrice non sia quadrata.</exception>
		public Matrix[] EigenProblem()
		{
			Matrix[] ris = new Matrix[2];
			if (R != C)
			{
				throw new ArgumentException("(Matrix.EigenProblem): La matrice non è quadrata.");
			}
			EigenvalueDecomposition ed = new EigenvalueDecomposition(this);
			ris[0] = ed.GetD();
			ris[1] = ed.GetV();
			return ris;
		}

		/// <summary>
		/// Metodo che calcola e restituisce gli autovalori/autovettori di una matrice ricondotta alla forma generalizzata del 
		/// problema: |Q*K*Q - omega * M| * x = 0.
		/// </summary>
		/// <param name="B">Matrice che ricondotta alla forma generale del problema: |Q*K*Q - omega * B| * x = 0 viene utilizzata per 
		/// rappresentare la matrice B, mentre la calling matrix rappresenta la matrice K del problema: |Q*K*Q - omega * B| * x = 0</param>
		/// <returns>Array di matrici le cui posizioni indicano: in ris[0] la Matrice diagonale di tutti gli autovalori in ordine decrescente della pulsazione, 
		/// in ris[1] la Matrice diagonale degli autovettori riordinata con lo stesso indice degli autovalori.</returns>
		/// <exception cref="ArgumentException">Eccezione lanciata nel caso in cui la matrice non abbia dimensioni compatibili con la calling matrix o 
		/// la matrice B non sia compatibile col metodo EigenProblem..</exception>
		public Matrix[] GeneralizedEigenProblem(Matrix B)
		{
			// Reduces K x = w B x to a standard problem. B is diagonalised, and its eigenvectors
			// are scaled by 1/sqrt(eigenvalue) so that Q'BQ = I. Then Q'KQ is solved, and the
			// eigenvectors are mapped back through Q. B must be positive definite.
			Matrix[] risultato = new Matrix[2];
			if (R != B.R || C != B.C)
			{
				throw new ArgumentException("(Matrix.GeneralizedEigenProblem): Le matrici non hanno dimensioni compatibili.");
			}
			Matrix[] GeneralizedEigen;
			try
			{
				GeneralizedEigen = B.EigenProblem();
			}
			catch (ArgumentException e)
			{
				throw new ArgumentException("(Matrix.GeneralizedEigenProblem): Si è verificato il seguente problema nella determinazione degli autovalori/autovettori della matrice parametro:" +
						"\n[" + e.Message + "]");
			}
			Matrix NORM = new Matrix(R, C, false);
			for (int i = 0; i < B.R; i++)
			{
				// A zero or negative eigenvalue of B would make the square root fail or divide by
				// zero, so it is rejected here.
				if (GeneralizedEigen[0][i, i] <= 0)
				{
					throw new ArgumentException("(Matrix.GeneralizedEigenProblem): La matrice passata come argomento non è definita positiva.");
				}
				NORM[i, i] = 1 / Math.Sqrt(GeneralizedEigen[0][i, i]);
			}
			Matrix Q = GeneralizedEigen[1] * NORM;
			Matrix P = ~Q * this * Q;
			Matrix[] solution;
			try
			{
				solution = P.EigenProblem();
			}
			catch (ArgumentException e)
			{
				throw new ArgumentException("(Matrix.GeneralizedEigenProblem): Si è verificato il seguente problema nella determinazione degli autovalori/autovettori:" +
						"\n[" + e.Message + "]");
			}
			risultato[0] = solution[0]; //Sono gli autovalori
			// The eigenvectors of the reduced problem live in the Q basis. Multiplying by Q =
			// V*NORM brings them back to the original coordinates.
			risultato[1] = GeneralizedEigen[1] * NORM * solution[1]; //Sono a[idx] le colonne della matrice degli autovettori!!
			return risultato;
		}

		/// <summary>
		/// Dense subspace iteration for the n lowest modes, with B as mass. It uses a dense LU of
		/// the calling matrix instead of UMFPACK. A mode counts as converged when its eigenvalue
		/// change is below 1e-6 relative to its own order of magnitude.
		/// </summary>
		public Matrix[] SubSpaceIteration(Matrix B, int n)
		{
			bool iter;
			Matrix[] res = new Matrix[2];
			System.Random r = new System.Random(0);
			// Same subspace size rule as SubSpaceIteration2: min(n + 8, 2n) columns, with no cap
			// on the total.
			int N = n + 8 < 2 * n ? n + 8 : 2 * n;
			double[,] U = new double[R, N];
			for (int i = 0; i < R; i++)
				for (int j = 0; j < N; j++)
					U[i, j] = r.NextDouble() * 2 - 1;
			Matrix U_t = new Matrix(U), U_t1, Y, P, Q, WRK, H;
			LUDecomposition lud = new LUDecomposition(this);
			Matrix[] H_W = new Matrix[2];
			H_W[0] = new Matrix(N, N);

			int count = 0;
			double[] Lam_t, Lam_t1;
			double err, err1 = 1;
			do
			{
				count++;
				System.Console.WriteLine("Ancora un'altra iterazione.");
				U_t1 = new Matrix(U_t);
				Lam_t1 = new Matrix(H_W[0]).SortMatrix();

				Y = new Matrix(R, N);
				WRK = B * U_t1;
				for (int i = 0; i < N; i++)
				{
					H = lud.Solve(WRK.Extract(0, i, R, 1));
					Y.AddMatrix(0, i, H);
				}
				P = ~Y * this * Y;
				Q = ~Y * B * Y;
				H_W = P.GeneralizedEigenProblem(Q);
				U_t = Y * H_W[1];
				iter = false;
				Lam_t = new Matrix(H_W[0]).SortMatrix();
				err = 0;
				for (int i = 0; i < n; i++)
				{
					err += Math.Abs(Lam_t1[i] - Lam_t[i]);
					// The threshold scales with each eigenvalue. For example, Lam = 350 gives
					// floor(log10) = 2, so changes above 1e-4 force another pass. At the first
					// pass Lam_t1 is 0, so Log10(0) is negative infinity and the threshold becomes
					// 0.
					if (Math.Abs(Lam_t1[i] - Lam_t[i]) > Math.Pow(10, -6 + Math.Floor(Math.Log10(Math.Abs(Lam_t1[i])))))
					{
						iter = true;
						break;
					}
				}
				if (count == 1)
					err1 = err;
				// The error is only normalised for the progress event. Convergence is decided by
				// the per-mode test above.
				err = err / err1;
				ValueGraphErrorEvent_RaiseEvent(count, err);
			} while (iter);
			res[0] = H_W[0];
			res[1] = U_t;
			for (int i = 0; i < N - 1; i++)
				for (int j = i + 1; j < N; j++)
					if (res[0][i, i] > res[0][j, j])
					{
						err = res[0][i, i];
						res[0][i, i] = res[0][j, j];
						res[0][j, j] = err;
						WRK = res[1].Extract(0, i, R, 1);
						res[1].SostMatrix(0, i, res[1].Extract(0, j, R, 1));
						res[1].SostMatrix(0, j, WRK);
					}
			res[0] = res[0].Extract(0, 0, n, n);
			res[1] = res[1].Extract(0, 0, R, n);
			return res;
		}

		/// <summary>
		/// Sparse subspace iteration for the n lowest modes. K supplies the column-compressed
		/// arrays that UMFPACK factorizes once before the loop. The calling matrix is used as the
		/// stiffness in the projected problem, and B is the mass. The loop stops once the summed
		/// eigenvalue change, as a percentage of the first iteration's change, is no more than
		/// tollerance.
		/// </summary>
		public Matrix[] SubSpaceIteration2(Matrix B, int n, int Ntot, SparseMatrix K, double tollerance)
		{
			bool iter;
			Matrix[] res = new Matrix[2];
			// A fixed seed makes the random starting subspace, and so the iteration count and
			// progress curve, repeatable from run to run.
			System.Random r = new System.Random(0);
			// The subspace holds min(n + 8, 2n) vectors, which speeds convergence of the n wanted
			// modes. For example, n = 3 gives 6 vectors and n = 20 gives 28. It is then capped at
			// Ntot.
			int N = n + 8 < 2 * n ? n + 8 : 2 * n;
			if (N > Ntot) N = Ntot;
			double[,] U = new double[R, N];
			for (int i = 0; i < R; i++)
				for (int j = 0; j < N; j++)
					U[i, j] = r.NextDouble() * 2 - 1;
			Matrix U_t = new Matrix(U), U_t1, YS, P, Q, WRK;
			Ap = K.Ap;
			Ai = K.Ai;
			Ax = K.Ax;
			// The Control and Info arrays must exist before the symbolic step, and the symbolic
			// handle must exist before the numeric step. All three run once, so every column solve
			// in the loop reuses the same factors.
			InitializeControl();
			SymbolicFactorization();
			NumericFactorization();
			// Solve writes into this reused buffer. AddMatrix copies its values into YS before the
			// next solve overwrites it.
			double[] b = new double[this.N];
			Matrix[] H_W = new Matrix[2];
			H_W[0] = new Matrix(N, N);

			int count = 0;
			double[] Lam_t, Lam_t1;
			double swapValue, err2, err1 = 1;
			do
			{
				count++;
				U_t1 = new Matrix(U_t);
				// The sorted eigenvalues of the previous pass. On the first pass H_W[0] is all
				// zeros, so the first error equals the sum of the new eigenvalues.
				Lam_t1 = new Matrix(H_W[0]).SortMatrix();

				YS = new Matrix(R, N);
				WRK = B * U_t1;
				for (int i = 0; i < N; i++)
				{
					var wSub = WRK.Extract(0, i, R, 1);
					Solve(wSub.ToArray(), ref b);
					YS.AddMatrix(0, i, b);
				}
				P = ~YS * this * YS;
				Q = ~YS * B * YS;
				H_W = P.GeneralizedEigenProblem(Q);
				U_t = YS * H_W[1];
				Lam_t = new Matrix(H_W[0]).SortMatrix();
				err2 = 0;
				for (int i = 0; i < n; i++)
				{
					err2 += Math.Abs(Lam_t1[i] - Lam_t[i]);
				}
				// The first pass's summed change becomes the reference, so the reported error
				// starts at 100 and falls toward zero. If that first sum is zero, the division
				// gives NaN or infinity.
				if (count == 1)
					err1 = err2;
				err2 = err2/err1 *100.0;
				ValueGraphErrorEvent_RaiseEvent(count, err2);
				iter = err2 > tollerance;
			} while (iter);
			res[0] = H_W[0];
			res[1] = U_t;
			// Selection-style swap that puts eigenvalues in ascending order and moves each
			// eigenvector column with its eigenvalue. Only the first n are kept afterwards, so
			// these are the lowest modes.
			for (int i = 0; i < N - 1; i++)
				for (int j = i + 1; j < N; j++)
					if (res[0][i, i] > res[0][j, j])
					{
						swapValue = res[0][i, i];
						res[0][i, i] = res[0][j, j];
						res[0][j, j] = swapValue;
						WRK = res[1].Extract(0, i, R, 1);
						res[1].SostMatrix(0, i, res[1].Extract(0, j, R, 1));
						res[1].SostMatrix(0, j, WRK);
					}
			res[0] = res[0].Extract(0, 0, n, n);
			res[1] = res[1].Extract(0, 0, R, n);
			return res;
		}

		/// <summary>
		/// Funzione che calcola il modulo di un vettore.
		/// </summary>
		/// <returns>Modulo del vettore.</returns>
		public double Mod()
		{
			double somma = 0;
			for (int i = 0; i < R; i++)
			{
				for (int j = 0; j < C; j++)
				{
					somma += this[i, j] * this[i, j];
				}
			}
			return Math.Sqrt(somma);
		}

		/// <summary>
		/// Metodo che mette a zero tutti gli elementi della matrice
		/// </summary>
		public void Erase()
		{
			if (!sparse)
			{
				for (int i = 0; i < R; i++)
					for (int j = 0; j < C; j++)
						this[i, j] = 0;
			}
			else
				MDict.Clear();
		}

		/// <summary>
		/// Metod a cui si può passare una matrice da affiancare sulla destra del chiamante.
		/// </summary>
		/// <param name="A">Matrice da agganciare al chiamamente sulla destra.</param>
		/// <returns>Matrice affiancata a destra di A.</returns>
		public Matrix Attach(Matrix A)
		{
			// Joins A to the right of this matrix. Both must have the same number of rows.
			if (A == null)
				return new Matrix(this);//se A è null ritornerà una copia della matrice chiamante
			if (R != A.R)
				throw new ArgumentException("(Matrix.Attach): La matrice passata come parametro deve avere lo stesso numero di righe della matrice da cui viene richiamato il metodo");
			Matrix M = new Matrix(R, C + A.C, false);
			M.AddMatrix(0, 0, this);
			M.AddMatrix(0, C, A);
			return M;
		}
		/// <summary>
		/// Metodo che restituisce il numero di elementi effettivi della matrice.
		/// </summary>
		/// <returns>Numero di elementi effettivi</returns>
		public int Elements()
		{
			if (sparse)
				return MDict.Sum(o => o.Value.Count);
			// -1 means dense storage, where the element count does not apply.
			return -1;
		}
		/// <summary>
		/// Metodo che mette a zero tutti gli elementi della matrice che sono inferiori ad una certa tolleranza.
		/// </summary>
		public void RemoveZero()
		{
			// Uses toll, a threshold relative to the largest entry, to drop cells that are
			// numerically zero.
			if (sparse)
			{
				var eps = toll;
				var T = new List<System.Tuple<ushort, ushort>>();
				Dictionary<ushort, double> mm;
				foreach (var j in MDict)
					foreach (var i in j.Value)
					{
						if (System.Math.Abs(i.Value) < eps)
							T.Add(System.Tuple.Create(j.Key, i.Key));
					}
				// Keys are collected first and removed afterwards, because a dictionary cannot be
				// modified while it is being enumerated. A column left empty is removed as well.
				foreach (var t in T)
				{
					MDict.TryGetValue(t.Item1, out mm);
					mm.Remove(t.Item2);
					if (mm.Count == 0)
						MDict.Remove(t.Item1);
				}
			}
		}
		/// <summary>
		/// Metodo che mette a zero tutti gli elementi della matrice che sono inferiori ad una certa tolleranza. La tolleranza è inteso come numero di cifre decimali da mantenere basandosi sull'ordine di grandezza dell'elemento maggiore della matrice.
		/// </summary>
		public void RemoveZero(int NCifre)
		{
			// The tolerance keeps NCifre significant digits relative to the largest magnitude. For
			// example, max 2500 with NCifre 8 gives eps = 10^(3 - 8 + 1) = 1e-4. Sparse cells
			// below eps are removed, and dense cells are set to zero. NCifre <= 0 or an all-zero
			// matrix leaves everything unchanged.
			if (sparse && NCifre > 0)
			{
				double Eps = 0;
				double val;
				foreach (var j in MDict)
					foreach (var i in j.Value)
					{
						val = System.Math.Abs(i.Value);
						if (val > Eps)
							Eps = val;
					}
				if (Eps > 0)
				{
					var eps = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(Eps)) - NCifre + 1);
					var T = new List<System.Tuple<ushort, ushort>>();
					Dictionary<ushort, double> mm;
					foreach (var j in MDict)
						foreach (var i in j.Value)
						{
							if (System.Math.Abs(i.Value) < eps)
								T.Add(System.Tuple.Create(j.Key, i.Key));
						}
					foreach (var t in T)
					{
						MDict.TryGetValue(t.Item1, out mm);
						mm.Remove(t.Item2);
						if (mm.Count == 0)
							MDict.Remove(t.Item1);
					}
				}
			}
			else if (!sparse && NCifre > 0)
			{
				double Eps = 0;
				for (int i = 0; i < R; i++)
					for (int j = 0; j < C; j++)
					{
						double k = System.Math.Abs(this[i, j]);
						if (k > Eps)
							Eps = k;
					}
				if (Eps > 0)
				{
					double eps = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(Eps)) - NCifre + 1);
					for (int i = 0; i < R; i++)
						for (int j = 0; j < C; j++)
							if (System.Math.Abs(this[i, j]) < eps)
								this[i, j] = 0;
				}
			}
		}

		/// <summary>
		/// Metodo che elimina dalla calling matrix una tabella di righe e colonne di cui viene passato un array da questo metodo.
		/// </summary>
		/// <returns>Calling matrix rivista.</returns>
		public Matrix CutAndSew(params int[] rc)
		{
			// Each of these checks returns null instead of throwing: non-square input, removing
			// every row, duplicate indices, or indices out of range.
			if (R != C)
				return null;
			if (rc.Length >= R)
				return null;
			for (int i = 0; i < rc.Length - 1; i++)
				for (int j = i + 1; j < rc.Length; j++)
					if (rc[i] == rc[j])
						return null;
			for (int i = 0; i < rc.Length; i++)
				if (rc[i] < 0 || rc[i] >= R)
					return null;
			// The same indices are removed from both rows and columns, so the result stays square
			// with size R minus the number removed.
			var prLt = new List<int>();
			for (int i = 0; i < rc.Length; i++)
				prLt.Add(rc[i]);
			prLt.Sort();
			var MF = new Matrix(R - prLt.Count, R - prLt.Count);
			int ii = 0;
			for (int i = 0; i < R; i++)
			{
				if (!prLt.Contains(i))
				{
					int jj = 0;
					for (int j = 0; j < C; j++)
					{
						if (!prLt.Contains(j))
						{
							MF[ii, jj] = this[i, j];
							jj++;
						}
					}
					ii++;
				}
			}
			return MF;
		}

		public Matrix CutAndSew(List<int> c)
		{
			return CutAndSew(c.ToArray());
		}

		/// <summary>
		/// Builds the compressed-column arrays UMFPACK expects from the sparse dictionary. Ap has
		/// R+1 column pointers, and Ai/Ax hold the row indices and values. Within each column, row
		/// indices are in ascending order. It returns null for dense or
		/// non-square matrices.
		/// </summary>
		public Tuple<int[], int[], double[]> UmfpackArrays()
		{
			if (sparse && R == C)
			{
				// Elements counts every stored cell, including explicit zeros, so Ai and Ax are
				// sized for all of them.
				int n_vals = Elements();//Numero di valori è dato dalla somma del numero di elementi di ogni singola riga.
				int[] Ap = new int[R + 1];//Sarà inizializzato con valori tutti di zero
				int[] Ai = new int[n_vals];
				double[] Ax = new double[n_vals];
				Ap[0] = 0;
				ushort j;
				Dictionary<ushort, double> MT;
				int kr = 0;
				for (j = 0; j < C; j++)
				{
					if (MDict.TryGetValue(j, out MT))
					{
						// The column pointer is cumulative. For example, if column 0 has 2 entries
						// and column 1 has 3, then Ap = 0, 2, 5. Empty columns repeat the previous
						// pointer.
						Ap[j + 1] = Ap[j] + MT.Count;
						foreach (var mj in MT.OrderBy(o => o.Key))
						{
							Ai[kr] = mj.Key;
							Ax[kr] = mj.Value;
							kr++;
						}
					}
					else
					{
						Ap[j + 1] = Ap[j];
					}
				}
				return Tuple.Create(Ap, Ai, Ax);
			}
			return null;
		}

		public static Matrix ToColumn(double[] a)
		{
			Matrix M = new Matrix(a.Length, 1, false);
			for (int i = 0; i < a.Length; i++)
				M[i, 0] = a[i];
			return M;
		}

		public double MAbs()
		{
			double ris = 0;
			for (int i = 0; i < R; i++)
			{
				for (int j = 0; j < C; j++)
				{
					ris += Math.Abs(this[i, j]);
				}
			}
			return ris;
		}

		/// <summary>
		/// Metodo che restituisce una sottomatrice di elementi della calling matrix a partire dalla riga passata come indice r in compnonenti e 
		/// restituendole tutte nella colonna j0 separate da j1-j0 voci di colonne della calling matrix.
		/// Solo di quell'elemento.
		/// </summary>
		/// <param name="r">Array di righe da cui prendere gli elementi separate dagli j1-j0 elementi sulla stessa riga di eleemnti della calling matrix 
		/// messi in colonna nella matrice da restituire.</param>
		/// <param name="j0">Colonna di partenza da cui estrarre gli elementi della calling matrix.</param>
		/// <param name="j1">Colonna di arrivo da cui estrarre gli elementi della calling matrix.</param>
		/// <exception cref="IndexOutOfRangeException">ECCEZIONE indica che l'indice di partenza della colonna è superiore 
		/// o uguale a quello di arrivo parimenti per le righe.</exception>
		public Matrix GetMatrix(int[] r, int j0, int j1)
		{
			Matrix subMatrix = new Matrix(r.Length, j1 - j0 + 1, false);
			try
			{
				for (int i = 0; i < r.Length; i++)
				{
					for (int j = j0; j <= j1; j++)
					{
						subMatrix[i, j - j0] = this[r[i], j];
					}
				}

			}
			catch (IndexOutOfRangeException)
			{
				throw new IndexOutOfRangeException("(Matrix.GetMatrix): Submatrix indices");
			}
			return subMatrix;
		}

		public double Norma
		{
			get
			{
				double sum = 0;
				for (int i = 0; i < R; i++)
					for (int j = 0; j < C; j++)
						sum += this[i, j] * this[i, j];
				sum = Math.Sqrt(sum);
				return sum;
			}
		}

		public Matrix Normalizza()
		{
			return this / (this.Norma);
		}

		/// <summary>
		/// Metodo che mette a zero tutti gli elementi della matrice.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < R; i++)
			{
				for (int j = 0; j < C; j++)
				{
					this[i, j] = 0.0;
				}
			}
		}

		/// <summary>
		/// Drops to 14 orders of magnitude below the largest absolute entry. For example, max 3.2e5
		/// gives 1e-9. It relies on Max, so it fails on an empty sparse matrix.
		/// </summary>
		public double toll => System.Math.Pow(10, System.Math.Floor(System.Math.Log10(System.Math.Abs(Max()))) - 14);
		public void Set(Matrix other, bool arrotonda = false)
		{
			if (other.R != R || other.C != C)
				throw new IndexOutOfRangeException("(Matrix.Set): Error the number of rows and columns are not equals");
			// With arrotonda set, values whose magnitude is not above the other matrix's toll are
			// skipped. Skipped cells keep their current value; they are not set to zero.
			var eps = arrotonda ? other.toll : 0;
			if (sparse)//Questo matrice rappresenta una vera Sparse Matrix
			{
				for (int i = 0; i < R; i++)
					for (int j = 0; j < C; j++)
					{
						var r0 = other[i, j];
						if (arrotonda)
						{
							if (System.Math.Abs(r0) > eps)
								this[i, j] = r0;
						}
						else
							this[i, j] = r0;
					}
			}
			else if (other.sparse)//quella passata come parametro alla funzione è una sparse
			{
				for (int i = 0; i < R; i++)
					for (int j = 0; j < C; j++)
					{
						var r0 = other[i, j];
						if (arrotonda)
						{
							if (System.Math.Abs(r0) > eps)
								M[i, j] = r0;
						}
						else
							M[i, j] = r0;
					}
			}
			else
			{
				double r0;
				for (int i = 0; i < R; i++)
					for (int j = 0; j < C; j++)
					{
						r0 = other.M[i, j];
						if (arrotonda)
						{
							if (System.Math.Abs(r0) > eps)
								M[i, j] = r0;
						}
						else
							M[i, j] = r0;
					}
			}
		}

		public double Min()
		{
			// Only stored cells are inspected for sparse matrices, so implicit zeros are not taken
			// into account.
			if (sparse)
				return MDict.Values.AsParallel().Min(x => x.Values.Min());
			return M.AsParallel().Cast<double>().Min();
		}
		public double Max(bool abs = true)
		{
			if (sparse)
				if (abs)
					return MDict.Values.AsParallel().Max(x => x.Values.Max(y => Math.Abs(y)));
				else
					return MDict.Values.AsParallel().Max(x => x.Values.Max());
			else
				if (abs)
				return M.AsParallel().Cast<double>().Max(x => Math.Abs(x));
			else
				return M.AsParallel().Cast<double>().Max();
		}
		/// <summary>
		/// Symmetric when the largest entry of the antisymmetric part (A - A')/2 is below
		/// 10^(floor(log10 max) - n). For example, max 1e4 with n = 8 gives a tolerance of 1e-4.
		/// </summary>
		private bool IsSymmetric(int n)
		{
			double max = Max();
			double D = System.Math.Pow(10, -(n - System.Math.Floor(System.Math.Log10(max))));
			return (((this - ~this) * 0.5).Max(true) < D);
		}
		/// <summary>
		/// Returns the diagonal sorted ascending. For non-square matrices it returns R zeros.
		/// </summary>
		private double[] SortMatrix()
		{
			double[] P = new double[R];
			if (R == C)
			{
				for (int i = 0; i < R; i++)
					P[i] = this[i, i];
				Array.Sort(P);
			}
			return P;
		}

		private class SparseCell
		{
			[Serialize("Row")] public int row;
			[Serialize("Col")] public int col;
			[Serialize("Value")] public double value;
		}
		/// <summary>
		/// Sparse matrices write one cell per stored entry. Dense matrices write all R*C values
		/// row-major, and Read expects that same order.
		/// </summary>
		public void Write(ISerializerWriter writer)
		{
			if (sparse)
			{
				foreach (var j in MDict)
				{
					foreach (var i in j.Value)
						writer.Write("SparseCell", new SparseCell() { row = i.Key, col = j.Key, value = i.Value }, false);
				}
			}
			else
				for (int i = 0; i < R; i++)
					for (int j = 0; j < C; j++)
						writer.Write("Value", this[i, j], false);
		}

		/// <summary>
		/// Storage is rebuilt from R, C and sparse, which must already be read. Dense values arrive
		/// row by row, and NR and NC follow that order.
		/// </summary>
		public void Read(ISerializerReader reader)
		{
			//Cleaning data
			int NR = 0;
			// The column counter wraps to 0 and the row advances each time C values have been
			// read.
			int NC = 0;
			M = null;
			MDict = null;
			//Check if dimensions are corrected
			if (R > 0 && C > 0)
			{
				if (sparse)
					MDict = new Dictionary<ushort, Dictionary<ushort, double>>();
				else
					M = new double[R, C];
			}
			else
				throw new IndexOutOfRangeException("(Matrix.Read): Error the numbers of rows and/or columns are not positive");
			//Reading children nodes
			foreach (var v in reader.Children)
			{
				switch (v.Name)
				{
					case "SparseCell":
						SparseCell cel = v.Read<SparseCell>();
						this[cel.row, cel.col] = cel.value;
						break;
					case "Value":
						this[NR, NC] = v.Read<double>();
						NC++;
						if (NC == C)
						{
							NR++;
							NC = 0;
						}
						break;
				}
			}
		}


	}
}
