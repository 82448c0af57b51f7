/*
 * Hosts six float inputs and returns each one's current Value through its own method; nothing is
 * cached, so a call reflects what the input holds at that moment.
 */
using System.Windows;
using System.Windows.Controls;

namespace IDEcontrols.ConstitutiveLaw
{
    /// <summary>
    /// Interaction logic for ArmFriedControl.xaml
    /// </summary>
    public partial class ArmFriedControl : UserControl
    {
        public ArmFriedControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The getters read controls declared in the XAML, so they can be used only after the
        /// constructor's InitializeComponent has run.
        /// </summary>
        public float K()
        {
            return unitsControlK.Value;
        }

        public float K1()
        {
            return unitsControlK1.Value;
        }

        public float Hnl()
        {
            return unitsControlHnl.Value;
        }

        public float Fy()
        {
            return unitsControlFy.Value;
        }

        public float Urc()
        {
            return unitsControlUrc.Value;
        }

        public float Urt()
        {
            return unitsControlUrt.Value;
        }
    }
}
