using Microsoft.Xna.Framework;

namespace XNALibrary.Geometry
{
    /// <summary>
    /// An ease-of-use class for performing accurate picking against several
    /// primitive shapes using rays
    /// </summary>
    public static class PickingEngine
    {
        /// <summary>
        /// Determines if the specified ray intersects with the specified
        /// quadrilateral patch. Note, the winding order of P1 -> P2 -> P3 -> P4
        /// should be counter clockwise relative to the ray origin.
        /// </summary>
        /// <param name="ray">A reference to the Ray used to test against.</param>
        /// <param name="P1">The quadrilateral point 1.</param>
        /// <param name="P2">The quadrilateral point 2.</param>
        /// <param name="P3">The quadrilateral point 3.</param>
        /// <param name="P4">The quadrilateral point 4.</param>
        /// <param name="closestIntersection">A reference to an unknown
        /// distance variable. If the patch is intersected, this value will
        /// be initialized to the distance along the specified ray where
        /// face intersection occurred, unless there was a previous
        /// intersection with a smaller distance.</param>
        /// <returns>
        /// 	<c>true</c> if the specified ray intersects with the quadrilateral patch; otherwise, <c>false</c>.
        /// </returns>
        public static bool RayIntersectsPatch(ref Ray ray, ref Vector3 P1, ref Vector3 P2,
            ref Vector3 P3, ref Vector3 P4, ref float? closestIntersection)
        {
            // The quad is tested as two triangles sharing the diagonal P1-P3; both halves use the
            // same vertex order so the winding stays consistent.
            float? result;
            RayIntersectsTriangle(ref ray, ref P1, ref P2, ref P3, out result);

            // A hit only counts when it is nearer than any earlier hit, so the caller can pass the
            // same variable across many patches and keep the closest one.
            if ((result != null) && (closestIntersection == null || result < closestIntersection))
            {
                closestIntersection = result;
                return true;
            }

            // Reached only when the first half missed or was farther than the stored distance; a
            // nearer hit on the first half returns without testing this half.
            RayIntersectsTriangle(ref ray, ref P1, ref P3, ref P4, out result);

            if ((result != null) && (closestIntersection == null || result < closestIntersection))
            {
                closestIntersection = result;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if the specified ray intersects with the specified
        /// triangular patch.
        /// </summary>
        /// <param name="ray">A reference to the Ray used to test against.</param>
        /// <param name="P1">The triangle point 1.</param>
        /// <param name="P2">The triangle point 2.</param>
        /// <param name="P3">The triangle point 3.</param>
        /// <param name="closestIntersection">A reference to an unknown
        /// distance variable. If the patch is intersected, this value will
        /// be initialized to the distance along the specified ray where
        /// face intersection occurred, unless there was a previous
        /// intersection with a smaller distance.</param>
        /// <returns>
        /// 	<c>true</c> if the specified ray intersects with the triangular patch; otherwise, <c>false</c>.
        /// </returns>
        public static bool RayIntersectsPatch(ref Ray ray, ref Vector3 P1, ref Vector3 P2,
            ref Vector3 P3, ref float? closestIntersection)
        {
            // Same nearest-hit rule as the quad overload: closestIntersection is left unchanged on
            // a miss or on a farther hit.
            float? result;
            RayIntersectsTriangle(ref ray, ref P1, ref P2, ref P3, out result);

            if ((result != null) && (closestIntersection == null || result < closestIntersection))
            {
                closestIntersection = result;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if the specified ray intersects with the specified
        /// triangle.
        /// </summary>
        /// <param name="ray">A reference to the Ray used to test against.</param>
        /// <param name="vertex1">The triangle point 1.</param>
        /// <param name="vertex2">The triangle point 2.</param>
        /// <param name="vertex3">The triangle point 3.</param>
        /// <param name="result">Set to the distance along the specified ray where
        /// the intersection occurred, or null if the triangle is not intersected.</param>
        public static void RayIntersectsTriangle(ref Ray ray, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, out float? result)
        {
            // Compute vectors along two edges of the triangle.
            Vector3 edge1; Vector3.Subtract(ref vertex2,ref vertex1,out edge1);
            Vector3 edge2; 
            
            Vector3.Subtract(ref vertex3,ref vertex1,out edge2);
            
            // Compute the determinant.
            Vector3 directionCrossEdge2; Vector3.Cross(ref ray.Direction, ref edge2, out directionCrossEdge2);
            // det is the scalar triple product of edge1, the ray direction and edge2; its sign
            // flips with the winding order, and its magnitude shrinks as the ray turns parallel to
            // the plane.
            float det; Vector3.Dot(ref edge1, ref directionCrossEdge2, out det);

            // If the ray is parallel to the triangle plane, there is no collision.
            if (det > -1E-45f && det < float.Epsilon)
            {
                result = null;
                return;
            }

            // Dividing once here lets U, V and the distance each be scaled with a multiply.
            float inverseDet = 1.0f / det;

            // Calculate the U parameter of the intersection point.
            Vector3 distanceVector;
            Vector3.Subtract(ref ray.Position,ref vertex1,out distanceVector);
            
            float triangleU; Vector3.Dot(ref distanceVector, ref directionCrossEdge2, out triangleU);
            // U is the barycentric weight of vertex2; values outside 0..1 lie outside the edge1
            // span.
            triangleU *= inverseDet;

            // Make sure it is inside the triangle.
            if (triangleU < 0 || triangleU > 1)
            {
                result = null;
                return;
            }

            // Calculate the V parameter of the intersection point.
            Vector3 distanceCrossEdge1; Vector3.Cross(ref distanceVector, ref edge1, out distanceCrossEdge1);
            
            float triangleV; Vector3.Dot(ref ray.Direction, ref distanceCrossEdge1, out triangleV);
            triangleV *= inverseDet;

            // Make sure it is inside the triangle.
            if (triangleV < 0 || triangleU + triangleV > 1)
            {
                result = null;
                return;
            }

            // Compute the distance along the ray to the triangle.
            float rayDistance; Vector3.Dot(ref edge2, ref distanceCrossEdge1, out rayDistance);
            // The distance is in units of ray.Direction, so it equals world distance only when the
            // direction has length 1.
            rayDistance *= inverseDet;

            // Is the triangle behind the ray origin?
            if (rayDistance < 0)
            {
                result = null;
                return;
            }

            result = rayDistance;
        }
    }
}
