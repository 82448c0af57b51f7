/*
 * Holds the arch wizard's parameters: float values with defaults, three flags, two material keys
 * and an arch shape, each tagged for serialization and with the dbo.WizardArchParameters table.
 * Init overrides the abstract method of WizardBase. When the collection of arches returned by
 * Model.GetIstance() is not empty, Init hands its first entry to SetValues, which overwrites a
 * subset of the parameters from that arch. Parameters that SetValues does not assign keep their
 * defaults or whatever was set before.
 */
using System;
using System.Linq;


using UtilityLibrary.Tipi;
using TeltaZo;

namespace ModelLibrary.Wizard
{    
    /// <summary>
    /// Classe per la gestione del Wizard Arco
    /// </summary>
    [Serializable]
    [Serialize("HiStrA.Objects.WizardArch", null, true, int.MaxValue, false, 0, false, false, false)]
    public class WizardArch : WizardBase
    {
        /// <summary>
        /// Key is the only member marked IndexDb(true), and the only one with no Serialize tag.
        /// </summary>
        [SavedToDb("dbo.WizardArchParameters")]
        [IndexDb(true)]
        public int Key { get; set; }
        /// <summary>
        /// The L1/L1bot/H1/S1 group and the L2/L2bot/H2/S2 group below start with the same defaults
        /// (100, 200, 200, 20). Init never overwrites either group.
        /// </summary>
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("L1", null, true, int.MaxValue, false, 0, false, false, false)]
        public float L1 { get; set; } = 100f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("L1bot", null, true, int.MaxValue, false, 0, false, false, false)]
        public float L1bot { get; set; } = 200f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("H1", null, true, int.MaxValue, false, 0, false, false, false)]
        public float H1 { get; set; } = 200f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("S1", null, true, int.MaxValue, false, 0, false, false, false)]
        public float S1 { get; set; } = 20f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("L2", null, true, int.MaxValue, false, 0, false, false, false)]
        public float L2 { get; set; } = 100f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("L2bot", null, true, int.MaxValue, false, 0, false, false, false)]
        public float L2bot { get; set; } = 200f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("H2", null, true, int.MaxValue, false, 0, false, false, false)]
        public float H2 { get; set; } = 200f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("S2", null, true, int.MaxValue, false, 0, false, false, false)]
        public float S2 { get; set; } = 20f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("L", null, true, int.MaxValue, false, 0, false, false, false)]
        public float L { get; set; } = 600f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("f", null, true, int.MaxValue, false, 0, false, false, false)]
        public float f { get; set; } = 300f;
        /// <summary>
        /// t0 and t1 both default to 50 and are refreshed from the arch's ThicknessBase and
        /// ThicknessKey respectively.
        /// </summary>
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("t0", null, true, int.MaxValue, false, 0, false, false, false)]
        public float t0 { get; set; } = 50f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("t1", null, true, int.MaxValue, false, 0, false, false, false)]
        public float t1 { get; set; } = 50f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("w", null, true, int.MaxValue, false, 0, false, false, false)]
        public float w { get; set; } = 50f;
        /// <summary>
        /// Lmax and Zlevel (defaults 40 and 80) are never taken from an existing arch.
        /// </summary>
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("Lmax", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Lmax { get; set; } = 40f;
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("Zlevel", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Zlevel { get; set; } = 80f;
        /// <summary>
        /// Serialized as "Shape" but also carries a Name attribute of "shape". It stays CircularArc
        /// until SetValues copies the arch's ShapeArch.
        /// </summary>
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("Shape", null, true, int.MaxValue, false, 0, false, false, false)]
        [Name("shape")]
        public UtilityLibrary.Tipi.ShapeArchEnum shape { get; set; } = ShapeArchEnum.CircularArc;
        /// <summary>
        /// The three flags start false and are not read from the model's arch.
        /// </summary>
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("PiedrittoSx", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool PiedrittoSx { get; set; }
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("PiedrittoDx", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool PiedrittoDx { get; set; }
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("HasTruss", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool HasTruss { get; set; }
        /// <summary>
        /// Both material keys start at 0. SetValues takes SteelMaterialKey from MaterialSteelKey
        /// and MasonryMaterialKey from MaterialKey, so the names cross over between the two
        /// classes.
        /// </summary>
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("SteelMaterialKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int SteelMaterialKey {  get; set; }
        [SavedToDb("dbo.WizardArchParameters")]
        [Serialize("MasonryMaterialKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int MasonryMaterialKey {  get; set; }
        public WizardArch() : base() { }
        public override void Init()
        {
            // Count is checked before First(), which throws on an empty sequence. When several
            // arches exist, only the first one enumerated is used.
            if (Model.GetIstance().Collections.Archs.Count > 0)
            {
                this.SetValues(Model.GetIstance().Collections.Archs.Collection.First().Value);
            }
        }
        /// <summary>
        /// Takes a params array but reads only elements[0]. An empty array, or a first element that
        /// is not an Objects.Arch, leaves every parameter unchanged.
        /// </summary>
        private void SetValues(params Objects.Element[] elements)
        {               
            if (elements.Length > 0)
            {
                Objects.Arch arch;
                // The as cast yields null instead of throwing for another element type, and the
                // null check below relies on that.
                arch = elements[0] as Objects.Arch;
                if (arch != null)
                {
                    // Exactly eight members are assigned here. Key, the L1 and L2 groups, Lmax,
                    // Zlevel and the flags keep the values they had.
                    this.L = arch.Length;
                    this.f = arch.Freccia;
                    this.t0 = arch.ThicknessBase;
                    this.t1 = arch.ThicknessKey;
                    this.w= arch.Length;
                    this.MasonryMaterialKey = arch.MaterialKey;
                    this.SteelMaterialKey = arch.MaterialSteelKey;
                    this.shape = arch.ShapeArch;
                }
            }
        }
    }
}
