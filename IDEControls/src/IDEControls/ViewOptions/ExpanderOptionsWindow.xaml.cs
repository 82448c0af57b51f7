/*
 * A WPF options panel inside an expander that shows or hides a set of view-setting editors: check
 * boxes, a color picker, a color-mode combo box, and transparency and scale sliders. Each Show*
 * dependency property runs its change callback into the CLR setter, which stores the value and
 * switches the matching editor between Visible and Collapsed. SetValues copies an
 * ElementViewSettings object into the editors whose flag is true, and GetValues copies those same
 * editors back into one. The handlers at the end turn editor changes into Info*Changed events
 * carrying a bool, a float, a color mode or an XNA color.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IDEcontrols.ViewOptions
{
    /// <summary>
    /// Logica di interazione per ExpanderOptionsWindow.xaml
    /// </summary>
    public partial class ExpanderOptionsWindow : UserControl
    {
        #region Dependency Property

        /// <summary>
        /// Title shown in TextBlockName, defaulting to the literal text "DisplayName". Like every
        /// property in this region, it is registered with the Inherits option and a change callback
        /// that sends the new value through the CLR setter.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName", typeof(String), typeof(ExpanderOptionsWindow),
            new FrameworkPropertyMetadata("DisplayName", FrameworkPropertyMetadataOptions.Inherits,
               new PropertyChangedCallback(DisplayNamePropertyChanged)));

        /// <summary>
        /// WPF never runs a PropertyChangedCallback for a registered default. The defaults here are
        /// false for ShowForces, ShowMoments and ShowScaleFactor and true for the rest. They reach
        /// the UI only when a property is set or its CLR getter is read; until then each editor
        /// keeps the Visibility it has from XAML.
        /// </summary>
        public static readonly DependencyProperty ShowForcesProperty = DependencyProperty.Register("ShowForces", typeof(bool), typeof(ExpanderOptionsWindow),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits,
               new PropertyChangedCallback(ShowForcesPropertyChanged)));

        public static readonly DependencyProperty ShowMomentsProperty = DependencyProperty.Register("ShowMoments", typeof(bool), typeof(ExpanderOptionsWindow),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits,
               new PropertyChangedCallback(ShowMomentsPropertyChanged)));

        public static readonly DependencyProperty ShowVisibileProperty = DependencyProperty.Register("ShowVisibile", typeof(bool), typeof(ExpanderOptionsWindow),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits,
                new PropertyChangedCallback(ShowVisibilePropertyChanged)));

        public static readonly DependencyProperty ShowExtrudedProperty = DependencyProperty.Register("ShowExtruded", typeof(bool), typeof(ExpanderOptionsWindow),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits,
               new PropertyChangedCallback(ShowExtrudedPropertyChanged)));

        public static readonly DependencyProperty ShowShrinkProperty = DependencyProperty.Register("ShowShrink", typeof(bool), typeof(ExpanderOptionsWindow),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits,
               new PropertyChangedCallback(ShowShrinkPropertyChanged)));

        public static readonly DependencyProperty ShowLocalAxesProperty = DependencyProperty.Register("ShowLocalAxes", typeof(bool), typeof(ExpanderOptionsWindow),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits,
               new PropertyChangedCallback(ShowLocalAxesPropertyChanged)));

        public static readonly DependencyProperty ShowColorPickerProperty = DependencyProperty.Register("ShowColorPicker", typeof(bool), typeof(ExpanderOptionsWindow),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits,
               new PropertyChangedCallback(ShowColorPickerPropertyChanged)));

        public static readonly DependencyProperty ShowComboBoxColorProperty = DependencyProperty.Register("ShowComboBoxColor", typeof(bool), typeof(ExpanderOptionsWindow),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits,
               new PropertyChangedCallback(ShowComboBoxColorPropertyChanged)));

        public static readonly DependencyProperty ShowTransparencyProperty = DependencyProperty.Register("ShowTransparency", typeof(bool), typeof(ExpanderOptionsWindow),
         new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits,
            new PropertyChangedCallback(ShowTransparencyPropertyChanged)));

        public static readonly DependencyProperty ShowScaleFactorProperty = DependencyProperty.Register("ShowScaleFactor", typeof(bool), typeof(ExpanderOptionsWindow),
           new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits,
              new PropertyChangedCallback(ShowScaleFactorPropertyChanged)));

        #endregion

        /// <summary>
        /// Passes straight through to the exp1 expander. It is a plain CLR property, not a
        /// dependency property, so it cannot be the target of a binding.
        /// </summary>
        public bool IsExpanded
        {
            get { return exp1.IsExpanded; }
            set { exp1.IsExpanded = value; }
        }
        /// <summary>
        /// Payload for the check-box events. NewValue is a public field holding the box's state at
        /// the moment of the change.
        /// </summary>
        public class ValueBoolChangedEventArgs : EventArgs
        {
            public bool NewValue;

            public ValueBoolChangedEventArgs(bool NewValue)
            {
                this.NewValue = NewValue;
            }
        }
        /// <summary>
        /// Payload for InfoTrasparencyChanged. The slider's double is narrowed to float before it
        /// is stored here.
        /// </summary>
        public class ValueSingleChangedEventArgs : EventArgs
        {
            public float NewValue;

            public ValueSingleChangedEventArgs(float NewValue)
            {
                this.NewValue = NewValue;
            }
        }

        /// <summary>
        /// Payload for InfoViewColorChanged, carrying the color-mode enum computed from the combo
        /// box position.
        /// </summary>
        public class ValueViewColorChangedEventArgs : EventArgs
        {
            public UtilityLibrary.Tipi.ViewColorElementEnum NewValue;

            public ValueViewColorChangedEventArgs(UtilityLibrary.Tipi.ViewColorElementEnum NewValue)
            {
                this.NewValue = NewValue;
            }
        }
        /// <summary>
        /// Payload for InfoColorChanged. NewValue uses the XNA Color type, not the
        /// System.Windows.Media.Color that the picker works with.
        /// </summary>
        public class ValueColorChangedEventArgs : EventArgs
        {
            public Microsoft.Xna.Framework.Color NewValue;

            public ValueColorChangedEventArgs(Microsoft.Xna.Framework.Color NewValue)
            {
                this.NewValue = NewValue;
            }
        }
        /// <summary>
        /// Shared signature for the six bool events below: visible, forces, moments, extruded,
        /// shrink and local axes.
        /// </summary>
        public delegate void ValueBoolChangedEventHandler(object sender, ValueBoolChangedEventArgs e);

        public event ValueBoolChangedEventHandler InfoVisibleChanged;

        /// <summary>
        /// Every raise method follows the same pattern: return when no handler is attached,
        /// otherwise build fresh args and call the subscribers synchronously with this control as
        /// sender. Because it is protected virtual, a subclass can override it to intercept or
        /// suppress the event.
        /// </summary>
        protected virtual void VisibleChangedEvent(bool value)
        {
            if (InfoVisibleChanged != null)
            {
                ValueBoolChangedEventArgs e = new ValueBoolChangedEventArgs(value);

               InfoVisibleChanged(this, e);
                e = null;
            }
        }

        /// <summary>
        /// Float signature, used only by InfoTrasparencyChanged.
        /// </summary>
        public delegate void ValueSingleChangedEventHandler(object sender, ValueSingleChangedEventArgs e);

        public event ValueBoolChangedEventHandler InfoShowForcesChanged;

        protected virtual void ShowForcesChangedEvent(bool value)
        {
            if (InfoShowForcesChanged != null)
            {
                ValueBoolChangedEventArgs e = new ValueBoolChangedEventArgs(value);

                InfoShowForcesChanged(this, e);
                e = null;
            }
        }

        public event ValueBoolChangedEventHandler InfoShowMomentsChanged;
        protected virtual void ShowMomentsChangedEvent(bool value)
        {
            if (InfoShowMomentsChanged != null)
            {
                ValueBoolChangedEventArgs e = new ValueBoolChangedEventArgs(value);

                InfoShowMomentsChanged(this, e);
                e = null;
            }
        }

        public event ValueBoolChangedEventHandler InfoExtrudedChanged;

        protected virtual void ExtrudedChangedEvent(bool value)
        {
           if (InfoExtrudedChanged != null)
           {
               ValueBoolChangedEventArgs e = new ValueBoolChangedEventArgs(value);

               InfoExtrudedChanged(this, e);
                e = null;
           }
        }

        public event ValueBoolChangedEventHandler InfoShrinkChanged;

        protected virtual void ShrinkChangedEvent(bool value)
        {
            if (InfoShrinkChanged != null)
            {
                ValueBoolChangedEventArgs e = new ValueBoolChangedEventArgs(value);

                InfoShrinkChanged(this, e);
                e = null;
            }
        }
        
        /// <summary>
        /// Declared with the float handler type, unlike the bool events around it.
        /// </summary>
        public event ValueSingleChangedEventHandler InfoTrasparencyChanged;

        /// <summary>
        /// Narrows the slider's double with Convert.ToSingle. For example, 0.35 arrives as the
        /// nearest float to 0.35, and any precision beyond float is dropped.
        /// </summary>
        protected virtual void TrasparencyChangedEvent(double value)
        {
            if (InfoTrasparencyChanged != null)
            {
                ValueSingleChangedEventArgs e = new ValueSingleChangedEventArgs(Convert.ToSingle(value));

                InfoTrasparencyChanged(this, e);
                e = null;
            }
        }


        public event ValueBoolChangedEventHandler InfoLocalAxesChanged;

        protected virtual void LocalAxesChangedEvent(bool value)
        {
            if (InfoLocalAxesChanged != null)
            {
                ValueBoolChangedEventArgs e = new ValueBoolChangedEventArgs(value);

                InfoLocalAxesChanged(this, e);
                e = null;
            }
        }
        /// <summary>
        /// Signature for the color-mode event raised from the combo box.
        /// </summary>
        public delegate void ValueViewColorChangedEventHandler(object sender, ValueViewColorChangedEventArgs e);

        public event ValueViewColorChangedEventHandler InfoViewColorChanged;

        protected virtual void ViewColorChangedEvent(UtilityLibrary.Tipi.ViewColorElementEnum value)
        {
            if (InfoViewColorChanged != null)
            {
                ValueViewColorChangedEventArgs e = new ValueViewColorChangedEventArgs(value);

                InfoViewColorChanged(this, e);
                e = null;
            }
        }

        /// <summary>
        /// Signature for the color event raised from the picker after conversion to XNA Color.
        /// </summary>
        public delegate void ValueColorChangedEventHandler(object sender, ValueColorChangedEventArgs e);
        public event ValueColorChangedEventHandler InfoColorChanged;
        protected virtual void ColorChangedEvent(Microsoft.Xna.Framework.Color value)
        {
            if (InfoColorChanged != null)
            {
                ValueColorChangedEventArgs e = new ValueColorChangedEventArgs(value);
                InfoColorChanged(this, e);
                e = null;
            }
        }

        /// <summary>
        /// The setter both stores the dependency value and writes TextBlockName directly, so the
        /// visible title follows every assignment made through this property.
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il titolo del controllo")]
        [System.ComponentModel.Category("Special Properties")]
        public string DisplayName
        {
            get
            {
                return (string)GetValue(DisplayNameProperty);
            }
            set
            {
                SetValue(DisplayNameProperty, value);
                TextBlockName.Text = value;
            }
        }

        /// <summary>
        /// Runs when the value changes by any route, such as XAML or a binding, both of which
        /// bypass the CLR setter. Re-entering the setter calls SetValue with an equal value, which
        /// WPF does not treat as a change, so there is no recursion; the text then reaches
        /// TextBlockName.
        /// </summary>
        private static void DisplayNamePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is ExpanderOptionsWindow)
            {
                ((ExpanderOptionsWindow)o).DisplayName = (string)e.NewValue;
            }
        }

        /// <summary>
        /// The getter has a side effect: each read re-applies the stored flag to
        /// checkBoxShowForces.Visibility. SetValues and GetValues therefore refresh visibility just
        /// by testing the flag.
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il valore che indica se visualizzare il controllo ShowForces")]
        [System.ComponentModel.Category("Special Properties")]
        public bool ShowForces
        {
            get
            {
                bool Value = (bool)GetValue(ShowForcesProperty);
                SetShowForces(Value);

                return Value;
            }
            set
            {
                SetValue(ShowForcesProperty, value);
                SetShowForces(value);
            }
        }

        /// <summary>
        /// true maps to Visible and false to Collapsed, so a hidden box takes no layout space.
        /// </summary>
        private void SetShowForces(bool value)
        {
            if (value == true)
            {
                checkBoxShowForces.Visibility = Visibility.Visible;
            }
            else
            {
                checkBoxShowForces.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same routing as DisplayNamePropertyChanged: the changed value enters the setter, whose
        /// SetValue is a no-op for the equal value, and the visibility update follows.
        /// </summary>
        private static void ShowForcesPropertyChanged(DependencyObject o,
                                    DependencyPropertyChangedEventArgs e)
        {
            if (o is ExpanderOptionsWindow)
            {
                ((ExpanderOptionsWindow)o).ShowForces = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Same pattern as ShowForces, driving checkBoxShowMoments; off by default.
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il valore che indica se visualizzare il controllo ShowMoments")]
        [System.ComponentModel.Category("Special Properties")]
        public bool ShowMoments
        {
            get
            {
                bool Value = (bool)GetValue(ShowMomentsProperty);
                SetShowMoments(Value);

                return Value;
            }
            set
            {
                SetValue(ShowMomentsProperty, value);
                SetShowMoments(value);
            }
        }

        private void SetShowMoments(bool value)
        {
            if (value == true)
            {
                checkBoxShowMoments.Visibility = Visibility.Visible;
            }
            else
            {
                checkBoxShowMoments.Visibility = Visibility.Collapsed;
            }
        }
        private static void ShowMomentsPropertyChanged(DependencyObject o,
                                    DependencyPropertyChangedEventArgs e)
        {
            if (o is ExpanderOptionsWindow)
            {
                ((ExpanderOptionsWindow)o).ShowMoments = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Controls checkBoxVisible, the editor that SetValues and GetValues pair with
        /// ElementViewSettings.IsVisible.
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il valore che indica se visualizzare il controllo Visible")]
        [System.ComponentModel.Category("Special Properties")]
        public bool ShowVisibile
        {
            get
            {
                bool Value = (bool)GetValue(ShowVisibileProperty);
                SetShowVisibile(Value);

                return Value;
            }
            set
            {
                SetValue(ShowVisibileProperty, value);
                SetShowVisibile(value);
            }
        }

        private void SetShowVisibile(bool value)
        {
            if (value == true)
            {
                checkBoxVisible.Visibility = Visibility.Visible;
            }
            else
            {
                checkBoxVisible.Visibility = Visibility.Collapsed;
            }
        }

        private static void ShowVisibilePropertyChanged(DependencyObject o,
                                            DependencyPropertyChangedEventArgs e)
        {
            if (o is ExpanderOptionsWindow)
            {
                ((ExpanderOptionsWindow)o).ShowVisibile = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Controls checkBoxExtruded, paired with ElementViewSettings.IsExtruded.
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il valore che indica se visualizzare il controllo Extruded")]
        [System.ComponentModel.Category("Special Properties")]
        public bool ShowExtruded
        {
            get
            {
                bool Value = (bool)GetValue(ShowExtrudedProperty);
                SetShowExtruded(Value);

                return Value;
            }
            set
            {
                SetValue(ShowExtrudedProperty, value);
                SetShowExtruded(value);
            }
        }

        private void SetShowExtruded(bool value)
        {
            if (value == true)
            {
                checkBoxExtruded.Visibility = Visibility.Visible;
            }
            else
            {
                checkBoxExtruded.Visibility = Visibility.Collapsed;
            }
        }

        private static void ShowExtrudedPropertyChanged(DependencyObject o,
                            DependencyPropertyChangedEventArgs e)
        {
            if (o is ExpanderOptionsWindow)
            {
                ((ExpanderOptionsWindow)o).ShowExtruded = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Controls checkBoxShrink, paired with ElementViewSettings.IsShrink.
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il valore che indica se visualizzare il controllo Shrink")]
        [System.ComponentModel.Category("Special Properties")]
        public bool ShowShrink
        {
            get
            {
                bool Value = (bool)GetValue(ShowShrinkProperty);
                SetShowShrink(Value);

                return Value;
            }
            set
            {
                SetValue(ShowShrinkProperty, value);
                SetShowShrink(value);
            }
        }

        private void SetShowShrink(bool value)
        {
            if (value == true)
            {
                checkBoxShrink.Visibility = Visibility.Visible;
            }
            else
            {
                checkBoxShrink.Visibility = Visibility.Collapsed;
            }
        }

        private static void ShowShrinkPropertyChanged(DependencyObject o,
                            DependencyPropertyChangedEventArgs e)
        {
            if (o is ExpanderOptionsWindow)
            {
                ((ExpanderOptionsWindow)o).ShowShrink = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Controls checkBoxLocalAxes, paired with ElementViewSettings.LocalAxes.
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il valore che indica se visualizzare il controllo LocalAxes")]
        [System.ComponentModel.Category("Special Properties")]
        public bool ShowLocalAxes
        {
            get
            {
                bool Value = (bool)GetValue(ShowLocalAxesProperty);
                SetShowLocalAxes(Value);

                return Value;
            }
            set
            {
                SetValue(ShowLocalAxesProperty, value);
                SetShowLocalAxes(value);
            }
        }

        private void SetShowLocalAxes(bool value)
        {
            if (value == true)
            {
                checkBoxLocalAxes.Visibility = Visibility.Visible;
            }
            else
            {
                checkBoxLocalAxes.Visibility = Visibility.Collapsed;
            }
        }

        private static void ShowLocalAxesPropertyChanged(DependencyObject o,
                        DependencyPropertyChangedEventArgs e)
        {
            if (o is ExpanderOptionsWindow)
            {
                ((ExpanderOptionsWindow)o).ShowLocalAxes = (bool)e.NewValue;
            }
        }
        /// <summary>
        /// Controls ColorPicker1, paired with ElementViewSettings.Color through a conversion
        /// between WPF and XNA colors.
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il valore che indica se visualizzare il controllo ColorPicker")]
        [System.ComponentModel.Category("Special Properties")]
        public bool ShowColorPicker
        {
            get
            {
                bool Value = (bool)GetValue(ShowColorPickerProperty);
                SetShowColorPicker(Value);

                return Value;
            }
            set
            {
                SetValue(ShowColorPickerProperty, value);
                SetShowColorPicker(value);
            }
        }

        private void SetShowColorPicker(bool value)
        {
            if (value == true)
            {
                ColorPicker1.Visibility = Visibility.Visible;
            }
            else
            {
                ColorPicker1.Visibility = Visibility.Collapsed;
            }
        }

        private static void ShowColorPickerPropertyChanged(DependencyObject o,
                                DependencyPropertyChangedEventArgs e)
        {
            if (o is ExpanderOptionsWindow)
            {
                ((ExpanderOptionsWindow)o).ShowColorPicker = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Controls ComboBoxColor. It also gates Init, so while this is false the combo box is
        /// never filled.
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il valore che indica se visualizzare il controllo ComboBoxColor")]
        [System.ComponentModel.Category("Special Properties")]
        public bool ShowComboBoxColor
        {
            get
            {
                bool Value = (bool)GetValue(ShowComboBoxColorProperty);
                SetShowComboBoxColor(Value);

                return Value;
            }
            set
            {
                SetValue(ShowComboBoxColorProperty, value);
                SetShowComboBoxColor(value);
            }
        }

        private void SetShowComboBoxColor(bool value)
        {
            if (value == true)
            {
                ComboBoxColor.Visibility = Visibility.Visible;
            }
            else
            {
                ComboBoxColor.Visibility = Visibility.Collapsed;
            }
        }

        private static void ShowComboBoxColorPropertyChanged(DependencyObject o,
                                          DependencyPropertyChangedEventArgs e)
        {
            if (o is ExpanderOptionsWindow)
            {
                ((ExpanderOptionsWindow)o).ShowComboBoxColor = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Unlike the check-box flags, this one hides two elements, a label and a slider, which
        /// SetTrasparency always switches together.
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il valore che indica se visualizzare il controllo Transparency")]
        [System.ComponentModel.Category("Special Properties")]
        public bool ShowTransparency
        {
            get
            {
                bool Value = (bool)GetValue(ShowTransparencyProperty);
                SetTrasparency(Value);

                return Value;
            }
            set
            {
                SetValue(ShowTransparencyProperty, value);
                SetTrasparency(value);
            }
        }

        /// <summary>
        /// Both branches change the label and the slider together, so neither can be shown without
        /// the other.
        /// </summary>
        private void SetTrasparency(bool value)
        {
            if (value == true)
            {
                LabelTransparency.Visibility = Visibility.Visible;
                SliderTrasparency.Visibility = Visibility.Visible;
            }
            else
            {
                LabelTransparency.Visibility = Visibility.Collapsed;
                SliderTrasparency.Visibility = Visibility.Collapsed;
            }
        }

        private static void ShowTransparencyPropertyChanged(DependencyObject o,
                                          DependencyPropertyChangedEventArgs e)
        {
            if (o is ExpanderOptionsWindow)
            {
                ((ExpanderOptionsWindow)o).ShowTransparency = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Off by default. Like transparency, it toggles a label and a slider together.
        /// </summary>
        [System.ComponentModel.Description("Ottiene o imposta il valore che indica se visualizzare il controllo ScaleFactor")]
        [System.ComponentModel.Category("Special Properties")]
        public bool ShowScaleFactor
        {
            get
            {
                bool Value = (bool)GetValue(ShowScaleFactorProperty);
                SetScaleFactor(Value);

                return Value;
            }
            set
            {
                SetValue(ShowScaleFactorProperty, value);
                SetScaleFactor(value);
            }
        }

        /// <summary>
        /// This private bool helper shares its name with the public SetScaleFactor(double, double)
        /// range setter further down; overload resolution picks between them by argument type.
        /// </summary>
        private void SetScaleFactor(bool value)
        {
            if (value == true)
            {
                LabelScaleFactor.Visibility = Visibility.Visible;
                SliderScaleFactor.Visibility = Visibility.Visible;
            }
            else
            {
                LabelScaleFactor.Visibility = Visibility.Collapsed;
                SliderScaleFactor.Visibility = Visibility.Collapsed;
            }
        }
        private static void ShowScaleFactorPropertyChanged(DependencyObject o,
                                          DependencyPropertyChangedEventArgs e)
        {
            if (o is ExpanderOptionsWindow)
            {
                ((ExpanderOptionsWindow)o).ShowScaleFactor = (bool)e.NewValue;
            }
        }

        #region Public Method

        /// <summary>
        /// Only builds the XAML tree. Combo box items are added later by Init, on the first
        /// SetValues call with ShowComboBoxColor on.
        /// </summary>
        public ExpanderOptionsWindow()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Fills ComboBoxColor with byObject and Measure for every instance, plus bySection when
        /// the control's Name contains "GeometryFrame". For example, a control named
        /// "GeometryFrameOptions" gets three items and one named "NodeOptions" gets two.
        /// </summary>
        private void Init()
        {
            // Skipped in the designer, so the combo box stays empty at design time.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                if (ShowComboBoxColor == true && ComboBoxColor.Items.Count == 0)
                {
                    // Items are added only while the list is empty, so later calls keep the
                    // existing list and its current selection.
                    ComboBoxColor.Items.Add(GetComboBoxColorItem(UtilityLibrary.Tipi.ViewColorElementEnum.byObject));
                    ComboBoxColor.Items.Add(GetComboBoxColorItem(UtilityLibrary.Tipi.ViewColorElementEnum.Measure));

                    // The match is case-sensitive and can occur anywhere in Name; an empty Name
                    // never matches.
                    if (this.Name.Contains("GeometryFrame") == true)
                    {
                        ComboBoxColor.Items.Add(GetComboBoxColorItem(UtilityLibrary.Tipi.ViewColorElementEnum.bySection));
                    }
                }
            }
        }

        /// <summary>
        /// Builds an item whose visible text is the enum member name and whose Tag holds the enum
        /// value. SetValues and GetValues compare and read the Tag, not the text.
        /// </summary>
        private ComboBoxItem GetComboBoxColorItem(UtilityLibrary.Tipi.ViewColorElementEnum viewColorElement)
        {
            ComboBoxItem cbi = new ComboBoxItem();
            cbi.Content = viewColorElement.ToString();
            cbi.Tag = viewColorElement;

            return cbi;
        }

        /// <summary>
        /// Sets the scale slider's range. WPF coerces the slider's Value into Minimum to Maximum,
        /// so calling this after SetValues can move the loaded scale factor to a bound; with a
        /// range of 0 to 1, a stored 2.5 becomes 1.
        /// </summary>
        public void SetScaleFactor(double min, double max)
        {
            this.SliderScaleFactor.Minimum = min;
            this.SliderScaleFactor.Maximum = max;
        }

        /// <summary>
        /// Loads settings into the editors. Only editors whose Show* flag is true are touched; a
        /// hidden editor keeps whatever it held before. ElementView is only read here.
        /// </summary>
        public void SetValues(UtilityLibrary.Tipi.ElementViewSettings ElementView)
        {
            // Reading each flag also re-applies that editor's visibility, through the getter's
            // side effect.
            if (ShowVisibile == true)
            {
                // WPF raises the box's Checked or Unchecked event here whenever the state actually
                // changes, just as it does for a click.
                checkBoxVisible.IsChecked = ElementView.IsVisible;
            }

            if (ShowForces == true)
            {
                checkBoxShowForces.IsChecked = ElementView.ShowForces;
            }

            if (ShowMoments == true)
            {
                checkBoxShowMoments.IsChecked = ElementView.ShowMoments;
            }

            if (ShowExtruded == true)
            {
                checkBoxExtruded.IsChecked = ElementView.IsExtruded;
            }

            if (ShowShrink == true)
            {
                checkBoxShrink.IsChecked = ElementView.IsShrink;
            }

            if (ShowLocalAxes == true)
            {
                checkBoxLocalAxes.IsChecked = ElementView.LocalAxes;
            }

            if (ShowTransparency == true)
            {
                // A value outside the slider's range is coerced by WPF to the nearest bound.
                SliderTrasparency.Value = ElementView.Alpha;
            }

            if (ShowScaleFactor == true)
            {
                SliderScaleFactor.Value = ElementView.ScaleFactor;
                // Set only on this path, so a tick spacing of 0.0001 takes effect from the first
                // load that has ShowScaleFactor on.
                SliderScaleFactor.TickFrequency = 0.0001;
            }

            if (ShowColorPicker == true)
            {
                // Rebuilds a WPF color from the XNA color's four channels, keeping alpha as well
                // as red, green and blue.
                ColorPicker1.SelectedColor = Color.FromArgb(ElementView.Color.A, ElementView.Color.R, ElementView.Color.G, ElementView.Color.B);
            }

            if (ShowComboBoxColor == true)
            {
                //Inizializzazione
                Init();

                // Linear scan for the item whose Tag equals the stored color mode. For example,
                // with ViewColorElement set to Measure, the item at position 1 is found and
                // selected.
                int cboIndex = 0;
                int index = -1;
                foreach (ComboBoxItem cbi in ComboBoxColor.Items)
                {
                    if ((UtilityLibrary.Tipi.ViewColorElementEnum)cbi.Tag == ElementView.ViewColorElement)
                    {
                        index = cboIndex;
                    }

                    cboIndex++;
                }

                // When nothing matches, index stays -1 and the current selection is left as it
                // was.
                if (index > -1)
                {
                    ComboBoxColor.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Writes the editors back into ElementView in place, field by field, with the same order
        /// and the same Show* gating as SetValues.
        /// </summary>
        public void GetValues(UtilityLibrary.Tipi.ElementViewSettings ElementView)
        {
            try
            {
                if (ShowVisibile == true)
                {
                    // IsChecked.Value throws InvalidOperationException when the box is in the
                    // indeterminate (null) state. The catch below then logs the exception; fields
                    // already written keep their new values, and all later ones are left
                    // untouched.
                    ElementView.IsVisible = checkBoxVisible.IsChecked.Value;
                }

                if (ShowForces == true)
                {
                    ElementView.ShowForces = checkBoxShowForces.IsChecked.Value;
                }

                if (ShowMoments == true)
                {
                    ElementView.ShowMoments = checkBoxShowMoments.IsChecked.Value;
                }

                if (ShowExtruded == true)
                {
                    ElementView.IsExtruded = checkBoxExtruded.IsChecked.Value;
                }

                if (ShowShrink == true)
                {
                    ElementView.IsShrink = checkBoxShrink.IsChecked.Value;
                }

                if (ShowLocalAxes == true)
                {
                    ElementView.LocalAxes = checkBoxLocalAxes.IsChecked.Value;
                }

                if (ShowTransparency == true)
                {
                    // Narrows the slider's double to float.
                    ElementView.Alpha = Convert.ToSingle(SliderTrasparency.Value);
                }

                if (ShowScaleFactor == true)
                {
                    ElementView.ScaleFactor = Convert.ToSingle(SliderScaleFactor.Value);
                }

                if (ShowColorPicker == true)
                {
                    // WPF's Color.ToString gives the #AARRGGBB form, and the library call turns
                    // that string into the XNA Color stored here.
                    ElementView.Color = UtilityLibrary.CustomConverter.ConvertStringToXNAColor(ColorPicker1.SelectedColor.ToString());
                }

                if (ShowComboBoxColor == true)
                {
                    // With no selection, for example before Init has run, ViewColorElement keeps
                    // its previous value.
                    if (ComboBoxColor.SelectedItem != null)
                    {
                        ElementView.ViewColorElement = (UtilityLibrary.Tipi.ViewColorElementEnum)((ComboBoxItem)ComboBoxColor.SelectedItem).Tag;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception in the block is logged at Error level and swallowed, so the
                // caller gets no signal that the copy stopped part way.
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Error);
            }
        }

        #endregion
        #region private method

        /// <summary>
        /// Reads the box's own state instead of passing a fixed value, so a single handler can
        /// report both true and false. The bool cast throws InvalidOperationException when
        /// IsChecked is null.
        /// </summary>
        private void checkBoxShowForces_Checked(object sender, RoutedEventArgs e)
        {
            ShowForcesChangedEvent((bool)((CheckBox)sender).IsChecked);
        }

        private void checkBoxShowMoments_Checked(object sender, RoutedEventArgs e)
        {
            ShowMomentsChangedEvent((bool)((CheckBox)sender).IsChecked);
        }

        /// <summary>
        /// Visible, extruded, shrink and local axes each use separate Checked and Unchecked
        /// handlers that pass a fixed true or false.
        /// </summary>
        private void checkBoxVisible_Checked(object sender, RoutedEventArgs e)
        {
            VisibleChangedEvent(true);
        }

        private void checkBoxVisible_Unchecked(object sender, RoutedEventArgs e)
        {
            VisibleChangedEvent(false);
        }

        private void checkBoxExtruded_Checked(object sender, RoutedEventArgs e)
        {
            ExtrudedChangedEvent(true);
        }

        private void checkBoxExtruded_Unchecked(object sender, RoutedEventArgs e)
        {
            ExtrudedChangedEvent(false);
        }

        private void checkBoxShrink_Checked(object sender, RoutedEventArgs e)
        {
            ShrinkChangedEvent(true);
        }

        private void checkBoxShrink_Unchecked(object sender, RoutedEventArgs e)
        {
            ShrinkChangedEvent(false);
        }

        private void checkBoxLocalAxes_Checked(object sender, RoutedEventArgs e)
        {
            LocalAxesChangedEvent(true);
        }

        private void checkBoxLocalAxes_Unchecked(object sender, RoutedEventArgs e)
        {
            LocalAxesChangedEvent(false);
        }

        /// <summary>
        /// Converts the picked color through its #AARRGGBB string into an XNA Color before raising
        /// InfoColorChanged.
        /// </summary>
        private void ColorPicker1_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            ColorChangedEvent(UtilityLibrary.CustomConverter.ConvertStringToXNAColor(e.NewValue.ToString()));
        }

        private void ComboBoxColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Maps the selected position to the enum by adding one, without reading the item's
            // Tag. Index 0 is reported as the member whose numeric value is 1, and index 2 as
            // value 3. With no selection, SelectedIndex is -1, which gives value 0.
            ViewColorChangedEvent((UtilityLibrary.Tipi.ViewColorElementEnum)(((ComboBox)sender).SelectedIndex + 1));
        }

        private void Slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Raises InfoTrasparencyChanged with the sending slider's current Value, narrowed to
            // float by TrasparencyChangedEvent.
            TrasparencyChangedEvent(((Slider)sender).Value);
        }

        private void SliderScaleFactor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        #endregion
    }
}
