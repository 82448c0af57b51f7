/*
 * Presents the two BradeviaPhaseTypeEnum values, PUSHOVER and TIMEHISTORY, as combo box entries
 * and reports the user's choice as a typed event. The constructor builds the item list before
 * InitializeComponent and then gives it to the combo box as ItemsSource. The selection handler
 * casts the selected item and passes it to ComboBoxSelectionEventChange, which raises
 * ComboSelectionChange. Both the handler and the raiser catch exceptions from casting or from
 * subscribers and log them instead of passing them on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using EventLoggerAndDebug;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for ComboBradeviaPhase.xaml
    /// </summary>
    public partial class ComboBradeviaPhase : UserControl
    {

        /// <summary>
        /// Pairs a phase value with its display text, which is the enum member name produced by
        /// ToString.
        /// </summary>
        public class ContComboBox
        {
            public string Content { get; set; }
            public UtilityLibrary.Tipi.BradeviaPhaseTypeEnum Phase { get; set; }
        }


        /// <summary>
        /// A plain List raises no change notifications; this one is filled once in Init and never
        /// changed afterwards.
        /// </summary>
        List<ContComboBox> _comboSource;

        public ComboBradeviaPhase()
        {
            _comboSource = new List<ContComboBox>();
            // Runs before ItemsSource is set, so the combo box receives a list that already holds
            // both entries.
            Init();
            InitializeComponent();
            comboBoxCustom.ItemsSource = this._comboSource;
        }
        private void Init()
        {
            ContComboBox c = new ContComboBox();
            c.Phase = UtilityLibrary.Tipi.BradeviaPhaseTypeEnum.PUSHOVER;
            c.Content = c.Phase.ToString();
            _comboSource.Add(c);
            c = null;

            c = new ContComboBox();
            c.Phase = UtilityLibrary.Tipi.BradeviaPhaseTypeEnum.TIMEHISTORY;
            c.Content = c.Phase.ToString();
            _comboSource.Add(c);
            c = null;

        }
        public delegate void InitEventHandler(object sender, System.EventArgs e);
        public event InitEventHandler InitEvent;
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);
        public event ComboBoxSelectionChangeEventHandler ComboSelectionChange;

        #region CallBack

        private void comboBoxCustom_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // When nothing is selected the cast yields null, and the event is still raised
                // with a null NewValue; a source that is not a ComboBox, or an item of another
                // type, throws and is logged below.
                ContComboBox newitemselected = (ContComboBox)((System.Windows.Controls.ComboBox)e.OriginalSource).SelectedItem;
                ComboBoxSelectionEventChange(newitemselected);
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.ERROR);
            }
        }
        #endregion
        #region Events Invoke


        public class ComboBoxSelectionChangeEventArgs : System.EventArgs
        {
            public ContComboBox NewValue { get; set; }
            public ComboBoxSelectionChangeEventArgs(ContComboBox newselection)
            {
                this.NewValue = newselection;
            }
        }

        /// <summary>
        /// An exception from a subscriber is caught and logged here; it also stops any handlers
        /// registered after the failing one from being called.
        /// </summary>
        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            try
            {
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
                if (ComboSelectionChange != null)
                {
                    ComboSelectionChange(this, e);
                }
                e = null;
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.ERROR);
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
                Logger.Log(exc, DebugLevel.ERROR);
            }
        }
        #endregion
    }
}
