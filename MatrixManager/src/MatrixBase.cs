/*
 * Stores a dense matrix of doubles in one flat array, either in column-major order or, when
 * symmetric, as a packed triangle that holds each off-diagonal pair once. Every accessor, Sum,
 * ToString and PrintToFile goes through idx, so idx alone fixes the layout, and the array length
 * set by the constructor must match it. Check looks for NaN, infinity or zero diagonal entries.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace MatrixManager
{
    [Serializable]
    public class MatrixBase
    {
        /// <summary>
        /// Flat storage whose layout depends on _symmetric and is resolved only by idx.
        /// </summary>
        private double[]  _A;
        private int      _nRow;
        private int      _ncol;
        private int    _nelem;
        private bool     _symmetric;

        /// <summary>
        /// Replacing the array does not update Nelem or the dimensions, so a new array must have
        /// the length that idx expects.
        /// </summary>
        public double[] A
        {
            get
            {
                return this._A;
            }
            set
            {
                this._A = value;
            }
        }
        public int Nrow
        {
            get
            {
                return this._nRow;
            }
            set
            {
                this._nRow = value;
            }
        }
        public int Ncol
        {
            get
            {
                return this._ncol;
            }
            set
            {
                this._ncol = value;
            }
        }
        public int Nelem
        {
            get
            {
                return this._nelem;
            }
            set
            {
                this._nelem = value;
            }
        }
        public bool Symmetric
        {
            get
            {
                return this._symmetric;
            }
            set
            {
                this._symmetric = value;
            }
        }

        public MatrixBase()
        { }

        /// <summary>
        /// When sym is true, the count is nr diagonal entries plus half of the rest; for nr = nc =
        /// 4 that is 4 + (16 - 4) / 2 = 10. Otherwise it is nr * nc.
        /// </summary>
        public MatrixBase(bool sym, int nr, int nc)
        {
            this._symmetric = sym;
            this._nRow = nr;
            this._ncol = nc;

            if (sym)
            {
                this._nelem = nr + (nr * nc - nr) / 2;
            }
            else
            {
                this._nelem = nr * nc;
            }
            this._A = new double[this._nelem];
        }

        /// <summary>
        /// When symmetric, the indices are ordered so that k &lt;= h, and the entry sits at (h + 1)
        /// * h / 2 + k, packing the upper triangle column by column; i = 1, j = 2 gives 3 * 2 / 2 +
        /// 1 = 4, the same as i = 2, j = 1. Otherwise the layout is column-major: j * Nrow + i.
        /// </summary>
        public virtual int idx(int i, int j)
        {
            if (this._symmetric)
            {
                int k, h;
                if (j >= i)
                {
                    k = i;
                    h = j;
                }
                else
                {
                    k = j;
                    h = i;
                }
                return (h + 1) * h / 2 + k;
            }
            else
            {
                return j * this._nRow + i;
            }
        }
        public virtual double Read(int i, int j)
        {
            return this._A[this.idx(i, j)];
        }
        public virtual void Set(int i, int j, double val)
        {
            this._A[this.idx(i, j)] = val;
        }
        public virtual double this[int i, int j]
        {
            get
            {
                return this._A[this.idx(i, j)];
            }
            set
            {
                this._A[this.idx(i, j)] = value;
            }
        }
        /// <summary>
        /// When d is false, the value is also added at (j, i). In symmetric storage the (i, j) add
        /// happens only when j &gt;= i and the mirrored add only when i &gt;= j, and both land in
        /// the one shared slot.
        /// </summary>
        public virtual void Sum(int i, int j, double val, bool d)
        {
            if (!this._symmetric)
            {
                this._A[idx(i, j)] += val;
                if (!d)
                {
                    this._A[idx(j, i)] += val;
                }
            }
            else
            {
                if (j >= i) this._A[idx(i, j)] += val;
                if (!d && i >= j) this._A[idx(j, i)] += val;
            }
        }
        public virtual void SetZero()
        {
            for (int i = 0; i < this._nelem; i++) this._A[i] = 0;
        }

        public override string ToString()
        {
            // A matrix with more than 2500 cells, such as 51 x 50, returns only a size message
            // instead of its values.
            if (this._nRow * this._ncol > 2500)
            {
                return $"Matrice troppo grande ({this._nRow}x{this._ncol})";
            }

            System.Text.StringBuilder s = new StringBuilder();

            for (int i = 0; i < this._nRow; i++)
            {
                if (i > 0)
                    s.Append(Environment.NewLine);
                for (int j = 0; j < this._ncol; j++)
                {
                    if (j > 0)
                        s.Append(", ");
                    double r = this.Read(i, j);
                    s.Append(r.ToString("E4"));
                }
            }

            return s.ToString();
        }
        
        public virtual void PrintToFile(string path = null)
        {
            // Without a path, Kfull.txt is written in the user's Personal folder, joined with a
            // backslash. Each row becomes one line, with every value followed by a semicolon.
            path = path
                ?? System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.Personal)
                    + "\\Kfull.txt";
            using (StreamWriter sw = new StreamWriter(path))
            {
                for (int i = 0; i < _nRow; i++)
                {
                    string line = "";
                    for (int j = 0; j < _ncol; j++)
                        line += Read(i, j).ToString() + ";";
                    sw.WriteLine(line);
                }
            };
        }

        /// <summary>
        /// Returns true when any stored value is NaN or infinite, or any diagonal entry is exactly
        /// zero, and false otherwise.
        /// </summary>
        public bool Check()
        {
            double prod = 1;
            //Look in all values in matrix
            for (int i = 0; i < _nelem; i++)
            {
                //Is value NaN
                if (double.IsNaN(this._A[i]))
                {
                    return true;
                }

                if (double.IsInfinity(this._A[i]))
                {
                    return true;
                }
            }

            //Diagonal product 
            for (int i = 0; i < _nRow; i++)
            {
                // A zero diagonal entry makes the matrix count as bad. Each entry is tested
                // on its own, so small entries do not combine into a zero.
                if (Read(i, i) == 0)
                {
                    return true;
                }
            }

            if (prod == 0)
            {
                return true;
            }

            return false;
        }
    }
}
