/*
 * A WPF editing panel binds an elastic isotropic material's name, description, Gamma, E, G and
 * Poisson values to input controls, and writes each edit back to the material. Init copies the
 * material into the controls while handlers are suspended, then SetReadOnly unlocks fields
 * according to the model's lock and to whichever of G or Poisson is the chosen input. Value
 * handlers recompute the dependent constant through the material and refresh its control, and
 * every E edit also moves G's allowed interval. IsValidated walks the visual tree and combines the
 * validation flag of each UnitsControl it finds.
 */
using Objects.Template;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using EventLoggerAndDebug;
using UtilityLibrary;

namespace IDEcontrols.Material
{
    public partial class ElasticIsotropicMaterialsUserControl : UserControl
    {
        private ModelLibrary.Model _model;
        private Objects.Material.ElasticIsotropicMaterial _mat;
        private String _statusString;
        /// <summary>
        /// True while Init loads values, so that handlers fired by programmatic assignments return
        /// early and do not write back to the material or recompute constants mid-load.
        /// </summary>
        private bool _suspendEvents;

        public ElasticIsotropicMaterialsUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reloads the controls from the stored material and model, so a prior call with arguments
        /// is required; otherwise _mat is null and reading its Name throws.
        /// </summary>
        public void Init()
        {
            this.Init(ref _mat, ref _model);
        }

        public void Init(ref Objects.Material.ElasticIsotropicMaterial mat, ref ModelLibrary.Model model)
        {
            _suspendEvents = true;
            _statusString = "";
            _mat = mat;
            _model = model;
            tBox01.Text = _mat.Name;
            tBox02.Text = _mat.Description;
            unitsControlGamma.Value = mat.Gamma;
            unitsControlE.Value = mat.E;
            unitsControlPoisson.Value = mat.Poisson;
            // G must lie between E/3 and E/2; for example E = 210000 gives bounds 70000 and
            // 105000.
            unitsControlG.Validation = UtilityLibrary.Tipi.ValidationTypeEnum.Interval;
            unitsControlG.MaxValue = mat.E / 2;
            unitsControlG.MinValue = mat.E / 3;
            unitsControlG.Value = mat.G;
            // Checking a radio button raises its Checked handler, which returns at once because
            // events are still suspended, so IsPoissonDefined is not rewritten.
            if (_mat.IsPoissonDefined)
                RadioButtonPoisson.IsChecked = true;
            else
                RadioButtonG.IsChecked = true;
            _suspendEvents = false;
            SetReadOnly();
        }

        /// <summary>
        /// A locked model makes all four numeric fields read-only. Otherwise exactly one of G and
        /// Poisson stays editable as the defining input, and the other is shown as a derived value.
        /// The name and description boxes are never changed here.
        /// </summary>
        private void SetReadOnly()
        {
            if (_model.IsLocked)
            {
                unitsControlGamma.IsReadOnly = true;
                unitsControlE.IsReadOnly = true;
                unitsControlG.IsReadOnly = true;
                unitsControlPoisson.IsReadOnly = true;
            }
            else
            {
                unitsControlGamma.IsReadOnly = false;
                unitsControlE.IsReadOnly = false;
                if (_mat.IsPoissonDefined)
                {
                    unitsControlG.IsReadOnly = true;
                    unitsControlPoisson.IsReadOnly = false;
                }
                else
                {
                    unitsControlG.IsReadOnly = false;
                    unitsControlPoisson.IsReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Setting the text box afterwards raises TextChanged, which writes the same text back to
        /// the material.
        /// </summary>
        public void ChangeNameTemplate(string name)
        {
            _mat.Name = name;
            tBox01.Text = _mat.Name;
        }


        public bool IsValidated()
        {
            bool retVal = true;
            UserControl _element;
            // This loop inspects only direct visual children; UnitsControls nested inside the grids
            // and group box are checked by the walk of the whole visual tree below.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(this); i++)
            {
                _element = VisualTreeHelper.GetChild(this, i) as UserControl;
                if (_element != null)
                {
                    if (_element is CommonIDEControls.CustomStandard.UnitsControl)
                        retVal &= (_element as CommonIDEControls.CustomStandard.UnitsControl).IsValidated;
                }
            }
            // The non-short-circuit & runs the full tree walk even when a direct child has already
            // failed.
            return retVal & AreUnitsControlsValidated(this);
        }

        /// <summary>
        /// Depth-first walk. It stops descending at a UnitsControl, so that control's inner
        /// elements are not inspected. A subtree with no children counts as valid.
        /// </summary>
        private bool AreUnitsControlsValidated(DependencyObject parent)
        {
            bool retVal = true;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is CommonIDEControls.CustomStandard.UnitsControl)
                    retVal &= (child as CommonIDEControls.CustomStandard.UnitsControl).IsValidated;
                else
                    retVal &= AreUnitsControlsValidated(child);
            }
            return retVal;
        }


        /// <summary>
        /// Clears the status text, then lets the control validate itself with its name as the
        /// message prefix. A null control yields false and leaves the status empty.
        /// </summary>
        public bool updateStatusString(CommonIDEControls.CustomStandard.UnitsControl uc)
        {
            bool retVal = true;
            _statusString = "";
            if (uc != null)
            {
                retVal &= uc.GetIsValid(uc.Name.ToString() + ": ", ref _statusString);
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Guards against events arriving before Init assigns a material, while _suspendEvents is
        /// still false by default.
        /// </summary>
        private void tBox01_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents) return;
            if(_mat!=null)
                _mat.Name = tBox01.Text;
        }

        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents) return;
            if(_mat!=null)
                _mat.Description = tBox02.Text;
        }

        /// <summary>
        /// G's bounds are moved before the dependent value is refreshed, so they already match the
        /// new E. The derived constant comes from whichever of Poisson or G is currently the
        /// defining input.
        /// </summary>
        private void unitsControlE_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _mat.E = unitsControlE.Value;
            unitsControlG.MaxValue = _mat.E / 2;
            unitsControlG.MinValue = _mat.E / 3;
            if (_mat.IsPoissonDefined)
            {
                _mat.SetEandPoisson(_mat.E, _mat.Poisson);
                unitsControlG.Value = _mat.G;
            }
            else
            {
                _mat.SetEandG(_mat.E, _mat.G);
                unitsControlPoisson.Value = _mat.Poisson;
            }
        }

        /// <summary>
        /// Poisson is derived from E and G. Values outside 0 to 0.5 only raise a warning and are
        /// still kept and displayed.
        /// </summary>
        private void unitsControlG_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _mat.G = unitsControlG.Value;
            _mat.SetEandG(unitsControlE.Value, unitsControlG.Value);
            if (_mat.Poisson < 0)
            {
                MessageBoxWindow.Show("Poisson coefficient is negative: " + _mat.Poisson,
                                        Software.NameHiStrA,
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (_mat.Poisson > 1.0 / 2.0)
            {
                MessageBoxWindow.Show("Poisson coefficient is major than 0.5: " + _mat.Poisson,
                                        Software.NameHiStrA,
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            unitsControlPoisson.Value = _mat.Poisson;
        }

        /// <summary>
        /// Uses E from the control rather than from the material, then shows the recomputed G.
        /// </summary>
        private void unitsControlPoisson_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _mat.SetEandPoisson(unitsControlE.Value, unitsControlPoisson.Value);
            unitsControlG.Value = _mat.G;            
        }

        /// <summary>
        /// Only switches the defining input and the read-only state; no value is recomputed until
        /// the next edit.
        /// </summary>
        private void RadioButtonG_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            _mat.IsPoissonDefined = false;
            SetReadOnly();
        }

        private void RadioButtonPoisson_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            _mat.IsPoissonDefined = true;
            SetReadOnly();
        }

        private void unitsControlGamma_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _mat.Gamma = unitsControlGamma.Value;
        }

        /// <summary>
        /// The override applies to the whole application, so MouseLeave must clear it.
        /// </summary>
        private void GridSplitter_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.SizeWE;
        }

        private void GridSplitter_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Apart from the suspension check, no action is taken on validation changes.
        /// </summary>
        private void unitsControl_ValidationChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValidationChangedEventArgs e)
        {
            if (_suspendEvents) return;

        }

    }
}
