#region Librerie
using System;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;
#endregion

namespace Objects.Template
{
    /// <summary>
    /// Class base for BeamColumnSectionTemplate, SlabSectionTemplate and MaterialTemplate
    /// <para>Classe base per le Sezioni Tipo delle Travi, per quelle delle Solette e per i Materiali</para>
    /// </summary>
    [Serializable()]
    public class TemplateBase
    {
        #region Attributi

        /// <summary>
        /// Backing field for Name.
        /// </summary>
        private string _name;

        /// <summary>
        /// campo associato alla proprietà <see cref="Key" />
        /// </summary>
        private int _key;
        /// <summary>
        /// campo associato alla proprietà <see cref="PurposeType" />
        /// </summary>
        private PurposeTypeEnum _purposeType;
        /// <summary>
        /// campo associato alla proprietà <see cref="Color" />
        /// </summary>
        private string _color;
        /// <summary>
        /// campo associato alla proprietà <see cref="IdTexture" />
        /// </summary>
        private int _idTexture;

        #endregion

        #region Proprietà

        /// <summary>
        /// Index column of the template in the database; it is filled from the helper's Id by Init.
        /// </summary>
        [SavedToDb("dbo.TemplateBase"), IndexDb(true), Serialize("Key", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public int Key
        {
            get { return (this._key); }
            set { this._key = value; }
        }

        [SavedToDb("dbo.TemplateBase"), Serialize("Name", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public string Name
        {
            get { return (this._name); }
            set { this._name = value; }
        }

        /// <summary>
        /// Public field rather than a property, so it carries none of the serialization or database
        /// attributes and is not stored with the template.
        /// </summary>
        public string NameBradevia;

        [SavedToDb("dbo.TemplateBase"), Serialize("Description", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public string Description { get; set; }

        [SavedToDb("dbo.TemplateBase"), Serialize("PurposeType", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public virtual PurposeTypeEnum PurposeType
        {
            get { return (this._purposeType); }
            set { this._purposeType = value; }
        }

        [SavedToDb("dbo.TemplateBase"), Serialize("IdTexture", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public int IdTexture
        {
            get { return (this._idTexture); }
            set { this._idTexture = value; }
        }

        [SavedToDb("dbo.TemplateBase"), Serialize("Color", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public string Color
        {
            get { return (this._color); }
            set { this._color = value; }
        }

        /// <summary>
        /// Derived from Color on each read; setting Color is enough to update every colour form.
        /// </summary>
        public Microsoft.Xna.Framework.Color ColorXNA
        {
            get { return UtilityLibrary.CustomConverter.ConvertStringToXNAColor(this._color); }
        }

        public System.Windows.Media.SolidColorBrush SolidColorBrush
        {
            get { return (new System.Windows.Media.SolidColorBrush(UtilityLibrary.CustomConverter.GetSystemWindowsMediaColorFromHtmlString(this.Color))); }
        }

        public System.Windows.Media.Brush Brush
        {
            get { return (UtilityLibrary.CustomConverter.GetSystemWindowsMediaBrushFromHtmlString(this.Color)); }
        }

        /// <summary>
        /// Defaults to 1 and is not set by Init.
        /// </summary>
        public short ColorDXF { get; set; } = 1;

        #endregion

        #region Costruttori

        public TemplateBase()
        {
        }

        /// <summary>
        /// Reverse of the helper's copy constructor: Id goes into Key. Description, NameBradevia and
        /// ColorDXF are not touched, so they keep their earlier values.
        /// </summary>
        public void Init(TemplateBaseHelper t)
        {
            this._color = t.Color;
            this._key = t.Id;
            this._idTexture = t.IdTexture;
            this._name = t.Name;
            this._purposeType = t.PurposeType;
        }

        /// <summary>
        /// Copies from source every public property of the given type that can be read and has a
        /// public setter, but Key and Name, so this template keeps its own identity.
        /// </summary>
        protected void CopyPropertiesFrom(TemplateBase source, Type type)
        {
            foreach (System.Reflection.PropertyInfo property in type.GetProperties())
            {
                if (property.Name == "Key" || property.Name == "Name" || !property.CanRead || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                    continue;
                property.SetValue(this, property.GetValue(source, null), null);
            }
        }

        public override string ToString()
        {
            // Key is shown under the label "Id" to match the helper's output.
            return "Id(" + this._key.ToString() + "), PurposeType(" + this._purposeType.ToString() + "), IdTexture(" + this._idTexture.ToString() + ")";
        }
        #endregion
    }
}
