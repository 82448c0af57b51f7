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
        /// 20 on: concrete laws the frame and material code name (Mansour, Mander, Concrete02 variant,
        /// multilinear plastic, threshold).
        /// </summary>
        [Serialize] Mansour_Concrete_Law_1 = 20,
        [Serialize] Concrete02_11 = 21,
        [Serialize] Mander_Concrete_Law_10 = 22,
        [Serialize] MultiLinearPlastic = 23,
        [Serialize] Threshold = 24,

        /// <summary>
        /// Concrete laws of the external solver interface (015).
        /// </summary>
        [Serialize] ConcreteBilinearLawTraction = 25,
        [Serialize] ConcreteUserDefinedBilLaw = 26,
        [Serialize] DoddWargnier = 27,
        [Serialize] NonLinearElastic = 28,
        [Serialize] SakaiKawashima = 29,
        [Serialize] Variable = 30,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize] Histra_Bilinear_Bilinear = 31,
        [Serialize] Histra_Mander_Bilinear = 32,
        [Serialize] Histra_Mander_Mander = 33
    }
}
