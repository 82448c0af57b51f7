using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;

namespace CommonObjectCollection
{
    /// <summary>
    /// Layer Collection
    /// </summary>
    public class LayerCollection
    {
        /// <summary>
        /// Keys are assigned by Insert as one above the current highest key.
        /// </summary>
        private Dictionary<int, Objects.Object.Layer> _collection = new Dictionary<int, Objects.Object.Layer>();

        /// <summary>
        /// Dictionary dei layer
        /// </summary>
        public Dictionary<int, Objects.Object.Layer> Collection
        {
            get => _collection;
            set => _collection = value;
        }

        /// <summary>
        /// Holds only the layer from the most recent successful RemoveByKey; a later removal
        /// overwrites it.
        /// </summary>
        private Objects.Object.Layer _GroupRemovedFromCollection = null;
        /// <summary>
        /// Riferimento globale e temporaneo all'elemento rimossi dalla collezione (con RemoveByKey)
        /// </summary>
        public Objects.Object.Layer GroupRemovedFromCollection
        {
            get { return _GroupRemovedFromCollection; }
            set { _GroupRemovedFromCollection = value; }
        }

        /// <summary>
        /// This is only a key; it is not checked against the collection, and Get falls back to a
        /// default layer when the key is absent.
        /// </summary>
        private int _LayerCurrentKey;
        /// <summary>
        /// Chiave del layer corrente
        /// </summary>
        public int LayerCurrent
        {
            get { return _LayerCurrentKey; }
            set { _LayerCurrentKey = value; }
        }

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            _collection.Clear();
        }

        /// <summary>
        /// Count
        /// </summary>
        public int Count()
        {
            return _collection.Count;
        }

        /// <summary>
        /// Inserisce ESclusivamente elementi di tipo Layer nella collezione
        /// </summary>
        public void Insert(Objects.Object.Layer layer)
        {
            // A Key of zero or less becomes max + 1, e.g. keys 1 and 3 give 4. TryAdd leaves an
            // existing entry under the same key unchanged.
            int lastKey = getLastKey();
            if (layer.Key <= 0)
                layer.Key = ++lastKey;
            lock (layer)
                _collection.TryAdd(layer.Key, layer);
        }

        /// <summary>
        /// Layer dalla chiave
        /// </summary>
        public Objects.Object.Layer Get(int chiave)
        {
            // A missing key never yields null here: a new layer named "0" with the first default
            // colour is built on every call and is not added to the collection.
            _collection.TryGetValue(chiave, out Objects.Object.Layer layer);
            //Se il layer è null restituisce un layer di default 0
            if (layer == null)
                layer = new Objects.Object.Layer("0", UtilityLibrary.DefaultValues.ColorsXNA[0], true, false);
            return layer;
        }

        /// <summary>
        /// Ultima chiave nella collezione
        /// </summary>
        public int getLastKey()
        {
            // An empty collection returns 0, so the first assigned key is 1.
            int myReturn = 0;
            if (_collection.Count > 0)
                myReturn = _collection.Keys.Max();
            return myReturn;
        }

        /// <summary>
        /// Layer Key
        /// </summary>
        public int? getLayerKey(string Name)
        {
            // Names are compared exactly, case included. With duplicate names the first in
            // dictionary enumeration order wins, and no match returns null.
            var l = _collection.Values.Where(x => x.Name == Name);
            if (l.Count() > 0)
                return l.First().Key;
            else
                return null;
        }

        /// <summary>
        /// Rimuove oggetto dalla collection, nel caso la funzione vada in successo il Layer rimmosso dalla 
        /// colleizone è visibile all'interno della variabile globale e temporanea GroupRemovedFromCollection
        /// </summary>
        public bool RemoveByKey(int key)
        {
            try
            {
                // Exceptions are reported as false rather than propagated.
                return _collection.TryRemove(key, out _GroupRemovedFromCollection);
            }
            catch
            {
                return false;
            }
        }
    }
}
