using UtilityLibrary.Tipi;

namespace Objects
{
    /// <summary>
    /// Initial values of the fields that the database reader fills: a row read without the
    /// column keeps this marker instead of zero. They are the model's "not set" values: no
    /// parent is ParentKey -1 with ParentTypeElement None (as copied elements get, see Quad.DoCopy and
    /// Slab), a key that is not chosen yet is -1 (ModelDesigner.TryAddQuad), and a float that is
    /// not set is -1.
    /// </summary>
    public static class Deserializer
    {
        public const int DefaultPropertyIntValue = -1;
        public const float DefaultPropertyFloatValue = -1f;
        public const ElementTypeEnum DefaultPropertyEnumValue = ElementTypeEnum.None;
    }
}
