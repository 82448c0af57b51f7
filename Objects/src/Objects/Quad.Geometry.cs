/*
 * Builds the solid geometry of a four-node computational element from its nodes, their normals and
 * their nodal thicknesses, and answers questions about that geometry. SetGeometry derives edge
 * lengths, diagonals and corner angles from the node positions. It then sets the four corners of
 * each of six faces in VInt: four lateral faces and two caps, each flattened onto one plane.
 * Finally it builds the local reference system and computes G, and it returns whether the quad is
 * degenerate. IsInternal, GetNormalFace, ComputeG and GetVolume read the Length, Cos, Sin,
 * Thickness, VInt and ReferenceSystem state that SetGeometry fills, so they need SetGeometry to
 * have run first.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using MatrixManager;
using UtilityLibrary;
using EventLoggerAndDebug;
using UtilityLibrary.Tipi;
using UtilityLibrary.Matematics;

namespace Objects
{	
    /// <summary>
    /// Elemento computazionale quadrilatero.
    /// </summary>
    public partial class Quad : ComputationalElement
    {
        #region Methods
        /// <summary>
        /// Funzione impostazione della geometria della Quad a partire
        /// dalla definizione dei vertici nella lista fornita in ingresso.
        /// </summary>
        /// <param name="Nodiquad">Nodiquad[i] I 4 nodi di testa, di torso e di gamba della quad (nel caso di Elementi Beam).
        /// In default vengono presi i NodiDiTesta della quad.</param>
        /// <returns>Restituisce true se la quad risultava essere degenere.</returns>
        public override bool SetGeometry(List<Node> Nodiquad = null, bool ShowAlert = true,bool SolverCall = false)
        {
            // PUp and PDown hold planes as Vector4, and only their X, Y and Z parts are read, as
            // plane normals. The single Ray r is reused to project every corner onto its face
            // plane.
            int end;
            Vector3 middleplanenormal, medianplanepoint;
            Vector3 Eu = default(Vector3);
            Vector4 PUp, PDown, middleplane;
            Ray r;
            

            // With no list given, the nodes come from getNodes(null). Either way the list needs at
            // least four entries, because indices 0 to 3 are read directly.
            if (Nodiquad == null)
	        {                
                Nodiquad = getNodes(null);
            }
            
            // Set dei lati tramite coordinate nodi        
            Length[0] = Operations.DistanceBetween(Nodiquad[0].Point, Nodiquad[1].Point);// = norma di (nodiquad[1].Point-nodiquad[0].Point);
            // Length[i] is the edge from node i to node i+1, and Length[3] closes the loop from
            // node 3 back to node 0. All four lengths are set before the zero-length check below
            // runs.
            Length[1] = Operations.DistanceBetween(Nodiquad[1].Point, Nodiquad[2].Point);// = norma di (nodiquad[2].Point-nodiquad[1].Point);
            Length[2] = Operations.DistanceBetween(Nodiquad[2].Point, Nodiquad[3].Point);// = norma di (nodiquad[3].Point-nodiquad[2].Point);
            Length[3] = Operations.DistanceBetween(Nodiquad[3].Point, Nodiquad[0].Point);// = norma di (nodiquad[3].Point-nodiquad[0].Point);

            for (int s = 0; s < 4; s++)
            {
                // A single edge shorter than ToleranceNode stops the whole method. The cosines
                // below divide by products of edge lengths, so a zero edge would give a division
                // by zero there.
                if (Length[s] < Operations.ToleranceNode)
                {
                    Logger.Log("Warning in QuadOperations>SetGeometry: Unable to set geometry because an edge of quad is zero length. Quad [" + this.Key.ToString() + "]", DebugLevel.Critical);
                    // Returns before any geometry is computed, so VInt, ReferenceSystem and G keep
                    // whatever values they had. True here reports the quad as degenerate.
                    return true;
                }
            }

            // Set delle diagonali tramite coordinate nodi
            Diago[0] = Operations.DistanceBetween(Nodiquad[0].Point, Nodiquad[2].Point);// = norma di (nodiquad[2].Point-nodiquad[0].Point);
            // Diago[0] joins nodes 0 and 2, and Diago[1] joins nodes 1 and 3. Each diagonal is the
            // side opposite two corners in the law-of-cosines formulas that follow.
            Diago[1] = Operations.DistanceBetween(Nodiquad[1].Point, Nodiquad[3].Point);// = norma di (nodiquad[3].Point-nodiquad[1].Point);

            //Coseni
            Cos[0] = (Math.Pow(Length[0], 2) + Math.Pow(Length[3], 2) - Math.Pow(Diago[1], 2)) / (2 * Length[0] * Length[3]);
            // Cos[k] is the cosine of the corner at node k, from its two adjacent edges and the
            // diagonal opposite it. Worked case for a unit square: Cos[1] = (1 + 1 - 2) / (2 * 1 *
            // 1) = 0, a right angle.
            Cos[1] = (Math.Pow(Length[0], 2) + Math.Pow(Length[1], 2) - Math.Pow(Diago[0], 2)) / (2 * Length[0] * Length[1]);
            Cos[2] = (Math.Pow(Length[1], 2) + Math.Pow(Length[2], 2) - Math.Pow(Diago[1], 2)) / (2 * Length[1] * Length[2]);
            Cos[3] = (Math.Pow(Length[2], 2) + Math.Pow(Length[3], 2) - Math.Pow(Diago[0], 2)) / (2 * Length[2] * Length[3]);

            //Seni
            Sin[0] = Math.Pow((1 - Math.Pow(Cos[0], 2)), 0.5);
            // Sin is taken as the non-negative root, so each corner angle is treated as lying
            // between 0 and 180 degrees. If rounding pushes |Cos| past 1, Math.Pow of a negative
            // base to 0.5 returns NaN.
            Sin[1] = Math.Pow((1 - Math.Pow(Cos[1], 2)), 0.5);
            Sin[2] = Math.Pow((1 - Math.Pow(Cos[2], 2)), 0.5);
            Sin[3] = Math.Pow((1 - Math.Pow(Cos[3], 2)), 0.5);

            // Faces 0 to 3 are lateral faces, and face i runs along the edge from node i to node
            // end, with end wrapping from 3 to 0. Faces 4 and 5 are the two caps, assembled from
            // the lateral corners.
            r = new Ray();

            //Caso 3D di elementi quad.
            for (int i = 0; i < 6; i++)
			{
                if (i < 4)
                {
                    if (i == 3)
                        end = 0;
                    else
                        end = i + 1;

                    //Piano passante per Nodi Midple e normale
                    PUp = Operations.GetPlane(Nodiquad[i].Point, Nodiquad[end].Point, Nodiquad[i].Point + Normal[i]);
                    // This plane passes through the edge and through node i shifted along its own
                    // normal, so its normal is the face direction as seen from node i.
                    middleplanenormal = new Vector3(PUp.X, PUp.Y, PUp.Z);

                    //Piano passante per Nodi Midple e normale
                    PDown = Operations.GetPlane(Nodiquad[i].Point, Nodiquad[end].Point, Nodiquad[end].Point + Normal[end]);
                    // The same construction from the end node's normal. Despite its name,
                    // medianplanepoint holds the normal of this second plane, not a point.
                    medianplanepoint = new Vector3(PDown.X, PDown.Y, PDown.Z);

                    // The second normal is flipped only when the dot product is at most -1. Faces
                    // 4 and 5 below flip on any negative dot product instead.
                    if (Vector3.Dot(middleplanenormal, medianplanepoint) <= -1)
                    {
                        medianplanepoint *= -1;
                    }

                    //Come normale alla faccia media considero la media delle normali riferite alle facce estreme.
                    middleplanenormal = Vector3.Normalize(middleplanenormal + medianplanepoint);

                    //Piano in un punto e normale
                    middleplane = Operations.GetPlane(Nodiquad[i].Point, middleplanenormal);
                    
                    // Corners 0 and 1 are offset by minus half the nodal thickness along the nodal
                    // normal, and corners 2 and 3 by plus half. Faces 0 and 3 start from node i.
                    // Faces 1 and 2 start from the end node, which reverses their winding relative
                    // to the edge direction.
                    if (i == 0 || i == 3) // (Set SpessorePtInterno per i lati 14 e 12)
                    {
                        VInt[i, 0] = Nodiquad[i].Point - Vector3.Multiply(Normal[i], Thickness[i] / 2);
                        VInt[i, 1] = Nodiquad[end].Point - Vector3.Multiply(Normal[end], Thickness[end] / 2);
                        VInt[i, 2] = Nodiquad[end].Point + Vector3.Multiply(Normal[end], Thickness[end] / 2);
                        VInt[i, 3] = Nodiquad[i].Point + Vector3.Multiply(Normal[i], Thickness[i] / 2);
                    }
                    else
                    {
                        // For a unit square with thickness t and normal n, face 1 (i = 1, end = 2)
                        // gets corner 0 = node2 - n*t/2 and corner 1 = node1 - n*t/2.
                        VInt[i, 0] = Nodiquad[end].Point - Vector3.Multiply(Normal[end], Thickness[end] / 2);
                        VInt[i, 1] = Nodiquad[i].Point - Vector3.Multiply(Normal[i], Thickness[i] / 2);
                        VInt[i, 2] = Nodiquad[i].Point + Vector3.Multiply(Normal[i], Thickness[i] / 2);
                        VInt[i, 3] = Nodiquad[end].Point + Vector3.Multiply(Normal[end], Thickness[end] / 2);
                    }

                    // Each corner is moved along the averaged normal onto the middle plane, so all
                    // four corners of the lateral face share one plane. If no intersection is
                    // found, the corner keeps its unprojected offset position and a Severe entry
                    // is logged.
                    for (int kk = 0; kk < 4; kk++)
                    {
                        r.Direction = middleplanenormal;
                        r.Position = VInt[i, kk];

                        if (Operations.FindIntersectionRayAndPlane(middleplane, r, out Eu)) VInt[i, kk] = Eu;
                        else Logger.Log("Error in QuadOperations>SetGeometry: Unable to find point on midle plane of quad's lateral face. Ray{"+r.ToString()+"}, Plane{"+middleplane.ToString()+"}", DebugLevel.Severe);
                    }
                }
                else
                    if (i == 4)
                    {
                        // Face 4 takes the minus-side corners of faces 0 and 2, in the order
                        // node2, node1, node0, node3. Vector3 is a value type, so these are
                        // copies: later changes to face 4 do not reach faces 0 and 2.
                        VInt[i, 0] = VInt[2, 1];
                        VInt[i, 1] = VInt[0, 1];
                        VInt[i, 2] = VInt[0, 0];
                        VInt[i, 3] = VInt[2, 0];
                    }
                    else
                        if (i == 5)
                        {
                            // Face 5 takes the plus-side corners in the order node3, node0, node1,
                            // node2. This only works if faces 0 and 2 were filled earlier in the
                            // loop, which the loop order guarantees.
                            VInt[i, 0] = VInt[2, 3];
                            VInt[i, 1] = VInt[0, 3];
                            VInt[i, 2] = VInt[0, 2];
                            VInt[i, 3] = VInt[2, 2];
                        }
 
                // The caps are flattened the same way as the lateral faces, but their planes come
                // from the face's own corners rather than from the nodal normals. One plane spans
                // corners 0 and 1 plus the midpoint of 2 and 3, the other the reverse.
                if (i > 3) // Due facce della faccia superiore e inferiore
				{
                    //Piano passante per Nodi Midple e normale
                    PUp = Operations.GetPlane(VInt[i, 0], VInt[i, 1], (VInt[i, 2] + VInt[i, 3]) / 2);
                    middleplanenormal = new Vector3(PUp.X, PUp.Y, PUp.Z);

                    //Piano passante per Nodi Midple e normale
                    PDown = Operations.GetPlane(VInt[i, 2], VInt[i, 3], (VInt[i, 0] + VInt[i, 1]) / 2);
                    medianplanepoint = new Vector3(PDown.X, PDown.Y, PDown.Z);

                    // Here any negative dot product flips the second normal, so the two are summed
                    // with the same orientation before averaging.
                    if (Vector3.Dot(middleplanenormal, medianplanepoint) < 0)
                    {medianplanepoint *= -1;}

                    middleplanenormal = Vector3.Normalize(middleplanenormal + medianplanepoint);
                    // The cap plane passes through the midpoint of corners 0 and 1, and every
                    // corner is then projected onto it along the averaged normal.
                    middleplane = Operations.GetPlane(((VInt[i, 0] + VInt[i, 1]) / 2), middleplanenormal);

                    for (int s = 0; s < 4; s++)
                    {
                        r.Direction = middleplanenormal;
                        r.Position = VInt[i, s];

                        if (Operations.FindIntersectionRayAndPlane(middleplane, r, out Eu)) VInt[i, s] = Eu;
                        else Logger.Log("Error in QuadOperations>SetGeometry: Unable to find point on midle plane of quad's lateral face. Ray{" + r.ToString() + "}, Plane{" + middleplane.ToString() + "}", DebugLevel.Severe);
                    }
                }
            }

            // Construct element reference system
            ReferenceSystem.e1 = Nodiquad[1].Point - Nodiquad[0].Point;                                        // Tangent X component
            // e1 is the unit direction of edge 0, from node 0 to node 1.
            ReferenceSystem.e1 = Microsoft.Xna.Framework.Vector3.Normalize(ReferenceSystem.e1);
            // e3 = e1 × (node2 - node0), so its sign follows the node order. Listing the nodes in
            // the opposite rotation flips e3 and therefore e2.
            ReferenceSystem.e3 = Microsoft.Xna.Framework.Vector3.Cross(ReferenceSystem.e1, Nodiquad[2].Point - Nodiquad[0].Point); // Normal
            ReferenceSystem.e3 = Microsoft.Xna.Framework.Vector3.Normalize(ReferenceSystem.e3);                // Normal component   
            // e2 is already unit length, because e3 and e1 are perpendicular unit vectors. This
            // completes a right-handed frame (e1, e2, e3).
            ReferenceSystem.e2 = Microsoft.Xna.Framework.Vector3.Cross(ReferenceSystem.e3, ReferenceSystem.e1); // Tangent Y component 
            ReferenceSystem.Origin = Nodiquad[0].Point;
            
            // Test per stabilire se la quad è degenere o meno.
            bool isdegene = false;

            // The four nodes are expressed in the local frame and reduced to 2D, then passed in
            // order to the segment intersection test. A positive result marks the quad as
            // degenerate.
            if (Operations.TestIntersectionBetweenSegments(Operations.GetVector2FromVector3(ReferenceSystem.GetVector3InLocalReferenceSystem(Nodiquad[0].Point)),
                Operations.GetVector2FromVector3(ReferenceSystem.GetVector3InLocalReferenceSystem(Nodiquad[1].Point)),
                Operations.GetVector2FromVector3(ReferenceSystem.GetVector3InLocalReferenceSystem(Nodiquad[2].Point)),
                Operations.GetVector2FromVector3(ReferenceSystem.GetVector3InLocalReferenceSystem(Nodiquad[3].Point))))
            {
                isdegene = true;
                // The alert is shown only when ShowAlert is true, and it goes through JobDialogs.
                // The degenerate flag is returned either way.
                if (ShowAlert)
                {
                    ModelManagement.JobDialogs.Show(() => MessageBoxWindow.Show("Warning: Quad is degenerated!", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK));
                }
            }

            //Calcolo del centro
            ComputeG(Nodiquad);
            // ComputeG runs even for a degenerate quad. Only the zero-length-edge exit above
            // leaves G, VInt and ReferenceSystem unchanged.
            return isdegene;
        }

        /// <summary>
        /// Normale alla i-esima faccia.
        /// </summary>
        /// <param name="i">Faccia.</param>
        /// <returns>Vettore normale alla i-esima faccia.</returns>
        private Vector3 GetNormalFace(int i)
        {
            // The normal is taken from the cross product of the first two edges leaving corner 0,
            // so it depends on the corner order stored in VInt.
            Vector3 ret = Vector3.Normalize(Vector3.Cross(VInt[i, 1] - VInt[i, 0], VInt[i, 2] - VInt[i, 0]));
            // Faces 1 and 2 store their corners starting from the end node, which is the reverse
            // winding of faces 0 and 3. Their normals are negated to match.
            if (i == 1 || i == 2)
            { ret *= -1; }

            return ret;
        }

        /// <summary>
        /// Determina se un punto appartiene allo spazio delle quad.
        /// </summary>
        /// <param name="P">Punto che si vuole testare.</param>
        /// <returns>True se P appartiene alla quad.</returns>
        public bool IsInternal(Vector3 P)
        {
            Vector3 QP;

            for (int i = 0; i < 6; i++)
            {
                // QP runs from a corner of face i to P. Its sign against the face normal tells
                // which side of the face plane P lies on.
                QP = P - VInt[i, 0];

                // When P sits on corner 0, QP would be near zero and its dot product meaningless.
                // In that case the opposite corner 2 is used as the reference instead.
                if (QP.Length() < Operations.ToleranceNode) QP = P - VInt[i, 2];

                // A positive dot product with any one face normal rejects P. A point lying exactly
                // on a face plane gives 0 and is not rejected.
                if (Vector3.Dot(QP, GetNormalFace(i)) > 0)
                { return false; }
            }

            // P is inside only if it passed all six face tests.
            return true;
        }


        /// <summary>
        /// Calcola le coordinate geometriche del centro delle rigidezze della Quad di riferimento
        /// e le assegna a G.
        /// </summary>        
        /// <param name="Nodiquad">Nodi della Quad.</param>
        protected virtual void ComputeG(List<Node> Nodiquad)
        {
            // The quad is laid out in a 2D frame centred on the midpoint of edge 0, with node0 at
            // (-L0/2, 0) and node1 at (L0/2, 0). Node2 and node3 are placed from node1 and node0
            // using the corner angles.
            double[] GeoX = new double[4];
            double[] GeoY = new double[4];

            GeoX[0] = -Length[0] / 2; GeoY[0] = 0;
            GeoX[1] = Length[0] / 2; GeoY[1] = 0;
            // Node2 = node1 + L1*(-Cos[1], Sin[1]) and node3 = node0 + L3*(Cos[0], Sin[0]). For a
            // unit square this gives (0.5, 1) and (-0.5, 1). Only Length[0], Length[1], Length[3]
            // and the node 0 and node 1 angles are used.
            GeoX[2] = Length[0] / 2 - Length[1] * Cos[1]; GeoY[2] = Length[1] * Sin[1];
            GeoX[3] = -Length[0] / 2 + Length[3] * Cos[0]; GeoY[3] = Length[3] * Sin[0];

            // The volume is the denominator for both offsets below. A zero volume makes them
            // Infinity or NaN, since double division by zero does not throw.
            double vol = GetVolume();

            // NFXX is a closed-form thickness-weighted moment in the local coordinates divided by
            // the volume, giving the offset along e1 from the midpoint of edge 0. Worked case for
            // a unit square with equal thicknesses: the terms cancel and NFXX = 0.
            double NFXX = (-Thickness[0] * GeoX[0] * GeoX[1] * GeoY[0] / 12 - Thickness[1] * GeoX[0] * GeoX[1] * GeoY[0] / 24 -
                          Thickness[2] * GeoX[0] * GeoX[1] * GeoY[0] / 72 - Thickness[3] * GeoX[0] * GeoX[1] * GeoY[0] / 36 -
                         Thickness[0] * Math.Pow(GeoX[1], 2) * GeoY[0] / 24 - Thickness[1] * Math.Pow(GeoX[1], 2) * GeoY[0] / 12 -
                         Thickness[2] * Math.Pow(GeoX[1], 2) * GeoY[0] / 36 - Thickness[3] * Math.Pow(GeoX[1], 2) * GeoY[0] / 72 +
                         Thickness[1] * GeoX[0] * GeoX[2] * GeoY[0] / 72 - Thickness[3] * GeoX[0] * GeoX[2] * GeoY[0] / 72 +
                         Thickness[1] * GeoX[1] * GeoX[2] * GeoY[0] / 36 - Thickness[2] * GeoX[1] * GeoX[2] * GeoY[0] / 72 -
                         Thickness[3] * GeoX[1] * GeoX[2] * GeoY[0] / 72 + Thickness[1] * Math.Pow(GeoX[2], 2) * GeoY[0] / 72 -
                         Thickness[3] * Math.Pow(GeoX[2], 2) * GeoY[0] / 72 + Thickness[0] * GeoX[0] * GeoX[3] * GeoY[0] / 12 +
                         Thickness[1] * GeoX[0] * GeoX[3] * GeoY[0] / 36 + Thickness[2] * GeoX[0] * GeoX[3] * GeoY[0] / 72 +
                         Thickness[3] * GeoX[0] * GeoX[3] * GeoY[0] / 24 + Thickness[1] * GeoX[1] * GeoX[3] * GeoY[0] / 72 -
                         Thickness[3] * GeoX[1] * GeoX[3] * GeoY[0] / 72 + Thickness[1] * GeoX[2] * GeoX[3] * GeoY[0] / 72 +
                         Thickness[2] * GeoX[2] * GeoX[3] * GeoY[0] / 72 - Thickness[3] * GeoX[2] * GeoX[3] * GeoY[0] / 36 +
                         Thickness[0] * Math.Pow(GeoX[3], 2) * GeoY[0] / 24 + Thickness[1] * Math.Pow(GeoX[3], 2) * GeoY[0] / 72 +
                         Thickness[2] * Math.Pow(GeoX[3], 2) * GeoY[0] / 36 + Thickness[3] * Math.Pow(GeoX[3], 2) * GeoY[0] / 12 +
                         Thickness[0] * Math.Pow(GeoX[0], 2) * GeoY[1] / 12 + Thickness[1] * Math.Pow(GeoX[0], 2) * GeoY[1] / 24 +
                         Thickness[2] * Math.Pow(GeoX[0], 2) * GeoY[1] / 72 + Thickness[3] * Math.Pow(GeoX[0], 2) * GeoY[1] / 36 +
                         Thickness[0] * GeoX[0] * GeoX[1] * GeoY[1] / 24 + Thickness[1] * GeoX[0] * GeoX[1] * GeoY[1] / 12 +
                         Thickness[2] * GeoX[0] * GeoX[1] * GeoY[1] / 36 + Thickness[3] * GeoX[0] * GeoX[1] * GeoY[1] / 72 -
                         Thickness[0] * GeoX[0] * GeoX[2] * GeoY[1] / 72 + Thickness[2] * GeoX[0] * GeoX[2] * GeoY[1] / 72 -
                         Thickness[0] * GeoX[1] * GeoX[2] * GeoY[1] / 36 - Thickness[1] * GeoX[1] * GeoX[2] * GeoY[1] / 12 -
                         Thickness[2] * GeoX[1] * GeoX[2] * GeoY[1] / 24 - Thickness[3] * GeoX[1] * GeoX[2] * GeoY[1] / 72 -
                         Thickness[0] * Math.Pow(GeoX[2], 2) * GeoY[1] / 72 - Thickness[1] * Math.Pow(GeoX[2], 2) * GeoY[1] / 24 -
                         Thickness[2] * Math.Pow(GeoX[2], 2) * GeoY[1] / 12 - Thickness[3] * Math.Pow(GeoX[2], 2) * GeoY[1] / 36 -
                         Thickness[0] * GeoX[0] * GeoX[3] * GeoY[1] / 36 + Thickness[2] * GeoX[0] * GeoX[3] * GeoY[1] / 72 +
                         Thickness[3] * GeoX[0] * GeoX[3] * GeoY[1] / 72 - Thickness[0] * GeoX[1] * GeoX[3] * GeoY[1] / 72 +
                         Thickness[2] * GeoX[1] * GeoX[3] * GeoY[1] / 72 - Thickness[0] * GeoX[2] * GeoX[3] * GeoY[1] / 72 +
                         Thickness[2] * GeoX[2] * GeoX[3] * GeoY[1] / 36 - Thickness[3] * GeoX[2] * GeoX[3] * GeoY[1] / 72 -
                         Thickness[0] * Math.Pow(GeoX[3], 2) * GeoY[1] / 72 + Thickness[2] * Math.Pow(GeoX[3], 2) * GeoY[1] / 72 -
                         Thickness[1] * Math.Pow(GeoX[0], 2) * GeoY[2] / 72 + Thickness[3] * Math.Pow(GeoX[0], 2) * GeoY[2] / 72 +
                         Thickness[0] * GeoX[0] * GeoX[1] * GeoY[2] / 72 - Thickness[1] * GeoX[0] * GeoX[1] * GeoY[2] / 36 +
                         Thickness[3] * GeoX[0] * GeoX[1] * GeoY[2] / 72 + Thickness[0] * Math.Pow(GeoX[1], 2) * GeoY[2] / 36 +
                         Thickness[1] * Math.Pow(GeoX[1], 2) * GeoY[2] / 12 + Thickness[2] * Math.Pow(GeoX[1], 2) * GeoY[2] / 24 +
                         Thickness[3] * Math.Pow(GeoX[1], 2) * GeoY[2] / 72 - Thickness[1] * GeoX[0] * GeoX[2] * GeoY[2] / 72 +
                         Thickness[3] * GeoX[0] * GeoX[2] * GeoY[2] / 72 + Thickness[0] * GeoX[1] * GeoX[2] * GeoY[2] / 72 +
                         Thickness[1] * GeoX[1] * GeoX[2] * GeoY[2] / 24 + Thickness[2] * GeoX[1] * GeoX[2] * GeoY[2] / 12 +
                         Thickness[3] * GeoX[1] * GeoX[2] * GeoY[2] / 36 - Thickness[0] * GeoX[0] * GeoX[3] * GeoY[2] / 72 -
                         Thickness[1] * GeoX[0] * GeoX[3] * GeoY[2] / 72 + Thickness[3] * GeoX[0] * GeoX[3] * GeoY[2] / 36 -
                         Thickness[1] * GeoX[1] * GeoX[3] * GeoY[2] / 72 + Thickness[3] * GeoX[1] * GeoX[3] * GeoY[2] / 72 -
                         Thickness[0] * GeoX[2] * GeoX[3] * GeoY[2] / 72 - Thickness[1] * GeoX[2] * GeoX[3] * GeoY[2] / 36 -
                         Thickness[2] * GeoX[2] * GeoX[3] * GeoY[2] / 12 - Thickness[3] * GeoX[2] * GeoX[3] * GeoY[2] / 24 -
                         Thickness[0] * Math.Pow(GeoX[3], 2) * GeoY[2] / 36 - Thickness[1] * Math.Pow(GeoX[3], 2) * GeoY[2] / 72 -
                         Thickness[2] * Math.Pow(GeoX[3], 2) * GeoY[2] / 24 - Thickness[3] * Math.Pow(GeoX[3], 2) * GeoY[2] / 12 -
                         Thickness[0] * Math.Pow(GeoX[0], 2) * GeoY[3] / 12 - Thickness[1] * Math.Pow(GeoX[0], 2) * GeoY[3] / 36 -
                         Thickness[2] * Math.Pow(GeoX[0], 2) * GeoY[3] / 72 - Thickness[3] * Math.Pow(GeoX[0], 2) * GeoY[3] / 24 +
                         Thickness[0] * GeoX[0] * GeoX[1] * GeoY[3] / 36 - Thickness[1] * GeoX[0] * GeoX[1] * GeoY[3] / 72 -
                         Thickness[2] * GeoX[0] * GeoX[1] * GeoY[3] / 72 + Thickness[0] * Math.Pow(GeoX[1], 2) * GeoY[3] / 72 -
                         Thickness[2] * Math.Pow(GeoX[1], 2) * GeoY[3] / 72 + Thickness[0] * GeoX[0] * GeoX[2] * GeoY[3] / 72 -
                         Thickness[2] * GeoX[0] * GeoX[2] * GeoY[3] / 72 + Thickness[0] * GeoX[1] * GeoX[2] * GeoY[3] / 72 +
                         Thickness[1] * GeoX[1] * GeoX[2] * GeoY[3] / 72 - Thickness[2] * GeoX[1] * GeoX[2] * GeoY[3] / 36 +
                         Thickness[0] * Math.Pow(GeoX[2], 2) * GeoY[3] / 72 + Thickness[1] * Math.Pow(GeoX[2], 2) * GeoY[3] / 36 +
                         Thickness[2] * Math.Pow(GeoX[2], 2) * GeoY[3] / 12 + Thickness[3] * Math.Pow(GeoX[2], 2) * GeoY[3] / 24 -
                         Thickness[0] * GeoX[0] * GeoX[3] * GeoY[3] / 24 - Thickness[1] * GeoX[0] * GeoX[3] * GeoY[3] / 72 -
                         Thickness[2] * GeoX[0] * GeoX[3] * GeoY[3] / 36 - Thickness[3] * GeoX[0] * GeoX[3] * GeoY[3] / 12 +
                         Thickness[0] * GeoX[1] * GeoX[3] * GeoY[3] / 72 - Thickness[2] * GeoX[1] * GeoX[3] * GeoY[3] / 72 +
                         Thickness[0] * GeoX[2] * GeoX[3] * GeoY[3] / 36 + Thickness[1] * GeoX[2] * GeoX[3] * GeoY[3] / 72 +
                         Thickness[2] * GeoX[2] * GeoX[3] * GeoY[3] / 24 + Thickness[3] * GeoX[2] * GeoX[3] * GeoY[3] / 12) / vol;

            // NFXY is the matching offset along e2. Worked case for a unit square with equal
            // thickness t: the moment sums to t/2 and the volume is t, so NFXY = 0.5.
            double NFXY =
                           (-Thickness[0] * GeoX[1] * Math.Pow(GeoY[0], 2) / 12 - Thickness[1] * GeoX[1] * Math.Pow(GeoY[0], 2) / 24 -
                           Thickness[2] * GeoX[1] * Math.Pow(GeoY[0], 2) / 72 - Thickness[3] * GeoX[1] * Math.Pow(GeoY[0], 2) / 36 +
                           Thickness[1] * GeoX[2] * Math.Pow(GeoY[0], 2) / 72 - Thickness[3] * GeoX[2] * Math.Pow(GeoY[0], 2) / 72 +
                           Thickness[0] * GeoX[3] * Math.Pow(GeoY[0], 2) / 12 + Thickness[1] * GeoX[3] * Math.Pow(GeoY[0], 2) / 36 +
                           Thickness[2] * GeoX[3] * Math.Pow(GeoY[0], 2) / 72 + Thickness[3] * GeoX[3] * Math.Pow(GeoY[0], 2) / 24 +
                           Thickness[0] * GeoX[0] * GeoY[0] * GeoY[1] / 12 + Thickness[1] * GeoX[0] * GeoY[0] * GeoY[1] / 24 +
                           Thickness[2] * GeoX[0] * GeoY[0] * GeoY[1] / 72 + Thickness[3] * GeoX[0] * GeoY[0] * GeoY[1] / 36 -
                           Thickness[0] * GeoX[1] * GeoY[0] * GeoY[1] / 24 - Thickness[1] * GeoX[1] * GeoY[0] * GeoY[1] / 12 -
                           Thickness[2] * GeoX[1] * GeoY[0] * GeoY[1] / 36 - Thickness[3] * GeoX[1] * GeoY[0] * GeoY[1] / 72 -
                           Thickness[0] * GeoX[2] * GeoY[0] * GeoY[1] / 72 + Thickness[1] * GeoX[2] * GeoY[0] * GeoY[1] / 36 -
                           Thickness[3] * GeoX[2] * GeoY[0] * GeoY[1] / 72 - Thickness[0] * GeoX[3] * GeoY[0] * GeoY[1] / 36 +
                           Thickness[1] * GeoX[3] * GeoY[0] * GeoY[1] / 72 + Thickness[2] * GeoX[3] * GeoY[0] * GeoY[1] / 72 +
                           Thickness[0] * GeoX[0] * Math.Pow(GeoY[1], 2) / 24 + Thickness[1] * GeoX[0] * Math.Pow(GeoY[1], 2) / 12 +
                           Thickness[2] * GeoX[0] * Math.Pow(GeoY[1], 2) / 36 + Thickness[3] * GeoX[0] * Math.Pow(GeoY[1], 2) / 72 -
                           Thickness[0] * GeoX[2] * Math.Pow(GeoY[1], 2) / 36 - Thickness[1] * GeoX[2] * Math.Pow(GeoY[1], 2) / 12 -
                           Thickness[2] * GeoX[2] * Math.Pow(GeoY[1], 2) / 24 - Thickness[3] * GeoX[2] * Math.Pow(GeoY[1], 2) / 72 -
                           Thickness[0] * GeoX[3] * Math.Pow(GeoY[1], 2) / 72 + Thickness[2] * GeoX[3] * Math.Pow(GeoY[1], 2) / 72 -
                           Thickness[1] * GeoX[0] * GeoY[0] * GeoY[2] / 72 + Thickness[3] * GeoX[0] * GeoY[0] * GeoY[2] / 72 +
                           Thickness[0] * GeoX[1] * GeoY[0] * GeoY[2] / 72 - Thickness[2] * GeoX[1] * GeoY[0] * GeoY[2] / 72 +
                           Thickness[1] * GeoX[2] * GeoY[0] * GeoY[2] / 72 - Thickness[3] * GeoX[2] * GeoY[0] * GeoY[2] / 72 -
                           Thickness[0] * GeoX[3] * GeoY[0] * GeoY[2] / 72 + Thickness[2] * GeoX[3] * GeoY[0] * GeoY[2] / 72 -
                           Thickness[1] * GeoX[0] * GeoY[1] * GeoY[2] / 36 + Thickness[2] * GeoX[0] * GeoY[1] * GeoY[2] / 72 +
                           Thickness[3] * GeoX[0] * GeoY[1] * GeoY[2] / 72 + Thickness[0] * GeoX[1] * GeoY[1] * GeoY[2] / 36 +
                           Thickness[1] * GeoX[1] * GeoY[1] * GeoY[2] / 12 + Thickness[2] * GeoX[1] * GeoY[1] * GeoY[2] / 24 +
                           Thickness[3] * GeoX[1] * GeoY[1] * GeoY[2] / 72 - Thickness[0] * GeoX[2] * GeoY[1] * GeoY[2] / 72 -
                           Thickness[1] * GeoX[2] * GeoY[1] * GeoY[2] / 24 - Thickness[2] * GeoX[2] * GeoY[1] * GeoY[2] / 12 -
                           Thickness[3] * GeoX[2] * GeoY[1] * GeoY[2] / 36 - Thickness[0] * GeoX[3] * GeoY[1] * GeoY[2] / 72 -
                           Thickness[1] * GeoX[3] * GeoY[1] * GeoY[2] / 72 + Thickness[2] * GeoX[3] * GeoY[1] * GeoY[2] / 36 -
                           Thickness[1] * GeoX[0] * Math.Pow(GeoY[2], 2) / 72 + Thickness[3] * GeoX[0] * Math.Pow(GeoY[2], 2) / 72 +
                           Thickness[0] * GeoX[1] * Math.Pow(GeoY[2], 2) / 72 + Thickness[1] * GeoX[1] * Math.Pow(GeoY[2], 2) / 24 +
                           Thickness[2] * GeoX[1] * Math.Pow(GeoY[2], 2) / 12 + Thickness[3] * GeoX[1] * Math.Pow(GeoY[2], 2) / 36 -
                           Thickness[0] * GeoX[3] * Math.Pow(GeoY[2], 2) / 72 - Thickness[1] * GeoX[3] * Math.Pow(GeoY[2], 2) / 36 -
                           Thickness[2] * GeoX[3] * Math.Pow(GeoY[2], 2) / 12 - Thickness[3] * GeoX[3] * Math.Pow(GeoY[2], 2) / 24 -
                           Thickness[0] * GeoX[0] * GeoY[0] * GeoY[3] / 12 - Thickness[1] * GeoX[0] * GeoY[0] * GeoY[3] / 36 -
                           Thickness[2] * GeoX[0] * GeoY[0] * GeoY[3] / 72 - Thickness[3] * GeoX[0] * GeoY[0] * GeoY[3] / 24 +
                           Thickness[0] * GeoX[1] * GeoY[0] * GeoY[3] / 36 - Thickness[2] * GeoX[1] * GeoY[0] * GeoY[3] / 72 -
                           Thickness[3] * GeoX[1] * GeoY[0] * GeoY[3] / 72 + Thickness[0] * GeoX[2] * GeoY[0] * GeoY[3] / 72 +
                           Thickness[1] * GeoX[2] * GeoY[0] * GeoY[3] / 72 - Thickness[3] * GeoX[2] * GeoY[0] * GeoY[3] / 36 +
                           Thickness[0] * GeoX[3] * GeoY[0] * GeoY[3] / 24 + Thickness[1] * GeoX[3] * GeoY[0] * GeoY[3] / 72 +
                           Thickness[2] * GeoX[3] * GeoY[0] * GeoY[3] / 36 + Thickness[3] * GeoX[3] * GeoY[0] * GeoY[3] / 12 -
                           Thickness[1] * GeoX[0] * GeoY[1] * GeoY[3] / 72 + Thickness[3] * GeoX[0] * GeoY[1] * GeoY[3] / 72 +
                           Thickness[0] * GeoX[1] * GeoY[1] * GeoY[3] / 72 - Thickness[2] * GeoX[1] * GeoY[1] * GeoY[3] / 72 +
                           Thickness[1] * GeoX[2] * GeoY[1] * GeoY[3] / 72 - Thickness[3] * GeoX[2] * GeoY[1] * GeoY[3] / 72 -
                           Thickness[0] * GeoX[3] * GeoY[1] * GeoY[3] / 72 + Thickness[2] * GeoX[3] * GeoY[1] * GeoY[3] / 72 -
                           Thickness[1] * GeoX[0] * GeoY[2] * GeoY[3] / 72 - Thickness[2] * GeoX[0] * GeoY[2] * GeoY[3] / 72 +
                           Thickness[3] * GeoX[0] * GeoY[2] * GeoY[3] / 36 + Thickness[0] * GeoX[1] * GeoY[2] * GeoY[3] / 72 -
                           Thickness[2] * GeoX[1] * GeoY[2] * GeoY[3] / 36 + Thickness[3] * GeoX[1] * GeoY[2] * GeoY[3] / 72 +
                           Thickness[0] * GeoX[2] * GeoY[2] * GeoY[3] / 72 + Thickness[1] * GeoX[2] * GeoY[2] * GeoY[3] / 36 +
                           Thickness[2] * GeoX[2] * GeoY[2] * GeoY[3] / 12 + Thickness[3] * GeoX[2] * GeoY[2] * GeoY[3] / 24 -
                           Thickness[0] * GeoX[3] * GeoY[2] * GeoY[3] / 36 - Thickness[1] * GeoX[3] * GeoY[2] * GeoY[3] / 72 -
                           Thickness[2] * GeoX[3] * GeoY[2] * GeoY[3] / 24 - Thickness[3] * GeoX[3] * GeoY[2] * GeoY[3] / 12 -
                           Thickness[0] * GeoX[0] * Math.Pow(GeoY[3], 2) / 24 - Thickness[1] * GeoX[0] * Math.Pow(GeoY[3], 2) / 72 -
                           Thickness[2] * GeoX[0] * Math.Pow(GeoY[3], 2) / 36 - Thickness[3] * GeoX[0] * Math.Pow(GeoY[3], 2) / 12 +
                           Thickness[0] * GeoX[1] * Math.Pow(GeoY[3], 2) / 72 - Thickness[2] * GeoX[1] * Math.Pow(GeoY[3], 2) / 72 +
                           Thickness[0] * GeoX[2] * Math.Pow(GeoY[3], 2) / 36 + Thickness[1] * GeoX[2] * Math.Pow(GeoY[3], 2) / 72 +
                           Thickness[2] * GeoX[2] * Math.Pow(GeoY[3], 2) / 24 + Thickness[3] * GeoX[2] * Math.Pow(GeoY[3], 2) / 12) / vol;

            // G is the midpoint of edge 0 plus NFXX along e1 and NFXY along e2, narrowed to float.
            // For the unit square this is the midpoint plus 0.5*e2, which is the square's centre.
            G = new Vector3(
                (float)(((Nodiquad[0].X + Nodiquad[1].X) / 2) + (NFXX * ReferenceSystem.e1.X) + (NFXY * ReferenceSystem.e2.X)),
                (float)(((Nodiquad[0].Y + Nodiquad[1].Y) / 2) + (NFXX * ReferenceSystem.e1.Y) + (NFXY * ReferenceSystem.e2.Y)),
                (float)(((Nodiquad[0].Z + Nodiquad[1].Z) / 2) + (NFXX * ReferenceSystem.e1.Z) + (NFXY * ReferenceSystem.e2.Z)));            
        }

        /// <summary>
        /// Lazily computed volume. GetVolume runs only while _volume still counts as null to
        /// TeltaZo.Defs.IsNull, and the stored value is returned after that.
        /// </summary>
        private double Volume
        {
            get 
            {
                if (TeltaZo.Defs.IsNull(_volume))
                {
                    _volume = GetVolume();
                }
                return _volume; 
            }
        }

        /// <summary>
        /// Uses the same local 2D layout as ComputeG, so it needs Length, Cos and Sin from
        /// SetGeometry. Worked case for a unit square with equal thickness t: the sum is 0.5t +
        /// 0.5t = t, the area times the thickness.
        /// </summary>
        public virtual double GetVolume()
        {
            double[] GeoX = new double[4];
            double[] GeoY = new double[4];

            GeoX[0] = -Length[0] / 2; GeoY[0] = 0;
            GeoX[1] = Length[0] / 2; GeoY[1] = 0;
            GeoX[2] = Length[0] / 2 - Length[1] * Cos[1]; GeoY[2] = Length[1] * Sin[1];
            GeoX[3] = -Length[0] / 2 + Length[3] * Cos[0]; GeoY[3] = Length[3] * Sin[0];
            // Each term pairs one nodal thickness with a product of one local X and one local Y.
            // When all thicknesses are equal, the sum reduces to the polygon area times that
            // thickness.
            double vol = (-Thickness[0] * GeoX[1] * GeoY[0] / 6 - Thickness[1] * GeoX[1] * GeoY[0] / 6 - Thickness[2] * GeoX[1] * GeoY[0] / 12 -
                            Thickness[3] * GeoX[1] * GeoY[0] / 12 + Thickness[1] * GeoX[2] * GeoY[0] / 12 - Thickness[3] * GeoX[2] * GeoY[0] / 12 +
                            Thickness[0] * GeoX[3] * GeoY[0] / 6 + Thickness[1] * GeoX[3] * GeoY[0] / 12 + Thickness[2] * GeoX[3] * GeoY[0] / 12 +
                            Thickness[3] * GeoX[3] * GeoY[0] / 6 + Thickness[0] * GeoX[0] * GeoY[1] / 6 + Thickness[1] * GeoX[0] * GeoY[1] / 6 +
                            Thickness[2] * GeoX[0] * GeoY[1] / 12 + Thickness[3] * GeoX[0] * GeoY[1] / 12 - Thickness[0] * GeoX[2] * GeoY[1] / 12 -
                            Thickness[1] * GeoX[2] * GeoY[1] / 6 - Thickness[2] * GeoX[2] * GeoY[1] / 6 - Thickness[3] * GeoX[2] * GeoY[1] / 12 -
                            Thickness[0] * GeoX[3] * GeoY[1] / 12 + Thickness[2] * GeoX[3] * GeoY[1] / 12 - Thickness[1] * GeoX[0] * GeoY[2] / 12 +
                            Thickness[3] * GeoX[0] * GeoY[2] / 12 + Thickness[0] * GeoX[1] * GeoY[2] / 12 + Thickness[1] * GeoX[1] * GeoY[2] / 6 +
                            Thickness[2] * GeoX[1] * GeoY[2] / 6 + Thickness[3] * GeoX[1] * GeoY[2] / 12 - Thickness[0] * GeoX[3] * GeoY[2] / 12 -
                            Thickness[1] * GeoX[3] * GeoY[2] / 12 - Thickness[2] * GeoX[3] * GeoY[2] / 6 - Thickness[3] * GeoX[3] * GeoY[2] / 6 -
                            Thickness[0] * GeoX[0] * GeoY[3] / 6 - Thickness[1] * GeoX[0] * GeoY[3] / 12 - Thickness[2] * GeoX[0] * GeoY[3] / 12 -
                            Thickness[3] * GeoX[0] * GeoY[3] / 6 + Thickness[0] * GeoX[1] * GeoY[3] / 12 - Thickness[2] * GeoX[1] * GeoY[3] / 12 +
                            Thickness[0] * GeoX[2] * GeoY[3] / 12 + Thickness[1] * GeoX[2] * GeoY[3] / 12 + Thickness[2] * GeoX[2] * GeoY[3] / 6 +
                            Thickness[3] * GeoX[2] * GeoY[3] / 6);
            return vol;
        }

        #region ICarryInterfaces

        /// <summary>
        /// Returns the Interfaces array itself, not a copy, so changes made by a caller show up in
        /// this element.
        /// </summary>
        public override List<int> [] GetInterfaces()
        {
            return Interfaces;
        }

        /// <summary>
        /// Returns the _thickness array reference directly, so changes made by a caller are visible
        /// to this element as well.
        /// </summary>
        public override float [] GetThickness()
        {
            return _thickness;
        }

        #endregion

        #endregion Methods        
    }
}
