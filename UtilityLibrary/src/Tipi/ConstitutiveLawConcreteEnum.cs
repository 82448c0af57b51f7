using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Concrete laws take 0 to 2 and BradeviaCon1 jumps to 10, making BradeviaCon11 equal to 11.
    /// </summary>
    public enum ConstitutiveLawConcreteEnum
    {
        [Serialize]
        Concrete01,
        [Serialize]
        Concrete02,
        [Serialize]
        Concrete04,
        [Serialize]
        BradeviaCon1 = 10,
        [Serialize]
        BradeviaCon11,

        /// <summary>
        /// 23 on: concrete laws the frame and material code name (multilinear plastic, threshold).
        /// </summary>
        [Serialize] MultiLinearPlastic = 23,
        [Serialize] Threshold = 24
    }
}
