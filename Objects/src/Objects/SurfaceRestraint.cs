/*
 * Describes a restraint tied to four nodes, for both the property grid and the database. Each
 * override passes straight through to the GeometryRestraint base and only adds attributes: grid
 * category, read-only state, template, validation and the dbo.SurfaceRestraints table. Node keys
 * live in a private array that NodeKey1 to NodeKey4 index into. SetReferenceSystem builds an
 * orthonormal, right-handed set of local axes from the first three points. Constructors run _init
 * before anything else, so the node array and TypeElem exist before keys or axes are set.
 */
using System;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.ComponentModel;
using TeltaZo;

namespace Objects
{
    [Serializable, DisplayName("SurfaceRestraint")]
    public class SurfaceRestraint : GeometryRestraint
    {
        private int[] _nodeKeys;

        /// <summary>
        /// Hides the six stiffness properties by switching off their Browsable attribute at
        /// runtime, overriding the Browsable(true) they declare. This runs before the base refresh.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            //Categoria rimozione
            this.SetBrowsableAttribute("K1", false);
            this.SetBrowsableAttribute("K2", false);
            this.SetBrowsableAttribute("K3", false);
            this.SetBrowsableAttribute("Kr1", false);
            this.SetBrowsableAttribute("Kr2", false);
            this.SetBrowsableAttribute("Kr3", false);

            // With raisesTheEvent false, only the hiding above happens and the base refresh is
            // skipped. When it does run, the base always receives true.
            if (raisesTheEvent)
                base.RefreshAttributeProperty(true);
        }

        #region Properties Browsable

        /// <summary>
        /// ParentKey, ParentType and ParentEdge appear in a Parent category, are read-only in the
        /// grid and are stored in dbo.SurfaceRestraints. Their getters and setters add nothing to
        /// the base.
        /// </summary>
        [
            Category("Parent"),
            DisplayName("ParentKey"),
            Description("Key of parent element"),
            ReadOnly(true),
            Browsable(true),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints")
        ]
        public override int ParentKey
        {
            get { return base.ParentKey; }
            set { base.ParentKey = value; }
        }

        [
            Category("Parent"),
            DisplayName("ParentType"),
            Description("Type of parent element"),
            ReadOnly(true),
            Browsable(true),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints")
        ]
        public override ElementTypeEnum ParentType
        {
            get { return base.ParentType; }
            set { base.ParentType = value; }
        }

        [
            Category("Parent"),
            DisplayName("ParentEdge"),
            Description("Edge of parent element"),
            ReadOnly(true),
            Browsable(true),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints")
        ]
        public override int ParentEdge
        {
            get { return base.ParentEdge; }
            set { base.ParentEdge = value; }
        }

        /// <summary>
        /// The editable material key carries Template(GeotecnicalMaterial, false), the same kind of
        /// tag that LoadConditionKey carries with LoadCondition. The stored value is just the
        /// base's integer key.
        /// </summary>
        [
            Category("Material"),
            DisplayName("Material"),
            Description("Material applied"),
            ReadOnly(false),
            Browsable(true),
            Template(PurposeTypeEnum.GeotecnicalMaterial, false),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints")
        ]
        public override int MaterialKey
        {
            get { return base.MaterialKey; }
            set { base.MaterialKey = value; }
        }

        /// <summary>
        /// H is the only property here with Validation(PositiveOrZero) and a length dimension. The
        /// setter itself forwards any value to the base without checking it.
        /// </summary>
        [
            Category("Geometry"),
            DisplayName("H"),
            Description("Height of transversal section"),
            ReadOnly(false),
            Browsable(true),
            Dimension(DimensionalFigureEnum.Len),
            Validation(ValidationTypeEnum.PositiveOrZero),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints")
        ]
        public override float H
        {
            get { return base.H; }
            set { base.H = value; }
        }

        /// <summary>
        /// LoadConditionKey sits in the Material category beside MaterialKey, even though it
        /// selects a load condition template.
        /// </summary>
        [
            Category("Material"),
            DisplayName("LoadCondition"),
            Description("Load Condition of the lateral earth pressure"),
            ReadOnly(false),
            Browsable(true),
            Template(PurposeTypeEnum.LoadCondition, false),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints")
        ]
        public override int LoadConditionKey
        {
            get { return base.LoadConditionKey; }
            set { base.LoadConditionKey = value; }
        }

        /// <summary>
        /// Zg has a length dimension like H but, unlike H, no Validation attribute.
        /// </summary>
        [
            Category("Material"),
            DisplayName("Zg"),
            Description("Ground level for the assessment of the lateral earth pressure"),
            ReadOnly(false),
            Browsable(true),
            Dimension(DimensionalFigureEnum.Len),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints")
        ]
        public override float Zg
        {
            get { return base.Zg; }
            set { base.Zg = value; }
        }
        #endregion


        #region Properties

        /// <summary>
        /// NodeKeys is the persisted form of the nodes: it is hidden from the grid and saved under
        /// the name NodeKeys, while NodeKey1 to NodeKey4 carry no SavedToDb. The setter stores the
        /// given array itself, not a copy.
        /// </summary>
        [
           Browsable(false),
           UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints"),
           Name("NodeKeys")
        ]
        public int[] NodeKeys
        {
            get { return _nodeKeys; }
            set { _nodeKeys = value; }
        }

        /// <summary>
        /// Each NodeKeyN reads and writes one slot of _nodeKeys, with Node1 at index 0. The array
        /// must therefore hold at least four entries; a null or shorter array assigned through
        /// NodeKeys or the constructor makes these accessors throw.
        /// </summary>
        [
            Category("Geometry"),
            DisplayName("Node1"),
            Description("Tag identifier of Node1"),
            ReadOnly(true),
            Browsable(true),
            UtilityLibrary.Tipi.Style(1, ElementTypeEnum.Node)
        ]
        public int NodeKey1
        {
            get { return _nodeKeys[0]; }
            set { _nodeKeys[0] = value; }
        }

        [
            Category("Geometry"),
            DisplayName("Node2"),
            Description("Tag identifier of Node2"),
            ReadOnly(true),
            Browsable(true),
            UtilityLibrary.Tipi.Style(2, ElementTypeEnum.Node)
        ]
        public int NodeKey2
        {
            get { return _nodeKeys[1]; }
            set { _nodeKeys[1] = value; }
        }

        [
            Category("Geometry"),
            DisplayName("Node3"),
            Description("Tag identifier of Node3"),
            ReadOnly(true),
            Browsable(true),
            UtilityLibrary.Tipi.Style(3, ElementTypeEnum.Node)
        ]
        public int NodeKey3
        {
            get { return _nodeKeys[2]; }
            set { _nodeKeys[2] = value; }
        }

        [
            Category("Geometry"),
            DisplayName("Node4"),
            Description("Tag identifier of Node4"),
            ReadOnly(true),
            Browsable(true),
            UtilityLibrary.Tipi.Style(4, ElementTypeEnum.Node)
        ]
        public int NodeKey4
        {
            get { return _nodeKeys[3]; }
            set { _nodeKeys[3] = value; }
        }

        /// <summary>
        /// Each direction pairs a behaviour type, saved to dbo.SurfaceRestraints, with a stiffness
        /// value (K1, K2, K3, Kr1, Kr2 or Kr3). The stiffness values have no SavedToDb attribute
        /// and are hidden by RefreshAttributeProperty.
        /// </summary>
        [
            Category("Restraint"),
            DisplayName("U1"),
            Description("Translational mechanical behavior along local direction 1 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints")
        ]
        public override MechanicalBehaviourTypeEnum U1mechBehaviourType
        {
            get { return base.U1mechBehaviourType; }
            set { base.U1mechBehaviourType = value; }
        }

        /// <summary>
        /// Validation(None) leaves the stiffness unchecked, so any double, zero or negative
        /// included, is passed to the base.
        /// </summary>
        [
            Category("Restraint"),
            DisplayName("K1"),
            Description("Translational stiffness along local direction 1 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            Dimension(DimensionalFigureEnum.Stiffness),
            Validation(ValidationTypeEnum.None)
        ]
        public override double K1 // Kt
        {
            get { return base.K1; }
            set { base.K1 = value; }
        }

        [
            Category("Restraint"),
            DisplayName("U2"),
            Description("Translational mechanical behavior along local direction 2 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints")
        ]
        public override MechanicalBehaviourTypeEnum U2mechBehaviourType
        {
            get { return base.U2mechBehaviourType; }
            set { base.U2mechBehaviourType = value; }
        }

        [
            Category("Restraint"),
            DisplayName("K2"),
            Description("Translational stiffness along local direction 2 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            Dimension(DimensionalFigureEnum.Stiffness),
            Validation(ValidationTypeEnum.None)
        ]
        public override double K2
        {
            get { return base.K2; }
            set { base.K2 = value; }
        }

        /// <summary>
        /// U3 and R2 carry EscludiName with "Elastic"; U1, U2, R1 and R3 do not.
        /// </summary>
        [
            Category("Restraint"),
            DisplayName("U3"),
            Description("Translational mechanical behavior along local direction 3 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints"),
            UtilityLibrary.Tipi.EscludiName(new string[] { "Elastic" })
        ]
        public override MechanicalBehaviourTypeEnum U3mechBehaviourType
        {
            get { return base.U3mechBehaviourType; }
            set { base.U3mechBehaviourType = value; }
        }

        [
            Category("Restraint"),
            DisplayName("K3"),
            Description("Translational stiffness along local direction 3 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            Dimension(DimensionalFigureEnum.Stiffness),
            Validation(ValidationTypeEnum.None)
        ]
        public override double K3
        {
            get { return base.K3; }
            set { base.K3 = value; }
        }

        [
            Category("Restraint"),
            DisplayName("R1"),
            Description("Rotational mechanical behavior along local direction 1 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints")
        ]
        public override MechanicalBehaviourTypeEnum R1mechBehaviourType
        {
            get { return base.R1mechBehaviourType; }
            set { base.R1mechBehaviourType = value; }
        }

        [
            Category("Restraint"),
            DisplayName("Kr1"),
            Description("Rotational stiffness along local direction 1 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            Dimension(DimensionalFigureEnum.RotationalStiffness),
            Validation(ValidationTypeEnum.None)
        ]
        public override double Kr1
        {
            get { return base.Kr1; }
            set { base.Kr1 = value; }
        }

        [
            Category("Restraint"),
            DisplayName("R2"),
            Description("Rotational mechanical behavior along local direction 2 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints"),
            UtilityLibrary.Tipi.EscludiName(new string[] { "Elastic" })
        ]
        public override MechanicalBehaviourTypeEnum R2mechBehaviourType
        {
            get { return base.R2mechBehaviourType; }
            set { base.R2mechBehaviourType = value; }
        }

        [
            Category("Restraint"),
            DisplayName("Kr2"),
            Description("Rotational stiffness along local direction 2 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            Dimension(DimensionalFigureEnum.RotationalStiffness),
            Validation(ValidationTypeEnum.None)
        ]
        public override double Kr2
        {
            get { return base.Kr2; }
            set { base.Kr2 = value; }
        }

        [
            Category("Restraint"),
            DisplayName("R3"),
            Description("Rotational mechanical behavior along local direction 1 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            UtilityLibrary.Tipi.SavedToDb("dbo.SurfaceRestraints")
        ]
        public override MechanicalBehaviourTypeEnum R3mechBehaviourType
        {
            get { return base.R3mechBehaviourType; }
            set { base.R3mechBehaviourType = value; }
        }

        [
            Category("Restraint"),
            DisplayName("Kr3"),
            Description("Rotational stiffness along local direction 3 of the restraint"),
            ReadOnly(false),
            Browsable(true),
            Dimension(DimensionalFigureEnum.RotationalStiffness),
            Validation(ValidationTypeEnum.None)
        ]
        public override double Kr3
        {
            get { return base.Kr3; }
            set { base.Kr3 = value; }
        }

        /// <summary>
        /// RestraintKeys is kept in its own indexed table, dbo.SurfaceRestraints_RestraintKeys.
        /// TeltaZo writes it as a RestraintKeys list with one RestraintKey entry per key.
        /// </summary>
        [
            Browsable(false),
            SavedToDb("dbo.SurfaceRestraints_RestraintKeys"),
            UtilityLibrary.Tipi.IndexDb(true),
            TeltaZo.SerializeList("RestraintKeys", false, false, 0, "RestraintKey", false, false)
        ]
        public override List<int> RestraintKeys
        {
            get { return base.RestraintKeys; }
            set { base.RestraintKeys = value; }
        }
    #endregion Properties

        #region Constructors
        /// <summary>
        /// The parameterless constructor leaves all four node keys at 0 and sets no reference
        /// system.
        /// </summary>
        public SurfaceRestraint() : base()
        {
            this._init();
        }
        /// <summary>
        /// Builds a restraint from its node keys and points. _init runs first, so the base Init and
        /// TypeElem are in place before the keys and axes are assigned.
        /// </summary>
        public SurfaceRestraint(int[] nodekeys, Vector3[] points) : base()
        {
            this._init();
            // Cloning replaces the four-slot array made by _init with a copy of the caller's keys,
            // so later edits to the caller's array do not reach this restraint. The length is
            // whatever the caller passed.
            this._nodeKeys = nodekeys.Clone() as int[];
            this.SetReferenceSystem(points);
        }
        /// <summary>
        /// Needs at least three points, and reads only points[0], points[1] and points[2]. The
        /// origin is points[0]. E1 points from points[0] away from points[2], and E3 points away
        /// from points[1]. E2 is E3 × E1, and E1 is then rebuilt as E2 × E3, so the axes are
        /// orthonormal even when the two edges are not perpendicular. Example: p0 = (0,0,0), p1 =
        /// (0,0,1), p2 = (1,0,1) gives E3 = (0,0,-1), a first E1 of (-0.707,0,-0.707), E2 = (0,1,0)
        /// and a final E1 = (-1,0,0).
        /// </summary>
        public void SetReferenceSystem(Vector3[] points)
        {
            this.ReferenceSystemOrigin = points[0];
            this.ReferenceSystemE1 = -Vector3.Normalize(points[2] - points[0]);
            this.ReferenceSystemE3 = -Vector3.Normalize(points[1] - points[0]);
            // Three points on one line make this cross product zero, so the axes cannot be formed
            // from them.
            this.ReferenceSystemE2 = Vector3.Normalize(Vector3.Cross(this.ReferenceSystemE3, this.ReferenceSystemE1));
            this.ReferenceSystemE1 = Vector3.Normalize(Vector3.Cross(this.ReferenceSystemE2, this.ReferenceSystemE3));
        }

        // inizializza gli elementi essenziali che non vengono salvati in astratta
        private void _init()
        {
            this.Init();
            // Four slots, all 0, so NodeKey1 to NodeKey4 can be read right after construction.
            this._nodeKeys = new int[4];
            this.TypeElem = ElementTypeEnum.SurfaceRestraint;
        }
        #endregion Constructors

        #region Virtual Methods dalla base
        /// <summary>
        /// Returns the internal array itself, so a caller that changes an entry changes this
        /// restraint's nodes.
        /// </summary>
        public override int[] GetNodeKeysList()
        {
            return this._nodeKeys;
        }
        /// <summary>
        /// Returns whatever the RestraintKeys property gives, which is the list persisted to
        /// dbo.SurfaceRestraints_RestraintKeys.
        /// </summary>
        public override List<int> GetRestraintKeysList()
        {
            return this.RestraintKeys;
        }

        /// <summary>
        /// Returns the key set through the MaterialKey property.
        /// </summary>
        public override int GetMaterialKey()
        {
            return this.MaterialKey;
        }
        #endregion
    }
}
