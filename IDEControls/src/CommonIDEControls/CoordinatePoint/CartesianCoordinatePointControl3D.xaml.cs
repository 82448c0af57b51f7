using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;

namespace CommonIDEControls.CoordinatePoint
{
    /// <summary>
    /// Controllo utilizzato per modificare le coordinate del punto e vedere gli effetti grafici delle modifiche
    /// </summary>
    public partial class CartesianCoordinatePointControl3D : UserControl
    {
        /// <summary>
        /// Delegato del gestore dell'evento
        /// </summary>
        public delegate void PointCoordEventHandler (object sender, PointCoordEventArgs e);
        /// <summary>
        /// Evento che notifica la nuova coordinata inserita
        /// </summary>
        public event PointCoordEventHandler PointCoord;
       
        /// <summary>
        /// Set only by the constructor; SetPoint does not update it.
        /// </summary>
        Vector3 _secondPosition;
        Vector3 _firstPosition;
        /// <summary>
        /// Fixed at construction; it chooses which group box is shown and which fields SetPoint
        /// fills.
        /// </summary>
        bool _relative;

        /// <summary>
        /// Controllo utilizzato per modificare le coordinate del punto
        /// </summary>
        /// <param name="FirstPosition">Primo punto</param>
        /// <param name="SecondPosition">Secondo punto</param>
        /// <param name="Relative">Indica se le coordinate sono relative</param>
        public CartesianCoordinatePointControl3D(Vector3 FirstPosition, Vector3 SecondPosition, bool Relative)
        {
            Init(FirstPosition, SecondPosition, Relative);
        }
        /// <summary>
        /// Controllo utilizzato per modificare le coordinate del punto.
        /// Il primo e secondo punto saranno calcolati all'origine.
        /// </summary>
        /// <param name="Relative">Indica se le coordinate sono relative</param>
        public CartesianCoordinatePointControl3D(bool Relative)
        {
            Init(Vector3.Zero, Vector3.Zero, Relative);
        }
        private void Init(Vector3 FirstPosition, Vector3 SecondPosition, bool Relative)
        {
            _relative = Relative;
            _secondPosition = SecondPosition;
            _firstPosition = FirstPosition;
            // InitializeComponent must run before the fields below are touched, because it creates
            // the named controls.
            InitializeComponent();
            // visualizzo il secondo punto
            unitsControlX.Value = SecondPosition.X;
            unitsControlY.Value = SecondPosition.Y;
            unitsControlZ.Value = SecondPosition.Z;
            // visualizzo la differenza tra i due punti
            unitsControlDx.Value = SecondPosition.X - FirstPosition.X;
            unitsControlDy.Value = SecondPosition.Y - FirstPosition.Y;
            unitsControlDz.Value = SecondPosition.Z - FirstPosition.Z;
            if (Relative)
            {
                groupBoxAbsoluteCartesian.Visibility = Visibility.Collapsed;
                groupBoxRelativeCartesianCoordinate.Visibility = Visibility.Visible;
            }
            else
            {
                groupBoxAbsoluteCartesian.Visibility = Visibility.Visible;
                groupBoxRelativeCartesianCoordinate.Visibility = Visibility.Collapsed;
            }
        }

        private void buttonXYZ_Click(object sender, RoutedEventArgs e)
        {
            float x = unitsControlX.Value;
            float y = unitsControlY.Value;
            float z = unitsControlZ.Value;
            Vector3 position = new Vector3(x, y, z);
            PointCoordEventArgs eventArgs = new PointCoordEventArgs();
            eventArgs.V = position;
            if (PointCoord != null)
                PointCoord(this, eventArgs);
        }

        private void buttonDxDyDz_Click(object sender, RoutedEventArgs e)
        {
            float dx = unitsControlDx.Value;
            float dy = unitsControlDy.Value;
            float dz = unitsControlDz.Value;
            // Relative input is an offset, so the first point is added back and listeners always
            // receive an absolute position.
            Vector3 position = new Vector3(dx, dy, dz)+_firstPosition;
            PointCoordEventArgs eventArgs = new PointCoordEventArgs();
            eventArgs.V = position;
            if (PointCoord != null)
                PointCoord(this, eventArgs);
        }

        /// <summary>
        /// Only the reference point changes; the fields keep showing the old offset until SetPoint
        /// is called.
        /// </summary>
        internal void SetFirstPoint(Vector3 Point)
        {
            _firstPosition = Point;
        }

        internal void SetPoint(Vector3 Point)
        {
            if (_relative)
            {
                // Turns the absolute point into an offset from the first point, the same form
                // buttonDxDyDz_Click expects.
                Point -= _firstPosition;
                unitsControlDx.Value = Point.X;
                unitsControlDy.Value = Point.Y;
                unitsControlDz.Value = Point.Z;
            }
            else
            {
                unitsControlX.Value = Point.X;
                unitsControlY.Value = Point.Y;
                unitsControlZ.Value = Point.Z;
            }
            
        }
    }
}
