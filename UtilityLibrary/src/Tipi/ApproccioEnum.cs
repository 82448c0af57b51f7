/*
 * Two named choices: Uno = 0, the default, and Due = 1.
 */
namespace UtilityLibrary.Tipi
{
    public enum ApproccioEnum
    {
        Uno = 0,
        Due = 1
    }
}
