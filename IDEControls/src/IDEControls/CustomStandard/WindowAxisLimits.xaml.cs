/*
 * Dialog for choosing axis limits, either automatic or user-set minimum and maximum for X and Y.
 * The constructor stores the incoming limits and gives each unit control its axis dimension.
 * Loading the window copies the limits into the controls and selects the matching radio button.
 * After that, each min change becomes the paired max control's lower bound and each max change
 * becomes the paired min control's upper bound. The caller reads the edited state with GetValues.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CommonIDEControls.CustomStandard;
using EventLoggerAndDebug;
using System.Windows.Threading;
using LanguageManager;
using UtilityLibrary;
using Tipi = UtilityLibrary.Tipi;
using ResourcesManager;

namespace IDEcontrols.CustomStandard
{
    /// <summary>
    /// Logica di interazione per WindowAxisLimits.xaml
    /// </summary>
    public partial class WindowAxisLimits : Window
    {
        /// <summary>
        /// Working copies of the limits, rewritten live by the radio and value-change handlers and
        /// returned by GetValues.
        /// </summary>
        private bool IsUserSetted;
        private double Xmin;
        private double Xmax;
        private double Ymin;
        private double Ymax;

        public WindowAxisLimits(bool IsUserSetted, double Xmin, double Xmax, double Ymin, double Ymax, Tipi.DimensionalFigureEnum DimX, Tipi.DimensionalFigureEnum DimY)
        {
            this.IsUserSetted = IsUserSetted;
            this.Xmin = Xmin;
            this.Xmax = Xmax;
            this.Ymin = Ymin;
            this.Ymax = Ymax;
            InitializeComponent();
            
            //icon
            this.Icon = ImageHelper.Icon;
            this.unitsControlXmin.Dimension = DimX;
            this.unitsControlXmax.Dimension = DimX;
            this.unitsControlYmin.Dimension = DimY;
            this.unitsControlYmax.Dimension = DimY;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            init();
        }

        /// <summary>
        /// Returns the working copies as they stand at the moment of the call, including any edits
        /// made in the dialog so far.
        /// </summary>
        public void GetValues(out bool IsUserSetted, out double Xmin, out double Xmax, out double Ymin, out double Ymax)
        {
            IsUserSetted = this.IsUserSetted;
            Xmin = this.Xmin;
            Xmax = this.Xmax;
            Ymin = this.Ymin;
            Ymax = this.Ymax;
        }



        #region private

        private void init()
        {
            // Selecting the radio button that matches the stored flag lets the Checked handlers
            // below set groupBox1's enabled state when they are wired to these buttons.
            if (IsUserSetted)
            {
                this.radioButtonUser.IsChecked = true;
            }
            else
            {
                this.radioButtonAuto.IsChecked = true;
            }

            // Doubles are narrowed to float for the unit controls. Each min control is capped by
            // the current max and each max control is floored by the current min. For example,
            // Xmin 0 and Xmax 10 let the Xmin control go up to 10 and the Xmax control down to 0.
            this.unitsControlXmin.Value = Convert.ToSingle(this.Xmin);
            this.unitsControlXmin.MaxValue = Convert.ToSingle(this.Xmax);
            this.unitsControlXmax.Value = Convert.ToSingle(this.Xmax);
            this.unitsControlXmax.MinValue = Convert.ToSingle(this.Xmin);    
            this.unitsControlYmin.Value = Convert.ToSingle(this.Ymin);
            this.unitsControlYmin.MaxValue = Convert.ToSingle(this.Ymax);
            this.unitsControlYmax.Value = Convert.ToSingle(this.Ymax);
            this.unitsControlYmax.MinValue = Convert.ToSingle(this.Ymin);

        }




        #endregion

        private void radioButtonAuto_Checked(object sender, RoutedEventArgs e)
        {
            // Auto mode only disables the manual editors, so their last values stay in the fields.
            this.groupBox1.IsEnabled = false;
            this.IsUserSetted = false;
        }

        private void radioButtonUser_Checked(object sender, RoutedEventArgs e)
        {
            this.groupBox1.IsEnabled = true;
            this.IsUserSetted = true;
        }

        private void unitsControlXmin_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            // The new minimum becomes the floor of the Xmax control, which keeps the pair ordered.
            this.Xmin = Convert.ToDouble(((UnitsControl)sender).Value);
            this.unitsControlXmax.MinValue = Convert.ToSingle(this.Xmin); 
        }

        private void unitsControlYmin_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            this.Ymin = Convert.ToDouble(((UnitsControl)sender).Value);
            this.unitsControlYmax.MinValue = Convert.ToSingle(this.Ymin); 
        }

        private void unitsControlXmax_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            // Mirror of the min handlers: the new maximum becomes the ceiling of the Xmin control.
            this.Xmax = Convert.ToDouble(((UnitsControl)sender).Value);
            this.unitsControlXmin.MaxValue = Convert.ToSingle(this.Xmax); 
        }

        private void unitsControlYmax_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            this.Ymax = Convert.ToDouble(((UnitsControl)sender).Value);
            this.unitsControlYmin.MaxValue = Convert.ToSingle(this.Ymax); 
        }
 
    }//end class
}//end namespace
