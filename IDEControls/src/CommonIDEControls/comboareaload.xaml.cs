/*
 * Shows a drop-down of area-load templates, headed by a "none" entry, and passes the user's pick
 * to subscribers of LoadComboSelectionChange. The template list and the key to preselect are
 * static, so every instance shares them. NotifyUpdateComboEventHandler must store them before an
 * instance is built, because the constructor reads them at once to fill the list. Each selection
 * goes from comboBoxCustom_SelectionChanged to ComboBoxSelectionEventChange, which wraps the
 * chosen entry in event arguments and logs any handler failure.
 */
using EventLoggerAndDebug;
using ModelLibrary;
using Objects.Template;
using Objects.Loads;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CommonIDEControls
{
    /// <summary>
    /// Logica di interazione per ComboAreaLoad.xaml
    /// </summary>
    public partial class ComboAreaLoad : UserControl
    {
        #region Classi Annidate
        /// <summary>
        /// Carries the entry just chosen in the combo to LoadComboSelectionChange handlers.
        /// </summary>
        public class LoadComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContComboBox NuovoValore { get; set; }

            public LoadComboBoxSelectionChangeEventArgs(ContComboBox newselection)
            {
                this.NuovoValore = newselection;
            }
        }

        /// <summary>
        /// Contenitore dei valori caricati nelle combo
        /// </summary>
        public class ContComboBox
        {
            public string Name { get; set; }
            /// <summary>
            /// Template key of the entry, or -1 for the "none" entry.
            /// </summary>
            public int Key { get; set; }
        }

        #endregion

        #region Proprietà
        #region Private
        private List<ContComboBox> _comboSource;
        /// <summary>
        /// Shared by every instance and filled only by NotifyUpdateComboEventHandler. Being a
        /// SortedList, its values come in ascending key order, which sets the order of the combo
        /// entries.
        /// </summary>
        private static SortedList<int, TemplateBase> _Templates;
        /// <summary>
        /// Key of the template to preselect. If no area-load template has it, Init leaves "none"
        /// selected.
        /// </summary>
        private static int _keyCurrentTemplate;

        #endregion

        #region Delegati

        public delegate void LoadComboBoxSelectionChangeEventHandler(object sender, LoadComboBoxSelectionChangeEventArgs e);
        public delegate void InitEventHandler(object sender, EventArgs e);
        #endregion

        #region Eventi
        public event LoadComboBoxSelectionChangeEventHandler LoadComboSelectionChange;
        public event InitEventHandler InitEvent;

        #endregion
        #endregion

        #region Costruttori
        public ComboAreaLoad()
        {
            InitializeComponent();
            this.Init();
        }
        #endregion

        #region Gestione Eventi
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The list opens as soon as the control is loaded.
            this.comboBoxCustom.IsDropDownOpen = true;
        }

        #region Metodi In Callback
        private void Init()
        {
            this._comboSource = new List<ContComboBox>();
            // Index to select. It stays 0, the "none" entry, unless the current key is found.
            int curi = 0;

            #region none
            this._comboSource.Add(new ContComboBox() { Key = -1, Name = "none" });
            #endregion

            ContComboBox buffer = null;
            // Only AreaLoad templates are listed. With templates 3 (area load), 5 (vehicle load)
            // and 7 (area load) and a current key of 7, the list is none, 3, 7 and curi becomes 2.
            foreach (var item in _Templates.Values)
            {
                if(item.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.AreaLoad)
                {
                    buffer = new ContComboBox();
                    buffer.Key = item.Key;
                    buffer.Name = item.Name;
                    this._comboSource.Add(buffer);
                    buffer = null;
                    if (item.Key == _keyCurrentTemplate)
                    {
                        // Count - 1 is the index of the entry just added.
                        curi = this._comboSource.Count - 1;
                    }
                }
               
            }

            this.comboBoxCustom.ItemsSource = this._comboSource;
            // This is set inside the constructor, before anyone can subscribe to
            // LoadComboSelectionChange, so the initial selection is not forwarded.
            this.comboBoxCustom.SelectedIndex = curi;

        }

        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A null SelectedItem is passed on and then dropped by
                // ComboBoxSelectionEventChange. A failed cast is logged.
                ContComboBox obj = (ContComboBox)((ComboBox)e.OriginalSource).SelectedItem;
                this.ComboBoxSelectionEventChange(obj);
            }
            catch (Exception excp)
            {
                Logger.Log(excp, DebugLevel.ERROR);
            }

        }
        #region EventChange
        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            // Nothing is raised when there are no subscribers or the item is null.
            if (this.LoadComboSelectionChange == null || newitemselected == null) { return; }
            try
            {
                LoadComboBoxSelectionChangeEventArgs arg = new LoadComboBoxSelectionChangeEventArgs(newitemselected);
                if (LoadComboSelectionChange != null) { LoadComboSelectionChange(this, arg); }
                arg = null;
            }
            catch (Exception e)
            {
                // An exception from a handler is logged here and does not reach the combo.
                Logger.Log(e, DebugLevel.ERROR);
            }

        }

        /// <summary>
        /// Raises InitEvent with empty arguments and logs any handler exception.
        /// </summary>
        protected virtual void InitEventChange()
        {
            try
            {
                EventArgs arg = new EventArgs();
                if (InitEvent != null) { this.InitEvent(this, arg); }
                arg = null;
            }
            catch (Exception e)
            {
                Logger.Log(e, DebugLevel.ERROR);
            }
        }
        #endregion
        #endregion

        #endregion

        #region Metodi Pubblici
        /// <summary>
        /// Clears the list shared by all instances. Because Init reads that list,
        /// NotifyUpdateComboEventHandler must run again before another instance is built.
        /// </summary>
        public static void Dispose()
        {
            if(_Templates != null)
            {
                _Templates.Clear();
                _Templates = null;
            }
        }
        #endregion

        #region Eventi In ricezione
        /// <summary>
        /// Stores the templates and the key for instances built afterwards. Instances already built
        /// keep their list, since Init runs only in the constructor.
        /// </summary>
        public static void NotifyUpdateComboEventHandler(object sender, Load.NotifyUpdateComboLoadTemplateEventArgs e)
        {
            _Templates = e.Templates;
            _keyCurrentTemplate = e.KeyTemplateSelected;
        }
        #endregion
    }
}
