using System.Runtime.Remoting.Messaging;
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum PlaneEnum
    {
        XY = 0,
        XZ = 1,
        YZ = 2
    }
    /// <summary>
    /// One flag per snap kind; several may be on at once. A default instance has every flag false.
    /// </summary>
    public struct OsnapStruct
    {
        public bool Node;
        public bool EndLineReference;
        public bool NearLineReference;
        public bool IntersectLineReference;
        public bool NearGeometryFoundation;
        public bool NearGeometryFrame;
        public bool NearGeometryPanel;
        public bool IntersectGeometryPanel;
        public bool ParallelGlobalAxis;
        public bool AutoSnap;
    }

    /// <summary>
    /// Modes are grouped in blocks by their numbers: 1 to 6 general, 11 to 14 move, 21 to 24
    /// stretch, 31 to 35 copy, 100 on design, 201 on loads, 300 materials, 400 sections, 500 loads
    /// and analyses, 600 run, 700 results.
    /// </summary>
    public enum ModeOfUseEnum
    {
        /// <summary>
        /// Starts at 1, so zero is not a member and an unset field holds no named mode.
        /// </summary>
        SelectingByClick = 1,
        SelectingByRect = 2,
        LinearMeasurement = 3,
        AreaMeasurement = 4,
        Orbita = 5,
        Pan = 6,

        /// <summary>
        /// Within the move, stretch and copy blocks the last digit follows the same step: 1 click,
        /// 2 rectangle, 3 base point, 4 end point.
        /// </summary>
        MovingSelectingObjectsByClick = 11,
        MovingSelectingObjectsByRect = 12,
        MovingSelectingBasePoint = 13,
        MovingSelectingEndPoint = 14,

        StretchingSelectingObjectsByClick = 21,
        StretchingSelectingObjectsByRect = 22,
        StretchingSelectingBasePoint = 23,
        StretchingSelectingEndPoint = 24,


        CopyingSelectingObjectsByClick = 31,
        CopyingSelectingObjectsByRect = 32,
        CopyingSelectingBasePoint = 33,
        CopyingSelectingEndPoint = 34,

        DefineAttachSelectingByClick = 35,

        DesignNode = 100,

        DesignGeometryPanelBy4Points = 101,
        DesignGeometryPanelBy2Points = 102,

        DesignGeometryFrameBy2Points = 103,
        DesignGeometryFrameBy1Point = 104,

        DesignGeometryPointRestraintBy1Point = 105,
        DesignGeometryLineRestraintBy2Points = 106,

        DesignBarrelVaultBy3Points = 107,
        DesignBarrelVaultBy4Points = 108,
        DesignBarrelVaultBy8Points = 109,
        DesignOpeningBy2PointsSelectObjectByClick = 110,
        DesignOpeningBy2Points = 111,
        DesignDomeBy5Points = 112,
        DesignDomeBy4Points = 113,
        DesignDomeBy4Points2 = 114,

        DesignLineReferenceBy2Points = 115,

        DesignDrumBy4Points = 116,
        DesignDrumBy3Points = 117,
        DesignAbsideBy3Points = 118,
        DesignCrossVaultBy4Points = 119,
        DesignArchBy2Points = 120,
        DesignQuad = 121,
        DesignVertex = 122,
        DesignTruss = 123,
        DesignCylindricalSolid = 124,
        DesignCylindricalSolidEnding = 125,

        /// <summary>
        /// 126 is not used.
        /// </summary>
        DesignSurfaceRestraintBy4Points = 127,

        DesignTrussAdvanced = 128,
        DesignSlab = 129,
        DesignGeometrySlab = 130,
        DesignLinkBy2Points = 131,
        DesignSteelBar = 132,

        DesignQuadByPolygonBase = 133,
        
        DesignGeometryPanelLineLoadFirstPoint = 201,
        DesignGeometryPanelLineLoadSecondPoint = 202,
        
        DesignQuadLineLoadFirstPoint = 203,
        DesignQuadLineLoadSecondPoint = 204,
        DesignQuadPointLoadFirstPoint = 205,

        DesignVertexLineLoadFirstPoint = 206,
        DesignVertexLineLoadSecondPoint = 207,
        DesignVertexPointLoadFirstPoint = 208,
        
        DesignFrame = 209,
        DesignFramePointLoad = 210,
        
        DesignFiberLineLoadFirstPoint = 211,
        DesignFiberLineLoadSecondPoint = 212,
        DesignFiberPointLoadFirstPoint = 213,
        DesignFiber = 214,
        DesignFiberByBrush = 215,

        DefineMasonryMaterials = 300,
        DefineConcreteMaterials = 301,
        DefineSteelMaterials = 302,
        DefineWoodMaterials = 303,
        DefineFiberMaterials = 304,
        DefineOtherMaterials = 305,
        DefineElasticMateials = 306,
        DefineGeotechnicalMaterials = 307,

        DefineBeamSections = 400,
        DefineFloorSections = 401,


        DefineLoadConditions = 500,
        DefineLoadCombinations = 501,
        DefineAnalyses = 502,
        DefineAreaLoad = 510,
        DefineLineLoad = 511,
        DefinePointLoad = 512,
        DefineWindLoad = 513,
        DefineEarthPressureLoad = 514,
        DefineVaultLoad = 515,
        DefineVehicle = 516,

        RunAnalyses = 600,

        ResponseUndeformed = 700,
        ResponseDisplacements = 701,
        ResponseInterfaceTransversal1 = 702,
        ResponseInterfaceTransversal2 = 703,
        ResponseInterfaceSlid = 704,
        ResponseInterfaceSlidOutOfPlane = 705, 

        ResponsePushOverCurve = 706,
        ResponsePushOverCurveCb = 707,

        /// <summary>
        /// 708 is not used.
        /// </summary>
        DefineBridge = 709,
    }

    public enum ProjectionTypeEnum
    {
        ortho,
        perspective
    }


    /// <summary>
    /// The base-combination variants, 8 to 12, follow the same order as members 0 to 4, so each one
    /// is its counterpart plus 8.
    /// </summary>
    public enum LimitStateEnum
    {
        [TeltaZo.Serialize("SLU_STR")]
        SLU_STR = 0,
        [TeltaZo.Serialize("SLU_GEO")]
        SLU_GEO = 1,
        [TeltaZo.Serialize("SLE_rara")]
        SLE_rara = 2,
        [TeltaZo.Serialize("SLE_frequente")]
        SLE_frequente = 3,
        [TeltaZo.Serialize("SLE_quasi_permanente")]
        SLE_quasi_permanente = 4,

        [TeltaZo.Serialize("Seismic")]
        Seismic = 5,

        [TeltaZo.Serialize("Eccezionale")]
        Eccezionale = 6,

        [TeltaZo.Serialize("Custom")]
        Custom = 7,

        [TeltaZo.Serialize("SLU_STR_BASE")]
        SLU_STR_BASE = 8,
        [TeltaZo.Serialize("SLU_GEO_BASE")]
        SLU_GEO_BASE = 9,
        [TeltaZo.Serialize("SLE_rara_BASE")]
        SLE_rara_BASE = 10,
        [TeltaZo.Serialize("SLE_frequente_BASE")]
        SLE_frequente_BASE = 11,
        [TeltaZo.Serialize("SLE_quasi_permanente_BASE")]
        SLE_quasi_permanente_BASE = 12,

        

    }

    public enum PdeltaEffectEnum
    {
        [Serialize("None")]
        None = 0,
        [Serialize("EachStep")]
        EachStep = 1,
        [Serialize("EachIteration")]
        EachIteration = 2,
    }
    public enum ModalConvergenceCriteriaEnum
    {
        /// <summary>
        /// The saved name carries the spelling of the member; correcting one without the other
        /// breaks loading saved projects.
        /// </summary>
        [Serialize("Frquency")]
        Frquency = 0,
        [Serialize("EigenVector")]
        EigenVector = 1,
    }
    public enum ModalCombinationRuleEnum
    {
        [Serialize("CQC")]
        CQC = 0,
        [Serialize("SRSS")]
        SRSS = 1,
    }

    /// <summary>
    /// Static integrators take values below 10 and dynamic ones 10 and up.
    /// </summary>
    public enum IntegratorEnum
    {
        [Serialize("LoadControl")]
        LoadControl = 0,
        [Serialize("ArcLength")]
        ArcLength = 1,
        [Serialize("ArcLengthLinear")]
        ArcLengthLinear = 2,
        // Dynamic
        [Serialize("NewmarkMethod")]
        NewmarkMethod = 10,
        [Serialize("HHTmethod")]
        HHTmethod = 11,
        [Serialize("WilsonMethod")]
        WilsonMethod = 12,

    }
    public enum MethodSVSenum
    {
        [Serialize("MethodA")]
        MethodA = 0,
        [Serialize("MethodB")]
        MethodB = 1,
    }
    public enum LineSearchEnum
    {
        [Serialize("SecantLineSearch")]
        SecantLineSearch = 0,
        [Serialize("RegulaFalsiLineSearch")]
        RegulaFalsiLineSearch = 1,
        [Serialize("BisectionLineSearch")]
        BisectionLineSearch = 2,
        [Serialize("InitialInterpolatedSearch")]
        InitialInterpolatedSearch = 3,
    }
    public enum IntegrationMethodEnum
    {
        [Serialize("GaussLobatto")]
        GaussLobatto = 0,
        [Serialize("NewtonCotes")]
        NewtonCotes = 1,
    }
    public enum HystereticTypeEnum
    {
        [Serialize("Initial")]
        Initial = 0,
        [Serialize("Origin")]
        Origin = 1,
        [Serialize("Takeda")]
        Takeda = 2,
        [Serialize("Mixed")]
        Mixed = 3,
    }

    /// <summary>
    /// Suffix _t marks tension and _c compression.
    /// </summary>
    public enum PhaseEnum
    {
        [Serialize("Elastic")]
        Elastic = 0,
        [Serialize("Plastic_t")]
        Plastic_t = 1,
        [Serialize("Plastic_c")]
        Plastic_c = 2,
        [Serialize("Unload_t")]
        Unload_t = 3,
        [Serialize("Unload_c")]
        Unload_c = 4,
        [Serialize("Reload_t")]
        Reload_t = 5,
        [Serialize("Reload_c")]
        Reload_c = 6,
        [Serialize("Rupture")]
        Rupture = 7,
        [Serialize("RuptureTraz")]
        RuptureTraz = 8,
        [Serialize("RuptureComp")]
        RuptureComp = 9,
        [Serialize("Slip")]
        Slip = 10,
    }
}
