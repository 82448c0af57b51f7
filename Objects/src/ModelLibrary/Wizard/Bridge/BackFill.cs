/*
 * Stores the material keys of three backfill layers and, for a layer index j from 0 to 4, gives
 * that layer's elevation at an abscissa and the material that fills it. Elevations come from the
 * bridge definition held by the model's WizardBridge, and every layer gets the slope term added.
 * SetZ has to run before GetZ is called with j = 1, because that case reads the arrays SetZ fills.
 */
using TeltaZo;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace ModelLibrary.Wizard.Bridge
{
    /// <summary>
    /// Trincee e rilevati in esterno dello scatolare.
    /// </summary>
    public class BackFill
    {
        #region Properties

        [IndexDb(true)]
        [NameAttribute("Key")]
        [SavedToDb("dbo.BackFill")]
        public int Key { get; set; }

        [Serialize]
        [SavedToDb("dbo.BackFill")]
        public int MaterialLayer1Key { get; set; }

        [Serialize]
        [SavedToDb("dbo.BackFill")]
        public int MaterialLayer2Key { get; set; }

        [Serialize]
        [SavedToDb("dbo.BackFill")]
        public int MaterialLayer3Key { get; set; }

        [Serialize]
        [SavedToDb("dbo.BackFill")]
        public bool AdvancedMode { get; set; }

        #endregion Properties

        #region Constructors

        public BackFill()
        {
            Inizializza();
        }

        /// <summary>
        /// Sets the default material keys. The default constructor calls it, and so does the copy
        /// constructor when it is given null.
        /// </summary>
        public void Inizializza()
        {
            MaterialLayer1Key = 19;
            MaterialLayer2Key = 20;
            MaterialLayer3Key = 21;
        }

        /// <summary>
        /// Copies only the three material keys, so Key and AdvancedMode stay at their defaults.
        /// </summary>
        public BackFill(BackFill other)
        {
            if (other != null)
            {
                MaterialLayer1Key = other.MaterialLayer1Key;
                MaterialLayer2Key = other.MaterialLayer2Key;
                MaterialLayer3Key = other.MaterialLayer3Key;
            }
            else
                Inizializza();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Makes the same copy as the constructor but has no null check, so a null b_source throws.
        /// </summary>
        public void CopyFrom(BackFill b_source)
        {
            MaterialLayer1Key = b_source.MaterialLayer1Key;
            MaterialLayer2Key = b_source.MaterialLayer2Key;
            MaterialLayer3Key = b_source.MaterialLayer3Key;
        }

        /// <summary>
        /// Filled by SetZ from the WizardBridge abscissas and elevations, and null until SetZ runs.
        /// </summary>
        float[] X_;
        float[] Z_;
        public void SetZ()
        {
            ((WizardBridge)Model.GetIstance().WizardData).getAbscissaBackfillSections(out var x, out var z);
            X_ = x.ToArray();
            Z_ = z.ToArray();
        }

        /// <summary>
        /// Layers 0, 2, 3 and 4 are flat levels: zero, Zlevel minus ballast thickness, Zlevel, and
        /// Zlevel plus Hmuro. Layer 1 passes X_, Z_ and X1 to Operations.Interpola, and any j
        /// outside 0–4 takes the zero level. Example: j = 4, Zlevel 100, Hmuro 30, Slope 0.01 and
        /// X1 200 give 130 + 2 = 132.
        /// </summary>
        public float GetZ(float X1, int j, float Hmuro)
        {
            BridgeDefinition b = ((WizardBridge)Model.GetIstance().WizardData).GetBridgeDefinition();
            float Z;
            switch (j)
            {
                default:
                case 0:
                    Z = 0;
                    break;
                case 1:
                    Z = Operations.Interpola(X_, Z_, X1);
                    break;
                case 2:
                    Z = b.Zlevel - b.ThicknessBallast;
                    break;
                case 3:
                    Z = b.Zlevel;
                    break;
                case 4:
                    Z = b.Zlevel + Hmuro;
                    break;
            }

            Z += b.Slope * X1;

            return Z;
        }

        /// <summary>
        /// Layers 0 and 1 use the first key, layer 2 the second, layers 3 and 4 the third, and any
        /// other j the first. Both outputs get the same key, and rowIndexMaterial is always -1.
        /// </summary>
        public void GetMaterialKey(int j, out int materialKey1, out int materialKey2, out int rowIndexMaterial)
        {
            int Material;
            switch (j)
            {
                default:
                case 0:
                    Material = MaterialLayer1Key;
                    break;
                case 1:
                    Material = MaterialLayer1Key;
                    break;
                case 2:
                    Material = MaterialLayer2Key;
                    break;
                case 3:
                    Material = MaterialLayer3Key;
                    break;
                case 4:
                    Material = MaterialLayer3Key;
                    break;
            }
            materialKey1 = Material;
            materialKey2 = Material;
            rowIndexMaterial = -1;
        }

        public bool isBridgeModelingExplicit(int j)
        {
            return true;
        }

        #endregion
    }
}
