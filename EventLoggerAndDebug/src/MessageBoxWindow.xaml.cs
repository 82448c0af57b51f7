/*
 * A WPF dialog that stands in for the standard message box and reports which button closed it.
 * Show builds the window, applies an optional size, blocks in ShowDialog and returns ret. The
 * constructor makes visible only the buttons for the requested MessageBoxButton and gives one of
 * them focus, and each click handler stores its result in ret and closes the window. ret starts as
 * Cancel, so closing the window any other way returns Cancel.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace EventLoggerAndDebug
{

    /// <summary>
    /// Interaction logic for MessageBoxWindow.xaml
    /// </summary>
    public partial class MessageBoxWindow : Window
    {

        /// <summary>
        /// Imposta percorso immagine icona
        /// </summary>
        public static string iconFile;
        /// <summary>
        /// Risultato Bottoni
        /// </summary>
        public MessageBoxResult ret = MessageBoxResult.Cancel;


        /// <summary>
        /// Urh Risorsa image Png o altro formato non Ico
        /// </summary>
        public static ImageSource icon
        {
            get
            {
                return doGetImageSourceFromResource("WpfStyle", "Images/" + iconFile);
            }

        }
        /// <summary>
        /// Bitmap sFrame
        /// </summary>
        /// <param name="psAssemblyName"></param>
        /// <param name="psResourceName"></param>
        /// <returns></returns>
        public static ImageSource doGetImageSourceFromResource(string psAssemblyName, string psResourceName)
        {
            try
            {
                // If creating the frame throws, the error is logged at CRITICAL level and null is
                // returned, which the constructor treats as no icon.
                return BitmapFrame.Create(new Uri("pack://application:,,,/" + psAssemblyName + ";component/" + psResourceName, UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.CRITICAL);
                return null;
            }
        }

        /// <summary>
        /// Visualizza messaggio personalizzato
        /// </summary>
        /// <param name="content"></param>
        /// <param name="titolo"></param>
        /// <param name="b"></param>
        /// <param name="i"></param>
        /// <param name="buttonDefault"></param>
        /// <returns></returns>
        public static MessageBoxResult Show(string content, string titolo="", MessageBoxButton b = MessageBoxButton.OK, MessageBoxImage i = MessageBoxImage.Information, MessageBoxResult buttonDefault = MessageBoxResult.OK, double h=0.0, double w=0.0)
        {
     
            // The image and default-button arguments are passed through to the dialog.
            MessageBoxWindow mw = new MessageBoxWindow(content, titolo, b, i, buttonDefault);
            // A height or width of 0 or below leaves the window's own size unchanged.
            if (h > 0)
            {
                mw.Height = h;
            }
            if (w > 0)
            {
                mw.Width = w;
            }
            // ShowDialog blocks until the window closes, so ret holds the clicked button's result,
            // or Cancel if none was clicked.
            mw.ShowDialog();
            return mw.ret;
        }
       
        /// <param name="content"></param>
        /// <param name="title"></param>
        /// <param name="buttons"></param>
        /// <param name="Image"></param>
        /// <param name="buttonDefault"></param>
        public MessageBoxWindow(string content, string title, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage Image = MessageBoxImage.Information, MessageBoxResult buttonDefault = MessageBoxResult.OK)
        {
            InitializeComponent();

            if (icon != null)
            {
                this.Icon = icon;
            }
            // Topmost keeps the dialog above other windows, including the application's own.
            this.Topmost = true;
            this.Title = title;
            TextBlock1.Text = content;
            // All four buttons are hidden first and the switch shows only the requested set; a
            // value outside the listed cases leaves no button visible.
            ButtonOk.Visibility = Visibility.Collapsed;
            ButtonCancel.Visibility = Visibility.Collapsed;
            ButtonYes.Visibility = Visibility.Collapsed;
            ButtonNo.Visibility = Visibility.Collapsed;
            
            switch (buttons)
            {
                case MessageBoxButton.OK:
                    ButtonOk.Visibility = Visibility.Visible;
                    //imposto il focus
                    ButtonOk.Focus();
                    break;
                case MessageBoxButton.OKCancel:
                    ButtonOk.Visibility = Visibility.Visible;
                    ButtonCancel.Visibility = Visibility.Visible;
                    ButtonCancel.Focus();
                    break;
                case MessageBoxButton.YesNo:
                    ButtonYes.Visibility = Visibility.Visible;
                    ButtonNo.Visibility = Visibility.Visible;
                    // buttonDefault matters only for YesNo, where No gets focus only when it is
                    // No; OKCancel always focuses Cancel and YesNoCancel always Yes.
                    if (buttonDefault == MessageBoxResult.No)
                        ButtonNo.Focus();
                    else
                        ButtonYes.Focus();
                    break;
                case MessageBoxButton.YesNoCancel:
                    ButtonYes.Visibility = Visibility.Visible;
                    ButtonNo.Visibility = Visibility.Visible;
                    ButtonCancel.Visibility = Visibility.Visible;
                    ButtonYes.Focus();
                    break;
                default:
                    break;
            }
        }

        //fasci bottoni

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Each handler sets ret before Close, because Show reads ret only after ShowDialog
            // returns.
            ret = MessageBoxResult.Cancel;
            this.Close();
        }

        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            ret = MessageBoxResult.No;
            this.Close();
        }

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            ret = MessageBoxResult.Yes;
            this.Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            ret = MessageBoxResult.OK;
            this.Close();
        }

    }
}
