/*
 * Drop-down whose entries, each a text and an integer key, are supplied from outside through
 * ComboSource. Each selection change is forwarded to ComboSelectionChange subscribers. The
 * constructor binds comboBoxCustom to _comboSource right after InitializeComponent. On load the
 * control raises InitEvent and then opens the drop-down, so InitEvent subscribers run before the
 * list is shown. Exceptions in these paths are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using EventLoggerAndDebug;
using LanguageManager;
using UtilityLibrary.Tipi;

namespace IDEcontrols
{
    public partial class ComboBradeviaModelPoint : UserControl
    {
        #region Public classes

        /// <summary>
        /// Class that rappresent the generic object
        /// to be put in combobox.
        /// </summary>
        public class ContComboBox
        {
            public string Content { get; set; }
            /// <summary>
            /// Nothing in this file reads or checks this value, so duplicate keys are accepted.
            /// </summary>
            public int key { get; set; }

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
            // Assigning a new list replaces only the field; comboBoxCustom stays bound to the list
            // set in the constructor. List<T> raises no change notifications, so changes to the
            // bound list may not appear until ItemsSource is set again.
            set { _comboSource = value; }
        }
        #endregion

        #region vars
        private List<ContComboBox> _comboSource;
        #endregion


        #region methods
        public ComboBradeviaModelPoint()
        {
            _comboSource = new List<ContComboBox>();
            InitializeComponent();
            // comboBoxCustom exists only after InitializeComponent, so the binding has to follow
            // it.
            this.comboBoxCustom.ItemsSource = _comboSource;
            Init();
        }

        private void Init()
        {

        }


        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A cleared selection gives a null SelectedItem, and the event is raised with a
                // null NewValue; a failed cast is logged by the catch below.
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
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
                if (ComboSelectionChange != null)
                {
                    // An exception from one handler stops the handlers after it and is logged
                    // below.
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
                // InitEvent carries no data; subscribers use the sender to reach the control, for
                // example to fill ComboSource.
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

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // InitEvent handlers run first, and the drop-down opens after they return.
            InitEventChange();
            this.comboBoxCustom.IsDropDownOpen = true;
        }

    }
}
