using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Collections;

using System.IO;
using UtilityLibrary;
using UtilityLibrary.IO;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;
using Objects;
using UtilityLibrary.Tipi;
using System.Collections.Concurrent;
using Objects.GeneratedObjects.Springs;
using System.Windows.Threading;
using Objects.ModelProperty;
using Objects.GeometryElements;
using ModelLibrary.Wizard.Bridge;
using Objects.Template;
using Objects.Loads;
using Objects.ComputationalElements;
using Objects.Material;
using EventLoggerAndDebug;
using Objects.Section;
using TeltaZo;

namespace DBManagement
{
    public class dbSQLserverManager
    {
        #region Public Delegates
        public delegate void EndTaskEventHandler();

        public delegate void LogEventHandler(string val);

        public delegate void ProgressEventHandler(double val);
        #endregion

        #region Public Events
        public event LogEventHandler LogEvent;

        private void SendLogOnTxtFile(string txt)
        {
            Logger.Log(txt, DebugLevel.Info);
        }

        private void SendLogOnWindows(string txt)
        {
            if (LogEvent != null)
            {
                LogEvent.Invoke(txt);
            }
        }

        public event ProgressEventHandler ProgressEvent;

        private void SendProgress(double val)
        {
            if (ProgressEvent != null)
            {
                ProgressEvent.Invoke(val);
            }
        }

        public event EndTaskEventHandler EndTaskEvent;

        private void EndTask()
        {
            if (EndTaskEvent != null)
            {
                EndTaskEvent.Invoke();
            }
        }

        #endregion

        #region Define Private Variables

        /// <summary>
        /// Not read anywhere in the code shown.
        /// </summary>
        private static bool parallel;

        /// <summary>
        /// Last table+column pair warned about in SetThisElement, used to suppress repeated
        /// warnings. One instance shares it across all loads.
        /// </summary>
        private string _oldTableAndColumnName = "";

        #endregion

        #region Default Constructor

        public dbSQLserverManager()
        {
        }

        /// <summary>
        /// The templates' WPF colour properties cannot be described where WPF is missing (Mono);
        /// there the templates are described without them, so that they are written and read.
        /// </summary>
        static dbSQLserverManager()
        {
            LoadablePropertiesProvider.Register(typeof(Objects.Template.TemplateBase));
            LoadablePropertiesProvider.Register(typeof(Objects.Template.TemplateBaseHelper));
        }

        #endregion

        #region OpenConnection

        /// <summary>
        /// Starts the background writer thread. It must run before the save methods, since they
        /// only queue tables to that thread.
        /// </summary>
        internal void OpenConnection()
        {
            TextWriterManager.StartThreadWriter();
        }

        #endregion

        #region Datacolumn

        /// <summary>
        /// Builds a plain, writable, non-unique column whose caption equals its name.
        /// </summary>
        private DataColumn CreaDataColumn(string ColumnName, Type type)
        {
            return new DataColumn
            {
                DataType = type,
                ColumnName = ColumnName,
                AutoIncrement = false,
                Caption = ColumnName,
                ReadOnly = false,
                Unique = false,
            };
        }

        #endregion

        #region table management

        /// <summary>
        /// Linear scan over the DbTable fields by reflection on every call. It returns the
        /// attribute of the field whose static value equals TableName, or null.
        /// </summary>
        public TableDbAttribute GetTableDbAttribute(string TableName)
        {
            foreach (FieldInfo field in typeof(Objects.DbTable).GetFields())
            {
                object[] paArray = field.GetCustomAttributes(typeof(TableDbAttribute), true);

                if (paArray.Count() > 0)
                {
                    TableDbAttribute attr = (TableDbAttribute)paArray.First();
                    var x = field.GetValue(null).ToString();

                    if (x == TableName)
                    {
                        return attr;
                    }
                }
            }
            return null;
        }

        internal void DeleteTable(string TableName)
        {
            // Only the model-level file name is built, so result files in analysis folders are not
            // removed by this.
            string tablePath = System.IO.Path.Combine(DefaultValues.PathSessionDir, GetFileNameCsv(TableName));

            if (File.Exists(tablePath))
            {
                File.Delete(tablePath);
            }
        }

        /// <summary>
        /// Deletes the CSV files of every table tagged with the chosen purpose. ALL covers
        /// everything except DoNotSave tables. A missing file is skipped silently.
        /// </summary>
        public void DeleteTable(DBtablePurposeEnum DBtablePurpose = DBtablePurposeEnum.All)
        {
            FieldInfo[] fields = typeof(Objects.DbTable).GetFields();
            var prog = 0.0;
            var progTot = Convert.ToDouble(fields.Count());
            SendLogOnWindows("Deleting tables...");
            foreach (FieldInfo field in fields)
            {
                prog += 1;
                SendProgress(prog / progTot);

                object[] paArray = field.GetCustomAttributes(typeof(TableDbAttribute), true);

                if (paArray.Count() > 0)
                {
                    TableDbAttribute attr = paArray.First() as TableDbAttribute;

                    // DoNotSave tables are never deleted, whatever purpose is passed.
                    if (attr.Purpose != DBtablePurposeEnum.DoNotSave)
                    {
                        switch (DBtablePurpose)
                        {
                            case DBtablePurposeEnum.Model:
                                if (attr.Purpose != DBtablePurposeEnum.Model)
                                {
                                    continue;
                                }

                                break;

                            case DBtablePurposeEnum.Template:
                                if (attr.Purpose != DBtablePurposeEnum.Template)
                                {
                                    continue;
                                }
                                break;
                            case DBtablePurposeEnum.Output:
                                if (attr.Purpose != DBtablePurposeEnum.Output)
                                {
                                    continue;
                                }

                                break;

                            case DBtablePurposeEnum.All:
                                break;
                        }

                        var dbTableName = field.GetValue(null).ToString();
                        SendLogOnWindows("Deleting table " + dbTableName);
                        DeleteTable(dbTableName);
                    }
                }
            }
        }

        #endregion table management

        #region save on DB

        /// <summary>
        /// Saves each template table holding items of matching purpose and exact runtime type.
        /// Templates with child collections also write their child tables, with Keys renumbered
        /// 1..n across all parents. Example: two LoadTemplates with 2 and 3 items give child keys 1
        /// to 5.
        /// </summary>
        public void SaveTemplateTable(string PathSessionDir, PurposeTypeEnum PurposeType, SortedList<int, TemplateBase> items)
        {
            FieldInfo[] fields = typeof(Objects.DbTable).GetFields();
            var prog = 0.0;
            var progTot = Convert.ToDouble(fields.Count());
            SendLogOnWindows("Saving template tables...");

            foreach (FieldInfo field in fields)
            {
                prog += 1;
                SendProgress(prog / progTot);

                object[] paArray = field.GetCustomAttributes(typeof(TableDbAttribute), true);

                if (paArray.Count() > 0)
                {
                    TableDbAttribute attr = paArray.First() as TableDbAttribute;

                    if (attr.Purpose == DBtablePurposeEnum.Template)
                    {
                        IEnumerable<object> list;
                        // Material and load templates are matched by purpose group so that every material
                        // subtype, and every load purpose, lands in one table. Other templates need an exact purpose match.
                        if (PurposeTypeManager.SamePurposeTypeGroup(attr.PurposeTypeTemplate, PurposeTypeEnum.MasonryMaterial) || PurposeTypeManager.SamePurposeTypeGroup(attr.PurposeTypeTemplate, PurposeTypeEnum.LineLoad))
                        {
                            list = items.Values.Where(x => PurposeTypeManager.SamePurposeTypeGroup(x.PurposeType, attr.PurposeTypeTemplate)
                            && x.GetType() == attr.type);
                        }
                        else
                        {
                            list = items.Values.Where(x => x.PurposeType == attr.PurposeTypeTemplate
                            && x.GetType() == attr.type);
                        }

                        // list is a deferred query, so Count, ToList and each foreach run the
                        // filter again over items.
                        if (list.Count() > 0)
                        {
                            var dbTableName = field.GetValue(null).ToString();

                            SendLogOnWindows("Saving template table " + dbTableName);
                            SendLogOnTxtFile("Saving template table " + dbTableName);

                            SaveListOnCSV(list.ToList(), dbTableName, PathSessionDir);

                            if (attr.type == typeof(LoadTemplate))
                            {
                                SendLogOnWindows("Saving template table dbo.LoadTemplateItem");
                                SendLogOnTxtFile("Saving template table dbo.LoadTemplateItem");
                                var liste = new List<LoadTemplateItem>();
                                foreach (LoadTemplate el in list)
                                {
                                    liste.AddRange(el.LoadtemplateItemList.Values.ToList());
                                }

                                //aggiungo key progressiva
                                for (int i = 0; i < liste.Count(); i++)
                                {
                                    liste[i].Key = i + 1;
                                }

                                SaveListOnCSV(liste, "dbo.LoadTemplateItem", PathSessionDir);
                                liste = null;
                            }
                            else if (attr.type == typeof(Schema))
                            {
                                var paths = new List<VehiclePath>();
                                var positions = new List<VehiclePosition>();
                                foreach (Schema el in list)
                                {
                                    paths.AddRange(el.Paths.Values.ToList());
                                    positions.AddRange(el.Positions.Values.ToList());
                                }

                                //aggiungo key progressiva
                                for (int i = 0; i < paths.Count(); i++)
                                {
                                    paths[i].Key = i + 1;
                                }
                                for (int i = 0; i < positions.Count(); i++)
                                {
                                    positions[i].Key = i + 1;
                                }

                                SaveListOnCSV(paths, "dbo.VehiclePath", PathSessionDir);
                                SaveListOnCSV(positions, "dbo.VehiclePosition", PathSessionDir);
                                paths = null;
                                positions = null;
                            }
                            else if (attr.type == typeof(BeamColumnTemplate))
                            {
                                SendLogOnWindows("Saving template table dbo.BeamColumnTemplateItem");
                                SendLogOnTxtFile("Saving template table dbo.BeamColumnTemplateItem");
                                var liste = new List<BeamColumnTemplateItem>();

                                foreach (BeamColumnTemplate el in list)
                                {
                                    liste.AddRange(el.ItemList.Values.ToList());
                                }

                                //aggiungo key progressiva
                                for (int i = 0; i < liste.Count(); i++)
                                {
                                    liste[i].Key = i + 1;
                                }

                                SaveListOnCSV(liste, "dbo.BeamColumnTemplateItem", PathSessionDir);
                                liste = null;
                            }
                            else if (attr.type == typeof(LoadDynamicFunction))
                            {
                                SendLogOnWindows("Saving template table dbo.LoadDynamicFunctionItem");
                                SendLogOnTxtFile("Saving template table dbo.LoadDynamicFunctionItem");
                                var liste = new List<LoadDynamicFunctionItem>();

                                foreach (LoadDynamicFunction el in list)
                                {
                                    liste.AddRange(el.Values.ToList());
                                }

                                //aggiungo key progressiva
                                for (int i = 0; i < liste.Count(); i++)
                                {
                                    liste[i].Key = i + 1;
                                }

                                SaveListOnCSV(liste, "dbo.LoadDynamicFunctionItem", PathSessionDir);
                                liste = null;
                            }
                        }
                    }
                }
            }
        }

        #endregion save on DB

        #region LoadFile

        internal DataTable ReadDataTable(string SessionDirPathAbsolute, string TableName)
        {
            return ReadDataTable(SessionDirPathAbsolute, TableName, -1, -1, -1);
        }

        internal DataTable ReadDataTable(string SessionDirPathAbsolute, string TableName, int AnalysisKey, int Combination, int Step)
        {
            List<DataTable> results = null;

            // With a step filter, the address file gives which numbered chunk files hold that
            // step, and each one is read in turn.
            if (Step != -1)
            {
                List<int> filesIdInStep = LoadCsvFileAddressSolver(SessionDirPathAbsolute, AnalysisKey, Combination, TableName, Step);
                results = new List<DataTable>();

                for (int id = 0; id < filesIdInStep.Count(); id++)
                {
                    // int.MaxValue means a single table per file is never split, which is why
                    // ReadDataTable can return only the first element.
                    results.AddRange(this.ReadDataTableFromCSV(SessionDirPathAbsolute, TableName, AnalysisKey, Combination, Step, int.MaxValue, filesIdInStep[id]));
                }
            }
            else
            {
                results = this.ReadDataTableFromCSV(SessionDirPathAbsolute, TableName, AnalysisKey, Combination, Step, int.MaxValue);
            }

            // Returns null only when no table could be produced at all. A missing file still gives
            // an empty table.
            if (results.Count() > 0)
            {
                return results.First();
            }

            return null;
        }

        internal List<DataTable> ReadListOfDataTable(
            string SessionDirPathAbsolute,
            string TableName,
            int AnalysisKey = -1,
            int Combination = -1,
            int Step = -1)
        {
            List<DataTable> results = null;
            if (Step != -1)
            {
                List<int> filesIdInStep = LoadCsvFileAddressSolver(SessionDirPathAbsolute, AnalysisKey, Combination, TableName, Step);
                results = new List<DataTable>();
                for (int id = 0; id < filesIdInStep.Count(); id++)
                {
                    // List reads split each file into tables of at most 30000 rows to limit the
                    // memory needed per DataTable.
                    results.AddRange(this.ReadDataTableFromCSV(SessionDirPathAbsolute, TableName, AnalysisKey, Combination, Step, MaxRows: 30000, filesIdInStep[id]));
                }
            }
            else
            {
                results = this.ReadDataTableFromCSV(SessionDirPathAbsolute, TableName, AnalysisKey, Combination, Step, MaxRows: 30000);
            }

            return results;
        }

        /// <summary>
        /// Reads one CSV table into one or more DataTables that hold at most MaxRows rows each.
        /// Cells are typed by the columns built in GetDataTableEmpty. On any failure outside a
        /// single cell, the tables completed so far are returned and the error is logged.
        /// </summary>
        private List<DataTable> ReadDataTableFromCSV(
            string _path,
            string TableName,
            int AnalysisKey = -1,
            int Combination = -1,
            int Step = -1,
            int MaxRows = 80000,
            int idFile = -1)
        {
            var ListaDT = new List<DataTable>();
            // Result tables live in a per-analysis folder named "Key@Combination", while model
            // tables sit directly in the session folder.
            if (AnalysisKey != -1)
            {
                _path = GetPathFolderResultAnalysis(_path, AnalysisKey, Combination);
            }

            _path = Path.Combine(_path, GetFileNameCsv(TableName, AnalysisKey, Combination, idFile));

            SendLogOnWindows("Load table " + TableName);
            SendProgress(0);

            // attr is used below without a null check, so TableName must match a field of DbTable
            // that carries TableDbAttribute. Otherwise the NullReferenceException is caught by the
            // outer handler and an empty list is returned.
            TableDbAttribute attr = GetTableDbAttribute(TableName);
            DataTable worktable = GetDataTableEmpty(TableName);

            // if the tabel doesn't exists return empty datatable
            if (!File.Exists(_path))
            {
                ListaDT.Add(worktable);
                return ListaDT;
            }

            var DefaultProperties = new SortedList<string, object>();
            var IndexKeyProperties = new SortedList<string, object>();
            Type _type = attr.type;
            PropertyDescriptorCollection pdcAll = TypeDescriptor.GetProperties(_type, new Attribute[] { new SavedToDbAttribute(TableName) });
            for (int i = 0; i < pdcAll.Count; i++)
            {
                IndexDbAttribute IndexAttr = (IndexDbAttribute)pdcAll[i].Attributes[typeof(IndexDbAttribute)];
                if (IndexAttr != null)
                {
                    var key = IndexAttr.IsKey;
                    IndexKeyProperties.Add(pdcAll[i].Name, IndexAttr.IsKey);
                }

                DefaultVal attrDef = (DefaultVal)pdcAll[i].Attributes[typeof(DefaultVal)];
                if (attrDef != null && attrDef.DefaultValue != null)
                {
                    DefaultProperties.Add(pdcAll[i].Name, attrDef.DefaultValue);
                }
            }

            var missedProperties = new SortedList<string, object>();
            var colonnaAttuale = "";
            double prog = 0;
            int numberOfDataTable = 1;
            try
            {
                int RowNumber = 0;
                // The file is read twice, once here just to count lines for the progress ratio.
                // progTot is 0 for an empty file, but then the read loop never runs, so no
                // division by zero happens.
                var progTot = Convert.ToDouble(countWithReadLine(_path));

                int stepIndex = -1;
                string OldReadedLine = "";

                // read the csv file
                using (var fileStream = File.Open(_path, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var bufferedStream = new BufferedStream(fileStream))
                using (var streamReader = new StreamReader(bufferedStream))
                {
                    string readedLine;
                    bool firstline = true;
                    string[] ColumnName = null;

                    while ((readedLine = streamReader.ReadLine()) != null)
                    {
                        prog += 1;
                        SendProgress(prog / progTot);

                        // A line identical to the header is skipped, so a header written again
                        // (for example by a retried write) is read only once. Identical data
                        // rows are all read.
                        if (readedLine == OldReadedLine) continue;
                        if (firstline) OldReadedLine = readedLine;

                        string[] WordsInLine = readedLine.Split(';');
                        //read header
                        if (firstline)
                        {
                            ColumnName = new string[WordsInLine.Count()];
                            for (int word = 0; word < WordsInLine.Count(); word++)
                            {
                                ColumnName[word] = WordsInLine[word].Trim();
                                // Unknown header columns are only warned about. Their values are
                                // skipped later because the DataTable has no such column.
                                if (!worktable.Columns.Contains(ColumnName[word]))
                                {
                                    Logger.Log("Field unknown in DB table " + TableName + ": it doesn't contain the field named " + ColumnName[word], DebugLevel.Warn);
                                }

                                // The Step column index is recorded only when filtering by step.
                                // stepIndex stays -1 otherwise, which turns the step check off.
                                if (Step != -1 && ColumnName[word] == "Step")
                                {
                                    stepIndex = word;
                                }
                            }
                            // Missing defaults are worked out once, from the header, and then
                            // applied to every row.
                            foreach (var prop in DefaultProperties)
                            {
                                if (!ColumnName.Contains(prop.Key))
                                {
                                    missedProperties.Add(prop.Key, prop.Value);
                                }
                            }

                            firstline = false;
                        }// read file contents
                        else
                        {
                            RowNumber += 1;

                            // Table splitting: when more than MaxRows data lines have been
                            // counted, the current table is closed and a new empty one is started.
                            // With MaxRows = 30000, lines 1 to 30000 go to the first table and
                            // line 30001 starts the second. The counter restarts at 0, so the line
                            // that triggers the split is not counted in the new table.
                            if (RowNumber > MaxRows)
                            {
                                numberOfDataTable = numberOfDataTable + 1;
                                ListaDT.Add(worktable);
                                worktable = GetDataTableEmpty(TableName);
                                RowNumber = 0;
                            }
                            //se la linea è vuota non faccio nulla
                            if (WordsInLine.Count() > 0 && (!WordsInLine[0].Contains("---"))
                                && WordsInLine.Count() == ColumnName.Count()
                                && (stepIndex == -1 || Convert.ToInt32(WordsInLine[stepIndex]) == Step)
                            )
                            {
                                DataRow Row = worktable.NewRow();

                                //fill new DataTable with ReadedLine
                                for (int word = 0; word < WordsInLine.Count(); word++)
                                {
                                    // A failure in one field is logged and only that field is
                                    // skipped. The rest of the row is still filled and added.
                                    try
                                    {
                                        //if value is present in CSV file
                                        if (WordsInLine[word] != "")
                                        {
                                            colonnaAttuale = ColumnName[word];

                                            // if columnName is found on DataTable, set the value
                                            if (worktable.Columns.Contains(colonnaAttuale))
                                            {
                                                string v = WordsInLine[word].Trim();

                                                // A literal NULL leaves the cell as DBNull. The
                                                // loader then falls back to the DefaultVal
                                                // attribute, or leaves the property at its
                                                // constructor value.
                                                if (v.Equals("NULL"))
                                                {
                                                    continue;
                                                }

                                                // Decimal commas are turned into points so the
                                                // invariant-culture parse below accepts values
                                                // written under a comma-decimal locale. A value such
                                                // as "1,5" becomes 1.5.
                                                if (v.Contains(','))
                                                {
                                                    v = v.Replace(',', '.');
                                                }

                                                if (worktable.Columns[colonnaAttuale].DataType.Equals(typeof(float)))
                                                {
                                                    float result2;
                                                    if (float.TryParse(v, NumberStyles.Any, CultureInfo.InvariantCulture, out result2))
                                                    {
                                                        Row[colonnaAttuale] = result2;
                                                    }
                                                    else
                                                    {
                                                        Row[colonnaAttuale] = 0;
                                                    }
                                                }
                                                else if (worktable.Columns[colonnaAttuale].DataType.Equals(typeof(double)))
                                                {
                                                    double result;
                                                    if (double.TryParse(v, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                                                    {
                                                        Row[colonnaAttuale] = result;
                                                    }
                                                    else if (v == "∞")
                                                    {
                                                        result = double.PositiveInfinity;
                                                        Row[colonnaAttuale] = result;
                                                    }
                                                    else if (v == "+∞" || v.Contains("+Infinit"))
                                                    {
                                                        result = double.PositiveInfinity;
                                                        Row[colonnaAttuale] = result;
                                                    }
                                                    else if (v == "-∞" || v.Contains("-Infinit"))
                                                    {
                                                        result = double.NegativeInfinity;
                                                        Row[colonnaAttuale] = result;
                                                    }
                                                    else if (double.TryParse(v.Remove(4), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                                                    {
                                                        if (result > 0)
                                                        {
                                                            result = double.MaxValue;
                                                        }
                                                        else
                                                        {
                                                            result = double.MinValue;
                                                        }

                                                        Row[colonnaAttuale] = result;
                                                    }
                                                    else
                                                    {
                                                        Row[colonnaAttuale] = 0;
                                                    }
                                                }
                                                else if (worktable.Columns[colonnaAttuale].DataType.Equals(typeof(bool)))
                                                {
                                                    if (v.Equals("0"))
                                                    {
                                                        Row[colonnaAttuale] = false;
                                                    }
                                                    else if (v.Equals("1"))
                                                    {
                                                        Row[colonnaAttuale] = true;
                                                    }
                                                    else
                                                    {
                                                        v = v.ToLower();
                                                        if (v.Equals("true"))
                                                        {
                                                            Row[colonnaAttuale] = true;
                                                        }
                                                        else if (v.Equals("false"))
                                                        {
                                                            Row[colonnaAttuale] = false;
                                                        }
                                                        else
                                                        {
                                                            Row[colonnaAttuale] = false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Row[colonnaAttuale] = Convert.ChangeType(v, worktable.Columns[colonnaAttuale].DataType);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception er)
                                    {
                                        Logger.Log(er, "Error 200 in dbSQLserverManager>LoadCsvFile: " +
                                            "Error in ColumnName(" + colonnaAttuale + ") of TableName(" + TableName + ") in file csv (" + _path + "): " +
                                            "ColumnName is not equal to any PropertyName in corrispondent Class. " +
                                            "Change value of this columnName", DebugLevel.Info);
                                    }
                                }

                                //set value to missing columns
                                foreach (var misProp in missedProperties)
                                {
                                    Row[misProp.Key] = misProp.Value;
                                }

                                worktable.Rows.Add(Row);
                            }
                        }
                    }
                }

                // The last partial table is always added, so a file with only a header still
                // yields one empty table.
                ListaDT.Add(worktable);
            }
            catch (Exception er)
            {
                Logger.Log(er,
                    "Error 100 in dbSQLserverManager>LoadCsvFile: TableName(" + TableName + "), ColumnName(" + colonnaAttuale + ")", DebugLevel.Error);
            }
            // If an error was caught, the list may be empty or may lack the table that was being
            // filled.
            return ListaDT;
        }

        private static int countWithReadLine(string filePath)
        {
            using (StreamReader sr = new StreamReader(filePath))
            {
                int lines = 0;
                while (sr.ReadLine() != null)
                {
                    lines++;
                }
                return lines;
            }
        }

        /// <summary>
        /// Result folder name for analysis 3, combination 1 under session S: "S\3@1" (the
        /// platform's separator).
        /// </summary>
        public static string GetPathFolderResultAnalysis(string _SessionDirPathAbsolute, int AnalysisKey, int Combination)
        {
            return System.IO.Path.Combine(_SessionDirPathAbsolute, AnalysisKey.ToString() + "@" + Combination.ToString());
        }

        /// <summary>
        /// Reads the "&lt;table&gt;.Address" index of a result folder. The index is a semicolon CSV
        /// with IdFile and Step columns, and this returns the file ids whose Step equals the
        /// requested one. Ids appear once per matching row and in file order.
        /// </summary>
        public static List<int> LoadCsvFileAddressSolver(
            string _pathSessionDir,
            int AnalysisKey,
            int Combination,
            string TableName,
            int Step)
        {
            List<int> result = null;
            var path = GetPathFolderResultAnalysis(_pathSessionDir, AnalysisKey, Combination);
            var fileNameAddress = GetFileNameCsv(TableName, AnalysisKey, Combination, -1, Address: true);

            var fileFullPath = System.IO.Path.Combine(path, fileNameAddress);
            if (File.Exists(fileFullPath))
            {
                var list = new List<Objects.ElementStates.AddressReference>();
                using (StreamReader File = new StreamReader(fileFullPath))
                {
                    string readedLine;
                    string[] ColumnName = null;
                    var LineIndex = 0;
                    while ((readedLine = File.ReadLine()) != null)
                    {
                        string[] WordsInLine = readedLine.Split(';');
                        //read header
                        if (LineIndex == 0)
                        {
                            ColumnName = WordsInLine;
                        }
                        else
                        {
                            var item = new Objects.ElementStates.AddressReference();
                            for (var word = 0; word < WordsInLine.Count(); word++)
                            {
                                // Columns are matched by header name, so the column order in the
                                // address file does not matter. Columns other than IdFile and Step
                                // are ignored.
                                if (ColumnName[word] == "IdFile")
                                {
                                    item.IdFile = Convert.ToInt32(WordsInLine[word]);
                                }
                                else if (ColumnName[word] == "Step")
                                {
                                    item.Step = Convert.ToInt32(WordsInLine[word]);
                                }
                            }

                            list.Add(item);
                        }

                        LineIndex++;
                    }

                    ColumnName = null;
                }

                result = list.Where(x => x.Step == Step).Select(x => x.IdFile).ToList();
                list = null;
            }
            else
            {
                result = new List<int>();
                result.Add(-2);
            }

            return result;
        }

        public static string GetFileNameCsv(string tableName, int anKey = -1, int Combination = -1, int step = -1, bool Address = false)
        {
            if (Address)
            {
                tableName = tableName + ".Address";
            }

            if (anKey < 0)
            {
                return tableName + ".csv";
            }
            else if (step < 0)
            {
                return tableName + "@" + anKey.ToString() + "@" + Combination.ToString() + ".csv";
            }
            else
            {
                return tableName + "@" + anKey.ToString() + "@" + Combination.ToString() + "@" + step.ToString() + ".csv";
            }
        }

        /// <summary>
        /// Wraps one object in a list so it is written as a one-row table.
        /// </summary>
        public void SaveObjOnCSV<tipo>(tipo t, string TableName, string _sessionDir)
        {
            var lista = new List<tipo>();
            lista.Add(t);
            this.SaveListOnCSV(lista, TableName, _sessionDir);
            lista = null;
        }

        /// <summary>
        /// Writes a non-empty list as table TableName in the session folder. Nothing is queued when
        /// there are no rows or columns, so an empty list leaves any older file untouched. The
        /// actual write is done by the TextWriterManager thread, so the file may not exist yet when
        /// this returns.
        /// </summary>
        public void SaveListOnCSV<tipo>(List<tipo> list, string TableName, string _sessionDir)
        {
            try
            {
                if (list.Count > 0)
                {
                    // The attribute lookup must succeed: a table name with no DbTable entry
                    // throws, and the error is logged with the list size.
                    TableDbAttribute attr = Objects.DbTable.GetTableDbAttribute(TableName);

                    DataTable DT = this.CreaDataTable(list, TableName, attr.AddKeyProperty, attr.AddNameProperty,
                        attr.AddElementProperty, attr.AddGeometryRestraintProperty,
                        attr.IsConcurrentDictionaryInnerTable, attr.AddObjectStateProperty, attr.AddTemplateProperty,
                        attr.IsDynamicArray, attr.IsSortedListOfLoadTemplateItems, attr.AddSpringProperty, _sessionDir);
                    if (DT.Columns.Count > 0 && DT.Rows.Count > 0)
                    {
                        TextWriterManager.Add(DT, GetFileNameCsv(TableName), _sessionDir);
                    }
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, "TableName=" + TableName + ", List.Count=" + list.Count, DebugLevel.Error);
                return;
            }
        }

        public void SaveConcurrentDictionaryOnCSV<tipo>(Dictionary<int, tipo> list, string TableName, string _sessionDir)
        {
            try
            {
                if (list.Count > 0)
                {
                    TableDbAttribute attr = Objects.DbTable.GetTableDbAttribute(TableName);

                    DataTable DT = this.CreaDataTable(list, TableName, attr.AddKeyProperty, attr.AddNameProperty,
                        attr.AddElementProperty, attr.AddGeometryRestraintProperty,
                        attr.IsConcurrentDictionaryInnerTable, attr.AddObjectStateProperty, attr.AddTemplateProperty,
                        attr.IsDynamicArray, attr.IsSortedListOfLoadTemplateItems, attr.AddSpringProperty, _sessionDir);
                    if (DT.Columns.Count > 0 && DT.Rows.Count > 0)
                    {
                        TextWriterManager.Add(DT, GetFileNameCsv(TableName), _sessionDir);
                    }
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
                return;
            }
        }

        /// <summary>
        /// Same as the overload above, but the row type is given explicitly instead of coming from
        /// the generic argument.
        /// </summary>
        public void SaveConcurrentDictionaryOnCSV<tipo>(Dictionary<int, tipo> list, string TableName, Type type, bool SaveOnDB, string _sessionDir)
        {
            try
            {
                if (list.Count > 0)
                {
                    TableDbAttribute attr = Objects.DbTable.GetTableDbAttribute(TableName);

                    DataTable DT = this.CreaDataTable(list, TableName, type, attr.AddKeyProperty, attr.AddNameProperty,
                        attr.AddElementProperty, attr.AddGeometryRestraintProperty,
                        attr.IsConcurrentDictionaryInnerTable, attr.AddObjectStateProperty, attr.AddTemplateProperty,
                        attr.IsDynamicArray, attr.IsSortedListOfLoadTemplateItems, attr.AddSpringProperty, _sessionDir);
                    if (DT.Columns.Count > 0 && DT.Rows.Count > 0)
                    {
                        TextWriterManager.Add(DT, GetFileNameCsv(TableName), _sessionDir);
                    }
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
                return;
            }
        }

        /// <summary>
        /// Builds an empty DataTable whose column set defines both the write format and the parse
        /// types on read. Shared groups come first, in the order key, name, element, template,
        /// spring, frame section, restraint, state, then attached-type columns, then the table's
        /// own columns. An unknown table name gives a table with no columns.
        /// </summary>
        public DataTable GetDataTableEmpty(string TableName)
        {
            var result = new DataTable(TableName);
            result.TableName = TableName;

            TableDbAttribute info = GetTableDbAttribute(TableName);

            if (info == null)
            {
                Logger.Log("Error100 in GetDataTableEmpty2: check for " + TableName, DebugLevel.Error);
                return result;
            }
            try
            {
                if (info.AddKeyProperty)
                {
                    // With an attached type, its BaseObjectKey columns are added too.
                    this.AddColumnsInDataTable("BaseObjectKey", info.type, ref result);
                    if (info.typeObjectAttached != null)
                    {
                        this.AddColumnsInDataTable("BaseObjectKey", info.typeObjectAttached, ref result);
                    }
                }

                if (info.AddNameProperty)
                {
                    this.AddColumnsInDataTable("BaseObjectName", info.type, ref result);
                }

                if (info.AddElementProperty)
                {
                    this.AddColumnsInDataTable("Element", info.type, ref result);
                }

                if (info.AddTemplateProperty)
                {
                    this.AddColumnsInDataTable("dbo.TemplateBase", info.type, ref result);
                }

                if (info.AddSpringProperty)
                {
                    this.AddColumnsInDataTable("dbo.Spring", info.type, ref result);
                }
                if (info.AddFrameSectionProperty)
                {
                    this.AddColumnsInDataTable("FrameSection", info.type, ref result);
                }

                if (info.AddGeometryRestraintProperty)
                {
                    this.AddColumnsInDataTable("GeometryRestraint", info.type, ref result);
                }

                if (info.AddObjectStateProperty)
                {
                    this.AddColumnsInDataTable("BaseObjectStateDBclass", info.type, ref result);
                }
                if (info.typeObjectAttached != null)
                {
                    this.AddColumnsInDataTable(TableName, info.typeObjectAttached, ref result);
                }

                this.AddColumnsInDataTable(TableName, info.type, ref result);
            }
            catch (SystemException e)
            {
                Logger.Log(e, "Error200 in GetDataTableEmpty2: check for " + TableName, DebugLevel.Error);
                return result;
            }

            return result;
        }

        /// <summary>
        /// Adds a column for every property of type tagged for TableName. An instance of type is
        /// created so that array lengths can be read. A type without a parameterless constructor
        /// logs an error and adds no columns.
        /// </summary>
        private void AddColumnsInDataTable(string TableName, Type type, ref DataTable q)
        {
            try
            {
                PropertyDescriptorCollection pdcAll = TypeDescriptor.GetProperties(type, new Attribute[] { new SavedToDbAttribute(TableName) });

                if (pdcAll.Count == 0)
                {
                    return;
                }

                var myObj = Activator.CreateInstance(type, false);

                //Add specific columns
                for (int n = 0; n < pdcAll.Count; n++)
                {
                    AddThisColumnInDataTable(TableName, myObj, pdcAll[n], ref q);
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, "Errore nella creazione della tabella = " + TableName + ". Probabilmente la classe " + type.Name + " non prevede un costruttore senza parametri", DebugLevel.Error);
            }
        }

        /// <summary>
        /// Column layout rules. Enums become int columns. Arrays expand to one column per element
        /// of the default instance's array, numbered from 1. Vectors split into X/Y/Z/W float
        /// columns, and Color into R/G/B int columns. Collection properties add fixed
        /// Key/ElementKey(/ElementType|ElementVal) columns. Other classes recurse into their own
        /// properties. The array length fixed by the default constructor therefore sets the column
        /// count: a float[4] gives Name1 to Name4.
        /// </summary>
        private void AddThisColumnInDataTable(string TableName, object myObj, PropertyDescriptor pd, ref DataTable q)
        {
            try
            {
                string colName;
                SerializeAttribute attr = (SerializeAttribute)pd.Attributes[typeof(SerializeAttribute)];
                if (attr != null && attr.name != null)
                {
                    colName = attr.name;
                }
                else
                {
                    colName = pd.Name;
                }

                Type propType = pd.PropertyType;
                if (propType == typeof(byte))
                {
                    q.Columns.Add(colName, propType);
                }
                else if (propType == typeof(byte[]))
                {
                    byte[] colonne = pd.GetValue(myObj) as byte[];

                    // An array that is null in the default instance gives no columns, so its
                    // values are neither written nor read.
                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            q.Columns.Add(colName + c, propType);
                        }
                    }
                    else
                    {
                        Logger.Log("Error 100 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property in default constructor of this object.", DebugLevel.Error);
                    }
                }

                else if (propType.IsEnum)
                {
                    q.Columns.Add(colName, typeof(int));
                }
                else if (propType == typeof(MechanicalBehaviourTypeEnum[]))
                {
                    MechanicalBehaviourTypeEnum[] colonne = pd.GetValue(myObj) as MechanicalBehaviourTypeEnum[];

                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            q.Columns.Add(colName + c, typeof(int));
                        }
                    }
                    else
                    {
                        Logger.Log("Error 200 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property in default constructor of this object.", DebugLevel.Error);
                    }
                }

                else if (propType == typeof(short))
                {
                    q.Columns.Add(colName, propType);
                }
                else if (propType == typeof(short[]))
                {
                    short[] colonne = pd.GetValue(myObj) as short[];

                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            q.Columns.Add(colName + c, typeof(short));
                        }
                    }
                    else
                    {
                        Logger.Log("Error 300 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property in default constructor of this object.", DebugLevel.Error);
                    }
                }
                else if (propType == typeof(int))
                {
                    q.Columns.Add(colName, propType);
                }
                else if (propType == typeof(int[]))
                {
                    int[] colonne = pd.GetValue(myObj) as int[];

                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            q.Columns.Add(colName + c, typeof(int));
                        }
                    }
                    else
                    {
                        Logger.Log("Error 400 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }

                else if (propType == typeof(long))
                {
                    q.Columns.Add(colName, propType);
                }
                else if (propType == typeof(long[]))
                {
                    long[] colonne = pd.GetValue(myObj) as long[];

                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            q.Columns.Add(colName + c, typeof(long));
                        }
                    }
                    else
                    {
                        Logger.Log("Error 500 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }

                else if (propType == typeof(float))
                {
                    q.Columns.Add(colName, propType);
                }
                else if (propType == typeof(float[]))
                {
                    float[] colonne = pd.GetValue(myObj) as float[];

                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            q.Columns.Add(colName + c, typeof(float));
                        }
                    }
                    else
                    {
                        Logger.Log("Error 600 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }

                else if (propType == typeof(double))
                {
                    q.Columns.Add(colName, propType);
                }

                else if (propType == typeof(double[]))
                {
                    double[] colonne = pd.GetValue(myObj) as double[];

                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            q.Columns.Add(colName + c, typeof(double));
                        }
                    }
                    else
                    {
                        Logger.Log("Error 700 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }

                else if (pd.PropertyType == typeof(string))
                {
                    q.Columns.Add(colName, propType);
                }
                else if (propType == typeof(string[]))
                {
                    string[] colonne = pd.GetValue(myObj) as string[];

                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            q.Columns.Add(colName + c, typeof(string));
                        }
                    }
                    else
                    {
                        Logger.Log("Error 800 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }

                else if (propType == typeof(bool))
                {
                    q.Columns.Add(colName, propType);
                }

                else if (propType == typeof(bool[]))
                {
                    bool[] colonne = pd.GetValue(myObj) as bool[];

                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            q.Columns.Add(colName + c, typeof(bool));
                        }
                    }
                    else
                    {
                        Logger.Log("Error 900 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }
                else if (propType == typeof(Vector2))
                {
                    q.Columns.Add(colName + "X", typeof(float));
                    q.Columns.Add(colName + "Y", typeof(float));
                }
                else if (propType == typeof(Vector2[]))
                {
                    Vector2[] colonne = pd.GetValue(myObj) as Vector2[];

                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            string name = colName + c;
                            q.Columns.Add(name + "X", typeof(float));
                            q.Columns.Add(name + "Y", typeof(float));
                        }
                    }
                    else
                    {
                        Logger.Log("Error 1000 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }
                else if (propType == typeof(Vector2[,]))
                {
                    Vector2[,] colonne = pd.GetValue(myObj) as Vector2[,];

                    if (colonne != null)
                    {
                        // Loops are 1-based so the names match the c+1 and r+1 used when writing
                        // rows.
                        for (int r = 1; r <= colonne.GetLength(0); r++)
                        {
                            for (int c = 1; c <= colonne.GetLength(1); c++)
                            {
                                string name = colName + r + c;
                                q.Columns.Add(name + "X", typeof(float));
                                q.Columns.Add(name + "Y", typeof(float));
                            }
                        }
                    }
                    else
                    {
                        Logger.Log("Error 1010 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }

                else if (propType == typeof(Vector3))
                {
                    q.Columns.Add(colName + "X", typeof(float));
                    q.Columns.Add(colName + "Y", typeof(float));
                    q.Columns.Add(colName + "Z", typeof(float));
                }

                else if (propType == typeof(Vector3[]))
                {
                    Vector3[] colonne = pd.GetValue(myObj) as Vector3[];

                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            var name = colName + c;
                            q.Columns.Add(name + "X", typeof(float));
                            q.Columns.Add(name + "Y", typeof(float));
                            q.Columns.Add(name + "Z", typeof(float));
                        }
                    }
                    else
                    {
                        Logger.Log("Error 1100 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }
                else if (propType == typeof(Vector3[,]))
                {
                    Vector3[,] colonne = pd.GetValue(myObj) as Vector3[,];

                    if (colonne != null)
                    {
                        for (int r = 1; r <= colonne.GetLength(0); r++)
                        {
                            for (int c = 1; c <= colonne.GetLength(1); c++)
                            {
                                string name = colName + r + c;
                                q.Columns.Add(name + "X", typeof(float));
                                q.Columns.Add(name + "Y", typeof(float));
                                q.Columns.Add(name + "Z", typeof(float));
                            }
                        }
                    }
                    else
                    {
                        Logger.Log("Error 1100 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }

                else if (propType == typeof(Vector4))
                {
                    q.Columns.Add(colName + "X", typeof(float));
                    q.Columns.Add(colName + "Y", typeof(float));
                    q.Columns.Add(colName + "Z", typeof(float));
                    q.Columns.Add(colName + "W", typeof(float));
                }
                else if (propType == typeof(Vector4[]))
                {
                    Vector4[] colonne = pd.GetValue(myObj) as Vector4[];

                    if (colonne != null)
                    {
                        for (int c = 1; c <= colonne.Count(); c++)
                        {
                            string name = colName + c;
                            q.Columns.Add(name + "X", typeof(float));
                            q.Columns.Add(name + "Y", typeof(float));
                            q.Columns.Add(name + "Z", typeof(float));
                            q.Columns.Add(name + "W", typeof(float));
                        }
                    }
                    else
                    {
                        Logger.Log("Error 1200 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }
                else if (propType == typeof(Vector4[,]))
                {
                    Vector4[,] colonne = pd.GetValue(myObj) as Vector4[,];

                    if (colonne != null)
                    {
                        for (int r = 1; r <= colonne.GetLength(0); r++)
                        {
                            for (int c = 1; c <= colonne.GetLength(1); c++)
                            {
                                var name = colName + r + c;
                                q.Columns.Add(name + "X", typeof(float));
                                q.Columns.Add(name + "Y", typeof(float));
                                q.Columns.Add(name + "Z", typeof(float));
                                q.Columns.Add(name + "W", typeof(float));
                            }
                        }
                    }
                    else
                    {
                        Logger.Log("Error 1210 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "Unable to define columns in table " + TableName + " for property " + colName + " of object " + myObj.GetType().FullName + ". " +
                            "The property is an array not initialized. " +
                            "Declare an instance of this property into the default constructor of this object.", DebugLevel.Error);
                    }
                }

                else if (propType == typeof(Color))
                {
                    q.Columns.Add(colName + "R", typeof(int));
                    q.Columns.Add(colName + "G", typeof(int));
                    q.Columns.Add(colName + "B", typeof(int));
                }

                else if (propType == typeof(Dictionary<int, int>))
                {
                    // Every collection property adds the same fixed column names. A second
                    // collection property of another shape in the same table would try to add
                    // duplicate columns, and that add throws.
                    q.Columns.Add("Key", typeof(int));
                    q.Columns.Add("ElementKey", typeof(int));
                }

                else if (propType == typeof(List<int>))
                {
                    q.Columns.Add("Key", typeof(int));
                    q.Columns.Add("ElementKey", typeof(int));
                }
                else if (propType == typeof(List<float>))
                {
                    q.Columns.Add("Key", typeof(int));
                    q.Columns.Add("ElementKey", typeof(float));
                }
                else if (propType == typeof(List<double>))
                {
                    q.Columns.Add("Key", typeof(int));
                    q.Columns.Add("ElementKey", typeof(double));
                }

                else if (propType == typeof(List<KeyElementTypePair>))
                {
                    q.Columns.Add("Key", typeof(int));
                    q.Columns.Add("ElementKey", typeof(int));
                    q.Columns.Add("ElementType", typeof(int));
                }
                else if (propType == typeof(SortedList<int, bool>))
                {
                    q.Columns.Add("Key", typeof(int));
                    q.Columns.Add("ElementKey", typeof(int));
                    q.Columns.Add("ElementVal", typeof(bool));
                }
                else if (propType == typeof(SortedList<int, double>))
                {
                    q.Columns.Add("Key", typeof(int));
                    q.Columns.Add("ElementKey", typeof(int));
                    // SortedList<int,double> values are held in a float column, so only float
                    // precision survives a save and reload.
                    q.Columns.Add("ElementVal", typeof(float));
                }
                else if (propType == typeof(SortedList<int, float>))
                {
                    q.Columns.Add("Key", typeof(int));
                    q.Columns.Add("ElementKey", typeof(int));
                    q.Columns.Add("ElementVal", typeof(float));
                }
                else if (propType == typeof(SortedList<int, int>))
                {
                    q.Columns.Add("Key", typeof(int));
                    q.Columns.Add("ElementKey", typeof(int));
                    // After the collection shapes, any other class is flattened by recursion into
                    // this table's columns.
                    q.Columns.Add("ElementVal", typeof(int));
                }
                else if (propType.IsClass)
                {
                    this.AddColumnsInDataTable(TableName, propType, ref q);
                }
                else
                {
                    Logger.Log("Error 1 in dbSQLserverManager>AddThisColumnInTableSqlServer: " +
                            "case not provided", DebugLevel.Error);
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Each list item is added through PopolaRigheDT, which may flush finished chunks of 30000
        /// rows to the writer. The returned table holds only the rows after the last flush.
        /// </summary>
        public DataTable CreaDataTable<tipo>(List<tipo> list, string TableName,
            bool AddKeyProperty,
            bool AddNameProperty,
            bool AddElementProperty,
            bool AddGeometryRestraintProperty,
            bool IsConcurrentDictionaryInnerTable,
            bool AddObjectStateProperty,
            bool AddTemplateProperty,
            bool IsDynamicArray,
            bool IsSortedListOfLoadTemplateItems,
            bool AddSpringProperty,
            string path)
        {
            DataTable result = GetDataTableEmpty(TableName);

            Type type = typeof(tipo);

            var progTot = Convert.ToDouble(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                // i / progTot goes from 0 up to just below 1, since progress is sent before each
                // item.
                SendProgress(i / progTot);

                tipo objInstance = list[i];

                this.PopolaRigheDT(ref result, objInstance, TableName, type, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty,
                    AddObjectStateProperty, AddTemplateProperty, IsConcurrentDictionaryInnerTable, IsDynamicArray, IsSortedListOfLoadTemplateItems, AddSpringProperty, path);
            }

            return result;
        }

        public DataTable CreaDataTable<tipo>(Dictionary<int, tipo> concurrent, string TableName,
            bool AddKeyProperty,
            bool AddNameProperty,
            bool AddElementProperty,
            bool AddGeometryRestraintProperty,
            bool IsConcurrentDictionaryInnerTable,
            bool AddObjectStateProperty,
            bool AddTemplateProperty,
            bool IsDinamicArray,
            bool IsSortedListOfLoadTemplateItems,
            bool AddSpringProperty,
            string path)
        {
            DataTable result = GetDataTableEmpty(TableName);


            Type type = typeof(tipo);

            foreach (var obj in concurrent.Values)
            {
                this.PopolaRigheDT(ref result, obj, TableName, type, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty,
                    AddObjectStateProperty, AddTemplateProperty, IsConcurrentDictionaryInnerTable, IsDinamicArray, IsSortedListOfLoadTemplateItems, AddSpringProperty, path);
            }

            return result;
        }

        public DataTable CreaDataTable<tipo>(Dictionary<int, tipo> list, string TableName,
            Type type,
            bool AddKeyProperty,
            bool AddNameProperty,
            bool AddElementProperty,
            bool AddGeometryRestraintProperty,
            bool IsConcurrentDictionaryInnerTable,
            bool AddObjectStateProperty,
            bool AddTemplateProperty,
            bool IsDinamicArray,
            bool IsSortedListOfLoadTemplateItems,
            bool AddSpringProperty,
            string path)
        {
            DataTable result = GetDataTableEmpty(TableName);

            foreach (var obj in list.Values)
            {
                this.PopolaRigheDT(ref result, obj, TableName, type, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty,
                    AddObjectStateProperty, AddTemplateProperty, IsConcurrentDictionaryInnerTable, IsDinamicArray, IsSortedListOfLoadTemplateItems, AddSpringProperty, path);
            }

            return result;
        }

        /// <summary>
        /// The table flags are checked in order: concurrent-dictionary inner table, dynamic array,
        /// load-template list, then plain object. The first one set wins.
        /// </summary>
        private void PopolaRigheDT<tipo>(ref DataTable worktable, tipo obj, string TableName, Type type,
            bool AddKeyProperty,
            bool AddNameProperty,
            bool AddElementProperty,
            bool AddGeometryRestraintProperty,
            bool AddObjectStateProperty,
            bool AddTemplateProperty,
            bool IsConcurrentDictionaryInnerTable,
            bool IsDynamicArray,
            bool IsSortedListOfLoadTemplateItems,
            bool AddSpringProperty,
            string path)
        {
            if (IsConcurrentDictionaryInnerTable)
            {
                this.PopolaRigheDTfromConcurrentDictionaryKeys(obj, TableName, ref worktable, path);
            }
            else if (IsDynamicArray)
            {
                this.PopolaRigheDTfromDynamicArray(obj, TableName, ref worktable, path);
            }
            else if (IsSortedListOfLoadTemplateItems)
            {
                this.PopolaRigheDTfromSortedListOfLoadTemplateItems(obj, TableName, ref worktable, path);
            }
            else
            {
                this.PopolaRigheDTfromObject(ref worktable, obj, TableName, type, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty,
                    AddObjectStateProperty, AddTemplateProperty, AddSpringProperty, path);
            }
        }

        /// <summary>
        /// Builds one row per object. The generic PopolaRigaDT is invoked with the runtime type, so
        /// properties of derived types are included.
        /// </summary>
        private void PopolaRigheDTfromObject<tipo>(ref DataTable worktable, tipo obj, string TableName, Type type,
            bool AddKeyProperty,
            bool AddNameProperty,
            bool AddElementProperty,
            bool AddGeometryRestraintProperty,
            bool AddObjectStateProperty,
            bool AddTemplateProperty,
            bool AddSpringProperty,
            string path)
        {
            Flush(ref worktable, path);

            DataRow Row = worktable.NewRow();

            this.MethodCallerPopolaRigaDT(
                        type,
                        obj, TableName, ref Row, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty,
                    AddObjectStateProperty, AddTemplateProperty, AddSpringProperty);
            worktable.Rows.Add(Row);
        }

        /// <summary>
        /// Writes collection-valued properties as child rows keyed by the owner's Key property. The
        /// owner type must expose an int Key. Each element of every collection gives one (Key,
        /// ElementKey[, ElementType|ElementVal]) row, and all collection properties share the same
        /// child table.
        /// </summary>
        private void PopolaRigheDTfromConcurrentDictionaryKeys<tipo>(tipo obj, string TableName, ref DataTable worktable, string path)
        {
            string colonnaAttuale;
            Type type = obj.GetType();
            try
            {
                PropertyDescriptorCollection pdcAll = TypeDescriptor.GetProperties(type);

                // Key is read from the full descriptor set, not only the saved ones, so it need
                // not be marked SavedToDb.
                int ownerKey = (int)pdcAll["Key"].GetValue(obj);
                pdcAll = TypeDescriptor.GetProperties(type, new Attribute[] { new SavedToDbAttribute(TableName) });

                for (int i = 0; i < pdcAll.Count; i++)
                {
                    object propertyValue = pdcAll[i].GetValue(obj);
                    if (propertyValue != null)
                    {
                        if (propertyValue is Dictionary<int, int>)
                        {
                            Dictionary<int, int> Elements = propertyValue as Dictionary<int, int>;

                            // For Dictionary<int,int> only the keys are written. The values are
                            // dropped, and on reload each key is stored as its own value.
                            foreach (int entry in Elements.Keys)
                            {
                                Flush(ref worktable, path);

                                DataRow Row = worktable.NewRow();
                                Row["Key"] = ownerKey;
                                Row["ElementKey"] = entry;
                                worktable.Rows.Add(Row);
                            }
                        }
                        else if (propertyValue is List<int>)
                        {
                            List<int> Elements = propertyValue as List<int>;
                            for (int j = 0; j < Elements.Count(); j++)
                            {
                                int entry = Elements[j];

                                Flush(ref worktable, path);

                                DataRow Row = worktable.NewRow();
                                Row["Key"] = ownerKey;
                                Row["ElementKey"] = entry;
                                worktable.Rows.Add(Row);
                            }
                        }
                        else if (propertyValue is List<float>)
                        {
                            List<float> Elements = propertyValue as List<float>;
                            for (int j = 0; j < Elements.Count(); j++)
                            {
                                var entry = Elements[j];

                                Flush(ref worktable, path);

                                DataRow Row = worktable.NewRow();
                                // Float and double list entries go into ElementKey. On reload they
                                // are read back from that same column.
                                Row["Key"] = ownerKey;
                                Row["ElementKey"] = entry;
                                worktable.Rows.Add(Row);
                            }
                        }
                        else if (propertyValue is List<double>)
                        {
                            List<double> Elements = propertyValue as List<double>;
                            for (int j = 0; j < Elements.Count(); j++)
                            {
                                var entry = Elements[j];

                                Flush(ref worktable, path);

                                DataRow Row = worktable.NewRow();
                                Row["Key"] = ownerKey;
                                Row["ElementKey"] = entry;
                                worktable.Rows.Add(Row);
                            }
                        }
                        else if (propertyValue is List<KeyElementTypePair>)
                        {
                            List<KeyElementTypePair> Elements = propertyValue as List<KeyElementTypePair>;

                            var q = Elements.Count();
                            for (int j = 0; j < q; j++)
                            {
                                Flush(ref worktable, path);

                                DataRow Row = worktable.NewRow();
                                Row["Key"] = ownerKey;
                                Row["ElementKey"] = Elements[j].Key;
                                // ElementType is written as the enum's integer value.
                                Row["ElementType"] = (int)Elements[j].Value;
                                worktable.Rows.Add(Row);
                            }
                        }
                        else if (propertyValue is SortedList<int, bool>)
                        {
                            SortedList<int, bool> Elements = propertyValue as SortedList<int, bool>;

                            foreach (KeyValuePair<int, bool> entry in Elements)
                            {
                                Flush(ref worktable, path);

                                DataRow Row = worktable.NewRow();
                                Row["Key"] = ownerKey;
                                Row["ElementKey"] = entry.Key;
                                Row["ElementVal"] = entry.Value;
                                worktable.Rows.Add(Row);
                            }
                        }
                        else if (propertyValue is SortedList<int, double>)
                        {
                            SortedList<int, double> Elements = propertyValue as SortedList<int, double>;

                            foreach (KeyValuePair<int, double> entry in Elements)
                            {
                                Flush(ref worktable, path);

                                DataRow Row = worktable.NewRow();
                                Row["Key"] = ownerKey;
                                Row["ElementKey"] = entry.Key;
                                Row["ElementVal"] = entry.Value;
                                worktable.Rows.Add(Row);
                            }
                        }
                        else if (propertyValue is SortedList<int, int>)
                        {
                            SortedList<int, int> Elements = propertyValue as SortedList<int, int>;

                            foreach (KeyValuePair<int, int> entry in Elements)
                            {
                                Flush(ref worktable, path);

                                DataRow Row = worktable.NewRow();
                                Row["Key"] = ownerKey;
                                Row["ElementKey"] = entry.Key;
                                Row["ElementVal"] = entry.Value;
                                worktable.Rows.Add(Row);
                            }
                        }
                        else
                        {
                            colonnaAttuale = pdcAll[i].Name;
                            Logger.Log("Warn 100 in dbSQLserverManager>PopolaRigheDTfromConcurrentDictionaryKeys: " +
                                "caso non previsto. Check DB sqlserver, Table = " + worktable.TableName + ", ColumnName = " + colonnaAttuale, DebugLevel.Warn);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Writes array- and list-valued properties as one row per element. Each row is built from
        /// a small DB class carrying ParentKey (the owner's Key), Key (the index, 0-based) and
        /// Value. Example: a List&lt;float&gt; of 3 angles on object 12 gives rows (12,0,a0),
        /// (12,1,a1), (12,2,a2).
        /// </summary>
        private void PopolaRigheDTfromDynamicArray<tipo>(tipo obj, string TableName, ref DataTable worktable, string path)
        {
            var dt = obj.GetType();

            PropertyDescriptorCollection pdcAll = TypeDescriptor.GetProperties(dt, new Attribute[] { new SavedToDbAttribute(TableName) });

            string colonnaAttuale;
            // tryAgain is reset for each property. A property is retried only after an
            // out-of-memory exception; any other exception moves on to the next property.
            var tryAgain = true;
            for (int j = 0; j < pdcAll.Count; j++)
            {
                tryAgain = true;
                while (tryAgain)
                {
                    try
                    {
                        object propertyValue = pdcAll[j].GetValue(obj);
                        if (propertyValue != null)
                        {
                            if (propertyValue is List<float>)
                            {
                                var BaseObj = obj as BaseObject;

                                if (BaseObj == null)
                                {
                                    Logger.Log("Warn10 in dbSQLserverManager>PopolaRigheDTfromDinamicArray: BaseObject is null", DebugLevel.Error);
                                    break;
                                }

                                var Elements = propertyValue as List<float>;

                                for (int i = 0; i < Elements.Count(); i++)
                                {
                                    Flush(ref worktable, path);

                                    DataRow Row = worktable.NewRow();
                                    // The row type is chosen by table name. For a table name not
                                    // listed, the row is still added, but with every column empty.
                                    if (TableName.Equals("dbo.DrumAngles"))
                                    {
                                        var item = new Objects.GeometryElements.DrumAnglesDBclass();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.DomeAngles"))
                                    {
                                        var item = new Objects.GeometryElements.DomeAnglesDBclass();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.GeometrySlabAlfa"))
                                    {
                                        var item = new Objects.GeometrySlabAlfa();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    worktable.Rows.Add(Row);
                                }
                            }
                            else if (propertyValue is float[])
                            {
                                var BaseObj = obj as BaseObject;

                                if (BaseObj == null)
                                {
                                    Logger.Log("Warn10 in dbSQLserverManager>PopolaRigheDTfromDinamicArray: BaseObject is null", DebugLevel.Error);
                                    break;
                                }

                                var Elements = propertyValue as float[];

                                for (int i = 0; i < Elements.Count(); i++)
                                {
                                    Flush(ref worktable, path);

                                    DataRow Row = worktable.NewRow();
                                    if (TableName.Equals("dbo.DrumAngles"))
                                    {
                                        var item = new Objects.GeometryElements.DrumAnglesDBclass();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.DomeAngles"))
                                    {
                                        var item = new Objects.GeometryElements.DomeAnglesDBclass();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.GeometrySlabAlfa"))
                                    {
                                        var item = new Objects.GeometrySlabAlfa();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    worktable.Rows.Add(Row);
                                }
                            }
                            else if (propertyValue is double[] || propertyValue is List<double>)
                            {
                                var Elements = propertyValue as double[] ?? (propertyValue as List<double>).ToArray();

                                for (int i = 0; i < Elements.Length; i++)
                                {
                                    Flush(ref worktable, path);

                                    DataRow Row = worktable.NewRow();
                                    if (TableName.Equals("dbo.SpectralResponseCustomT"))
                                    {
                                        // Spectral tables use Key = owner key and ElementKey =
                                        // array index. The owner must be a SpectralResponseCustom
                                        // for these names.
                                        var item = obj as Objects.ModelProperty.SpectralResponseCustom;
                                        var item2 = new Objects.ModelProperty.SpectralResponseCustomT();
                                        item2.Key = item.Key;
                                        item2.ElementKey = i;
                                        item2.ElementVal = Elements[i];
                                        this.PopolaRigaDT(item2, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.SpectralResponseCustomA"))
                                    {
                                        var item = obj as Objects.ModelProperty.SpectralResponseCustom;
                                        var item2 = new Objects.ModelProperty.SpectralResponseCustomA();
                                        item2.Key = item.Key;
                                        item2.ElementKey = i;
                                        item2.ElementVal = Elements[i];
                                        this.PopolaRigaDT(item2, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    worktable.Rows.Add(Row);
                                }
                            }
                            else if (propertyValue is List<int>)
                            {
                                var BaseObj = obj as BaseObject;

                                if (BaseObj == null)
                                {
                                    Logger.Log("Warn20 in dbSQLserverManager>PopolaRigheDTfromDinamicArray: BaseObject is null", DebugLevel.Error);
                                    break;
                                }

                                var Elements = propertyValue as List<int>;

                                for (int i = 0; i < Elements.Count; i++)
                                {
                                    Flush(ref worktable, path);

                                    DataRow Row = worktable.NewRow();

                                    if (TableName.Equals("dbo.SolidNodeKeysInf"))
                                    {
                                        var item = new SolidNodeKeysInfDBclass();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.SolidNodeKeysSup"))
                                    {
                                        var item = new SolidNodeKeysSupDBclass();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.SlabNodeKeys"))
                                    {
                                        var item = new SlabNodeKeys();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.SlabNodeCKeys"))
                                    {
                                        var item = new SlabNodeCKeys();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.GeometrySlabNodeKeys"))
                                    {
                                        var item = new GeometrySlabNodeKeys();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.PConstraintNodeKeys"))
                                    {
                                        var item = new Objects.ComputationalElements.PConstraintDBclass();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    worktable.Rows.Add(Row);
                                }
                            }
                            else if (propertyValue is int[])
                            {
                                var BaseObj = obj as BaseObject;

                                if (BaseObj == null)
                                {
                                    Logger.Log("Warn20 in dbSQLserverManager>PopolaRigheDTfromDinamicArray: BaseObject is null", DebugLevel.Error);
                                    break;
                                }

                                var Elements = propertyValue as int[];

                                for (int i = 0; i < Elements.Length; i++)
                                {
                                    Flush(ref worktable, path);

                                    DataRow Row = worktable.NewRow();

                                    if (TableName.Equals("dbo.SolidNodeKeysInf"))
                                    {
                                        var item = new SolidNodeKeysInfDBclass();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.SolidNodeKeysSup"))
                                    {
                                        var item = new SolidNodeKeysSupDBclass();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.SlabNodeKeys"))
                                    {
                                        var item = new SlabNodeKeys();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.SlabNodeCKeys"))
                                    {
                                        var item = new SlabNodeCKeys();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.GeometrySlabNodeKeys"))
                                    {
                                        var item = new GeometrySlabNodeKeys();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    else if (TableName.Equals("dbo.PConstraintNodeKeys"))
                                    {
                                        var item = new Objects.ComputationalElements.PConstraintDBclass();
                                        item.ParentKey = BaseObj.Key;
                                        item.Key = i;
                                        item.Value = Elements[i];
                                        this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    }
                                    worktable.Rows.Add(Row);
                                }
                            }
                            else if (propertyValue is Objects.Spring[])
                            {
                                var Elements = propertyValue as Objects.Spring[];

                                if (Elements == null)
                                {
                                    Logger.Log("Warn100 in dbSQLserverManager>PopolaRigheDTfromDinamicArray: array is null", DebugLevel.Error);
                                    break;
                                }

                                // When the first spring is marked DoNotSave, the whole array is
                                // skipped. Only the first element is checked.
                                if (Elements != null && Elements.Count() > 0 && Elements[0] != null && Elements[0].SpringPurpose == SpringPurposeEnum.DoNotSave)
                                {
                                    Logger.Log("Warn200 in dbSQLserverManager>PopolaRigheDTfromDinamicArray: SpringPurpose is Nothing", DebugLevel.Error);
                                    break;
                                }

                                for (int i = 0; i < Elements.Length; i++)
                                {
                                    var item = Objects.GeneratedObjects.Springs.SpringDBclass.GetSpringDBclassFromSpring(Elements[i]);
                                    Flush(ref worktable, path);

                                    DataRow Row = worktable.NewRow();

                                    this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    worktable.Rows.Add(Row);
                                }
                            }
                            else if (propertyValue is Objects.Spring)
                            {
                                var Elements = propertyValue as Objects.Spring;

                                // A single spring marked DoNotSave stops processing of every
                                // remaining property of this object. The array case above only
                                // leaves the current property.
                                if (Elements != null && Elements.SpringPurpose == SpringPurposeEnum.DoNotSave)
                                {
                                    Logger.Log("Warn300 in dbSQLserverManager>PopolaRigheDTfromDinamicArray: SpringPurpose is Nothing", DebugLevel.Error);
                                    return;
                                }

                                var item = Objects.GeneratedObjects.Springs.SpringDBclass.GetSpringDBclassFromSpring(Elements);
                                Flush(ref worktable, path);
                                DataRow Row = worktable.NewRow();

                                this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                worktable.Rows.Add(Row);
                            }
                            else if (propertyValue is List<MomentCurvatureValue>)
                            {
                                // not save into database
                            }
                            else
                            {
                                colonnaAttuale = pdcAll[j].Name;
                                Logger.Log("Warn 400 in dbSQLserverManager>PopolaRigheDTfromDinamicArray: " +
                                    "caso non previsto. Check DB sqlserver, Table = " + worktable.TableName + ", ColumnName = " + colonnaAttuale, DebugLevel.Warn);
                            }
                        }
                        else
                        {
                            // Diag and Trasv_2 may be null without a warning. Every other null
                            // property is logged.
                            if (pdcAll[j].Name != "Diag" && pdcAll[j].Name != "Trasv_2")
                            {
                                Logger.Log("Warn 500 in dbSQLserverManager>PopolaRigheDTfromDinamicArray: " +
                                    "property (" + pdcAll[j].Name + ") is null. Check DB sqlserver, Table = " + worktable.TableName, DebugLevel.Warn);
                            }
                        }
                        tryAgain = false;
                    }
                    catch (Exception e)
                    {
                        Logger.Log(e, "Warning100 in PopolaRigheDTfromDynamicArray<tipo>(...): Start FixOutOfMemoryException()", DebugLevel.Warn);
                        tryAgain = e is OutOfMemoryException;
                        this.FixOutOfMemoryException(ref worktable, path);
                        Logger.Log(e, "Warning200 in PopolaRigheDTfromDynamicArray<tipo>(...): End FixOutOfMemoryException()", DebugLevel.Warn);
                    }
                }
            }
        }

        /// <summary>
        /// Streaming write: once the table holds more than 30000 rows, it is queued to the writer
        /// for the same file and replaced with an empty copy. This keeps memory bounded. Every
        /// row-producing loop calls this before NewRow, so the row being built always belongs to
        /// the current table.
        /// </summary>
        private void Flush(ref DataTable worktable, string path)
        {
            if (worktable.Rows.Count > 30000)
            {
                TextWriterManager.Add(worktable, GetFileNameCsv(worktable.TableName), path);
                // worktable is passed by ref. Callers that cache the table must go on using the
                // reassigned reference after this call.
                worktable = GetDataTableEmpty(worktable.TableName);
            }
        }

        /// <summary>
        /// Recovery path: the partly filled table is queued, the writer thread is stopped, and the
        /// table is replaced with an empty one. Rows already queued are kept. A failure is logged
        /// together with the phase reached, 1 to 4, and the method returns without throwing.
        /// </summary>
        private void FixOutOfMemoryException(ref DataTable worktable, string path)
        {
            var step = 1;
            try
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                step = 2;
                TextWriterManager.Add(worktable, GetFileNameCsv(worktable.TableName), path);
                TextWriterManager.StopThreadWriter();
                step = 3;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                step = 4;
                worktable = GetDataTableEmpty(worktable.TableName);
            }
            catch (Exception e)
            {
                Logger.Log(e, "Warning in FixOutOfMemoryException(): fase = " + step, DebugLevel.Warn);
                return;
            }
        }

        /// <summary>
        /// Writes every LoadTemplateItem of each SortedList&lt;int, LoadTemplateItem&gt; property
        /// as one row, in key order. The items' own Key values are written as they are.
        /// </summary>
        private void PopolaRigheDTfromSortedListOfLoadTemplateItems<tipo>(tipo obj, string TableName, ref DataTable worktable, string path)
        {
            Type type = obj.GetType();
            string colonnaAttuale;
            try
            {
                PropertyDescriptorCollection pdcAll = TypeDescriptor.GetProperties(type, new Attribute[] { new SavedToDbAttribute(TableName) });

                for (int i = 0; i < pdcAll.Count; i++)
                {
                    object propertyValue = pdcAll[i].GetValue(obj);
                    if (propertyValue != null)
                    {
                        if (propertyValue is SortedList<int, LoadTemplateItem>)
                        {
                            SortedList<int, LoadTemplateItem> Elements = propertyValue as SortedList<int, LoadTemplateItem>;
                            if (Elements == null)
                            {
                                Logger.Log("Warn100 in dbSQLserverManager>PopolaRigheDTfromSortedListOfLoadTemplateItems: SortedList is null", DebugLevel.Error);
                            }
                            else
                            {
                                foreach (LoadTemplateItem item in Elements.Values)
                                {
                                    Flush(ref worktable, path);

                                    DataRow Row = worktable.NewRow();
                                    this.PopolaRigaDT(item, TableName, ref Row, false, false, false, false, false, false, false);
                                    worktable.Rows.Add(Row);
                                }
                            }
                        }
                        else
                        {
                            colonnaAttuale = pdcAll[i].Name;
                            Logger.Log("Warn 200 in dbSQLserverManager>PopolaRigheDTfromSortedListOfLoadTemplateItems: " +
                                "caso non previsto. Check DB sqlserver, Table = " + worktable.TableName + ", ColumnName = " + colonnaAttuale, DebugLevel.Warn);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Invokes PopolaRigaDT&lt;typeArg&gt; through reflection, so the generic argument matches
        /// the runtime type rather than the declared one. A null object leaves the row untouched.
        /// </summary>
        private void MethodCallerPopolaRigaDT(System.Type typeArg, object obj, string TableName, ref DataRow row,
                    bool AddKeyProperty,
            bool AddNameProperty,
            bool AddElementProperty,
            bool AddGeometryRestraintProperty,
            bool AddObjectStateProperty,
            bool AddTemplateProperty, bool AddSpringProperty)
        {
            if (obj == null) return;
            try
            {
                var miRef =
                    typeof(dbSQLserverManager).GetMethod("PopolaRigaDT")
                    .MakeGenericMethod(new System.Type[] { typeArg });
                // Boxing copies row into args. PopolaRigaDT writes into the same DataRow object,
                // so the cell values still land in the caller's row.
                object[] args = { obj, TableName, row, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty,
                    AddObjectStateProperty, AddTemplateProperty, AddSpringProperty };
                miRef.Invoke(this, args);
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Fills one row from every property tagged for TableName, then from each shared property
        /// group enabled by the flags. Groups are written in a fixed order: Element,
        /// GeometryRestraint, BaseObjectKey, BaseObjectName, object state, template, spring. A
        /// property tagged for more than one group is written more than once; the last write wins.
        /// </summary>
        public void PopolaRigaDT<tipo>(tipo obj, string TableName, ref DataRow row,
            bool AddKeyProperty,
            bool AddNameProperty,
            bool AddElementProperty,
            bool AddGeometryRestraintProperty,
            bool AddObjectStateProperty,
            bool AddTemplateProperty, bool AddSpringProperty)
        {
            try
            {
                var objType = obj.GetType();

                PropertyDescriptorCollection pdcAll = TypeDescriptor.GetProperties(objType, new Attribute[] { new SavedToDbAttribute(TableName) });

                this.PopolaRigaDTbyPropDescrColl(obj, ref row, TableName, pdcAll, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty, AddObjectStateProperty,
                    AddTemplateProperty, AddSpringProperty);

                if (AddElementProperty)
                {
                    pdcAll = TypeDescriptor.GetProperties(objType, new Attribute[] { new SavedToDbAttribute("Element") });
                    this.PopolaRigaDTbyPropDescrColl(obj, ref row, TableName, pdcAll, AddKeyProperty, AddNameProperty, AddElementProperty,
                        AddGeometryRestraintProperty, AddObjectStateProperty, AddTemplateProperty, AddSpringProperty);
                }
                if (AddGeometryRestraintProperty)
                {
                    pdcAll = TypeDescriptor.GetProperties(objType, new Attribute[] { new SavedToDbAttribute("GeometryRestraint") });
                    this.PopolaRigaDTbyPropDescrColl(obj, ref row, TableName, pdcAll, AddKeyProperty, AddNameProperty, AddElementProperty,
                        AddGeometryRestraintProperty, AddObjectStateProperty, AddTemplateProperty, AddSpringProperty);
                }

                if (AddKeyProperty)
                {
                    pdcAll = TypeDescriptor.GetProperties(objType, new Attribute[] { new SavedToDbAttribute("BaseObjectKey") });
                    this.PopolaRigaDTbyPropDescrColl(obj, ref row, TableName, pdcAll, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty, AddObjectStateProperty,
                        AddTemplateProperty, AddSpringProperty);
                }

                if (AddNameProperty)
                {
                    pdcAll = TypeDescriptor.GetProperties(objType, new Attribute[] { new SavedToDbAttribute("BaseObjectName") });
                    this.PopolaRigaDTbyPropDescrColl(obj, ref row, TableName, pdcAll, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty, AddObjectStateProperty, AddTemplateProperty, AddSpringProperty);
                }

                if (AddObjectStateProperty)
                {
                    pdcAll = TypeDescriptor.GetProperties(objType, new Attribute[] { new SavedToDbAttribute("BaseObjectStateDBclass") });
                    this.PopolaRigaDTbyPropDescrColl(obj, ref row, TableName, pdcAll, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty, AddObjectStateProperty, AddTemplateProperty, AddSpringProperty);
                }

                if (AddTemplateProperty)
                {
                    pdcAll = TypeDescriptor.GetProperties(objType, new Attribute[] { new SavedToDbAttribute("dbo.TemplateBase") });
                    this.PopolaRigaDTbyPropDescrColl(obj, ref row, TableName, pdcAll, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty, AddObjectStateProperty, AddTemplateProperty, AddSpringProperty);
                }

                if (AddSpringProperty)
                {
                    pdcAll = TypeDescriptor.GetProperties(objType, new Attribute[] { new SavedToDbAttribute("dbo.Spring") });
                    this.PopolaRigaDTbyPropDescrColl(obj, ref row, TableName, pdcAll, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty, AddObjectStateProperty, AddTemplateProperty, AddSpringProperty);
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, "Check DB sqlserver, Table = " + row.Table.TableName + ", Number Of Rows = "
                    + row.Table.Rows.Count + ", FullName = " + obj.GetType().FullName, DebugLevel.Error);
            }
        }

        private void MethodCallerPopolaRigaDTbyPropDescrColl(System.Type typeArg, object obj, ref DataRow row, string TableName, PropertyDescriptorCollection pdc,
                    bool AddKeyProperty,
            bool AddNameProperty,
            bool AddElementProperty,
            bool AddObjectStateProperty,
            bool AddTemplateProperty
            )
        {
            try
            {
                var miRef = typeof(dbSQLserverManager).GetMethod("PopolaRigaDTbyPropDescrColl")
                    .MakeGenericMethod(new System.Type[] { typeArg });
                object[] args = { obj, row, TableName, pdc, AddKeyProperty, AddNameProperty, AddElementProperty,
                    AddObjectStateProperty, AddTemplateProperty };
                miRef.Invoke(this, args);
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Writes each property into the row using the same column names that
        /// AddThisColumnInDataTable created. An arrays' elements get 1-based suffixes, vectors
        /// X/Y/Z/W, and colours R/G/B. A Serialize attribute name overrides the property name. Null
        /// values leave the cell DBNull. The first failing column stops the remaining ones and is
        /// logged.
        /// </summary>
        public void PopolaRigaDTbyPropDescrColl<tipo>(tipo obj, ref DataRow row, string TableName, PropertyDescriptorCollection pdc,
            bool AddKeyProperty,
            bool AddNameProperty,
            bool AddElementProperty,
            bool AddGeometryRestraintProperty,
            bool AddObjectStateProperty,
            bool AddTemplateProperty,
            bool AddSpringProperty
            )
        {
            string colName = "";
            string colonnaAttuale = "";

            try
            {
                for (int i = 0; i < pdc.Count; i++)
                {
                    SerializeAttribute attr = (SerializeAttribute)pdc[i].Attributes[typeof(SerializeAttribute)];
                    if (attr != null && attr.name != null)
                    {
                        colName = attr.name;
                    }
                    else
                    {
                        colName = pdc[i].Name;
                    }

                    object propertyValue = pdc[i].GetValue(obj);

                    if (propertyValue != null)
                    {
                        if (propertyValue is byte)
                        {
                            colonnaAttuale = colName;
                            row[colonnaAttuale] = (byte)propertyValue;
                        }
                        else if (propertyValue is byte[])
                        {
                            byte[] colonne = propertyValue as byte[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1);
                                // Array elements map to columns Name1, Name2, ... So a 3-element
                                // int[] named K fills K1, K2 and K3.
                                row[colonnaAttuale] = colonne[c];

                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale] = colonne[c];
                            }
                        }
                        else if (pdc[i].PropertyType.IsEnum)
                        {
                            colonnaAttuale = colName;
                            row[colonnaAttuale] = (int)propertyValue;
                        }
                        else if (propertyValue is MechanicalBehaviourTypeEnum[])
                        {
                            MechanicalBehaviourTypeEnum[] colonne = propertyValue as MechanicalBehaviourTypeEnum[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale] = (int)colonne[c];

                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale] = (int)colonne[c];
                            }
                        }
                        else if (propertyValue is short[])
                        {
                            short[] colonne = propertyValue as short[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale] = colonne[c];
                            }
                        }
                        else if (propertyValue is int[])
                        {
                            int[] colonne = propertyValue as int[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale] = colonne[c];
                            }
                        }
                        else if (propertyValue is long[])
                        {
                            long[] colonne = propertyValue as long[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale] = colonne[c];
                            }
                        }
                        else if (propertyValue is float[])
                        {
                            float[] colonne = propertyValue as float[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale] = colonne[c];
                            }
                        }
                        else if (propertyValue is double[])
                        {
                            double[] colonne = propertyValue as double[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale] = colonne[c];
                            }
                        }
                        else if (propertyValue is string[])
                        {
                            string[] colonne = propertyValue as string[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale] = colonne[c];
                            }
                        }
                        else if (propertyValue is bool[])
                        {
                            bool[] colonne = propertyValue as bool[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale] = colonne[c];
                            }
                        }
                        else if (propertyValue is Vector2)
                        {
                            var colonne = (Vector2)propertyValue;
                            colonnaAttuale = colName + "X";
                            row[colonnaAttuale] = colonne.X;
                            colonnaAttuale = colName + "Y";
                            row[colonnaAttuale] = colonne.Y;
                        }

                        else if (propertyValue is Vector2[])
                        {
                            Vector2[] colonne = propertyValue as Vector2[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1) + "X";
                                row[colonnaAttuale] = colonne[c].X;
                                colonnaAttuale = colName + (c + 1) + "Y";
                                row[colonnaAttuale] = colonne[c].Y;
                            }
                        }
                        else if (propertyValue is Vector2[,])
                        {
                            Vector2[,] colonne = propertyValue as Vector2[,];
                            for (int r = 0; r < colonne.GetLength(0); r++)
                            {
                                for (int c = 0; c < colonne.GetLength(1); c++)
                                {
                                    // Two-dimensional indices are plain concatenation with no
                                    // separator. Example: element [0,11] gives "P112X", and so
                                    // does element [10,1]; names are unambiguous only while each
                                    // dimension stays below 10.
                                    colonnaAttuale = colName + (r + 1) + (c + 1) + "X";
                                    row[colonnaAttuale] = colonne[r, c].X;
                                    colonnaAttuale = colName + (r + 1) + (c + 1) + "Y";
                                    row[colonnaAttuale] = colonne[r, c].Y;
                                }
                            }
                        }

                        else if (propertyValue is Vector3)
                        {
                            var colonne = (Vector3)propertyValue;
                            colonnaAttuale = colName + "X";
                            row[colonnaAttuale] = colonne.X;
                            colonnaAttuale = colName + "Y";
                            row[colonnaAttuale] = colonne.Y;
                            colonnaAttuale = colName + "Z";
                            row[colonnaAttuale] = colonne.Z;
                        }

                        else if (propertyValue is Vector3[])
                        {
                            Vector3[] colonne = propertyValue as Vector3[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale + "X"] = colonne[c].X;
                                row[colonnaAttuale + "Y"] = colonne[c].Y;
                                row[colonnaAttuale + "Z"] = colonne[c].Z;
                            }
                        }
                        else if (propertyValue is Vector3[,])
                        {
                            Vector3[,] colonne = propertyValue as Vector3[,];
                            for (int r = 0; r < colonne.GetLength(0); r++)
                            {
                                for (int c = 0; c < colonne.GetLength(1); c++)
                                {
                                    colonnaAttuale = colName + (r + 1) + (c + 1);
                                    row[colonnaAttuale + "X"] = colonne[r, c].X;
                                    row[colonnaAttuale + "Y"] = colonne[r, c].Y;
                                    row[colonnaAttuale + "Z"] = colonne[r, c].Z;
                                }
                            }
                        }

                        else if (propertyValue is Vector4)
                        {
                            var colonna = (Vector4)propertyValue;
                            colonnaAttuale = colName + "X";
                            row[colonnaAttuale] = colonna.X;
                            colonnaAttuale = colName + "Y";
                            row[colonnaAttuale] = colonna.Y;
                            colonnaAttuale = colName + "Z";
                            row[colonnaAttuale] = colonna.Z;
                            colonnaAttuale = colName + "W";
                            row[colonnaAttuale] = colonna.W;
                        }

                        else if (propertyValue is Vector4[])
                        {
                            Vector4[] colonne = propertyValue as Vector4[];
                            for (int c = 0; c < colonne.Count(); c++)
                            {
                                colonnaAttuale = colName + (c + 1);
                                row[colonnaAttuale + "X"] = colonne[c].X;
                                row[colonnaAttuale + "Y"] = colonne[c].Y;
                                row[colonnaAttuale + "Z"] = colonne[c].Z;
                                row[colonnaAttuale + "W"] = colonne[c].W;
                            }
                        }
                        else if (propertyValue is Vector4[,])
                        {
                            Vector4[,] colonne = propertyValue as Vector4[,];
                            for (int r = 0; r < colonne.GetLength(0); r++)
                            {
                                for (int c = 0; c < colonne.GetLength(1); c++)
                                {
                                    colonnaAttuale = colName + (r + 1) + (c + 1);
                                    row[colonnaAttuale + "X"] = colonne[r, c].X;
                                    row[colonnaAttuale + "Y"] = colonne[r, c].Y;
                                    row[colonnaAttuale + "Z"] = colonne[r, c].Z;
                                    row[colonnaAttuale + "W"] = colonne[r, c].W;
                                }
                            }
                        }
                        else if (propertyValue is Color)
                        {
                            var colonne = (Color)propertyValue;
                            colonnaAttuale = colName + "R";
                            row[colonnaAttuale] = colonne.R;
                            colonnaAttuale = colName + "G";
                            row[colonnaAttuale] = colonne.G;
                            colonnaAttuale = colName + "B";
                            row[colonnaAttuale] = colonne.B;
                        }
                        else if (propertyValue is float)
                        {
                            var float_value = (float)propertyValue;
                            // Infinite floats are stored as ±1e30 so they survive the text round
                            // trip. SetThisElement turns exactly ±1e30 back into infinity, which
                            // means a real value of 1e30 also comes back as infinity.
                            if (float_value == float.PositiveInfinity)
                            {
                                float_value = 1.0e+30f;
                            }
                            else if (float_value == float.NegativeInfinity)
                            {
                                float_value = -1.0e+30f;
                            }
                            colonnaAttuale = colName;
                            row[colonnaAttuale] = float_value;
                        }

                        else if (pdc[i].PropertyType == typeof(string))
                        {
                            colonnaAttuale = colName;
                            row[colonnaAttuale] = propertyValue;
                        }

                        else if (pdc[i].PropertyType.IsValueType)
                        {
                            colonnaAttuale = colName;
                            row[colonnaAttuale] = propertyValue;
                        }

                        else if (pdc[i].PropertyType.IsPrimitive)
                        {
                            colonnaAttuale = colName;
                            row[colonnaAttuale] = propertyValue;
                        }

                        else if (pdc[i].PropertyType.IsClass)
                        {
                            // A nested class is flattened into this same row, using the columns
                            // that AddColumnsInDataTable added by recursion.
                            colonnaAttuale = colName;
                            this.MethodCallerPopolaRigaDT(pdc[i].PropertyType, propertyValue, TableName, ref row, AddKeyProperty, AddNameProperty, AddElementProperty, AddGeometryRestraintProperty, AddObjectStateProperty, AddTemplateProperty, AddSpringProperty);
                        }
                        else
                        {
                            colonnaAttuale = colName;
                            Logger.Log("Error 200 cast non valido: Check DB sqlserver, Table = " + row.Table.TableName + ", ColumnName = " + colonnaAttuale, DebugLevel.Error);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, "Check DB sqlserver, Table = " + row.Table.TableName + ", ColumnName = " + colonnaAttuale, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Adds columns for the properties of tipo tagged with the table's name. Properties that
        /// are null in obj are skipped, and nested classes are handled through
        /// MethodCallerCreaColonne.
        /// </summary>
        private DataTable CreaColonne<tipo>(tipo obj, DataTable worktable)
        {
            Type type = typeof(tipo);

            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(type, new Attribute[] { new SavedToDbAttribute(worktable.TableName) });

            for (int i = 0; i < pdc.Count; i++)
            {
                object propertyValue = pdc[i].GetValue(obj);
                if (propertyValue != null)
                {
                    if (pdc[i].PropertyType.IsClass)
                    {
                        worktable = this.MethodCallerCreaColonne(pdc[i].PropertyType, worktable);
                    }
                    else if (pdc[i].PropertyType.IsEnum)
                    {
                        worktable.Columns.Add(CreaDataColumn(pdc[i].Name, typeof(int)));
                    }
                    else if (propertyValue is Vector3)
                    {
                        worktable.Columns.Add(CreaDataColumn(pdc[i].Name + "X", typeof(float)));
                        worktable.Columns.Add(CreaDataColumn(pdc[i].Name + "Y", typeof(float)));
                        worktable.Columns.Add(CreaDataColumn(pdc[i].Name + "Z", typeof(float)));
                    }
                    else if (pdc[i].PropertyType.IsValueType)
                    {
                        worktable.Columns.Add(CreaDataColumn(pdc[i].Name, pdc[i].PropertyType));
                    }
                    else if (pdc[i].PropertyType.IsPrimitive)
                    {
                        worktable.Columns.Add(CreaDataColumn(pdc[i].Name, pdc[i].PropertyType));
                    }
                }
            }

            return worktable;
        }

        private DataTable MethodCallerCreaColonne(System.Type theType, DataTable worktable)
        {
            var miRef = typeof(dbSQLserverManager).GetMethod("CreaColonne")
                .MakeGenericMethod(new System.Type[] { theType });
            object[] args = { theType, worktable };
            worktable = (DataTable)miRef.Invoke(this, args);
            return worktable;
        }

        #endregion LoadFile

        #region LoadDB

        // FUNZIONE DI USO MOLTO GENERALE
        internal List<tipo> GetList<tipo>(string SessionDirPathAbsolute, string TableName, string PropertyKey, object ValueKey)
        {
            var ListaDT = ReadListOfDataTable(SessionDirPathAbsolute, TableName);

            return this.GetList<tipo>(ListaDT, TableName, new string[] { PropertyKey }, new string[] { ValueKey.ToString() });
        }

        #region dbo.Springs

        /// <summary>
        /// Rebuilds springs from dbo.Springs and attaches those whose ParentType equals ElementType
        /// to the matching owner in coll. Rows of other parent types are skipped, so the same
        /// tables can be scanned once per element type.
        /// </summary>
        internal void SetSprings<tipo>(
            Dictionary<int, tipo> coll,
            List<DataTable> ListaDT,
            ElementTypeEnum ElementType,
            string SessionDirPathAbsolute
            )
        {
            string TableName = "dbo.Springs";
            var springType = typeof(SpringDBclass);
            Attribute[] attributes = new Attribute[1] { new SavedToDbAttribute(TableName) };
            var listaPD = new List<PropertyDescriptor>();
            PropertyDescriptorCollection pdcAll = TypeDescriptor.GetProperties(springType, attributes);
            for (int i = 0; i < pdcAll.Count; i++)
            {
                listaPD.Add(pdcAll[i]);
            }
            var attr = Objects.DbTable.GetTableDbAttribute(TableName);
            if (attr.AddElementProperty)
            {
                attributes[0] = new SavedToDbAttribute("Element");
                PropertyDescriptorCollection euve = TypeDescriptor.GetProperties(springType, attributes);
                for (int i = 0; i < euve.Count; i++)
                {
                    listaPD.Add(euve[i]);
                }
            }
            if (attr.AddObjectStateProperty)
            {
                attributes[0] = new SavedToDbAttribute("BaseObjectStateDBclass");
                PropertyDescriptorCollection hs = TypeDescriptor.GetProperties(springType, attributes);
                for (int i = 0; i < hs.Count; i++)
                {
                    listaPD.Add(hs[i]);
                }
            }

            if (attr.AddKeyProperty)
            {
                attributes[0] = new SavedToDbAttribute("BaseObjectKey");
                PropertyDescriptorCollection key = TypeDescriptor.GetProperties(springType, attributes);
                for (int i = 0; i < key.Count; i++)
                {
                    listaPD.Add(key[i]);
                }
            }
            if (attr.AddNameProperty)
            {
                attributes[0] = new SavedToDbAttribute("BaseObjectName");
                PropertyDescriptorCollection name = TypeDescriptor.GetProperties(springType, attributes);
                for (int i = 0; i < name.Count; i++)
                {
                    listaPD.Add(name[i]);
                }
            }

            if (attr.AddTemplateProperty)
            {
                attributes[0] = new SavedToDbAttribute("dbo.TemplateBase");
                PropertyDescriptorCollection tem = TypeDescriptor.GetProperties(springType, attributes);
                for (int i = 0; i < tem.Count; i++)
                {
                    listaPD.Add(tem[i]);
                }
            }

            var x = listaPD.Count;
            try
            {
                var nTabelle = ListaDT.Count();
                for (int idDataTable = 0; idDataTable < nTabelle; idDataTable++)
                {
                    SendLogOnWindows("Please wait.. SetSpring [" + (idDataTable + 1) + "/" + nTabelle + "]");
                    SendProgress(idDataTable / (double)nTabelle);
                    DataTable dt = ListaDT[idDataTable];
                    int NumberOfDTRows = dt.Rows.Count;

                    if (NumberOfDTRows > 0)
                    {
                        // One SpringDBclass instance is reused for every row. Each row overwrites
                        // only the columns that have values, so a DBNull cell keeps the previous
                        // row's value. SetThisSpring converts it to a new Spring before the next
                        // row.
                        var _myObj = new SpringDBclass();

                        for (int rowIndex = 0; rowIndex < NumberOfDTRows; rowIndex++)
                        {
                            SendProgress(rowIndex / (double)NumberOfDTRows);
                            // The cast assumes ParentType came back as an integer-compatible
                            // value. A missing column or DBNull throws, and the catch ends the
                            // whole load.
                            if ((ElementTypeEnum)dt.Rows[rowIndex]["ParentType"] != ElementType)
                            {
                                continue;
                            }

                            this.SetElement(dt, rowIndex, listaPD, ref _myObj);

                            SetThisSpring(coll, ElementType, _myObj);
                        }
                    }
                    // Every sixth table from the second one on, a full collection is forced to
                    // release memory from tables already processed.
                    if (idDataTable > 0 && idDataTable % 5 == 0)
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
            }
            SendLogOnWindows("Please wait..");
        }

        /// <summary>
        /// The spring is placed by owner key and then into a slot by spring index. Owners not in
        /// coll are ignored, and so are purposes not listed for the type. The owner arrays must
        /// already be sized to hold _myObj.Key, otherwise the indexer throws.
        /// </summary>
        private void SetThisSpring<tipo>(Dictionary<int, tipo> coll, ElementTypeEnum ElementType, SpringDBclass _myObj)
        {
            if (_myObj.ParentType != ElementType)
            {
                return;
            }

            if (!coll.ContainsKey(_myObj.ParentKey))
            {
                return;
            }

            switch (ElementType)
            {
                case ElementTypeEnum.Interface:
                    {
                        switch (_myObj.SpringPurpose)
                        {
                            case SpringPurposeEnum.Transversal1:
                                (coll[_myObj.ParentKey] as Interface).Trasv_1[_myObj.Key] = SpringDBclass.GetSpringFromSpringDBclass(_myObj);
                                break;

                            case SpringPurposeEnum.Slid:
                                (coll[_myObj.ParentKey] as Interface).Slid[_myObj.Key] = SpringDBclass.GetSpringFromSpringDBclass(_myObj);
                                break;

                            case SpringPurposeEnum.SlidOutOfPlan:
                                (coll[_myObj.ParentKey] as Interface).SlidOutPlan[_myObj.Key] = SpringDBclass.GetSpringFromSpringDBclass(_myObj);
                                break;

                            default:
                                break;
                        }
                        break;
                    }
                case ElementTypeEnum.FiberFrameSection:
                    {
                        switch (_myObj.SpringPurpose)
                        {
                            case SpringPurposeEnum.MC_FF_X:
                            case SpringPurposeEnum.MC_FF_Y:
                            case SpringPurposeEnum.MC_TS_FS:
                                (coll[_myObj.ParentKey] as FiberFrameSection).FiberX[_myObj.Key] = SpringDBclass.GetSpringFromSpringDBclass(_myObj);
                                break;

                            default:
                                break;
                        }
                        break;
                    }

                case ElementTypeEnum.PlasticFrameSection:
                    {
                        switch (_myObj.SpringPurpose)
                        {
                            case SpringPurposeEnum.PlasticFrameSection:
                                (coll[_myObj.ParentKey] as PlasticFrameSection).Springs[_myObj.Key] = SpringDBclass.GetSpringFromSpringDBclass(_myObj);
                                break;

                            default:
                                break;
                        }
                        break;
                    }

                case ElementTypeEnum.Quad:
                    {
                        switch (_myObj.SpringPurpose)
                        {
                            case SpringPurposeEnum.Diagonal:
                                (coll[_myObj.ParentKey] as Quad).Spring = SpringDBclass.GetSpringFromSpringDBclass(_myObj);
                                break;

                            default:
                                break;
                        }
                        break;
                    }

                case ElementTypeEnum.Truss:
                    {
                        switch (_myObj.SpringPurpose)
                        {
                            case SpringPurposeEnum.Truss:
                                (coll[_myObj.ParentKey] as Objects.Truss).Spring = SpringDBclass.GetSpringFromSpringDBclass(_myObj);
                                break;

                            default:
                                break;
                        }
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        #endregion dbo.Springs

        internal List<tipo> GetList<tipo>(string SessionDirPathAbsolute, string TableName)
        {
            return this.GetList<tipo>(SessionDirPathAbsolute, TableName,
                AnalysisKey: -1, Combination: -1, Step: -1);
        }

        internal List<tipo> GetList<tipo>(string SessionDirPathAbsolute, string TableName, int AnalysisKey, int Combination, int Step)
        {
            List<DataTable> ListaDT = ReadListOfDataTable(SessionDirPathAbsolute, TableName, AnalysisKey, Combination, Step);

            return this.GetList<tipo>(ListaDT, TableName, null, null);
        }

        /// <summary>
        /// Rebuilds one object per row through the parameterless constructor. Optional filters
        /// compare property values as strings: property[i] must equal value[i], and all pairs must
        /// match. The caller's listaDT entries are set to null as they are consumed.
        /// </summary>
        internal List<tipo> GetList<tipo>(List<DataTable> ListaDT, string TableName, string[] property = null, string[] value = null)
        {
            var result = new List<tipo>();

            var myConstructorInfo = typeof(tipo);
            Attribute[] attributes = new Attribute[1] { new SavedToDbAttribute(TableName) };
            var listaPD = new List<PropertyDescriptor>();

            PropertyDescriptorCollection pdcAll = TypeDescriptor.GetProperties(myConstructorInfo, attributes);

            for (int i = 0; i < pdcAll.Count; i++)
            {
                listaPD.Add(pdcAll[i]);
            }

            var attr = Objects.DbTable.GetTableDbAttribute(TableName);

            if (attr.AddElementProperty)
            {
                attributes[0] = new SavedToDbAttribute("Element");
                PropertyDescriptorCollection euve = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                for (int i = 0; i < euve.Count; i++)
                {
                    listaPD.Add(euve[i]);
                }
            }

            if (attr.AddObjectStateProperty)
            {
                attributes[0] = new SavedToDbAttribute("BaseObjectStateDBclass");
                PropertyDescriptorCollection hs = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                for (int i = 0; i < hs.Count; i++)
                {
                    listaPD.Add(hs[i]);
                }
            }

            if (attr.AddKeyProperty)
            {
                attributes[0] = new SavedToDbAttribute("BaseObjectKey");
                PropertyDescriptorCollection key = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                for (int i = 0; i < key.Count; i++)
                {
                    listaPD.Add(key[i]);
                }
            }

            if (attr.AddNameProperty)
            {
                attributes[0] = new SavedToDbAttribute("BaseObjectName");
                PropertyDescriptorCollection name = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                for (int i = 0; i < name.Count; i++)
                {
                    listaPD.Add(name[i]);
                }
            }

            if (attr.AddTemplateProperty)
            {
                attributes[0] = new SavedToDbAttribute("dbo.TemplateBase");
                PropertyDescriptorCollection tem = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                for (int i = 0; i < tem.Count; i++)
                {
                    listaPD.Add(tem[i]);
                }
            }

            if (attr.AddSpringProperty)
            {
                attributes[0] = new SavedToDbAttribute("dbo.Spring");
                PropertyDescriptorCollection spr = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                for (int i = 0; i < spr.Count; i++)
                {
                    listaPD.Add(spr[i]);
                }
            }

            var numeroDataColumn = listaPD.Count;

            var propertyCount = 0;
            int[] idFilter = null;
            if (property != null)
            {
                propertyCount = property.Count();

                idFilter = new int[propertyCount];

                // idFilter maps each filter position to its descriptor index. A filter name with
                // no descriptor keeps index 0 and is compared against the first property.
                for (int i = 0; i < numeroDataColumn; i++)
                {
                    int index = Array.IndexOf(property, listaPD[i].Name);

                    if (index != -1)
                    {
                        idFilter[index] = i;
                    }
                }
            }

            try
            {
                var nTabelle = ListaDT.Count();
                for (int idDataTable = 0; idDataTable < nTabelle; idDataTable++)
                {
                    SendProgress(idDataTable / (double)nTabelle);
                    DataTable dt = ListaDT[idDataTable];
                    int NumberOfDTRows = dt.Rows.Count;
                    if (NumberOfDTRows > 0)
                    {
                        for (int rowIndex = 0; rowIndex < NumberOfDTRows; rowIndex++)
                        {
                            var obj = (tipo)Activator.CreateInstance(myConstructorInfo, false);

                            this.SetElement(dt, rowIndex, listaPD, ref obj);

                            if (property != null)
                            {
                                bool filter = true;
                                for (int i = 0; i < propertyCount; i++)
                                {
                                    // assegno id secondo l'indice della proprieta di filtro
                                    int id = idFilter[i];

                                    var valoreAtteso = listaPD[id].GetValue(obj);
                                    // Values are compared through ToString, so 1 and "1" match. A
                                    // null property value throws and ends the load.
                                    filter &= (valoreAtteso.ToString() == value[i].ToString());
                                }

                                if (!filter)
                                {
                                    continue;
                                }
                            }

                            result.Add(obj);
                        }
                    }
                    // Consumed tables are released at once, so ListaDT cannot be reused after this
                    // call.
                    ListaDT[idDataTable] = null; //pulisco i datatable gia presi

                    if (idDataTable > 0 && idDataTable % 5 == 0)
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
            }

            return result;
        }

        internal SortedList<int, tipo> GetSortedList<tipo>(string SessionDirPathAbsolute, string TableName, string KeyProperty)
        {
            var ListaDT = ReadListOfDataTable(SessionDirPathAbsolute, TableName);

            return this.GetSortedList<tipo>(ListaDT, TableName, KeyProperty);
        }

        /// <summary>
        /// Builds a sorted list keyed by the integer KeyProperty. A duplicate key throws in Add and
        /// stops the load; the entries added so far are returned. When ValueKey is given, only the
        /// row with that key is kept.
        /// </summary>
        internal SortedList<int, tipo> GetSortedList<tipo>(List<DataTable> listDT, string TableName, string KeyProperty, int? ValueKey = null)
        {
            var _collection = new SortedList<int, tipo>();
            var myConstructorInfo = typeof(tipo);
            Attribute[] attributes = new Attribute[1] { new SavedToDbAttribute(TableName) };

            var key = 0;
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
            var myInstance = (tipo)Activator.CreateInstance(myConstructorInfo, false);

            Attribute[] attributesT = null;
            PropertyDescriptorCollection pdcT = null;
            // Template types also read their shared TemplateBase columns.
            if (myInstance is Objects.Template.TemplateBase)
            {
                attributesT = new Attribute[1] { new SavedToDbAttribute("dbo.TemplateBase") };
                pdcT = TypeDescriptor.GetProperties(myConstructorInfo, attributesT);
            }

            try
            {
                var totalCount = listDT.Count();
                for (int i = 0; i < totalCount; i++)
                {
                    SendProgress(i / (double)totalCount);

                    DataTable dt = listDT[i];

                    if (dt.Rows.Count > 0)
                    {
                        for (int rowIndex = 0; rowIndex < dt.Rows.Count; rowIndex++)
                        {
                            var obj = (tipo)Activator.CreateInstance(myConstructorInfo, false);

                            this.SetElement(dt, rowIndex, pdc, ref obj);
                            if (pdcT != null)
                            {
                                this.SetElement(dt, rowIndex, pdcT, ref obj);
                            }
                            // KeyProperty is looked up on all properties, not only the saved ones.
                            // Convert.ToInt32 requires a numeric value.
                            key = Convert.ToInt32(TypeDescriptor.GetProperties(obj).Find(KeyProperty, false).GetValue(obj));

                            if (!ValueKey.HasValue || key == ValueKey.Value)
                            {
                                _collection.Add(key, obj);
                            }
                        }
                    }

                    listDT[i] = null; //pulisco i datatable gia presi

                    if (i > 0 && i % 5 == 0)
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, "TableName = " + TableName + ", Key = " + key, DebugLevel.Error);
            }
            return _collection;
        }

        internal void GetSortedList<chiave, tipoBase, tipo>(string SessionDirPathAbsolute, ref SortedList<chiave, tipoBase> sortedList, string TableName, string KeyProperty)
        {
            var ListaDT = ReadListOfDataTable(SessionDirPathAbsolute, TableName);

            this.GetSortedList<chiave, tipoBase, tipo>(ref sortedList, ListaDT, TableName, KeyProperty);
        }

        /// <summary>
        /// Inner tables are read as a single unsplit DataTable. The parents must already be in
        /// sortedList.
        /// </summary>
        internal void GetInnerSortedList<chiave, tipoBase, tipo>(string SessionDirPathAbsolute, ref SortedList<chiave, tipoBase> sortedList, string TableName)
        {
            var dt = ReadDataTable(SessionDirPathAbsolute, TableName);

            this.GetSortedList<chiave, tipoBase, tipo>(ref sortedList, dt, "", IsSortedListInnerTable: true);
        }

        /// <summary>
        /// Either rebuilds _list from dt (replacing the caller's list) or, as an inner table, adds
        /// child collection values to entries already in _list. For inner tables the list must
        /// already hold the parents. Duplicate keys are skipped, so the first row wins.
        /// </summary>
        internal void GetSortedList<chiave, tipoBase, tipo>(ref SortedList<chiave, tipoBase> _list, DataTable dt, string KeyProperty, bool IsSortedListInnerTable = false)
        {
            Type myConstructorInfo = typeof(tipo);

            if (!IsSortedListInnerTable)
            {
                _list = new SortedList<chiave, tipoBase>();
            }

            Attribute[] attributes = new Attribute[1] { new SavedToDbAttribute(dt.TableName) };
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
            PropertyDescriptorCollection EUVEpdc = null;
            PropertyDescriptorCollection Keypdc = null;
            PropertyDescriptorCollection Namepdc = null;
            if (!IsSortedListInnerTable)
            {
                attributes = new Attribute[1] { new SavedToDbAttribute("Element") };
                EUVEpdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);

                attributes = new Attribute[1] { new SavedToDbAttribute("BaseObjectKey") };
                Keypdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);

                attributes = new Attribute[1] { new SavedToDbAttribute("BaseObjectName") };
                Namepdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
            }

            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (IsSortedListInnerTable)
                    {
                        this.SetSortedListInElement<chiave, tipoBase, tipo>(dt, pdc, ref _list);
                    }
                    else
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            var obj = (tipo)Activator.CreateInstance(myConstructorInfo, false);

                            this.SetElement(dt, i, pdc, ref obj);
                            if (!IsSortedListInnerTable)
                            {
                                this.SetElement(dt, i, EUVEpdc, ref obj);
                                this.SetElement(dt, i, Keypdc, ref obj);
                                this.SetElement(dt, i, Namepdc, ref obj);
                            }

                            var key = CustomConverter.ConvertTo<chiave>(TypeDescriptor.GetProperties(myConstructorInfo).Find(KeyProperty, false).GetValue(obj));
                            var converted = CustomConverter.ConvertTo<tipoBase>(obj);

                            if (!_list.ContainsKey(key))
                            {
                                _list.Add(key, converted);
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
                return;
            }
            finally
            {
                pdc = null;
                EUVEpdc = null;
                Keypdc = null;
                Namepdc = null;
            }
        }

        /// <summary>
        /// Same as the overload above, over a split list of tables. An empty list still replaces
        /// _list with a new empty one unless it is an inner table.
        /// </summary>
        internal void GetSortedList<chiave, tipoBase, tipo>(ref SortedList<chiave, tipoBase> _list, List<DataTable> listDT, string TableName, string KeyProperty, bool IsSortedListInnerTable = false)
        {
            Type myConstructorInfo = typeof(tipo);

            if (!IsSortedListInnerTable)
            {
                _list = new SortedList<chiave, tipoBase>();
            }

            var n = listDT.Count();
            if (n == 0)
            {
                return;
            }

            Attribute[] attributes = new Attribute[1] { new SavedToDbAttribute(TableName) };
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
            PropertyDescriptorCollection EUVEpdc = null;
            PropertyDescriptorCollection Keypdc = null;
            PropertyDescriptorCollection Namepdc = null;
            if (!IsSortedListInnerTable)
            {
                attributes = new Attribute[1] { new SavedToDbAttribute("Element") };
                EUVEpdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);

                attributes = new Attribute[1] { new SavedToDbAttribute("BaseObjectKey") };
                Keypdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);

                attributes = new Attribute[1] { new SavedToDbAttribute("BaseObjectName") };
                Namepdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
            }

            try
            {
                for (int i = 0; i < n; i++)
                {
                    DataTable dt = listDT[i];

                    if (dt.Rows.Count > 0)
                    {
                        if (IsSortedListInnerTable)
                        {
                            this.SetSortedListInElement<chiave, tipoBase, tipo>(dt, pdc, ref _list);
                        }
                        else
                        {
                            for (int j = 0; j < dt.Rows.Count; j++)
                            {
                                var obj = (tipo)Activator.CreateInstance(myConstructorInfo, false);

                                this.SetElement(dt, j, pdc, ref obj);
                                if (!IsSortedListInnerTable)
                                {
                                    this.SetElement(dt, j, EUVEpdc, ref obj);
                                    this.SetElement(dt, j, Keypdc, ref obj);
                                    this.SetElement(dt, j, Namepdc, ref obj);
                                }

                                var key = CustomConverter.ConvertTo<chiave>(TypeDescriptor.GetProperties(myConstructorInfo).Find(KeyProperty, false).GetValue(obj));
                                var converted = CustomConverter.ConvertTo<tipoBase>(obj);

                                if (!_list.ContainsKey(key))
                                {
                                    _list.Add(key, converted);
                                }
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
                return;
            }
            finally
            {
                pdc = null;
                EUVEpdc = null;
                Keypdc = null;
                Namepdc = null;
            }
        }

        internal void GetDictionary<chiave, tipoBase, tipo>(string SessionDirPathAbsolute, ref Dictionary<chiave, tipoBase> concurrentDictionary, string TableName, string KeyProperty)
        {
            var ListaDT = ReadListOfDataTable(SessionDirPathAbsolute, TableName);

            this.GetDictionary<chiave, tipoBase, tipo>(ref concurrentDictionary, ListaDT, TableName, KeyProperty);
        }

        /// <summary>
        /// The dictionary must already hold the parent objects. Rows only append to their
        /// collections.
        /// </summary>
        internal void GetInnerDictionary<chiave, tipoBase, tipo>(string SessionDirPathAbsolute, ref Dictionary<chiave, tipoBase> concurrentDictionary, string TableName)
        {
            var ListaDT = ReadListOfDataTable(SessionDirPathAbsolute, TableName);

            this.GetDictionary<chiave, tipoBase, tipo>(ref concurrentDictionary, ListaDT, TableName, "", IsConcurrentDictionaryInnerTable: true);
        }

        /// <summary>
        /// Rebuilds a dictionary keyed by KeyProperty, or as an inner table fills child collections
        /// of entries already present. Duplicate keys keep the first object, because TryAdd is
        /// used.
        /// </summary>
        internal void GetDictionary<chiave, tipoBase, tipo>(ref Dictionary<chiave, tipoBase> _collection, DataTable dt, string KeyProperty, bool IsConcurrentDictionaryInnerTable = false)
        {
            var myConstructorInfo = typeof(tipo);

            if (!IsConcurrentDictionaryInnerTable)
            {
                _collection = new Dictionary<chiave, tipoBase>();
            }

            Attribute[] attributes = new Attribute[1] { new SavedToDbAttribute(dt.TableName) };
            var pdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
            PropertyDescriptorCollection EUVEpdc = null;
            PropertyDescriptorCollection GeometryRestraint_pdc = null;
            PropertyDescriptorCollection Keypdc = null;
            PropertyDescriptorCollection Namepdc = null;
            PropertyDescriptorCollection ObjectState_pdc = null;
            if (!IsConcurrentDictionaryInnerTable)
            {
                var attr = Objects.DbTable.GetTableDbAttribute(dt.TableName);

                if (attr.AddElementProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("Element") };
                    EUVEpdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
                // FrameSection shares the same slot as Element. When both flags are set, only the
                // FrameSection properties are read.
                if (attr.AddFrameSectionProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("FrameSection") };
                    EUVEpdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
                if (attr.AddGeometryRestraintProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("GeometryRestraint") };
                    GeometryRestraint_pdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
                if (attr.AddKeyProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("BaseObjectKey") };
                    Keypdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
                if (attr.AddNameProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("BaseObjectName") };
                    Namepdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
                if (attr.AddObjectStateProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("BaseObjectStateDBclass") };
                    ObjectState_pdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
            }

            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (IsConcurrentDictionaryInnerTable)
                    {
                        this.SetConcurrentDictionaryInElement<chiave, tipoBase, tipo>(dt, pdc, ref _collection);
                    }
                    else
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            var obj = (tipo)Activator.CreateInstance(myConstructorInfo, false);

                            this.SetElement(dt, i, pdc, ref obj);

                            if (!IsConcurrentDictionaryInnerTable)
                            {
                                if (EUVEpdc != null)
                                {
                                    this.SetElement(dt, i, EUVEpdc, ref obj);
                                }

                                if (GeometryRestraint_pdc != null)
                                {
                                    this.SetElement(dt, i, GeometryRestraint_pdc, ref obj);
                                }

                                if (Keypdc != null)
                                {
                                    this.SetElement(dt, i, Keypdc, ref obj);
                                }

                                if (Namepdc != null)
                                {
                                    this.SetElement(dt, i, Namepdc, ref obj);
                                }
                                if (ObjectState_pdc != null)
                                {
                                    this.SetElement(dt, i, ObjectState_pdc, ref obj);
                                }
                            }

                            var thisPdc = TypeDescriptor.GetProperties(myConstructorInfo);

                            var key = CustomConverter.ConvertTo<chiave>(thisPdc.Find(KeyProperty, false).GetValue(obj));
                            var converted = CustomConverter.ConvertTo<tipoBase>(obj);

                            if (converted is Objects.Element)
                            {
                                // IsGeometryModified is cleared because loading is not a change.
                                // The reflection call uses the same instance, so converted sees the new
                                // value when tipoBase is a reference type.
                                thisPdc.Find(nameof(Element.IsGeometryModified), false).SetValue(obj, false);
                            }

                            _collection.TryAdd(key, converted);
                        }
                    }
                }
                return;
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
                return;
            }
            finally
            {
                pdc = null;
                EUVEpdc = null;
                Keypdc = null;
                Namepdc = null;
            }
        }

        /// <summary>
        /// List variant of the loader above. It also reads the TemplateBase group when the table
        /// has template columns.
        /// </summary>
        internal void GetDictionary<chiave, tipoBase, tipo>(
            ref Dictionary<chiave, tipoBase> _collection,
            List<DataTable> listDT,
            string TableName,
            string KeyProperty,
            bool IsConcurrentDictionaryInnerTable = false
            )
        {
            var myConstructorInfo = typeof(tipo);

            if (!IsConcurrentDictionaryInnerTable)
            {
                _collection = new Dictionary<chiave, tipoBase>();
            }

            var n = listDT.Count();
            if (n == 0)
            {
                return;
            }

            Attribute[] attributes = new Attribute[1] { new SavedToDbAttribute(TableName) };
            var pdc = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
            PropertyDescriptorCollection pdc_EUVE = null;
            PropertyDescriptorCollection pdc_GeometryRestraint = null;
            PropertyDescriptorCollection pdc_Key = null;
            PropertyDescriptorCollection pdc_Name = null;
            PropertyDescriptorCollection pdc_ObjectState = null;
            PropertyDescriptorCollection pdc_Temp = null;
            if (!IsConcurrentDictionaryInnerTable)
            {
                var attr = Objects.DbTable.GetTableDbAttribute(TableName);

                if (attr.AddElementProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("Element") };
                    pdc_EUVE = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
                if (attr.AddFrameSectionProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("FrameSection") };
                    pdc_EUVE = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
                if (attr.AddGeometryRestraintProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("GeometryRestraint") };
                    pdc_GeometryRestraint = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
                if (attr.AddKeyProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("BaseObjectKey") };
                    pdc_Key = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
                if (attr.AddNameProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("BaseObjectName") };
                    pdc_Name = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
                if (attr.AddObjectStateProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("BaseObjectStateDBclass") };
                    pdc_ObjectState = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }

                if (attr.AddTemplateProperty)
                {
                    attributes = new Attribute[1] { new SavedToDbAttribute("dbo.TemplateBase") };
                    pdc_Temp = TypeDescriptor.GetProperties(myConstructorInfo, attributes);
                }
            }

            try
            {
                for (int i = 0; i < n; i++)
                {
                    DataTable dt = listDT[i];

                    if (dt.Rows.Count > 0)
                    {
                        if (IsConcurrentDictionaryInnerTable)
                        {
                            this.SetConcurrentDictionaryInElement<chiave, tipoBase, tipo>(dt, pdc, ref _collection);
                        }
                        else
                        {
                            for (int j = 0; j < dt.Rows.Count; j++)
                            {
                                var obj = (tipo)Activator.CreateInstance(myConstructorInfo, false);

                                this.SetElement(dt, j, pdc, ref obj);

                                if (!IsConcurrentDictionaryInnerTable)
                                {
                                    if (pdc_EUVE != null)
                                    {
                                        this.SetElement(dt, j, pdc_EUVE, ref obj);
                                    }

                                    if (pdc_GeometryRestraint != null)
                                    {
                                        this.SetElement(dt, j, pdc_GeometryRestraint, ref obj);
                                    }

                                    if (pdc_Key != null)
                                    {
                                        this.SetElement(dt, j, pdc_Key, ref obj);
                                    }

                                    if (pdc_Name != null)
                                    {
                                        this.SetElement(dt, j, pdc_Name, ref obj);
                                    }

                                    if (pdc_ObjectState != null)
                                    {
                                        this.SetElement(dt, j, pdc_ObjectState, ref obj);
                                    }
                                    if (pdc_Temp != null)
                                    {
                                        this.SetElement(dt, j, pdc_Temp, ref obj);
                                    }
                                }

                                var thisPdc = TypeDescriptor.GetProperties(myConstructorInfo);

                                var key = CustomConverter.ConvertTo<chiave>(thisPdc.Find(KeyProperty, false).GetValue(obj));
                                var converted = CustomConverter.ConvertTo<tipoBase>(obj);

                                if (converted is Objects.Element)
                                {
                                    thisPdc.Find(nameof(Element.IsGeometryModified), false).SetValue(obj, false);
                                }

                                _collection.TryAdd(key, converted);
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
                return;
            }
            finally
            {
                pdc = null;
                pdc_EUVE = null;
                pdc_Key = null;
                pdc_Name = null;
            }
        }

        /// <summary>
        /// Reads one property back from row i of dt using the column naming of the writer. Array
        /// properties are filled in place inside the instance created by the constructor, so their
        /// length comes from that constructor. Cells that are DBNull or absent leave the
        /// constructor value, except for value types, which fall back to DefaultVal when one
        /// exists. The type checks test the current value, so a property that is null in the new
        /// instance goes to the PropertyType branches.
        /// </summary>
        private void SetThisElement<tipo>(DataTable dt, int i, PropertyDescriptor pd, ref tipo el)
        {
            string colName;
            string colNameMulti;
            object value = pd.GetValue(el);
            SerializeAttribute attr = (SerializeAttribute)pd.Attributes[typeof(SerializeAttribute)];
            if (attr != null && attr.name != null)
            {
                colName = attr.name;
            }
            else
            {
                colName = pd.Name;
            }
            try
            {
                if (value is Vector2)
                {
                    // Vector2 and Vector4 are read without checking that the columns exist. A
                    // missing column throws and is logged here, and the property keeps its
                    // constructor value.
                    var valore = new Vector2(
                        Convert.ToSingle(dt.Rows[i][colName + "X"]),
                        Convert.ToSingle(dt.Rows[i][colName + "Y"]));

                    var propInfo = BaseObject.GetPropertyInfo(el.GetType(), pd.Name);
                    propInfo.SetValue(el, valore, null);
                }
                else if (value is Vector2[])
                {
                    var vect = value as Vector2[];
                    for (int p = 0; p < vect.Count(); p++)
                    {
                        colNameMulti = colName + (p + 1);
                        if (dt.Rows[i][colNameMulti + "X"] != DBNull.Value)
                        {
                            vect[p] = new Vector2(
                            Convert.ToSingle(dt.Rows[i][colNameMulti + "X"]),
                            Convert.ToSingle(dt.Rows[i][colNameMulti + "Y"]));
                        }
                    }
                    pd.SetValue(el, vect);
                }
                else if (value is Vector3)
                {
                    if (dt.Columns.Contains(colName + "X"))
                    {
                        if (dt.Rows[i][colName + "X"] != DBNull.Value)
                        {
                            var valore = new Vector3(
                                Convert.ToSingle(dt.Rows[i][colName + "X"]),
                                Convert.ToSingle(dt.Rows[i][colName + "Y"]),
                                Convert.ToSingle(dt.Rows[i][colName + "Z"]));

                            var propInfo = BaseObject.GetPropertyInfo(el.GetType(), pd.Name);
                            propInfo.SetValue(el, valore, null);
                        }
                    }
                }
                else if (value is Vector3[])
                {
                    var vect = value as Vector3[];
                    for (int p = 0; p < vect.Count(); p++)
                    {
                        colNameMulti = colName + (p + 1);
                        if (dt.Columns.Contains(colNameMulti + "X"))
                        {
                            if (dt.Rows[i][colNameMulti + "X"] != DBNull.Value)
                            {
                                vect[p] = new Vector3(
                                Convert.ToSingle(dt.Rows[i][colNameMulti + "X"]),
                                Convert.ToSingle(dt.Rows[i][colNameMulti + "Y"]),
                                Convert.ToSingle(dt.Rows[i][colNameMulti + "Z"]));
                            }
                        }
                    }
                    pd.SetValue(el, vect);
                }
                else if (value is Vector3[,])
                {
                    var vect = value as Vector3[,];
                    for (int p = 0; p < vect.GetLength(0); p++)
                    {
                        for (int p1 = 0; p1 < vect.GetLength(1); p1++)
                        {
                            colNameMulti = colName + (p + 1) + (p1 + 1);
                            if (dt.Columns.Contains(colNameMulti + "X"))
                            {
                                if (dt.Rows[i][colNameMulti + "X"] != DBNull.Value)
                                {
                                    vect[p, p1] = new Vector3(
                                    Convert.ToSingle(dt.Rows[i][colNameMulti + "X"]),
                                    Convert.ToSingle(dt.Rows[i][colNameMulti + "Y"]),
                                    Convert.ToSingle(dt.Rows[i][colNameMulti + "Z"]));
                                }
                            }
                        }
                    }
                    pd.SetValue(el, vect);
                }
                else if (value is Vector4)
                {
                    var valore = new Vector4(
                        Convert.ToSingle(dt.Rows[i][colName + "X"]),
                        Convert.ToSingle(dt.Rows[i][colName + "Y"]),
                        Convert.ToSingle(dt.Rows[i][colName + "Z"]),
                        Convert.ToSingle(dt.Rows[i][colName + "W"]));

                    var propInfo = BaseObject.GetPropertyInfo(el.GetType(), pd.Name);
                    propInfo.SetValue(el, valore, null);
                }
                else if (value is Vector4[])
                {
                    var vect = value as Vector4[];
                    for (int p = 0; p < vect.Count(); p++)
                    {
                        colNameMulti = colName + (p + 1);
                        if (dt.Columns.Contains(colNameMulti + "X"))
                        {
                            if (dt.Rows[i][colNameMulti + "X"] != DBNull.Value)
                            {
                                vect[p] = new Vector4(
                                Convert.ToSingle(dt.Rows[i][colNameMulti + "X"]),
                                Convert.ToSingle(dt.Rows[i][colNameMulti + "Y"]),
                                Convert.ToSingle(dt.Rows[i][colNameMulti + "Z"]),
                                Convert.ToSingle(dt.Rows[i][colNameMulti + "W"]));
                            }
                        }
                    }
                    pd.SetValue(el, vect);
                }
                else if (value is MechanicalBehaviourTypeEnum[])
                {
                    var vect = value as MechanicalBehaviourTypeEnum[];
                    for (int p = 0; p < vect.Count(); p++)
                    {
                        colNameMulti = colName + (p + 1);
                        if (dt.Columns.Contains(colNameMulti))
                        {
                            if (dt.Rows[i][colNameMulti] != DBNull.Value)
                            {
                                vect[p] = (MechanicalBehaviourTypeEnum)dt.Rows[i][colNameMulti];
                            }
                        }
                    }
                    pd.SetValue(el, vect);
                }
                else if (value is bool[])
                {
                    var vect = value as bool[];
                    for (int p = 0; p < vect.Count(); p++)
                    {
                        colNameMulti = colName + (p + 1);
                        if (dt.Columns.Contains(colNameMulti))
                        {
                            if (dt.Rows[i][colNameMulti] != DBNull.Value)
                            {
                                vect[p] = Convert.ToBoolean(dt.Rows[i][colNameMulti]);
                                pd.SetValue(el, vect);
                            }
                        }
                    }
                }
                else if (value is byte[])
                {
                    var vect = value as byte[];
                    for (int p = 0; p < vect.Count(); p++)
                    {
                        colNameMulti = colName + (p + 1);
                        if (dt.Columns.Contains(colNameMulti))
                        {
                            if (dt.Rows[i][colNameMulti] != DBNull.Value)
                            {
                                vect[p] = Convert.ToByte(dt.Rows[i][colNameMulti]);
                                pd.SetValue(el, vect);
                            }
                        }
                    }
                }
                else if (value is int[])
                {
                    var vect = value as int[];
                    for (int p = 0; p < vect.Count(); p++)
                    {
                        colNameMulti = colName + (p + 1);
                        if (dt.Columns.Contains(colNameMulti))
                        {
                            if (dt.Rows[i][colNameMulti] != DBNull.Value)
                            {
                                vect[p] = Convert.ToInt32(dt.Rows[i][colNameMulti]);
                                pd.SetValue(el, vect);
                            }
                        }
                    }
                }
                else if (value is short[])
                {
                    var vect = value as short[];
                    for (int p = 0; p < vect.Count(); p++)
                    {
                        colNameMulti = colName + (p + 1);
                        if (dt.Columns.Contains(colNameMulti))
                        {
                            if (dt.Rows[i][colNameMulti] != DBNull.Value)
                            {
                                vect[p] = Convert.ToInt16(dt.Rows[i][colNameMulti]);
                                pd.SetValue(el, vect);
                            }
                        }
                    }
                }
                else if (value is long[])
                {
                    var vect = value as long[];
                    for (int p = 0; p < vect.Count(); p++)
                    {
                        colNameMulti = colName + (p + 1);
                        if (dt.Columns.Contains(colNameMulti))
                        {
                            if (dt.Rows[i][colNameMulti] != DBNull.Value)
                            {
                                vect[p] = Convert.ToInt64(dt.Rows[i][colNameMulti]);
                                pd.SetValue(el, vect);
                            }
                        }
                    }
                }
                else if (value is float)
                {
                    if (dt.Columns.Contains(colName))
                    {
                        if (dt.Rows[i][colName] != DBNull.Value)
                        {
                            var valore = Convert.ToSingle(dt.Rows[i][colName]);
                            // Exactly ±1e30 is read back as infinity, matching what the writer
                            // stores for infinite floats.
                            if (valore == 1.0e+30f)
                            {
                                valore = float.PositiveInfinity;
                            }
                            else if (valore == -1.0e+30f)
                            {
                                valore = float.NegativeInfinity;
                            }

                            var propInfo = BaseObject.GetPropertyInfo(el.GetType(), pd.Name);
                            propInfo.SetValue(el, valore, null);
                        }
                    }
                }
                else if (value is float[])
                {
                    var vect = value as float[];
                    for (int p = 0; p < vect.Count(); p++)
                    {
                        colNameMulti = colName + (p + 1);
                        if (dt.Columns.Contains(colNameMulti))
                        {
                            if (dt.Rows[i][colNameMulti] != DBNull.Value)
                            {
                                vect[p] = Convert.ToSingle(dt.Rows[i][colNameMulti]);
                                pd.SetValue(el, vect);
                            }
                        }
                    }
                }
                else if (value is double[])
                {
                    var vect = value as double[];
                    for (int p = 0; p < vect.Count(); p++)
                    {
                        colNameMulti = colName + (p + 1);
                        if (dt.Columns.Contains(colNameMulti))
                        {
                            if (dt.Rows[i][colNameMulti] != DBNull.Value)
                            {
                                vect[p] = Convert.ToDouble(dt.Rows[i][colNameMulti]);
                                pd.SetValue(el, vect);
                            }
                        }
                    }
                }
                else if (pd.PropertyType.IsEnum)
                {
                    if (dt.Columns.Contains(colName))
                    {
                        if (dt.Rows[i][colName] != DBNull.Value)
                        {
                            var propInfo = BaseObject.GetPropertyInfo(el.GetType(), pd.Name);
                            var o = CustomConverter.CallConvertToEnum(pd.PropertyType, dt.Rows[i][colName]);
                            propInfo.SetValue(el, o, null);
                        }
                    }
                }
                else if (pd.PropertyType == typeof(string))
                {
                    if (dt.Rows[i][colName] != DBNull.Value && dt.Columns.Contains(colName))
                    {
                        value = (string)dt.Rows[i][colName];
                        var propInfo = BaseObject.GetPropertyInfo(el.GetType(), pd.Name);
                        propInfo.SetValue(el, value, null);
                    }
                }
                else if (pd.PropertyType.IsValueType || pd.PropertyType.IsPrimitive)
                {
                    if (dt.Columns.Contains(colName))
                    {
                        if (dt.Rows[i][colName] != DBNull.Value)
                        {
                            value = dt.Rows[i][colName];
                            var propInfo = BaseObject.GetPropertyInfo(el.GetType(), pd.Name);
                            propInfo.SetValue(el, value, null);
                        }
                        else
                        {
                            DefaultVal attrDef = (DefaultVal)pd.Attributes[typeof(DefaultVal)];

                            if (attrDef != null && attrDef.DefaultValue != null)
                            {
                                value = attrDef.DefaultValue;

                                var propInfo = BaseObject.GetPropertyInfo(el.GetType(), pd.Name);
                                propInfo.SetValue(el, value, null);
                            }
                            else
                            {
                                // Remembers the last table and column pair that was warned about,
                                // so a column missing in many consecutive rows is logged once.
                                // Alternating columns are still logged each time.
                                if (this._oldTableAndColumnName != dt.TableName + colName)
                                {
                                    Logger.Log("Warn 200 in dbSQLserverManager>SetElement: value is null in Table = " + dt.TableName + " columnName = " + colName, DebugLevel.Warn);
                                }

                                _oldTableAndColumnName = dt.TableName + colName;
                            }
                        }
                    }
                }
                else
                {
                    if (this._oldTableAndColumnName != dt.TableName + colName)
                    {
                        Logger.Log("Error 100 in dbSQLserverManager>SetElement: caso non previsto, Table = " + dt.TableName + " columnName = " + colName, DebugLevel.Warn);
                    }

                    _oldTableAndColumnName = dt.TableName + colName;
                }
            }
            catch (Exception er)
            {
                Logger.Log(er, "TableName = " + dt.TableName + ", " + "Name = " + pd.Name + ", " + "Type = " + pd.PropertyType + "", DebugLevel.Error);
            }
        }

        /// <summary>
        /// Applies every descriptor in turn. An exception thrown by SetThisElement is not caught
        /// here.
        /// </summary>
        private void SetElement<tipo>(DataTable dt, int i, PropertyDescriptorCollection pdc, ref tipo el)
        {
            var n = pdc.Count;
            for (int idProp = 0; idProp < n; idProp++)
            {
                this.SetThisElement(dt, i, pdc[idProp], ref el);
            }
        }

        /// <summary>
        /// List variant: each property is guarded on its own, so one failure does not stop the
        /// others.
        /// </summary>
        private void SetElement<tipo>(DataTable dt, int i, List<PropertyDescriptor> pdc, ref tipo el)
        {
            var n = pdc.Count;
            for (int idProp = 0; idProp < n; idProp++)
            {
                try
                {
                    this.SetThisElement(dt, i, pdc[idProp], ref el);
                }
                catch (Exception er)
                {
                    Logger.Log(er, DebugLevel.Error);
                }
            }
        }

        /// <summary>
        /// Each row adds one element to the collections of the parent whose Key equals the row's
        /// Key. Rows whose parent is not in the collection are skipped. When a column is absent,
        /// the previous row's value is reused, starting from 0.
        /// </summary>
        private void SetConcurrentDictionaryInElement<chiave, tipoBase, tipo>(DataTable dt, PropertyDescriptorCollection pdc, ref Dictionary<chiave, tipoBase> _collection)
        {
            var ElementKeyColumn = "ElementKey";
            var ElementTypeColumn = "ElementType";

            var ElementKeyVal = 0;
            var ElementFloatVal = 0.0f;
            var ElementDoubleVal = 0.0;
            var ElementTypeVal = default(ElementTypeEnum);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var key = CustomConverter.ConvertTo<chiave>(dt.Rows[i]["Key"]);

                if (_collection.ContainsKey(key))
                {
                    var el = CustomConverter.ConvertTo<tipo>(_collection[key]);
                    for (int j = 0; j < pdc.Count; j++)
                    {
                        var propertyValue = pdc[j].GetValue(el);

                        if (propertyValue is Dictionary<int, int>)
                        {
                            // Dictionary<int, int>
                            if (dt.Columns.Contains(ElementKeyColumn))
                            {
                                ElementKeyVal = Convert.ToInt32(dt.Rows[i][ElementKeyColumn]);
                            }

                            Dictionary<int, int> tempvals = propertyValue as Dictionary<int, int>;
                            // The element key is stored as both key and value, matching a writer
                            // that saves only the keys. A duplicate is ignored.
                            tempvals.TryAdd(ElementKeyVal, ElementKeyVal);

                            pdc[j].SetValue(el, tempvals);
                        }
                        else if (propertyValue is List<int>)
                        {
                            // List<int>
                            if (dt.Columns.Contains(ElementKeyColumn))
                            {
                                ElementKeyVal = Convert.ToInt32(dt.Rows[i][ElementKeyColumn]);
                            }

                            List<int> tempvals = propertyValue as List<int>;
                            tempvals.Add(ElementKeyVal);
                            pdc[j].SetValue(el, tempvals);
                        }
                        else if (propertyValue is List<float>)
                        {
                            // List<float>
                            if (dt.Columns.Contains(ElementKeyColumn))
                            {
                                ElementFloatVal = Convert.ToSingle(dt.Rows[i][ElementKeyColumn]);
                            }

                            List<float> tempvals = propertyValue as List<float>;
                            tempvals.Add(ElementFloatVal);
                            pdc[j].SetValue(el, tempvals);
                        }
                        else if (propertyValue is List<double>)
                        {
                            // List<double>
                            if (dt.Columns.Contains(ElementKeyColumn))
                            {
                                ElementDoubleVal = Convert.ToDouble(dt.Rows[i][ElementKeyColumn]);
                            }

                            List<double> tempvals = propertyValue as List<double>;
                            tempvals.Add(ElementDoubleVal);
                            pdc[j].SetValue(el, tempvals);
                        }

                        else if (propertyValue is List<KeyElementTypePair>)
                        {
                            // List<KeyElementTypeClass>
                            if (dt.Columns.Contains(ElementKeyColumn))
                            {
                                ElementKeyVal = Convert.ToInt32(dt.Rows[i][ElementKeyColumn]);
                            }

                            if (dt.Columns.Contains(ElementTypeColumn))
                            {
                                ElementTypeVal = (ElementTypeEnum)Convert.ToInt32(dt.Rows[i][ElementTypeColumn]);
                            }

                            List<KeyElementTypePair> tempvals = propertyValue as List<KeyElementTypePair>;

                            KeyElementTypePair KET = new KeyElementTypePair(ElementKeyVal, ElementTypeVal);
                            tempvals.Add(KET);
                            pdc[j].SetValue(el, tempvals);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each row sets one entry, at ElementKey, in every sorted-list or double[] property of the
        /// parent with that Key. Existing keys are not overwritten.
        /// </summary>
        private void SetSortedListInElement<chiave, tipoBase, tipo>(DataTable dt, PropertyDescriptorCollection pdc, ref SortedList<chiave, tipoBase> _list)
        {
            var ElementKeyColumn = "ElementKey";
            var ElementValColumn = "ElementVal";

            var ElementKeyVal = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var key = CustomConverter.ConvertTo<chiave>(dt.Rows[i]["Key"]);

                if (_list.ContainsKey(key))
                {
                    var el = CustomConverter.ConvertTo<tipo>(_list[key]);

                    if (dt.Columns.Contains(ElementKeyColumn))
                    {
                        ElementKeyVal = Convert.ToInt32(dt.Rows[i][ElementKeyColumn]);
                    }

                    for (int j = 0; j < pdc.Count; j++)
                    {
                        var propertyValue = pdc[j].GetValue(el);

                        if (propertyValue is SortedList<int, bool>)
                        {
                            // SortedList<int, bool>
                            bool boolValue = false;
                            if (dt.Columns.Contains(ElementValColumn))
                            {
                                boolValue = Convert.ToBoolean(dt.Rows[i][ElementValColumn]);
                            }

                            var SortedList = propertyValue as SortedList<int, bool>;

                            if (!SortedList.ContainsKey(ElementKeyVal))
                            {
                                SortedList.Add(ElementKeyVal, boolValue);
                            }

                            pdc[j].SetValue(el, SortedList);
                        }
                        else if (propertyValue is SortedList<int, double>)
                        {
                            // SortedList<int, double>
                            double Val = 0.0;
                            if (dt.Columns.Contains(ElementValColumn))
                            {
                                Val = Convert.ToDouble(dt.Rows[i][ElementValColumn]);
                            }

                            var LaCol = propertyValue as SortedList<int, double>;
                            if (!LaCol.ContainsKey(ElementKeyVal))
                            {
                                LaCol.Add(ElementKeyVal, Val);
                            }

                            pdc[j].SetValue(el, LaCol);
                        }
                        else if (propertyValue is SortedList<int, float>)
                        {
                            // SortedList<int, float>
                            var Val = 0.0f;
                            if (dt.Columns.Contains(ElementValColumn))
                            {
                                Val = Convert.ToSingle(dt.Rows[i][ElementValColumn]);
                            }

                            var LaCol = propertyValue as SortedList<int, float>;
                            if (!LaCol.ContainsKey(ElementKeyVal))
                            {
                                LaCol.Add(ElementKeyVal, Val);
                            }

                            pdc[j].SetValue(el, LaCol);
                        }
                        else if (propertyValue is SortedList<int, int>)
                        {
                            // SortedList<int, int>
                            var Val = 0;
                            if (dt.Columns.Contains(ElementValColumn))
                            {
                                Val = Convert.ToInt32(dt.Rows[i][ElementValColumn]);
                            }

                            var LaCol = propertyValue as SortedList<int, int>;
                            if (!LaCol.ContainsKey(ElementKeyVal))
                            {
                                LaCol.Add(ElementKeyVal, Val);
                            }

                            pdc[j].SetValue(el, LaCol);
                        }
                        else if (pdc[j].PropertyType == typeof(double[]) || pdc[j].PropertyType == typeof(List<double>))
                        {
                            // double[], or List<double> (a custom spectrum's T and Acc)
                            var Val = 0.0;
                            if (dt.Columns.Contains(ElementValColumn))
                            {
                                Val = Convert.ToDouble(dt.Rows[i][ElementValColumn]);
                            }

                            var values = propertyValue as double[] ?? (propertyValue as List<double>)?.ToArray();

                            // The double[] grows to fit the index. Example: reading ElementKey 4
                            // into a 2-slot values resizes it to 5; slots 2 and 3 stay 0 until
                            // their rows arrive.
                            if (values == null)
                            {
                                values = new double[ElementKeyVal + 1];
                            }
                            else if (values.Count() <= ElementKeyVal)
                            {
                                Array.Resize(ref values, ElementKeyVal + 1);
                            }

                            if (values.Count() > ElementKeyVal && ElementKeyVal >= 0)
                            {
                                values[ElementKeyVal] = Val;
                            }

                            pdc[j].SetValue(el, pdc[j].PropertyType == typeof(double[]) ? (object)values : values.ToList());
                        }
                    }
                }
            }
        }

        #endregion LoadDB
    }
}
