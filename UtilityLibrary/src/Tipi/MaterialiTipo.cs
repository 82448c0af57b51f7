/*
 * Defines calculation method choices, a Ps type and stratigraphy menu item IDs as plain numbered
 * enums. None of them carries a Serialize attribute.
 */
using TeltaZo;


namespace UtilityLibrary.Tipi
{
    public enum MetodoCalcoloCedCNDEnum
    {
        Edometrico = 0,
        SkemptonBjerrum = 1,
        PadfieldSharrock = 2,
    }
    public enum MetodoCalcoloCedCDEnum
    {
        Schmertmann = 0,
        BurlandBurbidge = 1,
    }

    /// <summary>
    /// PaolucciPecker1 is 0 and so the default method.
    /// </summary>
    public enum MetodoCalcoloCapPortSismicaEnum
    {
        PaolucciPecker1 = 0,
        PaolucciPecker2 = 1,
        CasconeMaugeri = 2,
    }

    public enum PsTypeEnum
    {
        PsArgillaSC = 0,
        PsArgillaNC = 1,
        PsPersonalizzato = 2,
    }

    /// <summary>
    /// No member has 0 or 5 to 9, so VerificheGeotecniche is 10 and default(MenuItemID) names no
    /// item.
    /// </summary>
    public enum MenuItemID
    {
        AssegnaStratigrafia = 1,
        AssegnaStratigrafiaTutte = 2,
        EliminaStratigrafiaTutte = 3,
        ColoraInBaseAStratigrafia = 4,
        VerificheGeotecniche = 10,
    }

}
