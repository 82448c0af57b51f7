namespace Objects.Others
{
    using System;

    /// <summary>
    /// Pairs an element with a property name and a value of any type.
    /// </summary>
    [Serializable]
    public class CopyItem
    {
        public Objects.Element Element { get; set; }

        public string PropertyName { get; set; }

        public object Value { get; set; }
    }
}
