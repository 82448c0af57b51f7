/*
 * Defines a template for dynamic load functions, with three direction slots and a list of
 * LoadDynamicFunctionItem values, persisted to dbo.LoadDynamicFunction and its item table. The
 * constructor fills the slots with X, Y and Z and sets the template's PurposeType, and the two
 * GetDir overloads map between a slot index and its direction. IConvertible is implemented so that
 * only a conversion whose target has TypeCode Object succeeds, returning the instance itself.
 * Every other conversion throws InvalidCastException. Clone makes a deep copy through a
 * BinaryFormatter round trip.
 */
using EventLoggerAndDebug;
using Objects.Loads;
using System;

using UtilityLibrary.Tipi;

namespace Objects.Loads
{
    /// <summary>
    /// Oggetto Template per creare combinazioni di carico funzioni dinamiche (Time History o PushOver DInamico)
    /// </summary>
    [System.Serializable]
    [TeltaZo.Serialize("HiStrA.Objects.LoadDynamicFunction", null, true)]
    public class LoadDynamicFunction : Objects.Template.TemplateBase, ICloneable, IConvertible
    {
        /// <summary>
        /// Object, since the type is not one of the primitive or string types.
        /// </summary>
        public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        /// <summary>
        /// This and the other To methods ignore the provider and always throw, which is how ToType
        /// refuses every non-Object target.
        /// </summary>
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

        public sbyte ToSByte(IFormatProvider provider)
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

        public float ToSingle(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public double ToDouble(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public string ToString(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        /// <summary>
        /// Conversione verso il tipo richiesto: solo Object restituisce l'istanza stessa
        /// </summary>
        /// <param name="conversionType"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Type.GetTypeCode gives Object for any class other than string and DBNull. A request
            // for any such class, related or not, therefore returns this same instance.
            switch (Type.GetTypeCode(conversionType))
            {
                case TypeCode.Boolean: return ToBoolean(null);
                case TypeCode.Byte: return ToByte(null);
                case TypeCode.Char: return ToChar(null);
                case TypeCode.DateTime: return ToDateTime(null);
                case TypeCode.Decimal: return ToDecimal(null);
                case TypeCode.Double: return ToDouble(null);
                case TypeCode.Int16: return ToInt16(null);
                case TypeCode.Int32: return ToInt32(null);
                case TypeCode.Int64: return ToInt64(null);
                case TypeCode.Object: return this;
                case TypeCode.SByte: return ToSByte(null);
                case TypeCode.Single: return ToSingle(null);
                // The String case still throws, as ToString(IFormatProvider) does; the
                // parameterless ToString is unaffected.
                case TypeCode.String: return ToString(provider);
                case TypeCode.UInt16: return ToUInt16(null);
                case TypeCode.UInt32: return ToUInt32(null);
                case TypeCode.UInt64: return ToUInt64(null);
                default:
                    // Reached by TypeCode values with no case above, such as DBNull. The message
                    // names the requested type.
                    throw new InvalidCastException(string.Format("Conversion to {0} is not supported.", conversionType.Name));
            }
        }

        /// <summary>
        /// Prima direzione
        /// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadDynamicFunction")]
        [UtilityLibrary.Tipi.DefaultVal(0)]
        [TeltaZo.Serialize("DirValue1", null, true)]
        public int DirValue1 { get; set; }

        /// <summary>
        /// Seconda direzione
        /// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadDynamicFunction")]
        [UtilityLibrary.Tipi.DefaultVal(1)]
        [TeltaZo.Serialize("DirValue2", null, true)]
        public int DirValue2 { get; set; }

        /// <summary>
        /// Terza direzione
        /// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadDynamicFunction")]
        [UtilityLibrary.Tipi.DefaultVal(2)]
        [TeltaZo.Serialize("DirValue3", null, true)]
        public int DirValue3 { get; set; }

        /// <summary>
        /// lista di funzioni
        /// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.LoadDynamicFunctionItem")]

        [TeltaZo.SerializeList("Values", false, false, 0, "Value", false, false)]
        public System.Collections.Generic.List<LoadDynamicFunctionItem> Values = new System.Collections.Generic.List<LoadDynamicFunctionItem>();

        /// <summary>
        /// Costruttore
        /// </summary>
        public LoadDynamicFunction()
            : base()
        {
            // Slots 0, 1 and 2 start as X, Y and Z, so GetDir(0), GetDir(1) and GetDir(2) give
            // "x", "y" and "z" until changed.
            DirValue1 = (int)DirectionEnum.X;
            DirValue2 = (int)DirectionEnum.Y;
            DirValue3 = (int)DirectionEnum.Z;
            // PurposeType is a base member; setting it here tags every new instance as a dynamic
            // function template.
            PurposeType = PurposeTypeEnum.LoadDynamicFunction;
        }
        /// <summary>
        /// Restituisce la direzione in cui è stato eseguito il time History
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public string GetDir(int i)
        {
            // The slots are read as an array indexed by i, so only 0, 1 and 2 are valid, and any
            // other i throws IndexOutOfRangeException. A slot holding a value other than X, Y or Z
            // gives an empty string.
            switch (new int[] { DirValue1, DirValue2, DirValue3 }[i])
            {
                case ((int)DirectionEnum.X): return "x";
                case ((int)DirectionEnum.Y): return "y";
                case ((int)DirectionEnum.Z): return "z";
                default: return "";
            }
        }

        /// <summary>
        /// Funzione per clonare
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            // Rewinds after serializing so Deserialize reads from the start. The result is a
            // separate object graph that the caller casts back to LoadDynamicFunction.
            formatter.Serialize(stream, this);
            stream.Position = 0;
            object result = formatter.Deserialize(stream);
            stream.Close();
            return result;
        }

        /// <summary>
        /// Reverse of GetDir(int). Returns the slot holding the direction, the first match if two
        /// slots share it, and -1 if none does. Example: DirValue1 = y and DirValue2 = x give
        /// GetDir(DirectionEnum.X) = 1 and GetDir(1) = "x".
        /// </summary>
        public int GetDir(DirectionEnum directionEnum)
        {
            if (DirValue1 == (int)directionEnum)
                return 0;
            if (DirValue2 == (int)directionEnum)
                return 1;
            if (DirValue3 == (int)directionEnum)
                return 2;
            return -1;
        }
    }
}
