/*
 * Extends XNA Vector3 with a dot product over X and Y only.
 */
using Microsoft.Xna.Framework;
using System.Windows.Forms;
namespace ModelManagement.GeometryElementsOperations
{
    public static class MyExtensions
    {
        public static float ScalarProduct2D(this Vector3 pt, Vector3 pt2)
        {
            // Example: (1,2,9) and (3,4,5) give 3 + 8 = 11.
            return pt.X * pt2.X + pt.Y * pt2.Y;
        }

    }
}
