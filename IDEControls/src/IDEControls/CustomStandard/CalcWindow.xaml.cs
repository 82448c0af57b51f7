/*
 * Runs a small modal calculator that starts from an initial decimal and a pending operation, and
 * leaves the result in CurrentValue. Digit buttons and keys build a digit string in CurrentInput,
 * whose parsed value is mirrored in CurrentValue. Operator input, or the window losing activation,
 * applies the pending operation to PreviousValue and CurrentValue and stores the result in both.
 * Escape and decimal overflow set a canceled flag, which restores the initial value and stops the
 * final computation. Buttons and keys share the same Handle methods through lookup tables, and
 * each method's return value becomes the event's Handled flag.
 */
namespace IDEcontrols.CustomStandard
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using EventLoggerAndDebug;

    /// <summary>
    /// Interaction logic for CalcWindow.xaml
    /// </summary>
    public partial class CalcWindow : Window
    {
        /// <summary>
        /// Value given to the constructor; Escape and overflow put it back into CurrentValue.
        /// </summary>
        decimal _initialValue;
        /// <summary>
        /// Once true, OnDeactivated no longer computes or closes, so the restored initial value
        /// survives the window closing.
        /// </summary>
        bool    _canceled;

        /// <summary>
        /// Operation waiting for its right operand; it is set by the constructor and replaced by
        /// each operator input.
        /// </summary>
        MathOperation _currentOp;

        public CalcWindow(decimal initialValue, MathOperation operation)
        {
            _initialValue = initialValue;
            _currentOp    = operation;

            // PreviousValue starts equal to the initial value, so the first operand typed becomes
            // the right side. Example: initial 10, operation Add, typing 5 and then Enter gives 10
            // + 5 = 15.
            this.CurrentValue  = _initialValue;
            this.PreviousValue = this.CurrentValue;

            this.InitializeComponent();

            // Must follow InitializeComponent, because the button fields it reads into the tables
            // are only assigned there.
            this.InitializeButtons();
        }

        public decimal CurrentValue
        {
            get => (decimal)this.GetValue(CurrentValueProperty);
            set => this.SetValue(CurrentValueProperty, value);
        }

        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register(nameof(CurrentValue), typeof(decimal), typeof(CalcWindow), new PropertyMetadata(0m));

        public String CurrentInput
        {
            get => this.GetValue(CurrentInputProperty) as String;
            set => this.SetValue(CurrentInputProperty, value);
        }

        public static readonly DependencyProperty CurrentInputProperty =
            DependencyProperty.Register(nameof(CurrentInput), typeof(string), typeof(CalcWindow), new PropertyMetadata(""));

        public decimal PreviousValue
        {
            get => (decimal)this.GetValue(PreviousValueProperty);
            set => this.SetValue(PreviousValueProperty, value);
        }

        public static readonly DependencyProperty PreviousValueProperty =
            DependencyProperty.Register(nameof(PreviousValue), typeof(decimal), typeof(CalcWindow), new PropertyMetadata(0m));

        /// <summary>
        /// Sets the canceled flag before Close, so any deactivation raised while closing skips
        /// ProcessCurrentOperation.
        /// </summary>
        bool HandleEscape()
        {
            _canceled        = true ;
            this.CurrentValue = _initialValue;
            this.Close();
            return true;
        }

        /// <summary>
        /// Clears only the operand being typed; PreviousValue and the pending operation stay as
        /// they are.
        /// </summary>
        bool HandleClear()
        {
            this.CurrentInput = "";
            this.CurrentValue = 0;
            return true;
        }

        /// <summary>
        /// Computes nothing itself. The pending operation is applied in OnDeactivated, which runs
        /// when the window loses activation and the flag is not set.
        /// </summary>
        bool HandleEquals()
        {
            this.Close();
            return true;
        }

        bool HandleBack()
        {
            // Removes the last typed digit and parses the rest again. For example "123" becomes
            // "12" and the value becomes 12. When the last digit is removed, the value becomes 0.
            // With empty input nothing changes.
            if (!String.IsNullOrEmpty(this.CurrentInput))
            {
                this.CurrentInput = this.CurrentInput.Substring(0, this.CurrentInput.Length - 1);

                if (!String.IsNullOrEmpty(this.CurrentInput))
                {
                    this.CurrentValue = int.Parse(this.CurrentInput);
                }
                else
                {
                    this.CurrentValue = 0;
                }
            }
            return true;
        }

        /// <summary>
        /// Appends the digit and accepts it only while the text still parses as an int. For example
        /// "2147483647" followed by 0 fails, the input is left unchanged, and false leaves the
        /// event unhandled.
        /// </summary>
        bool HandleDigit(int digit)
        {
            String newInput = this.CurrentInput + digit.ToString();

            int  newValue = 0;

            if (int.TryParse(newInput, out newValue))
            {
                this.CurrentInput = newInput;
                this.CurrentValue = newValue;
                return true;
            }

            return false;
        }

        bool HandleOperation(MathOperation op)
        {
            // With an operand typed, the pending operation is evaluated first, which chains
            // operations: 2 + 3 followed by * stores 5 before Multiply becomes pending. With no
            // operand typed, the only effect is to replace the pending operator.
            if (this.CurrentInput.Length > 0)
            {
                this.ProcessCurrentOperation();
            }

            _currentOp = op;
            return true;
        }

        /// <summary>
        /// These tables map the button instances to their meaning, so one click handler serves all
        /// ten digits and another serves the four operators.
        /// </summary>
        readonly Dictionary<Button, int>           _buttonDigits = new Dictionary<Button, int>();
        readonly Dictionary<Button, MathOperation> _buttonOps    = new Dictionary<Button, MathOperation>();

        void InitializeButtons()
        {
            _buttonDigits[_button0] = 0;
            _buttonDigits[_button1] = 1;
            _buttonDigits[_button2] = 2;
            _buttonDigits[_button3] = 3;
            _buttonDigits[_button4] = 4;
            _buttonDigits[_button5] = 5;
            _buttonDigits[_button6] = 6;
            _buttonDigits[_button7] = 7;
            _buttonDigits[_button8] = 8;
            _buttonDigits[_button9] = 9;

            _buttonOps[_buttonAdd]      = MathOperation.Add;
            _buttonOps[_buttonSubtract] = MathOperation.Subtract;
            _buttonOps[_buttonMultiply] = MathOperation.Multiply;
            _buttonOps[_buttonDivide]   = MathOperation.Divide;
        }

        void opButton_Click(object sender, RoutedEventArgs e)
        {
            // Works only for buttons that InitializeButtons registered; any other sender has no
            // entry in the table.
            MathOperation oper = _buttonOps[sender as Button];
            e.Handled = HandleOperation(oper);
        }

        void digitButton_Click(object sender, RoutedEventArgs e)
        {
            int digit = _buttonDigits[sender as Button];
            e.Handled = HandleDigit(digit);

        }

        void clearButton_click(object sender, RoutedEventArgs e)
        {
            e.Handled = this.HandleClear();
        }

        void backButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = this.HandleBack();
        }

        void equalsButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = this.HandleEquals();
        }

        /// <summary>
        /// These tables are static and shared by every window. The static constructor fills them
        /// once. Top-row and numeric-keypad digits map to the same values.
        /// </summary>
        readonly static Dictionary<Key, int>           _keyDigits = new Dictionary<Key, int>();
        readonly static Dictionary<Key, MathOperation> _keyOps    = new Dictionary<Key, MathOperation>();

        static CalcWindow()
        {
            _keyDigits[Key.D0] = 0;
            _keyDigits[Key.D1] = 1;
            _keyDigits[Key.D2] = 2;
            _keyDigits[Key.D3] = 3;
            _keyDigits[Key.D4] = 4;
            _keyDigits[Key.D5] = 5;
            _keyDigits[Key.D6] = 6;
            _keyDigits[Key.D7] = 7;
            _keyDigits[Key.D8] = 8;
            _keyDigits[Key.D9] = 9;

            _keyDigits[Key.NumPad0] = 0;
            _keyDigits[Key.NumPad1] = 1;
            _keyDigits[Key.NumPad2] = 2;
            _keyDigits[Key.NumPad3] = 3;
            _keyDigits[Key.NumPad4] = 4;
            _keyDigits[Key.NumPad5] = 5;
            _keyDigits[Key.NumPad6] = 6;
            _keyDigits[Key.NumPad7] = 7;
            _keyDigits[Key.NumPad8] = 8;
            _keyDigits[Key.NumPad9] = 9;

            _keyOps[Key.Add]      = MathOperation.Add;
            _keyOps[Key.Subtract] = MathOperation.Subtract;
            _keyOps[Key.Multiply] = MathOperation.Multiply;
            _keyOps[Key.Divide]   = MathOperation.Divide;
        }

        /// <summary>
        /// Runs in the preview phase, so the window sees the keys before the focused child does.
        /// Marking a key handled stops it from going on to the child controls.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            int key_pressed = 0;

            MathOperation operation = MathOperation.None;

            if (_keyDigits.TryGetValue (e.Key, out key_pressed))
            {
                e.Handled = HandleDigit(key_pressed);

            }
            else if (_keyOps.TryGetValue (e.Key, out operation))
            {
                e.Handled = HandleOperation(operation);
            }
            else
            {
                switch (e.Key)
                {
                    case Key.Return:
                        e.Handled = HandleEquals();
                        break;

                    case Key.Escape:
                        e.Handled = HandleEscape();
                        break;

                    case Key.Back:
                        e.Handled = HandleBack();
                        break;

                    // The plain C key clears the current input.
                    case Key.C:
                        e.Handled = HandleClear();
                        break;

                    default:
                        e.Handled = false;
                        break;

                }
            }

            base.OnPreviewKeyDown(e);
        }

        void ProcessCurrentOperation()
        {
            // With no operand typed there is nothing to apply, and the values stay as they are.
            if (String.IsNullOrEmpty(this.CurrentInput)) return;

            decimal newValue = 0;

            try
            {
                switch (_currentOp)
                {
                    case MathOperation.Add:
                        newValue = this.PreviousValue + this.CurrentValue;
                        break;

                    case MathOperation.Subtract:
                        newValue = this.PreviousValue - this.CurrentValue;
                        break;

                    case MathOperation.Multiply:
                        newValue =  this.PreviousValue * this.CurrentValue;
                        break;

                    case MathOperation.Divide:
                        if (this.CurrentValue != 0)
                        {
                            newValue =  this.PreviousValue / this.CurrentValue;
                        }
                        else
                        {
                            // Inside this branch CurrentValue is 0, so dividing by zero gives 0
                            // rather than an exception.
                            newValue =  this.CurrentValue;
                        }
                        break;
                }

                // The result becomes the new left operand in PreviousValue, and the input is
                // emptied so the next digit starts a new operand.
                this.CurrentInput  = "";
                this.CurrentValue  = newValue;
                this.PreviousValue = newValue;
            }
            catch (OverflowException)
            {
                _canceled         = true;
                this.CurrentValue = _initialValue;
                MessageBoxWindow.Show("The result overflowed, calculation canceled.", "", MessageBoxButton.OK,MessageBoxImage.Information);
            }
        }

        protected override void OnDeactivated(EventArgs e)
        {
            // Applies any typed operand when focus leaves the window or the window closes. Close
            // is called only while the window is still visible.
            if (!_canceled)
            {
                this.ProcessCurrentOperation();

                if (this.IsVisible) this.Close();
            }
            base.OnDeactivated(e);
        }
    }
}
