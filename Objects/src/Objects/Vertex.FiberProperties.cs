/*
 * Derives the geometry of an interface's fibers between a face of this element and an opposite
 * face, and sums it into a sliding stiffness. GetInd matches an Interface to a face index by
 * shared node keys or by coplanarity. GetVertici returns a face's four corners and, in its
 * two-output form, a matching opposite set. GetFiberProperties and GetFiberPropertiesNew reorder a
 * fiber's four corners to match the face and map them through intrinsic coordinates onto the
 * opposite face. They then return the fiber length lp, its unit direction c, a quadratic area
 * polynomial Coeff, the section Area and, optionally, side sizes bh. GetOutOfPlaneSlidingStiffness
 * loops over the interface's fiber grid, calls GetFiberProperties for each fiber and accumulates E
 * times mean section area over half length.
 */
using Microsoft.Xna.Framework;
using TeltaZo;
using System;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using EventLoggerAndDebug;
using System.Xml.Linq;
using Matematics = UtilityLibrary.Matematics.Operations;

namespace Objects
{
    public partial class Vertex: ComputationalElement, TeltaZo.ISerializable
    {
        #region override

        #region Proprieta_interne

        #region computation

        /// <summary>
        /// Returns the face index 0 to 2 whose node keys hold the interface's first two keys as a
        /// consecutive pair, in either direction and with key 2 wrapping to key 0, or whose first
        /// three corners span a plane holding the interface's first three points. Otherwise it
        /// tries triangle faces 4 and 5, and it logs and returns -1 when nothing matches. Example:
        /// NodeKeys {a,b,c} and interface keys {b,a} fail the first test at i = 0, then pass the
        /// reverse test, giving 0.
        /// </summary>
        private int GetInd(Interface I)
        {
            int retVal = -1;
            for (int i=0; i<3; i++)
            {
                // For each i the key test runs before the plane test, and the loop stops at the
                // first i that passes either, so a lower index wins when several faces match. Only
                // 0 to 2 are tried here, so 3 is never returned.
                if (I.NodeKeys[0] == NodeKeys[i])
                {
                    if(I.NodeKeys[1] == NodeKeys[i < 2 ? i + 1 : 0])
                    { 
                        retVal = i;
                        break;
                    }
                }
                else if(I.NodeKeys[1] == NodeKeys[i])
                {
                    if (I.NodeKeys[0] == NodeKeys[i < 2 ? i + 1 : 0])
                    {
                        retVal = i;
                        break;
                    }
                }

                // The interface's first three 3D points must all lie in the plane through the
                // first three corners of row i.
                if (Matematics.IsPointInPlane(VInt[i,0], VInt[i,1], VInt[i,2], I.VInt3D[0]) && 
                    Matematics.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], I.VInt3D[1]) &&
                    Matematics.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], I.VInt3D[2]))
                {
                    retVal = i;
                    break;
                }
                
            }
            if (retVal == -1)
            {
                // Face 4 is the plane through VInt[0,0], VInt[0,1] and VInt[2,0]; when GetPlane
                // gives a NaN W for those three points, VInt[2,1] replaces VInt[2,0] as the third
                // point.
                Vector3 p23 = VInt[2, 0];
                if (Single.IsNaN(Matematics.GetPlane(VInt[0, 0], VInt[0, 1], p23).W))
                {
                    p23 = VInt[2, 1];
                }
                if (Matematics.IsPointInPlane(VInt[0, 0], VInt[0, 1], p23, I.VInt3D[0]) &&
                    Matematics.IsPointInPlane(VInt[0, 0], VInt[0, 1], p23, I.VInt3D[1]) &&
                    Matematics.IsPointInPlane(VInt[0, 0], VInt[0, 1], p23, I.VInt3D[2]))
                {
                    retVal = 4;
                }
            }
            if (retVal == -1)
            {
                // Same test for face 5, built from VInt[0,2], VInt[0,3] and VInt[2,2], with
                // VInt[2,3] as the fallback; it only runs when faces 0 to 2 and 4 all failed.
                Vector3 p23 = VInt[2, 2];
                if (Single.IsNaN(Matematics.GetPlane(VInt[0, 2], VInt[0, 3], p23).W))
                {
                    p23 = VInt[2, 3];
                }
                if (Matematics.IsPointInPlane(VInt[0, 2], VInt[0, 3], p23, I.VInt3D[0]) &&
                    Matematics.IsPointInPlane(VInt[0, 2], VInt[0, 3], p23, I.VInt3D[1]) &&
                    Matematics.IsPointInPlane(VInt[0, 2], VInt[0, 3], p23, I.VInt3D[2]))
                {
                    retVal = 5;
                }
            }
            // A caller handing this -1 on to GetVertici would index VInt[-1, j], which throws.
            if (retVal == -1)
            {
                Logger.Log("Error100 in Vertex>GetInd(): face index not found", DebugLevel.Errors);
            }
            return retVal;
        }

        /// <summary>
        /// Indices below 4 copy row ind of VInt. Index 4 gives VInt[0,0], VInt[0,1] and VInt[2,0],
        /// and any other value gives VInt[0,3], VInt[0,2] and VInt[2,3]. In both triangle cases the
        /// third point is repeated as the fourth, so the triangle fits the four-corner layout the
        /// callers expect.
        /// </summary>
        public Vector3[] GetVertici(int ind)
        {
            Vector3[] retVal = new Vector3[4];
            if (ind < 4)
            {
                for (int j = 0; j < 4; j++)
                {
                    retVal[j] = VInt[ind, j];
                }
            }
            else if(ind==4)
            {
                retVal[0] = VInt [0, 0];
                retVal[1] = VInt [0, 1];
                retVal[2] = VInt [2, 0];
                retVal[3] = retVal[2];
            }
            else
            {
                // Every index above 4 lands here, not only 5.
                retVal[0] = VInt[0, 3];
                retVal[1] = VInt[0, 2];
                retVal[2] = VInt[2, 3];
                retVal[3] = retVal[2];
            }
            return retVal;
        }

        /// <summary>
        /// For faces 0 to 2, each opposite point is the midpoint between a face corner and a corner
        /// of another row. For face 4 the opposite set is the face-5 triangle from GetVertici, and
        /// for any larger index it is the face-4 triangle, so 4 and 5 map onto each other.
        /// </summary>
        public void GetVertici(int ind, out Vector3[] VInt_Edge, out Vector3[] VInt_Opp)
        {
            VInt_Edge = GetVertici(ind);
            VInt_Opp = new Vector3[4];
            if (ind < 4)
            {
                int indEdge = -1;
                // Row used for the midpoints: face 0 pairs with row 2, face 1 with row 0 and face
                // 2 with row 1; only these three faces have a case here.
                switch (ind)
                {
                    case 0:
                        indEdge = 2;
                        break;
                    case 1:
                        indEdge = 0;
                        break;
                    case 2:
                        indEdge = 1;
                        break;
                }
                for (int i = 0; i < 4; i++)
                {
                    int indOpp = -1;
                    // For faces 0 and 1, corners 0 and 1 pair with column 0 of that row and
                    // corners 2 and 3 with column 3; face 2 uses columns 1 and 2. Example: ind 0,
                    // i 2 gives VInt_Opp[2] = (VInt[0,2] + VInt[2,3]) / 2.
                    switch (ind)
                    {
                        case 0:
                            if (i==0 || i==1)
                            {
                                indOpp = 0;
                            }
                            else
                            {
                                indOpp = 3;
                            }
                            break;
                        case 1:
                            if (i == 0 || i == 1)
                            {
                                indOpp = 0;
                            }
                            else
                            {
                                indOpp = 3;
                            }
                            break;
                        case 2:
                            if (i == 0 || i == 1)
                            {
                                indOpp = 1;
                            }
                            else
                            {
                                indOpp = 2;
                            }
                            break;
                    }
                    VInt_Opp[i] = (VInt_Edge[i] + VInt[indEdge,indOpp]) / 2;
                }
            }
            else
            {
                if (ind == 4)
                {
                    VInt_Opp[0] = VInt[0, 3];
                    VInt_Opp[1] = VInt[0, 2];
                    VInt_Opp[2] = VInt[2, 3];
                    VInt_Opp[3] = VInt_Opp[2];
                }
                else
                {
                    VInt_Opp[0] = VInt[0, 0];
                    VInt_Opp[1] = VInt[0, 1];
                    VInt_Opp[2] = VInt[2, 0];
                    VInt_Opp[3] = VInt_Opp[2];
                }
            }
        }

        /// <summary>
        /// Brings the fiber corners into the face's winding and starting corner, changing the
        /// caller's array in place, and returns true when any reorder was made. First, if the
        /// normals (cross products of edges 0-1 and 0-3) point opposite ways, corners 1 and 3 are
        /// swapped, which reverses the winding and keeps corner 0. Then the fiber side nearest the
        /// face's edge 0-1 is found and the array is rotated so that side starts at index 0.
        /// </summary>
        private bool CheckSequencePoints(Vector3[] VInt_Edge,ref Vector3[] punti_fibra)
        {
            bool retVal = false;
            int i = 0;
            {
                Vector3 swap = new Vector3();
                if(Vector3.Dot(Vector3.Cross(VInt_Edge[1] - VInt_Edge[0], VInt_Edge[3] - VInt_Edge[0]), Vector3.Cross(punti_fibra[1] - punti_fibra[0], punti_fibra[3] - punti_fibra[0]))<0)
                {
                    retVal = true;
                    swap = punti_fibra[1];
                    punti_fibra[1] = punti_fibra[3];
                    punti_fibra[3] = swap;
                }
            }
            {
                float[] dist = new float[4];
                float dist_min;
                Vector3 versor;
                // versor lies in the face plane, perpendicular to edge 0-1 (the normal crossed
                // with that edge). When corner 3 coincides with corner 0 within ToleranceNode,
                // edge 0-3 has no length, so the normal is taken from corner 2 instead.
                if ((VInt_Edge[3]-VInt_Edge[0]).Length()< Matematics.ToleranceNode)
                {
                    versor = Vector3.Normalize(Vector3.Cross(Vector3.Cross(VInt_Edge[1] - VInt_Edge[0], VInt_Edge[2] - VInt_Edge[0]),VInt_Edge[1] - VInt_Edge[0]));
                }
                else
                {
                    versor = Vector3.Normalize(Vector3.Cross(Vector3.Cross(VInt_Edge[1] - VInt_Edge[0], VInt_Edge[3] - VInt_Edge[0]), VInt_Edge[1] - VInt_Edge[0]));
                }
                // planeEdge contains edge 0-1 and stands perpendicular to the face; dist[i] is how
                // far fiber corner i lies from it, measured along versor.
                Vector4 planeEdge = Matematics.GetPlane(VInt_Edge[0], versor);
                for (i = 0; i < 4; i++)
                {
                    Vector3 p23 = new Vector3();
                    Matematics.FindIntersectionRayAndPlane(planeEdge, new Ray(punti_fibra[i], versor), out p23);
                    dist[i]=(p23 - punti_fibra[i]).Length();
                }
                // Picks the consecutive pair (3,0), (0,1), (1,2) or (2,3) with the smallest summed
                // distance, i.e. the fiber side closest to edge 0-1. (3,0) is the starting choice
                // and only a strictly smaller sum replaces it, so on ties the earliest pair wins.
                int ind1 = 3;
                int ind2 = 0;
                dist_min = dist[ind1] + dist[ind2];
                for(i = 0; i < 3; i++)
                {
                    if((dist[i] + dist[i+1])<dist_min)
                    {
                        ind1=i;
                        ind2=i+1;
                        dist_min = dist[ind1] + dist[ind2];
                    }
                }
                // The corner from which that side runs the same way as edge 0-1 becomes the new
                // corner 0; if ind1 to ind2 points against the edge, ind2 is used.
                int ind = ind1;
                if(Vector3.Dot(VInt_Edge[1]-VInt_Edge[0], punti_fibra[ind2]-punti_fibra[ind1])<0)
                {
                    ind=ind2;
                }
                // Old index i moves to (i + 4 - ind) mod 4, so old corner ind lands at 0. Example:
                // ind 2 moves old 2, 3, 0, 1 to 0, 1, 2, 3. The copy is needed because the
                // rotation overwrites entries not yet read.
                int shift = 4-ind;
                if (ind != 0)
                {
                    retVal = true;
                    Vector3[] InterPunti = new Vector3[4];
                    for(i=0; i < 4; i++)
                    {
                        InterPunti[i] = punti_fibra[i];
                    }
                    for(i=0; i<4;i++)
                    {
                        int j = i + shift;
                        if (j >= 4)
                        {
                            j -= 4;
                        }
                        punti_fibra[j] = InterPunti[i];
                    }
                }
            }
            return retVal;

        }

        /// <summary>
        /// Reads the face from row indFace of the VInt argument rather than through GetVertici, and
        /// reorders the fiber corners by the best corner-to-corner fit. It takes the opposite face
        /// as a whole row and starts the fiber at the plain corner average. The outputs have the
        /// same meaning as in GetFiberProperties, and a zero Area is logged.
        /// </summary>
        public void GetFiberPropertiesNew(Vector3[] punti_fibra, ref Interface I, Vector3[,] VInt, 
            ref double lp, ref Vector3 c, ref double[] Coeff, ref double Area, ref double[] bh, bool check, int indFace)
        {
            int i;
            int ind = indFace;
            int ind_face=-1;
            float dist = 0;
            float val_opp = 0;
            double cInCl;
            double cInCx;
            double k1;
            double k2;
            float[] y = new float[4];
            float[] z = new float[4];
            float[] Nu = new float[4];
            float[] Si = new float[4];
            Vector3[] VFp = new Vector3[4];
            Vector3[] VInt_Opp = new Vector3[4];
            Vector3[] VFpOpp = new Vector3[4];
            Vector3[] VFpLoc = new Vector3[4];
            Vector3[] VFpCx = new Vector3[4];
            Vector3[] VFpOppLoc = new Vector3[4];
            Vector3[] VFpCl = new Vector3[4];

            Vector3 Piv = new Vector3();
            Vector3 PivOpp = new Vector3();
            Vector3 loc_y = new Vector3();
            Vector3 loc_z = new Vector3();

            // The reorder below does not change this centre, since only the order of the corners
            // moves.
            Piv = (punti_fibra[0] + punti_fibra[1] + punti_fibra[2] + punti_fibra[3]) / 4;

            switch (ind)
            {
                case 0:
                    ind_face = 2;
                    break;
                case 1:
                    ind_face = 3;
                    break;
                case 2:
                    ind_face = 0;
                    break;
                case 3:
                    ind_face = 1;
                    break;
                case 4:
                    ind_face = 5;
                    break;
                case 5:
                    ind_face = 4;
                    break;
            }

            for (i = 0; i < 4; i++)
            {
                VFp[i] = VInt[ind, i];
            }

            Vector3 actVec=new Vector3();
            {
                float[] alliciner = new float[4];

                // verifica sequenza
                if (Vector3.Dot(Vector3.Cross(VFp[1] - VFp[0], VFp[3] - VFp[0]), Vector3.Cross(punti_fibra[1] - punti_fibra[0], punti_fibra[3] - punti_fibra[0])) < 0)
                {
                    actVec = punti_fibra[1];
                    punti_fibra[1] = punti_fibra[3];
                    punti_fibra[3] = actVec;
                }

                if (Vector3.Dot(Vector3.Cross(VFp[1] - VFp[0], VFp[3] - VFp[0]), Vector3.Cross(punti_fibra[1] - punti_fibra[0], punti_fibra[3] - punti_fibra[0])) < 0)
                {
                    Vector3 VRif = punti_fibra[3];
                    punti_fibra[3] = punti_fibra[1];
                    punti_fibra[1] = VRif;
                }

                // alliciner[i] sums the distances from face corner j to fiber corner (i + j) mod
                // 4, i.e. the cost of starting the fiber at corner i. The cheapest start is then
                // rotated to index 0; for example, if i = 1 wins, the new order is old 1, 2, 3, 0.
                for (i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        alliciner[i] += (punti_fibra[(i + j) % 4] - VFp[j]).Length();
                    }
                }

                i = TeltaZo.ReflectUti.IndexOf(alliciner, alliciner.Min());
                Vector3[] originalPoints = new Vector3[4];
                for (int j = 0; j < 4; j++)
                {
                    originalPoints[j] = punti_fibra[j];
                }
                for(int j = 0; j < 4; j++)
                {
                    punti_fibra[j] = originalPoints[(i+j)%4];
                }
            }

            //INTRINSECO
            Matematics.GetIntrinsecCoordinates(out y, out z, VFp, punti_fibra, -1);

            // dist and val_opp are the mean intrinsic coordinates of the four corners; they place
            // the fiber centre on the opposite face below.
            dist = (float)(y[0] + y[1] + y[2] + y[3]) / 4;
            val_opp = (float)(z[0] + z[1] + z[2] + z[3]) / 4;

            // Opposite corners: faces below 4 take the whole row ind_face, face 4 takes row 5 and
            // face 5 takes row 4. Both triangle rows are read from column 3 down to 0, which
            // reverses their winding.
            if (ind < 4)
            {
                for (i = 0; i < 4; i++)
                {
                    VInt_Opp[i] = VInt[ind_face, i];
                }
            }
            else
            {
                if (ind == 4)
                {
                    VInt_Opp[0] = VInt[5, 3];
                    VInt_Opp[1] = VInt[5, 2];
                    VInt_Opp[2] = VInt[5, 1];
                    VInt_Opp[3] = VInt[5, 0];
                }
                else
                {
                    VInt_Opp[0] = VInt[4, 3];
                    VInt_Opp[1] = VInt[4, 2];
                    VInt_Opp[2] = VInt[4, 1];
                    VInt_Opp[3] = VInt[4, 0];
                }
            }

            // Each fiber corner, and the centre, is moved to the point with the same intrinsic
            // coordinates on the opposite face, which gives the far end of the fiber.
            for (i = 0; i < 4; i++)
            {
                Matematics.GetCoordinateFromIntrinsecSystem(y[i], z[i], VInt_Opp, out VFpOpp[i]);
            }
            Matematics.GetCoordinateFromIntrinsecSystem(dist, val_opp, VInt_Opp, out PivOpp);

            // lp is the fiber length between the two centres and c is its unit direction; a zero
            // lp gives a NaN c, and every result after it follows.
            lp = Vector3.Distance(Piv, PivOpp);
            c = (PivOpp - Piv) / (float)lp;
            k2 = Vector3.Distance(punti_fibra[0], Piv);
            k1 = Vector3.Dot(punti_fibra[0] - Piv, c);
            // loc_z is the part of (corner 0 minus centre) perpendicular to c, normalised to unit
            // length.
            loc_z = Vector3.Normalize(punti_fibra[0] - Piv - (float)k1 * c);
            // loc_z is unit and perpendicular to unit c, so loc_y is unit too. Local X runs along
            // loc_y, Y along loc_z and Z along c, all measured from Piv.
            loc_y = Vector3.Cross(loc_z, c);
            for (i = 0; i < 4; i++)
            {
                VFpLoc[i].X = Vector3.Dot(loc_y, punti_fibra[i] - Piv);
                VFpLoc[i].Y = Vector3.Dot(loc_z, punti_fibra[i] - Piv);
                VFpLoc[i].Z = Vector3.Dot(c, punti_fibra[i] - Piv);
                VFpOppLoc[i].X = Vector3.Dot(loc_y, VFpOpp[i] - Piv);
                VFpOppLoc[i].Y = Vector3.Dot(loc_z, VFpOpp[i] - Piv);
                VFpOppLoc[i].Z = Vector3.Dot(c, VFpOpp[i] - Piv);
                // Each corner-to-opposite segment is cut at two depths along c. cInCl is the
                // parameter where local Z reaches 0 (the plane through Piv), giving VFpCx, and
                // cInCx is where Z reaches lp (the plane through PivOpp), giving VFpCl. Example: Z
                // = 0.2 at the corner, 1.2 opposite and lp = 1 give cInCl = -0.2 and cInCx = 0.8.
                cInCl = VFpLoc[i].Z / (VFpLoc[i].Z - VFpOppLoc[i].Z);
                cInCx = (lp - VFpLoc[i].Z) / (VFpOppLoc[i].Z - VFpLoc[i].Z);
                VFpCx[i] = VFpLoc[i] + Vector3.Multiply(VFpOppLoc[i] - VFpLoc[i], (float)cInCl);
                VFpCl[i] = VFpLoc[i] + Vector3.Multiply(VFpOppLoc[i] - VFpLoc[i], (float)cInCx);
            }
            // Coeff is a quadratic in s for the signed area of the section whose corners move
            // linearly from VFpCx (s = 0) to VFpCl (s = 1). Coeff[2] is the diagonal area form of
            // VFpCx, 0.5·((x0−x2)(y1−y3) − (x1−x3)(y0−y2)). Coeff[0] is that form on the
            // differences VFpCx − VFpCl, and Coeff[1] is the mixed term, so Area(s) = Coeff[0]·s²
            // + Coeff[1]·s + Coeff[2].
            Coeff[0] = 0.5 * (-(VFpCx[1].X - VFpCx[3].X - VFpCl[1].X + VFpCl[3].X) * (VFpCx[0].Y - VFpCx[2].Y - VFpCl[0].Y + VFpCl[2].Y) +
                (VFpCx[0].X - VFpCx[2].X - VFpCl[0].X + VFpCl[2].X) * (VFpCx[1].Y - VFpCx[3].Y - VFpCl[1].Y + VFpCl[3].Y));
            Coeff[1] = 0.5 * (-2 * VFpCx[0].X * VFpCx[1].Y + 2 * VFpCx[2].X * VFpCx[1].Y + VFpCl[0].X * VFpCx[1].Y - VFpCl[2].X * VFpCx[1].Y
                - (VFpCl[1].X - VFpCl[3].X) * (VFpCx[0].Y - VFpCx[2].Y) + 2 * VFpCx[0].X * VFpCx[3].Y - 2 * VFpCx[2].X * VFpCx[3].Y - VFpCl[0].X * VFpCx[3].Y
                + VFpCl[2].X * VFpCx[3].Y + VFpCx[0].X * VFpCl[1].Y - VFpCx[2].X * VFpCl[1].Y + VFpCx[3].X * (-2 * VFpCx[0].Y + 2 * VFpCx[2].Y + VFpCl[0].Y - VFpCl[2].Y)
                - VFpCx[1].X * (-2 * VFpCx[0].Y + 2 * VFpCx[2].Y + VFpCl[0].Y - VFpCl[2].Y) - VFpCx[0].X * VFpCl[3].Y + VFpCx[2].X * VFpCl[3].Y);
            Coeff[2] = 0.5 * (-(VFpCx[1].X - VFpCx[3].X) * (VFpCx[0].Y - VFpCx[2].Y) + (VFpCx[0].X - VFpCx[2].X) * (VFpCx[1].Y - VFpCx[3].Y));

            // A negative result is made positive, and all three Coeff values are negated with it,
            // so the polynomial and Area share one sign.
            Area = Matematics.Area(VFpCx[0].X, VFpCx[0].Y, VFpCx[1].X, VFpCx[1].Y, VFpCx[2].X, VFpCx[2].Y, VFpCx[3].X, VFpCx[3].Y, false);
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
                Logger.Log("Error in GetFiberProperties: Area =0", DebugLevel.Errors);
            }
            // bh[0] is the mean length of sides 0-1 and 2-3, and bh[1] of sides 1-2 and 3-0, of
            // the near section VFpCx. bh[2] and bh[3] are the same for VFpOpp, the corners on the
            // opposite face, not VFpCl. bh is only written when check is true.
            if (check)
            {
                bh[0] = ((float)Vector3.Distance(VFpCx[1], VFpCx[0]) +
                (float)Vector3.Distance(VFpCx[3], VFpCx[2])) / 2;
                bh[1] = ((float)Vector3.Distance(VFpCx[2], VFpCx[1]) +
                (float)Vector3.Distance(VFpCx[3], VFpCx[0])) / 2;
                bh[2] = ((float)Vector3.Distance(VFpOpp[1], VFpOpp[0]) +
                (float)Vector3.Distance(VFpOpp[3], VFpOpp[2])) / 2;
                bh[3] = ((float)Vector3.Distance(VFpOpp[2], VFpOpp[1]) +
                (float)Vector3.Distance(VFpOpp[3], VFpOpp[0])) / 2;
            }
        }

        /// <summary>
        /// Faces come from GetVertici, which reads the instance's VInt rather than the VInt
        /// argument. CheckSequencePoints reorders the fiber corners in place to match the face, and
        /// the corners are mapped onto the opposite set through intrinsic coordinates. They are
        /// then cut into near and far sections as in GetFiberPropertiesNew. Coeff needs at least 3
        /// elements and bh at least 4.
        /// </summary>
        public void GetFiberProperties(Vector3[] punti_fibra, ref Interface I, Vector3[,] VInt,
            ref double lp, ref Vector3 c, ref double[] Coeff, ref double Area, ref double[] bh, bool check, int indFace)
        {
            int i;
            int ind = indFace;
            float dist = 0;
            float val_opp = 0;
            double cInCl;
            double cInCx;
            double k1;
            float[] y = new float[4];
            float[] z = new float[4];
            Vector3[] VInt_Edge = new Vector3[4];
            Vector3[] VInt_Opp = new Vector3[4];
            Vector3[] VFpOpp = new Vector3[4];
            Vector3[] VFpLoc = new Vector3[4];
            Vector3[] VFpCx = new Vector3[4];
            Vector3[] VFpOppLoc = new Vector3[4];
            Vector3[] VFpCl = new Vector3[4];

            Vector3 Piv = new Vector3();
            Vector3 PivOpp = new Vector3();
            Vector3 loc_z = new Vector3();

            GetVertici(ind, out VInt_Edge, out VInt_Opp);

            CheckSequencePoints(VInt_Edge, ref punti_fibra);

            Matematics.GetIntrinsecCoordinates(out y, out z, VInt_Edge, punti_fibra, -1);

            dist = (float)(y[0] + y[1] + y[2] + y[3]) / 4;
            val_opp = (float)(z[0] + z[1] + z[2] + z[3]) / 4;

            // Unlike GetFiberPropertiesNew, Piv here is the face point at the corners' mean
            // intrinsic coordinates rather than the plain corner average.
            Matematics.GetCoordinateFromIntrinsecSystem(dist, val_opp, VInt_Edge, out Piv);

            for (i = 0; i < 4; i++)
            {
                Matematics.GetCoordinateFromIntrinsecSystem(y[i], z[i], VInt_Opp, out VFpOpp[i]);
            }
            Matematics.GetCoordinateFromIntrinsecSystem(dist, val_opp, VInt_Opp, out PivOpp);

            lp = Vector3.Distance(Piv, PivOpp);
            c = Vector3.Normalize(PivOpp - Piv);
            k1 = Vector3.Dot(punti_fibra[0] - Piv, c);
            loc_z = Vector3.Normalize(punti_fibra[0] - Piv - (float)k1 * c);
            Vector3 loc_y = Vector3.Cross(loc_z, c);
            for (i = 0; i < 4; i++)
            {
                VFpLoc[i].X = Vector3.Dot(loc_y, punti_fibra[i] - Piv);
                VFpLoc[i].Y = Vector3.Dot(loc_z, punti_fibra[i] - Piv);
                VFpLoc[i].Z = Vector3.Dot(c, punti_fibra[i] - Piv);
                VFpOppLoc[i].X = Vector3.Dot(loc_y, VFpOpp[i] - Piv);
                VFpOppLoc[i].Y = Vector3.Dot(loc_z, VFpOpp[i] - Piv);
                VFpOppLoc[i].Z = Vector3.Dot(c, VFpOpp[i] - Piv);
                // dq is the depth difference along c between a corner and its opposite point. A
                // zero dq means the segment runs parallel to the section planes, so it is replaced
                // with a value built from Matematics.sign before dividing. cInCx equals (lp − Z) /
                // (Zopp − Z), the same cut at depth lp as in GetFiberPropertiesNew.
                float dq = VFpLoc[i].Z - VFpOppLoc[i].Z;
                dq = (dq == 0) ? Matematics.sign(dq) * (float)0.0001 : dq;
                cInCl = VFpLoc[i].Z / dq;
                cInCx = -(lp - VFpLoc[i].Z) / dq;
                VFpCx[i] = VFpLoc[i] + Vector3.Multiply(VFpOppLoc[i] - VFpLoc[i], (float)cInCl);
                VFpCl[i] = VFpLoc[i] + Vector3.Multiply(VFpOppLoc[i] - VFpLoc[i], (float)cInCx);
            }
            Coeff[0] = 0.5 * (-(VFpCx[1].X - VFpCx[3].X - VFpCl[1].X + VFpCl[3].X) * (VFpCx[0].Y - VFpCx[2].Y - VFpCl[0].Y + VFpCl[2].Y) +
                (VFpCx[0].X - VFpCx[2].X - VFpCl[0].X + VFpCl[2].X) * (VFpCx[1].Y - VFpCx[3].Y - VFpCl[1].Y + VFpCl[3].Y));
            Coeff[1] = 0.5 * (-2 * VFpCx[0].X * VFpCx[1].Y + 2 * VFpCx[2].X * VFpCx[1].Y + VFpCl[0].X * VFpCx[1].Y - VFpCl[2].X * VFpCx[1].Y
                - (VFpCl[1].X - VFpCl[3].X) * (VFpCx[0].Y - VFpCx[2].Y) + 2 * VFpCx[0].X * VFpCx[3].Y - 2 * VFpCx[2].X * VFpCx[3].Y - VFpCl[0].X * VFpCx[3].Y
                + VFpCl[2].X * VFpCx[3].Y + VFpCx[0].X * VFpCl[1].Y - VFpCx[2].X * VFpCl[1].Y + VFpCx[3].X * (-2 * VFpCx[0].Y + 2 * VFpCx[2].Y + VFpCl[0].Y - VFpCl[2].Y)
                - VFpCx[1].X * (-2 * VFpCx[0].Y + 2 * VFpCx[2].Y + VFpCl[0].Y - VFpCl[2].Y) - VFpCx[0].X * VFpCl[3].Y + VFpCx[2].X * VFpCl[3].Y);
            Coeff[2] = 0.5 * (-(VFpCx[1].X - VFpCx[3].X) * (VFpCx[0].Y - VFpCx[2].Y) + (VFpCx[0].X - VFpCx[2].X) * (VFpCx[1].Y - VFpCx[3].Y));

            Area = Matematics.Area(VFpCx[0].X, VFpCx[0].Y, VFpCx[1].X, VFpCx[1].Y, VFpCx[2].X, VFpCx[2].Y, VFpCx[3].X, VFpCx[3].Y, false);
            // Same sign handling as GetFiberPropertiesNew, without the zero-area log.
            if (Area < 0)
            {
                Area *= -1;
                for (i = 0; i < 3; i++)
                {
                    Coeff[i] *= -1;
                }
            }
            if (check)
            {
                bh[0] = ((float)Vector3.Distance(VFpCx[1], VFpCx[0]) +
                (float)Vector3.Distance(VFpCx[3], VFpCx[2])) / 2;
                bh[1] = ((float)Vector3.Distance(VFpCx[2], VFpCx[1]) +
                (float)Vector3.Distance(VFpCx[3], VFpCx[0])) / 2;
                bh[2] = ((float)Vector3.Distance(VFpOpp[1], VFpOpp[0]) +
                (float)Vector3.Distance(VFpOpp[3], VFpOpp[2])) / 2;
                bh[3] = ((float)Vector3.Distance(VFpOpp[2], VFpOpp[1]) +
                (float)Vector3.Distance(VFpOpp[3], VFpOpp[0])) / 2;
            }
        }

        /// <summary>
        /// Returns half the sum, over each fiber of the interface grid, of E times the fiber's mean
        /// section area over the first half of its length, divided by that half length lp/2.
        /// GetFiberProperties runs on face indFace with check set, so bh is filled for the Gauss
        /// loop. An empty grid returns 0.
        /// </summary>
        public double GetOutOfPlaneSlidingStiffness(Interface I, double E, int indFace)
        {
            Vector3[] punti_fibra = new Vector3[4];
            int i, j, nx, ny;
            double xi, l, h, t, lp, lh, kx, kd, EI, xc, p, d, s1, s2, bar, h1, h2, w, A, intCoeff;
            Vector3 c = new Vector3();
            double[] Coeff = new double[3];
            double[] Xsi = new double[4];
            double[] Eta = new double[4];
            double[] beta = new double[4];
            double[] bh = new double[4];

            h = 0;
            l = 0;
            kd = 0;
            kx = 0;
            EI = 0;
            xc = 0;
            d = 0;
            s1 = 0;
            s2 = 0;
            lp = 0;
            A = 0;

            // p00 is the centroid of the interface's four 3D corners, and h1 and h2 are its
            // distances to the midpoints of sides 0-3 and 1-2. bar is negated when the 0-3
            // midpoint is the farther one.
            Vector3[] vertici = I.VInt3D;
            Vector3 p00 = 0.25f * (vertici[0] + vertici[1] + vertici[2] + vertici[3]);
            bar = Vector3.Distance(p00, ((vertici[1] + vertici[2]) / 2f +
                (vertici[0] + vertici[3]) / 2f) / 2f);
            h1 = Vector3.Distance(p00, (vertici[0] + vertici[3]) / 2f);
            h2 = Vector3.Distance(p00, (vertici[1] + vertici[2]) / 2f);
            if (h1 > h2)
            {
                bar = -bar;
            }
            // Four-point Gauss–Legendre nodes Xsi on [-1, 1] with weights Eta that sum to 2; the
            // nodes are symmetric, so only two pairs are written out.
            Xsi[0] = -0.8611363116;
            Eta[0] = 0.3478548451;
            Xsi[1] = -0.3399810436;
            Eta[1] = 0.6521451549;
            Xsi[2] = -Xsi[1];
            Eta[2] = Eta[1];
            Xsi[3] = -Xsi[0];
            Eta[3] = Eta[0];
            // Fiber index i splits into 1-based row ny and column nx, with Ncol columns per row.
            // Example: Ncol = 3 and i = 4 give ny = 2 and nx = 2, i.e. zero-based position (1, 1).
            for (i = 0; i < I.Ncol * I.Nrow; i++)
            {
                ny = i / I.Ncol + 1;
                nx = i + 1 - (ny - 1) * I.Ncol;
                I.GetFiberVertexesByPosition(ref punti_fibra, nx - 1, ny - 1);
                GetFiberProperties(punti_fibra, ref I, VInt, ref lp, ref c, ref Coeff, ref A, ref bh, true, indFace);
                for (j = 0; j < 4; j++)
                {
                    // Each node maps to (1 + Xsi)/2 in (0, 1), where w and p interpolate the side
                    // sizes from the near section (bh[0], bh[1]) to the opposite face (bh[2],
                    // bh[3]). l takes the smaller and h the larger, so t = h/l is at least 1. If
                    // either is NaN, neither branch runs and the previous node's values stay.
                    w = bh[0] + (bh[2] - bh[0]) * (1 + Xsi[j]) / 2;
                    p = bh[1] + (bh[3] - bh[1]) * (1 + Xsi[j]) / 2;
                    if (w <= p)
                    {
                        l = w;
                        h = p;
                    }
                    if (p <= w)
                    {
                        l = p;
                        h = w;
                    }
                    t = h / l;
                    // beta depends only on the aspect ratio t; for example, t = 1 gives
                    // 0.0647·0.168, about 0.0109.
                    beta[j] = (float)(0.0647 * (Math.Log(t) + 0.168));
                    // EI and xc are not reset per fiber, so each holds Gauss-weighted sums over
                    // every fiber handled so far.
                    EI += Eta[j] * beta[j] * h * Math.Pow(l, 3);
                    xc += Eta[j] * w * Math.Pow(p, 3) / 24;
                }
                I.GeometrySpring(ny - 1, nx - 1, ref s1, ref s2, ref d);
                kd += 2 * E * EI / lp + 12 * xc * Math.Pow(d - bar, 2) / Math.Pow(lp / 2, 3);
                xi = 0.5;
                // With xi = 0.5, intCoeff is the absolute value of twice the integral of
                // Coeff[0]·s² + Coeff[1]·s + Coeff[2] from s = 0 to 0.5, i.e. the mean section
                // area over the first half of the fiber. Example: a constant area of 3 (Coeff = 0,
                // 0, 3) gives 2·(3·0.5) = 3.
                intCoeff = Math.Abs(2 * (Coeff[0] / 3 * Math.Pow(xi, 3) + Coeff[1] / 2 * Math.Pow(xi, 2) + Coeff[2] * xi));
                lh = lp / 2;
                // Adds E·A/L for that half, with L = lh = lp/2.
                kx += E * intCoeff / lh;
            }
            kx /= 2;
            return kx;
        }

        #endregion
        #endregion
        #endregion
    }
}
