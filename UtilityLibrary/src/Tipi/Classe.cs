/*
 * Six classes are numbered 1 to 6 by position, not by the number in the name: classeM10 is 3. The
 * default, 0, names none of them.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum Classe
    {
        [Serialize]
        classeM2 = 1,
        [Serialize]
        classeM5 = 2,
        [Serialize]
        classeM10 = 3,
        [Serialize]
        classeM15 = 4,
        [Serialize]
        classeM20 = 5,
        [Serialize]
        classeMd = 6
    }
}
