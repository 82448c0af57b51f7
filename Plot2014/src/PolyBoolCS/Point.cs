/*
 * Mutable point with double x and y; ToString passes both coordinates to DialogDesigner together
 * with a string from SolutionResolver key 4626.
 */
namespace PolyBoolCS
{
    public struct Point
    {
        public double x;
        public double y;

        /// <summary>
        /// Sets both coordinates directly; the parameterless default leaves both at zero.
        /// </summary>
        public Point(double x, double y) { this.x = x; this.y = y; }

        public override string ToString()
        {
            return Plot2014.DialogDesigner.ProcessPane(Plot2014.SolutionResolver.ProcessPane(4626), x, y);
        }
    }
}
