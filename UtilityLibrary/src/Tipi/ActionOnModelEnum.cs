/*
 * Lists three model actions, each tagged with a Serialize name equal to its own.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum ActionOnModelEnum
    {
        [Serialize("Insert")]
        Insert,
        [Serialize("Edit")]
        Edit,
        [Serialize("Delete")]
        Delete
    }
}
