/*
 * Defines PurposeTypeEnum and RegulationEnum. PurposeTypeEnum is one code space that sorts
 * materials, sections, slab sections, soils, loads, groups, templates and settings into numeric
 * blocks. RegulationEnum picks the design regulation. Every member carries a TeltaZo Serialize
 * attribute whose string equals its name. Values are explicit and sparse, so a member's kind
 * follows from its value or block, never from its position in the list.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Blocks by value: 0 is All, 1 to 32 are materials, 101 to 139 sections, 201 and 202 slab
    /// sections, 300 and 301 soil, 401 to 460 loads, 501 to 540 other purposes, and 600 to 633
    /// templates and settings. Inside a block numbers are not contiguous; for example 10, 12 to 19,
    /// 21 to 26 and 30 hold no member.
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
        [Serialize("MomentCurvature")]
        MomentCurvature = 6, // tipoMateriale.MuraturaSconnessa
        [Serialize("GeotecnicalMaterial")]
        GeotecnicalMaterial = 7, //   tipoMateriale.Geotencico
        [Serialize("FiberMaterial")]
        FiberMaterial = 8,
        [Serialize("ConcreteMultiLinearPlasticMaterial")]
        ConcreteMultiLinearPlasticMaterial = 9,//   tipoMateriale.Calcestruzzo
        [Serialize("ConcreteMaterial")]
        ConcreteMaterial = 11,//   tipoMateriale.Calcestruzzo

        /// <summary>
        /// 12 on: material purposes named by the model code (truss property control, bridge spandrel fill, template helper).
        /// </summary>
        [Serialize("TrussMaterial")]
        TrussMaterial = 20,
        [Serialize("Spandrel")]
        Spandrel = 27,
        [Serialize("Triangle")]
        Triangle = 28,
        [Serialize("Infill")]
        Infill = 29,
        [Serialize("Brick")]
        Brick = 31,
        [Serialize("Rebar")]
        Rebar = 32,


        /// <summary>
        /// Sections start at 101. No member has 102, so RectangularSection is 101 and
        /// Sezioni_Asta_DoppioT is 103.
        /// </summary>
        [Serialize("RectangularSection")]
        RectangularSection = 101, // tipoSezione.rettangolare
        [Serialize("Sezioni_Asta_DoppioT")]
        Sezioni_Asta_DoppioT = 103, // tipoSezione.doppioT

        /// <summary>
        /// 104 on: section purposes named by the model code (section combo, bridge mesher, template helper).
        /// </summary>
        [Serialize("Section")]
        Section = 126,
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

        /// <summary>
        /// Slab sections have their own 200 block; only 201 and 202 are used.
        /// </summary>
        [Serialize("SlabCompositeSection")]
        SlabCompositeSection = 201, //tipoSezione.piastra
        [Serialize("SlabLatCaSectionTemplate")]
        SlabLatCaSectionTemplate = 202,


        /// <summary>
        /// Soil and Stratigraphy open the 300 block as 300 and 301.
        /// </summary>
        [Serialize("Soil")]
        Soil = 300,
        [Serialize("Stratigraphy")]
        Stratigraphy = 301,

        /// <summary>
        /// Loads run from 401 to 410 with no gaps, then jump to 417 and on to the template loads at
        /// 458 to 460.
        /// </summary>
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
        /// 417 on: load purposes named by the model code (bridge network load, load template tables).
        /// </summary>
        [Serialize("VariableLoadOnNetwork")]
        VariableLoadOnNetwork = 417,
        [Serialize("LoadTemplateOrthotropic")]
        LoadTemplateOrthotropic = 458,
        [Serialize("LoadTemplateRadialArea")]
        LoadTemplateRadialArea = 459,
        [Serialize("LoadTemplateSphericalArea")]
        LoadTemplateSphericalArea = 460,

        /// <summary>
        /// GroupObjects, AccSpectrum and BeamColumn take 501 to 503 in a row, and the next value is
        /// Null at 539.
        /// </summary>
        [Serialize("GroupObjects")]
        GroupObjects = 501,

        [Serialize("AccSpectrum")]
        AccSpectrum = 502,

        [Serialize("BeamColumn")]
        BeamColumn = 503,

        /// <summary>
        /// 504 on: other purposes named by the model code (template helper).
        /// </summary>
        [Serialize("Null")]
        Null = 539,
        [Serialize("Count")]
        Count = 540,

        /// <summary>
        /// The 600 block starts with LoadCondition and LoadCombination at 600 and 601. From 603 on
        /// there are gaps at 613 to 616, 621, 624, 627 and 630.
        /// </summary>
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
        [Serialize("LocalFrame")] LocalFrame = 617,
        [Serialize("LocalReferenceSystem")] LocalReferenceSystem = 618,
        [Serialize("Locator")] Locator = 619,
        [Serialize("LumpedloadOnSlab")] LumpedloadOnSlab = 620,
        [Serialize("PartialSafetyFactors")] PartialSafetyFactors = 622,
        [Serialize("People")] People = 623,
        [Serialize("ReinforcementMaterial")] ReinforcementMaterial = 625,
        [Serialize("SpecificWeight")] SpecificWeight = 626,
        [Serialize("StructuralMaterial")] StructuralMaterial = 628,
        [Serialize("TrussTemplate")] TrussTemplate = 629,
        [Serialize("loadBrake")] loadBrake = 631,
        [Serialize("loadCentrifugal")] loadCentrifugal = 632,
        [Serialize("loadThermic")] loadThermic = 633
    }

    /// <summary>
    /// Custom is 0, so a default-initialised RegulationEnum is Custom, not None (-1).
    /// Enum.GetValues sorts by unsigned value, so it lists Custom, ITA_NTC2018, DM2008,
    /// EU_EUROCODE_CEN and US_FEMA first and puts None (0xFFFFFFFF) last.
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
