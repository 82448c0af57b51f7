using EventLoggerAndDebug;
using MatrixManager;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects.Analyses;
using Objects.ElementStates;
using Objects.Object;
using ResourcesManager;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Vector3F;
using XNALibrary;
using XNALibrary.Geometry;
using UnitsManagement = UtilityLibrary.Units.UnitsManagement;

namespace Objects {

    /// <summary>
    /// Type selects between the two-node Frame form, a box over an edge or face of the restrained
    /// element, and the one-node Line form, a box at a node. Most drawing, picking and export
    /// methods below branch on that value, and the macroelement flag together with the six-slot
    /// afference list gives the restraint dofs of its own.
    /// </summary>
    [Serializable()]
    public class Restraint : ComputationalElement {

        #region Attributes

        /// <summary>
        /// key of Nodes of restraint
        /// </summary>
        private int[] _nodeKeys = new int[2];

        /// <summary>
        /// key of NodeC of restraints (1&2)
        /// </summary>
        private int[] _nodeCKeys = new int[2];

        /// <summary>
        /// List of the four points of the restraint face
        /// </summary>
        private Vector3[] _points = new Vector3[4];

        /// <summary>
        /// key of load condition
        /// </summary>
        private int _LoadConditionKey = 1;

        /// <summary>
        /// type of restraint(frame/line)
        /// </summary>
        private TypeRestraintEnum _type;

        /// <summary>
        /// key of parent element (geometric) which generated current element
        /// </summary>
        private int _parentKey;

        /// <summary>
        /// type of parent element which generated current element
        /// </summary>
        private ElementTypeEnum _parentTypeElement;

        /// <summary>
        /// array of restraints stiffness
        /// </summary>
        private double[] _k = new double[6];

        /// <summary>
        /// Height
        /// </summary>
        private float _h;

        /// <summary>
        /// Ground height for restraints on shotcrete
        /// </summary>
        private float _zg;

        /// <summary>
        /// key of the computational element on which restraint is built
        /// </summary>
        private int _computationalElementKey;

        /// <summary>
        /// type of the computational element on which restraint is built
        /// </summary>
        private ElementTypeEnum _computationalElementType;

        /// <summary>
        /// key of the edge on the computational element on which restraint is built
        /// </summary>
        private int _computationalElementEdge;

        /// <summary>
        /// node status
        /// </summary>
        private RestraintState _status;

        //vettori delle AfferenceMatrix
        private List<AfferenceMatrix> _aff = new List<AfferenceMatrix>(Enumerable.Repeat((AfferenceMatrix)null, 6));


        //comportamenti dei restraint nelle varie direzioni
        private MechanicalBehaviourTypeEnum _U1mechBehaviourType;
        private MechanicalBehaviourTypeEnum _U2mechBehaviourType;
        private MechanicalBehaviourTypeEnum _U3mechBehaviourType;
        private MechanicalBehaviourTypeEnum _R1mechBehaviourType;
        private MechanicalBehaviourTypeEnum _R2mechBehaviourType;
        private MechanicalBehaviourTypeEnum _R3mechBehaviourType;
        #endregion Attributes

        #region Properties

        /// <summary>
        /// Indicates if this element is a macroelement or no
        /// </summary>
        public override bool isMacroElement => true;

        /// <summary>
        /// Six afference slots: 0-2 are translations U1..U3 and 3-5 rotations R1..R3. The same
        /// index is used for K, Status.U, Aff and F throughout the class.
        /// </summary>
        private const int dimAffTot = 6;

        /// <summary>
        /// Gets the total number of afference Gdls
        /// </summary>
        /// <returns>Total number of afference Gdls</returns>
        public override int GetDimAffTot() {
            return dimAffTot;
        }

        /// <summary>
        /// Exposes the RestraintState through the base-class state slot, so generic code working on
        /// BaseObjectStateDBclass sees the same object that Status returns.
        /// </summary>
        public override BaseObjectStateDBclass state {
            get {
                return _status;
            }
        }

        /// <summary>
        /// Reconfigures the property grid to match the current inputs. It is called from the Type
        /// and behaviour setters, so changing any of them immediately updates which fields can be
        /// edited.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true) {
            // Frame restraints span two nodes, so Node2 is shown and Node1 gets the paired label;
            // Line restraints use one node. Any other Type value leaves these two attributes as
            // they were.
            if (_type == TypeRestraintEnum.Frame) {//mostro il nodo 2 e ne cambio la descrizione
                SetBrowsableAttribute(nameof(NodeKey2), true);
                SetDisplayNameAttribute(nameof(NodeKey1), "Node1");
            }
            else if (_type == TypeRestraintEnum.Line) { //nascondo il nodo 2 e metto una descrizione differente
                SetBrowsableAttribute(nameof(NodeKey2), false);
                SetDisplayNameAttribute(nameof(NodeKey1), "Node");
            }
            // A fixed or free direction has its K slot forced to -1 or 0 by SetRestraintK, so only
            // Elastic directions show a stiffness to edit. Example: U2 Elastic and all others
            // Fixed shows K2 alone.
            SetBrowsableAttribute(nameof(K1), U1mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute(nameof(K2), U2mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute(nameof(K3), U3mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute(nameof(Kr1), R1mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute(nameof(Kr2), R2mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute(nameof(Kr3), R3mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);

            // Zg and the load condition belong to the lateral-pressure data, so they stay hidden
            // until MaterialKey is positive; 0 or a negative key counts as no material.
            SetBrowsableAttribute(nameof(Zg), MaterialKey > 0);
            SetBrowsableAttribute(nameof(LoadConditionKey), MaterialKey > 0);

            // Passing false updates the attributes without the base-class refresh and its event.
            if (raisesTheEvent) {
                base.RefreshAttributeProperty(true);
            }
        }


        #region Serialized


        /// <summary>
        /// Key of the geometric element that generated this restraint. With ParentTypeElement it is
        /// the lookup pair Delete uses to remove this key from the parent, and a ParentTypeElement
        /// of None keeps the restraint visible in the geometric view.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public int ParentKey {
            get { return _parentKey; }
            set { _parentKey = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public ElementTypeEnum ParentTypeElement {
            get { return _parentTypeElement; }
            set { _parentTypeElement = value; }
        }


        /// <summary>
        /// Tag identifiers of computational nodes
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Restraints")]
        [Name(nameof(NodeCKeys))]
        public int[] NodeCKeys {
            // NodeCKey1 and NodeCKey2 read and write slots 0 and 1 of this same array, so
            // replacing the array through this setter also changes what they show.
            // AddNodeCInCollection fills the slots.
            get { return _nodeCKeys; }
            set { _nodeCKeys = value; }
        }

        #endregion Serialized

        #region View

        /// <summary>
        /// Element which has generated this element
        /// </summary>
        [Category("Parent")]
        [DisplayName("ParentElement")]
        [Description("Element which has generated this element")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(0, ElementTypeEnum.Interface)]
        public string ParentElement {
            get {
                // A restraint without a parent shows only the type name; otherwise the key is
                // appended, e.g. a parent of type Interface with key 12 reads "Interface : 12".
                if (_parentTypeElement == ElementTypeEnum.None) {
                    return _parentTypeElement.ToString();
                }


                return _parentTypeElement.ToString() + " : " + _parentKey.ToString();
            }
        }


        /// <summary>
        /// Key of computational Node 1
        /// </summary>
        [Category("Parent")]
        [DisplayName("NodeC1")]
        [Description("Key of computational node 1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(1, ElementTypeEnum.None)]
        [Serialize(nullReplacement = int.MaxValue, alemnetIndex = 0)]
        public int NodeCKey1 {
            get { return _nodeCKeys[0]; }
            set { _nodeCKeys[0] = value; }
        }


        /// <summary>
        /// Key of computational Node 2
        /// </summary>
        [Category("Parent")]
        [DisplayName("NodeC2")]
        [Description("Key of computational node 2")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(2, ElementTypeEnum.None)]
        [Serialize(nullReplacement = int.MaxValue)]
        public int NodeCKey2 {
            get { return _nodeCKeys[1]; }
            set { _nodeCKeys[1] = value; }
        }

        #endregion View

        #region Input

        /// <summary>
        /// Type of restraint
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public TypeRestraintEnum Type {
            get { return _type; }
            // The constructors assign Type through this property, so a new restraint already has
            // Node2 shown or hidden to match its form.
            set {
                _type = value;
                RefreshAttributeProperty(true);
            }
        }

        /// <summary>
        /// Geometric node keys in two slots: Frame restraints use both, Line restraints slot 0.
        /// AddInCollection, IsVisible, CatchSame, DoCopy and Delete read them, and
        /// NodeKey1/NodeKey2 are views onto slots 0 and 1.
        /// </summary>
        [SavedToDb("dbo.Restraints")]
        [Name(nameof(NodeKeys))]
        public int[] NodeKeys {
            get { return _nodeKeys; }
            set { _nodeKeys = value; }
        }
        /// <summary>
        /// Tag identifier of the 1st node constraining
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node1")]
        [Description("Tag identifier of Node1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(1, ElementTypeEnum.Node)]
        [Serialize(nullReplacement = int.MaxValue, alemnetIndex = 0)]
        public int NodeKey1 {
            get { return _nodeKeys[0]; }
            set { _nodeKeys[0] = value; }
        }


        /// <summary>
        /// Tag identifier of the 2nd node constraining
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node2")]
        [Description("Tag identifier of Node2")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(2, ElementTypeEnum.Node)]
        [Serialize(nullReplacement = int.MaxValue)]
        public int NodeKey2 {
            // Meaningful for Frame restraints only; RefreshAttributeProperty hides it for the Line
            // form.
            get { return _nodeKeys[1]; }
            set { _nodeKeys[1] = value; }
        }

        /// <summary>
        /// Height
        /// </summary>
        [Category("Geometry")]
        [DisplayName("H")]
        [Description("Height of cross-section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public float H {
            // Depth of the drawn box. Frame restraints offset their face by H along
            // -ReferenceSystemE2, and for Line restraints GetVerticesPointRestraint uses H both as
            // the half-width of the fallback cube and as its depth.
            get { return _h; }
            set { _h = value; }
        }


        /// <summary>
        /// Material key of the geomechanical profile or shotcrete
        /// </summary>
        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material applied")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.GeotecnicalMaterial, false)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public int MaterialKey { get; set; }


        /// <summary>
        /// True only when MaterialKey names an existing template of geotechnical purpose and
        /// LoadConditionKey names an existing load condition. Each dictionary read is guarded by
        /// ContainsKey, so a missing template or load condition yields false instead of an
        /// exception.
        /// </summary>
        public bool isGeo => Model.GetIstance().Collections.Templates.ContainsKey(MaterialKey) && Model.GetIstance().Collections.Templates[MaterialKey].PurposeType == PurposeTypeEnum.GeotecnicalMaterial && Model.GetIstance().Collections.LoadConditions.ContainsKey(LoadConditionKey);


        /// <summary>
        /// key of load condition
        /// </summary>
        [Category("Material")]
        [DisplayName("LoadCondition")]
        [Description("Load Condition of the lateral earth pressure")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.LoadCondition, false)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public int LoadConditionKey {
            // Starts at 1 in the field initializer, and isGeo requires this key to exist among the
            // load conditions.
            get { return _LoadConditionKey; }
            set { _LoadConditionKey = value; }
        }


        /// <summary>
        /// Ground height
        /// </summary>
        [Category("Material")]
        [DisplayName("Zg")]
        [Description("Ground level for the assessment of the lateral earth pressure")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public float Zg {
            get { return _zg; }
            set { _zg = value; }
        }


        /// <summary>
        /// Key of the restrained Computational Element
        /// </summary>
        [Category("Parent")]
        [DisplayName("Comp.Elem.Key")]
        [Description("Key of Computational Element restrained")]
        [ReadOnly(true)]
        [Browsable(true)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public int ComputationalElementKey {
            // With ComputationalElementType and ComputationalElementEdge this names the face of
            // the restrained element. GetInterfaces, GetThickness, GetNormal and the vertex
            // builders look the element up with this pair and handle its absence without throwing.
            get { return _computationalElementKey; }
            set { _computationalElementKey = value; }
        }


        /// <summary>
        /// Type of the restrained Computational Element
        /// </summary>
        [Category("Parent")]
        [DisplayName("Comp.Elem.Type")]
        [Description("Type of Computational Element restrained")]
        [ReadOnly(true)]
        [Browsable(true)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public ElementTypeEnum ComputationalElementType {
            get { return _computationalElementType; }
            set { _computationalElementType = value; }
        }


        /// <summary>
        /// Key of the restrained edge of the Computational Element
        /// </summary>
        [Category("Parent")]
        [DisplayName("Comp.Elem.Edge")]
        [Description("Edge restrained of Computational Element")]
        [ReadOnly(true)]
        [Browsable(true)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public int ComputationalElementEdge {
            // Edge or face index on the restrained element. For quads the next corner is index+1
            // wrapping at 4, for triangles at 3; for a frame, 1 selects the far end and any other
            // value the start; for a solid it is the row of VInt.
            get { return _computationalElementEdge; }
            set { _computationalElementEdge = value; }
        }


        /// <summary>
        /// Six-slot stiffness array shared by solver and grid, encoded per direction as -1 fixed, 0
        /// free and positive for an elastic spring. This array carries SavedToDb; K1..Kr3 carry
        /// only Serialize and write straight into it.
        /// </summary>
        [SavedToDb("dbo.Restraints")]
        [Name("K")]
        public double[] K {
            get { return _k; }
            set { _k = value; }
        }

        /// <summary>
        /// Stiffness along local direction 1
        /// </summary>
        [Category("Restraint")]
        [DisplayName("U1")]
        [Description("Translational mechanical behavior along local direction 1 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public MechanicalBehaviourTypeEnum U1mechBehaviourType {
            get { return _U1mechBehaviourType; }
            // The field is written before SetRestraintK so the encoding reads the new behaviour,
            // and the grid refresh runs last so K1's visibility follows. Example: choosing Fixed
            // writes K[0] = -1; choosing Elastic afterwards keeps -1 there until a stiffness is
            // typed into K1.
            set {
                _U1mechBehaviourType = value;
                SetRestraintK(0, ref _U1mechBehaviourType);
                RefreshAttributeProperty(true);
            }
        }

        /// <summary>
        /// Overload used by Init: re-applies the encoding for one direction, routing 0-5 to U1, U2,
        /// U3, R1, R2, R3; any other index does nothing.
        /// </summary>
        private void SetRestraintK(int i) {
            switch (i) {
                case 0:
                    SetRestraintK(i, ref _U1mechBehaviourType, false); //U1
                    break;
                case 1:
                    SetRestraintK(i, ref _U2mechBehaviourType, false); //U2
                    break;
                case 2:
                    SetRestraintK(i, ref _U3mechBehaviourType, false); //U3
                    break;
                case 3:
                    SetRestraintK(i, ref _R1mechBehaviourType, false); //R1
                    break;
                case 4:
                    SetRestraintK(i, ref _R2mechBehaviourType, false); //R2
                    break;
                case 5:
                    SetRestraintK(i, ref _R3mechBehaviourType, false); //R3
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps a direction's behaviour onto the encoding the solver reads from K: -1 means fixed,
        /// 0 means free, and a positive value is an elastic stiffness. For ELASTIC, K is left as it
        /// is, to hold the stiffness entered through K1..Kr3, and the behaviour stays ELASTIC.
        /// </summary>
        private void SetRestraintK(int i, ref MechanicalBehaviourTypeEnum m, bool setElasticZeroStiffness = true) {
            // Only Fixed and Free write K; Elastic and any other value leave the slot untouched. m
            // is only read here.
            switch (m) {
                case MechanicalBehaviourTypeEnum.Fixed:
                    K[i] = -1; //gdl fissato
                    break;
                case MechanicalBehaviourTypeEnum.Free:
                    K[i] = 0; //gdl libero
                    break;
                case MechanicalBehaviourTypeEnum.Elastic: //devo settare un valore nonnullo di stiffness
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stiffness along local direction 1
        /// </summary>
        [Category("Restraint")]
        [DisplayName("K1")]
        [Description("Translational stiffness along local direction 1 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Stiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize(nullReplacement = int.MaxValue)]
        public double K1 {
            // Direct view on K[0]: a Fixed direction reads -1 and a Free one 0. Writing here
            // leaves U1mechBehaviourType unchanged, and a later SetStiffness or behaviour setter
            // overwrites the value when the direction is Fixed or Free.
            get {
                return K[0];
            }
            set {
                K[0] = value;
            }
        }


        /// <summary>
        /// Stiffness along local direction 2
        /// </summary>
        [Category("Restraint")]
        [DisplayName("U2")]
        [Description("Translational mechanical behavior along local direction 2 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public MechanicalBehaviourTypeEnum U2mechBehaviourType {
            get { return _U2mechBehaviourType; }
            set {
                _U2mechBehaviourType = value;
                // Same order as U1: store the behaviour, encode slot 1, then refresh the grid.
                SetRestraintK(1, ref _U2mechBehaviourType);

                RefreshAttributeProperty(true);
            }
        }

        /// <summary>
        /// Stiffness along local direction 2
        /// </summary>
        [Category("Restraint")]
        [DisplayName("K2")]
        [Description("Translational stiffness along local direction 2 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Stiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize(nullReplacement = int.MaxValue)]
        public double K2 {
            get {
                return K[1];
            }
            set {
                K[1] = value;
            }
        }


        /// <summary>
        /// Stiffness along local direction 3
        /// </summary>
        [Category("Restraint")]
        [DisplayName("U3")]
        [Description("Translational mechanical behavior along local direction 3 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public MechanicalBehaviourTypeEnum U3mechBehaviourType {
            get { return _U3mechBehaviourType; }
            set {
                _U3mechBehaviourType = value;
                // Same order as U1, for slot 2.
                SetRestraintK(2, ref _U3mechBehaviourType);

                RefreshAttributeProperty(true);
            }
        }

        /// <summary>
        /// Stiffness along local direction 3
        /// </summary>
        [Category("Restraint")]
        [DisplayName("K3")]
        [Description("Translational stiffness along local direction 3 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Stiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize(nullReplacement = int.MaxValue)]
        public double K3 {
            get {
                return K[2];
            }
            set {
                K[2] = value;
            }
        }


        /// <summary>
        /// Stiffness along local direction 1 of rotations
        /// </summary>
        [Category("Restraint")]
        [DisplayName("R1")]
        [Description("Rotational mechanical behavior along local direction 1 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public MechanicalBehaviourTypeEnum R1mechBehaviourType {
            get { return _R1mechBehaviourType; }
            set {
                _R1mechBehaviourType = value;
                // Same order as U1, for slot 3, the first rotation.
                SetRestraintK(3, ref _R1mechBehaviourType);

                RefreshAttributeProperty(true);
            }
        }


        /// <summary>
        /// Stiffness along local direction 1 of rotations
        /// </summary>
        [Category("Restraint")]
        [DisplayName("Kr1")]
        [Description("Rotational stiffness along local direction 1 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.RotationalStiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize(nullReplacement = int.MaxValue)]
        public double Kr1 {
            get {
                return K[3];
            }
            set {
                K[3] = value;
            }
        }


        /// <summary>
        /// Stiffness along local direction 2 of rotations
        /// </summary>
        [Category("Restraint")]
        [DisplayName("R2")]
        [Description("Rotational mechanical behavior along local direction 2 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public MechanicalBehaviourTypeEnum R2mechBehaviourType {
            get { return _R2mechBehaviourType; }
            set {
                _R2mechBehaviourType = value;
                // Same order as U1, for slot 4.
                SetRestraintK(4, ref _R2mechBehaviourType);

                RefreshAttributeProperty(true);
            }
        }

        /// <summary>
        /// Stiffness along local direction 2 of rotations
        /// </summary>
        [Category("Restraint")]
        [DisplayName("Kr2")]
        [Description("Rotational stiffness along local direction 2 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.RotationalStiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize(nullReplacement = int.MaxValue)]
        public double Kr2 {
            get {
                return K[4];
            }
            set {
                K[4] = value;
            }
        }


        /// <summary>
        /// Stiffness along local direction 3 of rotations
        /// </summary>
        [Category("Restraint")]
        [DisplayName("R3")]
        [Description("Rotational mechanical behavior along local direction 3 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Restraints")]
        [Serialize(nullReplacement = int.MaxValue)]
        public MechanicalBehaviourTypeEnum R3mechBehaviourType {
            get { return _R3mechBehaviourType; }
            set {
                _R3mechBehaviourType = value;
                // Same order as U1, for slot 5.
                SetRestraintK(5, ref _R3mechBehaviourType);

                RefreshAttributeProperty(true);
            }
        }


        /// <summary>
        /// Stiffness along local direction 3 of rotations
        /// </summary>
        [Category("Restraint")]
        [DisplayName("Kr3")]
        [Description("Rotational stiffness along local direction 3 of the restraint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.RotationalStiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [Serialize(nullReplacement = int.MaxValue)]
        public double Kr3 {
            get {
                return K[5];
            }
            set {
                K[5] = value;
            }
        }


        /// <summary>
        /// Node status
        /// </summary>
        [Browsable(false)]
        public RestraintState Status {
            // Replacing the state object changes what U1..U6, MaxU and every solver accumulator
            // read, since they all go through Status or _status.
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Toggles, for the whole type, the twelve response properties: six displacements and six
        /// reactions. They are declared with Browsable(false), so this is what reveals them.
        /// </summary>
        public static void SetResponseBrowsableAttribute(bool browsable) {
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(U1), browsable);
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(U2), browsable);
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(U3), browsable);
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(U4), browsable);
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(U5), browsable);
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(U6), browsable);
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(R1), browsable);
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(R2), browsable);
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(R3), browsable);
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(M1), browsable);
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(M2), browsable);
            BaseObject.SetBrowsableAttribute(typeof(Restraint), nameof(M3), browsable);
        }

        #region Response

        [Category("Response")]
        [DisplayName("U1")]
        [Description("Displacement U1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(U1))]
        public double U1 {
            // Response displacements read and write Status.U directly: U1-U3 are translations in
            // slots 0-2 and U4-U6 rotations in slots 3-5 with an angle dimension.
            get { return _status.U[0]; }
            set { _status.U[0] = value; }
        }


        [Category("Response")]
        [DisplayName("U2")]
        [Description("Displacement U2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(U2))]
        public double U2 {
            get { return _status.U[1]; }
            set { _status.U[1] = value; }
        }


        [Category("Response")]
        [DisplayName("U3")]
        [Description("Displacement U3")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(U3))]
        public double U3 {
            get { return _status.U[2]; }
            set { _status.U[2] = value; }
        }


        [Category("Response")]
        [DisplayName("U4")]
        [Description("Rotation U4")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(U4))]
        public double U4 {
            get { return _status.U[3]; }
            set { _status.U[3] = value; }
        }


        [Category("Response")]
        [DisplayName("U5")]
        [Description("Rotation U5")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(U5))]
        public double U5 {
            get { return _status.U[4]; }
            set { _status.U[4] = value; }
        }


        [Category("Response")]
        [DisplayName("U6")]
        [Description("Rotation U6")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(U6))]
        public double U6 {
            get { return _status.U[5]; }
            set { _status.U[5] = value; }
        }


        [Category("Response")]
        [DisplayName("R1")]
        [Description("Reaction Force in the local axis 1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Force)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(R1))]
        public double R1 {
            // Reactions are not stored on the restraint. Each read calls GetForce, which looks up
            // the restrained element's interfaces and sums component 0, so the value is 0 when no
            // interface is found and every read costs a model lookup.
            get { return GetForce(0); }
        }


        [Category("Response")]
        [DisplayName("R2")]
        [Description("Reaction Force in the local axis 2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Force)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(R2))]
        public double R2 {
            get { return GetForce(1); }
        }


        [Category("Response")]
        [DisplayName("R3")]
        [Description("Reaction Force in the local axis 3")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Force)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(R3))]
        public double R3 {
            get { return GetForce(2); }
        }

        [Category("Response")]
        [DisplayName("M1")]
        [Description("Reaction Force about local axis 1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Moment)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(M1))]
        public double M1 {
            get { return GetForce(3); }
        }

        [Category("Response")]
        [DisplayName("M2")]
        [Description("Reaction Force about local axis 2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Moment)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(M2))]
        public double M2 {
            get { return GetForce(4); }
        }

        [Category("Response")]
        [DisplayName("M3")]
        [Description("Reaction Force about local axis 3")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Moment)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [TeltaZo.Name(nameof(M3))]
        public double M3 {
            get { return GetForce(5); }
        }

        /// <summary>
        /// Reference point: midpoint of the two nodes for Frame, the node itself for Line. It is
        /// set by the constructors and ComputeG and is the pivot for rigid rotations when displaced
        /// shapes are drawn or picked.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Restraints")]
        [TeltaZo.Name("G")]
        public Vector3 G { get; set; }

        /// <summary>
        /// Four corners of the restrained face, filled through persistence or the point1..point4
        /// wrappers; GetVerticesLineRestraint reorders them by orientation before use.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Restraints")]
        [TeltaZo.Name(nameof(Points))]
        public Vector3[] Points {
            get { return _points; }
            set { _points = value; }
        }

        #endregion Response

        #region Serialized
        /// <summary>
        /// Private serialization bridge: G and each corner are written as Point3d values, converted
        /// with ToPlot on save and ToXNA on load, while the XNA vectors stay the working type.
        /// </summary>
        [Serialize("G", nullReplacement = int.MaxValue)]
        private Point3d g {
            get {
                return G.ToPlot();
            }
            set {
                G = value.ToXNA();
            }
        }


        [Serialize("Point1", nullReplacement = int.MaxValue)]
        private Point3d point1 {
            get {
                return _points[0].ToPlot();
            }
            set {
                _points[0] = value.ToXNA();
            }
        }


        [Serialize("Point2", nullReplacement = int.MaxValue)]
        private Point3d point2 {
            get {
                return _points[1].ToPlot();
            }
            set {
                _points[1] = value.ToXNA();
            }
        }


        [Serialize("Point3", nullReplacement = int.MaxValue)]
        private Point3d point3 {
            get {
                return _points[2].ToPlot();
            }
            set {
                _points[2] = value.ToXNA();
            }
        }


        [Serialize("Point4", nullReplacement = int.MaxValue)]
        private Point3d point4 {
            get {
                return _points[3].ToPlot();
            }
            set {
                _points[3] = value.ToXNA();
            }
        }

        /// <summary>
        /// List of afference matrixes
        /// </summary>
        [SerializeList("AfferenceMatrices", false, false, 0, "AfferenceMatrix", false, false)]
        public override List<AfferenceMatrix> Aff {
            // Six slots, one per direction, that start as null and are prepared by
            // AfferenceMatrix.Init inside ComputeAff. UpdateUElem checks for null, while the
            // resisting-force and updateDomain loops read the slots as already prepared.
            get { return _aff; }
            set {
                _aff = value;
            }
        }
        #endregion

        #endregion Input

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Runs Init only, so keys, nodes, geometry and the reference system keep their defaults.
        /// </summary>
        public Restraint() {
            Init();
        }

        /// <summary>
        /// Restraint along an edge between two nodes
        /// </summary>
        public Restraint(int parentKey, ElementTypeEnum parentTypeElement, int ComputationalElementKey, ElementTypeEnum ComputationalElementType, int ComputationalElementEdge, Vector3 p1, Vector3 p2, int nodeKey1, int nodeKey2, float h) {
            // Init runs first so TypeElem, the K encoding, the state and F exist before geometry
            // is set.
            Init();
            _h = h;
            Type = TypeRestraintEnum.Frame;
            G = 0.5f * (p2 + p1);
            // Local axes: e1 runs from p1 to p2, e2 = UnitZ x e1 is perpendicular to both, and e3
            // = e1 x e2 completes a right-handed set. Example: p1 = (0,0,0), p2 = (10,0,0) gives G
            // = (5,0,0), e1 = (1,0,0), e2 = (0,1,0), e3 = (0,0,1). An edge parallel to Z makes the
            // cross product zero, leaving e2 with no direction to normalise.
            Vector3 e1 = Vector3.Normalize(p2 - p1);
            Vector3 e2 = Vector3.Cross(Vector3.UnitZ, e1);
            e2.Normalize();
            Vector3 e3 = Vector3.Cross(e1, e2);
            e3.Normalize();
            // The origin is p1, not G, so local coordinates are measured from the first node.
            ReferenceSystem.Set(e1, e2, e3, p1);
            _nodeKeys[0] = nodeKey1;
            _nodeKeys[1] = nodeKey2;
            // Parent and computational-element data are both stored here; the node constructor
            // below sets the parent but leaves the computational element at its defaults.
            _parentKey = parentKey;
            _parentTypeElement = parentTypeElement;
            _computationalElementKey = ComputationalElementKey;
            _computationalElementType = ComputationalElementType;
            _computationalElementEdge = ComputationalElementEdge;
        }

        /// <summary>
        /// Restraint on a single node
        /// </summary>
        public Restraint(int parentKey, ElementTypeEnum parentTypeElement, Vector3 p1, int nodeKey1, float H) {
            Init();
            _h = H;
            G = p1;
            // Set through the property after G, so the grid hides Node2 for this one-node form.
            Type = TypeRestraintEnum.Line;
            // Only the origin moves to the node; the axes keep their state from before.
            ReferenceSystem.Origin = p1;
            _nodeKeys[0] = nodeKey1;
            _parentKey = parentKey;
            _parentTypeElement = parentTypeElement;
        }

        /// <summary>
        /// Shared setup for every constructor: marks the element type, applies the behaviour
        /// encoding to all six K slots, and creates a fresh state and a six-entry force vector. It
        /// returns true in every case.
        /// </summary>
        public override bool Init(bool ShowAlert = true, bool SolverCall = false) {
            TypeElem = ElementTypeEnum.Restraint;
            for (int i = 0; i < 6; i++) {
                SetRestraintK(i);
            }
            _status = new RestraintState();
            // F is sized six here and rebuilt with GetDimAffTot entries, also six, in
            // AddInCollection.
            F = new Vector(6);
            return true;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Passes this restraint's dofs to an Interface joined to it: each numbered direction is
        /// added to one or two of the interface's afference slots, multiplied by the sign of the
        /// dot product of the matching local axes. The restraint is expected as the interface's
        /// first element; i == 1 only logs a message and processing continues. The return value is
        /// 0 for any input.
        /// </summary>
        public override int ComputeInterfaceAfference(Model model, Interface I, Node myNode1, Node myNode2, int gdl, int i) {
            Restraint r = this;
            if (i == 1) {
                Logger.Log("Interface with restraint as second element!", DebugLevel.High);
            }
            // Math.Sign gives -1, 0 or 1: parallel axes keep the sign, opposite axes negate it,
            // and perpendicular axes give 0, so the dof is added with a zero coefficient.
            double signE1 = Math.Sign(I.ReferenceSystemE1.X * r.ReferenceSystemE1.X + I.ReferenceSystemE1.Y * r.ReferenceSystemE1.Y + I.ReferenceSystemE1.Z * r.ReferenceSystemE1.Z);
            double signE2 = Math.Sign(I.ReferenceSystemE2.X * r.ReferenceSystemE2.X + I.ReferenceSystemE2.Y * r.ReferenceSystemE2.Y + I.ReferenceSystemE2.Z * r.ReferenceSystemE2.Z);
            double signE3 = Math.Sign(I.ReferenceSystemE3.X * r.ReferenceSystemE3.X + I.ReferenceSystemE3.Y * r.ReferenceSystemE3.Y + I.ReferenceSystemE3.Z * r.ReferenceSystemE3.Z);
            for (int j = 0; j < r.GetDimAffTot(); j++) {
                // Only directions that ComputeAff numbered (non-Fixed) have entries, and only the
                // first gdl and coefficient of each slot is read, since ComputeAff adds exactly
                // one per direction.
                if (r.Aff[j].N > 0) {
                    switch (j) {
                        case 0: //U1 [0]
                            I.Aff[6].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[6].Add_Alfa(r.Aff[j].Read_Alfa(0) * signE1);
                            break;
                        case 1: //U2 [2]
                            I.Aff[0].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[0].Add_Alfa(r.Aff[j].Read_Alfa(0) * signE2);
                            break;
                        // U3 feeds slots 8 and 9 with the same coefficient, so the translation
                        // along e3 enters both with equal weight.
                        case 2: //U3 [8,9] sign is for z=-lx generators
                            I.Aff[8].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[8].Add_Alfa(r.Aff[j].Read_Alfa(0) * signE3);
                            I.Aff[9].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[9].Add_Alfa(r.Aff[j].Read_Alfa(0) * signE3);
                            break;
                        case 3: //R1 [4]
                            I.Aff[4].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[4].Add_Alfa(r.Aff[j].Read_Alfa(0) * signE1);
                            break;
                        // R2 becomes opposite translations of slots 8 and 9 with a lever arm of
                        // half the interface length. Example: alfa 1, I.Length 40, signE2 1 gives
                        // +20 in slot 8 and -20 in slot 9, so a unit rotation lifts one end and
                        // lowers the other.
                        case 4: //R2 [8 (trans), 9 (trans)] //length is in plane z = 0 so i consider generators host and extruded
                            I.Aff[8].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[8].Add_Alfa(r.Aff[j].Read_Alfa(0) * (I.Length / 2D) * signE2);
                            I.Aff[9].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[9].Add_Alfa(r.Aff[j].Read_Alfa(0) * (-I.Length / 2D) * signE2);
                            break;
                        case 5://R3 [1]
                            I.Aff[1].Add_Gdl(r.Aff[j].Read_Gdl(0));
                            I.Aff[1].Add_Alfa(r.Aff[j].Read_Alfa(0) * signE3);
                            break;
                        default:
                            break;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// ComputeK, AssembleK and AssembleC add nothing for this element; within this class K is
        /// applied only through SetResistingForce and GetResistingForce.
        /// </summary>
        public override void ComputeK(double alfa) {
        }

        /// <summary>
        /// Assemble stiffness matrix
        /// </summary>
        /// <param name="LS">linear system</param>
        public override void AssembleK(LinearSystem LS) {
        }

        /// <summary>
        /// Assemble damping matrix
        /// </summary>
        /// <param name="LS">linear system</param>
        public override void AssembleC(LinearSystem LS) {
        }

        #region SolverPhase1

        /// <summary>
        /// Compute node afference and boundary conditions
        /// </summary>
        /// <param name="gdl">Current global degree of freedom index</param>
        /// <returns>Number of afference GDL</returns>
        public override int ComputeAff(int gdl) {
            // Every direction with K >= 0 gets the next 1-based number after gdl with coefficient
            // 1, and Fixed directions (K = -1) get none. Example: K = {-1, 0, 500, -1, -1, 0} and
            // gdl = 10 give U2 -> 11, U3 -> 12, R3 -> 13 and a return of 3, the count of new dofs.
            Restraint r = this;
            int k = 0;
            // Prepares the six slots before Add_Gdl is called on them; the list starts with null
            // entries.
            AfferenceMatrix.Init(r.Aff, r.GetDimAffTot());
            for (int i = 0; i < 6; i++) {
                // K >= 0 includes Free (0) as well as Elastic, so a free direction still gets its
                // own unknown; only -1 excludes a direction.
                if (r.K[i] >= 0) {  //se è <0 gdl fissato, se è ==0 gdl libero (da non considerare)
                    r.Aff[i].Add_Gdl(gdl + k + 1);	//add at each direction (1 node = 1 gdl)
                    r.Aff[i].Add_Alfa(1.0);
                    k++;
                }
            }

            return k;
        }

        #endregion SolverPhase1

        #region SolverPhase2

        /// <summary>
        /// Compute element resisting force vector
        /// </summary>
        public override void SetResistingForce() {
            // Internal force per numbered direction is -K * U; Fixed directions have no Aff entry
            // and are skipped, and Free ones give 0 because K is 0. Example: K = 500, U = 0.002
            // gives F = -1. Aff must already be prepared by ComputeAff.
            for (int i = 0; i < GetDimAffTot(); i++) { //take affenrence displacements and multiplies it by stiffness vector
                if (Aff[i].N > 0) {
                    // F is indexed by direction, the same index as K and U, not by the global dof
                    // number.
                    F[i] = -K[i] * Status.U[i];
                }
            }
        }

        /// <summary>
        /// Sum the element resisting force in the right-hand side of the linear system
        /// </summary>
        public override void GetResistingForce(LinearSystem LS, int? Gdl = null) {
            // A request for a single gdl is handled by the base-class routine.
            if (Gdl.HasValue) {
                base.GetResistingForce(LS, Gdl);
                return;
            }
            // Scatters -K*U into the right-hand side through each afference entry, shifting
            // Read_Gdl by one because ComputeAff numbers dofs from 1 while LS rows start at 0.
            // Example: gdl 11, alfa 1, K 500, U 0.002 adds -1 to row 10.
            for (int i = 0; i < GetDimAffTot(); i++) {
                for (int j = 0; j < Aff[i].N; j++) {
                    int row = Aff[i].Read_Gdl(j) - 1;
                    LS.Sumb(row, -K[i] * Status.U[i] * Aff[i].Read_Alfa(j));
                }
            }
        }

        /// <summary>
        /// Largest absolute value among all six components, so a rotation can outweigh a
        /// translation. Example: U = {0.1, -0.3, 0, 0, 0, 0.05} gives 0.3.
        /// </summary>
        public override double MaxU() {
            return Math.Max(Math.Abs(Status.U.Min()), Math.Abs(Status.U.Max()));
        }

        /// <summary>
        /// Get nodes keys
        /// </summary>
        /// <returns>Array of node keys</returns>
        public override int[] GetNodeKeysList() {
            return NodeKeys;
        }

        /// <summary>
        /// GetMechanicalBehaviour
        /// </summary>
        /// <param name="i">Nodal Dof index</param>
        /// <returns>Type of mechanical behaviour</returns>
        public MechanicalBehaviourTypeEnum GetMechanicalBehaviourTypeEnum(int i) {
            // An index outside 0-5 falls through to this Fixed default.
            MechanicalBehaviourTypeEnum m = MechanicalBehaviourTypeEnum.Fixed;
            switch (i) {
                case 0:
                    m = _U1mechBehaviourType;
                    break;
                case 1:
                    m = _U2mechBehaviourType;
                    break;
                case 2:
                    m = _U3mechBehaviourType;
                    break;
                case 3:
                    m = _R1mechBehaviourType;
                    break;
                case 4:
                    m = _R2mechBehaviourType;
                    break;
                case 5:
                    m = _R3mechBehaviourType;
                    break;
            }
            return m;
        }

        /// <summary>
        /// Re-applies the -1/0 encoding from all six behaviours in one pass, leaving Elastic slots
        /// unchanged; AddInCollection calls it so a cloned restraint's K agrees with its behaviours
        /// before insertion.
        /// </summary>
        public void SetStiffness() {
            for (int i = 0; i < 6; i++) {
                switch (GetMechanicalBehaviourTypeEnum(i)) {
                    case MechanicalBehaviourTypeEnum.Fixed:
                        K[i] = -1; //gdl fissato
                        break;
                    case MechanicalBehaviourTypeEnum.Free:
                        K[i] = 0; //gdl libero
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the index i for which NKeys matches NodeKeys[i] and the next key, in either
        /// order, with the last index wrapping to 0; -1 when nothing matches. The last match wins:
        /// NodeKeys = {5, 9} and NKeys = {9, 5} match at i = 0 (reversed) and at i = 1 (wrapped
        /// pair 9, 5), so 1 is returned. NKeys needs at least two entries.
        /// </summary>
        public override int FindEdge(int[] NKeys) {
            int index = -1;
            for (int i = 0; i < NodeKeys.Length; i++) {
                // The ternary wraps i to 0 at the last slot, so the pair (last, first) is also
                // tested.
                if (NKeys[0] == NodeKeys[i] && NKeys[1] == NodeKeys[i < NodeKeys.Length - 1 ? i + 1 : 0]) {
                    index = i;
                }
                else if (NKeys[1] == NodeKeys[i] && NKeys[0] == NodeKeys[i < NodeKeys.Length - 1 ? i + 1 : 0]) {
                    index = i;
                }
            }
            return index;
        }

        public override Vector3 GetG() {
            return G;
        }

        public override int GetParentKey() {
            return _parentKey;
        }

        public override ElementTypeEnum GetParentTypeElement() {
            return _parentTypeElement;
        }

        public override int[] GetNodeCKeysList() {
            return _nodeCKeys;
        }

        public override int GetMaterialKey() {
            return MaterialKey;
        }
        #endregion SolverPhase2

        #region SolverPhase3

        /// <summary>
        /// Looks up the restrained element and returns a one-element array holding its interface
        /// list for ComputationalElementEdge. Null comes back when the element is missing, has no
        /// interface table, the edge index is out of range or that edge has no list, so callers
        /// need a single null check.
        /// </summary>
        public override List<int>[] GetInterfaces() {
            Element restrained = Model.GetIstance().Collections.TryGetElement(_computationalElementKey, _computationalElementType);
            if (restrained != null && restrained.GetInterfaces() != null && restrained.GetInterfaces().Length > _computationalElementEdge && restrained.GetInterfaces()[_computationalElementEdge] != null) {
                return new List<int>[] { restrained.GetInterfaces()[_computationalElementEdge] };
            }
            return null;
        }

        /// <summary>
        /// Sums component i of the force of every interface on the restrained edge. Interfaces not
        /// found or without a state are skipped, and the result is 0 when there is no interface
        /// list; the total is accumulated as a float.
        /// </summary>
        public float GetForce(int i) {
            float R = 0f;
            List<int>[] interfaces = GetInterfaces();
            if (interfaces == null) {
                return R;
            }
            // A non-null result of GetInterfaces holds exactly one list, so only index 0 is read.
            foreach (int interfaceKey in interfaces[0]) {
                Element el = Model.GetIstance().Collections.TryGetElement(interfaceKey, ElementTypeEnum.Interface);
                if (el != null && ((Interface)el).Status != null) {
                    R += ((Interface)el).Status.F(i);
                }
            }
            return R;
        }
        #endregion SolverPhase3

        /// <summary>
        /// Builds a short label of the Fixed directions joined with '+', in the order x, y, z, rx,
        /// ry, rz. A true Ax, Ay or Az suppresses that translation even when Fixed, while rotations
        /// are not filtered. Example: Ax false, Ay true, with U1, U2 and R3 Fixed gives "x+rz";
        /// nothing Fixed gives an empty string.
        /// </summary>
        public string restrainBradevia(bool Ax, bool Ay, bool Az) {
            string restrain = "";
            if ((!Ax) && U1mechBehaviourType == MechanicalBehaviourTypeEnum.Fixed) {
                restrain += "x";
            }
            if (!Ay && U2mechBehaviourType == MechanicalBehaviourTypeEnum.Fixed) {
                // The '+' is prepended only when something is already in the label, so the result
                // never starts with a separator.
                restrain += restrain.Length > 0 ? "+y" : "y";
            }
            if (!Az && U3mechBehaviourType == MechanicalBehaviourTypeEnum.Fixed) {
                restrain += restrain.Length > 0 ? "+z" : "z";
            }
            if (R1mechBehaviourType == MechanicalBehaviourTypeEnum.Fixed) {
                restrain += restrain.Length > 0 ? "+rx" : "rx";
            }
            if (R2mechBehaviourType == MechanicalBehaviourTypeEnum.Fixed) {
                restrain += restrain.Length > 0 ? "+ry" : "ry";
            }
            if (R3mechBehaviourType == MechanicalBehaviourTypeEnum.Fixed) {
                restrain += restrain.Length > 0 ? "+rz" : "rz";
            }
            return restrain;
        }

        #region SolverMatlabFunctionPhase3

        /// <summary>
        /// Adds the solved increment to the state: each afference entry of a direction contributes
        /// x[gdl-1] times its coefficient. Slots still null, before ComputeAff has run, are skipped
        /// and their U stays unchanged.
        /// </summary>
        public override void UpdateUElem(LinearSystem A) {
            Restraint r = this;
            for (int i = 0; i < 6; i++) {
                if (r.Aff[i] != null) {
                    for (int j = 0; j < r.Aff[i].N; j++) {
                        // Read_Gdl is 1-based, hence the -1 before indexing the solution.
                        r.Status.U[i] += A.GetX(r.Aff[i].Read_Gdl(j) - 1) * r.Aff[i].Read_Alfa(j);
                    }
                }
            }
        }
        #endregion

        #region remove

        /// <summary>
        /// delete this object
        /// </summary>
        /// <param name="undoEl">undo object which can save this object</param>
        internal void Delete(UndoElement undoEl = null) {
            // Removes this restraint and its links in a fixed order: record its nodes and
            // computational nodes in undoEl when given, detach it from each NodeC's slave list,
            // clear its key from the parent, then drop it from the restraint collection and its
            // groups. Nothing happens if the key is not in the collection.
            Restraint myElem = this;
            Collections cols = Model.GetIstance().Collections;
            if (cols.Restraints.Collection.ContainsKey(myElem.Key)) {
                //add the nodes in the undo object
                foreach (int nodeKey in myElem.NodeKeys) {
                    // Node keys no longer in the collection are skipped, here and for the
                    // computational nodes below.
                    if (cols.Nodes.Collection.ContainsKey(nodeKey)) {
                        Node childNode = cols.Nodes.Get(nodeKey).GetAs<Node>();
                        // ChildrenContainElement keeps the same key and type from being added
                        // twice to the undo record.
                        if (undoEl != null && !UndoElement.ChildrenContainElement(undoEl.Children, childNode.Key, childNode.TypeElem)) {
                            undoEl.Children.Add(childNode.Clone());
                        }
                        NodeOperations.AddNodeInCollectionsIndirectSelected(cols, childNode); //apply deletion
                    }
                }

                //add the computational nodes in the undo object
                foreach (int nodeCKey in myElem.NodeCKeys) {
                    if (cols.NodeC.Collection.ContainsKey(nodeCKey)) {
                        Objects.ComputationalElements.NodeC childNodeC = cols.NodeC.Get(nodeCKey).GetAs<Objects.ComputationalElements.NodeC>();
                        if (undoEl != null && !UndoElement.ChildrenContainElement(undoEl.Children, childNodeC.Key, childNodeC.TypeElem)) {
                            undoEl.Children.Add(childNodeC.Clone());
                        }
                        // Walking backwards lets RemoveAt drop every entry for this restraint
                        // without skipping the item that slides into a removed index.
                        for (int i = childNodeC.SlaveElements.Count - 1; i >= 0; i--) {
                            KeyElementTypePair pair = childNodeC.SlaveElements[i];
                            // Only entries matching both this key and this element type are
                            // removed, so other element types sharing the key keep their entries.
                            if (pair.Key == myElem.Key && pair.Value == myElem.TypeElem) {
                                if (childNodeC.SlaveElements.Count > i) {
                                    childNodeC.SlaveElements.RemoveAt(i);
                                }
                            }
                        }
                        NodeCOperations.AddNodeCInCollectionsIndirectSelected(cols, childNodeC, myElem.TypeElem); //apply deletion
                    }
                }

                //Riscrivo i restraint nel parente
                Element el = cols.TryGetElement(myElem.ParentKey, myElem.ParentTypeElement);
                if (el != null) {
                    // A point-restraint parent holds a single key, which is reset to 0; other
                    // parents keep a list from which this key is removed, and a null list is left
                    // alone.
                    if (myElem.ParentTypeElement == ElementTypeEnum.GeometryPointRestraint) {
                        ((GeometryPointRestraint)el).RestraintKey = 0;
                    }
                    else {
                        List<int> myInter = el.GetRestraintKeysList();
                        if (myInter != null) {
                            // List.Remove drops only the first occurrence and does nothing if the
                            // key is absent.
                            myInter.Remove(myElem.Key);
                        }
                    }
                }

                //apply deletion
                cols.Restraints.RemoveByKey(myElem.Key);
                GroupObjectOperations.DeleteFromElementKeys(DefaultValues.PathSessionDir, cols, myElem);
            }
        }

        #endregion remove

        #region view

        /// <summary>
        /// return header for final table 
        /// </summary>
        /// <returns>header for final table</returns>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersPointRestraintInput() {
            // Column headers for the node-restraint table; the unit row from
            // GetExcelHeadersDimensionPointRestraintInput and the rows from
            // GetExcelPointRestraintInputValues follow the same eight-column order.
            return new List<ExcelLibrary.Excel.ExcelHeader>() { new("Id", ExcelHeaderTypeEnum.String), new("Node", ExcelHeaderTypeEnum.String), new("K1", ExcelHeaderTypeEnum.String), new("K2", ExcelHeaderTypeEnum.String), new("K3", ExcelHeaderTypeEnum.String), new("K4", ExcelHeaderTypeEnum.String), new("K5", ExcelHeaderTypeEnum.String), new("K6", ExcelHeaderTypeEnum.String) };
        }

        public static List<object> GetExcelHeadersDimensionPointRestraintInput() {
            return new List<object>() { "", "",
            "kNcm" + UtilityLibrary.Units.UnitSet.GetApex(-1), "kNcm" + UtilityLibrary.Units.UnitSet.GetApex(-1), "kNcm" + UtilityLibrary.Units.UnitSet.GetApex(-1),
            "kNcm*cm" + UtilityLibrary.Units.UnitSet.GetApex(-1), "kNcm*cm" + UtilityLibrary.Units.UnitSet.GetApex(-1), "kNcm*cm" + UtilityLibrary.Units.UnitSet.GetApex(-1)};
        }

        /// <summary>
        /// One row per restraint: name, first node, then the six K values, where a negative value
        /// is written as "Fixed" and anything else as the number, so a Free direction shows 0.
        /// </summary>
        public List<object> GetExcelPointRestraintInputValues() {
            Restraint r = this;
            Element el = Model.GetIstance().Collections.TryGetElement(r.ComputationalElementKey, r.ComputationalElementType);
            List<object> row = new();
            row.Add(r.Name);
            row.Add(r.NodeKey1.ToString());
            if (r.K1 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.K1);
            }
            if (r.K2 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.K2);
            }
            if (r.K3 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.K3);
            }
            if (r.Kr1 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.Kr1);
            }
            if (r.Kr2 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.Kr2);
            }
            if (r.Kr3 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.Kr3);
            }
            return row;
        }

        /// <summary>
        /// return header for final table 
        /// </summary>
        /// <returns>header for final table</returns>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersLineRestraintInput() {
            // Thirteen columns: name, both nodes, thickness and normal at each end of the
            // restrained edge, then the six stiffness values, in the order
            // GetExcelLineRestraintInputValues writes them.
            return new List<ExcelLibrary.Excel.ExcelHeader>() { new("Id", ExcelHeaderTypeEnum.String), new("Node1", ExcelHeaderTypeEnum.String), new("Node2", ExcelHeaderTypeEnum.String), new("Thick1", ExcelHeaderTypeEnum.String), new("Thick2", ExcelHeaderTypeEnum.String), new("Norm1", ExcelHeaderTypeEnum.String), new("Norm2", ExcelHeaderTypeEnum.String), new("K1", ExcelHeaderTypeEnum.String), new("K2", ExcelHeaderTypeEnum.String), new("K3", ExcelHeaderTypeEnum.String), new("K4", ExcelHeaderTypeEnum.String), new("K5", ExcelHeaderTypeEnum.String), new("K6", ExcelHeaderTypeEnum.String) };
        }

        public static List<object> GetExcelHeadersDimensionLineRestraintInput() {
            return new List<object>() { "", "", "",
            "cm", "cm", "", "",
            "kNcm" + UtilityLibrary.Units.UnitSet.GetApex(-1), "kNcm" + UtilityLibrary.Units.UnitSet.GetApex(-1), "kNcm" + UtilityLibrary.Units.UnitSet.GetApex(-1),
            "kNcm*cm" + UtilityLibrary.Units.UnitSet.GetApex(-1), "kNcm*cm" + UtilityLibrary.Units.UnitSet.GetApex(-1), "kNcm*cm" + UtilityLibrary.Units.UnitSet.GetApex(-1) };
        }

        /// <summary>
        /// Thicknesses at the two ends of the restrained edge: the edge's start index and the
        /// following one with wrap-around. Any element other than a quad or triangle, or a missing
        /// element, gives an empty array.
        /// </summary>
        public override float[] GetThickness() {
            Restraint r = this;
            Element el = Model.GetIstance().Collections.TryGetElement(r.ComputationalElementKey, r.ComputationalElementType);
            List<float> values = new();
            if (el is Quad quad) {
                int index = r.ComputationalElementEdge;
                // Index 3 wraps back to 0, so the last quad edge pairs the last and first corner:
                // edge 3 reads Thickness[3] and Thickness[0].
                int nextIndex = index + 1 == 4 ? 0 : index + 1;
                values.Add(quad.Thickness[index]);
                values.Add(quad.Thickness[nextIndex]);
            }
            else if (el is Vertex tri) {
                int index = r.ComputationalElementEdge;
                int nextIndex = index + 1 == 3 ? 0 : index + 1;
                values.Add(tri.Thickness[index]);
                values.Add(tri.Thickness[nextIndex]);
            }
            return values.ToArray();
        }

        /// <summary>
        /// Same end-pair lookup as GetThickness but for normals; when the element is not a quad or
        /// triangle each of the two entries is "-", so the result always has two entries.
        /// </summary>
        public List<object> GetNormal() {
            Restraint r = this;
            Element el = Model.GetIstance().Collections.TryGetElement(r.ComputationalElementKey, r.ComputationalElementType);
            List<object> values = new();
            if (el is Quad quad) {
                int index = r.ComputationalElementEdge;
                int nextIndex = index + 1 == 4 ? 0 : index + 1;
                values.Add(quad.Normal[index]);
                values.Add(quad.Normal[nextIndex]);
            }
            else if (el is Vertex tri) {
                int index = r.ComputationalElementEdge;
                int nextIndex = index + 1 == 3 ? 0 : index + 1;
                values.Add(tri.Normal[index]);
                values.Add(tri.Normal[nextIndex]);
            }
            else {
                values.Add("-");
                values.Add("-");
            }
            return values;
        }

        /// <summary>
        /// Writes the same end data as GetThickness and GetNormal inline, normals as strings, with
        /// a "-" in each of the four cells when the element is not a quad or triangle, so every row
        /// keeps thirteen entries.
        /// </summary>
        public List<object> GetExcelLineRestraintInputValues() {
            Restraint r = this;
            Element el = Model.GetIstance().Collections.TryGetElement(r.ComputationalElementKey, r.ComputationalElementType);
            List<object> row = new();
            row.Add(r.Name);
            row.Add(r.NodeKey1.ToString());
            row.Add(r.NodeKey2.ToString());
            if (el is Quad quad) {
                int index = r.ComputationalElementEdge;
                int nextIndex = index + 1 == 4 ? 0 : index + 1;
                row.Add(quad.Thickness[index]);
                row.Add(quad.Thickness[nextIndex]);
                row.Add(quad.Normal[index].ToString());
                row.Add(quad.Normal[nextIndex].ToString());
            }
            else if (el is Vertex tri) {
                int index = r.ComputationalElementEdge;
                int nextIndex = index + 1 == 3 ? 0 : index + 1;
                row.Add(tri.Thickness[index]);
                row.Add(tri.Thickness[nextIndex]);
                row.Add(tri.Normal[index].ToString());
                row.Add(tri.Normal[nextIndex].ToString());
            }
            else {
                row.Add("-");
                row.Add("-");
                row.Add("-");
                row.Add("-");
            }
            // Same Fixed-or-number rule as the node table: a negative K prints "Fixed", zero or
            // positive prints the value.
            if (r.K1 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.K1);
            }
            if (r.K2 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.K2);
            }
            if (r.K3 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.K3);
            }
            if (r.Kr1 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.Kr1);
            }
            if (r.Kr2 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.Kr2);
            }
            if (r.Kr3 < 0) {
                row.Add("Fixed");
            }
            else {
                row.Add(r.Kr3);
            }
            return row;
        }
        #endregion view

        #region Results

        /// <summary>
        /// fill result collection
        /// </summary>
        /// <param name="AnalysisKey"></param>
        /// <param name="Combination"></param>
        /// <param name="TotalSteps"></param>
        /// <param name="G"></param>
        internal static void GetForces(List<Element> elements, Analysis an, int AnalysisKey, int Combination, int TotalSteps, Vector3? G, double[] coeff, out double[] values) {
            // Collects every interface whose first or second parent is one of the given restraints
            // and hands the list to Interface.GetForces, which produces the values; elements that
            // are not restraints add nothing.
            Collections cols = Model.GetIstance().Collections;
            List<Element> interfaces = new();
            foreach (Element el in elements) {
                if (el is Restraint rest) {
                    foreach (Interface i in cols.Interfaces.Collection.Values.Cast<Interface>().Where(ii => (ii.ParentElementKey1 == rest.Key && ii.ParentTypeElement1 == rest.TypeElem) || (ii.ParentElementKey2 == rest.Key && ii.ParentTypeElement2 == rest.TypeElem))) {
                        interfaces.Add(i);
                    }
                }
            }

            Interface.GetForces(cols, interfaces, an, AnalysisKey, Combination, TotalSteps, G, coeff, out values);
        }

        /// <summary>
        /// Sum the displacements of the restraints for each step of the combination
        /// </summary>
        internal static void GetDisplacements(List<Element> elements, int AnalysisKey, int Combination, int TotalSteps, double[] coeff, out double[] values) {
            // Adds up, per step, the translations of all given restraints read from stored states.
            // If coeff sums to zero the length of U1-U3 is added, otherwise its projection on
            // coeff. Example: coeff = {0, 0, 1} sums U3, while coeff = {1, -1, 0} also sums to
            // zero and takes the length branch. For an empty list values stays null.
            values = null;
            bool magnitude = coeff.Sum() == 0;
            for (int i = 0; i < elements.Count; i++) {
                // Elements are cast with as and used without a check, so the list must contain
                // restraints only.
                Restraint r = elements[i] as Restraint;
                List<RestraintState> states = DBManagement.DatabaseManager.database.GetByCombinationKey<RestraintState>(DBManagement.DatabaseBase.Tables.RestraintStates, AnalysisKey, Combination, r.Key).ToList();
                if (values == null) {
                    // The array is sized from the first restraint's step count, and later
                    // restraints add into it by the same step index j.
                    values = new double[states.Count];
                }
                for (int j = 0; j < states.Count; j++) {
                    if (magnitude) {
                        // Length branch: e.g. U = (3, 4, 0) adds 5.
                        values[j] += Math.Sqrt(states[j].U[0] * states[j].U[0] + states[j].U[1] * states[j].U[1] + states[j].U[2] * states[j].U[2]);
                    }
                    else {
                        values[j] += states[j].U[0] * coeff[0] + states[j].U[1] * coeff[1] + states[j].U[2] * coeff[2];
                    }
                }
            }
        }

        #endregion Results

        #endregion Methods

        #region Compute

        /// <summary>
        /// True if at least one restraint uses the template as its material; the per-restraint test
        /// runs through PLINQ.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(Template.TemplateBase t) {
            return Model.GetIstance().Collections.Restraints.Collection.Values.AsParallel().Cast<Restraint>().Where(q => CatchIfTemplateIsUsed(t, q)).Count() > 0;
        }

        private static bool CatchIfTemplateIsUsed(Template.TemplateBase t, Restraint q) {
            // Templates of any other purpose never match, even when their key equals a
            // MaterialKey.
            return (t.PurposeType == PurposeTypeEnum.GeotecnicalMaterial && q.MaterialKey == t.Key);
        }

        #endregion Compute

        #region Modify

        #region Copy
        /// <summary>
        /// Copy selected Restraints
        /// </summary>
        /// <param name="dx">translation vector</param>
        /// <returns></returns>
        internal static bool DoCopy(Vector3 dx) {
            // Copies each directly selected restraint by dx. The clone is unselected, loses its
            // name, has its origin shifted and each node replaced by a translated node. Copying
            // stops at the first clone AddInCollection rejects as a duplicate, and true is
            // returned then.
            Collections cols = Model.GetIstance().Collections;
            bool alert = false;
            foreach (Restraint origElem in ModelSelector.CollectionsDirectSelected.Restraints.Collection.Values) {
                //add a copy of selected restraints
                Restraint myElem = origElem.Clone<Restraint>();
                myElem.Selected = false;
                myElem.Name = null;
                // Only the reference origin is shifted here; G is recomputed from the translated
                // nodes in AddInCollection.
                myElem.ReferenceSystem.Origin += dx;
                int i = -1;

                //translated nodes
                foreach (int nodeKey in origElem.NodeKeys) {
                    i++;
                    Node origElemNode1 = cols.Nodes.Get(nodeKey).GetAs<Node>();
                    // The node returned by TranslateNode takes the original's slot, so node order,
                    // and with it G, carry over to the copy.
                    Node myElemNode1 = NodeOperations.TranslateNode(ref cols, origElemNode1, dx);
                    myElem.NodeKeys[i] = myElemNode1.Key;
                }

                // AddInCollection returns true on a duplicate, which also ends the loop.
                alert = myElem.AddInCollection();
                if (alert) {
                    break;
                }
            }

            return alert;
        }

        #endregion Copy

        #region Add

        /// <summary>
        /// Add a restraint to the collection, avoiding possible conflicts
        /// </summary>
        private bool AddInCollection() {
            // Returns true on conflict and false after insertion. Before inserting it re-encodes K
            // from the behaviours, gives the element a fresh force vector and recomputes G from
            // the node positions.
            Restraint myElem = this;
            Collections cols = Model.GetIstance().Collections;
            // Another restraint already has the same node set: the user is told, the indirectly
            // selected elements are deleted, and true tells the caller to stop.
            if (CatchSame()) {
                MessageBoxWindow.Show("Restraint is coincident with another existing Restraint!", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK, 0, 0);
                //return to the previous state
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(cols);
                return true;
            }
            // Collects the one or two node objects by slot index. ComputeG reads slot 0 and, for
            // Frame, slot 1 through the SortedList indexer, so a node missing here makes that read
            // throw.
            SortedList<int, Node> NodesRestraint = new();
            int nodeNum;
            // Frame restraints need two nodes and any other Type one, matching ComputeG.
            if (myElem.Type == TypeRestraintEnum.Frame) {
                nodeNum = 2;
            }
            else {
                nodeNum = 1;
            }
            for (int i = 0; i < nodeNum; i++) {
                if (cols.Nodes.ContainsKey(myElem.NodeKeys[i])) {
                    cols.Nodes.Collection.TryGetValue(myElem.NodeKeys[i], out Node myNode);
                    NodesRestraint.Add(i, myNode);
                }
            }

            // Brings K in line with the behaviours before the element becomes part of the model.
            myElem.SetStiffness();
            myElem.F = new Vector(myElem.GetDimAffTot());
            ComputeG(myElem, NodesRestraint);
            cols.Restraints.Insert(myElem);

            GroupObjectOperations.AddInGroupObjects(cols, myElem.KeyGroupObjects, myElem.Key, myElem.TypeElem);

            return false;
        }

        /// <summary>
        /// Link the restraint to the computational nodes of its nodes, creating them when missing
        /// </summary>
        internal bool AddNodeCInCollection() {
            // For each node, reuses the computational node NodeCOperations.IsSame finds or creates
            // one mastered by that node, stores its key in NodeCKeys, then registers this
            // restraint as a slave of each referenced NodeC. The result is false in every case.
            Restraint myElem = this;
            Collections cols = Model.GetIstance().Collections;
            for (int i = 0; i < myElem.NodeKeys.Length; i++) {
                if (cols.Nodes.Collection.ContainsKey(myElem.NodeKeys[i])) {
                    Node node = cols.Nodes.Get(myElem.NodeKeys[i]).GetAs<Node>();
                    if (NodeCOperations.IsSame(cols, node, null, out Objects.ComputationalElements.NodeC nodeC)) {
                        myElem.NodeCKeys[i] = nodeC.Key;
                    }
                    else {
                        nodeC = new Objects.ComputationalElements.NodeC();
                        nodeC.NodeKey = node.Key;
                        // The node is added as master only if the new NodeC has none yet.
                        if (nodeC.MasterElements.Count == 0) {
                            nodeC.MasterElements.Add(new KeyElementTypePair(node.Key, node.TypeElem));
                        }
                        cols.NodeC.Insert(nodeC);
                        myElem.NodeCKeys[i] = nodeC.Key;
                    }
                }
            }
            // Runs after all keys are set, so each NodeC gets one slave entry per slot that refers
            // to it.
            foreach (int nodeCKey in myElem.NodeCKeys) {
                if (cols.NodeC.Collection.ContainsKey(nodeCKey)) {
                    cols.NodeC.Get(nodeCKey).GetAs<Objects.ComputationalElements.NodeC>().SlaveElements.Add(new KeyElementTypePair(myElem.Key, myElem.TypeElem));
                }
            }
            GroupObjectOperations.AddInGroupObjects(cols, myElem.KeyGroupObjects, myElem.Key, myElem.TypeElem);
            return false;
        }

        /// <summary>
        /// Check if an existing restraint has the same nodes
        /// </summary>
        private bool CatchSame() {
            // Both key arrays are sorted with OrdinaVettore and compared position by position, so
            // {3, 7} and {7, 3} count as the same restraint. It scans the existing collection, so
            // it must run before this element is inserted or it would match itself.
            Restraint myElem = this;
            Collections cols = Model.GetIstance().Collections;
            int[] sortedKeys = UtilityLibrary.Matematics.Operations.OrdinaVettore(myElem.NodeKeys);
            foreach (Restraint other in cols.Restraints.Collection.Values) {
                int[] otherKeys = UtilityLibrary.Matematics.Operations.OrdinaVettore(other.NodeKeys);
                bool same = true;
                for (int i = 0; i < other.NodeKeys.Length; i++) {
                    same = same && otherKeys[i] == sortedKeys[i];
                }
                if (same) {
                    return true;
                }
            }
            return false;
        }

        public void revertToLastCommit(LinearSystem LS) {
            Restraint r = this;
            for (int i = 0; i < r.Aff.Count; i++) {
                for (int j = 0; j < r.Aff[i].N; j++) {
                    r.Status.U[i] += LS.GetX(r.Aff[i].Read_Gdl(j) - 1) * r.Aff[i].Read_Alfa(j);
                }
            }
        }

        public void updateDomain(LinearSystem LS) {
            Restraint r = this;
            for (int i = 0; i < r.Aff.Count; i++) {
                for (int j = 0; j < r.Aff[i].N; j++) {
                    r.Status.U[i] += LS.GetX(r.Aff[i].Read_Gdl(j) - 1) * r.Aff[i].Read_Alfa(j);
                }
            }
        }

        /// <summary>
        /// Frame restraints take the midpoint of nodes 0 and 1, Line restraints node 0 itself.
        /// Example: nodes at (0,0,0) and (0,0,300) give G = (0,0,150).
        /// </summary>
        private static void ComputeG(Restraint r, SortedList<int, Node> Nodirestraint) {
            if (r.Type == TypeRestraintEnum.Frame) {
                r.G = 0.5f * (Nodirestraint[0].Point + Nodirestraint[1].Point);
            }
            else {
                r.G = (Nodirestraint[0].Point);
            }
        }

        #endregion Add

        internal void SetGroupKey(GroupObjects gr) {
            Restraint r = this;
            r.KeyGroupObjects = gr.Key;
        }

        #region StressEdges
        /// <summary>
        /// Headers for the reaction table; GetExcelHeadersDimensionStressEdges gives the unit row,
        /// with the default force symbol under Fx..Fz and the moment symbol under Mx..Mz.
        /// </summary>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersStressEdges() {
            return new List<ExcelLibrary.Excel.ExcelHeader>() { new("Analysis", ExcelHeaderTypeEnum.String), new("Restraint", ExcelHeaderTypeEnum.String), new("Fx", ExcelHeaderTypeEnum.String), new("Fy", ExcelHeaderTypeEnum.String), new("Fz", ExcelHeaderTypeEnum.String), new("Mx", ExcelHeaderTypeEnum.String), new("My", ExcelHeaderTypeEnum.String), new("Mz", ExcelHeaderTypeEnum.String) };
        }

        public static List<object> GetExcelHeadersDimensionStressEdges() {
            string forceUM = UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Force);
            string momentUM = UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Moment);
            return new List<object>() { DefaultValues.Unitless, DefaultValues.Unitless,
            forceUM, forceUM, forceUM,
            momentUM, momentUM, momentUM };
        }

        /// <summary>
        /// Reads the interface's global forces and moments and converts each from base units into
        /// the default unit set, matching the unit row.
        /// </summary>
        public static List<object> GetExcelValuesStressEdges(string Analysis, string restraint, Interface _interf) {
            Vector3 F = _interf.Status.GlobalForces;
            Vector3 M = _interf.Status.GlobalBendingMoments;

            return new List<object>() {
                Analysis,
                restraint,
                UnitsManagement.UnitSetDefault.ConvertFromBase(F.X, DimensionalFigureEnum.Force),
                UnitsManagement.UnitSetDefault.ConvertFromBase(F.Y, DimensionalFigureEnum.Force),
                UnitsManagement.UnitSetDefault.ConvertFromBase(F.Z, DimensionalFigureEnum.Force),
                UnitsManagement.UnitSetDefault.ConvertFromBase(M.X, DimensionalFigureEnum.Moment),
                UnitsManagement.UnitSetDefault.ConvertFromBase(M.Y, DimensionalFigureEnum.Moment),
                UnitsManagement.UnitSetDefault.ConvertFromBase(M.Z, DimensionalFigureEnum.Moment)
            };
        }
        #endregion StressEdges

        #endregion Modify

        #region Snap
        /// <summary>
        /// Offers snap points on the first visible restraint whose box qualifies, and returns false
        /// at once when restraints are hidden in the drawing. Collection order decides which
        /// restraint wins when several qualify.
        /// </summary>
        internal static bool FindSnap(ref List<Others.SnapPoint> found, Ray ray, float toll, bool pointIsInTopPlane, bool pointIsInBottomPlane, bool v) {
            Collections cols = Model.GetIstance().Collections;
            if (!ModelDrawer.RestraintSettings.IsVisible) {
                return false;
            }
            foreach (Restraint r in cols.Restraints.Collection.Values) {
                if (r.Visible) {
                    // Frame restraints are boxes over a stored face and Line restraints boxes at a
                    // node, so each uses its own face builder.
                    if (r.Type == TypeRestraintEnum.Frame) {
                        if (r.FindSnapLineRestraint(ref found, ray, toll, pointIsInTopPlane, pointIsInBottomPlane)) {
                            return true;
                        }
                    }
                    else if (r.Type == TypeRestraintEnum.Line) {
                        if (r.FindSnapPointRestraint(ref found, ray, toll, pointIsInTopPlane, pointIsInBottomPlane)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Tests six faces built from the stored corners and their copies offset by H along -E2:
        /// the base face, the offset face with reversed winding, then the four sides. The first
        /// face for which ModelSnapOperations.FindSnap succeeds ends the search.
        /// </summary>
        internal bool FindSnapLineRestraint(ref List<Others.SnapPoint> found, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane) {
            Restraint r = this;
            if (!GetVerticesLineRestraint(out Vector3 P1, out Vector3 P2, out Vector3 P3, out Vector3 P4)) {
                return false;
            }
            Vector3 P12 = -r.H * r.ReferenceSystemE2;
            Vector3 P1h = P1 + P12;
            Vector3 P2h = P2 + P12;
            Vector3 P3h = P3 + P12;
            Vector3 P4h = P4 + P12;
            Vector3[] points = new Vector3[4];

            points[0] = P1;
            points[1] = P2;
            points[2] = P3;
            points[3] = P4;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }

            points[0] = P4h;
            points[1] = P3h;
            points[2] = P2h;
            points[3] = P1h;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }

            points[0] = P1h;
            points[1] = P2h;
            points[2] = P2;
            points[3] = P1;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }

            points[0] = P2h;
            points[1] = P3h;
            points[2] = P3;
            points[3] = P2;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }

            points[0] = P3h;
            points[1] = P4h;
            points[2] = P4;
            points[3] = P3;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }

            points[0] = P4h;
            points[1] = P1h;
            points[2] = P1;
            points[3] = P4;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Same six-face sequence for the eight-point box from GetVerticesPointRestraint: a1-a4
        /// form the first quad, a5-a8 the offset one, and the four sides join matching edges of
        /// both.
        /// </summary>
        internal bool FindSnapPointRestraint(ref List<Others.SnapPoint> found, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane) {
            Vector3[] points = null;
            GetVerticesPointRestraint(out points);
            Vector3 a1 = points[0];
            Vector3 a2 = points[1];
            Vector3 a3 = points[2];
            Vector3 a4 = points[3];
            Vector3 a5 = points[4];
            Vector3 a6 = points[5];
            Vector3 a7 = points[6];
            Vector3 a8 = points[7];
            points = null;
            points = new Vector3[4];
            points[0] = a1;
            points[1] = a2;
            points[2] = a3;
            points[3] = a4;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }

            points[0] = a8;
            points[1] = a7;
            points[2] = a6;
            points[3] = a5;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }

            points[0] = a5;
            points[1] = a6;
            points[2] = a2;
            points[3] = a1;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }

            points[0] = a6;
            points[1] = a7;
            points[2] = a3;
            points[3] = a2;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }

            points[0] = a7;
            points[1] = a8;
            points[2] = a4;
            points[3] = a3;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }

            points[0] = a8;
            points[1] = a5;
            points[2] = a1;
            points[3] = a4;
            if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) {
                points = null;
                return true;
            }

            return false;
        }
        #endregion

        #region Draw

        /// <summary>
        /// Visible only when restraints are on in the drawing and this one is visible. In the user
        /// view or any non-3D view it is hidden when more than one node lies outside the drawing
        /// planes, so a Frame needs both nodes outside and a Line restraint is not hidden this way.
        /// In the geometric view, restraints with a parent type other than None are hidden.
        /// </summary>
        public override bool IsVisible(ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType) {
            Restraint r = this;
            Collections cols = Model.GetIstance().Collections;
            bool visible = ModelDrawer.RestraintSettings.IsVisible && r.Visible;
            if (visible) {
                int nodeNum = r.Type == TypeRestraintEnum.Line ? 1 : 2;
                if (ViewDirection == ViewDirectionEnum.User || !ViewDirectionManager.Is3Dview(ViewDirection)) {
                    int outside = 0;
                    for (int i = 0; i < nodeNum; i++) {
                        // Nodes.Collection is indexed directly, so every referenced node key must
                        // exist.
                        if (!XNALibrary.UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(cols.Nodes.Collection[r.NodeKeys[i]].Point, false, false)) {
                            outside++;
                        }
                    }
                    if (outside > 1) {
                        visible = false;
                    }
                }
            }
            if (ViewType == ViewTypeEnum.Geometric && r.ParentTypeElement != ElementTypeEnum.None) {
                visible = false;
            }
            return visible;
        }

        internal void Draw(Color BodyColor, Color BorderColor, float BorderThickness, float Alpha) {
            Restraint r = this;
            // While a response is shown, the undeformed shape is drawn with the configured
            // transparency in place of the given Alpha.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None) {
                Alpha = ModelDrawer.AlphaUndeformed;
            }

            //se non sono visibili tutti rimango fermo
            if (!ModelDrawer.RestraintSettings.IsVisible) {
                return;
            }

            // Frame and Line restraints use different box builders; any other Type draws no body,
            // though node markers may still be drawn.
            if (r.Type == TypeRestraintEnum.Frame) {

                //Draw
                DrawLineRestraint(BodyColor, BorderColor, BorderThickness, Alpha);

            }
            else if (r.Type == TypeRestraintEnum.Line) {

                DrawPointRestraint(4, 4, BodyColor, BorderColor, BorderThickness, Alpha, false);

            }

            // Node markers are drawn only when exactly one element is selected.
            if (ModelSelector.NumOfElementsSelected == 1) {
                NodeOperations.Draw(r.NodeKeys, r.Selected);
            }
        }

        /// <summary>
        /// Frame restraints get the moved box plus reaction arrows; Line restraints reuse
        /// DrawPointRestraint with displacement applied and get no arrows.
        /// </summary>
        internal void DrawDisplacements(Color BodyColor, Color BorderColor, float BorderThickness, float Alpha) {
            Restraint r = this;
            if (r.Type == TypeRestraintEnum.Frame) {
                DrawLineRestraintDisplacements(BodyColor, BorderColor, BorderThickness, Alpha);
                DrawReactions(Alpha);
            }
            else if (r.Type == TypeRestraintEnum.Line) {
                DrawPointRestraint(4, 4, BodyColor, BorderColor, BorderThickness, Alpha, true);
            }
        }

        /// <summary>
        /// Draws arrows for each interface attached to this restraint. Each component is scaled by
        /// its factor and divided by the interface area, and components whose raw absolute value is
        /// at or below ThicknessFine are skipped. Example: R2 = 50, forceScale 2 and area 100 give
        /// a value of 1, drawn as a unit-length arrow along -E2.
        /// </summary>
        private void DrawReactions(float Alpha) {
            Restraint r = this;
            Collections cols = Model.GetIstance().Collections;
            if (!ModelDrawer.RestraintSettings.ShowForces && !ModelDrawer.RestraintSettings.ShowMoments) {
                return;
            }
            float forceScale = ModelDrawer.GetScaleFactorLoadPointReaction();
            float momentScale = ModelDrawer.GetScaleFactorMomentPointReaction();
            // Interfaces are found by scanning all interfaces for this restraint as either parent,
            // not through GetInterfaces, so arrows follow the interfaces that reference the
            // restraint itself.
            foreach (Interface interf in cols.Interfaces.Collection.Values.Cast<Interface>().Where(ii => (ii.ParentElementKey1 == r.Key && ii.ParentTypeElement1 == r.TypeElem) || (ii.ParentElementKey2 == r.Key && ii.ParentTypeElement2 == r.TypeElem))) {
                float value;
                // Arrows start at the interface centre moved H along -E2, on the same side as the
                // drawn box.
                Vector3 origin = interf.GetG() - interf.ReferenceSystemE2 * r.H;
                Vector3 end;
                float area = interf.Area();
                if (ModelDrawer.RestraintSettings.ShowForces) {
                    if (Math.Abs(interf.R2) > ModelDrawer.ThicknessFine()) {
                        value = interf.R2 * forceScale / area;
                        // E2 arrows point along -E2 with length |value|, and the sign only swaps
                        // tail and head; E1 and E3 arrows use the signed value, so a negative
                        // reaction reverses them.
                        end = origin - interf.ReferenceSystemE2 * Math.Abs(value);
                        ModelDrawer.DrawArrow(value > 0f ? origin : end, value > 0f ? end : origin, Color.Red, Alpha);
                    }
                    if (Math.Abs(interf.R1) > ModelDrawer.ThicknessFine()) {
                        value = interf.R1 * forceScale / area;
                        end = origin + interf.ReferenceSystemE1 * value;
                        ModelDrawer.DrawArrow(end, origin, Color.Red, Alpha);
                    }
                    if (Math.Abs(interf.R3) > ModelDrawer.ThicknessFine()) {
                        value = interf.R3 * forceScale / area;
                        end = origin + interf.ReferenceSystemE3 * value;
                        ModelDrawer.DrawArrow(end, origin, Color.Red, Alpha);
                    }
                }
                if (ModelDrawer.RestraintSettings.ShowMoments) {
                    if (Math.Abs(interf.M2) > ModelDrawer.ThicknessFine()) {
                        // Moments follow the same rules as forces, drawn as double-headed blue
                        // arrows.
                        value = interf.M2 * momentScale / area;
                        end = origin - interf.ReferenceSystemE2 * Math.Abs(value);
                        ModelDrawer.DrawBiArrow(value > 0f ? origin : end, value > 0f ? end : origin, Color.Blue, Alpha);
                    }
                    if (Math.Abs(interf.M1) > ModelDrawer.ThicknessFine()) {
                        value = interf.M1 * momentScale / area;
                        end = origin + interf.ReferenceSystemE1 * value;
                        ModelDrawer.DrawBiArrow(origin, end, Color.Blue, Alpha);
                    }
                    if (Math.Abs(interf.M3) > ModelDrawer.ThicknessFine()) {
                        value = interf.M3 * momentScale / area;
                        end = origin + interf.ReferenceSystemE3 * value;
                        ModelDrawer.DrawBiArrow(origin, end, Color.Blue, Alpha);
                    }
                }
            }
        }

        /// <summary>
        /// Translational and rotational displacement vectors of the current response
        /// </summary>
        public void GetDisplacementVectors(out Vector3 U, out Vector3 omega) {
            // Returns the local translation (slots 0-2) and rotation (slots 3-5) only while a
            // response is displayed; otherwise both are zero and callers get the undeformed shape.
            Restraint r = this;
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None) {
                U = new Vector3((float)r.Status.U[0], (float)r.Status.U[1], (float)r.Status.U[2]);
                omega = new Vector3((float)r.Status.U[3], (float)r.Status.U[4], (float)r.Status.U[5]);
                return;
            }
            U = Vector3.Zero;
            omega = Vector3.Zero;
        }

        /// <summary>
        /// Applies a rigid motion about G: each point moves by U + omega x (p - G), and with
        /// OnlyDispl the array receives that motion instead of the moved point. Example: U =
        /// (1,0,0), omega = (0,0,0.1), p - G = (2,0,0) gives omega x r = (0,0.2,0), so the point
        /// moves by (1,0.2,0).
        /// </summary>
        private static void DisplacementsCurrent(Vector3 U, Vector3 omega, Vector3 G, ref Vector3[] points, bool OnlyDispl = false) {
            if (OnlyDispl) {
                for (int i = 0; i < points.Length; i++) {
                    points[i] = U + Vector3.Cross(omega, points[i] - G);
                }
                return;
            }
            for (int i = 0; i < points.Length; i++) {
                points[i] += U + Vector3.Cross(omega, points[i] - G);
            }
        }

        /// <summary>
        /// Scales U and omega by the drawing's response scale factor, rotates them from local to
        /// global axes and moves the points of vectemp about G in place; the same array is
        /// returned.
        /// </summary>
        public Vector3[] DisplacementsCurrent(float ScaleFactor, Vector3[] vectemp, bool OnlyDispl = false) {
            Restraint r = this;
            GetDisplacementVectors(out Vector3 U, out Vector3 omega);
            U *= ModelDrawer.ScaleFactorResponse;
            omega *= ModelDrawer.ScaleFactorResponse;
            U = r.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(U);
            omega = r.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(omega);
            DisplacementsCurrent(U, omega, r.G, ref vectemp, OnlyDispl);
            return vectemp;
        }

        /// <summary>
        /// Draws the displaced Frame box. G is overwritten with the midpoint of the two nodes
        /// first, so the pivot follows the current node positions.
        /// </summary>
        internal void DrawLineRestraintDisplacements(Color Color, Color BorderColor, float BorderThickness, float Alpha) {
            Restraint r = this;
            Collections cols = Model.GetIstance().Collections;
            if (!GetVerticesLineRestraint(out Vector3 P1, out Vector3 P2, out Vector3 P3, out Vector3 P4)) {
                return;
            }
            Vector3 center = (cols.Nodes.Get(r.NodeKey1).GetAs<Node>().Point + cols.Nodes.Get(r.NodeKey2).GetAs<Node>().Point) * 0.5f;
            if (r.Selected) {
                Color = ModelDrawer.ColorSelected;
            }
            r.G = center;
            BorderColor = Color.Black;
            BorderThickness = 0f;

            // Same offset as DrawLineRestraint, so the static and displaced boxes coincide when
            // the displacement is zero.
            Vector3 normal = -r.H * r.ReferenceSystemE2;
            Vector3 P1h = P1 + normal;
            Vector3 P2h = P2 + normal;
            Vector3 P3h = P3 + normal;
            Vector3 P4h = P4 + normal;

            GetDisplacementVectors(out Vector3 U, out Vector3 omega);
            U *= ModelDrawer.ScaleFactorResponse;
            omega *= ModelDrawer.ScaleFactorResponse;
            U = r.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(U);
            omega = r.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(omega);

            Vector3[][] faces = new Vector3[][] {
                new Vector3[] { P1, P2, P3, P4 },
                new Vector3[] { P4h, P3h, P2h, P1h },
                new Vector3[] { P1h, P2h, P2, P1 },
                new Vector3[] { P2h, P3h, P3, P2 },
                new Vector3[] { P3h, P4h, P4, P3 },
                new Vector3[] { P4h, P1h, P1, P4 }
            };
            for (int f = 0; f < faces.Length; f++) {
                //faccia disegnata su entrambi i lati
                Vector3[] points = new Vector3[] { faces[f][0], faces[f][1], faces[f][2], faces[f][3] };
                DisplacementsCurrent(U, omega, center, ref points);
                Patch.Draw(ref points, Color, Alpha);
                // The reversed copy is rebuilt from the undisplaced corners and displaced again,
                // giving the same positions in the opposite winding.
                points = new Vector3[] { faces[f][3], faces[f][2], faces[f][1], faces[f][0] };
                DisplacementsCurrent(U, omega, center, ref points);
                Patch.Draw(ref points, Color, Alpha);
                if (f != 2) {
                    Polyline.Draw(ref points, true, BorderColor, BorderThickness);
                }
            }
        }


        /// <summary>
        /// Builds eight corners, a face then the same face offset by H. For Frame type the face
        /// comes from a quad edge or face, a solid's VInt row or a triangle edge, offset along its
        /// own normal; null is returned for other elements. For Line type it is a frame section at
        /// the chosen end, offset by H along -Z, or a square around node 1.
        /// </summary>
        internal List<Vector3> GetLineRestraintVertices() {
            Restraint r = this;
            Collections cols = Model.GetIstance().Collections;
            var vertex = new List<Vector3>();
            Element el = cols.TryGetElement(r.ComputationalElementKey, r.ComputationalElementType);
            Vector3 P1 = Vector3.Zero, P2 = Vector3.Zero, P3 = Vector3.Zero, P4 = Vector3.Zero, P1l = Vector3.Zero, P2l = Vector3.Zero, P3l = Vector3.Zero, P4l = Vector3.Zero;
            bool good = false;
            if (r.Type == TypeRestraintEnum.Frame) {
                if (el is Quad quad) {
                    good = true;
                    if (r.ComputationalElementEdge < 4) {
                        int index = r.ComputationalElementEdge;
                        int nextIndex = index + 1 == 4 ? 0 : index + 1;
                        // Corners lie half a thickness either side of each node along that node's
                        // normal.
                        P1 = cols.Nodes.Get(quad.NodeKeys[index]).GetAs<Node>().Point + (quad.Normal[index] * quad.Thickness[index] / 2);
                        P2 = cols.Nodes.Get(quad.NodeKeys[nextIndex]).GetAs<Node>().Point + (quad.Normal[nextIndex] * quad.Thickness[nextIndex] / 2);
                        P3 = cols.Nodes.Get(quad.NodeKeys[nextIndex]).GetAs<Node>().Point - (quad.Normal[nextIndex] * quad.Thickness[nextIndex] / 2);
                        P4 = cols.Nodes.Get(quad.NodeKeys[index]).GetAs<Node>().Point - (quad.Normal[index] * quad.Thickness[index] / 2);
                    }
                    else {
                        // Edge indices from 4 upward address a whole quad face through
                        // GetNodeList, which supplies all four corners.
                        List<Vector3> faceNodes = quad.GetNodeList(r.ComputationalElementEdge, out Vector3 _, out Vector3 _, out int _, out int _);
                        P1 = faceNodes[0];
                        P2 = faceNodes[1];
                        P3 = faceNodes[2];
                        P4 = faceNodes[3];
                    }
                }
                else if (el is Solid solid) {
                    good = true;
                    // Solid faces read the four stored corners in row ComputationalElementEdge of
                    // VInt.
                    P1 = solid.VInt[r.ComputationalElementEdge, 0];
                    P2 = solid.VInt[r.ComputationalElementEdge, 1];
                    P3 = solid.VInt[r.ComputationalElementEdge, 2];
                    P4 = solid.VInt[r.ComputationalElementEdge, 3];
                }
                else if (el is Vertex tri) {
                    good = true;
                    int index = r.ComputationalElementEdge;
                    int nextIndex = index + 1 == 3 ? 0 : index + 1;
                    P1 = cols.Nodes.Get(tri.NodeKeys[index]).GetAs<Node>().Point + (tri.Normal[index] * tri.Thickness[index] / 2);
                    P2 = cols.Nodes.Get(tri.NodeKeys[nextIndex]).GetAs<Node>().Point + (tri.Normal[nextIndex] * tri.Thickness[nextIndex] / 2);
                    P3 = cols.Nodes.Get(tri.NodeKeys[nextIndex]).GetAs<Node>().Point - (tri.Normal[nextIndex] * tri.Thickness[nextIndex] / 2);
                    P4 = cols.Nodes.Get(tri.NodeKeys[index]).GetAs<Node>().Point - (tri.Normal[index] * tri.Thickness[index] / 2);
                }
                if (!good) {
                    return null;
                }

                // Normal from (P3-P1) x (P2-P1); when its length is under 0.0005, as for a
                // degenerate corner, P4 is used instead of P3. It is then scaled to length H.
                Vector3 normal = Vector3.Cross(P3 - P1, P2 - P1);
                if (normal.Length() < 0.0005f) {
                    normal = Vector3.Cross(P4 - P1, P2 - P1);
                }
                normal = r.H * Vector3.Normalize(normal);
                P1l = P1 + normal;
                P2l = P2 + normal;
                P3l = P3 + normal;
                P4l = P4 + normal;
                vertex.Add(P1);
                vertex.Add(P2);
                vertex.Add(P3);
                vertex.Add(P4);
                vertex.Add(P1l);
                vertex.Add(P2l);
                vertex.Add(P3l);
                vertex.Add(P4l);
            }
            else {
                if (el != null && el is Frame frame) {
                    int index = r.ComputationalElementEdge;
                    int sectionKey = frame.SectionTemplateKey;
                    Vector3FCollection section = ((cols.Templates[sectionKey]) as Section.FrameSectionTemplateBase).Polygon();
                    // Only four-corner sections get a section box; any other count falls through
                    // to the square around node 1.
                    if (section.Count == 4) {
                        good = true;
                        // Index 1 picks the far end of the frame: the section corners are taken in
                        // reverse order and their local X is set to the frame length, placing them
                        // at that end.
                        if (index == 1) {
                            P1 = section.Collection[3].Point;
                            P2 = section.Collection[2].Point;
                            P3 = section.Collection[1].Point;
                            P4 = section.Collection[0].Point;
                            float point = (cols.Nodes.Get(frame.NodeKey1).GetAs<Node>().Point - cols.Nodes.Get(frame.NodeKey2).GetAs<Node>().Point).Length();
                            P1.X = Convert.ToSingle(point);
                            P2.X = Convert.ToSingle(point);
                            P3.X = Convert.ToSingle(point);
                            P4.X = Convert.ToSingle(point);
                        }
                        else {
                            P1 = section.Collection[0].Point;
                            P2 = section.Collection[1].Point;
                            P3 = section.Collection[2].Point;
                            P4 = section.Collection[3].Point;
                        }
                        P1 = frame.ReferenceSystem.GetVector3InGlobalReferenceSystem(P1);
                        P2 = frame.ReferenceSystem.GetVector3InGlobalReferenceSystem(P2);
                        P3 = frame.ReferenceSystem.GetVector3InGlobalReferenceSystem(P3);
                        P4 = frame.ReferenceSystem.GetVector3InGlobalReferenceSystem(P4);

                        // The offset is added after conversion to global coordinates, so this box
                        // extends along global -Z by H whatever the frame's orientation.
                        Vector3 normal = new Vector3(0, 0, -r.H);
                        P1l = P1 + normal;
                        P2l = P2 + normal;
                        P3l = P3 + normal;
                        P4l = P4 + normal;
                    }
                }

                if (!good) {//per controllo in vista assonometrica  
                    // Fallback square of half-side 25 around node 1 in the global XY plane, with
                    // its copy H lower.
                    Vector3 Glocal = cols.Nodes.Get(r.NodeKey1).GetAs<Node>().Point;
                    P1 = Glocal + new Vector3(-25, -25, 0);
                    P2 = Glocal + new Vector3(25, -25, 0);
                    P3 = Glocal + new Vector3(25, 25, 0);
                    P4 = Glocal + new Vector3(-25, 25, 0);
                    P1l = Glocal + new Vector3(-25, -25, -r.H);
                    P2l = Glocal + new Vector3(25, -25, -r.H);
                    P3l = Glocal + new Vector3(25, 25, -r.H);
                    P4l = Glocal + new Vector3(-25, 25, -r.H);
                }
                vertex.Add(P1);
                vertex.Add(P2);
                vertex.Add(P3);
                vertex.Add(P4);
                vertex.Add(P1l);
                vertex.Add(P2l);
                vertex.Add(P3l);
                vertex.Add(P4l);
            }
            return vertex;
        }


        /// <summary>
        /// Array form of the four-corner overload, holding the corners in the order it chooses.
        /// </summary>
        public bool GetVerticesLineRestraint(out Vector3[] points) {
            Restraint r = this;
            Collections cols = Model.GetIstance().Collections;
            if (GetVerticesLineRestraint(out Vector3 P1, out Vector3 P2, out Vector3 P3, out Vector3 P4)) {
                points = new Vector3[] { P1, P2, P3, P4 };
                return true;
            }
            else {
                points = null;
                return false;
            }
        }

        internal bool GetVerticesLineRestraint(out Vector3 P1, out Vector3 P2, out Vector3 P3, out Vector3 P4) {
            Restraint r = this;
            // Keeps the stored order when (P1-P0) x (P2-P0) has a positive component along E2 and
            // reverses it otherwise, so the corner order's normal points along E2 unless it is
            // perpendicular. Both branches return true.
            if ((Vector3.Dot(Vector3.Cross(r.Points[1] - r.Points[0], r.Points[2] - r.Points[0]), r.ReferenceSystemE2)) > 0) { //checking points orientation
                P1 = r.Points[0];
                P2 = r.Points[1];
                P3 = r.Points[2];
                P4 = r.Points[3];
            }
            else {
                P1 = r.Points[3];
                P2 = r.Points[2];
                P3 = r.Points[1];
                P4 = r.Points[0];
            }
            return true;
        }

        /// <summary>
        /// Draws the static Frame box: the stored face, the face offset by H along -E2 in reversed
        /// winding, and the four sides joining them, each as a patch followed by its outline.
        /// </summary>
        internal void DrawLineRestraint(Color Color, Color BorderColor, float BorderThickness, float Alpha) {
            Restraint r = this;
            Collections cols = Model.GetIstance().Collections;
            if (!GetVerticesLineRestraint(out Vector3 P1, out Vector3 P2, out Vector3 P3, out Vector3 P4)) {
                return;
            }

            //Normalizzo i vettori dei lati da 0 a 1, se voglio un abbassamento di 10 cm moltiplico per di nuovo
            float hint = 0f; //recupero il valore interno
            Vector3 xVectNorm = Vector3.Normalize(P2 - P1);
            Vector3 xVectNorm2 = Vector3.Normalize(P3 - P4);
            Vector3 normal = -r.H * r.ReferenceSystemE2;
            Vector3 P1h = P1 + normal;
            Vector3 P2h = P2 + normal;
            Vector3 P3h = P3 + normal;
            Vector3 P4h = P4 + normal;
            Vector3[] points = new Vector3[4];

            #region Face1
            points[0] = P1; //punto iniziale comune alle facce opposte
            points[1] = P2; //punto a dx
            points[2] = P3; //punto a + lungo ly
            points[3] = P4; //punto a lungo ly
            Patch.Draw(ref points, Color, Alpha);
            points[0] += hint * xVectNorm;
            points[1] += -hint * xVectNorm;
            points[2] += -hint * xVectNorm2;
            points[3] += hint * xVectNorm2;
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            #endregion Face1

            #region Face2
            points[0] = P4h;
            points[1] = P3h;
            points[2] = P2h;
            points[3] = P1h;
            Patch.Draw(ref points, Color, Alpha);
            points[0] += hint * xVectNorm2;
            points[1] += hint * xVectNorm2;
            points[2] += -hint * xVectNorm;
            points[3] += -hint * xVectNorm;
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            #endregion Face2

            #region Face3
            points[0] = P1h;
            points[1] = P2h;
            points[2] = P2;
            points[3] = P1;
            Patch.Draw(ref points, Color, Alpha);
            points[0] += hint * xVectNorm;
            points[1] += -hint * xVectNorm;
            points[2] += hint * xVectNorm;
            points[3] += hint * xVectNorm;
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            #endregion Face3

            #region Face4
            points[0] = P2h;
            points[1] = P3h;
            points[2] = P3;
            points[3] = P2;
            Patch.Draw(ref points, Color, Alpha);
            points[0] += hint * xVectNorm;
            points[1] += hint * xVectNorm2;
            points[2] += hint * xVectNorm2;
            points[3] += hint * xVectNorm;
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            #endregion Face4

            #region Face5
            points[0] = P3h;
            points[1] = P4h;
            points[2] = P4;
            points[3] = P3;
            Patch.Draw(ref points, Color, Alpha);
            for (int i = 0; i < 4; i++) {
                points[i] += i == 1 || i == 2 ? (-hint * xVectNorm) : (hint * xVectNorm);
            }
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            #endregion Face5

            #region Face6
            points[0] = P4h;
            points[1] = P1h;
            points[2] = P1;
            points[3] = P4;
            Patch.Draw(ref points, Color, Alpha);
            for (int i = 0; i < 4; i++) {
                points[i] += i == 1 || i == 2 ? (-hint * xVectNorm2) : (-hint * xVectNorm);
            }
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            #endregion Face6
        }

        /// <summary>
        /// Fills points 0-3 with one face and 4-7 with the same face offset by H. With a restrained
        /// frame of four-corner section, the face is that section at the start or, for index 1, the
        /// far end; otherwise a square of half-side H around node 1 with a copy H lower. If node 1
        /// is missing all eight stay at the zero vector.
        /// </summary>
        public void GetVerticesPointRestraint(out Vector3[] points) {
            Restraint r = this;
            Collections cols = Model.GetIstance().Collections;
            bool frame = false;
            points = new Vector3[8];
            float index = r.H; //altezza
            if (cols.Nodes.Collection.ContainsKey(r.NodeKey1)) {
                Vector3 Glocal = cols.Nodes.Get(r.NodeKeys[0]).GetAs<Node>().Point;
                Element el = cols.TryGetElement(r.ComputationalElementKey, r.ComputationalElementType);
                if (el != null && el is Frame fram) {
                    int i = r.ComputationalElementEdge;
                    int sectionKey = fram.SectionTemplateKey;
                    Vector3FCollection section = ((cols.Templates[sectionKey]) as Section.FrameSectionTemplateBase).Polygon();
                    if (section.Count == 4) {
                        frame = true;
                        if (i == 1) {
                            points[0] = section.Collection[3].Point;
                            points[1] = section.Collection[2].Point;
                            points[2] = section.Collection[1].Point;
                            points[3] = section.Collection[0].Point;
                            float point = (cols.Nodes.Get(fram.NodeKey1).GetAs<Node>().Point - cols.Nodes.Get(fram.NodeKey2).GetAs<Node>().Point).Length();
                            points[0].X = Convert.ToSingle(point);
                            points[1].X = Convert.ToSingle(point);
                            points[2].X = Convert.ToSingle(point);
                            points[3].X = Convert.ToSingle(point);
                        }
                        else {
                            points[0] = section.Collection[0].Point;
                            points[1] = section.Collection[1].Point;
                            points[2] = section.Collection[2].Point;
                            points[3] = section.Collection[3].Point;
                        }
                        // The offset points along local -X at the start and +X at the far end, so
                        // the box lies beyond the frame's end.
                        Vector3 normal = new(-index, 0, 0);
                        if (i == 1) {
                            normal *= -1;
                        }
                        points[4] = points[0] + normal;
                        points[5] = points[1] + normal;
                        points[6] = points[2] + normal;
                        points[7] = points[3] + normal;
                        // Offsets are applied in local coordinates before conversion, so this box
                        // extends along the frame axis, unlike the global -Z offset in
                        // GetLineRestraintVertices.
                        points[0] = fram.ReferenceSystem.GetVector3InGlobalReferenceSystem(points[0]);
                        points[1] = fram.ReferenceSystem.GetVector3InGlobalReferenceSystem(points[1]);
                        points[2] = fram.ReferenceSystem.GetVector3InGlobalReferenceSystem(points[2]);
                        points[3] = fram.ReferenceSystem.GetVector3InGlobalReferenceSystem(points[3]);
                        points[4] = fram.ReferenceSystem.GetVector3InGlobalReferenceSystem(points[4]);
                        points[5] = fram.ReferenceSystem.GetVector3InGlobalReferenceSystem(points[5]);
                        points[6] = fram.ReferenceSystem.GetVector3InGlobalReferenceSystem(points[6]);
                        points[7] = fram.ReferenceSystem.GetVector3InGlobalReferenceSystem(points[7]);
                    }
                }

                if (!frame) { //per controllo in vista assonometrica  
                    points[0] = Glocal + new Vector3(-index, -index, 0);
                    points[1] = Glocal + new Vector3(index, -index, 0);
                    points[2] = Glocal + new Vector3(index, index, 0);
                    points[3] = Glocal + new Vector3(-index, index, 0);
                    points[4] = Glocal + new Vector3(-index, -index, -index);
                    points[5] = Glocal + new Vector3(index, -index, -index);
                    points[6] = Glocal + new Vector3(index, index, -index);
                    points[7] = Glocal + new Vector3(-index, index, -index);
                }
            }
        }

        /// <summary>
        /// Draws the Line restraint's box as six filled and outlined quads; with displ the corners
        /// are first moved by the scaled rigid displacement about G.
        /// </summary>
        internal void DrawPointRestraint(int Nz, int Np, Color Color, Color BorderColor, float BorderThickness, float Alpha, bool displ = false) {
            Restraint r = this;
            Collections cols = Model.GetIstance().Collections;


            #region salvataggio punti
            GetVerticesPointRestraint(out Vector3[] points);
            if (displ) {
                points = DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, points);
            }
            Vector3 a1 = points[0];
            Vector3 a2 = points[1];
            Vector3 a3 = points[2];
            Vector3 a4 = points[3];
            Vector3 a5 = points[4];
            Vector3 a6 = points[5];
            Vector3 a7 = points[6];
            Vector3 a8 = points[7];
            points = null;
            #endregion salvataggio punti

            #region Face1
            points = new Vector3[4];
            points[0] = a1; //punto iniziale comune alle facce opposte
            points[1] = a2; //punto a dx
            points[2] = a3; //punto a + lungo ly
            points[3] = a4; //punto a lungo ly
            Patch.Draw(ref points, Color, Alpha);
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            points = null;
            #endregion Face1

            #region Face2
            points = new Vector3[4];
            points[0] = a8;
            points[1] = a7;
            points[2] = a6;
            points[3] = a5;
            Patch.Draw(ref points, Color, Alpha);
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            points = null;
            #endregion Face2


            #region Face3
            points = new Vector3[4];
            points[0] = a5;
            points[1] = a6;
            points[2] = a2;
            points[3] = a1;
            Patch.Draw(ref points, Color, Alpha);
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            points = null;
            #endregion Face3

            #region Face4
            points = new Vector3[4];
            points[0] = a6;
            points[1] = a7;
            points[2] = a3;
            points[3] = a2;
            Patch.Draw(ref points, Color, Alpha);
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            points = null;
            #endregion Face4

            #region Face5
            points = new Vector3[4];
            points[0] = a7;
            points[1] = a8;
            points[2] = a4;
            points[3] = a3;
            Patch.Draw(ref points, Color, Alpha);
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            points = null;
            #endregion Face5

            #region Face6
            points = new Vector3[4];
            points[0] = a8;
            points[1] = a5;
            points[2] = a1;
            points[3] = a4;
            Patch.Draw(ref points, Color, Alpha);
            Polyline.Draw(ref points, true, BorderColor, BorderThickness);
            points = null;
            #endregion Face6
        }
        #endregion Draw

        #region Find

        /// <summary>
        /// Picks the restraint whose box lies nearest along the ray. The loop runs one iteration at
        /// a time, so found, MinDistance and myKey are updated one restraint at a time. Returns
        /// whether anything was hit.
        /// </summary>
        internal static bool CatchNearRayIntersected(ViewTypeEnum ViewType, Ray ray, bool NotGenerated, out Restraint r, out float? Distance) {
            Collections cols = Model.GetIstance().Collections;
            bool found = false;
            r = null;
            float? DistanceCurrent = null;
            float? MinDistance = null;
            Distance = null;

            if (!ModelDrawer.RestraintSettings.IsVisible) {
                return found;
            }

            ray.Direction.Normalize();
            int myKey = 0;
            _ = Parallel.ForEach(cols.Restraints.Collection.Values, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (_obj, loopState) => {
                Restraint restraint = _obj;
                if (restraint.IsVisible()) {
                    if (restraint.IsRayIntersect(ray, ModelDrawer.RestraintSettings.IsExtruded, ModelDrawer.RestraintSettings.IsShrink, out DistanceCurrent)) {
                        found = true;
                        // A null MinDistance marks the first hit; later hits replace it only when
                        // strictly nearer, so a tie keeps the earlier restraint.
                        if (MinDistance == null || DistanceCurrent < MinDistance) {
                            MinDistance = DistanceCurrent;
                            myKey = restraint.Key;
                        }
                    }
                }
            });

            // The key is checked again before reading, and r stays null otherwise even when found
            // is true.
            if (found && cols.Restraints.Collection.ContainsKey(myKey)) {
                r = cols.Restraints.Get(myKey).GetAs<Restraint>();
                Distance = MinDistance;
            }

            return found;
        }


        /// <summary>
        /// Tests the displaced box against the ray face by face, merging each result into Distance
        /// through ModelOperations.CheckDistance; found is true when Distance ends non-null. Any
        /// exception is logged and reported as no hit.
        /// </summary>
        internal bool IsRayIntersect(Ray ray, bool IsExtruded, bool IsShrink, out float? Distance) {
            Restraint r = this;
            Collections cols = Model.GetIstance().Collections;
            bool found = false;
            Distance = null;
            float? DistanceTemp = null;
            try {
                if (r.Type == TypeRestraintEnum.Frame) {
                    Element el = cols.TryGetElement(r.ComputationalElementKey, r.ComputationalElementType);
                    Vector3 P1 = Vector3.Zero, P2 = Vector3.Zero, P3 = Vector3.Zero, P4 = Vector3.Zero;
                    if (!GetVerticesLineRestraint(out P1, out P2, out P3, out P4)) {
                        return false;
                    }

                    // Frame corners are rebuilt with the same -E2 offset used for drawing.
                    Vector3 normal = -r.H * r.ReferenceSystemE2;
                    Vector3 P1h = P1 + normal;
                    Vector3 P2h = P2 + normal;
                    Vector3 P3h = P3 + normal;
                    Vector3 P4h = P4 + normal;
                    GetDisplacementVectors(out Vector3 U, out Vector3 omega);
                    U *= ModelDrawer.ScaleFactorResponse;
                    omega *= ModelDrawer.ScaleFactorResponse;
                    U = r.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(U);
                    omega = r.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(omega);
                    // Each corner moves by U + omega x (p - G), the same rigid motion as
                    // DisplacementsCurrent, so picking follows the deformed shape on screen.
                    P1 += U + Vector3.Cross(omega, P1 - r.G);
                    P2 += U + Vector3.Cross(omega, P2 - r.G);
                    P3 += U + Vector3.Cross(omega, P3 - r.G);
                    P4 += U + Vector3.Cross(omega, P4 - r.G);
                    P1h += U + Vector3.Cross(omega, P1h - r.G);
                    P2h += U + Vector3.Cross(omega, P2h - r.G);
                    P3h += U + Vector3.Cross(omega, P3h - r.G);
                    P4h += U + Vector3.Cross(omega, P4h - r.G);
                    PickingEngine.RayIntersectsPatch(ref ray, ref P1, ref P2, ref P3, ref P4, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                    PickingEngine.RayIntersectsPatch(ref ray, ref P4h, ref P3h, ref P2h, ref P1h, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                    PickingEngine.RayIntersectsPatch(ref ray, ref P1h, ref P2h, ref P2, ref P1, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                    PickingEngine.RayIntersectsPatch(ref ray, ref P2h, ref P3h, ref P3, ref P2, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                    PickingEngine.RayIntersectsPatch(ref ray, ref P3h, ref P4h, ref P4, ref P3, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                    PickingEngine.RayIntersectsPatch(ref ray, ref P4h, ref P1h, ref P1, ref P4, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                }
                else {
                    GetVerticesPointRestraint(out Vector3[] points);
                    // With no response shown GetDisplacementVectors returns zeros, so the corners
                    // stay where they were built.
                    points = DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, points);
                    Vector3 a1 = points[0];
                    Vector3 a2 = points[1];
                    Vector3 a3 = points[2];
                    Vector3 a4 = points[3];
                    Vector3 a5 = points[4];
                    Vector3 a6 = points[5];
                    Vector3 a7 = points[6];
                    Vector3 a8 = points[7];
                    points = null;
                    PickingEngine.RayIntersectsPatch(ref ray, ref a1, ref a2, ref a3, ref a4, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                    PickingEngine.RayIntersectsPatch(ref ray, ref a8, ref a7, ref a6, ref a5, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                    PickingEngine.RayIntersectsPatch(ref ray, ref a5, ref a6, ref a2, ref a1, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                    PickingEngine.RayIntersectsPatch(ref ray, ref a6, ref a7, ref a3, ref a2, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                    PickingEngine.RayIntersectsPatch(ref ray, ref a7, ref a8, ref a4, ref a3, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                    PickingEngine.RayIntersectsPatch(ref ray, ref a8, ref a5, ref a1, ref a4, ref DistanceTemp);
                    ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                }
                if (Distance != null) {
                    found = true;
                }
            }
            catch (Exception err) {
                Logger.Log(err, DebugLevel.High);
            }

            return found;
        }
        #endregion Find
    }
}
