/*
 * Beam formulations. DB is pinned to 0 and SDB to SDBH3 follow as 1 to 4; every member from
 * Euler_Bernoulli_Beam on carries an explicit value, up to 20. Serialize strings equal the member
 * names.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum TypeBeamEnum
    {
        [Serialize("DB", null)]
        DB = 0,
        [Serialize("SDB", null)]
        SDB,
        [Serialize("SDBH", null)]
        SDBH,
        [Serialize("SDBH2", null)]
        SDBH2,
        /// <summary>
        /// A member inserted right after SDBH3 without a value would take 5 and alias
        /// Euler_Bernoulli_Beam, since C# permits duplicate enum values.
        /// </summary>
        [Serialize("SDBH3", null)]
        SDBH3,

        /// <summary>
        /// 5 on: beam theories, integration schemes and mixed formulations that the frame code
        /// dispatches on.
        /// </summary>
        [Serialize("Euler_Bernoulli_Beam", null)]
        Euler_Bernoulli_Beam = 5,
        [Serialize("Timoshenko_Beam", null)]
        Timoshenko_Beam = 6,
        [Serialize("Reddy__Bickford_Beam", null)]
        Reddy__Bickford_Beam = 7,
        [Serialize("Zapata_Beam", null)]
        Zapata_Beam = 8,
        [Serialize("Heinsenberg_Beam", null)]
        Heinsenberg_Beam = 9,
        [Serialize("Gauss", null)]
        Gauss = 10,
        [Serialize("Lobbato", null)]
        Lobbato = 11,
        [Serialize("ElasticNucleus", null)]
        ElasticNucleus = 12,
        [Serialize("Bradevia_flexible", null)]
        Bradevia_flexible = 13,
        [Serialize("Bradevia_flexible_TO_LINEAR_DAMAGE", null)]
        Bradevia_flexible_TO_LINEAR_DAMAGE = 14,
        [Serialize("NLmixed", null)]
        NLmixed = 15,
        [Serialize("NLlayered", null)]
        NLlayered = 16,
        [Serialize("PCmixed", null)]
        PCmixed = 17,
        [Serialize("TimoshenkoGDB", null)]
        TimoshenkoGDB = 18,
        [Serialize("TimoshenkoJalbeliaDebug", null)]
        TimoshenkoJalbeliaDebug = 19,
        /// <summary>
        /// The next free value is 21; values 5 to 20 run continuously with no gaps.
        /// </summary>
        [Serialize("TimoshenkoJalbeliaV2", null)]
        TimoshenkoJalbeliaV2 = 20
    }
}
