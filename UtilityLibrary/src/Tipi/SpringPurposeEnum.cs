/*
 * Spring purposes with sparse numeric codes. Nothing to Transversal2 are implicit 0 to 2, and
 * every later member has an explicit value, so no member holds 3 to 10 or the other gaps.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum SpringPurposeEnum
    {
        [Serialize("Nothing", null)]
        Nothing,
        [Serialize("Transversal1", null)]
        Transversal1,
        [Serialize("Transversal2", null)]
        Transversal2,
        /// <summary>
        /// Explicit 11 breaks the implicit sequence. SlidOutOfPlan then jumps to 21, and from
        /// Diagonal onward the values advance in steps of ten.
        /// </summary>
        [Serialize("Slid", null)]
        Slid = 11,
        [Serialize("SlidOutOfPlan", null)]
        SlidOutOfPlan = 21,
        [Serialize("Diagonal", null)]
        Diagonal = 30,
        [Serialize("Truss", null)]
        Truss = 40,
        [Serialize("PlasticFrameSection", null)]
        PlasticFrameSection = 60,
        /// <summary>
        /// From here to mat_homog the Serialize string starts with a capital letter while the
        /// member name is lower case, for example Steel_bars for steel_bars.
        /// </summary>
        [Serialize("Steel_bars", null)]
        steel_bars = 70,
        [Serialize("Cls_core", null)]
        cls_core = 80,
        [Serialize("Cls_cover", null)]
        cls_cover = 90,
        [Serialize("Mat_homog", null)]
        mat_homog = 100,

        /// <summary>
        /// 110 on, steps of ten: double-T concrete fibres, moment-curvature fibre springs, single
        /// force and torsional springs, material test springs, and springs never saved.
        /// </summary>
        [Serialize("Concrete", null)]
        Concrete = 110,
        [Serialize("MC_FF_X", null)]
        MC_FF_X = 120,
        [Serialize("MC_FF_Y", null)]
        MC_FF_Y = 130,
        [Serialize("MC_TS_FS", null)]
        MC_TS_FS = 140,
        [Serialize("TrasversalForce1", null)]
        TrasversalForce1 = 150,
        [Serialize("TrasversalForce2", null)]
        TrasversalForce2 = 160,
        [Serialize("Torsional", null)]
        Torsional = 170,
        [Serialize("Shear", null)]
        Shear = 180,
        [Serialize("Test", null)]
        Test = 190,
        [Serialize("DoNotSave", null)]
        DoNotSave = 200,
    }
}
