using Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaZo;
using UtilityLibrary;

namespace CommonObjectCollection
{
    /// <summary>
    /// Collezione di LineReference
    /// </summary>
    public class LineReferenceCollection
    {
        /// <summary>
        /// Keys come from newKey, a cached counter that is rebuilt from the highest key after
        /// RemoveByKey or Clear.
        /// </summary>
        private Dictionary<int, LineReference> _collection = new Dictionary<int, LineReference>();

        /// <summary>
        /// Collezione
        /// </summary>
        public Dictionary<int, LineReference> Collection
        {
            get => _collection;
            set => _collection = value;
        }

        /// <summary>
        /// Count di _collection
        /// </summary>
        public int Count => _collection.Count;

        private LineReference _LineReferenceRemovedFromCollection = null;

        /// <summary>
        /// Riferimento globale e temporaneo all'elemento rimosso dalla collezione (con RemoveByKey)
        /// </summary>
        public LineReference LineReferenceRemovedFromCollection
        {
            get { return _LineReferenceRemovedFromCollection; }
            set { _LineReferenceRemovedFromCollection = value; }
        }

        /// <summary>
        /// Inserimento LineReference
        /// </summary>
        public void Insert(LineReference LineReference)
        {
            // A line coincident with one already stored is silently dropped and receives no key.
            lock (LineReference)
            {
                if (_collection.Where(x => x.Value.IsCoincident(LineReference)).AsParallel().Count() > 0) 
                    return;

                // A key is taken from the counter even when the line already has a positive Key.
                // The entry is stored under LineReference.Key, and the cache is reset so later keys
                // start above it.
                int newKey = this.newKey;
                if (LineReference.Key <= 0)
                    LineReference.Key = newKey;
                _collection.TryAdd(LineReference.Key, LineReference);
                _lastKey = (int)Defs.Null;
            }
        }

        /// <summary>
        /// Get di LineReference in base alla chiave
        /// </summary>
        public LineReference Get(int chiave)
        {
            _collection.TryGetValue(chiave, out LineReference LineReference);
            return LineReference;
        }

        private object oLock = new object();
        /// <summary>
        /// The Defs.Null marker means the cache is unset; the next read recomputes it from the keys
        /// present.
        /// </summary>
        private int _lastKey = (int)Defs.Null;
        private int lastKey
        {
            get
            {
                lock (oLock)
                {
                    // The cache is rebuilt lazily, e.g. keys 2 and 7 give 7, and no keys give 0.
                    if (Defs.IsNull(_lastKey))
                        _lastKey = _collection.Keys.Count == 0 ? 0 : _collection.Keys.Max();
                    return _lastKey;
                }
            }
            set
            {
                _lastKey = value;
            }
        }
        /// <summary>
        /// Get next key
        /// </summary>
        public int newKey
        {
            get
            {
                int myReturn;
                // Reading and advancing the counter under one lock keeps two callers from getting
                // the same key. With a cached 7, this returns 8 and leaves 8 cached.
                lock (oLock)
                {
                    var k = lastKey;
                    lastKey = k + 1;
                    myReturn = lastKey;
                }
                return myReturn;
            }
        }

        /// <summary>
        /// Get prima chiave presente nella collezione
        /// </summary>
        public int GetFirstKey()
        {
            // The result is the first key in dictionary enumeration order, not the smallest. An
            // empty collection returns 0.
            int myReturn = 0;
            if (_collection.Count > 0)
                myReturn = _collection.First().Key;
            return myReturn;
        }

        /// <summary>
        /// Rimuove oggetto dalla collection, nel caso la funzione vada in successo il LineReference rimmosso dalla 
        /// colleizone è visibile all'interno della variabile globale e temporanea LineReferenceRemovedFromCollection
        /// </summary>
        public bool RemoveByKey(int key)
        {
            try
            {
                bool myReturn = _collection.TryRemove(key, out _LineReferenceRemovedFromCollection);
                // Resetting the cache makes the next key max + 1 of what remains, so a removed
                // highest key can be handed out again.
                _lastKey = (int)Defs.Null;
                return myReturn;
            }
            catch
            {
                return false;
            }
        }

        public void Clear()
        {
            _collection.Clear();
            _lastKey = (int)Defs.Null;
        }
    }
}
