/*
 * Help targets with implicit values ProductInfo 0, UserManual 1, TheoryManual 2 and WebSite 3;
 * inserting a member shifts every later value.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum HelpContentEnum
    {
        [Serialize("ProductInfo", null, true, int.MaxValue, false, 0, false, false, false)] ProductInfo,
        [Serialize("UserManual", null, true, int.MaxValue, false, 0, false, false, false)] UserManual,
        [Serialize("TheoryManual", null, true, int.MaxValue, false, 0, false, false, false)] TheoryManual,
        [Serialize("WebSite", null, true, int.MaxValue, false, 0, false, false, false)] WebSite
    }
}
