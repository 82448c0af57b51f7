using System;
using System.Data.Common;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects.Section
{
    /// <summary>
    /// One segment of a beam/column template: its length and the section used along it.
    /// </summary>
    [Serializable()]
    public class BeamColumnTemplateItem : ICloneable
    {
        #region Attributi
        private int _key;
        private string _name;
        private string _description;
        private float _L;
        private int _sectionKey;
        private int _chiave;
        private int _parentKey;
        #endregion
        #region Proprietà
        /// <summary>
        /// campo sul database di indice del costrutto beam/column della classe ma in posizione ordinale
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplateItem"), IndexDb(true), Serialize("Key", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public int Key
        {
            get { return this._key; }
            set { this._key = value; }
        }
        /// <summary>
        /// campo sul database di indice del costrutto a cui appartiene la classe riferito al costrutto x,y,z
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplateItem"), IndexDb(true), Serialize("ParentKey", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public int ParentKey
        {
            get { return this._parentKey; }
            set { this._parentKey = value; }
        }
        /// <summary>
        /// campo sul database di indice 
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplateItem"), IndexDb(true), Serialize("Chiave", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public int Chiave
        {
            get { return this._chiave; }
            set { this._chiave = value; }
        }
        /// <summary>
        /// nome della classe per descriverne l'utilizzo
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplateItem"), Serialize("Name", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        /// <summary>
        /// campo per la descrizione dettagliata della classe
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplateItem"), Serialize("Description", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }
        /// <summary>
        /// lunghezza del costrutto dallo spigolo ( x,y,z ) alla prossima sezione i,j,k
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplateItem"), Serialize("L", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public float L
        {
            get { return this._L; }
            set { this._L = value; }
        }
        /// <summary>
        /// parametri descritti della sezione tipo riportabili anche come proprietà della classe
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplateItem"), Serialize("s", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public float s { get; set; }

        /// <summary>
        /// identificativo per il richiamo della classe associata al materiale strutturale
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplateItem"), Serialize("SectionKey", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public int SectionKey
        {
            get { return this._sectionKey; }
            set { this._sectionKey = value; }
        }
        /// <summary>
        /// campo per la descrizione della sezione tipo
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplateItem"), Serialize("SectionName", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public string SectionName { get; set; }
        #endregion

        #region Costruttori

        /// <summary>
        /// Shallow copy is enough because every field is a value type or an immutable string.
        /// </summary>
        public object Clone()
        {
            object obj = this.MemberwiseClone();
            return (obj);
        }


        public BeamColumnTemplateItem()
        {
        }
        #endregion
    }
}
