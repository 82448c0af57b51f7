using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace IDEcontrols.Load
{
    /// <summary>
    /// Binding converter that gives the opposite of a bool, used in XAML as a markup extension
    /// ({local:BoolToOppositeBoolConverter}): an "is editable" flag becomes IsReadOnly. A value
    /// that is not a bool is passed on unchanged.
    /// </summary>
    public class BoolToOppositeBoolConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
                return !b;
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
