/*
 * Offers a drop-down of group-object templates, headed by a "none" entry, preselects the template
 * whose key was last announced, and reports the user's choice to subscribers. The template list
 * and the selected key live in static fields shared by every instance, and
 * NotifyUpdateComboEventHandler fills them. The constructor runs Init at once, so that handler
 * must have run before a control is created. Init turns each GroupObjects template into a
 * ContComboBox and sets the combo's index. SelectionChanged then passes the selected item through
 * ComboBoxSelectionEventChange to LoadComboSelectionChange. Dispose empties the shared template
 * list and drops it.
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
    /// Interaction logic for ComboLinkedLoad.xaml
    /// </summary>
    public partial class ComboLineLoad : UserControl
    {
        #region Property

        private List<ContComboBox> _comboSource;
        /// <summary>
        /// Shared across all instances; only NotifyUpdateComboEventHandler sets it, and Init reads
        /// it.
        /// </summary>
        private static SortedList<int, TemplateBase> _Templates;
        /// <summary>
        /// Template key to preselect. If no GroupObjects template has this key, the "none" entry
        /// stays selected.
        /// </summary>
        private static int _keyCurrentTemplate;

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
        public ComboLineLoad()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it writes to comboBoxCustom, which
            // InitializeComponent creates.
            Init();
        }
        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Opens the drop-down as soon as the control is loaded.
            comboBoxCustom.IsDropDownOpen = true;
        }


        #region Methods

        /// <summary>
        /// Init 
        /// </summary>
        private void Init()
        {
            _comboSource = new List<ContComboBox>();
            {
                // Defaults to 0, the "none" entry added next.
                int index = 0;
                ContComboBox newcol = new ContComboBox();
                // The "none" entry carries key -1 and is always first in the list.
                newcol.Key = -1;
                newcol.Name = "none";
                _comboSource.Add(newcol);
                newcol = null;

                foreach (TemplateBase tem in _Templates.Values)
                {
                    // Only templates whose purpose is GroupObjects are listed; all others are
                    // skipped.
                    if (tem.PurposeType != UtilityLibrary.Tipi.PurposeTypeEnum.GroupObjects)
                    {
                        continue;
                    }

                    newcol = new ContComboBox();
                    newcol.Key = tem.Key;
                    newcol.Name = tem.Name;
                    _comboSource.Add(newcol);
                    newcol = null;

                    if (tem.Key == _keyCurrentTemplate)
                    {
                        // Count - 1 is the index of the entry just added. Example: with "none" at
                        // 0 and two matching templates added before the one whose key equals
                        // _keyCurrentTemplate, index becomes 3. A later template with the same key
                        // would overwrite the index.
                        index = _comboSource.Count - 1;
                    }
                }

                comboBoxCustom.ItemsSource = _comboSource;
                // Set after ItemsSource so the index refers to the new list.
                comboBoxCustom.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Evento del controllo combobox: selectionChanged
        /// </summary>
        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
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
            // Returns early when nobody listens or the selection was cleared, so subscribers never
            // receive a null NuovoValore. Any selection raised during the constructor therefore
            // reaches no subscriber, since none can be attached yet.
            if (this.LoadComboSelectionChange == null || newitemselected == null)
            {
                return;
            }

            try
            {
                LoadComboBoxSelectionChangeEventArgs args = new LoadComboBoxSelectionChangeEventArgs(newitemselected);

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


        #region Statics

        public static void Dispose()
        {
            if (_Templates != null)
            {
                // The list is static, so clearing it affects every instance. A control created
                // afterwards needs a new NotifyUpdateComboEventHandler call before its
                // constructor's Init can run.
                _Templates.Clear();
                _Templates = null;
            }
        }

        public static void NotifyUpdateComboEventHandler(object sender, CommonIDEControls.Load.NotifyUpdateComboLoadTemplateEventArgs e)
        {
            // Affects only controls constructed later, because Init reads these fields once, in
            // the constructor; existing controls keep the list they already built.
            _Templates = e.Templates;
            _keyCurrentTemplate = e.KeyTemplateSelected;
        }
        #endregion

        #endregion

        #region support

        /// <summary>
        /// Container class of combo.
        /// </summary>
        public class ContComboBox
        {
            public string Name { get; set; }
            public int Key { get; set; }
        }
        #endregion
    }
}
