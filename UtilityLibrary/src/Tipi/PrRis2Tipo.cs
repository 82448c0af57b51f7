/*
 * Defines the editor's drawing plane, object snap flags, tool modes and projection type. It then
 * defines the analysis settings: limit states, P-delta handling, modal convergence and
 * combination, integrators, line searches, integration rules, hysteresis rules and the phases a
 * spring or material law can be in. OsnapStruct is the only type here that is not an enum and
 * holds one bool per snap option. Every analysis enum carries TeltaZo Serialize strings equal to
 * the member names, while the editor enums have none. Several enums declare members out of numeric
 * order, which matters wherever values are listed or compared by range.
 */
using System.Runtime.Remoting.Messaging;
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// XY is 0, so a default PlaneEnum is the XY plane.
    /// </summary>
    public enum PlaneEnum
    {
        XY = 0,
        XZ = 1,
        YZ = 2
    }
    /// <summary>
    /// As a struct, it is copied on assignment and when passed by value, so setting a flag on a
    /// copy leaves the original unchanged. Its default value has all ten flags false.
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
    /// and analyses, 600 run, 700 results, 1000 on tool modes and steps of the model editor.
    /// </summary>
    public enum ModeOfUseEnum
    {
        /// <summary>
        /// Zero is None, the unset mode (declared after DefineBridge).
        /// </summary>
        SelectingByClick = 1,
        /// <summary>
        /// The general modes 1 to 6 have no gaps; 7 to 10 hold no member before the move block
        /// starts at 11.
        /// </summary>
        SelectingByRect = 2,
        LinearMeasurement = 3,
        AreaMeasurement = 4,
        Orbita = 5,
        Pan = 6,

        /// <summary>
        /// Move, stretch and copy use the same four steps at offsets 1 to 4 of their tens block: by
        /// click, by rect, base point, end point. So MovingSelectingEndPoint (14) plus 10 is
        /// StretchingSelectingEndPoint (24), and plus 20 is CopyingSelectingEndPoint (34).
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

        /// <summary>
        /// DesignNode opens the design block at 100. Values then run without gaps to 125, skip 126,
        /// and go on from 127 to 133.
        /// </summary>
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

        DesignSurfaceRestraintBy4Points = 127,

        DesignTrussAdvanced = 128,
        DesignSlab = 129,
        DesignGeometrySlab = 130,
        DesignLinkBy2Points = 131,
        DesignSteelBar = 132,

        DesignQuadByPolygonBase = 133,
        
        /// <summary>
        /// Load placement steps start at 201 and come in first-point and second-point pairs with
        /// consecutive values, e.g. DesignQuadLineLoadFirstPoint 203 and
        /// DesignQuadLineLoadSecondPoint 204. Point loads have only a first point. DesignFrame
        /// (209) and DesignFiber (214) also sit inside this block.
        /// </summary>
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

        /// <summary>
        /// Material definition modes take 300 to 307 with no gaps.
        /// </summary>
        DefineMasonryMaterials = 300,
        DefineConcreteMaterials = 301,
        DefineSteelMaterials = 302,
        DefineWoodMaterials = 303,
        DefineFiberMaterials = 304,
        DefineOtherMaterials = 305,
        DefineElasticMateials = 306,
        DefineGeotechnicalMaterials = 307,

        /// <summary>
        /// Only 400 and 401 are used in the section block.
        /// </summary>
        DefineBeamSections = 400,
        DefineFloorSections = 401,


        /// <summary>
        /// Conditions, combinations and analyses take 500 to 502. The load definitions start again
        /// at 510 and run to 516, leaving 503 to 509 unused.
        /// </summary>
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

        /// <summary>
        /// RunAnalyses is the only member of the 600 block.
        /// </summary>
        RunAnalyses = 600,

        /// <summary>
        /// Result views run from 700 to 707. No member has 708, so DefineBridge is 709.
        /// </summary>
        ResponseUndeformed = 700,
        ResponseDisplacements = 701,
        ResponseInterfaceTransversal1 = 702,
        ResponseInterfaceTransversal2 = 703,
        ResponseInterfaceSlid = 704,
        ResponseInterfaceSlidOutOfPlane = 705, 

        ResponsePushOverCurve = 706,
        ResponsePushOverCurveCb = 707,

        DefineBridge = 709,

        /// <summary>
        /// The unset mode: no tool is active.
        /// </summary>
        None = 0,

        /// <summary>
        /// 1000 on: modes and numbered steps of the designer, drawer, snap, move and copy tools of
        /// the model (a trailing digit counts the click of a multi-click tool: AddWall, AddWall2).
        /// </summary>
        Real = 1000,
        /// <summary>
        /// Up to 1024 the values are sparse: 1000, 1001, 1004, 1008, 1009 and 1011. From 1025 they
        /// run without gaps to 1057. Then 1058 and 1059 are unused, and 1060 to 1195 have no gaps
        /// again.
        /// </summary>
        NON_NURBS = 1001,
        Beam = 1004,
        OpeningOut = 1008,
        OpeningIn = 1009,
        Selection = 1011,
        ModelAreaSelection = 1025,
        MeshAreaSelection = 1026,
        ModelAreaSelectionFromProject = 1027,
        GeometryLineByNPoints = 1028,
        GeometryMeshByNPoints = 1029,
        PackageBy2Points = 1030,
        PackageByNPoints = 1031,
        GeometryPolylineByNPoints = 1032,
        GeometryArchBy3Points = 1033,
        GeometryCircleBy2Points = 1034,
        GeometryRibBy2Points = 1035,
        GeometryBeamBy2Points = 1036,
        GeometryColumnBy2Points = 1037,
        GeometryWallBy2Points = 1038,
        LoadLineBy2Points = 1039,
        LoadLineByNPoints = 1040,
        ConstraintLineByNPoints = 1041,
        NodesByOnePoint = 1042,
        GeometryFluxGeneratorsByOnePoint = 1043,
        GeometryMeshByNPointsWithArea = 1044,
        GeometryAreaBy4Points = 1045,
        GeometryAreaByRadius = 1046,
        GeometryAreaByRectangular = 1047,
        OpeningBy4Points = 1048,
        OpeningByRadius = 1049,
        GeometryAreaByNPoints = 1050,
        OpeningByNPoints = 1051,
        OpeningByRectangular = 1052,
        LoadAreaBy4Points = 1053,
        GeometryAreaBy2Points = 1054,
        VaultBy8PointsRibShape = 1055,
        MCSelectWorkPlane = 1056,
        MCSelectLocalAxisOrig = 1057,
        /// <summary>
        /// The keyboard move is bracketed by two consecutive values, 1060 for the start and 1061
        /// for the end.
        /// </summary>
        ModelMoveByKeyboadrStart = 1060,
        ModelMoveByKeyboardEnd = 1061,
        SelectingForAssistedInsertion = 1062,
        Editing = 1063,
        AddGeometryFrame = 1064,
        /// <summary>
        /// The steps of one tool have consecutive values, e.g. AddGeometryFrame 1064 and
        /// AddGeometryFrame2 1065, so a range from a tool's first step to its last covers all of
        /// them.
        /// </summary>
        AddGeometryFrame2 = 1065,
        AddGeometryPanel = 1066,
        AddGeometryPanel2 = 1067,
        AddWall = 1068,
        AddWall2 = 1069,
        AddRoof = 1070,
        AddRoof2 = 1071,
        AddRoof3 = 1072,
        AddGeometryLine = 1073,
        AddGeometryLine2 = 1074,
        AddOpening = 1075,
        AddOpening2 = 1076,
        AddGeometryLineRestraint = 1077,
        AddGeometryLineRestraint2 = 1078,
        AddGeometryPointRestraint = 1079,
        AddGeometryPointRestraint2 = 1080,
        AddGeometryPointFixedRestraint = 1081,
        AddGeometryPointFixedRestraint2 = 1082,
        AddArch = 1083,
        AddArch2 = 1084,
        AddArch3 = 1085,
        AddBarrelVault = 1086,
        AddBarrelVault2 = 1087,
        AddBarrelVault3 = 1088,
        AddCloisterVaultTypeA = 1089,
        AddCloisterVaultTypeA2 = 1090,
        AddCloisterVaultTypeB = 1091,
        AddCloisterVaultTypeB2 = 1092,
        AddGeometrySlab = 1093,
        AddGeometrySlab2 = 1094,
        /// <summary>
        /// The 24 Movimenting steps fill 1095 to 1118 with no gaps. The unnumbered Movimenting is
        /// 1095, and MovimentingN is 1094 + N for N from 2 to 24, e.g. Movimenting24 is 1118.
        /// </summary>
        Movimenting = 1095,
        Movimenting2 = 1096,
        Movimenting3 = 1097,
        Movimenting4 = 1098,
        Movimenting5 = 1099,
        Movimenting6 = 1100,
        Movimenting7 = 1101,
        Movimenting8 = 1102,
        Movimenting9 = 1103,
        Movimenting10 = 1104,
        Movimenting11 = 1105,
        Movimenting12 = 1106,
        Movimenting13 = 1107,
        Movimenting14 = 1108,
        Movimenting15 = 1109,
        Movimenting16 = 1110,
        Movimenting17 = 1111,
        Movimenting18 = 1112,
        Movimenting19 = 1113,
        Movimenting20 = 1114,
        Movimenting21 = 1115,
        Movimenting22 = 1116,
        Movimenting23 = 1117,
        Movimenting24 = 1118,
        PasteSnap = 1119,
        DoOperation1 = 1120,
        DoOperation2 = 1121,
        MovePointRestraint = 1122,
        MovePointRestraint2 = 1123,
        MovePointRestraint3 = 1124,
        MoveGeometryPanelLineReferenceUp = 1125,
        MoveGeometryPanelLineReferenceDown = 1126,
        CopyGeometryNode = 1127,
        CopyGeometryNode2 = 1128,
        CopyGeometryNodeInLayer = 1129,
        CopyGeometryNodeInLayer2 = 1130,
        /// <summary>
        /// Dimension steps come in groups of four from 1131: DrawingDimX, DrawingDimYZ and
        /// MovingDimH. MovingDimV has only three steps, ending at 1145.
        /// </summary>
        DrawingDimXLocation = 1131,
        DrawingDimXLocation2 = 1132,
        DrawingDimXLocation3 = 1133,
        DrawingDimXLocation4 = 1134,
        DrawingDimYZLocation = 1135,
        DrawingDimYZLocation2 = 1136,
        DrawingDimYZLocation3 = 1137,
        DrawingDimYZLocation4 = 1138,
        MovingDimHLocation = 1139,
        MovingDimHLocation2 = 1140,
        MovingDimHLocation3 = 1141,
        MovingDimHLocation4 = 1142,
        MovingDimVLocation = 1143,
        MovingDimVLocation2 = 1144,
        MovingDimVLocation3 = 1145,
        SelectFrameBeam1 = 1146,
        SelectFrameBeam2 = 1147,
        AddGeometryLineSelected = 1148,
        AddGeometryLineSelected2 = 1149,
        GeometryBeam = 1150,
        Edit_BW_Foundation = 1151,
        Edit_BW_Foundation2 = 1152,
        Edit_BR_Roof = 1153,
        Edit_BR_Roof2 = 1154,
        Edit_BR_Roof3 = 1155,
        AddTruss = 1156,
        AddTruss2 = 1157,
        DeleteBeam = 1158,
        /// <summary>
        /// AddRingBeam to AddRingBeam20 fill 1159 to 1178, with AddRingBeamN equal to 1158 + N. A
        /// range test on these two ends covers all twenty steps.
        /// </summary>
        AddRingBeam = 1159,
        AddRingBeam2 = 1160,
        AddRingBeam3 = 1161,
        AddRingBeam4 = 1162,
        AddRingBeam5 = 1163,
        AddRingBeam6 = 1164,
        AddRingBeam7 = 1165,
        AddRingBeam8 = 1166,
        AddRingBeam9 = 1167,
        AddRingBeam10 = 1168,
        AddRingBeam11 = 1169,
        AddRingBeam12 = 1170,
        AddRingBeam13 = 1171,
        AddRingBeam14 = 1172,
        AddRingBeam15 = 1173,
        AddRingBeam16 = 1174,
        AddRingBeam17 = 1175,
        AddRingBeam18 = 1176,
        AddRingBeam19 = 1177,
        AddRingBeam20 = 1178,
        /// <summary>
        /// AddSolid has four steps (1179 to 1182), and EnclosureBeamRoof and AddReinforcedRoof have
        /// five steps each, together filling 1183 to 1192.
        /// </summary>
        AddSolid = 1179,
        AddSolid2 = 1180,
        AddSolid3 = 1181,
        AddSolid4 = 1182,
        EnclosureBeamRoof = 1183,
        EnclosureBeamRoof2 = 1184,
        EnclosureBeamRoof3 = 1185,
        EnclosureBeamRoof4 = 1186,
        EnclosureBeamRoof5 = 1187,
        AddReinforcedRoof = 1188,
        AddReinforcedRoof2 = 1189,
        AddReinforcedRoof3 = 1190,
        AddReinforcedRoof4 = 1191,
        AddReinforcedRoof5 = 1192,
        AddLinkBeam = 1193,
        AddLinkBeam2 = 1194,
        /// <summary>
        /// MovingDimXZAlign, at 1195, is the highest value before the 2000 block, so a step
        /// appended here as 1196 would still lie below it.
        /// </summary>
        MovingDimXZAlign = 1195,

        /// <summary>
        /// 2000 on: modes and steps of the IDE controls (selection, angle move and copy steps,
        /// load assignment, wall and reinforcement creation tools).
        /// </summary>
        AddDirectionalLoad = 2000,
        /// <summary>
        /// The 2000 block is sparse; for example 2003, 2004 and 2006 to 2008 hold no member, so a
        /// value here cannot be worked out from its place in the list.
        /// </summary>
        AddingAdditionalMass = 2001,
        AddingNode = 2002,
        AreaLoadElement = 2005,
        BuildingSolids = 2009,
        ChangeView = 2010,
        Copyingbright = 2023,
        Copyingbyangle = 2024,
        CreateAngDx = 2026,
        CreateAngRaf = 2027,
        CreateAngSx = 2028,
        CreateAngVert = 2029,
        CreateCatena = 2030,
        CreateConcreteSleeping = 2031,
        CreateForometryAndDimensionOfSlab = 2034,
        CreateIntonacoCeramico = 2035,
        CreateLsx = 2036,
        CreateMurQuad = 2037,
        CreateMurWithRafMetal = 2038,
        CreateMurf2Cap3M = 2039,
        CreateMurf2CapSx3M = 2040,
        CreateMurf3Cap3M = 2041,
        CreateMurf3CapSx = 2042,
        CreateMurf3M = 2043,
        CreateMurfirWithCap = 2044,
        CreateMurfirWithoutCap = 2045,
        CreateMurfor = 2046,
        CreateNatSpring = 2047,
        CreatePolyComposito = 2048,
        CreateReinfChiodiatura = 2049,
        CreateReinfCuciScuci = 2050,
        CreateSlabPlate = 2052,
        /// <summary>
        /// The CreateSolidBuildDuplicate and CreateSolidDecDuplicate steps are numbered 1 to 3 each
        /// and take 2053 to 2058 in that order.
        /// </summary>
        CreateSolidBuildDuplicate1 = 2053,
        CreateSolidBuildDuplicate2 = 2054,
        CreateSolidBuildDuplicate3 = 2055,
        CreateSolidDecDuplicate1 = 2056,
        CreateSolidDecDuplicate2 = 2057,
        CreateSolidDecDuplicate3 = 2058,
        CreateSpring = 2059,
        CreateSteelBarMeshLine = 2061,
        CreateWallReinfSteelChiodiatura = 2062,
        CreateWallReinfSteelWire2ChiodFiber = 2063,
        CreateWallReinfSteleBarsInj = 2064,
        DefineArea = 2065,
        DefineLevel = 2066,
        DefineLevel1 = 2067,
        LineLoadElement = 2075,
        MeasureLengthArea = 2078,
        MeasureLengthArea1 = 2079,
        /// <summary>
        /// Movingbyangle (2093) and Movingforangle (2095) are separate modes, with 2094 unused
        /// between them.
        /// </summary>
        Movingbyangle = 2093,
        Movingforangle = 2095,
        NoOperation = 2097,
        PointLoadElement = 2100,
        PolylineDesign = 2101,
        PolylineDesignPicking = 2102,
        QuadDesignPicking = 2104,
        RotateAroundBlockCenter = 2106,
        SelectElement = 2107,
        SelectElements = 2108,
        SelectNode = 2109,
        SettingPointLoad = 2116,
        VaultLoadElement = 2129,
        Zooming = 2130,
        designDistanceMovement = 2133,
        designLine = 2134,
        designLineMovement = 2135,
        /// <summary>
        /// unknwon (2136) is an ordinary mode value, separate from None (0). A default-initialised
        /// ModeOfUseEnum is None, never unknwon.
        /// </summary>
        unknwon = 2136,

        /// <summary>
        /// Selection, deletion and stretching modes the model drawer tests.
        /// </summary>
        ModelSelection = 2137,
        ModelDeleteElement = 2138,
        ModelDeleteElementFromProject = 2139,
        ModelStretching = 2140,
        MeshStretching = 2141
    }

    /// <summary>
    /// ortho is 0, so the default projection is ortho.
    /// </summary>
    public enum ProjectionTypeEnum
    {
        ortho,
        perspective
    }


    /// <summary>
    /// Each _BASE member is its plain state plus 8: SLU_STR 0 becomes SLU_STR_BASE 8, through
    /// SLE_quasi_permanente 4 and SLE_quasi_permanente_BASE 12. Seismic, Eccezionale and Custom (5
    /// to 7) have no _BASE counterpart, and NEW_SLE_PREST takes 13.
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

        /// <summary>
        /// New service (prestazione) limit state.
        /// </summary>
        [TeltaZo.Serialize("NEW_SLE_PREST")] NEW_SLE_PREST = 13
    }

    /// <summary>
    /// Values 0 to 5 have no gaps, and None is 0, so a default PdeltaEffectEnum is None.
    /// </summary>
    public enum PdeltaEffectEnum
    {
        [Serialize("None")]
        None = 0,
        [Serialize("EachStep")]
        EachStep = 1,
        [Serialize("EachIteration")]
        EachIteration = 2,

        /// <summary>
        /// P-delta by the original stiffness, load-dependent and stiffness-dependent.
        /// </summary>
        [Serialize("Korig")] Korig = 3,
        [Serialize("load_dependent")] load_dependent = 4,
        [Serialize("stiff_dependent")] stiff_dependent = 5
    }
    /// <summary>
    /// Frquency is 0 and thus the default criterion.
    /// </summary>
    public enum ModalConvergenceCriteriaEnum
    {
        [Serialize("Frquency")]
        Frquency = 0,
        [Serialize("EigenVector")]
        EigenVector = 1,

        /// <summary>
        /// Convergence on stresses.
        /// </summary>
        [Serialize("Tensions")] Tensions = 2
    }
    /// <summary>
    /// CQC is 0 and thus the default combination rule.
    /// </summary>
    public enum ModalCombinationRuleEnum
    {
        [Serialize("CQC")]
        CQC = 0,
        [Serialize("SRSS")]
        SRSS = 1,
    }

    /// <summary>
    /// Declaration order differs from value order. FixedTimeStep is declared after WilsonMethod but
    /// has the value 3, and Enum.GetValues sorts by value. So it lists LoadControl, ArcLength,
    /// ArcLengthLinear, FixedTimeStep, then NewmarkMethod through ArcLengthBS. Values 4 to 9 hold
    /// no member.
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

        /// <summary>
        /// 3: fixed time step, last of the static integrators (Analysis tests LoadControl..FixedTimeStep);
        /// 13: WBZ, last of the dynamic ones (NewmarkMethod..WBZ).
        /// </summary>
        [Serialize("FixedTimeStep")] FixedTimeStep = 3,
        /// <summary>
        /// WBZ, at 13, is the top of the span from 10 to 13. ArcLengthBS, at 14, lies outside both
        /// that span and 0 to 3, so neither range test includes it.
        /// </summary>
        [Serialize("WBZ")] WBZ = 13,

        /// <summary>
        /// Further integrators (arc length BS).
        /// </summary>
        [Serialize("ArcLengthBS")] ArcLengthBS = 14
    }
    /// <summary>
    /// MethodA is 0 and so the default method.
    /// </summary>
    public enum MethodSVSenum
    {
        [Serialize("MethodA")]
        MethodA = 0,
        [Serialize("MethodB")]
        MethodB = 1,
    }
    /// <summary>
    /// The four searches take 0 to 3 with no gaps, and SecantLineSearch is the default.
    /// </summary>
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
    /// <summary>
    /// GaussLobatto is 0, so a default value is GaussLobatto, not Gauss (2).
    /// </summary>
    public enum IntegrationMethodEnum
    {
        [Serialize("GaussLobatto")]
        GaussLobatto = 0,
        [Serialize("NewtonCotes")]
        NewtonCotes = 1,

        /// <summary>
        /// 2: Gauss (Gauss-Legendre) quadrature.
        /// </summary>
        [Serialize("Gauss")] Gauss = 2
    }
    /// <summary>
    /// Values 0 to 13 have no gaps, and Initial is 0 and the default rule.
    /// </summary>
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

        /// <summary>
        /// 4 on: further hysteretic rules (standard, pivot, Coulomb, Armstrong-Frederick/Menegotto, Iwan-Masing).
        /// </summary>
        [Serialize("Standard")] Standard = 4,
        [Serialize("Pivot")] Pivot = 5,
        [Serialize("Coulomb")] Coulomb = 6,
        [Serialize("ArmFriedMenegoto")] ArmFriedMenegoto = 7,
        [Serialize("IwanMasingDegradation")] IwanMasingDegradation = 8,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("EPTR")] EPTR = 9,
        [Serialize("FormaC")] FormaC = 10,
        [Serialize("Monotonic")] Monotonic = 11,
        [Serialize("Parallel")] Parallel = 12,
        [Serialize("Serial")] Serial = 13
    }

    /// <summary>
    /// Values run from 0 to 59 with no gaps. The paired phases differ by one, with the _t member
    /// first: Plastic_t 1 and Plastic_c 2, Unload_t 3 and Unload_c 4, Reload_t 5 and Reload_c 6. So
    /// the _c twin of a _t value is that value plus 1.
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
        /// <summary>
        /// RuptureTraz (8) and RuptureComp (9) follow Rupture (7) in a row.
        /// </summary>
        [Serialize("RuptureTraz")]
        RuptureTraz = 8,
        [Serialize("RuptureComp")]
        RuptureComp = 9,
        [Serialize("Slip")]
        Slip = 10,

        /// <summary>
        /// 11 on: phases of the individual spring laws (hysteretic, concrete, Stok, ArmFried,
        /// Coulomb, multilinear, interface MF), in the order the model code first names them.
        /// ElasticA, ElasticD and ElasticP stay in this order: Interface tests the range ElasticD..ElasticP.
        /// </summary>
        [Serialize("Opened")]
        Opened = 11,
        [Serialize("Closed")]
        Closed = 12,
        [Serialize("Unloading_opened")]
        Unloading_opened = 13,
        [Serialize("Unloading_closed")]
        Unloading_closed = 14,
        [Serialize("UncrackedElastic")]
        UncrackedElastic = 15,
        [Serialize("CrackedElastic")]
        CrackedElastic = 16,
        [Serialize("LimitedSoftening")]
        LimitedSoftening = 17,
        [Serialize("PostPeak")]
        PostPeak = 18,
        [Serialize("Shear")]
        Shear = 19,
        [Serialize("BilinearElastic")]
        BilinearElastic = 20,
        [Serialize("LinearElastic")]
        LinearElastic = 21,
        [Serialize("Deactivated")]
        Deactivated = 22,
        [Serialize("Plastic")]
        Plastic = 23,
        [Serialize("SecondPhase")]
        SecondPhase = 24,
        [Serialize("NONLINEAR_tra")]
        NONLINEAR_tra = 25,
        [Serialize("NONLINEAR_com")]
        NONLINEAR_com = 26,
        [Serialize("PARABOLA")]
        PARABOLA = 27,
        [Serialize("LINEAR_DESC")]
        LINEAR_DESC = 28,
        [Serialize("Static")]
        Static = 29,
        [Serialize("ElasticA")]
        ElasticA = 30,
        [Serialize("ElasticD")]
        ElasticD = 31,
        [Serialize("ElasticP")]
        ElasticP = 32,
        /// <summary>
        /// CompressionNotFailed to TractionNotFailed take 33 to 36, straight after ElasticP (32).
        /// </summary>
        [Serialize("CompressionNotFailed")]
        CompressionNotFailed = 33,
        [Serialize("CrackedTraction")]
        CrackedTraction = 34,
        [Serialize("CrackedTractionNotFailed")]
        CrackedTractionNotFailed = 35,
        [Serialize("TractionNotFailed")]
        TractionNotFailed = 36,
        [Serialize("Null")]
        Null = 37,
        /// <summary>
        /// trazione_positiva (38) and trazione_negativa (39) are a consecutive pair, and the
        /// unloading phases after them fill 40 to 44.
        /// </summary>
        [Serialize("trazione_positiva")]
        trazione_positiva = 38,
        [Serialize("trazione_negativa")]
        trazione_negativa = 39,
        [Serialize("unloadingZeroForceCrisisspring")]
        unloadingZeroForceCrisisspring = 40,
        [Serialize("unloadingNegative")]
        unloadingNegative = 41,
        [Serialize("unloadingPositiveFirst")]
        unloadingPositiveFirst = 42,
        [Serialize("unloadingPositHardZero")]
        unloadingPositHardZero = 43,
        [Serialize("unloadingNegativeHardZero")]
        unloadingNegativeHardZero = 44,
        [Serialize("FirstSlope")]
        FirstSlope = 45,
        [Serialize("FirstCrushing")]
        FirstCrushing = 46,
        [Serialize("NegativeCrushing")]
        NegativeCrushing = 47,
        [Serialize("PositiveCrushing")]
        PositiveCrushing = 48,
        [Serialize("BREAK_STANDARD")]
        BREAK_STANDARD = 49,
        [Serialize("ELASTIC_RELOADING")]
        ELASTIC_RELOADING = 50,
        /// <summary>
        /// R1 and R2 are 51 and 52. The SCARICO members that follow are not numbered by their
        /// suffix: SCARICO_A 53, SCARICO_1 54, SCARICO_B 55, SCARICO_2 56, SCARICO_3 57, SCARICO_5
        /// 58.
        /// </summary>
        [Serialize("R1")]
        R1 = 51,
        [Serialize("R2")]
        R2 = 52,
        [Serialize("SCARICO_A")]
        SCARICO_A = 53,
        [Serialize("SCARICO_1")]
        SCARICO_1 = 54,
        [Serialize("SCARICO_B")]
        SCARICO_B = 55,
        [Serialize("SCARICO_2")]
        SCARICO_2 = 56,
        [Serialize("SCARICO_3")]
        SCARICO_3 = 57,
        [Serialize("SCARICO_5")]
        SCARICO_5 = 58,
        /// <summary>
        /// PLASTICO, at 59, is the highest phase value. Because of the trailing comma, a member can
        /// be appended with no implicit value and it will take 60.
        /// </summary>
        [Serialize("PLASTICO")]
        PLASTICO = 59,
    }
}
