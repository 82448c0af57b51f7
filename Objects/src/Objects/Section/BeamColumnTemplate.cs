#region Librerie

using System;
using System.Collections.Generic;
using System.Data.Common;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;


#endregion

namespace Objects.Section
{
    /// <summary>
    /// classe per l'organizzazione delle sezioni tipo delle travi
    /// </summary>
    [Serializable()]
    [Serialize("HiStrA.Objects.BeamColumnTemplate", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
    public class BeamColumnTemplate : Template.TemplateBase, ICloneable
    {
        #region Attributi

        /// <summary>
        /// Default number of segments is 3.
        /// </summary>
        private int _nsegments = 3;
        private BeamColumnDiscretizationEnum _BeamColumnDiscretization;

        #endregion

        #region Proprietà
        /// <summary>
        /// lista delle sezioni tipo associate alla sezione della trave
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplateItem"), SerializeDictionary("ItemList", XMLSerializeAsAttribute: false, standardValue: false, maxLenght: 0, elementKey: "Item", keyAsAttribute: "Id", isChild: false, observableCollection: false)]
        public System.Collections.Generic.SortedList<int, BeamColumnTemplateItem> ItemList { get; set; }
        /// <summary>
        /// identificativo della tipologia riferito alla classe <see cref="UtilityLibrary.Tipi.PurposeTypeEnum">PurposeTypeEnum</see>
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplate"), Serialize("IdTemplateType", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public int IdTemplateType { get; set; }
        /// <summary>
        /// opzione per l'utilizzo di sezioni per travi molto alte
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplate"), Serialize("Advanced", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public bool Advanced { get; set; }

        /// <summary>
        /// numero di segmenti in cui si suddivide l'elemento per createre costrutti solidi
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplate"), Serialize("Nsegments", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public int Nsegments
        {
            get { return this._nsegments; }
            set { this._nsegments = value; }
        }
        /// <summary>
        /// modalità di suddivisione dell'elemento beam/column dal punto di vista concettuale
        /// </summary>
        [SavedToDb("dbo.BeamColumnTemplate"), Serialize("BeamColumnDiscretization", standardValue: null, isToSerialize: true, maxLenght: int.MaxValue, isDynamic: false, orderProgressive: 0, isNullable: false, observableCollection: false, resetDerivedProperty: false)]
        public BeamColumnDiscretizationEnum BeamColumnDiscretization
        {
            get { return this._BeamColumnDiscretization; }
            set { this._BeamColumnDiscretization = value; }
        }
        #endregion

        #region Costruttori
        /// <summary>
        /// costruttore di default
        /// </summary>
        public BeamColumnTemplate()
        {
            this.ItemList = new System.Collections.Generic.SortedList<int, BeamColumnTemplateItem>();
            // Every new beam/column template starts with the BeamColumn purpose.
            this.PurposeType= PurposeTypeEnum.BeamColumn;
        }
        #endregion
        #region Metodi

        /// <summary>
        /// clona l'oggetto assegnandogli una nuova istanza
        /// </summary>
        /// <returns>un nuovo oggetto allocato con un nuovo riferimento</returns>
        public object Clone()
        {
            // MemberwiseClone shares the reference fields; the item list is rebuilt below so the
            // copy's items can be edited without changing the source.
            BeamColumnTemplate obj = (BeamColumnTemplate)this.MemberwiseClone();
            if (this.ItemList != null)
            {
                obj.ItemList = new System.Collections.Generic.SortedList<int, BeamColumnTemplateItem>();
                foreach (var pair in this.ItemList)
                {
                    // Null entries stay null; each other item is a shallow copy of its own.
                    obj.ItemList.Add(pair.Key, pair.Value == null ? null : (BeamColumnTemplateItem)pair.Value.Clone());
                }
            }
            return (obj);
        }

        /// <summary>
        /// Total length is the sum of the segment lengths L, for example 1.5 + 3 + 1.5 = 6. An
        /// empty list gives 0, and a null list throws.
        /// </summary>
        public float GetLength()
        {
            float length = 0f;
            foreach (var item in this.ItemList.Values)
            {
                length += item.L;
            }

            return length;
        }
        #endregion
    }
}
