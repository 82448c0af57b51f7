/*
 * Epoxy mortar products numbered 0 to 4 with no gaps. Custom is 0 and therefore the default, while
 * None sits last at 4.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum EpoxyMortarProductEnum
    {
        /// <summary>
        /// Because Custom rather than None is 0, an unset value reads as Custom, and meaning no
        /// product requires setting None explicitly.
        /// </summary>
        [Serialize("Custom", null, true, int.MaxValue, false, 0, false, false, false)] Custom = 0,
        [Serialize("Betontex_FB_RC_02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_RC_02 = 1,

        /// <summary>
        /// 2: Sikadur 330.
        /// </summary>
        [Serialize("SikadurSikaDur_330", null, true, int.MaxValue, false, 0, false, false, false)] SikadurSikaDur_330 = 2,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("MAXEPOKOTE_EPM775_04", null, true, int.MaxValue, false, 0, false, false, false)] MAXEPOKOTE_EPM775_04 = 3,
        [Serialize("None", null, true, int.MaxValue, false, 0, false, false, false)] None = 4
    }
}
