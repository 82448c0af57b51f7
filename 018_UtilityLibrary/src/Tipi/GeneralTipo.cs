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


        [Serialize("RectangularSection")]
        RectangularSection = 101, // tipoSezione.rettangolare
        /// <summary>
        /// 102 is not used.
        /// </summary>
        [Serialize("Sezioni_Asta_DoppioT")]
        Sezioni_Asta_DoppioT = 103, // tipoSezione.doppioT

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

        [Serialize("GroupObjects")]
        GroupObjects = 501,

        [Serialize("AccSpectrum")]
        AccSpectrum = 502,

        [Serialize("BeamColumn")]
        BeamColumn = 503,

        [Serialize("LoadCondition")]
        LoadCondition = 600,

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
    }

}
