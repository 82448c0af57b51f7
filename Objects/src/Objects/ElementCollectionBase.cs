using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using UtilityLibrary.Tipi;
using TeltaZo;


namespace Objects
{
    /// <summary>
    /// ElementCollection is the collection of every elements (node, spring, frame...) of a model build by UtlityLibrary.
    /// </summary>
    public abstract class ElementCollectionBase
    {
        public delegate void IsGeometryModifiedEventHandler(object sender, EventArgs e);
        public delegate void RedrawEventHandler(object sender, EventArgs e);
        public delegate void IsGeometryCustomizedEventHandler(object sender, EventArgs e);
        public delegate void IsModelModifiedEventHandler(object sender, IsModelModifiedEventArgs e);
        public delegate void IsModelPointEventHandler(object sender, Element.IsModelPointEventArgs e);

        public event IsGeometryModifiedEventHandler IsGeometryModifiedEvent;
        protected virtual void OnChangedIsGeometryModified(object sender)
        {
            // The null check then call is not atomic; a handler removed on another thread in
            // between can make this throw.
            if (IsGeometryModifiedEvent != null)
                IsGeometryModifiedEvent(sender, null);

        }

        public event RedrawEventHandler Redraw;
        protected virtual void OnRedraw()
        {
            Redraw?.Invoke(this, EventArgs.Empty);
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

        #region Grandezze tipiche della collection

        /// <summary>
        /// protezione di chiamate incrociate in un ambiente multi thread
        /// </summary>
        protected object oLock = new object();

        /// <summary>
        /// LastKey presente nella collection
        /// </summary>
        protected int _lastKey = Defs.Null;
        /// <summary>
        /// Restituisce l'attuale lastkey presente nella collection
        /// </summary>
        public int lastKey
        {
            get
            {
                lock(oLock)
                {
                    // A Defs.Null value marks the cached maximum as stale; it is rebuilt here from
                    // the current keys, 0 when empty. Example: keys {1, 4, 7} give 7.
                    if (Defs.IsNull(_lastKey))
                    {
                        var keys = Keys.ToList();
                        _lastKey = keys.Count == 0 ? 0 : keys.Max();
                    }
                    return _lastKey;
                }
            }
            // The setter does not take oLock, so assigning from another thread can race with
            // newKey.
            set { _lastKey = value; }
        }
        /// <summary>
        /// Valore da utilizzare per la definizione del prossimo elemento da 
        /// inserire e contemporaneamente aggiorna il lastKey.
        /// </summary>
        public int newKey
        {
            get
            {
                int k;
                lock (oLock)
                {
                    // The next key is always the largest cached key plus one. Example: last 7
                    // gives 8, and lastKey becomes 8.
                    k = lastKey;
                    lastKey = k + 1;
                    k = lastKey;
                }
                return k;
            }
        }
        #endregion

        public abstract IEnumerable<Element> elements { get; }

        public abstract int Count { get; }

        public abstract IEnumerable<int> Keys { get; }

        /// <summary>
        /// The element stored under key, or null; lets ModelLibrary.Collections find an element by
        /// key without knowing the element type of the collection.
        /// </summary>
        public abstract Element GetElement(int key);

        /// <summary>
        /// Stores element under key, as Insert(key, element, addEventsHandler) of the typed
        /// collection; the element must be of the collection's type.
        /// </summary>
        public abstract void InsertElement(int key, Element element, bool addEventsHandler);

        /// <summary>
        /// Clears values of the Collection.
        /// </summary>
        public virtual void Clear()
        {
            // Derived classes clear their items after this call; the cached key is recomputed on
            // next use.
            _lastKey = Defs.Null;
        }
        
        /// <summary>
        /// Imposta a visibili tutti gli elementi
        /// </summary>
        public void SetAllAsVisible()
        {
            foreach (var item in elements)
            {
                item.Visible = true;
            }
        }

        /// <summary>
        /// Imposta a invisibili tutti gli elementi che sono selezionati
        /// </summary>
        public void SetSelectedAsInVisible()
        {
            foreach (var item in elements.Where(x => x.Selected))
            {
                item.Visible = false;
            }
        }



        /// <summary>
        /// Imposta a visibili tutti gli elementi che sono selezionati e invisibili gli altri
        /// </summary>
        public void SetSelectedAsVisible()
        {
            // Selected elements are set visible and the others are hidden.
            foreach (var item in elements)
            {
                item.Visible = item.Selected;
            }
        }

 
        /// <summary>
        /// Imposta a visibili tutti gli elementi i que sono invisibili e viceversa
        /// </summary>
        public void SetInvertVisibility()
        {
            foreach (var item in elements)
            {
                item.Visible = !item.Visible;
            }
        }


    }
}
