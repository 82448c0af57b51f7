/*
 * Records one quad's seven-component displacement U and stiffness K per analysis step, keyed by
 * the parent's key, with U persisted entry by entry through private properties. SetInitial resets
 * the quad's spring and zeroes U and f. CopyFrom takes K and U from a quad's current status, and
 * SetEnvelope keeps per-component maxima of absolute values.
 */
using System;
using Microsoft.Xna.Framework;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects.ElementStates
{
    [Serializable]
    public class QuadState : BaseObjectStateDBclass
    {

        /// <summary>
        /// Read and written only by SetEnvelope, as running maxima.
        /// </summary>
        double _upx, _upy;
        int _parentKey;

        [IndexDb(true), Serialize("ParentKey")]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }

        /// <summary>
        /// Seven entries; every loop below indexes 0 to 6 without checking the length.
        /// </summary>
        double[] _u = new double[7];
        /// <summary>
        /// Public field with no Serialize attribute. SetInitial sets it to zero, and nothing else
        /// here writes it.
        /// </summary>
        public double f;

        public double[] U { get { return _u; } set { _u = value; } }
        /// <summary>
        /// Each read builds a new vector from U[0] to U[2] narrowed to float, so assigning to its
        /// components does not change U.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 Uvect { get { return new Microsoft.Xna.Framework.Vector3((float)U[0], (float)U[1], (float)U[2]); } }


        double _k;
        [Serialize("K")]
        public double K
        {
            get { return _k; }
            set
            {
                _k = value;
            }
        }

        public QuadState()
            : base()
        {
            Init(ElementTypeEnum.QuadState);
        }
        public QuadState(Int32 parent)
            : base()
        {
            Init(ElementTypeEnum.QuadState);
            _parentKey = parent;
        }

        /// <summary>
        /// Leaves ParentKey at zero. Through SetInitial it resets the quad's spring and zeroes U
        /// and f.
        /// </summary>
        public QuadState(Quad q)
        {
            Init(ElementTypeEnum.QuadState);
            this.SetInitial(q);
        }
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
        [Serialize("U7")]
        private double u7
        {
            get { return U[6]; }
            set { U[6] = value; }
        }
        #endregion
        public override bool IsValid()
        {
            bool _isValid = true;

            _isValid &= IsValid(_k);

            for (int i = 0; i < 7; i++)
            {
                _isValid &= IsValid(_u[i]);
            }

            return _isValid;
        }

        /// <summary>
        /// Sets Spring.K_tang back to Spring.K before calling Spring.SetInitial, then zeroes U and
        /// f. This state's K is left unchanged.
        /// </summary>
        public void SetInitial(Objects.Quad parent)
        {
            parent.Spring.K_tang = parent.Spring.K;
            parent.Spring.SetInitial(); 
            for (int i = 0; i < 7; i++) _u[i] = 0;
            f = 0;
        }

        /// <summary>
        /// Copies K and U element by element from the quad's current status; f is not copied.
        /// </summary>
        public void CopyFrom(Objects.Quad source)
        {
            _parentKey = source.Key;
            _k = source.Status._k;
            for (int i = 0; i < 7; i++) _u[i] = source.Status._u[i];
        }

        /// <summary>
        /// Stored values are not made absolute before the comparison: a stored -0.2 against an
        /// incoming 0.1 gives 0.1.
        /// </summary>
        public void SetEnvelope(QuadState other)
        {
            for (int i = 0; i < 7; i++)
                _u[i] = Math.Max(_u[i], Math.Abs(other._u[i]));

            _upx = Math.Max(_upx,Math.Abs(other._upx));
            _upy = Math.Max(_upy, Math.Abs(other._upy));
        }
    }
}
