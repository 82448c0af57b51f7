/*
 * Holds a square sparse matrix in compressed-column form: Ap holds the column pointers, Ai the row
 * indices and Ax the values. It supports assembly, arithmetic, row and column removal, and a
 * UMFPACK direct solve. The sparsity pattern is fixed up front by MapSparseMatrix, either from the
 * Mask's per-column row lists or as a fully dense block; Set, Sum and AddElem then only change
 * values already in that pattern. Solving needs InitializeControl after the arrays are allocated,
 * then SymbolicFactorization, NumericFactorization and Solve in that order, all sharing the native
 * symbolic and numeric handles. Dispose and the finalizer release those handles.
 */
using CSparse.Interop.SuiteSparse.Umfpack; 
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UtilityLibrary;

namespace MatrixManager
{
    public class SparseMatrix : MatrixBase, IDisposable
    {
        /// <summary>
        /// Native UMFPACK handle for the numeric factorization; IntPtr.Zero means none is held. It
        /// is created by NumericFactorization and released by ClearNumeric.
        /// </summary>
        IntPtr numeric;
        /// <summary>
        /// Native UMFPACK handle for the symbolic analysis; NumericFactorization reads it, so it
        /// must be set first.
        /// </summary>
        IntPtr symbolic;
        /// <summary>
        /// UMFPACK control parameters, allocated with 20 slots by Init(n, ne) and filled by
        /// InitializeControl.
        /// </summary>
        double[] _control;
        /// <summary>
        /// Number of columns in use; idx callers and the loops treat the matrix as N by N, and
        /// RemoveColumn and RemoveRow decrement it.
        /// </summary>
        int _N;
        int _NE;
        int[] _Ap; //UMFPACK
        int[] _Ai; 
        double[] _Ax;
        double[] _Info;
        /// <summary>
        /// _n_el counts the live stored entries of Ai and Ax, and SetZero and RemoveColumn are
        /// bounded by it; _n_row and _n_col carry the dimensions between the two passes of
        /// RemoveRC.
        /// </summary>
        int _n_col, _n_row, _n_el;
        /// <summary>
        /// Supplies the per-column row lists that MapSparseMatrix() turns into the pattern.
        /// </summary>
        MaskMatrix _mask = new MaskMatrix();


        public SparseMatrix()
        {
            Init();
        }
        public SparseMatrix(int n)
        {
            Init();
            // Builds a dense n by n pattern, so every position can be written by Set.
            MapSparseMatrix(n, n);
        }
        public SparseMatrix(int n, int m)
        {
            Init();
            MapSparseMatrix(n, m);
        }
        /// <summary>
        /// Runs Dispose so the native handles are released even when Dispose was never called; the
        /// zero checks make the second call return early.
        /// </summary>
        ~SparseMatrix()
        {
            Dispose();
        }
        public void Dispose()
        {
            ClearNumeric();
            ClearSymbolic();
        }
        /// <summary>
        /// Frees the numeric handle and zeroes it, so a later call or a new NumericFactorization
        /// does not free the same handle again.
        /// </summary>
        new void ClearNumeric()
        {
            if (numeric == System.IntPtr.Zero)
                return;
            unsafe
            {
                CSparse.Interop.SuiteSparse.Umfpack.NativeMethods.umfpack_di_free_numeric(ref numeric);
            }
            numeric = System.IntPtr.Zero;
        }
        /// <summary>
        /// Frees the symbolic handle and zeroes it, with the same early return when nothing is
        /// held.
        /// </summary>
        new void ClearSymbolic()
        {
            if (symbolic == System.IntPtr.Zero)
                return;
            unsafe
            {
                CSparse.Interop.SuiteSparse.Umfpack.NativeMethods.umfpack_di_free_symbolic(ref symbolic);
            }
            symbolic = System.IntPtr.Zero;
        }
        /// <summary>
        /// Forward elimination on the first N - BoundaryGdl pivot columns. With a non-empty B it
        /// works on a dense augmented copy, writes the result back into a dense pattern and returns
        /// the reduced right-hand side in B. With an empty B it reduces the stored entries in
        /// place. Pivots that are exactly zero are skipped, and rows are never swapped.
        /// </summary>
        public void gaussianElimination(string name, int BoundaryGdl, ref Vector B)
        {
            // parametro BoundaryGdl = Numero di vincoli e mi permette di calcolare il numero di equazioni dalla quale calcolare griglia e riga... 

            int nEqu = N - BoundaryGdl;
            int nrow;
            int ncol;
            int i;
            int j;
            MatrixBase mX;

            if (B.sz != 0)
            {
                nrow = N;
                ncol = N + 1;
                // Builds the augmented matrix [A | -B]; because -B is stored, the value written
                // back into B is the reduced right-hand side with flipped sign. Example N=2,
                // A=[[2,1],[4,3]], B=[1,1]: multiplier 4/2=2 turns row 1 into [0,1,1], so B comes
                // back as [-1,1].
                mX = new MatrixBase(false, nrow, ncol);

                for (i = 0; i < (nrow); i++)
                    for (j = 0; j < (ncol); j++)
                        if (j == (ncol - 1))
                            mX.Set(i, j, -B[i]);
                        else
                            mX.Set(i, j, Read(i, j));
                //voglio porre a zero il coeff posto alla riga
                for (i = 0; i < nEqu; i++)
                {
                    // A zero pivot leaves the rows below untouched, since dividing by it would
                    // give infinities.
                    if (mX.Read(i, i) != 0)
                        for (int k = (i + 1); k < nrow; k++)
                        {
                            double multiplier = (mX.Read(k, i) / mX.Read(i, i));
                            for (j = i; j < (mX.Ncol); j++)
                            {
                                double aij = (mX.Read(k, j) - multiplier * mX.Read(i, j));
                                // Results below 1e-8 in magnitude are snapped to zero so rounding
                                // leftovers under the pivot read as exact zeros.
                                if (Math.Abs(aij) < 0.00000001)
                                    aij = 0;
                                mX.Set(k, j, aij);
                            }
                        }

                }

                // Elimination creates fill-in that Set cannot store outside the pattern, so a
                // sparse matrix is first remapped to the full N by N pattern; that remap
                // reallocates Ap, Ai and Ax and also the Info and control arrays.
                if (NE < N * N)
                    MapSparseMatrix(N, N);
                SetZero();

                for (i = 0; i < (nrow); i++)
                    for (j = 0; j < (ncol); j++)
                        if (j == (ncol - 1))
                            B[i] = (mX.Read(i, j));
                        else
                            Set(i, j, mX.Read(i, j));

            }
            else
            {
                // In-place elimination on the stored entries: writes go through Set, so fill-in at
                // positions missing from the pattern is not kept.
                for (i = 0; i < nEqu; i++)
                    for (int l = (i + 1); l < N; l++)
                    {
                        if (Read(i, i) != 0)
                        {
                            double fact = Read(l, i) / Read(i, i);
                            for (j = i; j < N; j++)
                                Set(l, j, (Read(l, j) - fact * Read(i, j)));
                        }
                    }
            }

        }

        /// <summary>
        /// UMFPACK status and statistics array filled by the factorization and solve calls; Info[0]
        /// is the status that NumericFactorization returns.
        /// </summary>
        public double[] Info
        {
            get { return _Info; }
        }
        /// <summary>
        /// Column pointers: the entries of column j sit at indices Ap[j] to Ap[j+1]-1 of Ai and Ax;
        /// length N+1 with Ap[0]=0.
        /// </summary>
        public int[] Ap
        {
            get { return _Ap; }
            set { _Ap = value; }
        }
        /// <summary>
        /// Row index of each stored entry, parallel to Ax.
        /// </summary>
        public int[] Ai
        {
            get { return _Ai; }
            set { _Ai = value; }
        }
        public double[] Ax
        {
            get { return _Ax; }
            set { _Ax = value; }
        }
        public MaskMatrix Mask
        {
            get { return _mask; }
            set { _mask = value; }
        }

        public int NE
        {
            get { return _NE; }
            set { _NE = value; }
        }
        public int N 
        {
            get { return _N; }
            set { _N = value; }
        }
        /// <summary>
        /// Resets the dimension counters only; the arrays and native handles are kept.
        /// </summary>
        public void Init()
        {
            _N = 0;
            _n_row = 0;
            _n_col = 0;
            _n_el = 0;
        }
        /// <summary>
        /// Overwrites an existing entry found by idx; a position outside the pattern is left as it
        /// is and no entry is added.
        /// </summary>
        public override void Set(int i, int j, double a)
        {
            int k = idx(i, j);
            if (k != -1)                    //Se l'elemento e' presente
            {
                _Ax[k] = a;                 //cambio il valore 
                return;
            }
            k = idx(i, j);
        }
        /// <summary>
        /// Adds a to the stored entry at (i,j); positions outside the pattern are ignored.
        /// </summary>
        public void Sum(int i, int j, double a)
        {
            int k = idx(i, j);
            if (k != -1)
            {
                Ax[k] = Ax[k] + a;          // sommatoria    
                return;
            }
        }
        /// <summary>
        /// Adds value*Ki[k] to each stored value of the first N columns. Ki must follow the same
        /// storage order as Ax, with at least Ap[N] elements.
        /// </summary>
        public void SumMatrixKi(double[] Ki, double value)
        {
            for (int j = 0; j < N; j++)
            {
                int first = GetAp(j);
                int last = GetAp(j + 1);

                for (int k =first; k < last; k++)
                {
                    Ax[k]+=value*Ki[k] ;
                }
            }
           
        }
        /// <summary>
        /// Adds value times the other matrix by matching row indices column by column; entries of
        /// other whose row is absent from this pattern are dropped. Each column compares every pair
        /// of entries, so cost grows with the product of the two column lengths.
        /// </summary>
        public void SumMatrix(SparseMatrix other, double value)
        {
            for (int j = 0; j < N; j++)
            {
                int first = GetAp(j);
                int last = GetAp(j + 1);
                int first_o = other. GetAp(j);
                int last_o = other.GetAp(j + 1);
                for (int k = first; k < last; k++)
                {
                    for (int k_o = first_o; k_o < last_o; k_o++)
                    {
                        if (GetAi(k) == other.GetAi(k_o))
                        {
                            Ax[k] += value * other.GetAx(k_o);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Linear search of column j for row i; returns the storage index or -1. Example:
        /// Ap=[0,2,3] and Ai=[0,1,1]. idx(1,0) scans k=0..1 and returns 1, while idx(0,1) scans
        /// only k=2 and returns -1.
        /// </summary>
        public override int idx(int i, int j)
        {
            for (int k = GetAp(j); k < GetAp(j + 1); k++)
            {
                if (GetAi(k) == i)
                    return k;
            }
            return -1;
        }

        public int GetAp(int n)
        {
            return Ap[n];
        }
        public int GetAi(int n)
        {
            return Ai[n];
        }
        public double GetAx(int n)
        {
            return Ax[n];
        }
        public void SetAp(int n, int a)
        {
            Ap[n] = a;
            return;
        }
        public void SetAi(int n, int a)
        {
            Ai[n] = a;
            return;
        }
        /// <summary>
        /// Zeroes the values but keeps the pattern; bounded by _n_el, which RemoveColumn and
        /// RemoveRow shrink.
        /// </summary>
        public void SetZero()
        {
            for (int j = 0; j < _n_el; j++)
            {
                _Ax[j] = 0;
            }
        }
        /// <summary>
        /// Assembly helper that adds v at (r1,r2) and, when off-diagonal, also at (r2,r1), building
        /// a symmetric result. A zero v is skipped, and positions outside the pattern are ignored.
        /// </summary>
        public void AddElem(int r1, int r2, double v)     // per costruire la matrice sparsa in SparseMatrix.cs
        {
            if (v != 0)
            {
                int k = idx(r1, r2);
                if (k != -1)
                {
                    _Ax[k] += v;
                }
                else
                {
                    k = idx(r1, r2);
                }
                if (r1 != r2) //attenzione!!!!!
                {
                    k = idx(r2, r1);
                    if (k != -1)
                        _Ax[k] += v;
                    else
                    {
                        k = idx(r1, r2);
                    }
                }
            }
        }


        /* USED IN QUASI STATIC ANALYSIS*/
        /*---------------------UMFPACK------------------------------- */
        public bool SymbolicFactorization()
        {
            // Frees any previous analysis first so repeated calls do not leave an old handle
            // behind.
            ClearSymbolic();
            // Analyses the pattern of the N by N matrix and returns true when UMFPACK reports
            // status 0; _control must already be filled by InitializeControl.
            return NativeMethods.umfpack_di_symbolic(N, N, Ap, Ai, Ax, out symbolic, _control, _Info) == 0;
        }

        public int NumericFactorization()
        {
            ClearNumeric();
            // Factorizes the current values using the symbolic handle, so SymbolicFactorization
            // must have run on the same pattern. The returned Info[0] is UMFPACK's status, with 0
            // meaning success.
            NativeMethods.umfpack_di_numeric(Ap, Ai, Ax, symbolic, out numeric, _control, _Info);
            return (int)_Info[0];
        }

        public void Solve(double[] b, ref double[] x)
        {
            // Solves A x = b (system 0) with the stored numeric factorization; x must already have
            // N elements and receives the solution.
            NativeMethods.umfpack_di_solve(0, Ap, Ai, Ax, x, b, numeric, _control, _Info);
        }
        /*--------------------------------------------------------- */

        public int FindLability(ref int type, ref int id, ref int gdl_loc)
        {
            // Always returns 0 and leaves the ref arguments unchanged.
            return 0;
        }


        /// <summary>
        /// Absent positions read as 0, so callers can treat the matrix as dense.
        /// </summary>
        public override double Read(int i, int j)
        {
            int t;
            if ((t = idx(i, j)) == -1)               //Se l'elemento non e' presente
                return 0.0;                         //lo considero zero 
            else
                return (_Ax[t]);
        }
        /// <summary>
        /// Reads by storage index, not by matrix position.
        /// </summary>
        public double Read(int n)
        {
            return _Ax[n];
        }

        /// <summary>
        /// Same column search as idx, but on the fields directly.
        /// </summary>
        private int uidx(int i, int j)
        {
            for (int k = _Ap[j]; k < _Ap[j + 1]; k++)
            {
                if (_Ai[k] == i)
                    return k;
            }
            return -1;

        }
        public int GetnRow(int i)
        {
            return _Ai[i];
        }

        /// <summary>
        /// Finds the column holding storage index i by walking Ap from column 0 until Ap[k+1] &gt;
        /// i. Example: Ap=[0,2,5] with i=3 stops at k=1. Needs i &lt; Ap[N].
        /// </summary>
        public int GetnCol(int i)
        {
            int k = 0;
            while (_Ap[k + 1] <= i)
            {
                k++;

            }
            return k;
        }

        /// <summary>
        /// Deletes the columns, then the rows, listed in x from position nDof_DispAnalysis on.
        /// Indices are 1-based and must be ascending, because x[..+i]-i-1 converts to 0-based and
        /// subtracts the i deletions already made. Example: values 3 and 5 remove index 2, then
        /// index 3 (originally 4).
        /// </summary>
        public bool RemoveRC(int[] x, int nx, int nDof_DispAnalysis)
        {
            int nDofDisp = nDof_DispAnalysis;
            for (int i = 0; i < nx; i++)
                RemoveColumn(x[nDofDisp + i] - i - 1);
            // Columns are done: record the column count for RemoveRow, then reset _N to the row
            // count so RemoveRow decrements rows.
            _n_col = _N;
            _N = _n_row;
            for (int i = 0; i < (nx); i++)
                RemoveRow(x[nDofDisp + i] - i - 1);
            _n_row = _N;
            return true;
        }
        /// <summary>
        /// Same two passes for x starting at index 0. nrow and ncol are value parameters, so
        /// assigning them only feeds the RemoveRow calls and the caller never sees it. This
        /// overload updates N and NE rather than _n_el.
        /// </summary>
        public bool RemoveRC(int[] x, int nx, int nrow, int ncol)
        {
            for (int i = 0; i < nx; i++)
                RemoveColumn(x[i] - i - 1);
            ncol = N;
            N = nrow;
            for (int i = 0; i < (nx); i++)
                RemoveRow(x[i] - i - 1, ncol);
            nrow = N;
            return true;
        }

        /// <summary>
        /// Deletes one row from every column in a single pass. kd counts the entries removed so
        /// far, and each kept entry moves down by kd. Row indices must be ascending within each
        /// column.
        /// </summary>
        private void RemoveRow(int row, int ncol)
        {
            int r;
            int l;
            int kd;
            bool f;

            kd = 0;
            for (int i = 0; i < ncol; i++)
            {
                l = _Ap[i];
                r = GetAi(l + kd);
                f = false;

                // Copies entries with rows up to the deleted one; on hitting it, every later
                // column pointer drops by one.
                while ((r <= row) && (l < Ap[i + 1]))
                {
                    if (r == row)
                    {
                        f = true;
                        for (int n = i; n < _N; n++)
                            _Ap[n + 1]--;
                    }
                    else
                    {
                        _Ai[l] = _Ai[l + kd];
                        _Ax[l] = _Ax[l + kd];
                    }
                    l++;
                    r = _Ai[l + kd];
                }
                if (f == true)
                    kd++;
                // Moves the rest of the column down and lowers their row indices by one, since
                // they lie below the deleted row.
                if ((l < _Ap[i + 1] && f == false) || (l <= _Ap[i + 1] && f == true))
                {
                    for (int j = l - Convert.ToInt16(f); j < _Ap[i + 1]; j++)
                    {
                        _Ai[j] = _Ai[j + kd] - 1;
                        _Ax[j] = _Ax[j + kd];
                    }
                }
            }
            N--;
            NE = NE - kd;
        }


        /// <summary>
        /// Deletes a column by sliding the later entries left by s, its entry count, and rebasing
        /// the later pointers. Example: Ap=[0,2,5,6] with col=1 gives s=3, so entry 5 moves to 2
        /// and Ap starts [0,2,3] with N now 2.
        /// </summary>
        public void RemoveColumn(int col)
        {
            //DeleteColumn
            int s = _Ap[col + 1] - _Ap[col];
            for (int i = _Ap[col + 1]; i < _n_el; ++i)
            {
                _Ai[i - s] = _Ai[i];
                _Ax[i - s] = _Ax[i];
            }
            for (int i = col; i < _N; ++i)
                _Ap[i] = _Ap[i + 1] - s;
            _N--;
            _n_el -= s;
        }


        /// <summary>
        /// Same single-pass row deletion as the overload above, walking _n_col columns and
        /// shrinking _n_el by the number of entries removed.
        /// </summary>
        public void RemoveRow(int row)
        {
            int r;
            int l;
            int kd;
            bool f;

            kd = 0;
            for (int i = 0; i < _n_col; i++)
            {
                l = _Ap[i];
                r = _Ai[l + kd];
                f = false;

                while ((r <= row) && (l < _Ap[i + 1]))
                {
                    if (r == row)
                    {
                        f = true;
                        for (int n = i; n < _N; n++)
                            _Ap[n + 1]--;
                    }
                    else
                    {
                        _Ai[l] = _Ai[l + kd];
                        _Ax[l] = _Ax[l + kd];
                    }
                    l++;
                    r = _Ai[l + kd];
                }
                if (f == true)
                    kd++;
                if ((l < _Ap[i + 1] && f == false) || (l <= _Ap[i + 1] && f == true))
                {
                    for (int j = l - Convert.ToInt16(f); j < _Ap[i + 1]; j++)
                    {
                        _Ai[j] = _Ai[j + kd] - 1;
                        _Ax[j] = _Ax[j + kd];
                    }
                }
            }
            _N--;
            _n_el -= kd;
        }


        /// <summary>
        /// Loads UMFPACK defaults into _control, then overrides slot 5; the override must follow
        /// the defaults call or it would be overwritten. _control is allocated by Init(n, ne), so
        /// this call must come after it.
        /// </summary>
        public void InitializeControl()
        {
            unsafe
            {
                NativeMethods.umfpack_di_defaults(_control);
            }
            _control[5] = 3.0;
        }

        public int Get_N()
        {
            return _N;
        }
        /// <summary>
        /// Allocates empty compressed-column arrays for n columns and ne entries; Ap starts all
        /// zero until MapSparseMatrix fills it. Info and control are sized 90 and 20, as UMFPACK
        /// expects.
        /// </summary>
        public void Init(int n, int ne)

        {
            _N = n;//Numero righe matrice A
            _n_row = n;
            _NE = ne;
            Ap = new int[n + 1];
            Ai = new int[ne];
            Ax = new double[ne];
            _Info = new double[90];
            _control = new double[20];
            _n_el = ne;
        }

        public void PrintToFileApAi()
        {

        }

        /// <summary>
        /// Writes the dense N by N view, each value followed by ';' and each row ended by a space
        /// and a newline, overwriting any existing file.
        /// </summary>
        public override void PrintToFile(string path = null)
        {
            List<string> aString = new List<string>();

            // Since + binds tighter than ??, a given path is used as is; only a null path falls
            // back to Mfull.txt in the Personal folder.
            string MpathFull = path??Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Mfull.txt";


            StreamWriter fs = new StreamWriter(MpathFull, false);
            for (int i = 0; i < this.N; i++)
            {
                for (int j = 0; j < this.N; j++)
                    fs.Write(Convert.ToString(this.Read(i, j)) + ";");
                fs.WriteLine(" ");

            }
             fs.Flush();
 
            fs.Close();

        }

        /// <summary>
        /// Builds the pattern from Mask: column i gets the row indices of Mask.columnRowMatrix[i]
        /// in list order, and NE is their total. Example: lists [[0,1],[1]] give Ap=[0,2,3] and
        /// Ai=[0,1,1].
        /// </summary>
        public bool MapSparseMatrix()   //populations
        {
            //Initilize Sparse Matrix dimension
            int dimensionSparseOfColumn = 0;

            List<List<int>> listRowColOfColumn = Mask.columnRowMatrix;
            for (int i = 0; i < this.Mask.Gdl; i++)
            {
                dimensionSparseOfColumn = dimensionSparseOfColumn + listRowColOfColumn[i].Count;
            }

            // n = nÂ° of rows
            // NE = Number of non-0 elements and it's used for initializing AP and AI array
            Init(Mask.Gdl, dimensionSparseOfColumn);
            
            //Initilization inside
            SetZero();
            int count = 0; // How many
            for (int i = 0; i < Mask.Gdl; i++)
            {
                List<int> rowIndexesOfCurrentColumn = listRowColOfColumn[i];
                foreach (int row in rowIndexesOfCurrentColumn)
                {
                    SetAi(count++, row);
                }
                // Ap[i+1] takes the running count, so each column ends where the next begins.
                SetAp(i + 1, count);
            }
            return true;

        }

        /// <summary>
        /// Dense pattern in which each of the m columns holds all rows 0..n-1, n*m entries in all.
        /// Example n=m=2: Ai=[0,1,0,1], Ap=[0,2,4].
        /// </summary>
        bool MapSparseMatrix(int n, int m)
        {
            // Calculating the dimension of phi matrix where there aren't only blocks 
            //Initilize the dimension of SapmatrixPhi
            Init(n, n * m);

            //Initilization inside
            SetZero();

            int count = 0;
            for (int j = 0; j < m; j++)
            {
                for (int i = 0; i < n; i++)
                {
                    SetAi(count++, i);
                }
                SetAp(j + 1, count);
            }

            return true;
        }

        /// <summary>
        /// Returns A v, or null when v's size differs from N. Works column by column: column i
        /// scatters Ax*v[i] into the result at each stored row, so no row lookup is needed.
        /// </summary>
        public Vector MultiplyVector(Vector v)  // for Vmaximum in Phi in Quasi static analysis
        {
            Vector r = null;
            
            if (N != v.sz)
                return r;

            r = new Vector(N);

            for (int i = 0; i < N; i++)
            {
                int j;
                int f = Ap[i];      //Inizi y of first no-zero elements of column i

                for (j = f; j < Ap[i + 1]; j++)         //for each not null element of column i 
                {
                    r.Add(GetAi(j), (GetAx(j) * v.Get(i)));
                    //prodotto tra Aij e la colonna che tengo fissa
                }
            }
            return r;
        }
    }
}
