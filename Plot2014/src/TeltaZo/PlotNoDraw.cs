/*
 * A Plot that draws nothing and instead records the bounding box of every point that reaches it,
 * so the extent of a drawing can be measured. Its pen ignores all settings. Transform applies
 * _transf and also adds the result to the box. DoText adds the corners of the measured text box,
 * and Sphere adds the six points at the ends of its axes.
 */
using System;
using System.Drawing;
using System.Linq;

namespace TeltaZo
{
  public partial class PlotNoDraw : Plot, IDisposable
  {
    NoPenStyle penStyle = new NoPenStyle ();
    TextStyle textStyle = new TextStyle ();
    Transform3d _transf = new Transform3d ();
    class NoPenStyle : APenStyle
    {

      public NoPenStyle ()
      {
      }

      public override Color color { get => Statics.DefaultColor; set { } }
      public override PenType type { get => PenType.Solid; set { } }
      public override double thickness { get => 0; set { } }
    }

    public override APenStyle pen => penStyle;
    public override TextStyle font => textStyle;
    public override bool hasTransform => true;

    public override Transform3d transf
    {
      get => _transf;
			set
			{
				_transf = value.Clone ();   // to make it immutable, must use cloned transf
			}
    }
    public override void Transform (ref Point3d p)
    {
      p = p * _transf;
      DoMoveTo (p.x, p.y, p.z);
    }
    public override void ReverseTransform (ref Point3d p)
    {
      p = p * _transf.Inverse ();
    }

    public override Point3d Transformed (Point3d p)
    {
      return p * _transf;
    }

    public override bool isFake => true;

    /// <summary>
    /// Both are null until the first point arrives; after that they are updated in place.
    /// </summary>
    Point3d pMn, pMx;
    public Point3d pMin => pMn;
    public Point3d pMax => pMx;

    /// <summary>
    /// Null before any point is recorded; otherwise it is built from the minimum and maximum x and
    /// y, and z is dropped.
    /// </summary>
    public DRect bounds => pMn == null ? null : new DRect (pMn.x, pMn.y, pMx.x, pMx.y);

    public void Dispose ()
    {
    }

    protected override void DoMoveTo (double x, double y, double z)
    {
      // The first point creates both corners, so the box starts with zero extent.
      if (pMn == null) pMn = new Point3d (x, y, z);
      pMn.x = Math.Min (pMn.x, x); pMn.y = Math.Min (pMn.y, y); pMn.z = Math.Min (pMn.z, z);
      if (pMx == null) pMx = new Point3d (x, y, z);
      pMx.x = Math.Max (pMx.x, x); pMx.y = Math.Max (pMx.y, y); pMx.z = Math.Max (pMx.z, z);
    }
    protected override void DoLineTo (double x, double y, double z)
    {
      DoMoveTo (x, y, z);
    }

    public override void DoText (string s, Point3d pOriginal, Point3d p, Angle Angle)
    {
      var textBox = new Polyg3d ();
      // The box corners come from the measured size; the alignment then shifts the box so the
      // anchor lands on the right edge or center.
      var sz = MeasureText (s);
      double dx = sz.x;
      double dy = sz.y;
      textBox.Add (0, 0, 0);
      textBox.Add (dx, 0, 0);
      textBox.Add (dx, dy, 0);
      textBox.Add (0, dy, 0);

      var ct = new Transform3d ();
      switch (font.hAlignment)
      {
        // Left and Down need no shift. For Center with width 40, x runs from -20 to 20.
        case HAlignment.Center: ct = ct * Transform2d.Translation (-dx / 2, 0).ToTransform3d (); break;
        case HAlignment.Right: ct = ct * Transform2d.Translation (-dx, 0).ToTransform3d (); break;
      }
      switch (font.vAlignment)
      {
        case VAlignment.Middle: ct = ct * Transform2d.Translation (0, -dy / 2).ToTransform3d (); break;
        case VAlignment.Up: ct = ct * Transform2d.Translation (0, -dy).ToTransform3d (); break;
      }
      if (!(Angle is null))
        ct = ct * Transform3d.RotateZ (Angle);

      // The corners are aligned, rotated, moved to pOriginal and finally mapped by the plot
      // transform.
      textBox = textBox * (ct * Transform3d.Translation (pOriginal) * transf);
      foreach (var p_ in textBox)
        DoMoveTo (p_.x, p_.y, p_.z);
    }

    /// <summary>
    /// The sphere is bounded by the six points at ±radius along each axis.
    /// </summary>
    public override void Sphere (Point3d p, double radius, int recursionLevel = 1)
    {
      MoveTo (p.x + radius, p.y, p.z);
      MoveTo (p.x - radius, p.y, p.z);
      MoveTo (p.x, p.y + radius, p.z);
      MoveTo (p.x, p.y - radius, p.z);
      MoveTo (p.x, p.y, p.z + radius);
      MoveTo (p.x, p.y, p.z - radius);
    }


  }
}
