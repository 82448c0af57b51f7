/*
 * Offers a combo box with a single entry, labelled "LoadFunction" and keyed by the last element of
 * the model's load-condition collection, and turns the user's pick into a LoadComboSelectionChange
 * event. The constructor fills the private source list, builds the XAML tree, then binds the list.
 * The selection handler unwraps the chosen ContComboBox and passes it to the protected raiser,
 * which wraps it in event args. Both raisers and the selection handler log any exception at error
 * level instead of letting it escape to the caller.
 */
using EventLoggerAndDebug;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IDEcontrols
{
    /// <summary>
    /// Logica di interazione per ComboDynamicLoadConditions.xaml
    /// </summary>
    public partial class ComboDynamicLoadConditions : UserControl
    {
        #region EVENTARGS
        #region EventArgs Combo ComboBoxSelectionChange

        /// <summary>
        /// Carries the item the user picked; NewValue is null when the selection was cleared,
        /// because the cast in the selection handler lets a null SelectedItem through.
        /// </summary>
        public class LoadComboBoxSelectionChangeEventArgs : EventArgs
        {

            #region Properties

            public ContComboBox NewValue { get; set; }

            #endregion

            #region Costructors


            public LoadComboBoxSelectionChangeEventArgs(ContComboBox newselection)
            {

                NewValue = newselection;

            }

            #endregion
        }
        #endregion

        #endregion
        #region EVENTS

        public event InitEventHandler InitEvent;
        public event LoadComboBoxSelectionChangeEventHandler LoadComboSelectionChange;

        #endregion
        #region Classes

        /// <summary>
        /// Text and key of one combo entry; IdLoadCond is the load-condition key that listeners
        /// receive.
        /// </summary>
        public class ContComboBox
        {
            #region Properties

            public string LoadStringa { get; set; }
            public int IdLoadCond { get; set; }


            #endregion
        }

        #endregion
        #region FIELDS

        private List<ContComboBox> _comboSource;

        public static string PathSessionDir
        {
            get
            {
                return UtilityLibrary.DefaultValues.PathSessionDir;
            }
        }
        #endregion

        #region Property


        #endregion
        #region DELEGATES

        public delegate void InitEventHandler(object sender, EventArgs e);
        public delegate void LoadComboBoxSelectionChangeEventHandler(object sender, LoadComboBoxSelectionChangeEventArgs e);

        #endregion

        #region Constructor

        public ComboDynamicLoadConditions()
        {
            // The list must exist before Init adds to it, and ItemsSource can only be set after
            // InitializeComponent has created comboBoxCustom; entries added to this List later are
            // not shown without a refresh, since List<T> raises no change notifications.
            _comboSource = new List<ContComboBox>();
            Init();
            InitializeComponent();
            comboBoxCustom.ItemsSource = _comboSource;
        }

        private void Init()
        {
            var loadConditions = ModelLibrary.Model.GetIstance().Collections.LoadConditions;

            ContComboBox con = new ContComboBox();
            // Only the key of the element the collection enumerates last is taken, so the single
            // entry follows whichever load condition comes last in that order.
            con.IdLoadCond = loadConditions.LastOrDefault().Key;
            con.LoadStringa = "LoadFunction";
            _comboSource.Add(con);
            con = null;
        }

        #endregion


        #region Methods


        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ContComboBox conten = (ContComboBox)((ComboBox)e.OriginalSource).SelectedItem;
                ComboBoxSelectionEventChange(conten);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, DebugLevel.ERROR);
            }
        }

        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            try
            {
                LoadComboBoxSelectionChangeEventArgs e = new LoadComboBoxSelectionChangeEventArgs(newitemselected);

                if (LoadComboSelectionChange != null)
                    LoadComboSelectionChange(this, e);

                e = null;
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, DebugLevel.ERROR);
            }
        }

        protected virtual void InitEventChange()
        {
            try
            {
                EventArgs e = new EventArgs();
                if (InitEvent != null)
                    InitEvent(this, e);

                e = null;
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, DebugLevel.ERROR);
            }
        }
        #endregion
    }
}
