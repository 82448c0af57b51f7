/*
 * Names the analysis methods. Each member carries TeltaZo's Serialize attribute and has an
 * explicit value, so reordering the members does not change their numbers. The values come in
 * bands: 0 to 6, 11 to 18 for line-search variants, hundreds from 100 to 500, then 501 to 526.
 * Numbers between the bands, such as 7 to 10, name no member.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum AnalysisMethodEnum
    {
        [Serialize]
        LinearStep = 0,
        [Serialize]
        DisplacementImposed = 1,
        [Serialize]
        IndirectDisplacementControl = 2,
        [Serialize]
        StandardNewtonRaphson = 3,
        [Serialize]
        ModifiedNewtonRaphson = 4,
        [Serialize]
        ArcLength = 5,
        [Serialize]
        ArcLengthModified = 6,

        /// <summary>
        /// The four Standard line searches take 11 to 14, and 7 to 10 are left unused before them.
        /// </summary>
        [Serialize]
        StandardSecantLineSearch = 11,
        [Serialize]
        StandardRegulaFalsiLineSearch = 12,
        [Serialize]
        StandardBisectionLineSearch = 13,
        [Serialize]
        StandardInitialInterpolatedLineSearch = 14,

        /// <summary>
        /// The Modified block repeats the same four searches in the same order, each 4 above its
        /// Standard partner: ModifiedBisectionLineSearch is 17 and StandardBisectionLineSearch is
        /// 13.
        /// </summary>
        [Serialize]
        ModifiedSecantLineSearch = 15,
        [Serialize]
        ModifiedRegulaFalsiLineSearch = 16,
        [Serialize]
        ModifiedBisectionLineSearch = 17,
        [Serialize]
        ModifiedInitialInterpolatedLineSearch = 18,

        /// <summary>
        /// From here the values step by 100 (100, 200, 300, 400, 500), leaving wide unused ranges
        /// between them.
        /// </summary>
        [Serialize]
        KrylovNewton = 100,
        
        [Serialize]
        Broyden = 200,
        [Serialize]
        BFGS = 300,

        [Serialize]
        AcceleratedNewton = 400,
        [Serialize]
        PeriodicNewton = 500,

        /// <summary>
        /// Further methods the solver runtime (007) dispatches on: arc-length with line search, donors and
        /// limit-analysis schemes, dynamic integration schemes, quasi-Newton variants.
        /// </summary>
        [Serialize] ArcLengthWithLineSearchBisection = 501,
        [Serialize] ArcLengthWithLineSearchInitialInterpolated = 502,
        [Serialize] ArcLengthWithLineSearchRegulaFalsi = 503,
        [Serialize] ArcLengthWithLineSearchSecantNewton = 504,
        [Serialize] Arc_Length_control = 505,
        /// <summary>
        /// 506 is skipped, and 516, 520 and 524 are skipped further down, so the 501 to 526 run has
        /// gaps.
        /// </summary>
        [Serialize] BathePardoePorcar = 507,
        [Serialize] BfgsEverettBathe = 508,
        [Serialize] CENTRAL_DIFFERENCE = 509,
        [Serialize] Crisfield = 510,
        [Serialize] Donors_Non_Seismic = 511,
        [Serialize] Donors_Seismic = 512,
        [Serialize] EverettBathe = 513,
        [Serialize] GAMMA_METHOD = 514,
        [Serialize] HHT_load_control = 515,
        [Serialize] Limit_Analysis_Adaptive_From_Top_SF = 517,
        [Serialize] Limit_Analysis_Fixed_SF = 518,
        [Serialize] Limit_Analysis_Forced_Roof_SF = 519,
        [Serialize] ModArcLengthContact = 521,
        [Serialize] ModContact = 522,
        [Serialize] ModDisplacement = 523,
        [Serialize] XPost_Roof_Collapse = 525,
        [Serialize] XPost_Static = 526
    }
}
