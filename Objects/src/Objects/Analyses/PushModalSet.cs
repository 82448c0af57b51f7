using TeltaZo;
using System;
using UtilityLibrary.Tipi;

namespace Objects.Analyses
{
    /// <summary>
    /// Sets if LoadCase, for each Mode (analysis key), has to be used or not
    /// </summary>
    [Serializable]
    public class PushModalSet
    {
        /// <summary>
        /// Key and AnalysisKey share this field; together with Mode it forms the index of the
        /// record.
        /// </summary>
        int _key;
        int _mode;
        bool _state;

        /// <summary>
        /// Chiave dell'analisi
        /// </summary>
        [SavedToDb("dbo.PushModalSet"), IndexDb(true), Serialize("Key", true)]
        public int Key { get { return _key; } set { _key = value; } }
        /// <summary>
        /// Chiave dell'analisi
        /// </summary>
        public int AnalysisKey { get { return _key; } set { _key = value; } }

        /// <summary>
        /// Numero del modo
        /// </summary>
        [SavedToDb("dbo.PushModalSet"), IndexDb(true), Serialize("Mode", true)]
        public int Mode { get { return _mode; } set { _mode = value; } }

        /// <summary>
        /// Stato del modo
        /// </summary>
        [SavedToDb("dbo.PushModalSet"), Serialize("State", true)]
        public bool State { get { return _state; } set { _state = value; } }

        /// <summary>
        /// default constructor
        /// </summary>
        public PushModalSet()
        {
        }

        public override string ToString()
        {
            return "Mode=" + _mode.ToString() + ", State=" + _state.ToString();
        }

        /// <summary>
        /// Deep clone
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static PushModalSet Clone(PushModalSet source)
        {
            // Don't clone a null object, simply return null
            if (object.ReferenceEquals(source, null))
            {
                // A null source gives back null instead of throwing.
                return null;
            }

            // Every field is a value type, so the shallow copy fully separates the clone from its
            // source.
            return (PushModalSet)source.MemberwiseClone();
        }

    }
}
