// Stand-in for the VIBlend WPF editors (assembly VIBlend.WPF.Editors), which no registry serves:
// NumberEditor is a TextBox holding a decimal Value kept within Minimum..Maximum and shown with
// DecimalPlaces decimals; SpinEditor steps it with the Up/Down keys. Only the members the project uses.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VIBlend.WPF.Controls
{
    public class NumberEditor : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(NumberEditor),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumberEditor)d).ShowValue(), CoerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(decimal), typeof(NumberEditor),
            new PropertyMetadata(decimal.MinValue, (d, e) => d.CoerceValue(ValueProperty)));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(decimal), typeof(NumberEditor),
            new PropertyMetadata(decimal.MaxValue, (d, e) => d.CoerceValue(ValueProperty)));
        public static readonly DependencyProperty DecimalPlacesProperty = DependencyProperty.Register("DecimalPlaces", typeof(int), typeof(NumberEditor),
            new PropertyMetadata(2, (d, e) => ((NumberEditor)d).ShowValue()));

        public decimal Value { get { return (decimal)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public decimal Minimum { get { return (decimal)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public decimal Maximum { get { return (decimal)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public int DecimalPlaces { get { return (int)GetValue(DecimalPlacesProperty); } set { SetValue(DecimalPlacesProperty, value); } }

        public NumberEditor()
        {
            ShowValue();
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var c = (NumberEditor)d;
            return Math.Max(c.Minimum, Math.Min(c.Maximum, (decimal)value));
        }

        private void ShowValue()
        {
            Text = Value.ToString("F" + Math.Max(0, DecimalPlaces), CultureInfo.CurrentCulture);
        }

        protected void ReadText()
        {
            decimal v;
            if (decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out v)) Value = Math.Round(v, Math.Max(0, DecimalPlaces));
            ShowValue();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter) ReadText();
            base.OnKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            ReadText();
            base.OnLostKeyboardFocus(e);
        }
    }

    public class SpinEditor : NumberEditor
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                decimal step = (decimal)Math.Pow(10, -Math.Max(0, DecimalPlaces));
                Value += e.Key == Key.Up ? step : -step;
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }

    /// <summary>Arguments of an editor's value change (only the type is named by the project).</summary>
    public class ValueChangedEditorEventArgs : RoutedEventArgs
    {
    }
}
