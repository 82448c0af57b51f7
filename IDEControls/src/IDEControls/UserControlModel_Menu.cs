/*
 * Builds the right-click context menu entries for selected nodes, links and line references in the
 * model view, and handles the actions those entries and related menu items trigger. Most handlers
 * read the current direct selection from ModelManagement.ModelSelector and change
 * model.Collections in place. Some add restraints, some apply or remove point-load templates, and
 * some edit the per-corner normals of the quads and vertices attached to a node, always locating
 * the corner with Array.IndexOf on the element's NodeKeys before calling SetNormal. Others do no
 * editing at once; they set _modeOfUseCurrent and raise NewModeOfUseChangeEvent, so later picks in
 * the view are read as part of an opening, copy or move. Normal copy and paste share state through
 * ModelPropertiesCopying: the copy handler fills its list, and the paste entry is built only when
 * that list holds a node normal.
 */
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilityLibrary;
using Tipi = UtilityLibrary.Tipi;
using UtilityLibrary.Matematics;
using static ModelManagement.ModelDesigner;

namespace IDEcontrols
{
    public partial class userControlModel : UserControl
    {

        #region Ampliamento Aperture
        /// <summary>
        /// Adds a line restraint along the lowest edge of each selected element whose type comes
        /// from the menu item's Tag. The two lowest points are found by dropping the highest Z
        /// level, and dropping the next level too if more than two points remain. Corners at Z
        /// 0,0,3,3 leave two points at 0, so a restraint is added. A sloped set 0,1,2,3 drops 3 and
        /// then 2, leaving 0 and 1. A flat panel, or Z 0,0,0,5, ends with no points, so nothing is
        /// added.
        /// </summary>
        private void AddBaseRestraintItem_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is expected to hold a boxed ElementTypeEnum; it selects which selected
            // collection is scanned.
            var element = ((MenuItem)sender).Tag;
            var _type = (UtilityLibrary.Tipi.ElementTypeEnum)element;
            var _o = ModelManagement.ModelSelector.CollectionsDirectSelected.GetCollection(_type);
            if (_o.Count > 0)
            {
                foreach (Objects.Element el in _o.elements)
                {
                    var arr = el.GetArrayNodePoint(model.Collections);
                    // For geometry panels the node points are shifted by the panel's node offsets
                    // before the lowest edge is searched.
                    if (el is Objects.GeometryPanel)
                    {
                        var R = el as Objects.GeometryPanel;
                        for (int i = 0; i < arr.Length; i++)
                        {
                            // Corners 0 and 3 take the Node1 offsets and corners 1 and 2 take the
                            // Node2 offsets, axis by axis.
                            arr[i].X += (i == 0 || i == 3) ? R.DxNode1 : R.DxNode2;
                            arr[i].Y += (i == 0 || i == 3) ? R.DyNode1 : R.DyNode2;
                            arr[i].Z += (i == 0 || i == 3) ? R.DzNode1 : R.DzNode2;

                        }
                    }
                    // Points strictly below the maximum Z are kept, so every point sharing the top
                    // level is dropped together.
                    var maxZ = arr.Max(x => x.Z);
                    var arr2 = arr.Where(x => x.Z < maxZ).ToList();
                    if (arr2.Count > 2)
                    {
                        maxZ = arr2.Max(x => x.Z);
                        arr2 = arr2.Where(x => x.Z < maxZ).ToList();
                    }
                    // Exactly two points are needed; any other count after the two passes skips
                    // this element without a message.
                    if (arr2.Count == 2)
                    {
                        // The temporary nodes are cleared before the two points are added, and
                        // only then is the two-point line restraint attempted, once for each
                        // qualifying element.
                        ModelManagement.ModelDesigner.ClearTempNodes();
                        AddNodeInNodes(ref model.Collections, arr2[0]);
                        AddNodeInNodes(ref model.Collections, arr2[1]);
                        ModelManagement.ModelDesigner.TryAddGeometryLineRestraintBy2Points(ref model.Collections);
                    }
                }
            }
        }

        /// <summary>
        /// Starts drawing an opening on a geometry panel. When several panels are selected, only
        /// the first one in the selection collection is used.
        /// </summary>
        private void DrawOpeningBy2PointItem_Click(object sender, RoutedEventArgs e)
        {

            if (ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPanels.Count > 0)
            {
                // Extrusion is switched off in the panel drawing settings before the opening mode
                // begins.
                ModelManagement.ModelDrawer.GeometryPanelSettings.IsExtruded = false;
                Objects.GeometryPanel selGP = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.First().Value.GetAs<Objects.GeometryPanel>();
                ModelManagement.ModelDesigner.ElementSelected = selGP;
                DrawOpeningBy2Click(selGP);
            }
        }
        #endregion
        /// <summary>
        /// Turns the camera to face the panel and enters two-point opening mode. The target moves
        /// to the midpoint of nodes 1 and 3, and the position moves along the panel normal by the
        /// old camera-to-target distance. For example, a camera at (0,-10,0) aimed at the origin
        /// gives L = 10. Nodes at (0,0,0) and (4,0,2) give a target of (2,0,1), and a normal of
        /// (0,-1,0) puts the camera at (2,-10,1).
        /// </summary>
        private void DrawOpeningBy2Click(Objects.GeometryPanel gp)
        {
            var cam = controlloXNA.getCamera();
            // L keeps the current viewing distance, so the zoom level survives the change of view.
            var L = (cam.CameraTarget - cam.CameraPosition).Length();
            var V = model.Collections.Nodes.Get(gp.NodeKey1).GetAs<Objects.Node>().Point;
            V += model.Collections.Nodes.Get(gp.NodeKey3).GetAs<Objects.Node>().Point;
            V /= 2;
            cam.CameraTarget = V;
            cam.CameraPosition = V + gp.Normal * L;
            // Z is forced as the up vector, and the view direction is marked as User because it no
            // longer matches a preset view.
            cam.CameraUPvector = Microsoft.Xna.Framework.Vector3.UnitZ;
            cam.ViewDirection = Tipi.ViewDirectionEnum.User;
            // The drawing plane is set through the panel's first three nodes, so points picked in
            // this mode are taken on the panel's plane.
            XNALibrary.UIDeviceControl.DrawingPlane.SetBottomPlane(model.Collections.Nodes.Get(gp.NodeKeys[0]).GetAs<Objects.Node>().Point, model.Collections.Nodes.Get(gp.NodeKeys[1]).GetAs<Objects.Node>().Point, model.Collections.Nodes.Get(gp.NodeKeys[2]).GetAs<Objects.Node>().Point);
            Redraw();
            // The mode is changed only after the view and plane are ready, and the change is
            // announced with no response type.
            _modeOfUseCurrent = Tipi.ModeOfUseEnum.DesignOpeningBy2Points;
            NewModeOfUseChangeEvent(Tipi.ResponseTypeEnum.None);
        }
        /// <summary>
        /// Prepares a copy of the selection. Indirect selections and the designer's collected nodes
        /// are emptied, then the mode waits for a base point to be picked.
        /// </summary>
        private void CopyElementiSelezionatiItem_Click(object sender, RoutedEventArgs e)
        {
            // The indirect selection collection can be null, so it is cleared only when it exists.
            if (ModelManagement.ModelSelector.CollectionsIndirectSelected != null)
            {
                ModelManagement.ModelSelector.CollectionsIndirectSelected.Clear();
            }

            ModelManagement.ModelDesigner.Nodes.Clear();
            _modeOfUseCurrent = Tipi.ModeOfUseEnum.CopyingSelectingBasePoint;
            NewModeOfUseChangeEvent(Tipi.ResponseTypeEnum.None);
        }

        /// <summary>
        /// Enters move mode, which waits for a base point. Unlike copy, it clears neither the
        /// indirect selection nor the designer's nodes.
        /// </summary>
        private void MoveElementiSelezionatiItem_Click(object sender, RoutedEventArgs e)
        {

            _modeOfUseCurrent = Tipi.ModeOfUseEnum.MovingSelectingBasePoint;
            NewModeOfUseChangeEvent(Tipi.ResponseTypeEnum.None);
        }
        /// <summary>
        /// Adds a "Node" submenu when at least one node is selected, with the count in its header.
        /// For a single node it lists the connected computational nodes with the names of their
        /// master and slave elements. When the model is not locked it adds the editing actions:
        /// point loads from PointLoads, restraints, coordinate editing, normal copy, paste and
        /// adjustment, and delete.
        /// </summary>
        private void MenuContestualeNodo(ref ContextMenu context, List<Objects.Template.TemplateBase> PointLoads)
        {
            var n_numeroelementi = ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Count;

            if (n_numeroelementi > 0)
            {
                MenuItem Mitem = new MenuItem();
                if (n_numeroelementi > 1)
                    Mitem.Header = "_Node (" + n_numeroelementi.ToString() + " objects selected)";
                else
                    Mitem.Header = "_Node (" + n_numeroelementi.ToString() + " object selected)";
                // The NodeC tree is only informative and is built just for a single selected node.
                if (ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Count == 1)
                {
                    Objects.Node s = ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Collection.First().Value.GetAs<Objects.Node>();

                    MenuItem nodecConnected = new MenuItem();
                    nodecConnected.Header = "NodeC (" + s.NodecConnected.Count().ToString() + ")";
                    Mitem.Items.Add(nodecConnected);
                    if (s.NodecConnected.Count() > 0)
                    {
                        foreach (int nc in s.NodecConnected)
                        {
                            // Each key in NodecConnected is looked up in model.Collections.NodeC
                            // to get its name and element lists.
                            Objects.ComputationalElements.NodeC nodec = model.Collections.NodeC.Get(nc).GetAs<Objects.ComputationalElements.NodeC>();
                            MenuItem nodec_MI = new MenuItem();
                            nodec_MI.Header = nodec.Name;
                            nodecConnected.Items.Add(nodec_MI);
                            var master = new MenuItem();
                            master.Header = "Master Elements";
                            nodec_MI.Items.Add(master);
                            foreach (KeyElementTypePair masteref in nodec.MasterElements)
                            {
                                var el = model.Collections.TryGetElement(masteref.Key, masteref.Value);
                                var mmi = new MenuItem();
                                // Each entry shows the element type followed by the element's
                                // name.
                                mmi.Header = masteref.Value.ToString() + ", Name = " + el.Name;
                                master.Items.Add(mmi);
                            }
                            var slave = new MenuItem();
                            slave.Header = "Slave Elements";
                            nodec_MI.Items.Add(slave);
                            foreach (KeyElementTypePair slref in nodec.SlaveElements)
                            {
                                var el = model.Collections.TryGetElement(slref.Key, slref.Value);
                                var mmi = new MenuItem();
                                mmi.Header = slref.Value.ToString() + ", Name = " + el.Name;
                                slave.Items.Add(mmi);
                            }
                        }
                    }
                }
                // A locked model gets only the informative part of the submenu.
                if (!model.IsLocked)
                {
                    MenuItem mi_AssegnaCaricoSuNode = new MenuItem();
                    mi_AssegnaCaricoSuNode.Header = "_Apply point load";
                    bool flagbol = false;
                    int key = -1;
                    foreach (var ss in PointLoads)
                    {
                        MenuItem mi_AssegnaCaricoSuNodeItem = new MenuItem();
                        mi_AssegnaCaricoSuNodeItem.Header = "_" + ss.Name;
                        // The template key travels in the Tag and is read back by
                        // AssegnaCaricoSuNodeItem_Click.
                        mi_AssegnaCaricoSuNodeItem.Tag = ss.Key;
                        mi_AssegnaCaricoSuNodeItem.Click += new RoutedEventHandler(AssegnaCaricoSuNodeItem_Click);
                        if (flagbol && ss.Key == key)
                        {
                            mi_AssegnaCaricoSuNodeItem.FontWeight = FontWeights.Bold;
                        }
                        mi_AssegnaCaricoSuNode.Items.Add(mi_AssegnaCaricoSuNodeItem);
                        mi_AssegnaCaricoSuNodeItem = null;
                    }
                    MenuItem mi_AssegnaCaricoSuNodeItemUnload = new MenuItem();
                    mi_AssegnaCaricoSuNodeItemUnload.Header = "_Unload elements";
                    // A Tag of 0 sends ApplyPointLoadTemplate into its removal branch, because
                    // only keys greater than 0 apply a load.
                    mi_AssegnaCaricoSuNodeItemUnload.Tag = 0;
                    if (!flagbol)
                    {
                        mi_AssegnaCaricoSuNodeItemUnload.FontWeight = FontWeights.Bold;
                    }
                    mi_AssegnaCaricoSuNodeItemUnload.Click += new RoutedEventHandler(AssegnaCaricoSuNodeItem_Click);
                    mi_AssegnaCaricoSuNode.Items.Add(mi_AssegnaCaricoSuNodeItemUnload);
                    mi_AssegnaCaricoSuNodeItemUnload = null;

                    Mitem.Items.Add(mi_AssegnaCaricoSuNode);
                    mi_AssegnaCaricoSuNode = null;

                    MenuItem mi_AddGeometryPointRestraint = new MenuItem();
                    mi_AddGeometryPointRestraint.Click += new RoutedEventHandler(AddGeometryPointRestraintItem_Click);
                    mi_AddGeometryPointRestraint.Header = ("Add GeometryPointRestraints");
                    Mitem.Items.Add(mi_AddGeometryPointRestraint);
                    mi_AddGeometryPointRestraint = null;

                    MenuItem mi_DeleteGeometryPointRestraints = new MenuItem();
                    mi_DeleteGeometryPointRestraints.Click += new RoutedEventHandler(DeleteGeometryPointRestraintItem_Click);
                    mi_DeleteGeometryPointRestraints.Header = ("Delete all GeometryPointRestraints");
                    Mitem.Items.Add(mi_DeleteGeometryPointRestraints);
                    mi_DeleteGeometryPointRestraints = null;

                    // Copying a normal needs one source node, and the coordinate window edits one
                    // node, so these items appear only for a single selection.
                    if (ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Count == 1)
                    {
                        MenuItem mi_ModificaCoordNodo = new MenuItem();
                        mi_ModificaCoordNodo.Click += new RoutedEventHandler(ModificaCoordNodoItem_Click);
                        mi_ModificaCoordNodo.Header = ("_Edit node coordinates");
                        Mitem.Items.Add(mi_ModificaCoordNodo);

                        MenuItem mi_CopyNormalAssignedToNode = new MenuItem();
                        mi_CopyNormalAssignedToNode.Click += new RoutedEventHandler(CopyNormalAssignedToNodeItem_Click);
                        mi_CopyNormalAssignedToNode.Header = ("_Copy normal assigned to Quad and Vertex connected");
                        Mitem.Items.Add(mi_CopyNormalAssignedToNode);
                        mi_CopyNormalAssignedToNode = null;
                    }

                    // Paste is offered only when the copy list holds one node entry of the Normal
                    // kind, which PasteNormalAssignedToNodeItem_Click relies on.
                    if (ModelManagement.ModelPropertiesCopying.HasOneElementInCopyList(Tipi.ElementTypeEnum.Node, ModelManagement.ModelPropertiesCopying.CopyItemTypes.Normal.ToString()))
                    {
                        MenuItem mi_PasteNormalAssignedToNode = new MenuItem();
                        mi_PasteNormalAssignedToNode.Click += new RoutedEventHandler(PasteNormalAssignedToNodeItem_Click);
                        mi_PasteNormalAssignedToNode.Header = ("_Paste normal assigned to Quad and Vertex connected");
                        Mitem.Items.Add(mi_PasteNormalAssignedToNode);
                        mi_PasteNormalAssignedToNode = null;
                    }

                    MenuItem mi_SetNormalsToHorizontal = new MenuItem();
                    mi_SetNormalsToHorizontal.Click += new RoutedEventHandler(SetNormalsToHorizontalItem_Click);
                    mi_SetNormalsToHorizontal.Header = ("Set normals to horizontal direction");
                    Mitem.Items.Add(mi_SetNormalsToHorizontal);
                    mi_SetNormalsToHorizontal = null;

                    MenuItem mi_SetNormalsToPlane = new MenuItem();
                    mi_SetNormalsToPlane.Click += new RoutedEventHandler(SetNormalsToPlaneItem_Click);
                    mi_SetNormalsToPlane.Header = ("Project normals to the selected plane which contains all nodes");
                    Mitem.Items.Add(mi_SetNormalsToPlane);
                    mi_SetNormalsToPlane = null;

                    MenuItem mi_CancellaElementiSelezionati = new MenuItem();
                    mi_CancellaElementiSelezionati.Header = ("_Delete selected objects");
                    // The Tag tells the shared delete handler which element type to delete.
                    mi_CancellaElementiSelezionati.Tag = Tipi.ElementTypeEnum.Node;
                    mi_CancellaElementiSelezionati.Click += new RoutedEventHandler(CancellaElementiSelezionatiItem_Click);
                    Mitem.Items.Add(mi_CancellaElementiSelezionati);
                    mi_CancellaElementiSelezionati = null;
                }
                context.Items.Add(Mitem);
            }
        }
        /// <summary>
        /// Tries to add a point restraint at each selected node's position. The computational model
        /// is updated once, after all nodes are done.
        /// </summary>
        private void AddGeometryPointRestraintItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (Objects.Node n in ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Collection.Values)
            {
                ModelManagement.ModelDesigner.TryAddGeometryPointRestraintBy1Point(ref model.Collections, n.Point);
            }
            ModelManagement.ModelOperations.UpdateComputationalModel();
        }
        /// <summary>
        /// Deletes every point restraint whose NodeKey matches a selected node's key.
        /// </summary>
        private void DeleteGeometryPointRestraintItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (var n in ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Collection.Values)
            {
                var GPRs = model.Collections.GeometryPointRestraints.Collection.Values.Cast<Objects.GeometryPointRestraint>().Where(r => r.NodeKey == n.Key);
                if (GPRs.Count() > 0)
                {
                    // ToList takes a fixed copy of the lazy query over the restraint collection
                    // before any entry is deleted from it.
                    foreach (Objects.GeometryPointRestraint gpr in GPRs.ToList())
                    {
                        ModelManagement.GeometryElementsOperations.GeometryPointRestraintOperations.Delete(model.Collections, gpr);
                    }
                }
            }
        }
        /// <summary>
        /// Makes the user normals at the selected nodes horizontal by zeroing their Z component in
        /// each connected quad and vertex corner. For example (0.6,0,0.8) becomes (0.6,0,0). The
        /// length is not rescaled here, and a normal of (0,0,1) becomes (0,0,0).
        /// </summary>
        private void SetNormalsToHorizontalItem_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Xna.Framework.Vector3 v;
            Objects.Quad Q = null;
            Objects.Vertex V = null;
            int cornerIndex = -1;
            foreach (Objects.Node n in ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Collection.Values)
            {
                foreach (int key in n.QuadConnected)
                {
                    Q = model.Collections.Quads.Get(key).GetAs<Objects.Quad>();
                    // cornerIndex is the node's corner index inside the element. A node missing from the
                    // element's key list gives -1 and is skipped.
                    cornerIndex = Array.IndexOf(Q.NodeKeys, n.Key);
                    if (cornerIndex >= 0)
                    {
                        v = Q.NormalUser[cornerIndex];
                        v.Z = 0;
                        Q.SetNormal(cornerIndex, v);
                    }
                }
                // Vertices get the same treatment as quads, with the corner found the same way.
                foreach (int key in n.VertexConnected)
                {
                    V = model.Collections.Vertices.Get(key).GetAs<Objects.Vertex>();
                    cornerIndex = Array.IndexOf(V.NodeKeys, n.Key);
                    if (cornerIndex >= 0)
                    {
                        v = V.NormalUser[cornerIndex];
                        v.Z = 0;
                        V.SetNormal(cornerIndex, v);
                    }
                }
            }
        }
        /// <summary>
        /// Sets every corner normal of each selected quad (4 corners) and vertex (3 corners) to the
        /// element's ReferenceSystemE3 axis. Each value is written both into NormalUser and through
        /// SetNormal.
        /// </summary>
        private void SetNormalsToOrthogonalQuadPlaneDirectionItem_Click(object sender, RoutedEventArgs e)
        {
            int n;
            foreach (Objects.Quad Q in ModelManagement.ModelSelector.CollectionsDirectSelected.Quads.Collection.Values)
            {
                n = 0;
                for (; n < 4; n++)
                {
                    Q.NormalUser[n] = Q.ReferenceSystemE3;
                    Q.SetNormal(n, Q.ReferenceSystemE3);
                }
            }
            foreach (Objects.Vertex V in ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Collection.Values)
            {
                n = 0;
                for (; n < 3; n++)
                {
                    V.NormalUser[n] = V.ReferenceSystemE3;
                    V.SetNormal(n, V.ReferenceSystemE3);
                }
            }
        }
        /// <summary>
        /// Projects the corner normals at the selected nodes into a plane defined by the selection
        /// itself. The first three selected points that are distinct and not aligned define the
        /// plane. Each node lying on that plane then has, in every connected quad and vertex
        /// corner, the part of its user normal along the plane normal removed.
        /// </summary>
        private void SetNormalsToPlaneItem_Click(object sender, RoutedEventArgs e)
        {
            int nsel = ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Count;
            // At least three nodes are needed to define a plane; otherwise a warning is shown and
            // nothing changes.
            if (nsel < 3)
            {

                MessageBoxWindow.Show("Unable to set normals because nodes selected are " + nsel.ToString() + ", less than 3.", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var nodesel = ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.elements.ToList();
            var pnts = new List<Microsoft.Xna.Framework.Vector3>() { nodesel[0].GetAs<Objects.Node>().Point };
            Microsoft.Xna.Framework.Vector3 p;
            int i = 1;
            int j = 0;
            bool flagbol;
            // Scans the selection in order until three points are collected or the list ends. A
            // candidate is rejected if it is within ToleranceNode of a point already kept, or if,
            // once two are kept, AlignNodes returns a non-zero result for it with those two.
            while (pnts.Count < 3 && i < nodesel.Count)
            {
                p = nodesel[i].GetAs<Objects.Node>().Point;
                flagbol = true;
                j = 0;
                for (; j < pnts.Count; j++)
                {
                    if (Microsoft.Xna.Framework.Vector3.Distance(pnts[j], p) < Operations.ToleranceNode)
                    {
                        flagbol = false;
                    }
                    if (pnts.Count == 2 && Operations.AlignNodes(p, pnts[0], pnts[1]) != 0)
                    {
                        flagbol = false;
                    }
                }
                if (flagbol)
                {
                    pnts.Add(p);
                }
                i++;
            }
            // Fewer than three kept points means the selected nodes coincide or lie on one line.
            if (pnts.Count < 3)
            {
                MessageBoxWindow.Show("Unable to set normals because nodes are aligned.", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var planex = Operations.GetPlane(pnts[0], pnts[1], pnts[2]);
            Microsoft.Xna.Framework.Vector3 v;
            Objects.Quad Q = null;
            Objects.Vertex V = null;
            int cornerIndex = -1;
            // The first three components of the plane value serve as its normal. They are
            // normalized so that the dot product below gives the length of the component along it.
            var N = new Microsoft.Xna.Framework.Vector3(planex.X, planex.Y, planex.Z);
            N.Normalize();
            i = 0;
            for (; i < nsel; i++)
            {
                var n = nodesel[i].GetAs<Objects.Node>();
                // Every selected node is tested, including the three that defined the plane.
                if (Operations.IsPointInPlane(planex, n.Point))
                {
                    foreach (int key in n.QuadConnected)
                    {
                        Q = model.Collections.Quads.Get(key).GetAs<Objects.Quad>();
                        cornerIndex = Array.IndexOf(Q.NodeKeys, n.Key);
                        if (cornerIndex >= 0)
                        {
                            v = Q.NormalUser[cornerIndex];
                            float d = Microsoft.Xna.Framework.Vector3.Dot(v, N);
                            // Removes the out-of-plane component. With N = (0,0,1) and v =
                            // (0.6,0,0.8), d = 0.8 and v becomes (0.6,0,0).
                            v -= d * N;
                            Q.SetNormal(cornerIndex, v);
                        }
                    }
                    foreach (int key in n.VertexConnected)
                    {
                        V = model.Collections.Vertices.Get(key).GetAs<Objects.Vertex>();
                        cornerIndex = Array.IndexOf(V.NodeKeys, n.Key);
                        if (cornerIndex >= 0)
                        {
                            v = V.NormalUser[cornerIndex];
                            float d = Microsoft.Xna.Framework.Vector3.Dot(v, N);
                            v -= d * N;
                            V.SetNormal(cornerIndex, v);
                        }
                    }
                }
                else
                {
                    // One information message is shown for each node that is off the plane, and
                    // its normals are left as they were.
                    MessageBoxWindow.Show("Unable to apply correction for node " + n.Name + " because it is not on selected plane (" + planex.ToString() + ")", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Information);

                }
            }
        }
        /// <summary>
        /// Writes the copied normal into every corner, at each selected node, of the connected
        /// quads and vertices. The first copy-list entry is used, and its Value is cast to a
        /// Vector3.
        /// </summary>
        private void PasteNormalAssignedToNodeItem_Click(object sender, RoutedEventArgs e)
        {
            var CI = ModelManagement.ModelPropertiesCopying.ListCopy.First();
            Microsoft.Xna.Framework.Vector3 normale = (Microsoft.Xna.Framework.Vector3)CI.Value;
            Objects.Quad Q = null;
            Objects.Vertex V = null;
            Objects.Node N = (Objects.Node)CI.Element;
            int cornerIndex = -1;
            foreach (Objects.Node n in ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Collection.Values)
            {
                foreach (int key in n.QuadConnected)
                {
                    Q = model.Collections.Quads.Get(key).GetAs<Objects.Quad>();
                    cornerIndex = Array.IndexOf(Q.NodeKeys, n.Key);
                    if (cornerIndex >= 0)
                    {
                        Q.SetNormal(cornerIndex, normale);
                    }
                }
                foreach (int key in n.VertexConnected)
                {
                    V = model.Collections.Vertices.Get(key).GetAs<Objects.Vertex>();
                    cornerIndex = Array.IndexOf(V.NodeKeys, n.Key);
                    if (cornerIndex >= 0)
                    {
                        V.SetNormal(cornerIndex, normale);
                    }
                }
            }
        }
        /// <summary>
        /// Copies the normal of the single selected node into ModelPropertiesCopying. The Normal
        /// values at this node's corner of every connected quad and vertex are compared with the
        /// first one found. Any that differ from it by more than tol, which is one hundredth of
        /// ToleranceNode, block the copy.
        /// </summary>
        private void CopyNormalAssignedToNodeItem_Click(object sender, RoutedEventArgs e)
        {
            // The tolerance is much tighter than the node-merging tolerance, so only practically
            // identical normals count as equal.
            float tol = Operations.ToleranceNode * 0.01f;
            var _nKVP = ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Collection.First();
            Objects.Node N = _nKVP.Value.GetAs<Objects.Node>();
            bool sameNormals = true;
            Microsoft.Xna.Framework.Vector3? normale = null;
            Objects.Quad Q = null;
            Objects.Vertex V = null;
            int cornerIndex = -1;
            foreach (int key in N.QuadConnected)
            {
                Q = model.Collections.Quads.Get(key).GetAs<Objects.Quad>();
                cornerIndex = Array.IndexOf(Q.NodeKeys, N.Key);
                if (cornerIndex >= 0)
                {
                    if (normale == null)
                    {
                        normale = Q.Normal[cornerIndex];
                    }
                    else if ((normale.Value - Q.Normal[cornerIndex]).Length() > tol)
                    {
                        sameNormals = false;
                    }
                }
            }
            foreach (int key in N.VertexConnected)
            {
                V = model.Collections.Vertices.Get(key).GetAs<Objects.Vertex>();
                cornerIndex = Array.IndexOf(V.NodeKeys, N.Key);
                if (cornerIndex >= 0)
                {
                    if (normale == null)
                    {
                        normale = V.Normal[cornerIndex];
                    }
                    else if ((normale.Value - V.Normal[cornerIndex]).Length() > tol)
                    {
                        sameNormals = false;
                    }
                }

            }
            // There are three outcomes: all normals match and the normal is copied, some differ
            // and a message is shown, or no connected corner exists and a different message is
            // shown.
            if (sameNormals && normale != null)
            {
                cornerIndex++;
                ModelManagement.ModelPropertiesCopying.Copy(N, ModelManagement.ModelPropertiesCopying.CopyItemTypes.Normal.ToString(), normale);
            }
            else if (normale != null)
            {
                MessageBoxWindow.Show("Unable to execute copy command: different normals in the selected node!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBoxWindow.Show("Unable to execute copy command: no elements connected to the selected node!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// Opens the coordinate editor as a modal dialog and clears the selection once it closes.
        /// </summary>
        private void ModificaCoordNodoItem_Click(object sender, RoutedEventArgs e)
        {
            var f = new EditNodeCoord();
            f.ShowDialog();
            ModelManagement.ModelSelector.DeSelect();
        }

        /// <summary>
        /// Reads the template key from the clicked item's Tag, where 0 means unload, and applies it
        /// to each selected node. The property-changed event is raised once, afterwards.
        /// </summary>
        private void AssegnaCaricoSuNodeItem_Click(object sender, RoutedEventArgs e)
        {
            int _loadTemplateKey = Convert.ToInt32(((MenuItem)sender).Tag);
            foreach (Objects.Node node in ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Collection.Values)
            {
                ApplyPointLoadTemplate(model.Collections, node, _loadTemplateKey);
            }
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// Sets the node's point load, then keeps its computational node in step. A positive key
        /// creates a NodeC, with the node as its only master and slave, when none is connected. A
        /// key of 0 or less removes connected NodeCs whose only slave is this very node, and leaves
        /// NodeCs with other slaves in place.
        /// </summary>
        void ApplyPointLoadTemplate(ModelLibrary.Collections Collections, Objects.Node _n, int LoadTemplateKey)
        {
            SetPointLoadElement(_n, LoadTemplateKey, _n.Point);
            if (LoadTemplateKey > 0)
            {
                if (_n.NodecConnected.Count() == 0)
                {
                    var newn = new Objects.ComputationalElements.NodeC();
                    newn.NodeKey = _n.Key;
                    newn.MasterElements.Add(new KeyElementTypePair(_n.Key, _n.TypeElem));
                    newn.SlaveElements.Add(new KeyElementTypePair(_n.Key, _n.TypeElem));
                    Collections.NodeC.Insert(newn);
                }
            }
            else
            {
                if (_n.NodecConnected.Count() > 0)
                {
                    // The keys are copied into an array before any NodeC is removed. Keys missing
                    // from the collection are skipped by the ContainsKey check.
                    int[] keys = _n.NodecConnected.ToArray();
                    foreach (int key in keys)
                    {
                        if (Collections.NodeC.Collection.ContainsKey(key))
                        {
                            Objects.ComputationalElements.NodeC n = Collections.NodeC.Get(key).GetAs<Objects.ComputationalElements.NodeC>();
                            if (n.SlaveElements.Count == 1 && n.SlaveElements.First().Value == _n.TypeElem && n.SlaveElements.First().Key == _n.Key)
                            {
                                Collections.NodeC.RemoveByKey(n.Key);
                            }
                        }
                    }
                }
            }
        }

        #region Link
        /// <summary>
        /// Adds a "Link" submenu when links are selected, with the count in its header. The delete
        /// entry appears only when the model is not locked.
        /// </summary>
        private void MenuContestualeLink(ref ContextMenu context)
        {
            int _numeroelementi = ModelManagement.ModelSelector.CollectionsDirectSelected.Links.Count;
            if (_numeroelementi > 0)
            {
                MenuItem Mitem = new MenuItem();
                if (_numeroelementi > 1)
                    Mitem.Header = "_Link (" + _numeroelementi.ToString() + " objects selected)";
                else
                    Mitem.Header = "_Link (" + _numeroelementi.ToString() + " object selected)";
                if (!model.IsLocked)
                {
                    MenuItem mi_CancellaElementiSelezionati = new MenuItem();
                    mi_CancellaElementiSelezionati.Header = ("_Delete selected objects");
                    mi_CancellaElementiSelezionati.Tag = Tipi.ElementTypeEnum.Link;
                    mi_CancellaElementiSelezionati.Click += new RoutedEventHandler(CancellaElementiSelezionatiItem_Click);
                    Mitem.Items.Add(mi_CancellaElementiSelezionati);
                    mi_CancellaElementiSelezionati = null;
                }


                context.Items.Add(Mitem);
            }
        }
        #endregion
        #region LineReference
        /// <summary>
        /// Adds a "LineReference" submenu built the same way as the link one, with a delete entry
        /// tagged LineReference for an unlocked model.
        /// </summary>
        private void MenuContestualeLineReference(ref ContextMenu context)
        {
            int _numeroelementi = ModelManagement.ModelSelector.CollectionsDirectSelected.LineReferences.Count;
            if (_numeroelementi > 0)
            {
                MenuItem Mitem = new MenuItem();
                if (_numeroelementi > 1)
                    Mitem.Header = "_LineReference (" + _numeroelementi.ToString() + " objects selected)";
                else
                    Mitem.Header = "_LineReference (" + _numeroelementi.ToString() + " object selected)";
                if (!model.IsLocked)
                {
                    MenuItem mi_CancellaElementiSelezionati = new MenuItem();
                    mi_CancellaElementiSelezionati.Header = ("_Delete selected objects");
                    mi_CancellaElementiSelezionati.Tag = Tipi.ElementTypeEnum.LineReference;
                    mi_CancellaElementiSelezionati.Click += new RoutedEventHandler(CancellaElementiSelezionatiItem_Click);
                    Mitem.Items.Add(mi_CancellaElementiSelezionati);
                    mi_CancellaElementiSelezionati = null;
                }


                context.Items.Add(Mitem);
            }
        }
        #endregion
    }
}
