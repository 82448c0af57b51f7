/*
 * Holds a spring's parameters in one flat shape whose properties carry SavedToDb and Serialize
 * attributes naming dbo.Springs, and converts between that shape and the concrete Spring
 * subclasses. GetSpringFromSpringDBclass switches on SpringType to build the matching subclass and
 * fill it from shared arrays. GetSpringDBclassFromSpring switches on the spring's Type to pack it
 * back. Both then copy the common Key, SpringPurpose, ParentKey, ParentType, Area, Length and K.
 * The arrays Fy, Ur, Uy, H, AlfaU, AlfaR, Damage and Pinch, plus Mu and Bcacovic, mean different
 * things per spring type, so the two switches must agree slot by slot for a save and load to keep
 * values. Exceptions inside either converter are logged, and the result may then be null.
 */
using System;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects.GeneratedObjects.Springs
{
    /// <summary>
    /// Defines the <see cref="SpringDBclass" />
    /// </summary>
    public class SpringDBclass
    {
        #region Fields

        /// <summary>
        /// Defines the _Key
        /// </summary>
        private int _Key;

        /// <summary>
        /// Defines the _ParentKey
        /// </summary>
        private int _ParentKey;

        /// <summary>
        /// Defines the _ParentType
        /// </summary>
        private ElementTypeEnum _ParentType;

        /// <summary>
        /// Defines the _SpringPurpose
        /// </summary>
        private SpringPurposeEnum _SpringPurpose;

        /// <summary>
        /// Defines the _SpringType
        /// </summary>
        private SpringTypeEnum _SpringType;
        /// <summary>
        /// Defines the _Area
        /// </summary>
        private double _Area;

        /// <summary>
        /// Defines the _length
        /// </summary>
        private double _length;

        /// <summary>
        /// Elastic stiffness
        /// </summary>
        private double _K;

        /// <summary>
        /// Defines the _Fy
        /// </summary>
        private double[] _Fy = new double[6];

        /// <summary>
        /// Defines the _Ur
        /// </summary>
        private double[] _Ur = new double[2];

        /// <summary>
        /// Defines the _Mu
        /// </summary>
        private double _Mu;

        /// <summary>
        /// Defines the _B_cacovic
        /// </summary>
        private double _B_cacovic = 1.5;

        /// <summary>
        /// Defines the _SubLaw
        /// </summary>
        private ShearYieldingDomainEnum _SubLaw;

        /// <summary>
        /// Defines the _HystereticType
        /// </summary>
        private HystereticTypeEnum _HystereticType = HystereticTypeEnum.Pivot;

        /// <summary>
        /// Defines the _h
        /// </summary>
        private double[] _h = new double[2];

        /// <summary>
        /// Defines the _TensileCurveType
        /// </summary>
        private HystereticTensileCurveTypeEnum _TensileCurveType;

        /// <summary>
        /// Defines the _CompressiveCurveType
        /// </summary>
        private HystereticCompressiveCurveTypeEnum _CompressiveCurveType;
        /// <summary>
        /// Defines the _AlfaU
        /// </summary>
        private double[] _AlfaU = new double[2];

        /// <summary>
        /// Defines the _AlfaR
        /// </summary>
        private double[] _AlfaR = new double[2];

        /// <summary>
        /// Defines the _Uy
        /// </summary>
        private double[] _Uy = new double[6];

        /// <summary>
        /// Defines the _Damage
        /// </summary>
        private double[] _Damage = new double[4];

        /// <summary>
        /// Defines the _Pinch
        /// </summary>
        private double[] _Pinch = new double[4];

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the ParentType
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [IndexDb(true)]
        [Serialize("ParentType", null, true, int.MaxValue, false, 0, false, false, false)]
        public ElementTypeEnum ParentType
        {
            // ParentType, ParentKey, SpringPurpose and Key are the four properties marked
            // IndexDb(true); both converters copy them unchanged for every spring type, outside
            // the type switch.
            get { return _ParentType; }
            set { _ParentType = value; }
        }

        /// <summary>
        /// Gets or sets the ParentKey
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [IndexDb(true)]
        [Serialize("ParentKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int ParentKey
        {
            get { return _ParentKey; }
            set { _ParentKey = value; }
        }

        /// <summary>
        /// Gets or sets the SpringPurpose
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [IndexDb(true)]
        [Serialize("SpringPurpose", null, true, int.MaxValue, false, 0, false, false, false)]
        public SpringPurposeEnum SpringPurpose
        {
            get { return _SpringPurpose; }
            set { _SpringPurpose = value; }
        }

        /// <summary>
        /// Gets or sets the Key
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [IndexDb(true)]
        [Serialize("Key", null, true, int.MaxValue, false, 0, false, false, false)]
        public int Key
        {
            // Copied to and from Spring.Key for every type after the switch; an unknown type never
            // reaches that copy.
            get { return _Key; }
            set { _Key = value; }
        }

        /// <summary>
        /// Gets or sets the SpringType
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("SpringType", null, true, int.MaxValue, false, 0, false, false, false)]
        public SpringTypeEnum SpringType
        {
            // Chooses the case in GetSpringFromSpringDBclass; GetSpringDBclassFromSpring sets it
            // from the spring's Type after packing. Rigid and LinearElastic both load as
            // SpringLinearElastic.
            get { return _SpringType; }
            set { _SpringType = value; }
        }

        /// <summary>
        /// Gets or sets the Area
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("Area", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Area
        {
            get { return _Area; }
            set { _Area = value; }
        }

        /// <summary>
        /// Gets or sets the Length
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("Length", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Length
        {
            get { return _length; }
            set { _length = value; }
        }

        /// <summary>
        /// Gets or sets the stiffness
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("K", null, true, int.MaxValue, false, 0, false, false, false)]
        public double K
        {
            // Copied in both directions for every spring type, independent of the arrays.
            get { return _K; }
            set { _K = value; }
        }

        /// <summary>
        /// Gets or sets the Fy value
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("Fy", null, true, int.MaxValue, false, 0, false, false, false)]
        public double[] Fy
        {
            get
            {
                // Six slots. For Hysteretic, Coulomb02 and Coulomb03, even indices hold the
                // p-suffixed moments and odd indices the n-suffixed ones; other types use only
                // slots 0 and 1, with a per-type meaning (Fpc and Fpcu for Concrete01, Fct and Fpc
                // for ConcreteTensionStiff, Fy and sigini for Steel02).
                return _Fy;
            }

            set
            {
                // Replaces the array reference without a length check; the converters index Fy up
                // to 5, so a shorter array makes them throw into their catch blocks.
                _Fy = value;
            }
        }

        /// <summary>
        /// Gets or sets the Ur value
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("Ur", null, true, int.MaxValue, false, 0, false, false, false)]
        public double[] Ur
        {
            get
            {
                // Two slots; the concrete types keep Epsc0 and Epscu here, the Takeda, Hysteretic,
                // ElastoPlastic and Coulomb types copy them to the spring's own Ur.
                return _Ur;
            }

            set
            {
                _Ur = value;
            }
        }

        /// <summary>
        /// Gets or sets the Mu
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("Mu", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Mu
        {
            get
            {
                // Shared scalar: Ets1 for Concrete02, b for Steel01 and Steel02, Fu for Stok, Mu
                // for Coulomb02 and Coulomb03.
                return _Mu;
            }

            set
            {
                _Mu = value;
            }
        }

        /// <summary>
        /// Gets or sets the Bcacovic
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("Bcacovic", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Bcacovic
        {
            get
            {
                // Starts at 1.5 from the field initializer; only the Coulomb03 cases read or write
                // it, so records of other types keep 1.5.
                return _B_cacovic;
            }

            set
            {
                _B_cacovic = value;
            }
        }

        /// <summary>
        /// Gets or sets the SubLaw
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("SubLaw", null, true, int.MaxValue, false, 0, false, false, false)]
        public ShearYieldingDomainEnum SubLaw
        {
            get
            {
                // Read and written only by the Coulomb02 and Coulomb03 cases.
                return _SubLaw;
            }

            set
            {
                _SubLaw = value;
            }
        }

        /// <summary>
        /// Gets or sets the h
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("H", null, true, int.MaxValue, false, 0, false, false, false)]
        public double[] H
        {
            get
            {
                // Two slots: Kt for Takeda and Hysteretic, H for ElastoPlastic, cR1 and cR2 for
                // Steel02, MaxTensileRatio and PlasticStrainRatio for Coulomb03, and Hk for Stok.
                return _h;
            }

            set
            {
                _h = value;
            }
        }

        /// <summary>
        /// Gets or sets the AlfaR
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("AlfaR", null, true, int.MaxValue, false, 0, false, false, false)]
        public double[] AlfaR
        {
            get
            {
                // Two slots: Alfar for Takeda, Hysteretic and Coulomb02, a3 and a4 for the steel
                // types, the plastic and reload stiffness ratios for Coulomb03.
                return _AlfaR;
            }

            set
            {
                _AlfaR = value;
            }
        }

        /// <summary>
        /// Gets or sets the Uy
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("Uy", null, true, int.MaxValue, false, 0, false, false, false)]
        public double[] Uy
        {
            get
            {
                // Six slots interleaved like Fy for the Rot values (even p, odd n); Concrete02
                // keeps Rat and Ft in slots 0 and 1, ConcreteTensionStiff keeps Beta in slot 0.
                return _Uy;
            }

            set
            {
                _Uy = value;
            }
        }

        /// <summary>
        /// Gets or sets the AlfaU
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("AlfaU", null, true, int.MaxValue, false, 0, false, false, false)]
        public double[] AlfaU
        {
            get
            {
                // Two slots shared by Alfau and by Betap/Betan for the hysteretic types, by the
                // spring's Ur for Concrete02, by Etu for ConcreteTensionStiff and by a1 and a2 for
                // the steel types.
                return _AlfaU;
            }

            set
            {
                _AlfaU = value;
            }
        }

        /// <summary>
        /// Gets or sets the Damage
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("Damage", null, true, int.MaxValue, false, 0, false, false, false)]
        public double[] Damage
        {
            get
            {
                // Four slots, not interleaved: Damfc1p, Damfc2p, then Damfc1n, Damfc2n.
                return _Damage;
            }

            set
            {
                _Damage = value;
            }
        }

        /// <summary>
        /// Gets or sets the Pinch
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("Pinch", null, true, int.MaxValue, false, 0, false, false, false)]
        public double[] Pinch
        {
            get
            {
                // Four slots in the order PinchXp, PinchXn, PinchYp, PinchYn; Steel02 instead
                // keeps R0 in slot 0.
                return _Pinch;
            }

            set
            {
                _Pinch = value;
            }
        }

        /// <summary>
        /// Gets or sets the HystereticType
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("HystereticType", null, true, int.MaxValue, false, 0, false, false, false)]
        public HystereticTypeEnum HystereticType
        {
            get
            {
                // Starts at Pivot from the field initializer; only the Coulomb02 and Coulomb03
                // cases use it.
                return _HystereticType;
            }

            set
            {
                _HystereticType = value;
            }
        }

        /// <summary>
        /// Gets or sets the TensileCurveType
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("TensileCurveType", null, true, int.MaxValue, false, 0, false, false, false)]
        public HystereticTensileCurveTypeEnum TensileCurveType
        {
            get
            {
                // Carried only by the Hysteretic case, together with CompressiveCurveType.
                return _TensileCurveType;
            }

            set
            {
                _TensileCurveType = value;
            }
        }

        /// <summary>
        /// Gets or sets the CompressiveCurveType
        /// </summary>
        [SavedToDb("dbo.Springs")]
        [Serialize("CompressiveCurveType", null, true, int.MaxValue, false, 0, false, false, false)]
        public HystereticCompressiveCurveTypeEnum CompressiveCurveType
        {
            get
            {
                return _CompressiveCurveType;
            }

            set
            {
                _CompressiveCurveType = value;
            }
        }
        #endregion
        /// <summary>
        /// The GetSpringFromSpringDBclass
        /// </summary>
        /// <param name="sp">The sp<see cref="SpringDBclass"/></param>
        /// <returns>The <see cref="Spring"/></returns>
        public static Spring GetSpringFromSpringDBclass(SpringDBclass sp)
        {
            // Builds the runtime spring for a stored record. A null sp throws at the switch. A
            // SpringType with no case leaves mySpring null, so the common copy after the switch
            // throws. Both are logged and null is returned. Each case assigns mySpring only after
            // reading its slots, so a too-short array also ends as a logged null.
            Spring mySpring = null;

            try
            {
                switch (sp.SpringType)
                {
                    // No parameters beyond the common fields; no SpringType is assigned on the
                    // spring anywhere in this method, so the subclass chosen here decides what the
                    // spring represents.
                    case SpringTypeEnum.LinearElastic:
                    case SpringTypeEnum.Rigid:
                        mySpring = new SpringLinearElastic();
                        break;
                    case SpringTypeEnum.Concrete01:
                        // Reads slots 0 and 1 of Fy and Ur, the same four slots the Concrete01
                        // case of GetSpringDBclassFromSpring writes.
                        mySpring = new SpringConcrete01() { Fpc = sp.Fy[0], Fpcu = sp.Fy[1], Epsc0 = sp.Ur[0], Epscu = sp.Ur[1] };
                        break;
                    case SpringTypeEnum.Concrete02:
                        // Rat and Ft come from Uy[0] and Uy[1], and Ets1 from Mu through its field
                        // _Mu.
                        SpringConcrete02 ss = new SpringConcrete02() { Fc = sp.Fy[0], Fcu = sp.Fy[1], Epsc0 = sp.Ur[0], Epscu = sp.Ur[1], Rat = sp.Uy[0], Ft = sp.Uy[1], Ets1 = sp._Mu };
                        // The spring's own Ur pair is filled from AlfaU, because this record's Ur
                        // already went to Epsc0 and Epscu; these writes go into the array the new
                        // spring holds.
                        ss.Ur[0] = sp.AlfaU[0];
                        ss.Ur[1] = sp.AlfaU[1];
                        mySpring = ss;
                        break;
                    case SpringTypeEnum.ConcreteTensionStiff:
                        // Fy[0] is the tensile Fct and Fy[1] the compressive Fpc, the opposite
                        // order to Concrete01, where Fy[0] is Fpc.
                        mySpring = new SpringConcrete04() { Fct = sp.Fy[0], Fpc = sp.Fy[1], Epsc0 = sp.Ur[0], Epscu = sp.Ur[1], Beta = sp.Uy[0], Etu = sp.AlfaU[0] };
                        break;
                    case SpringTypeEnum.Steel01:
                        // b comes from Mu, a1 and a2 from AlfaU, a3 and a4 from AlfaR.
                        mySpring = new SpringSteel01() { fy = sp.Fy[0], b = sp._Mu, a1 = sp.AlfaU[0], a2 = sp.AlfaU[1], a3 = sp.AlfaR[0], a4 = sp.AlfaR[1] };
                        break;
                    case SpringTypeEnum.Steel02:
                        // Parameters sit in unrelated slots: R0 in Pinch[0], cR1 and cR2 in H,
                        // sigini in Fy[1]; these must match the Steel02 case of the reverse
                        // converter exactly.
                        mySpring = new SpringSteel02() { Fy = sp.Fy[0], b = sp._Mu, R0 = sp._Pinch[0], cR1 = sp._h[0], cR2 = sp._h[1], a1 = sp.AlfaU[0], a2 = sp.AlfaU[1], a3 = sp.AlfaR[0], a4 = sp.AlfaR[1], sigini = sp.Fy[1]};
                        break;
                    case SpringTypeEnum.ElastoPlasticTakeda:
                        // Copies element by element into arrays the new spring already holds, so
                        // its Kt, Fy, Ur, Alfau and Alfar must each have at least two elements.
                        SpringElastoPlasticTakeda ss2 = new SpringElastoPlasticTakeda();
                        ss2.Kt[0] = sp.H[0];
                        ss2.Kt[1] = sp.H[1];
                        ss2.Fy[0] = sp.Fy[0];
                        ss2.Fy[1] = sp.Fy[1];
                        ss2.Ur[0] = sp.Ur[0];
                        ss2.Ur[1] = sp.Ur[1];
                        ss2.Alfau[0] = sp.AlfaU[0];
                        ss2.Alfau[1] = sp.AlfaU[1];
                        ss2.Alfar[0] = sp.AlfaR[0];
                        ss2.Alfar[1] = sp.AlfaR[1];
                        mySpring = ss2;
                        break;
                    case SpringTypeEnum.Hysteretic:
                        SpringHysteretic ss3 = new SpringHysteretic();
                        // The two-slot arrays and the named envelope points are filled from the
                        // same storage, so Fy[0] feeds both Fy[0] and Mom1p, and AlfaU[0] both
                        // Alfau[0] and Betap.
                        ss3.Kt[0] = sp.H[0];
                        ss3.Kt[1] = sp.H[1];
                        ss3.Fy[0] = sp.Fy[0];
                        ss3.Fy[1] = sp.Fy[1];
                        ss3.Ur[0] = sp.Ur[0];
                        ss3.Ur[1] = sp.Ur[1];
                        ss3.Alfau[0] = sp.AlfaU[0];
                        ss3.Alfau[1] = sp.AlfaU[1];
                        ss3.Alfar[0] = sp.AlfaR[0];
                        ss3.Alfar[1] = sp.AlfaR[1];
                        // Even Fy indices go to the p points, odd ones to the n points. Example:
                        // Fy = {10, -10, 20, -20, 5, -5} gives Mom1p 10, Mom2p 20, Mom3p 5 and
                        // Mom1n -10, Mom2n -20, Mom3n -5; Uy maps to the Rot values the same way.
                        ss3.Mom1p = sp.Fy[0];
                        ss3.Mom2p = sp.Fy[2];
                        ss3.Mom3p = sp.Fy[4];
                        ss3.Mom1n = sp.Fy[1];
                        ss3.Mom2n = sp.Fy[3];
                        ss3.Mom3n = sp.Fy[5];
                        ss3.Rot1p = sp.Uy[0];
                        ss3.Rot2p = sp.Uy[2];
                        ss3.Rot3p = sp.Uy[4];
                        ss3.Rot1n = sp.Uy[1];
                        ss3.Rot2n = sp.Uy[3];
                        ss3.Rot3n = sp.Uy[5];
                        ss3.Betap = sp.AlfaU[0];
                        ss3.Betan = sp.AlfaU[1];
                        // Damage is read in p-then-n order, unlike the interleaved Fy and Uy.
                        ss3.Damfc1p = sp.Damage[0];
                        ss3.Damfc2p = sp.Damage[1];
                        ss3.Damfc1n = sp.Damage[2];
                        ss3.Damfc2n = sp.Damage[3];
                        ss3.PinchXp = sp.Pinch[0];
                        ss3.PinchXn = sp.Pinch[1];
                        ss3.PinchYp = sp.Pinch[2];
                        ss3.PinchYn = sp.Pinch[3];
                        // Only this case passes the curve types on; other types ignore the stored
                        // values.
                        ss3.TensileCurveType = sp.TensileCurveType;
                        ss3.CompressiveCurveType = sp.CompressiveCurveType;
                        mySpring = ss3;
                        break;
                    case SpringTypeEnum.ElastoPlastic:
                        SpringElastoPlastic ss5 = new SpringElastoPlastic();
                        ss5.H[0] = sp.H[0];
                        ss5.H[1] = sp.H[1];
                        ss5.Fy[0] = sp.Fy[0];
                        ss5.Fy[1] = sp.Fy[1];
                        ss5.Ur[0] = sp.Ur[0];
                        ss5.Ur[1] = sp.Ur[1];
                        mySpring = ss5;
                        break;
                    case SpringTypeEnum.Coulomb02:
                        // Same envelope, damage and pinch mapping as Hysteretic, but H is not
                        // read; HystereticType, Mu and SubLaw are added.
                        SpringCoulomb02 ss7 = new SpringCoulomb02();
                        ss7.Fy[0] = sp.Fy[0];
                        ss7.Fy[1] = sp.Fy[1];
                        ss7.Ur[0] = sp.Ur[0];
                        ss7.Ur[1] = sp.Ur[1];
                        ss7.Alfau[0] = sp.AlfaU[0];
                        ss7.Alfau[1] = sp.AlfaU[1];
                        ss7.Alfar[0] = sp.AlfaR[0];
                        ss7.Alfar[1] = sp.AlfaR[1];
                        ss7.Mom1p = sp.Fy[0];
                        ss7.Mom2p = sp.Fy[2];
                        ss7.Mom3p = sp.Fy[4];
                        ss7.Mom1n = sp.Fy[1];
                        ss7.Mom2n = sp.Fy[3];
                        ss7.Mom3n = sp.Fy[5];
                        ss7.Rot1p = sp.Uy[0];
                        ss7.Rot2p = sp.Uy[2];
                        ss7.Rot3p = sp.Uy[4];
                        ss7.Rot1n = sp.Uy[1];
                        ss7.Rot2n = sp.Uy[3];
                        ss7.Rot3n = sp.Uy[5];
                        ss7.Betap = sp.AlfaU[0];
                        ss7.Betan = sp.AlfaU[1];
                        ss7.Damfc1p = sp.Damage[0];
                        ss7.Damfc2p = sp.Damage[1];
                        ss7.Damfc1n = sp.Damage[2];
                        ss7.Damfc2n = sp.Damage[3];
                        ss7.PinchXp = sp.Pinch[0];
                        ss7.PinchXn = sp.Pinch[1];
                        ss7.PinchYp = sp.Pinch[2];
                        ss7.PinchYn = sp.Pinch[3];
                        ss7.HystereticType = sp.HystereticType;
                        ss7.Mu = sp.Mu;
                        ss7.SubLaw = sp.SubLaw;
                        // Fy_0 is derived from Fy[0] on load; the reverse converter does not store
                        // it separately, so after a save and load it equals the stored Mom1p slot.
                        ss7.Fy_0 = sp.Fy[0];
                        mySpring = ss7;
                        break;
                    case SpringTypeEnum.Coulomb03:
                        // H and AlfaR hold ratios here: H[0] is MaxTensileRatio, H[1]
                        // PlasticStrainRatio, AlfaR the plastic and reload stiffness ratios; AlfaU
                        // goes only to Betap and Betan.
                        SpringCoulomb03 ss8 = new SpringCoulomb03();
                        ss8.Fy[0] = sp.Fy[0];
                        ss8.Fy[1] = sp.Fy[1];
                        ss8.Ur[0] = sp.Ur[0];
                        ss8.Ur[1] = sp.Ur[1];
                        ss8.MaxTensileRatio = sp._h[0];
                        ss8.PlasticStiffnessRatio = sp.AlfaR[0];
                        ss8.ReloadStiffnessRatio = sp.AlfaR[1];
                        ss8.Mom1p = sp.Fy[0];
                        ss8.Mom2p = sp.Fy[2];
                        ss8.Mom3p = sp.Fy[4];
                        ss8.Mom1n = sp.Fy[1];
                        ss8.Mom2n = sp.Fy[3];
                        ss8.Mom3n = sp.Fy[5];
                        ss8.Rot1p = sp.Uy[0];
                        ss8.Rot2p = sp.Uy[2];
                        ss8.Rot3p = sp.Uy[4];
                        ss8.Rot1n = sp.Uy[1];
                        ss8.Rot2n = sp.Uy[3];
                        ss8.Rot3n = sp.Uy[5];
                        ss8.Betap = sp.AlfaU[0];
                        ss8.Betan = sp.AlfaU[1];
                        ss8.Damfc1p = sp.Damage[0];
                        ss8.Damfc2p = sp.Damage[1];
                        ss8.Damfc1n = sp.Damage[2];
                        ss8.Damfc2n = sp.Damage[3];
                        ss8.PinchXp = sp.Pinch[0];
                        ss8.PinchXn = sp.Pinch[1];
                        ss8.PinchYp = sp.Pinch[2];
                        ss8.PinchYn = sp.Pinch[3];
                        ss8.HystereticType = sp.HystereticType;
                        ss8.Mu = sp.Mu;
                        ss8.SubLaw = sp.SubLaw;
                        ss8.Fy_0 = sp.Fy[0];
                        ss8.PlasticStrainRatio = sp._h[1];
                        // A record that never had Bcacovic set passes the field's default 1.5.
                        ss8.Bcacovic = sp.Bcacovic;
                        mySpring = ss8;
                        break;
                    case SpringTypeEnum.Stok:
                        // Reads only H[0] for Hk, Fy[0] for Fy and Mu for Fu.
                        SpringStok ss9 = new SpringStok();
                        ss9.Hk = sp.H[0];
                        ss9.Fy = sp.Fy[0];
                        ss9.Fu = sp.Mu;
                        // Alfau and Alfar are single values here, so each second assignment
                        // replaces the first and the spring gets AlfaU[1] and AlfaR[1]; the
                        // reverse converter writes one value to both slots, so a saved Stok record
                        // gives the same result from either slot.
                        ss9.Alfau = sp.AlfaU[0];
                        ss9.Alfau = sp.AlfaU[1];
                        ss9.Alfar = sp.AlfaR[0];
                        ss9.Alfar = sp.AlfaR[1];
                        mySpring = ss9;
                        break;
                }

                // Runs for every matched type. If one of these assignments throws, the partly
                // filled spring is still returned after the log.
                mySpring.Key = sp.Key;
                mySpring.SpringPurpose = sp.SpringPurpose;
                mySpring.ParentKey = sp.ParentKey;
                mySpring.ParentType = sp.ParentType;
                mySpring.Area = sp.Area;
                mySpring.Length = sp.Length;
                mySpring.K=sp.K;
            }
            catch (Exception e)
            { // catch exception
                // Logs and falls through to the return; callers see null or a partly filled
                // spring, not the exception.
                EventLoggerAndDebug.Logger.Log(e, EventLoggerAndDebug.DebugLevel.Error);
            }
            return mySpring;
        }

        /// <summary>
        /// The GetSpringDBclassFromSpring
        /// </summary>
        /// <param name="mySpring">The mySpring<see cref="Spring"/></param>
        /// <returns>The <see cref="SpringDBclass"/></returns>
        public static SpringDBclass GetSpringDBclassFromSpring(Spring mySpring)
        {
            // Packs a runtime spring into a new record. A null mySpring throws at the switch and
            // null is returned. Every case except LinearElastic casts with as and creates myspdb
            // before its first member access. If the object's class does not match its Type, that
            // access throws on the null cast result, and the catch returns a record holding only
            // default values with no key.
            SpringDBclass myspdb = null;

            try
            {
                switch (mySpring.Type)
                {
                    // Needs only the common fields. A Rigid spring has no case here, leaves myspdb
                    // null and is rejected at the null check, although the forward converter
                    // accepts Rigid.
                    case SpringTypeEnum.LinearElastic:
                        myspdb = new SpringDBclass();
                        break;
                    case SpringTypeEnum.Stok:
                        SpringStok ss = mySpring as SpringStok;
                        myspdb = new SpringDBclass();
                        // Hk and the scalar Alfau and Alfar fill both slots, and Fy[1] stores the
                        // negated yield value. Example: Fy 250 gives Fy = {250, -250, 0, 0, 0, 0}.
                        // Loading reads only slot 0 of H and Fy, and slot 1 of AlfaU and AlfaR.
                        myspdb.H[0] = ss.Hk;
                        myspdb.H[1] = ss.Hk;
                        myspdb.Fy[0] = ss.Fy;
                        myspdb.Fy[1] = -ss.Fy;
                        myspdb.Mu = ss.Fu;
                        myspdb.AlfaU[0] = ss.Alfau;
                        myspdb.AlfaU[1] = ss.Alfau;
                        myspdb.AlfaR[0] = ss.Alfar;
                        myspdb.AlfaR[1] = ss.Alfar;

                        break;

                    case SpringTypeEnum.ElastoPlasticTakeda:
                        SpringElastoPlasticTakeda ss2 = mySpring as SpringElastoPlasticTakeda;
                        myspdb = new SpringDBclass();
                        // Writes exactly the slots the forward Takeda case reads.
                        myspdb.H[0] = ss2.Kt[0];
                        myspdb.H[1] = ss2.Kt[1];
                        myspdb.Fy[0] = ss2.Fy[0];
                        myspdb.Fy[1] = ss2.Fy[1];
                        myspdb.Ur[0] = ss2.Ur[0];
                        myspdb.Ur[1] = ss2.Ur[1];
                        myspdb.AlfaU[0] = ss2.Alfau[0];
                        myspdb.AlfaU[1] = ss2.Alfau[1];
                        myspdb.AlfaR[0] = ss2.Alfar[0];
                        myspdb.AlfaR[1] = ss2.Alfar[1];
                        break;

                    case SpringTypeEnum.Hysteretic:
                        SpringHysteretic ss3 = mySpring as SpringHysteretic;
                        myspdb = new SpringDBclass();
                        myspdb.H[0] = ss3.Kt[0];
                        myspdb.H[1] = ss3.Kt[1];
                        myspdb.Fy[0] = ss3.Fy[0];
                        myspdb.Fy[1] = ss3.Fy[1];
                        myspdb.Ur[0] = ss3.Ur[0];
                        myspdb.Ur[1] = ss3.Ur[1];
                        myspdb.AlfaU[0] = ss3.Alfau[0];
                        myspdb.AlfaU[1] = ss3.Alfau[1];
                        myspdb.AlfaR[0] = ss3.Alfar[0];
                        myspdb.AlfaR[1] = ss3.Alfar[1];
                        // These overwrite Fy[0] and Fy[1] written above from the spring's Fy, so
                        // when Fy and Mom1p/Mom1n disagree the named moments are kept; a spring
                        // loaded by GetSpringFromSpringDBclass has them equal, since both came
                        // from one slot.
                        myspdb.Fy[0] = ss3.Mom1p;
                        myspdb.Fy[2] = ss3.Mom2p;
                        myspdb.Fy[4] = ss3.Mom3p;
                        myspdb.Fy[1] = ss3.Mom1n;
                        myspdb.Fy[3] = ss3.Mom2n;
                        myspdb.Fy[5] = ss3.Mom3n;
                        myspdb.Uy[0] = ss3.Rot1p;
                        myspdb.Uy[2] = ss3.Rot2p;
                        myspdb.Uy[4] = ss3.Rot3p;
                        myspdb.Uy[1] = ss3.Rot1n;
                        myspdb.Uy[3] = ss3.Rot2n;
                        myspdb.Uy[5] = ss3.Rot3n;
                        // Likewise replaces AlfaU written from Alfau; Betap and Betan are what
                        // gets saved.
                        myspdb.AlfaU[0] = ss3.Betap;
                        myspdb.AlfaU[1] = ss3.Betan;
                        myspdb.Damage[0] = ss3.Damfc1p;
                        myspdb.Damage[1] = ss3.Damfc2p;
                        myspdb.Damage[2] = ss3.Damfc1n;
                        myspdb.Damage[3] = ss3.Damfc2n;
                        myspdb.Pinch[0] = ss3.PinchXp;
                        myspdb.Pinch[1] = ss3.PinchXn;
                        myspdb.Pinch[2] = ss3.PinchYp;
                        myspdb.Pinch[3] = ss3.PinchYn;
                        myspdb.TensileCurveType = ss3.TensileCurveType;
                        myspdb.CompressiveCurveType = ss3.CompressiveCurveType;
                        break;

                    case SpringTypeEnum.ElastoPlastic:
                        SpringElastoPlastic ss5 = mySpring as SpringElastoPlastic;
                        myspdb = new SpringDBclass();
                        myspdb.H[0] = ss5.H[0];
                        myspdb.H[1] = ss5.H[1];
                        myspdb.Fy[0] = ss5.Fy[0];
                        myspdb.Fy[1] = ss5.Fy[1];
                        myspdb.Ur[0] = ss5.Ur[0];
                        myspdb.Ur[1] = ss5.Ur[1];
                        break;

                    case SpringTypeEnum.Coulomb02:
                        SpringCoulomb02 ss7 = mySpring as SpringCoulomb02;
                        myspdb = new SpringDBclass();
                        // H stays at its zero default because the forward Coulomb02 case never
                        // reads it, and Fy_0 is not stored since loading rebuilds it from Fy[0].
                        myspdb.Mu = ss7.Mu;
                        myspdb.SubLaw = ss7.SubLaw;
                        myspdb.HystereticType = ss7.HystereticType;
                        myspdb.Fy[0] = ss7.Fy[0];
                        myspdb.Fy[1] = ss7.Fy[1];
                        myspdb.Ur[0] = ss7.Ur[0];
                        myspdb.Ur[1] = ss7.Ur[1];
                        myspdb.AlfaU[0] = ss7.Alfau[0];
                        myspdb.AlfaU[1] = ss7.Alfau[1];
                        myspdb.AlfaR[0] = ss7.Alfar[0];
                        myspdb.AlfaR[1] = ss7.Alfar[1];
                        // As in the Hysteretic case, the moments overwrite Fy[0] and Fy[1] just
                        // written from the spring's Fy, and Betap/Betan later overwrite AlfaU.
                        myspdb.Fy[0] = ss7.Mom1p;
                        myspdb.Fy[2] = ss7.Mom2p;
                        myspdb.Fy[4] = ss7.Mom3p;
                        myspdb.Fy[1] = ss7.Mom1n;
                        myspdb.Fy[3] = ss7.Mom2n;
                        myspdb.Fy[5] = ss7.Mom3n;
                        myspdb.Uy[0] = ss7.Rot1p;
                        myspdb.Uy[2] = ss7.Rot2p;
                        myspdb.Uy[4] = ss7.Rot3p;
                        myspdb.Uy[1] = ss7.Rot1n;
                        myspdb.Uy[3] = ss7.Rot2n;
                        myspdb.Uy[5] = ss7.Rot3n;
                        myspdb.AlfaU[0] = ss7.Betap;
                        myspdb.AlfaU[1] = ss7.Betan;
                        myspdb.Damage[0] = ss7.Damfc1p;
                        myspdb.Damage[1] = ss7.Damfc2p;
                        myspdb.Damage[2] = ss7.Damfc1n;
                        myspdb.Damage[3] = ss7.Damfc2n;
                        myspdb.Pinch[0] = ss7.PinchXp;
                        myspdb.Pinch[1] = ss7.PinchXn;
                        myspdb.Pinch[2] = ss7.PinchYp;
                        myspdb.Pinch[3] = ss7.PinchYn;
                        break;

                    case SpringTypeEnum.Coulomb03:
                        SpringCoulomb03 ss8 = mySpring as SpringCoulomb03;
                        myspdb = new SpringDBclass();
                        myspdb.Mu = ss8.Mu;
                        myspdb.SubLaw = ss8.SubLaw;
                        myspdb.HystereticType = ss8.HystereticType;
                        myspdb.Fy[0] = ss8.Fy[0];
                        myspdb.Fy[1] = ss8.Fy[1];
                        myspdb.Ur[0] = ss8.Ur[0];
                        myspdb.Ur[1] = ss8.Ur[1];
                        // H[0] here and H[1] further down hold the two ratios read by the forward
                        // Coulomb03 case; AlfaU gets only Betap and Betan.
                        myspdb.H[0] = ss8.MaxTensileRatio;
                        myspdb.AlfaR[0] = ss8.PlasticStiffnessRatio;
                        myspdb.AlfaR[1] = ss8.ReloadStiffnessRatio;
                        myspdb.Fy[0] = ss8.Mom1p;
                        myspdb.Fy[2] = ss8.Mom2p;
                        myspdb.Fy[4] = ss8.Mom3p;
                        myspdb.Fy[1] = ss8.Mom1n;
                        myspdb.Fy[3] = ss8.Mom2n;
                        myspdb.Fy[5] = ss8.Mom3n;
                        myspdb.Uy[0] = ss8.Rot1p;
                        myspdb.Uy[2] = ss8.Rot2p;
                        myspdb.Uy[4] = ss8.Rot3p;
                        myspdb.Uy[1] = ss8.Rot1n;
                        myspdb.Uy[3] = ss8.Rot2n;
                        myspdb.Uy[5] = ss8.Rot3n;
                        myspdb.AlfaU[0] = ss8.Betap;
                        myspdb.AlfaU[1] = ss8.Betan;
                        myspdb.Damage[0] = ss8.Damfc1p;
                        myspdb.Damage[1] = ss8.Damfc2p;
                        myspdb.Damage[2] = ss8.Damfc1n;
                        myspdb.Damage[3] = ss8.Damfc2n;
                        myspdb.Pinch[0] = ss8.PinchXp;
                        myspdb.Pinch[1] = ss8.PinchXn;
                        myspdb.Pinch[2] = ss8.PinchYp;
                        myspdb.Pinch[3] = ss8.PinchYn;
                        // Bcacovic is saved only for this type; records of other types keep 1.5.
                        myspdb.Bcacovic = ss8.Bcacovic;
                        myspdb.H[1] = ss8.PlasticStrainRatio;

                        break;

                    case SpringTypeEnum.Concrete01:
                        SpringConcrete01 ss12 = mySpring as SpringConcrete01;
                        myspdb = new SpringDBclass();
                        // Mirrors the forward Concrete01 case slot for slot; Uy, H and the rest
                        // stay zero.
                        myspdb.Fy[0] = ss12.Fpc;
                        myspdb.Fy[1] = ss12.Fpcu;
                        myspdb.Ur[0] = ss12.Epsc0;
                        myspdb.Ur[1] = ss12.Epscu;

                        break;

                    case SpringTypeEnum.Concrete02:
                        SpringConcrete02 ss16 = mySpring as SpringConcrete02;
                        myspdb = new SpringDBclass();
                        myspdb.Fy[0] = ss16.Fc;
                        myspdb.Fy[1] = ss16.Fcu;
                        myspdb.Ur[0] = ss16.Epsc0;
                        myspdb.Ur[1] = ss16.Epscu;
                        // Rat, Ft and Ets1 go to Uy[0], Uy[1] and Mu, and the spring's own Ur pair
                        // to AlfaU, matching the forward Concrete02 case.
                        myspdb.Uy[0] = ss16.Rat;
                        myspdb.Uy[1] = ss16.Ft;
                        myspdb.Mu = ss16.Ets1;
                        myspdb.AlfaU[0] = ss16.Ur[0];
                        myspdb.AlfaU[1] = ss16.Ur[1];

                        break;

                    case SpringTypeEnum.ConcreteTensionStiff:
                        SpringConcrete04 ss17 = mySpring as SpringConcrete04;
                        myspdb = new SpringDBclass();
                        // Only Fy[0], Fy[1], Ur, Uy[0] and AlfaU[0] are written; the forward case
                        // reads exactly these.
                        myspdb.Fy[0] = ss17.Fct;
                        myspdb.Fy[1] = ss17.Fpc;
                        myspdb.Ur[0] = ss17.Epsc0;
                        myspdb.Ur[1] = ss17.Epscu;
                        myspdb.Uy[0] = ss17.Beta;
                        myspdb.AlfaU[0] = ss17.Etu;

                        break;

                    case SpringTypeEnum.Steel01:
                        SpringSteel01 ss13 = mySpring as SpringSteel01;
                        myspdb = new SpringDBclass();
                        // b is stored in Mu and a1 to a4 across AlfaU and AlfaR, as the forward
                        // Steel01 case expects.
                        myspdb.Fy[0] = ss13.fy;
                        myspdb.Mu = ss13.b;
                        myspdb.AlfaU[0] = ss13.a1;
                        myspdb.AlfaU[1] = ss13.a2;
                        myspdb.AlfaR[0] = ss13.a3;
                        myspdb.AlfaR[1] = ss13.a4;
                        break;

                    case SpringTypeEnum.Steel02:
                        SpringSteel02 ss14 = mySpring as SpringSteel02;
                        myspdb = new SpringDBclass();
                        myspdb.Fy[0] = ss14.Fy;
                        myspdb.Mu = ss14.b;
                        // R0, cR1, cR2 and sigini go to Pinch[0], H and Fy[1], the slots the
                        // forward Steel02 case reads.
                        myspdb.Pinch[0] = ss14.R0;
                        myspdb.H[0] = ss14.cR1;
                        myspdb.H[1] = ss14.cR2;
                        myspdb.AlfaU[0] = ss14.a1;
                        myspdb.AlfaU[1] = ss14.a2;
                        myspdb.AlfaR[0] = ss14.a3;
                        myspdb.AlfaR[1] = ss14.a4;
                        myspdb.Fy[1] = ss14.sigini;

                        break;
                }
                // A Type with no case leaves myspdb null; this logs and returns before the common
                // copy, which would otherwise throw on null.
                if (myspdb == null) { EventLoggerAndDebug.Logger.Log("Error in SpringDBclass: spring is null", EventLoggerAndDebug.DebugLevel.Error); return myspdb; }
                // SpringType is set from the spring's Type so that GetSpringFromSpringDBclass can
                // later pick the same subclass.
                myspdb.SpringType = mySpring.Type;
                myspdb.Key = mySpring.Key;
                myspdb.SpringPurpose = mySpring.SpringPurpose;
                myspdb.ParentKey = mySpring.ParentKey;
                myspdb.ParentType = mySpring.ParentType;
                myspdb.Area = mySpring.Area;
                myspdb.Length = mySpring.Length;
                myspdb.K=mySpring.K;
            }
            catch (Exception e)
            { // catch exception
                EventLoggerAndDebug.Logger.Log(e, EventLoggerAndDebug.DebugLevel.Error);
            }

            // Null for a null spring or an unmatched Type, a default-only record after a class and
            // Type mismatch, otherwise the filled record.
            return myspdb;
        }
    }
}
