/*
 * Holds the data of a three-node element: node keys, per-node thickness and normals, derived
 * geometry arrays (lengths, cosines, sines, VInt, NInt, barycentre G), material and load template
 * keys, and a VertexState whose U array supplies six response values. The attributes on each
 * property drive a property grid and persistence to the dbo.Vertex tables. Most grid properties
 * are thin views onto one index of a shared array, so the arrays must be allocated before they are
 * read or set, as no accessor checks null or length. Normals are kept twice, a user copy and a
 * normalized copy, and the setters keep the two in step.
 */
using Microsoft.Xna.Framework;
using Objects.ElementStates;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UtilityLibrary.Tipi;

namespace Objects
{
    /// <summary>
    /// Modello Geometrico
    /// </summary>
    [Serializable]
    public partial class Vertex : ComputationalElement, ISerializable
    {
        #region Attributi

        // attributi privati
        int _parentKey;
        /// <summary>
        /// Combined with _parentKey by ParentElement to show which element generated this one.
        /// </summary>
        ElementTypeEnum _parentTypeElement;
        /// <summary>
        /// Per-node arrays such as this one are indexed 0..2 for nodes 1..3, and the Thickness1..3
        /// properties read and write those slots directly.
        /// </summary>
        float[] _thickness;   //3
        /// <summary>
        /// Normalized normals, one per node, rebuilt from _normalUser whenever a user-side value
        /// changes.
        /// </summary>
        Vector3[] _normal;
        /// <summary>
        /// Normals as entered, possibly not of unit length; grid properties Normal1X..Normal3Z edit
        /// this array and then refresh _normal.
        /// </summary>
        Vector3[] _normalUser;
        Vector3[] _nInt;
        double[] _length;  //3
        double[] _cos;
        double[] _sin;
        /// <summary>
        /// Three-by-three array exposed through the VInt override.
        /// </summary>
        Vector3[,] _vInt;   //3,3
        int _materialKey;
        int _loadTemplatePointKey;
        Vector3 _loadTemplatePointPoint;
        int _loadTemplateAreaKey;
        int _loadTemplateLineKey;
        Vector3 _g;
        int[] _nodeKeys;    //3
        /// <summary>
        /// Returned by GetDimAffTot; a constant shared by every Vertex.
        /// </summary>
        const int dimAffTot = 6;

        /// <summary>
        /// One object serves as both Status and the base state property, and the U1..U6 response
        /// properties read its U array.
        /// </summary>
        VertexState _status;
        /// <summary>
        /// Starts at zero until HeightTopVaultLoad is set.
        /// </summary>
        float _HeightTopVaultLoad = 0F;

        // Properties Helper

        public override bool isMacroElement
        {
            // Every Vertex reports itself as a macro element, with no dependence on its data.
            get { return true; }
        }

        #endregion attributi

        /// <summary>
        /// Always returns 6, the value of dimAffTot.
        /// </summary>
        public override int GetDimAffTot()
        {
            return dimAffTot;
        }

        /// <summary>
        /// Returns the same VertexState as Status, typed as the base state class; null until Status
        /// is assigned.
        /// </summary>
        public override BaseObjectStateDBclass state 
        {
            get
            {
                return _status;
            }
        }

        /// <summary>
        /// valueTop and valueBottom are plain auto-properties with no grid or persistence
        /// attributes, so they stay null until assigned.
        /// </summary>
        public float[] valueTop { get; set; }

        public float[] valueBottom { get; set; }

        /// <summary>
        /// When raisesTheEvent is false nothing happens at all, not even a silent refresh; only
        /// true reaches the base implementation.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            if (raisesTheEvent)
            {
                base.RefreshAttributeProperty(true);
            }
        }

        #region serializzate

        /// <summary>
        /// Flag array for model points: index 0 is the barycentre G and indexes 1..3 are nodes
        /// 1..3, so it needs at least four slots. Replacing the array here does not call
        /// OnChangedIsModelPoint.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Vertex")]
        [Name("ModelPoints")]
        public bool[] ModelPoints
        {
            get
            {
                return _modelPoints;
            }
            set
            {
                _modelPoints = value;
            }
        }

        /// <summary>
        /// True as soon as any flag is set; an empty array gives false, and a null array throws.
        /// </summary>
        public bool IsModelPoint()
        {
            for (int a = 0; a < _modelPoints.Length; a++)
            {
                if (_modelPoints[a])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// View onto slot 0 of the model point flags, the barycentric point.
        /// </summary>
        [Category("ModelPoints")]
        [DisplayName("G")]
        [Description("If checked baricentric point is a ModelPoint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Enabled(true)]
        [Serialize]
        public bool IsModelPointG
        {
            get
            {
                return _modelPoints[0];
            }
            set
            {
                // The value is stored before OnChangedIsModelPoint runs, so the handler sees the
                // new flag.
                _modelPoints[0] = value;
                OnChangedIsModelPoint(0);
            }
        }

        /// <summary>
        /// Node flags sit one slot higher than node keys: Node1 is _modelPoints[1] but
        /// _nodeKeys[0].
        /// </summary>
        [Category("ModelPoints")]
        [DisplayName("Node1")]
        [Description("If checked Node1 is a ModelPoint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(1)]
        [Enabled(true)]
        [Serialize]
        public bool IsModelPoint1
        {
            get
            {
                return _modelPoints[1];
            }
            set
            {
                _modelPoints[1] = value;
                OnChangedIsModelPoint(1);
            }
        }

        /// <summary>
        /// Same pattern as Node1, using slot 2.
        /// </summary>
        [Category("ModelPoints")]
        [DisplayName("Node2")]
        [Description("If checked Node2 is a ModelPoint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(2)]
        [Enabled(true)]
        [Serialize]
        public bool IsModelPoint2
        {
            get
            {
                return _modelPoints[2];
            }
            set
            {
                _modelPoints[2] = value;
                OnChangedIsModelPoint(2);
            }
        }

        /// <summary>
        /// Same pattern, using slot 3, the last slot these properties touch.
        /// </summary>
        [Category("ModelPoints")]
        [DisplayName("Node3")]
        [Description("If checked Node3 is a ModelPoint")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(3)]
        [Enabled(true)]
        [Serialize]
        public bool IsModelPoint3
        {
            get
            {
                return _modelPoints[3];
            }
            set
            {
                _modelPoints[3] = value;
                OnChangedIsModelPoint(3);
            }
        }

        /// <summary>
        /// Key of the generating element; meaningful together with ParentTypeElement.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Vertex")]
        [Serialize]
        public int ParentKey { get { return _parentKey; } set { _parentKey = value; } }

        [Browsable(false)]
        [SavedToDb("dbo.Vertex")]
        [Serialize]
        public ElementTypeEnum ParentTypeElement { get { return _parentTypeElement; } set { _parentTypeElement = value; } }

        /// <summary>
        /// With type None the text is just the enum name; otherwise it is the type name, " : " and
        /// the key, for example type Node with key 12 gives "Node : 12".
        /// </summary>
        [Category("Parent")]
        [DisplayName("ParentElement")]
        [Description("Element which has generated this element")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(0, ElementTypeEnum.ElementFromTextbox)]
        public string ParentElement { get { if (_parentTypeElement == ElementTypeEnum.None) return _parentTypeElement.ToString(); 
                else return _parentTypeElement.ToString() + " : " + _parentKey.ToString(); } }

        /// <summary>
        /// Setting this replaces the array reference, so NodeKey1..3 then read and write the new
        /// array.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Vertex")]
        [Name("NodeKeys")]
        public int[] NodeKeys { get { return _nodeKeys; } set { _nodeKeys = value; } }

        /// <summary>
        /// Read-only in the grid but settable in code; it writes straight into _nodeKeys[0].
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node1")]
        [Description("Tag identifier of Node 1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(1, ElementTypeEnum.Node)]
        [Serialize]
        public int NodeKey1 { get { return _nodeKeys[0]; } set { _nodeKeys[0] = value; } }

        /// <summary>
        /// Writes into _nodeKeys[1].
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node2")]
        [Description("Tag identifier of Node 2")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(2, ElementTypeEnum.Node)]
        [Serialize]
        public int NodeKey2 { get { return _nodeKeys[1]; } set { _nodeKeys[1] = value; } }

        /// <summary>
        /// Writes into _nodeKeys[2].
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node3")]
        [Description("Tag identifier of Node 3")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(3, ElementTypeEnum.Node)]
        [Serialize]
        public int NodeKey3 { get { return _nodeKeys[2]; } set { _nodeKeys[2] = value; } }

        /// <summary>
        /// The Positive validation is declared through the attribute only; the setter itself stores
        /// any value into _thickness[0].
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Thickness1")]
        [Description("Thickness at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Serialize]
        public float Thickness1 { get { return _thickness[0]; } set { _thickness[0] = value; } }

        /// <summary>
        /// Stores into _thickness[1].
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Thickness2")]
        [Description("Thickness at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Serialize]
        public float Thickness2 { get { return _thickness[1]; } set { _thickness[1] = value; } }

        /// <summary>
        /// Stores into _thickness[2].
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Thickness3")]
        [Description("Thickness at node 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Serialize]
        public float Thickness3 { get { return _thickness[2]; } set { _thickness[2] = value; } }

        #endregion serializzate

        /// <summary>
        /// Assigning a new VertexState also changes what the state property and U1..U6 return.
        /// </summary>
        [Browsable(false)]
        public VertexState Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        /// <summary>
        /// Direct pass-through to the _p field, with no copy on get or set.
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

        #region Computational - InputOutput

        #region serializzate

        /// <summary>
        /// The conditional returns the field either way, so a null array comes back as null.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Vertex")]
        [Name("Thickness")]
        public float[] Thickness 
        { 
            get { return _thickness != null ? _thickness : null; } 
            set { _thickness = value; } 
        }

        /// <summary>
        /// The getter returns null when no normals exist; the setter also copies each normal into
        /// the user array.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Vertex")]
        [Name("Normal")]
        public Vector3[] Normal
        {
            get
            {
                return _normal != null ? _normal : null;
            }
            set
            {
                // Order matters: the field is replaced first so SetNormalUser copies the new
                // values; _normalUser must already hold at least three slots.
                _normal = value;
                SetNormalUser();
            }
        }

        /// <summary>
        /// Setting this array re-derives all three normalized normals, so _normal must already
        /// exist with three slots.
        /// </summary>
        [Browsable(false)]
        public Vector3[] NormalUser
        {
            get
            {
                return _normalUser != null ? _normalUser : null;
            }
            set
            {
                // The array reference itself is kept, not copied, then slots 0..2 are normalized
                // into _normal.
                _normalUser = value;
                for (int i = 0; i < 3; i++)
                    NormalizeNormalInSetMode(i);
            }
        }

        /// <summary>
        /// The parameter is a copy of the caller's vector, so normalizing it leaves the caller's
        /// value unchanged; both arrays receive the same unit vector, unlike the grid setters that
        /// keep raw input in the user array.
        /// </summary>
        public void SetNormal(int i, Vector3 normale)
        {
            normale.Normalize();
            _normal[i] = normale;
            _normalUser[i] = _normal[i];
        }

        /// <summary>
        /// Copies element by element for slots 0..2, so both arrays hold equal vectors but stay
        /// separate arrays.
        /// </summary>
        public void SetNormalUser()
        {
            for (int i = 0; i < 3; i++)
                _normalUser[i] = _normal[i];
        }

        /// <summary>
        /// Copies the user vector into _normal and normalizes only that copy, leaving the entered
        /// value untouched in _normalUser.
        /// </summary>
        void NormalizeNormalInSetMode(int i)
        {
            _normal[i] = _normalUser[i];
            _normal[i].Normalize();
        }

        /// <summary>
        /// Editing one component keeps the user vector raw and renormalizes _normal: with
        /// _normalUser[0] at (0,0,4), setting X to 3 gives a user vector of (3,0,4) and a normal of
        /// (0.6,0,0.8).
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Normal1X")]
        [Description("X-coordinate of normal versor at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(1)]
        public float Normal1X { get { return _normalUser[0].X; } set { _normalUser[0].X = value; NormalizeNormalInSetMode(0); } }

        [Category("Advanced")]
        [DisplayName("Normal1Y")]
        [Description("Y-coordinate of normal versor at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(1)]
        public float Normal1Y { get { return _normalUser[0].Y; } set { _normalUser[0].Y = value; NormalizeNormalInSetMode(0); } }

        [Category("Advanced")]
        [DisplayName("Normal1Z")]
        [Description("Z-coordinate of normal versor at node 1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(1)]
        public float Normal1Z { get { return _normalUser[0].Z; } set { _normalUser[0].Z = value; NormalizeNormalInSetMode(0); } }

        /// <summary>
        /// Same scheme as node 1, acting on slot 1 of both normal arrays.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Normal2X")]
        [Description("X-coordinate of normal versor at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(2)]
        public float Normal2X { get { return _normalUser[1].X; } set { _normalUser[1].X = value; NormalizeNormalInSetMode(1); } }

        [Category("Advanced")]
        [DisplayName("Normal2Y")]
        [Description("Y-coordinate of normal versor at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(2)]
        public float Normal2Y { get { return _normalUser[1].Y; } set { _normalUser[1].Y = value; NormalizeNormalInSetMode(1); } }

        [Category("Advanced")]
        [DisplayName("Normal2Z")]
        [Description("Z-coordinate of normal versor at node 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(2)]
        public float Normal2Z { get { return _normalUser[1].Z; } set { _normalUser[1].Z = value; NormalizeNormalInSetMode(1); } }

        /// <summary>
        /// Same scheme, acting on slot 2.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Normal3X")]
        [Description("X-coordinate of normal versor at node 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(3)]
        public float Normal3X { get { return _normalUser[2].X; } set { _normalUser[2].X = value; NormalizeNormalInSetMode(2); } }

        [Category("Advanced")]
        [DisplayName("Normal3Y")]
        [Description("Y-coordinate of normal versor at node 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(3)]
        public float Normal3Y { get { return _normalUser[2].Y; } set { _normalUser[2].Y = value; NormalizeNormalInSetMode(2); } }

        [Category("Advanced")]
        [DisplayName("Normal3Z")]
        [Description("Z-coordinate of normal versor at node 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Style(3)]
        public float Normal3Z { get { return _normalUser[2].Z; } set { _normalUser[2].Z = value; NormalizeNormalInSetMode(2); } }

        /// <summary>
        /// Persisted geometry array with no grid attributes; no setter here derives or checks it.
        /// </summary>
        [SavedToDb("dbo.Vertex")]
        [Name("Length")]
        public double[] Length
        {
            get
            {
                return _length != null ? _length : null;
            }
            set
            {
                _length = value;
            }
        }

        /// <summary>
        /// Plain stored array, kept separately from Sin; nothing here keeps the two consistent.
        /// </summary>
        [SavedToDb("dbo.Vertex")]
        [Name("Cos")]
        public double[] Cos
        {
            get
            {
                return _cos;
            }
            set
            {
                _cos = value;
            }
        }

        [SavedToDb("dbo.Vertex")]
        [Name("Sin")]
        public double[] Sin
        {
            get { return _sin != null ? _sin : null; }
            set { _sin = value; }
        }

        /// <summary>
        /// Overrides the base VInt with the local three-by-three field; the conditional returns the
        /// field unchanged.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Vertex")]
        [Name("VInt")]
        public override Vector3[,] VInt
        {
            get
            {
                return _vInt != null ? _vInt : null;
            }
            set
            {
                _vInt = value;
            }
        }

        /// <summary>
        /// Plain stored array of vectors, with no processing on get or set.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Vertex")]
        [Name("NInt")]
        public Vector3[] NInt
        {
            get
            {
                return _nInt;
            }
            set
            {
                _nInt = value;
            }
        }

        /// <summary>
        /// Shown read-only in the grid, while code can still assign it through the setter.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("G")]
        [Description("Barycentric coordinates")]
        [ReadOnly(true)]
        [Browsable(true)]
        [SavedToDb("dbo.Vertex")]
        [Name("G")]
        public Vector3 G { get { return _g; } set { _g = value; } }

        #endregion serializzate

        #endregion Computational

        #region Serializable

        /// <summary>
        /// Key of the masonry material template chosen for this element.
        /// </summary>
        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material applied")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.MasonryMaterial)]
        [SavedToDb("dbo.Vertex")]
        [Serialize]
        public int MaterialKey { get { return _materialKey; } set { _materialKey = value; } }

        /// <summary>
        /// Key of the area load template; hidden from the grid but persisted.
        /// </summary>
        [DisplayName("LoadTemplateArea")]
        [Description("LoadTemplateArea")]
        [Template(PurposeTypeEnum.AreaLoad)]
        [SavedToDb("dbo.Vertex")]
        [Browsable(false)]
        [Serialize]
        public int LoadTemplateAreaKey { get { return _loadTemplateAreaKey; } set { _loadTemplateAreaKey = value; } }

        [DisplayName("LoadTemplateLine")]
        [Description("LoadTemplateLine")]
        [Template(PurposeTypeEnum.LineLoad)]
        [SavedToDb("dbo.Vertex")]
        [Browsable(false)]
        [Serialize]
        public int LoadTemplateLineKey { get { return _loadTemplateLineKey; } set { _loadTemplateLineKey = value; } }

        /// <summary>
        /// Backed by _loadTemplateLinePoints; stored and returned as the same array reference.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Vertex")]
        [Name("LoadTemplateLinePoints")]
        public Vector3[] LoadTemplateLinePoints { get { return _loadTemplateLinePoints; } set { _loadTemplateLinePoints = value; } }

        /// <summary>
        /// Key of the point load template, with its position held separately in
        /// LoadTemplatePointPoint.
        /// </summary>
        [DisplayName("LoadTemplatePoint")]
        [Description("LoadTemplatePoint")]
        [Template(PurposeTypeEnum.PointLoad)]
        [SavedToDb("dbo.Vertex")]
        [Browsable(false)]
        [Name("LoadTemplatePointKey")]
        public int LoadTemplatePointKey { get { return _loadTemplatePointKey; } set { _loadTemplatePointKey = value; } }

        [DisplayName("LoadTemplatePointPoint")]
        [Description("LoadTemplatePointPoint")]
        [ReadOnly(true)]
        [SavedToDb("dbo.Vertex")]
        [Browsable(false)]
        [Name("LoadTemplatePointPoint")]
        public Vector3 LoadTemplatePointPoint { get { return _loadTemplatePointPoint; } set { _loadTemplatePointPoint = value; } }

        /// <summary>
        /// Validation allows zero or positive values, but the setter stores whatever it is given.
        /// </summary>
        [DisplayName("HeightTopVaultLoad")]
        [Description("Height of vault load applied")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [ReadOnly(false)]
        [Browsable(false)]
        [SavedToDb("dbo.Vertex")]
        [Serialize]
        public float HeightTopVaultLoad
        {
            get
            {
                return _HeightTopVaultLoad;
            }

            set
            {
                // The value is stored before OnRedraw runs, so any redraw uses the new height.
                _HeightTopVaultLoad = value;
                OnRedraw();
            }
        }

        #endregion Serializable

        /// <summary>
        /// Returns the same stored height as GetTopHeightVaultLoad.
        /// </summary>
        public override float GetTopHeightVault()
        {
            return _HeightTopVaultLoad;
        }

        /// <summary>
        /// Returns the same field as GetTopHeightVault, so the two overrides always agree.
        /// </summary>
        public override float GetTopHeightVaultLoad()
        {
            return _HeightTopVaultLoad;
        }

        /// <summary>
        /// Changes browsability of U1..U6 for the type as a whole, not for one instance; the
        /// strings must match the property names below.
        /// </summary>
        public static void SetResponseBrowsableAttribute(bool browsable)
        {
            SetBrowsableAttribute(typeof(Vertex), "U1", browsable);
            SetBrowsableAttribute(typeof(Vertex), "U2", browsable);
            SetBrowsableAttribute(typeof(Vertex), "U3", browsable);
            SetBrowsableAttribute(typeof(Vertex), "U4", browsable);
            SetBrowsableAttribute(typeof(Vertex), "U5", browsable);
            SetBrowsableAttribute(typeof(Vertex), "U6", browsable);
        }

        /// <summary>
        /// Hidden by default and shown via SetResponseBrowsableAttribute; needs Status set and its
        /// U array to hold at least six values.
        /// </summary>
        [Category("Response")]
        [DisplayName("U1")]
        [Description("Displacement U1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        [Name("U1")]
        public double U1 { get { return _status.U[0]; } }

        /// <summary>
        /// Reads U[1] directly, in the same length units as U1.
        /// </summary>
        [Category("Response")]
        [DisplayName("U2")]
        [Description("Displacement U2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        [Name("U2")]
        public double U2 { get { return _status.U[1]; } }

        /// <summary>
        /// Reads U[2] directly, the last of the three displacement components.
        /// </summary>
        [Category("Response")]
        [DisplayName("U3")]
        [Description("Displacement U3")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        [Name("U3")]
        public double U3 { get { return _status.U[2]; } }

        /// <summary>
        /// Multiplies by about 180/π to show the rotation in degrees, so 0.01 in U[3] displays as
        /// about 0.573.
        /// </summary>
        [Category("Response")]
        [DisplayName("U4")]
        [Description("Rotation U4")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSetAttribute(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.None)]
        [Name("U4")]
        public double U4 { get { return _status.U[3]*57.29577636718750; } }             // valori in Gradi

        /// <summary>
        /// Same conversion applied to U[4].
        /// </summary>
        [Category("Response")]
        [DisplayName("U5")]
        [Description("Rotation U5")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSetAttribute(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.None)]
        [Name("U5")]
        public double U5 { get { return _status.U[4] * 57.29577636718750; } }             // valori in Gradi

        /// <summary>
        /// Same conversion applied to U[5].
        /// </summary>
        [Category("Response")]
        [DisplayName("U6")]
        [Description("Rotation U6")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSetAttribute(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.None)]
        [Name("U6")]
        public double U6 { get { return _status.U[5] * 57.29577636718750; } }             // valori in Gradi

        /// <summary>
        /// Each of the three lists is one slot of _interfaces, stored in its own table; setting
        /// replaces that slot's list reference.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.VertexInterfaces1")]
        [IndexDb]
        [SerializeList("Interfaces1",false,false,0,"Interface1",false,false)]
        public List<int> Interfaces1
        {
            get
            {
                return _interfaces[0];
            }
            set
            {
                _interfaces[0] = value;
            }
        }

        /// <summary>
        /// Slot 1 of _interfaces, stored in dbo.VertexInterfaces2.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.VertexInterfaces2")]
        [IndexDb]
        [SerializeList("Interfaces2", false, false, 0, "Interface2", false, false)]
        public List<int> Interfaces2
        {
            get
            {
                return _interfaces[1];
            }
            set
            {
                _interfaces[1] = value;
            }
        }

        /// <summary>
        /// Slot 2 of _interfaces, stored in dbo.VertexInterfaces3.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.VertexInterfaces3")]
        [IndexDb]
        [SerializeList("Interfaces3", false, false, 0, "Interface3", false, false)]
        public List<int> Interfaces3
        {
            get
            {
                return _interfaces[2];
            }
            set
            {
                _interfaces[2] = value;
            }
        }
    }
}
