using TeltaZo;
namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Epoxy mortar products. Custom is 0, so a default-initialized field means user-defined
    /// values.
    /// </summary>
    public enum EpoxyMortarProductEnum
    {
        [Serialize("Custom", null, true, int.MaxValue, false, 0, false, false, false)] Custom = 0,
        [Serialize("Betontex_FB_RC_02", null, true, int.MaxValue, false, 0, false, false, false)] Betontex_FB_RC_02 = 1,
    }
}
