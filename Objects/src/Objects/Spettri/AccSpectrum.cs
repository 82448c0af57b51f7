/*
 * Describes a spectrum template as a list of PointSpectrum points, each holding an x value T and a
 * y value Sg. The constructor sets the template's PurposeType to AccSpectrum. TeltaZo writes the
 * points as an Items list with one Item row per point. The points are stored in
 * dbo.AccSpectrumItems, where both ParentKey and Key are marked as indexed.
 */
using System;
using System.Collections.Generic;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects.Spettri
{
    /// <summary>
    /// Classe che descrive uno spettro di progetto
    /// </summary>
    [
        Serializable,
        TeltaZo.Serialize("HiStrA.Objects.AccSpectrum", null, true, int.MaxValue, false, 0, false, false, false)
    ]
    public class AccSpectrum : Template.TemplateBase
    {
        #region Fields
        /// <summary>
        /// Starts as an empty list, so Items is never null unless null is assigned through the
        /// setter.
        /// </summary>
        private List<PointSpectrum> _Items = new List<PointSpectrum>();
        #endregion Fields

        #region Properties
        /// <summary>
        /// Punti del spettro di progetto
        /// </summary>
        [TeltaZo.SerializeList("Items", false, false, 0, "Row", false, false, rowName = "Item")]
        public List<PointSpectrum> Items
        {
            get { return _Items; }
            // The setter replaces the whole list reference rather than copying points into the
            // existing list.
            set { _Items = value; }
        }
        #endregion Properties

        #region Constructors
        public AccSpectrum() : base()
        {
            // Set after the base constructor has run, so every new instance is tagged with
            // PurposeTypeEnum.AccSpectrum.
            this.PurposeType = PurposeTypeEnum.AccSpectrum;
        }
        #endregion Constructors
    }

    /// <summary>
    /// Punto dello spettro di progetto
    /// </summary>
    [Serializable]
    public class PointSpectrum
    {
        #region Properties
        [
            UtilityLibrary.Tipi.SavedToDb("dbo.AccSpectrumItems"),
            UtilityLibrary.Tipi.IndexDb(true)
        ]
        public int ParentKey { get; set; }
        [
            UtilityLibrary.Tipi.SavedToDb("dbo.AccSpectrumItems"),
            UtilityLibrary.Tipi.IndexDb(true)
        ]
        public int Key { get; set; }

        /// <summary>
        /// Coordinata x del punto
        /// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.AccSpectrumItems")]
        public float T { get; set; }
        /// <summary>
        /// Coordinata y del punto
        /// </summary>
        [UtilityLibrary.Tipi.SavedToDb("dbo.AccSpectrumItems")]
        public float Sg { get; set; }

        #endregion Properties
    }


}
