/*
 * Lists the positions and error codes reported for the SleGeoA, SluGeoA and SluGeoB checks. In
 * each code enum, none is 0 and UndefinedStratigrafia is 1. Numbering then jumps to
 * UndefinedParameters at 10, and later members count on implicitly from there.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum ReportSleGeoAPositionEnum
    {
        Midle,
        EndPoint1,
        EndPoint2
    }
    /// <summary>
    /// After the jump, UndefinedSollecitaction is 11, InvalidFormulation 12 and
    /// StratigrafiaIncoerente 13. In the other two enums, 11 is UndefinedLoad instead.
    /// </summary>
    public enum ReportSleGeoACodeErrorEnum
    {
        none,
        UndefinedStratigrafia,
        UndefinedParameters = 10,
        UndefinedSollecitaction,
        InvalidFormulation,
        StratigrafiaIncoerente
    }
    public enum ReportSluGeoACodeErrorEnum
    {
        none,
        UndefinedStratigrafia,
        UndefinedParameters = 10,
        UndefinedLoad,
        InvalidFormulation,
    }

    public enum ReportSluGeoBCodeErrorEnum
    {
        none,
        UndefinedStratigrafia,
        UndefinedParameters = 10,
        UndefinedLoad,
    }



}
