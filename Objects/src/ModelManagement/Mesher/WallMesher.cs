/*
 * Meshes a wall panel into Quad elements: opening corners become nodes, candidate horizontal and
 * vertical segments between corners of different openings are ranked and paired, crossings become
 * new nodes, and each closed four-sided cell is subdivided into quads. MeshGeometryPanel drives
 * this in the panel's local system. It rebuilds the segment net until CheckIntersection forces no
 * preferences and IsValidMesh finds no node on more than two parallel segments, then moves the
 * result to global coordinates. The helpers share one node list in which every Key equals the
 * node's index, so segment and opening keys index it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Objects;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;

namespace ModelManagement.Mesher
{
    public static class WallMesher
    {
        /// <summary>
        /// Forwards to UtilityLibrary.DefaultValues.WallMesherQuadLengthMax, so a value set here or
        /// through QuadLengthMax changes the shared default for every reader of it.
        /// MeshGeometryPanel takes it as the largest quad edge unless the panel is customized.
        /// </summary>
        private static float _QuadLengthMax
        {
            get
            {
                return UtilityLibrary.DefaultValues.WallMesherQuadLengthMax;
            }
            set
            {
                UtilityLibrary.DefaultValues.WallMesherQuadLengthMax = value;
            }
        }
        /// <summary>
        /// Forwards to the shared WallMesherPendenzaMax default.
        /// CheckIfOpeningsAreIntersectedByThisSegment multiplies it by Operations.deg2rad and
        /// compares it with a candidate's angle from the vertical or horizontal, so it is read as
        /// degrees; for example 10 rejects a vertical candidate whose sideways run exceeds about
        /// 0.176 times its rise.
        /// </summary>
        private static float _pendenzaMax
        {
            get
            {
                return UtilityLibrary.DefaultValues.WallMesherPendenzaMax;
            }
            set
            {
                UtilityLibrary.DefaultValues.WallMesherPendenzaMax = value;
            }
        }
        /// <summary>
        /// Forwards to the shared WallMesherA default. It weights Gamma = a * length + (1 - a) *
        /// sideways offset, so with a = 1 candidates are ranked by length alone and with a = 0 only
        /// by their offset from the exact vertical or horizontal.
        /// </summary>
        private static float _a
        {
            get
            {
                return UtilityLibrary.DefaultValues.WallMesherA;
            }
            set
            {
                UtilityLibrary.DefaultValues.WallMesherA = value;
            }
        }
        /// <summary>
        /// Read-only distance under which two points count as the same place: TryAddNodoOfOpening
        /// merges corners with it, CheckIntersectionUtility reuses segment ends with it, GeneraQuad
        /// skips collapsed cells with it and MeshGeometryPanel matches panel end corners with it.
        /// </summary>
        private static float _tollerance
        {
            get { return UtilityLibrary.DefaultValues.ToleranceNode; }
        }

        /// <summary>
        /// Imposta la dimensione massima di ogni QUAD bordo di un elemento in fase di mesh
        /// </summary>
        /// <returns>
        /// La dimensione massima di ogni QUAD bordo di un elemento in fase di mesh
        /// </returns>
        public static float QuadLengthMax
        {
            get { return _QuadLengthMax; }
            set { _QuadLengthMax = value; }
        }

        /// <summary>
        /// Imposta la pendenza massima per arrotondare i tratti di bordo di un elemento superficie in fase di mesh
        /// </summary>
        /// <returns>
        /// La pendenza massima per arrotondare i tratti di bordo di un elemento superficie in fase di mesh
        /// </returns>
        public static float PendenzaMax
        {
            get { return _pendenzaMax; }
            set { _pendenzaMax = value; }
        }

        /// <summary>
        /// Imposta il peso del compromesso fra lunghezza massima dei tratti e deviazione dalla stessa orizzontale o verticale del tratto che giunge ad un determinato nodo;
        /// = 1 indica che vuole ottenere la minima deviazione rispetto all'ortogonalità
        /// = 0 indica che vuole ottenere la minima distanza tra il nodo di origine del tratto e quello di destinazione
        /// </summary>
        /// <returns>
        /// Peso del compromesso fra lunghezza massima dei tratti e deviazione dalla stessa orizzontale o verticale del tratto che giunge ad un determinato nodo
        /// </returns>
        public static float a
        {
            // Writing a also changes the shared default through _a, so every later mesh of any
            // panel uses the new weight.
            get { return _a; }
            set { _a = value; }
        }

        /// <summary>
        /// Contiene un tratto
        /// </summary>
        private class tratto
        {
            #region Private Field
            /// <summary>
            /// Keys of the two end nodes. Every key equals the node's index in the nodi list the
            /// helpers share, so nodi[NodeI] is the start node. For candidates the order matters:
            /// PreferenceAlgorithm reads NodeI as the node that nominates the segment and NodeJ as
            /// the node it points to.
            /// </summary>
            private int _nodeI;
            private int _nodeJ;
            /// <summary>
            /// Set on panel border segments and on opening edges added by
            /// GeneraAllineamentiBordoFinestre; SpezzaTratto copies it to both halves, and a walk
            /// in CheckIntersectionUtility stops after crossing a segment carrying it.
            /// </summary>
            private bool _isLimit;
            /// <summary>
            /// Marks edges of an opening. GeneraQuad counts such sides around a cell and meshes no
            /// cell whose four sides all carry it, which keeps the openings empty.
            /// </summary>
            private bool _isOpening;
            /// <summary>
            /// Ranking value of a candidate, lowest first in PreferenceAlgorithm. It comes from
            /// CheckIfOpeningsAreIntersectedByThisSegment; ForzaPreferenze lowers it to 0, and
            /// segments made by splitting or for borders are created with 0.
            /// </summary>
            private float _gamma;
            #endregion

            #region Public Property
            /// <summary>
            /// tratto è di tipo apertura
            /// </summary>
            public bool IsOpening
            {
                get { return _isOpening; }
                set { _isOpening = value; }
            }
            /// <summary>
            /// Imposta valore wi che fornisce una misura del compromesso fra lunghezza massima dei tratti e deviazione dalla stessa orizzontale o verticale del tratto che giunge ad un determinato nodo;
            /// </summary>
            public float Gamma
            {
                get { return _gamma; }
                set { _gamma = value; }
            }
            /// <summary>
            /// Nodo finale di un tratto
            /// </summary>
            public int NodeJ
            {
                get { return _nodeJ; }
                set { _nodeJ = value; }
            }
            /// <summary>
            /// Nodo iniziale di un tratto
            /// </summary>
            public int NodeI
            {
                get { return _nodeI; }
                set { _nodeI = value; }
            }
            /// <summary>
            /// tratto in posizione di limite
            /// </summary>
            public bool IsLimit
            {
                get
                {
                    return _isLimit;
                }

                set
                {
                    _isLimit = value;
                }
            }
            #endregion

            #region Ctors
            /// <summary>
            /// Crea un NUOVO tratto
            /// </summary>
            /// <param name="nodoI"> Imposta il nodo iniziale dell'elemento tratto </param>
            /// <param name="nodoJ"> Imposta il nodo finale dell'elemento tratto</param>
            /// <param name="Gamma"> Imposta la variabile del del tratto nel framework delle finestre</param>
            /// <param name="IsLimit"> Imposta lo stato di limite del tratto </param>
            /// <param name="IsOpening"> Imposta lo stato di apertura di tratto </param>
            public tratto(int nodoI, int nodoJ, float Gamma, bool IsLimit = false, bool IsOpening = false)
            {
                this._nodeI = nodoI;
                this._nodeJ = nodoJ;
                this._isOpening = IsOpening;
                this._isLimit = IsLimit;
                this._gamma = Gamma;
            }
            #endregion

            #region Public Function
            /// <summary>
            /// Text used in the warning logs of CheckIntersectionUtility when a duplicate segment
            /// is found.
            /// </summary>
            public override string ToString()
            {
                return "NodeI=" + _nodeI.ToString() + ", NodeJ=" + _nodeJ.ToString() + ", IsLimit=" + _isLimit.ToString() + ", IsOpening=" + _isOpening.ToString();
            }
            #endregion
        }
        /// <summary>
        /// Contiene una intersezione
        /// </summary>
        private class Intersection
        {
            #region Private Field
            /// <summary>
            /// Signed offset of Point from the node the scan starts at: Point.X minus its X for
            /// horizontal scans, Point.Y minus its Y for vertical ones. Positive values lie right
            /// or above, which CheckIntersection uses to keep one side and to order crossings by
            /// nearness.
            /// </summary>
            private float _distance;
            /// <summary>
            /// The orthogonal segment crossed at Point; CheckIntersectionUtility splits it there or
            /// reuses one of its ends, and stops the walk if it is a limit.
            /// </summary>
            private tratto _tratto;
            private Vector3 _point;
            #endregion

            #region Public Property
            /// <summary>
            /// Imposta la distanza del punto di intersezione fra tratti dall'estremità sinistra del tratto origine
            /// </summary>
            public float Distance
            {
                get
                {
                    return _distance;
                }

                set
                {
                    _distance = value;
                }
            }
            /// <summary>
            /// Imposta il tratto che interseca quello di origine
            /// </summary>
            public tratto Tratto
            {
                get
                {
                    return _tratto;
                }

                set
                {
                    _tratto = value;
                }
            }
            /// <summary>
            /// Imposta coordinate della intersezioni
            /// </summary>
            public Vector3 Point
            {
                get
                {
                    return _point;
                }

                set
                {
                    _point = value;
                }
            }
            #endregion

            #region Ctors
            /// <summary>
            /// Crea una NUOVA Intersezione
            /// </summary>
            /// <param name="Tratto"> Imposta il tratto che interseca quello di origine </param>
            /// <param name="Point"> Imposta le coordinate del punto intersezione</param>
            /// <param name="Distance"> Imposta la distanza del punto di intersezione fra tratti dall'estremità sinistra del tratto origine</param>
            public Intersection(tratto Tratto, Vector3 Point, float Distance)
            {
                this._tratto = Tratto;
                this._point = Point;
                this._distance = Distance;
            }
            #endregion
        }

        /// <summary>
        /// Esegue la mesh dell'elemento geometria Panel
        /// </summary>
        /// <param name="GP">Elemento Geometria Panel da mesh</param>
        /// <returns>
        /// Esegue la procedura di mesh dell'elemento Geometry Panel e restituisce la lista nodi e quadrilateri da aggiungere al modello
        /// </returns>
        public static SortedList<int, Objects.Element> MeshGeometryPanel(System.Threading.CancellationToken ct, ref Collections collections, GeometryPanel GP)
        {
            // Elements go in with keys 1, 2, 3 and so on without gaps, so Count is the largest key
            // used; GeneraQuad relies on that to pick the next free key.
            SortedList<int, Objects.Element> tempSortedElements = new SortedList<int, Element>();

            GP.IsGeometryModified = false;
            GeometryPanelOperations.ImpostaArretramenti(collections,GP);

            // A customized panel supplies its own maximum quad edge in place of the shared
            // default.
            float quadLenghtMax = _QuadLengthMax;
            if (GP.IsGeometryCustomized)
            {
                quadLenghtMax = GP.QuadLengthMax;
            }

            Vector3[] NodiGP = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                // Corners 0 and 3 are shifted by DuNode1, corners 1 and 2 by DuNode2, then
                // expressed in the panel's alignment system; all later meshing works on X and Y
                // there, with opening Alfa values on X and their Z levels on Y. Edges 0–1 and 2–3
                // become the horizontal border segments, 1–2 and 3–0 the vertical ones.
                NodiGP[i] = GP.ReferenceSystemAlignment.GetVector3InLocalReferenceSystem(collections.Nodes.Get(GP.NodeKeys[i]).GetAs<Node>().Point + ((i == 0 || i == 3) ? GP.DuNode1() : GP.DuNode2()));
            }

            // Offset of corner 0 along Z when Phi is built: half the thickness lost toward the
            // top, signed by the alignment. Example: Thickness 0.5 and ThicknessTop 0.3 give dz =
            // 0.1 for Superiore and -0.1 for Inferiore; Interno and Center give 0, and a top
            // thicker than the base also gives 0 through Math.Max.
            float dz = 0f;
            switch (GP.AlignmentNode1)
            {
                case HorizzontalAlignmentEnum.Interno:
                case HorizzontalAlignmentEnum.Center:
                    dz = 0f;
                    break;
                case HorizzontalAlignmentEnum.Superiore:
                    dz = Math.Max(0, GP.Thickness - GP.ThicknessTop) / 2;
                    break;
                case HorizzontalAlignmentEnum.Inferiore:
                    dz = -Math.Max(0, GP.Thickness - GP.ThicknessTop) / 2;
                    break;
            }
            // Plane through corners 2 and 3 and the shifted corner 0; GeneraQuad projects every
            // cell corner onto it along the panel normal, so the quads lie on this plane rather
            // than at the raw node positions.
            Vector4 Phi = Operations.GetPlane(NodiGP[2], NodiGP[3], NodiGP[0] + new Vector3(0, 0, dz));

            // Panel height in local Y from corner 0 up to corner 3; GetThickness divides by it to
            // taper the thickness, so these two corners must not share Y.
            float H = (NodiGP[3].Y - NodiGP[0].Y);
            List<Node> nodi = null;
            List<tratto> verticali = null;
            List<tratto> orizzontali = null;

            // These lists live across outer passes and only grow: IsValidMesh adds to them, and
            // GeneraAllineamenti passes them to CheckIfOpeningsAreIntersectedByThisSegment, which
            // rejects any candidate with an end contained in them.
            List<Node> NodiDaEscludereVerticalmente = new List<Node>();
            List<Node> NodiDaEscludereOrizzontalmente = new List<Node>();
            bool FindInvalidNode = true;
            int it = 0;
            int itMax = 100;
            // Outer pass: rebuild nodes and segments until IsValidMesh reports nothing, at most
            // itMax = 100 times.
            while (FindInvalidNode && it < itMax)
            {
                FindInvalidNode = false;
                it++;
                nodi = new List<Node>();

                //generazione dei tratti
                List<tratto> verticaliPotenziali = new List<tratto>();
                List<tratto> orizzontaliPotenziali = new List<tratto>();
                verticali = new List<tratto>();
                orizzontali = new List<tratto>();

                // Nodes that PreferenceAlgorithm leaves without a vertical or a horizontal
                // partner; CheckIntersection extends segments from them. The forcing lists come
                // back from CheckIntersection and are applied on the next inner pass.
                List<Node> NodiNonAccoppiatiVert = new List<Node>();
                List<Node> NodiNonAccoppiatiOriz = new List<Node>();
                List<Node> NodiDaForzareLaPreferenzaVert = new List<Node>();
                List<Node> NodiDaForzareLaPreferenzaOriz = new List<Node>();

                //combinazione da scartare
                bool IsNotValidOriz = true;
                bool IsNotValidVert = true;
                // Inner loop: rebuild, then repeat whenever CheckIntersection asks for forced
                // preferences, up to itMax passes. On the first pass nothing is forced yet, so
                // IsNotValidVert only acts as a first-time flag.
                int itInner = 0;
                while (IsNotValidOriz && itInner < itMax)
                {
                    itInner++;
                    IsNotValidOriz = false;
                    nodi.Clear();
                    // Each inner pass starts over: GeneraAllineamenti builds a new nodi list whose
                    // keys restart at 0 and fresh candidate lists, so only the forcing and
                    // exclusion lists carry over from the previous attempt.
                    GeneraAllineamenti(ref collections, GP, NodiGP, NodiDaEscludereVerticalmente, NodiDaEscludereOrizzontalmente, out verticaliPotenziali, out orizzontaliPotenziali, out nodi);
                    if (IsNotValidVert)
                    {
                        IsNotValidVert = false;
                    }
                    else
                    {
                        // Nodes reported by the second CheckIntersection call, which scans
                        // vertically, have every vertical candidate ending at them set to Gamma 0
                        // so PreferenceAlgorithm nominates them first; nodes from the first call
                        // get the same for horizontal candidates.
                        if (NodiDaForzareLaPreferenzaVert.Count > 0)
                        {
                            ForzaPreferenze(GP, true, ref verticaliPotenziali, NodiDaForzareLaPreferenzaVert); ;
                        }
                        if (NodiDaForzareLaPreferenzaOriz.Count > 0)
                        {
                            ForzaPreferenze(GP, false, ref orizzontaliPotenziali, NodiDaForzareLaPreferenzaOriz); ;
                        }
                    }

                    verticali.Clear();
                    orizzontali.Clear();
                    // Vertical pairs are chosen first, against the still empty horizontal list, so
                    // none is split here; the horizontal pass then treats the chosen verticals as
                    // orthogonal and splits both where they cross. Each call replaces its
                    // Effettivi list through ref.
                    PreferenceAlgorithm(ref collections, GP, true, verticaliPotenziali, ref verticali, ref orizzontali, ref nodi, out NodiNonAccoppiatiVert);
                    PreferenceAlgorithm(ref collections, GP, false, orizzontaliPotenziali, ref orizzontali, ref verticali, ref nodi, out NodiNonAccoppiatiOriz);
                    // Opening edges and the four border segments are added only after pairing, so
                    // PreferenceAlgorithm's crossing checks never see them, while
                    // CheckIntersection and GeneraQuad do.
                    GeneraAllineamentiBordoFinestre(collections, GP, NodiGP, ref nodi, ref verticali, ref orizzontali);
                    // First call: from each node without a horizontal partner a horizontal segment
                    // is run across the verticals; the second call does the same vertically.
                    // Either call can instead return nodes whose candidates must be forced, which
                    // starts another inner pass.
                    CheckIntersection(ref collections, GP, NodiGP, true, ref verticali, ref orizzontali, ref NodiNonAccoppiatiOriz, ref nodi, out NodiDaForzareLaPreferenzaOriz);
                    CheckIntersection(ref collections, GP, NodiGP, false, ref orizzontali, ref verticali, ref NodiNonAccoppiatiVert, ref nodi, out NodiDaForzareLaPreferenzaVert);
                    if (NodiDaForzareLaPreferenzaOriz.Count > 0 || NodiDaForzareLaPreferenzaVert.Count > 0)
                    {
                        IsNotValidOriz = true;
                    }
                }
                // A rebuild stopped by the cap leaves CheckIntersection's pass unfinished, so the
                // panel is given up as when the outer cap is reached.
                if (IsNotValidOriz)
                {
                    it = itMax;
                    break;
                }
                // IsValidMesh returns true when the mesh is invalid, after adding the offending
                // nodes to the exclusion lists, so the outer loop runs again with them.
                FindInvalidNode = IsValidMesh(GP, nodi, verticali, orizzontali, ref NodiDaEscludereVerticalmente, ref NodiDaEscludereOrizzontalmente);
            }
            // it equals itMax only when the last allowed pass still produced an invalid mesh or a
            // rebuild hit its cap. In that case no quads are generated.
            if (it < itMax)
            {
                // For opening edges lying on a panel edge, the final segments under them are
                // flagged IsOpening here, before GeneraQuad counts opening sides.
                SetAllineamentiBordoFinestre(collections, GP, NodiGP, nodi, ref verticali, ref orizzontali);
                GeneraQuad(ref collections, GP, Phi, H, quadLenghtMax, ref nodi, ref verticali, ref orizzontali, ref tempSortedElements);

                // Riporto le coordinate dei nodi al RdC globale

                for (int i = 0; i < 4; i++)
                {
                    // Corners are recomputed from the panel's global nodes with the same DuNode
                    // offsets, and Z is dropped so they can be compared with the X and Y of the
                    // global quad nodes.
                    NodiGP[i] = GP.GetNode(collections, (i + 1)).Point + ((i == 0 || i == 3) ? GP.DuNode1() : GP.DuNode2());
                    NodiGP[i].Z = 0f;
                }
                // Cosine between each end normal and the panel normal. A quad corner at an end
                // takes that end's normal and has its thickness divided by this value; with a dot
                // of 0.8 a thickness of 0.3 becomes 0.375.
                float[] dot = new float[2];
                dot[0] = Vector3.Dot(GP.Normals[0], GP.Normal);
                dot[1] = Vector3.Dot(GP.Normals[1], GP.Normal);
                Vector3 normalOut = GP.Normal;

                // SortedList enumerates by ascending key and every quad was added after its four
                // corner nodes, so each quad's nodes are already in global coordinates when the
                // quad is reached.
                foreach (var item in tempSortedElements.Values)
                {
                    if (item is Objects.Node)
                    {
                        Objects.Node n = (Objects.Node)item;
                        n.Point = GP.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(n.Point);
                    }
                    else if (item is Objects.Quad)
                    {
                        Objects.Quad quad = (Objects.Quad)item;
                        List<Objects.Node> newNodes = new List<Objects.Node>();
                        for (int i = 0; i < 4; i++)
                        {
                            Objects.Node n = tempSortedElements[quad.NodeKeys[i]].GetAs<Objects.Node>();
                            newNodes.Add(n);

                            //RIMETTO APPOSTO LE NORMALI
                            Vector3 planePoint = new Vector3(n.X, n.Y, 0);
                            // Matching uses only X and Y within _tollerance: corners at panel
                            // corner 0 take end normal 0, corners at panel corner 1 take end
                            // normal 1, all others the panel normal with thickness unchanged.
                            if (Vector3.Distance(NodiGP[0], planePoint) < _tollerance)
                            {
                                quad.SetNormal(i, GP.Normals[0]);
                                quad.Thickness[i] = quad.Thickness[i] / dot[0];
                            }
                            else if (Vector3.Distance(NodiGP[1], planePoint) < _tollerance)
                            {
                                quad.SetNormal(i, GP.Normals[1]);
                                quad.Thickness[i] = quad.Thickness[i] / dot[1];
                            }
                            else
                            {
                                quad.SetNormal(i, normalOut);
                            }
                        }
                        // The geometry is rebuilt from the rotated nodes, with alerts shown and
                        // outside a solver call.
                        quad.SetGeometry(newNodes, true, false);
                        newNodes = null;
                    }
                }
            }
            else
            {
                EventLoggerAndDebug.Logger.Log("WallMesher>MeshGeometryPanel: GeometryPanel{" + GP.ToString() + "} abort operations because is reached max num of iterations allowed = " + it.ToString(), DebugLevel.Error);
            }

            NodiGP = null;
            return tempSortedElements;
        }

        /// <summary>
        /// Aggiunge la mesh di un quad alla SortedList specificata
        /// </summary>
        /// <param name="n1">I valori dei nodi numerati in negativo devono appartenere al piano di figura dall'ellisse cartesiano della volta, in quando dati globali</param>
        /// <param name="n2">I valori dei nodi numerati in negativo devono appartenere al piano di figura dall'ellisse cartesiano della volta, in quando dati globali</param>
        /// <param name="n3">I valori dei nodi numerati in negativo devono appartenere al piano di figura dall'ellisse cartesiano della volta, in quando dati globali</param>
        /// <param name="n4">I valori dei nodi numerati in negativo devono appartenere al piano di figura dall'ellisse cartesiano della volta, in quando dati globali</param>
        public static void AddQuadMesh(ref SortedList<int, Objects.Element> tempSortedElements, ref int lastKey, int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey,
            Vector3 n1, Vector3 n2, Vector3 n3, Vector3 n4,
            Vector3 Normal1, Vector3 Normal2, Vector3 Normal3, Vector3 Normal4, float Thikness1, float Thikness2, float Thikness3, float Thikness4,
            float QuadLengthMax, bool MeshInUdirection = true, bool MeshInVdirection = true, bool SetGeometryQuad = true, ReferenceSystem rs = null, Objects.ComputationalElements.PConstraint pconstr = null,
            FaceEnum face = default(FaceEnum))
        {
            // Subdivides the quadrilateral n1–n4 into a NumU by NumV grid of Quad elements and
            // adds them with their nodes to tempSortedElements. Each cell gets four new nodes with
            // keys ++lastKey and then the quad the next key, so lastKey comes back advanced by
            // five per cell and neighbouring cells share no nodes. Border corners take normals
            // from Normal1–Normal4, inner ones the plane normal; thicknesses pass through
            // unchanged.
            Vector3 nt1 = Vector3.Zero, nt2 = Vector3.Zero, nt3 = Vector3.Zero, nt4 = Vector3.Zero, N1, N2, N3, N4;
            Vector3[] nodes = new Vector3[4];
            nodes[0] = n1;
            nodes[1] = n2;
            nodes[2] = n3;
            nodes[3] = n4;
            Vector4 Phi = Operations.GetPlane(nodes[0], nodes[1], nodes[2]);
            // A fourth node off the plane of the first three is only logged; meshing goes on with
            // all four nodes.
            if (!Operations.IsPointInPlane(Phi, nodes[3]))
            {
                EventLoggerAndDebug.Logger.Log("Error in VaultMesher>AddQuadMesh: il nodo 4 del quad non appartiene al piano passante per i nodi 1, 2 e 3", DebugLevel.Error);
            }
            int NumU, NumV;

            float[] edgesLengths = new float[4];
            for (int i = 0; i < 4; i++)
            {
                // Edge i runs from node i to node i + 1, wrapping from the fourth node back to the
                // first.
                edgesLengths[i] = (nodes[(i + 1 == 4) ? 0 : i + 1] - nodes[i]).Length();
            }
            if (MeshInUdirection)
            {
                // NumV follows the longer of edges 0 and 2 (n1–n2 and n3–n4), NumU the longer of
                // edges 1 and 3; each ratio is rounded with Math.Round, which sends halves to the
                // even integer, and kept at least 1. Example: edges of 2.6 and 1.2 with
                // QuadLengthMax 1 give NumV = max(3, 1) = 3; a ratio of 2.5 gives 2.
                NumV = Math.Max(1, (int)Math.Round((double)(edgesLengths[0] / QuadLengthMax)));
                NumV = Math.Max(NumV, Math.Max(1, (int)Math.Round((double)(edgesLengths[2] / QuadLengthMax))));
            }
            else
            {
                // With meshing off in one direction the quad stays a single cell that way.
                NumV = 1;
            }
            if (MeshInVdirection)
            {
                NumU = Math.Max(1, (int)Math.Round((double)(edgesLengths[1] / QuadLengthMax)));
                NumU = Math.Max(NumU, Math.Max(1, (int)Math.Round((double)(edgesLengths[3] / QuadLengthMax))));
            }
            else
            {
                NumU = 1;
            }

            edgesLengths = null;

            // The first three plane coefficients serve as the normal of every corner not on the v
            // = 0 or v = NumV sides.
            Vector3 normalOut = new Vector3(Phi.X, Phi.Y, Phi.Z);

            if (rs != null)
            {
                // With a reference system the border normals are rotated into its local axes; node
                // coordinates are used as given.
                Normal1 = rs.GetVector3RotatedToLocalReferenceSystem(Normal1);
                Normal2 = rs.GetVector3RotatedToLocalReferenceSystem(Normal2);
                Normal3 = rs.GetVector3RotatedToLocalReferenceSystem(Normal3);
                Normal4 = rs.GetVector3RotatedToLocalReferenceSystem(Normal4);
            }

            if (pconstr != null)
            {
                // The constraint receives one key slot per grid line along the chosen face: NumV +
                // 1 for Bottom and Top, NumU + 1 for Left and Right; any other face leaves
                // NodeKeys as it was, and the recording below writes into it.
                if (face == FaceEnum.Bottom || face == FaceEnum.Top)
                {
                    pconstr.NodeKeys = new List<int>(Enumerable.Repeat(0, NumV + 1));
                }
                else if (face == FaceEnum.Left || face == FaceEnum.Right)
                {
                    pconstr.NodeKeys = new List<int>(Enumerable.Repeat(0, NumU + 1));
                }
            }

            for (int u = 0; u < NumU; u++)
            {
                for (int v = 0; v < NumV; v++)
                {

                    // Corners of cell (u, v) in the order (v, u), (v + 1, u), (v + 1, u + 1), (v,
                    // u + 1); by the normals chosen below, v = 0 with u = 0 is the n1 corner, v =
                    // NumV is the n2–n3 side and u = NumU the n3–n4 side.
                    Operations.GetCoordinateFromIntrinsecSystem(v, NumV, u, NumU, nodes, out nt1);
                    Operations.GetCoordinateFromIntrinsecSystem(v + 1, NumV, u, NumU, nodes, out nt2);
                    Operations.GetCoordinateFromIntrinsecSystem(v + 1, NumV, u + 1, NumU, nodes, out nt3);
                    Operations.GetCoordinateFromIntrinsecSystem(v, NumV, u + 1, NumU, nodes, out nt4);

                    Objects.Node p1 = new Objects.Node(++lastKey, nt1);
                    tempSortedElements.Add(p1.Key, p1);
                    Objects.Node p2 = new Objects.Node(++lastKey, nt2);
                    tempSortedElements.Add(p2.Key, p2);
                    Objects.Node p3 = new Objects.Node(++lastKey, nt3);
                    tempSortedElements.Add(p3.Key, p3);
                    Objects.Node p4 = new Objects.Node(++lastKey, nt4);
                    tempSortedElements.Add(p4.Key, p4);

                    // The four grid corners get Normal1–Normal4 unchanged; other corners on the v
                    // = 0 side get the normalized mean of Normal1 and Normal4, those on the v =
                    // NumV side the mean of Normal2 and Normal3, and every remaining corner,
                    // including those along u = 0 and u = NumU, gets normalOut.
                    if (u > 0)
                    {
                        if (v > 0)
                        {
                            N1 = normalOut;
                        }
                        else
                        {
                            N1 = Vector3.Normalize((Normal1 + Normal4) / 2);
                        }
                        if (v + 1 < NumV)
                        {
                            N2 = normalOut;
                        }
                        else
                        {
                            N2 = Vector3.Normalize((Normal2 + Normal3) / 2);
                        }
                    }
                    else
                    {
                        if (v > 0)
                        {
                            N1 = normalOut;
                        }
                        else
                        {
                            N1 = Normal1;
                        }
                        if (v + 1 < NumV)
                        {
                            N2 = normalOut;
                        }
                        else
                        {
                            N2 = Normal2;
                        }
                    }
                    if (u + 1 < NumU)
                    {
                        if (v + 1 < NumV)
                        {
                            N3 = normalOut;
                        }
                        else
                        {
                            N3 = Vector3.Normalize((Normal2 + Normal3) / 2);
                        }
                        if (v > 0)
                        {
                            N4 = normalOut;
                        }
                        else
                        {
                            N4 = Vector3.Normalize((Normal1 + Normal4) / 2);
                        }
                    }
                    else
                    {
                        if (v + 1 < NumV)
                        {
                            N3 = normalOut;
                        }
                        else
                        {
                            N3 = Normal3;
                        }
                        if (v > 0)
                        {
                            N4 = normalOut;
                        }
                        else
                        {
                            N4 = Normal4;
                        }
                    }

                    // The Quad comes from the plugin manager factory with the four node keys, the
                    // chosen normals and the four thicknesses as received.
                    Objects.Quad quad = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem,
                        keyGroup, materialKey, p1.Key, p2.Key, p3.Key, p4.Key, N1, N2, N3, N4, Thikness1, Thikness2, Thikness3, Thikness4);

                    if (SetGeometryQuad)
                    {
                        List<Objects.Node> quadNodes = new List<Objects.Node>();
                        quadNodes.Add(p1);
                        quadNodes.Add(p2);
                        quadNodes.Add(p3);
                        quadNodes.Add(p4);
                        // When SetGeometry returns true a warning dialog naming the parent key is
                        // queued through JobDialogs; the quad is still added.
                        if (quad.SetGeometry(quadNodes, false, false))
                        {
                            JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Quad is degenerated! Check geometry of cross vault " + parentKey.ToString() + ".", UtilityLibrary.Software.NameHiStrA));
                        }
                    }

                    // The quad's key follows its four nodes, so in the sorted list it comes after
                    // them.
                    tempSortedElements.Add(++lastKey, quad);

                    if (pconstr != null)
                    {
                        switch (face)
                        {
                            // Bottom writes p4 on every row, so the keys left are those of the
                            // last row u = NumU - 1; the final slot takes p3 of that row's last
                            // cell.
                            case FaceEnum.Bottom:
                                pconstr.NodeKeys[v] = p4.Key;
                                if (v == NumV - 1)
                                {
                                    pconstr.NodeKeys[NumV] = p3.Key;
                                }
                                break;
                            // Top writes only on the first row: p1 at index v and p2 of the last
                            // cell in the final slot.
                            case FaceEnum.Top:
                                if (u > 0)
                                    break;
                                pconstr.NodeKeys[v] = p1.Key;
                                if (v == NumV - 1)
                                {
                                    pconstr.NodeKeys[NumV] = p2.Key;
                                }
                                break;
                            // Left writes only in the first column: p1 at index u and p4 of the
                            // last row in the final slot.
                            case FaceEnum.Left:
                                if (v > 0)
                                    break;
                                pconstr.NodeKeys[u] = p1.Key;
                                if (u == NumU - 1)
                                {
                                    pconstr.NodeKeys[NumU] = p4.Key;
                                }
                                break;
                            // Right writes p2 on every column, so the value kept is from the last
                            // column v = NumV - 1; the final slot takes p3 of the last row.
                            case FaceEnum.Right:
                                pconstr.NodeKeys[u] = p2.Key;
                                if (u == NumU - 1)
                                {
                                    pconstr.NodeKeys[NumU] = p3.Key;
                                }
                                break;
                        }
                    }
                }
            }
        }

        private static void AddQuadMeshForWall(ref SortedList<int, Objects.Element> tempSortedElements, ref int lastKey, int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, Vector3 n1, Vector3 n2, Vector3 n3, Vector3 n4,
            Vector3 Normal1, Vector3 Normal2, Vector3 Normal3, Vector3 Normal4, float ThicknessBottom, float ThicknessTop, float H,
            float QuadLengthMax, bool MeshInUdirection = true, bool MeshInVdirection = true, bool SetGeometryQuad = true, ReferenceSystem rs = null)
        {
            // Grid subdivision used by GeneraQuad for wall cells: same splitting and key numbering
            // as AddQuadMesh, but counts are rounded with Operations.Arrotonda, every corner gets
            // Normal1, and each node's thickness comes from its height through GetThickness.
            Vector3[] nodes = new Vector3[4];
            nodes[0] = n1;
            nodes[1] = n2;
            nodes[2] = n3;
            nodes[3] = n4;
            Vector4 Phi = Operations.GetPlane(nodes[0], nodes[1], nodes[2]);
            if (!Operations.IsPointInPlane(Phi, nodes[3]))
            {
                EventLoggerAndDebug.Logger.Log("Error in VaultMesher>AddQuadMesh: il nodo 4 del quad non appartiene al piano passante per i nodi 1, 2 e 3", DebugLevel.Error);
            }
            int NumU, NumV;

            float[] edgesLengths = new float[4];
            for (int i = 0; i < 4; i++)
            {
                edgesLengths[i] = (nodes[(i + 1 == 4) ? 0 : i + 1] - nodes[i]).Length();
            }
            if (MeshInUdirection)
            {
                NumV = Math.Max(1, Operations.Arrotonda((double)(edgesLengths[0] / QuadLengthMax)));
                NumV = Math.Max(NumV, Math.Max(1, Operations.Arrotonda((double)(edgesLengths[2] / QuadLengthMax))));
            }
            else
            {
                NumV = 1;
            }
            if (MeshInVdirection)
            {
                NumU = Math.Max(1, Operations.Arrotonda((double)(edgesLengths[1] / QuadLengthMax)));
                NumU = Math.Max(NumU, Math.Max(1, Operations.Arrotonda((double)(edgesLengths[3] / QuadLengthMax))));
            }
            else
            {
                NumU = 1;
            }

            edgesLengths = null;

            if (rs != null)
            {
                Normal1 = rs.GetVector3RotatedToLocalReferenceSystem(Normal1);
                Normal2 = rs.GetVector3RotatedToLocalReferenceSystem(Normal2);
                Normal3 = rs.GetVector3RotatedToLocalReferenceSystem(Normal3);
                Normal4 = rs.GetVector3RotatedToLocalReferenceSystem(Normal4);
            }

            Vector3 nt1 = Vector3.Zero, nt2 = Vector3.Zero, nt3 = Vector3.Zero, nt4 = Vector3.Zero;
            for (int u = 0; u < NumU; u++)
            {
                for (int v = 0; v < NumV; v++)
                {
                    Operations.GetCoordinateFromIntrinsecSystem(v, NumV, u, NumU, nodes, out nt1);
                    Operations.GetCoordinateFromIntrinsecSystem(v + 1, NumV, u, NumU, nodes, out nt2);
                    Operations.GetCoordinateFromIntrinsecSystem(v + 1, NumV, u + 1, NumU, nodes, out nt3);
                    Operations.GetCoordinateFromIntrinsecSystem(v, NumV, u + 1, NumU, nodes, out nt4);

                    Objects.Node p1 = new Objects.Node(++lastKey, nt1);
                    tempSortedElements.Add(p1.Key, p1);
                    Objects.Node p2 = new Objects.Node(++lastKey, nt2);
                    tempSortedElements.Add(p2.Key, p2);
                    Objects.Node p3 = new Objects.Node(++lastKey, nt3);
                    tempSortedElements.Add(p3.Key, p3);
                    Objects.Node p4 = new Objects.Node(++lastKey, nt4);
                    tempSortedElements.Add(p4.Key, p4);

                    // Thickness is taken from each node's own local Y, so with ThicknessTop
                    // smaller than ThicknessBottom nodes higher in the wall get thinner.
                    float ThicknessBottomNode1 = GetThickness(ThicknessBottom, ThicknessTop, H, p1.Point);
                    float ThicknessBottomNode2 = GetThickness(ThicknessBottom, ThicknessTop, H, p2.Point);
                    float ThicknessBottomNode3 = GetThickness(ThicknessBottom, ThicknessTop, H, p3.Point);
                    float ThicknessBottomNode4 = GetThickness(ThicknessBottom, ThicknessTop, H, p4.Point);

                    // All four normals are Normal1; MeshGeometryPanel later sets them corner by
                    // corner after moving the nodes to global coordinates.
                    Objects.Quad quad = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem,
                        keyGroup, materialKey, p1.Key, p2.Key, p3.Key, p4.Key, Normal1, Normal1, Normal1, Normal1, ThicknessBottomNode1, ThicknessBottomNode2, ThicknessBottomNode3, ThicknessBottomNode4);

                    if (SetGeometryQuad)
                    {
                        List<Objects.Node> quadNodes = new List<Objects.Node>();
                        quadNodes.Add(p1);
                        quadNodes.Add(p2);
                        quadNodes.Add(p3);
                        quadNodes.Add(p4);
                        if (quad.SetGeometry(quadNodes, false, false))
                        {
                            JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Quad is degenerated! Check geometry of cross vault " + parentKey.ToString() + ".", UtilityLibrary.Software.NameHiStrA));
                        }
                    }
                    tempSortedElements.Add(++lastKey, quad);
                }
            }
        }

        /// <summary>
        /// Returns true when the mesh is invalid: some node is an end of more than two vertical
        /// segments or of more than two horizontal ones. Each such node is added once to the
        /// matching exclusion list and its segments are logged; a node already listed is not logged
        /// again but still makes the result true.
        /// </summary>
        private static bool IsValidMesh(GeometryPanel GP, List<Node> nodi, List<tratto> verticali, List<tratto> orizzontali, ref List<Node> NodiDaEscludereVerticalmente, ref List<Node> NodiDaEscludereOrizzontalmente)
        {
            bool isInvalid = false;
            // controllo se vi sono nodi di tratto ortogonale condiviso tra più di due tratti paralleli, in caso aggiungo il Node a NodiVerticaliNonValidiPerESN
            foreach (var n in nodi)
            {
                // Counts segments having the node at either end; a node in the middle of a
                // straight line has two, so three or more of one orientation meet there.
                var verticalsAtNode = verticali.Where(x => x.NodeI == n.Key || x.NodeJ == n.Key);
                if (verticalsAtNode.Count() > 2)
                {
                    if (!NodiDaEscludereVerticalmente.Contains(n))
                    {
                        NodiDaEscludereVerticalmente.Add(n);
                        EventLoggerAndDebug.Logger.Log(
                            "Warn100 in WallMesher>IsValidMesh: GeometryPanel{" + GP.ToString() + "}, è necessario ripetere la generazione della mesh NodeKey=" + n.Key.ToString() + ", Point=" + n.Point.ToString() +
                            ", NumTrattiVerticali=" + verticalsAtNode.Count().ToString(), DebugLevel.Error);
                        foreach (var item in verticalsAtNode)
                        {
                            // Segment ends are printed through nodi[key], relying on keys being
                            // equal to indices.
                            EventLoggerAndDebug.Logger.Log(
                                        "Warn101 in WallMesher>IsValidMesh: GeometryPanel{" + GP.ToString() + "}, Tratto NodoI=" + nodi[item.NodeI].ToString() + ", NodoJ=" + nodi[item.NodeJ].ToString() + ", IsLimit=" + item.IsLimit.ToString() +
                                        ", IsOpening=" + item.IsOpening.ToString(), DebugLevel.Error);
                        }
                    }
                    isInvalid = true;
                }
                var horizontalsAtNode = orizzontali.Where(x => x.NodeI == n.Key || x.NodeJ == n.Key);
                if (horizontalsAtNode.Count() > 2)
                {
                    if (!NodiDaEscludereOrizzontalmente.Contains(n))
                    {
                        NodiDaEscludereOrizzontalmente.Add(n);
                        EventLoggerAndDebug.Logger.Log(
                            "Warn200 in WallMesher>IsValidMesh: GeometryPanel{" + GP.ToString() + "}, è necessario ripetere la generazione della mesh NodeKey=" + n.Key.ToString() + ", Point=" + n.Point.ToString() +
                            ", NumTrattiOrizzontali=" + horizontalsAtNode.Count().ToString(), DebugLevel.Error);

                        foreach (var item in horizontalsAtNode)
                        {
                            EventLoggerAndDebug.Logger.Log(
                                                    "Warn201 in WallMesher>IsValidMesh: GeometryPanel{" + GP.ToString() + "}, Tratto NodoI=" + nodi[item.NodeI].ToString() + ", NodoJ=" + nodi[item.NodeJ].ToString() + ", IsLimit=" + item.IsLimit.ToString() +
                                                    ", IsOpening=" + item.IsOpening.ToString(), DebugLevel.Error);
                        }
                    }
                    isInvalid = true;
                }
            }
            return isInvalid;
        }
        /// <summary>
        /// Finds each closed cell by walking from every node right, then up, then left, then down
        /// along the final segments, and meshes it with AddQuadMeshForWall. A cell is meshed when
        /// the walk returns to the start node, not all four sides are opening edges, and no two
        /// neighbouring corners coincide within _tollerance.
        /// </summary>
        private static void GeneraQuad(ref ModelLibrary.Collections collections, GeometryPanel GP, Vector4 Phi, float H, float quadLenghtMax, ref List<Node> nodi, ref List<tratto> verticali, ref List<tratto> orizzontali, ref SortedList<int, Objects.Element> TempSortedElements)
        {
            EventLoggerAndDebug.Logger.Log("WallMesher>GeneraQuad: GeometryPanel{" + GP.ToString() + "} inizia la procedura", DebugLevel.Normal);
            // The panel normal in local axes is both the projection direction onto Phi and the
            // normal given to each quad.
            Vector3 normal = GP.ReferenceSystemAlignment.GetVector3RotatedToLocalReferenceSystem(GP.Normal);

            int[] nodeKeys = new int[4];
            foreach (Node node1 in nodi)
            {
                int ind = 0;
                nodeKeys[0] = node1.Key;
                // Each step follows the first segment whose other end lies strictly in the wanted
                // direction, and the opening flag of that segment is counted in ind.
                Node node2 = FindNode(nodi, orizzontali, node1, LocationEnum.right, out bool IsOpening);
                if (node2 != null)
                {
                    if (IsOpening)
                        ind++;
                    nodeKeys[1] = node2.Key;
                    Node node3 = FindNode(nodi, verticali, node2, LocationEnum.top, out IsOpening);
                    if (node3 != null)
                    {
                        if (IsOpening)
                            ind++;
                        nodeKeys[2] = node3.Key;
                        Node node4 = FindNode(nodi, orizzontali, node3, LocationEnum.left, out IsOpening);
                        if (node4 != null)
                        {
                            if (IsOpening)
                                ind++;
                            nodeKeys[3] = node4.Key;
                            Node node5 = FindNode(nodi, verticali, node4, LocationEnum.bottom, out IsOpening);

                            if (node5 != null)
                            {
                                if (IsOpening)
                                    ind++;
                                // The walk must come back to node1 by key; with four opening sides
                                // the loop is the outline of an opening and is left empty.
                                if (node1.Key != node5.Key || ind >= 4)
                                {
                                }
                                else
                                {
                                    // A cell with two neighbouring corners closer than _tollerance
                                    // is skipped as collapsed.
                                    if ((node5.Point - node2.Point).Length() < _tollerance)
                                    {
                                    }
                                    else if ((node3.Point - node4.Point).Length() < _tollerance)
                                    {
                                    }
                                    else if ((node2.Point - node3.Point).Length() < _tollerance)
                                    {
                                    }
                                    else if ((node5.Point - node4.Point).Length() < _tollerance)
                                    {
                                    }
                                    else
                                    {
                                        // creo un quad con le coordinate intersecanti
                                        Vector3 nt1 = Vector3.Zero, nt2 = Vector3.Zero, nt3 = Vector3.Zero, nt4 = Vector3.Zero;
                                        // Corners are projected along the panel normal onto Phi in
                                        // walk order: start, right, upper right, upper left.
                                        Operations.FindIntersectionRayAndPlane(Phi, new Ray(node5.Point, normal), out nt1);
                                        Operations.FindIntersectionRayAndPlane(Phi, new Ray(node2.Point, normal), out nt2);
                                        Operations.FindIntersectionRayAndPlane(Phi, new Ray(node3.Point, normal), out nt3);
                                        Operations.FindIntersectionRayAndPlane(Phi, new Ray(node4.Point, normal), out nt4);

                                        // Keys continue from the current Count, which equals the
                                        // largest key because keys are added contiguously from 1;
                                        // the final false skips SetGeometry, which
                                        // MeshGeometryPanel calls after moving nodes to global
                                        // coordinates.
                                        int lastKey = TempSortedElements.Count;
                                        AddQuadMeshForWall(ref TempSortedElements, ref lastKey, GP.Key, GP.TypeElem, GP.LayerKey, GP.MaterialKey,
                                            nt1, nt2, nt3, nt4, normal, normal, normal, normal,
                                            GP.Thickness, GP.ThicknessTop, H, quadLenghtMax, true, true, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear taper in Y: ThicknessBottom at Y = 0 and ThicknessTop at Y = H. Example: bottom
        /// 0.5, top 0.3, H = 3 and Y = 1.5 give 0.5 - 0.2 / 3 * 1.5 = 0.4; points outside 0 to H
        /// extrapolate along the same line.
        /// </summary>
        private static float GetThickness(float ThicknessBottom, float ThicknessTop, float H, Vector3 p0)
        {
            return ThicknessBottom - ((ThicknessBottom - ThicknessTop) / H * p0.Y);
        }

        /// <summary>
        /// Returns the key under which e is stored, found by a linear IndexOfValue search with
        /// default equality; logs and returns -1 when e is not in the list.
        /// </summary>
        private static int GetKeyInTempSortedElements(Objects.Element e, ref SortedList<int, Objects.Element> TempSortedElements)
        {
            int index = TempSortedElements.IndexOfValue(e);
            if (index == -1)
            {
                EventLoggerAndDebug.Logger.Log("Err in WallMesher>GetKeyInTempSortedElements: non è stata trovato l'elemento {" + e.TypeElem.ToString() + ", " + e.ToString() + "} nella TempSortedElements: chiave dell'elemento " + e.Key.ToString(), DebugLevel.Error);
                return index;
            }
            return (TempSortedElements.Keys[index]);
        }

        /// <summary>
        /// Directions for FindNode: left and right compare X, top and bottom compare Y.
        /// </summary>
        private enum LocationEnum
        {
            left,
            right,
            top,
            bottom

        }

        /// <summary>
        /// Returns the neighbour of n across the first segment in Tratti, in list order, whose
        /// other end lies strictly on the wanted side, and reports that segment's IsOpening. It
        /// logs and returns null when n has no segment in Tratti, and returns null without logging
        /// when none points the wanted way.
        /// </summary>
        private static Node FindNode(List<Node> nodi, List<tratto> Tratti, Node n, LocationEnum location, out bool IsOpening)
        {
            IsOpening = false;

            var segmentsAtNode = Tratti.Where(x => x.NodeI == n.Key || x.NodeJ == n.Key);
            if (segmentsAtNode.Count() == 0)
            {
                EventLoggerAndDebug.Logger.Log(
                            "Err1 in WallMesher>FindNode>NodeKey=" + n.Key.ToString() + "; Location=" + location.ToString() + "; Tratti non individuati", DebugLevel.Error);
                return null;
            }
            foreach (tratto tr in segmentsAtNode)
            {
                Node neighbour = null;
                if (tr.NodeI == n.Key)
                {
                    // Segments are undirected here: whichever end is n, the other end is the
                    // neighbour.
                    neighbour = nodi[tr.NodeJ];
                }
                else
                {
                    neighbour = nodi[tr.NodeI];
                }
                if (neighbour == null)
                {
                    EventLoggerAndDebug.Logger.Log(
                            "Err2 in WallMesher>FindNode>NodeKey=" + n.Key.ToString() + "; Location=" + location.ToString() + "; tratto[" + tr.NodeI.ToString() + "; " + tr.NodeJ.ToString() + "]", DebugLevel.Error);
                    return null;
                }

                switch (location)
                {
                    case LocationEnum.right:
                        if (neighbour.X > n.X)
                        {
                            IsOpening = tr.IsOpening;
                            return neighbour;
                        }
                        break;
                    case LocationEnum.left:
                        if (neighbour.X < n.X)
                        {
                            IsOpening = tr.IsOpening;
                            return neighbour;
                        }
                        break;
                    case LocationEnum.top:
                        if (neighbour.Y > n.Y)
                        {
                            IsOpening = tr.IsOpening;
                            return neighbour;
                        }
                        break;
                    case LocationEnum.bottom:
                        if (neighbour.Y < n.Y)
                        {
                            IsOpening = tr.IsOpening;
                            return neighbour;
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// For each node in NodiNonAccoppiati, runs a line through it parallel to TrattiParalleli
        /// (horizontal when IsVert is true), collects its crossings with TrattiOrtogonali, and
        /// builds new parallel segments crossing by crossing through CheckIntersectionUtility. If a
        /// node instead passes the test against a sloped parallel segment below, it goes into
        /// NodiDaForzareLaPreferenza and the method returns false at once, leaving later nodes
        /// unprocessed.
        /// </summary>
        private static bool CheckIntersection(ref ModelLibrary.Collections collections, GeometryPanel GP, Vector3[] nodiGP, bool IsVert, ref List<tratto> TrattiOrtogonali, ref List<tratto> TrattiParalleli, ref List<Node> NodiNonAccoppiati, ref List<Node> nodi, out List<Node> NodiDaForzareLaPreferenza)
        {
            if (IsVert)
            {
                EventLoggerAndDebug.Logger.Log("WallMesher>CheckIntersection: Inizia la generazione dei tratti orizzontali, GeometryPanel{" + GP.ToString() + "}", DebugLevel.Normal);
            }
            else
            {
                EventLoggerAndDebug.Logger.Log("WallMesher>CheckIntersection: Inizia la generazione dei tratti verticali, GeometryPanel{" + GP.ToString() + "}", DebugLevel.Normal);
            }

            NodiDaForzareLaPreferenza = new List<Node>();
            var intersections = new List<Intersection>();
            // New nodes continue the key sequence from the end of nodi, keeping each key equal to
            // its index.
            int NodeLastKey = nodi.Count - 1;
            foreach (var n in NodiNonAccoppiati)
            {
                intersections.Clear();
                intersections = new List<Intersection>();
                var p = n.Point;
                foreach (var tr in TrattiParalleli)
                {
                    var nodeI = nodi[tr.NodeI];
                    var nodeJ = nodi[tr.NodeJ];
                    var n1 = nodeI.Point;
                    var n2 = nodeJ.Point;
                    Vector3 pOut;
                    pOut = new Vector3();
                    if (IsVert)
                    {
                        // Exactly horizontal segments are skipped in this test; for the others the
                        // point at the node's Y on the line X = m * Y + q is taken, and an
                        // AlignNodes result of 1 against the segment sends the node to the forcing
                        // list.
                        if ((n2.Y - n1.Y) == 0)
                        {
                            continue;//nodi orizzontali
                        }
                        float q = n1.X;
                        float m = (n2.X - n1.X) / (n2.Y - n1.Y);
                        pOut.X = m * p.Y + q;
                        pOut.Y = p.Y;
                        if (Operations.AlignNodes(pOut, n1, n2) == 1)
                        {
                            NodiDaForzareLaPreferenza.Add(n);
                            return false;
                        }
                    }
                    else
                    {
                        // Vertical counterpart: exactly vertical segments are skipped, and for the
                        // others the point at the node's X on the line Y = m * X + q is tested the
                        // same way.
                        if ((n2.X - n1.X) != 0)
                        {
                            float q = n1.Y;
                            float m = (n2.Y - n1.Y) / (n2.X - n1.X);
                            pOut.X = p.X;
                            pOut.Y = m * p.X + q;
                            if (Operations.AlignNodes(pOut, n1, n2) == 1)
                            {
                                NodiDaForzareLaPreferenza.Add(n);
                                return false;
                            }
                        }
                    }
                }
                foreach (var tr in TrattiOrtogonali)
                {
                    // Segments ending at the node itself cannot give a crossing and are ignored.
                    if (tr.NodeI == n.Key || tr.NodeJ == n.Key)
                    {
                    }
                    else
                    {
                        var nodeI = nodi[tr.NodeI];
                        var nodeJ = nodi[tr.NodeJ];
                        var n1 = nodeI.Point;
                        var n2 = nodeJ.Point;
                        Vector3 pOut;
                        pOut = new Vector3();
                        if (IsVert)
                        {
                            // Horizontal scans start only from nodes for which AlignNodes gives 0
                            // against both horizontal panel edges; otherwise a warning is logged
                            // once per orthogonal segment.
                            if (Operations.AlignNodes(p, nodiGP[0], nodiGP[1]) == 0 &&
                                Operations.AlignNodes(p, nodiGP[2], nodiGP[3]) == 0)
                            {
                                // Crossing of the line Y = p.Y with the segment: X = n1.X + (p.Y -
                                // n1.Y) * dx / dy. Example: segment (2, 0)–(2, 4) and node (0, 1)
                                // give X = 2 and Distance = +2, a crossing on the right. Segments
                                // with dy = 0 are skipped, and a crossing counts only when
                                // AlignNodes returns more than 0.
                                if ((n2.Y - n1.Y) != 0)
                                {
                                    float q = n1.X;
                                    float m = (n2.X - n1.X) / (n2.Y - n1.Y);
                                    pOut.X = m * (p.Y - n1.Y) + q;
                                    pOut.Y = p.Y;
                                    if (Operations.AlignNodes(pOut, n1, n2) > 0)
                                    {
                                        Intersection i = new Intersection(tr, pOut, pOut.X - p.X);
                                        intersections.Add(i);
                                    }
                                }
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("WallMesher>CheckIntersection>Warn101: non è possibile generare il tratto orizzontale perché il nodo{" + n.ToString() + "} è allineato ad un bordo orizzontale della parete!", DebugLevel.Warning);
                            }
                        }
                        else
                        {
                            // Vertical scan: same test against the vertical panel edges, and the
                            // crossing with the line X = p.X is Y = n1.Y + (p.X - n1.X) * dy / dx,
                            // with Distance measured along Y.
                            if (Operations.AlignNodes(p, nodiGP[1], nodiGP[2]) == 0 &&
                                Operations.AlignNodes(p, nodiGP[0], nodiGP[3]) == 0)
                            {
                                if ((n2.X - n1.X) != 0)
                                {
                                    float q = n1.Y;
                                    float m = (n2.Y - n1.Y) / (n2.X - n1.X);
                                    pOut.X = p.X;
                                    pOut.Y = m * (p.X - n1.X) + q;
                                    if (Operations.AlignNodes(pOut, n1, n2) > 0)
                                    {
                                        Intersection i = new Intersection(tr, pOut, pOut.Y - p.Y);
                                        intersections.Add(i);
                                    }
                                }
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("WallMesher>CheckIntersection>Warn102: non è possibile generare il tratto verticale perché il nodo{" + n.ToString() + "} è allineato ad un bordo verticale della parete!", DebugLevel.Warning);
                            }
                        }
                    }
                }

                if (intersections.Count > 0)
                {
                    // The side to scan depends on the node's slot in its first connected opening's
                    // corners: 0 is (Alfa1, Zbottom), 1 (Alfa2, Zbottom), 2 (Alfa2, Ztop), 3
                    // (Alfa1, Ztop). The node must have a connected opening or First throws; a
                    // node not among its corners gives -1.
                    int ind_op_node = Array.IndexOf(collections.Openings.Get(n.OpeningConnected.First()).GetAs<Opening>().NodeKeys, n.Key);

                    bool continua = true;
                    var FirstNode = n;
                    if (IsVert)
                    {
                        // Horizontal scan: slots 1 and 2 go right, taking the smallest Distance ≥
                        // 0 each step; other slots go left, taking the largest Distance ≤ 0, the
                        // nearest on that side. Each step removes the used crossing, and
                        // CheckIntersectionUtility clears continua when the walk must stop.
                        switch (ind_op_node)
                        {
                            case 1:
                            case 2:
                                // ordino con distanza crescente e parto dal primo a dx

                                while (continua)
                                {
                                    var ord = intersections.Where(x => x.Distance >= 0).OrderBy(x => x.Distance);
                                    if (ord.Count() > 0)
                                    {
                                        var i = ord.First();
                                        CheckIntersectionUtility(GP, IdOperation: 1, ref NodeLastKey, ref nodi, ref FirstNode, ref TrattiParalleli, ref TrattiOrtogonali, ref intersections, i, ref continua);
                                    }
                                    else
                                    {
                                        continua = false;
                                    }
                                }

                                break;
                            default:
                                while (continua)
                                {
                                    var ord = intersections.Where(x => x.Distance <= 0).OrderBy(x => x.Distance);
                                    if (ord.Count() > 0)
                                    {
                                        var i = ord.Last();
                                        CheckIntersectionUtility(GP, IdOperation: 2, ref NodeLastKey, ref nodi, ref FirstNode, ref TrattiParalleli, ref TrattiOrtogonali, ref intersections, i, ref continua);
                                    }
                                    else
                                    {
                                        continua = false;
                                    }
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Vertical scan: slots 0 and 1, and -1, go down to the nearest crossing
                        // with Distance ≤ 0; slots 2 and 3 go up to the nearest with Distance ≥ 0.
                        if (ind_op_node < 2)
                        {
                            while (continua)
                            {
                                var ord = intersections.Where(x => x.Distance <= 0).OrderBy(x => x.Distance);
                                if (ord.Count() > 0)
                                {
                                    var i = ord.Last();
                                    CheckIntersectionUtility(GP, IdOperation: 3, ref NodeLastKey, ref nodi, ref FirstNode, ref TrattiParalleli, ref TrattiOrtogonali, ref intersections, i, ref continua);
                                }
                                else
                                {
                                    continua = false;
                                }
                            }
                        }
                        else
                        {
                            while (continua)
                            {
                                var ord = intersections.Where(x => x.Distance >= 0).OrderBy(x => x.Distance);
                                if (ord.Count() > 0)
                                {
                                    var i = ord.First();
                                    CheckIntersectionUtility(GP, IdOperation: 4, ref NodeLastKey, ref nodi, ref FirstNode, ref TrattiParalleli, ref TrattiOrtogonali, ref intersections, i, ref continua);
                                }
                                else
                                {
                                    continua = false;
                                }
                            }
                        }
                    }
                }
            }

            // Reaching here means no node needed forcing.
            return true;
        }

        /// <summary>
        /// Returns true when AlignNodes gives 0 for p against both given panel edges: edges 1–2 and
        /// 0–3 when IsVert is true, edges 0–1 and 2–3 otherwise. GeneraAllineamenti requires it of
        /// both ends of every candidate.
        /// </summary>
        private static bool CheckIfPointIsNotInContourWall(Vector3[] nodiGP, Vector3 p, bool IsVert)
        {
            bool IsNotValid;
            // controllo che il nodo non sia allineato ai bordi sx e dx (se vert) o inferiore e superiore (se oriz)
            if (IsVert)
            {

                IsNotValid = Operations.AlignNodes(p, nodiGP[1], nodiGP[2]) == 0 &&
                                Operations.AlignNodes(p, nodiGP[0], nodiGP[3]) == 0;
            }
            else
            {
                IsNotValid = Operations.AlignNodes(p, nodiGP[0], nodiGP[1]) == 0 &&
                                Operations.AlignNodes(p, nodiGP[2], nodiGP[3]) == 0;
            }
            return IsNotValid;
        }

        /// <summary>
        /// One step of a scan walk from FirstNode to crossing i. If the crossing lies at an end of
        /// the crossed segment, that end node is reused and the parallel segment added unless one
        /// with the same two nodes exists in either order; otherwise a node is appended with the
        /// next key, the segment added and the crossed segment split at it. The walk then moves to
        /// the reached node and i is dropped.
        /// </summary>
        private static void CheckIntersectionUtility(GeometryPanel GP, int IdOperation, ref int NodeLastKey, ref List<Node> nodi, ref Node FirstNode, ref List<tratto> TrattiParalleli, ref List<tratto> TrattiOrtogonali, ref List<Intersection> intersections, Intersection i, ref bool continua)
        {
            Node secondNode;
            bool aggiungiNodo = false;
            bool aggiungiTratto = false;
            tratto tr = null;
            float dist;
            if ((nodi[i.Tratto.NodeI].Point - i.Point).Length() < _tollerance)
            {
                secondNode = nodi[i.Tratto.NodeI];
                dist = (FirstNode.Point - secondNode.Point).Length();
                if (dist > _tollerance)
                {
                    tr = new tratto(FirstNode.Key, secondNode.Key, 0f);

                    var ass = TrattiParalleli.Where(x => x.NodeI == tr.NodeI && x.NodeJ == tr.NodeJ || x.NodeI == tr.NodeJ && x.NodeJ == tr.NodeI);
                    aggiungiTratto = ass.Count() == 0;
                    foreach (var item in ass)
                    {
                        EventLoggerAndDebug.Logger.Log("WallMesher>CheckIntersectionUtility>Warn101: IdOperation=" + IdOperation.ToString() + ",  è stato trovato un tratto {" + item.ToString() + "} che ha i medesimi nodi del tratto {" + tr.ToString() + "}. Quest'ultimo non verrà aggiunto alla lista dei tratti.", DebugLevel.Warning);
                    }

                }
                else
                {
                    // A reused end that coincides with FirstNode adds nothing, and the walk stays
                    // at FirstNode.
                    secondNode = FirstNode;
                    EventLoggerAndDebug.Logger.Log("WallMesher>CheckIntersectionUtility>Warn102: IdOperation=" + IdOperation.ToString() + ", impossibile aggiungere il nodo di coordinate {" + i.Point.ToString() + "} alla lista dei nodi poichè coincidente con il nodo {" + FirstNode.ToString() + "}", DebugLevel.Warning);
                }
            }
            else if ((nodi[i.Tratto.NodeJ].Point - i.Point).Length() < _tollerance)
            {
                secondNode = nodi[i.Tratto.NodeJ];
                dist = (FirstNode.Point - secondNode.Point).Length();
                if (dist > _tollerance)
                {
                    tr = new tratto(FirstNode.Key, secondNode.Key, 0f);

                    var ass = TrattiParalleli.Where(x => x.NodeI == tr.NodeI && x.NodeJ == tr.NodeJ || x.NodeI == tr.NodeJ && x.NodeJ == tr.NodeI);
                    aggiungiTratto = ass.Count() == 0;
                    foreach (var item in ass)
                    {
                        EventLoggerAndDebug.Logger.Log("WallMesher>CheckIntersectionUtility>Warn101: IdOperation=" + IdOperation.ToString() + ",  è stato trovato un tratto {" + item.ToString() + "} che ha i medesimi nodi del tratto {" + tr.ToString() + "}. Quest'ultimo non verrà aggiunto alla lista dei tratti.", DebugLevel.Warning);
                    }
                }
                else
                {
                    secondNode = FirstNode;
                    EventLoggerAndDebug.Logger.Log("WallMesher>CheckIntersectionUtility>Warn102: IdOperation=" + IdOperation.ToString() + ", impossibile aggiungere il nodo di coordinate {" + i.Point.ToString() + "} alla lista dei nodi poichè coincidente con il nodo {" + FirstNode.ToString() + "}", DebugLevel.Warning);
                }
            }
            else
            {
                dist = (FirstNode.Point - i.Point).Length();
                if (dist > _tollerance)
                {
                    secondNode = new Node(++NodeLastKey, i.Point);
                    nodi.Add(secondNode);
                    tr = new tratto(FirstNode.Key, secondNode.Key, 0f);

                    aggiungiTratto = true;
                }
                else
                {
                    // When the crossing falls on FirstNode no node is created, but aggiungiNodo
                    // still splits the crossed segment, at FirstNode, which lies on it.
                    secondNode = FirstNode;
                    EventLoggerAndDebug.Logger.Log("WallMesher>CheckIntersectionUtility>Warn104: IdOperation=" + IdOperation.ToString() + ", impossibile aggiungere il nodo di coordinate {" + i.Point.ToString() + "} alla lista dei nodi poichè coincidente con il nodo {" + FirstNode.ToString() + "}", DebugLevel.Warning);
                }
                aggiungiNodo = true;
            }

            if (aggiungiTratto && dist > _tollerance)
            {
                AddTratto(GP, nodi, ref TrattiParalleli, tr);
            }
            if (aggiungiNodo)
            {
                SpezzaTratto(GP, nodi, ref TrattiOrtogonali, i.Tratto, secondNode.Key);
            }
            intersections.Remove(i);
            FirstNode = secondNode;

            // The walk stops after crossing a limit segment or on reaching a node that reports a
            // connected opening.
            if (i.Tratto.IsLimit || secondNode.OpeningConnected.Count() > 0)
            {
                continua = false;
            }
        }

        /// <summary>
        /// Appends without any duplicate or crossing test; callers that need them do them first.
        /// </summary>
        private static void AddTratto(GeometryPanel gp, List<Node> nodi, ref List<tratto> TrattiParalleli, tratto tr)
        {
            TrattiParalleli.Add(tr);
        }

        /// <summary>
        /// Replaces TrattoDaSpezzare by two halves meeting at NodeKey, both keeping its IsLimit and
        /// IsOpening, with Gamma 0. Remove matches by reference, since tratto does not override
        /// Equals, so the exact instance held in Tratti must be passed.
        /// </summary>
        private static void SpezzaTratto(GeometryPanel gp, List<Node> nodi, ref List<tratto> Tratti, tratto TrattoDaSpezzare, int NodeKey)
        {
            Tratti.Remove(TrattoDaSpezzare);

            AddTratto(gp, nodi, ref Tratti, new tratto(TrattoDaSpezzare.NodeI, NodeKey, 0f, IsLimit: TrattoDaSpezzare.IsLimit, IsOpening: TrattoDaSpezzare.IsOpening));
            AddTratto(gp, nodi, ref Tratti, new tratto(NodeKey, TrattoDaSpezzare.NodeJ, 0f, IsLimit: TrattoDaSpezzare.IsLimit, IsOpening: TrattoDaSpezzare.IsOpening));
        }

        /// <summary>
        /// Adds the segment, splitting it and the crossed orthogonal segments at every crossing.
        /// </summary>
        private static void AddTrattoSpezzato(GeometryPanel GP, List<Node> nodi, ref List<tratto> Effettivi, ref List<tratto> EffettiviOrtogonali, int NodeKey1, int NodeKey2, ref int NumNodi)
        {
            Vector3 pOut;
            tratto TrattoDaSpezzare;
            // With no orthogonal crossing the segment is added whole; otherwise a node is placed
            // at the first crossing found, the crossed segment is split there and both halves
            // recurse, so every crossing ends up as a shared node.
            if (CheckIfTrattiAreIntersectedByThisTratto(nodi, ref EffettiviOrtogonali, NodeKey1, NodeKey2, out pOut, out TrattoDaSpezzare))
            {
                AddTratto(GP, nodi, ref Effettivi, new tratto(NodeKey1, NodeKey2, 0f));
                return;
            }
            Node p = new Node(++NumNodi, pOut);
            nodi.Add(p);
            SpezzaTratto(GP, nodi, ref EffettiviOrtogonali, TrattoDaSpezzare, p.Key);
            AddTrattoSpezzato(GP, nodi, ref Effettivi, ref EffettiviOrtogonali, NodeKey1, p.Key, ref NumNodi);
            AddTrattoSpezzato(GP, nodi, ref Effettivi, ref EffettiviOrtogonali, p.Key, NodeKey2, ref NumNodi);
        }

        /// <summary>
        /// Returns true when node1–node2 may become a candidate, with its Gamma in the out value.
        /// It returns false when either node is in NodiDaEscludere, when the segment leans beyond
        /// PendenzaMax from the vertical (IsVert) or the horizontal, or when it meets any edge of
        /// any opening in the list.
        /// </summary>
        private static bool CheckIfOpeningsAreIntersectedByThisSegment(ref IEnumerable<Opening> openings, GeometryPanel GP, Node node1, Node node2, bool IsVert, List<Node> NodiDaEscludere, out float Gamma)
        {
            Gamma = 0f;
            if (NodiDaEscludere.Contains(node1) || NodiDaEscludere.Contains(node2))
            {
                return false;
            }

            var n1 = node1.Point;
            var n2 = node2.Point;
            Vector3 pOut;
            pOut = new Vector3();

            if (IsVert)
            {
                var delta = n2 - n1;
                // Example with a = 0.5: delta (0.3, 4) has length about 4.011, so Gamma = 0.5 *
                // 4.011 + 0.5 * 0.3 ≈ 2.16; its angle from the vertical, atan(0.3 / 4) ≈ 4.3°,
                // passes a PendenzaMax of 10.
                Gamma = a * delta.Length() + (1 - a) * Math.Abs(delta.X);
                if (delta.Y != 0)
                {
                    if (Math.Atan(Math.Abs(delta.X / delta.Y)) > PendenzaMax * Operations.deg2rad)
                    {
                        return false;
                    }
                }
                else
                {
                    // A segment with no rise lies at 90° and is rejected, unless it has no length
                    // at all, in which case it passes the slope test.
                    if (delta.X != 0)
                    {
                        return false;
                    }
                }
            }
            else
            {
                var delta = n2 - n1;
                Gamma = a * delta.Length() + (1 - a) * Math.Abs(delta.Y);
                if (delta.X != 0)
                {
                    if (Math.Atan(Math.Abs(delta.Y / delta.X)) > PendenzaMax * Operations.deg2rad)
                    {
                        return false;
                    }
                }
                else
                {
                    if (delta.Y != 0)
                    {
                        return false;
                    }
                }
            }

            // Each opening's edges are tested in the order bottom, right, top, left, built from
            // its Alfa and Z values; the first one FindIntersectionTwoLines reports as met rejects
            // the segment.
            foreach (var opening in openings)
            {
                //BOTTOM
                var min1_1 = new Vector3(opening.Alfa1, opening.Zbottom, 0f);
                var max1_1 = new Vector3(opening.Alfa2, opening.Zbottom, 0f);
                if (Operations.FindIntersectionTwoLines(n1, n2, min1_1, max1_1, out pOut))
                {
                    return false;
                }

                //RIGHT
                min1_1 = new Vector3(opening.Alfa2, opening.Zbottom, 0f);
                max1_1 = new Vector3(opening.Alfa2, opening.Ztop, 0f);
                if (Operations.FindIntersectionTwoLines(n1, n2, min1_1, max1_1, out pOut))
                {
                    return false;
                }

                //TOP
                min1_1 = new Vector3(opening.Alfa2, opening.Ztop, 0f);
                max1_1 = new Vector3(opening.Alfa1, opening.Ztop, 0f);
                if (Operations.FindIntersectionTwoLines(n1, n2, min1_1, max1_1, out pOut))
                {
                    return false;
                }

                //LEFT
                min1_1 = new Vector3(opening.Alfa1, opening.Ztop, 0f);
                max1_1 = new Vector3(opening.Alfa1, opening.Zbottom, 0f);
                if (Operations.FindIntersectionTwoLines(n1, n2, min1_1, max1_1, out pOut))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when the segment between NodeKey1 and NodeKey2 meets none of the given
        /// segments; otherwise returns false with the meeting point and the first such segment in
        /// list order, for the caller to split.
        /// </summary>
        private static bool CheckIfTrattiAreIntersectedByThisTratto(List<Node> nodi, ref List<tratto> effettivi, int NodeKey1, int NodeKey2, out Vector3 pOut, out tratto TrattoDaSpezzare)
        {
            pOut = new Vector3();
            TrattoDaSpezzare = null;
            var A = nodi[NodeKey1];
            var B = nodi[NodeKey2];

            var n1 = A.Point;
            var n2 = B.Point;

            foreach (var segment in effettivi)
            {
                var A1 = nodi[segment.NodeI];
                var B1 = nodi[segment.NodeJ];
                if (UtilityLibrary.Matematics.Operations.FindIntersectionTwoLines(n1, n2, A1.Point, B1.Point, out pOut))
                {
                    TrattoDaSpezzare = segment;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reuses a node within _tollerance of p, so corners shared by neighbouring openings become
        /// one node, or appends a new node with the next key. Either way the key is written into
        /// slot indNodeKey of the opening's NodeKeys, which later steps read to find that corner's
        /// node.
        /// </summary>
        private static void TryAddNodoOfOpening(Vector3 p, ref List<Node> nodi, ref Opening opening, int indNodeKey, ref int NodeLastKey)
        {
            var test = nodi.Where(x => (x.Point - p).Length() < _tollerance);
            if (test.Count() == 0)
            {
                Node n = new Node(++NodeLastKey, p);
                nodi.Add(n);
                opening.NodeKeys[indNodeKey] = NodeLastKey;
            }
            else
            {
                opening.NodeKeys[indNodeKey] = test.First().Key;
            }
        }

        /// <summary>
        /// Builds the node list from the corners of every opening of the panel and lists candidate
        /// segments between corners of two different openings, each with its Gamma. A candidate
        /// goes from a corner of op (NodeI) to a corner of op2 (NodeJ), so most pairs appear in
        /// both directions, once from each opening, and PreferenceAlgorithm pairs nodes whose best
        /// candidates point at each other.
        /// </summary>
        private static void GeneraAllineamenti(ref ModelLibrary.Collections collections, GeometryPanel GP, Vector3[] nodiGP, List<Node> nodiDaEscludereVerticalmente, List<Node> nodiDaEscludereOrizzontalmente, out List<tratto> verticaliPotenziali, out List<tratto> orizzontaliPotenziali, out List<Node> nodi)
        {
            EventLoggerAndDebug.Logger.Log("WallMesher>GeneraAllineamenti: GeometryPanel{" + GP.ToString() + "} inizia la generazione dei tratti", DebugLevel.Normal);

            verticaliPotenziali = new List<tratto>();
            orizzontaliPotenziali = new List<tratto>();
            nodi = new List<Node>();

            // Starts at -1 so the first node gets key 0 and keys equal indices.
            int NodeLastKey = nodi.Count - 1;

            float gamma = 0f;
            Node p1, p2;// punti

            // A deferred query, evaluated again each time it is enumerated, including in the
            // nested loops and inside the opening test.
            var openingsOfGP = collections.Openings.Collection.Values.Cast<Opening>().Where(op => op.ParentTypeElement == ElementTypeEnum.GeometryPanel && op.ParentKey == GP.Key);

            Opening op1;

            //sposto i nodi all'interno della lista nodi
            foreach (var op in openingsOfGP)
            {
                op1 = op;

                var pAlfa1 = new Vector3(op.Alfa1, op.Zbottom, 0f);
                TryAddNodoOfOpening(pAlfa1, ref nodi, ref op1, 0, ref NodeLastKey);

                var pAlfa2 = new Vector3(op.Alfa2, op.Zbottom, 0f);
                TryAddNodoOfOpening(pAlfa2, ref nodi, ref op1, 1, ref NodeLastKey);

                var pAlfa3 = new Vector3(op.Alfa2, op.Ztop, 0f);
                TryAddNodoOfOpening(pAlfa3, ref nodi, ref op1, 2, ref NodeLastKey);

                var pAlfa4 = new Vector3(op.Alfa1, op.Ztop, 0f);
                TryAddNodoOfOpening(pAlfa4, ref nodi, ref op1, 3, ref NodeLastKey);
            }
            op1 = null;

            //eseguo il controllo degli allineamenti potenziali
            foreach (var op in openingsOfGP)
            {
                // Opening n1
                p1 = nodi[op.NodeKeys[0]];
                // From corner 0 (Alfa1, Zbottom): horizontal candidates to corners 1 and 2 of
                // other openings lying to its left, vertical ones to their corners 2 and 3 lying
                // below.
                foreach (Opening op2 in openingsOfGP)
                {
                    if (op2 != op)
                    {
                        // Horizzontal
                        p2 = nodi[op2.NodeKeys[1]];
                        // Each candidate needs both ends off the panel edges of its orientation,
                        // the right direction and approval from
                        // CheckIfOpeningsAreIntersectedByThisSegment, which also yields Gamma;
                        // with && that test runs only after the cheaper ones pass.
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, false) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, false) &&
                            (p2.X < p1.X) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, false, nodiDaEscludereOrizzontalmente, out gamma))
                        {
                            orizzontaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }

                        p2 = nodi[op2.NodeKeys[2]];
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, false) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, false) &&
                            (p2.X < p1.X) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, false, nodiDaEscludereOrizzontalmente, out gamma))
                        {
                            orizzontaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }
                        //Vertical
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, true) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, true) &&
                            (p2.Point.Y < p1.Point.Y) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, true, nodiDaEscludereVerticalmente, out gamma))
                        {
                            verticaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }

                        p2 = nodi[op2.NodeKeys[3]];
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, true) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, true) &&
                            (p2.Point.Y < p1.Point.Y) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, true, nodiDaEscludereVerticalmente, out gamma))
                        {
                            verticaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }
                    }
                }
                // Opening n2
                p1 = nodi[op.NodeKeys[1]];
                // From corner 1 (Alfa2, Zbottom): horizontal candidates to corners 0 and 3 lying
                // to its right, vertical ones to corners 2 and 3 lying below.
                foreach (Opening op2 in openingsOfGP)
                {
                    if (op2 != op)
                    {
                        // Horizzontal
                        p2 = nodi[op2.NodeKeys[0]];
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, false) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, false) &&
                            (p2.X > p1.X) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, false, nodiDaEscludereOrizzontalmente, out gamma))
                        {
                            orizzontaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }

                        p2 = nodi[op2.NodeKeys[2]];
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, true) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, true) &&
                            (p2.Point.Y < p1.Point.Y) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, true, nodiDaEscludereVerticalmente, out gamma))
                        {
                            verticaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }

                        p2 = nodi[op2.NodeKeys[3]];
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, true) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, true) &&
                            (p2.Point.Y < p1.Point.Y) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, true, nodiDaEscludereVerticalmente, out gamma))
                        {
                            verticaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }

                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, false) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, false) &&
                            (p2.X > p1.X) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, false, nodiDaEscludereOrizzontalmente, out gamma))
                        {
                            orizzontaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }
                    }
                }
                // Opening n3
                p1 = nodi[op.NodeKeys[2]];
                // From corner 2 (Alfa2, Ztop): vertical candidates to corners 0 and 1 lying above,
                // horizontal ones to corners 0 and 3 lying to its right.
                foreach (Opening op2 in openingsOfGP)
                {
                    if (op2 != op)
                    {
                        // Vertical
                        p2 = nodi[op2.NodeKeys[0]];
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, true) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, true) &&
                            (p2.Point.Y > p1.Point.Y) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, true, nodiDaEscludereVerticalmente, out gamma))
                        {
                            verticaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }

                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, false) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, false) &&
                            (p2.X > p1.X) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, false, nodiDaEscludereOrizzontalmente, out gamma))
                        {
                            orizzontaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }

                        p2 = nodi[op2.NodeKeys[1]];
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, true) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, true) &&
                            (p2.Point.Y > p1.Point.Y) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, true, nodiDaEscludereVerticalmente, out gamma))
                        {
                            verticaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }

                        p2 = nodi[op2.NodeKeys[3]];
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, false) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, false) &&
                            (p2.X > p1.X) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, false, nodiDaEscludereOrizzontalmente, out gamma))
                        {
                            orizzontaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }
                    }
                }
                // Opening n4
                p1 = nodi[op.NodeKeys[3]];
                // From corner 3 (Alfa1, Ztop): vertical candidates to corners 0 and 1 lying above,
                // horizontal ones to corners 1 and 2 lying to its left.
                foreach (Opening op2 in openingsOfGP)
                {
                    if (op2 != op)
                    {
                        // Vertical
                        p2 = nodi[op2.NodeKeys[0]];
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, true) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, true) &&
                            (p2.Point.Y > p1.Point.Y) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, true, nodiDaEscludereVerticalmente, out gamma))
                        {
                            verticaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }

                        p2 = nodi[op2.NodeKeys[1]];
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, true) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, true) &&
                            (p2.Point.Y > p1.Point.Y) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, true, nodiDaEscludereVerticalmente, out gamma))
                        {
                            verticaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }

                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, false) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, false) &&
                            (p2.X < p1.X) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, false, nodiDaEscludereOrizzontalmente, out gamma))
                        {
                            orizzontaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }

                        p2 = nodi[op2.NodeKeys[2]];
                        if (CheckIfPointIsNotInContourWall(nodiGP, p1.Point, false) &&
                            CheckIfPointIsNotInContourWall(nodiGP, p2.Point, false) &&
                            (p2.X < p1.X) && CheckIfOpeningsAreIntersectedByThisSegment(ref openingsOfGP, GP, p1, p2, false, nodiDaEscludereOrizzontalmente, out gamma))
                        {
                            orizzontaliPotenziali.Add(new tratto(p1.Key, p2.Key, gamma));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once the mesh is accepted: for each opening edge (0–1 and 2–3 among the horizontal
        /// segments, 1–2 and 3–0 among the vertical ones), SetTrattoOpening flags the final
        /// segments under it when the edge lies on the matching panel edge.
        /// </summary>
        private static void SetAllineamentiBordoFinestre(ModelLibrary.Collections collections, GeometryPanel GP, Vector3[] nodiGP, List<Node> nodi, ref List<tratto> verticali, ref List<tratto> orizzontali)
        {
            EventLoggerAndDebug.Logger.Log("WallMesher>SetAllineamentiBordoFinestre: GeometryPanel{" + GP.ToString() + "} inizia la procedura", DebugLevel.Normal);

            var openings = collections.Openings.Collection.Values.Cast<Opening>().Where(op =>
 op.ParentTypeElement == ElementTypeEnum.GeometryPanel && op.ParentKey == GP.Key);

            int i1, i2;//indici dell'array
            foreach (var op1 in openings)
            {

                i1 = 0;
                i2 = 1;
                SetTrattoOpening(nodi, op1, nodiGP, GP, i1, i2, ref orizzontali);
                i1 = 2;
                i2 = 3;
                SetTrattoOpening(nodi, op1, nodiGP, GP, i1, i2, ref orizzontali);
                i1 = 1;
                i2 = 2;
                SetTrattoOpening(nodi, op1, nodiGP, GP, i1, i2, ref verticali);
                i1 = 3;
                i2 = 0;
                SetTrattoOpening(nodi, op1, nodiGP, GP, i1, i2, ref verticali);
            }
        }

        /// <summary>
        /// Adds each opening edge as a limit and opening segment, then four new nodes at the panel
        /// corners and the four border segments as limits; it runs after both PreferenceAlgorithm
        /// calls in every inner pass.
        /// </summary>
        private static void GeneraAllineamentiBordoFinestre(ModelLibrary.Collections collections, GeometryPanel GP, Vector3[] nodiGP, ref List<Node> nodi, ref List<tratto> verticali, ref List<tratto> orizzontali)
        {
            int npNodi = nodi.Count - 1;
            var openings = collections.Openings.Collection.Values.Cast<Opening>().Where(op =>
    op.ParentTypeElement == ElementTypeEnum.GeometryPanel && op.ParentKey == GP.Key);

            int i1, i2;//indici dell'array
            foreach (var op1 in openings)
            {

                i1 = 0;
                i2 = 1;
                AddTrattoOpening(nodi, op1, nodiGP, GP, i1, i2, ref orizzontali);
                i1 = 2;
                i2 = 3;
                AddTrattoOpening(nodi, op1, nodiGP, GP, i1, i2, ref orizzontali);
                i1 = 1;
                i2 = 2;
                AddTrattoOpening(nodi, op1, nodiGP, GP, i1, i2, ref verticali);
                i1 = 3;
                i2 = 0;
                AddTrattoOpening(nodi, op1, nodiGP, GP, i1, i2, ref verticali);
            }
            // Panel corner i becomes node key nn[i], so the border segments follow the corner
            // order 0–1 and 2–3 horizontally, 1–2 and 3–0 vertically.
            int[] nn = new int[4];
            for (int i = 0; i < 4; i++)
            {
                nodi.Add(new Node(++npNodi, nodiGP[i]));
                nn[i] = npNodi;
            }
            // FORZA AL 100% TRATTI BORDO PARETE RIPETO NODI COINCIDENTI CHE GIA' ESISTONO
            AddTratto(GP, nodi, ref orizzontali, new tratto(nn[0], nn[1], 0f, IsLimit: true));
            AddTratto(GP, nodi, ref orizzontali, new tratto(nn[2], nn[3], 0f, IsLimit: true));
            AddTratto(GP, nodi, ref verticali, new tratto(nn[1], nn[2], 0f, IsLimit: true));
            AddTratto(GP, nodi, ref verticali, new tratto(nn[3], nn[0], 0f, IsLimit: true));
        }

        /// <summary>
        /// Adds the opening edge between corners i1 and i2 as a limit and opening segment when both
        /// corners give AlignNodes 0 against the panel edge with the same indices. Otherwise it
        /// flags IsOpening on every existing segment both corners align with, logging when none is
        /// found; the panel border segments are not in the lists yet at this point.
        /// </summary>
        private static void AddTrattoOpening(List<Node> nodi, Opening op1, Vector3[] nodiGP, GeometryPanel GP, int i1, int i2, ref List<tratto> tratti)
        {
            if (Operations.AlignNodes(nodi[op1.NodeKeys[i1]].Point, nodiGP[i1], nodiGP[i2]) == 0
                && Operations.AlignNodes(nodi[op1.NodeKeys[i2]].Point, nodiGP[i1], nodiGP[i2]) == 0)
            {
                AddTratto(GP, nodi, ref tratti, new tratto(op1.NodeKeys[i1], op1.NodeKeys[i2], 0f, IsLimit: true, IsOpening: true));
            }
            else
            {
                EventLoggerAndDebug.Logger.Log("WallMesher>AddTrattoOpening: I nodi {" + nodi[op1.NodeKeys[i1]].ToString() + "} e {" + nodi[op1.NodeKeys[i2]].ToString() + "} della opening {Key=" + op1.Key.ToString() + "} sono allineati a quelli della parete {" + GP.ToString() + "}. Cerca il tratto", DebugLevel.Normal);

                var test = tratti.Where(x => Operations.AlignNodes(nodi[op1.NodeKeys[i1]].Point, nodi[x.NodeI].Point, nodi[x.NodeJ].Point) > 0 &&
                                                  Operations.AlignNodes(nodi[op1.NodeKeys[i2]].Point, nodi[x.NodeI].Point, nodi[x.NodeJ].Point) > 0);
                if (test.Count() == 0)
                {
                    EventLoggerAndDebug.Logger.Log("WallMesher>AddTrattoOpening: non è stato individuato alcun tratto}", DebugLevel.Normal);
                }
                foreach (tratto item in test)
                {
                    item.IsOpening = true;
                }
            }
        }

        /// <summary>
        /// Acts only on edges whose two corners give AlignNodes above 0 against the matching panel
        /// edge: every segment both corners align with is flagged IsOpening, and an error is logged
        /// when none is found.
        /// </summary>
        private static void SetTrattoOpening(List<Node> nodi, Opening op1, Vector3[] nodiGP, GeometryPanel gp, int i1, int i2, ref List<tratto> tratti)
        {
            if (Operations.AlignNodes(nodi[op1.NodeKeys[i1]].Point, nodiGP[i1], nodiGP[i2]) > 0
                && Operations.AlignNodes(nodi[op1.NodeKeys[i2]].Point, nodiGP[i1], nodiGP[i2]) > 0)
            {
                EventLoggerAndDebug.Logger.Log("WallMesher>SetTrattoOpening: I nodi {" + nodi[op1.NodeKeys[i1]].ToString() + "} e {" + nodi[op1.NodeKeys[i2]].ToString() + "} della opening {Key=" + op1.Key.ToString() + "} sono allineati a quelli della parete {" + gp.ToString() + "}. Cerca il tratto", DebugLevel.Normal);

                var test = tratti.Where(x => Operations.AlignNodes(nodi[op1.NodeKeys[i1]].Point, nodi[x.NodeI].Point, nodi[x.NodeJ].Point) > 0 &&
                Operations.AlignNodes(nodi[op1.NodeKeys[i2]].Point, nodi[x.NodeI].Point, nodi[x.NodeJ].Point) > 0);
                if (test.Count() == 0)
                {
                    EventLoggerAndDebug.Logger.Log("WallMesher>SetTrattoOpening: non è stato individuato alcun tratto}", DebugLevel.Error);
                }
                foreach (tratto item in test)
                {
                    item.IsOpening = true;
                }
            }
        }

        /// <summary>
        /// Sets Gamma to 0 on every candidate whose NodeJ is one of the given nodes, so in
        /// PreferenceAlgorithm nodes nominating by lowest Gamma turn to these first, ahead of any
        /// positive Gamma.
        /// </summary>
        private static void ForzaPreferenze(GeometryPanel GP, bool IsVert, ref List<tratto> Potenziali, List<Node> nodiNonAccoppiati)
        {
            EventLoggerAndDebug.Logger.Log("WallMesher>ForzaPreferenze: GeometryPanel{" + GP.ToString() + "} inizia la procedura IsVert=" + IsVert.ToString(), DebugLevel.Normal);

            if (nodiNonAccoppiati.Count > 0)
            {
                foreach (var n in nodiNonAccoppiati)
                {
                    foreach (var tr in Potenziali.Where(x => x.NodeJ == n.Key))
                    {
                        tr.Gamma = 0f;
                    }
                }
            }
        }
        /// <summary>
        /// Chooses segments of one orientation by mutual preference. Each round every node
        /// nominates its lowest-Gamma outgoing candidate; from the first nomination the chain
        /// follows each target's own nomination until two nodes nominate each other. That pair is
        /// kept if it crosses no segment already in Effettivi, split at crossings with
        /// EffettiviOrtogonali, and every candidate touching either node is removed. Unpaired nodes
        /// come back in NodiNonAccoppiati; returns true only when no candidate is left.
        /// </summary>
        private static bool PreferenceAlgorithm(ref ModelLibrary.Collections collections, GeometryPanel GP, bool IsVert, List<tratto> Potenziali, ref List<tratto> Effettivi, ref List<tratto> EffettiviOrtogonali, ref List<Node> nodi, out List<Node> NodiNonAccoppiati)
        {
            EventLoggerAndDebug.Logger.Log("WallMesher>PreferenceAlgorithm: GeometryPanel{" + GP.ToString() + "} inizia la procedura IsVert=" + IsVert.ToString(), DebugLevel.Normal);

            NodiNonAccoppiati = new List<Node>();
            foreach (var n in nodi)
            {
                NodiNonAccoppiati.Add(n);
            }
            int allocatedNodes = nodi.Count;
            int NumNodi = nodi.Count - 1;
            // The caller's list is replaced through ref, so entries from before the call are
            // dropped.
            Effettivi = new List<tratto>();
            tratto wi;
            bool condizioni;
            int it = 0;
            // Rounds are capped at allocatedNodes + 1 and each chain at 2 × allocatedNodes + 1
            // steps; a round that removes nothing leaves the next round with the same nominations.
            while (Potenziali.Count > 0 && it <= allocatedNodes)
            {
                it++;
                var WiPotenziali = new List<tratto>();
                foreach (var n in nodi)
                {
                    var candidatesFromNode = Potenziali.Where(x => x.NodeI == n.Key).OrderBy(x => x.Gamma);

                    if (candidatesFromNode.Count() > 0)
                    {
                        WiPotenziali.Add(candidatesFromNode.First());
                    }
                }

                condizioni = true;
                // Example: A nominates B, B nominates C and C nominates B; from A the chain moves
                // to B–C, finds C pointing back at B and keeps B–C, removing every candidate at B
                // or C, A's included.
                wi = WiPotenziali.First();
                int ispoints = 0;
                while (condizioni && ispoints <= allocatedNodes * 2)
                {
                    ispoints++;
                    var test = WiPotenziali.Where(x => x.NodeI == wi.NodeJ);
                    if (test.Count() > 0)
                    {
                        var wj = test.First();
                        if (wj.NodeJ == wi.NodeI)
                        {
                            Vector3 pOut;
                            tratto TrattoDaSpezzare;
                            // A mutual pair crossing a segment of the same orientation already
                            // kept is discarded with all candidates at both nodes, and the two
                            // nodes stay unpaired.
                            if (CheckIfTrattiAreIntersectedByThisTratto(nodi, ref Effettivi, wi.NodeI, wi.NodeJ, out pOut, out TrattoDaSpezzare))
                            {
                                if (CheckIfTrattiAreIntersectedByThisTratto(nodi, ref EffettiviOrtogonali, wi.NodeI, wi.NodeJ, out pOut, out TrattoDaSpezzare))
                                {
                                    condizioni = false;
                                    AddTratto(GP, nodi, ref Effettivi, wi);

                                    Potenziali.RemoveAll(x => x.NodeI == wi.NodeI || x.NodeJ == wi.NodeI || x.NodeI == wi.NodeJ || x.NodeJ == wi.NodeJ);
                                    NodiNonAccoppiati.RemoveAll(x => x.Key == wi.NodeI || x.Key == wi.NodeJ);
                                }
                                else
                                {
                                    // A crossing with an orthogonal segment adds a node at the
                                    // first crossing found, splits that segment, and adds the pair
                                    // in pieces through AddTrattoSpezzato, which splits any
                                    // further crossings.
                                    condizioni = false;
                                    Node p = new Node(++NumNodi, pOut);
                                    nodi.Add(p);
                                    SpezzaTratto(GP, nodi, ref EffettiviOrtogonali, TrattoDaSpezzare, p.Key);

                                    AddTrattoSpezzato(GP, nodi, ref Effettivi, ref EffettiviOrtogonali, wi.NodeI, p.Key, ref NumNodi);
                                    AddTrattoSpezzato(GP, nodi, ref Effettivi, ref EffettiviOrtogonali, p.Key, wi.NodeJ, ref NumNodi);

                                    Potenziali.RemoveAll(x => x.NodeI == wi.NodeI || x.NodeJ == wi.NodeI || x.NodeI == wi.NodeJ || x.NodeJ == wi.NodeJ);
                                    NodiNonAccoppiati.RemoveAll(x => x.Key == wi.NodeI || x.Key == wi.NodeJ);
                                }
                            }
                            else
                            {
                                Potenziali.RemoveAll(x => x.NodeI == wi.NodeI || x.NodeJ == wi.NodeI || x.NodeI == wi.NodeJ || x.NodeJ == wi.NodeJ);
                            }
                        }
                        else
                        {
                            wi = wj;
                        }
                    }
                    else
                    {
                        // A target with no nomination of its own ends the round.
                        condizioni = false;
                    }
                }
                WiPotenziali.Clear();
            }
            if (Potenziali.Count == 0)
            {
                return true;
            }
            return false;
        }
    }
}
