using System;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;
using TeltaZo;
using Objects;

namespace ModelLibrary.Wizard.Bridge
{
    /// <summary>
    /// Spalla del ponte.
    /// </summary>
    [Serializable]
    public class Abutment : BridgeElement
    {
        #region Proprietà

        /// <summary>
        /// Chiave di identificazione dell'istanza.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [IndexDb(true)]
        [Name("Key")]
        public int Key { get; set; }

        /// <summary>
        /// Chiave identificativa del materiale.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("MaterialKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialKey
        {
            // The overrides only forward to the base. They exist to attach the persistence and
            // serialization attributes for the abutment table.
            get { return base.MaterialKey; }
            set { base.MaterialKey = value; }
        }

        [SavedToDb("dbo.Abutment")]
        [Serialize("MaterialFoundationKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialFoundationKey
        {
            get { return base.MaterialFoundationKey; }
            set { base.MaterialFoundationKey = value; }
        }

        [SavedToDb("dbo.Abutment")]
        [Serialize("MaterialGeo1Key", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialGeo1Key
        {
            get { return base.MaterialGeo1Key; }
            set { base.MaterialGeo1Key = value; }
        }

        [SavedToDb("dbo.Abutment")]
        [Serialize("MaterialGeo2Key", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialGeo2Key
        {
            get { return base.MaterialGeo2Key; }
            set { base.MaterialGeo2Key = value; }
        }

        /// <summary>
        /// Altezza.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("H", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float H
        {
            get { return base.H; }
            set { base.H = value; }
        }

        #region Checkbox dimensioni

        /// <summary>
        /// Indica se barra multipla di dimensioni edificio è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Ischkw1", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkw1 { get; set; }

        /// <summary>
        /// Indica se barra multipla di dimensioni dente è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Ischkw2", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkw2 { get; set; }

        /// <summary>
        /// Indica se barra multipla di dimensioni pendenza è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Ischkw3", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkw3 { get; set; }

        /// <summary>
        /// Indica se barra multipla di dimensioni dente è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Ischkb1", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkb1 { get; set; }

        /// <summary>
        /// Indica se barra multipla di dimensioni pendenza è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Ischkb2", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkb2 { get; set; }

        /// <summary>
        /// Indica se barra multipla di dimensioni pendenza è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Ischkb3", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkb3 { get; set; }

        #endregion Checkbox dimensioni

        /// <summary>
        /// Indica se barra multipla di altezza fondazione è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IschkHf", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkHf { get; set; }

        /// <summary>
        /// Indica se barra multipla di base fondazione sx è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Ischkb1f", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkb1f { get; set; }

        /// <summary>
        /// Indica se barra multipla di base fondazione dx è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Ischkb3f", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkb3f { get; set; }

        /// <summary>
        /// Indica se barra multipla di debordo fondazione sx è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Ischkw1f", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkw1f { get; set; }

        /// <summary>
        /// Indica se barra multipla di debordo fondazione dx è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Ischkw3f", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkw3f { get; set; }

        /// <summary>
        /// Indica se barra multipla di allineamento è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IschkAlignment", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkAlignment { get; set; }

        /// <summary>
        /// Indica se barra multipla di materiali è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IschkAbutmentMat", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkAbutmentMat { get; set; }

        /// <summary>
        /// Indica se barra multipla di materiali è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IschkFoundationMat", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkFoundationMat { get; set; }

        /// <summary>
        /// Indica se barra multipla di Hsp1 è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IschkHsp1", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkHsp1 { get; set; }

        /// <summary>
        /// Indica se barra multipla di materiali è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IschkGeoMatHsp1", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkGeoMatHsp1 { get; set; }

        /// <summary>
        /// Indica se barra multipla di Hsp2 è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IschkHsp2", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkHsp2 { get; set; }

        /// <summary>
        /// Indica se barra multipla di materiali è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IschkGeoMatHsp2", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkGeoMatHsp2 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [Serialize("IschkTypRest", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkTypRest { get; set; }

        /// <summary>
        /// Indica se barra multipla dell'angolo beta1 è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IsCheckBoxBeta1", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IsCheckBoxBeta1 { get; set; }

        /// <summary>
        /// Indica se barra multipla dell'angolo beta2 è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IsCheckBoxBeta2", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IsCheckBoxBeta2 { get; set; }

        /// <summary>
        /// Larghezza sezione struttura.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("b1", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float b1
        {
            get { return base.b1; }
            set { base.b1 = value; }
        }

        /// <summary>
        /// Larghezza sezione struttura.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("b2", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float b2
        {
            get { return base.b2; }
            set { base.b2 = value; }
        }

        /// <summary>
        /// Larghezza sezione struttura.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("b3", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float b3
        {
            get { return base.b3; }
            set { base.b3 = value; }
        }

        /// <summary>
        /// Spessore sezione struttura.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("w1", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float w1
        {
            get { return base.w1; }
            set { base.w1 = value; }
        }

        /// <summary>
        /// Spessore sezione struttura.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("w2", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float w2
        {
            get { return base.w2; }
            set { base.w2 = value; }
        }

        /// <summary>
        /// Spessore sezione struttura.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("w3", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float w3
        {
            get { return base.w3; }
            set { base.w3 = value; }
        }

        /// <summary>
        /// Allineamento verticale.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("VerticalAllignment", null, true, int.MaxValue, false, 0, false, false, false)]
        public override VerticalAlignmentEnum VerticalAllignment
        {
            get { return base.VerticalAllignment; }
            set { base.VerticalAllignment = value; }
        }

        /// <summary>
        /// Angolo della pendenza.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("beta1", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float beta1
        {
            get { return base.beta1; }
            set { base.beta1 = value; }
        }

        /// <summary>
        /// Angolo della pendenza.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("beta2", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float beta2
        {
            get { return base.beta2; }
            set { base.beta2 = value; }
        }

        /// <summary>
        /// The slope angle of the side this abutment faces. A left abutment reads and writes beta2.
        /// Every other kind, right included, uses beta1. Changing AbutmentKind later redirects this
        /// property without moving any stored value.
        /// </summary>
        public float beta
        {
            get
            {
                // Only sinistra is tested, so any kind other than left falls to beta1.
                if (AbutmentKind == kindOfAbutment.Sinistra)
                    return beta2;
                else
                    return beta1;
            }
            set
            {
                if (AbutmentKind == kindOfAbutment.Sinistra)
                    beta2 = value;
                else
                    beta1 = value;
            }
        }

        /// <summary>
        /// Indica se barra multipla dell'angolo beta è selezionata.
        /// </summary>

        public bool IsCheckBoxBeta
        {
            // Same left/right mapping as beta. The left abutment uses the beta2 checkbox, all
            // other kinds the beta1 checkbox.
            get
            {
                if (AbutmentKind == kindOfAbutment.Sinistra)
                    return IsCheckBoxBeta2;
                else
                    return IsCheckBoxBeta1;
            }
            set
            {
                if (AbutmentKind == kindOfAbutment.Sinistra)
                    IsCheckBoxBeta2 = value;
                else
                    IsCheckBoxBeta1 = value;
            }
        }

        /// <summary>
        /// Flag per identificare se c'è un'armatura a sinistra o meno.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("ReinforcementLeft", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool isReinfLeft
        {
            get { return base.isReinfLeft; }
            set { base.isReinfLeft = value; }
        }

        /// <summary>
        /// Spessore di copriferro in alto a sinistra.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("TreinfTopLeft", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float TreinfTopLeft
        {
            get { return base.TreinfTopLeft; }
            set { base.TreinfTopLeft = value; }
        }

        /// <summary>
        /// Spessore di copriferro in basso a sinistra.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("TreinfBotLeft", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float TreinfBotLeft
        {
            get { return base.TreinfBotLeft; }
            set { base.TreinfBotLeft = value; }
        }

        /// <summary>
        /// ID del materiale armatura di copriferro a sinistra.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("MaterialReinforcementLeftKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialReinforcementLeftKey
        {
            get { return base.MaterialReinforcementLeftKey; }
            set { base.MaterialReinforcementLeftKey = value; }
        }

        /// <summary>
        /// Flag per identificare se c'è un'armatura a destra o meno.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("ReinforcementRight", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool isReinfRight
        {
            get { return base.isReinfRight; }
            set { base.isReinfRight = value; }
        }

        /// <summary>
        /// Spessore di copriferro in alto a destra.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("TreinfTopRight", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float TreinfTopRight
        {
            get { return base.TreinfTopRight; }
            set { base.TreinfTopRight = value; }
        }

        /// <summary>
        /// Spessore di copriferro in basso a destra.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("TreinfBotRight", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float TreinfBotRight
        {
            get { return base.TreinfBotRight; }
            set { base.TreinfBotRight = value; }
        }

        /// <summary>
        /// ID del materiale armatura di copriferro a destra.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("MaterialReinforcementRightKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialReinforcementRightKey
        {
            get { return base.MaterialReinforcementRightKey; }
            set { base.MaterialReinforcementRightKey = value; }
        }

        /// <summary>
        /// Altezza fondazione.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [DefaultVal(0)]
        [Serialize("Hf", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Hf
        {
            get { return base.Hf; }
            set { base.Hf = value; }
        }

        /// <summary>
        /// Base fondazione sx.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("B1f", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float B1f
        {
            get { return base.B1f; }
            set { base.B1f = value; }
        }

        /// <summary>
        /// Base fondazione dx.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("B3f", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float B3f
        {
            get { return base.B3f; }
            set { base.B3f = value; }
        }

        /// <summary>
        /// Debordo fondazione sx.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("W1f", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float W1f
        {
            get { return base.W1f; }
            set { base.W1f = value; }
        }

        /// <summary>
        /// Debordo fondazione dx.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("W3f", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float W3f
        {
            get { return base.W3f; }
            set { base.W3f = value; }
        }

        /// <summary>
        /// Costante di sottofondo.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Kx", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Kx
        {
            get { return base.Kx; }
            set { base.Kx = value; }
        }

        /// <summary>
        /// Costante di sottofondo.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Ky", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Ky
        {
            get { return base.Ky; }
            set { base.Ky = value; }
        }

        /// <summary>
        /// Costante di sottofondo.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Kz", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Kz
        {
            get { return base.Kz; }
            set { base.Kz = value; }
        }

        /// <summary>
        /// Costante di sottofondo.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Krx", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Krx
        {
            get { return base.Krx; }
            set { base.Krx = value; }
        }

        /// <summary>
        /// Costante di sottofondo.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Kry", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Kry
        {
            get { return base.Kry; }
            set { base.Kry = value; }
        }

        /// <summary>
        /// Costante di sottofondo.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Krz", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Krz
        {
            get { return base.Krz; }
            set { base.Krz = value; }
        }

        /// <summary>
        /// Sistema di riferimento del punto di impalcato.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Name("ReferenceSystemE1")]
        public Vector3 ReferenceSystemE1
        {
            // Reads and writes through ReferenceSystem, which must be non-null here. Vector3 is a
            // struct, so the caller gets a copy of the axis and the setter replaces it whole.
            get { return ReferenceSystem.e1; }
            set { ReferenceSystem.e1 = value; }
        }

        /// <summary>
        /// Sistema di riferimento del punto di impalcato.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Name("ReferenceSystemE2")]
        public Vector3 ReferenceSystemE2
        {
            get { return ReferenceSystem.e2; }
            set { ReferenceSystem.e2 = value; }
        }

        /// <summary>
        /// Sistema di riferimento del punto di impalcato.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Name("ReferenceSystemE3")]
        public Vector3 ReferenceSystemE3
        {
            get { return ReferenceSystem.e3; }
            set { ReferenceSystem.e3 = value; }
        }

        /// <summary>
        /// Sistema di riferimento del punto di impalcato.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Name("ReferenceSystemOrigin")]
        public Vector3 ReferenceSystemOrigin
        {
            // The origin is persisted as its own column beside the three axes, and all four
            // rebuild the same ReferenceSystem.
            get { return ReferenceSystem.Origin; }
            set { ReferenceSystem.Origin = value; }
        }

        /// <summary>
        /// Flag per identificare i vincoli di spostamento.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IsFixDirX", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixDirX
        {
            get { return base.IsFixDirX; }
            set { base.IsFixDirX = value; }
        }

        /// <summary>
        /// Flag per identificare i vincoli di spostamento.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IsFixDirY", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixDirY
        {
            get { return base.IsFixDirY; }
            set { base.IsFixDirY = value; }
        }

        /// <summary>
        /// Flag per identificare i vincoli di spostamento.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IsFixDirZ", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixDirZ
        {
            get { return base.IsFixDirZ; }
            set { base.IsFixDirZ = value; }
        }

        /// <summary>
        /// Flag per identificare i vincoli di spostamento.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IsFixRotDirX", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixRotDirX
        {
            get { return base.IsFixRotDirX; }
            set { base.IsFixRotDirX = value; }
        }

        /// <summary>
        /// Flag per identificare i vincoli di spostamento.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IsFixRotDirY", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixRotDirY
        {
            get { return base.IsFixRotDirY; }
            set { base.IsFixRotDirY = value; }
        }

        /// <summary>
        /// Flag per identificare i vincoli di spostamento.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IsFixRotDirZ", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixRotDirZ
        {
            get { return base.IsFixRotDirZ; }
            set { base.IsFixRotDirZ = value; }
        }

        [SavedToDb("dbo.Abutment")]
        [Serialize("AbutmentKind", null, true, int.MaxValue, false, 0, false, false, false)]
        public kindOfAbutment AbutmentKind { get; set; }

        /// <summary>
        /// Flag per identificare se la spinta passiva è da sinistra o meno.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("SpintaPassivaSX", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool SpintaPassivaSX
        {
            get { return base.SpintaPassivaSX; }
            set { base.SpintaPassivaSX = value; }
        }

        /// <summary>
        /// Flag per identificare se la spinta passiva è da destra o meno.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("SpintaPassivaDX", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool SpintaPassivaDX
        {
            get { return base.SpintaPassivaDX; }
            set { base.SpintaPassivaDX = value; }
        }

        /// <summary>
        /// Altezza spinta passiva della struttura sinistra.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Hsp1", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Hsp1
        {
            get { return base.Hsp1; }
            set { base.Hsp1 = value; }
        }

        /// <summary>
        /// Altezza spinta passiva della struttura destra.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Hsp2", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Hsp2
        {
            get { return base.Hsp2; }
            set { base.Hsp2 = value; }
        }

        /// <summary>
        /// Ascissa iniziale sfregio.        
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Xstart", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Xstart
        {
            get { return base.Xstart; }
            set { base.Xstart = value; }
        }

        /// <summary>
        /// Ascissa finale sfregio.        
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Xend", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Xend
        {
            get { return base.Xend; }
            set { base.Xend = value; }
        }

        /// <summary>
        /// Lunghezza componente in direzione trasversale.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("Blength", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Blength
        {
            get { return base.Blength; }
            set { base.Blength = value; }
        }

        /// <summary>
        /// Indica se barra multipla di dimensioni edificio aggiuntivi è selezionata.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [Serialize("IsCheckBoxex", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IsCheckBoxex { get; set; }
        #endregion Proprietà

        #region Costruttori
        /// <summary>
        /// Runs Init only. Unlike the kind constructor it never reads the wizard data, so it can be
        /// used before a bridge model exists.
        /// </summary>
        public Abutment()
        {
            Init();
        }

        /// <summary>
        /// Inizializza i valori di default.
        /// </summary>
        /// <param name="kind">Indica se la spalla è la sx o la dx del ponte.</param>
        private void Inizializza(kindOfAbutment kind)
        {
            // Needs the model's wizard data to be a WizardBridge with at least one entry in
            // DataList. Otherwise the cast gives null, or the index throws, before any default is
            // set.
            WizardBridge wizardData = Model.GetIstance().WizardData as WizardBridge;

            // Init runs first so the values below overwrite whatever it sets. Moving it after them
            // would reset the defaults.
            Init();
            if (kind == kindOfAbutment.Sinistra)
            {
                H = 500f;
                w1 = 0f;
                
                // The deck width drives w2 only when the first wizard entry is a BridgeDefinition.
                // Any other type falls back to 1200.
                var bridgeDef = wizardData.DataList[0] as BridgeDefinition;
                if (bridgeDef != null)
                    w2 = bridgeDef.Width;
                else
                    w2 = 1200f;
                
                w3 = 0f;

                // Only b2 gets a nonzero default (400). b1 and b3 start at 0.
                b1 = 0f;
                b2 = 400;
                b3 = 0f;

                Hf = 0f;
                B1f = 0f;
                B3f = 0f;
                W1f = 0f;
                W3f = 0f;
                // Of the six spring constants only Kz gets a nonzero default (0.1). The
                // translational and rotational springs in the other directions start at 0.
                Kx = 0f;
                Ky = 0f;
                Kz = 0.1f;
                Krx = 0f;
                Kry = 0f;
                Krz = 0f;
                

                // Both heights start at 500 whichever side is active. SetSpintaPassiva later
                // zeroes the height of the inactive side.
                Hsp1 = 500;
                Hsp2 = 500;
                // A left abutment takes passive thrust from the left only. The right branch below
                // mirrors this.
                SpintaPassivaSX = true;
                SpintaPassivaDX = false;
            }
            else
            {
                H = 500f;
                w1 = 0f;

                var bridgeDef = wizardData.DataList[0] as BridgeDefinition;
                if (bridgeDef != null)
                    w2 = bridgeDef.Width;
                else
                    w2 = 1200f;

                w3 = 0f;

                b1 = 0f;
                b2 = 400;
                b3 = 0f;

                Hf = 0f;
                B1f = 0f;
                B3f = 0f;
                W1f = 0f;
                W3f = 0f;
                Kx = 0f;
                Ky = 0f;
                Kz = 0.1f;
                Krx = 0f;
                Kry = 0f;
                Krz = 0f;

                Hsp1 = 500;
                Hsp2 = 500;
                SpintaPassivaSX = false;
                SpintaPassivaDX = true;
            }
            // Set after the branch and before anything reads beta or IsCheckBoxBeta, since those
            // accessors choose their backing field from AbutmentKind.
            AbutmentKind = kind;

            VerticalAllignment = VerticalAlignmentEnum.Top;

            // New abutments start fully restrained in all three translations and all three
            // rotations.
            IsFixDirX = true;
            IsFixDirY = true;
            IsFixDirZ = true;
            IsFixRotDirX = true;
            IsFixRotDirY = true;
            IsFixRotDirZ = true;

            // The geotechnical materials of both passive heights default to the same key.
            MaterialKey = 17; //CA20ctrl
            MaterialFoundationKey = 1;
            MaterialGeo1Key = 60;
            MaterialGeo2Key = 60;
        }

        public Abutment(kindOfAbutment kind)
        {
            // Reads the current model's WizardBridge. See Inizializza for the preconditions.
            Inizializza(kind);
        }

        /// <summary>
        /// Copies field by field from other. A null source gives a left abutment with full
        /// defaults, wizard preconditions included.
        /// </summary>
        public Abutment(Abutment other)
        {
            if (other != null)
            {
                H = other.H;
                b1 = other.b1;
                b2 = other.b2;
                b3 = other.b3;
                w1 = other.w1;
                w2 = other.w2;
                w3 = other.w3;
                // The kind is copied along with the geometry, so beta and IsCheckBoxBeta on the
                // copy read the same beta field as on the source.
                AbutmentKind = other.AbutmentKind;
                VerticalAllignment = other.VerticalAllignment;
                Hf = other.Hf;
                B1f = other.B1f;
                B3f = other.B3f;
                W1f = other.W1f;
                W3f = other.W3f;
                Kx = other.Kx;
                Ky = other.Ky;
                Kz = other.Kz;
                Krx = other.Krx;
                Kry = other.Kry;
                Krz = other.Krz;
                IsFixDirX = other.IsFixDirX;
                IsFixDirY = other.IsFixDirY;
                IsFixDirZ = other.IsFixDirZ;
                IsFixRotDirX = other.IsFixRotDirX;
                IsFixRotDirY = other.IsFixRotDirY;
                IsFixRotDirZ = other.IsFixRotDirZ;
                // A new ReferenceSystem is built from the source's, so moving the copy's axes or
                // origin goes through its own instance rather than through the source's.
                ReferenceSystem = new ReferenceSystem(other.ReferenceSystem);
                Hsp1 = other.Hsp1;
                Hsp2 = other.Hsp2;
                SpintaPassivaSX = other.SpintaPassivaSX;
                SpintaPassivaDX = other.SpintaPassivaDX;
                MaterialKey = other.MaterialKey;
                MaterialFoundationKey = other.MaterialFoundationKey;
                MaterialGeo1Key = other.MaterialGeo1Key;
                MaterialGeo2Key = other.MaterialGeo2Key;
                beta1 = other.beta1;
                beta2 = other.beta2;
                isReinfLeft = other.isReinfLeft;
                TreinfTopLeft = other.TreinfTopLeft;
                TreinfBotLeft = other.TreinfBotLeft;
                MaterialReinforcementLeftKey = other.MaterialReinforcementLeftKey;
                isReinfRight = other.isReinfRight;
                TreinfTopRight = other.TreinfTopRight;
                TreinfBotRight = other.TreinfBotRight;
                MaterialReinforcementRightKey = other.MaterialReinforcementRightKey;
                Xstart = other.Xstart;
                Xend = other.Xend;
                Blength = other.Blength;
            }
            else
            {
                // Same result as new Abutment(kindOfAbutment.Sinistra).
                Inizializza(kindOfAbutment.Sinistra);
            }
        }
        #endregion Costruttori

        #region Metodi

        /// <summary>
        /// Recomputes the passive thrust heights from the current geometry and deck level. Each
        /// height is recomputed only when its side is active and its multiple-edit checkbox is
        /// clear. A cleared side is always set to 0, even if its checkbox is ticked.
        /// </summary>
        public void SetSpintaPassiva()
        {
            // Needs the model's wizard data to be a WizardBridge. When there are no elevations it
            // also needs GetBridgeDefinition to return an object.
            WizardBridge wizardData = Model.GetIstance().WizardData as WizardBridge;

            if (SpintaPassivaSX)
            {
                // Deck elevations take precedence. Zlevel from the bridge definition is used only
                // when no elevations exist.
                if (wizardData.GetBridgeElevations() != null)
                {
                    Elevations elevations = wizardData.GetBridgeElevations();

                    //punto sull'impalcato
                    if (!IschkHsp1)
                    {
                        // Only the left abutment adds the deck level on its own (left) side.
                        // Example: deck Z 120, H 500, Hf 80 gives Hsp1 = 700. A right abutment
                        // with thrust from the left gets H + Hf = 580.
                        if (AbutmentKind == kindOfAbutment.Sinistra)
                            Hsp1 = elevations.GetZ(0f, 3, 0f, false) + H + Hf;
                        else
                            Hsp1 = H + Hf;
                    }
                }
                else
                {
                    // A ticked IschkHsp1 keeps the value entered by the user and skips the
                    // computation.
                    if (!IschkHsp1)
                    {
                        // Same rule as with elevations, but the deck level comes from the bridge
                        // definition's Zlevel.
                        if (AbutmentKind == kindOfAbutment.Sinistra)
                            Hsp1 = wizardData.GetBridgeDefinition().Zlevel + H + Hf;
                        else
                            Hsp1 = H + Hf;
                    }
                }
            }
            else
                Hsp1 = 0;

            // Mirror of the left case: the deck level is added only when the thrust side matches
            // the abutment kind.
            if (SpintaPassivaDX)
            {
                if (wizardData.GetBridgeElevations() != null)
                {
                    Elevations elevations = wizardData.GetBridgeElevations();

                    //punto sull'impalcato
                    if (!IschkHsp2)
                    {
                        // Only destra adds the deck level here, so a left abutment with thrust
                        // from the right gets H + Hf.
                        if (AbutmentKind == kindOfAbutment.Destra)
                            Hsp2 = elevations.GetZ(0f, 3, 0f, false) + H + Hf;
                        else
                            Hsp2 = H + Hf;
                    }
                }
                else
                {
                    if (!IschkHsp2)
                    {
                        // Zlevel is used because no elevations exist. Example: Zlevel 50, H 500,
                        // Hf 0 gives Hsp2 = 550.
                        if (AbutmentKind == kindOfAbutment.Destra)
                            Hsp2 = wizardData.GetBridgeDefinition().Zlevel + H + Hf;
                        else
                            Hsp2 = H + Hf;
                    }
                }
            }
            else
                Hsp2 = 0;
        }
        #endregion Metodi
    }
}
