/*
 * Edits a MomentCurvature object through this form. Init copies the object's values into the units
 * controls, checks the radio buttons from the remembered alfa choices, applies the symmetric
 * layout and sets the read-only state. After that, the value-changed, radio and checkbox handlers
 * write each edit straight back into the same object. All of these paths share the _suspendEvents
 * flag: while one of them is setting widget values, handlers raised by those changes return at
 * once. When the object is symmetric, SetSymmetricBehaviour overwrites the compression-side values
 * in the object with the tension-side ones and hides the compression inputs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UtilityLibrary.Tipi;
using CommonIDEControls;
using CommonIDEControls.CustomStandard;

namespace IDEcontrols.Material
{
    public partial class MomentCurvatureUserControl : UserControl
    {
        /// <summary>
        /// Stored so the parameterless Init can reapply the same read-only state.
        /// </summary>
        private bool _isreadonly;
        /// <summary>
        /// The object being edited, set only by Init(ref, bool). Every handler and
        /// SetSymmetricBehaviour dereference it, so Init must run before the user can interact with
        /// the control.
        /// </summary>
        private Objects.Material.MomentCurvature _mc;
        /// <summary>
        /// Remembered choice for each of the four alfa values: 1 fixes the value at 0, 2 fixes it
        /// at 1, and 3 lets the user type it. These choices are not read from _mc, so they start at
        /// 1 and carry over when Init is called again with another object.
        /// </summary>
        private int _radioUt = 1;
        private int _radioUc = 1;
        private int _radioRt = 1;
        private int _radioRc = 1;
        /// <summary>
        /// Re-entrancy guard. Any code that sets widget values raises the handlers below, which
        /// return early while this is true, so one pass of changes is not written back into _mc
        /// midway.
        /// </summary>
        private bool _suspendEvents = false;

        /// <summary>
        /// Only builds the markup; Init must follow before the control is usable.
        /// </summary>
        public MomentCurvatureUserControl()
        {
            InitializeComponent();
        }
            /// <summary>
            /// INIT THE USERCONTROL AGAIN WITH THE CURRENT MATERIAL AND READONLY STATE
            /// </summary>
        public void Init()
        {
            // Reruns the full initialisation with the stored object and read-only flag, refreshing
            // every widget from _mc's current values.
            Init(ref _mc, _isreadonly);

        }
        /// <summary>
        /// INIT THE USERCONTROL
        /// </summary>
        /// <param name="MomCurv">the objects material to be shown</param>
        /// <param name="IsReadOnly">set to TRUE if all the control has to be readonly</param>
        public void Init(ref Objects.Material.MomentCurvature MomCurv, bool IsReadOnly)
        {
            // Set before any widget is touched, because the Value and IsChecked assignments below
            // would otherwise fire the handlers and write half-loaded values back into _mc.
            _suspendEvents = true;
            _isreadonly = IsReadOnly;
            this._mc = MomCurv;
            this.LabelEIo.Foreground = Brushes.White;
            LabelW.Foreground = Brushes.White;
            this.LabelDescription.Foreground = Brushes.White;
            this.LabelName.Foreground = Brushes.White;
            TextboxName.Text = _mc.Name;
            TextboxDescription.Text = _mc.Description;
            unitsControlW.Value = _mc.Gamma;
            checkBoxSymmetric.IsChecked = _mc.IsSymmetric;
            // The three stiffness inputs are given the FlexuralStiffness dimension before their
            // values are assigned.
            unitsControlEio.Dimension = DimensionalFigureEnum.FlexuralStiffness;
            unitsControlEIyTraz.Dimension = DimensionalFigureEnum.FlexuralStiffness;
            unitsControlEIyCompr.Dimension = DimensionalFigureEnum.FlexuralStiffness;
            unitsControlEio.Value = _mc.EIo;
            unitsControlEIyTraz.Value = _mc.EIyt;
            unitsControlEIyCompr.Value = _mc.EIyc;
            unitsControlMyTraz.Value = _mc.MyTraz;
            unitsControlMyCompr.Value = _mc.MyCompr;
            unitsControlDuctTraz.Value = _mc.DuctTraz;
            unitsControlDuctCompr.Value = _mc.DuctCompr;
            this.unitsControlalfaut.Value = _mc.AlfaUt;
            this.unitsControlalfauc.Value = _mc.AlfaUc;
            this.unitsControlalfart.Value = _mc.AlfaRt;
            this.unitsControlalfarc.Value = _mc.AlfaRc;
            // All four alfa inputs are disabled first. The switches below re-enable only those
            // whose remembered choice is 3. A choice outside 1 to 3 would leave the input disabled
            // and none of its radios checked.
            unitsControlalfaut.IsEnabled= false;
            unitsControlalfauc.IsEnabled = false;
            unitsControlalfart.IsEnabled = false;
            unitsControlalfarc.IsEnabled = false;
            // Checks the radio matching the remembered choice. Because events are suspended,
            // radio_Checked does not run, so AlfaUt is not reset to 0 or 1 here; the input shows
            // whatever _mc already holds.
            switch(_radioUt)
            {
                case 1:
                    {
                        radioalfaut1.IsChecked = true;
                        this.unitsControlalfaut.IsEnabled = false;
                        break;
                    }
                case 2:
                    {
                        radioalfaut2.IsChecked = true;
                        this.unitsControlalfaut.IsEnabled = false;
                        break;
                    }
                case 3:
                    {
                        radioalfaut3.IsChecked = true;
                        this.unitsControlalfaut.IsEnabled = true;
                        break;
                    }
            }
            switch (_radioUc)
            {
                case 1:
                    {
                        radioalfauc1.IsChecked = true;
                        this.unitsControlalfauc.IsEnabled = false;
                        break;
                    }
                case 2:
                    {
                        radioalfauc2.IsChecked = true;
                        this.unitsControlalfauc.IsEnabled = false;
                        break;
                    }
                case 3:
                    {
                        radioalfauc3.IsChecked = true;
                        this.unitsControlalfauc.IsEnabled = true;
                        break;
                    }
            }
            // Each switch touches only its own radio group and input, so the order of the four
            // does not matter.
            switch (_radioRc)
            {
                case 1:
                    {
                        radioalfarc1.IsChecked = true;
                        this.unitsControlalfarc.IsEnabled = false;
                        break;
                    }
                case 2:
                    {
                        radioalfarc2.IsChecked = true;
                        this.unitsControlalfarc.IsEnabled = false;
                        break;
                    }
                case 3:
                    {
                        radioalfarc3.IsChecked = true;
                        this.unitsControlalfarc.IsEnabled = true;
                        break;
                    }
            }
            switch (_radioRt)
            {
                case 1:
                    {
                        radioalfart1.IsChecked = true;
                        this.unitsControlalfart.IsEnabled = false;
                        break;
                    }
                case 2:
                    {
                        radioalfart2.IsChecked = true;
                        this.unitsControlalfart.IsEnabled = false;
                        break;
                    }
                case 3:
                    {
                        radioalfart3.IsChecked = true;
                        this.unitsControlalfart.IsEnabled = true;
                        break;
                    }
            }
            // Runs after the compression-side fields were loaded. If the object is symmetric, this
            // overwrites them and the compression radio choices with the tension-side ones.
            SetSymmetricBehaviour();
            // Applied last so the read-only state covers the widgets as they are after the
            // symmetric layout.
            SetAllReadOnly(IsReadOnly);
            _suspendEvents = false;
        }
        /// <summary>
        /// When IsSymmetric is true, this changes _mc itself, not only the display. EIyc and both
        /// compression alfas become copies of the tension values, while MyCompr and DuctCompr
        /// become their negatives. For example, MyTraz 120 gives MyCompr -120. It is called after
        /// every tension-side edit so the mirror stays current.
        /// </summary>
        private void SetSymmetricBehaviour()
        {
            if (_mc.IsSymmetric)
            {
                _mc.EIyc = _mc.EIyt;
                _mc.MyCompr = -_mc.MyTraz;
                _mc.DuctCompr = -_mc.DuctTraz;
                _mc.AlfaRc = _mc.AlfaRt;
                _mc.AlfaUc = _mc.AlfaUt;
                // Hidden, unlike Collapsed, keeps the space these elements take, so the layout
                // does not shift when symmetry is toggled.
                this.rectangleCompr.Visibility = Visibility.Hidden;
                this.LabelCompr.Visibility = Visibility.Hidden;
                this.unitsControlEIyCompr.Visibility = Visibility.Hidden; ;
                this.unitsControlMyCompr.Visibility = Visibility.Hidden; ;
                this.StackAlfauc.Visibility = Visibility.Hidden; ;
                this.StackAlfarc.Visibility = Visibility.Hidden; ;
                this.unitsControlDuctCompr.Visibility = Visibility.Hidden;
                this.LabelTraz.Content = "Positive/Negative";
                // Pushes the mirrored values into the hidden compression widgets. Every caller
                // holds _suspendEvents true, so these writes do not loop back through
                // unitsControl_ValueChanged.
                unitsControlEIyCompr.Value = _mc.EIyc;
                unitsControlMyCompr.Value = _mc.MyCompr;
                unitsControlDuctCompr.Value = _mc.DuctCompr;
                this.unitsControlalfauc.Value = _mc.AlfaUc;
                this.unitsControlalfarc.Value = _mc.AlfaRc;
                // The compression radio choice follows the tension one. For example, _radioUt 3
                // checks radioalfauc3, sets _radioUc to 3 and enables the hidden compression
                // input.
                switch (_radioUt)
                {
                    case 1:
                        {
                            radioalfauc1.IsChecked = true;
                            _radioUc= 1;
                            this.unitsControlalfauc.IsEnabled = false;
                            break;
                        }
                    case 2:
                        {
                            radioalfauc2.IsChecked = true;
                            _radioUc = 2;
                            this.unitsControlalfauc.IsEnabled = false;
                            break;
                        }
                    case 3:
                        {
                            radioalfauc3.IsChecked = true;
                            _radioUc = 3;
                            this.unitsControlalfauc.IsEnabled = true;
                            break;
                        }
                }
                switch (_radioRt)
                {
                    case 1:
                        {
                            radioalfarc1.IsChecked = true;
                            _radioRc = 1;
                            this.unitsControlalfarc.IsEnabled = false;
                            break;
                        }
                    case 2:
                        {
                            radioalfarc2.IsChecked = true;
                            _radioRc = 2;
                            this.unitsControlalfarc.IsEnabled = false;
                            break;
                        }
                    case 3:
                        {
                            radioalfarc3.IsChecked = true;
                            _radioRc = 3;
                            this.unitsControlalfarc.IsEnabled = true;
                            break;
                        }
                }
            }
            else
            {
                // Only visibility and the label are restored. The compression values in _mc keep
                // whatever was last mirrored into them, so unchecking symmetry starts from the
                // mirrored numbers.
                rectangleCompr.Visibility = Visibility.Visible;
                LabelCompr.Visibility = Visibility.Visible;
                unitsControlEIyCompr.Visibility = Visibility.Visible; ;
                unitsControlMyCompr.Visibility = Visibility.Visible; ;
                StackAlfauc.Visibility = Visibility.Visible; ;
                StackAlfarc.Visibility = Visibility.Visible; ;
                unitsControlDuctCompr.Visibility = Visibility.Visible;
                this.LabelTraz.Content = "Positive";

            }
        }
        /// <summary>
        /// Units controls are locked through IsReadOnly, while the checkbox and radios use
        /// IsEnabled, inverted. The name and description text boxes are not changed here. Clearing
        /// read-only does not re-enable alfa inputs that their radio choice disabled, since that
        /// uses IsEnabled separately.
        /// </summary>
        private void SetAllReadOnly(bool IsReadOnly)
        {
            this.unitsControlW.IsReadOnly = IsReadOnly;
            this.unitsControlEio.IsReadOnly = IsReadOnly;
            this.unitsControlalfaut.IsReadOnly = IsReadOnly;
            this.unitsControlalfauc.IsReadOnly = IsReadOnly;
            this.unitsControlalfart.IsReadOnly = IsReadOnly;
            this.unitsControlalfarc.IsReadOnly = IsReadOnly;
            this.checkBoxSymmetric.IsEnabled = !IsReadOnly;
            this.radioalfaut1.IsEnabled = !IsReadOnly;
            this.radioalfaut2.IsEnabled = !IsReadOnly;
            this.radioalfaut3.IsEnabled = !IsReadOnly;
            this.radioalfauc1.IsEnabled = !IsReadOnly;
            this.radioalfauc2.IsEnabled = !IsReadOnly;
            this.radioalfauc3.IsEnabled = !IsReadOnly;
            this.radioalfart1.IsEnabled = !IsReadOnly;
            this.radioalfart2.IsEnabled = !IsReadOnly;
            this.radioalfart3.IsEnabled = !IsReadOnly;
            this.radioalfarc1.IsEnabled = !IsReadOnly;
            this.radioalfarc2.IsEnabled = !IsReadOnly;
            this.radioalfarc3.IsEnabled = !IsReadOnly;
            this.unitsControlEIyTraz.IsReadOnly = IsReadOnly;
            this.unitsControlEIyCompr.IsReadOnly = IsReadOnly;
            this.unitsControlMyTraz.IsReadOnly = IsReadOnly;
            this.unitsControlMyCompr.IsReadOnly = IsReadOnly;
            this.unitsControlDuctTraz.IsReadOnly = IsReadOnly;
            this.unitsControlDuctCompr.IsReadOnly = IsReadOnly;
        }
        /// <summary>
        /// ANDs the validation state of all twelve units controls, including compression inputs
        /// hidden by symmetry. Because &amp;= does not short-circuit, every IsValidated getter is
        /// read, and one false result makes the whole result false.
        /// </summary>
        public bool IsValidated()
        {
            bool valid = true;
            valid &= unitsControlW.IsValidated;
            valid &= unitsControlEio.IsValidated;
            valid &= unitsControlalfaut.IsValidated;
            valid &= unitsControlalfauc.IsValidated;
            valid &= unitsControlalfart.IsValidated;
            valid &= unitsControlalfarc.IsValidated;
            valid &= unitsControlEIyCompr.IsValidated;
            valid &= unitsControlEIyTraz.IsValidated;
            valid &= unitsControlMyTraz.IsValidated;
            valid &= unitsControlMyCompr.IsValidated;
            valid &= unitsControlDuctCompr.IsValidated;
            valid &= unitsControlDuctTraz.IsValidated;
            return valid;
        }
        /// <summary>
        /// Updates the object and the displayed name together, so the text box stays in step with
        /// _mc.Name.
        /// </summary>
        public void ChangeNameTemplate(string name)
        {
            _mc.Name = name;
            this.TextboxName.Text = name;
        }

        /// <summary>
        /// Maps the sender's Name string to the matching field of _mc. A name not listed falls
        /// through, and nothing is written. Tension-side and EIo edits differ from compression-side
        /// edits: the tension cases re-run SetSymmetricBehaviour so a symmetric object's
        /// compression values follow at once, while compression edits do not.
        /// </summary>
        private void unitsControl_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents)
                return;
            // Held true while SetSymmetricBehaviour writes the mirrored values into the
            // compression widgets, so those writes return early when they re-enter this handler.
            _suspendEvents = true;
            switch ((sender as UnitsControl).Name)
            {
                case "unitsControlW":
                    {
                        _mc.Gamma = (sender as UnitsControl).Value;
                        break;
                    }
                // EIo has no compression counterpart, so nothing is mirrored.
                case "unitsControlEio":
                    {
                        _mc.EIo = (sender as UnitsControl).Value;
                        break;
                    }
                case "unitsControlEIyTraz":
                    {
                        _mc.EIyt = (sender as UnitsControl).Value;
                        SetSymmetricBehaviour();
                        break;
                    }
                // Compression edits are stored as typed. If the object is symmetric, the next
                // tension-side edit overwrites them.
                case "unitsControlEIyCompr":
                    {
                        _mc.EIyc = (sender as UnitsControl).Value;
                        break;
                    }
                case "unitsControlMyTraz":
                    {
                        _mc.MyTraz = (sender as UnitsControl).Value;
                        SetSymmetricBehaviour();
                        break;
                    }
                case "unitsControlMyCompr":
                    {
                        _mc.MyCompr = (sender as UnitsControl).Value;
                        break;
                    }
                case "unitsControlDuctTraz":
                    {
                        _mc.DuctTraz = (sender as UnitsControl).Value;
                        SetSymmetricBehaviour();
                        break;
                    }
                case "unitsControlDuctCompr":
                    {
                        _mc.DuctCompr = (sender as UnitsControl).Value;
                        break;
                    }
                case "unitsControlalfaut":
                    {
                        _mc.AlfaUt = (sender as UnitsControl).Value;
                        SetSymmetricBehaviour();
                        break;
                    }
                case "unitsControlalfauc":
                    {
                        _mc.AlfaUc = (sender as UnitsControl).Value;
                        break;
                    }
                case "unitsControlalfart":
                    {
                        _mc.AlfaRt = (sender as UnitsControl).Value;
                        SetSymmetricBehaviour();
                        break;
                    }
                case "unitsControlalfarc":
                    {
                        _mc.AlfaRc = (sender as UnitsControl).Value;
                        break;
                    }
            }
            _suspendEvents = false;
        }

        /// <summary>
        /// Clearing the checkbox shows the compression inputs again but keeps the values last
        /// mirrored into _mc.
        /// </summary>
        private void checkBoxSymmetric_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
                return;
            _suspendEvents = true;
            _mc.IsSymmetric = false;
            SetSymmetricBehaviour();
            _suspendEvents = false;
        }

        /// <summary>
        /// Checking the box immediately overwrites the compression stiffness, moment, ductility and
        /// alfas in _mc with the tension-side values.
        /// </summary>
        private void checkBoxSymmetric_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
                return;
            _suspendEvents = true;
            _mc.IsSymmetric = true;
            SetSymmetricBehaviour();
            _suspendEvents = false;
        }

        /// <summary>
        /// Handles only Checked, since grouped radios uncheck each other. Choice 1 writes 0 and
        /// choice 2 writes 1 into the matching alfa and disables its input. Choice 3 leaves the
        /// current value in place and enables typing. Each case also records the choice in the
        /// matching _radio field for later Init calls.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
                return;
            _suspendEvents = true;
            switch ((sender as RadioButton).Name)
            {
                case "radioalfaut1":
                    {
                        _mc.AlfaUt = 0;
                        _radioUt = 1;
                        unitsControlalfaut.IsEnabled = false;
                        break;
                    }
                case "radioalfaut2":
                    {
                        _mc.AlfaUt = 1;
                        _radioUt = 2;
                        unitsControlalfaut.IsEnabled = false;
                        break;
                    }
                case "radioalfaut3":
                    {
                        unitsControlalfaut.IsEnabled = true;
                        _radioUt = 3;
                        break;
                    }
                case "radioalfauc1":
                    {
                        _mc.AlfaUc = 0;
                        _radioUc = 1;
                        unitsControlalfauc.IsEnabled = false;
                        break;
                    }
                case "radioalfauc2":
                    {
                        _mc.AlfaUc = 1;
                        unitsControlalfauc.IsEnabled = false;
                        _radioUc = 2;
                        break;
                    }
                case "radioalfauc3":
                    {
                        unitsControlalfauc.IsEnabled = true;
                        _radioUc = 3;
                        break;
                    }
                case "radioalfart1":
                    {
                        _mc.AlfaRt = 0;
                        _radioRt = 1;
                        unitsControlalfart.IsEnabled = false;
                        break;
                    }
                case "radioalfart2":
                    {
                        _mc.AlfaRt = 1;
                        _radioRt = 2;
                        unitsControlalfart.IsEnabled = false;
                        break;
                    }
                case "radioalfart3":
                    {
                        unitsControlalfart.IsEnabled = true;
                        _radioRt = 3;
                        break;
                    }
                case "radioalfarc1":
                    {
                        _mc.AlfaRc = 0;
                        _radioRc = 1;
                        unitsControlalfarc.IsEnabled = false;
                        break;
                    }
                case "radioalfarc2":
                    {
                        _mc.AlfaRc = 1;
                        _radioRc = 2;
                        unitsControlalfarc.IsEnabled = false;
                        break;
                    }
                case "radioalfarc3":
                    {
                        unitsControlalfarc.IsEnabled = true;
                        _radioRc = 3;
                        break;
                    }
            }
            // Refreshes all four alfa inputs from _mc, because a fixed choice has just changed one
            // of them. With events suspended, these writes do not reach unitsControl_ValueChanged.
            this.unitsControlalfaut.Value = _mc.AlfaUt;
            this.unitsControlalfauc.Value = _mc.AlfaUc;
            this.unitsControlalfart.Value = _mc.AlfaRt;
            this.unitsControlalfarc.Value = _mc.AlfaRc;
            // For a symmetric object, this copies the tension choice to the compression group. For
            // example, radioalfart2 sets AlfaRt to 1, then AlfaRc becomes 1 and radioalfarc2 is
            // checked without re-entering this handler.
            SetSymmetricBehaviour();
            _suspendEvents = false;
        }

    }
}
