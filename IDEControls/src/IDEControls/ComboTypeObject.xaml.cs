/*
 * Turns each TypeObjectEnum value into a combo box entry and reports the user's choice through
 * SelectionChanged. Init builds the entries from the constructor, before InitializeComponent, and
 * they are then set as ItemsSource; after that the list stays fixed. A selection flows from the
 * handler into ComboBoxSelectionEventChange, which wraps the entry in the nested args type and
 * raises the event. Both methods log exceptions instead of rethrowing them.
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
    /// Interaction logic for ComboTypeObject.xaml
    /// </summary>
    public partial class ComboTypeObject : UserControl
    {
        #region Events
        public delegate void InitEventHandler(object sender, System.EventArgs e);
        public event InitEventHandler InitEvent;
        /// <summary>
        /// The args type is this class's nested SelectionChangedEventArgs, which hides the WPF type
        /// of the same name inside the class.
        /// </summary>
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
        public event SelectionChangedEventHandler SelectionChanged;
        #endregion


        #region VariablesAndProperties
        /// <summary>
        /// Fixed once built: only Init adds to it, and the combo box is never refreshed.
        /// </summary>
        List<ContComboBox> _comboSource;

        #endregion
        #region constructor
        public ComboTypeObject()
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
            // The order follows Enum.GetValues, which sorts by underlying value; an enum with no
            // members would leave the box empty.
            foreach (TypeObjectEnum item in Enum.GetValues(typeof(TypeObjectEnum)))
            {
                var entry = new ContComboBox();
                entry.TypeObject = item;
                // The visible text is the member name, while the value itself is kept in
                // TypeObject for subscribers.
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
                // A null SelectedItem casts to null and is still passed on; an item of another
                // type throws, and the exception is logged.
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
        /// Exceptions from subscribers are logged here; once one handler throws, the handlers after
        /// it are not called.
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
            public TypeObjectEnum TypeObject { get; set; }
        }
        #endregion
    }
}
