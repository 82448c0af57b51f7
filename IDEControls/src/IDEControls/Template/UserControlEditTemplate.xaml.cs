/*
 * Pairs an ElementDefineUI, which lists and selects templates, with a dock panel showing the
 * detail editor for the selected template. The constructor with arguments stores the model, the
 * templates, the purpose and the preview flag, then Init wires the selector's events and
 * initializes it. On each selection change the old editor's id is read, the panel is cleared and
 * ElementDetailUImanager builds a new editor that is given that id. Name changes, validation,
 * binding refresh and updates are all passed on to the manager together with the current editor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using EventLoggerAndDebug;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using ResourcesManager;
using ModelLibrary;
using Objects.Template;
using IDEcontrols.CustomStandard;

namespace IDEcontrols.Template
{
    public partial class UserControlEditTemplate
    {
        // user control che conterrà l'editor del singolo oggetto
        public UserControl _elementDetailUI;
        /// <summary>
        /// Builds the detail editors and carries out the name, validation, refresh and update
        /// operations on them.
        /// </summary>
        ElementDetailUImanager _elementDetailUImanager = new ElementDetailUImanager();
        SortedList<int, TemplateBase> _templates;
        Model _model;
        PurposeTypeEnum _purposeType;
        bool _showPreview;

        public UserControlEditTemplate()
        {
            InitializeComponent();
        }

        public ElementDefineUI elementDefineUI
        {
            get { return _elementDefineUI; }
        }

        public void Dispose()
        {
            if (_templates != null)
                _templates = null;
            // This calls Dispose on the ElementDetailUImanager type, not on the
            // _elementDetailUImanager instance.
            ElementDetailUImanager.Dispose();
        }

        public UserControlEditTemplate(ref Model model, ref SortedList<int, TemplateBase> templates,
                                PurposeTypeEnum PurposeType, bool showPreview = false)
        {
            _templates = templates;
            _model = model;
            _purposeType = PurposeType;
            _showPreview = showPreview;

            // The fields are set before Init because Init passes them to _elementDefineUI.Init.
            // InitializeComponent comes first because Init uses _elementDefineUI.
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            // Each call to Init adds these handlers again, so calling it twice would run each
            // handler twice per event.
            _elementDefineUI.ItemNameChangedEventhandler += _elementDefineUI_ItemNameChanged;
            _elementDefineUI.ChangeGridSelectedItem += _elementDefineUI_changeGridSelectedItem;
            _elementDefineUI.AskIsValidatedHandler += _elementDefineUI_AskIsValidatedHandler;
            _elementDefineUI.Init(ref _model, ref _templates, _purposeType);

        }

        void _elementDefineUI_AskIsValidatedHandler(object sender, ElementDefineUI.ItemSelectedEventArgs e)
        {
            // The validation flag is updated only when a template is selected; otherwise it keeps
            // its previous value.
            if (e.TemplateSelected != null)
                _elementDefineUI.IsValidated = IsValidated();

        }

        void _elementDefineUI_changeGridSelectedItem(object sender, ElementDefineUI.ItemSelectedEventArgs e)
        {
            // Stays 0 when no editor has been shown yet, for example on the first selection.
            int idScheda = 0;
            if (_elementDetailUI != null) // se exist..
            {
                idScheda = _elementDetailUImanager.GetIdScheda(_elementDetailUI);
                // The old editor is removed before the new one is added, so the panel holds at
                // most one child.
                myDockWindow.Children.Clear();
                _elementDetailUI = null;
            }
            _elementDetailUI_NewControlInWindow(e.TemplateSelected, idScheda);
        }

        void _elementDetailUI_NewControlInWindow(TemplateBase TemplateSelected, int idScheda)
        {
            try
            {
                // With no template selected, a centred label is shown instead of an editor. For a
                // selected combo text of "Spectrum" the label reads "No Spectrum available to
                // show".
                if (TemplateSelected == null)
                {
                    // If the combo has no selection, reading Text throws; the exception is caught
                    // and logged below, and the panel stays empty.
                    string itemTag = ((dropboxImage)_elementDefineUI.comboItems.SelectedItem).Text;
                    Label newLb = new Label { Content = "No " + itemTag + " available to show" };
                    newLb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    newLb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    newLb.FontSize = 18;
                    _elementDetailUI = new UserControl { Content = newLb };
                    myDockWindow.Children.Add(_elementDetailUI);
                }
                else if (_templates.ContainsKey(TemplateSelected.Key))
                {
                    //aggiorna usercontrol
                    _elementDetailUI = _elementDetailUImanager.GetElementDetailUserControl(ref TemplateSelected,
                        ref _templates, ref _model, _model.PathSessionDir, idScheda, _showPreview);

                    //set DockPanel parent size
                    if (((ScrollViewer)myDockWindow.Parent).ActualHeight > 0)
                        myDockWindow.Height = ((ScrollViewer)myDockWindow.Parent).ActualHeight;
                    // If the selected template's key is not in _templates, neither branch runs and
                    // the panel remains empty after the Clear.
                    myDockWindow.Children.Add(_elementDetailUI);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log(
                    ex,
                    "in WIndowEditTemplate>_elementDetailUI_NewControlInWindow: " + ex.Message,
                    DebugLevel.Error);
            }
        }

        void _elementDefineUI_ItemNameChanged(object sender, ElementDefineUI.ItemNameChangedEventArgs ea)
        {
            _elementDetailUImanager.ChangeNameTemplate(ref _elementDetailUI, ea.Name);
        }

        bool IsValidated()
        {
            // Starts as false, so an exception from the manager makes the method report invalid.
            var valid = false;
            try
            {
                valid = _elementDetailUImanager.IsValidated(ref _elementDetailUI);
                if (!valid)
                {
                    // The user is told about invalid values here, so callers only receive false.
                    MessageBoxWindow.Show(
                        "Can not run this action: some assigned values \u200B\u200Bare not valid! You have to correct value assignments.",
                        Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log(
                    ex,
                    "in WIndowEditTemplate>IsValidated: " + ex.Message,
                    DebugLevel.Error);
            }
            return valid;
        }

        private void window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            
        }

        private void window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // After loading, the manager refreshes the current editor's bindings.
            _elementDetailUImanager.RefreshBinding(ref _elementDetailUI);
        }

        public bool IsValid()
        {
            return IsValidated();
        }

        /// <summary>
        /// Keeps the panel as tall as the visible area of its parent ScrollViewer, but only once
        /// that viewer has a measured height above zero. Unlike the editor creation path, this
        /// handler has no exception handling around the cast.
        /// </summary>
        public void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            //set DockPanel parent size
            if (((ScrollViewer)myDockWindow.Parent).ActualHeight > 0)
                myDockWindow.Height = ((ScrollViewer)myDockWindow.Parent).ActualHeight;
        }

        public void Update()
        {
          // Passes the current editor to the manager, which updates it.
          _elementDetailUImanager.Update(ref _elementDetailUI);
        }
    }
}
