using System;

using Plot2014;

using TeltaZo.PolygBoolean;

namespace TeltaZo
{
	public partial class Triangle2d
	{
		public Point2d p1;
		public Point2d p2;
		public Point2d p3;

		/// <summary>
		/// Costruttore della classe.
		/// </summary>
		/// <param name="x1">Coordinata X primo punto del triangolo.</param>
		/// <param name="y1">Coordinata Y primo punto del triangolo.</param>
		/// <param name="x2">Coordinata X secondo punto del triangolo.</param>
		/// <param name="y2">Coordinata Y secondo punto del triangolo.</param>
		/// <param name="x3">Coordinata X terzo punto del triangolo.</param>
		/// <param name="y3">Coordinata Y terzo punto del triangolo.</param>
		public Triangle2d(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			// The vertices are copied into new points, so later changes to the caller's points do
			// not affect this triangle.
			p1 = new Point2d(x1, y1);
			p2 = new Point2d(x2, y2);
			p3 = new Point2d(x3, y3);
		}

		/// <summary>
		/// Costruttore della classe.
		/// </summary>
		/// <param name="p1">Primo punto del triangolo.</param>
		/// <param name="p2">Secondo punto del triangolo.</param>
		/// <param name="p3">Terzo punto del triangolo.</param>
		public Triangle2d(Point2d p1, Point2d p2, Point2d p3) : this(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y)
		{
		}
	
		/// <summary>
		/// Operatore di conversione in boolean implicito.
		/// </summary>
		/// <param name="t">Valore del triangolo da convertire.</param>
		/// <returns>Booleano.</returns>
		public static implicit operator bool(Triangle2d t)
		{
			// A triangle converts to false when any of its vertices is null.
			return !t.IsNull();
		}

		/// <summary>
		/// Proprietà Get.
		/// </summary>
		public Point2d centroid => new Point2d((p1.X + p2.X + p3.X) / 3.0, (p1.Y + p2.Y + p3.Y) / 3.0);

		/// <summary>
		/// Proprietà Get.
		/// </summary>
		public double area => Math.Abs(p1.X * p2.Y + p2.X * p3.Y + p3.X * p1.Y - p1.X * p3.Y - p2.X * p1.Y - p3.X * p2.Y) / 2.0;

		/// <summary>
		/// Proprietà Get.
		/// </summary>
		public Polyg2d polyg
		{
			get
			{
				Polyg2d p = new Polyg2d();

				p.AddPoint(p1);
				p.AddPoint(p2);
				p.AddPoint(p3);
        
				// The outline is closed, so the edge from p3 back to p1 is part of the polygon.
				p.Close(true);

				return p;
			}
		}

		/// <summary>
		/// Verifica se il triangolo è nullo.
		/// </summary>
		/// <returns>Booleano.</returns>
		public bool IsNull() => p1.IsNull() || p2.IsNull() || p3.IsNull();

		/// <summary>
		/// Calcola i fattori da applicare.
		/// </summary>
		/// <param name="x">Coordinata X punto input.</param>
		/// <param name="y">Coordinata Y punto input.</param>
		/// <param name="wv1">Output coefficiente 1.</param>
		/// <param name="wv2">Output coefficiente 2.</param>
		/// <param name="wv3">Output coefficiente 3.</param>
		public void CalculateW(double x, double y, out double wv1, out double wv2, out double wv3)
		{
			// Twice the signed area of the triangle; it is zero when the three points are
			// collinear, and then all three weights are divided by zero.
			double div = (p2.Y - p3.Y) * (p1.X - p3.X) + (p3.X - p2.X) * (p1.Y - p3.Y);

			wv1 = ((p2.Y - p3.Y) * (x - p3.X) + (p3.X - p2.X) * (y - p3.Y)) / div;
			wv2 = ((p3.Y - p1.Y) * (x - p3.X) + (p1.X - p3.X) * (y - p3.Y)) / div;
			// The weights always sum to 1, so the third is derived rather than computed. For
			// vertices (0,0), (1,0), (0,1) and point (0.25, 0.25), div is 1, wv1 is 0.5, wv2 is
			// 0.25 and wv3 is 0.25.
			wv3 = 1.0 - wv1 - wv2;
		}

		/// <summary>
		/// Verifica se un punto è all'interno del triangolo.
		/// </summary>
		/// <param name="x">Coordinata X punto input.</param>
		/// <param name="y">Coordinata Y punto input.</param>
		/// <returns>Booleano.</returns>
		public bool IsInside(double x, double y)
		{
			CalculateW(x, y, out var wv1, out var wv2, out var wv3);

			// The small negative tolerance counts points on an edge or a vertex as inside despite
			// rounding, so the test is inclusive.
			return wv1 > -1e-8 && wv2 > -1e-8 && wv3 > -1e-8;
		}
	
		/// <summary>
		/// Verifica se un punto è all'interno del triangolo.
		/// </summary>
		/// <param name="p">Punto in input da verificare.</param>
		/// <returns>Booleano.</returns>
		public bool IsInside(Point2d p) => IsInside(p.X, p.Y);

		/// <summary>
		/// Interpola linearmente un valore in base alle altezze degli estremi del triangolo (feritoia).
		/// </summary>
		/// <param name="x">Coordinata X punto input.</param>
		/// <param name="y">Coordinata Y punto input.</param>
		/// <param name="v1">Altezza valore primo punto.</param>
		/// <param name="v2">Altezza valore secondo punto.</param>
		/// <param name="v3">Altezza valore terzo punto.</param>
		/// <returns>double.</returns>
		public double Interpolate(double x, double y, double v1, double v2, double v3)
		{
			CalculateW(x, y, out var wv1, out var wv2, out var wv3);
      
			// Weights outside [0,1] extrapolate, so points outside the triangle still get a value
			// on the plane through the three heights.
			return v1 * wv1 + v2 * wv2 + v3 * wv3;
		}

		/// <summary>
		/// Interpola linearmente un risultato in base alle posizioni degli estremi del triangolo (feritoia).
		/// </summary>
		/// <param name="x">Coordinata X punto input.</param>
		/// <param name="y">Coordinata Y punto input.</param>
		/// <param name="p1">Coordinata primo punto.</param>
		/// <param name="p2">Coordinata secondo punto.</param>
		/// <param name="p3">Coordinata terzo punto.</param>
		/// <returns>Point3d.</returns>
		public Point3d Interpolate(double x, double y, Point3d p1, Point3d p2, Point3d p3)
		{
			CalculateW(x, y, out var wv1, out var wv2, out var wv3);
      
			return p1 * wv1 + p2 * wv2 + p3 * wv3;
		}
	}
}
