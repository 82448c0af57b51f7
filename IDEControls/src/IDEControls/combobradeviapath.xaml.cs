using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using EventLoggerAndDebug;
using UtilityLibrary.Tipi;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for combobradeviapath.xaml
    /// </summary>
    public partial class ComboBradeviaPath : UserControl
    {
        #region Public classes

        /// <summary>
        /// Class that rappresent the generic object
        /// to be put in combobox.
        /// </summary>
        public class ContComboBox
        {
            public string Content { get; set; }

            public BradeviaPathEnum Path { get; set; }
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

        #region Vars
        private List<ContComboBox> _comboSource;
        #endregion

        #region Methods

        /// <summary>
        /// Items are created before InitializeComponent, so all three paths are in place when the
        /// ComboBox is bound.
        /// </summary>
        public ComboBradeviaPath()
        {
            _comboSource = new List<ContComboBox>();
            Init();
            InitializeComponent();
            this.comboBoxCustom.ItemsSource = _comboSource;
        }

        /// <summary>
        /// Entries appear in this order: Linear, Arbitrary, Circular.
        /// </summary>
        private void Init()
        {
            AddPath(BradeviaPathEnum.Linear);
            AddPath(BradeviaPathEnum.Arbitrary);
            AddPath(BradeviaPathEnum.Circular);
        }

        /// <summary>
        /// The shown text is the enum member name, so renaming a member of BradeviaPathEnum changes
        /// what the user sees. Calling this twice with the same value adds a duplicate entry.
        /// </summary>
        private void AddPath(BradeviaPathEnum path)
        {
            ContComboBox tc = new ContComboBox();
            tc.Path = path;
            tc.Content = tc.Path.ToString();
            _comboSource.Add(tc);
        }

        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The cast throws for a non-ContComboBox item. The exception is logged, and
                // subscribers are not notified.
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
                // NewValue can be null when the selection is cleared. Handler exceptions are
                // logged and swallowed.
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
                if (ComboSelectionChange != null)
                {
                    ComboSelectionChange(this, e);
                }
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.Exception);
            }
        }

        /// <summary>
        /// No Loaded handler calls this method in this control, so InitEvent is raised only when
        /// this method is invoked.
        /// </summary>
        protected virtual void InitEventChange()
        {
            try
            {
                if (InitEvent != null)
                {
                    InitEvent(this, new EventArgs());
                }
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.Exception);
            }
        }
        #endregion
    }
}
