/*
 * Three choices numbered 0 to 2, each serialized under its member name.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum SaveQuadDxfEnum
    {
        [Serialize("Face3D", null)]
        Face3D,
        [Serialize("PolyfaceMesh", null)]
        PolyfaceMesh,
        [Serialize("PolygonMesh", null)]
        PolygonMesh
    }
}
