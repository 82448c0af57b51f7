/*
 * Hosts an importTemplate control that works on the caller's template list and model, and tells
 * subscribers to refresh their grid. The constructor hands the model's session directory, the
 * templates, the purpose and the IsExistent flag to importTemplate.Init. The OK button and the
 * Closed handler each call Close and then raise UpdateDataGridChanged with true.
 */
using System.Collections.Generic;
using ModelLibrary;
using Objects.Template;
using ResourcesManager;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace IDEcontrols.Template
{
    public partial class ImportTemplateWindow
    {
        // ---[ delegate ]-----------------------------------------------
        public delegate void UpdateDataGridChangedEventHandler(object sender, UpdateDataGridChangedEventArgs e);
        public event UpdateDataGridChangedEventHandler UpdateDataGridChanged;
        // ---[ eventargs ]----------------------------------------------
        // EventArg: what extra parameters to pass to the event...
        public class UpdateDataGridChangedEventArgs : System.EventArgs
        {
            public bool NuovoValore;
            public UpdateDataGridChangedEventArgs(bool val)
            {
                NuovoValore = val;
            }
        }

        // ---[ event raisers ]------------------------------------------

        protected virtual void UpdateDataGridChangedEvent(bool val)
        {
            // With no subscribers the delegate is null, so no event args are built and nothing is
            // raised.
            if (UpdateDataGridChanged != null)
            {
                UpdateDataGridChangedEventArgs e = new UpdateDataGridChangedEventArgs(val);
                UpdateDataGridChanged(this, e);
                e = null;
            }
        }


        /// <summary>
        /// The model must not be null, because its PathSessionDir is read when importTemplate is
        /// initialized.
        /// </summary>
        public ImportTemplateWindow(ref SortedList<int, TemplateBase> _templates, ref Model model, PurposeTypeEnum PurposeType, bool IsExistent)
        {
            InitializeComponent();
            Icon = ImageHelper.Icon;
            Title = Software.NameHiStrA + " - Import from Archive";
            // This runs after InitializeComponent, because importTemplate is one of the controls
            // that InitializeComponent creates.
            importTemplate.Init(model.PathSessionDir, ref _templates, ref model, PurposeType, IsExistent);
        }

        private void ButtonOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
            // Subscribers are told to refresh only after Close has been called.
            UpdateDataGridChangedEvent(true);
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            Close();
            UpdateDataGridChangedEvent(true);
        }
    }
}
