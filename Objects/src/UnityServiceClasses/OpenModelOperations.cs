/*
 * Loads a saved model into a caller-supplied Model object, choosing the route from the last
 * character of the file path. Serialized files are deserialized and copied onto the model. Any
 * other file is unzipped into the session folder, read table by table, and paired with a results
 * database that is opened, rebuilt from CSV exports, or replaced by an unlocked state. Both routes
 * finish with the same post-load steps: grid and line-reference setup, version-gated upgrades in
 * RetroCompatibilita, clearing interfaces on unlocked models, and refreshing load combinations.
 * Progress and status from the zip, database and dbModelManager helpers are forwarded into the
 * static MessageEvent and ValueEvent. The helpers also share static state held elsewhere: the
 * session path in DefaultValues and the current DatabaseManager.database.
 */
using TeltaZo;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Linq;
using MatrixManager;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using DBModelManager;

namespace UnityServiceClasses
{
    /// <summary>
    /// All state is static, so subscribers to the two events receive progress from every open that
    /// runs through this class.
    /// </summary>
    public static class OpenModelOperations
    {
       
        /// <summary>
        /// Carries status text. It is raised with a null sender because there is no instance to
        /// pass.
        /// </summary>
        public static event dbModelManager.MessageEventHandler MessageEvent; 

        /// <summary>
        /// The event args are built even when nobody listens. The null check keeps an open with no
        /// subscriber from throwing.
        /// </summary>
        public static void MessageEventInvoke(string message)
        {
            var e = new dbModelManager.MessageEventArgs(message);
            if (MessageEvent != null) MessageEvent(null, e);
        }

        /// <summary>
        /// Carries progress values. ReadSerialized sends -1 before it starts, and the other callers
        /// send fractions that run from 0 up to just below 1.
        /// </summary>
        public static event dbModelManager.ValueEventHandler ValueEvent;

        /// <summary>
        /// Every progress handler in this class ends here, including those wired to the zip and
        /// database helpers.
        /// </summary>
        public static void ValueEventInvoke(double value)
        {
            var e = new dbModelManager.ValueEventArgs(value);
            if (ValueEvent != null) ValueEvent(null, e);
        }

        /// <summary>
        /// Guards the version comparison blocks in ReadSerialized and OpenModel_1. As written the
        /// getter returns false, so the refusal of newer files and the backup offer inside those
        /// blocks are skipped. OpenModel_1 still offers a backup when info.txt is missing.
        /// </summary>
        public static bool RunVersionChecking
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The route depends on the final character, compared case-sensitively. For "plan.hrb" the
        /// last character is 'b', so ReadSerialized runs, while "plan.hrs" ends in 's' and goes to
        /// ReadCsv. A path ending in an upper-case 'B' also goes to ReadCsv. An empty path makes
        /// Last() throw. Messages are shown only when OnlySolverVersion is false. The template
        /// clean-up below runs whatever the result.
        /// </summary>
        public static bool OpenModel(ref ModelLibrary.Model _model, string _UserFilePathAndName, string _SessionDirPathAbsolute, bool OnlySolverVersion, bool _ignoreResults)
        {
            bool result = false;

            switch (_UserFilePathAndName.Last())
            {
                case 'b':
                case 'x':
                    // In this route _ignoreResults is not passed on.
                    result = ReadSerialized(ref _model, _UserFilePathAndName, _SessionDirPathAbsolute, OnlySolverVersion, !OnlySolverVersion);
                    break;
                default:
                    result = ReadCsv(ref _model, _UserFilePathAndName, _SessionDirPathAbsolute, OnlySolverVersion, _ignoreResults, !OnlySolverVersion);
                    break;
            }
            // remove LoadCombinations product of removed LoadConditions
            var listItemsToRemove = _model.Collections.LoadConditions;
            var itemsToRemove = new List<Objects.Loads.LoadTemplateItem>();

            // Collects every item of every LoadTemplate whose IdLoadCondition is no longer a key
            // in LoadConditions. The removals happen in a second pass because removing from a
            // dictionary while enumerating it would throw.
            foreach (var template in _model.Collections.Templates.Values.Where(o => o is Objects.Loads.LoadTemplate))
            {
                foreach(var item in ((Objects.Loads.LoadTemplate) template).LoadtemplateItemList.Values.Where(item => !listItemsToRemove.ContainsKey(item.IdLoadCondition)))
                {
                    itemsToRemove.Add(item);
                }                
            }
            // Each stale item is removed from its own template, found through IdLoadTemplate and
            // keyed by Chiave. A template left with no items is then dropped from Templates
            // altogether.
            foreach (var item in itemsToRemove)
            {
                var template = _model.Collections.Templates[item.IdLoadTemplate] as Objects.Loads.LoadTemplate;
                template.LoadtemplateItemList.Remove(item.Chiave);
                if (template.LoadtemplateItemList.Count == 0)
                    _model.Collections.Templates.Remove(template.Key);
            }
            return result;
        }

        /// <summary>
        /// OpenModel_1 writes the version from info.txt straight into _model.version through the
        /// out argument. Only when it returns true does the model get initialised, filled from the
        /// session tables, post-processed and checked for load combinations. The method returns
        /// OpenModel_1's result unchanged.
        /// </summary>
        public static bool ReadCsv(ref ModelLibrary.Model _model, string _UserFilePathAndName, string _SessionDirPathAbsolute, bool OnlySolverVersion, bool _ignoreResults, bool ShowMsg)
        {
            bool result = OpenModel_1(_UserFilePathAndName, _SessionDirPathAbsolute, out _model.version, OnlySolverVersion, ShowMsg);

            if (result)
            {
                // Runs before the tables are read, with the session folder and user file path of
                // this open.
                ModelManagement.ModelOperations.Init(_model, _SessionDirPathAbsolute, _UserFilePathAndName, false, false);

                OpenModel_2(_model, _ignoreResults);

                // Needs the version just read, because RetroCompatibilita gates its upgrades on
                // model.version.
                Init(_model);

                // The combinations are rebuilt only when the check reports that the model needs
                // it.
                if (CommonObjectManagement.LoadTemplateManager.CheckLoadCombinations(_model))
                {
                    CommonObjectManagement.LoadTemplateManager.UpdateLoadCombinations(_model.Collections);
                }
            }

            return result;
        }

        /// <summary>
        /// Fills the caller's existing model rather than replacing it. A reader exception is logged
        /// and leaves saveModel null, so the method returns false. An exception after the copy is
        /// also logged and returns false, but the model may already be partly overwritten. On
        /// success the locked state comes from the results database, and seismic data and load
        /// combinations are refreshed.
        /// </summary>
        public static bool ReadSerialized(ref ModelLibrary.Model _model, string UserFilePathAndName, string SessionDirPathAbsolute, bool OnlySolverVersion, bool ShowMsg)
        {
            ValueEventInvoke(-1);

            ModelLibrary.Model saveModel = null;

            if (saveModel == null && File.Exists(UserFilePathAndName))
            {
                // The last character is lower-cased here, so "X" and "x" both select the XML
                // reader.
                string extension = UserFilePathAndName.ToLower().Last().ToString();

                #region serialized xml
                if (extension == "x")
                {
                    try
                    {
                        saveModel = SerializeXmlReader.ReadFromFile<ModelLibrary.Model>(UserFilePathAndName, "HiStrA");
                    }
                    catch (Exception ex)
                    {
                        EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Exception);
                    }
                }
                #endregion
                #region serialized binary
                else if (extension == "b")
                {
                    try
                    {
                        saveModel = TeltaZo.SerializeBinaryReader.ReadFromFile<ModelLibrary.Model>(UserFilePathAndName, "HiStrA");
                    }
                    catch (Exception ex)
                    {
                        EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Exception);
                    }
                }
                #endregion
            }

            if (saveModel != null)
            {
                try
                {
                    if (RunVersionChecking)
                    {
                        string installedVersion = UtilityLibrary.Software.ReadInstalledVersion();

                        if (UnityMainIdeUtility.CompareVersion(saveModel.version))
                        {
                            string msgVersion = "Unable to open file " + UserFilePathAndName + " because saved by a more recent version of Histra (Ver." + saveModel.version + ")";
                            EventLoggerAndDebug.Logger.Log(msgVersion, EventLoggerAndDebug.DebugLevel.Log);
                            if (ShowMsg)
                            {
                                ShowMessage(msgVersion, UtilityLibrary.Software.NameHiStrA, true);
                            }
                            return false;
                        }
                        else if (saveModel.version != installedVersion)
                        {   // Old Model
                            OldVersion(UserFilePathAndName, saveModel.version, installedVersion);
                        }
                    }

                    // "0.0.0" is the version used when none was recorded. Such models skip the
                    // WizardData re-initialisation.
                    if (saveModel.version != "0.0.0" && UtilityLibrary.Software.CompareVersion("2021.1.1", saveModel.version) && saveModel.WizardData != null) saveModel.WizardData.Init();

                    // Copies public and non-public instance members, including inherited ones,
                    // from the deserialized model onto the caller's instance.
                    ReflectUti.CopyTo(saveModel, _model, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.FlattenHierarchy, true, true, true, true);
                    // Assigned directly, so the model holds the deserialized Collections object
                    // itself.
                    _model.Collections = saveModel.Collections;
                    _model.SetOnLoad();
                    _model.SetEventsHandler();
                    // The paths are taken from this open and replace any values copied from the
                    // saved model.
                    _model.PathSessionDir = SessionDirPathAbsolute;
                    _model.UserFilePathAndName = UserFilePathAndName;

                    // True when the results database was found or rebuilt from CSV. When there is
                    // no database the model is unlocked, except in solver-only mode, where the
                    // value copied from the saved model is kept.
                    _model.IsLocked = ReadDatabaseHRB(UserFilePathAndName, _model, OnlySolverVersion);

                    Init(_model);
                    // Runs after IsLocked is known, because it returns at once for unlocked
                    // models.
                    SetSeismicVulnerability(_model);
                    // Load combinations are refreshed only on unlocked models, so a locked model
                    // keeps the combinations its stored results belong to.
                    if (!_model.IsLocked && CommonObjectManagement.LoadTemplateManager.CheckLoadCombinations(_model))
                    {
                        CommonObjectManagement.LoadTemplateManager.UpdateLoadCombinations(_model.Collections);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Exception);
                }
            }

            return false;
        }

        /// <summary>
        /// For each seismic vulnerability record of a locked model, reloads the pushover
        /// displacement and force curve from the open database. A curve is accepted only when both
        /// arrays exist, have more than one point and have equal length. It must also span the
        /// saved steps: with 11 points and StepSave 5, (11-1)*5 = 50, so LastStep 50 re-initialises
        /// every item from its dmax_star. A LastStep of 52 clears the items and logs a warning
        /// instead.
        /// </summary>
        private static void SetSeismicVulnerability(ModelLibrary.Model model)
        {
            if (model.IsLocked == false) return;

            foreach (var record in model.Collections.SeismicVulnerability.Values)
            {
                var analysis = model.Collections.Analyses[record.AnalysisKey];
                double[] var_d;
                double[] var_F;


                // The curve is looked up by analysis key, combination, control point and the
                // analysis direction.
                dbOutputManager.GetPushOverDataFromDB(record.AnalysisKey, record.Combination, record.ControlPoint, analysis.GetDirection(), out var_d, out var_F);

                if (var_d != null && var_F != null && var_d.Count() > 1 && var_d.Count() == var_F.Count())
                {
                    record.F = new VectorList(var_F);
                    record.d = new VectorList(var_d);
                    if (((var_d.Count() - 1) * record.StepSave) == record.LastStep)
                    {
                        foreach (var item in record.SeismicVulnerabilityItems.Values)
                        {
                            record.Init(item, item.dmax_star);
                        }
                    }
                    else
                    {
                        if (record.SeismicVulnerabilityItems != null) record.SeismicVulnerabilityItems.Clear();
                        EventLoggerAndDebug.Logger.Log("Warning200 in " + nameof(OpenModelOperations) + ">" + nameof(SetSeismicVulnerability) + "(): unable to load pushover analysis results", EventLoggerAndDebug.DebugLevel.Warning);
                    }
                }
                else
                {
                    // When no usable curve is found, the items are cleared so no result is kept
                    // without data behind it.
                    if (record.SeismicVulnerabilityItems != null) record.SeismicVulnerabilityItems.Clear();
                    EventLoggerAndDebug.Logger.Log("Warning100 in " + nameof(OpenModelOperations) + ">" + nameof(SetSeismicVulnerability) + "(): unable to load pushover analysis results", EventLoggerAndDebug.DebugLevel.Warning);
                }

                var_d = null;
                var_F = null;
            }
        }

        /// <summary>
        /// Post-load steps shared by both routes. Grid coordinates are initialised first, because
        /// line references are then derived from them.
        /// </summary>
        private static void Init(ModelLibrary.Model _model)
        {
            ModelManagement.ModelGridOperations.Init(_model.Collections);

            // Duplicates are removed before and after adding references from grid coordinates. The
            // second pass drops added references that repeat existing ones.
            CommonObjectManagement.LineReferenceOperations.TryRemoveDuplicate(_model.Collections.LineReferences);
            CommonObjectManagement.LineReferenceOperations.TryAddLineReferenceFromGridCoordinate(_model.Collections.Layers, _model.Collections.LineReferences, _model.Collections.GridCoordinates);
            CommonObjectManagement.LineReferenceOperations.TryRemoveDuplicate(_model.Collections.LineReferences);

            // Runs after the line references are set up and before the unlocked check, because
            // some upgrades depend on IsLocked.
            RetroCompatibilita(_model);

            // Only unlocked models lose their interfaces. Locked models keep them alongside their
            // stored results.
            if (!_model.IsLocked)
            {
                _model.Collections.Interfaces.Clear();
                _model.Collections.InterfacesMF.Clear();
            }
        }

        /// <summary>
        /// Returns false only from the gated newer-version check. Otherwise it returns true, even
        /// when the results database could not be opened. It empties only files at the top level of
        /// the session folder, since GetFiles does not recurse. A file that cannot be deleted is
        /// logged as a warning and skipped.
        /// </summary>
        private static bool OpenModel_1(string FileName, string _SessionDirPathAbsolute, out string version, bool OnlySolverVersion, bool ShowMsg)
        {
            version = "0.0.0";
            // The tables of the model read below are rewritten (unlocking) in the session folder,
            // which the table store takes from here.
            UtilityLibrary.DefaultValues.PathSessionDir = _SessionDirPathAbsolute;

            // clear folder per eliminare eventuali cartelle di modelli diversi rimaste su disco.
            string[] files2 = System.IO.Directory.GetFiles(_SessionDirPathAbsolute, "*.*");
            // Both counters are doubles so the division is fractional: with 4 files the progress
            // values are 0, 0.25, 0.5 and 0.75. With no files the loop does not run, so there is
            // no division by zero.
            double count = 0;
            double length = files2.Count();

            // svuota cartella di sessione
            MessageEventInvoke("Deleting temp files in SessionDir");
            foreach (string file in files2)
            {
                ValueEventInvoke(count / length);
                count++;
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Warning);
                }
            }
            MessageEventInvoke("Get temp files in SessionDir");
            ZipLibrary.Zipper zip = new ZipLibrary.Zipper();
            // Forwards the zip helper's log and progress into this class's events while the
            // archive is extracted.
            zip.LogEvent += new ZipLibrary.Zipper.LogEventHandler(_LogEvent);   
            zip.ProgressEvent += new ZipLibrary.Zipper.ProgressEventHandler(_ProgressEvent); 
            // Extracts the archive into the session folder, where the tables and info.txt are then
            // read.
            zip.OpenZip(FileName, _SessionDirPathAbsolute);

            string fileNameInfo = Path.Combine(_SessionDirPathAbsolute, "info.txt");

            string installedVersion = UtilityLibrary.Software.ReadInstalledVersion();
            if (File.Exists(fileNameInfo))
            {
                using (StreamReader sr = new StreamReader(fileNameInfo))
                {
                    // Only the first line of info.txt is read, and it is taken as the saving
                    // version.
                    version = sr.ReadLine();
                }
                EventLoggerAndDebug.Logger.Log("Model file saved by version " + version, EventLoggerAndDebug.DebugLevel.Log);

                if (RunVersionChecking)
                {
                    if (UnityMainIdeUtility.CompareVersion(version))
                    {
                        string msgVersion = "Unable to open file " + FileName + " because saved by a more recent version of Histra (Ver." + version + ")";
                        EventLoggerAndDebug.Logger.Log(msgVersion, EventLoggerAndDebug.DebugLevel.Warning);
                        if(ShowMsg)
                        {
                            ShowMessage(msgVersion, UtilityLibrary.Software.NameHiStrA, true);
                        }
                        return false;
                    }
                    else if (version != installedVersion)
                    {   // Old Model 
                        OldVersion(FileName, version, installedVersion);
                    }
                }
            }
            else
            {
                // A missing info.txt counts as an old file. The backup offer then names no
                // version.
                OldVersion(FileName, "", installedVersion);
            }

            // apertura db s problemi
            ReadDatabaseHRS(FileName, _SessionDirPathAbsolute, OnlySolverVersion);

            return true;
        }

        /// <summary>
        /// The result is ignored by OpenModel_1. If no database exists at the path derived from the
        /// file, CSV results are imported and the check is repeated. If there is still none outside
        /// solver-only mode, the session tables are marked unlocked and their analysis states reset
        /// through _db. Its events are wired for that case only.
        /// </summary>
        private static bool ReadDatabaseHRS(string FileName, string _SessionDirPathAbsolute, bool OnlySolverVersion)
        {
            bool result = false;

            DBManagement.dbSQLServerModelManager _db = new DBManagement.dbSQLServerModelManager();
            _db.LogEvent += new DBManagement.dbSQLServerModelManager.LogEventHandler(_LogEvent);
            _db.ProgressEvent += new DBManagement.dbSQLServerModelManager.ProgressEventHandler(_ProgressEvent);

            string path = UtilityLibrary.IO.MVCManager.GetDBresults(FileName);
            MessageEventInvoke("Set db from files in " + path);

            DBManagement.DatabaseManager.Init(path);

            if (DBManagement.DatabaseManager.database.exists)
            {
                DBManagement.DatabaseManager.database.Open();
                result = true;
            }
            else
            {
                // LoadResultsFromCSV re-initialises DatabaseManager with the file name, so
                // Init(path) must run again before exists is checked.
                LoadResultsFromCSV(FileName);
                DBManagement.DatabaseManager.Init(path);
                if (DBManagement.DatabaseManager.database.exists)
                {
                    DBManagement.DatabaseManager.database.Open();
                    result = true;
                }
                else if (OnlySolverVersion == false)
                {
                    SetModelUnlockedHRS(_SessionDirPathAbsolute, _db);
                }
            }
            _db = null;

            return result;
        }

        /// <summary>
        /// Works like ReadDatabaseHRS, but for an open model, and its result becomes
        /// model.IsLocked. Without a database, outside solver-only mode the model's collections are
        /// unlocked and false is returned. In solver-only mode the current IsLocked is returned, so
        /// the caller's assignment leaves it unchanged.
        /// </summary>
        private static bool ReadDatabaseHRB(string FileName, ModelLibrary.Model model, bool OnlySolverVersion)
        {
            bool result = false;

            DBManagement.dbSQLServerModelManager _db = new DBManagement.dbSQLServerModelManager();
            _db.LogEvent += new DBManagement.dbSQLServerModelManager.LogEventHandler(_LogEvent);
            _db.ProgressEvent += new DBManagement.dbSQLServerModelManager.ProgressEventHandler(_ProgressEvent);

            string path = UtilityLibrary.IO.MVCManager.GetDBresults(FileName);
            MessageEventInvoke("Set db from files in " + path);

            DBManagement.DatabaseManager.Init(path);

            if (DBManagement.DatabaseManager.database.exists)
            {
                DBManagement.DatabaseManager.database.Open();
                result = true;
            }
            else
            {
                LoadResultsFromCSV(FileName);
                DBManagement.DatabaseManager.Init(path);
                if (DBManagement.DatabaseManager.database.exists)
                {
                    DBManagement.DatabaseManager.database.Open();
                    result = true;
                }
                else if (OnlySolverVersion == false)
                {
                    ModelManagement.ModelOperations.UnlockModel(ref model.Collections);
                }
                else
                {
                    result = model.IsLocked;
                }
            }

            return result;
        }

        /// <summary>
        /// Pairs a CSV file with the highest SpringStates step found in the folder that holds it.
        /// </summary>
        class DataFile
        {
            internal string filename;
            internal int stepMax;
        }
        static bool LoadResultsFromCSV(string FileName)
        {
            Regex regexTableName = new Regex(@"\.(\w+)\@", RegexOptions.Singleline);
            Regex regexStep = new Regex(@"\@(\w+)\.", RegexOptions.Singleline);
            DBManagement.DatabaseBase database = null;
            // A failure anywhere in a file, such as an unknown table or a row shorter than the
            // header, is logged and shown. The rest of that file is skipped, but rows already
            // inserted stay, and the other files are still imported.
            void ImportFile(string file, int stepMax)
            {
                var m = regexTableName.Match(file);
                if (m.Groups.Count < 1) return;
                var ms = regexStep.Match(file);
                // Keys "Table.X" rename a table. Keys "Table.Column" rename a column and are
                // looked up with the already renamed table name. For that reason SpringStates
                // columns use the "SpringStatesTmp.Id" entry.
                Dictionary<string, string> names = new Dictionary<string, string>
                {
                    {"Table.ReactionsSum", "ReactionSumStates"},
                    {"Table.SpringStates", "SpringStatesTmp"},
                    {"SpringStates.Id", "IdLocal"},
                    {"SpringStatesTmp.Id", "IdLocal"},
                    {"DisplModelPoints.Key", "ParentKey"},
                    {"DisplModelPoints.U1", "Ux"},
                    {"DisplModelPoints.U2", "Uy"},
                    {"DisplModelPoints.U3", "Uz"},
                    {"DisplModelPoints.V1", "Vx"},
                    {"DisplModelPoints.V2", "Vy"},
                    {"DisplModelPoints.V3", "Vz"},
                    {"DisplModelPoints.A1", "Ax"},
                    {"DisplModelPoints.A2", "Ay"},
                    {"DisplModelPoints.A3", "Az"},
                    {"DisplModelPoints.ElementType_", "ElementType"},
                    {"DisplModelPoints.ElementKey_",  "IdElement"},
                    {"InterfaceStates.ForcesX", "ForceX"},
                    {"InterfaceStates.ForcesY", "ForceY"},
                    {"InterfaceStates.ForcesZ", "ForceZ"}
                };
                string sTableName = m.Groups[1].Value;
                sTableName = ReflectUti.GetOrDefault(names, "Table." + sTableName) ?? sTableName;
                // Tables named "address", in any letter case, are not imported.
                if ("|address|".Contains("|" + sTableName.ToLower() + "|")) return;
                int step = ms.Groups.Count > 1 ? StringUti.ToInt(ms.Groups[1].Value, 0) : -1;
                try
                {
                    var tableName = ReflectUti.EnumFromName(sTableName, DBManagement.DatabaseBase.Tables.None, false);
                    if (tableName == DBManagement.DatabaseBase.Tables.None)
                        throw new Exception("Table '" + sTableName + "' not found importing results");
                    using (FileStream fs = File.OpenRead(file))
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            // The first line is the header. Each following line is one row,
                            // separated by semicolons and matched to the header by position.
                            var header = sr.ReadLine().Split(';');
                            while (sr.EndOfStream == false)
                            {
                                var fields = sr.ReadLine().Split(';');
                                Dictionary<string, object> p = new Dictionary<string, object>();
                                for (int i = 0; i < header.Length; i++)
                                {
                                    var key = header[i];
                                    // The idrecord and idmodello columns are dropped, in any
                                    // letter case.
                                    if (!"|idrecord|idmodello|".Contains("|" + key.ToLower() + "|"))
                                    {
                                        key = ReflectUti.GetOrDefault(names, sTableName + "." + key) ?? key;
                                        // Decimal commas become dots, so "1,5" is stored as "1.5".
                                        var value = fields[i].Replace(',', '.');
                                        if (key == "ElementType")
                                        {
                                            // Numeric element types are stored as the
                                            // ElementTypeEnum member name.
                                            value = ReflectUti.ToName((UtilityLibrary.Tipi.ElementTypeEnum)StringUti.ToInt(value, 0), true);
                                        }
                                        p[key] = value;
                                    }
                                }
                                // Every step goes into SpringStatesTmp. Only the file whose step
                                // equals its folder's highest step is also copied into
                                // SpringStates. With steps 3 and 7 in a folder, only rows from
                                // step 7 reach SpringStates.
                                if (tableName == DBManagement.DatabaseBase.Tables.SpringStatesTmp)
                                {
                                    if (step == stepMax) database.Insert(DBManagement.DatabaseBase.Tables.SpringStates, p);
                                }
                                database.Insert(tableName, p);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string msg = "Error importing file " + file + ": " + ex.Message;
                    EventLoggerAndDebug.Logger.Log(msg, EventLoggerAndDebug.DebugLevel.Exception);
                    ShowMessage(msg, "Error", false);
                }
            }
            // Walks the tree depth-first. Each folder gets its own highest SpringStates step,
            // taken before its files are listed, so steps in different subfolders are not
            // compared.
            void EnumDirectory(string folder, List<DataFile> list)
            {
                int stepMax = 0;
                foreach (var file in Directory.EnumerateFiles(folder, "dbo.SpringStates*.csv"))
                {
                    var ms = regexStep.Match(file);
                    if (ms.Groups.Count >= 1)
                    {
                        stepMax = Math.Max(stepMax, StringUti.ToInt(ms.Groups[1].Value, 0));
                    }
                }
                foreach (var file in Directory.EnumerateFiles(folder, "dbo.*.csv"))
                {
                    list.Add(new DataFile { filename = file, stepMax = stepMax });
                }
                foreach (var dir in Directory.EnumerateDirectories(folder))
                {
                    EnumDirectory(dir, list);
                }
            }

            bool result = false;
            var folderResults = UtilityLibrary.IO.MVCManager.GetResultsDirectoryCSV(FileName);
            if (!Directory.Exists(folderResults))
            {
                return result;
            }

            // The database is opened for the model file itself, not for the results path the
            // callers use, and is captured by ImportFile.
            DBManagement.DatabaseManager.Init(FileName);
            database = DBManagement.DatabaseManager.database;
            database.Open();
            ValueEventInvoke(0);
            List<DataFile> files = new List<DataFile>();
            EnumDirectory(folderResults, files);
            using (database.Lock())
            {
                int i = 0;
                foreach (var file in files)
                {
                    // Progress is the share of files already started: with 4 files the values are
                    // 0, 0.25, 0.5 and 0.75.
                    ValueEventInvoke(1.0 * i / files.Count);
                    ImportFile(file.filename, file.stepMax);
                    ++i;
                }
            }
            return result;
        }

        /// <summary>
        /// Offers to back up an old model file, and its results database folder, into
        /// "Backup_Of_&lt;name&gt;" next to the file. For "C:\m\plan.hrs", the first candidate is
        /// "C:\m\Backup_Of_plan\plan.hrs", then "plan_Copy1.hrs", "plan_Copy2.hrs" and so on.
        /// Answering No, or having no dialog available, copies nothing.
        /// </summary>
        private static void OldVersion(string FileName, string version, string _installedVersion)
        {
            string someText = "You are opening file " + FileName + " saved by an older version of Histra";
            if (version != "")
                someText += " (Ver. " + version + ")";
            someText += ". Do you want to make a backup copy of this file?";
            EventLoggerAndDebug.Logger.Log(someText, EventLoggerAndDebug.DebugLevel.Log);
            if (AskYesNo(someText, UtilityLibrary.Software.NameHiStrA + " (Ver. " + _installedVersion + ")"))
            {
                string local_FileName;
                EventLoggerAndDebug.Logger.Log("Make a copy of file " + FileName, EventLoggerAndDebug.DebugLevel.Log);
                int index = 0;
                // Stops at the first candidate that does not exist, or after 100 tries. If all 100
                // exist, File.Copy meets an existing target, throws, and the error is logged.
                do
                {
                    local_FileName = Path.GetDirectoryName(FileName);
                    if (index == 0)
                        local_FileName = Path.Combine(local_FileName, "Backup_Of_" + Path.GetFileNameWithoutExtension(FileName), Path.GetFileName(FileName));
                    else
                        local_FileName = Path.Combine(local_FileName, "Backup_Of_" + Path.GetFileNameWithoutExtension(FileName), Path.GetFileNameWithoutExtension(FileName) + "_Copy" + index + ".hrs");
                    index++;
                } while (File.Exists(local_FileName) && index < 100);
                EventLoggerAndDebug.Logger.Log("Try to copy file in " + local_FileName, EventLoggerAndDebug.DebugLevel.Log);
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(local_FileName));
                    File.Copy(FileName, local_FileName);
                    someText = "File copied in " + local_FileName;
                    EventLoggerAndDebug.Logger.Log(someText, EventLoggerAndDebug.DebugLevel.Log);
                    ShowMessage(someText, UtilityLibrary.Software.NameHiStrA + " (Ver. " + _installedVersion + ")", false);

                }
                catch (Exception ex)
                {
                    EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Warning);
                    EventLoggerAndDebug.Logger.Log("Unable to copy file in " + local_FileName, EventLoggerAndDebug.DebugLevel.Exception);
                }

                // The database folder is copied even if the file copy failed. Its destination is
                // derived from the backup path.
                string pathDbFrom = UtilityLibrary.IO.MVCManager.GetDBresults(FileName);
                if (Directory.Exists(pathDbFrom))
                {
                    string pathDbTo = UtilityLibrary.IO.MVCManager.GetDBresults(local_FileName);
                    Directory.CreateDirectory(pathDbTo);
                    CopiaCartellaRicorsivo(pathDbFrom, pathDbTo);
                }
            }
        }

        // The dialogs stand apart from their callers, so that the callers still run (are JIT-compiled)
        // where PresentationFramework is missing (Mono); there no dialog is shown, the callers have
        // logged the text, and a question counts as answered No.
        private static void ShowMessage(string text, string title, bool error)
        {
            try { ShowMessageBox(text, title, error); }
            catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException) { }
        }

        private static void ShowMessageBox(string text, string title, bool error)
        {
            EventLoggerAndDebug.MessageBoxWindow.Show(text, title, MessageBoxButton.OK, error ? MessageBoxImage.Error : MessageBoxImage.Information, MessageBoxResult.OK, 0, 0);
        }

        private static bool AskYesNo(string text, string title)
        {
            try { return AskYesNoBox(text, title); }
            catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException) { return false; }
        }

        /// <summary>
        /// Only an explicit Yes returns true.
        /// </summary>
        private static bool AskYesNoBox(string text, string title)
        {
            return EventLoggerAndDebug.MessageBoxWindow.Show(text, title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK, 0, 0) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Mirrors the source tree into the destination depth-first, overwriting files with the
        /// same name.
        /// </summary>
        private static void CopiaCartellaRicorsivo(string sCartellaOrigine, string sCartellaDestinazione)
        {
            /* Se la cartella di destinazione non esiste la crea */
            if (!Directory.Exists(sCartellaDestinazione)) { Directory.CreateDirectory(sCartellaDestinazione); }

            /* Copia tutti i files dalla cartella di origine a quella di destinazione */
            string[] sFiles = Directory.GetFiles(sCartellaOrigine);
            foreach (string sFile in sFiles)
            {
                string sNomeFile = System.IO.Path.GetFileName(sFile);
                string sDestFile = System.IO.Path.Combine(sCartellaDestinazione, sNomeFile);
                System.IO.File.Copy(sFile, sDestFile, true);
            }
            /* Chiama se stessa ricorsivamente per le cartelle presenti nella cartella di origine*/
            string[] sDirectories = Directory.GetDirectories(sCartellaOrigine);
            foreach (string sDirectory in sDirectories)
            {
                string sNomeFile = Path.GetFileName(sDirectory);
                string sDestFile = Path.Combine(sCartellaDestinazione, sNomeFile);
                CopiaCartellaRicorsivo(sDirectory, sDestFile);
            }
        }

        /// <summary>
        /// Marks the session's model unlocked and resets every analysis state to not executed and
        /// not to be executed. The connection is opened before the analyses are saved.
        /// </summary>
        private static void SetModelUnlockedHRS(string SessionDirPathAbsolute, DBManagement.dbSQLServerModelManager db)
        {
            EventLoggerAndDebug.Logger.Log("Log 100 in SetModelUnlocked. Path: " + SessionDirPathAbsolute, EventLoggerAndDebug.DebugLevel.Log);
            db.UpdateModelLockedOnDBThread(SessionDirPathAbsolute, false, false);

            var analyses = db.GetAnalyses(SessionDirPathAbsolute);
            EventLoggerAndDebug.Logger.Log("Log 200 in SetModelUnlocked. Analyses: " + analyses.Count, EventLoggerAndDebug.DebugLevel.Log);

            foreach (var analysis in analyses.Values)
                foreach (var state in analysis.States.Values)
                    state.SetNotExecutedNotToBeExecuted();

            db.OpenConnection();

            db.SaveAnalyses(SessionDirPathAbsolute, analyses);
            // The writer thread stores the tables before the model is read from them.
            UtilityLibrary.IO.TextWriterManager.StopThreadWriter();
        }

        /// <summary>
        /// Handlers from the zip and database helpers are routed through here, so callers only need
        /// to subscribe to ValueEvent.
        /// </summary>
        private static void _ProgressEvent(double val)
        {
            ValueEventInvoke(val);
        }

        private static void _LogEvent(string val)
        {
            MessageEventInvoke(val);
        }

        /// <summary>
        /// Reads the model from the session tables, skipping results when ignoreResults is true.
        /// The handlers are attached only for this call. They can be detached with new delegate
        /// instances because delegates to the same static method compare equal.
        /// </summary>
        private static void OpenModel_2(ModelLibrary.Model model, bool ignoreResults)
        {
            dbModelManager dbM = new dbModelManager();
            dbM.MessageEvent += new dbModelManager.MessageEventHandler(DB_MessageEvent);
            dbM.ValueEvent += new dbModelManager.ValueEventHandler(DB_ValueEvent);

            dbM.OpenModel(model, ignoreResults);

            model.SetOnLoad();

            dbM.MessageEvent -= new dbModelManager.MessageEventHandler(DB_MessageEvent);
            dbM.ValueEvent -= new dbModelManager.ValueEventHandler(DB_ValueEvent);
        }

        /// <summary>
        /// Applies upgrades in order, gated on model.version. Geometry refresh of quads and
        /// vertices runs for every version. Models with version "0.0.0" skip the gated blocks,
        /// except the last one, which has no such check.
        /// </summary>
        private static void RetroCompatibilita(ModelLibrary.Model model)
        {
            // Actions run in parallel. Only the counter and timer are locked, so an action must
            // not depend on other elements. Progress is reported at most about once every two
            // seconds, and never for a run shorter than that.
            void DoAction(string title, IEnumerable<Objects.Element> _elements, Action<Objects.Element> action)
            {
                List<Objects.Element> elements = _elements.ToList();
                int elementCount = elements.Count;

                if (elementCount == 0) return;
                _LogEvent("Opening old file: updating " + title);
                int index = 0;
                object oLock = new object();
                DateTime dtLast = DateTime.Now;
                // Each element's Name is cleared before its action runs.
                Parallel.ForEach(elements, e =>
                {
                    e.Name = null;
                    action(e);
                    lock (oLock)
                    {
                        ++index;
                        var dtNow = DateTime.Now;
                        if ((dtNow - dtLast).TotalSeconds > 2)
                        {
                            dtLast = dtNow;
                            _ProgressEvent(1.0 * index / elementCount);
                        }
                    }
                });
            }
            void SetNameNull(string title, IEnumerable<Objects.Element> _elements)
            {
                List<Objects.Element> elements = _elements.ToList();
                int elementCount = elements.Count;

                if (elementCount == 0) return;
                _LogEvent("Opening old file: updating " + title);
                int index = 0;
                object oLock = new object();
                DateTime dtLast = DateTime.Now;
                Parallel.ForEach(elements, e =>
                {
                    e.Name = null;
                    lock (oLock)
                    {
                        ++index;
                        var dtNow = DateTime.Now;
                        if ((dtNow - dtLast).TotalSeconds > 2)
                        {
                            dtLast = dtNow;
                            _ProgressEvent(1.0 * index / elementCount);
                        }
                    }
                });
            }

            if (model.version != "0.0.0" && UtilityLibrary.Software.CompareVersion("2021.1.1", model.version) && model.WizardData != null) model.WizardData.Init();

            DoAction("SetGeometry Quads", model.Collections.Quads.elements, e => ((Objects.Quad)e).SetGeometry(null, true, false));
            DoAction("SetGeometry Vertices", model.Collections.Vertices.elements, e => ((Objects.Vertex)e).SetGeometry(null, true, false));

            if (model.version != "0.0.0" && UtilityLibrary.Software.CompareVersion("2021.1.28", model.version))
            {
                // Sets a global default that also affects models opened later.
                UtilityLibrary.DefaultValues.SolverParallel = true;

                ModelManagement.Load.LoadElementOperations.RipristinaCarichiOldVersion(model.Collections);
                SetNameNull("Quads", model.Collections.Quads.elements);
                SetNameNull("Vertices", model.Collections.Vertices.elements);
                SetNameNull("Solids", model.Collections.Solids.elements);
                SetNameNull("Fibers", model.Collections.Fibers.elements);
                SetNameNull("Frames", model.Collections.Frames.elements);
                SetNameNull("Slabs", model.Collections.Slabs.elements);
                SetNameNull("Truss", model.Collections.Truss.elements);

                SetNameNull("Restraints", model.Collections.Restraints.elements);

                SetNameNull("GeometryPanels", model.Collections.GeometryPanels.elements);

                SetNameNull("Arches", model.Collections.Archs.elements);
                SetNameNull("BarrellVaults", model.Collections.BarrelVaults.elements);
                SetNameNull("CrossVaults", model.Collections.CrossVaults.elements);
                SetNameNull("CloisterVaults", model.Collections.CloisterVaults.elements);
                SetNameNull("SpecchioVaults", model.Collections.SpecchioVaults.elements);
                SetNameNull("DomicalVaults", model.Collections.DomicalVaults.elements);
                SetNameNull("FiberVaults", model.Collections.FiberVaults.elements);
                SetNameNull("DomicalVaults", model.Collections.DomicalVaults.elements);
                SetNameNull("Domes", model.Collections.Domes.elements);
                SetNameNull("Drums", model.Collections.Drums.elements);

                SetNameNull("GeometryLineRestraints", model.Collections.GeometryLineRestraints.elements);
                SetNameNull("GeometryPointRestraints", model.Collections.GeometryPointRestraints.elements);
                SetNameNull("GeometrySlabs", model.Collections.GeometrySlabs.elements);

                foreach (var item in model.Collections.SurfaceRestraints.Collection.Values)
                {
                    item.SetReferenceSystem(item.GetArrayNodePoint(model.Collections));
                }

                foreach (var item in model.Collections.GeometryLineRestraints.Collection.Values)
                {
                    // The old e3 becomes e2. Then e3 is rebuilt as the cross product of the item's
                    // ReferenceSystemE1 and ReferenceSystemE2, read after e2 has been set.
                    item.ReferenceSystem.e2 = item.ReferenceSystem.e3;
                    item.ReferenceSystem.e3 = Vector3.Cross(item.ReferenceSystemE1, item.ReferenceSystemE2);
                }
            }

            if (model.version != "0.0.0" && UtilityLibrary.Software.CompareVersion("2021.1.7", model.version) && model.IsLocked)
            {
                model.GenerateInterfaceParallelVersion = false;
            }

            // The version is raised to the installed one here, so the check below sees the new
            // value, not the saved one.
            if (model.version != "0.0.0" && UtilityLibrary.Software.CompareVersion("2021.1.30", model.version) && !model.IsLocked)
            {
                ModelManagement.ModelOperations.ResetGeometryRestraints();
                model.version = UtilityLibrary.Software.ReadInstalledVersion();
            }

            // Here the model's load combinations are rebuilt, and
            // DisableGeoLinksOnLoadingLateralEarthPressure is set to false.
            if (UtilityLibrary.Software.CompareVersion("2024.1.4", model.version))
            {
                CommonObjectManagement.LoadTemplateManager.UpdateLoadCombinations(model.Collections);
                model.DisableGeoLinksOnLoadingLateralEarthPressure = false;
            }
        }

        private static void DB_ValueEvent(object sender, dbModelManager.ValueEventArgs e)
        {
            _ProgressEvent(e.value);
        }

        private static void DB_MessageEvent(object sender, dbModelManager.MessageEventArgs e)
        {
            _LogEvent(e.Message);
        }

        /// <summary>
        /// Opens a new dbModelManager connection and rebuilds the texture collection for the given
        /// graphics device from the session folder.
        /// </summary>
        public static void InitTexture(string SessionDirPathAbsolute, ModelLibrary.Collections collections, Microsoft.Xna.Framework.Graphics.GraphicsDevice device) // per textures
        {
            dbModelManager _db = new dbModelManager();

            _db.OpenConnection();

            _db.UpdateTextureCollection(SessionDirPathAbsolute, collections, device);
        }

    }
}
