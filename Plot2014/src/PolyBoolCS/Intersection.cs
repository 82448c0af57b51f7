/*
 * Value type pairing a Point with two float fields; Empty equals the all-default instance.
 */
namespace PolyBoolCS
{
    public struct Intersection
    {
        public static readonly Intersection Empty = new Intersection();
        public Point pt;
        public float alongA;
        public float alongB;
    }
}
