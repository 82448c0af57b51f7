/*
 * Keeps the database table name for each persisted kind of object as a public const string. Each
 * constant carries a TableDb attribute that names the .NET type stored in that table and flags
 * that describe the table's shape and its Purpose (Model, Template or Output). Callers use the
 * constants directly as table names. GetTableDbAttribute goes the other way: it scans the class's
 * public fields by reflection and returns the attribute of the field whose value equals a given
 * name. GetTableName turns a template kind into its table constant. The class holds no state
 * beyond the constants, so calls need no order, but lookups match on the string value, so each
 * value must stay distinct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Tipi;
using Objects.Object;
using Objects.Analyses;
using Objects.ComputationalElements;
using System.Windows;
using netDxf.Tables;
namespace Objects
{
    /// <summary>
    /// Every field here is a const string, so its value is compiled into any code that references
    /// it. Changing a value only takes effect in dependent assemblies once they are rebuilt.
    /// </summary>
    public static class DbTable
    {
        #region Info

        /// <summary>
        /// Most names follow the pattern "dbo." plus the field's own name through nameof, so this
        /// gives "dbo.ModelProperty". Because nameof produces the identifier text, renaming the
        /// field also renames the table string it yields.
        /// </summary>
        [TableDb(type = typeof(ModelInfo),
            Purpose=DBtablePurposeEnum.Model)]
        public const string ModelProperty = "dbo." + nameof(ModelProperty);

        /// <summary>
        /// The stored type lives under a nested Defaults class, but the table text comes only from
        /// the field name: "dbo.AdvancedOptionsDefault". The attribute's type, not the name, is
        /// what GetTableDbAttribute hands back for this table.
        /// </summary>
        [TableDb(type = typeof(Defaults.AdvancedOptionsDefault),
                Purpose=DBtablePurposeEnum.Model)]
        public const string AdvancedOptionsDefault= "dbo." + nameof(AdvancedOptionsDefault);

        /// <summary>
        /// The type here is nested under ModelProperty, but nameof takes only the field's
        /// identifier, so the table text is just "dbo.VitaUtile" whatever the nesting.
        /// </summary>
        [TableDb(type = typeof(ModelProperty.VitaUtile),
                Purpose=DBtablePurposeEnum.Model)]
        public const string VitaUtile = "dbo." + nameof(VitaUtile);


        /// <summary>
        /// Declares only type and Purpose, like the rest of the Info group. Region markers group
        /// lines for reading and play no part in lookup.
        /// </summary>
        [TableDb(type = typeof(ModelProperty.Soil),
            Purpose = DBtablePurposeEnum.Model)]
        public const string Soil = "dbo." + nameof(Soil);

        /// <summary>
        /// Holds the GeneralInfo type under "dbo.GeneralInfo". It sets no Add flags and no
        /// IsDynamicArray, so its attribute carries only type and Model purpose.
        /// </summary>
        [TableDb(type = typeof(ModelProperty.GeneralInfo),
                Purpose=DBtablePurposeEnum.Model)]
        public const string GeneralInfo = "dbo." + nameof(GeneralInfo);

        /// <summary>
        /// Same shape as the entry above: type plus Model purpose, with the table text taken from
        /// the field name.
        /// </summary>
        [TableDb(type = typeof(ModelProperty.BuildingInfo),
                Purpose=DBtablePurposeEnum.Model)]
        public const string BuildingInfo = "dbo." + nameof(BuildingInfo);

        /// <summary>
        /// The literal reads Spectrum where the field reads Spectral.
        /// GetTableDbAttribute("dbo.SpectrumResponseITA2018") finds this field, while
        /// "dbo.SpectralResponseITA2018" matches no field and returns null.
        /// </summary>
        [TableDb(type = typeof(ModelProperty.SpectralResponseITA2018),
                Purpose=DBtablePurposeEnum.Model)]
        public const string SpectralResponseITA2018 = "dbo.SpectrumResponseITA2018";
        
        /// <summary>
        /// The plain row table for the custom spectrum. The two tables that follow are marked
        /// IsDynamicArray and carry the related T and A types.
        /// </summary>
        [TableDb(type = typeof(ModelProperty.SpectralResponseCustom),
                Purpose=DBtablePurposeEnum.Model)]
        public const string SpectralResponseCustom = "dbo." + nameof(SpectralResponseCustom);

        /// <summary>
        /// IsDynamicArray is set here and on the next entry. Like every flag in this class it is
        /// only stored on the attribute, and it is read by whoever obtains the attribute through
        /// GetTableDbAttribute.
        /// </summary>
        [TableDb(type = typeof(ModelProperty.SpectralResponseCustomT),
                IsDynamicArray = true, 
                Purpose=DBtablePurposeEnum.Model)]
        public const string SpectralResponseCustomT = "dbo." + nameof(SpectralResponseCustomT);
    
        /// <summary>
        /// Mirrors the entry above with the A type; the name is "dbo.SpectralResponseCustomA".
        /// </summary>
        [TableDb(type = typeof(ModelProperty.SpectralResponseCustomA),
                IsDynamicArray = true, 
                Purpose=DBtablePurposeEnum.Model)]
        public const string SpectralResponseCustomA = "dbo." + nameof(SpectralResponseCustomA);

        /// <summary>
        /// Model-purpose table for the SeismicCriteria type, named "dbo.SeismicCriteria".
        /// </summary>
        [TableDb(type = typeof(ModelProperty.SeismicCriteria),
            Purpose = DBtablePurposeEnum.Model)]
        public const string SeismicCriteria = "dbo." + nameof(SeismicCriteria);
        #endregion

        /// <summary>
        /// Sits outside the Info region but has the same attribute shape: type plus Model purpose,
        /// with no Add flags.
        /// </summary>
        [TableDb(type = typeof(SeismicVulnerabilityAssessment.SeismicVulnerability),
               Purpose = DBtablePurposeEnum.Model)]
        public const string SeismicVulnerability = "dbo." + nameof(SeismicVulnerability);


        /// <summary>
        /// Item table whose type is nested in SeismicVulnerabilityAssessment, next to the table
        /// above; the name is "dbo.SeismicVulnerabilityItem".
        /// </summary>
        [TableDb(type = typeof(SeismicVulnerabilityAssessment.SeismicVulnerabilityItem),
               Purpose = DBtablePurposeEnum.Model)]
        public const string SeismicVulnerabilityItem = "dbo." + nameof(SeismicVulnerabilityItem);

        #region Geometry Element
        /// <summary>
        /// First table to set AddKeyProperty, AddNameProperty and AddElementProperty together. Most
        /// main geometry tables below repeat this trio, while their inner key tables set none of
        /// them.
        /// </summary>
        [TableDb(
                type = typeof(GeometryPanel),
                AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                Purpose=DBtablePurposeEnum.Model)]
        public const string GeometryPanel = "dbo." + nameof(GeometryPanel);

        /// <summary>
        /// The name is built as "dbo." + "GeometryPanel" + "QuadKeys", giving
        /// "dbo.GeometryPanelQuadKeys"; the underscore in the field name does not reach the table
        /// text. It shares its type with the main panel table, so only the name tells the two
        /// attributes apart.
        /// </summary>
        [TableDb(
               type = typeof(GeometryPanel),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string GeometryPanel_QuadKeys = "dbo." + nameof(GeometryPanel) + "QuadKeys";

        /// <summary>
        /// Built like the entry above, giving "dbo.GeometryPanelOpeningKeys". Renaming the
        /// GeometryPanel field would change both inner names, because they take that field's
        /// identifier through nameof.
        /// </summary>
        [TableDb(
               type = typeof(GeometryPanel),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string GeometryPanel_OpeningKeys = "dbo." + nameof(GeometryPanel) + "OpeningKeys";

        /// <summary>
        /// Main Drum table with the key, name and element flags. The five tables that follow hold
        /// its angles and its key collections.
        /// </summary>
        [TableDb(
                 type = typeof(Drum),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string Drum = "dbo." + nameof(Drum);


        /// <summary>
        /// The type is given fully qualified from the GeometryElements namespace. IsDynamicArray is
        /// set instead of the Add flags.
        /// </summary>
        [TableDb(
         type = typeof(Objects.GeometryElements.DrumAnglesDBclass),
         IsDynamicArray = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string DrumAngles = "dbo." + nameof(DrumAngles);

        /// <summary>
        /// This inner name comes from nameof of the field itself, so it is "dbo.DrumVertexKeys".
        /// That is the same shape the GeometryPanel entries reach by concatenation.
        /// </summary>
        [TableDb(
         type = typeof(Drum),
         IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string DrumVertexKeys = "dbo." + nameof(DrumVertexKeys);

        /// <summary>
        /// Another Drum inner table, "dbo.DrumRestraintKeys". All four Drum key tables declare the
        /// same type and the same flags.
        /// </summary>
        [TableDb(
         type = typeof(Drum),
         IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string DrumRestraintKeys = "dbo." + nameof(DrumRestraintKeys);

        /// <summary>
        /// Inner table "dbo.DrumQuadKeys". Since the attribute is identical to its siblings, a
        /// caller has to keep the table name to tell which collection a row belongs to.
        /// </summary>
        [TableDb(
           type = typeof(Drum),
           IsConcurrentDictionaryInnerTable = true,
          Purpose = DBtablePurposeEnum.Model)]
        public const string DrumQuadKeys = "dbo." + nameof(DrumQuadKeys);

        /// <summary>
        /// Last Drum inner table, "dbo.DrumOpeningKeys".
        /// </summary>
        [TableDb(
        type = typeof(Drum),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string DrumOpeningKeys = "dbo." + nameof(DrumOpeningKeys);

        /// <summary>
        /// The load element tables set no Add flags. Their attributes name only the type from
        /// Objects.Loads and Model purpose.
        /// </summary>
        [TableDb(
            type = typeof(Objects.Loads.VaultLoadElement),
            Purpose = DBtablePurposeEnum.Model)]
        public const string VaultLoadElement = "dbo." + nameof(VaultLoadElement);

        /// <summary>
        /// Area load elements, "dbo.AreaLoadElement", with the same attribute shape as the vault
        /// load table.
        /// </summary>
        [TableDb(
            type = typeof(Objects.Loads.AreaLoadElement),
            Purpose = DBtablePurposeEnum.Model)]
        public const string AreaLoadElement = "dbo." + nameof(AreaLoadElement);

        /// <summary>
        /// Line load elements under "dbo.LineLoadElement".
        /// </summary>
        [TableDb(
            type = typeof(Objects.Loads.LineLoadElement),
            Purpose = DBtablePurposeEnum.Model)]
        public const string LineLoadElement = "dbo." + nameof(LineLoadElement);

        /// <summary>
        /// Point load elements under "dbo.PointLoadElement"; this is the last entry of the load
        /// group.
        /// </summary>
        [TableDb(
            type = typeof(Objects.Loads.PointLoadElement),
            Purpose = DBtablePurposeEnum.Model)]
        public const string PointLoadElement = "dbo." + nameof(PointLoadElement);


        #endregion

        #region Wizard
        /// <summary>
        /// The Wizard tables take their types from ModelLibrary.Wizard namespaces and set only type
        /// and Model purpose.
        /// </summary>
        [TableDb(
            type = typeof(ModelLibrary.Wizard.Frame.SpanX),
            Purpose = DBtablePurposeEnum.Model)]
        public const string SpanX = "dbo." + nameof(SpanX);

        /// <summary>
        /// Companion to SpanX for the Y direction type, "dbo.SpanY".
        /// </summary>
        [TableDb(
           type = typeof(ModelLibrary.Wizard.Frame.SpanY),
           Purpose = DBtablePurposeEnum.Model)]
        public const string SpanY = "dbo." + nameof(SpanY);

        /// <summary>
        /// Floor type from the same Frame wizard namespace, "dbo.Floor".
        /// </summary>
        [TableDb(
           type = typeof(ModelLibrary.Wizard.Frame.Floor),
           Purpose = DBtablePurposeEnum.Model)]
        public const string Floor = "dbo." + nameof(Floor);

        /// <summary>
        /// The table text comes from the field, "dbo.WizardArchParameters", while the stored type
        /// is WizardArch. The table name and the type name do not have to match.
        /// </summary>
        [TableDb(
           type = typeof(ModelLibrary.Wizard.WizardArch),
           Purpose = DBtablePurposeEnum.Model)]
        public const string WizardArchParameters = "dbo." + nameof(WizardArchParameters);

        /// <summary>
        /// Same pattern as the arch entry: type WizardDome, table "dbo.WizardDomeParameters".
        /// </summary>
        [TableDb(
           type = typeof(ModelLibrary.Wizard.WizardDome),
           Purpose = DBtablePurposeEnum.Model)]
        public const string WizardDomeParameters = "dbo." + nameof(WizardDomeParameters);

        /// <summary>
        /// Bridge wizard type Binary under "dbo.Binary".
        /// </summary>
        [TableDb(
     type = typeof(ModelLibrary.Wizard.Bridge.Binary),
     Purpose = DBtablePurposeEnum.Model)]
        public const string Binary = "dbo." + nameof(Binary);

        /// <summary>
        /// Table "dbo.MasonryBridgeWall" for the bridge wizard wall type.
        /// </summary>
        [TableDb(
     type = typeof(ModelLibrary.Wizard.Bridge.MasonryBridgeWall),
     Purpose = DBtablePurposeEnum.Model)]
        public const string MasonryBridgeWall = "dbo." + nameof(MasonryBridgeWall);

        /// <summary>
        /// Holds BridgeDefinition rows, "dbo.BridgeDefinition".
        /// </summary>
        [TableDb(
            type = typeof(ModelLibrary.Wizard.Bridge.BridgeDefinition),
            Purpose = DBtablePurposeEnum.Model)]
        public const string BridgeDefinition = "dbo." + nameof(BridgeDefinition);

        /// <summary>
        /// Table "dbo.Corsia" for the bridge wizard type of that name.
        /// </summary>
        [TableDb(
            type = typeof(ModelLibrary.Wizard.Bridge.Corsia),
            Purpose = DBtablePurposeEnum.Model)]
        public const string Corsia = "dbo." + nameof(Corsia);

        /// <summary>
        /// Table "dbo.Abutment".
        /// </summary>
        [TableDb(
            type = typeof(ModelLibrary.Wizard.Bridge.Abutment),
            Purpose = DBtablePurposeEnum.Model)]
        public const string Abutment = "dbo." + nameof(Abutment);

        /// <summary>
        /// Bridge wizard Span type, "dbo.Span".
        /// </summary>
        [TableDb(
            type = typeof(ModelLibrary.Wizard.Bridge.Span),
            Purpose = DBtablePurposeEnum.Model)]
        public const string Span = "dbo." + nameof(Span);

        /// <summary>
        /// This literal does not follow the field name. GetTableDbAttribute("dbo.Pile") finds this
        /// field and returns the attribute whose type is Bridge.Pier, while "dbo.Pier" matches no
        /// field and returns null.
        /// </summary>
        [TableDb(
            type = typeof(ModelLibrary.Wizard.Bridge.Pier),
            Purpose = DBtablePurposeEnum.Model)]
        public const string Pier = "dbo.Pile";

        /// <summary>
        /// Table "dbo.BackFill" for the bridge wizard backfill type.
        /// </summary>
        [TableDb(
            type = typeof(ModelLibrary.Wizard.Bridge.BackFill),
            Purpose = DBtablePurposeEnum.Model)]
        public const string BackFill = "dbo." + nameof(BackFill);

        /// <summary>
        /// Table "dbo.BridgeGeoData".
        /// </summary>
        [TableDb(
            type = typeof(ModelLibrary.Wizard.Bridge.BridgeGeoData),
            Purpose = DBtablePurposeEnum.Model)]
        public const string BridgeGeoData = "dbo." + nameof(BridgeGeoData);

        
        /// <summary>
        /// The field name adds "Data" to the type name: the type is Elevation and the table is
        /// "dbo.ElevationData".
        /// </summary>
        [TableDb(
            type = typeof(ModelLibrary.Wizard.Bridge.Elevation),
            Purpose = DBtablePurposeEnum.Model)]
        public const string ElevationData = "dbo." + nameof(ElevationData);

        /// <summary>
        /// Table "dbo.SchemaCombinationDefinitionData".
        /// </summary>
        [TableDb(
            type = typeof(ModelLibrary.Wizard.Bridge.SchemaCombinationDefinitionData),
            Purpose = DBtablePurposeEnum.Model)]
        public const string SchemaCombinationDefinitionData = "dbo." + nameof(SchemaCombinationDefinitionData);


        /// <summary>
        /// Here the plural type Elevations gets its own table "dbo.Elevations", separate from
        /// ElevationData above.
        /// </summary>
        [TableDb(
           type = typeof(ModelLibrary.Wizard.Bridge.Elevations),
           Purpose = DBtablePurposeEnum.Model)]
        public const string Elevations = "dbo." + nameof(Elevations);

        /// <summary>
        /// Table "dbo.BridgeTrunk".
        /// </summary>
        [TableDb(
          type = typeof(ModelLibrary.Wizard.Bridge.BridgeTrunk),
          Purpose = DBtablePurposeEnum.Model)]
        public const string BridgeTrunk = "dbo." + nameof(BridgeTrunk);

        /// <summary>
        /// Last wizard entry, "dbo.BridgeZlevel".
        /// </summary>
        [TableDb(
         type = typeof(ModelLibrary.Wizard.Bridge.BridgeZlevel),
         Purpose = DBtablePurposeEnum.Model)]
        public const string BridgeZlevel = "dbo." + nameof(BridgeZlevel);
        #endregion

        #region Geometry Structure
        /// <summary>
        /// Main Bridge table. Its inner tables below build their names from nameof(Bridge), so
        /// renaming this field changes all seven of their table strings.
        /// </summary>
        [TableDb(
                 type = typeof(Bridge),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string Bridge = "dbo." + nameof(Bridge);

        /// <summary>
        /// "dbo." + "Bridge" + "VertexKeys" gives "dbo.BridgeVertexKeys".
        /// </summary>
        [TableDb(
        type = typeof(Bridge),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string BridgeVertexKeys = "dbo." + nameof(Bridge) + "VertexKeys";

        /// <summary>
        /// Gives "dbo.BridgeQuadKeys".
        /// </summary>
        [TableDb(
        type = typeof(Bridge),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string BridgeQuadKeys = "dbo." + nameof(Bridge) + "QuadKeys";

        /// <summary>
        /// Gives "dbo.BridgeQuadSpanKeys".
        /// </summary>
        [TableDb(
        type = typeof(Bridge),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string BridgeQuadSpanKeys = "dbo." + nameof(Bridge) + "QuadSpanKeys";


        /// <summary>
        /// Gives "dbo.BridgeTrussKeys".
        /// </summary>
        [TableDb(
         type = typeof(Bridge),
         IsConcurrentDictionaryInnerTable = true,
         Purpose = DBtablePurposeEnum.Model)]
        public const string BridgeTrussKeys = "dbo." + nameof(Bridge) + "TrussKeys";

        /// <summary>
        /// Gives "dbo.BridgeSolidKeys".
        /// </summary>
        [TableDb(
        type = typeof(Bridge),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string BridgeSolidKeys = "dbo." + nameof(Bridge) + "SolidKeys";

        /// <summary>
        /// The middle part comes from nameof(SurfaceRestraint), which yields the bare identifier
        /// "SurfaceRestraint", so the name is "dbo.BridgeSurfaceRestraintKeys".
        /// </summary>
        [TableDb(
        type = typeof(Bridge),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string BridgeSurfaceRestraintKeys = "dbo." + nameof(Bridge) + nameof(SurfaceRestraint) + "Keys";

        /// <summary>
        /// Gives "dbo.BridgeGeometryLineRestraintKeys", using nameof(GeometryLineRestraint) for the
        /// middle part.
        /// </summary>
        [TableDb(
        type = typeof(Bridge),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string BridgeGeometryLineRestraintKeys = "dbo." + nameof(Bridge) + nameof(GeometryLineRestraint) + "Keys";


        /// <summary>
        /// Main Dome table with the key, name and element flags. Its angles and key tables follow
        /// the Drum layout.
        /// </summary>
        [TableDb(
                 type = typeof(Dome),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string Dome = "dbo." + nameof(Dome);


        /// <summary>
        /// Dynamic array of dome angles using the DomeAnglesDBclass type.
        /// </summary>
        [TableDb(
         type = typeof(Objects.GeometryElements.DomeAnglesDBclass),
         IsDynamicArray = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string DomeAngles = "dbo." + nameof(DomeAngles);

        /// <summary>
        /// Inner table "dbo.DomeVertexKeys".
        /// </summary>
        [TableDb(
         type = typeof(Dome),
         IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string DomeVertexKeys = "dbo." + nameof(DomeVertexKeys);

        /// <summary>
        /// Inner table "dbo.DomeRestraintKeys".
        /// </summary>
        [TableDb(
         type = typeof(Dome),
         IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string DomeRestraintKeys = "dbo." + nameof(DomeRestraintKeys);

        /// <summary>
        /// Inner table "dbo.DomeQuadKeys". Dome has no opening keys table, unlike Drum.
        /// </summary>
        [TableDb(
           type = typeof(Dome),
           IsConcurrentDictionaryInnerTable = true,
          Purpose = DBtablePurposeEnum.Model)]
        public const string DomeQuadKeys = "dbo." + nameof(DomeQuadKeys);

        /// <summary>
        /// Openings get a main table with the trio of flags and no inner tables.
        /// </summary>
        [TableDb(
         type = typeof(Opening),
         AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
         Purpose = DBtablePurposeEnum.Model)]
        public const string Opening = "dbo." + nameof(Opening);


        /// <summary>
        /// Main Node table. The three inner key tables below share its type.
        /// </summary>
        [TableDb(
         type = typeof(Node),
         AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
         Purpose=DBtablePurposeEnum.Model)]
        public const string Node = "dbo." + nameof(Node);


        /// <summary>
        /// "dbo.NodePanelKeys", one of three Node inner tables.
        /// </summary>
        [TableDb(
        type = typeof(Node),
        IsConcurrentDictionaryInnerTable = true,
        Purpose=DBtablePurposeEnum.Model)]
        public const string NodePanelKeys = "dbo." + nameof(NodePanelKeys);

        /// <summary>
        /// "dbo.NodePlateKeys".
        /// </summary>
        [TableDb(
        type = typeof(Node),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string NodePlateKeys = "dbo." + nameof(NodePlateKeys);

        /// <summary>
        /// "dbo.NodeWallKeys".
        /// </summary>
        [TableDb(
        type = typeof(Node),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string NodeWallKeys = "dbo." + nameof(NodeWallKeys);

        /// <summary>
        /// Main NodeC table. Its master and slave element collections follow as inner tables.
        /// </summary>
        [TableDb(
         type = typeof(NodeC),
         AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
         Purpose=DBtablePurposeEnum.Model)]
        public const string NodeC = "dbo." + nameof(NodeC);

        /// <summary>
        /// "dbo.NodeCMasterElements".
        /// </summary>
        [TableDb(
       type = typeof(NodeC),
       IsConcurrentDictionaryInnerTable = true,
       Purpose=DBtablePurposeEnum.Model)]
        public const string NodeCMasterElements = "dbo." + nameof(NodeCMasterElements);

        /// <summary>
        /// "dbo.NodeCSlaveElements".
        /// </summary>
        [TableDb(
       type = typeof(NodeC),
       IsConcurrentDictionaryInnerTable = true,
       Purpose=DBtablePurposeEnum.Model)]
        public const string NodeCSlaveElements = "dbo." + nameof(NodeCSlaveElements);




        /// <summary>
        /// InternalConstraint keeps only a slave collection as an inner table, unlike NodeC.
        /// </summary>
        [TableDb(
         type = typeof(InternalConstraint),
         AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
         Purpose = DBtablePurposeEnum.Model)]
        public const string InternalConstraint = "dbo." + nameof(InternalConstraint);

        /// <summary>
        /// "dbo.InternalConstraintSlaveElements".
        /// </summary>
        [TableDb(
       type = typeof(InternalConstraint),
       IsConcurrentDictionaryInnerTable = true,
       Purpose=DBtablePurposeEnum.Model)]
        public const string InternalConstraintSlaveElements = "dbo." + nameof(InternalConstraintSlaveElements);


        /// <summary>
        /// Sets the key and name flags but not AddElementProperty, so its attribute differs from
        /// the geometry element tables.
        /// </summary>
        [TableDb(
        type = typeof(ModelPoint),
        AddKeyProperty = true,
                AddNameProperty = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string ModelPoint = "dbo." + nameof(ModelPoint);





        /// <summary>
        /// Main BarrelVault table followed by vertex, quad and restraint key tables.
        /// </summary>
        [TableDb(
                 type = typeof(BarrelVault),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string BarrelVault = "dbo." + nameof(BarrelVault);

        /// <summary>
        /// "dbo.BarrelVaultVertexKeys".
        /// </summary>
        [TableDb(
        type = typeof(BarrelVault),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string BarrelVaultVertexKeys = "dbo." + nameof(BarrelVaultVertexKeys);

        /// <summary>
        /// "dbo.BarrelVaultQuadKeys".
        /// </summary>
        [TableDb(
        type = typeof(BarrelVault),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string BarrelVaultQuadKeys = "dbo." + nameof(BarrelVaultQuadKeys);

        /// <summary>
        /// "dbo.BarrelVaultRestraintKeys".
        /// </summary>
        [TableDb(
        type = typeof(BarrelVault),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string BarrelVaultRestraintKeys = "dbo." + nameof(BarrelVaultRestraintKeys);



        /// <summary>
        /// Main CrossVault table; it adds a truss key table to the barrel vault set.
        /// </summary>
        [TableDb(
                 type = typeof(CrossVault),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string CrossVault = "dbo." + nameof(CrossVault);

        /// <summary>
        /// "dbo.CrossVaultVertexKeys".
        /// </summary>
        [TableDb(
        type = typeof(CrossVault),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string CrossVaultVertexKeys = "dbo." + nameof(CrossVaultVertexKeys);

        /// <summary>
        /// "dbo.CrossVaultQuadKeys".
        /// </summary>
        [TableDb(
       type = typeof(CrossVault),
       IsConcurrentDictionaryInnerTable = true,
       Purpose = DBtablePurposeEnum.Model)]
        public const string CrossVaultQuadKeys = "dbo." + nameof(CrossVaultQuadKeys);

        /// <summary>
        /// "dbo.CrossVaultRestraintKeys".
        /// </summary>
        [TableDb(
       type = typeof(CrossVault),
       IsConcurrentDictionaryInnerTable = true,
       Purpose = DBtablePurposeEnum.Model)]
        public const string CrossVaultRestraintKeys = "dbo." + nameof(CrossVaultRestraintKeys);

        /// <summary>
        /// "dbo.CrossVaultTrussKeys".
        /// </summary>
        [TableDb(
      type = typeof(CrossVault),
      IsConcurrentDictionaryInnerTable = true,
      Purpose = DBtablePurposeEnum.Model)]
        public const string CrossVaultTrussKeys = "dbo." + nameof(CrossVaultTrussKeys);


        /// <summary>
        /// Main DomicalVault table with the same four inner tables as CrossVault.
        /// </summary>
        [TableDb(
                 type = typeof(DomicalVault),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string DomicalVault = "dbo." + nameof(DomicalVault);

        /// <summary>
        /// "dbo.DomicalVaultVertexKeys".
        /// </summary>
        [TableDb(
        type = typeof(DomicalVault),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string DomicalVaultVertexKeys = "dbo." + nameof(DomicalVaultVertexKeys);

        /// <summary>
        /// "dbo.DomicalVaultQuadKeys".
        /// </summary>
        [TableDb(
        type = typeof(DomicalVault),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string DomicalVaultQuadKeys = "dbo." + nameof(DomicalVaultQuadKeys);

        /// <summary>
        /// "dbo.DomicalVaultRestraintKeys".
        /// </summary>
        [TableDb(
       type = typeof(DomicalVault),
       IsConcurrentDictionaryInnerTable = true,
       Purpose = DBtablePurposeEnum.Model)]
        public const string DomicalVaultRestraintKeys = "dbo." + nameof(DomicalVaultRestraintKeys);

        /// <summary>
        /// "dbo.DomicalVaultTrussKeys".
        /// </summary>
        [TableDb(
     type = typeof(DomicalVault),
     IsConcurrentDictionaryInnerTable = true,
     Purpose = DBtablePurposeEnum.Model)]
        public const string DomicalVaultTrussKeys = "dbo." + nameof(DomicalVaultTrussKeys);




        /// <summary>
        /// Main CloisterVault table with vertex, quad and restraint inner tables.
        /// </summary>
        [TableDb(
                 type = typeof(CloisterVault),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string CloisterVault = "dbo." + nameof(CloisterVault);

        /// <summary>
        /// "dbo.CloisterVaultVertexKeys".
        /// </summary>
        [TableDb(
        type = typeof(CloisterVault),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string CloisterVaultVertexKeys = "dbo." + nameof(CloisterVaultVertexKeys);

        /// <summary>
        /// "dbo.CloisterVaultQuadKeys".
        /// </summary>
        [TableDb(
        type = typeof(CloisterVault),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string CloisterVaultQuadKeys = "dbo." + nameof(CloisterVaultQuadKeys);

        /// <summary>
        /// "dbo.CloisterVaultRestraintKeys".
        /// </summary>
        [TableDb(
       type = typeof(CloisterVault),
       IsConcurrentDictionaryInnerTable = true,
       Purpose = DBtablePurposeEnum.Model)]
        public const string CloisterVaultRestraintKeys = "dbo." + nameof(CloisterVaultRestraintKeys);




        /// <summary>
        /// Main SpecchioVault table, laid out like CloisterVault.
        /// </summary>
        [TableDb(
                 type = typeof(SpecchioVault),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string SpecchioVault = "dbo." + nameof(SpecchioVault);

        /// <summary>
        /// "dbo.SpecchioVaultVertexKeys".
        /// </summary>
        [TableDb(
        type = typeof(SpecchioVault),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string SpecchioVaultVertexKeys = "dbo." + nameof(SpecchioVaultVertexKeys);

        /// <summary>
        /// "dbo.SpecchioVaultQuadKeys".
        /// </summary>
        [TableDb(
        type = typeof(SpecchioVault),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string SpecchioVaultQuadKeys = "dbo." + nameof(SpecchioVaultQuadKeys);

        /// <summary>
        /// "dbo.SpecchioVaultRestraintKeys".
        /// </summary>
        [TableDb(
       type = typeof(SpecchioVault),
       IsConcurrentDictionaryInnerTable = true,
       Purpose = DBtablePurposeEnum.Model)]
        public const string SpecchioVaultRestraintKeys = "dbo." + nameof(SpecchioVaultRestraintKeys);



        /// <summary>
        /// Main GeometrySlab table. Two dynamic arrays and two inner key tables follow.
        /// </summary>
        [TableDb(
                 type = typeof(GeometrySlab),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string GeometrySlab = "dbo." + nameof(GeometrySlab);


        /// <summary>
        /// The field, the type and the table text all share the name GeometrySlabNodeKeys. It is a
        /// dynamic array, not an inner table.
        /// </summary>
        [TableDb(
         type = typeof(GeometrySlabNodeKeys),
         IsDynamicArray = true,
        Purpose=DBtablePurposeEnum.Model)]
        public const string GeometrySlabNodeKeys = "dbo." + nameof(GeometrySlabNodeKeys);

        /// <summary>
        /// Dynamic array of the GeometrySlabAlfa type, "dbo.GeometrySlabAlfa".
        /// </summary>
        [TableDb(
        type = typeof(GeometrySlabAlfa),
        IsDynamicArray = true,
       Purpose=DBtablePurposeEnum.Model)]
        public const string GeometrySlabAlfa = "dbo." + nameof(GeometrySlabAlfa);

        /// <summary>
        /// Inner table "dbo.GeometrySlabSlabKeys".
        /// </summary>
        [TableDb(
        type = typeof(GeometrySlab),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string GeometrySlabSlabKeys = "dbo." + nameof(GeometrySlabSlabKeys);

        /// <summary>
        /// Inner table "dbo.GeometrySlabLinkKeys".
        /// </summary>
        [TableDb(
        type = typeof(GeometrySlab),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string GeometrySlabLinkKeys = "dbo." + nameof(GeometrySlabLinkKeys);



        /// <summary>
        /// Main Arch table with quad, vertex, restraint and truss key tables.
        /// </summary>
        [TableDb(
                type = typeof(Arch),
                AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                Purpose=DBtablePurposeEnum.Model)]
        public const string Arch = "dbo." + nameof(Arch);

        /// <summary>
        /// "dbo.ArchQuadKeys".
        /// </summary>
        [TableDb(
        type = typeof(Arch),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string ArchQuadKeys = "dbo." + nameof(ArchQuadKeys);

        /// <summary>
        /// "dbo.ArchVertexKeys".
        /// </summary>
        [TableDb(
        type = typeof(Arch),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string ArchVertexKeys = "dbo." + nameof(ArchVertexKeys);

        /// <summary>
        /// "dbo.ArchRestraintKeys".
        /// </summary>
        [TableDb(
       type = typeof(Arch),
       IsConcurrentDictionaryInnerTable = true,
       Purpose=DBtablePurposeEnum.Model)]
        public const string ArchRestraintKeys = "dbo." + nameof(ArchRestraintKeys);

        /// <summary>
        /// "dbo.ArchTrussKeys".
        /// </summary>
        [TableDb(
       type = typeof(Arch),
       IsConcurrentDictionaryInnerTable = true,
       Purpose = DBtablePurposeEnum.Model)]
        public const string ArchTrussKeys = "dbo." + nameof(ArchTrussKeys);




        /// <summary>
        /// Truss rows with the key, name and element flags and no inner tables.
        /// </summary>
        [TableDb(
                type = typeof(Truss),
                AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                Purpose=DBtablePurposeEnum.Model)]
        public const string Truss = "dbo." + nameof(Truss);


        /// <summary>
        /// The type is Link but the field and the table are plural: "dbo.Links".
        /// </summary>
        [TableDb(
                 type = typeof(Link),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string Links = "dbo." + nameof(Links);


        /// <summary>
        /// Type Joint, table "dbo.Joints".
        /// </summary>
        [TableDb(
                type = typeof(Joint),
                AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                Purpose=DBtablePurposeEnum.Model)]
        public const string Joints = "dbo." + nameof(Joints);


        /// <summary>
        /// Main Frame table. The entries below hold its interfaces, section keys and section
        /// properties.
        /// </summary>
        [TableDb(
                 type = typeof(Frame),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string Frame = "dbo." + nameof(Frame);

        /// <summary>
        /// nameof(Interfaces) yields the identifier of the Interfaces field declared further down,
        /// so this is "dbo.FrameInterfaces". Renaming that field would change this table string
        /// too.
        /// </summary>
        [TableDb(
               type = typeof(Frame),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string FrameInterfaces = "dbo." + nameof(Frame) + nameof(Interfaces);

        /// <summary>
        /// Unlike GeometryPanel_QuadKeys, the underscore is part of the literal here, giving
        /// "dbo.Frame_SectionTemplateKeys". It is a plain table of its own DBclass type, not an
        /// inner table.
        /// </summary>
        [TableDb(
               type = typeof(FrameSectionTemplateKeyDBclass),
               Purpose = DBtablePurposeEnum.Model)]
        public const string Frame_SectionTemplateKeys = "dbo." + nameof(Frame) + "_SectionTemplateKeys";

        /// <summary>
        /// Same construction, giving "dbo.Frame_SectionKeys".
        /// </summary>
        [TableDb(
              type = typeof(FrameSectionKeyDBclass),
              Purpose = DBtablePurposeEnum.Model)]
        public const string Frame_SectionKeys = "dbo." + nameof(Frame) + "_SectionKeys";

        /// <summary>
        /// Dynamic array of FrameSectionProperties.
        /// </summary>
        [TableDb(
                type = typeof(FrameSectionProperties),
                IsDynamicArray = true,
                Purpose = DBtablePurposeEnum.Model)]
        public const string FrameSectionProperties = "dbo." + nameof(FrameSectionProperties);

        /// <summary>
        /// Frame section tables pair AddKeyProperty with AddFrameSectionProperty instead of the
        /// name and element flags.
        /// </summary>
        [TableDb(
               type = typeof(Objects.Section.ElasticFrameSection),
               AddKeyProperty = true,
               AddFrameSectionProperty = true,
               Purpose=DBtablePurposeEnum.Model)]
        public const string ElasticFrameSection = "dbo." + nameof(ElasticFrameSection);

        /// <summary>
        /// Plastic counterpart with the same flags, "dbo.PlasticFrameSection".
        /// </summary>
        [TableDb(
               type = typeof(Objects.Section.PlasticFrameSection),
               AddKeyProperty = true,
               AddFrameSectionProperty = true,
               Purpose=DBtablePurposeEnum.Model)]
        public const string PlasticFrameSection = "dbo." + nameof(PlasticFrameSection);

        /// <summary>
        /// The literal drops "Rectangular": the table is "dbo.FiberFrameSection". Lookups must use
        /// that text.
        /// </summary>
        [TableDb(
               type = typeof(Objects.Section.FiberRectangularFrameSection),
               AddKeyProperty = true,
               AddFrameSectionProperty = true,
               Purpose=DBtablePurposeEnum.Model)]
        public const string FiberRectangularFrameSection = "dbo.FiberFrameSection";

        /// <summary>
        /// Follows the field name, giving "dbo.FiberDoubleTFrameSection".
        /// </summary>
        [TableDb(
               type = typeof(Objects.Section.FiberDoubleTFrameSection),
               AddKeyProperty = true,
               AddFrameSectionProperty = true,
               Purpose=DBtablePurposeEnum.Model)]
        public const string FiberDoubleTFrameSection = "dbo." + nameof(FiberDoubleTFrameSection);


        /// <summary>
        /// Main Vertex table. Its numbered and MF interface collections follow as inner tables.
        /// </summary>
        [TableDb(
                 type = typeof(Vertex),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string Vertex = "dbo." + nameof(Vertex);


        /// <summary>
        /// "dbo." + "Vertex" + "Interfaces" + "1" gives "dbo.VertexInterfaces1".
        /// </summary>
        [TableDb(
               type = typeof(Vertex),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string VertexInterfaces1 = "dbo." + nameof(Vertex) + nameof(Interfaces) + "1";

        /// <summary>
        /// Gives "dbo.VertexInterfaces2".
        /// </summary>
        [TableDb(
               type = typeof(Vertex),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string VertexInterfaces2 = "dbo." + nameof(Vertex) + nameof(Interfaces) + "2";

        /// <summary>
        /// Gives "dbo.VertexInterfaces3".
        /// </summary>
        [TableDb(
               type = typeof(Vertex),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string VertexInterfaces3 = "dbo." + nameof(Vertex) + nameof(Interfaces) + "3";


        /// <summary>
        /// Gives "dbo.VertexInterfaces5".
        /// </summary>
        [TableDb(
               type = typeof(Vertex),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string VertexInterfaces5 = "dbo." + nameof(Vertex) + nameof(Interfaces) + "5";


        /// <summary>
        /// Gives "dbo.VertexInterfaces6".
        /// </summary>
        [TableDb(
               type = typeof(Vertex),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string VertexInterfaces6 = "dbo." + nameof(Vertex) + nameof(Interfaces) + "6";

        /// <summary>
        /// The MF variants insert "MF" before the digit: "dbo.VertexInterfacesMF1".
        /// </summary>
        [TableDb(
               type = typeof(Vertex),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string VertexInterfacesMF1 = "dbo." + nameof(Vertex) + nameof(Interfaces) + "MF" + "1";

        /// <summary>
        /// Gives "dbo.VertexInterfacesMF2".
        /// </summary>
        [TableDb(
               type = typeof(Vertex),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string VertexInterfacesMF2 = "dbo." + nameof(Vertex) + nameof(Interfaces) + "MF" + "2";

        /// <summary>
        /// Gives "dbo.VertexInterfacesMF3".
        /// </summary>
        [TableDb(
               type = typeof(Vertex),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string VertexInterfacesMF3 = "dbo." + nameof(Vertex) + nameof(Interfaces) + "MF" + "3";




        /// <summary>
        /// Main Solid table with node key arrays and interface inner tables.
        /// </summary>
        [TableDb(
                 type = typeof(Solid),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string Solid = "dbo." + nameof(Solid);

        /// <summary>
        /// "dbo." + "Solid" + "NodeKeysInf" gives "dbo.SolidNodeKeysInf", a dynamic array.
        /// </summary>
        [TableDb(
         type = typeof(SolidNodeKeysInfDBclass),
         IsDynamicArray = true,
         Purpose= DBtablePurposeEnum.Model)]
        public const string SolidNodeKeysInf = "dbo." + nameof(Solid) + "NodeKeysInf";

        /// <summary>
        /// Gives "dbo.SolidNodeKeysSup", the matching dynamic array.
        /// </summary>
        [TableDb(
         type = typeof(SolidNodeKeysSupDBclass),
         IsDynamicArray = true,
         Purpose= DBtablePurposeEnum.Model)]
        public const string SolidNodeKeysSup = "dbo." + nameof(Solid) + "NodeKeysSup";


        /// <summary>
        /// Solid interface tables run 1 to 6, then MF1 to MF6, all built the same way: this one is
        /// "dbo.SolidInterfaces1".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfaces1 = "dbo." + nameof(Solid) + nameof(Interfaces) + "1";

        /// <summary>
        /// Gives "dbo.SolidInterfaces2".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfaces2 = "dbo." + nameof(Solid) + nameof(Interfaces) + "2";

        /// <summary>
        /// Gives "dbo.SolidInterfaces3".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfaces3 = "dbo." + nameof(Solid) + nameof(Interfaces) + "3";

        /// <summary>
        /// Gives "dbo.SolidInterfaces4".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfaces4 = "dbo." + nameof(Solid) + nameof(Interfaces) + "4";


        /// <summary>
        /// Gives "dbo.SolidInterfaces5".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfaces5 = "dbo." + nameof(Solid) + nameof(Interfaces) + "5";


        /// <summary>
        /// Gives "dbo.SolidInterfaces6".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfaces6 = "dbo." + nameof(Solid) + nameof(Interfaces) + "6";

        /// <summary>
        /// Gives "dbo.SolidInterfacesMF1".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfacesMF1 = "dbo." + nameof(Solid) + nameof(Interfaces) + "MF" + "1";


        /// <summary>
        /// Gives "dbo.SolidInterfacesMF2".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfacesMF2 = "dbo." + nameof(Solid) + nameof(Interfaces) + "MF" + "2";

        /// <summary>
        /// Gives "dbo.SolidInterfacesMF3".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfacesMF3 = "dbo." + nameof(Solid) + nameof(Interfaces) + "MF" + "3";

        /// <summary>
        /// Gives "dbo.SolidInterfacesMF4".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfacesMF4 = "dbo." + nameof(Solid) + nameof(Interfaces) + "MF" + "4";


        /// <summary>
        /// Gives "dbo.SolidInterfacesMF5".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfacesMF5 = "dbo." + nameof(Solid) + nameof(Interfaces) + "MF" + "5";

        /// <summary>
        /// Gives "dbo.SolidInterfacesMF6".
        /// </summary>
        [TableDb(
               type = typeof(Solid),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SolidInterfacesMF6 = "dbo." + nameof(Solid) + nameof(Interfaces) + "MF" + "6";




        /// <summary>
        /// Main Quad table with interfaces 1 to 6 and MF1 to MF4.
        /// </summary>
        [TableDb(
                 type = typeof(Quad),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string Quad = "dbo." + nameof(Quad);


        /// <summary>
        /// Gives "dbo.QuadInterfaces1".
        /// </summary>
        [TableDb(
               type = typeof(Quad),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string QuadInterfaces1 = "dbo." + nameof(Quad) + nameof(Interfaces) + "1";


        /// <summary>
        /// Gives "dbo.QuadInterfaces2".
        /// </summary>
        [TableDb(
               type = typeof(Quad),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string QuadInterfaces2 = "dbo." + nameof(Quad) + nameof(Interfaces) + "2";



        /// <summary>
        /// Gives "dbo.QuadInterfaces3".
        /// </summary>
        [TableDb(
               type = typeof(Quad),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string QuadInterfaces3 = "dbo." + nameof(Quad) + nameof(Interfaces) + "3";


        /// <summary>
        /// Gives "dbo.QuadInterfaces4".
        /// </summary>
        [TableDb(
               type = typeof(Quad),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string QuadInterfaces4 = "dbo." + nameof(Quad) + nameof(Interfaces) + "4";


        /// <summary>
        /// Gives "dbo.QuadInterfaces5".
        /// </summary>
        [TableDb(
               type = typeof(Quad),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string QuadInterfaces5 = "dbo." + nameof(Quad) + nameof(Interfaces) + "5";

        /// <summary>
        /// Gives "dbo.QuadInterfaces6".
        /// </summary>
        [TableDb(
               type = typeof(Quad),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string QuadInterfaces6 = "dbo." + nameof(Quad) + nameof(Interfaces) + "6";


        /// <summary>
        /// Gives "dbo.QuadInterfacesMF1".
        /// </summary>
        [TableDb(
               type = typeof(Quad),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string QuadInterfacesMF1 = "dbo." + nameof(Quad) + nameof(Interfaces) + "MF" + "1";

        /// <summary>
        /// Gives "dbo.QuadInterfacesMF2".
        /// </summary>
        [TableDb(
               type = typeof(Quad),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string QuadInterfacesMF2 = "dbo." + nameof(Quad) + nameof(Interfaces) + "MF" + "2";

        /// <summary>
        /// Gives "dbo.QuadInterfacesMF3".
        /// </summary>
        [TableDb(
               type = typeof(Quad),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string QuadInterfacesMF3 = "dbo." + nameof(Quad) + nameof(Interfaces) + "MF" + "3";

        /// <summary>
        /// Gives "dbo.QuadInterfacesMF4".
        /// </summary>
        [TableDb(
               type = typeof(Quad),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string QuadInterfacesMF4 = "dbo." + nameof(Quad) + nameof(Interfaces) + "MF" + "4";

        /// <summary>
        /// Main GeometryFiber table; its fiber key collection follows.
        /// </summary>
        [TableDb(
                type = typeof(GeometryFiber),
                AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                Purpose=DBtablePurposeEnum.Model)]
        public const string GeometryFiber = "dbo." + nameof(GeometryFiber);

        /// <summary>
        /// nameof(Fiber) takes the Fiber field declared below, giving "dbo.GeometryFiberFiberKeys".
        /// Renaming that field would alter this string.
        /// </summary>
        [TableDb(
        type = typeof(GeometryFiber),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string GeometryFiber_FiberKeys = "dbo." + nameof(GeometryFiber) + nameof(Fiber) + "Keys";



        /// <summary>
        /// Main FiberVault table with the usual trio of flags.
        /// </summary>
        [TableDb(
        type = typeof(FiberVault),
        AddKeyProperty = true,
        AddNameProperty = true,
        AddElementProperty = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string FiberVault = "dbo." + nameof(FiberVault);

        /// <summary>
        /// Gives "dbo.FiberVaultFiberKeys" by the same construction.
        /// </summary>
        [TableDb(
        type = typeof(FiberVault),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string FiberVault_FiberKeys = "dbo." + nameof(FiberVault) + nameof(Fiber) + "Keys";


        /// <summary>
        /// Main Fiber table. Six numbered interface inner tables follow, with no MF set.
        /// </summary>
        [TableDb(
        type = typeof(Fiber),
        AddKeyProperty = true,
        AddNameProperty = true,
        AddElementProperty = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string Fiber = "dbo." + nameof(Fiber);

        /// <summary>
        /// Gives "dbo.FiberInterfaces1".
        /// </summary>
        [TableDb(
               type = typeof(Fiber),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string FiberInterfaces1 = "dbo." + nameof(Fiber) + nameof(Interfaces) + "1";

        /// <summary>
        /// Gives "dbo.FiberInterfaces2".
        /// </summary>
        [TableDb(
               type = typeof(Fiber),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string FiberInterfaces2 = "dbo." + nameof(Fiber) + nameof(Interfaces) + "2";

        /// <summary>
        /// Gives "dbo.FiberInterfaces3".
        /// </summary>
        [TableDb(
               type = typeof(Fiber),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string FiberInterfaces3 = "dbo." + nameof(Fiber) + nameof(Interfaces) + "3";

        /// <summary>
        /// Gives "dbo.FiberInterfaces4".
        /// </summary>
        [TableDb(
               type = typeof(Fiber),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string FiberInterfaces4 = "dbo." + nameof(Fiber) + nameof(Interfaces) + "4";

        /// <summary>
        /// Gives "dbo.FiberInterfaces5".
        /// </summary>
        [TableDb(
               type = typeof(Fiber),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string FiberInterfaces5 = "dbo." + nameof(Fiber) + nameof(Interfaces) + "5";

        /// <summary>
        /// Gives "dbo.FiberInterfaces6".
        /// </summary>
        [TableDb(
               type = typeof(Fiber),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string FiberInterfaces6 = "dbo." + nameof(Fiber) + nameof(Interfaces) + "6";



        /// <summary>
        /// NodeBC rows with key, name and element flags. Their states go to the Output table
        /// NodeBCStates.
        /// </summary>
        [TableDb(
                 type = typeof(NodeBC),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                 Purpose=DBtablePurposeEnum.Model)]
        public const string NodeBC = "dbo." + nameof(NodeBC);


        /// <summary>
        /// The value is nameof(Interface) + "s", that is "dbo.Interfaces". The many
        /// "...Interfaces..." names above use nameof of this field's identifier, not its value, so
        /// editing this literal leaves them alone but renaming the field changes them all.
        /// </summary>
        [TableDb(
                 type = typeof(Interface),
                 AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,

                 Purpose=DBtablePurposeEnum.Model)]
        public const string Interfaces = "dbo." + nameof(Interface) + "s";

        /// <summary>
        /// Gives "dbo.InterfacesMF", holding InterfaceMF rows.
        /// </summary>
        [TableDb(
          type = typeof(InterfaceMF),
          AddKeyProperty = true,
         AddNameProperty = true,
         AddElementProperty = true,

          Purpose = DBtablePurposeEnum.Model)]
        public const string InterfacesMF = "dbo." + nameof(Interface) + "s" + "MF";

        /// <summary>
        /// Main Slab table; node key arrays and an alpha array follow.
        /// </summary>
        [TableDb(
                type = typeof(Slab),
                AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                Purpose=DBtablePurposeEnum.Model)]
        public const string Slab = "dbo." + nameof(Slab);

        /// <summary>
        /// Dynamic array, "dbo.SlabNodeKeys".
        /// </summary>
        [TableDb(
           type = typeof(SlabNodeKeys),
           IsDynamicArray = true,
          Purpose = DBtablePurposeEnum.Model)]
        public const string SlabNodeKeys = "dbo." + nameof(SlabNodeKeys);

        /// <summary>
        /// Dynamic array, "dbo.SlabNodeCKeys".
        /// </summary>
        [TableDb(
           type = typeof(SlabNodeCKeys),
           IsDynamicArray = true,
          Purpose = DBtablePurposeEnum.Model)]
        public const string SlabNodeCKeys = "dbo." + nameof(SlabNodeCKeys);

        /// <summary>
        /// The name is built from the Slab field plus "Alpha", giving "dbo.SlabAlpha".
        /// </summary>
        [TableDb(
       type = typeof(SlabNodeCKeys),
       IsDynamicArray = true,
      Purpose = DBtablePurposeEnum.Model)]
        public const string SlabAlpha = "dbo." + nameof(Slab) + "Alpha";


        /// <summary>
        /// Dynamic array of SpringDBclass rows under "dbo.Springs".
        /// </summary>
        [TableDb(
         type = typeof(Objects.GeneratedObjects.Springs.SpringDBclass),
         IsDynamicArray = true,
         Purpose= DBtablePurposeEnum.Model)]
        public const string Springs = "dbo." + nameof(Springs);

        /// <summary>
        /// A separate dynamic array table "dbo.Spring" for the Spring type.
        /// </summary>
        [TableDb(
         type = typeof(Spring),
         IsDynamicArray = true,
         Purpose = DBtablePurposeEnum.Model)]
        public const string Spring = "dbo." + nameof(Spring);
        
        /// <summary>
        /// Spring model tables set only AddSpringProperty, with no key or name flag.
        /// </summary>
        [TableDb(
              type = typeof(SpringHysteretic),
              AddSpringProperty = true,
              Purpose=DBtablePurposeEnum.Model)]
        public const string SpringHysteretic = "dbo." + nameof(SpringHysteretic);

        /// <summary>
        /// Same shape, "dbo.SpringLinearElastic".
        /// </summary>
        [TableDb(
              type = typeof(SpringLinearElastic),
              AddSpringProperty = true,
              Purpose = DBtablePurposeEnum.Model)]
        public const string SpringLinearElastic = "dbo." + nameof(SpringLinearElastic);

        /// <summary>
        /// Same shape, "dbo.SpringCoulomb02".
        /// </summary>
        [TableDb(
              type = typeof(SpringCoulomb02),
              AddSpringProperty = true,
              Purpose=DBtablePurposeEnum.Model)]
        public const string SpringCoulomb02 = "dbo." + nameof(SpringCoulomb02);

        /// <summary>
        /// Same shape, "dbo.SpringCoulomb03".
        /// </summary>
        [TableDb(
              type = typeof(SpringCoulomb03),
              AddSpringProperty = true,
              Purpose=DBtablePurposeEnum.Model)]
        public const string SpringCoulomb03 = "dbo." + nameof(SpringCoulomb03);

        /// <summary>
        /// Same shape, "dbo.SpringElastoPlastic".
        /// </summary>
        [TableDb(
              type = typeof(SpringElastoPlastic),
              AddSpringProperty = true,
              Purpose=DBtablePurposeEnum.Model)]
        public const string SpringElastoPlastic = "dbo." + nameof(SpringElastoPlastic);

        /// <summary>
        /// Same shape, "dbo.SpringSteel02".
        /// </summary>
        [TableDb(
              type = typeof(SpringSteel02),
              AddSpringProperty = true,
              Purpose=DBtablePurposeEnum.Model)]
        public const string SpringSteel02 = "dbo." + nameof(SpringSteel02);

        /// <summary>
        /// Same shape, "dbo.SpringStok".
        /// </summary>
        [TableDb(
              type = typeof(SpringStok),
              AddSpringProperty = true,
              Purpose=DBtablePurposeEnum.Model)]
        public const string SpringStok = "dbo." + nameof(SpringStok);

        /// <summary>
        /// The type is qualified from GeneratedObjects.Springs; the table is
        /// "dbo.SpringConcrete01".
        /// </summary>
        [TableDb(
              type = typeof(Objects.GeneratedObjects.Springs.SpringConcrete01),
              AddSpringProperty = true,
              Purpose=DBtablePurposeEnum.Model)]
        public const string SpringConcrete01 = "dbo." + nameof(SpringConcrete01);

        /// <summary>
        /// Gives "dbo.SpringConcrete02".
        /// </summary>
        [TableDb(
              type = typeof(Objects.GeneratedObjects.Springs.SpringConcrete02),
              AddSpringProperty = true,
              Purpose=DBtablePurposeEnum.Model)]
        public const string SpringConcrete02 = "dbo." + nameof(SpringConcrete02);


        /// <summary>
        /// Gives "dbo.SpringConcrete04".
        /// </summary>
        [TableDb(
             type = typeof(Objects.GeneratedObjects.Springs.SpringConcrete04),
             AddSpringProperty = true,
             Purpose = DBtablePurposeEnum.Model)]
        public const string SpringConcrete04 = "dbo." + nameof(SpringConcrete04);

        /// <summary>
        /// The field is singular but the table is "dbo.Restraints". nameof(Restraint) elsewhere
        /// yields the field identifier "Restraint", not this value.
        /// </summary>
        [TableDb(
                type = typeof(Restraint),
                AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                Purpose=DBtablePurposeEnum.Model)]
        public const string Restraint = "dbo." + nameof(Restraint) + "s";

        /// <summary>
        /// Restraint geometry tables add AddGeometryRestraintProperty to the usual trio. The name
        /// is "dbo.GeometryLineRestraints".
        /// </summary>
        [TableDb(
                type = typeof(GeometryLineRestraint),
                AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                AddGeometryRestraintProperty= true,
                Purpose=DBtablePurposeEnum.Model)]
        public const string GeometryLineRestraints = "dbo." + nameof(GeometryLineRestraint) + "s";

        /// <summary>
        /// Combines both nameof parts with an underscore, giving
        /// "dbo.GeometryLineRestraints_RestraintKeys".
        /// </summary>
        [TableDb(
               type = typeof(GeometryLineRestraint),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string GeometryLineRestraints_RestraintKeys = "dbo." + nameof(GeometryLineRestraint) + "s" + "_" + nameof(Restraint) + "Keys";

        /// <summary>
        /// Same flags as the line restraints, but the name stays singular:
        /// "dbo.GeometryPointRestraint".
        /// </summary>
        [TableDb(
                type = typeof(GeometryPointRestraint),
                AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                AddGeometryRestraintProperty= true,
                Purpose=DBtablePurposeEnum.Model)]
        public const string GeometryPointRestraint = "dbo." + nameof(GeometryPointRestraint);

        /// <summary>
        /// Sets only AddKeyProperty.
        /// </summary>
        [TableDb(
                type = typeof(PConstraint),
                AddKeyProperty = true,
                Purpose=DBtablePurposeEnum.Model)]
        public const string PConstraint = "dbo." + nameof(PConstraint);

        /// <summary>
        /// Dynamic array of node keys for PConstraint, "dbo.PConstraintNodeKeys".
        /// </summary>
        [TableDb(
         type = typeof(PConstraintDBclass),
         IsDynamicArray = true,
        Purpose=DBtablePurposeEnum.Model)]
        public const string PConstraintNodeKeys = "dbo." + nameof(PConstraintNodeKeys);

        /// <summary>
        /// Gives "dbo.SurfaceRestraints", with the geometry restraint flag.
        /// </summary>
        [TableDb(
                type = typeof(SurfaceRestraint),
                AddKeyProperty = true,
                AddNameProperty = true,
                AddElementProperty = true,
                AddGeometryRestraintProperty= true,
                Purpose= DBtablePurposeEnum.Model)]
        public const string SurfaceRestraints = "dbo." + nameof(SurfaceRestraint) + "s";

        /// <summary>
        /// Gives "dbo.SurfaceRestraints_RestraintKeys".
        /// </summary>
        [TableDb(
               type = typeof(SurfaceRestraint),
               IsConcurrentDictionaryInnerTable = true,
               Purpose = DBtablePurposeEnum.Model)]
        public const string SurfaceRestraints_RestraintKeys = "dbo." + nameof(SurfaceRestraint) + "s" + "_" + nameof(Restraint) + "Keys";



        /// <summary>
        /// Template purpose without a PurposeTypeTemplate, so GetTableName has no kind that leads
        /// here. The type is TextureF.
        /// </summary>
        [TableDb(
                type = typeof(TextureF),
                Purpose= DBtablePurposeEnum.Template)]
        public const string Texture = "dbo." + nameof(Texture);


        #endregion

        #region GROUPS

        /// <summary>
        /// Main GeometryFrame table. Its frame, rigid link and joint key collections follow.
        /// </summary>
        [TableDb(
               type = typeof(GeometryFrame),
               AddKeyProperty = true,
               AddNameProperty = true,
               AddElementProperty = true,
               Purpose=DBtablePurposeEnum.Model)]
        public const string GeometryFrame = "dbo." + nameof(GeometryFrame);

        /// <summary>
        /// FrameSegment sets only AddKeyProperty.
        /// </summary>
        [TableDb(
             type = typeof(FrameSegment),
             AddKeyProperty = true,
             Purpose = DBtablePurposeEnum.Model)]
        public const string FrameSegment = "dbo." + nameof(FrameSegment);

        /// <summary>
        /// Gives "dbo.GeometryFrameFrameKeys".
        /// </summary>
        [TableDb(
        type = typeof(GeometryFrame),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string GeometryFrameFrameKeys = "dbo." + nameof(GeometryFrame) + "FrameKeys";

        /// <summary>
        /// Gives "dbo.GeometryFrameRigidLinkKeys".
        /// </summary>
        [TableDb(
        type = typeof(GeometryFrame),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string GeometryFrameRigidLinkKeys = "dbo." + nameof(GeometryFrame) + "RigidLinkKeys";

        /// <summary>
        /// Gives "dbo.GeometryFrameJointKeys".
        /// </summary>
        [TableDb(
        type = typeof(GeometryFrame),
        IsConcurrentDictionaryInnerTable = true,
        Purpose = DBtablePurposeEnum.Model)]
        public const string GeometryFrameJointKeys = "dbo." + nameof(GeometryFrame) + "JointKeys";


        #endregion

        #region TEMPLATES 

        /// <summary>
        /// Template tables pair AddTemplateProperty with a PurposeTypeTemplate. GetTableName maps
        /// the AccSpectrum kind back to this constant.
        /// </summary>
        [TableDb(
                type = typeof(Objects.Spettri.AccSpectrum),
                AddTemplateProperty = true,
                Purpose= DBtablePurposeEnum.Template, 
                PurposeTypeTemplate = PurposeTypeEnum.AccSpectrum)]
        public const string AccSpectrum = "dbo." + nameof(AccSpectrum);

        /// <summary>
        /// Model purpose with IsDynamicArray, holding PointSpectrum rows under
        /// "dbo.AccSpectrumItems". Its Purpose is set by the attribute, not by the region it sits
        /// in.
        /// </summary>
        [TableDb(
                type = typeof(Objects.Spettri.PointSpectrum),
                IsDynamicArray = true,              
                Purpose= DBtablePurposeEnum.Model)]
        public const string AccSpectrumItems = "dbo." + nameof(AccSpectrum)+"Items";

        /// <summary>
        /// Reached from GetTableName through the SlabCompositeSection kind.
        /// </summary>
        [TableDb(
                type = typeof(Objects.Section.SlabCompositeSectionTemplate),
                AddTemplateProperty = true,
                Purpose= DBtablePurposeEnum.Template,
                PurposeTypeTemplate = PurposeTypeEnum.SlabCompositeSection)]
        public const string SlabCompositeSectionTemplate = "dbo." + nameof(SlabCompositeSectionTemplate);


        /// <summary>
        /// Reached through the SlabLatCaSectionTemplate kind.
        /// </summary>
        [TableDb(
               type = typeof(Objects.Section.SlabLatCaSectionTemplate),
               AddTemplateProperty = true,
               Purpose = DBtablePurposeEnum.Template,
               PurposeTypeTemplate = PurposeTypeEnum.SlabLatCaSectionTemplate)]
        public const string SlabLatCaSectionTemplate = "dbo." + nameof(SlabLatCaSectionTemplate);

        /// <summary>
        /// Reached through the RectangularSection kind.
        /// </summary>
        [TableDb(
                 type = typeof(Objects.Section.RectangularSectionTemplate),
                 AddTemplateProperty = true,
                Purpose= DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.RectangularSection)]
        public const string RectangularSectionTemplate = "dbo." + nameof(RectangularSectionTemplate);

        /// <summary>
        /// The enum member Sezioni_Asta_DoppioT is the kind that GetTableName maps to this table.
        /// </summary>
        [TableDb(
            type = typeof(Objects.Section.DoubleTSectionTemplate),
            AddTemplateProperty = true,
           Purpose = DBtablePurposeEnum.Template,
            PurposeTypeTemplate = PurposeTypeEnum.Sezioni_Asta_DoppioT)]
        public const string DoubleTSectionTemplate = "dbo." + nameof(DoubleTSectionTemplate);

        /// <summary>
        /// The type is ElasticIsotropicMaterial but the table comes from the field,
        /// "dbo.MaterialsElasticIsotropic". GetTableName maps the ElasticMaterial kind here.
        /// </summary>
        [TableDb(
                type= typeof(Objects.Material.ElasticIsotropicMaterial),
                AddTemplateProperty = true,
                Purpose= DBtablePurposeEnum.Template,
                PurposeTypeTemplate = PurposeTypeEnum.ElasticMaterial)]
        public const string MaterialsElasticIsotropic = "dbo." + nameof(MaterialsElasticIsotropic);

        /// <summary>
        /// Template table for the MomentCurvature type, reached through the MomentCurvature kind.
        /// </summary>
        [TableDb(
            type = typeof(Objects.Material.MomentCurvature),
            AddTemplateProperty = true,
           Purpose = DBtablePurposeEnum.Template,
            PurposeTypeTemplate = PurposeTypeEnum.MomentCurvature)]
        public const string MomentCurvature = "dbo." + nameof(MomentCurvature);

        /// <summary>
        /// The literal becomes "dbo.MomentCurvatureDBclass", not a name built from this field. It
        /// is a Model-purpose dynamic array of MomentCurvatureValue.
        /// </summary>
        [TableDb(
            type = typeof(Objects.Material.MomentCurvatureValue),
            IsDynamicArray = true,
           Purpose = DBtablePurposeEnum.Model)]
        public const string MomentCurvatureValue = "dbo." + nameof(MomentCurvature) + "DBclass";

        /// <summary>
        /// Reached through the SteelMaterial kind; the table is "dbo.MaterialsSteel".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Material.SteelMaterial),
                AddTemplateProperty = true,
                Purpose= DBtablePurposeEnum.Template,
                PurposeTypeTemplate= PurposeTypeEnum.SteelMaterial)]
        public const string MaterialsSteel = "dbo." + nameof(MaterialsSteel);

        /// <summary>
        /// Reached through the FiberMaterial kind.
        /// </summary>
        [TableDb(
                type = typeof(Objects.Material.FiberMaterial),
                AddTemplateProperty = true,
                Purpose= DBtablePurposeEnum.Template,
               PurposeTypeTemplate = PurposeTypeEnum.FiberMaterial)]
        public const string FiberMaterial = "dbo." + nameof(FiberMaterial);

        /// <summary>
        /// Reached through the MasonryMaterial kind; the table is "dbo.MaterialsMasonry".
        /// </summary>
        [TableDb(
                 type = typeof(Objects.Material.MasonryMaterial),
                 AddTemplateProperty = true,
                Purpose = DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.MasonryMaterial)]
        public const string MaterialsMasonry = "dbo." + nameof(MaterialsMasonry);


        /// <summary>
        /// Reached through the ConcreteMaterial kind; the table is "dbo.MaterialsConcrete".
        /// </summary>
        [TableDb(
                 type = typeof(Objects.Material.ConcreteMaterial),
                 AddTemplateProperty = true,
                Purpose = DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.ConcreteMaterial)]
        public const string MaterialsConcrete = "dbo." + nameof(MaterialsConcrete);

        /// <summary>
        /// Reached through the ConcreteMultiLinearPlasticMaterial kind.
        /// </summary>
        [TableDb(
                 type = typeof(Objects.Material.ConcreteMultiLinearPlasticMaterial),
                 Purpose = DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.ConcreteMultiLinearPlasticMaterial)]
        public const string ConcreteMultiLinearPlasticMaterial = "dbo." + nameof(ConcreteMultiLinearPlasticMaterial);

        /// <summary>
        /// Reached through the GeotecnicalMaterial kind.
        /// </summary>
        [TableDb(
                 type = typeof(Objects.Material.GeotecnicalMaterial),
                 AddTemplateProperty = true,
                Purpose = DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.GeotecnicalMaterial)]
        public const string GeotecnicalMaterial = "dbo." + nameof(GeotecnicalMaterial);

        

        /// <summary>
        /// The table text is "dbo.Templates", unrelated to the field name. The TemplateBase
        /// constant right after it has no attribute, so GetTableDbAttribute("dbo.TemplateBase")
        /// finds that field yet returns null.
        /// </summary>
        [TableDb(
                type = typeof(Objects.Template.TemplateBaseHelper),            
                Purpose= DBtablePurposeEnum.Template)]
        public const string TemplateBaseHelper = "dbo.Templates";

        // TEMPLATE BASE
        public const string TemplateBase = "dbo." + nameof(TemplateBase);

        /// <summary>
        /// An inner table with Template purpose and the GroupObjects kind. GetTableName returns
        /// only the main GroupObjects table for that kind, never this one. The name is
        /// "dbo.GroupObjectsElementKeys".
        /// </summary>
        [TableDb(
                 type = typeof(Objects.Object.GroupObjects),
                 IsConcurrentDictionaryInnerTable = true,
                Purpose = DBtablePurposeEnum.Template, 
                PurposeTypeTemplate = PurposeTypeEnum.GroupObjects)]
        public const string GroupObjectsElementKeys = "dbo." + nameof(GroupObjects) + "ElementKeys";


        /// <summary>
        /// Second GroupObjects inner table, "dbo.GroupObjectsChildrenKeys".
        /// </summary>
        [TableDb(
                 type = typeof(Objects.Object.GroupObjects),
                 IsConcurrentDictionaryInnerTable = true,
                Purpose = DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.GroupObjects)]
        public const string GroupObjectsChildrenKeys = "dbo." + nameof(GroupObjects) + "ChildrenKeys";

        /// <summary>
        /// Main GroupObjects template table and the one GetTableName returns for the GroupObjects
        /// kind.
        /// </summary>
        [TableDb(
                 type = typeof(GroupObjects),
                 AddTemplateProperty = true,
                Purpose = DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.GroupObjects)]
        public const string GroupObjects = "dbo."+ nameof(GroupObjects);


        

        /// <summary>
        /// Reached through the LoadDynamicFunction kind. The item table below shares that kind but
        /// has no AddTemplateProperty.
        /// </summary>
        [TableDb(
             type = typeof(Objects.Loads.LoadDynamicFunction),
             AddTemplateProperty = true,
             Purpose = DBtablePurposeEnum.Template, PurposeTypeTemplate = PurposeTypeEnum.LoadDynamicFunction)]
        public const string LoadDynamicFunction = "dbo." + nameof(LoadDynamicFunction);

        /// <summary>
        /// Items of a dynamic load function, "dbo.LoadDynamicFunctionItem".
        /// </summary>
        [TableDb(
             type = typeof(Objects.Loads.LoadDynamicFunctionItem),
            Purpose = DBtablePurposeEnum.Template,
             PurposeTypeTemplate = PurposeTypeEnum.LoadDynamicFunction)]
        public const string LoadDynamicFunctionItem = "dbo." + nameof(LoadDynamicFunctionItem);

        /// <summary>
        /// The only table tagged with the Stage kind.
        /// </summary>
        [TableDb(
            type = typeof(Objects.Loads.StageItem),
            Purpose = DBtablePurposeEnum.Template,
            PurposeTypeTemplate = PurposeTypeEnum.Stage)]
        public const string StageItem = "dbo." + nameof(StageItem);

        /// <summary>
        /// From here on, several Template tables set no PurposeTypeTemplate and are reached only by
        /// their constant.
        /// </summary>
        [TableDb(
             type = typeof(Objects.Loads.LoadCombination),
             Purpose = DBtablePurposeEnum.Template)]
        public const string LoadCombination = "dbo." + nameof(LoadCombination);


        /// <summary>
        /// Gives "dbo.LoadCombinationItems", from the item type's name plus "s".
        /// </summary>
        [TableDb(
             type = typeof(Objects.Loads.LoadCombinationItem),
             Purpose = DBtablePurposeEnum.Template)]
        public const string LoadCombinationItems = "dbo." + nameof(Objects.Loads.LoadCombinationItem) + "s";


        /// <summary>
        /// Table "dbo.LoadCondition".
        /// </summary>
        [TableDb(
             type = typeof(Objects.Loads.LoadCondition),
             Purpose = DBtablePurposeEnum.Template)]
        public const string LoadCondition = "dbo." + nameof(LoadCondition);



        /// <summary>
        /// Table "dbo.ActionTable".
        /// </summary>
        [TableDb(
             type = typeof(Objects.Loads.ActionTable),
             Purpose = DBtablePurposeEnum.Template)]
        public const string ActionTable = "dbo." + nameof(ActionTable);

        /// <summary>
        /// Table "dbo.CombinationCoefficient".
        /// </summary>
        [TableDb(
             type = typeof(Objects.Loads.CombinationCoefficient),
             Purpose = DBtablePurposeEnum.Template)]
        public const string CombinationCoefficient = "dbo." + nameof(CombinationCoefficient);

        /// <summary>
        /// Tagged with the LineLoad kind, but GetTableName sends six load kinds here, including
        /// AreaLoad and PointLoad.
        /// </summary>
        [TableDb(
                 type = typeof(Objects.Loads.LoadTemplate),
                 AddTemplateProperty = true,
                Purpose = DBtablePurposeEnum.Template, 
                 PurposeTypeTemplate = PurposeTypeEnum.LineLoad)]
        public const string LoadTemplate = "dbo." + nameof(LoadTemplate);

        /// <summary>
        /// Items of load templates, also tagged LineLoad.
        /// </summary>
        [TableDb(
                 type = typeof(Objects.Loads.LoadTemplateItem),
                Purpose = DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.LineLoad)]
        public const string LoadTemplateItem = "dbo." + nameof(LoadTemplateItem);

        /// <summary>
        /// The type is TypeLoadDBClass and the table is "dbo.LoadType".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Loads.TypeLoadDBClass),     
                Purpose= DBtablePurposeEnum.Template)]
        public const string LoadType = "dbo." + nameof(LoadType);


        /// <summary>
        /// Reached through the BeamColumn kind.
        /// </summary>
        [TableDb(
                 type = typeof(Objects.Section.BeamColumnTemplate),
                AddTemplateProperty = true,
                Purpose = DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.BeamColumn)]
        public const string BeamColumnTemplate = "dbo." + nameof(BeamColumnTemplate);

        /// <summary>
        /// Items of beam column templates, sharing the BeamColumn kind.
        /// </summary>
        [TableDb(
                 type = typeof(Objects.Section.BeamColumnTemplateItem),
                Purpose = DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.BeamColumn)]
        public const string BeamColumnTemplateItem = "dbo." + nameof(BeamColumnTemplateItem);


        /// <summary>
        /// nameof of the qualified Schema type yields "Schema", so the name is "dbo.Schemas". The
        /// Schema kind has no case in GetTableName.
        /// </summary>
        [TableDb(
                 type = typeof(ModelLibrary.Wizard.Bridge.Schema),
                 AddTemplateProperty = true,
                Purpose = DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.Schema)]
        public const string Schemas = "dbo." + nameof(ModelLibrary.Wizard.Bridge.Schema) + "s";

        /// <summary>
        /// Shares the Schema kind; the table is "dbo.VehiclePosition".
        /// </summary>
        [TableDb(
                 type = typeof(ModelLibrary.Wizard.Bridge.VehiclePosition),
                Purpose = DBtablePurposeEnum.Template,
                 PurposeTypeTemplate = PurposeTypeEnum.Schema)]
        public const string VehiclePosition = "dbo." + nameof(ModelLibrary.Wizard.Bridge.VehiclePosition);

        /// <summary>
        /// Shares the Schema kind; the table is "dbo.VehiclePath".
        /// </summary>
        [TableDb(
                  type = typeof(ModelLibrary.Wizard.Bridge.VehiclePath),
                 Purpose=DBtablePurposeEnum.Template,
                  PurposeTypeTemplate=PurposeTypeEnum.Schema)]
        public const string VehiclePath = "dbo." + nameof(ModelLibrary.Wizard.Bridge.VehiclePath);

        
        /// <summary>
        /// Analysis definitions with Template purpose; two inner tables for model points follow
        /// further down.
        /// </summary>
        [TableDb(
                type = typeof(Objects.Analyses.Analysis),
                Purpose=DBtablePurposeEnum.Template)]            
        public const string Analysis = "dbo." + nameof(Analysis);


        /// <summary>
        /// Gives "dbo.StageDefinitions".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Analyses.StageDefinition),                
                Purpose=DBtablePurposeEnum.Template)]
        public const string StageDefinitions = "dbo." + nameof(StageDefinitions);
    

        /// <summary>
        /// Gives "dbo.DynamicLoads".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Analyses.DynamicLoad),                
                Purpose = DBtablePurposeEnum.Template)]
        public const string DynamicLoads = "dbo." + nameof(DynamicLoads);
        
        /// <summary>
        /// Gives "dbo.DynamicLoadsItem".
        /// </summary>
        [TableDb(
               type = typeof(Objects.Analyses.DynamicLoad),
               Purpose = DBtablePurposeEnum.Template)]
        public const string DynamicLoadsItem = "dbo." + nameof(DynamicLoadsItem);

        /// <summary>
        /// BradeviaPhaseItem rows under "dbo.BradeviaPhases".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Analyses.BradeviaPhaseItem),
                Purpose=DBtablePurposeEnum.Template)]
        public const string BradeviaPhases = "dbo." + nameof(BradeviaPhases);

        /// <summary>
        /// Gives "dbo.AnalysisStates".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Analyses.AnalysisState),                
                Purpose=DBtablePurposeEnum.Template)]
        public const string AnalysisStates = "dbo." + nameof(AnalysisState) + "s";

        /// <summary>
        /// Gives "dbo.PushModalSet".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Analyses.PushModalSet),                
                Purpose=DBtablePurposeEnum.Template)]
        public const string PushModalSet = "dbo." + nameof(PushModalSet);

        /// <summary>
        /// An inner table of Analysis, kept under Template purpose.
        /// </summary>
        [TableDb(
                type = typeof(Objects.Analyses.Analysis),                
                Purpose=DBtablePurposeEnum.Template,
                IsConcurrentDictionaryInnerTable=true)]
        public const string AnalysisActiveModelPoints = "dbo." + nameof(AnalysisActiveModelPoints);

        /// <summary>
        /// Second Analysis inner table, "dbo.AnalysisDisplModelPoints".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Analyses.Analysis),                
                Purpose=DBtablePurposeEnum.Template,
                IsConcurrentDictionaryInnerTable=true)]
        public const string AnalysisDisplModelPoints = "dbo." + nameof(AnalysisDisplModelPoints);

        /// <summary>
        /// Gives "dbo.LoadFunction".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Analyses.LoadFunction),
                Purpose = DBtablePurposeEnum.Template)]
        public const string LoadFunction = "dbo." + nameof(LoadFunction);

        /// <summary>
        /// Gives "dbo.LoadFunctionItem".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Analyses.LoadFunctionItem),
                Purpose = DBtablePurposeEnum.Template)]
        public const string LoadFunctionItem = "dbo." + nameof(LoadFunctionItem);

        /// <summary>
        /// The type is CoefficientCustomTableDBClass and the table is "dbo.CoefficientCustom".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Analyses.CoefficientCustomTableDBClass),
                Purpose = DBtablePurposeEnum.Template)]
        public const string CoefficientCustom = "dbo." + nameof(CoefficientCustom);
        
        #endregion

        #region DISEGNI WIZARD
        
        /// <summary>
        /// Grid coordinates with Model purpose.
        /// </summary>
        [TableDb(
                type = typeof(Objects.Object.GridCoordinate),
                Purpose=DBtablePurposeEnum.Model)]
        public const string GridCoordinate = "dbo." + nameof(GridCoordinate);

        /// <summary>
        /// Sets key and name flags only, like ModelPoint.
        /// </summary>
        [TableDb(
                type= typeof(LineReference),                
                AddKeyProperty = true,
                AddNameProperty = true,
                Purpose=DBtablePurposeEnum.Model)]
        public const string LineReference = "dbo." + nameof(LineReference);

        #endregion

        #region STATE
        /// <summary>
        /// The type is Layer but the table is "dbo.GroupTable".
        /// </summary>
        [TableDb(
                type = typeof(Objects.Object.Layer),
                Purpose=DBtablePurposeEnum.Model)]
        public const string GroupTable = "dbo." + nameof(GroupTable);

        /// <summary>
        /// The only Output-purpose table and the only one with AddObjectStateProperty.
        /// </summary>
        [TableDb(
                type = typeof(Objects.ElementStates.NodeBCState),
                AddObjectStateProperty = true, // contiene ObjectState
                Purpose=DBtablePurposeEnum.Output)]
        public const string NodeBCStates = "dbo." + nameof(NodeBCStates);

        #endregion

        #region ALTRO
        
        
        /// <summary>
        /// These plain strings have no "dbo." prefix and no attribute, so GetTableDbAttribute
        /// returns null for them. Their text matches the suffixes of the AddElementProperty,
        /// AddFrameSectionProperty and AddGeometryRestraintProperty flags.
        /// </summary>
        public const string Element = "Element";
        public const string FrameSection = "FrameSection";
        public const string GeometryRestraint = "GeometryRestraint";


        /// <summary>
        /// Also attribute-free and unprefixed, so they are not table names for lookup purposes.
        /// </summary>
        public const string BaseObjectKey = "BaseObjectKey";
        public const string BaseObjectName = "BaseObjectName";

        /// <summary>
        /// Same as above: no prefix and no attribute.
        /// </summary>
        public const string BaseObjectStateDBclass = "BaseObjectStateDBclass";

        /// <summary>
        /// Model table for AfferenceMatrixItem.
        /// </summary>
        [TableDb(type = typeof(AfferenceMatrixItem),
              Purpose = DBtablePurposeEnum.Model)]
        public const string AfferenceMatrixItem = "dbo." + nameof(AfferenceMatrixItem);

        /// <summary>
        /// Reverse lookup from a table name string to its attribute. It returns null when no field
        /// has that exact value, and also when the matching field carries no TableDb attribute.
        /// </summary>
        public static TableDbAttribute GetTableDbAttribute(string TableName)
        {
            // Stays null unless both a matching field and an attribute are found.
            TableDbAttribute TableDbType = null;
            // GetFields() with no flags returns the public static fields, which here are all the
            // constants. GetValue(null) reads a const. The == test is an exact, case-sensitive
            // string match, so a null TableName matches nothing.
            System.Collections.Generic.IEnumerable<System.Reflection.FieldInfo> FieldsInTable_Elements = typeof(DbTable).GetFields().Where(x => x.GetValue(null).ToString() == TableName);
            // Count() runs the reflection query once and First() below runs it again. GetFields
            // promises no order, so if two fields ever held the same value, which one is picked
            // would not be fixed.
            if (FieldsInTable_Elements.Count() > 0)
            {
                // Inherit is true, but fields have no base members, so in practice only the
                // field's own TableDb attribute is read.
                object[] attrs = FieldsInTable_Elements.First().GetCustomAttributes(typeof(TableDbAttribute), true);
                // TableDb is applied at most once per field here, so the first attribute is the
                // only one.
                if (attrs.Length >= 1)
                    TableDbType = (attrs.First() as TableDbAttribute);
            }
            // Example: "dbo.Pile" returns the Pier attribute, "dbo.Pier" returns null, and
            // "Element" returns null because that field has no attribute.
            return TableDbType;
        }

        /// <summary>
        /// Maps a template kind to the table that holds templates of that kind. Any kind not
        /// listed, for example StageItem or
        /// Vehicle, returns an empty string rather than throwing. Callers must treat an empty
        /// result as "no table".
        /// </summary>
        public static string GetTableName(PurposeTypeEnum p)
        {

            // Each case returns the constant, so callers get the same "dbo." text the attribute
            // lookup uses.
            switch (p)
            {
                // Material kinds map one to one onto the Materials tables declared in the template
                // region.
                case PurposeTypeEnum.MasonryMaterial:
                    return MaterialsMasonry;

                case PurposeTypeEnum.FiberMaterial:
                    return FiberMaterial;

                case PurposeTypeEnum.ElasticMaterial:
                    return MaterialsElasticIsotropic;

                case PurposeTypeEnum.SteelMaterial:
                    return MaterialsSteel;

                case PurposeTypeEnum.ConcreteMaterial:
                    return MaterialsConcrete;

                // The enum member and the constant share a name, but the mapping still goes
                // through this explicit case.
                case PurposeTypeEnum.ConcreteMultiLinearPlasticMaterial:
                    return ConcreteMultiLinearPlasticMaterial;

                case PurposeTypeEnum.MomentCurvature:
                    return MomentCurvature;

                case PurposeTypeEnum.RectangularSection:
                    return RectangularSectionTemplate;

                case PurposeTypeEnum.SlabCompositeSection:
                    return SlabCompositeSectionTemplate;

                case PurposeTypeEnum.GeotecnicalMaterial:
                    return GeotecnicalMaterial;

                // The enum member name differs from the table constant; this case is the only link
                // between them.
                case PurposeTypeEnum.Sezioni_Asta_DoppioT:
                    return DoubleTSectionTemplate;

                // The enum member carries the Template suffix, matching the constant's name.
                case PurposeTypeEnum.SlabLatCaSectionTemplate:
                    return SlabLatCaSectionTemplate;

                // These six load kinds all share the one LoadTemplate table. Kind-specific data
                // must be told apart by whatever the rows store, not by the table name.
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.PointLoad:
                case PurposeTypeEnum.LoadTemplateOrthotropic:
                case PurposeTypeEnum.LoadTemplateRadialArea:
                case PurposeTypeEnum.LoadTemplateSphericalArea:
                    return LoadTemplate;

                // Returns the main GroupObjects table, not either of its inner key tables.
                case PurposeTypeEnum.GroupObjects:
                    return GroupObjects;

                // AccSpectrum returns the template table; its items live in
                // "dbo.AccSpectrumItems".
                case PurposeTypeEnum.AccSpectrum:
                    return AccSpectrum;

                case PurposeTypeEnum.BeamColumn:
                    return BeamColumnTemplate;

                case PurposeTypeEnum.LoadDynamicFunction:
                    return LoadDynamicFunction;

                // Kinds used in attributes but absent here, such as Schema, fall through to this
                // branch.
                default:
                    return "";
            }
        }
        #endregion

    }
}
