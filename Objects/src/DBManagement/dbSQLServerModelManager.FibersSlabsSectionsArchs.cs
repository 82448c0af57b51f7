/*
 * Saves and loads the model's fibers, geometry fibers, node boundary conditions, geometry slabs,
 * frame sections, geometry panels, arches and drums, using one or more named tables per object
 * type in a session directory. Each Save method passes a collection to `_manager` once per table
 * name, and the matching Load method reads the main table into a dictionary keyed by "Key", then
 * reads the remaining tables into the same dictionary. Child values are stored as flat rows tagged
 * with ParentKey and Key, and the small helpers here regroup those rows per owner in Key order.
 * Fibers and node boundary conditions also go through the afference-matrix save and initialise
 * steps. Frame sections need extra merging and spring wiring.
 */
using Objects;
using Objects.GeometryElements;
using Objects.Section;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UtilityLibrary;

namespace DBManagement
{
    #region Auxiliary Methods
    public partial class dbSQLServerModelManager
    {
        #region SlabNodeKeys

        /// <summary>
        /// Picks the rows owned by `bo` and returns their Values ordered by row Key, or null when
        /// none match, never an empty array. Example: rows (ParentKey 5, Key 3, Value 40), (5, 1,
        /// 10) and (6, 2, 99) with bo.Key 5 give [10, 40].
        /// </summary>
        private Int32[] GetSlabNodeKeys(List<SlabNodeKeys> list, BaseObject bo)
        {
            IEnumerable<int> ids = list.Where(x => x.ParentKey == bo.Key).OrderBy(x => x.Key).Select(x => x.Value);

            // `ids` is a deferred query, so both the Count check and ToArray run the filter and
            // the sort over the whole list.
            if (ids.Count() > 0)
                return ids.ToArray();
            else
                return null;
        }

        /// <summary>
        /// Works the same way as GetSlabNodeKeys, but for SlabNodeCKeys rows: the owner's Values in
        /// ascending Key order, or null when the owner has none.
        /// </summary>
        private Int32[] GetSlabNodeCKeys(List<SlabNodeCKeys> list, BaseObject bo)
        {
            IEnumerable<int> ids = list.Where(x => x.ParentKey == bo.Key).OrderBy(x => x.Key).Select(x => x.Value);

            if (ids.Count() > 0)
                return ids.ToArray();
            else
                return null;
        }

        #endregion SlabNodeKeys

        #endregion Auxiliary Methods

        #region Obsolete methods

        #region Fiber

        /// <summary>
        /// Passes the same dictionary once for each of five table names, then writes
        /// afference-matrix rows to "dbo.AfferenceMatrixItem". LoadFibers reads these table names
        /// back, so a table name changed here must also change there.
        /// </summary>
        public void SaveFibers(System.Collections.Generic.Dictionary<int, Fiber> coll, string SessionDir)
        {
            System.Type type = typeof(Objects.Fiber);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Fiber", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.FiberInterfaces1", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.FiberInterfaces2", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.FiberInterfaces3", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.FiberInterfaces4", type, false, SessionDir);
            SaveAfferenceMatrix<Fiber>(coll, SessionDir, "dbo.AfferenceMatrixItem");
        }

        /// <summary>
        /// Builds the dictionary from "dbo.Fiber" first, because the interface tables are read into
        /// that existing dictionary through `ref items`. The afference matrix is attached only
        /// after every table has been read.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, Fiber> LoadFibers(string SessionDir, List<AfferenceMatrixItem> AffMatrixItems)
        {
            System.Collections.Generic.Dictionary<int, Fiber> items = null;
            _manager.GetDictionary<int, Fiber, Fiber>(SessionDir, ref items, "dbo.Fiber", "Key");
            _manager.GetInnerDictionary<int, Fiber, Fiber>(SessionDir, ref items, "dbo.FiberInterfaces1");
            _manager.GetInnerDictionary<int, Fiber, Fiber>(SessionDir, ref items, "dbo.FiberInterfaces2");
            _manager.GetInnerDictionary<int, Fiber, Fiber>(SessionDir, ref items, "dbo.FiberInterfaces3");
            _manager.GetInnerDictionary<int, Fiber, Fiber>(SessionDir, ref items, "dbo.FiberInterfaces4");
            // InitializeAffMatrix gets the afference items the caller supplies; this method does
            // not read "dbo.AfferenceMatrixItem" itself.
            InitializeAffMatrix(items, AffMatrixItems);
            return items;
        }

        #endregion Fiber

        #region GeometryFiber

        /// <summary>
        /// Writes geometry fibers to their main table and to a table for their fiber keys.
        /// LoadGeometryFibers reads both tables back in this order.
        /// </summary>
        public void SaveGeometryFibers(System.Collections.Generic.Dictionary<int, GeometryFiber> coll, string SessionDir)
        {
            System.Type type = typeof(Objects.GeometryFiber);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometryFiber", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometryFiberFiberKeys", type, false, SessionDir);
        }

        public System.Collections.Generic.Dictionary<int, GeometryFiber> LoadGeometryFibers(string SessionDir)
        {
            System.Collections.Generic.Dictionary<int, GeometryFiber> items = null;
            // The main table creates the dictionary; the fiber-keys table is then read into those
            // same entries.
            _manager.GetDictionary<int, GeometryFiber, GeometryFiber>(SessionDir, ref items, "dbo.GeometryFiber", "Key");
            _manager.GetInnerDictionary<int, GeometryFiber, GeometryFiber>(SessionDir, ref items, "dbo.GeometryFiberFiberKeys");
            return items;
        }

        #endregion GeometryFiber

        #region NodeBC

        /// <summary>
        /// Node boundary conditions use a single table plus afference-matrix rows in the shared
        /// "dbo.AfferenceMatrixItem" table, which SaveFibers also writes to.
        /// </summary>
        public void SaveNodeBC(System.Collections.Generic.Dictionary<int, NodeBC> coll, string SessionDir)
        {
            System.Type type = typeof(Objects.NodeBC);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.NodeBC", type, false, SessionDir);
            SaveAfferenceMatrix<NodeBC>(coll, SessionDir, "dbo.AfferenceMatrixItem");
        }

        public System.Collections.Generic.Dictionary<int, NodeBC> LoadNodeBC(string SessionDir, List<AfferenceMatrixItem> AffMatrixItems)
        {
            System.Collections.Generic.Dictionary<int, NodeBC> items = null;
            _manager.GetDictionary<int, NodeBC, NodeBC>(SessionDir, ref items, "dbo.NodeBC", "Key");
            InitializeAffMatrix(items, AffMatrixItems);
            return items;
        }

        #endregion NodeBC

        #region GeometrySlab

        /// <summary>
        /// Writes five tables. The node-key and Alfa tables are read back differently: they are
        /// loaded as flat lists and given to each slab one by one, not through GetInnerDictionary.
        /// </summary>
        public void SaveGeometrySlabs(System.Collections.Generic.Dictionary<int, GeometrySlab> coll, string SessionDir)
        {
            System.Type type = typeof(Objects.GeometrySlab);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometrySlab", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometrySlabSlabKeys", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometrySlabLinkKeys", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometrySlabNodeKeys", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometrySlabAlfa", type, false, SessionDir);
        }

        public System.Collections.Generic.Dictionary<int, GeometrySlab> LoadGeometrySlabs(string SessionDir)
        {
            System.Collections.Generic.Dictionary<int, GeometrySlab> items = null;
            _manager.GetDictionary<int, GeometrySlab, GeometrySlab>(SessionDir, ref items, "dbo.GeometrySlab", "Key");
            _manager.GetInnerDictionary<int, GeometrySlab, GeometrySlab>(SessionDir, ref items, "dbo.GeometrySlabSlabKeys");
            _manager.GetInnerDictionary<int, GeometrySlab, GeometrySlab>(SessionDir, ref items, "dbo.GeometrySlabLinkKeys");

            // The node-key and Alfa tables are only read when at least one slab was loaded. With
            // no slabs, the empty dictionary is returned unchanged.
            if (items.Count() > 0)
            {
                List<GeometrySlabNodeKeys> _nodes = _manager.GetList<GeometrySlabNodeKeys>(SessionDir, "dbo.GeometrySlabNodeKeys");
                List<GeometrySlabAlfa> _alfa = _manager.GetList<GeometrySlabAlfa>(SessionDir, "dbo.GeometrySlabAlfa");
                foreach (GeometrySlab itm in items.Values)
                {
                    // Each slab gets its own values ordered by row Key. A slab with no rows gets
                    // null for NodeKeys or Alfa, not an empty list.
                    itm.NodeKeys = this.GetGeometrySlabNodeKeys(_nodes, itm);
                    itm.Alfa = this.GetGeometrySlabAlfa(_alfa, itm);
                }
            }
            return items;
        }

        /// <summary>
        /// Returns the slab's node keys in ascending row Key order, or null when it has none. This
        /// is the same grouping rule as GetSlabNodeKeys, but it returns a List.
        /// </summary>
        private List<Int32> GetGeometrySlabNodeKeys(List<GeometrySlabNodeKeys> list, BaseObject bo)
        {
            IEnumerable<int> ids = list.Where(x => x.ParentKey == bo.Key).OrderBy(x => x.Key).Select(x => x.Value);

            if (ids.Count() > 0)
                return ids.ToList<Int32>();
            else
                return null;
        }

        /// <summary>
        /// Returns the slab's Alfa values in ascending row Key order, or null when none belong to
        /// it.
        /// </summary>
        private List<float> GetGeometrySlabAlfa(List<GeometrySlabAlfa> list, BaseObject bo)
        {
            IEnumerable<float> ids = list.Where(x => x.ParentKey == bo.Key).OrderBy(x => x.Key).Select(x => x.Value);

            if (ids.Count() > 0)
                return ids.ToList<float>();
            else
                return null;
        }

        #endregion GeometrySlab

        #region FrameSection

        /// <summary>
        /// Splits the mixed section dictionary by both FrameSectionType and runtime class, so each
        /// table gets only objects of its own class. A section that is marked Fiber but is neither
        /// a FiberRectangularFrameSection nor a FiberDoubleTFrameSection is not written to any
        /// table here.
        /// </summary>
        public void SaveFrameSections(System.Collections.Generic.Dictionary<int, BaseObject> coll, string SessionDir, Boolean IsLocked)
        {
            List<ElasticFrameSection> _frmList = coll.Where(x => (x.Value as FrameSection).FrameSectionType == UtilityLibrary.Tipi.FrameSectionTypeEnum.Elastic && x.Value is ElasticFrameSection)
                                                     .Select(x => x.Value as ElasticFrameSection).ToList();
            _manager.SaveListOnCSV(_frmList, "dbo.ElasticFrameSection", SessionDir);

            List<PlasticFrameSection> _plsList = coll.Where(x => (x.Value as FrameSection).FrameSectionType == UtilityLibrary.Tipi.FrameSectionTypeEnum.Plastic && x.Value is PlasticFrameSection)
                                                     .Select(x => x.Value as PlasticFrameSection).ToList();
            _manager.SaveListOnCSV(_plsList, "dbo.PlasticFrameSection", SessionDir);
            // Springs are written only when IsLocked is true. Each section kind builds its own
            // fresh spring list, so SaveSprings can be called up to three times per save.
            if (IsLocked)
            {
                List<Spring> springs = new List<Spring>();
                // Plastic sections keep their springs in an array (Springs), while fiber sections
                // keep theirs in a list (FiberX). That is why the three gathering loops differ.
                foreach (Spring[] _springArray in _plsList.Select(x => x.Springs))
                {
                    springs.AddRange(_springArray);
                }
                this.SaveSprings(SessionDir, springs);
            }

            // The `is FiberFrameSection` test adds nothing on top of the subclass test; the
            // subclass test alone decides which fiber table a section goes to.
            List<FiberRectangularFrameSection> _fiberRectList = coll.Where(x => (x.Value as FrameSection).FrameSectionType == UtilityLibrary.Tipi.FrameSectionTypeEnum.Fiber &&
                                                                       x.Value is FiberFrameSection &&
                                                                       x.Value is FiberRectangularFrameSection)
                                                                  .Select(x => x.Value as FiberRectangularFrameSection).ToList();
            _manager.SaveListOnCSV(_fiberRectList, "dbo.FiberFrameSection", SessionDir);
            if (IsLocked)
            {
                List<Spring> springs = new List<Spring>();
                foreach (List<Spring> _springList in _fiberRectList.Select(x => x.FiberX))
                {
                    springs.AddRange(_springList);
                }
                this.SaveSprings(SessionDir, springs);
            }

            List<FiberDoubleTFrameSection> _fiberTList = coll.Where(x => (x.Value as FrameSection).FrameSectionType == UtilityLibrary.Tipi.FrameSectionTypeEnum.Fiber &&
                                                               x.Value is FiberFrameSection &&
                                                               x.Value is FiberDoubleTFrameSection)
                                                          .Select(x => x.Value as FiberDoubleTFrameSection).ToList();
            _manager.SaveListOnCSV(_fiberTList, "dbo.FiberDoubleTFrameSection", SessionDir);
            if (IsLocked)
            {
                List<Spring> springs = new List<Spring>();
                foreach (List<Spring> _springList in _fiberTList.Select(x => x.FiberX))
                {
                    springs.AddRange(_springList);
                }
                this.SaveSprings(SessionDir, springs);
            }
        }

        /// <summary>
        /// Merges four section tables into one dictionary that starts with the elastic sections.
        /// Fiber sections then get their springs from two possible sources: the spring DataTables,
        /// when ListaDT_Springs is given, and the `springs` list, which is applied last.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, BaseObject> LoadFrameSections(string SessionDir, List<Spring> springs, List<DataTable> ListaDT_Springs)
        {
            System.Collections.Generic.Dictionary<int, BaseObject> items = null;
            _manager.GetDictionary<int, BaseObject, ElasticFrameSection>(SessionDir, ref items, "dbo.ElasticFrameSection", "Key");

            System.Collections.Generic.Dictionary<int, BaseObject> items1 = null;
            _manager.GetDictionary<int, BaseObject, PlasticFrameSection>(SessionDir, ref items1, "dbo.PlasticFrameSection", "Key");
            if (items1 != null && items1.Count > 0)
                foreach (KeyValuePair<int, BaseObject> kp in items1)
                {
                    // TryAdd keeps the first entry for a key, so on a clash an elastic section
                    // wins over a plastic or fiber section with the same Key, and the clash is not
                    // reported.
                    items.TryAdd(kp.Key, kp.Value);
                }

            // `items1` is passed by ref, so it is cleared before each read so the call does not
            // receive the previous batch's dictionary.
            items1 = null;
            _manager.GetDictionary<int, BaseObject, FiberRectangularFrameSection>(SessionDir, ref items1, "dbo.FiberFrameSection", "Key");
            if (items1 != null && items1.Count > 0)
            {
                foreach (KeyValuePair<int, BaseObject> kp in items1)
                {
                    if (ListaDT_Springs != null)
                    {
                        FiberFrameSection ffs = kp.Value as FiberFrameSection;
                        // Before SetSprings runs, FiberX is pre-sized with one null slot per fiber
                        // from GetNumFibre(). Example: 12 fibers give a list of 12 nulls for
                        // SetSprings to fill.
                        ffs.FiberX = new List<Spring>(Enumerable.Repeat<Spring>(null, ffs.GetNumFibre()));
                    }
                    items.TryAdd(kp.Key, kp.Value);
                }

                if (ListaDT_Springs != null)
                {
                    // SetSprings receives the whole merged dictionary, not just this batch. When
                    // both fiber tables have rows, it runs once after each batch.
                    _manager.SetSprings(items, ListaDT_Springs, UtilityLibrary.Tipi.ElementTypeEnum.FiberFrameSection, SessionDir);
                }
            }
            items1 = null;
            _manager.GetDictionary<int, BaseObject, FiberDoubleTFrameSection>(SessionDir, ref items1, "dbo.FiberDoubleTFrameSection", "Key");
            if (items1 != null && items1.Count > 0)
            {
                foreach (KeyValuePair<int, BaseObject> kp in items1)
                {
                    if (ListaDT_Springs != null)
                    {
                        FiberFrameSection ffs = kp.Value as FiberFrameSection;
                        ffs.FiberX = new List<Spring>(Enumerable.Repeat<Spring>(null, ffs.GetNumFibre()));
                    }
                    items.TryAdd(kp.Key, kp.Value);
                }

                if (ListaDT_Springs != null)
                {
                    _manager.SetSprings(items, ListaDT_Springs, UtilityLibrary.Tipi.ElementTypeEnum.FiberFrameSection, SessionDir);
                }
            }
            // Springs from the `springs` argument whose parent is a FiberFrameSection are grouped
            // by ParentKey. Each group replaces the FiberX of the matching section, overwriting
            // anything SetSprings put there. Groups whose ParentKey is not among the loaded
            // sections are ignored.
            if (items.Count > 0)
            {
                var _ss = (from springGroup in springs.Where(x => x.ParentType == UtilityLibrary.Tipi.ElementTypeEnum.FiberFrameSection)
                           group springGroup by springGroup.ParentKey into mygroup
                           select mygroup).ToList();
                for (int i = 0; i < _ss.Count; i++)
                {
                    if (_ss[i].Count() > 0)
                    {
                        // Must be ordered ascending in order to set vertexes
                        List<Spring> lstSprings = _ss[i].OrderBy(x => x.Key).ToList();
                        // Every spring in the group shares this ParentKey, so the first one
                        // identifies the owning section. Example: springs with Keys 7, 3 and 5
                        // under parent 12 make section 12's FiberX [3, 5, 7].
                        int parentKey = lstSprings[0].ParentKey;
                        if (items.ContainsKey(parentKey))
                            (items[parentKey] as FiberFrameSection).FiberX = lstSprings.ConvertAll(p => p);
                    }
                }
            }
            return items;
        }

        #endregion FrameSection

        #region GeometryPanel

        /// <summary>
        /// Panels use a main table plus tables for opening keys and quad keys. LoadGeometryPanels
        /// reads them back in the same order.
        /// </summary>
        public void SaveGeometryPanels(System.Collections.Generic.Dictionary<int, Objects.GeometryPanel> coll, string SessionDir)
        {
            System.Type type = typeof(Objects.GeometryPanel);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometryPanel", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometryPanelOpeningKeys", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometryPanelQuadKeys", type, false, SessionDir);
        }

        public System.Collections.Generic.Dictionary<int, Objects.GeometryPanel> LoadGeometryPanels(string SessionDir)
        {
            System.Collections.Generic.Dictionary<int, Objects.GeometryPanel> items = null;
            // The main table must be read first, because the two key tables are read into the
            // dictionary it creates.
            _manager.GetDictionary<int, Objects.GeometryPanel, Objects.GeometryPanel>(SessionDir, ref items, "dbo.GeometryPanel", "Key");
            _manager.GetInnerDictionary<int, Objects.GeometryPanel, Objects.GeometryPanel>(SessionDir, ref items, "dbo.GeometryPanelOpeningKeys");
            _manager.GetInnerDictionary<int, Objects.GeometryPanel, Objects.GeometryPanel>(SessionDir, ref items, "dbo.GeometryPanelQuadKeys");
            return items;
        }

        #endregion GeometryPanel

        #region Arch

        /// <summary>
        /// Arches are written to a main table and three key tables (quad, vertex and restraint).
        /// LoadArchs reads each of them back by the same name.
        /// </summary>
        public void SaveArchs(System.Collections.Generic.Dictionary<int, Arch> coll, string SessionDir)
        {
            System.Type type = typeof(Objects.Arch);
            _manager.SaveConcurrentDictionaryOnCSV<Objects.Arch>(coll, "dbo.Arch", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV<Objects.Arch>(coll, "dbo.ArchQuadKeys", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV<Objects.Arch>(coll, "dbo.ArchVertexKeys", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV<Objects.Arch>(coll, "dbo.ArchRestraintKeys", type, false, SessionDir);
        }

        public System.Collections.Generic.Dictionary<int, Arch> LoadArchs(string SessionDir)
        {
            System.Collections.Generic.Dictionary<int, Arch> items = null;
            // The dictionary built from "dbo.Arch" receives the quad, vertex and restraint keys
            // through the next three reads.
            _manager.GetDictionary<int, Arch, Arch>(SessionDir, ref items, "dbo.Arch", "Key");
            _manager.GetInnerDictionary<int, Arch, Arch>(SessionDir, ref items, "dbo.ArchQuadKeys");
            _manager.GetInnerDictionary<int, Arch, Arch>(SessionDir, ref items, "dbo.ArchVertexKeys");
            _manager.GetInnerDictionary<int, Arch, Arch>(SessionDir, ref items, "dbo.ArchRestraintKeys");
            return items;
        }

        #endregion Arch

        #region Drum

        /// <summary>
        /// Drums use six tables. Five are read back through the dictionary loader. "dbo.DrumAngles"
        /// is read back as a separate list in LoadDrums.
        /// </summary>
        public void SaveDrums(System.Collections.Generic.Dictionary<int, Drum> coll, string SessionDir)
        {
            System.Type type = typeof(Objects.Drum);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Drum", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DrumAngles", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DrumOpeningKeys", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DrumQuadKeys", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DrumRestraintKeys", type, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.DrumVertexKeys", type, false, SessionDir);
        }

        public System.Collections.Generic.Dictionary<int, Drum> LoadDrums(string SessionDir)
        {
            System.Collections.Generic.Dictionary<int, Drum> items = null;
            // The main table builds the dictionary. The four key tables then fill its entries, and
            // angles are set on each drum afterwards.
            _manager.GetDictionary<int, Drum, Drum>(SessionDir, ref items, "dbo.Drum", "Key");
            _manager.GetInnerDictionary<int, Drum, Drum>(SessionDir, ref items, "dbo.DrumOpeningKeys");
            _manager.GetInnerDictionary<int, Drum, Drum>(SessionDir, ref items, "dbo.DrumQuadKeys");
            _manager.GetInnerDictionary<int, Drum, Drum>(SessionDir, ref items, "dbo.DrumRestraintKeys");
            _manager.GetInnerDictionary<int, Drum, Drum>(SessionDir, ref items, "dbo.DrumVertexKeys");
            List<DrumAnglesDBclass> _list = _manager.GetList<DrumAnglesDBclass>(SessionDir, "dbo.DrumAngles");   //  Carica in memoria gli angoli.
            foreach (KeyValuePair<int, Drum> kvp in items)  //  Carica gli angoli salvati nella tabella apposita nelle rispettive superfici drum.
            {
                // Each drum's Angles are set from the full angle list through GetDrumAngles, with
                // the drum passed in so its own rows can be picked.
                kvp.Value.Angles = GetDrumAngles(_list, kvp.Value);
            }
            return items;
        }

        #endregion Drum

        #endregion Obsolete methods
    }
}
