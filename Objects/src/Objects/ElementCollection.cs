using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;

using System.Windows;
using Microsoft.Xna.Framework;
using UtilityLibrary.Tipi;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using Defs = TeltaZo.Defs;
using Objects.Template;


namespace Objects
{
    /// <summary>
    /// ElementCollection in the collection of every elements (node, spring, frame...) of a model build by UtlityLibrary.
    /// </summary>
    [Serializable()]
    public class ElementCollection<T> : ElementCollectionBase where T : Element
    {
        /// <summary>
        /// SuspendEvents is used to start or suspend events on AddEventHandler.
        /// If true, clone and model modified are not written
        /// </summary>
        public static bool SuspendEvents = false;

        /// <summary>
        /// ElementCollection index
        /// </summary>
        /// <param name="i">Index of ElementCollection</param>
        public virtual T this[int i]
        {
            get
            {
                T e = default;
                // Missing keys leave e at default, so the indexer returns null instead of
                // throwing.
                Collection.TryGetValue(i, out e);
                if (e == null)
                    return null;
                else
                    return e;
            }
        }


        /// <summary>
        /// Contains a list of Element, such as Nodes, Springs, Frames ecc...
        /// </summary>
        private Dictionary<int, T> _collection = new Dictionary<int, T>();

        /// <summary>
        /// Get or Set ElementCollection:Dictionary of Element
        /// </summary>
        public Dictionary<int, T> Collection
        {
            get { return _collection; }
            set { _collection = value; }
        }


        /// <summary>
        /// Get all Keys of the collection
        /// </summary>
        public override IEnumerable<int> Keys => _collection.Keys;
        /// <summary>
        /// Get all Values of the collection
        /// </summary>
        public IEnumerable<T> Values => _collection.Values;
       

        /// <summary>
        /// Get how many elements of the collection
        /// </summary>
        public override int Count => _collection.Count;

        /// <summary>
        /// Counts how many components have a Material key not null
        /// </summary>
        /// <returns></returns>
        public int CountMaterialKeyPositive()
        {
            // An empty collection answers 0 without building the query.
            if (_collection.Count == 0) return 0;
            return _collection.Values.Where(x => x.GetMaterialKey() > 0).Count();
        }
        /// <summary>
        /// Counts how many frames use the TimoshenkoGDB beam theory
        /// </summary>
        /// <returns></returns>
        public int CountFrameGDB()
        {
            if (_collection.Count == 0) return 0;
            // Cast<Frame> throws InvalidCastException on the first element that is not a Frame, so
            // call this only on a frame collection.
            return _collection.Values.Cast<Frame>().Where(x => x.BeamTheory == TypeBeamEnum.TimoshenkoGDB).Count();
        }

       
        /// <summary>
        /// Insert a new Element in the collection
        /// </summary>
        /// <param name="Element"></param>
        public void Insert(T Element)
        {
            lock (_collection)
            {
                // newKey moves lastKey forward under oLock, so two inserts never get the same key
                // even when lastKey was reset to Defs.Null.
                var key = newKey;
                // Nodes are not flagged as geometry-modified and raise no ElementAdded notice
                // below; only other element types do.
                if (!(Element is Node)) Element.IsGeometryModified = true;
                Element.Key = key;
                _collection[key] = Element;
                AddEventsHandler(Element);
                //Modifica del Modello ==> memorizza oldState
                if (!SuspendEvents && !(Element is Node))
                {
                    // The clone is taken after the key is assigned, so the undo state carries the
                    // new key.
                    BaseObject oldStatus = Element.Clone();
                    OnChangedIsModelModified(oldStatus, ActionOnModelEnum.Insert);
                }
            }
        }

        /// <summary>
        /// This overload keeps the caller's key and does not touch Element.Key, lastKey,
        /// IsGeometryModified or the model-modified notice; the caller must keep Element.Key equal
        /// to key and, after inserting above lastKey, reset lastKey so newKey does not reuse it.
        /// </summary>
        public void Insert(int key, T Element, bool addEventsHandler = true)
        {
            // The lock is on _collection, the same one Insert and Update take.
            lock (_collection)
            {
                _collection[key] = Element;

                //Eventi
                if (addEventsHandler) AddEventsHandler(Element);
            }
        }

        //Update value of the collection
        public bool Update(int key, T newValue)
        {
            lock (_collection)
            {
                lock (newValue)
                {
                    // Update never adds: an unknown key returns false and leaves the collection
                    // unchanged.
                    if (_collection.ContainsKey(key))
                    {
                        _collection[key] = newValue;
                        // Handlers are attached to the new value only; the replaced element stays
                        // subscribed.
                        AddEventsHandler(newValue);
                        newValue.IsGeometryModified = true;
                        return true;
                    }
                    else
                        return false;
                }
            }
            
        }

        public void SetEventsHandler()
        {
            // Subscribing runs in parallel and each element gets one more subscription per call,
            // so calling this twice makes each notice fire twice.
            Parallel.ForEach(_collection.Values, e =>
            {
                AddEventsHandler(e);
            });
        }

        /// <summary>
        /// Clear the collection
        /// </summary>
        public override void Clear()
        {
            // Resetting _lastKey makes the next newKey scan the keys again; with an empty
            // collection the first new key is 1.
            base.Clear();
            _collection.Clear();
        }

        /// <summary>
        /// Marks every loaded element as unmodified, so call it after loading, once the elements
        /// are in place.
        /// </summary>
        public void SetOnLoad()
        {
            Parallel.ForEach(_collection.Values, e =>
            {
                e.IsGeometryModified = false;
            });
        }

        /// <summary>
        /// Aggiunge EventHandler
        /// </summary>
        /// <param name="Element"></param>
        private void AddEventsHandler(T Element)
        {
            Element.Redraw += Element_Redraw;
            Element.IsModelModifiedEvent += Element_IsModelModifiedEvent;
            Element.IsGeometryCustomizedEvent += Element_IsGeometryCustomizedEvent;
            Element.IsGeometryModifiedEvent += Element_IsGeometryModifiedEvent;
            // Only Node, Quad and Vertex raise model-point notices, so only they are subscribed.
            if (Element is Node || Element is Quad || Element is Vertex)
                Element.IsModelPointEvent += Element_IsModelPointEvent;
        }

        /// <summary>
        /// Evento generato da un elemento dopo che ha eseguito Draw
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Element_Redraw(object sender, EventArgs e)
        {
            //Scrivo l'evento
            OnRedraw();
        }

        /// <summary>
        /// Evento generato da un elemento dopo esser stato modificato
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Element_IsModelModifiedEvent(object sender, IsModelModifiedEventArgs e)
        {
            //Scrivo l'evento
            OnChangedIsModelModified(sender, e);
        }
        /// <summary>
        /// Evento generato da un elemento dopo la modifica alla geometria
        /// </summary>
        /// <param name="sender"></param>
        private void Element_IsGeometryModifiedEvent(object sender, EventArgs e)
        {
            //Scrivo l'evento
            OnChangedIsGeometryModified(sender);
        }

        private void Element_IsModelPointEvent(object sender, Element.IsModelPointEventArgs e)
        {
            //Scrivo l'evento
            OnChangedIsModelPoint(sender, e);
        }
        private void Element_IsGeometryCustomizedEvent(object sender, EventArgs e)
        {
            OnChangedIsGeometryCustomized(sender);
        }


        /// <summary>
        /// Restituisce l'elemento richiesto 
        /// </summary>
        /// <param name="key">Key di riferimento dell'elemento</param>
        /// <returns>il valore dell'elemento se presente altrimenti null</returns>
        public T Get(int key)
        {
            T e = null;

            // Same result as the indexer: null when the key is absent.
            if (_collection.ContainsKey(key))
            {
                e = _collection[key];
            }

            return e;
        }


        public void TryGetValue(int key, out T e)
        {
            e = Get(key);
        }
        

        /// <summary>
        /// Restituisce l'ultimo valore della collection se esiste
        /// </summary>
        /// <returns>il valore dell'elemento se presente altrimenti null</returns>
        public T Last() 
        {
            // With an empty collection lastKey is 0, so this returns the element at key 0 or null.
            return this[lastKey];
        }


        /// <summary>
        /// Restituisce la chiave del primo valore della collection se esiste
        /// </summary>
        /// <returns>la chiave K del primo elemento se presente altrimenti 0</returns>
        public int GetFirstKey()
        {
            int key = 0;
            if (_collection.Count>0)
            {
                 // Dictionary order is insertion order only while nothing has been removed, so
                 // after a removal this is not always the first key inserted.
                 key = _collection.First().Key;
            }
            return key;

        }

        /// <summary>
        /// Rimuove l'elemento dell'array corrispondente alla chiave richiesta
        /// </summary>
        /// <param name="key">Key di riferimento dell'elemento</param>
        /// <returns></returns>
        public bool RemoveByKey(int key)
        {
            try
            {
                var state=false;
                if (_collection.ContainsKey(key))
                {
                    //Cancella l'elemento dalla collection
                        var ret=_collection[key];
                        _collection.Remove(key);
                    state = true;
                    // The removed key may have been the highest, so lastKey is recomputed on next
                    // use; this lets a new element reuse the key of a removed last element.
                    _lastKey = Defs.Null;
                    // Element.Key and the dictionary key can disagree only through Insert(key,
                    // element) or an external Collection set; this logs it and carries on.
                    if (ret.Key!=key) EventLoggerAndDebug.Logger.Log($"Warn100 in RemoveByKey. ElementKey is not equal to Key value in RemoveByKey() procedure. TypeElem={ret.TypeElem.ToString()}, ElementKey={ret.Key.ToString()}, Key={key.ToString()}", EventLoggerAndDebug.DebugLevel.Warn);

                    //Modifica del Modello ==> memorizza oldState
                    if (!(ret is Node))
                    {
                        BaseObject oldStatus = ret.Clone();
                        OnChangedIsModelModified(oldStatus, ActionOnModelEnum.Delete);
                    }
                }
                return state;
            }
            catch
            {
                return false;
            }
        }
       

        /// <summary>
        /// Restituisce il tipo degli elementi della collection
        /// </summary>
        /// <returns></returns>
        public ElementTypeEnum GetElementType()
        {
            if (Count > 0)
            {
                // The type is read from one element, on the assumption that all elements share a
                // type.
                return _collection.First().Value.TypeElem;
            }
            else
            {
                return ElementTypeEnum.None;
            }
        }


        public T GetAt(int index)
        {
            T e = null;
            try
            {
                // ElementAt walks the keys, so this is O(n) per call; an out-of-range index is
                // logged and gives null.
                var key = _collection.Keys.ElementAt(index);
                e = Collection[key];
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Warn);
            }
            return e;
        }


        /// <summary>
        /// Stabilisce se la key fa parte della collection
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool ContainsKey(int p)
        {
            return Collection.ContainsKey(p);
        }

        /// <summary>
        /// Restituisce la chiave del primo Element che ha Name=name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetFirstKey(string name)
        {
            var query = Collection.Values.AsParallel().Where(x => x.Name == name);
            // The parallel query runs twice and First() takes any match, not the lowest key; 0
            // means no match, so key 0 cannot be told apart from not found.
            if (query.Count() > 0)
                return query.First().Key;
            else
                return 0;
        }

        public int GetFirstKey(int nC1, int nC2)
        {
            // Matches any element whose node list holds both nC1 and nC2 in any order; when nC1
            // equals nC2 a single match is enough.
            var query = Collection.Values.AsParallel().Where(x => x.GetNodeCKeysList().Contains(nC1) && x.GetNodeCKeysList().Contains(nC2));
            if (query.Count() > 0)
                return query.First().Key;
            else
                return 0;
        }

        public IEnumerable<int> GetKeys()
        {
            // Order of the parallel query is not kept; use Keys when order matters.
            return _collection.Values.AsParallel().Select(x=> x.Key);
        }

        public override IEnumerable<Element> elements => _collection.Values;

        public override Element GetElement(int key) => Get(key);

        public override void InsertElement(int key, Element element, bool addEventsHandler)
        {
            Insert(key, (T)element, addEventsHandler);
        }
    }
}
