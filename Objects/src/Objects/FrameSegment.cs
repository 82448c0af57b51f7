using System;
using System.Linq;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects
{
    [Serializable]
    public class FrameSegment : BaseObject
    {
        // tutti valori relativi non viene messo relativo e assoluto perchè si ha già il riferimento al parent
        // che in questo caso potrebbe essere singolarmente la sezione o un sistema strutturale o un'excavation
        #region Fields
        private int _parentKey;
        /// <summary>
        /// X1 and X2 are positions relative to the parent, so they are not split into relative and
        /// absolute values.
        /// </summary>
        private float _x1;  // coordinata del punto iniziale
        private float _x2;   // coordinata del punto finale
        private int _sectionKey;
        private FrameSegmentTypeEnum _FrameSegmentType = FrameSegmentTypeEnum.InExcavation; //Set a valore di default

        #endregion Fields

        #region Properties

        [
           UtilityLibrary.Tipi.SavedToDb("dbo.FrameSegment"),
           UtilityLibrary.Tipi.IndexDb(true)
        ]
        public int ParentKey
        {
            get { return this._parentKey; }
            set { this._parentKey = value; }
        }

        [UtilityLibrary.Tipi.SavedToDb("dbo.FrameSegment")]
        public float X1
        {
            get { return this._x1; }
            set { this._x1 = value; }
        }

        [UtilityLibrary.Tipi.SavedToDb("dbo.FrameSegment")]
        public float X2
        {
            get { return this._x2; }
            set { this._x2 = value; }
        }

        [UtilityLibrary.Tipi.SavedToDb("dbo.FrameSegment")]
        public int SectionKey
        {
            get { return this._sectionKey; }
            set { this._sectionKey = value; }
        }

        [UtilityLibrary.Tipi.SavedToDb("dbo.FrameSegment")]
        public FrameSegmentTypeEnum FrameSegmentType
        {
            get { return this._FrameSegmentType; }
            set { this._FrameSegmentType = value; }
        }

        #endregion Properties

        #region Constructors
        public FrameSegment() : base() { }
        public FrameSegment(int parentKey, float X1, float X2, int SectionKey) : base()
        {
            // When X1 >= X2 the constructor returns early and every field keeps its default value:
            // parent 0, both coordinates 0, section 0. Callers can't tell this from a valid
            // segment.
            if (X1 >= X2) return; //L'oggetto non viene creato correttamente

            this._parentKey = parentKey;
            this._x1 = X1;
            this._x2 = X2;
            this._sectionKey = SectionKey;
        }

        /// <summary>
        /// Unlike the constructor above, this one neither checks X1 &lt; X2 nor sets ParentKey.
        /// </summary>
        public FrameSegment(int SectionKey, float X1, float X2)
        {
            this._sectionKey = SectionKey;
            this._x1 = X1;
            this._x2 = X2;
        }
        #endregion Constructors

    }

    /// <summary>
    /// The segments are assumed to be laid end to end in key order, starting from 0.
    /// </summary>
    [Serializable]
    public class FrameSegmentCollection : BaseObjectCollection
    {
        #region Methods
        /// <summary>
        /// Returns the length of the entire FrameSegmentCollection. Returns 0 if Collection is empty
        /// </summary>
        public float GetLength()
        {
            float returnValue = 0;
            if (this.Count > 0)
            {
                // Gives the X2 of the segment with the highest key, not a sum of lengths. For
                // example, segments [0,2] and [2,5] give 5; a first segment that starts at 1 would
                // still add that 1 to the result.
                returnValue = (this.Collection.Last().Value as FrameSegment).X2;
            }
            return returnValue;
        }
        #endregion Methods
    }
}
