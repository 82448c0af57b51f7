/*
 * Builds the finite-element mesh of a barrel vault and returns it in one SortedList keyed by
 * consecutive integers. The mesh holds grid nodes, shell quads with per-node normals and
 * thicknesses, and optional line restraints and piers along the two springing edges. AddBarrell
 * converts the four corner nodes into the vault's local reference system and records whether the
 * plan is an axis-aligned rectangle there. It then hands off to AddBarrell2 for that case or to
 * AddBarrell1 otherwise. AddBarrell1 models each end arch as an ellipse, sizes the grid from arch
 * lengths and plan sides, places nodes, moves nodes and normals back to global axes, then builds
 * quads. Mesh sizes come from the vault or from the shared DefaultValues behind the static
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using EventLoggerAndDebug;
using HiStrA.Plugins;
using Microsoft.Xna.Framework;
using ModelManagement;
using Objects;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace ModelManagement.Mesher
{
    /// <summary>
    /// Class implementing routines for creating a model of the axis from model Vault Barrell.
    /// </summary>
    public static partial class VaultMesher
    {
        #region Fields

        /// <summary>
        /// The maximal length of the quad in x and y directions in the global reference systems
        /// </summary>
        public static float QuadLengthMax
        {
            // Reads and writes the shared DefaultValues entry, so setting it changes the size used
            // by every later vault whose geometry is not customized.
            get { return DefaultValues.VaultMesherQuadLengthMax; }
            set { DefaultValues.VaultMesherQuadLengthMax = value; }
        }

        /// <summary>
        /// The minimal number of quads in the y direction in the local reference system.
        /// </summary>
        public static int QuadNumMin1
        {
            // Forwards to DefaultValues like the other size properties; AddBarrell1 uses it as a
            // lower bound on the number of quads along the span between the two arches.
            get { return DefaultValues.VaultMesherQuadNumMin1; }
            set { DefaultValues.VaultMesherQuadNumMin1 = value; }
        }

        /// <summary>
        /// The minimal number of quads in the x direction in the local reference system.
        /// </summary>
        public static int QuadNumMin2
        {
            // Forwards to DefaultValues; AddBarrell1 uses it as a lower bound on the number of
            // quads along each arch.
            get { return DefaultValues.VaultMesherQuadNumMin2; }
            set { DefaultValues.VaultMesherQuadNumMin2 = value; }
        }

        /// <summary>
        /// The high accuracy tolerance used during calculations.
        /// </summary>
        public static float toll
        {
            // Forwards to the shared DefaultValues.MesherAngularToll entry.
            get { return DefaultValues.MesherAngularToll; }
            set { DefaultValues.MesherAngularToll = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Mesh Vault.
        /// </summary>
        public static SortedList<int, Element> AddBarrell(CancellationToken ct, ref ModelLibrary.Collections AllCollections, BarrelVault myVault)
        {
            SortedList<int, Element> _Elements = null;

            Vector3 a = AllCollections.Nodes.Get(myVault.NodeKey1).GetAs<Node>().Point;
            Vector3 b = AllCollections.Nodes.Get(myVault.NodeKey2).GetAs<Node>().Point;
            Vector3 c = AllCollections.Nodes.Get(myVault.NodeKey3).GetAs<Node>().Point;
            Vector3 d = AllCollections.Nodes.Get(myVault.NodeKey4).GetAs<Node>().Point;
            // The corners are compared in the vault's local axes, so the rectangle test below is
            // about the vault's own frame and not about the global axes.
            a = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(a);
            b = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(b);
            c = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(c);
            d = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(d);

            // In local axes, a and d must share X, a and b share Y, b and c share X, and c and d
            // share Y, each within ToleranceNode. For example a(0,0), b(4,0), c(4,3), d(0,3)
            // passes, while the same rectangle rotated in plan fails.
            if (Math.Abs(d.X - a.X) < UtilityLibrary.Matematics.Operations.ToleranceNode
                && Math.Abs(b.Y - a.Y) < UtilityLibrary.Matematics.Operations.ToleranceNode
                && Math.Abs(c.X - b.X) < UtilityLibrary.Matematics.Operations.ToleranceNode
                && Math.Abs(c.Y - d.Y) < UtilityLibrary.Matematics.Operations.ToleranceNode)
            {
                // The flag is stored on the vault before meshing, so callers can read which of the
                // two meshing routes was taken.
                myVault.IsPlaneRectangular = true;
                _Elements = AddBarrell2(ct, ref AllCollections, myVault);
            }
            else
            {
                myVault.IsPlaneRectangular = false;
                _Elements = AddBarrell1(ct, ref AllCollections, myVault);
            }

            return _Elements;
        }

        /// <summary>
        /// Mesh for vault with non-rectangular plan on xy-plane.
        /// </summary>
        private static SortedList<int, Element> AddBarrell1(CancellationToken ct, ref ModelLibrary.Collections AllCollections, BarrelVault myVault)
        {
            #region Declarations

            // The pattern match fails when no int comes back for LayerSetting.Node, and then every
            // generated node falls back to layer 1.
            int layerKey = 1;
            if (AllCollections.Layers.getLayerKey(LayerSetting.Node) is int tempLayerKey)
            {
                layerKey = tempLayerKey;
            }

            Quad _Quad = Manager.Quad();
            Vertex _Vertex = new Vertex();
            Node _Node;

            SortedList<int, Element> _Elements = new SortedList<int, Element>();
            // Running key counter shared by every element added below. Nodes take keys 1 to
            // (y+2)*(z+1); each quad, restraint and pier then takes the next key. AddPiedritto
            // receives it by ref and advances it too.
            int Nmax = 0;

            int i, j, i1, j1, j2, j3, j4,
                y, z;

            float ai, bi, ci, di, ei,
                qi, wi, ei1, ri, ti, yi,
                ui, ii, oi, pi, ai1,
                Tf, Tr, TShkhsxf, TShkhsxr,
                ixf, ixr, FiCskhsxf, Eta,
                TC, TSkhsx11, TSkhsx12, FiCsk, Tfdxa, Tfsxa,
                ul1, ur1, x1, y1, z1, xi1, yi1, zi1, oi1, oi2, nx, nz, atan, nl, alfa, un, uu, norm,
                size;

            // The first angular step along the arch is this many times the regular step; see the
            // split of ph at the dr computation below.
            float firstStepRatio = 2f;

            float[] oi0 = new[] { .9324695f, .6612094f, .2386192f, -.2386192f, -.6612094f, -.9324695f }; //Abscissae
            float[] loi = new[] { .17132449f, .36076158f, .46791393f, .46791393f, .36076158f, .17132449f }; //Weights

            // With customized geometry the vault's own sizes are used. Otherwise the global
            // defaults are copied onto the vault, so the vault records the sizes it was meshed
            // with.
            if (myVault.IsGeometryCustomized)
            {
                size = myVault.QuadLengthMax;
                y = myVault.QuadNumMin2;
                z = myVault.QuadNumMin1;
            }
            else
            {
                y = QuadNumMin2;
                z = QuadNumMin1;
                size = QuadLengthMax;

                myVault.QuadNumMin2 = y;
                myVault.QuadNumMin1 = z;
                myVault.QuadLengthMax = size;
            }

            Vector3 p1 = AllCollections.Nodes.Get(myVault.NodeKey1).GetAs<Node>().Point;
            Vector3 p2 = AllCollections.Nodes.Get(myVault.NodeKey2).GetAs<Node>().Point;
            Vector3 p3 = AllCollections.Nodes.Get(myVault.NodeKey3).GetAs<Node>().Point;
            Vector3 p4 = AllCollections.Nodes.Get(myVault.NodeKey4).GetAs<Node>().Point;
            p1 = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(p1);
            p2 = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(p2);
            p3 = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(p3);
            p4 = myVault.ReferenceSystem.GetVector3InLocalReferenceSystem(p4);

            // Corner roles: p2 (ai,bi) and p1 (ei,ei1) bound the first arch, and p3 (ci,di) and p4
            // (qi,wi) bound the second. zi1, the local Z of p2, is later added to every node
            // height.
            ai = p2.X;
            bi = p2.Y;
            ci = p3.X;
            di = p3.Y;
            ei = p1.X;
            ei1 = p1.Y;
            qi = p4.X;
            wi = p4.Y;
            zi1 = p2.Z;

            ri = myVault.Freccia1;
            ti = myVault.Freccia2;
            yi = myVault.Angolo1;
            ui = myVault.Angolo2;

            // Angles are capped just below 90 degrees so that Math.Tan further down stays finite.
            if (yi >= 90)
            {
                yi = 89.9f;
            }

            if (ui >= 90)
            {
                ui = 89.9f;
            }
            // (ii,oi) is the plan midpoint of p1–p2 and Ri1 its half-span; (pi,ai1) and Ri2 are
            // the same for p3–p4.
            ii = (ai + ei) / 2f;
            oi = (bi + ei1) / 2f;
            float Ri1 = (float)Math.Sqrt(sq(ai - ii) + sq(bi - oi));
            pi = (ci + qi) / 2f;
            ai1 = (di + wi) / 2f;
            float Ri2 = (float)Math.Sqrt(sq(ci - pi) + sq(di - ai1));
            // The minimum springing angle is atan(2·rise/half-span) plus one degree, which keeps
            // Ri1·Tf − 2·ri positive in the denominators below. For example, ri = 1 and Ri1 = 2
            // give atan(1) = 45°, so Lambda1 = 46°.
            float Lambda1 = (float)UtilityLibrary.Matematics.Operations.Atand((2f * ri) / Ri1) + 1f;
            float Lambda2 = (float)UtilityLibrary.Matematics.Operations.Atand((2f * ti) / Ri2) + 1f;
            // A smaller angle is raised to the minimum after a dialog, and the raised value is
            // written back to the vault.
            if (yi <= Lambda1)
            {
                MessageBoxWindow.Show("Warning: Alfa1 " + yi + "° is minor than " + Lambda1 + "°. Alfa1 will be set to " + Lambda1 + "°", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, 0, 0);
                yi = Lambda1;
                myVault.Angolo1 = yi;
            }

            if (ui <= Lambda2)
            {
                MessageBoxWindow.Show("Warning: Alfa2 " + ui + "° is minor than " + Lambda2 + "°. Alfa2 will be set to " + Lambda2 + "°", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, 0, 0);
                ui = Lambda2;
                myVault.Angolo2 = ui;
            }

            yi = yi * Operations.deg2rad;
            ui = ui * Operations.deg2rad;
            // Arch 1 is an ellipse with horizontal semi-axis ixf = sqrt(FiCskhsxf) and vertical
            // semi-axis TSkhsx11, with its centre TC below the springing line. At parameter
            // TShkhsxf, TSkhsx11·sin equals ri²/(Ri1·Tf − 2·ri), which is TC, so the height is
            // zero. At π/2 the height is TSkhsx11 − TC = ri, the rise.
            Tf = (float)Math.Tan(yi);
            TShkhsxf = (float)Math.Asin(ri / (Ri1 * Tf - ri));
            FiCskhsxf = (Ri1 * sq(Ri1 * Tf - ri)) / (Tf * (Ri1 * Tf - 2f * ri));
            ixf = (float)Math.Sqrt(FiCskhsxf);
            TSkhsx11 = ri * (Ri1 * Tf - ri) / (Ri1 * Tf - 2f * ri);
            TSkhsx12 = sq(TSkhsx11);
            TC = TSkhsx11 - ri;
            // Arch 2 is built the same way from ti, Ri2 and the second angle: ixr and Eta are its
            // semi-axes and Tfsxa is its centre offset.
            Tr = (float)Math.Tan(ui);
            TShkhsxr = (float)Math.Asin(ti / (Ri2 * Tr - ti));
            FiCsk = (Ri2 * sq(Ri2 * Tr - ti)) / (Tr * (Ri2 * Tr - 2f * ti));
            ixr = (float)Math.Sqrt(FiCsk);
            Eta = ti * (Ri2 * Tr - ti) / (Ri2 * Tr - 2f * ti);
            Tfdxa = sq(Eta);
            Tfsxa = Eta - ti;
            un = 0f;
            uu = 0f;
            // Each arch length is integrated with six-point Gauss–Legendre quadrature. Each
            // abscissa in [-1,1] is mapped onto [TShkhsxf, π − TShkhsxf], and the integrand is the
            // ellipse speed sqrt(a²·sin² + b²·cos²).
            for (int ih = 0; ih < 6; ih++)
            {
                ul1 = ((TShkhsxf * (1f - oi0[ih])) / 2f) + (((float)Math.PI - TShkhsxf) * (1f + oi0[ih])) / 2f;
                ur1 = (TShkhsxr * (1f - oi0[ih])) / 2f + (((float)Math.PI - TShkhsxr) * (1f + oi0[ih])) / 2f;
                un = un + (loi[ih] * (float)Math.Sqrt((FiCskhsxf * sq((float)Math.Sin(ul1))) + (TSkhsx12 * sq((float)Math.Cos(ul1)))));
                uu = uu + (loi[ih] * (float)Math.Sqrt((FiCsk * sq((float)Math.Sin(ur1))) + (Tfdxa * sq((float)Math.Cos(ur1)))));
            }
            // The half-width of the mapped interval, (π − 2·T)/2, rescales the weighted sum to the
            // arc length, so un and uu are the lengths of arch 1 and arch 2.
            un = (un * (((float)(Math.PI / 2f) - TShkhsxf) / 2f * 2f));
            uu = (uu * (((float)(Math.PI / 2f) - TShkhsxr) / 2f * 2f));
            // Ame, the ratio of the two arch lengths, later weights how much each arch's normal
            // contributes to the dividing planes.
            float Ame = (un / uu);
            // Quad count along the span from the longer of sides p2–p3 and p1–p4. For example,
            // sides of 10 and 9 with size 0.5 give round(20) = 20, unless QuadNumMin1 is larger.
            z = Math.Max(z, (int)Math.Round(Math.Max((p3 - p2).Length(), (p1 - p4).Length()) / size));
            // Quad count along the arches uses the longer arch length, bounded below by
            // QuadNumMin2.
            y = Math.Max(y, (int)Math.Round(Math.Max(un, uu) / size));

            float[] nx11 = new float[y + 1];
            float[] nx12 = new float[y + 1];
            float[] ny11 = new float[y + 1];
            float[] ny12 = new float[y + 1];
            float[] cc11 = new float[y + 1];
            float[] cc12 = new float[y + 1];
            float[] u11 = new float[y + 1];
            float[] u12 = new float[y + 1];
            Vector3[] d11 = new Vector3[y + 1];
            Vector3[] t11 = new Vector3[y + 1];
            Vector3[] n11 = new Vector3[y + 1];
            Vector3[] n12 = new Vector3[y + 1];
            float[] cc21 = new float[y + 1];
            float[] cc22 = new float[y + 1];
            float[] cc23 = new float[y + 1];
            float[] cc31 = new float[y + 1];
            float[] cc32 = new float[y + 1];
            float[] cc33 = new float[y + 1];
            float[] cc34 = new float[y + 1];
            float[] cc4 = new float[y + 1];
            float[] v1 = new float[y + 1];
            float[] v2 = new float[y + 1];

            // Arrays sized y+2 hold one entry per grid column across the arch: two springing
            // columns plus the y columns found between consecutive dividing planes.
            Vector3[] pA = new Vector3[y + 2];
            Vector3[] pB = new Vector3[y + 2];

            Vector3[] pm1 = new Vector3[z + 1];
            Vector3[] pm2 = new Vector3[z + 1];
            // Grid arrays are indexed column + row·(y+2), with rows running along the span from
            // p2/p1 (row 0) to p3/p4 (row z).
            Vector3[] sk11 = new Vector3[(y + 2) * (z + 1)];
            int[] sk12 = new int[(y + 2) * (z + 1)];

            Vector3[] po1 = new Vector3[y + 2];
            Vector3[] po2 = new Vector3[y + 2];
            Vector3[] up01 = new Vector3[(y + 2) * (z + 1)];
            Vector3[] up0 = new Vector3[z + 1];

            float[] n01 = new float[y + 1];
            float[] u01 = new float[y + 1];
            float[] sv1 = new float[(y + 2) * (z + 1)];

            #endregion

            // ph and ch are the total step angles distributed over arch 1 and arch 2 by the
            // stepping loop below.
            float ph = 2f * (float)Math.Atan(TSkhsx11 * Math.Tan((float)Math.PI / 2.0f - TShkhsxf) / ixf);
            float ch = 2f * (float)Math.Atan(Eta * Math.Tan((float)Math.PI / 2.0f - TShkhsxr) / ixr);
            // With firstStepRatio 2 the angle is cut into y+2 units. For y = 6 that is 8 units: 2
            // for the first interval, 1 each for the next four, leaving 2 for the interval that
            // closes on n01[y].
            float dr = ph / (y + 2f * firstStepRatio - 2f);
            float ds = ch / (y + 2f * firstStepRatio - 2f);
            // Both ends of each parameter list are pinned to the springing parameters, so the loop
            // only fills indices 1 to y−1.
            n01[0] = TShkhsxf;
            u01[0] = TShkhsxr;
            n01[y] = (float)Math.PI - TShkhsxf;
            u01[y] = (float)Math.PI - TShkhsxr;

            for (i = 1; i < y; i++)
            {
                if (i == 1)
                {
                    oi1 = firstStepRatio * dr;
                    oi2 = firstStepRatio * ds;
                }
                else
                {
                    oi1 = dr;
                    oi2 = ds;
                }
                // Advances from the previous parameter by oi1 using the tangent subtraction
                // formula, with tangents scaled by the semi-axis ratio ixf/TSkhsx11. Steps are
                // therefore uniform in that scaled angle, not in the ellipse parameter itself.
                n01[i] = (float)Math.PI / 2.0f - (float)Math.Atan((Math.Tan((float)Math.PI / 2.0f - n01[i - 1]) - (ixf * Math.Tan(oi1)) / TSkhsx11) / (1f + (TSkhsx11 * Math.Tan(oi1) * Math.Tan((float)Math.PI / 2.0f - n01[i - 1])) / ixf));
                u01[i] = ((float)Math.PI / 2f) - (float)Math.Atan((Math.Tan((float)Math.PI / 2.0f - u01[i - 1]) - (ixr * (float)Math.Tan(oi2)) / Eta) / (1f + (Eta * (float)Math.Tan(oi2) * (float)Math.Tan((float)Math.PI / 2f - u01[i - 1])) / ixr));
            }

            //Calculation of the points at the intersection with the arch
            Vector3 p5 = new Vector3(ai - ii, bi - oi, 0);
            // p5 and p6 are unit plan directions from each arch's midpoint toward p2 and p3, so an
            // arch point is its midpoint plus p5 (or p6) times ixf·cos(t).
            Vector3 p6 = new Vector3(ci - pi, di - ai1, 0);
            p5.Normalize();
            p6.Normalize();
            Vector3 n13 = new Vector3(0, 0, 1);
            for (i1 = 0; i1 < y + 1; i1++)
            {
                x1 = (float)Math.Cos(n01[i1]);
                y1 = (float)Math.Sin(n01[i1]);
                z1 = (float)Math.Cos(u01[i1]);
                xi1 = (float)Math.Sin(u01[i1]);
                // nx11/cc31 are the horizontal offset and height of arch 1 at this parameter, and
                // nx12/cc34 the same for arch 2; the next four lines place them in plan.
                nx11[i1] = ixf * x1;
                cc31[i1] = TSkhsx11 * y1 - TC;
                nx12[i1] = ixr * z1;
                cc34[i1] = Eta * xi1 - Tfsxa;
                ny11[i1] = ii + ((ai - ii) * nx11[i1]) / Ri1;
                ny12[i1] = oi + ((bi - oi) * nx11[i1]) / Ri1;
                cc11[i1] = pi + ((ci - pi) * nx12[i1]) / Ri2;
                cc12[i1] = ai1 + ((di - ai1) * nx12[i1]) / Ri2;
                // d11 first holds the unit direction of the generator joining matching points of
                // the two arches. It is used only for the projection below before being reused for
                // the intersection point.
                d11[i1] = new Vector3(cc11[i1] - ny11[i1], cc12[i1] - ny12[i1], cc34[i1] - cc31[i1]);
                d11[i1].Normalize();
                // (cc21,cc22) and (cc33,cc32) are unit in-plane normals of the two ellipses,
                // proportional to (b·cos t, a·sin t).
                norm = (float)Math.Sqrt(FiCskhsxf * sq(y1) + TSkhsx12 * sq(x1));
                cc21[i1] = (TSkhsx11 * x1) / norm;
                cc22[i1] = (ixf * y1) / norm;
                Lambda1 = (float)Math.Sqrt(FiCsk * sq(xi1) + Tfdxa * sq(z1));
                cc33[i1] = (Eta * z1) / Lambda1;
                cc32[i1] = (ixr * xi1) / Lambda1;
                t11[i1] = Vector3.Add(Vector3.Multiply(p5, cc21[i1]), Vector3.Multiply(n13, cc22[i1]));
                n11[i1] = Vector3.Add(Vector3.Multiply(p6, cc33[i1]), Vector3.Multiply(n13, cc32[i1]));
                // The two arch normals are blended with weights 2·Ame+1 and Ame+2; equal arch
                // lengths (Ame = 1) give 3 and 3, an even blend.
                float weight1 = 2f * Ame + 1f;
                float weight2 = Ame + 2f;
                n12[i1] = Vector3.Add(Vector3.Multiply(t11[i1], weight1), Vector3.Multiply(n11[i1], weight2));
                // Removing the generator component makes n12 perpendicular to the generator, so
                // the plane defined by (v1,v2,cc4,cc23) contains the whole generator through the
                // arch-1 point.
                n12[i1] = Vector3.Subtract(n12[i1], Vector3.Multiply(d11[i1], Vector3.Dot(n12[i1], d11[i1])));
                n12[i1].Normalize();
                v1[i1] = n12[i1].X;
                v2[i1] = n12[i1].Y;
                cc4[i1] = n12[i1].Z;
                cc23[i1] = -(ny11[i1] * n12[i1].X + ny12[i1] * n12[i1].Y + cc31[i1] * n12[i1].Z);
                // For each pair of consecutive planes, their intersection line is cut by the
                // vertical plane through side p1–p2, giving d11, and by the vertical plane through
                // side p3–p4, giving t11.
                if (i1 > 0)
                {
                    // d11 and t11 are reused as storage for these points, which is why the
                    // direction d11 had to be consumed above first.
                    d11[i1] = new Vector3(0, 0, 0);
                    t11[i1] = new Vector3(0, 0, 0);
                    d11[i1].Y = ((cc4[i1 - 1] * v1[i1] - cc4[i1] * v1[i1 - 1]) * (ai * ei1 - bi * ei) - (ei1 - bi) * (cc4[i1] * cc23[i1 - 1] - cc4[i1 - 1] * cc23[i1])) / ((ei1 - bi) * (cc4[i1] * v2[i1 - 1] - cc4[i1 - 1] * v2[i1]) - (cc4[i1 - 1] * v1[i1] - cc4[i1] * v1[i1 - 1]) * (ei - ai));
                    d11[i1].X = (cc4[i1] * cc23[i1 - 1] - cc4[i1 - 1] * cc23[i1] + (cc4[i1] * v2[i1 - 1] - cc4[i1 - 1] * v2[i1]) * d11[i1].Y) / (cc4[i1 - 1] * v1[i1] - cc4[i1] * v1[i1 - 1]);
                    d11[i1].Z = -(v1[i1] * d11[i1].X + v2[i1] * d11[i1].Y + cc23[i1]) / cc4[i1];
                    t11[i1].Y = ((cc4[i1 - 1] * v1[i1] - cc4[i1] * v1[i1 - 1]) * (ci * wi - di * qi) - (wi - di) * (cc4[i1] * cc23[i1 - 1] - cc4[i1 - 1] * cc23[i1])) / ((wi - di) * (cc4[i1] * v2[i1 - 1] - cc4[i1 - 1] * v2[i1]) - (cc4[i1 - 1] * v1[i1] - cc4[i1] * v1[i1 - 1]) * (qi - ci));
                    t11[i1].X = (cc4[i1] * cc23[i1 - 1] - cc4[i1 - 1] * cc23[i1] + (cc4[i1] * v2[i1 - 1] - cc4[i1 - 1] * v2[i1]) * t11[i1].Y) / (cc4[i1 - 1] * v1[i1] - cc4[i1] * v1[i1 - 1]);
                    t11[i1].Z = -(v1[i1] * t11[i1].X + v2[i1] * t11[i1].Y + cc23[i1]) / cc4[i1];
                }
            }
            // The end columns of po1/po2 are the springing points of the arches, and the inner
            // columns are the plane intersections; po1 lies on side p1–p2 and po2 on side p3–p4.
            po1[0] = new Vector3(ny11[0], ny12[0], cc31[0]);
            po1[y + 1] = new Vector3(ny11[y], ny12[y], cc31[y]);
            po2[0] = new Vector3(cc11[0], cc12[0], cc34[0]);
            po2[y + 1] = new Vector3(cc11[y], cc12[y], cc34[y]);
            for (i1 = 1; i1 < y + 1; i1++)
            {
                po1[i1] = new Vector3(d11[i1].X, d11[i1].Y, d11[i1].Z);
                po2[i1] = new Vector3(t11[i1].X, t11[i1].Y, t11[i1].Z);
            }

            //Point grid calculation
            for (j1 = 0; j1 < z + 1; j1++)
            {
                // pm1 and pm2 split sides p2–p3 and p1–p4 into z equal parts at height zero,
                // giving the span lines that the generators are cut with.
                pm1[j1] = new Vector3(ai + (ci - ai) * j1 / z, bi + (di - bi) * j1 / z, 0);
                pm2[j1] = new Vector3(ei + (qi - ei) * j1 / z, ei1 + (wi - ei1) * j1 / z, 0);
            }

            // For each column, pA and pB are the ellipse normals at the column's end points on
            // each arch, with the chord direction p7 projected out and renormalized.
            for (j = 0; j < y + 2; j++)
            {
                Vector3 p7 = new Vector3(po2[j].X - po1[j].X, po2[j].Y - po1[j].Y, po2[j].Z - po1[j].Z);
                p7.Normalize();

                // From here on, Ri1, Ri2, nl and atan are reused as scratch values, so Ri1 and Ri2
                // no longer hold the half-spans.
                nl = po1[j].X;
                Ri1 = po1[j].Y;
                Ri2 = po1[j].Z + TC;

                // The signed horizontal distance from the arch midpoint takes its sign from the X
                // difference alone; the height is shifted by TC to be measured from the ellipse
                // centre.
                atan = Math.Sign(nl - ii) * (float)Math.Sqrt(sq(nl - ii) + sq(Ri1 - oi));
                // The ellipse gradient (x/a², z/b²) is divided by (x²/a² + z²/b²); only its
                // direction matters, since the vector is normalized below.
                nz = sq(atan) / (FiCskhsxf) + sq(Ri2) / TSkhsx12;
                nx = atan / ((FiCskhsxf) * nz);
                nz = Ri2 / (TSkhsx12 * nz);
                pA[j] = Vector3.Add(Vector3.Multiply(p5, nx), Vector3.Multiply(n13, nz));
                pA[j] = Vector3.Subtract(pA[j], Vector3.Multiply(p7, Vector3.Dot(pA[j], p7)));
                pA[j].Normalize();

                nl = po2[j].X;
                Ri1 = po2[j].Y;
                Ri2 = po2[j].Z + Tfsxa;
                atan = Math.Sign(nl - pi) * (float)Math.Sqrt(sq(nl - pi) + sq(Ri1 - ai1));

                nz = sq(atan) / FiCsk + sq(Ri2) / Tfdxa;
                nx = atan / (FiCsk * nz);
                nz = Ri2 / (Tfdxa * nz);
                pB[j] = Vector3.Add(Vector3.Multiply(p6, nx), Vector3.Multiply(n13, nz));
                pB[j] = Vector3.Subtract(pB[j], Vector3.Multiply(p7, Vector3.Dot(pB[j], p7)));
                pB[j].Normalize();
            }

            // Nodes are created column by column, so keys run along the span first: column 0 gets
            // keys 1 to z+1, column 1 the next z+1, and so on.
            for (j2 = 0; j2 < y + 2; j2++)
            {
                for (j3 = 0; j3 < z + 1; j3++)
                {
                    //Calculation of straight intersections

                    alfa = po1[j2].X;
                    Lambda1 = po1[j2].Y;
                    Lambda2 = po1[j2].Z;
                    un = po2[j2].X;
                    uu = po2[j2].Y;
                    yi1 = po2[j2].Z;
                    nl = pm1[j3].X;
                    atan = pm1[j3].Y;
                    ul1 = pm2[j3].X;
                    ur1 = pm2[j3].Y;

                    // Plan intersection of generator po1–po2 with span line pm1–pm2: Ri1 receives
                    // the Y and Ri2 the X coordinate of the crossing.
                    Ri1 = ((nl * ur1 - atan * ul1) * (uu - Lambda1) - (alfa * uu - Lambda1 * un) * (ur1 - atan)) / ((un - alfa) * (ur1 - atan) - (ul1 - nl) * (uu - Lambda1));
                    Ri2 = (Ri1 * (un - alfa) + alfa * uu - Lambda1 * un) / (uu - Lambda1);
                    // oi1/oi2 is the plan fraction along the generator from po1, used to
                    // interpolate the height linearly between the two arch points.
                    oi1 = (float)Math.Sqrt(sq(alfa - Ri2) + sq(Lambda1 - Ri1));
                    oi2 = (float)Math.Sqrt(sq(alfa - un) + sq(Lambda1 - uu));

                    // Nodes are created in local coordinates here and converted to global axes in
                    // the next loop; zi1 lifts every height to p2's local level.
                    x1 = Lambda2 + (yi1 - Lambda2) * oi1 / oi2 + zi1;
                    sk11[j2 + j3 * (y + 2)] = new Vector3(Ri2, Ri1, x1);
                    Nmax++;
                    _Node = new Node(Nmax, sk11[j2 + j3 * (y + 2)].X, sk11[j2 + j3 * (y + 2)].Y, sk11[j2 + j3 * (y + 2)].Z)
                    {
                        LayerKey = layerKey
                    };
                    // sk12 maps a grid index to its element key, which the quad loop uses to find
                    // corner nodes.
                    sk12[j2 + j3 * (y + 2)] = Nmax;
                    _Elements.Add(Nmax, _Node);
                }
            }

            // updating normal vector
            for (j = 0; j < y + 2; j++)
            {
                Vector3 p7 = new Vector3(po2[j].X - po1[j].X, po2[j].Y - po1[j].Y, po2[j].Z - po1[j].Z);
                p7.Normalize();

                for (j3 = 0; j3 < z + 1; j3++)
                {
                    // The normal is interpolated between pA and pB by the same plan fraction along
                    // the generator, measured from the local copy in sk11.
                    oi1 = (float)Math.Sqrt(sq(po1[j].X - sk11[j + j3 * (y + 2)].X) + sq(po1[j].Y - sk11[j + j3 * (y + 2)].Y));
                    oi2 = (float)Math.Sqrt(sq(po1[j].X - po2[j].X) + sq(po1[j].Y - po2[j].Y));
                    up01[j + j3 * (y + 2)] = pA[j] + (Vector3.Multiply(Vector3.Subtract(pB[j], pA[j]), oi1 / oi2));
                    // The vector is projected off the chord direction p7, the same projection used
                    // for pA and pB.
                    up01[j + j3 * (y + 2)] = Vector3.Subtract(up01[j + j3 * (y + 2)], Vector3.Multiply(p7, Vector3.Dot(up01[j + j3 * (y + 2)], p7)));

                    // Springing columns get their vertical component removed, so their normals lie
                    // horizontal.
                    if (j == 0 || j == y + 1)
                    {
                        up01[j + j3 * (y + 2)].Z = 0;
                    }
                    up01[j + j3 * (y + 2)].Normalize();
                    // up0 keeps the first column's normal of each span row, which GetThickness
                    // needs for every later column in that row.
                    if (j == 0)
                    {
                        up0[j3] = up01[j3 * (y + 2)];
                    }
                    // Thickness is evaluated from the local normal of the first column of the same
                    // span row (kept in up0) and the current normal, so it must run before the
                    // normal is rotated to global axes on the next line.
                    sv1[j + j3 * (y + 2)] = GetThickness(myVault.ThicknessBase, myVault.ThicknessKey, up0[j3], up01[j + j3 * (y + 2)], myVault.ThicknessLaw);

                    // Normals are rotated only, while node positions are fully transformed; each
                    // node is visited once, so each is converted to global axes exactly once.
                    up01[j + j3 * (y + 2)] = myVault.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(up01[j + j3 * (y + 2)]);

                    int key = (sk12[j + j3 * (y + 2)]);
                    _Elements[key].GetAs<Node>().Point = myVault.ReferenceSystem.GetVector3InGlobalReferenceSystem(_Elements[key].GetAs<Node>().Point);
                }
            }

            // There are y+1 quads per row and z rows. For y = 4 and j1 = 7: row i1 = 1 and column
            // i = 2, which gives corners j = 8, j2 = 14, j3 = 15 and j4 = 9.
            for (j1 = 0; j1 < (y + 1) * z; j1++)
            {
                i1 = (int)(j1 / (float)(y + 1));
                i = j1 - (i1 * (y + 1));
                j = i + i1 * (y + 2);
                j2 = i + (i1 + 1) * (y + 2);
                j3 = i + 1 + (i1 + 1) * (y + 2);
                j4 = i + 1 + i1 * (y + 2);

                // Corner order is (row, column), then (next row, column), then (next row, next
                // column), then (row, next column); thickness and normal indices below follow this
                // order.
                _Quad = Manager.Quad(myVault, myVault.MaterialKey,
                    sk12[j], sk12[j2], sk12[j3], sk12[j4],
                    up01[j], up01[j2], up01[j3], up01[j4],
                    sv1[j], sv1[j2], sv1[j3], sv1[j4]);

                List<Node> _Nodes = new List<Node>
                {
                    _Elements[sk12[j]].GetAs<Node>(),
                    _Elements[sk12[j2]].GetAs<Node>(),
                    _Elements[sk12[j3]].GetAs<Node>(),
                    _Elements[sk12[j4]].GetAs<Node>(),
                };

                // A true result from SetGeometry shows a dialog, but the quad is still added to
                // the mesh.
                if (_Quad.SetGeometry(_Nodes, false, false))
                {
                    MessageBoxWindow.Show("Warning: Quad is degenerated! Check barrelvault " + myVault + ".", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, 0, 0);
                }

                _Elements.Add(++Nmax, _Quad);

                // The last column's quads carry the springing edge at grid column y+1, through
                // corners 3 and 2.
                if (i == y)
                {
                    int RestrainedIndex1 = 3;
                    int RestrainedIndex2 = 2;
                    if (myVault.IsRestrainedLeft)
                    {
                        // The restraint's depth is 1.2 times the larger corner thickness, and it
                        // copies the quad normals unchanged; the pier on this side receives the
                        // negated normals.
                        GeometryLineRestraint geometryLineRestraint = new GeometryLineRestraint(_Quad.ParentKey, _Quad.ParentTypeElement, 0, _Nodes[RestrainedIndex1].Point, _Nodes[RestrainedIndex2].Point, _Quad.NodeKeys[RestrainedIndex1], _Quad.NodeKeys[RestrainedIndex2], Math.Max(_Quad.Thickness[RestrainedIndex1], _Quad.Thickness[RestrainedIndex2]) * 1.2F, 30F, HorizzontalAlignmentEnum.Left);
                        geometryLineRestraint.SetNormal(0, _Quad.Normal[RestrainedIndex1]);
                        geometryLineRestraint.SetNormal(1, _Quad.Normal[RestrainedIndex2]);
                        _Elements.Add(++Nmax, geometryLineRestraint);
                    }
                    if (myVault.HasPierLeft)
                    {
                        AddPiedritto(ref _Elements, ref Nmax, _Quad.ParentKey, _Quad.ParentTypeElement, _Quad.LayerKey, _Quad.MaterialKey,
                            Vector3.UnitZ, _Quad.NodeKeys[RestrainedIndex1], _Quad.NodeKeys[RestrainedIndex2], -_Quad.Normal[RestrainedIndex1], -_Quad.Normal[RestrainedIndex2],
                            myVault.PierLeftTbot, myVault.PierLeftH, size, 0, FaceEnum.Top, 0);
                    }
                }

                // The first column's quads carry the springing edge at grid column 0, through
                // corners 0 and 1. Here the restraint negates the normals while the pier keeps
                // them, the reverse of the opposite edge.
                if (i == 0)
                {
                    int RestrainedIndex1 = 0;
                    int RestrainedIndex2 = 1;
                    if (myVault.IsRestrainedRight)
                    {
                        GeometryLineRestraint geometryLineRestraint = new GeometryLineRestraint(_Quad.ParentKey, _Quad.ParentTypeElement, 1, _Nodes[RestrainedIndex1].Point, _Nodes[RestrainedIndex2].Point, _Quad.NodeKeys[RestrainedIndex1], _Quad.NodeKeys[RestrainedIndex2], Math.Max(_Quad.Thickness[RestrainedIndex1], _Quad.Thickness[RestrainedIndex2]) * 1.2F, 30F, HorizzontalAlignmentEnum.Left);
                        geometryLineRestraint.SetNormal(0, -_Quad.Normal[RestrainedIndex1]);
                        geometryLineRestraint.SetNormal(1, -_Quad.Normal[RestrainedIndex2]);
                        _Elements.Add(++Nmax, geometryLineRestraint);
                    }
                    if (myVault.HasPierRight)
                    {
                        AddPiedritto(ref _Elements, ref Nmax, _Quad.ParentKey, _Quad.ParentTypeElement, _Quad.LayerKey, _Quad.MaterialKey, Vector3.UnitZ,
                            _Quad.NodeKeys[RestrainedIndex1], _Quad.NodeKeys[RestrainedIndex2], _Quad.Normal[RestrainedIndex1], _Quad.Normal[RestrainedIndex2],
                            myVault.PierRightTbot, myVault.PierRightH, size, 1, FaceEnum.Top, 0);
                    }
                }
            }

            // Nodes come first in key order; quads, restraints and pier elements follow,
            // interleaved in the order they were created.
            return _Elements;
        }

        #endregion Methods
    }
}
