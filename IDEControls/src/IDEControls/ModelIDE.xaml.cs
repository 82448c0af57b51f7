/*
 * Builds the right-click menu entries for each kind of element in the model's current direct
 * selection and handles the clicks those entries produce. Each menu builder reads how many
 * elements of its type are selected and adds nothing when that count is zero. Otherwise it adds
 * one parent item whose header shows the count. While the model is unlocked, the children edit the
 * selection: delete, attachments, end releases, local axes and area loads. While it is locked,
 * some types get result entries that raise ResponseEvent with a ResponseTypeEnum instead. Handlers
 * learn what to act on from the clicked item's Tag, which holds an element type, a response type
 * or a load template key; several editing handlers then recolour the view with ColorAs and notify
 * listeners through NewModeOfUseChangeEvent and updateProperty_RaiseEvent.
 */
using EventLoggerAndDebug;
using IDEcontrols.Edit;
using Microsoft.Xna.Framework;
using Objects;
using Objects.ComputationalElements;
using Objects.Template;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Frame = Objects.Frame;

namespace IDEcontrols
{
    public partial class userControlModel : UserControl
    {
        #region geometryLine restraint
        /// <summary>
        /// Adds the line-restraint entry only when the direct selection holds at least one. An
        /// unlocked model gets a delete child and a locked one gets the reaction view instead, so
        /// the parent item always gets exactly one child. The context menu is only extended through
        /// its Items, never replaced.
        /// </summary>
        private void MenuContestualeGeometryLineRestraint(ref ContextMenu context)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryLineRestraints.Count;
            if (count > 0)
            {
                var itemXML1 = new MenuItem();
                // The wording follows the count: 1 gives "(1 object selected)" and 3 gives "(3
                // objects selected)". The leading underscore makes the following letter the WPF
                // access key.
                if (count > 1) { itemXML1.Header = "_GeometryLineRestraint (" + count + " objects selected)"; }
                else { itemXML1.Header = "_GeometryLineRestraint (" + count + " object selected)"; }

                if (!model.IsLocked)
                {
                    var itemXML2 = new MenuItem();
                    itemXML2.Header = "_Delete selected objects";
                    // The same delete handler is wired for every element type in this file, so the
                    // Tag is the only thing that distinguishes a line-restraint delete from the
                    // others.
                    itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.GeometryLineRestraint;
                    itemXML2.Click += CancellaElementiSelezionatiItem_Click;
                    itemXML1.Items.Add(itemXML2); itemXML2 = null;
                }
                else
                {
                    var itemXML2 = new MenuItem();
                    itemXML2.Header = "Show reactions";
                    itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.GeometryLineRestraint;
                    // The reaction entry raises the spring-rotation log response through
                    // ShowThrustResponseItem_Click.
                    itemXML2.Click += ShowThrustResponseItem_Click;
                    itemXML1.Items.Add(itemXML2); itemXML2 = null;
                }
                context.Items.Add(itemXML1);
            }
        }

        /// <summary>
        /// Wired from both the line-restraint and the restraint menus. Whichever one sends it, the
        /// response forwarded is SpringRotationLog, and with no subscriber on ResponseEvent the
        /// click does nothing.
        /// </summary>
        private void ShowThrustResponseItem_Click(object sender, RoutedEventArgs e)
        {
            var _typeElem = (UtilityLibrary.Tipi.ElementTypeEnum)(((MenuItem)sender).Tag);
            if (ResponseEvent != null)
            {
                ResponseEvent.Invoke(sender, UtilityLibrary.Tipi.ResponseTypeEnum.SpringRotationLog);
            }
        }
        #endregion

        #region geometryPoint restraint
        /// <summary>
        /// Point restraints get only a delete entry. When the model is locked, the parent item is
        /// still added without children, so the selection count stays visible.
        /// </summary>
        private void MenuContestualeGeometryPointRestraint(ref ContextMenu context)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPointRestraints.Count;
            if (count > 0)
            {
                var itemXML1 = new MenuItem();
                if (count > 1) { itemXML1.Header = "_GeometryPointRestraint (" + count + " objects selected)"; }
                else { itemXML1.Header = "_GeometryPointRestraint (" + count + " object selected)"; }

                if (!model.IsLocked)
                {
                    var itemXML2 = new MenuItem();
                    itemXML2.Header = "_Delete selected objects";
                    itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.GeometryPointRestraint;
                    itemXML2.Click += CancellaElementiSelezionatiItem_Click;
                    itemXML1.Items.Add(itemXML2); itemXML2 = null;
                }
                context.Items.Add(itemXML1);
            }
        }
        #endregion

        #region restraint
        /// <summary>
        /// Same shape as the line-restraint menu: delete when unlocked, and reactions routed to the
        /// spring-rotation response when locked.
        /// </summary>
        private void MenuContestualeRestraint(ref ContextMenu context)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.Restraints.Count;
            if (count > 0)
            {
                var itemXML1 = new MenuItem();
                if (count > 1) { itemXML1.Header = "_Restraint (" + count + " objects selected)"; }
                else { itemXML1.Header = "_Restraint (" + count + " object selected)"; }

                if (!model.IsLocked)
                {
                    var itemXML2 = new MenuItem();
                    itemXML2.Header = "_Delete selected objects";
                    itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.Restraint;
                    itemXML2.Click += CancellaElementiSelezionatiItem_Click;
                    itemXML1.Items.Add(itemXML2); itemXML2 = null;
                }
                else
                {
                    var itemXML2 = new MenuItem();
                    itemXML2.Header = "Show reactions";
                    itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.Restraint;
                    itemXML2.Click += ShowThrustResponseItem_Click;
                    itemXML1.Items.Add(itemXML2); itemXML2 = null;
                }
                context.Items.Add(itemXML1);
            }
        }
        #endregion

        #region surface restraint
        /// <summary>
        /// Surface restraints can only be deleted. The header has no underscore, so unlike most
        /// entries here it has no access key.
        /// </summary>
        private void MenuContestualeSurfaceRestraint(ref ContextMenu context)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.SurfaceRestraints.Count;
            if (count > 0)
            {
                var itemXML1 = new MenuItem();
                if (count > 1) { itemXML1.Header = "SurfaceRestraint (" + count + " objects selected)"; }
                else { itemXML1.Header = "SurfaceRestraint (" + count + " object selected)"; }

                if (!model.IsLocked)
                {
                    var itemXML2 = new MenuItem();
                    itemXML2.Header = "_Delete selected objects";
                    itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.SurfaceRestraint;
                    itemXML2.Click += CancellaElementiSelezionatiItem_Click;
                    itemXML1.Items.Add(itemXML2); itemXML2 = null;
                }
                context.Items.Add(itemXML1);
            }
        }
        #endregion

        #region truss
        /// <summary>
        /// Response entries need both a locked model and DefaultValues.SaveAllSpringStatus, while
        /// editing entries need an unlocked model, so at most one of the two groups appears.
        /// </summary>
        private void MenuContestualeTruss(ref ContextMenu context, List<TemplateBase> AreaLoads, List<TemplateBase> LineLoads, List<TemplateBase> PointLoads)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.Truss.Count;
            if (count > 0)
            {
                var itemXML1 = new MenuItem();
                if (count > 1) { itemXML1.Header = "_Truss (" + count + " objects selected)"; }
                else { itemXML1.Header = "_Truss (" + count + " object selected)"; }

                if (model.IsLocked && DefaultValues.SaveAllSpringStatus)
                {
                    var itemXML2 = new MenuItem();
                    itemXML2.Header = "_Truss response";
                    itemXML2.Click += TrussResponseMenuItem_Click;
                    itemXML1.Items.Add(itemXML2); itemXML2 = null;
                }

                if (!model.IsLocked)
                {
                    // The attachment window edits a single element, taken as the first of the
                    // selection, so the entry is offered only when exactly one truss is selected.
                    if (count == 1)
                    {
                        var itemXML2 = new MenuItem();
                        itemXML2.Header = "Define the attach of the selected object";
                        itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.Truss;
                        itemXML2.Click += AttachMenuItem_Click;
                        itemXML1.Items.Add(itemXML2); itemXML2 = null;
                    }

                    if (count > 0)
                    {
                        // Applying attachments to quads works on the whole selection, so this
                        // entry has no count limit.
                        var itemXML2 = new MenuItem();
                        itemXML2.Header = "Apply the attach of the selected objects to Quad elements";
                        itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.Truss;
                        itemXML2.Click += AttachInternalPointMenuItem_Click;
                        itemXML1.Items.Add(itemXML2); itemXML2 = null;
                    }

                    var itemXML3 = new MenuItem();
                    itemXML3.Header = "_Delete selected objects";
                    itemXML3.Tag = UtilityLibrary.Tipi.ElementTypeEnum.Truss;
                    itemXML3.Click += CancellaElementiSelezionatiItem_Click;
                    itemXML1.Items.Add(itemXML3); itemXML3 = null;
                }
                context.Items.Add(itemXML1);
            }
        }

        /// <summary>
        /// Carries no Tag, so the truss force response is raised as is; nothing happens without a
        /// ResponseEvent subscriber.
        /// </summary>
        private void TrussResponseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
            {//raise the event
                ResponseEvent.Invoke(sender, UtilityLibrary.Tipi.ResponseTypeEnum.TrussForce);
            }
        }
        #endregion

            #region frame
            /// <summary>
            /// Frames get the fullest menu. A locked model with saved spring status gets one entry
            /// per frame result, each Tag holding the ResponseTypeEnum to show. An unlocked model
            /// gets attachment, end-release and delete entries.
            /// </summary>
            private void MenuContestualeFrame(ref ContextMenu context, List<TemplateBase> LineLoads, List<TemplateBase> PointLoads)
            {
                int count = ModelManagement.ModelSelector.CollectionsDirectSelected.Frames.Count;
                if (count > 0)
                {
                    var itemXML1 = new MenuItem();
                    if (count > 1) { itemXML1.Header = "Frame (" + count + " objects selected)"; }
                    else { itemXML1.Header = "Frame (" + count + " object selected)"; }

                    if (model.IsLocked && DefaultValues.SaveAllSpringStatus)
                    {
                        // Chord rotations are listed only for the VelsaVel solver; the other
                        // response entries are solver-independent.
                        if (Software.Solver == SolverEnum.VelsaVel)
                        {
                            var itemXML3 = new MenuItem();
                            itemXML3.Header = "Show chord rotations";
                            itemXML3.Tag = ResponseTypeEnum.FrameChordRotation;
                            itemXML3.Click += FrameResponseMenuItem_Click;
                            itemXML1.Items.Add(itemXML3); itemXML3 = null;
                        }

                        // All result entries share FrameResponseMenuItem_Click, which forwards the
                        // Tag, so adding a result only needs a new item with its own
                        // ResponseTypeEnum Tag.
                        var itemXML2 = new MenuItem();
                        itemXML2.Header = "Axial force X-direction";
                        itemXML2.Tag = ResponseTypeEnum.FrameAxialForces;
                        itemXML2.Click += FrameResponseMenuItem_Click;
                        itemXML1.Items.Add(itemXML2); itemXML2 = null;

                        itemXML2 = new MenuItem();
                        itemXML2.Header = "M-Curvature Y-direction";
                        itemXML2.Tag = ResponseTypeEnum.FrameMy;
                        itemXML2.Click += FrameResponseMenuItem_Click;
                        itemXML1.Items.Add(itemXML2); itemXML2 = null;

                        itemXML2 = new MenuItem();
                        itemXML2.Header = "M-Curvature Z-direction";
                        itemXML2.Tag = ResponseTypeEnum.FrameMz;
                        itemXML2.Click += FrameResponseMenuItem_Click;
                        itemXML1.Items.Add(itemXML2); itemXML2 = null;

                        itemXML2 = new MenuItem();
                        itemXML2.Header = "Beta-Step Y-direction";
                        itemXML2.Tag = ResponseTypeEnum.FrameBetaY;
                        itemXML2.Click += FrameResponseMenuItem_Click;
                        itemXML1.Items.Add(itemXML2); itemXML2 = null;

                        itemXML2 = new MenuItem();
                        itemXML2.Header = "Beta-Step Z-direction";
                        itemXML2.Tag = ResponseTypeEnum.FrameBetaZ;
                        itemXML2.Click += FrameResponseMenuItem_Click;
                        itemXML1.Items.Add(itemXML2); itemXML2 = null;
                    }

                    if (!model.IsLocked)
                    {
                        // Offered for exactly one frame, for the same reason as for trusses: the
                        // attachment window takes the first selected element.
                        if (count == 1)
                        {
                            var itemXML2 = new MenuItem();
                            itemXML2.Header = "Define the attach of the selected object";
                            itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.Frame;
                            itemXML2.Click += AttachMenuItem_Click;
                            itemXML1.Items.Add(itemXML2); itemXML2 = null;
                        }

                        if (count > 0)
                        {
                            var itemXML2 = new MenuItem();
                            itemXML2.Header = "Apply the attach of the selected objects to Quad elements";
                            itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.Frame;
                            itemXML2.Click += AttachInternalPointMenuItem_Click;
                            itemXML1.Items.Add(itemXML2); itemXML2 = null;
                        }

                        var itemXML3 = new MenuItem();
                        itemXML3.Header = "Define end release of the selected objects";
                        itemXML3.Tag = UtilityLibrary.Tipi.ElementTypeEnum.Frame;
                        // End releases are edited in FrameEndReleaseWindow, which this entry opens
                        // without arguments.
                        itemXML3.Click += FrameEndReleaseMenuItem_Click;
                        itemXML1.Items.Add(itemXML3); itemXML3 = null;

                        itemXML3 = new MenuItem();
                        itemXML3.Header = "_Delete selected objects";
                        itemXML3.Tag = UtilityLibrary.Tipi.ElementTypeEnum.Frame;
                        itemXML3.Click += CancellaElementiSelezionatiItem_Click;
                        itemXML1.Items.Add(itemXML3); itemXML3 = null;
                    }
                    context.Items.Add(itemXML1);
                }
            }

            private void FrameResponseMenuItem_Click(object sender, RoutedEventArgs e)
            {
                // The cast holds only for items whose Tag is a ResponseTypeEnum, as the frame
                // result entries are.
                ResponseTypeEnum responseType = (ResponseTypeEnum)(((MenuItem)sender).Tag);
                if (ResponseEvent != null)
                {//raise the event
                    ResponseEvent.Invoke(sender, responseType);
                }
            }

            /// <summary>
            /// Opens the attachment editor for the first selected element of the type in the Tag,
            /// passing it the model collections and this control. Because the entry exists only
            /// when one element is selected, First() has an element to return. The window is kept
            /// in _DefineAttachmentWindow and shown modeless, and only when its ShowForm flag is
            /// set after construction.
            /// </summary>
            private void AttachMenuItem_Click(object sender, RoutedEventArgs e)
            {
                ElementTypeEnum _typeElem = (ElementTypeEnum)(((MenuItem)sender).Tag);
                _DefineAttachmentWindow = new DefineAttachmentWindow(model.Collections, ModelManagement.ModelSelector.CollectionsDirectSelected.GetCollection(_typeElem).elements.First(), this);
                if (_DefineAttachmentWindow.ShowForm)
                {
                    _DefineAttachmentWindow.ShowInTaskbar = false;
                    _DefineAttachmentWindow.Show();
                }
            }

            /// <summary>
            /// Links each node of the selected trusses or frames to the quad that contains it.
            /// Before that, only the first quad in the collection is checked: when its first two
            /// VInt points coincide, SetGeometry(null, true, false) is called on it. The loop ends
            /// after that single quad either way.
            /// </summary>
            private void AttachInternalPointMenuItem_Click(object sender, RoutedEventArgs e)
            {

                // For each node, every quad is tested with IsInternal. On a hit, each NodeC
                // connected to the node has its master list cleared and refilled with that quad
                // alone. Because of the Clear, a node inside several quads ends up mastered by the
                // last one visited, and a node inside none keeps its previous masters.
                void AssignAttach(ComputationalElement el)
                {
                    foreach (Node node in el.getNodes())
                    {
                        foreach (Quad quad in model.Collections.Quads.Values)
                        {
                            if (quad.IsInternal(node.Point))
                            {
                                foreach (int KeyNodeC in node.NodecConnected)
                                {
                                    NodeC nc = model.Collections.NodeC[KeyNodeC];
                                    nc.MasterElements.Clear();                                   
                                    nc.MasterElements.Add(new UtilityLibrary.KeyElementTypePair(quad.Key, quad.TypeElem));
                                }
                            }
                        }
                    }
                }

                ElementTypeEnum _typeElem = (ElementTypeEnum)(((MenuItem)sender).Tag);
                foreach (Quad quad in model.Collections.Quads.Values)
                {
                    // Length() of the difference is zero exactly when the two points are equal,
                    // and only then is the geometry rebuilt.
                    if ((quad.VInt[0, 0] - quad.VInt[0, 1]).Length() != 0)
                    {
                        break;
                    }
                    quad.SetGeometry(null, true,false);
                    break;
                }

                // Only the truss and frame Tags are acted on, and these are the only two menus in
                // this file that wire this handler.
                if(_typeElem == ElementTypeEnum.Truss)
                {
                    foreach (Truss truss in ModelManagement.ModelSelector.CollectionsDirectSelected.Truss.Collection.Values)
                    {
                        AssignAttach(truss);
                    }
                }

                if (_typeElem == ElementTypeEnum.Frame)
                {
                    foreach (Frame frame in ModelManagement.ModelSelector.CollectionsDirectSelected.Frames.Collection.Values)
                    {
                        AssignAttach(frame);
                    }
                }
            }
            /// <summary>
            /// The window gets no arguments and is shown modeless, so this handler returns at once.
            /// </summary>
            private void FrameEndReleaseMenuItem_Click(object sender, RoutedEventArgs e)
            {
                ElementTypeEnum _typeElem = (ElementTypeEnum)(((MenuItem)sender).Tag);
                new FrameEndReleaseWindow() { ShowInTaskbar = false }.Show();
            }

            /// <summary>
            /// Applies the line load template whose key is in the Tag to every selected frame, over
            /// its whole length from the point of NodeKey1 to the point of NodeKey2. The key is
            /// kept in _loadTemplateKeyTemp. After all frames are done, the view is coloured per
            /// load template and listeners are notified.
            /// </summary>
            private void AssegnaCaricoLineaSuFrameItem_Click(object sender, RoutedEventArgs e)
            {
                _loadTemplateKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);
                foreach (Frame frame in ModelManagement.ModelSelector.CollectionsDirectSelected.Frames.Collection.Values)
                {
                    Vector3 P1 = model.Collections.Nodes.Get(frame.NodeKey1).GetAs<Node>().Point;
                    Vector3 P2 = model.Collections.Nodes.Get(frame.NodeKey2).GetAs<Node>().Point;
                    SetLineLoadElement(frame, _loadTemplateKeyTemp, P1, P2);
                }
                ColorAs(ViewColorElementEnum.Colored_StructuralLoad_PerTemplate, true);
                NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
                updateProperty_RaiseEvent();
            }

            /// <summary>
            /// Works on the first selected frame only. If the Tag's key names an existing template,
            /// the control enters an interactive mode in which the load is placed later. Otherwise
            /// SetPointLoadElement is called at once with the key as given and a zero position.
            /// </summary>
            private void AssegnaCaricoConcentratoSuFrameItem_Click(object sender, RoutedEventArgs e)
            {
                _loadTemplateKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);
                // At least one frame must be selected, since First() on an empty collection
                // throws.
                Frame frame = ModelManagement.ModelSelector.CollectionsDirectSelected.Frames.Collection.First().Value.GetAs<Frame>();
                if (model.Collections.Templates.ContainsKey(_loadTemplateKeyTemp))
                {
                    // Deselecting everything and re-adding the frame leaves exactly that frame
                    // selected for DesignFramePointLoad. The temporary nodes are cleared and the
                    // extruded view is turned off before the mode change is announced.
                    ModelManagement.ModelSelector.DeSelect();
                    ModelManagement.ModelSelector.TryAddFrameByClick(frame);
                    ModelManagement.ModelDesigner.ClearTempNodes();
                    _modeOfUseCurrent = ModeOfUseEnum.DesignFramePointLoad;
                    ColorAs(ViewColorElementEnum.byPointLoad, true);
                    ModelManagement.ModelDrawer.SetViewExtruded(false);
                    NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);

                }
                else
                {
                    SetPointLoadElement(frame, _loadTemplateKeyTemp, Vector3.Zero);
                    ColorAs(ViewColorElementEnum.byPointLoad, true);
                    updateProperty_RaiseEvent();
                }

            }
            #endregion

            #region slab
            /// <summary>
            /// Slabs get child entries only when the model is unlocked: local-axis changes, an
            /// area-load submenu and delete. A locked model still gets the parent item, with no
            /// children.
            /// </summary>
            private void MenuContestualeSlab(ref ContextMenu context, List<TemplateBase> AreaLoad)
            {
                int count = ModelManagement.ModelSelector.CollectionsDirectSelected.Slabs.Count;
                if (count > 0)
                {
                    var itemXML1 = new MenuItem();
                    if (count > 1) { itemXML1.Header = "Slab (" + count + " objects selected)"; }
                    else { itemXML1.Header = "Slab (" + count + " object selected)"; }

                if (!model.IsLocked)
                {

                        var itemXML2 = new MenuItem();
                        itemXML2.Header = "Change direction X-Y-local-axis";
                        itemXML2.Click += ChangeLocalAxisSlabItem_Click;
                        itemXML1.Items.Add(itemXML2); itemXML2 = null;

                        itemXML2 = new MenuItem();
                        itemXML2.Header = "Invert direction Z-local-axis";
                        itemXML2.Click += InvertLocalAxisSlabItem_Click;
                        itemXML1.Items.Add(itemXML2); itemXML2 = null;

                        var itemXML3 = new MenuItem();
                        itemXML3.Header = "_Apply Area load";

                        bool isUnloaded = false;
                        bool isUnloadthere = false;
                        int firstKeyTemplate = -1;

                        // One submenu entry per area load template, with the template key as its
                        // Tag for AssegnaCaricoAreaSuSlabItem_Click.
                        foreach (TemplateBase item in AreaLoad)
                        {
                            itemXML2 = new MenuItem();
                            itemXML2.Header = "_" + item.Name;
                            itemXML2.Tag = item.Key;
                            itemXML2.Click += AssegnaCaricoAreaSuSlabItem_Click;
                            if (isUnloadthere)
                            {
                                if (item.Key == firstKeyTemplate)
                                {
                                    isUnloaded = true;
                                    itemXML2.FontWeight = FontWeights.Bold;
                                }
                            }

                            itemXML3.Items.Add(itemXML2);
                            itemXML2 = null;
                        }

                        // The unload entry goes to the same handler, with key 0 in place of a
                        // template key.
                        itemXML2 = new MenuItem();
                        itemXML2.Header = "_Unload elements";
                        itemXML2.Tag = 0;
                        if (!isUnloaded) itemXML2.FontWeight = FontWeights.Bold;
                        itemXML2.Click += AssegnaCaricoAreaSuSlabItem_Click;
                        itemXML3.Items.Add(itemXML2);
                        itemXML2 = null;

                        itemXML1.Items.Add(itemXML3);
                        itemXML2 = null;

                        itemXML2 = new MenuItem();
                        itemXML2.Header = "_Delete selected objects";
                        // The Tag carries the slab type so the shared delete handler removes the
                        // selected slabs.
                        itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.Slab;
                        itemXML2.Click += CancellaElementiSelezionatiItem_Click;
                        itemXML1.Items.Add(itemXML2); itemXML2 = null;
                    }
                context.Items.Add(itemXML1);
                }
            }

            /// <summary>
            /// Asks for the angle in a modal LocalAxisWindow. A null angolo leaves every slab
            /// unchanged and raises no events. Otherwise each selected slab is passed to
            /// SetLocalAxisElement with the angle as a float, and listeners are notified once
            /// afterwards.
            /// </summary>
            private void ChangeLocalAxisSlabItem_Click(object sender, RoutedEventArgs e)
            {
                LocalAxisWindow LocalAxisWindowTemp = new LocalAxisWindow();
                LocalAxisWindowTemp.ShowDialog();
                if (LocalAxisWindowTemp.angolo != null)
                {
                    foreach (Slab slab in ModelManagement.ModelSelector.CollectionsDirectSelected.Slabs.Collection.Values)
                    {
                        SetLocalAxisElement(slab, (float)LocalAxisWindowTemp.angolo);
                    }
                    NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
                    updateProperty_RaiseEvent();
                }
            }
            /// <summary>
            /// Negating E2 and E3 together keeps E3 equal to E1 × E2, so the system stays
            /// right-handed; the listeners are still notified afterwards.
            /// </summary>
            private void InvertLocalAxisSlabItem_Click(object sender, RoutedEventArgs e)
            {
                foreach (Slab slab in ModelManagement.ModelSelector.CollectionsDirectSelected.Slabs.Collection.Values)
                {
                    // E1 is not touched, so the local X direction stays while Y and Z flip.
                    slab.ReferenceSystemE2 *= -1;
                    slab.ReferenceSystemE3 *= -1;
                }
                NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
                updateProperty_RaiseEvent();
            }
            /// <summary>
            /// Measures the current angle of local axis E1 against the slab's first edge, the unit
            /// vector from the point of NodeKeys[0] to that of NodeKeys[1]. It maps that angle into
            /// 0 to 360 degrees by the signs of ck and xk, then rotates the reference system about
            /// Z by the difference to angoloNew. Example: a current 270 and a requested 30 give
            /// RotateZ(-240).
            /// </summary>
            private void SetLocalAxisElement(Slab el, float angoloNew)
            {
                Vector3 vectorProvv = -model.Collections.Nodes[el.NodeKeys[0]].GetAs<Node>().Point + model.Collections.Nodes[el.NodeKeys[1]].GetAs<Node>().Point;
                vectorProvv.Normalize();//normalizzo il primo vettore
                float angolo = 0;

                // sinTeta is minus the component of E1 × edge along E3, and ck scales it by the
                // cross product's length; xk is the dot product of E1 and the edge.
                Vector3 VersoZeta = Vector3.Cross(el.ReferenceSystemE1, vectorProvv);
                float sinTeta = -Vector3.Dot(VersoZeta, el.ReferenceSystemE3);//seno

                float ck = VersoZeta.Length() * sinTeta;
                float xk = Vector3.Dot(el.ReferenceSystemE1, vectorProvv);//coseno
                // Atand(ck/xk) covers only -90..90, so a zero cosine is handled as 90 or -90 by
                // the sign of the sine and the quadrant is fixed below.
                if (xk != 0)
                {
                    angolo = Operations.Atand(ck / xk);
                }
                else
                {
                    angolo = ck >= 0 ? 90 : -90;
                }

                // Quadrants: the second and third add 180 and the fourth adds 360, so the result
                // lies between 0 and 360. E1 along the edge gives ck = 0 and xk = 1, so 0. E1
                // opposite the edge gives xk = -1 and Atand(0) = 0, which becomes 180. xk = 0 with
                // ck < 0 gives -90, which falls to the last branch and becomes 270.
                if (ck >= 0 && xk >= 0)
                {
                }
                else
                {
                    if (ck >= 0 && xk < 0)
                    {
                        angolo = 180 + angolo;
                    }
                    else
                    {
                        if (ck < 0 && xk < 0)
                        {
                            angolo = 180 + angolo;
                        }
                        else
                        {
                            angolo = 360 + angolo;
                        }
                    }
                }

                el.ReferenceSystem.RotateZ(angoloNew - angolo);
            }
          
            /// <summary>
            /// Applies the Tag's area load template to each selected slab, asking first when a slab
            /// already has an area load. Yes applies it and keeps asking for later slabs. No stops
            /// the loop, leaving that slab and all later ones as they are. Cancel applies it and
            /// stops asking for the rest. Slabs handled before a No keep their new load, and the
            /// recolouring and events run in every case.
            /// </summary>
            private void AssegnaCaricoAreaSuSlabItem_Click(object sender, RoutedEventArgs e)
            {
                _loadTemplateKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);
                bool toCloseAll = false;
                foreach (Slab slab in ModelManagement.ModelSelector.CollectionsDirectSelected.Slabs.Collection.Values)
                {
                    if (!toCloseAll)
                    {
                        if (ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(model.Collections, slab).Count > 0)
                        {
                            MessageBoxResult result = MessageBoxWindow.Show($"The element {slab} is already subjected to an AreaLoad. Do you want to continue? Click on Cancel to ignore", Software.NameHiStrA, MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                            if (result == MessageBoxResult.No)
                            {
                                break;
                            }
                            else if (result == MessageBoxResult.Cancel)
                            {
                                toCloseAll = true;
                            }
                        }
                    }
                    // Reached for slabs with no area load, after Yes, and for every slab once
                    // Cancel has been chosen.
                    SetAreaLoadElement(slab, _loadTemplateKeyTemp);
                }
                ColorAs(ViewColorElementEnum.byAreaLoad, true);
                NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
                updateProperty_RaiseEvent();
            }
            #endregion

            #region opening
            /// <summary>
            /// Openings can only be deleted. A locked model gets the parent item without children.
            /// </summary>
            private void MenuContestualeOpening(ref ContextMenu context)
            {
                int count = ModelManagement.ModelSelector.CollectionsDirectSelected.Openings.Count;
                if (count > 0)
                {
                    var itemXML1 = new MenuItem();
                    if (count > 1) { itemXML1.Header = "_Opening (" + count + " objects selected)"; }
                    else { itemXML1.Header = "_Opening (" + count + " object selected)"; }

                    if (!model.IsLocked)
                    {
                        var itemXML2 = new MenuItem();
                        itemXML2.Header = "_Delete selected objects";
                        itemXML2.Tag = UtilityLibrary.Tipi.ElementTypeEnum.Opening;
                        itemXML2.Click += CancellaElementiSelezionatiItem_Click;
                        itemXML1.Items.Add(itemXML2); itemXML2 = null;
                    }
                context.Items.Add(itemXML1);
                }
            }

            #endregion
        }
    }
