using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using EventLoggerAndDebug;
using LanguageManager;
using UtilityLibrary.Tipi;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for combobradeviagroup.xaml
    /// </summary>
    public partial class ComboBradeviaGroup : UserControl
    {
        #region Public classes

        /// <summary>
        /// Class that rappresent the generic object
        /// to be put in combobox.
        /// </summary>
        public class ContComboBox
        {
            public string Content { get; set; }

            public int Key { get; set; }

        }

        #endregion

        #region Events
        /// <summary>
        /// Event Init
        /// </summary>
        public event InitEventHandler InitEvent;
        public delegate void InitEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Event selection change
        /// </summary>
        public event ComboBoxSelectionChangeEventHandler ComboSelectionChange;

        /// <summary>
        /// delegate for selection change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);

        /// <summary>
        /// Class container of the selected item in combobox
        /// </summary>
        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContComboBox NewValue { get; set; }
            public ComboBoxSelectionChangeEventArgs(ContComboBox newselection)
            {
                NewValue = newselection;
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Container of content of combobox
        /// to be used when want to add
        /// or remove items
        /// </summary>
        public List<ContComboBox> ComboSource
        {
            get { return _comboSource; }
            // Assigning a new list here does not update ItemsSource.
            set { _comboSource = value; }
        }
        #endregion

        #region vars
        private List<ContComboBox> _comboSource;

        #endregion


        #region Methods
        /// <summary>
        /// The ComboBox is bound to the empty list, and callers fill it later through addElement or
        /// ComboSource.
        /// </summary>
        public ComboBradeviaGroup()
        {
            _comboSource = new List<ContComboBox>();
            InitializeComponent();
            this.comboBoxCustom.ItemsSource = _comboSource;
        }

        /// <summary>
        /// Empties _comboSource and binds the ComboBox to it again, so entries added later through
        /// addElement are shown.
        /// </summary>
        public void Clear()
        {
            _comboSource.Clear();
            this.comboBoxCustom.ItemsSource = null;
            this.comboBoxCustom.ItemsSource = _comboSource;
        }

        /// <summary>
        /// The list raises no change notifications, so new entries appear only when the ComboBox
        /// rebuilds its items. Duplicate keys or texts are accepted as given.
        /// </summary>
        public void addElement(string s, int g)
        {
            ContComboBox ti = new ContComboBox();
            ti.Content = s;
            ti.Key = g;
            _comboSource.Add(ti);

        }

        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Items are expected to be ContComboBox. Any other type throws in the cast, and
                // the exception is only logged.
                ContComboBox selectedElement = (ContComboBox)((ComboBox)e.OriginalSource).SelectedItem;
                ComboBoxSelectionEventChange(selectedElement);
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.Exception);
            }
        }

        /// <summary>
        /// event throw when there is a change in combobox selection
        /// </summary>
        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            try
            {
                // Raised even for a null selection, so subscribers must handle a null NewValue.
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
                if (ComboSelectionChange != null)
                {
                    ComboSelectionChange(this, e);
                }
                e = null;
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.Exception);
            }
        }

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
                Logger.Log(exc, DebugLevel.Exception);
            }
        }
        #endregion

        /// <summary>
        /// InitEvent runs first, so subscribers can add entries before the drop-down opens
        /// automatically.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitEventChange();
            this.comboBoxCustom.IsDropDownOpen = true;
        }

    }
}
