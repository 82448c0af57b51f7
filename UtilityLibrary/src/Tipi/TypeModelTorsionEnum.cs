using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum TypeModelTorsionEnum
    {
        /// <summary>
        /// Numbering starts at 1, so RotationalSpring is 2 and the default value 0 is not a named
        /// model.
        /// </summary>
        [Serialize("TwoSprings", null)]
        TwoSprings = 1, // cinematica connessioni a torre
        [Serialize("RotationalSpring", null)]
        RotationalSpring, // ril-ass in testa

        /// <summary>
        /// 3 on: no torsional model and the participation model.
        /// </summary>
        [Serialize("NoTorsion", null)] NoTorsion = 3,
        [Serialize("Participation", null)] Participation = 4
    }
}
