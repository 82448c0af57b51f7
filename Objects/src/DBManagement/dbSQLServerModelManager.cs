/*
 * Moves a structural model between in-memory collections and named tables in a session directory,
 * doing all reads and writes through one inner dbSQLserverManager. Save methods flatten nested
 * data into child tables whose rows carry a parent key. The matching Load methods read the parent
 * table first, then the child tables, and reattach each child by that key, so every Load must read
 * the table names its Save wrote. Log and progress events from the inner manager are passed on
 * unchanged to this class's subscribers. The model-locked update runs on its own thread, which
 * Dispose aborts if it is still running.
 */
using DBManagement;
using EventLoggerAndDebug;
using MatrixManager;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.Defaults;
using Objects.Loads;
using Objects.ModelProperty;
using Objects.Object;
using Objects.SeismicVulnerabilityAssessment;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.ExceptionServices;
using System.Threading;
using UtilityLibrary;
using Tipi = UtilityLibrary.Tipi;

namespace DBManagement
{
    public partial class dbSQLServerModelManager
    {
        /// <summary>
        /// The single data-access object; every Save, Load and Delete call goes through it, and the
        /// constructor wires its events.
        /// </summary>
        dbSQLserverManager _manager;
        /// <summary>
        /// Holds only the thread started by the latest UpdateModelLockedOnDB call; each new call
        /// replaces the reference, so Dispose can reach only that one.
        /// </summary>
        Thread _threadUpdateModelLocked;

        #region Events
        public delegate void LogEventHandler(string val);
        public event LogEventHandler LogEvent;
        /// <summary>
        /// Raises LogEvent only when a handler is attached, so logging with no subscribers does
        /// nothing.
        /// </summary>
        void SendLog(string txt)
        {
            if (LogEvent != null) { LogEvent(txt); }
        }
        public delegate void ProgressEventHandler(double val);
        public event ProgressEventHandler ProgressEvent;
        /// <summary>
        /// Same pattern as SendLog: progress values are dropped when nobody listens.
        /// </summary>
        void SendProgress(double val)
        {
            if (ProgressEvent != null) { ProgressEvent(val); }
        }
        #endregion

        /// <summary>
        /// Subscribing here lets messages and progress raised during any later call reach this
        /// class's own subscribers.
        /// </summary>
        public dbSQLServerModelManager ()
        {
            _manager = new dbSQLserverManager();
            _manager.LogEvent += _manager_LogEvent;
            _manager.ProgressEvent += _manager_ProgressEvent;
        }

        private void _manager_ProgressEvent(double val)
        {
            SendProgress(val);
        }

        private void _manager_LogEvent(string val)
        {
            SendLog(val);
        }

        /// <summary>
        /// The purpose value is passed straight through; the inner manager decides which tables
        /// match it.
        /// </summary>
        public void Delete(Tipi.DBtablePurposeEnum purp)
        {
            _manager.DeleteTable(purp);
        }

        public void OpenConnection()
        {
            _manager.OpenConnection();
        }

        /// <summary>
        /// Writes the lock flag, GDL and wizard as one ModelInfo row, then each of the four
        /// property blocks as its own one-row table. GetModelProperties reads these back with First
        /// or FirstOrDefault, so only the first row of each table is ever used.
        /// </summary>
        public void SaveModelPropertyOnDB(bool IsLocked, int Gdl, Tipi.WizardEnum wiz, string SessionDir, ModelPropertyClass ModelProperty)
        {
            // CREO LA CLASSE OBJECT INFO E INSERISCO I RELATIVI VALORI
            ModelInfo mi = new ModelInfo
            {
                GDL = Gdl,
                IsLocked = IsLocked,
                Wizard = wiz
            };
            var modelInfoRows = new List<ModelInfo>
            {
                mi
            };
            _manager.SaveListOnCSV(modelInfoRows, DbTable.ModelProperty, SessionDir);
            modelInfoRows = null;
            mi = null;

            // SALVO LE PROPRIETà DEL MODELLO
            var gi = new List<GeneralInfo>
            {
                ModelProperty.GeneralInfo
            };
            _manager.SaveListOnCSV(gi, DbTable.GeneralInfo, SessionDir);
            gi = null;
            var bi = new List<BuildingInfo>
            {
                ModelProperty.BuildingInfo
            };
            _manager.SaveListOnCSV(bi, DbTable.BuildingInfo, SessionDir);
            bi = null;
            var soil = new List<Soil>
            {
                ModelProperty.Soil
            };
            _manager.SaveListOnCSV(soil, DbTable.Soil, SessionDir);
            soil = null;
            var vu = new List<VitaUtile>
            {
                ModelProperty.VitaUtile
            };
            _manager.SaveListOnCSV(vu, DbTable.VitaUtile, SessionDir);
            vu = null;
        }

        /// <summary>
        /// Aborts the lock-update thread only if one was started and is still alive; a finished
        /// thread or a missing one is left alone.
        /// </summary>
        public void Dispose()
        {
            if (_threadUpdateModelLocked != null)
            {
                if (_threadUpdateModelLocked.IsAlive)
                {
                    _threadUpdateModelLocked.Abort();
                }
            }
        }

        /// <summary>
        /// Returns at once, and the deletion runs on a new thread, so the caller cannot assume the
        /// output tables are gone when this returns.
        /// </summary>
        public void UpdateModelLockedOnDB(string SessionDir, bool IsLocked)
        {
            _threadUpdateModelLocked = new Thread(() => UpdateModelLockedOnDBThread(SessionDir, IsLocked));
            _threadUpdateModelLocked.Start();
        }

        /// <summary>
        /// Deletes the Output-purpose tables only when the model is unlocked and deleteOutputTables
        /// is true. For example, IsLocked false with the default true deletes them, and IsLocked
        /// true does nothing. With bools the non-short-circuit &amp; gives the same result as
        /// &amp;&amp;.
        /// </summary>
        public void UpdateModelLockedOnDBThread(string SessionDir, bool IsLocked, bool deleteOutputTables = true)
        {
            if (!IsLocked & deleteOutputTables)
            {
                _manager.DeleteTable(Tipi.DBtablePurposeEnum.Output);
            }              
        }

        //CARICO L'INFO DELL'ULTIMO BACKUP (BLOCCATO/SBLOCCATO)
        public void GetModelProperties(string UserFilePathAndName, string SessionDir, out bool IsLocked, out int Gdl, out Tipi.WizardEnum wiz, out ModelPropertyClass ModelProperty)
        {
            // Defaults below apply when the file has no row: unlocked, zero GDL, and the generic
            // model (Empty, the model's own default wizard).
            var ii = _manager.GetList<ModelInfo>(SessionDir,DbTable.ModelProperty).FirstOrDefault();
            IsLocked = false;
            Gdl = 0;
            wiz = Tipi.WizardEnum.Empty;

            try
            {
                // A null row keeps the defaults. The catch only logs, so when reading the row
                // fails the out values keep whatever was assigned before the failure.
                IsLocked = ii != null && ii.IsLocked;
                Gdl = ii == null ? 0 : ii.GDL;   
                wiz = ii == null ? Tipi.WizardEnum.Empty : ii.Wizard;
            }
            catch (Exception)
            {
                Logger.Log("Histra file is corrupted. Error in GetModelProperties()", DebugLevel.Severe);
            }
            ii = null;

            // A saved locked state is dropped whenever the results database is reported missing.
            // This is checked for the database current before this call and again after Init.
            if (!DatabaseManager.database.exists)
            {
                IsLocked = false;
            }
            // Init points the static DatabaseManager at the results database derived from the user
            // file path, which changes it for any other code that reads DatabaseManager.database.
            DatabaseManager.Init(UtilityLibrary.IO.MVCManager.GetDBresults(UserFilePathAndName));
            if (!DatabaseManager.database.exists)
            {
                IsLocked = false;
            }

            // CARICO LE PROPRIETà DEL MODELLO
            ModelProperty = new ModelPropertyClass();
            // Each property block keeps the value set by the ModelPropertyClass constructor when
            // its table has no rows; otherwise the first row replaces it.
            var gi = _manager.GetList<GeneralInfo>(SessionDir, DbTable.GeneralInfo);
            var bi = _manager.GetList<BuildingInfo>(SessionDir, DbTable.BuildingInfo);
            var soil = _manager.GetList<Soil>(SessionDir, DbTable.Soil);
            var vu = _manager.GetList<VitaUtile>(SessionDir, DbTable.VitaUtile);
            if (gi.Count() > 0) { ModelProperty.GeneralInfo = gi.First(); }
            if (bi.Count() > 0) { ModelProperty.BuildingInfo = bi.First(); }
            if (soil.Count() > 0) { ModelProperty.Soil = soil.First(); }
            if (vu.Count() > 0) { ModelProperty.VitaUtile = vu.First(); }
        }

        public void SaveAdvancedOptionsDefault(AdvancedOptionsDefault adv, string SessionDir)
        {
            var o = new List<AdvancedOptionsDefault>();
            o.Add(adv);
            _manager.SaveListOnCSV(o, DbTable.AdvancedOptionsDefault, SessionDir);
            o.Clear();
            o = null;
        }
        public void GetAdvancedOptionsDefault(string SessionDir)
        {
            // Only the first stored row is used, and with no row the current defaults stay as they
            // are.
            var adv = _manager.GetList<AdvancedOptionsDefault>(SessionDir, DbTable.AdvancedOptionsDefault).FirstOrDefault();
            if (adv != null)
            {
                // C'è il record glogale per le opzioni di default
                // SOVRASCRIVO IL DEFAULT CON QUELLO INSERITO NEL DB 
                adv.SetToDefault();
                adv = null;
            }
        }

        /// <summary>
        /// LoadGroups reads these back keyed by the "Key" column.
        /// </summary>
        public void SaveGroups(Dictionary<int, Layer> coll, string SessionDir)
        {
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.GroupTable, SessionDir);
        }
        public  Dictionary<int, Layer> LoadGroups(string SessionDir)
        {
            Dictionary<int, Objects.Object.Layer> coll = null;
            // coll starts null and is filled through the ref parameter; "Key" names the column
            // that becomes the dictionary key.
            _manager.GetDictionary<int, Objects.Object.Layer, Objects.Object.Layer>(SessionDir, ref coll, DbTable.GroupTable, "Key");
            return coll;
        }

        public void SaveGridCoordinates(Dictionary<int, GridCoordinate> coll, string SessionDir)
        {
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.GridCoordinate, SessionDir);
        }
        public Dictionary<int, GridCoordinate> LoadGridCoordinates(string SessionDir)
        {
            Dictionary<int, Objects.Object.GridCoordinate> result = null;
            _manager.GetDictionary<int, Objects.Object.GridCoordinate, Objects.Object.GridCoordinate>(SessionDir, ref result, DbTable.GridCoordinate, "Key");
            return result;
        }


        public void SaveLineReferences(Dictionary<int, LineReference> coll, string SessionDir)
        {
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.LineReference, SessionDir);
        }
        public Dictionary<int, LineReference> LoadLineReferences(string SessionDir)
        {
            Dictionary<int, Objects.LineReference> result = null;
            // Same read pattern as groups and grid coordinates: a null dictionary filled by ref
            // and keyed on "Key".
            _manager.GetDictionary<int, Objects.LineReference, Objects.LineReference>(SessionDir, ref result, DbTable.LineReference, "Key");
            return result;
        }

        public void SaveNodes(Dictionary<int, Node> coll, string SessionDir)
        {
            // The Node type is passed so columns are mapped from Node. The same dictionary is
            // written twice, to the Node table and to NodeWallKeys.
            var t = typeof(Node);
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.Node, t, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.NodeWallKeys, t, false, SessionDir);
        }
        public Dictionary<int, Node> LoadNodes(string SessionDir)
        {
            Dictionary<int, Objects.Node> result = null;
            _manager.GetDictionary<int, Objects.Node, Objects.Node>(SessionDir, ref result, DbTable.Node, "Key");
            // Order matters: result is built by the Node read above, and both inner reads take
            // that same dictionary by ref.
            _manager.GetInnerDictionary<int, Objects.Node, Objects.Node>(SessionDir, ref result, DbTable.NodePanelKeys);
            _manager.GetInnerDictionary<int, Objects.Node, Objects.Node>(SessionDir, ref result, DbTable.NodeWallKeys);
            return result;
        }

        public void SaveModelPoints(Dictionary<int, BaseObject> coll, string SessionDir)
        {
            // Rows are described with the ModelPoint type even though the dictionary values are
            // typed as BaseObject.
            var t = typeof(Objects.Analyses.ModelPoint);
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.ModelPoint, t, false, SessionDir);
        }
        public Dictionary<int, BaseObject> LoadModelPoints(string SessionDir)
        {
           Dictionary<int, BaseObject> result = null;
            // Records are read as ModelPoint and stored under the BaseObject value type of the
            // returned dictionary.
            _manager.GetDictionary<int, BaseObject, ModelPoint>(SessionDir, ref result, DbTable.ModelPoint, "Key");
            return result;
        }

        public void SaveSeismicCriteria(SortedList<int, SeismicCriteria> seismicCriterias, string sessionDir)
        {
            // Only the values are written; LoadSeismicCriteria rebuilds the sorted-list keys from
            // each record's "Key" column.
            _manager.SaveListOnCSV(seismicCriterias.Values.ToList(), DbTable.SeismicCriteria, sessionDir);
        }
        public SortedList<int, SeismicCriteria> LoadSeismicCriteria(string SessionDir)
        {
            return _manager.GetSortedList<SeismicCriteria>(SessionDir, DbTable.SeismicCriteria, "Key");
        }

        /// <summary>
        /// Parent records go to one table, and all of their items, flattened across parents, go to
        /// a second. Each item carries SeismicVulnerabilityKey, so the load can put it back under
        /// its parent.
        /// </summary>
        public void SaveSeismicVulnerability(SortedList<int, SeismicVulnerability> seismicVulnerability, string sessionDir)
        {
            _manager.SaveListOnCSV(seismicVulnerability.Values.ToList(), DbTable.SeismicVulnerability, sessionDir);
            List<SeismicVulnerabilityItem> items = new List<SeismicVulnerabilityItem>();
            // Raccolgo tutti item in una unica lista
            foreach (SeismicVulnerability svv in seismicVulnerability.Values)
            {
                foreach (SeismicVulnerabilityItem svi in svv.SeismicVulnerabilityItems.Values)
                {
                    items.Add(svi);
                }
            }

            // La salvo direttamente per entity SeismicVulnerabilityItem
            _manager.SaveListOnCSV(items, DbTable.SeismicVulnerabilityItem, sessionDir);
        }
        public SortedList<int, SeismicVulnerability> LoadSeismicVulnerability(string SessionDir)
        {
            var vulnerabilities = _manager.GetSortedList<SeismicVulnerability>(SessionDir, DbTable.SeismicVulnerability, "Key");
            // Carico le tabelle relative ai seismicVulnerabilityItem per effettuare la corretta distribuzione nella classe
            if (vulnerabilities.Count() > 0)
            {
                var items = _manager.GetList<SeismicVulnerabilityItem>(SessionDir, DbTable.SeismicVulnerabilityItem);
                foreach (SeismicVulnerabilityItem svi in items)
                {
                    vulnerabilities[svi.SeismicVulnerabilityKey].SeismicVulnerabilityItems.Add(svi.Key, svi);
                }
            }
            return vulnerabilities;
        }

        public void SaveGeometryFrames(Dictionary<int, GeometryFrame> coll, string SessionDir)
        {
            var t = typeof(GeometryFrame);
            // The frame dictionary goes to the main table and then to three key tables; segments
            // are flattened separately below.
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.GeometryFrame, t, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.GeometryFrameRigidLinkKeys, t, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.GeometryFrameFrameKeys, t, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.GeometryFrameJointKeys, t, false, SessionDir);

            List<FrameSegment> pp = new List<FrameSegment>();
            foreach (GeometryFrame gf in coll.Values)
            {
                foreach (FrameSegment f in gf.FrameSegments.Collection.Values)
                {
                    // Stamps each segment with its frame's key before saving, because the
                    // FrameSegment table is flat and LoadGeometryFrames uses ParentKey to put each
                    // segment back in its frame. This changes the segments in the live model as
                    // well.
                    f.ParentKey = gf.Key;
                    pp.Add(f);
                }
            }
            _manager.SaveListOnCSV(pp, DbTable.FrameSegment, SessionDir);
        }
        public Dictionary<int, GeometryFrame> LoadGeometryFrames(string SessionDir)
        {
            Dictionary<int, Objects.GeometryFrame> result = null;
            // Same read order as nodes: the base table first, then the three key tables into the
            // same dictionary, then the segments.
            _manager.GetDictionary<int, Objects.GeometryFrame, Objects.GeometryFrame>(SessionDir, ref result, DbTable.GeometryFrame, "Key");
            _manager.GetInnerDictionary<int, Objects.GeometryFrame, Objects.GeometryFrame>(SessionDir, ref result, DbTable.GeometryFrameRigidLinkKeys);
            _manager.GetInnerDictionary<int, Objects.GeometryFrame, Objects.GeometryFrame>(SessionDir, ref result, DbTable.GeometryFrameFrameKeys);
            _manager.GetInnerDictionary<int, Objects.GeometryFrame, Objects.GeometryFrame>(SessionDir, ref result, DbTable.GeometryFrameJointKeys);

            var pp = _manager.GetList<FrameSegment>(SessionDir, DbTable.FrameSegment);
            foreach(FrameSegment f in pp)
            {
                // Finds the owning frame by ParentKey; TryAdd skips a segment whose key is already
                // in that frame's collection.
                result[f.ParentKey].GetAs<GeometryFrame>().FrameSegments.Collection.TryAdd(f.Key, f);
            }
            return result;
        }

        public void SaveFrames(Dictionary<int, Frame> coll, string SessionDir)
        {
            var t = typeof(Frame);
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.Frame, t, false, SessionDir);
          
            //ORA CREO LE LISTE DA SALVARE DIRETTAMENTE IN FORMATO DB! CON KEY, VALUE (NON PIù STRINGHE CON ; )
            List<FrameSectionTemplateKeyDBclass> sFKtpl = new List<FrameSectionTemplateKeyDBclass>();
            List<FrameSectionKeyDBclass> sFKall = new List<FrameSectionKeyDBclass>();

            foreach (Frame f in coll.Values)
            {
                // One template row per frame, with Key always 0 and ParentKey set to the frame
                // key; LoadFrames ignores Key and uses ParentKey to set SectionTemplateKey.
                sFKtpl.Add(new FrameSectionTemplateKeyDBclass
                {
                    Key = 0,
                    ParentKey = f.Key,
                    Value = f.SectionTemplateKey
                });

                

                if (f.SectionKeys != null)
                {
                    // Key stores the index c in SectionKeys. For example, frame 12 with
                    // SectionKeys [7, 7, 9] gives rows (Key 0, ParentKey 12, Value 7), (1, 12, 7)
                    // and (2, 12, 9). Frames whose SectionKeys is null write no rows.
                    for (int c = 0; c < f.SectionKeys.Count(); c++)
                    {
                        sFKall.Add(new FrameSectionKeyDBclass
                        {
                            Key = c,
                            ParentKey = f.Key,
                            Value = f.SectionKeys[c]
                        });
                    }
                }
            }
            // With no frames neither key table is written at all, because the save call is
            // skipped.
            if (sFKtpl.Count > 0)
            {
                _manager.SaveListOnCSV(sFKtpl, "dbo.Frame_SectionTemplateKeys", SessionDir);
            }
            if (sFKall.Count > 0)
            {
                _manager.SaveListOnCSV(sFKall, "dbo.Frame_SectionKeys", SessionDir);
            }

            // Frame afference data is saved to the AfferenceMatrixItem table, the same table
            // SaveSlabs targets.
            SaveAfferenceMatrix<Frame>(coll, SessionDir,DbTable.AfferenceMatrixItem);
        }
        public Dictionary<int, Frame> LoadFrames(string SessionDir, List<AfferenceMatrixItem> AffMatrixItems)
        {
            Dictionary<int, Frame> frames = null;
            _manager.GetDictionary<int, Frame, Frame>(SessionDir, ref frames, DbTable.Frame, "Key");
            // These table names are literal strings that must match the ones used in SaveFrames;
            // changing either side breaks the round trip.
            var sfkeys = _manager.GetList<FrameSectionKeyDBclass>(SessionDir, "dbo.Frame_SectionKeys");
            var sftplkeys = _manager.GetList<FrameSectionTemplateKeyDBclass>(SessionDir, "dbo.Frame_SectionTemplateKeys");

            // Key rows are applied only after the frames are loaded; a row whose ParentKey is not
            // a loaded frame is skipped.
            if (sfkeys != null && frames!= null)
            {
                for (int c = 0; c < sfkeys.Count(); c++)
                {
                    int fKey = sfkeys[c].ParentKey; int sKey = sfkeys[c].Key; int mKey = sfkeys[c].Value;
                    if (frames.ContainsKey(fKey))
                    {
                        // A frame whose SectionKeys is null gets a list of NSections zeros, and
                        // then each row writes its Value at index Key. For example, NSections 3
                        // with rows (0, 12, 7) and (2, 12, 9) gives [7, 0, 9]. Key must be below
                        // NSections or the list indexer throws.
                        if (frames[fKey].GetAs<Frame>().SectionKeys == null) { frames[fKey].GetAs<Frame>().SectionKeys = new List<int>(Enumerable.Repeat(0, frames[fKey].GetAs<Frame>().NSections)); }
                        frames[fKey].GetAs<Frame>().SectionKeys[sKey] = mKey;
                    }
                }
            }
            if (sftplkeys != null && frames != null)
            {
                for (int c = 0; c < sftplkeys.Count(); c++)
                {
                    int fKey = sftplkeys[c].ParentKey; int k = sftplkeys[c].Key; int val = sftplkeys[c].Value;
                    // The last template row for a frame sets its SectionTemplateKey; SaveFrames
                    // writes one row per frame.
                    if (frames.ContainsKey(fKey)) { frames[fKey].GetAs<Frame>().SectionTemplateKey = val; }
                }
            }
            
            // INIZIALIZZO LA MATRICE DI AFFERENZA 
            InitializeAffMatrix<Frame>(frames, AffMatrixItems);
            return frames;
        }

        public void SaveLoadElements(Dictionary<int, LoadElement> coll, string SessionDir)
        { 
            // Splits the mixed collection by runtime type into one list per table, so an element
            // that matches none of the four types is not saved. AsParallel without AsOrdered does
            // not keep the original order, so rows may come out in any order.
            var areaLoadElements = coll.Values.AsParallel().Where(x => x is AreaLoadElement).Cast<AreaLoadElement>().Select(x => x as AreaLoadElement).ToList();
            _manager.SaveListOnCSV(areaLoadElements, DbTable.AreaLoadElement, SessionDir);

            var vaultLoadElements = coll.Values.AsParallel().Where(x => x is VaultLoadElement).Cast<VaultLoadElement>().Select(x => x as VaultLoadElement).ToList();
            _manager.SaveListOnCSV(vaultLoadElements, DbTable.VaultLoadElement, SessionDir);

            var lineLoadElements = coll.Values.AsParallel().Where(x => x is LineLoadElement).Cast<LineLoadElement>().Select(x => x as LineLoadElement).ToList();
            _manager.SaveListOnCSV(lineLoadElements, DbTable.LineLoadElement, SessionDir);

            var pointLoadElements = coll.Values.AsParallel().Where(x => x is PointLoadElement).Cast<PointLoadElement>().Select(x => x as PointLoadElement).ToList();
            _manager.SaveListOnCSV(pointLoadElements, DbTable.PointLoadElement, SessionDir);
        }
        public Dictionary<int, LoadElement> LoadLoadElements(string SessionDir)
        {
            // Rebuilds one dictionary from the four per-type tables in the order area, vault,
            // line, point. TryAdd keeps the first element for a key, so when two tables share a
            // key the earlier table wins.
            var result = new Dictionary<int, LoadElement>();

            var areaLoadElements = _manager.GetList<AreaLoadElement>(SessionDir, DbTable.AreaLoadElement);
            foreach (AreaLoadElement al in areaLoadElements)
            {
                result.TryAdd(al.Key, al);
            }

            var vaultLoadElements = _manager.GetList<VaultLoadElement>(SessionDir, DbTable.VaultLoadElement);
            foreach (VaultLoadElement vl in vaultLoadElements)
            {
                result.TryAdd(vl.Key, vl);
            }
            

            var lineLoadElements = _manager.GetList<LineLoadElement>(SessionDir, DbTable.LineLoadElement);
            foreach (LineLoadElement al in lineLoadElements)
            {
                result.TryAdd(al.Key, al);
            }
            var pointLoadElements = _manager.GetList<PointLoadElement>(SessionDir, DbTable.PointLoadElement);
            foreach (PointLoadElement al in pointLoadElements)
            {
                result.TryAdd(al.Key, al);
            }
          return result;
          
        }

        public void SaveSlabs(Dictionary<int, Slab> coll, string SessionDir)
        {
            var t = typeof(Slab);
            // The slab rows and two node-key tables are written from the same dictionary, and then
            // the afference data.
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.Slab, t, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.SlabNodeKeys, t, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, DbTable.SlabNodeCKeys, t, false, SessionDir);

            // SALVO LE MATRICI DI AFFERENZA
            SaveAfferenceMatrix<Slab>(coll, SessionDir,DbTable.AfferenceMatrixItem);
        }
        public Dictionary<int, Slab> LoadSlabs(string SessionDir, List<AfferenceMatrixItem> AffMatrixItems)
        {
            Dictionary<int, Slab> slabs = null;
            _manager.GetDictionary<int, Slab, Slab>(SessionDir, ref slabs, DbTable.Slab, "Key");
            
            // The key tables and the afference matrix are handled only when at least one slab
            // loaded; otherwise the slabs are returned as read.
            if (slabs.Count()> 0)
            {
                var slabnodeskeys = _manager.GetList<SlabNodeKeys>(SessionDir, DbTable.SlabNodeKeys);
                var slabnodesCkeys = _manager.GetList<SlabNodeCKeys>(SessionDir, DbTable.SlabNodeCKeys);

                foreach (Slab slab in slabs.Values)
                {
                    // Both key lists are read once above and passed with each slab to the helpers
                    // that set NodeKeys and NodeCKeys.
                    slab.NodeKeys = GetSlabNodeKeys(slabnodeskeys, slab);
                    slab.NodeCKeys = GetSlabNodeCKeys(slabnodesCkeys, slab);
                }
                // INIZIALIZZO LA MATRICE DI AFFERENZA 
               InitializeAffMatrix<Slab>(slabs, AffMatrixItems);
            }
            return slabs;
        }
    }
}
