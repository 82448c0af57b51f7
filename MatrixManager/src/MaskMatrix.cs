using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;

namespace MatrixManager
{
    /// <summary>
    /// Maschera stuttura matrice di rigidezza
    /// </summary>
    public class MaskMatrix
    {
        /// <summary>
        /// Metodo che dice se la matrice è stata inizializzata o no
        /// </summary>
        public bool Initialized { get; set; }
        /// <summary>
        /// Indica se le colonne sono ordinate
        /// </summary>
        private bool sorted;
        /// <summary>
        /// la matrice contiene gli elementi (righe e colonne)
        /// </summary>
        private HashSet<long> elements;
        /// <summary>
        /// gli elementi (righe e colonne) vengono salvati per ogni colonna
        /// </summary>
        private List<int>[] columns;
        /// <summary>
        /// Dimensione della matrice 
        /// </summary>
        public int Gdl { get; private set; }
        /// <summary>
        /// Number of elementes in the triangular mask
        /// </summary>
        public int triangularElementsCount
        {
            get { return elements.Count; }
        }
        /// <summary>
        /// Number of elementes in the total mask
        /// </summary>
        public int totalElementsCount
        {
            get
            {
                // Only the upper triangle is stored, so every off-diagonal entry counts twice and
                // the diagonal once. For example, 5 stored entries with 3 on the diagonal give 7.
                return 2 * triangularElementsCount - diagonalElementsCount;
            }
        }
        /// <summary>
        /// Number of elementes in the diagonal
        /// </summary>
        public int diagonalElementsCount
        {
            get
            {
                int val = 0;
                for (int i = 0; i < Gdl; i++)
                    if (Contains(i, i))
                        val++;
                return val;
            }
        }
        /// <summary>
        /// Guards elements and columns only when useParallelForMaskMatrix is set.
        /// </summary>
        private object oLock = new object();
        /// <summary>
        /// costruttore
        /// </summary>
        public MaskMatrix()
        {
            Gdl = -1;
            elements = null;
            sorted = false;
        }
        /// <summary>
        /// setto matrice con la dimensione gdl
        /// </summary>
        /// <param name="gdl"></param>
        public MaskMatrix(int gdl)
        {
            SetDimension(gdl);
        }
        /// <summary>
        /// Settare la dimensione della matrice
        /// </summary>
        /// <param name="gdl"></param>
        public void SetDimension(int gdl)
        {
            Gdl = gdl;
            elements = new HashSet<long>();
            columns = new List<int>[gdl];
            for (int i = 0; i < gdl; i++)
                columns[i] = new List<int>();
            sorted = false;
        }
        /// <summary>
        /// metodo che aggiunge un elemento andandolo a riferire
        /// alla sua posizione di riga i e colonna j
        /// con di controllo che se non è già contenuto
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        public void Set(int i, int j)
        {
            // Indices are normalized so that r ≤ c, which makes (i, j) and (j, i) the same entry.
            int r = i < j ? i : j;
            int c = i < j ? j : i;
            long val = mtov(r, c);
            // This unlocked check is a fast path for serial use only; under parallel use the check
            // is made inside the lock so no duplicate is added to columns.
            if (!DefaultValues.useParallelForMaskMatrix && elements.Contains(val))
                return;
            if (DefaultValues.useParallelForMaskMatrix)
            {
                lock (oLock)
                {
                    if (elements.Contains(val))
                        return;
                    elements.Add(val);
                    columns[c].Add(r);
                    sorted = false;
                }
            }
            else
            {
                elements.Add(val);
                columns[c].Add(r);
                sorted = false;
            }
        }
        /// <summary>
        /// metodo che controlla se l'elemento è già contenuto nella matrice
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        /// <returns></returns>
        public bool Contains(int i, int j)
        {
            int r = i < j ? i : j;
            int c = i < j ? j : i;
            long val = mtov(r, c);
            if (DefaultValues.useParallelForMaskMatrix)
            {
                lock (oLock)
                {
                    return elements.Contains(val);
                }
            }
            else
            {
                return elements.Contains(val);
            }

        }
        /// <summary>
        /// metodo che azzera la maschera
        /// </summary>
        public void SetNull()
        {
            elements.Clear();
            for (int i = 0; i < Gdl; i++)
                columns[i].Clear();
            sorted = false;
        }
        /// <summary>
        /// Ordinare l'elements in ordine di crescente metodo Sort
        /// </summary>
        private void Sort()
        {
            if (sorted)
                return;
            // The flag is set before sorting; any later Set clears it again.
            sorted = true;
            foreach (List<int> c in columns)
                c.Sort();
        }
        /// <summary>
        /// restituisce gli indici di riga della colonna j
        /// </summary>
        /// <param name="j"></param>
        /// <returns></returns>
        public IEnumerable<int> Column(int j)
        {
            Sort();
            foreach (int i in columns[j])
                yield return i;
        }
        /// <summary>
        /// Get da I array to column
        /// </summary>
        public List<List<int>> columnRowMatrix
        {
            get
            {
                // Rebuilds both triangles. Each column lists its stored upper rows plus the
                // mirrored entries, and diagonal entries are listed once.
                Sort();
                List<List<int>> ret = new List<List<int>>();
                foreach (List<int> l in columns)
                    ret.Add(new List<int>());
                for (int i = 0; i < columns.Length; i++)
                {
                    foreach (int j in columns[i])
                    {
                        ret[i].Add(j);
                        if (i != j)
                            ret[j].Add(i);
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// metodo che riporta dal formato i territoriale a i sequenziale
        /// puntatore v al puntatore t 
        /// (riga)*(numero di righe+ 1)+colonna
        /// per andare ottenere solo un puntatore ad una 
        /// matrice triangolare inferiore o superiore
        /// </summary>
        /// <param name="r"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        private long mtov(long r, long c)
        {
            if (r >= Gdl || c >= Gdl || r < 0 || c < 0)
                throw new System.IndexOutOfRangeException("Tentativo di accedere ad un elemento inesistente");
            // The row stride is Gdl+1, so each (r, c) within range maps to a distinct key. For
            // example, with Gdl 3, (1, 2) gives 6.
            return r * (Gdl + 1) + c;
        }
    }
}
