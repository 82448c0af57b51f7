/*
 * Groups three settable values that describe an intersection: an element stored as a plain object,
 * the Vector3 point of the intersection, and a TypeIntersectionEnum kind; nothing is filled in
 * until a caller assigns it.
 */
using Microsoft.Xna.Framework;
using UtilityLibrary.Tipi;

namespace CommonObject
{
    public class InfoIntersection
    {
        private TypeIntersectionEnum _typeIntersection;
        /// <summary>
        /// Typed as object so any element kind fits; readers must cast it, and get null when it was
        /// never assigned.
        /// </summary>
        private object _elementIntersected;
        private Vector3 _pointIntersection;

        /// <summary>
        /// Elemento di riferimento
        /// </summary>
        public object ElementIntersected
        {
            get { return _elementIntersected; }
            set { _elementIntersected = value; }
        }
                /// <summary>
        /// Punto di riferimento
        /// </summary>
        public Vector3 PointIntersection
        {
            get { return _pointIntersection; }
            set { _pointIntersection = value; }
        }
        public TypeIntersectionEnum TypeIntersection
        {
            get { return _typeIntersection; }
            set { _typeIntersection = value; }
        }
    }
}
