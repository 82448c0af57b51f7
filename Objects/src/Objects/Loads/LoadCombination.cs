/*
 * Holds one load combination: a key, name, description, limit state and a Coefficient table with
 * one row per sub-combination. Write turns the table into a flat LoadCombinationItem list and
 * emits one "Item" per condition cell. Read only collects such items into the public items list;
 * LoadCombinationItem.SetDataTableFromList is what rebuilds the table from such a list. CopyFrom
 * and IsSame work by reflection over public fields plus explicit private fields, and Clone makes a
 * deep copy by a BinaryFormatter round trip.
 */
using EventLoggerAndDebug;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UtilityLibrary.Tipi;

namespace Objects.Loads
{
    /// <summary>
    /// Combinazione dei carichi
    /// </summary>
    [System.Serializable]
    public class LoadCombination : TeltaZo.ISerializable
    {
        private int _key;
        /// <summary>
		/// Chiave univoca
		/// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombination")]
	    [UtilityLibrary.Tipi.IndexDb(true)]
        [TeltaZo.Serialize("Key", null, true)]
        public int Key
	    {
		    get {return _key;}
		    set {_key = value;}
	    }

        private string _name;
		/// <summary>
		/// Nome
		/// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombination")]
        [TeltaZo.Serialize("Name", null, true)]
        public string Name
	    {
		    get {return _name;}
		    set {_name = value;}
	    }

        private string _description;
        /// <summary>
		/// Descrizione
        /// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombination")]
        [TeltaZo.Serialize("Description", null, true)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        ///  Stato limite della conbianzione
        /// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombination")]
        [TeltaZo.Serialize("LimitState", null, true)]
        public LimitStateEnum LimitState
        {
            get { return _limitState; }
            set { _limitState = value; }
        }        
        private LimitStateEnum _limitState;

        /// <summary>
        /// Column layout as built by LoadCombinationItem.SetDataTableFromList: SubComboName first,
        /// then one CombinationCoefficientData column per load condition, then Schema, Position and
        /// Combination as the last three.
        /// </summary>
        private DataTable _coefficient;
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombinationItems")]
        [TeltaZo.Name("Coefficient")]
        public DataTable Coefficient
        {
            get { return _coefficient; }
            set { _coefficient = value; }
        }

        /// <summary>
        /// COstruttore
        /// </summary>
        public LoadCombination()
        {
            Init();
        }

        public LoadCombination(string Name, string Description, LimitStateEnum TypeCombination)
        {
            Init();
            this._name = Name;
            this._description = Description;
            this._limitState = TypeCombination;
        }
        /// <summary>
        /// Each table row holds one sub-combination name, so the count is the row count. A null
        /// Coefficient makes this throw.
        /// </summary>
        public int NumSubCombination()
        {
            int row = Coefficient.Rows.Count;
            return row;
        }
        /// <summary>
        /// Permette la copia completa da un oggetto all'altro
        /// </summary>
        /// <param name="m"></param>
        public void CopyFrom(LoadCombination m)
        {
            // GetFields() without binding flags returns public fields only, so this copies the
            // public items list. Description, LimitState and Coefficient are copied after it.
            // Values are assigned by reference.
            FieldInfo[] _fields = m.GetType().GetFields();
            foreach (FieldInfo field in _fields)
            {
                if ((field.Name != "Key") && (field.Name != "Name"))
                {
                    field.SetValue(this, field.GetValue(m));
                }
            }
            this._description = m._description;
            this._limitState = m._limitState;
            // The table is shared, not copied, so later edits to either object's rows show in
            // both.
            this._coefficient = m._coefficient;

        }
        /// <summary>
        /// Restituisce una copia della combinazione
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static LoadCombination Clone(LoadCombination source)
        {
            return Clone<LoadCombination>(source);
        }
        private static T Clone<T>(T source)
        {
            // The check uses the static type T, here LoadCombination, which carries
            // [Serializable]. A null source returns null below without being serialized.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream)
            {
                formatter.Serialize(stream, source);
                // Rewind so deserialization reads the bytes just written from the start. The
                // result is a separate object graph with its own DataTable.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }
        /// <summary>
        /// Dati identici?
        /// </summary>
        /// <param name="lc"></param>
        /// <returns></returns>
        public bool IsSame(LoadCombination lc)
        {
            // Starts true and is cleared by any mismatch; the loop does not stop early. Key and
            // Description take no part in the comparison.
            bool _Eguale = true;
            // Public fields are compared using Equals, so items matches only when both
            // objects refer to the same list. Name, limit state and coefficient cells are compared too.
            FieldInfo[] _fieldsNew = lc.GetType().GetFields();
            foreach (FieldInfo field in _fieldsNew)
            {
                if (!object.Equals(field.GetValue(lc), field.GetValue(this)))
                {
                    _Eguale = false;
                }
            }
            if (_name != lc._name || _limitState != lc._limitState || !SameTable(_coefficient, lc._coefficient))
            {
                _Eguale = false;
            }
            return _Eguale;

        }
        private static bool SameTable(DataTable a, DataTable b)
        {
            // Two null tables are equal, one null is not. Otherwise the tables match only with
            // equal row and column counts and equal cells by position; column names and types are
            // not compared.
            if (a == null || b == null) return a == b;
            if (a.Rows.Count != b.Rows.Count || a.Columns.Count != b.Columns.Count) return false;
            for (int r = 0; r < a.Rows.Count; r++)
                for (int c = 0; c < a.Columns.Count; c++)
                    if (!object.Equals(a.Rows[r][c], b.Rows[r][c])) return false;
            return true;
        }
        /// <summary>
        /// Inizializzazioni
        /// </summary>
        private void Init()
        {
            // Both constructors run this. A new combination therefore starts as SLU_STR, with an
            // empty table that has no columns until SetDataTableFromList adds them.
            _limitState = LimitStateEnum.SLU_STR;
            _coefficient = new DataTable(); 
        }


        public void Write(TeltaZo.ISerializerWriter writer)
        {
            // Each condition cell becomes one item. A row that fails to convert ends the list
            // early, because GetListFromDataTable logs the exception and returns what it has.
            var items = LoadCombinationItem.GetListFromDataTable(this);
            foreach (LoadCombinationItem item in items)
            {
                writer.Write("Item", item, false);
            }
        }

        public void Read(TeltaZo.ISerializerReader reader)
        {
            // Replaces any earlier list. Children with other names are skipped, and Coefficient is
            // left as it is.
            items = new List<LoadCombinationItem>();
            foreach (var child in reader.Children)
            {
                if (child.Name == "Item")
                {
                    items.Add(child.Read<LoadCombinationItem>());
                }
            }
        }

        /// <summary>
        /// Null for objects made by the constructors until Read runs.
        /// </summary>
        public List<LoadCombinationItem> items;
    }
}
