/*
 * Spring constitutive kinds with mostly contiguous codes. Nothing to ElastoPlasticTakeda are 0 to
 * 5, and numbering is explicit from Interf_tesi on. Each Serialize string equals the member name.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum SpringTypeEnum
    {
        [Serialize("Nothing", null)]
        Nothing,
        [Serialize("LinearElastic", null)]
        LinearElastic,
        [Serialize("ElastoPlastic", null)]
        ElastoPlastic,
        [Serialize("Coulomb02", null)]
        Coulomb02,
        [Serialize("ArmstrongFriedrich", null)]
        ArmstrongFriedrich,
        [Serialize("ElastoPlasticTakeda", null)]
        ElastoPlasticTakeda,
        /// <summary>
        /// Explicit 7 leaves 6 without a member. The implicit members after it follow on,
        /// Hysteretic 8 through Concrete04 16, so the explicit 17 below continues with no gap or
        /// clash.
        /// </summary>
        [Serialize("Endochronic", null)]
        Endochronic = 7,
        [Serialize("Hysteretic", null)]
        Hysteretic,
        [Serialize("Steel02", null)]
        Steel02,
        [Serialize("Stok", null)]
        Stok,
        [Serialize("MultiLinearPlastic", null)]
        MultiLinearPlastic,
        [Serialize("Coulomb03", null)]
        Coulomb03,
        [Serialize("Concrete02", null)]
        Concrete02,
        [Serialize("Steel01", null)]
        Steel01,
        [Serialize("Concrete01", null)]
        Concrete01,
        [Serialize("Concrete04", null)]
        Concrete04,

        /// <summary>
        /// 17 on, explicit: spring kinds the interface, truss, masonry, geotechnical and state code
        /// name (rigid, one-sided, other programs' spring states).
        /// </summary>
        [Serialize("Interf_tesi", null)]
        Interf_tesi = 17,
        [Serialize("CompressionTension", null)]
        CompressionTension = 18,
        [Serialize("CompressionOnly", null)]
        CompressionOnly = 19,
        [Serialize("TensionOnly", null)]
        TensionOnly = 20,
        [Serialize("GeotechSpring", null)]
        GeotechSpring = 21,
        [Serialize("Lusas", null)]
        Lusas = 22,
        [Serialize("Sap2000", null)]
        Sap2000 = 23,
        [Serialize("Midas", null)]
        Midas = 24,
        [Serialize("Rigid", null)]
        Rigid = 25,
        [Serialize("ConcreteTensionStiff", null)]
        ConcreteTensionStiff = 26,
        [Serialize("ModMohr", null)]
        ModMohr = 27,
        [Serialize("UserSteel", null)]
        UserSteel = 28,
        /// <summary>
        /// Jumping from UserSteel 28 to 31 leaves 29 and 30 with no member.
        /// </summary>
        [Serialize("ElasticTensionSurface", null)]
        ElasticTensionSurface = 31,
        [Serialize("ConcreteMaterial", null)]
        ConcreteMaterial = 32,
        [Serialize("MAX_FORCE", null)]
        MAX_FORCE = 33,
        [Serialize("InvertedPlasticity", null)]
        InvertedPlasticity = 34,

        /// <summary>
        /// Spring kinds named by the 017 report.
        /// </summary>
        [Serialize("AD_Bilinear", null)] AD_Bilinear = 35,
        /// <summary>
        /// A member added after AD_Steel without a value takes 37. Giving a new member a value
        /// already in use, such as 21, makes it an alias that compares equal to the existing
        /// member, since C# allows duplicate enum values.
        /// </summary>
        [Serialize("AD_Steel", null)] AD_Steel = 36
    }
}
