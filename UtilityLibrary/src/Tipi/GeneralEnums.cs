using TeltaZo;
using System;
using System.Drawing.Printing;
using System.Net.NetworkInformation;
using System.Reflection.Emit;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Windows;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using static System.Net.WebRequestMethods;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Enum per le varianti di ControlListView.
    /// </summary>
    public enum ControlListVariantEnum
    {
        /// <summary>
        /// Every value here is implicit, counting from 0 in declaration order, so inserting or
        /// reordering a member shifts the number of every later member.
        /// </summary>
        [Serialize] Sezione,
        [Serialize] LTrave,
        [Serialize] Interfaccia,

        [Serialize] Mat,
        [Serialize] MatConglomerate,
        [Serialize] MatSteel,
        [Serialize] MatStirrup,
        [Serialize] MatRebar,
        [Serialize] MatDamper,
        [Serialize] MatReinforcement,
        [Serialize] Conglomerato,
        [Serialize] Acciaio,
        [Serialize] Rebar,
        [Serialize] Reinforcement,

        [Serialize] PGroup,
        [Serialize] CGroup,
        [Serialize] QGroup,
        [Serialize] LGroup,
        [Serialize] MaterialsMass,

        [Serialize] PGroupShort,
        [Serialize] CGroupShort,
        [Serialize] LGroupShort,

        [Serialize] CConstraint,
        [Serialize] CConstraintEqual,
        [Serialize] CConstraintMPC,

        [Serialize] CConstraintFloorUniform,
        [Serialize] CConstraintFloorTriangle,
        [Serialize] CConstraintFloorShear,
        [Serialize] CConstraintLocality,

        [Serialize] LFoundationThreshold,

        [Serialize] MultiStage,
        [Serialize] FixedConstraint,

        [Serialize] ModalComponent,
        [Serialize] LoadsModalComponent,
    }

    /// <summary>
    /// Enum identifier for the direction of the crossed constraint surface (Wall) for limit surfaces.
    /// </summary>
    public enum CutWallEnum
    {
        /// <summary>
        /// None (0) is also the value of a default-initialised field, so an unset CutWall reads as
        /// having no direction.
        /// </summary>
        [Serialize] None = 0,       // Has no direction -> don't check equality with e.CutWall
        /// <summary>
        /// Down and Up are the same magnitude with opposite signs, so negating one yields the
        /// other; neither is 1 or -1.
        /// </summary>
        [Serialize] Down = 2,
        [Serialize] Up = -2,
    }

    /// <summary>
    /// Enum identifying the direction of movement of the shear load.
    /// </summary>
    public enum DirMovementShearFloorEnum
    {
        /// <summary>
        /// Unlike CutWallEnum, the two directions here are 1 and 2 rather than opposite signs, so
        /// negation does not swap them.
        /// </summary>
        [Serialize] Zero = 0,
        [Serialize] Normal = 1,
        [Serialize] Contrary = 2,
    }


    /// <summary>
    /// Enum che definisce il tipo di applicazione di distribuzione del carico.
    /// </summary>
    public enum TypeOfLoadDistribution
    {
        /// <summary>
        /// Implicit values 0 to 5, with Force as the default of an unset field.
        /// </summary>
        [Serialize] Force,                  // F = StoredForce
        [Serialize] Modal,                  // Witholds the static load of the mode
        [Serialize] Triangular,             // Inverted triangular load distribution at the height, linear distribution for F.Bending
        [Serialize] Adaptive,               // The load distribution is given by the Adapted mode
        [Serialize] ShearFloor,             // Load every time distributes that it is read by the shears of floor.
        [Serialize] LoadCombination,        // Load Combination

        /// <summary>
        /// 6 on, explicit: modal load combination and user-defined distribution.
        /// </summary>
        [Serialize] Load_Modal_Combination = 6,
        [Serialize] UserDefinedloadDistribution = 7,

        /// <summary>
        /// Secant and uniform-acceleration multimodal distributions (007).
        /// </summary>
        [Serialize] Secant = 8,
        [Serialize] uniformAccelerationMultiModalDistrib = 9
    }


    /// <summary>
    /// Enmu identifying the method for determining the solution point.
    /// </summary>
    public enum PushoverGoalEnum
    {
        /// <summary>
        /// Implicit values 0 to 4, with Length as the default of an unset field.
        /// </summary>
        [Serialize] Length,
        [Serialize] Displacement,
        [Serialize] Frame,
        [Serialize] Quad,
        [Serialize] Load,
    }

    /// <summary>
    /// Rule to follow at the break of the Pushover mentioned.
    /// </summary>
    public enum PushoverRestartEnum
    {
        /// <summary>
        /// KeepProceeding (0) is the default, so an unset rule continues rather than restarting.
        /// </summary>
        [Serialize] KeepProceeding,     // Continue in the step steps on the way forward
        [Serialize] RestartStep,        // Start over with the length of the attempt divided by two
    }

    /// <summary>
    /// All allowable types for the analysis results.
    /// </summary>
    public enum ResultsTypeEnum
    {
        /// <summary>
        /// Implicit values 0 to 4, with Spectral as the default of an unset field.
        /// </summary>
        [Serialize] Spectral,
        [Serialize] Pushover,
        [Serialize] Dynamic,
        [Serialize] Linear,
        [Serialize] Pseudoparametric,
    }

    /// <summary>
    /// Enum of the limit event types used in the surface list of the pushover.
    /// </summary>
    public enum TypeLimitEnum
    {
        /// <summary>
        /// Undefined is 0, so a default-initialised limit reads as Undefined rather than as a real
        /// kind.
        /// </summary>
        [Serialize] Undefined,
        [Serialize] Event,
        [Serialize] Limit,
        [Serialize] Bounds,
    }

    /// <summary>
    /// Enum type used to set the load type of load case. 
    /// </summary>
    public enum TypeOfLoadTypeEnum
    {
        /// <summary>
        /// Type of load FORCE Monotono (passo regolato in forza nodale o freno motore).
        /// </summary>
        /// <remarks>Permesso solo per carichi volumetrici</remarks>
        [Serialize] Force = 1,             // Type of load FORCE Monotono (passo regolato in forza nodale o freno motore)

        /// <summary>
        /// Type of load DISPLACEMENT Monotono (step regolato in spostamento)
        /// </summary>
        /// <remarks>Permesso solo per carichi nodali</remarks>
        [Serialize] Displacement = 2,       // Type of load DISPLACEMENT Monotono (step regolato in spostamento)

        /// <summary>
        /// Type of load FORCE con controllo in spostamento 
        /// </summary>
        [Serialize] ForceDispMonitored = 3, // Type of load FORCE con controllo in dispalcement
        [Serialize] Static,
        [Serialize] Dynamic,
    }


    /// <summary>
    /// Enum type used for restraint of graphic viewer.
    /// </summary>
    public enum TypeRestraintEnum
    {
        /// <summary>
        /// Line (0) is the default, so an unset restraint is treated as a line.
        /// </summary>
        [Serialize] Line,
        [Serialize] Point,

        /// <summary>
        /// 2 on, explicit: frame, global and collapse restraints.
        /// </summary>
        [Serialize] Frame = 2,
        [Serialize] Global = 3,
        [Serialize] Collapse = 4,

        /// <summary>
        /// Fixed and node restraints (015).
        /// </summary>
        [Serialize] Fixed = 5,
        [Serialize] Node = 6
    }

    /// <summary>
    /// Enum for the different types of shear grid arrangements.
    /// </summary>
    public enum TypeSchemaEnum
    {
        // None
        [Serialize] None = 0,

        // 1st group of bonds not tilted
        [Serialize] Gr1Schema1 = 101,
        /// <summary>
        /// The hundreds digit holds the group: 1xx is group 1, 20x is group 2a, 21x is group 2b,
        /// and 300 and 400 are groups 3 and 4. The last digit holds the scheme number.
        /// </summary>
        [Serialize] Gr1Schema2 = 102,
        [Serialize] Gr1Schema3 = 103,
        [Serialize] Gr1Schema4 = 104,

        // 2nd group of bonds inclined

        // 2a group
        [Serialize] Gr2aSchema1 = 201,
        [Serialize] Gr2aSchema2 = 202,
        [Serialize] Gr2aSchema3 = 203,
        [Serialize] Gr2aSchema4 = 204,

        // 2b group
        [Serialize] Gr2bSchema1 = 211,
        /// <summary>
        /// Group 2b is offset by 10 from group 2a (201 versus 211), so both subgroups share the 2xx
        /// range. For example, Gr2bSchema3 = 213.
        /// </summary>
        [Serialize] Gr2bSchema2 = 212,
        [Serialize] Gr2bSchema3 = 213,
        [Serialize] Gr2bSchema4 = 214,

        // 3rd gruop of closed bonds with uniform bonds
        [Serialize] Gr3Schema5 = 300,

        // 4rd gruop of closed bonds with variable bonds
        [Serialize] Gr4Schema5 = 400,

        // Bridge load schemes (Schema.TypeSchema): TS 1 to 4 from 1001, TS 11 to 14 from 1011
        [Serialize] TS1 = 1001,
        [Serialize] TS2 = 1002,
        [Serialize] TS3 = 1003,
        [Serialize] TS4 = 1004,
        [Serialize] TS11 = 1011,
        [Serialize] TS12 = 1012,
        [Serialize] TS13 = 1013,
        [Serialize] TS14 = 1014,

        /// <summary>
        /// The road-bridge scheme of the template editor (001).
        /// </summary>
        [Serialize] TresponteROAD = 1205
    }

    /// <summary>
    /// Enum of the grids.
    /// </summary>
    public enum LinkageEnum
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches neither member.
        /// </summary>
        [Serialize] Spostamento = 1,
        [Serialize] Forza = 2,
    }

    /// <summary>
    /// Enum che definisce il tipo di scarico da effettuare in graphUt.
    /// </summary>
    public enum UnloadType
    {
        /// <summary>
        /// Nothing is 0, so a default-initialised value performs no unloading.
        /// </summary>
        [Serialize] Nothing = 0,         // Non scaricare
        [Serialize] Initial = 1,         // Scarico dallo iniziale
        [Serialize] Origin = 2,          // Scarico dall'origine
    }

    /// <summary>
    /// Type enum for field-level validation.
    /// </summary>
    public enum ValidationTypeEnum
    {
        /// <summary>
        /// This enum has no Serialize attributes, unlike most in this file. Its values are
        /// implicit, from 0 (None) to 17 (Integer).
        /// </summary>
        None,
        Positive,
        PositiveOrZero,
        Negative,
        NegativeOrZero,
        /// <summary>
        /// The Interval variants differ only in which ends are open: OpenInterval excludes both
        /// bounds, IntervalROpen excludes the right bound and IntervalLOpen the left.
        /// </summary>
        Interval,
        LargerThanMinVal,
        LessThanMinVal,
        LargerOrEqualThanMinVal,
        LessOrEqualThanMinVal,
        OpenInterval,
        IntervalROpen,
        IntervalLOpen,
        IntegerPositive,
        IntegerPositiveOrZero,
        IntegerNegative,
        IntegerNegativeOrZero,
        Integer,
    }

    /// <summary>
    /// Enum for setting the value of the properties of the links.
    /// </summary>
    public enum ValueSettingEnum
    {
        /// <summary>
        /// Implicit values 0 to 2, ordered from Min through Med to Max.
        /// </summary>
        [Serialize] Min,
        [Serialize] Med,
        [Serialize] Max,
    }

    /// <summary>
    /// Enum degli units disponibili.
    /// </summary>
    public enum UnitEnum
    {
        // Force units
        Pure = 0,                       // Pure rapporto in numeri
        /// <summary>
        /// Units are grouped by hundreds: force 0–6, length 100–104, time 200–201, angle 300–303.
        /// Integer division by 100 gives the group, for example inch = 104 / 100 = 1, which is
        /// length.
        /// </summary>
        kN = 1,                         // kilo Newton
        N = 2,                          // Newton
        kgf = 3,                        // chile grams forces
        Ton = 4,                       // Tonnes
        Lbf = 5,                        // libbre
        Kip = 6,                        // Kilo pounds

        // Dimension units
        km = 100,                       // chilometer
        /// <summary>
        /// Length starts at 100 so that adding force units cannot collide with it.
        /// </summary>
        m = 101,                        // metri
        cm = 102,                       // centimetri
        mm = 103,                       // millimetri
        inch = 104,                     // inches

        // Time units
        s = 200,                        // seconds
        h = 201,                        // hours

        // Angle units
        deg = 300,                      // degrees
        rad = 301,                      // radians
        dec = 302,                      // decimals angles
        cent = 303                      // centesimal angles
    }

    /// <summary>
    /// enum that defines the unit sets.
    /// </summary>
    public enum UnitSetEnum
    {
        // Unit sets with degrees
        Default,                        // Default
        /// <summary>
        /// Implicit numbering resumes after each explicit value: N_m_s_deg = 1, N_cm_s_deg = 2 and
        /// N_mm_s_deg = 3, while 4 is unused because kN_m_s_deg is pinned to 5.
        /// </summary>
        N_m_s_deg,                      // (N, N_m, s, deg)
        N_cm_s_deg,                     // (N, N_cm, s, deg)
        N_mm_s_deg,                     // (N, N_mm, s, deg)

        /// <summary>
        /// Pinned to 5. The following degree sets run up to Kip_inch_s_deg = 15.
        /// </summary>
        kN_m_s_deg = 5,                 // (kN, kN_m, s, deg)
        kN_cm_s_deg,                    // (kN, kN_cm, s, deg)
        kN_mm_s_deg,                    // (kN, kN_mm, s, deg)

        kgf_m_s_deg,                    // (kgf, kgf_m, s, deg)
        kgf_cm_s_deg,                   // (kgf, kgf_cm, s, deg)
        kgf_mm_s_deg,                   // (kgf, kgf_mm, s, deg)

        Ton_m_s_deg,                    // (Ton, Ton_m, s, deg)
        Ton_cm_s_deg,                   // (Ton, Ton_cm, s, deg)
        Ton_mm_s_deg,                   // (Ton, Ton_mm, s, deg)

        Lbf_inch_s_deg,                 // (Lbf, Lbf_inch, s, deg)
        Kip_inch_s_deg,                 // (Kip, Kip_inch, s, deg)

        // Unit sets with radians
        N_m_s_rad,                      // (N, N_m, s, rad)
        N_cm_s_rad,                     // (N, N_cm, s, rad)
        N_mm_s_rad,                     // (N, N_mm, s, rad)

        /// <summary>
        /// Pinned to 20, which is kN_m_s_deg (5) plus 15. The radian sets from here keep the same
        /// spacing as the degree sets, up to Kip_inch_s_rad = 30.
        /// </summary>
        kN_m_s_rad = 20,                // (kN, kN_m, s, rad)
        kN_cm_s_rad,                    // (kN, kN_cm, s, rad)
        kN_mm_s_rad,                    // (kN, kN_mm, s, rad)

        kgf_m_s_rad,                    // (kgf, kgf_m, s, rad)
        kgf_cm_s_rad,                   // (kgf, kgf_cm, s, rad)
        kgf_mm_s_rad,                   // (kgf, kgf_mm, s, rad)

        Ton_m_s_rad,                    // (Ton, Ton_m, s, rad)
        Ton_cm_s_rad,                   // (Ton, Ton_cm, s, rad)
        Ton_mm_s_rad,                   // (Ton, Ton_mm, s, rad)

        Lbf_inch_s_rad,                 // (Lbf, Lbf_inch, s, rad)
        Kip_inch_s_rad,                 // (Kip, Kip_inch, s, rad)

        // Unit sets with decimal angles
        N_m_s_dec,                      // (N, N_m, s, dec)
        N_cm_s_dec,                     // (N, N_cm, s, dec)
        N_mm_s_dec,                     // (N, N_mm, s, dec)

        /// <summary>
        /// kN_km_h_dec fills slot 34, the slot the other groups leave unused, so kN_m_s_dec lands
        /// on 35. That value is again 15 above its radian counterpart (20). Inserting a member
        /// before this point would shift every later value.
        /// </summary>
        kN_km_h_dec,                    // (kN, kN_km, h, dec)
        /// <summary>
        /// Equals 35. The group ends at Kip_inch_s_dec = 45.
        /// </summary>
        kN_m_s_dec,                     // (kN, kN_m, s, dec)
        kN_cm_s_dec,                    // (kN, kN_cm, s, dec)
        kN_mm_s_dec,                    // (kN, kN_mm, s, dec)

        kgf_m_s_dec,                    // (kgf, kgf_m, s, dec)
        kgf_cm_s_dec,                   // (kgf, kgf_cm, s, dec)
        kgf_mm_s_dec,                   // (kgf, kgf_mm, s, dec)

        Ton_m_s_dec,                    // (Ton, Ton_m, s, dec)
        Ton_cm_s_dec,                   // (Ton, Ton_cm, s, dec)
        Ton_mm_s_dec,                   // (Ton, Ton_mm, s, dec)

        Lbf_inch_s_dec,                 // (Lbf, Lbf_inch, s, dec)
        Kip_inch_s_dec,                 // (Kip, Kip_inch, s, dec)
    }

    /// <summary>
    /// Enum degli assessment of velocity.
    /// </summary>
    public enum VelocityAssessmentEnum
    {
        /// <summary>
        /// Implicit values 0 and 1, with RealDynamicCoefficient as the default.
        /// </summary>
        [Serialize] RealDynamicCoefficient,
        [Serialize] NTC18DynamicCoefficient,
    }

    /// <summary>
    /// Versions of graph and develop tabs.
    /// </summary>
    /// <remarks>I numeri sono stati scelti per lasciare come non utilizzati quelli relativi al vecchio giava del tipo Versione</remarks>

    public enum VersionCodeEnum
    {
        /// <summary>
        /// Version full
        /// </summary>
        FullDevelop = 12,
        /// <summary>
        /// Development of archs and vaults that manage the opening and closing of the curves
        /// </summary>
        ArchesAndVaults = 13,

        /// <summary>
        /// Demo version with limited features
        /// </summary>
        Demo = 14,                      // Version for demo with limit features

        /// <summary>
        /// Version for Bridges
        /// </summary>
        Bridges = 15,

        /// <summary>
        /// Version full with bridges tools
        /// </summary>
        BridgesFullDevelop = 16,

        /// <summary>
        /// Version for Monumental building (Development with SAP2000)
        /// </summary>
        MonumentalBuildings = 17,

        /// <summary>
        /// Version for Academy
        /// </summary>
        Academy = 18,

        /// <summary>
        /// Version StartUp
        /// </summary>
        StartUp = 19,

        /// <summary>
        /// 20: maintenance version (the update-date check is skipped only for it).
        /// </summary>
        Maintenance = 20,

        /// <summary>
        /// Report product versions (017); nothing sets them.
        /// </summary>
        HiStrA_SSL = 21,
        HiStrA_SSC = 22
    }

    /// <summary>
    /// Enum definition if licensed for partial or total version.
    /// </summary>
    public enum VersionLicensed
    {
        /// <summary>
        /// Partial is 0, so an unset licence value reads as Partial.
        /// </summary>
        Partial = 0,
        Full = 1,
    }

    /// <summary>
    /// Enum for the vertical alignment.
    /// </summary>
    public enum VerticalAlignmentEnum
    {
        /// <summary>
        /// Center is pinned to 1, so Top = 2, Bottom = 3 and User = 4. The default value 0 matches
        /// no member.
        /// </summary>
        [Serialize] Center = 1,
        [Serialize] Top,
        [Serialize] Bottom,
        [Serialize] User,

        /// <summary>
        /// 5 on: pier alignments the bridge code names (left, right, top-west).
        /// </summary>
        [Serialize] Sinistro = 5,
        [Serialize] Destro = 6,
        [Serialize] TopWest = 7
    }

    /// <summary>
    /// Enum che definisce l'elemento a cui guardare il colore nelle SurfaceView.
    /// </summary>
    public enum ViewColorElementEnum
    {
        /// <summary>
        /// None is 0, so an unset colour element reads as None. Every later member is numbered
        /// implicitly, so the position of each entry fixes its value.
        /// </summary>
        None = 0,
        byObject,                       // By object color
        byGroup,                        // By group color
        bySection,                      // By section color
        byMaterial,                     // By material color
        byTexture,                      // By texture color


        /// <summary>
        /// The three load entries share the same description and are told apart only by their
        /// names.
        /// </summary>
        byAreaLoad,                     // By the color of the force load applied
        byLineLoad,                     // By the color of the force load applied
        byPointLoad,                    // By the color of the force load applied

        byInterfaceTransversal1,        // Tension on first direction  [N / mm ^ 2]
        byInterfaceTransversal2,        // Tension on second direction [N / mm ^ 2]
        byInterfaceSlid,                // Tangential tension            [N / mm ^ 2]
        byInterfaceSlidOutOfPlane,      // Tangential tension out-of plane     [N / mm ^ 2]

        byTrussStress,                  // Bar stress [N / mm ^ 2]
        byTrussStrain,                  // Elongation of the bar [mm]
        byTrussForce,                   // Bar force
        byTrussDispl,                   // Bar displacement [mm]

        byQuadDiag,

        // Per il rapporto tra azioni di progetto e soglia nella FrameSurfaceView
        byInterfaceTransversal1StressRatio,

        byResponseQuadDiagPhase,

        // Angle Tension (Tensioni principali)
        byInterfaceTransversal1Phase,         // Tension on first direction  [N / mm ^ 2]
        byInterfaceTransversal2Phase,         // Tension on second direction [N / mm ^ 2]
        byInterfaceSlidPhase,                 // Tangential tension           [N / mm ^ 2]
        byInterfaceSlidOutOfPlanePhase,       // Tangential tension           [N / mm ^ 2]
        byTrussPhase,

        // G) By range (Frame surface view)

        /// <summary>
        /// Frame Displacement on the Local X axis
        /// </summary>
        /// <remarks>U.M. [mm]</remarks>
        FrameDisplX,

        /// <summary>
        /// Frame Displacement on the Local Y axis
        /// </summary>
        /// <remarks>U.M. [mm]</remarks>
        FrameDisplY,

        /// <summary>
        /// Frame Displacement on the Local Z axis
        /// </summary>
        /// <remarks>U.M. [mm]</remarks>
        FrameDisplZ,

        /// <summary>
        /// Frame Displacement on the Local axis
        /// </summary>
        /// <remarks>U.M. [mm]</remarks>
        FrameDispl,

        /// <summary>
        /// The Frame members continue the implicit sequence after FrameDispl. Inserting one
        /// anywhere shifts every member that follows, including the later byMap and Node entries.
        /// </summary>
        FrameRotationsX,           // Rotazioni frame X
        FrameRotationsY,           // Rotazioni frame Y
        FrameRotationsZ,           // Rotazioni frame Z
        FrameAxialStrain,          // Allungamento frame
        FrameCurvaturesY,          // Curvatures frame Y al nodo
        FrameCurvaturesZ,          // Curvatures frame Z al nodo
        FrameCurvaturesT,          // Curvatures frame tor al nodo
        FrameCurvatures,           // Curvatures frame all nodo
        FrameChordRotation,
        FrameChordRotationY,        // Rotazione corda frame Y 
        FrameChordRotationZ,        // Rotazione corda frame Z 
        FrameChordRotationRatio,
        FrameChordRotationYRatio,   // Rotazione corda frame Y RATIO
        FrameChordRotationZRatio,   // Rotazione corda frame Z RATIO

        FrameAxialForces,           // Assi frame
        FrameShearYForces,          // Frame taglio Y
        FrameShearZForces,          // Frame taglio Z
        FrameShearForces,           // Frame taglio
        FrameMy,                   // Frame My
        FrameMz,                   // Frame Mz
        FrameM,                    // Frame M
        FrameMt,                   // Frame Mt
        FrameFiberStrain,          // Frame Strain
        FrameFiberStress,          // Frame Stress

        // By range for quad surface view

        byMapDisplacementsAbsolute,
        byMapDisplacementsX,
        byMapDisplacementsY,
        byMapDisplacementsZ,
        byMapGlobalStressDirX,
        byMapGlobalStressDirY,
        byMapGlobalStressDirZ,
        byMapVonMisesStress,
        byMapMainTensileStress,
        byMapMainCompressiveStress,
        byMapGlobalStressDirXY,
        byMapGlobalStressDirXZ,
        byMapGlobalStressDirYZ,
        byMapLocalStressDirY,
        byMapLocalStressDirX,
        byMapLocalRatioPlasticStrainDirX,
        byMapLocalRatioPlasticStrainDirY,
        byMapLocalPlasticStrainDirX,
        byMapLocalPlasticStrainDirY,
        byMapLocalStrainDirY,
        byMapLocalStrainDirX,
        byMapPlasticStrain,
        byMapRatioPlasticStrain,


        FrameBetaX,                       // Frame Contributo curvatura
        FrameBetaY,                       // Frame Contributo curvatura
        FrameBetaZ,                       // Frame Contributo curvatura
        FrameBetaT,                       // Frame Contributo curvatura

        /// <summary>
        /// Each ratio is the absolute design shear divided by the resistance, for example |VEDy| /
        /// RD. A value above 1 means the demand exceeds the resistance.
        /// </summary>
        FrameShearYForcesRdRatio,		// [Rapporto taglio Y/Rd]  =  | VEDy | / RD
        FrameShearZForcesRdRatio,		// [Rapporto taglio Z/Rd]  =  | VEDz | / RD
        FrameShearZForcesRd,	        // [valore taglio Rd Z]
        FrameShearYForcesRd,	        // [valore taglio Rd Y]

        NodeSigmaNcX,                   // [Stress Node Nc X]
        NodeSigmaNcRd,                  // [Stress Node Nc Rd]
        NodeSigmaNcX_Ratio,             // [Stress Node Nc X Ratio]
        NodeSigmaNcY,                   // [Stress Node Nc Y]
        NodeSigmaNcY_Ratio,             // [Stress Node Nc Y Ratio]

        NodeSigmaNtRd,                   // [Stress Node Nt Rd]
        NodeSigmaNtX,                   // [Stress Node Nt X]
        NodeSigmaNtX_Ratio,             // [Stress Node Nt X Ratio]
        NodeSigmaNtY,                   // [Stress Node Nt Y]
        NodeSigmaNtY_Ratio,             // [Stress Node Nt Y Ratio]

        // By range for Diagonal shear surface view
        byMapDiagonalSigma,

        // Colour by the element's layer, by its element type, by front, by template, the
        // unloaded-reference colour, and the geometry panel colour
        byLayer,
        byElementType,
        byFront,
        byTemplate,
        byElementReference,
        byGeometryPanel,

        /// <summary>
        /// Colour modes of the 001 IDE controls (measure, loads, resistance class, click evidence,
        /// crack length).
        /// </summary>
        ByClassOfResistance = 114,
        ByEvidenceClick = 115,
        ByEvidenceClickAndLoading = 116,
        Colored_StructuralLoad_PerTemplate = 117,
        Dam_QuadCrackMeshCharacteristicLenght = 118,
        LoadCurves = 120,
        Loads = 121,
        Measure = 122,
        VaultLoad = 125
    }

    /// <summary>
    /// 3D views take 0 to 3 (and 4 on), 2D views 100 to 102 (and 103 on), User 200 (and 201 on)
    /// and None 300 (other selectors 301 on). The hundreds therefore
    /// separate the kinds of view, and new members of one kind can be added without colliding with
    /// another.
    /// </summary>
    public enum ViewDirectionEnum
    {
        /// <summary>
        /// Nuova vista 3D
        /// </summary>
        View3D,

        /// <summary>
        /// Vista 3D guardando lungo Z
        /// </summary>
        View3D_XY,

        /// <summary>
        /// Vista 3D guardando lungo Y
        /// </summary>
        View3D_XZ,

        /// <summary>
        /// Vista 3D guardando lungo X
        /// </summary>
        View3D_YZ,

        /// <summary>
        /// Vista 2D guardando lungo Z (X è a dx e Y è sopra)
        /// </summary>
        XY = 100,

        /// <summary>
        /// Vista 2D guardando lungo Y (X è a dx e Z è sopra)
        /// </summary>
        XZ,

        /// <summary>
        /// Vista 2D guardando lungo X (Y è a dx e Z è sopra)
        /// </summary>
        YZ,

        /// <summary>
        /// In questo caso le normali non sono perpendicolari a nessun asse e non corrispondono allo standard YZ/XZ/XY
        /// </summary>
        User = 200,

        /// <summary>
        /// In questo caso si ripristinano le normali originali del piano e non dipendenti dagli assi
        /// </summary>
        None = 300,

        /// <summary>
        /// 3D views from 4: the free-motion and render views of the model drawer, and the back view.
        /// </summary>
        MouseMotion = 4,
        DirectView = 5,
        PlaceView = 6,
        RotateView = 7,
        OrbitView = 8,
        Render = 9,
        Back = 10,

        /// <summary>
        /// 2D views from 103: wall sections, section, and views in or parallel to the drawing plane.
        /// </summary>
        Section_WallX = 103,
        Section_WallY = 104,
        Section = 105,
        In_Plane = 106,
        Planar = 107,
        Plane = 108,
        ParallelToDrawingPlane = 109,
        DrawingPlane01 = 110,

        /// <summary>
        /// User views from 201.
        /// </summary>
        User_View_100 = 201,

        /// <summary>
        /// From 301: other view selectors named by the model code (current view, bridge net, and
        /// the element-specific views).
        /// </summary>
        _Current = 301,
        Net = 302,
        Carrello = 303,
        FEP = 304,
        Mode7 = 305,
        Twin = 306,

        /// <summary>
        /// 3D views from 12 named by the IDE (left axonometric, axonometric, auto view).
        /// </summary>
        LeftAxoView = 12,
        AxonometricView = 13,
        AutoView = 14,

        /// <summary>
        /// Other selectors of the IDE from 311: selection, show all, unknown, +X-Z.
        /// </summary>
        Selection = 311,
        ShowAll = 312,
        Unknow = 313,
        PlusXMinusZ = 314
    }

    /// <summary>
    /// Enum sul tipo di vista.
    /// </summary>
    public enum ViewTypeEnum
    {
        /// <summary>
        /// Geometric is 0 and is therefore the default view type.
        /// </summary>
        Geometric = 0,                  // Geometric view
        Computational = 1,              // Computational view

        /// <summary>
        /// 4 on: other view kinds the model code tests (results, visible, master and the projection
        /// kinds passed as a view type).
        /// </summary>
        D3 = 4,
        Perspective = 5,
        Results = 6,
        Visible = 7,
        Axonometric = 8,
        View3D = 9,
        Prospecting = 11,
        Master = 12,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        XYView = 17,
        ZXView = 18
    }

    /// <summary>
    /// Enum defining time / events used in the recontrol taking windows into account
    /// </summary>
    public enum WindowResponseTypeEnum
    {
        /// <summary>
        /// Each Name attribute repeats the member name exactly, so renaming a member without
        /// updating its attribute makes the two differ.
        /// </summary>
        [Name ("Step")]
        Step,

        [Name("Time")]
        Time,

        [Name("Displ")]
        Displ,

        [Name("Force")]
        Force,

        [Name("BendingMoment")]
        BendingMoment,

        [Name("Cb")]
        Cb,

        [Name("TotalEnergy")]
        TotalEnergy,

        [Name("PlasticEnergy")]
        PlasticEnergy,

        [Name("ElasticEnergy")]
        ElasticEnergy,

        [Name("InertialEnergy")]
        InertialEnergy,

        [Name("DampingEnergy")]
        DampingEnergy,

        [Name("Stress")]
        Stress,

        [Name("StressRatio")]
        StressRatio,

        [Name("Velocity")]
        Velocity,

        [Name("Acceleration")]
        Acceleration,

        /// <summary>
        /// 15 on, explicit (the first fifteen are implicit 0 to 14): force-balance, stiffness and
        /// reaction curves of the response window.
        /// </summary>
        [Name("NodalForces")] NodalForces = 15,
        [Name("LinearElasticForces")] LinearElasticForces = 16,
        [Name("ZeroPointReactions")] ZeroPointReactions = 17,
        [Name("Stiffness")] Stiffness = 18,
        [Name("ForceBalance")] ForceBalance = 19
    }

    /// <summary>
    /// Enum che definisce tutte le procedure associate a un wizard
    /// </summary>
    public enum WizardEnum
    {
        /// <summary>
        /// Abort is 0, so a default-initialised wizard value reads as Abort. The values are
        /// implicit, so RailBridge2 (16) follows RoadBridge rather than RailBridge (13).
        /// </summary>
        [Serialize] Abort,
        [Serialize] Arch,
        [Serialize] Dome,
        [Serialize] BarrelVault,
        [Serialize] CrossVault,
        [Serialize] DomicalVault,
        [Serialize] CloisterVault,
        [Serialize] SpecchioVault,
        [Serialize] Empty,
        [Serialize] OpenRecentFiles,
        [Serialize] OpenFile,
        [Serialize] DXF,
        [Serialize] Update,
        [Serialize] RailBridge,
        [Serialize] Frame,
        [Serialize] RoadBridge,
        [Serialize] RailBridge2,

    }


}
