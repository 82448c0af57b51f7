using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using System.Xml.Serialization;
using System.Windows;
using XNALibrary;
using EventLoggerAndDebug;

using UtilityLibrary.Tipi;
using System.Runtime.InteropServices.WindowsRuntime;
using Objects;
using Objects.Object;

namespace ModelManagement
{
    /// <summary>
    /// Static undo and redo history. Each UndoElement reverses itself: executing it changes the
    /// model and rewrites the entry's Source and action, so executing it again from the other
    /// register undoes that change. Undo and redo therefore only move entries between _undo and
    /// _redo.
    /// </summary>
    public static class UndoRedoOperations
    {
        private static void RaiseAddUndoEvent(int key, string txt){
            AddUndoEvent?.Invoke(key, txt);
        }
        public static event AddUndoEventHandler AddUndoEvent;
        /// <summary>
        /// key is the register key of the new entry and val is its description.
        /// </summary>
        public delegate void AddUndoEventHandler(int key, string val);

        private static void RaiseAddRedoEvent(int key, string txt){
            AddRedoEvent?.Invoke(key, txt);
        }
        public static event AddRedoEventHandler AddRedoEvent;
        public delegate void AddRedoEventHandler(int key, string val);

        /// <summary>
        /// Keys start at 1, and each new entry takes the current maximum plus one.
        /// </summary>
        private static Dictionary<int, UndoElement> _undo=new Dictionary<int, UndoElement>();
        /// <summary>
        /// The key is an incremental index, the value is Source of Undo
        /// </summary>
        public static Dictionary<int, UndoElement> Undo
        {
            get { return _undo; }
            set { _undo = value; }
        }
        private static Dictionary<int, UndoElement> _redo = new Dictionary<int, UndoElement>();
        /// <summary>
        /// The key is an incremental index, the value is Source of Redo
        /// </summary>
        public static Dictionary<int, UndoElement> Redo
        {
            get { return _redo; }
            set { _redo = value; }
        }

        /// <summary>
        /// Esegue l'operazione specificata sull'elemento.
        /// </summary>
        /// <param name="Collections">La collezione di elementi.</param>
        /// <param name="el">L'elemento sul quale eseguire l'operazione.</param>
        private static void ExecuteOperation(ref ModelLibrary.Collections Collections, ref UndoElement el)
        {
            // A null entry is ignored.
            if (el!=null)
            {
                // Makes AddUndoElement return at once while the model is changed here, so
                // replaying an entry neither records a new undo entry nor clears _redo. It is set
                // back to false after the switch.
                Element.SuspendEvents = true;
                switch (el.Arg.ActionOnModel)
                {
                    
                    case ActionOnModelEnum.Insert: //Elementi aggiunti degli Undo vengono cancellati e inserite nel Redo
                        if (el.Source is BaseObject)
                        {
                            Objects.BaseObject TempBaseObject = el.Source as Objects.BaseObject;
                            // Cleared because DeleteElementInCollection refills el with the
                            // children it changes, and the Delete branch later puts those children
                            // back.
                            el.Children.Clear();
                            Objects.BaseObject b= Collections.TryGetBaseObject(TempBaseObject.Key, TempBaseObject.TypeElem);
                            // Snapshot of the current state, so the flipped Delete entry re-adds
                            // the element as it is now.
                            el.Source = b.Clone();
                            ModelOperations.DeleteElementInCollection( ref Collections, (Element)b, true, el);//Cancella l'elemento attuale, la procedura aggiunge gli elementi modificati all'elemento el
                            // Flipped so that the entry, once it sits in the other register,
                            // re-adds what was just removed.
                            el.Arg.ActionOnModel = ActionOnModelEnum.Delete;
                           
                        }
                        break;
                    case ActionOnModelEnum.Edit:
                        if (el.Source is BaseObject)
                        {
                            Objects.BaseObject TempBaseObject = el.Source as Objects.BaseObject;
                            Objects.BaseObject b= Collections.TryGetBaseObject(TempBaseObject.Key, TempBaseObject.TypeElem);
                            // The entry now holds the state being replaced. The action stays
                            // Modify because swapping the snapshot makes the entry its own
                            // inverse.
                            el.Source = b.Clone();
                            // Scratch entry that collects the children affected by removing the
                            // current object, so they can be put back beside the restored
                            // snapshot.
                            Objects.Object.UndoElement children = new Objects.Object.UndoElement();
                            ModelOperations.DeleteElementInCollection(ref Collections, b, true, children);
                            //Aggiorna gli elementi figli
                            foreach (Objects.BaseObject c in children.Children)
                            {
                                //Si assume che le informazioni contenute in _undo siano corrette, quindi se ci fossero elementi figli in comune vengono sovrascritti
                                //ovviamente questi dovrebbero essere figli diretti dell'elemento preso in considerazione, quindi non dovrebbero esserci altri elementi padri condivisi
                                if (Collections.TryGetBaseObject(c.Key, c.TypeElem) != null)
                                {
                                    ModelOperations.UpdateElementInCollection(ref Collections, c);
                                }
                                else
                                {
                                    Collections.AddElementInCollection(c);
                                }
                                if (c is Objects.Element) ((Objects.Element)c).Selected = false;
                            }

                            if (TempBaseObject is Element) ((Element)TempBaseObject).Selected = false;
                            if (TempBaseObject is Element) ((Element)TempBaseObject).IsGeometryModified = true;

                            Collections.AddElementInCollection(TempBaseObject);

                        }
                        break;
                    case ActionOnModelEnum.Delete: //Elementi eliminati degli Undo vengono riaggiunti e inserite nel Redo

                        if (el.Source is BaseObject)
                        {
                            //Si assume che le informazioni contenute in _undo siano corrette, quindi se ci fossero elementi figli in comune vengono sovrascritti
                            //ovviamente questi dovrebbero essere figli diretti dell'elemento preso in considerazione, quindi non dovrebbero esserci altri elementi padri condivisi
                            foreach (Objects.BaseObject c in el.Children)
                            {
                                if (Collections.TryGetBaseObject(c.Key, c.TypeElem) != null)
                                {
                                    ModelOperations.UpdateElementInCollection(ref Collections, c);
                                }
                                else
                                {
                                    Collections.AddElementInCollection(c);
                                }
                                if (c is Objects.Element) ((Objects.Element)c).Selected = false;
                                if (c is Element) ((Element)c).IsGeometryModified = true;
                            }
                            {
                                Objects.BaseObject TempBaseObject = el.Source as Objects.BaseObject;

                                if (TempBaseObject is Element) ((Element)TempBaseObject).Selected = false;
                                if (TempBaseObject is Element) ((Element)TempBaseObject).IsGeometryModified = true;

                                
                                    Collections.AddElementInCollection(TempBaseObject);



                                // Flipped so that executing the entry again removes the element
                                // re-added here.
                                el.Arg.ActionOnModel = ActionOnModelEnum.Insert;

                            }
                        }
                        break;
                }
                Element.SuspendEvents = false;
            }
        }


        /// <summary>
        /// restituisce la stringa associata al tipo di operazione sull'elemento UndoElement el
        /// </summary>
        /// <param name="el">L'elemento da esaminare e restituire la descrizione</param>
        /// <returns>La stringa associata alln'elemento el</returns>
        private static string GetDescription(UndoElement el)
        {
            string s = "";
            // Add and Delete name the runtime type of Source, and Modify names the DisplayName of
            // the argument. Any other action gives an empty string.
            switch (el.Arg.ActionOnModel)
            {
                
                case ActionOnModelEnum.Insert: //Elementi aggiunti degli Undo vengono cancellati e inserite nel Redo
                    s = "Add element " + el.Source.GetType().ToString();
                    break;
                case ActionOnModelEnum.Edit:
                    s = "Editing value " + el.Arg.DisplayName;
                    break;
                case ActionOnModelEnum.Delete: //Elementi eliminati degli Undo vengono riaggiunti e inserite nel Redo
                    s = "Delete element " + el.Source.GetType().ToString();
                    break;
            }
            return s;

        }

        /// <summary>
        /// restituisce l'ultima chiave delle operazioni di Undo
        /// </summary>
        /// <returns>l'intero corrsipondente all'ultima chiave di Undo</returns>
        public static int GetUndoLastKey()
        {
            int retKey = 0;
            // An empty register gives 0, so the first key is 1. Keys {1, 2, 5} give 5.
            if(_undo.Count > 0) retKey= Undo.Keys.Max();
            return retKey;
        }

        /// <summary>
        /// restituisce l'ultima chiave delle operazioni di Redo
        /// </summary>
        /// <returns>l'intero corrsipondente all'ultima chiave di Redo</returns>
        public static int GetRedoLastKey()
        {
            int retKey = 0;
            if (_redo.Count > 0) retKey = Redo.Keys.Max();
            return retKey;
        }


        /// <summary>
        /// scrive informazioni diagnostiche di debug relative alle modifiche effettuate e che possono essere ripristinate tramite le funzioni undo e redo
        /// </summary>
        public static void Print()
        {
            Logger.Log("Undo: Count=" + _undo.Count);
            foreach (var v in _undo)
            {
                Logger.Log("Undo: key=" + v.Key + ", Source=" + v.Value.Source + " ActionOnModel=" + v.Value.Arg.ActionOnModel + " DisplayName=" + v.Value.Arg.DisplayName);
            }

            Logger.Log("Redo: Count=" + _redo.Count);
            foreach (var v in _redo)
            {
                Logger.Log("Redo: key=" + v.Key + ", Source=" + v.Value.Source + " ActionOnModel=" + v.Value.Arg.ActionOnModel + " DisplayName=" + v.Value.Arg.DisplayName);
            }
        }


        //gestione degli eventi inviati quando si modifica il modello e notifiche a classi esterne
        #region Events
        /// <summary>
        /// Gestisce gli eventi di inserimento di un comando nel registro di Undo forniti dal modello.
        /// </summary>
        /// <param name="source">sorgente dell'evento</param>
        /// <param name="e">argomenti dell'evento</param>
        public static void AddUndoElement(object source, IsModelModifiedEventArgs e)
        {
            // True only while ExecuteOperation replays an entry. Model events raised then must not
            // be recorded as new edits.
            if (Element.SuspendEvents) return;
            UndoElement el = new UndoElement
            {
                Source = source,
                Arg = e
            };
            // With keys {1, 2, 5} the new key is 6.
            int key = GetUndoLastKey();
            key = key + 1;
         
            _undo.TryAdd(key, el);

            RaiseAddUndoEvent(key, GetDescription(el));

            //ogni volta che si aggiunge un Undo il Redo viene svuotato 
            _redo.Clear();
            // Key -1 with empty text tells listeners that the redo register was emptied, because a
            // new edit invalidates any redo history.
            RaiseAddRedoEvent(-1, "");

        }

        /// <summary>
        /// Applica l'ultimo comando di Undo eseguito e inserisce l'inverso nel registro Redo
        /// </summary>
        /// <param name="Collections">collezioni di elementi del modello </param>
        public static void ExecuteLastUndo(ref ModelLibrary.Collections Collections)
        {
            if (_undo.Count > 0)
            {
                UndoElement el;
                // The entry is taken from Keys.Last() of the dictionary.
                int key = Undo.Keys.Last();
                _undo.TryRemove(key, out el);
                Logger.Log("ExecuteLastUndo: key=" + key +  ", Source=" + el.Source + " ActionOnModel=" + el.Arg.ActionOnModel + " DisplayName=" + el.Arg.DisplayName);
                bool SourceExist = false;
                // Only an entry whose Source is a BaseObject still found in Collections is moved
                // to Redo and applied. Any other entry is removed from Undo and dropped.
                if (el.Source is BaseObject )
                {
                    Objects.BaseObject b = el.Source as Objects.BaseObject;
                    SourceExist = Collections.TryGetBaseObject(b.Key, b.TypeElem)!=null;
                }

                if (SourceExist)
                {
                    key = GetRedoLastKey();
                    key = key + 1;
                    _redo.TryAdd(key, el);
                    // Described before ExecuteOperation flips the action, so the redo list shows
                    // the action as it was recorded.
                    RaiseAddRedoEvent(key, GetDescription(el));
                    ExecuteOperation(ref Collections, ref el);
                }
                
            }
        }

        /// <summary>
        /// Applica l'ultimo comando di Redo eseguito e inserisce l'inverso nel registro Undo
        /// </summary>
        /// <param name="Collections">collezioni di elementi del modello </param>
        public static void ExecuteLastRedo(ref ModelLibrary.Collections Collections)
        {
            if (_redo.Count > 0)
            {
                UndoElement el;
                // Unlike undo, the entry is moved to Undo and applied without checking that its
                // source exists.
                int key = _redo.Keys.Last();
                _redo.TryRemove(key, out el);
                Logger.Log("ExecuteLastRedo: key=" + key + ", Source=" + el.Source + " ActionOnModel=" + el.Arg.ActionOnModel + " DisplayName=" + el.Arg.DisplayName);
              
                    key = GetUndoLastKey();
                    key = key + 1;
                    _undo.TryAdd(key, el);
                    // Described before ExecuteOperation flips the action, so the undo list shows
                    // the action as it was recorded.
                    RaiseAddUndoEvent(key, GetDescription(el));
                    ExecuteOperation(ref Collections, ref el);
            }
        }
        #endregion



    }
}
