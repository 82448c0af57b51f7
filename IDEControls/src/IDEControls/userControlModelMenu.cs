/*
 * Builds the right-click context menu sections for selected quads, constraints, geometry fibers
 * and fibers, and handles the quad and constraint menu clicks. Each builder reads the current
 * direct selection from ModelSelector and adds a submenu to the shared ContextMenu. Whether the
 * model is locked decides which items appear: response and displacement items when locked, load,
 * unload and delete items when not. Load items carry a template key in Tag, which the click
 * handlers read back with Convert.ToInt32. The handlers then change loads or constraints on the
 * selected elements, recolor the view and raise the property-update or mode-change events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModelLibrary;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Controls;
using EventLoggerAndDebug;
using ModelManagement;
using ModelManagement.Load;
using UtilityLibrary;
using XNALibrary;
using Objects.Template;
using Xceed.Wpf;
using ZedGraph;
using IDEcontrols.Edit;
using IDEcontrols.Load;
using Objects;
using ResourcesManager;
using UtilityLibrary.Tipi;
using Tipi = UtilityLibrary.Tipi;
using Objects.Loads;
using XNALibrary.UIDeviceControl;
using AnimatedGif;
using WpfStyle;

namespace IDEcontrols
{
    public partial class userControlModel : UserControl
    {
        #region "Quad"

        /// <summary>
        /// Adds a quad submenu only when at least one quad is directly selected. Each of the four
        /// template lists becomes an "Apply … load" submenu with one entry per template and a final
        /// unload entry.
        /// </summary>
        private void MenuContestualeQuad(ref ContextMenu context, List<TemplateBase> VaultLoads, List<TemplateBase> AreaLoads, List<TemplateBase> LineLoads, List<TemplateBase> PointLoads)
        {
            // The count drives both the early return and the singular or plural header, so "_Quad
            // (1 object selected)" versus "_Quad (3 objects selected)".
            var NElements = ModelSelector.CollectionsDirectSelected.Quads.Count;
            if (NElements <= 0) return;
            var menuQuad = new MenuItem();


            if (NElements > 1)
                menuQuad.Header = "_Quad (" + NElements + " objects selected)";
            else
                menuQuad.Header = "_Quad (" + NElements + " object selected)";

            // A locked model only offers response views. The load and delete entries below are
            // built only in the unlocked branch, so the two branches never both run.
            if (model.IsLocked)
            {
                // The displacements entry appears only while a debugger is attached, so a normal
                // run of a locked model shows just the diagonal link response.
                if (Debugger.IsAttached)
                {
                    var mDisplacements = new MenuItem();
                    mDisplacements.Header = "_Displacements";
                    mDisplacements.Click += QuadDisplacementsMenuItem_Click;
                    menuQuad.Items.Add(mDisplacements);
                }

                var mDiagResponse = new MenuItem();
                mDiagResponse.Header = "_Diagonal link response";
                mDiagResponse.Click += QuadDiagResponseMenuItem_Click;
                menuQuad.Items.Add(mDiagResponse);
            }

            // Each load submenu below follows the same pattern: a fresh submenu, a fresh unload
            // item and reset marker variables, then one item per template.
            if (!model.IsLocked)
            {
                var mLoadSubmenu = new MenuItem();
                mLoadSubmenu.Header = "_Apply vault load";

                var mUnloadItem = new MenuItem();
                var loadSelected = false;
                var firstItem = false;
                // The same three marker variables are reset before each template list, so a bold
                // mark from one load type cannot carry into the next submenu.
                var KeyFirstItemFlat = -1;

                foreach (var item in VaultLoads)
                {
                    var mItem = new MenuItem();
                    // The leading underscore makes WPF treat the name's first character as the
                    // item's access key.
                    mItem.Header = "_" + item.Name;
                    // The template key stored in Tag is what the click handler converts back to an
                    // int to pick the load.
                    mItem.Tag = item.Key;
                    mItem.Click += AssegnaVaultLoadSuQuadItem_Click;

                    // A template item is bolded only when the marker is set and its key matches
                    // the stored key; any match also keeps the unload item from being bolded.
                    if (firstItem && item.Key == KeyFirstItemFlat)
                    {
                        loadSelected = true;
                        mItem.FontWeight = FontWeights.Bold;
                    }

                    mLoadSubmenu.Items.Add(mItem);
                }

                mUnloadItem.Header = "_Unload elements";
                // Tag 0 marks the unload entry. The area, line and point handlers read it as the
                // "no load" key.
                mUnloadItem.Tag = 0;
                if (!loadSelected) mUnloadItem.FontWeight = FontWeights.Bold;
                // Unlike the other load types, the vault unload entry has its own handler, which
                // removes vault loads without opening the height dialog.
                mUnloadItem.Click += AssegnaNessunVaultLoadSuQuadItem_Click;
                mLoadSubmenu.Items.Add(mUnloadItem);

                menuQuad.Items.Add(mLoadSubmenu);

                mLoadSubmenu = new MenuItem();
                mLoadSubmenu.Header = "_Apply area load";

                mUnloadItem = new MenuItem();
                loadSelected = false;
                firstItem = false;
                KeyFirstItemFlat = -1;

                foreach (var item in AreaLoads)
                {
                    var mItem = new MenuItem();
                    mItem.Header = "_" + item.Name;
                    mItem.Tag = item.Key;
                    mItem.Click += AssegnaCaricoAreaSuQuadItem_Click;

                    if (firstItem && item.Key == KeyFirstItemFlat)
                    {
                        loadSelected = true;
                        mItem.FontWeight = FontWeights.Bold;
                    }

                    mLoadSubmenu.Items.Add(mItem);
                }

                mUnloadItem.Header = "_Unload elements";
                mUnloadItem.Tag = 0;
                if (!loadSelected) mUnloadItem.FontWeight = FontWeights.Bold;
                // The area unload entry shares the apply handler. Its Tag of 0 makes that handler
                // skip the overwrite prompt.
                mUnloadItem.Click += AssegnaCaricoAreaSuQuadItem_Click;
                mLoadSubmenu.Items.Add(mUnloadItem);

                menuQuad.Items.Add(mLoadSubmenu);

                mLoadSubmenu = new MenuItem();
                mLoadSubmenu.Header = "_Apply line load";

                mUnloadItem = new MenuItem();
                loadSelected = false;
                firstItem = false;
                KeyFirstItemFlat = -1;

                foreach (var item in LineLoads)
                {
                    var mItem = new MenuItem();
                    mItem.Header = "_" + item.Name;
                    mItem.Tag = item.Key;
                    mItem.Click += AssegnaCaricoLineaSuQuadItem_Click;

                    if (firstItem && item.Key == KeyFirstItemFlat)
                    {
                        loadSelected = true;
                        mItem.FontWeight = FontWeights.Bold;
                    }

                    mLoadSubmenu.Items.Add(mItem);
                }

                mUnloadItem.Header = "_Unload elements";
                mUnloadItem.Tag = 0;
                if (!loadSelected) mUnloadItem.FontWeight = FontWeights.Bold;
                // The line unload entry reaches the delete branch of the line handler because its
                // key 0 is not greater than zero.
                mUnloadItem.Click += AssegnaCaricoLineaSuQuadItem_Click;
                mLoadSubmenu.Items.Add(mUnloadItem);

                menuQuad.Items.Add(mLoadSubmenu);

                mLoadSubmenu = new MenuItem();
                mLoadSubmenu.Header = "_Apply point load";

                mUnloadItem = new MenuItem();
                loadSelected = false;
                firstItem = false;
                KeyFirstItemFlat = -1;

                // Point-load items share one handler, which starts placement for a key that exists
                // among the templates and removes loads for any other key.
                foreach (var item in PointLoads)
                {
                    var mItem = new MenuItem();
                    mItem.Header = "_" + item.Name;
                    mItem.Tag = item.Key;
                    mItem.Click += AssegnaCaricoConcentratoSuQuadItem_Click;

                    if (firstItem && item.Key == KeyFirstItemFlat)
                    {
                        loadSelected = true;
                        mItem.FontWeight = FontWeights.Bold;
                    }


                    mLoadSubmenu.Items.Add(mItem);
                }

                mUnloadItem.Header = "_Unload elements";
                mUnloadItem.Tag = 0;
                if (!loadSelected) mUnloadItem.FontWeight = FontWeights.Bold;
                // The point unload entry relies on key 0 not being a template key. Otherwise the
                // shared handler would treat it as a placement request.
                mUnloadItem.Click += AssegnaCaricoConcentratoSuQuadItem_Click;
                mLoadSubmenu.Items.Add(mUnloadItem);

                menuQuad.Items.Add(mLoadSubmenu);

                var mCancel = new MenuItem();
                mCancel.Header = "_Delete selected objects";
                // The element type in Tag tells the shared delete handler which selected
                // collection to remove.
                mCancel.Tag = Tipi.ElementTypeEnum.Quad;
                mCancel.Click += CancellaElementiSelezionatiItem_Click;
                menuQuad.Items.Add(mCancel);
            }

            // The quad submenu is added even when locked and not under a debugger, where it holds
            // only the diagonal link response.
            context.Items.Add(menuQuad);
        }


        /// <summary>
        /// Applies a vault load to every selected quad after the user confirms a top height in a
        /// dialog.
        /// </summary>
        private void AssegnaVaultLoadSuQuadItem_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the template key set when the menu was built.
            var ID = Convert.ToInt32(((MenuItem)sender).Tag);

            // CheckIfLoadIsAlreadyApplied gets all selected quads as Element, the key and the load
            // kind name. A true result abandons the whole action before any dialog opens.
            if (CheckIfLoadIsAlreadyApplied(ModelSelector.CollectionsDirectSelected.Quads.Collection.Values.Select(o => (Element)o), ID, "VaultLoad")) return;

            var SetVaultLoadHeightWindow = new IDEcontrols.Load.WindowSetHeightVaultLoad(true);
            // ShowDialog returns null or false when the dialog is dismissed without confirmation,
            // and then no quad is changed.
            if (SetVaultLoadHeightWindow.ShowDialog() != true) return;

            // Once the height is confirmed, every existing vault load is removed, so each quad
            // ends up with only the newly chosen one.
            AssegnaNessunVaultLoadSuQuadItem_Click(sender, e);
            //qui devo trovare il valore minimo della z del quad
            //se isrelative= true devo sommare questo valore alla quota impostata, altrimenti la assegno come tale
            var minHeight = ModelSelector.CollectionsDirectSelected.Quads.Collection.Values.Min(q => q.getNodes().Min(o => o.Z));
            // The minimum height is taken once over every node of every selected quad, so all
            // quads share the same base height.
            foreach (var item in ModelSelector.CollectionsDirectSelected.Quads.Collection.Values)
            {
                // Example: selected quads with node Z values 2.0, 2.5 and 3.5 give minHeight 2.0.
                // An entered height of 1.0 then becomes 3.0 when relative and stays 1.0 when
                // absolute.
                item.HeightTopVaultLoad = SetVaultLoadHeightWindow.IsRelative ? (SetVaultLoadHeightWindow.unitsControlHeight.Value + minHeight) : (SetVaultLoadHeightWindow.unitsControlHeight.Value);
                // The height is stored on the quad before SetVaultLoadElement attaches the load
                // for the chosen key.
                SetVaultLoadElement(item, ID);
            }
            // The view switches to vault-load coloring, and then listeners are told that
            // properties changed.
            ColorAs(ViewColorElementEnum.VaultLoad);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Removes every vault load from each selected quad. It is also called by the apply handler
        /// to clear old loads before the new one is set.
        /// </summary>
        private void AssegnaNessunVaultLoadSuQuadItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (var q in ModelSelector.CollectionsDirectSelected.Quads.Collection.Values)
                LoadElementOperations.DeleteAllVaultLoads(model.Collections, q);
            ColorAs(ViewColorElementEnum.VaultLoad);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Asks the user to point at a face of the selected quad and forwards a face-stress
        /// response request for that face.
        /// </summary>
        private void QuadTensorResponseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ModelSelector.CollectionsDirectSelected.Quads.Count > 0)
            {
                int FaceID;
                float? distance = null;
                Camera camera = ModelDrawer.Camera;
                // The face under the current pointer is looked up with the current camera in 3D
                // selection mode. The distance output is not used here.
                ModelOperations.FindFaceOfElementSelectable(ref model.Collections, ref camera, ModeOfUseEnum.Selection, ViewTypeEnum.D3, out distance, out FaceID);
                // FaceID is -1 when no selectable face is found, so the user is told to
                // right-click on a face and nothing is raised.
                if (FaceID == -1)
                {
                    MessageBoxWindow.Show("Please click right button on a face of this element", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                ((MenuItem)sender).Tag = FaceID;
                if (ResponseEvent != null)
                    ResponseEvent(sender, ResponseTypeEnum.ElementFaceStress);                
            }
        }

        /// <summary>
        /// Raises a quad-stress response request. With no subscriber to ResponseEvent the click
        /// does nothing.
        /// </summary>
        private void QuadDiagResponseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
                ResponseEvent(sender, ResponseTypeEnum.QuadStress);
        }
        /// <summary>
        /// Opens a non-modal state window for the first selected quad after reducing the selection
        /// to that quad.
        /// </summary>
        private void QuadDisplacementsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var el = ModelSelector.CollectionsDirectSelected.Quads.Collection.First().Value.GetAs<Quad>();
            // The whole selection is cleared and the quad's own flag is reset before it is passed
            // to the selector's click path, so it is re-selected through TryAddQuadByClick.
            ModelSelector.DeSelect();
            el.Selected = false;
            ModelSelector.TryAddQuadByClick(el);
            var infoWindow = new InfoQuadStateWindow();
            // The window is initialised with the model collections by reference and the chosen
            // quad before it is shown.
            infoWindow.Init(ref model.Collections, el);
            infoWindow.Show();
        }
        /// <summary>
        /// Assigns the area-load template from the clicked item's Tag to each selected quad, asking
        /// before replacing an existing area load.
        /// </summary>
        private void AssegnaCaricoAreaSuQuadItem_Click(object sender, RoutedEventArgs e)
        {
            var ID = Convert.ToInt32(((MenuItem)sender).Tag);

            // Key 0 comes from the unload entry, and in that case no quad is asked about.
            var DontAsk = ID == 0;

            foreach (var q in ModelSelector.CollectionsDirectSelected.Quads.Collection.Values)
            {
                if (!DontAsk)
                {
                    if (LoadElementOperations.GetAreaLoadElements(model.Collections, q).Count > 0)
                    {
                        // The prompt appears only for quads that already carry at least one area
                        // load.
                        var result = MessageBoxWindow.Show(String.Format("The element {0} is already subjected to an AreaLoad. Do you want to continue? Click on Cancel to ignore", q), Software.NameHiStrA, MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                        // No stops the loop at this quad. Quads handled earlier keep their new
                        // load, this and later quads stay as they were, and the recolor and events
                        // below still run.
                        if (result == MessageBoxResult.No) break;
                        // Cancel turns off further prompts, and this quad and all later ones are
                        // then set without asking. Yes just continues with this quad.
                        if (result == MessageBoxResult.Cancel) DontAsk = true;
                    }
                }

                // The key goes straight to SetAreaLoadElement, including 0 from the unload entry.
                SetAreaLoadElement(q, ID);
            }
            ColorAs(ViewColorElementEnum.byAreaLoad);
            // The mode-change event carries NothingToStore, so listeners are notified without
            // storing a response.
            NewModeOfUseChangeEvent(ResponseTypeEnum.NothingToStore);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// A positive key starts interactive placement of a line load. Zero or a negative key
        /// removes line loads from every selected quad.
        /// </summary>
        private void AssegnaCaricoLineaSuQuadItem_Click(object sender, RoutedEventArgs e)
        {
            // The key is kept in a field because placement finishes later, in the mode set below,
            // and reads it back from there.
            _loadTemplateKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);
            // First() needs at least one selected quad, which the quad menu builder checked when
            // the menu was built.
            var q = ModelSelector.CollectionsDirectSelected.Quads.Collection.First().Value.GetAs<Quad>();

            if (_loadTemplateKeyTemp > 0)
            {
                // Temporary design nodes are cleared so placement starts with no points picked.
                ModelDesigner.ClearTempNodes();
                // The control now waits for the line load's first point. The model isn't changed
                // and no property-update event is raised until placement finishes.
                _modeOfUseCurrent = ModeOfUseEnum.DesignQuadLineLoadFirstPoint;
                ColorAs(ViewColorElementEnum.byLineLoad);
                NewModeOfUseChangeEvent(ResponseTypeEnum.NothingToStore);
            }
            else            //elimino il caricolinea dal quadrilatero
            {
                foreach (var q1 in ModelSelector.CollectionsDirectSelected.Quads.Collection.Values)
                    LoadElementOperations.DeleteAllLineLoads(model.Collections, q1);

                ColorAs(ViewColorElementEnum.byLineLoad);
                NewModeOfUseChangeEvent(ResponseTypeEnum.NothingToStore);
                updateProperty_RaiseEvent();
            }
        }

        /// <summary>
        /// A key found among the templates starts interactive point-load placement on the first
        /// selected quad. Any other key removes point loads from all selected quads.
        /// </summary>
        private void AssegnaCaricoConcentratoSuQuadItem_Click(object sender, RoutedEventArgs e)
        {
            this._loadTemplateKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);
            var q = ModelSelector.CollectionsDirectSelected.Quads.Collection.First().Value.GetAs<Quad>();

            // The branch depends on whether a template with this key exists, not on the key being
            // positive as in the line-load handler.
            if (model.Collections.Templates.ContainsKey(_loadTemplateKeyTemp))
            {
                // Only the first selected quad stays selected, so the point placement that follows
                // works on that one quad.
                ModelSelector.DeSelect();
                ModelSelector.TryAddQuadByClick(q);

                ModelDesigner.ClearTempNodes();
                // The control now waits for the first point of the point load. Like the line-load
                // case, no property update is raised yet.
                this._modeOfUseCurrent = ModeOfUseEnum.DesignQuadPointLoadFirstPoint;
                ColorAs(ViewColorElementEnum.byPointLoad);
                NewModeOfUseChangeEvent(ResponseTypeEnum.NothingToStore);
            }
            else            //elimino il caricoconcentrato dal quadrilatero
            {
                // Every selected quad loses its point loads.
                foreach (var q1 in ModelSelector.CollectionsDirectSelected.Quads.Collection.Values)
                    LoadElementOperations.DeleteAllPointLoads(model.Collections, q1.GetAs<Quad>());
                ColorAs(ViewColorElementEnum.byPointLoad);
                updateProperty_RaiseEvent();
            }


        }
        #endregion

        #region "Constraint"

        /// <summary>
        /// Adds the internal constraint submenu for an unlocked model when quads, vertices, solids
        /// or fibers are selected in any mix.
        /// </summary>
        private void MenuContestualeConstraint(ref ContextMenu context)
        {
            if (!model.IsLocked)
            {
                // The four selection counts are summed. For example, two quads and one vertex give
                // "Internal constraint (3 objects selected)".
                var NElements = ModelSelector.CollectionsDirectSelected.Quads.Count;

                NElements += ModelSelector.CollectionsDirectSelected.Vertices.Count;

                NElements += ModelSelector.CollectionsDirectSelected.Solids.Count;

                NElements += ModelSelector.CollectionsDirectSelected.Fibers.Count;

                // Nothing is added when the sum is zero or the model is locked.
                if (NElements > 0)
                {
                    MenuItem menuConstraint = new MenuItem();

                    if (NElements > 1)
                        menuConstraint.Header = "Internal constraint (" + NElements + " objects selected)";
                    else
                        menuConstraint.Header = "Internal constraint (" + NElements + " object selected)";

                    var mApplyConstraint = new MenuItem();

                    mApplyConstraint.Header = "Apply constraint";

                    mApplyConstraint.Click += ApplyConstraintMenuItem_Click;

                    menuConstraint.Items.Add(mApplyConstraint);


                    var mRemoveConstraint = new MenuItem();

                    mRemoveConstraint.Header = "Remove constraint";

                    mRemoveConstraint.Click += RemoveConstraintMenuItem_Click;

                    menuConstraint.Items.Add(mRemoveConstraint);

                    context.Items.Add(menuConstraint);
                }
            }
        }

        /// <summary>
        /// Makes the first collected selected element the master of every selected element, itself
        /// included, as long as none is constrained already.
        /// </summary>
        private void ApplyConstraintMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Element masterElement = null;

            // The list is filled in a fixed order, quads, then vertices, solids and fibers, and
            // this order decides which element becomes the master.
            var AllSelectedElements = new List<Element>();
            AllSelectedElements.AddRange(ModelSelector.CollectionsDirectSelected.Quads.elements);
            AllSelectedElements.AddRange(ModelSelector.CollectionsDirectSelected.Vertices.elements);
            AllSelectedElements.AddRange(ModelSelector.CollectionsDirectSelected.Solids.elements);
            AllSelectedElements.AddRange(ModelSelector.CollectionsDirectSelected.Fibers.elements);
            var NElements = AllSelectedElements.Count;

            if (NElements > 0)
            {
                int ElementID = 0;


                // The check covers all elements before any change, so one constrained element
                // blocks the whole action and leaves every element unchanged.
                for (int id = 0; id < NElements; id++)
                {
                    // An element counts as constrained when its master type is anything other than
                    // None.
                    if (AllSelectedElements[id].MasterElementType != Tipi.ElementTypeEnum.None)
                    {
                        MessageBoxWindow.Show("Unable to apply constraint because " + AllSelectedElements[id].TypeElem + "(" + AllSelectedElements[id].Name + ") is already constrained. Remove constraints before to apply this one.", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }

                // ElementID stays 0, so the master is the first quad when any is selected,
                // otherwise the first vertex, and so on.
                masterElement = AllSelectedElements[ElementID];

                // The master is in the list too, so it ends up pointing to its own type and key.
                for (int id = 0; id < NElements; id++)
                {
                    Element el = AllSelectedElements[id];

                    // The link is stored as the master's element type plus its key. Both together
                    // identify the master.
                    el.MasterElementType = masterElement.TypeElem;
                    el.MasterElementKey = masterElement.Key;
                }
            }
        }

        /// <summary>
        /// Clears the constraint link on every selected quad, vertex, solid and fiber without
        /// asking and without checking first.
        /// </summary>
        private void RemoveConstraintMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var AllSelectedElements = new List<Element>();
            AllSelectedElements.AddRange(ModelSelector.CollectionsDirectSelected.Quads.elements);
            AllSelectedElements.AddRange(ModelSelector.CollectionsDirectSelected.Vertices.elements);
            AllSelectedElements.AddRange(ModelSelector.CollectionsDirectSelected.Solids.elements);
            AllSelectedElements.AddRange(ModelSelector.CollectionsDirectSelected.Fibers.elements);
            var NElements = AllSelectedElements.Count;

            if (NElements > 0)
            {
                for (int id = 0; id < NElements; id++)
                {
                    // Type None with key 0 is the unconstrained state that the apply handler
                    // checks for.
                    AllSelectedElements[id].MasterElementType = Tipi.ElementTypeEnum.None;
                    AllSelectedElements[id].MasterElementKey = 0;
                }
            }
        }


        #endregion


        #region "GeometryFiber"
        /// <summary>
        /// Adds a geometry-fiber submenu when geometry fibers are selected. It offers area, line
        /// and point load submenus and delete, but only on an unlocked model.
        /// </summary>
        private void MenuContestualeGeometryFiber(ref ContextMenu context, List<TemplateBase> AreaLoads, List<TemplateBase> LineLoads, List<TemplateBase> PointLoads)
        {
            // Only geometry fibers are counted here. Plain fibers get their own submenu from the
            // fiber builder.
            var NElements = ModelSelector.CollectionsDirectSelected.GeometryFibers.Count;
            if (NElements <= 0) return;

            MenuItem menuGeometryFiber = new MenuItem();

            if (NElements > 1)
                menuGeometryFiber.Header = "GeometryFiber (" + NElements + " objects selected)";
            else
                menuGeometryFiber.Header = "GeometryFiber (" + NElements + " object selected)";


            // When the model is locked the header is added with no child items.
            if (!model.IsLocked)
            {
                MenuItem mLoad = new MenuItem();
                mLoad.Header = "_Apply area load";

                MenuItem mNoLoad = new MenuItem();
                bool LoadSelected = false;
                bool firstItem = false;
                int KeyFirstItem = -1;

                foreach (var item in AreaLoads)
                {
                    MenuItem mItem = new MenuItem();

                    mItem.Header = "_" + item.Name;
                    mItem.Tag = item.Key;
                    // The area-load items here use the same handler as the fiber menu.
                    mItem.Click += AssegnaCaricoAreaSuFiberItem_Click;

                    if (firstItem && item.Key == KeyFirstItem)
                    {
                        LoadSelected = true;
                        mItem.FontWeight = FontWeights.Bold;
                    }

                    mLoad.Items.Add(mItem);
                }

                mNoLoad.Header = "_Unload elements";
                mNoLoad.Tag = 0;
                if (!LoadSelected) mNoLoad.FontWeight = FontWeights.Bold;
                // The unload entry passes Tag 0 to the same area handler as the template items.
                mNoLoad.Click += AssegnaCaricoAreaSuFiberItem_Click;
                mLoad.Items.Add(mNoLoad);

                menuGeometryFiber.Items.Add(mLoad);

                mLoad = new MenuItem();
                mLoad.Header = "_Apply line load";

                mNoLoad = new MenuItem();
                LoadSelected = false;
                firstItem = false;
                KeyFirstItem = -1;

                foreach (var item in LineLoads)
                {
                    MenuItem mItem = new MenuItem();
                    mItem.Header = "_" + item.Name;
                    mItem.Tag = item.Key;
                    // Line-load items here use the fiber line handler.
                    mItem.Click += AssegnaCaricoLineaSuFiberItem_Click;

                    if (firstItem && item.Key == KeyFirstItem)
                    {
                        LoadSelected = true;
                        mItem.FontWeight = FontWeights.Bold;
                    }

                    mLoad.Items.Add(mItem);
                }

                mNoLoad.Header = "_Unload elements";
                mNoLoad.Tag = 0;
                if (!LoadSelected) mNoLoad.FontWeight = FontWeights.Bold;
                mNoLoad.Click += AssegnaCaricoLineaSuFiberItem_Click;
                mLoad.Items.Add(mNoLoad);

                menuGeometryFiber.Items.Add(mLoad);

                mLoad = new MenuItem();
                mLoad.Header = "_Apply point load";

                mNoLoad = new MenuItem();
                LoadSelected = false;
                firstItem = false;
                KeyFirstItem = -1;

                foreach (var item in PointLoads)
                {
                    MenuItem mItem = new MenuItem();

                    mItem.Header = "_" + item.Name;
                    mItem.Tag = item.Key;
                    // Point-load items here use the fiber point handler.
                    mItem.Click += AssegnaCaricoConcentratoSuFiberItem_Click;

                    if (firstItem && item.Key == KeyFirstItem)
                    {
                        LoadSelected = true;
                        mItem.FontWeight = FontWeights.Bold;
                    }


                    mLoad.Items.Add(mItem);
                }

                mNoLoad.Header = "_Unload elements";
                mNoLoad.Tag = 0;
                if (!LoadSelected) mNoLoad.FontWeight = FontWeights.Bold;
                mNoLoad.Click += AssegnaCaricoConcentratoSuFiberItem_Click;
                mLoad.Items.Add(mNoLoad);

                menuGeometryFiber.Items.Add(mLoad);

                MenuItem mCancel = new MenuItem();
                mCancel.Header = "_Delete selected objects";
                // The delete entry is tagged with the Fiber element type, the same tag the fiber
                // submenu uses.
                mCancel.Tag = Tipi.ElementTypeEnum.Fiber;
                mCancel.Click += CancellaElementiSelezionatiItem_Click;
                menuGeometryFiber.Items.Add(mCancel);
            }

            // The submenu is added after the header has been set, whether or not any items were
            // added.
            context.Items.Add(menuGeometryFiber);
        }
        #endregion

        #region "Fiber"
        /// <summary>
        /// Adds a fiber submenu. A locked model gets displacement and interface response items, and
        /// an unlocked one gets load, unload and delete items.
        /// </summary>
        private void MenuContestualeFiber(ref ContextMenu context, List<TemplateBase> AreaLoads, List<TemplateBase> LineLoads, List<TemplateBase> PointLoads)
        {
            var NElements = ModelSelector.CollectionsDirectSelected.Fibers.Count;
            if (NElements <= 0) return;
            var menuFiber = new MenuItem();

            if (NElements > 1)
                menuFiber.Header = "_Fiber (" + NElements + " objects selected)";
            else
                menuFiber.Header = "_Fiber (" + NElements + " object selected)";

            // Displacements are always offered for a locked model here, unlike quads, which need
            // an attached debugger.
            if (model.IsLocked)
            {
                var mDisplacements = new MenuItem();
                mDisplacements.Header = "_Displacements";
                mDisplacements.Click += FiberDisplacementsMenuItem_Click;
                menuFiber.Items.Add(mDisplacements);

                // The interface response items need exactly one fiber in the selection. With
                // several fibers only displacements appear.
                if (ModelSelector.CollectionsDirectSelected.Fibers.Count == 1)//devo poter vedere le interfacce anche se l'elemento 
                {//non appartiene alla selezione
                    var fiber = ModelSelector.CollectionsDirectSelected.Fibers.Collection.Values.First().GetAs<Fiber>();
                    // The interface items appear only when the fiber lists exactly one Interfaces5
                    // entry.
                    if (fiber.Interfaces5.Count == 1)
                    {
                        // The listed key is looked up in the model's interface collection and read
                        // as an Interface.
                        var interface5 = model.Collections.Interfaces.Get(fiber.Interfaces5.First()).GetAs<Interface>();
                        // The interface goes into the direct selection under key 1 as soon as the
                        // menu is built, before any item is clicked. The interface response
                        // handlers can then find it even though it was never picked.
                        ModelSelector.CollectionsDirectSelected.Interfaces.Collection.TryAdd(1, interface5);

                        // These three response items share the interface found above and differ
                        // only in their handlers.
                        var mTransversalLinks = new MenuItem();
                        mTransversalLinks.Header = "Support-Fiber Transversal links response";
                        mTransversalLinks.Click += InterfaceTrasv1MenuItem_Click;
                        menuFiber.Items.Add(mTransversalLinks);

                        var mSlidingLink = new MenuItem();
                        mSlidingLink.Header = "Support-Fiber Sliding link response";
                        mSlidingLink.Click += InterfaceSlidMenuItem_Click;
                        menuFiber.Items.Add(mSlidingLink);

                        var mOutOfPlaneSlidingLinks = new MenuItem();
                        mOutOfPlaneSlidingLinks.Header = "Support-Fiber Out of plane sliding links response";
                        mOutOfPlaneSlidingLinks.Click += InterfaceSlidOutPlaneMenuItem_Click;
                        menuFiber.Items.Add(mOutOfPlaneSlidingLinks);
                    }
                }

            }

            // The unlocked branch repeats the load submenu pattern with the fiber handlers and a
            // delete item.
            if (!model.IsLocked)
            {
                var mLoad = new MenuItem();
                mLoad.Header = "_Apply area load";

                var mNoLoad = new MenuItem();
                var LoadSelected = false;
                var firstItem = false;
                var KeyFirstItem = -1;

                foreach (var item in AreaLoads)
                {
                    var mItem = new MenuItem();

                    mItem.Header = "_" + item.Name;
                    mItem.Tag = item.Key;
                    // The area-load click handler is shared with the geometry-fiber menu.
                    mItem.Click += AssegnaCaricoAreaSuFiberItem_Click;

                    if (firstItem && item.Key == KeyFirstItem)
                    {
                        LoadSelected = true;
                        mItem.FontWeight = FontWeights.Bold;
                    }

                    mLoad.Items.Add(mItem);
                }

                mNoLoad.Header = "_Unload elements";
                mNoLoad.Tag = 0;
                if (!LoadSelected) mNoLoad.FontWeight = FontWeights.Bold;
                mNoLoad.Click += AssegnaCaricoAreaSuFiberItem_Click;
                mLoad.Items.Add(mNoLoad);

                menuFiber.Items.Add(mLoad);

                mLoad = new MenuItem();
                mLoad.Header = "_Apply line load";

                mNoLoad = new MenuItem();
                LoadSelected = false;
                firstItem = false;
                KeyFirstItem = -1;

                foreach (var item in LineLoads)
                {
                    MenuItem mItem = new MenuItem();
                    mItem.Header = "_" + item.Name;
                    mItem.Tag = item.Key;
                    mItem.Click += AssegnaCaricoLineaSuFiberItem_Click;

                    if (firstItem && item.Key == KeyFirstItem)
                    {
                        LoadSelected = true;
                        mItem.FontWeight = FontWeights.Bold;
                    }

                    mLoad.Items.Add(mItem);
                }
                mNoLoad.Header = "_Unload elements";
                mNoLoad.Tag = 0;
                if (!LoadSelected) mNoLoad.FontWeight = FontWeights.Bold;
                // The line unload entry, Tag 0, goes to the same handler as the template items.
                mNoLoad.Click += AssegnaCaricoLineaSuFiberItem_Click;
                mLoad.Items.Add(mNoLoad);

                menuFiber.Items.Add(mLoad);

                mLoad = new MenuItem();
                mLoad.Header = "_Apply point load";

                mNoLoad = new MenuItem();
                LoadSelected = false;
                firstItem = false;
                KeyFirstItem = -1;

                foreach (var item in PointLoads)
                {
                    MenuItem mItem = new MenuItem();

                    mItem.Header = "_" + item.Name;
                    mItem.Tag = item.Key;
                    mItem.Click += AssegnaCaricoConcentratoSuFiberItem_Click;

                    if (firstItem && item.Key == KeyFirstItem)
                    {
                        LoadSelected = true;
                        mItem.FontWeight = FontWeights.Bold;
                    }


                    mLoad.Items.Add(mItem);
                }

                mNoLoad.Header = "_Unload elements";
                mNoLoad.Tag = 0;
                if (!LoadSelected) mNoLoad.FontWeight = FontWeights.Bold;
                // The point unload entry, Tag 0, goes to the same handler as the template items.
                mNoLoad.Click += AssegnaCaricoConcentratoSuFiberItem_Click;
                mLoad.Items.Add(mNoLoad);

                menuFiber.Items.Add(mLoad);

                var mCancel = new MenuItem();
                mCancel.Header = "_Delete selected objects";
                // ElementTypeEnum is used here without the Tipi alias. The using directive for
                // UtilityLibrary.Tipi makes both forms refer to the same enum.
                mCancel.Tag = ElementTypeEnum.Fiber;
                mCancel.Click += CancellaElementiSelezionatiItem_Click;
                menuFiber.Items.Add(mCancel);
            }

            // The fiber submenu is always added once the fiber count is positive, locked or not.
            context.Items.Add(menuFiber);
        }
        #endregion
    }
}
