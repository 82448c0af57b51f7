using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Objects;
using System.Threading;

namespace ModelManagement.Mesher
{
    /// <summary>
    /// Holds no fields of its own; its only shared settings are the properties below, and
    /// everything else lives in locals, the dome passed in and the returned list.
    /// </summary>
    public static class DomeMesher
    {
        /// <summary>
        /// Lunghezza massima del quad per la cupola completa
        /// </summary>
        public static float QuadLengthMax
        {
            // Reads and writes go straight to UtilityLibrary.DefaultValues, so a set here changes
            // the element length used by every later mesh whose dome is not IsGeometryCustomized.
            get { return UtilityLibrary.DefaultValues.DomeMesherQuadLengthMax; }
            set { UtilityLibrary.DefaultValues.DomeMesherQuadLengthMax = value; }
        }
        /// <summary>
        /// Numero minimo dei quad lungo i meridiani per la cupola completa
        /// </summary>
        public static int QuadNumMinVertical
        {
            // Same write-through; in the full and partial domes it is the floor on the number of
            // rows along the meridian, and in the cut shapes the floor on rows of the upper band.
            get { return UtilityLibrary.DefaultValues.DomeMesherQuadNumMinVertical; }
            set { UtilityLibrary.DefaultValues.DomeMesherQuadNumMinVertical = value; }
        }
        /// <summary>
        /// Numero minimo dei quad lungo i paralleli per la cupola completa
        /// </summary>
        public static int QuadNumMinHorizontal
        {
            // Same write-through; it is the floor on the number of elements given to each
            // horizontal arc of the base ellipse.
            get { return UtilityLibrary.DefaultValues.DomeMesherQuadNumMinHorizontal; }
            set { UtilityLibrary.DefaultValues.DomeMesherQuadNumMinHorizontal = value; }
        }
        /// <summary>
        /// Convergence threshold for every Newton loop in this class: a loop stops once the angular
        /// correction, in radians, is no larger than this value, so a negative value would keep the
        /// loops running for ever.
        /// </summary>
        public static float toll
        {
            get { return UtilityLibrary.DefaultValues.MesherAngularToll; }
            set { UtilityLibrary.DefaultValues.MesherAngularToll = value; }
        }
        /// <summary>
        /// Aggiungo la cupola alle collezioni in mydome
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="AllCollections"></param>
        /// <param name="mydome"></param>
        /// <returns>Lista ordinata di elementi aggiunti</returns>
        public static SortedList<int, Element> AddDome(CancellationToken ct, ref ModelLibrary.Collections AllCollections, Dome mydome)
        {
            // Mesh settings come from the dome itself when IsGeometryCustomized is set, otherwise
            // from the shared defaults above.
            int NminVERTICAL, NminORIZZONTALE;
            float QuadLengthMax;
            if (mydome.IsGeometryCustomized)
            {
                QuadLengthMax = mydome.QuadLengthMax;
                NminORIZZONTALE = mydome.QuadNumMinHorizontal;
                NminVERTICAL = mydome.QuadNumMinVertical;
            }
            else
            {
                QuadLengthMax = DomeMesher.QuadLengthMax;
                NminORIZZONTALE = QuadNumMinHorizontal;
                NminVERTICAL = QuadNumMinVertical;
            }

            SortedList<int, Element> tempSortedElements = new SortedList<int, Element>();
            int LastKey = 0;
            Node myNode;
            Quad myQuad;
            int[] NodeKeys_Quad = new int[4];

            // Alpha is stored in degrees; it is capped at 89.9 so tan(alpha) stays finite in the
            // formulas below, then converted to radians.
            float alpha = Math.Min(mydome.Alpha, 89.9f) * (float)Math.PI / 180;

            // All four corner thicknesses are ThicknessBottom; this method does not vary thickness
            // over the surface.
            float[] spess = new float[4];
            for (int i = 0; i < 4; ++i) { spess[i] = mydome.ThicknessBottom; }

            var nodo0 = AllCollections.Nodes.Get(mydome.NodeKeys[0]);
            var nodo1 = AllCollections.Nodes.Get(mydome.NodeKeys[1]);
            Vector3 QCDOWN = nodo0.GetAs<Objects.Node>().Point;
            Vector3 QCUP = nodo1.GetAs<Objects.Node>().Point;

            // Four sections at quarter turns split the base ellipse into four arcs, each meshed
            // with its own element count, so the points on both axes are always ring columns.
            int L = 4;
            float[] teta_sez = new float[L]; //alfa=0 incidente con y positive, alfa=pi meridiano di sinistra cupola
            teta_sez[0] = 0f;
            teta_sez[1] = (float)(Math.PI / 2);
            teta_sez[2] = (float)Math.PI;
            teta_sez[3] = (float)(Math.PI * (3f / 2f));

            // Height is capped at Ray3; a is the base x radius, a1 the top-opening radius from
            // GetR1top and b the base y radius.
            float Zsup = Math.Min(mydome.Zsup, mydome.Ray3);
            float a = mydome.Ray1;
            float a1 = mydome.GetR1top();
            float b = mydome.Ray2;

            // Rejects inputs where tan(alpha) is below Zsup/(a − a1) or the top is wider than the
            // base, logging an error and returning null. Example: a = 500, a1 = 100, Zsup = 200
            // gives 0.5, so alpha must be at least about 26.6°.
            if (Math.Tan(alpha) < Zsup / (a - a1) || a < a1)
            {
                EventLoggerAndDebug.Logger.Log("Error in DomeMesher>AddDome: dati non compatibili", EventLoggerAndDebug.DebugLevel.Error);
                return null;
            }

            // Offset of the ellipsoid centre below the base plane; GetCoordinate subtracts it from
            // z. This formula is what makes the top-ring condition (a1ell + Zsup)²/t² + a1²/nn² =
            // 1 hold.
            float a1ell = a * (float)(Math.Pow(Zsup, 2)) / (float)((Math.Pow(a, 2) - Math.Pow(a1, 2)) * Math.Tan(alpha) - (2 * Zsup * a));
            // nn is the x semi-axis and t, on the next line, the z semi-axis of the ellipsoid used
            // by GetCoordinate.
            float nn = (float)Math.Sqrt((a * (a * Math.Tan(alpha) + a1ell)) / Math.Tan(alpha));
            float t = (float)Math.Sqrt(a1ell * (a * Math.Tan(alpha) + a1ell));
            // y semi-axis: since t² − a1ell² = a1ell·a·tan(alpha), p1ell·cos(gamma_ball) equals b,
            // so the base row lies on the ellipse with semi-axes a and b.
            float p1ell = b * t / (float)Math.Sqrt(Math.Pow(t, 2) - Math.Pow(a1ell, 2));
            // Meridian angle of the base row: from its tangent, nn·cos = a and t·sin = a1ell, so
            // after the shift the base row sits at local z = 0 with x radius a.
            float gamma_ball = (float)Math.Atan(Math.Sqrt(a1ell / (a * Math.Tan(alpha))));
            // Meridian angle of the top row, giving nn·cos = a1 and t·sin = a1ell + Zsup, that is
            // local height Zsup. With a1 = 0 the float division gives infinity and Atan returns
            // π/2, the apex.
            float gamma_ell = (float)Math.Atan((a1ell + Zsup) / a1 * Math.Sqrt(a / (a1ell * Math.Tan(alpha))));

            float[] tprova_sez = new float[L];
            for (int i = 0; i < L; i++)
            {

                // Converts the polar section angle θ to the parameter τ of the ellipse x = a cos
                // τ, y = b sin τ on the same ray, using cos τ = b cosθ / sqrt((b cosθ)² + (a
                // sinθ)²). Example a = 2, b = 1, θ = π/4: cos τ ≈ 0.447, τ ≈ 1.107.
                float th1 = (float)Math.Acos(((b) * (float)Math.Cos(teta_sez[i])) / (Math.Sqrt(Math.Pow((b) * Math.Cos(teta_sez[i]), 2) + Math.Pow((a) * Math.Sin(teta_sez[i]), 2))));
                // Acos only returns 0..π, so angles past π are mirrored to 2π − τ; θ = 3π/2 gives
                // τ = π/2 and so 3π/2.
                if (teta_sez[i] >= 0 && teta_sez[i] <= Math.PI)
                    tprova_sez[i] = th1;
                else
                {
                    tprova_sez[i] = (2 * (float)Math.PI) - th1;
                }
            }

            float[] csez = new float[L];
            for (int i = 0; i < L; i++)
            {
                // The last arc runs from the final section back to the first plus 2π, so the four
                // arcs cover the ring exactly once.
                if (i == L - 1)
                    csez[i] = UtilityLibrary.Matematics.Operations.LArcoEllisse(tprova_sez[i], tprova_sez[0] + 2 * (float)Math.PI, a, b);
                else
                    csez[i] = UtilityLibrary.Matematics.Operations.LArcoEllisse(tprova_sez[i], tprova_sez[i + 1], a, b);
            }
            int Ntet_sez = 0;
            int[] NELLxsez = new int[L];
            for (int i = 0; i < L; i++)
            {
                // Elements per arc: arc length over QuadLengthMax, rounded, but never fewer than
                // the horizontal minimum. Math.Round rounds halves to even, so 250/100 = 2.5 gives
                // 2 while 350/100 = 3.5 gives 4.
                NELLxsez[i] = Math.Max(NminORIZZONTALE, (int)Math.Round(csez[i] / (float)QuadLengthMax));
                Ntet_sez += NELLxsez[i];
            }

            // One angle per ring column; the ring is closed, so no column repeats the start angle
            // at 2π.
            float[] tet_all = new float[Ntet_sez];
            int iit = 0;
            for (int i = 0; i < L; i++)
            {
                float DL = csez[i] / NELLxsez[i];
                for (int j = 0; j < NELLxsez[i]; j++)
                {
                    // Each arc's first column is its section angle exactly, which keeps the
                    // quarter points on the mesh.
                    if (j == 0)
                    {
                        tet_all[iit] = tprova_sez[i];
                        iit++;
                    }
                    else
                    {
                        // Interior columns start from a linear guess in parameter space and are
                        // then moved by the Newton loop until the arc from the section start
                        // equals j·DL.
                        if (i == L - 1)
                            tet_all[iit] = tprova_sez[i] + (tprova_sez[0] + 2 * (float)Math.PI - tprova_sez[i]) * j / NELLxsez[i];
                        else
                            tet_all[iit] = tprova_sez[i] + (tprova_sez[i + 1] - tprova_sez[i]) * j / NELLxsez[i];
                        float tol1 = 1;
                        while (Math.Abs(tol1) > toll)
                        {
                            // Newton step that treats LArcoEllisse as arc length: the residual
                            // length is divided by sqrt((a sin τ)² + (b cos τ)²), the derivative
                            // of arc length with respect to τ.
                            tol1 = (float)(j * DL - UtilityLibrary.Matematics.Operations.LArcoEllisse(tprova_sez[i], tet_all[iit], a, b)) / (float)(Math.Sqrt(Math.Pow(a * Math.Sin(tet_all[iit]), 2) + Math.Pow(b * Math.Cos(tet_all[iit]), 2)));
                            tet_all[iit] += tol1;
                        }
                        iit++;
                    }
                }
            }
            // Nodes go on the layer registered for LayerSetting.Node, or on layer 1 when none is
            // found.
            int LayerNode = 1;
            var layerKey = AllCollections.Layers.getLayerKey(LayerSetting.Node);
            if (layerKey != null) LayerNode = (int)layerKey;

            // Meridian length from the base row to the top row on the ellipse with horizontal
            // semi-axis nn and vertical semi-axis t; rows are spaced equally along it.
            float teta_cupola = UtilityLibrary.Matematics.Operations.LArcoEllisse(gamma_ball, gamma_ell, nn, t);
            // Number of rows of cells; PHI_REL_cupola holds one more angle than this, for the top
            // edge.
            int NumN_cupola = Math.Max(NminVERTICAL, (int)Math.Round(teta_cupola / (float)QuadLengthMax));
            float[] PHI_REL_cupola = new float[NumN_cupola + 1];
            float DL1 = teta_cupola / NumN_cupola;

            // Both end angles are fixed, so the first row lies exactly on the base ring and the
            // last on the top ring; only the interior rows are iterated.
            PHI_REL_cupola[0] = gamma_ball;
            PHI_REL_cupola[NumN_cupola] = gamma_ell;

            for (int i = 1; i < NumN_cupola; i++)
            {
                PHI_REL_cupola[i] = gamma_ball + (gamma_ell - gamma_ball) * i / NumN_cupola;
                float tol1 = 1;
                while (Math.Abs(tol1) > toll)
                {
                    // Same Newton correction as for the columns, with sqrt((nn sin φ)² + (t cos
                    // φ)²) as the meridian's arc-length derivative.
                    tol1 = (float)(i * DL1 - UtilityLibrary.Matematics.Operations.LArcoEllisse(gamma_ball, PHI_REL_cupola[i], nn, t)) / (float)(Math.Sqrt(Math.Pow(nn * Math.Sin(PHI_REL_cupola[i]), 2) + Math.Pow(t * Math.Cos(PHI_REL_cupola[i]), 2)));
                    PHI_REL_cupola[i] += tol1;
                }
            }

            // One quad per (row, column) cell, numbered row by row over NumN_cupola rows and
            // Ntet_sez columns.
            int Nx = NumN_cupola * Ntet_sez;
            Vector3[] xyz_all = new Vector3[4];
            Vector3[] xyz_nx_all = new Vector3[4];
            myQuad = null;
            for (int i = 0; i < Nx; i++)
            {

                // Integer division gives the row and the remainder the column: with Ntet_sez = 12,
                // i = 30 is row 2, column 6.
                int Ncup = Convert.ToInt16(i / Ntet_sez);
                int Itet = i - Ncup * Ntet_sez;

                // Every cell creates its own four nodes, even where neighbours share a corner. The
                // first cell takes keys 1, 2, 3, 4 for corners 0, 3, 1, 2 and key 5 for its quad;
                // the next cell continues at 6.
                GetCoordinate(mydome, nn, p1ell, t, a1ell, PHI_REL_cupola, tet_all, Ncup, Itet, out xyz_all[0], out xyz_nx_all[0]);
                LastKey++;
                myNode = new Objects.Node(LastKey, xyz_all[0]);
                myNode.LayerKey = LayerNode;
                NodeKeys_Quad[0] = LastKey;
                tempSortedElements.Add(LastKey, myNode);

                // Corner 3 is the same column one row up.
                GetCoordinate(mydome, nn, p1ell, t, a1ell, PHI_REL_cupola, tet_all, Ncup + 1, Itet, out xyz_all[3], out xyz_nx_all[3]);
                LastKey++;
                myNode = new Objects.Node(LastKey, xyz_all[3]);
                myNode.LayerKey = LayerNode;
                NodeKeys_Quad[3] = LastKey;
                tempSortedElements.Add(LastKey, myNode);

                int Nx2;
                // The last column pairs with column 0, so the ring closes without a gap.
                if (Itet + 1 == Ntet_sez)
                    Nx2 = 0;
                else
                    Nx2 = Itet + 1;
                // Corners 1 and 2 are the next column on the lower and upper row, so 0, 1, 2, 3
                // run round the cell.
                GetCoordinate(mydome, nn, p1ell, t, a1ell, PHI_REL_cupola, tet_all, Ncup, Nx2, out xyz_all[1], out xyz_nx_all[1]);
                LastKey++;
                myNode = new Objects.Node(LastKey, xyz_all[1]);
                myNode.LayerKey = LayerNode;
                NodeKeys_Quad[1] = LastKey;
                tempSortedElements.Add(LastKey, myNode);

                GetCoordinate(mydome, nn, p1ell, t, a1ell, PHI_REL_cupola, tet_all, Ncup + 1, Nx2, out xyz_all[2], out xyz_nx_all[2]);
                LastKey++;
                myNode = new Objects.Node(LastKey, xyz_all[2]);
                myNode.LayerKey = LayerNode;
                NodeKeys_Quad[2] = LastKey;
                tempSortedElements.Add(LastKey, myNode);

                // The quad's key is taken only now, so it always follows its four node keys.
                LastKey++;
                myQuad = HiStrA.Plugins.Manager.Quad(mydome, mydome.MaterialKey, NodeKeys_Quad[0], NodeKeys_Quad[1], NodeKeys_Quad[2], NodeKeys_Quad[3], xyz_nx_all[0], xyz_nx_all[1], xyz_nx_all[2], xyz_nx_all[3], spess[0], spess[1], spess[2], spess[3]);

                List<Node> nodes = new List<Node>();
                // The nodes are read back from the local list because they are not in
                // AllCollections; they are handed to SetGeometry in corner order 0, 1, 2, 3.
                tempSortedElements.TryGetValue(NodeKeys_Quad[0], out Element node);
                nodes.Add(node.GetAs<Node>());
                tempSortedElements.TryGetValue(NodeKeys_Quad[1], out node);
                nodes.Add(node.GetAs<Node>());
                tempSortedElements.TryGetValue(NodeKeys_Quad[2], out node);
                nodes.Add(node.GetAs<Node>());
                tempSortedElements.TryGetValue(NodeKeys_Quad[3], out node);
                nodes.Add(node.GetAs<Node>());
                myQuad.SetGeometry(nodes, true);
                tempSortedElements.Add(LastKey, myQuad);
            }

            // Keys in the returned list are local to it, start at 1 and interleave nodes with
            // quads.
            return tempSortedElements;
        }
        public static SortedList<int, Element> AddDomeIncompleted(CancellationToken ct, ref ModelLibrary.Collections AllCollections, Dome mydome)
        {
            // Converts the dome's AngleFirst and AngleLast from degrees to radians for the
            // overload below.
            return AddDomeIncompleted(ct, ref AllCollections, mydome, mydome.AngleFirst * (float)Math.PI / 180, mydome.AngleLast * (float)Math.PI / 180);
        }
        /// <summary>
        /// Meshes only the angles listed in mydome.Angles as an open band of columns. Thickness
        /// varies per corner by ThicknessLaw, the top row may close into Vertex elements, and a
        /// restrained base adds line restraints; teta1, in radians, bounds how far columns are
        /// extended.
        /// </summary>
        public static SortedList<int, Element> AddDomeIncompleted(CancellationToken ct, ref ModelLibrary.Collections AllCollections, Dome mydome, float teta0, float teta1)
        {
            int NminVERTICAL, NminORIZZONTALE;
            float QuadLengthMax = UtilityLibrary.DefaultValues.WallMesherQuadLengthMax;
            if (mydome.IsGeometryCustomized)
            {
                QuadLengthMax = mydome.QuadLengthMax;
                NminORIZZONTALE = mydome.QuadNumMinHorizontal;
                NminVERTICAL = mydome.QuadNumMinVertical;
            }
            else
            {
                QuadLengthMax = DomeMesher.QuadLengthMax;
                NminORIZZONTALE = QuadNumMinHorizontal;
                NminVERTICAL = QuadNumMinVertical;
            }

            SortedList<int, Element> tempSortedElements = new SortedList<int, Element>();

            int LastKey = 0;
            Node myNode;
            Quad myQuad;
            int[] NodeKeys_Quad = new int[4];

            float[] spess = new float[4];
            // Starting thicknesses only; each corner is overwritten by GetThickness inside the
            // cell loop.
            for (int i = 0; i < 4; ++i) { spess[i] = mydome.ThicknessBottom; }

            float alpha = Math.Min(mydome.Alpha, 89.9f) * (float)Math.PI / 180;

            //rimuovi angoli "vecchi"
            while (mydome.Angles[mydome.Angles.Count - 1] < mydome.Angles[mydome.Angles.Count - 2])
            {
                // Drops the entry just before the last while it exceeds the last, so the tail
                // becomes increasing: [0, 30, 60, 90, 45] becomes [0, 30, 45]. This edits
                // mydome.Angles itself, and because Count − 2 is indexed on each pass, the list
                // must keep at least two entries.
                mydome.Angles.RemoveAt(mydome.Angles.Count - 2);
            }

            //aggiungi angoli
            if (mydome.Angles.Count > 4 && mydome.Angles.Last() - mydome.Angles[mydome.Angles.Count-2] > mydome.Angles[2]-mydome.Angles[0])
            {
                // When there are more than four angles and the final gap is wider than the first
                // two gaps together, the final angle is replaced by steps of the first gap up to
                // teta1. [0, 10, 20, 30, 40, 100] with teta1 = 100° becomes 0, 10, …, 90, and then
                // 100 is appended.
                float newLenght = mydome.Angles[1] - mydome.Angles[0];
                mydome.Angles.RemoveAt(mydome.Angles.Count - 1);
                // Angles are stored in degrees while teta1 is in radians, hence the conversion in
                // each comparison.
                while (mydome.Angles.Last() + newLenght < teta1 * 180 / Math.PI)
                {
                    mydome.Angles.Add(mydome.Angles.Last() + newLenght);
                }

                if (mydome.Angles.Last() < teta1 * 180 / Math.PI)
                    mydome.Angles.Add(teta1 * 180 / (float)Math.PI);
            }

            // One section per stored angle; unlike AddDome the band is open, so L angles give L −
            // 1 spans.
            int L = mydome.Angles.Count; //numero di elementi orizzontali
            float[] teta_sez = new float[L]; //alfa=0 incidente con y positive, alfa=pi meridiano di sinistra cupola
            for (int i = 0; i < L; ++i) 
            { 
                teta_sez[i] = mydome.Angles[i] * (float)Math.PI / 180; 
            }

            var nodo0 = AllCollections.Nodes.Get(mydome.NodeKeys[0]);
            var nodo1 = AllCollections.Nodes.Get(mydome.NodeKeys[1]);
            Vector3 QCDOWN = nodo0.GetAs<Objects.Node>().Point;
            Vector3 QCUP = nodo1.GetAs<Objects.Node>().Point;


            float Zsup = Math.Min(mydome.Zsup, mydome.Ray3);
            // The base radii are widened by half the bottom thickness. The top gets half the top
            // thickness: added to the opening radius when there is one, otherwise added to the
            // height.
            float a = mydome.Ray1 + mydome.ThicknessBottom / 2;
            float a1 = mydome.GetR1top();
            if (a1 > 0)
                a1 += mydome.ThicknessTop / 2;
            else
                Zsup += mydome.ThicknessTop / 2;
            float b = mydome.Ray2 +  mydome.ThicknessBottom / 2;

            // Same ellipsoid fit as AddDome, applied to the widened dimensions.
            float a1ell = a * (float)(Math.Pow(Zsup, 2)) / (float)((Math.Pow(a, 2) - Math.Pow(a1, 2)) * Math.Tan(alpha) - (2 * Zsup * a));
            float nn = (float)Math.Sqrt((a * (a * Math.Tan(alpha) + a1ell)) / Math.Tan(alpha));
            float t = (float)Math.Sqrt(a1ell * (a * Math.Tan(alpha) + a1ell));
            float p1ell = b * t / (float)Math.Sqrt(Math.Pow(t, 2) - Math.Pow(a1ell, 2));
            float gamma_ball = (float)Math.Atan(Math.Sqrt(a1ell / (a * Math.Tan(alpha))));
            float gamma_ell = (float)Math.Atan((a1ell + Zsup) / a1 * Math.Sqrt(a / (a1ell * Math.Tan(alpha))));

            // Same compatibility test as AddDome; when it returns null, the Angles edits above
            // have already been applied to the dome.
            if (Math.Tan(alpha) < Zsup / (a - a1) || a < a1)
            {
                EventLoggerAndDebug.Logger.Log("Error in DomeMesher>AddDome: dati non compatibili", EventLoggerAndDebug.DebugLevel.Error);
                return null;
            }

            float[] tprova_sez = new float[L];
            for (int i = 0; i < L; i++)
            {

                // Same polar-to-parameter conversion as AddDome, one per stored angle.
                float th1 = (float)Math.Acos(((b) * (float)Math.Cos(teta_sez[i])) / (Math.Sqrt(Math.Pow((b) * Math.Cos(teta_sez[i]), 2) + Math.Pow((a) * Math.Sin(teta_sez[i]), 2))));
                if (teta_sez[i] >= 0 && teta_sez[i] <= Math.PI)
                    tprova_sez[i] = th1;
                else
                {
                    tprova_sez[i] = (2 * (float)Math.PI) - th1;
                }
            }

            float[] csez = new float[L];
            for (int i = 0; i < L; i++)
            {
                if (i == L - 1)
                    csez[i] = UtilityLibrary.Matematics.Operations.LArcoEllisse(tprova_sez[i], tprova_sez[0] + 2 * (float)Math.PI, a, b);
                else
                    csez[i] = UtilityLibrary.Matematics.Operations.LArcoEllisse(tprova_sez[i], tprova_sez[i + 1], a, b);
            }
            int Ntet_sez = 0;
            int[] NELLxsez = new int[L];
            // Only the L − 1 open spans get elements. Their counts come from arc lengths on the
            // unwidened Ray1 and Ray2, while the spacing below uses csez on the widened a and b.
            for (int i = 0; i < L - 1; i++)
            {
                float csez2;
                if (i == L - 1)
                    csez2 =  UtilityLibrary.Matematics.Operations.LArcoEllisse(tprova_sez[i], tprova_sez[0] + 2 * (float)Math.PI, mydome.Ray1, mydome.Ray2);
                else
                    csez2 =  UtilityLibrary.Matematics.Operations.LArcoEllisse(tprova_sez[i], tprova_sez[i + 1], mydome.Ray1, mydome.Ray2);
                NELLxsez[i] = Math.Max(NminORIZZONTALE, UtilityLibrary.Matematics.Operations.Arrotonda(csez2 / (float)QuadLengthMax));
                Ntet_sez += NELLxsez[i];
            }

            // Ntet_sez + 1 angles: the start of the first span, then points j = 1..N of each span
            // including its end, so shared span ends appear once. Spans of 3 and 2 elements give 6
            // angles.
            float[] tet_all = new float[Ntet_sez+1];
            int iit = 0;
            for (int i = 0; i < L-1; i++)
            {
                float DL = csez[i] / NELLxsez[i];
                for (int j = 0; j <= NELLxsez[i]; j++)
                {
                    // Only the first span writes its j = 0 angle; every later span starts where
                    // the previous one ended.
                    if (i == 0 && j == 0)
                    {
                        tet_all[iit] = tprova_sez[i];
                        iit++;
                    }
                    else if (j != 0)
                    {
                        if (i == L - 1)
                            tet_all[iit] = tprova_sez[i] + (tprova_sez[0] + 2 * (float)Math.PI - tprova_sez[i]) * j / NELLxsez[i];
                        else
                            tet_all[iit] = tprova_sez[i] + (tprova_sez[i + 1] - tprova_sez[i]) * j / NELLxsez[i];
                        float tol1 = 1;
                        while (Math.Abs(tol1) > toll)
                        {
                            // Newton correction on the widened ellipse, as in AddDome.
                            tol1 = (float)(j * DL - UtilityLibrary.Matematics.Operations.LArcoEllisse(tprova_sez[i], tet_all[iit], a, b)) / (float)(Math.Sqrt(Math.Pow(a * Math.Sin(tet_all[iit]), 2) + Math.Pow(b * Math.Cos(tet_all[iit]), 2)));
                            tet_all[iit] += tol1;
                        }
                        iit++;
                    }
                }
            }
            int LayerNode = 1;
            var layerKey = AllCollections.Layers.getLayerKey(LayerSetting.Node);
            if (layerKey != null) LayerNode = (int)layerKey;

            float teta_cupola = UtilityLibrary.Matematics.Operations.LArcoEllisse(gamma_ball, gamma_ell, nn, t);
            // Row count and spacing work as in AddDome, except that the count is rounded by
            // Arrotonda.
            int NumN_cupola = Math.Max(NminVERTICAL, UtilityLibrary.Matematics.Operations.Arrotonda(teta_cupola / (float)QuadLengthMax));
            float[] PHI_REL_cupola = new float[NumN_cupola + 1];
            float DL1 = teta_cupola / NumN_cupola;

            PHI_REL_cupola[0] = gamma_ball;
            PHI_REL_cupola[NumN_cupola] = gamma_ell;

            for (int i = 1; i < NumN_cupola; i++)
            {
                PHI_REL_cupola[i] = gamma_ball + (gamma_ell - gamma_ball) * i / NumN_cupola;
                float tol1 = 1;
                while (Math.Abs(tol1) > toll)
                {
                    tol1 = (float)(i * DL1 - UtilityLibrary.Matematics.Operations.LArcoEllisse(gamma_ball, PHI_REL_cupola[i], nn, t)) / (float)(Math.Sqrt(Math.Pow(nn * Math.Sin(PHI_REL_cupola[i]), 2) + Math.Pow(t * Math.Cos(PHI_REL_cupola[i]), 2)));
                    PHI_REL_cupola[i] += tol1;
                }
            }

            // Open band: each cell uses tet_all[Itet] and tet_all[Itet + 1], so columns need no
            // wrap.
            int Nx = NumN_cupola * Ntet_sez;
            Vector3[] xyz_all = new Vector3[4];
            Vector3[] xyz_nx_all = new Vector3[4];

            Vector3 P0;
            Vector3 P1;
            // Normals at the base and at the top of the first column are the reference directions
            // for GetThickness; their points are discarded.
            GetCoordinate(mydome, nn, p1ell, t, a1ell, PHI_REL_cupola, tet_all, 0, 0, out _, out P0);
            GetCoordinate(mydome, nn, p1ell, t, a1ell, PHI_REL_cupola, tet_all, NumN_cupola, 0, out _, out P1);

            myQuad = null;
            for (int i = 0; i < Nx; i++)
            {

                int Ncup = Convert.ToInt16(i / Ntet_sez);
                int Itet = i - Ncup * Ntet_sez;

                //NODO 0
                GetCoordinate(mydome, nn, p1ell, t, a1ell, PHI_REL_cupola, tet_all, Ncup, Itet, out xyz_all[0], out xyz_nx_all[0]);
                LastKey++;
                myNode = new Objects.Node(LastKey, xyz_all[0]);
                myNode.LayerKey = LayerNode;
                NodeKeys_Quad[0] = LastKey;
                tempSortedElements.Add(LastKey, myNode);
                // Each corner's thickness follows ThicknessLaw, from the angle of its normal
                // measured against the range between P0 and P1.
                spess[0] = GetThickness(mydome.ThicknessBottom, mydome.ThicknessTop, xyz_nx_all[0], P0, P1, mydome.ThicknessLaw);

                //NODO 3
                GetCoordinate(mydome, nn, p1ell, t, a1ell, PHI_REL_cupola, tet_all, Ncup + 1, Itet, out xyz_all[3], out xyz_nx_all[3]);
                LastKey++;
                myNode = new Objects.Node(LastKey, xyz_all[3]);
                myNode.LayerKey = LayerNode;
                NodeKeys_Quad[3] = LastKey;
                tempSortedElements.Add(LastKey, myNode);
                spess[3] = GetThickness(mydome.ThicknessBottom, mydome.ThicknessTop, xyz_nx_all[3], P0, P1, mydome.ThicknessLaw);

                //NODO 1
                Itet++;
                // Itet has been advanced, so corners 1 and 2 use the next column; because tet_all
                // has Ntet_sez + 1 entries, the last cell still stays in range.
                GetCoordinate(mydome, nn, p1ell, t, a1ell, PHI_REL_cupola, tet_all, Ncup, Itet, out xyz_all[1], out xyz_nx_all[1]);
                LastKey++;
                myNode = new Objects.Node(LastKey, xyz_all[1]);
                myNode.LayerKey = LayerNode;
                NodeKeys_Quad[1] = LastKey;
                tempSortedElements.Add(LastKey, myNode);
                spess[1] = GetThickness(mydome.ThicknessBottom, mydome.ThicknessTop, xyz_nx_all[1], P0, P1, mydome.ThicknessLaw);

                //NODO 2
                GetCoordinate(mydome, nn, p1ell, t, a1ell, PHI_REL_cupola, tet_all, Ncup + 1, Itet, out xyz_all[2], out xyz_nx_all[2]);
                LastKey++;
                myNode = new Objects.Node(LastKey, xyz_all[2]);
                myNode.LayerKey = LayerNode;
                NodeKeys_Quad[2] = LastKey;
                tempSortedElements.Add(LastKey, myNode);
                spess[2] = GetThickness(mydome.ThicknessBottom, mydome.ThicknessTop, xyz_nx_all[2], P0, P1, mydome.ThicknessLaw);

                // Key for this cell's Quad or Vertex element, taken after its four node keys.
                LastKey++;

                List<Node> nodes = new List<Node>();
                tempSortedElements.TryGetValue(NodeKeys_Quad[0], out Element node);
                nodes.Add(node.GetAs<Node>());
                tempSortedElements.TryGetValue(NodeKeys_Quad[1], out node);
                nodes.Add(node.GetAs<Node>());
                tempSortedElements.TryGetValue(NodeKeys_Quad[2], out node);
                nodes.Add(node.GetAs<Node>());
                tempSortedElements.TryGetValue(NodeKeys_Quad[3], out node);
                nodes.Add(node.GetAs<Node>());
                // Closed top: with no opening gamma_ell is π/2 and the last row meets at the apex,
                // so that row becomes Vertex elements built from the same keys, normals and
                // thicknesses instead of Quads.
                if(Ncup == NumN_cupola - 1 && Math.Abs(gamma_ell - (float)Math.PI * 0.5f) < float.Epsilon)
                {
                    Vertex myVertex = new Objects.Vertex(mydome, mydome.MaterialKey, NodeKeys_Quad, xyz_nx_all, spess);
                    tempSortedElements.Add(LastKey, myVertex);
                }
                else if(Ncup == NumN_cupola - 1)
                {
                    // Open top: the upper corners' normals lose their vertical part and are
                    // renormalised, so they lie horizontal along the top ring; (0.6, 0, 0.8)
                    // becomes (1, 0, 0).
                    xyz_nx_all[2].Z = 0;
                    xyz_nx_all[2].Normalize();
                    xyz_nx_all[3].Z = 0;
                    xyz_nx_all[3].Normalize();
                    myQuad = HiStrA.Plugins.Manager.Quad(mydome, mydome.MaterialKey, NodeKeys_Quad[0], NodeKeys_Quad[1], NodeKeys_Quad[2], NodeKeys_Quad[3], xyz_nx_all[0], xyz_nx_all[1], xyz_nx_all[2], xyz_nx_all[3], spess[0], spess[1], spess[2], spess[3]);
                    myQuad.SetGeometry(nodes, true);
                    tempSortedElements.Add(LastKey, myQuad);
                }
                else
                {
                    myQuad = HiStrA.Plugins.Manager.Quad(mydome, mydome.MaterialKey, NodeKeys_Quad[0], NodeKeys_Quad[1], NodeKeys_Quad[2], NodeKeys_Quad[3], xyz_nx_all[0], xyz_nx_all[1], xyz_nx_all[2], xyz_nx_all[3], spess[0], spess[1], spess[2], spess[3]);
                    myQuad.SetGeometry(nodes, true);
                    tempSortedElements.Add(LastKey, myQuad);
                }
                


                // With a restrained base, each bottom-row cell adds a line restraint along its
                // lower edge (corners 0 and 1), sized 1.2 times the larger of their thicknesses
                // and using their reversed normals. It takes the next key, so bottom-row cells use
                // six keys instead of five.
                if (mydome.IsBaseRestrained && Ncup == 0)
                {
                    GeometryLineRestraint PilingPlane = new GeometryLineRestraint(mydome.Key, mydome.TypeElem, 0, nodes[0].Point, nodes[1].Point, NodeKeys_Quad[0], NodeKeys_Quad[1], Math.Max(spess[0], spess[1]) * 1.2f, 30, HorizzontalAlignmentEnum.Right);
                    PilingPlane.SetNormal(0,-xyz_nx_all[0]);
                    PilingPlane.SetNormal(1,-xyz_nx_all[1]);
                    tempSortedElements.Add(++LastKey, PilingPlane);
                }
                nodes = null;
            }

            return tempSortedElements;
        }



        /// <summary>
        /// Meshes the dome cut by the vertical plane through the base-ellipse points at parameters
        /// π/2 and 3π/2. It validates alpha and the top radius, then passes plain numbers to the
        /// private overload.
        /// </summary>
        public static SortedList<int, Element> AddDomeLimitedByVerticalPlane(CancellationToken ct, ref ModelLibrary.Collections AllCollections, Dome mydome)
        {
            SortedList<int, Element> tempSortedElements = new SortedList<int, Element>();
            var nodo0 = AllCollections.Nodes.Get(mydome.NodeKeys[0]);
            var nodo1 = AllCollections.Nodes.Get(mydome.NodeKeys[1]);
            Vector3 QCDOWN = nodo0.GetAs<Objects.Node>().Point;
            Vector3 QCUP = nodo1.GetAs<Objects.Node>().Point;


            // Height is the smaller of Zsup and the vertical distance between the dome's two
            // nodes.
            float h = Math.Min(mydome.Zsup, (QCUP.Z - QCDOWN.Z));
            float ray1 = mydome.Ray1;
            float ray1top = mydome.GetR1top();
            // A negative top radius is treated as no opening.
            if (ray1top < 0) ray1top = 0;
            float ray2 = mydome.Ray2;
            float alpha = Math.Min(mydome.Alpha, 89.9f);

            // Atand's result plus one degree is the lowest alpha accepted, so a result of 45 makes
            // 46° the minimum. A smaller alpha is raised to it, written back to mydome.Alpha and
            // reported in a message box.
            float alphaMin = UtilityLibrary.Matematics.Operations.Atand(h / (ray1 - ray1top)) + 1f;
            if (alpha < alphaMin)
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Alfa " + alpha.ToString() + "° is minor than " + alphaMin.ToString() + "°. Alfa will be set to " + alphaMin.ToString() + "°", UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                alpha = alphaMin;
                mydome.Alpha = alpha;
            }
            alpha = alpha * (float)Math.PI / 180;
            // A top radius above the base radius is lowered to ray1 − 1 for this mesh only.
            // mydome.Alpha is reassigned from the current alpha, which leaves its value as set
            // above.
            if (ray1 < ray1top)
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Ray1 " + ray1.ToString() + " cm is minor than Ray1top " + ray1top.ToString() + "cm. Ray1top will be set to " + (ray1 - 1).ToString() + " cm.", UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                ray1top = ray1 - 1;
                mydome.Alpha = alpha * 180 / (float)Math.PI;
            }
            // These parameters give plane points (ray1 cos π/2, ray2, 0) and (ray1 cos 3π/2,
            // −ray2, 0), so the cutting plane is x ≈ 0 in the dome's local frame.
            float teta0 = (float)Math.PI / 2f;
            float teta1 = (float)Math.PI * 3f / 2f;
            // Nodes always go on layer 1 here.
            int layerNodi = 1;

            float QuadLengthMax;
            int NminORIZZONTALE, NminVERTICAL;
            if (mydome.IsGeometryCustomized)
            {
                QuadLengthMax = mydome.QuadLengthMax;
                NminORIZZONTALE = mydome.QuadNumMinHorizontal;
                NminVERTICAL = mydome.QuadNumMinVertical;
            }
            else
            {
                QuadLengthMax = DomeMesher.QuadLengthMax;
                NminORIZZONTALE = QuadNumMinHorizontal;
                NminVERTICAL = QuadNumMinVertical;
            }

            // QuadLengthMax is passed both as tollZona2 and as _QuadLengthMax.
            return AddDomeLimitedByVerticalPlane(ct, mydome.Key,mydome.TypeElem, mydome.LayerKey, layerNodi, mydome.MaterialKey, mydome.ReferenceSystem, h, ray1, ray1top, ray2, alpha, teta0, teta1, QuadLengthMax, mydome.ThicknessLaw,
                mydome.ThicknessBottom, mydome.ThicknessTop, QuadLengthMax,NminORIZZONTALE,NminVERTICAL);
        }
        /// <summary>
        /// Builds the cut dome in four steps: the ellipsoid fit, row angles split where the surface
        /// meets the plane, column angles at the plane crossings plus a spaced wrap-around arc, and
        /// finally quads row by row with triangles from MakeVertex.
        /// </summary>
        private static SortedList<int, Element> AddDomeLimitedByVerticalPlane(CancellationToken ct, int parentKey, ElementTypeEnum parentTypeElem, int parentKeyGroup, int layerNodi, int MaterialKey, ReferenceSystem ReferenceSystem,
            float h, float ray1, float ray1top, float ray2, float alpha, float teta0, float teta1, float tollZona2, ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey,
            float _QuadLengthMax, int _QuadNumMinHorizontal, int _QuadNumMinVertical)
        {
            //******variabili*****

            SortedList<int, Element> tempSortedElements = new SortedList<int, Element>();
            int LastKey = 0;
            Node myNode;
            Quad myQuad;
            int[] NodeKeys_Quad = new int[4];


            // Complement of alpha; the thickness law uses it as the normal angle at which
            // ThicknessBase applies.
            float beta = (float)Math.PI * 0.5f - alpha;
            float[] spess = new float[4];
            for (int i = 0; i < 4; ++i) { spess[i] = ThicknessBase; }

            SortedList<float, int> ListaQuadNei_QUADS = new SortedList<float, int>();

            // Two points on the base ellipse and one directly above P1 define the vertical cutting
            // plane.
            int L = 2;
            Vector3 P1 = new Vector3(ray1 * (float)Math.Cos(teta0), ray2 * (float)Math.Sin(teta0), 0);
            Vector3 P2 = new Vector3(ray1 * (float)Math.Cos(teta1), ray2 * (float)Math.Sin(teta1), 0);
            Vector3 P3 = P1 + Vector3.UnitZ;

            // Same ellipsoid fit as AddDome with a = ray1, a1 = ray1top and Zsup = h, giving
            // semi-axes nn, p1, tt and the centre offset a1.
            float a1 = ray1 * (float)(Math.Pow(h, 2)) / (float)((Math.Pow(ray1, 2) - Math.Pow(ray1top, 2)) * Math.Tan(alpha) - (2 * h * ray1));
            float st1 = (float)(ray1 * (ray1 * Math.Tan(alpha) + a1) / Math.Tan(alpha));
            float nn = (float)Math.Sqrt(st1);
            st1 = a1 * (ray1 * (float)Math.Tan(alpha) + a1);
            float tt = (float)Math.Sqrt(st1);
            float p1 = ray2 * tt / (float)Math.Sqrt(Math.Pow(tt, 2) - Math.Pow(a1, 2));
            float phi_ball = (float)Math.Atan(Math.Sqrt(a1 / (ray1 * (float)Math.Tan(alpha))));
            float phi_ell = (float)Math.Atan((a1 + h) / ray1top * Math.Sqrt(ray1 / (a1 * (float)Math.Tan(alpha))));

            Vector3 q1 = new Vector3();
            // q1 comes from the library's ellipsoid-plane intersection at greatest z; ALPHA is
            // q1's elevation as seen from the local origin, and lt is the meridian angle matched
            // to it.
            UtilityLibrary.Matematics.Operations.FindIntersectionEllipsoidAndPlane_GetPointAtZmax(nn, p1, tt, P1, P2, P3, out q1);

            float ALPHA = (float)Math.Atan(q1.Z / Math.Sqrt(Math.Pow(q1.X, 2) + Math.Pow(q1.Y, 2)));
            float lt = UtilityLibrary.Matematics.Operations.GetTetaAngleEllipseFromAlfaAngle(tt, nn, ALPHA);

            float[] teta_gamma;
            // If the top is less than tollZona2 above q1, a single band runs from phi_ball to lt;
            // otherwise a second band continues from lt to phi_ell.
            if (h - q1.Z < tollZona2)
            {
                L = 1;
                teta_gamma = new float[L + 1];
                teta_gamma[0] = phi_ball;
                teta_gamma[1] = lt;
            }
            else
            {
                L = 2;
                teta_gamma = new float[L + 1];
                teta_gamma[0] = phi_ball;
                teta_gamma[1] = lt;
                teta_gamma[2] = phi_ell;
            }

            float[] teta_crit;
            // teta_crit supplies the first band's row angles. Its entry 0 is skipped below because
            // teta_all[0] is already phi_ball.
            UtilityLibrary.Matematics.Operations.FindIntersectionEllipsoidAndPlane_GetPointsForPennacchio(nn, p1, tt, P1, P2, P3, phi_ball, lt, _QuadLengthMax, out teta_crit);

            int ntheta = 0;
            int[] quadNeiORIZZONTALE = new int[L];
            float[] Lquad = new float[L];
            for (int i = 0; i < L; i++)
            {
                // The first band takes one row per teta_crit interval, with at least one row. The
                // second band is sized by arc length like AddDome, with _QuadNumMinVertical as its
                // floor.
                Lquad[i] = UtilityLibrary.Matematics.Operations.LArcoEllisse(teta_gamma[i], teta_gamma[i + 1], nn, tt);
                if (i == 0)
                    quadNeiORIZZONTALE[i] = Math.Max(1, teta_crit.Length - 1);
                else
                    quadNeiORIZZONTALE[i] = Math.Max(_QuadNumMinVertical, (int)Math.Round(Lquad[i] / _QuadLengthMax));
                ntheta += quadNeiORIZZONTALE[i];
            }

            // Row angles: phi_ball, then the teta_crit entries, then the Newton-spaced rows of the
            // second band ending at phi_ell.
            float[] teta_all = new float[ntheta + 1];
            teta_all[0] = phi_ball;
            teta_all[ntheta] = phi_ell;
            int itheta = 0;
            for (int i = 1; i < teta_crit.Length; i++)
            {
                teta_all[++itheta] = teta_crit[i];
            }
            for (int i = 1; i < quadNeiORIZZONTALE.Length; i++)
            {
                float DL = Lquad[i] / quadNeiORIZZONTALE[i];
                for (int j = 1; j <= quadNeiORIZZONTALE[i]; j++)
                {
                    teta_all[++itheta] = teta_gamma[i] + (teta_gamma[i + 1] - teta_gamma[i]) * j / quadNeiORIZZONTALE[i];
                    float tol1 = 1;
                    while (Math.Abs(tol1) > toll)
                    {
                        tol1 = (float)(j * DL - UtilityLibrary.Matematics.Operations.LArcoEllisse(teta_gamma[i], teta_all[itheta], nn, tt)) / (float)(Math.Sqrt(Math.Pow(nn * Math.Sin(teta_all[itheta]), 2) + Math.Pow(tt * Math.Cos(teta_all[itheta]), 2)));
                        teta_all[itheta] += tol1;
                    }
                }
            }


            // For each first-band row, the two points where that row's height meets the plane
            // become base-ellipse parameters. The SortedList orders them by angle and drops exact
            // repeats, and pairs closer than 0.001 rad are merged into one; tpf ends up holding
            // the crossings in ascending order.
            SortedList<float, Vector3> tofix = new SortedList<float, Vector3>();
            Vector3 I_1 = new Vector3();
            Vector3 I_2 = new Vector3();
            itheta = 0;
            for (int j = 0; j <= quadNeiORIZZONTALE[0]; j++)
            {
                float teta_ball = teta_all[itheta];
                // The height passed is tt·sin of the row angle, which is z before GetCoordinate
                // subtracts the offset a1.
                float zz = tt * (float)Math.Sin(teta_ball);
                UtilityLibrary.Matematics.Operations.FindIntersectionEllipsoidAndPlane_GetPointsAtZfixed(nn, p1, tt, P1, P2, P3, zz, out I_1, out I_2);
                float aa = UtilityLibrary.Matematics.Operations.GetTetaAngleEllipseFromPoint(nn, p1, I_1, PlaneEnum.XY);
                float bb = UtilityLibrary.Matematics.Operations.GetTetaAngleEllipseFromPoint(nn, p1, I_2, PlaneEnum.XY);
                if (Math.Abs(aa - bb) < 0.001f) { aa = (aa + bb) / 2; bb = aa; }
                if (!tofix.ContainsKey(aa)) tofix.Add(aa, I_1);
                if (!tofix.ContainsKey(bb)) tofix.Add(bb, I_2);
                itheta++;
            }
            float[] tpf = tofix.Keys.ToArray();
            L = tofix.Count;
            tofix = null;
            float[] csez = new float[L];
            for (int i = 0; i < L; i++)
            {
                // Arc lengths between consecutive crossings on the base ellipse with radii ray1
                // and ray2; only the last, wrap-around arc is used below.
                if (i == L - 1)
                    csez[i] = UtilityLibrary.Matematics.Operations.LArcoEllisse(tpf[i], tpf[0] + 2 * (float)Math.PI, ray1, ray2);
                else
                    csez[i] = UtilityLibrary.Matematics.Operations.LArcoEllisse(tpf[i], tpf[i + 1], ray1, ray2);
            }
            int Ntet_back = 0;
            int[] NELLxsez = new int[L];
            for (int i = 0; i < L; i++)
            {
                // Only the wrap-around arc, from the largest crossing to the smallest plus 2π,
                // receives elements; the other arcs are spanned directly between crossing columns.
                if (i == L - 1)
                    NELLxsez[i] = Math.Max(_QuadNumMinHorizontal, (int)Math.Round(csez[i] / _QuadLengthMax));
                else
                    NELLxsez[i] = 0;
                Ntet_back += NELLxsez[i];
            }
            float[] tet_back = new float[Ntet_back];
            int iit = 0;
            // The loop body runs once, for i = L − 1: tet_back starts at tpf[L − 1] and is spaced
            // by equal arc length toward tpf[0] + 2π.
            for (int i = L - 1; i < L; i++)
            {
                float DL = csez[i] / NELLxsez[i];
                for (int j = 0; j < NELLxsez[i]; j++)
                {
                    if (j == 0)
                    {
                        tet_back[iit] = tpf[i];
                        iit++;
                    }
                    else
                    {
                        if (i == L - 1)
                            tet_back[iit] = tpf[i] + (tpf[0] + 2 * (float)Math.PI - tpf[i]) * j / NELLxsez[i];
                        else
                            tet_back[iit] = tpf[i] + (tpf[i + 1] - tpf[i]) * j / NELLxsez[i];
                        float tol1 = 1;
                        while (Math.Abs(tol1) > toll)
                        {
                            tol1 = (float)(j * DL - UtilityLibrary.Matematics.Operations.LArcoEllisse(tpf[i], tet_back[iit], ray1, ray2)) / (float)(Math.Sqrt(Math.Pow(ray1 * Math.Sin(tet_back[iit]), 2) + Math.Pow(ray2 * Math.Cos(tet_back[iit]), 2)));
                            tet_back[iit] += tol1;
                        }
                        iit++;
                    }
                }
            }
            // Columns are the upper crossings, then the wrap-around arc, then the lower crossings,
            // so tet runs unbroken across the arc. With crossings t0..t4 and Ntet_sez = 2 this
            // gives [t2, t3, back…, t0, t1], where back starts at t4.
            float[] tet = new float[tet_back.Length + (L - 1)];
            int Ntet_sez = (L - 1) / 2;
            // L must be odd so the crossings split into Ntet_sez, one middle crossing and
            // Ntet_sez; otherwise a message box reports it and meshing continues.
            if ((L - 1) % 2 != 0)
                EventLoggerAndDebug.MessageBoxWindow.Show("Errore: npf non è dispari, npf = " + L.ToString(), UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            itheta = 0;
            for (int j = Ntet_sez; j < L - 1; j++)
            {
                tet[itheta++] = tpf[j];
            }
            for (int j = 0; j < tet_back.Length; j++)
            {
                tet[itheta++] = tet_back[j];
            }
            for (int j = 0; j < Ntet_sez; j++)
            {
                tet[itheta++] = tpf[j];
            }

            Vector3[] QCuptemp = new Vector3[4];
            Vector3[] NCuptemp = new Vector3[4];

            // Rows are taken from teta_all and columns from tet.
            float[] gam = teta_all;
            for (int II = 0; II < quadNeiORIZZONTALE.Length; II++)
            {
                int L0, L1;
                if (II == 0)
                {
                    L0 = 0;
                    L1 = quadNeiORIZZONTALE[II];
                }
                else
                {
                    L0 = quadNeiORIZZONTALE[II - 1];
                    L1 = L0 + quadNeiORIZZONTALE[II];
                }
                for (int jj = L0; jj < L1; jj++)
                {
                    int K0, K1;
                    if (II == 0)
                    {
                        // In the first band each row widens by one column on each side: with
                        // Ntet_sez = 2 and six back angles, row 0 covers cells 2..7 and row 1
                        // covers 1..8. The second band covers every column.
                        K0 = Ntet_sez - jj;
                        K1 = Ntet_sez + tet_back.Length + jj;
                    }
                    else
                    {
                        K0 = 0;
                        K1 = tet.Length;
                    }
                    for (int j = K0; j < K1; j++)
                    {
                        GetCoordinate(ReferenceSystem, nn, p1, tt, a1, gam, tet, jj, j, out QCuptemp[0], out NCuptemp[0]);
                        LastKey++;
                        myNode = new Objects.Node(LastKey, QCuptemp[0]);
                        myNode.LayerKey = layerNodi;
                        NodeKeys_Quad[0] = LastKey;
                        tempSortedElements.Add(LastKey, myNode);
                        // Per-corner thickness from the normal's angle: the base value at beta,
                        // the key value at a vertical normal.
                        spess[0] = GetThickness(ThicknessBase, ThicknessKey, beta, NCuptemp[0], ThicknessLaw);

                        GetCoordinate(ReferenceSystem, nn, p1, tt, a1, gam, tet, jj + 1, j, out QCuptemp[3], out NCuptemp[3]);
                        LastKey++;
                        myNode = new Objects.Node(LastKey, QCuptemp[3]);
                        myNode.LayerKey = layerNodi;
                        NodeKeys_Quad[3] = LastKey;
                        tempSortedElements.Add(LastKey, myNode);
                        spess[3] = GetThickness(ThicknessBase, ThicknessKey, beta, NCuptemp[3], ThicknessLaw);

                        int j2;
                        // The wrap of the last column onto column 0 matters only in the second
                        // band, which spans the full ring.
                        if (j == tet.Length - 1)
                            j2 = 0;
                        else
                            j2 = j + 1;
                        GetCoordinate(ReferenceSystem, nn, p1, tt, a1, gam, tet, jj, j2, out QCuptemp[1], out NCuptemp[1]);
                        LastKey++;
                        myNode = new Objects.Node(LastKey, QCuptemp[1]);
                        myNode.LayerKey = layerNodi;
                        NodeKeys_Quad[1] = LastKey;
                        tempSortedElements.Add(LastKey, myNode);
                        spess[1] = GetThickness(ThicknessBase, ThicknessKey, beta, NCuptemp[1], ThicknessLaw);

                        GetCoordinate(ReferenceSystem, nn, p1, tt, a1, gam, tet, jj + 1, j2, out QCuptemp[2], out NCuptemp[2]);
                        LastKey++;
                        myNode = new Objects.Node(LastKey, QCuptemp[2]);
                        myNode.LayerKey = layerNodi;
                        NodeKeys_Quad[2] = LastKey;
                        tempSortedElements.Add(LastKey, myNode);
                        spess[2] = GetThickness(ThicknessBase, ThicknessKey, beta, NCuptemp[2], ThicknessLaw);
                        LastKey++;

                        myQuad = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem, parentKeyGroup, MaterialKey, NodeKeys_Quad[0], NodeKeys_Quad[1], NodeKeys_Quad[2], NodeKeys_Quad[3], NCuptemp[0], NCuptemp[1], NCuptemp[2], NCuptemp[3], spess[0], spess[1], spess[2], spess[3]);

                        List<Node> nodes = new List<Node>();
                        tempSortedElements.TryGetValue(NodeKeys_Quad[0], out Element node);
                        nodes.Add(node.GetAs<Node>());
                        tempSortedElements.TryGetValue(NodeKeys_Quad[1], out node);
                        nodes.Add(node.GetAs<Node>());
                        tempSortedElements.TryGetValue(NodeKeys_Quad[2], out node);
                        nodes.Add(node.GetAs<Node>());
                        tempSortedElements.TryGetValue(NodeKeys_Quad[3], out node);
                        nodes.Add(node.GetAs<Node>());
                        myQuad.SetGeometry(nodes, true);
                        tempSortedElements.Add(LastKey, myQuad);
                    }
                }
            }

            // Fills the staircase edges next to the plane with triangles; spess still holds the
            // corner thicknesses of the last quad built above.
            MakeVertex(ref tempSortedElements, ReferenceSystem, nn, p1, tt, a1, gam, tet, Ntet_sez, tpf, ref LastKey, layerNodi, parentKeyGroup, parentKey, parentTypeElem, MaterialKey, spess);
            return tempSortedElements;
        }
        /// <summary>
        /// Meshes four pieces, one per quarter turn, each cut by the vertical plane through the
        /// base-ellipse points at 3π/4 and 5π/4, which is x = −ray1/√2 in that quarter's frame.
        /// </summary>
        public static SortedList<int, Element> AddPennacchio(CancellationToken ct, ref ModelLibrary.Collections AllCollections, Dome mydome)
        {
            SortedList<int, Element> tempSortedElements = new SortedList<int, Element>();
            var nodo0 = AllCollections.Nodes.Get(mydome.NodeKeys[0]);
            var nodo1 = AllCollections.Nodes.Get(mydome.NodeKeys[1]);
            Vector3 QCDOWN = nodo0.GetAs<Objects.Node>().Point;
            Vector3 QCUP = nodo1.GetAs<Objects.Node>().Point;
            
            float h = Math.Min(mydome.Zsup, (QCUP.Z - QCDOWN.Z));
            float ray1 = mydome.Ray1;
            float ray2 = mydome.Ray2;
            float ray1top = mydome.GetR1top();
            float ray2top = mydome.GetR2top();
            float alpha = Math.Min(mydome.Alpha, 89.9f);


            // alphaMin uses ray1 and ray1top only, including for the quarters that are meshed with
            // ray2.
            float alphaMin = UtilityLibrary.Matematics.Operations.Atand(h / (ray1 - ray1top)) + 1f;
            if (alpha < alphaMin)
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Alfa " + alpha.ToString() + "° is minor than " + alphaMin.ToString() + "°. Alfa will be set to " + alphaMin.ToString() + "°", UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                alpha = alphaMin;
                mydome.Alpha = alpha;
            }

            alpha = alpha * (float)Math.PI / 180;

            if (ray1 < ray1top)
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Ray1 " + ray1.ToString() + " cm is minor than Ray1top " + ray1top.ToString() + "cm. Ray1top will be set to " + (ray1 - 1).ToString() + " cm.", UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                ray1top = ray1 - 1;
                mydome.Alpha = alpha * 180 / (float)Math.PI;
            }
            // Parameters 3π/4 and 5π/4 give plane points (−ray1/√2, ±ray2/√2, 0).
            float teta0 = (float)Math.PI * 3f / 4f;
            float teta1 = (float)Math.PI * 5f / 4f;
            int layerNodi = 1;

            float QuadLengthMax;
            int NminORIZZONTALE, NminVERTICAL;
            if (mydome.IsGeometryCustomized)
            {
                QuadLengthMax = mydome.QuadLengthMax;
                NminORIZZONTALE = mydome.QuadNumMinHorizontal;
                NminVERTICAL = mydome.QuadNumMinVertical;
            }
            else
            {
                QuadLengthMax = DomeMesher.QuadLengthMax;
                NminORIZZONTALE = QuadNumMinHorizontal;
                NminVERTICAL = QuadNumMinVertical;
            }

            // Working frame built from the dome's reference system; it is rotated between the
            // calls so that each call meshes the next quarter.
            ReferenceSystem OriginalReferenceSystem = new ReferenceSystem(mydome.ReferenceSystem);

            // Quarters alternate between (ray1, ray1top, ray2) and (ray2, ray2top, ray1), so the
            // radius placed on the local x axis changes with each RotateZ(90).
            AddPennacchio1(ref tempSortedElements, ct, mydome.Key, mydome.TypeElem, mydome.LayerKey, layerNodi, mydome.MaterialKey, OriginalReferenceSystem, h, ray1, ray1top, ray2, alpha, teta0, teta1, QuadLengthMax, mydome.ThicknessBottom, QuadLengthMax, NminVERTICAL, NminORIZZONTALE);
            OriginalReferenceSystem.RotateZ(90);
            AddPennacchio1(ref tempSortedElements, ct, mydome.Key, mydome.TypeElem, mydome.LayerKey, layerNodi, mydome.MaterialKey, OriginalReferenceSystem, h, ray2, ray2top, ray1, alpha, teta0, teta1, QuadLengthMax, mydome.ThicknessBottom, QuadLengthMax, NminVERTICAL, NminORIZZONTALE);
            OriginalReferenceSystem.RotateZ(90);
            AddPennacchio1(ref tempSortedElements, ct, mydome.Key, mydome.TypeElem, mydome.LayerKey, layerNodi, mydome.MaterialKey, OriginalReferenceSystem, h, ray1, ray1top, ray2, alpha, teta0, teta1, QuadLengthMax, mydome.ThicknessBottom, QuadLengthMax, NminVERTICAL, NminORIZZONTALE);
            OriginalReferenceSystem.RotateZ(90);
            AddPennacchio1(ref tempSortedElements, ct, mydome.Key, mydome.TypeElem, mydome.LayerKey, layerNodi, mydome.MaterialKey, OriginalReferenceSystem, h, ray2, ray2top, ray1, alpha, teta0, teta1, QuadLengthMax, mydome.ThicknessBottom, QuadLengthMax, NminVERTICAL, NminORIZZONTALE);

            return tempSortedElements;
        }
        private static void AddPennacchio1(ref SortedList<int, Element> tempSortedElements, CancellationToken ct, int parentKey, ElementTypeEnum parentTypeElem, int parentKeyGroup, int KeyGroupNodi, int MaterialKey, ReferenceSystem ReferenceSystem,
            float h, float ray1, float ray1top, float ray2, float alpha, float teta0, float teta1, float tollZona2, float Thickness, float _QuadLengthMax, int _QuadNumMinVertical, int _QuadNumMinHorizzontal
            )
        {
            // Numbering continues after the elements already in the list. Each call uses every key
            // from Count + 1 upward without gaps, so Count is always the last key used and the
            // four calls never collide.
            int LastKey = tempSortedElements.Count;
            float[] spess = new float[4];
            for (int i = 0; i < 4; ++i) spess[i] = Thickness;
            SortedList<float, int> ListaQuadNei_QUADS = new SortedList<float, int>();
            Vector3 P1 = new Vector3(ray1 * (float)Math.Cos(teta0), ray2 * (float)Math.Sin(teta0), 0);
            Vector3 P2 = new Vector3(ray1 * (float)Math.Cos(teta1), ray2 * (float)Math.Sin(teta1), 0);
            Vector3 P3 = P1 + Vector3.UnitZ;
            
            // Same ellipsoid fit, band split and row angles as the private
            // AddDomeLimitedByVerticalPlane.
            float a1 = ray1 * (float)(Math.Pow(h, 2)) / (float)((Math.Pow(ray1, 2) - Math.Pow(ray1top, 2)) * Math.Tan(alpha) - (2 * h * ray1));
            float st1 = (float)(ray1 * (ray1 * Math.Tan(alpha) + a1) / Math.Tan(alpha));
            float nn = (float)Math.Sqrt(st1);
            st1 = a1 * (ray1 * (float)Math.Tan(alpha) + a1);
            float tt = (float)Math.Sqrt(st1);
            float p1 = ray2 * tt / (float)Math.Sqrt(Math.Pow(tt, 2) - Math.Pow(a1, 2));
            float phi_ball = (float)Math.Atan(Math.Sqrt(a1 / (ray1 * (float)Math.Tan(alpha))));
            float phi_ell = (float)Math.Atan((a1 + h) / ray1top * Math.Sqrt(ray1 / (a1 * (float)Math.Tan(alpha))));

            Vector3 q1 = new Vector3();
            UtilityLibrary.Matematics.Operations.FindIntersectionEllipsoidAndPlane_GetPointAtZmax(nn, p1, tt, P1, P2, P3, out q1);

            float ALPHA = (float)Math.Atan(q1.Z / Math.Sqrt(Math.Pow(q1.X, 2) + Math.Pow(q1.Y, 2)));
            float lt = UtilityLibrary.Matematics.Operations.GetTetaAngleEllipseFromAlfaAngle(tt, nn, ALPHA);

            float[] teta_gamma;
            int L;
            if (h - q1.Z < tollZona2)
            {
                L = 1;
                teta_gamma = new float[L + 1];
                teta_gamma[0] = phi_ball;
                teta_gamma[1] = lt;
            }
            else
            {
                L = 2;
                teta_gamma = new float[L + 1];
                teta_gamma[0] = phi_ball;
                teta_gamma[1] = lt;
                teta_gamma[2] = phi_ell;
            }

            float[] teta_crit;
            UtilityLibrary.Matematics.Operations.FindIntersectionEllipsoidAndPlane_GetPointsForPennacchio(nn, p1, tt, P1, P2, P3, phi_ball, lt, _QuadLengthMax, out teta_crit);

            int ntheta = 0;
            int[] quadNeiORIZZONTALE = new int[L];
            float[] Lquad = new float[L];
            for (int i = 0; i < L; i++)
            {
                Lquad[i] = UtilityLibrary.Matematics.Operations.LArcoEllisse(teta_gamma[i], teta_gamma[i + 1], nn, tt);
                if (i == 0)
                    quadNeiORIZZONTALE[i] = Math.Max(1, teta_crit.Length - 1);
                else
                    quadNeiORIZZONTALE[i] = Math.Max(_QuadNumMinVertical, (int)Math.Round(Lquad[i] / _QuadLengthMax));
                ntheta += quadNeiORIZZONTALE[i];
            }

            float[] teta_all = new float[ntheta + 1];
            teta_all[0] = phi_ball;
            teta_all[ntheta] = phi_ell;
            int itheta = 0;
            
            for (int i = 1; i < teta_crit.Length; i++)
            {
                teta_all[++itheta] = teta_crit[i];
            }
            teta_crit = null;
            for (int i = 1; i < quadNeiORIZZONTALE.Length; i++)
            {
                float DL = Lquad[i] / quadNeiORIZZONTALE[i];
                for (int j = 1; j <= quadNeiORIZZONTALE[i]; j++)
                {
                    teta_all[++itheta] = teta_gamma[i] + (teta_gamma[i + 1] - teta_gamma[i]) * j / quadNeiORIZZONTALE[i];
                    float tol1 = 1;
                    while (Math.Abs(tol1) > toll)
                    {
                        tol1 = (float)(j * DL - UtilityLibrary.Matematics.Operations.LArcoEllisse(teta_gamma[i], teta_all[itheta], nn, tt)) / (float)(Math.Sqrt(Math.Pow(nn * Math.Sin(teta_all[itheta]), 2) + Math.Pow(tt * Math.Cos(teta_all[itheta]), 2)));
                        teta_all[itheta] += tol1;
                    }
                }
            }


            SortedList<float, Vector3> tofix = new SortedList<float, Vector3>();
            Vector3 I_1 = new Vector3();
            Vector3 I_2 = new Vector3();
            itheta = 0;
            // Same crossing collection as the cut dome: both plane points per first-band row
            // become base-ellipse parameters, sorted and deduplicated by angle, with near pairs
            // merged.
            for (int j = 0; j <= quadNeiORIZZONTALE[0]; j++)
            {
                float teta_ball = teta_all[itheta];
                float zz = tt * (float)Math.Sin(teta_ball);
                UtilityLibrary.Matematics.Operations.FindIntersectionEllipsoidAndPlane_GetPointsAtZfixed(nn, p1, tt, P1, P2, P3, zz, out I_1, out I_2);
                float aa = UtilityLibrary.Matematics.Operations.GetTetaAngleEllipseFromPoint(nn, p1, I_1, PlaneEnum.XY);
                float bb = UtilityLibrary.Matematics.Operations.GetTetaAngleEllipseFromPoint(nn, p1, I_2, PlaneEnum.XY);
                if (Math.Abs(aa - bb) < 0.001f) { aa = (aa + bb) / 2; bb = aa; }

                if (!tofix.ContainsKey(aa)) tofix.Add(aa, I_1);
                if (!tofix.ContainsKey(bb)) tofix.Add(bb, I_2);
                itheta++;
            }
            float[] tpf = tofix.Keys.ToArray();
            L = tofix.Count;
            tofix = null;
            float[] csez = new float[L];
            // Unlike the cut dome, no wrap-around arc is inserted: tet is tpf rotated to start at
            // the middle crossing, so L = 5 gives [t2, t3, t4, t0, t1].
            int Ntet_sez = (L - 1) / 2;
            if ((L - 1) % 2 != 0)
                EventLoggerAndDebug.MessageBoxWindow.Show("Errore: npf non è dispari, npf = " + L.ToString(), UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            itheta = 0;
            for (int i = Ntet_sez; i < L; ++i)
            {
                csez[itheta++] = tpf[i];
            }
            for (int i = 0; i < Ntet_sez; ++i)
            {
                csez[itheta++] = tpf[i];
            }


            float[] gam = teta_all;
            float[] tet = csez;
            for (int II = 0; II < quadNeiORIZZONTALE.Length; II++)
            {
                int IIP1, IIPN1;
                if (II == 0)
                {
                    // Band 0 starts at row 1 here; MakeVertex adds triangles between rows j and j
                    // + 1 for j below Ntet_sez.
                    IIP1 = 1;
                    IIPN1 = quadNeiORIZZONTALE[II];
                }
                else {
                    IIP1 = quadNeiORIZZONTALE[II - 1];
                    IIPN1 = IIP1 + quadNeiORIZZONTALE[II];
                }
                for (int j = IIP1; j < IIPN1; j++)
                {
                    // Two strips per row grow outward from the middle, covering cells max(0,
                    // Ntet_sez − j)..Ntet_sez − 1 and Ntet_sez + 1..min(Ntet_sez + j, tet.Length −
                    // 1). With Ntet_sez = 2, row 1 gives cells 1 and 3 and row 2 gives 0, 1, 3 and
                    // 4; cell 2, between t4 and t0, is never meshed.
                    int k0 = Ntet_sez - j < 0 ? 0 : Ntet_sez - j;
                    int k1 = Ntet_sez;
                    MakeQuads(ref tempSortedElements, k0, k1, ReferenceSystem, nn, p1, tt, a1, gam, tet, j, ref LastKey, KeyGroupNodi, parentKeyGroup, parentKey, parentTypeElem, MaterialKey, spess);
                    k0 = Ntet_sez + 1;
                    k1 = Ntet_sez + 1 + j < tet.Length ? Ntet_sez + 1 + j : tet.Length;
                    MakeQuads(ref tempSortedElements, k0, k1, ReferenceSystem, nn, p1, tt, a1, gam, tet, j, ref LastKey, KeyGroupNodi, parentKeyGroup, parentKey, parentTypeElem, MaterialKey, spess);
                }
            }
            // The edge triangles use the constant thickness, because spess is never changed in
            // this method.
            MakeVertex(ref tempSortedElements, ReferenceSystem, nn, p1, tt, a1, gam, tet, Ntet_sez, tpf, ref LastKey, KeyGroupNodi, parentKeyGroup, parentKey, parentTypeElem, MaterialKey, spess);
        }
        /// <summary>
        /// Builds 2·Ntet_sez triangles, stored as quads. For rows j and j + 1, one triangle uses
        /// tpf columns j and j + 1 counted from the start, and the other uses tpf.Length − 1 − j
        /// and the column before it, counted from the end. Columns index tpf, not the reordered tet
        /// array.
        /// </summary>
        private static void MakeVertex(ref SortedList<int, Element> tempSortedElements, ReferenceSystem ReferenceSystem, float a1, float b1, float c1, float p, float[] gam, float[] tet_all, int Ntet_sez, float[] tpf, ref int lastKey, int KeyGroupNodi, int parentKeyGroup, int parentKey, ElementTypeEnum parentTypeElem,
            int MaterialKey, float[] thickness)
        {

            Vector3[] xyz_all = new Vector3[4];
            Vector3[] xyz_nx_all = new Vector3[4];
            int[] NodeKeys_Quad = new int[4];
            Node myNode;
            Quad myQuad;
            for (int j = 0; j < Ntet_sez; j++)
            {
                for (int i = 0; i < 2; i++)
                {
                    int j0, j1, ii0, ii1;
                    if (i == 0)
                    {
                        j0 = j;
                        j1 = j + 1;
                        ii0 = j;
                        ii1 = j + 1;
                    }
                    else
                    {
                        j0 = tpf.Length - j - 1;
                        j1 = j0 - 1;
                        ii0 = j;
                        ii1 = j + 1;
                    }
                    GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tpf, ii0, j0, out xyz_all[0], out xyz_nx_all[0]);
                    lastKey++;
                    myNode = new Objects.Node(lastKey, xyz_all[0]);
                    myNode.LayerKey = KeyGroupNodi;
                    NodeKeys_Quad[0] = lastKey;
                    tempSortedElements.Add(lastKey, myNode);

                    if (i == 0)
                        GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tpf, ii1, j1, out xyz_all[1], out xyz_nx_all[1]);
                    else
                        GetCoordinate(ReferenceSystem,a1, b1, c1, p, gam, tpf, ii1, j0, out xyz_all[1], out xyz_nx_all[1]);
                    lastKey++;
                    myNode = new Objects.Node(lastKey, xyz_all[1]);
                    myNode.LayerKey = KeyGroupNodi;
                    NodeKeys_Quad[1] = lastKey;
                    tempSortedElements.Add(lastKey, myNode);
                    if (i == 0)
                        GetCoordinate(ReferenceSystem,a1, b1, c1, p, gam, tpf, ii1, j0, out xyz_all[2], out xyz_nx_all[2]);
                    else
                        GetCoordinate(ReferenceSystem,a1, b1, c1, p, gam, tpf, ii1, j1, out xyz_all[2], out xyz_nx_all[2]);

                    lastKey++;
                    myNode = new Objects.Node(lastKey, xyz_all[2]);
                    myNode.LayerKey = KeyGroupNodi;
                    NodeKeys_Quad[2] = lastKey;
                    tempSortedElements.Add(lastKey, myNode);

                    // Corner 3 repeats corner 2's key, position and normal, so the quad
                    // degenerates to a triangle and only three nodes are created.
                    NodeKeys_Quad[3] = NodeKeys_Quad[2];
                    xyz_all[3] = xyz_all[2];
                    xyz_nx_all[3] = xyz_nx_all[2];
                    lastKey++;
                    myQuad = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem, parentKeyGroup, MaterialKey, NodeKeys_Quad[0], NodeKeys_Quad[1], NodeKeys_Quad[2], NodeKeys_Quad[3], xyz_nx_all[0], xyz_nx_all[1], xyz_nx_all[2], xyz_nx_all[3], thickness[0], thickness[1], thickness[2], thickness[3]);

                    List<Node> nodes = new List<Node>();
                    tempSortedElements.TryGetValue(NodeKeys_Quad[0], out Element node);
                    nodes.Add(node.GetAs<Node>());
                    tempSortedElements.TryGetValue(NodeKeys_Quad[1], out node);
                    nodes.Add(node.GetAs<Node>());
                    tempSortedElements.TryGetValue(NodeKeys_Quad[2], out node);
                    nodes.Add(node.GetAs<Node>());
                    tempSortedElements.TryGetValue(NodeKeys_Quad[3], out node);
                    nodes.Add(node.GetAs<Node>());
                    myQuad.SetGeometry(nodes, true);
                    tempSortedElements.Add(lastKey, myQuad);
                }

            }
        }
        /// <summary>
        /// Appends one quad per column k in [k0, k1) between rows j and j + 1, with fresh nodes for
        /// each cell, and advances the shared lastKey by five per cell; an empty range adds
        /// nothing.
        /// </summary>
        private static void MakeQuads(ref SortedList<int, Element> tempSortedElements, int k0, int k1, ReferenceSystem ReferenceSystem, float a1,  float b1, float c1, float p, float[] gam, float[] tet_all, int j, ref int lastKey,
            int GroupNodi, int keyGroup, int parentKey, ElementTypeEnum parentTypeElem,
            int MaterialKey, float[] thickness)
        {
            Vector3[] xyz_all = new Vector3[4];
            Vector3[] xyz_nx_all = new Vector3[4];
            int[] NodeKeys_Quad = new int[4];
            Node myNode;
            Quad myQuad;

            for (int k = k0; k < k1; k++)
            {
                GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam,tet_all,  j, k, out xyz_all[0], out xyz_nx_all[0]);
                lastKey++;
                myNode = new Objects.Node(lastKey, xyz_all[0]);
                myNode.LayerKey = GroupNodi;
                NodeKeys_Quad[0] = lastKey;
                tempSortedElements.Add(lastKey, myNode);

                GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tet_all, j + 1, k, out xyz_all[3], out xyz_nx_all[3]);
                lastKey++;
                myNode = new Objects.Node(lastKey, xyz_all[3]);
                myNode.LayerKey = GroupNodi;
                NodeKeys_Quad[3] = lastKey;
                tempSortedElements.Add(lastKey, myNode);
                int kNext;
                // The last column pairs with column 0, closing the ring when a strip reaches the
                // end of tet_all.
                if (k == tet_all.Length - 1)
                    kNext = 0;
                else
                    kNext = k + 1;
                GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tet_all, j, kNext, out xyz_all[1], out xyz_nx_all[1]);
                lastKey++;
                myNode = new Objects.Node(lastKey, xyz_all[1]);
                myNode.LayerKey = GroupNodi;
                NodeKeys_Quad[1] = lastKey;
                tempSortedElements.Add(lastKey, myNode);

                GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tet_all, j + 1, kNext, out xyz_all[2], out xyz_nx_all[2]);
                lastKey++;
                myNode = new Objects.Node(lastKey, xyz_all[2]);
                myNode.LayerKey = GroupNodi;
                NodeKeys_Quad[2] = lastKey;
                tempSortedElements.Add(lastKey, myNode);
                lastKey++;
                myQuad = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem, keyGroup, MaterialKey, NodeKeys_Quad[0], NodeKeys_Quad[1], NodeKeys_Quad[2], NodeKeys_Quad[3], xyz_nx_all[0], xyz_nx_all[1], xyz_nx_all[2], xyz_nx_all[3], thickness[0], thickness[1], thickness[2], thickness[3]);
                List<Node> nodes = new List<Node>();
                tempSortedElements.TryGetValue(NodeKeys_Quad[0], out Element node);
                nodes.Add(node.GetAs<Node>());
                tempSortedElements.TryGetValue(NodeKeys_Quad[1], out node);
                nodes.Add(node.GetAs<Node>());
                tempSortedElements.TryGetValue(NodeKeys_Quad[2], out node);
                nodes.Add(node.GetAs<Node>());
                tempSortedElements.TryGetValue(NodeKeys_Quad[3], out node);
                nodes.Add(node.GetAs<Node>());
                myQuad.SetGeometry(nodes, true);
                tempSortedElements.Add(lastKey, myQuad);
            }
        }
        
        /// <summary>
        /// Float wrappers over System.Math that cast the double result back to float; sign returns
        /// −1, 0 or 1 as a float.
        /// </summary>
        private static float sqrt(float x) { return (float)Math.Sqrt(x); }
        private static float sq(float x) { return (float)Math.Pow(x,2); }
        private static float tan(float x) { return (float)Math.Tan(x); }
        private static float atan(float x) { return (float)Math.Atan(x); }
        private static float sin(float x) { return (float)Math.Sin(x); }
        private static float cos(float x) { return (float)Math.Cos(x); }
        private static float sign(float x) { return Math.Sign(x); }

        /// <summary>
        /// Forwards to the overload below with the dome's reference system.
        /// </summary>
        private static void GetCoordinate(Dome mydome, float a1, float b1, float c1, float p, float[] gam, float[] tet, int II, int JJ, out Vector3 QCup, out Vector3 NCup)
        {
            GetCoordinate(mydome.ReferenceSystem, a1, b1, c1, p, gam, tet, II, JJ, out QCup, out NCup);
        }
        /// <summary>
        /// Point on the ellipsoid with semi-axes a1 (x), b1 (y), c1 (z) and centre at local z = −p,
        /// at meridian angle gam[II] and ring parameter tet[JJ]: (a1 cos γ cos τ, b1 cos γ sin τ,
        /// c1 sin γ − p). With a1 = b1 = c1 = 1, p = 0, γ = 0 and τ = π/2 this gives (0, 1, 0) with
        /// normal (0, 1, 0).
        /// </summary>
        internal static void GetCoordinate(ReferenceSystem ReferenceSystem, float a1, float b1, float c1, float p, float[] gam, float[] tet, int II, int JJ, out Vector3 QCup, out Vector3 NCup)
        {
            float _z = c1 * (float)Math.Sin(gam[II]);
            float _x = a1 * (float)Math.Cos(gam[II]);
            float _y = b1 * (float)Math.Cos(gam[II]);
            float _xTe = _x * (float)Math.Cos(tet[JJ]);
            float _xTs = _y * (float)Math.Sin(tet[JJ]);
            QCup = new Vector3(_xTe, _xTs, _z - p);
            // The normal is the gradient of the ellipsoid equation, which needs the unshifted z,
            // normalised to unit length.
            NCup = new Vector3(_xTe / (float)Math.Pow(a1, 2), _xTs / (float)Math.Pow(b1, 2), _z / (float)Math.Pow(c1, 2));
            NCup.Normalize();
            // Position and direction go through separate reference-system conversions.
            QCup = ReferenceSystem.GetVector3InGlobalReferenceSystem(QCup);
            NCup = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(NCup);
        }
        /// <summary>
        /// ThicknessKey is returned only for a normal exactly equal to UnitZ; otherwise
        /// ThicknessLaw is applied to the normal's elevation.
        /// </summary>
        private static float GetThickness(float ThicknessBase, float ThicknessKey, float Alfa0, Vector3 Normal, ThicknessLawEnum ThicknessLaw)
        {
            float thickness = 0;
            if (Normal.Equals(Vector3.UnitZ)) thickness = ThicknessKey;
            else
            {
                Vector3 normPart = Normal;
                normPart.Z = 0;
                // The dot product with the normal's horizontal part is nx² + ny², so for a unit
                // normal Alfa = acos(horizontal length) is its elevation: 0 when horizontal and
                // π/2 when vertical. The clamp keeps Acos defined under rounding.
                float Alfa = (float)Math.Sqrt(Vector3.Dot(Normal, normPart));
                if (Alfa > 1) Alfa = 1;
                if (Alfa < -1) Alfa = -1;
                Alfa = (float)Math.Acos(Alfa);
                switch (ThicknessLaw)
                {
                    case ThicknessLawEnum.Constant:
                        thickness = ThicknessBase; break;
                    // Straight line from ThicknessBase at Alfa0 to ThicknessKey at π/2: with base
                    // 30, key 20, Alfa0 = π/6 and Alfa = π/3 it gives −10/(π/3)·(π/6) + 30 = 25.
                    // Laws not listed here leave the thickness at 0.
                    case ThicknessLawEnum.Linear:
                        {
                            float y0 = ThicknessBase;
                            float y1 = ThicknessKey;
                            float x1 = (float)Math.PI / 2f;
                            float m = y0;
                            thickness = (y1 - y0) / (x1 - Alfa0) * (Alfa - Alfa0) + m;
                            break;
                        }
                }
                // A NaN thickness is written to the console and still returned.
                if (float.IsNaN(thickness)) System.Console.WriteLine("aaaa");
            }
            return thickness;
        }
        /// <summary>
        /// Variant used by AddDomeIncompleted: Alfa0 is 0, and the angle range is the angle between
        /// the top and base normals instead of π/2 − Alfa0.
        /// </summary>
        private static float GetThickness(float ThicknessBase, float ThicknessKey, Vector3 Normal, Vector3 NormalBase, Vector3 NormalTop, ThicknessLawEnum ThicknessLaw)
        {
            float thickness = 0;
            if (Normal.Equals(Vector3.UnitZ)) thickness = ThicknessKey;
            else
            {
                Vector3 normPart = Normal;
                normPart.Z = 0;
                // For a unit normal, sqrt(1 − nz²) is its horizontal length, so Alfa is again the
                // normal's elevation.
                float Alfa = (float)Math.Acos(Operations.sqrt(1-Normal.Z*Normal.Z));
                float Alfa0 = 0;
                // x1 is the angle between the base and top normals. Base (1, 0, 0) and top (0, 0,
                // 1) give π/2, so a normal at 45° gets the mean of the two thicknesses; parallel
                // normals give x1 = 0, which the linear law divides by.
                float x1 = Vector3.Dot(NormalTop, NormalBase);
                if (x1 > 1) x1 = 1;
                if (x1 < -1) x1 = -1;
                x1 = (float)Math.Acos(x1);
                switch (ThicknessLaw)
                {
                    case ThicknessLawEnum.Constant:
                        thickness = ThicknessBase; break;
                    case ThicknessLawEnum.Linear:
                        {
                            float y0 = ThicknessBase;
                            float y1 = ThicknessKey;
                            float m = y0;
                            thickness = (y1 - y0) / (x1 - Alfa0) * (Alfa - Alfa0) + m;
                            break;
                        }
                }
                if (float.IsNaN(thickness)) System.Console.WriteLine("aaaa");
            }
            return thickness;
        }

        /// <summary>
        /// Unit normal in the XY plane to the ellipse x²/r1² + y²/s1² = 1 at (xx, yy), from its
        /// gradient (2x/r1², 2y/s1²).
        /// </summary>
        private static Vector3 GetNormal(float r1, float s1, float xx, float yy)
        {
            Vector3 NCup = new Vector3(2 * xx / (r1 * r1), 2 * yy / (s1 * s1), 0);
            NCup.Normalize();
            return NCup;
        }
    }
}
