using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CommonIDEControls;
using IDEcontrolsLibrary;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using DataGrid = System.Windows.Controls.DataGrid;
using UserControl = System.Windows.Controls.UserControl;

namespace IDEcontrols.Template.Load
{
    public partial class SchemaCombinationAssignmentUserControl : UserControl
    {
        /// <summary>
        /// When true, handlers ignore combo changes and the Add button, e.g. while the grid is
        /// being repopulated.
        /// </summary>
        private bool _suspendEvents = false;
        private SortedList<int, TemplateBase> _templates;

        #region Constructor

        public SchemaCombinationAssignmentUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor with the parameters
        /// </summary>
        /// <param name="templates"></param>
        public SchemaCombinationAssignmentUserControl(ref SortedList<int, TemplateBase> templates)
        {
            InitializeComponent();
            Init(ref templates);
        }

        #endregion

        #region Events
        /// <summary>
        /// The combo of a cell in edit (the grid's editing templates) is joined to its handler when
        /// its holder loads: the XAML compiler joins no event of this assembly's own controls inside
        /// a template.
        /// </summary>
        private void ComboSchema1_Loaded(object sender, RoutedEventArgs e) { ((ComboSchema)((ContentControl)sender).Content).LoadComboSelectionChange += ComboSchema1_LoadComboSelectionChange; }

        private void ComboTypeCombination1_Loaded(object sender, RoutedEventArgs e) { ((ComboTypeCombination)((ContentControl)sender).Content).LoadComboSelectionChange += ComboTypeCombination1_LoadComboSelectionChange; }

        /// <summary>
        /// Schema combo change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboSchema1_LoadComboSelectionChange(object sender, CommonIDEControls.ComboSchema.LoadComboBoxSelectionChangeEventArgs e)
        {
            if (_suspendEvents) return;
            var item = DataGrid1.SelectedItem as SchemaCombinationDefinitionData;
            // With no selected row there is nothing to update.
            if (item == null) return;
            item.Schema = e.NuovoValore.Key;
            item.SchemaName = e.NuovoValore.Name;
            RefreshBinding();
        }
    /// <summary>
    /// TypeCombination combo change
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ComboTypeCombination1_LoadComboSelectionChange(object sender, CommonIDEControls.ComboTypeCombination.LoadComboBoxSelectionChangeEventArgs e)
    {
        if (_suspendEvents) return;
        var item = DataGrid1.SelectedItem as SchemaCombinationDefinitionData;
        if (item == null) return;
        item.TypeCombination = (LimitStateEnum) e.NuovoValore.Key;
        RefreshBinding();
    }


        private void DataGrid1_BeginningEdit(object sender, DataGridBeginningEditEventArgs e) { }

        private void DataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        #endregion

        #region Functions
 
        /// <summary>
        /// Does nothing in the designer, where the model and template data aren't available.
        /// </summary>
        public void SetDefault()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            var setDefaultSchemaCombinationData = new EditTemplateUtility();
            setDefaultSchemaCombinationData.SetDefaultSchemaCombinationData(_templates);
        }

        /// <summary>
        /// Keeps the caller's list, from which Add later picks templates.
        /// </summary>
        public void Init(ref SortedList<int, TemplateBase> templates)
        {
            _templates = templates;
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                RefreshBinding();
            }
        }

        public void Init()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                RefreshBinding();
            }
        }

        /// <summary>
        /// Refresh the data binding in DataGrid
        /// </summary>
        private void RefreshBinding()
        {
            // ItemsSource is set to null first so the grid rebuilds even though the same list
            // instance is assigned again.
            DataGrid1.ItemsSource = null;
            DataGrid1.ItemsSource = Model.wizardBridge.SchemaCombinationDataList;
        }

        /// <summary>
        /// Adds one row for the first Schema template (the rows' Schema key names a Schema), with
        /// the combination type SLU_STR. If there is no Schema template, nothing is added.
        /// </summary>
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            foreach(var template in _templates.Values)
            {
                if (template.PurposeType == PurposeTypeEnum.Schema)
                {
                    var newSchemaCombination = new SchemaCombinationDefinitionData()
                    {
                        Schema = template.Key, SchemaName = template.Name,
                        TypeCombination = LimitStateEnum.SLU_STR
                    };

                    Model.wizardBridge.SchemaCombinationDataList.Add(newSchemaCombination);

                    break;
                }
            }

            RefreshBinding();
        }
        /// <summary>
        /// The default entries of the model's schemes, in place of those of its non-custom ones.
        /// </summary>
        private void ButtonDefault_Click(object sender, RoutedEventArgs e)
        {
            SetDefault();
            RefreshBinding();
        }

    private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            // Removes from the model list, not from the grid's items, so the grid's own collection
            // isn't changed mid-loop; the grid is rebound afterwards.
            foreach (SchemaCombinationDefinitionData item in DataGrid1.SelectedItems)
            {
                Model.wizardBridge.SchemaCombinationDataList.Remove(item);

            }

            RefreshBinding();
        }

        #endregion

    }
}
