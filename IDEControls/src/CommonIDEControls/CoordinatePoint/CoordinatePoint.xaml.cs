/*
 * Hosts one coordinate editor at a time inside canvas1, picked by two radio pairs: cartesian or
 * polar, absolute or relative. Each Checked handler calls SetControl, which drops the previous
 * editor and builds a new one with the current relative flag. The editor's PointCoord is re-raised
 * from this control, with the editor kept as sender. suspendEvents stays set from the constructor
 * until Loaded, so the radio defaults set during construction build nothing and the first editor
 * appears only once the control is loaded.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using CommonIDEControls;

namespace CommonIDEControls.CoordinatePoint
{
    /// <summary>
    /// Controllo utilizzato per modificare le coordinate del punto e vedere gli effetti grafici delle modifiche
    /// </summary>
    public partial class CoordinatePoint : UserControl
    {
        /// <summary>
        /// Delegato del gestore dell'evento
        /// </summary>
        public delegate void PointCoordEventHandler(object sender, PointCoordEventArgs e);
        /// <summary>
        /// Evento che notifica la nuova coordinata inserita
        /// </summary>
        public event PointCoordEventHandler PointCoord;

        /// <summary>
        /// Only the editor that matches radioButtonCartesian is kept; SetControl sets the other
        /// field to null.
        /// </summary>
        CartesianCoordinatePointControl3D _coord;
        PolarCoordinatePointControl3D _polar;
        bool suspendEvents = false;
        /// <summary>
        /// Controllo utilizzato per modificare le coordinate del punto.
        /// Il primo e secondo punto saranno calcolati all'origine.
        /// </summary>
        public CoordinatePoint()
        {
            InitializeComponent();
            // Raised before the defaults below so that the Checked events they fire return early
            // in SetControl.
            suspendEvents = true;
            radioButtonAbsolute.IsChecked = true;
            radioButtonCartesian.IsChecked = true;
            
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            suspendEvents = false;
            SetControl();
        }

        private void radioButtonCartesian_Checked(object sender, RoutedEventArgs e)
        {
            SetControl();
        }

        private void radioButtonPolar_Checked(object sender, RoutedEventArgs e)
        {
            SetControl();
        }

        private void radioButtonAbsolute_Checked(object sender, RoutedEventArgs e)
        {
            SetControl();
        }

        private void radioButtonRelative_Checked(object sender, RoutedEventArgs e)
        {
            SetControl();
        }

        private void SetControl()
        {
            if (suspendEvents)
                return;
            // New editors are always built with the origin as first point, so a first point passed
            // earlier through SetFirstPoint is not carried over.
            canvas1.Children.Clear();
            if (radioButtonCartesian.IsChecked.Value)
            {
                if (_polar != null)
                {
                    // Detaching before dropping the reference keeps the discarded editor from
                    // raising PointCoord through this control.
                    _polar.PointCoord -= new PolarCoordinatePointControl3D.PointCoordEventHandler(_polar_PointCoord);
                    _polar = null;
                }
                _coord = new CartesianCoordinatePointControl3D(radioButtonRelative.IsChecked.Value);
                _coord.PointCoord += new CartesianCoordinatePointControl3D.PointCoordEventHandler(_coord_PointCoord);
                Canvas.SetRight(_coord, 0);
                Canvas.SetLeft(_coord, 0);
                canvas1.Children.Add(_coord);
                // The editor's width follows the host, 5 units narrower, once the host is wider
                // than 10; for example an ActualWidth of 300 gives a width of 295. Before the
                // first layout ActualWidth is 0 and the editor keeps its own size.
                if (ActualWidth>10)
                    _coord.Width=ActualWidth-5;

            }
            else
            {
                if (_coord != null)
                {
                    _coord.PointCoord -= new CartesianCoordinatePointControl3D.PointCoordEventHandler(_coord_PointCoord);
                    _coord=null;
                }
                _polar = new PolarCoordinatePointControl3D(radioButtonRelative.IsChecked.Value);
                _polar.PointCoord += new PolarCoordinatePointControl3D.PointCoordEventHandler(_polar_PointCoord);
                canvas1.Children.Add(_polar);
                if (ActualWidth > 10)
                    _polar.Width = ActualWidth - 5;
            }
        }

        void _polar_PointCoord(object sender, PointCoordEventArgs e)
        {
            OnPointCoordEvent(sender, e);
        }

        void _coord_PointCoord(object sender, PointCoordEventArgs e)
        {
            OnPointCoordEvent(sender,e);
        }

        /// <summary>
        /// The sender passed on is the inner editor that raised the event, not this control.
        /// </summary>
        private void OnPointCoordEvent(object sender, PointCoordEventArgs e)
        {
            if (PointCoord != null)
                PointCoord(sender, e);
        }

        /// <summary>
        /// Passes a new origin for relative input to the current editor; in absolute mode the call
        /// does nothing.
        /// </summary>
        public void SetFirstPoint(Vector3 Point)
        {
            // il primo punto agisce solo sulle relative
            if (radioButtonRelative.IsChecked.Value)
            {
                if (radioButtonCartesian.IsChecked.Value)
                    _coord.SetFirstPoint(Point);
                else
                    _polar.SetFirstPoint(Point);
            }
        }
        public void SetPoint(Vector3 Point)
        {
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Before Loaded neither editor exists, so this guard keeps the width update below from
            // touching a null field.
            if (suspendEvents)
                return;
            if (ActualWidth > 10)
            {
                if (radioButtonCartesian.IsChecked.Value)
                    _coord.Width = ActualWidth - 5;
                else
                    _polar.Width = ActualWidth - 5;
            }
        }
    }
}
