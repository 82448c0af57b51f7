using Microsoft.Xna.Framework;

namespace ModelManagement.ComputationalElementsOperations
{
    /// <summary>
    /// This class has the operations used frequently in the Computational Elements libraries
    /// </summary>
    public static class IntrinsicOperations
    {
        /// <summary> 
        /// This method maps each 2D natural coordinate point onto a quadilateral (e.g. four nodded rectangular)  
        /// element with given vertices
        /// </summary>
        /// <param name="points2D"> The input natural coordinates</param>
        /// <param name="Vertex3D"> The 3D coordinates of four vertices of the four nodded quadilateral element </param>
        /// <returns>The mapped coordinates of all input points</returns>
        public static Vector3[] GetNaturalCoordinate(Vector2[] points2D,Vector3[] Vertex3D)
        {           
             // Output keeps input order and length; an empty input gives an empty array. Vertex3D
             // must hold at least four entries, ordered counter-clockwise from the (-1,-1) corner.
             Vector3[] outpoints=new Vector3[points2D.Length];                  
             float xInput, yInput;            
            for (int i = 0; i < points2D.Length; i++)
            {
                xInput = points2D[i].X;
                yInput = points2D[i].Y;
                // Bilinear shape functions N = (1±x)(1±y)/4; the four weights sum to 1 for any x,
                // y, so a point outside [-1,1] extrapolates rather than clamps.
                outpoints[i] = Vertex3D[0] * (1 - xInput) * (1 - yInput) / 4 + Vertex3D[1] * (1 + xInput) * (1 - yInput) / 4 +
                               Vertex3D[2] * (1 + xInput) * (1 + yInput) / 4 + Vertex3D[3] * (1 - xInput) * (1 + yInput) / 4;
            }
             return outpoints;
        }
        /// <summary>
        /// Single-point form of the array overload, using the same vertex order and formula.
        /// </summary>
        public static Vector3 GetNaturalCoordinate(Vector2 points2D, Vector3[] Vertex3D)
        {                       
            float xInput = points2D.X;
            float yInput = points2D.Y;
            // Example: (0,0) gives each vertex weight 1/4, the centroid; (1,-1) gives weight 1 to
            // Vertex3D[1] and 0 to the others.
            return Vertex3D[0] * (1 - xInput) * (1 - yInput) / 4 + Vertex3D[1] * (1 + xInput) * (1 - yInput) / 4 +
                           Vertex3D[2] * (1 + xInput) * (1 + yInput) / 4 + Vertex3D[3] * (1 - xInput) * (1 + yInput) / 4;           
        }
        /// <summary>
        /// 2D counterpart: the same weights applied to planar vertices, so the result stays in the
        /// element's plane.
        /// </summary>
        public static Vector2[] GetNaturalCoordinate(Vector2[] points,Vector2[] Vertex)
        {
            Vector2[] outpoints = new Vector2[points.Length];
            float xInput, yInput;
            for (int i = 0; i < points.Length; i++)
            {
                xInput = points[i].X;
                yInput = points[i].Y;
                outpoints[i] = Vertex[0] * (1 - xInput) * (1 - yInput) / 4 + Vertex[1] * (1 + xInput) * (1 - yInput) / 4 +
                               Vertex[2] * (1 + xInput) * (1 + yInput) / 4 + Vertex[3] * (1 - xInput) * (1 + yInput) / 4;
            }
            return outpoints;
        }
           /// <summary>
           /// Single-point 2D form; keep the formula in step with the other three overloads.
           /// </summary>
           public static Vector2 GetNaturalCoordinate(Vector2 point, Vector2[] Vertex)
        {
            float xInput = point.X;
            float yInput = point.Y;
            return Vertex[0] * (1 - xInput) * (1 - yInput) / 4 + Vertex[1] * (1 + xInput) * (1 - yInput) / 4 +
                           Vertex[2] * (1 + xInput) * (1 + yInput) / 4 + Vertex[3] * (1 - xInput) * (1 + yInput) / 4;
        }
    }
}
