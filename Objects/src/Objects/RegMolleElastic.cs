using Defs = TeltaZo.Defs;
using Microsoft.Xna.Framework;
using Objects.ElementStates;
using TeltaZo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable()]
    public class Event
    { 
        /// <summary>
        /// The /// after each field are plain comments attached to no member.
        /// </summary>
        public EventTypeEnum _type;         /// Tipo di azione
        public double _mult;                /// valore del moltiplicatore
        public bool _effective;             /// Indica se si tratta di un contatto molla-molla
        public ElementTypeEnum _parent_Type;/// Tipo dell'elemento padre
        public int _parent_key;             /// Key dell'elemento padre
        public SubInterfaceK _spring_position;              /// Posizione della molla
        public int _spring_id;              /// Id della molla
        public double _err;                 //Errore provocato

        public Event(EventTypeEnum type, double m, bool eff, ElementTypeEnum pType, int pKey, SubInterfaceK sp_pos, int sp_id, double err)
        {
            _type = type;
            _mult = m;
            _effective = eff;
            _parent_Type = pType;
            _parent_key = pKey;
            _spring_position = sp_pos;
            _spring_id = sp_id;
            _err = err;
        }
        public override string ToString()
        {
            return "EventType=" + _type.ToString() + ", ParentType=" + _parent_Type.ToString() +", ParentKey=" + _parent_key.ToString() + ", SpringPosition=" + _spring_position.ToString() + ", SpringId=" + _spring_id.ToString() + ", Mult=" + _mult.ToString() + ", Effective=" + _effective.ToString() + ", Err=" + _err.ToString() ;
        }
    }

    /// <summary>
    /// Event list used by RegMolleElastic to save different events
    /// </summary>
    public class EventList
    {
        public List<Event> Events = new List<Event>();

        public double mult;
        public double err;

        public void Clear()
        {
            Events.Clear();
        }

        public Event Get(int i)
        {
            if (i < Events.Count)
                return Events[i];
            else
                return null;
        }

        /// <summary>
        /// An event is skipped when one already exists for the same parent type, parent key and
        /// spring position, whatever its type or multiplier; the earliest one is kept.
        /// </summary>
        public void AddEvent(EventTypeEnum type, double m, bool eff, ElementTypeEnum pType, int pKey, SubInterfaceK sp_pos, int sp_id, double err)
        {
            bool find = false;
            //Non aggiunge eventi relativi alla stesso elemento/molla non attivo
            for (int i = 0; !find && i < Events.Count; i++)
            {
                if (pType == Events[i]._parent_Type && pKey == Events[i]._parent_key && sp_pos == Events[i]._spring_position) find = true;
            }
            if (!find)
            {
                Event newEvent = new Event(type, m, eff, pType, pKey, sp_pos, sp_id, err);
                Events.Add(newEvent);
            }
        }

        public void AddAllEvent(EventTypeEnum type, double m, bool eff, ElementTypeEnum pType, int pKey, SubInterfaceK sp_pos, int sp_id, double err)
        {
            bool find = false;
            int i = 0;
            // Saturation events bypass the duplicate check, so one spring can hold several of
            // them.
            if (type != EventTypeEnum.Satur)
            {
                //Non aggiunge eventi relativi alla stesso elemento/molla non attivo
                for (; !find && i < Events.Count; i++)
                {
                    if (pType == Events[i]._parent_Type && pKey == Events[i]._parent_key && sp_pos == Events[i]._spring_position) find = true;
                }
            }
            if (!find)
            {
                Event newEvent = new Event(type, m, eff, pType, pKey, sp_pos, sp_id, err);
                Events.Add(newEvent);
            }
        }
        /// <summary>
        /// Remove all event identified by RemoveEventSelect from index
        /// </summary>
        /// <param name="index">Index of the first event</param>
        /// <param name="evt">Event reference</param>
        public void RemoveEventSelect(int index, ref Event evt)
        {
            bool condMolla = true;
            // Removes the run of matching events that directly follows index for the same parent;
            // the first non-matching one stops the scan, then the event at index itself is
            // removed.
            while (Events.Count > index + 1 & condMolla)
            {
                if (evt._parent_key == Events[index + 1]._parent_key)
                {
                    if (Cfr(evt, Events[index + 1]))
                    {
                        Events.RemoveAt(index + 1);
                    }
                    else
                    {
                        condMolla = false;
                    }
                }
                else
                {
                    condMolla = false;
                }
            }
            //rimuove l'evento corrente
            Events.RemoveAt(index);
        }

        /// <summary>
        /// Remove every following event matching evt, then the first event of the list
        /// </summary>
        /// <param name="index">Index of the first event</param>
        /// <param name="evt">Event reference</param>
        public void RemoveEventSelectNR(int index, ref Event evt)
        {
            // Scans the whole tail after index and removes every event matching evt, not only
            // adjacent ones.
            while (Events.Count > index + 1)
            {
                if (Cfr(evt, Events[index + 1]))
                {
                    Events.RemoveAt(index + 1);
                }
                else
                {
                    index++;
                }
            }
            //rimuove l'evento corrente
            Events.RemoveAt(0);
        }
        /// <summary>
        /// Remove events by value
        /// </summary>
        /// <param name="m">Mult</param>
        public void RemoveEventByMult(double m)
        {
            int i = 0;
            //Rimuove eventuali saturazioni non valide
            while (i < Events.Count)
            {
                // Events beyond multiplier m are dropped; events equal to m stay.
                if (Events[i]._mult > m)
                {
                    Events.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        private bool Cfr(Event e1, Event e2)
        {
            // Two events match on parent key, parent type and spring position; type, multiplier
            // and spring id are ignored.
            if (e1._parent_key == e2._parent_key && e1._parent_Type == e2._parent_Type && e1._spring_position == e2._spring_position)
                return true;
            return false;
        }

        public int Count()
        {
            return Events.Count;
        }
    }

}
