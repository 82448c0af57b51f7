/*
 * A user control that collects the parameters of a hysteretic law from unit-entry fields and
 * exposes each one as a float getter. Two check boxes, kinematic and isotropic, are kept so that
 * at least one stays checked. Beta is forced to 1 when only kinematic is checked and to -1 when
 * only isotropic is checked. Beta is editable only after both boxes become checked. A combo box
 * picks EPTR or Takeda, which switches the visible input grid and sets the type that
 * HystereticType returns.
 */
using System.Windows;
using System.Windows.Controls;
using UtilityLibrary.Tipi;

namespace IDEcontrols.ConstitutiveLaw
{
    /// <summary>
    /// Interaction logic for EPlinearControl.xaml
    /// </summary>
    public partial class EPlinearControl : UserControl
    {
        /// <summary>
        /// Starts as EPTR and changes only when the combo box selects tag 1 or 2.
        /// </summary>
        HystereticTypeEnum _hystereticType = HystereticTypeEnum.EPTR;

        public EPlinearControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selecting index 0 goes through ComboBoxTypeReload_SelectionChanged, so the first item's
        /// tag decides the initial grid and type. ShowBeta(false) then leaves Beta read-only.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBoxTypeReload.SelectedIndex = 0;
            CheckBoxKinematic.IsChecked = true;
            ShowBeta(false);
        }

        public float K()
        {
            return unitsControlK.Value;
        }

        public float K1()
        {
            return unitsControlK1.Value;
        }

        public float K2()
        {
            return unitsControlK2.Value;
        }

        public float Fyc()
        {
            return unitsControlFyc.Value;
        }

        public float Fyt()
        {
            return unitsControlFyt.Value;
        }
        
        public float Urc()
        {
            return unitsControlUrc.Value;
        }

        public float Urt()
        {
            return unitsControlUrt.Value;
        }

        public float AlfaUt()
        {
            return unitsControlAlfaUt.Value;
        }

        public float AlfaUc()
        {
            return unitsControlAlfaUc.Value;
        }

        public float AlfaRt()
        {
            return unitsControlAlfaRt.Value;
        }

        public float AlfaRc()
        {
            return unitsControlAlfaRc.Value;
        }

        /// <summary>
        /// This getter also writes. With only kinematic checked the field is set to 1 and 1 is
        /// returned. With only isotropic checked it returns -1. With both checked the user's value
        /// is returned unchanged.
        /// </summary>
        public float Beta()
        {
            if (IsKinematic() && !IsIsotropic())
            {
                unitsControlBeta.Value = 1;
            }
            else if (!IsKinematic() && IsIsotropic())
            {
                unitsControlBeta.Value = -1;
            }
            return unitsControlBeta.Value;
        }

        public bool IsKinematic()
        {
            return CheckBoxKinematic.IsChecked.Value;
        }

        public bool IsIsotropic()
        {
            return CheckBoxIsotropic.IsChecked.Value;
        }

        /// <summary>
        /// Beta becomes editable only when this box is checked while isotropic is already checked,
        /// so that both modes are active.
        /// </summary>
        private void CheckBoxKinematic_Checked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxIsotropic.IsChecked.Value)
            {
                ShowBeta(true);
            }
        }

        private void CheckBoxIsotropic_Checked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxKinematic.IsChecked.Value)
            {
                ShowBeta(true);
            }
        }

        /// <summary>
        /// Beta is called first so the field already shows the forced 1 or -1 before its read-only
        /// state is set.
        /// </summary>
        private void ShowBeta(bool val)
        {
            Beta();
            if (val)
            {
                unitsControlBeta.IsReadOnly = false;
            }
            else
            {
                unitsControlBeta.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Re-checking the box when isotropic is also unchecked keeps at least one mode on. Beta
        /// then returns to read-only because both are no longer checked.
        /// </summary>
        private void CheckBoxKinematic_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!CheckBoxIsotropic.IsChecked.Value)
            {
                CheckBoxKinematic.IsChecked = true;
            }
            ShowBeta(false);
        }

        /// <summary>
        /// Mirror of CheckBoxKinematic_Unchecked: isotropic is re-checked if kinematic is off, and
        /// Beta is locked again.
        /// </summary>
        private void CheckBoxIsotropic_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!CheckBoxKinematic.IsChecked.Value)
            {
                CheckBoxIsotropic.IsChecked = true;
            }
            ShowBeta(false);
        }

        /// <summary>
        /// Tag 1 shows the initial-stiffness grid and selects EPTR, and tag 2 shows the Takeda
        /// grid. Any other tag, or a selection that is not a ComboBoxItem, leaves the grids and the
        /// stored type as they were.
        /// </summary>
        private void ComboBoxTypeReload_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = ComboBoxTypeReload.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                int tag = System.Convert.ToInt32(item.Tag);
                switch (tag)
                {
                    case 1:
                        GridInitialStiffness.Visibility = Visibility.Visible;
                        GridTakeda.Visibility = Visibility.Hidden;
                        _hystereticType = HystereticTypeEnum.EPTR;
                        break;
                    case 2:
                        GridInitialStiffness.Visibility = Visibility.Hidden;
                        GridTakeda.Visibility = Visibility.Visible;
                        _hystereticType = HystereticTypeEnum.Takeda;
                        break;
                }
            }
        }

        public HystereticTypeEnum HystereticType()
        {
            return _hystereticType;
        }
    }
}
