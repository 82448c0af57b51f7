/*
 * Table purposes are numbered 0 to 5. All = 0 is the type's default, so a field left at its
 * default reads as All.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum DBtablePurposeEnum
    {
        [Serialize]
        All = 0,

        [Serialize]
        Model = 1,

        [Serialize]
        Output = 2,

        [Serialize]
        Template = 3,

        [Serialize]
        UnderConstruction = 4,

        /// <summary>
        /// 5: tables that are never saved.
        /// </summary>
        [Serialize] DoNotSave = 5
    }
}
