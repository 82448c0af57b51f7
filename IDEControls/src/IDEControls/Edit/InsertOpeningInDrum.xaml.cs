/*
 * Dialog that builds a new Opening attached to a drum. The constructor creates it with the drum
 * key as parent, Drum as parent type and no attribute, with heights at one and two thirds of h and
 * an arc from 0 to 30. Angles and heights are edited as pairs of UnitsControls. Each handler
 * writes its value into the opening, then resets the bounds of its partner so the start stays
 * between 0 and the end, and the end between the start and 360 or h. IsOk becomes true only
 * through the OK button.
 */
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System.Windows;
using System.Windows.Controls;
using ModelLibrary;
using CommonIDEControls;
using CommonIDEControls.CustomStandard;

namespace IDEcontrols.Edit
{
    /// <summary>
    /// Interaction logic for InsertOpeningInDrum.xaml
    /// </summary>
    public partial class InsertOpeningInDrum : Window
    {
        public bool IsOk = false;
        /// <summary>
        /// The value handlers edit this object in place, so it holds the latest entries even when
        /// IsOk is false.
        /// </summary>
        public Objects.Opening opening;
        private float _h;

        public InsertOpeningInDrum(int drumKey, float h)
        {
            this._h = h;
            InitializeComponent();
            Icon = ResourcesManager.ImageHelper.Icon;

            opening = new Objects.Opening();
            opening.ParentKey = drumKey ;
            opening.ParentTypeElement = ElementTypeEnum.Drum;
            opening.AttributeType = AttributeTypeEnum.NONE;


            opening.Zbottom = h * 1 / 3f;
            opening.Ztop = h * 2 / 3f;
            opening.Alfa1 = 0;
            opening.Alfa2 = 30;



            // Each control's bounds are assigned before its Value, so the initial value is set
            // with the bounds that already pair it with its partner.
            this.unitsControlTeta1.Validation = ValidationTypeEnum.IntervalROpen;
            this.unitsControlTeta1.MinValue = 0;
            this.unitsControlTeta1.MaxValue = opening.Alfa2;
            this.unitsControlTeta1.Value = opening.Alfa1;
            this.unitsControlTeta2.Validation = ValidationTypeEnum.IntervalLOpen;
            this.unitsControlTeta2.MinValue = opening.Alfa1;
            this.unitsControlTeta2.MaxValue = 360;
            this.unitsControlTeta2.Value = opening.Alfa2;

            this.unitsControlZbot.Validation = ValidationTypeEnum.IntervalROpen;
            this.unitsControlZbot.MinValue = 0;
            this.unitsControlZbot.MaxValue = opening.Ztop;
            this.unitsControlZbot.Value = opening.Zbottom;

            this.unitsControlZtop.Validation = ValidationTypeEnum.IntervalLOpen;
            this.unitsControlZtop.MinValue = opening.Zbottom;
            this.unitsControlZtop.MaxValue = h;
            this.unitsControlZtop.Value = opening.Ztop;

        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.IsOk = true;
            this.Close();
        }

        private void unitsControlTeta1_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            UnitsControl u = (sender as UnitsControl);

            // Changing the start angle moves the lower bound of the end-angle control; e.g. a
            // start of 45 makes the end range run from 45 to 360.
            this.opening.Alfa1 = u.Value;

            this.unitsControlTeta2.Validation = ValidationTypeEnum.IntervalLOpen;
            this.unitsControlTeta2.MinValue = opening.Alfa1;
            this.unitsControlTeta2.MaxValue = 360;
            // The stored end angle is written back into its control after the bound changes.
            this.unitsControlTeta2.Value = opening.Alfa2;

        }

        private void unitsControlTeta2_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            UnitsControl u = (sender as UnitsControl);

            // An end angle of 90 caps the start-angle control at 90.
            this.opening.Alfa2 = u.Value;

            this.unitsControlTeta1.Validation = ValidationTypeEnum.IntervalROpen;
            this.unitsControlTeta1.MinValue = 0;
            this.unitsControlTeta1.MaxValue = opening.Alfa2;
            this.unitsControlTeta1.Value = opening.Alfa1;

        }

        private void unitsControlZbot_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            UnitsControl u = (sender as UnitsControl);

            this.opening.Zbottom = u.Value;

            this.unitsControlZtop.Validation = ValidationTypeEnum.IntervalLOpen;
            this.unitsControlZtop.MinValue = opening.Zbottom;
            this.unitsControlZtop.MaxValue = this._h;
            // As with the angles, the partner's stored value is written back after its bounds
            // change.
            this.unitsControlZtop.Value = opening.Ztop;

        }

        private void unitsControlZtop_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            UnitsControl u = (sender as UnitsControl);

            this.opening.Ztop = u.Value;

            this.unitsControlZbot.Validation = ValidationTypeEnum.IntervalROpen;
            this.unitsControlZbot.MinValue = 0;
            this.unitsControlZbot.MaxValue = opening.Ztop;
            this.unitsControlZbot.Value = opening.Zbottom;

        }


    }
}
