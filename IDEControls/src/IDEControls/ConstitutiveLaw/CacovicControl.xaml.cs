/*
 * Hosts seven float inputs and returns each one's current Value through a method of the same name.
 * Each value is read at call time, with no caching or validation, so callers receive whatever has
 * been entered.
 */
using System.Windows;
using System.Windows.Controls;

namespace IDEcontrols.ConstitutiveLaw
{
    /// <summary>
    /// Interaction logic for CacovicControl.xaml
    /// </summary>
    public partial class CacovicControl : UserControl
    {
        public CacovicControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Valid only after the constructor's InitializeComponent has created the unitsControl
        /// fields.
        /// </summary>
        public float K()
        {
            return unitsControlK.Value;
        }

        public float C()
        {
            return unitsControlC.Value;
        }

        public float Urc()
        {
            return unitsControlUrc.Value;
        }

        public float Urt()
        {
            return unitsControlUrt.Value;
        }

        public float Ktan()
        {
            return unitsControlKtan.Value;
        }

        public float AlphaUc()
        {
            return unitsControlAlphaUc.Value;
        }

        public float AlphaUt()
        {
            return unitsControlAlphaUt.Value;
        }
    }
}
