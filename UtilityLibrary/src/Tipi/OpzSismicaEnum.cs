/*
 * Declares three seismic options. DomandaCapacita is 0 and therefore the default.
 */
using TeltaZo;


namespace UtilityLibrary.Tipi
{
    public enum OpzSismicaEnum
    {
        DomandaCapacita = 0,
        Domanda = 1,
        Capacita = 2,
    }
}
