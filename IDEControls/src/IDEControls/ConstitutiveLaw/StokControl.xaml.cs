/*
 * Exposes the current values of six unit-input controls as float getters, one per parameter; each
 * call reads the control's Value at that moment, so nothing is cached.
 */
using System.Windows;
using System.Windows.Controls;


namespace IDEcontrols.ConstitutiveLaw
{
    public partial class StokControl : UserControl
    {
        public StokControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           
        }
        /// <summary>
        /// Each getter returns the value as held by its control, with no check or conversion here.
        /// </summary>
        public float K()
        {
            return unitsControlK.Value;
        }
        public float Fu()
        {
            return unitsControlFu.Value;
        }
        public float Fy()
        {
            return unitsControlFy.Value;
        }
        public float Ur()
        {
            return unitsControlUr.Value;
        }
        public float AlfaU()
        {
            return unitsControlAlfaU.Value;
        }
        public float AlfaR()
        {
            return unitsControlAlfaR.Value;
        }

    }
}
