/*
 * Plot is an abstract drawing surface: callers draw lines, polygons, text, dimensions and simple
 * solids in model coordinates, and subclasses draw them through a few primitive hooks such as
 * DoMoveTo, DoLineTo, DoPolyg and DoText. Each public call maps points through the current
 * transform when hasTransform is true, merges the mapped points into m_envelope, and then calls
 * the matching Do method. Pen, font, texture, transform and envelope state is kept as a current
 * value plus a stack, so every Push must be matched by a Pop in reverse order. Text measurement
 * uses a static 1x1 bitmap Graphics and a cached Font shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace TeltaZo
{
	public abstract partial class Plot
	{
		#region enums
		/// <summary>
		/// Line style kinds; ToDashStyle maps each kind to a GDI+ DashStyle, and Null falls to the
		/// default Solid.
		/// </summary>
		public enum PenType
		{
			Null,
			Solid,
			Dash,
			Dot,
			DashDot,
			DashDotDot
		}

		public enum HAlignment
		{
			Left,
			Center,
			Right
		}

		public enum VAlignment
		{
			Up,
			Middle,
			Down
		}

		public enum FontWeight
		{
			DontCare,
			Thin,
			ExtraLight,
			UltraLight,
			Light,
			Normal,
			Regular,
			Medium,
			SemiBold,
			DemiBold,
			Bold,
			ExtraBold,
			UltraBold,
			Heavy,
			Black
		}

		/// <summary>
		/// Used by the offset Dimension overload: Ortho adds a short tick across each end of the
		/// measured segment.
		/// </summary>
		public enum DimensionCutStyle
		{
			None,
			Ortho
		}
		#endregion

		#region Classes
		/// <summary>
		/// Saved texture state (name, image, mapping) that PushTexture puts on stackTexture and
		/// PopTexture restores.
		/// </summary>
		public class TextureData
		{
			public string name;
			public Image image;
			public Transform2d transf;
		}

		/// <summary>
		/// Scoped transform: the constructor swaps in a new plot.transf and remembers the old one,
		/// and Dispose puts the old one back, so it is meant for a using block.
		/// </summary>
		public class Transf : IDisposable
		{
			private Plot plot;
			private Transform3d transfPrev;

			internal Transf(Plot plot, Transform3d transf)
			{
				this.plot = plot;
				transfPrev = plot.transf;
				plot.transf = transf;
			}

			public void Dispose()
			{
				plot.transf = transfPrev;
			}
		}

		/// <summary>
		/// Scoped layer: PushLayer runs on construction and PopLayer on Dispose, which keeps the
		/// two calls paired when used in a using block.
		/// </summary>
		public class Layer : IDisposable
		{
			private Plot plot;
			public string name;

			public Layer(Plot plot, string name)
			{
				this.plot = plot;
				this.name = name;
				plot.PushLayer(name);
			}

			public void Dispose()
			{
				plot.PopLayer();
			}
		}

		/// <summary>
		/// Pen state that subclasses store; every Set overload ends in the three-argument Set, so
		/// overriding that one covers all of them.
		/// </summary>
		public abstract class APenStyle
		{
			public abstract Color color { get; set; }
			public abstract PenType type { get; set; }
			public abstract double thickness { get; set; }

			/// <summary>
			/// Solid pen with thickness 0.
			/// </summary>
			public virtual void Set(Color Color)
			{
				Set(Color, PenType.Solid, 0);
			}

			public virtual void Set(Color Color, double Thickness)
			{
				Set(Color, PenType.Solid, Thickness);
			}

			public virtual void Set(Color Color, PenType Type, double Thickness = 0)
			{
				this.color = Color;
				this.type = Type;
				this.thickness = Thickness;
			}

			public virtual void Set(APenStyle pen)
			{
				Set(pen.color, pen.type, pen.thickness);
			}
		}

		public class BrushStyle
		{
			public Color color;
		}

		/// <summary>
		/// Text settings read by Text and MeasureText; size is in drawing units, not points.
		/// </summary>
		public class TextStyle
		{
			/// <summary>
			/// Default face name from a resource lookup; Set(double) and Clear use the same value.
			/// </summary>
			public string name = Plot2014.SolutionResolver.ProcessPane(4678);
			public double size = 1;
			public bool bold;
			public bool italic;
			public Angle angle = new Angle();
			public HAlignment hAlignment = HAlignment.Center;
			public VAlignment vAlignment = VAlignment.Middle;
			public double margins;

			public virtual void Set(double Size)
			{
				Set(Plot2014.SolutionResolver.ProcessPane(4678), Size);
			}

			/// <summary>
			/// Resets bold, italic, angle and margins as well, but keeps both alignments, which
			/// callers such as PushFont set right after.
			/// </summary>
			public virtual void Set(string Name, double Size)
			{
				name = Name;
				size = Size;
				bold = false;
				italic = false;
				angle = new Angle();
				margins = 0;
			}

			public virtual void Clear()
			{
				name = Plot2014.SolutionResolver.ProcessPane(4678);
				size = 1;
				bold = false;
				italic = false;
				angle = new Angle();
				margins = 0;
			}
		}

		/// <summary>
		/// Triangle or quad given as indexes into a point list; vertex[3] below zero, or equal to
		/// vertex[2], marks a triangle. Indexes are stored as short, so they must fit in that
		/// range.
		/// </summary>
		public class Face
		{
			public short[] vertex = new short[4];
			public bool[] visible = new bool[4];

			/// <summary>
			/// Default face: indexes 0,0,0 with no fourth vertex, and all edges visible.
			/// </summary>
			public Face()
			{
				for (int i = 0; i < 4; ++i)
				{
					vertex[i] = 0;
					visible[i] = true;
				}

				vertex[3] = -1;
			}

			/// <summary>
			/// This constructor leaves every visible flag false; pass -1 as v4 for a triangle.
			/// </summary>
			public Face(int v1, int v2, int v3, int v4 = -1)
			{
				vertex[0] = (short)v1;
				vertex[1] = (short)v2;
				vertex[2] = (short)v3;
				vertex[3] = (short)v4;
			}
		}

		public class ColoredVertex3d
		{
			public Point3d p;

			public Color color;
			/// <summary>
			/// The format string comes from a resource lookup; the color is written in HTML form.
			/// </summary>
			public override string ToString()
			{
				return string.Format(Plot2014.SolutionResolver.ProcessPane(4689), p, ColorTranslator.ToHtml(color));
			}
		}
		#endregion

		#region Variables
		/// <summary>
		/// Static, so the measuring bitmap, Graphics and cached Font are shared by every Plot and
		/// created lazily by MeasureText.
		/// </summary>
		private static Image _bmp;
		private static Graphics _gfx;
		private static Font _font;

		private Stack<TextureData> stackTexture = new Stack<TextureData>();
		private Stack<Transform3d> stackTransf = new Stack<Transform3d>();
		/// <summary>
		/// Pen snapshots hold values, not the APenStyle object, because pen is one mutable instance
		/// that Set overwrites.
		/// </summary>
		private Stack<Tuple<Color, PenType, double>> stackPen = new Stack<Tuple<Color, PenType, double>>();
		private Stack<Tuple<string, double, HAlignment, VAlignment>> stackFont = new Stack<Tuple<string, double, HAlignment, VAlignment>>();
		private Stack<Box3d> stackEnvelope = new Stack<Box3d>();

		/// <summary>
		/// Bounds of everything drawn, kept in transformed coordinates and starting as a null box;
		/// the envelope property converts it back to model space.
		/// </summary>
		private Box3d m_envelope = new Box3d(Defs.Null);
		/// <summary>
		/// Last untransformed MoveTo or LineTo target; LineToRel and MoveToRel offset from it and
		/// do nothing while it is still the invalid initial point.
		/// </summary>
		private Point3d _pMoveTo = new Point3d(Defs.Null);
		/// <summary>
		/// Random-line mode set by Random: Line and Polyg then draw wobbly polylines with the step
		/// and turbolence below.
		/// </summary>
		private bool lineRandom;
		private double lineRandomStep;
		private double lineRandomTurbolence;
		#endregion

		public object tag { get; set; }

		public abstract APenStyle pen { get; }

		public abstract TextStyle font { get; }

		protected abstract void DoMoveTo(double x, double y, double z);

		protected abstract void DoLineTo(double x, double y, double z);

		public Plot()
		{
		}

		#region colorEnabled, canDrawConcave, isFake
		/// <summary>
		/// Base surface always reports color on; PushPen(Color, PenType, double) keeps the current
		/// pen color when a subclass returns false.
		/// </summary>
		public virtual bool colorEnabled
		{
			get { return true; }
			set { }
		}

		/// <summary>
		/// When false, PolygConcave triangulates polygons before drawing.
		/// </summary>
		public virtual bool canDrawConcave
		{
			get { return true; }
		}

		public virtual bool isFake
		{
			get { return false; }
		}
		#endregion

		#region Texture
		/// <summary>
		/// Base texture properties hold nothing; subclasses that support textures override them so
		/// the push/pop below has an effect.
		/// </summary>
		public virtual string texture
		{
			get { return null; }
			set { }
		}

		public virtual Image textureBmp
		{
			get { return null; }
			set { }
		}

		public void PushTexture(Image image, Transform2d transf)
		{
			PushTexture(null, image, transf);
		}

		/// <summary>
		/// Saves the current name, image and mapping before setting new ones, so PopTexture in
		/// reverse order restores each level exactly.
		/// </summary>
		public void PushTexture(string name, Image image, Transform2d transf)
		{
			var data = new TextureData();
			data.name = texture;
			data.image = textureBmp;
			data.transf = textureTransf;
			stackTexture.Push(data);

			textureBmp = image;
			textureTransf = transf;
			texture = name;
		}

		public void PopTexture()
		{
			var data = stackTexture.Pop();

			textureBmp = data.image;
			textureTransf = data.transf;
			texture = data.name;
		}

		public virtual Transform2d textureTransf
		{
			get { return null; }
			set { }
		}
		#endregion

		#region Transf
		/// <summary>
		/// Returns a Transf that must be disposed to put the previous transform back.
		/// </summary>
		public Transf Push(Transform3d transf)
		{
			return new Transf(this, transf);
		}
		#endregion

		#region Pen
		/// <summary>
		/// Applies the given pen as it is; colorEnabled is checked only by the Color overload.
		/// </summary>
		public void PushPen(APenStyle pen)
		{
			stackPen.Push(new Tuple<Color, PenType, double>(this.pen.color, this.pen.type, this.pen.thickness));
			this.pen.Set(pen.color, pen.type, pen.thickness);
		}

		public void PushPen(Color color)
		{
			this.PushPen(color, 0);
		}

		public void PushPen(Color color, double thickness)
		{
			this.PushPen(color, PenType.Solid, thickness);
		}

		/// <summary>
		/// With colorEnabled false only type and thickness change, and the color pushed on the
		/// stack is put back on PopPen as before.
		/// </summary>
		public void PushPen(Color color, PenType type, double thickness)
		{
			stackPen.Push(new Tuple<Color, PenType, double>(this.pen.color, this.pen.type, this.pen.thickness));
			var p = this.pen;
			var c = colorEnabled ? color : this.pen.color;
			p.Set(c, type, thickness);
		}

		/// <summary>
		/// Saves the pen without changing it, so code can alter pen freely and undo with PopPen.
		/// </summary>
		public void PushPen()
		{
			stackPen.Push(new Tuple<Color, PenType, double>(this.pen.color, this.pen.type, this.pen.thickness));
		}

		/// <summary>
		/// Stack.Pop throws InvalidOperationException on an empty stack, so every PopPen needs an
		/// earlier PushPen.
		/// </summary>
		public void PopPen()
		{
			var restore = stackPen.Pop();
			this.pen.Set(restore.Item1, restore.Item2, restore.Item3);
		}
		#endregion

		#region Font
		/// <summary>
		/// Saves only name, size and both alignments; PopFont restores those through Set, which
		/// also clears bold, italic, angle and margins.
		/// </summary>
		public void PushFont()
		{
			stackFont.Push(new Tuple<string, double, HAlignment, VAlignment>(font.name, font.size, font.hAlignment, font.vAlignment));
		}

		public void PushFont(string name, double size, HAlignment hAlignment = HAlignment.Left, VAlignment vAlignment = VAlignment.Down)
		{
			stackFont.Push(new Tuple<string, double, HAlignment, VAlignment>(font.name, font.size, font.hAlignment, font.vAlignment));
			font.Set(name, size);
			font.hAlignment = hAlignment;
			font.vAlignment = vAlignment;
		}

		/// <summary>
		/// Keeps the current face; alignments default to Left and Down here, not to the current
		/// ones.
		/// </summary>
		public void PushFont(double size, HAlignment hAlignment = HAlignment.Left, VAlignment vAlignment = VAlignment.Down)
		{
			PushFont(font.name, size, hAlignment, vAlignment);
		}

		public void PushFont(double size)
		{
			PushFont(font.name, size, font.hAlignment, font.vAlignment);
		}

		public void PopFont()
		{
			var restore = stackFont.Pop();
			font.Set(restore.Item1, restore.Item2);
			font.hAlignment = restore.Item3;
			font.vAlignment = restore.Item4;
		}
		#endregion

		#region Transform
		/// <summary>
		/// Pushes a copy, so later edits to transf do not change the saved entry.
		/// </summary>
		public void PushTransf()
		{
			stackTransf.Push(new Transform3d(transf));
		}

		public void PopTransf()
		{
			transf = stackTransf.Pop();
		}

		/// <summary>
		/// Both the saved and the new transform are copies, so the caller's Transform3d is not
		/// shared with the plot.
		/// </summary>
		public void PushTransf(Transform3d transf)
		{
			stackTransf.Push(new Transform3d(this.transf));
			this.transf = new Transform3d(transf);
		}

		/// <summary>
		/// Base surface has no transform: Transform, ReverseTransform and Transformed return points
		/// unchanged until a subclass overrides this.
		/// </summary>
		public virtual bool hasTransform
		{
			get { return false; }
		}

		public virtual void Transform(ref Point3d p)
		{
			if (!hasTransform)
				return;

			p = p.Transformed(transf);
		}

		public virtual void ReverseTransform(ref Point3d p)
		{
			if (!hasTransform)
				return;

			p = p.Transformed(transf.GetReverse());
		}

		/// <summary>
		/// Returns a transformed copy and leaves p as it was.
		/// </summary>
		public virtual Point3d Transformed(Point3d p)
		{
			if (!hasTransform)
				return p;

			var p2 = p.Clone();
			Transform(ref p2);
			return p2;
		}

		/// <summary>
		/// Base getter returns a new identity each time and the setter discards values; subclasses
		/// store the real transform.
		/// </summary>
		public virtual Transform3d transf
		{
			get { return new Transform3d(); }
			set { }
		}
		#endregion

		#region Operations
		public void GenTransf(DRect r, int Border, bool Centered)
		{
			var p1 = new Point3d(r.pMin.x, r.pMin.y);
			var p2 = new Point3d(r.pMax.x, r.pMax.y);
			GenTransf(p1, p2, Border, Centered);
		}

		/// <summary>
		/// Base does nothing; subclasses fit the rectangle p1..p2 into their output with the given
		/// border.
		/// </summary>
		public virtual void GenTransf(Point3d p1, Point3d p2, double Border, bool Centered)
		{
		}

		public virtual double scaleThickness
		{
			get { return 1; }
			set { }
		}

		/// <summary>
		/// Scale of the current transform, or 1 with no transform; scale below checks only that
		/// transf is not null.
		/// </summary>
		public virtual double fullScale
		{
			get { return hasTransform ? transf.GetFullScale() : 1; }
		}

		public virtual void PushLayer(string layer)
		{
		}

		public virtual void PopLayer()
		{
		}

		public virtual double scale
		{
			get { return (transf != null) ? transf.GetFullScale() : 1; }
		}

		/// <summary>
		/// Getter returns a copy mapped back to model coordinates; the setter maps a model box
		/// forward, and null resets to an empty box.
		/// </summary>
		public Box3d envelope
		{
			get
			{
				var env = new Box3d(m_envelope);
				if (hasTransform && !env.isNullEnvelope)
				{
					ReverseTransform(ref env.pMin);
					ReverseTransform(ref env.pMax);
				}

				return env;
			}
			set
			{
				if (value == null)
				{
					m_envelope = new Box3d(Defs.Null);
					return;
				}

				var env = new Box3d(value);
				if (hasTransform && !env.isNullEnvelope)
				{
					env.pMin = env.pMin.Transformed(transf);
					env.pMax = env.pMax.Transformed(transf);
				}

				m_envelope = env;
			}
		}

		/// <summary>
		/// With clear set, the envelope starts empty so the drawing that follows can be measured
		/// alone.
		/// </summary>
		public void PushEnvelope(bool clear = false)
		{
			stackEnvelope.Push(new Box3d(m_envelope));
			if (clear)
				ClearEnvelope();
		}

		/// <summary>
		/// Merges rather than replaces, so the saved outer bounds grow by what was drawn since
		/// PushEnvelope.
		/// </summary>
		public void PopEnvelope()
		{
			m_envelope = stackEnvelope.Pop().merge(m_envelope);
		}

		public void ClearEnvelope()
		{
			m_envelope.Clear();
		}

		public void MoveTo(double x, double y)
		{
			MoveTo(x, y, 0);
		}

		/// <summary>
		/// Stores the untransformed point for relative moves, then draws and records the envelope
		/// with the transformed point.
		/// </summary>
		public void MoveTo(double x, double y, double z)
		{
			_pMoveTo.x = x;
			_pMoveTo.y = y;
			_pMoveTo.z = z;
			var p = new Point3d(x, y, z);
			Transform(ref p);
			DoMoveTo(p.x, p.y, p.z);
			m_envelope.Merge(p);
		}

		public void MoveTo(Point3d p)
		{
			MoveTo(p.x, p.y, p.z);
		}

		public void LineTo(double x, double y)
		{
			LineTo(x, y, 0);
		}

		/// <summary>
		/// Same order as MoveTo, with DoLineTo as the hook.
		/// </summary>
		public void LineTo(double x, double y, double z)
		{
			_pMoveTo.x = x;
			_pMoveTo.y = y;
			_pMoveTo.z = z;
			var p = new Point3d(x, y, z);
			Transform(ref p);
			DoLineTo(p.x, p.y, p.z);
			m_envelope.Merge(p);
		}

		public void LineTo(Point3d p)
		{
			LineTo(p.x, p.y, p.z);
		}

		/// <summary>
		/// Default single segment as a move plus a line; subclasses can draw it in one call.
		/// </summary>
		protected virtual void DoLine(double x1, double y1, double z1, double x2, double y2, double z2)
		{
			DoMoveTo(x1, y1, z1);
			DoLineTo(x2, y2, z2);
		}

		public void LineToRel(double x, double y, double z = 0)
		{
			if (!_pMoveTo.IsValid)
				return;
			LineTo(_pMoveTo.x + x, _pMoveTo.y + y, _pMoveTo.z + z);
		}

		public void MoveToRel(double x, double y, double z = 0)
		{
			if (!_pMoveTo.IsValid)
				return;
			MoveTo(_pMoveTo.x + x, _pMoveTo.y + y, _pMoveTo.z + z);
		}

		/// <summary>
		/// Turned on only when both step and turbolence are above 10e-9; calling with no arguments
		/// turns it off.
		/// </summary>
		public void Random(double step = 0, double turbolence = 0)
		{
			lineRandomStep = step;
			lineRandomTurbolence = turbolence;
			lineRandom = step > 10e-9 && turbolence > 10e-9;
		}

		/// <summary>
		/// Only turns random mode off; its arguments are not read.
		/// </summary>
		public void RandomClose(double step, double turbolence)
		{
			lineRandom = false;
		}

		public void Line2d(Line2d l)
		{
			this.Line2d(l, 0);
		}

		public void Line2d(Line2d l, double z)
		{
			this.Line2d(l.p1, l.p2, z);
		}

		public void Line2d(Point2d p1, Point2d p2)
		{
			this.Line2d(p1, p2, 0);
		}

		public void Line2d(Point2d p1, Point2d p2, double z)
		{
			this.Line(p1.x, p1.y, z, p2.x, p2.y, z);
		}

		public void Line2d(double x1, double y1, double x2, double y2)
		{
			this.Line(x1, y1, 0, x2, y2, 0);
		}

		public void Line2d(double x1, double y1, double x2, double y2, double z)
		{
			this.Line(x1, y1, z, x2, y2, z);
		}

		/// <summary>
		/// In random mode the segment is drawn as a jittered polyline; otherwise both ends are
		/// transformed, merged into the envelope and passed to DoLine.
		/// </summary>
		public void Line(double x1, double y1, double z1, double x2, double y2, double z2)
		{
			if (lineRandom)
			{
				// Cleared during the polyline so the Line2d, MoveTo and LineTo calls inside draw
				// plainly instead of recursing; the finally block turns it back on even if drawing
				// throws.
				lineRandom = false;
				try
				{
					// Random mode works in 2D: z1 and z2 are not read.
					var l = new Line2d(x1, y1, x2, y2);
					// Fixed seed 0, so the same segment gets the same wobble on every redraw.
					var r = new System.Random(0);
					// M maps a local frame whose z axis runs along the segment back to the segment
					// start, so p.z is the distance along the line and p.x, p.y are sideways
					// offsets.
					var M = Transform3d.FromDirection(new Point3d(l.p2 - l.p1)).GetReverse() * Transform3d.Translate(new Point3d(l.p1));
					var Length = l.Length;
					if (Length < lineRandomStep || lineRandomStep < 10e-9)
					{
						Line2d(l);
						return;
					}

					var p = new Point3d();
					MoveTo(new Point3d(l.p1));
					p.z = lineRandomStep;
					// Example: length 10 and step 3 give jittered points at 3, 6 and 9, each off
					// the line by up to half the turbolence, then a final line to the exact end.
					while (p.z < Length)
					{
						p.x = lineRandomTurbolence * r.NextDouble() - lineRandomTurbolence / 2;
						p.y = lineRandomTurbolence * r.NextDouble() - lineRandomTurbolence / 2;
						LineTo(p.Transformed(M));

						p.z += lineRandomStep;
					}
					LineTo(new Point3d(l.p2));
				}
				finally
				{
					lineRandom = true;
				}
				return;
			}
			var p1 = new Point3d(x1, y1, z1);
			var p2 = new Point3d(x2, y2, z2);
			if (hasTransform)
			{
				Transform(ref p1);
				Transform(ref p2);
			}
			m_envelope.Merge(p1);
			m_envelope.Merge(p2);
			DoLine(p1.x, p1.y, p1.z, p2.x, p2.y, p2.z);
		}

		public void Line(Line2d l)
		{
			Line2d(l.p1.x, l.p1.y, l.p2.x, l.p2.y);
		}

		public void Line(Line3d l)
		{
			Line(l.p1.x, l.p1.y, l.p1.z, l.p2.x, l.p2.y, l.p2.z);
		}

		public void Line(Point3d p1, Point3d p2)
		{
			Line(p1.x, p1.y, p1.z, p2.x, p2.y, p2.z);
		}

		public void Line(Point2d p1, Point2d p2)
		{
			Line2d(p1.x, p1.y, p2.x, p2.y);
		}

		/// <summary>
		/// Draws the label centred at the middle of the segment and two lines from the ends that
		/// stop short of it.
		/// </summary>
		protected virtual void DoDimension(Point3d p1Original, Point3d p2Original, Point3d p1, Point3d p2, string text)
		{
			double fontSize = font.size;
			var line = new Line2d(p1Original.p, p2Original.p);
			// A zero-length segment is drawn as a plain line with no text.
			if (Defs.IsZero(line.Length))
			{
				Line2d(line);
				return;
			}

			double length = line.Length;
			Point2d middle = line.Middle;
			PushPen();
			double textWidth = 0;
			if (!string.IsNullOrEmpty(text))
			{
				if (!Defs.IsZero(line.Length))
				{
					Angle angle = line.Angle;
					// Angles between the two limits are turned by 180 degrees so the label keeps
					// the same reading direction.
					if (angle.rad > 1.5707963367948965)
					{
						if (angle.rad < 4.71238897038469)
							angle = angle - Angle.D180;
					}

					PushFont();
					font.hAlignment = HAlignment.Center;
					font.vAlignment = VAlignment.Middle;
					textWidth = MeasureText(text).x;
					// Shrinks the font to fit: text width 40 on a length 20 gives a factor 0.5,
					// and textWidth is then clamped to 20 for the gap below.
					font.size = fontSize * (textWidth > length ? length / textWidth : 1);
					if (textWidth > length)
						textWidth = length;

					var pMiddle = (p1Original + p2Original) / 2;
					Text(text, pMiddle, angle, true);
					PopFont();
				}
			}

			MoveTo(p1Original);
			// Each half stops at PointAt(textWidth / 2) along the line from the middle, leaving a
			// gap for the label; with no text textWidth is 0 and the lines meet at the middle.
			LineTo(new Line3d(new Point3d(middle), p1Original).PointAt(textWidth / 2));
			MoveTo(new Line3d(new Point3d(middle), p2Original).PointAt(textWidth / 2));
			LineTo(p2Original);
			PopPen();
		}

		public void Text(string s, Point2d p, Angle angle = null, bool validate = true)
		{
			Text(s, p.x, p.y, 0, angle, validate);
		}

		public void Text(string s, double x, double y, Angle angle, bool validate = true)
		{
			Text(s, x, y, 0, angle, validate);
		}

		public void Text(string s, double x, double y, double z, Angle angle, bool validate = true)
		{
			Text(s, new Point3d(x, y, z), angle, validate);
		}

		public void Text(string s, double x, double y, bool validate = true)
		{
			Text(s, x, y, 0, null, validate);
		}

		public void Text(string s, double x, double y, double z, bool validate = true)
		{
			Text(s, new Point3d(x, y, z), null, validate);
		}

		/// <summary>
		/// Lays out one label: it keeps text readable, adds its rotated box to the envelope, and
		/// draws marked sections in a smaller raised size.
		/// </summary>
		public void Text(string s, Point3d p, Angle angle = null, bool validate = true)
		{
			// Transforms only the anchor point; DoText gets both the original and the transformed
			// point plus the shared angle.
			void DrawTextPart(string text, Point3d pOriginal)
			{
				var pTransf = pOriginal.Clone();
				if (hasTransform)
					Transform(ref pTransf);
				DoText(text, pOriginal, pTransf, angle);
			}

			if (angle != null)
				angle = angle.Normalized(Angle.NormalizationType.V0_360);

			// With validate set, an angle between 90 and 270 degrees is turned by 180 and Up/Down
			// alignment swapped, then Text is called once more with validate false so it cannot
			// flip again; the finally block puts the caller's alignment back.
			if (validate && transf.hasReverse && angle != null)
			{
				if (angle.rad > Angle.D90.rad)
				{
					if (angle.rad < 3 * Angle.D90.rad)
					{
						var vAlignment = font.vAlignment;
						try
						{
							if (vAlignment == VAlignment.Up)
								font.vAlignment = VAlignment.Down;
							else if (vAlignment == VAlignment.Down)
								font.vAlignment = VAlignment.Up;

							Text(s, p, (angle + Angle.D180).Normalized(Angle.NormalizationType.Pm180), false);
						}
						finally
						{
							font.vAlignment = vAlignment;
						}

						return;
					}
				}
			}

			// Measures with both marker strings removed, so the box matches the text that is
			// shown.
			Point2d size = MeasureText(s.Replace(Plot2014.SolutionResolver.ProcessPane(957), "").Replace(Plot2014.SolutionResolver.ProcessPane(968), ""));

			double tw = size.x;
			double th = size.y;

			var box = new Polyg3d();
			box.AddVertex(0, 0, 0);
			box.AddVertex(tw, 0, 0);
			box.AddVertex(tw, th, 0);
			box.AddVertex(0, th, 0);

			// M moves the box origin to the alignment point and then rotates it; Left and Down
			// need no shift.
			var M = new Transform3d();

			switch (font.hAlignment)
			{
				case HAlignment.Center:
					M = M * new Transform3d(Transform2d.Translate(-tw / 2, 0));
					break;
				case HAlignment.Right:
					M = M * new Transform3d(Transform2d.Translate(-tw, 0));
					break;
			}

			switch (font.vAlignment)
			{
				case VAlignment.Up:
					M = M * new Transform3d(Transform2d.Translate(0, -th));
					break;
				case VAlignment.Middle:
					M = M * new Transform3d(Transform2d.Translate(0, -th / 2));
					break;
			}

			if (angle != null)
				M = M * new Transform3d(Transform2d.Rotate((angle + Angle.D180).Normalized(Angle.NormalizationType.Pm180)));

			box = box.Transformed(M * Transform3d.Translate(p));

			// Adds all four corners, transformed, to the envelope so a rotated label is fully
			// covered.
			for (int i = 0; i < box.Count; ++i)
			{
				var p2 = box[i];
				if (hasTransform)
					Transform(ref p2);
				m_envelope.Merge(p2);
			}

			var savedHAlignment = font.hAlignment;
			if (s.Contains(Plot2014.SolutionResolver.ProcessPane(957)))
			{
				// pdim starts at the left edge of the whole label, since the pieces are drawn one
				// after another with Left alignment.
				var pdim = p.Clone();
				switch (font.hAlignment)
				{
					case HAlignment.Center:
						pdim.x -= tw / 2;
						break;
					case HAlignment.Right:
						pdim.x -= tw;
						break;
				}

				// The caller's horizontal alignment is saved in savedHAlignment and restored at the end.
				font.hAlignment = HAlignment.Left;

				bool ok;
				do
				{
					ok = false;
					var pos = s.IndexOf(Plot2014.SolutionResolver.ProcessPane(957));
					if (pos >= 0)
					{
						var dimens = s.Substring(0, pos);
						if (!string.IsNullOrEmpty(dimens))
						{
							DrawTextPart(dimens, pdim);
							// Next piece starts at this width less 0.2 of the font size.
							pdim.x += MeasureText(dimens).x - font.size * 0.2;
						}

						// Drops the text up to the marker and five characters past its position.
						s = s.Substring(pos + 5);
						pos = s.IndexOf(Plot2014.SolutionResolver.ProcessPane(968));
						if (pos >= 0)
						{
							dimens = s.Substring(0, pos);
							if (!string.IsNullOrEmpty(dimens))
							{
								// The part before the second marker is drawn at 0.8 size and
								// raised: with size 10 it is drawn at size 8, 2.4 higher, then x
								// moves by its width less 4 and size returns to 10.
								font.size *= 0.8;
								pdim.y += font.size*0.3;
								DrawTextPart(dimens, pdim);
								pdim.x += MeasureText(dimens).x - font.size * 0.5;
								pdim.y -= font.size*0.3;
								font.size /= 0.8;
							}

							// Drops the text up to the second marker and six characters past it;
							// the loop repeats while the first marker is still found.
							s = s.Substring(pos + 6);
						}

						ok = true;
					}
				} while (ok);
				// The remaining text after the last marker is drawn from where the pieces ended.
				p = pdim;
			}

			DrawTextPart(s, p);
			font.hAlignment = savedHAlignment;
		}

		/// <summary>
		/// Base draws nothing; subclasses render s at the transformed point p using the current
		/// font.
		/// </summary>
		public virtual void DoText(string s, Point3d pOriginal, Point3d p, Angle Angle)
		{
		}

		public void Dimension(Point2d p1, Point2d p2, string Text)
		{
			Dimension(new Point3d(p1), new Point3d(p2), Text);
		}

		public void Dimension(double x1, double y1, double x2, double y2, string Text)
		{
			Dimension(new Point3d(x1, y1), new Point3d(x2, y2), Text);
		}

		public void DimensionByDecimal(decimal x1, decimal y1, decimal x2, decimal y2, string Text)
		{
			Dimension(new Point3d((double)(x1), (double)(y1), 0),
				new Point3d((double)(x2), (double)(y2), 0), Text);
		}

		/// <summary>
		/// Skips segments shorter than 10e-9; the originals go to DoDimension for layout and the
		/// transformed copies only into the envelope.
		/// </summary>
		public void Dimension(Point3d p1, Point3d p2, string Text)
		{
			Point3d p1Tran = p1.Clone();
			Point3d p2Tran = p2.Clone();

			if (p1Tran.distanceTo(p2Tran) < 10e-9)
				return;

			if (hasTransform)
			{
				Transform(ref p1Tran);
				Transform(ref p2Tran);
			}

			m_envelope.Merge(p1Tran);
			m_envelope.Merge(p2Tran);

			DoDimension(p1, p2, p1Tran, p2Tran, Text);
		}

		/// <summary>
		/// Shifts both ends by offset before measuring and drawing, then adds end ticks if asked.
		/// </summary>
		public void Dimension(Point2d p1, Point2d p2, string Text, Point2d offset, DimensionCutStyle dimensionCutStyle)
		{
			p1 = p1 + offset;
			p2 = p2 + offset;
			var p1Tran = new Point3d(p1);
			var p2Tran = new Point3d(p2);

			if (p1Tran.distanceTo(p2Tran) < 10e-9)
				return;

			if (hasTransform)
			{
				Transform(ref p1Tran);
				Transform(ref p2Tran);
			}

			m_envelope.Merge(p1Tran);
			m_envelope.Merge(p2Tran);

			DoDimension(new Point3d(p1), new Point3d(p2), p1Tran, p2Tran, Text);

			if (dimensionCutStyle == DimensionCutStyle.None)
				return;

			// Ticks are perpendicular to the segment with half-length font.size/2: from (0,0) to
			// (10,0) with size 4 the tick at p1 runs from (0,-2) to (0,2).
			if (dimensionCutStyle == DimensionCutStyle.Ortho)
			{
				var h = font.size/2;
				var delta = p2 - p1;
				var normal = new Point2d(delta.y, -delta.x).Normalized();
				Line(p1 + normal*h, p1 - normal*h);
				Line(p2 + normal*h, p2 - normal*h);
			}
		}

		public virtual void FixedFaceText(string text, Point3d p, Angle angle = null, bool validate = true)
		{
			Text(text, p, angle, validate);
		}

		/// <summary>
		/// Null or empty polygons draw nothing; in random mode each edge goes through Line so it
		/// gets the wobble.
		/// </summary>
		public void Polyg(Polyg3d pol)
		{
			if (pol == null || pol.Count == 0)
				return;

			if (lineRandom)
			{
				foreach (var l in pol.getEdges())
					Line(l);
				return;
			}

			// Draws a transformed copy with the same Smooth and isClosed, so the caller's polygon
			// is not changed.
			var P = new Polyg3d();
			P.Smooth = pol.Smooth;
			P.isClosed = pol.isClosed;
			if (hasTransform)
			{
				foreach (var p in pol)
				{
					var p2 = p.Clone();
					Transform(ref p2);
					P.AddVertex(p2);
					m_envelope.Merge(p2);
				}
			}
			else
			{
				foreach (var p in pol)
				{
					P.AddVertex(p.Clone());
					m_envelope.Merge(p);
				}
			}
			DoPolyg(P);
		}

		/// <summary>
		/// Colors repeat by vertex index modulo their count: two colors over five vertices give
		/// c0,c1,c0,c1,c0. The colored Draw in this class drops the colors and draws the outline.
		/// </summary>
		public void Polyg(Polyg3d polyg, IEnumerable<Color> verticesColor)
		{
			var colors = verticesColor.ToArray();
			var vp = new List<ColoredVertex3d>();
			for (int i = 0; i < polyg.Count;++i )
			{
				vp.Add(new ColoredVertex3d {p = polyg[i], color = colors[i%colors.Length]});
			}

			Draw(vp);
		}

		public void Polyg(Polyg2d pol)
		{
			if (pol == null || pol.Count == 0)
				return;

			Polyg(new Polyg3d(pol, 0));
		}

		public void Polyg(Polyg2d pol, IEnumerable<Color> verticesColor)
		{
			if (pol == null || pol.Count == 0)
				return;

			Polyg(new Polyg3d(pol, 0), verticesColor);
		}

		/// <summary>
		/// Transforms each vertex and adds it to the envelope before calling DoDraw.
		/// </summary>
		public void Draw(PolyTriangle pt)
		{
			PolyTriangle ptTransf = pt;
			if (hasTransform)
			{
				for (int i = 0; i < ptTransf.vVertex.Count; ++i)
				{
					var v = ptTransf.vVertex[i].Clone();
					Transform(ref v);
					m_envelope.Merge(v);
					ptTransf.vVertex[i].Set(v);
				}
			}

			DoDraw(ptTransf);
		}

		/// <summary>
		/// Default draws every triangle through DoPolyg, reusing one three-vertex polygon, so a
		/// DoPolyg override must not keep a reference to it.
		/// </summary>
		protected virtual void DoDraw(PolyTriangle pt)
		{
			var pol = new Polyg3d(3);
			pol.Smooth = true;
			foreach (var tri in pt.vTriangles)
			{
				pol[0].Set(pt.vVertex[tri.i1]);
				pol[1].Set(pt.vVertex[tri.i2]);
				pol[2].Set(pt.vVertex[tri.i3]);
				DoPolyg(pol);
			}
		}

		/// <summary>
		/// Closed polygons repeat the first vertex at the end: four closed vertices give MoveTo v0
		/// then LineTo v1, v2, v3, v0.
		/// </summary>
		protected virtual void DoPolyg(Polyg3d pol)
		{
			if (pol.Count == 0)
				return;

			int c = pol.isClosed ? pol.Count + 1 : pol.Count;
			DoMoveTo(pol[0].x, pol[0].y, pol[0].z);
			for (int i = 1; i < c; ++i)
			{
				var v = pol[i%pol.Count];
				DoLineTo(v.x, v.y, v.z);
			}
		}

		/// <summary>
		/// Colors are dropped here; fewer than three points draws nothing.
		/// </summary>
		public virtual void Draw(IEnumerable<ColoredVertex3d> coloredVertex3d)
		{
			if (coloredVertex3d == null)
				return;

			var p = new Polyg3d(coloredVertex3d.Select(x => x.p), false, false);
			if (p.Count < 3)
				return;

			p.Smooth = true;
			Polyg(p);
		}

		public virtual void DrawGrip(Point3d p)
		{
		}

		protected virtual void DoCircle(Point2d p, double Radius, bool Filled)
		{
			Arc(new Arc(p, Radius), Filled);
		}

		/// <summary>
		/// Approximates the arc with segments of 20 degrees and draws it at z = 0.
		/// </summary>
		public void Arc(Arc _Arc, bool filled)
		{
			var pol = _Arc.ToPolygon(20 * Angle.Deg);
			pol.fill(filled);
			this.Polyg(new Polyg3d(pol, 0));
		}

		public void Circle(double x, double y, double radius, bool filled)
		{
			Circle(new Point2d(x, y), radius, filled);
		}

		/// <summary>
		/// With a transform, the four corners of the bounding square go into the envelope; the
		/// radius is multiplied by scaleThickness and the centre is transformed before DoCircle.
		/// </summary>
		public void Circle(Point2d p, double radius, bool filled)
		{
			if (hasTransform)
			{
				MergeEnvelope(new Point3d(p.x - radius, p.y + radius));
				MergeEnvelope(new Point3d(p.x + radius, p.y + radius));
				MergeEnvelope(new Point3d(p.x - radius, p.y - radius));
				MergeEnvelope(new Point3d(p.x + radius, p.y - radius));
			}

			var r = radius*scaleThickness;
			var c = new Point3d(p, 0);
			Transform(ref c);

			DoCircle(c.p, r, filled);
		}

		/// <summary>
		/// Puts a temporary transform in front of the current one that moves the circle to p and
		/// scales y by radiusY/radiusX, draws a circle of radiusX at the origin, then restores the
		/// old transform. Example: radii 4 and 2 scale y by 0.5.
		/// </summary>
		public void Ellipse(Point2d p, double radiusX, double radiusY, bool filled)
		{
			var m = this.transf;
			this.transf = new Transform3d(Transform2d.Scale(1, radiusY/radiusX) * Transform2d.Translate(p)) * m;

			Circle(0, 0, radiusX, filled);

			this.transf = m;
		}

		public void Arc(Point2d p, double Radius, Angle aStart, Angle aDelta, bool Filled)
		{
			Arc(new Arc(p, Radius, aStart, aDelta), Filled);
		}

		public void Rectangle(Point2d p1, Point2d p2, bool Filled = true)
		{
			Rectangle(new DRect(p1, p2), Filled);
		}

		public void Rectangle(double x1, double y1, double w, double h, bool Filled = true)
		{
			Rectangle(new DRect(x1, y1, x1 + w, y1 + h), Filled);
		}

		/// <summary>
		/// Drawn as a closed counterclockwise polygon with the fill flag set.
		/// </summary>
		public void Rectangle(DRect r, bool Filled = true)
		{
			var pol = r.ToPolyg2d(true);
			pol.counterClockwise(true);
			pol.fill(Filled);
			this.Polyg(pol);
		}

		private void DrawColored(Polyg3d polyg, Point3d p, bool flag = false)
		{
			Draw(polyg, polyg.ConvertToColoredVertex(p), flag);
		}

		/// <summary>
		/// Surfaces that cannot draw concave polygons get a triangulation drawn as triangle faces
		/// through PolyFace.
		/// </summary>
		public void PolygConcave(Polyg3d polyg)
		{
			if (canDrawConcave)
			{
				Polyg(polyg);
			}
			else
			{
				var region = new GenericPolyg3D(polyg.Rot.Clone(), polyg[0]);
				region.Add(polyg, false);
				List<Point3d> v;
				List<Three<int>> t;
				region.GetTriangles(out v, out t);

				var faces = new List<Face>();
				foreach (Three<int> f in t)
				{
					var face = new Face();
					face.vertex[0] = (short)f.v1;
					face.vertex[1] = (short)f.v2;
					face.vertex[2] = (short)f.v3;
					faces.Add(face);
				}
				this.PolyFace(v, faces, false);
			}
		}

		/// <summary>
		/// Draws each face as its own colored polygon; colors are indexed by vertex index, so
		/// verticesColor needs one color per point. A null color list falls back to the plain
		/// PolyFace.
		/// </summary>
		public void PolyFace(List<Point3d> points, List<Face> faces, IEnumerable<Color> verticesColor, bool smooth = false)
		{
			if (verticesColor == null)
			{
				this.PolyFace(points, faces, smooth);
				return;
			}
			var cols = verticesColor.ToList();
			foreach (var face in faces)
			{
				var p = new Polyg3d();
				var col = new List<Color>();
				for (int i = 0; i < 3; ++i)
				{
					p.AddVertex(points[face.vertex[i]]);
					col.Add(cols[face.vertex[i]]);
				}
				// The fourth vertex is added only when it is not negative and differs from the
				// third.
				if (face.vertex.Length != 3)
				{
					if (face.vertex[3] != face.vertex[2] && face.vertex[3] >= 0)
					{
						p.AddVertex(points[face.vertex[3]]);
						col.Add(cols[face.vertex[3]]);
					}
				}

				p.Smooth = true;
				this.Polyg(p, col);
			}
		}

		/// <summary>
		/// Transforms copies of all points and adds them to the envelope once, then lets DoPolyFace
		/// draw faces by index.
		/// </summary>
		public void PolyFace(List<Point3d> points, List<Face> faces, bool smooth = false)
		{
			var vp = new List<Point3d>();
			foreach (var p in points)
			{
				var p1 = p.Clone();
				if (hasTransform)
				{
					Transform(ref p1);
				}
				m_envelope.Merge(p1);
				vp.Add(p1);
			}

			DoPolyFace(vp, faces, smooth);
		}

		/// <summary>
		/// Same rule as above for quads and triangles; each face becomes one DoFace call.
		/// </summary>
		protected virtual void DoPolyFace(List<Point3d> vPoints, List<Face> vFaces, bool smooth = false)
		{
			foreach (var face in vFaces)
			{
				if (face.vertex.Length != 3 && face.vertex[3] != face.vertex[2] && face.vertex[3] >= 0)
					DoFace(vPoints[face.vertex[0]], vPoints[face.vertex[1]], vPoints[face.vertex[2]], vPoints[face.vertex[3]]);
				else
					DoFace(vPoints[face.vertex[0]], vPoints[face.vertex[1]], vPoints[face.vertex[2]], null);
			}
		}

		/// <summary>
		/// Default draws the face as a closed smooth outline through DoPolyg.
		/// </summary>
		protected virtual void DoFace(Point3d p1, Point3d p2, Point3d p3, Point3d p4 = null)
		{
			var pol = new Polyg3d();
			pol.AddVertex(p1);
			pol.AddVertex(p2);
			pol.AddVertex(p3);
			if (p4 != null)
				pol.AddVertex(p4);
			pol.Smooth = true;
			pol.Close();
			DoPolyg(pol);
		}

		/// <summary>
		/// Starts from the 12 vertices and 20 triangles of an icosahedron on the unit sphere; each
		/// level splits every triangle into four using midpoints pushed out to radius 1.
		/// </summary>
		public virtual void Sphere(Point3d p, double radius, int recursionLevel = 1)
		{
			var points = new List<Point3d>();

			var t = (1 + Math.Sqrt(5))/2;

			points.Add(new Point3d(-1, t, 0).Normalized());
			points.Add(new Point3d(1, t, 0).Normalized());
			points.Add(new Point3d(-1, -t, 0).Normalized());
			points.Add(new Point3d(1, -t, 0).Normalized());

			points.Add(new Point3d(0, -1, t).Normalized());
			points.Add(new Point3d(0, 1, t).Normalized());
			points.Add(new Point3d(0, -1, -t).Normalized());
			points.Add(new Point3d(0, 1, -t).Normalized());

			points.Add(new Point3d(t, 0, -1).Normalized());
			points.Add(new Point3d(t, 0, 1).Normalized());
			points.Add(new Point3d(-t, 0, -1).Normalized());
			points.Add(new Point3d(-t, 0, 1).Normalized());

			var faces = new List<Face>();
			faces.Add(new Face(0, 11, 5, -1));
			faces.Add(new Face(0, 5, 1, -1));
			faces.Add(new Face(0, 1, 7, -1));
			faces.Add(new Face(0, 7, 10, -1));
			faces.Add(new Face(0, 10, 11, -1));

			faces.Add(new Face(1, 5, 9, -1));
			faces.Add(new Face(5, 11, 4, -1));
			faces.Add(new Face(11, 10, 2, -1));
			faces.Add(new Face(10, 7, 6, -1));
			faces.Add(new Face(7, 1, 8, -1));

			faces.Add(new Face(3, 9, 4, -1));
			faces.Add(new Face(3, 4, 2, -1));
			faces.Add(new Face(3, 2, 6, -1));
			faces.Add(new Face(3, 6, 8, -1));
			faces.Add(new Face(3, 8, 9, -1));

			faces.Add(new Face(4, 9, 5, -1));
			faces.Add(new Face(2, 4, 11, -1));
			faces.Add(new Face(6, 2, 10, -1));
			faces.Add(new Face(8, 6, 7, -1));
			faces.Add(new Face(9, 8, 1, -1));

			for (int i = 0; i < recursionLevel; ++i)
			{
				List<Face> faces2 = new List<Face>();
				foreach (var tri in faces)
				{
					int v1 = tri.vertex[0];
					int v2 = tri.vertex[1];
					int v3 = tri.vertex[2];
					var p1 = points[v1];
					var p2 = points[v2];
					var p3 = points[v3];
					var pp12 = (p1 + p2).Normalized();
					var pp23 = (p2 + p3).Normalized();
					var pp31 = (p3 + p1).Normalized();

					// New midpoints are added per triangle and not shared, so after one level
					// there are 12 + 60 = 72 points for 80 faces.
					int ip12 = points.Count;
					points.Add(pp12);
					int ip23 = points.Count;
					points.Add(pp23);
					int ip31 = points.Count;
					points.Add(pp31);

					faces2.Add(new Face(v1, ip12, ip31, -1));
					faces2.Add(new Face(ip12, v2, ip23, -1));
					faces2.Add(new Face(ip31, ip23, v3, -1));
					faces2.Add(new Face(ip12, ip23, ip31, -1));
				}

				faces = faces2;
			}

			// The unit sphere is scaled to radius and moved to p before PolyFace applies the plot
			// transform.
			Transform3d m = Transform3d.Scale(radius) * Transform3d.Translate(p);

			List<Point3d> vp = new List<Point3d>();
			foreach (var pp in points)
				vp.Add(pp.Transformed(m));

			PolyFace(vp, faces, true);
		}

		public virtual void Cylinder(Point3d p1, Point3d p2, double radius, bool filled1 = true, bool filled2 = true)
		{
			Cone(p1, p2, radius, radius, filled1, filled2);
		}

		public virtual void Cone(Point3d p1, Point3d p2, double radius, bool filled = true)
		{
			Cone(p1, p2, radius, 0, true, false);
		}

		/// <summary>
		/// Builds side faces between a ring of n = 10 points around p1 and either one apex point or
		/// a second ring around p2.
		/// </summary>
		public virtual void Cone(Point3d p1, Point3d p2, double radius1, double radius2 = 0,
			bool filled1 = true, bool filled2 = true
			)
		{
			int n = 10;
			double step = 2 * Math.PI / n;

			var points1 = new List<Point3d>();
			var points2 = new List<Point3d>();
			var faces = new List<Face>();

			// rot comes from the axis direction, so the unit ring in the xy plane is turned around
			// p1 to p2 before scaling and moving.
			var rot = Transform3d.FromDirection(p2 - p1).GetReverse();
			var t = rot * Transform3d.Scale(radius1) * Transform3d.Translate(p1);
			double a = 0;
			for (int i = 0; i < n; ++i)
			{
				var pp = new Point3d(Math.Cos(a), Math.Sin(a), 0);
				points1.Add(pp.Transformed(t));
				a += step;
			}
			// Apex case: points2 holds only p2, so after AddRange it has index n and each side
			// triangle is (i, i+1, n).
			if (Defs.IsZero(radius2))
			{
				points2.Add(p2);
				for (int i = 0; i < n; ++i)
				{
					int v1 = i;
					int v2 = (i + 1) % n;
					int v3 = n;
					faces.Add(new Face(v1, v2, v3, -1));
				}
			}
			else
			{
				a = 0;
				t = rot * Transform3d.Scale(radius2) * Transform3d.Translate(p2);
				for (int i = 0; i < n; ++i)
				{
					var pp = new Point3d(Math.Cos(a), Math.Sin(a), 0);
					points2.Add(pp.Transformed(t));
					a += step;
				}
				for (int i = 0; i < n; ++i)
				{
					int v1 = i;
					int v2 = (i + 1)%n;
					// Second ring indexes are shifted by n because points2 is appended after the n
					// points of points1.
					int v3 = (i + 1)%n + n;
					int v4 = i + n;
					faces.Add(new Face(v1, v2, v3, v4));
				}
			}

			if (filled1)
				Polyg(new Polyg3d(points1, false, false).Filled(true));
			if (filled2)
			{
				// A single apex point cannot form a cap, so the second cap is drawn only for a
				// ring.
				if (points2.Count >= 3)
					Polyg(new Polyg3d(points2, false, false).Filled(true));
			}

			points1.AddRange(points2);
			PolyFace(points1, faces, true);
		}

		/// <summary>
		/// Default radii are 10% (head) and 3% (shaft) of the length; with length 10 and headLength
		/// 2 the shaft runs 0..8 and the cone 8..10.
		/// </summary>
		public virtual void Arrow3d(Point3d pHead, Point3d pTail, double headLength, double headRadius = double.NaN, 
			double tailRadius = double.NaN)
		{
			double length = pHead.distanceTo(pTail);

			if (double.IsNaN(headRadius))
				headRadius = length*0.1;
			if (double.IsNaN(tailRadius))
				tailRadius = length*0.03;

			var zAxis = (pHead - pTail).Normalized();
			var pTail1 = pTail;
			var pTail2 = pTail1 + zAxis*(length - headLength);
			var pHead1 = pTail2 + zAxis*headLength;

			this.Cylinder(pTail1, pTail2, tailRadius, true, false);
			this.Cone(pTail2, pHead1, headRadius, true);
		}

		public static DashStyle ToDashStyle(PenType Type)
		{
			switch (Type)
			{
				case PenType.Solid:
					return DashStyle.Solid;
				case PenType.Dash:
					return DashStyle.Dash;
				case PenType.Dot:
					return DashStyle.Dot;
				case PenType.DashDot:
					return DashStyle.DashDot;
				case PenType.DashDotDot:
					return DashStyle.DashDotDot;
				default:
					return DashStyle.Solid;
			}
		}
		#endregion

		#region Misc
		/// <summary>
		/// Transforms p first because m_envelope is kept in transformed coordinates.
		/// </summary>
		private void MergeEnvelope(Point3d p)
		{
			Transform(ref p);
			m_envelope.Merge(p);
		}
		#endregion

		/// <summary>
		/// Measures at fontSize directly, with a floor of 0.1, and reuses the cached Font while
		/// name and size are the same.
		/// </summary>
		public static Point2d MeasureText(string text, string fontName, double fontSize)
		{
			if (_gfx == null)
			{
				_bmp = new Bitmap(1, 1);
				_gfx = Graphics.FromImage(_bmp);
			}

			float scale = Math.Max((float)fontSize, 0.1f);
			if (_font == null ||
				(_font.Name != fontName || !Defs.IsZero(_font.Size - scale)))
			{
				_font = new Font(fontName, scale);
			}

			var sz = _gfx.MeasureString(text, _font);
			var res = new Point2d();
			res.x = sz.Width;
			res.y = sz.Height;
			return res;
		}

		/// <summary>
		/// Sizes of 1 or less are measured 100 times larger and divided back: size 0.5 is measured
		/// at 50 and the result divided by 100.
		/// </summary>
		public virtual Point2d MeasureText(string text)
		{
			if (_gfx == null)
			{
				_bmp = new Bitmap(1, 1);
				_gfx = Graphics.FromImage(_bmp);
			}

			int m = (font.size > 1) ? 1 : 100;
			float scale = Math.Max((float)(font.size*m), 0.1f);
			if (_font == null ||
				(_font.Name != font.name || !Defs.IsZero(_font.Size - scale)))
			{
				_font = new Font(font.name, scale);
			}

			var sz = _gfx.MeasureString(text, _font);
			var res = new Point2d();
			res.x = (sz.Width/m);
			res.y = (sz.Height/m);
			return res;
		}
	}
}
