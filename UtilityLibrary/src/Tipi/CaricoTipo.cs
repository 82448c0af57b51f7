/*
 * Defines enums for feature permissions, load condition kinds, load distribution shapes and the
 * direction of element loads. The three load enums give each member a TeltaZo Serialize string
 * equal to its name; PermissionEnum has no attributes. Every enum here is numbered without gaps
 * from 0, so the default of each is its first member: Unavailable, None, None and FromTemplate.
 */
using TeltaZo;


namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Zero is Unavailable, so a default-initialised PermissionEnum is Unavailable, not All.
    /// </summary>
    public enum PermissionEnum
    {
        Unavailable = 0, // mailabile
        All = 1, // disponibile a tutti
        OnlyDeveloper = 2, // disponibile solo al developer
        OnlyTester = 3, // disponibile solo al tester
    }

    /// <summary>
    /// Elenco delle condizioni dei carichi
    /// </summary>

    public enum LoadConditionTypeEnum
    {
        [TeltaZo.Serialize("None")]
        None = 0,
        [TeltaZo.Serialize("Gravity")]
        Gravity = 1,
        [TeltaZo.Serialize("PermanentStructural")]
        PermanentStructural = 2,
        [TeltaZo.Serialize("PermanentNonStructural")]
        PermanentNonStructural = 3,
        [TeltaZo.Serialize("PermanentNonStructuralCD")]
        PermanentNonStructuralCD = 4,
        [TeltaZo.Serialize("Live")]
        Live = 5,
        [TeltaZo.Serialize("Soil")]
        Soil = 6,
        [TeltaZo.Serialize("Wind")]
        Wind = 7,
        [TeltaZo.Serialize("Displacement")]
        Displacement = 8,
    }

    #region Temporaneo

    /// <summary>
    /// Values 0 to 13 have no gaps. The region around this enum only groups it for editor folding
    /// and has no effect on the values.
    /// </summary>
    public enum LoadDistributionEnum
    {
        [TeltaZo.Serialize("None")]
        None = 0,
        [TeltaZo.Serialize("Point")]
        Point = 1,
        [TeltaZo.Serialize("Line")]
        Line = 2,
        [TeltaZo.Serialize("Area")]
        Area = 3,
        [TeltaZo.Serialize("Volume")]
        Volume = 4,

        /// <summary>
        /// 5 on: distributions of the static loads built by the model code (global, aligned, on element,
        /// user-defined fibre loads, vault beam).
        /// </summary>
        [TeltaZo.Serialize("Beam2")] Beam2 = 5,
        [TeltaZo.Serialize("Global")] Global = 6,
        [TeltaZo.Serialize("GlobalAligned")] GlobalAligned = 7,
        [TeltaZo.Serialize("OnElementByDir")] OnElementByDir = 8,
        [TeltaZo.Serialize("OnElementByAccel")] OnElementByAccel = 9,
        [TeltaZo.Serialize("OnLineByLoadProjection")] OnLineByLoadProjection = 10,
        [TeltaZo.Serialize("Trapezoidal_UserDefined")] Trapezoidal_UserDefined = 11,
        [TeltaZo.Serialize("Linear_UserDefined")] Linear_UserDefined = 12,
        [TeltaZo.Serialize("Punctual_UserDefined")] Punctual_UserDefined = 13
    }



    #endregion Temporaneo

    /// <summary>
    /// FromTemplate is 0 and therefore the default direction; Vertical follows Custom as 2.
    /// </summary>
    public enum LoadElementDirectionEnum
    {
        [TeltaZo.Serialize("FromTemplate")]
        FromTemplate = 0,
        [TeltaZo.Serialize("Custom")]
        Custom = 1,

        /// <summary>
        /// 2: vertical direction.
        /// </summary>
        [TeltaZo.Serialize("Vertical")] Vertical = 2
    }

}
