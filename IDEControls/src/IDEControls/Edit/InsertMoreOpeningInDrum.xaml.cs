/*
 * Dialog that collects a number of openings and their angular width for a drum, plus a bottom and
 * a top height within the drum height h. Each UnitsControl change copies its value into the
 * matching public field. The two height handlers re-bound each other so that Zbottom stays under
 * Ztop. The OK handler computes the angle left between openings and sets IsOk only when that angle
 * is positive.
 */
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System;
using System.Windows;
using System.Windows.Controls;
using ModelLibrary;
using CommonIDEControls;
using CommonIDEControls.CustomStandard;
using EventLoggerAndDebug;

namespace IDEcontrols.Edit
{
    /// <summary>
    /// Interaction logic for InsertMoreOpeningInDrum.xaml
    /// </summary>
    public partial class InsertMoreOpeningInDrum : Window
    {
        /// <summary>
        /// Stays false unless OK was pressed with a positive teta_res, and closing the window any
        /// other way leaves it false.
        /// </summary>
        public bool IsOk = false;
        public int NumOpening;
        public float tetaOpening;
        public float teta_res;
        private float _h;
        public float Zbottom;
        public float Ztop;

        public InsertMoreOpeningInDrum(int drumKey, float h)
        {
            this._h = h;
            InitializeComponent();
            Icon = ResourcesManager.ImageHelper.Icon;

            

            // The defaults split the height in thirds, e.g. h = 9 gives Zbottom 3 and Ztop 6.
            this.Zbottom = h * 1 / 3f;
            this.Ztop = h * 2 / 3f;
            this.NumOpening = 12;
            this.tetaOpening = 15;

            this.unitsControlNumOpening.Value = this.NumOpening;
            this.unitsControlTetaOpening.Value = this.tetaOpening;


            this.unitsControlZbot.Validation = ValidationTypeEnum.IntervalROpen;
            this.unitsControlZbot.MinValue = 0;
            this.unitsControlZbot.MaxValue = this.Ztop;
            this.unitsControlZbot.Value = this.Zbottom;

            this.unitsControlZtop.Validation = ValidationTypeEnum.IntervalLOpen;
            this.unitsControlZtop.MinValue = this.Zbottom;
            this.unitsControlZtop.MaxValue = h;
            this.unitsControlZtop.Value = this.Ztop;

        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {

            // Remaining angle per opening after the openings' own widths. The defaults of 12
            // openings at 15 give (360 - 180) / 12 = 15, while 24 openings at 15 give 0, which
            // fails the check below.
            this.teta_res = (360 - this.tetaOpening * this.NumOpening) / this.NumOpening;


            this.IsOk = this.teta_res > 0;

            if (!IsOk)
            {
                MessageBoxWindow.Show("Unable add opening in drum because NumOpening x TetaOpening " + (tetaOpening * NumOpening).ToString("F2") + "° is larger than 360°!", UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK, 0d, 0d);
            }

            // The window closes whether or not the check passed, so IsOk is the only sign of
            // success.
            this.Close();
        }

        
        private void unitsControlNumOpening_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            
            // Convert.ToInt32 rounds a fractional value to the nearest integer, with halves going
            // to the even neighbour.
            this.NumOpening = Convert.ToInt32( this.unitsControlNumOpening.Value);
        }

        private void unitsControlTeta2_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            this.tetaOpening = this.unitsControlTetaOpening.Value;
        }

        private void unitsControlZbot_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            UnitsControl u = (sender as UnitsControl);

            this.Zbottom = u.Value;

            this.unitsControlZtop.Validation = ValidationTypeEnum.IntervalLOpen;
            // Only the bounds of the top control move here; its current value is not rewritten.
            this.unitsControlZtop.MinValue = this.Zbottom;
            this.unitsControlZtop.MaxValue = this._h;
        }

        private void unitsControlZtop_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            UnitsControl u = (sender as UnitsControl);

            this.Ztop = u.Value;

            this.unitsControlZbot.Validation = ValidationTypeEnum.IntervalROpen;
            this.unitsControlZbot.MinValue = 0;
            this.unitsControlZbot.MaxValue = this.Ztop;

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
        }



    }
}
