#region Using directives
using ModelLibrary;
using MatrixManager;
using Objects.ElementStates;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;
#endregion

namespace Objects
{
    [Serializable]
    public class Frame : ComputationalElement
    {
        #region Private Fields

        /// <summary>
        /// Keys of the frames interacting with this one. Its Count is NI, which decides whether K
        /// is 12 by 12 or grows by six rows and columns per interacting frame, and whether the
        /// interior-unknown blocks are allocated at all.
        /// </summary>
        List<int> _interfaceKeys = new List<int>();

        private int _parentKey; // The key of the parent element. This normally is the key of a polygon.

        private ElementTypeEnum _parentTypeElement; // The element type of the parent

        private FrameTypeEnum _FrameType;

        private int[] _nodeKeys; // Keys of the GeometricNodes

        private int[] _nodeCKeys; // Keys of the ComputationalNodes

        private float _length; // length of the frame

        /// <summary>
        /// Besides counting sections, this value sets the length of every beta, beta* and xi_beta
        /// array (InitDiscontinuityParameters) and the NSections - 1 interior points per field used
        /// by the interacting-frame blocks. The property validation keeps it between 2 and 20.
        /// </summary>
        private int _nSections; // Number of sections of the frame

        private float _localAxesAngle; // Local angle used to place the frame in a particular manner

        /// <summary>
        /// One afference slot per element degree of freedom, created as twelve null entries so
        /// Aff[i] can be indexed by DOF before the matrices are filled. AssembleK and
        /// GetResistingForce read N, Read_Gdl (1-based, hence their - 1) and Read_Alfa from each
        /// slot.
        /// </summary>
        private List<AfferenceMatrix> _aff = new List<AfferenceMatrix>(Enumerable.Repeat<AfferenceMatrix>(null, dimAffTot));

        /// <summary>
        /// Solver state of the element: U, dU, F, the stiffness K and the interacting-frame blocks
        /// and interior vectors all live here, and the state override, Status and every response
        /// property read this one object.
        /// </summary>
        private FrameState _status = new FrameState();

        /// <summary>
        /// End values of linearly varying distributed loads, suffix 1 at the start and 2 at the
        /// end, for local x, y, z and torsion. ComputeNq, ComputeNq_rot and ComputeBq scale the x,
        /// y and z pairs by their mult argument before passing them on as q1 and q2.
        /// </summary>
        private double _qx1;

        private double _qx2;

        private double _qy1;

        private double _qy2;

        private double _qz1;

        private double _qz2;

        private double _qt1;

        private double _qt2;

        /// <summary>
        /// Concentrated values per discontinuity, NSections + 1 entries after InitForSolver.
        /// Compute_EpsP reads this field directly, while qp_1_SDB and qp_2_SDB read it through the
        /// Pn property, so both see the same array.
        /// </summary>
        private double[] pn;

        private float[] _abscissaX; // Abscissa of the sections along X-axis

        private float[] _abscissaY; // Abscissa of the sections along Y-axis

        /// <summary>
        /// Constants beta* per section, recomputed from the trial arrays by UpdateBetaStar through
        /// ComputeBetaStar. X is axial, Y and Z the two bending planes, T torsion; these, not the
        /// raw betas, enter the shape functions.
        /// </summary>
        private double[] _BetaStarX;

        private double[] _BetaStarY;

        private double[] _BetaStarZ;

        private double[] _BetaStarT;

        /// <summary>
        /// Trial discontinuity values per section for the current iteration. UpdateBetaStar reads
        /// them, Commit copies them to the C arrays, and RevertToLastCommit copies them back for
        /// the Timoshenko-type theories.
        /// </summary>
        private double[] _TbetaX;

        private double[] _TbetaY;

        private double[] _TbetaZ;

        private double[] _TbetaT;

        /// <summary>
        /// Committed copies of the T arrays: Commit fills them, revertToStart zeros them and
        /// RevertToLastCommit reads them back.
        /// </summary>
        private double[] _CbetaX;

        private double[] _CbetaY;

        private double[] _CbetaZ;

        private double[] _CbetaT;

        /// <summary>
        /// Normalised abscissae in [0, 1] of the discontinuities, one per section, set by
        /// InitDiscontinuityParameters. The step terms of f3/f4/f5_SDB, g_SDB and the SDBH helpers
        /// switch on at xi_beta[i], multiplied by L in the SDBH versions.
        /// </summary>
        private double[] xi_beta;

        private typeBeamBradeviaEnum _typeBradevia;

        /// <summary>
        /// Section keys per control section; InitForSolver replaces the list with NSections zeros.
        /// </summary>
        List<int> _SectionKeys;

        private int _loadTemplateLineKey = 0;

        /// <summary>
        /// Stored integration method. InitDiscontinuityParameters passes it to
        /// GetAbscissaDiscontinuity to place the abscissae of Euler-Bernoulli and Heinsenberg
        /// frames.
        /// </summary>
        private IntegrationMethodEnum _IntegrationMethod;

        // Keep a reference to the section template key
        private int _SectionTemplateKey;

        /// <summary>
        /// Reference axial stiffness used by g3_SDBH: the load overload multiplies its jump sum by
        /// EAo, while the Pn overload divides its sums by it.
        /// </summary>
        private double _EAo;

        private double _EIyo;

        private double _EIzo;
        #endregion

        #region Response Properties

        [Browsable(false)]
        public string GroupNameBradevia;
        [Browsable(false)]
        public string GroupNameLinearMassBradevia;
        #endregion

        public override bool isMacroElement => false;

        /// <summary>
        /// Exposes the same FrameState as Status through the base-class type, so generic code and
        /// the typed properties work on one object; assigning Status also changes what state
        /// returns.
        /// </summary>
        public override BaseObjectStateDBclass state => _status;

        public double[] Pn
        {
            get => pn;
            set => pn = value;
        }

        public double Nmedio { get; set; }

        /// <summary>
        /// To set the properties to be shown in the PropertyGrid
        /// </summary>
        /// <param name="raisesTheEvent">Indicate if the event must be raised to indicate the change of the dynamic properties. If the change is made by the user himself in the GUI the bool value must be false, otherwise if the change is made directly in the code the bool bust be true</param>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            // The MIXED solver shows the Bradevia controls and hides BeamTheory and NSections; any
            // other solver does the opposite, so exactly one of the two groups is visible.
            if (Software.Solver == SolverEnum.MIXED)
            {
                SetBrowsableAttribute("TypeBradevia", true);
                SetBrowsableAttribute("AutoSubdivisionBradevia", true);
                SetBrowsableAttribute("BeamTheory", false);
                SetBrowsableAttribute("NSections", false);
            }
            else
            {
                this.SetBrowsableAttribute("TypeBradevia", false);
                this.SetBrowsableAttribute("AutoSubdivisionBradevia", false);
                this.SetBrowsableAttribute("BeamTheory", true);
                this.SetBrowsableAttribute("NSections", true);
            }
            // Callers pass false when the user changed the grid, so the base refresh runs only for
            // changes made in code.
            if (raisesTheEvent)
                base.RefreshAttributeProperty();
        }

        /// <summary>
        ///  Number of interacting frames
        /// </summary>
        public int NI => this.InterfaceKeys.Count;

        #region Interacting Frame propeties

        /// <summary>
        /// The keys of the frames in interaction with this
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.FrameInterfaces")]
        [IndexDb(true)]
        [SerializeList("InterfaceKeys", false, false, 0, "InterfaceKey")]
        public List<int> InterfaceKeys { get => _interfaceKeys; set => _interfaceKeys = value; }

        /// <summary>
        /// Posizione delle discontinuità adimensional del momento Mz
        /// </summary>
        public double[] BetaStarZ
        {
            get
            {
                // Returns the live array, so writes into it are used by the shape functions until
                // the next UpdateBetaStar recomputes the array.
                return _BetaStarZ;
            }
            set
            {
                // The assigned array needs at least NSections entries, since f3_SDBH, f4_SDBH and
                // Get_SDBH_Wk index it up to _nSections - 1.
                _BetaStarZ = value;
            }
        }
        /// <summary>
        /// Posizione delle discontinuità adimensional del momento My
        /// </summary>
        public double[] BetaStarY
        {
            get
            {
                return _BetaStarY;
            }
            set
            {
                _BetaStarY = value;
            }
        }
        /// <summary>
        /// Posizione delle discontinuità adimensional dello SLIDOF ASSIALE
        /// </summary>
        public double[] BetaStarX
        {
            get
            {
                return _BetaStarX;
            }
            set
            {
                _BetaStarX = value;
            }
        }
        /// <summary>
        /// Posizione delle discontinuità adimensional del momento flettente intorno all'asse X SLIDOF TORSIONALE
        /// </summary>
        public double[] BetaStarT
        {
            get
            {
                return _BetaStarT;
            }
            set
            {
                _BetaStarT = value;
            }
        }
        /// <summary>
        /// Xi beta che rappresenti la posizione della discontinuità in funzione dell'ascissa curvilinea
        /// </summary>
        public double[] Xi_beta
        {
            get
            {
                return xi_beta;
            }
            set
            {
                xi_beta = value;
            }
        }
        /// <summary>
        /// Slittamento orizzontale della sezione sul piano x-z per ogni intervallo
        /// </summary>
        public double[] TbetaT
        {
            get
            {
                // Trial values are read only by UpdateBetaStar, so changing them has no effect on
                // the shape functions until it is called.
                return _TbetaT;
            }
            set
            {
                _TbetaT = value;
            }
        }
        /// <summary>
        /// Slittamento orizzontale della sezione sul piano x-z per ogni intervallo
        /// </summary>
        public double[] TbetaZ
        {
            get
            {
                return _TbetaZ;
            }
            set
            {
                _TbetaZ = value;
            }
        }
        /// <summary>
        /// Slittamento verticale della sezione sul piano x-y per ogni intervallo
        /// </summary>
        public double[] TbetaY
        {
            get
            {
                return _TbetaY;
            }
            set
            {
                _TbetaY = value;
            }
        }
        /// <summary>
        /// Slittamento orizzontale della sezione sul piano x-y per ogni intervallo
        /// </summary>
        public double[] TbetaX
        {
            get
            {
                return _TbetaX;
            }
            set
            {
                _TbetaX = value;
            }
        }
        /// <summary>
        /// Slittamento passato della sezione sul piano x-z per ogni intervallo
        /// </summary>
        public double[] CbetaT
        {
            // Commit, revertToStart and RevertToLastCommit walk these arrays entry by entry over
            // the length of _TbetaX, so all eight arrays must have the same length.
            get
            {
                return _CbetaT;
            }
            set
            {
                _CbetaT = value;
            }
        }
        /// <summary>
        /// Slittamento passato della sezione sul piano x-z per ogni intervallo
        /// </summary>
        public double[] CbetaZ
        {
            get
            {
                return _CbetaZ;
            }
            set
            {
                _CbetaZ = value;
            }
        }
        /// <summary>
        /// Slittamento passato verticale della sezione sul piano x-y per ogni intervallo
        /// </summary>
        public double[] CbetaY
        {
            get
            {
                return _CbetaY;
            }
            set
            {
                _CbetaY = value;
            }
        }
        /// <summary>
        /// Slittamento passato orizzontale della sezione sul piano x-y per ogni intervallo
        /// </summary>
        public double[] CbetaX
        {
            get
            {
                return _CbetaX;
            }
            set
            {
                _CbetaX = value;
            }
        }
        #endregion

        #region Framwork Analysis IntegrationMethod properties

        /// <summary>
        /// Type of the Beam Theory
        /// </summary>


        [Category("Advanced")]
        [DisplayName("TypeBradevia")]
        [Description("Type of finite element")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public typeBeamBradeviaEnum TypeBradevia
        {
            get => _typeBradevia;
            set => _typeBradevia = value;
        }

        /// <summary>
        /// Type of the Beam Theory
        /// </summary>

        [Category("Advanced")]
        [DisplayName("Type")]
        [Description("Type of finite element")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public TypeBeamEnum BeamTheory { get => _type; set => _type = value; }

        /// <summary>
        /// Type of the frame
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public FrameTypeEnum FrameType { get => _FrameType; set => _FrameType = value; }

        /// <summary>
        /// Stored choice read by InitDiscontinuityParameters through GetIntegrationMethod(); the
        /// static GetIntegrationMethod(beamTheory) gives a per-theory method but neither reads nor
        /// writes this value.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("IntegrationMethod")]
        [Description("IntegrationMethod")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public IntegrationMethodEnum IntegrationMethod
        {
            get => _IntegrationMethod;
            set => _IntegrationMethod = value;
        }

        /// <summary>
        /// Shown in the grid only when RefreshAttributeProperty runs under the MIXED solver.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("AutoSubdivision")]
        [Description("Allow Bradevia procedure in order to auto subdivision procedure of frame element")]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public bool AutoSubdivisionBradevia { get; set; }

        /// <summary>
        /// Number of computational section of each sections
        /// </summary>
        [Browsable(false)]
        [SerializeList("SectionKeys", false, false, 0, "Key")]
        public List<int> SectionKeys { get => _SectionKeys; set => _SectionKeys = value; }

        /// <summary>
        /// The key of the parent element. This normally is the key of a polygon.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public int ParentKey { get => _parentKey; set => _parentKey = value; }

        /// <summary>
        /// The element type of the parent
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public ElementTypeEnum ParentTypeElement { get => _parentTypeElement; set => _parentTypeElement = value; }

        /// <summary>
        /// Keys of the parent giving back to the element
        /// </summary>
        [Category("Parent")]
        [DisplayName("ParentElement")]
        [Description("Element which has generated this element")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(0, ElementTypeEnum.ElementFromTextbox)]
        public string ParentElement
        {
            get
            {
                // With no parent only the enum name is shown; otherwise the key is appended, so
                // key 7 gives the type name followed by " : 7".
                if (_parentTypeElement == ElementTypeEnum.None)
                    return _parentTypeElement.ToString();
                return _parentTypeElement.ToString() + " : " + _parentKey.ToString();
            }
        }

        /// <summary>
        /// Keys of the Geometric nodes 
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Frame")]
        [Name("NodeKeys")]
        public int[] NodeKeys { get => _nodeKeys; set => _nodeKeys = value; }

        /// <summary>
        /// Keys of the Computational nodes 
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Frame")]
        [Name("NodeCKeys")]
        public int[] NodeCKeys { get => _nodeCKeys; set => _nodeCKeys = value; }

        /// <summary>
        /// Key of the first node
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node1")]
        [Description("Tag identifier of Node 1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(1, ElementTypeEnum.Node)]
        [Serialize]
        public int NodeKey1 { get => _nodeKeys[0]; set => _nodeKeys[0] = value; }

        /// <summary>
        /// Key of the C node 1
        /// </summary>
        [Category("Geometry")]
        [DisplayName("NodeC1")]
        [Description("Key of computational node 1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(1, ElementTypeEnum.Node)]
        [Serialize]
        public int NodeCKey1 { get => _nodeCKeys[0]; set => _nodeCKeys[0] = value; }

        /// <summary>
        /// Key of the second node
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node2")]
        [Description("Tag identifier of Node 2")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(2, ElementTypeEnum.Node)]
        [Serialize]
        public int NodeKey2 { get => _nodeKeys[1]; set => _nodeKeys[1] = value; }

        /// <summary>
        /// Key of the C node 2
        /// </summary>
        [Category("Geometry")]
        [DisplayName("NodeC2")]
        [Description("Key of computational node 2")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(2, ElementTypeEnum.Node)]
        [Serialize]
        public int NodeCKey2 { get => _nodeCKeys[1]; set => _nodeCKeys[1] = value; }

        /// <summary>
        /// Rotation of the local reference system
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Alpha")]
        [Description("Rotating angle of the local reference system")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public float LocalAxesAngle
        {
            get => _localAxesAngle;
            // The angle is stored before RotateFrameAlfa is called with the field value, and the
            // redraw then shows the new axes. Assigning _localAxesAngle directly, as the
            // GeometryFrame constructor does, skips both steps.
            set
            {
                _localAxesAngle = value;
                this.ReferenceSystem.RotateFrameAlfa(_localAxesAngle);
                OnRedraw();
            }
        }

        /// <summary>
        /// Section of the frame
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Section")]
        [Description("Section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.RectangularSection)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public int SectionTemplateKey
        {
            get => _SectionTemplateKey;
            // Any assignment, even of the same key, triggers a redraw.
            set
            {
                _SectionTemplateKey = value;
                OnRedraw();
            }
        }

        /// <summary>
        /// Number of computational sections
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Nsec")]
        [Description("Number of the control sections")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.Interval, MinValue = 2, MaxValue = 20)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public int NSections { get => _nSections; set => _nSections = value; }

        /// <summary>
        /// Degrees of freedom per element. Index order shared by K, U, F, B and the afference list:
        /// 0-3 bending in the first plane (displacement along local Y and rotation about Z at node
        /// 1, then the same at node 2), 4-7 the second plane in the same order, 8-9 axial at nodes
        /// 1 and 2, 10-11 torsion at nodes 1 and 2.
        /// </summary>
        const int dimAffTot = 12;


        /// <summary>
        /// Returns the number of degree of freedom of the element
        /// </summary>
        /// <returns>Number of degree of freedom of the element</returns>
        public override int GetDimAffTot()
        {
            // Always 12; interacting frames enlarge K beyond this but not the afference list.
            return dimAffTot;
        }

        /// <summary>
        /// Afference matrix of the node
        /// </summary>
        [Browsable(false)]
        [SerializeList("AfferenceMatrices", false, false, 0, "AfferenceMatrix")]
        public override List<AfferenceMatrix> Aff { get => _aff; set => _aff = value; }

        /// <summary>
        /// Frame Result object
        /// </summary>
        [Browsable(false)]
        public FrameState Status { get => _status; set => _status = value; }

        /// <summary>
        /// Length of the frame element
        /// </summary>
        [Browsable(false)]
        public float L { get => _length; set => _length = value; }

        /// <summary>
        /// Tag of line load
        /// </summary>
        [DisplayName("LineLoad")]
        [Description("LineLoad")]
        [Template(PurposeTypeEnum.LineLoad)]
        [SavedToDb("dbo.Frame")]
        [Browsable(false)]
        [Serialize]
        public int LoadTemplateLineKey { get => _loadTemplateLineKey; set => _loadTemplateLineKey = value; }

        #endregion

        #region Metodi

        /// <summary>
        /// Prefixes the element name with "NF", so a frame named 12 gives NF12.
        /// </summary>
        public string NodeNonStructuralNameBradevia()
        {
            return "NF" + Name;
        }

        /// <summary>
        /// Legge la linear mass nella seconda estermità
        /// </summary>
        [Browsable(false)]
        public double Qz2 { get => _qz2; set => _qz2 = value; }
        /// <summary>
        /// Legge la linear mass nella prima estermità
        /// </summary>
        [Browsable(false)]
        public double Qz1 { get => _qz1; set => _qz1 = value; }
        /// <summary>
        /// Legge la degree of freedom nella seconda estermità
        /// </summary>
        [Browsable(false)]
        public double Qy2 { get => _qy2; set => _qy2 = value; }
        /// <summary>
        /// Legge la degree of freedom nella prima estermità
        /// </summary>
        [Browsable(false)]
        public double Qy1 { get => _qy1; set => _qy1 = value; }
        /// <summary>
        /// Legge la massa nella seconda estermità
        /// </summary>
        [Browsable(false)]
        public double Qx2 { get => _qx2; set => _qx2 = value; }
        /// <summary>
        /// Legge la massa nella prima estermità
        /// </summary>
        [Browsable(false)]
        public double Qx1 { get => _qx1; set => _qx1 = value; }
        /// <summary>
        /// Legge la degree of freedom nella seconda estermità
        /// </summary>
        [Browsable(false)]
        public double Qt2 { get => _qt2; set => _qt2 = value; }
        /// <summary>
        /// Legge la degree of freedom nella prima estermità
        /// </summary>
        [Browsable(false)]
        public double Qt1 { get => _qt1; set => _qt1 = value; }

        /// <summary>
        /// Returns the twelve-entry array created with the _p field itself; the setter replaces it,
        /// so a new array should keep dimAffTot entries.
        /// </summary>
        [Browsable(false)]
        public override double[] P
        {
            get
            {
                return _p;
            }
            set
            {
                _p = value;
            }
        }

        /// <summary>
        /// Checked if bending moment My is released at the node 1 of the frame
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Release My at node1")]
        [Description("If is checked bending moment My is released at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public bool ReleaseMyNode1 { get; set; }

        /// <summary>
        /// Checked if bending moment My is released at the node 2 of the frame
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Release My at node2")]
        [Description("If is checked bending moment My is released at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public bool ReleaseMyNode2 { get; set; }

        /// <summary>
        /// Checked if bending moment Mz is released at the node 1 of the frame
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Release Mz at node1")]
        [Description("If is checked bending moment Mz is released at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public bool ReleaseMzNode1 { get; set; }

        /// <summary>
        /// Checked if bending moment Mz is released at the node 2 of the frame
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Release Mz at node2")]
        [Description("If is checked bending moment Mz is released at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public bool ReleaseMzNode2 { get; set; }

        /// <summary>
        /// Checked if torsional moment Mt is released at the node 1 of the frame
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Release Mt at node1")]
        [Description("If is checked torsional moment Mt is released at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public bool ReleaseMtNode1 { get; set; }

        /// <summary>
        /// Checked if torsional moment Mt is released at the node 2 of the frame
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Release Mz at node2")]
        [Description("If is checked torsional moment Mt is released at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public bool ReleaseMtNode2 { get; set; }

        /// <summary>
        /// Checked if axial force N is released at the node 1 of the frame
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Release N at node1")]
        [Description("If is checked axial force N is released at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public bool ReleaseNnode1 { get; set; }

        /// <summary>
        /// Checked if axial force N is released at the node 2 of the frame
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Release N at node2")]
        [Description("If is checked axial force N is released at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public bool ReleaseNnode2 { get; set; }



        /// <summary>
        /// Set the browsable attribute for U and F for all nodes
        /// </summary>
        /// <param name="browsable">Sets if Browsable attribute is true or false</param>
        public static void SetResponseBrowsableAttribute(bool browsable)
        {
            // Static, so the change applies to the Frame type: the grid of every instance shows or
            // hides U1 to U12 and the twelve end forces and moments together, with i running 1 to
            // 12 to build the names U1..U12.
            for (int i = 1; i < 13; i++)
            {
                SetBrowsableAttribute(typeof(Frame), "U" + i.ToString(), browsable);
            }
            SetBrowsableAttribute(typeof(Frame), "F1x", browsable);
            SetBrowsableAttribute(typeof(Frame), "F1y", browsable);
            SetBrowsableAttribute(typeof(Frame), "F1z", browsable);
            SetBrowsableAttribute(typeof(Frame), "M1x", browsable);
            SetBrowsableAttribute(typeof(Frame), "M1y", browsable);
            SetBrowsableAttribute(typeof(Frame), "M1z", browsable);
            SetBrowsableAttribute(typeof(Frame), "F2x", browsable);
            SetBrowsableAttribute(typeof(Frame), "F2y", browsable);
            SetBrowsableAttribute(typeof(Frame), "F2z", browsable);
            SetBrowsableAttribute(typeof(Frame), "M2x", browsable);
            SetBrowsableAttribute(typeof(Frame), "M2y", browsable);
            SetBrowsableAttribute(typeof(Frame), "M2z", browsable);
        }

        /// <summary>
        /// Displacements along Y and rotations around Z at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("U1")]
        [Description("Displacement U1 at node 1 in Local Y-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U1
        {
            get
            {
                // U1 to U12 map one to one onto U[0] to U[11] in the DOF order described at
                // dimAffTot; lengths are shown as stored.
                return _status.U[0];
            }
            set
            {
                _status.U[0] = value;
            }
        }

        /// <summary>
        /// Displacements along Y and rotations around Z at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("U2")]
        [Description("Rotation U2 at node 1 in Local Z-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U2
        {
            get
            {
                // Rotations are stored in radians; the getter multiplies by rad2deg and the setter
                // divides by it, so a value read and written back is unchanged up to rounding.
                return _status.U[1] * UtilityLibrary.Matematics.Operations.rad2deg;
            }
            set
            {
                _status.U[1] = value / UtilityLibrary.Matematics.Operations.rad2deg;
            }
        }

        /// <summary>
        /// Displacements along Y and rotations around Z at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("U3")]
        [Description("Displacement U3 at node 2 in Local Y-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U3
        {
            get
            {
                return _status.U[2];
            }
            set
            {
                _status.U[2] = value;
            }
        }

        /// <summary>
        /// Displacements along Y and rotations around Z at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("U4")]
        [Description("Rotation U4 at node 2 in Local Z-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U4
        {
            get
            {
                return _status.U[3] * UtilityLibrary.Matematics.Operations.rad2deg;
            }
            set
            {
                _status.U[3] = value / UtilityLibrary.Matematics.Operations.rad2deg;
            }
        }

        /// <summary>
        /// Displacements along Z and rotations around Y at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("U5")]
        [Description("Displacement U5 at node 1 in Local Z-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U5
        {
            get
            {
                return _status.U[4];
            }
            set
            {
                _status.U[4] = value;
            }
        }

        /// <summary>
        /// Displacements along Z and rotations around Y at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("U6")]
        [Description("Rotation U6 at node 1 in Local Y-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U6
        {
            get
            {
                return _status.U[5] * UtilityLibrary.Matematics.Operations.rad2deg;
            }
            set
            {
                _status.U[5] = value / UtilityLibrary.Matematics.Operations.rad2deg;
            }
        }

        /// <summary>
        /// Displacements along Z and rotations around Y at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("U7")]
        [Description("Displacement U7 at node 2 in Local Z-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U7
        {
            get
            {
                return _status.U[6];
            }
            set
            {
                _status.U[6] = value;
            }
        }

        /// <summary>
        /// Displacements along Z and rotations around Y at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("U8")]
        [Description("Rotation U8 at node 2 in Local Y-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U8
        {
            get
            {
                return _status.U[7] * UtilityLibrary.Matematics.Operations.rad2deg;
            }
            set
            {
                _status.U[7] = value / UtilityLibrary.Matematics.Operations.rad2deg;
            }
        }

        /// <summary>
        /// Displacements along X and rotations around X at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("U9")]
        [Description("Displacement U9 at node 1 in Local X-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U9
        {
            get
            {
                return _status.U[8];
            }
            set
            {
                _status.U[8] = value;
            }
        }

        /// <summary>
        /// Displacements along X and rotations around X at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("U10")]
        [Description("Displacement U10 at node 2 in Local X-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U10
        {
            get
            {
                return _status.U[9];
            }
            set
            {
                _status.U[9] = value;
            }
        }

        /// <summary>
        ///  Displacements along X and rotations around X at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("U11")]
        [Description("Rotation U11 at node 1 in Local X-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U11
        {
            get
            {
                return _status.U[10] * UtilityLibrary.Matematics.Operations.rad2deg;
            }
            set
            {
                _status.U[10] = value / UtilityLibrary.Matematics.Operations.rad2deg;
            }
        }

        /// <summary>
        /// Displacements along X and rotations around X at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("U12")]
        [Description("Rotation U12 at node 2 in Local X-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double U12
        {
            get
            {
                return _status.U[11] * UtilityLibrary.Matematics.Operations.rad2deg;
            }
            set
            {
                _status.U[11] = value / UtilityLibrary.Matematics.Operations.rad2deg;
            }
        }

        /// <summary>
        /// Axial force along X at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("F1x")]
        [Description("Axial force at node 1 in Local X-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Force)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double F1x
        {
            get
            {
                // Forces follow the DOF order, so the axial force at node 1 is F[8], not F[0];
                // F[0] holds the Y shear at node 1.
                return _status.F[8];
            }
            set
            {
                _status.F[8] = value;
            }
        }

        /// <summary>
        /// Axial Y along Y at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("F1y")]
        [Description("Shear force at node 1 in Local Y-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Force)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double F1y
        {
            get
            {
                return _status.F[0];
            }
            set
            {
                _status.F[0] = value;
            }
        }

        /// <summary>
        /// Axial Z along Z at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("F1z")]
        [Description("Shear force at node 1 in Local Z-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Force)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double F1z
        {
            get
            {
                // Shear along Z belongs to the second bending block starting at index 4; its
                // matching moment about Y is F[5].
                return _status.F[4];
            }
            set
            {
                _status.F[4] = value;
            }
        }

        /// <summary>
        /// Axial M along X at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("M1x")]
        [Description("Torsion moment at node 1 in Local X-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Moment)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double M1x
        {
            get
            {
                // Torsion moments sit at 10 and 11, after the two axial entries.
                return _status.F[10];
            }
            set
            {
                _status.F[10] = value;
            }
        }

        /// <summary>
        /// Axial M along Y at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("M1y")]
        [Description("Bending moment at node 1 in Local Y-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Moment)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double M1y
        {
            get
            {
                return _status.F[5];
            }
            set
            {
                _status.F[5] = value;
            }
        }

        /// <summary>
        /// Axial M along Z at node 1
        /// </summary>
        [Category("Response")]
        [DisplayName("M1z")]
        [Description("Bending moment at node 1 in Local Z-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Moment)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double M1z
        {
            get
            {
                // The bending moment about Z is F[1], paired with the rotation DOF U[1].
                return _status.F[1];
            }
            set
            {
                _status.F[1] = value;
            }
        }

        /// <summary>
        /// Axial force along X at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("F2x")]
        [Description("Axial force at node 2 in Local X-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Force)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double F2x
        {
            get
            {
                return _status.F[9];
            }
            set
            {
                _status.F[9] = value;
            }
        }

        /// <summary>
        /// Axial Y along Y at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("F2y")]
        [Description("Shear force at node 2 in Local Y-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Force)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double F2y
        {
            get
            {
                return _status.F[2];
            }
            set
            {
                _status.F[2] = value;
            }
        }

        /// <summary>
        /// Axial Z along Z at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("F2z")]
        [Description("Shear force at node 2 in Local Z-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Force)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double F2z
        {
            get
            {
                return _status.F[6];
            }
            set
            {
                _status.F[6] = value;
            }
        }

        /// <summary>
        /// Axial M along X at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("M2x")]
        [Description("Torsion moment at node 2 in Local X-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Moment)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double M2x
        {
            get
            {
                return _status.F[11];
            }
            set
            {
                _status.F[11] = value;
            }
        }

        /// <summary>
        /// Axial M along Y at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("M2y")]
        [Description("Bending moment at node 2 in Local Y-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Moment)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double M2y
        {
            get
            {
                return _status.F[7];
            }
            set
            {
                _status.F[7] = value;
            }
        }

        /// <summary>
        /// Axial M along Z at node 2
        /// </summary>
        [Category("Response")]
        [DisplayName("M2z")]
        [Description("Bending moment at node 2 in Local Z-direction")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Moment)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize]
        public double M2z
        {
            get
            {
                return _status.F[3];
            }
            set
            {
                _status.F[3] = value;
            }
        }

        /// <summary>
        /// Lunghezza di cerniera plastica
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Lp")]
        [Description("Plastic hinge length")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.Frame")]
        [Serialize]
        public double Lp { get => _Lp; set => _Lp = value; }

        /// <summary>
        /// EAo and _EAo are the same value: the load overload of g3_SDBH reads the property, the Pn
        /// overload reads the field.
        /// </summary>
        public double EAo { get => _EAo; set => _EAo = value; }
        public double EIyo { get => _EIyo; set => _EIyo = value; }
        public double EIzo { get => _EIzo; set => _EIzo = value; }

        /// <summary>
        /// Init allocates the two node-key arrays, so NodeKey1 and NodeKey2 can be read right after
        /// construction.
        /// </summary>
        public Frame()
        {
            Init();
        }

        /// <summary>
        /// Creates a frame stemming from a polygon frame
        /// </summary>
        /// <param name="parent">Polygon frame</param>
        public Frame(GeometryFrame parent) // costruttore utilizzato nella geometry teorica
        {
            // Init must come first, because it allocates the two-entry _nodeKeys that the loop
            // below fills.
            Init();
            _parentKey = parent.Key;
            // Copies each parent key in order; the parent must carry no more than two keys, the
            // length Init gives _nodeKeys.
            for (int i = 0; i < parent.NodeKeys.Length; i++)
                _nodeKeys[i] = parent.NodeKeys[i];
            // Set through the field, so RotateFrameAlfa and OnRedraw are not called here, unlike
            // through the LocalAxesAngle setter.
            _localAxesAngle = parent.LocalAxesAngle;
        }

        /// <summary>
        /// Calls Init, which resets both node key arrays to zeros and the beam theory to
        /// Euler-Bernoulli.
        /// </summary>
        private void ModificaFrame()
        {
            Init();
        }

        double _Lp = 10;

        /// <summary>
        /// Backing field of BeamTheory. The ComputeN* shape functions switch on this field, while
        /// ComputeBetaStar, ComputeNq and the revert methods read the property, which returns the
        /// same value.
        /// </summary>
        TypeBeamEnum _type = TypeBeamEnum.Euler_Bernoulli_Beam;

        #endregion

        /// <summary>
        /// Creates a frame with initial characteristics 
        /// </summary>
        public void Init()
        {
            // Replaces both key arrays with new zero-filled ones and resets the theory, so calling
            // Init on a configured frame drops its node keys and its theory choice.
            NodeKeys = new int[2];
            NodeCKeys = new int[2];
            TypeElem = ElementTypeEnum.Frame;
            _type = TypeBeamEnum.Euler_Bernoulli_Beam;
        }

        /// <summary>
        /// The solver's initialisation of every computational element (ModelManager's preliminary
        /// operations): a solver call builds the state, the force vector and the integration
        /// sections through FrameOperations.Init; any other call keeps the base behaviour.
        /// </summary>
        public override bool Init(bool ShowAlert = true, bool SolverCall = false)
        {
            if (!SolverCall) return base.Init(ShowAlert, SolverCall);
            ModelManagement.ComputationalElementsOperations.FrameOperations.Init(Model.GetIstance().Collections, this);
            return true;
        }


        #region Metodi per l'analisi

        /// <summary>
        /// Twelve-entry vector behind the P property, one value per element DOF.
        /// </summary>
        double[] _p = new double[dimAffTot];


        /// <summary>
        /// Updates the nodal displacements of element 
        /// </summary>
        /// <param name="LS">Vettore della soluzione corrente</param>
        public override void UpdateUElem(LinearSystem LS)
        {
        }

        /// <summary>
        /// Returns the keys of the geometric nodes of the frame
        /// </summary>
        /// <returns>Array of keys of the geometric nodes</returns>
        public override int[] GetNodeKeysList()
        {
            // Returns the live array, so changes through it show up in NodeKey1 and NodeKey2.
            return _nodeKeys;
        }

        /// <summary>
        /// Returns the keys of the computational nodes of the frame
        /// </summary>
        /// <returns>Array of keys of the computational nodes</returns>
        public override int[] GetNodeCKeysList()
        {
            return _nodeCKeys;
        }

        /// <summary>
        /// Returns the key of the parent element 
        /// </summary>
        /// <returns>Key of the parent element</returns>
        public override int GetParentKey()
        {
            return _parentKey;
        }

        /// <summary>
        /// Returns the element type of the parent element
        /// </summary>
        /// <returns>Element type of the parent element</returns>
        public override ElementTypeEnum GetParentTypeElement()
        {
            return _parentTypeElement;
        }
        /// <summary>
        /// Allocates the element matrices lazily. K is 12 by 12 without interacting frames,
        /// otherwise 6·NI + 12 square with the interface rows first. With NI &gt; 0 and no K12_ass
        /// yet, all coupling (K12) and interior (K22) blocks are created for NSections - 1 interior
        /// points. For example, NSections = 5 and NI = 1 give K 18 by 18, K22_p2 12 by 12, K22_p3 8
        /// by 8 and K22Inv 24 by 24. Later calls find both checks false and keep the sizes.
        /// </summary>
        public void PrepareMatriciesInteractFrame()
        {
            if (Status.K is null)
            {

                if (NI == 0)
                {
                    Status.K = new MatrixManager.MatrixBase(true, dimAffTot, dimAffTot);
                }
                else
                {
                    Status.K = new MatrixManager.MatrixBase(true, 6 * NI + dimAffTot, 6 * NI + dimAffTot);

                }
            }
            // K12_ass acts as the marker that the interacting blocks exist; K is allocated again
            // here at 6·NI + 12, so any earlier values in K are dropped.
            if ((NI > 0) && (Status.K12_ass is null))
            {
                Status.K = new MatrixManager.MatrixBase(true, (6 * NI) + dimAffTot, (6 * NI) + dimAffTot);
                // Block widths count interior unknowns: 2 per interior point for each bending
                // plane and 1 for axial and for torsion, 6·(NSections - 1) in all, which is the
                // size of K22Inv.
                Status.K12_I = new MatrixManager.MatrixBase(false, 3, 3 * (_nSections - 1));
                Status.K12_p2 = new MatrixManager.MatrixBase(false, 4, 2 * (_nSections - 1));
                Status.K22_p2 = new MatrixManager.MatrixBase(true, 3 * (_nSections - 1), 3 * (_nSections - 1));
                Status.K12_p3 = new MatrixManager.MatrixBase(false, 6, 2 * (_nSections - 1));
                Status.K22_p3 = new MatrixManager.MatrixBase(true, 2 * (_nSections - 1), 2 * (_nSections - 1));
                Status.K12_ass = new MatrixManager.MatrixBase(false, 3, (_nSections - 1));
                Status.K22_ass = new MatrixManager.MatrixBase(true, (_nSections - 1), (_nSections - 1));
                Status.K12_tors = new MatrixManager.MatrixBase(false, 2, (_nSections - 1));
                Status.K22_tors = new MatrixManager.MatrixBase(true, (_nSections - 1), (_nSections - 1));
                Status.K12_SlidOpTor = new MatrixManager.MatrixBase(false, 2, (_nSections - 1));
                Status.K12_SlidFless12 = new MatrixManager.MatrixBase(false, 2 * (_nSections - 1), 1);
                Status.K22_SlidOpTor = new MatrixManager.MatrixBase(false, (_nSections - 1), 1);
                Status.K22_SlidFless12 = new MatrixManager.MatrixBase(false, (_nSections - 1), 1);
                Status.K22Inv = new UtilityLibrary.CSML.Matrix(6 * (_nSections - 1), 6 * (_nSections - 1));

            }
        }
        /// <summary>
        /// Allocates the increment (dU_int_*) and total (U_int_*) interior vectors, once and only
        /// when NI &gt; 0. The four fields split the 6·(NSections - 1) interior unknowns as 2, 2, 1
        /// and 1 per interior point, the same partition ComputedU_int writes.
        /// </summary>
        public void InitUint()
        {
            if ((NI > 0) && (Status.U_int_ass == null))
            {
                Status.dU_int_fless12 = new double[2 * (_nSections - 1)];
                Status.dU_int_fless13 = new double[2 * (_nSections - 1)];
                Status.dU_int_ass = new double[(_nSections - 1)];
                Status.dU_int_tors = new double[(_nSections - 1)];
                Status.U_int_fless12 = new double[2 * (_nSections - 1)];
                Status.U_int_fless13 = new double[2 * (_nSections - 1)];
                Status.U_int_ass = new double[(_nSections - 1)];
                Status.U_int_tors = new double[(_nSections - 1)];

            }
        }
        /// <summary>
        /// To calculate Beta-star for current boundaries
        /// </summary>
        public void UpdateBetaStar()
        {
            // Each direction is recomputed from its own trial array; a null trial array gives a
            // null beta* array.
            _BetaStarY = ComputeBetaStar(_TbetaY);
            _BetaStarZ = ComputeBetaStar(_TbetaZ);
            _BetaStarX = ComputeBetaStar(_TbetaX);
            _BetaStarT = ComputeBetaStar(_TbetaT);
        }
        /// <summary>
        /// Turns trial betas into beta* constants. For Euler-Bernoulli, beta*[0] = b0 / (1 - b0)
        /// and each later entry is the difference of consecutive b / (1 - b), so beta = [0.5, 0.75]
        /// gives [1, 2]. Timoshenko, Reddy-Bickford and Zapata copy the betas unchanged, any other
        /// theory returns a zero array of the same length, and a null input returns null.
        /// </summary>
        public double[] ComputeBetaStar(double[] beta)
        {
            double[] beta_star = null;
            if (beta != null)
            {
                int n = beta.Length;
                // beta_star is still null at this point, so the result is always a fresh array
                // owned by the caller.
                if (beta_star == null || (!beta_star.Length.Equals(n)))
                    beta_star = new double[beta.Length];
                switch (BeamTheory)
                {
                    case TypeBeamEnum.Euler_Bernoulli_Beam:
                        {
                            for (int i = 0; i < n; i++)
                            {
                                // A beta of exactly 1 would divide by zero in b / (1 - b), so it
                                // is moved just below 1; this writes into the caller's array, so
                                // the trial value itself changes too.
                                if (beta[i] == 1) beta[i] = 0.9999999999;
                                double beta_pos = beta[i];
                                if (i == 0)
                                {
                                    beta_star[i] = beta_pos / (1 - beta_pos);

                                }
                                else
                                {
                                    double beta_neg = beta[i - 1];
                                    beta_star[i] = beta_pos / (1 - beta_pos) - beta_neg / (1 - beta_neg);
                                }
                            }
                        }
                        break;
                    case TypeBeamEnum.Reddy__Bickford_Beam:
                    case TypeBeamEnum.Timoshenko_Beam:
                    case TypeBeamEnum.Zapata_Beam:
                        {
                            for (int i = 0; i < n; i++)
                                beta_star[i] = beta[i];
                        }
                        break;
                }

            }
            return beta_star;
        }
        /// <summary>
        /// Clears all of Status.K and fills rows and columns 0-11: a 4 by 4 block for each bending
        /// plane built from the discontinuous cubics, then EA/L and GJ/L two-node bars for axial
        /// and torsion. With alfa = 0, beta* stays null and the plain cubics give w = 1 and the
        /// classic beam matrix; otherwise beta*Z and beta*Y are used.
        /// </summary>
        public void ComputeK(Section.FrameSection sec, double alfa)
        {
            Status.K.SetZero();
            double[] beta_star = null;

            if (alfa != 0)
                beta_star = _BetaStarZ;

            // EI holds EIz0 / L, EI_L holds EIz0 / L^2 and EI_L2 holds EIz0 / L^3; the t-terms
            // below use them with those meanings.
            double EI = sec.GetEIz0() / L;

            double EI_L = EI / L;

            double EI_L2 = EI_L / L;

            // w is the determinant of f3 and f4 values and slopes at xi = 1 (ComputeW); it equals
            // 1 when beta* is null.
            double w = ComputeW(beta_star);

            //Z
            double t1 = 6 / w * f3_SDB(1, 1, beta_star) * EI_L2;
            // Worked case with beta* null: f3(1) = 1, f3'(1) = 2, f4(1) = 1 and f4'(1) = 3. That
            // gives t1 = 12EI/L^3, t2 = t3 = t4 = t7 = 6EI/L^2, t5 = t9 = 4EI/L and t6 = t8 =
            // 2EI/L (EI meaning EIz0), which fills rows 0-3 with the standard Hermitian beam
            // stiffness.
            double t2 = -6 / w * (f3_SDB(0, 1, beta_star) - f3_SDB(1, 1, beta_star)) * EI_L;
            double t3 = 6 / w * f3_SDB(0, 1, beta_star) * EI_L;
            double t4 = 2 / w * f4_SDB(1, 1, beta_star) * EI_L;
            double t5 = -2 / w * (f4_SDB(0, 1, beta_star) - f4_SDB(1, 1, beta_star)) * EI;
            double t6 = 2 / w * f4_SDB(0, 1, beta_star) * EI;
            double t7 = 2 / w * (-f4_SDB(1, 1, beta_star) + 3 * f3_SDB(1, 1, beta_star)) * EI_L;
            double t8 = 2 / w * (-f4_SDB(1, 1, beta_star) + f4_SDB(0, 1, beta_star) + 3 * f3_SDB(1, 1, beta_star) - 3 * f3_SDB(0, 1, beta_star)) * EI;
            double t9 = -2 / w * (f4_SDB(0, 1, beta_star) - 3 * f3_SDB(0, 1, beta_star)) * EI;
            // Row 2 is the negative of row 0 (shear equilibrium); row 1 holds the node-1 moment
            // terms and row 3 the node-2 ones.
            int i = 0;
            int j = 0;
            Status.K.Set(i, j++, t1);
            Status.K.Set(i, j++, t2);
            Status.K.Set(i, j++, -t1);
            Status.K.Set(i, j++, t3);

            i = 1; j = 0;
            Status.K.Set(i, j++, t4);
            Status.K.Set(i, j++, t5);
            Status.K.Set(i, j++, -t4);
            Status.K.Set(i, j++, t6);

            i = 2; j = 0;
            Status.K.Set(i, j++, -t1);
            Status.K.Set(i, j++, -t2);
            Status.K.Set(i, j++, t1);
            Status.K.Set(i, j++, -t3);

            i = 3; j = 0;
            Status.K.Set(i, j++, t7);
            Status.K.Set(i, j++, t8);
            Status.K.Set(i, j++, -t7);
            Status.K.Set(i, j++, t9);

            //Y
            if (alfa != 0)
                beta_star = _BetaStarY;

            // The second bending block, rows and columns 4-7, uses EIy0 and, when alfa is
            // non-zero, beta*Y. Compared with the first block, t2, t3, t4 and t7 change sign,
            // matching the negated entries 5 and 7 of B.
            EI = sec.GetEIy0() / L;

            EI_L = EI / L;

            EI_L2 = EI_L / L;


            w = ComputeW(beta_star);

            t1 = 6 / w * f3_SDB(1, 1, beta_star) * EI_L2;
            t2 = 6 / w * (f3_SDB(0, 1, beta_star) - f3_SDB(1, 1, beta_star)) * EI_L;
            t3 = -6 / w * f3_SDB(0, 1, beta_star) * EI_L;
            t4 = -2 / w * f4_SDB(1, 1, beta_star) * EI_L;
            t5 = -2 / w * (f4_SDB(0, 1, beta_star) - f4_SDB(1, 1, beta_star)) * EI;
            t6 = 2 / w * f4_SDB(0, 1, beta_star) * EI;
            t7 = -2 / w * (-f4_SDB(1, 1, beta_star) + 3 * f3_SDB(1, 1, beta_star)) * EI_L;
            t8 = 2 / w * (-f4_SDB(1, 1, beta_star) + f4_SDB(0, 1, beta_star) + 3 * f3_SDB(1, 1, beta_star) - 3 * f3_SDB(0, 1, beta_star)) * EI;
            t9 = -2 / w * (f4_SDB(0, 1, beta_star) - 3 * f3_SDB(0, 1, beta_star)) * EI;
            i = 4; j = 4;
            Status.K.Set(i, j++, t1);
            Status.K.Set(i, j++, t2);
            Status.K.Set(i, j++, -t1);
            Status.K.Set(i, j++, t3);

            i = 5; j = 4;
            Status.K.Set(i, j++, t4);
            Status.K.Set(i, j++, t5);
            Status.K.Set(i, j++, -t4);
            Status.K.Set(i, j++, t6);

            i = 6; j = 4;
            Status.K.Set(i, j++, -t1);
            Status.K.Set(i, j++, -t2);
            Status.K.Set(i, j++, t1);
            Status.K.Set(i, j++, -t3);

            i = 7; j = 4;
            Status.K.Set(i, j++, t7);
            Status.K.Set(i, j++, t8);
            Status.K.Set(i, j++, -t7);
            Status.K.Set(i, j++, t9);

            //X
            t1 = sec.GetEA0() / L;
            // Axial two-node bar: EA0 / L at (8,8) and (9,9) and its negative off the diagonal, so
            // EA0 = 2000 and L = 4 give 500 and -500. These entries ignore beta*.
            i = 8;
            j = 8;
            Status.K.Set(i, j++, t1);
            Status.K.Set(i, j++, -t1);
            i = 9;
            j = 8;
            Status.K.Set(i, j++, -t1);
            Status.K.Set(i, j++, t1);

            //T 
            t1 = sec.GetGJt0() / L;
            // Torsion uses GJt0 / L in the same pattern in rows and columns 10-11.
            i = 10;
            j = 10;
            Status.K.Set(i, j++, t1);
            Status.K.Set(i, j++, -t1);
            i = 11;
            j = 10;
            Status.K.Set(i, j++, -t1);
            Status.K.Set(i, j++, t1);
        }

        /// <summary>
        /// Determinant f3(1)·f4'(1) - f4(1)·f3'(1) at xi = 1. It divides every SDB coefficient and
        /// ComputeK term, so it must be non-zero; with no discontinuities it is 1·3 - 1·2 = 1.
        /// </summary>
        private double ComputeW(double[] beta)
        {
            return f3_SDB(0, 1, beta) * f4_SDB(1, 1, beta) - f4_SDB(0, 1, beta) * f3_SDB(1, 1, beta);
        }

        /// <summary>
        /// Restituisce il valore corrispondente al coefficiente (i,j) della matrice B
        /// </summary>
        /// <param name="x">ascissa in base 1</param>
        /// <param name="i">coefficiente i</param>
        /// <param name="j">coefficiente j</param>
        /// <returns>valore corrispondente al coefficiente (i,j) della matrice B</returns>
        public double ReadB(double x, int i, int j)
        {
            // Evaluates the whole B vector at x and then picks one (i, j) entry; callers needing
            // several entries can call ComputeB once and reuse the result with the other overload.
            double[] B = ComputeB(x);

            return ReadB(i, j, B);
        }

        /// <summary>
        /// Strain data at abscissa x. Entries 0-3 are the second derivatives of N1-N4 with beta*Z
        /// (curvature of the first plane), and 4-7 the same with beta*Y, entries 5 and 7 negated.
        /// Entry 8 is the first derivative of the axial shape N1a with beta*X and entry 9 the same
        /// with beta*T for torsion. Entries 10 and 11 stay 0, because ReadB rebuilds the node-2
        /// axial and torsion terms from 8 and 9.
        /// </summary>
        public double[] ComputeB(double x)
        {
            double[] B = new double[12];
            B[0] = ComputeN(1, 2, x, _BetaStarZ);
            B[1] = ComputeN(2, 2, x, _BetaStarZ);
            B[2] = ComputeN(3, 2, x, _BetaStarZ);
            B[3] = ComputeN(4, 2, x, _BetaStarZ);
            B[4] = ComputeN(1, 2, x, _BetaStarY);
            B[5] = -ComputeN(2, 2, x, _BetaStarY);
            B[6] = ComputeN(3, 2, x, _BetaStarY);
            B[7] = -ComputeN(4, 2, x, _BetaStarY);
            B[8] = ComputeN(11, 1, x, _BetaStarX);
            B[9] = ComputeN(11, 1, x, _BetaStarT);
            B[10] = 0;
            B[11] = 0;
            return B;
        }
        /// <summary>
        /// Maps (strain row i, DOF j) to B. Row 2 reads j 0-3 and row 1 reads j 4-7. Row 0 gives
        /// B[8] for j = 8 and -B[8] for j = 9, and row 3 gives B[9] for j = 10 and -B[9] for j =
        /// 11. Every other pair is 0, and the row numbering matches what getDirection returns for
        /// each DOF.
        /// </summary>
        public double ReadB(int i, int j, double[] B)
        {
            if ((i == 2) && (j < 4))
            {
                return B[j];
            }
            if ((i == 1) && ((j > 3) && (j < 8)))
            {
                return B[j];
            }
            // The node-2 axial term is -B[8] because the derivative of N2a is the negative of that
            // of N1a in the Heinsenberg (1/L against -1/L) and Euler-Bernoulli forms.
            if ((i == 0) && ((j > 7) && (j < 10)))
            {
                if (j == 8)
                    return B[8];
                else
                    return -B[8];
            }
            if ((i == 3) && ((j > 9) && (j < dimAffTot)))
            {
                if (j == 10)
                    return B[9];
                else
                    return -B[9];
            }
            return 0;
        }
        /// <summary>
        /// Calcola per base 3 le funzioni di forma relative alla sezione
        /// </summary>
        /// <param name="s">Sezione</param>
        public void ComputeShapeFunctions(Section.FrameSection s)
        {
            // Fills the section's own B (derivatives used for strains), Ndisp (values) and Nrot
            // (first derivatives) at its abscissa. Each array is locked while it is written, so
            // two threads filling the same section cannot interleave entries. Index 9 of Ndisp and
            // Nrot passes dimAffTot, that is 12, which ComputeN maps to N2a.
            double x = s.Abscissa;
            lock (s.B)
            {
                s.B[0] = ComputeN(1, 2, x, _BetaStarZ);
                s.B[1] = ComputeN(2, 2, x, _BetaStarZ);
                s.B[2] = ComputeN(3, 2, x, _BetaStarZ);
                s.B[3] = ComputeN(4, 2, x, _BetaStarZ);
                s.B[4] = ComputeN(1, 2, x, _BetaStarY);
                s.B[5] = -ComputeN(2, 2, x, _BetaStarY);
                s.B[6] = ComputeN(3, 2, x, _BetaStarY);
                s.B[7] = -ComputeN(4, 2, x, _BetaStarY);
                s.B[8] = ComputeN(11, 1, x, _BetaStarX);
                s.B[9] = ComputeN(11, 1, x, _BetaStarT);
            }
            lock (s.Ndisp)
            {
                s.Ndisp[0] = ComputeN(1, 0, x, _BetaStarZ);
                s.Ndisp[1] = ComputeN(2, 0, x, _BetaStarZ);
                s.Ndisp[2] = ComputeN(3, 0, x, _BetaStarZ);
                s.Ndisp[3] = ComputeN(4, 0, x, _BetaStarZ);
                s.Ndisp[4] = ComputeN(1, 0, x, _BetaStarY);
                s.Ndisp[5] = -ComputeN(2, 0, x, _BetaStarY);
                s.Ndisp[6] = ComputeN(3, 0, x, _BetaStarY);
                s.Ndisp[7] = -ComputeN(4, 0, x, _BetaStarY);
                // Entries 8 and 9 of Ndisp are the axial end shapes N1a and N2a with beta*X.
                s.Ndisp[8] = ComputeN(11, 0, x, _BetaStarX);
                s.Ndisp[9] = ComputeN(dimAffTot, 0, x, _BetaStarX);
            }
            lock (s.Nrot)
            {
                s.Nrot[0] = ComputeN(1, 1, x, _BetaStarZ);
                s.Nrot[1] = ComputeN(2, 1, x, _BetaStarZ);
                s.Nrot[2] = ComputeN(3, 1, x, _BetaStarZ);
                s.Nrot[3] = ComputeN(4, 1, x, _BetaStarZ);
                s.Nrot[4] = ComputeN(1, 1, x, _BetaStarY);
                s.Nrot[5] = -ComputeN(2, 1, x, _BetaStarY);
                s.Nrot[6] = ComputeN(3, 1, x, _BetaStarY);
                s.Nrot[7] = -ComputeN(4, 1, x, _BetaStarY);
                // Nrot 8 and 9 are values (n = 0), not derivatives, of the axial-type shapes with
                // beta*T: the twist is interpolated like an axial displacement.
                s.Nrot[8] = ComputeN(11, 0, x, _BetaStarT);
                s.Nrot[9] = ComputeN(dimAffTot, 0, x, _BetaStarT);
            }
        }

        /// <summary>
        /// Calcola per base 3 le funzioni di forma relative all'ascissa curvilinea calcolata nelle frazioni naturali data
        /// </summary>
        /// <param name="s">Sezione</param>
        /// <param name="x">ascissa curvilinea calcolata nelle frazioni naturali</param>
        /// <param name="B">matrice delle derivate delle funzioni di forma assiali</param>
        /// <param name="N">matrice delle derivate delle funzioni di forma rispetto a  y,z,x,t </param>
        /// <param name="Nrot">matrice delle derivate delle funzioni di forma rispetto a  z,y,t,x </param>
        public void ComputeShapeFunctions(Section.FrameSection s, double x, out double[] B, out double[] N, out double[] Nrot)
        {
            // Same evaluation at an arbitrary x, written into new arrays of 10 returned through
            // the out parameters instead of into the section. The locks on s.Ndisp and s.Nrot
            // still make it wait while another thread fills that section.
            B = new double[10];
            N = new double[10];
            Nrot = new double[10];
            lock (B)
            {
                B[0] = ComputeN(1, 2, x, _BetaStarZ);
                B[1] = ComputeN(2, 2, x, _BetaStarZ);
                B[2] = ComputeN(3, 2, x, _BetaStarZ);
                B[3] = ComputeN(4, 2, x, _BetaStarZ);
                B[4] = ComputeN(1, 2, x, _BetaStarY);
                B[5] = -ComputeN(2, 2, x, _BetaStarY);
                B[6] = ComputeN(3, 2, x, _BetaStarY);
                B[7] = -ComputeN(4, 2, x, _BetaStarY);
                B[8] = ComputeN(11, 1, x, _BetaStarX);
                B[9] = ComputeN(11, 1, x, _BetaStarT);
            }
            lock (s.Ndisp)
            {
                N[0] = ComputeN(1, 0, x, _BetaStarZ);
                N[1] = ComputeN(2, 0, x, _BetaStarZ);
                N[2] = ComputeN(3, 0, x, _BetaStarZ);
                N[3] = ComputeN(4, 0, x, _BetaStarZ);
                N[4] = ComputeN(1, 0, x, _BetaStarY);
                N[5] = -ComputeN(2, 0, x, _BetaStarY);
                N[6] = ComputeN(3, 0, x, _BetaStarY);
                N[7] = -ComputeN(4, 0, x, _BetaStarY);
                N[8] = ComputeN(11, 0, x, _BetaStarX);
                N[9] = ComputeN(dimAffTot, 0, x, _BetaStarX);
            }
            lock (s.Nrot)
            {
                Nrot[0] = ComputeN(1, 1, x, _BetaStarZ);
                Nrot[1] = ComputeN(2, 1, x, _BetaStarZ);
                Nrot[2] = ComputeN(3, 1, x, _BetaStarZ);
                Nrot[3] = ComputeN(4, 1, x, _BetaStarZ);
                Nrot[4] = ComputeN(1, 1, x, _BetaStarY);
                Nrot[5] = -ComputeN(2, 1, x, _BetaStarY);
                Nrot[6] = ComputeN(3, 1, x, _BetaStarY);
                Nrot[7] = -ComputeN(4, 1, x, _BetaStarY);
                Nrot[8] = ComputeN(11, 0, x, _BetaStarT);
                Nrot[9] = ComputeN(dimAffTot, 0, x, _BetaStarT);
            }
        }

        /// <summary>
        /// Calcola per base 3 le funzioni di forma della sollecitazione assiale, momento e forza per ascissa curvilinea calcolata nelle frazioni naturali data
        /// </summary>
        /// <param name="i">indice della funzione di forma</param>
        /// <param name="n">indice derivazione</param>
        /// <param name="x">ascissa</param>
        /// <param name="beta">vettore dei costanti beta*</param>
        /// <param name="q1">carico distribuito iniziale</param>
        /// <param name="q2">carico distribuito finale</param>
        /// <returns>valore corrispondente</returns>
        public double ComputeN(int i, int n, double x, double[] beta = null, double q1 = 0, double q2 = 0)
        {
            // Dispatches on the shape index: 1-4 are the bending end shapes, 5 the
            // distributed-load shape, 11 and 12 the axial end shapes and 13 the axial load shape;
            // 14 and any other index return 0. n is the derivative order (0 value, 1 slope, 2
            // curvature) with respect to x in length units.
            switch (i)
            {
                case 1:
                    return ComputeN1(n, x, beta, q1, q2);
                case 2:
                    return ComputeN2(n, x, beta, q1, q2);
                case 3:
                    return ComputeN3(n, x, beta, q1, q2);
                case 4:
                    return ComputeN4(n, x, beta, q1, q2);
                case 5:
                    return ComputeN5(n, x, beta, q1, q2);
                case 11:
                    return ComputeN1a(n, x, beta, q1, q2);
                case 12:
                    return ComputeN2a(n, x, beta, q1, q2);
                case 13:
                    return ComputeN3a(n, x, beta, q1, q2);
                case 14:
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Calcola la prima funzione di forma della sollecitazione momento per ascissa curvilinea data
        /// </summary>
        /// <param name="n">indice derivazione</param>
        /// <param name="x">ascissa</param>
        /// <param name="betastar">vettore dei costanti beta*</param>
        /// <param name="q1">carico distribuito iniziale</param>
        /// <param name="q2">carico distribuito finale</param>
        /// <returns>valore richiesto</returns>
        private double ComputeN1(int n, double x, double[] betastar = null, double q1 = 0d, double q2 = 0d)
        {
            double y;
            double result = 0;
            // First end shape, a unit displacement at node 1. Heinsenberg uses the Hermite cubic
            // directly, which gives 1 - 3(0.5)^2 + 2(0.5)^3 = 0.5 at mid-span. Euler-Bernoulli
            // combines f1-f4 with the mode 1 SDB_Coeff values, which reduce to the same cubic
            // (coefficients 1, 0, -3, 2) when beta* is null. The Timoshenko-type theories build it
            // from the SDBH functions in length units.
            switch (_type)
            {
                case TypeBeamEnum.Heinsenberg_Beam:
                    {
                        y = x / L;
                        switch (n)
                        {
                            case 0:
                                result = 1 - 3 * (y * y) + 2 * (y * y * y);
                                break;
                            case 1:
                                result = -6 * y / L + (6 * y * y) / L;
                                break;
                            case 2:
                                result = -6.0f / (L * L) + 12 * y / (L * L);
                                break;
                        }
                    }
                    break;
                case TypeBeamEnum.Euler_Bernoulli_Beam:
                    y = x / L;
                    // Every f*_SDB works in xi = x / L and SDB_Coeff divides by L once per
                    // derivative order, so the result is a derivative with respect to x.
                    result = SDB_Coeff(1, n, 1, betastar, q1, q2) * f1_SDB(n, y, betastar) + SDB_Coeff(1, n, 2, betastar, q1, q2) * f2_SDB(n, y, betastar) + SDB_Coeff(1, n, 3, betastar, q1, q2) * f3_SDB(n, y, betastar) + SDB_Coeff(1, n, 4, betastar, q1, q2) * f4_SDB(n, y, betastar);
                    break;
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Zapata_Beam:
                case TypeBeamEnum.Timoshenko_Beam:
                    {
                        double w1 = Get_SDBH_Wk(1, betastar);
                        double w2 = Get_SDBH_Wk(2, betastar);
                        double den = 2 * w1 * f4_SDBH(0, L, betastar) - 3f * L * w2 * f3_SDBH(0, L, betastar);
                        // Only the value gets the constant 1; its derivatives do not. With beta*
                        // all zero, w1 = 1 and den = 2L^3 - 3L^3 = -L^3, so the value is 1 -
                        // 3(x/L)^2 + 2(x/L)^3.
                        if (n == 0)
                            result++;
                        result += -(2 * w1 * f4_SDBH(n, x, betastar) - 3f * L * w2 * f3_SDBH(n, x, betastar)) / den;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Quadratic base in length units with jump terms, where x_i = xi_beta[i]·L: value x^2 +
        /// 2L·Σ beta*_i (x - x_i) H, slope 2x + 2L·Σ beta*_i H, curvature 2. It reads _nSections
        /// entries of betaStar and xi_beta, so both need at least that many. The flag makes the
        /// step 0 exactly at x = x_i instead of 1.
        /// </summary>
        private double f3_SDBH(int n, double x, double[] betaStar, bool SetZero_If_X_IsEqual_Xi = false)
        {
            double result = 0;
            double sum = 0;
            double xb;
            switch (n)
            {
                case 0:
                    result = x * x;
                    for (int i = 0; i < _nSections; i++)
                    {
                        xb = xi_beta[i] * L;
                        sum += betaStar[i] * (x - xb) * Gradino(x - xb, SetZero_If_X_IsEqual_Xi);
                    }
                    sum *= 2f * L;
                    result += sum;
                    break;
                case 1:
                    result = 2 * x;
                    for (int i = 0; i < _nSections; i++)
                    {
                        xb = xi_beta[i] * L;
                        sum += betaStar[i] * Gradino(x - xb, SetZero_If_X_IsEqual_Xi);
                    }
                    sum *= 2f * L;
                    result += sum;
                    break;
                case 2:
                    result = 2;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Cubic counterpart of f3_SDBH: value x^3 + 6L·Σ beta*_i x_i (x - x_i) H, slope 3x^2 +
        /// 6L·Σ beta*_i x_i H, curvature 6x. With beta* zero it is the plain cubic, so den in the
        /// callers becomes 2L^3 - 3L^3 = -L^3.
        /// </summary>
        private double f4_SDBH(int n, double x, double[] betaStar, bool SetZero_If_X_IsEqual_Xi = false)
        {
            double result = 0;
            double sum = 0;
            double xb;
            switch (n)
            {
                case 0:
                    result = x * x * x;
                    for (int i = 0; i < _nSections; i++)
                    {
                        xb = xi_beta[i] * L;
                        sum += betaStar[i] * xb * (x - xb) * Gradino(x - xb, SetZero_If_X_IsEqual_Xi);
                    }
                    sum *= 6f * L;
                    result += sum;
                    break;
                case 1:
                    result = 3 * x * x;
                    for (int i = 0; i < _nSections; i++)
                    {
                        xb = xi_beta[i] * L;
                        sum += betaStar[i] * xb * Gradino(x - xb, SetZero_If_X_IsEqual_Xi);
                    }
                    sum *= 6f * L;
                    result += sum;
                    break;
                case 2:
                    result = 6 * x;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Load term from the repeated integrals p of the linear load: p(4) for the value, p(3) for
        /// the slope and p(2) for the curvature. The value and slope add jump terms weighted by
        /// p(2) at each discontinuity and by L; a null betaStar gives the plain integrals.
        /// </summary>
        private double f5_SDBH(int n, double x, double[] betaStar, double q1, double q2)
        {
            double result = 0;
            double xb;
            switch (n)
            {
                case 0:
                    result = p(4, x, q1, q2);
                    if (betaStar != null)
                    {
                        double sum = 0;
                        for (int i = 0; i < betaStar.Length; i++)
                        {
                            xb = xi_beta[i] * L;
                            sum += betaStar[i] * p(2, xb, q1, q2) * (x - xb) * Gradino(x - xb, false);
                        }
                        sum *= L;
                        result += sum;
                    }
                    break;
                case 1:
                    result = p(3, x, q1, q2);
                    if (betaStar != null)
                    {
                        double sum = 0;
                        for (int i = 0; i < betaStar.Length; i++)
                        {
                            xb = xi_beta[i] * L;
                            sum += betaStar[i] * p(2, xb, q1, q2) * Gradino(x - xb, false);
                        }
                        sum *= L;
                        result += sum;
                    }
                    break;
                case 2:
                    result = p(2, x, q1, q2);
                    break;
            }
            return result;
        }

        /// <summary>
        /// w_k = 1 + k·Σ beta*_i·xi_i^(k-1). For example, beta* = [0.2, 0.3] with xi = [0, 1] gives
        /// w1 = 1.5, w2 = 1 + 2·0.3 = 1.6 and w3 = 1 + 3·0.3 = 1.9; Math.Pow(0, 0) is 1, so xi = 0
        /// still counts for k = 1. An all-zero beta* gives 1 for every k.
        /// </summary>
        private double Get_SDBH_Wk(int k, double[] betaStar)
        {
            double result = 0;
            for (int i = 0; i < _nSections; i++)
                result += betaStar[i] * Math.Pow(xi_beta[i], k - 1);
            result *= k;
            result++;
            return result;
        }

        /// <summary>
        /// Public entry that looks up the mode and beta* array of a DOF index (getModo,
        /// getBetaStar) and evaluates the coefficient with no load.
        /// </summary>
        public double SDBH_Coeff(int dof, int k)
        {
            int modo = getModo(dof);
            double[] betaStar = getBetaStar(dof);
            return SDBH_Coeff(modo, k, betaStar, 0, 0, 0);
        }

        /// <summary>
        /// Coefficient k of mode modo for the Timoshenko-type functions. k = 5 and 6 belong to the
        /// axial modes: they read beta*X whatever betaStar is passed, giving -1 / g2(1) for mode 11
        /// and 1 / g2(1) otherwise, and 1 or 0. For k 1-4, modes 1-4 combine w1-w3 with den, and
        /// mode 5 solves for the load shape with a determinant of f3 and f4 at x = L; other modes
        /// give 0.
        /// </summary>
        private double SDBH_Coeff(int modo, int k, double[] betaStar, double q1 = 0, double q2 = 0, double EIo = 0)
        {
            double result = 0;
            if (k == 5)
            {
                if (modo == 11)
                    result = -1 / g2_SDBH(0, 1, BetaStarX);
                else
                    result = 1 / g2_SDBH(0, 1, BetaStarX);
            }
            else if (k == 6)
            {
                if (modo == 11)
                    result = 1;
                else
                    result = 0;
            }
            else
            {
                double w1 = 0;
                double w2 = 0;
                double w3 = 0;
                double den = 0;
                // w and den are only needed by k = 3 and 4; for k = 1 and 2 they stay 0 and are
                // not divided by.
                if (k == 3 || k == 4)
                {
                    w1 = Get_SDBH_Wk(1, betaStar);
                    w2 = Get_SDBH_Wk(2, betaStar);
                    w3 = Get_SDBH_Wk(3, betaStar);
                    den = 2 * w1 * f4_SDBH(0, L, betaStar) - 3f * L * w2 * f3_SDBH(0, L, betaStar);
                }
                switch (modo)
                {
                    case 1:
                        switch (k)
                        {
                            case 1:
                                result = 1;
                                break;
                            case 2:
                                result = 0;
                                break;
                            case 3:
                                // With beta* all zero, den = -L^3, so mode 1 gives k3 = -3/L^2 and
                                // k4 = 2/L^3, the coefficients of 1 - 3x^2/L^2 + 2x^3/L^3.
                                result = 3f * L * w2 / den;
                                break;
                            case 4:
                                result = -2 * w1 / den;
                                break;
                        }
                        break;
                    case 2:
                        switch (k)
                        {
                            case 1:
                                result = 0;
                                break;
                            case 2:
                                result = 1;
                                break;
                            case 3:
                                result = 2f * L * L * w3 / den;
                                break;
                            case 4:
                                result = -w2 * L / den;
                                break;
                        }
                        break;
                    case 3:
                        switch (k)
                        {
                            case 1:
                                result = 0;
                                break;
                            case 2:
                                result = 0;
                                break;
                            case 3:
                                result = -3f * L * w2 / den;
                                break;
                            case 4:
                                result = 2 * w1 / den;
                                break;
                        }
                        break;
                    case 4:
                        switch (k)
                        {
                            case 1:
                                result = 0;
                                break;
                            case 2:
                                result = 0;
                                break;
                            case 3:
                                result = -(2 * w3 - 3 * w2) * L * L / den;
                                break;
                            case 4:
                                result = (w2 - 2 * w1) * L / den;
                                break;
                        }
                        break;
                    case 5:
                        {
                            // The k = 3 and 4 formulas built on det make k3·f3 + k4·f4 + f5 vanish
                            // in value and slope at x = L, which ComputeN5 relies on with a unit
                            // f5 coefficient.
                            double det = f4_SDBH(1, L, betaStar) * f3_SDBH(0, L, betaStar) - f3_SDBH(1, L, betaStar) * f4_SDBH(0, L, betaStar);
                            switch (k)
                            {
                                case 1:
                                case 2:
                                    result = 0;
                                    break;
                                case 3:
                                    result = (f4_SDBH(0, L, betaStar) * f5_SDBH(1, L, betaStar, q1, q2) - f5_SDBH(0, L, betaStar, q1, q2) * f4_SDBH(1, L, betaStar)) / det;
                                    break;
                                case 4:
                                    result = (f3_SDBH(1, L, betaStar) * f5_SDBH(0, L, betaStar, q1, q2) - f5_SDBH(1, L, betaStar, q1, q2) * f3_SDBH(0, L, betaStar)) / det;
                                    break;
                            }
                        }
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Coefficient k of mode modo for the Euler-Bernoulli functions in xi = x / L, divided by L
        /// once per derivative order n. Modes 1-4 are the end shapes, with k = 1..4 multiplying
        /// f1..f4, and mode 5 is the load shape. k = 5 is 1 in every mode and only ComputeN5 uses
        /// it, with f5. Modes 2 and 4 are scaled by L because their DOFs are rotations, so mode 2
        /// with beta* null gives L(xi - 2xi^2 + xi^3) = x(1 - x/L)^2; mode 5 is scaled by L as a
        /// whole.
        /// </summary>
        private double SDB_Coeff(int modo, int n, int k, double[] beta, double q1, double q2)
        {
            double result = 0;
            // The coefficients below are Cramer's-rule solutions that give each end shape its unit
            // end value and zero value and slope at the other end conditions; for example, mode 3
            // gives N3(1) = 1 and N3'(1) = 0.
            double w = f3_SDB(0, 1, beta) * f4_SDB(1, 1, beta) - f4_SDB(0, 1, beta) * f3_SDB(1, 1, beta);
            switch (modo)
            {
                case 1:
                    switch (k)
                    {
                        case 1:
                            result = 1;
                            break;
                        case 2:
                            result = 0;
                            break;
                        case 3:
                            result = -f1_SDB(0, 1, beta) * f4_SDB(1, 1, beta) / w;
                            break;
                        case 4:
                            result = f1_SDB(0, 1, beta) * f3_SDB(1, 1, beta) / w;
                            break;
                        case 5:
                            result = 1;
                            break;
                    }
                    break;
                case 2:
                    switch (k)
                    {
                        case 1:
                            result = 0;
                            break;
                        case 2:
                            result = L;
                            break;
                        case 3:
                            result = (-f2_SDB(0, 1, beta) * f4_SDB(1, 1, beta) + f4_SDB(0, 1, beta) * f2_SDB(1, 1, beta)) / w;
                            result *= L;
                            break;
                        case 4:
                            result = (-f3_SDB(0, 1, beta) * f2_SDB(1, 1, beta) + f2_SDB(0, 1, beta) * f3_SDB(1, 1, beta)) / w;
                            result *= L;
                            break;
                        case 5:
                            result = 1;
                            break;
                    }
                    break;
                case 3:
                    switch (k)
                    {
                        case 1:
                            result = 0;
                            break;
                        case 2:
                            result = 0;
                            break;
                        case 3:
                            result = f4_SDB(1, 1, beta) / w;
                            break;
                        case 4:
                            result = -f3_SDB(1, 1, beta) / w;
                            break;
                        case 5:
                            result = 1;
                            break;
                    }
                    break;
                case 4:
                    switch (k)
                    {
                        case 1:
                            result = 0;
                            break;
                        case 2:
                            result = 0;
                            break;
                        case 3:
                            result = -f4_SDB(0, 1, beta) / w;
                            result *= L;
                            break;
                        case 4:
                            result = f3_SDB(0, 1, beta) / w;
                            result *= L;
                            break;
                        case 5:
                            result = 1;
                            break;
                    }
                    break;
                case 5:
                    switch (k)
                    {
                        case 1:
                        case 2:
                            result = 0;
                            break;
                        case 3:
                            result = (f4_SDB(0, 1, beta) * f5_SDB(1, 1, beta, q1, q2) - f5_SDB(0, 1, beta, q1, q2) * f4_SDB(1, 1, beta)) / w;
                            break;
                        case 4:
                            result = (f3_SDB(1, 1, beta) * f5_SDB(0, 1, beta, q1, q2) - f5_SDB(1, 1, beta, q1, q2) * f3_SDB(0, 1, beta)) / w;
                            break;
                        case 5:
                            result = 1;
                            break;
                    }
                    result *= L;
                    break;
            }
            // The f functions are in xi, so each derivative with respect to x adds a factor 1 / L;
            // n = 2 divides by L^2.
            switch (n)
            {
                case 1:
                    result /= L;
                    break;
                case 2:
                    result /= L * L;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Constant basis: 1 for the value and 0 for any derivative.
        /// </summary>
        private double f1_SDB(int n, double xi, double[] betaStar)
        {
            if (n == 0)
                return 1;
            return 0;
        }

        /// <summary>
        /// Linear basis xi with slope 1 and no curvature; discontinuities do not enter it.
        /// </summary>
        private double f2_SDB(int n, double xi, double[] betaStar)
        {
            if (n == 0)
                return xi;
            if (n == 1)
                return 1;
            return 0;
        }

        /// <summary>
        /// Quadratic basis in xi with a curvature jump at each discontinuity: value xi^2 + Σ
        /// beta*_i (xi - xi_i)^2 H, then slope and curvature, each multiplied by 2 after the sum. A
        /// null betaStar gives plain xi^2, with value 1 and slope 2 at xi = 1.
        /// </summary>
        private double f3_SDB(int n, double xi, double[] betaStar)
        {
            double result = 0;
            switch (n)
            {
                case 0:
                    result = p2(xi);
                    if (betaStar != null)
                    {
                        for (int i = 0; i < betaStar.Length; i++)
                            result += betaStar[i] * p2(xi - xi_beta[i]) * Gradino(xi - xi_beta[i], false);
                    }
                    break;
                case 1:
                    result = xi;
                    if (betaStar != null)
                    {
                        for (int i = 0; i < betaStar.Length; i++)
                            result += betaStar[i] * (xi - xi_beta[i]) * Gradino(xi - xi_beta[i], false);
                    }
                    result *= 2;
                    break;
                case 2:
                    result = 1;
                    if (betaStar != null)
                    {
                        for (int i = 0; i < betaStar.Length; i++)
                            result += betaStar[i] * Gradino(xi - xi_beta[i], false);
                    }
                    result *= 2;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Cubic basis. The jump term xi^3 - 3·xi·xi_i^2 + 2·xi_i^3 equals (xi - xi_i)^2·(xi +
        /// 2xi_i), so value and slope stay continuous at xi_i while the curvature 6(xi + Σ
        /// beta*_i·xi·H) jumps. With betaStar null it is xi^3, with value 1 and slope 3 at xi = 1.
        /// </summary>
        private double f4_SDB(int n, double xi, double[] betaStar)
        {
            double result = 0;
            switch (n)
            {
                case 0:
                    result = p3(xi);
                    if (betaStar != null)
                    {
                        for (int i = 0; i < betaStar.Length; i++)
                            result += betaStar[i] * (p3(xi) - 3 * xi * p2(xi_beta[i]) + 2 * p3(xi_beta[i])) * Gradino(xi - xi_beta[i], false);
                    }
                    break;
                case 1:
                    result = p2(xi);
                    if (betaStar != null)
                    {
                        for (int i = 0; i < betaStar.Length; i++)
                            result += betaStar[i] * (p2(xi) - p2(xi_beta[i])) * Gradino(xi - xi_beta[i], false);
                    }
                    result *= 3;
                    break;
                case 2:
                    result = xi;
                    if (betaStar != null)
                    {
                        for (int i = 0; i < betaStar.Length; i++)
                            result += betaStar[i] * xi * Gradino(xi - xi_beta[i], false);
                    }
                    result *= 6;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Load basis from p. The value is p(4) plus, after each discontinuity, beta* times p(4)
        /// minus its first-order expansion at xi_i, so each jump starts with zero value and slope.
        /// Slope and curvature follow the same pattern with p(3) and p(2).
        /// </summary>
        private double f5_SDB(int n, double xi, double[] betaStar, double q1, double q2)
        {
            double result = 0;
            switch (n)
            {
                case 0:
                    {
                        double p4x = p(4, xi, q1, q2);
                        result = p4x;
                        if (betaStar != null)
                        {
                            for (int i = 0; i < betaStar.Length; i++)
                                result += betaStar[i] * (p4x - p(4, xi_beta[i], q1, q2) - p(3, xi_beta[i], q1, q2) * (xi - xi_beta[i])) * Gradino(xi - xi_beta[i], false);
                        }
                    }
                    break;
                case 1:
                    {
                        double p3x = p(3, xi, q1, q2);
                        result = p3x;
                        if (betaStar != null)
                        {
                            for (int i = 0; i < betaStar.Length; i++)
                                result += betaStar[i] * (p3x - p(3, xi_beta[i], q1, q2)) * Gradino(xi - xi_beta[i], false);
                        }
                    }
                    break;
                case 2:
                    {
                        double p2x = p(2, xi, q1, q2);
                        result = p2x;
                        if (betaStar != null)
                        {
                            for (int i = 0; i < betaStar.Length; i++)
                                result += betaStar[i] * p2x * Gradino(xi - xi_beta[i], false);
                        }
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Jump sums for the Euler-Bernoulli axial shapes: value Σ beta*_i (xi - xi_i) H and slope
        /// Σ beta*_i H. betaStar must not be null, and any other n gives 0.
        /// </summary>
        private double g_SDB(int n, double xi, double[] betaStar, double q1 = 0, double q2 = 0)
        {
            double result = 0;
            switch (n)
            {
                case 0:
                    result = 0;
                    for (int i = 0; i < betaStar.Length; i++)
                        result += betaStar[i] * (xi - xi_beta[i]) * Gradino(xi - xi_beta[i], false);
                    break;
                case 1:
                    result = 0;
                    for (int i = 0; i < betaStar.Length; i++)
                        result += betaStar[i] * Gradino(xi - xi_beta[i], false);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Axial base for the Timoshenko-type theories: value L(xi + Σ beta*_i H(xi - xi_i)). For
        /// abscissae in [0, 1], g2(0, 1) = L(1 + Σ beta*), which is L when beta* is zero; n = 1
        /// returns 1.
        /// </summary>
        private double g2_SDBH(int n, double xi, double[] betaStar)
        {
            double result = 0;
            switch (n)
            {
                case 0:
                    result = xi * L;
                    for (int i = 0; i < betaStar.Length; i++)
                        result += betaStar[i] * L * Gradino(xi - xi_beta[i], false);
                    break;
                case 1:
                    result = 1;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Axial load term used by ComputeN3a: value -p(2) at xi minus EAo·L·Σ beta*_i p(1)(xi_i)
        /// H, slope -p(1).
        /// </summary>
        private double g3_SDBH(int n, double xi, double[] betaStar, double q1, double q2)
        {
            double result = 0;
            switch (n)
            {
                case 0:
                    for (int i = 0; i < betaStar.Length; i++)
                        result += betaStar[i] * L * p(1, xi_beta[i], q1, q2) * Gradino(xi - xi_beta[i], false);
                    result = -p(2, xi, q1, q2) - EAo * result;
                    break;
                case 1:
                    result = -p(1, xi, q1, q2);
                    break;
            }
            return result;
        }

        private double g3_SDBH(int n, double xi, double[] betaStar, double[] Pn)
        {
            double result = 0;
            double xMid = 0;
            switch (n)
            {
                case 0:
                    for (int i = 1; i < betaStar.Length; i++)
                    {
                        xMid = 0.5 * (xi_beta[i] + xi_beta[i - 1]);
                        result += Pn[i] * (xi - xMid) * Dirac(xi - xMid);
                    }
                    result /= -_EAo;
                    break;
                case 1:
                    for (int i = 1; i < betaStar.Length; i++)
                    {
                        // xMid is the midpoint between consecutive discontinuities, so xi_beta =
                        // [0, 0.5, 1] gives 0.25 and 0.75; Pn[i] switches on there starting from i
                        // = 1, and the sum is divided by -_EAo.
                        xMid = 0.5 * (xi_beta[i] + xi_beta[i - 1]);
                        result += Pn[i] * Gradino(xi - xMid, false);
                    }
                    result /= -_EAo;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Combines the Pn form of g3 with g2 as -g3(0, 1) / g2(0, 1)·g2'(xi) + g3'(xi), where g2'
        /// is 1; the first term is constant along the element.
        /// </summary>
        public double EpsP_SDBH(double xi, double[] betaStar, double[] Pn)
        {
            double g3_1 = g3_SDBH(1, xi, betaStar, Pn);
            double g2_1 = g2_SDBH(1, xi, betaStar);
            double g3_0 = g3_SDBH(0, 1, betaStar, Pn);
            double g2_0 = g2_SDBH(0, 1, betaStar);
            return -g3_0 / g2_0 * g2_1 + g3_1;
        }

        /// <summary>
        /// Step sum of the concentrated values: entry i switches on at xi_beta[i] and entry
        /// NSections at xi = 1, and the total is divided by EA0. It needs NSections + 1 values, the
        /// length InitForSolver gives Pn.
        /// </summary>
        private double qp_1_SDB(double xi, double[] pn, double EA0)
        {
            double result = 0;
            for (int i = 0; i < NSections; i++)
                result += pn[i] * Gradino(xi - xi_beta[i], false);
            result += Pn[NSections] * Gradino(xi - 1, false);
            result /= EA0;
            return result;
        }

        /// <summary>
        /// Ramp counterpart of qp_1_SDB: after its abscissa each value grows as Pn[i]·(xi -
        /// xi_i)·L, and the sum is divided by EA0.
        /// </summary>
        private double qp_2_SDB(double xi, double[] pn, double EA0)
        {
            double result = 0;
            for (int i = 0; i < NSections; i++)
                result += Pn[i] * (xi - xi_beta[i]) * L * Gradino(xi - xi_beta[i], false);
            result += Pn[NSections] * (xi - 1) * L * Gradino(xi - 1, false);
            result /= EA0;
            return result;
        }

        /// <summary>
        /// Constant that closes the axial solution at xi = 1. The numerator is qp_2(1) plus
        /// beta*X-weighted differences qp_2(1) - qp_2(xi_i), and the denominator is -L(1 + Σ
        /// beta*X_i (1 - xi_i)). Without the beta*X terms it reduces to -qp_2(1) / L.
        /// </summary>
        private double gamma_SDB(double[] pn, double EA0, bool addBetaX = true)
        {
            double num = qp_2_SDB(1, pn, EA0);
            double den;
            if (addBetaX)
            {
                for (int i = 0; i < NSections; i++)
                    num += BetaStarX[i] * (qp_2_SDB(1, pn, EA0) - qp_2_SDB(xi_beta[i], pn, EA0));
            }
            den = -1;
            if (addBetaX)
            {
                for (int i = 0; i < NSections; i++)
                    den -= BetaStarX[i] * (1 - xi_beta[i]);
            }
            den *= L;
            return num / den;
        }

        /// <summary>
        /// Repeated integrals from 0 of the linear load q(xi) = q1 + (q2 - q1)·xi: n = 0 is q
        /// itself and each higher n adds one integration. With q1 = q2 = q, p(2, 1) = q/2 and p(4,
        /// 1) = q/24; any other n gives 0.
        /// </summary>
        private double p(int n, double xi, double q1, double q2)
        {
            double result = 0;
            switch (n)
            {
                case 0:
                    result = q1 + (q2 - q1) * xi;
                    break;
                case 1:
                    result = q1 * xi + (q2 - q1) * p2(xi) / 2;
                    break;
                case 2:
                    result = q1 * p2(xi) / 2 + (q2 - q1) * p3(xi) / 6;
                    break;
                case 3:
                    result = q1 * p3(xi) / 6 + (q2 - q1) * p4(xi) / 24;
                    break;
                case 4:
                    result = q1 * p4(xi) / 24 + (q2 - q1) * p5(xi) / 120;
                    break;
            }
            return result;
        }

        private double p2(double x)
        {
            return x * x;
        }

        private double p3(double x)
        {
            return x * x * x;
        }

        private double p4(double x)
        {
            return x * x * x * x;
        }

        private double p5(double x)
        {
            return x * x * x * x * x;
        }

        /// <summary>
        /// Heaviside step: 1 for x ≥ 0 and 0 below, and with the flag set x = 0 also gives 0. Thus
        /// Gradino(0) = 1, Gradino(0, true) = 0 and Gradino(-1e-9) = 0; the default makes a
        /// discontinuity at xi_beta = 0 active from the first point.
        /// </summary>
        public double Gradino(double x, bool Return_Zero_When_X_IsZero = false)
        {
            if (Return_Zero_When_X_IsZero)
            {
                if (x > 0)
                    return 1;
                return 0;
            }
            if (x >= 0)
                return 1;
            return 0;
        }

        public double Dirac(double x)
        {
            return 0;
        }

        /// <summary>
        /// 1 on the half-open window x1 &lt; x ≤ x2 and 0 elsewhere, built from two steps. With x1
        /// = 0.2 and x2 = 0.5, x = 0.3 and 0.5 give 1, while x = 0.2 and 0.6 give 0.
        /// </summary>
        public double GradinoRange(double x, double x1, double x2)
        {
            return Gradino(x2 - x, false) - Gradino(x1 - x, false);
        }

        /// <summary>
        /// Calcola la seconda funzione di forma della sollecitazione momento per ascissa curvilinea data
        /// </summary>
        /// <param name="n">indice derivazione</param>
        /// <param name="y">ascissa</param>
        /// <param name="betastar">vettore dei costanti beta*</param>
        /// <param name="q1">carico distribuito iniziale</param>
        /// <param name="q2">carico distribuito finale</param>
        /// <returns>valore richiesto</returns>
        private double ComputeN2(int n, double y, double[] betastar = null, double q1 = 0d, double q2 = 0d)
        {
            double result = 0;
            double x;
            // Second end shape, a unit rotation at node 1. Here y is the abscissa in length units
            // and x = y / L. Heinsenberg gives y(1 - x)^2 and its derivatives in y, so mid-span of
            // L = 4 gives 2·0.25 = 0.5. Euler-Bernoulli uses the mode 2 coefficients, which
            // already carry the factor L.
            switch (_type)
            {
                case TypeBeamEnum.Heinsenberg_Beam:
                    {
                        x = y / L;
                        switch (n)
                        {
                            case 0:
                                result = y * (1 - x) * (1 - x);
                                break;
                            case 1:
                                result = (1 - x) * (1 - x) - 2 * x * (1 - x);
                                break;
                            case 2:
                                result = -4f / L * (1 - x) + 2 * x / L;
                                break;
                        }
                    }
                    break;
                case TypeBeamEnum.Euler_Bernoulli_Beam:
                    x = y / L;
                    result = SDB_Coeff(2, n, 1, betastar, q1, q2) * f1_SDB(n, x, betastar) + SDB_Coeff(2, n, 2, betastar, q1, q2) * f2_SDB(n, x, betastar) + SDB_Coeff(2, n, 3, betastar, q1, q2) * f3_SDB(n, x, betastar) + SDB_Coeff(2, n, 4, betastar, q1, q2) * f4_SDB(n, x, betastar);
                    break;
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Timoshenko_Beam:
                case TypeBeamEnum.Zapata_Beam:
                    {
                        double w1 = Get_SDBH_Wk(1, betastar);
                        double w2 = Get_SDBH_Wk(2, betastar);
                        double w3 = Get_SDBH_Wk(3, betastar);
                        double den = 2 * w1 * f4_SDBH(0, L, betastar) - 3f * L * w2 * f3_SDBH(0, L, betastar);
                        // The value gets the linear term y and the slope its derivative 1 before
                        // the correction. With beta* zero the correction is -L(y^3 -
                        // 2L·y^2)/(-L^3), leaving y(1 - y/L)^2.
                        if (n == 0)
                            result += y;
                        else if (n == 1)
                            result++;
                        result += -L * (w2 * f4_SDBH(n, y, betastar) - 2f * L * w3 * f3_SDBH(n, y, betastar)) / den;
                    }
                    break;

            }
            return result;
        }

        /// <summary>
        /// Calcola la terza funzione di forma della sollecitazione momento per ascissa curvilinea data
        /// </summary>
        /// <param name="n">indice derivazione</param>
        /// <param name="y">ascissa</param>
        /// <param name="betastar">vettore dei costanti beta*</param>
        /// <param name="q1">carico distribuito iniziale</param>
        /// <param name="q2">carico distribuito finale</param>
        /// <returns>valore richiesto</returns>
        private double ComputeN3(int n, double y, double[] betastar = null, double q1 = 0, double q2 = 0)
        {
            double result = 0;
            double x;
            // Third end shape, a unit displacement at node 2. Heinsenberg gives 3x^2 - 2x^3, which
            // is 1 - N1 for that theory; the Timoshenko-type form (2w1·f4 - 3L·w2·f3)/den reduces
            // to the same cubic when beta* is zero.
            switch (_type)
            {
                case TypeBeamEnum.Heinsenberg_Beam:
                    x = y / L;
                    switch (n)
                    {
                        case 0:
                            result = 3 * (x * x) - 2 * (x * x * x);
                            break;

                        case 1:
                            result = 6 * x / L - 6 * x * x / L;
                            break;
                        case 2:
                            result = 6.0f / (L * L) - 12 * x / (L * L);
                            break;

                    }
                    break;

                case TypeBeamEnum.Euler_Bernoulli_Beam:
                    x = y / L;
                    result = SDB_Coeff(3, n, 1, betastar, q1, q2) * f1_SDB(n, x, betastar) + SDB_Coeff(3, n, 2, betastar, q1, q2) * f2_SDB(n, x, betastar) + SDB_Coeff(3, n, 3, betastar, q1, q2) * f3_SDB(n, x, betastar) + SDB_Coeff(3, n, 4, betastar, q1, q2) * f4_SDB(n, x, betastar);
                    break;

                case TypeBeamEnum.Timoshenko_Beam:
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Zapata_Beam:
                    {
                        double w1 = Get_SDBH_Wk(1, betastar);
                        double w2 = Get_SDBH_Wk(2, betastar);
                        double den = 2 * w1 * f4_SDBH(0, L, betastar) - 3f * L * w2 * f3_SDBH(0, L, betastar);
                        result = (2 * w1 * f4_SDBH(n, y, betastar) - 3f * L * w2 * f3_SDBH(n, y, betastar)) / den;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Calcola la quarta funzione di forma della sollecitazione momento per ascissa curvilinea data
        /// </summary>
        /// <param name="n">indice derivazione</param>
        /// <param name="y">ascissa</param>
        /// <param name="betastar">vettore dei costanti beta*</param>
        /// <param name="q1">carico distribuito iniziale</param>
        /// <param name="q2">carico distribuito finale</param>
        /// <returns>valore richiesto</returns>
        private double ComputeN4(int n, double y, double[] betastar = null, double q1 = 0, double q2 = 0)
        {
            double result = 0;
            double x;

            // Fourth end shape, a unit rotation at node 2. Heinsenberg gives y·x·(x - 1), negative
            // inside the span: mid-span of L = 4 gives 2·0.5·(-0.5) = -0.5. The Timoshenko-type
            // form reduces to the same curve when beta* is zero.
            switch (_type)
            {
                case TypeBeamEnum.Heinsenberg_Beam:
                    x = y / L;
                    switch (n)
                    {
                        case 0:
                            result = y * x * (x - 1);
                            break;

                        case 1:
                            result = 3 * x * x - 2 * x;
                            break;
                        case 2:
                            result = 6 * x / L - 2f / L;
                            break;

                    }
                    break;

                case TypeBeamEnum.Euler_Bernoulli_Beam:
                    x = y / L;
                    result = SDB_Coeff(4, n, 1, betastar, q1, q2) * f1_SDB(n, x, betastar) + SDB_Coeff(4, n, 2, betastar, q1, q2) * f2_SDB(n, x, betastar) + SDB_Coeff(4, n, 3, betastar, q1, q2) * f3_SDB(n, x, betastar) + SDB_Coeff(4, n, 4, betastar, q1, q2) * f4_SDB(n, x, betastar);
                    break;

                case TypeBeamEnum.Timoshenko_Beam:
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Zapata_Beam:
                    {
                        double w1 = Get_SDBH_Wk(1, betastar);
                        double w2 = Get_SDBH_Wk(2, betastar);
                        double w3 = Get_SDBH_Wk(3, betastar);
                        double den = 2 * w1 * f4_SDBH(0, L, betastar) - 3f * L * w2 * f3_SDBH(0, L, betastar);
                        result = L * ((w2 - 2 * w1) * f4_SDBH(n, y, betastar) - L * (2 * w3 - 3 * w2) * f3_SDBH(n, y, betastar)) / den;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Value at x of the shape caused by distributed load p, with x defaulting to the section
        /// abscissa, or 0 when s is null. p = 0 is axial with the x loads through N3a, p = 1 uses
        /// the y loads with beta*Z and p = 2 the z loads with beta*Y. mult scales both end values,
        /// so 0.5 halves them. Euler-Bernoulli passes no beta* to the axial shape, and any other p
        /// gives 0.
        /// </summary>
        public double ComputeNq(int p, Section.FrameSection s, double mult, double? x = null)
        {
            if (x == null) x = s?.Abscissa ?? 0;
            double a = mult * _qx1;
            double b = mult * _qx2;
            double c = mult * _qy1;
            double d = mult * _qy2;
            double e = mult * _qz1;
            double f = mult * _qz2;
            if (BeamTheory == TypeBeamEnum.Euler_Bernoulli_Beam)
            {
                switch (p)
                {
                    case 0:
                        return ComputeN(13, 0, x.Value, null, a, b);
                    case 1:
                        return ComputeN(5, 0, x.Value, _BetaStarZ, c, d);
                    case 2:
                        return ComputeN(5, 0, x.Value, _BetaStarY, e, f);
                    default:
                        return 0.0;
                }
            }
            switch (p)
            {
                case 0:
                    return ComputeN(13, 0, x.Value, _BetaStarX, a, b);
                case 1:
                    return ComputeN(5, 0, x.Value, _BetaStarZ, c, d);
                case 2:
                    return ComputeN(5, 0, x.Value, _BetaStarY, e, f);
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// First derivative of the same load shapes; unlike ComputeNq, index 1 pairs the z loads
        /// with beta*Y and index 2 the y loads with beta*Z. With x omitted, s must not be null,
        /// since its abscissa is read without a null check.
        /// </summary>
        public double ComputeNq_rot(int p, Section.FrameSection s, double mult, double? x = null)
        {
            if (x == null) x = s.Abscissa;
            double q1 = mult * _qx1;
            double q2 = mult * _qx2;
            double q1_ = mult * _qy1;
            double q2_ = mult * _qy2;
            double q1__ = mult * _qz1;
            double q2__ = mult * _qz2;
            if (BeamTheory == TypeBeamEnum.Euler_Bernoulli_Beam)
            {
                switch (p)
                {
                    case 0:
                        return ComputeN(13, 1, x.Value, null, q1, q2);
                    case 1:
                        return ComputeN(5, 1, x.Value, _BetaStarY, q1__, q2__);
                    case 2:
                        return ComputeN(5, 1, x.Value, _BetaStarZ, q1_, q2_);
                    default:
                        return 0.0;
                }
            }
            switch (p)
            {
                case 0:
                    return ComputeN(13, 1, x.Value, _BetaStarX, q1, q2);
                case 1:
                    return ComputeN(5, 1, x.Value, _BetaStarY, q1__, q2__);
                case 2:
                    return ComputeN(5, 1, x.Value, _BetaStarZ, q1_, q2_);
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// Second derivative of the load shapes at the section abscissa, paired as in
        /// ComputeNq_rot. The four listed theories pass beta*, any other theory (the default
        /// branch) evaluates without discontinuities, and an unknown p gives 0.
        /// </summary>
        public double ComputeBq(int p, Section.FrameSection s, double mult)
        {
            double q1 = mult * _qx1;
            double q2 = mult * _qx2;
            double q1_ = mult * _qy1;
            double q2_ = mult * _qy2;
            double q1__ = mult * _qz1;
            double q2__ = mult * _qz2;
            switch (BeamTheory)
            {
                default:
                    switch (p)
                    {
                        case 0:
                            return ComputeN(13, 2, s.Abscissa, null, q1, q2);
                        case 1:
                            return ComputeN(5, 2, s.Abscissa, null, q1__, q2__);
                        case 2:
                            return ComputeN(5, 2, s.Abscissa, null, q1_, q2_);
                    }
                    break;
                case TypeBeamEnum.Euler_Bernoulli_Beam:
                case TypeBeamEnum.Timoshenko_Beam:
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Zapata_Beam:
                    switch (p)
                    {
                        case 0:
                            return ComputeN(13, 2, s.Abscissa, _BetaStarX, q1, q2);
                        case 1:
                            return ComputeN(5, 2, s.Abscissa, _BetaStarY, q1__, q2__);
                        case 2:
                            return ComputeN(5, 2, s.Abscissa, _BetaStarZ, q1_, q2_);
                    }
                    break;
            }
            return 0.0;
        }
        /// <summary>
        /// Axial force at the section from the concentrated values: -qp_2(y) - gamma·x, minus
        /// beta*X-weighted corrections after each discontinuity, with EA0 taken from the section
        /// and y = x / L.
        /// </summary>
        public double Compute_Np(Section.FrameSection s, double[] pn)
        {
            double y = s.Abscissa / L;
            double mult = s.GetEA0();
            double Np = (-qp_2_SDB(y, pn, mult) - gamma_SDB(pn, s.GetEA0()) * s.Abscissa);
            for (int i = 0; i < NSections; i++)

                Np -= BetaStarX[i] * (qp_2_SDB(y, pn, mult) - qp_2_SDB(xi_beta[i], pn, s.GetEA0()) + gamma_SDB(pn, mult) * (y - xi_beta[i])) * Gradino(y - xi_beta[i], false);

            return Np;

        }

        /// <summary>
        /// Same expression at a normalised xi with the stiffness passed in; gamma multiplies xi·L,
        /// which equals the abscissa x of the other overload.
        /// </summary>
        public double Compute_Np(double xi, double EA0, double[] pn)
        {
            double result = -qp_2_SDB(xi, pn, EA0) - gamma_SDB(pn, EA0) * xi * L;
            for (int i = 0; i < NSections; i++)

                result -= BetaStarX[i] * (qp_2_SDB(xi, pn, EA0) - qp_2_SDB(xi_beta[i], pn, EA0) + gamma_SDB(pn, EA0) * (xi - xi_beta[i])) * Gradino(xi - xi_beta[i], false);

            return result;

        }
        /// <summary>
        /// Strain term from the concentrated values in the pn field. With app fixed at false, gamma
        /// is formed without beta*X and the correction loop is skipped, so the result is -qp_1(y) -
        /// gamma.
        /// </summary>
        public double Compute_EpsP(Section.FrameSection s)
        {
            bool app = false;
            double y = s.Abscissa / L;
            double ea0 = s.GetEA0();
            double gamma = gamma_SDB(pn, ea0, app);
            double qp1 = qp_1_SDB(y, pn, ea0);
            double EpsP = -qp1 - gamma;
            if (app)
            {
                for (int i = 0; i < NSections; i++)
                    EpsP -= BetaStarX[i] * (qp1 + gamma) * Gradino(y - xi_beta[i], false);

            }
            return EpsP;
        }
        /// <summary>
        /// Calcola la quinta funzione di forma della sollecitazione momento per ascissa curvilinea data
        /// </summary>
        /// <param name="n">indice derivazione</param>
        /// <param name="x">ascissa</param>
        /// <param name="beta">vettore dei costanti beta*</param>
        /// <param name="q1">carico distribuito iniziale</param>
        /// <param name="q2">carico distribuito finale</param>
        /// <returns>valore richiesto</returns>
        private double ComputeN5(int n, double x, double[] beta = null, double q1 = 0, double q2 = 0)
        {
            double func = 0;
            double y = x / L;

            // Load shape for a distributed load from q1 to q2. Heinsenberg and Euler-Bernoulli
            // share the SDB form c3·f3 + c4·f4 + c5·f5 in xi, and the Timoshenko-type theories use
            // the SDBH form in length units with a unit f5 coefficient. In both forms the
            // coefficients make the shape and its slope vanish at the far end.
            switch (_type)
            {
                case TypeBeamEnum.Heinsenberg_Beam:
                case TypeBeamEnum.Euler_Bernoulli_Beam:
                    {
                        func = SDB_Coeff(5, n, 3, beta, q1, q2) * f3_SDB(n, y, beta) + SDB_Coeff(5, n, 4, beta, q1, q2) * f4_SDB(n, y, beta) + SDB_Coeff(5, n, 5, beta, q1, q2) * f5_SDB(n, y, beta, q1, q2);

                        break;
                    }
                case TypeBeamEnum.Zapata_Beam:
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Timoshenko_Beam:
                    {
                        double SDBH3 = SDBH_Coeff(5, 3, beta, q1, q2);
                        double SDBH4 = SDBH_Coeff(5, 4, beta, q1, q2);
                        double SDBH5 = 1;
                        func = SDBH3 * f3_SDBH(n, x, beta) + SDBH4 * f4_SDBH(n, x, beta) + SDBH5 * f5_SDBH(n, x, beta, q1, q2);

                        break;
                    }
            }
            return func;
        }

        /// <summary>
        /// Calcola la prima funzione di forma della sollecitazione assiale per ascissa curvilinea data
        /// </summary>
        /// <param name="n">indice derivazione</param>
        /// <param name="x">ascissa</param>
        /// <param name="beta">vettore dei costanti beta*</param>
        /// <param name="q1">carico distribuito iniziale</param>
        /// <param name="q2">carico distribuito finale</param>
        /// <returns>valore richiesto</returns>
        private double ComputeN1a(int n, double x, double[] beta = null, double q1 = 0, double q2 = 0)
        {
            // Axial end shape at node 1. Heinsenberg gives 1 - y with slope -1/L. Euler-Bernoulli
            // uses w = -1 - Σ beta*_i (1 - xi_i) and the value 1 + (y + g(y)) / w, which is 1 - y
            // with no discontinuities. The Timoshenko-type theories use 1 - g2(y) / g2(1) with
            // beta*X whatever beta is passed. Unhandled derivative orders return 0.
            double y = x / L;

            switch (_type)
            {
                case TypeBeamEnum.Heinsenberg_Beam:
                    {
                        switch (n)
                        {
                            case 0:
                                return (1 - y);
                            case 1:
                                return -1.0f / L;


                        }
                    }
                    break;
                case TypeBeamEnum.Timoshenko_Beam:
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Zapata_Beam:

                    {
                        switch (n)
                        {
                            case 0:
                                return 1 - g2_SDBH(n, y, BetaStarX) / g2_SDBH(0, 1, BetaStarX);

                            case 1:
                                return -g2_SDBH(n, y, BetaStarX) / g2_SDBH(0, 1, BetaStarX);

                        }
                    }
                    break;
                case TypeBeamEnum.Euler_Bernoulli_Beam:
                    {
                        // For beta* = [0, 0.5], xi_beta = [0, 1] gives w = -1, while xi_beta = [0,
                        // 0.5] gives -1 - 0.5·0.5 = -1.25.
                        double w = -1;
                        for (int i = 0; i < beta.Length; i++)
                            w -= beta[i] * (1 - xi_beta[i]);
                        switch (n)
                        {
                            case 0:
                                return 1 + (y + g_SDB(0, y, beta)) / w;

                            case 1:
                                return 1 / (L * w) * (1 + g_SDB(1, y, beta));
                        }
                    }
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Calcola la seconda funzione di forma della sollecitazione assiale per ascissa curvilinea data
        /// </summary>
        /// <param name="n">indice derivazione</param>
        /// <param name="x">ascissa</param>
        /// <param name="beta">vettore dei costanti beta*</param>
        /// <param name="q1">carico distribuito iniziale</param>
        /// <param name="q2">carico distribuito finale</param>
        /// <returns>valore richiesto</returns>
        private double ComputeN2a(int n, double x, double[] beta = null, double q1 = 0, double q2 = 0)
        {
            // Axial end shape at node 2, the complement of N1a: y, g2(y) / g2(1) or (-y - g(y)) /
            // w, so the values of N1a and N2a add up to 1 in each handled theory. The
            // Timoshenko-type branch returns the same expression for every n.
            double y = x / L;
            switch (_type)
            {
                case TypeBeamEnum.Heinsenberg_Beam:
                    switch (n)
                    {
                        case 0:
                            return y;
                        case 1:
                            return 1.0f / L;


                    }
                    break;
                case TypeBeamEnum.Timoshenko_Beam:
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Zapata_Beam:
                    return g2_SDBH(n, y, BetaStarX) / g2_SDBH(0, 1, BetaStarX);

                case TypeBeamEnum.Euler_Bernoulli_Beam:
                    {
                        double w = -1;
                        for (int i = 0; i < beta.Length; i++)
                            w -= beta[i] * (1 - xi_beta[i]);
                        switch (n)
                        {
                            case 0:
                                return (-y - g_SDB(0, y, beta)) / w;
                            case 1:
                                return -1 / (L * w) * (1 + g_SDB(1, y, beta));
                        }
                    }
                    break;

            }
            return 0;
        }

        /// <summary>
        /// Calcola la funzione di forma del carico assiale per ascissa curvilinea data
        /// </summary>
        /// <param name="n">indice derivazione</param>
        /// <param name="x">ascissa</param>
        /// <param name="beta">vettore dei costanti beta*</param>
        /// <param name="q1">carico distribuito iniziale</param>
        /// <param name="q2">carico distribuito finale</param>
        /// <returns>valore richiesto</returns>
        private double ComputeN3a(int n, double x, double[] beta = null, double q1 = 0, double q2 = 0)
        {
            // Axial load shape. Heinsenberg gives -p(2) and -p(1) of the load. The Timoshenko-type
            // form subtracts g3(1) scaled by g2(y) / g2(1), so for n = 0 the shape is 0 at xi = 1.
            // Euler-Bernoulli has no branch here and returns 0.
            double y = x / L;

            switch (_type)
            {
                case TypeBeamEnum.Heinsenberg_Beam:
                    switch (n)
                    {
                        case 0:
                            return -p(2, x / L, q1, q2);
                        case 1:
                            return -p(1, x / L, q1, q2);
                    }
                    break;
                case TypeBeamEnum.Timoshenko_Beam:
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Zapata_Beam:

                    return -g3_SDBH(0, 1, BetaStarX, q1, q2) * g2_SDBH(n, y, BetaStarX) / g2_SDBH(0, 1, BetaStarX) + g3_SDBH(n, y, BetaStarX, q1, q2);

            }
            return 0;
        }
        public override void UpdateDomain(LinearSystem LS, Analyses.IntegratorState state)
        {
            Frame f = this;
            Collections cc = Model.GetIstance().Collections;

            // Same split as FrameOperations.Init and ComputeK: Euler-Bernoulli and Timoshenko
            // frames carry SDB sections, Gauss, Lobatto and elastic-nucleus frames SDBH ones.
            switch (f.BeamTheory)
            {
                case TypeBeamEnum.Euler_Bernoulli_Beam:
                case TypeBeamEnum.Timoshenko_Beam:
                    {
                        // The SDB path gets the load increment only on the first iteration of a
                        // step and 0 afterwards, so the increment enters once per step.
                        ModelManagement.ComputationalElementsOperations.FrameSDBOperations.updateDomain(f, LS, cc, state.Iteration == 1 ? state.IncrMult : 0, state.Analysis);
                    }
                    break;
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Zapata_Beam:
                case TypeBeamEnum.Gauss:
                case TypeBeamEnum.Lobbato:
                case TypeBeamEnum.ElasticNucleus:
                    {
                        // The SDBH path receives the total and incremental multipliers together
                        // with step, iteration and analysis as given.
                        ModelManagement.ComputationalElementsOperations.FrameSDBHOperations.updateDomain(f, LS, cc, state.Mult, state.IncrMult, state.Analysis, state.Step, state.Iteration);
                    }
                    break;
                // Other theories, such as Heinsenberg, leave the domain untouched.
                default:
                    break;
            }
        }
        /// <summary>
        /// For each of the three directions, sums section shape values times the twelve element
        /// displacements, N·U for displacements and Nrot·U for rotations, and stores them in the
        /// section status. It reads only f.Status.U, so U must be current first.
        /// </summary>
        private void ComputeDisplacemntAndRotation_DB(ref Frame f, ref Section.FrameSection s)
        {
            for (int i = 0; i < 3; i++)
            {
                double Displacements = 0;
                double Rotations = 0;
                int j;
                for (j = 0; j < dimAffTot; j++)
                {
                    Displacements += s.ReadN(i, j) * f.Status.U[j];
                    Rotations += s.ReadNrot(i, j) * f.Status.U[j];
                }
                s.Status.DisplacementsSx[i] = Displacements;
                s.Status.RotationsSx[i] = Rotations;
            }
        }
        /// <summary>
        /// Maps segment idx of a bending field to its four unknown indices (value and slope at each
        /// end): indices below 4 are end DOFs 0-3, and from 4 up they are interior pairs. With
        /// nsegmenti = 4 the segments give [0,1,4,5], [4,5,6,7], [6,7,8,9] and [8,9,2,3]; gdl needs
        /// room for four entries.
        /// </summary>
        public void Computegdlsegmant(ref int[] gdl, int idx, int nsegmenti)
        {
            if (idx == 0)
            {// first segment 
                gdl[0] = 0; gdl[1] = 1; gdl[2] = 4; gdl[3] = 5;
            }
            else if (idx == nsegmenti - 1)
            {
                gdl[0] = 4 + (nsegmenti - 2) * 2; gdl[1] = 4 + (nsegmenti - 2) * 2 + 1; gdl[2] = 2; gdl[3] = 3;
            }
            else
            {
                gdl[0] = 4 + 2 * (idx - 1); gdl[1] = 4 + 2 * (idx - 1) + 1; gdl[2] = 4 + 2 * (idx - 1) + 2; gdl[3] = 4 + 2 * (idx - 1) + 3;
            }
        }
        /// <summary>
        /// Returns the increments at the two ends of a segment for field OPT. OPT 4 and 0 are
        /// displacement and rotation of the first bending plane (dU 0-3 and dU_int_fless12), 5 and
        /// 1 the second plane (dU 4-7 and dU_int_fless13), 2 axial and 3 torsion. An index below 4
        /// reads the nodal dU, otherwise the interior array at index - 4; any other OPT returns
        /// zeros.
        /// </summary>
        public double[] ComputeSegmentDisp(int index_seg, int[] gdl, int OPT)
        {
            Frame ff = this;
            double[] U = new double[2];
            U[0] = 0; U[1] = 0;
            if (OPT == 4)
            {
                // With OPT 4, gdl = [4,5,6,7] reads dU_int_fless12[0] and [2], while gdl =
                // [0,1,4,5] reads dU[0] and dU_int_fless12[0].
                if (gdl[0] < 4)
                {
                    U[0] = ff.Status.dU[0];
                    U[1] = ff.Status.dU_int_fless12[gdl[2] - 4];
                }
                else if (gdl[2] < 4)
                {
                    U[0] = ff.Status.dU_int_fless12[gdl[0] - 4];
                    U[1] = ff.Status.dU[2];
                }
                else
                {
                    U[0] = ff.Status.dU_int_fless12[gdl[0] - 4];
                    U[1] = ff.Status.dU_int_fless12[gdl[2] - 4];
                }


            }

            if (OPT == 0)
            {
                if (gdl[1] < 4)
                {
                    U[0] = ff.Status.dU[1];
                    U[1] = ff.Status.dU_int_fless12[gdl[3] - 4];
                }
                else if (gdl[3] < 4)
                {
                    U[0] = ff.Status.dU_int_fless12[gdl[1] - 4];
                    U[1] = ff.Status.dU[3];
                }
                else
                {
                    U[0] = ff.Status.dU_int_fless12[gdl[1] - 4];
                    U[1] = ff.Status.dU_int_fless12[gdl[3] - 4];
                }

            }
            else if (OPT == 5)
            {
                if (gdl[0] < 4)
                {
                    U[0] = ff.Status.dU[4];
                    U[1] = ff.Status.dU_int_fless13[gdl[2] - 4];
                }
                else if (gdl[2] < 4)
                {
                    U[0] = ff.Status.dU_int_fless13[gdl[0] - 4];
                    U[1] = ff.Status.dU[6];
                }
                else
                {
                    U[0] = ff.Status.dU_int_fless13[gdl[0] - 4];
                    U[1] = ff.Status.dU_int_fless13[gdl[2] - 4];
                }
            }
            else if (OPT == 1)
            {
                if (gdl[1] < 4)
                {
                    U[0] = ff.Status.dU[5];
                    U[1] = ff.Status.dU_int_fless13[gdl[3] - 4];
                }
                else if (gdl[3] < 4)
                {
                    U[0] = ff.Status.dU_int_fless13[gdl[1] - 4];
                    U[1] = ff.Status.dU[7];
                }
                else
                {
                    U[0] = ff.Status.dU_int_fless13[gdl[1] - 4];
                    U[1] = ff.Status.dU_int_fless13[gdl[3] - 4];
                }
            }
            else if (OPT == 2)
            {
                // Axial and torsion fields have one interior unknown per interior point, so
                // segment k spans interior entries k - 1 and k, with the nodal dU at the first and
                // last segment.
                if (index_seg == 0)
                {
                    U[0] = ff.Status.dU[8];
                    U[1] = ff.Status.dU_int_ass[index_seg];
                }
                else if (index_seg == ff.NSections - 1)
                {
                    U[0] = ff.Status.dU_int_ass[index_seg - 1];
                    U[1] = ff.Status.dU[9];
                }
                else
                {
                    U[0] = ff.Status.dU_int_ass[index_seg - 1];
                    U[1] = ff.Status.dU_int_ass[index_seg];
                }
            }
            else if (OPT == 3)
            {
                if (index_seg == 0)
                {
                    U[0] = ff.Status.dU[10];
                    U[1] = ff.Status.dU_int_tors[index_seg];
                }
                else if (index_seg == ff.NSections - 1)
                {
                    U[0] = ff.Status.dU_int_tors[index_seg - 1];
                    U[1] = ff.Status.dU[11];
                }
                else
                {
                    U[0] = ff.Status.dU_int_tors[index_seg - 1];
                    U[1] = ff.Status.dU_int_tors[index_seg];
                }
            }

            return U;
        }
        /// <summary>
        /// j = 0 selects the first bending plane (EIz) and any other j the second (EIy), from the
        /// section's current stiffness.
        /// </summary>
        public double GetEICurrentPlan(Section.FrameSection fs, int j)
        {
            if (j == 0)
                return fs.GetEIz();
            else
                return fs.GetEIy();
        }

        /// <summary>
        /// Reads coupling row i (18 rows) against interior column j (6m columns, m = NSections - 1)
        /// from the separate K12 blocks. Columns split as [0, 2m) first plane, [2m, 4m) second
        /// plane, [4m, 5m) axial and [5m, 6m) torsion. Rows 0-5 belong to the interface DOFs, and
        /// rows 6-9, 10-13, 14-15 and 16-17 to element DOFs 0-3, 4-7, 8-9 and 10-11, as
        /// ComputedU_int uses them. Pairs with no block return 0.
        /// </summary>
        public double ReadK12(int i, int j)
        {
            int NsectionMinusOne = (NSections - 1);
            if (i < 3)
            {
                if (j < (2 * NsectionMinusOne))
                {
                    return Status.K12_I.Read(i, j);
                }
                else if (j >= (5 * NsectionMinusOne))
                {
                    // K12_I has 3m columns: the first 2m face the first plane and the last m the
                    // torsion range, hence the shift by 3m; with m = 4, j = 20 reads column 8.
                    return Status.K12_I.Read(i, j - (3 * NsectionMinusOne));
                }
            }
            else if (i == 3)
            {
                if (j < (2 * NsectionMinusOne))
                {
                    return Status.K12_SlidFless12.Read(j, 0);
                }
                else if ((j >= (4 * NsectionMinusOne)) && (j < (5 * NsectionMinusOne)))
                {
                    return Status.K12_ass.Read(2, j - (4 * NsectionMinusOne));
                }
            }
            else if (i < 6)
            {
                if ((j >= (2 * NsectionMinusOne)) && (j < (4 * NsectionMinusOne)))
                {
                    // Rows 4 and 5 of K12_p3 serve interface rows 4-5, while rows 0-3 serve
                    // element DOFs 4-7 through i - 10 below.
                    return Status.K12_p3.Read(i, j - (2 * NsectionMinusOne));
                }
                else if (j >= (5 * NsectionMinusOne))
                {
                    return Status.K12_SlidOpTor.Read(i - 4, j - (5 * NsectionMinusOne));
                }
            }
            else if (i < 10)
            {
                if (j < (2 * NsectionMinusOne))
                {
                    return Status.K12_p2.Read(i - 6, j);
                }
            }
            else if (i < 14)
            {
                if ((j >= (2 * NsectionMinusOne)) && (j < (4 * NsectionMinusOne)))
                {
                    return Status.K12_p3.Read(i - 10, j - (2 * NsectionMinusOne));
                }
            }
            else if (i < 16)
            {
                if ((j >= (4 * NsectionMinusOne)) && (j < (5 * NsectionMinusOne)))
                {
                    return Status.K12_ass.Read(i - 14, j - (4 * NsectionMinusOne));
                }
            }
            else if (i < 18)
            {
                if ((j >= (5 * NsectionMinusOne)) && (j < (6 * NsectionMinusOne)))
                {
                    return Status.K12_tors.Read(i - 16, j - (5 * NsectionMinusOne));
                }
            }
            return 0;
        }
        /// <summary>
        /// Ensures the blocks exist, then clears K and the two bending K12 and K22 blocks; the
        /// axial, torsion and sliding blocks keep their values.
        /// </summary>
        public void SetZeroMatricies()
        {
            PrepareMatriciesInteractFrame();
            Status.K.SetZero();
            Status.K12_p2.SetZero();
            Status.K12_p3.SetZero();
            Status.K22_p2.SetZero();
            Status.K22_p3.SetZero();

        }
        /// <summary>
        /// Offsets into K past the 6·NI interface rows, in element DOF order: first plane at +0,
        /// second plane at +4, axial at +8 and torsion at +10, so NI = 1 puts axial index 0 at 14.
        /// </summary>
        private int IdxAss(int i)
        {
            return (6 * NI) + 8 + i;
        }
        private int IdxTors(int i)
        {
            return (6 * NI) + 8 + 2 + i;
        }
        private int Idxp2(int i)
        {
            return (6 * NI) + i;
        }
        private int Idxp3(int i)
        {
            return (6 * NI) + 4 + i;
        }
        private void ReadKf12(int i, int j)
        {

            Status.K.Read(Idxp2(i), Idxp2(j));
        }
        private void ReadKf13(int i, int j)
        {

            Status.K.Read(Idxp3(i), Idxp3(j));
        }
        /// <summary>
        /// Adds val to K at the first-plane position past the interface rows, so with NI = 1,
        /// UpdateKf12(0, 1, v) adds v to K[6, 7]; the (j, i) entry is not touched.
        /// </summary>
        public void UpdateKf12(int i, int j, double val)
        {

            Status.K.Set(Idxp2(i), Idxp2(j), Status.K.Read(Idxp2(i), Idxp2(j)) + val);
        }
        /// <summary>
        /// Same for the second bending plane, at offset 6·NI + 4.
        /// </summary>
        public void UpdateKf13(int i, int j, double val)
        {

            Status.K.Set(Idxp3(i), Idxp3(j), Status.K.Read(Idxp3(i), Idxp3(j)) + val);
        }
        /// <summary>
        /// Adds val into the interface block of interacting frame index. With i and j both above 3,
        /// entries land at index·6 + 4 + (i - 4); with i below 4 and j above 3, the row is (NI -
        /// 1)·6 + 10 + i. So NI = 1, index 0, i = 2 and j = 4 add to K[12, 4].
        /// </summary>
        public void UpdateKOP(int i, int j, int index, double val)
        {
            int i1 = 0;
            int i2 = 0;
            if (i > 3 && j > 3)
            {
                i1 = (index * 6) + 4 + (i - 4);
                i2 = (index * 6) + 4 + (j - 4);
            }
            else if (i < 4 && j > 3)
            {
                i1 = ((NI - 1) * 6) + 4 + 4 + 2 + (i); //4 for plane and 2 for tors
                i2 = (index * 6) + 4 + (j - 4);
            }
            Status.K.Set(i1, i2, Status.K.Read(i1, i2) + val);
        }
        /// <summary>
        /// End segments get half the spacing L / (NSections - 1) and inner ones the full spacing,
        /// so the NSections lengths add up to L; L = 6 with NSections = 4 gives 1, 2, 2, 1.
        /// </summary>
        public double GetLSegment(int i)
        {
            if (i == 0 || i == NSections - 1)
                return 0.5 * L / (NSections - 1);
            return L / (NSections - 1);
        }
        /// <summary>
        /// Recovers the condensed interior increments as dU_int = -K22^-1·K21·dU_outer. The 18
        /// outer values are the six interface increments dUI followed by the twelve element
        /// increments in Status.dU. K22Inv must already hold the inverse (StaticCondensation) and
        /// the arrays must come from InitUint; results are split by the column ranges of ReadK12.
        /// </summary>
        public void ComputedU_int(double[] dUI)
        {
            Frame f = this; 
            int NsectionMinusOne = (f.NSections - 1);
            for (int i = 0; i < 2 * (f.NSections - 1); i++)
            {
                f.Status.dU_int_fless12[i] = 0;
                f.Status.dU_int_fless13[i] = 0;
            }
            for (int i = 0; i < (f.NSections - 1); i++)
            {
                f.Status.dU_int_ass[i] = 0;
                f.Status.dU_int_tors[i] = 0;
            }

            double value;
            for (int i = 0; i < (6 * NsectionMinusOne); i++)
            {
                value = 0;
                for (int j = 0; j < (6 * NsectionMinusOne); j++)
                {
                    for (int k = 0; k < 18; k++)
                    {
                        if (k < 6)
                        {
                            value = value - f.Status.K22Inv.Read(i, j) * f.ReadK12(k, j) * (dUI[k]);
                        }
                        else
                        {
                            value = value - f.Status.K22Inv.Read(i, j) * f.ReadK12(k, j) * (f.Status.dU[k - 6]);
                        }
                    }
                }
                // Row ranges follow the K22 partition: [0, 2m) first plane, [2m, 4m) second plane,
                // [4m, 5m) axial and the rest torsion, with m = NSections - 1.
                if (i < 2 * NsectionMinusOne)
                {
                    f.Status.dU_int_fless12[i] = value;
                }
                else if (i < 4 * NsectionMinusOne)
                {
                    f.Status.dU_int_fless13[i - (2 * NsectionMinusOne)] = value;
                }
                else if (i < (5 * NsectionMinusOne))
                {
                    f.Status.dU_int_ass[i - (4 * NsectionMinusOne)] = value;
                }
                else
                {
                    f.Status.dU_int_tors[i - (5 * NsectionMinusOne)] = value;
                }
            }
        }
        /// <summary>
        /// Interior increments from an interior force vector given sparsely as nF values Fint[j] at
        /// interior positions idx[j], so dU_int = K22^-1·F. Every interior entry is overwritten
        /// rather than added to; UpdateU_int accumulates them afterwards.
        /// </summary>
        public void ComputedU_intFromFint(double[] Fint, int[] idx, int nF)
        {
            Frame f = this;
            int NsectionMinusOne = (f.NSections - 1);

            double value;
            for (int i = 0; i < (6 * NsectionMinusOne); i++)
            {
                value = 0;
                for (int j = 0; j < (nF); j++)
                {
                    value = value + f.Status.K22Inv.Read(i, idx[j]) * Fint[j];
                }
                if (i < 2 * NsectionMinusOne)
                {

                    f.Status.dU_int_fless12[i] = value;
                }
                else if (i < 4 * NsectionMinusOne)
                {
                    f.Status.dU_int_fless13[i - (2 * NsectionMinusOne)] = value;

                }
                else if (i < (5 * NsectionMinusOne))
                {
                    f.Status.dU_int_ass[i - (4 * NsectionMinusOne)] = value;
                }
                else
                {
                    f.Status.dU_int_tors[i - (5 * NsectionMinusOne)] = value;
                }
            }
        }
        /// <summary>
        /// Adds the current interior increments to the totals, so it follows one of the
        /// ComputedU_int methods once per increment; calling it twice counts an increment twice.
        /// </summary>
        public void UpdateU_int()
        {
            Frame f = this;
            int NsectionMinusOne = (f.NSections - 1);
            for (int i = 0; i < 2 * (f.NSections - 1); i++)
            {
                f.Status.U_int_fless12[i] += f.Status.dU_int_fless12[i];
                f.Status.U_int_fless13[i] += f.Status.dU_int_fless13[i];
            }
            for (int i = 0; i < (f.NSections - 1); i++)
            {
                f.Status.U_int_ass[i] += f.Status.dU_int_ass[i];
                f.Status.U_int_tors[i] += f.Status.dU_int_tors[i];

            }
        }

        /// <summary>
        /// Adds val into column index·6 + 3 of K. i = 2 gives the diagonal entry of that column,
        /// and i = 0 and 1 give rows 6·NI + 8 and 6·NI + 9, the axial rows after the interfaces.
        /// </summary>
        private void UpdateKSlid(int i, int index, double val)
        {
            int k = (index * 6) + 3;
            int k1 = 0;
            if (i == 2)
            {
                k1 = (index * 6) + 3;

            }
            else if (i == 0)
            {
                k1 = (NI * 6) + 8;
            }
            else if (i == 1)
            {
                k1 = (NI * 6) + 8 + 1;
            }
            Status.K.Set(k1, k, Status.K.Read(k1, k) + val);
        }
        /// <summary>
        /// Builds the full interior stiffness in K22Inv, which is later inverted in place, with m =
        /// NSections - 1. The first plane takes K22_p2's first 2m rows and columns, the second
        /// plane K22_p3 and axial K22_ass; the torsion diagonal and its first-plane coupling come
        /// from K22_p2's last m rows and columns. Each interior point then adds two mirrored
        /// sliding couplings, so m = 2 and point 1 set (6, 11), (11, 6), (9, 3) and (3, 9).
        /// </summary>
        public void AssembleK22()
        {
            int i;
            int j;
            Frame f = this; 
            f.Status.K22Inv.SetZero(6 * (f.NSections - 1), 6 * (f.NSections - 1));
            int NsectionMinusOne = (f.NSections - 1);
            for (i = 0; i < 2 * NsectionMinusOne; i++)
            {
                for (j = 0; j < 2 * NsectionMinusOne; j++)
                {
                    f.Status.K22Inv.SetReal(i, j, f.Status.K22_p2.Read(i, j));
                }
            }
            for (i = 0; i < 2 * NsectionMinusOne; i++)
            {
                for (j = 0; j < 2 * NsectionMinusOne; j++)
                {
                    f.Status.K22Inv.SetReal(2 * NsectionMinusOne + i, 2 * NsectionMinusOne + j, f.Status.K22_p3.Read(i, j));
                }
            }

            for (i = 0; i < NsectionMinusOne; i++)
            {
                for (j = 0; j < NsectionMinusOne; j++)
                {
                    f.Status.K22Inv.SetReal(4 * NsectionMinusOne + i, 4 * NsectionMinusOne + j, f.Status.K22_ass.Read(i, j));
                }
            }

            for (i = 0; i < NsectionMinusOne; i++)
            {
                for (j = 0; j < NsectionMinusOne; j++)
                {
                    f.Status.K22Inv.SetReal(5 * NsectionMinusOne + i, 5 * NsectionMinusOne + j, f.Status.K22_p2.Read(2 * NsectionMinusOne + i, 2 * NsectionMinusOne + j));
                }
            }

            for (i = 0; i < 2 * NsectionMinusOne; i++)
            {
                for (j = 0; j < NsectionMinusOne; j++)
                {
                    f.Status.K22Inv.SetReal(i, 5 * NsectionMinusOne + j, f.Status.K22_p2.Read(i, 2 * NsectionMinusOne + j));
                    f.Status.K22Inv.SetReal(5 * NsectionMinusOne + j, i, f.Status.K22_p2.Read(i, 2 * NsectionMinusOne + j));
                }
            }

            for (i = 0; i < NsectionMinusOne; i++)
            {
                int isfless12;
                int isfless13;
                int iaxial;

                isfless12 = 2 * NsectionMinusOne + 2 * i;
                iaxial = 5 * NsectionMinusOne + i;
                f.Status.K22Inv.SetReal(isfless12, iaxial, f.Status.K22_SlidOpTor.Read(i, 0));
                f.Status.K22Inv.SetReal(iaxial, isfless12, f.Status.K22_SlidOpTor.Read(i, 0));

                isfless12 = 4 * NsectionMinusOne + i;
                isfless13 = 2 * i + 1;
                f.Status.K22Inv.SetReal(isfless12, isfless13, f.Status.K22_SlidFless12.Read(i, 0));
                f.Status.K22Inv.SetReal(isfless13, isfless12, f.Status.K22_SlidFless12.Read(i, 0));
            }
        }
        /// <summary>
        /// Condenses the interior unknowns into the 18 outer rows. After assembling and inverting
        /// K22, each upper-triangle entry K(i, j) with j ≥ i loses Σ K12(i, k)·K22^-1(k, q)·K12(j,
        /// q), giving K11 - K12·K22^-1·K21. It writes rows 0-17 of K directly, which needs K at
        /// least 18 square (NI ≥ 1); the lower triangle is not updated, and the work grows with
        /// 18²·M²/2 for M = 6·(NSections - 1).
        /// </summary>
        public void StaticCondensation(int index)
        {
            Frame f = this; 
            int M = 6 * (f.NSections - 1);
            double value;
            f.AssembleK22();
            f.InverseNew();
            for (int i = 0; i < 18; i++)
            {
                for (int j = i; j < 18; j++)
                {
                    value = 0;
                    for (int k = 0; k < M; k++)
                    {
                        for (int q = 0; q < M; q++)
                        {
                            value += f.ReadK12(i, k) * f.Status.K22Inv.Read(k, q) * f.ReadK12(j, q);
                        }
                    }
                    f.Status.K.Set(i, j, f.Status.K.Read(i, j) - value);
                }
            }
        }


        /// <summary>
        /// Without interacting frames, subtracts the element forces from the right-hand side: each
        /// F[i] times each afference factor goes to global row Read_Gdl - 1, and a given Gdl defers
        /// to the base class. With interacting frames nothing is added here.
        /// </summary>
        public override void GetResistingForce(LinearSystem A, int? Gdl = null)
        {
            if (NI == 0)
            {
                if (Gdl != null)
                    base.GetResistingForce(A, Gdl);
                else
                {
                    for (int i = 0; i < dimAffTot; i++)
                    {
                        for (int j = 0; j < this.Aff[i].N; j++)
                        {
                            A.Sumb(this.Aff[i].Read_Gdl(j) - 1, -this.Status.F[i] * this.Aff[i].Read_Alfa(j));
                        }
                    }
                }
            }

        }

        public virtual void GetResistingForceInteractingFrame(int i, Section.FrameSection fs, ref double[] F, ref double[] Fint)
        {

        }
        /// <summary>
        /// Replaces K22Inv by its inverse one column at a time. A is a copy factored by LUSafe, and
        /// the matrix it returns is applied to each unit vector. A forward solve with A's strict
        /// lower part plus a unit diagonal, then a backward solve with its upper part, gives column
        /// c of the inverse. AssembleK22 must have filled K22Inv beforehand, as StaticCondensation
        /// does.
        /// </summary>
        public void InverseNew()
        {
            double[] B = new double[Status.K22Inv.RowCount];
            UtilityLibrary.CSML.Matrix A = Status.K22Inv.Clone();
            UtilityLibrary.CSML.Matrix columnVector = new UtilityLibrary.CSML.Matrix(Status.K22Inv.RowCount, 1);
            int n = A.RowCount;

            for (int i = 0; i < Status.K22Inv.RowCount; i++)
            {
                for (int j = 0; j < Status.K22Inv.RowCount; j++)
                {
                    A.Set(i, j, Status.K22Inv.Read(i, j));
                }
            }
            var U = A.LUSafe();

            for (int c = 0; c < Status.K22Inv.RowCount; c++)
            {
                for (int r = 0; r < Status.K22Inv.RowCount; r++)
                {
                    if (r == c)
                        B[r] = 1;
                    else
                        B[r] = 0;
                    columnVector.Set(r, 0, B[r]);
                }
                columnVector = U * columnVector;
                UtilityLibrary.CSML.Matrix L = A.ExtractLowerTrapeze() - UtilityLibrary.CSML.Matrix.Diag(A.DiagVector()) + UtilityLibrary.CSML.Matrix.Identity(n);
                L.ForwardInsertion(columnVector);
                UtilityLibrary.CSML.Matrix R = A.ExtractUpperTrapeze();
                R.BackwardInsertion(columnVector);
                for (int r = 0; r < Status.K22Inv.RowCount; r++)
                    Status.K22Inv.Set(r, c, columnVector.Read(r, 0));
            }

        }

        #endregion

        #region Metodi di Stato

        /// <summary>
        /// Rende definitivo lo stato corrente come stato valido
        /// </summary>
        public void Commit()
        {
            // Copies each trial beta to its committed array in all four directions, then commits
            // the FrameState. Only _TbetaX is checked for null, so the T and C arrays must be
            // allocated together with equal length, as InitDiscontinuityParameters does.
            if (_TbetaX != null)
            {
                for (int i = 0; i < _TbetaX.Length; i++)
                {
                    _CbetaX[i] = _TbetaX[i];
                    _CbetaY[i] = _TbetaY[i];
                    _CbetaZ[i] = _TbetaZ[i];
                    _CbetaT[i] = _TbetaT[i];
                }
            }

            Status.Commit();
        }

        /// <summary>
        /// Rende lo stato corrente coincidente a quello iniziale
        /// </summary>
        public void revertToStart()
        {
            // Zeros all trial and committed betas, recomputes beta*, which comes out all zero in
            // every branch of ComputeBetaStar, and resets the FrameState.
            if (_TbetaX != null)
            {
                for (int i = 0; i < _TbetaX.Length; i++)
                {
                    _TbetaX[i] = 0;
                    _TbetaY[i] = 0;
                    _TbetaZ[i] = 0;
                    _TbetaT[i] = 0;
                    _CbetaX[i] = 0;
                    _CbetaY[i] = 0;
                    _CbetaZ[i] = 0;
                    _CbetaT[i] = 0;
                }
                this.UpdateBetaStar();
            }

            Status.revertToStart();
        }

        /// <summary>
        /// Rende lo stato corrente coincidente all'ultimo stato definitivo
        /// </summary>
        public void RevertToLastCommit()
        {
            // Euler-Bernoulli and Heinsenberg frames keep their trial betas and only revert the
            // FrameState. Timoshenko, Reddy-Bickford and Zapata frames first copy the committed
            // betas back and recompute beta*. Any other theory returns before the FrameState is
            // touched.
            switch (BeamTheory)
            {
                case TypeBeamEnum.Euler_Bernoulli_Beam:
                case TypeBeamEnum.Heinsenberg_Beam:
                    break;
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Zapata_Beam:
                case TypeBeamEnum.Timoshenko_Beam:
                    if (_TbetaX != null)
                    {
                        for (int i = 0; i < _TbetaX.Length; i++)
                        {
                            _TbetaX[i] = _CbetaX[i];
                            _TbetaY[i] = _CbetaY[i];
                            _TbetaZ[i] = _CbetaZ[i];
                            _TbetaT[i] = _CbetaT[i];
                        }
                        this.UpdateBetaStar();
                    }
                    break;
                default:
                    return;
            }
            Status.revertToLastCommit();
        }
        public IntegrationMethodEnum GetIntegrationMethod()
        {
            return _IntegrationMethod;
        }
        /// <summary>
        /// Per-theory method: Newton-Cotes for Timoshenko, Reddy-Bickford and Zapata, Gauss for
        /// every other value; it neither reads nor sets _IntegrationMethod.
        /// </summary>
        public static IntegrationMethodEnum GetIntegrationMethod(TypeBeamEnum beamTheory)
        {
            if ((beamTheory == TypeBeamEnum.Timoshenko_Beam) || (beamTheory == TypeBeamEnum.Reddy__Bickford_Beam) || (beamTheory == TypeBeamEnum.Zapata_Beam))
            {
                return IntegrationMethodEnum.NewtonCotes;
            }
            return IntegrationMethodEnum.Gauss;
        }
        /// <summary>
        /// Allocates fresh zeroed trial, committed and beta* arrays and xi_beta, one entry per
        /// section, discarding earlier values, then places the discontinuity abscissae. NSections
        /// and BeamTheory must be set first, and the shape functions and Commit expect these
        /// arrays.
        /// </summary>
        public void InitDiscontinuityParameters()
        {
            CbetaX = new double[NSections];
            CbetaY = new double[NSections];
            CbetaZ = new double[NSections];
            CbetaT = new double[NSections];
            TbetaX = new double[NSections];
            TbetaY = new double[NSections];
            TbetaZ = new double[NSections];
            TbetaT = new double[NSections];
            Xi_beta = new double[NSections];
            _BetaStarY = new double[NSections];
            _BetaStarZ = new double[NSections];
            _BetaStarX = new double[NSections];
            _BetaStarT = new double[NSections];

            // Uses the frame's stored method, not the static per-theory one.
            var imType = GetIntegrationMethod();
            // Theories not listed below leave every abscissa at 0.
            switch (BeamTheory)
            {
                case TypeBeamEnum.Euler_Bernoulli_Beam:
                case TypeBeamEnum.Heinsenberg_Beam:
                    {
                        // Euler-Bernoulli and Heinsenberg abscissae come from
                        // GetAbscissaDiscontinuity for section i of NSections on a unit length.
                        for (int i = 0; i < NSections; i++)
                            Xi_beta[i] = UtilityLibrary.Matematics.Operations.GetAbscissaDiscontinuity(imType, i, NSections, 1);
                    }
                    break;
                case TypeBeamEnum.Reddy__Bickford_Beam:
                case TypeBeamEnum.Zapata_Beam:
                case TypeBeamEnum.Timoshenko_Beam:
                    {
                        // Timoshenko-type frames get evenly spaced abscissae from 0, the array's
                        // default first entry, to 1, so NSections = 5 gives 0, 0.25, 0.5, 0.75, 1.
                        // The step is a float, so spacings not exact in binary carry float
                        // rounding into the running sums.
                        if (NSections == 2)
                        {
                            Xi_beta[0] = 0;
                            Xi_beta[1] = 1;
                        }
                        else
                        {
                            float inc_xi = 1.0f / (NSections - 1);
                            for (int i = 1; i < NSections; i++)
                            {
                                Xi_beta[i] = Xi_beta[i - 1] + inc_xi;
                            }
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Restituisce la rigidezza corrente della linea d'asse del frame
        /// </summary>
        /// <param name="i">pedice</param>
        /// <returns>Rigidezza corrente della linea d'asse del frame  i=0 flettente parallelo a Z,  i=1 flettente parallelo a Y,  i=2 assiale,  i=3 torsionale</returns>
        private double GetEI(int i)
        {
            // Returns b·h^3/12 for fixed sizes: 20 by 30 for i = 0 and 1 (45000) and 20 by 40 for
            // i = 2 and 3 (about 106667); any other i gives 0.
            switch (i)
            {
                case 0:
                case 1:
                    return GetEI(20, 30);
                case 2:
                case 3:
                    return GetEI(20, 40);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Restituisce la rigidezza corrente della linea d'asse del frame
        /// </summary>
        /// <param name="b">base</param>
        /// <param name="h">altezza</param>
        /// <returns>Rigidezza corrente della linea d'asse del frame</returns>
        private double GetEI(double b, double h)
        {
            return b * h * h * h / 12.0;
        }

        /// <summary>
        /// Calcola le costanti delle funzioni spline
        /// </summary>
        /// <param name="beta">vettore dei valori delle frazioni di discontinuità</param>
        /// <param name="xbeta">vettore delle ascisse delle frazioni di discontinuità</param>
        /// <param name="beta_star">vettore delle costanti in output</param>
        /// <param name="xbeta_pos">vettore delle ascisse delle funzioni spline</param>
        private void CostantiBeta(double[] beta, double[] xbeta, out double[] beta_star, out double[] xbeta_pos)
        {
            // Same beta* differences as the Euler-Bernoulli branch of ComputeBetaStar, so [0.5,
            // 0.75] gives [1, 2]; xbeta_pos only gets -1 in its first entry.
            beta_star = new double[beta.Length];
            xbeta_pos = new double[beta.Length];
            xbeta_pos[0] = -1;
            int n = beta.Length;
            if (n > 0)
            {
                beta_star[n - 1] = 0;
                for (int i = 0; i < n; i++)
                {
                    if (i == 0)
                    {
                        beta_star[i] = beta[i] / (1 - beta[i]);
                    }
                    else
                    {
                        beta_star[i] = beta[i] / (1 - beta[i]) - beta[i - 1] / (1 - beta[i - 1]);

                    }
                }
            }
            else
                beta_star = null;
        }
        /// <summary>
        /// Calcola il valore corrispondente al punto x del momento in un tratto e.c.
        /// </summary>
        /// <param name="x">punto</param>
        /// <param name="u1">spost inizio</param>
        /// <param name="fi1">rotaz inizio</param>
        /// <param name="u2">spost fine</param>
        /// <param name="fi2">rotaz fine</param>
        /// <param name="betaStar">vettore delle costanti B*</param>
        /// <param name="q1">carico iniziale</param>
        /// <param name="q2">carico finale</param>
        /// <returns>valore corrispondente</returns>
        public double ComputeM(double x, double u1, double fi1, double u2, double fi2, double[] betaStar, double q1, double q2)
        {
            // Moment at x along a segment from its end values. c and d are the f3 and f4
            // coefficients from ComputeCoeff, with the displacements passed divided by L; the
            // moment is -(2c + 6d·y) minus the load integral p(2) at y = x / L.
            double y = x / L;
            double c = ComputeCoeff(3, u1 / L, fi1, u2 / L, fi2, betaStar, q1, q2);
            double d = ComputeCoeff(4, u1 / L, fi1, u2 / L, fi2, betaStar, q1, q2);

            return -2 * c - 6 * d * y - this.p(2, y, q1, q2);
        }
        /// <summary>
        /// Calcola il valore corrispondente al punto x del taglio in un tratto e.c.
        /// </summary>
        /// <param name="x">punto</param>
        /// <param name="u1">spost inizio</param>
        /// <param name="fi1">rotaz inizio</param>
        /// <param name="u2">spost fine</param>
        /// <param name="fi2">rotaz fine</param>
        /// <param name="betaStar">vettore delle costanti B*</param>
        /// <param name="q1">carico iniziale</param>
        /// <param name="q2">carico finale</param>
        /// <returns>valore corrispondente</returns>
        public double ComputeV(double x, double u1, double fi1, double u2, double fi2, double[] betaStar, double q1, double q2)
        {
            // Shear at x: 6d minus the load integral p(1) at y; only the f4 coefficient enters.
            double y = x / L;
            double d = ComputeCoeff(4, (u1 / L), fi1, (u2 / L), fi2, betaStar, q1, q2);

            return 6 * d - this.p(1, y, q1, q2);
        }
        /// <summary>
        /// Calcola il coefficiente n-esimo dello spostamento in un tratto e.c.
        /// </summary>
        /// <param name="n">indice del coefficiente</param>
        /// <param name="u1">spost inizio</param>
        /// <param name="fi1">rotaz inizio</param>
        /// <param name="u2">spost fine</param>
        /// <param name="fi2">rotaz fine</param>
        /// <param name="betaStar">vettore delle costanti B*</param>
        /// <param name="q1">carico iniziale</param>
        /// <param name="q2">carico finale</param>
        /// <returns>valore corrispondente</returns>
        public double ComputeCoeff(int n, double u1, double fi1, double u2, double fi2, double[] betaStar, double q1, double q2)
        {
            // Coefficients of the segment deflection in the f1-f4 basis. n = 1 and 2 return the
            // start displacement and rotation as given. n = 3 and 4 solve the two end conditions
            // at xi = 1 by Cramer's rule with the determinant f3(1)·f4'(1) - f4(1)·f3'(1),
            // including the load term f5. Other n return 0.
            double value = 0;

            double f1_0 = f1_SDB(0, 1, betaStar);
            double f2_0 = f2_SDB(0, 1, betaStar);
            double f3_0 = f3_SDB(0, 1, betaStar);
            double f4_0 = f4_SDB(0, 1, betaStar);
            double f5_0 = f5_SDB(0, 1, betaStar, q1, q2);

            double f1_1 = f1_SDB(1, 1, betaStar);
            double f2_1 = f2_SDB(1, 1, betaStar);
            double f3_1 = f3_SDB(1, 1, betaStar);
            double f4_1 = f4_SDB(1, 1, betaStar);
            double f5_1 = f5_SDB(1, 1, betaStar, q1, q2);

            switch (n)
            {
                case 1:
                    value = u1;
                    break;
                case 2:
                    value = fi1;
                    break;
                case 3:
                    value = (-f1_0 * f4_1 * u1 - (f2_0 * f4_1 - f4_0 * f2_1) * fi1 + f4_1 * u2 - f4_0 * fi2 - f4_1 * f5_0 + f4_0 * f5_1) / (f3_0 * f4_1 - f4_0 * f3_1);
                    break;
                case 4:
                    value = (f1_0 * f3_1 * u1 + (f2_0 * f3_1 - f3_0 * f2_1) * fi1 - f3_1 * u2 + f3_0 * fi2 + f3_1 * f5_0 - f3_0 * f5_1) / (f3_0 * f4_1 - f4_0 * f3_1);
                    break;
            }
            return value;
        }
        /// <summary>
        /// Inizializza le chiavi delle sezioni e il vettore Pn per il solutore
        /// </summary>
        public void InitForSolver()
        {
            // SectionKeys gets NSections zeros and Pn gets NSections + 1 entries; the extra entry
            // is the one qp_1_SDB and qp_2_SDB read at index NSections.
            SectionKeys = new List<int>(Enumerable.Repeat(0, NSections));
            Pn = new double[NSections + 1];
        }
        /// <summary>
        /// beta* of the DOF's direction at the given section times L, so beta* = 0.25 with L = 4
        /// gives 1. For a DOF outside 0-11, getBetaStar returns null.
        /// </summary>
        public double GetLambda(int dof, int idSection)
        {
            return getBetaStar(dof)[idSection] * L;
        }

        /// <summary>
        /// Direction variant; any direction other than X, Y and Z gives beta* 0 and so 0.
        /// </summary>
        public double GetLambda(DirectionEnum dir, int idSection)
        {
            return GetBetaStar(dir, idSection) * L;
        }
        /// <summary>
        /// Reads one entry of the live beta* array; torsion has no DirectionEnum case here, so it
        /// falls to the 0 result.
        /// </summary>
        public double GetBetaStar(DirectionEnum dir, int idSection)
        {
            switch (dir)
            {
                case DirectionEnum.X:
                    return _BetaStarX[idSection];
                case DirectionEnum.Y:
                    return _BetaStarY[idSection];
                case DirectionEnum.Z:
                    return _BetaStarZ[idSection];
                default:
                    break;
            }
            return 0;
        }
        /// <summary>
        /// Restituisce la direzione associata a dof
        /// </summary>
        /// <param name="dof">direzione di scostamento</param>
        /// <returns>direzione in numero</returns>
        public int getDirection(int dof)
        {
            // DOFs 0-3 map to 2, 4-7 to 1, 8-9 to 0 and 10-11 to 3, the strain rows of ReadB;
            // anything else gives -1.
            int i = -1;
            switch (dof)
            {
                case 0:
                    i = 2;
                    break;
                case 1:
                    i = 2;
                    break;
                case 2:
                    i = 2;
                    break;
                case 3:
                    i = 2;
                    break;
                case 4:
                    i = 1;
                    break;
                case 5:
                    i = 1;
                    break;
                case 6:
                    i = 1;
                    break;
                case 7:
                    i = 1;
                    break;
                case 8:
                    i = 0;
                    break;
                case 9:
                    i = 0;
                    break;
                case 10:
                    i = 3;
                    break;
                case 11:
                    i = 3;
                    break;
            }
            return i;
        }
        /// <summary>
        /// Restituisce la modo assoiato a dof
        /// </summary>
        /// <param name="dof">direzione di scostamento</param>
        /// <returns>modo in numero</returns>
        public int getModo(int dof)
        {
            // Bending DOFs cycle through modes 1-4 in each plane (displacement, rotation,
            // displacement, rotation). Axial and torsion DOFs use 11 at node 1 and 12 at node 2,
            // the ComputeN indices of the axial shapes; other values give 0.
            int i = 0;
            switch (dof)
            {
                case 0:
                    i = 1;
                    break;
                case 1:
                    i = 2;
                    break;
                case 2:
                    i = 3;
                    break;
                case 3:
                    i = 4;
                    break;
                case 4:
                    i = 1;
                    break;
                case 5:
                    i = 2;
                    break;
                case 6:
                    i = 3;
                    break;
                case 7:
                    i = 4;
                    break;
                case 8:
                    i = 11;
                    break;
                case 9:
                    i = 12;
                    break;
                case 10:
                    i = 11;
                    break;
                case 11:
                    i = 12;
                    break;
            }
            return i;
        }
        /// <summary>
        /// Restituisce lo vettore dei beta* associato a dof
        /// </summary>
        /// <param name="dof">direzione di scostamento</param>
        /// <returns>vettore beta*</returns>
        public double[] getBetaStar(int dof)
        {
            // Returns the live beta* array of the DOF's direction: Z for 0-3, Y for 4-7, X for 8-9
            // and T for 10-11, null otherwise.
            double[] betastar = null;
            switch (dof)
            {
                case 0:
                    betastar = _BetaStarZ;
                    break;
                case 1:
                    betastar = _BetaStarZ;
                    break;
                case 2:
                    betastar = _BetaStarZ;
                    break;
                case 3:
                    betastar = _BetaStarZ;
                    break;
                case 4:
                    betastar = _BetaStarY;
                    break;
                case 5:
                    betastar = _BetaStarY;
                    break;
                case 6:
                    betastar = _BetaStarY;
                    break;
                case 7:
                    betastar = _BetaStarY;
                    break;
                case 8:
                    betastar = _BetaStarX;
                    break;
                case 9:
                    betastar = _BetaStarX;
                    break;
                case 10:
                    betastar = _BetaStarT;
                    break;
                case 11:
                    betastar = _BetaStarT;
                    break;
            }
            return betastar;
        }
        /// <summary>
        /// Assembla la matrice di rigidezza dell'elemento finito
        /// </summary>
        /// <param name="LS">Punta al sistema di equazioni</param>
        public override void AssembleK(LinearSystem LS)
        {
            // Adds the element stiffness to the global system in three passes: the 12 by 12
            // element block stored after the 6·NI interface rows, each interface's 6 by 6 block,
            // and the interface-element coupling. Every term is multiplied by its two afference
            // factors and added at global indices Read_Gdl - 1. The first two passes visit only
            // the upper triangle (j ≥ i) and flag diagonal terms to SumK.
            Collections cc = Model.GetIstance().Collections;
            Frame f = this;
            MatrixManager.MatrixBase Kf = f.Status.K;
            // One InterfaceMF per interacting frame; the loops index it for i < NI, matching the
            // 6·i rows of K, so it must hold at least NI entries.
            InterfaceMF[] iMFs = ModelManagement.ComputationalElementsOperations.InterfaceMFOperations.GetArrayOfInterfaceMF(cc, f);
            int d1;
            int d2;
            int i1;
            int i2;
            double val;
            LinearSystem lsLock;
            bool lockTaken;
            for (int i = 0; i < dimAffTot; i++)
            {
                for (int j = i; j < dimAffTot; j++)
                {
                    d1 = 0;
                    while (d1 < f.Aff[i].N)
                    {
                        d2 = 0;
                        while (d2 < f.Aff[j].N)
                        {
                            i1 = f.Aff[i].Read_Gdl(d1) - 1;
                            i2 = f.Aff[j].Read_Gdl(d2) - 1;
                            // Reading at i + 6·NI skips the interface rows; with NI = 0 this is
                            // the plain 12 by 12 block.
                            val = Kf.Read(i + (6 * f.NI), j + (6 * f.NI)) * f.Aff[i].Read_Alfa(d1) * f.Aff[j].Read_Alfa(d2);
                            lsLock = LS;
                            lockTaken = false;
                            try
                            {
                                // Each SumK runs inside a Monitor lock on LS, so elements
                                // assembled on parallel threads cannot interleave their additions
                                // to the same system, and the finally block releases the lock even
                                // if SumK throws.
                                System.Threading.Monitor.Enter(lsLock, ref lockTaken);
                                LS.SumK(i1, i2, val, (i == j));
                            }
                            finally
                            {
                                if (lockTaken) System.Threading.Monitor.Exit(lsLock);
                            }
                            d2++;
                        }
                        d1++;
                    }
                }
            }
            for (int i = 0; i < f.NI; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    for (int k = j; k < 6; k++)
                    {
                        d1 = 0;

                        while (d1 < iMFs[i].Aff[j].N)
                        {
                            d2 = 0;
                            while (d2 < iMFs[i].Aff[k].N)
                            {
                                i1 = iMFs[i].Aff[j].Read_Gdl(d1) - 1;
                                i2 = iMFs[i].Aff[k].Read_Gdl(d2) - 1;
                                // Interface i occupies rows and columns 6i to 6i + 5 of K.
                                val = Kf.Read(j + (6 * i), k + (6 * i)) * iMFs[i].Aff[j].Read_Alfa(d1) * iMFs[i].Aff[k].Read_Alfa(d2);
                                lsLock = LS;
                                lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lsLock, ref lockTaken);
                                    LS.SumK(i1, i2, val, (j == k));
                                }
                                finally
                                {
                                    if (lockTaken) System.Threading.Monitor.Exit(lsLock);
                                }
                                d2++;
                            }
                            d1++;
                        }
                    }
                }
            }
            for (int i = 0; i < f.NI; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    for (int k = 0; k < dimAffTot; k++)
                    {
                        d1 = 0;
                        while (d1 < iMFs[i].Aff[j].N)
                        {
                            d2 = 0;
                            while (d2 < f.Aff[k].N)
                            {
                                i1 = iMFs[i].Aff[j].Read_Gdl(d1) - 1;
                                i2 = f.Aff[k].Read_Gdl(d2) - 1;
                                // Coupling terms come from the rows of interface i and the columns
                                // of the element block; all twelve element columns are visited and
                                // each term is passed with the diagonal flag false.
                                val = Kf.Read(j + (i * 6), k + (f.NI * 6)) * iMFs[i].Aff[j].Read_Alfa(d1) * f.Aff[k].Read_Alfa(d2);
                                lsLock = LS;
                                lockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lsLock, ref lockTaken);
                                    LS.SumK(i1, i2, val, false);
                                }
                                finally
                                {
                                    if (lockTaken) System.Threading.Monitor.Exit(lsLock);
                                }
                                d2++;
                            }
                            d1++;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
