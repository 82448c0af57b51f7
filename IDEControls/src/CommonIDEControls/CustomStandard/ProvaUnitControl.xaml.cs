/*
 * A window that builds its content from XAML and declares a handler with the signature of the
 * units control's value-changed event.
 */
using System.Windows;
using System.Windows.Controls;
using CommonIDEControls.CustomStandard;
using static CommonIDEControls.CustomStandard.RichLabel;

namespace CommonIDEControls.CustomStandard
{
    /// <summary>
    /// Interaction logic for ProvaUnitControl.xaml
    /// </summary>
    public partial class ProvaUnitControl : Window
    {
        public ProvaUnitControl()
        {
            InitializeComponent();
        }

        private void unitsControl1_updateNumberValue(object sender, UnitsControl.ValueChangedEventArgs e)
        {

        }
    }
}
