/*
 * Declares an internal class holding no state, with only an empty constructor.
 */
namespace ModelLibrary.Wizard.Bridge.Graphic2DObjects
{
    class Polygons
    {
        public Polygons()
        {
        }
    }
}
