using TeltaZo;
namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Groups are kept apart by their numbers: materials below 100, sections 101 on, slabs 201 on,
    /// soil 300 on, loads 401 on, other objects 501 on, load conditions 600.
    /// </summary>
    public enum PurposeTypeEnum
    {
        [Serialize("All")]
        All = 0,
        [Serialize("MasonryMaterial")]
        MasonryMaterial = 1, //   tipoMateriale.MuraturaSconnessa
        [Serialize("ElasticMaterial")]
        ElasticMaterial = 2, // tipoMateriale.Elastico
        [Serialize("SteelMaterial")]
        SteelMaterial = 3, // tipoMateriale.Acciaio
        [Serialize("ConcreteBradeviaMaterial")]
        ConcreteBradeviaMaterial = 4, // tipoMateriale.CalcestruzzoBradevia
        [Serialize("WoodMaterial")]
        WoodMaterial = 5, // tipoMateriale.Legno
        /// <summary>
        /// Its trailing note names the same material type as MasonryMaterial.
        /// </summary>
        [Serialize("MomentCurvature")]
        MomentCurvature = 6, // tipoMateriale.MuraturaSconnessa
        [Serialize("GeotecnicalMaterial")]
        GeotecnicalMaterial = 7, //   tipoMateriale.Geotencico
        [Serialize("FiberMaterial")]
        FiberMaterial = 8,
        [Serialize("ConcreteMultiLinearPlasticMaterial")]
        ConcreteMultiLinearPlasticMaterial = 9,//   tipoMateriale.Calcestruzzo
        /// <summary>
        /// 10 is not used.
        /// </summary>
        [Serialize("ConcreteMaterial")]
        ConcreteMaterial = 11,//   tipoMateriale.Calcestruzzo

        /// <summary>
        /// 12 on: material purposes named by the model code (template-use checks, bridge spandrel fill, material tests).
        /// </summary>
        [Serialize("Material_None")]
        Material_None = 12,
        [Serialize("Material_OtherGeneric")]
        Material_OtherGeneric = 13,
        [Serialize("Material_Dummy")]
        Material_Dummy = 14,
        [Serialize("Material_CarbonFiber")]
        Material_CarbonFiber = 15,
        [Serialize("Material_Stone")]
        Material_Stone = 17,
        [Serialize("TrussMaterial")]
        TrussMaterial = 20,
        [Serialize("LineElementMaterial")]
        LineElementMaterial = 21,
        [Serialize("SolidElementsMaterial")]
        SolidElementsMaterial = 22,
        [Serialize("MaterialElastic3D")]
        MaterialElastic3D = 23,
        [Serialize("MaterialUserSubroutine")]
        MaterialUserSubroutine = 24,
        [Serialize("MaterialElastic1D")]
        MaterialElastic1D = 25,
        [Serialize("MaterialElastic2D")]
        MaterialElastic2D = 26,
        [Serialize("Spandrel")]
        Spandrel = 27,
        [Serialize("Triangle")]
        Triangle = 28,
        [Serialize("Infill")]
        Infill = 29,
        [Serialize("discrete")]
        discrete = 30,
        [Serialize("Brick")]
        Brick = 31,
        [Serialize("Rebar")]
        Rebar = 32,


        [Serialize("RectangularSection")]
        RectangularSection = 101, // tipoSezione.rettangolare
        /// <summary>
        /// 102 is not used.
        /// </summary>
        [Serialize("Sezioni_Asta_DoppioT")]
        Sezioni_Asta_DoppioT = 103, // tipoSezione.doppioT

        /// <summary>
        /// 104 on: section purposes named by the model code (frame-section origins, vault and arch section kinds).
        /// </summary>
        [Serialize("FrameSection_FromFrameSectionTemplate")]
        FrameSection_FromFrameSectionTemplate = 104,
        [Serialize("FrameSection_FromFiberSection")]
        FrameSection_FromFiberSection = 105,
        [Serialize("FrameSection_FromMembrane")]
        FrameSection_FromMembrane = 106,
        [Serialize("FrameSection_FromPlaneSection")]
        FrameSection_FromPlaneSection = 107,
        [Serialize("FrameSection_FromShell")]
        FrameSection_FromShell = 108,
        [Serialize("FrameSection_FromMomentCurvature")]
        FrameSection_FromMomentCurvature = 109,
        [Serialize("SectionGeneral")]
        SectionGeneral = 110,
        [Serialize("Section1D")]
        Section1D = 111,
        [Serialize("Section2D")]
        Section2D = 112,
        [Serialize("SectionStone")]
        SectionStone = 113,
        [Serialize("SectionBrick")]
        SectionBrick = 114,
        [Serialize("Section_Shell")]
        Section_Shell = 115,
        [Serialize("SectionSpecialNSM")]
        SectionSpecialNSM = 116,
        [Serialize("SectionBulkhead")]
        SectionBulkhead = 117,
        [Serialize("Section_Equivalent")]
        Section_Equivalent = 118,
        [Serialize("SectionTensionStiffening")]
        SectionTensionStiffening = 119,
        [Serialize("Section_Ground")]
        Section_Ground = 120,
        [Serialize("Section_Membrane")]
        Section_Membrane = 121,
        [Serialize("Sections_Frame")]
        Sections_Frame = 122,
        [Serialize("ShellProperties")]
        ShellProperties = 123,
        [Serialize("TrussProperties")]
        TrussProperties = 124,
        [Serialize("LineElementProperties")]
        LineElementProperties = 125,
        [Serialize("Section")]
        Section = 126,
        [Serialize("SectionMassSlab")]
        SectionMassSlab = 128,
        [Serialize("SectionMassWall")]
        SectionMassWall = 129,
        [Serialize("SectionMassFiber")]
        SectionMassFiber = 130,
        [Serialize("ConcreteSection")]
        ConcreteSection = 132,
        [Serialize("Shell")]
        Shell = 133,
        [Serialize("Diaphragm")]
        Diaphragm = 134,
        [Serialize("Wall")]
        Wall = 135,
        [Serialize("Pile")]
        Pile = 136,
        [Serialize("Cable")]
        Cable = 137,
        [Serialize("FrameLink")]
        FrameLink = 138,
        [Serialize("GenericSection")]
        GenericSection = 139,

        [Serialize("SlabCompositeSection")]
        SlabCompositeSection = 201, //tipoSezione.piastra
        [Serialize("SlabLatCaSectionTemplate")]
        SlabLatCaSectionTemplate = 202,


        [Serialize("Soil")]
        Soil = 300,
        [Serialize("Stratigraphy")]
        Stratigraphy = 301,

        [Serialize("AreaLoad")]
        AreaLoad = 401,
        [Serialize("LineLoad")]
        LineLoad = 402,
        [Serialize("PointLoad")]
        PointLoad = 403,
        [Serialize("EarthPressureLoad")]
        EarthPressureLoad = 404,
        [Serialize("WindLoad")]
        WindLoad = 405,

        [Serialize("VaultLoad")]
        VaultLoad = 406,
        [Serialize("VehicleLoad")]
        VehicleLoad = 407,

        [Serialize("Schema")]
        Schema = 408,

        [Serialize("LoadDynamicFunction")]
        LoadDynamicFunction = 409,

        [Serialize("Stage")]
        Stage = 410,

        /// <summary>
        /// 411 on: load purposes named by the model code (analysis load templates, vault and frame load kinds, load-use categories).
        /// </summary>
        [Serialize("TimeHistory_Load")]
        TimeHistory_Load = 411,
        [Serialize("StaticNonLinear_Load")]
        StaticNonLinear_Load = 412,
        [Serialize("Pushover_Load")]
        Pushover_Load = 413,
        [Serialize("Lateral_Load")]
        Lateral_Load = 414,
        [Serialize("Slope_Load")]
        Slope_Load = 415,
        [Serialize("Slope_RV_Load")]
        Slope_RV_Load = 416,
        [Serialize("VariableLoadOnNetwork")]
        VariableLoadOnNetwork = 417,
        [Serialize("VolumeLoadTemplate")]
        VolumeLoadTemplate = 418,
        [Serialize("StaticFlexLoadTemplate")]
        StaticFlexLoadTemplate = 419,
        [Serialize("StaticSolidLoadTemplate")]
        StaticSolidLoadTemplate = 420,
        [Serialize("StaticLineLoadTemplate")]
        StaticLineLoadTemplate = 421,
        [Serialize("CldArea")]
        CldArea = 422,
        [Serialize("LoadCndArea")]
        LoadCndArea = 423,
        [Serialize("LoadCndPoint")]
        LoadCndPoint = 424,
        [Serialize("LoadCndLine")]
        LoadCndLine = 425,
        [Serialize("LoadTemplateNode")]
        LoadTemplateNode = 426,
        [Serialize("DisplacementTemplate")]
        DisplacementTemplate = 427,
        [Serialize("NodalMass")]
        NodalMass = 428,
        [Serialize("LinearMass")]
        LinearMass = 429,
        [Serialize("LoadCsb")]
        LoadCsb = 430,
        [Serialize("Loads_GenericMassWeightDirection")]
        Loads_GenericMassWeightDirection = 431,
        [Serialize("Loads_SettlementDisplacementAppliedDirectionLocalSystem")]
        Loads_SettlementDisplacementAppliedDirectionLocalSystem = 432,
        [Serialize("Loads_Pressure")]
        Loads_Pressure = 433,
        [Serialize("Loads_TemperatureVariationIntensity")]
        Loads_TemperatureVariationIntensity = 434,
        [Serialize("Loads_HorizontalForce")]
        Loads_HorizontalForce = 435,
        [Serialize("Carico")]
        Carico = 436,
        [Serialize("Pareteconcentrata")]
        Pareteconcentrata = 438,
        [Serialize("Pareteconcentratadalineadcoeff")]
        Pareteconcentratadalineadcoeff = 439,
        [Serialize("LSUSoil")]
        LSUSoil = 440,
        [Serialize("LSUPedestrian")]
        LSUPedestrian = 441,
        [Serialize("LSUWind")]
        LSUWind = 442,
        [Serialize("LSUSpecial")]
        LSUSpecial = 443,
        [Serialize("LSUEarthquake")]
        LSUEarthquake = 444,
        [Serialize("LSUSnowIce")]
        LSUSnowIce = 445,
        [Serialize("LSUThermal")]
        LSUThermal = 446,
        [Serialize("LSUTemperature")]
        LSUTemperature = 447,
        [Serialize("LSUWater")]
        LSUWater = 448,
        [Serialize("LoadShellGas")]
        LoadShellGas = 449,
        [Serialize("LoadWeigth")]
        LoadWeigth = 450,
        [Serialize("LOAD_CASE")]
        LOAD_CASE = 451,
        [Serialize("LINEAR_LOAD_COEFFICIENET")]
        LINEAR_LOAD_COEFFICIENET = 452,
        [Serialize("AutomaticLoadInUniformlyDistributedOnGeometryFrame_401")]
        AutomaticLoadInUniformlyDistributedOnGeometryFrame_401 = 453,
        [Serialize("AutomaticTemperatureDifferenceLoadOnGeometryFrame_402")]
        AutomaticTemperatureDifferenceLoadOnGeometryFrame_402 = 454,
        [Serialize("LineLoadOnGeometryFrame_403")]
        LineLoadOnGeometryFrame_403 = 455,
        [Serialize("BridgeSurfaceLoadTemplatedApplicationType")]
        BridgeSurfaceLoadTemplatedApplicationType = 456,
        [Serialize("LoadPattern")]
        LoadPattern = 457,
        [Serialize("LoadTemplateOrthotropic")]
        LoadTemplateOrthotropic = 458,
        [Serialize("LoadTemplateRadialArea")]
        LoadTemplateRadialArea = 459,
        [Serialize("LoadTemplateSphericalArea")]
        LoadTemplateSphericalArea = 460,
        [Serialize("LoadCdlSection")]
        LoadCdlSection = 461,
        [Serialize("LoadCndSection")]
        LoadCndSection = 462,

        [Serialize("GroupObjects")]
        GroupObjects = 501,

        [Serialize("AccSpectrum")]
        AccSpectrum = 502,

        [Serialize("BeamColumn")]
        BeamColumn = 503,

        /// <summary>
        /// 504 on: other purposes named by the model code (spring, action-composition, analysis and drawing settings).
        /// </summary>
        [Serialize("ElementaryFrameTemplate")]
        ElementaryFrameTemplate = 504,
        [Serialize("Generic")]
        Generic = 505,
        [Serialize("ModalAnalysis")]
        ModalAnalysis = 506,
        [Serialize("PushOverAnalysis")]
        PushOverAnalysis = 507,
        [Serialize("RestraintCylindricalMathModel")]
        RestraintCylindricalMathModel = 508,
        [Serialize("LAYER")]
        LAYER = 512,
        [Serialize("THICKNESS")]
        THICKNESS = 513,
        [Serialize("ECCENTRICITY")]
        ECCENTRICITY = 514,
        [Serialize("FIBER_VAULT")]
        FIBER_VAULT = 515,
        [Serialize("VIEW_SETTINGS")]
        VIEW_SETTINGS = 517,
        [Serialize("MATRIX_PROJECT_SETTINGS")]
        MATRIX_PROJECT_SETTINGS = 518,
        [Serialize("MESH")]
        MESH = 519,
        [Serialize("Undefined")]
        Undefined = 520,
        [Serialize("SpringDynamicLink")]
        SpringDynamicLink = 521,
        [Serialize("SpringDynamicCalculated")]
        SpringDynamicCalculated = 522,
        [Serialize("SpringDynamicRigidLink")]
        SpringDynamicRigidLink = 523,
        [Serialize("SpringDynamicLinkAxialRigid")]
        SpringDynamicLinkAxialRigid = 524,
        [Serialize("SpringDynamicGapHookBilinear")]
        SpringDynamicGapHookBilinear = 525,
        [Serialize("SprinDynamicBilinearIsolator")]
        SprinDynamicBilinearIsolator = 526,
        [Serialize("ActionCompositionFiberMaterial")]
        ActionCompositionFiberMaterial = 527,
        [Serialize("ActionCompositionFiberMaterial2")]
        ActionCompositionFiberMaterial2 = 528,
        [Serialize("ActionCompositionActionAlgebric")]
        ActionCompositionActionAlgebric = 529,
        [Serialize("ActionCompositionActionAlgebric2")]
        ActionCompositionActionAlgebric2 = 530,
        [Serialize("ActionCompositionActionAlgebric3")]
        ActionCompositionActionAlgebric3 = 531,
        [Serialize("ActionCompositionActionAlgebric23d")]
        ActionCompositionActionAlgebric23d = 532,
        [Serialize("ActionCompositionActionAlgebricSeismic")]
        ActionCompositionActionAlgebricSeismic = 533,
        [Serialize("Any_101")]
        Any_101 = 534,
        [Serialize("BillboardPanelTemplatedApplicationType")]
        BillboardPanelTemplatedApplicationType = 535,
        [Serialize("TrafficRouteTemplatedApplicationType")]
        TrafficRouteTemplatedApplicationType = 536,
        [Serialize("LOD")]
        LOD = 537,
        [Serialize("GeometryLineRestraintsTemplatedApplicationType")]
        GeometryLineRestraintsTemplatedApplicationType = 538,
        [Serialize("Null")]
        Null = 539,
        [Serialize("Count")]
        Count = 540,
        [Serialize("SpringDynamicDisplacementEquivalent")]
        SpringDynamicDisplacementEquivalent = 541,

        [Serialize("LoadCondition")]
        LoadCondition = 600,

        /// <summary>
        /// 601: load combination templates, beside LoadCondition.
        /// </summary>
        [Serialize("LoadCombination")]
        LoadCombination = 601,

        /// <summary>
        /// Global rigid slave column templates (report).
        /// </summary>
        [Serialize("GLOBALRIGIDSLAVECOLUMN")] GLOBALRIGIDSLAVECOLUMN = 602,

        /// <summary>
        /// Purposes named by the 001 IDE controls (template kinds, load pattern kinds, section
        /// materials, drawing settings).
        /// </summary>
        [Serialize("Appearance")] Appearance = 603,
        [Serialize("Beam")] Beam = 604,
        [Serialize("Column")] Column = 605,
        [Serialize("ConfinedMaterial")] ConfinedMaterial = 606,
        [Serialize("Custom")] Custom = 607,
        [Serialize("DayTime")] DayTime = 608,
        [Serialize("Gamma")] Gamma = 609,
        [Serialize("GeometryMaterialTemplate")] GeometryMaterialTemplate = 610,
        [Serialize("Interface")] Interface = 611,
        [Serialize("Layer")] Layer = 612,
        [Serialize("LoadPatternAreaTemp")] LoadPatternAreaTemp = 613,
        [Serialize("LoadPatternThermic")] LoadPatternThermic = 614,
        [Serialize("LoadPatternVariableLoad")] LoadPatternVariableLoad = 615,
        [Serialize("LoadPatternWeightShape")] LoadPatternWeightShape = 616,
        [Serialize("LocalFrame")] LocalFrame = 617,
        [Serialize("LocalReferenceSystem")] LocalReferenceSystem = 618,
        [Serialize("Locator")] Locator = 619,
        [Serialize("LumpedloadOnSlab")] LumpedloadOnSlab = 620,
        [Serialize("Measure")] Measure = 621,
        [Serialize("PartialSafetyFactors")] PartialSafetyFactors = 622,
        [Serialize("People")] People = 623,
        [Serialize("Permanen")] Permanen = 624,
        [Serialize("ReinforcementMaterial")] ReinforcementMaterial = 625,
        [Serialize("SpecificWeight")] SpecificWeight = 626,
        [Serialize("Strip")] Strip = 627,
        [Serialize("StructuralMaterial")] StructuralMaterial = 628,
        [Serialize("TrussTemplate")] TrussTemplate = 629,
        [Serialize("Variab")] Variab = 630,
        [Serialize("loadBrake")] loadBrake = 631,
        [Serialize("loadCentrifugal")] loadCentrifugal = 632,
        [Serialize("loadThermic")] loadThermic = 633
    }

    /// <summary>
    /// Spaced by 100 per region, so more regulations of one region fit before the next block.
    /// </summary>
    public enum RegulationEnum
    {
        [TeltaZo.Serialize("Custom")]
        Custom = 0,

        [TeltaZo.Serialize("ITA_NTC2018")]
        ITA_NTC2018 = 1,
        [TeltaZo.Serialize("EU_EUROCODE_CEN")]
        EU_EUROCODE_CEN = 100,

        [TeltaZo.Serialize("US_FEMA")]
        US_FEMA = 200,

        /// <summary>
        /// -1: no regulation; 2: the Italian DM 2008 (Italian block below 100).
        /// </summary>
        [TeltaZo.Serialize("None")] None = -1,
        [TeltaZo.Serialize("DM2008")] DM2008 = 2
    }

}
