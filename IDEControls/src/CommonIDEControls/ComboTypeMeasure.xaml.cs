/*
 * Fills a drop-down with the model's Schema templates when the control loads and reports the
 * user's choice. The list is created empty in the constructor and filled by Init from the Loaded
 * handler, so the combo shows nothing until then. Each template becomes a ContComboBox holding its
 * key and name. The SelectionChanged handler passes the selected item through
 * ComboBoxSelectionEventChange, which raises LoadComboSelectionChange and logs any exception a
 * handler throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Objects.Template;
using UtilityLibrary;


namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboTypeMeasure.xaml
    /// </summary>
    public partial class ComboSchema : UserControl
    {
        #region Property

        /// <summary>
        /// Created once in the constructor; Init appends to this list rather than replacing it.
        /// </summary>
        private List<ContComboBox> _comboSource;

        #endregion

        #region Event

        // Delegato
        public delegate void LoadComboBoxSelectionChangeEventHandler(object sender, LoadComboBoxSelectionChangeEventArgs e);
        // EventArgs
        public class LoadComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContComboBox NuovoValore { get; set; }
            public LoadComboBoxSelectionChangeEventArgs(ContComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }
        // Evento
        public event LoadComboBoxSelectionChangeEventHandler LoadComboSelectionChange;

        //INIT
        public delegate void InitEventHandler(object sender, EventArgs e);
        public event InitEventHandler InitEvent;

        #endregion

        #region Constructors
        public ComboSchema()
        {
            this._comboSource = new List<ContComboBox>(); ;

            InitializeComponent();

         

        }
        #endregion


        #region Methods

        /// <summary>
        /// Init Dropdown list
        /// </summary>
        private void Init()
        {
            // GetTemplates is already asked for Schema templates; the check below filters on the
            // purpose again.
            foreach (TemplateBase tem in ModelLibrary.Model.GetIstance().GetTemplates(UtilityLibrary.Tipi.PurposeTypeEnum.Schema).Values)
            {
                if (tem.PurposeType != UtilityLibrary.Tipi.PurposeTypeEnum.Schema)
                {
                    continue;
                }

                ContComboBox newcol = new ContComboBox();
                newcol.Key = tem.Key;
                newcol.Name = tem.Name;
                _comboSource.Add(newcol);
                newcol = null;
            }

            // Assigned after the loop so the combo binds to the complete list.
            comboBoxCustom.ItemsSource = _comboSource;
        }

        /// <summary>
        /// Evento del controllo combobox: selectionChanged
        /// </summary>
        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // If OriginalSource is not a ComboBox, the property access on the null as-cast
                // result throws, and the catch logs it. A null SelectedItem is passed on as null.
                ContComboBox item = (ContComboBox)(e.OriginalSource as ComboBox).SelectedItem;

                ComboBoxSelectionEventChange(item);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex);
            }
        }

        /// <summary>
        /// Comboox New selection Event
        /// </summary>
        /// <param name="newitemselected">New selection</param>
        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            try
            {
                LoadComboBoxSelectionChangeEventArgs args = new LoadComboBoxSelectionChangeEventArgs(newitemselected);

                // Raised only when handlers are attached; a cleared selection is forwarded with
                // NuovoValore null.
                if (LoadComboSelectionChange != null)
                {
                    LoadComboSelectionChange(this, args);
                }

                args = null;

            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex);
            }
        }


        /// <summary>
        /// Init End Event
        /// </summary>
        protected virtual void InitEventChange()
        {
            try
            {
                EventArgs args = new EventArgs();

                if (InitEvent != null)
                {
                    // Raises InitEvent with empty EventArgs when subscribers exist, and logs any
                    // exception they throw.
                    InitEvent(this, args);
                }

                args = null;

            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex);
            }
        }
        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading happens here and not in the constructor, so the model is first queried when
            // the control is loaded.
            Init();
        }

        #region support

        /// <summary>
        /// Container class of combo.
        /// </summary>
        public class ContComboBox
        {
            public string Name { get; set; }
            /// <summary>
            /// The template's Key; Name holds its displayed name.
            /// </summary>
            public int Key { get; set; }
        }
        #endregion
    }
}
