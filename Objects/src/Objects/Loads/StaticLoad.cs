/*
 * An Element that bundles a static load: arrays of force and moment vectors, the points they act
 * at, a distribution kind and the type and id of the loaded element. It is a plain data holder
 * with no computation.
 */
using Microsoft.Xna.Framework;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects.Loads
{
    public class StaticLoad : Element
    {
        private Vector3[] _f;
        private Vector3[] _m;

        private ElementTypeEnum _elementType;
        private int _elementId;

        public Vector3[] F
        {
            get
            {
                return _f;
            }
            set
            {
                _f = value;
            }
        }
        public Vector3[] M
        {
            get
            {
                return _m;
            }
            set
            {
                _m = value;
            }
        }
        /// <summary>
        /// ElementType and ElementId are only stored values; nothing here looks the element up.
        /// </summary>
        public ElementTypeEnum ElementType
        {
            get
            {
                return _elementType;
            }
            set
            {
                _elementType = value;
            }
        }
        public int ElementId
        {
            get
            {
                return _elementId;
            }
            set
            {
                _elementId = value;
            }
        }

        private Vector3[] _points;
        public Vector3[] Points
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
            }
        }

        private LoadDistributionEnum _distribution;
        public LoadDistributionEnum Distribution
        {
            get
            {
                return _distribution;
            }
            set
            {
                _distribution = value;
            }
        }

        /// <summary>
        /// Leaves all arrays null and the enum and id at their defaults.
        /// </summary>
        public StaticLoad()
            : base()
        {

        }
        /// <summary>
        /// Stores the caller's arrays by reference, without copying or checking that f, m and
        /// points have matching lengths, so later edits to those arrays show through this load.
        /// </summary>
        public StaticLoad(LoadDistributionEnum distribution, ElementTypeEnum elementType, int elementId, Vector3[] f, Vector3[] m, Vector3[] points)
            : this()
        {
            this._distribution = distribution;
            this._elementType = elementType;
            this._elementId = elementId;
            this._f = f;
            this._m = m;
            this._points = points;
        }
    }
}
