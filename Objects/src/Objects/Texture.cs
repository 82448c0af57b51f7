/*
 * Keeps texture records and a key-sorted collection of them. Each TextureF holds a key, name, file
 * name, scale factor and default flag, all marked for dbo.Texture. It also holds a Texture2D that
 * carries no SavedToDb attribute. TexturesCollection wraps a SortedList keyed by integer and
 * reports the highest key in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable]
    public class TextureF
    {
        #region Fields
        private int _key;
        private Texture2D _texture2DXNA;
        private float _scaleFactor;
        /// <summary>
        /// New textures start as default until IsDefault is set to false.
        /// </summary>
        private bool _isDefault = true;

        private string _name;
        private string _fileName;
        #endregion Fields

        #region Properties
        [
            UtilityLibrary.Tipi.SavedToDb("dbo.Texture"),
            UtilityLibrary.Tipi.IndexDb(true)
        ]
        public int Key
        {
            get { return _key; }
            set { _key = value; }
        }
        [UtilityLibrary.Tipi.SavedToDb("dbo.Texture")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [UtilityLibrary.Tipi.SavedToDb("dbo.Texture")]
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Unlike the other properties, the graphics texture has no SavedToDb attribute, and it is
        /// null until assigned.
        /// </summary>
        public Texture2D Texture2DXNA
        {
            get { return _texture2DXNA; }
            set { _texture2DXNA = value; }
        }

        [UtilityLibrary.Tipi.SavedToDb("dbo.Texture")]
        public float ScaleFactor
        {
            get { return _scaleFactor; }
            set { _scaleFactor = value; }
        }

        [UtilityLibrary.Tipi.SavedToDb("dbo.Texture")]
        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }
        #endregion Properties
    }

    public class TexturesCollection
    {
        #region Fields
        /// <summary>
        /// SortedList keeps entries ordered by key, and its Add rejects a second entry with a key
        /// already present.
        /// </summary>
        private SortedList<int, TextureF> _collection = new SortedList<int, TextureF>();
        #endregion Fields

        #region Properties
        public SortedList<int, TextureF> Collection
        {
            get { return _collection; }
            // The setter swaps in another list; code holding the old reference keeps working on
            // the old one.
            set { _collection = value; }
        }
        #endregion Properties

        #region Methods
        public void Clear()
        {
            _collection.Clear();
        }

        /// <summary>
        /// Returns the highest key of the collection. Returns -1 if the collection is empty
        /// </summary>
        public int GetLastKey()
        {
            // Example: keys 2, 5 and 9 give 9. An empty collection gives -1, so adding 1 to the
            // result yields 0.
            int returnValue = -1;
            if (_collection.Count > 0)
            {
                returnValue = _collection.Keys.Max();
            }
            return returnValue;
        }
        #endregion Methods
    }
}
