/*
 * Holds a sparse vector as parallel index (Ai) and value (Ax) arrays; Read finds an index by
 * linear search over all n slots and returns 0 when it is missing.
 */
namespace MatrixManager
{
    public class SparseVector
    {
        int[] Ai;
        double[] Ax;
        int n, ne;

        public SparseVector()
        {
            n = 0;
            ne = 0;
        }
        public SparseVector(int _n, int _ne)
        {
            Set(_n, _ne);
        }
        /// <summary>
        /// Both arrays get _n slots; _ne is only stored.
        /// </summary>
        public void Set(int _n, int _ne)
        {
            Ai = new int[_n];
            Ax = new double[_n];
            n = _n;
            ne = _ne;
        }
        public int _N { get => n; set => n = value; }
        public int _Ne { get => ne; set => ne = value; }

        public int GetAi(int i)
        {
            return Ai[i];
        }
        public void SetAi(int i, int x)
        {
            Ai[i] = x;
        }
        public double GetAx(int i)
        {
            return Ax[i];
        }
        public void SetAx(int i, double x)
        {
            Ax[i] = x;
        }
        /// <summary>
        /// Scans every slot up to n, including slots never set through SetAi.
        /// </summary>
        public int idx(int i)
        {
            for (int k = 0; k < n; k++)
            {

                if (GetAi(k) == i)
                    return k;
            }
            return -1;
        }

        public double Read(int i)
        {
            if (idx(i) == -1)               //Se l'elemento non e' presente
                return (0.0);                       //lo considero zero 
            else
                return (Ax[idx(i)]);
        }

    }
}
