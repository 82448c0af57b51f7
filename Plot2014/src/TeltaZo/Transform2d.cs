/*
 * Transform2d is a 3x3 affine transform for 2D points. Translation sits in the bottom row, the
 * layout System.Drawing's Matrix uses, so t1 * t2 applies t1 first. Static factories (Scale, Move,
 * Rotate) build simple transforms. Reposition chains them with the * operator to fit one rectangle
 * into another. Conversions go to GDI+, to 3D, to a JavaScript constructor string and to a
 * semicolon-separated value string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TeltaZo
{
	[AlternateNames("Transform2d")]
	[Serialize("TeltaZo.Transform2d", null, true, int.MaxValue, false, 0, false, false, false)]
	public partial class Transform2d : Matrix, ICopyable<Transform2d>, ICloneable<Transform2d>, ISerializableAsValue
	{
		/// <summary>
		/// Create an Identity matrix
		/// </summary>
		public Transform2d()
			: base(3, 3)
		{
			// The base Clear zeroes the cells, then this class's Clear sets the diagonal to 1, so
			// a new instance is the identity.
			Clear();
		}

		public Transform2d(Transform2d obj)
			: base(obj)
		{
		}

		public Transform2d(Transform3d obj)
			: base(3, 3)
		{
			// Keeps rows and columns 0, 1 and 3 of the 4x4 matrix and drops index 2 (z), so the 3D
			// translation row lands in row 2 here.
			this[0, 0] = obj[0, 0]; this[0, 1] = obj[0, 1]; this[0, 2] = obj[0, 3];
			this[1, 0] = obj[1, 0]; this[1, 1] = obj[1, 1]; this[1, 2] = obj[1, 3];
			this[2, 0] = obj[3, 0]; this[2, 1] = obj[3, 1]; this[2, 2] = obj[3, 3];
		}

		public Transform2d Copy()
		{
			return new Transform2d(this);
		}

		public Transform2d Clone()
		{
			return new Transform2d(this);
		}

		public void Assign(Transform2d obj)
		{
			base.Assign(obj);
		}

		/// <summary>
		/// GDI+ takes the six affine cells: the 2x2 linear part, then the translation from row 2.
		/// Column 2 is left out and values are narrowed to float.
		/// </summary>
		public static implicit operator System.Drawing.Drawing2D.Matrix(Transform2d t)
		{
			return new System.Drawing.Drawing2D.Matrix((float)t[0, 0], (float)t[0, 1],
														(float)t[1, 0], (float)t[1, 1],
														(float)t[2, 0], (float)t[2, 1]);
		}

		/// <summary>
		/// Reset (to Identity matrix)
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			this[0, 0] = 1.0;
			this[1, 1] = 1.0;
			this[2, 2] = 1.0;
		}

		public string ToJS()
		{
			// Writes the same six affine cells as the GDI+ conversion, in the same order.
			return "new M3(" + this[0, 0].Sval(false) + "," + this[0, 1].Sval(false) + "," +
							   this[1, 0].Sval(false) + "," + this[1, 1].Sval(false) + "," +
							   this[2, 0].Sval(false) + "," + this[2, 1].Sval(false) + ")";
		}

		[Obsolete("Usa inverted")]
		public Transform2d Inverted()
		{
			return this.inverted;
		}

		public Transform2d inverted
		{
			get
			{
				Transform2d ret = new Transform2d();
				double a = this[0, 0], b = this[0, 1], c = this[0, 2];
				double d = this[1, 0], e = this[1, 1], f = this[1, 2];
				double g = this[2, 0], h = this[2, 1], i = this[2, 2];

				// Determinant expanded along the first column. The test below rejects a
				// determinant of absolute value under 1e-11.
				double det = a * e * i - a * f * h - d * b * i + d * c * h + g * b * f - g * c * e;
				if (Math.Abs(det * 1000) < 0.00000001)
				{
					throw new DBKernel.DaltaraException(DBKernel.DaltaraException.ExceptionMathDivByZeroCode);
				}
				// Each cell is a cofactor divided by the determinant, giving the adjugate over
				// det.
				ret[0, 0] = (e * i - f * h) / det; ret[0, 1] = -(b * i - c * h) / det; ret[0, 2] = (b * f - c * e) / det;
				ret[1, 0] = -(d * i - f * g) / det; ret[1, 1] = (a * i - c * g) / det; ret[1, 2] = -(a * f - c * d) / det;
				ret[2, 0] = (d * h - e * g) / det; ret[2, 1] = -(a * h - b * g) / det; ret[2, 2] = (a * e - b * d) / det;
				return ret;
			}
		}

		public Transform2d transposed
		{
			get
			{
				// Starts from an identity, then overwrites all nine cells.
				Transform2d o = new Transform2d();
				for (int j = 0; j < 3; j++)
					for (int i = 0; i < 3; i++)
						o[i, j] = this[j, i];
				return o;
			}
		}

		public static Transform2d operator *(Transform2d t1, Transform2d t2)
		{
			Transform2d ret = new Transform2d();
			double a = t1[0, 0], b = t1[0, 1], c = t1[0, 2];
			double d = t1[1, 0], e = t1[1, 1], f = t1[1, 2];
			double g = t1[2, 0], h = t1[2, 1], i = t1[2, 2];

			double A = t2[0, 0], B = t2[0, 1], C = t2[0, 2];
			double D = t2[1, 0], E = t2[1, 1], F = t2[1, 2];
			double G = t2[2, 0], H = t2[2, 1], I = t2[2, 2];

			//	 00      01       02
			//	 10      11       12
			//	 20      21       22 
			ret[0, 0] = a * A + b * D + c * G; ret[0, 1] = a * B + b * E + c * H; ret[0, 2] = a * C + b * F + c * I;
			ret[1, 0] = d * A + e * D + f * G; ret[1, 1] = d * B + e * E + f * H; ret[1, 2] = d * C + e * F + f * I;
			ret[2, 0] = g * A + h * D + i * G; ret[2, 1] = g * B + h * E + i * H; ret[2, 2] = g * C + h * F + i * I;

			return ret;
		}

		public double scale
		{
			get
			{
				// Maps the origin and the unit x point, then returns their distance. Only the x
				// direction is measured, so a non-uniform scale reports just its x factor.
				Point2d center = new Point2d(0, 0).Transform(this);
				return new Point2d(1, 0).Transform(this).Distance(center);
			}
		}

		/// <summary>
		/// Determina l'angolo associato alla rotazione espressa nella matrice
		/// </summary>
		public TeltaZo.Angle angle
		{
			get
			{
				// Maps the unit x vector starting at the origin and takes its direction.
				return new Vector2d(0, 0, 1, 0).Transform(this).ToAngle();
			}
		}

		/// <summary>
		/// Converte in 3d
		/// </summary>
		public Transform3d To3d()
		{
			return Transform3d.fromTransform2d(this);
		}

		public static List<Point2d> operator *(List<Point2d> a, Transform2d t)
		{
			// Builds a new list and leaves the input list unchanged.
			List<Point2d> b = new List<Point2d>();
			for (int i = 0; i < a.Count; i++)
				b.Add(a[i].Transform(t));
			return b;
		}

		public static Transform2d identity
		{
			get
			{
				return new Transform2d();
			}
		}

		//ISerializableAsValue
		string ISerializableAsValue.SerializableValue
		{
			get
			{
				// Writes the nine cells in row-major order, each followed by splitterv.
				return this[0, 0].Sval(false) + splitterv + this[0, 1].Sval(false) + splitterv + this[0, 2].Sval(false) + splitterv +
					   this[1, 0].Sval(false) + splitterv + this[1, 1].Sval(false) + splitterv + this[1, 2].Sval(false) + splitterv +
					   this[2, 0].Sval(false) + splitterv + this[2, 1].Sval(false) + splitterv + this[2, 2].Sval(false) + splitterv;
			}
			set
			{
				try
				{
					// Cells are parsed in row-major order with the invariant culture. If a parse
					// fails, the empty catch keeps the cells already assigned and leaves the later
					// ones unchanged.
					string[] ValsArray = value.Split(';');
					int k = 0;
					this[0, 0] = double.Parse(ValsArray[k++], CultureInfo.InvariantCulture);
					this[0, 1] = double.Parse(ValsArray[k++], CultureInfo.InvariantCulture);
					this[0, 2] = double.Parse(ValsArray[k++], CultureInfo.InvariantCulture);
					this[1, 0] = double.Parse(ValsArray[k++], CultureInfo.InvariantCulture);
					this[1, 1] = double.Parse(ValsArray[k++], CultureInfo.InvariantCulture);
					this[1, 2] = double.Parse(ValsArray[k++], CultureInfo.InvariantCulture);
					this[2, 0] = double.Parse(ValsArray[k++], CultureInfo.InvariantCulture);
					this[2, 1] = double.Parse(ValsArray[k++], CultureInfo.InvariantCulture);
					this[2, 2] = double.Parse(ValsArray[k++], CultureInfo.InvariantCulture);
				}
				catch { }
			}
		}
		public static Transform2d Scale(double x, double y)
		{
			Transform2d ret = new Transform2d();
			ret[0, 0] = x;
			ret[1, 1] = y;
			return ret;
		}

		public static Transform2d Scale(double xy)
		{
			return Scale(xy, xy);
		}

		public static Transform2d Move(Point2d p)
		{
			return Move(p.x, p.y);
		}

		public static Transform2d Move(double x, double y)
		{
			Transform2d ret = new Transform2d();
			ret[2, 0] = x;
			ret[2, 1] = y;
			return ret;
		}

		/// <summary>
		/// Ruota di W (s=senw, c=cosw) attorno all'origine
		/// </summary>
		public static Transform2d Rotate(double s, double c)
		{
			Transform2d ret = new Transform2d();
			// With s = 3 and c = 4, r = 5, giving cos 0.8 and sin 0.6, so the inputs need not be
			// normalized. If both are zero, the identity is returned.
			if (!(s == 0 && c == 0))
			{
				double r = Math.Sqrt(s * s + c * c);
				ret[0, 0] = c / r;
				ret[1, 1] = c / r;
				ret[0, 1] = s / r;
				ret[1, 0] = -s / r;
			}
			return ret;
		}

		public static Transform2d Rotate(Angle a)
		{
			return Rotate(Math.Sin(a), Math.Cos(a));
		}

		/// <summary>
		/// Repositioning rect
		/// </summary>
		public static Transform2d Reposition(DRect rSource, DRect rDest, double Border, bool Centered, double scaleMin = double.NaN, double scaleMax = double.NaN)
		{
			double SWidth = rSource.Width;
			double SHeight = rSource.Height;
			double DWidth = rDest.Width;
			double DHeight = rDest.Height;
			// A degenerate source or destination returns the identity.
			if (Math.Abs(SWidth) < 1e-08 || Math.Abs(SHeight) < 1e-08 || Math.Abs(DWidth) < 1e-08 || Math.Abs(DHeight) < 1e-08)
				return new Transform2d();

			double MathScale;
			double widthRatio;
			double heightRatio;
			double Xs;
			double Xd;
			double Ys;
			double Yd;

			Transform2d M1, M2, M;

			// Each ratio compares a source side with the matching destination side less a border
			// on both ends. Taking the inverse of the larger ratio gives the scale that fits both
			// sides. For example, a source of 100x50 into 420x120 with border 10 gives ratios 0.25
			// and 0.5, so the scale is 2.
			widthRatio = SWidth / (Math.Abs(DWidth) - 2 * Border);
			heightRatio = SHeight / (Math.Abs(DHeight) - 2 * Border);

			MathScale = widthRatio > heightRatio ? 1 / widthRatio : 1 / heightRatio;

			if (!double.IsNaN(scaleMin) && MathScale < scaleMin)
				MathScale = scaleMin;
			if (!double.IsNaN(scaleMax) && MathScale > scaleMax)
				MathScale = scaleMax;

			// A negative destination width or height flips that axis.
			Xs = MathScale * Math.Sign(DWidth);
			Ys = MathScale * Math.Sign(DHeight);

			// First move the source's minimum corner to the origin, then scale.
			Xd = -rSource.pMin.x; Yd = -rSource.pMin.y;
			M1 = Move(new Point2d(Xd, Yd));

			M2 = Scale(Xs, Ys);

			M = M1 * M2;

			if (Centered == true)
			{
				double WidthScaled = SWidth * Xs;
				double HeightScaled = SHeight * Ys;

				// In the example, the scaled size is 200x100, so TraX = (420-200)/2 = 110 and TraY
				// = (120-100)/2 = 10. The border counts only through the scale.
				double TraX = (DWidth - WidthScaled) / 2;
				double TrayY = (DHeight - HeightScaled) / 2;

				M = M * Move(TraX, TrayY);
			}
			else
			{
				// When not centered, the content is offset by the border from the destination's
				// minimum corner, in the direction of each axis.
				M = M * Move(Border * Math.Sign(DWidth), Border * Math.Sign(DHeight));
			}

			// The final move places everything relative to the destination's minimum corner.
			M = M * Move(rDest.pMin.x, rDest.pMin.y);

			return M;
		}
	}
}
