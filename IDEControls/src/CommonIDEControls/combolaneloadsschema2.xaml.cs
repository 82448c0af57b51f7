/*
 * Offers one combo of the model's vehicle-load templates, headed by a "none" entry with key 0, and
 * forwards each pick to LoadComboSelectionChange subscribers. Init fills the list in the
 * constructor from the shared template collection and selects nothing. The current key arrives
 * through Tag as a boxed int, and UserControl_Loaded uses it to select the matching entry.
 * Selection changes pass through ComboBoxSelectionEventChange, which drops null items and logs
 * exceptions thrown by handlers.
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
    /// Logica di interazione per ComboLaneLoadsSchema2.xaml
    /// </summary>
    public partial class ComboLaneLoadsSchema2 : UserControl
    {
        #region Classi Annidate
        /// <summary>
        /// Carries the newly selected entry to LoadComboSelectionChange handlers.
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
            /// Template key of the entry, or 0 for "none".
            /// </summary>
            public int Key { get; set; }
        }

        #endregion

        #region Proprietà
        #region Private
        /// <summary>
        /// List bound to the combo. Init builds it as a new list.
        /// </summary>
        private List<ContComboBox> _comboSource;
        #endregion

        #region Delegati

        public delegate void LoadComboBoxSelectionChangeEventHandler(object sender, LoadComboBoxSelectionChangeEventArgs e);
        public delegate void InitEventHandler(object sender, EventArgs e);
        #endregion

        #region Eventi
        public event LoadComboBoxSelectionChangeEventHandler LoadComboSelectionChange;
        public event InitEventHandler InitEvent;

        #endregion

        /// <summary>
        /// Key read from Tag on Loaded. Later selections do not update it.
        /// </summary>
        public int KeyCurrent { get; set; }

        #endregion

        #region Costruttori
        public ComboLaneLoadsSchema2()
        {
            InitializeComponent();
            this.Init();
        }
        #endregion

        #region Gestione Eventi
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Tag must be a boxed int when the control loads. Any other type fails the cast, and a
            // null Tag throws.
            this.KeyCurrent = (int)this.Tag;
            int curi = 0;
            // Selects the first entry with that key, so 0 selects "none". With no match nothing is
            // selected.
            foreach (var itemxcombo in this.comboBoxCustom.Items)
            {
                if (((ContComboBox)itemxcombo).Key == this.KeyCurrent)
                {
                    this.comboBoxCustom.SelectedIndex = curi;
                    break;
                }
                curi++;
            }
        }

        #region Metodi In Callback
        private void Init()
        {
            this._comboSource = new List<ContComboBox>();

            #region none
            this._comboSource.Add(new ContComboBox() { Key = 0, Name = "none" });
            #endregion

            ContComboBox buffer = null;
            foreach (var Template in ModelLibrary.Model.GetIstance().Collections.Templates.Values)
            {
                // Skips templates that are not LoadTemplate, and among those that are, any purpose
                // other than VehicleLoad.
                if (Template is LoadTemplate)
                {
                    LoadTemplate templatex = Template as LoadTemplate;
                    if (templatex.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.VehicleLoad)
                    {
                        buffer = new ContComboBox();
                        buffer.Key = templatex.Key;
                        buffer.Name = templatex.Name;
                        this._comboSource.Add(buffer);
                        buffer = null;
                    }
                }
            }

            // No selection is made here; it waits for Loaded, when Tag holds the key.
            this.comboBoxCustom.ItemsSource = this._comboSource;
        }

        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A failed cast is logged. A null SelectedItem is passed on and dropped by
                // ComboBoxSelectionEventChange.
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
            if (LoadComboSelectionChange == null || newitemselected == null) { return; }

            try
            {
                LoadComboBoxSelectionChangeEventArgs arg = new LoadComboBoxSelectionChangeEventArgs(newitemselected);
                if (LoadComboSelectionChange != null) { LoadComboSelectionChange(this, arg); }
                arg = null;
            }
            catch (Exception e)
            {
                // An exception from a handler is logged and does not reach the combo.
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
    }
}
