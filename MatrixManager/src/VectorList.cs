/*
 * Wraps a List<double> as a dense numeric vector with element access, scaling, linear combination,
 * dot product and a sparse matrix product. Most loops choose between a sequential loop and
 * Parallel.For through DefaultValues.RunAsParallel on the element count, and each parallel
 * iteration writes only its own index. Operators build and return new vectors, while addVector,
 * Normalize, MultiplyVector, ProductMatrix, CopyFrom and Zero change theData in place. A vector
 * from the default constructor has null data and reports size 0.
 */
using EventLoggerAndDebug;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UtilityLibrary;

namespace MatrixManager
{
    public class VectorList
    {
        /// <summary>
        /// Backing list; it is public, so callers can replace or resize it directly.
        /// </summary>
        public List<double> theData;

        /// <summary>
        /// Returns a fresh array copy, not a view.
        /// </summary>
        public double[] ToArray => theData.ToArray();

        /// <summary>
        /// Constructor for initializing obj as null
        /// </summary>
        public VectorList()
        { theData = null;}
        
        /// <summary>
        /// Constructor to create a copy of a all elements in theData
        /// </summary>
        /// <param name="v"></param>
        public VectorList(Vector v)
        {
            // ToList makes an independent list, so later changes to this vector do not reach v.
            theData = v.theData.ToList();
        }
        /// <summary>
        /// Constructor to create an Vector from an array
        /// </summary>
        /// <param name="array"></param>
        public VectorList(double[] array)
        {
            theData = array.ToList();
        }

        /// <summary>
        /// Constructor with dimension
        /// </summary>
        /// <param name="N"></param>
        public VectorList(int N)
        {
            // Starts with N zeros.
            theData = new List<double>(Enumerable.Repeat(0d, N));
        }

        /// <summary>
        /// Constructor Copy from another vector
        /// </summary>
        /// <param name="other"></param>
        public VectorList(VectorList other)
        {
            // Identity ConvertAll yields a new list with the same values.
            theData = other.theData.ConvertAll(p => p);
        }

        /// <summary>
        /// dimension of vector
        /// </summary>
        public int sz => theData?.Count??0;

        public double Get(int i)
        {
            return theData[i];
        }

        public void Set(int i, double Val)
        {
            theData[i] = Val;
        }

        public void Add(int i, double Val)
        {
            theData[i] += Val;
        }
        /// <summary>
        /// instead of function list to value as index
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public virtual double this[int i]
        {
            get => theData[i]; set => theData[i] = value;
        }

        public double Length()
        {
          
            // Euclidean norm as the square root of a PLINQ sum of squares; parallel summation can
            // round differently from run to run.
            return Math.Sqrt(theData.AsParallel().Sum(x => x * x));
        }

        public int Normalize()
        {
            double length = Length();

            // A zero vector cannot be scaled to unit length, so it is left unchanged and -1 is
            // returned.
            if ( length == 0)
                return -1;

            // Multiplies by the reciprocal computed once. Example [3,4]: length 5, factor 0.2,
            // result [0.6,0.8].
            length = 1d / length;
            
            if(!DefaultValues.RunAsParallel(sz))
                for (int j = 0; j < sz; j++)
                    theData[j] *= length;
            else
                Parallel.For(0, sz, j => theData[j] *= length);
           
            return 0;
        }

        /// <summary>
        /// This function computed the 
        /// </summary>
        /// <param name="thisFact"></param>
        /// <param name="other"></param>
        /// <param name="otherFact"></param>
        /// <returns></returns>
        public int addVector(double thisFact, VectorList other, double otherFact)
        {
            // Computes this = thisFact*this + otherFact*other in place and returns 0; other must
            // have at least sz elements.
            return addVector(thisFact, other.theData, otherFact);
        }

        int addVector(double thisFact, List<double> other, double otherFact)
        {
            // The identity case needs no work.
            if (otherFact == 0 && thisFact == 1)
                return 0;

            // Factors of 1, -1 and 0 get their own loops so those multiplications are skipped.
            if (thisFact == 1)
            {
                List<double> dataPtr = theData;
                List<double> otherDataPtr = other;

                if (otherFact == 1)
                {
                    if (!DefaultValues.RunAsParallel(sz))

                        for (int i = 0; i < sz; i++)
                            dataPtr[i] += otherDataPtr[i];
                    else
                        Parallel.For(0, sz, (i) => { dataPtr[i] += otherDataPtr[i]; });
                }
                else if (otherFact == -1)
                {
                    if (!DefaultValues.RunAsParallel(sz))
                        for (int i = 0; i < sz; i++)
                            dataPtr[i] -= otherDataPtr[i];
                    else
                        Parallel.For(0, sz, (i) => { dataPtr[i] -= otherDataPtr[i]; });
                }
                else if (!DefaultValues.RunAsParallel(sz))
                    for (int i = 0; i < sz; i++)
                        dataPtr[i] += otherDataPtr[i] * otherFact;
                else
                    Parallel.For(0, sz, (i) => { dataPtr[i] += otherDataPtr[i] * otherFact; });
            }
            else if (thisFact == 0)
            {
                // Overwrites instead of scaling by 0, so NaN or infinity already in this vector
                // does not carry into the result.
                List<double> dataPtr = theData;
                List<double> otherDataPtr = other;

                if (otherFact == 1)
                {
                    if (!DefaultValues.RunAsParallel(sz))
                        for (int i = 0; i < sz; i++)
                            dataPtr[i] = otherDataPtr[i];
                    else
                        Parallel.For(0, sz, (i) => { dataPtr[i] = otherDataPtr[i]; });
                }
                else if (otherFact == -1)
                {
                    if (!DefaultValues.RunAsParallel(sz))

                        for (int i = 0; i < sz; i++)
                            dataPtr[i] = -otherDataPtr[i];
                    else
                        Parallel.For(0, sz, (i) => { dataPtr[i] = -otherDataPtr[i]; });
                }
                else if (!DefaultValues.RunAsParallel(sz))

                    for (int i = 0; i < sz; i++)
                        dataPtr[i] = otherDataPtr[i] * otherFact;
                else
                    Parallel.For(0, sz, (i) => { dataPtr[i] = otherDataPtr[i] * otherFact; });
            }
            else
            {
                // PupAccIter = ValInit + PupAcc * dt^2/mass
                List<double> dataPtr = theData;
                List<double> otherDataPtr = other;

                if (otherFact == 1)
                {
                    if (!DefaultValues.RunAsParallel(sz))

                        for (int i = 0; i < sz; i++)
                            dataPtr[i] = dataPtr[i] * thisFact + otherDataPtr[i];
                    else
                        Parallel.For(0, sz, (i) => { dataPtr[i] = dataPtr[i] * thisFact + otherDataPtr[i]; });
                }
                else if (otherFact == -1)
                {
                    if (!DefaultValues.RunAsParallel(sz))

                        for (int i = 0; i < sz; i++)
                            dataPtr[i] = dataPtr[i] * thisFact - otherDataPtr[i];
                    else
                        Parallel.For(0, sz, (i) => { dataPtr[i] = dataPtr[i] * thisFact - otherDataPtr[i]; });
                }
                else if (!DefaultValues.RunAsParallel(sz))

                    for (int i = 0; i < sz; i++)
                        dataPtr[i] = dataPtr[i] * thisFact + otherDataPtr[i] * otherFact;
                else
                    Parallel.For(0, sz, (i) => { dataPtr[i] = dataPtr[i] * thisFact + otherDataPtr[i] * otherFact; });
            }

            return 0;
        }


        /// <summary>
        /// The Function computes value from index first to last index
        /// </summary>
        /// <param name="first"></param>
        /// <param name="last"></param>
        /// <returns></returns>
        public VectorList Take(int first, int last)
        {
            // Returns elements first..last inclusive, or in reverse order when first > last. Both
            // indices must be non-negative and below sz, otherwise null is returned. Example:
            // Take(4,2) gives [v4,v3,v2].
            VectorList ret = null;
            int dimension = sz; 

            if (first < dimension && last < dimension)
            {
                int counter;
                int col;
                int i;
                int count;
                if (first <= last)
                {
                    counter = (last - first + 1);

                    ret = new VectorList(counter);

                    if (!DefaultValues.RunAsParallel(counter))
                    {
                        col = 0;
                        for (i = first; i <= last; i++)
                            ret[col++] = this[i];
                    }
                    else
                        Parallel.For(first, last + 1, i => ret[i - first] = this[i]);
                    return ret;
                }


                // get all row values between first and last strating from the first index
                ret = new VectorList(first - last + 1);
                count = 0;

                for (int j = first; j >= last; j--)
                    ret[count++] = this[j];
            }
            return ret;
        }


        #region ArithmeticOperators

        /// <summary>
        /// Adds fact to every element of a new vector; v is unchanged.
        /// </summary>
        public static VectorList operator +(VectorList v, double fact)
        {
            VectorList ret = new VectorList(v.sz);

            if(!DefaultValues.RunAsParallel(v.sz))
                for (int i = 0; i < v.sz; i++)
                    ret.theData[i] = v.theData[i] + fact;
            else
                Parallel.For(0, v.sz, (i) => { ret.theData[i] = v.theData[i] + fact; });

            return ret;
        }

        public static VectorList operator -(VectorList v, double fact)
        {
            VectorList ret = new VectorList(v.sz);

            if (!DefaultValues.RunAsParallel(v.sz))
                for (int i = 0; i < v.sz; i++)
                    ret.theData[i] = v.theData[i] - fact;
            else
                Parallel.For(0, v.sz, i => { ret.theData[i] = v.theData[i] - fact; });

            return ret;
        }

        public static VectorList operator *(VectorList v, double fact)
        {
            VectorList ret = new VectorList(v.sz);

            if(!DefaultValues.RunAsParallel(v.sz))
                for (int i = 0; i < v.sz; i++)
                    ret.theData[i] = v.theData[i] * fact;
            else
                Parallel.For(0, v.sz, i => { ret.theData[i] = v.theData[i] * fact; });

            return ret;
        }

        /// <summary>
        /// Reallocates to v's size when the list is null or a different size, so afterwards the
        /// sizes match; then copies element by element.
        /// </summary>
        public void CopyFrom(VectorList v)
        {
            if (theData == null || sz != v.sz)
                theData = (Enumerable.Repeat(0d, v.sz)).ToList();

            if(!DefaultValues.RunAsParallel(v.sz))
                for (int i = 0; i < v.sz; i++)
                    theData[i] = v.theData[i];
            else
                Parallel.For(0, v.sz, (i) => { theData[i] = v.theData[i]; });
        }


        #region Products

        /// <summary>
        /// Element-wise product over d.Length elements; theData must have at least as many.
        /// </summary>
        public void MultiplyVector(double[] d)
        {
            if(!DefaultValues.RunAsParallel(d.Length))
                for (int j = 0; j < d.Length; j++)
                    theData[j] = theData[j] * d[j];
            else 
                Parallel.For(0, d.Length, (j) => { theData[j] = theData[j] * d[j]; } );
        }

        /// <summary>
        /// For each i below N, adds value times the dot product of column i of SM with v into
        /// element i, which is value*(SM^T v)[i]. This equals value*SM v when SM is symmetric.
        /// Existing contents are added onto, not reset.
        /// </summary>
        public void ProductMatrix(SparseMatrix SM, VectorList v, int N, double value)
        {
            if(!DefaultValues.RunAsParallel(N))
                for (int i = 0; i < N; i++)
                {
                    int j;
                    int f = SM.GetAp(i);      //Inizi y of first no-zero elements of column i

                    for (j = f; j < SM.GetAp(i + 1); j++)         //for each not null element of column i 
                    {
                        theData[i] = theData[i] + value * SM.GetAx(j) * v.Get(SM.GetAi(j));   //value -> wb
                    }
                }
            else
                Parallel.For(0, N, i =>
                {
                    int j;
                    int f = SM.GetAp(i);      //Inizi y of first no-zero elements of column i

                    for (j = f; j < SM.GetAp(i + 1); j++)         //for each not null element of column i 
                    {
                        theData[i] = theData[i] + (value * SM.GetAx(j) * v.Get(SM.GetAi(j)));   //value -> wb
                    }
                });
        }


        #endregion 
        /// <summary>
        /// Division by zero fills every element with positive infinity, whatever the sign of the
        /// numerator, including 0/0.
        /// </summary>
        public static VectorList operator /(VectorList v, double fact)
        {
            VectorList ret = new VectorList(v.sz);

            if (fact == 0)
            {
                if (!DefaultValues.RunAsParallel(v.sz))
                    for (int i = 0; i < ret.sz; i++)
                        ret.theData[i] = double.PositiveInfinity;
                else
                    Parallel.For(0, v.sz, i => { ret.theData[i] = double.PositiveInfinity; });
            }
            else if(!DefaultValues.RunAsParallel(v.sz))
                for (int i = 0; i < ret.sz; i++)
                    ret.theData[i] = v.theData[i] / fact;
            else
                Parallel.For(0, v.sz, i => { ret.theData[i] = v.theData[i] / fact; });
            
            return ret;
        }

        /// <summary>
        /// On a size mismatch, logs a warning and returns a zero vector of v's size.
        /// </summary>
        public static VectorList operator +(VectorList v, VectorList w)
        {
            VectorList ret = new VectorList(v.sz);

            if (v.sz == w.sz)
            {
                if(!DefaultValues.RunAsParallel(v.sz))
                    for (int i = 0; i < v.sz; i++)
                        ret.theData[i] = v.theData[i] + w.theData[i];
                else
                    Parallel.For(0, v.sz, i => { ret.theData[i] = v.theData[i] + w.theData[i]; });
            }
            else
                Logger.Log("Error in Vector.Operator+: VectorList v and w have not same size", DebugLevel.Warning);

            return ret;
        }

        /// <summary>
        /// Mismatch handling is the same as for operator +.
        /// </summary>
        public static VectorList operator -(VectorList v, VectorList w)
        {
            VectorList ret = new VectorList(v.sz);

            if (v.sz == w.sz)
            {
                if(!DefaultValues.RunAsParallel(v.sz))
                    for (int i = 0; i < v.sz; i++)
                        ret.theData[i] = v.theData[i] - w.theData[i];
                else
                    Parallel.For(0, v.sz, i => { ret.theData[i] = v.theData[i] - w.theData[i]; });
            }
            else
                Logger.Log("Error in Vector.Operator+: VectorList v and w have not same size", DebugLevel.Warning);

            return ret;
        }

        /// <summary>
        /// Dot product; returns 0 with a logged warning on size mismatch. The parallel branch sums
        /// through PLINQ, whose rounding can differ from the sequential sum.
        /// </summary>
        public static double operator ^(VectorList v, VectorList w)
        {
            double ret = 0;

            if (v.sz == w.sz)
            {
                if(!DefaultValues.RunAsParallel(v.sz))
                    for (int i = 0; i < v.sz; i++)
                        ret += v.theData[i] * w.theData[i];
                else
                    ret = (Enumerable.Range(0, v.sz)).AsParallel().Sum(i => (v.theData[i] * w.theData[i]));
            }
            else
                Logger.Log("Error in Vector.Operator+: VectorList v and w have not same size", DebugLevel.Warning);

            return ret;
        }

        /// <summary>
        /// Scalar-first form of multiplication, giving the same result as v * s.
        /// </summary>
        public static VectorList operator *(double s, VectorList v)
        {
           VectorList ret = new VectorList(v.sz);
            
            if(!DefaultValues.RunAsParallel(v.sz))
                for (int i = 0; i < v.sz; i++)
                    ret.theData[i] = v.theData[i] * s;
            else
                Parallel.For(0, v.sz, (i) => { ret.theData[i] = v.theData[i] * s; });
            
            return ret;
        }


        #endregion

        /// <summary>
        /// Keeps the size; a null list stays null.
        /// </summary>
        public void Zero()
        {
            if (theData != null)
            {
                if(!DefaultValues.RunAsParallel(sz))
                    for (int i = 0; i < sz; i++)
                       theData[i] = 0;
                else
                    Parallel.For(0, sz, (i) => { theData[i] = 0; });
            }
        }

        public void PrintToFile(string filename, int step, int iteration)
        {
        }

        /// <summary>
        /// PLINQ maximum; an empty list throws InvalidOperationException.
        /// </summary>
        public double Max()
        {
            return theData.AsParallel().Max();
        }

        public double Min()
        {
            return theData.AsParallel().Min();
        }

        /// <summary>
        /// Same value as sz.
        /// </summary>
        public int Count() => sz;
    }
}
