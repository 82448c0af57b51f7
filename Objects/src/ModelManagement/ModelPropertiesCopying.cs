using Objects;
using Objects.Others;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Tipi;

namespace ModelManagement
{
    public static class ModelPropertiesCopying
    {
        /// <summary>
        /// The copied properties, by the property name that Copy and Paste pass on.
        /// </summary>
        public enum CopyItemTypes { Normal }
        /// <summary>
        /// This is shared static state, so every caller sees the same pending value.
        /// </summary>
        public static List<CopyItem> ListCopy = new List<CopyItem>();
        public static void Clear()
        {
            ListCopy.Clear();
        }
        public static void Copy(Element el, string propertyName, object Value)
        {
            // The list is emptied first, so it holds at most one item and Copy keeps only the
            // latest value.
            Clear();
            if (ListCopy.Where(x => x.Element.TypeElem == el.TypeElem).Count() == 0)
            {
                CopyItem copyItem = new CopyItem()
                {
                    Element = el,
                    PropertyName = propertyName,
                    Value = Value
                };
                ListCopy.Add(copyItem);
            }
        }
        public static void Paste(Dictionary<int, Element> collection, ElementTypeEnum TypeElem, string propertyName, string Optional = "")
        {
            if(ListCopy.Count() > 0)
            {
                foreach (Element element in collection.Values)
                {
                    IEnumerable<CopyItem> items = ListCopy.Where(x => x.Element.TypeElem == TypeElem && x.PropertyName == propertyName);
                    if (items.Count() > 0)
                    {
                        var item = items.First();
                        // The target property is looked up by name plus the Optional suffix. If an
                        // element lacks that property, it is skipped. The value is set on every
                        // element in the collection that has the property, whatever its own type.
                        var property = element.GetType().GetProperty(propertyName + Optional);
                        if (property != null)
                        {
                            property.SetValue(element, item.Value, null);
                        }
                    }
                }
            }
            // The list is emptied even when nothing matched, so a copied value can be pasted only
            // once.
            ListCopy.Clear();
        }
        public static bool HasOneElementInCopyList(ElementTypeEnum typeElem, string propertyName)
        {
            bool result = false;
            if (ListCopy.Count() > 0 && ListCopy.Where(x => x.Element.TypeElem == typeElem && x.PropertyName == propertyName).Count() > 0)
            {
                result = true;
            }
            return result;
        }

    }
}
