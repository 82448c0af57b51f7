using TeltaZo;
using System;
using UtilityLibrary.Tipi;

namespace UtilityLibrary
{
    /// <summary>
    /// Pairs an integer key with an element type so the mapping can be persisted through the
    /// Serialize attribute.
    /// </summary>
    [Serializable]
    public class KeyElementTypePair
    {
        /// <summary>
        /// Parameterless constructor kept so the serializer can create an empty instance before
        /// filling the properties.
        /// </summary>
        public KeyElementTypePair()
        {
        }

        public KeyElementTypePair(int Key, ElementTypeEnum Value)
        {
            this.Key = Key;
            this.Value = Value;
        }

        [Serialize]
        public int Key { get; set; }

        [Serialize]
        public ElementTypeEnum Value { get; set; }

        // Two pairs of the same key and type are the same element (the mesher and the groups look pairs up by value).
        public override bool Equals(object obj) => obj is KeyElementTypePair other && other.Key == Key && other.Value == Value;

        public override int GetHashCode() => Key * 397 ^ (int)Value;
    }
}
