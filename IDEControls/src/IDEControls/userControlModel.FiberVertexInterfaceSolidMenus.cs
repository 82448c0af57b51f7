/*
 * Builds the context-menu sections for selected vertices, interfaces, interfaces MF and solids,
 * and handles the clicks that apply or remove load templates on selected fibers and vertices, open
 * displacement windows, or forward response requests. Every menu section and handler reads the
 * current selection from ModelSelector.CollectionsDirectSelected, and each load menu item carries
 * its template key, or 0 for "Unload elements", in its Tag. Some handlers apply or delete loads at
 * once, then recolor the view and raise updateProperty_RaiseEvent. Others store the key in
 * _loadTemplateKeyTemp, set a design mode in _modeOfUseCurrent and announce it with
 * NewModeOfUseChangeEvent, without placing any load themselves. A locked model gets result entries
 * such as displacements and link responses; an unlocked one gets editing entries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ModelLibrary;
using Microsoft.Win32;
using UtilityLibrary.Tipi;
using System.Collections.Concurrent;
using UtilityLibrary;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using ModelManagement;
using static ModelManagement.ModelDesigner;
using static ModelManagement.ModelSelector;
using static ModelManagement.ModelDrawer;
using IDEcontrols.Properties;
using static UtilityLibrary.DefaultValues;
using System.Linq;
using Objects;
using ModelManagement.Load;
using System.Windows.Threading;
using Objects.Loads;
using Microsoft.Win32.SafeHandles;
using static UtilityLibrary.Software;
using Xceed.Wpf.Toolkit;
using System.Drawing.Printing;
using EventLoggerAndDebug;
using System.Windows.Controls.Primitives;
using NCalc;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using IDEcontrols.Load;
using System.Windows.Documents;
using IDEcontrols.Edit;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for userControlModel.xaml
    /// </summary>
    public partial class userControlModel : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Shows the state window for one fiber. It takes the first directly selected fiber, clears
        /// the whole selection and re-adds only that fiber, so the selection matches the window's
        /// subject. First() throws if no fiber is selected, so the handler depends on at least one
        /// fiber being selected when the entry is clicked.
        /// </summary>
        private void FiberDisplacementsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var newFiber = ModelManagement.ModelSelector.CollectionsDirectSelected.Fibers.Collection.First().Value.GetAs<Fiber>();
            ModelManagement.ModelSelector.DeSelect();
            // The flag is reset after DeSelect so that the fiber reaches TryAddFiberByClick in the
            // unselected state.
            newFiber.Selected = false;
            ModelManagement.ModelSelector.TryAddFiberByClick(newFiber);

            Edit.InfoQuadStateWindow w = new Edit.InfoQuadStateWindow();
            w.Init(ref model.Collections, newFiber);
            // Show rather than ShowDialog: the window is modeless, so this handler returns at once
            // and the window stays open next to the model.
            w.Show();
        }
        /// <summary>
        /// Applies one area load template to every selected fiber. If a fiber already has area load
        /// elements, the user is asked: Yes applies and keeps asking for later fibers, No stops the
        /// loop, and Cancel applies and stops asking. Example: with three fibers where only the
        /// second is already loaded, answering No leaves the first fiber loaded, the second and
        /// third unchanged.
        /// </summary>
        private void AssegnaCaricoAreaSuFiberItem_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds a template key set when the menu was built; a tag of 0 comes from an
            // "Unload elements" entry.
            int AreaLoadKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);
            bool showWarning = true;
            foreach (var fib in ModelManagement.ModelSelector.CollectionsDirectSelected.Fibers.Collection.Values)
            {
                if (showWarning)
                {
                    if (LoadElementOperations.GetAreaLoadElements(model.Collections, fib).Count > 0)
                    {
                        MessageBoxResult result = MessageBoxWindow.Show($"The element {fib} is already subjected to an AreaLoad. Do you want to continue? Click on Cancel to ignore"
                            , Software.NameHiStrA, MessageBoxButton.YesNoCancel, MessageBoxImage.Information);
                        if (result == MessageBoxResult.No) break;
                        if (result == MessageBoxResult.Cancel)
                            showWarning = false;
                    }
                }
                SetAreaLoadElement(fib, AreaLoadKeyTemp);
            }
            // The recolor, mode event and property update run even when the loop was ended early
            // by No, so the view always reflects the fibers processed so far.
            ColorAs(ViewColorElementEnum.byAreaLoad, true);
            NewModeOfUseChangeEvent();
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// A key that names an existing template only enters the first-point design mode for a
        /// fiber line load; no load is created here. Any other key, such as the 0 of an unload
        /// entry, deletes all line loads from every selected fiber and refreshes at once.
        /// </summary>
        private void AssegnaCaricoLineaSuFiberItem_Click(object sender, RoutedEventArgs e)
        {
            // Kept in a field rather than a local because the design mode entered below needs the
            // key after this handler has returned.
            _loadTemplateKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);

            if (model.Collections.Templates.ContainsKey(_loadTemplateKeyTemp))
            {
                // Temporary nodes are cleared first so the new design mode starts with no points
                // left over from an earlier drawing step.
                ModelManagement.ModelDesigner.ClearTempNodes();
                _modeOfUseCurrent = ModeOfUseEnum.DesignFiberLineLoadFirstPoint;
                ColorAs(ViewColorElementEnum.byLineLoad, true);
                NewModeOfUseChangeEvent();
            }
            else
            {
                foreach (var fib in ModelManagement.ModelSelector.CollectionsDirectSelected.Fibers.Collection.Values)
                {
                    LoadElementOperations.DeleteAllLineLoads(model.Collections, fib);
                }
                ColorAs(ViewColorElementEnum.byLineLoad, true);
                NewModeOfUseChangeEvent();
                updateProperty_RaiseEvent();
            }
        }
        /// <summary>
        /// With a known template key, the selection is reduced to the first selected fiber and the
        /// point-load design mode starts on it with the extruded view off. Otherwise
        /// SetPointLoadElement is called at once with the key and a zero vector, with no mode
        /// change. First() throws when no fiber is selected, in either branch.
        /// </summary>
        private void AssegnaCaricoConcentratoSuFiberItem_Click(object sender, RoutedEventArgs e)
        {
            _loadTemplateKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);

            var newFiber = ModelManagement.ModelSelector.CollectionsDirectSelected.Fibers.Collection.First().Value.GetAs<Fiber>();
            if (model.Collections.Templates.ContainsKey(_loadTemplateKeyTemp))
            {
                ModelManagement.ModelSelector.DeSelect();
                ModelManagement.ModelSelector.TryAddFiberByClick(newFiber);
                ModelManagement.ModelDesigner.ClearTempNodes();
                _modeOfUseCurrent = ModeOfUseEnum.DesignFiberPointLoadFirstPoint;
                ColorAs(ViewColorElementEnum.byPointLoad, true);
                // The extruded view is turned off before the design mode is announced, so the mode
                // starts in the non-extruded display.
                ModelManagement.ModelDrawer.SetViewExtruded(false);
                NewModeOfUseChangeEvent();
            }
            else
            {
                SetPointLoadElement(newFiber, _loadTemplateKeyTemp, Vector3.Zero);
                ColorAs(ViewColorElementEnum.byPointLoad, true);
                updateProperty_RaiseEvent();
            }
        }

        /// <summary>
        /// Adds a "Vertex" submenu to the context menu only when at least one vertex is directly
        /// selected. A locked model gets only the Displacements entry. An unlocked one gets four
        /// load submenus, vault, area, line and point, each with one entry per template in the
        /// order of the given list plus an "Unload elements" entry tagged 0, followed by a delete
        /// entry. Only the Items of the passed menu are changed.
        /// </summary>
        private void MenuContestualeVertex(ref ContextMenu context
            , List<Objects.Template.TemplateBase> VaultLoads
            , List<Objects.Template.TemplateBase> AreaLoads
            , List<Objects.Template.TemplateBase> LineLoads
            , List<Objects.Template.TemplateBase> PointLoads)
        {


            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Count;
            if (count > 0)
            {
                MenuItem menuVertexPack = new MenuItem();
                // The leading underscore makes the next character the WPF access key, and the
                // count picks the singular or plural wording, e.g. 1 gives "1 object selected" and
                // 3 gives "3 objects selected".
                if (count > 1) { menuVertexPack.Header = "_Vertex (" + count.ToString() + " objects selected)"; }
                else { menuVertexPack.Header = "_Vertex (" + count.ToString() + " object selected)"; }

                MenuItem newSubItem;

                // Mette i risultati degli spostamenti
                if (model.IsLocked)
                {
                    newSubItem = new MenuItem();
                    newSubItem.Header = "_Displacements";
                    newSubItem.Click += VertexDisplacementsMenuItem_Click;
                    menuVertexPack.Items.Add(newSubItem);
                    newSubItem = null;
                }

                if (!model.IsLocked)
                {
                    //////**VAULTLOAD RELATED ITEMS**//////
                    MenuItem subMenuVertexVaultPack = new MenuItem();
                    subMenuVertexVaultPack.Header = "_Apply vault load";

                    bool found = false;
                    bool found2 = false;
                    // found2 is false and keyToBold is -1 when the loop runs, so the key
                    // comparison is not reached, no template entry is bold, found stays false, and
                    // the "Unload elements" entry below is drawn bold.
                    int keyToBold = -1;
                    foreach (var template in VaultLoads)
                    {
                        newSubItem = new MenuItem();
                        newSubItem.Header = "_" + template.Name;
                        newSubItem.Tag = template.Key;
                        newSubItem.Click += AssegnaVaultLoadSuVertexItem_Click;
                        if (found2)
                            if (template.Key == keyToBold) { found = true; newSubItem.FontWeight = FontWeights.Bold; }
                        subMenuVertexVaultPack.Items.Add(newSubItem);
                        newSubItem = null;
                    }
                    newSubItem = new MenuItem();
                    newSubItem.Header = "_Unload elements";
                    // Tag 0 marks the unload entry. For vault loads it goes to a dedicated
                    // handler, while the area, line and point unload entries reuse their apply
                    // handlers, which react to the key themselves.
                    newSubItem.Tag = 0;

                    if (!found) newSubItem.FontWeight = FontWeights.Bold;
                    newSubItem.Click += AssegnaNessunVaultLoadSuVertexItem_Click;
                    subMenuVertexVaultPack.Items.Add(newSubItem);
                    newSubItem = null;
                    menuVertexPack.Items.Add(subMenuVertexVaultPack);
                    subMenuVertexVaultPack = null;

                    //////**AREALOAD RELATED ITEMS**//////
                    subMenuVertexVaultPack = new MenuItem();
                    subMenuVertexVaultPack.Header = "_Apply area load";

                    found2 = false;
                    keyToBold = -1;
                    foreach (var template in AreaLoads)
                    {
                        newSubItem = new MenuItem();
                        newSubItem.Header = "_" + template.Name;
                        newSubItem.Tag = template.Key;
                        newSubItem.Click += AssegnaCaricoAreaSuVertexItem_Click;
                        if (found2)
                            if (template.Key == keyToBold) { newSubItem.FontWeight = FontWeights.Bold; }
                        subMenuVertexVaultPack.Items.Add(newSubItem);
                        newSubItem = null;
                    }
                    newSubItem = new MenuItem();
                    newSubItem.Header = "_Unload elements";
                    newSubItem.Tag = 0;

                    if (!found2) newSubItem.FontWeight = FontWeights.Bold;
                    // The area unload entry reaches AssegnaCaricoAreaSuVertexItem_Click with key
                    // 0, which passes 0 to SetAreaLoadElement for each selected vertex.
                    newSubItem.Click += AssegnaCaricoAreaSuVertexItem_Click;
                    subMenuVertexVaultPack.Items.Add(newSubItem);
                    newSubItem = null;
                    menuVertexPack.Items.Add(subMenuVertexVaultPack);
                    subMenuVertexVaultPack = null;

                    //////**LINELOAD RELATED ITEMS**//////
                    subMenuVertexVaultPack = new MenuItem();
                    subMenuVertexVaultPack.Header = "_Apply line load";
                    found2 = false;
                    keyToBold = -1;
                    foreach (var template in LineLoads)
                    {
                        newSubItem = new MenuItem();
                        newSubItem.Header = "_" + template.Name;
                        newSubItem.Tag = template.Key;
                        newSubItem.Click += AssegnaCaricoLineaSuVertexItem_Click;
                        if (found2)
                            if (template.Key == keyToBold) { newSubItem.FontWeight = FontWeights.Bold; }
                        subMenuVertexVaultPack.Items.Add(newSubItem);
                        newSubItem = null;
                    }
                    newSubItem = new MenuItem();
                    newSubItem.Header = "_Unload elements";
                    newSubItem.Tag = 0;

                    if (!found2) newSubItem.FontWeight = FontWeights.Bold;
                    // The line unload entry relies on the key > 0 test in
                    // AssegnaCaricoLineaSuVertexItem_Click to take the delete branch.
                    newSubItem.Click += AssegnaCaricoLineaSuVertexItem_Click;
                    subMenuVertexVaultPack.Items.Add(newSubItem);
                    newSubItem = null;
                    menuVertexPack.Items.Add(subMenuVertexVaultPack);
                    subMenuVertexVaultPack = null;

                    //////**POINTLOAD RELATED ITEMS**//////
                    subMenuVertexVaultPack = new MenuItem();
                    subMenuVertexVaultPack.Header = "_Apply point load";
                    found2 = false;
                    keyToBold = -1;
                    foreach (var template in PointLoads)
                    {
                        newSubItem = new MenuItem();
                        newSubItem.Header = "_" + template.Name;
                        newSubItem.Tag = template.Key;
                        newSubItem.Click += AssegnaCaricoConcentratoSuVertexItem_Click;
                        if (found2)
                            if (template.Key == keyToBold) { newSubItem.FontWeight = FontWeights.Bold; }
                        subMenuVertexVaultPack.Items.Add(newSubItem);
                        newSubItem = null;
                    }
                    newSubItem = new MenuItem();
                    newSubItem.Header = "_Unload elements";
                    newSubItem.Tag = 0;

                    if (!found2) newSubItem.FontWeight = FontWeights.Bold;
                    // The point unload entry takes the delete branch of
                    // AssegnaCaricoConcentratoSuVertexItem_Click whenever 0 is not a key in the
                    // template collection.
                    newSubItem.Click += AssegnaCaricoConcentratoSuVertexItem_Click;
                    subMenuVertexVaultPack.Items.Add(newSubItem);
                    newSubItem = null;
                    menuVertexPack.Items.Add(subMenuVertexVaultPack);
                    subMenuVertexVaultPack = null;

                    //////DELETE THE SELECTED VERTICES///////
                    newSubItem = new MenuItem();
                    newSubItem.Header = "_Delete selected objects";
                    // The Tag tells the shared delete handler which element kind to remove from
                    // the selection.
                    newSubItem.Tag = ElementTypeEnum.Vertex;
                    newSubItem.Click += CancellaElementiSelezionatiItem_Click;
                    menuVertexPack.Items.Add(newSubItem);
                    newSubItem = null;

                }

                context.Items.Add(menuVertexPack);
            }

        }

        /// <summary>
        /// Returns true when the caller should abort. It stops at the first element that has vault
        /// load elements and then asks once: Yes returns false so the caller proceeds, No returns
        /// true. An empty collection, or one with no vault-loaded element, returns false without a
        /// prompt. typeLoad is used only in the message text.
        /// </summary>
        bool CheckIfLoadIsAlreadyApplied(IEnumerable<Element> coll, int LoadTemplateKey, string typeLoad)
        {
            bool doWarning = false;
            foreach (var vrt in coll)
            {
                if (LoadElementOperations.GetVaultLoadElements(model.Collections, vrt).Count > 0)
                {
                    doWarning = true;
                    break;
                }
            }

            if (doWarning && MessageBoxWindow.Show($"Some selected elements already subjected to a {typeLoad}. Do you want to continue?"
                , Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                doWarning = false;
            return doWarning;
        }

        /// <summary>
        /// Applies a vault load template to all selected vertices after an optional confirmation
        /// and a modal height dialog. Existing vault loads are removed first, then every vertex
        /// receives the same top height. In relative mode the height is the entered value plus the
        /// lowest node Z of the selection; example: lowest Z 2.0 and entered 3.0 gives 5.0, while
        /// absolute mode gives 3.0.
        /// </summary>
        private void AssegnaVaultLoadSuVertexItem_Click(object sender, RoutedEventArgs e)
        {
            int LoadTemplateKey = Convert.ToInt32(((MenuItem)sender).Tag);
            if (CheckIfLoadIsAlreadyApplied(ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Collection.Values, LoadTemplateKey, "VaultLoad")) return;

            IDEcontrols.Load.WindowSetHeightVaultLoad w = new IDEcontrols.Load.WindowSetHeightVaultLoad(true);
            // The dialog is modal, so the height is read only after it closes. Nothing changes
            // unless the dialog is confirmed.
            if (w.ShowDialog() != true) return;

            // Running the unload handler first removes every existing vault load from the selected
            // vertices, so each ends up with only the new one; that call also recolors and raises
            // the property update once before the final update below.
            AssegnaNessunVaultLoadSuVertexItem_Click(sender, e);
            // The minimum is taken over all nodes of all selected vertices; Enumerable.Min throws
            // when there are no selected vertices or a vertex returns no nodes.
            var minimum = ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Collection.Values.Min(q => q.getNodes().Min(o => o.Z));
            // The static flag is set just around the loop, so all per-vertex height and load
            // changes happen with element events suspended, and it is cleared before the view
            // refresh.
            Element.SuspendEvents = true;
            foreach (var vrt in ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Collection.Values)
            {
                vrt.HeightTopVaultLoad = w.IsRelative ? w.unitsControlHeight.Value + minimum : w.unitsControlHeight.Value;
                SetVaultLoadElement(vrt, LoadTemplateKey);
            }
            Element.SuspendEvents = false;
            ColorAs(ViewColorElementEnum.LoadCurves, true);
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// Deletes every vault load from each selected vertex, then recolors by load curves and
        /// raises the property update. The vault apply handler also calls it to clear old loads
        /// first.
        /// </summary>
        private void AssegnaNessunVaultLoadSuVertexItem_Click(object sender, RoutedEventArgs e)
        {//VAULT LOAD NULLO
            foreach (var vrt in ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Collection.Values)
            {
                LoadElementOperations.DeleteAllVaultLoads(model.Collections, vrt);
            }
            ColorAs(ViewColorElementEnum.LoadCurves, true);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Same flow as the fiber displacement entry: narrows the selection to the first selected
        /// vertex and opens a modeless state window for it; First() throws if no vertex is
        /// selected.
        /// </summary>
        private void VertexDisplacementsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var newVertex = ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Collection.First().Value.GetAs<Vertex>();
            ModelManagement.ModelSelector.DeSelect();
            newVertex.Selected = false;
            ModelManagement.ModelSelector.TryAddVertexByClick(newVertex);
            
            Edit.InfoQuadStateWindow w = new Edit.InfoQuadStateWindow();
            w.Init(ref model.Collections, newVertex);
            w.Show();
        }
        /// <summary>
        /// Same prompt rules as the fiber area handler: Yes applies and keeps warning, No stops the
        /// loop, and Cancel applies and silences further warnings. The recolor and updates run
        /// after the loop however it ended.
        /// </summary>
        private void AssegnaCaricoAreaSuVertexItem_Click(object sender, RoutedEventArgs e)
        {
            int AreaLoadKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);
            bool showWarning = true;
            foreach (var vrt in ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Collection.Values)
            {
                if (showWarning)
                {
                    if (LoadElementOperations.GetAreaLoadElements(model.Collections, vrt).Count > 0)
                    {
                        MessageBoxResult result = MessageBoxWindow.Show($"The element {vrt} is already subjected to an AreaLoad. Do you want to continue? Click on Cancel to ignore"
                            , Software.NameHiStrA, MessageBoxButton.YesNoCancel, MessageBoxImage.Information);
                        if (result == MessageBoxResult.No) break;
                        if (result == MessageBoxResult.Cancel)
                            showWarning = false;
                    }
                }
                SetAreaLoadElement(vrt, AreaLoadKeyTemp);
            }
            ColorAs(ViewColorElementEnum.byAreaLoad, true);
            NewModeOfUseChangeEvent();
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// Branches on key &gt; 0 rather than on a template lookup. A positive key narrows the
        /// selection to the first selected vertex and starts the line-load first-point design mode
        /// with the extruded view off. A key of 0 deletes the line loads of only that first vertex,
        /// e.g. with three vertices selected, "Unload elements" clears line loads from the first
        /// one alone.
        /// </summary>
        private void AssegnaCaricoLineaSuVertexItem_Click(object sender, RoutedEventArgs e)
        {
            _loadTemplateKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);
            var newVertex = ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Collection.First().Value.GetAs<Vertex>();
            if (_loadTemplateKeyTemp > 0)
            {
                ModelManagement.ModelSelector.DeSelect();
                ModelManagement.ModelSelector.TryAddVertexByClick(newVertex);
                ModelManagement.ModelDesigner.ClearTempNodes();
                _modeOfUseCurrent = ModeOfUseEnum.DesignVertexLineLoadFirstPoint;
                ColorAs(ViewColorElementEnum.byLineLoad, true);
                ModelManagement.ModelDrawer.SetViewExtruded(false);
                NewModeOfUseChangeEvent();
            }
            else
            {
                LoadElementOperations.DeleteAllLineLoads(model.Collections, newVertex);
                ColorAs(ViewColorElementEnum.byLineLoad, true);
                NewModeOfUseChangeEvent();
                updateProperty_RaiseEvent();
            }
        }
        /// <summary>
        /// A known template key narrows the selection to the first selected vertex and starts the
        /// point-load design mode. Extrusion is turned off in the quad and vertex draw settings as
        /// well as for the view before the mode is announced. Any other key deletes the point loads
        /// of that first vertex only.
        /// </summary>
        private void AssegnaCaricoConcentratoSuVertexItem_Click(object sender, RoutedEventArgs e)
        {
            _loadTemplateKeyTemp = Convert.ToInt32(((MenuItem)sender).Tag);
            var newVertex = ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Collection.First().Value.GetAs<Vertex>();
            if (model.Collections.Templates.ContainsKey(_loadTemplateKeyTemp))
            {
                ModelManagement.ModelSelector.DeSelect();
                ModelManagement.ModelSelector.TryAddVertexByClick(newVertex);
                ModelManagement.ModelDesigner.ClearTempNodes();
                _modeOfUseCurrent = ModeOfUseEnum.DesignVertexPointLoadFirstPoint;
                ModelManagement.ModelDrawer.QuadSettings.IsExtruded = false;
                ModelManagement.ModelDrawer.VertexSettings.IsExtruded = false;
                ColorAs(ViewColorElementEnum.byPointLoad, true);
                ModelManagement.ModelDrawer.SetViewExtruded(false);
                NewModeOfUseChangeEvent();
            }
            else
            {
                LoadElementOperations.DeleteAllPointLoads(model.Collections, newVertex);
                ColorAs(ViewColorElementEnum.byPointLoad, true);
                updateProperty_RaiseEvent();
            }
        }

        /// <summary>
        /// Adds an "Interface" submenu when interfaces are selected. A locked model with saved
        /// spring status gets three link-response entries, and an unlocked model gets the delete
        /// entry. A locked model without saved spring status still gets the header, with no entries
        /// under it.
        /// </summary>
        private void MenuContestualeInterface(ref ContextMenu context)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.Interfaces.Count;
            if (count > 0)
            {
                MenuItem menuInterface = new MenuItem();
                if (count > 1) { menuInterface.Header = "Interface (" + count.ToString() + " objects selected)"; }
                else { menuInterface.Header = "Interface (" + count.ToString() + " object selected)"; }
                //mette tasto per aprire reazioni delle molle
                if (model.IsLocked && DefaultValues.SaveAllSpringStatus)
                {
                    MenuItem newSubItem = new MenuItem();
                    newSubItem.Header = "Transversal links response";
                    newSubItem.Click += InterfaceTrasv1MenuItem_Click;
                    menuInterface.Items.Add(newSubItem);
                    newSubItem = null;
                    newSubItem = new MenuItem();
                    newSubItem.Header = "Sliding link response";
                    newSubItem.Click += InterfaceSlidMenuItem_Click;
                    menuInterface.Items.Add(newSubItem);
                    newSubItem = null;
                    newSubItem = new MenuItem();
                    newSubItem.Header = "Out of plane sliding links response";
                    newSubItem.Click += InterfaceSlidOutPlaneMenuItem_Click;
                    menuInterface.Items.Add(newSubItem);
                    newSubItem = null;
                }
                if (!model.IsLocked)
                {
                    MenuItem newSubItem = new MenuItem();
                    newSubItem.Header = "_Delete selected objects";
                    newSubItem.Tag = ElementTypeEnum.Interface;
                    newSubItem.Click += CancellaElementiSelezionatiItem_Click;
                    menuInterface.Items.Add(newSubItem);
                    newSubItem = null;
                }
                context.Items.Add(menuInterface);
            }
        }
        /// <summary>
        /// Each response handler forwards the clicked item and one ResponseTypeEnum value to
        /// ResponseEvent subscribers; with no subscribers, the null check makes the click do
        /// nothing.
        /// </summary>
        private void InterfaceTrasv1MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
                ResponseEvent(sender, ResponseTypeEnum.InterfaceTransversal1);
        }
        private void InterfaceTrasv2MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
                ResponseEvent(sender, ResponseTypeEnum.InterfaceTransversal2);
        }
        private void InterfaceSlidMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
                ResponseEvent(sender, ResponseTypeEnum.InterfaceSlid);
        }
        private void InterfaceSlidOutPlaneMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
                ResponseEvent(sender, ResponseTypeEnum.InterfaceSlidOutOfPlan);
        }
        private void InterfaceTrasv1DebugMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
                ResponseEvent(sender, ResponseTypeEnum.InterfaceTransversal1Debug);
        }
        private void InterfaceSlidDebugMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
                ResponseEvent(sender, ResponseTypeEnum.InterfaceSlidDebug);
        }
        private void InterfaceSlidOutPlaneDebugMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
                ResponseEvent(sender, ResponseTypeEnum.InterfaceSlidOutOfPlanDebug);
        }

        /// <summary>
        /// Same layout and conditions as the interface menu, driven by the count of selected
        /// interfaces MF.
        /// </summary>
        private void MenuContestualeInterfaceMF(ref ContextMenu context)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.InterfacesMF.Count;
            if (count > 0)
            {
                MenuItem menuInterfaceMF = new MenuItem();
                if (count > 1) { menuInterfaceMF.Header = "InterfaceMF (" + count.ToString() + " objects selected)"; }
                else { menuInterfaceMF.Header = "InterfaceMF (" + count.ToString() + " object selected)"; }
                //mette tasto per aprire reazioni delle molle
                if (model.IsLocked && DefaultValues.SaveAllSpringStatus)
                {
                    MenuItem newSubItem = new MenuItem();
                    newSubItem.Header = "Transversal links response";
                    newSubItem.Click += InterfaceMFTrasvMenuItem_Click;
                    menuInterfaceMF.Items.Add(newSubItem);
                    newSubItem = null;
                    newSubItem = new MenuItem();
                    newSubItem.Header = "Sliding link response";
                    newSubItem.Click += InterfaceMFSlidMenuItem_Click;
                    menuInterfaceMF.Items.Add(newSubItem);
                    newSubItem = null;
                    newSubItem = new MenuItem();
                    newSubItem.Header = "Out of plane sliding links response";
                    newSubItem.Click += InterfaceMFSlidOutPlaneMenuItem_Click;
                    menuInterfaceMF.Items.Add(newSubItem);
                    newSubItem = null;
                }
                if (!model.IsLocked)
                {
                    MenuItem newSubItem = new MenuItem();
                    newSubItem.Header = "_Delete selected objects";
                    newSubItem.Tag = ElementTypeEnum.Interface;
                    newSubItem.Click += CancellaElementiSelezionatiItem_Click;
                    menuInterfaceMF.Items.Add(newSubItem);
                    newSubItem = null;
                }
                context.Items.Add(menuInterfaceMF);
            }
        }

        /// <summary>
        /// These handlers raise the same response types as the interface handlers, so a subscriber
        /// can tell an interface MF request apart only through the sender.
        /// </summary>
        private void InterfaceMFTrasvMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
                ResponseEvent(sender, ResponseTypeEnum.InterfaceTransversal1);
        }
        private void InterfaceMFSlidMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
                ResponseEvent(sender, ResponseTypeEnum.InterfaceSlid);
        }
        private void InterfaceMFSlidOutPlaneMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ResponseEvent != null)
                ResponseEvent(sender, ResponseTypeEnum.InterfaceSlidOutOfPlan);
        }

        /// <summary>
        /// Adds a "Solid" submenu when solids are selected. Its only entry is the delete entry in
        /// an unlocked model, so a locked model shows the header with an empty submenu.
        /// </summary>
        private void MenuContestualeSolid(ref ContextMenu context)
        {
            int count = ModelManagement.ModelSelector.CollectionsDirectSelected.Solids.Count;
            if (count > 0)
            {
                MenuItem menuSolid = new MenuItem();
                if (count > 1) { menuSolid.Header = "_Solid (" + count.ToString() + " objects selected)"; }
                else { menuSolid.Header = "_Solid (" + count.ToString() + " object selected)"; }

                MenuItem newSubItem;

                if (!model.IsLocked)
                {
                    newSubItem = new MenuItem();
                    newSubItem.Header = "_Delete selected objects";
                    newSubItem.Tag = ElementTypeEnum.Solid;
                    newSubItem.Click += CancellaElementiSelezionatiItem_Click;
                    menuSolid.Items.Add(newSubItem);
                    newSubItem = null;
                }

                context.Items.Add(menuSolid);
            }
        }
    }
}
