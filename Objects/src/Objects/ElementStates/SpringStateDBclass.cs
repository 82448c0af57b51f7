/*
 * Stores a flat snapshot of one spring element's state that can be serialized, and copies that
 * state to and from a live Spring object. SetFromSpring reads the common response values, then
 * reads type-specific history variables into a fixed set of shared slots: the two-element arrays
 * and the C-prefixed scalars. What each slot means depends on SpringType. SetSpring reads the same
 * slots back using the same per-type mapping. It either overwrites the target or merges into it,
 * keeping the larger absolute value. Enum and array members reach serialization through private
 * int and double accessors that carry Serialize names. Because the slot meaning depends on the
 * type, a snapshot only restores correctly onto a spring of the SpringType it was taken from.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using UtilityLibrary;
using Objects;
using TeltaZo;
using ElementTypeEnum = UtilityLibrary.Tipi.ElementTypeEnum;
using SpringPurposeEnum = UtilityLibrary.Tipi.SpringPurposeEnum;
using SpringTypeEnum = UtilityLibrary.Tipi.SpringTypeEnum;
using PhaseEnum = UtilityLibrary.Tipi.PhaseEnum;
using Springs = Objects.GeneratedObjects.Springs;

namespace Objects.ElementStates
{
    /// <summary>
    ///     Calss contenitore per i dati di stato relativo agli elementi di tipo Vincolo (Spring) necessari per essere
    ///     serializzato/de-serializzato sul/dal DB SQLite
    /// </summary>
    [Serializable]
    public class SpringStateDBclass : BaseObjectStateDBclass
    {
        // id: Id del Vincolo
        private int _id;
        /// <summary>
        /// Identifies the element that owns this spring. It is set from the arguments of
        /// SetFromSpring or through the public setters, never read from the spring itself.
        /// </summary>
        private int _parentKey;
        private ElementTypeEnum _parentType;
        /// <summary>
        /// _ktang, _u and _f start as the spring's K_tang, U and F. For Steel02, SetFromSpring then
        /// overwrites them with Ce, Ceps and Csig, so for that type they hold the Steel02 committed
        /// values.
        /// </summary>
        private double _ktang;
        private double _u;
        private double _f;
        private double _f0;
        private PhaseEnum _phase;
        /// <summary>
        /// Filled from Cloading (Steel01), Ckon (Steel02) or CloadIndicator (Coulomb02, Coulomb03,
        /// Hysteretic). For any other type it keeps its previous value.
        /// </summary>
        private int _loadIndicator;
        private double _n;
        /// <summary>
        /// First set from spring.Area, then replaced by CcontactArea for Coulomb02 and Coulomb03.
        /// </summary>
        private double _ContactArea;
        private double _CmomMax;
        private double _CmomMin;
        /// <summary>
        /// For Steel02 these four slots hold the strain/stress pairs: _CrotYn gets Cepss0, _CrotYp
        /// gets Csigs0, _CrotLimNu gets Cepssr, _CrotLimPu gets Csigsr. For Coulomb03 they hold the
        /// spring's fields of the same name.
        /// </summary>
        private double _CrotLimPu;
        private double _CrotLimNu;
        private double _CrotYp;
        private double _CrotYn;
        /// <summary>
        /// The unload phases, both reload tangents and the two plastic flags below are filled only
        /// by Coulomb03. _TangentReload_c is the one exception: it also receives CunloadSlope from
        /// Concrete01 and Concrete04.
        /// </summary>
        private PhaseEnum _CPhaseUnload_t;
        private PhaseEnum _CPhaseUnload_c;
        private double _TangentReload_t;
        private double _TangentReload_c;
        private bool _CplasticCompressionIndicator;
        private bool _CplasticTensionIndicator;

        [Serialize("ParentKey")]
        public int ParentKey
        {
            get => _parentKey;
            set => _parentKey = value;
        }

        private SpringPurposeEnum _springPurpose;
        private SpringTypeEnum _springType;

        /// <summary>
        /// Serialization sees the enum only as this integer. The setter casts back without a range
        /// check, so an out-of-range integer gives an unnamed enum value, not an exception.
        /// </summary>
        [Serialize("ParentType")]
        private int parentType
        {
            get => Convert.ToInt32(ParentType);
            set => ParentType = (ElementTypeEnum)value;
        }

        public ElementTypeEnum ParentType
        {
            get => _parentType;
            set => _parentType = value;
        }

        /// <summary>
        /// Same integer bridge as parentType, here for SpringPurposeEnum.
        /// </summary>
        [Serialize("SpringPurpose")]
        private int springPurpose
        {
            get => Convert.ToInt32(SpringPurpose);
            set => SpringPurpose = (SpringPurposeEnum)value;
        }

        public SpringPurposeEnum SpringPurpose
        {
            get => _springPurpose;
            set => _springPurpose = value;
        }

        /// <summary>
        /// Stored under the column name IdLocal. SetFromSpring takes it from its id argument, not
        /// from the spring.
        /// </summary>
        [Serialize("IdLocal")]
        public int Id
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Integer bridge for SpringType. SetSpring switches on the target spring's Type, not on
        /// this value, so the two must match for the slots to be read with the meaning they were
        /// written with.
        /// </summary>
        [Serialize("SpringType")]
        private int springType
        {
            get => Convert.ToInt32(SpringType);
            set => SpringType = (SpringTypeEnum)value;
        }

        public SpringTypeEnum SpringType
        {
            get => _springType;
            set => _springType = value;
        }

        // u: Scorrimento (in metri)
        [Serialize("U")]
        public double U
        {
            get => _u;
            set => _u = value;
        }

        // f: Forza (in Newton)
        [Serialize("F")]
        public double F
        {
            get => _f;
            set => _f = value;
        }

        /// <summary>
        /// Both are computed on each read, with only the X component set and the double narrowed to
        /// float. Neither carries a Serialize attribute, so neither is stored.
        /// </summary>
        public Vector3 Force => new((float)_f, 0, 0);
        public Vector3 Displ => new((float)_u, 0, 0);

        // ktang: Rigidezza Tangente
        [Serialize("K_tang")]
        public double K_tang
        {
            get => _ktang;
            set => _ktang = value;
        }

        // fy: Array contenente i valori di snervamento convertiti in forze puntuali
        public double[] Fy
        {
            // The setter replaces the array reference itself. The private fy1/fy2 accessors index
            // into whatever array is assigned, so a replacement shorter than two elements makes
            // them throw IndexOutOfRangeException. The same holds for Up, Uy, Umax and Uu.
            get => _fy;
            set => _fy = value;
        }

        // phase: Stato dell'elemento (criterio di plasticizzazione)
        [Serialize("Phase")]
        private int phase
        {
            // Integer bridge for the plasticization phase. The unload phases below use the same
            // pattern.
            get => Convert.ToInt32(Phase);
            set => Phase = (PhaseEnum)value;
        }

        public PhaseEnum Phase
        {
            get => _phase;
            set => _phase = value;
        }

        // up: Array contenente i limiti elastici di deformazione in trazione/compressione
        public double[] Up
        {
            get => _up;
            set => _up = value;
        }

        // uy: Array contenente i limiti di plasticizzazione di deformazionio in trazione/compressione
        public double[] Uy
        {
            get => _uy;
            set => _uy = value;
        }

        // umax: Array contenente il picco raggiunto dagli scorrimenti in trazione/compressione
        public double[] Umax
        {
            get => _umax;
            set => _umax = value;
        }

        // uu: Array contenente i valori di rottura in trazione/compressione
        public double[] Uu
        {
            get => _uu;
            set => _uu = value;
        }

        // n: Sforzo assiale (in Newton)
        [Serialize("N")]
        public double N
        {
            get => _n;
            set => _n = value;
        }

        // loadIndicator: Aumento di carico monotono (+1) o decremento di carico (-1)
        [Serialize("LoadIndicator")]
        public int LoadIndicator
        {
            get => _loadIndicator;
            set => _loadIndicator = value;
        }

        // area: Area (in mq) utilizzata come divisore per calcolare le azioni di attrito SpringStok
        [Serialize("ContactArea")]
        public double ContactArea
        {
            get => _ContactArea;
            set => _ContactArea = value;
        }

        // F0: Forza a trazione limite (SpringHysteretic)
        [Serialize("F0")]
        public double F0
        {
            get => _f0;
            set => _f0 = value;
        }

        // Cmomin: Momento minimo (SpringCoulomb03)
        [Serialize("CmomMin")]
        public double CmomMin
        {
            get => _CmomMin;
            set => _CmomMin = value;
        }

        // Cmomax: Momento massimo (SpringCoulomb03)
        [Serialize("CmomMax")]
        public double CmomMax
        {
            get => _CmomMax;
            set => _CmomMax = value;
        }

        // CrotLimNu: Rotazione (SpringCoulomb03)
        [Serialize("CrotLimNu")]
        public double CrotLimNu
        {
            get => _CrotLimNu;
            set => _CrotLimNu = value;
        }

        // CrotLimPu: Rotazione (SpringCoulomb03)
        [Serialize("CrotLimPu")]
        public double CrotLimPu
        {
            get => _CrotLimPu;
            set => _CrotLimPu = value;
        }

        // CrotYn: Rotazione (SpringCoulomb03)
        [Serialize("CrotYn")]
        public double CrotYn
        {
            get => _CrotYn;
            set => _CrotYn = value;
        }

        // CrotYp: Rotazione (SpringCoulomb03)
        [Serialize("CrotYp")]
        public double CrotYp
        {
            get => _CrotYp;
            set => _CrotYp = value;
        }

        [Serialize("CPhaseUnload_t")]
        private int cPhaseUnload_t
        {
            // Tension-side unload phase, stored as an integer column. It is only meaningful for
            // Coulomb03.
            get => Convert.ToInt32(CPhaseUnload_t);
            set => CPhaseUnload_t = (PhaseEnum)value;
        }

        [Serialize("CPhaseUnload_c")]
        private int cPhaseUnload_c
        {
            // Compression-side counterpart of cPhaseUnload_t.
            get => Convert.ToInt32(CPhaseUnload_c);
            set => CPhaseUnload_c = (PhaseEnum)value;
        }

        public PhaseEnum CPhaseUnload_t
        {
            get => _CPhaseUnload_t;
            set => _CPhaseUnload_t = value;
        }

        public PhaseEnum CPhaseUnload_c
        {
            get => _CPhaseUnload_c;
            set => _CPhaseUnload_c = value;
        }

        // TangentReload_c: Pendenza della retta di scarico di compressione (SpringCoulomb03)
        [Serialize("TangentReload_c")]
        public double TangentReload_c
        {
            get => _TangentReload_c;
            set => _TangentReload_c = value;
        }

        // TangentReload_t: Pendenza della retta di scarico di trazione (SpringCoulomb03)
        [Serialize("TangentReload_t")]
        public double TangentReload_t
        {
            get => _TangentReload_t;
            set => _TangentReload_t = value;
        }

        // CplasticTensionIndicator: Indicatore di plasticizzazione a trazione (SpringCoulomb03)
        [Serialize("CplasticTensionIndicator")]
        public bool CplasticTensionIndicator
        {
            get => _CplasticTensionIndicator;
            set => _CplasticTensionIndicator = value;
        }

        // CplasticCompressionIndicator: Indicatore di plasticizzazione a compressione (SpringCoulomb03)
        [Serialize("CplasticCompressionIndicator")]
        public bool CplasticCompressionIndicator
        {
            get => _CplasticCompressionIndicator;
            set => _CplasticCompressionIndicator = value;
        }

        // fy
        [Serialize("Fy1")]
        private double fy1
        {
            // The Fy array has no Serialize attribute. Its two elements travel as separate Fy1 and
            // Fy2 columns through these accessors, which go through the public property and so
            // follow any replaced array.
            get => Fy[0];
            set => Fy[0] = value;
        }

        [Serialize("Fy2")]
        private double fy2
        {
            get => Fy[1];
            set => Fy[1] = value;
        }

        // up
        [Serialize("Up1")]
        private double up1
        {
            // Up elements 0 and 1 serialized as Up1 and Up2, by the same pattern as fy1/fy2.
            get => Up[0];
            set => Up[0] = value;
        }

        [Serialize("Up2")]
        private double up2
        {
            get => Up[1];
            set => Up[1] = value;
        }

        // uy
        [Serialize("Uy1")]
        private double uy1
        {
            // Uy elements serialized as Uy1 and Uy2.
            get => Uy[0];
            set => Uy[0] = value;
        }

        [Serialize("Uy2")]
        private double uy2
        {
            get => Uy[1];
            set => Uy[1] = value;
        }

        // umax
        [Serialize("Umax1")]
        private double umax1
        {
            // Umax elements serialized as Umax1 and Umax2.
            get => Umax[0];
            set => Umax[0] = value;
        }

        [Serialize("Umax2")]
        private double umax2
        {
            get => Umax[1];
            set => Umax[1] = value;
        }

        // uu
        [Serialize("Uu1")]
        private double uu1
        {
            // Uu elements serialized as Uu1 and Uu2.
            get => Uu[0];
            set => Uu[0] = value;
        }

        [Serialize("Uu2")]
        private double uu2
        {
            get => Uu[1];
            set => Uu[1] = value;
        }

        /// <summary>
        /// These arrays are allocated where they are declared, so they exist before the constructor
        /// body runs and before any deserializing setter writes an element. Every slot starts at 0.
        /// </summary>
        private double[] _umax = new double[2];

        private double[] _up = new double[2];

        private double[] _uy = new double[2];

        private double[] _fy = new double[2];

        private double[] _uu = new double[2];

        /// <summary>
        /// Only passes ElementTypeEnum.Spring to the base Init. All state fields keep their
        /// defaults until SetFromSpring or the serialization setters fill them.
        /// </summary>
        public SpringStateDBclass()
        {
            Init(ElementTypeEnum.Spring);
        }

        /// <summary>
        /// Copies the common fields first, then switches on spring.Type and casts directly to the
        /// matching subclass. A spring whose runtime class does not match its Type throws
        /// InvalidCastException, and this method catches nothing. Slots the chosen case does not
        /// write keep their earlier values: zero on a fresh instance, but whatever the previous
        /// spring left if the instance is reused.
        /// </summary>
        public void SetFromSpring(Spring spring, int id, int parentKey, ElementTypeEnum parentType)
        {
            _f = spring.F;
            _id = id;
            _ktang = spring.K_tang;
            _parentKey = parentKey;
            _parentType = parentType;
            _phase = spring.Phase;
            _springPurpose = spring.SpringPurpose;
            _springType = spring.Type;
            _u = spring.U;
            _ContactArea = spring.Area;

            switch (spring.Type)
            {
                case SpringTypeEnum.ElastoPlastic:
                    // ElastoPlastic keeps only the elastic-limit pair and the yield-force pair.
                    _up[0] = ((SpringElastoPlastic)spring).Up[0];
                    _up[1] = ((SpringElastoPlastic)spring).Up[1];
                    _fy[0] = ((SpringElastoPlastic)spring).Fy[0];
                    _fy[1] = ((SpringElastoPlastic)spring).Fy[1];
                    break;
                case SpringTypeEnum.ElastoPlasticTakeda:
                    // Takeda stores its corrected yield displacements Uy_corr in the _uy slots,
                    // and SetSpring writes them back to Uy_corr.
                    _umax[0] = ((SpringElastoPlasticTakeda)spring).Umax[0];
                    _umax[1] = ((SpringElastoPlasticTakeda)spring).Umax[1];
                    _uy[0] = ((SpringElastoPlasticTakeda)spring).Uy_corr[0];
                    _uy[1] = ((SpringElastoPlasticTakeda)spring).Uy_corr[1];
                    _fy[0] = ((SpringElastoPlasticTakeda)spring).Fy[0];
                    _fy[1] = ((SpringElastoPlasticTakeda)spring).Fy[1];
                    break;
                case SpringTypeEnum.Steel01:
                    // Steel01 reuses the slots as follows: _umax holds the max/min strain pair,
                    // _uy holds the positive/negative shifts. _ktang stays as spring.K_tang here,
                    // yet SetSpring writes it into Ctangent.
                    _loadIndicator = ((Springs.SpringSteel01)spring).Cloading;
                    _umax[0] = ((Springs.SpringSteel01)spring).CmaxStrain;
                    _umax[1] = ((Springs.SpringSteel01)spring).CminStrain;
                    _uy[0] = ((Springs.SpringSteel01)spring).CshiftP;
                    _uy[1] = ((Springs.SpringSteel01)spring).CshiftN;
                    break;
                case SpringTypeEnum.Steel02:
                    // Index 1 receives the minimum strain and index 0 the maximum. The last three
                    // assignments replace the common _u, _f and _ktang copied above.
                    _umax[1] = ((SpringSteel02)spring).Cepsmin;
                    _umax[0] = ((SpringSteel02)spring).Cepsmax;
                    _up[0] = ((SpringSteel02)spring).Cepspl;
                    _CrotYn = ((SpringSteel02)spring).Cepss0;
                    _CrotYp = ((SpringSteel02)spring).Csigs0;
                    _CrotLimNu = ((SpringSteel02)spring).Cepssr;
                    _CrotLimPu = ((SpringSteel02)spring).Csigsr;
                    _loadIndicator = ((SpringSteel02)spring).Ckon;
                    _u = ((SpringSteel02)spring).Ceps;
                    _f = ((SpringSteel02)spring).Csig;
                    _ktang = ((SpringSteel02)spring).Ce;
                    break;
                case SpringTypeEnum.Concrete01:
                {
                    // Concrete01 puts CminStrain and CendStrain into the _umax pair and its unload
                    // slope into _TangentReload_c, which is shared with Coulomb03.
                    _umax[0] = ((Springs.SpringConcrete01)spring).CminStrain;
                    _umax[1] = ((Springs.SpringConcrete01)spring).CendStrain;
                    _TangentReload_c = ((Springs.SpringConcrete01)spring).CunloadSlope;
                    break;
                }
                case SpringTypeEnum.Concrete02:
                {
                    // Concrete02 replaces the common stiffness with EP, and SetSpring reads it
                    // back from _ktang.
                    _umax[0] = ((Springs.SpringConcrete02)spring).EcminP;
                    _umax[1] = ((Springs.SpringConcrete02)spring).DeptP;
                    _ktang = ((Springs.SpringConcrete02)spring).EP;
                    break;
                }
                case SpringTypeEnum.Concrete04:
                {
                    // Concrete04 fills the _umax and _uu pairs with four strains. The _up pair
                    // holds a stress and a slope, not displacements.
                    _umax[0] = ((Springs.SpringConcrete04)spring).CmaxStrain;
                    _umax[1] = ((Springs.SpringConcrete04)spring).CminStrain;
                    _uu[0] = ((Springs.SpringConcrete04)spring).CendStrain;
                    _uu[1] = ((Springs.SpringConcrete04)spring).CcompStrain;
                    _up[0] = ((Springs.SpringConcrete04)spring).CUtenStress;
                    _up[1] = ((Springs.SpringConcrete04)spring).CUtenSlope;
                    _TangentReload_c = ((Springs.SpringConcrete04)spring).CunloadSlope;
                    break;
                }
                case SpringTypeEnum.Coulomb02:
                {
                    // Coulomb02 keeps its rotation pair CrotPu/CrotNu in the _uu slots and its
                    // axial force in _n.
                    var spr = (SpringCoulomb02)spring;
                    _ContactArea = spr.CcontactArea;
                    _umax[0] = spr.Umax[0];
                    _umax[1] = spr.Umax[1];
                    _uu[0] = spr.CrotPu;
                    _uu[1] = spr.CrotNu;
                    _loadIndicator = spr.CloadIndicator;
                    _n = spr.N;
                    _up[0] = spr.Up[0];
                    _up[1] = spr.Up[1];
                    _fy[0] = spr.Fy[0];
                    _fy[1] = spr.Fy[1];
                    break;
                }
                case SpringTypeEnum.Coulomb03:
                {
                    // Coulomb03 takes the same slots as Coulomb02, then adds every extra
                    // C-prefixed field, so it is the only type that uses all of them.
                    var spr = (SpringCoulomb03)spring;
                    _ContactArea = spr.CcontactArea;
                    _umax[0] = spr.Umax[0];
                    _umax[1] = spr.Umax[1];
                    _uu[0] = spr.CrotPu;
                    _uu[1] = spr.CrotNu;
                    _loadIndicator = spr.CloadIndicator;
                    _n = spr.N;
                    _up[0] = spr.Up[0];
                    _up[1] = spr.Up[1];
                    _fy[0] = spr.Fy[0];
                    _fy[1] = spr.Fy[1];
                    //SpringCoulomb03 ----------------
                    _CmomMax = spr.CmomMax;
                    _CmomMin = spr.CmomMin;
                    _CrotLimPu = spr.CrotLimPu;
                    _CrotLimNu = spr.CrotLimNu;
                    _CrotYp = spr.CrotYp;
                    _CrotYn = spr.CrotYn;
                    _CplasticCompressionIndicator = spr.CplasticCompressionIndicator;
                    _CplasticTensionIndicator = spr.CplasticTensionIndicator;
                    _CPhaseUnload_t = spr.CPhaseUnload_t;
                    _CPhaseUnload_c = spr.CPhaseUnload_c;
                    _TangentReload_t = spr.TangentReload_t;
                    _TangentReload_c = spr.TangentReload_c;
                    //SpringCoulomb03 ----------------
                    break;
                }
                case SpringTypeEnum.Stok:
                    // Stok has single values, so Cup and Calfa are duplicated into both slots.
                    // SetSpring reads back only index 0.
                    _up[0] = ((SpringStok)spring).Cup;
                    _up[1] = ((SpringStok)spring).Cup;
                    _fy[0] = ((SpringStok)spring).Calfa;
                    _fy[1] = ((SpringStok)spring).Calfa;
                    break;
                case SpringTypeEnum.Hysteretic:
                    _umax[0] = ((SpringHysteretic)spring).Umax[0];
                    _umax[1] = ((SpringHysteretic)spring).Umax[1];
                    _uy[0] = ((SpringHysteretic)spring).Uy_corr[0];
                    _uy[1] = ((SpringHysteretic)spring).Uy_corr[1];
                    _fy[0] = ((SpringHysteretic)spring).Fy[0];
                    _fy[1] = ((SpringHysteretic)spring).Fy[1];
                    _uu[0] = ((SpringHysteretic)spring).CrotPu;
                    _uu[1] = ((SpringHysteretic)spring).CrotNu;
                    _loadIndicator = ((SpringHysteretic)spring).CloadIndicator;
                    _f0 = ((SpringHysteretic)spring).F0;
                    break;
                case SpringTypeEnum.ArmstrongFriedrich:
                    // The single Up value is mirrored into both slots, and only index 0 is read
                    // back.
                    _up[0] = ((SpringArmFried)spring).Up;
                    _up[1] = _up[0];
                    break;
                // These types store just the common fields. A type value with no case also falls
                // through without error.
                case SpringTypeEnum.Lusas:
                case SpringTypeEnum.Sap2000:
                case SpringTypeEnum.Midas:
                    break;
            }
        }

        /// <summary>
        /// Envelope true merges this snapshot into s, keeping the larger magnitude for most numeric
        /// fields and letting the phase advance only by precedence. Envelope false overwrites s
        /// with the stored values. Both modes catch and log any exception. Fields already written
        /// before the failure stay changed, and SetLastCommit is then skipped.
        /// </summary>
        public void SetSpring(ref Spring s, bool Envelope)
        {
            if (Envelope)
            {
                try
                {
                    // The existing value of s is not made absolute; only the snapshot's is.
                    // Example: s.U = 0.02 and _u = -0.05 give 0.05, while s.U = 0.1 and _u = -0.03
                    // leave 0.1.
                    s.U = Math.Max(s.U, Math.Abs(_u));
                    s.F = Math.Max(s.F, Math.Abs(_f));
                    s.K_tang = Math.Max(s.K_tang, Math.Abs(K_tang));

                    // The phase follows three precedence groups, so the envelope phase only moves
                    // toward later groups. For example, s.Phase = Elastic stays Elastic if _phase
                    // is CrackedElastic, but becomes Plastic if _phase is Plastic.
                    var t = s.Phase;
                    switch (t)
                    {
                        // From these phases, any stored phase replaces the current one.
                        case PhaseEnum.UncrackedElastic:
                        case PhaseEnum.CrackedElastic:
                        case PhaseEnum.LimitedSoftening:
                        case PhaseEnum.PostPeak:
                        case PhaseEnum.Shear:
                            s.Phase = _phase;
                            break;
                        // From BilinearElastic or Elastic, only a phase from this group or the
                        // next one replaces it.
                        case PhaseEnum.BilinearElastic:
                        case PhaseEnum.Elastic:
                            if (_phase == PhaseEnum.BilinearElastic || _phase == PhaseEnum.Elastic ||
                                _phase == PhaseEnum.LinearElastic || _phase == PhaseEnum.Deactivated ||
                                _phase == PhaseEnum.Plastic || _phase == PhaseEnum.SecondPhase)
                                s.Phase = _phase;
                            break;
                        // From this last group, only a phase of the same group replaces it. Phases
                        // named in no case leave s.Phase unchanged.
                        case PhaseEnum.LinearElastic:
                        case PhaseEnum.Deactivated:
                        case PhaseEnum.Plastic:
                        case PhaseEnum.SecondPhase:
                            if (_phase == PhaseEnum.LinearElastic || _phase == PhaseEnum.Deactivated ||
                                _phase == PhaseEnum.Plastic || _phase == PhaseEnum.SecondPhase)
                                s.Phase = _phase;
                            break;
                    }

                    // The as cast yields null on a type mismatch, and the first member access then
                    // throws NullReferenceException, which the catch below logs. Concrete01,
                    // Concrete02, Coulomb03 and Hysteretic merge by absolute maximum; the other
                    // cases copy directly.
                    switch (s.Type)
                    {
                        case SpringTypeEnum.Concrete01:
                        {
                            var spr = s as Springs.SpringConcrete01;
                            // Strains are merged by magnitude, the unload slope is copied as is,
                            // and stress/strain come from the common _f/_u.
                            spr.CminStrain = Math.Max(spr.CminStrain, Math.Abs(_umax[0]));
                            spr.CendStrain = Math.Max(spr.CendStrain, Math.Abs(_umax[1]));
                            spr.CunloadSlope = _TangentReload_c;

                            spr.Cstress = Math.Max(spr.Cstress, Math.Abs(_f));
                            spr.Cstrain = Math.Max(spr.Cstrain, Math.Abs(_u));
                            break;
                        }
                        case SpringTypeEnum.Concrete02:
                        {
                            var spr = s as Springs.SpringConcrete02;
                            // EP is merged by magnitude from _ktang, matching where SetFromSpring
                            // stored it.
                            spr.EcminP = Math.Max(spr.EcminP, Math.Abs(_umax[0]));
                            spr.DeptP = Math.Max(spr.DeptP, Math.Abs(_umax[1]));
                            spr.EP = Math.Max(spr.EP, Math.Abs(_ktang));

                            spr.SigP = Math.Max(spr.SigP, Math.Abs(_f));
                            spr.EpsP = Math.Max(spr.EpsP, Math.Abs(_u));
                            break;
                        }
                        case SpringTypeEnum.Steel01:
                        {
                            var spr = s as Springs.SpringSteel01;
                            // Steel01 copies directly even in envelope mode, so signed strains and
                            // shifts are restored unchanged.
                            spr.Cloading = _loadIndicator;
                            spr.CmaxStrain = _umax[0];
                            spr.CminStrain = _umax[1];
                            spr.CshiftP = _uy[0];
                            spr.CshiftN = _uy[1];
                            spr.Ctangent = _ktang;

                            spr.Cstress = _f;
                            spr.Cstrain = _u;
                            break;
                        }
                        case SpringTypeEnum.Steel02:
                        {
                            var spr = s as SpringSteel02;
                            // Reverses the Steel02 slot mapping from SetFromSpring, including the
                            // four Crot slots and the overwritten common values.
                            spr.Cepsmin = _umax[1];
                            spr.Cepsmax = _umax[0];
                            spr.Cepspl = _up[0];
                            spr.Cepss0 = _CrotYn;
                            spr.Csigs0 = _CrotYp;
                            spr.Cepssr = _CrotLimNu;
                            spr.Csigsr = _CrotLimPu;
                            spr.Ckon = _loadIndicator;
                            spr.Ce = _ktang;

                            spr.Csig = _f;
                            spr.Ceps = _u;
                            break;
                        }
                        case SpringTypeEnum.Coulomb02:
                        {
                            var spr = s as SpringCoulomb02;
                            // Coulomb02 copies every slot without merging.
                            spr.CcontactArea = _ContactArea;
                            spr.Umax[0] = _umax[0];
                            spr.Umax[1] = _umax[1];
                            spr.Fy[0] = _fy[0];
                            spr.Fy[1] = _fy[1];
                            spr.CrotPu = _uu[0];
                            spr.CrotNu = _uu[1];
                            spr.CloadIndicator = _loadIndicator;
                            spr.N = N;
                            spr.Up[0] = _up[0];
                            spr.Up[1] = _up[1];
                            spr.Fy[0] = _fy[0];
                            spr.Fy[1] = _fy[1];
                            break;
                        }
                        case SpringTypeEnum.Coulomb03:
                        {
                            var spr = s as SpringCoulomb03;
                            // Example: spr.Fy[0] = 120 and _fy[0] = -150 give 150. CloadIndicator
                            // below is copied, not merged.
                            spr.CcontactArea = Math.Max(spr.CcontactArea, Math.Abs(_ContactArea));
                            spr.Umax[0] = Math.Max(spr.Umax[0], Math.Abs(_umax[0]));
                            spr.Umax[1] = Math.Max(spr.Umax[1], Math.Abs(_umax[1]));
                            spr.Fy[0] = Math.Max(spr.Fy[0], Math.Abs(_fy[0]));
                            spr.Fy[1] = Math.Max(spr.Fy[1], Math.Abs(_fy[1]));
                            spr.CrotPu = Math.Max(spr.CrotPu, Math.Abs(_uu[0]));
                            spr.CrotNu = Math.Max(spr.CrotNu, Math.Abs(_uu[1]));
                            spr.CloadIndicator = _loadIndicator;
                            spr.N = Math.Max(spr.N, Math.Abs(N));
                            spr.Up[0] = Math.Max(spr.Up[0], Math.Abs(_up[0]));
                            spr.Up[1] = Math.Max(spr.Up[1], Math.Abs(_up[1]));
                            spr.Fy[0] = Math.Max(spr.Fy[0], Math.Abs(_fy[0]));
                            spr.Fy[1] = Math.Max(spr.Fy[1], Math.Abs(_fy[1]));

                            //SpringCoulomb03 ----------------
                            spr.CmomMax = Math.Max(spr.CmomMax, Math.Abs(_CmomMax));
                            spr.CmomMin = Math.Max(spr.CmomMin, Math.Abs(_CmomMin));
                            spr.CrotLimPu = Math.Max(spr.CrotLimPu, Math.Abs(_CrotLimPu));
                            spr.CrotLimNu = Math.Max(spr.CrotLimNu, Math.Abs(_CrotLimNu));
                            spr.CrotYp = Math.Max(spr.CrotYp, Math.Abs(_CrotYp));
                            spr.CrotYn = Math.Max(spr.CrotYn, Math.Abs(_CrotYn));
                            // Flags, unload phases and reload tangents are state, not magnitudes,
                            // so they are copied from the snapshot rather than merged.
                            spr.CplasticCompressionIndicator = _CplasticCompressionIndicator;
                            spr.CplasticTensionIndicator = _CplasticTensionIndicator;
                            spr.CPhaseUnload_t = _CPhaseUnload_t;
                            spr.CPhaseUnload_c = _CPhaseUnload_c;
                            spr.TangentReload_t = _TangentReload_t;
                            spr.TangentReload_c = _TangentReload_c;
                            //SpringCoulomb03 ----------------

                            break;
                        }
                        case SpringTypeEnum.ElastoPlastic:
                        {
                            var spr = s as SpringElastoPlastic;
                            // Both pairs are copied without merging.
                            spr.Up[0] = _up[0];
                            spr.Up[1] = _up[1];
                            spr.Fy[0] = _fy[0];
                            spr.Fy[1] = _fy[1];
                            break;
                        }
                        case SpringTypeEnum.ElastoPlasticTakeda:
                        {
                            var spr = s as SpringElastoPlasticTakeda;
                            // Copies back into Uy_corr, the field SetFromSpring read from.
                            spr.Umax[0] = _umax[0];
                            spr.Umax[1] = _umax[1];
                            spr.Uy_corr[0] = _uy[0];
                            spr.Uy_corr[1] = _uy[1];
                            spr.Fy[0] = _fy[0];
                            spr.Fy[1] = _fy[1];
                            break;
                        }
                        case SpringTypeEnum.Stok:
                        {
                            var spr = s as SpringStok;
                            // Only index 0 is read back, since SetFromSpring duplicated the single
                            // value into both slots.
                            spr.Cup = _up[0];
                            spr.Calfa = _fy[0];
                            break;
                        }
                        case SpringTypeEnum.Hysteretic:
                        {
                            var spr = s as SpringHysteretic;
                            // Displacements, yield values and rotations are merged by magnitude;
                            // CloadIndicator and F0 are copied directly.
                            spr.Umax[0] = Math.Max(spr.Umax[0], Math.Abs(_umax[0]));
                            spr.Umax[1] = Math.Max(spr.Umax[1], Math.Abs(_umax[1]));
                            spr.Uy_corr[0] = Math.Max(spr.Uy_corr[0], Math.Abs(_uy[0]));
                            spr.Uy_corr[1] = Math.Max(spr.Uy_corr[1], Math.Abs(_uy[1]));
                            spr.Fy[0] = Math.Max(spr.Fy[0], Math.Abs(_fy[0]));
                            spr.Fy[1] = Math.Max(spr.Fy[1], Math.Abs(_fy[1]));
                            spr.CrotPu = Math.Max(spr.CrotPu, Math.Abs(_uu[0]));
                            spr.CrotNu = Math.Max(spr.CrotNu, Math.Abs(_uu[1]));
                            spr.CloadIndicator = _loadIndicator;
                            spr.F0 = _f0;

                            break;
                        }
                        case SpringTypeEnum.ArmstrongFriedrich:
                        {
                            var spr = s as SpringArmFried;
                            // Only the first slot is read, matching the mirrored value.
                            spr.Up = _up[0];
                            break;
                        }
                    }

                    // Runs only after every field is written. Any exception above skips it.
                    s.SetLastCommit();
                }
                catch (Exception exc)
                {
                    // Logs at Error level and returns normally, so the caller gets no signal that
                    // s is only partly updated.
                    EventLoggerAndDebug.Logger.Log(exc, EventLoggerAndDebug.DebugLevel.Error);
                }
            }
            else
            {
                try
                {
                    // Plain assignment: signs are kept and the phase is replaced unconditionally,
                    // with no precedence.
                    s.U = _u;
                    s.F = _f;
                    s.K_tang = _ktang;
                    s.Phase = _phase;

                    // Uses the same per-type slot mapping as SetFromSpring, so a snapshot taken
                    // and restored on the same type round-trips these fields.
                    switch (s.Type)
                    {
                        case SpringTypeEnum.Concrete01:
                        {
                            var spr = s as Springs.SpringConcrete01;
                            // Restores Concrete01 strains, unload slope and the committed
                            // stress/strain from the common values.
                            spr.CminStrain = _umax[0];
                            spr.CendStrain = _umax[1];
                            spr.CunloadSlope = _TangentReload_c;

                            spr.Cstress = _f;
                            spr.Cstrain = _u;
                            break;
                        }
                        case SpringTypeEnum.Concrete02:
                        {
                            var spr = s as Springs.SpringConcrete02;
                            // EP comes back from _ktang, where SetFromSpring stored it for
                            // Concrete02.
                            spr.EcminP = _umax[0];
                            spr.DeptP = _umax[1];
                            spr.EP = _ktang;

                            spr.SigP = _f;
                            spr.EpsP = _u;
                            break;
                        }
                        case SpringTypeEnum.Concrete04:
                        {
                            var spr = s as Springs.SpringConcrete04;
                            // Exact reverse of the Concrete04 capture: the _umax pair, the _uu
                            // pair, then the stress/slope pair in _up.
                            spr.CmaxStrain = _umax[0];
                            spr.CminStrain = _umax[1];
                            spr.CendStrain = _uu[0];
                            spr.CcompStrain = _uu[1];
                            spr.CUtenStress = _up[0];
                            spr.CUtenSlope = _up[1];
                            spr.CunloadSlope = _TangentReload_c;

                            spr.Cstress = _f;
                            spr.Cstrain = _u;
                            break;
                        }
                        case SpringTypeEnum.Steel01:
                        {
                            var spr = s as Springs.SpringSteel01;
                            // Steel01 also writes _ktang into Ctangent, taken from the spring's
                            // common K_tang at capture.
                            spr.Cloading = _loadIndicator;
                            spr.CmaxStrain = _umax[0];
                            spr.CminStrain = _umax[1];
                            spr.CshiftP = _uy[0];
                            spr.CshiftN = _uy[1];
                            spr.Ctangent = _ktang;

                            spr.Cstress = _f;
                            spr.Cstrain = _u;
                            break;
                        }
                        case SpringTypeEnum.Steel02:
                        {
                            var spr = s as SpringSteel02;
                            // Restores the Steel02 strains, the stress/strain pairs held in the
                            // Crot slots, and its committed stress/strain.
                            spr.Cepsmin = _umax[1];
                            spr.Cepsmax = _umax[0];
                            spr.Cepspl = _up[0];
                            spr.Cepss0 = _CrotYn;
                            spr.Csigs0 = _CrotYp;
                            spr.Cepssr = _CrotLimNu;
                            spr.Csigsr = _CrotLimPu;
                            spr.Ckon = _loadIndicator;
                            spr.Ce = _ktang;

                            spr.Csig = _f;
                            spr.Ceps = _u;
                            break;
                        }
                        case SpringTypeEnum.Coulomb02:
                        {
                            var spr = s as SpringCoulomb02;
                            // Coulomb02 restores the contact area, limits, rotations, load
                            // indicator and axial force N.
                            spr.CcontactArea = _ContactArea;
                            spr.Umax[0] = _umax[0];
                            spr.Umax[1] = _umax[1];
                            spr.Fy[0] = _fy[0];
                            spr.Fy[1] = _fy[1];
                            spr.CrotPu = _uu[0];
                            spr.CrotNu = _uu[1];
                            spr.CloadIndicator = _loadIndicator;
                            spr.N = N;
                            spr.Up[0] = _up[0];
                            spr.Up[1] = _up[1];
                            spr.Fy[0] = _fy[0];
                            spr.Fy[1] = _fy[1];
                            break;
                        }
                        case SpringTypeEnum.Coulomb03:
                        {
                            var spr = s as SpringCoulomb03;
                            // Restores every Coulomb03 field, including the ones only this type
                            // uses.
                            spr.CcontactArea = _ContactArea;
                            spr.Umax[0] = _umax[0];
                            spr.Umax[1] = _umax[1];
                            spr.Fy[0] = _fy[0];
                            spr.Fy[1] = _fy[1];
                            spr.CrotPu = _uu[0];
                            spr.CrotNu = _uu[1];
                            spr.CloadIndicator = _loadIndicator;
                            spr.N = N;
                            spr.Up[0] = _up[0];
                            spr.Up[1] = _up[1];
                            spr.Fy[0] = _fy[0];
                            spr.Fy[1] = _fy[1];
                            //SpringCoulomb03 ----------------
                            spr.CmomMax = _CmomMax;
                            spr.CmomMin = _CmomMin;
                            spr.CrotLimPu = _CrotLimPu;
                            spr.CrotLimNu = _CrotLimNu;
                            spr.CrotYp = _CrotYp;
                            spr.CrotYn = _CrotYn;
                            spr.CplasticCompressionIndicator = _CplasticCompressionIndicator;
                            spr.CplasticTensionIndicator = _CplasticTensionIndicator;
                            spr.CPhaseUnload_t = _CPhaseUnload_t;
                            spr.CPhaseUnload_c = _CPhaseUnload_c;
                            spr.TangentReload_t = _TangentReload_t;
                            spr.TangentReload_c = _TangentReload_c;
                            //SpringCoulomb03 ----------------
                            break;
                        }
                        case SpringTypeEnum.ElastoPlastic:
                        {
                            var spr = s as SpringElastoPlastic;
                            // ElastoPlastic restores its two pairs.
                            spr.Up[0] = _up[0];
                            spr.Up[1] = _up[1];
                            spr.Fy[0] = _fy[0];
                            spr.Fy[1] = _fy[1];
                            break;
                        }
                        case SpringTypeEnum.ElastoPlasticTakeda:
                        {
                            var spr = s as SpringElastoPlasticTakeda;
                            // Takeda restores Umax, Uy_corr and Fy.
                            spr.Umax[0] = _umax[0];
                            spr.Umax[1] = _umax[1];
                            spr.Uy_corr[0] = _uy[0];
                            spr.Uy_corr[1] = _uy[1];
                            spr.Fy[0] = _fy[0];
                            spr.Fy[1] = _fy[1];
                            break;
                        }
                        case SpringTypeEnum.Stok:
                        {
                            var spr = s as SpringStok;
                            // Stok restores only the first slot of each duplicated pair.
                            spr.Cup = _up[0];
                            spr.Calfa = _fy[0];
                            break;
                        }
                        case SpringTypeEnum.Hysteretic:
                        {
                            var spr = s as SpringHysteretic;
                            // Hysteretic restores every captured field, including F0 and the load
                            // indicator.
                            spr.Umax[0] = _umax[0];
                            spr.Umax[1] = _umax[1];
                            spr.Uy_corr[0] = _uy[0];
                            spr.Uy_corr[1] = _uy[1];
                            spr.Fy[0] = _fy[0];
                            spr.Fy[1] = _fy[1];
                            spr.CrotPu = _uu[0];
                            spr.CrotNu = _uu[1];
                            spr.CloadIndicator = _loadIndicator;
                            spr.F0 = _f0;
                            break;
                        }
                        case SpringTypeEnum.ArmstrongFriedrich:
                        {
                            var spr = s as SpringArmFried;
                            // Restores the single value from the first slot.
                            spr.Up = _up[0];
                            break;
                        }
                    }

                    // As in envelope mode, reached only when every assignment succeeded.
                    s.SetLastCommit();
                }
                catch (Exception exc)
                {
                    // Swallows the exception after logging, as in the envelope branch.
                    EventLoggerAndDebug.Logger.Log(exc, EventLoggerAndDebug.DebugLevel.Error);
                }
            }
        }

        public override bool IsValid()
        {
            var isOk = true;
            // Uses non-short-circuit & so every IsValid(double) call runs even after one fails. It
            // covers twelve values: f, ktang, u, n and both elements of up, umax, uy and fy. A
            // single false makes the result false.
            isOk = isOk & IsValid(_f) & IsValid(_ktang) & IsValid(_u) & IsValid(_n) & IsValid(_up[0]) &
                   IsValid(_up[1]) & IsValid(_umax[0]) & IsValid(_umax[1]) & IsValid(_uy[0])
                   & IsValid(_uy[1]) & IsValid(_fy[0]) & IsValid(_fy[1]);

            return isOk;
        }

        public override string ToString()
        {
            // Lists only the identity fields and the primary response U, F and Phase. None of the
            // array or C-prefixed slots appear.
            return "SpringStateDBclass {" +
                   $"_parentType={_parentType}" +
                   $", ParentKey={_parentKey}" +
                   $", SpringPurpose={_springPurpose}" +
                   $", Id={_id}" +
                   $", U={_u}" +
                   $", F={_f}" +
                   $", Phase={_phase}" +
                   "}";
        }
    }
}
