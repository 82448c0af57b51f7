/*
 * Holds a slab's displacement vector U, sized by the slab's Aff count, and an optional stiffness
 * matrix K, keyed by the parent's key within an analysis step. F multiplies K by U on demand.
 * SetInitial must run before IsValid or CopyFrom, because U starts out null.
 */
using System;
using Objects.ComputationalElements;
using TeltaZo;
using UtilityLibrary.CSML;
using Matrix = UtilityLibrary.CSML.Matrix;
using UtilityLibrary.Tipi;

namespace Objects.ElementStates
{
    [Serializable]
    public class SlabState : BaseObjectStateDBclass
    {
        int _parentKey;
        [Serialize("ParentKey")]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }

        /// <summary>
        /// Null until SetInitial sizes it to parent.Aff.Count. IsValid and CopyFrom read its
        /// Length, so they require it to be set first.
        /// </summary>
        double[] _u;
        public double[] U { get { return _u; } set { _u = value; } }

        Matrix k;
        public Matrix K
        {
            get
            {
                return k;
            }
            set
            {
                k = value;

            }
        }

        /// <summary>
        /// Wraps U in a Matrix, multiplies K by it and returns column 0 of the product. The method
        /// returns null when U or K is missing or when the multiplication throws.
        /// </summary>
        public double[] F()
        {
            if (_u != null && K != null)
            {
                try
                {
                    Matrix u = new Matrix(_u);

                    Matrix f = K * u;

                    return f.GetColumn(0);
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        public SlabState()
        {
            Init(ElementTypeEnum.SlabState);
        }

        public SlabState(int parent)
        {
            Init(ElementTypeEnum.SlabState);
            _parentKey = parent;
        }

        public override bool IsValid()
        {
            bool _isValid = true;
            for (int i = 0; i < _u.Length; i++)
            {
                _isValid &= IsValid(_u[i]);
            }
            return _isValid;
        }

        /// <summary>
        /// A new array of doubles already holds zeros, so the loop only restates that.
        /// </summary>
        public void SetInitial(Slab parent)
        {
            _u = new double[parent.Aff.Count];
            for (int i = 0; i < _u.Length; i++) _u[i] = 0;
        }

        /// <summary>
        /// Copies as many values as this state's own U holds, so this U must already be sized and
        /// the source's U must be at least that long.
        /// </summary>
        public void CopyFrom(Slab source)
        {
            _parentKey = source.Key;
            for (int i = 0; i < _u.Length; i++) _u[i] = source.Status._u[i];
        }
    }
}
