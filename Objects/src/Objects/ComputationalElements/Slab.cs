/*
 * Defines a four-node slab element used both by the structural solve and by the 3D view. Init
 * builds a fresh state, the area and reference point G, and the elastic matrix. ComputeAff then
 * links the slab's 2 + 2-per-NodeC condensed unknowns (ten for four NodeCs) to global unknowns.
 * ComputeK splits the slab into six-node triangles around a hub and condenses out their midside
 * nodes, and AssembleK, GetResistingForce and UpdateDomain move data between that matrix and the
 * linear system through the afference rows. The other members turn area, line, point and
 * self-weight templates into load elements, draw the slab flat, extruded or ribbed, pick and snap
 * it, and keep NodeCs, parents and selections consistent when slabs are added, copied or deleted.
 * Node points, templates and NodeCs are read from the shared Model instance, so the section
 * template and NodeCs must exist before Init, ComputeAff and ComputeK run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Threading.Tasks;
//
using EventLoggerAndDebug;
using TeltaZo;
using UtilityLibrary.Tipi;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using ModelManagement;
using MatrixManager;
using ExcelLibrary.Excel;
using DBManagement;
using CommonObjectManagement;
//XNA e Drawing
using XNALibrary.UIDeviceControl;
using XNALibrary.Geometry;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Matrix = UtilityLibrary.CSML.Matrix;
using Model = ModelLibrary.Model;
//
using static ModelManagement.ModelOperations;
//
using ModelLibrary;
//
using Objects.ElementStates;
using Objects.Object;
using Objects.Loads;
using Objects.Analyses;
using Objects.Section;
using Objects.Material;
using Objects.Others;
using Objects.Template;

namespace Objects.ComputationalElements
{
    /// <summary>
    /// The slab's persisted data is split between properties marked SavedToDb, which include the
    /// separate node-key tables, and those marked Serialize or SerializeList, including the private
    /// list wrappers at the end of the class that convert the arrays.
    /// </summary>
    [Serializable]
    public class Slab : ComputationalElement
    {

        #region Constants
        /// <summary>
        /// Alpha tag, for grouping the alpha coefficients in the GUI
        /// </summary>
        private const string alphaTag = "Alpha";
        /// <summary>
        /// Node tag, for grouping node keys in the GUI
        /// </summary>
        private const string nodeTag = "Node";
        #endregion

        #region Private Fields
        /// <summary>
        /// Key of the element that generated this slab. Together with _parentTypeElement it is
        /// shown as ParentElement, and Delete uses it to remove this slab from that element's slab
        /// list. DoCopy sets it to -1 on copies.
        /// </summary>
        private int _parentKey;
        private int _sectionKey;
        /// <summary>
        /// ElementTypeEnum.None marks a slab that no other element generated. IsVisible in the
        /// geometric view, ray picking with NotGenerated, and FindSnap outside computational mode
        /// only consider such slabs.
        /// </summary>
        private ElementTypeEnum _parentTypeElement;

        /// <summary>
        /// The geometry nodes in boundary order. Each entry and the next one, with the last
        /// wrapping to the first, form the edges checked by SetGeometry, drawn as side faces and
        /// searched for restraints.
        /// </summary>
        private int[] _nodeKeys;//the node matrix indexes should be considered local.
        /// <summary>
        /// Computational nodes paired by index with _nodeKeys: AddInCollection fills entry i from
        /// node i, and DisplacementsCurrent and ComputeAff rely on that pairing. Its length n fixes
        /// the condensed size 2 + 2n used by ComputeK, ComputeAff and GetDimAff.
        /// </summary>
        private int[] _nodeCKeys;//the node matrix indexes should be considered local.
        /// <summary>
        /// One edge record per NodeC, created by AddInCollection with Alpha 0.
        /// RefreshAttributeProperty rescales the Alpha values so that they sum to 1, or sets all of
        /// them to 0 when they sum to 0.
        /// </summary>
        private SlabEdge[] _SlabEdges;
        private int _loadTemplateAreaKey;

        /// <summary>
        /// Selects the rib shape used by the extruded drawing in DrawBradeviaSlab and the text
        /// label returned by GetCrossSection.
        /// </summary>
        private SlabCrossSectionEnum _CrossSection;
        private SlabBradeviaTypeEnum _BradeviaType;
        #endregion

        public override bool isMacroElement
        {
            get { return false; }
        }

        /// <summary>
        /// State
        /// </summary>
        public override BaseObjectStateDBclass state { get => _status; }

        //
        public string GroupNameBradevia { get; set; }

        //
        [Browsable(false)]
        public float Qx { get; set; }
        /// <summary>
        /// Qx, Qy and Qz accumulate the local-axis components of the distributed loads applied by
        /// ComputeStaticLoad. Every call adds to them, and no member of this class resets them.
        /// </summary>
        [Browsable(false)]
        public double Qy { get; set; }
        [Browsable(false)]
        public double Qz { get; set; }
        #region private methods: get/set
        /// <summary>
        /// Resolves the dynamic property names built by RefreshAttributeProperty. Names containing
        /// "Alpha" are read from the edge list, names containing "Node" from the node keys, and
        /// anything else yields null. "Alpha" is tested first, so a name containing both is treated
        /// as an alpha.
        /// </summary>
        public override object GetValue(string Name)
        {
            object response = null;
            if (Name.Contains(alphaTag)){
                response = getAlpha(Name);
            }
            else if (Name.Contains(nodeTag)){
                response = getNodeKey(Name);
            }
            return response;
        }
        /// <summary>
        /// Only alpha properties are writable; a write to a Node property, or to any other name, is
        /// ignored. Convert.ToSingle throws if Value cannot be turned into a float.
        /// </summary>
        public override void SetValue(string Name, object Value)
        {
            if (Name.Contains(alphaTag)){
                setAlpha(Name, Convert.ToSingle(Value));
            }
        }
        /// <summary>
        /// Rebuilds the property-grid entries. It hides the solver-specific options unless the
        /// internal solver is active, then recreates one read-only Node property per node key and
        /// one Alpha property per edge, normalising the alphas on the way. The base refresh only
        /// runs when raisesTheEvent is true; the hiding and the rebuild happen either way.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            // When Software.Solver is not InternalUmfpack, the cross-section type, the bradevia
            // type and the three Gauss counts are hidden. This method has no branch that makes
            // them browsable again.
            if (UtilityLibrary.Software.Solver != SolverEnum.InternalUmfpack)
            {
                SetBrowsableAttribute("CrossSection", false);
                SetBrowsableAttribute("BradeviaType", false);
                SetBrowsableAttribute("GaussX", false);
                SetBrowsableAttribute("GaussY", false);
                SetBrowsableAttribute("GaussZ", false);
            }

            // All dynamic properties are dropped first, so repeated refreshes do not duplicate the
            // Node or Alpha entries.
            ClearDynamicProperty();
            //Node keys
            if (_nodeKeys != null){
                int numNodeB = _nodeKeys.Length;
                string propname;
                string nodetag = "Tag identifier of node";

                // Properties are numbered from 1, giving Node1 to Node4 for a four-node slab;
                // getNodeKey maps the number back to index number - 1.
                for (int i = 0; i < numNodeB; i++){
                    propname = nodeTag + (i + 1).ToString();
                    AddDynamicProperty(propname, typeof(int),
                        new Attribute[] {
                            new BrowsableAttribute(true),
                            new ReadOnlyAttribute(true),
                            new DisplayNameAttribute(propname),
                            new DescriptionAttribute(nodetag + " " + (i + 1).ToString()),
                            new StyleAttribute(i + 1, ElementTypeEnum.Node),
                            new CategoryAttribute("Geometry")});
                }
            }
            //Alpha coefficients:
            if (_SlabEdges != null){
                int numEdges = _SlabEdges.Length;
                string propname;
                string alphatag = "Set the value of the Alpha coefficient for the edge ";
                float SumAlpha = 0;

                // The alphas are normalised so that they sum to 1: edges holding 1, 1 and 2 become
                // 0.25, 0.25 and 0.5. When the sum is exactly zero, every alpha is set to zero;
                // this is the state AddInCollection creates, and values such as 1 and -1 also end
                // up at zero. A second refresh leaves already normalised values unchanged, apart
                // from rounding.
                for (int i = 0; i < numEdges; i++){
                    SumAlpha += _SlabEdges[i].Alpha;
                }
                for (int i = 0; i < numEdges; i++){
                    //
                    if (SumAlpha != 0)
                        _SlabEdges[i].Alpha /= SumAlpha;
                    else
                        _SlabEdges[i].Alpha = SumAlpha;
                }
                // Each alpha becomes a dimensionless float property under "Advanced", named
                // Alpha1, Alpha2 and so on; its value flows through GetValue and SetValue.
                for (int i = 0; i < numEdges; i++){
                    propname = alphaTag + (i + 1).ToString();
                    AddDynamicProperty(propname, typeof(float),
                        new Attribute[] {
                            new BrowsableAttribute(true),
                            new DisplayNameAttribute(propname),
                            new DescriptionAttribute(alphatag + " " + (i + 1).ToString()),
                            new DimensionAttribute(DimensionalFigureEnum.Pure),
                            new StyleAttribute(i + 1, ElementTypeEnum.None),
                            new CategoryAttribute("Advanced")});
                }
            }
            if (raisesTheEvent)
                base.RefreshAttributeProperty(raisesTheEvent);
        }
        #endregion
        #region Public Read-Write Fields

        /// <summary>
        /// Stored in its own table keyed by slab. The setter replaces the array reference, and the
        /// getter hands out the live array.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SlabNodeKeys")]
        [IndexDb(true)]
        [Name("NodeKeys")]
        public int[] NodeKeys
        {
            get { return _nodeKeys; }
            set { _nodeKeys = value; }
        }
        [Browsable(false)]
        [SavedToDb("dbo.SlabNodeCKeys")]
        [IndexDb(true)]
        [Name("NodeCKeys")]
        public int[] NodeCKeys
        {
            get { return _nodeCKeys; }
            set { _nodeCKeys = value; }
        }
        [Browsable(false)]
        [SavedToDb("dbo.SlabNodeCKeys")]
        [IndexDb(true)]
        [Name("SlabEdges")]
        public SlabEdge[] SlabEdges
        {
            get { return _SlabEdges; }
            set { _SlabEdges = value; }
        }

        #endregion Public Read-Write Fields

        // get alpha coefficient in function of the alpha tag
        private float getAlpha(string methodName)
        {
            // Remove(0, 5) strips the five characters of "Alpha", so "Alpha3" gives 3 and edge
            // index 2. An index at or past the end returns 0 instead of throwing. A non-numeric
            // suffix makes Convert.ToInt32 throw.
            int edgeIndex = Convert.ToInt32(methodName.Remove(0, 5)) - 1;
            if (edgeIndex < _SlabEdges.Length)
                return _SlabEdges[edgeIndex].Alpha;
            return 0.0f;
        }
        // set the alpha tag in function of the alpha coefficient
        private void setAlpha(string methodName, float value)
        {
            // Parses the name in the same way as getAlpha; an index beyond the edge list is
            // ignored. The value is stored as given and is only renormalised at the next
            // RefreshAttributeProperty.
            int edgeIndex = Convert.ToInt32(methodName.Remove(0, 5)) - 1;
            if (edgeIndex < _SlabEdges.Length)
                _SlabEdges[edgeIndex].Alpha = value;
        }

        // get node key
        private int getNodeKey(string methodName)
        {
            // "Node" is four characters, so "Node2" maps to index 1 and returns the second node
            // key. An out-of-range index returns 0.
            int nodeIndex = Convert.ToInt32(methodName.Remove(0, 4)) - 1;
            if (nodeIndex < _nodeKeys.Length)
                return _nodeKeys[nodeIndex];
            return 0;
        }
        #region Public Properties Attriubutes
        #region Column

        /// <summary>
        /// The section key of slab.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Section")]
        [Description("Section of the slab")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.SlabCompositeSection, false)]
        [SavedToDb("dbo.Slab")]
        [Serialize]
        public int SectionKey
        {
            get { return _sectionKey; }
            set
            {
                // Changing the section changes the drawn thickness and rib, so every assignment
                // requests a redraw, including the one in the parameterised constructor.
                _sectionKey = value;
                OnRedraw();
            }
        }
        /// <summary>
        /// Gets or sets the cross section type of the element.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Type")]
        [Description("Finite Element type")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Slab")]
        [Serialize]
        public SlabCrossSectionEnum CrossSection
        {
            get { return _CrossSection; }
            set
            {
                // The rib shape only affects the extruded drawing, which is refreshed through
                // OnRedraw.
                _CrossSection = value;
                OnRedraw();
            }
        }
        /// <summary>
        /// Maps the rib shape to its text label. Any value not listed falls back to "cover", the
        /// same as cover itself.
        /// </summary>
        public string GetCrossSection()
        {
            switch (_CrossSection)
            {
                case SlabCrossSectionEnum.cover:
                    return "cover";
                case SlabCrossSectionEnum.left:
                    return "left.edge.rib";
                case SlabCrossSectionEnum.central:
                    return "central.rib";
                case SlabCrossSectionEnum.right:
                    return "right.edge.rib";
                default:
                    return "cover";
            }
        }
        /// <summary>
        /// Gets or sets the finite element type of the element.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Type")]
        [Description("Finite Element type")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Slab")]
        [Serialize]
        public SlabBradeviaTypeEnum BradeviaType
        {
            get; set;
        }
        [Category("Advanced")]
        [DisplayName("GaussX")]
        [Description("Number of Gauss points in X-direction")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.IntegerPositive)]
        [SavedToDb("dbo.Slab")]
        [Serialize]
        public int GaussX
        {
            // Backed by _GaussX, default 2. The Validation attribute restricts grid input to
            // positive integers.
            get { return _GaussX; }
            set { _GaussX = value; }
        }
        [Category("Advanced")]
        [DisplayName("GaussY")]
        [Description("Number of Gauss points in Y-direction")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.IntegerPositive)]
        [SavedToDb("dbo.Slab")]
        [Serialize]
        public int GaussY
        {
            get { return _GaussY; }
            set { _GaussY = value; }
        }
        [Category("Advanced")]
        [DisplayName("GaussZ")]
        [Description("Number of Gauss points in Z-direction")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.IntegerPositive)]
        [SavedToDb("dbo.Slab")]
        [Serialize]
        public int GaussZ
        {
            get { return _GaussZ; }
            set { _GaussZ = value; }
        }

        /// <summary>
        /// Gets or sets the vector of barycentric coordinates.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("G")]
        [Description("Barycentric coordinates")]
        [ReadOnly(true)]
        [Browsable(true)]
        [SavedToDb("dbo.Slab")]
        [Name("G")]
        public Vector3 G { get; set; }
                
        /// <summary>
        /// Area of the slab.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Area")]
        [Description("Area")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len2)]
        [SavedToDb("dbo.Slab")]
        [Serialize]
        public float Area { get; set; }


        #region Load
        [DisplayName("AreaLoad")]
        [Description("AreaLoad")]
        [Template(PurposeTypeEnum.AreaLoad, false)]
        [SavedToDb("dbo.Slab")]
        [Browsable(false)] 
        [Serialize]
        public int LoadTemplateAreaKey
        {
            get { return _loadTemplateAreaKey; }
            set { _loadTemplateAreaKey = value; }
        }
        #endregion Load
        #region Parent
        [Category("Parent")]
        [DisplayName("ParentElement")]
        [Description("Element that has generated this slab")]
        [ReadOnly(true)]
        [Browsable(true)]
        public string ParentElement
        {
            // Built on each read as the parent type name, " : " and the parent key; it has no
            // setter and is not stored.
            get { return _parentTypeElement.ToString() + " : " + _parentKey.ToString(); }
        }
        [Category("Parent")]
        [DisplayName("ParentKey")]
        [Description("Key element that generated this object")]
        [ReadOnly(true)]
        [Browsable(false)]
        [SavedToDb("dbo.Slab")]
        [Serialize]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }
        [Category("Parent")]
        [DisplayName("ParentElementType")]
        [Description("Type element that generated this object")]
        [ReadOnly(true)]
        [Browsable(false)]
        [SavedToDb("dbo.Slab")]
        [Serialize]
        public ElementTypeEnum ParentTypeElement
        {
            get { return _parentTypeElement; }
            set { _parentTypeElement = value; }
        }
        #endregion Parent
        #endregion Column
        #endregion Public Properties Attriubutes
        #region Suppress
        /// <summary>
        /// Gets or sets the afference matrices of the Slab.
        /// </summary>
        [Browsable(false)]
        [SerializeList("AfferenceMatrices", false, false, 0, "AfferenceMatrix", false, false)]
        public override List<AfferenceMatrix> Aff
        {
            // One afference row per condensed unknown, filled by ComputeAff. Row i lists the
            // 1-based global unknowns and the weights that make up local unknown i. AssembleK,
            // ComputeMaskK, GetResistingForce and UpdateDomain all read it that way.
            get { return _aff; }
            set { _aff = value; }
        }

        /// <summary>
        /// Gets or sets the total dimension of matrices of afference of the Slab.
        /// </summary>
        [Serialize()]
        [SavedToDb("dbo.Slab")]
        public int DimAffTot { get; set; }
        /// <summary>
        /// Gets the total dimension of afferences of the Slab.
        /// </summary>
        /// <returns>retruns Dimension of Afference</returns>
        public override int GetDimAffTot()
        {
            // Returns the size stored in DimAffTot, which ComputeAff sets to 2 + 2 per NodeC; it
            // keeps its default of 0 until something assigns it.
            return DimAffTot;
        }
        /// <summary>
        /// Gets or sets the state of the Slab.
        /// </summary>
        [Browsable(false)]
        public SlabState Status { get => _status; set => _status = value; }
        #endregion Suppress
        #region private Fields
        /// <summary>
        /// Starts empty. ComputeAff passes it to AfferenceMatrix.Init with the required row count
        /// before adding entries.
        /// </summary>
        private List<AfferenceMatrix> _aff = new List<AfferenceMatrix>();
        /// <summary>
        /// Every Init replaces this with a fresh SlabState(Key), which also drops any stiffness
        /// matrix ComputeK had cached.
        /// </summary>
        private SlabState _status = new SlabState();
        /// <summary>
        /// A 3x3 matrix that maps the three in-plane strain components to stresses. CreaMesh
        /// overwrites the zero default with the section's orthotropic matrix rotated to the global
        /// system, and ComputeK_elem reads it at every integration point.
        /// </summary>
        public double[,] d = new double[3, 3];//Data Matrix
        /// <summary>
        /// Number of nodes of each elementary triangle in ComputeK. Init resets it to 6, and
        /// ComputeK_elem sizes its derivative arrays and its 12x12 element matrix from it.
        /// </summary>
        public int n_nodi_EF = 6;//6-node isopar
        /// <summary>
        /// Default Gauss counts shown in the grid: 2, 2 and 8 points in X, Y and Z.
        /// </summary>
        private int _GaussX = 2;
        private int _GaussY = 2;
        private int _GaussZ = 8;
        #endregion private fields
        #region Constructors
        /// <summary>
        /// Constructor of 6-nodi Element.
        /// </summary>
        public Slab() : base()
        {
            // The parameterless form leaves the node arrays null. NodeKeys and NodeCKeys must be
            // set before Init, ComputeK, ComputeAff or any drawing.
            TypeElem = ElementTypeEnum.Slab;
        }
        /// <summary>
        /// Constructor of 6-nodi Element.
        /// </summary>
        public Slab(int ParentKey, ElementTypeEnum ParentType, int SectionKey, int n1, int n2, int n3, int n4, int nc1, int nc2, int nc3, int nc4)
            : base()
        {
            // n1 to n4 are geometry node keys and nc1 to nc4 the matching NodeC keys. They are
            // stored in the given order, which fixes the edges (including n4 back to n1) and the
            // corner-to-NodeC pairing used by DisplacementsCurrent.
            TypeElem = ElementTypeEnum.Slab;
            _parentKey = ParentKey;
            _parentTypeElement = ParentType;
            // Assigned through the property rather than the field, so OnRedraw runs during
            // construction.
            this.SectionKey = SectionKey;
            _nodeKeys = new int[4];
            _nodeCKeys = new int[4];
            _nodeKeys[0] = n1;
            _nodeKeys[1] = n2;
            _nodeKeys[2] = n3;
            _nodeKeys[3] = n4;
            _nodeCKeys[0] = nc1;
            _nodeCKeys[1] = nc2;
            _nodeCKeys[2] = nc3;
            _nodeCKeys[3] = nc4;
        }
        #endregion Constructors
        #region More Read-Write Public Functions
        /// <summary>
        /// Returns the stored array itself, so a caller that writes into it changes this slab's
        /// node keys.
        /// </summary>
        public override int[] GetNodeKeysList()
        {
            return _nodeKeys;
        }
        public override int[] GetNodeCKeysList()
        {
            return _nodeCKeys;
        }
        public override int GetParentKey()
        {
            return _parentKey;
        }
        public override ElementTypeEnum GetParentTypeElement()
        {
            return _parentTypeElement;
        }

        /// <summary>
        /// Stores the element force K·U, in condensed local unknowns, into the base-class F array.
        /// U must already be sized by Init and K built by ComputeK, and F must be at least as long
        /// as U.
        /// </summary>
        public override void SetResistingForce()
        {
            Matrix U;
            Matrix temp;
            U = new Matrix(Status.U);
            temp = Status.K * U;
            for (int i = 0; i < Status.U.Length; i++)
                F[i] = temp.Get(i);
        }
        /// <summary>
        /// Condensed unknown count: two for the central hub plus two in-plane ones per NodeC, e.g.
        /// 2 + 2·4 = 10. It returns 0 when NodeCKeys is null, in which case Init allocates an empty
        /// U.
        /// </summary>
        public int GetDimAff()
        {
            int dimaff = 0;
            if (NodeCKeys != null)
                dimaff = 2 + 2 * NodeCKeys.Length;
            return dimaff;
        }
        
        #endregion More Read-Write Functions
        #region More Read-Only Functions
        /// <summary>
        /// Gets the resisting force of the SLAB to the LinearSystem.
        /// </summary>
        /// <param name="LS">Linear system.</param>
        /// <param name="Gdl"></param>
        public override void GetResistingForce(LinearSystem LS, int? Gdl = null)
        {
            // A single requested unknown is handled by the base implementation; otherwise the
            // whole element force vector is scattered into the right-hand side.
            if (Gdl != null)
            {
                base.GetResistingForce(LS, Gdl);
                return;
            }
            // Each local force f_i = (K·U)_i is subtracted from the right-hand side at every
            // global unknown in afference row i, weighted by its alfa; Read_Gdl is 1-based, hence
            // the -1. Example: a row with unknowns 7 and 9, weights 1 and 0.5, and f_i = 4 gives
            // b[6] -= 4 and b[8] -= 2. The loop runs over the rows of K, so Aff must have at least
            // that many rows.
            int DimAff = Status.K.RowCount;
            Matrix U = new Matrix(Status.U);
            Matrix temp = Status.K * U;
            for (int i = 0; i < DimAff; i++)
                for (int j = 0; j < Aff[i].N; j++)
                {
                    LS.Sumb(Aff[i].Read_Gdl(j)-1, - temp.Read(i, 0) * Aff[i].Read_Alfa(j));
                }
        }
        /// <summary>
        /// Updates the position coordinates of the Slab.
        /// </summary>
        /// <param name="LS"> </param>
        /// <param name="state"> </param>
        public override void UpdateDomain(LinearSystem LS, IntegratorState state)
        {
            //modifica di U per ogni nodo interessato 
            //successiva ricostruzione della configurazione per l'integratore
            SlabState s = this.Status;
            // Adds the latest solution to the element displacements: U_i += Σ_j x[gdl_j -
            // 1]·alfa_j over afference row i. The loop is bounded by U's length, so Aff must have
            // at least as many rows as U; ComputeAff and Init both give 2 + 2 per NodeC.
            for (int i = 0; i < s.U.Count(); i++)
            {
                int dim_gdl;
                for (int j = 0; j < this.Aff[i].N; j++)
                {
                    dim_gdl = this.Aff[i].Read_Gdl(j) - 1;
                    s.U[i] = s.U[i] + LS.GetX(dim_gdl) * this.Aff[i].Read_Alfa(j);
                }
            }
            return;
        }
        /// <summary>
        /// Updates the position coordinates of the Slab.
        /// </summary>
        public void UpdateUElem(LinearSystem A)
        {
            int dim_gdl;//Indice della posizione all'interno della Af del gdl del Nodo
            // Same accumulation as UpdateDomain, but bounded by the number of afference rows
            // rather than by U's length.
            for (int i = 0; i < Aff.Count; i++)
                for (int k = 0; k < Aff[i].N; k++)
                {
                    dim_gdl = Aff[i].Read_Gdl(k) - 1;
                    Status.U[i] = Status.U[i] + A.GetX(dim_gdl) * Aff[i].Read_Alfa(k);
                }
        }
        public override void AssembleK(LinearSystem LS)
        {
            Slab S = this;
            // Only local pairs with Be ≥ Al are visited, which is the upper triangle of the
            // element matrix. SumK is told through Al == Be whether the pair lies on the diagonal
            // of that matrix.
            Matrix kelem = Status.K;
            int RowCount = Status.K.RowCount;
            for (int Al = 0; Al < RowCount; Al++)
            {
                for (int Be = Al; Be < RowCount; Be++)
                {
                    for (int i = 0; i < Aff[Al].N; i++)
                    {
                        for (int j = 0; j < Aff[Be].N; j++)
                        {
                            //Indici assoluti in K Globale corrispondenti a k
                            int I = Aff[Al].Read_Gdl(i) - 1;
                            int J = Aff[Be].Read_Gdl(j) - 1;

                            //Calcolo la quantità del contributo di Kelem su Ksys corrispondente
                            double temp = kelem.Read(Al, Be) * Aff[Al].Read_Alfa(i) * Aff[Be].Read_Alfa(j);
                            // The lock makes each SumK call on the shared linear system exclusive,
                            // so elements that assemble from different threads do not interleave
                            // their additions. Each contribution is k(Al,Be)·alfa_i·alfa_j: k =
                            // 200 with weights 1 and 0.5 adds 100 at (I, J).
                            lock (LS)
                            {
                                LS.SumK(I, J, temp, Al == Be);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Computes the condensed stiffness matrix of the Slab.
        /// </summary>
        ///alfa- direction of calculation
        public override void ComputeK(double alfa)
        {
            // Builds the condensed stiffness in four stages. The slab is split into n_v six-node
            // triangles sharing a hub at the local origin, each triangle's 12x12 matrix is summed
            // into a full matrix over hub, corner and midside unknowns, and the midside unknowns
            // are then removed by static condensation.
            Slab q = this;

            //indici:
            int valpha, vbeta, spalpha, spbeta;
            Matrix Ktot, K12, K22;
            // With four NodeCs: n_nodi_Kin = 10 kept unknowns (2 for the hub, 8 for the corners),
            // n_nodi_Ktot = 13 nodes (hub, 4 corners, 4 edge midpoints, 4 hub-to-corner midpoints)
            // and n_gdl_Ktot = 26.
            int n_v = NodeCKeys.Count(); //number of vertex nodes of interface
            int n_nodi_Kin = 2 + 2 * n_v; //number of nodes for kinematic matrix
            int n_nodi_Ktot = n_v * 3 + 1; // total number of nodes corresponding to the stiffness matrix
            int n_gdl_Ktot = n_nodi_Ktot * 2; // total degrees of freedom relative to stiffness matrix
            int n_gdl_EF = 6 * 2; // degrees of freedom of the elementary triangle
            //possibility to quickly exit the compute k
            if (q.Status != null && q.Status.K != null)
            {
                // An existing matrix with 2 + 2·n_v rows is taken as already condensed and reused.
                // Init replaces Status, so after an Init the full computation runs again. Any
                // exception from reading the old matrix is swallowed and the matrix is rebuilt.
                try
                {
                    if (q.Status.K.RowCount == (2 + 2 * n_v))
                        return;
                }
                catch (Exception) { }
            }

            // Ktot is the full uncondensed matrix. K12 couples the kept unknowns (the first
            // n_nodi_Kin) with the midside ones, and K22 holds the midside block alone.
            Ktot = new Matrix(n_gdl_Ktot);
            K12 = new Matrix(n_nodi_Kin, n_gdl_Ktot - n_nodi_Kin);
            K22 = new Matrix(n_gdl_Ktot - n_nodi_Kin, n_gdl_Ktot - n_nodi_Kin);
            // Status.K first receives the kept-unknown block of Ktot and is then replaced by the
            // condensed result.
            q.Status.K = new Matrix(n_nodi_Kin, n_nodi_Kin);

            Vector3[] LocalNodes = new Vector3[q.n_nodi_EF];
            Vector3[] pn = new Vector3[n_v];

            //Local (interandenza)nodes
            for (valpha = 0; valpha < n_v; valpha++)
            {
                // Corner points come from the geometry nodes, in NodeKeys order, read from the
                // global model. Only the first n_v keys are used, so NodeKeys must have at least
                // as many entries as NodeCKeys.
                pn[valpha] = Model.GetIstance().Collections.Nodes.Get(q.NodeKeys[valpha]).GetAs<Node>().Point;
            }
            //Scorre il vettore dei nodi EF
            for (valpha = 0; valpha < n_v; valpha++)
            {
                // vbeta is the next corner, wrapping from the last to the first, so the triangles
                // (hub, corner v, corner v+1) cover the slab around the local origin.
                if (valpha < n_v - 1)
                    vbeta = valpha + 1;
                else
                    vbeta = 0;

                // Node order inside each triangle: 0 is the hub at the local origin, 1 and 2 are
                // the two corners in local coordinates, 3 is the hub-to-first-corner midpoint, 4
                // the corner-to-corner midpoint and 5 the second-corner-to-hub midpoint.
                // GdlLocToGlo depends on this order.
                LocalNodes[0] = Vector3.Zero;
                LocalNodes[1] = q.ReferenceSystem.GetVector3InLocalReferenceSystem(pn[valpha]);
                LocalNodes[2] = q.ReferenceSystem.GetVector3InLocalReferenceSystem(pn[vbeta]);
                LocalNodes[3] = 0.5f * (LocalNodes[0] + LocalNodes[1]);
                LocalNodes[4] = 0.5f * (LocalNodes[1] + LocalNodes[2]);
                LocalNodes[5] = 0.5f * (LocalNodes[2] + LocalNodes[0]);

                //matrice elementare di rigidezza
                Matrix kelem = q.ComputeK_elem(Model.GetIstance().Collections, q, LocalNodes);

                // Each of the 12 triangle unknowns is mapped by GdlLocToGlo to its 1-based index
                // in Ktot and summed there. Unknowns shared by neighbouring triangles (the hub,
                // the corners and the hub-to-corner midpoints) therefore accumulate contributions
                // from each triangle that touches them.
                for (spalpha = 0; spalpha < n_gdl_EF; spalpha++)
                    for (spbeta = 0; spbeta < n_gdl_EF; spbeta++)
                        Ktot.Incr(
                            GdlLocToGlo(q, valpha + 1, spalpha + 1) - 1, //indice in Ktot globale
                            GdlLocToGlo(q, valpha + 1, spbeta + 1) - 1, //indice in Ktot globale
                            kelem.Read(spalpha, spbeta));
            }

            //Partizioning of the matrix
            for (valpha = 0; valpha < n_nodi_Kin; valpha++)
                for (vbeta = 0; vbeta < n_nodi_Kin; vbeta++)
                    q.Status.K.Set(valpha, vbeta, Ktot.Read(valpha, vbeta));
            // The partition works because GdlLocToGlo numbers the hub and corners before every
            // midside unknown. K12 is the kept rows against the midside columns, shifted by
            // n_nodi_Kin.
            for (valpha = 0; valpha < n_nodi_Kin; valpha++)
                for (vbeta = 0; vbeta < n_gdl_Ktot - n_nodi_Kin; vbeta++)
                    K12.Set(valpha, vbeta, Ktot.Read(valpha, vbeta + n_nodi_Kin));
            // K22 is the midside block. The next statement forms K11 − K12·K22⁻¹·K12ᵀ, which
            // eliminates the 16 midside unknowns (for four NodeCs) on the basis that no load acts
            // on them, leaving a matrix on hub and corner unknowns only.
            for (valpha = 0; valpha < n_gdl_Ktot - n_nodi_Kin; valpha++)
                for (vbeta = 0; vbeta < n_gdl_Ktot - n_nodi_Kin; vbeta++)
                    K22.Set(valpha, vbeta, Ktot.Read(valpha + n_nodi_Kin, vbeta + n_nodi_Kin));

            //Matrice di rigidezza della slab condensata
            q.Status.K = q.Status.K - K12 * K22.Inverse() * K12.Transpose();
            return;
        }
        /// <summary>
        /// Maps unknown n_gdl (1 to 12) of triangle n_v (1-based) to its 1-based index in Ktot; the
        /// local n_nodi_Kin here is the NodeC count. Layout: 1–2 hub, then two per corner from 3,
        /// then two per corner-to-corner midpoint from 3 + 2·count, then two per hub-to-corner
        /// midpoint from 3 + 4·count. With four NodeCs that gives hub 1–2, corners 3–10, edge
        /// midpoints 11–18 and spoke midpoints 19–26.
        /// </summary>
        private static int GdlLocToGlo(Slab sl, int n_v, int n_gdl)
        {
            //n_v uno dei 3 nodi del singolo esaedro
            //n_gdl numeratore dei gdl relativi al singolo esaedro
            int n_nodi_Kin = sl.NodeCKeys.Count();
            #region 
            // Unknowns 1 and 2 belong to the hub, shared by every triangle.
            if (n_gdl == 1)
                return 1;
            if (n_gdl == 2)
                return 2;
            // Unknowns 3 and 4 are the triangle's own corner n_v: triangle 2 gives 2 + 2 + 1 = 5
            // and 6.
            if (n_gdl == 3)
                return 2 + 2 * (n_v - 1) + 1;
            if (n_gdl == 4)
                return 2 + 2 * (n_v - 1) + 2;
            // Unknowns 5 and 6 are the next corner; for the last triangle they wrap to corner 1 (3
            // and 4), closing the fan. With four NodeCs, triangle 4 maps unknown 5 to 3.
            if (n_gdl == 5)
            {
                if (n_v < n_nodi_Kin)
                    return 2 + 2 * (n_v - 1) + 3;
                else
                    return 3;
            }
            if (n_gdl == 6)
            {
                if (n_v < n_nodi_Kin)
                    return 2 + 2 * (n_v - 1) + 4;
                else
                    return 4;
            }
            // Local node 4 (corner-to-corner midpoint) owns unknowns 9–10, and local node 3
            // (hub-to-corner midpoint) owns 7–8, which is why the checks are not in numeric order.
            // For triangle 1 with four NodeCs, unknown 9 maps to 11 and unknown 7 maps to 19.
            if (n_gdl == 9)
                return 2 + 2 * n_nodi_Kin + 2 * (n_v - 1) + 1;
            if (n_gdl == 10)
                return 2 + 2 * n_nodi_Kin + 2 * (n_v - 1) + 2;
            if (n_gdl == 7)
                return 2 + 4 * n_nodi_Kin + 2 * (n_v - 1) + 1;
            if (n_gdl == 8)
                return 2 + 4 * n_nodi_Kin + 2 * (n_v - 1) + 2;

            // Unknowns 11 and 12 are the midpoint between the next corner and the hub, the same
            // node as unknowns 7–8 of the following triangle. The last triangle wraps to the first
            // spoke midpoint, 2 + 4·count + 1 = 19 for four NodeCs.
            if (n_gdl == 11)
            {
                if (n_v < n_nodi_Kin)
                    return 2 + 4 * n_nodi_Kin + 2 * (n_v - 1) + 3;
                else
                    return 2 + 4 * n_nodi_Kin + 1;
            }
            if (n_gdl == 12)
            {
                if (n_v < n_nodi_Kin)
                    return 2 + 4 * n_nodi_Kin + 2 * (n_v - 1) + 4;
                else
                    return 2 + 4 * n_nodi_Kin + 2;
            }
            #endregion
            // Only 1 to 12 are mapped; ComputeK passes no other values.
            return 0;
        }

        /// <summary>
        /// Calculates the stiffness matrix of an elementary triangle of the Slab.
        /// </summary>
        /// <param name="Collections"></param>
        /// <param name="sl"></param>
        /// <param name="LocalNodes"></param>
        /// <returns></returns>
        private Matrix ComputeK_elem(Collections Collections, Slab sl, Vector3[] LocalNodes)
        {
            int cur_1, cont1, cont2, cont3;
            double temp;

            //Gauss points and weights
            double x3 = 0, z3 = 0, v3 = 0;
            // Seven-point triangle quadrature: the centroid with weight 0.225 plus two groups of
            // three symmetric points with weights b1 and b2. The weights sum to 0.225 +
            // 3·0.1323941527 + 3·0.1259391805 = 1, and the 0.5 applied later scales them to the
            // reference triangle's area.
            double a1 = 0.0597158717;
            double a2 = 0.4701420641;
            double b1 = 0.1323941527;
            double a3 = 0.7974269853;
            double a4 = 0.1012865073;
            double b2 = 0.1259391805;
            // int_numb is the last point index, not the count: the loop below runs for cur_1 = 0
            // to 6, i.e. seven points.
            int int_numb = 6;

            //matrice di rigidezza per la Slab intera
            int gl_numb = 2 * sl.n_nodi_EF;
            // K holds one integration point's contribution and is zeroed at each point; K_temp
            // accumulates the sum and is returned. Both are 12x12 for six-node triangles.
            Matrix K = new Matrix(gl_numb);

            //New notation (the EF has two local axes and depends only on the u components)
            double j, k;
            double[] P1 = new double[6];
            double[] P2 = new double[6];

            Matrix K_temp = new Matrix(gl_numb);

            //for all integration points
            for (cur_1 = 0; cur_1 <= int_numb; cur_1++)
            {
                //local barycentric coordinates
                if (cur_1 == 0)
                {
                    // (x3, z3) are the two free barycentric coordinates of the point and v3 its
                    // weight; point 0 is the centroid.
                    x3 = 0.333333333333333333;
                    z3 = 0.333333333333333333;
                    v3 = 0.225;
                }
                else if (cur_1 == 1)
                {
                    x3 = a1;
                    z3 = a2;
                    v3 = b1;
                }
                else if (cur_1 == 2)
                {
                    x3 = a2;
                    z3 = a1;
                    v3 = b1;
                }
                else if (cur_1 == 3)
                {
                    x3 = a2;
                    z3 = a2;
                    v3 = b1;
                }
                else if (cur_1 == 4)
                {
                    x3 = a3;
                    z3 = a4;
                    v3 = b2;
                }
                else if (cur_1 == 5)
                {
                    x3 = a4;
                    z3 = a3;
                    v3 = b2;
                }
                else if (cur_1 == 6)
                {
                    x3 = a4;
                    z3 = a4;
                    v3 = b2;
                }
                //new metric
                j = x3;
                k = z3;

                //d1:
                double[,] d1 = null;
                if (sl.n_nodi_EF == 3)
                {
                    d1 = new double[3, 3];
                    d1[0, 0] = -1;
                    d1[0, 1] = 1;
                    d1[0, 2] = 0;
                }

                else if (sl.n_nodi_EF == 6)
                {
                    d1 = new double[sl.n_nodi_EF, sl.n_nodi_EF];
                    // P1 and P2 are the derivatives with respect to j and k of six quadratic
                    // polynomials in (j, k), evaluated at the current point. At the centroid, j =
                    // k = 1/3, so P1[0] = 1/3 and P1[5] = 4 − 8/3 − 4/3 = 0.
                    P1[0] = 4 * j - 1;
                    P1[1] = 0;
                    P1[2] = -3 + 4 * j + 4 * k;
                    P1[3] = 4 * k;
                    P1[4] = -4 * k;
                    P1[5] = 4 - 8 * j - 4 * k;

                    P2[0] = 0;
                    P2[1] = 4 * k - 1;
                    P2[2] = -3 + 4 * j + 4 * k;
                    P2[3] = 4 * j;
                    P2[4] = 4 - 8 * k - 4 * j;
                    P2[5] = -4 * j;

                    // d1[a,b] = P2[a]·P1[b] − P1[a]·P2[b] is antisymmetric. Contracting it with
                    // the node coordinates gives Pl1[c] = x_k·P1[c] − x_j·P2[c] and Pl2[c] =
                    // y_k·P1[c] − y_j·P2[c], where x_j = Σ X·P1 and x_k = Σ X·P2 (likewise for y).
                    // The double sum below gives x_j·y_k − x_k·y_j, the Jacobian determinant.
                    for (cont1 = 0; cont1 < sl.n_nodi_EF; cont1++)
                    {
                        for (cont2 = 0; cont2 < sl.n_nodi_EF; cont2++)
                        {
                            d1[cont1, cont2] = P2[cont1] * P1[cont2] - P1[cont1] * P2[cont2];
                        }
                    }
                }

                double[] Pl1 = new double[sl.n_nodi_EF];
                double[] Pl2 = new double[sl.n_nodi_EF];
                for (cont1 = 0; cont1 < sl.n_nodi_EF; cont1++)
                {
                    for (cont2 = 0; cont2 < sl.n_nodi_EF; cont2++)
                    {
                        Pl1[cont1] = Pl1[cont1] + LocalNodes[cont2].X * d1[cont2, cont1];
                        Pl2[cont1] = Pl2[cont1] + LocalNodes[cont2].Y * d1[cont2, cont1];
                    }
                }

                // B is the strain–displacement matrix multiplied by the Jacobian determinant,
                // since Pl2 = det·∂N/∂x and −Pl1 = det·∂N/∂y. Row 0 pairs the x-derivative with
                // each node's first component (column 2c), row 1 the y-derivative with its second
                // (column 2c+1), and row 2 both for shear.
                double[,] B = new double[3, 2 * sl.n_nodi_EF];
                for (cont1 = 0; cont1 < sl.n_nodi_EF; cont1++)
                {
                    B[0, 2 * cont1] = Pl2[cont1];
                }
                for (cont1 = 0; cont1 < sl.n_nodi_EF; cont1++)
                {
                    B[1, 2 * cont1 + 1] = -Pl1[cont1];
                }
                for (cont1 = 0; cont1 < sl.n_nodi_EF; cont1++)
                {
                    B[2, 2 * cont1] = -Pl1[cont1];
                }
                for (cont1 = 0; cont1 < sl.n_nodi_EF; cont1++)
                {
                    B[2, 2 * cont1 + 1] = Pl2[cont1];
                }

                //
                temp = 0;
                // temp becomes the Jacobian determinant x_j·y_k − x_k·y_j. Its sign follows the
                // winding of the triangle's local corners, and it is zero for a triangle of zero
                // area.
                for (cont1 = 0; cont1 < sl.n_nodi_EF; cont1++)
                {
                    for (cont2 = 0; cont2 < sl.n_nodi_EF; cont2++)
                    {
                        temp = temp + LocalNodes[cont1].Y * d1[cont1, cont2] * LocalNodes[cont2].X;
                    }
                }
                // GetH of the composite section is the thickness multiplying the in-plane
                // stiffness. The template at SectionKey must be a SlabCompositeSectionTemplate;
                // otherwise the as-cast yields null.
                double TempIntStiffness = (Collections.Templates[sl.SectionKey] as SlabCompositeSectionTemplate).GetH();

                K.SetZero(gl_numb, gl_numb);
                for (cont1 = 0; cont1 < gl_numb; cont1++)
                {
                    for (cont2 = 0; cont2 < gl_numb; cont2++)
                    {
                        for (cont3 = 0; cont3 < 3; cont3++)
                        {
                            for (int cont4 = 0; cont4 < 3; cont4++)
                            {
                                // B carries det twice, so dividing by det once leaves
                                // Bᵀ·d·B·det·H·w·0.5 on the true strain matrix. With det = 2, H =
                                // 0.2 and w = 0.225, that factor is 2·0.2·0.225·0.5 = 0.045.
                                K.Incr(cont1, cont2, B[cont3, cont1] * sl.d[cont3, cont4] * B[cont4, cont2] * (TempIntStiffness * v3 / temp) * 0.5);
                            }
                        }
                    }
                }
                // The point's matrix is added to the running sum over all seven points.
                for (cont1 = 0; cont1 < gl_numb; cont1++)
                {
                    for (cont2 = 0; cont2 < gl_numb; cont2++)
                    {
                        K_temp.Incr(cont1, cont2, K.Read(cont1, cont2));
                    }
                }
            }
            return K_temp;
        }
        public void ComputeMaskK(MaskMatrix MaskK)
        {
            // Marks every global (I, J) pair that AssembleK will add to, using the same
            // upper-triangle walk over afference rows with 1-based indices shifted to 0. Pairs
            // where either row is empty are skipped.
            int I, J, i, j, RowCount = Aff.Count;
            for (i = 0; i < RowCount; i++)
                for (j = i; j < RowCount; j++)
                    if (Aff[i].N > 0 && Aff[j].N > 0)
                        for (int k = 0; k < Aff[i].N; k++)
                            for (int w = 0; w < Aff[j].N; w++)
                            {
                                //Indici assoluti in K Globale corrispondenti a k
                                I = Aff[i].Read_Gdl(k) - 1;
                                J = Aff[j].Read_Gdl(w) - 1;
                                //Osservazione: resta da capire se nel caso di superfici generiche
                                //ci sono casi che il programma dimentica: es. I->0 J->1
                                //e poi I->1 J->0
                                MaskK.Set(I, J);
                            }
        }
        /// <summary>
        /// Init slab: creates the state, sets the geometry and computes the data matrix.
        /// </summary>
        /// <returns>Returns True</returns>
        public override bool Init(bool ShowAlert = true, bool SolverCall = false)
        {
            // Order matters here. A fresh state comes first, then SetGeometry for the area and G,
            // then CreaMesh, which reads the section template and the reference system, and
            // finally U sized to the condensed unknowns. SetGeometry runs with its default
            // ShowAlert = true, so a degenerate slab shows a warning here, yet Init still returns
            // true.
            Status = new SlabState(Key);
            Vector3[] p = GetArrayNodePoint();
            SetGeometry(p);
            n_nodi_EF = 6;
            CreaMesh();
            // U is sized to the condensed dofs, 10 for a four-NodeC slab, so loops that run to
            // U's length (UpdateDomain, SetResistingForce) match the rows of Aff and K.
            Status.U = new double[GetDimAff()];
            return true;
        }

        /// <summary>
        /// Computes the elastic data matrix of the slab in the global reference system.
        /// </summary>
        private void CreaMesh()
        {
     
          // Builds the orthotropic plane-stress matrix: Ex, Ey and the coupling term νxy·Ey are
          // divided by 1 − νxy·νyx, while the shear term G is used as is. It is then rotated with
          // the slab's reference system. Example: Ex = Ey = 1000 with both ratios 0.2 gives a
          // denominator of 0.96, diagonal terms of 1041.7 and a coupling of 208.3. The template at
          // _sectionKey must be a SlabCompositeSectionTemplate.
          Slab q = this;
          SlabCompositeSectionTemplate tSlab =
            (Model.GetIstance().Collections.Templates[_sectionKey] as SlabCompositeSectionTemplate);
                        
            double Ex = tSlab.Ex;
            double Ey = tSlab.Ey;
            double Nixy = tSlab.Nixy;
            double Niyx = tSlab.Niyx;
            double G = tSlab.G;
            double[,] d1 = new double[3, 3];
            d1[0, 0] = Ex / (1 - Nixy * Niyx);
            d1[1, 1] = Ey / (1 - Nixy * Niyx);
            d1[2, 2] = G;
            d1[0, 2] = 0;
            d1[1, 2] = 0;
            d1[2, 0] = 0;
            d1[2, 1] = 0;
            d1[0, 1] = Ey * Nixy / (1 - Nixy * Niyx);
            d1[1, 0] = Ey * Nixy / (1 - Nixy * Niyx);
            q.d = q.ReferenceSystem.GetMatrixInGlobalReferenceSystem(d1);

        }
        /// <summary>
        /// Checks the vertices of the slab for edges of zero length and computes its barycenter and area.
        /// </summary>
        /// <param name="NodiSlab">vector of nodes of slab</param>
        /// <returns>Returns True if the slab is degenerated, otherwise returns False</returns>
        public bool SetGeometry(Vector3[] NodiSlab, bool ShowAlert = true)
        {
            // Each vertex is compared with the next, and the last with the first, so a four-node
            // slab checks four edges. Every edge shorter than ToleranceNode sets the result and,
            // when ShowAlert is true, shows its own warning. G and Area are recomputed even for a
            // degenerate slab.
            bool degenerated = false;

            for (int i = 0; i < NodiSlab.Count(); i++)
            {
                int iNext = i + 1 < NodiSlab.Count() ? i + 1 : 0;
                //
                if ((NodiSlab[i] - NodiSlab[iNext]).Length() < Operations.ToleranceNode)
                {
                    degenerated = true;
                    if (ShowAlert)
                        MessageBoxWindow.Show("Warning: the Slab element " + Key.ToString() + " is degenerated!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            //
            ComputeG(NodiSlab);
            return degenerated;
        }
        #endregion

        #region "Get Physical Characteristic (Mass, Area, Volume)"  
        /// <summary>
        /// Mass = Area·h·γ/g, with both h and the material key read from the section as a
        /// FrameSectionTemplateBase. Example: Area 4, h 0.2, γ 25 and g 9.81 give about 2.04.
        /// </summary>
        public double GetMass()
        {
            Collections Collections = Model.GetIstance().Collections;
            double V = GetVolume();
            int MaterialKey = (Collections.Templates[SectionKey] as FrameSectionTemplateBase).GetMaterialKey();
            double Gamma = (Collections.Templates[MaterialKey] as MaterialBase).GetGamma();
            return V * Gamma / Operations.g;
        }
        /// <summary>
        /// Volume is Area, as set by ComputeG, times the section height GetH; it is zero until
        /// SetGeometry has run.
        /// </summary>
        public double GetVolume()
        {
            Collections Collections = Model.GetIstance().Collections;
            double h = (Collections.Templates[SectionKey] as FrameSectionTemplateBase).GetH();
            //
            double V = Area * h;
            return V;
        }
        /// <summary>
        /// Sets the barycenter and calculates the area of the Slab.
        /// </summary>
        private void ComputeG(Vector3[] NodiSlab)
        {
            // G is taken as the reference-system origin rather than computed from the vertices;
            // ComputeK places its hub at that same local origin. The area comes from the vertices
            // moved into local coordinates and reduced to 2D.
            G = ReferenceSystemOrigin;//Default value G=C of Reference System
            Vector2[] V = new Vector2[NodiSlab.Count()];
            for (int i = 0; i < NodiSlab.Count(); i++)
                V[i] = Operations.GetVector2FromVector3(ReferenceSystem.GetVector3InLocalReferenceSystem(NodiSlab[i]), ViewDirectionEnum.View3D);
            Area = (float)Operations.Area(V, true);
        }
        #endregion "Get Physical Characteristic (Mass, Area, Volume)"
        #region Mouse Catch and Picking
        /// <summary>
        /// Finds slabs touched by the screen rectangle between the mouse-down and the current mouse
        /// position. Each slab's four corner nodes are projected to the screen and tested against
        /// the rectangle. The test also receives the drag direction, because IntersectionTestForGUI
        /// picks its rule from it. Returns true if at least one slab was added.
        /// </summary>
        public static bool CatchInRectangularSelection(ref Camera Camera, Collections Collections, Ray Ray, out ConcurrentBag<Element> Slabs)
        {
            bool found = false;
            Slabs = new ConcurrentBag<Element>();

            //Coordinates of MouseDown and MouseUp in projected coordinates.
            float xMouseBeginning = Camera.MousePositionInitial.X;
            float yMouseBeginning = Camera.MousePositionInitial.Y;

            float xMouseEnd = Camera.MousePositionCurrent.X;
            float yMouseEnd = Camera.MousePositionCurrent.Y;

            // True when the current point is left of the start point, i.e. the drag went right to
            // left.
            bool isSecondPointAtTheLeft = xMouseBeginning > xMouseEnd ? true : false;

            float xMin = Math.Min(xMouseBeginning, xMouseEnd);
            float xMax = Math.Max(xMouseBeginning, xMouseEnd);

            float yMin = Math.Min(yMouseBeginning, yMouseEnd);
            float yMax = Math.Max(yMouseBeginning, yMouseEnd);

            List<Vector2> pProject = new List<Vector2>();
            List<Vector2> pSelection = new List<Vector2>();
            pSelection.Add(new Vector2(xMin, yMax));
            pSelection.Add(new Vector2(xMax, yMax));
            pSelection.Add(new Vector2(xMax, yMin));
            pSelection.Add(new Vector2(xMin, yMin));
            int NumberOfVertices = 4;

            //For each Node passes a projection point
            foreach (Slab q in Collections.Slabs.Collection.Values)
            {
                // Only the first four node keys are projected. The list is cleared after each
                // slab, so one slab's points never enter the next test.
                for (int i = 0; i < NumberOfVertices; i++)
                {
                    pProject.Add(Camera.Project2(Collections.Nodes.Get(q.NodeKeys[i]).Point));
                }
                if (Operations.IntersectionTestForGUI(isSecondPointAtTheLeft, pSelection, pProject))
                {
                    found = true;
                    Slabs.Add(q);
                }
                pProject.Clear();
            }
            pSelection = null; pProject = null;
            return found;
        }
        /// <summary>
        /// Returns the visible slab hit nearest along the ray, judged by the distance from
        /// IsRayIntersect; with NotGenerated only slabs without a parent element qualify. Nothing
        /// is found while slabs are hidden in the slab display settings.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, ViewDirectionEnum _viewdiretion, ViewTypeEnum ViewType, Ray ray, bool NotGenerated,
        out Slab Slab, out float? Distance)
        {
            bool found = false;
            Slab = null; Distance = null;
            if (!ModelDrawer.SlabSettings.IsVisible)
                return found;
            ray.Direction.Normalize();
            float? MinDistance = null, DistanceCurrent = null;
            //
            int myKey = 0;
            var checkIfNotGenerated = true;
            // MaxDegreeOfParallelism = 1 makes the body run one item at a time, so the shared
            // found, MinDistance and myKey are updated without races.
            Parallel.ForEach(Collections.Slabs.Collection.Values, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
            {
                Slab q = _obj;
                if (NotGenerated)
                    checkIfNotGenerated = q.ParentTypeElement == ElementTypeEnum.None;
                if (q.IsVisible(_viewdiretion, ViewType) & (checkIfNotGenerated) && q.IsRayIntersect(Collections, ray,
        ModelDrawer.SlabSettings.IsExtruded, ModelDrawer.SlabSettings.IsShrink, out DistanceCurrent))
                {
                    found = true;
                    // A null MinDistance means there is no hit yet. The first hit is always taken
                    // and later ones only when strictly nearer, so ties keep the earlier slab.
                    if (MinDistance == null || DistanceCurrent < MinDistance)
                    {
                        MinDistance = DistanceCurrent;
                        myKey = q.Key;
                    }
                }
            });
            // The winner is looked up again by key. If the key is no longer present, found stays
            // true while Slab and Distance stay null.
            if (found)
                if (Collections.Slabs.Collection.ContainsKey(myKey))
                {
                    Slab = Collections.Slabs.Get(myKey).GetAs<Slab>();
                    Distance = MinDistance;
                }
            return found;
        }
        /// <summary>
        /// Variant that ignores the slab visibility setting and always tests the extruded, unshrunk
        /// solid, passing IsResponseUndeformed = true; otherwise it mirrors
        /// CatchNearRayIntersected.
        /// </summary>
        public static bool CatchNearRayIntersectedBridge(Collections Collections, ViewDirectionEnum _viewdiretion, ViewTypeEnum ViewType, Ray ray, bool NotGenerated,
        out Slab Slab, out float? Distance)
        {
            bool found = false;
            Slab = null; Distance = null;
            ray.Direction.Normalize();
            float? MinDistance = null, DistanceCurrent = null;
            //
            int myKey = 0;
            var checkIfNotGenerated = true;
            Parallel.ForEach(Collections.Slabs.Collection.Values, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
            {
                Slab q = _obj;
                if (NotGenerated)
                    checkIfNotGenerated = q.ParentTypeElement == ElementTypeEnum.None;
                if (q.IsVisible(_viewdiretion, ViewType) & (checkIfNotGenerated) && q.IsRayIntersect(Collections, ray, true, false, out DistanceCurrent, true))
                {
                    found = true;
                    if (MinDistance == null || DistanceCurrent < MinDistance)
                    {
                        MinDistance = DistanceCurrent;
                        myKey = q.Key;
                    }
                }
            });
            if (found)
                if (Collections.Slabs.Collection.ContainsKey(myKey))
                {
                    Slab = Collections.Slabs.Get(myKey).GetAs<Slab>();
                    Distance = MinDistance;
                }
            return found;
        }
        //
        public bool IsVisible(Collections Collections, Camera Camera, ViewTypeEnum ViewType)
        {
            return IsVisible(Camera.ViewDirection, ViewType);
        }
        //
        public override bool IsVisible(ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType)
        {
            // A slab is shown when slabs are enabled in the settings and on this element, and, in
            // View3D or a 2D view, no more than one corner lies outside the band between the
            // bottom and top drawing planes. One corner outside keeps the slab; two hide it.
            Collections Collections = Model.GetIstance().Collections;
            //Check if it is among the visible ones"
            var add = ModelDrawer.SlabSettings.IsVisible && Visible;
            //
            if (add)
            {
                // In View3D, node keys missing from the model are skipped and count neither inside
                // nor outside, while the 2D branch below reads the node collection directly. Other
                // 3D view directions skip the plane test altogether.
                if (ViewDirection == ViewDirectionEnum.View3D)
                {
                    bool allNodesBetweenPlanes = true;
                    int count = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (Collections.Nodes.Collection.ContainsKey(NodeKeys[i]))
                        {
                            if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[NodeKeys[i]].Point))
                                allNodesBetweenPlanes = allNodesBetweenPlanes & true;
                            else
                            { allNodesBetweenPlanes = allNodesBetweenPlanes & false; count++; }
                        }
                    }
                    if (!allNodesBetweenPlanes && count > 1) add = false;
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    bool allNodesBetweenPlanes = true;
                    int count = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[NodeKeys[i]].Point))
                            allNodesBetweenPlanes = allNodesBetweenPlanes & true;
                        else
                        { allNodesBetweenPlanes = allNodesBetweenPlanes & false; count++; }
                    }
                    if (!allNodesBetweenPlanes && count > 1) add = false;
                }
            }
            // The geometric view shows only slabs that no parent element generated.
            if (ViewType == ViewTypeEnum.Geometric && ParentTypeElement != ElementTypeEnum.None) add = false;
            return add;
        }
        /// <summary>
        /// Tests the ray against the slab as drawn: the flat patch when not extruded, or the closed
        /// solid of top, bottom and four sides when extruded. A bounding box over all vertices is
        /// checked first, so most misses skip the patch tests. Distance is the nearest hit as
        /// merged by CheckDistance, or null; exceptions are logged and found is returned as it
        /// stood.
        /// </summary>
        internal bool IsRayIntersect(Collections collections, Ray ray, bool IsExtruded, bool IsShrink,
          out float? Distance, bool IsResponseUndeformed = false)
        {
            Slab Slab = this;
            bool found = false;
            Distance = null;
            float? DistanceCurrent = null;

            try
            {
                if (!IsExtruded)
                {
                    // The vertex array has its first point duplicated (see GetPatchVertices), so
                    // the corners are vert[1..4].
                    Vector3[] vert = GetPatchVertices(true, IsExtruded,
                      IsShrink, ModelDrawer.SlabSettings.ShrinkDistance);
                    // The box starts from vert[0], which equals vert[1], so starting the loop at 1
                    // loses no vertex.
                    Vector3 max = vert.First(), min = vert.First();
                    for (int i = 1; i < vert.Count(); i++)
                    {
                        min = Vector3.Min(min, vert[i]);
                        max = Vector3.Max(max, vert[i]);
                    }
                    BoundingBox s = new BoundingBox(min, max);
                    if (s.Intersects(ray) != null)
                    {
                        PickingEngine.RayIntersectsPatch(ref ray, ref vert[1], ref vert[2], ref vert[3], ref vert[4], ref DistanceCurrent);
                        CheckDistance(ref Distance, DistanceCurrent);
                    }
                    vert = null;
                    if (Distance != null)
                        found = true;
                }
                else
                {
                    // Both faces come from GetPatchVertices with the same settings, so a[i] and
                    // b[i] are the bottom and top of the same corner. Each array has numNode + 1
                    // entries, with entry 0 repeating entry 1.
                    SlabCompositeSectionTemplate SlabSectionTemplate =
                      collections.Templates[Slab.SectionKey] as SlabCompositeSectionTemplate;
                    //
                    Vector3[] b = GetPatchVertices(true, IsExtruded,
                      IsShrink, ModelDrawer.SlabSettings.ShrinkDistance),
                      a = GetPatchVertices(false, IsExtruded,
                      IsShrink, ModelDrawer.SlabSettings.ShrinkDistance);
                    Vector3 max = b.First(), min = b.First();
                    for (int i = 0; i < b.Count(); i++)
                    {
                        min = Vector3.Min(min, b[i]);
                        max = Vector3.Max(max, b[i]);
                        min = Vector3.Min(min, a[i]);
                        max = Vector3.Max(max, a[i]);
                    }
                    BoundingBox s = new BoundingBox(min, max);
                    if (s.Intersects(ray) != null)
                    {
                        // Top and bottom faces are tested as fans of triangles from G to each
                        // consecutive pair of entries. The sides are tested as quads a[i], a[i+1],
                        // b[i+1], b[i].
                        Vector3 G = Slab.G;
                        for (int i = 0; i < b.Count() - 1; i++)
                        {
                            PickingEngine.RayIntersectsPatch(ref ray, ref G, ref b[i], ref b[i + 1], ref DistanceCurrent);
                            CheckDistance(ref Distance, DistanceCurrent);
                        }
                        for (int i = 0; i < a.Count() - 1; i++)
                        {
                            PickingEngine.RayIntersectsPatch(ref ray, ref G, ref a[i], ref a[i + 1], ref DistanceCurrent);
                            CheckDistance(ref Distance, DistanceCurrent);
                        }
                        for (int i = 0; i < a.Count() - 1; i++)
                        {
                            PickingEngine.RayIntersectsPatch(ref ray, ref a[i], ref a[i + 1], ref b[i + 1], ref b[i], ref DistanceCurrent);
                            CheckDistance(ref Distance, DistanceCurrent);
                        }
                        // In the extruded branch a box hit returns here directly, so found is not
                        // used on this path.
                        if (Distance != null)
                            return true;
                        return false;
                    }
                    b = null;
                    a = null;
                }
            }
            catch (Exception exc)
            {
                Logger.Log(exc, "Error in SlabOperations>IsRayIntersect", DebugLevel.Error);
            }
            return found;
        }
        /// <summary>
        /// Check if the RayOriginal intersect any Slab, and return the minimum distance Distance
        /// </summary>
        /// <param name="Collections"></param>
        /// <param name="ray"></param>
        /// <param name="Distance"></param>
        /// <returns></returns>
        internal bool IsRayIntersected(ref Collections Collections, Ray ray, out float? Distance)
        {
            // Always tests the extruded, unshrunk solid, whatever the display settings.
            return IsRayIntersect(Collections, ray,
              true, false, out Distance);
        }
        #endregion
        #region Hi-Draw Engine
        /// <summary>
        /// Draws the local reference system of the slab.
        /// </summary>
        public void DrawReferenceSystem(Collections Collections)
        {
            Slab q = this;
            // The axis length is 20% of the shorter of edges 0–1 and 1–2: edges of 5 and 3 give
            // 0.6. The axes are lifted along E3 by half the section height, read as a
            // FrameSectionTemplateBase, so they sit on the top face.
            float length = 0;
            Vector3 p0 = Collections.Nodes.Collection[q.NodeKeys[0]].Point;
            Vector3 p1 = Collections.Nodes.Collection[q.NodeKeys[1]].Point;
            length = Math.Min((Collections.Nodes.Collection[q.NodeKeys[2]].Point - p1).Length(), (p1 - p0).Length()) * 0.2f;
            Vector3 offset = Vector3.Zero;
            FrameSectionTemplateBase section = Collections.Templates[q.SectionKey] as FrameSectionTemplateBase;
            offset = q.ReferenceSystemE3 * (section.GetH() / 2f);
            ModelDrawer.DrawReferenceSystem(q.ReferenceSystem, offset, length);
        }

        /// <summary>
        /// Draws with the current slab display settings. While a response is displayed, the given
        /// alpha is replaced by the undeformed-shape alpha. Node markers are drawn only when
        /// exactly one element is selected.
        /// </summary>
        public void Draw(Color BodyColor, Color BorderColor, float ThicknessBorder, float Alpha)
        {
            Slab slabTemp = this;
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                Alpha = ModelDrawer.AlphaUndeformed;
            Draw(BodyColor, BorderColor, ThicknessBorder, Alpha, ModelDrawer.SlabSettings.IsExtruded, ModelDrawer.SlabSettings.IsShrink, ModelDrawer.SlabSettings.ShrinkDistance);
            if (ModelSelector.NumOfElementsSelected == 1)
                ModelManagement.GeometryElementsOperations.NodeOperations.Draw(slabTemp.NodeKeys, slabTemp.Selected);
        }
        /// <summary>
        /// The colour is premultiplied by alpha, and the slab is skipped if any of its node keys is
        /// missing from the model. When Software.IsHistraSolver() is true, the slab is drawn as top
        /// and bottom faces plus, when extruded, one grey side per edge with wrap-around. Otherwise
        /// DrawBradeviaSlab draws the ribbed shape over corners 0 to 3.
        /// </summary>
        public void Draw(Color BodyColor, Color BorderColor, float ThicknessBorder, float Alpha, bool IsExtruded, bool IsShrink,
          float ShrinkDistance)
        {
            Collections Collections = Model.GetIstance().Collections;
            Slab slabTemp = this;
            #region ExitCondition
            BodyColor = BodyColor * Alpha;
            int numNode = NodeKeys.Count();
            for (int j = 0; j < numNode; j++)
                if (!Collections.Nodes.Collection.ContainsKey(slabTemp.NodeKeys[j]))
                    return;
            #endregion ExitCondition
            if (Software.IsHistraSolver())
            {
                DrawPatch(BodyColor, BorderColor, ThicknessBorder, true, IsExtruded,
                  IsShrink, ShrinkDistance);
                DrawPatch(BodyColor, BorderColor, ThicknessBorder, false, IsExtruded,
                  IsShrink, ShrinkDistance);
                //
                if (IsExtruded)
                {
                    // A border thickness of zero or more draws only the top and bottom edges of
                    // each side; a negative one draws no side outline.
                    bool ShowOnlyTopBottomContour = ThicknessBorder >= 0;
                    int numVert = numNode;
                    //
                    int i1 = 0;
                    for (int i = 0; i < numVert; i++)
                    {
                        i1 = i + 1 < numVert ? i + 1 : 0;
                        DrawPatch(Color.Gray, BorderColor, i, i1,
                          ModelDrawer.SlabSettings.IsShrink, ModelDrawer.SlabSettings.ShrinkDistance, false, ThicknessBorder, ShowOnlyTopBottomContour);
                    }
                }
                return;
            }
            else
            {
                //
                bool ShowOnlyTopBottomContour = ThicknessBorder >= 0;
                DrawBradeviaSlab(BodyColor, BorderColor, ThicknessBorder, 0, 1, 2, 3, IsExtruded, ShowOnlyTopBottomContour);
            }
        }

        /// <summary>
        /// Draws the bradevia slab.
        /// </summary>
        /// <param name="BodyColor">Color of the body.</param>
        /// <param name="ColorBorder">The color border.</param>
        /// <param name="ThicknessBorder">The thickness border.</param>
        /// <param name="NodeKey1">The node key1.</param>
        /// <param name="NodeKey2">The node key2.</param>
        /// <param name="NodeKey3">The node key3.</param>
        /// <param name="NodeKey4">The node key4.</param>
        /// <param name="IsExtruded">if set to <c>true</c> [is extruded].</param>
        /// <param name="ShowContour">if set to <c>true</c> [fill = false].</param>
        public void DrawBradeviaSlab(Color BodyColor, Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool IsExtruded, bool ShowContour=true)
        {
            // The 12 vertices from the GetVerticesFor helpers are: 0–3 the plate top at +T/2, 4–7
            // the plate underside at −T/2, and 8–11 the rib bottom a further H below, pulled in
            // along E1. Six quads are drawn from them: the plate top, the two rib sides, the rib
            // bottom, and the plate-thickness faces along edges NodeKey1–NodeKey4 and
            // NodeKey2–NodeKey3.
            Slab _this = this;
            Vector3[] vertices = null;

            if (IsExtruded)
            {
                // Rib shapes differ only in the extruded view. "cover" is drawn as a plain box of
                // top, bottom and four sides, and returns early.
                switch (CrossSection)
                {
                    case SlabCrossSectionEnum.central:
                        {
                            vertices = GetVerticesForDrawBradeviaSlabCentral(NodeKey1, NodeKey2, NodeKey3, NodeKey4);
                        }
                        break;
                    case SlabCrossSectionEnum.cover:
                        {
                            DrawPatch(BodyColor, ColorBorder, ThicknessBorder, true, IsExtruded, false, 0, true);
                            DrawPatch(BodyColor, ColorBorder, ThicknessBorder, false, IsExtruded, false, 0, IsExtruded ? false : true);
                            if (IsExtruded)
                            {
                                bool ShowOnlyTopBottomContour = ThicknessBorder >= 0;
                                DrawPatch(BodyColor, ColorBorder, 0, 1,
                                        ModelDrawer.SlabSettings.IsShrink, ModelDrawer.SlabSettings.ShrinkDistance, ShowOnlyTopBottomContour, ThicknessBorder, ShowOnlyTopBottomContour);
                                DrawPatch(BodyColor, ColorBorder, 1, 2,
                                       ModelDrawer.SlabSettings.IsShrink, ModelDrawer.SlabSettings.ShrinkDistance, ShowOnlyTopBottomContour, ThicknessBorder, ShowOnlyTopBottomContour);
                                DrawPatch(BodyColor, ColorBorder, 2, 3,
                                       ModelDrawer.SlabSettings.IsShrink, ModelDrawer.SlabSettings.ShrinkDistance, ShowOnlyTopBottomContour, ThicknessBorder, ShowOnlyTopBottomContour);
                                DrawPatch(BodyColor, ColorBorder, 3, 0,
                                       ModelDrawer.SlabSettings.IsShrink, ModelDrawer.SlabSettings.ShrinkDistance, ShowOnlyTopBottomContour, ThicknessBorder, ShowOnlyTopBottomContour);
                            }
                            vertices = null;
                            return;
                        }
                    case SlabCrossSectionEnum.left:
                        {
                            vertices = GetVerticesForDrawBradeviaSlabLeft(NodeKey1, NodeKey2, NodeKey3, NodeKey4);
                        }
                        break;
                    case SlabCrossSectionEnum.right:
                        {
                            vertices = GetVerticesForDrawBradeviaSlabRigth(NodeKey1, NodeKey2, NodeKey3, NodeKey4);
                        }
                        break;
                }
                //create the vertices necessary to draw the slab
                Vector3[] vertexPatchEps;
                // Each quad is drawn twice, once with each value of Patch.Draw's last flag, and is
                // outlined only when ShowContour is true.
                vertexPatchEps = new Vector3[4];
                vertexPatchEps[0] = vertices[0];
                vertexPatchEps[1] = vertices[1];
                vertexPatchEps[2] = vertices[2];
                vertexPatchEps[3] = vertices[3];
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, true);
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, false);

                //check if the button "ShowContour" is actived else not draw the patch contour
                if (ShowContour)
                    Polyline.Draw(ref vertexPatchEps, true, ColorBorder, ThicknessBorder);
                vertexPatchEps[0] = vertices[4];
                vertexPatchEps[1] = vertices[8];
                vertexPatchEps[2] = vertices[11];
                vertexPatchEps[3] = vertices[7];
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, true);
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, false);
                if (ShowContour)
                    Polyline.Draw(ref vertexPatchEps, true, ColorBorder, ThicknessBorder);
                vertexPatchEps[0] = vertices[9];
                vertexPatchEps[1] = vertices[5];
                vertexPatchEps[2] = vertices[6];
                vertexPatchEps[3] = vertices[10];
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, true);
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, false);
                if (ShowContour)
                    Polyline.Draw(ref vertexPatchEps, true, ColorBorder, ThicknessBorder);
                vertexPatchEps[0] = vertices[8];
                vertexPatchEps[1] = vertices[9];
                vertexPatchEps[2] = vertices[10];
                vertexPatchEps[3] = vertices[11];
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, true);
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, false);
                if (ShowContour)
                    Polyline.Draw(ref vertexPatchEps, true, ColorBorder, ThicknessBorder);
                vertexPatchEps[0] = vertices[0];
                vertexPatchEps[1] = vertices[4];
                vertexPatchEps[2] = vertices[7];
                vertexPatchEps[3] = vertices[3];
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, true);
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, false);
                if (ShowContour)
                    Polyline.Draw(ref vertexPatchEps, true, ColorBorder, ThicknessBorder);
                vertexPatchEps[0] = vertices[1];
                vertexPatchEps[1] = vertices[5];
                vertexPatchEps[2] = vertices[6];
                vertexPatchEps[3] = vertices[2];
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, true);
                Patch.Draw(ref vertexPatchEps, BodyColor, ModelDrawer.SlabSettings.Alpha, false);
                if (ShowContour)
                    Polyline.Draw(ref vertexPatchEps, true, ColorBorder, ThicknessBorder);
                vertexPatchEps = null;
            }
            else
            {
                // The flat case draws a single quad through the four chosen corners.
                // GetPatchVertices reads the global extruded setting rather than IsExtruded, so
                // the quad is offset by half the plate thickness whenever that setting is on.
                vertices = GetPatchVertices(NodeKey1, NodeKey2, NodeKey3, NodeKey4, false);
                Patch.Draw(ref vertices, BodyColor, ModelDrawer.SlabSettings.Alpha, true);
                Patch.Draw(ref vertices, BodyColor, ModelDrawer.SlabSettings.Alpha, false);

                if (ShowContour)
                    Polyline.Draw(ref vertices, true, ColorBorder, ThicknessBorder);
            }            
            vertices = null;
        }


        #region Draw Methods

        /// <summary>
        /// Textured drawing. The face is drawn with corners in both orders, 0-1-2-3 and 3-2-1-0,
        /// which GetPatchVertices turns into the top and bottom of the extruded plate. When
        /// extruded, the sides are grey with full outlines, and the nodes are drawn last.
        /// </summary>
        public void Draw(ref GraphicsDevice dev, ref Camera camera, ref Collections collections,
            Texture2D texture, Color ColorBorder, float ScaleFactor)
        {
            Slab slabTemp = this;
            DrawPatch(texture, ScaleFactor, 0, 1, 2, 3);
            DrawPatch(texture, ScaleFactor, 3, 2, 1, 0);

            //
            if (ModelDrawer.SlabSettings.IsExtruded)
            {
                Color colorExt = Color.Gray;
                DrawPatch(colorExt, ColorBorder, 0, 1,
                  ModelDrawer.SlabSettings.IsShrink, ModelDrawer.SlabSettings.ShrinkDistance, ShowContour: true,
                  ShowOnlyTopBottomContour: true);
                DrawPatch(colorExt, ColorBorder, 1, 2,
                      ModelDrawer.SlabSettings.IsShrink, ModelDrawer.SlabSettings.ShrinkDistance, ShowContour: true,
                      ShowOnlyTopBottomContour: true);
                DrawPatch(colorExt, ColorBorder, 2, 3,
                      ModelDrawer.SlabSettings.IsShrink, ModelDrawer.SlabSettings.ShrinkDistance, ShowContour: true,
                      ShowOnlyTopBottomContour: true);
                DrawPatch(colorExt, ColorBorder, 3, 0,
                      ModelDrawer.SlabSettings.IsShrink, ModelDrawer.SlabSettings.ShrinkDistance, ShowContour: true,
                      ShowOnlyTopBottomContour: true);
            }
            ModelManagement.GeometryElementsOperations.NodeOperations.Draw(slabTemp.NodeKeys);
        }

        /// <summary>
        /// Draws one vertical side face between corners NodeKey1 and NodeKey2, which are indices
        /// into NodeKeys and not node keys. The face spans the plate thickness T from −T/2 to +T/2
        /// along E3. With IsShrink each corner first moves toward G by the fraction ShrinkDistance,
        /// so 0.1 moves it 10% of the way.
        /// </summary>
        public void DrawPatch(Color BodyColor, Color BorderColor, int NodeKey1, int NodeKey2, bool IsShrink,
          float ShrinkDistance, bool ShowContour = true, float ThicknessBorder = 0,
          bool ShowOnlyTopBottomContour = true)
        {
            Slab slabTemp = this;
            Vector3[] vertices = new Vector3[4];
            Collections Collections = Model.GetIstance().Collections;
            SlabCompositeSectionTemplate objSlabSecTemplate = Collections.Templates[slabTemp.SectionKey] as SlabCompositeSectionTemplate;
            if (IsShrink)
            {
                vertices[0] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point +
                  ShrinkDistance * (slabTemp.G - Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point)
                  - 0.5f * objSlabSecTemplate.T * slabTemp.ReferenceSystemE3;
                vertices[1] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point +
                  ShrinkDistance * (slabTemp.G - Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point)
                  - 0.5f * objSlabSecTemplate.T * slabTemp.ReferenceSystemE3;
                vertices[2] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point +
                  ShrinkDistance * (slabTemp.G - Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point)
                  + 0.5f * objSlabSecTemplate.T * slabTemp.ReferenceSystemE3;
                vertices[3] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point +
                  ShrinkDistance * (slabTemp.G - Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point)
                  + 0.5f * objSlabSecTemplate.T * slabTemp.ReferenceSystemE3;

            }
            else
            {
                vertices[0] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point - 0.5f * objSlabSecTemplate.T * slabTemp.ReferenceSystemE3;
                vertices[1] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point - 0.5f * objSlabSecTemplate.T * slabTemp.ReferenceSystemE3;
                vertices[2] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point + 0.5f * objSlabSecTemplate.T * slabTemp.ReferenceSystemE3;
                vertices[3] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point + 0.5f * objSlabSecTemplate.T * slabTemp.ReferenceSystemE3;
            }
            Patch.Draw(ref vertices, BodyColor, 1f, true);
            // A full outline is drawn when ShowContour is true. Otherwise, if
            // ShowOnlyTopBottomContour is set, only edge 0–1 (bottom) and edge 2–3 (top) are
            // drawn.
            if (ShowContour)
                if (this.Selected)
                {
                    Polyline.Draw(ref vertices, true, BorderColor, ThicknessBorder);
                }
                else
                    Polyline.Draw(ref vertices, true, BorderColor, ThicknessBorder);
            else if (ShowOnlyTopBottomContour)
            {
                Polyline.Draw(vertices[0], vertices[1],
                  BorderColor, ThicknessBorder, false);
                Polyline.Draw(vertices[2], vertices[3],
                  BorderColor, ThicknessBorder, false);
            }
            vertices = null;
        }

        /// <summary>
        /// Vertices 2 and 3 repeat vertices 1 and 0, so the quad lies on the segment between the
        /// two corners.
        /// </summary>
        private void DrawPatch(Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2)
        {
            Slab slabTemp = this;
            Vector3[] vertices = new Vector3[4];
            Collections Collections = Model.GetIstance().Collections;
            vertices[0] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point;
            vertices[1] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point;
            vertices[2] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point;
            vertices[3] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point;
            Patch.Draw(ref vertices, texture, scaleFactor, true);
            vertices = null;
        }
        /// <summary>
        /// Draws the patch.
        /// </summary>
        /// <param name="BodyColor">Color of the body.</param>
        /// <param name="BorderColor">Color of the border.</param>
        /// <param name="ThicknessBorder">The thickness border.</param>
        /// <param name="TopFace">if set to <c>true</c> [top face].</param>
        /// <param name="IsExtruded">if set to <c>true</c> [is extruded].</param>
        /// <param name="IsShrink">if set to <c>true</c> [is shrink].</param>
        /// <param name="ShrinkDistance">The shrink distance.</param>
        /// <param name="ShowPatchContour">if set to <c>true</c> [show patch contour].</param>
        internal void DrawPatch(Color BodyColor, Color BorderColor, float ThicknessBorder,
          bool TopFace, bool IsExtruded, bool IsShrink,
          float ShrinkDistance, bool ShowPatchContour = true, Vector4? plane = null)
        {
            // Draws the top or bottom face from GetPatchVertices, optionally flattened onto plane.
            // The bottom face's vertex order is reversed so that its winding is opposite to the
            // top's. The array still holds the repeated first corner, now at its end for the
            // bottom face.
            Collections Collections = Model.GetIstance().Collections;
            //
            Vector3[] a = GetPatchVertices(TopFace, IsExtruded, IsShrink, ShrinkDistance);
            if (plane != null)
                for (int i = 0; i < a.Count(); i++)
                    a[i] = Operations.ProjectVector3ToPlane(plane.Value, a[i]);
            if (!TopFace)
                a = Enumerable.Reverse(a).ToArray();
            //
            Patch.Draw(ref a, BodyColor, ModelDrawer.SlabSettings.Alpha, true);
            if (ShowPatchContour)
                Polyline.Draw(ref a, true, BorderColor, ThicknessBorder);
            //
            a = null;
        }

        private Vector3[] GetPatchVertices(bool TopFace, bool IsExtruded, bool IsShrink, float ShrinkDistance)
        {
            // Returns numNode + 1 points: entries 1 to numNode are the corners and entry 0 repeats
            // entry 1. Extruded faces sit ±H/2 from the nodes along E3, using GetH of the section;
            // non-extruded ones sit on the nodes. Shrink pulls each corner toward G by the
            // fraction ShrinkDistance.
            Collections Collections = Model.GetIstance().Collections;
            Slab q = this;
            float factor = 0.5f; if (!TopFace) factor = -0.5f;
            int numNode = NodeKeys.Count();
            Vector3[] vertices = new Vector3[numNode + 1];//+1 per il template
            SlabSectionTemplateBase SlabSecTemplate = Collections.Templates[q.SectionKey] as SlabSectionTemplateBase;
            float H = (float)SlabSecTemplate.GetH();
            //========== Create Patch ==========
            if (IsExtruded)
                if (IsShrink)
                {
                    //Top Vertices
                    for (int j = 0; j < numNode; j++)
                        vertices[j + 1] = Collections.Nodes.Collection[q.NodeKeys[j]].Point +
                          ShrinkDistance * (q.G - Collections.Nodes[q.NodeKeys[j]].Point)
                          + factor * H * q.ReferenceSystemE3;
                }
                else
                    //Top Vertices NO Shrink
                    for (int j = 0; j < numNode; j++)
                        vertices[j + 1] = Collections.Nodes[q.NodeKeys[j]].Point
                          + factor * H * q.ReferenceSystemE3;
            else
            if (IsShrink)
                for (int j = 0; j < numNode; j++)
                    vertices[j + 1] = Collections.Nodes[q.NodeKeys[j]].Point
                      + ShrinkDistance * (q.G - Collections.Nodes.Collection[q.NodeKeys[j]].Point);
            else//Top Vertices NO Shrink
                for (int j = 0; j < numNode; j++)
                    vertices[j + 1] = Collections.Nodes[q.NodeKeys[j]].Point;
            // The repeated entry 0 is what lets DisplacementsCurrent pair entry i with NodeC i −
            // 1. While a response is shown, NodeC displacements scaled by ScaleFactorResponse are
            // added.
            vertices[0] = vertices[1];
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                vertices = DisplacementsCurrent(Collections, ModelDrawer.ScaleFactorResponse, vertices, false);
            return vertices;
        }

        private Vector3[] GetVerticesForDrawBradeviaSlabCentral(int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Collections Collections = Model.GetIstance().Collections;
            Slab slabTemp = this;
            Vector3[] vertexPatch = new Vector3[12];
            SlabCompositeSectionTemplate t = Collections.Templates[slabTemp.SectionKey] as SlabCompositeSectionTemplate;

            vertexPatch[0] = Collections.Nodes[slabTemp.NodeKeys[NodeKey1]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[1] = Collections.Nodes[slabTemp.NodeKeys[NodeKey2]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[2] = Collections.Nodes[slabTemp.NodeKeys[NodeKey3]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[3] = Collections.Nodes[slabTemp.NodeKeys[NodeKey4]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;

            vertexPatch[4] = Collections.Nodes[slabTemp.NodeKeys[NodeKey1]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[5] = Collections.Nodes[slabTemp.NodeKeys[NodeKey2]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[6] = Collections.Nodes[slabTemp.NodeKeys[NodeKey3]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[7] = Collections.Nodes[slabTemp.NodeKeys[NodeKey4]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;

            // b is the length of edge NodeKey1→NodeKey2 and c = b(1 − R)/2. With b = 100 and R =
            // 0.4, c = 30, so a rib pulled in by c at both ends has a bottom 40 = R·b wide.
            float b = (Collections.Nodes[slabTemp.NodeKeys[NodeKey2]].Point - Collections.Nodes[slabTemp.NodeKeys[NodeKey1]].Point).Length();
            float c = (b - t.R * b) / 2;
            // Central rib: both ends of the bottom are pulled in, the NodeKey1 and NodeKey4 side
            // along +E1 and the NodeKey2 and NodeKey3 side along −E1.
            vertexPatch[8] = vertexPatch[4] - t.H * slabTemp.ReferenceSystemE3 + c * slabTemp.ReferenceSystemE1;
            vertexPatch[9] = vertexPatch[5] - t.H * slabTemp.ReferenceSystemE3 - c * slabTemp.ReferenceSystemE1;
            vertexPatch[10] = vertexPatch[6] - t.H * slabTemp.ReferenceSystemE3 - c * slabTemp.ReferenceSystemE1;
            vertexPatch[11] = vertexPatch[7] - t.H * slabTemp.ReferenceSystemE3 + c * slabTemp.ReferenceSystemE1;
            return vertexPatch;
        }
        private Vector3[] GetVerticesForDrawBradeviaSlabLeft(int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Collections Collections = Model.GetIstance().Collections;
            Slab slabTemp = this;
            Vector3[] vertexPatch = new Vector3[12];
            SlabCompositeSectionTemplate t = Collections.Templates[slabTemp.SectionKey] as SlabCompositeSectionTemplate;
            
            vertexPatch[0] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[1] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[2] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey3]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[3] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey4]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;

            vertexPatch[4] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[5] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[6] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey3]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[7] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey4]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;

            float b = (Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].GetAs<Node>().Point - Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].GetAs<Node>().Point).Length();
            float c = (b - t.R * b) / 2;
            // Left edge rib: the NodeKey1/NodeKey4 side drops straight down, and only the other
            // side is pulled in by c, so the bottom is b − c wide.
            vertexPatch[8] = vertexPatch[4] - t.H * slabTemp.ReferenceSystemE3;
            vertexPatch[9] = vertexPatch[5] - t.H * slabTemp.ReferenceSystemE3 - c * slabTemp.ReferenceSystemE1;
            vertexPatch[10] = vertexPatch[6] - t.H * slabTemp.ReferenceSystemE3 - c * slabTemp.ReferenceSystemE1;
            vertexPatch[11] = vertexPatch[7] - t.H * slabTemp.ReferenceSystemE3;
            return vertexPatch;
        }
        private Vector3[] GetVerticesForDrawBradeviaSlabRigth(int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Collections Collections = Model.GetIstance().Collections;
            Slab slabTemp = this;
            Vector3[] vertexPatch = new Vector3[12];
            SlabCompositeSectionTemplate t = Collections.Templates[slabTemp.SectionKey] as SlabCompositeSectionTemplate;

            vertexPatch[0] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[1] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[2] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey3]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[3] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey4]].Point + 0.5f * t.T * slabTemp.ReferenceSystemE3;

            vertexPatch[4] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[5] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[6] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey3]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;
            vertexPatch[7] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey4]].Point + -0.5f * t.T * slabTemp.ReferenceSystemE3;

            float b = (Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].GetAs<Node>().Point - Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].GetAs<Node>().Point).Length();
            float c = (b - t.R * b) / 2;
            // Right edge rib, the mirror of the left one: the NodeKey1/NodeKey4 side is pulled in
            // and the NodeKey2/NodeKey3 side drops straight down.
            vertexPatch[8] = vertexPatch[4] - t.H * slabTemp.ReferenceSystemE3 + c * slabTemp.ReferenceSystemE1;
            vertexPatch[9] = vertexPatch[5] - t.H * slabTemp.ReferenceSystemE3;
            vertexPatch[10] = vertexPatch[6] - t.H * slabTemp.ReferenceSystemE3;
            vertexPatch[11] = vertexPatch[7] - t.H * slabTemp.ReferenceSystemE3 + c * slabTemp.ReferenceSystemE1;
            return vertexPatch;
        }

        private void DrawPatch(Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Collections Collections = Model.GetIstance().Collections;
            Vector3[] vertices = new Vector3[4];
            vertices = GetPatchVertices(NodeKey1, NodeKey2, NodeKey3, NodeKey4, true);
            Patch.Draw(ref vertices, texture, scaleFactor, true);
            vertices = null;
        }
        /// <summary>
        /// Gets a vertices of patch for drawing.
        /// </summary>
        /// <param name="NodeKey1">The node key1.</param>
        /// <param name="NodeKey2">The node key2.</param>
        /// <param name="NodeKey3">The node key3.</param>
        /// <param name="NodeKey4">The node key4.</param>
        /// <param name="Shrink">if set to <c>true</c> [shrink].</param>
        /// <returns></returns>
        private Vector3[] GetPatchVertices(int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool Shrink=true)
        {
            // sgn flips the offset when the corners are passed in descending order: (0,1,2,3)
            // gives the top face at +T/2, and (3,2,1,0) gives the bottom at −T/2 with reversed
            // winding. The offset follows the global extruded setting; otherwise the raw node
            // points are returned.
            Collections Collections = Model.GetIstance().Collections;
            Slab slabTemp = this;
            float sgn = 1;
            if (NodeKey1 > NodeKey4) sgn = -1;
            Vector3[] vertices = new Vector3[4];
            if (ModelDrawer.SlabSettings.IsExtruded)
            {
                SlabCompositeSectionTemplate objSlabSecTemplate = Collections.Templates[slabTemp.SectionKey] as SlabCompositeSectionTemplate;
                //the vertices are oriented or inverted according to the calling order.
                vertices[0] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point + slabTemp.ReferenceSystemE3 
                            * sgn * 0.5f * objSlabSecTemplate.T;
                vertices[1] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point + slabTemp.ReferenceSystemE3
                             * sgn * 0.5f * objSlabSecTemplate.T;
                vertices[2] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey3]].Point + slabTemp.ReferenceSystemE3
                            * sgn * 0.5f * objSlabSecTemplate.T;
                vertices[3] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey4]].Point + slabTemp.ReferenceSystemE3 
                            * sgn * 0.5f * objSlabSecTemplate.T;
            }
            else
            {
                vertices[0] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey1]].Point;
                vertices[1] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey2]].Point;
                vertices[2] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey3]].Point;
                vertices[3] = Collections.Nodes.Collection[slabTemp.NodeKeys[NodeKey4]].Point;
            }
            return vertices;
        }

        public void DrawDisplacements(ref GraphicsDevice dev, ref Camera camera, ref Collections collections, Color color,
          float Alpha, float ScaleFactor)
        {
            // Draws the slab as a displaced solid, either in one colour or, for displacement maps,
            // with per-vertex colours taken from the displacement values. Selection replaces the
            // colour, which is then premultiplied by Alpha.
            Slab q = this;
            if (q.Selected)
                color = ModelDrawer.ColorSelected;
            color *= Alpha;

            //Nodes of the patch
            Vector3[] PatchTop = GetPatchVertices(true, ModelDrawer.SlabSettings.IsExtruded, false, 0);
            Vector3[] PatchBottom = GetPatchVertices(false, ModelDrawer.SlabSettings.IsExtruded, false, 0);
            // numNode includes the repeated first vertex, so it is five for a four-node slab.
            int numNode = PatchTop.Count();
            Vector3[] PatchTopDisplaced = DisplacementsCurrent(collections, 1.0f, PatchTop, true);
            Vector3[] PatchBottomDisplaced = DisplacementsCurrent(collections, 1.0f, PatchBottom, true);

            //
            float[] ValuesTop = null, ValuesBottom = null;
            ColorModeEnum ColorMode = DefaultValues.GetColorModeEnumByResponseTypeEnum(ModelDrawer.ResponseType);
            bool IsMapResult = false;
            switch (ModelDrawer.ResponseType)
            {
                case ResponseTypeEnum.MapDisplacementsX:
                case ResponseTypeEnum.MapDisplacementsY:
                case ResponseTypeEnum.MapDisplacementsZ:
                case ResponseTypeEnum.MapDisplacementsAbsolute:
                    IsMapResult = true;
                   break;
            }
            Color[] ColorTop = null, ColorBottom = null;
            if (IsMapResult)
            {
                ColorTop = new Color[numNode]; ColorBottom = new Color[numNode];
                ValuesTop = new float[numNode]; ValuesBottom = new float[numNode];
                switch (ModelDrawer.ResponseType)
                {
                    case ResponseTypeEnum.MapDisplacementsAbsolute:
                        for (int i = 0; i < numNode; i++)
                        {
                            ValuesTop[i] = PatchTopDisplaced[i].Length();
                            ValuesBottom[i] = PatchBottomDisplaced[i].Length();
                        }
                        break;
                    case ResponseTypeEnum.MapDisplacementsX:
                        for (int i = 0; i < numNode; i++)
                        {
                            ValuesTop[i] = PatchTopDisplaced[i].X;
                            ValuesBottom[i] = PatchBottomDisplaced[i].X;
                        }
                        break;
                    case ResponseTypeEnum.MapDisplacementsY:
                        for (int i = 0; i < numNode; i++)
                        {
                            ValuesTop[i] = PatchTopDisplaced[i].Y;
                            ValuesBottom[i] = PatchBottomDisplaced[i].Y;
                        }
                        break;
                    case ResponseTypeEnum.MapDisplacementsZ:
                        for (int i = 0; i < numNode; i++)
                        {
                            ValuesTop[i] = PatchTopDisplaced[i].Z;
                            ValuesBottom[i] = PatchBottomDisplaced[i].Z;
                        }
                        break;
                }
                // With UpdateLimits set, each top and bottom value first widens the map's minimum
                // and maximum, so the colour computed next uses a range that includes it.
                for (int i = 0; i < numNode; i++)
                {
                    if (ModelDrawer.UpdateLimits)
                    {
                        Patch.SetMapValues(ValuesTop[i]);
                        Patch.SetMapValues(ValuesBottom[i]);
                    }
                    //
                  ColorTop[i] = CustomConverter.GetXNAColorFromValue(ValuesTop[i], (double)Patch.MapMaxValue, (double)Patch.MapMinValue, ColorMode, 5);
                  ColorBottom[i] = CustomConverter.GetXNAColorFromValue(ValuesBottom[i], (double)Patch.MapMaxValue, (double)Patch.MapMinValue, ColorMode, 5);
                }
            }
            //
            if (IsMapResult)
            {
                //
                Patch.Draw(PatchTop, ColorTop, ValuesTop, Alpha, true);
                Patch.Draw(PatchBottom, ColorBottom, ValuesBottom, Alpha, false);
                Color[] LateralColor = new Color[4];
                Vector3[] LateralVertex = new Vector3[4];
                float[] LateralValues= new float[4];
                // Side faces join top vertex i, bottom i, bottom i+1 and top i+1, wrapping from
                // the last entry back to entry 0; the colours and values follow the same order.
                for (int i = 0; i < numNode; i++)
                {
                    int i1 = i + 1 < numNode ? i + 1 : 0;//consider facing nodes
                    LateralColor[0] = ColorTop[i]; LateralColor[1] = ColorBottom[i];
                    LateralColor[2] = ColorBottom[i1]; LateralColor[3] = ColorTop[i1];
                    //
                    LateralVertex[0] = PatchTop[i]; LateralVertex[1] = PatchBottom[i];
                    LateralVertex[2] = PatchBottom[i1]; LateralVertex[3] = PatchTop[i1];
                    //
                    LateralValues[0] = ValuesTop[i]; LateralValues[1] = ValuesBottom[i];
                    LateralValues[2] = ValuesBottom[i1]; LateralValues[3] = ValuesTop[i1];
                    Patch.Draw(LateralVertex, LateralColor, LateralValues, Alpha, true);

                }
                LateralColor = null;
                LateralVertex = null;
                LateralValues = null;
                if (q.Selected)
                {
                    Color colorSelected = ModelDrawer.ColorSelected;
                    float thicknessSelected = ModelDrawer.ThicknessBold();
                    Polyline.Draw(ref PatchTop, true, colorSelected, thicknessSelected);
                    Polyline.Draw(ref PatchBottom, true, colorSelected, thicknessSelected);
                }
                ColorTop = null;
                ColorBottom = null;
                ValuesTop = null;
                ValuesBottom = null;
            }
            else
            {
                // Single-colour mode: faces in color with black outlines on top and bottom.
                Patch.Draw(ref PatchTop, color, Alpha, true);
                Patch.Draw(ref PatchBottom, color, Alpha, false);
                for (int i = 0; i < numNode; i++)
                {
                    int i1 = i + 1 < numNode ? i + 1 : 0;//consider facing nodes
                    Patch.Draw(PatchTop[i], PatchBottom[i], PatchBottom[i1], PatchTop[i1], color, Alpha);

                }
                Polyline.Draw(ref PatchTop, true, Color.Black, false);
                Polyline.Draw(ref PatchBottom, true, Color.Black, false);
            }
            PatchTop = null;
            PatchBottom = null;
            PatchTopDisplaced = null;
            PatchBottomDisplaced = null;
        }

        #endregion Draw Methods

        #region Displacements
        /// <summary>
        /// Adds each NodeC's displacement, times ScaleFactor, to a point array laid out like
        /// GetPatchVertices: points 0 and 1 both take NodeC 0, and point i ≥ 1 takes NodeC i − 1.
        /// With OnlyDispl the input positions are ignored, so the result is the displacement alone.
        /// NodeCKeys needs at least vectemp.Length − 1 entries, and each NodeC must exist.
        /// </summary>
        public Vector3[] DisplacementsCurrent(Collections Collections, float ScaleFactor, Vector3[] vectemp, bool OnlyDispl = false)
        {
            Slab q = this;
            int numPtrPolyline = vectemp.Count();
            Vector3[] points = new Vector3[numPtrPolyline];
            for (int i = 0; i < numPtrPolyline; i++)
            {
                if(!OnlyDispl)
                   points[i] = vectemp[i];
                if (i>0)
                {
                    NodeC nc = Collections.NodeC.Get(q.NodeCKeys[i - 1]).GetAs<NodeC>();
                    Vector3 delta = GetVector3(nc.Status.U) * ScaleFactor;
                    points[i] += delta;
                }
                else
                {
                    NodeC nc = Collections.NodeC.Get(q.NodeCKeys[i]).GetAs<NodeC>();
                    Vector3 delta = GetVector3(nc.Status.U) * ScaleFactor;
                    points[i] += delta;
                }
            }
            return points;
        }
        Vector3 GetVector3(double[] U)
        {
            // Uses only the first three entries of U, in x, y, z order, so U must have at least
            // three.
            return new Vector3(Convert.ToSingle(U[0]), Convert.ToSingle(U[1]), Convert.ToSingle(U[2]));
        }

        #endregion

        //
        public Vector3 ShearDisplacementCompnent(int IndPoint)
        {
            Vector3 v1 = new Vector3(0);
            return v1;
        }
        #endregion Hi-Draw

        #region Compute static load
        public void ComputeStaticLoad(ref Collections Collections, SortedList<int, Node> nodes, StaticLoad SL)
        {
        }

        internal void ComputeStaticLoad(ref Collections Collections, StaticLoad SL, ref Vector3 Fo)
        {
            Slab q = this;
            // The lock on this slab stops concurrent calls for the same slab from interleaving
            // their updates of Qx, Qy and Qz.
            lock (q)
            {
                Vector3 temp = Vector3.Zero;
                Vector3 force = Vector3.Zero;
                // OnElementByDir treats F[0] as a load per unit area. OnElementByAccel multiplies
                // F[0] by the plate thickness first, which is how ComputeSelfWeightLoad's output
                // is applied. The total (per-area value × Area) is added to Fo in global axes,
                // while the per-area value, rotated into local axes, goes to Qx, Qy and Qz. Any
                // other distribution leaves both at zero.
                switch (SL.Distribution)
                {
                    case LoadDistributionEnum.OnElementByDir:
                        temp = SL.F[0];
                        force = temp * q.Area;
                        Fo = Fo + force;
                        temp = q.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(temp);
                        break;
                    case LoadDistributionEnum.OnElementByAccel:
                        temp = Convert.ToSingle(q.GetThickness(Collections)) * SL.F[0];
                        force = temp * q.Area;
                        Fo = Fo + force;
                        temp = q.ReferenceSystem.GetVector3RotatedToLocalReferenceSystem(temp);
                        break;
                }
                q.Qx += temp.X;
                q.Qy += temp.Y;
                q.Qz += temp.Z;
                //
                int NumCKeys = q.NodeCKeys.Count();
                Vector3 nodalFo = new Vector3();
                Vector3 nodalForce = force / NumCKeys;
                StaticLoad nodalLoad = new StaticLoad();
                nodalLoad.F = new Vector3[2];
                nodalLoad.F[0] = nodalForce;
                for (int j = 0; j < NumCKeys; j++)
                {
                    if (Collections.NodeC.ContainsKey(q.NodeCKeys[j]))
                        ModelManagement.ComputationalElementsOperations.NodeCOperations.ComputeStaticLoad(Collections.NodeC.Get(q.NodeCKeys[j]).GetAs<NodeC>(), nodalLoad, ref nodalFo);
                }
            }
        }

        private float GetThickness(Collections Collections)
        {
            Slab q = this;
            // Returns T of the composite section, the value the drawing helpers use for plate
            // thickness, rather than GetH.
            return (Collections.Templates[q.SectionKey] as SlabCompositeSectionTemplate).T;
        }

        #endregion
        #region Mass,Damping,Stiffness and Force
        /// <summary>
        /// Calculates the force due to the self-weight of the Slab.
        /// </summary>
        /// <param name="Collections"></param>
        /// <param name="dir"></param>
        /// <returns></returns>
        public Element ComputeSelfWeightLoad(Collections Collections, Vector3 dir)
        {
            // Self-weight becomes an acceleration-type load γ·dir, which ComputeStaticLoad later
            // multiplies by thickness and area: γ 25, T 0.2 and Area 10 give a total of 50 along
            // dir. A zero unit weight returns null, so no load element is created.
            Slab q = this;
            Element Return = null;
            SlabCompositeSectionTemplate Template = Collections.Templates[q.SectionKey] as SlabCompositeSectionTemplate;
            double Gamma = (Collections.Templates[Template.MaterialKey] as MaterialBase).GetGamma();
            if (Gamma != 0)
            {
                Vector3[] vec = new Vector3[1];
                vec[0] += (float)Gamma * dir;
                Return = new StaticLoad(LoadDistributionEnum.OnElementByAccel, ElementTypeEnum.Slab, q.Key, vec, null, null);
            }
            return Return;
        }
        /// <summary>
        /// Calculates the neutral (empty) element to be loaded by area loads.
        /// </summary>
        /// <param name="Collections"></param>
        /// <param name="area"></param>
        /// <param name="an"></param>
        /// <param name="loadComb"></param>
        /// <param name="subLoadCombinationKey"></param>
        /// <param name="dirAnalisi"></param>
        /// <param name="isSeismicAnalysis"></param>
        /// <param name="LoadCombinations"></param>
        /// <param name="LoadConditions"></param>
        /// <param name="LoadTemplates"></param>
        /// <returns></returns>
        public Element ComputeAreaLoad(Collections Collections, AreaLoadElement area, Analysis an, LoadCombination loadComb,
            int subLoadCombinationKey, Vector3 dirAnalisi, bool isSeismicAnalysis,
            SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions,
            SortedList<int, LoadTemplate> LoadTemplates)
        {
            // Builds a uniform per-area load. Each template item contributes coefficient ×
            // LoadValue × direction, passed through ComputeMassNodalForce. In a seismic analysis
            // every item uses dirAnalisi; otherwise each uses its own direction. A missing
            // template logs a warning and returns null, and LoadConditions must hold every item's
            // condition key.
            Slab q = this;
            Vector3[] NodalForces = new Vector3[2];
            LoadTemplate areaLoad = null;
            if (LoadTemplates.ContainsKey(area.IdLoadTemplate))
            {
                areaLoad = LoadTemplates[area.IdLoadTemplate];
            }
            else
            {
                Logger.Log("Warning 100 in SlabOperations>ComputeAreaLoad: LoadTemplateDBClass not found", DebugLevel.Warning);
                return null;
            }
            SortedList<int, LoadTemplateItem> items = areaLoad.LoadtemplateItemList;
            // Both entries of NodalForces are filled the same way; ComputeStaticLoad's per-area
            // path reads entry 0.
            for (int i = 0; i < 2; i++)
            {
                foreach (LoadTemplateItem mf in items.Values)
                {
                    LoadCondition lc = LoadConditions[mf.IdLoadCondition];
                    Vector3 dir = mf.Dir(q);
                    if (!isSeismicAnalysis)
                        dirAnalisi = dir;
                    Vector3 ff = LoadTemplateManager.GetCoefficient(loadComb, subLoadCombinationKey, lc, mf) * mf.LoadValue * dirAnalisi;
                    LoadTemplateManager.ComputeMassNodalForce(ref ff, an, lc);
                    NodalForces[i] += ff;
                }
            }
            //
            StaticLoad temp = new StaticLoad(LoadDistributionEnum.OnElementByDir, ElementTypeEnum.Slab, q.Key, NodalForces, null, null);
            NodalForces = null;
            return temp;
        }

        /// <summary>
        /// Calculates the 2-nodes element (2d local system) to be loaded by line loads.
        /// </summary>
        /// <param name="LoadTemplateLineKey"></param>
        /// <param name="LoadTemplateLinePoints"></param>
        /// <param name="Collections"></param>
        /// <param name="NodeListSlab"></param>
        /// <returns></returns>
        public Element ComputeLineLoadFromGeometryPanel(int LoadTemplateLineKey, Vector3[] LoadTemplateLinePoints, 
            ref Collections Collections, SortedList<int, Node> NodeListSlab, Analysis an, LoadCombination loadComb, 
            int subLoadCombinationKey, Vector3 dirAnalisi, bool isSeismicAnalysis,
            SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, 
            SortedList<int, LoadTemplate> LoadTemplates, SortedList<int, SortedList<int,LoadTemplateItem>> LoadTemplateItems)
        {
            // Clips a line load to the slab. The line's two end points and the four slab edges are
            // moved into local XY, and the points where the line crosses the edges become the
            // load's two positions. A load element is returned only when two distinct crossings
            // are found; otherwise the result is null.
            Slab q = this;
            Element LoadElement = null;
            Vector2[] pp = new Vector2[2];
            Vector3[] PositionVertex = new Vector3[2];
            Vector3[] NodalForces = new Vector3[2];
            LoadTemplate line = null;
            //
            if (LoadTemplates.ContainsKey(LoadTemplateLineKey))
            {
                line = LoadTemplates[LoadTemplateLineKey];
            }
            else
            {
                Logger.Log("Warning 100 in SlabOperations>ComputeLineLoad: LoadTemplateDBClass not found", DebugLevel.Warning);
                return null;
            }
            //
            SortedList<int, LoadTemplateItem> LoadTemplateChild = LoadTemplateItems[LoadTemplateLineKey];  
            //
            int FreeVertex, ii = 0;
            Vector2 p1, p2, lp1, lp2;
            Vector3 p1Local = q.ReferenceSystem.GetVector3InLocalReferenceSystem(LoadTemplateLinePoints[0]);
            Vector3 p2Local = q.ReferenceSystem.GetVector3InLocalReferenceSystem(LoadTemplateLinePoints[1]);
            p1 = new Vector2(p1Local.X, p1Local.Y);
            p2 = new Vector2(p2Local.X, p2Local.Y);
            Vector3 pN, pNext;
            // Edges are taken with wrap-around from 3 to 0. The first crossing is always kept, and
            // a second counts only if it lies more than ToleranceNode from the first, so a line
            // through a corner, which meets two edges at one point, is not counted twice. Once two
            // crossings are found, the remaining edges are skipped.
            for (int i = 0; i < 4; i++)
            {
                FreeVertex = i == 3 ? 0 : i + 1;
                //
                pN = q.ReferenceSystem.GetVector3InLocalReferenceSystem(NodeListSlab[i].Point);
                pNext = q.ReferenceSystem.GetVector3InLocalReferenceSystem(NodeListSlab[FreeVertex].Point);
                lp1 = new Vector2(pN.X, pN.Y);
                lp2 = new Vector2(pNext.X, pNext.Y);
                //Find Intersection
                if (ii < 2 && Operations.TestIntersectionBetweenSegments(p1, p2, lp1, lp2))
                    if (Operations.FindIntersectionBetweenSegments(p1, p2, lp1, lp2, out pp[ii]))
                        if ((pp[1] - pp[0]).Length() > Operations.ToleranceNode || ii == 0)
                            ii++;
            }
            //

            if (ii == 2)
            {
                // Both end forces are built identically from the template items, and the positions
                // go back to global coordinates at local z = 0.
                for (int j = 0; j < 2; j++)
                {
                    foreach (LoadTemplateItem mf in LoadTemplateChild.Values)
                    {
                        LoadCondition lc = LoadConditions[mf.IdLoadCondition];
                        Vector3 dir = mf.Dir(q);
                        if (!isSeismicAnalysis)
                            dirAnalisi = dir;
                        Vector3 ff = LoadTemplateManager.GetCoefficient(loadComb, subLoadCombinationKey, lc, mf) * mf.LoadValue * dirAnalisi;
                        LoadTemplateManager.ComputeMassNodalForce(ref ff, an, lc);
                        NodalForces[j] += ff;
                    }
                    PositionVertex[j] = q.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(pp[j], 0));
                }
                LoadElement = new StaticLoad(LoadDistributionEnum.OnLineByLoadProjection, ElementTypeEnum.Slab, q.Key, NodalForces, null, PositionVertex);
            }
            pp = null; PositionVertex=null; NodalForces = null;
            return LoadElement;
        }

        /// <summary>
        /// Calculates the neutral element (point) to be carried by point loads.
        /// </summary>
        /// <param name="LoadTemplatePointKey"></param>
        /// <param name="LoadTemplatePointPoint"></param>
        /// <param name="Collections"></param>
        /// <param name="NodeListSlab"></param>
        /// <returns></returns>
        public Element ComputePointLoad(int LoadTemplatePointKey, Vector3 LoadTemplatePointPoint, ref Collections Collections, SortedList<int, Node> NodeListSlab, Analysis an,
            int LoadCombinationKey, int subKey, Vector3 dirAnalisi, bool isSeismicAnalysis,
            SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates, 
            SortedList<int, SortedList<int,LoadTemplateItem>> LoadTemplateItems)
        {
            // Builds a single point load at the given position. The combination, the template and
            // its items must all be present; each missing one logs its own numbered warning and
            // returns null. Items are summed as in ComputeAreaLoad, with coefficients taken for
            // the combination found by key.
            Slab q = this;
            Vector3[] vertex = new Vector3[1];
            Vector3[] NodalForces = new Vector3[1];
            LoadCombination fLC = null;
            if (LoadCombinations.ContainsKey(LoadCombinationKey))
            {
                fLC = LoadCombinations[LoadCombinationKey]; 
            }
            else
            {
                Logger.Log("Warning 100 in SlabOperations>ComputePointLoad: LoadCombinationKey not found", DebugLevel.Warning);
                return null;
            }
            //
            LoadTemplate pointLoad = null;
            if (LoadTemplates.ContainsKey(LoadTemplatePointKey))
            {
                pointLoad = LoadTemplates[LoadTemplatePointKey];
            }
            else
            {
                Logger.Log("Warning 200 in SlabOperations>ComputePointLoad: LoadTemplate not found", DebugLevel.Warning);
                return null;
            }

            SortedList<int, LoadTemplateItem> child = null; 
            if (LoadTemplateItems.ContainsKey(LoadTemplatePointKey))
            {
               child = LoadTemplateItems[LoadTemplatePointKey];
            }
            else
            {
                Logger.Log("Warning 300 in SlabOperations>ComputePointLoad: LoadTemplateItems not found", DebugLevel.Warning);
                return null;
            }
            //
            foreach (LoadTemplateItem mf in child.Values)
            {
                LoadCondition lc = LoadConditions[mf.IdLoadCondition];
                Vector3 dir = mf.Dir(q);
                if (!isSeismicAnalysis)
                    dirAnalisi = dir;
                Vector3 ff = LoadTemplateManager.GetCoefficient(fLC, subKey, lc, mf) * mf.LoadValue * dirAnalisi;
                LoadTemplateManager.ComputeMassNodalForce(ref ff, an, lc);//mass
                NodalForces[0] += ff;
            }
            //
            vertex[0] = LoadTemplatePointPoint;
            return new StaticLoad(LoadDistributionEnum.Point, ElementTypeEnum.Slab, q.Key, NodalForces, null, vertex);
        }
        #endregion
        #region ComputeAff
        /// <summary>
        /// Computes the afference matrices of the slab to the degrees of freedom of its NodeCs.
        /// </summary>
        /// <param name="gdl_in">The number of degrees of freedom already assigned.</param>
        /// <returns>Returns the number of new degrees of freedom, 0 if a NodeC is missing</returns>
        public override int ComputeAff(int gdl_in)
        {
            // Every NodeC key must resolve; one missing key logs an error and returns 0 before Aff
            // or DimAffTot is touched.
            Slab q = this;
            int added = 0;
            Collections Collections = Model.GetIstance().Collections;
            bool allNodeCsFound = true;
            List<NodeC> vc = new List<NodeC>();
            for (int i = 0; i < q.NodeCKeys.Count(); i++)
            {
                int key = q.NodeCKeys[i];
                if (Collections.NodeC.Collection.ContainsKey(key))
                    vc.Add(Collections.NodeC.Get(key).GetAs<NodeC>());
                else
                {
                    allNodeCsFound = false;
                    Logger.Log("Error in SlabOperations.ComputeAff: NodeC not found (Key = " + key.ToString(), DebugLevel.Error);
                }
            }
            if (!allNodeCsFound) return 0;
            //
            int nodeCCount = q.NodeCKeys.Count();
            // The row layout matches ComputeK: rows 0–1 are the hub, and rows 2l+2 and 2l+3 are
            // the two local in-plane directions at NodeC l. With four NodeCs, nn = 10.
            int nn = nodeCCount * 2 + 2;
            q.DimAffTot = nn;
            AfferenceMatrix.Init(q.Aff, nn);
            double[] versor = new double[3];
            // The hub has no node of its own, so its two unknowns become new global unknowns
            // gdl_in + 1 and gdl_in + 2 with weight 1. added ends at 2, which is the value
            // returned.
            for (int Nc = 0; Nc < 2; Nc++)
            {
                added++;
                q.Aff[Nc].Add_Gdl(gdl_in + added);
                q.Aff[Nc].Add_Alfa(1);
            }
            for (int l = 0; l < nodeCCount; l++)
            {
                NodeC nc = vc[l];
                // Each local direction c is expressed through the NodeC's three global-direction
                // afferences, with weight = NodeC weight × component j of local axis c. Components
                // and products at or below 1e-6 in magnitude are skipped. Example: axis (0.6, 0.8,
                // 0) and a NodeC whose x row is unknown 5 with weight 1 adds unknown 5 with weight
                // 0.6 to row 2l+2+c.
                for (int c = 0; c < 2; c++)//local direction
                    for (int j = 0; j < 3; j++)//global direction
                    {
                        versor[j] = q.ReferenceSystem.GetVersorCoordinate(c, j);
                        if (Math.Abs(versor[j]) > 1e-06)
                            for (int h = 0; h < nc.Aff[j].N; h++)
                            {
                                int agdl = nc.Aff[j].Read_Gdl(h);
                                double alfa = nc.Aff[j].Read_Alfa(h) * versor[j];
                                if (Math.Abs(alfa) > 1e-06)
                                {
                                    q.Aff[2 * l + 2 + c].Add_Gdl(agdl);
                                    q.Aff[2 * l + 2 + c].Add_Alfa(alfa);
                                }
                            }
                    }
            }
            return added;
        }
        #endregion ComputeAff
        #region Afference coefficient Point Load
        /// <summary>
        /// Point afference of the slab to the global degree of the point load.
        /// </summary>
        /// <returns>Returns true.</returns>
        public bool PointAfference(ref Collections Collections, Vector3 n, int k, ref AfferenceMatrix aff, Element Int, int DirLoc)
        {
            // Fills aff with the seven coefficients from FindAff_p_v for the interface axis chosen
            // by DirLoc: 1 → e1, 2 → e2, 3 → e3. Any other DirLoc leaves all coefficients zero.
            // Always returns true.
            Slab q = this;
            if (Int.TypeElem == ElementTypeEnum.Interface)
                Int = (Interface)Int;
            else if (Int.TypeElem == ElementTypeEnum.InterfaceMF)
                Int = (InterfaceMF)Int;
            double[] Coeff = new double[7];
            if (DirLoc == 2)
                FindAff_p_v(ref Collections, q, k, n, Int.ReferenceSystem.e2, ref Coeff);
            else if (DirLoc == 1)
                FindAff_p_v(ref Collections, q, k, n, Int.ReferenceSystem.e1, ref Coeff);
            else if (DirLoc == 3)
                FindAff_p_v(ref Collections, q, k, n, Int.ReferenceSystem.e3, ref Coeff);
            aff.SetFromCoefficients(Coeff, 7);
            return true;
        }

        public void PointAfference(int IndVert, Node _n, Vector3 Dir,
          ref AfferenceMatrix Aff, bool trasl, bool rotation, bool shear)
        {
            // For translation, each non-zero component of Dir adds the first unknown of afference
            // rows 0, 1 and 2 respectively, weighted by that component.
            Slab q = this;
            if (trasl)
            {
                if (Dir.X != 0)
                {
                    Aff.Add_Gdl(q.Aff[0].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[0].Read_Alfa(0) * Dir.X);
                }
                if (Dir.Y != 0)
                {
                    Aff.Add_Gdl(q.Aff[1].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[1].Read_Alfa(0) * Dir.Y);
                }
                if (Dir.Z != 0)
                {
                    Aff.Add_Gdl(q.Aff[2].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[2].Read_Alfa(0) * Dir.Z);
                }
            }
            if (shear && IndVert > 0)
            {
                Vector3 m = q.ShearDisplacementCompnent(IndVert - 1);
                if (Dir.X * m.X != 0)
                {
                    Aff.Add_Gdl(q.Aff[6].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[6].Read_Alfa(0) * (Dir.X * m.X));
                }
                if (Dir.Y * m.Y != 0)
                {
                    Aff.Add_Gdl(q.Aff[6].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[6].Read_Alfa(0) * (Dir.Y * m.Y));
                }
                if (Dir.Z * m.Z != 0)
                {
                    Aff.Add_Gdl(q.Aff[6].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[6].Read_Alfa(0) * (Dir.Z * m.Z));
                }
            }
        }
        public static void FindAff_p_v(ref Collections Collections, Slab q, int nl, Vector3 n, Vector3 a, ref double[] Coeff)
        {
            // All seven entries are reset first, so Coeff must have length at least 7. Entries 0–2
            // are the direction a, and 3–5 the cross product (n − G) × a: n − G = (1, 0, 0) with a
            // = (0, 1, 0) gives (0, 0, 1).
            int l;
            for (l = 0; l < 7; l++)
                Coeff[l] = 0;
            Vector3 dn = new Vector3();
            dn.X = n.X - q.G.X;
            dn.Y = n.Y - q.G.Y;
            dn.Z = n.Z - q.G.Z;
            Coeff[0] = a.X;
            Coeff[1] = a.Y;
            Coeff[2] = a.Z;
            Coeff[3] = -dn.Z * a.Y + dn.Y * a.Z;
            Coeff[4] = dn.Z * a.X - dn.X * a.Z;
            Coeff[5] = -dn.Y * a.X + dn.X * a.Y;
            Coeff[6] = Vector3.Dot(GetDisplacementFromShearDOF(ref Collections, q, n, 1), a);
        }
        private static Vector3 GetDisplacementFromShearDOF(ref Collections Collections, Slab q, Vector3 n, float mult)
        {
            return new Vector3();
        }
        #endregion Afference coefficient Point Load

        internal static void DrawLoadAreaPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Slab s
            , Color BodyColor, float Alpha, Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, float LoadValue, Vector3 LoadDir)
        {
            // Draws an area load as a box of arrows above the slab. The corners are lifted to the
            // highest corner's Z so the load plane is level, and each tail sits LoadValue·LoadDir
            // back from its head: LoadDir (0, 0, −1) with LoadValue 2 puts the tails 2 above the
            // heads. Passing the corners in descending order (NodeKey1 > NodeKey2) flips that
            // offset.
            int[] nodes = s.GetNodeKeysList();
            float zMax = 0;
            Vector3[] Delta = new Vector3[4];
            zMax = Collections.Nodes.Collection[nodes[0]].Point.Z;
            for (int j = 1; j < 4; j++)
                zMax = Math.Max(zMax, Collections.Nodes.Collection[nodes[j]].Point.Z);
            Delta[NodeKey1] = new Vector3(0, 0, zMax - Collections.Nodes.Collection[nodes[NodeKey1]].Point.Z);
            Delta[NodeKey2] = new Vector3(0, 0, zMax - Collections.Nodes.Collection[nodes[NodeKey2]].Point.Z);
            Delta[NodeKey3] = new Vector3(0, 0, zMax - Collections.Nodes.Collection[nodes[NodeKey3]].Point.Z);
            Delta[NodeKey4] = new Vector3(0, 0, zMax - Collections.Nodes.Collection[nodes[NodeKey4]].Point.Z);
            float sgn = 1; if (NodeKey1 > NodeKey2) sgn = -1;
            Vector3 tailOffset = Vector3.Multiply(LoadDir, sgn * -LoadValue);
            Vector3[] arrowTails = new Vector3[4];
            Vector3[] arrowHeads = new Vector3[4];
            //
            arrowTails[0] = Collections.Nodes.Collection[nodes[NodeKey1]].Point; arrowTails[0] += tailOffset + Delta[NodeKey1];
            arrowTails[1] = Collections.Nodes.Collection[nodes[NodeKey2]].Point; arrowTails[1] += tailOffset + Delta[NodeKey2];
            arrowTails[2] = Collections.Nodes.Collection[nodes[NodeKey3]].Point; arrowTails[2] += tailOffset + Delta[NodeKey3];
            arrowTails[3] = Collections.Nodes.Collection[nodes[NodeKey4]].Point; arrowTails[3] += tailOffset + Delta[NodeKey4];
            //
            arrowHeads[0] = Collections.Nodes.Collection[nodes[NodeKey1]].Point; arrowHeads[0] += Delta[NodeKey1];
            arrowHeads[1] = Collections.Nodes.Collection[nodes[NodeKey2]].Point; arrowHeads[1] += Delta[NodeKey2];
            arrowHeads[2] = Collections.Nodes.Collection[nodes[NodeKey3]].Point; arrowHeads[2] += Delta[NodeKey3];
            arrowHeads[3] = Collections.Nodes.Collection[nodes[NodeKey4]].Point; arrowHeads[3] += Delta[NodeKey4];
            //
            ModelDrawer.DrawArrow(arrowTails[0], arrowHeads[0], ColorBorder, 1);
            ModelDrawer.DrawArrow(arrowTails[1], arrowHeads[1], ColorBorder, 1);
            ModelDrawer.DrawArrow(arrowTails[2], arrowHeads[2], ColorBorder, 1);
            ModelDrawer.DrawArrow(arrowTails[3], arrowHeads[3], ColorBorder, 1);
            // The tail face is drawn with its corners reversed and then outlined, and four side
            // patches join heads to tails.
            Patch.Draw(arrowTails[3], arrowTails[2], arrowTails[1], arrowTails[0], BodyColor, Alpha);
            Polyline.Draw(ref arrowTails, true, ColorBorder, false);
            Patch.Draw(arrowHeads[0], arrowTails[0], arrowTails[1], arrowHeads[1], BodyColor, Alpha);
            Patch.Draw(arrowHeads[1], arrowTails[1], arrowTails[2], arrowHeads[2], BodyColor, Alpha);
            Patch.Draw(arrowHeads[2], arrowTails[2], arrowTails[3], arrowHeads[3], BodyColor, Alpha);
            Patch.Draw(arrowHeads[3], arrowTails[3], arrowTails[0], arrowHeads[0], BodyColor, Alpha);
            arrowTails = null; arrowHeads = null;
        }

        internal static void DrawLoadAreaPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Slab s
  , Color BodyColor, float Alpha, Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, float LoadValue, Vector3 LoadDir, LoadTemplateItem ltAreaLoad, LoadTemplate ltVaultLoad)
        {
            // Same drawing, but the base height comes from GetTopHeightVaultLoad when a vault load
            // template is given, and from GetTopHeightVault otherwise.
            int[] nodes = s.GetNodeKeysList();
            float zMax = 0;
            if (ltVaultLoad != null)
            {
                zMax = s.GetTopHeightVaultLoad();
            }
            else
            {
                zMax = s.GetTopHeightVault();
            }
            Vector3[] Delta = new Vector3[4];
            
            // A projected area load recomputes the level from the highest corner, as in the other
            // overload. Otherwise every corner is raised by the same zMax, which keeps the slab's
            // own slope.
            if (ltAreaLoad.IsProjected)
            {
                zMax = Collections.Nodes.Collection[nodes[0]].Point.Z;
                for (int j = 1; j < 4; j++)
                    zMax = Math.Max(zMax, Collections.Nodes.Collection[nodes[j]].Point.Z);
                Delta[NodeKey1] = new Vector3(0, 0, zMax - Collections.Nodes.Collection[nodes[NodeKey1]].Point.Z);
                Delta[NodeKey2] = new Vector3(0, 0, zMax - Collections.Nodes.Collection[nodes[NodeKey2]].Point.Z);
                Delta[NodeKey3] = new Vector3(0, 0, zMax - Collections.Nodes.Collection[nodes[NodeKey3]].Point.Z);
                Delta[NodeKey4] = new Vector3(0, 0, zMax - Collections.Nodes.Collection[nodes[NodeKey4]].Point.Z);
            }
            else
            {
                Delta[0] = new Vector3(0, 0, zMax);
                Delta[1] = new Vector3(0, 0, zMax);
                Delta[2] = new Vector3(0, 0, zMax);
                Delta[3] = new Vector3(0, 0, zMax);
            }
            float sgn = 1; if (NodeKey1 > NodeKey2) sgn = -1;
            Vector3 tailOffset = Vector3.Multiply(LoadDir, sgn * -LoadValue);
            Vector3[] arrowTails = new Vector3[4];
            Vector3[] arrowHeads = new Vector3[4];
            //
            arrowTails[0] = Collections.Nodes.Collection[nodes[NodeKey1]].Point; arrowTails[0] += tailOffset + Delta[NodeKey1];
            arrowTails[1] = Collections.Nodes.Collection[nodes[NodeKey2]].Point; arrowTails[1] += tailOffset + Delta[NodeKey2];
            arrowTails[2] = Collections.Nodes.Collection[nodes[NodeKey3]].Point; arrowTails[2] += tailOffset + Delta[NodeKey3];
            arrowTails[3] = Collections.Nodes.Collection[nodes[NodeKey4]].Point; arrowTails[3] += tailOffset + Delta[NodeKey4];
            //
            arrowHeads[0] = Collections.Nodes.Collection[nodes[NodeKey1]].Point; arrowHeads[0] += Delta[NodeKey1];
            arrowHeads[1] = Collections.Nodes.Collection[nodes[NodeKey2]].Point; arrowHeads[1] += Delta[NodeKey2];
            arrowHeads[2] = Collections.Nodes.Collection[nodes[NodeKey3]].Point; arrowHeads[2] += Delta[NodeKey3];
            arrowHeads[3] = Collections.Nodes.Collection[nodes[NodeKey4]].Point; arrowHeads[3] += Delta[NodeKey4];
            //
            ModelDrawer.DrawArrow(arrowTails[0], arrowHeads[0], ColorBorder, 1);
            ModelDrawer.DrawArrow(arrowTails[1], arrowHeads[1], ColorBorder, 1);
            ModelDrawer.DrawArrow(arrowTails[2], arrowHeads[2], ColorBorder, 1);
            ModelDrawer.DrawArrow(arrowTails[3], arrowHeads[3], ColorBorder, 1);

            Patch.Draw(arrowTails[3], arrowTails[2], arrowTails[1], arrowTails[0], BodyColor, Alpha);
            Polyline.Draw(ref arrowTails, true, ColorBorder, false);
            Patch.Draw(arrowHeads[0], arrowTails[0], arrowTails[1], arrowHeads[1], BodyColor, Alpha);
            Patch.Draw(arrowHeads[1], arrowTails[1], arrowTails[2], arrowHeads[2], BodyColor, Alpha);
            Patch.Draw(arrowHeads[2], arrowTails[2], arrowTails[3], arrowHeads[3], BodyColor, Alpha);
            Patch.Draw(arrowHeads[3], arrowTails[3], arrowTails[0], arrowHeads[0], BodyColor, Alpha);
            arrowTails = null; arrowHeads = null;
        }

        /// <summary>
        /// Generates the output data of the forces.
        /// </summary>
        /// <param name="coll"></param>
        /// <param name="elements"></param>
        /// <param name="AnalysisKey"></param>
        /// <param name="Combination"></param>
        /// <param name="Step"></param>
        /// <param name="coeff"></param>
        /// <param name="values"></param>
        internal static void GetForces(Collections coll, List<Element> elements, int AnalysisKey, int Combination, int Step,
          double[] coeff, out double[] values)
        {
            // For each slab in the list, every interface whose first or second parent is that slab
            // is found. Each stored interface force is turned into global axes and dotted with
            // coeff, so coeff (0, 0, 1) sums vertical components. values has one entry per stored
            // state, is sized from the first interface found, and stays null when none is found.
            // Every element is cast to Slab.
            values = null;
            for (int c = 0; c < elements.Count(); c++)
            {
                var q = elements[c] as Slab;
                //Extract the total set of surface elements related to the slab and read their stiffnes
                var spws = from ii in coll.Interfaces.Collection.Values.AsParallel().Cast<Interface>()
                           where (ii.ParentElementKey1 == q.Key && ii.ParentTypeElement1 == q.TypeElem) ||
                                 (ii.ParentElementKey2 == q.Key && ii.ParentTypeElement2 == q.TypeElem)
                           select ii;
                //
                //Read results for surface element and transfer them to the slab
                //note: currently their is only a validation of these forces in terms of the global coordinate system
                Vector3 temp;
                foreach (Interface k in spws)
                {
                    List<InterfaceState> sts = DatabaseManager.database.GetByStepParent<InterfaceState>(DatabaseBase.Tables.InterfaceStates, AnalysisKey,
                        Combination, Step, k.Key).ToList();
                    if (values == null) values = new double[sts.Count()];
                    for (int r = 0; r < sts.Count(); r++)
                    {
                        temp = k.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(sts[r].Forces);
                        values[r] += temp.X * coeff[0] + temp.Y * coeff[1] + temp.Z * coeff[2];
                    }
                }
            }
        }

        /// <summary>
        /// Generates the output data of the displacements.
        /// </summary>
        /// <param name="coll"></param>
        /// <param name="elements"></param>
        /// <param name="AnalysisKey"></param>
        /// <param name="Combination"></param>
        /// <param name="Step"></param>
        /// <param name="coeff"></param>
        /// <param name="values"></param>
        internal static void GetDisplacements(Collections coll, List<Element> elements, int AnalysisKey, int Combination, int Step,
          double[] coeff, out double[] values)
        {
            values = null;
        }

        /// <summary>
        /// Gets the normal to the slab oriented as v, or v if the load is not projected.
        /// </summary>
        public static Vector3 GetNormalToSlab(Slab q, ref Collections collections, Vector3 v, bool isProjected)
        {
            // For a projected load, the unit normal from (n1 − n0) × (n3 − n0) is returned,
            // flipped to the same side as v: normal (0, 0, 1) with v (0, 0, −5) gives (0, 0, −1).
            // Otherwise v is returned unchanged and is not normalised.
            if (isProjected)
            {
                Vector3 normal;
                Node n0;
                collections.Nodes.Collection.TryGetValue(q.NodeKeys[0], out n0);
                Node n1;
                collections.Nodes.Collection.TryGetValue(q.NodeKeys[1], out n1);
                Node n3;
                collections.Nodes.Collection.TryGetValue(q.NodeKeys[3], out n3);
                normal = Vector3.Normalize(Vector3.Cross(n1.GetAs<Node>().Point - n0.Point, n3.Point - n0.Point));
                if (Vector3.Dot(normal, v) < 0)
                    normal *= -1;
                return normal;
            }
            return v;
        }

        public static void UpdateLoadVector(Slab Slab, LinearSystem A)
        {
        }

        #region Restraints
        public void FindNearRestraint(Collections Collections, int key)
        {
            // Looks up the slab with the given key and runs the search on it, not on this
            // instance; an unknown key does nothing.
            if (Collections.Slabs.Collection.ContainsKey(key))
                Collections.Slabs.Get(key).GetAs<Slab>().FindNearRestraint(Collections);
        }
        public void FindNearRestraint(Collections Collections)
        {
            // Each of the four edges, wrapping from corner 3 to 0, is passed as a four-point list
            // to both the line-restraint and the surface-restraint search.
            Slab q = this;
            List<Vector3> lateral;
            for (int i = 0; i < 4; i++)
            {
                lateral = q.GetVerticesLateral(Collections, i, i + 1 == 4 ? 0 : i + 1);
                ModelManagement.GeometryElementsOperations.GeometryLineRestraintOperations.FindNearRestraint(Collections, lateral);
                ModelManagement.GeometryElementsOperations.SurfaceRestraintOperations.FindNearRestraint(Collections, lateral);
                lateral = null;
            }
        }
        private List<Vector3> GetVerticesLateral(Collections Collections, int NodeKey1, int NodeKey2)
        {
            // Points 2 and 3 repeat points 1 and 0, so the list describes the edge segment as a
            // quad of zero width.
            Slab q = this;
            return new List<Vector3>()
            {
                Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point,
                Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point,
                Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point,
                Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point
            };
        }
        #endregion Restraints

        #region Delete
        public override void Delete(Collections collections, UndoElement undoEl = null)
        {
            // Nothing happens if the slab is not in the collection. Otherwise its nodes are cloned
            // into undoEl, once each, and put into the indirect selection, and the slab is removed
            // from each NodeC's slave list and from its parent's slab list. The slab itself is
            // removed last.
            Slab q = this;
            if (collections.Slabs.Collection.ContainsKey(q.Key))
            {
                //check others interface connections
                foreach (int key in q.NodeKeys)
                {
                    if (collections.Nodes.Collection.ContainsKey(key))
                    {
                        Node node = collections.Nodes.Get(key).GetAs<Node>();
                        if (undoEl != null)
                            if (!UndoElement.ChildrenContainElement(undoEl.Children, node.Key, node.TypeElem))
                                undoEl.Children.Add(node.Clone());
                        ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                }
                foreach (int key in q.NodeCKeys)
                {
                    if (collections.NodeC.Collection.ContainsKey(key))
                    {
                        NodeC node = collections.NodeC.Get(key).GetAs<NodeC>();
                        // The slave list is walked backwards so RemoveAt does not shift entries
                        // still to be checked, and every matching entry is removed, not just the
                        // first.
                        for (int i = node.SlaveElements.Count - 1; i >= 0; i--)
                        {
                            var elem = node.SlaveElements[i];
                            if (elem.Key == q.Key && elem.Value == q.TypeElem)
                            {
                                node.SlaveElements.RemoveAt(i);
                            }
                        }
                        ModelManagement.ComputationalElementsOperations.NodeCOperations.AddNodeCInCollectionsIndirectSelected(collections, node, q.TypeElem);
                    }
                }

                if (q.ParentTypeElement != ElementTypeEnum.None)
                {
                    Element e = collections.TryGetElement(q.ParentKey, q.ParentTypeElement);
                    if (e != null)
                    {
                        List<int> l = e.GetSlabKeysList();
                        if (l != null)
                        {
                            l.Remove(q.Key);
                        }
                    }
                }
                collections.Slabs.RemoveByKey(q.Key);
            }
        }
        #endregion

        #region Copy
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            // Copies each directly selected slab shifted by dx. The clone loses its selection,
            // name and parent, its origin moves by dx, and each node key is replaced by the key of
            // the node that TranslateNode returns. Copying stops at the first slab that
            // AddInCollection rejects, and the method then returns true.
            Node SlabNode;
            bool error = false;
            int r;
            foreach (Slab t in ModelSelector.CollectionsDirectSelected.Slabs.Collection.Values)
            {
                Slab q = t.Clone<Slab>();
                q.Selected = false;
                q.Name = null;
                q.ReferenceSystem.Origin += dx;
                q.ParentKey = -1;
                q.ParentTypeElement = ElementTypeEnum.None;
                r = -1;
                foreach (int key in t.NodeKeys)
                {
                    r++;
                    SlabNode = collections.Nodes.Get(key).GetAs<Node>();
                    SlabNode = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, SlabNode, dx);
                    q.NodeKeys[r] = SlabNode.Key;
                }
                error = q.AddInCollection(collections);
                if (error) break;
            }
            return error;
        }
        /// <summary>
        /// Two slabs are the same when their sorted node key lists match, regardless of order or
        /// orientation. Returns false at once when the model has no slabs.
        /// </summary>
        internal static bool CatchSame(ref Collections Collections, Slab _p)
        {
            if (Collections.Slabs.Count == 0)
                return false;
            int[] nodekeys;
            Slab q = new Slab();
            q.NodeKeys = Operations.OrdinaVettore(_p.NodeKeys);
            foreach (Slab p in Collections.Slabs.Collection.Values)
            {
                nodekeys = new int[p.NodeKeys.Count()];
                nodekeys = Operations.OrdinaVettore(p.NodeKeys);
                var f = true;
                for (int i = 0; i < p.NodeKeys.Count(); i++)
                    f = f && nodekeys[i] == q.NodeKeys[i];
                if (f)
                    return true;
                nodekeys = null;
            }
            return false;
        }
        internal bool AddInCollection(Collections collections)
        {
            // Returns true on failure and false on success. A slab whose node set matches an
            // existing one, or one with a zero-length edge, is rejected with a message, and the
            // indirect selection is deleted.
            Slab q = this;
            if (CatchSame(ref collections, q))
            {
                MessageBoxWindow.Show("Slab is coincident with another existing Slab!", Software.NameHiStrA,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }
            Vector3[] vert = new Vector3[q.NodeKeys.Count()];
            int d = 0; Node node;
            foreach (int key in q.NodeKeys)
            {
                node = collections.Nodes.Get(key).GetAs<Node>();
                vert[d++] = node.Point;
            }
            var nv = new SortedList<int, Node>();
            int numV = q.NodeKeys.Count();
            q.NodeCKeys = new int[numV];
            // For each corner, an existing NodeC matching the node and the selected elements is
            // reused. Otherwise a new NodeC is created whose masters are the selected elements
            // containing the node, or the node itself when no element does. Either way
            // NodeCKeys[i] pairs with NodeKeys[i].
            for (int i = 0; i < q.NodeKeys.Count(); i++)
            {
                Node r = collections.Nodes.Get(q.NodeKeys[i]).GetAs<Node>();
                nv.Add(i, r);
                NodeC nkt = null;
                if (ModelManagement.ComputationalElementsOperations.NodeCOperations.IsSame(collections, r, ModelDesigner.ElementsSelected, out nkt))
                {
                    q.NodeCKeys[i] = nkt.Key;
                }
                else
                {
                    nkt = new NodeC();
                    nkt.NodeKey = r.Key;
                    foreach (Element eli in ModelDesigner.ElementsSelected)
                    {
                        if (eli.GetNodeKeysList().Contains(r.Key))
                        {
                            nkt.MasterElements.Add(new KeyElementTypePair(eli.Key,eli.TypeElem));
                        }
                    }
                    if (nkt.MasterElements.Count() == 0)
                    {
                        nkt.MasterElements.Add(new KeyElementTypePair(r.Key,r.TypeElem));
                    }
                    collections.NodeC.Insert(nkt);
                    q.NodeCKeys[i] = nkt.Key;
                }
            }
            if (q.SetGeometry(vert))
            {
                MessageBoxWindow.Show("Unable to add Slab: Slab has an edge of zero length!", Software.NameHiStrA,
                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }
            
            vert = null;
            // After insertion, the slab is also registered in the indirect selection under that
            // collection's next key.
            collections.Slabs.Insert(q);
            int newKey = ModelSelector.CollectionsIndirectSelected.Slabs.newKey;
            ModelSelector.CollectionsIndirectSelected.Slabs.Collection.TryAdd(newKey, q);
            //edges of the slab
            q.SlabEdges = new SlabEdge[q.NodeCKeys.Count()];
            int a = 0;
            foreach (int key in q.NodeCKeys)
            {
                collections.NodeC.Get(key).GetAs<NodeC>().SlaveElements.Add(new KeyElementTypePair(q.Key, q.TypeElem));
                q.SlabEdges[a] = new SlabEdge() { ParentKey = q.Key, Key = a, Alpha = 0 };
                a++;
            }
            //
            ModelManagement.ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects
                (collections, q.KeyGroupObjects, q.Key, q.TypeElem);
            return false;
        }

        #endregion Copy
        #region MagnetCatch
        internal static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection,
          ViewTypeEnum ViewType, Collections collections,
          Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, bool IsComputational)
        {
            
            // Returns at the first slab that yields a snap. Outside computational mode, slabs
            // created by another element are ignored.
            if (!ModelDrawer.SlabSettings.IsVisible)
                return false;
            foreach (Slab q in collections.Slabs.Collection.Values)
                if ((IsComputational || q.ParentTypeElement == ElementTypeEnum.None) && q.FindSnap(ref found, ViewDirection, ViewType, collections,
                  ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                    return true;
            return false;
        }
        private bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection,
          ViewTypeEnum ViewType, Collections collections,
          Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            // For an extruded slab the top face, the bottom face and the four vertical edges are
            // tried in that order. Edge i pairs pp[i] with ppinv[3 − i], the same corner on the
            // other face, because ppinv lists the corners in reverse. Otherwise only the quad
            // through the nodes is tried.
            var s = this;
            if (!s.IsVisible(ViewDirection, ViewType)) return false;
            Vector3[] pp; Vector3[] ppinv;
            //IsExtruded
            if (ModelDrawer.SlabSettings.IsExtruded)
            {
                pp = s.GetPatchVertices(0, 1, 2, 3, false);
                if (ModelSnapOperations.FindSnap(ref found, pp, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                {
                    ppinv = null;
                    pp = null;
                    return true;
                }
                ppinv = s.GetPatchVertices(3, 2, 1, 0, false);
                if (ModelSnapOperations.FindSnap(ref found, ppinv, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                {
                    ppinv = null;
                    pp = null;
                    return true;
                }

                //Check lateral edges
                var main = new Vector3[2];
                for (int i = 0; i < 4; i++)
                {
                    main[0] = pp[i]; main[1] = ppinv[3 - i];
                    if (ModelSnapOperations.FindSnap(ref found, main, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    {
                        main = null;
                        ppinv = null;
                        pp = null;
                        return true;
                    }
                }

                main = null;
                ppinv = null;
                pp = null;
                return false;
            }
            pp = s.GetPatchVertices(0, 1, 2, 3, false);
            var z = ModelSnapOperations.FindSnap(ref found, pp, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true);

            pp = null;
            return z;
        }
        #endregion

        /// <summary>
        /// A duplicated first entry is added so DisplacementsCurrent pairs corner i with NodeC i;
        /// it is dropped from the returned four points.
        /// </summary>
        public Vector3[] GetNodeDisplacement(Collections collections)
        {
            // Only displacements are returned, not displaced positions, because OnlyDispl is true.
            Vector3[] points = new Vector3[5];
            for (int i = 0; i < 4; i++)
                points[i + 1] = collections.Nodes.Get(NodeKeys[i]).GetAs<Node>().Point;
            points[0] = points[1];
            points = DisplacementsCurrent(collections, 1f, points, true).Skip(1).ToArray();
            return points;
        }

        #region Output
        /// <summary>
        /// Header row for the first input sheet: id, four nodes, four thickness columns and four
        /// normal columns.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersSlabInput1()
        {
            return new List<ExcelHeader>
            {
                new ExcelHeader("Id", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Node1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Node2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Node3", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Node4", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Thick1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Thick2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Thick3", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Thick4", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Norm1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Norm2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Norm3", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Norm4", ExcelHeaderTypeEnum.String)
            };
        }
        public static List<object> GetExcelHeadersDimensionSlabInput1()
        {
            return new List<object>
            {
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless
            };
        }
        /// <summary>
        /// Only the slab name is written for this sheet.
        /// </summary>
        public List<object> GetExcelValuesSlabInput1(Collections Collections)
        {
            return new List<object> { Name };
        }
        public static List<ExcelHeader> GetExcelHeadersSlabInput2()
        {
            return new List<ExcelHeader>
            {
                new ExcelHeader("Id", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Section", ExcelHeaderTypeEnum.String),
                new ExcelHeader("AreaLoad", ExcelHeaderTypeEnum.String),
                new ExcelHeader("LineLoad", ExcelHeaderTypeEnum.String),
                new ExcelHeader("LineLoadPoints", ExcelHeaderTypeEnum.String),
                new ExcelHeader("PointLoad", ExcelHeaderTypeEnum.String),
                new ExcelHeader("PointLoadPoint", ExcelHeaderTypeEnum.String)
            };
        }
        public static List<object> GetExcelHeadersDimensionSlabInput2()
        {
            return new List<object>
            {
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                "cm",
                DefaultValues.Unitless,
                "cm"
            };
        }
        /// <summary>
        /// The id and the section template's name are written, and the five load columns hold "-"
        /// placeholders.
        /// </summary>
        public List<object> GetExcelValuesSlabInput2(Collections Collections)
        {
            Slab q = this;
            return new List<object>
            {
                q.Name,
                Collections.Templates[q.SectionKey].Name,
                "-",
                "-",
                "-",
                "-",
                "-"
            };
        }
        /// <summary>
        /// Global displacement output: analysis, slab, three translations in cm and three rotations
        /// in rad, matching GetExcelHeadersDimensionGDispl.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersGDispl()
        {
            return new List<ExcelHeader>
            {
                new ExcelHeader("Analysis", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Slab", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Ux", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Uy", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Uz", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Rx", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Ry", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Rz", ExcelHeaderTypeEnum.String)
            };
        }
        public static List<object> GetExcelHeadersDimensionGDispl()
        {
            return new List<object>
            {
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                "cm",
                "cm",
                "cm",
                "rad",
                "rad",
                "rad"
            };
        }
        /// <summary>
        /// Only the analysis and the slab name are filled in.
        /// </summary>
        public List<object> GetExcelValuesGDispl(string Analysis)
        {
            Slab q = this;
            return new List<object> { Analysis, q.Name };
        }
        public static List<ExcelHeader> GetExcelHeadersNodeDispl()
        {
            return new List<ExcelHeader>
            {
                new ExcelHeader("Analysis", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Slab", ExcelHeaderTypeEnum.String),
                new ExcelHeader(nodeTag, ExcelHeaderTypeEnum.String),
                new ExcelHeader("Ux", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Uy", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Uz", ExcelHeaderTypeEnum.String)
            };
        }
        public static List<object> GetExcelHeadersDimensionNodeDispl()
        {
            return new List<object>
            {
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                "cm",
                "cm",
                "cm"
            };
        }
        /// <summary>
        /// Row for corner i, numbered from 1 in the sheet, taking entry i of points, for example
        /// the four values returned by GetNodeDisplacement.
        /// </summary>
        public List<object> GetExcelValuesNodeDispl(string Analysis, int i, ref Vector3[] points)
        {
            Slab q = this;
            return new List<object>
            {
                Analysis,
                q.Name,
                i + 1,
                points[i].X,
                points[i].Y,
                points[i].Z
            };
        }
        public static List<ExcelHeader> GetExcelHeadersStressEdges()
        {
            return new List<ExcelHeader>
            {
                new ExcelHeader("Analysis", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Slab", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Edge", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Interface", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Fx", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Fy", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Fz", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Mx", ExcelHeaderTypeEnum.String),
                new ExcelHeader("My", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Mz", ExcelHeaderTypeEnum.String)
            };
        }
        public static List<object> GetExcelHeadersDimensionStressEdges()
        {
            return new List<object>
            {
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                "kN",
                "kN",
                "kN",
                "kNcm",
                "kNcm",
                "kNcm"
            };
        }
        /// <summary>
        /// Row for edge i, shown as i + 1, with the given interface's current forces and bending
        /// moments read from its state.
        /// </summary>
        public List<object> GetExcelValuesStressEdges(string Analysis, int i, Interface _interf)
        {
            Slab q = this;
            return new List<object>
            {
                Analysis,
                q.Name,
                i + 1,
                _interf.Name,
                _interf.Status.Forces.X,
                _interf.Status.Forces.Y,
                _interf.Status.Forces.Z,
                _interf.Status.BendingMoments.X,
                _interf.Status.BendingMoments.Y,
                _interf.Status.BendingMoments.Z
            };
        }
        #endregion Output

        #region Templates
        public static bool CatchIfTemplateIsUsed(TemplateBase t, Collections collections)
        {
            // True when any slab uses t as its section; only templates whose purpose is
            // SlabCompositeSection can match.
            return collections.Slabs.Collection.Values.Cast<Slab>().Where(q => q.CatchIfTemplateIsUsed(t)).AsParallel().Count() > 0;
        }
        private bool CatchIfTemplateIsUsed(TemplateBase t)
        {
            Slab q = this;
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.SlabCompositeSection:
                    if (q.SectionKey == t.Key)
                        return true;
                    break;
            }
            return false;
        }
        #endregion Templates

        internal static void SetGroupKey(GroupObjects gr, Collections Collections, Slab slab)
        {
            // Records the group key on the slab only; the group itself is not changed here.
            slab.KeyGroupObjects = gr.Key;
        }

        #region Serialization
        /// <summary>
        /// Private list wrappers let the serializer read and write the arrays as lists. Each get
        /// builds a new list, each set replaces the whole array, and a null array throws in ToList.
        /// </summary>
        [SerializeList("NodeKeys", false, false, 0, "Key", false, false)]
        private List<int> __nodeKeys
        {
            get { return _nodeKeys.ToList(); }
            set { _nodeKeys = value.ToArray(); }
        }
        [SerializeList("NodeCKeys", false, false, 0, "Key", false, false)]
        private List<int> __nodeCKeys
        {
            get { return _nodeCKeys.ToList(); }
            set { _nodeCKeys = value.ToArray(); }
        }
        [SerializeList("SlabEdges", false, false, 0, "Edge", false, false)]
        private List<SlabEdge> _slabEdges
        {
            get { return _SlabEdges.ToList(); }
            set { _SlabEdges = value.ToArray(); }
        }
        /// <summary>
        /// G is stored as a Point3d and converted back to the XNA vector when read.
        /// </summary>
        [Serialize("G", null, true, int.MaxValue, false, 0, false, false, false)]
        private Point3d _G
        {
            get { return G.ToPlot(); }
            set { G = value.ToXNA(); }
        }
        #endregion Serialization
    }
}
