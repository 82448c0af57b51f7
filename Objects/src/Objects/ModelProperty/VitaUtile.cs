/*
 * Holds the use class, construction type, nominal life and four limit-state Pvr values, and
 * derives from them a use coefficient, descriptive texts and the reference period. The property
 * setters only store values, so SetValues must run again after ClasseDiUso, TipoDiCostruzione or
 * VitaNominale change for the derived values to follow. The constructor sets fixed defaults and
 * then calls SetValues(true).
 */
using TeltaZo;
using System;
using UtilityLibrary.Tipi;

namespace Objects.ModelProperty
{
    [Serializable]
    public class VitaUtile
    {
        private TipoDiCostruzioneEnum _tipoDiCostruzione;

        [SavedToDb("dbo.VitaUtile")]
        [DefaultVal(TipoDiCostruzioneEnum.OpereOrdinarie)]
        [Serialize("TipoDiCostruzione", null, true, int.MaxValue, false, 0, false, false, false)]
        public TipoDiCostruzioneEnum TipoDiCostruzione
        {
            get { return _tipoDiCostruzione; }
            set { _tipoDiCostruzione = value; }
        }

        /// <summary>
        /// The enum member name as text, not the description written by SetValues.
        /// </summary>
        public string TipoDiCostruzioneToString
        {
            get { return _tipoDiCostruzione.ToString(); }
        }

        /// <summary>
        /// Written only by SetValues and, unlike DescrizioneClasseDiUso, carries none of the
        /// attributes.
        /// </summary>
        public string DescrizioneTipoDiCostruzione { get; set; }

        private ClasseDiUsoEnum _classeDiUso;

        [SavedToDb("dbo.VitaUtile")]
        [DefaultVal(ClasseDiUsoEnum.II)]
        [Serialize("ClasseDiUso", null, true, int.MaxValue, false, 0, false, false, false)]
        public ClasseDiUsoEnum ClasseDiUso
        {
            get { return _classeDiUso; }
            set { _classeDiUso = value; }
        }

        [SavedToDb("dbo.VitaUtile")]
        [Serialize("DescrizioneClasseDiUso", null, true, int.MaxValue, false, 0, false, false, false)]
        public string DescrizioneClasseDiUso { get; set; }

        /// <summary>
        /// Overwritten by every SetValues call with VitaNominale times CoefficienteUso, so a value
        /// set directly lasts only until the next call. Convert.ToInt32 rounds to the nearest
        /// integer, with halves going to the even one, rather than truncating: 50 × 0.7 gives 35.
        /// </summary>
        private int _periodoDiRiferimento;

        [SavedToDb("dbo.VitaUtile")]
        [DefaultVal(50)]
        [Serialize("PeriodoDiRiferimento", null, true, int.MaxValue, false, 0, false, false, false)]
        public int PeriodoDiRiferimento
        {
            get { return _periodoDiRiferimento; }
            set { _periodoDiRiferimento = value; }
        }

        [SavedToDb("dbo.VitaUtile")]
        [DefaultVal(50)]
        [Serialize("VitaNominale", null, true, int.MaxValue, false, 0, false, false, false)]
        public float VitaNominale { get; set; }

        [SavedToDb("dbo.VitaUtile")]
        [DefaultVal(1)]
        [Serialize("CoefficienteUso", null, true, int.MaxValue, false, 0, false, false, false)]
        public float CoefficienteUso { get; set; }

        /// <summary>
        /// SetValues leaves these values untouched. ModelPropertyClass hands this object to SetPvr
        /// for non-custom spectra.
        /// </summary>
        private float _PvrSLO;
        private float _PvrSLD;
        private float _PvrSLV;
        private float _PvrSLC;

        [SavedToDb("dbo.VitaUtile")]
        [DefaultVal(0.05f)]
        [Serialize("PvrSLC", null, true, int.MaxValue, false, 0, false, false, false)]
        public float PvrSLC
        {
            get {
                return _PvrSLC;
            }
            set {
                _PvrSLC = value;
            }
        }

        [SavedToDb("dbo.VitaUtile")]
        [DefaultVal(0.10f)]
        [Serialize("PvrSLV", null, true, int.MaxValue, false, 0, false, false, false)]
        public float PvrSLV
        {
            get {
                return _PvrSLV;
            }
            set {
                _PvrSLV = value;
            }
        }

        [SavedToDb("dbo.VitaUtile")]
        [DefaultVal(0.63f)]
        [Serialize("PvrSLD", null, true, int.MaxValue, false, 0, false, false, false)]
        public float PvrSLD
        {
            get {
                return _PvrSLD;
            }
            set {
                _PvrSLD = value;
            }
        }

        [SavedToDb("dbo.VitaUtile")]
        [DefaultVal(0.81f)]
        [Serialize("PvrSLO", null, true, int.MaxValue, false, 0, false, false, false)]
        public float PvrSLO
        {
            get {
                return _PvrSLO;
            }
            set {
                _PvrSLO = value;
            }
        }

        /// <summary>
        /// The fields are set directly to the same values as their DefaultVal attributes.
        /// VitaNominale and CoefficienteUso start at 0 and get their values from SetValues(true):
        /// class II and ordinary works give 1 and 50, so the reference period is 50.
        /// </summary>
        public VitaUtile()
        {
            _tipoDiCostruzione = TipoDiCostruzioneEnum.OpereOrdinarie;
            _classeDiUso = ClasseDiUsoEnum.II;
            _PvrSLO = 81f / 100;
            _PvrSLD = 63f / 100;
            _PvrSLV = 10f / 100;
            _PvrSLC = 5f / 100;

            SetValues(true);
        }

        /// <summary>
        /// true forces the nominal life to its type value; false keeps a user value unless it is
        /// out of range for the type. Worked case: class III (1.5), ordinary works, VitaNominale 60
        /// and false: 60 is not below 50, so it stays and the reference period becomes 90.
        /// </summary>
        public void SetValues(bool defaultValues)
        {
            switch (_classeDiUso)
            {
                case ClasseDiUsoEnum.I:
                    DescrizioneClasseDiUso = "Par. 2.4.2 - Classi d'uso - Costruzioni con presenza solo occasionale di persone, edifici agricoli";
                    CoefficienteUso = 0.7f;
                    break;
                case ClasseDiUsoEnum.II:
                    DescrizioneClasseDiUso = "Par. 2.4.2 - Classi d'uso - Costruzioni il cui uso preveda normali affollamenti, senza contenuti pericolosi per l'ambiente e senza funzioni pubbliche e sociali essenziali. Industrie con attività non pericolose per l’ambiente. Ponti, opere infrastrutturali, reti viarie non ricadenti in Classe d'uso III o in Classe d’uso IV, reti ferroviarie la cui interruzione non provochi situazioni di emergenza. Dighe il cui collasso non provochi conseguenze rilevanti.";
                    CoefficienteUso = 1;
                    break;
                case ClasseDiUsoEnum.III:
                    DescrizioneClasseDiUso = "Par. 2.4.2 - Classi d'uso - Costruzioni il cui uso preveda affollamenti significativi. Industrie con attività pericolose per l'ambiente. Reti viarie extraurbane non ricadenti in Classe d’uso IV. Ponti e reti ferroviarie la cui interruzione provochi situazioni di emergenza. Dighe rilevanti per le conseguenze di un loro eventuale collasso.";
                    CoefficienteUso = 1.5f;
                    break;
                case ClasseDiUsoEnum.IV:
                    DescrizioneClasseDiUso = "Par. 2.4.2 - Classi d'uso - Costruzioni con funzioni pubbliche o strategiche importanti, anche con riferimento alla gestione della protezione civile in caso di calamità. Industrie con attività particolarmente pericolose per l’ambiente. Reti viarie di tipo A o B, di cui al D.M. 5 novembre 2001, n. 6792, Norme funzionali e geometriche per la costruzione delle strade, e di tipo C quando appartenenti ad itinerari di collegamento tra capoluoghi di provincia non altresì serviti da strade di tipo A o B. Ponti e reti ferroviarie di importanza critica per il mantenimento delle vie di comunicazione, particolarmente dopo un evento sismico. Dighe connesse al funzionamento di acquedotti e a impianti di produzione di energia elettrica.";
                    CoefficienteUso = 2;
                    break;
            }

            switch (_tipoDiCostruzione)
            {

                case TipoDiCostruzioneEnum.OpereProvvisorie:
                    DescrizioneTipoDiCostruzione = "Tab. 2.4.I - Vita nominale VN per diversi tipi di opere - Opere provvisorie - Opere provvisionali - Strutture in fase costruttiva";
                    //sistemo anche la vita nominale se non è coerente
                    if (defaultValues || VitaNominale < 0 || VitaNominale > 10)
                    {
                        // With defaults not forced, a value from 0 to 10 is kept; 15 or -1 becomes
                        // 10.
                        VitaNominale = 10;
                    }
                    break;
                case TipoDiCostruzioneEnum.OpereOrdinarie:
                    DescrizioneTipoDiCostruzione = "Tab. 2.4.I - Vita nominale VN per diversi tipi di opere - Opere ordinarie, ponti, opere infrastrutturali e dighe di dimensioni contenute o di importanza normale";
                    //sistemo anche la vita nominale se non è coerente
                    if (defaultValues || VitaNominale < 50)
                    {
                        // This type only raises the value: 30 becomes 50, while 80 stays 80.
                        VitaNominale = 50;
                    }
                    break;
                case TipoDiCostruzioneEnum.GrandiOpere:
                    DescrizioneTipoDiCostruzione = "Tab. 2.4.I - Vita nominale VN per diversi tipi di opere - Grandi opere, ponti, opere infrastrutturali e dighe di grandi dimensioni o di importanza strategica";
                    //sistemo anche la vita nominale se non è coerente
                    if (defaultValues || VitaNominale < 100)
                    {
                        // As with ordinary works, this only raises the value: below 100 becomes
                        // 100, and higher values stay.
                        VitaNominale = 100;
                    }
                    break;
                // Any other construction type leaves VitaNominale and its description unchanged,
                // but the reference period below is still recomputed.
                default:
                    break;
            }

            //Inizializzo il periodo di riferimento
            PeriodoDiRiferimento = Convert.ToInt32(VitaNominale * CoefficienteUso);


        }

        
    }
}
