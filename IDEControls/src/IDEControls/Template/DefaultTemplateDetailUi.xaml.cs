/*
 * Side-by-side editor for the templates of one purpose category. One grid lists the model's
 * templates, and the other lists the default archive templates loaded from the session directory.
 * Init must run before the control loads, because the Loaded handler fills both grids from the
 * lists Init stores. Each grid is rebuilt from a filtered view of its SortedList into
 * GridElementItem rows, where IdItem is the row index and IdTemplate is the SortedList key. Adding
 * to the model deep-clones the selected archive template, gives it a new key and a unique name,
 * inserts it into the caller's list and selects the new last row.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonIDEControls;
using IDEcontrolsLibrary;
using ModelLibrary;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace IDEcontrols.Template
{
    /// <summary>
    /// Logica di interazione per DefaultTemplateDetailUi.xaml
    /// </summary>
    public partial class DefaultTemplateDetailUi : UserControl
    {
        #region Fields

        /// <summary>
        /// True while a grid's ItemsSource is being reset; the add buttons return early while it is
        /// set.
        /// </summary>
        private bool _suspendEvents;
        /// <summary>
        /// Holds the caller's model template list itself, so templates added here appear in the
        /// caller's list.
        /// </summary>
        private SortedList<int, TemplateBase> _templatesModel;
        private SortedList<int, TemplateBase> _templatesArchive;
        private Model _model;
        private PurposeTypeEnum _purposeType;
        /// <summary>
        /// Category fixed at Init; the Custom filter uses it to keep templates whose purpose type
        /// is in the same group.
        /// </summary>
        private PurposeTypeEnum _firstPurposeType;

        private List<GridElementItem> _gridElementSourceModel;
        private List<GridElementItem> _gridElementSourceArchive;
        private string _SessionDirPathAbsolute;

        #endregion /////////////////Fields

        #region Constructors

        public DefaultTemplateDetailUi()
        {
            InitializeComponent();
        }

        #endregion ////////////////Constructors

        #region Methods

        /// <summary>
        /// Loads the archive defaults for this purpose type and the model's building regulation,
        /// then continues with the category setup in the other overload.
        /// </summary>
        public void Init(string SessionDirPathAbsolute, ref SortedList<int, TemplateBase> _templates, ref Model model, PurposeTypeEnum PurposeType, bool IsExistent)
        {
            _SessionDirPathAbsolute = SessionDirPathAbsolute;
            EditTemplateUtility _utilityEditTemplate = new EditTemplateUtility();
            _templatesModel = _templates;
            _templatesArchive = _utilityEditTemplate.GetDefaultTemplates(SessionDirPathAbsolute, PurposeType, model.Collections.ModelProperty.BuildingInfo.Regulation, IsExistent);
            _model = model;
            _utilityEditTemplate = null;

            Init(PurposeType);
        }

        /// <summary>
        /// Reads _model, so when the category is not PartialSafetyFactors the longer overload must
        /// already have run.
        /// </summary>
        public void Init(PurposeTypeEnum PurposeType)
        {
            _purposeType = PurposeType;
            _firstPurposeType = PurposeType;

            // For partial safety factors the grids' read-only state is left as it is; for every
            // other category it follows the model's lock.
            if (_purposeType != PurposeTypeEnum.PartialSafetyFactors)
            {

                gridEditModelTemplate.IsReadOnly = _model.IsLocked;
                gridEditArchiveTemplate.IsReadOnly = _model.IsLocked;
            }

            InitTxtCategoria(_purposeType);
        }

        /// <summary>
        /// Rebuilds the model grid rows. RowSelected is a row index: -1 selects nothing and -2
        /// selects the last row. For example, three matching templates get IdItem 0, 1 and 2, and
        /// -2 becomes 2.
        /// </summary>
        private void InitDataGridModel(int RowSelected)
        {
            IEnumerable<TemplateBase> templates;

            if (_purposeType == PurposeTypeEnum.Custom) // cerco nelgi stessi gruppi
            {
                templates = _templatesModel.Values.Where(x => (FilterDataGrid(x.PurposeType)));
            }
            else
            {
                templates = _templatesModel.Values.Where(x => x.PurposeType == _purposeType);
            }

            _gridElementSourceModel = null;
            _gridElementSourceModel = new List<GridElementItem>();
            int myid1 = 0;
            foreach (TemplateBase section in templates)
            {
                GridElementItem gridElementItem = new GridElementItem()
                {
                    IdTemplate = section.Key,
                    IdItem = myid1++,
                    ElementStringName1 = section.Name,
                    ElementStringDescription1 = section.Description,
                    MysolidColor = section.SolidColorBrush
                };
                _gridElementSourceModel.Add(gridElementItem);
            }
            // -2 needs at least one row. NewModelItem passes it right after adding a clone whose
            // purpose type passed the same filter on the archive side, so the new row is present.
            if (RowSelected == -2)
            {
                RowSelected = _gridElementSourceModel.Last().IdItem;
            }

            RefreshGrigliaModel(RowSelected);
        }

        /// <summary>
        /// Same row building as the model grid, applied to the archive list.
        /// </summary>
        private void InitDataGridArchive(int RowSelected)
        {
            IEnumerable<TemplateBase> templates;

            if (_purposeType == PurposeTypeEnum.Custom) // cerco nelgi stessi gruppi
            {
                templates = _templatesArchive.Values.Where(x => (FilterDataGrid(x.PurposeType)));
            }
            else
            {
                templates = _templatesArchive.Values.Where(x => x.PurposeType == _purposeType);
            }

            _gridElementSourceArchive = null;
            _gridElementSourceArchive = new List<GridElementItem>();
            int myid1 = 0;
            foreach (TemplateBase section in templates)
            {
                GridElementItem gridElementItem = new GridElementItem()
                {
                    IdTemplate = section.Key,
                    IdItem = myid1++,
                    ElementStringName1 = section.Name,
                    ElementStringDescription1 = section.Description,
                    MysolidColor = section.SolidColorBrush
                };
                _gridElementSourceArchive.Add(gridElementItem);
            }
            if (RowSelected == -2)
            {
                RowSelected = _gridElementSourceArchive.Last().IdItem;
            }
            RefreshGrigliaArchive(RowSelected);
        }

        private void InitTxtCategoria(PurposeTypeEnum PurposeType)
        {
            txtCategoria.Content = PurposeTypeManager.GetNameCategory(PurposeType);
        }

        private string GetNewNameTemplate()
        {
            // Compongo e verifico che sia unico il newname
            string _nameTemplate = PurposeTypeManager.GetNameCategory(_purposeType);
            // The counter suffix starts at 1. If the category name is X and X1 is already in the
            // model list, the loop tries X2 and returns it when free.
            uint j = 1;
            string NewName = _nameTemplate + j.ToString();
            while (CheckIfAItemWithTheSameNameAlreadyExists(NewName))
            {
                j++;
                NewName = _nameTemplate + j.ToString();
            }

            return NewName;
        }

        private bool CheckIfAItemWithTheSameNameAlreadyExists(string name)
        {
            // Compares against every model template, not only those shown in the grid.
            return _templatesModel.Values.Where(x => x.Name == name).Count() > 0;
        }

        private bool FilterDataGrid(PurposeTypeEnum PurposeType)
        {
            return PurposeTypeManager.SamePurposeTypeGroup(_firstPurposeType, PurposeType);
        }

        private void RefreshGrigliaModel(int RowSelected)
        {
            // Set before ItemsSource is cleared so that button clicks are ignored during the
            // rebuild; it is cleared again before the selection is restored.
            _suspendEvents = true;
            gridEditModelTemplate.CanUserReorderColumns = false;
            gridEditModelTemplate.FrozenColumnCount = 2;
            gridEditModelTemplate.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            // refresh DataGrid
            gridEditModelTemplate.ItemsSource = null;
            // Assigning null first forces the grid to drop its old rows and rebind from scratch.
            gridEditModelTemplate.ItemsSource = _gridElementSourceModel;

            gridEditModelTemplate.CanUserReorderColumns = false;
            gridEditModelTemplate.FrozenColumnCount = 2;
            gridEditModelTemplate.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            _suspendEvents = false;
            // RowSelected indexes _gridElementSourceModel directly, which works because IdItem
            // equals the row position.
            if (RowSelected != -1 && _gridElementSourceModel.Count > 0)
            {
                gridEditModelTemplate.CurrentItem = _gridElementSourceModel[RowSelected];
                gridEditModelTemplate.SelectedIndex = RowSelected;
            }
        }

        /// <summary>
        /// Mirror of RefreshGrigliaModel, for the archive grid and its list.
        /// </summary>
        private void RefreshGrigliaArchive(int RowSelected)
        {
            _suspendEvents = true;

            gridEditArchiveTemplate.CanUserReorderColumns = false;
            gridEditArchiveTemplate.FrozenColumnCount = 2;
            gridEditArchiveTemplate.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            // refresh DataGrid
            gridEditArchiveTemplate.ItemsSource = null;
            gridEditArchiveTemplate.ItemsSource = _gridElementSourceArchive;

            gridEditArchiveTemplate.CanUserReorderColumns = false;
            gridEditArchiveTemplate.FrozenColumnCount = 2;
            gridEditArchiveTemplate.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            _suspendEvents = false;
            if (RowSelected != -1 && _gridElementSourceArchive.Count > 0)
            {
                gridEditArchiveTemplate.CurrentItem = _gridElementSourceArchive[RowSelected];
                gridEditArchiveTemplate.SelectedIndex = RowSelected;
            }
        }

        /// <summary>
        /// Does nothing unless a row is selected in the archive grid.
        /// </summary>
        private void NewModelItem(string SessionDirPathAbsolute)
        {
            // verifico ci sia almeno un elmento nella griglia a sinistra
            if (gridEditArchiveTemplate.SelectedIndex != -1)
            {
                // Takes the highest key among the model's Custom templates, or 0 if there are
                // none, then raises it to the highest key in the model list. For example, Custom
                // keys 3 and 7 with list keys up to 10 give the new key 11.
                int max = Model.GetIstance().GetTemplates(PurposeTypeEnum.Custom).Select(x => x.Key).DefaultIfEmpty(0).Max();
                if (_templatesModel.Count > 0)
                {
                    max = System.Math.Max(max, _templatesModel.Max(x => x.Key));
                }
                // IdTemplate is the SortedList key, so the lookup in _templatesArchive is by key,
                // not by row position.
                int selectedIndex = (gridEditArchiveTemplate.SelectedItem as GridElementItem).IdTemplate;
                TemplateBase newItem = CustomConverter.DeepClone(_templatesArchive[selectedIndex]) as TemplateBase;
                newItem.Key = ++max;
                // Compongo e verifico che sia unico il newname
                newItem.Name = this.GetNewNameTemplate();
                // SortedList.Add throws on an existing key; the key computed above is higher than
                // every key in the list.
                _templatesModel.Add(newItem.Key, newItem);

                InitDataGridModel(-2);
            }
        }

        private static bool IsInDesignMode()
        {
            // The WPF designer overrides this property's default metadata to true, so at run time
            // the value read is false.
            return (bool)System.ComponentModel.DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }

        #endregion ////////////////Methods

        #region Events

        private void gridEditModelTemplate_LoadingRow(object sender, DataGridRowEventArgs e)
        {
        }

        private void gridEditModelTemplate_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
        }

        private void gridEditModelTemplate_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        private void gridEditModelTemplate_CurrentCellChanged(object sender, System.EventArgs e)
        {
        }

        private void gridEditModelTemplate_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
        }

        private void gridEditModelTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void gridEditArchiveTemplate_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        private void gridEditArchiveTemplate_CurrentCellChanged(object sender, System.EventArgs e)
        {
        }

        private void gridEditArchiveTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void gridEditArchiveTemplate_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
        }

        private void gridEditArchiveTemplate_LoadingRow(object sender, DataGridRowEventArgs e)
        {
        }

        private void gridEditArchiveTemplate_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
        }

        private void ButtonAddtoModel_Click(object sender, RoutedEventArgs e)
        {
            // Ignores clicks while a grid is being rebound.
            if (_suspendEvents) return;

            NewModelItem(_SessionDirPathAbsolute);
        }

        private void ButtonAddtoArchive_Click(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
         }

        #endregion //////////////Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer no Init call supplies the template lists, so the grids are not
            // filled.
            if (IsInDesignMode())
                return;

            // Both grids start with their first row selected; an empty list leaves nothing
            // selected.
            InitDataGridModel(0);
            InitDataGridArchive(0);
        }
    }
}
