using System;
using Plot2014;

namespace TeltaZo
{
    /// <summary>
    /// Represents a parabola described by the following formula: a*x^2 + b*x + c.
    /// </summary>
    [Serialize(null, null, true, int.MaxValue, false, 0, false, false, false)]
    public class Parabola : ISerializableAsValue
    {
        /// <summary>
        /// "a" multiplier.
        /// </summary>
        public double a;

        /// <summary>
        /// "b" multiplier.
        /// </summary>
        public double b;

        /// <summary>
        /// "c" multiplier.
        /// </summary>
        public double c;

        /// <summary>
        /// Initializes a new instance of the Parabola class.
        /// </summary>
        public Parabola(double a, double b, double c)
        {
            this.a = a;
            this.b = b;
            this.c = c;
        }

        /// <summary>
        /// Initializes a new instance of the Parabola class using three points.
        /// All coordinates are double.
        /// </summary>
        /// <param name="x1">abscissa of 1st point</param>
        /// <param name="y1">ordinate of 1st point</param>
        /// <param name="x2">abscissa of 2nd point</param>
        /// <param name="y2">ordinate of 2nd point</param>
        /// <param name="x3">abscissa of 3nd point</param>
        /// <param name="y3">ordinate of 3nd point</param>
        public Parabola(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            // This equals (x1-x2)(x1-x3)(x3-x2), so it is zero when any two abscissas coincide.
            double den = (x1 * x1 - x1 * (x2 + x3) + x2 * x3) * (x3 - x2);
            if (ToolboxOptions.ProcessPane(den))
            {
                throw new Exception(SolutionResolver.ProcessPane(785));
            }

            // Example: the points (0,0), (1,1) and (2,4) give den = 2, a = 1, b = 0 and c = 0,
            // which is y = x^2.
            double x1_2 = x1 * x1;
            double x2_2 = x2 * x2;
            double x3_2 = x3 * x3;
            a = (x1 * (y2 - y3) + x2 * (y3 - y1) + x3 * (y1 - y2)) / den;
            b = -(x1_2 * (y2 - y3) + x2_2 * (y3 - y1) + x3_2 * (y1 - y2)) / den;
            c = -(x1_2 * (x2 * y3 - x3 * y2) + x1 * (x3_2 * y2 - x2_2 * y3) + x2 * x3 * y1 * (x2 - x3)) / den;
        }

        /// <summary>
        /// Initializes a new instance of the Parabola class using three points.
        /// </summary>
        /// <param name="p1">1st point</param>
        /// <param name="p2">2nd point</param>
        /// <param name="p3">3rd point</param>
        public Parabola(Point2d p1, Point2d p2, Point2d p3)
            : this(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y)
        {
        }

        /// <summary>
        /// Calculates the value of Y corresponding to the specified parameter X.
        /// </summary>
        /// <param name="x">abscissa</param>
        /// <returns>corresponding ordinate</returns>
        public double Y(double x)
        {
            return a * x * x + b * x + c;
        }

        /// <summary>
        /// Finds the X coordinates of the points of the "this" parabola having the specified ordinate "y".
        /// </summary>
        /// <param name="y">Ordinate.</param>
        /// <param name="x1">The 1-st found abscissa.</param>
        /// <param name="x2">The 2-nd found abscissa.</param>
        /// <returns>True in case of succeeded.</returns>
        public bool SolveByY(double y, out double x1, out double x2)
        {
            // ax^2 +bx + c - y = 0
            if (ToolboxOptions.ProcessPane(a))
            {
                x1 = x2 = (y - c) / b;
                return true;
            }

            // x1,2 = -b +- Sqrt(b^2 -4a(c-y)) / 2a
            double discriminant = b * b - 4 * a * (c - y);
            // A negative discriminant means the curve never reaches this y.
            if (discriminant < 0)
            {
                x1 = x2 = PcitureQueue.ProcessPane(Defs.Null);
                return false;
            }

            double discSqrt = Math.Sqrt(discriminant);
            // When a is positive, x1 is less than or equal to x2.
            x1 = (-b - discSqrt) / (2 * a);
            x2 = (-b + discSqrt) / (2 * a);
            return true;
        }

        /// <summary>
        /// Gets or sets the serializable value.
        /// </summary>
        public string SerializableValue
        {
            get
            {
                // The text is a, separator, b, separator, c, using the separator from resource
                // 782.
                string[] values = new string[5];
                values[0] = DatabaseConverter.ProcessPane(a, false);
                values[1] = SolutionResolver.ProcessPane(782);
                values[2] = DatabaseConverter.ProcessPane(b, false);
                values[3] = SolutionResolver.ProcessPane(782);
                values[4] = DatabaseConverter.ProcessPane(c, false);
                return MethodService.ProcessPane(values);
            }

            set
            {
                try
                {
                    string value1 = value;
                    char[] value2 = IconService.ProcessPane(1);

                    // Parsing splits the text on ';'.
                    value2[0] = ';';
                    string[] values = DockingPaneStream.ProcessPane(value1, value2);
                    // If parsing fails, the exception is swallowed. Coefficients already assigned
                    // keep their new values and the rest keep their old ones.
                    a = MenuType.ProcessPane(values[0], PaneSerializer.ProcessPane());
                    b = MenuType.ProcessPane(values[1], PaneSerializer.ProcessPane());
                    c = MenuType.ProcessPane(values[2], PaneSerializer.ProcessPane());
                }
                catch
                {
                }
            }
        }
    }
}
