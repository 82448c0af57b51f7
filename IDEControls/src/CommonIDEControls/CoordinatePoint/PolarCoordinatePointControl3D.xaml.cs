/*
 * Edits a 3D point as a polar triple whose three parts sit in the X, Y and Z of a Vector3,
 * converted with Operations.CartesianoToPolare and PolareToCartesiano. Init fills either the
 * relative fields, holding the offset of the second point from the first, or the absolute fields,
 * holding the second point measured from the origin, and shows only the matching group. Each
 * button converts the typed triple back to cartesian and raises PointCoord with an absolute point;
 * in relative mode the first point is added to the converted offset. SetFirstPoint and SetPoint
 * let the host change the reference and the shown point after creation.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using UtilityLibrary.Matematics;

namespace CommonIDEControls.CoordinatePoint
{
    /// <summary>
    /// Controllo utilizzato per modificare le coordinate del punto e vedere gli effetti grafici delle modifiche
    /// </summary>
    public partial class PolarCoordinatePointControl3D : UserControl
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
        /// _secondPosition is the point currently shown; _firstPosition is the base for relative
        /// input and output.
        /// </summary>
        Vector3 _secondPosition;
        Vector3 _firstPosition;
        /// <summary>
        /// Controllo utilizzato per modificare le coordinate del punto
        /// </summary>
        /// <param name="FirstPosition">Primo punto</param>
        /// <param name="SecondPosition">Secondo punto</param>
        /// <param name="Relative">Indica se le coordinate sono relative</param>
        public PolarCoordinatePointControl3D(Vector3 FirstPosition, Vector3 SecondPosition, bool Relative)
        {
            Init(FirstPosition, SecondPosition, Relative);
        }
        /// <summary>
        /// Controllo utilizzato per modificare le coordinate del punto
        /// </summary>
        /// <param name="Relative">Indica se le coordinate sono relative</param>
        public PolarCoordinatePointControl3D(bool Relative)
        {
            Init(Vector3.Zero, Vector3.Zero, Relative);
        }
        /// <summary>
        /// Raised while Init and SetPoint write the unit fields from code, and lowered when they
        /// finish.
        /// </summary>
        bool suspendEvents = false;
        bool _relative = false;
        private void Init(Vector3 FirstPosition, Vector3 SecondPosition, bool Relative)
        {
            _relative = Relative;
            _secondPosition = SecondPosition;
            _firstPosition = FirstPosition;
            // Must run before the unit fields below are touched, since it creates them.
            InitializeComponent();
            suspendEvents = true;
            if(_relative)
            {
                // The relative triple is measured from the first point toward the second; with the
                // one-argument constructor both are Vector3.Zero.
                Vector3 polar = Operations.CartesianoToPolare(_firstPosition,_secondPosition);
                unitsControlDr.Value = polar.X;
                unitsControlDf.Value = polar.Y;
                unitsControlDt.Value = polar.Z;
                // Hidden, unlike Collapsed, keeps the group's layout space, so the control's size
                // does not change between modes.
                groupBoxAbsolutePolar.Visibility = Visibility.Hidden;
                groupBoxRelativePolar.Visibility = Visibility.Visible;
            }
            else
            {
                // A zero second point leaves the absolute fields with the values the markup gives
                // them.
                if (_secondPosition != Vector3.Zero)
                {
                    Vector3 polar = Operations.CartesianoToPolare(Vector3.Zero, _secondPosition);
                    unitsControlR.Value = polar.X;
                    unitsControlF.Value = polar.Y;
                    unitsControlT.Value = polar.Z;
                }
                groupBoxAbsolutePolar.Visibility = Visibility.Visible;
                groupBoxRelativePolar.Visibility = Visibility.Hidden;

            }
            suspendEvents = false;
        }

        private void buttonDrDfDt_Click(object sender, RoutedEventArgs e)
        {
            float dr = unitsControlDr.Value;
            float df = unitsControlDf.Value;
            float dt = unitsControlDt.Value;
            // The typed values go into X, Y and Z in the same order CartesianoToPolare fills the
            // fields, then come back as a cartesian offset.
            Vector3 offset = Operations.PolareToCartesiano(new Vector3() { X = dr, Y = df, Z = dt });
            // Adding the first point makes the raised value absolute, like the value the absolute
            // button raises.
            Vector3 position = _firstPosition + offset;
            PointCoordEventArgs eventArgs = new PointCoordEventArgs();
            eventArgs.V = position;
            if (PointCoord != null)
                PointCoord(this, eventArgs);
        }

        private void buttonRft_Click(object sender, RoutedEventArgs e)
        {
            float r = unitsControlR.Value;
            float f = unitsControlF.Value;
            float t = unitsControlT.Value;
            // Converted with no base point, so the triple is read as measured from the origin.
            Vector3 cartesianPoint = Operations.PolareToCartesiano(new Vector3() { X = r, Y = f, Z = t});
            PointCoordEventArgs eventArgs = new PointCoordEventArgs();
            eventArgs.V = cartesianPoint;
            if (PointCoord != null)
                PointCoord(this, eventArgs);
        }

        internal void SetFirstPoint(Vector3 Point)
        {
            // Only stored; the fields on screen keep their values until the next SetPoint.
            _firstPosition = Point;
        }
        internal void SetPoint(Vector3 Point)
        {
            suspendEvents = true;
            _secondPosition = Point;
            // A zero point leaves both field groups untouched, in either mode.
            if (_secondPosition != Vector3.Zero)
            {
                if (_relative)
                {
                    Vector3 polar = Operations.CartesianoToPolare(_firstPosition,_secondPosition);
                    unitsControlDr.Value = polar.X;
                    unitsControlDf.Value = polar.Y;
                    unitsControlDt.Value = polar.Z;
                }
                else
                {
                    Vector3 polar = Operations.CartesianoToPolare(Vector3.Zero, _secondPosition);
                    unitsControlR.Value = polar.X;
                    unitsControlF.Value = polar.Y;
                    unitsControlT.Value = polar.Z;
                }
            }
            suspendEvents = false;
        }
    }

    /// <summary>
    /// Arguments della gestione dell'evento
    /// </summary>
    public class PointCoordEventArgs : System.EventArgs
    {
        /// <summary>
        /// Cartesian point carried by PointCoord; each editor in these files fills it with an
        /// absolute position, the relative modes included.
        /// </summary>
        public Vector3 V { get;set; }
    }

}
