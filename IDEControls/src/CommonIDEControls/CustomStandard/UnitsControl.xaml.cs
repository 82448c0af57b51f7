/*
 * A WPF user control that edits one physical quantity: a float kept in base units is shown in a
 * text box in the selected unit set, and a combo box lists the unit sets' symbols for the current
 * dimension. Typed text is parsed as a number, as "i" or "-i" for infinity, or as an NCalc
 * expression, then rounded to Precision significant digits, converted back to base units and
 * checked against the Validation rule with MinValue and MaxValue; a typed entry is stored in Value
 * only if it passes, and the result is reported through ValueChanged and ValidationChanged. The
 * shared _suspendEvents flag is true from construction until Loaded, and UpdateValues also sets it
 * while it rewrites the text box and combo, so handlers fired by those writes do nothing. The
 * cached us, df and dfEnum fields hold the unit set and dimension used for display and validation,
 * and they are reloaded when the unit set or dimension changes or while the static
 * UpdateUnitSetToDefault is true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Globalization;
using System.ComponentModel;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using EventLoggerAndDebug;

namespace CommonIDEControls.CustomStandard
{
    /// <summary>
    /// Interaction logic for UnitsControl.xaml
    /// </summary>
    public partial class UnitsControl : UserControl
    {        
        /// <summary>
        /// Static, so it is shared by every instance: while it is true, each UpdateValues call
        /// reloads the cached unit set and dimension and rebuilds the combo items, instead of doing
        /// this only on first use or when a setter forces it.
        /// </summary>
        public static bool UpdateUnitSetToDefault=false;
        #region DependencyProperty

        /// <summary>
        /// Carries the text passed to GotFocusChangedEvent, which textBox1_GotFocus fills with the
        /// control's Name.
        /// </summary>
        public class GotFocusChangedEventArgs : EventArgs
        {
            public string NuovoValore;
            public GotFocusChangedEventArgs(string name)
            {
                NuovoValore = name;
            }
        }
        public delegate void GotFocusChangedEventHandler(object sender, GotFocusChangedEventArgs e);
        public event GotFocusChangedEventHandler GotFocusChanged;
        /// <summary>
        /// Raises GotFocusChanged when there is at least one subscriber; with none it does nothing.
        /// </summary>
        protected virtual void GotFocusChangedEvent(string newstring)
        {
            if (GotFocusChanged != null)
            {
                GotFocusChangedEventArgs e = new GotFocusChangedEventArgs(newstring);
                GotFocusChanged(this, e);
                e=null;
            }
        }
        
        /// <summary>
        /// Carries a value in base units, the same number that SetValue has just stored in
        /// ValueProperty.
        /// </summary>
        public class ValueChangedEventArgs : EventArgs
        {
            public float NewValue;
            public ValueChangedEventArgs(float newnumbervalue)
            {
                NewValue = newnumbervalue;
            }
        }
        public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
        public event ValueChangedEventHandler ValueChanged;
        /// <summary>
        /// Raised only from SetValue after a typed entry passes validation; assigning Value in code
        /// or through a binding does not raise it.
        /// </summary>
        protected virtual void ValueChangedEvent(float newnumber)
        {
            if (ValueChanged != null)
            {
                ValueChangedEventArgs e = new ValueChangedEventArgs(newnumber);
                ValueChanged(this, e);
                e=null;
            }
        }
        
        /// <summary>
        /// Carries the outcome of the validation that followed a numeric typed entry.
        /// </summary>
        public class ValidationChangedEventArgs : EventArgs
        {
            public bool NuovoValore;
            public ValidationChangedEventArgs(bool val)
            {
                NuovoValore = val;
            }
        }
        public delegate void ValidationChangedEventHandler(object sender, ValidationChangedEventArgs e);
        public event ValidationChangedEventHandler ValidationChanged;
        /// <summary>
        /// SetValue raises this after every typed entry that parses, whether or not the result
        /// differs from the previous one; text that is not numeric marks the box invalid without
        /// raising it.
        /// </summary>
        protected virtual void ValidationChangedEvent(bool val)
        {
            if (ValidationChanged != null)
            {
                ValidationChangedEventArgs e = new ValidationChangedEventArgs(val);
                ValidationChanged(this, e);
                e=null;
            }
        }

        /// <summary>
        /// Carries the unit set that the user picked in the combo box.
        /// </summary>
        public class UnitSetChangedEventArgs : EventArgs
        {
            public UnitSetEnum newUnitSetEnum;
            public UnitSetChangedEventArgs(UnitSetEnum newUnitSetEnum)
            {
                this.newUnitSetEnum = newUnitSetEnum;
            }
        }
        public delegate void UnitSetChangedEventHandler(object sender, UnitSetChangedEventArgs e);
        public event UnitSetChangedEventHandler UnitSetChanged;
        /// <summary>
        /// Raised only from comboBox1_SelectionChanged, after the text has been redrawn in the new
        /// units; setting UnitSetCurrent in code does not raise it.
        /// </summary>
        protected virtual void UnitSetChangedEvent(UnitSetEnum newUnitSetEnum)
        {
            if (UnitSetChanged != null)
            {
                UnitSetChangedEventArgs e = new UnitSetChangedEventArgs(newUnitSetEnum);
                UnitSetChanged(this, e);
                e=null;
            }
        }

        
        /// <summary>
        /// Backs InnerContent with no change callback; only the InnerContent wrapper further down
        /// reads or writes it.
        /// </summary>
        public static readonly DependencyProperty InnerContentProperty = DependencyProperty.Register("InnerContent", typeof(FrameworkElement), typeof(UnitsControl), new UIPropertyMetadata(null));
        /// <summary>
        /// Used as the prefix of validation messages and of the error tooltip; an exception in get
        /// or set is logged, and the getter then returns an empty string.
        /// </summary>
        [Description("Ottiene o imposta il valore che indica il nome della quantità gestita da questo units control")]
        [Category("Special Properties")]
        public string DisplayName
        {
            get
            {
                try
                {
                    return (string)GetValue(DisplayNameProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return "";
                }
            }
            set
            {
                try
                {
                    SetValue(DisplayNameProperty, value);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }
        /// <summary>
        /// Writes the new value back through the wrapper; WPF raises no further change callback
        /// when a dependency property is set to the value it already holds, so this runs one round
        /// only.
        /// </summary>
        private static void DisplayNamePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is UnitsControl ue)
            {
                ue.DisplayName = (string)e.NewValue;
            }
        }
        /// <summary>
        /// Default text is "DisplayName"; with Inherits, descendants in the element tree that carry
        /// this property take the value unless they set their own.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName", typeof(string), typeof(UnitsControl), new FrameworkPropertyMetadata("DisplayName", FrameworkPropertyMetadataOptions.Inherits, DisplayNamePropertyChanged));

        /// <summary>
        /// When true, VisualizzaAlertValidazione also shows a message box and puts the error in the
        /// tooltip; when false a failure only turns the box red and stores the message for
        /// GetIsValid.
        /// </summary>
        [Description("Ottiene o imposta il valore che indica se visualizzare il messaggio di errore")]
        [Category("Special Properties")]
        public bool ShowErrorMessage
        {
            get
            {
                try
                {
                    return (bool)GetValue(ShowErrorMessageProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return false;
                }
            }
            set
            {
                try
                {
                    SetValue(ShowErrorMessageProperty, value);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }
        private static void ShowErrorMessagePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is UnitsControl ue)
            {
                ue.ShowErrorMessage = (bool)e.NewValue;
            }
        }
        /// <summary>
        /// Defaults to false and, like DisplayName, is inherited down the element tree.
        /// </summary>
        public static readonly DependencyProperty ShowErrorMessageProperty = DependencyProperty.Register("ShowErrorMessage", typeof(bool), typeof(UnitsControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, ShowErrorMessagePropertyChanged));
        #region Properties

        /// <summary>
        /// Besides storing the flag, the setter applies it to textBox1; a value coming from XAML or
        /// a binding reaches SetReadOnly through IsReadOnlyPropertyChanged, which calls this
        /// setter.
        /// </summary>
        [Description("Ottiene o imposta il valore che indica se il controllo è in modalità di sola lettura")]
        [Category("Special Properties")]
        public bool IsReadOnly
        {
            get
            {
                try
                {
                    return (bool)GetValue(IsReadOnlyProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return false;
                }
            }
            set
            {
                try
                {
                    SetValue(IsReadOnlyProperty, value);
                    SetReadOnly(value);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }
        /// <summary>
        /// Routes dependency-property changes through the CLR setter so that SetReadOnly runs for
        /// them too.
        /// </summary>
        private static void IsReadOnlyPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is UnitsControl ue)
            {
                ue.IsReadOnly = (bool)e.NewValue;
            }
        }
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",typeof(bool),typeof(UnitsControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, IsReadOnlyPropertyChanged));
        /// <summary>
        /// The text box is disabled as well as made read-only, so it cannot be focused or edited
        /// and no LostFocus or Enter key commits a value while read-only.
        /// </summary>
        private void SetReadOnly(bool val)
        {
            textBox1.IsReadOnly = val;
            textBox1.IsEnabled = !val;
        }

        /// <summary>
        /// Passed to UnitsManagement.Format in UpdateValues; the setter reformats the text right
        /// away. XAML and FloatingPointLength reach this property in different ways:
        /// FloatingPointLength goes through this setter, so it reformats too.
        /// </summary>
        [Description("Numero di cifre decimali. Se CifreDecimali=-1 viene calcolata automaticamente")]
        [Category("Special Properties")]
        public int CifreDecimali
        {
            get
            {
                try
                {
                    return (int)GetValue(CifreDecimaliProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return 0;
                }
            }
            set
            {
                try
                {
                    SetValue(CifreDecimaliProperty, value);
                    UpdateValues();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }
        /// <summary>
        /// Has no change callback, so a value written straight to the dependency property only
        /// shows at the next UpdateValues.
        /// </summary>
        public static readonly DependencyProperty CifreDecimaliProperty = DependencyProperty.Register("CifreDecimali", typeof(int), typeof(UnitsControl), new FrameworkPropertyMetadata(-1));

        // Properties the pages set in XAML under other names than the ones above: XAML sets them
        // straight on the dependency property, so their effect runs in the change callbacks.

        [Description("Nome della grandezza visualizzata (es. Length): se è una DimensionalFigureEnum ne imposta la dimensione")]
        [Category("Special Properties")]
        public string QuantityToView
        {
            get { return (string)GetValue(QuantityToViewProperty); }
            set { SetValue(QuantityToViewProperty, value); }
        }
        /// <summary>
        /// Any change, including one during XAML loading, runs SetDimensionFromName; before Loaded
        /// the Dimension setter's UpdateValues returns at once because _suspendEvents is still
        /// true, so the text is drawn later.
        /// </summary>
        public static readonly DependencyProperty QuantityToViewProperty = DependencyProperty.Register("QuantityToView", typeof(string), typeof(UnitsControl),
            new FrameworkPropertyMetadata(null, (d, e) => ((UnitsControl)d).SetDimensionFromName((string)e.NewValue)));

        /// <summary>
        /// Shares SetDimensionFromName with QuantityToView, so a dimension name such as "Len" sets
        /// Dimension while a material name such as "Concrete_fc" becomes the tooltip.
        /// </summary>
        [Description("Nome della grandezza rappresentata (es. Stress, Concrete_fc), mostrato come suggerimento")]
        [Category("Special Properties")]
        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }
        /// <summary>
        /// Null default; a change runs the same mapping as QuantityToView.
        /// </summary>
        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(string), typeof(UnitsControl),
            new FrameworkPropertyMetadata(null, (d, e) => ((UnitsControl)d).SetDimensionFromName((string)e.NewValue)));

        /// <summary>
        /// A quantity named as a dimension ("Len", or "Length" for it) sets Dimension; any other
        /// name (a material parameter such as "Concrete_fc") leaves the dimension as it is and is
        /// shown as the control's tooltip.
        /// </summary>
        private void SetDimensionFromName(string name)
        {
            // Enum.TryParse also accepts numeric strings and comma-separated names, and
            // Enum.IsDefined drops numbers that match no member and combined values, so only a
            // single named member sets Dimension. A null name fails TryParse, and only the first
            // unmatched name reaches the tooltip because later ones find it already set.
            DimensionalFigureEnum dimension;
            if (name == "Length")
                Dimension = DimensionalFigureEnum.Len;
            else if (Enum.TryParse(name, out dimension) && Enum.IsDefined(typeof(DimensionalFigureEnum), dimension))
                Dimension = dimension;
            else if (ToolTip == null)
                ToolTip = name;
        }

        /// <summary>
        /// Kept only as an alias: its change callback copies the number into MaxValue, which is
        /// what validation reads; setting MaxValue directly leaves this property unchanged.
        /// </summary>
        [Description("Valore massimo ammesso dallo spinner, espresso nelle unità base (imposta MaxValue)")]
        [Category("Special Properties")]
        public float MaximumSpinner
        {
            get { return (float)GetValue(MaximumSpinnerProperty); }
            set { SetValue(MaximumSpinnerProperty, value); }
        }
        /// <summary>
        /// Default 1 matches MaxValue's default, so leaving it unset changes nothing.
        /// </summary>
        public static readonly DependencyProperty MaximumSpinnerProperty = DependencyProperty.Register("MaximumSpinner", typeof(float), typeof(UnitsControl),
            new FrameworkPropertyMetadata((float)1, (d, e) => ((UnitsControl)d).MaxValue = (float)e.NewValue));

        /// <summary>
        /// Forwards to CifreDecimali through its CLR setter, so the displayed text is reformatted
        /// as well.
        /// </summary>
        [Description("Numero di cifre decimali (imposta CifreDecimali)")]
        [Category("Special Properties")]
        public int FloatingPointLength
        {
            get { return (int)GetValue(FloatingPointLengthProperty); }
            set { SetValue(FloatingPointLengthProperty, value); }
        }
        public static readonly DependencyProperty FloatingPointLengthProperty = DependencyProperty.Register("FloatingPointLength", typeof(int), typeof(UnitsControl),
            new FrameworkPropertyMetadata(-1, (d, e) => ((UnitsControl)d).CifreDecimali = (int)e.NewValue));

        /// <summary>
        /// Limits how many characters can be typed into textBox1.
        /// </summary>
        [Description("Numero massimo di caratteri digitabili")]
        [Category("Special Properties")]
        public int Digits
        {
            get { return (int)GetValue(DigitsProperty); }
            set { SetValue(DigitsProperty, value); }
        }
        /// <summary>
        /// Negative values are clamped to 0, which for a WPF TextBox means no length limit.
        /// </summary>
        public static readonly DependencyProperty DigitsProperty = DependencyProperty.Register("Digits", typeof(int), typeof(UnitsControl),
            new FrameworkPropertyMetadata(0, (d, e) => ((UnitsControl)d).textBox1.MaxLength = Math.Max(0, (int)e.NewValue)));

        /// <summary>
        /// Read only by SetValue; 0 or less means a typed number is kept as parsed.
        /// </summary>
        [Description("Numero di cifre significative del valore digitato: le cifre oltre questo numero vengono arrotondate")]
        [Category("Special Properties")]
        public int Precision
        {
            get { return (int)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }
        public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register("Precision", typeof(int), typeof(UnitsControl), new FrameworkPropertyMetadata(0));

        /// <summary>
        /// Read only in UserControl_Loaded, so a lock applied to the model after the control has
        /// loaded does not make it read-only.
        /// </summary>
        [Description("Se true il controllo è in sola lettura quando il modello è bloccato")]
        [Category("Special Properties")]
        public bool CheckIfIsLocked
        {
            get { return (bool)GetValue(CheckIfIsLockedProperty); }
            set { SetValue(CheckIfIsLockedProperty, value); }
        }
        public static readonly DependencyProperty CheckIfIsLockedProperty = DependencyProperty.Register("CheckIfIsLocked", typeof(bool), typeof(UnitsControl), new FrameworkPropertyMetadata(false));

        [Description("Mostra la tabella dei valori della grandezza (questo controllo non ha tabella)")]
        [Category("Special Properties")]
        public bool HasTable
        {
            get { return (bool)GetValue(HasTableProperty); }
            set { SetValue(HasTableProperty, value); }
        }
        public static readonly DependencyProperty HasTableProperty = DependencyProperty.Register("HasTable", typeof(bool), typeof(UnitsControl), new FrameworkPropertyMetadata(false));

        [Description("Mostra la figura della grandezza (questo controllo non ha figura)")]
        [Category("Special Properties")]
        public bool HasFigure
        {
            get { return (bool)GetValue(HasFigureProperty); }
            set { SetValue(HasFigureProperty, value); }
        }
        public static readonly DependencyProperty HasFigureProperty = DependencyProperty.Register("HasFigure", typeof(bool), typeof(UnitsControl), new FrameworkPropertyMetadata(false));
        
        /// <summary>
        /// Compared with values in base units; ControllaValidazione converts it to display units
        /// only for the message text. It has no change callback, so changing it does not revalidate
        /// the current value until the next validation.
        /// </summary>
        [Description("Valore massimo ammesso espresso nelle unità base")]
        [Category("Special Properties")]
        public float MaxValue
        {
            get
            {
                try
                {
                    return (float)GetValue(MaxValueProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return 0;
                }
            }
            set
            {
                try
                {
                    SetValue(MaxValueProperty, value);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(float), typeof(UnitsControl), new FrameworkPropertyMetadata((float)1));
        
        /// <summary>
        /// Lower bound for the interval rules and the single bound for LargerThanMinVal,
        /// LessThanMinVal, LargerOrEqualThanMinVal and LessOrEqualThanMinVal; like MaxValue it is
        /// in base units.
        /// </summary>
        [Description("Valore minimo ammesso espresso nelle unità base")]
        [Category("Special Properties")]
        public float MinValue
        {
            get
            {
                try
                {
                    return (float)GetValue(MinValueProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return 0;
                }
            }
            set
            {
                try
                {
                    SetValue(MinValueProperty, value);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(float), typeof(UnitsControl), new FrameworkPropertyMetadata((float)0));

        /// <summary>
        /// The setter stores the flag and then reruns the layout of the text box and combo.
        /// </summary>
        [Description("Mostra la calcolatrice")]
        [Category("Special Properties")]
        public bool ShowCalc
        {
            get
            {
                try
                {
                    return (bool)GetValue(ShowCalcProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return false;
                }
            }
            set
            {
                try
                {
                    SetValue(ShowCalcProperty, value);
                    SetWidthControls();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }
        public static readonly DependencyProperty ShowCalcProperty = DependencyProperty.Register("ShowCalc", typeof(bool), typeof(UnitsControl), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// A positive value also becomes the whole control's Width before the inner widths are
        /// recomputed; 0 or a negative value is only stored. A value written straight to the
        /// dependency property skips both steps.
        /// </summary>
        [Description("Larghezza del ComboBox per la selezione delle unità di misura")]
        [Category("Special Properties")]
        public double SetWidth
        {
            get
            {
                try
                {
                    return (double)GetValue(SetWidthProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return 0;
                }
            }
            set
            {
                try
                {
                    SetValue(SetWidthProperty, value);
                    if (value > 0)
                    {
                        Width = value;
                        SetWidthControls();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }
        public static readonly DependencyProperty SetWidthProperty = DependencyProperty.Register("SetWidth", typeof(double), typeof(UnitsControl), new FrameworkPropertyMetadata((double)0));

        /// <summary>
        /// The setter sizes the combo, reformats the text and relays out the text box. When
        /// UpdateValues rebuilds the combo items it sets the combo width from the longest symbol,
        /// and the next SetWidthControls puts this property's value back for any dimension other
        /// than Pure.
        /// </summary>
        [Description("Larghezza del ComboBox per la selezione delle unità di misura")]
        [Category("Special Properties")]
        public double ComboBoxUnitsWidth
        {
            get
            {
                try
                {
                    return (double)GetValue(ComboBoxUnitsWidthProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return 0;
                }
            }
            set
            {
                try
                {
                    SetValue(ComboBoxUnitsWidthProperty, value);
                    comboBox1.Width = value;
                    UpdateValues();
                    SetWidthControls();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }
        /// <summary>
        /// Default 60 is the same minimum width UpdateValues uses when it sizes the combo from its
        /// symbols.
        /// </summary>
        public static readonly DependencyProperty ComboBoxUnitsWidthProperty = DependencyProperty.Register("ComboUnitsWidth", typeof(double), typeof(UnitsControl), new FrameworkPropertyMetadata((double)60));

        /// <summary>
        /// Runs for every change of ValueProperty, including bindings and the Value setter, but not
        /// before Loaded or while UpdateValues is running. Unlike the Value setter, the new value
        /// is already stored when this runs, so an invalid value from a binding stays in Value and
        /// ControllaValidazione only turns the box red.
        /// </summary>
        private static void ValuePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is UnitsControl ue && !ue._suspendEvents)
            {
                ue.ControllaValidazione((float)e.NewValue);
                ue.UpdateValues();
                ue.SetWidthControls();
            }
        }
        /// <summary>
        /// The value is held in base units; it is converted to the selected unit set only for
        /// display.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(float), typeof(UnitsControl), new FrameworkPropertyMetadata((float)0, ValuePropertyChanged));
        /// <summary>
        /// Registered under the name "UnitSetCurrent" with no callback; the UnitSetCurrent wrapper
        /// is what triggers the redraw.
        /// </summary>
        public static readonly DependencyProperty UnitSetProperty = DependencyProperty.Register("UnitSetCurrent", typeof(UnitSetEnum), typeof(UnitsControl), new FrameworkPropertyMetadata(UnitSetEnum.Default));
        /// <summary>
        /// Default Pure, the dimension for which the unit combo is hidden and the text box takes
        /// the full width.
        /// </summary>
        public static readonly DependencyProperty DimensionProperty = DependencyProperty.Register("Dimension", typeof(DimensionalFigureEnum), typeof(UnitsControl), new FrameworkPropertyMetadata(DimensionalFigureEnum.Pure));
        /// <summary>
        /// Default None, for which ControllaValidazione accepts any value.
        /// </summary>
        public static readonly DependencyProperty ValidationProperty = DependencyProperty.Register("Validation", typeof(ValidationTypeEnum), typeof(UnitsControl), new FrameworkPropertyMetadata(ValidationTypeEnum.None));

        #endregion [FINE] Properties
        #endregion [FINE] Dependency Property

        /// <summary>
        /// Reparses the text box instead of trusting Value: "%" and "‰" are dropped and a comma
        /// becomes a dot, so "1,5%" reads as 1.5; the number is converted to base units with the
        /// unit set read from the property, not the cache, and is validated again. If the text does
        /// not parse, the result of the last validation is returned as it stands.
        /// </summary>
        public bool IsValidated
        {
            get
            {
                float val = 0;
                string t = textBox1.Text.Replace("%", "").Replace("‰", "").Replace(',', '.');
                if (float.TryParse(t, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out val))
                {
                    UnitSet unitSetCurrent = UnitsManagement.GetUnitSetByUnitSetEnum((UnitSetEnum)GetValue(UnitSetProperty));
                    DimensionalFigureEnum dfEnum = (DimensionalFigureEnum)GetValue(DimensionProperty);
                    val = unitSetCurrent.ConvertToBase(val, dfEnum);
                    ControllaValidazione(val);
                }
                return _isValidated;
            }
        }
        /// <summary>
        /// Records a failure: red background, the flag cleared and the message kept for GetIsValid.
        /// Only a later successful ControllaValidazione turns the box white again.
        /// </summary>
        private void VisualizzaAlertValidazione(string message)
        {
            textBox1.Background = Brushes.Red;
            _isValidated = false;
            if (ShowErrorMessage)
            {
                MessageBoxWindow.Show(DisplayName + ": " + message, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, 0, 0);
                ToolTip = DisplayName + ": " + message;
            }
            _ValidationError = message;
        }
        /// <summary>
        /// Outcome of the latest validation or failed parse; starts true, so a control that has not
        /// been checked yet counts as valid.
        /// </summary>
        bool _isValidated=true;
        /// <summary>
        /// Last failure message, reset to empty at the start of each ControllaValidazione.
        /// </summary>
        string _ValidationError = "";  
        /// <summary>
        /// Metodo di richiamo per la validazione del control
        /// </summary>
        /// <param name="parameter">Dicitura del controllo da aggiungere al messaggio di errore</param>
        public bool GetIsValid(string parameter, ref string message)
        {
            // Reading IsValidated revalidates the current text first. Messages from several
            // controls can be gathered in one string: a non-empty message gets ", " and a line
            // break before the new entry, so an empty message plus parameter "Span" and a positive
            // rule gives "Span value has to be positive".
            if (!IsValidated)
            {
                //Dicitura
                if (message.Length > 0)
                {
                    message = message + ", \n";
                }
                message = message + parameter + " " + _ValidationError;
            }
            return _isValidated;
        }

        /// <summary>
        /// True from a user edit until SetValue consumes it; edits made by UpdateValues do not set
        /// it.
        /// </summary>
        public bool TextChanged {get{return _textChanged; } }
        bool _textChanged=false;
        #region constructor
        /// <summary>
        /// _suspendEvents stays true until UserControl_Loaded, so property values applied during
        /// XAML loading are only stored and the text and combo are first drawn on Loaded.
        /// </summary>
        public UnitsControl()
        {
            InitializeComponent();
            _suspendEvents = true;            
        }

        #endregion [FINE] constructor

        public void init()
        {

        }
        public FrameworkElement InnerContent
        {
            get { return (FrameworkElement)GetValue(InnerContentProperty); }
            set { SetValue(InnerContentProperty, value); }
        }
        public ElementTypeEnum ElementTypeTag;
        #region Html Editor
        /// <summary>
        /// Loaded can fire again when the control is re-added to the visual tree; each time it
        /// redraws the text, revalidates and reapplies the lock check and layout.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _suspendEvents = false;
                // Even without forcing, this first call loads the cache because us is still null,
                // and it fills the combo because it has no items yet.
                UpdateValues(false);
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    // Skipped in the designer, so the box is not turned red and no message box
                    // appears at design time.
                    ControllaValidazione(Value);
                }                
                // With CheckIfIsLocked the value cannot be edited while the model is locked.
                if (CheckIfIsLocked && ModelLibrary.Model.GetIstance() != null && ModelLibrary.Model.GetIstance().IsLocked)
                {
                    IsReadOnly = true;
                }
                // ActualWidth is known once the control is loaded, so the first proper split
                // between text box and combo happens here.
                SetWidthControls();
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Errors);
            }
        }
        /// <summary>
        /// Ignored until Loaded and while UpdateValues is running; UserControl_SizeChanged has no
        /// such guard.
        /// </summary>
        private void gridOutput_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_suspendEvents) return;
            SetWidthControls();
        }
        /// <summary>
        /// The text box gets the control's ActualWidth, minus ComboBoxUnitsWidth when the dimension
        /// is not Pure; for example 200 wide with a 60-wide combo leaves 140. A negative result,
        /// such as a width of 0 before layout, leaves the text box width as it was.
        /// </summary>
        private void SetWidthControls()
        {
            try
            {
                double val = ActualWidth;
                DimensionalFigureEnum dfEnum = (DimensionalFigureEnum)GetValue(DimensionProperty);
                
                    if (dfEnum != DimensionalFigureEnum.Pure &&
                        dfEnum != DimensionalFigureEnum.Pure &&
                        dfEnum != DimensionalFigureEnum.Pure)
                    {   
                        comboBox1.Width = (double)GetValue(ComboBoxUnitsWidthProperty);
                        val -= (double)GetValue(ComboBoxUnitsWidthProperty);                                     
                    }     
                if (val >= 0)
                {
                    textBox1.Width = val;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Errors); 
            }
        }        

        /// <summary>
        /// Reads dimension and unit set straight from the dependency properties and resolves them
        /// through UnitsManagement into the three cache fields.
        /// </summary>
        private void GetUnitSetCurrent(out UnitSet us, out DimensionalFigure df, out DimensionalFigureEnum dfEnum)
        {
            dfEnum = (DimensionalFigureEnum)GetValue(DimensionProperty);
            df = UnitsManagement.GetDimensionalFigure(dfEnum);
            UnitSetEnum unitSetEnumCurrent = (UnitSetEnum)GetValue(UnitSetProperty);
            us = UnitsManagement.GetUnitSetByUnitSetEnum(unitSetEnumCurrent);
        }
        /// <summary>
        /// Shared guard: true before Loaded and for the duration of UpdateValues, and every event
        /// handler except UserControl_SizeChanged and textBox1_GotFocus returns early while it is
        /// set.
        /// </summary>
        bool _suspendEvents=true;
        /// <summary>
        /// Cached unit set, dimensional figure and dimension used by UpdateValues and
        /// ControllaValidazione; IsValidated and SetValue instead read the unit set and dimension
        /// from the properties each time.
        /// </summary>
        UnitSet us;
        DimensionalFigure df;
        DimensionalFigureEnum dfEnum;
        
        /// <summary>
        /// Redraws the text box and combo from the properties. It returns at once when events are
        /// suspended, which also stops it from running again from inside itself, and it sets the
        /// flag while it works so the TextChanged and SelectionChanged events caused by its own
        /// writes leave _textChanged and UnitSetCurrent alone.
        /// </summary>
        private void UpdateValues(bool updateUnitSet=false)
        {
            try
            {
                if (_suspendEvents) return;
                _suspendEvents = true;
                // The cache is reloaded on first use, when a caller forces it, or while the static
                // UpdateUnitSetToDefault is set.
                if (us == null || updateUnitSet || UpdateUnitSetToDefault)
                {
                    GetUnitSetCurrent(out us, out df, out dfEnum);
                }
                // The special texts DefaultValues.JollyValue, "∞" and "-∞" are kept as shown and
                // "i" or "-i" become the infinity symbols; any other text is rebuilt from Value,
                // so an entry that failed to parse or validate is replaced with the stored value
                // on the next redraw.
                if (!textBox1.Text.Equals(DefaultValues.JollyValue) && textBox1.Text != "i" && textBox1.Text != "∞" && textBox1.Text != "-i" && textBox1.Text != "-∞")
                {
                    int ndecimals = (int)GetValue(CifreDecimaliProperty);
                    float n = (float)GetValue(ValueProperty);
                    // Value is converted from base units into the cached unit set and formatted
                    // with CifreDecimali and the figure's OverallMultiplier.
                    float n2 = us.ConvertFromBase(n, dfEnum);
                    textBox1.Text = UnitsManagement.Format(n2, ndecimals, df.OverallMultiplier);
                }
                else if (textBox1.Text.Equals("i"))
                {
                    textBox1.Text = "∞";
                }
                else if (textBox1.Text.Equals("-i"))
                {
                    textBox1.Text = "-∞";
                }
                // A Pure (dimensionless) quantity has no units to choose, so the combo is
                // collapsed.
                if (dfEnum == DimensionalFigureEnum.Pure || 
                    dfEnum==DimensionalFigureEnum.Pure || 
                    dfEnum == DimensionalFigureEnum.Pure)
                {
                    comboBox1.Visibility = Visibility.Collapsed;
                }
                else
                {
                    comboBox1.Visibility = Visibility.Visible;
                    // Items are built the first time or when a caller or the static flag forces
                    // it; otherwise the existing items and selection are kept.
                    if (comboBox1.Items.Count == 0 || updateUnitSet ||
                        UpdateUnitSetToDefault)
                    {                        
                        // Every unit set except Default is listed, in the enum's value order.
                        // Several sets can share the same symbol for a dimension, so the
                        // SortedList records the symbols already added and only the first set with
                        // each symbol gets an item; the item whose symbol matches the current set
                        // is selected.
                        String[] names = Enum.GetNames(typeof(UnitSetEnum));
                        SortedList<string,UnitSetEnum> ls = new SortedList<string, UnitSetEnum>();
                        comboBox1.Items.Clear();
                        int l = 0;
                        for (int i = 0; i < names.Length; i++)
                        {
                            UnitSetEnum unitsetEnum = CustomConverter.StringToEnum<UnitSetEnum>(names[i]);
                            if (unitsetEnum != UnitSetEnum.Default)
                            {
                                UnitSet unitset = UnitsManagement.GetUnitSetByUnitSetEnum(unitsetEnum);
                                string c = unitset.GetSymbol(df);
                                ComboBoxItem item = new ComboBoxItem() { Tag = unitsetEnum, Content = c };
                                if (!ls.ContainsKey(c))
                                {
                                    comboBox1.Items.Add(item);
                                    ls.Add(c, unitsetEnum);
                                    l = Math.Max(l, c.Length);
                                    if (unitset.GetSymbol(df).Equals(us.GetSymbol(df)))
                                    {
                                        // Setting SelectedItem raises SelectionChanged, which
                                        // returns early because _suspendEvents is set, so the
                                        // redraw does not start again from there.
                                        comboBox1.SelectedItem = item;
                                    }
                                }
                                unitset = null;
                                item = null;
                            }
                        }
                        // The width follows the longest symbol at 6.5 per character with a floor
                        // of 60: a 12-character symbol gives 78, a 4-character one gives 60.
                        comboBox1.Width = Math.Max(l * 6.5, 60);
                    }
                }
                // The flag is cleared on success and in the catch block, so a failed redraw does
                // not leave the control ignoring all later events.
                _suspendEvents = false;
            }
            catch (Exception ex)
            {
                _suspendEvents = false;
                Logger.Log(ex, DebugLevel.Errors);
            }
        }
        /// <summary>
        /// Checks a value in base units against the current Validation rule; the state is reset
        /// first, so a pass clears any earlier error. MinValue and MaxValue are compared in base
        /// units and converted with the cached unit set only to build the message.
        /// </summary>
        private void ControllaValidazione(float val)
        {
            try
            {
                _ValidationError = "";
                _isValidated = true;
                ValidationTypeEnum validation = (ValidationTypeEnum)GetValue(ValidationProperty);
                if (validation != ValidationTypeEnum.None)
                {
                    if (us == null)
                    {
                        GetUnitSetCurrent(out us, out df, out dfEnum);
                    }
                    float min = (float)GetValue(MinValueProperty);
                    float max = (float)GetValue(MaxValueProperty);
                    if (validation == ValidationTypeEnum.OpenInterval ||
                     validation == ValidationTypeEnum.Interval ||
                     validation == ValidationTypeEnum.IntervalLOpen ||
                     validation == ValidationTypeEnum.IntervalROpen)
                    {
                        // For the interval rules the bounds are swapped when given in reverse, so
                        // MinValue 10 with MaxValue 2 acts as the range 2 to 10; the single-bound
                        // rules use MinValue as it is.
                        if (min > max)
                        {
                            float swap = max;
                            max = min;
                            min = swap;
                        }
                    }
                    float n1 = us.ConvertFromBase(min, dfEnum); ;
                    float n2 = us.ConvertFromBase(max, dfEnum); ;
                    string unitSetSymbol = " " + us.GetSymbol(df);
                    switch (validation)
                    {
                        case ValidationTypeEnum.Positive:
                            if (val <= 0)
                            {
                                VisualizzaAlertValidazione("value has to be positive");
                            }
                            break;
                        case ValidationTypeEnum.Negative:
                            if (val >= 0)
                            {
                                VisualizzaAlertValidazione("value has to be negative");
                            }
                            break;
                        case ValidationTypeEnum.PositiveOrZero:
                            if (val < 0)
                            {
                                VisualizzaAlertValidazione("value has to be not negative");
                            }
                            break;
                        case ValidationTypeEnum.NegativeOrZero:
                            if (val > 0)
                            {
                                VisualizzaAlertValidazione("value has to be not positive");
                            }
                            break;
                        // Closed range: with bounds 0 and 1, both 0 and 1 pass and 1.0001 fails;
                        // OpenInterval below rejects 0 and 1 as well, and the one-side-open cases
                        // reject only the named end.
                        case ValidationTypeEnum.Interval:
                            if (val < min || val > max)
                            {
                                VisualizzaAlertValidazione("value has to be beetwen " + n1.ToString() + unitSetSymbol + " and " + n2.ToString() + unitSetSymbol);
                            }
                            break;
                        case ValidationTypeEnum.OpenInterval:
                            if (val <= min || val >= max)
                            {
                                VisualizzaAlertValidazione("value has to be beetwen " + n1.ToString() + unitSetSymbol + " and " + n2.ToString() + unitSetSymbol +
                                    ", excluded " + n1.ToString() + unitSetSymbol + " and " + n2.ToString() + unitSetSymbol);
                            }
                            break;
                        case ValidationTypeEnum.IntervalROpen:
                            if (val < min || val >= max)
                            {
                                VisualizzaAlertValidazione("value has to be beetwen " + n1.ToString() + unitSetSymbol + " and " + n2.ToString() + unitSetSymbol +
                                    ", excluded " + n2.ToString() + unitSetSymbol);
                            }
                            break;
                        case ValidationTypeEnum.IntervalLOpen:
                            if (val <= min || val > max)
                            {
                                VisualizzaAlertValidazione("value has to be beetwen " + n1.ToString() + unitSetSymbol + " and " + n2.ToString() + unitSetSymbol +
                                    ", excluded " + n1.ToString() + unitSetSymbol);
                            }
                            break;
                        case ValidationTypeEnum.LargerThanMinVal:
                            if (val <= min)
                            {
                                VisualizzaAlertValidazione("value has to be larger than " + n1.ToString() + unitSetSymbol);
                            }
                            break;
                        case ValidationTypeEnum.LessThanMinVal:
                            if (val >= min)
                            {
                                VisualizzaAlertValidazione("value has to be less than " + n1.ToString() + unitSetSymbol);
                            }
                            break;
                        case ValidationTypeEnum.LargerOrEqualThanMinVal:
                            if (val < min)
                            {
                                VisualizzaAlertValidazione("value has to be larger or equal than " + n1.ToString() + unitSetSymbol);
                            }
                            break;
                        case ValidationTypeEnum.LessOrEqualThanMinVal:
                            if (val > min)
                            {
                                VisualizzaAlertValidazione("value has to be less or equal than " + n1.ToString() + unitSetSymbol);
                            }
                            break;
                        // The integer rules format the float with the current culture and require
                        // int.TryParse to accept the whole text: 3 becomes "3" and passes, 2.5
                        // becomes "2.5" and fails, and a value large enough to print in exponent
                        // form also fails.
                        case ValidationTypeEnum.IntegerPositive:
                            {
                                int itemp = -1;
                                if (!int.TryParse(val.ToString(), out itemp) || itemp <= 0)
                                {
                                    VisualizzaAlertValidazione("value has to be positive integer");
                                }
                            }
                            break;
                        case ValidationTypeEnum.IntegerPositiveOrZero:
                            {
                                int itemp = -1;
                                if (!int.TryParse(val.ToString(), out itemp) || itemp < 0)
                                {
                                    VisualizzaAlertValidazione("value has to be not negative integer");
                                }
                            }
                            break;
                        case ValidationTypeEnum.IntegerNegative:
                            {
                                int itemp = -1;
                                if (!int.TryParse(val.ToString(), out itemp) || itemp >= 0)
                                {
                                    VisualizzaAlertValidazione("value has to be negative integer");
                                }
                            }
                            break;
                        case ValidationTypeEnum.IntegerNegativeOrZero:
                            {
                                int itemp = -1;
                                if (!int.TryParse(val.ToString(), out itemp) || itemp > 0)
                                {
                                    VisualizzaAlertValidazione("value has to be not positive integer");
                                }
                            }
                            break;
                        case ValidationTypeEnum.Integer:
                            {
                                int itemp = -1;
                                if (int.TryParse(val.ToString(), out itemp))
                                {
                                    //OK
                                }
                                else
                                {
                                    VisualizzaAlertValidazione("value has to be integer");
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Only a pass restores the white background; a failure keeps the red set by
                // VisualizzaAlertValidazione.
                if (_isValidated)
                {
                    textBox1.Background = Brushes.White;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Errors);
            }
        }
        private void SetVisibilityComboUnits(bool val)
        {
            if (val)
            {
                comboBox1.Visibility = Visibility.Visible;
                return;
            }
            comboBox1.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Hides UserControl.Content and reads or writes the raw text box text, so no parsing or
        /// validation happens here. Once loaded, a write marks the text as changed, so the next
        /// Enter key or focus loss commits it as if it had been typed.
        /// </summary>
        public new string Content
        {
            get
            {
                return textBox1.Text;
            }
            set
            {
                textBox1.Text = value;
            }
        }
        #region Yopropriete

        /// <summary>
        /// The setter revalidates the current Value under the new rule and then redraws; the text
        /// box colour shows the result, but no event is raised.
        /// </summary>
        [Description("Specifica il tipo di validazione")]
        [Category("Special Properties")]
        public ValidationTypeEnum Validation
        {
            get
            {
                try
                {
                    return (ValidationTypeEnum)GetValue(ValidationProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return ValidationTypeEnum.None;
                }
            }
            set
            {
                try
                {
                    SetValue(ValidationProperty, value);
                    ControllaValidazione((float)GetValue(ValueProperty));
                    UpdateValues();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }
        /// <summary>
        /// The setter forces UpdateValues to reload the cache and rebuild the combo, so the same
        /// base-unit Value is redrawn in the new units; UnitSetChanged is raised only for a pick
        /// made in the combo.
        /// </summary>
        [Description("Specifica l'UnitSetEnum corrente")]
        [Category("Special Properties")]
        public UnitSetEnum UnitSetCurrent
        {
            get
            {
                try
                {
                    return (UnitSetEnum)GetValue(UnitSetProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return UnitSetEnum.Default;
                }
            }
            set
            {
                try
                {
                    SetValue(UnitSetProperty, value);
                    UpdateValues(true);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }

        /// <summary>
        /// Like UnitSetCurrent, a change reloads the cache and rebuilds the combo, because the list
        /// of symbols depends on the dimension.
        /// </summary>
        [Description("Specifica la dimensione")]
        [Category("Special Properties")]
        public DimensionalFigureEnum Dimension
        {
            get
            {
                try
                {
                    return (DimensionalFigureEnum)GetValue(DimensionProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return DimensionalFigureEnum.Pure;
                }
            }
            set
            {
                try
                {
                    SetValue(DimensionProperty, value);
                    UpdateValues(true);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }

        /// <summary>
        /// The setter validates first and stores only a valid value; an invalid one leaves the old
        /// Value in place and the box red. Storing also runs ValuePropertyChanged, and neither path
        /// raises ValueChanged.
        /// </summary>
        [Description("Valore corrente espresso nelle unità base")]
        [Category("Special Properties")]
        public float Value
        {
            get
            {
                try
                {
                    return (float)GetValue(ValueProperty);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                    return 0;
                }
            }
            set
            {
                try
                {
                    ControllaValidazione(value);
                    if (_isValidated)
                    {
                        SetValue(ValueProperty, value);
                        UpdateValues();
                        SetWidthControls();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, DebugLevel.Errors);
                }
            }
        }
        #endregion
        #endregion

        #region private void

        private void image1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Ignored while UpdateValues is selecting an item and before Loaded. The value stays in
        /// base units, so picking another unit set does not change it: the text is redrawn in the
        /// new units with a forced cache reload, and then UnitSetChanged is raised.
        /// </summary>
        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_suspendEvents) return;
                if (comboBox1.SelectedItem == null) return;
                // Tag holds the UnitSetEnum that UpdateValues stored when it built the item.
                UnitSetEnum unitsetEnum=(UnitSetEnum)((ComboBoxItem)comboBox1.SelectedItem).Tag;
                this.SetValue(UnitSetProperty, unitsetEnum);
                // A value that failed before is checked again, so a stale red box can be cleared
                // after the unit change.
                if (!_isValidated)
                {
                    ControllaValidazione((float)GetValue(ValueProperty));
                }
                UpdateValues(true);
                SetWidthControls();
                UnitSetChangedEvent(unitsetEnum);

            }
            catch(Exception ex)
            {
                Logger.Log(ex, DebugLevel.Errors);
            }
        }
        #endregion
        #region TextBoxHandler

        /// <summary>
        /// Focus leaving the text box commits the typed text; UserControl_LostKeyboardFocus can
        /// then call SetValue again, which does nothing because _textChanged has been cleared.
        /// </summary>
        private void textBox1_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            SetValue();
        }
        private void SetValue()
        {
            try
            {
                // Only text the user changed since the last commit is parsed, so moving focus
                // without editing never rewrites Value.
                if (_textChanged == true)
                {
                    _textChanged = false;
                    float n = 0;
                    string testo = textBox1.Text;
                    // "%" and "‰" are dropped without scaling and a comma becomes a decimal point,
                    // so "12,5%" is read as 12.5.
                    testo = testo.Replace("%", "");
                    testo = testo.Replace("‰", "");
                    testo = testo.Replace(',', '.');
                    bool done = false;
                    bool dobase = false;
                    // "i" and "-i" stand for infinities; they are taken as already in base units,
                    // so the rounding and unit conversion below are skipped.
                    if (testo == "i")
                    {
                        n = float.PositiveInfinity;
                        done = true;
                        dobase = true;
                    }
                    else if (testo == "-i")
                    {
                        n = float.NegativeInfinity;
                        done = true;
                        dobase = true;
                    }
                    else if (float.TryParse(testo, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out n))
                    {
                        done = true;
                    }
                    else if (DoOperation(testo, out n))
                    {
                        done = true;
                    }

                    // Rounds to Precision significant digits. With Precision 3, 12345 gives scale
                    // 10^(4+1-3) = 100 and 123.45 rounds to 123, so 12300; 0.012345 gives scale
                    // 10^(-2+1-3) = 0.0001 and becomes 0.0123. Zero is skipped because its
                    // logarithm is negative infinity, and Math.Round's default rounds halves to
                    // even, so 12.5 on the scaled value becomes 12.
                    if (done && !dobase && Precision > 0 && n != 0)
                    {
                        // the typed number keeps Precision significant digits
                        double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(n))) + 1 - Precision);
                        n = (float)(Math.Round(n / scale) * scale);
                    }
                    if (done)
                    {
                        UnitSet unitSetCurrent = UnitsManagement.GetUnitSetByUnitSetEnum((UnitSetEnum)GetValue(UnitSetProperty));
                        DimensionalFigureEnum dfEnum = (DimensionalFigureEnum)GetValue(DimensionProperty);
                        // Conversion runs after rounding, so the significant digits apply to the
                        // number as typed in display units, not to the base value.
                        if (!dobase) n=unitSetCurrent.ConvertToBase(n, dfEnum);
                        ControllaValidazione(n);
                        // Only a valid entry is stored and redrawn in the normal format; an
                        // invalid one keeps Value unchanged and leaves the typed text in a red
                        // box. ValidationChanged is raised in both cases.
                        if (_isValidated)
                        {
                            SetValue(ValueProperty, n);
                            UpdateValues();
                            SetWidthControls();
                            ValueChangedEvent(n);
                        }
                        ValidationChangedEvent(_isValidated);
                    }
                    else
                    {
                        // An entry that is neither a number, "i"/"-i" nor an evaluable expression
                        // reports an error through CustomConverter and marks the control invalid
                        // without raising ValidationChanged.
                        CustomConverter.MessageErrorInsertValueNumber();
                        VisualizzaAlertValidazione("value is not a numeric value");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Errors);
            }
        }
        /// <summary>
        /// Any exception from parsing or evaluating the expression, or from converting its result,
        /// gives false with Val left at 0; a boolean result converts to 1 or 0, so "2&gt;1" yields
        /// 1.
        /// </summary>
        bool DoOperation(string S, out float Val)
        {
            Val = 0;
            NCalc.Expression oNCalcExpression = new NCalc.Expression(S);
                try
                {
                    Val = Convert.ToSingle(oNCalcExpression.Evaluate());
                    return true;
                }
                catch
                {
                    return false;
                }
            
        }
        /// <summary>
        /// Enter commits the typed text without moving focus.
        /// </summary>
        private void textBox1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (_suspendEvents) return;
            if (e.Key == Key.Return)
            {
                SetValue();
            }
        }

        /// <summary>
        /// Only edits made after Loaded and outside UpdateValues mark the text as changed.
        /// </summary>
        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _textChanged = true;
        }
        /// <summary>
        /// Not guarded by _suspendEvents, so it also lays out the text box and combo before Loaded
        /// and during redraws.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetWidthControls();
        }
        /// <summary>
        /// Commits when keyboard focus leaves the control as a whole, which also covers focus
        /// moving out of the combo after an edit.
        /// </summary>
        private void UserControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_suspendEvents) return;
            SetValue();
        }
        /// <summary>
        /// Reports the control's Name, not its text, to GotFocusChanged subscribers.
        /// </summary>
        private void textBox1_GotFocus(object sender, RoutedEventArgs e)
        {
            GotFocusChangedEvent(this.Name);
        }
        #endregion
    }
}
