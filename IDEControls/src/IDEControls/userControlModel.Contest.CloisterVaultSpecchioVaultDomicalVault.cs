/*
 * Builds the context-menu sections for selected CloisterVault, SpecchioVault and DomicalVault
 * objects, and handles the clicks on their entries. Each MenuContestuale method reads the current
 * direct selection for its vault type. If the model is unlocked, it adds a submenu with
 * vault-load, area-load, material and delete entries, and stores each template key in the entry's
 * Tag. The click handlers read that key back and walk the selection again. They write loads,
 * heights or material keys onto the selected vaults, then recolor the view where needed and raise
 * the property update. Handlers act on the selection as it is at click time, not on a copy taken
 * when the menu was built.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows.Input;

using System.Windows;
using System.Windows.Controls;

using UtilityLibrary.Tipi;

#endregion

namespace IDEcontrols
{
    /// <summary>
    /// Logica di contestuale
    /// 
    /// Qui vengono trattati i comandi contestuali applicabili agli oggetti 
    /// - CloisterVault
    /// - DomicalVault
    /// - SpecchioVault
    /// 
    /// </summary>
    public partial class userControlModel : UserControl
    {
        #region Contestuale CloisterVault

        /// <summary>
        /// Appends a CloisterVault submenu to context only when at least one CloisterVault is
        /// directly selected; with none, context is left as it was. The three template lists feed
        /// the vault-load, area-load and material submenus, one entry per template, in list order.
        /// When the model is locked, the submenu still appears with its count header but has no
        /// entries. Only the Items of the passed menu are changed; the ref parameter itself is
        /// never reassigned.
        /// </summary>
        private void MenuContestualeCloisterVault(ref ContextMenu context, List<Objects.Template.TemplateBase> AreaLoads, List<Objects.Template.TemplateBase> VaultLoads, List<Objects.Template.TemplateBase> MasonryMaterials)
        {
            // The count comes from the direct selection, the same collection that every
            // CloisterVault click handler below iterates when it runs.
            int n = ModelManagement.ModelSelector.CollectionsDirectSelected.CloisterVaults.Count;
            if (n > 0)
            {
                MenuItem thiscontext_iset = new MenuItem();

                // The header picks singular or plural from the count: 1 gives "(1 object
                // selected)" and 3 gives "(3 objects selected)". The leading underscore makes the
                // following letter the WPF access key, as in every header here.
                if (n > 1)
                    thiscontext_iset.Header = "_CloisterVault (" + n.ToString() + " objects selected)";
                else
                    thiscontext_iset.Header = "_CloisterVault (" + n.ToString() + " object selected)";

                // Every editing entry, delete included, is built only inside this branch, so a
                // locked model offers a header with no children.
                if (!(this.model.IsLocked))
                {
                    MenuItem item = new MenuItem();
                    item.Header = "_Apply vault load";

                    //calcolo se girano caratteristiche uguali su tutti gli oggetti (settaggio variabili)
                    bool first = true;
                    bool loadSelected = false;
                    bool allSameKey = false;
                    int finalkey_vl = -1;

                    // Each vault-load template becomes one entry whose Tag carries the template
                    // Key. AssegnaVaultLoadSuCloisterVaultItem_Click converts that Tag back to an
                    // int to know which load was picked.
                    foreach (Objects.Template.TemplateBase x in VaultLoads)
                    {
                        MenuItem subitem = new MenuItem();
                        subitem.Header = "_" + x.Name;
                        subitem.Tag = x.Key; //setto la chiave dell'opzione
                        subitem.Click += new RoutedEventHandler(AssegnaVaultLoadSuCloisterVaultItem_Click);

                        if (allSameKey && x.Key == finalkey_vl)
                        {
                            loadSelected = true;
                            subitem.FontWeight = System.Windows.FontWeights.Bold;
                        }

                        item.Items.Add(subitem);
                        subitem = null;
                    }

                    // The last entry of the vault-load list removes loads instead of assigning
                    // one. It is wired to AssegnaNessunVaultLoadSuCloisterVaultItem_Click, which
                    // never reads this Tag of 0.
                    MenuItem subitembis = new MenuItem();
                    subitembis.Header = "_Unload elements";
                    subitembis.Tag = 0;
                    if (!loadSelected)
                        subitembis.FontWeight = System.Windows.FontWeights.Bold;
                    subitembis.Click += new RoutedEventHandler(AssegnaNessunVaultLoadSuCloisterVaultItem_Click);
                    item.Items.Add(subitembis);
                    subitembis = null;

                    // The finished vault-load submenu is attached before the local is reused for
                    // the area-load submenu.
                    thiscontext_iset.Items.Add(item);
                    item = null;

                    // AREA LOAD

                    item = new MenuItem();
                    item.Header = "_Apply area load";

                    // The flags are reset before the area-load list, so nothing set while building
                    // the vault-load list carries over.
                    loadSelected = false;
                    first = true;
                    allSameKey = false;
                    finalkey_vl = -1;

                    // Area-load entries follow the same Tag-as-key pattern, with
                    // AssegnaAreaLoadSuCloisterVaultItem_Click as their handler.
                    foreach (Objects.Template.TemplateBase x in AreaLoads)
                    {
                        MenuItem subitem = new MenuItem();
                        subitem.Header = "_" + x.Name;
                        subitem.Tag = x.Key; //setto la chiave dell'opzione
                        subitem.Click += new RoutedEventHandler(AssegnaAreaLoadSuCloisterVaultItem_Click);

                        if (allSameKey && x.Key == finalkey_vl)
                        {
                            loadSelected = true;
                            subitem.FontWeight = System.Windows.FontWeights.Bold;
                        }

                        item.Items.Add(subitem);
                        subitem = null;
                    }

                    // The area-load Unload entry goes to the same handler as the area loads
                    // themselves. Clicking it runs AssegnaAreaLoadSuCloisterVaultItem_Click with
                    // key 0 from its Tag, including the per-vault prompts.
                    subitembis = new MenuItem();
                    subitembis.Header = "_Unload elements";
                    subitembis.Tag = 0;
                    if (!loadSelected)
                        subitembis.FontWeight = System.Windows.FontWeights.Bold;
                    subitembis.Click +=
                        new RoutedEventHandler(AssegnaAreaLoadSuCloisterVaultItem_Click);
                    item.Items.Add(subitembis);
                    subitembis = null;

                    thiscontext_iset.Items.Add(item);
                    item = null;

                    item = new MenuItem();
                    item.Header = "_Apply material";

                    //calcolo se girano caratteristiche uguali su tutti gli oggetti (settaggio variabili)
                    first = true;
                    // allSameKey starts true, so a single selected vault, or several sharing one
                    // key, leave it set. finalkeymat holds -1 only until the first vault is read.
                    allSameKey = true;
                    int finalkeymat = -1;
                    foreach (Objects.CloisterVault varObject in
                       ModelManagement.ModelSelector.CollectionsDirectSelected.CloisterVaults.Collection.Values)
                    {
                        // The first selected vault sets the reference material. Every other vault
                        // only narrows allSameKey, so one differing key clears it for good. For
                        // example, keys 3, 3, 5 give false. The selection holds at least one vault
                        // here because n > 0.
                        if (first)
                        {
                            finalkeymat = varObject.MaterialKey;
                            first = false;
                        }
                        else
                        {
                            allSameKey &= varObject.MaterialKey == finalkeymat;
                        }
                    }

                    // An entry is bold when every selected vault uses that material. For example,
                    // selected keys 7 and 7 make the template with Key 7 bold. Keys 7 and 9 make
                    // no entry bold, and so does a shared key that no template has.
                    foreach (Objects.Template.TemplateBase x in MasonryMaterials)
                    {
                        MenuItem subitem = new MenuItem();
                        subitem.Header = "_" + x.Name;
                        subitem.Tag = x.Key; //setto la chiave dell'opzione
                        subitem.Click += new RoutedEventHandler(AssegnaMaterialeCloisterVaultItem_Click);

                        if (allSameKey && x.Key == finalkeymat)
                        {
                            subitem.FontWeight = System.Windows.FontWeights.Bold;
                        }

                        item.Items.Add(subitem);
                        subitem = null;
                    }

                    thiscontext_iset.Items.Add(item);
                    item = null;

                    // All three vault menus in this code use the same delete handler; only the
                    // element type stored in the Tag differs.
                    item = new MenuItem();
                    item.Header = "_Delete selected objects";
                    item.Tag = ElementTypeEnum.CloisterVault; //setto il tipo di oggetto da cancellare
                    item.Click += new RoutedEventHandler(CancellaElementiSelezionatiItem_Click); //aggiungo eventhandler

                    thiscontext_iset.Items.Add(item);
                    item = null;
                }

                // The submenu is appended only after all its children are built, so it reaches
                // context complete.
                context.Items.Add(thiscontext_iset);
            }
        }

        /// <summary>
        /// Assegna un VaultLoad ai CloisterVaults 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaVaultLoadSuCloisterVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // Convert.ToInt32 turns the boxed Key stored in the Tag back into an int.
            int loadtmp_key = Convert.ToInt32(((MenuItem)sender).Tag); //chiave scelta

            // When CheckIfLoadIsAlreadyApplied returns true for the selected vaults and this key,
            // the handler returns before any dialog opens, and nothing changes.
            if (CheckIfLoadIsAlreadyApplied(ModelManagement.ModelSelector.CollectionsDirectSelected.CloisterVaults.Collection.Values.Select(o => (Objects.Element)o), loadtmp_key, "VaultLoad"))
                return;

            // The height dialog is modal. Closing it with any result other than true returns
            // before the deletion below, so existing loads stay.
            Load.WindowSetHeightVaultLoad windowHeight = new Load.WindowSetHeightVaultLoad(true);
            if (windowHeight.ShowDialog() != true) return;

            // Existing vault loads are removed after the height dialog is confirmed. This
            // happens only after the check above has passed.
            AssegnaNessunVaultLoadSuCloisterVaultItem_Click(sender, e); //delete degli eventuali carichi dagli oggetti

            // After a Cancel answer this becomes true and suppresses every later prompt in this
            // pass; the remaining vaults are still processed.
            bool quitModifingOthersElements = false;
            foreach (Objects.CloisterVault cv in ModelManagement.ModelSelector.CollectionsDirectSelected.CloisterVaults.Collection.Values)
            {
                // The prompt is per vault. No leaves the loop at once, so this vault and the ones
                // after it get no new load, while earlier ones keep theirs. Cancel goes on with
                // this vault and silences later prompts. Yes simply goes on.
                if (!quitModifingOthersElements && (ModelManagement.Load.LoadElementOperations.GetVaultLoadElements(this.model.Collections, cv).Count > 0))
                {
                    System.Windows.MessageBoxResult res = EventLoggerAndDebug.MessageBoxWindow.Show(
                        string.Format("The element {0} is already subjected to a VaultLoad. Do you want to continue? Click on Cancel to ignore", cv),
                        UtilityLibrary.Software.NameHiStrA,
                        System.Windows.MessageBoxButton.YesNoCancel,
                        System.Windows.MessageBoxImage.Asterisk,
                        System.Windows.MessageBoxResult.OK);
                    if (res == System.Windows.MessageBoxResult.No)
                        break;
                    else if (res == System.Windows.MessageBoxResult.Cancel)
                        quitModifingOthersElements = true;
                }

                //trova la mininima altezza degli step
                float minsteph = cv.QuadKeys.Min(qKey => this.model.Collections.Quads[qKey].getNodes().Min(o => o.Z));

                // The load base is the lowest node Z over every quad the vault references, raised
                // by PiedrittiH when the vault has piedritti. For example, nodes at 300 and 320
                // with PiedrittiH 50 give 350; without piedritti the base stays 300.
                // Enumerable.Min throws on an empty sequence, so a vault with no QuadKeys, or a
                // quad with no nodes, raises an exception out of this handler.
                float lowestStep = cv.HasPiedritti ? minsteph + cv.PiedrittiH : minsteph;

                // Relative mode treats the dialog value as a thickness above the base. With 40 and
                // lowestStep 350, the top becomes 390 and the bottom 350.
                if (windowHeight.IsRelative)//Add height to lowest plane
                {
                    cv.HeightTopVaultLoad = windowHeight.unitsControlHeight.Value + lowestStep;
                    cv.HeightBotVaultLoad = lowestStep;
                    SetVaultLoadElement(cv, loadtmp_key);
                }
                else//Hver specify absolute total height of the vaultload  
                {
                    // Absolute mode treats the value as the top elevation and accepts it only when
                    // it is strictly above the base. With lowestStep 350, 420 sets top 420 and
                    // bottom 350. A value of 350 or less shows the message, skips only this vault
                    // and leaves its heights unchanged, and the loop goes on.
                    if (windowHeight.unitsControlHeight.Value - lowestStep > 0f)
                    {
                        cv.HeightTopVaultLoad = windowHeight.unitsControlHeight.Value;
                        cv.HeightBotVaultLoad = lowestStep;
                        SetVaultLoadElement(cv, loadtmp_key);
                    }
                    else
                    {
                        EventLoggerAndDebug.MessageBoxWindow.Show(
                        $"Unable to assign VaultLoad to CloisterVault ({cv.Key.ToString()}) because absolute height H = {windowHeight.unitsControlHeight.Value.ToString("F2")} cm is lower than Z bottom plane of Vault = {lowestStep.ToString("F2")} cm",
                        UtilityLibrary.Software.NameHiStrA,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Exclamation,
                        System.Windows.MessageBoxResult.OK);
                    }
                }            
            }

            // These calls run once after the loop, besides the run inside the deletion call above.
            // They run even when No stopped the loop early or every vault was rejected.
            ColorAs(ViewColorElementEnum.VaultLoad, true); //colta solo se i quad non hanno carichi
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// Elimina tutti i VaultLoad dai CloisterVault 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaNessunVaultLoadSuCloisterVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // Every directly selected CloisterVault is cleared, with no prompt and no key check.
            // The sender's Tag is not read, so the Unload entry and the call from the assign
            // handler behave the same.
            foreach (Objects.CloisterVault b in ModelManagement.ModelSelector.CollectionsDirectSelected.CloisterVaults.Collection.Values)
            {
                //ripulisco
                ModelManagement.Load.LoadElementOperations.DeleteAllVaultLoads(this.model.Collections, b);
            }
            // Recoloring and the update event run even when the selection is empty.
            ColorAs(ViewColorElementEnum.VaultLoad, true); //colora solo se i quad non hanno carichi
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// Assegna un AreaLoad ai CloisterVaults 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaAreaLoadSuCloisterVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // The key comes from an area-load template entry, or from the Unload entry, whose Tag
            // is 0.
            int loadtmp_key = Convert.ToInt32(((MenuItem)sender).Tag); //chiave scelta

            // Unlike the vault-load handler, this one has no height dialog, no
            // CheckIfLoadIsAlreadyApplied call and no prior deletion. Existing area loads only
            // show up through the prompt below.
            bool quitModifingOthersElements = false;
            foreach (Objects.CloisterVault cv in ModelManagement.ModelSelector.CollectionsDirectSelected.CloisterVaults.Collection.Values)
            {
                // No ends the loop before SetAreaLoadElement runs for this vault. Cancel keeps
                // assigning to this vault and all later ones without asking again.
                if (!quitModifingOthersElements && (ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(this.model.Collections, cv).Count > 0))
                {
                    System.Windows.MessageBoxResult res = EventLoggerAndDebug.MessageBoxWindow.Show(
                        string.Format("The element {0} is already subjected to an AreaLoad. Do you want to continue? Click on Cancel to ignore", cv),
                        UtilityLibrary.Software.NameHiStrA,
                        System.Windows.MessageBoxButton.YesNoCancel,
                        System.Windows.MessageBoxImage.Asterisk,
                        System.Windows.MessageBoxResult.OK);
                    if (res == System.Windows.MessageBoxResult.No)
                        break;
                    else if (res == System.Windows.MessageBoxResult.Cancel)
                        quitModifingOthersElements = true;
                }

                // Reached for every vault unless No was chosen, whether or not the vault already
                // had an area load.
                SetAreaLoadElement(cv, loadtmp_key);
            }

            // Recolors by area load after the loop, even when it stopped early.
            ColorAs(ViewColorElementEnum.byAreaLoad, true);
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// Assegna un materiale ai CloisterVaults
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaMaterialeCloisterVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the Key of the material template chosen from the material submenu.
            int loadtmp_key = Convert.ToInt32(((MenuItem)sender).Tag); //chiave scelta
            // Every selected vault gets the same MaterialKey with no prompt. The next time the
            // menu opens, the matching material is shown bold because all keys now agree.
            foreach (Objects.CloisterVault nd in
                ModelManagement.ModelSelector.CollectionsDirectSelected.CloisterVaults.Collection.Values)
            {
                nd.MaterialKey = loadtmp_key;
            }
            // A material change raises the update event but does not call ColorAs.
            updateProperty_RaiseEvent();
        }

        #endregion

        #region Contestuale SpecchioVault

        /// <summary>
        /// Builds the SpecchioVault submenu in the same shape as the CloisterVault one: a count
        /// header, then vault-load, area-load, material and delete entries, but only while the
        /// model is unlocked. The entries are wired to the SpecchioVault handlers below, which read
        /// the SpecchioVaults selection again at click time.
        /// </summary>
        private void MenuContestualeSpecchioVault(ref ContextMenu context, List<Objects.Template.TemplateBase> AreaLoads, List<Objects.Template.TemplateBase> VaultLoads, List<Objects.Template.TemplateBase> MasonryMaterials)
        {
            // n counts the directly selected SpecchioVaults; zero leaves context unchanged.
            int n = ModelManagement.ModelSelector.CollectionsDirectSelected.SpecchioVaults.Count;
            if (n > 0)
            {
                MenuItem thiscontext_iset = new MenuItem();

                if (n > 1)
                    thiscontext_iset.Header = "_SpecchioVault (" + n.ToString() + " objects selected)";
                else
                    thiscontext_iset.Header = "_SpecchioVault (" + n.ToString() + " object selected)";

                // A locked model gives the header alone.
                if (!(this.model.IsLocked))
                {
                    MenuItem item = new MenuItem();
                    item.Header = "_Apply vault load";

                    //calcolo se girano caratteristiche uguali su tutti gli oggetti (settaggio variabili)
                    bool first = true;
                    bool loadSelected = false;
                    bool allSameKey = false;
                    int finalkey_vl = -1;

                    // The Tag holds the template Key that
                    // AssegnaVaultLoadSuSpecchioVaultItem_Click reads back.
                    foreach (Objects.Template.TemplateBase x in VaultLoads)
                    {
                        MenuItem subitem = new MenuItem();
                        subitem.Header = "_" + x.Name;
                        subitem.Tag = x.Key; //setto la chiave dell'opzione
                        subitem.Click += new RoutedEventHandler(AssegnaVaultLoadSuSpecchioVaultItem_Click);

                        if (allSameKey && x.Key == finalkey_vl)
                        {
                            loadSelected = true;
                            subitem.FontWeight = System.Windows.FontWeights.Bold;
                        }

                        item.Items.Add(subitem);
                        subitem = null;
                    }

                    // Unload goes to AssegnaNessunVaultLoadSuSpecchioVaultItem_Click, which
                    // removes vault loads from every selected SpecchioVault and ignores this Tag.
                    MenuItem subitembis = new MenuItem();
                    subitembis.Header = "_Unload elements";
                    subitembis.Tag = 0;
                    if (!loadSelected)
                        subitembis.FontWeight = System.Windows.FontWeights.Bold;
                    subitembis.Click += new RoutedEventHandler(AssegnaNessunVaultLoadSuSpecchioVaultItem_Click);
                    item.Items.Add(subitembis);
                    subitembis = null;

                    thiscontext_iset.Items.Add(item);
                    item = null;

                    item = new MenuItem();
                    item.Header = "_Apply area load";

                    loadSelected = false;
                    first = true;
                    allSameKey = false;
                    finalkey_vl = -1;

                    foreach (Objects.Template.TemplateBase x in AreaLoads)
                    {
                        MenuItem subitem = new MenuItem();
                        subitem.Header = "_" + x.Name;
                        subitem.Tag = x.Key; //setto la chiave dell'opzione
                        subitem.Click += new RoutedEventHandler(AssegnaAreaLoadSuSpecchioVaultItem_Click);

                        if (allSameKey && x.Key == finalkey_vl)
                        {
                            loadSelected = true;
                            subitem.FontWeight = System.Windows.FontWeights.Bold;
                        }

                        item.Items.Add(subitem);
                        subitem = null;
                    }

                    // This Unload entry reuses the area-load handler, which receives key 0 from
                    // its Tag.
                    subitembis = new MenuItem();
                    subitembis.Header = "_Unload elements";
                    subitembis.Tag = 0;
                    if (!loadSelected)
                        subitembis.FontWeight = System.Windows.FontWeights.Bold;
                    subitembis.Click +=
                        new RoutedEventHandler(AssegnaAreaLoadSuSpecchioVaultItem_Click);
                    item.Items.Add(subitembis);
                    subitembis = null;

                    thiscontext_iset.Items.Add(item);
                    item = null;

                    item = new MenuItem();
                    item.Header = "_Apply material";

                    //calcolo se girano caratteristiche uguali su tutti gli oggetti (settaggio variabili)
                    first = true;
                    // Starting true means a single selected vault always counts as uniform.
                    allSameKey = true;
                    int finalkeymat = -1;
                    foreach (Objects.SpecchioVault varObject in
                       ModelManagement.ModelSelector.CollectionsDirectSelected.SpecchioVaults.Collection.Values)
                    {
                        // The first vault sets the reference material, and any later difference
                        // clears allSameKey.
                        if (first)
                        {
                            finalkeymat = varObject.MaterialKey;
                            first = false;
                        }
                        else
                        {
                            allSameKey &= varObject.MaterialKey == finalkeymat;
                        }
                    }

                    // Bold marks the template whose Key matches the shared material. With mixed
                    // keys, such as 2 and 4, no entry is bold.
                    foreach (Objects.Template.TemplateBase x in MasonryMaterials)
                    {
                        MenuItem subitem = new MenuItem();
                        subitem.Header = "_" + x.Name;
                        subitem.Tag = x.Key; //setto la chiave dell'opzione
                        subitem.Click += new RoutedEventHandler(AssegnaMaterialeSpecchioVaultItem_Click);

                        if (allSameKey && x.Key == finalkeymat)
                        {
                            subitem.FontWeight = System.Windows.FontWeights.Bold;
                        }

                        item.Items.Add(subitem);
                        subitem = null;
                    }

                    thiscontext_iset.Items.Add(item);
                    item = null;

                    item = new MenuItem();
                    item.Header = "_Delete selected objects";
                    // The SpecchioVault type in the Tag tells the shared delete handler which
                    // selected kind to remove.
                    item.Tag = ElementTypeEnum.SpecchioVault; //setto il tipo di oggetto da cancellare
                    item.Click += new RoutedEventHandler(CancellaElementiSelezionatiItem_Click); //aggiungo eventhandler

                    thiscontext_iset.Items.Add(item);
                    item = null;
                }

                // Attached only when at least one SpecchioVault is selected.
                context.Items.Add(thiscontext_iset);
            }
        }

        /// <summary>
        /// Assegna un VaultLoad ai SpecchioVaults 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaVaultLoadSuSpecchioVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is converted back to the chosen template Key.
            int loadtmp_key = Convert.ToInt32(((MenuItem)sender).Tag); //chiave scelta

            // A true result from the shared check ends the click with no dialog and no changes.
            if (CheckIfLoadIsAlreadyApplied(ModelManagement.ModelSelector.CollectionsDirectSelected.SpecchioVaults.Collection.Values.Select(o => (Objects.Element)o), loadtmp_key, "VaultLoad"))
                return;

            Load.WindowSetHeightVaultLoad windowHeight = new Load.WindowSetHeightVaultLoad(true);
            // Cancelling the height dialog returns before the deletion below, so existing loads
            // survive.
            if (windowHeight.ShowDialog() != true) return;

            // Existing vault loads are removed after the height dialog is confirmed.
            AssegnaNessunVaultLoadSuSpecchioVaultItem_Click(sender, e); //delete degli eventuali carichi dagli oggetti

            // Unlike the CloisterVault and DomicalVault handlers, this loop asks nothing. Each
            // selected SpecchioVault is processed, with no prompt about existing vault loads and
            // no early stop.
            foreach (Objects.SpecchioVault sv in ModelManagement.ModelSelector.CollectionsDirectSelected.SpecchioVaults.Collection.Values)
            {
                //trova la mininima altezza degli step
                float minsteph = sv.QuadKeys.Min(qKey => this.model.Collections.Quads[qKey].getNodes().Min(o => o.Z));

                // The base is the minimum node Z across the vault's quads, plus PiedrittiH when
                // the vault has piedritti. For example, a minimum of 120 with PiedrittiH 30 gives
                // 150. An empty QuadKeys makes Min throw.
                float lowestStep = (sv.HasPiedritti) ? minsteph + sv.PiedrittiH : minsteph;

                // In relative mode, top = value + lowestStep, so 60 over a base of 150 gives a top
                // of 210 and a bottom of 150.
                if (windowHeight.IsRelative)//Add height to lowest plane
                {
                    sv.HeightTopVaultLoad = windowHeight.unitsControlHeight.Value + lowestStep;
                    sv.HeightBotVaultLoad = lowestStep;
                    SetVaultLoadElement(sv, loadtmp_key);
                }
                else//Hver specify absolute total height of the vaultload  
                {
                    // In absolute mode the value must exceed the base. 140 against 150 fails: the
                    // message is shown for this vault only, and its heights and load are left as
                    // they were.
                    if (windowHeight.unitsControlHeight.Value - lowestStep > 0f)
                    {
                        sv.HeightTopVaultLoad = windowHeight.unitsControlHeight.Value;
                        sv.HeightBotVaultLoad = lowestStep;
                        SetVaultLoadElement(sv, loadtmp_key);
                    }
                    else
                    {
                        EventLoggerAndDebug.MessageBoxWindow.Show(
                        $"Unable to assign VaultLoad to SpecchioVault ({sv.Key.ToString()}) because absolute height H = {windowHeight.unitsControlHeight.Value.ToString("F2")} cm is lower than Z bottom plane of Vault = {lowestStep.ToString("F2")} cm",
                        UtilityLibrary.Software.NameHiStrA,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Exclamation,
                        System.Windows.MessageBoxResult.OK);
                    }
                }
            }

            // Runs after every vault is handled, including those rejected in absolute mode.
            ColorAs(ViewColorElementEnum.VaultLoad, true); //colta solo se i quad non hanno carichi
            updateProperty_RaiseEvent();

        }
        /// <summary>
        /// Elimina tutti i VaultLoad dai SpecchioVaults 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaNessunVaultLoadSuSpecchioVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // Clears vault loads from all selected SpecchioVaults. It is also the first step of
            // the assign handler above, once the height dialog is confirmed.
            foreach (Objects.SpecchioVault b in
                ModelManagement.ModelSelector.CollectionsDirectSelected.SpecchioVaults.Collection.Values)
            {
                //ripulisco
                ModelManagement.Load.LoadElementOperations.DeleteAllVaultLoads(this.model.Collections, b);
            }

            // Recolors by vault load and raises the update, even with an empty selection.
            ColorAs(ViewColorElementEnum.VaultLoad, true); //colta solo se i quad non hanno carichi
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// Assegna un AreaLoad ai SpecchioVaults 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaAreaLoadSuSpecchioVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // The key comes from an area-load entry, or is 0 from the Unload entry.
            int loadtmp_key = Convert.ToInt32(((MenuItem)sender).Tag); //chiave scelta

            bool quitModifingOthersElements = false;
            // Each selected SpecchioVault that already has area loads triggers a prompt until
            // Cancel silences them. No stops the loop.
            foreach (Objects.SpecchioVault cv in ModelManagement.ModelSelector.CollectionsDirectSelected.SpecchioVaults.Collection.Values)
            {
                if (!quitModifingOthersElements && (ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(this.model.Collections, cv).Count > 0))
                {
                    System.Windows.MessageBoxResult res = EventLoggerAndDebug.MessageBoxWindow.Show(
                        string.Format("The element {0} is already subjected to an AreaLoad. Do you want to continue? Click on Cancel to ignore", cv),
                        UtilityLibrary.Software.NameHiStrA,
                        System.Windows.MessageBoxButton.YesNoCancel,
                        System.Windows.MessageBoxImage.Asterisk,
                        System.Windows.MessageBoxResult.OK);
                    if (res == System.Windows.MessageBoxResult.No)
                        break;
                    else if (res == System.Windows.MessageBoxResult.Cancel)
                        quitModifingOthersElements = true;
                }

                // Assigns the key to this vault; vaults after a No answer are never reached.
                SetAreaLoadElement(cv, loadtmp_key);
            }

            // Recoloring by area load runs once, after the loop.
            ColorAs(ViewColorElementEnum.byAreaLoad, true);
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// Assegna un materiale ai SpecchioVaults
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaMaterialeSpecchioVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // The Tag carries the chosen material template Key.
            int loadtmp_key = Convert.ToInt32(((MenuItem)sender).Tag); //chiave scelta
            // All selected SpecchioVaults take the chosen MaterialKey without confirmation.
            foreach (Objects.SpecchioVault nd in
                ModelManagement.ModelSelector.CollectionsDirectSelected.SpecchioVaults.Collection.Values)
            {
                nd.MaterialKey = loadtmp_key;
            }
            // Only the update event is raised; the view is not recolored here.
            updateProperty_RaiseEvent();
        }

        #endregion

        #region Contestuale DomicalVault

        /// <summary>
        /// Builds the DomicalVault submenu with the same layout and rules as the other two vault
        /// types. Its handlers are the DomicalVault ones below, and its delete entry tags
        /// DomicalVault.
        /// </summary>
        private void MenuContestualeDomicalVault(ref ContextMenu context, List<Objects.Template.TemplateBase> AreaLoads, List<Objects.Template.TemplateBase> VaultLoads, List<Objects.Template.TemplateBase> MasonryMaterials)
        {
            // n counts the directly selected DomicalVaults; with zero, nothing is appended.
            int n = ModelManagement.ModelSelector.CollectionsDirectSelected.DomicalVaults.Count;
            if (n > 0)
            {
                MenuItem thiscontext_iset = new MenuItem();

                if (n > 1)
                    thiscontext_iset.Header = "_DomicalVault (" + n.ToString() + " objects selected)";
                else
                    thiscontext_iset.Header = "_DomicalVault (" + n.ToString() + " object selected)";

                // With the model locked, only the count header is added.
                if (!(this.model.IsLocked))
                {
                    MenuItem item = new MenuItem();
                    item.Header = "_Apply vault load";

                    //calcolo se girano caratteristiche uguali su tutti gli oggetti (settaggio variabili)
                    bool first = true;
                    bool loadSelected = false;
                    bool allSameKey = false;
                    int finalkey_vl = -1;

                    // Each vault-load template entry stores its Key in the Tag for
                    // AssegnaVaultLoadSuDomicalVaultItem_Click.
                    foreach (Objects.Template.TemplateBase x in VaultLoads)
                    {
                        MenuItem subitem = new MenuItem();
                        subitem.Header = "_" + x.Name;
                        subitem.Tag = x.Key; //setto la chiave dell'opzione
                        subitem.Click += new RoutedEventHandler(AssegnaVaultLoadSuDomicalVaultItem_Click);

                        if (allSameKey && x.Key == finalkey_vl)
                        {
                            loadSelected = true;
                            subitem.FontWeight = System.Windows.FontWeights.Bold;
                        }

                        item.Items.Add(subitem);
                        subitem = null;
                    }

                    // Unload calls AssegnaNessunVaultLoadSuDomicalVaultItem_Click, which clears
                    // vault loads from the whole selection and does not read the Tag.
                    MenuItem subitembis = new MenuItem();
                    subitembis.Header = "_Unload elements";
                    subitembis.Tag = 0;
                    if (!loadSelected)
                        subitembis.FontWeight = System.Windows.FontWeights.Bold;
                    subitembis.Click += new RoutedEventHandler(AssegnaNessunVaultLoadSuDomicalVaultItem_Click);
                    item.Items.Add(subitembis);
                    subitembis = null;

                    thiscontext_iset.Items.Add(item);
                    item = null;

                    item = new MenuItem();
                    item.Header = "_Apply area load";

                    loadSelected = false;
                    first = true;
                    allSameKey = false;
                    finalkey_vl = -1;

                    // Area-load entries hand their Key to AssegnaAreaLoadSuDomicalVaultItem_Click.
                    foreach (Objects.Template.TemplateBase x in AreaLoads)
                    {
                        MenuItem subitem = new MenuItem();
                        subitem.Header = "_" + x.Name;
                        subitem.Tag = x.Key; //setto la chiave dell'opzione
                        subitem.Click += new RoutedEventHandler(AssegnaAreaLoadSuDomicalVaultItem_Click);

                        if (allSameKey && x.Key == finalkey_vl)
                        {
                            loadSelected = true;
                            subitem.FontWeight = System.Windows.FontWeights.Bold;
                        }

                        item.Items.Add(subitem);
                        subitem = null;
                    }

                    // This Unload entry shares the area-load handler and passes key 0 through its
                    // Tag.
                    subitembis = new MenuItem();
                    subitembis.Header = "_Unload elements";
                    subitembis.Tag = 0;
                    if (!loadSelected)
                        subitembis.FontWeight = System.Windows.FontWeights.Bold;
                    subitembis.Click +=
                        new RoutedEventHandler(AssegnaAreaLoadSuDomicalVaultItem_Click);
                    item.Items.Add(subitembis);
                    subitembis = null;

                    thiscontext_iset.Items.Add(item);
                    item = null;

                    item = new MenuItem();
                    item.Header = "_Apply material";

                    //calcolo se girano caratteristiche uguali su tutti gli oggetti (settaggio variabili)
                    first = true;
                    // The first DomicalVault sets the reference key, and allSameKey stays true for
                    // a single selection.
                    allSameKey = true;
                    int finalkeymat = -1;
                    foreach (Objects.DomicalVault varObject in
                       ModelManagement.ModelSelector.CollectionsDirectSelected.DomicalVaults.Collection.Values)
                    {
                        // The first vault sets the reference material, and one mismatch clears
                        // allSameKey.
                        if (first)
                        {
                            finalkeymat = varObject.MaterialKey;
                            first = false;
                        }
                        else
                        {
                            allSameKey &= varObject.MaterialKey == finalkeymat;
                        }
                    }

                    // A material is bold only when all selected DomicalVaults share its Key; a
                    // mixed selection leaves every material entry plain.
                    foreach (Objects.Template.TemplateBase x in MasonryMaterials)
                    {
                        MenuItem subitem = new MenuItem();
                        subitem.Header = "_" + x.Name;
                        subitem.Tag = x.Key; //setto la chiave dell'opzione
                        subitem.Click += new RoutedEventHandler(AssegnaMaterialeDomicalVaultItem_Click);

                        if (allSameKey && x.Key == finalkeymat)
                        {
                            subitem.FontWeight = System.Windows.FontWeights.Bold;
                        }

                        item.Items.Add(subitem);
                        subitem = null;
                    }

                    thiscontext_iset.Items.Add(item);
                    item = null;

                    item = new MenuItem();
                    item.Header = "_Delete selected objects";
                    // The DomicalVault type in the Tag is what the shared delete handler receives.
                    item.Tag = ElementTypeEnum.DomicalVault; //setto il tipo di oggetto da cancellare
                    item.Click += new RoutedEventHandler(CancellaElementiSelezionatiItem_Click); //aggiungo eventhandler

                    thiscontext_iset.Items.Add(item);
                    item = null;
                }

                // The complete submenu is added last, after all its children.
                context.Items.Add(thiscontext_iset);
            }
        }

        /// <summary>
        /// Assegna un VaultLoad ai DomicalVaults
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaVaultLoadSuDomicalVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is converted back to the template Key chosen in the vault-load submenu.
            int loadtmp_key = Convert.ToInt32(((MenuItem)sender).Tag); //chiave scelta

            // When the shared check returns true, the handler stops before the dialog and changes
            // nothing.
            if (CheckIfLoadIsAlreadyApplied(ModelManagement.ModelSelector.CollectionsDirectSelected.DomicalVaults.Collection.Values.Select(o => (Objects.Element)o), loadtmp_key, "VaultLoad"))
                return;

            Load.WindowSetHeightVaultLoad windowHeight = new Load.WindowSetHeightVaultLoad(true);
            // A dialog result other than true ends the click before any load is deleted.
            if (windowHeight.ShowDialog() != true) return;

            // Existing vault loads are removed after the height dialog is confirmed.
            AssegnaNessunVaultLoadSuDomicalVaultItem_Click(sender, e); //delete degli eventuali carichi dagli oggetti

            // Set by a Cancel answer, this stops later prompts while the loop keeps assigning.
            bool quitModifingOthersElements = false;
            foreach (Objects.DomicalVault cv in ModelManagement.ModelSelector.CollectionsDirectSelected.DomicalVaults.Collection.Values)
            {
                // No breaks out, leaving this and later vaults without a new load. Cancel or Yes
                // goes on with this vault.
                if (!quitModifingOthersElements && (ModelManagement.Load.LoadElementOperations.GetVaultLoadElements(this.model.Collections, cv).Count > 0))
                {
                    System.Windows.MessageBoxResult res = EventLoggerAndDebug.MessageBoxWindow.Show(
                        string.Format("The element {0} is already subjected to a VaultLoad. Do you want to continue? Click on Cancel to ignore", cv),
                        UtilityLibrary.Software.NameHiStrA,
                        System.Windows.MessageBoxButton.YesNoCancel,
                        System.Windows.MessageBoxImage.Asterisk,
                        System.Windows.MessageBoxResult.OK);
                    if (res == System.Windows.MessageBoxResult.No)
                        break;
                    else if (res == System.Windows.MessageBoxResult.Cancel)
                        quitModifingOthersElements = true;
                }

                //trova la mininima altezza degli step
                float minsteph = cv.QuadKeys.Min(qKey => this.model.Collections.Quads[qKey].getNodes().Min(o => o.Z));

                // The base adds PiedrittiH to the lowest node Z only when the vault has piedritti.
                // For example, 200 plus 40 gives 240, and without piedritti it stays 200.
                float lowestStep = (cv.HasPiedritti) ? minsteph + cv.PiedrittiH : minsteph;

                // In relative mode a dialog value of 80 over a base of 240 gives top 320 and
                // bottom 240.
                if (windowHeight.IsRelative)//Add height to lowest plane
                {
                    cv.HeightTopVaultLoad = windowHeight.unitsControlHeight.Value + lowestStep;
                    cv.HeightBotVaultLoad = lowestStep;
                    SetVaultLoadElement(cv, loadtmp_key);
                }
                else//Hver specify absolute total height of the vaultload  
                {
                    // An absolute value must be strictly above the base. 240 against a base of 240
                    // is rejected with the message, and only this vault is skipped.
                    if (windowHeight.unitsControlHeight.Value - lowestStep > 0f)
                    {
                        cv.HeightTopVaultLoad = windowHeight.unitsControlHeight.Value;
                        cv.HeightBotVaultLoad = lowestStep;
                        SetVaultLoadElement(cv, loadtmp_key);
                    }
                    else
                    {
                        EventLoggerAndDebug.MessageBoxWindow.Show(
                        $"Unable to assign VaultLoad to DomicalVault ({cv.Key.ToString()}) because absolute height H = {windowHeight.unitsControlHeight.Value.ToString("F2")} cm is lower than Z bottom plane of Vault = {lowestStep.ToString("F2")} cm",
                        UtilityLibrary.Software.NameHiStrA,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Exclamation,
                        System.Windows.MessageBoxResult.OK);
                    }
                }
            }

            // Runs once after the loop, whether or not any vault received a load.
            ColorAs(ViewColorElementEnum.VaultLoad, true); //colta solo se i quad non hanno carichi
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// Elimina tutti i VaultLoad dai DomicalVaults
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaNessunVaultLoadSuDomicalVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // Removes vault loads from every selected DomicalVault without prompting. It is called
            // both from the Unload entry and from the assign handler above.
            foreach (Objects.DomicalVault b in ModelManagement.ModelSelector.CollectionsDirectSelected.DomicalVaults.Collection.Values)
            {
                //ripulisco
                ModelManagement.Load.LoadElementOperations.DeleteAllVaultLoads(this.model.Collections, b);
            }
            // Recolors by vault load and raises the update, even when nothing was selected.
            ColorAs(ViewColorElementEnum.VaultLoad, true); //colta solo se i quad non hanno carichi
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// Assegna un AreaLoad ai DomicalVaults 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaAreaLoadSuDomicalVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // The Tag gives a template Key, or 0 when the click came from the Unload entry.
            int loadtmp_key = Convert.ToInt32(((MenuItem)sender).Tag); //chiave scelta

            bool quitModifingOthersElements = false;
            foreach (Objects.DomicalVault cv in ModelManagement.ModelSelector.CollectionsDirectSelected.DomicalVaults.Collection.Values)
            {
                // Only vaults that already have area loads trigger the prompt. No stops the loop
                // here, and Cancel silences later prompts.
                if (!quitModifingOthersElements && (ModelManagement.Load.LoadElementOperations.GetAreaLoadElements(this.model.Collections, cv).Count > 0))
                {
                    System.Windows.MessageBoxResult res = EventLoggerAndDebug.MessageBoxWindow.Show(
                        string.Format("The element {0} is already subjected to an AreaLoad. Do you want to continue? Click on Cancel to ignore", cv),
                        UtilityLibrary.Software.NameHiStrA,
                        System.Windows.MessageBoxButton.YesNoCancel,
                        System.Windows.MessageBoxImage.Asterisk,
                        System.Windows.MessageBoxResult.OK);
                    if (res == System.Windows.MessageBoxResult.No)
                        break;
                    else if (res == System.Windows.MessageBoxResult.Cancel)
                        quitModifingOthersElements = true;
                }

                // Every vault reached gets the key, whether or not it already had an area load.
                SetAreaLoadElement(cv, loadtmp_key);
            }

            // The view is recolored by area load once, after the loop.
            ColorAs(ViewColorElementEnum.byAreaLoad, true);
            updateProperty_RaiseEvent();
        }
        /// <summary>
        /// Assegna un materiale ai DomicalVaults
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssegnaMaterialeDomicalVaultItem_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the chosen material template Key.
            int loadtmp_key = Convert.ToInt32(((MenuItem)sender).Tag); //chiave scelta
            // Each selected DomicalVault gets the same MaterialKey, with no prompt and no check of
            // its current value.
            foreach (Objects.DomicalVault nd in
                ModelManagement.ModelSelector.CollectionsDirectSelected.DomicalVaults.Collection.Values)
            {
                nd.MaterialKey = loadtmp_key;
            }
            // Only the update event follows; there is no recoloring for material changes.
            updateProperty_RaiseEvent();
        }

        #endregion
    }
}
