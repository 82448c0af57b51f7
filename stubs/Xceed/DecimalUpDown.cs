// Stand-in for Xceed.Wpf.Toolkit.DecimalUpDown (Extended WPF Toolkit), which no registry serves:
// a TextBox that holds a decimal Value kept within Minimum..Maximum, shows it with FormatString,
// steps it by Increment with the Up/Down keys and raises ValueChanged. Only the members the
// project uses.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class DecimalUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal?), typeof(DecimalUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(decimal?), typeof(DecimalUpDown),
            new PropertyMetadata(decimal.MinValue, OnLimitChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(decimal?), typeof(DecimalUpDown),
            new PropertyMetadata(decimal.MaxValue, OnLimitChanged));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(decimal?), typeof(DecimalUpDown),
            new PropertyMetadata((decimal?)1m));
        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register("FormatString", typeof(string), typeof(DecimalUpDown),
            new PropertyMetadata(string.Empty, (d, e) => ((DecimalUpDown)d).ShowValue()));
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(DecimalUpDown));

        public decimal? Value { get { return (decimal?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public decimal? Minimum { get { return (decimal?)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public decimal? Maximum { get { return (decimal?)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public decimal? Increment { get { return (decimal?)GetValue(IncrementProperty); } set { SetValue(IncrementProperty, value); } }
        public string FormatString { get { return (string)GetValue(FormatStringProperty); } set { SetValue(FormatStringProperty, value); } }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var c = (DecimalUpDown)d;
            var v = (decimal?)value;
            if (v == null) return null;
            if (c.Minimum != null && v < c.Minimum) v = c.Minimum;
            if (c.Maximum != null && v > c.Maximum) v = c.Maximum;
            return v;
        }

        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (DecimalUpDown)d;
            c.ShowValue();
            c.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        private void ShowValue()
        {
            Text = Value == null ? string.Empty : Value.Value.ToString(FormatString, CultureInfo.CurrentCulture);
        }

        private void ReadText()
        {
            decimal v;
            if (string.IsNullOrWhiteSpace(Text)) Value = null;
            else if (decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out v)) Value = v;
            else ShowValue();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                decimal step = Increment ?? 1m;
                Value = (Value ?? 0m) + (e.Key == Key.Up ? step : -step);
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Enter) ReadText();
            base.OnKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            ReadText();
            base.OnLostKeyboardFocus(e);
        }
    }
}
