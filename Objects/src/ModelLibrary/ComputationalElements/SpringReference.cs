/*
 * Holds the keys that tie a spring and a steel bar to a parent element, plus a float X.
 */
using UtilityLibrary.Tipi;

namespace ModelLibrary.ComputationalElements
{
    public class SpringReference
    {
        public int ParentKey { get; set; }
        public ElementTypeEnum ParentType { get; set; }

        public int SpringKey { get; set; }
        public int SteelBarKey { get; set; }

        public float X { get; set; }
    }

}
