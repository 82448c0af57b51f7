/*
 * Provides static helpers for two-node joints in the model: a visibility test, drawing, ray
 * picking, and adding to, copying within and deleting from the model collections. Drawing and
 * picking read each joint's end points from Collections.Nodes by its two node keys, and switch
 * behaviour on the global ModelDrawer settings, such as joint visibility, extrusion, shrink and
 * response display. Adding links the joint to shared NodeC entries, with the joint recorded as a
 * slave of each, and deleting undoes that link. Adding and deleting both register the affected
 * objects in ModelSelector.CollectionsIndirectSelected. Copying walks the directly selected joints
 * and adds each through the same add path, stopping at the first duplicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.ComputationalElements;
using Objects.Others;
using Objects.Section;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using Vector3FCollection = UtilityLibrary.Vector3F.Vector3FCollection;
using Vector3F = UtilityLibrary.Vector3F.Vector3F;

namespace ModelManagement.ComputationalElementsOperations
{
    /// <summary>
    /// Holds no state of its own, so every method reads and writes only the collections passed in
    /// and the static ModelDrawer, ModelSelector and ModelDesigner members.
    /// </summary>
    public static class JointOperations
    {
        #region Is Visible

        /// <summary>
        /// Takes the view direction from the camera and delegates to the overload that accepts a
        /// ViewDirectionEnum.
        /// </summary>
        internal static bool IsVisible(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Joint t)
        {
            return IsVisible(Collections, _camera.ViewDirection, ViewType, t);
        }

        /// <summary>
        /// A joint starts visible only if joints are globally visible and its own Visible flag is
        /// set. In the Render direction and in non-3D views, it is then hidden only when both end
        /// nodes lie outside the band between the bottom and top drawing planes. For example, one
        /// node outside gives numOfNodes = 1 and the joint stays visible, while both outside gives
        /// 2 and it is hidden. Other 3D directions skip the plane test.
        /// </summary>
        internal static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Joint t)
        {
            bool Visible = (ModelDrawer.JointSettings.IsVisible && t.Visible);
            if (Visible)
            {
                if (ViewDirection == ViewDirectionEnum.Render)
                {
                    // In the Render branch, a node key missing from Nodes is skipped, so it counts
                    // as neither inside nor outside.
                    bool allNodesOUT = true; int numOfNodes = 0;
                    for (int i = 0; i < 2; i++)
                    {
                        if (Collections.Nodes.Collection.ContainsKey(t.NodeKeys[i]))
                        {
                            if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[t.NodeKeys[i]].Point))
                                allNodesOUT = allNodesOUT && (true);
                            else
                            {
                                allNodesOUT = allNodesOUT && (false);
                                numOfNodes += 1;
                            }
                        }
                    }
                    if (!allNodesOUT && numOfNodes > 1)
                        Visible = false;
                }
                else
                    if (!ViewDirectionManager.Is3Dview(ViewDirection))
                    {
                        // Unlike the Render branch, this branch indexes Nodes directly, so both
                        // node keys must exist in the collection.
                        bool allNodesOUT = true; int numOfNodes = 0;
                        for (int i = 0; i < 2; i++)
                            if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[t.NodeKeys[i]].Point))
                                allNodesOUT = allNodesOUT && (true);
                            else
                            {
                                allNodesOUT = allNodesOUT && (false);
                                numOfNodes += 1;
                            }
                        if (!allNodesOUT && numOfNodes > 1)
                            Visible = false;
                    }
            }
            // Applied after the plane tests, so in the Geometric view a joint generated by a
            // parent element is hidden whatever the drawing planes say.
            if (ViewType == ViewTypeEnum.Geometric && t.ParentTypeElement != ElementTypeEnum.None)
                Visible = false;

            return Visible;
        }

        #endregion Is Visible

        #region Draw reference System

        /// <summary>
        /// The axes are scaled to 20% of the joint length. For nodes 5 units apart, scaleF is 5 ×
        /// 0.2 = 1.0.
        /// </summary>
        public static void DrawReferenceSystem(ref Collections Collections, Joint f)
        {
            float scaleF = 0f;
            var P1 = Collections.Nodes.Collection[f.NodeKeys[0]].Point;

            scaleF = (Collections.Nodes.Collection[f.NodeKeys[1]].Point - P1).Length() * 0.2f;

            // The origin argument is passed as the zero vector, not as either node point.
            Vector3 originRef = Vector3.Zero;
            ModelDrawer.DrawReferenceSystem(f.ReferenceSystem, originRef, scaleF);
        }

        #endregion Draw reference System

        #region Draw

        /// <summary>
        /// Draws the joint either as a line between its nodes or, when extruded, as a prism of its
        /// parent frame's section along the local X axis. The colour is taken from the section or
        /// material of the parent frame when the colour mode asks for it.
        /// </summary>
        public static void Draw(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice dev, ref Camera Camera, ref Collections Collections, Joint rl, Color Color, Color BorderColor, float ThicknessBorder, float Alpha, ViewColorElementEnum ViewColorElement, bool IsExtruded, bool Selected)
        {
            // While a response is being shown, the undeformed shape always uses
            // ModelDrawer.AlphaUndeformed, whatever alpha the caller passed.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                Alpha = ModelDrawer.AlphaUndeformed;

            Vector3[] P = new Vector3[2];
            for (int i = 0; i < 2; i++)
            {
                // A node key missing from Nodes leaves that end at Vector3.Zero.
                if (Collections.Nodes.Collection.ContainsKey(rl.NodeKeys[i]))
                {
                    Node nd = Collections.Nodes.Get(rl.NodeKeys[i]).GetAs<Node>();
                    P[i] = nd.Point;
                }
            }

            int TemplateKey = 0;
            // TemplateKey stays 0 unless the parent is a Frame element with at least one frame
            // key. Only the first frame's section template is used.
            Element ParentElement = Collections.TryGetElement(rl.ParentKey, rl.ParentTypeElement);
            if (ParentElement != null && ParentElement.TypeElem == ElementTypeEnum.Frame)
            {
                if (ParentElement.GetFrameKeysList() != null && ParentElement.GetFrameKeysList().Count() > 0)
                {
                    int f = ParentElement.GetFrameKeysList().First();
                    TemplateKey = Collections.Frames.Get(f).GetAs<Objects.Frame>().SectionTemplateKey;
                    switch (ViewColorElement)
                    {
                        case ViewColorElementEnum.bySection:
                            Color = Collections.Templates[TemplateKey].ColorXNA * Alpha;
                            break;

                        // In material mode the colour changes only when the template is a
                        // FrameSectionTemplateBase; otherwise the incoming colour is kept.
                        case ViewColorElementEnum.byMaterial:
                            if (Collections.Templates[TemplateKey] is FrameSectionTemplateBase f_s)
                                Color = Collections.Templates[f_s.GetMaterialKey()].ColorXNA * Alpha;
                            break;
                    }
                }
            }

            if (!IsExtruded)
            {
                // A selected line is drawn in the selection colour at 4 × the fine thickness. An
                // unselected line passes a thickness of 0.
                if (Selected == true)
                {
                    ThicknessBorder = 4 * ModelDrawer.ThicknessFine();
                    Color = ModelDrawer.ColorSelected;
                }
                else ThicknessBorder = 0;
                Polyline.Draw(ref P, false, Color, ThicknessBorder);
            }
            else
            {
                // With no section template found, an extruded joint draws nothing, although the
                // node markers below may still appear.
                if (TemplateKey > 0)
                {
                    // L is the distance between the two nodes, and it becomes the extrusion length
                    // along the local X axis.
                    float L = (P[0] - P[1]).Length();
                    FrameSectionTemplateBase t1 = Collections.Templates[TemplateKey] as FrameSectionTemplateBase;
                    Vector3FCollection Polygon1 = t1.Polygon(FrameSectionAlignmentEnum.MidleCenter, 0, 0);
                    // The end section equals the start section, so the prism has a constant
                    // cross-section.
                    FrameSectionTemplateBase t2 = t1;
                    Vector3FCollection Polygon2 = Polygon1;
                    float X1 = 0, X2 = L;
                    // The X of each section vertex is overwritten with 0 at the start and L at the
                    // end, which places the local section polygon at both ends. Each pair of
                    // consecutive vertices then forms one side face, mapped to global coordinates
                    // through the joint's reference system.
                    for (int i = 1; i < Polygon1.Collection.Count(); i++)
                    {
                        Vector3 Uo1 = Polygon1.Collection[i - 1].Point, Uo2 = Polygon1.Collection[i].Point,
                        Ro1 = Polygon2.Collection[i].Point, Ro2 = Polygon2.Collection[i - 1].Point;
                        Uo1.X = X1;
                        Uo2.X = X1;
                        Ro1.X = X2;
                        Ro2.X = X2;

                        Uo1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(Uo1);
                        Uo2 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(Uo2);
                        Ro1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(Ro1);
                        Ro2 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(Ro2);
                        Patch.Draw(Uo1, Uo2, Ro1, Ro2, Color, 1);
                    }

                    // Closes the side surface with the face between the last vertex and the first.
                    Vector3 U = Polygon1.Collection[Polygon1.Collection.Count() - 1].Point, V = Polygon1.Collection[0].Point,
                         S = Polygon2.Collection[0].Point, R = Polygon2.Collection[Polygon1.Collection.Count() - 1].Point;
                    U.X = X1; V.X = X1; S.X = X2; R.X = X2;

                    U = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(U);
                    V = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(V);
                    S = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(S);
                    R = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(R);
                    Patch.Draw(U, V, S, R, Color, 1);

                    // Draws the border edges along the extrusion for every consecutive vertex pair
                    // at both ends. The closing pair is not included here.
                    for (int i = 1; i < Polygon1.Collection.Count(); i++)
                    {
                        Vector3 U1 = Polygon1.Collection[i - 1].Point, V1 = Polygon1.Collection[i].Point,
                                S1 = Polygon2.Collection[i].Point, R1 = Polygon2.Collection[i - 1].Point;
                        U1.X = X1; V1.X = X1; S1.X = X2; R1.X = X2;

                        U1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(U1);
                        V1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(V1);
                        S1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(S1);
                        R1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(R1);
                        Polyline.Draw(V1, S1, BorderColor, ThicknessBorder, false);
                        Polyline.Draw(R1, U1, BorderColor, ThicknessBorder, false);
                    }

                    Polygon1 = t1.Polygon(FrameSectionAlignmentEnum.MidleCenter, 0, 0);
                    X1 = 0;
                    // An end cap is drawn only when the section polygon has exactly 4 vertices.
                    // Sections with any other vertex count get side faces but no caps.
                    if (Polygon1.Collection.Count() == 4)
                    {
                        int i = 0;
                        Vector3 U1 = Polygon1.Collection[i].Point, V1 = Polygon1.Collection[i + 1].Point,
                                      S1 = Polygon1.Collection[i + 2].Point, R1 = Polygon1.Collection[i + 3].Point;
                        U1.X = X1; V1.X = X1; S1.X = X1; R1.X = X1;

                        U1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(U1);
                        V1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(V1);
                        S1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(S1);
                        R1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(R1);
                        // The start cap passes its vertices in the reverse order of the end cap
                        // below.
                        Patch.Draw(R1, S1, V1, U1, Color, 1);
                        Polyline.Draw(U1, V1, BorderColor, ThicknessBorder, false);
                        Polyline.Draw(V1, S1, BorderColor, ThicknessBorder, false);
                        Polyline.Draw(S1, R1, BorderColor, ThicknessBorder, false);
                        Polyline.Draw(R1, U1, BorderColor, ThicknessBorder, false);
                    }

                    Polygon1 = t2.Polygon(FrameSectionAlignmentEnum.MidleCenter, 0, 0);
                    X1 = L;
                    if (Polygon1.Collection.Count() == 4)
                    {
                        int i = 0;
                        Vector3 U1 = Polygon1.Collection[i].Point, V1 = Polygon1.Collection[i + 1].Point,
                                      S1 = Polygon1.Collection[i + 2].Point, R1 = Polygon1.Collection[i + 3].Point;
                        U1.X = X1; V1.X = X1; S1.X = X1; R1.X = X1;

                        U1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(U1);
                        V1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(V1);
                        S1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(S1);
                        R1 = rl.ReferenceSystem.GetVector3InGlobalReferenceSystem(R1);
                        Patch.Draw(U1, V1, S1, R1, Color, 1);
                        Polyline.Draw(U1, V1, BorderColor, ThicknessBorder, false);
                        Polyline.Draw(V1, S1, BorderColor, ThicknessBorder, false);
                        Polyline.Draw(S1, R1, BorderColor, ThicknessBorder, false);
                        Polyline.Draw(R1, U1, BorderColor, ThicknessBorder, false);
                    }
                }
            }

            // Node markers are drawn only when exactly one element is selected in total.
            if (ModelSelector.NumOfElementsSelected == 1)
                NodeOperations.Draw(rl.NodeKeys, rl.Selected);
        }

        /// <summary>
        /// Builds one quad between vertex IndPol1 and vertex IndPol2 of two section polygons. P
        /// must hold at least 4 entries. Points 0 and 1 get the rigid displacement (Uo1, Ro1), and
        /// points 2 and 3 get (Uo2, Ro2). The quad is then shifted to X1 and X2 along the local X
        /// axis, converted to global coordinates, and drawn with per-vertex colours, plus one
        /// border edge from P[1] to P[2].
        /// </summary>
        private static void DrawPatch(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice dev, ref Camera Camera, Joint f, ref Vector3[] P, int IndPol1, int IndPol2, ref Vector3FCollection Polygon1, ref Vector3FCollection Polygon2, ref float X1, ref float X2, ref Vector3 Uo1, ref Vector3 Uo2, ref Vector3 Ro1, ref Vector3 Ro2, ref Color[] colors, ref float[] values, ref float Alpha, ref Color BorderColor, ref float ThicknessBorder)
        {
            P[0] = Polygon1.Collection[IndPol1].Point;
            P[1] = Polygon1.Collection[IndPol2].Point;
            P[2] = Polygon2.Collection[IndPol2].Point;
            P[3] = Polygon2.Collection[IndPol1].Point;

            GetDisplacements(ref P[0], ref Uo1, ref Ro1, f.ReferenceSystem);
            GetDisplacements(ref P[1], ref Uo1, ref Ro1, f.ReferenceSystem);
            GetDisplacements(ref P[2], ref Uo2, ref Ro2, f.ReferenceSystem);
            GetDisplacements(ref P[3], ref Uo2, ref Ro2, f.ReferenceSystem);

            P[0].X += X1;
            P[1].X += X1;
            P[2].X += X2;
            P[3].X += X2;

            for (int i = 0; i < 4; i++)
                P[i] = f.ReferenceSystem.GetVector3InGlobalReferenceSystem(P[i]);

            Patch.Draw(P, colors, values, Alpha, true);
            Polyline.Draw(P[1], P[2], BorderColor, ThicknessBorder, false);
        }

        #endregion Draw

        #region Draw Displacements

        public static void DrawDisplacements(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice dev, ref Camera Camera, ref Collections Collections, Joint f, Color Color, float Alpha, float ScaleFactorResponse)
        {
            Vector3[] P = new Vector3[2];
            for (int i = 0; i < 2; i++)
            {
                Node nd = Collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>();
                P[i] = nd.Point;
            }
        }

        /// <summary>
        /// Applies a small-rotation rigid-body displacement: translation Uo plus the cross product
        /// Ro × P. For example, Uo = 0, Ro = (0, 0, 0.1) and P = (1, 0, 0) give S = (0, 0.1, 0), so
        /// P becomes (1, 0.1, 0).
        /// </summary>
        private static void GetDisplacements(ref Vector3 P, ref Vector3 Uo, ref Vector3 Ro, ReferenceSystem r)
        {
            Vector3 S = Uo + Vector3.Cross(Ro, P);
            P += S;
        }

        #endregion Draw Displacements

        /// <summary>
        /// Returns the Euclidean distance between the two nodes; both keys must exist in Nodes. For
        /// example, nodes at (0,0,0) and (3,4,0) give 5.
        /// </summary>
        public static float GetLength(Collections Collections, Joint f)
        {
            Vector3 P;
            P = new Vector3();
            P = Collections.Nodes.Collection[f.NodeKeys[0]].Point;
            P -= Collections.Nodes.Collection[f.NodeKeys[1]].Point;
            return P.Length();
        }

        /// <summary>
        /// Returns a new two-element array, so the caller's array is not changed. With OnlyDispl
        /// false it copies the first two entries of vectemp, which must hold at least two. With
        /// OnlyDispl true both entries stay Vector3.Zero.
        /// </summary>
        public static Vector3[] DisplacementsCurrent(Collections collections, Joint q, float ScaleFactor, Vector3[] vectemp, bool OnlyDispl = false)
        {
            Vector3[] Vd = new Vector3[2];
            if (!OnlyDispl)
                for (int i = 0; i < 2; i++)
                    Vd[i] = vectemp[i];

            return Vd;
        }

        /// <summary>
        /// Returns true to signal "stop", meaning a joint on the same nodes already exists; DoCopy
        /// breaks its loop on that value. In that case a message is shown and the elements gathered
        /// in the indirect selection are deleted, and nothing is inserted.
        /// </summary>
        internal static bool AddInCollection(ref Collections collections, Joint f)
        {
            if (CatchSame(ref collections, f))
            {
                MessageBoxWindow.Show("Truss is coincident with another existing RigidJoint!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            // f.NodeCKeys must have at least as many entries as f.NodeKeys, because each slot i
            // receives the NodeC key for node i.
            SortedList<int, Node> sl = new SortedList<int, Node>();
            for (int i = 0; i < f.NodeKeys.Count(); i++)
            {
                Node n1 = collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>();
                sl.Add(i, n1);
                NodeC nSharedC = null;
                // If a matching NodeC is found for this node among the selected elements, it is
                // reused. Otherwise a new NodeC is created, whose masters are the selected
                // elements that contain the node.
                if (NodeCOperations.IsSame(collections, n1, ModelDesigner.ElementsSelected, out nSharedC))
                    f.NodeCKeys[i] = nSharedC.Key;
                else
                {
                    nSharedC = new NodeC();
                    nSharedC.NodeKey = n1.Key;
                    foreach (Element g in ModelDesigner.ElementsSelected)
                        if (g.GetNodeKeysList().Contains(n1.Key))
                            nSharedC.MasterElements.Add(new KeyElementTypePair(g.Key, g.TypeElem));
                    // When no selected element contains the node, the node itself becomes the only
                    // master, so a new NodeC never has an empty master list.
                    if (nSharedC.MasterElements.Count() == 0)
                        nSharedC.MasterElements.Add(new KeyElementTypePair(n1.Key, n1.TypeElem));

                    collections.NodeC.Insert(nSharedC);
                    f.NodeCKeys[i] = nSharedC.Key;
                }
            }
            // The joint is inserted before the slave links are written, and those links record
            // f.Key as read after the insert.
            collections.Joints.Insert(f);

            // The joint is stored in the indirect selection under a fresh key from that
            // collection, not under its own model key.
            int newKey = ModelSelector.CollectionsIndirectSelected.Joints.newKey;
            ModelSelector.CollectionsIndirectSelected.Joints.Collection.TryAdd(newKey, f);

            foreach (int j in f.NodeCKeys)
                collections.NodeC.Get(j).GetAs<NodeC>().SlaveElements.Add(new KeyElementTypePair(f.Key, f.TypeElem));

            sl = null;
            return false;
        }

        /// <summary>
        /// Returns true as soon as an existing joint's node keys, after OrdinaVettore, match f's
        /// keys after OrdinaVettore, compared element by element. The loop uses the existing
        /// joint's key count. A joint already present in Collections would match itself, which is
        /// why AddInCollection calls this before inserting.
        /// </summary>
        internal static bool CatchSame(ref Collections Collections, Joint f)
        {
            Joint nShC = new Joint() { NodeKeys = UtilityLibrary.Matematics.Operations.OrdinaVettore(f.NodeKeys) };

            foreach (Joint v in Collections.Joints.Collection.Values)
            {
                int[] nSrd = UtilityLibrary.Matematics.Operations.OrdinaVettore(v.NodeKeys);
                bool equal = true;
                for (int i = 0; i < v.NodeKeys.Count(); i++)
                    equal = (equal && (nSrd[i] == nShC.NodeKeys[i]));
                if (equal == true)
                    return true;
                nSrd = null;
            }
            return false;
        }

        /// <summary>
        /// Does nothing unless the joint's key is in Collections.Joints. The joint itself is
        /// removed last, after its nodes, NodeC links, parent link and restraints have been
        /// handled.
        /// </summary>
        internal static void Delete(Collections collections, Joint _obj)
        {
            if (collections.Joints.Collection.ContainsKey(_obj.Key))
            {
                // The end nodes are registered in the indirect selection so later selection-based
                // steps see them too.
                foreach (var nodeKey in _obj.NodeKeys)
                {
                    if (collections.Nodes.Collection.ContainsKey(nodeKey))
                    {
                        Node nd = collections.Nodes.Get(nodeKey).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, nd);
                    }
                }

                foreach (int cK in _obj.NodeCKeys)
                    if (collections.NodeC.Collection.ContainsKey(cK))
                    {
                        NodeC nd = collections.NodeC.Get(cK).GetAs<NodeC>();
                        // Remove slave master element
                        for (int n = nd.SlaveElements.Count - 1; n >= 0; n--)
                        {
                            // The loop walks backwards so that RemoveAt does not shift entries
                            // that have not been checked yet. Every slave entry with this joint's
                            // key and type is removed, not just the first one.
                            var slave = nd.SlaveElements[n];
                            if (slave.Key == _obj.Key && slave.Value == _obj.TypeElem)
                                nd.SlaveElements.RemoveAt(n);
                        }
                        NodeCOperations.AddNodeCInCollectionsIndirectSelected(collections, nd, _obj.TypeElem);
                    }
                // A generated joint is also removed from its parent element's joint key list, if
                // the parent still exists and has such a list.
                if (_obj.ParentTypeElement != ElementTypeEnum.None)
                {
                    Element nd = collections.TryGetElement(_obj.ParentKey, _obj.ParentTypeElement);
                    if (nd != null)
                    {
                        var JointKeysList = nd.GetJointKeysList();
                        if (JointKeysList != null)
                            JointKeysList.Remove(_obj.Key);
                    }
                }

                // Selects the restraints attached to this joint by element type and key. Each one
                // is added to the indirect selection under a new key.
                var restrainst = collections.Restraints.Collection.Values.Cast<Restraint>().Where(x => x.ComputationalElementType == _obj.TypeElem && x.ComputationalElementKey == _obj.Key);
                foreach (Restraint r in restrainst)
                {
                    var nK = ModelSelector.CollectionsIndirectSelected.Restraints.newKey;
                    ModelSelector.CollectionsIndirectSelected.Restraints.Collection.TryAdd(nK, r);
                }

                collections.Joints.RemoveByKey(_obj.Key);
            }
        }

        /// <summary>
        /// Copies every directly selected joint, shifted by dx. Each copy is unselected, unnamed
        /// and detached from any parent, so it counts as a standalone joint in the visibility and
        /// pick filters. The method returns true if a copy was rejected as a duplicate, and in that
        /// case the remaining joints are not copied.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            bool stop = false;
            foreach (Joint v in ModelSelector.CollectionsDirectSelected.Joints.Collection.Values)
            {
                Joint nj = v.Clone<Joint>();
                nj.Selected = false;
                nj.Name = null;
                nj.ReferenceSystem.Origin += dx;
                nj.ParentKey = -1;
                nj.ParentTypeElement = ElementTypeEnum.None;

                // indStart starts at -1, so the first increment gives index 0 and stays aligned
                // with NodeKeys.
                var sn = v.NodeKeys.ToList();
                int indStart = -1;
                foreach (var j in sn)
                {
                    indStart += 1;
                    var nd = collections.Nodes.Get(j).GetAs<Node>();
                    // Each end node goes through TranslateNode with dx. The key of the node it
                    // returns replaces the original key in the copy.
                    nd = NodeOperations.TranslateNode(ref collections, nd, dx);
                    nj.NodeKeys[indStart] = nd.Key;
                }

                stop = AddInCollection(ref collections, nj);
                if (stop)
                    break;
            }
            return stop;
        }

        #region Intersections and snaps

        /// <summary>
        /// Finds the joint whose pick hit lies nearest along the ray. It returns true if any joint
        /// was hit, with the nearest joint and its distance in the out parameters. When
        /// NotGenerated is true, only joints without a parent element can be picked.
        /// </summary>
        internal static bool CatchNearRayIntersected(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Ray ray, bool NotGenerated, out Joint t, out float? Distance)
        {
            float? DistanceCurrent; float? MinDistance;
            bool found = false;
            t = null;
            Distance = null;
            if (!ModelDrawer.JointSettings.IsVisible)
                return found;
            // Normalizes the local copy of the ray's direction before any intersection test runs.
            ray.Direction.Normalize();
            MinDistance = null; DistanceCurrent = null;
            int myKey = 0;
            bool checkIfNotGenerated = true;
            // MaxDegreeOfParallelism = 1 runs the body for one joint at a time, so the shared
            // found, MinDistance and myKey updates are not concurrent.
            Parallel.ForEach(Collections.Joints.Collection.Values, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
            {
                Joint f = _obj;
                if (NotGenerated)
                    checkIfNotGenerated = f.ParentTypeElement == ElementTypeEnum.None;

                if (IsVisible(Collections, _camera, ViewType, f) && checkIfNotGenerated && IsRayIntersect(Collections, f, ray, ModelDrawer.JointSettings.IsExtruded, ModelDrawer.JointSettings.IsShrink, out DistanceCurrent))
                {
                    found = true;
                    // Keeps the smallest distance seen so far. For example, hits at 12 and then at
                    // 7 leave MinDistance = 7 with the second joint's key.
                    if (MinDistance == null || DistanceCurrent < MinDistance)
                    {
                        MinDistance = DistanceCurrent;
                        myKey = f.Key;
                    }
                }
            });

            if (found && Collections.Joints.Collection.ContainsKey(myKey))
            {
                t = Collections.Joints.Get(myKey).GetAs<Joint>();
                Distance = MinDistance;
            }

            return found;
        }

        /// <summary>
        /// Tests the ray against a cylinder of radius GetR() between the joint's end points. If an
        /// exception is thrown, it is logged and the method returns false with a null distance.
        /// </summary>
        internal static bool IsRayIntersect(Collections collections, Joint t, Ray ray, bool IsExtruded, bool IsShrink, out float? Distance)
        {
            bool hitsBody = false;
            Distance = null;
            try
            {
                float? distance1;
                distance1 = null;

                Vector3[] P = new Vector3[2];
                for (int i = 0; i < 2; i++)
                {
                    if (collections.Nodes.Collection.ContainsKey(t.NodeKeys[i]))
                        P[i] = collections.Nodes.Get(t.NodeKeys[i]).GetAs<Node>().Point;
                }

                // Shrink moves each end toward the midpoint by the fraction ShrinkDistance. For
                // example, ends (0,0,0) and (10,0,0) with 0.1 give a midpoint of (5,0,0) and new
                // ends at (0.5,0,0) and (9.5,0,0).
                if (IsShrink)
                {
                    Vector3 com = (P[0] + P[1]) * 0.5f;
                    for (int i = 0; i < 2; i++)
                        P[i] += ModelDrawer.JointSettings.ShrinkDistance * (com - P[i]);
                }

                // With OnlyDispl false, DisplacementsCurrent returns a copy of these same points.
                if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                    P = DisplacementsCurrent(collections, t, ModelDrawer.ScaleFactorResponse, P, false);
                float R = GetR();
                if (Cone.RayIntersect(ray, P[0], P[1], R, R, ref distance1, 3, R) == true)
                {
                    hitsBody = true;
                    Distance = distance1;
                }
                P = null;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error in JointOperations>IsRayIntersect");
            }
            return hitsBody;
        }

        /// <summary>
        /// The pick radius follows the display: it is twice the bold line thickness.
        /// </summary>
        private static float GetR()
        {
            return 2f * ModelDrawer.ThicknessBold();
        }

        /// <summary>
        /// Counts the joints for which the per-joint check reports use of template t, and returns
        /// true if there is at least one.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(TemplateBase t, Collections collections)
        {
            int n =
                collections.Joints.Collection.Values.Cast<Joint>().
                Where(f => CatchIfTemplateIsUsed(t, f)).AsParallel().Count();
            return n > 0;
        }

        private static bool CatchIfTemplateIsUsed(TemplateBase t, Joint f)
        {
            return false;
        }

        #endregion Intersections

        internal static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Collections collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, bool IsComputational)
        {
            if (!ModelDrawer.FrameSettings.IsVisible)
                return false;

            foreach (Joint f in collections.Joints.Collection.Values)
            {
                if (IsComputational) continue;
            }
            return false;
        }

        /// <summary>
        /// Hidden joints never snap. A visible joint offers the segment between its NodeKey1 and
        /// NodeKey2 points to the general snap search, which appends any hits to found.
        /// </summary>
        private static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Collections collections, Joint t, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!IsVisible(collections, ViewDirection, ViewType, t))
                return false;

            Vector3[] l = new Vector3[2];
            l[0] = (collections.Nodes.Get(t.NodeKey1).GetAs<Node>()).Point;
            l[1] = (collections.Nodes.Get(t.NodeKey2).GetAs<Node>()).Point;

            bool snapped = ModelSnapOperations.FindSnap(ref found, l, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true);
            l = null;
            return snapped;
        }

        /// <summary>
        /// Only the joint's KeyGroupObjects is set. The group object and Collections are not
        /// modified.
        /// </summary>
        internal static void SetGroupKey(Objects.Object.GroupObjects gr, Collections Collections, Joint Joint)
        {
            Joint.KeyGroupObjects = gr.Key;
        }
    }
}
