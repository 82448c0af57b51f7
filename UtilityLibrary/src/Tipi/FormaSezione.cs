/*
 * Section shapes, with Rettangolare at 0 as the default, so an unset value is Rettangolare rather
 * than None, which is 2.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum FormaSezione
    {
        [Serialize("Rettangolare", null, true, int.MaxValue, false, 0, false, false, false)] Rettangolare = 0,
        [Serialize("Trovescia", null, true, int.MaxValue, false, 0, false, false, false)] Trovescia = 1,
        [Serialize("None", null, true, int.MaxValue, false, 0, false, false, false)] None = 2,
    }
}
