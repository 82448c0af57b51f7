using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;

using Objects.Loads;
using UtilityLibrary;
using Objects.Template;

namespace Objects
{
    /// <summary>
    /// ElementCollection rappresenta la collezione di tutti gli elementi (Nodi, molle, aste ecc.) di un modello prodotto da UtlityLibrary.
    /// </summary>
    [Serializable()]
    public class LoadElementCollection
    {
        public delegate void IsGeometryModifiedEventHandler(object sender, EventArgs e);
        public delegate void RedrawEventHandler(object sender, EventArgs e);
        public delegate void IsGeometryCustomizedEventHandler(object sender, EventArgs e);
        public delegate void IsModelModifiedEventHandler(object sender, IsModelModifiedEventArgs e);
        public delegate void IsModelPointEventHandler(object sender, Element.IsModelPointEventArgs e);

        public event IsGeometryModifiedEventHandler IsGeometryModifiedEvent;
        protected virtual void OnChangedIsGeometryModified(object sender)
        {
            if (IsGeometryModifiedEvent != null)
                IsGeometryModifiedEvent(sender, null);

        }

        public event RedrawEventHandler Redraw;
        protected virtual void OnRedraw()
        {
            if (Redraw != null)
                Redraw(this, System.EventArgs.Empty);
        }

        public event IsGeometryCustomizedEventHandler IsGeometryCustomizedEvent;
        protected virtual void OnChangedIsGeometryCustomized(object sender)
        {
            if (IsGeometryCustomizedEvent != null)
                IsGeometryCustomizedEvent(sender, null);

        }

        public event IsModelModifiedEventHandler IsModelModifiedEvent;

        protected virtual void OnChangedIsModelModified(object sender, ActionOnModelEnum actionOnModel)
        {
            if (IsModelModifiedEvent != null)
                IsModelModifiedEvent(sender, new IsModelModifiedEventArgs { ActionOnModel = actionOnModel });
        }

        protected virtual void OnChangedIsModelModified(object sender, IsModelModifiedEventArgs e)
        {
            if (IsModelModifiedEvent != null)
                IsModelModifiedEvent(sender, e);
        }

        public event IsModelPointEventHandler IsModelPointEvent;

        protected virtual void OnChangedIsModelPoint(object sender, Element.IsModelPointEventArgs e)
        {
            if (IsModelPointEvent != null)
                IsModelPointEvent(sender, e);
        }



        public static bool SuspendEvents = false;

        /// <summary>
        /// Unlike ElementCollection, no handlers are attached to inserted loads, so the Element_*
        /// methods below are never subscribed here.
        /// </summary>
        private Dictionary<int, LoadElement> _collection = new Dictionary<int, LoadElement>();

        /// <summary>
        /// Ottiene o imposta il collection
        /// </summary>
        public Dictionary<int, LoadElement> Collection
        {
            get { return _collection; }
            set { _collection = value; }
        }


        /// <summary>
        /// Restituisce il numero di elementi presenti nella collezione
        /// </summary>
        public int Count
        {
            get { return _collection.Count; }
        }



        /// <summary>
        /// Risistina le griglie memornizzate dalla collection
        /// </summary>
        public void Clear()
        {
            _collection.Clear();
        }





        /// <summary>
        /// memorizza un elemento alla collection
        /// </summary>
        /// <param name="Element"></param>
        public void Insert(LoadElement Element)
        {
            lock (_collection)
            {
                //Nuovo valore di Chiave
                int KeyLast = GetLastKey();
                Element.Key = KeyLast + 1;

                //Insert
                _collection.TryAdd(Element.Key, Element);
            }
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
        /// <param name="e"></param>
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
        public LoadElement Get(int key)
        {
            LoadElement e = null;

            if (_collection.ContainsKey(key))
            {
                e = _collection[key];
            }

            return e;
        }

        /// <summary>
        /// Restituisce la chiave del primo valore della collection se esiste
        /// </summary>
        /// <returns>la chiave K del primo elemento se presente altrimenti 0</returns>
        public int GetFirstKey()
        {
            int key = 0;
            if (_collection.Count > 0)
            {
                key = _collection.First().Key;
            }
            return key;

        }

        /// <summary>
        /// Restituisce la chiave nella collection
        /// </summary>
        /// <returns>la chiave K del primo elemento se presente altrimenti 0</returns>
        public int GetLastKey()
        {
            int key = 0;
            if (_collection.Count > 0)
            {
                key = _collection.Keys.Max();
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
                bool state =false;

                if (_collection.ContainsKey(key))
                {
                    //Cancella l'elemento dall'array
                    LoadElement ret = null;
                    // Loops until TryRemove succeeds; after ContainsKey, a key removed by another
                    // thread would make this spin.
                    while (!state)
                            state=_collection.TryRemove(key, out ret);

                    // TryRemove here is an extension from an unshown library; ret is the removed
                    // load, read only after the loop ends.
                    if (ret.Key!=key) Logger.Log($"Warn100 in RemoveByKey. ElementKey is not equal to Key value in RemoveByKey() procedure., ElementKey={ret.Key.ToString()}, Key={key.ToString()}", DebugLevel.Warn);
                }

                return state;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Verifica se l'oggetto è già presente nella collection. Utilizzato per controllare e rimuovere oggetti inutilizzati
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool CatchIfTemplateIsUsed(TemplateBase t)
        {
            // True when at least one load refers to t by IdLoadTemplate, so the template is still
            // in use and must not be removed.
            var ret = _collection.Values.AsParallel().Cast<LoadElement>().Where(l => l.IdLoadTemplate == t.Key).Count() > 0;
            return ret;
        }



        public LoadElement GetAt(int index)
        {
            LoadElement e = null;
            try
            {
                // O(n) walk of the keys; an out-of-range index is logged and null is returned.
                var key = _collection.Keys.ElementAt(index);
                e = Collection[key];
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Warn);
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
    }
}
