/*
 * Opens a dialog on the node stored under the selected model's lastKey, shows its name and X, Y, Z
 * coordinates, and on accept writes the edited values back into that node object before closing.
 * Cancel closes without touching the node. The file also declares plain data classes for
 * analysis-combo notifications and for the main and child grid rows of grouped objects.
 */
using System;
using System.Collections.Generic;
using Objects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Globalization;
using ModelManagement;
using ModelLibrary;

namespace IDEcontrols
{
    /// <summary>
    /// Logica di interazione per EditNodeCoord.xaml
    /// </summary>
    public partial class EditNodeCoord : Window
    {
        #region Fields

        private Node _n;

        #endregion

        #region Constructors

        public EditNodeCoord()
        {
            InitializeComponent();
            Init();
        }

        #endregion

        #region Methods

        private void Init()
        {
            int lastKey = ModelSelector.CollectionsDirectSelected.Nodes.lastKey; //ultimo inserito;
            // _n keeps the node returned here, and the accept handler writes its new name and
            // coordinates into this same object.
            _n = (ModelSelector.CollectionsDirectSelected.Nodes.Get(lastKey));
            textBoxNodoId.Text = _n.Name;
            // Shown and parsed back with the invariant culture, where '.' is
            // the decimal separator ("1.5" gives 1.5).
            textBoxX.Text = _n.X.ToString(CultureInfo.InvariantCulture);
            textBoxY.Text = _n.Y.ToString(CultureInfo.InvariantCulture);
            textBoxZ.Text = _n.Z.ToString(CultureInfo.InvariantCulture);
            Icon = ResourcesManager.ImageHelper.Icon;
        }

        private void AccettaEchiudi_Click(object sender, RoutedEventArgs e)
        {
            // Writes into the node object only after all coordinates have been parsed.
            float x, y, z;
            // With AllowThousands, "1,234.5" reads as 1234.5. The || chain stops at the first
            // failure, and any failure returns with the window still open and the node unchanged.
            if (!float.TryParse(textBoxX.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture.NumberFormat, out x) ||
                !float.TryParse(textBoxY.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture.NumberFormat, out y) ||
                !float.TryParse(textBoxZ.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture.NumberFormat, out z))
            {
                return;
            }
            _n.Name = textBoxNodoId.Text;
            _n.X = x;
            _n.Y = y;
            _n.Z = z;
            Close();
        }

        private void AnnullaEchiudi_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }

    /// <summary>
    /// Data carrier naming an analysis key and the list of analysis items, for notifying a combo of
    /// analyses.
    /// </summary>
    public class NotifyUpdateComboAnalysisEventArgs : EventArgs{
        public int KeyAnalysis { get; set; }
        public List<MainGridAnalysisElementItem> Analyses { get; set; }
    }

    public class MainGridGroupObjectsItem { 
        public int ElementId { get; set; }
        public UtilityLibrary.Tipi.ElementTypeEnum ElementType { get; set; }
    }

    public class ChildreenGridGroupObjectsItem {

        public int Id { get; set; }
        public string Name { get; set; }
    }
}
