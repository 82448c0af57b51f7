using System;

using UtilityLibrary.Tipi;

using Microsoft.Xna.Framework;

using UtilityLibrary.Matematics;

using UtilityLibrary;

using Objects.ConstitutiveLaw;

using TeltaZo;

namespace Objects
{
    /// <summary>
    /// An abstract class representing a general spring
    /// </summary>
    [Serializable]
    public abstract class Spring
    {
        /// <summary>
        /// Bounds on displacement and force. They are not used in this class.
        /// </summary>
        public const double MaxU = 100000;
        public const double MaxF = 1e20;

        #region Private fields and properties
        private int _key;
        private int _parentKey;
        private ElementTypeEnum _parentType;
        private SpringPurposeEnum _purpose;
        private SpringTypeEnum _type;
        private PhaseEnum _phase;
        private double _area;
        private double _l;
        private double _k;
        private double _f;
        private double _u;
        private double _k_tang;
        private double _du;
        private double _df;
        #endregion

        #region Public fields and properties
        /// <summary>
        /// A key to identify the spring, the varibales is saved to the database
        /// </summary>
        [SavedToDbAttribute("dbo.Spring")]
        [Serialize("Key", null, true, int.MaxValue, false, 0, false, false, false)]
        public int Key
        {
            set { _key = value; }
            get { return _key; }
        }

        /// <summary>
        /// A key to identify the parent element of the spring. If the parent type is a face, and the face is the outer face. If
        /// the face is inner, the key must be the key of the element to which the inner face belongs, as for the slid springs
        /// along the inner faces.
        /// </summary>
        [SavedToDbAttribute("dbo.Spring")]
        [Serialize("ParentKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int ParentKey { set { _parentKey = value; } get { return _parentKey; } }

        /// <summary>
        /// The type of the spring's parent element
        /// </summary>
        [SavedToDbAttribute("dbo.Spring")]
        [Serialize("ParentType", null, true, int.MaxValue, false, 0, false, false, false)]
        public ElementTypeEnum ParentType { set { _parentType = value; } get { return _parentType; } }

        /// <summary>
        /// The spring's specific purpose (e.g. one of the  six inner springs joining a box type quad solid element). May be innerTrasv,
        /// innerSlid or EasternWesternSlid_OuterTrasv as seen in the SpringPurposeEnum.
        /// </summary>
        [SavedToDbAttribute("dbo.Spring")]
        [Serialize("SpringPurpose", null, true, int.MaxValue, false, 0, false, false, false)]
        public SpringPurposeEnum SpringPurpose { set { _purpose = value; } get { return _purpose; } }

        /// <summary>
        /// The spring type.
        /// </summary>
        [SavedToDbAttribute("dbo.Spring")]
        [Serialize("Type", null, true, int.MaxValue, false, 0, false, false, false)]
        public SpringTypeEnum Type { set { _type = value; } get { return _type; } }

        /// <summary>
        /// The normal area influence of the spring. For transverse springs, it is the area of influence of the or the arm of the element
        /// (e.g. for a quad element joining a vertex with the outer face, the arm). For slid springs, the area is the area of influence of
        /// the node to which the actualspring is connected.
        /// </summary>
        [SavedToDbAttribute("dbo.Spring")]
        [Serialize("Area", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Area { set { _area = value; } get { return _area; } }

        /// <summary>
        /// Spring's length.For all transverse springs it is equal to the length of the arm of the element
        /// (e.g. for a quad element joining a vertex with the outer face). For slid springs, the length is equal to
        /// zero, whereas for the bending springs representing mortar joint continuity, such length may be computed superiorly.
        /// </summary>
        [SavedToDbAttribute("dbo.Spring")]
        [Serialize("Length", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Length { set { _l = value; } get { return _l; } }

        /// <summary>
        /// The K value of the spring as elastic rigidity. For all inner springs it is set equal to that of the of the respective element whereas for
        /// interface springs the rigidity is an equivalent spring's rigidity.
        /// </summary>
        [SavedToDbAttribute("dbo.Spring")]
        [Serialize("K", null, true, int.MaxValue, false, 0, false, false, false)]
        public double K { set { _k = value; } get { return _k; } }

        public double dF { set { _df = value; } get { return _df; } }
        public double dU { set { _du = value; } get { return _du; } }
        /// <summary>
        /// Spring's tiral phase. Describes whether the spring can be on, off or in transition. 
        /// </summary>
        public PhaseEnum TPhase { set; get; }
        /// <summary>
        /// Phase is the committed phase, as opposed to the trial phase TPhase.
        /// </summary>
        public PhaseEnum Phase { set { _phase = value; } get { return _phase; } }

        /// <summary>
        /// The current force in the spring.
        /// </summary>
        public double F { set { _f = value; } get { return _f; } }

        /// <summary>
        /// The current displacement (strains)
        /// </summary>
        public double U { set { _u = value; } get { return _u; } }

        /// <summary>
        /// The spring's current tangential stiffness
        /// </summary>
        public double K_tang { set { _k_tang = value; } get { return _k_tang; } }

        /// <summary>
        /// This property has no utility, however it may be helpfull in the future when considering 
        /// torsion and in-plane behaviour for MVLEM springs.
        /// </summary>
        public bool isOn = true;

        #endregion

        #region Abstract methods
        public abstract void TurnOff();
        public abstract void TurnOn();
        /// <summary>
        /// The energy computation reads these committed and trial pairs, so derived classes must
        /// keep them in step through Commit and RevertToLastCommit.
        /// </summary>
        protected abstract double TrialStrain { get; }
        protected abstract double CommitStrain { get; }
        protected abstract double TrialStress { get; }
        protected abstract double CommitStress { get; }
        #endregion

        #region Constructors
        /// <summary>
        /// Empty constructor to enable inheritance
        /// </summary>
        public Spring() { }

        /// <summary>
        /// Creates a spring object with all properties set, area and length set to 0.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="parentId"></param>
        /// <param name="purpose"></param>
        /// <param name="type"></param>
        public Spring(int ParentKey, ElementTypeEnum ParentType,
            SpringPurposeEnum Purpose, SpringTypeEnum type)
        {
            // Key, Area, Length and K keep their defaults, 0, until set. A stress or strain read
            // before then divides by zero.
            _parentKey = ParentKey; _parentType = ParentType;
            _purpose = Purpose; _type = type;
        }

        /// <summary>
        /// Sets the basic properties of the spring and returns it.
        /// </summary>
        /// <param name="parentID">The index of the element containing the spring</param>
        /// <param name="parentType">The type of the containing element</param>
        /// <param name="id">The child indexing number in the parent element</param>
        /// <param name="purpose">The spring's degree of freedom</param>
        public void SetSpringProperty(int ParentKey, ElementTypeEnum ParentType,
            int Key, SpringPurposeEnum Purpose)
        {
            // Unlike the constructor, this sets Key but leaves Type unchanged.
            _parentKey = ParentKey; _parentType = ParentType;
            _purpose = Purpose; _key = Key;
        }
        #endregion

        #region Stiffness Update
        public double GetK(double alfa)
        {
            // Linear blend of the elastic and tangent stiffness. alfa = 0 gives K, and alfa = 1
            // gives K_tang. For example, K = 100, K_tang = 20 and alfa = 0.25 give 80.
            double res = K + (this.GetTangent() - K) * alfa;
            return res;
        }
        #endregion

        #region Setters methods: Length of elastic springs
        public virtual void SetUltimateDisplacement(ConstitutiveLawBase law1, ConstitutiveLawBase law2) { }

        #endregion

        #region Setters Methods: Full Springs Definition
        public virtual void SetQuadTrasvSpring(double k, double area, double length,
            ConstitutiveLawBase law1) { }

        public virtual void SetQuadSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key,
            Vector3 n1, Vector3 n2, Element eI, ConstitutiveLawBase Law, int idx, TypeModelTorsionEnum typemod) { }

        public virtual void SetFiberTrasvSpring(double k, double area, double length, Vector3[] punti_fibra,
            ConstitutiveLawBase law1, bool UseL = false) { }

        public virtual void SetFiberSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key,
            Vector3 n1, Vector3 n2, Element eI, ConstitutiveLawBase Law, int idx, TypeModelTorsionEnum typemod, bool UseL = false) { }

        public virtual void SetSolidTrasvSpring(double k, double area, double length, Vector3[] punti_fibra,
            ConstitutiveLawBase law1) { }

        public virtual void SetSolidSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key,
            Vector3 n1, Vector3 n2, ComputationalElement el, ConstitutiveLawBase Law, int idx, TypeModelTorsionEnum typemod) { }

        public virtual void SetVertexTrasvSpring(double k, double area, double length, Vector3[] punti_fibra,
            ConstitutiveLawBase law1) { }

        public virtual void SetVertexSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key,
            Vector3 n1, Vector3 n2, Element I, ConstitutiveLawBase law) { }

        public virtual void SetQuadDiagonal(double k, double[] fy, double mu, double[] ur, double PlasticStiffnessRatio,
            double ReloadStiffnessRatio, double MaxTensileStress, double PlasticStiffnessRatio2, double PlasticStrainRatio,
            ShearYieldingDomainEnum ConstitutiveLawMasonryShear, bool IsDuctilityFixed, double Bcacovic)
        { }

        public virtual void SetTrussSpring(double K, ConstitutiveLawBase law, bool ResistsCompression) { }
        #endregion

        #region Setters Methods: Partial Sparings Definition

        public virtual void SetInitial() { }
        #endregion

        #region Getters Methods
        public double GetStress()
        {
            // Force divided by area. An area of zero, which the constructor leaves by default,
            // gives infinity or NaN instead of an exception.
            return _f / _area;
        }
        /// <summary>
        /// Get Equilibrium Stress for CIRCO and OPENSEES analysis
        /// </summary>
        /// <returns></returns>
        public virtual double GetStressRatio()
        {
            return 0;
        }

        /// <summary>
        /// A combication from Bilinear curve (creep based) and pivot A-B-C-D-E rules
        /// __________A
        /// E|\B
        ///  | \
        /// D|__\
        ///     C\
        /// 
        /// IDEA
        /// 
        /// Default value
        /// </summary>
        /// <param name="asc">Ascisse curva</param>
        /// <param name="ord">Ordinate curva</param>
        public virtual void BackBoneCurve(out double[] asc, out double[] ord, double ascMin, double ascMax)
        {
            asc = null;
            ord = null;
        }

        public virtual void BackBoneCurveCurrent(out double[] N_BB, out double[] F_BB, double ascMin, double ascMax, params double[] p)
        {
            N_BB = null;
            F_BB = null;
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            // Calls the virtual GetForce, so the trialForce reported comes from the derived class.
            return "{_parentType=" + _parentType.ToString() + ", ParentKey=" + _parentKey.ToString() +
                ", SpringPurpose=" + _purpose.ToString() + ", Id=" + this.Key.ToString() + ", U=" + _u.ToString() + ", F=" + _f.ToString() +
                ", trialForce=" + this.GetForce().ToString() + ", Phase=" + _phase.ToString() + ", K=" + _k.ToString() + "}";
        }
        #endregion

        #region Getters
        public virtual double GetUp()
        {
            return 0;
        }

        public virtual float GetUpOverUr()
        {
            return 0;
        }

        public virtual float GetStrain()
        {
            // Displacement over length. Slid springs have zero length according to the comment on
            // Length, so for them this gives infinity or NaN unless a derived class overrides it.
            return Convert.ToSingle(_u / this.Length);
        }

        public virtual double[] GetUr()
        {
            return new double[2];
        }

        public virtual float GetStrainPlastic()
        {
            return 0;
        }

        #endregion

        #region Object model Analysis Methods
        /// <summary>
        /// Saves state for found convergence
        /// </summary>
        public virtual void Commit() { }
        /// <summary>
        /// Returns to last commit state in case a new iteration fails to find equilibrium (ModelManager.ModelState = BackToLastCommit?)
        /// </summary>
        public virtual void RevertToLastCommit() { }
        public virtual void revertToStart() { }
        public virtual int setTrialStrain(double strain)
        {
            return 0;
        }
        #endregion
        #region Other
        public virtual double GetForce()
        {
            return 0;
        }

        public virtual double GetIncrForce()
        {
            return 0;
        }

        public virtual double GetDisplacement()
        {
            return 0;
        }

        public double GetTangent()
        {
            return K_tang;
        }

        /// <summary>
        /// Set U and F from end of time step, to use in Commit()
        /// </summary>
        public virtual void SetLastCommit()
        {
        }

        /// <summary>
        /// Compute total and elastic energy of spring.
        /// </summary>
        /// <param name="dEelastic">delastic + derecuperable</param>
        /// <param name="dEplastic">dtotal - delastic</param>
        /// <param name="dEtot">(TrialStress + LastCommitStress) / 2 * dStrain</param>
        public virtual void ComputeEnergy(out double dEelastic, out double dEplastic, out double dEtot)
        {
            // Recoverable energy as the change in s^2/(2K), signed by the direction of the stress
            // change. For example, K = 10, commit stress 2 and trial stress 4 give (16-4)/20 =
            // 0.6. K = 0 gives a division by zero.
            dEelastic = Math.Sign(TrialStress - CommitStress) * (
                (TrialStress * TrialStress) - (CommitStress * CommitStress))
                / (2 * K);
            double StrainIncrement = TrialStrain - CommitStrain;
            // Trapezoidal work over the strain step. With the stresses above and a strain step of
            // 0.5, dEtot = 0.5*6*0.5 = 1.5, so dEplastic = 0.9.
            dEtot = 0.5 * (CommitStress + TrialStress) * StrainIncrement;
            dEplastic = dEtot - dEelastic;
        }
        /// <summary>
        /// Prende il valore da mappare sui modelli in colori.
        /// </summary>
        /// <returns></returns>
        public float GetValueMap()
        {
            float value = 0;
            Spring I = this;
            // The quantity shown depends on the shared drawer's ResponseType. Any type not listed
            // maps to 0.
            switch (ModelManagement.ModelDrawer.ResponseType)
            {
                case ResponseTypeEnum.Stresses:
                case ResponseTypeEnum.Stresses_Elastic:
                    {
                        value = Convert.ToSingle(I.GetStress());
                        break;
                    }
                case ResponseTypeEnum.Strain_Elastic:
                case ResponseTypeEnum.Strains:

                    {
                        value = Convert.ToSingle(I.GetStrain());
                        break;
                    }
                case ResponseTypeEnum.Strain_Plastic:
                case ResponseTypeEnum.Strain_Plastic_MXWay:
                case ResponseTypeEnum.Strain_Plastic_ForWay:
                    {
                        value = Convert.ToSingle(I.GetStrainPlastic());
                        // Negative plastic strain is clamped to 0 so the colour scale starts at
                        // zero.
                        value = value < 0 ? 0 : value;
                        break;
                    }
                case ResponseTypeEnum.S_Up_Ur_MonoTons:
                case ResponseTypeEnum.S_Up_Ur_ReloadTons:
                case ResponseTypeEnum.Kt_Up_Ur:
                    {
                        value = Convert.ToSingle(I.GetUpOverUr());
                        // Clamped at 0 for the same reason. The base GetUpOverUr always returns 0,
                        // so only overrides give nonzero values here.
                        value = value < 0 ? 0 : value;
                        break;
                    }
                #region Null cases
                // The default label shares the empty block with the listed types, so an
                // unrecognised response type also yields 0.
                default:
                // Cases
                case ResponseTypeEnum.ThrustsAndStresses:
                case ResponseTypeEnum.Spring_Relative_Strain:
                case ResponseTypeEnum.Phase:
                case ResponseTypeEnum.ThrustPercentage:
                case ResponseTypeEnum.Damage:
                case ResponseTypeEnum.PseudoDamageNonOrientedByForces:
                case ResponseTypeEnum.PseudoDamageShearNonOrientedByForces:
                case ResponseTypeEnum.LastCommitHystIndex_Orientation:
                case ResponseTypeEnum.LastCommitHystIndex_HystRegime:
                case ResponseTypeEnum.LastCommitHystIndex_HystStep:
                case ResponseTypeEnum.TrialHystIndex_HystRegime:
                case ResponseTypeEnum.TrialHystIndex_HystStep:
                    {
                        break;
                    }
                #endregion
            }
            return value;
        }
        #endregion

    }
}
