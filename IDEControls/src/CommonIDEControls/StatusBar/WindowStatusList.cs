/*
 * A modal window that shows a list of LogStatus entries in a DataGrid and copies each row to the
 * clipboard as one text cell. The caller sets ListaStatus and must then call RefreshBinding before
 * showing the window, because only that method fills the grid and attaches the copy handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CommonIDEControls.StatusBar
{
    /// <summary>
    /// Interaction logic for WindowStatusList.xaml
    /// </summary>
    public partial class WindowStatusList : Window
    {
        //Lista che forza il grid ad aggiornarsi
        private List<BarControl.LogStatus> _listaGrid;

        //Lista che contiene i log
        private List<BarControl.LogStatus> _listaStatus;
        /// <summary>
        /// The setter keeps the caller's list object, so entries added to it later appear only
        /// after RefreshBinding runs again.
        /// </summary>
        public List<BarControl.LogStatus> ListaStatus
        {
            get { return _listaStatus; }
            set { _listaStatus = value;}
        }

        /// <summary>
        /// Costruttore
        /// </summary>
        public WindowStatusList()
        {
            InitializeComponent();
            _listaStatus = new List<BarControl.LogStatus>();
            this.Title = UtilityLibrary.Software.NameHiStrA + " - Log";
            this.Icon =ResourcesManager.ImageHelper.Icon;
        }

        /// <summary>
        /// Aggiornamento delle viste 
        /// </summary>
        public void RefreshBinding()
        {
            // A new list object on each call makes the grid read its items again when ItemsSource
            // is assigned.
            _listaGrid = new List<BarControl.LogStatus>(); 
            //SOLUZIONE TRICK
            foreach (BarControl.LogStatus item in _listaStatus)
            {
                _listaGrid.Add(item);
            }
            dataGrid.ItemsSource = _listaGrid;
            dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
            // Attached here rather than in the constructor, so the custom copy format applies only
            // after RefreshBinding.
            this.dataGrid.CopyingRowClipboardContent += new EventHandler<DataGridRowClipboardEventArgs>(dataGrid_CopyingRowClipboardContent);
        }

        /// <summary>
        /// Riporto i risultati in formato stringa 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void dataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            if (e.Item != null)
            {
                BarControl.LogStatus rowObject = e.Item as BarControl.LogStatus;
                // The per-column cells are replaced by one cell on the first column: a row with
                // Status "Load added" copies as its timestamp text, then " | Load added".
                e.ClipboardRowContent.Clear();

                e.ClipboardRowContent.Add(new DataGridClipboardCellContent(e.Item, (sender as DataGrid).Columns[0],
                    rowObject.timestamp.ToString() + " | " + rowObject.Status
                ));
            }
        }
    }
}
