/*
 * Keeps the list of Elevation sections along the bridge plus three layer material settings, and
 * answers questions over them. It finds extreme levels, the material keys of a layer, whether a
 * layer yields computational elements, and the level of a boundary at any abscissa. GetZ builds
 * sample arrays from the sections in list order and passes them to Operations.Interpola. Both
 * constructors call Init, which creates the list and the layers that every method reads.
 */
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace ModelLibrary.Wizard.Bridge
{
    public class Elevations
    {
        /// <summary>
        /// Created empty by Init. getMinHeight and getMaxH3 read elevations[0], so they need at
        /// least one section.
        /// </summary>
        [SerializeList("Elevations", false, false, 0, "Elevation", false, false)]
        public List<ModelLibrary.Wizard.Bridge.Elevation> elevations;

        #region Instance

        [IndexDb(true)]
        [SavedToDb("dbo.SchemaCombinationDefinitionData")]
        [Name("Key")]
        public int Key { get; set; }

        [Serialize("Layer1", null, true)]
        public BridgeGeoData Layer1 { get; set; }

        [Serialize("Layer2", null, true)]
        public BridgeGeoData Layer2 { get; set; }

        [Serialize("Layer3", null, true)]
        public BridgeGeoData Layer3 { get; set; }

        private bool _isStratigraphyVariable;

        [SavedToDb("dbo.Elevations")]
        [Serialize("IsStratigraphyVariable", null, true)]
        public bool IsStratigraphyVariable
        {
            get { return _isStratigraphyVariable; }
            set { _isStratigraphyVariable = value; }
        }

        #endregion Instance

        #region Ctor

        public Elevations()
        {
            Init();
        }

        public Elevations(ModelLibrary.Wizard.Bridge.Elevation ele)
        {
            Init();
            elevations.Add(ele);
        }

        #endregion Ctor

        #region Methods
        public void addElevation(Elevation ele)
        {
            elevations.Add(ele);
        }

        public void insertElevationAtIndex(int index, Elevation ele)
        {
            elevations.Insert(index, ele);
        }

        /// <summary>
        /// Each layer gets its own key through SetMaterial, which also marks it uniform. With these
        /// defaults, GetMaterialKey(2, ...) returns 20, 20 and row -1.
        /// </summary>
        private void Init()
        {
            elevations = new List<Wizard.Bridge.Elevation>();
            Layer1 = new BridgeGeoData();
            Layer2 = new BridgeGeoData();
            Layer3 = new BridgeGeoData();
            Layer1.SetMaterial(19);
            Layer2.SetMaterial(20);
            Layer3.SetMaterial(21);
            IsStratigraphyVariable = false;
        }

        /// <summary>
        /// Smallest top level Z3 over all sections, found by a full scan. Z3 values 490, 450 and
        /// 520 give 450. An empty list throws at elevations[0].
        /// </summary>
        public float getMinHeight()
        {
            float minHeight = elevations[0].Z3;
            //-----l'elevations è ordinata dal sistema deve esserlo per forza
            for (int i = 0; i < elevations.Count; i++)
            {
                if (elevations[i].Z3 < minHeight)
                {
                    minHeight = elevations[i].Z3;
                }
            }
            return minHeight;
        }
        /// <summary>
        /// Largest H3 over all sections, found by the same full scan; it also needs a nonempty
        /// list.
        /// </summary>
        public float getMaxH3()
        {
            float hmax = elevations[0].H3;
            for (int i = 0; i < elevations.Count; i++)
            {
                if (elevations[i].H3 > hmax)
                {
                    hmax = elevations[i].H3;
                }
            }
            return hmax;
        }

        /// <summary>
        /// Layers 1 to 3 map to Layer1 to Layer3, and 4 reads Layer3 again. A uniform layer returns
        /// MaterialKey twice with row -1. Otherwise it returns MaterialKey, MaterialKey2 and
        /// RowIndexMaterial, except layer 4, which returns MaterialKey2 twice with row -1. Any
        /// other j gives -1 for all three outputs.
        /// </summary>
        public void GetMaterialKey(int j, out int MaterialKey1, out int MaterialKey2, out int RowIndex)
        {
            switch (j)
            {
                case 1:
                    if (Layer1.UniformMaterial)
                    {
                        MaterialKey1 = Layer1.MaterialKey;
                        MaterialKey2 = MaterialKey1;
                        RowIndex = -1;
                    }
                    else
                    {
                        MaterialKey1 = Layer1.MaterialKey;
                        MaterialKey2 = Layer1.MaterialKey2;
                        RowIndex = Layer1.RowIndexMaterial;
                    }
                    break;
                case 2:
                    if (Layer2.UniformMaterial)
                    {
                        MaterialKey1 = Layer2.MaterialKey;
                        MaterialKey2 = MaterialKey1;
                        RowIndex = -1;
                    }
                    else
                    {
                        MaterialKey1 = Layer2.MaterialKey;
                        MaterialKey2 = Layer2.MaterialKey2;
                        RowIndex = Layer2.RowIndexMaterial;
                    }
                    break;
                case 3:
                    if (Layer3.UniformMaterial)
                    {
                        MaterialKey1 = Layer3.MaterialKey;
                        MaterialKey2 = MaterialKey1;
                        RowIndex = -1;
                    }
                    else
                    {
                        MaterialKey1 = Layer3.MaterialKey;
                        MaterialKey2 = Layer3.MaterialKey2;
                        RowIndex = Layer3.RowIndexMaterial;
                    }
                    break;
                case 4:
                    if (Layer3.UniformMaterial)
                    {
                        MaterialKey1 = Layer3.MaterialKey;
                        MaterialKey2 = MaterialKey1;
                        RowIndex = -1;
                    }
                    else
                    {
                        MaterialKey1 = Layer3.MaterialKey2;
                        MaterialKey2 = Layer3.MaterialKey2;
                        RowIndex = -1;
                    }
                    break;
                default:
                    {
                        MaterialKey1 = -1;
                        MaterialKey2 = -1;
                        RowIndex = -1;
                        break;
                    }
            }
        }
        /// <summary>
        /// Returns the layer's GenerateComputationalElements for j from 1 to 3, and true for any
        /// other j, 4 included.
        /// </summary>
        public bool isBridgeModelingExplicit(int j)
        {
            switch (j)
            {
                case 1: return Layer1.GenerateComputationalElements;
                case 2: return Layer2.GenerateComputationalElements;
                case 3: return Layer3.GenerateComputationalElements;
                default: return true;
            }
        }

        /// <summary>
        /// Level of boundary j at X1, with j numbered as in Elevation.GetZ (0 base to 4, which adds
        /// Hmuro). Each section gives one sample pair (X, level), and Operations.Interpola
        /// evaluates those samples at X1. With addSlope, every sample is raised by the same
        /// BD.Slope * X1.
        /// </summary>
        public float GetZ(float X1, int j, float Hmuro, bool addSlope = false)
        {
            // The bridge definition is looked up through the model on every call, even when
            // addSlope is false.
            BridgeDefinition BD = (Model.GetIstance().WizardData as WizardBridge).GetBridgeDefinition();

            float[] x = new float[elevations.Count]; 
            float[] y = new float[elevations.Count];
            for (int i = 0; i < elevations.Count; i++) 
            { 
                x[i] = elevations[i].X; 
                y[i] = elevations[i].GetZ(j, Hmuro);
                if (addSlope) y[i] += BD.Slope * X1;
            }
            return Operations.Interpola(x, y, X1);
        }

        /// <summary>Level of the deck (boundary 3, the top) at X1.</summary>
        public float GetZ(float X1) => GetZ(X1, 3, 0);

        /// <summary>
        /// GetMaxZ
        /// </summary>
        /// <returns></returns>
        internal float GetMaxZ()

        {
            // Starts from 0 and keeps the larger of it and each section's Z3, so the result is
            // never below 0. An empty list, or one whose Z3 values are all negative, returns 0.
            float z = 0;
            for (int j = 0; j < elevations.Count; j++)
            {
                z = Math.Max(elevations[j].GetZ(3), z);
            }
            return z;
        }

        #endregion Methods

    }
}
