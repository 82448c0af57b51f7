/*
 * Computes interface and fibre stiffness for a quad element, links interface degrees of freedom to
 * the quad's own, and picks quads hit by a view ray. GetFiberProperties carries a fibre footprint
 * from face indFace onto the opposite face and builds the section area along the fibre as a
 * quadratic. GetFiberStiffness integrates that quadratic into an axial stiffness. The sliding
 * stiffness overloads divide E times a tributary area by a distance from the centroid G to the
 * interface, and the Element overload chooses among them by law collocation and spring.
 * AssignInterfaceAfference appends to lists that ClearInterfacesProperties creates or empties.
 */
using ModelManagement;
using ResourcesManager;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary;
using XNALibrary.UIDeviceControl;

namespace Objects
{
    public partial class Quad : ComputationalElement
    {

        /// <summary>
        /// Takes the four fibre corners punti_fibra on face indFace. Through its ref arguments it
        /// returns the fibre length lp between the footprint centres on the two faces, the unit
        /// axis c, the section coefficients Coeff and the section Area through the first centre.
        /// When check is set it also returns mean side lengths in bh. punti_fibra is reordered in
        /// place to match the face's winding and corner order, so the caller's array comes back
        /// reordered.
        /// </summary>
        public void GetFiberProperties(Microsoft.Xna.Framework.Vector3[] punti_fibra, ref Interface I, Microsoft.Xna.Framework.Vector3[,] VInt, ref double lp, ref Microsoft.Xna.Framework.Vector3 c, ref double[] Coeff, ref double Area, ref double[] bh, bool check, int indFace)

        {
            Microsoft.Xna.Framework.Vector3 OG1 = new Microsoft.Xna.Framework.Vector3(), OG2 = new Microsoft.Xna.Framework.Vector3();
            int i;
            int id_diretto = indFace;
            int id_opposto = -1;
            float e1 = 0.0f, e2 = 0.0f;
            double ci, cj;
            Microsoft.Xna.Framework.Vector3 x;


            float[] ks_grande = new float[4];
            float[] kt_grande = new float[4];

            Microsoft.Xna.Framework.Vector3[] P1 = new Microsoft.Xna.Framework.Vector3[4];
            Microsoft.Xna.Framework.Vector3[] P2 = new Microsoft.Xna.Framework.Vector3[4];
            Microsoft.Xna.Framework.Vector3[] P3 = new Microsoft.Xna.Framework.Vector3[4];
            Microsoft.Xna.Framework.Vector3[] P4 = new Microsoft.Xna.Framework.Vector3[4];
            Microsoft.Xna.Framework.Vector3[] P5 = new Microsoft.Xna.Framework.Vector3[4];
            Microsoft.Xna.Framework.Vector3[] P6 = new Microsoft.Xna.Framework.Vector3[4];
            Microsoft.Xna.Framework.Vector3[] P7 = new Microsoft.Xna.Framework.Vector3[4];

            // Faces pair as 0 with 2, 1 with 3 and 4 with 5; any other indFace leaves id_opposto
            // at -1.
            switch (id_diretto)
            {
                case 0:
                    id_opposto = 2;
                    break;
                case 1:
                    id_opposto = 3;
                    break;
                case 2:
                    id_opposto = 0;
                    break;
                case 3:
                    id_opposto = 1;
                    break;
                case 4:
                    id_opposto = 5;
                    break;
                case 5:
                    id_opposto = 4;
                    break;
            }


            // P1 holds the corners of the direct face in stored VInt order.
            for (int z = 0; z < 4; z++)

            {

                P1[z] = VInt[id_diretto, z];

            }


            // Reverses the fibre winding when its normal, built from edges 0-1 and 0-3, points
            // against the face normal built the same way; swapping corners 1 and 3 negates that
            // normal.
            if (Microsoft.Xna.Framework.Vector3.Dot(Microsoft.Xna.Framework.Vector3.Cross(P1[1] - P1[0], P1[3] - P1[0]), Microsoft.Xna.Framework.Vector3.Cross(punti_fibra[1] - punti_fibra[0], punti_fibra[3] - punti_fibra[0])) < 0)
            {
                x = punti_fibra[1];
                punti_fibra[1] = punti_fibra[3];
                punti_fibra[3] = x;
            }

            if (Microsoft.Xna.Framework.Vector3.Dot(Microsoft.Xna.Framework.Vector3.Cross(P1[1] - P1[0], P1[3] - P1[0]), Microsoft.Xna.Framework.Vector3.Cross(punti_fibra[1] - punti_fibra[0], punti_fibra[3] - punti_fibra[0])) < 0)

            {
                Microsoft.Xna.Framework.Vector3 temp = punti_fibra[3];
                punti_fibra[3] = punti_fibra[1];
                punti_fibra[1] = temp;
            }


            //Metodo 5
            float[] distanze = new float[4];
            int i_picc;
            Microsoft.Xna.Framework.Vector3[] punti_fibra_temp;
            // For each cyclic shift i, sums the distances between fibre corner (i+z)%4 and face
            // corner z. The shift with the smallest sum best lines the fibre corners up with the
            // face corners.
            for (i = 0; i < 4; i++)
            {
                for (int z = 0; z < 4; z++)
                {
                    int index = (i + z) % 4;
                    distanze[i] += (punti_fibra[index] - P1[z]).Length();
                }
            }
            // i_picc is the index of the smallest total, that is, the chosen shift.
            i_picc = distanze.IndexOf(distanze.Min());
            punti_fibra_temp = new Microsoft.Xna.Framework.Vector3[4];

            for (i = 0; i < 4; i++)
            {
                punti_fibra_temp[i] = punti_fibra[i];
            }

            // Rotates the corners so the chosen shift starts at index 0. With i_picc = 2 the new
            // order is old corners 2, 3, 0, 1. Reading from the copy in punti_fibra_temp keeps the
            // rotation from using values it has already overwritten.
            for (i = 0; i < 4; i++)
            {
                punti_fibra[i] = punti_fibra_temp[(i_picc + i) % 4];
            }

            // Side faces 0 to 3 give the opposite corners in stored order. Faces 4 and 5 are read
            // backwards, so P2[k] is corner 3-k of the other face.
            if (id_diretto < 4)
            {
                for (i = 0; i < 4; i++)
                {
                    P2[i] = VInt[id_opposto, i];
                }
            }
            else
            {
                if (id_diretto == 4)
                {
                    P2[0] = VInt[5, 3];
                    P2[1] = VInt[5, 2];
                    P2[2] = VInt[5, 1];
                    P2[3] = VInt[5, 0];
                }
                else
                {
                    P2[0] = VInt[4, 3];
                    P2[1] = VInt[4, 2];
                    P2[2] = VInt[4, 1];
                    P2[3] = VInt[4, 0];
                }
            }

            // ks_grande and kt_grande are the intrinsic coordinates of each fibre corner inside
            // the P1 quad. e1 and e2 average them into the intrinsic centre of the footprint.
            UtilityLibrary.Matematics.Operations.GetIntrinsecCoordinates(out ks_grande, out kt_grande, P1, punti_fibra, -1);
            e1 = (ks_grande[0] + ks_grande[1] + ks_grande[2] + ks_grande[3]) / 4;
            e2 = (kt_grande[0] + kt_grande[1] + kt_grande[2] + kt_grande[3]) / 4;

            // P4 places each fibre corner at the same intrinsic coordinates on the opposite face.
            // OG1 and OG2 are the footprint centres on the two faces.
            for (i = 0; i < 4; i++)
            {
                UtilityLibrary.Matematics.Operations.GetCoordinateFromIntrinsecSystem(ks_grande[i], kt_grande[i], P2, out P4[i]);

            }
            UtilityLibrary.Matematics.Operations.GetCoordinateFromIntrinsecSystem(e1, e2, P1, out OG1);
            UtilityLibrary.Matematics.Operations.GetCoordinateFromIntrinsecSystem(e1, e2, P2, out OG2);



            // lp is the distance between the two centres, and c is the unit axis from OG1 toward
            // OG2.
            lp = (OG1 - OG2).Length();
            c = Microsoft.Xna.Framework.Vector3.Normalize(OG2 - OG1);
            // Builds a local frame (v, w, c). w is the part of corner 0's offset from OG1 that is
            // normal to the axis, and v = w × c completes the frame.
            ci = Microsoft.Xna.Framework.Vector3.Dot(punti_fibra[0] - OG1, c);
            var w = Microsoft.Xna.Framework.Vector3.Normalize(punti_fibra[0] - OG1 - (float)ci * c);
            var v = Microsoft.Xna.Framework.Vector3.Cross(w, c);

            for (i = 0; i < 4; i++)
            {

                P5[i].X = Microsoft.Xna.Framework.Vector3.Dot(v, punti_fibra[i] - OG1);
                P5[i].Y = Microsoft.Xna.Framework.Vector3.Dot(w, punti_fibra[i] - OG1);
                P5[i].Z = Microsoft.Xna.Framework.Vector3.Dot(c, punti_fibra[i] - OG1);

                P6[i].X = Microsoft.Xna.Framework.Vector3.Dot(v, P4[i] - OG1);
                P6[i].Y = Microsoft.Xna.Framework.Vector3.Dot(w, P4[i] - OG1);
                P6[i].Z = Microsoft.Xna.Framework.Vector3.Dot(c, P4[i] - OG1);

                // In this frame Z runs along the axis. Moving from P5 toward P6 by ci = P5.Z /
                // (P5.Z − P6.Z) reaches Z = 0, so P3 is where the corner line crosses the section
                // plane through OG1. cj reaches Z = lp, so P7 lies in the plane through OG2.
                // Example: P5.Z = 0.1, P6.Z = 1.1 and lp = 1 give ci = −0.1 and cj = 0.9.
                var div = (P5[i].Z - P6[i].Z);
                ci = (P5[i].Z) / div;
                cj = -(lp - P5[i].Z) / div;
                P3[i] = P5[i] + Microsoft.Xna.Framework.Vector3.Multiply((P6[i] - P5[i]), (float)ci);
                P7[i] = P5[i] + Microsoft.Xna.Framework.Vector3.Multiply((P6[i] - P5[i]), (float)cj);



            }


            // Take the section at parameter t as P3 + t(P7 − P3). Its area is half the cross
            // product of its two diagonals, a quadratic in t. Coeff[0] multiplies t², Coeff[1]
            // multiplies t, and Coeff[2] is the area at t = 0, the section through OG1; t = 1
            // gives the P7 section.
            Coeff[0] = 0.5 * (-(P3[1].X - P3[3].X - P7[1].X + P7[3].X) * (P3[0].Y - P3[2].Y - P7[0].Y + P7[2].Y) + (P3[0].X - P3[2].X - P7[0].X + P7[2].X) * (P3[1].Y - P3[3].Y - P7[1].Y + P7[3].Y));
            Coeff[1] = 0.5 * (-2 * P3[0].X * P3[1].Y + 2 * P3[2].X * P3[1].Y + P7[0].X * P3[1].Y - P7[2].X * P3[1].Y - (P7[1].X - P7[3].X) * (P3[0].Y - P3[2].Y) + 2 * P3[0].X * P3[3].Y - 2 * P3[2].X * P3[3].Y - P7[0].X * P3[3].Y + P7[2].X * P3[3].Y + P3[0].X * P7[1].Y - P3[2].X * P7[1].Y + P3[3].X * (-2 * P3[0].Y + 2 * P3[2].Y + P7[0].Y - P7[2].Y) - P3[1].X * (-2 * P3[0].Y + 2 * P3[2].Y + P7[0].Y - P7[2].Y) - P3[0].X * P7[3].Y + P3[2].X * P7[3].Y);
            Coeff[2] = 0.5 * (-(P3[1].X - P3[3].X) * (P3[0].Y - P3[2].Y) + (P3[0].X - P3[2].X) * (P3[1].Y - P3[3].Y));
            // Area is the signed area of the P3 section. A negative value flips the area and all
            // three coefficients together, so the quadratic keeps the same sign as the reported
            // Area.
            Area = UtilityLibrary.Matematics.Operations.Area(P3[0].X, P3[0].Y, P3[1].X, P3[1].Y, P3[2].X, P3[2].Y, P3[3].X, P3[3].Y, false);
            if (Area < 0)
            {
                Area *= -1;
                for (i = 0; i < 3; i++)
                {
                    Coeff[i] *= -1;
                }
            }
            else if (Area == 0)
            {
                // A zero area is only logged, and the coefficients are returned unchanged.
                EventLoggerAndDebug.Logger.Log("Error in GetFiberProperties: Area =0", EventLoggerAndDebug.DebugLevel.Important);
            }

            //determinazione dimensioni

            if (check)
            {
                //dimensioni minore
                bh[0] = (Microsoft.Xna.Framework.Vector3.Distance(P3[1], P3[0]) + Microsoft.Xna.Framework.Vector3.Distance(P3[3], P3[2])) / 2;
                // Like bh[0], which averages sides 0-1 and 2-3, bh[1] averages sides 1-2 and 3-0
                // of the P3 section through OG1. bh is written only when check is true.
                bh[1] = (Microsoft.Xna.Framework.Vector3.Distance(P3[2], P3[1]) + Microsoft.Xna.Framework.Vector3.Distance(P3[3], P3[0])) / 2;

                //dimensioni maggiore
                bh[2] = (Microsoft.Xna.Framework.Vector3.Distance(P4[1], P4[0]) + Microsoft.Xna.Framework.Vector3.Distance(P4[3], P4[2])) / 2;
                // bh[2] and bh[3] repeat this for P4, the fibre corners carried onto the opposite
                // face, in world coordinates.
                bh[3] = (Microsoft.Xna.Framework.Vector3.Distance(P4[2], P4[1]) + Microsoft.Xna.Framework.Vector3.Distance(P4[3], P4[0])) / 2;
            }
            return;
        }

        /// <summary>
        /// Returns E·A/h, where A is half the interface area and h is the distance from the
        /// centroid G to the interface plane. The ray from G along the plane normal gives the foot
        /// point of that distance. Example: E = 1000, interface area 2 and h = 0.5 give 2000.
        /// </summary>
        public virtual double GetOutOfPlaneSlidingStiffness(Interface I, double E, TypeModelTorsionEnum model)
        {
            var Area = I.Area() / 2;
            var plane = UtilityLibrary.Matematics.Operations.GetPlane(I.VInt3D[0], I.VInt3D[1], I.VInt3D[2]);
            var n = new Microsoft.Xna.Framework.Vector3(plane.X, plane.Y, plane.Z);
            var center = new Microsoft.Xna.Framework.Vector3();
            UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(plane, new Microsoft.Xna.Framework.Ray(G, n), out center);

            float h = (center - G).Length();
            return E * Area / h;
        }

        /// <summary>
        /// Same as the out-of-plane Interface overload but with the whole interface area, so it
        /// returns twice that value for the same interface.
        /// </summary>
        public virtual double GetSlidingStiffness(Interface I, double E)
        {
            var Area = I.Area();
            var plane = UtilityLibrary.Matematics.Operations.GetPlane(I.VInt3D[0], I.VInt3D[1], I.VInt3D[2]);
            var n = new Microsoft.Xna.Framework.Vector3(plane.X, plane.Y, plane.Z);
            var center = new Microsoft.Xna.Framework.Vector3();
            UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(plane, new Microsoft.Xna.Framework.Ray(G, n), out center);

            float h = (center - G).Length();
            return E * Area / h;
        }

        /// <summary>
        /// For an InterfaceMF, A is the share of Length × Thickness[0] carried by each of Nspring
        /// springs. h is the straight distance from G to the mean of the four VInt3D corners, not a
        /// distance along the normal. Example: Length 2, Thickness 0.5 and Nspring 4 give A = 0.25.
        /// </summary>
        public virtual double GetOutOfPlaneSlidingStiffness(InterfaceMF I, double E, TypeModelTorsionEnum model)
        {
            var Area = I.Length * I.Thickness[0] / I.Nspring;
            var center = new Microsoft.Xna.Framework.Vector3((I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X) * 0.25f, (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y) * 0.25f, (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z) * 0.25f);

            double h = Microsoft.Xna.Framework.Vector3.Distance(center, G);
            return E * Area / h;
        }

        /// <summary>
        /// Uses the same A and h as the InterfaceMF out-of-plane overload but divides by 2h, so it
        /// gives half that value.
        /// </summary>
        public virtual double GetSlidingStiffness(InterfaceMF I, double E)
        {
            var Area = I.Length * I.Thickness[0] / I.Nspring;
            var center = new Microsoft.Xna.Framework.Vector3((I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X) * 0.25f, (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y) * 0.25f, (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z) * 0.25f);

            double h = Microsoft.Xna.Framework.Vector3.Distance(center, G);
            return E * Area / (2 * h);
        }

        /// <summary>
        /// Returns E·J/h for a rectangular section a × b, with a the smaller of Thickness[0] and
        /// Length. J = b·a³/beta reduces to a³(b − 0.63a)/3, the usual rectangle torsion
        /// approximation. Example: a = 0.2 and b = 1 give beta ≈ 3.43 and J ≈ 0.00233. Because b ≥
        /// a, b/a − 0.63 is at least 0.37. h is measured to the corner mean.
        /// </summary>
        public virtual double GetOutTorsiaonalSlidingStiffness(Interface I, double E)
        {

            var a = UtilityLibrary.Matematics.Operations.Min(I.Thickness[0], I.Length);
            var b = UtilityLibrary.Matematics.Operations.Max(I.Thickness[0], I.Length);
            var beta = 3 * b / (a * (b / a - 0.63));
            var center = new Microsoft.Xna.Framework.Vector3((I.VInt3D[0].X + I.VInt3D[1].X + I.VInt3D[2].X + I.VInt3D[3].X) / 4, (I.VInt3D[0].Y + I.VInt3D[1].Y + I.VInt3D[2].Y + I.VInt3D[3].Y) / 4, (I.VInt3D[0].Z + I.VInt3D[1].Z + I.VInt3D[2].Z + I.VInt3D[3].Z) / 4);

            double h = Microsoft.Xna.Framework.Vector3.Distance(center, G);
            return E * b * a * a * a / (beta * h);
        }

        /// <summary>
        /// Returns the 1-based position of nKey in NodeKeys, or 0 when the key is absent.
        /// </summary>
        public virtual int RiconosciVertice(Int32 nKey)
        {
            return Array.IndexOf(NodeKeys, nKey) + 1;
        }

        /// <summary>
        /// Returns the edge that starts at the lower of the two vertex numbers. Vertices 1 and 4
        /// differ by 3 and give edge 4. Example: nodes at positions 2 and 3 give edge 2. An absent
        /// key counts as 0, so it yields 0 beside vertex 1 or 2 and 4 beside vertex 3 or 4.
        /// </summary>
        public virtual int RiconosciLato(Int32 nKey1, Int32 nKey2)
        {
            int vertex1 = RiconosciVertice(nKey1);
            int vertex2 = RiconosciVertice(nKey2);

            if (Math.Abs(vertex1 - vertex2) > 2)
            {
                return 4;
            }
            else
            {
                if (vertex1 > vertex2)
                {
                    return vertex2;
                }
                else
                {
                    return vertex1;
                }
            }
        }

        /// <summary>
        /// Appends without checking for duplicates; the list at Edge must already exist.
        /// </summary>
        public override void AssignInterfaceAfference(Int32 InterfaceKey, int Edge)
        {
            Interfaces[Edge].Add(InterfaceKey);
        }

        /// <summary>
        /// Appends to the InterfacesMF list at Edge in the same way, with the same rules.
        /// </summary>
        public override void AssignInterfaceMFAfference(Int32 InterfaceKey, int Edge)
        {
            InterfacesMF[Edge].Add(InterfaceKey);
        }

        /// <summary>
        /// Finds the face index that holds a connection. A face matches when its two keys are
        /// consecutive NodeKeys (i pairs with i+1, and 3 wraps to 0), or when the first three
        /// NodeList points lie in the plane of VInt face i. The loop does not stop at a match, so
        /// the last matching index wins. Fewer than three points, or no match, logs and returns -1.
        /// </summary>
        public override int FindEdge(Int32[] NKeys, List<Microsoft.Xna.Framework.Vector3> NodeList)
        {
            int edge = -1;
            if (NodeList.Count >= 3)
            {
                //check if nodi are on quad's vertices
                for (int i = 0; i < 6; i++)
                {
                    if (NKeys[0] == NodeKeys[i] && NKeys[1] == NodeKeys[(i < 3) ? i + 1 : 0] || NKeys[1] == NodeKeys[i] && NKeys[0] == NodeKeys[(i < 3) ? i + 1 : 0])
                    {
                        edge = i;
                    }
                    //check if Nodi are on the face
                    else if (UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], NodeList[0]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], NodeList[1]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], NodeList[2]))
                    {
                        edge = i;
                    }
                }
            }
            if (edge < 0)
            {
                EventLoggerAndDebug.Logger.Log("Error in Quad.FindEdge(): index not found!", EventLoggerAndDebug.DebugLevel.Important);
            }

            return edge;
        }

        /// <summary>
        /// Empties every list in Interfaces and InterfacesMF and creates any list that is null,
        /// keeping the array sizes; the arrays themselves must already be allocated.
        /// </summary>
        public override void ClearInterfacesProperties()
        {
            for (int i = 0; i < Interfaces.Length; i++)
            {
                if (Interfaces[i] != null)
                {
                    Interfaces[i].Clear();
                }
                else
                {
                    Interfaces[i] = new List<int>();
                }
            }

            for (int i = 0; i < InterfacesMF.Length; i++)
            {
                if (InterfacesMF[i] != null)
                {
                    InterfacesMF[i].Clear();
                }
                else
                {
                    InterfacesMF[i] = new List<int>();
                }
            }
        }

        #region serialization
        /// <summary>
        /// These private Point3d properties let the serializer read and write the XNA vectors under
        /// these names, converting with ToPlot and ToXNA. The two line-point setters write into
        /// LoadTemplateLinePoints, which must already hold at least two entries.
        /// </summary>
        [Serialize("LoadTemplateLinePoint1")]
        private Point3d loadTemplateLinePoint1 { get { return LoadTemplateLinePoints[0].ToPlot(); } set { LoadTemplateLinePoints[0] = value.ToXNA(); } }
        [Serialize("LoadTemplateLinePoint2")]
        private Point3d loadTemplateLinePoint2 { get { return LoadTemplateLinePoints[1].ToPlot(); } set { LoadTemplateLinePoints[1] = value.ToXNA(); } }
        [Serialize("LoadTemplatePointPoint")]
        private Point3d loadTemplatePointPoint { get { return LoadTemplatePointPoint.ToPlot(); } set { LoadTemplatePointPoint = value.ToXNA(); } }
        [Serialize("Normal1")]
        private Point3d normal1 { get { return Normal1.ToPlot(); } set { Normal1 = value.ToXNA(); } }
        [Serialize("Normal2")]
        private Point3d normal2 { get { return Normal2.ToPlot(); } set { Normal2 = value.ToXNA(); } }
        [Serialize("Normal3")]
        private Point3d normal3 { get { return Normal3.ToPlot(); } set { Normal3 = value.ToXNA(); } }
        [Serialize("Normal4")]
        private Point3d normal4 { get { return Normal4.ToPlot(); } set { Normal4 = value.ToXNA(); } }
        [Serialize("G")]
        private Point3d g { get { return G.ToPlot(); } set { G = value.ToXNA(); } }
        #endregion


        /// <summary>
        /// Decides whether dof i (0-based) can hold the displacement U along dir. j starts as a
        /// position inside a block of seven derived from i. It is replaced by m + 1 whenever
        /// Aff[m]'s first dof equals i + 1, and a later match wins.
        /// </summary>
        public override bool CheckDofForMaxDisplacement(double U, int i, Microsoft.Xna.Framework.Vector3 dir)
        {
            int k = UtilityLibrary.Matematics.Operations.Arrotonda(Convert.ToDouble(i + 1) / 7.0);//rappresenta il numero della terns a cui appartiene il gdl qualunque esso sia di una trave
            int j = i + 1 - (k - 1) * 7;//rappresenta la posizione all'interno della terna corrispondente al gdl

            //Verifico il numero del nodo a cui appartiene il tetto i e se appartienein effetti a questa trave

            for (int m = 0; m < Aff.Count; m++)
            {
                // Both branches break, so only the first dof of each afference is compared.
                foreach (int gdl in Aff[m].Gdl)
                {
                    if (i + 1 != gdl)
                    {
                        break;
                    }

                    j = m + 1;
                    break;
                }
            }

            // Positions 1 to 3 pass when that component of dir and U have opposite signs or their
            // product is zero. Any j above 3 passes, and j of 0 or less fails.
            if (j == 1 && dir.X * U <= 0)
            {
                return true;
            }
            else if (j == 2 && dir.Y * U <= 0)
            {
                return true;
            }
            else if (j == 3 && dir.Z * U <= 0)
            {
                return true;
            }
            else if (j > 3)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the largest magnitude in Status.U, taken from its minimum and maximum. Example:
        /// extremes −3 and 2 give 3.
        /// </summary>
        public override double MaxU()
        {
            return Math.Max(Math.Abs(Status.U.Min()), Math.Abs(Status.U.Max()));
        }




        /// <summary>
        /// Applies self weight downward along −Z, scaled by the gravity combination coefficient,
        /// and turns it into a nodal static load over the element's nodes. Only the entry at index
        /// 2 of the result is stored, as GravityLoad.
        /// </summary>
        public override void SetGravityLoads(Loads.CombinationCoefficientData CombCoeffGravity)
        {
            var listNodes = getNodes(null);
            var gravityLoad = ComputeSelfWeightLoad(-Microsoft.Xna.Framework.Vector3.UnitZ * CombCoeffGravity.Value);
            var _x = ComputeStaticLoadInternal(listNodes, gravityLoad.GetAs<Loads.StaticLoad>());
            GravityLoad = (float)_x[2];
        }

        public override int ComputeInterfaceAfference(ModelLibrary.Model model, Interface I, Node myNode1, Node myNode2, int gdl, int i)
        {
            var element = this;
            int err = 0;
            int k1, k2, k3;
            int[] j = new int[2];
            MatrixManager.AfferenceMatrix atemp1 = new MatrixManager.AfferenceMatrix();
            MatrixManager.AfferenceMatrix atemp2 = new MatrixManager.AfferenceMatrix();
            MatrixManager.AfferenceMatrix atemp3 = new MatrixManager.AfferenceMatrix();

            if (i == 0)
            {
                k1 = 0;
                k2 = 1;
                k3 = 4;

                gdl = Interface.GetFlexionalGdl();//Alfa2/3
                j[0] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl();
                j[1] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 1;
            }
            else
            {
                k1 = 3;
                k2 = 2;
                k3 = 5;

                gdl = Interface.GetFlexionalGdl() + 1;//Alfa2/3
                j[0] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 2;
                j[1] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 3;
            }

            //costruisco le colonne della matrice



            //per fare ciò devo prendere i punti di interfaccia dal quad e fare un'afferenza del punto, ma non ancora in modo lineare!
            //in pratica devo richiamare computeInterfaceAfference dalla classe quad


            atemp1 = this.PointAfference(myNode1.Point, I, 2);
            atemp2 = this.PointAfference(myNode2.Point, I, 2);
            atemp3 = this.PointAfference(myNode2.Point, I, 1);


            // Rows k1 and k2 take the afference of node 1 and node 2 with selector 2, and row gdl
            // takes node 2 with selector 1. SetThrough passes each one through element.Aff.
            I.Aff[k1].SetThrough(element.Aff, atemp1, 1);
            I.Aff[k2].SetThrough(element.Aff, atemp2, 1);
            I.Aff[gdl].SetThrough(element.Aff, atemp3, 1);

            //muovo i punti per la rotazione attono alla normale a seconda dell'orientamento dell'asse
            if (System.Math.Abs(I.ReferenceSystem.e1.X) > 0.0001)
            {
                // Row k3 gathers the first dof of Aff[3], Aff[4] and Aff[5], each weighted by the
                // matching component of the interface axis e1. A component below 1e-4 in size adds
                // no term.
                I.Aff[k3].Add_Gdl(element.Aff[3].Read_Gdl(0));
                I.Aff[k3].Add_Alfa(I.ReferenceSystem.e1.X);
            }

            if (System.Math.Abs(I.ReferenceSystem.e1.Y) > 0.0001)
            {
                I.Aff[k3].Add_Gdl(element.Aff[4].Read_Gdl(0));
                I.Aff[k3].Add_Alfa(I.ReferenceSystem.e1.Y);
            }

            if (System.Math.Abs(I.ReferenceSystem.e1.Z) > 0.0001)
            {
                //quelli vanno afferiti alla rotazione attono z di this
                I.Aff[k3].Add_Gdl(element.Aff[5].Read_Gdl(0));
                I.Aff[k3].Add_Alfa(I.ReferenceSystem.e1.Z);
            }

            // The two sliding rows j[0] and j[1] take node 1 and node 2 with selector 3.
            atemp3 = this.PointAfference(myNode1.Point, I, 3);
            I.Aff[j[0]].SetThrough(this.Aff, atemp3, 1);

            atemp3 = this.PointAfference(myNode2.Point, I, 3);
            I.Aff[j[1]].SetThrough(this.Aff, atemp3, 1);

            return err;
        }


        /// <summary>
        /// Returns the visible quad whose face is hit nearest along the ray, together with that
        /// distance and the face id from IsFaceSelected. Nothing is found while quads are hidden in
        /// the drawing settings. With NotGenerated set, only quads whose ParentTypeElement is Quad
        /// are tested.
        /// </summary>
        public static bool CatchFaceSelected(ViewDirectionEnum _viewdiretion, ViewTypeEnum ViewType, Microsoft.Xna.Framework.Ray ray, bool NotGenerated, out Quad quad, out float? Distance,out int idFace)
        {

            var model = ModelLibrary.Model.GetIstance();
            var visibleQuad = model.Collections;
            bool found = false;


            quad = null;
            Distance = null;
            idFace = -1;

            if (ModelDrawer.QuadSettings.IsVisible == false)
            {
                return found;
            }

            // Ray is a struct, so this normalizes only this method's copy of the direction.
            ray.Direction.Normalize();
            float? minDistance = null;
            float? distanceCurrent1 = null;
            int myKey = 0;
            int id= -1;
            int selectedId = -1;
            bool checkIfNotGenerated = true;
            foreach (var item in visibleQuad.Quads.Collection.Values)
            {
                if (NotGenerated)
                {
                    checkIfNotGenerated = item.ParentTypeElement == ElementTypeEnum.Quad;
                }

                if (item.IsVisible() && checkIfNotGenerated)
                {
                    if (item.IsFaceSelected(ray, ModelDrawer.QuadSettings.IsShrink, out distanceCurrent1, out id))
                    {
                        found = true;
                        // The strict comparison keeps the first quad found at an equal distance. A
                        // null distance never replaces a minimum already stored.
                        if (minDistance == null || distanceCurrent1 < minDistance)
                        {
                            selectedId = id;
                            minDistance = distanceCurrent1;
                            myKey = item.Key;
                        }
                    }
                }
            }

            if (found && visibleQuad.Quads.Collection.ContainsKey(myKey))
            {
                quad = visibleQuad.Quads.Get(myKey).GetAs<Quad>();
                Distance = minDistance;
                idFace = selectedId;
            }
            return found;
        }

        /// <summary>
        /// Runs the same nearest-hit search with IsRayIntersect under the current extrude and
        /// shrink settings, and reports no face id.
        /// </summary>
        public static bool CatchNearRayIntersected(ViewDirectionEnum _viewdiretion, ViewTypeEnum ViewType, Microsoft.Xna.Framework.Ray ray, bool NotGenerated, out Quad quad, out float? Distance)
        {

            var model = ModelLibrary.Model.GetIstance();
            var visibleQuad = model.Collections;
            bool found = false;


            quad = null;
            Distance = null;
            if (ModelDrawer.QuadSettings.IsVisible == false)
            {
                return found;
            }

            ray.Direction.Normalize();
            int myKey = 0;
            bool checkIfNotGenerated = true;
            float? MinDistance = null;
            float? DistanceCurrent;
            // MaxDegreeOfParallelism = 1 runs one iteration at a time, so the captured found,
            // MinDistance, myKey and DistanceCurrent are updated in sequence.
            Parallel.ForEach(visibleQuad.Quads.Collection.Values, new ParallelOptions() { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
              {
                  var item = _obj;
                  {
                      // checkIfNotGenerated stays true when NotGenerated is false, because it is
                      // reassigned only inside this branch.
                      if (NotGenerated)
                      {
                          checkIfNotGenerated = item.ParentTypeElement == ElementTypeEnum.Quad;
                      }

                      if (item.IsVisible() && checkIfNotGenerated)
                      {
                          if (item.IsRayIntersect(ray, ModelDrawer.QuadSettings.IsExtruded, ModelDrawer.QuadSettings.IsShrink, out DistanceCurrent))
                          {
                              found = true;
                              if (MinDistance == null || DistanceCurrent < MinDistance)
                              {
                                  MinDistance = DistanceCurrent;
                                  myKey = item.Key;
                              }

                          }
                      }
                  }

              }
            );
            if (found && visibleQuad.Quads.Collection.ContainsKey(myKey))
            {
                quad = visibleQuad.Quads.Get(myKey).GetAs<Quad>();
                Distance = MinDistance;
            }
            return found;
        }

        /// <summary>
        /// This variant ignores both the global quad visibility and each quad's IsVisible. It tests
        /// every quad as extruded and not shrunk, with IsRayIntersect's extra flag set.
        /// </summary>
        public static bool CatchNearRayIntersectedBridge(ViewDirectionEnum _viewdiretion, ViewTypeEnum ViewType, Microsoft.Xna.Framework.Ray ray, bool NotGenerated, out Quad quad, out float? Distance)
        {

            var model = ModelLibrary.Model.GetIstance();
            var visibleQuad = model.Collections;
            bool found = false;


            quad = null;
            Distance = null;

            ray.Direction.Normalize();
            int myKey = 0;
            bool checkIfNotGenerated = true;
            float? MinDistance = null;
            float? DistanceCurrent;
            Parallel.ForEach(visibleQuad.Quads.Collection.Values, new ParallelOptions() { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
            {
                var item = _obj;
                {
                    if (NotGenerated)
                    {
                        checkIfNotGenerated = item.ParentTypeElement == ElementTypeEnum.Quad;
                    }

                    if (checkIfNotGenerated)
                    {
                        if (item.IsRayIntersect(ray, true, false, out DistanceCurrent,true))
                        {
                            found = true;
                            if (MinDistance == null || DistanceCurrent < MinDistance)
                            {
                                MinDistance = DistanceCurrent;
                                myKey = item.Key;
                            }

                        }
                    }
                }

            }
            );
            if (found && visibleQuad.Quads.Collection.ContainsKey(myKey))
            {
                quad = visibleQuad.Quads.Get(myKey).GetAs<Quad>();
                Distance = MinDistance;
            }
            return found;
        }

        /// <summary>
        /// Returns the four corners of a face under a shifted numbering: idFace 0 reads VInt face
        /// 4, 1 reads face 5, and any other value k reads face k − 2, so idFace 3 reads face 1.
        /// </summary>
        public List<Microsoft.Xna.Framework.Vector3> GetNodeList(Int32 idFace)
        {
            var quad = this;
            var Result = new List<Microsoft.Xna.Framework.Vector3>();

            switch (idFace)
            {
                case 0:
                    for (int i = 0; i < 4; i++)
                    {
                        Result.Add(quad.VInt[4, i]);
                    }
                    break;
                case 1:
                    for (int i = 0; i < 4; i++)
                    {
                        Result.Add(quad.VInt[5, i]);
                    }
                    break;
                default:
                    idFace = idFace - 2;
                    for (int i = 0; i < 4; i++)
                    {
                        Result.Add(quad.VInt[idFace, i]);
                    }
                    break;
            }
            return Result;
        }

        /// <summary>
        /// A quad is visible when both the quad layer and the quad itself are shown. In the User
        /// view, and in every view that ViewDirectionManager does not class as 3D, it is hidden
        /// once two or more of its four nodes fall outside the band between the bottom and top
        /// drawing planes. In the Master view only quads whose ParentTypeElement is Quad stay
        /// visible.
        /// </summary>
        public override bool IsVisible(ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType)
        {

            var quad = this;
            var model = ModelLibrary.Model.GetIstance();
            var _Collections = model.Collections;
            bool IsVisible = ModelDrawer.QuadSettings.IsVisible && quad.Visible;
            if (IsVisible)
            {

                if (ViewDirection == ViewDirectionEnum.User)
                {
                    bool r = true;
                    int countPointnotInPlane = 0;
                    for (int i_p = 0; i_p < 4; i_p++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(_Collections.Nodes.Collection[quad.NodeKeys[i_p]].Point, false, false))
                        {
                            r = r && true;
                        }
                        else
                        {
                            r = r && false;
                            countPointnotInPlane++;
                        }
                    }

                    // r is false whenever any node lies outside, so this test reduces to
                    // countPointnotInPlane > 1, and one stray node leaves the quad visible.
                    if (!r && countPointnotInPlane > 1)
                    {
                        IsVisible = false;
                    }
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    bool r = true;
                    int countPointnotInPlane = 0;
                    for (int i_p = 0; i_p < 4; i_p++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(_Collections.Nodes.Collection[quad.NodeKeys[i_p]].Point, false, false))
                        {
                            r = r && true;
                        }
                        else
                        {
                            r = r && false;
                            countPointnotInPlane++;
                        }
                    }

                    if (!r && countPointnotInPlane > 1)
                    {
                        IsVisible = false;
                    }
                }

            }
            if (ViewType == ViewTypeEnum.Master)
            {
                if (quad.ParentTypeElement !=ElementTypeEnum.Quad)
                {
                    IsVisible = false;
                }
            }
            return IsVisible;
        }

        /// <summary>
        /// Sliding stiffness of an interface spring on this quad, chosen as in
        /// SolidOperations.GetSlidingStiffness: the in-plane sliding laws give the in-plane
        /// sliding stiffness, spring 1 of the two-spring torsion model the torsional one, the
        /// others the out-of-plane sliding stiffness.
        /// </summary>
        public double GetSlidingStiffness(Element eI, Objects.ConstitutiveLaw.ConstitutiveLawBase Law, Spring spring, TypeModelTorsionEnum typemodel)
        {
            // WS stays 0 when eI is neither an Interface nor an InterfaceMF.
            double WS = 0.0;
            double E = Law.E;
            if (Law.Collocation == ConstitutiveLawCollocation.InplaneSlidingHorizontal ||
                Law.Collocation == ConstitutiveLawCollocation.InplaneSlidingVertical ||
                Law.Collocation == ConstitutiveLawCollocation.InplaneSlidingDir3)
            {
                if (eI.TypeElem == ElementTypeEnum.Interface)
                    WS = GetSlidingStiffness(eI as Interface, E);
                else if (eI.TypeElem == ElementTypeEnum.InterfaceMF)
                    WS = GetSlidingStiffness(eI as InterfaceMF, E);
            }
            else
            {
                // The torsion case is checked before the element type, and only spring key 1 under
                // the two-spring model takes it.
                if (spring.Key == 1 && typemodel == TypeModelTorsionEnum.TwoSprings)
                    WS = GetOutTorsiaonalSlidingStiffness(eI as Interface, E);
                else if (eI.TypeElem == ElementTypeEnum.Interface)
                    WS = GetOutOfPlaneSlidingStiffness(eI as Interface, E, typemodel);
                else if (eI.TypeElem == ElementTypeEnum.InterfaceMF)
                    WS = GetOutOfPlaneSlidingStiffness(eI as InterfaceMF, E, typemodel);
            }
            return WS;
        }

        /// <summary>
        /// Forwards to the Interface overload with the elastic modulus of the law (as Vertex).
        /// </summary>
        public void GetFiberStiffness(Interface I, Microsoft.Xna.Framework.Vector3[] punti_fibra, Objects.ConstitutiveLaw.ConstitutiveLawBase law,
          out double k, out double area, out double length, int indFace)
        {
            k = GetFiberStiffness(ref I, punti_fibra, law.E, out area, out length, indFace);
        }

        /// <summary>
        /// Stiffness of the fibre running from face indFace to the opposite face, as
        /// Vertex.GetFiberStiffness: E over the compliance ∫ dx / A(x) of the fibre, whose section
        /// A(x) = Coeff[0]x² + Coeff[1]x + Coeff[2] comes from GetFiberProperties, integrated over
        /// half the fibre length; only the component of the fibre axis along e2 of the interface
        /// frame counts. Area is the smaller of the sections at the two integration limits.
        /// </summary>
        public double GetFiberStiffness(ref Interface Interface, Microsoft.Xna.Framework.Vector3[] punti_fibra, double E, out double Area, out double lp, int IndFace)
        {
            double[] d = new double[3];
            double[] Pa = new double[4];
            Microsoft.Xna.Framework.Vector3 Normale = default;
            lp = 0; Area = 0;

            // d receives the section coefficients and Normale the fibre axis. Pa stays unwritten
            // because check is false.
            GetFiberProperties(punti_fibra, ref Interface, VInt, ref lp, ref Normale, ref d, ref Area, ref Pa, false, IndFace);

            double Ac;
            // The parameter t runs from 0 at the section through OG1 to 1 at the opposite face, so
            // an upper limit of 0.5 integrates over half the fibre.
            double x3_ints = 0.5d;
            double disc = Math.Pow(d[1], 2) - 4.0 * d[0] * d[2];
            // A near-zero or negative d[0] is treated as a linear or constant section. A constant
            // section gives 0.5/d2. A linear one gives ln|t + d2/d1| / d1 taken between 0 and 0.5.
            // Example: d1 = 2 and d2 = 1 give ln 2 / 2 ≈ 0.347.
            if (d[0] <= 0.00001)
            {
                if (Math.Abs(d[1]) <= 0.00001)
                    Ac = x3_ints / d[2];
                else
                    Ac = (Math.Log(Math.Abs(x3_ints + d[2] / d[1])) - Math.Log(Math.Abs(d[2] / d[1]))) / d[1];
            }
            else if (disc > 0)
            {
                // With two real roots, partial fractions give ln|(t − r1)/(t − r2)| / sqrt(disc),
                // evaluated at 0.5 minus its value at 0.
                double r1 = (-d[1] + Math.Sqrt(disc)) / (2.0 * d[0]);
                double r2 = (-d[1] - Math.Sqrt(disc)) / (2.0 * d[0]);
                Ac = (Math.Log(Math.Abs((x3_ints - r1) / (x3_ints - r2))) - Math.Log(Math.Abs(-r1 / -r2))) / Math.Sqrt(disc);
            }
            else if (disc < 0)
            {
                // With complex roots, the antiderivative is 2·atan((2·d0·t + d1)/sqrt(−disc)) /
                // sqrt(−disc).
                Ac = 2.0 * (Math.Atan((2.0 * d[0] * x3_ints + d[1]) / Math.Sqrt(-disc)) - Math.Atan(d[1] / Math.Sqrt(-disc))) / Math.Sqrt(-disc);
            }
            else
            {
                // With a double root at −d1/(2·d0), the antiderivative is −1/(d0·(t + d1/(2·d0))).
                Ac = -(1.0 / (x3_ints + d[1] / (2.0 * d[0])) - 2.0 * d[0] / d[1]) / d[0];
            }
            // Multiplying by lp turns the integral over t into one over length, since x = lp·t.
            Ac = lp * Ac;
            // Area reports the smaller magnitude of the two sections at t = 0.5 and t = 0.
            Area = Math.Min(Math.Abs(d[0] * Math.Pow(x3_ints, 2) + d[1] * x3_ints + d[2]), Math.Abs(d[2]));

            // The stiffness is E divided by the compliance, scaled by the component of the fibre
            // axis along e2. Abs makes the result non-negative whichever way the axis points.
            return Math.Abs(E / Ac * Microsoft.Xna.Framework.Vector3.Dot(Normale, Interface.ReferenceSystem.e2));
        }
    }


}
