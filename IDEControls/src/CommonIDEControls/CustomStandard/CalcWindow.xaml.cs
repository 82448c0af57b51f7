/*
 * Calculator window that edits a decimal, starting from a given value and a pending operation.
 * Digits from buttons or keys go through HandleDigit, which builds CurrentInput and CurrentValue.
 * Choosing an operation first applies the pending one to PreviousValue and CurrentValue in
 * ProcessCurrentOperation, then stores the new one. Enter and the equals button only close the
 * window; the pending operation is applied in OnDeactivated, unless Escape or an overflow has set
 * the canceled flag and restored the initial value. Button and key lookups end in the same Handle
 * methods, whose bool result becomes the event's Handled flag.
 */
using Microsoft.Xna.Framework;
using System;
using EventLoggerAndDebug;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonIDEControls.CustomStandard
{
    /// <summary>
    /// Logica di interazione per CalcWindow.xaml
    /// </summary>
    public partial class CalcWindow : Window
    {
        /// <summary>
        /// Value the window opened with; Escape and overflow put it back into CurrentValue.
        /// </summary>
        private decimal _initialValue;
        /// <summary>
        /// Set by Escape or overflow; once true, deactivation neither computes nor closes the
        /// window.
        /// </summary>
        private bool _canceled;
        /// <summary>
        /// Pending operation, applied with PreviousValue as left operand and CurrentValue as right
        /// when the next result is computed.
        /// </summary>
        private MathOperation _currentOp;

        /// <summary>
        /// Numeric value of what is typed, or the last result after a calculation.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register("CurrentValue", typeof(decimal), typeof(CalcWindow), new PropertyMetadata((decimal)0));
        /// <summary>
        /// Text typed since the last result; empty means nothing new was entered, which makes
        /// ProcessCurrentOperation do nothing.
        /// </summary>
        public static readonly DependencyProperty CurrentInputProperty = DependencyProperty.Register("CurrentInput", typeof(string), typeof(CalcWindow), new PropertyMetadata(""));
        /// <summary>
        /// Left operand: starts equal to the initial value and takes each computed result.
        /// </summary>
        public static readonly DependencyProperty PreviousValueProperty = DependencyProperty.Register("PreviousValue", typeof(decimal), typeof(CalcWindow), new PropertyMetadata((decimal)0));

        public decimal CurrentValue
        {
            get { return (decimal)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        public string CurrentInput
        {
            get { return GetValue(CurrentInputProperty) as string; }
            set { SetValue(CurrentInputProperty, value); }
        }

        public decimal PreviousValue
        {
            get { return (decimal)GetValue(PreviousValueProperty); }
            set { SetValue(PreviousValueProperty, value); }
        }

        /// <summary>
        /// Per-window maps from named buttons to digits (-1 for the point) and operations, filled
        /// by InitializeButtons.
        /// </summary>
        private readonly Dictionary<Button, int> _buttonDigits = new Dictionary<Button, int>();
        private readonly Dictionary<Button, MathOperation> _buttonOps = new Dictionary<Button, MathOperation>();

        /// <summary>
        /// Key maps shared by all windows; Key.Decimal maps to -1, the same marker HandleDigit uses
        /// for the decimal point.
        /// </summary>
        private static readonly Dictionary<Key, int> _keyDigits = new Dictionary<Key, int>();
        private static readonly Dictionary<Key, MathOperation> _keyOps = new Dictionary<Key, MathOperation>();

        static CalcWindow()
        {
            _keyDigits[Key.Decimal] = -1;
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
            _keyOps[Key.Add] = MathOperation.Add;
            _keyOps[Key.Subtract] = MathOperation.Subtract;
            _keyOps[Key.Multiply] = MathOperation.Multiply;
            _keyOps[Key.Divide] = MathOperation.Divide;
        }

        public CalcWindow(decimal initialValue, MathOperation operation)
        {
            // Both operands start at the initial value, so with initial 10 and Add, typing 5 and
            // pressing Enter gives 10 + 5 = 15.
            this._initialValue = initialValue;
            this._currentOp = operation;
            this.CurrentValue = this._initialValue;
            PreviousValue = CurrentValue;

            // InitializeButtons must follow InitializeComponent, since the named buttons it maps
            // are only assigned there.
            this.InitializeComponent();
            this.InitializeButtons();
        }

        private bool HandleEscape()
        {
            // The flag is set before Close so that any deactivation that follows does not compute
            // over the restored value.
            _canceled = true;
            CurrentValue = _initialValue;
            this.Close();
            return true;
        }

        private bool HandleClear()
        {
            // Only the current entry is reset; PreviousValue and the pending operation stay, so
            // the next number still combines with them.
            CurrentInput = "";
            CurrentValue = 0;
            return true;
        }

        private bool HandleEquals()
        {
            // Computes nothing itself; the result comes from the ProcessCurrentOperation call in
            // OnDeactivated.
            this.Close();
            return true;
        }

        private bool HandleBack()
        {
            if (!string.IsNullOrEmpty(CurrentInput))
            {
                // Drops the last character and reparses the rest; removing the only character sets
                // CurrentValue to 0, e.g. "12" becomes "1", then "" and 0.
                CurrentInput = CurrentInput.Substring(0, CurrentInput.Length - 1);
                if (!string.IsNullOrEmpty(CurrentInput))
                {
                    CurrentValue = Decimal.Parse(CurrentInput);
                }
                else
                {
                    CurrentValue = 0;
                }
            }
            return true;
        }

        private bool HandleDigit(int digit)
        {
            decimal dec;
            string newInput;

            // -1 marks the decimal point, appended as a literal ".".
            if(digit.Equals(-1)) //Il punto
            {
                newInput = CurrentInput+".";
            }
            else
            newInput = CurrentInput + digit;

            // The new text is kept only if it still parses, so a second point ("1.5" + "." =
            // "1.5.") is rejected, and false leaves the key or click unhandled.
            if (decimal.TryParse(newInput, out dec))
            {
                CurrentInput = newInput;
                CurrentValue = dec;
                return true;
            }
            return false;
        }

        private bool HandleOperation(MathOperation op)
        {
            // With no new entry nothing is computed and only the operation is replaced, so
            // pressing + then × just switches to ×.
            if (CurrentInput.Length > 0)
            {
                ProcessCurrentOperation();
            }
            _currentOp = op;
            return true;
        }

        private void InitializeButtons()
        {
            _buttonDigits[_buttonPoint] = -1;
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

            _buttonOps[_buttonAdd] = MathOperation.Add;
            _buttonOps[_buttonSubtract] = MathOperation.Subtract;
            _buttonOps[_buttonMultiply] = MathOperation.Multiply;
            _buttonOps[_buttonDivide] = MathOperation.Divide;
            _buttonOps[_buttonSqrt] = MathOperation.Sqrt;
            _buttonOps[_buttonPow] = MathOperation.Pow;
            _buttonOps[_buttonPow2] = MathOperation.Pow2;
            _buttonOps[_buttonPiGreco] = MathOperation.PiGreco;
        }

        private void opButton_Click(object sender, RoutedEventArgs e)
        {
            // A button missing from _buttonOps makes the indexer throw KeyNotFoundException; the
            // same holds for _buttonDigits below.
            MathOperation op = _buttonOps[sender as Button];
            e.Handled = HandleOperation(op);
        }

        private void digitButton_Click(object sender, RoutedEventArgs e)
        {
            int digit = _buttonDigits[sender as Button];
            e.Handled = HandleDigit(digit);
        }

        private void clearButton_click(object sender, RoutedEventArgs e)
        {
            e.Handled = HandleClear();
        }

        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = HandleBack();
        }

        private void equalsButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = HandleEquals();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            int digit = 0;
            MathOperation op = MathOperation.None;

            // Digit keys are checked first, then operator keys, then the control keys; keys
            // matched nowhere stay unhandled.
            if (_keyDigits.TryGetValue(e.Key, out digit))
            {
                e.Handled = HandleDigit(digit);
            }
            else if (_keyOps.TryGetValue(e.Key, out op))
            {
                e.Handled = HandleOperation(op);
            }
            else
            {
                switch (e.Key)
                {
                    case Key.Enter:
                        e.Handled = HandleEquals();
                        break;

                    case Key.Escape:
                        e.Handled = HandleEscape();
                        break;

                    case Key.Back:
                        e.Handled = HandleBack();
                        break;

                    case Key.C:
                        e.Handled = HandleClear();
                        break;

                    default:
                        e.Handled = false;
                        break;
                }
            }

            // The base handler runs after Handled has been set by the matching Handle method.
            base.OnPreviewKeyDown(e);
        }

        private void ProcessCurrentOperation()
        {
            // Unary operations wait here too: after choosing Sqrt, the root is taken only once a
            // number is typed, e.g. √, then 9, then Enter gives 3.
            if (string.IsNullOrEmpty(CurrentInput)) return;
            decimal result = 0;
            try
            {
                switch (_currentOp)
                {
                    case MathOperation.Add: //Somma= A+B
                        result = PreviousValue + CurrentValue;
                        break;

                    case MathOperation.Subtract: //Sottrazione= A-B
                        result =  PreviousValue - CurrentValue ;
                        break;

                    case MathOperation.Multiply: //Moltiplicazione =A*B
                        result = PreviousValue * CurrentValue;
                        break;

                    case MathOperation.Divide: //Divisione = A/B
                        // Division by zero does not throw: the result is the zero divisor itself,
                        // so both operands become 0.
                        if (CurrentValue != 0)
                        {
                            result =  PreviousValue / CurrentValue;
                        }
                        else
                        {
                            result = CurrentValue;
                        }
                        break;

                    case MathOperation.Sqrt: //RADICE= Racine(A)
                        // Sqrt, Pow2 and PiGreco use only CurrentValue; a NaN from a negative
                        // root, or a double out of decimal range, makes the cast to decimal throw
                        // OverflowException.
                        result = (decimal)Math.Sqrt((double)CurrentValue);
                        break;

                    case MathOperation.Pow: //POTENZA = A^B
                        // PreviousValue is the base and CurrentValue the exponent: with
                        // PreviousValue 2 and input 10 the result is 1024.
                        result = (decimal)Math.Pow((double)PreviousValue, (double)CurrentValue);
                        break;

                    case MathOperation.Pow2: // = A^2
                        result = (decimal)Math.Pow((double)CurrentValue, 2.0);
                        break;

                    case MathOperation.PiGreco: //PI GRECO
                        result = CurrentValue * (decimal)Math.PI;
                        break;

                }
                //SET
                CurrentInput = "";
                // Clearing the input and copying the result into both operands lets the next
                // operation chain from it.
                CurrentValue = result;
                PreviousValue = result;
                
            }
            catch (System.OverflowException ex)
            {
                // Decimal overflow or a failed double-to-decimal conversion lands here; the
                // initial value is restored, and the flag stops later deactivation from computing
                // or closing.
                _canceled = true;
                CurrentValue = _initialValue;
                MessageBoxWindow.Show("The result overflowed, calculation canceled.", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        protected override void OnDeactivated(EventArgs e)
        {
            // Losing activation commits the pending operation unless canceled, and Close is called
            // only while the window is still visible.
            if (!_canceled)
            {
                ProcessCurrentOperation();
                if (this.IsVisible)
                {
                    this.Close();
                }
            }
            base.OnDeactivated(e);
        }
    }
}
