/*
 * Fiber is a quadrilateral element on four nodes. This code links its six global degrees of
 * freedom (three translations and three rotations about its centroid G) to interfaces and to slave
 * elements, and adds solved increments into its displacement state. It also picks fibers by a
 * screen rectangle or by the nearest ray hit, and draws them as flat or extruded quads. Node
 * positions, fibers and drawing settings are read from the shared Model.GetIstance().Collections
 * and ModelDrawer.FiberSettings. ComputeAff or ComputeAffSlaved must fill Aff before the interface
 * afference or the Update methods read it. For a slave, its master's Aff must already be filled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EventLoggerAndDebug;
using MatrixManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using Model = ModelLibrary.Model;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using Objects.Analyses;
using Objects.ElementStates;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;

namespace Objects
{
    public partial class Fiber : ComputationalElement
    {
        /// <summary>
        /// Serialized point that reads and writes the fourth entry of _nInt, converting between the
        /// plot point type and the XNA Vector3 with ToPlot and ToXNA.
        /// </summary>
        [TeltaZo.Serialize("NInt4", null, true, int.MaxValue, false, 0, false, false, false)]
        TeltaZo.Point3d nInt4
        {
            get { return _nInt[3].ToPlot(); }
            set { _nInt[3] = value.ToXNA(); }
        }

        /// <summary>
        /// Fills rows of I.Aff so that each interface quantity becomes a weighted sum of this
        /// fiber's rigid-body degrees of freedom. Each weight row comes from PointAfference at a
        /// node point along one axis of the interface reference system. Parameter i picks which set
        /// of interface rows is written. The method always returns 0.
        /// </summary>
        public override int ComputeInterfaceAfference(ModelLibrary.Model model, Interface I, Node myNode1, Node myNode2, int gdl, int i)
        {
            Fiber myFiber = this;
            int j = default(int);
            int minflag = 0;

            int spDim = default(int),
                CompDim = default(int),
                indDown = default(int),  // Indice dello spostamento inferiore dell'interfaccia
                indUp = default(int);    // Indice dello spostamento superiore dell'interfaccia
            int[] indRot = new int[2];   // Indice della rotazione dell'interfaccia

            AfferenceMatrix m1 = new AfferenceMatrix(),
                      m2 = new AfferenceMatrix(),
                      m3 = new AfferenceMatrix();

            // Side 0 writes rows 0 and 1, compression row 4 and the first sliding and rotation
            // slots. The other side writes rows 3 and 2, row 5, and the slots one or two places
            // further on, so the two sides never overwrite each other's rows.
            if (i == 0)
            {
                indDown = 0;
                indUp = 1;
                CompDim = 4;
                spDim = Interface.GetFlexionalGdl();
                indRot[0] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl();
                indRot[1] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 1;
            }
            else
            {
                indDown = 3;
                indUp = 2;
                CompDim = 5;
                spDim = Interface.GetFlexionalGdl() + 1;
                indRot[0] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 2;
                indRot[1] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 3;
            }

            Vector3[] n = new Vector3[4];

            // Finds which fiber edge (corner j to corner j+1, with corner 3 wrapping to 0) the
            // interface's two nodes match, in either order, and stores that edge number plus one.
            // For example, nodes matching corners 3 and 0 give minflag 4. With no match minflag
            // stays 0, and if several edges match the last one wins.
            for (j = 0; j < 4; j++)
            {
                if (I.NodeKeys[0] == myFiber.NodeKeys[j] && I.NodeKeys[1] == myFiber.NodeKeys[(j < 3) ? (j + 1) : 0] || I.NodeKeys[1] == myFiber.NodeKeys[j] && I.NodeKeys[0] == myFiber.NodeKeys[(j < 3) ? (j + 1) : 0])
                    minflag = j + 1;
            }
            for (j = 0; j < 4; j++)
            {
                n[j] = model.Collections.Nodes.Get(myFiber.NodeKeys[j]).GetAs<Node>().Point;
            }

            // If all three interface points lie in the plane through the first three corners, the
            // interface lies on the fiber's face rather than on an edge, and minflag becomes 5,
            // overriding any edge match.
            if (UtilityLibrary.Matematics.Operations.IsPointInPlane(n[0], n[1], n[2], I.VInt3D[0]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(n[0], n[1], n[2], I.VInt3D[1]) && UtilityLibrary.Matematics.Operations.IsPointInPlane(n[0], n[1], n[2], I.VInt3D[2]))
                minflag = 5;

            // m1 and m2 project the rigid motion of the fiber at node 1 and node 2 onto e2. m3
            // projects it at node 2 onto e1, giving the sliding component.
            PointAfference(model.Collections, myNode1.Point, minflag, ref m1, I, 2);
            PointAfference(model.Collections, myNode2.Point, minflag, ref m2, I, 2);
            PointAfference(model.Collections, myNode2.Point, minflag, ref m3, I, 1);
            // SetThrough combines the fiber's own Aff rows with the coefficient rows just built,
            // so the interface rows end up expressed in global degrees of freedom.
            I.Aff[indDown].SetThrough(myFiber.Aff, m1, 1);
            I.Aff[indUp].SetThrough(myFiber.Aff, m2, 1);
            I.Aff[spDim].SetThrough(myFiber.Aff, m3, 1);

            // The compression row gets the fiber's rotation degrees of freedom (Aff rows 3 to 5)
            // weighted by the components of e1. Components at or below 0.0001 in absolute value
            // are skipped, so an e1 along X adds one term only.
            if (Math.Abs(I.ReferenceSystem.e1.X) > 0.0001)
            {
                I.Aff[CompDim].Add_Gdl(myFiber.Aff[3].Read_Gdl(0));
                I.Aff[CompDim].Add_Alfa(I.ReferenceSystem.e1.X);
            }
            if (Math.Abs(I.ReferenceSystem.e1.Y) > 0.0001)
            {
                I.Aff[CompDim].Add_Gdl(myFiber.Aff[4].Read_Gdl(0));
                I.Aff[CompDim].Add_Alfa(I.ReferenceSystem.e1.Y);
            }
            if (Math.Abs(I.ReferenceSystem.e1.Z) > 0.0001)
            {
                I.Aff[CompDim].Add_Gdl(myFiber.Aff[5].Read_Gdl(0));
                I.Aff[CompDim].Add_Alfa(I.ReferenceSystem.e1.Z);
            }

            // m3 is reused for the rotation rows, projected along e3 at each node in turn. Each
            // SetThrough consumes it before the next PointAfference overwrites it.
            PointAfference(model.Collections, myNode1.Point, minflag - 1, ref m3, I, 3);
            I.Aff[indRot[0]].SetThrough(myFiber.Aff, m3, 1);
            PointAfference(model.Collections, myNode2.Point, minflag - 1, ref m3, I, 3);
            I.Aff[indRot[1]].SetThrough(myFiber.Aff, m3, 1);
            return 0;
        }
        /// <summary>
        /// Gives a non-slave fiber its own six degrees of freedom through
        /// AfferenceMatrix.ComputeAff, starting from gdl. The return value is the count it claims:
        /// 6, or 0 for a slave, whose rows are filled later by ComputeAffSlaved.
        /// </summary>
        public int ComputeAff(int gdl)
        {
            Fiber myFiber = this;
            if (myFiber.IsSlave()) return 0;
            MatrixManager.AfferenceMatrix.ComputeAff(myFiber.Aff, gdl, 6);
            return 6;
        }
        /// <summary>
        /// Applica i vincoli di master slave sui gradi di libertà
        /// </summary>
        public int ComputeAffSlaved(ModelLibrary.Collections collections, int gdl)
        {
            Fiber myFiber = this;
            // Only slaves are handled here. Masters keep what ComputeAff gave them, and the method
            // returns 0.
            if (!myFiber.IsSlave()) return 0;

            // The master is looked up by key and type. If it is missing or is not a
            // ComputationalElement, the fiber is logged and numbered as an independent element. In
            // that case the return value is the number of degrees of freedom it claimed.
            ComputationalElement walk = collections.TryGetElement(myFiber.MasterElementKey, myFiber.MasterElementType) as ComputationalElement;
            if (walk == null)
            {
                Logger.Log($"Unable to apply internal constraint for Fiber element {myFiber.Name} because it's missing master element {myFiber.MasterElementType.ToString()} {myFiber.MasterElementKey.ToString()}", DebugLevel.Serious);
                MatrixManager.AfferenceMatrix.ComputeAff(myFiber.Aff, gdl, myFiber.GetDimAffTot());
                return myFiber.GetDimAffTot();
            }

            // Each row is reset and then given the first degree of freedom and weight of the
            // master's matching row. The slave therefore moves exactly as the master, and the
            // master must already hold at least GetDimAffTot numbered rows.
            AfferenceMatrix.Init(myFiber.Aff, myFiber.GetDimAffTot());

            for (int i = 0; i < myFiber.GetDimAffTot(); i++)
            {
                myFiber.Aff[i].Add_Gdl(walk.Aff[i].Read_Gdl(0));
                myFiber.Aff[i].Add_Alfa(walk.Aff[i].Read_Alfa(0));
            }
            return 0;
        }
        /// <param name="DirLoc">1 nella direzione di Vett1, 2 nella direzione di vett2</param>
        public bool PointAfference(Collections Collections, Microsoft.Xna.Framework.Vector3 n, int k, ref AfferenceMatrix aff, Interface Int, int DirLoc)
        {
            // Projects the fiber's rigid motion at point n onto one interface axis: 1 for e1, 2
            // for e2, 3 for e3. The six resulting coefficients are stored in aff. It always
            // returns true.
            double[] Coeff = new double[6];
            // Any other DirLoc leaves Coeff as allocated, all zero, so aff is set to a row of zero
            // weights.
            if (DirLoc == 2)
                FindAff_p_v(k, n, Int.ReferenceSystem.e2, ref Coeff);
            else if (DirLoc == 1)
                FindAff_p_v(k, n, Int.ReferenceSystem.e1, ref Coeff);
            else if (DirLoc == 3)
                FindAff_p_v(k, n, Int.ReferenceSystem.e3, ref Coeff);

            aff.SetFromCoefficients(Coeff, 6);
            return true;
        }
        /// <summary>
        /// Adds to Aff the terms giving the displacement of node _n along Dir. Translations
        /// contribute fiber rows 0 to 2 scaled by Dir's components. Rotations contribute rows 3 to
        /// 5 scaled through the lever arm from G. Zero products add no term.
        /// </summary>
        public void PointAfference(int IndVert, Node _n, Microsoft.Xna.Framework.Vector3 Dir, ref AfferenceMatrix Aff, bool trasl, bool rotation, bool shear)
        {
            Fiber myFiber = this;
            if (trasl)
            {
                if (Dir.X != 0)
                {
                    Aff.Add_Gdl(myFiber.Aff[0].Read_Gdl(0));
                    Aff.Add_Alfa(myFiber.Aff[0].Read_Alfa(0) * Dir.X);
                }
                if (Dir.Y != 0)
                {
                    Aff.Add_Gdl(myFiber.Aff[1].Read_Gdl(0));
                    Aff.Add_Alfa(myFiber.Aff[1].Read_Alfa(0) * Dir.Y);
                }
                if (Dir.Z != 0)
                {
                    Aff.Add_Gdl(myFiber.Aff[2].Read_Gdl(0));
                    Aff.Add_Alfa(myFiber.Aff[2].Read_Alfa(0) * Dir.Z);
                }
            }
            // Rotations are added only when trasl's companion flag rotation is set and IndVert is
            // not -1.
            if (rotation && (IndVert != -1))
            {
                Vector3 vdir = new Vector3(),
                        curVect = new Vector3();      //Versore corrente di e[i]
                for (int i = 0; i < 3; i++)
                {
                    if (i == 0)
                    {
                        vdir.X = 1;
                        vdir.Y = 0;
                        vdir.Z = 0;       //Asse x
                    }
                    else if (i == 1)
                    {
                        vdir.X = 0;
                        vdir.Y = 1;
                        vdir.Z = 0;       //Asse y
                    }
                    else if (i == 2)
                    {
                        vdir.X = 0;
                        vdir.Y = 0;
                        vdir.Z = 1;       //Asse z
                    }
                    // curVect is the motion of _n caused by a unit rotation about axis i around G.
                    // Each nonzero component of Dir times curVect adds a separate term on the same
                    // degree of freedom, and together these terms sum to Dir dotted with curVect.
                    curVect = Vector3.Cross(vdir, _n.Point - myFiber.G);

                    if (Dir.X * curVect.X != 0)
                    {
                        Aff.Add_Gdl(myFiber.Aff[3 + i].Read_Gdl(0));
                        Aff.Add_Alfa(myFiber.Aff[3 + i].Read_Alfa(0) * (Dir.X * curVect.X));
                    }
                    if (Dir.Y * curVect.Y != 0)
                    {
                        Aff.Add_Gdl(myFiber.Aff[3 + i].Read_Gdl(0));
                        Aff.Add_Alfa(myFiber.Aff[3 + i].Read_Alfa(0) * (Dir.Y * curVect.Y));
                    }
                    if (Dir.Z * curVect.Z != 0)
                    {
                        Aff.Add_Gdl(myFiber.Aff[3 + i].Read_Gdl(0));
                        Aff.Add_Alfa(myFiber.Aff[3 + i].Read_Alfa(0) * (Dir.Z * curVect.Z));
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Writes into Coeff the weights that turn the fiber's rigid motion into the displacement
        /// of point n along direction a. The first three are a itself, and the last three are the
        /// cross product of (n − G) with a. Example: G at the origin, n = (1,0,0) and a = (0,1,0)
        /// give [0,1,0,0,0,1], so only translation Y and rotation about Z move n along a.
        /// </summary>
        public void FindAff_p_v(int nl, Vector3 n, Vector3 a, ref double[] Coeff)
        {
            Fiber myFiber = this;
            int i;

            for (i = 0; i < 6; i++)
            {
                Coeff[i] = 0;
            }

            Microsoft.Xna.Framework.Vector3 nR;
            nR = new Microsoft.Xna.Framework.Vector3();
            nR.X = n.X - myFiber.G.X;
            nR.Y = n.Y - myFiber.G.Y;
            nR.Z = n.Z - myFiber.G.Z;

            Coeff[0] = a.X;
            Coeff[1] = a.Y;
            Coeff[2] = a.Z;
            // These three lines expand (nR × a), since a rotation θ moves the point by θ × nR, and
            // (θ × nR)·a equals θ·(nR × a).
            Coeff[3] = -nR.Z * a.Y + nR.Y * a.Z;
            Coeff[4] = nR.Z * a.X - nR.X * a.Z;
            Coeff[5] = -nR.Y * a.X + nR.X * a.Y;
        }

        /// <summary>
        /// Adds the solved increment to each displacement component. Each U entry gains the sum of
        /// the solution values at its row's degrees of freedom times their weights. The loop is
        /// bounded by the length of Status.U, so Aff must have at least that many rows.
        /// </summary>
        public override void UpdateDomain(LinearSystem LS, IntegratorState state)
        {
            int gdl;
            {
                for (int ind = 0; ind < Status.U.Count(); ind++)
                    for (int k = 0; k < Aff[ind].N; k++)
                    {
                        // Degrees of freedom are stored counting from 1, while LinearSystem.GetX
                        // indexes from 0.
                        gdl = Aff[ind].Read_Gdl(k) - 1;
                        Status.U[ind] += LS.GetX(gdl) * Aff[ind].Read_Alfa(k);
                    }
            }
        }

        /// <summary>
        /// Same accumulation as UpdateDomain, but bounded by the number of Aff rows, so Status.U
        /// must have at least that many entries.
        /// </summary>
        public override void UpdateUElem(LinearSystem LS)
        {
            Fiber myFiber = this;
            int gdl;
            {
                for (int ind = 0; ind < myFiber.Aff.Count; ind++)
                    for (int k = 0; k < myFiber.Aff[ind].N; k++)
                    {
                        gdl = myFiber.Aff[ind].Read_Gdl(k) - 1;
                        myFiber.Status.U[ind] += LS.GetX(gdl) * myFiber.Aff[ind].Read_Alfa(k);
                    }
            }
        }



        #region Cattura elementi

        /// <summary>
        /// Cattura gli elementi presenti nella selezione rettangolare
        /// </summary>
        public static bool CatchInRectangularSelection(Ray Ray, out ConcurrentBag<Element> Fibers)
        {
            // Collects every fiber whose four projected corners pass IntersectionTestForGUI
            // against the rectangle dragged between the camera's initial and current mouse
            // positions. It returns true if any fiber was added.
            Camera camera = Camera.current;
            Collections Collections = Model.GetIstance().Collections;

            bool found = false;
            Fibers = new ConcurrentBag<Element>();

            float xOld = camera.MousePositionInitial.X,
                yOld = camera.MousePositionInitial.Y,
                xNew = camera.MousePositionCurrent.X,
                yNew = camera.MousePositionCurrent.Y;

            // True when the drag started to the right of where the mouse is now. It is passed to
            // the intersection test together with the rectangle.
            bool IsRight = xOld > xNew;

            float pickXLowest = Math.Min(xOld, xNew),
                pickXHighest = Math.Max(xOld, xNew),
                pickYLowest = Math.Min(yOld, yNew),
                pickYHighest = Math.Max(yOld, yNew);

            List<Vector2> ProjectedVertices = new List<Vector2>(),
                RectPolyline = new List<Vector2>();

            // The rectangle is stored as four corners from the normalized bounds. Dragging from
            // (200,50) to (100,150) gives x from 100 to 200 and y from 50 to 150, with IsRight
            // true.
            RectPolyline.Add(new Vector2(pickXLowest, pickYHighest));
            RectPolyline.Add(new Vector2(pickXHighest, pickYHighest));
            RectPolyline.Add(new Vector2(pickXHighest, pickYLowest));
            RectPolyline.Add(new Vector2(pickXLowest, pickYLowest));

            int NumNodes = 4;

            // One list is reused for every fiber and cleared after each test, so each test sees
            // only the current fiber's four projected corners.
            foreach (Fiber CurrentFiber in Collections.Fibers.Collection.Values)
            {
                for (int i = 0; i < NumNodes; i++)
                    ProjectedVertices.Add(camera.Project2(Collections.Nodes.Get(CurrentFiber.NodeKeys[i]).Point));
                if (UtilityLibrary.Matematics.Operations.IntersectionTestForGUI(IsRight, RectPolyline, ProjectedVertices))
                {
                    found = true;
                    Fibers.Add(CurrentFiber);
                }

                ProjectedVertices.Clear();
            }

            RectPolyline = null;
            ProjectedVertices = null;
            return found;
        }

        #region CatchNearRayIntersected


        /// <summary>
        /// Returns the visible fiber whose surface the ray hits nearest, along with the hit
        /// distance. It uses the current shrink and extrusion settings. fiber and Distance stay
        /// null when nothing is hit.
        /// </summary>
        public static bool CatchNearRayIntersected(ViewDirectionEnum _viewdiretion, ViewTypeEnum ViewType, Ray ray, bool NotGenerated, out Fiber fiber, out float? Distance)
        {
            float? DistanceCurrent, MinDistance;
            var Collections = Model.GetIstance().Collections;

            bool found = false;
            fiber = null;
            Distance = null;

            // When fibers are hidden globally, nothing can be picked and false is returned before
            // any test.
            if (!ModelDrawer.FiberSettings.IsVisible) return found;


            // Normalizes the direction of the local copy of the ray.
            ray.Direction.Normalize();

            MinDistance = null;
            DistanceCurrent = null;

            int myKey = 0;

            bool checkIfNotGenerated = true;

            // MaxDegreeOfParallelism = 1 makes the loop run one body at a time, so the shared
            // found, MinDistance and myKey are never written concurrently.
            Parallel.ForEach(Collections.Fibers.Collection.Values, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
            {
                Fiber CurrentFiber = _obj;

                // When NotGenerated is set, only fibers with no parent element qualify. Otherwise
                // the flag keeps its initial true.
                if (NotGenerated)
                    checkIfNotGenerated = CurrentFiber.ParentTypeElement == ElementTypeEnum.None;

                if ((CurrentFiber.IsVisible(_viewdiretion, ViewType)) && checkIfNotGenerated &&
                    (CurrentFiber.IsRayIntersect(ray, ModelDrawer.FiberSettings.IsExtruded, ModelDrawer.FiberSettings.IsShrink, out DistanceCurrent)))
                {
                    found = true;
                    // The first hit sets MinDistance, and later hits replace it only when strictly
                    // nearer, so on equal distances the earlier fiber is kept.
                    if (MinDistance == null || DistanceCurrent < MinDistance)
                    {
                        MinDistance = DistanceCurrent;
                        myKey = CurrentFiber.Key;
                    }
                }
            });

            // Only the key is recorded in the loop. The fiber is fetched again from the collection
            // here, and the ContainsKey check guards the default key 0.
            if (found && Collections.Fibers.Collection.ContainsKey(myKey))
            {
                fiber = Collections.Fibers.Get(myKey).GetAs<Fiber>();
                Distance = MinDistance;
            }

            return found;
        }

        /// <summary>
        /// Same nearest-hit search, but without the global visibility early return. Every fiber is
        /// tested as extruded and unshrunk, with IsResponseUndeformed passed as true.
        /// </summary>
        public static bool CatchNearRayIntersectedBridge(ViewDirectionEnum _viewdiretion, ViewTypeEnum ViewType, Ray ray, bool NotGenerated, out Fiber fiber, out float? Distance)
        {
            float? DistanceCurrent, MinDistance;
            var Collections = Model.GetIstance().Collections;

            bool found = false;
            fiber = null;
            Distance = null;

            ray.Direction.Normalize();

            MinDistance = null;
            DistanceCurrent = null;

            int myKey = 0;

            bool checkIfNotGenerated = true;

            Parallel.ForEach(Collections.Fibers.Collection.Values, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
            {
                Fiber CurrentFiber = _obj;

                if (NotGenerated)
                    checkIfNotGenerated = CurrentFiber.ParentTypeElement == ElementTypeEnum.None;

                if ((CurrentFiber.IsVisible(_viewdiretion, ViewType)) && checkIfNotGenerated &&
                    (CurrentFiber.IsRayIntersect(ray, true, false, out DistanceCurrent, true)))
                {
                    found = true;
                    if (MinDistance == null || DistanceCurrent < MinDistance)
                    {
                        MinDistance = DistanceCurrent;
                        myKey = CurrentFiber.Key;
                    }
                }
            });

            if (found && Collections.Fibers.Collection.ContainsKey(myKey))
            {
                fiber = Collections.Fibers.Get(myKey).GetAs<Fiber>();
                Distance = MinDistance;
            }

            return found;
        }


        /// <summary>
        /// A fiber is visible only if fibers are shown globally and it is marked Visible. In the
        /// drawing-plane view and in every non-3D view it is hidden when two or more corners fall
        /// outside the band between the bottom and top drawing planes. In a geometric view, fibers
        /// with a parent element are always hidden.
        /// </summary>
        public override bool IsVisible(ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType)
        {
            var Collections = Model.GetIstance().Collections;
            Fiber myFiber = this;
            bool vis = ModelDrawer.FiberSettings.IsVisible && myFiber.Visible;


            if (vis)
            {
                if (ViewDirection == ViewDirectionEnum.DrawingPlane01)
                {
                    bool allNodesOutsidePlane = true;
                    int nodesAbovePlane = 0;

                    // allNodesOutsidePlane becomes false as soon as one corner lies outside the
                    // band, and nodesAbovePlane counts those corners. Together they hide the fiber
                    // when two or more corners are out.
                    for (int index = 0; index < 4; index++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[myFiber.NodeKeys[index]].Point, false, false))
                            allNodesOutsidePlane &= true;
                        else
                        {
                            allNodesOutsidePlane &= false;
                            nodesAbovePlane++;
                        }
                    }
                    if (!allNodesOutsidePlane && nodesAbovePlane > 1) vis = false;
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    // Same corner test as the drawing-plane case, applied to every 2D view
                    // direction.
                    bool allNodesOutsidePlane = true;
                    int nodesAbovePlane = 0;

                    for (int index = 0; index < 4; index++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[myFiber.NodeKeys[index]].Point, false, false))
                            allNodesOutsidePlane &= true;
                        else
                        {
                            allNodesOutsidePlane &= false;
                            nodesAbovePlane++;
                        }
                    }
                    if (!allNodesOutsidePlane && nodesAbovePlane > 1) vis = false;
                }
            }

            // This check runs even when vis is already false, and it can only turn visibility off.
            if (ViewType == ViewTypeEnum.Geometric)
            {
                if (myFiber.ParentTypeElement != ElementTypeEnum.None)
                    vis = false;
            }
            return vis;
        }



        /// <summary>
        /// Tests the ray against the fiber's faces, moved by the current response if one is shown.
        /// The smaller of the two face hits is kept in Distance. Any exception is logged and
        /// reported as no hit.
        /// </summary>
        internal bool IsRayIntersect(Ray ray, bool IsExtruded, bool IsShrink, out float? Distance, bool IsResponseUndeformed = false)
        {
            var Collections = Model.GetIstance().Collections;
            Fiber myFiber = this;
            bool found = false;

            Distance = null;
            float? newDistance = null;
            try
            {
                Vector3[] VerticesDown = new Vector3[4],
                         VerticesUp = new Vector3[4];

                // Shrinking moves each corner toward G by the ShrinkDistance fraction of its
                // distance. Only VerticesDown is filled in this branch.
                if (IsShrink)
                {

                    for (int i = 0; i < 4; i++)
                        VerticesDown[i] = Collections.Nodes.Get(myFiber.NodeKeys[i]).GetAs<Node>().Point + ModelDrawer.FiberSettings.ShrinkDistance * (myFiber.G - Collections.Nodes.Get(myFiber.NodeKeys[i]).GetAs<Node>().Point);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // The two faces sit half the thickness above and below the mid-surface
                        // along Normal.
                        VerticesDown[i] = Collections.Nodes.Get(myFiber.NodeKeys[i]).GetAs<Node>().Point + 0.5f * myFiber.Thickness * myFiber.Normal;
                        VerticesUp[i] = Collections.Nodes.Get(myFiber.NodeKeys[i]).GetAs<Node>().Point - 0.5f * myFiber.Thickness * myFiber.Normal;
                    }
                }
                // With a response shown, both vertex sets are displaced using the response scale
                // factor, so picking matches the deformed drawing.
                if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                {
                    VerticesDown = DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, VerticesDown);
                    VerticesUp = DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, VerticesUp);
                }

                // The axis-aligned box enclosing both faces serves as a cheap first test before
                // the patch tests.
                Vector3 pm = VerticesDown[0], pM = VerticesDown[0];
                for (int index = 1; index < VerticesDown.Count(); index++)
                {
                    pm = Microsoft.Xna.Framework.Vector3.Min(pm, VerticesDown[index]);
                    pM = Microsoft.Xna.Framework.Vector3.Max(pM, VerticesDown[index]);
                }

                for (int index = 0; index < VerticesUp.Count(); index++)
                {
                    pm = Microsoft.Xna.Framework.Vector3.Min(pm, VerticesUp[index]);
                    pM = Microsoft.Xna.Framework.Vector3.Max(pM, VerticesUp[index]);
                }

                var bbox = new Microsoft.Xna.Framework.BoundingBox(pm, pM);

                // Each face is tested only if the ray hits the box, and CheckDistance merges each
                // face's result into Distance.
                if ((bbox.Intersects(ray)).HasValue)
                {

                    XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref VerticesDown[0], ref VerticesDown[1], ref VerticesDown[2], ref VerticesDown[3], ref newDistance);
                    ModelManagement.ModelOperations.CheckDistance(ref Distance, newDistance);

                    XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref VerticesUp[0], ref VerticesUp[1], ref VerticesUp[2], ref VerticesUp[3], ref newDistance);
                    ModelManagement.ModelOperations.CheckDistance(ref Distance, newDistance);
                }


                VerticesDown = null;


                // Any recorded distance counts as a hit.
                if (Distance != null)
                    found = true;

            }
            catch (Exception ex)
            {
                // The error is logged and found stays false, so a fiber with a missing node is
                // never picked.
                Logger.Log(ex, $"Error in FiberOperations>IsRayIntersect", DebugLevel.Serious);
            }

            return found;
        }

        /// <summary>
        /// Ray test with extrusion on and shrinking off, matching the settings used by the bridge
        /// picking.
        /// </summary>
        internal bool IsRayIntersected(Ray ray, out float? Distance)
        {
            return IsRayIntersect(ray, true, false, out Distance);
        }

        /// <summary>
        /// Draws the fiber's local axes. Their length is 20% of the shorter of edge 1–2 and edge
        /// 2–3: edges of 5 and 2 give axes 0.4 long.
        /// </summary>
        public override void DrawReferenceSystem()
        {
            var Collections = Model.GetIstance().Collections;
            Fiber myFiber = this;

            float RefSystemVisualizationLenght = 0;

            Vector3 myNode1 = Collections.Nodes.Collection[myFiber.NodeKeys[0]].Point,
                    myNode2 = Collections.Nodes.Collection[myFiber.NodeKeys[1]].Point;

            RefSystemVisualizationLenght = Math.Min((Collections.Nodes.Collection[myFiber.NodeKeys[2]].Point - myNode2).Length(), (myNode2 - myNode1).Length()) * 0.2f;

            Vector3 delta = Vector3.Zero;
            // The axes are lifted along Normal so they are not hidden inside the drawn body. The
            // 0.6 thickness used when extruded lies beyond the half-thickness faces.
            if (ModelDrawer.FiberSettings.IsExtruded) delta = myFiber.Normal * myFiber.Thickness * 0.6f;
            else delta = myFiber.Normal * myFiber.Thickness * 0.1f;

            ModelDrawer.DrawReferenceSystem(myFiber.ReferenceSystem, delta, RefSystemVisualizationLenght);
        }

        /// <summary>
        /// Draws the fiber body, the gray side walls when extruded, and its nodes when it is the
        /// only selected element.
        /// </summary>
        public void Draw(Color BodyColor, Color BorderColor, float ThicknessBorder, float Alpha)
        {
            Fiber myFiber = this;

            // While a response is displayed, the undeformed shape is drawn with the dedicated
            // undeformed alpha instead of the one passed in.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                Alpha = ModelDrawer.AlphaUndeformed;

            // Fibers tied to a master are drawn red, and blue when the master is the fiber itself,
            // overriding the caller's body color.
            if (myFiber.MasterElementType != ElementTypeEnum.None)
            {
                BodyColor = Color.Red;
                if (myFiber.MasterElementKey == myFiber.Key && myFiber.MasterElementType == myFiber.TypeElem) BodyColor = Color.Blue;
            }
            // Multiplying the color by Alpha scales all four channels, giving the premultiplied
            // color used for transparency.
            BodyColor *= Alpha;

            // The quad is drawn once in each vertex order, 0-1-2-3 and 3-2-1-0, so both windings
            // are present.
            DrawPatch(BodyColor, BorderColor, ThicknessBorder, 0, 1, 2, 3, ModelDrawer.FiberSettings.IsExtruded, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance);
            DrawPatch(BodyColor, BorderColor, ThicknessBorder, 3, 2, 1, 0, ModelDrawer.FiberSettings.IsExtruded, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance, false);



            // One wall per edge, with corners 0-1, 1-2, 2-3 and 3-0, closes the extruded slab. The
            // walls show only their top and bottom edges as lines.
            if (ModelDrawer.FiberSettings.IsExtruded)
            {

                Color bordercolorextruded = Color.Gray;
                DrawPatch(bordercolorextruded, BorderColor, 0, 1, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance, true, 0, true);
                DrawPatch(bordercolorextruded, BorderColor, 1, 2, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance, true, 0, true);
                DrawPatch(bordercolorextruded, BorderColor, 2, 3, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance, true, 0, true);
                DrawPatch(bordercolorextruded, BorderColor, 3, 0, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance, true, 0, true);
            }

            if (ModelSelector.NumOfElementsSelected == 1)
                NodeOperations.Draw(myFiber.NodeKeys, myFiber.Selected);
        }


        /// <summary>
        /// Draws both windings of the quad with a texture scaled by ScaleFactor, then the fiber's
        /// nodes. ColorBorder is passed but not applied.
        /// </summary>
        public void Draw(Texture2D texture, Color ColorBorder, float ScaleFactor)
        {
            Fiber myFiber = this;
            DrawPatch(texture, ScaleFactor, 0, 1, 2, 3);
            DrawPatch(texture, ScaleFactor, 3, 2, 1, 0);
            NodeOperations.Draw(myFiber.NodeKeys);
        }

        /// <summary>
        /// Builds and draws the side wall under the edge between corners NodeKey1 and NodeKey2.
        /// These are indices 0 to 3 into NodeKeys, not node keys. The wall is ordered bottom-start,
        /// bottom-end, top-end, top-start.
        /// </summary>
        public void DrawPatch(Color BodyColor, Color BorderColor, int NodeKey1, int NodeKey2, bool IsShrink, float ShrinkDistance, bool ShowContour = true, float ThicknessBorder = 0, bool ShowOnlyTopBottomContour = true)
        {
            var Collections = Model.GetIstance().Collections;
            Fiber myFiber = this;
            Vector3[] Vertices = new Vector3[4];

            // A floor of 0.1 keeps walls visible for fibers with zero or tiny thickness.
            float ThicknessShow = Math.Max(0.1f, myFiber.Thickness);

            // With shrinking on, each corner first moves toward G by ShrinkDistance of its
            // distance. With G at the origin, a corner at (10,0,0) and ShrinkDistance 0.1, it
            // moves to (9,0,0) before the thickness offset.
            if (IsShrink)
            {
                Vertices[0] = Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey1]].Point + ShrinkDistance * (myFiber.G - Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey1]].Point) + Microsoft.Xna.Framework.Vector3.Multiply(myFiber.Normal, -0.5f * ThicknessShow);
                Vertices[1] = Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey2]].Point + ShrinkDistance * (myFiber.G - Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey2]].Point) + Microsoft.Xna.Framework.Vector3.Multiply(myFiber.Normal, -0.5f * ThicknessShow);
                Vertices[2] = Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey2]].Point + ShrinkDistance * (myFiber.G - Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey2]].Point) + Microsoft.Xna.Framework.Vector3.Multiply(myFiber.Normal, 0.5f * ThicknessShow);
                Vertices[3] = Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey1]].Point + ShrinkDistance * (myFiber.G - Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey1]].Point) + Microsoft.Xna.Framework.Vector3.Multiply(myFiber.Normal, 0.5f * ThicknessShow);
            }
            else
            {
                Vertices[0] = Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey1]].Point + Microsoft.Xna.Framework.Vector3.Multiply(myFiber.Normal, -0.5f * ThicknessShow);
                Vertices[1] = Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey2]].Point + Microsoft.Xna.Framework.Vector3.Multiply(myFiber.Normal, -0.5f * ThicknessShow);
                Vertices[2] = Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey2]].Point + Microsoft.Xna.Framework.Vector3.Multiply(myFiber.Normal, 0.5f * ThicknessShow);

                Vertices[3] = Collections.Nodes.Collection[myFiber.NodeKeys[NodeKey1]].Point + Microsoft.Xna.Framework.Vector3.Multiply(myFiber.Normal, 0.5f * ThicknessShow);
            }

            XNALibrary.Geometry.Patch.Draw(ref Vertices, BodyColor, 1, true);

            // ShowContour draws the closed outline of the wall. Otherwise, if
            // ShowOnlyTopBottomContour is set, only the bottom edge (0–1) and top edge (2–3) are
            // drawn.
            if (ShowContour)
            {
                if (myFiber.Selected)
                    XNALibrary.Geometry.Polyline.Draw(ref Vertices, true, BorderColor, ThicknessBorder);

                else
                    XNALibrary.Geometry.Polyline.Draw(ref Vertices, true, BorderColor, ThicknessBorder);
            }
            else if (ShowOnlyTopBottomContour)
            {
                XNALibrary.Geometry.Polyline.Draw(Vertices[0], Vertices[1], BorderColor, ThicknessBorder, false);
                XNALibrary.Geometry.Polyline.Draw(Vertices[2], Vertices[3], BorderColor, ThicknessBorder, false);
            }
            Vertices = null;

        }


        #endregion CatchNearRayIntersected

        #endregion Cattura elementi
    }
}
