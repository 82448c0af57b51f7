/*
 * Code-behind of a user control that does nothing beyond loading its XAML content in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace IDEcontrols.XNA
{
    /// <summary>
    /// Interaction logic for MenuContestuale.xaml
    /// </summary>
    public partial class MenuContestuale : UserControl
    {
        public MenuContestuale()
        {
            InitializeComponent();
        }

    }
}
