/*
 * Six entries are numbered 1 to 6 by position, not by the number in the name: CementiziaM8 is 5
 * and CementiziaM12 is 6. The default, 0, names none.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum ComposizioneClasse
    {
        [Serialize]
        IdraulicaM2 = 1,
        [Serialize]
        PozzolanicaM2 = 2,
        [Serialize]
        BastardaM2 = 3,
        [Serialize]
        BastardaM5 = 4,
        [Serialize]
        CementiziaM8 = 5,
        [Serialize]
        CementiziaM12  =6
    }
}
