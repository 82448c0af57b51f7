/*
 * Holds the parameters of a masonry material and turns them into spring constitutive laws for a
 * structural model. SetValuesInSimpleMode derives the working strengths and moduli from
 * per-typology tables. It loads min/max ranges and correction values, picks a base value by the
 * Min/Med/Max settings, multiplies by the product of the enabled corrections, divides by the
 * knowledge-level factor, applies fixed presets and then mirrors the horizontal settings onto the
 * vertical and third directions. SetFiberSection, SetShearFiberSection and SetSlidingFiberSection
 * build flexural, shear and sliding springs from those stored values. GetShearStress and
 * GetSlidingStress drive such a spring through a strain history to sample its stress curve.
 */
using TeltaZo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UtilityLibrary.Tipi;


namespace Objects.Material
{
    /// <summary>
    /// Most members are field-backed properties. The behaviour lives in the two table fillers, the
    /// correction product, the isotropy mirror and the spring builders, which all share state
    /// through these fields. Calling order therefore matters: the table fillers must run before the
    /// base getters and CoefficientiCorrettivi, and SetIsotropic must run after the horizontal
    /// values are final. Several property pairs share one backing field, so writing either name
    /// changes both.
    /// </summary>
    [Serializable]
    [Serialize("HiStrA.Objects.MasonryMaterial")]
    public class MasonryMaterial : MaterialBase
    {
        /// <summary>
        /// Upper clamp for AlfaShear. Keeping the ratio strictly below 1 keeps the sliding modulus
        /// 2*Gd/(1-AlfaShear) finite. At this cap the divisor is 1e-5, so Gd = 100 yields 2e7
        /// instead of a division by zero.
        /// </summary>
        const float MAX_ALFA_SHEAR = 0.99999f;
        /// <summary>
        /// Lower clamp for AlfaShear, so the shear modulus Gd/AlfaShear never divides by zero or by
        /// a negative ratio. With Gd = 100 the floor gives at most 1e7.
        /// </summary>
        const float MIN_ALFA_SHEAR = 1e-05f;


        /// <summary>
        /// ID b.d. categoria documenti storici
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("idCategoria")]
        public int idCategoria
        {
            get { return IdCategoria; }
            set { IdCategoria = value; }
        }
        /// <summary>
        /// Public field behind idCategoria. Both names read and write the same storage, so code may
        /// use either one with the same effect.
        /// </summary>
        public int IdCategoria;

        /// <summary>
        /// Selects which column of the E and G ranges (min, med or max) GetE_base and GetG_base
        /// return. It is independent of ValueSettingStrength, which governs the strengths.
        /// </summary>
        UtilityLibrary.Tipi.ValueSettingEnum _valueSetting;
        /// <summary>
        /// Specifica le impostazioni predefinite delle caratteristiche geometriche e meccaniche
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(UtilityLibrary.Tipi.ValueSettingEnum.Med)]
        [Serialize("ValueSetting")]
        public UtilityLibrary.Tipi.ValueSettingEnum ValueSetting
        {
            get { return _valueSetting; }
            set { _valueSetting = value; }
        }
        /// <summary>
        /// Chooses the strength column for GetFm_base and GetTau0_base. Because it is separate from
        /// ValueSetting, strengths can be taken at Min while the moduli stay at Med, or the
        /// reverse.
        /// </summary>
        UtilityLibrary.Tipi.ValueSettingEnum _valueSettingStrength;
        /// <summary>
        /// Specifica le impostazioni predefinite della resistenza meccanica
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(UtilityLibrary.Tipi.ValueSettingEnum.Med)]
        [Serialize("ValueSettingStrength")]
        public UtilityLibrary.Tipi.ValueSettingEnum ValueSettingStrength
        {
            get { return _valueSettingStrength; }
            set { _valueSettingStrength = value; }
        }
        bool _IsExistent;
        /// <summary>
        /// Specifica se il materiale è esistente o di nuova costruzione
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("IsExistent")]
        public bool IsExistent
        {
            get { return _IsExistent; }
            set { _IsExistent = value; }
        }
        bool _SimpleMode;
        /// <summary>
        /// Specifica la modalità da utilizzare per assegnare le caratteristiche meccaniche e deformabili
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(false)]
        [Serialize("SimpleMode")]
        public bool SimpleMode
        {
            get { return _SimpleMode; }
            set { _SimpleMode = value; }
        }

        /// <summary>
        /// Passed straight to the hysteretic flexural law in SetFiberSection, next to
        /// DuctComprRockingHor. SetValuesInSimpleMode resets it to false while enabling tensile
        /// ductility through IsDuctTraz.
        /// </summary>
        bool _IsDuctCompr;
        /// <summary>
        /// Indica se sono ammesse deformazioni plastiche a compressione per la CLB biliniare
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("IsDuctCompr")]
        public bool IsDuctCompr
        {
            get { return _IsDuctCompr; }
            set { _IsDuctCompr = value; }
        }
        /// <summary>
        /// Companion of IsDuctCompr for tension. It reaches the same hysteretic law call, and
        /// simple mode sets it to true.
        /// </summary>
        bool _IsDuctTraz;
        /// <summary>
        /// Indica se sono ammesse deformazioni plastiche a trazione per la CLB biliniare
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("IsDuctTraz")]
        public bool IsDuctTraz
        {
            get { return _IsDuctTraz; }
            set { _IsDuctTraz = value; }
        }

        /// <summary>
        /// Coefficiente di riduzione per tenere conto del livello di conoscenza
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(UtilityLibrary.Tipi.LivelloConoscenza.LC2)]
        [Serialize("LC_")]
        public UtilityLibrary.Tipi.LivelloConoscenza LC_
        {
            get { return LC; }
            set { LC = value; }
        }

        /// <summary>
        /// Knowledge level read by SetValuesInSimpleMode to obtain the confidence factor FC from
        /// RegulationNTC08.GetFC. LC_ wraps this field, so changing either one changes the divisor
        /// applied to FmHor, fvk0d, Ehor and Gd on the next simple-mode run.
        /// </summary>
        public UtilityLibrary.Tipi.LivelloConoscenza LC;



        /// <summary>
        /// Assegna i valori predefiniti utilizzando le caratteristiche geometriche
        /// </summary>
        public void SetValuesInSimpleMode()
        {
            // Both tables must be loaded first. C8A.2.1 fills the ranges and their medians that
            // the Get*_base methods read, and C8A.2.2 fills the correction values and the cap that
            // CoefficientiCorrettivi uses. Skipping either would leave in place whatever the
            // previously selected typology wrote.
            Set_Table_C8A_2_1_Values();
            Set_Table_C8A_2_2_Values();


            // The base values come from the column chosen by ValueSettingStrength for fm and tau0,
            // and by ValueSetting for E and G. Each result overwrites the working field before
            // scaling, so repeated calls do not compound earlier corrections.
            FmHor = GetFm_base();
            Ehor = GetE_base();
            Gd = GetG_base();
            fvk0d = GetTau0_base();
            float Coeff_Fm, Coeff_Tau, Coeff_E, Coeff_G;
            // Example: MuraturaConciSbozzatiNTC18 with Iniezioni and Intonaco on and Malta and
            // Connessioni off. The product 1.7 * 2 = 3.4 is capped to the typology maximum of 3
            // for all four factors. With ValueSettingStrength Med, fm_med = 0.25, so FmHor becomes
            // 0.75 before the FC division.
            CoefficientiCorrettivi(out Coeff_Fm, out Coeff_Tau, out Coeff_E, out Coeff_G);
            FmHor *= Coeff_Fm;
            fvk0d *= Coeff_Tau;
            Ehor *= Coeff_E;
            Gd *= Coeff_G;

            // The same FC divides all four values. A larger FC therefore lowers every strength and
            // modulus in the same proportion, and their ratios to each other are unchanged.
            float FC = UtilityLibrary.RegulationNTC08.GetFC(LC);

            FmHor /= FC;
            fvk0d /= FC;
            Ehor /= FC;
            Gd /= FC;

            // Tensile strength is derived from the final compressive strength, so this line has to
            // follow the FC division. FmHor 0.1 gives 0.1/20 = 0.005, while FmHor 0.4 gives 0.02
            // and is capped to 0.01.
            FtmHor = Math.Min(FmHor / 20, 0.01f);

            // The assignments from here on set the flexural hysteresis, shear and sliding options
            // to fixed presets. Any earlier user values in these fields are replaced each time
            // simple mode is applied.
            RatioEtCompression = 0.0001f;
            RatioEtTraction = 0.0001f;
            DuctComprRockingHor = 1.5f;
            DuctTrazRockingHor = 1.5f;
            IsDuctCompr = false;
            IsDuctTraz = true;
            UnloadTractionRockingHor = HystereticTypeEnum.Takeda;
            BetaUnloadTractionRockingHor = 1f;
            UnloadCompressionRockingHor = HystereticTypeEnum.Standard;
            BetaUnloadCompressionRockingHor = 0f;
            Gc = 0.03f;
            Gt = 0.0001f;

            TensileCurveType = HystereticTensileCurveTypeEnum.Elastoplastic;
            CompressiveCurveType = HystereticCompressiveCurveTypeEnum.Elastoplastic;

            // Coulomb03Bilinear is neither a law recognised by IsDuctilityShear nor
            // LinearFracture. Under these presets the VonMises shear law therefore receives false
            // as its ductility flag, and GetShearUltimateStrain falls to its default branch.
            ConstitutiveLawMasonryShear = ConstitutiveLawMasonryShearEnum.Coulomb03Bilinear;
            ShearYieldingDomain = ShearYieldingDomainEnum.VonMises;
            FrictionRatioShear = 0.4f;

            // ShearUltimateStrain shares its backing field with DuctilityShear, so this 0.005 is
            // also the ductility value handed to the shear law and the value returned by
            // GetShearUltimateStrain's default branch.
            ShearPlasticStrain = 0.005f;
            ShearUltimateStrain = 0.005f;
            BetaUnloadShear = 0;

            CheckContactArea = false;
            ShearMaxTensileRatio = 0.5f;
            ShearPlasticStiffnessRatio = 0;
            ShearPlasticStiffnessRatio2 = -1;
            ShearReloadStiffnessRatio = 1;
            Bcacovic = 1.5f;
            scorrhor = true;
            // 0.9 lies inside the clamp range, so AlfaShear reads 0.9. The shear law then uses
            // Gd/0.9, about 1.11*Gd, and the sliding law uses 2*Gd/0.1 = 20*Gd.
            AlfaShearUser = 0.9f;
            // Horizontal sliding cohesion copies fvk0d after its correction and FC division. It
            // must stay below those steps to pick up the final value rather than the table value.
            CohesionSlidingHor = fvk0d;
            SlidingPlasticStiffnessRatioHor = 0;
            FrictionRatioSlidingHor = 0.6f;
            SlidingFractureEnergy = false;
            Gs = 0.02f;

            // Clearing the orthotropy flags before SetIsotropic makes it copy both the horizontal
            // flexural group and the horizontal sliding group onto the vertical and
            // third-direction fields.
            _ortpf = false;
            _ortsc = false;
            _orttagl = false;

            SetIsotropic();
        }


        /// <summary>
        /// Imposta i valori presi dalla Tabella C8A.2.2 di NTC08
        /// </summary>
        void Set_Table_C8A_2_2_Values()
        {
            // Each case sets the correction values and _maxCoefficient for the typology. A value
            // of -1 marks a correction that does not apply; CoefficientiCorrettivi skips it
            // because it only multiplies values above zero. Where a case also sets a flag to
            // false, that option is switched off. Where it sets only the value, the user's flag
            // stays as it was.
            ExistentMasonryTypology m = existentMasonryMaterial;
            switch (m)
            {
                // These NTC18 cases disable Giunti, Nucleo and Diatoni and set a nonzero
                // _maxCoefficient, so the product of enabled factors is capped per typology. Here
                // the cap is 1.8.
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaMattoniPieniNTC18:
                    Giunti = false;  GiuntiValue = -1;
                    Nucleo = false;  NucleoValue = -1;
                    Diatoni = false; DiatoniValue = -1;
                    Malta = false; MaltaValue = -1;
                    Ricorsi = false; RicorsiValue = -1;
                    // For solid brick, Malta stays off, while connections, injections, reinforced
                    // plaster and repointing keep their values for use when enabled.
                    ConnessioniValue = 1.3f;
                    IniezioniValue = 1.2f;
                    IntonacoValue = 1.5f;
                    RistilaturaValue = 1.2f;
                    _maxCoefficient = 1.8f;
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlocchiLapideiNTC18:
                    Giunti = false;  GiuntiValue = -1;
                    Nucleo = false;  NucleoValue = -1;
                    Diatoni = false; DiatoniValue = -1;
                    MaltaValue = 1.2f;
                    Ricorsi = false; RicorsiValue = -1;
                    ConnessioniValue = 1.2f;
                    IniezioniValue = 1.2f;
                    IntonacoValue = 1.2f;
                    Ristilatura = false; RistilaturaValue = -1;
                    _maxCoefficient = 1.4f;
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaConciRegolariPietraTeneraNTC18:
                    Giunti = false; GiuntiValue = -1;
                    Nucleo = false; NucleoValue = -1;
                    Diatoni = false; DiatoniValue = -1;
                    MaltaValue = 1.6f;
                    Ricorsi = false; RicorsiValue = -1;
                    ConnessioniValue = 1.2f;
                    IniezioniValue = 1.2f;
                    IntonacoValue = 1.5f;
                    RistilaturaValue = 1.2f;
                    _maxCoefficient = 1.8f;
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaIrregolarePietraTeneraNTC18:
                    Giunti = false;  GiuntiValue = -1;
                    Nucleo = false;  NucleoValue = -1;
                    Diatoni = false; DiatoniValue = -1;
                    MaltaValue = 1.5f;
                    RicorsiValue = 1.2f;
                    ConnessioniValue = 1.3f;
                    IniezioniValue = 1.4f;
                    IntonacoValue = 1.7f;
                    RistilaturaValue = 1.1f;
                    _maxCoefficient = 2;
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaPietraSpaccoNTC18:
                    Giunti = false; GiuntiValue = -1;
                    Nucleo = false; NucleoValue = -1;
                    Diatoni = false; DiatoniValue = -1;
                    MaltaValue = 1.3f;
                    RicorsiValue = 1.1f;
                    ConnessioniValue = 1.3f;
                    IniezioniValue = 1.5f;
                    IntonacoValue = 1.5f;
                    RistilaturaValue = 1.4f;
                    _maxCoefficient = 2.4f;
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaConciSbozzatiNTC18:
                    Giunti = false; GiuntiValue = -1;
                    Nucleo = false; NucleoValue = -1;
                    Diatoni = false; DiatoniValue = -1;
                    MaltaValue = 1.4f;
                    RicorsiValue = 1.2f;
                    ConnessioniValue = 1.5f;
                    IniezioniValue = 1.7f;
                    IntonacoValue = 2;
                    RistilaturaValue = 1.5f;
                    _maxCoefficient = 3;
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaPietrameDisordinataNTC18:
                    Giunti = false; GiuntiValue = -1;
                    Nucleo = false; NucleoValue = -1;
                    Diatoni = false; DiatoniValue = -1;
                    MaltaValue = 1.5f;
                    RicorsiValue = 1.3f;
                    ConnessioniValue = 1.5f;
                    IniezioniValue = 2;
                    IntonacoValue = 2.5f;
                    RistilaturaValue = 1.6f;
                    _maxCoefficient = 3.5f;
                    break;
                // ----------------
                //Pietra tenera
                // ----------------
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaMattoniPieniNTC08:
                    // The NTC08 cases set _maxCoefficient to 0, which disables the cap, so the
                    // full product of enabled factors is used. DiatoniValue is tied to
                    // IntonacoValue here.
                    MaltaValue = 1.5f; GiuntiValue = 1.5f; Ricorsi = false; RicorsiValue = -1; ConnessioniValue = 1.3f;
                    // A NucleoValue below 1 turns the poorly connected core into a reduction. With
                    // only Nucleo enabled, 0.7 lowers fm, tau0, E and G to 70% of the table value.
                    NucleoValue = 0.7f; IniezioniValue = 1.5f; IntonacoValue = 1.5f;
                    DiatoniValue = IntonacoValue; Ristilatura = false; RistilaturaValue = -1;
                    _maxCoefficient = 0;
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlocchiLapideiNTC08:
                    MaltaValue = 1.2f; GiuntiValue = 1.2f; Ricorsi = false; RicorsiValue = -1; ConnessioniValue = 1.2f;
                    NucleoValue = 0.7f; IniezioniValue = 1.2f; IntonacoValue = 1.2f;
                    DiatoniValue = IntonacoValue; Ristilatura = false; RistilaturaValue = -1;
                    _maxCoefficient = 0;
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaConciPietraTeneraNTC08:
                    MaltaValue = 1.5f;
                    GiuntiValue = 1.5f;
                    Ricorsi = false;
                    RicorsiValue = -1;
                    ConnessioniValue = 1.5f;
                    NucleoValue = 0.9f;
                    IniezioniValue = 1.7f;
                    IntonacoValue = 2;
                    DiatoniValue = IntonacoValue;
                    Ristilatura = false;
                    RistilaturaValue = -1;
                    _maxCoefficient = 0;
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaPietraSpaccoNTC08:
                    MaltaValue = 1.3f;
                    Giunti = false;    GiuntiValue = -1;
                    RicorsiValue = 1.1f;
                    ConnessioniValue = 1.3f;
                    NucleoValue = 0.8f;
                    IniezioniValue = 1.5f;
                    IntonacoValue = 1.5f;
                    DiatoniValue = IntonacoValue;
                    Ristilatura = false;  RistilaturaValue = -1;
                    _maxCoefficient = 0;
                    break;

                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaConciSbozzatiNTC08:
                    MaltaValue = 1.4f; GiuntiValue = 1.2f; RicorsiValue = 1.2f; ConnessioniValue = 1.5f;
                    NucleoValue = 0.8f; IniezioniValue = 1.7f; IntonacoValue = 2;
                    DiatoniValue = IntonacoValue; Ristilatura = false; RistilaturaValue = -1;
                    _maxCoefficient = 0;
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaPietrameDisordinataNTC08:
                    MaltaValue = 1.5f;
                    Giunti = false; GiuntiValue = -1;
                    RicorsiValue = 1.3f;
                    ConnessioniValue = 1.5f;
                    NucleoValue = 0.9f;
                    IniezioniValue = 2;
                    IntonacoValue = 2.5f;
                    DiatoniValue = IntonacoValue;
                    Ristilatura = false;
                    RistilaturaValue = -1;
                    _maxCoefficient = 0;
                    break;

                // Semi-solid brick under NTC18 keeps only Malta (1.2) and Intonaco (1.3) as
                // possible corrections, capped at 1.3. Both enabled would give 1.56, which is
                // capped to 1.3.
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaMattoniSemipieniNTC18:
                    Giunti = false;      GiuntiValue = -1;
                    Nucleo = false;      NucleoValue = -1;
                    Diatoni = false;     DiatoniValue = -1;
                    MaltaValue = 1.2f;
                    Ricorsi = false;     RicorsiValue = -1;
                    Connessioni = false; ConnessioniValue = -1;
                    Iniezioni = false;   IniezioniValue = -1;
                    IntonacoValue = 1.3f;
                    Ristilatura = false; RistilaturaValue = -1;
                    _maxCoefficient = 1.3f;
                    break;
                // These NTC08 typologies and any unlisted one share this branch. Every correction
                // value is set to -1 and every flag to false, so the coefficients stay at 1 and
                // simple mode uses the table values unmodified.
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlcocchiCalcestruzzoSemipieniNTC08:
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlocchiCalcestruzzoNTC08:
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlocchiLateriziSemipieniGiuntiSeccoNTC08:
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlocchiLateriziSemipieniNTC08:
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaMattoniSemipieniNTC08:
                default:
                    MaltaValue = -1;
                    GiuntiValue = -1;
                    RicorsiValue = -1;
                    ConnessioniValue = -1;
                    NucleoValue = -1;
                    IniezioniValue = -1;
                    IntonacoValue = -1;
                    DiatoniValue = IntonacoValue;

                    Malta = false;
                    Giunti = false;
                    Ricorsi = false;
                    Connessioni = false;
                    Nucleo = false;
                    Iniezioni = false;
                    Intonaco = false;
                    Diatoni = false;
                    Ristilatura = false; RistilaturaValue = -1;
                    _maxCoefficient = 0;
                    break;
            }

            //Malta fresca o Iniezioni con miscele leganti 
            if (Malta)
            {
                Iniezioni = false;
                IniezioniValue = -1;
            }

            //Iniezioni con miscele leganti
            if (Iniezioni)
            {
                Malta = false;
                MaltaValue = -1;
            }

            //Conesioni trasversali
            //Intonaco armato
            //Diatoni in percentuale uguali all'8% che non
            // poggiano su nulla delle fondazioni
            if (Connessioni)
            {
                Intonaco = false;
                IntonacoValue = -1;
            }
            if (Diatoni)
            {
                Intonaco = false;
                IntonacoValue = -1;
            }
            // Intonaco survives to this point only when neither Connessioni nor Diatoni is
            // enabled. The block then marks their values -1 so later product calculations cannot
            // pick them up.
            if (Intonaco)
            {
                Connessioni = false;
                ConnessioniValue = -1;
                Diatoni = false;
                DiatoniValue = -1;
            }
           
        }


        /// <summary>
        /// Imposta i valori presi dalla Tabella C8A.2.1 di NTC08
        /// </summary>
        void Set_Table_C8A_2_1_Values()
        {
            //Valori ponderati dai fattori di conoscenza usati come parametri di default

            ExistentMasonryTypology m = existentMasonryMaterial;

            // Fills the compressive and shear strength ranges, the E and G ranges and the specific
            // weight w for the selected typology. A typology without a case reaches default, which
            // changes nothing, so the ranges of the previously loaded typology remain in place.
            switch (m)
            {
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaMattoniSemipieniNTC18:
                    fm_min = 0.50f;
                    fm_max = 0.80f;
                    fvk0_min = 0.008f;
                    fvk0_max = 0.017f;

                    E_min = 350f;
                    E_max = 560f;
                    G_min = 87.5f;
                    G_max = 140;
                    w = 0.000015f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaMattoniPieniNTC18:
                    fm_min = 0.26f;
                    fm_max = 0.46f;
                    fvk0_min = 0.005f;
                    fvk0_max = 0.013f;

                    E_min = 120f;
                    E_max = 180;
                    G_min = 40;
                    G_max = 60;
                    w = 0.000018f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlocchiLapideiNTC18:
                    fm_min = 0.58f;
                    fm_max = 0.82f;
                    fvk0_min = 0.009f;
                    fvk0_max = 0.012f;

                    E_min = 240;
                    E_max = 330;
                    G_min = 80;
                    G_max = 110;
                    w = 0.000022f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaConciRegolariPietraTeneraNTC18:
                    fm_min = 0.2f;
                    fm_max = 0.32f;
                    fvk0_min = 0.004f;
                    fvk0_max = 0.008f;

                    E_min = 120f;
                    E_max = 162;
                    G_min = 40;
                    G_max = 50;
                    w = 0.000013f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaIrregolarePietraTeneraNTC18:
                    fm_min = 0.14f;
                    fm_max = 0.22f;
                    fvk0_min = 0.0028f;
                    fvk0_max = 0.0042f;

                    E_min = 90;
                    E_max = 126;
                    G_min = 30;
                    G_max = 42;
                    w = 0.000013f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaPietraSpaccoNTC18:
                    fm_min = 0.26f;
                    fm_max = 0.38f;
                    fvk0_min = 0.0056f;
                    fvk0_max = 0.0074f;

                    E_min = 150;
                    E_max = 198;
                    G_min = 50;
                    G_max = 66;
                    w = 0.000021f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaConciSbozzatiNTC18:
                    fm_min = 0.2f;
                    fm_max = 0.3f;
                    fvk0_min = 0.0035f;
                    fvk0_max = 0.0051f;

                    E_min = 102;
                    E_max = 144;
                    G_min = 34;
                    G_max = 48;
                    w = 0.000020f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaPietrameDisordinataNTC18:
                    fm_min = 0.1f;
                    fm_max = 0.2f;
                    fvk0_min = 0.0018f;
                    fvk0_max = 0.0032f;

                    E_min = 69;
                    E_max = 105;
                    G_min = 23;
                    G_max = 35;
                    w = 0.000019f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlcocchiCalcestruzzoSemipieniNTC08:
                    fm_min = 0.3f;
                    fm_max = 0.44f;
                    fvk0_min = 0.018f;
                    fvk0_max = 0.024f;

                    E_min = 240;
                    E_max = 352;
                    G_min = 60;
                    G_max = 88;
                    w = 0.000014f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlocchiCalcestruzzoNTC08:
                    fm_min = 0.15f;
                    fm_max = 0.2f;
                    fvk0_min = 0.0095f;
                    fvk0_max = 0.0125f;

                    E_min = 120;
                    E_max = 160;
                    G_min = 30;
                    G_max = 40;
                    w = 0.000012f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlocchiLateriziSemipieniGiuntiSeccoNTC08:
                    fm_min = 0.3f;
                    fm_max = 0.4f;
                    fvk0_min = 0.01f;
                    fvk0_max = 0.013f;

                    E_min = 270;
                    E_max = 360;
                    G_min = 81;
                    G_max = 108;
                    w = 0.000011f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlocchiLateriziSemipieniNTC08:
                    fm_min = 0.4f;
                    fm_max = 0.6f;
                    fvk0_min = 0.03f;
                    fvk0_max = 0.04f;

                    E_min = 360;
                    E_max = 540;
                    G_min = 108;
                    G_max = 162;
                    w = 0.000012f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaMattoniSemipieniNTC08:
                    fm_min = 0.5f;
                    fm_max = 0.8f;
                    fvk0_min = 0.024f;
                    fvk0_max = 0.032f;

                    E_min = 350f;
                    E_max = 560f;
                    G_min = 87.5f;
                    G_max = 140;
                    w = 0.000015f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaMattoniPieniNTC08:
                    fm_min = 0.24f;
                    fm_max = 0.4f;
                    fvk0_min = 0.006f;
                    fvk0_max = 0.0092f;

                    E_min = 120f;
                    E_max = 180;
                    G_min = 40;
                    G_max = 60;
                    w = 0.000018f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaBlocchiLapideiNTC08:
                    fm_min = 0.6f;
                    fm_max = 0.8f;
                    fvk0_min = 0.009f;
                    fvk0_max = 0.012f;

                    E_min = 240;
                    E_max = 320;
                    G_min = 78;
                    G_max = 94;
                    w = 0.000022f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaConciPietraTeneraNTC08:
                    fm_min = 0.14f;
                    fm_max = 0.24f;
                    fvk0_min = 0.0028f;
                    fvk0_max = 0.0042f;

                    E_min = 90;
                    E_max = 126;
                    G_min = 30;
                    G_max = 42;
                    w = 0.000016f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaPietraSpaccoNTC08:
                    fm_min = 0.26f;
                    fm_max = 0.38f;
                    fvk0_min = 0.0056f;
                    fvk0_max = 0.0074f;

                    E_min = 150;
                    E_max = 198;
                    G_min = 50;
                    G_max = 66;
                    w = 0.000021f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaConciSbozzatiNTC08:
                    fm_min = 0.2f;
                    fm_max = 0.3f;
                    fvk0_min = 0.0035f;
                    fvk0_max = 0.0051f;

                    E_min = 102;
                    E_max = 144;
                    G_min = 34;
                    G_max = 48;
                    w = 0.000020f; //kg/cm3
                    break;
                case UtilityLibrary.Tipi.ExistentMasonryTypology.MuraturaPietrameDisordinataNTC08:
                    fm_min = 0.1f;
                    fm_max = 0.18f;
                    fvk0_min = 0.002f;
                    fvk0_max = 0.0032f;

                    E_min = 69;
                    E_max = 105;
                    G_min = 23;
                    G_max = 35;
                    w = 0.000019f; //kg/cm3
                    break;
                default:
                    break;
            }

            // Medians are the arithmetic means of each range. For MuraturaMattoniPieniNTC08:
            // fm_med = 0.5*(0.24+0.4) = 0.32, fvk0_med = 0.5*(0.006+0.0092) = 0.0076, E_med = 150
            // and G_med = 50. They are recomputed on every call, including when the switch hit
            // default.
            fm_med = 0.5f * (fm_min + fm_max);
            fvk0_med = 0.5f * (fvk0_min + fvk0_max);
            E_med = 0.5f * (E_min + E_max);
            G_med = 0.5f * (G_min + G_max);
       }


        /// <summary>
        /// Restituisce i coefficienti correttivi per cui applicare i valori di default
        /// </summary>
        /// <param name="Coeff_Fm">Coefficiente di correzione per Fm</param>
        /// <param name="Coeff_Tau">Coefficiente di correzione per Tau0</param>
        /// <param name="Coeff_E">Coefficiente di correzione per E</param>
        /// <param name="Coeff_G">Coefficiente di correzione per G</param>
        public void CoefficientiCorrettivi(out float Coeff_Fm, out float Coeff_Tau, out float Coeff_E, out float Coeff_G)
        {
            // Each factor starts at 1, and every enabled option with a positive value multiplies
            // into it, so the result is the product of the applicable corrections. An option whose
            // value is -1 or 0 is ignored even if its flag is true.
            Coeff_Fm = 1;
            Coeff_Tau = 1;
            Coeff_E = 1;
            Coeff_G = 1;
            if (Malta && MaltaValue > 0)
            {
                Coeff_Fm = Coeff_Fm * MaltaValue;
                Coeff_Tau = Coeff_Tau * MaltaValue;
                Coeff_E = Coeff_E * MaltaValue;
                Coeff_G = Coeff_G * MaltaValue;
            }
            if (Giunti && GiuntiValue > 0)
            {
                Coeff_Fm = Coeff_Fm * GiuntiValue;
                // Thin joints raise shear strength by half their excess over 1. GiuntiValue 1.5
                // gives 1 + 0.5*0.5 = 1.25 for Tau, while Fm, E and G take the full 1.5.
                Coeff_Tau = Coeff_Tau * GetGiuntiSottiliShearStrengthValue();
                Coeff_E = Coeff_E * GiuntiValue;
                Coeff_G = Coeff_G * GiuntiValue;
            }
            // Ricorsi, Connessioni and Diatoni raise only the strengths Fm and Tau. E and G are
            // untouched by these three options.
            if (Ricorsi && RicorsiValue > 0)
            {
                Coeff_Fm = Coeff_Fm * RicorsiValue;
                Coeff_Tau = Coeff_Tau * RicorsiValue;
            }
            if (Connessioni && ConnessioniValue > 0)
            {
                Coeff_Fm = Coeff_Fm * ConnessioniValue;
                Coeff_Tau = Coeff_Tau * ConnessioniValue;
            }
            if (Iniezioni && IniezioniValue > 0)
            {
                Coeff_Fm = Coeff_Fm * IniezioniValue;
                Coeff_Tau = Coeff_Tau * IniezioniValue;
                Coeff_E = Coeff_E * IniezioniValue;
                Coeff_G = Coeff_G * IniezioniValue;
            }
            if (Intonaco && IntonacoValue > 0)
            {
                Coeff_Fm = Coeff_Fm * IntonacoValue;
                Coeff_Tau = Coeff_Tau * IntonacoValue;
                Coeff_E = Coeff_E * IntonacoValue;
                Coeff_G = Coeff_G * IntonacoValue;
            }
            if (Diatoni && DiatoniValue > 0)
            {
                Coeff_Fm = Coeff_Fm * DiatoniValue;
                Coeff_Tau = Coeff_Tau * DiatoniValue;
            }
            if (Nucleo && NucleoValue > 0)
            {
                Coeff_Fm = Coeff_Fm * NucleoValue;
                Coeff_Tau = Coeff_Tau * NucleoValue;
                Coeff_E = Coeff_E * NucleoValue;
                Coeff_G = Coeff_G * NucleoValue;
            }
            if (Ristilatura && RistilaturaValue > 0)
            {
                Coeff_Fm = Coeff_Fm * RistilaturaValue;
                Coeff_Tau = Coeff_Tau * RistilaturaValue;
                Coeff_E = Coeff_E * RistilaturaValue;
                Coeff_G = Coeff_G * RistilaturaValue;
            }

            // A zero _maxCoefficient means no cap, which is the case for every NTC08 typology.
            // Otherwise each factor is limited separately. For example, a product of 3.4 becomes 3
            // for MuraturaConciSbozzatiNTC18, while a Tau of 2.9 stays 2.9.
            if (_maxCoefficient != 0)
            {
                Coeff_Fm = Math.Min(Coeff_Fm, _maxCoefficient);
                Coeff_Tau = Math.Min(Coeff_Tau, _maxCoefficient);
                Coeff_E = Math.Min(Coeff_E, _maxCoefficient);
                Coeff_G = Math.Min(Coeff_G, _maxCoefficient);
            }

            // Each factor is rounded to five decimals through decimal before it is applied, so the
            // strengths and moduli are scaled by the rounded values.
            Coeff_Fm = (float)Math.Round((decimal)Coeff_Fm, 5);
            Coeff_Tau = (float)Math.Round((decimal)Coeff_Tau, 5);
            Coeff_E = (float)Math.Round((decimal)Coeff_E, 5);
            Coeff_G = (float)Math.Round((decimal)Coeff_G, 5);
        }

        /// <summary>
        /// Restituisce il valore di Fm di default
        /// </summary>
        /// <returns>Valore di default di Fm</returns>
        public float GetFm_base()
        {
            // Returns the fm column named by ValueSettingStrength. A setting other than Min, Med
            // or Max leaves the result 0, which would zero FmHor and therefore also FtmHor in
            // simple mode.
            float fm = 0;
            switch (ValueSettingStrength)
            {
                case UtilityLibrary.Tipi.ValueSettingEnum.Min:
                    fm = this.fm_min;
                    break;
                case UtilityLibrary.Tipi.ValueSettingEnum.Med:
                    fm = this.fm_med;
                    break;
                case UtilityLibrary.Tipi.ValueSettingEnum.Max:
                    fm = this.fm_max;
                    break;
            }
            return fm;
        }

        /// <summary>
        /// Restituisce il valore Tau0 di default
        /// </summary>
        /// <returns>Valore di default di Tau0</returns>
        public float GetTau0_base()
        {
            // Uses the same ValueSettingStrength as GetFm_base, so fm and tau0 are taken from the
            // same column. Any other setting returns 0.
            float tau0 = 0;

            switch (ValueSettingStrength)
            {
                case UtilityLibrary.Tipi.ValueSettingEnum.Min:
                    tau0 = this.fvk0_min;
                    break;
                case UtilityLibrary.Tipi.ValueSettingEnum.Med:
                    tau0 = this.fvk0_med;
                    break;
                case UtilityLibrary.Tipi.ValueSettingEnum.Max:
                    tau0 = this.fvk0_max;
                    break;
            }

            return tau0;
        }

        /// <summary>
        /// Restituisce il valore di E di default
        /// </summary>
        /// <returns>Valore di default di E</returns>
        public float GetE_base()
        {

            // E is chosen by ValueSetting, not ValueSettingStrength, so the stiffness column can
            // differ from the strength column.
            float E = 0;
            switch (ValueSetting)
            {
                case UtilityLibrary.Tipi.ValueSettingEnum.Min:
                    E = this.E_min;
                    break;
                case UtilityLibrary.Tipi.ValueSettingEnum.Med:
                    E = this.E_med;
                    break;
                case UtilityLibrary.Tipi.ValueSettingEnum.Max:
                    E = this.E_max;
                    break;
            }

            return E;
        }

        /// <summary>
        /// Restituisce il valore di G di default
        /// </summary>
        /// <returns>Valore di default di G</returns>
        public float GetG_base()
        {
            // Follows the same ValueSetting as GetE_base, keeping E and G paired on one column.
            // Any other setting returns 0.
            float G = 0;

            switch (ValueSetting)
            {
                case UtilityLibrary.Tipi.ValueSettingEnum.Min:
                    G = this.G_min;
                    break;
                case UtilityLibrary.Tipi.ValueSettingEnum.Med:
                    G = this.G_med;
                    break;
                case UtilityLibrary.Tipi.ValueSettingEnum.Max:
                    G = this.G_max;
                    break;
            }

            return G;
        }


        /// <summary>
        /// Both table fillers switch on this typology. Change it before calling
        /// SetValuesInSimpleMode so that the new ranges and corrections are loaded.
        /// </summary>
        ExistentMasonryTypology _existentMasonryMaterial;
        /// <summary>
        ///  Tipologia muraria presa dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(ExistentMasonryTypology.MuraturaMattoniPieniNTC08)]
        [Serialize("existentMasonryMaterial")]
        public ExistentMasonryTypology existentMasonryMaterial
        {
            get { return _existentMasonryMaterial; }
            set { _existentMasonryMaterial = value; }
        }


        /// <summary>
        /// The min/med/max fields for E, G, fm and fvk0 are written by Set_Table_C8A_2_1_Values and
        /// read by the Get*_base methods. Each med is recomputed as the midpoint only when that
        /// table filler runs.
        /// </summary>
        float _E_min;
        /// <summary>
        /// Valore minimo di E preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("E_min")]
        public float E_min
        {
            get { return _E_min; }
            set { _E_min = value; }
        }
        float _E_med;
        /// <summary>
        /// Valore medio di E preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("E_med")]
        public float E_med
        {
            get { return _E_med; }
            set { _E_med = value; }
        }
        float _E_max;
        /// <summary>
        /// Valore massimo di E preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("E_max")]
        public float E_max
        {
            get { return _E_max; }
            set { _E_max = value; }
        }

        float _G_min;
        /// <summary>
        /// Valore minimo di G preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("G_min")]
        public float G_min
        {
            get { return _G_min; }
            set { _G_min = value; }
        }
        float _G_med;
        /// <summary>
        /// Valore medio di G preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("G_med")]
        public float G_med
        {
            get { return _G_med; }
            set { _G_med = value; }
        }
        float _G_max;
        /// <summary>
        /// Valore massimo di G preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("G_max")]
        public float G_max
        {
            get { return _G_max; }
            set { _G_max = value; }
        }

        /// <summary>
        /// Gd is the shear modulus used by the shear and sliding springs. It is passed as tau to
        /// SetQuadDiagonal and SetQuadSlidSpring and is the numerator of both Ef formulas. Simple
        /// mode sets it to G base times Coeff_G divided by FC.
        /// </summary>
        float _Gd;
        /// <summary>
        /// Valore medio di G^vk0 preso dalla tabella della NTC08 utilizzato nei legami costitutivi di risposta a taglio
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Gd")]
        public float Gd
        {
            get { return _Gd; }
            set { _Gd = value; }
        }

        float _fm_min;
        /// <summary>
        /// Valore minimo di f^m preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("fm_min")]
        public float fm_min
        {
            get { return _fm_min; }
            set { _fm_min = value; }
        }
        float _fm_med;

        /// <summary>
        /// Valore medio di f^m preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("fm_med")]
        public float fm_med
        {
            get { return _fm_med; }
            set { _fm_med = value; }
        }
        float _fm_max;
        /// <summary>
        /// Valore massimo di f^m preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("fm_max")]
        public float fm_max
        {
            get { return _fm_max; }
            set { _fm_max = value; }
        }

        float _fmd;

        /// <summary>
        /// Valore medio di f^m preso dalla tabella della NTC08 utilizzato per i legami costitutivi di risposta flessionali
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("fmd")]
        public float fmd
        {
            get { return _fmd; }
            set { _fmd = value; }
        }


        float _fvk0_min;

        /// <summary>
        /// Valore minimo di f^vk0 preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("fvk0_min")]
        public float fvk0_min
        {
            get { return _fvk0_min; }
            set { _fvk0_min = value; }
        }

        float _fvk0_med;

        /// <summary>
        /// Valore medio di f^vk0 preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("fvk0_med")]
        public float fvk0_med
        {
            get { return _fvk0_med; }
            set { _fvk0_med = value; }
        }

        float _fvk0_max;

        /// <summary>
        /// Valore massimo di f^vk0 preso dalla tabella della NTC08
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("fvk0_max")]
        public float fvk0_max
        {
            get { return _fvk0_max; }
            set { _fvk0_max = value; }
        }

        /// <summary>
        /// Shear strength passed to the shear laws as cohesion. Simple mode sets it to tau0 base
        /// times Coeff_Tau divided by FC, then copies it into CohesionSlidingHor.
        /// </summary>
        float _fvk0d;

        /// <summary>
        /// Valore medio di f^vk0 preso dalla tabella della NTC08 utilizzato per i legami costitutivi di risposta a taglio
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("fvk0d")]
        public float fvk0d
        {
            get { return _fvk0d; }
            set { _fvk0d = value; }
        }

        /// <summary>
        /// Returned by GetGamma. The table filler writes a value per typology, and an unlisted
        /// typology keeps the previous one.
        /// </summary>
        float _w;

        /// <summary>
        /// Peso specifico (Mg/mc)
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("w")]
        public float w
        {
            get { return _w; }
            set { _w = value; }
        }

        /// <summary>
        /// Each strengthening or degradation option is a flag plus a correction value.
        /// CoefficientiCorrettivi applies the value only when the flag is true and the value is
        /// positive.
        /// </summary>
        bool _Malta;
        /// <summary>
        /// Malta fresca scadente
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Malta")]
        public bool Malta
        {
            get { return _Malta; }
            set { _Malta = value; }
        }
        float _MaltaValue;
        /// <summary>
        /// Coefficiente correttivo per Malta fresca
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("MaltaValue")] 
        public float MaltaValue
        {
            get { return _MaltaValue; }
            set { _MaltaValue = value; }
        }

        bool _Giunti;
        /// <summary>
        /// Giunti sottili (suggeriti per migliorare le caratteristiche delle murature in pietra esistenti)
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Giunti")]
        public bool Giunti
        {
            get { return _Giunti; }
            set { _Giunti = value; }
        }
        float _GiuntiValue;
        /// <summary>
        /// Coefficiente corretivo per Giunti sottili
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("GiuntiValue")]
        public float GiuntiValue
        {
            get { return _GiuntiValue; }
            set { _GiuntiValue = value; }
        }

        /// <summary>
        /// Halves the deviation of GiuntiValue from 1: 1.2 gives 1.1 and 0.8 gives 0.9.
        /// CoefficientiCorrettivi uses it only for the Tau factor.
        /// </summary>
        public float GetGiuntiSottiliShearStrengthValue()
        {
            return 1 + (GiuntiValue - 1) * 0.5f;
        }

        bool _Ricorsi;
        /// <summary>
        /// Ricorsi in laterizio
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Ricorsi")]
        public bool Ricorsi
        {
            get { return _Ricorsi; }
            set { _Ricorsi = value; }
        }
        float _RicorsiValue;
        /// <summary>
        /// Coefficiente correttivo per Ricorsi in laterizio
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("RicorsiValue")]
        public float RicorsiValue
        {
            get { return _RicorsiValue; }
            set { _RicorsiValue = value; }
        }

        bool _Connessioni;

        /// <summary>
        /// Connessioni trasversali
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Connessioni")]
        public bool Connessioni
        {
            get { return _Connessioni; }
            set { _Connessioni = value; }
        }
        float _ConnessioniValue;
        /// <summary>
        /// Coefficiente correttivo per Connessioni trasversali
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("ConnessioniValue")]
        public float ConnessioniValue
        {
            get { return _ConnessioniValue; }
            set { _ConnessioniValue = value; }
        }

        bool _Nucleo;

        /// <summary>
        /// Nucleo poco connesso
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Nucleo")]
        public bool Nucleo
        {
            get { return _Nucleo; }
            set { _Nucleo = value; }
        }
        float _NucleoValue;
        /// <summary>
        /// Coefficiente correttivo per Nucleo poco connesso
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("NucleoValue")]
        public float NucleoValue
        {
            get { return _NucleoValue; }
            set { _NucleoValue = value; }
        }

        bool _Iniezioni;

        /// <summary>
        /// Iniezioni di miscele leganti
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Iniezioni")]
        public bool Iniezioni
        {
            get { return _Iniezioni; }
            set { _Iniezioni = value; }
        }
        float _IniezioniValue;
        /// <summary>
        /// Coefficiente correttivo per Iniezioni di miscele leganti
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("IniezioniValue")]
        public float IniezioniValue
        {
            get { return _IniezioniValue; }
            set { _IniezioniValue = value; }
        }

        bool _Intonaco;
        /// <summary>
        /// Intonaco armato o connessioni diatone
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Intonaco")]
        public bool Intonaco
        {
            get { return _Intonaco; }
            set { _Intonaco = value; }
        }
        float _IntonacoValue;
        /// <summary>
        /// Coefficiente correttivo per Intonaco o connessioni diatone
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("IntonacoValue")]
        public float IntonacoValue
        {
            get { return _IntonacoValue; }
            set { _IntonacoValue = value; }
        }

        bool _Diatoni;
        /// <summary>
        /// Diatoni
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Diatoni")]
        public bool Diatoni
        {
            get { return _Diatoni; }
            set { _Diatoni = value; }
        }
        float _DiatoniValue;
        /// <summary>
        /// Coefficiente correttive per Diatoni
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("DiatoniValue")]
        public float DiatoniValue
        {
            get { return _DiatoniValue; }
            set { _DiatoniValue = value; }
        }

        bool _Ristilatura;
        /// <summary>
        /// Ristilatura
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Ristilatura")]
        public bool Ristilatura
        {
            get { return _Ristilatura; }
            set { _Ristilatura = value; }
        }
        float _RistilaturaValue;
        /// <summary>
        /// Coefficiente correttivo per Ristilatura
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("RistilaturaValue")]
        public float RistilaturaValue
        {
            get { return _RistilaturaValue; }
            set { _RistilaturaValue = value; }
        }

        /// <summary>
        /// Upper bound on each correction factor, set per typology by Set_Table_C8A_2_2_Values. A
        /// value of 0 disables the bound. The field carries no attributes and no other code here
        /// writes it, so it holds the value from the last table load.
        /// </summary>
        float _maxCoefficient;

        //Tipologia muraria di Nuova Costruzione (Tabella C8.5.I Circolare n. 7 del 21/01/2019)
        public UtilityLibrary.Tipi.NewMasonryTypology newMasonryTopology { get; set; }
        //Categoria di esecuzione (Tabella C8.5.II Circolare n. 7 del 21/01/2019)
        public UtilityLibrary.Tipi.Category categoria { get; set; }


        /// <summary>
        /// Categoria (Tabella C.8.7.1 del Capitolo C.8.7.1.6.1.1 della Circolare n. 7 del 21/01/2019)
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("classe")]
        public UtilityLibrary.Tipi.Classe classe { get; set; }

        /// <summary>
        /// Composizione della classe
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("composizioneClasse")]
        public UtilityLibrary.Tipi.ComposizioneClasse composizioneClasse { get; set; }


        /// <summary>
        /// Classe di esecuzione
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("classeEsecuzione")]
        public UtilityLibrary.Tipi.ClasseEsecuzione classeEsecuzione { get; set; }

        /// <summary>
        /// peso specifico (kN/mc)
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("gammam")]
        public float gammam { get; set; }

        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("prestazioneocomposizione")]
        public bool prestazioneocomposizione { get; set; }  //True in caso di prestazione, false in caso di composizione



        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("fmdichiarata")]
        public float fmdichiarata { get; set; } //N/mmq


        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("nnlinpf")]
        public bool nnlinpf { get; set; } = false; //True se il legame costitutivo in flessione è non lineare


        ConstitutiveLawMasonryFlexionalEnum _constitutiveLawFlex;
        /// <summary>
        /// Tipologia di relazione costitutiva
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("ConstitutiveLawFlex")]
        public ConstitutiveLawMasonryFlexionalEnum ConstitutiveLawFlex
        {
            get { return _constitutiveLawFlex; }
            set { _constitutiveLawFlex = value; }
        }


        /// <summary>
        /// Tensile and compressive curve types drive SetFiberSection. A tensile type other than
        /// Elastic, Elastoplastic or LinearHardening switches the flexural spring to plain linear
        /// elastic. Both types are also passed to the hysteretic law.
        /// </summary>
        HystereticTensileCurveTypeEnum _tensileCurveType = HystereticTensileCurveTypeEnum.Elastoplastic;


        /// <summary>
        /// Tipologia di curva per comportamento a trazione
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("TensileCurveType")]
        public HystereticTensileCurveTypeEnum TensileCurveType
        {
            get { return _tensileCurveType; }
            set { _tensileCurveType = value; }
        }

        HystereticCompressiveCurveTypeEnum _compressiveCurveType = HystereticCompressiveCurveTypeEnum.Elastoplastic;
        /// <summary>
        /// Tipologia di curva per comportamento a compressione
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("CompressiveCurveType")]
        public HystereticCompressiveCurveTypeEnum CompressiveCurveType
        {
            get { return _compressiveCurveType; }
            set { _compressiveCurveType = value; }
        }



        /// <summary>
        /// The vertical curve types are overwritten with the horizontal ones by SetIsotropic
        /// whenever _ortpf is false.
        /// </summary>
        HystereticTensileCurveTypeEnum _tensileCurveTypeVertical = HystereticTensileCurveTypeEnum.Elastoplastic;


        /// <summary>
        /// Tipologia di curva per comportamento a trazione
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("TensileCurveTypeVertical")]
        public HystereticTensileCurveTypeEnum TensileCurveTypeVertical
        {
            get { return _tensileCurveTypeVertical; }
            set { _tensileCurveTypeVertical = value; }
        }

        HystereticCompressiveCurveTypeEnum _compressiveCurveTypeVertical = HystereticCompressiveCurveTypeEnum.Elastoplastic;
        /// <summary>
        /// Tipologia di curva per comportamento a compressione
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("CompressiveCurveTypeVertical")]
        public HystereticCompressiveCurveTypeEnum CompressiveCurveTypeVertical
        {
            get { return _compressiveCurveTypeVertical; }
            set { _compressiveCurveTypeVertical = value; }
        }



        /// <summary>
        /// Gt and Gc are divided by 100 before they reach the hysteretic law in SetFiberSection.
        /// The simple-mode Gt of 0.0001 therefore becomes 1e-6, and Gc of 0.03 becomes 3e-4.
        /// </summary>
        float _gt;
        /// <summary>
        /// Deformazione ultima per trazione
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"),DefaultVal(0.0001f)]
        [Serialize("Gt")]
        public float Gt
        {
            get { return _gt; }
            set { _gt = value;  }
        }


        float _gtVer;
        /// <summary>
        /// Deformazione ultima per trazione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.0001f)]
        [Serialize("GtVer")]
        public float GtVer
        {
            get { return _gtVer; }
            set { _gtVer = value; }
        }


        float _gc;
        /// <summary>
        /// Deformazione ultima per compressione
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(1)]
        [Serialize("Gc")]
        public float Gc
        {
            get { return _gc; }
            set { _gc = value;  }
        }


        float _gcVer;
        /// <summary>
        /// Deformazione ultima per compressione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(1)]
        [Serialize("GcVer")]
        public float GcVer
        {
            get { return _gcVer; }
            set { _gcVer = value; }
        }


        /// <summary>
        /// When false, SetIsotropic copies the horizontal flexural values onto the vertical ones.
        /// SetValuesInSimpleMode clears it before calling SetIsotropic.
        /// </summary>
        bool _ortpf = false;
        /// <summary>
        /// Definisce il grado di ortotropia della risposta flessionale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("ortpf")]
        public bool ortpf
        {
            get { return _ortpf; }
            set { _ortpf = value; }
        }


        /// <summary>
        /// Horizontal flexural modulus. It sets the spring stiffness Ehor*A/L in SetFiberSection,
        /// is the modulus of the hysteretic flexural law and is what GetE returns.
        /// </summary>
        float _Ehor;
        /// <summary>
        /// Modulo elastico longitudinale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Ehor")]
        public float Ehor
        {
            get { return _Ehor; }
            set { _Ehor = value; }
        }
        float _Ever;
        /// <summary>
        /// Modulo elastico trasversale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("Ever")]
        public float Ever
        {
            get { return _Ever; }
            set { _Ever = value; }
        }

        float _ratioEtTraction;
        /// <summary>
        /// Rapporto Et/E in trazione, rapporto tra il modulo elastico plastico e quello elastico
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.0001)]
        [Serialize("RatioEtTraction")]
        public float RatioEtTraction
        {
            get { return _ratioEtTraction; }
            set { _ratioEtTraction = value;  }
        }

        float _ratioEtTractionVer;
        /// <summary>
        /// Rapporto Et/E in trazione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.0001)]
        [Serialize("RatioEtTractionVer")]
        public float RatioEtTractionVer
        {
            get { return _ratioEtTractionVer; }
            set { _ratioEtTractionVer = value; }
        }
        float _ratioEtCompression;
        /// <summary>
        /// Rapporto Et/E in compressione
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.0001)]
        [Serialize("RatioEtCompression")]
        public float RatioEtCompression
        {
            get { return _ratioEtCompression; }
            set { _ratioEtCompression = value;  }
        }

        float _ratioEtCompressionVer;
        /// <summary>
        /// Rapporto Et/E in compressione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.0001)]
        [Serialize("RatioEtCompressionVer")]
        public float RatioEtCompressionVer
        {
            get { return _ratioEtCompressionVer; }
            set { _ratioEtCompressionVer = value; }
        }

        /// <summary>
        /// FmHor and FtmHor are the compressive and tensile strengths given to the hysteretic
        /// flexural law. FmHor is also the compressive limit of the zero-friction fallback law in
        /// SetShearConstitutiveLaw.
        /// </summary>
        float _FmHor;
        /// <summary>
        /// Resistenza flessionale massima in compressione per flessione longitudinale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("FmHor")]
        public float FmHor
        {
            get { return _FmHor; }
            set { _FmHor = value; }
        }
        float _FmVer;
        /// <summary>
        /// Resistenza flessionale massima in compressione per flessione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("FmVer")]
        public float FmVer
        {
            get { return _FmVer; }
            set { _FmVer = value; }
        }
        float _FtmHor;
        /// <summary>
        /// Resistenza flessionale massima in trazione per flessione longitudinale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("FtmHor")]
        public float FtmHor
        {
            get { return _FtmHor; }
            set { _FtmHor = value; }
        }
        float _FtmVer;
        /// <summary>
        /// Resistenza flessionale massima in trazione per flessione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("FtmVer")]
        public float FtmVer
        {
            get { return _FtmVer; }
            set { _FtmVer = value; }
        }

        /// <summary>
        /// Copied to RotationLimitRockingVer by SetIsotropic. SetValuesInSimpleMode does not assign
        /// it, so it keeps its previous value there.
        /// </summary>
        float _RotationLimitRockingHor;
        /// <summary>
        /// Valore limite di rotazione per conseniderare il collasso di un macroelemento (Asiatic method)
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.6f)]
        [Serialize("RotationLimitRockingHor")]
        public float RotationLimitRockingHor
        {
            get { return _RotationLimitRockingHor; }
            set { _RotationLimitRockingHor = value; }
        }

        float _RotationLimitRockingVer;
        /// <summary>
        /// Valore limite di rotazione per conseniderare il collasso di un macroelemento (Asiatic method)
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.6f)]
        [Serialize("RotationLimitRockingVer")]
        public float RotationLimitRockingVer
        {
            get { return _RotationLimitRockingVer; }
            set { _RotationLimitRockingVer = value; }
        }



        /// <summary>
        /// DuctTrazRockingHor and DuctComprRockingHor go to the hysteretic flexural law together
        /// with IsDuctTraz and IsDuctCompr. Simple mode sets both to 1.5.
        /// </summary>
        float _DuctTrazRockingHor;
        /// <summary>
        /// Duttilità massima in trazione (dopo il picco) per flessione longitudinale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(1.5f)]
        [Serialize("DuctTrazRockingHor")]
        public float DuctTrazRockingHor
        {
            get { return _DuctTrazRockingHor; }
            set { _DuctTrazRockingHor = value; }
        }


        float _DuctTrazRockingVer;
        /// <summary>
        /// Duttilità massima in trazione (dopo il picco) per flessione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(1.5f)]
        [Serialize("DuctTrazRockingVer")]
        public float DuctTrazRockingVer
        {
            get { return _DuctTrazRockingVer; }
            set { _DuctTrazRockingVer = value; }
        }


        float _DuctComprRockingVer;
        /// <summary>
        /// Duttilità massima in Compressione (dopo il picco) per flessione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(1.5f)]
        [Serialize("DuctComprRockingVer")]
        public float DuctComprRockingVer
        {
            get { return _DuctComprRockingVer; }
            set { _DuctComprRockingVer = value; }
        }


        float _DuctComprRockingHor;
    /// <summary>
    /// Duttilità massima in Compressione (dopo il picco) per flessione longitudinale
    /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(1.5f)]
        [Serialize("DuctComprRockingHor")]
        public float DuctComprRockingHor
        {
            get { return _DuctComprRockingHor; }
            set { _DuctComprRockingHor = value; }
        }


        HystereticTypeEnum _UnloadTractionRockingHor;
        /// <summary>
        /// Regola di scarico in trazione per flessione longitudinale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(HystereticTypeEnum.Takeda)]
        [Serialize("UnloadTractionRockingHor")]
        public HystereticTypeEnum UnloadTractionRockingHor
        {
            get { return _UnloadTractionRockingHor; }
            set { _UnloadTractionRockingHor = value; }
        }
        /// <summary>
        /// The beta parameters reach the hysteretic law in SetFiberSection, tension first and then
        /// compression. The vertical betas are only filled from these by SetIsotropic.
        /// </summary>
        float _betaUnloadTractionRockingHor = 0;
        /// <summary>
        /// Parametro della regola di scarico in trazione per flessione longitudinale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0)]
        [Serialize("BetaUnloadTractionRockingHor")]
        public float BetaUnloadTractionRockingHor
        {
            get { return _betaUnloadTractionRockingHor; }
            set { _betaUnloadTractionRockingHor = value; }
        }
        HystereticTypeEnum _UnloadTractionRockingVer;
        /// <summary>
        /// Regola di scarico in trazione per flessione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(HystereticTypeEnum.Takeda)]
        [Serialize("UnloadTractionRockingVer")]
        public HystereticTypeEnum UnloadTractionRockingVer
        {
            get { return _UnloadTractionRockingVer; }
            set { _UnloadTractionRockingVer = value; }
        }
        float _betaUnloadTractionRockingVer = 0;
        /// <summary>
        /// Parametro della regola di scarico in trazione per flessione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0)]
        [Serialize("BetaUnloadTractionRockingVer")]
        public float BetaUnloadTractionRockingVer
        {
            get { return _betaUnloadTractionRockingVer; }
            set { _betaUnloadTractionRockingVer = value; }
        }

        HystereticTypeEnum _UnloadCompressionRockingHor;
        /// <summary>
        /// Regola di scarico in cmpressione per flessione longitudinale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(HystereticTypeEnum.Takeda)]
        [Serialize("UnloadCompressionRockingHor")]
        public HystereticTypeEnum UnloadCompressionRockingHor
        {
            get { return _UnloadCompressionRockingHor; }
            set { _UnloadCompressionRockingHor = value; }
        }
        float _betaUnloadCompressionRockingHor = 0;
        /// <summary>
        /// Parametro della regola di scarico in compressione per flessione longitudinale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0)]
        [Serialize("BetaUnloadCompressionRockingHor")]
        public float BetaUnloadCompressionRockingHor
        {
            get { return _betaUnloadCompressionRockingHor; }
            set { _betaUnloadCompressionRockingHor = value; }
        }
        HystereticTypeEnum _UnloadCompressionRockingVer;
        /// <summary>
        /// Regola di scarico in compressione per flessione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(HystereticTypeEnum.Takeda)]
        [Serialize("UnloadCompressionRockingVer")]
        public HystereticTypeEnum UnloadCompressionRockingVer
        {
            get { return _UnloadCompressionRockingVer; }
            set { _UnloadCompressionRockingVer = value; }
        }
        float _betaUnloadCompressionRockingVer = 0;
        /// <summary>
        /// Parametro della regola di scarico in compressione per flessione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0)]
        [Serialize("BetaUnloadCompressionRockingVer")]
        public float BetaUnloadCompressionRockingVer
        {
            get { return _betaUnloadCompressionRockingVer; }
            set { _betaUnloadCompressionRockingVer = value; }
        }


        /// <summary>
        /// CriterioSnervamento and ShearYieldingDomain both wrap _ShearYieldingDomain.
        /// SetShearConstitutiveLaw switches on CriterioSnervamento to choose a Coulomb, VonMises or
        /// Linear shear law.
        /// </summary>
        ShearYieldingDomainEnum _ShearYieldingDomain;
    /// <summary>
    /// Dominio di snervamento per risposta a taglio
    /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("CriterioSnervamento")]
        [DefaultValue(ShearYieldingDomainEnum.Linear)]
        public ShearYieldingDomainEnum CriterioSnervamento
        {
            get
            {
                return _ShearYieldingDomain;
            }
            set
            {
                _ShearYieldingDomain = value;
            }
        }


        /// <summary>
        /// Alias over the same field. Simple mode writes VonMises through it, which is what
        /// CriterioSnervamento then returns.
        /// </summary>
        public ShearYieldingDomainEnum ShearYieldingDomain
        {
            get { return _ShearYieldingDomain; }
            set { _ShearYieldingDomain = value; }
        }


        /// <summary>
        /// Chooses how GetShearUltimateStrain derives the ultimate strain. It also sets, through
        /// isFractureEnergyShear and IsDuctilityShear, the fracture-energy and ductility flags
        /// handed to the shear law.
        /// </summary>
        ConstitutiveLawMasonryShearEnum _ConstitutiveLawMasonryShear = UtilityLibrary.Tipi.ConstitutiveLawMasonryShearEnum.Coulomb03;
        /// <summary>
        /// Tipologia di legame costitutivo per taglio
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(ConstitutiveLawMasonryShearEnum.Coulomb03)]
        [Serialize("ConstitutiveLawMasonryShear")]
        public ConstitutiveLawMasonryShearEnum ConstitutiveLawMasonryShear
        {
            get { return _ConstitutiveLawMasonryShear; }
            set { _ConstitutiveLawMasonryShear = value; }
        }

        bool _orttagl = false;
        /// <summary>
        /// Definisce il grado di ortotropia della risposta a taglio
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("orttagl")]
        public bool orttagl
        {
            get { return _orttagl; }
            set { _orttagl = value; }
        }

        /// <summary>
        /// DuctilityShear and ShearUltimateStrain are one value under two names, read and written
        /// through the same backing field.
        /// </summary>
        float _ShearUltimateStrain;
        /// <summary>
        /// Valore di deformazione limite tale che il legame costitutivo vada a zero
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(3e-2f)]
        [Serialize("DuctilityShear")]
        public float DuctilityShear
        {
            get { return _ShearUltimateStrain; }
            set { _ShearUltimateStrain = value; }
        }

        public float ShearUltimateStrain
        {
            get { return _ShearUltimateStrain; }
            set { _ShearUltimateStrain = value; }
        }


        /// <summary>
        /// A friction ratio of exactly 0 under the Coulomb criterion makes SetShearConstitutiveLaw
        /// build a hysteretic law instead of a Coulomb one. Simple mode sets 0.4.
        /// </summary>
        float _FrictionRatioShear;
    /// <summary>
    /// Coefficiente di attrito per risposta a taglio
    /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.3f)]
        [Serialize("FrictionRatioShear")]
        public float FrictionRatioShear
        {
            get { return _FrictionRatioShear; }
            set { _FrictionRatioShear = value; }
        }
        /// <summary>
        /// Restituzsce il valore di deformazione in funzione del tipo di legame costitutivo, sollecitazioni e geometria
        /// </summary>
        /// <param name="fLim">Resistenza massima a taglio</param>
        /// <param name="uy">deformazione a rottura corrispondente</param>
        public double GetShearUltimateStrain(double fLim, double uy, double volume, double sigma)
        {
            // The table's sigma column holds positive values from 0.05 to 0.07, and -sigma is
            // passed as the abscissa, so a compressive sigma of -0.06 lands on the row with energy
            // 0.0004402.
            double energy = UtilityLibrary.Matematics.Operations.Interpola(shearEnergyList.Select(o => o.sigma).ToArray(),
                shearEnergyList.Select(o => o.energy).ToArray(), -sigma, true);

            switch (ConstitutiveLawMasonryShear)
            {
           
                // Fracture-energy law: strain = FractureEnergyShear*volume/fLim + uy/2. With 0.5,
                // volume 2, fLim 10 and uy 0.01 this gives 0.1 + 0.005 = 0.105.
                case ConstitutiveLawMasonryShearEnum.LinearFracture:
                    return FractureEnergyShear * volume / fLim + 0.5 * uy;
                // Same form, with the stress-dependent energy from the table in place of
                // FractureEnergyShear. Higher compression reads lower energy from the table and so
                // gives a smaller ultimate strain.
                case ConstitutiveLawMasonryShearEnum.NonLinearCoulomb03:
                    return energy * volume / fLim + 0.5 * uy;
                // Any other law returns the stored ShearUltimateStrain unchanged, whatever the
                // geometry and stress arguments.
                default:
                    return ShearUltimateStrain;
            }
        }

        /// <summary>
        /// Derived, not stored: true only for LinearFracture. It is handed to the Coulomb shear law
        /// as its fracture-energy switch.
        /// </summary>
        public bool isFractureEnergyShear
        {
            get
            {
                return ConstitutiveLawMasonryShear == ConstitutiveLawMasonryShearEnum.LinearFracture;
            }
        }

        bool _HasKinCiclShear;

        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(false)]
        [Serialize("HasKinCiclShear")]
        public bool HasKinCiclShear
        {
            get { return _HasKinCiclShear; }
            set { _HasKinCiclShear = value; }
        }
        float _AkinCiclShear;


        /// <summary>
        /// Coefficiente relativo all'incremento dello spazio delle deformazioni plastiche
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(-1)]
        [Serialize("AkinCiclShear")]
        public float AkinCiclShear
        {
            get { return _AkinCiclShear; }
            set { _AkinCiclShear = value; }
        }
        bool _CiclShear = false;
        /// <summary>
        /// Opzione relativa all'aumento dello spazio delle deformazioni plastiche con un recupero dello stesso a chiusura della curva di isteresi
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(false)]
        [Serialize("CiclShear")]
        public bool CiclShear
        {
            get { return _CiclShear; }
            set { _CiclShear = value; }
        }
        float _AlfaCiclShear;

        /// <summary>
        /// Coefficiente relativo all'incremento dello spazio delle deformazioni plastiche
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(-1)]
        [Serialize("AlfaCiclShear")]
        public float AlfaCiclShear
        {
            get { return _AlfaCiclShear; }
            set { _AlfaCiclShear = value; }
        }

        float _GammaCiclShear;
        /// <summary>
        /// Coefficiente relativo all'incremento dello spazio delle deformazioni plastiche
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(1)]
        [Serialize("GammaCiclShear")]
        public float GammaCiclShear
        {
            get { return _GammaCiclShear; }
            set { _GammaCiclShear = value; }
        }
        HystereticTypeEnum _UnloadShear = HystereticTypeEnum.Standard;
        /// <summary>
        /// Tipo di regola di scarico per la risposta a taglio
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0)]
        [Serialize("UnloadShear")]
        public HystereticTypeEnum UnloadShear
        {
            get { return _UnloadShear; }
            set { _UnloadShear = value; }
        }

        float _betaUnloadShear = 0;
        /// <summary>
        /// Parametro della regola di scarico per la risposta a taglio
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0)]
        [Serialize("BetaUnloadShear")]
        public float BetaUnloadShear
        {
            get { return _betaUnloadShear; }
            set { _betaUnloadShear = value; }
        }
        /// <summary>
        /// Passed unchanged as the max tensile ratio of both the Coulomb and VonMises shear laws.
        /// Simple mode sets 0.5 over the 0.8 initializer.
        /// </summary>
        float _ShearMaxTensileRatio = 0.8f;
        /// <summary>
        /// Rapporto per cui la resistenza a taglio può raggiungere il valore negativo della resistenza massima a trazione per risposta a taglio 
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.8f)]
        [Serialize("ShearMaxTensileRatio")]
        public float ShearMaxTensileRatio
        {
            get { return _ShearMaxTensileRatio; }
            set { _ShearMaxTensileRatio = value; }
        }

        /// <summary>
        /// Deformazione a taglio a partire dalla quale si controlleranno le deformazioni lungo i piani di scorrimento
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.015)]
        [Serialize("ShearPlasticStrain")]
        public float ShearPlasticStrain
        {
            get;
            set;
        }

        float _ShearReloadStiffnessRatio = 1;
        /// <summary>
        /// Rigidezza elastica per ricarico a taglio
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(1f)]
        [Serialize("ShearReloadStiffnessRatio")]
        public float ShearReloadStiffnessRatio
        {
            get { return _ShearReloadStiffnessRatio; }
            set { _ShearReloadStiffnessRatio = value; }
        }

        float _ShearPlasticStiffnessRatio = 0.0001f;
        /// <summary>
        /// Rigidezza plastica per taglio
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.0001f)]
        [Serialize("ShearPlasticStiffnessRatio")]
        public float ShearPlasticStiffnessRatio
        {
            get { return _ShearPlasticStiffnessRatio; }
            set { _ShearPlasticStiffnessRatio = value; }
        }

        /// <summary>
        /// Rigidezza di hardening
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(1)]
        [Serialize("ShearPlasticStiffnessRatio2")]
        public float ShearPlasticStiffnessRatio2
        {
            get;
            set;
        }





        /// <summary>
        /// When false, SetIsotropic copies the horizontal sliding settings onto the vertical and
        /// third-direction ones, overwriting them.
        /// </summary>
        bool _ortsc = false;
        /// <summary>
        /// Definisce il grado di ortotropia della risposta a taglio
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("ortsc")]
        public bool ortsc
        {
            get { return _ortsc; }
            set { _ortsc = value; }
        }


        /// <summary>
        /// Decides the sliding law in SetSlidingConstitutiveLaw. False gives a purely elastic law;
        /// true gives a Coulomb law built from the horizontal sliding parameters.
        /// </summary>
        bool _scorrhor;
        /// <summary>
        /// Checkbox per dichiarare la dissipazione nel piano orizzontale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("scorrhor")]
        public bool scorrhor
        {
            get { return _scorrhor; }
            set { _scorrhor = value; }
        }
        bool _scorrvert;
        /// <summary>
        /// Checkbox per dichiarare la dissipazione nel piano verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("scorrvert")]
        public bool scorrvert
        {
            get { return _scorrvert; }
            set { _scorrvert = value; }
        }

        /// <summary>
        /// Checkbox per dichiarare la dissipazione nel terzo piano
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("scorrDir3")]
        public bool scorrDir3
        {
            get;
            set;
        }

        bool _flexuralOrthotropyType = false;
        /// <summary>
        /// True se ortotropo, false se isotropo
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("FlexuralOrthotropyType")]
        public bool FlexuralOrthotropyType
        {
            get { return _flexuralOrthotropyType; }
            set { _flexuralOrthotropyType = value; }
        }


        /// <summary>
        /// True se ortotropo, false se isotropo
        /// </summary>
        public bool SlidingOrthotropyType
        {
            // Fixed to true, independent of _ortsc and of any stored value.
            get { return true; }
        }

        /// <summary>
        /// Yield domain passed to the sliding Coulomb law. The vertical and third-direction domains
        /// follow it only when SetIsotropic runs with _ortsc false.
        /// </summary>
        ShearYieldingDomainEnum _SlidingYieldingDomainHor = ShearYieldingDomainEnum.Coulomb;
        /// <summary>
        /// Criterio di resistenza UNI EN 1998-3:2005 (Option 1-2, 3-4, 5-6) in direzione longitudinale
        /// </summary>

        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("SlidingYieldingDomainHor")]
        public ShearYieldingDomainEnum SlidingYieldingDomainHor
        {
            get { return _SlidingYieldingDomainHor; }
            set { _SlidingYieldingDomainHor = value; }
        }
        ShearYieldingDomainEnum _SlidingYieldingDomainVert = ShearYieldingDomainEnum.Coulomb;
        /// <summary>
        /// Criterio di resistenza UNI EN 1998-3:2005 (Option 1-2, 3-4, 5-6) in direzione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("SlidingYieldingDomainVert")]
        public ShearYieldingDomainEnum SlidingYieldingDomainVert
        {
            get { return _SlidingYieldingDomainVert; }
            set { _SlidingYieldingDomainVert = value; }
        }

        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("SlidingYieldingDomainDir3")]
        public ShearYieldingDomainEnum SlidingYieldingDomainDir3
        {
            get;
            set;
        } = ShearYieldingDomainEnum.Coulomb;



        /// <summary>
        /// Cohesion C of the horizontal sliding Coulomb law. Simple mode sets it equal to the
        /// corrected fvk0d.
        /// </summary>
        float _CohesionSlidingHor;
        /// <summary>
        /// Coesione nel piano orizzontale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("CohesionSlidingHor")]
        public float CohesionSlidingHor
        {
            get { return _CohesionSlidingHor; }
            set { _CohesionSlidingHor = value; }
        }

        float _CohesionSlidingVert;
        /// <summary>
        /// Coesione nel piano verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("CohesionSlidingVert")]
        public float CohesionSlidingVert
        {
            get { return _CohesionSlidingVert; }
            set { _CohesionSlidingVert = value; }
        }

        /// <summary>
        /// Coesione nel terzo piano
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("CohesionSlidingDir3")]
        public float CohesionSlidingDir3
        {
            get;
            set;
        }

        /// <summary>
        /// Friction coefficient of the sliding Coulomb law. Simple mode uses 0.6 here, against 0.4
        /// for the shear law's FrictionRatioShear.
        /// </summary>
        float _FrictionRatioSlidingHor;
        /// <summary>
        /// Coefficiente di attrito nel piano orizzontale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("FrictionRatioSlidingHor")]
        public float FrictionRatioSlidingHor
        {
            get { return _FrictionRatioSlidingHor; }
            set { _FrictionRatioSlidingHor = value; }
        }

        float _FrictionRatioSlidingVert;
        /// <summary>
        /// Coefficiente di attrito nel piano verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("FrictionRatioSlidingVert")]
        public float FrictionRatioSlidingVert
        {
            get { return _FrictionRatioSlidingVert; }
            set { _FrictionRatioSlidingVert = value; }
        }

        /// <summary>
        /// Coefficiente di attrito nel terzo piano
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("FrictionRatioSlidingDir3")]
        public float FrictionRatioSlidingDir3
        {
            get;
            set;
        }

        /// <summary>
        /// Plastic stiffness ratio of the sliding law. Simple mode sets 0 over the 0.001
        /// initializer.
        /// </summary>
        float _SlidingPlasticStiffnessRatioHor = 0.001f;
        /// <summary>
        /// Rigidezza plastica per risposta lungo i piani di scorrimento in direzione longitudinale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.001f)]
        [Serialize("SlidingPlasticStiffnessRatioHor")]
        public float SlidingPlasticStiffnessRatioHor
        {
            get { return _SlidingPlasticStiffnessRatioHor; }
            set { _SlidingPlasticStiffnessRatioHor = value; }
        }
        float _SlidingPlasticStiffnessRatioVer = 0.001f;
        /// <summary>
        /// Rigidezza plastica per risposta lungo i piani di scorrimento in direzione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.001f)]
        [Serialize("SlidingPlasticStiffnessRatioVer")]
        public float SlidingPlasticStiffnessRatioVer
        {
            get { return _SlidingPlasticStiffnessRatioVer; }
            set { _SlidingPlasticStiffnessRatioVer = value; }
        }

        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.001f)]
        [Serialize("SlidingPlasticStiffnessRatioDir3")]
        public float SlidingPlasticStiffnessRatioDir3
        {
            get;
            set;
        } = 0.001f;



        /// <summary>
        /// Passed as the tensile ratio of the horizontal sliding Coulomb law.
        /// </summary>
        float _SlidingMaxTensileRatioHor = 0.8f;
        /// <summary>
        /// Rapporto di resistenza a trazione (pari a quella lungo i piani di scorrimento) in direzione longitudinale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.8f)]
        [Serialize("SlidingMaxTensileRatioHor")]
        public float SlidingMaxTensileRatioHor
        {
            get { return _SlidingMaxTensileRatioHor; }
            set { _SlidingMaxTensileRatioHor = value; }
        }
        float _SlidingMaxTensileRatioVer = 0.8f;

        /// <summary>
        /// Rapporto di resistenza a trazione (pari a quella lungo i piani di scorrimento) in direzione verticale
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.8f)]
        [Serialize("SlidingMaxTensileRatioVer")]
        public float SlidingMaxTensileRatioVer
        {
            get { return _SlidingMaxTensileRatioVer; }
            set { _SlidingMaxTensileRatioVer = value; }
        }

        /// <summary>
        /// Fracture-energy switch for horizontal sliding. The sliding law receives it together with
        /// Gs/100.
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(false)]
        [Serialize("SlidingFractureEnergy")]
        public bool SlidingFractureEnergy
        {
            get;
            set;
        } = false;   

        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(false)]
        [Serialize("SlidingFractureEnergyDir3")]
        public bool SlidingFractureEnergyDir3
        {
            get;
            set;
        } = false;

        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.02f)]
        [Serialize("GsDir3")]
        public float GsDir3
        {
            get;
            set;
        } = 0.02f;


        /// <summary>
        /// Sliding energy divided by 100 in SetSlidingConstitutiveLaw before it reaches the law.
        /// Simple mode sets 0.02, which arrives as 2e-4.
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.02f)]
        [Serialize("Gs")]
        public float Gs
        {
            get;
            set;
        }




        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(false)]
        [Serialize("SlidingFractureEnergyVer")]
        public bool SlidingFractureEnergyVer
        {
            get;
            set;
        } = false;
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(0.02f)]
        [Serialize("GsVer")]
        public float GsVer
        {
            get;
            set;
        }


        /// <summary>
        /// Passed to both the shear and sliding Coulomb laws. Simple mode turns it off.
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(true)]
        [Serialize("CheckContactArea")]
        public bool CheckContactArea
        {
            get;
            set;
        }

        /// <summary>
        /// Only the VonMises shear law receives this parameter. The Coulomb shear law is built with
        /// 0 in that position.
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(1.5f)]
        [Serialize("Bcacovic")]
        public float Bcacovic
        {
            get { return _Bcacovic; }
            set { _Bcacovic = value; }
        }
        float _Bcacovic = 1.5f;


        /// <summary>
        /// Raw user value. The laws read it only through AlfaShear, which clamps it.
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry"), DefaultVal(1f)]
        [Serialize("AlfaShearUser")]
        public float AlfaShearUser
        {
            get;
            set;
        }

        /// <summary>
        /// Clamps AlfaShearUser: 1 or more gives 0.99999, and below 1e-5 (including 0 and
        /// negatives) gives 1e-5. For example, 0.5 passes through, so the shear law gets Gd/0.5 =
        /// 2*Gd and the sliding law gets 2*Gd/0.5 = 4*Gd.
        /// </summary>
        public float AlfaShear
        {
            get
            {
                if (AlfaShearUser >= MAX_ALFA_SHEAR) return MAX_ALFA_SHEAR;
                if (AlfaShearUser < MIN_ALFA_SHEAR) return MIN_ALFA_SHEAR;
                return AlfaShearUser;
            }

        }


        /// <summary>
        /// Used by the LinearFracture paths. GetShearUltimateStrain multiplies it by volume over
        /// fLim, and SetShearFiberSection divides it by 100 and by the yield stress.
        /// </summary>
        [SavedToDb("dbo.MaterialsMasonry")]
        [Serialize("FractureEnergyShear")]
        public float FractureEnergyShear
        {
            get;
            set;
        } = 0.5f;



        /// <summary>
        /// Sigma/energy table read by GetShearUltimateStrain. The constructor fills it with four
        /// rows in increasing sigma, with energy falling as sigma grows.
        /// </summary>
        public List<ShearEnergy> shearEnergyList = new List<ShearEnergy>();



        /// <summary>
        /// Marks the material purpose and seeds the energy table, so every new instance starts with
        /// the same four rows.
        /// </summary>
        public MasonryMaterial()
            : base()
        {
            PurposeType = PurposeTypeEnum.MasonryMaterial;


            shearEnergyList.Clear();

            shearEnergyList.Add(new MasonryMaterial.ShearEnergy() { sigma = 0.05, energy = 0.0012385 });
            shearEnergyList.Add(new MasonryMaterial.ShearEnergy() { sigma = 0.055, energy = 0.0007775 });
            shearEnergyList.Add(new MasonryMaterial.ShearEnergy() { sigma = 0.06, energy = 0.0004402 });
            shearEnergyList.Add(new MasonryMaterial.ShearEnergy() { sigma = 0.07, energy = 0.0001699 });





        }


        /// <summary>
        /// Copies the value of each property that TypeDescriptor lists for this type from m onto
        /// this instance. Plain fields without a property, such as shearEnergyList and
        /// _maxCoefficient, are not part of that list and keep their current values.
        /// </summary>
        public void CopyFrom(MasonryMaterial m)
        {

            PropertyDescriptor[] propertieseditable = TypeDescriptor.GetProperties(this.GetType())
                                                        .OfType<PropertyDescriptor>()
                                                        .ToArray();

            foreach (PropertyDescriptor PropInfo in propertieseditable)
            {
                // Key and Name are skipped, so this instance keeps its own identity and label
                // while taking m's parameters.
                if (PropInfo.Name != "Key" && PropInfo.Name != "Name")
                    PropInfo.SetValue(this, PropInfo.GetValue(m));
            }
        }


        /// <summary>
        /// Restituisce il coefficiente di sicurezza parziale in base alla NTC08
        /// </summary>
        /// <returns>Coefficiente di sicurezza</returns>
        public double GetCoeffSicurezzaParzialeNTC08()
        {
            // Starts at 0 and stays 0 for any class and category pair not listed below, so callers
            // get 0 rather than a factor when classeEsecuzione or categoria has another value.
            double _r = 0;


            #region macro-blocco
            switch (classeEsecuzione)
            {
                case ClasseEsecuzione.Prima:
                    switch (categoria)
                    {
                        case Category.CategoriaI:
                            if (prestazioneocomposizione == true)
                            {
                                _r = 2;
                            }
                            else
                            {
                                _r = 2.2;
                            }

                            break;
                        case Category.CategoriaII:
                            _r = 2.5;
                            break;
                    }
                    break;
                case ClasseEsecuzione.Seconda:
                    switch (categoria)
                    {
                        case Category.CategoriaI:
                            if (prestazioneocomposizione == true)
                            {
                                _r = 2.5;
                            }
                            else
                            {
                                _r = 2.7;
                            }

                            break;
                        case Category.CategoriaII:
                            _r = 3;
                            break;
                    }
                    break;
            }
            return _r;


            #endregion
        }



        /// <summary>
        /// Mirrors horizontal parameters onto the other directions in two independent groups:
        /// flexural values when _ortpf is false and sliding values when _ortsc is false. With both
        /// flags true it changes nothing.
        /// </summary>
        public void SetIsotropic()
        {
            if (_ortpf == false)
            {
                TensileCurveTypeVertical = TensileCurveType;
                CompressiveCurveTypeVertical = CompressiveCurveType;
                Ever = Ehor;
                FtmVer = FtmHor;
                FmVer = FmHor;
                BetaUnloadCompressionRockingVer = BetaUnloadCompressionRockingHor;
                BetaUnloadTractionRockingVer = BetaUnloadTractionRockingHor;
                DuctComprRockingVer = DuctComprRockingHor;
                DuctTrazRockingVer = DuctTrazRockingHor;
                GcVer = Gc;
                GtVer = Gt;
                RatioEtCompressionVer = RatioEtCompression;
                RatioEtTractionVer = RatioEtTraction;
                UnloadCompressionRockingVer = UnloadCompressionRockingHor;
                UnloadTractionRockingVer = UnloadTractionRockingHor;
                RotationLimitRockingVer = RotationLimitRockingHor;

                // Writes the backing field of FlexuralOrthotropyType so that it reads false,
                // matching the values just mirrored.
                _flexuralOrthotropyType = false;
            }
            if (_ortsc == false)
            {
                // Chained assignment: the vertical value takes the horizontal one, then the third
                // direction takes the vertical one, so all three match the horizontal setting.
                scorrDir3 = scorrvert = scorrhor;
                SlidingYieldingDomainDir3 = SlidingYieldingDomainVert = SlidingYieldingDomainHor;
                FrictionRatioSlidingDir3 = FrictionRatioSlidingVert = FrictionRatioSlidingHor;
                CohesionSlidingDir3 = CohesionSlidingVert = CohesionSlidingHor;
                SlidingFractureEnergyDir3 = SlidingFractureEnergyVer = SlidingFractureEnergy;
                GsDir3 = GsVer = Gs;
            }



        }


        /// <summary>
        /// Builds the flexural spring of a fibre from the horizontal flexural values. Both branches
        /// set Area, Length and stiffness Ehor*A/L. For example, Ehor 150, A 10 and L 2 give 750.
        /// Only the curve type decides whether strengths and hysteresis are attached.
        /// </summary>
        public override void SetFiberSection(SpringPurposeEnum SpringPurpose, int id, int ParentKey, ElementTypeEnum ParentType, double A, double L, out Spring spring)
        {
            Objects.ConstitutiveLaw.ConstitutiveLawHysteretic clb;

            // Tensile curve types other than Elastic, Elastoplastic and LinearHardening fall back
            // to a linear elastic spring, so the strengths and ductilities are not used for them.
            if (TensileCurveType != HystereticTensileCurveTypeEnum.Elastic &&
                 TensileCurveType != HystereticTensileCurveTypeEnum.Elastoplastic &&
                 TensileCurveType != HystereticTensileCurveTypeEnum.LinearHardening)
            {
                spring = new SpringLinearElastic();
                spring.Area = A;
                spring.Length = L;
                spring.K = Ehor * A / L;
            }
            else
            {
                // Only horizontal flexural values are passed, so the vertical fields filled by
                // SetIsotropic do not affect this spring. Gt and Gc are scaled by 1/100; for
                // example, Gt 0.0001 becomes 1e-6.
                clb = new Objects.ConstitutiveLaw.ConstitutiveLawHysteretic(Key,
                                                  Ehor, FmHor, FtmHor, DuctComprRockingHor, DuctTrazRockingHor,
                                                  IsDuctCompr, IsDuctTraz,
                                                  BetaUnloadTractionRockingHor,
                                                  BetaUnloadCompressionRockingHor,
                                                  1, 1, RatioEtCompression, RatioEtTraction, false,
                                                  Gt / 100,
                                                  Gc / 100,
                                                  TensileCurveType,
                                                  CompressiveCurveType);
                spring = new SpringHysteretic();
                spring.Area = A;
                spring.Length = L;
                // The same law is passed for both arguments of SetUltimateDisplacement. The spring
                // is initialized last, after its stiffness and law are set.
                spring.SetQuadTrasvSpring(Ehor * A / L, A, L, clb);
                spring.SetUltimateDisplacement(clb, clb);
                ((SpringHysteretic)spring).initialize();
            }

        }

        /// <summary>
        /// Imposta il dominio di plasticità e il tipo di legame costitutivo durante la risposta plastica
        /// </summary>
        /// <param name="A">Area</param>
        /// <param name="L">Lunghezza</param>
        /// <param name="spring">Molla a cui assegnare il legame costitutivo</param>
        public void SetSlidingFiberSection(double A, double L, ref Spring spring)
        {

            // The law is built first because its type decides which spring class is created. The
            // spring passed by ref is replaced, so callers can start from null, as
            // GetSlidingStress does.
            Objects.ConstitutiveLaw.ConstitutiveLawBase clb;

            SetSlidingConstitutiveLaw(out clb);

            // tau holds Gd, a modulus, and is the second argument to SetQuadSlidSpring in both
            // configured branches.
            double tau = Gd;

            double[] stressA = new double[2],
                strainA = new double[2],
                StressPlasticA = new double[2],
                plaStrainA = new double[2];
            double SlidingRatio;



            // A law of any type other than Hysteretic or Coulomb03 gets a linear elastic spring.
            switch (clb.Type)
            {
                case SpringTypeEnum.Hysteretic:
                    spring = new SpringHysteretic();
                    break;
                case SpringTypeEnum.Coulomb03:
                    spring = new SpringCoulomb03();
                    break;
                case SpringTypeEnum.LinearElastic:
                default:
                    spring = new SpringLinearElastic();
                    break;
            }

            spring.Area = A;
            spring.Length = L;



            SlidingRatio = 1;




            switch (spring.Type)
            {

                // A Coulomb03 spring is configured only when the law really is a
                // ConstitutiveLawCoulomb; the pattern match guards the access to its members.
                case SpringTypeEnum.Coulomb03:

                    if (clb is Objects.ConstitutiveLaw.ConstitutiveLawCoulomb course)
                    {
                        strainA[0] = course.U_r * SlidingRatio;
                        strainA[1] = -course.U_r * SlidingRatio;

                        double FLim = course.Fy_0;

                        double[] STressesKins = new double[2] { course.Beta, 0 };
                        STressesKins[1] = course.Beta;

                        spring.SetQuadSlidSpring(null,
                                         tau,
                                         0,
                                         0,
                                         Microsoft.Xna.Framework.Vector3.Zero,
                                         Microsoft.Xna.Framework.Vector3.Zero,
                                         null,
                                         clb,
                                         0,
                                         TypeModelTorsionEnum.NoTorsion);

                        spring.SetUltimateDisplacement(clb, clb);
                    }
                    break;

                case SpringTypeEnum.LinearElastic:
                    spring.SetQuadSlidSpring(null,
                        tau, 0, 0,
                        Microsoft.Xna.Framework.Vector3.Zero,
                        Microsoft.Xna.Framework.Vector3.Zero,
                        null,
                        clb,
                        0,
                        TypeModelTorsionEnum.NoTorsion);
                    break;
            }
        }

        /// <summary>
        /// Imposta il dominio di plasticità e il tipo di legame costitutivo durante la risposta plastica
        /// </summary>
        /// <param name="CLB">Legame costitutivo da assegnare alla sezione</param>
        void SetSlidingConstitutiveLaw(out Objects.ConstitutiveLaw.ConstitutiveLawBase CLB)
        {

            // Ef = 2*Gd/(1-AlfaShear). With Gd 100 and AlfaShear 0.9 this is 2000, about eighteen
            // times the shear law's Gd/AlfaShear of 111.1.
            MasonryMaterial ms = this;
            CLB = null;
            float Ef = 2 * ms.Gd / (1 - ms.AlfaShear),
                C = ms.CohesionSlidingHor;
            float alpha = ms.FrictionRatioSlidingHor;

            // cost scales Gs down by 100 before it reaches the law, so Gs 0.02 becomes 2e-4.
            float cost = 100f;
            // With horizontal sliding disabled the law is purely elastic with modulus Ef, and the
            // method returns before any Coulomb parameter is read.
            if (ms.scorrhor == false)
            {
                CLB = new Objects.ConstitutiveLaw.ConstitutiveLawElastic(Key,
                Ef);
                CLB.Collocation = ConstitutiveLawCollocation.InplaneSlidingHorizontal;

                return;
            }


            // Only the horizontal sliding parameters are used here. The vertical and
            // third-direction values are not read by this method.
            CLB = new Objects.ConstitutiveLaw.ConstitutiveLawCoulomb(Key,

                                                  Ef,
                                                  SlidingYieldingDomainHor,
                                                  C,
                                                  alpha,
                                                  true,
                                                  0,
                                                  0,
                                                  SlidingFractureEnergy,
                                                  ms.Gs / cost,
                                                  ms.CheckContactArea,
                                                  ms.SlidingMaxTensileRatioHor,
                                                  ms.SlidingPlasticStiffnessRatioHor,
                                                  1,
                                                  1,
                                                  1,
                                                  0
                                                  );

            CLB.Collocation = ConstitutiveLawCollocation.InplaneSlidingHorizontal;
        }


        /// <summary>
        /// Builds the in-plane shear spring of a fibre from the law made by
        /// SetShearConstitutiveLaw, with Gd as the elastic modulus. The law's type picks the spring
        /// class, then SetQuadDiagonal receives limits and strains suited to it. GetShearStress
        /// calls this with A = L = 1 to sample the curve.
        /// </summary>
        public void SetShearFiberSection(double A, double L, ref Spring spring)
        {
            Objects.ConstitutiveLaw.ConstitutiveLawBase clb;

            SetShearConstitutiveLaw(out clb);

            double tau = Gd;
            double[] strainA = new double[2];

            double SlidingRatio;

            switch (clb.Type)
            {
                case SpringTypeEnum.Hysteretic:
                    spring = new SpringHysteretic();
                    break;
                case SpringTypeEnum.Coulomb03:
                    spring = new SpringCoulomb03();
                    break;
                case SpringTypeEnum.LinearElastic:
                default:
                    spring = new SpringLinearElastic();
                    break;
            }

            spring.Area = A;
            spring.Length = L;



            SlidingRatio = 1;




            switch (spring.Type)
            {
                case SpringTypeEnum.LinearElastic:
                    // Elastic spring: no strength limits or strains, and a linear domain.
                    spring.SetQuadDiagonal(tau, null, 0, null, 0, 0, 0, 1, 1, ShearYieldingDomainEnum.Linear, false, 0);

                    break;

                case SpringTypeEnum.Coulomb03:
                    if (clb is Objects.ConstitutiveLaw.ConstitutiveLawCoulomb courseCLB)
                    {
                        double plasticStrain;

                        // LinearFracture: ultimate strain = yield strain plus an energy term. With
                        // Fy_0 0.01, tau 100 and FractureEnergyShear 0.5 this gives 0.0001 +
                        // 0.01*0.5/0.01 = 0.5001, and the plastic strain is set equal to it.
                        if (ConstitutiveLawMasonryShear == ConstitutiveLawMasonryShearEnum.LinearFracture)
                        {
                            double vv = courseCLB.Fy_0;
                            strainA[0] = vv / tau + SlidingRatio / 100 * FractureEnergyShear / courseCLB.Fy_0;
                            strainA[1] = -strainA[0];
                            plasticStrain = strainA[0];
                        }
                        else
                        {
                            // Other laws take the law's U_r as ultimate strain and its
                            // PlasticStrainRatio as plastic strain. The compressive strain mirrors
                            // the tensile one.
                            strainA[0] = courseCLB.U_r * SlidingRatio;
                            strainA[1] = -strainA[0];
                            plasticStrain = courseCLB.PlasticStrainRatio * SlidingRatio;
                        }

                        double[] f_lims = new double[2];
                        // Symmetric limits: the law's Fy_0 in one sign and its negative in the
                        // other.
                        f_lims[0] = courseCLB.Fy_0;
                        f_lims[1] = -f_lims[0];

                        spring.SetQuadDiagonal(tau, f_lims, courseCLB.Mu, strainA,
                            courseCLB.PlasticStiffnessRatio,
                            courseCLB.ReloadStiffnessRatio,
                            courseCLB.MaxTensileRatio,
                            courseCLB.PlasticStiffnessRatio2,
                            plasticStrain,
                            courseCLB.SubLaw,
                            courseCLB.IsDuctilityFixed,
                            courseCLB.Bcacovic);
                    }
                    break;
                case SpringTypeEnum.Hysteretic:
                    // Reads the hysteretic law's tensile and compressive yield stresses and
                    // ultimate strains to configure the diagonal spring.
                    Objects.ConstitutiveLaw.ConstitutiveLawHysteretic MembranCLB = (Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)clb;

                    double[] strainA1 = new double[2];

                    if (ConstitutiveLawMasonryShear == ConstitutiveLawMasonryShearEnum.LinearFracture)
                    {
                        // Under LinearFracture the energy term is multiplied by 0, so the strain
                        // reduces to fvk0d/tau; for example, 0.01/100 = 1e-4.
                        double ft = fvk0d;
                        strainA1[0] = ft / tau + SlidingRatio * 0 * FractureEnergyShear / fvk0d;
                        strainA1[1] = -strainA1[0];
                    }
                    else
                    {
                        // Otherwise the ultimate strains come from the law: the tensile one
                        // positive and the compressive one negated.
                        strainA1[0] = MembranCLB.Eps_u_t * SlidingRatio;
                        strainA1[1] = -MembranCLB.Eps_u_c * SlidingRatio;
                    }

                    ((SpringHysteretic)spring).TensileCurveType = HystereticTensileCurveTypeEnum.Elastoplastic;
                    ((SpringHysteretic)spring).CompressiveCurveType = HystereticCompressiveCurveTypeEnum.Elastoplastic;

                    // Limits here are the law's Fy_t and Fy_c, not the symmetric Fy_0 pair of the
                    // Coulomb branch, and the domain is fixed to Linear.
                    spring.SetQuadDiagonal(tau, new double[2] { MembranCLB.Fy_t, MembranCLB.Fy_c },
                            0,
                     strainA1,
                     0,
                     1,
                     0,
                     1,
                     1,
                     ShearYieldingDomainEnum.Linear,
                     false, 0);

                    break;
            }



        }



        /// <summary>
        /// Definisce la regola costitutiva e le variabili da utilizzare per la risposta plastica
        /// </summary>
        /// <param name="CLB">Regola costitutiva a taglio da utilizzare</param>
        void SetShearConstitutiveLaw(out Objects.ConstitutiveLaw.ConstitutiveLawBase CLB)
        {
            // Ef = Gd/AlfaShear. Gd 100 and AlfaShear 0.9 give about 111.1, and the clamp on
            // AlfaShear keeps the division finite.
            MasonryMaterial ms = this;
            CLB = null;
            float Ef = ms.Gd / ms.AlfaShear;

            switch (ms.CriterioSnervamento)
            {

                case ShearYieldingDomainEnum.Coulomb:

                    // Zero friction under Coulomb builds a hysteretic law instead, with FmHor and
                    // fvk0d as strengths and DuctilityShear for both ductilities.
                    if (ms.FrictionRatioShear != 0)
                    {
                        // Coulomb shear law: cohesion fvk0d and friction FrictionRatioShear. The
                        // ductility flag comes from IsDuctilityShear, fracture energy applies only
                        // when the law is LinearFracture, and the Bcacovic slot gets 0.
                        CLB = new Objects.ConstitutiveLaw.ConstitutiveLawCoulomb(Key,

                                                                 Ef,
                                                                 ShearYieldingDomainEnum.Coulomb,
                                                                 ms.fvk0d,
                                                                 ms.FrictionRatioShear,
                                                                 ms.IsDuctilityShear(),
                                                                 ms.DuctilityShear,
                                                                 ms.BetaUnloadShear,
                                                                 isFractureEnergyShear,
                                                                 FractureEnergyShear,
                                                                 ms.CheckContactArea,
                                                                 ms.ShearMaxTensileRatio,
                                                                 ms.ShearPlasticStiffnessRatio,
                                                                 ms.ShearReloadStiffnessRatio,
                                                                 ms.ShearPlasticStiffnessRatio2,
                                                                 ms.ShearPlasticStrain,
                                                                 0);
                    }
                    else
                    {
                        CLB = new Objects.ConstitutiveLaw.ConstitutiveLawHysteretic(Key,
                         Ef, ms.FmHor, ms.fvk0d,
                          ms.DuctilityShear, ms.DuctilityShear,
                          false, false,
                          0, 0,
                          1, 1, ms.RatioEtCompression, ms.RatioEtTraction, true,
                          0, 0,
                          HystereticTensileCurveTypeEnum.Elastoplastic,
                          HystereticCompressiveCurveTypeEnum.Elastoplastic);
                    }

                    break;

                case ShearYieldingDomainEnum.VonMises:

                    // VonMises is also built as a ConstitutiveLawCoulomb, with the domain argument
                    // set to VonMises, fracture energy off and Bcacovic passed. This is the path
                    // simple mode selects.
                    CLB = new Objects.ConstitutiveLaw.ConstitutiveLawCoulomb(Key,
                                                             Ef,
                                                             ShearYieldingDomainEnum.VonMises,
                                                             ms.fvk0d,
                                                             ms.FrictionRatioShear,
                                                             ms.IsDuctilityShear(),
                                                             ms.DuctilityShear,
                                                             ms.BetaUnloadShear,
                                                             false,
                                                             0,
                                                             ms.CheckContactArea,
                                                             ms.ShearMaxTensileRatio,
                                                             ms.ShearPlasticStiffnessRatio,
                                                             ms.ShearReloadStiffnessRatio,
                                                             ms.ShearPlasticStiffnessRatio2,
                                                             ms.ShearPlasticStrain,
                                                             ms.Bcacovic);
                    break;
                case ShearYieldingDomainEnum.Linear:

                    // Linear gives a purely elastic law with modulus Ef.
                    CLB = new Objects.ConstitutiveLaw.ConstitutiveLawElastic(Key,
                     Ef);
                    break;

                // Any other domain leaves CLB null and returns before Collocation is set.
                default:
                    return;

            }

            CLB.Collocation = ConstitutiveLawCollocation.Shear;


        }


        /// <summary>
        /// Delegates to MaterialBase without change.
        /// </summary>
        public override double[] GetStress(double[] strain)
        {
            return base.GetStress(strain);
        }

        /// <summary>
        /// Samples the shear stress-strain curve for a unit fibre: a fresh spring is built with A =
        /// L = 1, reset, then driven through the strains in order. Each step is committed, so later
        /// points depend on earlier ones and the array describes a loading path rather than
        /// independent lookups.
        /// </summary>
        public double[] GetShearStress(double[] strain)
        {
            Spring spring = null;
            SetShearFiberSection(1, 1, ref spring);

            int length = strain.Length;

            double[] stress = new double[length];

            // If no spring was built, the result stays all zeros, one entry per input strain.
            if (spring != null)
            {


                // These two calls put the new spring in its starting state before the path is
                // applied.
                spring.SetInitial();
                spring.revertToStart();

                for (int i = 0; i < length; i++)
                {
                    spring.setTrialStrain(strain[i]);
                    spring.Commit();
                    // Each stress is cast to float and converted from base units to the Tension
                    // unit before it is stored.
                    stress[i] = UtilityLibrary.Units.UnitsManagement.ConvertFromBase(Convert.ToSingle(spring.GetStress()), DimensionalFigureEnum.Tension);
                }
            }

            return stress;
        }

        /// <summary>
        /// Same procedure as GetShearStress but on the sliding spring. The curve reflects the
        /// horizontal Coulomb sliding law, or an elastic one when scorrhor is false.
        /// </summary>
        public double[] GetSlidingStress(double[] strain)
        {
            Spring spring = null;
            SetSlidingFiberSection(1, 1, ref spring);

            int length = strain.Length;

            double[] stress = new double[length];

            if (spring != null)
            {

                spring.SetInitial();
                spring.revertToStart();

                for (int i = 0; i < length; i++)
                {
                    spring.setTrialStrain(strain[i]);
                    spring.Commit();
                    stress[i] = UtilityLibrary.Units.UnitsManagement.ConvertFromBase(Convert.ToSingle(spring.GetStress()), DimensionalFigureEnum.Tension);
                }
            }

            return stress;
        }

        /// <summary>
        /// Specific weight comes straight from w, as written by the typology table or set by hand.
        /// </summary>
        public override double GetGamma()
        {
            return w;
        }

        /// <summary>
        /// Returns the horizontal flexural modulus; Ever is not consulted.
        /// </summary>
        public override double GetE()
        {
            return _Ehor;
        }

        public override string GetName()
        {
            return Name;
        }

        public override int GetKey()
        {
            return Key;
        }

        
        /// <summary>
        /// True only for Coulomb03 and Coulomb03Sharpness. The result is passed as the ductility
        /// flag to both the Coulomb and VonMises shear laws.
        /// </summary>
        public bool IsDuctilityShear()
        {
            return ConstitutiveLawMasonryShear == ConstitutiveLawMasonryShearEnum.Coulomb03Sharpness
                || ConstitutiveLawMasonryShear == ConstitutiveLawMasonryShearEnum.Coulomb03;
        }

        /// <summary>
        /// One row of the sigma/energy table. GetShearUltimateStrain projects its sigma and energy
        /// columns into parallel arrays for interpolation.
        /// </summary>
        [System.Serializable]
        public class ShearEnergy
        {
            [Serialize("Sigma")]
            public double sigma;

            [Serialize("Energy")]
            public double energy;
        }



    }
}
