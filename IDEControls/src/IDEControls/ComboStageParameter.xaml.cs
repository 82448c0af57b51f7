/*
 * Offers every OperationEnum value as a combo box entry and raises SelectionChanged with the
 * chosen operation. Init loops over the enum inside the constructor, before InitializeComponent,
 * so the list is complete when it becomes ItemsSource. Any member added to the enum shows up
 * without further code. The selection handler casts the selected item, and
 * ComboBoxSelectionEventChange raises the event; exceptions in both steps are logged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using EventLoggerAndDebug;
using Objects.Analyses;
using Objects.Template;
using UtilityLibrary.Tipi;
using static Objects.Analyses.StageDefinition;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for ComboStageParameter.xaml
    /// </summary>
    public partial class ComboStageParameter : UserControl
    {
        #region Events
        public delegate void InitEventHandler(object sender, System.EventArgs e);
        public event InitEventHandler InitEvent;
        /// <summary>
        /// Uses the nested SelectionChangedEventArgs below, whose NewValue holds a ContComboBox
        /// rather than a WPF item list.
        /// </summary>
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
        public event SelectionChangedEventHandler SelectionChanged;
        #endregion


        #region VariablesAndProperties
        List<ContComboBox> _comboSource;

        #endregion
        #region constructor
        public ComboStageParameter()
        {
            _comboSource = new List<ContComboBox>();
            Init();
            InitializeComponent();
            // The List is not observable, but nothing changes it after this point, so it never
            // needs a refresh.
            comboBoxCustom.ItemsSource = this._comboSource;
        }


        #endregion

        #region Method

        private void Init()
        {
            // Enum.GetValues returns values ordered by their underlying numeric value, so entries
            // appear in that order, which is not necessarily the order of declaration.
            foreach (OperationEnum item in Enum.GetValues(typeof(OperationEnum)))
            {
                var entry = new ContComboBox();
                entry.Operation = item;
                // The display text is the member name; the value itself is stored in Operation.
                entry.name = item.ToString();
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
                // If the selection is cleared, the cast yields null and subscribers get a null
                // NewValue; other cast failures are logged.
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
        /// Wraps the entry in the nested args type and raises the event; a subscriber that throws
        /// is logged, and the subscribers after it are skipped.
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
        public class ContComboBox
        {
            public string name { get; set; }
            /// <summary>
            /// Keeps the enum value itself, so subscribers do not have to parse the name back into
            /// a value.
            /// </summary>
            public OperationEnum Operation { get; set; }
        }
        #endregion
    }
}
