/*
 * Holds the dome wizard's parameters, each tagged for serialization and with the
 * dbo.WizardDomeParameters table. It groups a run of float values with defaults, on/off flags for
 * a bottom and a top drum, each drum's opening count, angle, start level and height, a masonry
 * material key and an int named ComboBoxDirR3. Init overrides WizardBase's abstract method. It
 * looks in the dome collection returned by Model.GetIstance() and, if that collection is not
 * empty, passes the first dome to SetValues. Every member starts from the initializer declared
 * beside it, or from the type default where none is given.
 */
using System;
using System.Linq;


using UtilityLibrary.Tipi;
using TeltaZo;

namespace ModelLibrary.Wizard
{    
    /// <summary>
    /// Classe per la gestione del Wizard Dome
    /// </summary>
    [Serializable]
    [Serialize("HiStrA.Objects.WizardDome", null, true, int.MaxValue, false, 0, false, false, false)]
    public class WizardDome : WizardBase
    {
        /// <summary>
        /// Key is the one member marked IndexDb(true), and the only one without a Serialize tag.
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [IndexDb(true)]
        public int Key { get; set; }
        /// <summary>
        /// R1 and R2 share a default of 600. Lmax defaults to 100 here, against 40 in the arch
        /// wizard.
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("R1", null, true, int.MaxValue, false, 0, false, false, false)]
        public float R1 { get; set; } = 600f;
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("R2", null, true, int.MaxValue, false, 0, false, false, false)]
        public float R2 { get; set; } = 600f;
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("Lmax", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Lmax { get; set; } = 100f;
        /// <summary>
        /// DomeTop is a public field with an explicit false initializer, not an auto-property like
        /// its neighbours. It still carries the same two attributes, placed on the field.
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DomeTop", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool DomeTop = false;

        /// <summary>
        /// H1, T0 and T1 form the first block of defaults (400, 80, 70). R3, H2, T2 and T3 follow
        /// with 200, 900, 50 and 30.
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("H1", null, true, int.MaxValue, false, 0, false, false, false)]
        public float H1 { get; set; } = 400f;
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("T0", null, true, int.MaxValue, false, 0, false, false, false)]
        public float T0 { get; set; } = 80f;
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("T1", null, true, int.MaxValue, false, 0, false, false, false)]
        public float T1 { get; set; } = 70f;

        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("R3", null, true, int.MaxValue, false, 0, false, false, false)]
        public float R3 { get; set; } = 200f;
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("H2", null, true, int.MaxValue, false, 0, false, false, false)]
        public float H2 { get; set; } = 900f;
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("T2", null, true, int.MaxValue, false, 0, false, false, false)]
        public float T2 { get; set; } = 50f;
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("T3", null, true, int.MaxValue, false, 0, false, false, false)]
        public float T3 { get; set; } = 30f;
        /// <summary>
        /// Both drum flags start false. Each flag is a plain auto-property, so setting it neither
        /// clears nor changes the four opening settings that follow it.
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumBottom", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool DrumBottom { get; set; }
        /// <summary>
        /// Numero di aperture sul tamburo inferiore
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumBotNumOpening", null, true, int.MaxValue, false, 0, false, false, false)]
        public int DrumBotNumOpening { get; set; } = 12;
        /// <summary>
        /// Angolo di apertura su tamburo inferiore
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumBotAlfa", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DrumBotAlfa { get; set; } = 15f;
        /// <summary>
        /// Quota da cui iniziare apertura su tamburo inferiore
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumBotZmin", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DrumBotZmin { get; set; } = 50f;
        /// <summary>
        /// Altezza aperture su tamburo inferiore
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumBotH", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DrumBotH { get; set; } = 250f;

        /// <summary>
        /// H3, T4 and T5 default to 250, 30 and 20.
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("H3", null, true, int.MaxValue, false, 0, false, false, false)]
        public float H3 { get; set; } = 250f;
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("T4", null, true, int.MaxValue, false, 0, false, false, false)]
        public float T4 { get; set; } = 30f;
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("T5", null, true, int.MaxValue, false, 0, false, false, false)]
        public float T5 { get; set; } = 20f;
        /// <summary>
        /// DrumTop mirrors DrumBottom. Its opening defaults keep the same count (12) and angle (15)
        /// but differ in start level (40 against 50) and height (120 against 250).
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumTop", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool DrumTop { get; set; }
        /// <summary>
        /// Numero di aperture sul tamburo superiore
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumTopNumOpening", null, true, int.MaxValue, false, 0, false, false, false)]
        public int DrumTopNumOpening { get; set; } = 12;
        /// <summary>
        /// Angolo di apertura su tamburo superiore
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumTopAlfa", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DrumTopAlfa { get; set; } = 15f;
        /// <summary>
        /// Quota da cui iniziare apertura su tamburo superiore
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumTopZmin", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DrumTopZmin { get; set; } = 40f;
        /// <summary>
        /// Altezza aperture su tamburo superiore
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumTopH", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DrumTopH { get; set; } = 120f;

        /// <summary>
        /// H4, T6 and T7 default to 200, 20 and 20.
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("H4", null, true, int.MaxValue, false, 0, false, false, false)]
        public float H4 { get; set; } = 200f;
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("T6", null, true, int.MaxValue, false, 0, false, false, false)]
        public float T6 { get; set; } = 20f;
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("T7", null, true, int.MaxValue, false, 0, false, false, false)]
        public float T7 { get; set; } = 20f;
        
        /// <summary>
        /// MasonryMaterialKey and ComboBoxDirR3 are ints that start at 0. Unlike the arch wizard,
        /// this class has no steel material key.
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("MasonryMaterialKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int MasonryMaterialKey { get; set; }
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("ComboBoxDirR3", null, true, int.MaxValue, false, 0, false, false, false)]
        public int ComboBoxDirR3 { get; set; }
        /// <summary>
        /// DrumBottomOpening and DrumTopOpening are separate flags from DrumBottom and DrumTop.
        /// Both also start false.
        /// </summary>
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumBottomOpening", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool DrumBottomOpening {  get; set; }
        [SavedToDb("dbo.WizardDomeParameters")]
        [Serialize("DrumTopOpening", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool DrumTopOpening { get; set; }

        /// <summary>
        /// Parameterless constructor that chains to WizardBase. Every default comes from the
        /// initializers above.
        /// </summary>
        public WizardDome() : base() { }
        public override void Init()
        {
            // Count is tested before First(), which would throw on an empty sequence. With several
            // domes, only the first one enumerated is passed on.
            if (Model.GetIstance().Collections.Domes.Count > 0)
            {
                this.SetValues(Model.GetIstance().Collections.Domes.Collection.First().Value);
            }
        }
        /// <summary>
        /// Accepts a params array but looks only at elements[0]. An empty array is skipped by the
        /// length test.
        /// </summary>
        private void SetValues(params Objects.Element[] elements)
        {               
            if (elements.Length > 0)
            {
                Objects.Dome dome;
                // The as cast returns null instead of throwing for an element that is not an
                // Objects.Dome, and the following check relies on that.
                dome = elements[0] as Objects.Dome;
                if (dome != null)
                {

                }
            }
        }
    }
}
