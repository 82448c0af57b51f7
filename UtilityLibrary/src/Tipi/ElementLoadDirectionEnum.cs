/*
 * Load directions: Gravity at 0 is the default, the global axes take 1 to 3, the local axes take 4
 * to 6 in the same X, Y, Z order, and User is 7.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum ElementLoadDirectionEnum
    {
        [Serialize("Gravity", null, true, int.MaxValue, false, 0, false, false, false)] Gravity = 0,
        [Serialize("GlobalX", null, true, int.MaxValue, false, 0, false, false, false)] GlobalX = 1,
        [Serialize("GlobalY", null, true, int.MaxValue, false, 0, false, false, false)] GlobalY = 2,
        [Serialize("GlobalZ", null, true, int.MaxValue, false, 0, false, false, false)] GlobalZ = 3,
        /// <summary>
        /// Each local axis is its global axis plus 3, e.g. GlobalY 2 becomes LocalY 5. For values 1
        /// to 6, (value - 1) % 3 gives the axis, with 0 for X.
        /// </summary>
        [Serialize("LocalX", null, true, int.MaxValue, false, 0, false, false, false)] LocalX = 4,
        [Serialize("LocalY", null, true, int.MaxValue, false, 0, false, false, false)] LocalY = 5,
        [Serialize("LocalZ", null, true, int.MaxValue, false, 0, false, false, false)] LocalZ = 6,
        [Serialize("User", null, true, int.MaxValue, false, 0, false, false, false)] User = 7
    }
}
