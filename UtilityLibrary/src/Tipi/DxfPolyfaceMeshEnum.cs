/*
 * Four mesh kinds numbered 0 to 3 with no gaps, with QuadVertex at 0 as the default.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum DxfPolyfaceMeshEnum
    {
        [Serialize("QuadVertex", null, true, int.MaxValue, false, 0, false, false, false)] QuadVertex = 0,
        [Serialize("Solid", null, true, int.MaxValue, false, 0, false, false, false)] Solid = 1,

        /// <summary>
        /// 2 on: slabs and 3D faces.
        /// </summary>
        [Serialize("Slab", null, true, int.MaxValue, false, 0, false, false, false)] Slab = 2,
        /// <summary>
        /// A C# identifier cannot start with a digit, hence the leading underscore, and the
        /// Serialize string keeps it too.
        /// </summary>
        [Serialize("_3DFace", null, true, int.MaxValue, false, 0, false, false, false)] _3DFace = 3
    }
}
