/*
 * Holds a group of elements as (key, element type) pairs in ElementKeys, plus child pairs, a
 * parent key and rank, and a boundary node count. CheckInElementKeys tests whether an element, or
 * its parent, belongs to the group. It remembers the last parent queried and its answer in static
 * fields that every instance shares; SetNone clears them. Clone makes a deep copy through a binary
 * serialization round trip, and CopyFrom copies public fields and then properties from another
 * group. The IConvertible members only allow conversion to Object, which returns the instance
 * itself; every other target throws InvalidCastException.
 */
using System.ComponentModel;
namespace Objects.Object
{
    using Objects.Template;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Reflection;
    using UtilityLibrary;
    using UtilityLibrary.Tipi;
    using System.IO;
    using TeltaZo;

    [Serializable]    
    [Serialize("HiStrA.Objects.GroupObjects")]
    public class GroupObjects : TemplateBase, ICloneable, IConvertible
    {
        // Fields
        private List<KeyElementTypePair> _elementKeys = new List<KeyElementTypePair>();
        private List<KeyElementTypePair> _childrenKeys = new List<KeyElementTypePair>();
        /// <summary>
        /// Together with ParentTypeEle and isInElementKeys, this caches the last parent searched
        /// and its result. Because the fields are static, the cache is shared by all instances and
        /// is read and written without locking.
        /// </summary>
        private static int ParentEleKey=0;
        private static ElementTypeEnum ParentTypeEle;
        private static bool isInElementKeys;
        /// <summary>
        /// CheckInElementKeys uses N as the group size. Zero means no lookup at all, a value up to
        /// SolverParallelismDegree means a sequential Contains, and a larger value means a parallel
        /// search. This class never assigns N.
        /// </summary>
        public int N;

        // Methods
        public bool FindElement(Element e)
        {
            // Both the key and the type must match, so two elements with equal keys but different
            // types are distinct.
            return this.ElementKeys.Any(o => o.Key == e.Key && o.Value == e.TypeElem);
        }

        public bool CheckInElementKeys(int Key, ElementTypeEnum TypeElement, int ParentKey, ElementTypeEnum ParentTypeElement, bool fastProcedure = true)
        {
            // Returns before touching the static cache, so a call on an empty group leaves the
            // previous cached answer in place.
            if (this.N == 0)
                return false;
            // The fast path needs fastProcedure, a parent type other than None, and a parent key
            // above zero. If the parent equals the last one seen, the cached answer is returned
            // without a search. For example, after element 5 with parent 10 is checked, element 6
            // with the same parent 10 gets element 5's answer.
            if(fastProcedure && ParentTypeElement!= UtilityLibrary.Tipi.ElementTypeEnum.None && ParentKey > 0)
            {
                if(ParentTypeEle == ParentTypeElement && ParentEleKey == ParentKey)
                {
                   return isInElementKeys;
                }
                // The new parent is recorded before the search; the search below stores its result
                // in isInElementKeys.
                ParentTypeEle = ParentTypeElement;
                ParentEleKey = ParentKey;
            }

            KeyElementTypePair par1 = new KeyElementTypePair(ParentKey, ParentTypeElement);
            KeyElementTypePair par2 = new KeyElementTypePair(Key, TypeElement);
            if (this.N > DefaultValues.SolverParallelismDegree)
            {
                isInElementKeys = false;
                // When a parent is given, this branch searches only the parent pair. The
                // sequential branch below also accepts a match on the element's own pair.
                if (ParentTypeElement != ElementTypeEnum.None)
                {
                    KeyElementTypePair ret = this.ElementKeys.AsParallel().WithDegreeOfParallelism(DefaultValues.SolverParallelismDegree).FirstOrDefault(x => x.Value == par1.Value && x.Key == par1.Key);
                    isInElementKeys=(par1.Key == ret.Key && par1.Value == ret.Value);
                }
                else
                {
                    KeyElementTypePair ret = this.ElementKeys.AsParallel().WithDegreeOfParallelism(DefaultValues.SolverParallelismDegree).FirstOrDefault(x => x.Value == par2.Value && x.Key == par2.Key);
                    isInElementKeys=(par2.Key == ret.Key && par2.Value == ret.Value);
                }
                    
            }
            else
            {
                // Contains relies on KeyElementTypePair equality. A parent of type None is never
                // searched, so only the element's own pair counts.
                isInElementKeys = ((ParentTypeElement != ElementTypeEnum.None && ElementKeys.Contains(par1)) || ElementKeys.Contains(par2));
            }
            return isInElementKeys;
        }
        public static void SetNone()
        {
            // A zero parent key can never match the fast path, which requires a key above zero, so
            // the next check always searches.
            ParentEleKey = 0;
            ParentTypeEle = ElementTypeEnum.None;
            isInElementKeys = false;
        }
        /// <summary>
        /// crea l'oggetto clone.
        /// NOTA:
        /// Nessuna referenza comune agli oggetti, quindi modifiche su di essi non modificano l'oggetto clonato
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            MemoryStream ms = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            // BinaryFormatter needs every object reachable from this instance to be serializable.
            // Static fields, including the lookup cache, are not part of the copy.
            bf.Serialize(ms, this);
            ms.Position = 0;
            object obj = bf.Deserialize(ms);
            ms.Close();
            return obj;            
        }

        public void CopyFrom(GroupObjects m)
        {
            // GetFields with no binding flags returns only public fields, such as N. Private
            // backing fields like the key lists are left to CopyPropertiesFrom. Fields come from
            // m's runtime type, and SetValue throws if this instance is not of a type that
            // declares them.
            foreach (FieldInfo targetPropInfo in m.GetType().GetFields())
            {
                if (targetPropInfo.Name == "Key")
                    continue;
                if (targetPropInfo.Name == "Name")
                    continue;

                targetPropInfo.SetValue(this, targetPropInfo.GetValue(m));
            }
            CopyPropertiesFrom(m, m.GetType());
        }

        public GroupObjects()
        {
          
        }

        public string GetGroupNameBradevia()
        {
            // For example, key 7 gives "grp7".
            return "grp" + this.Key.ToString();
        }

        public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public byte ToByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public char ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public double ToDouble(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public short ToInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public int ToInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public long ToInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public float ToSingle(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public string ToString(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Dispatch is on the target's TypeCode. Object returns this same instance, not a copy,
            // and every other listed code calls a member that throws.
            switch (Type.GetTypeCode(conversionType))
            {
                case TypeCode.Boolean:
                    return this.ToBoolean(null);

                case TypeCode.Byte:
                    return this.ToByte(null);

                case TypeCode.Char:
                    return this.ToChar(null);

                case TypeCode.DateTime:
                    return this.ToDateTime(null);

                case TypeCode.Decimal:
                    return this.ToDecimal(null);

                case TypeCode.Double:
                    return this.ToDouble(null);

                case TypeCode.Int16:
                    return this.ToInt16(null);

                case TypeCode.Int32:
                    return this.ToInt32(null);

                case TypeCode.Int64:
                    return this.ToInt64(null);

                case TypeCode.Object:
                    return this;

                case TypeCode.SByte:
                    return this.ToSByte(null);

                case TypeCode.Single:
                    return this.ToSingle(null);

                // Even the String target throws, because ToString(IFormatProvider) throws
                // InvalidCastException.
                case TypeCode.String:
                    return this.ToString(provider);

                case TypeCode.UInt16:
                    return this.ToUInt16(null);

                case TypeCode.UInt32:
                    return this.ToUInt32(null);

                case TypeCode.UInt64:
                    return this.ToUInt64(null);
            }
            // Reached for codes with no case, such as Empty and DBNull.
            throw new InvalidCastException(string.Format("Conversion to {0} is not supported.", conversionType.Name));
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        // Properties
        [SavedToDb("dbo.GroupObjectsElementKeys"), Browsable(false), IndexDb(true), SerializeList("ElementKeys", false, false, 0, "Pair", false, false)]
        public List<KeyElementTypePair> ElementKeys
        {
            get
            {
                return this._elementKeys;
            }
            set
            {
                this._elementKeys = value;
            }
        }

        [SavedToDb("dbo.GroupObjectsChildrenKeys"), Browsable(false), IndexDb(true), SerializeList("ChildrenKeys", false, false, 0, "Pair", false, false)]
        public List<KeyElementTypePair> ChildrenKeys
        {
            get
            {
                return this._childrenKeys;
            }
            set
            {
                this._childrenKeys = value;
            }
        }

        public int NumNodesBoundary
        {
            get;
            set;
        }

        public int ParentKey
        {
            get;
            set;
        }

        public int ParentRank
        {
            get;
            set;
        }
    }
}
