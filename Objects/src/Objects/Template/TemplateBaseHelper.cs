#region Librerie

using System;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;
#endregion

namespace Objects.Template
{
    /// <summary>
    /// para os materiais e template de secoes de vigas
    /// </summary>
    [Serializable()]
    public class TemplateBaseHelper
    {
        #region Attributi

        /// <summary>
        /// campo associado a la propiedad <see cref="Color" />
        /// </summary>
        private string _color;
        /// <summary>
        /// campo associado a la propiedad <see cref="Name" />
        /// </summary>
        private string _name;
        /// <summary>
        /// campo associado a la propiedad <see cref="Id" />
        /// </summary>
        private int _id;
        /// <summary>
        /// campo associado a la propiedad <see cref="PurposeType" />
        /// </summary>
        private PurposeTypeEnum _purposeType;
        /// <summary>
        /// campo associado a la propiedad <see cref="Regulation" />
        /// </summary>
        private RegulationEnum _regulation;
        /// <summary>
        /// campo associado a la propiedad <see cref="Tag" />
        /// </summary>
        private object _tag;
        /// <summary>
        /// campo associado a la propiedad <see cref="IdTexture" />
        /// </summary>
        private int _idTexture;


        #endregion

        #region Proprietà
        /// <summary>
        /// colore della sezione o del materiale
        /// </summary>
        [SavedToDb("dbo.Templates"), Serialize("Color", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public string Color
        {
            get { return (this._color); }
            set { this._color = value; }
        }

        /// <summary>
        /// Converted from the colour string on every read, so changing Color shows up here at once;
        /// nothing is cached.
        /// </summary>
        public Microsoft.Xna.Framework.Color ColorXNA
        {
            get { return UtilityLibrary.CustomConverter.ConvertStringToXNAColor(this._color); }
        }

        public System.Windows.Media.SolidColorBrush SolidColorBrush
        {
            // A new brush is built on each access, so two reads never return the same instance.
            get { return (new System.Windows.Media.SolidColorBrush(UtilityLibrary.CustomConverter.GetSystemWindowsMediaColorFromHtmlString(this.Color))); }
        }

        public System.Windows.Media.Brush Brush
        {
            get { return (UtilityLibrary.CustomConverter.GetSystemWindowsMediaBrushFromHtmlString(this.Color)); }
        }

        /// <summary>
        /// nome della sezione template
        /// </summary>
        [SavedToDb("dbo.Templates"), Serialize("Name", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public string Name
        {
            get { return (this._name); }
            set { this._name = value; }
        }
        /// <summary>
        /// identificativo della sezione template
        /// </summary>
        [SavedToDb("dbo.Templates"), IndexDb(true), Serialize("Id", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public int Id
        {
            get { return (this._id); }
            set { this._id = value; }
        }

        /// <summary>
        /// Read-only alias of Id, so code written against TemplateBase.Key also works on the
        /// helper.
        /// </summary>
        public int Key
        {
            get { return (this._id); }
        }

        /// <summary>
        /// tipologia della template {enum <see cref="PurposeTypeEnum" />}
        /// </summary>
        [SavedToDb("dbo.Templates"), Serialize("PurposeType", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public PurposeTypeEnum PurposeType
        {
            get { return (this._purposeType); }
            set { this._purposeType = value; }
        }
        /// <summary>
        /// tipologia della template {enum <see cref="RegulationEnum" />}
        /// </summary>
        [SavedToDb("dbo.Templates"), Serialize("Regulation", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public RegulationEnum Regulation
        {
            get { return (this._regulation); }
            set { this._regulation = value; }
        }
        /// <summary>
        /// campo per estendere le classi implementando unn campo personalizzato
        /// </summary>
        public object Tag
        {
            get { return (this._tag); }
            set { this._tag = value; }
        }
        /// <summary>
        /// identificativo della texture associata alla sezione template
        /// </summary>

        [SavedToDb("dbo.Templates"), Serialize("IdTexture", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public int IdTexture
        {
            get { return (this._idTexture); }
            set { this._idTexture = value; }
        }

        /// <summary>
        /// Starts at 1 and is not copied by either constructor or by TemplateBase.Init, so it
        /// travels separately from the other fields.
        /// </summary>
        public short ColorDXF { get; set; } = 1;

        #endregion

        #region Costruttori
        /// <summary>
        /// costruttore di default
        /// </summary>
        public TemplateBaseHelper()
        {
        }

        /// <summary>
        /// Copies the persisted fields from a TemplateBase; Key becomes Id. Tag and Regulation are
        /// not set here and keep their defaults.
        /// </summary>
        public TemplateBaseHelper(TemplateBase t)
        {
            this._color = t.Color;
            this._id = t.Key;
            this._idTexture = t.IdTexture;
            this._name = t.Name;
            this._purposeType = t.PurposeType;
        }

        public override string ToString()
        {
            // Name and colour are left out, so two templates with the same id, purpose and texture
            // print the same.
            return "Id(" + this._id.ToString() + "), PurposeType(" + this._purposeType.ToString() + "), IdTexture(" + this._idTexture.ToString() + ")";
        }

        /// <summary>
        /// Returns the stored name unless the purpose is one of the three material kinds and Tag
        /// holds that material, where the name comes from the material object.
        /// </summary>
        public string NameBradevia()
        {
            string output = this._name;
            // For these purposes the name is read from Tag when it holds a material of the matching
            // class; otherwise the stored name is kept.
            switch (this._purposeType)
            {
                case PurposeTypeEnum.Shell:
                case PurposeTypeEnum.Null:
                case PurposeTypeEnum.BeamColumn:
                case PurposeTypeEnum.Brick:
                case PurposeTypeEnum.Rebar:
                case PurposeTypeEnum.Diaphragm:
                case PurposeTypeEnum.Wall:
                case PurposeTypeEnum.Pile:
                case PurposeTypeEnum.Cable:
                case PurposeTypeEnum.Count:
                case PurposeTypeEnum.FrameLink:
                case PurposeTypeEnum.GenericSection:
                    // All non-material purposes, and any value not listed, keep the plain name.
                    break;

                case PurposeTypeEnum.ElasticMaterial:
                    if (this.Tag is Objects.Material.ElasticIsotropicMaterial elastic) output = elastic.NameBradevia;
                    break;

                case PurposeTypeEnum.SteelMaterial:
                    if (this.Tag is Objects.Material.SteelMaterial steel) output = steel.NameBradevia;
                    break;

                case PurposeTypeEnum.ConcreteMaterial:
                    if (this.Tag is Objects.Material.ConcreteMaterial concrete) output = concrete.NameBradevia;
                    break;

                default:
                    break;
            }

            return (output);
        }
        #endregion
    }
}
