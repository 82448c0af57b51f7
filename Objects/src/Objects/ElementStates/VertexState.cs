/*
 * Holds a six-component displacement U for one vertex, keyed by the parent's key within an
 * analysis step and persisted entry by entry through private properties. SetInitial zeroes U.
 * CopyFrom takes U from a vertex's current status, and SetEnvelope keeps the largest absolute
 * value seen per component across states.
 */
using System;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects.ElementStates
{
    [Serializable]
    public class VertexState : BaseObjectStateDBclass
    {
        int _parentKey;

        [IndexDb(true), Serialize("ParentKey")]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }

        /// <summary>
        /// Six entries; IsValid, SetInitial, CopyFrom and SetEnvelope index 0 to 5 without checking
        /// the length, so any array assigned through U must keep at least six.
        /// </summary>
        double[] _u = new double[6];

        public double[] U { get { return _u; } set { _u = value; } }

        #region grip

        /// <summary>
        /// Each private property maps one U entry to its own serialized name, reading through the U
        /// property so that a replaced array is the one persisted.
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

        public VertexState()
            : base()
        {
            Init(ElementTypeEnum.VertexState);
        }

        public VertexState(int parent)
            : base()
        {
            Init(ElementTypeEnum.VertexState);
            _parentKey = parent;
        }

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
        /// The parent argument is not read; only U is reset.
        /// </summary>
        public void SetInitial(Objects.Vertex parent)
        {
            for (int i = 0; i < 6; i++) _u[i] = 0;
        }

        /// <summary>
        /// Reads the source through its public U property and copies each value into this state's
        /// own array instead of sharing it.
        /// </summary>
        public void CopyFrom(Objects.Vertex source)
        {
            _parentKey = source.Key;
            for (int i = 0; i < 6; i++) _u[i] = source.Status.U[i];
        }

        /// <summary>
        /// Stored values are not made absolute first: a stored -0.4 against an incoming 0.2 gives
        /// 0.2, and a stored 0.6 against -0.3 stays 0.6.
        /// </summary>
        public void SetEnvelope(VertexState other)
        {
            for (int i = 0; i < 6; i++)
                _u[i] = Math.Max(_u[i], Math.Abs(other._u[i]));
        }
    }
}
