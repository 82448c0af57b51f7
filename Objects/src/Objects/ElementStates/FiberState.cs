/*
 * Stores six-component U, V and A arrays for one fiber, keyed by the parent's key within an
 * analysis step. Only U is persisted; it goes component by component through private properties,
 * while V and A carry no Serialize attribute. SetInitial zeroes U, CopyFrom takes U from a fiber's
 * current status, and SetEnvelope folds another state into running maxima of absolute values.
 */
using System;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects.ElementStates
{
    [Serializable]
    public class FiberState : BaseObjectStateDBclass
    {
        int _parentKey;


        [IndexDb(true), Serialize("ParentKey")]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }

        /// <summary>
        /// Each array has six entries. The loops below index 0 to 5 without checking lengths, so
        /// any array assigned through a setter must keep at least six.
        /// </summary>
        double[] _u = new double[6], _v = new double[6], _a = new double[6];

        public double[] U { get { return _u; } set { _u = value; } }
        public double[] V { get { return _v; } set { _v = value; } }
        public double[] A { get { return _a; } set { _a = value; } }

        #region grip

        /// <summary>
        /// Each property maps one U entry to its own serialized name. It reads through the U
        /// property, so a replaced array is the one persisted.
        /// </summary>
        [Serialize("U1")]
        private double u1
        {
            get { return U[0]; }
            set { U[0] = value; }
        }
        [Serialize("U2")]
        private double u2
        {
            get { return U[1]; }
            set { U[1] = value; }
        }
        [Serialize("U3")]
        private double u3
        {
            get { return U[2]; }
            set { U[2] = value; }
        }
        [Serialize("U4")]
        private double u4
        {
            get { return U[3]; }
            set { U[3] = value; }
        }
        [Serialize("U5")]
        private double u5
        {
            get { return U[4]; }
            set { U[4] = value; }
        }
        [Serialize("U6")]
        private double u6
        {
            get { return U[5]; }
            set { U[5] = value; }
        }

        #endregion

        public FiberState()
            : base()
        {
            Init(ElementTypeEnum.FiberState);
        }

        public FiberState(int parent)
            : base()
        {
            Init(ElementTypeEnum.FiberState);
            _parentKey = parent;
        }

        /// <summary>
        /// Checks only U; V and A are not examined.
        /// </summary>
        public override bool IsValid()
        {
            bool _isValid = true;
            for (int i = 0; i < 6; i++)
            {
                _isValid &= IsValid(_u[i]);
            }
            return _isValid;
        }

        /// <summary>
        /// The parent argument is not read. Only U is reset, so V and A keep their values.
        /// </summary>
        public void SetInitial(Objects.Fiber parent)
        {
            for (int i = 0; i < 6; i++) _u[i] = 0;
        }

        /// <summary>
        /// Copies U element by element into this state's own array instead of sharing the source
        /// array; V and A are not copied.
        /// </summary>
        public void CopyFrom(Objects.Fiber source)
        {
            _parentKey = source.Key;
            for (int i = 0; i < 6; i++) _u[i] = source.Status._u[i];
        }

        /// <summary>
        /// Keeps the largest magnitude seen per component: a stored 0.3 and an incoming -0.5 give
        /// 0.5. Stored values are not made absolute, so a stored -0.7 against 0.5 also gives 0.5.
        /// </summary>
        public void SetEnvelope(FiberState other)
        {
            for (int i = 0; i < 6; i++)
            {
                _u[i] = Math.Max(_u[i], Math.Abs(other._u[i]));
                _v[i] = Math.Max(_v[i], Math.Abs(other._v[i]));
                _a[i] = Math.Max(_a[i], Math.Abs(other._a[i]));
            }
        }
    }
}
