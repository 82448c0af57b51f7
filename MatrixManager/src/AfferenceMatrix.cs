/*
 * Holds a sparse linear combination as two parallel lists: integer indices (Gdl) and their
 * coefficients (Alfa). The pairing only holds while both lists are grown together, as the Single,
 * Add and SetFrom methods do. The static helpers fill a list of these objects either with one unit
 * entry per position or with empty objects. Instance methods scale, merge and rebuild
 * combinations, and SetThrough replaces each index with the combination stored at that 1-based
 * position in another list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MatrixManager
{
    [Serializable]
    public class AfferenceMatrix
    {
        void Init()
        {
            _gdl = new List<int>();
            _alfa = new List<double>();
        }

        List<int> _gdl;
        [TeltaZo.SerializeList("Gdl", false, false, 0, "item", false, false)]
        public List<int> Gdl
        {
            get { return _gdl; }
            set { _gdl = value; }
        }

        List<double> _alfa;
        [TeltaZo.SerializeList("Alfa", false, false, 0, "item", false, false)]
        public List<double> Alfa
        {
            get { return _alfa; }
            set { _alfa = value; }
        }
        public void Add_Gdl(int gdl)
        {
            Gdl.Add(gdl);
        }
        public void Add_Alfa(double alfa)
        {
            Alfa.Add(alfa);
        }

        public int Read_Gdl(int i)
        {
            // Any index at or past the end gives 0, which GdlValid treats as invalid.
            if (i < Gdl.Count)
                return Gdl[i];
            else
                return 0;
        }
        public double Read_Alfa(int i)
        {
            if (i < Alfa.Count)
                return Alfa[i];
            else
                return 0.0;
        }
        /// <summary>
        /// The count comes from the index list only, so loops over N assume Alfa is at least as
        /// long.
        /// </summary>
        public int N
        {
            get { return _gdl.Count; }
        }
        public AfferenceMatrix()
        {
            Init();
        }
        /// <summary>
        /// An empty list is first padded with Gdl nulls; a non-empty list must already hold at
        /// least Gdl items. Each item becomes a single unit entry numbered after GdlTot: GdlTot=6,
        /// Gdl=3 gives (7;1), (8;1), (9;1).
        /// </summary>
        public static int ComputeAff(List<AfferenceMatrix> Aff, int GdlTot, int Gdl)
        {
            if (Aff.Count == 0)
            {
                Aff.AddRange(Enumerable.Repeat((AfferenceMatrix)null, Gdl));
            }

            for (int i = 0; i < Gdl; i++)
            {
                Aff[i] = new AfferenceMatrix();
                Aff[i].Add_Gdl(GdlTot + i + 1);
                Aff[i].Add_Alfa(1.0);
            }

            return Gdl;
        }
        public static void Init(List<AfferenceMatrix> Aff, int Gdl)
        {
            Aff.Clear();
            Aff.AddRange(Enumerable.Repeat((AfferenceMatrix)null, Gdl));

            for (int i = 0; i < Gdl; i++)
            {
                Aff[i] = new AfferenceMatrix();
            }
        }
        /// <summary>
        /// An entry counts only if its index is positive and its coefficient is non-zero.
        /// </summary>
        public bool GdlValid(int i)
        {
            if (i >= N)
                return false;

            if (Gdl[i] > 0 && Alfa[i] != 0.0)
                return true;
            else
                return false;
        }
        public void MultiplyBy(int i, double m)
        {
            Alfa[i] *= m;
        }
        public void MultiplyBy(double m)
        {
            for (int i = 0; i < N; i++)
            {
                Alfa[i] *= m;
            }
        }
        public void Clear()
        {
            Gdl.Clear();
            Alfa.Clear();
        }
        public override string ToString()
        {
            string str = "";
            for (int i = 0; i < N; i++)
            {
                str += string.Format("({0};{1}); ", Gdl[i], Alfa[i]);
            }
            return str;
        }

        /// <summary>
        /// Clears first, so the result is exactly one pair.
        /// </summary>
        public void SetSingle(double c0, int gdl0)
        {
            Clear();
            Gdl.Add(gdl0);
            Alfa.Add(c0);
        }

        public void AddSingle(double c0, int gdl0)
        {
            Gdl.Add(gdl0);
            Alfa.Add(c0);
        }

        public void Add(AfferenceMatrix other)
        {
            for (int i = 0; i < other.N; i++)
            {
                AddSingle(other.Alfa[i], other.Gdl[i]);
            }
        }

        /// <summary>
        /// Indices are 1-based and coefficients with magnitude up to 1e-4 are dropped: c={0.5, 0,
        /// 2}, nn=3 gives (1;0.5), (3;2).
        /// </summary>
        public void SetFromCoefficients(double[] c, int nn)
        {
            Clear();
            for (int i = 0; i < nn; i++)
            {
                if (Math.Abs(c[i]) > 1e-4)
                {
                    Gdl.Add(i + 1);
                    Alfa.Add(c[i]);
                }
            }
        }

        /// <summary>
        /// Adds m times aff0, merging entries that share an index. Invalid entries are skipped, and
        /// nothing is added when |m| is 1e-8 or less. With this=(2;1), m=2 and aff0=(2;0.5),(5;1),
        /// the result is (2;2), (5;2).
        /// </summary>
        public void AddSingle(double m, AfferenceMatrix aff0)
        {
            int j, i;
            // The search covers only the entries present before the call, so two entries with the
            // same index inside aff0 are appended separately.
            int nn = N;
            for (i = 0; i < aff0.N; i++)
            {
                if (aff0.GdlValid(i) && Math.Abs(m) > 1e-8)
                {
                    for (j = 0; j < nn; j++)
                    {
                        if (aff0.Gdl[i] == Gdl[j])
                            break;
                    }
                    if (j == nn)
                    {
                        //non ho trovato GDL==aff0.Gdl[i]
                        Gdl.Add(aff0.Gdl[i]);
                        Alfa.Add(m * aff0.Alfa[i]);
                    }
                    else
                    {
                        //so che Alfa ha lo stesso numero di elementi di Gdl
                        Alfa[j] += m * aff0.Alfa[i];
                    }
                }
            }

        }
        /// <summary>
        /// The second pair is appended without merging, so equal indices give two entries.
        /// </summary>
        public void SetLinearCombination(double m0, int gdl0, double m1, int gdl1)
        {
            SetSingle(m0, gdl0);
            AddSingle(m1, gdl1);
        }
        /// <summary>
        /// Appends to the current content without clearing it first or merging equal indices.
        /// </summary>
        public void SetLinearCombination(double m0, ref AfferenceMatrix aff0, double m1, ref AfferenceMatrix aff1)
        {
            int i;

            for (i = 0; i < aff0.N; i++)
            {
                if (aff0.GdlValid(i))
                {
                    Gdl.Add(aff0.Gdl[i]);
                    Alfa.Add(m0 * aff0.Alfa[i]);
                }

            }
            for (i = 0; i < aff1.N; i++)
            {
                if (aff1.GdlValid(i))
                {
                    Gdl.Add(aff1.Gdl[i]);
                    Alfa.Add(m1 * aff1.Alfa[i]);
                }
            }
        }

        public void SetThrough(List<AfferenceMatrix> M, AfferenceMatrix source, double molt)
        {
            Clear();
            for (int i = 0; i < source.N; i++)
            {
                // Each source index selects M at index minus one, scaled by the source coefficient
                // times molt. AddSingle merges repeated indices.
                AddSingle(source.Read_Alfa(i) * molt, M[source.Read_Gdl(i) - 1]);
            }
        }

        public void SetThroughOnlyTrasv(AfferenceMatrix[] M, AfferenceMatrix source, double molt)
        {
            Clear();
            for (int i = 0; i < source.N; i++)
            {
                // Only source indices 1 to 3 are substituted; all others are ignored.
                if (source.Read_Gdl(i) >= 1 && source.Read_Gdl(i) <= 3)
                    AddSingle(source.Read_Alfa(i) * molt, M[source.Read_Gdl(i) - 1]);
            }
        }
    }
}
