/*
 * Exit states of an analysis mix implicit and explicit values, so some numbers come from counting
 * on rather than being written out.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum AnalysisStateExitEnum
    {
        [Serialize]
        NotExecuted,
        [Serialize]
        Converged,
        /// <summary>
        /// The explicit 3 skips 2. NotExecuted and Converged are 0 and 1, and the members after
        /// this one count on: LargeIterations 4, OnRunning 5, MassEqualZero 6, byUser 7,
        /// NotConvergedUnknown 8.
        /// </summary>
        [Serialize]
        LargeDisplacement = 3,
        [Serialize]
        LargeIterations,
        [Serialize]
        OnRunning,
        [Serialize]
        MassEqualZero,
        [Serialize]
        byUser,
        [Serialize]
        NotConvergedUnknown,

        /// <summary>
        /// 9 is unused, and the error states restart explicit numbering at 10 and 11.
        /// </summary>
        [Serialize]
        ErrorArcLengthZeroReferenceLoad = 10,
        [Serialize]
        ErrorArcLengthImmaginaryRoots = 11,

        /// <summary>
        /// 12 on: exit states named by AnalysisState.
        /// </summary>
        [Serialize] Enumerator_NotExecuted_Not_To_be_Executed = 12,
        [Serialize] Enumerator_Executed_Not_Completed_IterationError = 13,

        /// <summary>
        /// Division by zero in the modal analysis.
        /// </summary>
        [Serialize] DivByZero = 14
    }
}
