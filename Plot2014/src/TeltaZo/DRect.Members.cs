using System.Collections.Generic;

namespace TeltaZo
{
    public partial class DRect
    {
        /// <summary>Bounding rectangle of the points (null when there are none).</summary>
        public DRect(IEnumerable<Point2d> points) : this(Defs.Null)
        {
            DRect r = Null();
            foreach (Point2d p in points) r = r | p;
            pMin = r.pMin; pMax = r.pMax;
        }

        public double Width => width;
        public double Height => height;
        public (double W, double H) Size => (width, height);
        public DRect Union(DRect r) => this | r;
        public DRect Concat(DRect r) => this | r;
        public DRect Intersection(DRect r) => this & r;
        public bool IsNull() => isNull;
        public bool IsPointInside(Point2d p) => Contains(p);
        public Polyg2d ToPolyg2d(bool filled) => ToPolyg(filled);
        /// <summary>Widens the rectangle by dx and dy on every side.</summary>
        public void ExpandByMax(double dx, double dy) => Inflate(dx, dy);

        /// <summary>Transform that fits this rectangle into target, leaving border around it.</summary>
        public Transform2d FitTransform(DRect target, double border, bool centered, double scaleMin, double scaleMax) =>
            Transform2d.Reposition(this, target, border, centered, scaleMin, scaleMax);
        public Transform2d Fit(DRect target, double border, bool centered) => FitTransform(target, border, centered, double.NaN, double.NaN);
        public Transform2d EpsBounds(DRect target, double border, bool centered) => Fit(target, border, centered);
    }

    /// <summary>World-to-device mapping of a 2D plot.</summary>
    public class Viewport2d
    {
        public readonly Transform2d transform;
        public Viewport2d(Transform2d transform) { this.transform = transform; }
    }

    public partial class Transform2d
    {
        public Viewport2d ToViewport() => new Viewport2d(this);
    }

    /// <summary>Options of a bitmap plot.</summary>
    public class PlotOptions
    {
        public System.Drawing.Color BackColor = System.Drawing.Color.White;
    }

    public partial class PlotBitmap
    {
        public PlotBitmap(System.Drawing.Bitmap bmp, PlotOptions options) : this(bmp, options.BackColor) { }
    }

    public partial class PlotGraphics
    {
        public System.Drawing.Graphics Graphics => g;
        /// <summary>Maps world coordinates through the fit transform onto the surface.</summary>
        public void PlotRegion(Transform2d fit)
        {
            tInvertYMatrix = fit.ToTransform3d() * tInvertYMatrix;
            _tTot = null;
        }
        public Viewport2d Viewport { set => PlotRegion(value.transform); }
    }

    public partial class PlotNoDraw
    {
        /// <summary>Extent of everything drawn so far.</summary>
        public DRect rectangle => envelope;
    }
}
