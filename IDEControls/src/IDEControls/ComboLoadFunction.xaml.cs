/*
 * Fills a combo box with every template whose purpose is LoadDynamicFunction and reports the
 * chosen one through LoadComboSelectionChange. The constructor creates the private list and lets
 * Init add one ContComboBox per template, with its key as Id and its name as LoadStringa. It then
 * builds the XAML tree and only after that binds the list, because comboBoxCustom does not exist
 * before InitializeComponent. A selection flows from comboBoxCustom_SelectionChanged to the
 * protected ComboBoxSelectionEventChange, which wraps it in event args. Both methods, and the
 * InitEvent raiser, log any exception at error level and return normally.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ModelLibrary;
using UtilityLibrary;
using Objects;
using EventLoggerAndDebug;

namespace IDEcontrols
{
    /// <summary>
    /// Logica di interazione per ComboLoadFunction.xaml
    /// </summary>
    public partial class ComboLoadFunction : UserControl
    {
        #region EVENTARGS
        #region EventArgs Combo ComboBoxSelectionChange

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

        public class ContComboBox
        {
            #region Properties

            public string LoadStringa { get; set; }
            public int Id { get; set; }


            #endregion
        }

        #endregion
        #region FIELDS

        private List<ContComboBox> _comboSource;


        #endregion

        #region Property


        #endregion
        #region DELEGATES

        public delegate void InitEventHandler(object sender, EventArgs e);
        public delegate void LoadComboBoxSelectionChangeEventHandler(object sender, LoadComboBoxSelectionChangeEventArgs e);

        #endregion

        #region Constructor

        public ComboLoadFunction()
        {
            _comboSource = new List<ContComboBox>();
            Init();
            InitializeComponent();
            comboBoxCustom.ItemsSource = _comboSource;
        }

        private void Init()
        {
            // Entries appear in the order the returned collection enumerates its Values; with no
            // matching templates the combo is simply empty.
            foreach(Objects.Template.TemplateBase templ in Model.GetIstance().GetTemplates(UtilityLibrary.Tipi.PurposeTypeEnum.LoadDynamicFunction).Values)
            {
                ContComboBox con = new ContComboBox();
                con.Id = templ.Key;
                con.LoadStringa = templ.Name;
                _comboSource.Add(con);
                con = null;
            }
        }

        #endregion


        #region Methods


        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // e.OriginalSource is cast to ComboBox; a cleared selection yields a null
                // SelectedItem, which is forwarded as a null NewValue.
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

                // The null check lets the control run with no subscriber; a handler's exception is
                // caught below and logged, so it never reaches the selection handler.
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
                // Raises InitEvent with empty arguments; unlike the selection event, it carries no
                // data.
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
