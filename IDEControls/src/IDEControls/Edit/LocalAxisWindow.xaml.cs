/*
 * Asks for one value: Button_Click copies Units1.Value into angolo and closes, and Button_Click_1
 * only closes, so angolo stays null unless the first button was used.
 */
using System.Windows;
using System.Windows.Controls;
using ModelLibrary;
using CommonIDEControls;


namespace IDEcontrols.Edit
{
    /// <summary>
    /// Interaction logic for LocalAxisWindow.xaml
    /// </summary>
    public partial class LocalAxisWindow : Window
    {
        public LocalAxisWindow()
        {
            InitializeComponent();
            Icon = ResourcesManager.ImageHelper.Icon;
        }

        /// <summary>
        /// Null means no value was confirmed.
        /// </summary>
        public float? angolo;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.angolo = this.Units1.Value;
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
