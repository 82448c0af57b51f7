using System.Collections.Generic;
using Plot2014;
using TeltaZo;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using Point3d = TeltaZo.Point3d;

namespace UtilityLibrary
{
    public static class Extensions
    {
        /// <summary>
        /// Output is X, Y and Z, each in the current length unit with 2 decimals, separated by ";
        /// ". Only Z passes true as the flag argument.
        /// </summary>
        public static string Print(this Microsoft.Xna.Framework.Vector3 p)
        {
            return
                $"{UnitsManagement.ConvertFromBaseToString(p.X, DimensionalFigureEnum.Len, false, 2)}; " +
                $"{UnitsManagement.ConvertFromBaseToString(p.Y, DimensionalFigureEnum.Len, false, 2)}; " +
                $"{UnitsManagement.ConvertFromBaseToString(p.Z, DimensionalFigureEnum.Len, true, 2)}";
        }

        public static TeltaZo.Point3d ToPlot(this Microsoft.Xna.Framework.Vector3 p)
        {
            // Conversion to the plotting library's point widens float to double, so no precision
            // is lost.
            return new TeltaZo.Point3d(p.X, p.Y, p.Z);
        }

        public static Microsoft.Xna.Framework.Vector3 ToXNA(this TeltaZo.Point3d p)
        {
            // The cast to object makes this a reference null check, bypassing any == overload on
            // Point3d. A null point maps to the zero vector.
            return (object)p == null ? default : new Microsoft.Xna.Framework.Vector3((float)p.x, (float)p.y, (float)p.z);
        }

        public static TeltaZo.Point2d ToPlot(this Microsoft.Xna.Framework.Vector2 p)
        {
            return new TeltaZo.Point2d(p.X, p.Y);
        }

        public static Microsoft.Xna.Framework.Vector2 ToXNA(this TeltaZo.Point2d p)
        {
            // Narrowing double to float loses precision, and values beyond float range become
            // infinity.
            return p == null ? default : new Microsoft.Xna.Framework.Vector2((float)p.x, (float)p.y);
        }

        /// <summary>Changes the value of a Vector3 to the corrisponding unit vector.</summary>
        /// <param name="p">The Vector3 that will be changed.</param>
        /// <param name="i">An integer: if <c>i</c> is 0 then <c>p</c> will be <c>UnitX</c>, <para/>
        /// if <c>i</c> is 1 then <c>p</c> will be <c>UnitY</c>, <para/>
        /// if <c>i</c> is 3 then <c>p</c> will be <c>UnitZ</c>, <para/>
        /// in all other cases <c>p</c> will not be changed.</param>
        public static void SetDir(this ref Microsoft.Xna.Framework.Vector3 p, int i)
        {
            switch (i)
            {
                case 0: p = Microsoft.Xna.Framework.Vector3.UnitX; break;
                case 1: p = Microsoft.Xna.Framework.Vector3.UnitY; break;
                case 2: break;
                case 3: p = Microsoft.Xna.Framework.Vector3.UnitZ; break;
                default: break;
            }
        }

        /// <summary>True when the vector lies along one of the global axes (the other two components are zero).</summary>
        public static bool IsRectangular(this Microsoft.Xna.Framework.Vector3 v)
        {
            int zeros = (MathUti.IsZero(v.X) ? 1 : 0) + (MathUti.IsZero(v.Y) ? 1 : 0) + (MathUti.IsZero(v.Z) ? 1 : 0);
            return zeros == 2;
        }

        /// <summary>
        /// Add a new key-value pair if doesn't exist yet
        /// </summary>
        public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> d, TKey key, TValue value)
        {
            // An existing key keeps its current value and is not overwritten.
            if (d.ContainsKey(key))
                return false;
            d.Add(key, value);
            return true;
        }

        /// <summary>
        /// Remove key-value pair if the key exists
        /// </summary>
        public static bool TryRemove<TKey, TValue>(this Dictionary<TKey, TValue> d, TKey key, out TValue value)
        {
            // Value stays default when the key is absent, so callers must check the return value.
            value = default;
            if (!d.ContainsKey(key))
                return false;
            value = d[key];
            d.Remove(key);
            return true;
        }

        /// <summary>
        /// Add or update a new key-value pair 
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> d, TKey key, TValue value)
        {
            // The indexer adds the key when absent and replaces the value when present.
            d[key] = value;
        }
    }
}
