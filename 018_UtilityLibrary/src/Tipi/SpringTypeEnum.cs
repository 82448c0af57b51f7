using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Values run from Nothing 0 to ElastoPlasticTakeda 5. Endochronic is set to 7, so 6 is
    /// unnamed, and each member after it counts on from there: Hysteretic 8, Steel02 9, and so on
    /// up to Concrete04 16. Inserting a member after Endochronic shifts every later number, while
    /// the saved strings stay the same.
    /// </summary>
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
        Concrete04
    }
}
