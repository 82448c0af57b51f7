/*
 * Adds editing, snapping, dynamics and spreadsheet-export behaviour to a four-node fiber element
 * held in the model's shared collections. Every method reaches the global state through
 * Model.GetIstance().Collections, so results depend on which nodes, fibers, restraints and
 * templates are present there at call time. AddInCollection rejects a fiber whose node keys match
 * an existing one, found through CatchSame, or whose Init(true, false) returns true. DoCopy adds
 * its translated clones through AddInCollection, while Delete gathers the fiber's nodes and
 * restraints into ModelSelector's indirect selection before removing it. Geometry helpers derive
 * in-plane edge normals, face normals and lateral side quadrilaterals from node positions,
 * Thickness and Normal. Each Excel export comes as a header list, a matching unit list and a
 * per-fiber value list, whose entries must stay in the same order and count.
 */
using MatrixManager;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using Objects.ConstitutiveLaw;
using Objects.Others;
using Objects.Template;
using Objects.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelLibrary.Excel;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects.ElementStates;
using UtilityLibrary;
using static UtilityLibrary.DefaultValues;
using UtilityLibrary.Tipi;
using static UtilityLibrary.Matematics.Operations;
using EventLoggerAndDebug;
using System.Windows;
using static UtilityLibrary.Software;
using System.Windows.Media.Media3D;

namespace Objects
{
    /// <summary>
    /// class for managing fiber elements
    /// </summary>
    public partial class Fiber : ComputationalElement
    {
        #region Methods


        /// <summary>
        /// Returns in n the unit vector that lies in the fiber's plane, is perpendicular to the
        /// edge joining p1 and p2, and points away from the face when the four nodes run
        /// counter-clockwise about Nv, as they do for a convex planar quad. NodeList is read by
        /// key, so it must hold keys 0 to 3 in vertex order, and p1 and p2 should be vertices of
        /// this fiber that share an edge. Example, unit square (0,0,0),(1,0,0),(1,1,0),(0,1,0): Nv
        /// = (0,0,1), and the edge between vertices 2 and 3 gives n = (1,0,0).
        /// </summary>
        public void RiconosciNormale(Node p1, Node p2, ref Vector3 n, SortedList<int, Node> NodeList)
        {
            Fiber Fib = this;
            Vector3 edgeDirection = new Vector3();
            int c1 = Fib.RiconosciVertice(p1.Key);
            int c2 = Fib.RiconosciVertice(p2.Key);
            int n1 = 0;
            int n2 = 0;
            int edgeNumber = 0;
            // Nv becomes the face normal (N1 − N0) × (N3 − N0) from key 0 and its neighbours 1 and
            // 3. It is left unnormalised because only its direction matters once n is normalised
            // at the end.
            Vector3 Nv = new Vector3();
            // prodotto vettore
            Nv.X = (NodeList[1].Y - NodeList[0].Y) * (NodeList[3].Z - NodeList[0].Z) - (NodeList[3].Y - NodeList[0].Y) * (NodeList[1].Z - NodeList[0].Z);
            Nv.Y = (NodeList[1].Z - NodeList[0].Z) * (NodeList[3].X - NodeList[0].X) - (NodeList[3].Z - NodeList[0].Z) * (NodeList[1].X - NodeList[0].X);
            Nv.Z = (NodeList[1].X - NodeList[0].X) * (NodeList[3].Y - NodeList[0].Y) - (NodeList[3].X - NodeList[0].X) * (NodeList[1].Y - NodeList[0].Y);

            // Maps the pair of one-based vertex indices from RiconosciVertice to a directed edge
            // from n1 to n2, so either order of p1 and p2 picks the same edge. edgeNumber records which
            // edge was found, 1 to 4.
            switch (c1)
            {
                case 1:
                    // For vertex 1, any c2 other than 2 is taken as vertex 4, so a diagonal pair
                    // such as 1 and 3 also yields edge 4.
                    if (c2 == 2)
                    {
                        n1 = 1;
                        n2 = 2;
                        edgeNumber = 1;
                    }
                    else
                    {
                        n1 = 4;
                        n2 = 1;
                        edgeNumber = 4;
                    }
                    break;
                case 2:
                    if (c2 == 1)
                    {
                        n1 = 1;
                        n2 = 2;
                        edgeNumber = 1;
                    }
                    else
                    {
                        n1 = 3;
                        n2 = 2;
                        edgeNumber = 2;
                    }
                    break;
                case 3:
                    if (c2 == 2)
                    {
                        n1 = 3;
                        n2 = 2;
                        edgeNumber = 2;
                    }
                    else
                    {
                        n1 = 4;
                        n2 = 3;
                        edgeNumber = 3;
                    }
                    break;
                case 4:
                    if (c2 == 1)
                    {
                        n2 = 1;
                        edgeNumber = 4;
                    }
                    else
                    {
                        n2 = 3;
                        edgeNumber = 3;
                    }
                    n1 = 4;
                    break;
            }

            // Edges 1 and 4 run along the cyclic order (1→2, 4→1), while edges 2 and 3 run against
            // it (3→2, 4→3). Flipping Nv for these two keeps edgeDirection × Nv equal to the
            // cyclic-direction result, so every edge's n points to the same side.
            if (edgeNumber == 2) Nv = -Nv;
            if (edgeNumber == 3) Nv = -Nv;

            // edgeDirection runs from vertex n1 to vertex n2, using zero-based list indices.
            edgeDirection.X = NodeList[n2 - 1].X - NodeList[n1 - 1].X;
            edgeDirection.Y = NodeList[n2 - 1].Y - NodeList[n1 - 1].Y;
            edgeDirection.Z = NodeList[n2 - 1].Z - NodeList[n1 - 1].Z;

            // n = edgeDirection × Nv is a vector in the face plane, perpendicular to the edge. For example,
            // edgeDirection = (1,0,0) and Nv = (0,0,1) give n = (0,-1,0).
            n.X = edgeDirection.Y * Nv.Z - edgeDirection.Z * Nv.Y;
            n.Y = edgeDirection.Z * Nv.X - edgeDirection.X * Nv.Z;
            n.Z = edgeDirection.X * Nv.Y - edgeDirection.Y * Nv.X;
            // A zero-length edge or a degenerate face makes the length zero, and the division then
            // fills n with NaN.
            n = n / n.Length();
        }

        /// <summary>
        /// return the projection normal to fiber
        /// </summary>
        public Vector3 GetNormalToFiber(Vector3 v, bool isProjected)
        {
            Collections Cols = Model.GetIstance().Collections;
            Fiber Fib = this;
            if (isProjected)
            {
                Vector3 toRet;
                // The face normal comes from node 0 and its neighbours 1 and 3, so all three keys
                // must be present in Cols.Nodes; a missing key leaves the out node null.
                Cols.Nodes.Collection.TryGetValue(Fib.NodeKeys[0], out Node n1);
                Cols.Nodes.Collection.TryGetValue(Fib.NodeKeys[1], out Node n2);
                Cols.Nodes.Collection.TryGetValue(Fib.NodeKeys[3], out Node n4);
                toRet = Vector3.Normalize(Vector3.Cross(n2.Point - n1.Point, n4.Point - n1.Point));
                // Flips the normal onto the side of v. When v is zero or lies in the face plane,
                // the dot product is 0 and the cross-product orientation is kept.
                if (Vector3.Dot(toRet, v) < 0) { toRet *= -1; }
                return toRet;
            }
            else
            {
                // Without projection, v comes back unchanged and unnormalised.
                return v;
            }
        }

        /// <summary>
        /// find nearest restraint
        /// </summary>
        public void FindNearRestraint(int key)
        {
            Collections collections = Model.GetIstance().Collections;
            // The lookup goes by key in the global collection, so the fiber searched may be a
            // different instance from this one; an unknown key does nothing.
            if (collections.Fibers.Collection.ContainsKey(key))
            {
                // find in this fiber
                Fiber fr = collections.Fibers.Get(key).GetAs<Fiber>();
                fr.FindNearRestraint();
            }
        }

        /// <summary>
        /// find near restraint
        /// </summary>
        public void FindNearRestraint()
        {
            Collections collections = Model.GetIstance().Collections;
            // Walks the four edges 0-1, 1-2, 2-3 and 3-0; the conditional wraps index 3 back to 0.
            for (int i = 0; i < 4; i++)
            {
                List<Vector3> rest = GetVerticesLateral(i, ((i + 1) == 4 ? 0 : i + 1));

                // The same side quadrilateral is offered first to line restraints and then to
                // surface restraints.
                GeometryLineRestraintOperations.FindNearRestraint(collections, rest);

                SurfaceRestraintOperations.FindNearRestraint(collections, rest);

                rest = null;
            }
        }

        /// <summary>
        /// return vertices lateral
        /// </summary>
        List<Vector3> GetVerticesLateral(int NodeKey1, int NodeKey2)
        {
            // The arguments are positions in NodeKeys, not node keys. The points go round the side
            // face: both nodes shifted half the thickness against Normal, then the second and
            // first node shifted half the thickness along it. Example: Thickness 2 and Normal
            // (0,0,1) give z offsets of −1, −1, +1, +1.
            Collections Cols = Model.GetIstance().Collections;
            Fiber Fib = this;
            return new List<Vector3>()
            {
                Cols.Nodes.Collection[Fib.NodeKeys[NodeKey1]].Point + Vector3.Multiply(Fib.Normal,-0.5f * Fib.Thickness),
                Cols.Nodes.Collection[Fib.NodeKeys[NodeKey2]].Point + Vector3.Multiply(Fib.Normal,-0.5f * Fib.Thickness),
                Cols.Nodes.Collection[Fib.NodeKeys[NodeKey2]].Point + Vector3.Multiply(Fib.Normal,0.5f*Fib.Thickness),
                Cols.Nodes.Collection[Fib.NodeKeys[NodeKey1]].Point + Vector3.Multiply(Fib.Normal,0.5f*Fib.Thickness)
            };
        }

        /// <summary>
        /// catch same
        /// </summary>
        internal bool CatchSame()
        {
            // Returns true as soon as any fiber in Cols.Fibers yields the same OrdinaVettore
            // output as this fiber, compared position by position. If this fiber is already in
            // Cols.Fibers it matches itself, so the check only tells duplicates apart before
            // Insert, which is where AddInCollection calls it.
            Collections Cols = Model.GetIstance().Collections;
            Fiber Fib = this;
            int[] keys1;
            Fiber sortedFiber = new Fiber();
            // sortedFiber only holds this fiber's processed key array for the comparison below.
            sortedFiber.NodeKeys = OrdinaVettore(Fib.NodeKeys);
            foreach (Fiber E in Cols.Fibers.Collection.Values)
            {
                keys1 = new int[E.NodeKeys.Count()];
                keys1 = OrdinaVettore(E.NodeKeys);
                bool sameKeys = true;
                // The loop runs for E's key count and indexes sortedFiber's keys, so both fibers must
                // have the same number of nodes.
                for (int i = 0; i < E.NodeKeys.Count(); i++)
                {
                    sameKeys = sameKeys && (keys1[i] == sortedFiber.NodeKeys[i]);
                }

                if (sameKeys)
                {
                    return true;
                }

                keys1 = null;
            }
            return false;
        }

        /// <summary>
        /// add in collection
        /// </summary>
        internal bool AddInCollection()
        {
            // Returns true when the fiber is not added; DoCopy reads this as isBroken. The
            // duplicate check runs before Init, so a coincident fiber is reported as such even if
            // it also has a zero-length edge.
            Model mdl = Model.GetIstance();
            Collections Cols = mdl.Collections;
            Fiber Fib = this;
            if (CatchSame())
            {
                MessageBoxWindow.Show("Fiber is coincident with another existing Fiber!", NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // On either failure the message is shown and the elements gathered in
                // ModelSelector's indirect selection are deleted. The method then returns without
                // inserting this fiber.
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(Cols);
                return true;
            }
            // A true result from Init(true, false) is reported to the user as a zero-length edge.
            if (Fib.Init(true, false))
            {
                MessageBoxWindow.Show("Unable to add Fiber: Fiber has an edge of zero length!", NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(Cols);
                return true;
            }
            // On success the fiber is inserted into Cols.Fibers and recorded in the indirect
            // selection under that collection's newKey. It is then registered in its group objects
            // using Fib.Key as it stands after the insert.
            Cols.Fibers.Insert(Fib);
            int newKey = ModelSelector.CollectionsIndirectSelected.Fibers.newKey;
            ModelSelector.CollectionsIndirectSelected.Fibers.Collection.TryAdd(newKey, Fib);
            GroupObjectOperations.AddInGroupObjects(Cols, Fib.KeyGroupObjects, Fib.Key, Fib.TypeElem);
            return false;
        }

        /// <summary>
        /// delete
        /// </summary>
        internal void Delete(UndoElement undoEl = null)
        {
            // Does nothing unless Fib.Key is in Cols.Fibers. Nodes are cloned into the undo record
            // and gathered into the indirect selection, and the parent's fiber key list loses this
            // key. Restraints attached to this fiber join the indirect selection, and the fiber
            // itself is removed last.
            Collections Cols = Model.GetIstance().Collections;
            Fiber Fib = this;
            if (Cols.Fibers.Collection.ContainsKey(Fib.Key))
            {
                foreach (int NKey in Fib.NodeKeys)
                {
                    if (Cols.Nodes.Collection.ContainsKey(NKey))
                    {
                        Node nd = Cols.Nodes.Get(NKey).GetAs<Node>();
                        // ChildrenContainElement keeps each node at most once among undoEl's
                        // children, even when several deletions share one record; without undoEl
                        // no clones are made.
                        if (undoEl != null && !UndoElement.ChildrenContainElement(undoEl.Children,
                            nd.Key,nd.TypeElem))
                        {
                            undoEl.Children.Add(nd.Clone());
                        }
                        // Nodes are only gathered into the indirect selection here; this method
                        // does not remove them from Cols.Nodes.
                        NodeOperations.AddNodeInCollectionsIndirectSelected(Cols, nd);
                    }
                }

                if (Fib.ParentTypeElement != ElementTypeEnum.None)
                {
                    Element father = Cols.TryGetElement(Fib.ParentKey, Fib.ParentTypeElement);
                    if (father != null)
                    {
                        // A parent whose GetFiberKeysList returns null is skipped, and Remove
                        // simply returns false when the key is absent.
                        List<int> FibKeys = father.GetFiberKeysList();
                        if (FibKeys != null)
                        {
                            _ = FibKeys.Remove(Fib.Key);
                        }
                    }
                }
                // Only restraints whose computational element is this fiber, by both type and key,
                // are gathered, each under the indirect restraint collection's newKey.
                foreach (Restraint rst in Cols.Restraints.Collection.Values.Cast<Restraint>().
                    Where(r => r.ComputationalElementType == ElementTypeEnum.Fiber && r.ComputationalElementKey == Fib.Key))
                {
                    int newKey = ModelSelector.CollectionsIndirectSelected.Restraints.newKey;
                    ModelSelector.CollectionsIndirectSelected.Restraints.Collection.TryAdd(newKey, rst);
                }
                // Removal comes after every lookup above, since they all rely on Fib.Key still
                // being in the collection.
                Cols.Fibers.RemoveByKey(Fib.Key);
            }
        }

        /// <summary>
        /// do copy
        /// </summary>
        internal static bool DoCopy(Vector3 dx)
        {
            // Copies every fiber in the direct selection, shifted by dx, and returns true as soon
            // as one copy fails AddInCollection. Copying stops there, and copies already added
            // stay in Cols.Fibers; an empty selection returns false.
            Collections Cols = Model.GetIstance().Collections;
            Node nd;
            int j;
            bool isBroken = false;
            foreach (Fiber E in ModelSelector.CollectionsDirectSelected.Fibers.Collection.Values)
            {
                // The clone is detached from any parent and loses its name and selection, so it is
                // added as a standalone fiber.
                Fiber temp = E.Clone<Fiber>();
                temp.Selected = false;
                temp.Name = null;
                temp.ReferenceSystem.Origin += dx;
                temp.ParentKey = -1;
                temp.ParentTypeElement = ElementTypeEnum.None;
                j = -1;
                // j tracks the position in NodeKeys, so each of the clone's keys is replaced by
                // the key of the node that TranslateNode returns for the original node moved by
                // dx.
                foreach (int k in E.NodeKeys)
                {
                    j++;
                    nd = Cols.Nodes.Get(k).GetAs<Node>();
                    nd = NodeOperations.TranslateNode(ref Cols, nd, dx);
                    temp.NodeKeys[j] = nd.Key;
                }
                isBroken = temp.AddInCollection();
                if (isBroken)
                {
                    break;
                }
            }

            return isBroken;
        }

        /// <summary>
        /// find snap
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found,
            ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType,
            Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, bool IsComputational)
        {
            // Returns false at once when fibers are hidden. Otherwise it stops at the first fiber
            // whose own test reports a snap, so the order of Cols.Fibers decides which fiber wins;
            // outside computational mode, fibers with a parent element are skipped.
            Collections Cols = Model.GetIstance().Collections;
            if (!ModelDrawer.FiberSettings.IsVisible)
            {
                return false;
            }
            foreach (Fiber x in Cols.Fibers.Collection.Values)
            {
                if (IsComputational || x.ParentTypeElement == ElementTypeEnum.None)
                {
                    if (x.FindSnap(ref found, ViewDirection, ViewType, ray, toll,
                  PointIsInTopPlane, PointIsInBottomPlane))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// A fiber not visible for this view direction and type never snaps. When fibers are drawn
        /// extruded, the two patches from GetPatchVertices are tried, then the four segments
        /// joining their matching corners; otherwise only the first patch is tried. Each stage
        /// returns at its first hit.
        /// </summary>
        private bool FindSnap(ref List<SnapPoint> found,
            ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Ray ray, float toll,
            bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            Model Mdl = Model.GetIstance();
            Collections Cols = Mdl.Collections;
            Fiber Fib = this;
            if (!Fib.IsVisible(ViewDirection, ViewType))
            {
                return false;
            }
            if (ModelDrawer.FiberSettings.IsExtruded)
            {
                Vector3[] firstPatch = Fib.GetPatchVertices(0, 1, 2, 3, false);
                if (ModelSnapOperations.FindSnap(ref found, firstPatch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                {
                    return true;
                }

                Vector3[] secondPatch = Fib.GetPatchVertices(3, 2, 1, 0, false);
                if (ModelSnapOperations.FindSnap(ref found, secondPatch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                {
                    return true;
                }

                Vector3[] cornerSegment = new Vector3[2];
                for (int i = 0; i < 4; i++)
                {
                    cornerSegment[0] = firstPatch[i];
                    // The second patch was requested in reverse order (3,2,1,0), so index 3−i is
                    // the corner that matches firstPatch[i].
                    cornerSegment[1] = secondPatch[3 - i];
                    if (ModelSnapOperations.FindSnap(ref found, cornerSegment, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                Vector3[] firstPatch = Fib.GetPatchVertices(0, 1, 2, 3, false);
                return ModelSnapOperations.FindSnap(ref found, firstPatch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true);
            }
        }

        /// <summary>
        /// return points of this element displaced along points Status Node
        /// </summary>
        public Vector3[] GetNodeDisplacement()
        {
            // Reads the four node positions in NodeKeys order, passes them to DisplacementsCurrent
            // with factor 1f and returns the array it gives back. The first four node keys must
            // all be present in Cols.Nodes.
            Collections Cols = Model.GetIstance().Collections;
            Vector3[] Vertices = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                Vertices[i] = Cols.Nodes.Get(NodeKeys[i]).GetAs<Node>().Point;
            }
            Vertices = DisplacementsCurrent(1f, Vertices, true);
            return Vertices;
        }

        /// <summary>
        /// get Excel headers of All Fibers
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersFiberInput1()
        {
            // Seven columns; GetExcelHeadersDimensionFiberInput1 and GetExcelValuesFiberInput1
            // list their entries in this same order.
            return new List<ExcelHeader>(){
                new ExcelHeader("Id",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Node1",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Node2",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Node3",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Node4",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Thick",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Norm",ExcelHeaderTypeEnum.Float)
            };
        }

        /// <summary>
        /// get Excel headers Dimension of All Fibers
        /// </summary>
        public static List<object> GetExcelHeadersDimensionFiberInput1()
        {
            // Only the sixth entry, for Thick, carries a unit: cm.
            return new List<object>(){
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                "cm",
                DefaultValues.Unitless
            };
        }

        /// <summary>
        /// get Excel values of All Fibers
        /// </summary>
        public List<object> GetExcelValuesFiberInput1()
        {
            Collections Cols = Model.GetIstance().Collections;
            Fiber Fib = this;
            // Node keys are written as strings, while Thickness and Normal go in as their own
            // objects, Normal as the Vector3 itself.
            return new List<object>()
            {
                Fib.Name,
                Fib.NodeKey1.ToString(),
                Fib.NodeKey2.ToString(),
                Fib.NodeKey3.ToString(),
                Fib.NodeKey4.ToString(),
                Fib.Thickness,
                Fib.Normal
            };
        }

        /// <summary>
        /// get Excel headers of All Fibers
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersFiberInput2()
        {
            // Two columns, matched entry for entry by GetExcelHeadersDimensionFiberInput2 and
            // GetExcelValuesFiberInput2.
            return new List<ExcelHeader>(){
                new ExcelHeader("Id",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Material",ExcelHeaderTypeEnum.Float)
            };
        }

        /// <summary>
        /// get Excel headers Dimension of All Fibers
        /// </summary>
        public List<object> GetExcelHeadersDimensionFiberInput2()
        {
            return new List<object>(){
                DefaultValues.Unitless,
                DefaultValues.Unitless
            };
        }

        /// <summary>
        /// get Excel values of All Fibers
        /// </summary>
        public List<object> GetExcelValuesFiberInput2()
        {
            Collections collections = Model.GetIstance().Collections;
            Fiber Fib = this;
            // The material column shows the name of the template stored under MaterialKey, so that
            // key must exist in Templates.
            return new List<object>(){
                Fib.Name,
                collections.Templates[Fib.MaterialKey].Name
            };
        }

        /// <summary>
        /// get Excel headers of displacements
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersGDispl()
        {
            return new List<ExcelHeader>(){
                new ExcelHeader("Analysis",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Fiber",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Ux",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Uy",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Uz",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Rx",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Ry",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Rz",ExcelHeaderTypeEnum.Float)
            };
        }

        /// <summary>
        /// get Excel headers Dimension of displacements
        /// </summary>
        public static List<object> GetExcelHeadersDimensionGDispl()
        {
            // Translations are in cm and rotations in rad, one entry per header of
            // GetExcelHeadersGDispl.
            return new List<object>(){
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                "cm",
                "cm",
                "cm",
                "rad",
                "rad",
                "rad"
            };
        }

        /// <summary>
        /// get Excel values of displacements
        /// </summary>
        public List<object> GetExcelValuesGDispl(string Analysis)
        {
            Fiber Fib = this;
            // The fiber's U1 to U6 fill the Ux, Uy, Uz, Rx, Ry and Rz columns, in that order.
            return new List<object>()
            {
                Analysis,
                Fib.Name,
                Fib.U1,
                Fib.U2,
                Fib.U3,
                Fib.U4,
                Fib.U5,
                Fib.U6
            };
        }

        /// <summary>
        /// get Excel headers of displacements
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersNodeDispl()
        {
            // Describes one row per fiber node.
            return new List<ExcelHeader>(){
                new ExcelHeader("Analysis",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Fiber",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Node",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Ux",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Uy",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Uz",ExcelHeaderTypeEnum.Float)
            };
        }

        /// <summary>
        /// get Excel headers Dimension of displacements
        /// </summary>
        public static List<object> GetExcelHeadersDimensionNodeDispl()
        {
            return new List<object>(){
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                "cm",
                "cm",
                "cm"
            };
        }

        /// <summary>
        /// get Excel values of displacements
        /// </summary>
        public List<object> GetExcelValuesNodeDispl(string Analysis, int i, ref Vector3[] points)
        {
            Fiber Fib = this;
            // i is a zero-based index into points, while the Node column shows i + 1: for i = 2
            // the row reads node 3 and holds points[2].
            return new List<object>()
            {
                Analysis,
                Fib.Name,
                (i + 1),
                points[i].X,
                points[i].Y,
                points[i].Z
            };
        }

        /// <summary>
        /// get Excel headers of edge stresses
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersStressEdges()
        {
            return new List<ExcelHeader>(){
                new ExcelHeader("Analysis",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Fiber",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Edge",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Interface",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Fx",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Fy",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Fz",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Mx",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("My",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Mz",ExcelHeaderTypeEnum.Float)
            };
        }

        /// <summary>
        /// get Excel headers Dimension of edge stresses
        /// </summary>
        public static List<object> GetExcelHeadersDimensionStressEdges()
        {
            // Forces are in kN and moments in kNcm.
            return new List<object>(){
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                "kN",
                "kN",
                "kN",
                "kNcm",
                "kNcm",
                "kNcm"
            };
        }

        /// <summary>
        /// get Excel values of edge stresses
        /// </summary>
        public List<object> GetExcelValuesStressEdges(string Analysis, int i, Interface _interf)
        {
            Fiber Fib = this;
            // i + 1 gives a one-based edge number. The interface supplies its name and the Forces
            // and BendingMoments vectors of its Status.
            return new List<object>()
            {
                Analysis,
                Fib.Name,
                (i + 1),
                _interf.Name,
                _interf.Status.Forces.X,
                _interf.Status.Forces.Y,
                _interf.Status.Forces.Z,
                _interf.Status.BendingMoments.X,
                _interf.Status.BendingMoments.Y,
                _interf.Status.BendingMoments.Z
            };
        }

        /// <summary>
        /// catch if template is used with AsParallel
        /// </summary>
        public static bool CatchIfTemplateIsUsedAll(TemplateBase t)
        {
            // True when at least one fiber uses t; Count() checks every fiber rather than stopping
            // at the first match.
            return ModelLibrary.Model.GetIstance().Collections.Fibers.Collection.Values.
                Cast<Fiber>().Where(f => f.CatchIfTemplateIsUsed(t)).AsParallel().Count() > 0;
        }

        /// <summary>
        /// return true if this element Fiber contains Template
        /// </summary>
        bool CatchIfTemplateIsUsed(TemplateBase t)
        {
            // Only FiberMaterial templates are matched, by comparing their key with MaterialKey;
            // any other purpose returns false.
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.FiberMaterial:
                    if (MaterialKey == t.Key)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// get velocities
        /// </summary>
        public MatrixManager.Vector GetVelocities(MatrixManager.Vector V)
        {
            // Builds the fiber's six components from the global vector V. Each Aff[i] lists N
            // one-based global DOF numbers with weights, read through Read_Gdl and Read_Alfa.
            // Example: Aff[0] with N = 2, Gdl 5 and 7 and Alfa 1 and 0.5 gives velocity[0] = V[4]
            // + 0.5·V[6]. V must reach the largest index used.
            Fiber Fib = this;
            MatrixManager.Vector velocity = new MatrixManager.Vector(6);
            for (int i = 0; i < 6; ++i)
            {
                for (int j = 0; j < Fib.Aff[i].N; ++j)
                {
                    int index = Fib.Aff[i].Read_Gdl(j) - 1;
                    // Each pass of the inner loop adds entry j to velocity[i].
                    velocity[i] += V.Get(index) * (Fib.Aff[i].Read_Alfa(j));
                }
            }
            return velocity;
        }
        /// <summary>
        /// return accelerations as vector
        /// </summary>
        public MatrixManager.Vector GetAccelerations(MatrixManager.Vector A)
        {
            // A must be long enough to reach the largest Gdl referenced by any Aff row.
            Fiber Fib = this;
            MatrixManager.Vector accel = new MatrixManager.Vector(6);
            for (int i = 0; i < 6; ++i)
            {
                for (int j = 0; j < Fib.Aff[i].N; ++j)
                {
                    int index = Fib.Aff[i].Read_Gdl(j) - 1;
                    // Follows the same one-based index mapping and summing as GetVelocities.
                    accel[i] += A.Get(index) * (Fib.Aff[i].Read_Alfa(j));
                }
            }
            return accel;
        }

        /// <summary>
        /// get Excel headers of All Fibers
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersFiberInput()
        {
            // Seven columns; unlike GetExcelHeadersFiberInput1, the node headers are numbered from
            // zero, Node0 to Node3.
            List<ExcelHeader> toRet = new List<ExcelHeader>();
            toRet.Add(new ExcelHeader("Id", ExcelHeaderTypeEnum.Float));
            toRet.Add(new ExcelHeader("Material", ExcelHeaderTypeEnum.Float));
            toRet.Add(new ExcelHeader("Thickness", ExcelHeaderTypeEnum.Float));
            for (int i = 0; i < 4; i++)
            {
                toRet.Add(new ExcelHeader("Node" + i.ToString(), ExcelHeaderTypeEnum.Float));
            }
            return toRet;
        }

        /// <summary>
        /// get Excel headers Dimension of All Fibers
        /// </summary>
        public static List<object> GetExcelHeadersDimensionFiberInput()
        {
            List<object> toRet = new List<object>();
            toRet.Add(DefaultValues.Unitless);
            toRet.Add(DefaultValues.Unitless);
            // Thickness is labelled mm in this table, while GetExcelHeadersDimensionFiberInput1
            // labels the same value cm.
            toRet.Add("mm");
            for (int i = 0; i < 4; i++)
            {
                toRet.Add(DefaultValues.Unitless);
            }
            return toRet;
        }

        /// <summary>
        /// get Excel values of All Fibers
        /// </summary>
        public List<object> GetExcelValuesFiberInput()
        {
            Collections Cols = Model.GetIstance().Collections;
            Fiber Fib = this;
            List<object> toRet = new List<object>();
            toRet.Add(Fib.Name);
            toRet.Add(Cols.Templates[Fib.MaterialKey].Name);
            // Multiplying by 10 turns the thickness that the first table writes under a cm label
            // into the mm this table declares; 0.5 becomes 5.
            toRet.Add(Fib.Thickness * 10f);
            for (int i = 0; i < 4; i++)
            {
                // Only the first four node keys are written, as strings.
                toRet.Add(Fib.NodeKeys[i].ToString());
            }

            return toRet;
        }

        internal void GetFiberStiffness(Interface I,
            Vector3[] punti_fibra, ConstitutiveLawBase law, bool UseL, out double k, out double area, out double length)
        {
            k = GetFiberStiffness(ref I, punti_fibra, law.E, out area, out length, UseL);
        }
        #endregion
    }
}
