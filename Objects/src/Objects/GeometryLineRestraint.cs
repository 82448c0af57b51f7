/*
 * Defines a line restraint between two nodes with a cross section of width B and height H, a
 * horizontal alignment that sets the offset Dy, two end normals and six restraint components.
 * Attributes route each property to the property grid, the dbo.GeometryLineRestraints table and
 * the TeltaZo serializer. Many restraint, material and parent values are stored in the base class
 * and only re-exposed here. The full constructor builds a local frame from the two end points,
 * stores both node keys, applies the alignment and sets both normals to the same lateral axis.
 * Normals are held twice: the raw values a user types and a unit-length copy. Interfaces are
 * gathered from the surface restraints listed in RestraintKeys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable, DisplayName("GeometryLineRestraint")]
    public class GeometryLineRestraint : GeometryRestraint
    {
        /// <summary>
        /// Holds the two node keys: index 0 is node 1 and index 1 is node 2. It is allocated in
        /// _init, so NodeKey1, NodeKey2 and GetNodeKeysList need a constructor to have run first.
        /// </summary>
        private int[] _nodeKeys;

        /// <summary>
        /// Shows or hides grid properties to match the current choices. Dy is browsable only under
        /// the User alignment, and each stiffness only while its matching translational or
        /// rotational behaviour is Elastic. With raisesTheEvent false the visibility still changes
        /// but the base refresh is skipped.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            SetBrowsableAttribute("Dy", _alignment == HorizzontalAlignmentEnum.User);

            // Pairs are fixed by position, U1 with K1 through R3 with Kr3, so a new component
            // needs its own line here.
            SetBrowsableAttribute("K1", this.U1mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute("K2", this.U2mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute("K3", this.U3mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute("Kr1", this.R1mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute("Kr2", this.R2mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            SetBrowsableAttribute("Kr3", this.R3mechBehaviourType == MechanicalBehaviourTypeEnum.Elastic);
            if (raisesTheEvent)
                base.RefreshAttributeProperty();

        }

        [Category("Geometry"),
        DisplayName("Node1"),
        Description("Tag identifier of Node1"),
        ReadOnly(true),
        Browsable(true),
        Style(1, ElementTypeEnum.Node)]
        [TeltaZo.Serialize(name: "NodeKey1")]
        public int NodeKey1
        {
            // NodeKeys can replace the array, so these accessors index whatever array it was last
            // given.
            get => _nodeKeys[0];
            set => _nodeKeys[0] = value;
        }

        [Category("Geometry"),
        DisplayName("Node2"),
        Description("Tag identifier of Node2"),
        ReadOnly(true),
        Browsable(true),
        Style(2, ElementTypeEnum.Node)]
        [TeltaZo.Serialize(name: "NodeKey2")]
        public int NodeKey2
        {
            get => _nodeKeys[1];
            set => _nodeKeys[1] = value;
        }

        [Browsable(false), SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "ParentKey")]
        public override int ParentKey { get => base.ParentKey; set => base.ParentKey = value; }

        [Browsable(false), SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "ParentType")]
        public override ElementTypeEnum ParentType { get => base.ParentType; set => base.ParentType = value; }

        [Category("Parent"),
        DisplayName("ParentElement"),
        Description("Element which has generated this element"),
        ReadOnly(true),
        Browsable(true),
        Style(0, ElementTypeEnum.ElementFromTextbox) ]
        public string ParentElement
        {
            get
            {
                // Yields only the type name when there is no parent; otherwise the type and key,
                // so parent key 12 gives the type name followed by " : 12".
                if (ParentType == ElementTypeEnum.None)
                    return ParentType.ToString();
                else
                    return ParentType.ToString() + " : " + ParentKey.ToString();
            }
        }

        [Category("Parent"),
        DisplayName("ParentEdge"),
        Description("Id of edge restrained of parent element"),

        Browsable(false), SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "ParentEdge")]
        public override int ParentEdge { get => base.ParentEdge; set => base.ParentEdge = value; }

        [Category("Material"),
        DisplayName("Material"),
        Description("Material applied"),
        ReadOnly(false),
        Browsable(true),
        Template(PurposeTypeEnum.GeotecnicalMaterial, false) ]
        [SavedToDb("dbo.GeometryLineRestraints")]
        [TeltaZo.Serialize(name: "MaterialKey")]
        public override int MaterialKey { get => base.MaterialKey; set => base.MaterialKey = value; }

        [Category("Material"),
        DisplayName("LoadCondition"),
        Description("Load Condition of the lateral earth pressure"),
        ReadOnly(false),
        Browsable(true),
        Template(PurposeTypeEnum.EarthPressureLoad, false) ]
        [SavedToDb("dbo.GeometryLineRestraints")]
        [TeltaZo.Serialize(name: "LoadConditionKey")]
        public override int LoadConditionKey { get => base.LoadConditionKey; set => base.LoadConditionKey = value; }

        [Category("Material"),
        DisplayName("Zg"),
        Description("Ground level for the assessment of the lateral earth pressure"),
        ReadOnly(false),
        Browsable(true),
        Dimension(DimensionalFigureEnum.Len) ]
        [SavedToDb("dbo.GeometryLineRestraints")]
        [TeltaZo.Serialize(name: "Zg")]
        public override float Zg { get => base.Zg; set => base.Zg = value; }

        /// <summary>
        /// Section width, default 100. The Right and Left alignments derive Dy as plus or minus
        /// half of it.
        /// </summary>
        private float _b = 100f;

        [Category("Geometry"),
        DisplayName("B"),
        Description("Width of transversal section"),
        ReadOnly(false),
        Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive) ]
        [SavedToDb("dbo.GeometryLineRestraints")]
        [TeltaZo.Serialize(name: "B")]
        public float B
        {
            get { return _b; }
            set
            {
                // Dy is not recomputed here, so after B changes the offset keeps its old value
                // until Alignment is assigned again or SetAlignment is called.
                _b = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry"),
        DisplayName("H"),
        Description("Height of transversal section"),
        ReadOnly(false),
        Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive) ]
        [SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "H")]
        public override float H
        {
            get { return base.H; }
            set { base.H = value; }
        }

        /// <summary>
        /// Defaults to Center, which gives Dy = 0.
        /// </summary>
        private HorizzontalAlignmentEnum _alignment = HorizzontalAlignmentEnum.Center;

        [Category("Geometry"),
        DisplayName("Allignment"),
        Description("Horizzontal allignment"),
        ReadOnly(false),
        Browsable(true)]
        [SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "Alignment")]
        public HorizzontalAlignmentEnum Alignment
        {
            get { return _alignment; }
            set
            {
                // Order matters: the field is stored first so SetAlignment derives Dy from the new
                // choice, and the refresh comes last so Dy's visibility follows the new value.
                _alignment = value;
                this.SetAlignment(_alignment);
                this.IsGeometryModified = true;
                this.RefreshAttributeProperty();
            }
        }

        /// <summary>
        /// Lateral offset. Under Center, Right or Left, the next SetAlignment call replaces any
        /// value typed here.
        /// </summary>
        private float _dy = 0f;

        [Category("Geometry"),
        DisplayName("Dy"),
        Description("Offset distance relative nodes position"),
        ReadOnly(false),
        Browsable(true)]
        [SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "Dy")]
        public float Dy
        {
            get { return _dy;  }
            set 
            {
                _dy = value;
                this.IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Unit-length normals at node 1 and node 2; the grid does not show these directly.
        /// </summary>
        private Vector3[] _normal = new Vector3[2];
        /// <summary>
        /// Raw normals as typed, component by component. The grid reads these, so an entry is shown
        /// as entered, while _normal holds its unit-length version.
        /// </summary>
        private Vector3[] _normalUser = new Vector3[2];

        [Browsable(false)]
        [SavedToDb("dbo.GeometryLineRestraints")]
        [TeltaZo.Name("Normal")]
        public Vector3[] Normal
        {
            get { return _normal; }
            set
            {
                // The array is stored as given, without normalizing, and its elements are then
                // copied into _normalUser so both read the same values.
                _normal = value;
                this.SetNormalUser();
            }
        }

        [Browsable(false)]
        public Vector3[] NormalUser
        {
            get { return _normalUser; }
            set
            {
                // Keeps the caller's array itself and rebuilds both entries of _normal from it,
                // writing into the existing _normal array.
                _normalUser = value;
                for (int i = 0; i < 2; i++)
                    this.NormalizeNormalInSetMode(i);
            }
        }

        /// <summary>
        /// Copies user entry i and scales the copy to unit length. Vector3 is a struct, so
        /// _normalUser[i] keeps its raw length.
        /// </summary>
        private void NormalizeNormalInSetMode(int i)
        {
            _normal[i] = _normalUser[i];
            _normal[i].Normalize();
        }

        /// <summary>
        /// Normalizes first, then writes the same unit vector into both arrays, so the raw and
        /// unit-length entries agree afterwards.
        /// </summary>
        public void SetNormal(int i, Vector3 normale)
        {
            normale.Normalize();
            _normal[i] = normale;
            _normalUser[i] = _normal[i];
        }

        /// <summary>
        /// Copies values element by element rather than sharing the array, so later edits to
        /// _normalUser leave _normal unchanged until it is renormalized.
        /// </summary>
        public void SetNormalUser()
        {
            for (int i = 0; i < 2; i++)
                this._normalUser[i] = this._normal[i];
        }

        [Category("Advanced"),
        DisplayName("Normal1X"),
        Description("X-coordinate of normal versor at node 1"),
        ReadOnly(false),
        Browsable(true),
        Style(1, ElementTypeEnum.None)]
        public float Normal1X
        {
            get { return _normalUser[0].X; }
            set
            {
                // An array element of struct type is a variable, so this changes one component of
                // the stored vector in place and keeps the other two. With (0, 4, 0) stored,
                // entering 3 gives raw (3, 4, 0) and normal (0.6, 0.8, 0).
                _normalUser[0].X = value;
                this.NormalizeNormalInSetMode(0);
                this.IsGeometryModified = true;
            }
        }
        [Category("Advanced"),
        DisplayName("Normal1Y"),
        Description("Y-coordinate of normal versor at node 1"),
        ReadOnly(false),
        Browsable(true),
        Style(1, ElementTypeEnum.None)]
        public float Normal1Y
        {
            get { return _normalUser[0].Y; }
            set
            {
                _normalUser[0].Y = value;
                this.NormalizeNormalInSetMode(0);
                this.IsGeometryModified = true;
            }
        }

        [Category("Advanced"),
        DisplayName("Normal1Z"),
        Description("Z-coordinate of normal versor at node 1"),
        ReadOnly(false),
        Browsable(true),
        Style(1, ElementTypeEnum.None)]
        public float Normal1Z
        {
            get { return _normalUser[0].Z; }
            set
            {
                _normalUser[0].Z = value;
                this.NormalizeNormalInSetMode(0);
                this.IsGeometryModified = true;
            }
        }

        [Category("Advanced"),
        DisplayName("Normal2X"),
        Description("X-coordinate of normal versor at node 2"),
        ReadOnly(false),
        Browsable(true),
        Style(2, ElementTypeEnum.None)]
        public float Normal2X
        {
            get { return _normalUser[1].X; }
            set
            {
                _normalUser[1].X = value;
                this.NormalizeNormalInSetMode(1);
                this.IsGeometryModified = true;
            }
        }

        [Category("Advanced"),
        DisplayName("Normal2Y"),
        Description("Y-coordinate of normal versor at node 2"),
        ReadOnly(false),
        Browsable(true),
        Style(2, ElementTypeEnum.None)]
        public float Normal2Y
        {
            get { return _normalUser[1].Y; }
            set
            {
                _normalUser[1].Y = value;
                this.NormalizeNormalInSetMode(1);
                this.IsGeometryModified = true;
            }
        }

        [Category("Advanced"),
        DisplayName("Normal2Z"),
        Description("Z-coordinate of normal versor at node 2"),
        ReadOnly(false),
        Browsable(true),
        Style(2, ElementTypeEnum.None)]
        public float Normal2Z
        {
            get { return _normalUser[1].Z; }
            set
            {
                _normalUser[1].Z = value;
                this.NormalizeNormalInSetMode(1);
                this.IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Exposes the same array that NodeKey1 and NodeKey2 index, so assigning it replaces what
        /// those accessors read and write.
        /// </summary>
        [Browsable(false),
        SavedToDb("dbo.GeometryLineRestraints")]
        [TeltaZo.Name("NodeKeys")]
        public int[] NodeKeys { get => _nodeKeys; set => _nodeKeys = value; }

        [Category("Restraint"),
        DisplayName("U1"),
        Description("Translational mechanical behavior along local direction 1 of the restraint"),
        ReadOnly(false),
        Browsable(true)]
        [SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "U1mechBehaviourType")]
        public override MechanicalBehaviourTypeEnum U1mechBehaviourType { get => base.U1mechBehaviourType; set => base.U1mechBehaviourType = value; }

        [Category("Restraint"),
        DisplayName("K1"),
        Description("Translational stiffness along local direction 1 of the restraint"),
        ReadOnly(false),
        Browsable(true),
        Dimension(DimensionalFigureEnum.Stiffness),
        Validation(ValidationTypeEnum.Positive)]
        [TeltaZo.Serialize(name: "K1")]
        public override double K1 { get => base.K1; set => base.K1 = value; }

        [Category("Restraint"),
        DisplayName("U2"),
        Description("Translational mechanical behavior along local direction 2 of the restraint"),
        ReadOnly(false),
        Browsable(true)]
        [SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "U2mechBehaviourType")]
        public override MechanicalBehaviourTypeEnum U2mechBehaviourType { get => base.U2mechBehaviourType; set => base.U2mechBehaviourType = value; }

        [Category("Restraint"),
        DisplayName("K2"),
        Description("Translational stiffness along local direction 2 of the restraint"),
        ReadOnly(false),
        Browsable(true),
        Dimension(DimensionalFigureEnum.Stiffness),
        Validation(ValidationTypeEnum.Positive)]
        [TeltaZo.Serialize(name: "K2")]
        public override double K2 { get => base.K2; set => base.K2 = value; }

        [Category("Restraint"),
        DisplayName("U3"),
        Description("Translational mechanical behavior along local direction 3 of the restraint"),
        ReadOnly(false),
        Browsable(true)]
        [SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "U3mechBehaviourType")]
        public override MechanicalBehaviourTypeEnum U3mechBehaviourType { get => base.U3mechBehaviourType; set => base.U3mechBehaviourType = value; }

        [Category("Restraint"),
        DisplayName("K3"),
        Description("Translational stiffness along local direction 3 of the restraint"),
        ReadOnly(false),
        Browsable(true),
        Dimension(DimensionalFigureEnum.Stiffness),
        Validation(ValidationTypeEnum.Positive)]
        [TeltaZo.Serialize(name: "K3")]
        public override double K3 { get => base.K3; set => base.K3 = value; }

        [Category("Restraint"),
        DisplayName("R1"),
        Description("Rotational mechanical behavior along local direction 1 of the restraint"),
        ReadOnly(false),
        Browsable(true)]
        [SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "R1mechBehaviourType")]
        public override MechanicalBehaviourTypeEnum R1mechBehaviourType { get => base.R1mechBehaviourType; set => base.R1mechBehaviourType = value; }

        [Category("Restraint"),
        DisplayName("Kr1"),
        Description("Rotational stiffness along local direction 1 of the restraint"),
        ReadOnly(false),
        Browsable(true),
        Dimension(DimensionalFigureEnum.RotationalStiffness),
        Validation(ValidationTypeEnum.Positive)]
        [TeltaZo.Serialize(name: "Kr1")]
        public override double Kr1 { get => base.Kr1; set => base.Kr1 = value; }

        [Category("Restraint"),
        DisplayName("R2"),
        Description("Rotational mechanical behavior along local direction 2 of the restraint"),
        ReadOnly(false),
        Browsable(true)]
        [SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "R2mechBehaviourType")]
        public override MechanicalBehaviourTypeEnum R2mechBehaviourType { get => base.R2mechBehaviourType; set => base.R2mechBehaviourType = value; }

        [Category("Restraint"),
        DisplayName("Kr2"),
        Description("Rotational stiffness along local direction 2 of the restraint"),
        ReadOnly(false),
        Browsable(true),
        Dimension(DimensionalFigureEnum.RotationalStiffness),
        Validation(ValidationTypeEnum.Positive)]
        [TeltaZo.Serialize(name: "Kr2")]
        public override double Kr2 { get => base.Kr2; set => base.Kr2 = value; }

        [Category("Restraint"),
        DisplayName("R3"),
        Description("Rotational mechanical behavior along local direction 1 of the restraint"),
        ReadOnly(false),
        Browsable(true)]
        [SavedToDb("dbo.GeometryLineRestraints")] [TeltaZo.Serialize(name: "R3mechBehaviourType")]
        public override MechanicalBehaviourTypeEnum R3mechBehaviourType { get => base.R3mechBehaviourType; set => base.R3mechBehaviourType = value; }

        [Category("Restraint"),
        DisplayName("Kr3"),
        Description("Rotational stiffness along local direction 3 of the restraint"),
        ReadOnly(false),
        Browsable(true),
        Dimension(DimensionalFigureEnum.RotationalStiffness),
        Validation(ValidationTypeEnum.Positive)]
        [TeltaZo.Serialize(name: "Kr3")]
        public override double Kr3 { get => base.Kr3; set => base.Kr3 = value; }

        [Browsable(false),
        SavedToDb("dbo.GeometryLineRestraints_RestraintKeys"),
        IndexDb(true)]
        [TeltaZo.SerializeList(name: "RestraintKeys", rowName = "RestraintKey")]
        public override List<int> RestraintKeys { get => base.RestraintKeys; set => base.RestraintKeys = value; }

        /// <summary>
        /// Sets defaults only: both node keys are 0, the alignment is Center and H is 50.
        /// </summary>
        public GeometryLineRestraint() : base()
        {
            _init();
        }

        /// <summary>
        /// The default arguments give a section with B 100 and H 30 centred on the nodes, unlike
        /// the H of 50 set by the parameterless constructor.
        /// </summary>
        public GeometryLineRestraint(int ParentKey, ElementTypeEnum ParentType, int ParentEdge, Vector3 p1, Vector3 p2, int n1Key, int n2Key,
            float B = 100, float H = 30, HorizzontalAlignmentEnum Align = HorizzontalAlignmentEnum.Center) : base()
        {
            // _init must run first: it allocates _nodeKeys, which is written below, and sets
            // defaults that the following lines then override.
            _init();
            base.ParentKey = ParentKey;
            base.ParentType = ParentType;
            base.ParentEdge = ParentEdge;

            // Local axis 1 runs from p1 to p2. For example, p1 (0, 0, 0) and p2 (10, 0, 0) give v1
            // (1, 0, 0).
            Vector3 v1 = Vector3.Normalize(p2 - p1);
            // Horizontal axis across the line: in the example Cross(UnitZ, v1) is (0, 1, 0), so v2
            // is (0, -1, 0). A segment parallel to Z makes this cross product zero.
            Vector3 v2 = -Vector3.Cross(Vector3.UnitZ, v1);
            // Completes the frame: in the example Cross(v2, v1) is (0, 0, 1).
            Vector3 v3 = Vector3.Cross(v2, v1);

            // The axes are passed in the order v1, v3, v2 and then p1, which differs from the
            // order in which they were computed.
            this.ReferenceSystem.Set(v1, v3, v2, p1);

            _nodeKeys[0] = n1Key;
            _nodeKeys[1] = n2Key;

            // The fields are written directly, so unlike the Alignment setter no refresh is
            // applied here. Dy is then computed from the alignment and B.
            _alignment = Align;
            _b = B;
            this.SetAlignment(_alignment);
            this.H = H;
            // Both end normals start as the lateral axis v2, (0, -1, 0) in the example. SetNormal
            // also copies it into the user-facing values.
            this.SetNormal(0, v2);
            this.SetNormal(1, v2);
        }

        /// <summary>
        /// Shared by both constructors. It sets the Center alignment, calls Init, allocates node
        /// key storage, fixes the element type and sets H to 50.
        /// </summary>
        private void _init()
        {
            _alignment = HorizzontalAlignmentEnum.Center;
            this.SetAlignment(_alignment);
            Init();
            _nodeKeys = new int[2];

            TypeElem = ElementTypeEnum.GeometryLineRestraint;
            this.H = 50;

        }


        /// <summary>
        /// Derives Dy from the alignment and the current _b. User and any value not listed leave Dy
        /// unchanged. With B 100, Right gives 50 and Left gives -50.
        /// </summary>
        public void SetAlignment(HorizzontalAlignmentEnum Alignment)
        {
            switch (Alignment)
            {
                // User keeps whatever offset was typed into Dy.
                case HorizzontalAlignmentEnum.User:
                    break;

                case HorizzontalAlignmentEnum.Center:
                    _dy = 0;
                    break;

                case HorizzontalAlignmentEnum.Right:
                    _dy = _b / 2;
                    break;

                case HorizzontalAlignmentEnum.Left:
                    _dy = -_b / 2;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the internal array, not a copy, so a caller writing into it changes NodeKey1 and
        /// NodeKey2.
        /// </summary>
        public override int[] GetNodeKeysList()
        {
            return _nodeKeys;
        }

        public override List<int> GetRestraintKeysList()
        {
            return this.RestraintKeys;
        }

        /// <summary>
        /// Builds a one-entry array whose list joins the first interface list of each surface
        /// restraint named in RestraintKeys, in key order. With no keys, the single list is empty.
        /// </summary>
        public override List<int>[] GetInterfaces()
        {
            List<int>[] ret = new List<int>[1];
            ret[0] = new List<int>();
            foreach (var item in RestraintKeys)
            {
                Element element = ModelLibrary.Model.GetIstance().Collections.TryGetElement(item, ElementTypeEnum.SurfaceRestraint);
                // Only the first list of each looked-up element is used, and duplicates across
                // elements are kept.
                ret[0].AddRange(element.GetInterfaces().First());
            }
            return ret;
        }

    }//CLASS

}//NAMESPACE
