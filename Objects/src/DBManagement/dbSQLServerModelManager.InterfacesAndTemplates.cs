/*
 * Loads interface elements and their springs from the CSV tables in a session directory, and
 * reads, builds, saves and deletes templates of many purpose types, with every table access going
 * through _manager. LoadInterfaces and LoadInterfacesMF read elements by their Key column, give
 * each one placeholder spring lists, let _manager attach springs from the DataTables, and then
 * swap in the springs from the given list grouped by parent key. GetTemplates reads helper rows
 * from dbo.Templates, filters them by purpose, and resolves each row through GetTagInTemplate,
 * which picks a loader by purpose type and calls Init with the helper row. DeleteAllTemplates
 * rewrites each template table, keeping only rows with negative keys, removes some CSV files
 * outright, and only then stops the writer thread.
 */
using EventLoggerAndDebug;
using ModelLibrary.Wizard.Bridge;
using Objects;
using Objects.Material;
using Objects.Object;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using UtilityLibrary;
using UtilityLibrary.IO;
using UtilityLibrary.Tipi;

namespace DBManagement
{
    public partial class dbSQLServerModelManager
    {
        /// <summary>
        /// Builds the interfaces keyed by their Key column in a fixed order: read the table, set up
        /// the afference matrix, add null placeholder lists, attach springs from the DataTables,
        /// and finally assign springs from the springs list. For any interface that has springs of
        /// a given purpose in that list, the last step replaces the whole list set by the earlier
        /// steps.
        /// </summary>
        public Dictionary<int, Objects.Interface> LoadInterfaces(string SessionDir, List<Spring> springs, List<DataTable> ListaDT_Springs, List<AfferenceMatrixItem> AffMatrixItems)
        {
            Dictionary<int, Objects.Interface> coll = new Dictionary<int, Objects.Interface>();
            _manager.GetDictionary<int, Objects.Interface, Objects.Interface>(SessionDir, ref coll, "dbo.Interfaces", "Key");
            this.InitializeAffMatrix(coll, AffMatrixItems);
            
            foreach (Objects.Interface item in coll.Values)
            {
                // Placeholder sizes are GetNumTrasv() entries for Trasv_1, one for Slid and two
                // for SlidOutPlan. For example, if GetNumTrasv returns 3, Trasv_1 becomes [null,
                // null, null]. Interfaces with no matching springs keep these null-filled lists.
                var trasvCount = item.GetNumTrasv();
                item.Trasv_1 = new List<Spring>(Enumerable.Repeat<Spring>(null, trasvCount));
                item.Slid = new List<Spring>(Enumerable.Repeat<Spring>(null, 1));
                item.SlidOutPlan = new List<Spring>(Enumerable.Repeat<Spring>(null,2));
            }

            // Coll.Count() is the LINQ count over the dictionary's pairs. SetSprings is skipped
            // when there are no interfaces or when no DataTables were passed.
            if (coll.Count() > 0 && ListaDT_Springs != null)
            {
                _manager.SetSprings(coll, ListaDT_Springs, ElementTypeEnum.Interface, SessionDir);
            }

            // Transversal2 is not passed here, so Trasv_2 gets no list from this method and is not
            // pre-sized.
            SetSpringsToInterfaces(springs, coll, SpringPurposeEnum.Transversal1);
            SetSpringsToInterfaces(springs, coll, SpringPurposeEnum.Slid);
            SetSpringsToInterfaces(springs, coll, SpringPurposeEnum.SlidOutOfPlan);
            
            return coll;
        }

        /// <summary>
        /// Takes the springs whose ParentType is Interface and whose purpose matches, groups them
        /// by ParentKey, sorts each group by spring Key, and gives the owning interface a new list
        /// of those springs for that purpose. For example, Slid springs with keys 7 and 3 and
        /// ParentKey 12 give interface 12 the Slid list [spring 3, spring 7]. The list then has one
        /// entry per spring, whatever the placeholder size was. Groups whose parent key is not in
        /// coll are ignored.
        /// </summary>
        private void SetSpringsToInterfaces(List<Spring> springs, Dictionary<int, Objects.Interface> coll, SpringPurposeEnum springPurpose)
        {
            // With nothing to assign to or nothing to assign, the placeholder lists stay as they
            // are.
            if (coll.Count == 0) return;
            if (springs == null || springs.Count == 0) return;

            // raggruppa le molle in base alla chiave di appartenenza
            List<IGrouping<int, Spring>> groupsByParentKeys = springs.
                Where(x => x.ParentType == ElementTypeEnum.Interface && x.SpringPurpose == springPurpose).
                GroupBy(x => x.ParentKey).
                Select(mygroup => mygroup).
                ToList();

            for(int i = 0; i < groupsByParentKeys.Count; i++)
            {
                if (groupsByParentKeys[i].Count() > 0)
                {
                    List<Spring> parentSprings = groupsByParentKeys[i].OrderBy(x => x.Key).ToList();
                    // Every spring in a group has the same ParentKey, so the first spring's
                    // ParentKey is the group key.
                    int parentKey = parentSprings[0].ParentKey;
                    if (coll.ContainsKey(parentKey))
                    {
                        Objects.Interface myInterface = coll[parentKey];
                        switch (springPurpose)
                        {
                            // Inside the switch, continue moves on to the next group in the for
                            // loop. Nothing and unlisted purposes therefore leave every interface
                            // untouched.
                            case SpringPurposeEnum.Nothing:
                                continue;
                            case SpringPurposeEnum.Transversal1:
                                // ConvertAll with an identity lambda builds a new List that holds
                                // the same Spring objects.
                                myInterface.Trasv_1 = parentSprings.ConvertAll(p => p);
                                break;
                            case SpringPurposeEnum.Transversal2:
                                myInterface.Trasv_2 = parentSprings.ConvertAll(p => p);
                                break;
                            case SpringPurposeEnum.Slid:
                                myInterface.Slid = parentSprings.ConvertAll(p => p);
                                break;
                            case SpringPurposeEnum.SlidOutOfPlan:
                                myInterface.SlidOutPlan = parentSprings.ConvertAll(p => p);
                                break;
                            default:
                                continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as LoadInterfaces, but uses dbo.InterfacesMF and
        /// ElementTypeEnum.InterfaceMF, and has a single Trasv list sized by GetNumTrasv in place
        /// of Trasv_1.
        /// </summary>
        public Dictionary<int, InterfaceMF> LoadInterfacesMF(string SessionDir, List<Spring> springs, List<DataTable> ListaDT_Springs, List<AfferenceMatrixItem> AffMatrixItems)
        {
            Dictionary<int, InterfaceMF> coll = new Dictionary<int, InterfaceMF>();
            _manager.GetDictionary<int, InterfaceMF, InterfaceMF>(SessionDir, ref coll, "dbo.InterfacesMF", "Key");
            this.InitializeAffMatrix(coll, AffMatrixItems);
            foreach (InterfaceMF item in coll.Values)
            {
                var trasvCount = item.GetNumTrasv();
                item.Trasv = new List<Spring>(Enumerable.Repeat<Spring>(null, trasvCount));
                item.Slid = new List<Spring>(Enumerable.Repeat<Spring>(null, 1));
                item.SlidOutPlan = new List<Spring>(Enumerable.Repeat<Spring>(null, 2));
            }
            if (coll.Count() > 0 && ListaDT_Springs != null)
            {
                _manager.SetSprings(coll, ListaDT_Springs, ElementTypeEnum.InterfaceMF, SessionDir);
            }
            SetSpringsToInterfacesMF(springs, coll, SpringPurposeEnum.Transversal1);
            SetSpringsToInterfacesMF(springs, coll, SpringPurposeEnum.Slid);
            SetSpringsToInterfacesMF(springs, coll, SpringPurposeEnum.SlidOutOfPlan);
            return coll;
        }

        /// <summary>
        /// Follows the same grouping and ordering rules as SetSpringsToInterfaces, but only for
        /// springs whose ParentType is InterfaceMF. There is no Transversal2 case, so that purpose
        /// falls to default and is skipped.
        /// </summary>
        private void SetSpringsToInterfacesMF(List<Spring> springs, Dictionary<int, InterfaceMF> coll, SpringPurposeEnum springPurpose)
        {
            if (coll.Count == 0) return;
            if (springs == null || springs.Count == 0) return;

            // raggruppa le molle in base alla chiave di appartenenza
            List<IGrouping<int, Spring>> groupsByParentKeys = springs.
                Where(x => x.ParentType == ElementTypeEnum.InterfaceMF && x.SpringPurpose == springPurpose).
                GroupBy(x => x.ParentKey).
                Select(mygroup => mygroup).
                ToList();

            for (int i = 0; i < groupsByParentKeys.Count; i++)
            {
                if (groupsByParentKeys[i].Count() > 0)
                {
                    List<Spring> parentSprings = groupsByParentKeys[i].OrderBy(x => x.Key).ToList();
                    int parentKey = parentSprings[0].ParentKey;
                    if (coll.ContainsKey(parentKey))
                    {
                        InterfaceMF myInterface = coll[parentKey];
                        switch (springPurpose)
                        {
                            case SpringPurposeEnum.Nothing:
                                continue;
                            case SpringPurposeEnum.Transversal1:
                                myInterface.Trasv = parentSprings.ConvertAll(p => p);
                                break;
                            case SpringPurposeEnum.Slid:
                                myInterface.Slid = parentSprings.ConvertAll(p => p);
                                break;
                            case SpringPurposeEnum.SlidOutOfPlan:
                                myInterface.SlidOutPlan = parentSprings.ConvertAll(p => p);
                                break;
                            default:
                                continue;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the helper rows keyed by Id and returns the tags keyed by each helper's Key. There
        /// are three modes: when both arguments are All, every row is used; when PurposeType is All
        /// with a specific group, rows are kept where SamePurposeTypeGroup is true; when
        /// PurposeType is specific, only exact matches are kept and the group is ignored.
        /// SortedList.Add throws on a duplicate Key. A row whose tag cannot be built is still
        /// added, with a null value.
        /// </summary>
        public SortedList<int, Objects.Template.TemplateBase> GetTemplates(string SessionDir, PurposeTypeEnum PurposeType, PurposeTypeEnum PurposeTypeGroup = PurposeTypeEnum.All)
        {
            var templatesHelper = _manager.GetSortedList<Objects.Template.TemplateBaseHelper>(SessionDir, "dbo.Templates", "Id");
            SortedList<int, Objects.Template.TemplateBase> templates = new SortedList<int, Objects.Template.TemplateBase>();

            if (templatesHelper.Count() > 0)
            {
                if (PurposeType == PurposeTypeEnum.All)
                {
                    if (PurposeTypeGroup == PurposeTypeEnum.All)
                    {
                        foreach (Objects.Template.TemplateBaseHelper template in templatesHelper.Values)
                        {
                            // The helper's Id is passed as the Key argument, so each loader looks
                            // up the stored template by Id.
                            templates.Add(template.Key, GetTagInTemplate(template, SessionDir, template.Id, template.PurposeType));
                        }
                    }
                    else
                    {
                        templates = new SortedList<int, Objects.Template.TemplateBase>();
                        foreach (Objects.Template.TemplateBaseHelper template in templatesHelper.Values)
                        {
                            if (PurposeTypeManager.SamePurposeTypeGroup(template.PurposeType, PurposeTypeGroup))
                            {
                                templates.Add(template.Key, GetTagInTemplate(template, SessionDir, template.Id, template.PurposeType));
                            }
                        }
                    }
                }
                else
                {
                    templates = new SortedList<int, Objects.Template.TemplateBase>();
                    foreach (Objects.Template.TemplateBaseHelper template in templatesHelper.Values)
                    {
                        if (template.PurposeType == PurposeType)
                        {
                            templates.Add(template.Key, GetTagInTemplate(template, SessionDir, template.Id, template.PurposeType));
                        }
                    }
                }
            }
            return templates;
        }
        /// <summary>
        /// Picks a loader by purpose type and calls Init with the helper row t on the result. Eight
        /// purpose types go through DbTable, which maps the purpose to a table name and to the
        /// entity type stored on that table's attribute. The rest have their own loaders. A purpose
        /// type with no case, or a loader that returns null, makes the method return null without
        /// calling Init.
        /// </summary>
        public Objects.Template.TemplateBase GetTagInTemplate(Objects.Template.TemplateBaseHelper t, string SessionDir, int Key, PurposeTypeEnum PurposeType)
        {
            Objects.Template.TemplateBase tag = null;
            switch (PurposeType)
            {
                case PurposeTypeEnum.ElasticMaterial:
                case PurposeTypeEnum.ConcreteMaterial:
                case PurposeTypeEnum.SteelMaterial:
                case PurposeTypeEnum.MomentCurvature:
                case PurposeTypeEnum.GeotecnicalMaterial:
                case PurposeTypeEnum.FiberMaterial:
                case PurposeTypeEnum.RectangularSection:
                case PurposeTypeEnum.SlabCompositeSection:
                    {
                        var tableName = DbTable.GetTableName(PurposeType);
                        var attributeTable = DbTable.GetTableDbAttribute(tableName);
                        // The entity type is only known at run time from the table attribute, so
                        // it is passed as a Type value rather than as a generic argument.
                        tag = CallGetTagInTemplate(SessionDir, this, attributeTable.type, tableName, Key);
                        if (tag == null)
                        {
                            Logger.Log(string.Format("Error in dbSQLServerModelManager>GetTagInTemplate: tag is null, PurposeType = {0}", PurposeType.ToString()), DebugLevel.Standard);
                            return null;
                        }
                        break;
                    }
                case PurposeTypeEnum.MasonryMaterial:
                    tag = GetTagInTemplate<MasonryMaterial>(SessionDir, "dbo.MaterialsMasonry", Key);
                    break;

                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.PointLoad:
                case PurposeTypeEnum.VaultLoad:
                case PurposeTypeEnum.VehicleLoad:
                    tag = GetLoadTemplate(SessionDir, Key);
                    break;
                case PurposeTypeEnum.GroupObjects:
                    tag = GetGroupObjects(SessionDir, Key);
                    break;
                case PurposeTypeEnum.LoadDynamicFunction:
                    tag = GetLoadDynamicFunction(SessionDir, Key);
                    break;
                case PurposeTypeEnum.Schema:
                    tag = GetSchema(SessionDir, Key);
                    break;
                case PurposeTypeEnum.BeamColumn:
                    tag = GetBeamColumnTemplate(SessionDir, Key);
                    break;
                default:
                    // The result stays null here, so the caller receives null after this log
                    // entry.
                    Logger.Log("Error in dbSQLServerModelManager>GetTagInTemplate: caso non previsto", DebugLevel.Standard);
                    break;
            }
            if (tag != null) tag.Init(t);
            return tag;
        }
        /// <summary>
        /// Finds the non-public instance method GetDefaultTemplateList by name, closes it over the
        /// entity type mapped from PurposeType, and invokes it with SessionDir, PurposeType and
        /// Regulation. IsExistent is not forwarded. Through reflection, GetMethod throws when
        /// several overloads share the name and returns null when none is found. Invoke wraps
        /// exceptions from the target in TargetInvocationException. The as cast yields null if the
        /// result is not that SortedList type.
        /// </summary>
        public SortedList<int, Objects.Template.TemplateBase> GetDefaultTemplateListFromDB(string SessionDir, PurposeTypeEnum PurposeType, RegulationEnum Regulation, bool IsExistent)
        {
            var attributeTable = DbTable.GetTableDbAttribute(DbTable.GetTableName(PurposeType));
            Type myGeneric = this.GetType();
            MethodInfo method = myGeneric.GetMethod("GetDefaultTemplateList", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo generic = method.MakeGenericMethod(attributeTable.type);
            return generic.Invoke(this, new object[] { SessionDir, PurposeType, Regulation }) as SortedList<int, Objects.Template.TemplateBase>;
        }
        /// <summary>
        /// The template index and the three group-object CSVs are deleted outright. Each typed
        /// table is rewritten by DeleteTable so that only its negative-key rows survive.
        /// StopThreadWriter is called only after every table has been handled.
        /// </summary>
        public void DeleteAllTemplates(string SessionDir)
        {
            DeleteFileTable(SessionDir, "dbo.Templates");

            DeleteTable<MasonryMaterial>(SessionDir, "dbo.MaterialsMasonry", "Key");
            DeleteTable<GeotecnicalMaterial>(SessionDir, "dbo.GeotecnicalMaterial", "Key");
            DeleteTable<SteelMaterial>(SessionDir, "dbo.MaterialsSteel", "Key");
            DeleteTable<FiberMaterial>(SessionDir, "dbo.FiberMaterial", "Key");
            DeleteTable<ElasticIsotropicMaterial>(SessionDir, "dbo.MaterialsElasticIsotropic", "Key");
            DeleteTable<MomentCurvature>(SessionDir, "dbo.MomentCurvature", "Key");
            DeleteTable<ConcreteMaterial>(SessionDir, "dbo.MaterialsConcrete", "Key");
            DeleteTable<Objects.Section.RectangularSectionTemplate>(SessionDir, "dbo.RectangularSectionTemplate", "Key");
            DeleteTable<Objects.Section.SlabCompositeSectionTemplate>(SessionDir, "dbo.SlabCompositeSectionTemplate", "Key");
            DeleteTable<Objects.Loads.LoadTemplate>(SessionDir, "dbo.LoadTemplate", "Key");
            DeleteTable<Objects.Loads.LoadTemplateItem>(SessionDir, "dbo.LoadTemplateItem", "Key");
            DeleteFileTable(SessionDir, "dbo.GroupObjects");
            DeleteFileTable(SessionDir, "dbo.GroupObjectsElementKeys");
            DeleteFileTable(SessionDir, "dbo.GroupObjectsChildrenKeys");
            DeleteTable<Schema>(SessionDir, "dbo.Schemas", "Key");
            DeleteTable<VehiclePath>(SessionDir, "dbo.VehiclePath", "Key");
            DeleteTable<VehiclePosition>(SessionDir, "dbo.VehiclePosition", "Key");
            DeleteTable<Objects.Section.BeamColumnTemplate>(SessionDir, "dbo.BeamColumnTemplate", "Key");
            DeleteTable<Objects.Section.BeamColumnTemplateItem>(SessionDir, "dbo.BeamColumnTemplateItem", "Key");
            DeleteTable<Objects.Loads.LoadDynamicFunction>(SessionDir, "dbo.LoadDynamicFunction", "Key");
            DeleteTable<Objects.Loads.LoadDynamicFunctionItem>(SessionDir, "dbo.LoadDynamicFunctionItem", "Key");
            TextWriterManager.StopThreadWriter();
        }
        /// <summary>
        /// Reads the table keyed by the Key column, keeps the rows whose key is below zero, deletes
        /// the CSV, and writes the kept rows back. For example, keys -2, -1, 5 and 8 leave a file
        /// with rows -2 and -1. The read must come before the delete, because the rows come from
        /// that same file.
        /// </summary>
        private void DeleteTable<tipo>(string SessionDir, string TableName, string Key = "Key")
        {
            var tags = _manager.GetSortedList<tipo>(SessionDir, TableName, Key).Where(x => x.Key < 0).Select(x => x.Value).ToList();
            var PathFileCsv = System.IO.Path.Combine(SessionDir, dbSQLserverManager.GetFileNameCsv(TableName));
            if (File.Exists(PathFileCsv)) File.Delete(PathFileCsv);
            _manager.SaveListOnCSV<tipo>(tags, TableName, SessionDir);
        }
        /// <summary>
        /// Removes the table's CSV whatever it contains. The Exists check makes a missing file a
        /// no-op.
        /// </summary>
        private void DeleteFileTable(string SessionDir, string TableName)
        {
            var PathFileCsv = System.IO.Path.Combine(SessionDir, dbSQLserverManager.GetFileNameCsv(TableName));
            if (File.Exists(PathFileCsv)) File.Delete(PathFileCsv);
        }
        /// <summary>
        /// Writes the full template objects for PurposeType through SaveTemplateTable first. It
        /// then writes one TemplateBaseHelper per item, in key order, to dbo.Templates, which
        /// GetTemplates later reads back.
        /// </summary>
        public void SaveTemplatesOnDB(string PathSessionDir, PurposeTypeEnum PurposeType, SortedList<int, Objects.Template.TemplateBase> items)
        {
            SaveTagInTemplate(PathSessionDir, PurposeType, items);
            var TemplateHelpers = new List<Objects.Template.TemplateBaseHelper>();
            foreach (var template in items.Values)
            {
                TemplateHelpers.Add(new Objects.Template.TemplateBaseHelper(template));
            }
            _manager.SaveListOnCSV<Objects.Template.TemplateBaseHelper>(TemplateHelpers, "dbo.Templates", PathSessionDir);
        }
        private void SaveTagInTemplate(string SessionDir, PurposeTypeEnum PurposeType, SortedList<int, Objects.Template.TemplateBase> items)
        {
            _manager.SaveTemplateTable(SessionDir, PurposeType, items);
        }
        /// <summary>
        /// Builds a new default template for the purpose and calls Init with the helper row t.
        /// Templates is used only to number the items of load and beam-column templates. Fiber,
        /// dynamic-function, spectrum and schema templates fall back to a new empty instance when
        /// nothing is read. Group objects are always new, and an unsupported purpose returns null.
        /// </summary>
        public Objects.Template.TemplateBase GetDefaultTemplateFromDB(Objects.Template.TemplateBaseHelper t, string SessionDir, SortedList<int, Objects.Template.TemplateBase> Templates, PurposeTypeEnum PurposeType)
        {
            Objects.Template.TemplateBase tag = null;
            int newKey;
            switch (PurposeType)
            {
                case PurposeTypeEnum.GroupObjects:
                    tag = new GroupObjects();
                    break;
                case PurposeTypeEnum.MasonryMaterial:
                    // Masonry reads its default existing material (IsExistent true), while steel and
                    // geotechnical pass false.
                    tag = GetMasonryMaterial(SessionDir, IsExistent: true);
                    break;
                case PurposeTypeEnum.SteelMaterial:
                    tag = GetSteelMaterial(SessionDir, IsExistent: false);
                    break;
                case PurposeTypeEnum.ElasticMaterial:
                    tag = this.GetDefaultTemplate<Objects.Material.ElasticIsotropicMaterial>(SessionDir, "dbo.MaterialsElasticIsotropic");
                    break;
                case PurposeTypeEnum.ConcreteMaterial:
                    tag = this.GetDefaultTemplate<Objects.Material.ConcreteMaterial>(SessionDir, "dbo.MaterialsConcrete");
                    break;
                case PurposeTypeEnum.RectangularSection:
                    tag = this.GetDefaultTemplate<Objects.Section.RectangularSectionTemplate>(SessionDir, "dbo.RectangularSectionTemplate");
                    break;
                case PurposeTypeEnum.SlabCompositeSection:
                    tag = this.GetDefaultTemplate<Objects.Section.SlabCompositeSectionTemplate>(SessionDir, "dbo.SlabCompositeSectionTemplate");
                    break;
                case PurposeTypeEnum.FiberMaterial:
                    tag = this.GetDefaultTemplate<FiberMaterial>(SessionDir, "dbo.FiberMaterial");
                    if (tag == null) tag = new FiberMaterial();
                    break;
                case PurposeTypeEnum.LoadDynamicFunction:
                    tag = this.GetDefaultTemplate<Objects.Loads.LoadDynamicFunction>(SessionDir, "dbo.LoadDynamicFunction");
                    if (tag == null) tag = new Objects.Loads.LoadDynamicFunction();
                    break;
                case PurposeTypeEnum.MomentCurvature:
                    tag = this.GetDefaultTemplate<MomentCurvature>(SessionDir, "dbo.MomentCurvature");
                    break;
                case PurposeTypeEnum.AccSpectrum:
                    tag = this.GetDefaultTemplate<Objects.Spettri.AccSpectrum>(SessionDir, "dbo.AccSpectrum");
                    if (tag == null) tag = new Objects.Spettri.AccSpectrum();
                    break;
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.PointLoad:
                case PurposeTypeEnum.VaultLoad:
                case PurposeTypeEnum.VehicleLoad:
                    // un carico combinazione contiene di default un solo load item.
                    var loadTemplate = GetLoadTemplate(SessionDir, PurposeType);
                    // Numbers the single item one past the last load item key found in Templates.
                    // The default load template must hold at least one item, since the first one
                    // is taken and renumbered. For example, if the last key is 41, the item gets
                    // Key 42, Chiave 1 and IdLoadTemplate t.Key.
                    newKey = GetLoadTemplateItemLastKeyInDB(Templates) + 1;
                    var loadTemplateItem = loadTemplate.LoadtemplateItemList.Values.FirstOrDefault();
                    loadTemplateItem.Key = newKey;
                    loadTemplateItem.Chiave = 1;
                    loadTemplateItem.IdLoadTemplate = t.Key;
                    // The item reference was taken before Clear, so re-adding it under Chiave 1
                    // leaves the list holding exactly that one item.
                    loadTemplate.LoadtemplateItemList.Clear();
                    loadTemplate.LoadtemplateItemList.Add(loadTemplateItem.Chiave, loadTemplateItem);
                    tag = loadTemplate;
                    break;
                case PurposeTypeEnum.Schema:
                    tag = GetSchema(SessionDir, PurposeType);
                    if (tag == null) tag = new Schema();
                    break;
                case PurposeTypeEnum.GeotecnicalMaterial:
                    tag = GetGeotecnicalMaterial(SessionDir, IsExistent: false);
                    break;
                case PurposeTypeEnum.BeamColumn:
                    // Reads the beam-column template stored under key -1 and numbers its items
                    // consecutively after the last key. For example, if the last key is 10 and
                    // there are three items, they get keys 11, 12 and 13, each with ParentKey
                    // t.Key.
                    var beamColumnTemplate = GetBeamColumnTemplate(SessionDir, -1);
                    newKey = GetBeamColumnTemplateItemLastKeyInDB(SessionDir, Templates);
                    foreach (var item in beamColumnTemplate.ItemList.Values)
                    {
                        item.Key = ++newKey;
                        item.ParentKey = t.Key;
                    }
                    tag = beamColumnTemplate;
                    break;
                default:
                    Logger.Log("in dbSQLServerModelManager>GetDefaultTagInTemplateFromDB: case not available", DebugLevel.Standard);
                    break;
            }
            if (tag != null) tag.Init(t);
            return tag;
        }
        /// <summary>
        /// Loads the group-object rows and then fills their inner collections from the element-keys
        /// and children-keys tables, all in the same dictionary. The indexer throws
        /// KeyNotFoundException when Id is absent, and the as cast yields null for a value of
        /// another type.
        /// </summary>
        private GroupObjects GetGroupObjects(string SessionDir, int Id)
        {
            Dictionary<int, object> gos = new Dictionary<int, object>();
            _manager.GetDictionary<int, object, GroupObjects>(SessionDir, ref gos, "dbo.GroupObjects", "Key");
            _manager.GetInnerDictionary<int, object, GroupObjects>(SessionDir, ref gos, "dbo.GroupObjectsElementKeys");
            _manager.GetInnerDictionary<int, object, GroupObjects>(SessionDir, ref gos, "dbo.GroupObjectsChildrenKeys");
            return gos[Id] as GroupObjects;
        }
        /// <summary>
        /// Loads the function headers and all function items, appends to function Id the items
        /// whose ParentKey equals Id, and sorts them by Time. For example, times 0.5, 0.0 and 1.0
        /// end up as 0.0, 0.5 and 1.0. OrderBy is stable, so items with equal times keep their read
        /// order. A missing Id throws at the indexer.
        /// </summary>
        private Objects.Loads.LoadDynamicFunction GetLoadDynamicFunction(string SessionDir, int Id)
        {
            Dictionary<int, object> coll = new Dictionary<int, object>();
            _manager.GetDictionary<int, object, Objects.Loads.LoadDynamicFunction>(SessionDir, ref coll, "dbo.LoadDynamicFunction", "Key");
            var functionItems = _manager.GetList<Objects.Loads.LoadDynamicFunctionItem>(SessionDir, "dbo.LoadDynamicFunctionItem");
            var t = coll[Id] as Objects.Loads.LoadDynamicFunction;
            foreach (var item in functionItems)
            {
                if (item.ParentKey == Id)
                {
                    t.Values.Add(item);
                }
            }
            t.Values = t.Values.OrderBy(x => x.Time).ToList();
            return t;
        }
        /// <summary>
        /// Reads only the rows whose Key column equals key. FirstOrDefault returns null when there
        /// are none.
        /// </summary>
        public TextureF GetTextureByKey(string SessionDir, int key)
        {
            return _manager.GetList<TextureF>(SessionDir, "dbo.Texture", "Key", key).FirstOrDefault();
        }
        public System.Collections.Generic.List<TextureF> GetTextures(string SessionDir) 
        {
            return _manager.GetList<TextureF>(SessionDir, "dbo.Texture");
        }
        /// <summary>
        /// Same rows as GetTextures, but keyed by the Key column.
        /// </summary>
        public System.Collections.Generic.SortedList<int, TextureF> GetSortedListTextures(string SessionDir)
        {
            return _manager.GetSortedList<TextureF>(SessionDir, "dbo.Texture", "Key");
        }
        /// <summary>
        /// Action tables are keyed by their Id column, not by Key.
        /// </summary>
        public SortedList<int, Objects.Loads.ActionTable> GetActionTables(string SessionDir)
        {
            return _manager.GetSortedList<Objects.Loads.ActionTable>(SessionDir, "dbo.ActionTable", "Id");
        }
        /// <summary>
        /// Clears the whole table through _manager.DeleteTable, which keeps no rows, unlike this
        /// class's private DeleteTable. It then writes every value in key order and stops the
        /// writer thread after the save.
        /// </summary>
        public void SaveActionTables(SortedList<int, Objects.Loads.ActionTable> sortedList, string SessionDir)
        {
            _manager.DeleteTable("dbo.ActionTable");
            _manager.SaveListOnCSV(sortedList.Values.ToList(), "dbo.ActionTable", SessionDir);
            TextWriterManager.StopThreadWriter();
        }
    }
}
