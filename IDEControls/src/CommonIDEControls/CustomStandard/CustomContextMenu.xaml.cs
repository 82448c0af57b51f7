/*
 * Context-menu user control: the constructor loads its markup, and Init performs no work.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonIDEControls.CustomStandard
{
    /// <summary>
    /// Interaction logic for CustomContextMenu.xaml
    /// </summary>
    public partial class CustomContextMenu : UserControl
    {
        public CustomContextMenu()
        {
            InitializeComponent();

        }

        public void Init()
        {

        }


    }
}
