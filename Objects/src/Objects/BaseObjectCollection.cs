/*
 * Keeps BaseObject instances in a dictionary by integer key and hands out new keys. The Insert
 * overload without a key draws keys from newKey, which counts up from a cached highest key, and
 * retries until the dictionary accepts one; each draw also writes the key into the object.
 * RemoveByKey and Clear reset the cached highest key, and the next draw recomputes it from the
 * keys still present. Lookups return null rather than throwing when a key is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaZo;
using UtilityLibrary;

namespace Objects
{
    [Serializable]
    public class BaseObjectCollection
    {
        #region members
        private object oLock = new object();
        //the keys are unequal and in random order
        private Dictionary<int, BaseObject> _collection = new Dictionary<int, BaseObject>();
        //maximum value used as key
        private int _lastKey = (int)Defs.Null;
        //last object deleted from collection
        private BaseObject _baseRemovedFromCollection;
        #endregion members

        #region properties
        public Dictionary<int, BaseObject> Collection
        {
            get { return _collection; }
            set { _collection = value; }
        }

        public int Count
        {
            get { return _collection.Count; }
        }

        public BaseObject ObjectRemovedFromCollection
        {
            get { return _baseRemovedFromCollection; }
            set { _baseRemovedFromCollection = value; }
        }
        #endregion properties

        #region metodi
        #region metodi di insert
        public void Insert(BaseObject Object)
        {
            lock (_collection)
            {
                // The retry skips keys already taken, for example by the keyed Insert overload,
                // which does not move the cached highest key: with keys {1,2} cached and key 3
                // added directly, the next draw gets 3, fails, then gets 4.
                do
                {
                    Object.Key = newKey;
                } while (!_collection.TryAdd(Object.Key, Object));
            }
        }
        public void Insert(int key, BaseObject Object)
        {
            _collection.TryAdd(key, Object);
        }
        #endregion metodi di insert

        #region metodi di retrive
        public BaseObject Get(int chiave)
        {
            BaseObject result;
            _collection.TryGetValue(chiave, out result);
            return result;
        }
        public virtual BaseObject this[int i]
        {
            get
            {
                BaseObject result;
                _collection.TryGetValue(i, out result);
                return result;
            }
        }

        #region gestione chiavi
        private int lastKey
        {
            get
            {
                lock (oLock)
                {
                    // Recomputed lazily after a reset: keys {3,7} give 7 and an empty collection
                    // gives 0, so the next new key is 8 or 1.
                    if (Defs.IsNull(_lastKey))
                        _lastKey = (_collection.Keys.Count == 0 ? 0 : _collection.Keys.Max());
                    return _lastKey;
                }
            }
            set { _lastKey = value; }
        }
        public int newKey
        {
            get
            {
                lock (oLock)
                {
                    lastKey++;
                    return lastKey;
                }
            }
        }
        public int GetFirstKey()
        {
            int key = 0;

            if (_collection.Count > 0)
            {
                // This follows dictionary enumeration order, so it is not necessarily the smallest
                // key; 0 means the collection is empty.
                key = _collection.First().Key;
            }
            return key;
        }

        #endregion gestione chiavi

        #endregion metodi di retrive

        #region metodi di remove
        /// <summary>
        /// Remove first oggeto by key
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>the result of removal from collection</returns>
        public bool RemoveByKey(int key)
        {
            try
            {
                var remove = _collection.TryRemove(key, out _baseRemovedFromCollection);
                // Reset so the next new key comes from the keys that remain; removing the highest
                // key lets it be handed out again.
                _lastKey = (int)Defs.Null;
                return remove;
            }
            catch (Exception ex)
            {
                // Any exception during removal is reported as a failed removal.
                return false;
            }
        }
        #endregion metodi di remove

        /// <summary>
        /// clear current collection
        /// </summary>
        public void Clear()
        {
            _collection.Clear();
            _lastKey = (int)Defs.Null;
        }
        #endregion metodi

    }
}
