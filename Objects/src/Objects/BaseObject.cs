using MatrixManager;
using Microsoft.Xna.Framework;
using ModelLibrary;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Objects.Object;

namespace Objects
{
    /// <summary>
    /// Classe base degli oggetti
    /// Astratta
    /// Serializzabile
    /// Interfacce: IConvertible    
    /// </summary>
    [Serializable]
    public abstract partial class BaseObject : IConvertible
    {

        /// <summary>
        /// Changed Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ChangedEventHandler(object sender, BaseObjectEventArgs e);

        //definisco l'evento
        public event BaseObject.ChangedEventHandler Changed;

        /// <summary>
        /// Virtual func raise Changed Event 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnChanged(BaseObjectEventArgs e)
        {
            // se ci sono iscritti, lancio l'evento
            if (Changed != null)
            {
                // Raised synchronously on the caller's thread. Subscribers run before OnChanged
                // returns.
                Changed(this, e);
            }
        }

        public delegate void NameChangedEventHandler(object sender, BaseObjectEventArgs e);

        //definisco l'evento
        public event BaseObject.NameChangedEventHandler NameChanged;

        /// <summary>
        /// Virtual func raise NameChanged Event 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnNameChanged(BaseObjectEventArgs e)
        {
            // se ci sono iscritti, lancio l'evento
            if (NameChanged != null)
            {
                NameChanged(this, e);
            }
        }

        public delegate void RedrawEventHandler(object sender, EventArgs e);

        //definisco l'evento
        public event BaseObject.RedrawEventHandler Redraw;

        /// <summary>
        /// Virtual func raise Redraw Event 
        /// </summary>
        public virtual void OnRedraw()
        {
            // se ci sono iscritti, lancio l'evento
            if (Redraw != null)
            {
                // Plain notification with EventArgs.Empty, so handlers get no detail about what
                // changed.
                Redraw(this, EventArgs.Empty);
            }
        }

        [Name("DynamicProperties")]
        public PropertyDescriptorCollection DynamicProperties
        {
            get
            {
                return this._DynamicProperties;
            }
            set
            {
                this._DynamicProperties = value;
            }
        }

        /// <summary>
        /// Hidden from the property grid. The key is exposed to users only through Name.
        /// </summary>
        [Browsable(false)]
        [Description("Object's key")]
        [SavedToDb("BaseObjectKey")]
        [IndexDb(true)]
        [Serialize("Key", (object)null, ignore: true)]
        public virtual int Key
        {
            get
            {
                return this._key;
            }
            set
            {
                // Setting the key also renames the object unless the current name already parses
                // as an integer. A non-numeric or null name becomes the key text, for example
                // "12".
                this._key = value;
                if (!(int.TryParse(this._name, out int _)))
                    this._name = this._key.ToString();
            }
        }
        [Category("Common")]
        [DisplayName("Name")]
        [Description("Object's name")]
        [Browsable(true)]
        [ReadOnly(true)]
        public virtual string Name
        {
            get
            {
                // The shown name is always the key text. The stored _name is not read here, and
                // the setter discards values.
                return this._key.ToString();
            }
            set
            {
            }
        }

        [Browsable(false)]
        [Name("TypeElem")]
        public ElementTypeEnum TypeElem
        {
            get
            {
                return this._typeElem;
            }
            set
            {
                this._typeElem = value;
            }
        }

        int _key;
        [Serialize("Name", (object)null, ignore: true)]
        string _name;

        ElementTypeEnum _typeElem;

        [NonSerialized]
        PropertyDescriptorCollection _DynamicProperties;

        /// <summary>
        /// Constant false, and not referenced in this class.
        /// </summary>
        const bool offusca = false;

        #region implementazioni interfacce
        public virtual TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }
        public virtual bool ToBoolean(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual byte ToByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual char ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual sbyte ToSByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual short ToInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual int ToInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual long ToInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual ushort ToUInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual uint ToUInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual ulong ToUInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual float ToSingle(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual double ToDouble(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual decimal ToDecimal(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual DateTime ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public virtual string ToString(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        /// <summary>
        /// The IConvertible entry point. TypeCode.Object returns the instance itself, and every
        /// other supported code delegates to the matching To method, which throws
        /// InvalidCastException unless a subclass overrides it.
        /// </summary>
        public virtual object ToType(Type conversionType, IFormatProvider provider)
        {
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
                // Only String forwards the caller's provider. The other branches pass null.
                case TypeCode.String: return ToString(provider);
                case TypeCode.UInt16: return ToUInt16(null);
                case TypeCode.UInt32: return ToUInt32(null);
                case TypeCode.UInt64: return ToUInt64(null);
                default: throw new InvalidCastException(String.Format("Conversion to {0} is not supported.", conversionType.Name));
            }
        }
        #endregion implementazioni interfacce

        public void InitBaseObject(ElementTypeEnum TypeElement)
        {
            // Resets the key to 0 without touching the name, and sets the element type.
            _key = 0;
            _typeElem=TypeElement;
        }

        /// <summary>
        /// Reafresh the property grid if property sender has attribute
        /// </summary>
        public virtual void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            // With false, nothing is raised, so listeners such as a property grid will not
            // refresh.
            if (raisesTheEvent)
            {
                BaseObjectEventArgs bea = new BaseObjectEventArgs();
                bea.Sender = this;
                bea.Value = null;
                OnChanged(bea);
            }
        }

        /// <summary>
        /// Set Attribute Browsable in the class infos and descriptors.
        /// </summary>
        /// <param name="PropertyName">Property Name.</param>
        /// <param name="value">Visibility boolean Yes or No.</param>
        public void SetBrowsableAttribute(string PropertyName, bool value)
        {
            // The change is made on the type's shared descriptor, so it affects every instance of
            // this runtime type, not just this one.
            BaseObject.SetBrowsableAttribute(this.GetType(), PropertyName, value);
        }

        private void CreateIstanceOfDynamicProperty()
        {
            if (DynamicProperties == null)
            {
                // Created lazily and empty. The field is non-serialized, so it is null again after
                // deserialization until a dynamic property is added or cleared.
                DynamicProperties = new PropertyDescriptorCollection(new PropertyDescriptor[0], false);
            }
        }

        /// <summary>
        /// Aggiunge una proprietà 
        /// </summary>
        /// <param name="PropertyName"></param>
        /// <param name="PropertyType"></param>
        /// <param name="attr"></param>
        public void AddDynamicProperty(string PropertyName, System.Type PropertyType, params System.Attribute[] attr)
        {
            CreateIstanceOfDynamicProperty();
            BaseObject.AddDynamicProperty(this.DynamicProperties, this.GetType(), PropertyName, PropertyType, attr);
        }
        public void ClearDynamicProperty()
        {
            CreateIstanceOfDynamicProperty();
            this.DynamicProperties.Clear();
        }

        /// <summary>
        /// Set Attribute DisplayName in the class infos and descriptors.
        /// </summary>
        /// <param name="PropertyName">Property Name.</param>
        /// <param name="value">Attribute value.</param>
        public void SetDisplayNameAttribute(string PropertyName, string value)
        {
            BaseObject.SetDisplayNameAttribute(this.GetType(), PropertyName, value);
        }

        /// <summary>
        /// Set Attribute Description in the class infos and descriptors.
        /// </summary>
        /// <param name="PropertyName">Property Name.</param>
        /// <param name="value">Description string value.</param>
        public void SetDescriptionAttribute(string PropertyName, string value)
        {
            BaseObject.SetDescriptionAttribute(this.GetType(), PropertyName, value);
        }

        /// <summary>
        /// Set Attribute ReadOnly in the class infos and descriptors.
        /// </summary>
        /// <param name="PropertyName">Property Name.</param>
        /// <param name="value">Attribute value.</param>
        public void SetReadOnlyAttribute(string PropertyName, bool value)
        {
            BaseObject.SetReadOnlyAttribute(this.GetType(), PropertyName, value);
        }



        /// <summary>
        /// Set Attribute visible
        /// </summary>
        /// <param name="type">type of class</param>
        /// <param name="PropertyName">property name</param>
        /// <param name="value">the value</param>
        public static void SetBrowsableAttribute(System.Type type, string PropertyName, bool value)
        {
            // The property must exist on the type. Otherwise the descriptor is null and this line
            // throws NullReferenceException.
            System.ComponentModel.BrowsableAttribute battr = (System.ComponentModel.BrowsableAttribute)(GetPropertyDescriptor(type, PropertyName).Attributes[typeof(System.ComponentModel.BrowsableAttribute)]);
            // Writes the attribute's private field by reflection (named "browsable" on .NET, a
            // backing field under Mono), because the public property is read-only. The attribute instance is cached per type by TypeDescriptor, so the new
            // value is seen by all instances and later lookups.
            (battr.GetType().GetField("browsable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? battr.GetType().GetField("<Browsable>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)).SetValue(battr, value);
        }

        /// <summary>
        /// Aggiunge la property
        /// </summary>
        /// <param name="DynamicProperties"></param>
        /// <param name="type"></param>
        /// <param name="PropertyName"></param>
        /// <param name="PropertyType"></param>
        /// <param name="attr"></param>
        public static void AddDynamicProperty(PropertyDescriptorCollection DynamicProperties, System.Type type, string PropertyName, System.Type PropertyType, params System.Attribute[] attr)
        {
            // The descriptor is built from the owner type, name, value type and attributes. It is
            // appended without checking for an existing property of the same name.
            CustomPropertyDescriptor descriptor = new CustomPropertyDescriptor(type, PropertyName, PropertyType, attr);
            DynamicProperties.Add(descriptor);
        }
        /// <summary>
        /// Set the attribute DisplayName.
        /// </summary>
        /// <param name="type">Metatype of the object.</param>
        /// <param name="PropertyName">Property name.</param>
        /// <param name="value">New value.</param>
        public static void SetDisplayNameAttribute(System.Type type, string PropertyName, string value)
        {
            System.ComponentModel.DisplayNameAttribute DisplayName = (System.ComponentModel.DisplayNameAttribute)(GetPropertyDescriptor(type, PropertyName).Attributes[typeof(System.ComponentModel.DisplayNameAttribute)]);
            // Same reflection technique as the Browsable setter, on the private display-name
            // field. It throws if the property or field is not found.
            (DisplayName.GetType().GetField("_displayName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? DisplayName.GetType().GetField("<DisplayNameValue>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)).SetValue(DisplayName, value);
        }

        /// <summary>
        /// Set the attribute Description.
        /// </summary>
        /// <param name="type">Metatype of the object.</param>
        /// <param name="PropertyName">Property name.</param>
        /// <param name="value">New value.</param>
        public static void SetDescriptionAttribute(System.Type type, string PropertyName, string value)
        {
            System.ComponentModel.DescriptionAttribute Description = (System.ComponentModel.DescriptionAttribute)(GetPropertyDescriptor(type, PropertyName).Attributes[typeof(System.ComponentModel.DescriptionAttribute)]);
            // Same technique on the private description field, with the same type-wide effect.
            (Description.GetType().GetField("description", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? Description.GetType().GetField("<DescriptionValue>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)).SetValue(Description, value);
        }

        /// <summary>
        /// Set the Attribute Validate
        /// </summary>
        /// <param name="PropertyName">property name</param>
        public void SetValidateAttribute(string PropertyName, ValidationTypeEnum ValidationType, float MinValue = 0, float MaxValue = 1)
        {
            // MinValue and MaxValue default to the 0 to 1 range when not given.
            BaseObject.SetValidateAttribute(this.GetType(), PropertyName, ValidationType, MinValue, MaxValue);
        }

        public static void SetValidateAttribute(System.Type type, string PropertyName, ValidationTypeEnum ValidationType, float MinValue, float MaxValue)
        {
            ValidationAttribute ValidationAttr = (ValidationAttribute)(GetPropertyDescriptor(type, PropertyName).Attributes[typeof(ValidationAttribute)]);
            // Like the Dimension setter: the fields are public, and the property must carry the
            // attribute, or the cast result is null and this line throws.
            ValidationAttr.ValidationType = ValidationType;
            ValidationAttr.MinValue = MinValue;
            ValidationAttr.MaxValue = MaxValue;
        }

        /// <summary>
        /// Set the Attribute Dimension
        /// </summary>
        /// <param name="PropertyName">property name</param>
        public void SetDimensionAttribute(string PropertyName, DimensionalFigureEnum DimensionalFigure)
        {
            BaseObject.SetDimensionAttribute(this.GetType(), PropertyName, DimensionalFigure);
        }

        public static void SetDimensionAttribute(System.Type type, string PropertyName, DimensionalFigureEnum DimensionalFigure)
        {
            DimensionAttribute DimensionAttr=(DimensionAttribute) (GetPropertyDescriptor(type, PropertyName).Attributes[typeof(DimensionAttribute)]);
            // DimensionAttribute exposes a settable member, so no reflection is needed. The
            // property must carry the attribute, or the cast result is null and this line throws.
            DimensionAttr.DimensionFigure = DimensionalFigure;
        }


        public static void SetReadOnlyAttribute(System.Type type, string PropertyName, bool value)
        {
            System.ComponentModel.ReadOnlyAttribute isReadOnly = (System.ComponentModel.ReadOnlyAttribute)(GetPropertyDescriptor(type, PropertyName).Attributes[typeof(System.ComponentModel.ReadOnlyAttribute)]);
            // Same reflection technique on the private read-only flag. It changes whether the grid
            // lets users edit this property on every object of the type.
            (isReadOnly.GetType().GetField("isReadOnly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? isReadOnly.GetType().GetField("<IsReadOnly>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)).SetValue(isReadOnly, value);
        }

        private static System.Collections.Generic.HashSet<System.Type> descriptors = new System.Collections.Generic.HashSet<System.Type>();
        private static System.Collections.Generic.HashSet<System.Type> infos = new System.Collections.Generic.HashSet<System.Type>();

        /// <summary>
        /// Does nothing here. Subclasses override it to detach from the collections and optionally
        /// record an undo step.
        /// </summary>
        public virtual void Delete(Collections collections, UndoElement undoEl = null) { }
        /// <summary>
        /// Clona l'oggetto
        /// </summary>
        /// <returns></returns>
        public virtual BaseObject Clone()
        {
            // Deep copy through CopyFrom. The result has the same runtime type and needs a public
            // parameterless constructor.
            return CopyFrom(this) as BaseObject;
        }

        /// <summary>
        /// Copia iterativa dell'oggetto passato come parametro
        /// </summary>
        /// <param name="oldObj">Oggetto da copiare</param>
        /// <returns>Oggetto clonato</returns>
        public static object CopyFrom(object oldObj, object newObj = null)
        {
            // A null source returns the target unchanged, which is null when no target was passed.
            if (oldObj == null)
            {
                return newObj;
            }

            // Arrays of known element types are copied element by element into a new array, or
            // into the given target when its length matches.
            if (oldObj is bool[])
            {
                bool[] oldArray = (oldObj as bool[]);
                bool[] newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo bool[] per il parametro in uscita
                    newArray = new bool[oldArray.Length];
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as bool[]);
                    if (newArray.Length != oldArray.Length)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        Array.Resize(ref newArray, oldArray.Length);
                    }
                }
                for (int i = 0; i < oldArray.Length; i++)
                {
                    newArray[i] = oldArray[i];
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }
            else if (oldObj is int[])
            {
                int[] oldArray = (oldObj as int[]);
                int[] newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo int[] per il parametro in uscita
                    newArray = new int[oldArray.Length];
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as int[]);
                    if (newArray.Length != oldArray.Length)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        Array.Resize(ref newArray, oldArray.Length);
                    }
                }
                for (int i = 0; i < oldArray.Length; i++)
                {
                    newArray[i] = oldArray[i];
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }
            else if (oldObj is float[])
            {
                float[] oldArray = (oldObj as float[]);
                float[] newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo float[] per il parametro in uscita
                    newArray = new float[oldArray.Length];
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as float[]);
                    if (newArray.Length != oldArray.Length)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        Array.Resize(ref newArray, oldArray.Length);
                    }
                }
                for (int i = 0; i < oldArray.Length; i++)
                {
                    newArray[i] = oldArray[i];
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }
            else if (oldObj is double[])
            {
                double[] oldArray = (oldObj as double[]);
                double[] newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo double[] per il parametro in uscita
                    newArray = new double[oldArray.Length];
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as double[]);
                    if (newArray.Length != oldArray.Length)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        Array.Resize(ref newArray, oldArray.Length);
                    }
                }
                for (int i = 0; i < oldArray.Length; i++)
                {
                    newArray[i] = oldArray[i];
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }
            else if (oldObj is Vector2[])
            {
                Vector2[] oldArray = (oldObj as Vector2[]);
                Vector2[] newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo Vector2[] per il parametro in uscita
                    newArray = new Vector2[oldArray.Length];
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as Vector2[]);
                    if (newArray.Length != oldArray.Length)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        Array.Resize(ref newArray, oldArray.Length);
                    }
                }
                for (int i = 0; i < oldArray.Length; i++)
                {
                    // Each element is rebuilt from its components so no element is shared with the
                    // source.
                    newArray[i] = new Vector2(oldArray[i].X, oldArray[i].Y);
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }
            else if (oldObj is Vector2)
            {
                // Il caso con tipi semplici come Vector viene elegantemente risolto da C#
                Vector2 vec = (Vector2)oldObj;
                newObj = new Vector2(vec.X,vec.Y);
            }
            else if (oldObj is Vector3[,])
            {
                // Il caso di matrice Vector3[,]
                Vector3[,] oldArray = (oldObj as Vector3[,]);
                Vector3[,] newArray; 
                // Tracks whether a new matrix was allocated. Only then is the result assigned to
                // newObj; otherwise the given target is filled in place.
                bool isNewArray = true;

                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo Vector3[,] per il parametro in uscita
                    newArray = new Vector3[oldArray.GetLength(0), oldArray.GetLength(1)];
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as Vector3[,]);
                    // Both dimensions must match to reuse the target. For example, a 3x4 target
                    // for a 3x5 source is replaced.
                    if (newArray.GetLength(0) != oldArray.GetLength(0) || newArray.GetLength(1) != oldArray.GetLength(1))
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        newArray = new Vector3[oldArray.GetLength(0), oldArray.GetLength(1)];
                    }
                    else
                    {
                        isNewArray = false;
                    }
                }

                for (int i = 0; i < oldArray.GetLength(0); i++)
                {
                    for (int j = 0; j < oldArray.GetLength(1); j++)
                    {
                        newArray[i, j] = new Vector3(oldArray[i, j].X, oldArray[i, j].Y, oldArray[i, j].Z);
                    }
                }
                if (isNewArray == true)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }

            else if (oldObj is Vector3[])
            {
                Vector3[] oldArray = (oldObj as Vector3[]);
                Vector3[] newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo Vector3[] per il parametro in uscita
                    newArray = new Vector3[oldArray.Length];
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as Vector3[]);
                    if (newArray.Length != oldArray.Length)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        Array.Resize(ref newArray, oldArray.Length);
                    }
                }
                for (int i = 0; i < oldArray.Length; i++)
                {
                    newArray[i] = new Vector3(oldArray[i].X, oldArray[i].Y, oldArray[i].Z);
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }
            else if (oldObj is Vector3)
            {
                // Il caso con tipi semplici come Vector viene elegantemente risolto da C#
                Vector3 vec = (Vector3)oldObj;
                newObj = new Vector3(vec.X, vec.Y, vec.Z);
            }
            else if (oldObj is Vector4[])
            {
                Vector4[] oldArray = (oldObj as Vector4[]);
                Vector4[] newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo Vector4[] per il parametro in uscita
                    newArray = new Vector4[oldArray.Length];
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as Vector4[]);
                    if (newArray.Length != oldArray.Length)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        Array.Resize(ref newArray, oldArray.Length);
                    }
                }
                for (int i = 0; i < oldArray.Length; i++)
                {
                    newArray[i] = new Vector4(oldArray[i].X, oldArray[i].Y, oldArray[i].Z, oldArray[i].W);
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }
            else if (oldObj is Vector4)
            {
                // Il caso con tipi semplici come Vector viene elegantemente risolto da C#
                Vector4 vec = (Vector4)oldObj;
                newObj = new Vector4(vec.X, vec.Y, vec.Z, vec.W);
            }

            else if (oldObj is Spring[])
            {
                // Se l'oggetto è un vettore di Spring in input
                Spring[] oldArray = (oldObj as Spring[]);
                Spring[] newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo Spring[] per il parametro in uscita
                    newArray = new Spring[oldArray.Length];
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as Spring[]);
                    if (newArray.Length != oldArray.Length)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        Array.Resize(ref newArray, oldArray.Length);
                    }
                }
                for (int i = 0; i < oldArray.Length; i++)
                {
                    // Il ciclo prevede la ricorsione dell'oggetto Spring
                    newArray[i] = CopyFrom(oldArray[i]) as Spring;
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }

            else if (oldObj is List<Spring>)
            {
                // Se l'oggetto è una lista di Spring in input
                List<Spring> oldArray = (oldObj as List<Spring>);
                List<Spring> newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo List<Spring> per il parametro in uscita
                    newArray = oldArray.ConvertAll<Spring>(delegate (Spring p) { return CopyFrom(p) as Spring; });
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as List<Spring>);
                    if (newArray.Count != oldArray.Count)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        newArray = oldArray.ConvertAll<Spring>(delegate (Spring p) { return p; });
                    }
                    else
                    {
                        // Only when the counts match is each element deep-copied into the existing
                        // target list.
                        for (int i = 0; i < oldArray.Count; i++)
                        {
                            // Il ciclo prevede la ricorsione dell'oggetto Spring
                            newArray[i] = CopyFrom(oldArray[i]) as Spring;
                        }
                    }
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }

            else if (oldObj is AfferenceMatrix[])
            {
                // Gestione della Matrix di Afference
                AfferenceMatrix[] oldArray = (oldObj as AfferenceMatrix[]);
                AfferenceMatrix[] newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo AfferenceMatrix[] per il parametro in uscita
                    newArray = new AfferenceMatrix[oldArray.Length];
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as AfferenceMatrix[]);
                    if (newArray.Length != oldArray.Length)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        Array.Resize(ref newArray, oldArray.Length);
                    }
                }
                for (int i = 0; i < oldArray.Length; i++)
                {
                    // Il ciclo prevede la ricorsione dell'oggetto AfferenceMatrix
                    newArray[i] = CopyFrom(oldArray[i]) as AfferenceMatrix;
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }
            else if (oldObj is List<AfferenceMatrix>)
            {
                // Gestione della Matrix di Afference
                List<AfferenceMatrix> oldArray = (oldObj as List<AfferenceMatrix>);
                List<AfferenceMatrix> newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo List<AfferenceMatrix> per il parametro in uscita
                    newArray = oldArray.ConvertAll<AfferenceMatrix>(delegate (AfferenceMatrix p) { return CopyFrom(p) as AfferenceMatrix; });
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as List<AfferenceMatrix>);
                    if (newArray.Count != oldArray.Count)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        newArray = oldArray.ConvertAll<AfferenceMatrix>(delegate (AfferenceMatrix p) { return p; });
                    }
                    else
                    {
                        for (int i = 0; i < oldArray.Count; i++)
                        {
                            // Il ciclo prevede la ricorsione dell'oggetto AfferenceMatrix
                            newArray[i] = CopyFrom(oldArray[i]) as AfferenceMatrix;
                        }
                    }
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }
            }
            else if (oldObj is string)
            {
                // Caso stringa semplice
                newObj = oldObj;
            }
            else if (oldObj is string[])
            {
                // Caso stringa
                string[] oldArray = (oldObj as string[]);
                string[] newArray;
                if (newObj == null)
                {
                    // Creo nuovo oggetto di tipo string[] per il parametro in uscita
                    newArray = new string[oldArray.Length];
                }
                else
                {
                    //Cast dell'oggetto newObj in uscita
                    newArray = (newObj as string[]);
                    if (newArray.Length != oldArray.Length)
                    {
                        // Se l'oggetto è di dimensioni diverse da quello iniziale si ridimensiona mantenendo il dato tipo.
                        Array.Resize(ref newArray, oldArray.Length);
                    }
                }
                for (int i = 0; i < oldArray.Length; i++)
                {
                    // Element references are shared, which is enough for immutable strings.
                    newArray[i] = oldArray[i];
                }
                if (newObj == null)
                {
                    // Se l'oggetto non è inizializzato si imposta il return pari alla variabile locale
                    newObj = newArray;
                }

            }
            else if (oldObj is List<int>)
            {
                // Copia lista di interi
                List<int> oldList = (oldObj as List<int>);
                // A fresh list is always returned. Any target passed in is ignored for the list
                // branches.
                List<int> newList = new List<int>();
                foreach (int value in oldList)
                {
                    newList.Add(value);
                }
                newObj = newList;
            }
            else if (oldObj is List<float>)
            {
                //La lista di float viene copiata iterativamente su un'altra di uguale classe
                List<float> oldList = (oldObj as List<float>);
                List<float> newList = new List<float>();
                foreach (float value in oldList)
                {
                    newList.Add(value);
                }
                newObj = newList;
            }
            else if (oldObj is List<double>)
            {
                //La lista di double viene copiata iterativamente su un'altra di uguale classe
                List<double> oldList = (oldObj as List<double>);
                List<double> newList = new List<double>();
                foreach (double value in oldList)
                {
                    newList.Add(value);
                }
                newObj = newList;
            }
            else if (oldObj is List<int>[])
            {
                //La matrice di lista di interi (per esempio nodi di fibra) viene copiata iterativamente su un'altra di uguale dimensione
                List<int>[] oldList = oldObj as List<int>[];
                List<int>[] newList = new List<int>[oldList.Length];
                for (int i = 0; i < oldList.Length; i++)
                {
                    // Each inner list is copied on its own, so the outer and inner lists are all
                    // new. A null inner list stays null.
                    newList[i] = CopyFrom(oldList[i]) as List<int>;
                }
                newObj = newList;
            }

            else if (oldObj is Vector)
            {
                // A Vector keeps its values in the field theData, which the property walk below
                // does not copy (and its sz throws while theData is null), so it is copied whole.
                newObj = (oldObj as Vector).theData == null ? new Vector() : new Vector(oldObj as Vector);
            }

            else if (oldObj is PropertyDescriptorCollection)
            {
                // La collezione di proprietà dinamiche viene ricreata con gli stessi descrittori
                PropertyDescriptorCollection oldCollection = (oldObj as PropertyDescriptorCollection);
                newObj = new PropertyDescriptorCollection(oldCollection.Cast<PropertyDescriptor>().ToArray(), false);
            }
            else if (oldObj.GetType().IsValueType)
            {
                // Se è un valore semplice come double.
                newObj = oldObj;
            }

            else if (oldObj.GetType().IsEnum)
            {
                // Se è un tipo Enum
                newObj = oldObj;
            }

            else if (oldObj.GetType().IsPrimitive)
            {
                // Se è un tipo semplice come double o bool, solo per esclusione finale dei precedenti.
                newObj = oldObj;
            }
            else if (oldObj.GetType().IsClass)
            {
                // Se è un tipo classe e quindi la copia è ricorsiva lungo tutte le proprietà.
                System.Type type = oldObj.GetType();
                // Without a target, a new instance needs a public parameterless constructor.
                // Otherwise Activator throws.
                if (newObj == null)
                {
                    newObj = System.Activator.CreateInstance(type);
                }
                // Walks the TypeDescriptor view, so it includes any custom descriptors the type
                // exposes, not only CLR properties.
                foreach (System.ComponentModel.PropertyDescriptor propInfo in System.ComponentModel.TypeDescriptor.GetProperties(type))
                {
                    object value = propInfo.GetValue(oldObj);
                    // Point3d and Point2d values are skipped and keep the target's default or
                    // existing value.
                    if (!(value is Point3d) && !(value is Point2d))
                    {
                        // Looked up by name. A descriptor with no matching CLR property gives null
                        // here, and the later CanWrite access throws.
                        System.Reflection.PropertyInfo propInfo2 = GetPropertyInfo(type, propInfo.Name);
                        if (propInfo.PropertyType.IsClass)
                        {
                            if (propInfo2.CanWrite)
                            {
                                // Class-typed values are copied recursively, so nested objects are
                                // not shared. Read-only class properties are left as constructed.
                                propInfo2.SetValue(newObj, CopyFrom(value), null);
                            }
                        }
                        else
                        {
                            // qui se non riesce a usare il property info prova a forza il setvalue, ma non so perchè serve prima o dopo comunque è un backup
                            // altrimenti non fa il reset. A read-only descriptor is skipped, as .NET
                            // Framework's SetValue does (Mono's throws instead).
                            if (!propInfo.IsReadOnly) propInfo.SetValue(newObj, value);
                            // GetValue returns a boxed object and != compares references here. Two
                            // separate boxes never compare equal, so whenever the property is
                            // writable and of a listed type, the reflection set always runs.
                            if (propInfo2.CanWrite && propInfo.PropertyType == typeof(int) && propInfo.GetValue(newObj) != value)
                            {
                                propInfo2.SetValue(newObj, value, null);
                            }
                            else if (propInfo2.CanWrite && propInfo.PropertyType == typeof(double) && propInfo.GetValue(newObj) != value)
                            {
                                propInfo2.SetValue(newObj, value, null);
                            }
                            else if (propInfo2.CanWrite && propInfo.PropertyType == typeof(float) && propInfo.GetValue(newObj) != value)
                            {
                                propInfo2.SetValue(newObj, value, null);
                            }
                            else if (propInfo2.CanWrite && propInfo.PropertyType == typeof(bool) && propInfo.GetValue(newObj) != value)
                            {
                                propInfo2.SetValue(newObj, value, null);
                            }
                            else if (propInfo2.CanWrite && propInfo.PropertyType == typeof(string) && propInfo.GetValue(newObj) != value)
                            {
                                propInfo2.SetValue(newObj, value, null);
                            }
                            else if (propInfo2.CanWrite && propInfo.PropertyType == typeof(Vector2) && propInfo.GetValue(newObj) != value)
                            {
                                propInfo2.SetValue(newObj, value, null);
                            }
                            else if (propInfo2.CanWrite && propInfo.PropertyType == typeof(Vector3) && propInfo.GetValue(newObj) != value)
                            {
                                propInfo2.SetValue(newObj, value, null);
                            }
                            else if (propInfo2.CanWrite && propInfo.PropertyType == typeof(Vector4) && propInfo.GetValue(newObj) != value)
                            {
                                propInfo2.SetValue(newObj, value, null);
                            }
                            else if (propInfo2.CanWrite && propInfo.PropertyType.IsEnum && propInfo.GetValue(newObj) != value)
                            {
                                propInfo2.SetValue(newObj, value, null);
                            }
                        }
                    }
                }
            }

            // Restituisce l'oggetto passato ma clonato e distaccato rispetto al precedente
            return newObj;
        }

        /// <summary>
        /// Gets the property descriptor of the class with the specified name.
        /// </summary>
        /// <param name="type">The objects type.</param>
        /// <param name="name">Name whose descriptor is requested.</param>
        /// <returns>Property if found or null.</returns>
        public static System.ComponentModel.PropertyDescriptor GetPropertyDescriptor(System.Type type, string name)
        {
            // Returns null when no property of that name exists. Callers dereference the result
            // directly.
            return System.ComponentModel.TypeDescriptor.GetProperties(type)[name];
        }

        /// <summary>
        /// Gets the property info of the class with the specified name.
        /// </summary>
        /// <param name="type">The objects type.</param>
        /// <param name="name">Name whose info is requested.</param>
        /// <returns>Property if found or null.</returns>
        public static System.Reflection.PropertyInfo GetPropertyInfo(System.Type type, string name)
        {
            // Public instance or static properties only. If a name is declared more than once, for
            // example through new in a subclass, GetProperty throws AmbiguousMatchException.
            return type.GetProperty(name);
        }

        #region Metodi dell'oggetto Object per gestire i dati di SPRING

        /// <summary>
        /// Ritorna l'array di molle steel nell'oggetto dato in input dato che nell'oggetto generico i dati sono null.
        /// </summary>
        /// <returns></returns>
        public virtual Spring[] GetFiberSteel()
        {
            // Nell'oggetto generico nessuna molla è disponibile;
            return null;
        }

        /// <summary>
        /// Ritorna l'array di molle steel nell'oggetto dato in input dato che nell'oggetto generico i dati sono null.
        /// </summary>
        /// <returns></returns>
        public virtual Spring[] GetFiberClsCore()
        {
            // Nell'oggetto generico nessuna molla è disponibile;
            return null;
        }


        /// <summary>
        /// Ritorna l'array di molle steel nell'oggetto dato in input dato che nell'oggetto generico i dati sono null.
        /// </summary>
        /// <returns></returns>
        public virtual Spring[] GetFiberClsCover()
        {
            // Nell'oggetto generico nessuna molla è disponibile;
            return null;
        }

        /// <summary>
        /// Ritorna il baricentro; nell'oggetto generico è l'origine.
        /// </summary>
        /// <returns></returns>
        public virtual Vector3 GetG()
        {
            // The base object has no geometry, so its centroid is the origin. Subclasses with
            // geometry override this.
            return Vector3.Zero;
        }

        /// <summary>
        /// Get the specific value for an object
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public virtual object GetValue(string Name)
        {
            // Named-value access is not available on the base type, so callers must use a subclass
            // that overrides it.
            throw new NotSupportedException();
        }

        public virtual void SetValue(string Name, object Value)
        {
            throw new NotSupportedException();
        }

        #endregion Metodi dell'oggetto Object per gestire i dati di SPRING
    }

    /// <summary>
    /// Event object
    /// </summary>
    public class BaseObjectEventArgs : EventArgs
    {
        /// <summary>
        /// Sender for the event
        /// </summary>
        public object Sender { get; set; }

        /// <summary>
        /// true for changed false otherwise
        /// </summary>
        public object Value { get; set; }
    }
}
