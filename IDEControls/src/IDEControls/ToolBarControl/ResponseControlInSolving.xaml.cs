/*
 * Toolbar panel used while solving to set the response scale factor and to switch between force
 * and displacement response. Each change is written to ModelDrawer's static settings, and
 * RedrawEvent is raised so listeners can repaint.
 */
using UtilityLibrary.Tipi;

namespace IDEcontrols.ToolBarControl {
    public partial class ResponseControlInSolving {

        public event RedrawEventHandler RedrawEvent;
        public delegate void RedrawEventHandler(object sender, System.EventArgs e);
        private void Redraw() {
            if ((RedrawEvent != null)) RedrawEvent(this, System.EventArgs.Empty);
        }


        #region Init
        public ResponseControlInSolving() {
            InitializeComponent();
        }

        /// <summary>
        /// init runs on every Loaded event, refreshing the box from ModelDrawer; if that changes
        /// the value, its ValueChanged handler writes it back and raises RedrawEvent.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e) { init(); }
        public void Dispose() { }

        public void init() {
            DecimalUpDownScaleFactor.Value = System.Convert.ToDecimal(ModelManagement.ModelDrawer.ScaleFactorResponse);
            checkBox1.IsChecked = true;
        }
        #endregion


        #region Event

        private void DecimalUpDownScaleFactor_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e) {
            ModelManagement.ModelDrawer.ScaleFactorResponse = System.Convert.ToSingle(DecimalUpDownScaleFactor.Value);
            Redraw();

        }

        private void checkBox1_Checked(object sender, System.Windows.RoutedEventArgs e) {
            // A checked box selects the force response and an unchecked one the displacement
            // response; a redraw follows either way.
            if (checkBox1.IsChecked.Value) {
                ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.Force;
            } else {
                ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.Displacements;

            }

            Redraw();
        }
        #endregion
    }

}
