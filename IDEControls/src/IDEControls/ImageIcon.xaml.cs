/*
 * Shows a bitmap taken from the ImagePath dependency property and turns right-button mouse input
 * into the three fluid-drag events. A press, a move with the right button held, and a release each
 * raise one event. Each event carries the pointer position relative to this control and relative
 * to its parent. Nothing records whether a drag is in progress, so each event is raised on its
 * own, independently of the others.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;

namespace IDEcontrols
{
    /// <summary>
    /// Logica di interazione per ImageIcon.xaml
    /// </summary>
    public partial class ImageIcon : UserControl, IFluidDrag
    {
        /// <summary>
        /// Registered with a change callback, so every new value, whether set from code, a binding
        /// or XAML, reloads the displayed image.
        /// </summary>
        public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register("ImagePath", typeof(string), typeof(ImageIcon), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnImagePathChanged)));
        public string ImagePath
        {
            get { return (string)this.GetValue(ImagePathProperty); }
            set { this.SetValue(ImagePathProperty, value); }
        }
        /// <summary>
        /// Called when ImagePath is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnImagePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Convert the type and call the method that will do the actual work.
            ImageIcon imageControl = (ImageIcon)d;
            string oldImagePath = (string)e.OldValue;
            string newImagePath = imageControl.ImagePath;
            // The static callback only forwards to the overridable instance method, so a derived
            // control can change how the image is loaded. The new path must form a valid URI, or
            // the Uri constructor in that method throws.
            imageControl.OnImagePathChanged(oldImagePath, newImagePath);
        }

        /// <summary>
        /// Called when the value of the ImagePath dependency property is changed.
        /// </summary>
        /// <param name="oldImagePath"></param>
        /// <param name="newImagePath"></param>
        protected virtual void OnImagePathChanged(string oldImagePath, string newImagePath)
        {
            // Assign the bitmap to the source of the image.
            var bitmap = new BitmapImage(new Uri(newImagePath, UriKind.RelativeOrAbsolute));
            imageFrame.Source = bitmap;
        }

        static Storyboard myStoryboard = new Storyboard();
        static DoubleAnimation myDoubleAnimation = new DoubleAnimation();
        public ImageIcon()
        {
            InitializeComponent();

            // Preview events tunnel to this control before its child elements, so a right-button
            // press over the image still reaches these handlers. None of them marks the event
            // handled, so routing continues as usual.
            this.PreviewMouseRightButtonDown += new MouseButtonEventHandler(ImageIcon_MouseRightButtonDown);
            this.PreviewMouseMove += new MouseEventHandler(ImageIcon_MouseMove);
            this.PreviewMouseRightButtonUp += new MouseButtonEventHandler(ImageIcon_MouseRightButtonUp);
        }

        void ImageIcon_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // If the parent is not a UIElement, the parent-relative position stays at (0,0). The
            // event is raised only when something is subscribed.
            UIElement rootControl = this.Parent as UIElement;
            if (this.BeginFluidDrag != null)
            {
                Point currentMousePosRelative = new Point();
                if (rootControl != null)
                {
                    currentMousePosRelative = e.GetPosition(rootControl);
                }
                FluidDragEventArgs f = new FluidDragEventArgs(e.GetPosition(this), currentMousePosRelative);
                this.BeginFluidDrag(this, f);
            }
        }
        

        void ImageIcon_MouseMove(object sender, MouseEventArgs e)
        {
            // Only moves made while the right button is held are reported as drag steps.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                UIElement rootControl = this.Parent as UIElement;
                if (this.OnFluidDrag != null)
                {
                    Point currentMousePosRelative = new Point();
                    if (rootControl != null)
                    {
                        currentMousePosRelative = e.GetPosition(rootControl);
                    }
                    FluidDragEventArgs f = new FluidDragEventArgs(e.GetPosition(this), currentMousePosRelative);
                    this.OnFluidDrag(this, f);
                }
            }
        }

        void ImageIcon_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            UIElement rootControl = this.Parent as UIElement;
            // EndFluidDrag is raised on every right-button release over the control, whether or
            // not a drag began here.
            if (this.EndFluidDrag != null)
            {
                Point currentMousePosRelative = new Point();
                if (rootControl != null)
                {
                    currentMousePosRelative = e.GetPosition(rootControl);
                }
                FluidDragEventArgs f = new FluidDragEventArgs(e.GetPosition(this), currentMousePosRelative);
                this.EndFluidDrag(this, f);
            }
        }
        /// <summary>
        /// The three preview handlers above raise these events, each with a new FluidDragEventArgs
        /// built from the same two positions.
        /// </summary>
        public event FluidDragEventHandler BeginFluidDrag;
        public event FluidDragEventHandler OnFluidDrag;
        public event FluidDragEventHandler EndFluidDrag;
    }
}
