/*
 * Dialog content that lets the user enter a 2D point either as absolute X/Y or as an offset from a
 * first position, and publishes the result as a Vector3 with Z set to 0 through the PointCoord
 * event. The constructor fills both input groups from the two given positions and shows only the
 * group chosen by Relative. Each button handler reads its own pair of inputs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EventLoggerAndDebug;
using LanguageManager;
using CommonIDEControls.CustomStandard;
using Microsoft.Xna.Framework;

namespace CommonIDEControls
{
    public partial class CartesianCoordinatePointControl2D : UserControl
    {
        public class PointCoordEventArgs : EventArgs
        {
            public Vector3 V { get; set; }
        }
        public delegate void PointCoordEventHandler(Object sender, PointCoordEventArgs e);
        public event PointCoordEventHandler PointCoord;
        private Vector3 _secondPosition;
        private Vector3 _firstPosition;
        public CartesianCoordinatePointControl2D(Vector3 FirstPosition, Vector3 SecondPosition, Boolean Relative)
        {
            _secondPosition = SecondPosition;
            _firstPosition = FirstPosition;

            InitializeComponent();

            unitsControlX.Value = SecondPosition.X;
            unitsControlY.Value = SecondPosition.Y;
            // Offsets start as second minus first. For example, first (1,2) and second (4,6) give
            // Dx=3 and Dy=4.
            unitsControlDx.Value = SecondPosition.X - FirstPosition.X;
            unitsControlDy.Value = SecondPosition.Y - FirstPosition.Y;

             // Hidden keeps the unused group's layout space, so switching modes does not resize
             // the control.
             if (Relative == true)
            {
                groupBoxAbsoluteCartesian.Visibility = System.Windows.Visibility.Hidden;
                groupBoxRelativeCartesianCoordinate.Visibility = System.Windows.Visibility.Visible;
            }

             else
            {
                groupBoxAbsoluteCartesian.Visibility = System.Windows.Visibility.Visible;
                  groupBoxRelativeCartesianCoordinate.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        private void buttonXYZ_Click(object sender, RoutedEventArgs e)
        {
            PointCoordEventArgs args = new PointCoordEventArgs();
            args.V = new Vector3(unitsControlX.Value, unitsControlY.Value,0);
            if (PointCoord != null)
            {
                this.PointCoord(this, args);
            }
        }
        private void buttonDxDyDz_Click(object sender, RoutedEventArgs e)
        {
            PointCoordEventArgs args = new PointCoordEventArgs();
            // Adds the stored first position back to the offset. With the example above and the
            // inputs left unchanged, (3,4,0)+(1,2,0) gives (4,6,0), which is the second position.
            args.V = new Vector3(unitsControlDx.Value, unitsControlDy.Value, 0) + _firstPosition;
            if (PointCoord != null)
            {
                this.PointCoord(this, args);
            }
        }
    }
}
