using System.Windows;

namespace WindowsHistra
{
  /// <summary>The program's main window, opened by HistraMain.Main.</summary>
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      InitializeComponent();
    }
  }
}
