/*
 * Shows a Spectrum's name and description in two text boxes and copies every edit back to that
 * Spectrum, unless _suspendEvents is set. The control's load and size events are passed on to the
 * Graph control. The Load button lets the user pick a .csv file, and the shown code only displays
 * its path. pointGraph holds a pair of doubles, U and F.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Objects;
using IDEcontrols.CustomStandard;
using UtilityLibrary;
using EventLoggerAndDebug;
using ModelLibrary;
using System.Windows.Media;
using ResourcesManager;
using System.Diagnostics;
using VIBlend.WPF.Controls;
using MColors = System.Windows.Media.Colors;
using WpfStyle;

namespace IDEcontrols.Template.Spettri
{
    public partial class AccelSpectrumUserControl : UserControl
    {
        Spectrum _spect;

        private Model _model;

        string _pathSessionDir;

        private List<string> _listA = new List<string>();
        private List<string> _ListB = new List<string>();
        /// <summary>
        /// While true, both TextChanged handlers return early, so text in the boxes is not copied
        /// into _spect.
        /// </summary>
        private bool _suspendEvents;

        public AccelSpectrumUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting the two boxes fires their TextChanged handlers, which write the same values back
        /// into _spect.
        /// </summary>
        public void Init(ref Spectrum spect, ref Model model, string PathSessionDir)
        {
            _spect = spect;
            _model = model;
            _pathSessionDir = PathSessionDir;
            tBox01.Text = _spect.Name;
            tBox02.Text = _spect.Description;
        }

        public void ChangeNameTemplate(string name)
        {
            _spect.Name = name;
            // Assigning the box text triggers tBox01_TextChanged, which stores the same name in
            // _spect a second time.
            tBox01.Text = _spect.Name;
        }

        public bool IsValidated()
        {
            return true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Graph.UserControl_Loaded(sender, e);

        }
        #region Events
        private void tBox01_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents)
                return;
            // Guards against TextChanged firing before Init has supplied a spectrum.
            if (_spect != null)
                _spect.Name = tBox01.Text;
        }

        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents)
                return;
            if (_spect != null)
                _spect.Description = tBox02.Text;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetSize();
        }

        private void SetSize()
        {
            // Every size change of this control makes the same SetSize(0, 0) call, whatever the
            // new size is.
            Graph.SetSize(0, 0);
        }

        private void updateGraph()
        {
        }
        #endregion


        private void Load_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".csv"; // Default file extension
            dlg.Filter = "Comma separated file (.csv)|*.csv";

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                string filename = dlg.FileName;
                FileNameTextBox.Text = filename;
            }
        }
    }

    /// <summary>
    /// A simple pair of doubles, U and F, both set by the constructor.
    /// </summary>
    class pointGraph
    {

        public double U { get; set; }
        public double F { get; set; }

        public pointGraph(double u, double f)
        {
            U = u;
            F = f;
        }

    }
}
