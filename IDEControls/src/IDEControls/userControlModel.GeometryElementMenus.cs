/*
 * Builds the right-click submenus for the geometric elements currently selected: frames, panels,
 * slabs, domes and drums. It also handles their clicks, which write template, load or material
 * keys back onto every selected element. Each menu builder reads the selection held by
 * ModelManagement.ModelSelector. It stores a template key in each item's Tag and wires a Click
 * handler that reads the Tag back with Convert.ToInt32 and applies it to the selection as it
 * stands when the click happens. The current value is shown in bold only when the whole selection
 * shares it. Handlers usually finish by recolouring the view with ColorAs and raising the
 * property-update event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EventLoggerAndDebug;
using ModelLibrary;
using Objects;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace IDEcontrols
{
    public partial class userControlModel
    {

        /// <summary>
        /// Appends a GeometryFrame submenu to the context menu when at least one frame is selected.
        /// LineLoads supplies the line-load templates offered under "Apply line load". With no
        /// frames selected nothing is added; with a locked model the header is added with no
        /// children.
        /// </summary>
        private void MenuContestualeGeometryFrame(ref ContextMenu context, List<TemplateBase> LineLoads)
        {
            // The count drives both whether the submenu appears and the singular or plural header,
            // e.g. 1 gives "(1 object selected)" and 3 gives "(3 objects selected)".
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryFrames.Count;
            if (count > 0)
            {
                MenuItem menuItemBaseNode = new MenuItem();
                if (count > 1)
                    menuItemBaseNode.Header = "_GeometryFrame (" + count + " objects selected)";
                else
                    menuItemBaseNode.Header = "_GeometryFrame (" + count + " object selected)";

                // Every editing entry sits inside this check, so a locked model shows only the
                // bare header item.
                if (!model.IsLocked)
                {
                    MenuItem menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Assign BeamColumnTemplate";

                    // First pass: remember the first frame's BeamColumnTemplateKey and AND in
                    // whether every later frame matches it. For keys 5, 5, 7 the flag ends false,
                    // so no template is bolded; for 5, 5, 5 template 5 is bolded.
                    bool isFirstGeometryFrame = true;
                    bool areAllGeometryFrameTheSame = true;
                    int keyBeamColumnTemplateTemp = -1;
                    MenuItem menuItem;
                    // A single selected frame leaves the flag true, so its own template is always
                    // the bolded one.
                    foreach (GeometryFrame geometryframe in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryFrames.Collection.Values)
                    {
                        if (isFirstGeometryFrame)
                        {
                            keyBeamColumnTemplateTemp = geometryframe.BeamColumnTemplateKey;
                            isFirstGeometryFrame = false;
                        }
                        else
                            areAllGeometryFrameTheSame &= geometryframe.BeamColumnTemplateKey == keyBeamColumnTemplateTemp;
                    }

                    // Only templates whose PurposeType falls in the BeamColumn purpose group are
                    // listed, so the submenu can be empty if the model has none.
                    foreach (TemplateBase template in model.Collections.Templates.Values)
                    {
                        if (PurposeTypeManager.SamePurposeTypeGroup(PurposeTypeEnum.BeamColumn, template.PurposeType))
                        {
                            menuItem = new MenuItem();
                            // The leading underscore makes the template name's first character the
                            // WPF access key for the item.
                            menuItem.Header = "_" + template.Name;
                            // The template key travels in Tag and is read back by the click
                            // handler, which applies it to whatever is selected at click time.
                            menuItem.Tag = template.Key;
                            menuItem.Click += AssegnaFrameSectionTemplateToGeometryFrameItem_Click;

                            if (areAllGeometryFrameTheSame && template.Key == keyBeamColumnTemplateTemp)
                                menuItem.FontWeight = FontWeights.Bold;

                            menuItemChild.Items.Add(menuItem);
                            menuItem = null;
                        }
                    }
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    // The same first-versus-rest comparison is repeated, this time on
                    // LoadTemplateLineKey, so the bold entry reflects the current line load rather
                    // than the section template.
                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Apply line load";
                    isFirstGeometryFrame = true;
                    areAllGeometryFrameTheSame = true;
                    int keyLoadTypeTemp = -1;
                    foreach (GeometryFrame geometryframe in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryFrames.Collection.Values)
                    {
                        if (isFirstGeometryFrame)
                        {
                            keyLoadTypeTemp = geometryframe.LoadTemplateLineKey;
                            isFirstGeometryFrame = false;
                        }
                        else
                            areAllGeometryFrameTheSame &= geometryframe.LoadTemplateLineKey == keyLoadTypeTemp;
                    }

                    // Line-load entries come from the caller's list and are not filtered here,
                    // unlike the section templates above.
                    foreach (TemplateBase loadTemplate in LineLoads)
                    {
                        menuItem = new MenuItem();
                        menuItem.Header = "_" + loadTemplate.Name;
                        menuItem.Tag = loadTemplate.Key;
                        menuItem.Click += AssegnaCaricoSuGeometryFrameItem_Click;

                        if (areAllGeometryFrameTheSame && loadTemplate.Key == keyLoadTypeTemp)
                            menuItem.FontWeight = FontWeights.Bold;

                        menuItemChild.Items.Add(menuItem);
                        menuItem = null;
                    }

                    // Tag 0 is the "Unload elements" choice; it goes to the same handler as the
                    // real templates, which passes 0 on as the load key.
                    menuItem = new MenuItem();
                    menuItem.Header = "_Unload elements";
                    menuItem.Tag = 0;
                    // Unload is bolded when the selection's line loads differ. For a uniform
                    // selection no entry is bolded unless some template key equals the shared key.
                    if (!areAllGeometryFrameTheSame)
                        menuItem.FontWeight = FontWeights.Bold;
                    menuItem.Click += AssegnaCaricoSuGeometryFrameItem_Click;
                    menuItemChild.Items.Add(menuItem);
                    menuItem = null;

                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Delete selected objects";
                    // The ElementTypeEnum tag tells the shared delete handler which kind of
                    // selected element to remove.
                    menuItemChild.Tag = ElementTypeEnum.GeometryFrame;
                    menuItemChild.Click += CancellaElementiSelezionatiItem_Click;
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;
                }
                context.Items.Add(menuItemBaseNode);
            }
        }

        /// <summary>
        /// Sets the clicked beam-column template key on every directly selected frame, then raises
        /// the property-update event so dependent views can refresh.
        /// </summary>
        private void AssegnaFrameSectionTemplateToGeometryFrameItem_Click(object sender, RoutedEventArgs e)
        {
            int keyBeamColumnTemplate = Convert.ToInt32(((MenuItem)sender).Tag);
            foreach (GeometryFrame geometryFrame in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryFrames.Collection.Values)
            {
                geometryFrame.BeamColumnTemplateKey = keyBeamColumnTemplate;
            }
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Applies the clicked line-load key to each selected frame and to each computational Frame
        /// listed in its FrameKeys. Each load is placed between the element's two end-node points.
        /// </summary>
        private void AssegnaCaricoSuGeometryFrameItem_Click(object sender, RoutedEventArgs e)
        {
            int keyLineLoad = Convert.ToInt32(((MenuItem)sender).Tag);
            foreach (GeometryFrame geometryFrame in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryFrames.Collection.Values)
            {
                // The parent load is created first with 0 as its last argument. The key it returns
                // is passed as the last argument for each child frame's load, tying those loads to
                // the geometry frame's load.
                int keyLoadGeometry = ModelManagement.Load.LoadElementOperations.SetLineLoadElement(model.Collections, geometryFrame, keyLineLoad, model.Collections.Nodes.Get(geometryFrame.Node1).GetAs<Node>().Point, model.Collections.Nodes.Get(geometryFrame.Node2).GetAs<Node>().Point, 0);
                foreach (int key in geometryFrame.FrameKeys)
                {
                    // Child frames are looked up by key in the model collections and their own
                    // NodeKey1/NodeKey2 points are used, so each sub-frame carries the load over
                    // its own segment.
                    Objects.Frame frame = model.Collections.Frames.Get(key).GetAs<Objects.Frame>();
                    int keyLoad = ModelManagement.Load.LoadElementOperations.SetLineLoadElement(model.Collections, frame, keyLineLoad, model.Collections.Nodes.Get(frame.NodeKey1).GetAs<Node>().Point, model.Collections.Nodes.Get(frame.NodeKey2).GetAs<Node>().Point, keyLoadGeometry);
                }
            }

            // Recolouring by line load after the loop makes the new assignment visible before the
            // property-update event is raised.
            ColorAs(ViewColorElementEnum.byLineLoad, true);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Appends a GeometryPanel submenu with area-load, material, base-restraint, opening and
        /// delete entries. LineLoads is accepted but not read by this builder.
        /// </summary>
        private void MenuContestualeGeometryPanel(ref ContextMenu context, List<TemplateBase> AreaLoads, List<TemplateBase> LineLoads, List<TemplateBase> MasonryMaterials)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPanels.Count;
            if (count > 0)
            {
                MenuItem menuItemBaseNode = new MenuItem();
                if (count > 1)
                    menuItemBaseNode.Header = "_GeometryPanel (" + count + " objects selected)";
                else
                    menuItemBaseNode.Header = "_GeometryPanel (" + count + " object selected)";

                if (!model.IsLocked)
                {
                    MenuItem menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Apply area load";
                    MenuItem menuItem;
                    // This flag and keyLoadTypeTmp start at false and -1 and are not updated from
                    // the selection in this method; the bold tests below read them as they are.
                    var areAllGeometryPanelTheSameLoadType = false;
                    var keyLoadTypeTmp = -1;
                    foreach (TemplateBase loadTemplate in AreaLoads)
                    {
                        menuItem = new MenuItem();
                        menuItem.Header = "_" + loadTemplate.Name;
                        menuItem.Tag = loadTemplate.Key;
                        // Area-load entries, including the Tag 0 unload entry, go to the handler
                        // that prompts before reloading panels that already carry an area load.
                        menuItem.Click += AssegnaCaricoAreaSuGeometryPanelItem_Click;

                        if (areAllGeometryPanelTheSameLoadType && loadTemplate.Key == keyLoadTypeTmp)
                            menuItem.FontWeight = FontWeights.Bold;

                        menuItemChild.Items.Add(menuItem);
                        menuItem = null;
                    }
                    menuItem = new MenuItem();
                    menuItem.Header = "_Unload elements";
                    menuItem.Tag = 0;
                    if (!areAllGeometryPanelTheSameLoadType)
                        menuItem.FontWeight = FontWeights.Bold;
                    menuItem.Click += AssegnaCaricoAreaSuGeometryPanelItem_Click;
                    menuItemChild.Items.Add(menuItem);
                    menuItem = null;
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Apply material";

                    // Material bolding uses the same first-versus-rest scan on MaterialKey. For
                    // materials 3, 3, 3 the material with key 3 is bolded; for 3, 4 none is.
                    bool isFirstGeometryPanel = true;
                    bool areAllGeometryPanelTheSameMaterial = true;
                    int keyMaterialTmp = -1;
                    foreach (GeometryPanel geometryPanel in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.Values)
                    {
                        if (isFirstGeometryPanel)
                        {
                            keyMaterialTmp = geometryPanel.MaterialKey;
                            isFirstGeometryPanel = false;
                        }
                        else
                            areAllGeometryPanelTheSameMaterial &= geometryPanel.MaterialKey == keyMaterialTmp;
                    }

                    // Only the caller-supplied masonry materials are offered for panels.
                    foreach (TemplateBase materialTemplate in MasonryMaterials)
                    {
                        menuItem = new MenuItem();
                        menuItem.Header = "_" + materialTemplate.Name;
                        menuItem.Tag = materialTemplate.Key;
                        menuItem.Click += AssegnaMaterialeGeometryPanelItem_Click;
                        if (areAllGeometryPanelTheSameMaterial && materialTemplate.Key == keyMaterialTmp)
                            menuItem.FontWeight = FontWeights.Bold;
                        menuItemChild.Items.Add(menuItem);
                        menuItem = null;
                    }

                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Add base restraint";
                    // Both the restraint and the opening entries carry the GeometryPanel element
                    // type so their shared handlers know which selection to act on.
                    menuItemChild.Tag = ElementTypeEnum.GeometryPanel;
                    menuItemChild.Click += AddBaseRestraintItem_Click;
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Draw Opening";
                    menuItemChild.Tag = ElementTypeEnum.GeometryPanel;
                    menuItemChild.Click += DrawOpeningBy2PointItem_Click;
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Delete selected objects";
                    menuItemChild.Tag = ElementTypeEnum.GeometryPanel;
                    menuItemChild.Click += CancellaElementiSelezionatiItem_Click;
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;
                }
                context.Items.Add(menuItemBaseNode);
            }
        }

        /// <summary>
        /// Assigns the clicked area load to every selected panel. When a panel already has area
        /// loads, the user is asked first.
        /// </summary>
        private void AssegnaCaricoAreaSuGeometryPanelItem_Click(object sender, RoutedEventArgs e)
        {
            int keyAreaLoad = Convert.ToInt32(((MenuItem)sender).Tag);
            bool showMessage = false;
            foreach (GeometryPanel geometryPanel in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.Values)
            {
                // The prompt fires only while showMessage is false and the panel already has at
                // least one area load element; panels without loads are assigned silently.
                if (!showMessage && ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(model.Collections, geometryPanel).Count > 0)
                {
                    // Yes assigns this panel and keeps prompting for later loaded panels. No stops
                    // the loop, so panels handled before it keep their new load and this one is
                    // skipped. Cancel assigns this panel and turns off further prompts.
                    var res = MessageBoxWindow.Show(string.Format("The element {0} is already subjected to an AreaLoad. Do you want to continue? Click on Cancel to ignore", geometryPanel), Software.NameHiStrA, MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                    if (res == MessageBoxResult.No)
                        break;
                    else if (res == MessageBoxResult.Cancel)
                        showMessage = true;
                }
                // SetAreaLoadElement is reached for every panel that did not trigger a No, whether
                // it was prompted or not.
                SetAreaLoadElement(geometryPanel, keyAreaLoad);
            }
            // Recolouring and the update event run even after a No, because the break only leaves
            // the loop.
            ColorAs(ViewColorElementEnum.byAreaLoad, true);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Line loads on a panel are drawn interactively. A positive key stores the template and
        /// switches to point-picking mode; any other value deletes the panel's line loads at once.
        /// Only the first selected panel is used.
        /// </summary>
        private void AssegnaCaricoLineaSuGeometryPanelItem_Click(object sender, RoutedEventArgs e)
        {
            // The key is kept in _loadTemplateKeyTemp because the drawing that follows happens in
            // later input events, not in this handler.
            _loadTemplateKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);
            // First() throws if no panel is selected, so this handler relies on being reached from
            // the panel submenu, which exists only with a non-empty selection.
            GeometryPanel geometryPanelToLoad = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.First().Value.GetAs<GeometryPanel>();
            if (_loadTemplateKeyTemp > 0)
            {
                // The selection is reset to just the target panel and temporary design nodes are
                // cleared, so the point picks start from a clean state tied to that one panel.
                ModelManagement.ModelSelector.DeSelect();
                ModelManagement.ModelSelector.TryAddGeometryPanelByClick(geometryPanelToLoad);
                ModelManagement.ModelDesigner.ClearTempNodes();

                // The mode is set before the view is flattened and before NewModeOfUseChangeEvent
                // is raised, so listeners see the first-point mode when they react.
                _modeOfUseCurrent = ModeOfUseEnum.DesignGeometryPanelLineLoadFirstPoint;
                ModelManagement.ModelDrawer.GeometryPanelSettings.IsExtruded = false;
                ColorAs(ViewColorElementEnum.byLineLoad, true);
                ModelManagement.ModelDrawer.SetViewExtruded(false);

                NewModeOfUseChangeEvent(ResponseTypeEnum.None);
            }
            else
            {
                // A key of 0 (or below) means remove, so every line load on that panel is deleted
                // and no drawing mode is entered.
                ModelManagement.Load.LoadElementOperations.DeleteAllLineLoads(model.Collections, geometryPanelToLoad);
                ColorAs(ViewColorElementEnum.byLineLoad, true);
                updateProperty_RaiseEvent();
            }
        }

        /// <summary>
        /// Writes the clicked material key onto every selected panel, then recolours by material so
        /// the change shows.
        /// </summary>
        private void AssegnaMaterialeGeometryPanelItem_Click(object sender, RoutedEventArgs e)
        {
            int keyMaterial = Convert.ToInt32(((MenuItem)sender).Tag);
            foreach (GeometryPanel geometryPanel in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.Values)
            {
                geometryPanel.MaterialKey = keyMaterial;
            }
            ColorAs(ViewColorElementEnum.byMaterial, true);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Appends a GeometrySlab submenu with section, area-load, orientation and delete entries.
        /// LoadTemplateKey is the slab's current area load, used for bolding.
        /// </summary>
        private void MenuContestualeGeometrySlab(ref ContextMenu context, List<TemplateBase> AreaLoads)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometrySlabs.Count;
            if (count > 0)
            {
                MenuItem menuItemBaseNode = new MenuItem();
                if (count > 1)
                    menuItemBaseNode.Header = "_GeometrySlab (" + count + " objects selected)";
                else
                    menuItemBaseNode.Header = "_GeometrySlab (" + count + " object selected)";

                if (!model.IsLocked)
                {
                    MenuItem menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Assign Section";

                    // The first-versus-rest scan on SectionKey decides which section template is
                    // bolded. A mixed selection bolds none.
                    bool isFirstGeometrySlab = true;
                    bool areAllGeometrySlabsTheSame = true;
                    int keySectionTemp = -1;
                    MenuItem menuItem;
                    foreach (GeometrySlab geometrySlab in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometrySlabs.Collection.Values)
                    {
                        if (isFirstGeometrySlab)
                        {
                            keySectionTemp = geometrySlab.SectionKey;
                            isFirstGeometrySlab = false;
                        }
                        else
                            areAllGeometrySlabsTheSame &= geometrySlab.SectionKey == keySectionTemp;
                    }

                    foreach (TemplateBase template in model.Collections.Templates.Values)
                    {
                        // Sections are matched on exact PurposeType equality
                        // (SlabCompositeSection), not on a purpose group as the frame menu does.
                        if ((int)PurposeTypeEnum.SlabCompositeSection == (int)template.PurposeType)
                        {
                            menuItem = new MenuItem();
                            menuItem.Header = "_" + template.Name;
                            menuItem.Tag = template.Key;
                            menuItem.Click += AssegnaSlabSectionTemplateToGeometrySlabItem_Click;

                            if (areAllGeometrySlabsTheSame && template.Key == keySectionTemp)
                                menuItem.FontWeight = FontWeights.Bold;

                            menuItemChild.Items.Add(menuItem);
                            menuItem = null;
                        }
                    }
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Apply area load";
                    // The flags are reset before reuse, since the previous scan may have left
                    // areAllGeometrySlabsTheSame false.
                    isFirstGeometrySlab = true;
                    areAllGeometrySlabsTheSame = true;
                    int keyLoadTypeTemp = -1;
                    foreach (GeometrySlab geometrySlab in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometrySlabs.Collection.Values)
                    {
                        if (isFirstGeometrySlab)
                        {
                            keyLoadTypeTemp = geometrySlab.LoadTemplateKey;
                            isFirstGeometrySlab = false;
                        }
                        else
                            areAllGeometrySlabsTheSame &= geometrySlab.LoadTemplateKey == keyLoadTypeTemp;
                    }

                    foreach (TemplateBase loadTemplate in AreaLoads)
                    {
                        menuItem = new MenuItem();
                        menuItem.Header = "_" + loadTemplate.Name;
                        menuItem.Tag = loadTemplate.Key;
                        menuItem.Click += AssegnaCaricoSuGeometrySlabItem_Click;

                        if (areAllGeometrySlabsTheSame && loadTemplate.Key == keyLoadTypeTemp)
                            menuItem.FontWeight = FontWeights.Bold;

                        menuItemChild.Items.Add(menuItem);
                        menuItem = null;
                    }

                    // As with frames, Tag 0 becomes the load key for "Unload elements", and it is
                    // bolded when the slabs' load keys differ.
                    menuItem = new MenuItem();
                    menuItem.Header = "_Unload elements";
                    menuItem.Tag = 0;
                    if (!areAllGeometrySlabsTheSame)
                        menuItem.FontWeight = FontWeights.Bold;
                    menuItem.Click += AssegnaCaricoSuGeometrySlabItem_Click;
                    menuItemChild.Items.Add(menuItem);
                    menuItem = null;

                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    // This entry has no Tag; its handler works from the current slab selection
                    // alone.
                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "Rotate orientation of the selected objects";
                    menuItemChild.Click += RotateOrientationGeometrySlabItem_Click;
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Delete selected objects";
                    menuItemChild.Tag = ElementTypeEnum.GeometrySlab;
                    menuItemChild.Click += CancellaElementiSelezionatiItem_Click;
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;
                }
                context.Items.Add(menuItemBaseNode);
            }
        }

        /// <summary>
        /// Reverses each selected slab's node order, rebuilds its geometry from the reordered
        /// nodes, and then updates the computational model once for the whole batch.
        /// </summary>
        private void RotateOrientationGeometrySlabItem_Click(object sender, RoutedEventArgs e)
        {
            // The static event flag is held for the whole loop and cleared before
            // UpdateComputationalModel, so that update runs with events enabled again.
            Element.SuspendEvents = true;
            foreach (GeometrySlab geometrySlab in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometrySlabs.Collection.Values)
            {
                // NodeKeys.Reverse() is called first. The loop below then numbers the nodes 0, 1,
                // 2… in the order NodeKeys enumerates them, and that numbering is the order
                // SetGeometry receives.
                geometrySlab.NodeKeys.Reverse();
                int ii = 0;
                // A SortedList keyed by a running index keeps insertion order. For keys [10, 20,
                // 30] the nodes go in at indices 0, 1 and 2.
                var nodeList = new System.Collections.Generic.SortedList<int, Node>();
                foreach (var nodeKey in geometrySlab.NodeKeys)
                {
                    nodeList.Add(ii++, model.Collections.Nodes.Get(nodeKey).GetAs<Node>());

                }
                // The foreach variable cannot be passed by ref, so it is copied to tmp for
                // SetGeometry's ref parameter.
                var tmp = geometrySlab;
                ModelManagement.GeometryElementsOperations.GeometrySlabOperations.SetGeometry(ref nodeList, ref tmp, true);
                // Marking the slab as geometry-modified flags it for the computational-model
                // update that follows the loop.
                geometrySlab.IsGeometryModified = true;
            }
            Element.SuspendEvents = false;
            ModelManagement.ModelOperations.UpdateComputationalModel(model);
        }

        /// <summary>
        /// Sets the chosen section template key on every selected slab and raises the
        /// property-update event.
        /// </summary>
        private void AssegnaSlabSectionTemplateToGeometrySlabItem_Click(object sender, RoutedEventArgs e)
        {
            int keySectionTemplate = Convert.ToInt32(((MenuItem)sender).Tag);
            foreach (GeometrySlab geometrySlab in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometrySlabs.Collection.Values)
            {
                geometrySlab.SectionKey = keySectionTemplate;
            }
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Assigns the clicked area load to each selected slab and to its computational Slab
        /// elements, with events suspended during the loop.
        /// </summary>
        private void AssegnaCaricoSuGeometrySlabItem_Click(object sender, RoutedEventArgs e)
        {
            int keyLoadType = Convert.ToInt32(((MenuItem)sender).Tag);
            Element.SuspendEvents = true;
            foreach (GeometrySlab geometrySlab in ModelManagement.ModelSelector.CollectionsDirectSelected.GeometrySlabs.Collection.Values)
            {
                // The geometry slab's load is created first with 0 as its last argument. Its
                // returned key is then passed as the last argument for each child Slab's load,
                // linking child loads to the parent's.
                int keyLoadGeometry = ModelManagement.Load.LoadElementOperations.SetAreaLoadElement(model.Collections, geometrySlab, keyLoadType, 0);
                foreach (int key in geometrySlab.SlabKeys)
                {
                    // Child slabs are resolved from SlabKeys in the model collections and cast to
                    // the computational Slab type.
                    Objects.ComputationalElements.Slab slab = model.Collections.Slabs.Get(key).GetAs<Objects.ComputationalElements.Slab>();
                    int keyLoad = ModelManagement.Load.LoadElementOperations.SetAreaLoadElement(model.Collections, slab, keyLoadType, keyLoadGeometry);
                }
            }

            // Events are re-enabled before the view is recoloured by area load. This handler ends
            // there without raising the property-update event.
            Element.SuspendEvents = false;
            ColorAs(ViewColorElementEnum.byAreaLoad, true);
        }

        /// <summary>
        /// Appends a Dome submenu offering masonry materials and delete. The current material is
        /// bolded only when all selected domes share it.
        /// </summary>
        private void MenuContestualeDome(ref ContextMenu context, List<TemplateBase> MasonryMaterials)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.Domes.Count;
            if (count > 0)
            {
                MenuItem menuItemBaseNode = new MenuItem();
                if (count > 1)
                    menuItemBaseNode.Header = "_Dome (" + count + " objects selected)";
                else
                    menuItemBaseNode.Header = "_Dome (" + count + " object selected)";

                if (!model.IsLocked)
                {
                    MenuItem menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Apply material";
                    // Same first-versus-rest scan as elsewhere, on dome MaterialKey. The flag
                    // keeps its frame-based name but compares domes here.
                    bool isFirstDome = true;
                    bool areAllGeometryFrameTheSame = true;
                    int keyMaterialTemp = -1;
                    foreach (Dome dome in ModelManagement.ModelSelector.CollectionsDirectSelected.Domes.Collection.Values)
                    {
                        if (isFirstDome)
                        {
                            keyMaterialTemp = dome.MaterialKey;
                            isFirstDome = false;
                        }
                        else
                        {
                            areAllGeometryFrameTheSame &= dome.MaterialKey == keyMaterialTemp;
                        }

                    }

                    foreach (TemplateBase materialTemplate in MasonryMaterials)
                    {
                        // Each material item carries its key in Tag for
                        // AssegnaMaterialeDomeItem_Click.
                        MenuItem menuItem = new MenuItem();
                        menuItem.Header = "_" + materialTemplate.Name;
                        menuItem.Tag = materialTemplate.Key;
                        menuItem.Click += AssegnaMaterialeDomeItem_Click;
                        if (areAllGeometryFrameTheSame && materialTemplate.Key == keyMaterialTemp)
                            menuItem.FontWeight = FontWeights.Bold;
                        menuItemChild.Items.Add(menuItem);
                        menuItem = null;
                    }

                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Delete selected objects";
                    menuItemChild.Tag = ElementTypeEnum.Dome;
                    menuItemChild.Click += CancellaElementiSelezionatiItem_Click;
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;
                }
                context.Items.Add(menuItemBaseNode);
            }
        }

        /// <summary>
        /// Writes the clicked material key onto every selected dome, recolours by material and
        /// raises the property-update event.
        /// </summary>
        private void AssegnaMaterialeDomeItem_Click(object sender, RoutedEventArgs e)
        {
            int keyMaterial = Convert.ToInt32(((MenuItem)sender).Tag);
            foreach (Dome dome in ModelManagement.ModelSelector.CollectionsDirectSelected.Domes.Collection.Values)
            {
                dome.MaterialKey = keyMaterial;
            }
            ColorAs(ViewColorElementEnum.byMaterial, true);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Appends a Drum submenu with material, opening and delete entries. AreaLoads is accepted
        /// but no area-load entry is built here.
        /// </summary>
        private void MenuContestualeDrum(ref ContextMenu context, List<TemplateBase> AreaLoads, List<TemplateBase> MasonryMaterials)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.Drums.Count;
            if (count > 0)
            {
                MenuItem menuItemBaseNode = new MenuItem();
                if (count > 1)
                    menuItemBaseNode.Header = "_Drum (" + count + " objects selected)";
                else
                    menuItemBaseNode.Header = "_Drum (" + count + " object selected)";

                if (!model.IsLocked)
                {
                    MenuItem menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Apply material";
                    // The bold test for drum materials uses the same first-versus-rest MaterialKey
                    // scan as the dome menu.
                    bool isFirstDrum = true;
                    bool areAllGeometryFrameTheSame = true;
                    int keyMaterialTemp = -1;
                    foreach (Drum drum in ModelManagement.ModelSelector.CollectionsDirectSelected.Drums.Collection.Values)
                    {
                        if (isFirstDrum)
                        {
                            keyMaterialTemp = drum.MaterialKey;
                            isFirstDrum = false;
                        }
                        else
                        {
                            areAllGeometryFrameTheSame &= drum.MaterialKey == keyMaterialTemp;
                        }

                    }

                    foreach (TemplateBase materialTemplate in MasonryMaterials)
                    {
                        MenuItem menuItem = new MenuItem();
                        menuItem.Header = "_" + materialTemplate.Name;
                        menuItem.Tag = materialTemplate.Key;
                        menuItem.Click += AssegnaMaterialeDrumItem_Click;
                        if (areAllGeometryFrameTheSame && materialTemplate.Key == keyMaterialTemp)
                            menuItem.FontWeight = FontWeights.Bold;
                        menuItemChild.Items.Add(menuItem);
                        menuItem = null;
                    }

                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    menuItemChild = new MenuItem();
                    // Both opening entries act only on the first selected drum; their Tag of 0 is
                    // not read by either handler.
                    menuItemChild.Header = "_Insert one opening";
                    menuItemChild.Tag = 0;
                    menuItemChild.Click += InserisciUnaOpeningInDrumItem_Click;
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Insert more openings";
                    menuItemChild.Tag = 0;
                    menuItemChild.Click += InserisciMolteOpeningInDrumItem_Click;
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;

                    menuItemChild = new MenuItem();
                    menuItemChild.Header = "_Delete selected objects";
                    menuItemChild.Tag = ElementTypeEnum.Drum;
                    menuItemChild.Click += CancellaElementiSelezionatiItem_Click;
                    menuItemBaseNode.Items.Add(menuItemChild);
                    menuItemChild = null;
                }
                context.Items.Add(menuItemBaseNode);
            }
        }

        /// <summary>
        /// Opens a dialog for one opening on the first selected drum. On confirmation it stores the
        /// opening and records its key on the drum.
        /// </summary>
        private void InserisciUnaOpeningInDrumItem_Click(object sender, RoutedEventArgs e)
        {
                Drum drum = ModelManagement.ModelSelector.CollectionsDirectSelected.Drums.Collection.Values.First().GetAs<Drum>();
                // The drum's length is the distance between its two end-node points, e.g. nodes at
                // z 0 and z 4 give 4. The dialog receives this length along with the drum key.
                float lenght = (model.Collections.Nodes.Get(drum.NodeKey2).GetAs<Node>().Point - model.Collections.Nodes.Get(drum.NodeKey1).GetAs<Node>().Point).Length();

                Edit.InsertOpeningInDrum inOD = new Edit.InsertOpeningInDrum(drum.Key, lenght);
                inOD.ShowDialog();
                // Cancelling the dialog leaves the model untouched.
                if (inOD.IsOk)
                {
                    Opening opening = inOD.opening;
                    // The opening is inserted before its Key is read and added to the drum's
                    // OpeningKeys, so the drum references the key held after insertion.
                    model.Collections.Openings.Insert(opening);
                    drum.OpeningKeys.Add(opening.Key);
                    // The drum is flagged as geometry-modified so its geometry is rebuilt with the
                    // new opening.
                    drum.IsGeometryModified = true;
                }
        }

        /// <summary>
        /// Creates a run of evenly spaced openings around the first selected drum, using the count,
        /// heights and angles entered in the dialog.
        /// </summary>
        private void InserisciMolteOpeningInDrumItem_Click(object sender, RoutedEventArgs e)
        {
            Drum drum = ModelManagement.ModelSelector.CollectionsDirectSelected.Drums.Collection.Values.First().GetAs<Drum>();
            float lenght = (model.Collections.Nodes.Get(drum.NodeKey2).GetAs<Node>().Point - model.Collections.Nodes.Get(drum.NodeKey1).GetAs<Node>().Point).Length();

            Edit.InsertMoreOpeningInDrum inOD = new Edit.InsertMoreOpeningInDrum(drum.Key, lenght);
            inOD.ShowDialog();
            if (inOD.IsOk)
            {
                int numOpening = inOD.NumOpening;
                float alfa1 = 0;
                float alfa2 = 0;
                // Each opening spans tetaOpening, and consecutive openings are offset by
                // tetaOpening + teta_res. With tetaOpening 30, teta_res 15 and 3 openings the
                // spans are 0–30, 45–75 and 90–120.
                for (int ii = 0; ii < numOpening; ii++)
                {
                    Opening opening = new Opening();
                    opening.Ztop = inOD.Ztop;
                    opening.Zbottom = inOD.Zbottom;
                    // The first opening is anchored at angle 0. Later ones advance both bounds by
                    // the same step, so every span keeps the width tetaOpening.
                    if (ii == 0)
                    {
                        alfa1 = 0;
                        alfa2 = inOD.tetaOpening;
                    }
                    else
                    {
                        alfa1 += inOD.tetaOpening + inOD.teta_res;
                        alfa2 += inOD.tetaOpening + inOD.teta_res;
                    }
                    opening.Alfa1 = alfa1;
                    opening.Alfa2 = alfa2;
                    // Parent key and element type are set on each opening so it refers back to the
                    // drum it belongs to.
                    opening.ParentKey = drum.Key;
                    opening.ParentTypeElement = drum.TypeElem;
                    // Each opening is inserted before its key is added to the drum, as in the
                    // single-opening case.
                    model.Collections.Openings.Insert(opening);
                    drum.OpeningKeys.Add(opening.Key);
                }
                // The drum is flagged once, after all openings are added. A count of 0 adds
                // nothing but still flags it.
                drum.IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Assigns the clicked area load to each selected drum. When a drum already has area loads,
        /// the user is asked first, with the same Yes/No/Cancel rules as the panel version.
        /// </summary>
        private void AssegnaCaricoAreaSuDrumItem_Click(object sender, RoutedEventArgs e)
        {
            int keyAreaLoad = Convert.ToInt32(((MenuItem)sender).Tag);
            bool showMessage = false;
            foreach (Drum drum in ModelManagement.ModelSelector.CollectionsDirectSelected.Drums.Collection.Values)
            {
                // The prompt appears only while prompts are still enabled and the drum already has
                // at least one area load element.
                if (!showMessage && ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(model.Collections, drum).Count > 0)
                {
                    var res = MessageBoxWindow.Show(string.Format("The element {0} is already subjected to an AreaLoad. Do you want to continue? Click on Cancel to ignore", drum), Software.NameHiStrA, MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                    // No stops the loop and skips this drum, but earlier drums keep their new
                    // load. Cancel assigns this drum and silences further prompts.
                    if (res == MessageBoxResult.No)
                        break;
                    else if (res == MessageBoxResult.Cancel)
                        showMessage = true;
                }
                SetAreaLoadElement(drum, keyAreaLoad);
            }
            // Recolouring and the update event run whether or not the loop was stopped early.
            ColorAs(ViewColorElementEnum.byAreaLoad, true);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Writes the clicked material key onto every selected drum, recolours by material and
        /// raises the property-update event.
        /// </summary>
        private void AssegnaMaterialeDrumItem_Click(object sender, RoutedEventArgs e)
        {
            int keyMaterial = Convert.ToInt32(((MenuItem)sender).Tag);
            foreach (Drum drum in ModelManagement.ModelSelector.CollectionsDirectSelected.Drums.Collection.Values)
            {
                drum.MaterialKey = keyMaterial;
            }
            ColorAs(ViewColorElementEnum.byMaterial, true);
            updateProperty_RaiseEvent();
        }
    }
}
