/*
 * Four explicitly numbered values, 0 to 3, with no Serialize attributes.
 */
namespace UtilityLibrary.Tipi
{
    public enum TargetType
    {
        AstaQualunque = 0,
        AstaNonInteragenteConStruttura = 1,
        Pilastro = 2,
        PilastroNonInteragenteConStruttura = 3
    }
}
