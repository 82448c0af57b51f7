using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;

namespace CommonObjectCollection
{
    /// <summary>
    /// Collezione di GridCoordinate (griglie di analisi)
    /// </summary>
    public class GridCoordinateCollection
    {
        /// <summary>
        /// Keys are the collection's own numbering; Insert assigns them, and Collection can replace
        /// the whole dictionary.
        /// </summary>
        private Dictionary<int, Objects.Object.GridCoordinate> _collection = new Dictionary<int, Objects.Object.GridCoordinate>();

        /// <summary>
        /// Collezione
        /// </summary>
        public Dictionary<int, Objects.Object.GridCoordinate> Collection
        {
            get => _collection;
            set => _collection = value;
        }

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            _collection.Clear();
        }

        /// <summary>
        /// Count di _collection
        /// </summary>
        public int Count => _collection.Count;

        /// <summary>
        /// Holds only the item from the most recent successful RemoveByKey; a later removal
        /// overwrites it.
        /// </summary>
        private Objects.Object.GridCoordinate _GridCoordinateRemovedFromCollection = null;
        /// <summary>
        /// Riferimento globale e temporaneo all'elemento rimosso dalla collezione (con RemoveByKey)
        /// </summary>
        public Objects.Object.GridCoordinate GridCoordinateRemovedFromCollection
        {
            get { return _GridCoordinateRemovedFromCollection; }
            set { _GridCoordinateRemovedFromCollection = value; }
        }

        /// <summary>
        /// Inserimento GridCoordinate
        /// </summary>
        public void Insert(Objects.Object.GridCoordinate Group)
        {
            // A Key of zero or less becomes one above the current highest, e.g. existing keys 1
            // and 4 give 5. An empty collection gives 1.
            int lastKey = getLastKey();
            if (Group.Key <= 0)
                Group.Key = ++lastKey;
            // The lock is taken on the inserted object, not on the dictionary, so it does not
            // serialize concurrent inserts into the collection.
            lock (Group)
                _collection[Group.Key] = Group;
        }

        /// <summary>
        /// Get di GridCoordinate in base alla chiave
        /// </summary>
        public Objects.Object.GridCoordinate Get(int chiave)
        {
            // A missing key returns null rather than throwing.
            _collection.TryGetValue(chiave, out Objects.Object.GridCoordinate Group);
            return Group;
        }

        /// <summary>
        /// Get ultima chiave associata ad un GridCoordinate
        /// </summary>
        public int getLastKey()
        {
            // An empty collection returns 0, so the first assigned key is 1.
            int myReturn = 0;
            if (_collection.Count > 0)
                myReturn = _collection.Select(rec => rec.Key).Max();
            return myReturn;
        }

        /// <summary>
        /// Rimuove oggetto dalla collection, nel caso la funzione vada in successo il GridCoordinate rimmosso dalla 
        /// colleizone è visibile all'interno della variabile globale e temporanea GridCoordinateRemovedFromCollection
        /// </summary>
        public bool RemoveByKey(int key)
        {
            try
            {
                // On failure the removed-item field is set by the out parameter, and any exception
                // is reported as false.
                return _collection.TryRemove(key, out _GridCoordinateRemovedFromCollection);
            }
            catch
            {
                return false;
            }
        }
    }
}
