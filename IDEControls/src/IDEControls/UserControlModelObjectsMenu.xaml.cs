/*
 * Builds the right-click menu sections for selected arches, barrel vaults and cross vaults, and
 * handles the entries in them. Each MenuContestuale method reads the current direct selection and
 * adds one parent item headed by the element type and count. When the model is not locked, it
 * fills that item with submenus built from the caller's area-load, vault-load and masonry-material
 * templates, plus a delete entry. Each entry stores a template key or element type in its Tag and
 * points at a Click handler, which reads the Tag back and applies it to every element in the
 * selection at click time. Most handlers then recolor the view and call updateProperty_RaiseEvent,
 * and the vault-load handlers first ask for a height and work out each element's base from the Z
 * of its quads' nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModelLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Object = System.Object;
using System.Resources;
using EventLoggerAndDebug;
using Objects;
using UtilityLibrary;
using UtilityLibrary.Tipi;
namespace IDEcontrols
{
    /// <summary>
    /// Logica di interazione per userControlModel.xaml
    /// </summary>
    public partial class userControlModel : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Adds an "Arch" parent item only when at least one arch is directly selected. The three
        /// lists supply the templates shown as area loads, vault loads and materials. If the model
        /// is locked, the parent is still added but has no children, so it only shows the count.
        /// </summary>
        private void MenuContestualeArch(ref System.Windows.Controls.ContextMenu context, List<Objects.Template.TemplateBase> AreaLoads, List<Objects.Template.TemplateBase> VaultLoads, List<Objects.Template.TemplateBase> MasonryMaterials)
        {
            int NumeroArchi = ModelManagement.ModelSelector.CollectionsDirectSelected.Archs.Count;
            if (NumeroArchi > 0)
            {
                System.Windows.Controls.MenuItem Padre1 = new System.Windows.Controls.MenuItem();
                // With one arch the header reads "(1 object selected)"; with three it reads "(3
                // objects selected)". The leading underscore makes the next character the WPF
                // access key for the item.
                if (NumeroArchi > 1)
                {
                    Padre1.Header = "_Arch (" + NumeroArchi + " objects selected)";
                }
                else
                {
                    Padre1.Header = "_Arch (" + NumeroArchi + " object selected)";
                }

                if (model.IsLocked == false)
                {
                    #region area load

                    System.Windows.Controls.MenuItem itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Apply area load";

                    System.Windows.Controls.MenuItem itemArea2;
                    // UnloadBold, StessoMaterialeArchi, MaterialeComune and Material are shared by
                    // every section below, and each section resets them. In the load sections
                    // MaterialeComune stays false, so the bold test on each load entry never
                    // passes and UnloadBold stays false.
                    Boolean UnloadBold = false;
                    Boolean StessoMaterialeArchi = true;
                    Boolean MaterialeComune = false;
                    int Material = -1;
                    foreach (Objects.Template.TemplateBase AL in AreaLoads)
                    {
                        itemArea2 = new System.Windows.Controls.MenuItem();
                        itemArea2.Header = "_" + AL.Name;
                        // The template key is carried in Tag and read back with Convert.ToInt32 by
                        // the handler. Together with the current selection, that is all the state
                        // a click needs.
                        itemArea2.Tag = AL.Key;
                        itemArea2.Click += new RoutedEventHandler(AssegnaAreaLoadSuArchItem_Click);
                        if (MaterialeComune == true && AL.Key == Material)
                        {
                            UnloadBold = true;
                            itemArea2.FontWeight = FontWeights.Bold;
                        }

                        itemArea1.Items.Add(itemArea2);
                        itemArea2 = null;
                    }

                    // "Unload elements" is added after the templates with Tag 0 and uses the same
                    // area-load handler. For every selected arch, that handler therefore passes
                    // key 0 to SetAreaLoadElement.
                    itemArea2 = new System.Windows.Controls.MenuItem();
                    itemArea2.Header = "_Unload elements";
                    itemArea2.Tag = 0;
                    // After the loop above UnloadBold is still false, so this entry is drawn in
                    // bold.
                    if (UnloadBold == false) { itemArea2.FontWeight = FontWeights.Bold; }
                    itemArea2.Click += new RoutedEventHandler(AssegnaAreaLoadSuArchItem_Click);
                    itemArea1.Items.Add(itemArea2);
                    itemArea2 = null;

                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion

                    #region vault load

                    itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Apply vault load";

                    // Resetting here keeps values from the area-load section out of the vault-load
                    // section.
                    UnloadBold = false;
                    StessoMaterialeArchi = true;
                    MaterialeComune = false;
                    Material = -1;
                    foreach (Objects.Template.TemplateBase VL in VaultLoads)
                    {
                        itemArea2 = new System.Windows.Controls.MenuItem();
                        itemArea2.Header = "_" + VL.Name;
                        itemArea2.Tag = VL.Key;
                        itemArea2.Click += new RoutedEventHandler(AssegnaVaultLoadSuArchItem_Click);

                        if (MaterialeComune == true && VL.Key == Material)
                        {
                            UnloadBold = true;
                            itemArea2.FontWeight = FontWeights.Bold;
                        }

                        itemArea1.Items.Add(itemArea2);
                        itemArea2 = null;
                    }

                    itemArea2 = new System.Windows.Controls.MenuItem();
                    itemArea2.Header = "_Unload elements";
                    itemArea2.Tag = 0;
                    if (UnloadBold == false) { itemArea2.FontWeight = FontWeights.Bold; }
                    // Vault-load unloading has its own handler, which deletes the loads instead of
                    // applying key 0.
                    itemArea2.Click += new RoutedEventHandler(AssegnaNessunVaultLoadSuArchItem_Click);
                    itemArea1.Items.Add(itemArea2);
                    itemArea2 = null;

                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion

                    #region apply material

                    itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Apply material";

                    // Looks for a material shared by all selected arches. The first arch sets
                    // Material and clears StessoMaterialeArchi, and each later arch ANDs its key
                    // match into MaterialeComune. Example: keys 3, 3, 5 give Material 3 but
                    // MaterialeComune false, so nothing is bolded. Keys 3, 3 keep it true, so the
                    // material with key 3 is bolded.
                    StessoMaterialeArchi = true;
                    MaterialeComune = true;
                    Material = -1;
                    foreach (Objects.Arch AA in ModelManagement.ModelSelector.CollectionsDirectSelected.Archs.Collection.Values)
                    {
                        if (StessoMaterialeArchi == true)
                        {
                            Material = AA.MaterialKey;
                            StessoMaterialeArchi = false;
                        }
                        else
                            MaterialeComune = MaterialeComune && (AA.MaterialKey == Material);
                    }


                    // This section has one entry per masonry material and no unload entry. At most
                    // the material matching the common key is bolded.
                    foreach (Objects.Template.TemplateBase P in MasonryMaterials)
                    {
                        itemArea2 = new System.Windows.Controls.MenuItem();
                        itemArea2.Header = "_" + P.Name;
                        itemArea2.Tag = P.Key;
                        itemArea2.Click += new RoutedEventHandler(AssegnaMaterialeArchItem_Click);

                        if (MaterialeComune == true && P.Key == Material)
                        {
                            itemArea2.FontWeight = FontWeights.Bold;
                        }

                        itemArea1.Items.Add(itemArea2);
                        itemArea2 = null;
                    }

                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion

                    #region delete selection

                    itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Delete selected objects";
                    // Barrel vaults and cross vaults use the same delete handler, so Tag tells it
                    // the element type.
                    itemArea1.Tag = ElementTypeEnum.Arch;
                    itemArea1.Click += new RoutedEventHandler(CancellaElementiSelezionatiItem_Click);
                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion
                }

                // The parent is added after its children are built. With a locked model it is
                // added with no children at all.
                context.Items.Add(Padre1);
            }
        }

        /// <summary>
        /// Writes the chosen key into MaterialKey on every selected arch, then raises the update.
        /// Unlike the load handlers, it does not recolor the view first.
        /// </summary>
        private void AssegnaMaterialeArchItem_Click(object sender, RoutedEventArgs e)
        {
            int IndiceMateriale = Convert.ToInt32(((System.Windows.Controls.MenuItem)sender).Tag);

            foreach (Objects.Arch s in ModelManagement.ModelSelector.CollectionsDirectSelected.Archs.Collection.Values)
                s.MaterialKey = IndiceMateriale;
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Vault loads already on an arch are removed just before its new load is set, after the
        /// height dialog and any prompt.
        /// </summary>
        private void AssegnaVaultLoadSuArchItem_Click(object sender, RoutedEventArgs e)
        {
                // This is the vault-load template key chosen in the submenu.
                int IndiceMateriale = Convert.ToInt32(((System.Windows.Controls.MenuItem)sender).Tag);

                // The height dialog opens once for the whole selection. Any result other than true
                // leaves every arch unchanged.
                Load.WindowSetHeightVaultLoad PannelloControlloAltezzaVault = new Load.WindowSetHeightVaultLoad(true);
                if (PannelloControlloAltezzaVault.ShowDialog() != true)
                    return;
                // Salta turns off further prompts once the user answers Cancel.
                bool Salta = false;

                foreach (Objects.Arch E in ModelManagement.ModelSelector.CollectionsDirectSelected.Archs.Collection.Values)
                {
                    if (!Salta)
                        if (ModelManagement.Load.LoadElementOperations.GetVaultLoadElements(model.Collections, E).Count > 0)
                        {
                            MessageBoxResult Risposta = MessageBoxWindow.Show($"The element {E} is already subjected to a VaultLoad. Do you want to continue? Click on Cancel to ignore", Software.NameHiStrA, MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                            // Yes loads this arch and keeps asking for later ones. No leaves the
                            // loop: arches already handled keep their new loads, the rest stay
                            // untouched, and the recolor and update below still run. Cancel loads
                            // this arch and stops asking for the remaining ones.
                            if (Risposta == MessageBoxResult.No)
                                break;
                            else if (Risposta == MessageBoxResult.Cancel)
                            {
                                Salta = true;
                            }
                        }

                    // MaxZ is the lowest node Z over all of the arch's quads, and it serves as the
                    // arch's base. Enumerable.Min throws on an arch with no quads.
                    float MaxZ = E.QuadKeys.Min(qKey => (model.Collections.Quads[qKey]).getNodes().Min(no => no.Z));

                    // A relative height is added to the base: 50 over a base of 120 gives a top of
                    // 170. This branch does not check the value's sign.
                    if(PannelloControlloAltezzaVault.IsRelative) 
                    {
                        E.HeightTopVaultLoad = PannelloControlloAltezzaVault.unitsControlHeight.Value + MaxZ;
                        // Old vault loads are deleted only after the new top is accepted, so an
                        // arch rejected below keeps the loads it had.
                        ModelManagement.Load.LoadElementOperations.DeleteAllVaultLoads(model.Collections, E);
                        SetVaultLoadElement(E, IndiceMateriale);
                    }
                    else if (PannelloControlloAltezzaVault.unitsControlHeight.Value - MaxZ > 0)
                    {
                        // An absolute height must lie strictly above the base. With a base of 120,
                        // a value of 150 is accepted, while 120 or 100 gives a difference of 0 or
                        // -20 and falls to the warning.
                        E.HeightTopVaultLoad = PannelloControlloAltezzaVault.unitsControlHeight.Value;
                        ModelManagement.Load.LoadElementOperations.DeleteAllVaultLoads(model.Collections, E);
                        SetVaultLoadElement(E, IndiceMateriale);
                    }
                    else
                    {
                        MessageBoxWindow.Show($"Unable to assign VaultLoad to Vault ({E.Key}) because absolute" +
                            $" height H = {PannelloControlloAltezzaVault.unitsControlHeight.Value:F2} cm is minor than Z bottom plane of" +
                            $" Arch = {MaxZ:F2} cm",Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning);

                        // Only this arch is skipped; the rest of the selection is still processed.
                        continue;
                    }
                }
                // The view is recolored by loads and the update raised even if every arch was
                // rejected or the loop stopped on No.
                ColorAs(ViewColorElementEnum.Loads);
                updateProperty_RaiseEvent();
          
        }

        /// <summary>
        /// Removes all vault loads from every selected arch. It is called by the "Unload elements"
        /// entry.
        /// </summary>
        private void AssegnaNessunVaultLoadSuArchItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (Objects.Arch E in ModelManagement.ModelSelector.CollectionsDirectSelected.Archs.Collection.Values)
            {
                ModelManagement.Load.LoadElementOperations.DeleteAllVaultLoads(model.Collections, E);
            }
            // This runs after the deletions even when no arch had a vault load.
            ColorAs(ViewColorElementEnum.Loads);
            updateProperty_RaiseEvent();
        }

        private void AssegnaAreaLoadSuArchItem_Click(object sender, RoutedEventArgs e)
        {
            // This is the area-load template key, or 0 when the clicked entry is "Unload
            // elements".
            int IndiceMateriale = Convert.ToInt32(((System.Windows.Controls.MenuItem)sender).Tag);

            // The prompt rules match the vault-load handler, but there is no height dialog here.
            bool Salta = false;
            foreach (Objects.Arch A in ModelManagement.ModelSelector.CollectionsDirectSelected.Archs.Collection.Values)
            {
                if (!Salta)
                    if (ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(model.Collections, A).Count > 0)
                    {
                       // The prompt appears only for arches that already have at least one area
                       // load and only while Salta is false.
                       MessageBoxResult Risposta = MessageBoxWindow.Show($"The element {A} is already subjected to an AreaLoad. Do you want to continue?"+
                       $" Click on Cancel to ignore", Software.NameHiStrA, MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                       // No stops before this arch, so neither it nor any later arch is changed.
                       if (Risposta == MessageBoxResult.No)
                        break;
                        else if(Risposta == MessageBoxResult.Cancel)
                        {
                            Salta = true;
                        }
                    }
                // Reached for every arch visited unless the loop stopped on No. Any existing area
                // load is not removed here first, so what happens to it depends on
                // SetAreaLoadElement.
                SetAreaLoadElement(A, IndiceMateriale);
            }
            // Area loads recolor with byAreaLoad, whereas vault-load changes use Loads.
            ColorAs(ViewColorElementEnum.byAreaLoad);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Builds the same kind of section as the arch menu for barrel vaults, but with vault loads
        /// listed before area loads.
        /// </summary>
        private void MenuContestualeBarrelVault(ref System.Windows.Controls.ContextMenu context, List<Objects.Template.TemplateBase> AreaLoads, List<Objects.Template.TemplateBase> VaultLoads, List<Objects.Template.TemplateBase> MasonryMaterials)
        {
            int NumeroBarrelVaults = ModelManagement.ModelSelector.CollectionsDirectSelected.BarrelVaults.Count;
            if (NumeroBarrelVaults > 0)
            {
                System.Windows.Controls.MenuItem Padre1 = new System.Windows.Controls.MenuItem();
                if (NumeroBarrelVaults > 1)
                {
                    Padre1.Header = "_BarrelVault (" + NumeroBarrelVaults + " objects selected)";
                }
                else
                {
                    Padre1.Header = "_BarrelVault (" + NumeroBarrelVaults + " object selected)";
                }

                if (model.IsLocked == false)
                {
                    #region vault load

                    System.Windows.Controls.MenuItem itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Apply vault load";

                    System.Windows.Controls.MenuItem itemArea2;
                    Boolean UnloadBold = false;
                    // As in the arch menu, MaterialeComune stays false in this load section. No
                    // vault-load entry is bolded, and the unload entry is.
                    Boolean StessoMaterialeArchi = true;
                    Boolean MaterialeComune = false;
                    int Material = -1;
                    foreach (Objects.Template.TemplateBase VL in VaultLoads)
                    {
                        itemArea2 = new System.Windows.Controls.MenuItem();
                        itemArea2.Header = "_" + VL.Name;
                        itemArea2.Tag = VL.Key;
                        itemArea2.Click += new RoutedEventHandler(AssegnaVaultLoadSuBarrelVaultItem_Click);

                        if (MaterialeComune == true && VL.Key == Material)
                        {
                            UnloadBold = true;
                            itemArea2.FontWeight = FontWeights.Bold;
                        }

                        itemArea1.Items.Add(itemArea2);
                        itemArea2 = null;
                    }

                    itemArea2 = new System.Windows.Controls.MenuItem();
                    itemArea2.Header = "_Unload elements";
                    itemArea2.Tag = 0;
                    if (UnloadBold == false) { itemArea2.FontWeight = FontWeights.Bold; }
                    // Vault-load unloading goes to a handler that deletes every vault load on the
                    // selected barrel vaults.
                    itemArea2.Click += new RoutedEventHandler(AssegnaNessunVaultLoadSuBarrelVaultItem_Click);
                    itemArea1.Items.Add(itemArea2);
                    itemArea2 = null;

                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion

                    #region area load

                    itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Apply area load";

                    UnloadBold = false;
                    StessoMaterialeArchi = true;
                    MaterialeComune = false;
                    Material = -1;
                    foreach (Objects.Template.TemplateBase AL in AreaLoads)
                    {
                        itemArea2 = new System.Windows.Controls.MenuItem();
                        itemArea2.Header = "_" + AL.Name;
                        itemArea2.Tag = AL.Key;
                        itemArea2.Click += new RoutedEventHandler(AssegnaAreaLoadSuBarrelVaultItem_Click);
                        if (MaterialeComune == true && AL.Key == Material)
                        {
                            UnloadBold = true;
                            itemArea2.FontWeight = FontWeights.Bold;
                        }

                        itemArea1.Items.Add(itemArea2);
                        itemArea2 = null;
                    }

                    itemArea2 = new System.Windows.Controls.MenuItem();
                    itemArea2.Header = "_Unload elements";
                    itemArea2.Tag = 0;
                    if (UnloadBold == false) { itemArea2.FontWeight = FontWeights.Bold; }
                    // Area-load unloading reuses the apply handler with key 0, the same as for
                    // arches.
                    itemArea2.Click += new RoutedEventHandler(AssegnaAreaLoadSuBarrelVaultItem_Click);
                    itemArea1.Items.Add(itemArea2);
                    itemArea2 = null;

                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion

                    #region apply material

                    itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Apply material";

                    // Common-material scan over the selected barrel vaults, with the same rules as
                    // for arches: the first key sets Material, and any mismatch clears
                    // MaterialeComune.
                    StessoMaterialeArchi = true;
                    MaterialeComune = true;
                    Material = -1;
                    foreach (Objects.BarrelVault BVT in ModelManagement.ModelSelector.CollectionsDirectSelected.BarrelVaults.Collection.Values)
                    {
                        if (StessoMaterialeArchi == true)
                        {
                            Material = BVT.MaterialKey;
                            StessoMaterialeArchi = false;
                        }
                        else
                            MaterialeComune = MaterialeComune && (BVT.MaterialKey == Material);
                    }


                    foreach (Objects.Template.TemplateBase P in MasonryMaterials)
                    {
                        itemArea2 = new System.Windows.Controls.MenuItem();
                        itemArea2.Header = "_" + P.Name;
                        itemArea2.Tag = P.Key;
                        itemArea2.Click += new RoutedEventHandler(AssegnaMaterialeBarrelVaultItem_Click);

                        if (MaterialeComune == true && P.Key == Material)
                        {
                            itemArea2.FontWeight = FontWeights.Bold;
                        }

                        itemArea1.Items.Add(itemArea2);
                        itemArea2 = null;
                    }

                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion

                    #region delete selection

                    itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Delete selected objects";
                    // ElementTypeEnum.BarrelVault in Tag points the shared delete handler at
                    // barrel vaults.
                    itemArea1.Tag = ElementTypeEnum.BarrelVault;
                    itemArea1.Click += new RoutedEventHandler(CancellaElementiSelezionatiItem_Click);
                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion

                }

                // Added even when the model is locked, then with no children.
                context.Items.Add(Padre1);
            }
        }

        /// <summary>
        /// Like the arch version, this removes existing vault loads from a vault just before its
        /// new load is set. It also sets the bottom height to the base.
        /// </summary>
        private void AssegnaVaultLoadSuBarrelVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // This is the vault-load key chosen in the barrel-vault submenu.
            int IndiceMateriale = Convert.ToInt32(((System.Windows.Controls.MenuItem)sender).Tag);
            // As for arches, one dialog serves the whole selection, and any result other than true
            // changes nothing.
            Load.WindowSetHeightVaultLoad PannelloControlloAltezzaVault = new Load.WindowSetHeightVaultLoad(true);
            if (PannelloControlloAltezzaVault.ShowDialog() != true)
                return;
            // Yes, No and Cancel are handled the same way as in the arch handler.
            bool Salta = false;

            foreach (Objects.BarrelVault E in ModelManagement.ModelSelector.CollectionsDirectSelected.BarrelVaults.Collection.Values)
            {

                if (!Salta)
                    if (ModelManagement.Load.LoadElementOperations.GetVaultLoadElements(model.Collections, E).Count > 0)
                    {
                        MessageBoxResult Risposta = MessageBoxWindow.Show($"The element {E} is already subjected to a VaultLoad. Do you want" +
                        $" to continue? Click on Cancel to ignore", Software.NameHiStrA, MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                        // No leaves the loop, but the recolor and update after it still run.
                        if (Risposta == MessageBoxResult.No)
                            break;
                        else if(Risposta == MessageBoxResult.Cancel)
                        {
                            Salta = true;
                        }
                    }

                // The base is computed as for arches: the lowest node Z over all of the vault's
                // quads.
                float MaxZ = E.QuadKeys.Min(qKey => (model.Collections.Quads[qKey]).getNodes().Min(no => no.Z));
                if (PannelloControlloAltezzaVault.IsRelative)
                {
                    E.HeightTopVaultLoad = PannelloControlloAltezzaVault.unitsControlHeight.Value + MaxZ;
                    // In both accepted branches the bottom is the base. A relative height of 40
                    // over a base of 300 gives a bottom of 300 and a top of 340.
                    E.HeightBotVaultLoad = MaxZ;
                    ModelManagement.Load.LoadElementOperations.DeleteAllVaultLoads(model.Collections, E);
                    SetVaultLoadElement(E, IndiceMateriale);
                }
                else if (PannelloControlloAltezzaVault.unitsControlHeight.Value - MaxZ > 0)
                {
                    // An absolute height is accepted only if it is strictly above the base. Here
                    // the bottom stays at the base, not at the entered value.
                    E.HeightTopVaultLoad = PannelloControlloAltezzaVault.unitsControlHeight.Value;
                    E.HeightBotVaultLoad = MaxZ;

                    ModelManagement.Load.LoadElementOperations.DeleteAllVaultLoads(model.Collections, E);
                    SetVaultLoadElement(E, IndiceMateriale);
                }
                else
                {
                    MessageBoxWindow.Show($"Unable to assign VaultLoad to Vault ({E.Key}) because absolute height " +
                            $"H = {PannelloControlloAltezzaVault.unitsControlHeight.Value:F2} cm is lower than Z bottom " +
                            $"plane of Vault = {MaxZ:F2} cm", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning);

                    // The rejected vault keeps its old vault loads, because deletion happens only
                    // in the accepted branches.
                    continue;
                }
            }
            // The view is recolored and the update raised after the loop, whatever the outcome per
            // vault.
            ColorAs(ViewColorElementEnum.Loads);
            updateProperty_RaiseEvent();

        }

        /// <summary>
        /// Deletes every vault load on each selected barrel vault, then recolors and raises the
        /// update, even if none were present.
        /// </summary>
        private void AssegnaNessunVaultLoadSuBarrelVaultItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (Objects.BarrelVault E in ModelManagement.ModelSelector.CollectionsDirectSelected.BarrelVaults.Collection.Values)
            {
                ModelManagement.Load.LoadElementOperations.DeleteAllVaultLoads(model.Collections, E);
            }
            ColorAs(ViewColorElementEnum.Loads);
            updateProperty_RaiseEvent();
        }

        private void AssegnaAreaLoadSuBarrelVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // This is the area-load key, or 0 for "Unload elements".
            int IndiceMateriale = Convert.ToInt32(((System.Windows.Controls.MenuItem)sender).Tag);
            bool Salta = false;
            foreach (Objects.BarrelVault A in ModelManagement.ModelSelector.CollectionsDirectSelected.BarrelVaults.Collection.Values)
            {
                // Only barrel vaults that already carry an area load trigger the prompt, and only
                // until Cancel sets Salta.
                if (!Salta)
                    if (ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(model.Collections, A).Count > 0)
                    {
                        MessageBoxResult Risposta = MessageBoxWindow.Show($"The element {A} is already subjected to an AreaLoad. Do you want to" +
                                $" continue? Click on Cancel to ignore", Software.NameHiStrA, MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                        // No stops the loop before this vault, so this vault and the rest are not
                        // changed.
                        if (Risposta == MessageBoxResult.No)
                        break;
                        else if(Risposta == MessageBoxResult.Cancel)
                        {
                            Salta = true;
                        }
                    }

                // Existing area loads are not deleted here first, so their fate depends on
                // SetAreaLoadElement.
                SetAreaLoadElement(A, IndiceMateriale);
            }
            ColorAs(ViewColorElementEnum.byAreaLoad);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Writes the chosen material key into every selected barrel vault and raises the update
        /// without recoloring.
        /// </summary>
        private void AssegnaMaterialeBarrelVaultItem_Click(object sender, RoutedEventArgs e)
        {
            int IndiceMateriale = Convert.ToInt32(((System.Windows.Controls.MenuItem)sender).Tag);

            foreach (Objects.BarrelVault s in ModelManagement.ModelSelector.CollectionsDirectSelected.BarrelVaults.Collection.Values)
                s.MaterialKey = IndiceMateriale;
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Builds the cross-vault section with the same layout as the barrel-vault one: vault
        /// loads, area loads, materials, then delete.
        /// </summary>
        private void MenuContestualeCrossVault(ref System.Windows.Controls.ContextMenu context, List<Objects.Template.TemplateBase> AreaLoads, List<Objects.Template.TemplateBase> VaultLoads, List<Objects.Template.TemplateBase> MasonryMaterials)
        {
            int NumeroCrossVaults = ModelManagement.ModelSelector.CollectionsDirectSelected.CrossVaults.Count;
            if (NumeroCrossVaults > 0)
            {
                System.Windows.Controls.MenuItem Padre1 = new System.Windows.Controls.MenuItem();
                if (NumeroCrossVaults > 1)
                {
                    Padre1.Header = "_CrossVault (" + NumeroCrossVaults + " objects selected)";
                }
                else
                {
                    Padre1.Header = "_CrossVault (" + NumeroCrossVaults + " object selected)";
                }

                if (model.IsLocked == false)
                {
                    #region vault load

                    System.Windows.Controls.MenuItem itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Apply vault load";

                    System.Windows.Controls.MenuItem itemArea2;
                    Boolean UnloadBold = false;
                    Boolean StessoMaterialeArchi = true;
                    Boolean MaterialeComune = false;
                    int Material = -1;
                    foreach (Objects.Template.TemplateBase VL in VaultLoads)
                    {
                        itemArea2 = new System.Windows.Controls.MenuItem();
                        itemArea2.Header = "_" + VL.Name;
                        itemArea2.Tag = VL.Key;
                        itemArea2.Click += new RoutedEventHandler(AssegnaVaultLoadSuCrossVaultItem_Click);

                        if (MaterialeComune == true && VL.Key == Material)
                        {
                            UnloadBold = true;
                            itemArea2.FontWeight = FontWeights.Bold;
                        }

                        itemArea1.Items.Add(itemArea2);
                        itemArea2 = null;
                    }

                    itemArea2 = new System.Windows.Controls.MenuItem();
                    itemArea2.Header = "_Unload elements";
                    itemArea2.Tag = 0;
                    if (UnloadBold == false) { itemArea2.FontWeight = FontWeights.Bold; }
                    // This entry deletes vault loads, and it is also the handler the apply path
                    // calls to clear them.
                    itemArea2.Click += new RoutedEventHandler(AssegnaNessunVaultLoadSuCrossVaultItem_Click);
                    itemArea1.Items.Add(itemArea2);
                    itemArea2 = null;

                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion

                    #region area load

                    itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Apply area load";

                    UnloadBold = false;
                    StessoMaterialeArchi = true;
                    MaterialeComune = false;
                    Material = -1;
                    foreach (Objects.Template.TemplateBase AL in AreaLoads)
                    {
                        itemArea2 = new System.Windows.Controls.MenuItem();
                        itemArea2.Header = "_" + AL.Name;
                        itemArea2.Tag = AL.Key;
                        itemArea2.Click += new RoutedEventHandler(AssegnaAreaLoadSuCrossVaultItem_Click);
                        if (MaterialeComune == true && AL.Key == Material)
                        {
                            UnloadBold = true;
                            itemArea2.FontWeight = FontWeights.Bold;
                        }

                        itemArea1.Items.Add(itemArea2);
                        itemArea2 = null;
                    }

                    itemArea2 = new System.Windows.Controls.MenuItem();
                    itemArea2.Header = "_Unload elements";
                    itemArea2.Tag = 0;
                    if (UnloadBold == false) { itemArea2.FontWeight = FontWeights.Bold; }
                    // As in the other menus, area-load unloading passes key 0 to the apply
                    // handler.
                    itemArea2.Click += new RoutedEventHandler(AssegnaAreaLoadSuCrossVaultItem_Click);
                    itemArea1.Items.Add(itemArea2);
                    itemArea2 = null;

                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion

                    #region apply material

                    itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Apply material";

                    StessoMaterialeArchi = true;
                    MaterialeComune = true;
                    Material = -1;
                    // The first cross vault sets Material, and any later mismatch clears
                    // MaterialeComune. Only an exact match across the whole selection bolds a
                    // material.
                    foreach (Objects.CrossVault CV in ModelManagement.ModelSelector.CollectionsDirectSelected.CrossVaults.Collection.Values)
                    {
                        if (StessoMaterialeArchi == true)
                        {
                            Material = CV.MaterialKey;
                            StessoMaterialeArchi = false;
                        }
                        else
                            MaterialeComune = MaterialeComune && (CV.MaterialKey == Material);
                    }


                    foreach (Objects.Template.TemplateBase M in MasonryMaterials)
                    {
                        itemArea2 = new System.Windows.Controls.MenuItem();
                        itemArea2.Header = "_" + M.Name;
                        itemArea2.Tag = M.Key;
                        itemArea2.Click += new RoutedEventHandler(AssegnaMaterialeCrossVaultItem_Click);

                        if (MaterialeComune == true && M.Key == Material)
                        {
                            itemArea2.FontWeight = FontWeights.Bold;
                        }

                        itemArea1.Items.Add(itemArea2);
                        itemArea2 = null;
                    }

                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion

                    #region delete selection

                    itemArea1 = new System.Windows.Controls.MenuItem();
                    itemArea1.Header = "_Delete selected objects";
                    // ElementTypeEnum.CrossVault in Tag points the shared delete handler at cross
                    // vaults.
                    itemArea1.Tag = ElementTypeEnum.CrossVault;
                    itemArea1.Click += new RoutedEventHandler(CancellaElementiSelezionatiItem_Click);
                    Padre1.Items.Add(itemArea1);
                    itemArea1 = null;

                    #endregion
                }

                context.Items.Add(Padre1);
            }
        }

        /// <summary>
        /// Works differently from the arch and barrel-vault handlers. A helper check runs on the
        /// whole selection before the dialog, and existing vault loads are cleared for all selected
        /// cross vaults in one step before the loop, not one by one.
        /// </summary>
        private void AssegnaVaultLoadSuCrossVaultItem_Click(object sender, RoutedEventArgs e)
        {
            int IndiceMateriale = Convert.ToInt32(((System.Windows.Controls.MenuItem)sender).Tag);

            // The selected cross vaults are cast to Element for CheckIfLoadIsAlreadyApplied. If it
            // returns true, the handler ends before any dialog and changes nothing.
            if (CheckIfLoadIsAlreadyApplied(ModelManagement.ModelSelector.CollectionsDirectSelected.CrossVaults.Collection.Values.Select(o => (Element)o), IndiceMateriale, "VaultLoad"))
                return;

            // Cancelling this dialog also leaves every existing vault load in place, since
            // clearing happens after it.
            Load.WindowSetHeightVaultLoad PannelloControlloAltezzaVault = new Load.WindowSetHeightVaultLoad(true);
            if (PannelloControlloAltezzaVault.ShowDialog() != true)
                return;
            // Removal happens only after that check passes and the height dialog is confirmed,
            // so existing vault loads are cleared before the loop.
            AssegnaNessunVaultLoadSuCrossVaultItem_Click(sender, e);
            // The clearing call also recolors and raises an update, so on a confirmed run both
            // happen twice.
            foreach (Objects.CrossVault E in ModelManagement.ModelSelector.CollectionsDirectSelected.CrossVaults.Collection.Values)
            {
                // This prompt offers only an OK button, and the loop is left only if
                // MessageBoxWindow returns No.
                if (ModelManagement.Load.LoadElementOperations.GetVaultLoadElements(model.Collections, E).Count > 0)
                    if (MessageBoxWindow.Show($"The element {E} is already subjected to a VaultLoad. Do you want" +
                        $" to continue?", "", MessageBoxButton.OK, MessageBoxImage.Asterisk) == MessageBoxResult.No)
                        break;

                // The lowest node Z over all of the cross vault's quads.
                var MaxZ = E.QuadKeys.Min(qKey => (model.Collections.Quads[qKey]).getNodes().Min(no => no.Z));
                // With piedritti, the base is raised by their height: a lowest Z of 200 and
                // PiedrittiH of 150 give 350. Without them the base stays at 200.
                var _height = (E.HasPiedritti) ? MaxZ + E.PiedrittiH : MaxZ;

                // Relative heights start from the raised base: 50 over 350 gives a top of 400 and
                // a bottom of 350.
                if (PannelloControlloAltezzaVault.IsRelative)
                {
                    E.HeightTopVaultLoad = PannelloControlloAltezzaVault.unitsControlHeight.Value + _height;
                    E.HeightBotVaultLoad = _height;
                    SetVaultLoadElement(E, IndiceMateriale);
                }
                else if (PannelloControlloAltezzaVault.unitsControlHeight.Value - _height > 0)
                {
                    // The absolute check compares against _height, not just the quad base. With
                    // the 350 example, a value of 300 is rejected even though it is above the
                    // lowest node.
                    E.HeightTopVaultLoad = PannelloControlloAltezzaVault.unitsControlHeight.Value;
                    E.HeightBotVaultLoad = _height;
                    SetVaultLoadElement(E, IndiceMateriale);
                }
                else
                {
                    // The warning reports _height as the bottom plane, so it includes the
                    // piedritti height when there is one.
                    MessageBoxWindow.Show($"Unable to assign VaultLoad to CrossVault ({E.Key}) because absolute height H = " +
                        $"{PannelloControlloAltezzaVault.unitsControlHeight.Value:F2} cm is lower than Z bottom plane of Vault = " +
                        $"{_height:F2} cm", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning);

                    // A rejected cross vault has already lost its old vault loads in the clearing
                    // step and does not get a new one.
                    continue;
                }
            }
            ColorAs(ViewColorElementEnum.Loads);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Both the "Unload elements" entry and the apply handler's clearing step call this. Each
        /// call deletes every vault load on the selected cross vaults, then recolors and raises an
        /// update.
        /// </summary>
        private void AssegnaNessunVaultLoadSuCrossVaultItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (Objects.CrossVault E in ModelManagement.ModelSelector.CollectionsDirectSelected.CrossVaults.Collection.Values)
            {
                ModelManagement.Load.LoadElementOperations.DeleteAllVaultLoads(model.Collections, E);
            }
            ColorAs(ViewColorElementEnum.Loads);
            updateProperty_RaiseEvent();
        }

        private void AssegnaAreaLoadSuCrossVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // This is the area-load key, or 0 when the entry is "Unload elements".
            int IndiceMateriale = Convert.ToInt32(((System.Windows.Controls.MenuItem)sender).Tag);

            // Salta works as in the other area-load handlers: after Cancel, later cross vaults are
            // loaded without asking.
            bool Salta = false;
            foreach (Objects.CrossVault A in ModelManagement.ModelSelector.CollectionsDirectSelected.CrossVaults.Collection.Values)
            {
                if (!Salta)
                    if (ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(model.Collections, A).Count > 0)
                    {
                        MessageBoxResult Risposta = MessageBoxWindow.Show($"The element {A} is already subjected to an AreaLoad. Do you want to" +
                                $" continue? Click on Cancel to ignore", Software.NameHiStrA, MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                        // No stops before this cross vault, so earlier ones keep their new area
                        // loads and the rest stay as they were.
                        if (Risposta == MessageBoxResult.No)
                        break;
                        else if(Risposta == MessageBoxResult.Cancel)
                        {
                            Salta = true;
                        }
                    }

                // Area loads on cross vaults are applied directly, with no height dialog and no
                // deletion step first.
                SetAreaLoadElement(A, IndiceMateriale);
            }
            ColorAs(ViewColorElementEnum.byAreaLoad);
            updateProperty_RaiseEvent();
        }

        /// <summary>
        /// Writes the chosen material key into every selected cross vault and raises the update
        /// without recoloring.
        /// </summary>
        private void AssegnaMaterialeCrossVaultItem_Click(object sender, RoutedEventArgs e)
        {
            int IndiceMateriale = Convert.ToInt32(((System.Windows.Controls.MenuItem)sender).Tag);

            foreach (Objects.CrossVault s in ModelManagement.ModelSelector.CollectionsDirectSelected.CrossVaults.Collection.Values)
                s.MaterialKey = IndiceMateriale;
            updateProperty_RaiseEvent();
        }
    }
}
