/*
 * Maps a template's PurposeTypeEnum to the WPF panel that edits it, then routes later operations
 * on that panel back to the right concrete control type. GetElementDetailUserControl builds and
 * initialises the panel through one private factory per kind and stores the kind in the control's
 * Tag. ChangeNameTemplate, IsValidated, RefreshBinding, Update and GetIdScheda read that Tag to
 * choose their cast. The Tag is the only link between building a panel and the later calls, so a
 * control passed back in must have been built here or carry a matching Tag. The static Dispose
 * releases three combo helpers that belong to no instance.
 */
using CommonIDEControls;
using IDEcontrols.Load;
using IDEcontrols.Material;
using IDEcontrols.Sections;
using ModelLibrary;
using Objects.Loads;
using Objects.Material;
using Objects.Object;
using Objects.Section;
using Objects.Template;

using System.Windows;

using System.Windows.Controls;

using UtilityLibrary.Tipi;

namespace IDEcontrols.Template
{
    /// <summary>
    /// Holds no instance state: each panel carries its own kind in Tag, so a single instance can
    /// serve many panels at once.
    /// </summary>
    public class ElementDetailUImanager
    {
        /// <summary>
        /// Returns a newly built, already initialised panel for TemplateSelected, or null when its
        /// purpose type has no case here. Templates goes only to the kinds whose panels take the
        /// template list: group objects, the load kinds, vehicle loads, dynamic functions, schemas
        /// and beam-columns. idScheda reaches only the masonry panel, and showPreview only the
        /// masonry and steel panels.
        /// </summary>
        public UserControl GetElementDetailUserControl(ref TemplateBase TemplateSelected, ref System.Collections.Generic.SortedList<int, TemplateBase> Templates, ref Model model,
            string PathSessionDir, int idScheda, bool showPreview)
        {
            // Stays null if the default branch runs, and is then returned as is, so the caller
            // must handle a null panel.
            UserControl uc = null;
            switch (TemplateSelected.PurposeType)
            {
                // Spectrum panels are built and tagged here, but none of the dispatching methods
                // below has a case for them, so they fall to those methods' defaults.
                case PurposeTypeEnum.AccSpectrum:
                    uc = GetAccSpectrumUserControl(ref TemplateSelected, ref model, PathSessionDir);
                    break;

                case PurposeTypeEnum.GroupObjects:
                    uc = GetGroupObjectsUserControl(ref TemplateSelected, ref model, PathSessionDir, ref Templates);
                    break;

                case PurposeTypeEnum.MasonryMaterial:
                    uc = GetMasonryMaterialsUserControl(ref TemplateSelected, ref model, PathSessionDir, idScheda, showPreview);
                    break;

                case PurposeTypeEnum.SteelMaterial:
                    uc = GetSteelMaterialsUserControl(ref TemplateSelected, ref model, PathSessionDir,showPreview);
                    break;

                case PurposeTypeEnum.FiberMaterial:
                    uc = GetFiberMaterialsUserControl(ref TemplateSelected, ref model, PathSessionDir);
                    break;

                case PurposeTypeEnum.ElasticMaterial:
                    uc = GetElasticIsotropicMaterialUserControl(ref TemplateSelected, ref model, PathSessionDir);
                    break;

                case PurposeTypeEnum.MomentCurvature:
                    uc = GetMomentCurvatureUserControl(ref TemplateSelected, ref model, PathSessionDir);
                    break;

                // The area, line, point and vault load templates share one panel type.
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.PointLoad:
                case PurposeTypeEnum.VaultLoad:
                    // Each of the four kinds still gets its own new LoadTemplateUserControl, and
                    // the Tag keeps the exact kind even though the panel type is shared.
                    uc = GetDefineLoadTemplateForArea(ref TemplateSelected, ref Templates, ref model, PathSessionDir);
                    break;

                case PurposeTypeEnum.VehicleLoad:
                    uc = GetDefineLoadTemplateForVehicle(ref TemplateSelected, ref Templates, ref model, PathSessionDir);
                    break;

                case PurposeTypeEnum.RectangularSection:
                    uc = GetRectangularFrameSectionUserControl(ref TemplateSelected, ref model);
                    break;

                case PurposeTypeEnum.SlabCompositeSection:
                    uc = GetSlabCompositeSectionUserControl(ref TemplateSelected, ref model);
                    break;

                case PurposeTypeEnum.LoadDynamicFunction:
                    uc = GetLoadDynamicFunctionUserControl(ref TemplateSelected, ref Templates, ref model, PathSessionDir);
                    break;

                case PurposeTypeEnum.Schema:
                    uc = GetDefineSchemaForVehicle(ref TemplateSelected, ref Templates, ref model, PathSessionDir);
                    break;

                case PurposeTypeEnum.GeotecnicalMaterial:
                    uc = GetDefineGeotecnicalMaterial(ref TemplateSelected, ref model, PathSessionDir);
                    break;

                case PurposeTypeEnum.ConcreteMaterial:
                    uc = GetDefineConcreteMaterial(ref TemplateSelected, ref model, PathSessionDir);
                    break;

                case PurposeTypeEnum.BeamColumn:
                    uc = GetBeamColumnDetailedUserControl(ref TemplateSelected, ref Templates, ref model);
                    break;

                // An unhandled kind is logged at error level, and no exception is thrown.
                default:
                    EventLoggerAndDebug.Logger.Log("in ElementDetailUImanager>GetElementDetailUserControl>case not allowed", EventLoggerAndDebug.DebugLevel.Errors);
                    break;
            }
            // Tag is written only on a built panel. For example, a steel template yields a
            // SteelMaterialAdvancedUserControl tagged SteelMaterial, and a later IsValidated call
            // on it casts back to that type.
            if (uc != null)
                uc.Tag = TemplateSelected.PurposeType;

            return uc;
        }

        /// <summary>
        /// Passes a new template name on to the panel. A null control is ignored. A non-null
        /// control must have a PurposeTypeEnum in Tag, because unboxing a null Tag to the enum
        /// throws.
        /// </summary>
        public void ChangeNameTemplate(ref UserControl uc, string name)
        {
            if (uc != null)
            {
                // Each cast assumes the panel is the type GetElementDetailUserControl created for
                // that Tag. A control whose Tag names a different kind throws
                // InvalidCastException.
                switch ((PurposeTypeEnum)uc.Tag)
                {
                    case PurposeTypeEnum.MasonryMaterial:
                        ((MasonryMaterialUserControl)uc).ChangeNameTemplate(name);
                        break;
                    case PurposeTypeEnum.SteelMaterial:
                        ((SteelMaterialAdvancedUserControl)uc).ChangeNameTemplate(name);
                        break;
                    case PurposeTypeEnum.FiberMaterial:
                        ((FiberMaterialsUserControl)uc).ChangeNameTemplate(name);
                        break;
                    case PurposeTypeEnum.ElasticMaterial:
                        ((ElasticIsotropicMaterialsUserControl)uc).ChangeNameTemplate(name);
                        break;

                    case PurposeTypeEnum.AreaLoad:
                    case PurposeTypeEnum.LineLoad:
                    case PurposeTypeEnum.PointLoad:
                    case PurposeTypeEnum.VaultLoad:
                        ((LoadTemplateUserControl)uc).ChangeNameTemplate(name);
                        break;

                    case PurposeTypeEnum.GroupObjects:
                        ((GroupObjectsUserControl)uc).ChangeNameTemplate(name);
                        break;

                    case PurposeTypeEnum.MomentCurvature:
                        ((MomentCurvatureUserControl)uc).ChangeNameTemplate(name);
                        break;

                    case PurposeTypeEnum.VehicleLoad:
                        ((VehicleLoadTemplateUserControl)uc).ChangeNameTemplate(name);
                        break;

                    case PurposeTypeEnum.Schema:
                        ((SchemaLoadTemplateUserControl)uc).ChangeNameTemplate(name);
                        break;

                    case PurposeTypeEnum.GeotecnicalMaterial:
                        ((GeotecnicalMaterialsUserControl)uc).ChangeNameTemplate(name);
                        break;

                    case PurposeTypeEnum.ConcreteMaterial:
                        ((ConcreteMaterialsUserControl)uc).ChangeNameTemplate(name);
                        break;

                    case PurposeTypeEnum.RectangularSection:
                        ((RectangularFrameSectionUserControl)uc).ChangeNameTemplate(name);
                        break;

                    case PurposeTypeEnum.SlabCompositeSection:
                        ((SlabCompositeSectionUserControl)uc).ChangeNameTemplate(name);
                        break;

                    case PurposeTypeEnum.BeamColumn:
                        ((BeamTemplateDetailedUserControl)uc).ChangeNameTemplate(name);
                        break;

                    case PurposeTypeEnum.LoadDynamicFunction:
                        ((LoadDynamicFunctionUserControl)uc).ChangeNameTemplate(name);
                        break;

                    // Spectrum panels land here, so renaming one only logs an error.
                    default:
                        EventLoggerAndDebug.Logger.Log("in ElementDetailUImanager>ChangeNameTemplate>case not allowed", EventLoggerAndDebug.DebugLevel.Errors);
                        break;
                }
            }
        }

        /// <summary>
        /// Asks the panel whether its inputs are acceptable. The result starts as true, so a null
        /// control, a control with no Tag and an unhandled kind all count as valid; an unhandled
        /// kind is also logged as an error. Only a panel that itself returns false makes this
        /// method return false.
        /// </summary>
        public bool IsValidated(ref UserControl uc)
        {
            bool ret = true;
            if (uc != null && uc.Tag != null)
            {
                // The cast runs only after the null checks above, so this switch cannot fail on a
                // missing Tag.
                switch ((PurposeTypeEnum)uc.Tag)
                {
                    case PurposeTypeEnum.MasonryMaterial:
                        ret = ((MasonryMaterialUserControl)uc).IsValidated();
                        break;
                    case PurposeTypeEnum.SteelMaterial:
                        ret = ((SteelMaterialAdvancedUserControl)uc).IsValidated();
                        break;
                    case PurposeTypeEnum.FiberMaterial:
                        ret = ((FiberMaterialsUserControl)uc).IsValidated();
                        break;
                    case PurposeTypeEnum.ElasticMaterial:
                        ret = ((ElasticIsotropicMaterialsUserControl)uc).IsValidated();
                        break;

                    case PurposeTypeEnum.AreaLoad:
                    case PurposeTypeEnum.LineLoad:
                    case PurposeTypeEnum.PointLoad:
                    case PurposeTypeEnum.VaultLoad:
                        ret = ((LoadTemplateUserControl)uc).IsValidated();
                        break;

                    case PurposeTypeEnum.VehicleLoad:
                        ret = ((VehicleLoadTemplateUserControl)uc).IsValidated();
                        break;

                    case PurposeTypeEnum.GroupObjects:
                        ret = ((GroupObjectsUserControl)uc).IsValidated();
                        break;

                    case PurposeTypeEnum.RectangularSection:
                        ret = ((RectangularFrameSectionUserControl)uc).IsValidated();
                        break;

                    case PurposeTypeEnum.SlabCompositeSection:
                        ret = ((SlabCompositeSectionUserControl)uc).IsValidated();
                        break;

                    case PurposeTypeEnum.MomentCurvature:
                        ret = ((MomentCurvatureUserControl)uc).IsValidated();
                        break;

                    case PurposeTypeEnum.Schema:
                        ret = ((SchemaLoadTemplateUserControl)uc).IsValidated();
                        break;

                    case PurposeTypeEnum.GeotecnicalMaterial:
                        ret = ((GeotecnicalMaterialsUserControl)uc).IsValidated();
                        break;

                    case PurposeTypeEnum.ConcreteMaterial:
                        ret = ((ConcreteMaterialsUserControl)uc).IsValidated();
                        break;

                    case PurposeTypeEnum.BeamColumn:
                        ret = ((BeamTemplateDetailedUserControl)uc).IsValidated();
                        break;

                    case PurposeTypeEnum.LoadDynamicFunction:
                        ret = ((LoadDynamicFunctionUserControl)uc).IsValidated();
                        break;

                    default:
                        EventLoggerAndDebug.Logger.Log("in ElementDetailUImanager>IsValidated>case not allowed", EventLoggerAndDebug.DebugLevel.Errors);
                        break;
                }
            }
            else if (uc != null && uc.Tag == null)
            {   //è un table, va bene così
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Refreshes only the load, dynamic-function, vehicle and schema panels. The schema panel
        /// reloads its paths grid instead of rebinding. Like ChangeNameTemplate, it needs a
        /// non-null Tag on any non-null control.
        /// </summary>
        public void RefreshBinding(ref UserControl uc)
        {
            if (uc != null)
            {
                switch ((PurposeTypeEnum)uc.Tag)
                {
                    case PurposeTypeEnum.AreaLoad:
                    case PurposeTypeEnum.LineLoad:
                    case PurposeTypeEnum.PointLoad:
                    case PurposeTypeEnum.VaultLoad:
                        ((LoadTemplateUserControl)uc).RefreshBinding();
                        break;

                    case PurposeTypeEnum.LoadDynamicFunction:
                        ((LoadDynamicFunctionUserControl)uc).RefreshBinding();
                        break;

                    case PurposeTypeEnum.VehicleLoad:
                        ((VehicleLoadTemplateUserControl)uc).RefreshBinding();
                        break;

                    case PurposeTypeEnum.Schema:
                        ((SchemaLoadTemplateUserControl)uc).Refresh_DataGridPaths();
                        break;

                    // Material, section and moment-curvature panels reach this branch on every
                    // Update, because Update always ends by calling this method. It logs at
                    // warning level, not error.
                    default:
                        EventLoggerAndDebug.Logger.Log("in ElementDetailUImanager>Update>case not allowed", EventLoggerAndDebug.DebugLevel.Warning);
                        break;
                }
            }
        }

        /// <summary>
        /// Re-runs the parameterless Init of the panel's concrete type, then always calls
        /// RefreshBinding. Group-object, beam-column and spectrum panels have no case, and with no
        /// default branch they are skipped without any log.
        /// </summary>
        public void Update(ref UserControl uc)
        {
            if (uc != null)
            {
                switch ((PurposeTypeEnum)uc.Tag)
                {
                    case PurposeTypeEnum.MasonryMaterial:
                        ((MasonryMaterialUserControl)uc).Init();
                        break;
                    case PurposeTypeEnum.SteelMaterial:
                        ((SteelMaterialAdvancedUserControl)uc).Init();
                        break;
                    case PurposeTypeEnum.FiberMaterial:
                        ((FiberMaterialsUserControl)uc).Init();
                        break;
                    case PurposeTypeEnum.ElasticMaterial:
                        ((ElasticIsotropicMaterialsUserControl)uc).Init();
                        break;

                    case PurposeTypeEnum.AreaLoad:
                    case PurposeTypeEnum.LineLoad:
                    case PurposeTypeEnum.PointLoad:
                    case PurposeTypeEnum.VaultLoad:
                        ((LoadTemplateUserControl)uc).Init();
                        break;

                    case PurposeTypeEnum.VehicleLoad:
                        ((VehicleLoadTemplateUserControl)uc).Init();
                        break;

                    case PurposeTypeEnum.RectangularSection:
                        ((RectangularFrameSectionUserControl)uc).Init();
                        break;

                    case PurposeTypeEnum.SlabCompositeSection:
                        ((SlabCompositeSectionUserControl)uc).Init();
                        break;

                    case PurposeTypeEnum.MomentCurvature:
                        ((MomentCurvatureUserControl)uc).Init();
                        break;

                    case PurposeTypeEnum.Schema:
                        ((SchemaLoadTemplateUserControl)uc).Init();
                        break;

                    case PurposeTypeEnum.GeotecnicalMaterial:
                        ((GeotecnicalMaterialsUserControl)uc).Init();
                        break;

                    case PurposeTypeEnum.ConcreteMaterial:
                        ((ConcreteMaterialsUserControl)uc).Init();
                        break;

                    case PurposeTypeEnum.LoadDynamicFunction:
                        ((LoadDynamicFunctionUserControl)uc).Init();
                        break;
                }
            }

            // Runs even for a null control, which RefreshBinding ignores. For load, vehicle,
            // schema and dynamic-function panels this means Init first, then the refresh.
            RefreshBinding(ref uc);
        }

        /// <summary>
        /// Reads idScheda back from masonry-material and rectangular-section panels only. A null
        /// control, a missing Tag or any other kind returns 0, so the caller cannot tell those
        /// cases from a panel that itself reports 0.
        /// </summary>
        internal int GetIdScheda(UserControl uc)
        {
            if (uc != null && uc.Tag != null)
                switch ((PurposeTypeEnum)uc.Tag)
                {
                    case PurposeTypeEnum.MasonryMaterial:
                        return ((MasonryMaterialUserControl)uc).GetIdScheda();

                    case PurposeTypeEnum.RectangularSection:
                        return ((RectangularFrameSectionUserControl)uc).GetIdScheda();

                    default:
                        break;
                }
            return 0;
        }

        /// <summary>
        /// Static and independent of any instance: it calls Dispose on ComboAreaLoad, ComboLineLoad
        /// and ComboLoadConditions, in that order.
        /// </summary>
        public static void Dispose()
        {
            ComboAreaLoad.Dispose();
            ComboLineLoad.Dispose();
            ComboLoadConditions.Dispose();
        }

        /// <summary>
        /// Each factory below creates a new panel, narrows the template to its concrete type and
        /// hands it to the panel's Init. The narrowed local is passed by ref, so anything Init
        /// assigns to it stays in that local and never reaches the caller's TemplateSelected. With
        /// as, a template of another type arrives in Init as null instead of throwing.
        /// </summary>
        private UserControl GetBeamColumnDetailedUserControl(ref TemplateBase t, ref System.Collections.Generic.SortedList<int, TemplateBase> Templates, ref Model model)
        {
            BeamTemplateDetailedUserControl uc = new BeamTemplateDetailedUserControl();
            BeamColumnTemplate tBeamColumn = t as BeamColumnTemplate;
            uc.Init(ref tBeamColumn, ref Templates, ref model);
            return uc;
        }

        /// <summary>
        /// The slab composite panel gets the narrowed template and the whole model by ref, but not
        /// the template list.
        /// </summary>
        private UserControl GetSlabCompositeSectionUserControl(ref TemplateBase t, ref Model model)
        {
            SlabCompositeSectionUserControl uc = new SlabCompositeSectionUserControl();
            SlabCompositeSectionTemplate tSlabComposite = t as SlabCompositeSectionTemplate;
            uc.Init(ref tSlabComposite, ref model);
            return uc;
        }

        /// <summary>
        /// Same shape as the slab factory; this panel is also one of the two kinds GetIdScheda can
        /// read from.
        /// </summary>
        private UserControl GetRectangularFrameSectionUserControl(ref TemplateBase t, ref Model model)
        {
            RectangularFrameSectionUserControl uc = new RectangularFrameSectionUserControl();
            RectangularSectionTemplate tRectangular = t as RectangularSectionTemplate;
            uc.Init(ref tRectangular, ref model);
            return uc;
        }

        /// <summary>
        /// The spectrum type is written with its full namespace, because Objects.Spettri is not
        /// among the imports.
        /// </summary>
        private UserControl GetAccSpectrumUserControl(ref TemplateBase t, ref Model model, string PathSessionDir)
        {
            SpectrumUserControl uc = new SpectrumUserControl();
            Objects.Spettri.AccSpectrum tSpettro = t as Objects.Spettri.AccSpectrum;
            uc.Init(ref tSpettro, ref model);
            return uc;
        }

        /// <summary>
        /// Here Templates comes last in the parameter list, unlike in the load factories, and Init
        /// receives it after the model.
        /// </summary>
        private UserControl GetGroupObjectsUserControl(ref TemplateBase t, ref Model model, string PathSessionDir, ref System.Collections.Generic.SortedList<int, TemplateBase> Templates)
        {
            GroupObjectsUserControl uc = new GroupObjectsUserControl();
            GroupObjects tGroup = t as GroupObjects;
            uc.Init(ref tGroup, ref model, ref Templates);
            return uc;
        }

        /// <summary>
        /// The masonry panel gets only the model's IsLocked flag, not the model itself, together
        /// with the caller's idScheda and showPreview.
        /// </summary>
        private UserControl GetMasonryMaterialsUserControl(ref TemplateBase t, ref Model model, string PathSessionDir, int idScheda, bool showPreview)
        {
            MasonryMaterialUserControl uc = new MasonryMaterialUserControl();
            MasonryMaterial tMasonry = t as MasonryMaterial;
            uc.Init(ref tMasonry, model.IsLocked, idScheda,showPreview);
            return uc;
        }

        /// <summary>
        /// The elastic isotropic panel gets the whole model by ref, like the fiber and concrete
        /// panels.
        /// </summary>
        private UserControl GetElasticIsotropicMaterialUserControl(ref TemplateBase t, ref Model model, string PathSessionDir)
        {
            ElasticIsotropicMaterialsUserControl uc = new ElasticIsotropicMaterialsUserControl();
            ElasticIsotropicMaterial tElasticIsotropic = t as ElasticIsotropicMaterial;
            uc.Init(ref tElasticIsotropic, ref model);
            return uc;
        }

        /// <summary>
        /// Like masonry, the moment-curvature panel sees only the lock flag of the model.
        /// </summary>
        private UserControl GetMomentCurvatureUserControl(ref TemplateBase t, ref Model model, string PathSessionDir)
        {
            MomentCurvatureUserControl uc = new MomentCurvatureUserControl();
            MomentCurvature tMoment = t as MomentCurvature;
            uc.Init(ref tMoment, model.IsLocked);
            return uc;
        }

        /// <summary>
        /// The steel panel gets the lock flag and showPreview, but no idScheda.
        /// </summary>
        private UserControl GetSteelMaterialsUserControl(ref TemplateBase t, ref Model model, string PathSessionDir,bool showPreview)
        {
            SteelMaterialAdvancedUserControl uc = new SteelMaterialAdvancedUserControl();
            SteelMaterial tSteel = t as SteelMaterial;
            uc.Init(ref tSteel, model.IsLocked, showPreview);
            return uc;
        }

        /// <summary>
        /// The fiber panel gets the whole model, with no lock flag passed on its own.
        /// </summary>
        private UserControl GetFiberMaterialsUserControl(ref TemplateBase t, ref Model model, string PathSessionDir)
        {
            FiberMaterialsUserControl uc = new FiberMaterialsUserControl();
            FiberMaterial tFiber = t as FiberMaterial;
            uc.Init(ref tFiber, ref model);
            return uc;
        }

        /// <summary>
        /// Uses a direct cast, so a template that is not a LoadTemplate throws InvalidCastException
        /// here instead of reaching Init as null. This one factory serves the area, line, point and
        /// vault kinds.
        /// </summary>
        private UserControl GetDefineLoadTemplateForArea(ref TemplateBase t, ref System.Collections.Generic.SortedList<int, TemplateBase> Templates, ref Model model, string PathSessionDir)
        {
            LoadTemplateUserControl uc = new LoadTemplateUserControl();
            LoadTemplate tModal = (LoadTemplate)t;
            uc.Init(ref tModal, ref Templates, ref model);
            return uc;
        }

        /// <summary>
        /// Also a direct cast: the template must be a LoadDynamicFunction, or the call throws
        /// before any panel is initialised.
        /// </summary>
        private UserControl GetLoadDynamicFunctionUserControl(ref TemplateBase t, ref System.Collections.Generic.SortedList<int, TemplateBase> Templates, ref Model model, string PathSessionDir)
        {
            LoadDynamicFunctionUserControl uc = new LoadDynamicFunctionUserControl();
            LoadDynamicFunction tModal = (LoadDynamicFunction)t;
            uc.Init(ref tModal, ref Templates, ref model);
            return uc;
        }


        /// <summary>
        /// Serves the Schema purpose type. The template must be a
        /// ModelLibrary.Wizard.Bridge.Schema, or the direct cast throws.
        /// </summary>
        private UserControl GetDefineSchemaForVehicle(ref TemplateBase t, ref System.Collections.Generic.SortedList<int, TemplateBase> Templates, ref Model model, string PathSessionDir)
        {
            SchemaLoadTemplateUserControl uc = new SchemaLoadTemplateUserControl();
            ModelLibrary.Wizard.Bridge.Schema tModal = (ModelLibrary.Wizard.Bridge.Schema)t;
            uc.Init(ref tModal, ref Templates, ref model);
            return uc;
        }

        /// <summary>
        /// The concrete panel gets the template narrowed with as and the whole model by ref.
        /// </summary>
        private UserControl GetDefineConcreteMaterial(ref TemplateBase t, ref Model model, string PathSessionDir)
        {
            ConcreteMaterialsUserControl uc = new ConcreteMaterialsUserControl();
            ConcreteMaterial tConcrete = t as ConcreteMaterial;
            uc.Init(ref tConcrete, ref model);
            return uc;
        }

        /// <summary>
        /// The geotechnical panel's Init takes only the template, with neither the model nor its
        /// lock flag.
        /// </summary>
        private UserControl GetDefineGeotecnicalMaterial(ref TemplateBase t, ref Model model, string PathSessionDir)
        {
            GeotecnicalMaterialsUserControl uc = new GeotecnicalMaterialsUserControl();
            GeotecnicalMaterial tGeotechnical = t as GeotecnicalMaterial;
            uc.Init(ref tGeotechnical);
            return uc;
        }


        /// <summary>
        /// Vehicle loads are also LoadTemplate objects but get a VehicleLoadTemplateUserControl.
        /// The purpose type, not the template class, decides which panel is built.
        /// </summary>
        private UserControl GetDefineLoadTemplateForVehicle(ref TemplateBase t, ref System.Collections.Generic.SortedList<int, TemplateBase> Templates, ref Model model, string PathSessionDir)
        {
            VehicleLoadTemplateUserControl uc = new VehicleLoadTemplateUserControl();
            LoadTemplate tModal = (LoadTemplate)t;
            uc.Init(ref tModal, ref Templates, ref model);
            return uc;
        }

        internal void Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
