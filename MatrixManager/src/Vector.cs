/*
 * Wraps a double array as a numeric vector for the matrix code and exposes that array directly.
 * Operators return new vectors, while members such as addVector, Normalize, Multiply, CopyFrom and
 * AddProductMatrix change the array in place. The scalar multiply operator and AddProductMatrix
 * switch to Parallel.For when DefaultValues.RunAsParallel returns true for the length. Binary
 * operators on vectors of different sizes log the mismatch and return a zeroed result instead of
 * throwing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using UtilityLibrary;
using EventLoggerAndDebug;

namespace MatrixManager
{
    public class Vector
    {

        /// <summary>
        /// Stays null after the parameterless constructor, so sz and most members throw
        /// NullReferenceException until it is assigned or CopyFrom allocates it.
        /// </summary>
        public double[] theData;

        public Vector()
        {
            theData = null;
        }

        /// <summary>
        /// Keeps the caller's array itself rather than copying it, so writes through this Vector
        /// and through the caller's array change the same data.
        /// </summary>
        public Vector(double[] array)
        {
            this.theData = array;
        }

        public Vector(int N)
        {
            theData = new double[N];
        }

        /// <summary>
        /// Makes a deep copy of other's sz elements, so later changes to either vector do not
        /// affect the other.
        /// </summary>
        public Vector(Vector other)
        {
            this.theData = new double[other.sz];
            Array.Copy(other.theData, this.theData, other.sz);
        }


        public override string ToString()
        {
            // Joins the elements with ", ", so a two-element vector holding 1 and 2 prints as "1,
            // 2", and an empty array gives "".
            string strRet = "";
            for (int i = 0; i < sz; i++)
            {
                strRet += theData[i].ToString();
                if (i < sz - 1) strRet += ", ";
            }
            return strRet;
        }


        public int sz
        {
            get => theData.Length;
        }

        public double Get(int i)
        {
            return this.theData[i];
        }

        public void Set(int i, double Val)
        {
            this.theData[i] = Val;
        }

        public void Add(int i, double Val)
        {
            this.theData[i] += Val;
        }

        public virtual double this[int i]
        {
            get { return theData[i]; }
            set { theData[i] = value; }
        }

        /// <summary>
        /// Euclidean norm as the square root of the sum of squares, computed with PLINQ. For
        /// example, the entries 3 and 4 give 5.
        /// </summary>
        public double Length()
        {
            return Math.Sqrt(theData.AsParallel().Sum(x => x * x));
        }

        /// <summary>
        /// Returns -1 and leaves the data unchanged when the norm is zero. Otherwise it multiplies
        /// every entry by the reciprocal of the norm and returns 0, so 3 and 4 become 0.6 and 0.8.
        /// </summary>
        public int Normalize()
        {
            double length = this.Length();
            if (length == 0)
            {
                return -1;
            }
            length = 1 / length;
            for (int i = 0; i < this.sz; i++)
            {
                this.theData[i] = this.theData[i] * length;
            }
            return 0;
        }

        /// <summary>
        /// Computes this = thisFact*this + otherFact*other in place and always returns 0. The loops
        /// run over this.sz, so other must have at least that many entries.
        /// </summary>
        public int addVector(double thisFact, Vector other, double otherFact)
        {
            return this.addVector(thisFact, other.theData, otherFact);
        }

        private int addVector(double thisFact, double[] other, double otherFact)
        {
            // Skips the loop for the identity case where this is scaled by 1 and nothing is added.
            if (otherFact == 0 && thisFact == 1)
            {
                return 0;
            }
            // The branches on thisFact and otherFact being 1, -1 or 0 drop multiplications that
            // would not change the result.
            if (thisFact == 1)
            {
                var a = this.theData;// to boost the performances
                var b = other;// to boost the performances
                if (otherFact == 1)
                {
                    for (int i = 0; i < sz; i++)
                    {
                        a[i] += b[i];
                    }
                }
                else if (otherFact == -1)
                {
                    for (int i = 0; i < sz; i++)
                    {
                        a[i] -= b[i];
                    }
                }
                else
                {
                    for (int i = 0; i < sz; i++)
                    {
                        a[i] += b[i] * otherFact;
                    }
                }
            }
            else if (thisFact == 0)
            {
                // With thisFact 0, the old contents are overwritten rather than multiplied by
                // zero, so earlier NaN or infinite entries do not carry into the result.
                var a = this.theData;
                var b = other;
                if (otherFact == 1)
                {
                    for (int i = 0; i < sz; i++)
                    {
                        a[i] = b[i];
                    }
                }
                else if (otherFact == -1)
                {
                    for (int i = 0; i < sz; i++)
                    {
                        a[i] = -b[i];
                    }
                }
                else
                {
                    for (int i = 0; i < sz; i++)
                    {
                        a[i] = b[i] * otherFact;
                    }
                }
            }
            else
            {
                // General case, for example thisFact 2, otherFact 3, a[i] 1 and b[i] 1 give 5.
                var a = this.theData;
                var b = other;
                if (otherFact == 1)
                {
                    for (int i = 0; i < sz; i++)
                    {
                        a[i] = a[i] * thisFact + b[i];
                    }
                }
                else if (otherFact == -1)
                {
                    for (int i = 0; i < sz; i++)
                    {
                        a[i] = a[i] * thisFact - b[i];
                    }
                }
                else
                {
                    for (int i = 0; i < sz; i++)
                    {
                        a[i] = a[i] * thisFact + b[i] * otherFact;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Copies an inclusive index range, returning it reversed when first &gt; last. For
        /// example, (1,3) gives elements 1,2,3 and (3,1) gives 3,2,1. It returns null when either
        /// index is not below sz.
        /// </summary>
        public Vector Take(int first, int last)
        {
            int m = this.sz;
            if ((first < m) && (last < m))
            {
                if (first <= last)
                {
                    Vector ret = new Vector(1 + last - first);
                    int iret = 0;
                    for (int i = first; i <= last; i++)
                    {
                        ret[iret++] = this[i];
                    }
                    return ret;
                }
                else
                {
                    Vector ret = new Vector(1 + first - last);
                    int iret = 0;
                    for (int i = first; i >= last; i--)
                    {
                        ret[iret++] = this[i];
                    }
                    return ret;

                }
            }
            return null;
        }

        // overload + for number + vector: all element of the new vector are the sum of the element of v and  fact 
        public static Vector operator +(Vector v, double fact)
        {
            Vector ret = new Vector(v.sz);
            {
                for (int i = 0; i < v.sz; i++)
                {
                    ret.theData[i] = v.theData[i] + fact;
                }
            }
            return ret;
        }

        // overload - for number n - vector v: all element of the new vector are the difference of the element of v and n
        public static Vector operator -(Vector v, double fact)
        {
            Vector ret = new Vector(v.sz);
            {
                for (int i = 0; i < v.sz; i++)
                {
                    ret.theData[i] = v.theData[i] - fact;
                }
            }
            return ret;
        }

        // overload * for vector and scalar: all elements value will increase/decrease with param fact
        public static Vector operator *(Vector v, double fact)
        {
            Vector ret = new Vector(v.sz);
            // Chooses between a serial loop and Parallel.For by the result of
            // DefaultValues.RunAsParallel for this length. Each iteration writes only its own
            // slot, so the two paths give the same values.
            if (!DefaultValues.RunAsParallel(v.sz))
            {
                for (int i = 0; i < v.sz; i++)
                {
                    ret.theData[i] = v.theData[i] * fact;
                }
            }
            else
            {
                Parallel.For(0, v.sz, i =>
                {
                    ret.theData[i] = v.theData[i] * fact;
                });
            }
            return ret;
        }

        public void CopyFrom(Vector v)
        {
            // Reallocates only when the array is null or has a different size. Otherwise it
            // overwrites the existing array in place, so anyone sharing that array sees the new
            // values.
            if (this.theData == null || this.sz != v.sz)
            {
                this.theData = new double[v.sz];
            }
            for (int i = 0; i < v.sz; i++) this.theData[i] = v.theData[i];
        }

        public void CopyFrom(double[] v)
        {
            if (this.theData == null || this.sz != v.Length)
            {
                this.theData = new double[v.Length];
            }
            for (int i = 0; i < v.Length; i++) this.theData[i] = v[i];
        }

        /// <summary>
        /// Element-wise product over d.Length entries. If d is shorter than this vector, the
        /// remaining entries stay unchanged.
        /// </summary>
        public void MultiplyVector(double[] d)
        {
            for (int i = 0; i < d.Length; i++) this.theData[i] = this.theData[i] * d[i];
        }

        public void Multiply(double d)
        {
            for (int i = 0; i < sz; i++) this.theData[i] *= d;
        }


        /// <summary>
        /// Adds value times SM times v into this vector, reading SM row by row. Row irow owns
        /// entries GetAp(irow) up to GetAp(irow+1)-1, and each entry multiplies GetAx(cp) by v at
        /// index GetAi(cp). Existing contents are accumulated into, not cleared.
        /// </summary>
        public void AddProductMatrix(SparseMatrix SM, Vector v, double value) // assume conversion from line to column is done or not necessary since symmetric
        {
            if (!DefaultValues.RunAsParallel(sz))
            {
                for (int irow = 0; irow < sz; irow++)
                {
                    for (int cp = SM.GetAp(irow); cp < SM.GetAp(irow + 1); cp++)
                    {
                        this.theData[irow] += value * SM.GetAx(cp) * v.Get(SM.GetAi(cp));
                    }
                }
            }
            else
            {
                // Each iteration writes only theData[i], so parallel rows never write the same
                // slot.
                Parallel.For(0, v.sz, i =>
                {
                    for (int cp = SM.GetAp(i); cp < SM.GetAp(i + 1); cp++)
                    {
                        this.theData[i] += value * SM.GetAx(cp) * v.Get(SM.GetAi(cp));
                    }
                });
            }

            return;
        }


        public void ProductMatrix(LinearSystem LS, Vector v, double value) // assume conversion from line to column is done or not necessary since symmetric
        {
            // Passes the backing array itself, so ProductMatrixKi writes its result straight into
            // this vector.
            LS.ProductMatrixKi(v, value, this.theData);

            return;
        }

        public static Vector operator /(Vector v, double fact)
        {
            Vector ret = new Vector(v.sz);
            // Division by zero maps each entry to an infinity by sign. Entries equal to 0,
            // including -0.0, become +Infinity, whereas plain IEEE division would give NaN for
            // 0/0.
            if (fact == 0)
            {
                for (int i = 0; i < ret.sz; i++)
                {
                    ret.theData[i] = v.theData[i] >= 0 ? double.PositiveInfinity : double.NegativeInfinity;
                }
            }
            else
            {
                for (int i = 0; i < ret.sz; i++)
                {
                    ret.theData[i] = v.theData[i] / fact;
                }
            }
            return ret;
        }


        public static Vector operator +(Vector v, Vector w)
        {
            Vector vRet = new Vector(v.sz);
            // On a size mismatch this logs at Severe1 and returns the all-zero vector of v's size.
            if (v.sz == w.sz)
            {
                for (int i = 0; i < v.sz; i++)
                {
                    vRet.theData[i] = v.theData[i] + w.theData[i];
                }
            }
            else
            {
                Logger.Log("Error in Vector.Operator+: Vector v and w have not same size", DebugLevel.Severe1);
            }
            return vRet;
        }

        public static Vector operator -(Vector v, Vector w)
        {
            Vector vRet = new Vector(v.sz);
            if (v.sz == w.sz)
            {
                for (int i = 0; i < v.sz; i++)
                {
                    vRet.theData[i] = v.theData[i] - w.theData[i];
                }
            }
            else
            {
                Logger.Log("Error in Vector.Operator+: Vector v and w have not same size", DebugLevel.Severe1);
            }
            return vRet;
        }

        /// <summary>
        /// Dot product, for example (1,2)^(3,4) gives 11, and a size mismatch gives 0 after
        /// logging. In C#, ^ binds more loosely than arithmetic and equality operators, so an
        /// expression such as v ^ w == x needs parentheses around v ^ w.
        /// </summary>
        public static double operator ^(Vector v, Vector w) // the Dot Product
        {
            double s = 0;
            if (v.sz == w.sz)
            {
                for (int i = 0; i < v.sz; i++)
                {
                    s += v.theData[i] * w.theData[i];
                }
            }
            else
            {
                Logger.Log("Error in Vector.Operator+: Vector v and w have not same size", DebugLevel.Severe1);
            }
            return s;
        }

        public static Vector operator *(double s, Vector v)
        {
            Vector vRet = new Vector(v.sz);
            for (int i = 0; i < v.sz; i++)
            {
                vRet.theData[i] = v.theData[i] * s;
            }
            return vRet;
        }

        public void Zero()
        {
            // Clears the existing array without reallocating, and does nothing when the array is
            // null.
            if (theData != null)
            {
                for (int i = 0; i < sz; i++)
                {
                    theData[i] = 0;
                }
            }
        }

        public void PrintToFile(string filename = null, int step = -1, int iteration = -1)
        {
        }

        /// <summary>
        /// With abs set, returns the largest absolute value, so -5 and 3 give 5. PLINQ Max throws
        /// on an empty array.
        /// </summary>
        public double Max(bool abs = false)
        {
            if (abs)
            {
                return theData.AsParallel().Max(o => Math.Abs(o));
            }
            return theData.AsParallel().Max();
        }

        public double Min()
        {
            return theData.AsParallel().Min();
        }
        public int Count
        {
            get => sz;
        }
    }
}
