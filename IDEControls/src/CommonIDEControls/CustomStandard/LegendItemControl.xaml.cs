/*
 * One legend row: a border holding an optional color swatch and a label. It can be extended with a
 * refresh button, a color-mode combo box and two unit-aware editors for a minimum and a maximum.
 * Appearance lives in dependency properties whose CLR setters each call Update, which copies all
 * of them onto the named visual elements. The simpler constructors collapse the extras through
 * init, while the full constructor picks one of three layouts. Button, combo box and editor
 * actions surface as RefreshEvent, ColorModeEvent and ExtremeValuesEvent, with _suspendEvents
 * silencing the last two while the constructor fills the controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace CommonIDEControls.CustomStandard
{
    public partial class LegendItemControl : UserControl
    {
        #region Events

        /// <summary>
        /// Carries both current editor values, minimum first, whichever editor changed.
        /// </summary>
        public delegate void ExtremeValuesEventHandler(object sender, float minValue, float maxValue);
        public event ExtremeValuesEventHandler ExtremeValuesEvent;

        public delegate void ColorModeEventHandler(object sender, ColorModeEnum colorMode);
        public event ColorModeEventHandler ColorModeEvent;

        public delegate void RefreshEventHandler(object sender, System.EventArgs e);
        public event RefreshEventHandler RefreshEvent;

        #endregion

        #region PROPRIETA'

        #region ShowItemColor

        /// <summary>
        /// Ottiene o imposta se visualizzare il colore dell'item
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta un booleano che indica se è visibile l'ItemColor"),
        System.ComponentModel.Category("Special Properties")]
        public bool ShowItemColor
        {
            get { return (bool)this.GetValue(_ShowItemColor); }
            // Only these CLR setters call Update. A value set through SetValue, a binding or a
            // style changes the property but reaches the visuals only at the next Update; the same
            // holds for every property below.
            set { this.SetValue(_ShowItemColor, value); Update(); }
        }

        /// <summary>
        /// The DependencyProperty for the ShowItemColor property.
        /// </summary>
        public static readonly DependencyProperty _ShowItemColor =
            DependencyProperty.Register("ShowItemColor", typeof(Boolean), typeof(LegendItemControl), new FrameworkPropertyMetadata(false));

        #endregion

        #region myItemColor

        /// <summary>
        /// Ottiene o imposta l'ItemColor
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta l'ItemColor"),
        System.ComponentModel.Category("Special Properties")]
        public Brush myItemColor
        {
            get { return (Brush)this.GetValue(_myItemColor); }
            set { this.SetValue(_myItemColor, value); Update(); }
        }

        /// <summary>
        /// The DependencyProperty for the myItemColor property.
        /// </summary>
        public static readonly DependencyProperty _myItemColor =
            DependencyProperty.Register("myItemColor", typeof(Brush), typeof(LegendItemControl), new FrameworkPropertyMetadata(Brushes.Transparent));

        #endregion

        #region myForeground

        /// <summary>
        /// Ottiene o imposta il Foreground
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il Foreground"),
        System.ComponentModel.Category("Special Properties")]
        public Brush myForeground
        {
            get { return (Brush)this.GetValue(_myForeground); }
            set { this.SetValue(_myForeground, value); Update(); }
        }

        /// <summary>
        /// The DependencyProperty for the myForeground property.
        /// </summary>
        public static readonly DependencyProperty _myForeground =
            DependencyProperty.Register("myForeground", typeof(Brush), typeof(LegendItemControl), new FrameworkPropertyMetadata(Brushes.Black));

        #endregion

        #region myBorderBrush

        /// <summary>
        /// Ottiene o imposta il BorderBrush
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il BorderBrush"),
        System.ComponentModel.Category("Special Properties")]
        public Brush myBorderBrush
        {
            get { return (Brush)this.GetValue(_myBorderBrush); }
            set { this.SetValue(_myBorderBrush, value); Update(); }
        }

        /// <summary>
        /// The DependencyProperty for the myBorderBrush property.
        /// </summary>
        public static readonly DependencyProperty _myBorderBrush =
            DependencyProperty.Register("myBorderBrush", typeof(Brush), typeof(LegendItemControl), new FrameworkPropertyMetadata(Brushes.Black));

        #endregion

        #region myBackground

        /// <summary>
        /// Ottiene o imposta il Background
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il Background"),
        System.ComponentModel.Category("Special Properties")]
        public Brush myBackground
        {
            get { return (Brush)this.GetValue(_myBackground); }
            set { this.SetValue(_myBackground, value); Update(); }
        }

        /// <summary>
        /// The DependencyProperty for the myBackground property.
        /// </summary>
        public static readonly DependencyProperty _myBackground =
            DependencyProperty.Register("myBackground", typeof(Brush), typeof(LegendItemControl), new FrameworkPropertyMetadata(Brushes.LightGray));

        #endregion

        #region myFontWeight

        /// <summary>
        /// Ottiene o imposta il FontWeight
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il FontWeight"),
        System.ComponentModel.Category("Special Properties")]
        public FontWeight myFontWeight
        {
            get { return (FontWeight)this.GetValue(_myFontWeight); }
            set { this.SetValue(_myFontWeight, value); Update(); }
        }

        /// <summary>
        /// The DependencyProperty for the myFontWeight property.
        /// </summary>
        public static readonly DependencyProperty _myFontWeight =
            DependencyProperty.Register("myFontWeight", typeof(FontWeight), typeof(LegendItemControl), new FrameworkPropertyMetadata(FontWeights.Bold));

        #endregion

        #region myBorderThickness

        /// <summary>
        /// Ottiene o imposta il BorderThickness
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il BorderThickness"),
        System.ComponentModel.Category("Special Properties")]
        public int myBorderThickness
        {
            // Update applies this integer as a uniform border thickness on all four sides.
            get { return (int)this.GetValue(_myBorderThickness); }
            set { this.SetValue(_myBorderThickness, value); Update(); }
        }

        /// <summary>
        /// The DependencyProperty for the myBorderThickness property.
        /// </summary>
        public static readonly DependencyProperty _myBorderThickness =
            DependencyProperty.Register("myBorderThickness", typeof(int), typeof(LegendItemControl), new FrameworkPropertyMetadata(1));

        #endregion

        #region myContent

        /// <summary>
        /// Ottiene o imposta il Content
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il Content"),
        System.ComponentModel.Category("Special Properties")]
        public string myContent
        {
            get { return (string)this.GetValue(_myContent); }
            set { this.SetValue(_myContent, value); Update(); }
        }

        /// <summary>
        /// The DependencyProperty for the myContent property.
        /// </summary>
        public static readonly DependencyProperty _myContent =
            DependencyProperty.Register("myContent", typeof(string), typeof(LegendItemControl), new FrameworkPropertyMetadata("Label"));

        #endregion

        #endregion


        /// <summary>
        /// Uniform inset, on all four sides, that Update applies around the color swatch.
        /// </summary>
        private double _marginColor = 3;
        /// <summary>
        /// Text-only row: the swatch is hidden and the optional controls are collapsed by init.
        /// </summary>
        public LegendItemControl(string content)
        {
            InitializeComponent();
            myContent = content;
            this.ShowItemColor = false;
            init();
            Update();
        }

        /// <summary>
        /// Row with a visible swatch filled by ItemColor.
        /// </summary>
        public LegendItemControl(string content, Brush ItemColor)
        {
            InitializeComponent();
            myContent = content;
            this.ShowItemColor = true;
            myItemColor = ItemColor;
            init();
            Update();
        }

        /// <summary>
        /// Compact single-line layout: height 27, every optional control collapsed and rows 2 to 4
        /// given zero height.
        /// </summary>
        private void init()
        {
            this.Height = 27;
            ButtonRefresh.Visibility = Visibility.Collapsed;
            ComboBoxMode.Visibility = Visibility.Collapsed;
            LabelMaxValue.Visibility = Visibility.Collapsed;
            LabelMinValue.Visibility = Visibility.Collapsed;
            UnitsControlMaxValue.Visibility = Visibility.Collapsed;
            UnitsControlMinValue.Visibility = Visibility.Collapsed;
            Row2.Height = new GridLength(0);
            Row3.Height = new GridLength(0);
            Row4.Height = new GridLength(0);
        }

        /// <summary>
        /// Same as the swatch constructor, but the label uses the font weight chosen by the caller.
        /// </summary>
        public LegendItemControl(string content, FontWeight fontWeight, Brush ItemColor)
        {
            InitializeComponent();
            myContent = content;
            this.myFontWeight = fontWeight;
            ShowItemColor = true;
            myItemColor = ItemColor;
            init();
            Update();
        }

        /// <summary>
        /// Header-style row. Without ShowRefreshButton it gets the same 27-high layout as init.
        /// With it, the row is 120 high when both minValue and maxValue are given, otherwise 55
        /// with the editors hidden. DimensionalFigure sets the unit dimension of both editors.
        /// </summary>
        public LegendItemControl(string content,
            Brush foreground, FontWeight fontWeight, Brush background, int borderThickness, Brush borderBrush,
            bool ShowRefreshButton = false, ColorModeEnum colorModeSelected = ColorModeEnum.ThreeColors,
            float? minValue = null, float? maxValue = null, DimensionalFigureEnum DimensionalFigure = DimensionalFigureEnum.Pure
            )
        {
            InitializeComponent();

            ShowItemColor = false;
            myContent = content; myForeground = foreground;
            myBackground = background;
            myBorderThickness = borderThickness;
            myBorderBrush = borderBrush;
            this.myFontWeight = fontWeight;

            // Filling the combo box, selecting the initial mode and loading the editors can all
            // raise change events. While this flag is set, those handlers return without raising
            // ColorModeEvent or ExtremeValuesEvent.
            _suspendEvents = true;

            if (ButtonRefresh != null)
            {
                if (ShowRefreshButton)
                {
                    this.Height = 120;
                    ButtonRefresh.Visibility = Visibility.Visible;
                    ComboBoxMode.Visibility = Visibility.Visible;
                    AddInComboBoxMode(ColorModeEnum.ThreeColors);
                    AddInComboBoxMode(ColorModeEnum.MultiColors);
                    AddInComboBoxMode(ColorModeEnum.GrayColors);
                    // The enum's integer value is used as an index, so this matches only while
                    // those values equal the item positions added above: ThreeColors 0,
                    // MultiColors 1, GrayColors 2.
                    ComboBoxMode.SelectedIndex = (int)colorModeSelected;
                    // The editors appear only when both bounds are given; a single bound is
                    // handled like none.
                    if (minValue.HasValue && maxValue.HasValue)
                    {
                        LabelMaxValue.Visibility = Visibility.Visible;
                        LabelMinValue.Visibility = Visibility.Visible;
                        UnitsControlMaxValue.Visibility = Visibility.Visible;
                        UnitsControlMinValue.Visibility = Visibility.Visible;
                        UnitsControlMaxValue.Dimension = DimensionalFigure;
                        UnitsControlMinValue.Dimension = DimensionalFigure;
                        UnitsControlMaxValue.ComboBoxUnitsWidth = 80;
                        UnitsControlMinValue.ComboBoxUnitsWidth = 80;
                        UnitsControlMaxValue.Value = maxValue.Value;
                        UnitsControlMinValue.Value = minValue.Value;
                    }
                    else
                    {
                        this.Height = 55;
                        LabelMaxValue.Visibility = Visibility.Collapsed;
                        LabelMinValue.Visibility = Visibility.Collapsed;
                        UnitsControlMaxValue.Visibility = Visibility.Collapsed;
                        UnitsControlMinValue.Visibility = Visibility.Collapsed;
                        Row2.Height = new GridLength(1, GridUnitType.Star);
                        Row3.Height = new GridLength(0);
                        Row4.Height = new GridLength(0);
                    }
                }
                else
                {
                    this.Height = 27;
                    ButtonRefresh.Visibility = Visibility.Collapsed;
                    ComboBoxMode.Visibility = Visibility.Collapsed;
                    LabelMaxValue.Visibility = Visibility.Collapsed;
                    LabelMinValue.Visibility = Visibility.Collapsed;
                    UnitsControlMaxValue.Visibility = Visibility.Collapsed;
                    UnitsControlMinValue.Visibility = Visibility.Collapsed;
                    Row2.Height = new GridLength(0);
                    Row3.Height = new GridLength(0);
                    Row4.Height = new GridLength(0);
                }
            }

            // Cleared only after setup, so later changes made by the user are reported.
            _suspendEvents = false;

            Update();
        }

        private void AddInComboBoxMode(ColorModeEnum colorMode)
        {
            // Tag keeps the enum value, so the selection handler reads it back without parsing the
            // displayed text.
            ComboBoxMode.Items.Add(new ComboBoxItem() { Content = colorMode.ToString(), Tag = colorMode });
        }


        /// <summary>
        /// Pushes every property onto the visuals in one pass, so any single setter refreshes the
        /// whole row. It returns early while the XAML elements are not yet created.
        /// </summary>
        private void Update()
        {
            if (rectangle1 == null) return;
            if (this.ShowItemColor)
            {
                rectangle1.Fill = this.myItemColor;
                rectangle1.Margin = new Thickness(_marginColor);
                rectangle1.Visibility = Visibility.Visible;
            }
            else
            {
                // Collapsed rather than hidden, so the swatch takes no layout space.
                rectangle1.Visibility = Visibility.Collapsed;
            }
            label1.Content = this.myContent;
            label1.Foreground = this.myForeground;
            label1.FontWeight = this.myFontWeight;
            border1.Background = this.myBackground;
            border1.BorderThickness = new Thickness(this.myBorderThickness);
            border1.BorderBrush = this.myBorderBrush;
        }

        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Passes the click's RoutedEventArgs on unchanged, with this row as sender; unlike the
            // other two events, it is not gated by _suspendEvents.
            if (RefreshEvent != null) RefreshEvent(this, e);
        }

        private bool _suspendEvents = false;
        private void ComboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_suspendEvents) return;
            // Reads the enum from the Tag set in AddInComboBoxMode.
            var colMode = (ColorModeEnum)(ComboBoxMode.SelectedItem as ComboBoxItem).Tag;
            if (ColorModeEvent != null) ColorModeEvent(this, colMode);
        }

        /// <summary>
        /// A change in either editor reports both bounds together through the shared raiser below.
        /// </summary>
        private void UnitsControlMaxValue_ValueChanged(Object sender, UnitsControl.ValueChangedEventArgs e)
        {
            ExtremeValuesEvent_RaiseEvent();
        }

        private void UnitsControlMinValue_ValueChanged(Object sender, UnitsControl.ValueChangedEventArgs e)
        {
            ExtremeValuesEvent_RaiseEvent();
        }

        private void ExtremeValuesEvent_RaiseEvent()
        {
            // Suppressed while the constructor assigns the initial editor values.
            if (_suspendEvents) return;

            if (ExtremeValuesEvent != null) ExtremeValuesEvent(this, UnitsControlMinValue.Value, UnitsControlMaxValue.Value);
        }

    }
}
