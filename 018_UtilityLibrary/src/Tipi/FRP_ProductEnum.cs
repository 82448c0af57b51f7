using TeltaZo;
namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Fiber-reinforced polymer products. Custom is 0 and is the default. Named products use
    /// consecutive values 1 to 7, so a new product takes 8 and existing numbers must not be reused.
    /// </summary>
    public enum FRP_ProductEnum
    {
        [Serialize("Custom", null, true, int.MaxValue, false, 0, false, false, false)] Custom = 0,
        [Serialize("Betontex_FB_MULTIAX400_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_MULTIAX400_RC02 = 1,
        [Serialize("Betontex_FB_GV330U_HT_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_GV330U_HT_RC02 = 2,
        [Serialize("Betontex_FB_GV420U_HT_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_GV420U_HT_RC02 = 3,
        [Serialize("Betontex_FB_GV620U_HT_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_GV620U_HT_RC02 = 4,
        [Serialize("Betontex_FB_GV320U_HM_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_GV320U_HM_RC02 = 5,
        [Serialize("Betontex_FB_GV420U_HM_RC02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_GV420U_HM_RC02 = 6,
        [Serialize("FB_RC225_TH12_RC02", null, true, int.MaxValue, false, 0, false, false, false)] FB_RC225_TH12_RC02 = 7
    }
}
