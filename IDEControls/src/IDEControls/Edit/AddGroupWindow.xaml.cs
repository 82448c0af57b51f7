namespace IDEcontrols.Edit
{
    /// <summary>
    /// Logica di interazione per AddGroupWindow.xaml
    /// </summary>
    public partial class AddGroupWindow : System.Windows.Window
    {
        /// <summary>
        /// Stays empty unless OK was pressed; read it only when ShowDialog returned true.
        /// </summary>
        public string NewName = "";

        public AddGroupWindow(string name)
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            this.TextBox1.Text = name;
            this.Icon = ResourcesManager.ImageHelper.Icon;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Text is taken as typed, with no trimming or empty check.
            this.NewName = this.TextBox1.Text;
            this.DialogResult = true;
            this.Close();
        }
    }
}
