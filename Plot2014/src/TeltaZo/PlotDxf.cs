using System;
using System.Collections.Generic;
using System.Drawing;
using netDxf;
using netDxf.Tables;
using netDxf.Entities;
using netDxf.Units;

namespace TeltaZo
{
	/// <summary>
	/// This object can be used to draw a DXF plot on an in-memory Bitmap.
	/// </summary>
	public partial class PlotBitmap : PlotGraphics, IDisposable
	{	Bitmap	bitmap;

		/// <summary>
		/// Create a new PlotBitmap object. The 'bkColor' parameter is needed to re-initialize
		/// the bitmap in order to accept, then, transparency, for PNG images.
		/// </summary>
		public PlotBitmap(Bitmap bmp, Color bkColor) : base(Graphics.FromImage(bmp), bmp.Width, bmp.Height)
		{	bitmap = bmp;
			// Color.Empty leaves the bitmap as it is; any other colour, transparent included,
			// clears it first.
			if (bkColor != Color.Empty)
			{	g.Clear(bkColor);
			}
		}

		public override void Dispose()
		{	GC.SuppressFinalize(this);
			if (g != null)
			{	g.Dispose();
				// Only the Graphics object is released; the bitmap handed in stays with the
				// caller.
				g = null;
			}
		}

	}

	/// <summary>
	/// This object can be used to draw a DXF plot on a DXF document.
	/// </summary>
	public class PlotDxf : Plot, IDisposable
	{	const double					textSize = 1;
		DxfDocument						dxf;
		string							fileName;
		bool							isBinary;
		FontStyle						fontStyle;
		PenStyle						penStyle;
		//
		Transform3d						transform = new Transform3d();
		// Scale factor of pen thickness.
		// Default value is 1.
		double							thicknessScale = 1;
		// Stack of layer names (the first in the stack is the basic layer).
		Stack<string>					layerStack = new Stack<string>();
		// Dictionary of layers. 
		Dictionary<string,netDxf.Tables.Layer>		layers = new Dictionary<string,netDxf.Tables.Layer>();
		// Bounding box of the plotted elements.
		Point3d							minPoint;
		Point3d							maxPoint;
		//
		Polyg3d							curPolyg;// Current polygon.
		bool							fill = true;

		/// <summary>
		/// State if polygons are to be output fully filled with color;
		/// default value: 'true'. Since many DXF visualizers are not
		/// equipped with the transparency feature, this is the only
		/// way to let appear polygons and triangle meshes filled when
		/// they super several.
		/// </summary>
		public bool fillPolygs
		{	get { return fill; }
			set { fill = value; }
		}

		public PlotDxf()
		{	// construct the object
			fontStyle = new FontStyle(this);
			penStyle = new PenStyle(this);
			dxf = new DxfDocument();
			dxf.DrawingVariables.LUnits = LinearUnitType.Decimal;
			dxf.DrawingVariables.PLineGen = true;
			dxf.DrawingVariables.LUprec = 1;
		}

		/// <summary>
		/// Constructor with the output file.
		/// </summary>
		public PlotDxf(string filename, bool isBinary): this()
		{	fileName = filename;
			this.isBinary = isBinary;
		}

		#region IDisposable Members

		public void Dispose()
		{	FlushPolyg(false);// closes the polyline still open.
			// Fit the view to the bounding box of the drawing.
			// Fitting the view happens only if at least one point went through UpdateExtent; with
			// nothing drawn the viewport keeps its defaults and the file is still saved.
			if (minPoint != null)
			{	if (maxPoint != null)
				{	double dimX = maxPoint.x - minPoint.x, dimY = maxPoint.y - minPoint.y;
					const double eps = 2.0;
					VPort t = dxf.Viewport;
					// View height covers the full Y extent, or half the X extent when that is
					// larger; e.g. a 200 x 50 drawing gets a height of max(100, 50) = 100.
					t.ViewHeight = Math.Max(dimX / eps, dimY);
					// The centre is the middle of the bounding box, with X moved left by half the
					// viewport aspect ratio; e.g. box X 0..200 and aspect 1.5 give a centre X of
					// 100 - 0.75 = 99.25.
					t.ViewCenter = new Vector2(
						(minPoint.x + maxPoint.x) / 2 - t.ViewAspectRatio / eps, (minPoint.y + maxPoint.y) / 2);
			}	}

			// DXF file generation.
			bool saved = dxf.Save(fileName, isBinary);
			// Once saved the document is released, so any drawing call after Dispose fails on the
			// null document.
			dxf = null;
		}

		#endregion

		#region Properties

		/// <see cref="Plot"/>
		public override TextStyle font
		{	get { return fontStyle; }
		}
		/// <see cref="Plot"/>
		public override APenStyle pen
		{	get { return penStyle; }
		}
		/// <see cref="Plot"/>
		public override Transform3d transf
		{	get { return transform; }
			set { transform.Set(value); }
		}
		/// <see cref="Plot"/>
		public override bool hasTransform
		{	get { return true; }
		}
		/// <see cref="Plot"/>
		public override double scaleThickness
		{	get { return thicknessScale; }
			set { thicknessScale = value; }
		}

		/// <summary>
		/// Linetype scale, applied to every dashed line.
		/// The base value is 1.0.
		/// </summary>
		public double lineTypeScale
		{	set { dxf.DrawingVariables.LtScale = value; }
			get { return dxf.DrawingVariables.LtScale; }
		}

		#endregion

		#region Layers management

		public override void PushLayer(string name)
		{	FlushPolyg(true);
			// A name pushed again reuses the Layer object already stored under it, so every entity
			// with that name shares one layer.
			layerStack.Push(name);// push new layer
			// Create separate layer, if not existing:
			if (!layers.ContainsKey(name))
			{	netDxf.Tables.Layer l = new netDxf.Tables.Layer(name);
				layers.Add(name, l);
			}
		}

		public override void PopLayer()
		{	FlushPolyg(true);
			if (layerStack.Count == 0)
				throw new Exception(Messages.Get(1115));
			string l = layerStack.Pop();
		}

		#endregion

		#region Entity output administration

		// Differently from other implementations, handles layers and polygon finalization
		private void AddEntity(EntityObject entity, bool setLineType)
		{	// Assegna il colore
			EntityObject ent = entity;
			{	Color col = penStyle.color;
				ent.Color = AciColor.FromTrueColor(col.ToArgb());}

			// Assegna il layer
			if (layerStack.Count > 0)
			{	entity.Layer = layers[layerStack.Peek()];}

			// Assegna il tipo di linea
			if (setLineType) {switch (penStyle.type) {
			case PenType.Dot:
			{	entity.LineType = LineType.Dot;}
				break;
			case PenType.Dash:
			{	entity.LineType = LineType.Dashed;}
				break;
			case PenType.DashDot:
			case PenType.DashDotDot:
			{	entity.LineType = LineType.DashDot;}
				break;}}

			dxf.AddEntity(entity);
		}

		// Finalize a polygon.
		private void FlushPolyg(bool keepLastPoint)
		{	if (curPolyg == null)
				return;// empty polygon
			// A polygon that holds only its starting point produces no entity, so a MoveTo with no
			// LineTo writes nothing.
			if (curPolyg.Count >= 2)
				OutputPolyg(curPolyg);
			// Keeping the last point lets the path go on from the same position under the new pen,
			// colour or layer, so there is no gap between the two entities.
			if (keepLastPoint)
			{	Polyg3d next = new Polyg3d();
				// GetRight with index 0 is used here to take the last point of the current polygon
				// as the start of the next one.
				next.Add(DaltaraUti.GetRight<Point3d>(curPolyg, 0));
				curPolyg = next;
			}
			else
				curPolyg = null;// just destroy current unfinalized polygon.
		}

		// Differently from other implementations, handles polygon filling and layers.
		private void OutputPolyg(Polyg3d op)
		{	EntityObject result = null;

			// Line, Polyline or LwPolyline
			if (op.Count == 2)
			{	Line line = new Line();
				// A two point segment is written as a Line whose pen width goes into its
				// Thickness, while 2D polylines carry the width on each vertex instead.
				line.Thickness = penStyle.width;
				Point3d p = op[0];
				line.StartPoint = new Vector3(p.x, p.y, p.z);
				p = op[1];
				line.EndPoint = new Vector3(p.x, p.y, p.z);
				AddEntity(line, true);
			}
			else if (op.is3d)
			{	Polyline pl3d = new Polyline();
				foreach (Point3d p in op)
				{	PolylineVertex v = new PolylineVertex(p.x, p.y, p.z);
					pl3d.Vertexes.Add(v);
				}
				pl3d.IsClosed = op.closed;
				AddEntity(pl3d, true);
				// Only polylines are kept as a result; a two point Line never gets a hatch, even
				// if the polygon is marked filled.
				result = pl3d;
			}
			else// lightweight polyline
			{	LwPolyline pl = new LwPolyline();
				foreach (Point3d p in op)
				{	LwPolylineVertex v = new LwPolylineVertex(p.x, p.y, p.z);
					v.StartWidth = penStyle.width;
					v.EndWidth = v.StartWidth;
					pl.Vertexes.Add(v);
				}
				pl.IsClosed = op.closed;
				AddEntity(pl, true);
				result = pl;
			}

			// Separate hatch object to fill the polygon on a DXF file.
			if (fillPolygs)
			{	if (op.filled && result != null)
				{	List<EntityObject> boundaryEntities = new List<EntityObject>();
					boundaryEntities.Add(result);
					// The solid hatch is a separate entity whose boundary is the polyline just
					// added, so the outline and the fill both appear in the file.
					HatchBoundaryPath boundary = new HatchBoundaryPath(boundaryEntities);
					Hatch h = new Hatch(HatchPattern.Solid, true);
					h.BoundaryPaths.Add(boundary);
					Color col = pen.color;
					h.Color = AciColor.FromTrueColor(col.ToArgb());
					// Set the layer.
					if (layerStack.Count > 0)
					{	h.Layer = layers[layerStack.Peek()];}
					AddEntity(h, true);
		}	}	}

		#endregion

		#region Drawing methods

		/// <see cref="Plot"/>
		protected override void DoLineTo(double x, double y, double z)
		{	if (curPolyg == null)
				throw new Exception(Messages.Get(1154));// operation out of state
			curPolyg.Add(new Point3d(x, y, z));
			UpdateExtent(x, y, z);
		}

		// Updates the bounding rectangle.
		private void UpdateExtent(double x, double y, double z)
		{	if (minPoint == null)
				minPoint = new Point3d(x, y, z);
			if (minPoint.x > x)
			{	minPoint.x = x;}
			if (minPoint.y > y)
			{	minPoint.y = y;}
			if (minPoint.z > z)
			{	minPoint.z = z;}

			if (maxPoint == null)
				maxPoint = new Point3d(x, y, z);
			if (maxPoint.x < x)
			{	maxPoint.x = x;}
			if (maxPoint.y < y)
			{	maxPoint.y = y;}
			if (maxPoint.z < z)
			{	maxPoint.z = z;}
		}

		/// <see cref="Plot"/>
		protected override void DoMoveTo(double x, double y, double z)
		{	FlushPolyg(false);// closes the previously opened polyline and create a new empty one.
			curPolyg = new Polyg3d();
			curPolyg.Add(new Point3d(x, y, z));
			UpdateExtent(x, y, z);
		}

		/// <see cref="Plot"/>
		protected override void DoPolyg(Polyg3d pol)
		{	FlushPolyg(false); // closes the previously opened polyline.
			foreach (Point3d p in pol)
			{	{UpdateExtent(p.x, p.y, p.z);}
			}
			OutputPolyg(pol);
		}

		/// <see cref="Plot"/>
		public override void DoText(string s, Point3d pOriginal, Point3d p, Angle angle)
		{	// Check user's style:
			netDxf.Tables.TextStyle style = new netDxf.Tables.TextStyle(font.name);

			// check size:
			double textHeight = font.size *
				transf.scale * textSize;

			// Check rotation:
			Angle theta = angle ?? new Angle();
			Angle c = theta;
			Point3d xl = p;

			// Change of datum point for top aligned text
			if (font.vAlignment == VAlignment.Up)
			{	double correction = textHeight * 0.3;
				xl.x += c.sin * correction;
				xl.y += -c.cos * correction;
			}

			// Output of the text element.
			netDxf.Entities.Text es = new netDxf.Entities.Text(s, new Vector3(xl.x, xl.y, xl.z), textHeight, style);
			// MiddleCenter is the alignment used when the horizontal or vertical alignment matches
			// none of the cases below.
			es.Alignment = TextAlignment.MiddleCenter;
			es.Rotation = c.degrees;
			HAlignment hAlign = font.hAlignment;
			switch (hAlign)
			{	case HAlignment.Left:
				switch (font.vAlignment)
	 			{	case VAlignment.Up:
				 {es.Alignment = TextAlignment.TopLeft;}break;
				case VAlignment.Middle:
				 {es.Alignment = TextAlignment.MiddleLeft;};break;
				case VAlignment.Down:
				 {es.Alignment = TextAlignment.BottomLeft;};break;}
				break;
			case HAlignment.Center:
			switch (font.vAlignment)
			{	case VAlignment.Up:	{es.Alignment = TextAlignment.TopCenter;};break;
				case VAlignment.Middle:{es.Alignment = TextAlignment.MiddleCenter;};break;
				case VAlignment.Down:	{es.Alignment = TextAlignment.BottomCenter;};break;
				}
				break;
			case HAlignment.Right:
			switch (font.vAlignment)
				{	case VAlignment.Up:	{es.Alignment = TextAlignment.TopRight;};break;
				case VAlignment.Middle:{es.Alignment = TextAlignment.MiddleRight;};break;
					case VAlignment.Down:	{es.Alignment = TextAlignment.BottomRight;};break;
				}
				break;
			}

			// Text keeps the continuous line type, because dash patterns are set only for lines
			// and polylines.
			AddEntity(es, false);
		}

		#endregion

		#region Font and pen declaration

		// Font.
		private class FontStyle : TextStyle
		{	private PlotDxf plot;
	
			internal FontStyle(PlotDxf plot)
			{	this.plot = plot;}

			public override void Set(string Name, double size)
			{	base.Set(Name, size);}
		}

		// Pen.
		private class PenStyle : APenStyle
		{	private PlotDxf plot;
			internal double width = 0;// Spessore correntemente in uso (sempre positivo).
			private Color penColor = Color.Black;
			private PenType penType = PenType.Solid;
	
			internal PenStyle(PlotDxf plot)
			{	this.plot = plot;}

			public override Color color
			{	set
				{	if (penColor == value)
						return;// no change
					// Changing the colour ends the current entity first, so points drawn before
					// the change keep the old colour.
					plot.FlushPolyg(true);// closes the previously opened polyline
					penColor = value;}
				get { return penColor; }
			}

			public override double thickness
			{	set
				{	if (DaltaraUti.IsZero(thickness - value))
						return;// no change
					plot.FlushPolyg(true);// closes the previously opened polyline
					// The stored width already includes the thickness scale and the transform
					// scale, so changing either of them later leaves this width as it is.
					width = value * plot.scaleThickness * plot.transf.scale;}
				get
				{	// Thickness 0 means 'thinnest pen width available'
					// The getter divides the scaling out again; e.g. thickness 2 with scale 0.5
					// and transform scale 3 stores a width of 3 and reads back 2.
					return DaltaraUti.IsZero(width) ? 0 : width /
						(plot.scaleThickness * plot.transf.scale);
				}}

			public override PenType type
			{	set { if (penType != value) { plot.FlushPolyg(true); penType = value;}} // closes the previously opened polyline
				get { return penType; }
			}

			public override void Set(Color color, PenType type, double thickness = 0)
			{	this.color = color;
				this.type = type;
				// This assignment skips the flush done by the thickness setter, so a width change
				// made here also applies to the polygon still open.
				width = thickness * plot.scaleThickness * plot.transf.scale;// normalization
			}
		}

		#endregion	
	}
}
