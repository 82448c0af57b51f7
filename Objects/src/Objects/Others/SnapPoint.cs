/*
 * Describes a snap candidate: a snap type, the snapped point, a distance, and a line through Pt1
 * and Pt2 that counts as bounded when Limited is true. The two SetSnap overloads set the type and
 * point and choose whether the line is bounded. Intersection intersects the two snaps' lines with
 * Operations.FindIntersectionTwoLines. It passes IntervalEnum.Closed for a bounded line and
 * IntervalEnum.Internal for an unbounded one, and always puts the bounded line first. Pt3, Pt4 and
 * Distance are only stored.
 */
namespace Objects.Others
{
    using Microsoft.Xna.Framework;
    using System;
    using UtilityLibrary.Matematics;
    using UtilityLibrary.Tipi;

    [Serializable]
    public class SnapPoint
    {
        // Fields
        private float _distance;
        private bool _limited;
        private Vector3 _Point;
        private Vector3 _Pt1;
        private Vector3 _Pt2;
        private Vector3 _Pt3;
        private Vector3 _Pt4;
        private UtilityLibrary.Tipi.SnapTypeEnum _SnapType;

        // Methods
        public bool Intersection(SnapPoint other, out Vector3 p, float toll)
        {
            bool found = false;
            p = Vector3.Zero;
            if (this._limited && other._limited)
            {
                Vector3 point = new Vector3();
                if (Operations.FindIntersectionTwoLines(this._Pt1, this._Pt2, other._Pt1, other._Pt2, out point, IntervalEnum.Closed, IntervalEnum.Closed, toll))
                {
                    found = true;
                    p = point;
                }
            }
            else if (this._limited && !other._limited)
            {
                Vector3 point = new Vector3();
                if (Operations.FindIntersectionTwoLines(this._Pt1, this._Pt2, other.Pt1, other.Pt2, out point, IntervalEnum.Closed, IntervalEnum.Internal, toll))
                {
                    found = true;
                    p = point;
                }
            }
            else if (!this._limited && other._limited)
            {
                Vector3 point = new Vector3();
                // The arguments are swapped so the bounded line comes first and takes the Closed
                // interval, the same as the case above it.
                if (Operations.FindIntersectionTwoLines(other._Pt1, other._Pt2, this._Pt1, this._Pt2, out point, IntervalEnum.Closed, IntervalEnum.Internal, toll))
                {
                    found = true;
                    p = point;
                }
            }
            else
            {
                Vector3 point = new Vector3();
                if (Operations.FindIntersectionTwoLines(this._Pt1, this._Pt2, other.Pt1, other.Pt2, out point, IntervalEnum.Internal, IntervalEnum.Internal, toll))
                {
                    found = true;
                    p = point;
                }
            }
            return found;
        }

        public void SetSnap(UtilityLibrary.Tipi.SnapTypeEnum SnapType, Vector3 Point)
        {
            this._SnapType = SnapType;
            this._Point = Point;
            // Pt1 and Pt2 keep whatever they held before, and Intersection still reads them, now
            // with the Internal interval.
            this._limited = false;
        }

        public void SetSnap(UtilityLibrary.Tipi.SnapTypeEnum SnapType, Vector3 Point, Vector3 Pt1, Vector3 Pt2)
        {
            this._SnapType = SnapType;
            this._Point = Point;
            // Marks the Pt1–Pt2 line as bounded, so Intersection uses Closed for it.
            this._limited = true;
            this._Pt1 = Pt1;
            this._Pt2 = Pt2;
        }

        // Properties
        public float Distance
        {
            get
            {
                return this._distance;
            }
            set
            {
                this._distance = value;
            }
        }

        /// <summary>
        /// Writing this directly changes the interval Intersection uses without changing Pt1 or
        /// Pt2.
        /// </summary>
        public bool Limited
        {
            get
            {
                return this._limited;
            }
            set
            {
                this._limited = value;
            }
        }

        public Vector3 Pt1
        {
            get
            {
                return this._Pt1;
            }
            set
            {
                this._Pt1 = value;
            }
        }

        public Vector3 Pt2
        {
            get
            {
                return this._Pt2;
            }
            set
            {
                this._Pt2 = value;
            }
        }

        /// <summary>
        /// Pt3 and Pt4 are read by neither SetSnap nor Intersection.
        /// </summary>
        public Vector3 Pt3
        {
            get
            {
                return this._Pt3;
            }
            set
            {
                this._Pt3 = value;
            }
        }

        public Vector3 Pt4
        {
            get
            {
                return this._Pt4;
            }
            set
            {
                this._Pt4 = value;
            }
        }

        public Vector3 Point
        {
            get
            {
                return this._Point;
            }
            set
            {
                this._Point = value;
            }
        }

        public UtilityLibrary.Tipi.SnapTypeEnum SnapType
        {
            get
            {
                return this._SnapType;
            }
            set
            {
                this._SnapType = value;
            }
        }
    }
}
