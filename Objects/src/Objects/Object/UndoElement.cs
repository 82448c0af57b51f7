/*
 * Records one undoable change: the source object, the modification event arguments, and a list of
 * child objects. ChildrenContainElement searches such a list by key and type, and CopyFrom copies
 * one record into another.
 */
namespace Objects.Object
{
    using EventLoggerAndDebug;
    using System;
    using System.Collections.Generic;
    using UtilityLibrary.Tipi;

    [Serializable]
    public class UndoElement
    {
        public List<object> Children = new List<object>();

        public static bool ChildrenContainElement(System.Collections.Generic.List<object> lista, int key, ElementTypeEnum type)
        {
            // A linear scan that returns on the first match and false for an empty list. Items
            // that are not BaseObject, including null entries, are logged as a warning and
            // skipped, and the scan continues.
            for (int i = 0; i < lista.Count; i++)
            {
                Objects.BaseObject obj = lista[i] as Objects.BaseObject;
                if (obj != null)
                {
                    if ((obj.TypeElem == type) && (obj.Key == key))
                    {
                        return true;
                    }
                }
                else
                {
                    Logger.Log("ListContainElement: unable cast to BaseObject", DebugLevel.Debug_Warning);
                }
            }
            return false;
        }

        public void CopyFrom(UndoElement _currentUndoEl)
        {
            this.Source = _currentUndoEl.Source;
            this.Arg = _currentUndoEl.Arg;
            // Clearing keeps this list instance and then adds the same references. The child
            // objects are shared with the source record, not cloned.
            this.Children.Clear();
            for (int i = 0; i < _currentUndoEl.Children.Count; i++)
            {
                this.Children.Add(_currentUndoEl.Children[i]);
            }
        }

        public object Source { get; set; }

        public IsModelModifiedEventArgs Arg { get; set; }
    }
}
