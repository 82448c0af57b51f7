/*
 * Handles the design-mode and general right-click menus of the 3D model view and the actions their
 * items start. Two fields carry the interaction state: exit handlers copy the mode being left into
 * _modeOfUsePrevious, and the Repeat item of the general menu brings that mode back into
 * _modeOfUseCurrent. Several handlers end by raising NewModeOfUseChangeEvent once the mode fields
 * hold their new values. Points typed in the Cartesian or polar coordinate controls all go through
 * CoordPointControl, which either advances a stretch or asks ModelDesigner to add an element, and
 * then closes any menu held in _context. Group entries carry a template key in their Tag, or null
 * for a new group, and AddGroupObjectsItem_Click merges the directly selected elements into that
 * group without duplicates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using StdMath = System.Math;
using Microsoft.Xna.Framework;
using WinFormsGraphicsDevice;
using XNALibrary.UIDeviceControl;
using CommonIDEControls.CoordinatePoint;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using Objects;
using Objects.ComputationalElements;
using Objects.Object;
using Objects.Template;
using EventLoggerAndDebug;
using IDEcontrols.Edit;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for UserControlModel.xaml
    /// </summary>
    public partial class userControlModel : System.Windows.Controls.UserControl
    {
        #region methods
        /// <summary>
        /// Takes the group itself rather than a sender, and unlike the other visibility handlers in
        /// this file it calls Redraw itself after both group operations have run on the model
        /// collections.
        /// </summary>
        public void SetElementsInGroupAsVisibleItem_Click(GroupObjects gr)
        {
            GroupObjectOperations.SetElementGroupKey(gr, model.Collections);
            GroupObjectOperations.SetVisible(gr, model.Collections);
            Redraw();
        }

        private void ExitInCopyingModeItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ModelManagement.ModelSelector.DeSelect();
            // Leaving copy mode also empties the indirect selection and the designer nodes, so no
            // stale copy targets carry over; the previous mode is recorded as the copy's first step
            // for Repeat.
            ModelManagement.ModelSelector.CollectionsIndirectSelected.Clear();
            ModelManagement.ModelDesigner.Nodes.Clear();
            _modeOfUsePrevious = ModeOfUseEnum.CopyingSelectingObjectsByClick;
            _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
            // The change event is raised only after both mode fields have been set, so the new
            // current mode and the recorded copy step are already in place when it fires.
            NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
        }

        /// <summary>
        /// Unlike the copy exit above, this exit leaves the indirect selection and the designer
        /// nodes as they are and only clears the direct selection.
        /// </summary>
        private void ExitInStretchingModeItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ModelManagement.ModelSelector.DeSelect();
            // Leaving stretch mode records its first step as the previous mode so that Repeat
            // can restart it.
            _modeOfUsePrevious = ModeOfUseEnum.StretchingSelectingObjectsByClick;
            _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
            NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
        }

        /// <summary>
        /// Moves copy mode on to its base-point step without touching _modeOfUsePrevious, so Repeat
        /// still offers whatever mode was recorded before.
        /// </summary>
        private void ChangeModeOfUseInCopyingBasePointItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _modeOfUseCurrent = ModeOfUseEnum.CopyingSelectingBasePoint;
            NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
        }

        /// <summary>
        /// Builds a new context menu on each right click in a design mode and keeps it in _context,
        /// where CoordPointControl can later close it. _suspendEvents stays true while the items
        /// are built and the menu is opened. The area item sits in its own if, but its mode differs
        /// from every mode in the chain below, so at most one mode-specific item appears above Exit
        /// and Options.
        /// </summary>
        private void MainMenuContestualeInDesign(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _suspendEvents = true;
            _context = new ContextMenu();
            MenuItem menuItem;
            // Three or more designer nodes are needed before an area can be asked for; with two
            // nodes only Exit and Options are shown.
            if (_modeOfUseCurrent == ModeOfUseEnum.AreaMeasurement && ModelManagement.ModelDesigner.Nodes.Count > 2)
            {
                menuItem = new MenuItem();
                menuItem.Click += GetAreaValueItem_Click;
                menuItem.Header = "Get area measurement";
                _context.Items.Add(menuItem);
                menuItem = null;
            }

            if (_modeOfUseCurrent == ModeOfUseEnum.DesignSlab && ModelManagement.ModelDesigner.Nodes.Count > 2)
            {
                menuItem = new MenuItem();
                menuItem.Click += TryAddSlabDesignModeItem_Click;
                menuItem.Header = "Create slab element";
                _context.Items.Add(menuItem);
                menuItem = null;
            }
            else if (_modeOfUseCurrent == ModeOfUseEnum.DesignSteelBar && 
                ModelManagement.ModelDesigner.Nodes.Count > 3 &&
                ModelManagement.ModelDesigner.Nodes.Count %2 ==0)
            {
                menuItem = new MenuItem();
                menuItem.Click += TryAddSteelBarDesignModeItem_Click;
                menuItem.Header = "Create SteelBar element";
                _context.Items.Add(menuItem);
                menuItem = null;
            }
            else if (_modeOfUseCurrent == ModeOfUseEnum.BuildingSolids && ModelManagement.ModelDesigner.Nodes.Count == 3)
            {
                menuItem = new MenuItem();
                menuItem.Click += TryAddVertexInQuadDesignModeItem_Click;
                menuItem.Header = "Create vertex element";
                _context.Items.Add(menuItem);
                menuItem = null;
            }
            else if (_modeOfUseCurrent == ModeOfUseEnum.DesignCylindricalSolid && ModelManagement.ModelDesigner.Nodes.Count > 2)
            {
                menuItem = new MenuItem();
                menuItem.Click += TryAddCylindricalSolidDesignModeItem_Click;
                menuItem.Header = "_Select top point";
                _context.Items.Add(menuItem);
                menuItem = null;
            }

            // Exit and Options are added in every design mode, after any mode-specific item.
            menuItem = new MenuItem();
            menuItem.Click += ExitInDesignModeItem_Click;
            menuItem.Header = "Exit";
            _context.Items.Add(menuItem);
            menuItem = null;

            menuItem = new MenuItem();
            menuItem.Click += OpzioniItem_Click;
            menuItem.Header = "_Options";
            _context.Items.Add(menuItem);


            // The menu opens straight away at the mouse; events are resumed only after it is open.
            _context.IsOpen = true;
            _suspendEvents = false;

        }

        /// <summary>
        /// Also called from TryAddVertexInQuadDesignModeItem_Click after a vertex has been added.
        /// The camera is read first because its view direction sets the current grid level once the
        /// temporary nodes and both selections have been cleared.
        /// </summary>
        private void ExitInDesignModeItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Camera c = controlloXNA.getCamera();
            ModelManagement.ModelDesigner.ClearTempNodes();
            ModelManagement.ModelDesigner.ElementSelected = null;
            ModelManagement.ModelSelector.DeSelect();
            // The current mode is stored as previous before it is switched to SelectingByClick, so the
            // "Repeat" entry in the static menu can bring it back.
            _modeOfUsePrevious = _modeOfUseCurrent;
            ModelManagement.ModelGridOperations.SetCurrentLevel(c.ViewDirection);
            _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
            NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
   
        }

        /// <summary>
        /// Passes true to SetModeOfUse, the same value the slab and steel bar handlers pass after a
        /// successful add.
        /// </summary>
        private void GetAreaValueItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetModeOfUse(true);
        }

        /// <summary>
        /// Checks the node count again at click time and, after the vertex is added, leaves through
        /// the Exit handler, which records BuildingSolids as the previous mode so Repeat can start
        /// another vertex.
        /// </summary>
        private void TryAddVertexInQuadDesignModeItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ModelManagement.ModelDesigner.Nodes.Count == 3)
            {
                ModelManagement.ModelDesigner.TryAddVertex(ref model.Collections);
                ExitInDesignModeItem_Click(sender, e);
            }
        }

        /// <summary>
        /// SetModeOfUse runs only when TryAddSlab reports success; on failure this handler changes
        /// neither the mode nor the designer nodes.
        /// </summary>
        private void TryAddSlabDesignModeItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ModelManagement.ModelDesigner.Nodes.Count > 2)
            {
                if (ModelManagement.ModelDesigner.TryAddSlab(ref model.Collections))
                {
                    SetModeOfUse(true);
                }
            }
        }

        /// <summary>
        /// This check accepts three or more nodes, while the menu only shows the item for an even
        /// count of four or more; the result of the add decides whether SetModeOfUse is called.
        /// </summary>
        private void TryAddSteelBarDesignModeItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ModelManagement.ModelDesigner.Nodes.Count > 2)
            {
                if (ModelManagement.ModelDesigner.TryAddSteelBarMeshLine(ref model.Collections, -1))
                {
                    SetModeOfUse(true);
                }
            }
        }

        /// <summary>
        /// Four nodes define the cross section. With four, the mode moves on to
        /// DesignCylindricalSolidEnding and the current design mode is kept as previous; with any
        /// other count the mode is unchanged and the user is told to enter four points.
        /// </summary>
        private void TryAddCylindricalSolidDesignModeItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ModelManagement.ModelDesigner.Nodes.Count == 4)
            {
                _modeOfUsePrevious = _modeOfUseCurrent;
                _modeOfUseCurrent = ModeOfUseEnum.DesignCylindricalSolidEnding;
                NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
            }
            else
            {
                MessageBoxWindow.Show("Unable to add solid because you have to input 4 distinct points in order to define the prism cross section. Please input 4 points.", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
            }
        }

        private void OpzioniItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The Cartesian and polar controls both deliver the point as a Vector3 in e.V and share
        /// CoordPointControl, so a typed point takes the same path whichever control produced it.
        /// </summary>
        private void CartesianCoordPointContol_PointCoord(object sender, PointCoordEventArgs e)
        {
            CoordPointControl(e.V);
        }

        private void PolarCoordPointContol_PointCoord(object sender, PointCoordEventArgs e)
        {
            CoordPointControl(e.V);
        }
        /// <summary>
        /// Routes a typed point by the current mode. In the two stretch steps a successful
        /// DoStretching moves the base-point step on to the end-point step and the end-point step
        /// back to SelectingByClick; a failed call keeps the step, so the next point retries it.
        /// These stretch steps do not raise NewModeOfUseChangeEvent here. Every other mode hands
        /// the point, view type and mode to ModelDesigner, and SetModeOfUse receives its success
        /// flag.
        /// </summary>
        public void CoordPointControl(Vector3 position)
        {
            // The camera is held in a local and passed by ref, so a callee that reassigns the ref
            // changes only this local, not the reference stored in controlloXNA.
            Camera c = controlloXNA.getCamera(); 
            
            switch (_modeOfUseCurrent)
            {
                case ModeOfUseEnum.StretchingSelectingBasePoint:
                    
                    if (ModelManagement.ModelStretching.DoStretching(ref c, ref model.Collections, _sessionDirPathAbsolute, _modeOfUseCurrent, position))
                    {
                        _modeOfUseCurrent = ModeOfUseEnum.StretchingSelectingEndPoint;
                    }
                    break;
                case ModeOfUseEnum.StretchingSelectingEndPoint:
                    if (ModelManagement.ModelStretching.DoStretching(ref c, ref model.Collections, _sessionDirPathAbsolute, _modeOfUseCurrent, position))
                    {
                        _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
                    }
                   break;
                 default:
                   bool done = ModelManagement.ModelDesigner.TryAddElementByCoordinate(ref c, ref model.Collections, _viewTypeCurrent, _modeOfUseCurrent, position, _sessionDirPathAbsolute);
                    SetModeOfUse(done);
                    break;
            }
            // Any open design menu is closed and dropped after the point is handled, whether or
            // not the step succeeded.
            if (_context != null)
            {
                _context.IsOpen = false;
                _context = null;
            }
        }

        /// <summary>
        /// Adds the general items to a menu the caller owns. View target needs exactly one selected
        /// element, and the selection items need at least one. Moving needs NumberOfElementsForMove
        /// to be exactly one. Move, delete and Repeat are left out while the model is locked. Show
        /// all, Invert visibility and Save as image are always present.
        /// </summary>
        private void MenuContestualeStatico(ref ContextMenu context, List<TemplateBase> GroupObjects)
        {
            MenuItem menuItem;

            if (ModelManagement.ModelSelector.CollectionsDirectSelected.NumberOfElements() == 1)
            {
                menuItem = new MenuItem();
                menuItem.Click += SetThisAsViewTargetItem_Click;
                menuItem.Header = "Set this element as view target";
                context.Items.Add(menuItem);
                menuItem = null;
            }


            menuItem = new MenuItem();
            menuItem.Click += SetAllAsVisibleItem_Click;
            menuItem.Header = "_Show all";
            context.Items.Add(menuItem);
            menuItem = null;

            menuItem = new MenuItem();
            menuItem.Click += SetInvertVisibilityItem_Click;
            menuItem.Header = "_Invert visibility";
            context.Items.Add(menuItem);
            menuItem = null;

            menuItem = new MenuItem();
            menuItem.Click += SaveAsImageItem_Click;
            menuItem.Header = "Save as image";
            context.Items.Add(menuItem);
            menuItem = null;

            if (ModelManagement.ModelSelector.CollectionsDirectSelected.NumberOfElements() > 0)
            {
                menuItem = new MenuItem();
                menuItem.Click += SetSelectedAsVisibleItem_Click;
                menuItem.Header = "_Show only selected elements";
                context.Items.Add(menuItem);
                menuItem = null;

                menuItem = new MenuItem();
                menuItem.Click += SetSelectedAsInVisibleItem_Click;
                menuItem.Header = "_Hide selected elements";
                context.Items.Add(menuItem);
                menuItem = null;
                
                menuItem = new MenuItem();
                menuItem.Click += DeselezionaItem_Click;
                menuItem.Header = "_Deselect";
                context.Items.Add(menuItem);
                menuItem = null;

                // A null group list leaves out the whole group submenu, while an empty list still
                // gives a submenu holding only "Add to new group".
                if (GroupObjects != null)
                {
                    menuItem = new MenuItem();

                    

                    menuItem.Header = "Add selected elements to group";
                    MenuItem child;
                    foreach (TemplateBase templb in GroupObjects)
                    {
                        child = new MenuItem();
                        child.Header = templb.Name;

                        // The template key stored in Tag is read back as an int by
                        // AddGroupObjectsItem_Click to find the existing group.
                        child.Tag = templb.Key;
                        child.Click += AddGroupObjectsItem_Click;

                        menuItem.Items.Add(child);
                        child = null;
                    }
                    child = new MenuItem();
                    child.Header = "Add to new group";
                    // A null Tag is how AddGroupObjectsItem_Click tells the new-group entry apart
                    // from the existing groups.
                    child.Tag = null;
                    child.Click += AddGroupObjectsItem_Click;

                    menuItem.Items.Add(child);
                    child = null;

                    context.Items.Add(menuItem);
                    menuItem = null;


                }
                if (!model.IsLocked)
                {
                    if (ModelManagement.ModelSelector.CollectionsDirectSelected.NumberOfElementsForMove() == 1)
                    {
                        menuItem = new MenuItem();
                        menuItem.Click += MoveElementiSelezionatiItem_Click;
                        menuItem.Header = "_Move selected objects";
                        context.Items.Add(menuItem);
                        menuItem = null;
                    }

                    menuItem = new MenuItem();
                    // The Tag is cast back to ElementTypeEnum by
                    // CancellaElementiSelezionatiItem_Click, so the delete item must keep an
                    // ElementTypeEnum here.
                    menuItem.Tag = ElementTypeEnum.All;
                    menuItem.Click += CancellaElementiSelezionatiItem_Click;
                    menuItem.Header = "_Delete all selected objects";
                    context.Items.Add(menuItem);
                    menuItem = null;
                }
            }
            if (!model.IsLocked)
            {
                // The Repeat item appears only when there is a previous mode that is neither
                // SelectingByClick nor Selection and whose text name is longer than one character, so a
                // mode with an empty or one-letter name offers no repeat.
                string strTemp = CustomConverter.ConvertModeOfUseToString(_modeOfUsePrevious);

                if (_modeOfUsePrevious != ModeOfUseEnum.SelectingByClick &&
                    _modeOfUsePrevious != ModeOfUseEnum.Selection &&
                    strTemp.Count() > 1)
                {
                    menuItem = new MenuItem();
                    menuItem.Click += ModeOfUsePreviousItem_Click;
                    menuItem.Header = "Repeat: " + strTemp;
                    context.Items.Add(menuItem);

                }
            }
        }

        /// <summary>
        /// Saves the current view as an image using the control's graphics device and camera.
        /// </summary>
        private void SaveAsImageItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            XNA.ImageOperations.Save(GetDevice(), GetCamera());
        }

        /// <summary>
        /// An existing group is found by the key in the clicked item's Tag; because of the as cast,
        /// a template of another type gives null and nothing is added. For a new group, the
        /// proposed name counts existing group templates plus one, so two groups give "Group3". If
        /// the dialog is closed without confirming, group stays null and the selection is not
        /// grouped.
        /// </summary>
        private void AddGroupObjectsItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GroupObjects group = null;
            if (((MenuItem)sender).Tag != null)
            {
                int gKey = System.Convert.ToInt32(((MenuItem)sender).Tag);
                group = model.Collections.Templates[gKey] as GroupObjects;
            }
            else
            {
                int Nt = model.Collections.Templates.Values.Where(x => x.PurposeType == PurposeTypeEnum.GroupObjects).Count() + 1;
                string newName = "Group" + Nt.ToString();

                AddGroupWindow dlg = new AddGroupWindow(newName);
                
                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    newName = dlg.NewName;
                    group = new GroupObjects();
                    group.Name = newName;

                    // A new key is one more than the largest template key, so keys {1,5,7} give 8.
                    // An empty template dictionary gives key 1.
                    group.Key = model.Collections.Templates.Keys.DefaultIfEmpty(0).Max() + 1;
                    group.Color = UtilityLibrary.CustomConverter.GetRandomColor();
                    group.PurposeType = PurposeTypeEnum.GroupObjects;
                    model.Collections.Templates.Add(group.Key, group);
                }
            }
            // Each selected collection is merged in turn; line references come from their
            // dictionary, every other kind from its elements list.
            if (group != null)
            {
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.LineReferences.Collection);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPointRestraints.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryLineRestraints.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Restraints.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Links.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPanels.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryFrames.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometrySlabs.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Quads.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Frames.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Slabs.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Interfaces.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Solids.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Archs.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.BarrelVaults.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.CloisterVaults.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.CrossVaults.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.SpecchioVaults.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.DomicalVaults.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Domes.elements);
                AddGroupObjects(ref group, ModelManagement.ModelSelector.CollectionsDirectSelected.Drums.elements);

            }
        }

        /// <summary>
        /// A pair is added only if no entry with the same key and element type is already in the
        /// group, so grouping the same selection twice adds nothing. Identity is the key together
        /// with the type: if (5, Node) is present, a frame with key 5 is still added.
        /// </summary>
        private void AddGroupObjects(ref GroupObjects g, Dictionary<int, LineReference> Collection)
        {
            foreach (LineReference el in Collection.Values)
            {
                if (g.ElementKeys.Where(x => x.Key == el.Key && x.Value == el.TypeElem).Count() == 0)
                {
                    g.ElementKeys.Add(new KeyElementTypePair(el.Key, el.TypeElem));
                }
            }
        }
        /// <summary>
        /// Same duplicate rule as the dictionary overload, applied to a sequence of elements; each
        /// check scans the whole ElementKeys list.
        /// </summary>
        private void AddGroupObjects(ref GroupObjects g, IEnumerable<Element> elements)
        {
            foreach (Element el in elements)
            {
                if (g.ElementKeys.Where(x => x.Key == el.Key && x.Value == el.TypeElem).Count() == 0)
                {
                    g.ElementKeys.Add(new KeyElementTypePair(el.Key, el.TypeElem));
                }
            }

        }

        /// <summary>
        /// Clears the designer's selection and temporary nodes, then restores the previous mode,
        /// mapping a few modes to the step they should restart from. Copying restarts at the
        /// base-point step, and CreateSpring becomes CreateNatSpring. Reinforcement-type modes
        /// switch to the ZX view, slab and solid modes to the XY view, and any other mode keeps the
        /// current view type. _modeOfUsePrevious is left unchanged, so Repeat can be used again.
        /// </summary>
        private void ModeOfUsePreviousItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ModelManagement.ModelDesigner.ElementSelected = null;
            ModelManagement.ModelDesigner.ElementsSelected.Clear();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = _modeOfUsePrevious;
            switch (_modeOfUseCurrent)
            {
                case ModeOfUseEnum.CopyingSelectingObjectsByClick:
                    _modeOfUseCurrent = ModeOfUseEnum.CopyingSelectingBasePoint;
                    break;
                    case ModeOfUseEnum.CreateSpring:
                    _modeOfUseCurrent = ModeOfUseEnum.CreateNatSpring;
                    break;
                case ModeOfUseEnum.CreateLsx:
                case ModeOfUseEnum.CreateMurfor:
                case ModeOfUseEnum.CreateMurfirWithCap:
                case ModeOfUseEnum.CreateMurf3M:
                case ModeOfUseEnum.CreateMurf2Cap3M:
                case ModeOfUseEnum.CreateMurf3CapSx:
                case ModeOfUseEnum.CreateMurf3Cap3M:
                case ModeOfUseEnum.CreateMurf2CapSx3M:
                case ModeOfUseEnum.CreateAngSx:
                case ModeOfUseEnum.CreateAngDx:
                case ModeOfUseEnum.CreateAngVert:
                case ModeOfUseEnum.CreateAngRaf:
                case ModeOfUseEnum.CreateCatena:
                case ModeOfUseEnum.CreateMurfirWithoutCap:
                case ModeOfUseEnum.CreateMurWithRafMetal:
                case ModeOfUseEnum.CreateReinfChiodiatura:
                case ModeOfUseEnum.CreateReinfCuciScuci:
                case ModeOfUseEnum.CreateWallReinfSteelChiodiatura:
                case ModeOfUseEnum.CreateWallReinfSteleBarsInj:
                case ModeOfUseEnum.CreateWallReinfSteelWire2ChiodFiber:
                case ModeOfUseEnum.CreateIntonacoCeramico:
                case ModeOfUseEnum.CreatePolyComposito:
                    _viewTypeCurrent = ViewTypeEnum.ZXView;
                    break;
                case ModeOfUseEnum.CreateMurQuad:
                case ModeOfUseEnum.CreateSlabPlate:
                case ModeOfUseEnum.CreateForometryAndDimensionOfSlab:
                case ModeOfUseEnum.BuildingSolids:
                case ModeOfUseEnum.CreateSteelBarMeshLine:
                case ModeOfUseEnum.CreateConcreteSleeping:
                case ModeOfUseEnum.CreateSolidBuildDuplicate1:
                case ModeOfUseEnum.CreateSolidBuildDuplicate2:
                case ModeOfUseEnum.CreateSolidBuildDuplicate3:
                case ModeOfUseEnum.CreateSolidDecDuplicate1:
                case ModeOfUseEnum.CreateSolidDecDuplicate2:
                case ModeOfUseEnum.CreateSolidDecDuplicate3:
                    _viewTypeCurrent = ViewTypeEnum.XYView;
                    break;
            }
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
        }

        /// <summary>
        /// Clears the selection and raises the change event without changing either mode field.
        /// </summary>
        private void DeselezionaItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ModelManagement.ModelSelector.DeSelect();
            NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
            return;
        }

        /// <summary>
        /// Points the camera at the single selected object. An element's own GetG is used only when
        /// its runtime type declares that method itself and the result is not the origin. Otherwise
        /// the target is the average of the element's node positions, and with no node keys the
        /// camera is not moved. A line reference is targeted through its GetG directly.
        /// </summary>
        public void SetThisAsViewTargetItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ModelManagement.ModelSelector.CollectionsDirectSelected.NumberOfElements() == 1)
            {
                BaseObject thisObj = ModelManagement.ModelSelector.FirstElementSelected();
                if (thisObj is Element)
                {
                    bool done = false;
                    Microsoft.Xna.Framework.Vector3 centerpointToFocusOn = new Microsoft.Xna.Framework.Vector3();
                    // Reflection compares the class that declares GetG with the object's runtime
                    // type, so a GetG that is only inherited is ignored and the node average is
                    // used.
                    if (thisObj.GetType().GetMethod("GetG").DeclaringType == thisObj.GetType())
                    {
                        centerpointToFocusOn = thisObj.GetG();
                        // Subtracting Zero changes nothing, so this tests whether the point is
                        // anywhere other than the origin; an element centred exactly at the origin
                        // falls through to the node average.
                        if ((centerpointToFocusOn - Microsoft.Xna.Framework.Vector3.Zero).Length() != 0)
                        {
                            done = true;
                        }
                    }

                    if (!done)
                    {
                        centerpointToFocusOn = new Microsoft.Xna.Framework.Vector3();
                        int[] keys = (thisObj as Element).GetNodeKeysList();
                        if (keys != null)
                        {
                            if (keys.Length > 0)
                            {
                                foreach (int key in keys)
                                {
                                    centerpointToFocusOn = centerpointToFocusOn + model.Collections.Nodes.Get(key).GetG();
                                }
                                // Dividing the summed positions by the node count gives their
                                // mean: nodes at (0,0,0) and (2,4,0) give a target of (1,2,0).
                                centerpointToFocusOn = centerpointToFocusOn / keys.Length;
                                done = true;
                            }
                        }
                    }

                    if (done == true)
                    {
                        controlloXNA.getCamera().CameraTarget = centerpointToFocusOn;
                    }
                }
                else if (thisObj is LineReference)
                {
                    
                    LineReference thisObjL = thisObj as LineReference;                    
                    controlloXNA.getCamera().CameraTarget = thisObjL.GetG();
                }
            }
        }

        /// <summary>
        /// This and the three visibility handlers below pass the whole model collections to
        /// ModelSelector and call neither Redraw nor NewModeOfUseChangeEvent themselves.
        /// </summary>
        public void SetAllAsVisibleItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ModelManagement.ModelSelector.SetAllAsVisible(model.Collections);
        }

        public void SetSelectedAsVisibleItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ModelManagement.ModelSelector.SetSelectedAsVisible(model.Collections);
        }

        public void SetSelectedAsInVisibleItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ModelManagement.ModelSelector.SetSelectedAsInVisible(model.Collections);
        }

        public void SetInvertVisibilityItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ModelManagement.ModelSelector.SetInvertVisibility(model.Collections);
        }


        /// <summary>
        /// Deletes only after the user answers Yes. The element type comes from the Tag of the
        /// clicked item, which the general menu sets to All, and the change event is raised only
        /// after the deletion.
        /// </summary>
        private void CancellaElementiSelezionatiItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MessageBoxResult results = MessageBoxWindow.Show("Do you want to delete selected objects?", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK);
            if (results == MessageBoxResult.Yes)
            {
                ElementTypeEnum type = (ElementTypeEnum)((MenuItem)sender).Tag;
                ModelSelector.Delete(model.Collections, _viewTypeCurrent, type, true, false);
                NewModeOfUseChangeEvent(ResponseTypeEnum.Ok);
            }
        }
        #endregion methods
    }

}
