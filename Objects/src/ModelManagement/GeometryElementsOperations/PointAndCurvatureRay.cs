/*
 * A plain value struct that bundles a Vector3 p, a float R and a normal vector.
 */
using Microsoft.Xna.Framework;
using UtilityLibrary;

namespace ModelManagement.GeometryElementsOperations
{
    public struct PointAndCurvatureRay
    {
        public Vector3 p;
        public float R;
        public Vector3 normal;
    }
}
