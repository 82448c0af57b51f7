/*
 * Five analysis states take 0 to 4, each marked Serialize. NotExecutedNotToBeExecuted, at 0, is
 * the default.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum AnalysisStateEnum
    {
        [Serialize]
        NotExecutedNotToBeExecuted = 0,
        [Serialize]
        NotExecutedToBeExecute = 1,
        [Serialize]
        ExecutedCompleted = 2,
        [Serialize]
        ExecutedNotCompleted = 3,
        [Serialize]
        ExecutedNotStarted = 4
    }
}
