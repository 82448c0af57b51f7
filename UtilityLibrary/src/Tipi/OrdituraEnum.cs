/*
 * Declares the span directions Custom, DirX and DirY plus None. Because None is 3, a
 * default-initialised value is Custom rather than None.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum OrdituraEnum
    {
        [Serialize("Custom")]
        Custom = 0,
        [Serialize("DirX")]
        DirX = 1,
        [Serialize("DirY")]
        DirY = 2,

        /// <summary>
        /// 3: no span direction.
        /// </summary>
        [Serialize("None")] None = 3
    }
}
