/*
 * Five face uses with implicit values 0 to 4. QuadVertex is first and the default.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum Dxf3DFaceEnum
    {
        [Serialize]
        QuadVertex,
        [Serialize]
        GeometryPanel,
        [Serialize]
        Fiber,
        [Serialize]
        SurfaceRestraint,
        [Serialize]
        GeometrySlab
    }
}
