/*
 * Generates finite-element meshes for barrel vaults and cross vaults, returning a SortedList of
 * model elements. For a barrel vault, the elements are nodes, shell quads and optional edge
 * restraints and piers. The barrel path reads the vault's four defining nodes in its local frame
 * and solves an elliptical arch section. It then spaces the arch angles by equal arc length with a
 * Newton loop, and GetCoordinate maps each grid point and its normal back to global coordinates.
 * Cross vaults are split into four webs, plus four diagonal arch pieces when diagonal arches are
 * present. GetDatiUnghia and GetPointsShiftedInCrossVaultWithDiagonalArchs supply the shifted
 * diagonals and rises that GetZlevelListUnghia turns into height levels. Geometry failures are
 * shown in a message box and logged, and the computation goes on.
 */
using EventLoggerAndDebug;
using HiStrA.Plugins;
using ModelLibrary;
using Objects;
using ResourcesManager;
using UtilityLibrary.Matematics;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using static System.Decimal;
using static UtilityLibrary.Matematics.Operations;
using static System.Math;

namespace ModelManagement.Mesher
{
    public static partial class VaultMesher
    {
        /// <summary>
        /// Meshes a barrel vault into Np longitudinal strips by Nc arch divisions. Each cell adds
        /// four new nodes and one quad, and the cells on the two arch ends may add a line restraint
        /// and a pier. The chosen Nc and Np are written onto the vault, as are default mesh
        /// settings when the geometry is not customized, so the vault object is changed as a side
        /// effect.
        /// </summary>
        private static SortedList<int, Element> AddBarrell2(CancellationToken ct, ref Collections AllCollections, BarrelVault myVault)
        {
            int LayerkeyNode = 1;
            // Node layer falls back to key 1 when getLayerKey gives back no int for
            // LayerSetting.Node.
            if (AllCollections.Layers.getLayerKey(LayerSetting.Node) is int x)
            {
                LayerkeyNode = x;
            }
            Quad quad = Manager.Quad();
            Node node;
            SortedList<int, Element> RIS = new SortedList<int, Element>();
            int NpMin, NcMin;
            Vector3 P1, P2, PCer1, PCer2;
            float LQ;
            // A customized vault supplies its own maximum quad length and minimum counts.
            // Otherwise the class-wide values are used and stored on the vault, so later reads see
            // the values actually applied.
            if (myVault.IsGeometryCustomized)
            {
                LQ = myVault.QuadLengthMax;
                NpMin = myVault.QuadNumMin2;
                NcMin = myVault.QuadNumMin1;
            }
            else
            {
                NpMin = QuadNumMin2;
                NcMin = QuadNumMin1;
                LQ = QuadLengthMax;
                myVault.QuadNumMin2 = NpMin;
                myVault.QuadNumMin1 = NcMin;
                myVault.QuadLengthMax = LQ;
            }



            // Only the distances P2 - P1 (the span) and PCer2 - P1 (the length) are used below;
            // placement of the mesh comes from the vault's reference system instead.
            P1 = AllCollections.Nodes.Get(myVault.NodeKey1).GetAs<Node>().Point;
            P2 = AllCollections.Nodes.Get(myVault.NodeKey2).GetAs<Node>().Point;
            PCer1 = AllCollections.Nodes.Get(myVault.NodeKey3).GetAs<Node>().Point;
            PCer2 = AllCollections.Nodes.Get(myVault.NodeKey4).GetAs<Node>().Point;
            P1 = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(P1);
            P2 = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(P2);
            PCer1 = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(PCer1);
            PCer2 = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(PCer2);

            float f1 = myVault.Freccia1;
            float f2 = myVault.Freccia2;
            float a1, a2;
            float L1 = (P2 - P1).Length();
            float dc = 0;


            // maxBeta is the complement of Angolo1 converted from degrees to radians. For example,
            // Angolo1 = 60 gives pi/2 - pi/3 = pi/6, and Angolo1 = 90 gives zero, which leads to
            // the plain semi-ellipse branch.
            float maxBeta = (float)System.Math.PI / 2 - myVault.Angolo1 * (float)System.Math.PI / 180f;

            float LCer = L1 / 2;

            float r1 = f1;
            // A nonzero maxBeta makes the section a taller ellipse cut off by the span, so its
            // tangent at the span ends is not vertical. r1 is the vertical semi-axis, LCer the
            // horizontal semi-axis and dc how far the ellipse centre lies below the span ends.
            if (maxBeta > DefaultValues.MesherAngularToll)
            {
                // Keeping beta below atan(L1 / (4 f1)) keeps L1 - 4 f1 tan(beta) positive, so the
                // denominator of r1 neither vanishes nor changes sign, and the 0.999 factor keeps
                // it strictly below. Example: L1 = 8 and f1 = 2 give a ceiling of atan(1), 45
                // degrees.
                float maxbeta = Atan(L1 / (4 * f1)) * 0.999f;
                if (maxBeta > maxbeta)
                {
                    maxBeta = maxbeta;
                }




                // With t = tan(beta) between 0 and L1/(4 f1), the numerator exceeds the
                // denominator, so r1 > f1 and dc is positive, which keeps the root for LCer real.
                // Example: L1 = 8, f1 = 2, t = 0.5 give r1 = 6/4 * 2 = 3, dc = 1 and LCer =
                // sqrt(8*9*0.5/2) = sqrt(18), about 4.24. The crown is then at r1 - dc = 2 = f1.
                r1 = (L1 - 2 * f1 * tan(maxBeta)) / (L1 - 4 * f1 * tan(maxBeta)) * f1;

                dc = r1 - f1;
                LCer = sqrt(L1 * sq(r1) * tan(maxBeta) / (2 * dc));

                float thickmax = GetThickness(myVault.ThicknessBase, myVault.ThicknessKey, maxBeta, 0, myVault.ThicknessLaw);

                // Reducing dc by half the thickness at maxBeta times sin(maxBeta) lowers the frame
                // origin less, so the whole section sits that much higher.
                dc -= thickmax / 2 * sin(maxBeta);
            }
            else
            {
                // With zero beta, r1 stays f1, LCer stays L1/2 and dc stays 0: a semi-ellipse
                // whose width is the span and whose rise is f1.
                maxBeta = 0;
            }

            // a1 and a2 are the ellipse parameter angles at the two span ends, symmetric about
            // pi/2, with cos(a1) = L1/(2 LCer). The semi-ellipse case gives acos(1) = 0 and a2 =
            // pi; the example above gives acos(4/4.243), about 0.34 rad.
            a1 = Acos(L1 / (2 * LCer), 6);
            a2 = (float)System.Math.PI - a1;
            // This is the length of the arch curve between a1 and a2, which the arch nodes are
            // spread along.
            float LarcoElisse = LArcoEllisse(a1, a2, LCer, r1);

            // Arch divisions are the arc length over LQ, rounded, with NpMin as the floor. For
            // example, an arc of 10.4 with LQ = 1 gives 10, unless NpMin is larger.
            int Nc = (int)System.Math.Max(NpMin, System.Math.Round(LarcoElisse / LQ));
            myVault.Nc = Nc;
            float[] gam = new float[Nc + 1];

            // gam holds Nc + 1 angles spaced so consecutive nodes are dL apart along the arc
            // rather than equal in angle. The end angles are fixed, and only the interior ones are
            // solved.
            float dL = LarcoElisse / Nc;
            gam[0] = a1;
            gam[Nc] = a2;
            for (int i = 1; i < Nc; i++)
            {
                gam[i] = a1 + (a2 - a1) * i / Nc;
                float toll = 1;
                // Newton step: the arc-length error is divided by sqrt((LCer sin g)^2 + (r1 cos
                // g)^2), the derivative of arc length with respect to g. On a circle the linear
                // first guess is already exact: LCer = r1 = 2 over 0..pi with Nc = 4 gives g =
                // pi/4 with arc pi/2 = dL, so the step is zero.
                while (System.Math.Abs(toll) > VaultMesher.toll)
                {
                    toll = (i * dL - LArcoEllisse(a1, gam[i], LCer, r1)) / sqrt(sq(LCer * sin(gam[i])) + sq(r1 * cos(gam[i])));
                    gam[i] += toll;
                }
            }
            // Longitudinal divisions use the same LQ with NcMin as the floor. From here on dL is
            // reused as the longitudinal step rather than the arch step.
            float L2 = (PCer2 - P1).Length();
            int Np = (int)System.Math.Max(NcMin, System.Math.Round(L2 / LQ));
            myVault.Np = Np;
            dL = L2 / Np;
            Vector3[] QQ = new Vector3[4];
            Vector3[] NN = new Vector3[4];
            // FI is a fixed direction passed with each node normal to GetThickness.
            Vector3 FI = Vector3.UnitX;
            int index = 0;
            int[] PointKeys = new int[4];
            float[] thick = new float[4];
            // The copied frame is lowered by dc along Z and moved back along e1 by LCer - L1/2.
            // Together with the +a1 shift in GetCoordinate, this puts angle a1 at local x = L1,
            // angle a2 at x = 0, and the crown at height r1 - dc.
            ReferenceSystem refSys = new ReferenceSystem(myVault.ReferenceSystem);
            refSys.Origin -= new Vector3(0, 0, dc) + refSys.e1 * (LCer - L1 / 2);
            // counter is the key of the last entry added. Keys run consecutively from 1 over
            // nodes, quads and restraints, and counter is passed by reference to AddPiedritto.
            int counter = 0;
            node = null;
            for (int i = 0; i < Np; i++)
            {
                // Nodes are created per quad and never shared with neighbours, so a corner inside
                // the grid gets up to four nodes at the same position.
                for (int j = 0; j < Nc; j++)
                {
                    counter++;
                    /// aggiungo i nodi
                    index = 0;
                    // Corner 0 is (arch j, station i), 1 is (j, i+1), 2 is (j+1, i+1) and 3 is
                    // (j+1, i). The edge checks below rely on this winding: corners 0 and 1 lie at
                    // gam[0] when j = 0, and corners 2 and 3 lie at gam[Nc] when j = Nc - 1.
                    GetCoordinate(refSys, LCer, r1, dL, gam, j, i, out QQ[index], out NN[index]);
                    node = new Node(counter, QQ[index]);
                    node.LayerKey = LayerkeyNode;
                    PointKeys[index] = counter;
                    RIS.Add(counter, node);
                    // Thickness is evaluated per node from its own normal, so the four corners of
                    // one quad can carry different thicknesses.
                    thick[index] = GetThickness(myVault.ThicknessBase, myVault.ThicknessKey, FI, NN[index], myVault.ThicknessLaw);


                    counter++;
                    index = 1;
                    GetCoordinate(refSys, LCer, r1, dL, gam, j, i + 1, out QQ[index], out NN[index]);
                    node = new Node(counter, QQ[index]);
                    node.LayerKey = LayerkeyNode;
                    PointKeys[index] = counter;
                    RIS.Add(counter, node);
                    thick[index] = GetThickness(myVault.ThicknessBase, myVault.ThicknessKey, FI, NN[index], myVault.ThicknessLaw);

                    counter++;
                    index = 2;
                    GetCoordinate(refSys, LCer, r1, dL, gam, j + 1, i + 1, out QQ[index], out NN[index]);
                    node = new Node(counter, QQ[index]);
                    node.LayerKey = LayerkeyNode;
                    PointKeys[index] = counter;
                    RIS.Add(counter, node);
                    thick[index] = GetThickness(myVault.ThicknessBase, myVault.ThicknessKey, FI, NN[index], myVault.ThicknessLaw);


                    counter++;
                    index = 3;
                    GetCoordinate(refSys, LCer, r1, dL, gam, j + 1, i, out QQ[index], out NN[index]);
                    node = new Node(counter, QQ[index]);
                    node.LayerKey = LayerkeyNode;
                    PointKeys[index] = counter;
                    RIS.Add(counter, node);
                    thick[index] = GetThickness(myVault.ThicknessBase, myVault.ThicknessKey, FI, NN[index], myVault.ThicknessLaw);

                    List<Node> NodesList = new List<Node>();
                    // The four nodes are read back from RIS by key, in PointKeys order, to build
                    // the list that SetGeometry takes.
                    RIS.TryGetValue(PointKeys[0], out Element NodeEl);
                    NodesList.Add(NodeEl.GetAs<Objects.Node>());
                    RIS.TryGetValue(PointKeys[1], out NodeEl);
                    NodesList.Add(NodeEl.GetAs<Objects.Node>());
                    RIS.TryGetValue(PointKeys[2], out NodeEl);
                    NodesList.Add(NodeEl.GetAs<Objects.Node>());
                    RIS.TryGetValue(PointKeys[3], out NodeEl);
                    NodesList.Add(NodeEl.GetAs<Objects.Node>());

                    // The quad receives node keys, normals and thicknesses in the same corner
                    // order.
                    quad = Manager.Quad(myVault, myVault.MaterialKey, PointKeys[0], PointKeys[1], PointKeys[2], PointKeys[3], NN[0], NN[1], NN[2], NN[3], thick[0], thick[1], thick[2], thick[3]);


                    // A true result from SetGeometry triggers a warning naming the vault key. The
                    // quad is still added, under the key right after its fourth node.
                    if (quad.SetGeometry(NodesList))
                    {
                        MessageBoxWindow.Show("Warning: Quad is degenerated! Check barrelvault " + myVault.Key.ToString() + ".", UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    }

                    RIS.Add(++counter, quad);

                    // Last arch column: corners 3 and 2 sit at angle a2, local x = 0, which is
                    // handled as the left edge, side 0.
                    if (j == Nc - 1)
                    {
                        int IndexSx1 = 3;
                        int IndexSx2 = 2;

                        if (myVault.IsRestrainedLeft)
                        {
                            // The restraint band is 1.2 times the larger corner thickness, with
                            // the quad normals as they are. The right edge below uses negated
                            // normals and side 1.
                            GeometryLineRestraint mura = new GeometryLineRestraint(quad.ParentKey, quad.ParentTypeElement, 0, NodesList[IndexSx1].Point, NodesList[IndexSx2].Point, quad.NodeKeys[IndexSx1], quad.NodeKeys[IndexSx2], Math.Max(quad.Thickness[IndexSx1], quad.Thickness[IndexSx2]) * 1.2f, 30, HorizzontalAlignmentEnum.Center);
                            mura.SetNormal(0, quad.Normal[IndexSx1]);
                            mura.SetNormal(1, quad.Normal[IndexSx2]);
                            // Restraints and piers take keys right after the quad, so the next
                            // cell's nodes continue from the advanced counter.
                            RIS.Add(++counter, mura);
                        }

                        if (myVault.HasPierLeft)
                        {
                            // The left pier gets the negated quad normals, while the right pier
                            // below gets them unchanged; both receive Vector3.UnitZ and the pier's
                            // bottom thickness and height.
                            AddPiedritto(ref RIS, ref counter, quad.ParentKey, quad.ParentTypeElement, quad.LayerKey, quad.MaterialKey, Vector3.UnitZ,
                                quad.NodeKeys[IndexSx1], quad.NodeKeys[IndexSx2], -quad.Normal[IndexSx1], -quad.Normal[IndexSx2], myVault.PierLeftTbot,
                                myVault.PierLeftH, LQ, 0, FaceEnum.Interior);
                        }
                    }

                    // First arch column: corners 0 and 1 sit at angle a1, local x = L1, the right
                    // edge. With Nc = 1 one quad is both first and last column and gets both
                    // edges.
                    if (j == 0)
                    {
                        int IndexDx1 = 0;
                        int IndexDx2 = 1;

                        if (myVault.IsRestrainedRight)
                        {
                            GeometryLineRestraint mura = new GeometryLineRestraint(quad.ParentKey, quad.ParentTypeElement, 1, NodesList[IndexDx1].Point, NodesList[IndexDx2].Point, quad.NodeKeys[IndexDx1], quad.NodeKeys[IndexDx2], Math.Max(quad.Thickness[IndexDx1], quad.Thickness[IndexDx2]) * 1.2f, 30, HorizzontalAlignmentEnum.Center);
                            mura.SetNormal(0, -quad.Normal[IndexDx1]);
                            mura.SetNormal(1, -quad.Normal[IndexDx2]);
                            RIS.Add(++counter, mura);
                        }

                        if (myVault.HasPierRight)
                        {
                            AddPiedritto(ref RIS, ref counter, quad.ParentKey, quad.ParentTypeElement, quad.LayerKey, quad.MaterialKey, Vector3.UnitZ,
                                quad.NodeKeys[IndexDx1], quad.NodeKeys[IndexDx2], quad.Normal[IndexDx1], quad.Normal[IndexDx2], myVault.PierRightTbot,
                                myVault.PierRightH, LQ, 1, FaceEnum.Interior);
                        }
                    }
                }
            }

            return RIS;
        }

        /// <summary>
        /// Maps grid indices to a global point and unit normal: II picks the arch angle and JJ the
        /// longitudinal station. The local point is (a1 cos g, dL JJ, c1 sin g), so the arch lies
        /// in the local XZ plane and the length runs along local Y.
        /// </summary>
        private static void GetCoordinate(ReferenceSystem ReferenceSystem, float a1, float c1, float dL, float[] gam, int II, int JJ,
            out Vector3 QCup, out Vector3 NCup)
        {
            float x, y, z;
            x = a1 * cos(gam[II]);
            y = c1 * sin(gam[II]);
            z = dL * JJ;

            QCup = new Vector3(x, z, y);
            // The normal is the gradient of x^2/a1^2 + z^2/c1^2 and points away from the ellipse
            // centre. It is computed before the X shift, which moves the point but not its
            // direction.
            NCup = new Vector3(x / sq(a1), 0, y / sq(c1));
            NCup.Normalize();
            // Shifting by a1 puts the ellipse centre at local x = a1, so a full ellipse would span
            // x = 0..2 a1.
            QCup.X += a1;
            // The point is transformed together with the frame origin, while the normal is only
            // rotated.
            QCup = ReferenceSystem.GetVector3InGlobalReferenceSystem(QCup);
            NCup = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(NCup);
        }
        /// <summary>
        /// Meshes a cross vault from four corner nodes taken in order. Each web call is given the
        /// corner indices rotated by one, so web k is built from side k to corner k+1. All calls
        /// add into the same RIS and share one list of height levels.
        /// </summary>
        public static SortedList<int, Element> AddCross(CancellationToken ct, ref Collections AllCollections, CrossVault myVault)
        {
            SortedList<int, Element> RIS = new SortedList<int, Element>();

            Vector3[] P = new Vector3[4];
            Vector3 uF = Vector3.UnitZ;
            float hPiedritto = 0;
            if (myVault.HasPiedritti)
            {
                hPiedritto = myVault.PiedrittiH;
            }

            // Corner k is node NodeKeys[k] lifted by hPiedritto along Z, so the vault starts from
            // the pier tops when piers are present.
            for (int i = 0; i < 4; i++)
            {
                P[i] = AllCollections.Nodes.Get(myVault.NodeKeys[i]).GetAs<Node>().Point + hPiedritto * uF;
            }

            float quadLengthMax = QuadLengthMax;
            if (myVault.IsGeometryCustomized)
            {
                quadLengthMax = myVault.QuadLengthMax;
            }

            // The height levels are computed once from all four corners and the diagonal width
            // ArcoW[4], and every web receives the same list.
            List<float> zLevelList = GetCrossZlevelList(P, uF, myVault.Freccia, myVault.HasDiagonalArch, myVault.ArcoW[4], quadLengthMax);

            bool truss = myVault.HasTruss;
            int mSteel = myVault.MaterialSteelKey;
            // With diagonal arches, each web takes its side settings at index k plus the diagonal
            // width ArcoW[4]. The four diagonal pieces that follow share the index-4 settings and
            // differ only in the index passed.
            if (myVault.HasDiagonalArch)
            {
                AddUnghia(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey, 0, 1, 2, 3, P, uF, myVault.Freccia, myVault.Freccia1, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[4], myVault.ArcoW[0], myVault.ArcoTbase[0],
                    myVault.ArcoTchiave[0], myVault.ArcoIsRestrained[0], myVault.ArcoIsRestrained[0], 0, 1, myVault.ArcoIsIntradossato[0], truss, mSteel);
                AddUnghia(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey, 1, 2, 3, 0, P, uF, myVault.Freccia, myVault.Freccia2, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[4], myVault.ArcoW[1], myVault.ArcoTbase[1],
                    myVault.ArcoTchiave[1], myVault.ArcoIsRestrained[1], myVault.ArcoIsRestrained[1], 1, 2, myVault.ArcoIsIntradossato[1], truss, mSteel);
                AddUnghia(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey, 2, 3, 0, 1, P, uF, myVault.Freccia, myVault.Freccia3, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[4], myVault.ArcoW[2], myVault.ArcoTbase[2],
                    myVault.ArcoTchiave[2], myVault.ArcoIsRestrained[2], myVault.ArcoIsRestrained[2], 2, 3, myVault.ArcoIsIntradossato[2], truss, mSteel);
                AddUnghia(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey, 3, 0, 1, 2, P, uF, myVault.Freccia, myVault.Freccia4, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[4], myVault.ArcoW[3], myVault.ArcoTbase[3],
                    myVault.ArcoTchiave[3], myVault.ArcoIsRestrained[3], myVault.ArcoIsRestrained[3], 3, 0, myVault.ArcoIsIntradossato[3], truss, mSteel);

                AddArcoDiagonale(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey,
                    0, P, uF, myVault.Freccia, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[4],
                    myVault.ArcoTbase[4], myVault.ArcoTchiave[4], myVault.ArcoIsRestrained[4], myVault.ArcoIsIntradossato[4], 0);
                AddArcoDiagonale(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey,
                    1, P, uF, myVault.Freccia, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[4],
                    myVault.ArcoTbase[4], myVault.ArcoTchiave[4], myVault.ArcoIsRestrained[4], myVault.ArcoIsIntradossato[4], 1);
                AddArcoDiagonale(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey,
                    2, P, uF, myVault.Freccia, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[4],
                    myVault.ArcoTbase[4], myVault.ArcoTchiave[4], myVault.ArcoIsRestrained[4], myVault.ArcoIsIntradossato[4], 2);
                AddArcoDiagonale(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey,
                    3, P, uF, myVault.Freccia, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[4],
                    myVault.ArcoTbase[4], myVault.ArcoTchiave[4], myVault.ArcoIsRestrained[4], myVault.ArcoIsIntradossato[4], 3);
            }
            else
            {
                //lato 0
                AddCross2(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey, 0, 1, 2, 3, ref P, uF, myVault.Freccia, myVault.Freccia1, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[0], myVault.ArcoTbase[0],
                    myVault.ArcoTchiave[0], myVault.ArcoIsRestrained[0], myVault.ArcoIsRestrained[0], 0, 1, myVault.ArcoIsIntradossato[0], truss, mSteel);
                // P is passed by reference to each AddCross2 call, so any change one call makes to
                // the corners reaches the calls after it, and the side order 0, 1, 2, 3 matters.
                AddCross2(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey, 1, 2, 3, 0, ref P, uF, myVault.Freccia, myVault.Freccia2, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[1], myVault.ArcoTbase[1],
                    myVault.ArcoTchiave[1], myVault.ArcoIsRestrained[1], myVault.ArcoIsRestrained[1], 1, 2, myVault.ArcoIsIntradossato[1], truss, mSteel);
                AddCross2(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey, 2, 3, 0, 1, ref P, uF, myVault.Freccia, myVault.Freccia3, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[2], myVault.ArcoTbase[2],
                    myVault.ArcoTchiave[2], myVault.ArcoIsRestrained[2], myVault.ArcoIsRestrained[2], 2, 3, myVault.ArcoIsIntradossato[2], truss, mSteel);
                AddCross2(ct, ref RIS, myVault.Key, myVault.TypeElem, myVault.LayerKey, myVault.MaterialKey, 3, 0, 1, 2, ref P, uF, myVault.Freccia, myVault.Freccia4, quadLengthMax,
                    zLevelList, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                    myVault.HasPiedritti, myVault.PiedrittiH, myVault.PiedrittiT, myVault.ArcoW[3], myVault.ArcoTbase[3],
                    myVault.ArcoTchiave[3], myVault.ArcoIsRestrained[3], myVault.ArcoIsRestrained[3], 3, 0, myVault.ArcoIsIntradossato[3], truss, mSteel);
            }

            return RIS;
        }

        /// <summary>
        /// Returns a new array in which both ends of diagonal i1-i3 move by w1 and both ends of
        /// diagonal i2-i4 move by w2. Each offset is W/2 long and perpendicular to both its
        /// diagonal and uF, and P itself is left unchanged.
        /// </summary>
        private static Vector3[] GetPointsShiftedInCrossVaultWithDiagonalArchs(Vector3[] P, Vector3 uF, float W, int i1, int i2, int i3, int i4,
            out Vector3 w1, out Vector3 w2)
        {
            Vector3[] RIS = new Vector3[4];

            // Example with uF = Z and W = 2: P[i1] = (0,0,0) and P[i3] = (2,2,0) give w1 = (0.707,
            // -0.707, 0), and P[i2] = (2,0,0) and P[i4] = (0,2,0) give w2 = (-0.707, -0.707, 0).
            w1 = W / 2 * Vector3.Cross(Vector3.Normalize(P[i3] - P[i1]), uF);
            w2 = W / 2 * Vector3.Cross(uF, Vector3.Normalize(P[i4] - P[i2]));

            RIS[i1] = P[i1] + w1;
            RIS[i2] = P[i2] + w2;
            RIS[i3] = P[i3] + w1;
            RIS[i4] = P[i4] + w2;


            return RIS;
        }

        /// <summary>
        /// Builds z levels for one web with diagonal arches. GetDatiUnghia supplies the shifted
        /// corners Q, the side points and the rise, then equally spaced points on a quarter ellipse
        /// are generated from Q[i1] and from Q[i2], and the longer list is returned. fcUnghiaSx and
        /// fcUnghiaDx are passed through unchanged.
        /// </summary>
        private static List<float> GetZlevelListUnghia(Vector3[] P, Vector3 uF, float fc, float quadLengthMax, float W, int i1, int i2, int i3, int i4, out float fcUnghiaSx, out float fcUnghiaDx)
        {
            List<float> RIS = null;

            int numPointsMax;

            Vector3[] Q;
            GetDatiUnghia(P, uF, fc, W, i1, i2, i3, i4, out float fcUnghia, out fcUnghiaSx, out fcUnghiaDx, out float beta, out Vector3 CprimoVolta, out Vector3 CprimoUnghia, out Vector3 CprimoUnghiaSx, out Vector3 CprimoUnghiaDx, out Q);


            List<float> zLevelsUnguia1 = GetPointsInEllipseEquiSpaced(Q[i1], CprimoUnghiaSx, uF, fcUnghia, quadLengthMax, 0, (float)System.Math.PI / 2);
            numPointsMax = zLevelsUnguia1.Count;
            RIS = zLevelsUnguia1;

            List<float> zLevelsUnguia2 = GetPointsInEllipseEquiSpaced(Q[i2], CprimoUnghiaDx, uF, fcUnghia, quadLengthMax, 0, (float)System.Math.PI / 2);
            // Strict greater-than keeps the i1 list when both lists have the same count.
            if (zLevelsUnguia2.Count > numPointsMax)
            {
                numPointsMax = zLevelsUnguia2.Count;
                RIS = zLevelsUnguia2;
            }





            return RIS;
        }

        /// <summary>
        /// For one web, finds the diagonal crossing CprimoVolta, the half-width-shifted corners Q,
        /// the crossing of the shifted diagonals CprimoUnghia, the side points and the rises. beta
        /// is returned in degrees. A failed intersection is shown and logged, and the method
        /// carries on.
        /// </summary>
        private static void GetDatiUnghia(Vector3[] P, Vector3 uF, float fc, float W, int i1, int i2, int i3, int i4, out float fcUnghia, out float fcUnghiaSx,
            out float fcUnghiaDx, out float beta, out Vector3 CprimoVolta, out Vector3 CprimoUnghia, out Vector3 CprimoUnghiaSx, out Vector3 CprimoUnghiaDx, out Vector3[] Q)
        {
            CprimoVolta = Vector3.Zero;
            CprimoUnghia = Vector3.Zero;

            //Trovo le coordinate del punto CprimoVolta
            if (!FindIntersectionTwoLines(P[i1], P[i3], P[i2], P[i4], out CprimoVolta, IntervalEnum.Internal, IntervalEnum.Internal))
            {
                string errString = "Error 100 in VaultMesher>GetZlevelListUnghia: Unable to find CprimoVolta";
                MessageBoxWindow.Show(errString, UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Logger.Log(errString, DebugLevel.Error);
            }
            //calcolo angolo fra le linee
            beta = Acosd(Vector3.Dot(Vector3.Normalize(P[i1] - CprimoVolta), Vector3.Normalize(P[i2] - CprimoVolta)));
            if (beta > 90)
            {

                ///Simulo che i 4 punti P originali non si intersechino, per riuscire a trovare il punto CprimoUnghia. Mi servirà per calcolare fc2
                Q = GetPointsShiftedInCrossVaultWithDiagonalArchs(P, uF, W, i1, i2, i3, i4, out Vector3 w1, out Vector3 w2);
                if (!FindIntersectionTwoLines(Q[i1], Q[i3], Q[i2], Q[i4], out CprimoUnghia, IntervalEnum.Internal, IntervalEnum.Internal))
                {
                    string errString = "Error 200 in VaultMesher>GetZlevelListUnghia: Unable to find CprimoUnghia";

                    MessageBoxWindow.Show(errString, UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    Logger.Log(errString, DebugLevel.Error);
                }
                ///Ora devo sapere come fermare le semicirconferenze che partono da Q[i1] e Q[i2]
                // mi interessano i punti che la semicirconferenza che parte da Q[i1] e Q[i2] intersecano fra loro
                // se non ci fosse stato il trasalatto precendente, visto che le semicirconferenze erano infinite, sarebbero sicuramente andate a intersecarsi fra loro
                //quindi devo estendere le due rette che rappresentano gli spigoli espulsivi con lo spostamento, fino a quando non si intersecano. Altrimenti posso prendere anche 2 volte Q[i1]
                //Se mi viene restituito un valore, allora vuol dire che l'unghia si può formare.

                Vector3[] NUOVO = new Vector3[4];
                // Subtracting w1 and w2 gives back the original corner positions, so CprimoSx is
                // where the unshifted diagonal i1-i3 meets the shifted diagonal i2-i4.
                NUOVO[i1] = Q[i1] - w1;
                NUOVO[i2] = Q[i2] - w2;
                NUOVO[i3] = Q[i3] - w1;
                NUOVO[i4] = Q[i4] - w2;

                /// questo devo estenderlo per raggiungere P[i1] in modo che sto raggio sia sicuro di intersecare l'altro
                Vector3 CprimoSx = Vector3.Zero;
                if (!FindIntersectionTwoLines(NUOVO[i1], NUOVO[i3], Q[i2], Q[i4], out CprimoSx, IntervalEnum.Internal, IntervalEnum.Internal))
                {
                    string errString = "Error 300 in VaultMesher>GetZlevelListUnghia: Unable to find CprimoSx";

                    MessageBoxWindow.Show(errString, UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    Logger.Log(errString, DebugLevel.Error);
                }
                // Adding 2 w1 moves CprimoSx by the full width W, which is one half-width beyond
                // the shifted diagonal i1-i3; CprimoUnghiaDx is built the same way with w2.
                CprimoUnghiaSx = CprimoSx + 2 * w1;
                /// questo devo estenderlo per raggiungere P[i2] in modo che sto raggio sia sicuro di intersecare l'altro
                Vector3 CprimoDx = Vector3.Zero;
                if (!FindIntersectionTwoLines(NUOVO[i2], NUOVO[i4], Q[i1], Q[i3], out CprimoDx, IntervalEnum.Internal, IntervalEnum.Internal))
                {
                    string errString = "Error 400 in VaultMesher>GetZlevelListUnghia: Unable to find CprimoDx";

                    MessageBoxWindow.Show(errString, UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    Logger.Log(errString, DebugLevel.Error);
                }
                CprimoUnghiaDx = CprimoDx + 2 * w2;


                // A frame at CprimoVolta, with X toward P[i1] and Z along uF, measures where
                // CprimoUnghiaSx falls along that diagonal. rx is the remaining distance to P[i1],
                // and LL is the full centre-to-corner length.
                ReferenceSystem refSys = new ReferenceSystem();
                Vector3 f1 = Vector3.Normalize(P[i1] - CprimoVolta);
                Vector3 f2 = Vector3.Cross(uF, f1);
                refSys.Set(f1, f2, uF, CprimoVolta);
                Vector3 vueX = refSys.GetVector3InLocalReferenceSystem(CprimoUnghiaSx);
                float rx;
                Vector3 radial = P[i1] - CprimoVolta;
                float LL = radial.Length();
                rx = LL - vueX.X;
                // The rise grows as rx nears LL: fc / sqrt(1 - (rx/LL)^2), so rx/LL = 0.6 gives fc
                // * 1.25. The value is finite only while |rx| < LL.
                fcUnghiaSx = fc * sqrt(1 / (1 - sq(rx / LL)));

                refSys = new ReferenceSystem();
                f1 = Vector3.Normalize(P[i2] - CprimoVolta);
                f2 = Vector3.Cross(uF, f1);
                refSys.Set(f1, f2, uF, CprimoVolta);
                Vector3 vueX2 = refSys.GetVector3InLocalReferenceSystem(CprimoUnghiaDx);
                float rx2;
                radial = P[i2] - CprimoVolta;
                float LL2 = radial.Length();
                rx2 = LL2 - vueX2.X;
                fcUnghiaDx = fc * sqrt(1 / (1 - sq(rx2 / LL2)));
                // This is an exact float comparison; a mismatch between the sides is only logged,
                // and both values are overwritten below.
                if (fcUnghiaSx != fcUnghiaDx)
                {
                    Logger.Log("Error 600 in VaultMesher>GetDatiUnghia fcUnghia1 = " + fcUnghiaSx.ToString() + " <> fcUnghia2 = " + fcUnghiaDx.ToString(), DebugLevel.Error);


                }
                fcUnghia = Max(fcUnghiaSx, fcUnghiaDx);
                ///questi fcUnghiaSx e fcUnghiaDx non servono
                radial = Q[i1] - CprimoUnghia;
                float LL3 = radial.Length();
                float hh2 = LL3 - (LL - vueX.X);
                float fc222 = fcUnghiaSx * sqrt(1 / (1 - sq(hh2 / LL3)));
                fcUnghia = fcUnghiaSx = fcUnghiaDx = fc222;
            }
            else
            {
                //trovo CprimoUnghia come intersezioni RETTE, come se i punti non fossero traslati
                Q = GetPointsShiftedInCrossVaultWithDiagonalArchs(P, uF, W, i1, i2, i3, i4, out Vector3 w1, out Vector3 w2);
                // For a right or acute angle, CprimoUnghia alone serves as both side points.
                if (!FindIntersectionTwoLines(Q[i1], Q[i3], Q[i2], Q[i4], out CprimoUnghia, IntervalEnum.Internal, IntervalEnum.Internal))
                {
                    string errString = "Error 500 in VaultMesher>GetDatiUnghia: Unable to find CprimoUnghia";

                    MessageBoxWindow.Show(errString, UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    Logger.Log(errString, DebugLevel.Error);
                }
                CprimoUnghiaSx = CprimoUnghia;
                CprimoUnghiaDx = CprimoUnghia;
                //calcolo fc che mi serve a calcolare la distanza fra il dente di semicirconferenza (CprimoVolta) e punto
                ReferenceSystem refSys = new ReferenceSystem();
                Vector3 f1 = Vector3.Normalize(P[i1] - CprimoVolta);
                Vector3 f2 = Vector3.Cross(uF, f1);
                refSys.Set(f1, f2, uF, CprimoVolta);
                Vector3 vueX = refSys.GetVector3InLocalReferenceSystem(CprimoUnghia);
                float rx;
                Vector3 radial = P[i1] - CprimoVolta;
                float LL = radial.Length();
                rx = LL - vueX.X;
                // Same rise formula as the obtuse branch, measured toward P[i1] up to CprimoUnghia
                // itself and returned unchanged for all three outputs.
                fcUnghiaSx = fc * sqrt(1 / (1 - sq(rx / LL)));

                fcUnghiaDx = fcUnghiaSx;

                fcUnghia = fcUnghiaSx;
            }
        }



    }
}
