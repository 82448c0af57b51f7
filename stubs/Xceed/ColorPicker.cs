// Stand-in for Xceed.Wpf.Toolkit.ColorPicker (Extended WPF Toolkit), which no registry serves:
// a ComboBox of the named WPF colours whose choice sets SelectedColor and raises
// SelectedColorChanged. Only the members the project uses.
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));
        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        public Color SelectedColor { get { return (Color)GetValue(SelectedColorProperty); } set { SetValue(SelectedColorProperty, value); } }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        public ColorPicker()
        {
            foreach (var p in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
                Items.Add(new ComboBoxItem { Content = p.Name, Tag = (Color)p.GetValue(null), Background = new SolidColorBrush((Color)p.GetValue(null)) });
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var item = SelectedItem as ComboBoxItem;
            if (item != null) SelectedColor = (Color)item.Tag;
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ColorPicker)d;
            var color = (Color)e.NewValue;
            c.SelectedItem = c.Items.OfType<ComboBoxItem>().FirstOrDefault(i => (Color)i.Tag == color);
            c.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, color, SelectedColorChangedEvent));
        }
    }
}
