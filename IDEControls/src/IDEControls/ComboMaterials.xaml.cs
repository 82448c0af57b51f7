/*
 * Fills a combo box with the masonry material templates from the shared Model and raises
 * SelectionChanged with the chosen entry's id and name. Init runs inside the constructor before
 * InitializeComponent, so ItemsSource receives a list that is already complete, and nothing
 * updates it afterwards. A selection passes from the handler through ComboBoxSelectionEventChange
 * to subscribers, and exceptions in either step are logged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using EventLoggerAndDebug;
using ModelLibrary;
using Objects.Template;
using UtilityLibrary.Tipi;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for ComboMaterials.xaml
    /// </summary>
    public partial class ComboMaterials : UserControl
    {
        #region Events
        public delegate void InitEventHandler(object sender, System.EventArgs e);
        public event InitEventHandler InitEvent;
        /// <summary>
        /// SelectionChangedEventArgs here refers to the nested type that carries a ContComboBox,
        /// not to the WPF event args.
        /// </summary>
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
        public event SelectionChangedEventHandler SelectionChanged;
        #endregion


        #region VariablesAndProperties
        /// <summary>
        /// A snapshot of the materials taken at construction; because it is a plain List, any later
        /// change would need Items.Refresh to appear.
        /// </summary>
        List<ContComboBox> _comboSource;

        #endregion
        #region constructor
        public ComboMaterials()
        {
            _comboSource = new List<ContComboBox>();
            Init();
            InitializeComponent();
            comboBoxCustom.ItemsSource = this._comboSource;
        }


        #endregion

        #region Method

        private void Init()
        {
            // Iterating a SortedList's Values yields the templates in ascending key order, so
            // entries appear sorted by key; an empty result leaves the combo box with no items at
            // all, since this control adds no placeholder.
            SortedList<int, TemplateBase> materiali = Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.MasonryMaterial);
            foreach (var item in materiali.Values)
            {
                ContComboBox entry = new ContComboBox();
                entry.id = item.Key;
                entry.name = item.Name;
                _comboSource.Add(entry);
                entry = null;
            }
        }
        #endregion


        #region CallBacks
        private void comboBoxCustom_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // The value is null when nothing is selected; any failed cast is caught and
                // logged.
                ContComboBox newitemselected = (ContComboBox)((System.Windows.Controls.ComboBox)e.OriginalSource).SelectedItem;
                ComboBoxSelectionEventChange(newitemselected);
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.ERROR);
            }

        }

        #endregion
        #region Event Invokes
        //Init
        protected virtual void InitEventChange()
        {
            try
            {
                EventArgs e = new EventArgs();
                if (InitEvent != null)
                {
                    InitEvent(this, e);
                }
                e = null;
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.ERROR);
            }
        }

        //selectionchange
        #region SelectionChange
        public class SelectionChangedEventArgs : System.EventArgs
        {
            public ContComboBox NewValue { get; set; }
            public SelectionChangedEventArgs(ContComboBox newselection)
            {
                this.NewValue = newselection;
            }
        }
        /// <summary>
        /// An exception from a handler is logged, and delivery stops for any handlers registered
        /// after the one that failed.
        /// </summary>
        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            try
            {
                SelectionChangedEventArgs e = new SelectionChangedEventArgs(newitemselected);
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, e);
                }
                e = null;
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.ERROR);
            }
        }
        #endregion
        #endregion
        #region helpers types
        /// <summary>
        /// Holds only the template's Key and Name, not a reference to the template itself.
        /// </summary>
        public class ContComboBox
        {
            public string name { get; set; }
            public int id { get; set; }
        }
        #endregion
    }
}
