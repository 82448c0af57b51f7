/*
 * Describes a slab edge as a serializable object identified by Key within its own kind and by
 * ParentKey to the structure it belongs to. It also holds an angle, Alpha, and a list of element
 * key and type pairs that is serialized under DownloadElements, with one DownloadElement entry per
 * item.
 */
using System;
using System.Collections.Generic;
using TeltaZo;
using UtilityLibrary;
using ModelLibrary;
using System.Runtime.Serialization.Formatters.Binary;

namespace Objects.ComputationalElements
{
    [Serializable()]
    public class SlabEdge
    {
        #region Variables

        private int _key;
        private int _parentKey;
        private float _alpha;
        private List<KeyElementTypePair> _DownloadElements;

        #endregion
        #region Properties

        /// <summary>
        /// Identificatore univoco dell'oggetto all'interno della propria tipologia
        /// </summary>
        [Serialize(Name = "Key")]
        public int Key
        {
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// Identificatore della struttura a cui l'oggetto appartiene
        /// </summary>
        [Serialize(Name = "ParentKey")]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }

        /// <summary>
        /// Angle of the grid's face and the axes
        /// </summary>
        [Serialize(Name = "Alpha")]
        public float Alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }

        [SerializeList(Name = "DownloadElements", ItemName = "DownloadElement")]
        public List<KeyElementTypePair> DownloadElements
        {
            get { return _DownloadElements; }
            set { _DownloadElements = value; }
        }

        #endregion
        #region Constructor

        public SlabEdge()
        {
            // Creating the list here means a new edge starts with an empty DownloadElements
            // instead of null. The setter can still replace it with null, so readers of the list
            // cannot assume it is present after an assignment.
            this._DownloadElements = new List<KeyElementTypePair>();
        }

        #endregion
    }
}
