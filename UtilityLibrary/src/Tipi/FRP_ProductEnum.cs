/*
 * Fibre products numbered 0 to 14 without gaps, with Custom at 0 as the default. Every Serialize
 * string equals its member name, underscores included.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum FRP_ProductEnum
    {
        /// <summary>
        /// An unset or zero value reads as Custom. There is no None member here, unlike
        /// EpoxyMortarProductEnum, where None is 4.
        /// </summary>
        [Serialize("Custom", null, true, int.MaxValue, false, 0, false, false, false)] Custom = 0,
        [Serialize("Betontex_FB_MULTIAX400_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_MULTIAX400_RC02 = 1,
        [Serialize("Betontex_FB_GV330U_HT_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_GV330U_HT_RC02 = 2,
        [Serialize("Betontex_FB_GV420U_HT_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_GV420U_HT_RC02 = 3,
        [Serialize("Betontex_FB_GV620U_HT_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_GV620U_HT_RC02 = 4,
        [Serialize("Betontex_FB_GV320U_HM_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_GV320U_HM_RC02 = 5,
        [Serialize("Betontex_FB_GV420U_HM_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_GV420U_HM_RC02 = 6,
        /// <summary>
        /// This member at 7 closes the run of names ending in RC02. The members from 8 to 14 have
        /// other endings, so an EndsWith test on RC02 picks exactly 1 to 7.
        /// </summary>
        [Serialize("FB_RC225_TH12_RC02", null, true, int.MaxValue, false, 0, false, false, false)] FB_RC225_TH12_RC02 = 7,

        /// <summary>
        /// Further products named by FiberMaterial (Mapei/Sika, Ruredil, generic carbon).
        /// </summary>
        [Serialize("Mapei_SikaWrapMbrace_Self_Masterbrace230", null, true, int.MaxValue, false, 0, false, false, false)] Mapei_SikaWrapMbrace_Self_Masterbrace230 = 8,
        [Serialize("Mapei_SikaWrapMbrace_Self_Wrap370CMbrace2120_C", null, true, int.MaxValue, false, 0, false, false, false)] Mapei_SikaWrapMbrace_Self_Wrap370CMbrace2120_C = 9,
        [Serialize("Ruredil_RurePlate150_K", null, true, int.MaxValue, false, 0, false, false, false)] Ruredil_RurePlate150_K = 10,
        [Serialize("Ruredil_RurePlate200_K", null, true, int.MaxValue, false, 0, false, false, false)] Ruredil_RurePlate200_K = 11,
        [Serialize("Ruredil_RureTex_110_K", null, true, int.MaxValue, false, 0, false, false, false)] Ruredil_RureTex_110_K = 12,
        [Serialize("Ruredil_RureTex_210_K", null, true, int.MaxValue, false, 0, false, false, false)] Ruredil_RureTex_210_K = 13,
        /// <summary>
        /// Generic_C at 14 is the highest value, so a named int for this enum lies in 0 to 14, and
        /// any other cast yields a value that Enum.IsDefined rejects.
        /// </summary>
        [Serialize("Generic_C", null, true, int.MaxValue, false, 0, false, false, false)] Generic_C = 14
    }
}
