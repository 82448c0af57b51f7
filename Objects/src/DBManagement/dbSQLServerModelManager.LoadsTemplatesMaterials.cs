/*
 * Reads and writes load data, section templates, materials, bridge schemas and analyses through
 * `_manager`, one named table per kind of object, always scoped to a session directory. Reads
 * follow one pattern: load a parent table as a sorted list keyed by its "Key" or "Id" column, load
 * the child tables as flat lists, then attach each child row to its parent by a parent-key field,
 * skipping rows whose parent is absent. Saves delete the target tables first and then write the
 * in-memory values to CSV. Lookups for defaults pick rows with negative keys, and the smallest
 * such key wins because sorted lists enumerate in ascending order. Several readers catch and log
 * exceptions and then return `null`, a partly filled result, or 0 instead of throwing.
 */
using EventLoggerAndDebug;
using Objects;
using Objects.Analyses;
using Objects.Loads;
using Objects.Material;
using Objects.Section;
using Objects.Template;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace DBManagement
{
    public partial class dbSQLServerModelManager
    {
        /// <summary>
        /// The table is deleted before the list is written, so the written rows are the list's
        /// values in ascending int-key order and nothing else is appended to the old rows.
        /// </summary>
        public void SaveCombinationCoefficients(System.Collections.Generic.SortedList<int, Objects.Loads.CombinationCoefficient> sortedList, string SessionDir)
        {
            _manager.DeleteTable("dbo.CombinationCoefficient");
            _manager.SaveListOnCSV<CombinationCoefficient>(sortedList.Values.ToList(), "dbo.CombinationCoefficient", SessionDir);
            UtilityLibrary.IO.TextWriterManager.StopThreadWriter();
        }

        /// <summary>
        /// Coefficients and conditions are keyed by their "Id" column, while combinations,
        /// templates, materials and analyses use "Key".
        /// </summary>
        public System.Collections.Generic.SortedList<int, Objects.Loads.CombinationCoefficient> GetCombinationCoefficients(string SessionDir)
        {
            return _manager.GetSortedList<Objects.Loads.CombinationCoefficient>(SessionDir, "dbo.CombinationCoefficient", "Id");
        }

        public System.Collections.Generic.SortedList<int, Objects.Loads.LoadCondition> GetLoadConditions(string SessionDir)
        {
            return _manager.GetSortedList<Objects.Loads.LoadCondition>(SessionDir, "dbo.LoadCondition", "Id");
        }
        /// <summary>
        /// Same delete-then-write order as the coefficient save, without the call that stops the
        /// thread writer.
        /// </summary>
        public void SaveLoadConditions(System.Collections.Generic.SortedList<int, Objects.Loads.LoadCondition> items, string SessionDir)
        {
            _manager.DeleteTable("dbo.LoadCondition");
            _manager.SaveListOnCSV<LoadCondition>(items.Values.ToList(), "dbo.LoadCondition", SessionDir);
        }

        /// <summary>
        /// Builds the combinations from three tables: the headers keyed by "Key", the load
        /// conditions, and the flat item rows. `SetDataTableFromList` receives the list by `ref`,
        /// so it may fill or replace it. On any exception the error is logged and whatever
        /// `combinations` holds is returned: `null` if the first read failed, otherwise the
        /// headers, possibly without their items merged.
        /// </summary>
        public System.Collections.Generic.SortedList<int, Objects.Loads.LoadCombination> GetLoadCombinations(string SessionDir)
        {
            System.Collections.Generic.SortedList<int, Objects.Loads.LoadCombination> combinations = null;
            try
            {
                combinations = _manager.GetSortedList<LoadCombination>(SessionDir, "dbo.LoadCombination", "Key");
                var cList = GetLoadConditions(SessionDir);
                var ciList = _manager.GetList<LoadCombinationItem>(SessionDir, "dbo.LoadCombinationItems");
                LoadCombinationItem.SetDataTableFromList(ref combinations, cList, ciList);


            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }

            return combinations;
        }

        /// <summary>
        /// Header and item tables are cleared together, so no item rows are left without the header
        /// rows they belong to.
        /// </summary>
        public void DeleteAllLoadCombinations()
        {
            _manager.DeleteTable("dbo.LoadCombination");
            _manager.DeleteTable("dbo.LoadCombinationItems");
        }

        /// <summary>
        /// `phase` records how far the save got, so the logged text shows the failing stage: 1
        /// while deleting, 2 while flattening items, 3 while writing. Deletion runs first, so an
        /// exception in phase 2 or 3 is logged and the method returns with the old rows already
        /// removed.
        /// </summary>
        public void SaveLoadCombinations(string SessionDir, System.Collections.Generic.SortedList<int, LoadCombination> LoadCombinations)
        {

            int phase = 1;
            try
            {
                DeleteAllLoadCombinations();
                phase = 2;
                System.Collections.Generic.List<LoadCombinationItem> liste = new System.Collections.Generic.List<LoadCombinationItem>();
                // Each combination is turned back into item rows by `GetListFromDataTable`, and
                // all rows are gathered into one list so the item table is written in a single
                // call.
                foreach (Objects.Loads.LoadCombination item2 in LoadCombinations.Values)
                {
                    var mylist = LoadCombinationItem.GetListFromDataTable(item2);
                    liste.AddRange(mylist);
                }
                phase = 3;
                // Headers are written before items, mirroring the read order in
                // `GetLoadCombinations`.
                _manager.SaveListOnCSV<LoadCombination>(LoadCombinations.Values.ToList(), "dbo.LoadCombination", SessionDir);
                _manager.SaveListOnCSV<LoadCombinationItem>(liste, "dbo.LoadCombinationItems", SessionDir);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "fase = " + phase);
            }
        }

        /// <summary>
        /// Reloads every schema on each call, and the indexer throws `KeyNotFoundException` when
        /// `Key` is absent.
        /// </summary>
        public ModelLibrary.Wizard.Bridge.Schema GetSchema(string SessionDir, int Key)
        {
            return GetSchemas(SessionDir)[Key];
        }

        /// <summary>
        /// Returns the value with the smallest negative key, because `SortedList` enumerates keys
        /// in ascending order. For example, keys -3, -1 and 5 give the schema at -3. Returns `null`
        /// when no key is negative.
        /// </summary>
        private ModelLibrary.Wizard.Bridge.Schema GetSchema(string SessionDir, PurposeTypeEnum PurposeType)
        {
            var query = GetSchemas(SessionDir).Where(x => x.Key < 0);
            if (query.Count() > 0)
            {
                return query.First().Value;
            }
            return null;
        }

        /// <summary>
        /// After the schemas load, each path and position row is attached to the schema named by
        /// its `Schema` field and indexed by its own `Key`. Rows for missing schemas are skipped,
        /// and the first row wins when a key repeats. Errors are logged, and the list is returned
        /// as far as it was filled, or `null`.
        /// </summary>
        public System.Collections.Generic.SortedList<int, ModelLibrary.Wizard.Bridge.Schema> GetSchemas(string SessionDir)
        {
            System.Collections.Generic.SortedList<int, ModelLibrary.Wizard.Bridge.Schema> sortedList = null;
            try
            {
                sortedList = _manager.GetSortedList<ModelLibrary.Wizard.Bridge.Schema>(SessionDir, "dbo.Schemas", "Key");
                var paths = _manager.GetList<ModelLibrary.Wizard.Bridge.VehiclePath>(SessionDir, "dbo.VehiclePath");
                var positions = _manager.GetList<ModelLibrary.Wizard.Bridge.VehiclePosition>(SessionDir, "dbo.VehiclePosition");
                foreach (var item in paths)
                {
                    if (sortedList.ContainsKey(item.Schema))
                    {
                        if (!sortedList[item.Schema].Paths.ContainsKey(item.Key))
                            sortedList[item.Schema].Paths.Add(item.Key, item);
                    }

                }
                foreach (var item in positions)
                {
                    if (sortedList.ContainsKey(item.Schema))
                    {
                        if (!sortedList[item.Schema].Positions.ContainsKey(item.Key))
                            sortedList[item.Schema].Positions.Add(item.Key, item);
                    }

                }
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex);
            }
            return sortedList;
        }

        /// <summary>
        /// The indexer throws `KeyNotFoundException` for an unknown `Key`. Nothing here catches it.
        /// </summary>
        public BeamColumnTemplate GetBeamColumnTemplate(string SessionDir, int Key)
        {
            return GetBeamColumnTemplates(SessionDir)[Key];
        }

        /// <summary>
        /// Each template gets a fresh `ItemList` holding the items whose `ParentKey` equals its
        /// `Key`, indexed by `Chiave`. `SortedList.Add` throws `ArgumentException` if two items of
        /// one template share a `Chiave`, and no handler catches it here. The item list is
        /// rescanned once per template.
        /// </summary>
        public System.Collections.Generic.SortedList<int, Objects.Section.BeamColumnTemplate> GetBeamColumnTemplates(string SessionDir)
        {
            System.Collections.Generic.SortedList<int, Objects.Section.BeamColumnTemplate> sortedList = _manager.GetSortedList< Objects.Section.BeamColumnTemplate>(SessionDir, "dbo.BeamColumnTemplate", "Key");
            System.Collections.Generic.List<Objects.Section.BeamColumnTemplateItem> list = _manager.GetList< Objects.Section.BeamColumnTemplateItem>(SessionDir, "dbo.BeamColumnTemplateItem");
            foreach ( Objects.Section.BeamColumnTemplate bc in sortedList.Values)
            {
                var sublist = from x in list
                              where x.ParentKey == bc.Key
                              select x;
                bc.ItemList = new System.Collections.Generic.SortedList<int, Objects.Section.BeamColumnTemplateItem>();
                foreach (Objects.Section.BeamColumnTemplateItem s in sublist)
                    bc.ItemList.Add(s.Chiave, s);
            }

            return sortedList;
        }

        /// <summary>
        /// Returns `object` rather than the template type. An unknown `Key` throws from the
        /// indexer.
        /// </summary>
        public object GetRectangularSectionTemplate(string SessionDir, int Key)
        {
            return GetRectangularSectionTemplates(SessionDir)[Key];
        }

        public System.Collections.Generic.SortedList<int, Objects.Section.RectangularSectionTemplate> GetRectangularSectionTemplates(string SessionDir)
        {
            return _manager.GetSortedList< Objects.Section.RectangularSectionTemplate>(SessionDir, "dbo.RectangularSectionTemplate", "Key");
        }

        public object GetSlabCompositeSectionTemplate(string SessionDir, int Key)
        {
            return GetSlabCompositeSectionTemplates(SessionDir)[Key];
        }

        public System.Collections.Generic.SortedList<int, Objects.Section.SlabCompositeSectionTemplate> GetSlabCompositeSectionTemplates(string SessionDir)
        {
            return _manager.GetSortedList< Objects.Section.SlabCompositeSectionTemplate>(SessionDir, "dbo.SlabCompositeSectionTemplate", "Key");
        }

        /// <summary>
        /// Unlike the other single-item getters, a missing `Key` yields `null` instead of an
        /// exception.
        /// </summary>
        public Objects.Template.TemplateBase GetLoadTemplate(string SessionDir, int Key)
        {
            System.Collections.Generic.SortedList<int, Objects.Loads.LoadTemplate> t = GetLoadTemplates(SessionDir);
            if (t.ContainsKey(Key))
            {
                return t[Key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Requires both a negative key and a matching `PurposeType`. Among the matches the
        /// smallest key wins, and `null` is returned when none match.
        /// </summary>
        private Objects.Loads.LoadTemplate GetLoadTemplate(string SessionDir, PurposeTypeEnum PurposeType)
        {
            var query = GetLoadTemplates(SessionDir).Where(x => x.Key < 0 && x.Value.PurposeType == PurposeType);
            if (query.Count() > 0)
            {
                return query.First().Value;
            }

            return null;
        }

        /// <summary>
        /// Items attach to templates by `IdLoadTemplate` and are indexed by `Chiave`. A colliding
        /// `Chiave` is bumped upward until it is free, and the loaded item itself is changed. For
        /// example, items with `Chiave` 2, 2 and 3 end up at 2, 3 and 4: the second 2 moves to 3,
        /// which then pushes the later 3 to 4.
        /// </summary>
        public System.Collections.Generic.SortedList<int, Objects.Loads.LoadTemplate> GetLoadTemplates(string SessionDir)
        {
            System.Collections.Generic.SortedList<int, Objects.Loads.LoadTemplate> sortedList = _manager.GetSortedList< Objects.Loads.LoadTemplate>(SessionDir, "dbo.LoadTemplate", "Key");
            System.Collections.Generic.List<Objects.Loads.LoadTemplateItem> list = _manager.GetList<Objects.Loads.LoadTemplateItem>(SessionDir, "dbo.LoadTemplateItem");

            foreach (Objects.Loads.LoadTemplate lt in sortedList.Values)
            {
                var sublist = from x in list
                              where x.IdLoadTemplate == lt.Key
                              select x;
                lt.LoadtemplateItemList = new System.Collections.Generic.SortedList<int, Objects.Loads.LoadTemplateItem>();
                foreach (Objects.Loads.LoadTemplateItem s in sublist)
                {

                    while (lt.LoadtemplateItemList.ContainsKey(s.Chiave))
                        s.Chiave += 1;
                    lt.LoadtemplateItemList.Add(s.Chiave, s);
                }
            }

            return sortedList;
        }

        /// <summary>
        /// Works only on the templates passed in; no table is read here.
        /// </summary>
        public int GetLoadTemplateItemLastKeyInDB(System.Collections.Generic.SortedList<int, Objects.Template.TemplateBase> Templates)
        {
            return GetLoadTemplateItemLastKey(Templates);
        }

        /// <summary>
        /// Takes the maximum item `Key` (not `Chiave`) over the load templates only and ignores
        /// every other template type. Starting from 0 means the result is never below 0, even when
        /// all keys are negative or there are no items.
        /// </summary>
        private int GetLoadTemplateItemLastKey(System.Collections.Generic.SortedList<int, Objects.Template.TemplateBase> Templates)
        {
            int mysupKey;
            mysupKey = 0;
            foreach (Objects.Template.TemplateBase myitem in Templates.Values)
            {
                if (myitem is Objects.Loads.LoadTemplate)
                {
                    foreach (Objects.Loads.LoadTemplateItem myitem2 in (myitem as Objects.Loads.LoadTemplate).LoadtemplateItemList.Values)
                        mysupKey = Math.Max(myitem2.Key, mysupKey);
                }

            }

            return mysupKey;
        }

        /// <summary>
        /// Loads the whole item table only to take its largest key, and returns 0 when the table is
        /// empty.
        /// </summary>
        public int GetBeamColumnTemplateItemLastKeyInDB(string SessionDir)
        {
            var mydict = _manager.GetSortedList< Objects.Section.BeamColumnTemplateItem>(SessionDir, "dbo.BeamColumnTemplateItem", "Key");
            if ((mydict.Count() > 0))
                return mydict.Keys.Max();
            else
                return 0;
        }

        /// <summary>
        /// Combines the largest stored key with the largest in-memory key. For example, a stored
        /// maximum of 7 and an in-memory maximum of 12 give 12, and the result is 0 when both
        /// sources are empty.
        /// </summary>
        public int GetBeamColumnTemplateItemLastKeyInDB(string SessionDir, System.Collections.Generic.SortedList<int, Objects.Template.TemplateBase> Templates)
        {
            return Math.Max(GetBeamColumnTemplateItemLastKeyInDB(SessionDir), GetBeamColumnTemplateItemLastKey(Templates));
        }

        private int GetBeamColumnTemplateItemLastKey(System.Collections.Generic.SortedList<int, Objects.Template.TemplateBase> Templates)
        {
            int mysupKey;
            mysupKey = 0;
            foreach (Objects.Template.TemplateBase myitem in Templates.Values)
            {
                if (myitem is Objects.Section.BeamColumnTemplate)
                {
                    foreach (Objects.Section.BeamColumnTemplateItem myitem2 in (myitem as Objects.Section.BeamColumnTemplate).ItemList.Values)
                        mysupKey = Math.Max(myitem2.Key, mysupKey);
                }

            }

            return mysupKey;
        }

        /// <summary>
        /// Lets a caller choose the row type only at run time. The private generic method is found
        /// by name among non-public instance methods, closed over `typeArg`, and invoked on
        /// `istance`. Exceptions thrown inside arrive wrapped in `TargetInvocationException`, and
        /// the `as` cast yields `null` for a result that is not a `TemplateBase`.
        /// </summary>
        private static Objects.Template.TemplateBase CallGetTagInTemplate(string PathSessionDir, dbSQLServerModelManager istance, Type typeArg, string tablename, int Key)
        {
            return typeof(dbSQLServerModelManager).GetMethod("GetTagInTemplate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).
            MakeGenericMethod(typeArg).Invoke(istance, new object[] { PathSessionDir, tablename, Key }) as Objects.Template.TemplateBase;
        }

        /// <summary>
        /// Scans the loaded list for `Key`. With no match, `FirstOrDefault` returns a default pair
        /// whose `Value` is `null` for a reference type, so the method returns `null`.
        /// </summary>
        private Objects.Template.TemplateBase GetTagInTemplate<tipo>(string PathSessionDir, string tablename, int Key)
        {
            return _manager.GetSortedList<tipo>(PathSessionDir, tablename, "Key").Where(x => x.Key == Key).FirstOrDefault().Value as Objects.Template.TemplateBase;
        }

        /// <summary>
        /// Returns the value with the smallest negative key, or `default(tipo)` when no key is
        /// negative.
        /// </summary>
        private tipo GetDefaultTemplate<tipo>(string SessionDir, string TableName)
        {
            var t = _manager.GetSortedList<tipo>(SessionDir, TableName, "Key");
            return t.Where(x => x.Key < 0).FirstOrDefault().Value;
        }

        /// <summary>
        /// Among the negative-key rows, it picks the first whose `IsExistent` flag matches, in
        /// ascending key order.
        /// </summary>
        private SteelMaterial GetSteelMaterial(string SessionDir, bool IsExistent)
        {
            return _manager.GetSortedList< Objects.Material.SteelMaterial>(SessionDir, "dbo.MaterialsSteel", "Key").Where(x => x.Key < 0 && x.Value.IsExistent==IsExistent).FirstOrDefault().Value;
        }

        /// <summary>
        /// Looks up by exact key, and the indexer throws for an unknown `Id`.
        /// </summary>
        private object GetSteelMaterial(string SessionDir, int Id)
        {
            return _manager.GetSortedList< Objects.Material.SteelMaterial>(SessionDir, "dbo.MaterialsSteel", "Key")[Id];
        }

        /// <summary>
        /// Reads only the rows whose "Key" column equals `materialKey`. If none exist,
        /// `FirstOrDefault` gives `null` and reading `w` throws; that exception, like any other, is
        /// logged and 0 is returned. A result of 0 therefore also covers a missing material.
        /// </summary>
        public float GetMasonryWeightById(string SessionDir, int materialKey)
        {
            try
            {
                return _manager.GetList<Objects.Material.MasonryMaterial>(SessionDir, "dbo.MaterialsMasonry", "Key", materialKey)
                .FirstOrDefault().w;
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                return 0;
            }
        }

        public System.Collections.Generic.SortedList<int, Objects.Material.MasonryMaterial> GetMasonryMaterials(string SessionDir)
        {
            return _manager.GetSortedList<Objects.Material.MasonryMaterial>(SessionDir, "dbo.MaterialsMasonry", "Key");
        }

        public System.Collections.Generic.SortedList<int, Objects.Material.FiberMaterial> GetFiberMaterials(string SessionDir)
        {
            return _manager.GetSortedList< Objects.Material.FiberMaterial>(SessionDir, "dbo.FiberMaterial", "Key");
        }

        private MasonryMaterial GetMasonryMaterial(string SessionDir, bool IsExistent)
        {
            return _manager.GetSortedList< Objects.Material.MasonryMaterial>(SessionDir, "dbo.MaterialsMasonry", "Key").Where(x => x.Key < 0 && x.Value.IsExistent==IsExistent).FirstOrDefault().Value;
        }

        /// <summary>
        /// Selection depends only on the key sign: the smallest negative key wins, or `null` when
        /// there is none.
        /// </summary>
        private object GetFiberMaterial(string SessionDir, bool IsExistent)
        {

            return _manager.GetSortedList< Objects.Material.FiberMaterial>(SessionDir, "dbo.FiberMaterial", "Key").Where(x => x.Key < 0).FirstOrDefault().Value;
        }


        /// <summary>
        /// Builds a summary list of templates for one purpose type from the table `DbTable` maps it
        /// to. When a regulation is set, only negative-key rows are used; with
        /// `RegulationEnum.None`, all rows are used. Key and Name are read through
        /// `TypeDescriptor`, filtered to properties carrying a `SavedToDbAttribute` for this table.
        /// If either property is not among them, `Find` returns `null` and the first `GetValue`
        /// call throws.
        /// </summary>
        private  System.Collections.Generic.SortedList<int, Objects.Template.TemplateBase> GetDefaultTemplateList<tipo>(string SessionDir, PurposeTypeEnum p, RegulationEnum Regulation)
        {
            string tablename = DbTable.GetTableName(p);
            System.Collections.Generic.SortedList<int, tipo> originallist = _manager.GetSortedList< tipo>(SessionDir, tablename, "Key");
            System.Collections.Generic.List<tipo> mylist;
            if (Regulation != RegulationEnum.None)
                mylist = (from x in originallist where x.Key < 0 select x.Value).ToList();
            else
                mylist = (from x in originallist select x.Value).ToList();
            System.Collections.Generic.SortedList<int, Objects.Template.TemplateBase> tmplist = new System.Collections.Generic.SortedList<int, Objects.Template.TemplateBase>();
            Attribute[] myattributes = new Attribute[] { new SavedToDbAttribute(tablename) };
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(tipo), myattributes);
            PropertyDescriptor pkey = properties.Find("Key",
                false);
            PropertyDescriptor pName = properties.Find("Name", false);

            // Colors are drawn so that each template differs from the one before it. The loop
            // redraws until the new color differs from the previous one, which also separates the
            // first item from the initial `lastColor`. Only neighbours are kept distinct, so a
            // sequence such as A, B, A can occur.
            string lastColor = CustomConverter.GetRandomColor();

            string randomIntColor = CustomConverter.GetRandomColor();

            foreach (tipo o in mylist)
            {
                while (lastColor == randomIntColor)
                    randomIntColor = CustomConverter.GetRandomColor();


                // The key is read as an object through the descriptor and converted, so any stored
                // numeric type becomes an int.
                int myinteger = Convert.ToInt32(pkey.GetValue(o));
                var tb = new TemplateBaseHelper();
                tb.Id = myinteger;
                tb.Name = pName.GetValue(o).ToString();
                tb.PurposeType = p;
                tb.Color = randomIntColor;
                var tag = GetTagInTemplate(tb, SessionDir, myinteger, p);
                lastColor = randomIntColor;
                tmplist.Add(tb.Id, tag);
            }

            return tmplist;
        }

        private GeotecnicalMaterial GetGeotecnicalMaterial(string SessionDir, bool IsExistent)
        {
            return _manager.GetSortedList< Objects.Material.GeotecnicalMaterial>(SessionDir, "dbo.GeotecnicalMaterial", "Key").Where(x => x.Key < 0).FirstOrDefault().Value;
        }

        /// <summary>
        /// Analyses are built in stages. First the main rows load by "Key", and two point tables
        /// are filled into the same list by `ref`. Each analysis then runs its two `Set...`
        /// adjustments. Last, the child tables attach by key.
        /// </summary>
        public System.Collections.Generic.SortedList<int, Objects.Analyses.Analysis> GetAnalyses(string SessionDir)
        {
            System.Collections.Generic.SortedList<int, Analysis> analyseslist = null;
            _manager.GetSortedList<int, Analysis, Analysis>(SessionDir, ref analyseslist, "dbo.Analysis", "Key");
            _manager.GetInnerSortedList<int, Analysis, Analysis>(SessionDir, ref analyseslist, "dbo.AnalysisActiveModelPoints");
            _manager.GetInnerSortedList<int, Analysis, Analysis>(SessionDir, ref analyseslist, "dbo.AnalysisDisplModelPoints");
            foreach (Analysis analysis in analyseslist.Values)
            {
                analysis.SetFromOldParameters();
                analysis.SetDirectionAngleInSimpleMode();
                // Gives `DisplModelPoints` an entry of 0.0 for every `ActiveModelPoints` key it
                // lacks. For example, active keys {1, 2, 3} with displacement keys {1} add 2 → 0.0
                // and 3 → 0.0. The padding runs only when the counts differ, so equal counts with
                // different keys are left unchanged.
                if (analysis.DisplModelPoints.Count() != analysis.ActiveModelPoints.Count())
                {
                    foreach (var kvp in analysis.ActiveModelPoints)
                    {
                        if (!analysis.DisplModelPoints.ContainsKey(kvp.Key))
                        {
                            analysis.DisplModelPoints.Add(kvp.Key, 0.0);
                        }
                    }
                }
            }

            // States attach to the analysis with the same `Key` and are indexed by `Combination`.
            // Orphan rows are skipped, and the first row wins for a repeated combination.
            var states = _manager.GetList<AnalysisState>(SessionDir, "dbo.AnalysisStates");
            foreach (AnalysisState AnalysisState in states)
            {
                if (analyseslist.ContainsKey(AnalysisState.Key))
                {
                    if (!analyseslist[AnalysisState.Key].States.ContainsKey(AnalysisState.Combination))
                        analyseslist[AnalysisState.Key].States.Add(AnalysisState.Combination, AnalysisState);
                }
            }

            // Push-modal settings attach by analysis `Key` and are indexed by `Mode`. As with the
            // states, orphans are skipped and the first row wins.
            var pushmodals = _manager.GetList<PushModalSet>(SessionDir, "dbo.PushModalSet");
            foreach (PushModalSet PushModalSet in pushmodals)
            {
                if (analyseslist.ContainsKey(PushModalSet.Key))
                {
                    if (!analyseslist[PushModalSet.Key].PushModalSettings.ContainsKey(PushModalSet.Mode))
                        analyseslist[PushModalSet.Key].PushModalSettings.Add(PushModalSet.Mode, PushModalSet);
                }
            }

            var bradeviaphases = _manager.GetList<BradeviaPhaseItem>(SessionDir, "dbo.BradeviaPhases");
            foreach (BradeviaPhaseItem BradeviaPhaseItem in bradeviaphases)
            {
                // BradeviaPhases, DynamicLoads and StageItem rows attach by ParentKey and index by
                // their own Key; orphans are skipped.
                if (analyseslist.ContainsKey(BradeviaPhaseItem.ParentKey))
                {
                    if (!analyseslist[BradeviaPhaseItem.ParentKey].BradeviaPhases.ContainsKey(BradeviaPhaseItem.Key))

                        analyseslist[BradeviaPhaseItem.ParentKey].BradeviaPhases.Add(BradeviaPhaseItem.Key, BradeviaPhaseItem);
                }
            }

            var dynamicLoads = _manager.GetList<DynamicLoad>(SessionDir, "dbo.DynamicLoads");
            foreach (DynamicLoad dynamicLoad in dynamicLoads)
            {
                if (analyseslist.ContainsKey(dynamicLoad.ParentKey))
                {
                    if (!analyseslist[dynamicLoad.ParentKey].DynamicLoads.ContainsKey(dynamicLoad.Key))
                        analyseslist[dynamicLoad.ParentKey].DynamicLoads.Add(dynamicLoad.Key, dynamicLoad);
                }
            }

            var stageItems = _manager.GetList<StageItem>(SessionDir, "dbo.StageItem");
            foreach (StageItem StageItem in stageItems)
            {
                if (analyseslist.ContainsKey(StageItem.ParentKey))
                {
                    if (!analyseslist[StageItem.ParentKey].StageItems.ContainsKey(StageItem.Key))
                        analyseslist[StageItem.ParentKey].StageItems.Add(StageItem.Key, StageItem);
                }
            }

            return analyseslist;
        }

        /// <summary>
        /// Clears the same eight tables that `GetAnalyses` reads, so no child rows of earlier
        /// analyses remain to attach to new ones.
        /// </summary>
        public void DeleteAllAnalyses()
        {
            this._manager.DeleteTable("dbo.Analysis");
            this._manager.DeleteTable("dbo.AnalysisActiveModelPoints");
            this._manager.DeleteTable("dbo.AnalysisDisplModelPoints");
            this._manager.DeleteTable("dbo.AnalysisStates");
            this._manager.DeleteTable("dbo.PushModalSet");
            this._manager.DeleteTable("dbo.BradeviaPhases");
            this._manager.DeleteTable("dbo.DynamicLoads");
            this._manager.DeleteTable("dbo.StageItem");
        }
    }
}
