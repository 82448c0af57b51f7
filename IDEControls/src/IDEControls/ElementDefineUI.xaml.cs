/*
 * Lists the templates of one purpose category in an editable WPF data grid, and lets the user
 * rename, recolor, add, copy, delete and import them. Init stores the model and the caller's
 * sorted list of templates, so every edit goes straight into that shared list. InitDataGrid
 * rebuilds the grid rows from that list, and RefreshGriglia or setRowSelected then rebinds the
 * grid and picks a row. The _suspendEvents flag is raised while the grid source is reassigned, so
 * the grid and combo handlers ignore the events this causes. Before a row change, a new item or a
 * copy, AskIsValidatedHandler is raised so a subscriber can clear IsValidated to stop it.
 * Selection and renames are reported outward through ChangeGridSelectedItem and
 * ItemNameChangedEventhandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Data;
using System.Windows.Media;
using System.Windows.Input;
using ResourcesManager;
using Objects.Template;
using UtilityLibrary;
using DBModelManager;
using System.Collections;
using IDEcontrols.CustomStandard;
using IDEcontrols.Template;
using System.Windows.Controls;
using EventLoggerAndDebug;
using LanguageManager;
using UtilityLibrary.Tipi;
using ModelLibrary;
using IDEcontrolsLibrary;


namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for elementDefineUI.xaml
    /// </summary>
    public partial class ElementDefineUI : UserControl
    {
        /// <summary>
        /// Payload of ItemNameChangedEventhandler: the committed name and the purpose type
        /// currently chosen in comboItems.
        /// </summary>
        public class ItemNameChangedEventArgs : EventArgs
        {
            public string Name { get; set; }
            public PurposeTypeEnum PurposeType { get; set; }
        }

        /// <summary>
        /// Payload shared by ChangeGridSelectedItem and AskIsValidatedHandler; TemplateSelected is
        /// null when RefreshGriglia finds the grid empty.
        /// </summary>
        public class ItemSelectedEventArgs : EventArgs
        {
            public TemplateBase TemplateSelected;

            public ItemSelectedEventArgs(TemplateBase TemplateSelected)
            {
                this.TemplateSelected = TemplateSelected;

            }
        }

        /// <summary>
        /// Supplies the warning texts and the check whether a template is still used by the model.
        /// </summary>
        ElementDefineUImanager _manager = new ElementDefineUImanager();
        private LanguageManager.DictionaryReader _dict =
            LanguageManager.DictionaryReader.GetInstance();

        private bool _suspendEvents = false; //Sospende eventi e' utilizzato in alcune funzioni che caricano le liste di dropbox per evitare eventi
        /// <summary>
        /// Becomes true only once btnNewItem_MouseLeftButtonDown has drawn a free random color;
        /// until then gridColorPickerForNewElement_SelectedColorChanged does no duplicate check.
        /// </summary>
        bool settedColorWhenItemIsCreated = false;
        /// <summary>
        /// Category chosen in comboItems; it changes whenever the combo selection changes.
        /// </summary>
        PurposeTypeEnum _purposeType;
        /// <summary>
        /// Category passed to Init; it never changes afterwards and defines the group used by
        /// FilterDataGrid and IsColorJustUsed.
        /// </summary>
        PurposeTypeEnum _firstPurposeType;
        /// <summary>
        /// Row last selected or put into edit; its IdTemplate is the key into _templates used for
        /// rename, recolor, validation and the duplicate-name check.
        /// </summary>
        GridElementItem _currentGridItemEditing;
        DataRowView rowBeingEdited;
        /// <summary>
        /// Rebuilt on every InitDataGrid; IdItem is numbered from 0 in list order, so an IdItem
        /// works both as a list index and as the grid SelectedIndex.
        /// </summary>
        List<GridElementItem> _gridElementSource;
        /// <summary>
        /// Row index set by BeginningEdit or by a committed rename; -1 until one of those runs.
        /// </summary>
        private int _currentRowChanging = -1;
        /// <summary>
        /// Reset to true before each AskIsValidated; a subscriber of AskIsValidatedHandler sets it
        /// to false to stop the pending action.
        /// </summary>
        public bool IsValidated = true;
        /// <summary>
        /// Must be true for NewItem to create anything; set by the random-color loop or by the
        /// new-element color picker.
        /// </summary>
        bool colore_scelto = false;
        string _currentColor;

        public delegate void ItemNameChanged(object sender, ItemNameChangedEventArgs ea);
        public event ItemNameChanged ItemNameChangedEventhandler;

        public delegate void GridItemsChangeEventHandler(object sender, ItemSelectedEventArgs e);
        public event GridItemsChangeEventHandler ChangeGridSelectedItem;

        public delegate void AskIsValidatedEventHandler(object sender, ItemSelectedEventArgs e);
        public event AskIsValidatedEventHandler AskIsValidatedHandler;

        ImportTemplateWindow importTemplateWin;

        /// <summary>
        /// The caller's list, keyed by template Key; add, copy, delete, rename and recolor all
        /// modify it in place.
        /// </summary>
        SortedList<int, TemplateBase> _templates;
        Model _model;

        public ElementDefineUI()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Must run before any handler, because almost all of them dereference _templates or
        /// _model. The lock only applies to categories other than DayTime: a locked model makes the
        /// grid read-only and hides the buttons. InitComboItems sets the combo selection, which
        /// raises comboItems_SelectionChanged and so calls InitDataGrid(0) to fill the grid.
        /// </summary>
        public void Init(ref Model model, ref SortedList<int, TemplateBase> templates, PurposeTypeEnum PurposeType)
        {
            _model = model;
            _templates = templates;
            _purposeType = PurposeType;
            _firstPurposeType = PurposeType;
            if (_purposeType != PurposeTypeEnum.DayTime)
            {
                gridEditTemplate.IsReadOnly = _model.IsLocked;
                if (_model.IsLocked)
                {
                    GroupBoxButtons.Visibility = Visibility.Hidden;
                }
            }
            InitTxtCategoria(_purposeType);
            InitComboItems(_purposeType);
        }

        /// <summary>
        /// RowSelected is an index into the rebuilt list, or -2 for the last row. For People every
        /// template in the group of _firstPurposeType is shown; otherwise only exact matches of
        /// _purposeType appear. Example: three matching templates get IdItem 0, 1 and 2, so -2
        /// resolves to 2.
        /// </summary>
        private void InitDataGrid(int RowSelected)
        {
            IEnumerable<TemplateBase> _g;
            if (_purposeType == PurposeTypeEnum.People)
            {
                _g = _templates.Values.Where(x => FilterDataGrid(x.PurposeType));
            }
            else
            {
                _g = _templates.Values.Where(x => x.PurposeType == _purposeType);
            }
            _gridElementSource = null;
            _gridElementSource = new List<GridElementItem>();

            int i = 0;
            foreach (TemplateBase _temp in _g)
            {
                _gridElementSource.Add(new GridElementItem()
                  {
                      IdTemplate = _temp.Key,
                      IdItem = i++,
                      ElementStringName1 = _temp.Name,
                      MysolidColor = _temp.SolidColorBrush
                  });
            }

            // An empty category behaves as if the new button had been pressed. If validation
            // passes, this adds a template and runs a nested InitDataGrid(-2), which replaces
            // _gridElementSource; the code below then works on that new list.
            if (i == 0)//non è stato trovato alcun elemento, ne creo uno
            {
                btnNewItem_MouseLeftButtonDown(this, null);
            }

            // -2 is passed after add, copy and import, so the newly appended template ends up
            // selected.
            if (RowSelected == -2)
            {
                RowSelected = _gridElementSource.Last().IdItem;
            }
            RefreshGriglia(RowSelected);

        }

        /// <summary>
        /// Adds one dropboxImage per purpose type in the group of PurposeType, with the enum kept
        /// in Tag, and selects the entry that equals PurposeType. If no entry matches, index 0 is
        /// selected.
        /// </summary>
        private void InitComboItems(PurposeTypeEnum PurposeType)
        {
            dropboxImage _element;
            ElementDefineUIicons _icon = new ElementDefineUIicons();
            
            List<PurposeTypeEnum> _categorie = PurposeTypeManager.GetPurposeTypeGroup(PurposeType, false);

            int n = 0;
            int i = 0;
            comboItems.Items.Clear();

            foreach (PurposeTypeEnum item in _categorie)
            {
                _element = new dropboxImage();
                _element.Img = _icon.GetImage(item);
                _element.Text = PurposeTypeManager.GetCategoryTemplateName(item);
                _element.Tag = item;
                _element.Init();
                comboItems.Items.Add(_element);
                _element = null;

                // n tracks the position being added, and i remembers the position of the matching
                // entry.
                if (item == PurposeType) { i = n; }
                n++;
            }
            comboItems.SelectedIndex = i;
            _icon = null;

        }

        private void InitTxtCategoria(PurposeTypeEnum PurposeType)
        {
            txtCategoria.Text = PurposeTypeManager.GetNameCategory(PurposeType);
        }

        /// <summary>
        /// Compares against _firstPurposeType, not the current combo choice, so the People grid and
        /// color uniqueness both cover the group fixed at Init.
        /// </summary>
        private bool FilterDataGrid(PurposeTypeEnum PurposeType)
        {
            return PurposeTypeManager.SamePurposeTypeGroup(_firstPurposeType, PurposeType);
        }

        #region thisControl_Loaded
        private void thisControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region Funzione di aggiornamento controlli
        /// <summary>
        /// ItemsSource is set to null first so the grid re-reads the list even when it is the same
        /// instance. Events are suspended only during the rebinding, so setting CurrentItem and
        /// SelectedIndex afterwards does run gridEditTemplate_SelectionChanged, which validates and
        /// publishes the selected template. RowSelected must be below the list count. When it is 0
        /// and the list is empty, null is published so listeners clear.
        /// </summary>
        private void RefreshGriglia(int RowSelected)
        {
            _suspendEvents = true; //sospendo gli eventi gridEditTemplate_SelectionChanged
            gridEditTemplate.CanUserReorderColumns = false;
            gridEditTemplate.HorizontalContentAlignment = HorizontalAlignment.Left;
            gridEditTemplate.ItemsSource = null;
            gridEditTemplate.ItemsSource = _gridElementSource;
            gridEditTemplate.CanUserReorderColumns = false;
            gridEditTemplate.HorizontalContentAlignment = HorizontalAlignment.Center;
            _suspendEvents = false; //riattivo gli eventi gridEditTemplate_SelectionChanged

            if (RowSelected != -1 && _gridElementSource.Count > 0)
            {
                gridEditTemplate.CurrentItem = _gridElementSource[RowSelected];
                gridEditTemplate.SelectedIndex = RowSelected;
            }
            else
            {
                if (RowSelected == 0 && _gridElementSource.Count == 0)
                {
                    NewGridSelectedItem(null);
                }
            }
        }


        /// <summary>
        /// Switches the shown category: the grid is rebuilt with the first row selected, then the
        /// category label is updated.
        /// </summary>
        private void comboItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_suspendEvents) return;

            dropboxImage _element;
            _element = (dropboxImage)comboItems.SelectedItem;
            if (_element != null)
            {
                _purposeType = (PurposeTypeEnum)_element.Tag;
                InitDataGrid(0);
                InitTxtCategoria(_purposeType);
            }
        }

        private void gridEditTemplate_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (_suspendEvents) return;
        }

        /// <summary>
        /// Raises ChangeGridSelectedItem; a null argument tells listeners that no template is
        /// selected.
        /// </summary>
        public virtual void NewGridSelectedItem(TemplateBase TemplateSelected)
        {

            ItemSelectedEventArgs itemSelectedInfo = new ItemSelectedEventArgs(TemplateSelected);

            if (ChangeGridSelectedItem != null)
            {
                ChangeGridSelectedItem(this, itemSelectedInfo);
            }


        }

        /// <summary>
        /// Asks only when a current row exists and its template is still in _templates. Otherwise
        /// IsValidated keeps the true value set by the caller, and the action proceeds.
        /// </summary>
        protected virtual void AskIsValidated()
        {
            if (_currentGridItemEditing != null)
            {
                if (_templates.ContainsKey(_currentGridItemEditing.IdTemplate))
                {
                    ItemSelectedEventArgs itemSelectedInfo = new ItemSelectedEventArgs(_templates[_currentGridItemEditing.IdTemplate]);

                    if (AskIsValidatedHandler != null)
                    {
                        AskIsValidatedHandler(this, itemSelectedInfo);
                    }
                }
            }
        }

        #endregion

        #region gridColorPicker_SelectedColorChanged
        /// <summary>
        /// Relies on BeginningEdit having set _currentRowChanging and _currentGridItemEditing. The
        /// row gets the new brush, and the template stores Color.ToString in #AARRGGBB form, e.g.
        /// "#FF112233". The grid is then rebuilt with the edited row selected again.
        /// </summary>
        private void gridColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            _gridElementSource.ElementAt(_currentRowChanging).MysolidColor = new SolidColorBrush(e.NewValue);

            _templates[_currentGridItemEditing.IdTemplate].Color = e.NewValue.ToString();

            InitDataGrid(_currentGridItemEditing.IdItem);
        }

        #endregion

        #region TextBox_LostFocus

        /// <summary>
        /// Commits a rename when the name box loses focus. The duplicate check skips the template
        /// being edited, so keeping its own name passes. A name used by any other template, in any
        /// category, shows a warning and puts the old name back. Otherwise the template, the
        /// listeners, the current row and the grid row are all updated, and the grid is refreshed
        /// on the same row.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox _t = (TextBox)sender;

            if (CheckIfAItemWithTheSameNameAlreadyExists(_t.Text.ToString()))
            {
                MessageNameJustUsed(_t.Text);
                _t.Text = _currentGridItemEditing.ElementStringName1;
                return;
            }

            TemplateBase _tmpToEdit = null;
            _templates.TryGetValue(_currentGridItemEditing.IdTemplate, out _tmpToEdit);
            _tmpToEdit.Name = _t.Text;
            ItemNameChangedEventArgs args = new ItemNameChangedEventArgs();
            args.Name = _t.Text;
            args.PurposeType = _purposeType;

            if (ItemNameChangedEventhandler != null)
            {
                ItemNameChangedEventhandler(this, args);
            }

            _currentGridItemEditing.ElementStringName1 = _t.Text;
            // IdItem equals the row's position in _gridElementSource, so it can index the list
            // directly.
            _currentRowChanging = _currentGridItemEditing.IdItem;

            _gridElementSource[_currentRowChanging].ElementStringName1 = _t.Text;

            RefreshGriglia(_currentRowChanging);
        }
        #endregion

        #region TextBoxEditingNameTemplate_TextChanged
        private void TextBoxEditingNameTemplate_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        #endregion

        #region gridEditTemplate_BeginningEdit
        /// <summary>
        /// Records the row being edited. Its AlternationIndex is stored as the position that
        /// gridColorPicker_SelectedColorChanged later uses as a list index. Any failure is logged
        /// and the edit is cancelled with no current row.
        /// </summary>
        private void gridEditTemplate_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (_suspendEvents) return;
            try
            {
                _currentGridItemEditing = new GridElementItem();
                _currentGridItemEditing = (GridElementItem)e.Row.Item;
                _currentRowChanging = e.Row.AlternationIndex;
            }
            catch (Exception err)
            {
                EventLoggerAndDebug.Logger.Log(err, "in newElementDefineUI>gridEditTemplate_BeginningEdit: ", DebugLevel.Error);
                _currentGridItemEditing = null;
                rowBeingEdited = null;
                e.Cancel = true;
                return;
            }
        }
        #endregion

        #region gridEditTemplate_CellEditEnding
        /// <summary>
        /// Rebuilds the grid from _templates after each cell edit, keeping the selected index.
        /// </summary>
        private void gridEditTemplate_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            InitDataGrid(((DataGrid)sender).SelectedIndex);
        }
        #endregion

        #region CheckIfAItemWithTheSameNameAlreadyExists

        /// <summary>
        /// Exact, case-sensitive match over every template in _templates, whatever its category.
        /// With EscludiSelezionato true, the template of _currentGridItemEditing is ignored, so
        /// this form requires a current row.
        /// </summary>
        bool CheckIfAItemWithTheSameNameAlreadyExists(string name, bool EscludiSelezionato = true)
        {
            bool ret = false;
            if (EscludiSelezionato)
            {
                ret = _templates.Values.Where(x => x.Name == name && x.Key != _currentGridItemEditing.IdTemplate).Count() > 0;
            }
            else
            {
                ret = _templates.Values.Where(x => x.Name == name).Count() > 0;
            }
            return ret;
        }

        #endregion

        #region gridEditTemplate_CurrentCellChanged
        /// <summary>
        /// Ends any pending row edit when the current cell moves.
        /// </summary>
        private void gridEditTemplate_CurrentCellChanged(object sender, EventArgs e)
        {
            if (_suspendEvents) return;

            if (rowBeingEdited != null)
            {
                rowBeingEdited.EndEdit();
            }
        }
        #endregion

        #region gridEditTemplate_RowEditEnding
        private void gridEditTemplate_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (_suspendEvents) return;
        }
        #endregion

        #region gridEditTemplate_SelectionChanged
        /// <summary>
        /// Validates the row being left before accepting the new one. If accepted, the new row
        /// becomes _currentGridItemEditing and its template is published. If refused, the previous
        /// row is selected again through setRowSelected, which suspends events so this handler does
        /// not loop. Exceptions are logged and swallowed.
        /// </summary>
        private void gridEditTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_suspendEvents) return;
                      

            try
            {
                if (gridEditTemplate.CurrentItem == null) return;

                IsValidated = true;
                AskIsValidated();

                if (IsValidated)
                {

                    GridElementItem _current_row = (GridElementItem)gridEditTemplate.CurrentItem;
                    
                    if (_templates.ContainsKey(_current_row.IdTemplate))
                    {
                        TemplateBase _t = _templates[_current_row.IdTemplate];

                        // Setting this before publishing means the next AskIsValidated asks about
                        // the row just selected.
                        _currentGridItemEditing = _current_row;
                        _currentColor = _current_row.MysolidColor.Color.ToString();
                        NewGridSelectedItem(_t);

                    }
                }
                else
                {
                    setRowSelected(_currentGridItemEditing.IdItem);
                }
            }
            catch (Exception err)
            {
                EventLoggerAndDebug.Logger.Log(err, "in newElementDefineUI>gridEditTemplate_SelectionChanged: " + err.Message, DebugLevel.Error);
                
            }
            
           
        }

        /// <summary>
        /// Like RefreshGriglia, but the row is selected while events are still suspended, so no
        /// validation or publishing runs; it also freezes the first two columns.
        /// </summary>
        private void setRowSelected(int RowSelected)
        {
            _suspendEvents = true; //sospendo gli eventi gridEditTemplate_SelectionChanged
            gridEditTemplate.ItemsSource = null;
            gridEditTemplate.ItemsSource = _gridElementSource;
            gridEditTemplate.CanUserReorderColumns = false;
            gridEditTemplate.FrozenColumnCount = 2;
            gridEditTemplate.HorizontalContentAlignment = HorizontalAlignment.Center;

            if (RowSelected != -1 && _gridElementSource.Count > 0)
            {
                gridEditTemplate.CurrentItem = _gridElementSource[RowSelected];
                gridEditTemplate.SelectedIndex = RowSelected;
            }
            _suspendEvents = false; //riattivo gli eventi gridEditTemplate_SelectionChanged
        }

        /// <summary>
        /// Appends a counter starting at 1 to the prefix until the name is unused anywhere in
        /// _templates. Example: with prefix "Room" and "Room1" and "Room2" taken, it returns
        /// "Room3". The default prefix is the category name of _purposeType, and copies pass the
        /// source name plus "_".
        /// </summary>
        string GetNewNameTemplate(string ret=null)
        {
            if (ret == null)
            {
                ret = PurposeTypeManager.GetNameCategory(_purposeType);
            }

            int i = 1;
            string _proposeName = ret + i.ToString();
            while (CheckIfAItemWithTheSameNameAlreadyExists(_proposeName, false))
            {
                i++;
                _proposeName = ret + i.ToString();
            }

            return _proposeName;
        }

        #endregion

        #region btnNewItem_MouseLeftButtonDown
        /// <summary>
        /// Once validation passes, this proposes a free name and keeps drawing random colors until
        /// one unused in the group is found. The loop ends only when such a color exists.
        /// colore_scelto is left true, so NewItem goes ahead.
        /// </summary>
        private void btnNewItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_templates == null) return;

            IsValidated = true;
            AskIsValidated();

            if (IsValidated)
            {
                string _ret = GetNewNameTemplate();
       
                settedColorWhenItemIsCreated = false;
                string _colore = "";
                colore_scelto = false;
                while (!colore_scelto)
                {
                    _colore = CustomConverter.GetRandomColor();
                    colore_scelto = IsColorJustUsed(_colore) ? false : true;
                }
                settedColorWhenItemIsCreated = true;

                System.Windows.Media.Color _randomWindowColor = CustomConverter.ConvertStringToWindowsMediaColor(_colore);

                NewItem(_ret, _randomWindowColor);


            }

        }
        #endregion

        #region gridColorPickerForNewElement_SelectedColorChanged
        /// <summary>
        /// Applies only after a new item's color has been set. It marks the picked color as
        /// acceptable, or clears colore_scelto and warns when another template in the group already
        /// uses it.
        /// </summary>
        private void gridColorPickerForNewElement_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            if (_templates == null) return;

            if (settedColorWhenItemIsCreated)
            {
                if (!IsColorJustUsed(e.NewValue.ToString()))
                {
                    colore_scelto = true;
                }
                else
                {
                    colore_scelto = false;
                    MessageColorJustUsed();
                }
            }
        }

        /// <summary>
        /// Compares the stored color strings of the templates in the group of _firstPurposeType.
        /// </summary>
        private bool IsColorJustUsed(string newcolor)
        {
            return _templates.Values.Where(x => FilterDataGrid(x.PurposeType) && x.Color == newcolor).Count() > 0;
        }

        #endregion

        #region MessageErrors
        private void MessageColorJustUsed()
        {
            MessageBoxWindow.Show(_manager.MessageColorJustUsed(), Software.NameHiStrA ,
                MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
        }

        private void MessageNameJustUsed(string name)
        {
            MessageBoxWindow.Show(_manager.MessageNameJustUsed(name), Software.NameHiStrA,
                MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
        }

        #endregion

        #region NewItem

        /// <summary>
        /// Needs colore_scelto and a non-empty name. The new id is one above the largest key in
        /// both the model templates and _templates, treating an empty set as 0. Example: model keys
        /// up to 12 and local keys up to 15 give id 16, and two empty sets give 1. The template is
        /// built from the defaults in the wizard's default database directory, passed through
        /// SetDefaultTemplate, added, and the grid selects it as the last row.
        /// </summary>
        void NewItem(string name, System.Windows.Media.Color c)
        {
            if (colore_scelto && name.Length > 0)
            {
                if (CheckIfAItemWithTheSameNameAlreadyExists(name, false))
                {
                    MessageNameJustUsed(name);
                    return;
                }

                //Recupero il valore di default per il layer in oggetto..
                string defaultdb = Software.GetDefaultDBdirectory(_model.Wizard);

                DBModelManager.dbModelManager db = new dbModelManager();

                int id = Math.Max(_model.Collections.Templates.Keys.DefaultIfEmpty(0).Max(), _templates.Keys.DefaultIfEmpty(0).Max());

                TemplateBaseHelper tbase = new TemplateBaseHelper();
                tbase.Id = ++id;
                tbase.PurposeType = _purposeType;
                tbase.Name = name;

                tbase.Color = c.ToString();
                TemplateBase t = db.GetDefaultTemplateFromDB(tbase, defaultdb, _templates, _purposeType);

                EditTemplateUtility _utility = new EditTemplateUtility();
                _utility.SetDefaultTemplate(ref _templates, ref t);
                _templates.Add(t.Key, t);

                InitDataGrid(-2);

            }
        }
        #endregion

        #region btnDelete_MouseLeftButtonDown
        /// <summary>
        /// After a yes/no confirmation, each selected template is removed only if the model does
        /// not use it and it is not the last template of its purpose type; any other template gets
        /// an error message. The grid is then rebuilt on the first row.
        /// </summary>
        private void btnDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_templates == null) return;
            if (gridEditTemplate.CurrentItem == null) return;

            string s = "";

            if (gridEditTemplate.SelectedItems.Count == 0)
            {
                MessageBoxWindow.Show("No items selected", Software.NameHiStrA, MessageBoxButton.OK,
                    MessageBoxImage.Asterisk, MessageBoxResult.OK);
                return;
            }
            else if (gridEditTemplate.SelectedItems.Count == 1)
            {
                s = "Do you want to delete the item selected (" + ((GridElementItem)gridEditTemplate.SelectedItem).ElementStringName1 + ") ?";
            }
            else if (gridEditTemplate.SelectedItems.Count > 1)
            {
                s = "Do you want to delete " + gridEditTemplate.SelectedItems.Count.ToString() + " templates selected ?";
            }
           

            if (MessageBoxWindow.Show(s, Software.NameHiStrA, MessageBoxButton.YesNo,
                MessageBoxImage.Asterisk, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                TemplateBase t_sel; 
                
                foreach (GridElementItem item in gridEditTemplate.SelectedItems)
                {
                    if (_templates.ContainsKey(item.IdTemplate))
                    {
                        t_sel = _templates[item.IdTemplate];

                        if (!_manager.CatchIfTemplateIsUsed(t_sel, _model))
                        {
                            // The count is taken again for each item, so deleting every template
                            // of one type removes all but the one handled last.
                            if (_templates.Values.Where(x => x.PurposeType == t_sel.PurposeType).Count() > 1)
                            {
                                _templates.Remove(item.IdTemplate);
                            }
                            else
                            {
                                MessageBoxWindow.Show(_manager.MessageUnableDeleteTemplate1(item.ElementStringName1)
                                    , Software.NameHiStrA, MessageBoxButton.OK,
                                    MessageBoxImage.Error, MessageBoxResult.OK);
                            }
                        }
                        else
                        {
                            MessageBoxWindow.Show(_manager.MessageUnableDeleteTemplate2(item.ElementStringName1), Software.NameHiStrA, MessageBoxButton.OK,
                             MessageBoxImage.Error, MessageBoxResult.OK);
                        }

                    }

                }

                InitDataGrid(0);
            }


        }
        #endregion

        #region btnCopy_MouseLeftButtonDown
        /// <summary>
        /// Copies the current row's template under a new key, computed the same way as in NewItem.
        /// It gets a name of the form source name, "_" and a counter, and a random color not yet
        /// used in the group, while keeping the source purpose type. The copy is appended and
        /// selected.
        /// </summary>
        private void btnCopy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_templates == null) return;

            IsValidated = true;
            AskIsValidated();
            
            if (IsValidated)
            {
                if (gridEditTemplate.CurrentItem == null)
                {
                    MessageBoxWindow.Show(_manager.MessageUnableCopy(), Software.NameHiStrA, MessageBoxButton.OK,
                      MessageBoxImage.Asterisk, MessageBoxResult.OK);
                    return;
                }
                GridElementItem row = new GridElementItem();
                row = (GridElementItem)gridEditTemplate.CurrentItem;


                TemplateBase t_sel = _templates[row.IdTemplate];

                int id = Math.Max(_model.Collections.Templates.Keys.DefaultIfEmpty(0).Max(), _templates.Keys.DefaultIfEmpty(0).Max());

                string _proposeName = GetNewNameTemplate(t_sel.Name + "_");

                string color = CustomConverter.GetRandomColor();
                while (IsColorJustUsed(color))
                {
                    color = CustomConverter.GetRandomColor();
                }
                

                TemplateBase t = (TemplateBase)CustomConverter.DeepClone(t_sel);
                t.Key = ++id;
                t.Name = _proposeName;
                t.Color = color;
                t.PurposeType = t_sel.PurposeType;

                EditTemplateUtility _utility = new EditTemplateUtility();
                _utility.SetDefaultTemplate(ref _templates, ref t);
                
                _templates.Add(t.Key, t);

                InitDataGrid(-2);
            }
        }
        #endregion

        #region Key_Down

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Opens a modal import window that shares the same template list and model. The handler is
        /// attached before ShowDialog because ShowDialog blocks until the window closes.
        /// </summary>
        private void btnImport_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            importTemplateWin = new ImportTemplateWindow(ref _templates, ref _model, _purposeType, _model.Collections.ModelProperty.BuildingInfo.ExistingBuilding);

            importTemplateWin.UpdateDataGridChanged += new ImportTemplateWindow.UpdateDataGridChangedEventHandler(importTemplateWin_UpdateDataGridChanged);

            importTemplateWin.ShowDialog();
        }

        /// <summary>
        /// Rebuilds the grid after the import window reports a change and selects the last row.
        /// </summary>
        private void importTemplateWin_UpdateDataGridChanged(object sender, ImportTemplateWindow.UpdateDataGridChangedEventArgs e)
        {
            InitDataGrid(-2);
        }

    }
}
