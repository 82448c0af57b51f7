/*
 * Models a four-node boundary element whose 4x4 grid of interface points (_vInt) holds four side
 * quads and two end faces built from them, and derives spring stiffnesses from that geometry.
 * Per-node data (node keys, normals, thicknesses) lives in four-slot arrays that the property grid
 * and the serializer reach through one-slot wrapper properties, and normals are kept twice: as
 * typed (_normalUser) and unit-length (_normal). The GetNodeBCStiffness overloads first call a
 * matching GetNodeBCProperties overload, which maps two opposite sections out of _vInt, builds a
 * local frame from their centres and fits a quadratic. They then integrate that quadratic's
 * reciprocal over the fraction 0 to 0.5 in closed form. The other stiffness helpers divide an
 * interface area or section constant by the distance from G to the interface. _vInt and G are only
 * read by these methods, so they must be set through VInt, G or the serialized vIntRC and g
 * properties before any stiffness call.
 */
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using EventLoggerAndDebug;
using MatrixManager;
using UtilityLibrary;
using Tipi = UtilityLibrary.Tipi;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using TeltaZo;
using System;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics.Eventing.Reader;

namespace Objects
{
    /// <summary>
    /// Element with a fixed four-node layout: the four-slot arrays are indexed by node 0..3, and
    /// side a runs from node a to node a+1, wrapping 3 to 0. Interfaces and Frames have six slots:
    /// 0..3 for the sides as FindEdge numbers them, and 4..5 for the two end faces.
    /// </summary>
    [Serializable]
    public class NodeBC : ComputationalElement
    {
        #region fields
        /// <summary>
        /// Set from the parent element (or its key and type) in the constructors and copied by
        /// CopyFrom; the grid shows it read-only.
        /// </summary>
        private int _parentKey;
        private ElementTypeEnum _parentTypeElement;
        /// <summary>
        /// The four node keys in ring order, which GetEdge, FindEdge, RiconosciLato and the
        /// interface search in GetNodeBCProperties all depend on. Init replaces this with a fresh
        /// zeroed four-slot array, so it is null after construction only if the NodeKeys setter
        /// assigns null.
        /// </summary>
        private int[] _nodeKeys;
        /// <summary>
        /// The normals used for computation. SetNormal, NormalUser and the NormalnX/Y/Z setters
        /// normalize what they store, but the Normal and Normal1..4 setters and the constructors
        /// store values exactly as given.
        /// </summary>
        Vector3[] _normal = new Vector3[4];
        /// <summary>
        /// Mirrors _normal, but keeps each vector with the components the user typed before
        /// normalization; the NormalnX/Y/Z grid properties read and write this array.
        /// </summary>
        private Vector3[] _normalUser = new Vector3[4];
        /// <summary>
        /// Reference point read by GetG and used as the origin of every distance in the sliding and
        /// torsional stiffness helpers; Init resets it to the zero vector.
        /// </summary>
        private Vector3 _g;
        private int _materialKey;
        Vector3[] _nInt = new Vector3[4];
        /// <summary>
        /// One thickness per node. The ThicknessN properties carry a Positive validation attribute,
        /// but their setters accept any value from code.
        /// </summary>
        float[] _thickness = new float[4];
        double[] _length = new double[4];
        double[] _diago = new double[2];
        double[] _cos = new double[4];
        double[] _sin = new double[4];
        /// <summary>
        /// Sizes _aff and _p and matches the seven response components U1..U7, which read
        /// _status.U[0..6]; GetDimAffTot returns this constant.
        /// </summary>
        private const int dimAffTot = 7;
        /// <summary>
        /// Created in Init with the value Key has at that moment; returned both as the base-typed
        /// state and as Status, and indexed by the U1..U7 getters.
        /// </summary>
        private ElementStates.NodeBCState _status;

        //Spring
        private Spring _diag = null;

        /// <summary>
        /// _vInt[row, corner] holds four corner points for each of four rows. Rows 0..3 are the
        /// side quads matched against interfaces, and end faces 4 and 5 are assembled from corners
        /// of rows 0 and 2. Corners follow the bilinear order (-1,-1), (1,-1), (1,1), (-1,1) that
        /// GetNodeBCProperties interpolates with.
        /// </summary>
        Vector3[,] _vInt = new Vector3[4, 4];
        /// <summary>
        /// Starts as seven null entries, so callers can write by index up to dimAffTot - 1 without
        /// calling Add; the Aff setter may swap in a list of any length.
        /// </summary>
        private List<AfferenceMatrix> _aff = new List<AfferenceMatrix>(Enumerable.Repeat((AfferenceMatrix)null, dimAffTot));
        /// <summary>
        /// Seven doubles, all zero until the P setter or a caller writes into the array.
        /// </summary>
        private double[] _p = new double[dimAffTot];
        /// <summary>
        /// Indexed by the edge numbers FindEdge returns (0..5) and written by
        /// AssignInterfaceAfference; slots never assigned stay 0.
        /// </summary>
        private int[] _interfaces = new int[6];
        /// <summary>
        /// Six slots exposed through Frames and through the serialized frame1..frame6 properties.
        /// </summary>
        private int[] _frames = new int[6];
        /// <summary>
        /// Two texture slots kept out of the property grid.
        /// </summary>
        [Browsable(false)]
        public Texture2D[] Textures = new Texture2D[2];
        #endregion

        #region overrrides
        public override bool isMacroElement
        {
            // Fixed to true for every NodeBC instance.
            get { return true; }
        }

        public override int GetDimAffTot()
        {
            // Returns the constant 7 rather than _aff.Count, so the value stays 7 even after Aff
            // is replaced by a list of another length.
            return NodeBC.dimAffTot;
        }

        [Browsable(false)]
        public override ElementStates.BaseObjectStateDBclass state
        {
            // Hands out _status typed as the base state class; Status returns the same object with
            // its concrete type.
            get { return _status; }
        }

        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            // The base refresh runs only when raisesTheEvent is true and is called without an
            // argument, so the base method uses its own default; passing false makes this override
            // do nothing.
            if (raisesTheEvent)
                base.RefreshAttributeProperty();
        }

        #endregion

        #region properties
        /// <summary>
        /// Saved with the springs table rather than dbo.NodeBC and hidden from the grid; GetSpring
        /// returns the same field, which stays null until this setter is used.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Springs")]
        [Serialize("Diag")]
        public Spring Diag
        {
            get { return _diag; }
            set { _diag = value; }
        }

        /// <summary>
        /// Key of element that has generated this NodeBC
        /// </summary>
        [Category("Parent")]
        [DisplayName("ParentKey")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Description("Key of element that has generated this NodeBC")]
        [SavedToDb("dbo.NodeBC")]
        [Serialize("ParentKey")]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }

        /// <summary>
        /// Type of element that has generated this NodeBC
        /// </summary>
        [Category("Parent")]
        [DisplayName("ParentType")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Description("Type of element that has generated this NodeBC")]
        [SavedToDb("dbo.NodeBC")]
        [Serialize("ParentTypeElement")]
        public ElementTypeEnum ParentTypeElement
        {
            get { return _parentTypeElement; }
            set { _parentTypeElement = value; }
        }

        /// <summary>
        /// Replacing this array changes what NodeKey1..4 and every ring lookup read. The new array
        /// needs at least four entries, because NodeKey4, GetEdge, CopyFrom and the stiffness paths
        /// index up to 3.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.NodeBC")]
        [Name("NodeKeys")]
        public int[] NodeKeys
        {
            get { return _nodeKeys; }
            set { _nodeKeys = value; }
        }

        /// <summary>
        /// NodeKey1..NodeKey4 each expose one slot of _nodeKeys to the grid (read-only there) and
        /// to the serializer; writing through them changes the shared array in place.
        /// </summary>
        [Category("Geometry"), DisplayName("Node1"), ReadOnly(true), Browsable(true)]
        [Style(1, ElementTypeEnum.Node)]
        [Description("Tag identifier of Node 1")]
        [Serialize("NodeKey1")]
        public int NodeKey1
        {
            get { return _nodeKeys[0]; }
            set { _nodeKeys[0] = value; }
        }

        [Category("Geometry"), DisplayName("Node2"), ReadOnly(true), Browsable(true)]
        [Style(2, ElementTypeEnum.Node)]
        [Description("Tag identifier of Node 2")]
        [Serialize("NodeKey2")]
        public int NodeKey2
        {
            get { return _nodeKeys[1]; }
            set { _nodeKeys[1] = value; }
        }

        [Category("Geometry"), DisplayName("Node3"), ReadOnly(true), Browsable(true)]
        [Style(3, ElementTypeEnum.Node)]
        [Description("Tag identifier of Node 3")]
        [Serialize("NodeKey3")]
        public int NodeKey3
        {
            get { return _nodeKeys[2]; }
            set { _nodeKeys[2] = value; }
        }

        [Category("Geometry"), DisplayName("Node4"), ReadOnly(true), Browsable(true)]
        [Style(4, ElementTypeEnum.Node)]
        [Description("Tag identifier of Node 4")]
        [Serialize("NodeKey4")]
        public int NodeKey4
        {
            get { return _nodeKeys[3]; }
            set { _nodeKeys[3] = value; }
        }


        /// <summary>
        /// Assigning shares the caller's array as _normal and then copies its values into
        /// _normalUser. No normalization happens here, unlike SetNormal and NormalUser.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.NodeBC")]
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
        /// Normal1..Normal4 store one slot as given and then recopy all four slots into
        /// _normalUser. Any raw components typed earlier through NormalnX/Y/Z for other nodes are
        /// therefore replaced by their unit versions.
        /// </summary>
        public Vector3 Normal1
        {
            get { return _normal[0]; }
            set
            {
                _normal[0] = value;
                SetNormalUser();
            }
        }
        public Vector3 Normal2
        {
            get { return _normal[1]; }
            set
            {
                _normal[1] = value;
                SetNormalUser();
            }
        }
        public Vector3 Normal3
        {
            get { return _normal[2]; }
            set
            {
                _normal[2] = value;
                SetNormalUser();
            }
        }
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
        /// Normalizes its own copy of the vector (Vector3 is passed by value, so the caller's
        /// vector is untouched) and stores the unit result in both arrays for slot i, which must be
        /// 0..3. Example: (0, 0, 2) is stored as (0, 0, 1) in both _normal and _normalUser.
        /// </summary>
        public void SetNormal(int i, Vector3 normale)
        {
            normale.Normalize();
            _normal[i] = normale;
            _normalUser[i] = _normal[i];
        }

        /// <summary>
        /// Overwrites every _normalUser slot with the current _normal value, which discards raw
        /// user components that differ from the unit vector.
        /// </summary>
        public void SetNormalUser()
        {
            for (int i = 0; i < 4; i++)
                _normalUser[i] = _normal[i];
        }

        /// <summary>
        /// Assigning stores the caller's array itself as _normalUser and then rebuilds each _normal
        /// slot as the normalized copy. _normal is therefore unit length while _normalUser keeps
        /// the raw input; the array needs four entries.
        /// </summary>
        [Browsable(false)]
        public Vector3[] NormalUser
        {
            get { return _normalUser; }
            set
            {
                _normalUser = value;
                for (int i = 0; i < 4; i++)
                    NormalizeNormalInSetMode(i);
            }
        }

        /// <summary>
        /// Copies slot i from _normalUser into _normal and normalizes only the copy, leaving the
        /// user's components as typed. Example: user (3, 4, 0) gives _normal (0.6, 0.8, 0).
        /// </summary>
        private void NormalizeNormalInSetMode(int i)
        {
            _normal[i] = _normalUser[i];
            _normal[i].Normalize();
        }

        /// <summary>
        /// Each NormalnX/Y/Z setter edits one component of the raw user vector and then re-derives
        /// that node's unit normal. Example: setting X=3 and then Y=4 with Z=0 leaves (3, 4, 0)
        /// shown in the grid and (0.6, 0.8, 0) in _normal.
        /// </summary>
        [Category("Advanced"), DisplayName("Normal1X"), ReadOnly(false), Browsable(true)]
        [Style(1, ElementTypeEnum.None)]
        [Description("X-coordinate of normal versor at node 1")]
        public float Normal1X
        {
            get { return _normalUser[0].X; }
            set
            {
                _normalUser[0].X = value;
                NormalizeNormalInSetMode(0);
            }
        }
        [Category("Advanced"), DisplayName("Normal1Y"), ReadOnly(false), Browsable(true)]
        [Style(1, ElementTypeEnum.None)]
        [Description("Y-coordinate of normal versor at node 1")]
        public float Normal1Y
        {
            get { return _normalUser[0].Y; }
            set
            {
                _normalUser[0].Y = value;
                NormalizeNormalInSetMode(0);
            }
        }
        [Category("Advanced"), DisplayName("Normal1Z"), ReadOnly(false), Browsable(true)]

        [Style(1, ElementTypeEnum.None)]
        [Description("Z-coordinate of normal versor at node 1")]
        public float Normal1Z
        {
            get { return _normalUser[0].Z; }
            set
            {
                _normalUser[0].Z = value;
                NormalizeNormalInSetMode(0);
            }
        }

        [Category("Advanced"), DisplayName("Normal2X"), ReadOnly(false), Browsable(true)]
        [Style(2, ElementTypeEnum.None)]
        [Description("X-coordinate of normal versor at node 2")]
        public float Normal2X
        {
            get { return _normalUser[1].X; }
            set
            {
                _normalUser[1].X = value;
                NormalizeNormalInSetMode(1);
            }
        }
        [Category("Advanced"), DisplayName("Normal2Y"), ReadOnly(false), Browsable(true)]
        [Style(2, ElementTypeEnum.None)]
        [Description("Y-coordinate of normal versor at node 2")]
        public float Normal2Y
        {
            get { return _normalUser[1].Y; }
            set
            {
                _normalUser[1].Y = value;
                NormalizeNormalInSetMode(1);
            }
        }

        [Category("Advanced"), DisplayName("Normal2Z"), ReadOnly(false), Browsable(true)]
        [Style(2, ElementTypeEnum.None)]
        [Description("Z-coordinate of normal versor at node 2")]
        public float Normal2Z
        {
            get { return _normalUser[1].Z; }
            set
            {
                _normalUser[1].Z = value;
                NormalizeNormalInSetMode(1);
            }
        }

        [Category("Advanced"), DisplayName("Normal3X"), ReadOnly(false), Browsable(true)]
        [Style(3, ElementTypeEnum.None)]
        [Description("X-coordinate of normal versor at node 3")]
        public float Normal3X
        {
            get { return _normalUser[2].X; }
            set
            {
                _normalUser[2].X = value;
                NormalizeNormalInSetMode(2);
            }
        }
        [Category("Advanced"), DisplayName("Normal3Y"), ReadOnly(false), Browsable(true)]
        [Style(3, ElementTypeEnum.None)]
        [Description("Y-coordinate of normal versor at node 3")]
        public float Normal3Y
        {
            get { return _normalUser[2].Y; }
            set
            {
                _normalUser[2].Y = value;
                NormalizeNormalInSetMode(2);
            }
        }

        [Category("Advanced"), DisplayName("Normal3Z"), ReadOnly(false), Browsable(true)]
        [Style(3, ElementTypeEnum.None)]
        [Description("Z-coordinate of normal versor at node 3")]
        public float Normal3Z
        {
            get { return _normalUser[2].Z; }
            set
            {
                _normalUser[2].Z = value;
                NormalizeNormalInSetMode(2);
            }
        }
        [Category("Advanced"), DisplayName("Normal4X"), ReadOnly(false), Browsable(true)]
        [Style(4, ElementTypeEnum.None)]
        [Description("X-coordinate of normal versor at node 43")]
        public float Normal4X
        {
            get { return _normalUser[3].X; }
            set
            {
                _normalUser[3].X = value;
                NormalizeNormalInSetMode(3);
            }
        }
        [Category("Advanced"), DisplayName("Normal4Y"), ReadOnly(false), Browsable(true)]
        [Style(4, ElementTypeEnum.None)]
        [Description("Y-coordinate of normal versor at node 4")]
        public float Normal4Y
        {
            get { return _normalUser[3].Y; }
            set
            {
                _normalUser[3].Y = value;
                NormalizeNormalInSetMode(3);
            }
        }
        [Category("Advanced"), DisplayName("Normal4Z"), ReadOnly(false), Browsable(true)]
        [Style(4, ElementTypeEnum.None)]
        [Description("Z-coordinate of normal versor at node 4")]
        public float Normal4Z
        {
            get { return _normalUser[3].Z; }
            set
            {
                _normalUser[3].Z = value;
                NormalizeNormalInSetMode(3);
            }
        }

        /// <summary>
        /// Replacing the array changes what Thickness1..4 read. The constructors and CopyFrom write
        /// indices 0..3, so a replacement needs four entries.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.NodeBC")]
        [Name("Thickness")]
        public float[] Thickness
        {
            get { return _thickness; }
            set { _thickness = value; }
        }

        [Category("Geometry"), DisplayName("Thickness1"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Description("Thickness at node 1")]
        [Serialize("Thickness1")]
        public float Thickness1
        {
            get { return _thickness[0]; }
            set { _thickness[0] = value; }
        }

        [Category("Geometry"), DisplayName("Thickness2"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Description("Thickness at node 2")]
        [Serialize("Thickness2")]
        public float Thickness2
        {
            get { return _thickness[1]; }
            set { _thickness[1] = value; }
        }

        [Category("Geometry"), DisplayName("Thickness3"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Description("Thickness at node 3")]
        [Serialize("Thickness3")]
        public float Thickness3
        {
            get { return _thickness[2]; }
            set { _thickness[2] = value; }
        }

        [Category("Geometry"), DisplayName("Thickness4"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Description("Thickness at node 4")]
        [Serialize("Thickness4")]
        public float Thickness4
        {
            get { return _thickness[3]; }
            set { _thickness[3] = value; }
        }

        /// <summary>
        /// Length, Diago, Cos and Sin only hold values assigned through their setters, for example
        /// when loading from the database or the serializer. Their grid entries are read-only, but
        /// the setters are public.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.NodeBC")]
        [Name("Length")]
        public double[] Length
        {
            get { return _length; }
            set { _length = value; }
        }

        [Category("Advanced"), DisplayName("Length1"), ReadOnly(true), Browsable(true)]
        [Serialize("Length1")]
        [Description("Length of side 1")]
        public double Length1
        {
            get { return _length[0]; }
            set { _length[0] = value; }
        }

        [Category("Advanced"), DisplayName("Length2"), ReadOnly(true), Browsable(true)]
        [Serialize("Length2")]
        [Description("Length of side 2")]
        public double Length2
        {
            get { return _length[1]; }
            set { _length[1] = value; }
        }

        [Category("Advanced"), DisplayName("Length3"), ReadOnly(true), Browsable(true)]
        [Serialize("Length3")]
        [Description("Length of side 3")]
        public double Length3
        {
            get { return _length[2]; }
            set { _length[2] = value; }
        }

        [Category("Advanced"), DisplayName("Length4"), ReadOnly(true), Browsable(true)]
        [Serialize("Length4")]
        [Description("Length of side 4")]
        public double Length4
        {
            get { return _length[3]; }
            set { _length[3] = value; }
        }
        
        [Browsable(false)]
        [SavedToDb("dbo.NodeBC")]
        [Name("Diago")]
        public double[] Diago
        {
            get { return _diago; }
            set { _diago = value; }
        }

        [Category("Advanced"), DisplayName("Diago1"), ReadOnly(true), Browsable(true)]
        [Serialize("Diago1")]
        [Description("Length of diagonal 1")]
        public double Diago1
        {
            get { return _diago[0]; }
            set { _diago[0] = value; }
        }

        [Category("Advanced"), DisplayName("Diago2"), ReadOnly(true), Browsable(true)]
        [Serialize("Diago2")]
        [Description("Length of diagonal 2")]
        public double Diago2
        {
            get { return _diago[1]; }
            set { _diago[1] = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.NodeBC")]
        [Name("Cos")]
        public double[] Cos
        {
            get { return _cos; }
            set { _cos = value; }
        }

        [Category("Advanced"), DisplayName("Cos1"), ReadOnly(true), Browsable(true)]
        [Serialize("Cos1")]
        [Description("Cosine of the angle at node 1")]
        public double Cos1
        {
            get { return _cos[0]; }
            set { _cos[0] = value; }
        }

        [Category("Advanced"), DisplayName("Cos2"), ReadOnly(true), Browsable(true)]
        [Serialize("Cos2")]
        [Description("Cosine of the angle at node 2")]
        public double Cos2
        {
            get { return _cos[1]; }
            set { _cos[1] = value; }
        }

        [Category("Advanced"), DisplayName("Cos3"), ReadOnly(true), Browsable(true)]
        [Serialize("Cos3")]
        [Description("Cosine of the angle at node 3")]
        public double Cos3
        {
            get { return _cos[2]; }
            set { _cos[2] = value; }
        }

        [Category("Advanced"), DisplayName("Cos4"), ReadOnly(true), Browsable(true)]
        [Serialize("Cos4")]
        [Description("Cosine of the angle at node 4")]
        public double Cos4
        {
            get { return _cos[3]; }
            set { _cos[3] = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.NodeBC")]
        [Name("Sin")]
        public double[] Sin
        {
            get { return _sin; }
            set { _sin = value; }
        }

        [Category("Advanced"), DisplayName("Sin1"), ReadOnly(true), Browsable(true)]
        [Serialize("Sin1")]
        [Description("Sine of the angle at node 1")]
        public double Sin1
        {
            get { return _sin[0]; }
            set { _sin[0] = value; }
        }

        [Category("Advanced"), DisplayName("Sin2"), ReadOnly(true), Browsable(true)]
        [Serialize("Sin2")]
        [Description("Sine of the angle at node 2")]
        public double Sin2
        {
            get { return _sin[1]; }
            set { _sin[1] = value; }
        }

        [Category("Advanced"), DisplayName("Sin3"), ReadOnly(true), Browsable(true)]
        [Serialize("Sin3")]
        [Description("Sine of the angle at node 3")]
        public double Sin3
        {
            get { return _sin[2]; }
            set { _sin[2] = value; }
        }

        [Category("Advanced"), DisplayName("Sin4"), ReadOnly(true), Browsable(true)]
        [Serialize("Sin4")]
        [Description("Sine of the angle at node 4")]
        public double Sin4
        {
            get { return _sin[3]; }
            set { _sin[3] = value; }
        }

        /// <summary>
        /// Replacing Status also changes what state and U1..U7 return; a null value makes every U
        /// getter throw NullReferenceException.
        /// </summary>
        [Browsable(false)]
        public ElementStates.NodeBCState Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Overrides the base VInt, so code working with the base type sees this same 4x4 array.
        /// Replacing it changes the geometry that every stiffness path and FindEdge read.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.NodeBC")]
        [Name("VInt")]
        public override Vector3[,] VInt
        {
            get { return _vInt; }
            set { _vInt = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.NodeBC")]
        [Name("NInt")]
        public Vector3[] NInt
        {
            get { return _nInt; }
            set { _nInt = value; }
        }

        /// <summary>
        /// Despite its description, G is used here as a point: the sliding and torsional helpers
        /// measure distances from it, and GetG returns it.
        /// </summary>
        [Category("Advanced"), DisplayName("G"), ReadOnly(true), Browsable(true)]
        [Description("Barycentric coordinates")]
        [SavedToDb("dbo.NodeBC")]
        [Name("G")]
        public Vector3 G
        {
            get { return _g; }
            set { _g = value; }
        }

        [Category("Material"), DisplayName("Material"), ReadOnly(false), Browsable(true)]
        [Template(PurposeTypeEnum.MasonryMaterial, false)]
        [Description("Material applied")]
        [SavedToDb("dbo.NodeBC")]
        [Serialize("MaterialKey")]
        public int MaterialKey
        {
            // Returned unchanged by GetMaterialKey; the constructors and CopyFrom set it.
            get { return _materialKey; }
            set { _materialKey = value; }
        }

        [Browsable(false)]
        public double[] P
        {
            get { return _p; }
            set { _p = value; }
        }

        /// <summary>
        /// Passes typeof(NodeBC) and no instance, so the toggle is keyed by type and property name
        /// and covers all seven response entries U1..U7. They are declared hidden by default.
        /// </summary>
        public static void SetResponseBrowsableAttribute(bool browsable)
        {
            SetBrowsableAttribute(typeof(NodeBC), "U1", browsable);
            SetBrowsableAttribute(typeof(NodeBC), "U2", browsable);
            SetBrowsableAttribute(typeof(NodeBC), "U3", browsable);
            SetBrowsableAttribute(typeof(NodeBC), "U4", browsable);
            SetBrowsableAttribute(typeof(NodeBC), "U5", browsable);
            SetBrowsableAttribute(typeof(NodeBC), "U6", browsable);
            SetBrowsableAttribute(typeof(NodeBC), "U7", browsable);
        }

        [Category("Response"), DisplayName("U1"), ReadOnly(true), Browsable(false)]
        [Description("Displacement U1")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        public double U1
        {
            // U1..U3 return _status.U[0..2] unchanged as lengths; each getter throws if U has
            // fewer entries than its index requires.
            get { return _status.U[0]; }
        }

        [Category("Response"), DisplayName("U2"), ReadOnly(true), Browsable(false)]
        [Description("Displacement U2")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]

        public double U2
        {
            get { return _status.U[1]; }
        }

        [Category("Response"), DisplayName("U3"), ReadOnly(true), Browsable(false)]
        [Description("Displacement U3")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        public double U3
        {
            get { return _status.U[2]; }
        }

        [Category("Response"), DisplayName("U4"), ReadOnly(true), Browsable(false)]
        [Description("Rotation U4")]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.None)]
        public double U4
        {
            get { return _status.U[3] * MathHelper.ToDegrees(1); }
        }

        [Category("Response"), DisplayName("U5"), ReadOnly(true), Browsable(false)]
        [Description("Rotation U5")]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.None)]
        public double U5
        {
            // U4 to U7 are all converted from radians to degrees, the base unit of Angle.
            get { return _status.U[4] * MathHelper.ToDegrees(1); }
        }

        [Category("Response"), DisplayName("U6"), ReadOnly(true), Browsable(false)]
        [Description("Rotation U6")]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.None)]
        public double U6
        {
            get { return _status.U[5] * MathHelper.ToDegrees(1); }
        }
        [Category("Response"), DisplayName("U7"), ReadOnly(true), Browsable(false)]
        [Description("Rotation U7")]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.None)]
        public double U7
        {
            get { return _status.U[6] * MathHelper.ToDegrees(1); }
        }

        /// <summary>
        /// Filled by AssignInterfaceAfference using the edge numbers from FindEdge. A replacement
        /// array needs six entries, because interface1..interface6 index up to 5.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.NodeBC")]
        [Name("Interfaces")]
        public int[] Interfaces
        {
            get { return _interfaces; }
            set { _interfaces = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.NodeBC")]
        [Name("Frames")]
        public int[] Frames
        {
            get { return _frames; }
            set { _frames = value; }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public NodeBC()
        {
            // Leaves every node key at 0 and every normal at the zero vector, so GetVert, GetEdge
            // and the normal properties see zeros until values are assigned.
            Init();
        }

        public NodeBC(Element parent, int materialKey, int chiave1, int chiave2, int chiave3, int chiave4,
            Vector3 normale1, Vector3 normale2, Vector3 normale3, Vector3 normale4, float thickness1, float thickness2, float thickness3, float thickness4)
        {
            // Copies key, type and layer from parent, so a null parent throws
            // NullReferenceException. chiave1..4 fill node slots 0..3 in ring order, and the
            // normals are stored without normalization.
            Init();
            _parentKey = parent.Key;
            _parentTypeElement = parent.TypeElem;
            _nodeKeys[0] = chiave1;
            _nodeKeys[1] = chiave2;
            _nodeKeys[2] = chiave3;
            _nodeKeys[3] = chiave4;
            _normal[0] = normale1;
            _normal[1] = normale2;
            _normal[2] = normale3;
            _normal[3] = normale4;
            _thickness[0] = thickness1;
            _thickness[1] = thickness2;
            _thickness[2] = thickness3;
            _thickness[3] = thickness4;
            _materialKey = materialKey;
            LayerKey = parent.LayerKey;
            for (int i = 0; i < 4; i++)
                _normalUser[i] = _normal[i];
        }

        public NodeBC(int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int chiave1, int chiave2, int chiave3, int chiave4,
            Vector3 normale1, Vector3 normale2, Vector3 normale3, Vector3 normale4, float thickness1, float thickness2, float thickness3, float thickness4)
        {
            // Same as the parent-based constructor, but the parent's key and type are passed in
            // directly and keyGroup becomes LayerKey.
            Init();
            _parentKey = parentKey;
            _parentTypeElement = parentTypeElem;
            _nodeKeys[0] = chiave1;
            _nodeKeys[1] = chiave2;
            _nodeKeys[2] = chiave3;
            _nodeKeys[3] = chiave4;
            _normal[0] = normale1;
            _normal[1] = normale2;
            _normal[2] = normale3;
            _normal[3] = normale4;
            _thickness[0] = thickness1;
            _thickness[1] = thickness2;
            _thickness[2] = thickness3;
            _thickness[3] = thickness4;
            _materialKey = materialKey;
            LayerKey = keyGroup;
            for (int i = 0; i < 4; i++)
                _normalUser[i] = _normal[i];
        }

        public NodeBC(int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int[] nodeKeys, Vector3[] normals, float[] thickness)
        {
            // Array form: nodeKeys, normals and thickness must each have at least four entries
            // because the loop reads indices 0..3; extra entries are ignored and normals are not
            // normalized.
            Init();
            _parentKey = parentKey;
            _parentTypeElement = parentTypeElem;
            _materialKey = materialKey;
            LayerKey = keyGroup;

            for (int i = 0; i < 4; i++)
            {
                _nodeKeys[i] = nodeKeys[i];
                _normal[i] = normals[i];
                _normalUser[i] = normals[i];
                _thickness[i] = thickness[i];
            }
        }

        public NodeBC(Element parent, int materialKey, int[] nodeKeys, Vector3[] normals, float[] thickness)
        {
            // Same array contract as the keyed array constructor, with parent key, type and layer
            // taken from parent.
            Init();
            _parentKey = parent.Key;
            _parentTypeElement = parent.TypeElem;
            _materialKey = materialKey;
            LayerKey = parent.LayerKey;

            for (int i = 0; i < 4; i++)
            {
                _nodeKeys[i] = nodeKeys[i];
                _normal[i] = normals[i];
                _normalUser[i] = normals[i];
                _thickness[i] = thickness[i];
            }
        }

        /// <summary>
        /// Every constructor calls this first. It sets TypeElem and a new ReferenceSystem, creates
        /// fresh _nodeKeys and _normal arrays, zeroes G and builds the state. _normalUser,
        /// _thickness and the remaining arrays keep their field initializers.
        /// </summary>
        private void Init()
        {
            base.ReferenceSystem = new ReferenceSystem();
            _nodeKeys = new int[4];
            _normal = new Vector3[4];
            TypeElem = ElementTypeEnum.NodeBC;

            // The state receives Key as it stands when Init runs; none of these constructors
            // assigns Key afterwards.
            _status = new ElementStates.NodeBCState(Key);
            _g = new Vector3();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Copies node keys, thicknesses and both normal arrays for as many slots as q.NodeKeys
        /// has, so this instance's arrays must be at least that long. It then copies parent,
        /// material and layer. _vInt, G, lengths, angles, interfaces, frames and the spring are not
        /// copied.
        /// </summary>
        public void CopyFrom(NodeBC q)
        {
            for (int a = 0; a < q.NodeKeys.Length; a++)
            {
                _nodeKeys[a] = q.NodeKeys[a];
                _thickness[a] = q.Thickness[a];
                _normal[a] = q.Normal[a];
                _normalUser[a] = q.NormalUser[a];
            }
            _parentKey = q.ParentKey;
            _parentTypeElement = q.ParentTypeElement;
            _materialKey = q.MaterialKey;
            LayerKey = q.LayerKey;
        }

        /// <summary>
        /// Returns the 1-based side whose end nodes are n1 and n2 in either order: 1 for slots 0-1,
        /// 2 for 1-2, 3 for 2-3, 4 for 3-0. Diagonal pairs and unknown keys give 0. FindEdge and
        /// Interfaces number the same sides 0..3. Example: with keys {10, 20, 30, 40}, GetEdge(40,
        /// 10) returns 4.
        /// </summary>
        public int GetEdge(int n1, int n2)
        {
            if ((n1 == NodeKeys[0] && n2 == NodeKeys[1]) || (n1 == NodeKeys[1] && n2 == NodeKeys[0]))
                return 1;
            if ((n1 == NodeKeys[1] && n2 == NodeKeys[2]) || (n1 == NodeKeys[2] && n2 == NodeKeys[1]))
                return 2;
            if ((n1 == NodeKeys[2] && n2 == NodeKeys[3]) || (n1 == NodeKeys[3] && n2 == NodeKeys[2]))
                return 3;
            if ((n1 == NodeKeys[3] && n2 == NodeKeys[0]) || (n1 == NodeKeys[0] && n2 == NodeKeys[3]))
                return 4;
            return 0;
        }

        /// <summary>
        /// Returns the 1-based slot of n, or 0 when absent. With duplicated keys the first slot
        /// wins, which gives the same result as RiconosciVertice.
        /// </summary>
        public int GetVert(int n)
        {
            for (int i = 0; i < 4; i++)
                if (n == NodeKeys[i])
                    return i + 1;
            return 0;
        }

        /// <summary>
        /// Serialized as a list named AfferenceMatrices. The getter returns the live list, so edits
        /// made by callers change this element.
        /// </summary>
        [SerializeList("AfferenceMatrices", false, false, 0, "AfferenceMatrix")]
        public override List<AfferenceMatrix> Aff
        {
            get { return _aff; }
            set { _aff = value; }
        }

        public override int GetMaterialKey()
        {
            return _materialKey;
        }

        /// <summary>
        /// Returns the live _nodeKeys array rather than a copy, so writing into the result changes
        /// this element's nodes.
        /// </summary>
        public override int[] GetNodeKeysList()
        {
            return NodeKeys;
        }

        public override Vector3 GetG()
        {
            return G;
        }

        public override Spring GetSpring()
        {
            return _diag;
        }

        /// <summary>
        /// Calcola la rigidezza del collegamento (sliding).
        /// </summary>
        /// <param name="Area">Output (solo output)</param>
        public double GetNodeBCStiffness(ReferenceSystem ReferenceSystem, int n1Key, int n2Key, Vector3 n1, Vector3 n2, int idxSpring, int idxRow, int nSpring, int nRow, double E, ref double Area, ref double lp)
        {
            #region Variabili
            // Area and lp are set to 0 first, so the caller sees zeros if GetNodeBCProperties
            // throws partway. Coeff receives the quadratic coefficients, and bh is only a scratch
            // array here.
            int l1, l2, s, r;
            double[] Coeff = { 0, 0, 0 }, bh = { 0, 0, 0, 0 };
            Vector3 normal = new Vector3();
            lp = 0;
            Area = 0;
            #endregion

            #region Calcolo indici in VInt da usare
            // 1-based vertex numbers of the two keys; a key not in NodeKeys gives 0.
            l1 = RiconosciVertice(n1Key);
            l2 = RiconosciVertice(n2Key);

            // Turns the side between vertices l1 and l2 into s, that side's number, and r, the
            // opposite side: vertices 1-2 give s=1 and r=3, 2-3 give 2 and 4, 3-4 give 3 and 1,
            // and 4-1 give 4 and 2. Each case tests only one neighbour, so any other l2, including
            // the diagonal vertex, falls into its else branch.
            s = 0; r = 0;
            switch (l1)
            {
                case 1:
                    if (l2 == 2)
                    {
                        s = 1;
                        r = 3;
                    }
                    else
                    {
                        s = 4;
                        r = 2;
                    }
                    break;

                case 2:
                    if (l2 == 1)
                    {
                        s = 1;
                        r = 3;
                    }
                    else
                    {
                        s = 2;
                        r = 4;
                    }
                    break;

                case 3:
                    if (l2 == 2)
                    {
                        s = 2;
                        r = 4;
                    }
                    else
                    {
                        s = 3;
                        r = 1;
                    }
                    break;

                case 4:
                    if (l2 == 1)
                    {
                        s = 4;
                        r = 2;
                    }
                    else
                    {
                        s = 3;
                        r = 1;
                    }
                    break;

                // With an unknown first key, s and r stay 0, and the VInt[r - 1, ...] reads in
                // GetNodeBCProperties then throw IndexOutOfRangeException.
                default:
                    break;
            }
            #endregion

            // s goes into the parameter named r and r into the one named s. Row s-1 of _vInt
            // therefore supplies G1 and the section where the fraction starts, and row r-1
            // supplies G2. check is false, so bh is left at zeros.
            GetNodeBCProperties(idxSpring, idxRow, nSpring, nRow, s, r, _vInt, ref lp, ref normal, ref Coeff, ref Area, ref bh, false);

            #region Integrazione della funzione f(s^2)=(As^2+Bs+C)^-1
            // Closed-form value of the integral from 0 to Estremo = 0.5 of 1/(A x^2 + B x + C),
            // with A, B and C taken from Coeff[0..2]. The formula is chosen by the size of A and
            // the sign of the discriminant D = B^2 - 4AC.
            double integral, Estremo = 0.5;
            // A at or below 1e-5, negative A included, is treated as zero. If B is also near zero
            // the integrand is the constant 1/C, giving 0.5/C (C=2 gives 0.25), and C=0 there
            // divides by zero. Otherwise the linear case gives (ln|0.5 + C/B| - ln|C/B|) / B.
            if (Coeff[0] <= 0.00001)
            {
                if (Math.Abs(Coeff[1]) <= 0.00001)
                    integral = Estremo / Coeff[2];
                else
                    integral = (Math.Log(Math.Abs(Estremo + Coeff[2] / Coeff[1])) - Math.Log(Math.Abs(Coeff[2] / Coeff[1]))) / Coeff[1];
            }
            else
            {
                // With D > 0 the quadratic has real roots x1 and x2 = (-B ± sqrt(D)) / (2A). The
                // result is ln|(0.5 - x1) / (0.5 - x2)| minus ln|x1 / x2|, all divided by sqrt(D).
                if ((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]) > 0)
                    integral = (Math.Log(Math.Abs((Estremo - (-Coeff[1] + Math.Pow((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5)) / (2 * Coeff[0])) / (Estremo - (-Coeff[1] - Math.Pow((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5)) / (2 * Coeff[0])))) - Math.Log(Math.Abs(-(-Coeff[1] + Math.Pow((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5)) / (2 * Coeff[0]) / (-(-Coeff[1] - Math.Pow((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5)) / (2 * Coeff[0]))))) / Math.Pow((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5);
                else
                {
                    // With D < 0 the arctangent form 2(atan((A + B) / sqrt(-D)) - atan(B /
                    // sqrt(-D))) / sqrt(-D) is used, where 2A times 0.5 reduces to A. D exactly 0
                    // falls to the else branch, -(1/(0.5 + B/(2A)) - 2A/B) / A, which divides by
                    // B.
                    if ((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]) < 0)
                        integral = 2 * (Math.Atan((2 * Coeff[0] * Estremo + Coeff[1]) / Math.Pow(-(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5)) - Math.Atan((Coeff[1]) / Math.Pow(-(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5))) / Math.Pow(-(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5);
                    else
                        integral = -(1 / (Estremo + Coeff[1] / (2 * Coeff[0])) - 2 * Coeff[0] / Coeff[1]) / Coeff[0];
                }
            }

            // Multiplying by lp converts the integral over the unit fraction into one over the
            // centre-to-centre distance. Example: A=B=0, C=2 and lp=0.4 give 0.25 scaled to 0.1,
            // so with E=1000 the return value is 10000 times the dot product.
            integral = lp * integral;
            #endregion
            // The stiffness is scaled by how well the centre-line direction (c from
            // GetNodeBCProperties) lines up with the given e2 axis. Taking the absolute value
            // makes reversed directions give the same result, and a perpendicular direction gives
            // 0.
            return Math.Abs((E / integral) * Microsoft.Xna.Framework.Vector3.Dot(normal, ReferenceSystem.e2));
        }

        /// <summary>
        /// Interface-based variant. The two sections are the fiber footprint punti_fibra and its
        /// image on the opposite face, both found by the second GetNodeBCProperties overload, which
        /// also reorders punti_fibra in place. The same closed-form integral follows, and Area is
        /// then replaced by the smaller end value of the quadratic.
        /// </summary>
        public double GetNodeBCStiffness(ref Interface Interface, Vector3[] punti_fibra, double E, ref double Area, ref double lp)
        {
            double[] Coeff = { 0, 0, 0 }, bh = { 0, 0, 0, 0 };
            Vector3 normal = new Vector3();
            lp = 0;
            Area = 0;
            // check is false, so bh is not filled. Interface is passed by ref, but the callee only
            // reads its NodeKeys and VInt3D.
            GetNodeBCProperties(punti_fibra, ref Interface, _vInt, ref lp, ref normal, ref Coeff, ref Area, ref bh, false);

            #region Integrazione della funzione f(s^2)=(As^2+Bs+C)^-1
            // Same closed-form cases as the grid-based overload; a change to either copy must be
            // made in both to keep the two stiffness paths consistent.
            double integral, Estremo = 0.5;
            if (Coeff[0] <= 0.00001)
            {
                if (Math.Abs(Coeff[1]) <= 0.00001)
                    integral = Estremo / Coeff[2];
                else
                    integral = (Math.Log(Math.Abs(Estremo + Coeff[2] / Coeff[1])) - Math.Log(Math.Abs(Coeff[2] / Coeff[1]))) / Coeff[1];
            }
            else
            {
                if ((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]) > 0)
                    integral = (Math.Log(Math.Abs((Estremo - (-Coeff[1] + Math.Pow((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5)) / (2 * Coeff[0])) / (Estremo - (-Coeff[1] - Math.Pow((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5)) / (2 * Coeff[0])))) - Math.Log(Math.Abs(-(-Coeff[1] + Math.Pow((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5)) / (2 * Coeff[0]) / (-(-Coeff[1] - Math.Pow((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5)) / (2 * Coeff[0]))))) / Math.Pow((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5);
                else
                {
                    if ((Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]) < 0)
                        integral = 2 * (Math.Atan((2 * Coeff[0] * Estremo + Coeff[1]) / Math.Pow(-(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5)) - Math.Atan((Coeff[1]) / Math.Pow(-(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5))) / Math.Pow(-(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5);
                    else
                        integral = -(1 / (Estremo + Coeff[1] / (2 * Coeff[0])) - 2 * Coeff[0] / Coeff[1]) / Coeff[0];
                }
            }

            integral = lp * integral;

            // Area becomes the smaller absolute value of the quadratic at the two limits, x = 0.5
            // (A/4 + B/2 + C) and x = 0 (C), replacing the area GetNodeBCProperties set. Example:
            // A=0, B=-1 and C=2 give min(1.5, 2) = 1.5.
            Area = Math.Min(Math.Abs(Coeff[0] * Math.Pow(Estremo, 2) + Coeff[1] * Estremo + Coeff[2]), Math.Abs(Coeff[2]));
            #endregion

            // Same direction factor as the other overload, but measured against the interface's
            // own reference system instead of one passed in.
            return Math.Abs((E / integral) * Microsoft.Xna.Framework.Vector3.Dot(normal, Interface.ReferenceSystem.e2));
        }

        /// <summary>
        /// Builds the two sections for spring cell (idxSpring, idxRow) of an nSpring x nRow grid.
        /// The cell's corners and centre are mapped bilinearly onto rows r-1 and s-1 of VInt, a
        /// frame is built from the two centres, and corners are projected onto planes through each
        /// centre perpendicular to the centre line. Outputs are lp, c, Coeff, Area and, if check is
        /// true, bh; r and s must be 1..4.
        /// </summary>
        public void GetNodeBCProperties(int idxSpring, int idxRow, int nSpring, int nRow, int r, int s, Vector3[,] VInt, ref double lp, ref Vector3 c, ref double[] Coeff, ref double Area, ref double[] bh, bool check)
        {
            double[] sr = { 0.0, 0.0, 0.0, 0.0 };
            double[] tr = { 0.0, 0.0, 0.0, 0.0 };
            // g1L_r and g1L_s are the cell corners on the two rows in world space; g1_r and g2_r
            // are the same corners in the local frame; g2L_r and g2L_s are the projected corners
            // on the planes through G1 and G2.
            Vector3[] g2L_r = { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            Vector3[] g2L_s = { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            Vector3[] g1L_r = { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            Vector3[] g1L_s = { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            Vector3[] g1_r = { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            Vector3[] g2_r = { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            Vector3 G1 = new Vector3(), G2 = new Vector3(), L = new Vector3(), Z = new Vector3();
            double le, lpm, beta1, alfa1;

            // The spring grid maps onto the intrinsic square [-1, 1] x [-1, 1]. sr uses idxSpring
            // over nSpring and tr uses idxRow over nRow.
            // Example: idxSpring=0 with nSpring=2 gives sr from -1 to 0.
            sr[0] = 2.0 * idxSpring / nSpring - 1;	tr[0] = 2.0 * idxRow / nRow - 1;
            // Corners 0..3 of the cell run (low, low), (high, low), (high, high), (low, high), the
            // same order as VInt's corners. Example: idxSpring=0, nSpring=2, idxRow=1 and nRow=2
            // put corner 2 at (0, 1).
            sr[1] = 2.0 * (idxSpring + 1) / nSpring - 1; tr[1] = 2.0 * idxRow / nRow - 1;
            sr[2] = 2.0 * (idxSpring + 1) / nSpring - 1; tr[2] = 2.0 * (idxRow + 1) / nRow - 1;
            sr[3] = 2.0 * idxSpring / nSpring - 1;	tr[3] = 2.0 * (idxRow + 1) / nRow - 1;

            double s2, t2;
            // s2 and t2 are the cell centres, and they use the same pairing as sr and tr
            // (idxSpring over nSpring). Example: nSpring=2 and idxSpring=0 give s2 = -0.5.
            s2 = -1 + 2.0 / nSpring * idxSpring + 1.0 / nSpring;	t2 = -1 + 2.0 / nRow * idxRow + 1.0 / nRow;

            // Bilinear weights (1 ∓ s)(1 ∓ t)/4 over corners 0..3 of row r-1 always sum to 1. At
            // (sr, tr) = (-1, -1) they are 1, 0, 0, 0, so the point is VInt[r - 1, 0].
            for (int l = 0; l < 4; l++) { g1L_r[l] = VInt[r - 1, 0] * (1 - (float)sr[l]) * (1 - (float)tr[l]) / 4 + VInt[r - 1, 1] * (1 + (float)sr[l]) * (1 - (float)tr[l]) / 4 + VInt[r - 1, 2] * (1 + (float)sr[l]) * (1 + (float)tr[l]) / 4 + VInt[r - 1, 3] * (1 - (float)sr[l]) * (1 + (float)tr[l]) / 4; }
            // G1 is the same interpolation evaluated at the cell centre (s2, t2).
            G1 = VInt[r - 1, 0] * (1 - (float)s2) * (1 - (float)t2) / 4 + VInt[r - 1, 1] * (1 + (float)s2) * (1 - (float)t2) / 4 + VInt[r - 1, 2] * (1 + (float)s2) * (1 + (float)t2) / 4 + VInt[r - 1, 3] * (1 - (float)s2) * (1 + (float)t2) / 4;

            // g1L_s and G2 repeat the interpolation on row s-1, so both rows are sampled at the
            // same cell of the intrinsic square.
            for (int l = 0; l < 4; l++) { g1L_s[l] = VInt[s - 1, 0] * (1 - (float)sr[l]) * (1 - (float)tr[l]) / 4 + VInt[s - 1, 1] * (1 + (float)sr[l]) * (1 - (float)tr[l]) / 4 + VInt[s - 1, 2] * (1 + (float)sr[l]) * (1 + (float)tr[l]) / 4 + VInt[s - 1, 3] * (1 - (float)sr[l]) * (1 + (float)tr[l]) / 4; }
            G2 = VInt[s - 1, 0] * (1 - (float)s2) * (1 - (float)t2) / 4 + VInt[s - 1, 1] * (1 + (float)s2) * (1 - (float)t2) / 4 + VInt[s - 1, 2] * (1 + (float)s2) * (1 + (float)t2) / 4 + VInt[s - 1, 3] * (1 - (float)s2) * (1 + (float)t2) / 4;

            // lp is the distance between the two centres and c the unit vector from G1 to G2;
            // coincident centres make lp zero and c NaN.
            lp = Microsoft.Xna.Framework.Vector3.Distance(G1, G2);
            c = (G2 - G1) / (float)(lp);

            // Z is the part of corner 0 relative to G1 that is perpendicular to c, divided by le,
            // the full distance from G1 to that corner. L = Z × c completes the right-handed frame
            // (L, Z, c).
            le = Microsoft.Xna.Framework.Vector3.Distance(g1L_r[0], G1);
            lpm = Microsoft.Xna.Framework.Vector3.Dot(g1L_r[0] - G1, c);
            Z = (g1L_r[0] - G1 - (float)lpm * c) / (float)le;
            L = Microsoft.Xna.Framework.Vector3.Cross(Z, c);

            // Corners of both rows in (L, Z, c) coordinates relative to G1, so each Z component is
            // the position along the centre line.
            for (int l = 00; l < 4; l++) { g1_r[l].X = Microsoft.Xna.Framework.Vector3.Dot(L, g1L_r[l] - G1); g1_r[l].Y = Microsoft.Xna.Framework.Vector3.Dot(Z, g1L_r[l] - G1); g1_r[l].Z = Microsoft.Xna.Framework.Vector3.Dot(c, g1L_r[l] - G1); }
            for (int l = 00; l < 4; l++) { g2_r[l].X = Microsoft.Xna.Framework.Vector3.Dot(L, g1L_s[l] - G1); g2_r[l].Y = Microsoft.Xna.Framework.Vector3.Dot(Z, g1L_s[l] - G1); g2_r[l].Z = Microsoft.Xna.Framework.Vector3.Dot(c, g1L_s[l] - G1); }
            // beta1 is the fraction along the line from an r-row corner to its s-row corner where
            // the c-coordinate is 0, and alfa1 where it equals lp. g2L_r and g2L_s are those
            // points, on the planes through G1 and G2. Example: c-coordinates 0.1 and 0.9 with
            // lp=1 give beta1 = -0.125 and alfa1 = 1.125; equal c-coordinates divide by zero.
            for (int l = 00; l < 4; l++) { beta1 = g1_r[l].Z / (g1_r[l].Z - g2_r[l].Z); alfa1 = (lp - g1_r[l].Z) / (g2_r[l].Z - g1_r[l].Z);	g2L_r[l] = g1_r[l] + Microsoft.Xna.Framework.Vector3.Multiply((g2_r[l] - g1_r[l]), (float)beta1); g2L_s[l] = g1_r[l] + Microsoft.Xna.Framework.Vector3.Multiply((g2_r[l] - g1_r[l]), (float)alfa1); }

            // Only the in-plane X and Y coordinates enter. Coeff[2] is half the cross product of
            // the diagonals of the projected section at G1, which is its signed area. Coeff[0]
            // applies the same diagonal formula to the corner differences between the two
            // projected sections, and Coeff[1] gathers the terms that mix both.
            Coeff[0] = 0.5 * (-(g2L_r[1].X - g2L_r[3].X - g2L_s[1].X + g2L_s[3].X) * (g2L_r[0].Y - g2L_r[2].Y - g2L_s[0].Y + g2L_s[2].Y) + (g2L_r[0].X - g2L_r[2].X - g2L_s[0].X + g2L_s[2].X) * (g2L_r[1].Y - g2L_r[3].Y - g2L_s[1].Y + g2L_s[3].Y));
            Coeff[1] = 0.5 * (-2 * g2L_r[0].X * g2L_r[1].Y + 2 * g2L_r[2].X * g2L_r[1].Y + g2L_s[0].X * g2L_r[1].Y - g2L_s[2].X * g2L_r[1].Y - (g2L_s[1].X - g2L_s[3].X) * (g2L_r[0].Y - g2L_r[2].Y) + 2 * g2L_r[0].X * g2L_r[3].Y - 2 * g2L_r[2].X * g2L_r[3].Y - g2L_s[0].X * g2L_r[3].Y + g2L_s[2].X * g2L_r[3].Y + g2L_r[0].X * g2L_s[1].Y - g2L_r[2].X * g2L_s[1].Y + g2L_r[3].X * (-2 * g2L_r[0].Y + 2 * g2L_r[2].Y + g2L_s[0].Y - g2L_s[2].Y) - g2L_r[1].X * (-2 * g2L_r[0].Y + 2 * g2L_r[2].Y + g2L_s[0].Y - g2L_s[2].Y) - g2L_r[0].X * g2L_s[3].Y + g2L_r[2].X * g2L_s[3].Y);
            Coeff[2] = 0.5 * (-(g2L_r[1].X - g2L_r[3].X) * (g2L_r[0].Y - g2L_r[2].Y) + (g2L_r[0].X - g2L_r[2].X) * (g2L_r[1].Y - g2L_r[3].Y));

            // Area of the same projected corners from the library routine. A negative result
            // negates the area and all three coefficients together, so the quadratic keeps the
            // same sign convention as the area.
            Area = UtilityLibrary.Matematics.Operations.Area(g2L_r[0].X, g2L_r[0].Y, g2L_r[1].X, g2L_r[1].Y, g2L_r[2].X, g2L_r[2].Y, g2L_r[3].X, g2L_r[3].Y, false);
            if (Area < 0)
            {
                Area = Area * (-1);
                for (int l = 0; l < 3; l++)
                    Coeff[l] = Coeff[l] * (-1);
            }

            // With check true, bh[0] and bh[1] are mean lengths of opposite sides (0-1 with 2-3,
            // then 1-2 with 3-0) of the projected section at G1. bh[2] and bh[3] are the same
            // means for the unprojected cell corners on row s-1. Example: a 0.4 by 0.2 rectangle
            // gives 0.4 and 0.2.
            if (check)
            {
                bh[0] = (Microsoft.Xna.Framework.Vector3.Distance(g2L_r[1], g2L_r[0]) + Microsoft.Xna.Framework.Vector3.Distance(g2L_r[3], g2L_r[2])) / 2; bh[1] = (Microsoft.Xna.Framework.Vector3.Distance(g2L_r[2], g2L_r[1]) + Microsoft.Xna.Framework.Vector3.Distance(g2L_r[3], g2L_r[0])) / 2;
                bh[2] = (Microsoft.Xna.Framework.Vector3.Distance(g1L_s[1], g1L_s[0]) + Microsoft.Xna.Framework.Vector3.Distance(g1L_s[3], g1L_s[2])) / 2; bh[3] = (Microsoft.Xna.Framework.Vector3.Distance(g1L_s[2], g1L_s[1]) + Microsoft.Xna.Framework.Vector3.Distance(g1L_s[3], g1L_s[0])) / 2;
            }
        }

        /// <summary>
        /// Finds which face of VInt the interface lies on, maps the fiber footprint onto that face
        /// and onto the opposite face, and then computes the same lp, c, Coeff, Area and bh as the
        /// grid overload. punti_fibra needs four points and is reordered in place, so the caller
        /// sees the new order afterwards.
        /// </summary>
        public void GetNodeBCProperties(Vector3[] punti_fibra, ref Interface I, Vector3[,] VInt, ref double lp, ref Vector3 c, ref double[] Coeff, ref double Area, ref double[] bh, bool check)
        {
            #region Variabili
            // idxVertex ends as 0..3 for a side, 4 or 5 for an end face, or -1 when nothing
            // matched; idxNode becomes the opposite side.
            int idxVertex = -1, idxNode = -1;
            float xg, yg;
            double lpm, beta1, alfa1, le;
            float[] sp = { 0, 0, 0, 0 }, tp = { 0, 0, 0, 0 };
            Vector3[] G1L = { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            Vector3[] G2L = { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            Vector3[] g1L_s = { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            Vector3[] g1_r = { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            Vector3[] g2_r = { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            Vector3 G2 = new Vector3(), G1 = new Vector3(), L, Z;
            #endregion

            #region Ricerca punto geometrico - esterno
            // lo scopo di questo for e' quello di individuare se uno dei quattro punti della fibra appartiene anche al poligono nodebc. dovrebbe accadere sempre tranne nel caso di aggiunta di una finestra allineata con nodebc. 
            G1 = (punti_fibra[0] + punti_fibra[1] + punti_fibra[2] + punti_fibra[3]) / 4f;
            // Side a matches when the interface's first two node keys are side a's end nodes in
            // either order, or when its first three 3D points lie in the plane of VInt[a, 0..2].
            // The loop has no break, so the last matching side wins.
            for (int a = 0; a < 4; a++)
            {
                if ((I.NodeKeys[0] == NodeKeys[a] && I.NodeKeys[1] == NodeKeys[(a < 3 ? a + 1 : 0)]) || (I.NodeKeys[1] == NodeKeys[a] && I.NodeKeys[0] == NodeKeys[(a < 3 ? a + 1 : 0)]))
                    idxVertex = a;
                else if (UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[a, 0], VInt[a, 1], VInt[a, 2], I.VInt3D[0]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[a, 0], VInt[a, 1], VInt[a, 2], I.VInt3D[1]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[a, 0], VInt[a, 1], VInt[a, 2], I.VInt3D[2]))
                    idxVertex = a;
            }

            // End faces are tried only when no side matched. Face 4 is the plane of VInt[0,0],
            // VInt[0,1] and VInt[2,1]; face 5 is the plane of VInt[0,2], VInt[0,3] and VInt[2,3].
            // If neither matches, the error is logged and idxVertex stays -1.
            if (idxVertex == -1)
            {
                // l'IF di controllo va aggiunto nel caso subviews su nodebc. nel caso di aggiunta di una finestra verticale questo controllo assegna il valore di 4 a idx_vertici solo se le due finestre sono allineate ossia se hanno la stessa normale. 
                if (UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], VInt[2, 1], I.VInt3D[0]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], VInt[2, 1], I.VInt3D[1]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], VInt[2, 1], I.VInt3D[2]))
                    idxVertex = 4;
                else if (UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], VInt[2, 3], I.VInt3D[0]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], VInt[2, 3], I.VInt3D[1]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], VInt[2, 3], I.VInt3D[2]))
                    idxVertex = 5;
                else
                    Logger.Log("Error in NodeBC>GetNodeBCProperties: indice del punto non trovato", DebugLevel.Errors);
            }
            #endregion
            #region Individuazione degli indici vertici
            // A value of -1 also enters this branch; idxNode then stays -1, and VInt[-1, a] throws
            // IndexOutOfRangeException. Each side maps to its opposite: 0 with 2 and 1 with 3.
            if (idxVertex < 4)
            {
                if (idxVertex == 0)
                    idxNode = 2;

                if (idxVertex == 1)
                    idxNode = 3;

                if (idxVertex == 2)
                    idxNode = 0;

                if (idxVertex == 3)
                    idxNode = 1;

                // G1L takes the matched side's four corners in VInt order.
                for (int a = 0; a < 4; a++)
                    G1L[a] = VInt[idxVertex, a];
            }
            else if (idxVertex == 4)
            {
                // Face 4 uses columns 0 and 1 of rows 0 and 2. Its opposite face, set into G2L
                // further on, uses columns 3 and 2, so column 0 pairs with 3 and column 1 with 2.
                G1L[0] = VInt[0, 0];
                G1L[1] = VInt[0, 1];
                G1L[2] = VInt[2, 1];
                G1L[3] = VInt[2, 0];
            }
            else
            {
                G1L[0] = VInt[0, 2];
                G1L[1] = VInt[0, 3];
                G1L[2] = VInt[2, 3];
                G1L[3] = VInt[2, 2];
            }

            Vector3 h = new Vector3();
            // If the face normal (from edges 0-1 and 0-3 of G1L) and the fiber normal point in
            // opposite directions, swapping points 1 and 3 reverses the fiber's winding to match
            // the face.
            if (Microsoft.Xna.Framework.Vector3.Dot(Microsoft.Xna.Framework.Vector3.Cross(G1L[1] - G1L[0], G1L[3] - G1L[0]), Microsoft.Xna.Framework.Vector3.Cross(punti_fibra[1] - punti_fibra[0], punti_fibra[3] - punti_fibra[0])) < 0)
            {
                h = punti_fibra[1];
                punti_fibra[1] = punti_fibra[3];
                punti_fibra[3] = h;
            }

            float[] l_diag_k = new float[4];
            // F_Z, the face normal crossed with edge 0-1 and normalized, lies in the face plane
            // perpendicular to that edge. The plane through G1L[0] with normal F_Z contains edge
            // 0-1, and l_diag_k[a] is the distance from fiber point a to where its ray along F_Z
            // meets that plane.
            Vector3 F_Z = Vector3.Normalize(Vector3.Cross(Vector3.Cross(G1L[1] - G1L[0], G1L[3] - G1L[0]), G1L[1] - G1L[0]));
            Vector4 Plane = UtilityLibrary.Matematics.Operations.GetPlane(G1L[0], F_Z);
            Vector3 P_Loc = new Vector3();
            for (int a = 0; a < 4; a++)
            {
                UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(Plane, new Ray(punti_fibra[a], F_Z), out P_Loc);
                l_diag_k[a] = (P_Loc - punti_fibra[a]).Length();
            }

            // Finds the consecutive pair of fiber points with the smallest summed distance, which
            // is the fiber side closest to face edge 0-1, starting from pair 3-0. k_max and vet_k
            // are the first and second indices of that pair, and ties keep the pair found first.
            int k_max = 3, vet_k = 0;
            float min = l_diag_k[3] + l_diag_k[0];
            for (int a = 0; a < 3; a++)
            {
                if (l_diag_k[a] + l_diag_k[a + 1] < min)
                {
                    k_max = a;
                    vet_k = a + 1;
                    min = l_diag_k[a] + l_diag_k[a + 1];
                }
            }

            int kmax = k_max;
            // If the fiber side from k_max to vet_k points against G1L[1] - G1L[0], vet_k is taken
            // as the start instead, so the chosen point begins the side that runs the same way as
            // face edge 0 to 1.
            if (Microsoft.Xna.Framework.Vector3.Dot(G1L[1] - G1L[0], punti_fibra[vet_k] - punti_fibra[k_max]) < 0)
                kmax = vet_k;

            Vector3[] h_k = new Vector3[4];
            for (int a = 0; a < 4; a++)
                h_k[a] = punti_fibra[a];
            // Rotates the points so old index kmax lands in slot 0 and cyclic order is kept:
            // new[(a + 4 - kmax) mod 4] = old[a]. Example: kmax=2 moves old points 2, 3, 0, 1 into
            // slots 0, 1, 2, 3. h_k holds the old order during the shift.
            int nnn = 4 - kmax;
            if (kmax != 0)
            {
                for (int a = 0; a < 4; a++)
                {
                    int a_k = a + nnn;
                    if (a_k >= 4)
                        a_k = a_k - 4;
                    punti_fibra[a_k] = h_k[a];
                }
            }

            // sp and tp receive the fiber points' intrinsic coordinates on face G1L; xg and yg are
            // their averages, which give the footprint's intrinsic centre.
            UtilityLibrary.Matematics.Operations.GetIntrinsecCoordinates(out sp, out tp, G1L, punti_fibra, -1);
            xg = (sp[0] + sp[1] + sp[2] + sp[3]) / 4;
            yg = (tp[0] + tp[1] + tp[2] + tp[3]) / 4;

            // G2L is the opposite face: row idxNode for a side, or, for an end face, the other two
            // columns of rows 0 and 2 in swapped column order.
            if (idxVertex < 4)
            {
                for (int a = 0; a < 4; a++)
                    G2L[a] = VInt[idxNode, a];
            }
            else if (idxVertex == 4)
            {
                G2L[0] = VInt[0, 3];
                G2L[1] = VInt[0, 2];
                G2L[2] = VInt[2, 2];
                G2L[3] = VInt[2, 3];
            }
            else
            {
                G2L[0] = VInt[0, 1];
                G2L[1] = VInt[0, 0];
                G2L[2] = VInt[2, 0];
                G2L[3] = VInt[2, 1];
            }

            // Each fiber point and the centre are carried to the opposite face at the same
            // intrinsic position, giving the corners g1L_s and the centre G2.
            for (int a = 0; a < 4; a++)
                UtilityLibrary.Matematics.Operations.GetCoordinateFromIntrinsecSystem(sp[a], tp[a], G2L, out g1L_s[a]);
            UtilityLibrary.Matematics.Operations.GetCoordinateFromIntrinsecSystem(xg, yg, G2L, out G2);
            #endregion

            #region Coefficienti della funzione
            // From here the steps match the grid overload, with the fiber points as the first
            // section and G1 as their average. lp and c come from the two centres, the (L, Z, c)
            // frame from fiber point 0, and each corner pair is projected onto the planes through
            // G1 and G2. G1L and G2L are reused for those projected corners.
            lp = Vector3.Distance(G1, G2);
            c = (G2 - G1) / (float)lp;

            le = Vector3.Distance(punti_fibra[0], G1);
            lpm = Vector3.Dot(punti_fibra[0] - G1, c);
            Z = (punti_fibra[0] - G1 - (float)lpm * c) / (float)le;
            L = Vector3.Cross(Z, c);

            for (int a = 0; a < 4; a++)
            {
                g1_r[a].X = Vector3.Dot(L, punti_fibra[a] - G1);
                g1_r[a].Y = Vector3.Dot(Z, punti_fibra[a] - G1);
                g1_r[a].Z = Vector3.Dot(c, punti_fibra[a] - G1);

                g2_r[a].X = Vector3.Dot(L, g1L_s[a] - G1);
                g2_r[a].Y = Vector3.Dot(Z, g1L_s[a] - G1);
                g2_r[a].Z = Vector3.Dot(c, g1L_s[a] - G1);

                beta1 = g1_r[a].Z / (g1_r[a].Z - g2_r[a].Z);
                alfa1 = (lp - g1_r[a].Z) / (g2_r[a].Z - g1_r[a].Z);

                G1L[a] = g1_r[a] + Vector3.Multiply(g2_r[a] - g1_r[a], (float)beta1);
                G2L[a] = g1_r[a] + Vector3.Multiply(g2_r[a] - g1_r[a], (float)alfa1);
            }

            // Same coefficient formulas as the grid overload: Coeff[2] is the signed
            // diagonal-product area of the projected section at G1, and Coeff[0] applies the same
            // formula to the differences between the two projected sections.
            Coeff[0] = 0.5 * (-(G1L[1].X - G1L[3].X - G2L[1].X + G2L[3].X) * (G1L[0].Y - G1L[2].Y - G2L[0].Y + G2L[2].Y) + (G1L[0].X - G1L[2].X - G2L[0].X + G2L[2].X) * (G1L[1].Y - G1L[3].Y - G2L[1].Y + G2L[3].Y));
            Coeff[1] = 0.5 * (-2 * G1L[0].X * G1L[1].Y + 2 * G1L[2].X * G1L[1].Y + G2L[0].X * G1L[1].Y - G2L[2].X * G1L[1].Y - (G2L[1].X - G2L[3].X) * (G1L[0].Y - G1L[2].Y) + 2 * G1L[0].X * G1L[3].Y - 2 * G1L[2].X * G1L[3].Y - G2L[0].X * G1L[3].Y + G2L[2].X * G1L[3].Y + G1L[0].X * G2L[1].Y - G1L[2].X * G2L[1].Y + G1L[3].X * (-2 * G1L[0].Y + 2 * G1L[2].Y + G2L[0].Y - G2L[2].Y) - G1L[1].X * (-2 * G1L[0].Y + 2 * G1L[2].Y + G2L[0].Y - G2L[2].Y) - G1L[0].X * G2L[3].Y + G1L[2].X * G2L[3].Y);
            Coeff[2] = 0.5 * (-(G1L[1].X - G1L[3].X) * (G1L[0].Y - G1L[2].Y) + (G1L[0].X - G1L[2].X) * (G1L[1].Y - G1L[3].Y));

            // A negative area flips the area and all three coefficients together, as in the grid
            // overload.
            Area = UtilityLibrary.Matematics.Operations.Area(G1L[0].X, G1L[0].Y, G1L[1].X, G1L[1].Y, G1L[2].X, G1L[2].Y, G1L[3].X, G1L[3].Y, false);
            if (Area < 0)
            {
                Area = Area * (-1);
                for (int a = 0; a < 3; a++)
                    Coeff[a] *= -1;
            }

            #endregion

            #region Verifiche
            // bh[0..1] are mean opposite-side lengths of the projected section at G1; bh[2..3] are
            // the same means for the mapped corners on the opposite face.
            if (check)
            {
                bh[0] = (Vector3.Distance(G1L[1], G1L[0]) + Vector3.Distance(G1L[3], G1L[2])) / 2;
                bh[1] = (Vector3.Distance(G1L[2], G1L[1]) + Vector3.Distance(G1L[3], G1L[0])) / 2;
                bh[2] = (Vector3.Distance(g1L_s[1], g1L_s[0]) + Vector3.Distance(g1L_s[3], g1L_s[2])) / 2;
                bh[3] = (Vector3.Distance(g1L_s[2], g1L_s[1]) + Vector3.Distance(g1L_s[3], g1L_s[0])) / 2;
            }
            #endregion
        }

        public double GetOutOfPlaneSlidingStiffness(Interface I, double E, Tipi.TypeModelTorsionEnum model)
        {
            // Half the interface area divided by the distance from G to the interface plane
            // through its first three points. Example: area 0.5, distance 0.5 and E=1000 give 1000
            // * 0.25 / 0.5 = 500.
            double a = I.Area() / 2;

            Vector4 plane = UtilityLibrary.Matematics.Operations.GetPlane(I.VInt3D[0], I.VInt3D[1], I.VInt3D[2]);
            Vector3 P_Loc = new Vector3();
            // The plane's X, Y and Z components form its normal. dist is the length from G to
            // where the ray from G along that normal meets the plane, so G lying on the plane
            // gives dist 0 and an infinite result.
            Vector3 n = new Vector3() { X = plane.X, Y = plane.Y, Z = plane.Z };
            UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(plane, new Ray(G, n), out P_Loc);
            float dist = (P_Loc - G).Length();
            return E * a / dist;
        }

        public double GetSlidingStiffness(Interface I, double E)
        {
            // Same construction as the out-of-plane Interface overload but with the full area, so
            // for the same interface the result is twice as large. Example: area 0.5, distance 0.5
            // and E=1000 give 1000.
            double a = I.Area();

            Vector4 plane = UtilityLibrary.Matematics.Operations.GetPlane(I.VInt3D[0], I.VInt3D[1], I.VInt3D[2]);
            Vector3 P_Loc = new Vector3();
            Vector3 n = new Vector3() { X = plane.X, Y = plane.Y, Z = plane.Z };
            UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(plane, new Ray(G, n), out P_Loc);
            float dist = (P_Loc - G).Length();
            return E * a / dist;
        }

        public double GetOutOfPlaneSlidingStiffness(InterfaceMF I, double E, Tipi.TypeModelTorsionEnum model)
        {
            // The area is one spring's share: Length times the first thickness divided by Nspring.
            // The distance runs from G to VP, the mean of the four interface corners, not to a
            // plane. Example: Length 2, thickness 0.3 and Nspring 4 give 0.15; with dis 0.5 and
            // E=1000 the result is 300.
            double area = I.Length * I.Thickness[0] / I.Nspring;

            Vector3 VP = new Vector3()
            {
                X = 1.0f / 4 * (I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X),
                Y = 1.0f / 4 * (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y),
                Z = 1.0f / 4 * (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z)
            };
            double dis = Vector3.Distance(VP, G);
            return E * area / dis;
        }

        public double GetSlidingStiffness(InterfaceMF I, double E)
        {
            // Same area and distance as the InterfaceMF out-of-plane overload, but divided by
            // 2·dis, so the example there gives 150 here.
            double area = I.Length * I.Thickness[0] / I.Nspring;

            Vector3 VP = new Vector3()
            {
                X = 1.0f / 4 * (I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X),
                Y = 1.0f / 4 * (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y),
                Z = 1.0f / 4 * (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z)
            };
            double dis = Vector3.Distance(VP, G);
            return E * area / (2 * dis);
        }

        public double GetOutTorsiaonalSlidingStiffness(Interface I, double E)
        {
            // minimo and massimo are the smaller and larger of the first thickness and the length.
            // psi2 simplifies to 3·max/(max - 0.63·min), so the result is E·min³·(max -
            // 0.63·min)/(3·dist), the familiar thin-rectangle torsion constant over the distance
            // from G to the corner mean VP. Example: thickness 0.2, length 1, dist 0.5 and E=1000
            // give about 4.66.
            double minimo = UtilityLibrary.Matematics.Operations.Min(I.Thickness[0], I.Length);
            double massimo = UtilityLibrary.Matematics.Operations.Max(I.Thickness[0], I.Length);
            double psi2 = 3 * massimo / (minimo * (massimo / minimo - 0.63));
            Vector3 VP = new Vector3()
            {
                X = 1.0f / 4 * (I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X),
                Y = 1.0f / 4 * (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y),
                Z = 1.0f / 4 * (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z)
            };
            double dist = Vector3.Distance(VP, G);
            return E * massimo * minimo * minimo * minimo / (psi2 * dist);
        }
        #endregion

        #region private methods

        public int RiconosciVertice(int nKey)
        {
            // Array.IndexOf returns -1 for an absent key, so the result is 1..4 when found and 0
            // otherwise; duplicated keys resolve to the first slot.
            return Array.IndexOf(NodeKeys, nKey) + 1;
        }

        public int RiconosciLato(int nKey1, int nKey2)
        {
            // Gives the side between two vertices. A gap over 2 can only come from vertices 1 and
            // 4, or from an absent key (0) paired with 3 or 4, and gives side 4; otherwise the
            // smaller vertex number is returned. Examples: (3, 2) gives 2, (4, 1) gives 4, the
            // diagonal (1, 3) gives 1, and an absent key with vertex 1 or 2 gives 0.
            int j1 = RiconosciVertice(nKey1);
            int j2 = RiconosciVertice(nKey2);
            if (Math.Abs(j1 - j2) > 2)
                return 4;

            if (j1 > j2)
                return j2;
            return j1;
        }
        #endregion

        #region interfaces
        public override void AssignInterfaceAfference(int InterfaceKey, int Edge)
        {
            // Stores the key in the slot for Edge, numbered 0..5 as FindEdge returns them; -1 or
            // any value above 5 throws IndexOutOfRangeException.
            Interfaces[Edge] = InterfaceKey;
        }

        public override int FindEdge(int[] NKeys, List<Vector3> NodeList)
        {
            // Returns -1 at once when NodeList has fewer than three points. Side a (0..3) matches
            // on NKeys[0] and NKeys[1] in either order, or on the first three points lying in the
            // plane of VInt[a, 0..2], with the last match winning. The end-face tests for 4 and 5
            // then run in every case, so a face match replaces a side match.
            int idxEdge = -1;
            if (NodeList.Count >= 3)
            {
                for (int a = 0; a < 4; a++)
                {
                    if ((NKeys[0] == NodeKeys[a] && NKeys[1] == NodeKeys[(a < 3 ? a + 1 : 0)]) || (NKeys[1] == NodeKeys[a] && NKeys[0] == NodeKeys[(a < 3 ? a + 1 : 0)]))
                        idxEdge = a;
                    else if (UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[a, 0], VInt[a, 1], VInt[a, 2], NodeList[0]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[a, 0], VInt[a, 1], VInt[a, 2], NodeList[1]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[a, 0], VInt[a, 1], VInt[a, 2], NodeList[2]))
                        idxEdge = a;
                }

                if (UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], VInt[2, 1], NodeList[0]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], VInt[2, 1], NodeList[1]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], VInt[2, 1], NodeList[2]))
                    idxEdge = 4;
                else if (UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], VInt[2, 3], NodeList[0]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], VInt[2, 3], NodeList[1]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], VInt[2, 3], NodeList[2]))
                    idxEdge = 5;
            }
            return idxEdge;
        }
        #endregion

        #region plot helpers
        /// <summary>
        /// Private bridges for the serializer, converting between XNA vectors and TeltaZo.Point3d
        /// through ToPlot and ToXNA.
        /// </summary>
        [Serialize("G")]
        TeltaZo.Point3d g { get { return _g.ToPlot(); } set { _g = value.ToXNA(); } }

        ///***************************** Normal ***********************************
        [Serialize("Normal1")]
        TeltaZo.Point3d normal1 { get { return Normal1.ToPlot(); } set { Normal1 = value.ToXNA(); } }
        /// <summary>
        /// normal1..normal4 load through the NormalN setters, which store each value unnormalized
        /// and recopy every _normal slot into _normalUser.
        /// </summary>
        [Serialize("Normal2")]
        TeltaZo.Point3d normal2 { get { return Normal2.ToPlot(); } set { Normal2 = value.ToXNA(); } }
        [Serialize("Normal3")]
        TeltaZo.Point3d normal3 { get { return Normal3.ToPlot(); } set { Normal3 = value.ToXNA(); } }
        [Serialize("Normal4")]
        TeltaZo.Point3d normal4 { get { return Normal4.ToPlot(); } set { Normal4 = value.ToXNA(); } }

        ///*************************** VInterface ******************************
        [Serialize("VInt11")]
        TeltaZo.Point3d vInt11 { get { return _vInt[0, 0].ToPlot(); } set { _vInt[0, 0] = value.ToXNA(); } }
        /// <summary>
        /// Each vIntRC property maps to _vInt[R - 1, C - 1]: the first digit is the row (side quad)
        /// and the second the corner, both 1-based.
        /// </summary>
        [Serialize("VInt12")]
        TeltaZo.Point3d vInt12 { get { return _vInt[0, 1].ToPlot(); } set { _vInt[0, 1] = value.ToXNA(); } }
        [Serialize("VInt13")]
        TeltaZo.Point3d vInt13 { get { return _vInt[0, 2].ToPlot(); } set { _vInt[0, 2] = value.ToXNA(); } }
        [Serialize("VInt14")]
        TeltaZo.Point3d vInt14 { get { return _vInt[0, 3].ToPlot(); } set { _vInt[0, 3] = value.ToXNA(); } }

        [Serialize("VInt21")]
        TeltaZo.Point3d vInt21 { get { return _vInt[1, 0].ToPlot(); } set { _vInt[1, 0] = value.ToXNA(); } }
        [Serialize("VInt22")]
        TeltaZo.Point3d vInt22 { get { return _vInt[1, 1].ToPlot(); } set { _vInt[1, 1] = value.ToXNA(); } }
        [Serialize("VInt23")]
        TeltaZo.Point3d vInt23 { get { return _vInt[1, 2].ToPlot(); } set { _vInt[1, 2] = value.ToXNA(); } }
        [Serialize("VInt24")]
        TeltaZo.Point3d vInt24 { get { return _vInt[1, 3].ToPlot(); } set { _vInt[1, 3] = value.ToXNA(); } }

        [Serialize("VInt31")]
        TeltaZo.Point3d vInt31 { get { return _vInt[2, 0].ToPlot(); } set { _vInt[2, 0] = value.ToXNA(); } }
        [Serialize("VInt32")]
        TeltaZo.Point3d vInt32 { get { return _vInt[2, 1].ToPlot(); } set { _vInt[2, 1] = value.ToXNA(); } }
        [Serialize("VInt33")]
        TeltaZo.Point3d vInt33 { get { return _vInt[2, 2].ToPlot(); } set { _vInt[2, 2] = value.ToXNA(); } }
        [Serialize("VInt34")]
        TeltaZo.Point3d vInt34 { get { return _vInt[2, 3].ToPlot(); } set { _vInt[2, 3] = value.ToXNA(); } }

        [Serialize("VInt41")]
        TeltaZo.Point3d vInt41 { get { return _vInt[3, 0].ToPlot(); } set { _vInt[3, 0] = value.ToXNA(); } }
        [Serialize("VInt42")]
        TeltaZo.Point3d vInt42 { get { return _vInt[3, 1].ToPlot(); } set { _vInt[3, 1] = value.ToXNA(); } }
        [Serialize("VInt43")]
        TeltaZo.Point3d vInt43 { get { return _vInt[3, 2].ToPlot(); } set { _vInt[3, 2] = value.ToXNA(); } }
        [Serialize("VInt44")]
        TeltaZo.Point3d vInt44 { get { return _vInt[3, 3].ToPlot(); } set { _vInt[3, 3] = value.ToXNA(); } }

        ///*************************** NInterface ******************************

        [Serialize("NInt1")]
        TeltaZo.Point3d nInt1 { get { return _nInt[0].ToPlot(); } set { _nInt[0] = value.ToXNA(); } }
        [Serialize("NInt2")]
        TeltaZo.Point3d nInt2 { get { return _nInt[1].ToPlot(); } set { _nInt[1] = value.ToXNA(); } }
        [Serialize("NInt3")]
        TeltaZo.Point3d nInt3 { get { return _nInt[2].ToPlot(); } set { _nInt[2] = value.ToXNA(); } }
        [Serialize("NInt4")]
        TeltaZo.Point3d nInt4 { get { return _nInt[3].ToPlot(); } set { _nInt[3] = value.ToXNA(); } }

        /// <summary>
        /// interface1..6 and frame1..6 serialize single slots, so _interfaces and _frames must keep
        /// six entries for loading to succeed.
        /// </summary>
        [Serialize("Interface1")]
        int interface1 { get { return _interfaces[0]; } set { _interfaces[0] = value; } }
        [Serialize("Interface2")]
        int interface2 { get { return _interfaces[1]; } set { _interfaces[1] = value; } }
        [Serialize("Interface3")]
        int interface3 { get { return _interfaces[2]; } set { _interfaces[2] = value; } }
        [Serialize("Interface4")]
        int interface4 { get { return _interfaces[3]; } set { _interfaces[3] = value; } }
        [Serialize("Interface5")]
        int interface5 { get { return _interfaces[4]; } set { _interfaces[4] = value; } }
        [Serialize("Interface6")]
        int interface6 { get { return _interfaces[5]; } set { _interfaces[5] = value; } }

        [Serialize("Frames1")]
        int frame1 { get { return _frames[0]; } set { _frames[0] = value; } }
        [Serialize("Frames2")]
        int frame2 { get { return _frames[1]; } set { _frames[1] = value; } }
        [Serialize("Frames3")]
        int frame3 { get { return _frames[2]; } set { _frames[2] = value; } }
        [Serialize("Frames4")]
        int frame4 { get { return _frames[3]; } set { _frames[3] = value; } }
        [Serialize("Frames5")]
        int frame5 { get { return _frames[4]; } set { _frames[4] = value; } }
        [Serialize("Frames6")]
        int frame6 { get { return _frames[5]; } set { _frames[5] = value; } }

        #endregion
    }
}
