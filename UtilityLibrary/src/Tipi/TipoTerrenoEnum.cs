/*
 * Seven implicitly numbered values, 0 to 6 with Personalizzato last, carrying no Serialize
 * attributes.
 */
namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Enum interna ai podomechanicalProperties
    /// </summary>
    public enum TipoTerrenoEnum
    {
        SabbiaUniformeNonAddensata,
        SabbiaUniformeAddensata,
        SabbiaAssortitaAddensata,
        ArgillaTenera,
        ArgillaConsistente,
        ArgillaMontmorillonitica,
        Personalizzato

    }
}
