/*
 * Builds the z-level lists and the finite elements for cross vaults, including those whose
 * quadrants are separated by diagonal arches. GetCrossZlevelList tries the four corner
 * orientations and keeps the longest list of vertical levels. With diagonal arches it uses
 * GetZlevelListUnghia; without them it uses the elliptical sampling of
 * GetPointsInEllipseEquiSpaced. AddUnghia and AddArcoDiagonale both take the vault centre as the
 * intersection of the diagonals P[0]-P[2] and P[1]-P[3]. They move the corners into a local frame
 * set on the midpoint of a quadrant side and work there before converting results back to global
 * coordinates. AddArcoDiagonale writes nodes, quads, triangular Vertex elements, restraints and
 * piers straight into tempSortedElements, using keys that continue from its current count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Threading;
using UtilityLibrary.Tipi;
using HiStrA.Plugins;
using System.Security;
using System.Security.AccessControl;
using System.Windows;
namespace ModelManagement.Mesher
{
    public static partial class VaultMesher
    {
        /// <summary>
        /// Returns ascending vertical offsets for the mesh rows of a vault with corners P, rise fc
        /// along uf and target element length quadLengthMax. A later orientation replaces the
        /// current choice only when its list is strictly longer, so on a tie the lowest index wins.
        /// The first candidate is always assigned, so neither branch returns null.
        /// </summary>
        private static List<float> GetCrossZlevelList(Vector3[] P, Vector3 uf, float fc, bool HasDiagonalArch, float W, float quadLengthMax)
        {

            List<float> crossZlevelList = null;

            Vector3 Cprimo = new Vector3();
            // idArc records which orientation supplied the list; only the branch without diagonal
            // arches logs it.
            int idArc = -1;
            // lastN is the length of the best list so far, used for the strictly-greater
            // comparison.
            int lastN = 0;
            if (HasDiagonalArch)
            {
                // Call n writes its two limits into slots 2n and 2n+1, so all eight are filled
                // before the minimum is taken.
                float[] zLim = new float[8];
                // The index order shifts by one position per call (0123, 1230, 2301, 3012), so
                // each corner in turn leads the quadrant passed to GetZlevelListUnghia.
                var ZlevelList = GetZlevelListUnghia(P, uf, fc, quadLengthMax, W, 0, 1, 2, 3, out zLim[0], out zLim[1]);
                idArc = 0;

                lastN = ZlevelList.Count;
                crossZlevelList = ZlevelList;
                ZlevelList = GetZlevelListUnghia(P, uf, fc, quadLengthMax, W, 1, 2, 3, 0, out zLim[2], out zLim[3]);
                if (ZlevelList.Count > lastN)
                {
                    idArc = 1;
                    lastN = ZlevelList.Count;
                    crossZlevelList = ZlevelList;
                }
                ZlevelList = GetZlevelListUnghia(P, uf, fc, quadLengthMax, W, 2, 3, 0, 1, out zLim[4], out zLim[5]);
                if (ZlevelList.Count > lastN)
                {
                    idArc = 2;
                    lastN = ZlevelList.Count;
                    crossZlevelList = ZlevelList;
                }
                ZlevelList = GetZlevelListUnghia(P, uf, fc, quadLengthMax, W, 3, 0, 1, 2, out zLim[6], out zLim[7]);
                if (ZlevelList.Count > lastN)
                {
                    idArc = 3;
                    lastN = ZlevelList.Count;
                    crossZlevelList = ZlevelList;
                }

                // fcMin is the lowest of the eight limits reported by the four orientations.
                var fcMin = zLim.Min();
                // TakeWhile stops at the first value above fcMin and drops everything after it.
                // For example, [0, 0.5, 1.2, 0.8] with fcMin 1 gives [0, 0.5].
                crossZlevelList = crossZlevelList.TakeWhile(z => z <= fcMin).ToList();
                // fcMin is appended when it is not already present, comparing with exact float
                // equality, so the kept levels end at the lowest limit.
                if (!crossZlevelList.Contains(fcMin))
                {
                    crossZlevelList.Add(fcMin);
                }
            }
            else
            {
                var zLim = new float[] { fc, fc, fc, fc, fc, fc, fc, fc };
                // Salvo i punti radiali Cprimo
                if (!UtilityLibrary.Matematics.Operations.FindIntersectionTwoLines(P[0], P[2], P[1], P[3], out Cprimo))
                {
                    // If the diagonals do not intersect, the error is shown in a message box and
                    // logged, but execution continues with whatever Cprimo the call returned.
                    string message = @"Error 100 in VaultMesher>GetCrossZlevelList: Unable to find Cprimo";
                    EventLoggerAndDebug.MessageBoxWindow.Show(message, UtilityLibrary.Software.NameHiStrA,
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    EventLoggerAndDebug.Logger.Log(message, EventLoggerAndDebug.DebugLevel.ERROR);
                }
                // Salvo i punti radiali
                var Zlevel0 = GetPointsInEllipseEquiSpaced(P[0], Cprimo, uf, fc, quadLengthMax);
                // Each corner-to-centre half-diagonal is sampled as a quarter ellipse, with the
                // corner distance as one semi-axis and fc as the other; the corner giving the most
                // levels is kept.
                idArc = 0;
                lastN = Zlevel0.Count;
                crossZlevelList = Zlevel0;
                var Zlevel1 = GetPointsInEllipseEquiSpaced(P[1], Cprimo, uf, fc, quadLengthMax);
                if (Zlevel1.Count > lastN)
                {
                    idArc = 1;
                    lastN = Zlevel1.Count;
                    crossZlevelList = Zlevel1;
                }
                var Zlevel2 = GetPointsInEllipseEquiSpaced(P[2], Cprimo, uf, fc, quadLengthMax);
                if (Zlevel2.Count > lastN)
                {
                    idArc = 2;
                    lastN = Zlevel2.Count;
                    crossZlevelList = Zlevel2;
                }
                var Zlevel3 = GetPointsInEllipseEquiSpaced(P[3], Cprimo, uf, fc, quadLengthMax);
                if (Zlevel3.Count > lastN)
                {
                    idArc = 3;
                    lastN = Zlevel3.Count;
                    crossZlevelList = Zlevel3;
                }

                EventLoggerAndDebug.Logger.Log($@"VaultMesher>GetCrossZlevelList: IdArc = {idArc}", EventLoggerAndDebug.DebugLevel.VERBOSE);
            }

            // Sorting happens in both branches. In the diagonal-arch branch it comes after the
            // TakeWhile cut, so it does not affect which values that cut keeps.
            crossZlevelList.Sort();
            return crossZlevelList;
        }
        /// <summary>
        /// Samples a quarter ellipse from TetaMin to TetaMax, by default from 0 to the float
        /// nearest pi/2. The ellipse is centred at Cprimo, with semi-axis |P - Cprimo| along r3 and
        /// fc along uf, and the method returns each sample's Z relative to the centre, in the order
        /// of the library's SortedList keys.
        /// </summary>
        private static List<float> GetPointsInEllipseEquiSpaced(Vector3 P, Vector3 Cprimo, Vector3 uf, float fc, float quadLengthMax, float TetaMin = 0, float TetaMax = 1.5707964f)
        {
            // r3 points from the centre to the corner, and r1 = uf × r3 is perpendicular to both;
            // these, with uf, are the axes handed to the library.
            var r3 = Vector3.Normalize(P - Cprimo);
            var r1 = Vector3.Cross(uf, r3);
            var P0 = Cprimo;

            // R3 is the full 3D distance from centre to corner, so any height difference between
            // them enlarges the semi-axis.
            var R3 = P - Cprimo;
            UtilityLibrary.Matematics.Operations.GetPointsInEllipseEquiSpaced(R3.Length(), fc, TetaMin, TetaMax, quadLengthMax, P0, r3, r1, uf, out SortedList<float, Vector3> Pk);
            var ZlevelList = new List<float>();
            foreach (var item in Pk.Values)
            {
                // Only the global Z difference is kept; for example, a sample at Z 3.2 with the
                // centre at Z 2.0 gives 1.2.
                ZlevelList.Add(item.Z - P0.Z);
            }
            return ZlevelList;
        }
        /// <summary>
        /// Same sampling with the canonical axes X, Y, Z and origin at zero. By argument position,
        /// R1 takes the place of the corner distance and R3 that of the rise fc, and since the
        /// origin is zero the values are the raw sample Z.
        /// </summary>
        private static List<float> GetPointsInEllipseEquiSpaced(float R1, float R3, float quadLengthMax, float TetaMin = 0, float TetaMax = 1.5707964f)
        {
            var UnitX = Vector3.UnitX;
            var UnitY = Vector3.UnitY;
            var UnitZ = Vector3.UnitZ;
            var scp = Vector3.Zero;
            UtilityLibrary.Matematics.Operations.GetPointsInEllipseEquiSpaced(R1, R3, TetaMin, TetaMax, quadLengthMax, scp, UnitX, UnitY, UnitZ, out SortedList<float, Vector3> Pk);
            var ZlevelList = new List<float>();
            foreach (var item in Pk.Values)
            {
                ZlevelList.Add(item.Z - scp.Z);
            }
            return ZlevelList;
        }
        /// <summary>
        /// Meshes one quadrant of a vault with diagonal arches. i1..i4 give the corner order, with
        /// side i1-i2 as the side that sets the local frame. All geometry is converted into that
        /// frame before the call to AddUnghia1.
        /// </summary>
        private static void AddUnghia(CancellationToken ct, ref SortedList<int, Objects.Element> tempSortedElements, int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey
            , int i1, int i2, int i3, int i4, Vector3[] P, Vector3 uf, float fc, float fq, float quadLengthMax, List<float> Zlevels, ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey, bool HasPiedritti, float PiedrittiH, float PiedrittiT, float arcoDiagW, float arcoW, float arcoTbase, float arcoTchiave, bool arcoIsRestrainedAtNode1, bool arcoIsRestrainedAtNode2, int ParentEdge1, int ParentEdge2, bool ArcoIsIntradossato, bool HasTruss, int MaterialSteelKey)
        {
            // PDA holds the corner points computed for diagonal arch width arcoDiagW, plus two
            // edge directions. All of them are still in global coordinates at this point.
            var PDA = GetPointsShiftedInCrossVaultWithDiagonalArchs(P, uf, arcoDiagW, i1, i2, i3, i4, out var DirectionEdgeUnghia1, out var DirectionEdgeUnghia2);

            var CprimoVolta = new Vector3();
            // On failure the error is shown and logged, but the method carries on with the
            // returned CprimoVolta.
            if (!UtilityLibrary.Matematics.Operations.FindIntersectionTwoLines(P[0], P[2], P[1], P[3], out CprimoVolta))
            {
                string message = @"Error in VaultMesher>AddUnghia: Unable to find CprimoVolta";
                EventLoggerAndDebug.MessageBoxWindow.Show(message, UtilityLibrary.Software.NameHiStrA,
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                EventLoggerAndDebug.Logger.Log(message, EventLoggerAndDebug.DebugLevel.ERROR);
            }

            // The frame origin is the midpoint of the computed points at i1 and i2.
            var P0volta = (PDA[i1] + PDA[i2]) / 2;


            var rsUnghia = new Objects.ReferenceSystem();
            {
                // Local y points from that midpoint towards the centre and local z is uf. Local x
                // is y × uf, following the right-hand order y × z = x.
                var iDApare = Vector3.Normalize(CprimoVolta - P0volta);
                var k = uf;
                var j = Vector3.Cross(iDApare, k);
                rsUnghia.Set(j, iDApare, k, P0volta);
            }

            var PUnghia = new Vector3[4];
            var PcilUnghia = new Vector3[4];
            // Both the original corners and the computed points move into the local frame. The
            // edge directions below are only rotated, not translated, because they are directions.
            for (int i = 0; i < 4; i++)
            {
                PUnghia[i] = rsUnghia.GetVector3InLocalReferenceSystem(P[i]);
            }
            for (int i = 0; i < 4; i++)
            {
                PcilUnghia[i] = rsUnghia.GetVector3InLocalReferenceSystem(PDA[i]);
            }
            DirectionEdgeUnghia1 = rsUnghia.GetVector3RotatedToLocalReferenceSystem(DirectionEdgeUnghia1);
            DirectionEdgeUnghia2 = rsUnghia.GetVector3RotatedToLocalReferenceSystem(DirectionEdgeUnghia2);

            // Points are passed in i1..i4 order, so AddUnghia1 receives the frame-defining side
            // first whichever quadrant is meshed; the literal true is passed in the same position
            // on every call.
            AddUnghia1(ct, ref tempSortedElements, parentKey, parentTypeElem, keyGroup, materialKey, rsUnghia, HasTruss, MaterialSteelKey, PUnghia[i1], PUnghia[i2], PUnghia[i3], PUnghia[i4], PcilUnghia[i1], PcilUnghia[i2], PcilUnghia[i3], PcilUnghia[i4], DirectionEdgeUnghia1, DirectionEdgeUnghia2, uf, fc, fq, quadLengthMax, Zlevels, ThicknessLaw, ThicknessBase, ThicknessKey, HasPiedritti, PiedrittiH, PiedrittiT, arcoW, arcoTbase, arcoTchiave, arcoIsRestrainedAtNode1, arcoIsRestrainedAtNode2, ParentEdge1, ParentEdge2, true, ArcoIsIntradossato);
        }
        /// <summary>
        /// Meshes a diagonal arch as a strip of quads between two point rows, one from each of the
        /// quadrants that meet at corner P[IndArco+1]. It then closes the strip with triangles up
        /// to the crown point CprimoVolta + uf·fc. Each row is built in its own local frame and
        /// converted to global coordinates node by node.
        /// </summary>
        private static void AddArcoDiagonale(CancellationToken ct, ref SortedList<int, Objects.Element> tempSortedElements, int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey
            , int IndArco, Vector3[] P, Vector3 uf, float fc, float quadLengthMax, List<float> Zlevels, ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey, bool HasPiedritti, float PiedrittiH, float PiedrittiT, float arcoW, float arcoTbase, float arcoTkey, bool arcoIsRestrained, bool ArcoIsIntradossato, int ParentEdge)
        {
            // The cyclic order starts at IndArco; for example, IndArco 2 gives 2, 3, 0, 1.
            int i1 = IndArco;
            int i2 = i1 == 3 ? 0 : i1 + 1;
            int i3 = i2 == 3 ? 0 : i2 + 1;
            int i4 = i3 == 3 ? 0 : i3 + 1;

            // The first quadrant is the one whose frame-defining side runs from P[IndArco] to
            // P[IndArco+1]; here the arch width arcoW is used.
            var PDA = GetPointsShiftedInCrossVaultWithDiagonalArchs(P, uf, arcoW, i1, i2, i3, i4, out var DirectionEdgeUnghia1, out var DirectionEdgeUnghia2);

            var CprimoVolta = new Vector3();
            if (!UtilityLibrary.Matematics.Operations.FindIntersectionTwoLines(P[0], P[2], P[1], P[3], out CprimoVolta))
            {
                string message = @"Error in VaultMesher>AddArco: Unable to find CprimoVolta";
                EventLoggerAndDebug.MessageBoxWindow.Show(message, UtilityLibrary.Software.NameHiStrA,
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                EventLoggerAndDebug.Logger.Log(message, EventLoggerAndDebug.DebugLevel.ERROR);
            }
            // R is the global distance from the shared corner P[i2] to the centre. The same R is
            // used for every normal computed below, in both quadrants.
            var R = (P[i2] - CprimoVolta).Length();

            var P0volta = (PDA[i1] + PDA[i2]) / 2;

            var rsUnghia = new Objects.ReferenceSystem();
            {
                var iDApare = Vector3.Normalize(CprimoVolta - P0volta);
                var k = uf;
                var j = Vector3.Cross(iDApare, k);
                rsUnghia.Set(j, iDApare, k, P0volta);
            }

            var PUnghia = new Vector3[4];
            var PcilUnghia = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                PUnghia[i] = rsUnghia.GetVector3InLocalReferenceSystem(P[i]);
            }
            for (int i = 0; i < 4; i++)
            {
                PcilUnghia[i] = rsUnghia.GetVector3InLocalReferenceSystem(PDA[i]);
            }
            DirectionEdgeUnghia1 = rsUnghia.GetVector3RotatedToLocalReferenceSystem(DirectionEdgeUnghia1);
            DirectionEdgeUnghia2 = rsUnghia.GetVector3RotatedToLocalReferenceSystem(DirectionEdgeUnghia2);
            // The centre is needed in rsUnghia coordinates because it is the origin of the
            // cylinder frame.
            var CprimoVoltaLoc = rsUnghia.GetVector3InLocalReferenceSystem(CprimoVolta);

            // Salvo reference systems
            var rsCil = new Objects.ReferenceSystem();
            {
                // rsCil sits inside rsUnghia, with its origin at the centre, x towards corner i2,
                // z = uf and y = uf × x. Normals computed in it are therefore rsUnghia vectors and
                // are rotated to global with rsUnghia below.
                var iDApare = PUnghia[i2] - CprimoVoltaLoc;
                iDApare.Normalize();
                var k = uf;
                var j = Vector3.Cross(k, iDApare);
                rsCil.Set(iDApare, j, k, CprimoVoltaLoc);
            }

            // The first row holds this quadrant's arch points in rsUnghia coordinates, returned as
            // a SortedList. It is built with DirectionEdgeUnghia2 and flags false, true.
            var PUnghia1 = GetPointsInArch(ct, PUnghia[i1], PUnghia[i2], PUnghia[i3], PUnghia[i4]
                , PcilUnghia[i1], PcilUnghia[i2], PcilUnghia[i3], PcilUnghia[i4]
                , DirectionEdgeUnghia2, uf, fc, Zlevels, false, true);


            // The order advances by one to the next quadrant; for example, IndArco 3 gives 0, 1,
            // 2, 3. Its i1 equals the previous i2, so both passes refer to the same corner
            // P[IndArco+1].
            i1 = IndArco == 3 ? 0 : IndArco + 1;
            i2 = i1 == 3 ? 0 : i1 + 1;
            i3 = i2 == 3 ? 0 : i2 + 1;
            i4 = i3 == 3 ? 0 : i3 + 1;

            PDA = GetPointsShiftedInCrossVaultWithDiagonalArchs(P, uf, arcoW, i1, i2, i3, i4, out DirectionEdgeUnghia1, out DirectionEdgeUnghia2);

            // The inputs are unchanged, so the same centre is computed again.
            if (!UtilityLibrary.Matematics.Operations.FindIntersectionTwoLines(P[0], P[2], P[1], P[3], out CprimoVolta))
            {
                string message = @"Error in VaultMesher>AddArco: Unable to find CprimoVolta";
                EventLoggerAndDebug.MessageBoxWindow.Show(message, UtilityLibrary.Software.NameHiStrA,
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                EventLoggerAndDebug.Logger.Log(message, EventLoggerAndDebug.DebugLevel.ERROR);
            }

            P0volta = (PDA[i1] + PDA[i2]) / 2;

            var rsUnghia2 = new Objects.ReferenceSystem();
            {
                var iDApare = Vector3.Normalize(CprimoVolta - P0volta);
                var k = uf;
                var j = Vector3.Cross(iDApare, k);
                rsUnghia2.Set(j, iDApare, k, P0volta);
            }

            PUnghia = new Vector3[4];
            PcilUnghia = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                PUnghia[i] = rsUnghia2.GetVector3InLocalReferenceSystem(P[i]);
            }
            for (int i = 0; i < 4; i++)
            {
                PcilUnghia[i] = rsUnghia2.GetVector3InLocalReferenceSystem(PDA[i]);
            }
            DirectionEdgeUnghia1 = rsUnghia2.GetVector3RotatedToLocalReferenceSystem(DirectionEdgeUnghia1);
            DirectionEdgeUnghia2 = rsUnghia2.GetVector3RotatedToLocalReferenceSystem(DirectionEdgeUnghia2);
            CprimoVoltaLoc = rsUnghia2.GetVector3InLocalReferenceSystem(CprimoVolta);

            // Salvo reference systems
            var rsDif = new Objects.ReferenceSystem();
            {
                // rsDif mirrors rsCil for the second quadrant: its x axis also points from the
                // centre to the shared corner, which here is index i1.
                var iDApare = PUnghia[i1] - CprimoVoltaLoc;
                iDApare.Normalize();
                var k = uf;
                var j = Vector3.Cross(k, iDApare);
                rsDif.Set(iDApare, j, k, CprimoVoltaLoc);
            }

            // The second row uses DirectionEdgeUnghia1 and true as its first flag, and its points
            // are in rsUnghia2 coordinates.
            var PUnghia2 = GetPointsInArch(ct, PUnghia[i1], PUnghia[i2], PUnghia[i3], PUnghia[i4]
                , PcilUnghia[i1], PcilUnghia[i2], PcilUnghia[i3], PcilUnghia[i4]
                , DirectionEdgeUnghia1, uf, fc, Zlevels, true, true);



            // Creo gli elementi
            int[] INodes = new int[4];
            Vector3[] PNodes = new Vector3[4];
            float[] tNode = new float[4];
            // Every node, quad, restraint and Vertex takes the next key by pre-increment, starting
            // at Count + 1. If any key above Count is already present, SortedList.Add throws.
            var nElementi0 = tempSortedElements.Count;
            // s1 marks rows of different length and moreArch1 marks which row is longer. lastK is
            // the shorter count minus 1, so 6 and 5 points give lastK 4 and quads for k = 0..3;
            // with a row of one point no quad is made.
            bool s1 = PUnghia1.Count != PUnghia2.Count;
            bool moreArch1 = PUnghia1.Count > PUnghia2.Count;
            int lastK = Math.Min(PUnghia1.Count, PUnghia2.Count) - 1;
            // Each quad gets four new nodes: row1[k], row2[k], row2[k+1] and row1[k+1]. No node is
            // shared with a neighbouring quad.
            for (int k = 0; k < lastK; k++)
            {
                var Pgen = PUnghia1.Values[k];
                // The normal comes from the cylinder frame, and the thickness is then taken from
                // the arch base and key values together with that normal.
                PNodes[0] = GetNormalCrossCilindrica(R, fc, Pgen, rsCil);
                tNode[0] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[0], ThicknessLaw);

                // For an intradossato arch the point moves against the normal by half the
                // difference between arch and vault thickness. For example, an arch of 0.40 and a
                // vault of 0.24 move it by 0.08.
                if (ArcoIsIntradossato)
                    Pgen -= (tNode[0] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[0], ThicknessLaw)) / 2 * PNodes[0];

                // The point and the normal are converted to global only after the offset, because
                // the offset is applied in local coordinates.
                Pgen = rsUnghia.GetVector3InGlobalReferenceSystem(Pgen);
                PNodes[0] = rsUnghia.GetVector3RotatedToGlobalReferenceSystem(PNodes[0]);
                var node = new Objects.Node(++nElementi0, Pgen);
                tempSortedElements.Add(nElementi0, node);
                INodes[0] = nElementi0;


                // Second-row nodes use rsDif and rsUnghia2 in place of rsCil and rsUnghia.
                var P1 = PUnghia2.Values[k];
                PNodes[1] = GetNormalCrossCilindrica(R, fc, P1, rsDif);
                tNode[1] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[1], ThicknessLaw);

                if (ArcoIsIntradossato)
                    P1 -= (tNode[1] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[1], ThicknessLaw)) / 2 * PNodes[1];

                P1 = rsUnghia2.GetVector3InGlobalReferenceSystem(P1);
                PNodes[1] = rsUnghia2.GetVector3RotatedToGlobalReferenceSystem(PNodes[1]);
                node = new Objects.Node(++nElementi0, P1);
                tempSortedElements.Add(nElementi0, node);
                INodes[1] = nElementi0;

                var P2 = PUnghia2.Values[k + 1];
                // On the last quad, row2[k+1] is row 2's final point. It gets uf as its normal
                // when the rows are equal or row 1 is longer.
                if (k == lastK - 1 && !s1)
                    PNodes[2] = uf;
                else if (k == lastK - 1 && s1 && moreArch1)
                    PNodes[2] = uf;
                else
                    PNodes[2] = GetNormalCrossCilindrica(R, fc, P2, rsDif);
                tNode[2] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[2], ThicknessLaw);

                if (ArcoIsIntradossato)
                    P2 -= (tNode[2] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[2], ThicknessLaw)) / 2 * PNodes[2];

                P2 = rsUnghia2.GetVector3InGlobalReferenceSystem(P2);
                PNodes[2] = rsUnghia2.GetVector3RotatedToGlobalReferenceSystem(PNodes[2]);
                node = new Objects.Node(++nElementi0, P2);
                tempSortedElements.Add(nElementi0, node);
                INodes[2] = nElementi0;

                var P3 = PUnghia1.Values[k + 1];
                // This is the mirror rule: row 1's final point gets uf when the rows are equal or
                // row 2 is longer.
                if (k == lastK - 1 && !s1)
                    PNodes[3] = uf;
                else if (k == lastK - 1 && s1 && !moreArch1)
                    PNodes[3] = uf;
                else
                    PNodes[3] = GetNormalCrossCilindrica(R, fc, P3, rsCil);
                tNode[3] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[3], ThicknessLaw);

                if (ArcoIsIntradossato)
                    P3 -= (tNode[3] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[3], ThicknessLaw)) / 2 * PNodes[3];

                P3 = rsUnghia.GetVector3InGlobalReferenceSystem(P3);
                PNodes[3] = rsUnghia.GetVector3RotatedToGlobalReferenceSystem(PNodes[3]);
                node = new Objects.Node(++nElementi0, P3);
                tempSortedElements.Add(nElementi0, node);
                INodes[3] = nElementi0;
                var quad = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem, keyGroup, materialKey
                    , INodes[0], INodes[1], INodes[2], INodes[3]
                    , PNodes[0], PNodes[1], PNodes[2], PNodes[3]
                    , tNode[0], tNode[1], tNode[2], tNode[3]);
                // The nodes are read back from the list as Objects.Node so that the quad can take
                // its geometry from them.
                var nodeList = new List<Objects.Node>();
                tempSortedElements.TryGetValue(INodes[0], out var oNode);
                nodeList.Add(oNode.GetAs<Objects.Node>());
                tempSortedElements.TryGetValue(INodes[1], out oNode);
                nodeList.Add(oNode.GetAs<Objects.Node>());
                tempSortedElements.TryGetValue(INodes[2], out oNode);
                nodeList.Add(oNode.GetAs<Objects.Node>());
                tempSortedElements.TryGetValue(INodes[3], out oNode);
                nodeList.Add(oNode.GetAs<Objects.Node>());
                // A true result is treated as a degenerate quad: the user is warned, but the quad
                // is still added.
                if (quad.SetGeometry(nodeList, false, false))
                {
                    EventLoggerAndDebug.MessageBoxWindow.Show($"Warning: Quad is degenerated! Check geometry of cross vault {parentKey}.", UtilityLibrary.Software.NameHiStrA,
                            MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                }
                tempSortedElements.Add(++nElementi0, quad);

                // Only the first quad, at the start of both rows, gets the line restraint and the
                // pier along its edge from node 0 to node 1.
                if (k == 0)
                {
                    if (arcoIsRestrained)
                    {
                        // The restraint size is 1.2 times the larger of the quad's first two
                        // thicknesses, and its normals are the reversed node normals.
                        var restrain = new Objects.GeometryLineRestraint(parentKey, parentTypeElem, ParentEdge, nodeList[0].Point, nodeList[1].Point, INodes[0], INodes[1], Math.Max(quad.Thickness[0], quad.Thickness[1]) * 1.2f, 30, HorizzontalAlignmentEnum.Center);
                        restrain.SetNormal(0, -PNodes[0]);
                        restrain.SetNormal(1, -PNodes[1]);
                        tempSortedElements.Add(++nElementi0, restrain);
                    }
                    if (HasPiedritti)
                    {
                        AddPiedritto(ref tempSortedElements, ref nElementi0, parentKey, parentTypeElem, keyGroup, materialKey, uf, INodes[0], INodes[1], PNodes[0], PNodes[1], PiedrittiT, PiedrittiH, quadLengthMax, ParentEdge, FaceEnum.None, 0);
                    }
                }
                nodeList = null;
            }
            // Gestisco l'ultimo spigolo libero/////////////////////////////////
            // devo creare un quad triangolare
            if (PUnghia1.Count > PUnghia2.Count)
            {
                // Row 1 is longer, so one triangle joins row1[k], row 2's last point and
                // row1[k+1], where k is row 2's count minus 1.
                int k = PUnghia2.Count - 1;
                var Pgen = PUnghia1.Values[k];
                PNodes[0] = GetNormalCrossCilindrica(R, fc, Pgen, rsCil);
                tNode[0] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[0], ThicknessLaw);

                if (ArcoIsIntradossato)
                    Pgen -= (tNode[0] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[0], ThicknessLaw)) / 2 * PNodes[0];

                Pgen = rsUnghia.GetVector3InGlobalReferenceSystem(Pgen);
                PNodes[0] = rsUnghia.GetVector3RotatedToGlobalReferenceSystem(PNodes[0]);
                var node = new Objects.Node(++nElementi0, Pgen);
                tempSortedElements.Add(nElementi0, node);
                INodes[0] = nElementi0;


                var P1 = PUnghia2.Values[k];
                // Row 2's last point takes uf as its normal, matching the rule in the loop's final
                // quad.
                PNodes[1] = uf;
                tNode[1] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[1], ThicknessLaw);

                if (ArcoIsIntradossato)
                    P1 -= (tNode[1] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[1], ThicknessLaw)) / 2 * PNodes[1];

                P1 = rsUnghia2.GetVector3InGlobalReferenceSystem(P1);
                PNodes[1] = rsUnghia2.GetVector3RotatedToGlobalReferenceSystem(PNodes[1]);
                node = new Objects.Node(++nElementi0, P1);
                tempSortedElements.Add(nElementi0, node);
                INodes[1] = nElementi0;

                var P2 = PUnghia1.Values[k + 1];
                PNodes[2] = uf;
                tNode[2] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[2], ThicknessLaw);

                if (ArcoIsIntradossato)
                    P2 -= (tNode[2] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[2], ThicknessLaw)) / 2 * PNodes[2];

                P2 = rsUnghia.GetVector3InGlobalReferenceSystem(P2);
                node = new Objects.Node(++nElementi0, P2);
                tempSortedElements.Add(nElementi0, node);
                INodes[2] = nElementi0;

                // The three new nodes are passed as a Vertex element. SetGeometry is called with
                // true as its second flag, unlike the quads.
                var vertex = new Objects.Vertex(parentKey, parentTypeElem, materialKey, INodes, PNodes, tNode);
                var nodeList = new List<Objects.Node>();
                tempSortedElements.TryGetValue(INodes[0], out var oNode);
                nodeList.Add(oNode.GetAs<Objects.Node>());
                tempSortedElements.TryGetValue(INodes[1], out oNode);
                nodeList.Add(oNode.GetAs<Objects.Node>());
                tempSortedElements.TryGetValue(INodes[2], out oNode);
                nodeList.Add(oNode.GetAs<Objects.Node>());
                vertex.SetGeometry(nodeList, true, false);
                tempSortedElements.Add(++nElementi0, vertex);


            }
            // se ho piu' piccoli del vettore delle spanciature
            // devo creare un quad triangolare
            else if (PUnghia1.Count < PUnghia2.Count)
            {
                // Row 2 is longer, giving the mirror case: a triangle joins row 1's last point,
                // row2[k] and row2[k+1], where k is row 1's count minus 1.
                int k = PUnghia1.Count - 1;
                var Pgen = PUnghia1.Values[k];
                PNodes[0] = uf;
                tNode[0] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[0], ThicknessLaw);

                if (ArcoIsIntradossato)
                    Pgen -= (tNode[0] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[0], ThicknessLaw)) / 2 * PNodes[0];

                Pgen = rsUnghia.GetVector3InGlobalReferenceSystem(Pgen);
                PNodes[0] = rsUnghia.GetVector3RotatedToGlobalReferenceSystem(PNodes[0]);
                var node = new Objects.Node(++nElementi0, Pgen);
                tempSortedElements.Add(nElementi0, node);
                INodes[0] = nElementi0;


                var P1 = PUnghia2.Values[k];
                PNodes[1] = GetNormalCrossCilindrica(R, fc, P1, rsDif);
                tNode[1] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[1], ThicknessLaw);

                if (ArcoIsIntradossato)
                    P1 -= (tNode[1] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[1], ThicknessLaw)) / 2 * PNodes[1];

                P1 = rsUnghia2.GetVector3InGlobalReferenceSystem(P1);
                PNodes[1] = rsUnghia2.GetVector3RotatedToGlobalReferenceSystem(PNodes[1]);
                node = new Objects.Node(++nElementi0, P1);
                tempSortedElements.Add(nElementi0, node);
                INodes[1] = nElementi0;

                var P2 = PUnghia2.Values[k + 1];
                PNodes[2] = uf;
                tNode[2] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[2], ThicknessLaw);

                if (ArcoIsIntradossato)
                    P2 -= (tNode[2] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[2], ThicknessLaw)) / 2 * PNodes[2];

                P2 = rsUnghia2.GetVector3InGlobalReferenceSystem(P2);
                node = new Objects.Node(++nElementi0, P2);
                tempSortedElements.Add(nElementi0, node);
                INodes[2] = nElementi0;

                var vertex = new Objects.Vertex(parentKey, parentTypeElem, materialKey, INodes, PNodes, tNode);
                var nodeList = new List<Objects.Node>();
                tempSortedElements.TryGetValue(INodes[0], out var oNode);
                nodeList.Add(oNode.GetAs<Objects.Node>());
                tempSortedElements.TryGetValue(INodes[1], out oNode);
                nodeList.Add(oNode.GetAs<Objects.Node>());
                tempSortedElements.TryGetValue(INodes[2], out oNode);
                nodeList.Add(oNode.GetAs<Objects.Node>());
                vertex.SetGeometry(nodeList, true, false);
                tempSortedElements.Add(++nElementi0, vertex);


            }
            // The final triangle joins the last point of each row to the crown, every node with
            // normal uf. It is added whatever the row lengths.
            var Pgen2 = PUnghia1.Values.Last();
            PNodes[0] = uf;
            tNode[0] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[0], ThicknessLaw);

            if (ArcoIsIntradossato)
                Pgen2 -= (tNode[0] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[0], ThicknessLaw)) / 2 * PNodes[0];

            Pgen2 = rsUnghia.GetVector3InGlobalReferenceSystem(Pgen2);
            var node2 = new Objects.Node(++nElementi0, Pgen2);
            tempSortedElements.Add(nElementi0, node2);
            INodes[0] = nElementi0;

            var P12 = PUnghia2.Values.Last();
            PNodes[1] = uf;
            tNode[1] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[1], ThicknessLaw);

            if (ArcoIsIntradossato)
                P12 -= (tNode[1] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[1], ThicknessLaw)) / 2 * PNodes[1];

            P12 = rsUnghia2.GetVector3InGlobalReferenceSystem(P12);
            node2 = new Objects.Node(++nElementi0, P12);
            tempSortedElements.Add(nElementi0, node2);
            INodes[1] = nElementi0;

            // The crown point is built directly in global coordinates, so no frame conversion
            // follows. For example, a centre at Z 4 with fc 2 and uf = (0,0,1) gives Z 6.
            var P22 = CprimoVolta + uf * fc;
            PNodes[2] = uf;
            tNode[2] = GetThicknessVault(arcoTbase, arcoTkey, PNodes[2], ThicknessLaw);

            if (ArcoIsIntradossato)
                P22 -= (tNode[2] - GetThicknessVault(ThicknessBase, ThicknessKey, PNodes[2], ThicknessLaw)) / 2 * PNodes[2];

            node2 = new Objects.Node(++nElementi0, P22);
            tempSortedElements.Add(nElementi0, node2);
            INodes[2] = nElementi0;

            var vertex2 = new Objects.Vertex(parentKey, parentTypeElem, materialKey, INodes, PNodes, tNode);
            var nodeList2 = new List<Objects.Node>();
            tempSortedElements.TryGetValue(INodes[0], out var oNode2);
            nodeList2.Add(oNode2.GetAs<Objects.Node>());
            tempSortedElements.TryGetValue(INodes[1], out oNode2);
            nodeList2.Add(oNode2.GetAs<Objects.Node>());
            tempSortedElements.TryGetValue(INodes[2], out oNode2);
            nodeList2.Add(oNode2.GetAs<Objects.Node>());
            vertex2.SetGeometry(nodeList2, true, false);
            tempSortedElements.Add(++nElementi0, vertex2);
        }
    }
}
