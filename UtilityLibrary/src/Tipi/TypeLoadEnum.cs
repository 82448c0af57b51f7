using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum TypeLoadEnum
    {
        /// <summary>
        /// Values 0 to 4 are explicit. Force is 0 and is the default of an unset load kind.
        /// </summary>
        [Serialize("Force", null)]
        Force = 0,    
        [Serialize("Moment", null)]
        Moment = 1,
        [Serialize("Displacement", null)]
        Displacement = 2,
        [Serialize("Rotation", null)]
        Rotation = 3,
        [Serialize("Fill", null)]
        Fill=4,

        /// <summary>
        /// 5 on: frame flexural and torsional load kinds and dead load (8 is not used).
        /// </summary>
        [Serialize("Flex", null)] Flex = 5,
        [Serialize("Flex2", null)] Flex2 = 6,
        [Serialize("Torsion", null)] Torsion = 7,
        [Serialize("Dead_DLoad", null)] Dead_DLoad = 9
    }
}
