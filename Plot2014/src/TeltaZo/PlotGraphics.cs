/*
 * Renders the plot's drawing calls onto a System.Drawing Graphics surface whose y axis points
 * down. The nested pen and text style objects write into the shared GDI+ pen, brush, font and
 * string format fields, and the drawing methods then use those fields. Points are mapped by
 * transfTot, which is the user transform followed by tInvertYMatrix; that second matrix flips y
 * and is later refit by GenTransf. The total transform and the texture brush are cached lazily and
 * are cleared whenever one of their inputs is replaced.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Linq;

namespace TeltaZo
{
  public partial class PlotGraphics : Plot, IDisposable
  {
    protected Graphics g;

    double width, height; // in world language, they are used to calibrate the new transform, that inverts coordinates on y

    Font cFont = new Font (FontFamily.GenericSansSerif, 10f);
    Pen gdiPen = new Pen (Statics.DefaultColor);
    StringFormat cFormat = new StringFormat ();
    SolidBrush pBrush = new SolidBrush (Statics.DefaultColor);
    /// <summary>
    /// Current pen position: DoMoveTo sets it, and DoLineTo uses it as the start of the next
    /// segment.
    /// </summary>
    Point3d pCur = new Point3d ();

    public PlotGraphics (Graphics g, double width, double height)
    {
      this.g = g;
      this.width = width;
      this.height = height;
      penStyle = new GraphicsPenStyle (this);
			textStyle = new GraphicsTextStyle (this);

      g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			// With row vectors, the translation is applied first and the flip second, so y becomes
			// height-1-y; for height 100, y=0 maps to 99 and y=99 maps to 0.
			tInvertYMatrix = (Transform2d.Translation (0, -(height - 1)) * Transform2d.Scale (1, -1)).ToTransform3d ();
    }


    #region APenStyle

    public override APenStyle pen => penStyle;

    GraphicsPenStyle penStyle;
    class GraphicsPenStyle : APenStyle
    {
      PlotGraphics plot;
      double thicknessValue;
			Color colorValue = Statics.DefaultColor;
			PenType typeValue = PenType.Solid;
      public GraphicsPenStyle (PlotGraphics plot)
      {
        this.plot = plot;
        // Round caps are set once on the shared pen; the setters below change only its color, dash
        // style and width.
        plot.gdiPen.SetLineCap (LineCap.Round, LineCap.Round, DashCap.Flat);
      }

      public override Color color
      {
        get => colorValue;
        set
        {
					// While colorEnabled is false, the assignment is dropped entirely and the
					// stored color is kept.
					if (!plot.colorEnabled) return;
					colorValue = value;
          plot.gdiPen.Color = value;
          plot.pBrush.Color = value;
          // Clearing the texture makes brush fall back to the solid pBrush, so fills use the new
          // color.
          plot.textureBmp = null;
        }
      }

      public override PenType type
      {
        get => typeValue;
				set
				{
					typeValue = value;
					plot.gdiPen.DashStyle = type.ToDashStyle ();
				}
      }

      public override double thickness
      {
        get => thicknessValue;
				set
				{
					thicknessValue = value;
					// The width is worked out only when thickness is assigned: for example, 0.5 ×
					// scale 4 × scaleThickness 1 gives 2 device units.
					plot.gdiPen.Width = (float) (thicknessValue * plot.transf.scale * plot.scaleThickness);
				}
      }
    }

    #endregion
    #region TextStyle

    public override TextStyle font => textStyle;

    GraphicsTextStyle textStyle;
    class GraphicsTextStyle : TextStyle
    {
      PlotGraphics plot;
      public GraphicsTextStyle (PlotGraphics plot)
      {
        this.plot = plot;
      }

      /// <summary>
      /// Builds a new font on every call from the inherited style, with its size scaled by
      /// fullScale (size 10 at scale 2 gives 20). Alignment values not listed leave the previous
      /// format setting unchanged.
      /// </summary>
      public void Apply()
      {
        var size_ = size * plot.fullScale;

        FontStyle ffs = FontStyle.Regular;
        if (bold) ffs |= FontStyle.Bold;
        if (italic) ffs |= FontStyle.Italic;
        plot.cFont = new Font (name, (float) size_, ffs);
        switch (hAlignment)
				{	case Plot.HAlignment.Left: plot.cFormat.Alignment = StringAlignment.Near; break;
					case Plot.HAlignment.Center: plot.cFormat.Alignment = StringAlignment.Center; break;
					case Plot.HAlignment.Right: plot.cFormat.Alignment = StringAlignment.Far; break;
				}

        switch (vAlignment)
				{	case Plot.VAlignment.Up: plot.cFormat.LineAlignment = StringAlignment.Near; break;
					case Plot.VAlignment.Middle: plot.cFormat.LineAlignment = StringAlignment.Center; break;
					case Plot.VAlignment.Down: plot.cFormat.LineAlignment = StringAlignment.Far; break;
				}
      }
    }


    #endregion

    #region Transform3d

    public override bool hasTransform => true;

    Transform3d _transf = new Transform3d ();
    public override Transform3d transf
    {
      get => _transf;
			set
			{
				// The clone keeps the caller's later edits to its instance from changing this
				// plot. The cached total transform and texture brush depend on _transf, so both are
				// cleared here.
				_transf = value.Clone ();   // to make it immutable, must use cloned transf
				_textureBrush = null;
				_tTot = null;
			}
    }
    public override void Transform (ref Point3d p)
    {
      p = p * transfTot;
    }

    public override Point3d Transformed (Point3d p)
    {
      return p * transfTot;
    }

		Transform3d tInvertYMatrix = new Transform3d ();
    public override double scaleThickness { get; set; } = 1;

		/// <summary>
		/// Cache for transfTot; the transf setter and GenTransf reset it to null so it is rebuilt
		/// on next use.
		/// </summary>
		Transform3d _tTot;
		public Transform3d transfTot
		{
			get
			{
				// _transf comes first, so user coordinates are mapped before the y flip and fit
				// are applied.
				if (_tTot == null) _tTot = _transf * tInvertYMatrix;
				return _tTot;
			}
		}

		#endregion
		#region Bitmap and texture

		protected TextureBrush _textureBrush;
		Image _textureBmp;
		Transform2d _textureTransf;

		public override Image textureBmp
		{
			get => _textureBmp;
			set { _textureBmp = value; _textureBrush = null; }
		}

		public override Transform2d textureTransf
		{
			get => _textureTransf;
			set => _textureTransf = value;
		}

    public override bool colorEnabled { get; set; } = true;

    protected virtual Brush brush
    {
      get
      {
        // Uses the solid brush when there is no texture; otherwise it builds a TextureBrush once
        // and reuses it until textureBmp or transf is replaced.
        if (_textureBmp == null)
          return pBrush;
        if (_textureBrush == null)
        {
          _textureBrush = new TextureBrush (_textureBmp);
          // The composed matrix is textureTransf × the 2D part of transf × the y flip, with each
          // factor included only when it is present.
          Transform2d tr = Transform2d.Scale (1, -1);
          if (transf != null)
						tr = transf.ToTransform2d () * tr;
					if (textureTransf != null)
						tr = textureTransf * tr;
					_textureBrush.Transform = tr.ToMatrix ();
        }
        return _textureBrush;
      }
    }

    public SmoothingMode smoothingMode
    {
      get => g.SmoothingMode;
      set => g.SmoothingMode = value;
    }

		#endregion

		protected override void DoMoveTo (double x, double y, double z)
    {
      pCur.x = x; pCur.y = y; pCur.z = z;
    }

    protected override void DoLineTo (double x, double y, double z)
    {
      // Only x and y are drawn, cast to float; z is kept only in pCur.
      g.DrawLine (gdiPen, (float) pCur.x, (float) pCur.y, (float) x, (float) y);
      DoMoveTo (x, y, z);
    }

    protected override void DoPolyg (Polyg3d pol)
    {
      // Open polygons are drawn by the base class; only closed ones are filled here.
      if (!pol.closed)
      { base.DoPolyg (pol); return; }

      Point[] points = new Point [pol.Count];
      for (int i = 0; i < pol.Count; i++)
      {
        Point3d p = pol [i];
        // Adding 0.5 and then truncating rounds to the nearest integer for non-negative values:
        // 3.6 becomes 4 and 3.4 becomes 3.
        points [i].X = (int) (p.x + 0.5);
        points [i].Y = (int) (p.y + 0.5);
      }
      g.PixelOffsetMode = PixelOffsetMode.HighSpeed;
      // The polygon is filled with the winding rule and then outlined with the same pen, so both
      // use the same rounded points.
      g.FillPolygon (brush, points, FillMode.Winding);
      g.DrawPolygon (gdiPen, points);
    }

    public override double fullScale => transfTot.scale;

    protected override void DoCircle (Point2d p, double radius, bool filled)
    {
      // When the transform is not 2D, the base class draws the circle.
      if (!_transf.is2d)
      { base.DoCircle (p, radius, filled); return; }

      // Often the radius is the same along x and y, an ellipse and a line::
      // - can be painted with a simple ellipse
      var yToXScale = 1.0;
      // If either shear term is non-zero, yToXScale stays 1 and the ellipse keeps equal radii.
      if (_transf [0, 1].IsZero ())
      {
        if (_transf [1, 0].IsZero ())
        {
          double rX = Math.Abs (_transf [0, 0]);
          // With no shear terms, yToXScale is the y/x scale ratio; for scales 2 and 3 it is 1.5, so
          // the ellipse is 1.5 times taller than wide.
          yToXScale = Math.Abs (_transf [1, 1]) / rX;
        }
      }

      // The center is used as given, with z set to 0; only the radii are scaled below.
      Point3d pTr = p.To3d (0);
      double rX1 = Math.Abs (radius * tInvertYMatrix [0, 0]);
      double rY1 = Math.Abs (radius * tInvertYMatrix [1, 1] * yToXScale);

			if (filled) g.FillEllipse (brush, (float)(pTr.x - rX1), (float)(pTr.y - rY1), (float)(2 * rX1), (float)(2 * rY1));
			else g.DrawEllipse (gdiPen, (float)(pTr.x - rX1), (float)(pTr.y - rY1), (float)(2 * rX1), (float)(2 * rY1));
		}

    public override void DoText (string s, Point3d pOriginal, Point3d p, Angle a)
    {
      textStyle.Apply ();
      // The string is drawn at the origin of a translated and rotated Graphics; the angle is
      // negated because screen y points down.
      g.TranslateTransform ((float) p.x, (float) p.y);
      if (!(a is null))
        g.RotateTransform ((float) -a.degrees);

      g.DrawString (s, cFont, pBrush, 0, 0, cFormat);

      // This clears the entire world transform of g, not just the translation and rotation added
      // above.
      g.ResetTransform ();
    }

    #region GenTransf
    public override void GenTransf (Point3d p1, Point3d p2, double borders, bool centered)
    {
      // Both corners are mapped by _transf only, without the current flip and fit.
      var pTr1 = p1.Clone () * _transf;
      var pTr2 = p2.Clone ();
      pTr2 = pTr2 * _transf;
      DRect b0 = new DRect (pTr1.To2d (), pTr2.To2d ());
      DRect b1 = new DRect (0, 0, width, height);

      // Each call multiplies a new fit into the existing matrix, so repeated calls accumulate;
      // clearing _tTot makes the next transfTot include the new fit.
      tInvertYMatrix = b0.FitTransform (b1, borders, centered, double.NaN, double.NaN).ToTransform3d () * tInvertYMatrix;
			_tTot = null;
		}
		#endregion

		#region Draw Vertices

		public override void Draw(IEnumerable<ColoredVertex3d> coloredVertices)
		{
			// The vertices are materialized once because they are read twice, for points and for
			// colors.
			var vertices = coloredVertices.ToArray();
      PointF[] points = (new Polyg3d(vertices.Select(v => v.p), false, false) * transfTot).Select(p => new PointF((float)p.x, (float)p.y)).ToArray();
      Color[] colors = vertices.Select(v => v.color).ToArray();
      GraphicsPath path = new GraphicsPath();
			path.AddPolygon(points);
      PathGradientBrush gradient = new PathGradientBrush(path);
			// Each vertex gets its own surround color, and the center takes the mean of all of
			// them.
			gradient.CenterColor = colors.MeanColor();
      gradient.SurroundColors = colors;
			g.FillPath(gradient, path);
		}
    #endregion

    public virtual void Dispose ()
    {
    }
  }
}
