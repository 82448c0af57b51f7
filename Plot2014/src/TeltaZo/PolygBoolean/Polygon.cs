/*
 * Wraps a Polyg2d with at least three points, converting implicitly both ways, and computes its
 * bounding rectangle on first request and then reuses it.
 */
using System;
using System.Linq;
using PolyBoolCS;

namespace TeltaZo.PolygBoolean
{
    public class Polygon
    {
        Polyg2d polyg;
        DRect _box;
        public Polygon(Polyg2d polyg)
        {
            if (polyg.Count < 3) throw new Exception(Daltara.Common.Resx.ClipError2);
            this.polyg = polyg;
        }
        /// <summary>
        /// Because this goes through the constructor, converting a Polyg2d with fewer than three
        /// points throws.
        /// </summary>
        public static implicit operator Polygon(Polyg2d polyg)
        {
            return new Polygon(polyg);
        }
        public static implicit operator Polyg2d(Polygon polygon)
        {
            return polygon.polyg;
        }
        internal DRect box
        {
            get
            {
                if (_box == null)
                {
                    _box = new DRect(polyg);
                }
                return _box;
            }
        }
    }
}
