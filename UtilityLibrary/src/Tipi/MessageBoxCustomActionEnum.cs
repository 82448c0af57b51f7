/*
 * Lists the answers a custom message box can give. The four real answers are numbered 1 to 4, so a
 * default value is Nothing.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum MessageBoxCustomActionEnum
    {
        Yes = 1,
        No = 2,
        YesToAll = 3,
        NoToAll = 4,

        /// <summary>
        /// 0: no action chosen.
        /// </summary>
        Nothing = 0
    }
}
