/*
 * Two values, 1 and 2, so the default 0 matches neither member.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum ClasseEsecuzione
    {
        [Serialize]
        Prima = 1,
        [Serialize]
        Seconda = 2
    }
}
