/*
 * Represents one coefficient cell of a LoadCombination table as a flat record keyed by
 * combination, row and column, for storage in dbo.LoadCombinationItems and for serialization.
 * GetListFromDataTable flattens one combination's Coefficient table into such records.
 * SetDataTableFromList does the reverse for a whole set of combinations: it adds any missing
 * columns, places each item in its row and column, then fills empty condition cells with a default
 * coefficient. Both methods share the layout of SubComboName first, condition columns next, and
 * Schema, Position and Combination last. Both log and swallow any exception.
 */
using EventLoggerAndDebug;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UtilityLibrary.Tipi;

namespace Objects.Loads
{
    public class LoadCombinationItem
    {
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombinationItems")]
        [UtilityLibrary.Tipi.IndexDb(true)]
        [TeltaZo.Serialize("LoadCombinationKey", null, true)]
        public int LoadCombinationKey
        {
            get { return _LoadCombinationKey; }
            set { _LoadCombinationKey = value; }
        }
        private int _LoadCombinationKey;

        /// <summary>
        /// Column index in the Coefficient table. It starts at 1 because column 0 holds
        /// SubComboName.
        /// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombinationItems")]
        [UtilityLibrary.Tipi.IndexDb(true)]
        [TeltaZo.Serialize("ColumnKey", null, true)]
        public int ColumnKey
        {
            get { return _ColumnKey; }
            set { _ColumnKey = value; }
        }
        private int _ColumnKey;


        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombinationItems")]
        [UtilityLibrary.Tipi.IndexDb(true)]
        [TeltaZo.Serialize("RowKey", null, true)]
        public int RowKey
        {
            get { return _RowKey; }
            set { _RowKey = value; }
        }
        private int _RowKey;

        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombinationItems")]
        [TeltaZo.Serialize("Name", null, true)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _Name;

        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombinationItems")]
        [TeltaZo.Serialize("Schema", null, true)]
        public string Schema
        {
            get { return _Schema; }
            set { _Schema = value; }
        }
        private string _Schema;

        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombinationItems")]
        [TeltaZo.Serialize("Position", null, true)]
        public int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }
        private int _Position;

        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombinationItems")]
        [TeltaZo.Serialize("Combination", null, true)]
        public int Combination
        {
            get { return _Combination; }
            set { _Combination = value; }
        }
        private int _Combination;

        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombinationItems")]
        [TeltaZo.Serialize("TypeData", null, true)]
        public TypeDataEnum TypeData
        {
            get { return _TypeData; }
            set { _TypeData = value; }
        }
        private TypeDataEnum _TypeData;

        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombinationItems")]
        [TeltaZo.Serialize("SecondaryTypeData", null, true)]
        public TypeDataEnum SecondaryTypeData
        {
            get;
            set;
        }

        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadCombinationItems")]
        [TeltaZo.Serialize("Val", null, true)]
        public float Val
        {
            get { return _Val; }
            set { _Val = value; }
        }
        private float _Val;

        public static List<LoadCombinationItem> GetListFromDataTable(LoadCombination loadComb)
        {
            List<LoadCombinationItem> _list = new List<LoadCombinationItem>();
            try
            {
                // One-based, matching SetDataTableFromList, which finds an existing row at index
                // RowKey - 1.
                int Row = 1;               
                foreach (DataRow row in loadComb.Coefficient.Rows)
                {
                    // The name must be a non-null string; anything else makes the cast throw.
                    string SubComboName = (string)row["SubComboName"];
                    string schema;
                    // Schema, Position and Combination are read only when the column exists and
                    // the cell is not DBNull. A table lacking those columns still converts,
                    // falling back to "NoSchema", 0 and the parsed name.
                    if (loadComb.Coefficient.Columns.Contains("Schema") && row["Schema"] != System.DBNull.Value)
                    {
                        schema = (string)row["Schema"];
                    }
                    else
                    {
                        schema = "NoSchema";
                    }

                    int position;
                    if (loadComb.Coefficient.Columns.Contains("Position") && row["Position"] != System.DBNull.Value)
                    {
                        position = (int)row["Position"];
                    }
                    else
                    {
                        position = 0;
                    }

                    int combination;
                    if (loadComb.Coefficient.Columns.Contains("Combination") && row["Combination"] != System.DBNull.Value)
                    {
                        combination = (int)row["Combination"];
                    }
                    else
                    {
                        // A non-numeric name gives 0, the same default SetDataTableFromList uses.
                        if (!int.TryParse(SubComboName, out combination))
                            combination = 0;
                    }

                    // Skips column 0 and the last three columns. Example: SubComboName, G1, Q1,
                    // Schema, Position, Combination is 6 columns, so i runs over 1 and 2 and each
                    // row yields two items, with ColumnKey 1 and 2. Two rows give four items with
                    // RowKeys 1, 1, 2, 2.
                    for (int i = 1; i < loadComb.Coefficient.Columns.Count - 3; i++)
                    {
                        CombinationCoefficientData data;
                        // An empty cell becomes a Str coefficient with value 0, the same default
                        // SetDataTableFromList writes into empty condition cells.
                        if (row[i] != DBNull.Value)
                            data = (CombinationCoefficientData)row[i];
                        else
                            data = new CombinationCoefficientData(TypeDataEnum.Str, 0, TypeDataEnum.Str);

                        LoadCombinationItem item = new LoadCombinationItem()
                        {
                            _LoadCombinationKey = loadComb.Key,
                            _RowKey = Row,
                            _ColumnKey = i,
                            _Name = SubComboName,
                            _Schema = schema,
                            _Position = position,
                            _Combination = combination,
                            _TypeData = data.TypeData,
                            SecondaryTypeData = data.SecondTypeData,
                            _Val = data.Value
                        };
                        _list.Add(item);
                    }
                    Row++;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a bad cast in a cell, stops the loop. The items already
                // collected are returned rather than an exception.
                Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Error);
            }
            return _list;
        }

        /// <summary>
        /// Popola le datatable utilizzate per configurare le combinazioni di carico
        /// </summary>
        /// <param name="loadCombs"></param>
        /// <param name="loadConditions"></param>
        /// <param name="_list"></param>
        public static void SetDataTableFromList(ref SortedList<int, LoadCombination> loadCombs, SortedList<int, LoadCondition> loadConditions, List<LoadCombinationItem> _list)
        {
            try
            {
                //Inseriamo tutte le colonne CaricoPrincipaele
                foreach (LoadCombination comb in loadCombs.Values)
                {
                    // Columns are added only when missing, so running this again on a prepared
                    // table adds nothing. A condition column takes the condition's Name, so
                    // conditions sharing a Name share one column.
                    if (!comb.Coefficient.Columns.Contains("SubComboName"))
                        comb.Coefficient.Columns.Add("SubComboName", typeof(string));

                    foreach (LoadCondition cond in loadConditions.Values)
                    {
                        if (!comb.Coefficient.Columns.Contains(cond.Name))
                            comb.Coefficient.Columns.Add(cond.Name, typeof(CombinationCoefficientData));
                    }

                    // When the table started with no columns, adding these after the condition
                    // columns puts them last. GetListFromDataTable and the ColumnKey check below
                    // rely on that position.
                    if (!comb.Coefficient.Columns.Contains("Schema"))
                        comb.Coefficient.Columns.Add("Schema", typeof(string));
                    if (!comb.Coefficient.Columns.Contains("Position"))
                        comb.Coefficient.Columns.Add("Position", typeof(int));
                    if (!comb.Coefficient.Columns.Contains("Combination"))
                        comb.Coefficient.Columns.Add("Combination", typeof(int));
                }



                LoadCombination loadComb = null;
                DataRow row = null;
                for (int i = 0; i < _list.Count; i++)
                {
                    var item = _list[i];

                    // The SortedList indexer throws for an unknown key. The catch then logs it,
                    // and the remaining items are not applied.
                    loadComb = loadCombs[item.LoadCombinationKey];
                    // Items are expected in the order GetListFromDataTable gives them: rows 1, 2,
                    // 3 and so on, with all columns of a row together. The first item of a new row
                    // creates it, and later items of that row find it at index RowKey - 1.
                    // Example: with 2 rows present, an item with RowKey 3 creates the third row,
                    // and the next item with RowKey 3 reuses it.
                    if (loadComb.Coefficient.Rows.Count < item._RowKey)
                    {
                        row = loadComb.Coefficient.NewRow();
                        row["SubComboName"] = item.Name;
                        if (item != null && item.Schema != null)
                        {
                            row["Schema"] = item.Schema;
                        }
                        else
                        {
                            row["Schema"] = "NoSchema";
                        }
                        if (item != null)
                            row["Position"] = item.Position;
                        else
                            row["Position"] = 0;
                        if (item != null)
                            row["Combination"] = item.Combination;
                        else
                            row["Combination"] = 0;
                    }
                    else
                    {
                        row = loadComb.Coefficient.Rows[item._RowKey - 1];
                    }


                    CombinationCoefficientData coef = new CombinationCoefficientData(item.TypeData, item.Val, item.SecondaryTypeData);

                    // Keeps items out of the last three columns: with 6 columns only ColumnKey 1
                    // and 2 are written, and a key of 3 or more leaves the row untouched.
                    if (item.ColumnKey < row.Table.Columns.Count - 3)
                        row[item.ColumnKey] = coef;

                    //Aggiungiamo la riga ai dati
                    if (loadComb.Coefficient.Rows.Count < item._RowKey)
                        loadComb.Coefficient.Rows.Add(row);
                }
                // After all items are placed, every condition cell left DBNull gets a Str
                // coefficient with value 0, so no row keeps an empty condition cell.
                foreach (LoadCombination comb in loadCombs.Values)
                {
                    int NumCombination = comb.NumSubCombination();

                    for (int j = 0; j < NumCombination; j++)
                    {
                        foreach (LoadCondition cond in loadConditions.Values)
                        {
                            if (!comb.Coefficient.Columns.Contains(cond.Name) || comb.Coefficient.Rows[j][cond.Name] == DBNull.Value)
                            {

                                if (comb.Coefficient.Columns.Contains(cond.Name) && comb.Coefficient.Rows[j][cond.Name] == System.DBNull.Value)
                                    comb.Coefficient.Rows[j][cond.Name] = new CombinationCoefficientData(TypeDataEnum.Str, 0, TypeDataEnum.Str);
                                else
                                    comb.Coefficient.Rows[j][cond.Name] = new CombinationCoefficientData(TypeDataEnum.Str, 0, TypeDataEnum.Str);
                            }

                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                // Failures are only logged, so combinations may be left partly filled.
                Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Error);
            }
        }
    }
}
