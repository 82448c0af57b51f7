/*
 * Draws a rectangular section and its reinforcement to scale inside the control. Init stores the
 * section template, creates the path and coordinate lists used while drawing, then asks WPF to
 * redraw. Each OnRender draws the outline, then the bar layers if the section is reinforced, then
 * a small axis symbol. Every shape is built in section units and passed through scaleMisure, which
 * fits the B by H rectangle into the current ActualWidth and ActualHeight, centres it and flips
 * the vertical axis. Bar positions come from the section's GetReinforcementCoordinate, which fills
 * two lists shared by all layers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xna.Framework;
using IDEcontrols.G2DClass;
using Objects.Section;
using Point = System.Windows.Point;
using Matrix = Microsoft.Xna.Framework.Matrix;

namespace IDEcontrols.Sections
{
	/// <summary>
	/// Logica di interazione per RectangularSectionGraphicView.xaml
	/// </summary>
	public partial class RectangularSectionGraphicView : UserControl
	{
		private RectangularSectionTemplate _sec	= null;
		private G2DPath					rectSec	= null;
		/// <summary>
		/// Bar coordinates for the layer being drawn; updateCoordinateRebar refills them for each
		/// layer and OnRender reads them.
		/// </summary>
		private List<float>				yCoord	= null;
		private List<float>				zCoord	= null;
		private float					maxL;
		private float					maxH;
	
		public RectangularSectionGraphicView()
		{
			InitializeComponent();
		}
		
		#region[ Viewer ]
		/// <summary>
		/// Inizializza il Viewer con la sezione rettangolare
		/// </summary>
		public void Init(RectangularSectionTemplate Sec)
		{
			this._sec	= Sec;
			this.rectSec= new G2DPath();
			this.yCoord	= new List<float>();
			this.zCoord	= new List<float>();
			this.maxL	= _sec.B;
			this.maxH	= _sec.H;

			// Requests a new OnRender so the new section is drawn.
			this.InvalidateVisual();
		}
		
        private static bool IsInDesignMode()
        {
            // In the WPF designer the default value of this property reads true, which lets
            // OnRender skip drawing there.
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }
		#endregion[ Viewer ]
	
		#region[ Funzioni di Disegno ]
		/// <summary>
		/// Maps section coordinates to pixels in place, changing and returning the list passed in.
		/// Comparing H/B with h/w picks whether height or width limits the fit. The section centre
		/// lands on the control centre, and Y is negated so larger section values go up. Example: a
		/// 200x100 control with B = 30 and H = 60 gives 2 &gt; 0.5, so scale = 100/60, and corner
		/// (0,0) maps to (75, 100), the bottom edge.
		/// </summary>
		private List<Point> scaleMisure(List<Point> m)
		{
			float	w	= Convert.ToSingle(this.ActualWidth);
			float	h	= Convert.ToSingle(this.ActualHeight);
			float	mis	= h / w;
			this.maxL	= _sec.B;
			this.maxH	= _sec.H;
			
			if(maxH/maxL > mis)
			{
				float resc = (float)(h/maxH);
				
				for(int ind = 0 ; ind < m.Count ; ind++)
				{
					m[ind] = new Point((m[ind].X-(maxL/2))*resc  + w/2, -((m[ind].Y-(maxH/2))*resc) + h/2);	
				}
			}
			else
			{
				float resc = (float)(w/maxL);
				
				for(int ind = 0 ; ind < m.Count ; ind++)
				{
					m[ind] = new Point((m[ind].X-(maxL/2))*resc  + w/2, -((m[ind].Y-(maxH/2))*resc) + h/2);	
				}
			}
			return m;
		}
		private Point scaleMisure(Point m)
		{
			float	w	= Convert.ToSingle(this.ActualWidth);
			float	h	= Convert.ToSingle(this.ActualHeight);
			float	mis	= h / w;
			this.maxL	= _sec.B;
			this.maxH	= _sec.H;
			
			if(maxH/maxL > mis)
			{
				float resc = (float)(h/maxH);
				
					m = new Point((m.X-(maxL/2))*resc  + w/2, -((m.Y-(maxH/2))*resc) + h/2);	
			}
			else
			{
				float resc = (float)(w/maxL);
				
					m = new Point((m.X-(maxL/2))*resc  + w/2, -((m.Y-(maxH/2))*resc) + h/2);	
			}
			return m;
		}

		private void renderReferenceSystem(DrawingContext dc, float dim)
		{
			FormattedText zchar = new FormattedText("z", System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface("Calibri"), 10, System.Windows.Media.Brushes.Green);
			FormattedText ychar	= new FormattedText("y", System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface("Calibri"), 10, System.Windows.Media.Brushes.Red);
			Vector3 v1;
			Vector3 v2i;
			Vector3 v2ii;
			Vector3 v1i;
			Vector3 v1ii;
			
			// The axis origin is the section centre, which the mapping sends to the control
			// centre.
			Point	o	= scaleMisure(new Point(maxL/2, maxH/2));

			Point	p2	= new Point(o.X + dim,	o.Y);
			Point	p1	= new Point(o.X,		o.Y - dim);
			
			v2i	= new Vector3(Convert.ToSingle(o.X),  Convert.ToSingle(o.Y),  0);
			Vector3 v2	= new Vector3(Convert.ToSingle(p2.X), Convert.ToSingle(p2.Y), 0);
			v1	= new Vector3(Convert.ToSingle(p1.X), Convert.ToSingle(p1.Y), 0);
			
			Vector3 v12	= v2-v2i;
			v12.Normalize();
			// Each arrowhead leg is the axis direction rotated by plus and minus 45 degrees,
			// stepped back from the tip by dim/4; with dim = 20 each leg is 5 pixels long.
			Vector3 v22	= Vector3.Transform(v12, Matrix.CreateRotationZ(Convert.ToSingle(System.Math.PI/4)));
			Vector3 v32	= Vector3.Transform(v12, Matrix.CreateRotationZ(Convert.ToSingle(-System.Math.PI/4)));
			v2i	= v2 - v22*dim/4;
			v2ii= v2 - v32*dim/4;
				
	        Vector3 v11	= v1 - new Vector3(Convert.ToSingle(o.X), Convert.ToSingle(o.Y), 0);
			v11.Normalize();
			Vector3 v21	= Vector3.Transform(v11, Matrix.CreateRotationZ(Convert.ToSingle(System.Math.PI/4)));
			Vector3 v31	= Vector3.Transform(v11, Matrix.CreateRotationZ(Convert.ToSingle(-System.Math.PI/4)));
			v1i	= v1 - v21*dim/4;
			v1ii= v1 - v31*dim/4;

			Pen a	= new Pen(System.Windows.Media.Brushes.Green, 1);
				
	        float w = Convert.ToSingle(this.ActualWidth);
	        float h	= Convert.ToSingle(this.ActualHeight);	
			
			dc.DrawLine(a,o,p2);
			dc.DrawLine(a,p2, new Point(v2i.X, v2i.Y));
			dc.DrawLine(a,p2, new Point(v2ii.X, v2ii.Y));
			
			
			dc.DrawText(zchar, new Point(o.X + dim, o.Y));
			
			// The y axis points up on screen and is drawn in red with a width 2 pen; its label is
			// lifted two text heights above the tip.
			a	= new Pen(System.Windows.Media.Brushes.Red, 2);
			
			dc.DrawLine(a,o,p1);
			dc.DrawLine(a,p1, new Point(v1i.X, v1i.Y));
			dc.DrawLine(a,p1, new Point(v1ii.X, v1ii.Y));
			
		
			dc.DrawText(ychar, new Point(o.X, o.Y- dim - 2*ychar.Height));
		}
		
		
		private void rectangularSectionDraw(DrawingContext dc, System.Windows.Media.Brush fillColor, Pen outline)
		{
			List<Point>	Scheme	= new List<Point>();
			
			Scheme.Add(new Point(0, 0));
			Scheme.Add(new Point(_sec.B, 0));
			Scheme.Add(new Point(_sec.B, _sec.H));
			Scheme.Add(new Point(0, _sec.H));
			
			
			rectSec.points	= scaleMisure(Scheme);
			rectSec.Update(dc, fillColor, outline);
		}
		
		/// <summary>
		/// Empties both shared lists first so they hold only what the section writes for this
		/// layer.
		/// </summary>
		private void updateCoordinateRebar(float L, int Nferri, float diam, float abscissa, bool isYconstant)
		{
			yCoord.Clear();
			zCoord.Clear();
			
			_sec.GetReinforcementCoordinate(ref yCoord, ref zCoord, L, Nferri, diam, abscissa, isYconstant);
		}
		
		
		/// <summary>
		/// Approximates a bar as a 15-sided polygon of radius diam/2 centred at (pz, py) in section
		/// units, then maps it to pixels; pz is the horizontal coordinate.
		/// </summary>
		private void reebarDraw(DrawingContext dc, System.Windows.Media.Brush fillColor, Pen outline, float pz, float py, float diam)
		{
			
			List<Point> pt	= new List<Point>();
			int opt			= 15;
			for(int i = 0 ; i < opt ; i++)
			{
				pt.Add(new Point(pz + diam/2*Convert.ToSingle(Math.Cos(2 * Math.PI * i/opt)),
						         py + diam/2*Convert.ToSingle(Math.Sin(2 * Math.PI * i/opt))));
			}
		
			
			G2DPath rinforzo	= new G2DPath();
			rinforzo.points		= scaleMisure(pt);
			rinforzo.Update(dc, fillColor, outline);
		}
		
		protected override void OnRender(DrawingContext drawingContext)
		{
            if (IsInDesignMode()) 
            	return;
			
			float w		= Convert.ToSingle(this.Width);
			float h		= Convert.ToSingle(this.Height);
			
			Pen esternal = new Pen(System.Windows.Media.Brushes.Black, 2);
                	
			this.rectangularSectionDraw(drawingContext, System.Windows.Media.Brushes.LightGray, esternal);
			
			
			if(_sec.IsReinforced == true)
			{
				System.Windows.Media.Brush rebarColor = System.Windows.Media.Brushes.Black;
				// Top layer: Nsup bars along B - 2*Clat, with H - Csup as the fixed coordinate.
				this.updateCoordinateRebar(_sec.B-2*_sec.Clat, _sec.Nsup, _sec.Dsup, _sec.H - _sec.Csup , true);
				
				for(int i = 0 ; i < yCoord.Count ; i++)
					this.reebarDraw(drawingContext, rebarColor, esternal, zCoord[i], yCoord[i], _sec.Dsup);
				
				
				this.updateCoordinateRebar(_sec.B-2*_sec.Clat, _sec.Ninf, _sec.Dinf, _sec.Cinf , true);
				for(int i = 0 ; i < yCoord.Count ; i++)
					this.reebarDraw(drawingContext, rebarColor, esternal, zCoord[i], yCoord[i], _sec.Dinf);
				
				// Side layers pass isYconstant false and spread over H - Cinf - Csup, using Clat
				// for the left side and B - Clat below for the right; both sides use Nlat and
				// Dlat.
				this.updateCoordinateRebar(_sec.H-_sec.Cinf-_sec.Csup, _sec.Nlat, _sec.Dlat, _sec.Clat , false);
				for(int i = 0 ; i < yCoord.Count ; i++)
					this.reebarDraw(drawingContext, rebarColor, esternal, zCoord[i], yCoord[i], _sec.Dlat);
				
				this.updateCoordinateRebar(_sec.H-_sec.Cinf-_sec.Csup, _sec.Nlat, _sec.Dlat, _sec.B - _sec.Clat , false);
				for(int i = 0 ; i < yCoord.Count ; i++)
					this.reebarDraw(drawingContext, rebarColor, esternal, zCoord[i], yCoord[i], _sec.Dlat);
			}
			
			// The axis symbol is drawn last, with 20-pixel axes, so it lies over the section and
			// bars.
			this.renderReferenceSystem(drawingContext, 20);
			
		}
		#endregion[ Funzioni di Disegno ]
    }
}
