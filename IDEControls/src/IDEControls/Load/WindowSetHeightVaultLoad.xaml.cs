/*
 * Dialog for setting the vault load height and choosing whether it is relative or absolute,
 * reading and writing both through static settings on ModelDesigner. The constructor's init picks
 * the mode, checks the matching radio button and loads the stored height into the units control.
 * The radio handlers keep IsRelative in step with the user's choice, and only a validated OK
 * writes mode and height back. Cancel closes without touching the stored settings.
 */
using System.Windows;
using System.Windows.Controls;
using CommonIDEControls;
using ModelLibrary;
using ModelManagement;
using Objects.Object;
using Objects.Template;
using ResourcesManager;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace IDEcontrols.Load
{
    /// <summary>
    /// Logica di interazione per WindowSetHeightVaultLoad.xaml.
    /// </summary>
    public partial class WindowSetHeightVaultLoad : Window
    {

        #region Fields

        /// <summary>
        /// Mode that OK writes back; init sets it first, then the radio handlers.
        /// </summary>
        public bool IsRelative;

        #endregion ////////////////////Fields

        #region Constructors

        public WindowSetHeightVaultLoad(bool showRelative = true)
        {
            InitializeComponent();
            init(showRelative);
        }

        private void init(bool showRelative)
        {
            Icon = ImageHelper.Icon;
            Title = Software.NameHiStrA + " - Set height of VaultLoad";

            // With the choice hidden, the dialog works in absolute mode whatever the stored flag
            // says.
            if (!showRelative)
            {
                IsRelative = false;
                radioButtonRelative.Visibility = Visibility.Collapsed;
                radioButtonAbsolute.Visibility = Visibility.Collapsed;
            }
            else
            {
                IsRelative = ModelDesigner.VaultLoadHeightIsRelative;
            }

            if (IsRelative)
            {
                radioButtonRelative.IsChecked = true;
                unitsControlHeight.Value = 1;
                unitsControlHeight.Validation = ValidationTypeEnum.PositiveOrZero;

                // In relative mode a stored height of zero or less is raised to 1 before it is
                // shown; for example, a stored -2 appears as 1.
                if (ModelDesigner.VaultLoadHeight <= 0)
                {
                    ModelDesigner.VaultLoadHeight = 1;
                }
            }
            else
            {
                radioButtonAbsolute.IsChecked = true;
            }
            unitsControlHeight.Value = ModelDesigner.VaultLoadHeight;
        }

        #endregion ////////////////////Constructors

        #region Events

        private void radioButtonRelative_Checked(object sender, RoutedEventArgs e)
        {
            IsRelative = true;
        }

        private void radioButtonAbsolute_Checked(object sender, RoutedEventArgs e)
        {
            IsRelative = false;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // An invalid entry leaves the dialog open and the stored settings unchanged.
            if (unitsControlHeight.IsValidated)
            {
                ModelDesigner.VaultLoadHeightIsRelative = IsRelative;
                ModelDesigner.VaultLoadHeight = unitsControlHeight.Value;
                // A true DialogResult closes the window and tells the caller the height was confirmed.
                DialogResult = true;
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, and nothing is
            // written.
            Close();
        }

        #endregion //////////////////Events


    }
}
