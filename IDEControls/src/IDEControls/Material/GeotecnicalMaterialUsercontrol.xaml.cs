/*
 * Binds one GeotecnicalMaterial to a form of text boxes and unit controls, and writes each edit
 * straight back to it. Init loads the material's fields into the controls while _suspendEvents is
 * set, so the change handlers raised by that loading do not write the displayed values back. After
 * that, each TextChanged or ValueChanged handler copies one control's value into the matching
 * property of the held material. E and E1 are shown multiplied by 100 and divided by 100 again
 * when stored. Init must run with a material before the unit controls are edited, because their
 * handlers use _geo without a null check.
 */
using Objects.Material;
using ResourcesManager;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IDEcontrols.Material
{
    public partial class GeotecnicalMaterialsUserControl : UserControl
    {
        private GeotecnicalMaterial _geo;
        /// <summary>
        /// Set only during Init. Every change handler returns early while it is true, so loading
        /// values from code is not taken for user edits.
        /// </summary>
        private bool _suspendEvents = false;

        public GeotecnicalMaterialsUserControl()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Reloads the controls from the material already held. It needs an earlier Init with a
            // material, because _geo is read at once.
            Init(ref _geo);
        }

        public void Init(ref GeotecnicalMaterial geo)
        {
            // Must be set before any control is assigned, because assigning Text or Value raises
            // the handlers below.
            _suspendEvents = true;
            _geo = geo;
            tBox01.Text = _geo.Name;
            tBox02.Text = _geo.Description;
            UnitsControlCoesion.Value = _geo.Cohesion;
            UnitsControlgamma.Value = _geo.w;
            UnitsControlPhi.Value = _geo.Phi;
            UnitsControlCoesion.Value = _geo.Cohesion;
            // Shown scaled by 100, so a stored E of 0.25 is displayed as 25.
            UnitsControlE.Value = _geo.E * 100f;
            UnitsControlE1.Value = _geo.E1 * 100f;
            UnitsControlK.Value = _geo.k;
            UnitsControlOCR.Value = _geo.OCR;
            UnitsControlm.Value = _geo.m;
            _suspendEvents = false;
        }

        public void ChangeNameTemplate(string name)
        {
            _geo.Name = name;
            // Updates only the material and the label, and tBox01 keeps its previous text.
            Lb_Nome.Content = name;
        }

        public bool IsValidated()
        {
            return true;
        }

        #region Window management

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        private void tBox01_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents) return;

            // Text changes made before a material is loaded are ignored.
            if (_geo != null)
            {
                _geo.Name = tBox01.Text;
            }
        }

        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents) return;

            if (_geo != null)
            {
                _geo.Description = tBox02.Text;
            }
        }

        private void UnitsControlgamma_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _geo.w = UnitsControlgamma.Value;
        }

        private void UnitsControlPhi_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _geo.Phi = UnitsControlPhi.Value;
        }

        private void UnitsControlCoesion_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _geo.Cohesion = UnitsControlCoesion.Value;
        }

        private void UnitsControlE_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            // Reverses the scaling in Init, so entering 30 stores 0.3.
            _geo.E = UnitsControlE.Value / 100f;
        }

        private void UnitsControlE1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _geo.E1 = UnitsControlE1.Value / 100f;
        }

        private void UnitsControlk_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _geo.k = UnitsControlK.Value;
        }

        private void UnitsControlm_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _geo.m = UnitsControlm.Value;
        }

        private void UnitsControlOCR_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _geo.OCR = UnitsControlOCR.Value;
        }

        private void GridSplitter_MouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies across the whole application until MouseLeave resets it to
            // null.
            Mouse.OverrideCursor = Cursors.SizeWE;
        }

        private void GridSplitter_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
    }
}
