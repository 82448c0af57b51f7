/*
 * Lets the user enter a 2D point in polar form, either measured from the origin or as an offset
 * from a first point. The constructor pre-fills both input groups from the given second position,
 * and the Relative flag decides which group is visible. Each button converts its pair of values
 * back to Cartesian and raises PointCoord with the resulting point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using UtilityLibrary.Matematics;
using EventLoggerAndDebug;

namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for PolarCoordinatePointControl2D.xaml
    /// </summary>
    public partial class PolarCoordinatePointControl2D : UserControl
    {
        public class PointCoordEventArgs : EventArgs
        {
            public  Vector3 V { get; set; }
        }
        public delegate void PointCoordEventHandler(object sender, PointCoordEventArgs e);
        public event PointCoordEventHandler PointCoord;

        private Vector3 _secondPosition;
        private Vector3 _firstPosition;

        /// <summary>
        /// Held true while the constructor writes the unit controls' values and set back to false
        /// once they are filled.
        /// </summary>
        bool suspendEvents;

        public PolarCoordinatePointControl2D(Vector3 FirstPosition, Vector3 SecondPosition, bool Relative)
        {
            _secondPosition = SecondPosition;
            _firstPosition = FirstPosition;
            InitializeComponent();

            suspendEvents = true;

            // Absolute fields: the second position converted against Vector3.Zero, with the X
            // component going to unitsControlR and Y to unitsControlF.
            Vector3 vsp = Operations.CartesianoToPolare(Vector3.Zero,_secondPosition);
            unitsControlR.Value =  vsp.X; 
            unitsControlF.Value =  vsp.Y; 
            // Relative fields: the same conversion measured from _firstPosition, which is why the
            // relative button later adds the converted offset back onto _firstPosition.
            vsp = Operations.CartesianoToPolare(_firstPosition,_secondPosition);
            unitsControlDR.Value = vsp.X; 
            unitsControlDF.Value = vsp.Y;

            // Only one group is shown at a time; both are filled anyway.
            if (Relative)
            {
                groupBoxAbsolutePolar.Visibility = Visibility.Collapsed;
                groupBoxRelativePolar.Visibility = Visibility.Visible;
            }
            else
            {
                groupBoxAbsolutePolar.Visibility = Visibility.Visible;
                groupBoxRelativePolar.Visibility = Visibility.Collapsed;
            }
            suspendEvents = false;
            
        }

        private void buttonDrDfDt_Click(object sender, RoutedEventArgs e)
        {

            // Z is forced to 0, so only the two entered values take part in the conversion.
            Vector3 vrdft = Operations.PolareToCartesiano(new Vector3 { X = unitsControlDR.Value, Y = unitsControlDF.Value, Z = 0 });

            // The entered offset is applied to the first position, not to the origin.
            Vector3 v =  _firstPosition + vrdft;

            PointCoordEventArgs e1 = new PointCoordEventArgs();

            e1.V = v;

            if (PointCoord != null)
                PointCoord(this, e1);


        }

        private void buttonRft_Click(object sender, RoutedEventArgs e)
        {

            // The absolute result is used as the point itself, without adding _firstPosition, and
            // its input Z is 0 as in the relative case.
            Vector3 V = Operations.PolareToCartesiano(new Vector3 { X = unitsControlR.Value, Y = unitsControlF.Value, Z = 0 });

           
            PointCoordEventArgs e1 = new PointCoordEventArgs();

            e1.V = V;

            if (PointCoord != null)
                PointCoord(this, e1);



        }

    }
}
