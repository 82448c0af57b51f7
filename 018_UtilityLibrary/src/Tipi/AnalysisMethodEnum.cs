using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Values are stored with projects, so existing numbers must never change; the gaps at 7–10 and
    /// between 18 and 500 leave room, and new members need unused numbers.
    /// </summary>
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
        /// Line-search variants 11–14 pair with standard Newton-Raphson and 15–18 with the modified
        /// one, in the same order of search type.
        /// </summary>
        [Serialize]
        StandardSecantLineSearch = 11,
        [Serialize]
        StandardRegulaFalsiLineSearch = 12,
        [Serialize]
        StandardBisectionLineSearch = 13,
        [Serialize]
        StandardInitialInterpolatedLineSearch = 14,

        [Serialize]
        ModifiedSecantLineSearch = 15,
        [Serialize]
        ModifiedRegulaFalsiLineSearch = 16,
        [Serialize]
        ModifiedBisectionLineSearch = 17,
        [Serialize]
        ModifiedInitialInterpolatedLineSearch = 18,

        [Serialize]
        KrylovNewton = 100,
        
        [Serialize]
        Broyden = 200,
        [Serialize]
        BFGS = 300,

        [Serialize]
        AcceleratedNewton = 400,
        [Serialize]
        PeriodicNewton = 500
    }
}
