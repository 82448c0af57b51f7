/*
 * Wraps the inner input VIPercInputControl in a user control and exposes its settings under its
 * own names. Decimal places, minimum and maximum are kept in dependency properties. Their CLR
 * setters also copy each value to the inner control, while their getters read the stored value.
 * The string and decimal accessors store nothing and go straight to the inner control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using VIBlend.WPF.Controls;


namespace CommonIDEControls.CustomStandard
{
    /// <summary>
    /// Interaction logic for PercentInputControl.xaml
    /// </summary>
    public partial class PercentInputControl : UserControl
    {
        #region propierty
        public static readonly DependencyProperty PosizioniDec = DependencyProperty.Register("PosizioniDec", typeof(int), typeof(PercentInputControl), new FrameworkPropertyMetadata(0));
        [Description("Specifica la precisione dopo la virgola. Se = 0 il numero deve essere intero")]
        [Category("Common Properties")]
        public Int32 PosizioniDecimali
        {
            get { return (Int32)GetValue(PosizioniDec); }
            // Only this setter copies the value across, so a change made through SetValue on
            // PosizioniDec alone leaves the inner control's decimal places as they were.
            set { SetValue(PosizioniDec, value);  VIPercInputControl.DecimalPlaces = value; }
        }
        /// <summary>
        /// Backs ValorePercentualeMassimo further down, not the minimum property that follows it;
        /// its default is 9999999.
        /// </summary>
        public static readonly DependencyProperty MaxValore = DependencyProperty.Register("MaxValore", typeof(int), typeof(PercentInputControl), new FrameworkPropertyMetadata(9999999));
        [Description("Specifica il valore minimo permesso della percentuale.")]
        [Category("Common Properties")]
        public int ValorePercentualeMinimo
        {
            get { return (int)GetValue(MinValore); }
            set { SetValue(MinValore, value); VIPercInputControl.Minimum = value; }
        }
        public static readonly DependencyProperty MinValore = DependencyProperty.Register("MinValore", typeof(int), typeof(PercentInputControl), new FrameworkPropertyMetadata(0));
        [Description("Specifica il valore massimo permesso della percentuale.")]
        [Category("Common Properties")]
        public int ValorePercentualeMassimo
        {
            get { return (int)GetValue(MaxValore); }
            set { SetValue(MaxValore, value); VIPercInputControl.Maximum = value; }
        }
        #endregion
        #region accessogetter
        public static readonly DependencyProperty StringValue;
        [Description("Restituisce il valore come stringa della percentuale")]
        [Category("Common Properties")]
        public string ValoreComeStringa
        {
            get
            {
                // An empty inner text yields "0", so callers never get an empty string; any other
                // text is returned as the inner control holds it, unparsed.
                if (VIPercInputControl.Text.Length > 0)
                {
                    return VIPercInputControl.Text.ToString();
                }
                else return "0";
            }
        }
        public static DependencyProperty DecimalValue;
        [Description("Specifica il valore numerico di tipo decimal")]
        [Category("Common Properties")]
        public decimal ValoreComeDecimal
        {
            get { return VIPercInputControl.Value; }
            set { VIPercInputControl.Value = value; }
        }
        #endregion
        /// <summary>
        /// InitializeComponent creates VIPercInputControl, which every property above reads or
        /// writes, so it must run before any of them.
        /// </summary>
        public PercentInputControl()
        {
            InitializeComponent();
        }
         

    }
}
