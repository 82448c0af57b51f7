/*
 * Holds the editable state of a four-node element: node keys, per-node normals, thicknesses,
 * model-point flags, load template keys, the parent link, and stored side, diagonal and cosine
 * values. Most data live in arrays exposed twice: once whole for persistence (SavedToDb with
 * Name), and once per entry through properties that carry property-grid and Serialize attributes.
 * Normals are kept in two parallel arrays, the raw values the user entered and a normalized copy,
 * and each normal setter updates both. Index conventions differ: model-point flags put the
 * barycentric point G in slot 0 and nodes 1 to 4 in slots 1 to 4, while every per-node array uses
 * slots 0 to 3.
 */
using System;
using System.ComponentModel;
using ModelLibrary;
using XNALibrary;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using TeltaZo;
using MatrixManager;
using EventLoggerAndDebug;
using SectionBuilderCore;
using System.Linq.Expressions;

namespace Objects
{
    [Serializable]
    [LoadAttribute]
    public partial class Quad : ComputationalElement
    {
        /// <summary>
        /// Static, so a single flag is shared by all Quad instances.
        /// </summary>
        public static bool newversion = false;

        #region Attributi
        
        protected Vector3 _g;

        protected int _materialKey;

        /// <summary>
        /// Template keys behind the load properties below; _loadTemplatePointPoint holds the
        /// coordinate where the point load is applied.
        /// </summary>
        protected int _loadTemplatePointKey;
        protected Vector3 _loadTemplatePointPoint;
        protected int _loadTemplateAreaKey;
        protected int _loadTemplateLineKey;

        /// <summary>
        /// Returned unchanged by GetDimAffTot, so every Quad reports the same count.
        /// </summary>
        private const int dimAffTot = 7;

        protected ElementStates.QuadState _status;

        private float _HeightTopVaultLoad;

        private double sigmaInitial;
                
        /// <summary>
        /// Hard-coded to true, so any code that branches on isMacroElement treats every Quad as a
        /// macro element.
        /// </summary>
        public override bool isMacroElement
        {
            get
            {
                return true;
            }
        }

        public override int GetDimAffTot()
        {
            return dimAffTot;
        }

        /// <summary>
        /// Forwards to the base only when raisesTheEvent is true, and passes no argument, so the
        /// base method's own default applies. With false the call does nothing at all.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            if (raisesTheEvent) base.RefreshAttributeProperty();
        }

        
        /// <summary>
        /// Whole flag array for persistence. The five IsModelPoint properties read and write its
        /// slots 0 to 4, so it must hold at least five entries. Assigning a new array here does not
        /// call OnChangedIsModelPoint, unlike the single-slot setters.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Quad")]
        [Name("ModelPoints")]
        public bool[] ModelPoints
        {
            get { return _modelPoints; }
            set { _modelPoints = value; }
        }
        /// <summary>
        /// Slot 0 is the barycentric point, so node flags sit one index above the node arrays:
        /// IsModelPoint1 uses _modelPoints[1] while NodeKey1 uses _nodeKeys[0].
        /// </summary>
        [Category("ModelPoints"), DisplayName("G")]
        [Description("If checked baricentric point is a ModelPoint")]
        [ReadOnly(false), Browsable(true), EnabledAttribute(true)]
        [Serialize("IsModelPointG")]
        public bool IsModelPointG
        {
            get { return _modelPoints[0]; }
            set
            {
                // The value is stored before OnChangedIsModelPoint runs, so the handler sees the
                // new flag for the slot index it receives.
                _modelPoints[0] = value;
                OnChangedIsModelPoint(0);
            }
        }
        [Category("ModelPoints"), DisplayName("Node1")]
        [Description("If checked Node1 is a ModelPoint")]
        [ReadOnly(false), Browsable(true), EnabledAttribute(true), StyleAttribute(1, ElementTypeEnum.None)]
        [Serialize("IsModelPoint1")]
        public bool IsModelPoint1
        {
            get { return _modelPoints[1]; }
            set
            {
                _modelPoints[1] = value;
                OnChangedIsModelPoint(1);
            }
        }
        [Category("ModelPoints"), DisplayName("Node2")]
        [Description("If checked Node2 is a ModelPoint")]
        [ReadOnly(false), Browsable(true), EnabledAttribute(true), StyleAttribute(2, ElementTypeEnum.None)]
        [Serialize("IsModelPoint2")]
        public bool IsModelPoint2
        {
            get { return _modelPoints[2]; }
            set
            {
                _modelPoints[2] = value;
                OnChangedIsModelPoint(2);
            }
        }
        [Category("ModelPoints"), DisplayName("Node3")]
        [Description("If checked Node3 is a ModelPoint")]
        [ReadOnly(false), Browsable(true), EnabledAttribute(true), StyleAttribute(3, ElementTypeEnum.None)]
        [Serialize("IsModelPoint3")]
        public bool IsModelPoint3
        {
            get { return _modelPoints[3]; }
            set
            {
                _modelPoints[3] = value;
                OnChangedIsModelPoint(3);
            }
        }
        [Category("ModelPoints"), DisplayName("Node4")]
        [Description("If checked Node4 is a ModelPoint")]
        [ReadOnly(false), Browsable(true), EnabledAttribute(true), StyleAttribute(4, ElementTypeEnum.None)]
        [Serialize("IsModelPoint4")]
        public bool IsModelPoint4
        {
            get { return _modelPoints[4]; }
            set
            {
                _modelPoints[4] = value;
                OnChangedIsModelPoint(4);
            }
        }
        #region Load

        /// <summary>
        /// The three load keys are hidden from the grid and stored as plain integers; the Template
        /// attribute on each names the load purpose it belongs to.
        /// </summary>
        [Category("Load")]
        [DisplayName("AreaLoad"),Description("AreaLoad"),Template(PurposeTypeEnum.AreaLoad, false)]
        [SavedToDb("dbo.Quad"),Browsable(false)]
        [Serialize("LoadTemplateAreaKey")]
        public int LoadTemplateAreaKey
        {
            get { return _loadTemplateAreaKey; }
            set { _loadTemplateAreaKey = value; }
        }


        [DisplayName("LineLoad"),Description("LineLoad"),Template(PurposeTypeEnum.LineLoad, false)]
        [SavedToDb("dbo.Quad"),Browsable(false)]
        [Serialize("LoadTemplateLineKey")]
        public int LoadTemplateLineKey
        {
            get { return _loadTemplateLineKey; }
            set { _loadTemplateLineKey = value; }
        }


        [Browsable(false)]
        [SavedToDb("dbo.Quad")]
        [Name("LoadTemplateLinePoints")]
        public Vector3[] LoadTemplateLinePoints
        {
            get { return _loadTemplateLinePoints; }
            set { _loadTemplateLinePoints = value; }
        }


        [DisplayName("PointLoad"),Description("PointLoad"),Template(PurposeTypeEnum.PointLoad, false)]
        [Browsable(false)]
        [SavedToDb("dbo.Quad")]
        [Serialize("LoadTemplatePointKey")]
        public int LoadTemplatePointKey
        {
            get { return _loadTemplatePointKey; }
            set { _loadTemplatePointKey = value; }
        }


        /// <summary>
        /// ReadOnly(true) only affects editing in the property grid; code can still assign through
        /// the public setter.
        /// </summary>
        [Browsable(false)]
        [DisplayName("PointLoadPoint")]
        [Description("Coordinate of point where is applied PointLoad")]
        [ReadOnly(true)]

        [SavedToDb("dbo.Quad")]
        [Name("LoadTemplatePointPoint")]
        public Vector3 LoadTemplatePointPoint
        {
            get { return _loadTemplatePointPoint; }
            set { _loadTemplatePointPoint = value; }
        }

        #endregion
        /// <summary>
        /// Persisted to a different table (dbo.Springs) from the rest of the Quad data.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Springs")]
        [Serialize("Spring")]
        public Spring Spring
        {
            get { return _spring; }
            set { _spring = value; }
        }
        protected Spring _spring;

        /// <summary>
        /// This Browsable(false) applies to ParentKey: the #region directive that follows is not a
        /// declaration, so the attribute list carries on to the property.
        /// </summary>
        [Browsable(false)]
        #region ParentElement
        [SavedToDb("dbo.Quad")]
        [Serialize("ParentKey")]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        } protected int _parentKey;

        [Browsable(false)]
        [SavedToDb("dbo.Quad")]
        [Serialize("ParentTypeElement")]
        public ElementTypeEnum ParentTypeElement
        {
            get { return _parentTypeElement; }
            set { _parentTypeElement = value; }
        } protected ElementTypeEnum _parentTypeElement;    
     

        /// <summary>
        /// Display-only text built from the parent type and key.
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
                // With no parent the result is just the enum name; otherwise the key is appended,
                // for example a Node parent with key 12 gives "Node : 12".
                if (_parentTypeElement == ElementTypeEnum.None) return _parentTypeElement.ToString();
                else
                    return _parentTypeElement.ToString() + " : " + _parentKey;
            }
        }
        #endregion

        #region Geometry

        /// <summary>
        /// As with ParentKey, this Browsable(false) attaches to NodeKeys across the #region
        /// directive.
        /// </summary>
        [Browsable(false)]
        #region NodesKey
        [SavedToDb("dbo.Quad")]
        [Name("NodeKeys")]
        public int[] NodeKeys
        {
            get { return _nodeKeys; }
            set { _nodeKeys = value; }
        } protected int[] _nodeKeys;

        /// <summary>
        /// NodeKey1 to NodeKey4 map to _nodeKeys slots 0 to 3, so the array must hold at least four
        /// entries. ReadOnly(true) blocks only grid edits; code can still set keys here.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node1")]
        [Description("Tag identifier of Node 1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(1, ElementTypeEnum.Node)]
        [Serialize("NodeKey1")]
        public int NodeKey1
        {
            get { return _nodeKeys[0]; }
            set { _nodeKeys[0] = value; }
        }
        [Category("Geometry")]
        [DisplayName("Node2")]
        [Description("Tag identifier of Node 2")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(2, ElementTypeEnum.Node)]
        [Serialize("NodeKey2")]
        public int NodeKey2
        {
            get { return _nodeKeys[1]; }
            set { _nodeKeys[1] = value; }
        }

        [Category("Geometry")]
        [DisplayName("Node3")]
        [Description("Tag identifier of Node 3")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(3, ElementTypeEnum.Node)]
        [Serialize("NodeKey3")]
        public int NodeKey3
        {
            get { return _nodeKeys[2]; }
            set { _nodeKeys[2] = value; }
        }
        [Category("Geometry")]
        [DisplayName("Node4")]
        [Description("Tag identifier of Node 4")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(4, ElementTypeEnum.Node)]
        [Serialize("NodeKey4")]
        public int NodeKey4
        {
            get { return _nodeKeys[3]; }
            set { _nodeKeys[3] = value; }
        }
        #endregion

        #region Normal
        
        /// <summary>
        /// Stores the given array reference as is, without normalizing it, then copies its four
        /// entries into _normalUser. The caller's array becomes shared with the Quad, so later
        /// changes the caller makes to it show up through Normal.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Quad")]
        [Name("Normal")]
        public Vector3[] Normal
        {
            get { return _normal; }
            set
            {
                _normal = value;
                SetNormalUser();
            }
        }
        /// <summary>
        /// Normal1
        /// </summary>
        public Vector3 Normal1
        {
            // Writes the vector without normalizing, then SetNormalUser copies all four slots into
            // _normalUser, not only slot 0.
            get { return _normal[0]; }
            set
            {
                _normal[0] = value;
                SetNormalUser();
            }
        }
        /// <summary>
        /// Normal2
        /// </summary>
        public Vector3 Normal2
        {
            get { return _normal[1]; }
            set
            {
                _normal[1] = value;
                SetNormalUser();
            }
        }
        /// <summary>
        /// Normal3
        /// </summary>
        public Vector3 Normal3
        {
            get { return _normal[2]; }
            set
            {
                _normal[2] = value;
                SetNormalUser();
            }
        }
        /// <summary>
        /// Normal4
        /// </summary>
        public Vector3 Normal4
        {
            get { return _normal[3]; }
            set
            {
                _normal[3] = value;
                SetNormalUser();
            }
        }
        /// <summary>
        /// Unlike the NormalN setters, this one normalizes first. normale is a struct copy, so
        /// Normalize changes only the local value before both arrays receive it. For example
        /// (0,3,4) is stored as (0,0.6,0.8) in _normal[i] and _normalUser[i].
        /// </summary>
        public void SetNormal(int i, Vector3 normale)
        {
            normale.Normalize();
            _normal[i] = normale;
            _normalUser[i] = _normal[i];
        }
        /// <summary>
        /// Copies the four entries of _normal into _normalUser. Vector3 is a struct, so each slot
        /// gets its own copy, and a later edit to one array does not reach the other. Both arrays
        /// need at least four entries.
        /// </summary>
        public void SetNormalUser()
        {
            for(int i=0; i<4; i++)
            {
                _normalUser[i] = _normal[i];
            }
        }
        /// <summary>
        /// Set normale
        /// </summary>
        [Browsable(false)]
        public Vector3[] NormalUser
        {
            // The getter returns the raw array itself; the setter takes the new array reference
            // and rebuilds all four _normal entries as normalized copies, leaving _normalUser with
            // the raw values.
            get { return _normalUser; }
            set 
            {
                _normalUser = value;
                for (int i = 0; i < 4; i++)
                    NormalizeNormalInSetMode(i);
            }
        }
        /// <summary>
        /// Copies the raw vector into _normal[i], then normalizes that stored copy in place; an
        /// array element of struct type is a variable, so Normalize changes the array slot itself.
        /// _normalUser[i] stays raw, so single-component edits build on what the user typed: raw
        /// (0,0,1) with X set to 1 becomes raw (1,0,1) and normal about (0.707,0,0.707), and a
        /// later Y edit starts again from (1,0,1).
        /// </summary>
        protected void NormalizeNormalInSetMode(int i)
        {
            _normal[i] = _normalUser[i];
            _normal[i].Normalize();
        }

        /// <summary>
        /// Component properties show and edit the raw user vector, which need not have unit length;
        /// the unit normal is derived from it after each change.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Normal1X")]
        [Description("X-coordinate of normal versor at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(1, ElementTypeEnum.None)]
        public float Normal1X
        {
            get { return _normalUser[0].X; }
            set
            {
                // Changes one component of the stored raw vector in place, then re-derives only
                // node 1's unit normal.
                _normalUser[0].X = value;
                NormalizeNormalInSetMode(0);
            }
        }
        [Category("Advanced")]
        [DisplayName("Normal1Y")]
        [Description("Y-coordinate of normal versor at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(1, ElementTypeEnum.None)]
        public float Normal1Y
        {
            get { return _normalUser[0].Y; }
            set
            {
                _normalUser[0].Y = value;
                NormalizeNormalInSetMode(0);
            }
        }
        [Category("Advanced")]
        [DisplayName("Normal1Z")]
        [Description("Z-coordinate of normal versor at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(1, ElementTypeEnum.None)]
        public float Normal1Z
        {
            get { return _normalUser[0].Z; }
            set
            {
                _normalUser[0].Z = value;
                NormalizeNormalInSetMode(0);
            }
        }
        /// <summary>
        /// Node 2 uses slot 1 of both arrays and follows the same raw-then-normalize pattern.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Normal2X")]
        [Description("X-coordinate of normal versor at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(2, ElementTypeEnum.None)]
        public float Normal2X
        {
            get { return _normalUser[1].X; }
            set
            {
                _normalUser[1].X = value;
                NormalizeNormalInSetMode(1);
            }
        }
        [Category("Advanced")]
        [DisplayName("Normal2Y")]
        [Description("Y-coordinate of normal versor at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(2, ElementTypeEnum.None)]
        public float Normal2Y
        {
            get { return _normalUser[1].Y; }
            set
            {
                _normalUser[1].Y = value;
                NormalizeNormalInSetMode(1);
            }
        }
        [Category("Advanced")]
        [DisplayName("Normal2Z")]
        [Description("Z-coordinate of normal versor at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(2, ElementTypeEnum.None)]
        public float Normal2Z
        {
            get { return _normalUser[1].Z; }
            set
            {
                _normalUser[1].Z = value;
                NormalizeNormalInSetMode(1);
            }
        }
        /// <summary>
        /// Node 3 uses slot 2 of both arrays.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Normal3X")]
        [Description("X-coordinate of normal versor at node 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(3, ElementTypeEnum.None)]
        public float Normal3X
        {
            get { return _normalUser[2].X; }
            set
            {
                _normalUser[2].X = value;
                NormalizeNormalInSetMode(2);
            }
        }
        [Category("Advanced")]
        [DisplayName("Normal3Y")]
        [Description("Y-coordinate of normal versor at node 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(3, ElementTypeEnum.None)]
        public float Normal3Y
        {
            get { return _normalUser[2].Y; }
            set
            {
                _normalUser[2].Y = value;
                NormalizeNormalInSetMode(2);
            }
        }
        [Category("Advanced")]
        [DisplayName("Normal3Z")]
        [Description("Z-coordinate of normal versor at node 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(3, ElementTypeEnum.None)]
        public float Normal3Z
        {
            get { return _normalUser[2].Z; }
            set
            {
                _normalUser[2].Z = value;
                NormalizeNormalInSetMode(2);
            }
        }
        /// <summary>
        /// Node 4 uses slot 3, the last slot the four-entry loops touch.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Normal4X")]
        [Description("X-coordinate of normal versor at node 43")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(4, ElementTypeEnum.None)]
        public float Normal4X
        {
            get { return _normalUser[3].X; }
            set
            {
                _normalUser[3].X = value;
                NormalizeNormalInSetMode(3);
            }
        }
        [Category("Advanced")]
        [DisplayName("Normal4Y")]
        [Description("Y-coordinate of normal versor at node 4")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(4, ElementTypeEnum.None)]
        public float Normal4Y
        {
            get { return _normalUser[3].Y; }
            set
            {
                _normalUser[3].Y = value;
                NormalizeNormalInSetMode(3);
            }
        }
        [Category("Advanced")]
        [DisplayName("Normal4Z")]
        [Description("Z-coordinate of normal versor at node 4")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(4, ElementTypeEnum.None)]
        public float Normal4Z
        {
            get { return _normalUser[3].Z; }
            set
            {
                _normalUser[3].Z = value;
                NormalizeNormalInSetMode(3);
            }
        }

        #endregion

        #region Thickness
        /// <summary>
        /// The Validation(Positive) attribute is metadata only; the setters below store any value
        /// they are given, including zero or a negative value.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Quad")]
        [Name("Thickness")]
        public float[] Thickness
        {
            get { return _thickness; }
            set { _thickness = value; }
        }

        /// <summary>
        /// Thickness1 to Thickness4 map to slots 0 to 3, one per node.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Thickness1")]
        [Description("Thickness at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Serialize("Thickness1")]
        public float Thickness1
        {
            get { return _thickness[0]; }
            set { _thickness[0] = value; }
        }
        [Category("Geometry")]
        [DisplayName("Thickness2")]
        [Description("Thickness at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Serialize("Thickness2")]
        public float Thickness2
        {
            get { return _thickness[1]; }
            set { _thickness[1] = value; }
        }
        [Category("Geometry")]
        [DisplayName("Thickness3")]
        [Description("Thickness at node 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Serialize("Thickness3")]
        public float Thickness3
        {
            get { return _thickness[2]; }
            set { _thickness[2] = value; }
        }
        [Category("Geometry")]
        [DisplayName("Thickness4")]
        [Description("Thickness at node 4")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Serialize("Thickness4")]
        public float Thickness4
        {
            get { return _thickness[3]; }
            set { _thickness[3] = value; }
        }
        #endregion

        #region Length
        /// <summary>
        /// Side lengths are hidden from the grid and marked read-only there. These setters store
        /// values without recomputing anything, and cosAlfa reads slots 0 and 1.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Quad")]
        [Name("Length")]
        public double[] Length
        {
            get { return _length; }
            set { _length = value; }
        }

        /// <summary>
        /// Length1 to Length4 map to slots 0 to 3; the array needs four entries.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Length1")]
        [Description("Length of side 1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize("Length1")]
        public double Length1
        {
            get { return _length[0]; }
            set { _length[0] = value; }
        }
        [Category("Advanced")]
        [DisplayName("Length2")]
        [Description("Length of side 2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize("Length2")]
        public double Length2
        {
            get { return _length[1]; }
            set { _length[1] = value; }
        }
        [Category("Advanced")]
        [DisplayName("Length3")]
        [Description("Length of side 3")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize("Length3")]
        public double Length3
        {
            get { return _length[2]; }
            set { _length[2] = value; }
        }
        [Category("Advanced")]
        [DisplayName("Length4")]
        [Description("Length of side 4")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize("Length4")]
        public double Length4
        {
            get { return _length[3]; }
            set { _length[3] = value; }
        }
        #endregion

        #region Diago
        /// <summary>
        /// Holds two diagonal lengths; cosAlfa uses slot 0.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Quad")]
        [Name("Diago")]
        public double[] Diago
        {
            get { return _diago; }
            set { _diago = value; }
        }
        
        /// <summary>
        /// Diago1 and Diago2 map to slots 0 and 1.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Diago1")]
        [Description("Length of diagonal 1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize("Diago1")]
        public double Diago1
        {
            get { return _diago[0]; }
            set { _diago[0] = value; }
        }
        [Category("Advanced")]
        [DisplayName("Diago2")]
        [Description("Length of diagonal 2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize("Diago2")]
        public double Diago2
        {
            get { return _diago[1]; }
            set { _diago[1] = value; }
        }
        #endregion

        /// <summary>
        /// Law of cosines on the triangle formed by side 1, diagonal 1 and side 2, giving the
        /// cosine of the angle between side 1 and diagonal 1. For example, Length 3 and 4 with
        /// Diago 5 gives (9 + 25 - 16) / 30 = 0.6. If Length[0] or Diago[0] is zero, the double
        /// division yields infinity or NaN rather than throwing.
        /// </summary>
        public double cosAlfa
        {
            get
            {
                return (Length[0]*Length[0]+Diago[0]*Diago[0]-Length[1]*Length[1])/
                       (2*Length[0]*Diago[0]);
            }
        }
        /// <summary>
        /// Looked up again on every access from the singleton model's Templates by MaterialKey. The
        /// `as` cast gives null when the template is not a MasonryMaterial, so callers must check
        /// for null.
        /// </summary>
        public Objects.Material.MasonryMaterial masonry
        {
            get { return TeltaZo.ReflectUti.GetOrDefault(ModelLibrary.Model.GetIstance().Collections.Templates, MaterialKey) as Material.MasonryMaterial; }
        }

        #region Cos
        /// <summary>
        /// The whole array is persisted, but only three per-entry properties exist: Cos1 to Cos3
        /// for nodes 1 to 3.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Quad")]
        [Name("Cos")]
        public double[] Cos
        {
            get { return _cos; }
            set { _cos = value; }
        }

        /// <summary>
        /// Cos1 to Cos3 map to slots 0 to 2; like the lengths, they are hidden and marked read-only
        /// in the grid but can be set from code.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Cos1")]
        [Description("Cosine of the angle at node 1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize("Cos1")]
        public double Cos1
        {
            get { return _cos[0]; }
            set { _cos[0] = value; }
        }
        [Category("Advanced")]
        [DisplayName("Cos2")]
        [Description("Cosine of the angle at node 2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize("Cos2")]
        public double Cos2
        {
            get { return _cos[1]; }
            set { _cos[1] = value; }
        }
        [Category("Advanced")]
        [DisplayName("Cos3")]
        [Description("Cosine of the angle at node 3")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize("Cos3")]
        public double Cos3
        {
            get { return _cos[2]; }
            set { _cos[2] = value; }
        }
        #endregion

        #endregion
        #endregion
    }
}
