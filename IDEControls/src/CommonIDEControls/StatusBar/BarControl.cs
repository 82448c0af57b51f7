using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace CommonIDEControls.StatusBar
{
    /// <summary>
    /// Interaction logic for BarControl.xaml
    /// </summary>
    public partial class BarControl : UserControl
    {
        //Lista degli eventi
        private List<LogStatus> _listaEventi;

        //Proprietà dipendenti
        public static readonly DependencyProperty TXTStatusProperty =
            DependencyProperty.Register("StatusText", typeof(String), typeof(BarControl), new PropertyMetadata(String.Empty));


        /// <summary>
        /// Costruttore
        /// </summary>
        public BarControl()
        {
            // DataContext is set to the control itself so the {Binding StatusText} in the XAML
            // resolves to this dependency property.
            this.DataContext = this;
            InitializeComponent();

            //Creo la lista dei messaggi status
            _listaEventi = new List<LogStatus>();
        }

        /// <summary>
        /// Testo dinamico
        /// </summary>
        public String StatusText
        {
            // The property is registered as "StatusText", so the binding name must match that
            // string and not the field name.
            get { return (String)this.GetValue(TXTStatusProperty); }
            set { this.SetValue(TXTStatusProperty, value); }
        }

        /// <summary>
        /// Shortcut per aggiungere un log allo StatusBar
        /// </summary>
        /// <param name="text"></param>
        public void AddLogStatus(String text)
        {
            LogStatus ls = new LogStatus();
            ls.Status = text;
            // Entries are added but never trimmed, so the log grows until EraseAll is called.
            _listaEventi.Add(ls);
            ls = null;
        }

        public void EraseAll()
        {
            _listaEventi.Clear();  
        }

        /// <summary>
        /// Mostro la finestra dei log
        /// </summary>
        private void ShowLogs()
        {
            //Preparo la finestra
            WindowStatusList w = new WindowStatusList();
            // The window gets a reference to the live list, not a copy; RefreshBinding then copies
            // it for the grid.
            w.ListaStatus = _listaEventi;
            w.RefreshBinding();
            // ShowDialog blocks until the log window closes.
            w.ShowDialog();
        }

        /// <summary>
        /// Alla pressione del mouse sulla status bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StatusBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowLogs();
        }

        //Voce di log
        public class LogStatus
        {
            public DateTime timestamp { get; set; }
            public String Status { get; set; }

            public LogStatus()
            {
                // Each entry is stamped with local time when it is created, which is when
                // AddLogStatus is called.
                timestamp = DateTime.Now;
                Status = "";
            }
        }
    }
}
