/*
 * Shows a given LegendControl in its own window, kept out of the taskbar. The legend sits on a
 * canvas at the window's width, and once the window has loaded, its height is set to the legend's
 * measured height plus 40.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Ink;

namespace CommonIDEControls.CustomStandard
{
    public partial class LegendWindow : Window
    {
        LegendControl _legendControl;
        public LegendWindow(LegendControl legendControl, string title)
        {
            this.ShowInTaskbar = false;
            InitializeComponent();
            this.Icon = ResourcesManager.ImageHelper.Icon;
            this.Title = title;
            _legendControl = legendControl;
            legendControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            legendControl.VerticalAlignment = VerticalAlignment.Stretch;
            legendControl.Width = this.Width;
            myCanvas.Children.Add(legendControl);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualHeight is known only after layout, which is why this is done in Loaded.
            this.Height = _legendControl.ActualHeight + 40;
        }
    }
}
