using System;
using System.Collections.Generic;
using UtilityLibrary.Tipi;
using UtilityLibrary;
using UtilityLibrary.CSML;
using System.Threading.Tasks;

namespace MatrixManager
{
    /// <summary>
    /// Classe utilizzata per la gestione del sistema lineare mediante libreria umfpack
    /// </summary>
    public class LinearSystem
    {
        /// <summary>
        /// Matrice di massa
        /// </summary>
        public SparseMatrix M = null;
        /// <summary>
        /// Matrice di smorzamento
        /// </summary>
        public SparseMatrix C = null;
        /// <summary>
        /// Matrice di non linearità
        /// </summary>
        public SparseMatrix deltaC = null;
        /// <summary>
        /// Matrice di rigidezza
        /// </summary>
        public SparseMatrix K = null;
        /// <summary>
        /// Copy of the stiffness values taken by TransientInitialize, one entry per stored element
        /// of K, in the same order as K.Ax.
        /// </summary>
        public double[] Ki = null;
        /// <summary>
        /// Vettore dei termini noti
        /// </summary>
        public Vector b = null;
        /// <summary>
        /// Vettore delle incognite
        /// </summary>
        public Vector x = null;
        /// <summary>
        /// Blocco K12 (gdl liberi - gdl imposti)
        /// </summary>
        public SparseVector[] K12;
        /// <summary>
        /// Blocco K21 (gdl imposti - gdl liberi)
        /// </summary>
        public SparseVector[] K21;
        /// <summary>
        /// Blocco K22 (gdl imposti)
        /// </summary>
        public UtilityLibrary.CSML.Matrix K22;
        /// <summary>
        /// Tipo di analisi
        /// </summary>
        public UtilityLibrary.Tipi.TypeOfLoadTypeEnum TypeAnalysis;
        /// <summary>
        /// Per-dof flags, allocated with length N by TransientInitialize.
        /// </summary>
        public bool[] Ex;
        public bool[] Ey;
        public bool[] Ez;
        /// <summary>
        /// Fixed length of 30 entries, independent of N.
        /// </summary>
        public double[] MasterDisp = new double[30];
        public double[] MasterForce = new double[30];
        /// <summary>
        /// metodo che all'interno della matrice delle afferenze di gdl 
        ///(che ha tanteriga quanti gdl)salva un afferenza per certo gdl
        ///solo definite coincide con il nodo
        /// </summary>
        /// 
        public AfferenceMatrix MasterGdl = new AfferenceMatrix();
        /// <summary>
        /// Rilascia i blocchi K12, K21 e K22
        /// </summary>
        public void disposeK()
        {
            // Only drops the references; K itself and its factorization are untouched.
            K12 = null;
            K21 = null;
            K22 = null;
        }
        /// <summary>
        /// Metodo che serve a mettere nel vettore dei termini noti
        /// </summary>
        /// <param name="i"></param>
        /// <param name="val"></param>
        public void SetB(int i, double val)
        {
            b[i] = val;
        }
        /// <summary>
        /// Metodo che serve a mettere nel vettore dei risultati
        /// </summary>
        /// <param name="i"></param>
        /// <param name="val"></param>
        public void SetX(int i, double val)
        {
            x[i] = val;
        }
        /// <summary>
        /// Vettore dei termini noti
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public double GetB(int i)
        {
            return b[i];
        }
        /// <summary>
        /// Vettore dei risultati
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public double GetX(int i)
        {
            return x[i];
        }
        /// <summary>
        /// dimensione K
        /// </summary>
        public int N { get { return K.N; } }
        /// <summary>
        /// quanti elementi ha K
        /// </summary>
        public int NE { get { return K.NE; } }
        /// <summary>
        /// Matrice inizializzata
        /// </summary>

        public MaskMatrix Mask
        {
            get
            {
                return K.Mask;
            }
            set
            {
                K.Mask = value;
            }
        }
        /// <summary>
        /// Index of Ap
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private int GetAp(int index)
        {
            return K.Ap[index];
        }
        /// <summary>
        /// Index of Ai
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private int GetAi(int index)
        {
            return K.Ai[index];
        }
        /// <summary>
        /// Index of Ax
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private double GetAx(int index)
        {
            return K.Ax[index];
        }
        /// <summary>
        /// Set index on Ap
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void SetAp(int index, int value)
        {
            K.Ap[index] = value;
        }
        /// <summary>
        /// Set index on Ai
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void SetAi(int index, int value)
        {
            K.Ai[index] = value;
        }
        /// <summary>
        /// Set index on Ax
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        private void SetAx(int index, double value)
        {
            K.Ax[index] = value;
        }
        /// <summary>
        /// Get n+1 Ap items
        /// </summary>
        /// <returns></returns>
        public int[] GetAp()
        {
            return K.Ap;
        }
        /// <summary>
        /// Get Ai items
        /// </summary>
        /// <returns></returns>
        public int[] GetAi()
        {
            return K.Ai;
        }
        /// <summary>
        /// Somma in b
        /// </summary>
        /// <param name="i"></param>
        /// <param name="val"></param>
        public void Sumb(int i, double val)
        {
            SetB(i, GetB(i) + val);
        }
        /// <summary>
        /// In questo metodo metto a zero il vettore dei termini noti
        /// </summary>
        public void SetZeroLoad()
        {
            // Assumes InitVectors has already run, since b is indexed up to N.
            for (int i = 0; i < N; i++)
            {
                b[i] = 0;
            }
        }
        /// <summary>
        /// In questo metodo metto a zero il vettore degli spostamenti
        /// </summary>
        public void SetZeroDisplacement()
        {
            // Below the size threshold of RunAsParallel a plain loop is used; each index is
            // written by one iteration only, so the parallel form needs no lock.
            if (!DefaultValues.RunAsParallel(N))
            {
                for (int i = 0; i < N; i++)
                {
                    SetX(i, 0);
                }
            }
            else
            {
                Parallel.For(0, N, i =>
                {
                    SetX(i, 0);
                });
            }
        }
        /// <summary>
        /// In questo metodo inizializzio i vettori dei termini noti e delle incognite
        /// </summary>
        public void InitVectors()
        {
            // Both vectors are sized on K, so K must be set before this call, and any earlier b
            // and x values are discarded.
            b = new Vector(N);
            x = new Vector(N);
        }
        /// <summary>
        /// Symbolic factorization 
        /// </summary>
        /// <returns></returns>
        public bool SymbolicFactorization()
        {
            // The control settings are reset before the symbolic step, unlike
            // symbolicFactorization, which calls the factorization directly.
            K.InitializeControl();

            return K.SymbolicFactorization();
        }
        public LinearSystem()
        {
        }
        /// <summary>
        /// messages goes here
        /// </summary>
        public List<string> messages = new List<string>();
        public void Clear()
        {
        }
        /// <summary>
        /// mettere il valore in val alla riga i e colonna j
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        /// <param name="val"></param>
        public void Set(int i, int j, double val)
        {
            // Writes only into positions already present in the sparsity pattern; a missing (i, j)
            // is silently ignored.
            int k = idx(i, j);
            if (k != -1)
            {
                SetAx(k, val);
            }
        }
        /// <summary>
        /// Lettura di un elemento alla riga i e colonna j
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        public double ReadK(int i, int j)
        {
            int k = idx(i, j);

            if (k != -1)
            {
                return GetAx(k);
            }

            // A position outside the pattern reads as zero.
            return 0;
        }
        /// <summary>
        /// ottenere l'indice in base a riga e colonna
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        /// <returns></returns>
        public int idx(int i, int j)
        {
            //Reads all i elements from column j
            for (int k = GetAp(j); k < GetAp(j + 1); k++)
            {
                //if position at k in Ai matches with i,
                //it is the position in Ax array where is stored the item
                if (GetAi(k) == i)
                {
                    return k;
                }
            }
            // Also returned when column j is empty, that is when Ap[j] equals Ap[j+1].
            return -1;
        }
        /// <summary>
        /// sommare l'elemento se diagonale è il pivot
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        /// <param name="val"></param>
        /// <param name="d"></param>
        private void UpdateK(int i, int j, double val, bool d)
        {
            //Ciò che viene di seguito è un metodo per aggiornare c'è l'elemento nella posizone i e j
            //vado a sommare alla matrice di rigidezza di partenza l'ultima matrice di rigidezza
            int k = idx(i, j);

            if (k != -1)
            {
                // Entries outside the pattern are dropped without notice.
                K.Ax[k] += val;
            }
            // With d false the value is also added at (j, i), mirroring it across the diagonal;
            // when i equals j this adds val twice to the same diagonal entry.
            if (!d)
            {
                k = idx(j, i);

                if (k != -1)
                {
                    K.Ax[k] += val;
                }
            }
        }
        /// <summary>
        /// Somma matrice k diagonale
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        /// <param name="val"></param>
        /// <param name="d"></param>

        private void UpdateK11(int i, int j, double val, bool d)
        {
            // The global dof is split into free and imposed sets. Free-free goes to K,
            // free-imposed goes to K12 and K21, and imposed-imposed goes to the dense K22.
            if (GdlImposed(i) && GdlImposed(j))
            {
                // The row and column indices are each mapped to their own K22 coordinate.
                K22.Set(IndexGdlImposedtoK22(i), IndexGdlImposedtoK22(j), K22.Read(IndexGdlImposedtoK22(i), IndexGdlImposedtoK22(j)) + val);
            }
            else
            {
                int k;
                if (!GdlImposed(i) && !GdlImposed(j))
                {
                    // Global indices are first mapped to the compressed K11 numbering, so K here
                    // holds only the free dofs.
                    k = idx(IndexGlobaltoK11(i), IndexGlobaltoK11(j));

                    if (k != -1)
                    {
                        SetAx(k, GetAx(k) + val);

                    }
                    if (!d)
                    {
                        k = idx(IndexGlobaltoK11(j), IndexGlobaltoK11(i));

                        if (k != -1)
                        {
                            SetAx(k, GetAx(k) + val);
                        }
                    }
                }
                else if (!GdlImposed(i) && GdlImposed(j))
                {
                    // K12 and K21 are stored as one sparse vector per imposed dof, indexed by the
                    // free row.
                    k = K12[IndexGdlImposedtoK22(j)].idx(IndexGlobaltoK11(i));

                    if (k != -1)
                    {
                        K12[IndexGdlImposedtoK22(j)].SetAx(k, K12[IndexGdlImposedtoK22(j)].GetAx(k) + val);

                    }
                    if (!d)
                    {
                        k = K21[IndexGdlImposedtoK22(j)].idx(IndexGlobaltoK11(i));

                        if (k != -1)
                        {
                            K21[IndexGdlImposedtoK22(j)].SetAx(k, K21[IndexGdlImposedtoK22(j)].GetAx(k) + val);
                        }
                    }
                }
                else if (GdlImposed(i) && !GdlImposed(j))
                {
                    k = K21[IndexGdlImposedtoK22(i)].idx(IndexGlobaltoK11(j));

                    if (k != -1)
                    {
                        K21[IndexGdlImposedtoK22(i)].SetAx(k, K21[IndexGdlImposedtoK22(i)].GetAx(k) + val);
                    }
                    if (!d)
                    {
                        k = K12[IndexGdlImposedtoK22(i)].idx(IndexGlobaltoK11(j));

                        if (k != -1)
                        {
                            K12[IndexGdlImposedtoK22(i)].SetAx(k, K12[IndexGdlImposedtoK22(i)].GetAx(k) + val);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// moltiplicazione matrice per vettore
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public Vector MultiplyVector(Vector v)
        {
            Vector ret = null;

            if (N != v.sz)
            {
                return ret;
            }

            ret = new Vector(N);

            //Cycle on columns
            for (int j = 0; j < N; j++)
            {
                // Columns whose multiplier is exactly zero are skipped.
                if (v[j] != 0)
                {
                    int first = GetAp(j);
                    int last = GetAp(j + 1);
                    for (int el = first; el < last; el++)
                    {
                        // The stored row index is used directly, as in idx, which
                        // compares Ai directly.
                        ret.Add(GetAi(el), GetAx(el) * v[j]);
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Setto a zero la matrice mettendo zero nel vettore che contiene i valori degli elementi non nulli
        /// </summary>
        public void SetZero()
        {
            for (int i = 0; i < NE; i++)
            {
                SetAx(i, 0);
            }

        }
        /// <summary>
        /// Soluzione del sistema lineare
        /// </summary>
        /// <returns></returns>
        public int Solve()
        {
            // The solution is written straight into x's backing array, so x must already be sized
            // to N.
            K.Solve(b.theData, ref x.theData);

            // The first Info entry holds the solver status; zero means success, positive values
            // are warnings and negative values are errors.
            short val = Convert.ToInt16(K.Info[0]);

            CheckErrors(val);

            return val;
        }
        /// <summary>
        /// Controllo gli errori
        /// </summary>
        /// <param name="val"></param>
        private void CheckErrors(int val)
        {
            // The message list is rebuilt only on a nonzero status; after a successful solve it
            // still holds whatever the previous failure left there.
            if (val != 0)
            {
                //Clear msg console
                messages.Clear();

                messages.Add("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                messages.Add(string.Empty);
                messages.Add("Error in solving linear system: ");
                switch (val)
                {
                    // Each case appends its text to the "Error in solving linear system" line just
                    // added, so everything appears on a single line.
                    case ((int)ErrorInfoEnum.UMFPACK_WARNING_singular_matrix): messages[messages.Count - 1] += "WARNING_singular matrix"; break;
                    case 2: messages[messages.Count - 1] += "WARNING_determinant underflow"; break;
                    case 3: messages[messages.Count - 1] += "WARNING_determinant overflow"; break;
                    case ((int)ErrorInfoEnum.UMFPACK_ERROR_out_of_memory): messages[messages.Count - 1] += "ERROR_out of memory"; break;
                    case ((int)ErrorInfoEnum.UMFPACK_ERROR_invalid_Numeric_object): messages[messages.Count - 1] += "ERROR_invalid_Numeric_object"; break;
                    case ((int)ErrorInfoEnum.UMFPACK_ERROR_invalid_Symbolic_object): messages[messages.Count - 1] += "ERROR_invalid_Symbolic_object"; break;
                    case ((int)ErrorInfoEnum.UMFPACK_ERROR_argument_missing): messages[messages.Count - 1] += "ERROR_argument_missing"; break;
                    case ((int)ErrorInfoEnum.UMFPACK_ERROR_n_nonpositive): messages[messages.Count - 1] += "ERROR_n_nonpositive"; break;
                    case ((int)ErrorInfoEnum.UMFPACK_ERROR_invalid_matrix): messages[messages.Count - 1] += "ERROR_invalid_matrix"; break;
                    case ((int)ErrorInfoEnum.UMFPACK_ERROR_different_pattern): messages[messages.Count - 1] += "ERROR_different_pattern"; break;
                    case ((int)ErrorInfoEnum.UMFPACK_ERROR_invalid_system): messages[messages.Count - 1] += "ERROR_invalid_system"; break;
                    case ((int)ErrorInfoEnum.UMFPACK_ERROR_invalid_permutation): messages[messages.Count - 1] += "ERROR_invalid_permutation"; break;
                    case ((int)ErrorInfoEnum.UMFPACK_ERROR_internal_error): messages[messages.Count - 1] += "ERROR_internal_error"; break;
                    case ((int)ErrorInfoEnum.UMFPACK_ERROR_file_IO): messages[messages.Count - 1] += "ERROR_file_IO"; break;
                    // A status with no matching case leaves the header line without a description.
                    case -18: messages[messages.Count - 1] += "ERROR_ordering_failed"; break;

                }
                messages.Add("Please check the model and run it again");
                messages.Add(string.Empty);
                messages.Add("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            }
        }

        public int numericFactorization()
        {
            return K.NumericFactorization();
        }

        public bool symbolicFactorization()
        {
            return K.SymbolicFactorization();
        }

        /// <summary>
        /// mettere vettore dei termini noti
        /// </summary>
        /// <param name="v"></param>
        public void SetB(Vector v)
        {
            // Copies only v.sz entries; if v is shorter, the tail of b keeps its old values.
            if (!DefaultValues.RunAsParallel(v.sz))
            {
                for (int i = 0; i < v.sz; i++)
                {
                    SetB(i, v.Get(i));
                }
            }
            else
            {
                Parallel.For(0, v.sz, i =>
                {
                    SetB(i, v.Get(i));
                });
            }
        }
        /// <summary>
        /// mettere vettore delle incognite
        /// </summary>
        /// <param name="v"></param>
        public void SetX(Vector v)
        {
            if (!DefaultValues.RunAsParallel(v.sz))
            {
                for (int i = 0; i < v.sz; i++)
                {
                    SetX(i, v.Get(i));
                }
            }
            else
            {
                Parallel.For(0, v.sz, i =>
                {
                    SetX(i, v.Get(i));
                });
            }
        }

        public Vector GetB()
        {
            Vector v = new Vector(N);
            if (!DefaultValues.RunAsParallel(v.sz))
            {
                for (int i = 0; i < v.sz; i++)
                {
                    v.Set(i, GetB(i));
                }
            }
            else
            {
                Parallel.For(0, v.sz, i =>
                {
                    v.Set(i, GetB(i));
                });
            }
            return v;
        }

        public Vector GetX()
        {
            Vector v = new Vector(N);
            if (!DefaultValues.RunAsParallel(v.sz))
            {
                for (int i = 0; i < v.sz; i++)
                {
                    v.Set(i, GetX(i));
                }
            }
            else
            {
                Parallel.For(0, v.sz, i =>
                {
                    v.Set(i, GetX(i));
                });
            }
            return v;
        }
        /// <summary>
        /// Calcola la somma delle reazioni
        /// </summary>
        /// <param name="DofMatrix"></param>
        /// <param name="PseudoForce"></param>
        /// <returns></returns>
        public double[] ComputeReactionSum(ref double[,] DofMatrix, double PseudoForce)
        {
            double[] ris = new double[3];

            for (int i = 0; i < N; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Each of the three DofMatrix columns projects the load onto one global
                    // direction. For example, b = {2, 3} with DofMatrix rows {1,0,0} and {0,1,0}
                    // and PseudoForce 1 gives {2, 3, 0}.
                    ris[j] += GetB(i) * DofMatrix[i, j] * PseudoForce;
                }
            }

            return ris;
        }
        /// <summary>
        /// Sommare tutti i valori alla riga i e colonna j
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        /// <param name="val"></param>
        public void SumK(int i, int j, double val, bool m)
        {
            if (i == 0 && j == 4)
            {
                Console.WriteLine($"i={i},j={j},val={val}");
            }
            if (j == 0 && i == 4)
            {
                Console.WriteLine($"i={i},j={j},val={val}");
            }

            // NaN and infinite values are only logged; they are still added to the matrix.
            if (double.IsNaN(val))
            {
                EventLoggerAndDebug.Logger.Log($"Warning in LinearSystemUmfpack! Value is NaN at row {i} and column {j}", EventLoggerAndDebug.DebugLevel.Debug);
            }
            else
            {
                if (double.IsInfinity(val))
                {
                    EventLoggerAndDebug.Logger.Log($"Warning in LinearSystemUmfpack! Value is Infinity at row {i} and column {j}", EventLoggerAndDebug.DebugLevel.Debug);
                }
            }

            // Static and dynamic analyses assemble into the full K, while every other analysis
            // type uses the free/imposed split.
            if ((TypeAnalysis == TypeOfLoadTypeEnum.Static) || (TypeAnalysis == TypeOfLoadTypeEnum.Dynamic))
            {
                UpdateK(i, j, val, m);
            }
            else
            {
                UpdateK11(i, j, val, m);
            }
        }
        /// <summary>
        /// Sommo riga i e colonna j
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        /// <param name="val"></param>
        public void SumC(int i, int j, double val, bool m)
        {
            if (double.IsNaN(val))
            {
                EventLoggerAndDebug.Logger.Log($"Warning in LinearSystemUmfpack! Value is NaN at row {i} and column {j}", EventLoggerAndDebug.DebugLevel.Debug);
            }
            else
            {
                if (double.IsInfinity(val))
                {
                    EventLoggerAndDebug.Logger.Log($"Warning in LinearSystemUmfpack! Value is Infinity at row {i} and column {j}", EventLoggerAndDebug.DebugLevel.Debug);
                }
            }

            // The position is looked up in K's pattern, so C must share the same Ap, Ai and Ax
            // layout as K.
            int k = idx(i, j);

            if (k != -1)
            {
                C.Ax[k] += val;
            }
            if (!m)
            {
                k = idx(j, i);

                if (k != -1)
                {
                    C.Ax[k] += val;
                }
            }
        }
        public void PrintToFile(int step = 0, int iteration = 0)
        {

        }
        /// <summary>
        /// Somma dei valori della matrice Ki
        /// </summary>
        /// <param name="value"></param>
        public void SumMatrixKi(double value)
        {
            for (int j = 0; j < N; j++)
            {
                int first = GetAp(j);
                int last = GetAp(j + 1);
                for (int el = first; el < last; el++)
                {
                    // Scales and adds Ki in place.
                    SetAx(el, GetAx(el) + value * Ki[el]);
                }
            }
        }

        public void SumMatrix(SparseMatrix SM, double value)
        {
            K.SumMatrix(SM, value);
        }

        /// <summary>
        /// mi dice se il Gdl imposed in questione è imposto o meno
        /// </summary>
        /// <param name="j"></param>
        /// <returns></returns>
        private bool GdlImposed(int j)
        {
            for (int i = 0; i < MasterGdl.N; i++)
            {
                // Entries in MasterGdl are 1-based, while j is a 0-based global index.
                if (j == (MasterGdl.Read_Gdl(i) - 1))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Index of Gdl imposed to K22
        /// </summary>
        /// <param name="j"></param>
        /// <returns></returns>
        private int IndexGdlImposedtoK22(int j)
        {
            int i = 0;
            int k = 0;
            for (i = 0; i < MasterGdl.N; i++)
            {
                // The position in K22 equals the number of imposed dofs with a lower index. For
                // example, imposed {3, 7} (1-based) maps global 6 to 1.
                if ((MasterGdl.Read_Gdl(i) - 1) < j)
                {
                    k += 1;
                }
            }
            return k;
        }
        /// <summary>
        /// Index of gdl global it passes to k11
        /// </summary>
        /// <param name="j"></param>
        /// <returns></returns>
        public int IndexGlobaltoK11(int j)
        {
            int i = 0;
            int k = j;
            for (i = 0; i < MasterGdl.N; i++)
            {
                // An imposed dof has no K11 index, so the result is -1.
                if (j == (MasterGdl.Read_Gdl(i) - 1))
                {
                    return -1;

                }
                // Each imposed dof before j shifts j down by one. For example, with imposed {2}
                // (1-based), global 3 becomes 2.
                if (j >= (MasterGdl.Read_Gdl(i)))
                {
                    k -= 1;
                }
            }
            return k;
        }
        /// <summary>
        /// Index k11 to global
        /// </summary>
        /// <param name="j"></param>
        /// <returns></returns>
        private int IndexLocalK11ToGlobal(int j)
        {
            int i = 0;
            int k = j;
            for (i = 0; i < MasterGdl.N; i++)
            {
                if (j >= ((MasterGdl.Read_Gdl(i) - 1) - i))
                {
                    k += 1;
                }
            }
            return k;
        }
        /// <summary>
        /// Somma matrice
        /// </summary>
        /// <param name="SM"></param>
        /// <param name="v"></param>
        /// <param name="value"></param>
        /// <param name="i"></param>
        public void SumbDynamic(SparseMatrix SM, Vector v, double value, int i)
        {
            int first = SM.GetAp(i);
            int last = SM.GetAp(i + 1);
            for (int el = first; el < last; el++)
            {
                // Reads row i of SM through its column pointers, so it is correct only when SM is
                // symmetric.
                b[i] += value * SM.GetAx(el) * v.Get(SM.GetAi(el));
            }

        }
        public void SumbModal(int i, SparseMatrix SM)
        {
            int first = SM.GetAp(i);
            int last = SM.GetAp(i + 1);
            for (int el = first; el < last; el++)
            {
                b[i] += SM.GetAx(el) * x[SM.GetAi(el)];
            }
        }
        /// <summary>
        /// Somma dynamic
        /// </summary>
        /// <param name="v"></param>
        /// <param name="value"></param>
        /// <param name="i"></param>
        public void SumbDynamic(Vector v, double value, int i)
        {
            int first = GetAp(i);
            int last = GetAp(i + 1);
            for (int el = first; el < last; el++)
            {

                b[i] += value * Ki[el] * v.Get(GetAi(el));
            }
        }
        /// <summary>
        /// Moltiplicazione matrice per un fattore
        /// </summary>
        /// <param name="factor"></param>
        public void MultiplyA(double factor)
        {
            for (int el = 0; el < NE; el++)
            {
                SetAx(el, GetAx(el) * factor);
            }
        }
        /// <summary>
        /// Sommare ciò che è stato creato con matrice Ki
        /// </summary>
        /// <param name="v"></param>
        /// <param name="value"></param>
        /// <param name="ret"></param>
        public void ProductMatrixKi(Vector v, double value, double[] ret)
        {
            for (int j = 0; j < N; j++)
            {
                int first = GetAp(j);
                int last = GetAp(j + 1);
                for (int el = first; el < last; el++)
                {
                    // Accumulates into ret without clearing it first; the caller must zero ret
                    // beforehand or wants the sum added.
                    ret[j] += value * Ki[el] * v[GetAi(el)];
                }
            }
        }
        public void ProductMatrixK(Vector v, double value, ref double[] ret)
        {
            for (int j = 0; j < N; j++)
            {
                int first = GetAp(j);
                int last = GetAp(j + 1);
                for (int el = first; el < last; el++)
                {
                    ret[j] += value * GetAx(el) * v.Get(GetAi(el));
                }
            }
        }
        /// <summary>
        /// Lettura di un elemento di Ki alla riga i e colonna j
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        public double ReadKi(int i, int j)
        {
            int k = idx(i, j);

            if (k != -1)
            {
                return Ki[k];
            }

            return 0;
        }
        public void TransientInitialize()
        {


            // The current K values are snapshotted into Ki; later changes to K do not update Ki.
            Ki = new double[NE];
            Parallel.For(0, NE, i =>
            {
                Ki[i] = GetAx(i);
            });
            Ex = new bool[N];
            Ey = new bool[N];
            Ez = new bool[N];
        }

        public double GetSqNorm()
        {
            double val = 0;
            for (int i = 0; i < N; i++)
                val += Math.Pow(GetB(i), 2);
            return Math.Pow(val, 0.5);
        }

        public double GetxMaxAbsValue()
        {
            double maxAbs = 0;
            for (int i = 0; i < N; i++)
                if (Math.Abs(GetX(i)) > maxAbs)
                    maxAbs = Math.Abs(GetX(i));
            return maxAbs;
        }
        /// <summary>
        /// A p of zero or less gives the infinity norm (the largest absolute value). For example, x
        /// = {3, -4} gives 5 with p = 2 and 4 with p = 0.
        /// </summary>
        public double GetxNorm(int p)
        {
            double val = 0;
            if (p > 0)
            {
                for (int i = 0; i < N; i++)
                    val += Math.Pow(Math.Abs(GetX(i)), p);
                // With N equal to zero this returns Math.Pow(0, 1/p), which is 0.
                return Math.Pow(val, 1.0 / p);
            }
            else
            {
                for (int i = 0; i < N; i++)
                    val = Math.Abs(GetX(i)) > val ? Math.Abs(GetX(i)) : val;
                return val;
            }
        }
        public double GetXperB()
        {
            double val = 0;
            for (int i = 0; i < N; i++)
                val += GetX(i) * GetB(i);
            return val;
        }
        public double GetbNorm(int p)
        {
            double val = 0;
            if (p > 0)
            {
                for (int i = 0; i < N; i++)
                    val += Math.Pow(Math.Abs(GetB(i)), p);
                return Math.Pow(val, 1.0 / p);
            }
            else
            {
                for (int i = 0; i < N; i++)
                    val = Math.Abs(GetB(i)) > val ? Math.Abs(GetB(i)) : val;
                return val;
            }
        }
        /// <summary>
        /// Codici di ritorno della libreria umfpack
        /// </summary>
        public enum ErrorInfoEnum : int
        {
            NoError = 0,
            UMFPACK_WARNING_singular_matrix = 1,
            UMFPACK_ERROR_out_of_memory = -1,
            UMFPACK_ERROR_invalid_Numeric_object = -3,
            UMFPACK_ERROR_invalid_Symbolic_object = -4,
            UMFPACK_ERROR_argument_missing = -5,
            UMFPACK_ERROR_n_nonpositive = -6,
            UMFPACK_ERROR_invalid_matrix = -8,
            UMFPACK_ERROR_different_pattern = -11,
            UMFPACK_ERROR_invalid_system = -13,
            UMFPACK_ERROR_invalid_permutation = -15,
            UMFPACK_ERROR_internal_error = -911,
            UMFPACK_ERROR_file_IO = -17,
            /// <summary>
            /// Several codes share numeric values, for example invalid_matrix and jumbled_matrix
            /// are both -8.
            /// </summary>
            UMFPACK_ERROR_nz_negative = -7,
            UMFPACK_ERROR_jumbled_matrix = -8,
            UMFPACK_ERROR_Ap0_nonzero = -9,
            UMFPACK_ERROR_row_index_out_of_bounds = -10,
            UMFPACK_ERROR_col_length_negative = -12,
            UMFPACK_ERROR_invalid_triplet = -14,
            UMFPACK_ERROR_problem_too_large = -16,
        }
    }
}
