/*
 * Builds a fiber element with four corners, which may collapse to three, and turns its geometry
 * into spring stiffnesses for the interfaces it touches. Init loads the corner nodes from the
 * model singleton and measures the edges. It then picks a four- or three-corner geometry setup,
 * and on a solver call it attaches a fresh state and the material thickness. The stiffness and
 * face methods only read stored geometry, chiefly the face point table VInt and the point G, and
 * never compute it themselves. GetFiberProperties chains GetInd, GetIndOpp, GetVertici and
 * CheckSequencePoints to find the interface's face and its opposite, then projects the fiber
 * section between them.
 */
using EventLoggerAndDebug;
using MatrixManager;
using Microsoft.Xna.Framework;
using Objects.Material;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using Matematics = UtilityLibrary.Matematics;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
namespace Objects
{
    public partial class Fiber : ComputationalElement
    {
        #region Costruttori
        /// <summary>
        /// Takes the parent's key, type and layer, and copies only the first four node keys, so
        /// nodeKeys must hold at least four entries.
        /// </summary>
        public Fiber(Element parent, int materialKey, int[] nodeKeys, Vector3 normal, float thickness) : this()
        {
            _parentKey = parent.Key;
            _parentTypeElement = parent.TypeElem;
            _materialKey = materialKey;
            LayerKey = parent.LayerKey;
            _thickness = thickness;
            for (int i = 0; i < 4; i++) _nodeKeys[i] = nodeKeys[i]; 
        }
        #endregion
        #region GestioneGeometria

        /// <summary>
        /// Returns false when two or more edges are shorter than the node tolerance, and otherwise
        /// returns whatever the chosen geometry setup returns.
        /// </summary>
        public override bool Init(bool ShowAlert = true, bool SolverCall = false)
        {
            ModelLibrary.Collections ns = ModelLibrary.Model.GetIstance().Collections;
            Fiber fiber = this;
            SortedList<int, Node> nodes = new SortedList<int, Node>();
            int nullCount;
            bool result = false;
            // The SortedList is keyed 0..3 in corner order, so nodes[i] is the node of NodeKeys[i]
            // and the length steps below can index it directly.
            for (int i = 0; i < 4; i++) { Node node = ns.Nodes.Get(fiber.NodeKeys[i]).GetAs<Node>(); nodes.Add(i, node.GetAs<Node>()); }
            // Edge lengths follow the closed corner loop 0-1, 1-2, 2-3, 3-0, and Length[3] closes
            // the loop back to corner 0.
            fiber.Length[0] = Matematics.Operations.DistanceBetween(nodes[0].Point, nodes[1].Point);
            fiber.Length[1] = Matematics.Operations.DistanceBetween(nodes[1].Point, nodes[2].Point);
            fiber.Length[2] = Matematics.Operations.DistanceBetween(nodes[2].Point, nodes[3].Point);
            fiber.Length[3] = Matematics.Operations.DistanceBetween(nodes[3].Point, nodes[0].Point);
            nullCount = 0;
            for (int i = 0; i < 4; i++)
            {
                if (fiber.Length[i] < Operations.ToleranceNode) nullCount++;
            }
            // One short edge means two neighbouring corners coincide, so the fiber is set up as a
            // triangle. For example, corners 2 and 3 at the same point make Length[2] fall below
            // tolerance, nullCount becomes 1 and SetGeometry3 runs.
            result = false;
            if (nullCount == 0) result = SetGeometry4(ref nodes, ShowAlert);
            else if (nullCount == 1) result = SetGeometry3(ref nodes, ShowAlert);
            else Logger.Log("Warning in FiberOperations>SetGeometry: Unable to set geometry because an edge of fiber is zero length. Fiber [" + fiber.Key.ToString() + "]");

            // The state and thickness are reset only after a successful geometry step inside a
            // solver call. A template under MaterialKey that is not a FiberMaterial leaves
            // Thickness unchanged.
            if (result && SolverCall)
            {
                Status = new ElementStates.FiberState(Key);
                FiberMaterial mat = ns.Templates[MaterialKey] as FiberMaterial;
                if (mat != null)
                {
                    Thickness = mat.Thickness;
                }
            }

            return result;
        }

        /// <summary>
        /// Copies keys, layer and thickness only, and leaves lengths, VInt, G and Status as they
        /// were; Init recomputes the lengths. The loop runs over the source's key count, so
        /// _nodeKeys must be at least that long.
        /// </summary>
        public void CopyFrom(Fiber f)
        {
            _thickness = f._thickness;
            for (int i = 0; i < f.NodeKeys.Length; i++) _nodeKeys[i] = f.NodeKeys[i]; 
            _parentKey = f.ParentKey;
            _parentTypeElement = f.ParentTypeElement;
            _materialKey = f.MaterialKey;
            LayerKey = f.LayerKey;
        }
        

        /// <summary>
        /// Returns a 1-based edge number for an unordered pair of keys on consecutive corners, and
        /// 0 otherwise. For example, with keys {10,11,12,13}, GetEdge(13,10) gives 4 and
        /// GetEdge(10,12) gives 0. FindEdge numbers edges from 0 instead.
        /// </summary>
        public int GetEdge(int n1, int n2)
        {
            if ((n1 == NodeKeys[0] && n2 == NodeKeys[1]) || (n1 == NodeKeys[1] && n2 == NodeKeys[0])) return 1;
            if ((n1 == NodeKeys[1] && n2 == NodeKeys[2]) || (n1 == NodeKeys[2] && n2 == NodeKeys[1])) return 2;
            if ((n1 == NodeKeys[2] && n2 == NodeKeys[3]) || (n1 == NodeKeys[3] && n2 == NodeKeys[2])) return 3;
            if ((n1 == NodeKeys[3] && n2 == NodeKeys[0]) || (n1 == NodeKeys[0] && n2 == NodeKeys[3])) return 4;
            return 0;
        }
        /// <summary>
        /// Returns the 1-based corner position of a node key, or 0 when the key is absent; if keys
        /// repeat, the first corner wins.
        /// </summary>
        public int GetVert(int n)
        {
            for (int i = 0; i < 4; i++)
            {
                if (n == NodeKeys[i]) return i + 1;
            }
            return 0;
        }
        #endregion

        #region Matrici di affererenza
        /// <summary>
        /// Serialized as the AfferenceMatrices list with AfferenceMatrix items; the setter keeps
        /// the given list object rather than copying its items.
        /// </summary>
        [SerializeList("AfferenceMatrices", false, false, 0, "AfferenceMatrix", false, false)]
        public override List<AfferenceMatrix> Aff { get => _aff; set { _aff = value; } }
        #endregion

        #region ExportXNA
        public override int GetMaterialKey() { return _materialKey; }
        public override int[] GetNodeKeysList() { return NodeKeys; }
        public override Vector3 GetG() { return this.G; }
        #endregion

        #region ExportQuadlytica
        /// <summary>
        /// When both parents of the interface are QuadlyticL2R0, the section area and length come
        /// from projecting the fiber between opposite faces. Otherwise the plain polygon area of
        /// the points is used with lp set to Thickness. The projection path can reorder the
        /// caller's punti_fibra array in place. Example: E=1000, Area=0.02, lp=0.5 gives 20, or
        /// 2*1000*0.02/0.5 = 80 with UseL.
        /// </summary>
        public double GetFiberStiffness(ref Interface Interface, Vector3[] punti_fibra, double E,out double Area, out double lp, bool UseL = false)
        {
            if (Interface.ParentTypeElement1 == ElementTypeEnum.QuadlyticL2R0 && Interface.ParentTypeElement2 == ElementTypeEnum.QuadlyticL2R0)
            {
                lp = 0; Area = 0;
                var Gpoint = new Vector3();
                var coeff = new double[3];
                var bh = new double[4];

                // check is false here, so bh is not filled; only lp and Area are used by the
                // return below.
                GetFiberProperties(punti_fibra, ref Interface, VInt, ref lp, ref Gpoint, ref coeff, ref Area, ref bh, false);               
            }
            else
            {
                Area = Operations.Area(punti_fibra);
                lp = Thickness;
            }
            if (!UseL)
                return Math.Abs(E * Area);
            else return Math.Abs(2 * E * Area / lp);
        }
        #endregion
        /// <summary>
        /// Returns the side face 0..3 that the interface lies on, found either by its first two
        /// node keys matching a corner edge or by its first three 3D vertices lying in that face's
        /// plane. There is no break, so the last matching face wins. Index 4 means no side face
        /// matched.
        /// </summary>
        private int GetInd(Interface I)
        {
            int ind = -1;
            int numNodes = NumNodes();
            for (int f = 0; f < numNodes; ++f)
            {
                // The wrap f < 3 ? f + 1 : 0 pairs corner 3 with corner 0, so face 3 is the
                // closing edge.
                if ((I.NodeKeys[0] == NodeKeys[f] && I.NodeKeys[1] == NodeKeys[f < 3 ? f + 1 : 0]) || (I.NodeKeys[1] == NodeKeys[f] && I.NodeKeys[0] == NodeKeys[f < 3 ? f + 1 : 0])) ind = f;
                else if (Operations.IsPointInPlane(VInt[f, 0], VInt[f, 1], VInt[f, 2], I.VInt3D[0]) && Operations.IsPointInPlane(VInt[f, 0], VInt[f, 1], VInt[f, 2], I.VInt3D[1]) && Operations.IsPointInPlane(VInt[f, 0], VInt[f, 1], VInt[f, 2], I.VInt3D[2])) ind = f;
            }
            if (ind == -1) ind = 4;
            return ind;
        }
        /// <summary>
        /// Maps a face index to the face opposite it: for four corners 0↔2, 1↔3 and 4↔5; for three
        /// corners 0→2, 1→0, 2→1 and 4↔5. Any other input gives -1.
        /// </summary>
        public int GetIndOpp(int ind)
        {
            int out_ind = -1;
            if (NumNodes() == 3)
            {
                switch (ind)
                {
                    case 0: out_ind = 2; break;
                    case 1: out_ind = 0; break;
                    case 2: out_ind = 1; break;
                    case 4: out_ind = 5; break;
                    case 5: out_ind = 4; break;
                }
            }
            else
            {
                switch (ind)
                {
                    case 0: out_ind = 2; break;
                    case 1: out_ind = 3; break;
                    case 2: out_ind = 0; break;
                    case 3: out_ind = 1; break;
                    case 4: out_ind = 5; break;
                    case 5: out_ind = 4; break;
                }
            }
            return out_ind;
        }

        /// <summary>
        /// Gathers the four points of face i. Indices 0..3 copy the stored row VInt[i]. Faces 4 and
        /// 5 are assembled from points of rows 0 and 2. In the three-corner case the fourth point
        /// repeats the third, so the face degenerates to a triangle. Indices above 5 return four
        /// default zero vectors.
        /// </summary>
        public Vector3[] GetVertici(int i)
        {
            Vector3[] punti_fibra_T = new Vector3[4];
            if (i < 4)
                for (int jj = 0; jj < 4; ++jj) punti_fibra_T[jj] = VInt[i, jj];
            else if (i == 4)
            {
                if (NumNodes() == 3)
                {
                    punti_fibra_T[0] = VInt[0, 0];
                    punti_fibra_T[1] = VInt[0, 1];
                    punti_fibra_T[2] = VInt[2, 0];
                    punti_fibra_T[3] = punti_fibra_T[2];
                }
                else
                {
                    punti_fibra_T[0] = VInt[0, 0];
                    punti_fibra_T[1] = VInt[0, 1];
                    punti_fibra_T[2] = VInt[2, 1];
                    punti_fibra_T[3] = VInt[2, 0];
                }
            }
            else if (i == 5)
            {
                if (NumNodes() == 3)
                {
                    punti_fibra_T[0] = VInt[0, 3];
                    punti_fibra_T[1] = VInt[0, 2];
                    punti_fibra_T[2] = VInt[2, 3];
                    punti_fibra_T[3] = punti_fibra_T[2];
                }
                else
                {
                    punti_fibra_T[1] = VInt[0, 2];
                    punti_fibra_T[0] = VInt[0, 3];
                    punti_fibra_T[3] = VInt[2, 3];
                    punti_fibra_T[2] = VInt[2, 2];
                }
            }
            return punti_fibra_T;
        }
        /// <summary>
        /// Reorders the fiber points in place so their winding and starting corner follow the face
        /// VInt_Edge, and returns true when any swap or rotation happened.
        /// </summary>
        private bool CheckSequencePoints(Vector3[] VInt_Edge, ref Vector3[] punti_fibra)
        {
            bool resp = false;
            int i = 0;
            Vector3 temp = new Vector3();
            // If the face normal and the fiber-point normal point opposite ways, swapping points 1
            // and 3 reverses the fiber's winding.
            if (Vector3.Dot(Vector3.Cross(VInt_Edge[1] - VInt_Edge[0], VInt_Edge[3] - VInt_Edge[0]), Vector3.Cross(punti_fibra[1] - punti_fibra[0], punti_fibra[3] - punti_fibra[0])) < 0)
            {
                resp = true;
                temp = punti_fibra[1];
                punti_fibra[1] = punti_fibra[3]; punti_fibra[3] = temp;
            }
            //controllo se nel caso ci siano punti fibra non coincidenza fra direzioni interfaccia e fibra

            float[] tot = new float[4];
            float minPairSum;
            Vector3 actual_dir_fiber;
            // Builds a unit direction in the face plane that is perpendicular to edge 0-1, by
            // crossing the face normal with that edge. When point 3 coincides with point 0, edge
            // 0-2 stands in so the normal does not vanish.
            if ((VInt_Edge[3] - VInt_Edge[0]).Length() < Operations.ToleranceNode) actual_dir_fiber = Vector3.Normalize(Vector3.Cross(Vector3.Cross(VInt_Edge[1] - VInt_Edge[0], VInt_Edge[2] - VInt_Edge[0]), (VInt_Edge[1] - VInt_Edge[0])));
            else actual_dir_fiber = Vector3.Normalize(Vector3.Cross(Vector3.Cross(VInt_Edge[1] - VInt_Edge[0], VInt_Edge[3] - VInt_Edge[0]), (VInt_Edge[1] - VInt_Edge[0])));
            // This plane passes through edge 0-1 and the face normal; tot[i] below is how far each
            // fiber point lies from it along that direction.
            Vector4 plane_test = Operations.GetPlane(VInt_Edge[0], actual_dir_fiber);
            i = 0;
            Vector3 intersection = new Vector3();
            for (; i < 4; ++i)
            {
                Operations.FindIntersectionRayAndPlane(plane_test, new Ray(punti_fibra[i], actual_dir_fiber), out intersection); ;
                tot[i] = (intersection - punti_fibra[i]).Length();
            }


            // Searches the four cyclic pairs (3,0), (0,1), (1,2), (2,3) for the fiber side closest
            // to face edge 0-1. The pair (3,0) starts as best, and only a strictly smaller sum
            // replaces it, so ties keep the earlier pair.
            int pairStart = 3, pairEnd = 0;
            minPairSum = tot[pairStart] + tot[pairEnd];
            i = 0;
            for (; i < 3; ++i)
            {
                if (tot[i] + tot[i + 1] < minPairSum)
                {
                    pairStart = i; pairEnd = i + 1;
                    minPairSum = tot[pairStart] + tot[pairEnd];
                }
            }
            int index1 = pairStart;
            // Of the two points on that side, the one that starts it in the direction of edge 0→1
            // becomes the new first point.
            if (Vector3.Dot(VInt_Edge[1] - VInt_Edge[0], punti_fibra[pairEnd] - punti_fibra[pairStart]) < 0) index1 = pairEnd;

            // Shifting every index by 4 - index1 puts old point index1 at position 0 and keeps the
            // cyclic order. For example, index1=2 sends old points 2,3,0,1 to positions 0,1,2,3.
            int index2 = 4 - index1;
           
            if (index1 != 0)
            {
                resp = true;
                Vector3[] check = new Vector3[4];
                i = 0;
                for (; i < 4; ++i)
                {
                    check[i] = punti_fibra[i];
                }
                i = 0;
                for (; i < 4; ++i)
                {
                    int shiftedIndex = i + index2;
                    if (shiftedIndex >= 4) shiftedIndex -= 4;
                    punti_fibra[shiftedIndex] = check[i];
                }
            }
            return resp;
        }


        //v 4/2/22 aggiunta questa funzione per fornire anche bh --->soltanto usata per mwall compressione da pressoflessione
        public void GetFiberProperties(Vector3[] punti_fibra, ref Interface I, Vector3[,] VInt, ref double lp, ref Vector3 c, ref double[] Coeff, ref double Area, ref double[] bh, bool check)
        {
            int numNodes = NumNodes();
            Vector3[] temp_fiber = new Vector3[4];
            Vector3[] temp_fiber2 = new Vector3[4];
            int index = -1, index2 = -1;
            float centreU = 0, centreV = 0;
            Vector3[] intersection = new Vector3[4];
            Vector3[] VInt_Edge, VInt_Edge2;
            Vector3[] proj_plane_temp = new Vector3[4], proj_plane = new Vector3[4], Temp_X = new Vector3[4], Temp_Y = new Vector3[4], Temp_X_Y = new Vector3[4];
            Vector3[] temp_VInt = new Vector3[4];//v0.1 array modificato
            float[] tdu = new float[4];
            float[] tdv = new float[4];
            // Finds the face the interface lies on and its opposite, then aligns the fiber points
            // with the first face before mapping them across.
            index = GetInd(I);
            index2 = GetIndOpp(index);
            VInt_Edge = GetVertici(index);
            VInt_Edge2 = GetVertici(index2);
            bool check2 = CheckSequencePoints(VInt_Edge, ref punti_fibra);
            // Each fiber point gets intrinsic (u,v) coordinates on the near face. Their mean gives
            // the section centre, and the same (u,v) values placed on the far face give
            // proj_plane.
            Operations.GetIntrinsecCoordinates(out tdu, out tdv, VInt_Edge, punti_fibra, -1f);
            centreU = (tdu[0] + tdu[1] + tdu[2] + tdu[3]) / 4f; centreV = (tdv[0] + tdv[1] + tdv[2] + tdv[3]) / 4f;
            for (int f = 0; f < 4; ++f)
            {
                Operations.GetCoordinateFromIntrinsecSystem(tdu[f], tdv[f], VInt_Edge2, out proj_plane[f]);
            }
            Vector3 Coord_D1 = new Vector3();
            Operations.GetCoordinateFromIntrinsecSystem(centreU, centreV, VInt_Edge, out Coord_D1);
            Vector3 Coord_D2 = new Vector3();
            Operations.GetCoordinateFromIntrinsecSystem(centreU, centreV, VInt_Edge2, out Coord_D2);
            // lp is the distance between the centre's images on the two faces, and c is the unit
            // axis from near to far.
            lp = Vector3.Distance(Coord_D1, Coord_D2);
            c = Vector3.Normalize(Coord_D2 - Coord_D1);

            double const_term = Vector3.Dot(punti_fibra[0] - Coord_D1, c);
            // A local frame: axisY is the part of point 0's offset that is perpendicular to c,
            // and axisX completes a right-handed basis with c.
            Vector3 axisY = Vector3.Normalize(punti_fibra[0] - Coord_D1 - (float)const_term * c);
            Vector3 axisX = Vector3.Cross(axisY, c);
            // For each corner, the line from the fiber point to its far-face image is cut by the
            // planes through Coord_D1 and Coord_D2 that are normal to c. Both cuts are stored in
            // the local frame (axisX, axisY, c) relative to Coord_D1, so Temp_X has Z close to 0
            // and Temp_X_Y has Z close to lp.
            for (int f = 0; f < 4; ++f)
            {
                Vector3 dd = Vector3.Normalize(proj_plane[f] - punti_fibra[f]);
                float aa = Vector3.Dot(dd, c);
                // Dividing by aa, the cosine between dd and c, turns distance along c into
                // distance along dd. If dd is perpendicular to c, aa is zero and the float result
                // is infinite or NaN.
                float xxp = ((c.X) * (Coord_D1.X - punti_fibra[f].X) + (c.Y) * (Coord_D1.Y - punti_fibra[f].Y) + (c.Z) * (Coord_D1.Z - punti_fibra[f].Z)) / aa;
                float xxp1 = ((c.X) * (Coord_D2.X - punti_fibra[f].X) + (c.Y) * (Coord_D2.Y - punti_fibra[f].Y) + (c.Z) * (Coord_D2.Z - punti_fibra[f].Z)) / aa;
                Vector3 punti_temp = punti_fibra[f] + xxp * dd;
                Temp_X[f].X = Vector3.Dot(axisX, punti_temp - Coord_D1); Temp_X[f].Y = Vector3.Dot(axisY, punti_temp - Coord_D1); Temp_X[f].Z = Vector3.Dot(c, punti_temp - Coord_D1);
                Vector3 punti_temp1 = punti_fibra[f] + xxp1 * dd;
                Temp_X_Y[f].X = Vector3.Dot(axisX, punti_temp1 - Coord_D1); Temp_X_Y[f].Y = Vector3.Dot(axisY, punti_temp1 - Coord_D1); Temp_X_Y[f].Z = Vector3.Dot(c, punti_temp1 - Coord_D1);
            }

            // Coeff[0] applies the diagonal cross product to the change in the diagonals between
            // the two end sections, while Coeff[1] mixes end-section and change terms.
            Coeff[0] = 0.5 * (-(Temp_X[1].X - Temp_X[3].X - Temp_X_Y[1].X + Temp_X_Y[3].X) * (Temp_X[0].Y - Temp_X[2].Y - Temp_X_Y[0].Y + Temp_X_Y[2].Y) + (Temp_X[0].X - Temp_X[2].X - Temp_X_Y[0].X + Temp_X_Y[2].X) * (Temp_X[1].Y - Temp_X[3].Y - Temp_X_Y[1].Y + Temp_X_Y[3].Y));//areaNormalizzata di 2*Area
            Coeff[1] = 0.5 * (-(2 * Temp_X[0].X) * Temp_X[1].Y + 2 * Temp_X[2].X * Temp_X[1].Y + Temp_X_Y[0].X * Temp_X[1].Y - Temp_X_Y[2].X * Temp_X[1].Y - (Temp_X_Y[1].X - Temp_X_Y[3].X) * (Temp_X[0].Y - Temp_X[2].Y) + 2 * Temp_X[0].X * Temp_X[3].Y - 2 * Temp_X[2].X * Temp_X[3].Y - Temp_X_Y[0].X * Temp_X[3].Y + Temp_X_Y[2].X * Temp_X[3].Y + Temp_X[0].X * Temp_X_Y[1].Y - Temp_X[2].X * Temp_X_Y[1].Y + Temp_X[3].X * (-2 * Temp_X[0].Y + 2 * Temp_X[2].Y + Temp_X_Y[0].Y - Temp_X_Y[2].Y) - Temp_X[1].X * (-2 * Temp_X[0].Y + 2 * Temp_X[2].Y + Temp_X_Y[0].Y - Temp_X_Y[2].Y) - Temp_X[0].X * Temp_X_Y[3].Y + Temp_X[2].X * Temp_X_Y[3].Y);
            // Coeff[2] is half the cross product of the diagonals of the near-end section, which
            // is that section's signed area.
            Coeff[2] = 0.5 * (-(Temp_X[1].X - Temp_X[3].X) * (Temp_X[0].Y - Temp_X[2].Y) + (Temp_X[0].X - Temp_X[2].X) * (Temp_X[1].Y - Temp_X[3].Y));
            // The area can come out negative when the local points wind clockwise. In that case
            // Area and all three coefficients flip sign together, so they keep a consistent sign.
            Area = Operations.Area(Temp_X[0].X, Temp_X[0].Y, Temp_X[1].X, Temp_X[1].Y, Temp_X[2].X, Temp_X[2].Y, Temp_X[3].X, Temp_X[3].Y);
            if (Area <0)
            {  Area *= -1;
                for (int dnm = 0; dnm < 3; dnm++) Coeff[dnm] *= -1;
            }
            

            //V 4/2/22 setto bh
            if (check)
            {
                // bh[0] and bh[1] average the opposite sides of the near section, 0-1 with 3-2 and
                // 1-2 with 3-0. bh[2] and bh[3] do the same on the far-face points. For example, a
                // 0.3 by 0.2 rectangle gives bh[0]=0.3 and bh[1]=0.2.
                bh[0] = (Vector3.Distance(Temp_X[1], Temp_X[0]) + Vector3.Distance(Temp_X[3], Temp_X[2])) / 2;
                bh[1] = (Vector3.Distance(Temp_X[2], Temp_X[1]) + Vector3.Distance(Temp_X[3], Temp_X[0])) / 2;

                bh[2] = (Vector3.Distance(proj_plane[1], proj_plane[0]) + Vector3.Distance(proj_plane[3], proj_plane[2])) / 2;
                bh[3] = (Vector3.Distance(proj_plane[2], proj_plane[1]) + Vector3.Distance(proj_plane[3], proj_plane[0])) / 2;

            }

        }

        /// <summary>
        /// Uses half the interface area. With UseL it divides by h, the distance from G to the
        /// interface plane measured along the plane normal.
        /// </summary>
        public double GetOutOfPlaneSlidingStiffness(Interface I, double E, TypeModelTorsionEnum model, bool UseL = false)
        {
            double IK = 0;
            Vector4 plane = Operations.GetPlane(I.VInt3D[0], I.VInt3D[1], I.VInt3D[2]);
            Vector3 normal = new Vector3(plane.X, plane.Y, plane.Z);
            Vector3 intersection = new Vector3();
            // The plane comes from the first three interface vertices, and its normal components
            // are taken directly from the plane's X, Y and Z.
            Operations.FindIntersectionRayAndPlane(plane, new Ray(G, normal), out intersection);
            float h = (intersection - G).Length();

            #region Geometrico
            IK = I.Area() / 2f;
            #endregion
            if (UseL) return E * IK / h;
            else return E * IK;
        }
        /// <summary>
        /// Same as the out-of-plane case but with the full area. For example, E=1000, area 0.04 and
        /// h 0.1 give 400 with UseL, and 40 without it.
        /// </summary>
        public double GetSlidingStiffness(Interface I, double E, bool UseL = false)
        {
            double area = 0;
            Vector4 plane = Operations.GetPlane(I.VInt3D[0], I.VInt3D[1], I.VInt3D[2]);
            Vector3 normal = new Vector3(plane.X, plane.Y, plane.Z);
            Vector3 intersection = new Vector3();
            Operations.FindIntersectionRayAndPlane(plane, new Ray(G, normal), out intersection);
            float h = (intersection - G).Length();

            #region Geometrico
            area = I.Area();
            #endregion

            if (UseL) return E * area / h;
            else return E * area;
        }
        /// <summary>
        /// For an InterfaceMF, each spring takes an equal share of the Length by Thickness[0]
        /// strip. The lever arm is the distance from G to the mean of the four interface vertices.
        /// Both InterfaceMF overloads compute the same value.
        /// </summary>
        public double GetOutOfPlaneSlidingStiffness(InterfaceMF I, double E, TypeModelTorsionEnum model, bool UseL = false)
        {
            // Example: Length 1, Thickness[0] 0.3 and Nspring 10 give IPos 0.03; Nspring of zero
            // makes this division infinite.
            double IPos = I.Length * I.Thickness[0] / I.Nspring;
            Vector3 int_point = new Vector3
            {
                X = (I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X) / 4f,
                Y = (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y) / 4f,
                Z = (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z) / 4f
            };
            double l = Vector3.Distance(int_point, G);
            if (UseL) return E * IPos / l;
            else return E * IPos;
        }
        public double GetSlidingStiffness(InterfaceMF I, double E, bool UseL = false)
        {
            double IPos = I.Length * I.Thickness[0] / I.Nspring;
            Vector3 int_point = new Vector3
            {
                X = (I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X) / 4f,
                Y = (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y) / 4f,
                Z = (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z) / 4f
            };
            double l = Vector3.Distance(int_point, G);
            if (UseL) return E * IPos / l;
            else return E * IPos;
        }

        /// <summary>
        /// Sorts the interface's length and thickness so that l is the smaller one and thk the
        /// larger.
        /// </summary>
        public double GetOutTorsiaonalSlidingStiffness(Interface I, double E) //v 5/3/23 1 occhio qui inseriti parentesi di 4 !!!
        {
            double l = Operations.Min(I.Thickness[0], I.Length);
            double thk = Operations.Max(I.Thickness[0], I.Length);

            // Since thk ≥ l, thk/l is at least 1 and the bracket stays at or above 0.37, so T is
            // finite whenever l > 0. The returned value works out to E * l^4 * (thk/l - 0.63) / (3
            // * lambda).
            double T = 3 * thk / (l * ((thk / l) - 0.63));

            Vector3 int_point = new Vector3();
            int_point.X = (I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X) / 4f;
            int_point.Y = (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y) / 4f;
            int_point.Z = (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z) / 4f;
            // lambda is the distance from G to the centroid of the four interface vertices, and it
            // divides the stiffness.
            double lambda = Vector3.Distance(int_point, G);
            return E * thk * l * l * l / (T * lambda);
        }
        #region Sirio

        /// <summary>
        /// Array.IndexOf yields -1 for a missing key, so an absent node gives 0 and a present one
        /// gives its 1-based corner.
        /// </summary>
        public int RiconosciVertice(int nKey) => Array.IndexOf(NodeKeys, nKey) + 1;
        /// <summary>
        /// Corners 1 and 4 differ by 3, so that pair is reported as closing edge 4. Any other pair
        /// reports the lower corner; for example, keys at corners 2 and 3 give 2.
        /// </summary>
        public int RiconosciLato(int nKey1, int nKey2)
        {
            int n1 = RiconosciVertice(nKey1), n2 = RiconosciVertice(nKey2);
            if (Math.Abs(n1 - n2) > 2)
                return 4;
            return Math.Min(n1, n2);
        }
        #endregion Sirio


        #region new
        /// <summary>
        /// Negative edge numbers, such as the -1 from FindEdge, are ignored. Duplicates are not
        /// checked, and the list at Edge must already exist, which ClearInterfacesProperties
        /// ensures.
        /// </summary>
        public override void AssignInterfaceAfference(int InterfaceKey, int Edge)
        {
            if (Edge >= 0)
                Interfaces[Edge].Add(InterfaceKey);
        }
        //12/4/22 inseriti con sequenza di 3 nodi sul parametro d'ingresso
        public override int FindEdge(int[] NKeys, List<Vector3> NodeList)
        {
            // Matches by keys or by three points on a face plane, as GetInd does, but always over
            // four faces; the last match wins and 4 is the fallback. With fewer than three points
            // it returns -1 without searching.
            int edge = -1;
            if (NodeList.Count >= 3)
            {
                for (int d = 0; d < 4; ++d)
                {
                    if ((NKeys[0] == NodeKeys[d] && NKeys[1] == NodeKeys[d < 3 ? d + 1 : 0]) || (NKeys[1] == NodeKeys[d] && NKeys[0] == NodeKeys[d < 3 ? d + 1 : 0])) edge = d;
                    else if (Operations.IsPointInPlane(VInt[d, 0], VInt[d, 1], VInt[d, 2], NodeList[0]) && Operations.IsPointInPlane(VInt[d, 0], VInt[d, 1], VInt[d, 2], NodeList[1]) && Operations.IsPointInPlane(VInt[d, 0], VInt[d, 1], VInt[d, 2], NodeList[2])) edge = d;
                }
                if (edge == -1) edge = 4;
            }

            return edge;
        }
        /// <summary>
        /// Uses key matching only and returns a 0-based edge, with the last match winning, or -1
        /// when no edge matches.
        /// </summary>
        public override int FindEdge(int[] NKeys)
        {
            int edge = -1;

            for (int h = 0; h < 4; ++h)
            {
                if ((NKeys[0] == NodeKeys[h] && NKeys[1] == NodeKeys[h < 3 ? h + 1 : 0]) || (NKeys[1] == NodeKeys[h] && NKeys[0] == NodeKeys[h < 3 ? h + 1 : 0]))
                    edge = h;
            }
            return edge;
        }

        /// <summary>
        /// Empties every interface list and creates any missing one, so AssignInterfaceAfference
        /// can add to any slot afterwards.
        /// </summary>
        public override void ClearInterfacesProperties()
        {
            for (int d = 0; d < Interfaces.Length; d++)
            {
                if (Interfaces[d] != null)
                    Interfaces[d].Clear();
                else Interfaces[d] = new List<int>();
            }
        }


        #endregion


        #region PerSerializzazione

        /// <summary>
        /// Private bridges for the serializer convert between the stored XNA vectors and Point3d in
        /// both directions.
        /// </summary>
        [Serialize("G", null, true, int.MaxValue)]
        private Point3d g { get => _g.ToPlot(); set => _g = value.ToXNA(); }

        /// <summary>
        /// Each VInt point is serialized by its 1-based row and column, so VInt11 is _vInt[0,0] and
        /// VInt34 is _vInt[2,3].
        /// </summary>
        [Serialize("VInt11", null, true, int.MaxValue)]
        private Point3d vInt11 { get => _vInt[0, 0].ToPlot(); set => _vInt[0, 0] = value.ToXNA(); }

        [Serialize("VInt12", null, true, int.MaxValue)]
        private Point3d vInt12 { get => _vInt[0, 1].ToPlot(); set => _vInt[0, 1] = value.ToXNA(); }

        [Serialize("VInt13", null, true, int.MaxValue)]
        private Point3d vInt13 { get => _vInt[0, 2].ToPlot(); set => _vInt[0, 2] = value.ToXNA(); }

        [Serialize("VInt14", null, true, int.MaxValue)]
        private Point3d vInt14 { get => _vInt[0, 3].ToPlot(); set => _vInt[0, 3] = value.ToXNA(); }

        [Serialize("VInt21", null, true, int.MaxValue)]
        private Point3d vInt21 { get => _vInt[1, 0].ToPlot(); set => _vInt[1, 0] = value.ToXNA(); }

        [Serialize("VInt22", null, true, int.MaxValue)]
        private Point3d vInt22 { get => _vInt[1, 1].ToPlot(); set => _vInt[1, 1] = value.ToXNA(); }

        [Serialize("VInt23", null, true, int.MaxValue)]
        private Point3d vInt23 { get => _vInt[1, 2].ToPlot(); set => _vInt[1, 2] = value.ToXNA(); }

        [Serialize("VInt24", null, true, int.MaxValue)]
        private Point3d vInt24 { get => _vInt[1, 3].ToPlot(); set => _vInt[1, 3] = value.ToXNA(); }

        [Serialize("VInt31", null, true, int.MaxValue)]
        private Point3d vInt31 { get => _vInt[2, 0].ToPlot(); set => _vInt[2, 0] = value.ToXNA(); }

        [Serialize("VInt32", null, true, int.MaxValue)]
        private Point3d vInt32 { get => _vInt[2, 1].ToPlot(); set => _vInt[2, 1] = value.ToXNA(); }

        [Serialize("VInt33", null, true, int.MaxValue)]
        private Point3d vInt33 { get => _vInt[2, 2].ToPlot(); set => _vInt[2, 2] = value.ToXNA(); }

        [Serialize("VInt34", null, true, int.MaxValue)]
        private Point3d vInt34 { get => _vInt[2, 3].ToPlot(); set => _vInt[2, 3] = value.ToXNA(); }

        [Serialize("VInt41", null, true, int.MaxValue)]
        private Point3d vInt41 { get => _vInt[3, 0].ToPlot(); set => _vInt[3, 0] = value.ToXNA(); }

        [Serialize("VInt42", null, true, int.MaxValue)]
        private Point3d vInt42 { get => _vInt[3, 1].ToPlot(); set => _vInt[3, 1] = value.ToXNA(); }

        [Serialize("VInt43", null, true, int.MaxValue)]
        private Point3d vInt43 { get => _vInt[3, 2].ToPlot(); set => _vInt[3, 2] = value.ToXNA(); }

        [Serialize("VInt44", null, true, int.MaxValue)]
        private Point3d vInt44 { get => _vInt[3, 3].ToPlot(); set => _vInt[3, 3] = value.ToXNA(); }

        /// <summary>
        /// Only three NInt entries are serialized, as NInt1 to NInt3 for _nInt[0] to _nInt[2].
        /// </summary>
        [Serialize("NInt1", null, true, int.MaxValue)]
        private Point3d nInt1 { get => _nInt[0].ToPlot(); set => _nInt[0] = value.ToXNA(); }

        [Serialize("NInt2", null, true, int.MaxValue)]
        private Point3d nInt2 { get => _nInt[1].ToPlot(); set => _nInt[1] = value.ToXNA(); }

        [Serialize("NInt3", null, true, int.MaxValue)]
        private Point3d nInt3 { get => _nInt[2].ToPlot(); set => _nInt[2] = value.ToXNA(); }

        #endregion
    }
}
