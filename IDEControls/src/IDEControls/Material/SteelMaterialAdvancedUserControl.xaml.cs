/*
 * Edits a SteelMaterial in a WPF form and shows an optional stress-strain preview of it. Init
 * copies the material's fields into the widgets while events are suspended, lays out the form for
 * the steel type and symmetry, applies read-only state, then rebuilds the preview. The change
 * handlers write each user edit back to the shared _steel object and most of them redraw the
 * preview. Changing the steel type or the symmetry flag re-runs Init, so the whole layout and
 * every displayed value are rebuilt from the material.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Objects.Material;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System.Windows.Input;

namespace IDEcontrols.Material
{
    /// <summary>
    /// Logica di interazione per SteelMaterialAdvancedUserControl.xaml
    /// </summary>
    public partial class SteelMaterialAdvancedUserControl : UserControl
    {
        /// <summary>
        /// The material being edited. The control keeps the caller's reference rather than a copy,
        /// so every handler changes the caller's object directly; it stays null until Init(ref ...)
        /// runs.
        /// </summary>
        private SteelMaterial _steel = null;
        private bool _IsReadOnly = false;
        private bool _showPreview = false;
        /// <summary>
        /// Set while Init pushes model values into the widgets, so that handlers which test it do
        /// not write those values back or redraw the preview in the middle of loading.
        /// </summary>
        private bool _suspendEvents = false;

        public SteelMaterialAdvancedUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-runs the full load with the stored material and flags. It is used after a type or
        /// symmetry change, and it needs an earlier Init(ref ...) with a non-null material because
        /// SetSymmetric is called on _steel straight away.
        /// </summary>
        public void Init()
        {
            Init(ref _steel, _IsReadOnly, _showPreview);
        }
        /// <summary>
        /// The ref parameter is only read here: the stored reference points to the same object as
        /// the caller's, so edits reach the caller without any copy back.
        /// </summary>
        public void Init(ref SteelMaterial steel, bool IsReadOnly, bool showPreview)
        {
            _showPreview = showPreview;
            _steel = steel;
            _IsReadOnly = IsReadOnly;


            //Force check symmetric
            _steel.SetSymmetric();


            _suspendEvents = true;

            tBox01.Text = _steel.Name;
            tBox02.Text = _steel.Description;

            // The combo items are ordered PerfectlyPlastic=0, LinearElastic=1, Steel01=2,
            // Steel02=3. This does not follow the enum order, so ComboBox_SelectionChanged has to
            // map the indices back the same way.
            switch (_steel.SteelType)
            {
                case SteelTypeEnum.LinearElastic:
                    ComboBoxSteelType.SelectedIndex = 1;
                    break;
                case SteelTypeEnum.Steel01:
                    ComboBoxSteelType.SelectedIndex = 2;
                    break;
                case SteelTypeEnum.Steel02:
                    ComboBoxSteelType.SelectedIndex = 3;
                    break;
                case SteelTypeEnum.PerfectlyPlastic:
                    ComboBoxSteelType.SelectedIndex = 0;
                    break;
            }

            // Runs before the values are loaded, so a symmetric material already has its
            // compression row and controls collapsed.
            SetSymmetricBehaviour();

            unitsControlE.Value = _steel.E;

            unitsControlW.Value = _steel.Gamma;



            //Check IsSymmetric
            checkBoxSymmetric.IsChecked = _steel.IsSymmetric;
            
            unitsControlFydCompr.Value = _steel.fydCompr;
            unitsControlFydTraz.Value = _steel.fydTraz;

            unitsControlDuctCompr.Value = _steel.DuctCompr;
            unitsControlDuctTraz.Value = _steel.DuctTraz;


            unitsControlmuCompression.Value = _steel.MuCompression;
            unitsControlmuTraction.Value = _steel.MuTraction;

            // In the Ordering.Dev mode, both friction-like mu fields get Positive validation;
            // otherwise their validation stays as the XAML sets it.
            if (Ordering.Dev)
            {
                //Dev mode
                unitsControlmuCompression.Validation = ValidationTypeEnum.Positive;
                unitsControlmuTraction.Validation = ValidationTypeEnum.Positive;
            }


            //Init steel01 and steel02 parameters
            unitsControlSteel01_a1.Value = _steel.a1;
            unitsControlSteel01_a2.Value = _steel.a2;
            unitsControlSteel01_a3.Value = _steel.a3;
            unitsControlSteel01_a4.Value = _steel.a4;

            unitsControlSteel02_R.Value = _steel.R;
            unitsControlSteel02_cR1.Value = _steel.cR1;
            unitsControlSteel02_cR2.Value = _steel.cR2;
            unitsControlSteel02_a1.Value = _steel.a1;
            unitsControlSteel02_a2.Value = _steel.a2;
            unitsControlSteel02_a3.Value = _steel.a3;
            unitsControlSteel02_a4.Value = _steel.a4;

            //Init compression-traction behaviours
            UnloadTractionCbx.SelectedIndex = (int)_steel.UnloadTraction;
            UnloadCompressionCbx.SelectedIndex = (int)_steel.UnloadCompression;

            // Layout and read-only state are applied after all values are set and before the
            // preview. The flag is cleared only after InitPreview, so none of these steps write
            // back to the model.
            SetAllReadOnly(IsReadOnly);
            InitPreview();
            _suspendEvents = false;
        }
        /// <summary>
        /// When symmetric, the compression row height is set to zero and its controls are
        /// collapsed. The traction label is renamed so that one set of inputs stands for both
        /// directions; otherwise the row returns to Auto height and the labels are restored.
        /// </summary>
        private void SetSymmetricBehaviour()
        {
            if (_steel.IsSymmetric)
            {
                //Set symmetric forced
                _steel.SetSymmetric();

                //Compression = 0 if symmetric
                CompressionRow.Height = new GridLength(0, GridUnitType.Pixel);


                unitsControlFydCompr.Visibility = Visibility.Collapsed;
                unitsControlDuctCompr.Visibility = Visibility.Collapsed;
                LabelTraz.Content = "Traction/Compression";
                LabelcomprFyd.Visibility = Visibility.Collapsed;
                LabelDuctcompr.Visibility = Visibility.Collapsed;
                LabelCompr.Visibility = Visibility.Collapsed;
                unitsControlmuCompression.Visibility = Visibility.Collapsed;
            }
            else
            {
                CompressionRow.Height = GridLength.Auto;

                unitsControlFydCompr.Visibility = Visibility.Visible;
                unitsControlDuctCompr.Visibility = Visibility.Visible;
                LabelTraz.Content = "Traction";
                LabelcomprFyd.Visibility = Visibility.Visible;
                LabelDuctcompr.Visibility = Visibility.Visible;
                LabelCompr.Visibility = Visibility.Visible;
                unitsControlmuCompression.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// This does two jobs: the IsReadOnly flag makes the inputs editable or not, and the steel
        /// type picks which groups are visible.
        /// </summary>
        private void SetAllReadOnly(bool IsReadOnly)
        {
            ComboBoxSteelType.IsEnabled = !IsReadOnly;

            unitsControlW.IsReadOnly = IsReadOnly;
            unitsControlE.IsReadOnly = IsReadOnly;

            checkBoxSymmetric.IsEnabled = !IsReadOnly;

            UnloadCompressionCbx.IsEnabled = !IsReadOnly;
            UnloadTractionCbx.IsEnabled = !IsReadOnly;

            unitsControlFydCompr.IsReadOnly = IsReadOnly; 
            unitsControlFydTraz.IsReadOnly = IsReadOnly; 

            unitsControlDuctCompr.IsReadOnly = IsReadOnly;
            unitsControlDuctTraz.IsReadOnly = IsReadOnly; 

            unitsControlmuCompression.IsReadOnly = IsReadOnly; 
            unitsControlmuTraction.IsReadOnly = IsReadOnly;

            // The elastic flags set IsEnabled separately from the read-only state, so a direction
            // marked elastic stays disabled even in an editable form. These lines match what
            // CompressionIsEnabled and TractionIsEnabled do later.
            unitsControlFydTraz.IsEnabled = !_steel.ElasticTraz;
            unitsControlDuctTraz.IsEnabled = !_steel.ElasticTraz;
            unitsControlmuTraction.IsEnabled = !_steel.ElasticTraz;

            unitsControlFydCompr.IsEnabled = !_steel.ElasticCompr;
            unitsControlDuctCompr.IsEnabled = !_steel.ElasticCompr;
            unitsControlmuCompression.IsEnabled = !_steel.ElasticCompr;


            // PerfectlyPlastic hides both tension and compression grids and the symmetry and
            // unload controls. LinearElastic shows the ductility inputs and the unload options.
            // Steel01 and Steel02 show their own parameter grid and set the ductility inputs to
            // Hidden, not Collapsed, so the grid cells keep their space.
            switch (_steel.SteelType)
            {
                case SteelTypeEnum.PerfectlyPlastic:
                    Steel01AdditionalParametersGrid.Visibility = Visibility.Collapsed;
                    Steel02AdditionalParametersGrid.Visibility = Visibility.Collapsed;
                    TrazioneGrid.Visibility = Visibility.Collapsed;
                    CompressioneGrid.Visibility = Visibility.Collapsed;
                    checkBoxSymmetric.Visibility = Visibility.Collapsed;
                    UnloadCompressionLbl.Visibility = Visibility.Collapsed;
                    UnloadTractionLbl.Visibility = Visibility.Collapsed;
                    UnloadCompressionCbx.Visibility = Visibility.Collapsed;
                    UnloadTractionCbx.Visibility = Visibility.Collapsed;
                    break;
                case SteelTypeEnum.LinearElastic:
                    TrazioneGrid.Visibility = Visibility.Visible;
                    CompressioneGrid.Visibility = Visibility.Visible;
                    Steel01AdditionalParametersGrid.Visibility = Visibility.Collapsed;
                    Steel02AdditionalParametersGrid.Visibility = Visibility.Collapsed;
                    checkBoxSymmetric.Visibility = Visibility.Visible;
                    UnloadCompressionLbl.Visibility = Visibility.Visible;
                    UnloadTractionLbl.Visibility = Visibility.Visible;
                    UnloadCompressionCbx.Visibility = Visibility.Visible;
                    UnloadTractionCbx.Visibility = Visibility.Visible;
                    LabelDuctcompr.Visibility = Visibility.Visible;
                    LabelDucttraz.Visibility = Visibility.Visible;
                    unitsControlDuctCompr.Visibility = Visibility.Visible;
                    unitsControlDuctTraz.Visibility = Visibility.Visible;
                    break;
                case SteelTypeEnum.Steel01:
                    TrazioneGrid.Visibility = Visibility.Visible;
                    CompressioneGrid.Visibility = Visibility.Visible;
                    Steel01AdditionalParametersGrid.Visibility = Visibility.Visible;
                    Steel02AdditionalParametersGrid.Visibility = Visibility.Collapsed;
                    checkBoxSymmetric.Visibility = Visibility.Collapsed;
                    UnloadCompressionLbl.Visibility = Visibility.Collapsed;
                    UnloadTractionLbl.Visibility = Visibility.Collapsed;
                    UnloadCompressionCbx.Visibility = Visibility.Collapsed;
                    UnloadTractionCbx.Visibility = Visibility.Collapsed;
                    LabelDuctcompr.Visibility = Visibility.Hidden;
                    LabelDucttraz.Visibility = Visibility.Hidden;
                    unitsControlDuctCompr.Visibility = Visibility.Hidden;
                    unitsControlDuctTraz.Visibility = Visibility.Hidden;
                    break;
                case SteelTypeEnum.Steel02:
                    TrazioneGrid.Visibility = Visibility.Visible;
                    CompressioneGrid.Visibility = Visibility.Visible;
                    Steel01AdditionalParametersGrid.Visibility = Visibility.Collapsed;
                    Steel02AdditionalParametersGrid.Visibility = Visibility.Visible;
                    checkBoxSymmetric.Visibility = Visibility.Collapsed;
                    UnloadCompressionLbl.Visibility = Visibility.Collapsed;
                    UnloadTractionLbl.Visibility = Visibility.Collapsed;
                    UnloadCompressionCbx.Visibility = Visibility.Collapsed;
                    UnloadTractionCbx.Visibility = Visibility.Collapsed;
                    LabelDuctcompr.Visibility = Visibility.Hidden;
                    LabelDucttraz.Visibility = Visibility.Hidden;
                    unitsControlDuctCompr.Visibility = Visibility.Hidden;
                    unitsControlDuctTraz.Visibility = Visibility.Hidden;
                    break;
            }
            unitsControlSteel01_a1.IsReadOnly = IsReadOnly;
            unitsControlSteel01_a2.IsReadOnly = IsReadOnly;
            unitsControlSteel01_a3.IsReadOnly = IsReadOnly;
            unitsControlSteel01_a4.IsReadOnly = IsReadOnly;

            unitsControlSteel02_R.IsReadOnly = IsReadOnly; ;
            unitsControlSteel02_cR1.IsReadOnly = IsReadOnly;
            unitsControlSteel02_cR2.IsReadOnly = IsReadOnly;
            unitsControlSteel02_a1.IsReadOnly = IsReadOnly;
            unitsControlSteel02_a2.IsReadOnly = IsReadOnly;
            unitsControlSteel02_a3.IsReadOnly = IsReadOnly;
            unitsControlSteel02_a4.IsReadOnly = IsReadOnly;
        }
        /// <summary>
        /// Uses non-short-circuit &amp;=, so every listed control's IsValidated is read even after
        /// one fails. The six common fields are always checked, and the switch adds only the fields
        /// the current type shows. PerfectlyPlastic adds nothing.
        /// </summary>
        public bool IsValidated()
        {
            bool ret = true;
            ret &= unitsControlE.IsValidated;
            ret &= unitsControlW.IsValidated;
            ret &= unitsControlFydCompr.IsValidated;
            ret &= unitsControlFydTraz.IsValidated;
            ret &= unitsControlmuCompression.IsValidated;
            ret &= unitsControlmuTraction.IsValidated;
            switch (_steel.SteelType)
            {
                case SteelTypeEnum.LinearElastic:
                    ret &= unitsControlDuctCompr.IsValidated;
                    ret &= unitsControlDuctTraz.IsValidated;
                    break;
                case SteelTypeEnum.Steel01:
                    ret &= unitsControlSteel01_a1.IsValidated;
                    ret &= unitsControlSteel01_a2.IsValidated;
                    ret &= unitsControlSteel01_a3.IsValidated;
                    ret &= unitsControlSteel01_a4.IsValidated;
                    break;
                case SteelTypeEnum.Steel02:
                    ret &= unitsControlSteel02_R.IsValidated;
                    ret &= unitsControlSteel02_cR1.IsValidated;
                    ret &= unitsControlSteel02_cR2.IsValidated;
                    ret &= unitsControlSteel02_a1.IsValidated;
                    ret &= unitsControlSteel02_a2.IsValidated;
                    ret &= unitsControlSteel02_a3.IsValidated;
                    ret &= unitsControlSteel02_a4.IsValidated;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Enables or disables the three compression inputs together; the elastic-compression
        /// checkbox handlers call it.
        /// </summary>
        private void CompressionIsEnabled(bool isEnabled)
        {
            unitsControlFydCompr.IsEnabled = isEnabled;
            unitsControlDuctCompr.IsEnabled = isEnabled;
            unitsControlmuCompression.IsEnabled = isEnabled;
        }
        private void TractionIsEnabled(bool isEnabled)
        {
            unitsControlFydTraz.IsEnabled = isEnabled;
            unitsControlDuctTraz.IsEnabled = isEnabled;
            unitsControlmuTraction.IsEnabled = isEnabled;
        }

        
        /// <summary>
        /// Only stores the value; the density-like Gamma does not feed the preview, so no redraw is
        /// made.
        /// </summary>
        private void unitsControlW_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents)
                return;

            _steel.Gamma = unitsControlW.Value;
        }
        private void unitsControlE_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents)
                return;

            // E sets the preview strain step in InitPreview, so the table is rebuilt and not just
            // the graph.
            _steel.E = unitsControlE.Value;
            InitPreview();
        }
        private void checkBoxElasticCompr_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
                return;

            // Marking compression as elastic disables its yield, ductility and mu inputs, then
            // rebuilds the preview for the new law.
            _steel.ElasticCompr = true;
            CompressionIsEnabled(false);
            InitPreview();
        }
        private void checkBoxElasticCompr_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
                return;

            _steel.ElasticCompr = false;
            CompressionIsEnabled(true);
            InitPreview();
        }
        private void checkBoxElasticTraz_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
                return;

            _steel.ElasticTraz = true;
            TractionIsEnabled(false);
            InitPreview();
        }
        private void checkBoxElasticTraz_Unchecked(object sender, RoutedEventArgs e)
        {
            // This handler does not test _suspendEvents, so it runs during Init as well.
            _steel.ElasticTraz = false;
            TractionIsEnabled(true);
            InitPreview();
        }

        private void unitsControlFydCompr_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents)
                return;


            // Uses the sender's value; the handler is tied to the compression yield control, so
            // sender is that UnitsControl.
            _steel.fydCompr = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            InitPreview();
        }

        private void unitsControlDuctCompr_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents)
                return;


            _steel.DuctCompr = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            InitPreview();
        }

        private void unitsControlFydTraz_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents)
                return;


            // Traction changes are followed by SetSymmetric, while the compression handlers do not
            // call it. For a symmetric material the traction inputs are the only ones visible.
            _steel.fydTraz = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            _steel.SetSymmetric();
            InitPreview();
        }
        private void unitsControlDuctTraz_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents)
                return;


            _steel.DuctTraz = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            _steel.SetSymmetric();
            InitPreview();
        }

        private void unitsControlmuTraction_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents)
                return;

            _steel.MuTraction = unitsControlmuTraction.Value;
            _steel.SetSymmetric();
            InitPreview();
        }
        private void unitsControlmuCompression_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents)
                return;

            // Compression mu is only stored and previewed, with no SetSymmetric call, unlike its
            // traction counterpart.
            _steel.MuCompression = unitsControlmuCompression.Value;
            InitPreview();
        }
        

        /// <summary>
        /// Toggling symmetry changes the model first and then calls the full Init, which rebuilds
        /// the layout through SetSymmetricBehaviour and reloads every value.
        /// </summary>
        private void checkBoxSymmetric_Unchecked(object sender, RoutedEventArgs e)
        {
            _steel.IsSymmetric = false;
            _steel.SetSymmetric();

            Init();
        }

        private void checkBoxSymmetric_Checked(object sender, RoutedEventArgs e)
        {
            _steel.IsSymmetric = true;
            _steel.SetSymmetric();

            Init();
        }

        /// <summary>
        /// The null check covers TextChanged firing during InitializeComponent or before Init, when
        /// no material is attached yet.
        /// </summary>
        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_steel == null)
                return;

            _steel.Description = (sender as TextBox).Text;
        }

        /// <summary>
        /// Keeps the model name and the name text box in step when the name is set from outside the
        /// control.
        /// </summary>
        internal void ChangeNameTemplate(string name)
        {
            _steel.Name = name;
            tBox01.Text = name;
        }

        private void GridSplitter_MouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor is application-wide, so it has to be reset to null when the mouse
            // leaves the splitter.
            Mouse.OverrideCursor = Cursors.SizeWE;
        }

        private void GridSplitter_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Raised by the preview control; it redraws the curve with that control's current strains
        /// and does not rebuild the table.
        /// </summary>
        private void PreviewConstitutiveLaw_RunEvent(object sender, EventArgs e)
        {
            UpdatePreview();
        }
        /// <summary>
        /// Builds the preview strain table from the material. For example, with fydTraz=400 and
        /// E=200000, delta = 400/200000/5 = 0.0004. With DuctCompr=0.01 and DuctTraz=0.0675, epsU =
        /// 0.0675*1.2 = 0.081. With float maths, E=0 gives an infinite or NaN step instead of an
        /// exception.
        /// </summary>
        private void InitPreview()
        {
            float delta = _steel.fydTraz / _steel.E / 5;

            // The larger of the two ductilities is used, so the strain range covers both tension
            // and compression with 20% margin.
            float epsU = Math.Max(_steel.DuctCompr, _steel.DuctTraz) * 1.2f;

            this.PreviewConstitutiveLaw1.UpdateTable(delta, epsU, 3, 10);
            UpdatePreview();
        }
        /// <summary>
        /// With the preview off, both graph columns are shrunk to zero width and the preview is
        /// collapsed before any stress is computed. The preview is drawn only when _showPreview is
        /// true.
        /// </summary>
        private void UpdatePreview()
        {
            if (!_showPreview)
            {
                this.ColumnGraph1.Width = new GridLength(0);
                this.ColumnGraph2.MinWidth = 0;
                this.ColumnGraph2.Width = new GridLength(0);
                this.PreviewConstitutiveLaw1.Visibility = Visibility.Collapsed;
                return;
            }

            double[] strain;
            this.PreviewConstitutiveLaw1.GetStrain(out strain);
            // The stresses come from the material's own GetStress over the strains the preview
            // control holds, so the graph always follows the current model.
            double[] stress = _steel.GetStress(strain);

            this.PreviewConstitutiveLaw1.UpdateGraphStressStrain(strain, stress);

        }
        private void UserControl_Initialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Both indices and the type are mapped here in reverse of the switch in Init.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_suspendEvents || _steel == null)
                return;

            if (ComboBoxSteelType.SelectedIndex == 0)
                _steel.SteelType = SteelTypeEnum.PerfectlyPlastic;
            else if (ComboBoxSteelType.SelectedIndex == 1)
                _steel.SteelType = SteelTypeEnum.LinearElastic;
            else if (ComboBoxSteelType.SelectedIndex == 2)
            {
                // Steel01 and Steel02 force symmetry. Setting IsChecked can raise
                // checkBoxSymmetric_Checked, which runs Init itself, so SteelType is assigned
                // first so that the nested Init already sees the new type.
                _steel.SteelType = SteelTypeEnum.Steel01;
                _steel.IsSymmetric = true;
                checkBoxSymmetric.IsChecked = true;
            }
            else if (ComboBoxSteelType.SelectedIndex == 3)
            {
                _steel.SteelType = SteelTypeEnum.Steel02;
                _steel.IsSymmetric = true;
                checkBoxSymmetric.IsChecked = true;
            }

            // The layout is refreshed and then Init reloads all values for the new type, because
            // the visible groups and validation both depend on it.
            SetSymmetricBehaviour();
            Init();
        }

        /// <summary>
        /// One shared handler for the Steel01 and Steel02 parameter controls, chosen by the
        /// control's Name. The a1..a4 controls of both grids write the same material fields, so a
        /// name change in XAML would stop that field being updated.
        /// </summary>
        private void unitsControl_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            switch ((sender as CommonIDEControls.CustomStandard.UnitsControl).Name) 
            {
                case "unitsControlSteel02_R":
                    _steel.R = e.NewValue;
                    break;
                case "unitsControlSteel02_cR1":
                    _steel.cR1 = e.NewValue;
                    break;
                case "unitsControlSteel02_cR2":
                    _steel.cR2 = e.NewValue;
                    break;
                case "unitsControlSteel01_a1":
                case "unitsControlSteel02_a1":
                    _steel.a1 = e.NewValue;
                    break;
                case "unitsControlSteel01_a2":
                case "unitsControlSteel02_a2":
                    _steel.a2 = e.NewValue;
                    break;
                case "unitsControlSteel01_a3":
                case "unitsControlSteel02_a3":
                    _steel.a3 = e.NewValue;
                    break;
                case "unitsControlSteel01_a4":
                case "unitsControlSteel02_a4":
                    _steel.a4 = e.NewValue;
                    break;
            }

            // These parameters change the curve shape but not the strain range, so only the graph
            // is redrawn and the table is kept.
            UpdatePreview();
        }

        private void UnloadCompressionCbx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Casts the selected index directly to the enum, which relies on the combo items
            // matching the enum order. An empty selection (-1) casts to an undefined enum value.
            _steel.UnloadCompression = (SteelMaterial.UnloadBehaviorEnum)(sender as ComboBox).SelectedIndex;
        }

        private void UnloadTractionCbx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _steel.UnloadTraction = (SteelMaterial.UnloadBehaviorEnum)(sender as ComboBox).SelectedIndex;
        }
    }
}
