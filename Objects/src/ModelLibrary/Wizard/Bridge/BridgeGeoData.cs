/*
 * Holds the material choice for one layer of the bridge stratigraphy, each value tied to a
 * dbo.BridgeGeoData column and a serialized name. SetMaterial makes the layer a single material,
 * and Elevations.GetMaterialKey later reads these fields to decide which keys and row index to
 * return.
 */
using System;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace ModelLibrary.Wizard.Bridge
{
    [Serializable()]
    public class BridgeGeoData
    {
        #region Instance

        [IndexDb(true)]
        [SavedToDb("dbo.BridgeGeoData")]
        [Name("Key")]
        public int Key { get; set; }

        private int _materialKey;

        [SavedToDb("dbo.BridgeGeoData")]
        [Serialize("MaterialKey", null, true)]
        public int MaterialKey
        {
            get { return _materialKey; }
            set { _materialKey = value; }
        }

        private int _materialKey2;

        [SavedToDb("dbo.BridgeGeoData")]
        [Serialize("MaterialKey2", null, true)]
        public int MaterialKey2
        {
            get { return _materialKey2; }
            set { _materialKey2 = value; }
        }

        private bool _uniformMaterial;

        [SavedToDb("dbo.BridgeGeoData")]
        [Serialize("UniformMaterial", null, true)]
        public bool UniformMaterial
        {
            get { return _uniformMaterial; }
            set { _uniformMaterial = value; }
        }

        private int _rowIndexMaterial;

        [SavedToDb("dbo.BridgeGeoData")]
        [Serialize("RowIndexMaterial", null, true)]
        public int RowIndexMaterial
        {
            get { return _rowIndexMaterial; }
            set { _rowIndexMaterial = value; }
        }

        [SavedToDb("dbo.BridgeGeoData")]
        [Serialize("GenerateComputationalElements", null, true)]
        public bool GenerateComputationalElements
        {
            get; set;
        }

        #endregion Instance

        #region Ctor

        /// <summary>
        /// New layers produce computational elements by default;
        /// Elevations.isBridgeModelingExplicit returns this flag for layers 1 to 3.
        /// </summary>
        public BridgeGeoData()
        {
            GenerateComputationalElements = true;
        }

        /// <summary>
        /// Writes the backing fields directly, setting both keys to key, UniformMaterial to true
        /// and RowIndexMaterial to 1. With UniformMaterial true, GetMaterialKey returns MaterialKey
        /// twice and row -1, so MaterialKey2 and the row index set here are not read.
        /// </summary>
        public void SetMaterial(int key)
        {
            _materialKey = key;
            _materialKey2 = key;
            _uniformMaterial = true;
            _rowIndexMaterial = 1;
        }

        #endregion Ctor
    }
}
