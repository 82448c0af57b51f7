/*
 * Lists the group-object templates held by the shared Model, preceded by a "nothing" entry, and
 * reports the user's pick through SelectionChanged. Init reads the templates once, inside the
 * constructor and before InitializeComponent, and the finished list becomes the combo box's
 * ItemsSource. Later changes to the model are therefore not shown. The selection handler casts the
 * selected item, and ComboBoxSelectionEventChange raises the event; exceptions in either step are
 * logged rather than passed on.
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
    /// Interaction logic for ComboGroups.xaml
    /// </summary>
    public partial class ComboGroups : UserControl
    {
        #region Events
        public delegate void InitEventHandler(object sender, System.EventArgs e);
        public event InitEventHandler InitEvent;
        /// <summary>
        /// Inside this class the unqualified name SelectionChangedEventArgs means the nested type
        /// below, so the WPF args in the handler must be written fully qualified.
        /// </summary>
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
        public event SelectionChangedEventHandler SelectionChanged;
        #endregion


        #region VariablesAndProperties
        List<ContComboBox> _comboSource;

        #endregion
        #region constructor
        public ComboGroups()
        {
            _comboSource = new List<ContComboBox>();
            // Model.GetIstance is called from here, so the model must be available when the
            // control is constructed.
            this.Init();
            this.InitializeComponent();
           this.comboBoxCustom.ItemsSource = this._comboSource;
        }


        #endregion

        #region Method

        private void Init()
        {
            var gruppi = Model.GetIstance().Collections.GetTemplates(PurposeTypeEnum.GroupObjects);
            {
                // The placeholder is added first, so it always sits at index 0; only its id 0 and
                // the name "nothing" set it apart from template entries.
                var entry = new ContComboBox();
                entry.id = 0;
                entry.name = "nothing";
                _comboSource.Add(entry);
                entry = null;
            }

            // Templates follow the order of the collection's Values; for the SortedList that
            // GetTemplates returns, that is ascending key order.
            foreach (var item in gruppi.Values)
            {
                var entry = new ContComboBox();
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
                // A cleared selection is passed on as null; an item of another type makes the cast
                // throw, and the exception is logged.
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
        /// An exception from a subscriber is logged here, and subscribers registered after the
        /// failing one are not called.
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
            public int id { get; set; }
        }
        #endregion
    }
}
