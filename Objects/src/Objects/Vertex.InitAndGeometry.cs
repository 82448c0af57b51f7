/*
 * Builds and measures a three-node thick vertex element. Constructors allocate the per-node
 * storage and copy node keys, normals and thicknesses. SetGeometry then turns the node positions
 * into edge lengths, corner angles, lateral-face corners, a local reference frame and a centroid.
 * GetVert and GetEdge translate node keys into 1-based corner and edge numbers. GetVolume reuses
 * the lengths, cosines and sines that SetGeometry stores, so SetGeometry (directly or through
 * Init(bool, bool)) must succeed before GetVolume gives meaningful values. Indexed interface lists
 * are exposed both as whole arrays and as separate persisted properties over the same storage.
 */
using ModelLibrary;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MatrixManager;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.VisualBasic;
using UtilityLibrary.Matematics;
using System.ComponentModel;
using System.Windows.Input;
using System.Drawing;
using System.Drawing.Printing;
using static System.Net.Mime.MediaTypeNames;
using Plot2014;
using UtilityLibrary;
using System.Windows.Forms;
using System.Xml.Linq;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework.Input;
using static EventLoggerAndDebug.Logger;
using static System.Net.WebRequestMethods;
using System.Runtime.CompilerServices;
using UtilityLibrary.Tipi;
using Objects.ElementStates;
using System.Security.Cryptography;
using System.IO.IsolatedStorage;

namespace Objects
{
	public partial class Vertex : ComputationalElement, ISerializable
    {
        #region Campi privati calcolati
        private List<AfferenceMatrix> _aff = Enumerable.Repeat<AfferenceMatrix>(null, 6).ToList();
        private double[] _p = new double[6];
        private bool[] _modelPoints = new bool[4];
        private Vector3[] _loadTemplateLinePoints= new Vector3[2];
        /// <summary>
        /// Six interface lists indexed 0–5; Interfaces5 and Interfaces6 read slots 4 and 5, and
        /// Init creates empty lists in slots 0–2, 4 and 5.
        /// </summary>
        private List<int>[] _interfaces = new List<int>[6];
        /// <summary>
        /// Three lists read through InterfacesMF1–3; Init does not allocate them, so they are null
        /// until assigned.
        /// </summary>
        private List<int>[] _interfacesMF = new List<int>[3];

        #endregion
        #region Proprietà calcolate
        /// <summary>
        /// Saved to its own table and serialized as a list; the getter and setter go straight to
        /// slot 4 of _interfaces, so assigning a new Interfaces array also changes what this
        /// returns.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.VertexInterfaces5"), IndexDb(true)]
        [SerializeList("Interfaces5", false, false, 0, "Interface5", false, false)]
        public List<int> Interfaces5 { get => _interfaces[4]; set => _interfaces[4]=value; }
        [Browsable(false)]
        [SavedToDb("dbo.VertexInterfaces6"), IndexDb(true)]
        [SerializeList("Interfaces6", false, false, 0, "Interface6", false, false)]
        public List<int> Interfaces6 { get => _interfaces[5]; set => _interfaces[5] = value; }
        /// <summary>
        /// Exposes the whole backing array; assigning a new array replaces the storage behind
        /// Interfaces5 and Interfaces6.
        /// </summary>
        [Browsable(false)]
        public List<int>[] Interfaces { get => _interfaces; set => _interfaces=value; }

        /// <summary>
        /// Reads and writes slot 0 of _interfacesMF; InterfacesMF2 and InterfacesMF3 below use
        /// slots 1 and 2 the same way.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.VertexInterfacesMF1"), IndexDb(true)]
        [SerializeList("InterfacesMF1", false, false, 0, "InterfaceMF1", false, false)]
        public List<int> InterfacesMF1 { get => _interfacesMF[0]; set => _interfacesMF[0] = value; }
        [Browsable(false)]
        [SavedToDb("dbo.VertexInterfacesMF2"), IndexDb(true)]
        [SerializeList("InterfacesMF2", false, false, 0, "InterfaceMF2", false, false)]
        public List<int> InterfacesMF2 { get => _interfacesMF[1]; set => _interfacesMF[1] = value; }
        [Browsable(false)]
        [SavedToDb("dbo.VertexInterfacesMF3"), IndexDb(true)]
        [SerializeList("InterfacesMF3", false, false, 0, "InterfaceMF3", false, false)]
        public List<int> InterfacesMF3 { get => _interfacesMF[2]; set => _interfacesMF[2] = value; }
        /// <summary>
        /// Exposes the whole backing array; assigning a new array replaces the storage behind
        /// InterfacesMF1–3.
        /// </summary>
        [Browsable(false)]
        public List<int>[] InterfacesMF { get => _interfacesMF; set => _interfacesMF = value; }

        #endregion
        #region Textures
        /// <summary>
        /// Five texture slots, all null until assigned.
        /// </summary>
        [Browsable(false)]
        public Microsoft.Xna.Framework.Graphics.Texture2D[] Textures = new Microsoft.Xna.Framework.Graphics.Texture2D[5];
        #endregion
        #region Metodi Get
        public override int GetParentKey() { return ParentKey; }
        public override ElementTypeEnum GetParentTypeElement() { return ParentTypeElement; }
        #endregion
        #region Inizializzazone
        /// <summary>
        /// Allocates every per-node array with three entries (one per corner) plus the 3x4
        /// lateral-face corner table, marks the element as a vertex and gives it a fresh state
        /// keyed by the current Key; each constructor runs it first so the later copies have arrays
        /// to write into.
        /// </summary>
        public void Init()
        {
            NodeKeys = new int[3];
            TypeElem = ElementTypeEnum.Vertex;
            ReferenceSystem = new ReferenceSystem();
            _nodeKeys = new int[3];
            _thickness = new float[3];
            _normal = new Vector3[3];
            _normalUser = new Vector3[3];
            TypeElem = ElementTypeEnum.Vertex;
            _status = new VertexState(Key);
            _g = new Vector3();
            _nInt = new Vector3[3];
            _length = new double[3];
            _cos = new double[3];
            _sin = new double[3];
            _vInt = new Vector3[3, 4];
            for (int i = 0; i < 3; i++)
            {
                _interfaces[i] = new List<int>();
            }
            _interfaces[4] = new List<int>();
            _interfaces[5] = new List<int>();
        }
        /// <summary>
        /// Leaves node keys, normals and thicknesses at their defaults; geometry has to be supplied
        /// before SetGeometry can produce anything useful.
        /// </summary>
        public Vertex() { Init(); }
        /// <summary>
        /// Copies the first three entries of nodeKeys, normal and thickness, so each array must
        /// hold at least three items; the parent's key and type are read from parent.
        /// </summary>
        public Vertex(Element parent, int materialKey, int[] nodeKeys, Vector3[] normal, float[] thickness)
        {
            int numberOfNodes = 3;
            Init();
            _parentKey = parent.Key;
            _parentTypeElement = parent.TypeElem;
            for (int i = 0; i < numberOfNodes; i++)
            {
                _nodeKeys[i] = nodeKeys[i];
                _thickness[i] = thickness[i];
                _normal[i] = normal[i];
            }
            _materialKey = materialKey;
        }
        /// <summary>
        /// Same as the overload above, with the parent's key and type passed in directly instead of
        /// read from an Element.
        /// </summary>
        public Vertex(int parentKey, ElementTypeEnum parentTypeElement, int materialKey, int[] nodeKeys, Vector3[] normal, float[] thickness)
        {
            int numberOfNodes = 3;
            Init();
            _parentKey = parentKey;
            _parentTypeElement = parentTypeElement;
            for (int i = 0; i < numberOfNodes; i++)
            {
                _nodeKeys[i] = nodeKeys[i];
                _thickness[i] = thickness[i];
                _normal[i] = normal[i];
            }
            _materialKey = materialKey;
        }
        #endregion
        #region Metodi
        /// <summary>
        /// Restituisce il vertice (1=0 | 2=1 | 3=2) a cui corrisponde tale chiave, altrimenti 0
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public int GetVert(int n)
        {
            // Linear scan of the three keys, e.g. NodeKeys {7, 9, 4} with n = 4 gives 3; a key not
            // present gives 0, so 0 means not found.
            int v;
            for (v = 0; v < 3; v++)
            {
                if (n == NodeKeys[v])
                {
                    return v + 1;
                }
            }
            return 0;
        }
        /// <summary>
        /// Restituisce il lato (1=0-1 | 2=1-2 | 3=2-0) dei 2 nodi passati, altrimenti 3
        /// </summary>
        /// <param name="n1"></param>
        /// <param name="n2"></param>
        /// <returns></returns>
        public int GetEdge(int n1, int n2)
        {
            // Node order within each pair is ignored; any pair that matches neither edge 1 (nodes
            // 0-1) nor edge 2 (nodes 1-2) falls through to 3, including pairs that are not an edge
            // of this vertex, so callers must pass two of its nodes.
            if ((n1 == NodeKeys[0] && n2 == NodeKeys[1]) || (n1 == NodeKeys[1] && n2 == NodeKeys[0]))
            {
                return 1;
            }
            else if ((n1 == NodeKeys[1] && n2 == NodeKeys[2]) || (n1 == NodeKeys[2] && n2 == NodeKeys[1]))
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }
        /// <summary>
        /// Delegates to SetGeometry with the element's own nodes, passing SolverCall through and
        /// returning its success flag.
        /// </summary>
        public override bool Init(bool ShowAlert = true, bool SolverCall = false)
        {
            return SetGeometry(null, true, SolverCall); ;
        }
        public override bool SetGeometry(List<Node> nodes = null, bool ShowAlert = true, bool SolverCall = false)
        {
            int v1;
            double a1, a2, a3, a4, a5, a6, a7, a8, a9, a10;
            double p1, p2, p3, p10, p11, p12, p13;
            Vector3 NormalInt;
            Vector3 Normal2;
            Vector3 CenterPoint = new Vector3();
            Vector4 S7;
            Vector4 S6;
            Vector4 Slat;
            Ray MyRay;
            Vector3 vIntLat;
            if (nodes == null)
            {
                // When no list is given the element fetches its own nodes; the code below treats
                // the first three entries as corners 0, 1 and 2.
                nodes = this.getNodes();
            }
            //Calcolo lunghezza lati
            Length[0] = Operations.DistanceBetween(nodes[0].Point, nodes[1].Point);
            Length[1] = Operations.DistanceBetween(nodes[1].Point, nodes[2].Point);
            Length[2] = Operations.DistanceBetween(nodes[2].Point, nodes[0].Point);
            // Controllo lunghezza nodi
            for (int j = 0; j < 3; j++)
            {
                // Any edge shorter than ToleranceNode aborts with false before angles, faces or
                // the frame are touched, though Length has already been overwritten.
                if (Length[j] < Operations.ToleranceNode)
                {
                    return false;
                }
            }
            // Calcolo seni e coseni
            Cos[0] = (Math.Pow(Length[0], 2) + Math.Pow(Length[2], 2) - Math.Pow(Length[1], 2)) / (2 * Length[0] * Length[2]);
            // Law of cosines: each Cos[i] is the interior angle at node i, built from the two
            // edges meeting there; with Length 3, 4, 5 the three values are 0.6, 0 and 0.8.
            Cos[1] = (Math.Pow(Length[0], 2) + Math.Pow(Length[1], 2) - Math.Pow(Length[2], 2)) / (2 * Length[0] * Length[1]);
            Cos[2] = (Math.Pow(Length[1], 2) + Math.Pow(Length[2], 2) - Math.Pow(Length[0], 2)) / (2 * Length[1] * Length[2]);
            // Sines use the positive square root, which holds for interior angles between 0 and
            // 180 degrees.
            Sin[0] = Math.Pow(1 - Math.Pow(Cos[0], 2), 0.5);
            Sin[1] = Math.Pow(1 - Math.Pow(Cos[1], 2), 0.5);
            Sin[2] = Math.Pow(1 - Math.Pow(Cos[2], 2), 0.5);
            //
            // Calcolo modifica normali per lati non paralleli
            double[] t11 = new double[3];
            double[] t12 = new double[3];
            double[] t13 = new double[3];
            for (int v = 0; v <= 2; v++)
            {
                if (v == 2)
                {
                    v1 = 0;
                }
                else { v1 = v + 1; }
                a1 = nodes[v1].Point.X - nodes[v].Point.X;
                a2 = nodes[v1].Point.Y - nodes[v].Point.Y;
                a3 = nodes[v1].Point.Z - nodes[v].Point.Z;
                a4 = Math.Pow(Math.Pow(a1, 2) + Math.Pow(a2, 2) + Math.Pow(a3, 2), 0.5);
                t11[v] = a1 / a4;
                t12[v] = a2 / a4;
                t13[v] = a3 / a4;
                a5 = Normal[v].X - (Normal[v].X * t11[v] + Normal[v].Y * t12[v] + Normal[v].Z * t13[v]) * t11[v];
                a6 = Normal[v].Y - (Normal[v].X * t11[v] + Normal[v].Y * t12[v] + Normal[v].Z * t13[v]) * t12[v];
                a7 = Normal[v].Z - (Normal[v].X * t11[v] + Normal[v].Y * t12[v] + Normal[v].Z * t13[v]) * t13[v];
                a8 = Normal[v1].X - (Normal[v1].X * t11[v] + Normal[v1].Y * t12[v] + Normal[v1].Z * t13[v]) * t11[v];
                a9 = Normal[v1].Y - (Normal[v1].X * t11[v] + Normal[v1].Y * t12[v] + Normal[v1].Z * t13[v]) * t12[v];
                a10 = Normal[v1].Z - (Normal[v1].X * t11[v] + Normal[v1].Y * t12[v] + Normal[v1].Z * t13[v]) * t13[v];
                p11 = Math.Pow(Math.Pow(a5, 2) + Math.Pow(a6, 2) + Math.Pow(a7, 2), 0.5);
                p12 = Math.Pow(Math.Pow(a8, 2) + Math.Pow(a9, 2) + Math.Pow(a10, 2), 0.5);
                p1 = a5 / p11;
                p2 = a6 / p11;
                p3 = a7 / p11;
                p10 = a8 / p12;
                p11 = a9 / p12;
                p12 = a10 / p12;
                p13 = Math.Pow(Math.Pow(p1 + p10, 2) + Math.Pow(p2 + p11, 2) + Math.Pow(p3 + p12, 2), 0.5);
                NInt[v].X = (float)((p1 + p10) / p13);
                NInt[v].Y = (float)((p2 + p11) / p13);
                NInt[v].Z = (float)((p3 + p12) / p13);
            }
            //
            // Calcolo _vInt
            for (int v = 0; v <= 2; v++)
            {
                if (v == 2)
                {
                    v1 = 0;
                }
                else { v1 = v + 1; }
                // For edge v, running from node v to node v1 and wrapping from 2 back to 0,
                // vIntLat is the unit direction along the edge.
                vIntLat = Vector3.Normalize(nodes[v1].Point - nodes[v].Point);
                // Slat and S7 are planes through the edge containing the normal at its start and
                // end node respectively; their normal parts are summed below into NormalInt, a
                // direction between the two lateral planes.
                Slat = Operations.GetPlane(nodes[v].Point, nodes[v1].Point, nodes[v].Point + Normal[v]);
                Vector3 Plane11 = new Vector3(Slat.X, Slat.Y, Slat.Z);
                S7 = Operations.GetPlane(nodes[v].Point, nodes[v1].Point, nodes[v1].Point + Normal[v1]);
                Normal2 = new Vector3(S7.X, S7.Y, S7.Z);
                // When the two plane normals point opposite ways (dot product -1 or less), the
                // second is flipped so their sum does not cancel to zero before normalizing.
                if (Vector3.Dot(Plane11, Normal2) <= -1)
                {
                    Normal2 *= -1;
                }
                NormalInt = Vector3.Normalize(Plane11 + Normal2);
                // S6 passes through node v with normal NormalInt and serves as the mid-plane of
                // the lateral face for the projection below.
                S6 = Operations.GetPlane(nodes[v].Point, NormalInt);
                // NInt[v] lies in that mid-plane and is perpendicular to the edge direction.
                NInt[v] = Vector3.Cross(NormalInt, vIntLat);
                // Corners 0 and 1 are the bottom points (half thickness against the normal) and 2
                // and 3 the top points; edges 0 and 2 start the sequence at node v while edge 1
                // starts at node v1, so edge 1's corners run the other way along the edge.
                if (v == 0 || v == 2)
                {
                    VInt[v, 0] = nodes[v].Point - Vector3.Multiply(Normal[v], Thickness[v] / 2);
                    VInt[v, 1] = nodes[v1].Point - Vector3.Multiply(Normal[v1], Thickness[v1] / 2);
                    VInt[v, 2] = nodes[v1].Point + Vector3.Multiply(Normal[v1], Thickness[v1] / 2);
                    VInt[v, 3] = nodes[v].Point + Vector3.Multiply(Normal[v], Thickness[v] / 2);
                }
                else
                {
                    VInt[v, 0] = nodes[v1].Point - Vector3.Multiply(Normal[v1], Thickness[v1] / 2);
                    VInt[v, 1] = nodes[v].Point - Vector3.Multiply(Normal[v], Thickness[v] / 2);
                    VInt[v, 2] = nodes[v].Point + Vector3.Multiply(Normal[v], Thickness[v] / 2);
                    VInt[v, 3] = nodes[v1].Point + Vector3.Multiply(Normal[v1], Thickness[v1] / 2);
                }
                //
                // Calcolo punti VInt su piano Mezzeria (Normale xNormal)
                for (int r = 0; r < 4; r++)
                {
                    // Each corner is slid along NormalInt onto S6; when no intersection is found
                    // the offset corner is kept, an error is logged, and the method still returns
                    // true.
                    MyRay = new Ray(VInt[v, r], NormalInt);
                    bool intersects = Operations.FindIntersectionRayAndPlane(S6, MyRay, out CenterPoint);
                    if (intersects)
                    {
                        VInt[v, r] = CenterPoint;
                    } else
                    {
                        Logger.Log($"Error in VertexOperations>SetGeometry: Unable to find point on midle plane of vertex's lateral face. Ray{{{MyRay}}}, Plane{{{S6}}}", DebugLevel.Error);
                    }
                }
            }
            // Sistema di riferimento locale del vertice
            ReferenceSystem.e1 = nodes[1].Point - nodes[0].Point;
            ReferenceSystem.e1 = Vector3.Normalize(ReferenceSystem.e1);
            // e3 is the triangle's normal, so nodes 0, 1, 2 appear counterclockwise seen from +e3;
            // e2 = e3 × e1 then completes a right-handed orthonormal frame with its origin at node
            // 0.
            ReferenceSystem.e3 = Vector3.Cross(ReferenceSystem.e1, nodes[2].Point - nodes[0].Point);
            ReferenceSystem.e3 = Vector3.Normalize(ReferenceSystem.e3);
            ReferenceSystem.e2 = Vector3.Cross(ReferenceSystem.e3, ReferenceSystem.e1);
            ReferenceSystem.Origin = nodes[0].Point;
            //
            ComputeG(nodes);//Calcolo coordinate baricentro locali corrette
            //
            SetNormalUser();
            // Only solver calls replace Status with a fresh VertexState, discarding any previous
            // state; other calls keep it.
            if (SolverCall)
            {
                Status = new VertexState(Key);
            }
            return true;
        }
        /// <summary>
        /// Places the triangle in a local 2D (y, z) frame with edge 0 on the y axis centred at the
        /// origin, and node 2 found from Length[1] and the angle at node 1; index 3 repeats index 0
        /// to close the polygon. Relies on Length, Cos and Sin from SetGeometry.
        /// </summary>
        public double GetVolume()
        {
            double[] y = new double[4];
            double[] z = new double[4];
            y[0] = -Length[0] / 2;
            z[0] = 0;
            y[1] = Length[0] / 2;
            z[1] = 0;
            y[2] = Length[0] / 2 - Length[1] * Cos[1];
            z[2] = Length[1] * Sin[1];
            y[3] = y[0];
            z[3] = z[0];
            // Closed-form polynomial in the polygon coordinates and the three node thicknesses;
            // every term containing z[0], z[1] or z[3] is zero. Example: y = -1, 1, 0, -1 and z =
            // 0, 0, 1, 0 (Length[0] = 2, Length[1] = √2, Cos[1] = Sin[1] ≈ 0.707, area 1) with all
            // thicknesses 1 leaves only z[2] terms, which sum to 1, thickness times area.
            double val = -Thickness[0] * y[1] * z[0] / 6 - Thickness[1] * y[1] * z[0] / 6 - Thickness[2] * y[1] * z[0] / 12 - Thickness[0] * y[1] * z[0] / 12 + Thickness[1] * y[2] * z[0] / 12 - Thickness[0] * y[2] * z[0] / 12 + Thickness[0] * y[3] * z[0] / 6 + Thickness[1] * y[3] * z[0] / 12 + Thickness[2] * y[3] * z[0] / 12 + Thickness[0] * y[3] * z[0] / 6 + Thickness[0] * y[0] * z[1] / 6 + Thickness[1] * y[0] * z[1] / 6 + Thickness[2] * y[0] * z[1] / 12 + Thickness[0] * y[0] * z[1] / 12 - Thickness[0] * y[2] * z[1] / 12 - Thickness[1] * y[2] * z[1] / 6 - Thickness[2] * y[2] * z[1] / 6 - Thickness[0] * y[2] * z[1] / 12 - Thickness[0] * y[3] * z[1] / 12 + Thickness[2] * y[3] * z[1] / 12 - Thickness[1] * y[0] * z[2] / 12 + Thickness[0] * y[0] * z[2] / 12 + Thickness[0] * y[1] * z[2] / 12 + Thickness[1] * y[1] * z[2] / 6 + Thickness[2] * y[1] * z[2] / 6 + Thickness[0] * y[1] * z[2] / 12 - Thickness[0] * y[3] * z[2] / 12 - Thickness[1] * y[3] * z[2] / 12 - Thickness[2] * y[3] * z[2] / 6 - Thickness[0] * y[3] * z[2] / 6 - Thickness[0] * y[0] * z[3] / 6 - Thickness[1] * y[0] * z[3] / 12 - Thickness[2] * y[0] * z[3] / 12 - Thickness[0] * y[0] * z[3] / 6 + Thickness[0] * y[1] * z[3] / 12 - Thickness[2] * y[1] * z[3] / 12 + Thickness[0] * y[2] * z[3] / 12 + Thickness[1] * y[2] * z[3] / 12 + Thickness[2] * y[2] * z[3] / 6 + Thickness[0] * y[2] * z[3] / 6;
            return val;
        }
        #endregion
    }
}
