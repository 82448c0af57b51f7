/*
 * Models a rigid solid element with six degrees of freedom: three displacements and three
 * rotations, kept in the SolidState held by Status and exposed as U1 to U6. It stores the solid's
 * geometry: the centroids G, Ginf and Gsup, and VInt, whose vertices describe six faces with four
 * vertices each. It also stores node keys and one interface-key list per face, all persisted
 * through attributes. The stiffness helpers measure interfaces against G, and GetFiberStiffness
 * relies on GetFiberProperties to carry a fiber across the solid to the opposite face. The
 * afference methods build Aff, express a node's motion along an interface axis as a mix of the six
 * dofs, and accumulate solver increments into Status.U. The constructor runs Init, and a slaved
 * solid needs its master's Aff computed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using TeltaZo;
using ModelLibrary;
using MatrixManager;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary.Matematics;
using EventLoggerAndDebug;
using UtilityLibrary;
using Objects.Analyses;
using UtilityLibrary.Tipi;
using Objects.ElementStates;
using System.ComponentModel;

namespace Objects
{
    /// <summary>
    /// Aff holds one afference matrix per dof, listing global dof indices and weights. Status.U
    /// accumulates the value of each dof in the same order.
    /// </summary>
    [Serializable]
    public class Solid : ComputationalElement
    {
        /// <summary>
        /// Together with _parentTypeElement, identifies the element that generated this one;
        /// ParentElement formats the pair for display.
        /// </summary>
        private int _parentKey;

        private ElementTypeEnum _parentTypeElement;
        /// <summary>
        /// Key of the applied material; persisted with a default of 1 through the MaterialKey
        /// attributes.
        /// </summary>
        int _materialKey;
        /// <summary>
        /// Centroid of the bottom surface; serialized through the private gInf view.
        /// </summary>
        Vector3 _g_inf;
        /// <summary>
        /// Centroid of the top surface; serialized through the private gSup view.
        /// </summary>
        Vector3 _g_sup;
        /// <summary>
        /// Centroid of the solid. It is the reference point for the stiffness distances and for the
        /// lever arm in FindAff_p_v.
        /// </summary>
        Vector3 _g;
        /// <summary>
        /// Stay null until assigned, because Init sets them back to null; GetNodeKeysList and
        /// GetNodeKeysListInf read Count on them.
        /// </summary>
        List<int> _nodeKeys_inf = null;
        List<int> _nodeKeys_sup = null;
        /// <summary>
        /// Number of dofs of the element; GetDimAffTot returns it and ComputeAff uses it to size
        /// the afference.
        /// </summary>
        const int dimAffTot = 6;
        private SolidState _status;
        /// <summary>
        /// Indexed as [face, vertex]. FindEdge and GetFiberProperties test planes through vertices
        /// 0 to 2, and GetFiberProperties and Lmax read vertices 0 to 3.
        /// </summary>
        private Vector3[,] _vInt;
        /// <summary>
        /// Starts with six null entries, one slot per dof. The slots must be filled by
        /// AfferenceMatrix.ComputeAff or Init before their Add or Read methods are called.
        /// </summary>
        List<AfferenceMatrix> _aff = new List<AfferenceMatrix>(Enumerable.Repeat<AfferenceMatrix>(null, 6));

        /// <summary>
        /// Six values, one per dof, exposed unchanged through P.
        /// </summary>
        double[] _p = new double[6];

        public override bool isMacroElement
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 6, the count that ComputeAff and ComputeAffSlaved pass to AfferenceMatrix.
        /// </summary>
        public override int GetDimAffTot()
        {
            return dimAffTot;
        }

        public override int GetParentKey()
        {
            return this.ParentKey;
        }

        public override ElementTypeEnum GetParentTypeElement()
        {
            return this.ParentTypeElement;
        }

        /// <summary>
        /// Exposes the same SolidState object as Status, typed as the base state class.
        /// </summary>
        public override Objects.ElementStates.BaseObjectStateDBclass state
        {
            get { return _status; }
        }

        /// <summary>
        /// The base refresh runs only when raisesTheEvent is true; passing false makes the call do
        /// nothing.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            if (raisesTheEvent)
            {
                base.RefreshAttributeProperty(true);
            }
        }

        [BrowsableAttribute(false)]
        public override Vector3[,] VInt { get { return _vInt; } set { _vInt = value; } }

        /// <summary>
        /// One list of interface keys per face index 0 to 5. Interfaces1 to Interfaces6 expose
        /// single slots so each can be persisted to its own table.
        /// </summary>
        private List<int>[] _interfaces = new List<int>[6];
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfaces1")]
        [TeltaZo.SerializeList("Interfaces1", false, false, 0, "Interface", false, false)]
        [IndexDb(true)]
        public List<int> Interfaces1
        {
            get { return _interfaces[0]; }
            set { _interfaces[0] = value; }
        }
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfaces2")]
        [TeltaZo.SerializeList("Interfaces2", false, false, 0, "Interface", false, false)]
        [IndexDb(true)]
        public List<int> Interfaces2
        {
            get { return _interfaces[1]; }
            set { _interfaces[1] = value; }
        }
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfaces3")]
        [TeltaZo.SerializeList("Interfaces3", false, false, 0, "Interface", false, false)]
        [IndexDb(true)]
        public List<int> Interfaces3
        {
            get { return _interfaces[2]; }
            set { _interfaces[2] = value; }
        }
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfaces4")]
        [TeltaZo.SerializeList("Interfaces4", false, false, 0, "Interface", false, false)]
        [IndexDb(true)]
        public List<int> Interfaces4
        {
            get { return _interfaces[3]; }
            set { _interfaces[3] = value; }
        }
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfaces5")]
        [TeltaZo.SerializeList("Interfaces5", false,false, 0, "Interface", false, false)]
        [UtilityLibrary.Tipi.IndexDb(true)]
        public List<int> Interfaces5
        {
            get { return _interfaces[4]; }
            set { _interfaces[4] = value; }
        }
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfaces6")]
        [TeltaZo.SerializeList("Interfaces6", false, false, 0, "Interface", false, false)]
        [IndexDb(true)]
        public List<int> Interfaces6
        {
            get { return _interfaces[5]; }
            set { _interfaces[5] = value; }
        }
        [Browsable(false)]
        public List<int>[] Interfaces { get { return _interfaces; } set { _interfaces = value; } }


        /// <summary>
        /// Same layout as _interfaces for the InterfaceMF keys. Init does not allocate these lists,
        /// so each slot is null until a setter assigns it.
        /// </summary>
        private List<int>[] _interfacesMF = new List<int>[6];
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfacesMF1")]
        [TeltaZo.SerializeList("InterfacesMF1", false, false, 0, "InterfaceMF", false, false)]
        [IndexDb(true)]
        public List<int> InterfacesMF1
        {
            get { return _interfacesMF[0];}
            set { _interfacesMF[0] = value; }
        }
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfacesMF2")]
        [TeltaZo.SerializeList("InterfacesMF2", false, false, 0, "InterfaceMF", false, false)]
        [IndexDb(true)]
        public List<int> InterfacesMF2
        {
            get { return _interfacesMF[1]; }
            set { _interfacesMF[1] = value; }
        }
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfacesMF3")]
        [TeltaZo.SerializeList("InterfacesMF3", false, false, 0, "InterfaceMF", false, false)]
        [IndexDb(true)]
        public List<int> InterfacesMF3
        {
            get { return _interfacesMF[2]; }
            set { _interfacesMF[2] = value; }
        }
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfacesMF4")]
        [TeltaZo.SerializeList("InterfacesMF4", false, false, 0, "InterfaceMF", false, false)]
        [IndexDb(true)]
        public List<int> InterfacesMF4
        {
            get { return _interfacesMF[3]; }
            set { _interfacesMF[3] = value; }
        }
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfacesMF5")]
        [TeltaZo.SerializeList("InterfacesMF5", false, false, 0, "InterfaceMF", false, false)]
        [IndexDb(true)]
        public List<int> InterfacesMF5
        {
            get { return _interfacesMF[4]; }
            set { _interfacesMF[4] = value; }
        }
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidInterfacesMF6")]
        [TeltaZo.SerializeList("InterfacesMF6", false, false, 0, "InterfaceMF", false, false)]
        [IndexDb(true)]
        public List<int> InterfacesMF6
        {
            get { return _interfacesMF[5]; }
            set { _interfacesMF[5] = value; }
        }
        [Browsable(false)]
        public List<int>[] InterfacesMF { get { return _interfacesMF; } set { _interfacesMF = value; } }

        [Browsable(false)]
        [SavedToDbAttribute("dbo.Solid")]
        [TeltaZo.Serialize("ParentKey")]
        public int ParentKey
        {
            get { return _parentKey; }
            set { _parentKey = value; }
        }
        [Browsable(false)]
        [SavedToDbAttribute("dbo.Solid")]
        [TeltaZo.Serialize("ParentTypeElement")]
        public ElementTypeEnum ParentTypeElement
        {
            get { return _parentTypeElement; }
            set { _parentTypeElement = value; }
        }
        
        /// <summary>
        /// Read-only display text. A parent type of None shows just the type name; otherwise it
        /// shows type and key, for example "Solid : 12".
        /// </summary>
        [Category("Parent")]
        [DisplayName("ParentElement")]
        [Description("Element which has generated this element")]
        [ReadOnly(true)]
        [Browsable(true)]
        [StyleAttribute(0, ElementTypeEnum.ElementFromTextbox)]
        public string ParentElement
        {
            get
            {
                if (_parentTypeElement == ElementTypeEnum.None)
                {
                    return _parentTypeElement.ToString();
                }
                else
                {
                    return _parentTypeElement.ToString() + " : " + _parentKey.ToString();
                }
            }
        }

        /// <summary>
        /// Bottom-face node keys, placed first in GetNodeKeysList.
        /// </summary>
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidNodeKeysInf")]
        [IndexDb(true)]
        [TeltaZo.SerializeList("NodeKeysInf", false, false, 0,"Key", false, false)]
        public List<int> NodeKeysInf
        {
            get { return _nodeKeys_inf; }
            set { _nodeKeys_inf = value; }
        }
        /// <summary>
        /// Top-face node keys, appended after the bottom keys in GetNodeKeysList.
        /// </summary>
        [Browsable(false)]
        [SavedToDbAttribute("dbo.SolidNodeKeysSup")]
        [IndexDb(true)]
        [TeltaZo.SerializeList("NodeKeysSup", false, false, 0,"Key", false, false)]
        public List<int> NodeKeysSup
        {
            get { return _nodeKeys_sup; }
            set { _nodeKeys_sup = value; }
        }
        [Browsable(false)]
        public SolidState Status { get { return _status; } set { _status = value; } }

        [Browsable(false)]
        public override double[] P { get { return _p; } set { _p = value; } }

        [Category("Geometry"), DisplayName("G"), Description("Barycentric coordinates of solid"), ReadOnly(true), Browsable(true)]
        [SavedToDbAttribute("dbo.Solid"), TeltaZo.Name("G")]
        public Vector3 G { get { return _g; } set { _g = value; } }
        
        [Category("Geometry"), DisplayName("Ginf"), Description("Barycentric coordinates of bottom surface"), ReadOnly(true), Browsable(false)]
        [SavedToDbAttribute("dbo.Solid"),TeltaZo.Name("Ginf")]
        public Vector3 Ginf { get { return _g_inf; } set { _g_inf = value; } }
        
        [Category("Geometry"), DisplayName("Gsup"), Description("Barycentric coordinates of top surface"), ReadOnly(true), Browsable(false)]
        [SavedToDbAttribute("dbo.Solid"), TeltaZo.Name("Gsup")]
        public Vector3 Gsup { get { return _g_sup; } set { _g_sup = value; } }
       
        [Category("Material"), DisplayName("Material"), Description("Material applied"), ReadOnly(false), Browsable(true)]
        [SavedToDbAttribute("dbo.Solid"), Template(PurposeTypeEnum.MasonryMaterial), DefaultVal(1)]
        [TeltaZo.Serialize("MaterialKey")]
        public int MaterialKey
        { get { return _materialKey; }
            set
            {
                _materialKey = value;
            }
        }

        /// <summary>
        /// Shows or hides the six response properties together. It passes typeof(Solid) rather than
        /// an instance, so the setting is keyed to the type.
        /// </summary>
        public static void SetResponseBrowsableAttribute(bool browsable)
        {
            SetBrowsableAttribute(typeof(Solid), "U1", browsable);
            SetBrowsableAttribute(typeof(Solid), "U2", browsable);
            SetBrowsableAttribute(typeof(Solid), "U3", browsable);
            SetBrowsableAttribute(typeof(Solid), "U4", browsable);
            SetBrowsableAttribute(typeof(Solid), "U5", browsable);
            SetBrowsableAttribute(typeof(Solid), "U6", browsable);
        }

        /// <summary>
        /// Each response property reads and writes one slot of Status.U, here index 0, so Status
        /// must be set; Init creates it.
        /// </summary>
        [Category("Response")]
        [DisplayName("U1")]
        [Description("Displacement U1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        [TeltaZo.Serialize("U1")]
        public double U1
        {
            get { return _status.U[0]; }
            set { _status.U[0] = value; }
        }

        [Category("Response")]
        [DisplayName("U2")]
        [Description("Displacement U2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        [TeltaZo.Serialize("U2")]
        public double U2
        {
            get { return _status.U[1]; }
            set { _status.U[1] = value; }
        }

        [Category("Response")]
        [DisplayName("U3")]
        [Description("Displacement U3")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        [TeltaZo.Serialize("U3")]
        public double U3
        {
            get { return _status.U[2]; }
            set { _status.U[2] = value; }
        }

        /// <summary>
        /// U4 to U6 map to indices 3 to 5, the rotation dofs, which FindAff_p_v weights with the
        /// lever arm about G.
        /// </summary>
        [Category("Response")]
        [DisplayName("U4")]
        [Description("Rotation U4")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.None)]
        [TeltaZo.Serialize("U4")]
        public double U4
        {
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
        [Validation(ValidationTypeEnum.None)]
        [TeltaZo.Serialize("U5")]
        public double U5
        {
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
        [Validation(ValidationTypeEnum.None)]
        [TeltaZo.Serialize("U6")]
        public double U6
        {
            get { return _status.U[5]; }
            set { _status.U[5] = value; }
        }

        /// <summary>
        /// metodo obbligatorio per inizializzare alcuni campi non necessariamente settati in fase di deserializzazione
        /// </summary>
        public void Init()
        {
            // Resets the state, not just missing fields: it gives a new reference system, drops
            // node keys, marks the type as Solid, creates an empty SolidState and makes fresh
            // interface lists. Calling it on a populated solid discards these values.
            this.ReferenceSystem = new ReferenceSystem();
            this._nodeKeys_inf = null;
            this._nodeKeys_sup = null;

            this.TypeElem = ElementTypeEnum.Solid;
            _status = new SolidState();

            // Only the six _interfaces lists are created here; _interfacesMF keeps whatever it
            // holds.
            for (int i = 0; i < 6; i++)
            {
                _interfaces[i] = new List<int>();
            }
        }

        /// <summary>
        /// Six texture slots, matching the six faces indexed in VInt.
        /// </summary>
        [Browsable(false)]
        public Texture2D[] Textures = new Texture2D[6];

        /// <summary>
        /// Initializes a new instance of the <see cref="Solid"/> class.
        /// </summary>
        public Solid()
        {
            // Runs Init so Status and the interface lists exist before any property that reads
            // them is used.
            Init();
        }

        /// <summary>
        /// Serialized as a list of AfferenceMatrix items; the setter replaces the whole list,
        /// including its length.
        /// </summary>
        [TeltaZo.SerializeList("AfferenceMatrices",false,false,0,"AfferenceMatrix",false,false)]
        public override List<AfferenceMatrix> Aff
        {
            get
            {
                return _aff;
            }
            set
            {
                _aff = value;
            }
        }

        /// <summary>
        /// Appends to the face list at Edge without checking for duplicates. Edge must be 0 to 5,
        /// and that slot must be non-null.
        /// </summary>
        public override void AssignInterfaceAfference(int InterfaceKey, int Edge)
        {
            Interfaces[Edge].Add(InterfaceKey);
        }

        /// <summary>
        /// Returns the index of a face whose plane, through its first three vertices, contains the
        /// first three points of NodeList. Faces are scanned 0 to 5 and the last match wins. It
        /// returns -1 when NodeList has fewer than three points or no face matches.
        /// </summary>
        public override int FindEdge(int[] NKeys, List<Vector3> NodeList)
        {
            int Findedge = -1;
            if (NodeList.Count >= 3)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], NodeList[0]) &&
                        Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], NodeList[1]) &&
                        Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], NodeList[2]))
                    {
                        Findedge = i;
                    }
                }
            }

            return Findedge;
        }
        /// <summary>
        /// Concatenates bottom then top keys. For example inf [1,2,3,4] and sup [5,6,7,8] give
        /// [1,2,3,4,5,6,7,8]. Both lists must be non-null.
        /// </summary>
        public override int[] GetNodeKeysList()
        {
            int[] NKeys = new int[_nodeKeys_inf.Count + _nodeKeys_sup.Count];
            this._nodeKeys_inf.CopyTo(NKeys, 0);
            this._nodeKeys_sup.CopyTo(NKeys, _nodeKeys_inf.Count);
            return NKeys;
        }

        public override Vector3 GetG()
        {
            return G;
        }

        /// <summary>
        /// Returns a copy, so changing the array leaves NodeKeysInf untouched.
        /// </summary>
        public int[] GetNodeKeysListInf()
        {
            int[] NKeys = new int[_nodeKeys_inf.Count];
            this._nodeKeys_inf.CopyTo(NKeys, 0);
            return NKeys;
        }

        /// <summary>
        /// Averages the node points and returns the text of the result without touching the G
        /// property. Nodivertex[i] on a SortedList is a lookup by key, so the keys must be 0 to
        /// Count-1.
        /// </summary>
        public string GetG(SortedList<int, Node> Nodivertex)
        {
            Vector3 G = new Vector3();
            for (int i = 0; i < Nodivertex.Count; i++)
            {
                G.X += Nodivertex[i].Point.X;
                G.Y += Nodivertex[i].Point.Y;
                G.Z += Nodivertex[i].Point.Z;
            }
            G.X = G.X / Nodivertex.Count;
            G.Y = G.Y / Nodivertex.Count;
            G.Z = G.Z / Nodivertex.Count;
            return G.ToString();
        }

        #region STIFFNESS_INTERFACCE
        /// <summary>
        /// Calcolo del modulo di rigidezza legato ai modi di corpo rigido con centro di rotazione C=G.<br/>
        /// </summary>
        /// <param name="I">interfaccia di cui calcolare la rigidezza</param>
        /// <param name="E">modulo elastico di riferimento (cilindro compresso)</param>
        /// <returns>modulo di rigidezza normalizzato legato a spostamenti traslazionali in direzione tangente al piano di scorrimento</returns>
        public double GetSlidingStiffness(Interface I, double E)
        {
            // X is the distance from the interface centroid, the mean of its four VInt3D vertices,
            // to G. The result is E*Area/(2X); for example E=1000, Area=0.5 and X=0.25 give 1000.
            // A centroid at G would divide by zero.
            double Area = I.Area();
            double X = Vector3.Distance(new Vector3() { X = 0.25f * (I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X), Y = 0.25f * (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y), Z = 0.25f * (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z) }, G);
            return E * Area / (2f * X);
        }

        /// <summary>
        /// Calcolo del modulo di rigidezza legato ai modi di corpo rigido per interfaccia contro il cilindro di rigidezza assiale equivalente.<br/>
        /// </summary>
        /// <param name="I">interfaccia di cui calcolare la rigidezza</param>
        /// <param name="E">modulo elastico di riferimento (cilindro compresso)</param>
        /// <returns>modulo di rigidezza normalizzato legato a spostamenti traslazionali in direzione tangente al piano di scorrimento</returns>
        public double GetSlidingStiffness(InterfaceMF I, double E)
        {
            // Area is the share of one spring: Length*Thickness[0]/Nspring. For example 2*0.3/4 =
            // 0.15, which is then used in the same E*Area/(2X) formula.
            double Area = I.Length * I.Thickness[0]/I.Nspring;
            double X = Vector3.Distance(new Vector3() { X = 0.25f * (I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X), Y = 0.25f * (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y), Z = 0.25f * (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z) }, G);
            return E * Area / (2f * X);
        }

        /// <summary>
        /// Calcolo del modulo di rigidezza legato ai modi di corpo rigido con centro di rotazione C=G.<br/>
        /// </summary>
        /// <param name="I">interfaccia di cui calcolare la rigidezza</param>
        /// <param name="E">modulo elastico di riferimento (cilindro compresso)</param>
        /// <returns>modulo di rigidezza normalizzato legato a spostamenti traslazionali in direzione tangente al piano di scorrimento</returns>
        public double GetOutTorsiaonalSlidingStiffness(Interface I, double E)
        {
            //4.136 30  Appendice A
            double l = Operations.Min(I.Thickness[0], I.Length);
            // l and a are the shorter and longer of thickness and length, so rapp is at least 1.
            // For example a=2 and l=0.5 give rapp=4 and beta=6/(0.5*3.37)≈3.561. With E=1000 the
            // result is 1000*2*0.125/(3.561*X)≈70.2/X.
            double a = Operations.Max(I.Thickness[0], I.Length);
            double rapp = a / l;
            double beta = 3 * a / (l * (rapp - 0.63));

            // Centroid of the four interface vertices; its distance to G is the lever used in the
            // denominator.
            Vector3 G_int;
            G_int.X = (I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X) / 4f;
            G_int.Y = (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y) / 4f;
            G_int.Z = (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z) / 4f;
            double X = Vector3.Distance(G_int, G);
            return E * a * l * l * l / (beta * X);
        }

        /// <summary>
        /// Calcolo del modulo di rigidezza legato ai modi di corpo rigido con centro di rotazione C=G.<br/>
        /// </summary>
        /// <param name="I">interfaccia di cui calcolare la rigidezza</param>
        /// <param name="E">modulo elastico di riferimento (cilindro compresso)</param>
        /// <returns>modulo di rigidezza normalizzato legato a spostamenti traslazionali in direzione tangente al piano di scorrimento</returns>
        public double GetOutOfPlaneSlidingStiffness(Interface I, double E, TypeModelTorsionEnum model)
        {
            // Uses half the interface area and no factor 2 in the denominator, so the result is
            // E*Area/(2X) with the full area, the same value as GetSlidingStiffness.
            double Area = I.Area()/2f;
            double X = Vector3.Distance(new Vector3() { X = 0.25f * (I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X), Y = 0.25f * (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y), Z = 0.25f * (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z) }, G);
            return (E * Area) / X;
        }

        /// <summary>
        /// The per-spring area here is not halved, so for equal area and distance this returns
        /// twice the Interface overload.
        /// </summary>
        public double GetOutOfPlaneSlidingStiffness(InterfaceMF I, double E, TypeModelTorsionEnum model)
        {
            double Area = I.Length * I.Thickness[0] / I.Nspring;
            double X = Vector3.Distance(new Vector3() { X = 0.25f * (I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X), Y = 0.25f * (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y), Z = 0.25f * (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z) }, G);
            return (E * Area) / X;
        }

        /// <summary>
        /// Calcolo del modulo di rigidezza riferito alle deformazioni fibra per fibra degli elementi.<br/>
        /// </summary>
        /// <param name="Interface">interfaccia di riferimento</param>
        /// <param name="punti_fibra">(otput) coordinate dei punti della fibra nell'interfaccia</param>
        /// <param name="E">(input) modulo elastico di riferimento</param>
        /// <param name="Area">(output) area della fibra</param>
        /// <param name="lp">(output) lp risultante dal comportamento della fibra</param>
        /// <returns>modulo di rigidezza normalizzato</returns>

        public double GetFiberStiffness(ref Interface Interface, Vector3[] punti_fibra, double E, out double Area, out double lp)
        {
            // Coeff receives a quadratic A(s) = Coeff[0]s²+Coeff[1]s+Coeff[2]: the fiber
            // cross-section area at a normalized position s along the fiber. lp is the fiber
            // length and direction its unit axis.
            double[] Coeff = new double[3];

            double[] bh = new double[4];
            Vector3 direction;
            direction = new Vector3();
            lp = 0;
            Area = 0;

            // The check flag is false, so bh is left unchanged; punti_fibra may be reordered in
            // place by this call.
            GetFiberProperties(punti_fibra, ref Interface, VInt, ref lp, ref direction, ref Coeff, ref Area, ref bh,  false);

            double Strain;

            double button = 0.5; //altezza di target DEVE ESSERE MINORE DI 1 !!

            // The branches below compute ∫₀^button ds/A(s) in closed form; the case depends on
            // whether A is constant, linear, or quadratic with a positive, negative or zero
            // discriminant.
            if (Math.Abs(Coeff[0]) <= 0.00001)
            {
                if (Math.Abs(Coeff[1]) <= 0.00001)
                {
                    // A is constant here, so the integral is button/Coeff[2]; for example
                    // Coeff=[0,0,2] gives 0.5/2 = 0.25.
                    Strain = button / Coeff[2]; //caso particolare evita problemi di denominatore nullo
                }
                else
                {
                    // A is linear here: ∫ds/(b s+c) = (ln|s+c/b| − ln|c/b|)/b, evaluated from 0 to
                    // button.
                    Strain = (Math.Log(Math.Abs(button + Coeff[2] / Coeff[1])) - Math.Log(Math.Abs(Coeff[2] / Coeff[1]))) / Coeff[1];
                }
            }
            else
            {
                if (Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2] > 0)
                {
                    // Two real roots r1 and r2: partial fractions give ln|(s−r1)/(s−r2)|/√D,
                    // evaluated from 0 to button, with D = Coeff[1]²−4Coeff[0]Coeff[2].
                    Strain = (Math.Log(Math.Abs((button - (-Coeff[1] + Math.Pow(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2], 0.5)) / (2 * Coeff[0])) / (button - (-Coeff[1] - Math.Pow(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2], 0.5)) / (2 * Coeff[0])))) - Math.Log(Math.Abs(-(-Coeff[1] + Math.Pow(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2], 0.5)) / (2 * Coeff[0]) / (-(-Coeff[1] - Math.Pow(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2], 0.5)) / (2 * Coeff[0]))))) / Math.Pow(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2], 0.5);
                }
                else if (Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2] < 0)
                {
                    // No real roots: the antiderivative is 2·atan((2as+b)/√(−D))/√(−D), taken
                    // between 0 and button.
                    Strain = 2 * (Math.Atan((2 * Coeff[0] * button + Coeff[1]) / Math.Pow(-(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5)) - Math.Atan(Coeff[1] / Math.Pow(-(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5))) / Math.Pow(-(Math.Pow(Coeff[1], 2) - 4 * Coeff[0] * Coeff[2]), 0.5);
                }
                else
                {
                    // Double root at −b/(2a): the antiderivative is −1/(a(s+b/(2a))), evaluated
                    // from 0 to button.
                    Strain = -(1 / (button + Coeff[1] / (2 * Coeff[0])) - 2 * Coeff[0] / Coeff[1]) / Coeff[0];
                }
            }

            // Scales the integral by the fiber length. Continuing the example, lp=3 gives Strain =
            // 0.75.
            Strain = lp * Strain;

            // Reports the smaller of the section areas at s=button and at s=0, the latter being
            // Coeff[2].
            Area = Math.Min(Math.Abs(Coeff[0] * Math.Pow(button, 2) + Coeff[1] * button + Coeff[2]), Math.Abs(Coeff[2]));
            // Divides E by the integral and weights it by the alignment of the fiber axis with the
            // interface e2. With the example, E=1000 and a dot product of 1 give 1000/0.75 ≈
            // 1333.3; the absolute value keeps it non-negative.
            return Math.Abs(E / Strain * Vector3.Dot(direction, Interface.ReferenceSystem.e2));
        }

        /// <summary>
        /// ubicazione e dati sulla fibra secondo il suo sistema di riferimento.<br/>
        /// </summary>
        /// <param name="punti_fibra">(input) vertici dell'interfaccia</param>
        /// <param name="I">(input) interfaccia</param>
        /// <param name="VInt">(input) vettore a 4 componenti dei 6 vertici delle interfacce</param>
        /// <param name="lp">(output) distanza vera per accumulo asse </param>
        /// <param name="c">(output) ubicazione del punto iniziale</param>
        /// <param name="Coeff">(output) coefficienti per lo spostamento   u=a*l^2+b*l+c</param>
        /// <param name="Area">(output) area della fibra</param>
        /// <param name="check">(input) condizione per il check si fa con check=true</param>
        public void GetFiberProperties(Vector3[] punti_fibra, ref Interface I, Vector3[,] VInt, ref double lp, ref Vector3 c, ref double[] Coeff, ref double Area, ref double[] bh, bool check)
        {
            int i;
            int edge = -1;
            int oppositeEdge = -1;
            float e = 0;
            float f = 0;
            double h, d;

            Vector3[] nd = new Vector3[4];
            float[] el = new float[4];
            float[] fl = new float[4];
            float[] ed = new float[4];
            float[] fd = new float[4];
            Vector3[] p = new Vector3[4];
            Vector3[] p1 = new Vector3[4];
            Vector3[] pe = new Vector3[4];
            Vector3[] p2 = new Vector3[4];
            Vector3[] p1_int = new Vector3[4];
            Vector3[] p2_int = new Vector3[4];


            Vector3 G_int = new Vector3();
            Vector3 P1_ro = new Vector3();
            Vector3 ax_i_sup = new Vector3();
            Vector3 ax_i_inf = new Vector3();


            // Centroid of the fiber's four points; it is the origin of the local frame built
            // below.
            G_int = (punti_fibra[0] + punti_fibra[1] + punti_fibra[2] + punti_fibra[3]) / 4;


            //Trovare la interfaccia di riferimento del Solido corrente
            int nEdges = VInt.GetLength(0);
            // Scans the faces for the one containing the interface's first three vertices; the
            // last match wins. If none matches, edge stays -1 and is logged as Severe, and the
            // VInt[edge, i] reads below need a valid face index.
            for (i = 0; i < nEdges; i++)
            {
                if (Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], I.VInt3D[0]) &&
                    Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], I.VInt3D[1]) &&
                    Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], I.VInt3D[2]))
                {
                    edge = i;
                }
            }
            if (edge == -1)
                Logger.Log("Error in Solid>GetFiberProperties: indice del punto non trovato", DebugLevel.Severe);

            // GESTIONE DEL PERNO
            switch (edge)
            {
                // Faces come in opposite pairs 0↔2, 1↔3 and 4↔5. The fiber runs from the contact
                // face to its opposite.
                case 0: oppositeEdge = 2; break;
                case 1: oppositeEdge = 3; break;
                case 2: oppositeEdge = 0; break;
                case 3: oppositeEdge = 1; break;
                case 4: oppositeEdge = 5; break;
                case 5: oppositeEdge = 4; break;
            }

            // nd holds the four vertices of the contact face for the orientation test and the
            // intrinsic mapping.
            for (i = 0; i < 4; i++)
                nd[i] = VInt[edge, i];

            //destrorsa
            Vector3 pointToSwap = new Vector3();
            // If the fiber quadrilateral's normal points against the face normal, points 1 and 3
            // are swapped to match the winding. The caller's punti_fibra array is modified.
            if (Vector3.Dot(Vector3.Cross(nd[1] - nd[0], nd[3] - nd[0]), Vector3.Cross(punti_fibra[1] - punti_fibra[0], punti_fibra[3] - punti_fibra[0])) < 0)
            {
                pointToSwap = punti_fibra[1];
                punti_fibra[1] = punti_fibra[3];
                punti_fibra[3] = pointToSwap;
            }

            float[] nd_d = new float[4];

            // axe is an in-plane direction of the face, perpendicular to its edge nd[0]→nd[1].
            // Each fiber point's distance along axe to the plane built from nd[0] and axe is
            // stored in nd_d.
            Vector3 axe = Vector3.Normalize(Vector3.Cross(Vector3.Cross(nd[1] - nd[0], nd[3] - nd[0]), nd[1] - nd[0]));
            Vector4 plane = Operations.GetPlane(nd[0], axe);

            for (i = 0; i < 4; i++)
            {
                Vector3 result = default;
                Operations.FindIntersectionRayAndPlane(plane, new Ray(punti_fibra[i], axe), out result);
                nd_d[i] = (result - punti_fibra[i]).Length();
            }

            // Picks the consecutive pair of points, cyclically (3,0), (0,1), (1,2), (2,3), with
            // the smallest summed distance; ties keep the earlier pair. For example
            // nd_d=[0.1,0.2,0.9,0.8] sums to 0.9, 0.3, 1.1 and 1.7, so points 0 and 1 are chosen.
            int bottom_left_index = 3, topRightIndex = 0;
            float tempDist = nd_d[3] + nd_d[0];

            for (i = 0; i < 3; i++)
            {
                if (nd_d[i] + nd_d[i + 1] < tempDist)
                {
                    bottom_left_index = i;
                    topRightIndex = i + 1;
                    tempDist = nd_d[i] + nd_d[i + 1];
                }
            }

            // Of the chosen pair, the point that the nd[0]→nd[1] direction leaves from becomes the
            // start, so the fiber ordering follows the face edge.
            int to_start = bottom_left_index;
            if (Vector3.Dot(nd[1] - nd[0], punti_fibra[topRightIndex] - punti_fibra[bottom_left_index]) < 0)
            {
                to_start = topRightIndex;
            }

            Vector3[] org = new Vector3[4];
            for (i = 0; i < 4; i++)
                org[i] = punti_fibra[i];

            // Rotates the points cyclically so to_start lands at index 0: point i moves to
            // (i+4−to_start) mod 4. For example to_start=1 maps points 1,2,3,0 to indices 0,1,2,3.
            int offset = 4 - to_start;

            if (to_start != 0)
            {
                for (i = 0; i < 4; i++)
                {
                    int indx = i + offset;
                    if (indx >= 4) indx -= 4;

                    punti_fibra[indx] = org[i];
                }
            }

            // el and fl are each fiber point's intrinsic coordinates inside the contact face; e
            // and f are their means, which locate the fiber centroid in the same system.
            Operations.GetIntrinsecCoordinates(out el, out fl, nd, punti_fibra, + 1f);

            e = (el[0] + el[1] + el[2] + el[3]) / 4;
            f = (fl[0] + fl[1] + fl[2] + fl[3]) / 4;



            // Switches nd to the opposite face, then maps the same intrinsic coordinates there.
            // This gives p1_int, the image of each fiber point, and P1_ro, the image of the
            // centroid.
            for (i = 0; i < 4; i++)
                nd[i] = VInt[oppositeEdge, i];
            for (i = 0; i < 4; i++)
            {
                Operations.GetCoordinateFromIntrinsecSystem(el[i], fl[i], nd, out p1_int[i]);
            }



            Operations.GetCoordinateFromIntrinsecSystem(e, f, nd, out P1_ro);

            // lp is the straight length from the fiber centroid to its image, and c the unit axis
            // between them; an lp of zero would divide by zero.
            lp = Vector3.Distance(G_int, P1_ro);
            c = (P1_ro - G_int) / (float)lp; //trovo la direzione della retta che unisce i due punti appartenenti alle due basi opposte



            // CALCOLI DEL COEFFICIENTE ANGOLARE DELLA RETTA CON SEGNO

            h = Vector3.Distance(punti_fibra[0], G_int);
            // h is the full distance of point 0 from G_int and d its component along c. ax_f_d is
            // the part perpendicular to c divided by h, so its length is 1 only when that offset
            // has no component along c.
            d = Vector3.Dot(punti_fibra[0] - G_int, c);
            Vector3 ax_f_d = (punti_fibra[0] - G_int - (float)d * c) / (float)h;



            // Completes the local frame: X along ax_i_inf, Y along ax_f_d, Z along the fiber axis
            // c.
            ax_i_inf = Vector3.Cross(ax_f_d, c);

            // p gives the fiber points in the local frame, with Z as the position along the fiber
            // measured from G_int.
            for (i = 0; i < 4; i++)
            {
                p[i].X = Vector3.Dot(ax_i_inf, (punti_fibra[i] - G_int));           // p definisce la quota intrisceca relativa ai punti e fa capolino anche nella definizione di loro inizietc
                p[i].Y = Vector3.Dot(ax_f_d, punti_fibra[i] - G_int);               //dalla proiezione sulla tangente ottengo la distanza dal centro
                p[i].Z = Vector3.Dot(c, punti_fibra[i] - G_int);                    //dalla proiezione intrisceca sull'asse passante per i due punti baricentrali di
            }



            // p1 gives the opposite-face images in the same frame; each p[i]→p1[i] segment is one
            // longitudinal edge of the fiber.
            for (i = 0; i < 4; i++)
            {
                p1[i].X = Vector3.Dot(ax_i_inf, p1_int[i] - G_int);               //p1  è la proiezione delle coordinate di p1_int lungo l'asse rappresentato da c, 
                p1[i].Y = Vector3.Dot(ax_f_d, p1_int[i] - G_int);                 //p1_int rappresenta l'individuazione di una quota nel sistema assoluto , 
                p1[i].Z = Vector3.Dot(c, p1_int[i] - G_int);

                pe[i].Z = p1[i].Z;                                          // pe è la proiezione della retta lungo c dalle quote intrisiceche


                // ed is the fraction along each edge where Z reaches 0, and fd the fraction where
                // Z reaches lp. For example p.Z=−0.2, p1.Z=2.8 and lp=3 give ed≈0.0667 and
                // fd≈1.0667. p2 and p2_int are the sections at those two stations.
                ed[i] = p[i].Z / (p[i].Z - p1[i].Z);
                fd[i] = (float)((lp - p[i].Z) / (p1[i].Z - p[i].Z));
                p2[i] = p[i] + Vector3.Multiply(p1[i] - p[i], ed[i]);
                p2_int[i] = p[i] + Vector3.Multiply(p1[i] - p[i], fd[i]);
            }

            //4.136 36  Appendix A
            Coeff[0] = 0.5 * (-(p2[1].X - p2[3].X - p2_int[1].X + p2_int[3].X) * (p2[0].Y - p2[2].Y - p2_int[0].Y + p2_int[2].Y) +
                               (p2[0].X - p2[2].X - p2_int[0].X + p2_int[2].X) * (p2[1].Y - p2[3].Y - p2_int[1].Y + p2_int[3].Y));

            // Coeff[2] is the signed diagonal-product area of section p2. Coeff[0] applies the
            // same formula to p2_int−p2, and Coeff[1] holds the cross terms. Together they give
            // the area of the section interpolated linearly between p2 at s=0 and p2_int at s=1.
            Coeff[1] = 0.5 * (-2 * p2[0].X * p2[1].Y + 2 * p2[2].X * p2[1].Y + p2_int[0].X * p2[1].Y - p2_int[2].X * p2[1].Y - (p2_int[1].X - p2_int[3].X) * (p2[0].Y - p2[2].Y) +
                            2 * p2[0].X * p2[3].Y - 2 * p2[2].X * p2[3].Y - p2_int[0].X * p2[3].Y + p2_int[2].X * p2[3].Y + p2[0].X * p2_int[1].Y - p2[2].X * p2_int[1].Y +
                            p2[3].X * (-2 * p2[0].Y + 2 * p2[2].Y + p2_int[0].Y - p2_int[2].Y) - p2[1].X * (-2 * p2[0].Y + 2 * p2[2].Y + p2_int[0].Y - p2_int[2].Y) - p2[0].X * p2_int[3].Y + p2[2].X * p2_int[3].Y);

            Coeff[2] = 0.5 * (-(p2[1].X - p2[3].X) * (p2[0].Y - p2[2].Y) +
                              (p2[0].X - p2[2].X) * (p2[1].Y - p2[3].Y));

            // A negative area flips the area and all three coefficients, so the section at s=0 has
            // positive area.
            Area = Operations.Area(p2[0].X, p2[0].Y, p2[1].X, p2[1].Y, p2[2].X, p2[2].Y, p2[3].X, p2[3].Y, false);
            if (Area < 0)
            {
                Area = Area * (-1.0); //invert between entrance and exit 

                for (int k = 0; k < 3; k++)
                    Coeff[k] = Coeff[k] * (-1.0);
            }

            /*Calcolo delle caratteristiche b e h equivalenti della sezione trasversale
             * Ipotesi che sia rettangolare equivalente nota l'area
             * association between the boundaries and b and h*/
            if (check)
            {
                // Only when check is true: bh[0] and bh[1] are the mean lengths of the opposite
                // sides of section p2, and bh[2] and bh[3] the same for the opposite-face points
                // p1_int.
                bh[0] =
            (Vector3.Distance(p2[1], p2[0]) +
            Vector3.Distance(p2[3], p2[2])) / 2;

                bh[1] =
            (Vector3.Distance(p2[2], p2[1]) +
            Vector3.Distance(p2[3], p2[0])) / 2;

                bh[2] =
            (Vector3.Distance(p1_int[1], p1_int[0]) +
            Vector3.Distance(p1_int[3], p1_int[2])) / 2;

                bh[3] =
            (Vector3.Distance(p1_int[2], p1_int[1]) +
            Vector3.Distance(p1_int[3], p1_int[0])) / 2;
            }
        }

        /// <summary>
        /// fa il max tra le sue lunghezze dub e altezze (cioe' x dy dz .... ecc)
        /// </summary>
        /// <returns>Lmax</returns>
        public double Lmax()
        {
            // Only faces 4 and 5 are scanned: the result is the largest distance from G to any of
            // their eight vertices, and 0 is the starting value.
            double L = 0; 
            for (int i = 4; i < 6; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    L = Math.Max(L, (VInt[i, j] - G).Length());
                }
            }
            return L;
        }

        /// <summary>
        /// cancella l'elemento dalle interfacce 
        /// </summary>
        public override void ClearInterfacesProperties()
        {
            // Empties each face's interface list and creates any missing one, so every slot is
            // non-null afterwards; _interfacesMF is not touched.
            for (int i = 0; i < Interfaces.Length; i++)
                if (Interfaces[i] != null)
                    Interfaces[i].Clear();
                else
                    Interfaces[i] = new List<int>();
        }
        #endregion

        #region SAVEDTODB

        /// <summary>
        /// Private Point3d view of G under the "G" key: the getter converts with ToPlot and the
        /// setter converts back with ToXNA.
        /// </summary>
        [TeltaZo.Serialize("G")]
        Point3d g
        {
            get { return Extensions.ToPlot(_g); }
            set { _g = Extensions.ToXNA(value); }
        }

        /// <summary>
        /// Same conversion for the bottom centroid under the "Ginf" key.
        /// </summary>
        [TeltaZo.Serialize("Ginf")]
        Point3d gInf
        {
            get { return Extensions.ToPlot(_g_inf); }
            set { _g_inf = Extensions.ToXNA(value); }
        }
        /// <summary>
        /// This property serializes the top-surface centroid under its own "Gsup" key.
        /// </summary>
        [TeltaZo.Serialize("Gsup")]
        Point3d gSup
        {
            get { return Extensions.ToPlot(_g_sup); }
            set { _g_sup = Extensions.ToXNA(value); }
        }
        #endregion






        #region AfferenceMonoMatricial
        /// <summary>
        /// deprecated
        /// </summary>
        /// <returns>dimensione dei gradi di libertà totali</returns>
        public override int ComputeInterfaceAfference(ModelLibrary.Model model, Interface I, Node myNode1, Node myNode2, int gdl, int i)
        {
            // affgdl is never changed, so the method returns 0. The i argument picks the interface
            // slots: i=0 uses afferences 0, 1 and 4 and the first flexional pair; any other value
            // uses 3, 2 and 5 and the next pair.
            int affgdl = 0;
            int Asup, Ainf, A2, m;
            int[] Partner = new int[2];
            AfferenceMatrix AffVertex_n1 = new AfferenceMatrix();
            AfferenceMatrix AffVertex_n2 = new AfferenceMatrix();
            AfferenceMatrix TwistedCoupleDir = new AfferenceMatrix();

            if (i == 0) //bottom
            {
                (Asup, Ainf, A2) = (0, 1, 4);
                m = Interface.GetFlexionalGdl();
                Partner[0] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl();
                Partner[1] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 1;
            }
            else //sup
            {
                (Asup, Ainf, A2) = (3, 2, 5);
                m = Interface.GetFlexionalGdl() + 1;
                Partner[0] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 2;
                Partner[1] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 3;
            }
            // Builds the afferences of node 1 and node 2 along the interface e2 and of node 2
            // along e1, then composes each with the solid's Aff through SetThrough.
            PointAfference(myNode1, ref AffVertex_n1, I, 2);
            PointAfference(myNode2, ref AffVertex_n2, I, 2);
            PointAfference(myNode2, ref TwistedCoupleDir, I, 1);
            I.Aff[Asup].SetThrough(Aff, AffVertex_n1, 1);
            I.Aff[Ainf].SetThrough(Aff, AffVertex_n2, 1);
            I.Aff[m].SetThrough(Aff, TwistedCoupleDir, 1);
            //assegnazione indice pe V/T 
            for (int k = 0; k < TwistedCoupleDir.N; k++)
            {
                if (TwistedCoupleDir.Read_Gdl(k) <= 3)
                    for (int ind_J = 0; ind_J < Aff[TwistedCoupleDir.Read_Gdl(k) + 3 - 1].N; ind_J++)
                    {
                        I.Aff[A2].Add_Gdl(Aff[TwistedCoupleDir.Read_Gdl(k) + 3 - 1].Read_Gdl(ind_J));
                        I.Aff[A2].Add_Alfa(TwistedCoupleDir.Read_Alfa(k) * Aff[TwistedCoupleDir.Read_Gdl(k) + 3 - 1].Read_Alfa(ind_J));
                    }
            }

            //assegnazione indice pe V_f
            PointAfference(myNode1, ref TwistedCoupleDir, I, 3);
            I.Aff[Partner[0]].SetThrough(Aff, TwistedCoupleDir, 1);
            PointAfference(myNode2, ref TwistedCoupleDir, I, 3);
            I.Aff[Partner[1]].SetThrough(Aff, TwistedCoupleDir, 1);


            return affgdl;
        }

        public int ComputeAff(int gdl)
        {
            // A solid that is not slaved gets its own six dofs numbered from gdl and returns 6 as
            // the count consumed; a slaved solid consumes none here.
            if (!IsSlave())
            {
                AfferenceMatrix.ComputeAff(Aff, gdl, GetDimAffTot());
                return GetDimAffTot();
            }
            return 0;
        }

        /// <summary>
        /// Calcolo delle dipendenze dei dof. Per ogni Vertex Element viene considerato l'aff dell'elemento master che è costruito a priori dalla funzione ComputeAff o ComputeVertices Aff
        /// </summary>
        /// <param name="coll">raccolta degli elementi di modello</param>
        /// <param name="gdl">numero di gradi di libertà superiori al presente elemento</param>
        /// <remarks>
        /// Necessita che il master element sia già stato computato
        /// </remarks>
        public int ComputeAffSlaved(Collections coll, int gdl)
        {
            // Applies only to slaved solids. A non-slaved one returns 0 without changing Aff.
            Solid elem = this;

            if (elem.IsSlave())
            {
                ComputationalElement masterEl = coll.TryGetElement(elem.MasterElementKey, elem.MasterElementType) as ComputationalElement;

                // Without a master the solid falls back to its own six dofs, like ComputeAff, and
                // returns 6 so the dof count stays consistent.
                if (masterEl == null)
                {
                    Logger.Log("Unable to apply internal constraint for Vertex element " + elem.Name + " because it's missing master element " + elem.MasterElementType.ToString() + " " + elem.MasterElementKey.ToString(), DebugLevel.Severe);
                    AfferenceMatrix.ComputeAff(Aff, gdl, GetDimAffTot());
                    return elem.GetDimAffTot();
                }

                //for now use Solid without deformation
                AfferenceMatrix.Init(elem.Aff, elem.GetDimAffTot());

                // Copies only the first gdl and weight of each of the master's six afferences. For
                // example, master Aff[2] entry (15, 1.0) becomes this solid's Aff[2] entry. The
                // master must already hold at least one entry per dof.
                for (int i = 0; i < 6; i++)
                {
                    elem.Aff[i].Add_Gdl(masterEl.Aff[i].Read_Gdl(0));
                    elem.Aff[i].Add_Alfa(masterEl.Aff[i].Read_Alfa(0));
                }
            }
            return 0;
        }

        #region GLOBLAL_TO_LOCAL

        //inversa 
        private void DirGlobalToLocal(double[] p_glo, ref double[] p_loc)
        {
            // The columns of the matrix are E1, E2 and E3, and p_loc[i] sums column i times p_glo,
            // so each local component is the dot product with one axis. For example E1=(0,1,0) and
            // p=(2,3,4) give p_loc[0]=3. p_loc needs at least 3 slots.
            Solid solid = this;

            MatrixBase matrixTransformation = new MatrixBase(false, 3, 3);

            matrixTransformation.Set(0, 0, solid.ReferenceSystemE1.X);
            matrixTransformation.Set(1, 0, solid.ReferenceSystemE1.Y);
            matrixTransformation.Set(2, 0, solid.ReferenceSystemE1.Z);
            matrixTransformation.Set(0, 1, solid.ReferenceSystemE2.X);
            matrixTransformation.Set(1, 1, solid.ReferenceSystemE2.Y);
            matrixTransformation.Set(2, 1, solid.ReferenceSystemE2.Z);
            matrixTransformation.Set(0, 2, solid.ReferenceSystemE3.X);
            matrixTransformation.Set(1, 2, solid.ReferenceSystemE3.Y);
            matrixTransformation.Set(2, 2, solid.ReferenceSystemE3.Z);

            for (int i = 0; i < 3; i++)
            {
                p_loc[i] = 0;
                for (int j = 0; j < 3; j++)
                {
                    p_loc[i] += matrixTransformation.Read(j, i) * (p_glo[j]);
                }
            }
        }

        private void DirGlobalToLocal(double X, double Y, double Z, ref double[] p_loc)
        {
            // Packs the three components so the array overload can be reused.
            double[] p_glo = new double[3];
            p_glo[0] = X;
            p_glo[1] = Y;
            p_glo[2] = Z;
            DirGlobalToLocal(p_glo, ref p_loc);
        }
        #endregion

        public bool PointAfference(Node n, ref AfferenceMatrix aff, Element Int, int DirLoc)
        {
            // The branches below reassign Int to itself; only its ReferenceSystem is read
            // afterwards.
            if (Int.TypeElem == ElementTypeEnum.Interface)
            {
                Int = (Interface)Int; 
            } 
            else if (Int.TypeElem == ElementTypeEnum.InterfaceMF)
            {
                Int = (InterfaceMF)Int;
            }

            // DirLoc 1, 2 and 3 select the interface axes e1, e2 and e3. Any other value leaves
            // all six coefficients at zero before they are passed to SetFromCoefficients. The
            // method returns true in every case.
            double[] Coeff = new double[6];
            if (DirLoc == 2)
                FindAff_p_v(n, Int.ReferenceSystem.e2, ref Coeff);
            else if (DirLoc == 1)
                FindAff_p_v(n, Int.ReferenceSystem.e1, ref Coeff);
            else if (DirLoc == 3)
                FindAff_p_v(n, Int.ReferenceSystem.e3, ref Coeff);

            aff.SetFromCoefficients(Coeff, 6);
            return true;
        }

        public void FindAff_p_v(Node n, Vector3 reference_3, ref double[] Coeff)
        {
            int i;
            for (i = 0; i < 6; i++)
                Coeff[i] = 0.0;

            // The point's displacement along a direction d is U[0..2]·d plus the rotations times
            // r×d, with r measured from G. Both vectors are first expressed in the solid's local
            // axes.
            Vector3 vec = n.Point - G;
            double[] dirglo = new double[3];
            DirGlobalToLocal(vec.X, vec.Y, vec.Z, ref dirglo);
            double[] dirgloRef = new double[3];
            DirGlobalToLocal(reference_3.X, reference_3.Y, reference_3.Z, ref dirgloRef);

            // The first three coefficients weight the translations by the local components of d.
            Coeff[0] = dirgloRef[0];
            Coeff[1] = dirgloRef[1];
            Coeff[2] = dirgloRef[2];
            // Coefficients 3 to 5 are r×d, because d·(θ×r) = θ·(r×d). For example r=(0,1,0) and
            // d=(1,0,0) give [1,0,0,0,0,−1]: a rotation about z moves the point by −θz along x.
            Coeff[3] = -dirglo[2] * dirgloRef[1] + dirglo[1] * dirgloRef[2];
            Coeff[4] = dirglo[2] * dirgloRef[0] - dirglo[0] * dirgloRef[2];
            Coeff[5] = -dirglo[1] * dirgloRef[0] + dirglo[0] * dirgloRef[1];
        }
        #endregion

        #region DOMAIN_UPDATE
        /// <summary>
        /// <para>Assegnazione degli spostamenti all'elemento</para>
        /// </summary>
        /// <param name="A">sistema lineare con la soluzione globale</param>
        /// <param name="state">stato dell'integratore</param>
        public override void UpdateDomain(LinearSystem A, IntegratorState state)
        {
            Solid solid = this;

            // Adds an increment to each dof: U[i] += Σ x[gdl−1]·alfa over the entries of Aff[i],
            // since gdl indices are 1-based. For example an entry (4, 0.5) with x[3]=0.02 adds
            // 0.01. Repeated calls accumulate.
            for (int i = 0; i < 6; i++)
            {
                for (int m = 0; m < solid.Aff[i].N; m++)
                {
                    solid.Status.U[i] += A.GetX(solid.Aff[i].Read_Gdl(m) - 1) * solid.Aff[i].Read_Alfa(m);//da spalmare su tutti i gdl
                }
            }
        }

        public override void UpdateUElem(LinearSystem A)
        {
            Solid solid = this;

            // Same accumulation as UpdateDomain, so calling both for one solution adds the
            // increment twice.
            for (int i = 0; i < 6; i++)
            {
                for (int m = 0; m < solid.Aff[i].N; m++)
                {
                    solid.Status.U[i] += A.GetX(solid.Aff[i].Read_Gdl(m) - 1) * solid.Aff[i].Read_Alfa(m);//da spalmare su tutti i gdl
                }
            }
        }

        public override double MaxU()
        {
            // Largest absolute entry of U, found as the larger of |min| and |max|. For example
            // U=[0.1,−0.3,0,0,0,0] gives 0.3.
            return Math.Max(Math.Abs(Status.U.Min()), Math.Abs(Status.U.Max()));
        }
        #endregion
    }
}
