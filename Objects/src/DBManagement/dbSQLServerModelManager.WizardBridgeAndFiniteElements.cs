/*
 * Reads and writes the bridge wizard data and the finite-element collections (vertices, quads,
 * solids, NodeC) through `_manager`, with every table located by the session directory.
 * LoadWizardBridge reads many bridge tables and builds one ordered DataList on the model
 * singleton's WizardData: definition, left abutment, spans and piers in turn, right abutment,
 * elevations and backfill. Each Save method writes one collection to a main table and several
 * sub-tables, then to the shared afference matrix table. Each Load method reads the main table
 * first and then fills the sub-tables into the same dictionary. It then applies the caller's
 * afference matrix items; quads also receive springs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Objects;
using Objects.ComputationalElements;
using UtilityLibrary;

namespace DBManagement
{
    public partial class dbSQLServerModelManager
    {
        /// <summary>
        /// Load Wizard Bridge
        /// </summary>
        /// <param name="SessionDir">Session Directory</param>
        /// <returns>Wizard Bridge</returns>
        public ModelLibrary.Wizard.WizardBridge LoadWizardBridge(string SessionDir)
        {
            // Returns null when the model singleton is not a bridge, and in that case reads no
            // table. The `WizardData` instance is reused when it already exists, so callers
            // holding that object see the reloaded contents.
            if (!ModelLibrary.Model.GetIstance().IsBridge)
            {
                return null;
            }
            if (ModelLibrary.Model.GetIstance().WizardData == null)
                ModelLibrary.Model.GetIstance().WizardData = new ModelLibrary.Wizard.WizardBridge();
            ModelLibrary.Wizard.WizardBridge WizBridge = ModelLibrary.Model.GetIstance().WizardData as ModelLibrary.Wizard.WizardBridge;
            // Clearing first means a repeated load rebuilds the list instead of appending a second
            // copy of every item after the first.
            WizBridge.DataList.Clear();

            // Every table is read in full before any assembly starts. The sorted lists are keyed
            // by the "Key" column, so their `Values` come out in ascending key order when they are
            // handed to the definition.
            List<ModelLibrary.Wizard.Bridge.BridgeDefinition> wn = _manager.GetList<ModelLibrary.Wizard.Bridge.BridgeDefinition>(SessionDir, "dbo.BridgeDefinition");
            SortedList<int, ModelLibrary.Wizard.Bridge.Corsia> corsiaList = _manager.GetSortedList<ModelLibrary.Wizard.Bridge.Corsia>(SessionDir, "dbo.Corsia", "Key");
            SortedList<int, ModelLibrary.Wizard.Bridge.Binary> binList = _manager.GetSortedList<ModelLibrary.Wizard.Bridge.Binary>(SessionDir, "dbo.Binary", "Key");
            SortedList<int, ModelLibrary.Wizard.Bridge.BridgeTrunk> trunksList = _manager.GetSortedList<ModelLibrary.Wizard.Bridge.BridgeTrunk>(SessionDir, "dbo.BridgeTrunk", "Key");
            SortedList<int, ModelLibrary.Wizard.Bridge.BridgeZlevel> zlevelList = _manager.GetSortedList<ModelLibrary.Wizard.Bridge.BridgeZlevel>(SessionDir, "dbo.BridgeZlevel", "Key");
            List<ModelLibrary.Wizard.Bridge.Abutment> abutmentList = _manager.GetList<ModelLibrary.Wizard.Bridge.Abutment>(SessionDir, "dbo.Abutment");
            List<ModelLibrary.Wizard.Bridge.Pier> pierList = _manager.GetList<ModelLibrary.Wizard.Bridge.Pier>(SessionDir, "dbo.Pile");
            List<ModelLibrary.Wizard.Bridge.Span> spanList = _manager.GetList<ModelLibrary.Wizard.Bridge.Span>(SessionDir, "dbo.Span");
            List<ModelLibrary.Wizard.Bridge.Elevation> elevationList = _manager.GetList<ModelLibrary.Wizard.Bridge.Elevation>(SessionDir, "dbo.ElevationData");
            List<ModelLibrary.Wizard.Bridge.BridgeGeoData> bridgeGeoDataList = _manager.GetList<ModelLibrary.Wizard.Bridge.BridgeGeoData>(SessionDir, "dbo.BridgeGeoData");
            List<ModelLibrary.Wizard.Bridge.Elevations> elevationsList = _manager.GetList<ModelLibrary.Wizard.Bridge.Elevations>(SessionDir, "dbo.Elevations");
            List<ModelLibrary.Wizard.Bridge.BackFill> backFillList = _manager.GetList<ModelLibrary.Wizard.Bridge.BackFill>(SessionDir, "dbo.BackFill");
            
            // Only the first BridgeDefinition row is used. Corsia and binary lists are attached
            // only when they have rows; otherwise the item keeps whatever its own lists held.
            if (wn != null && wn.Count() > 0)
            {
                ModelLibrary.Wizard.Bridge.BridgeDefinition item = wn.First();
                if (corsiaList != null && corsiaList.Count() > 0)
                    item.wn = corsiaList.Values.ToList();
                if (binList != null && binList.Count() > 0)
                    item.Binaries = binList.Values.ToList();
                // When the trunk table has no rows, a default BridgeTrunk is stored under its own
                // Key, so `Trunks` always holds at least one entry.
                if (trunksList.Count() == 0)
                {
                    ModelLibrary.Wizard.Bridge.BridgeTrunk bo = new ModelLibrary.Wizard.Bridge.BridgeTrunk();
                    trunksList.Add(bo.Key, bo);
                }
                item.Trunks = trunksList;
                // With no stored z-levels, the definition builds its own through `setZlevel`;
                // otherwise the loaded sorted list is assigned as it is.
                if (zlevelList.Count() == 0)
                    item.setZlevel();
                else
                  item.zLevels = zlevelList;
                WizBridge.DataList.Add(item);
            }
            // The left abutment is added only when exactly two abutment rows exist and exactly one
            // of them is Sinistra. Adding it here places it after the definition and before the
            // first span.
            if (abutmentList != null && abutmentList.Count == 2)
            {
                IEnumerable<ModelLibrary.Wizard.Bridge.Abutment> source = abutmentList.Cast<ModelLibrary.Wizard.Bridge.Abutment>().Where(x => x.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra);
                if (source.Count() == 1)
                    WizBridge.DataList.Add(source.First());
            }
            // Spans and piers are interleaved by key: span keys are even from 2 and pier keys are
            // odd from 3. For index 0 the loop looks for span 2 and then pier 3; for index 1 it
            // looks for span 4 and pier 5. With three spans the order is span 2, pier 3, span 4,
            // pier 5, span 6, pier 7.
            if (pierList != null && spanList!=null)
            {
                int pierCount = pierList.Count();
                int spanCount = spanList.Count();
                // The loop runs once per span row, so a pier is looked up only up to key 3 + 2 *
                // (spanCount - 1). A pier row with a higher key is never added.
                for (int index = 0; index < spanCount; ++index)
                {
                    IEnumerable<ModelLibrary.Wizard.Bridge.Span> matchingSpans = spanList.Where(x => x.Key == 2 + 2 * index);
                    // A key matched by no row, or by more than one row, adds nothing, so a
                    // duplicate key drops that span entirely rather than picking one row.
                    if (matchingSpans.Count() == 1 )
                    {                    
                        WizBridge.DataList.Add(matchingSpans.First());                    
                    }
                    // With no pier rows, only spans are added. The key lookups for piers are
                    // skipped.
                    if (pierCount > 0)
                    {
                        IEnumerable<ModelLibrary.Wizard.Bridge.Pier> source = pierList.Where(x => x.Key == 3 + 2 * index);
                        if (source.Count() == 1)
                        {
                            WizBridge.DataList.Add(source.First());                        
                        }
                    }
                }
            }
            // The right abutment goes after all spans and piers, under the same rule: two abutment
            // rows with exactly one of them Destra.
            if (abutmentList != null && abutmentList.Count == 2)
            {
                IEnumerable<ModelLibrary.Wizard.Bridge.Abutment> source = abutmentList.Cast<ModelLibrary.Wizard.Bridge.Abutment>().Where(x => x.AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra);
                if (source.Count() == 1)
                    WizBridge.DataList.Add(source.First());
            }
            // The first Elevations row receives every elevation point sorted by ascending X. It
            // also receives the first three BridgeGeoData rows, in list order, as Layer1 to
            // Layer3, so this branch needs at least three geo data rows.
            if (elevationsList != null && elevationsList.Count > 0)
            {
                ModelLibrary.Wizard.Bridge.Elevations elevations = elevationsList.First();
                elevations.elevations = elevationList.OrderBy(x => x.X).ToList();
                elevations.Layer1 = bridgeGeoDataList[0];
                elevations.Layer2 = bridgeGeoDataList[1];
                elevations.Layer3 = bridgeGeoDataList[2];
                WizBridge.DataList.Add(elevations);
            }
            // Only the first backfill row is used, and it becomes the last item in DataList.
            if (backFillList != null && backFillList.Count > 0)
            {
                ModelLibrary.Wizard.Bridge.BackFill backFill = backFillList.First();                
                WizBridge.DataList.Add(backFill);
            }
            // The schema combination list is replaced wholesale by the stored rows, not merged
            // with earlier contents.
            WizBridge.SchemaCombinationDataList =   _manager.GetList<ModelLibrary.Wizard.Bridge.SchemaCombinationDefinitionData>(SessionDir, "dbo.SchemaCombinationDefinitionData");
            // Clearing these locals leaves the objects already placed in DataList, or assigned to
            // the definition, untouched.
            wn = null;
            corsiaList = null;
            binList = null;
            abutmentList = null;
            pierList = null;
            spanList = null;
            elevationList = null;
            bridgeGeoDataList = null;
            elevationsList = null;
            backFillList = null;
            return WizBridge;
        }

        /// <summary>
        /// Save vertexs
        /// </summary>
        /// <param name="coll">Vertex collection</param>
        /// <param name="SessionDir">Session directory</param>
        public void SaveVertexs(Dictionary<int, Vertex> coll, string SessionDir)
        {
            // The same vertex collection and type are passed for the main table and for each of
            // the six interface tables, three plain and three MF. `LoadVertexes` reads these same
            // table names back.
            Type type = typeof(Vertex);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Vertex", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.VertexInterfaces1", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.VertexInterfaces2", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.VertexInterfaces3", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.VertexInterfacesMF1", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.VertexInterfacesMF2", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.VertexInterfacesMF3", type, false, SessionDir);
            // The afference matrix goes to the single "dbo.AfferenceMatrixItem" table, the same
            // table name used by the quad, solid and NodeC saves.
            SaveAfferenceMatrix(coll, SessionDir, "dbo.AfferenceMatrixItem");
        }

        /// <summary>
        /// Load vertexes
        /// </summary>
        /// <param name="SessionDir">Session directory</param>
        /// <param name="AffMatrixItems">Afference matrix list</param>
        /// <returns>Vertex collection</returns>
        public Dictionary<int, Vertex> LoadVertexes(string SessionDir, List<AfferenceMatrixItem> AffMatrixItems)
        {
            // The `ref` argument lets `_manager` fill this instance from the main table, keyed by
            // the "Key" column. When that table yields no entries, the interface tables and the
            // afference matrix are skipped and an empty dictionary is returned.
            Dictionary<int, Vertex> coll = new Dictionary<int, Vertex>();
            _manager.GetDictionary<int, Vertex, Vertex>(SessionDir, ref coll, "dbo.Vertex", "Key");
            if (coll.Count > 0)
            {
                _manager.GetInnerDictionary<int, Vertex, Vertex>(SessionDir, ref coll, "dbo.VertexInterfaces1");
                _manager.GetInnerDictionary<int, Vertex, Vertex>(SessionDir, ref coll, "dbo.VertexInterfaces2");
                _manager.GetInnerDictionary<int, Vertex, Vertex>(SessionDir, ref coll, "dbo.VertexInterfaces3");
                _manager.GetInnerDictionary<int, Vertex, Vertex>(SessionDir, ref coll, "dbo.VertexInterfacesMF1");
                _manager.GetInnerDictionary<int, Vertex, Vertex>(SessionDir, ref coll, "dbo.VertexInterfacesMF2");
                _manager.GetInnerDictionary<int, Vertex, Vertex>(SessionDir, ref coll, "dbo.VertexInterfacesMF3");
                // The afference matrix items come from the caller's list; this method does not
                // read them from the session again.
                InitializeAffMatrix(coll, AffMatrixItems);
            }
            return coll;
        }

        /// <summary>
        /// Save quads
        /// </summary>
        /// <param name="coll">Quad collection</param>
        /// <param name="SessionDir">Session directory</param>
        public void SaveQuads(Dictionary<int, Quad> coll, string SessionDir)
        {
            Type type = typeof(Quad);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Quad", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.QuadInterfaces1", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.QuadInterfaces2", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.QuadInterfaces3", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.QuadInterfaces4", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.QuadInterfaces5", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.QuadInterfaces6", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.QuadInterfacesMF1", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.QuadInterfacesMF2", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.QuadInterfacesMF3", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.QuadInterfacesMF4", type, false, SessionDir);
            // One spring per quad is gathered through GetSpring, in dictionary enumeration order,
            // and saved through SaveSprings. The afference matrix is written afterwards.
            List<Spring> springList = new List<Spring>();
            foreach (Spring spring in coll.Select(x => x.Value.GetSpring()))
                springList.Add(spring);

            SaveSprings(SessionDir, springList);
            SaveAfferenceMatrix(coll, SessionDir, "dbo.AfferenceMatrixItem");
        }

        /// <summary>
        /// Load quads
        /// </summary>
        /// <param name="SessionDir">Session directory</param>
        /// <param name="springs">Spring list</param>
        /// <param name="ListaDT_Springs">Springs datatable list</param>
        /// <param name="AffMatrixItems">Afference matrix</param>
        /// <returns>Quad collection</returns>
        public Dictionary<int, Quad> LoadQuads(string SessionDir, List<Spring> springs, List<DataTable> ListaDT_Springs, List<AfferenceMatrixItem> AffMatrixItems)
        {
            // Load order is the main table, then the ten interface tables, then the afference
            // matrix, then the spring data tables when given. `SetSpringsToQuads` runs last, so
            // its assignments are the final Spring values for the quads it matches.
            Dictionary<int, Quad> coll = new Dictionary<int, Quad>();
            _manager.GetDictionary<int, Quad, Quad>(SessionDir, ref coll, "dbo.Quad", "Key");
            if (coll.Count() > 0)
            {
                _manager.GetInnerDictionary<int, Quad, Quad>(SessionDir, ref coll, "dbo.QuadInterfaces1");
                _manager.GetInnerDictionary<int, Quad, Quad>(SessionDir, ref coll, "dbo.QuadInterfaces2");
                _manager.GetInnerDictionary<int, Quad, Quad>(SessionDir, ref coll, "dbo.QuadInterfaces3");
                _manager.GetInnerDictionary<int, Quad, Quad>(SessionDir, ref coll, "dbo.QuadInterfaces4");
                _manager.GetInnerDictionary<int, Quad, Quad>(SessionDir, ref coll, "dbo.QuadInterfaces5");
                _manager.GetInnerDictionary<int, Quad, Quad>(SessionDir, ref coll, "dbo.QuadInterfaces6");
                _manager.GetInnerDictionary<int, Quad, Quad>(SessionDir, ref coll, "dbo.QuadInterfacesMF1");
                _manager.GetInnerDictionary<int, Quad, Quad>(SessionDir, ref coll, "dbo.QuadInterfacesMF2");
                _manager.GetInnerDictionary<int, Quad, Quad>(SessionDir, ref coll, "dbo.QuadInterfacesMF3");
                _manager.GetInnerDictionary<int, Quad, Quad>(SessionDir, ref coll, "dbo.QuadInterfacesMF4");
                InitializeAffMatrix(coll, AffMatrixItems);
                if(ListaDT_Springs!=null)
                   _manager.SetSprings<Quad>(coll, ListaDT_Springs, UtilityLibrary.Tipi.ElementTypeEnum.Quad, SessionDir);
                SetSpringsToQuads(springs, coll);
            }
            return coll;
        }

        /// <summary>
        /// Set springs to quads
        /// </summary>
        /// <param name="springs">Spring list</param>
        /// <param name="coll">Quads collection</param>
        private void SetSpringsToQuads(List<Spring> springs, Dictionary<int, Quad> coll)
        {
            // Returns without change when there are no quads or no springs. Only springs whose
            // ParentType is Quad are considered.
            if (coll.Count == 0)
                return;
            if (springs == null || springs.Count == 0)
                return;
            foreach (var spring in springs.Where(x => x.ParentType == UtilityLibrary.Tipi.ElementTypeEnum.Quad))
            {
                int parentKey = spring.ParentKey;
                // A spring whose ParentKey names no loaded quad is ignored. When two springs share
                // a parent key, the later one in the list wins.
                if (coll.ContainsKey(parentKey))
                    coll[parentKey].Spring = spring;
            }
        }

        /// <summary>
        /// Save solids
        /// </summary>
        /// <param name="coll">Solid collection</param>
        /// <param name="SessionDir">Session directory</param>
        public void SaveSolids(Dictionary<int, Solid> coll, string SessionDir)
        {   
            // The main table and the lower and upper node-key tables come first. Six interface
            // tables and six MF interface tables follow, then the afference matrix.
            Type type = typeof(Solid);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Solid", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidNodeKeysInf", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidNodeKeysSup", type, false, SessionDir);

            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfaces1", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfaces2", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfaces3", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfaces4", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfaces5", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfaces6", type, false, SessionDir);

            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfacesMF1", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfacesMF2", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfacesMF3", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfacesMF4", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfacesMF5", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SolidInterfacesMF6", type, false, SessionDir);
            SaveAfferenceMatrix(coll, SessionDir, "dbo.AfferenceMatrixItem");
        }

        /// <summary>
        /// Load solids
        /// </summary>
        /// <param name="SessionDir">Session directory</param>
        /// <param name="AffMatrixItems">Afference matrix list</param>
        /// <returns>Solid collection</returns>
        public Dictionary<int, Solid> LoadSolids(string SessionDir, List<AfferenceMatrixItem> AffMatrixItems)
        {
            // Unlike the vertex and quad loads, the afference matrix is applied before the node
            // keys and interface tables are read. Those later steps run only when the main table
            // produced solids.
            Dictionary<int, Solid> coll = new Dictionary<int, Solid>();
            _manager.GetDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.Solid", "Key");
            if (coll.Count() > 0)
            {
                InitializeAffMatrix(coll, AffMatrixItems);
                // Both node-key tables are read once in full and then filtered per solid, instead
                // of being queried once for each solid.
                List<SolidNodeKeysInfDBclass> SolidNodeKeysInfDBclassList = _manager.GetList<SolidNodeKeysInfDBclass>(SessionDir, "dbo.SolidNodeKeysInf");
                List<SolidNodeKeysSupDBclass> SolidNodeKeysSupDBclassList = _manager.GetList<SolidNodeKeysSupDBclass>(SessionDir, "dbo.SolidNodeKeysSup");
                foreach (Solid bo in coll.Values)
                {
                    // Each solid's lower and upper key lists are rebuilt from the rows whose
                    // ParentKey equals its Key. A solid with no rows gets null, not an empty list.
                    bo.NodeKeysInf = GetSolidNodeKeysInf(SolidNodeKeysInfDBclassList, bo);
                    bo.NodeKeysSup = GetSolidNodeKeysSup(SolidNodeKeysSupDBclassList, bo);
                }

                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfaces1");
                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfaces2");
                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfaces3");
                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfaces4");
                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfaces5");
                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfaces6");

                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfacesMF1");
                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfacesMF2");
                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfacesMF3");
                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfacesMF4");
                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfacesMF5");
                _manager.GetInnerDictionary<int, Solid, Solid>(SessionDir, ref coll, "dbo.SolidInterfacesMF6");
            }
            return coll;
        }

        /// <summary>
        /// Get solid nodes key INF
        /// </summary>
        /// <param name="list">List of Solid nodes key INF DB classes</param>
        /// <param name="bo">Base object</param>
        /// <returns>List of node keys</returns>
        private List<int> GetSolidNodeKeysInf(List<SolidNodeKeysInfDBclass> list, BaseObject bo)
        {
            // Rows are filtered by the object's Key, ordered by their own row Key, and projected
            // to Value. For rows (ParentKey 5, Key 2, Value 40), (5, 1, 17) and (6, 1, 9), solid 5
            // gets [17, 40]. The query is deferred, so it runs once for Count and again for
            // ToList.
            IEnumerable<int> ints = (from x in list
                                     where x.ParentKey == bo.Key
                                     orderby x.Key
                                     select x.Value);
            if (ints.Count() > 0)
                return ints.ToList();
            else
                return null;
        }

        /// <summary>
        /// Get solid nodes key SUP
        /// </summary>
        /// <param name="list">List of Solid nodes key SUP DB classes</param>
        /// <param name="bo">Base Object</param>
        /// <returns>List of node keys</returns>
        private List<int> GetSolidNodeKeysSup(List<SolidNodeKeysSupDBclass> list, BaseObject bo)
        {
            // Same rule as the lower keys: ParentKey match, ordered by row Key, Value projected,
            // null when nothing matches. Rows (ParentKey 3, Key 1, Value 8) and (3, 0, 2) give
            // solid 3 the list [2, 8].
            IEnumerable<int> ints = (from x in list
                                     where x.ParentKey == bo.Key
                                     orderby x.Key
                                     select x.Value);
            if (ints.Count() > 0)
                return ints.ToList();
            else
                return null;
        }
    
        /// <summary>
        /// Save node C
        /// </summary>
        /// <param name="coll">NodeC collection</param>
        /// <param name="SessionDir">Session directory</param>
        public void SaveNodeC(Dictionary<int, NodeC> coll, string SessionDir)
        {
            // The NodeC collection is written to its main table and to the master and slave
            // element tables, then to the shared afference matrix table.
            Type type = typeof(NodeC);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.NodeC", type, false, SessionDir);

            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.NodeCMasterElements", type, false, SessionDir);

            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.NodeCSlaveElements", type, false, SessionDir);
            SaveAfferenceMatrix(coll, SessionDir, "dbo.AfferenceMatrixItem");
        }

        /// <summary>
        /// Load node C
        /// </summary>
        /// <param name="SessionDir">Session directory</param>
        /// <param name="AffMatrixItems">Afference matrix list</param>
        /// <returns>NodeC collection</returns>
        public Dictionary<int, NodeC> LoadNodeC(string SessionDir, List<AfferenceMatrixItem> AffMatrixItems)
        {
            // Unlike the other loads, there is no count check here. The master and slave tables
            // and the afference matrix are processed even when the main NodeC table yields no
            // entries.
            Dictionary<int, NodeC> coll = new Dictionary<int, NodeC>();
            _manager.GetDictionary<int, NodeC, NodeC>(SessionDir, ref coll, "dbo.NodeC", "Key");
            _manager.GetInnerDictionary<int, NodeC, NodeC>(SessionDir, ref coll, "dbo.NodeCMasterElements");
            _manager.GetInnerDictionary<int, NodeC, NodeC>(SessionDir, ref coll, "dbo.NodeCSlaveElements");
            InitializeAffMatrix(coll, AffMatrixItems);
            return coll;
        }
    }
}
