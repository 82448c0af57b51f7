/*
 * Represents a 3D plane by the coefficients of a*x + b*y + c*z + d = 0, built from points, a
 * segment, a polygon or a normal with a point. It projects points and polygons onto the plane,
 * intersects lines with it, measures distances and compares planes within a 1e-8 tolerance. Every
 * coefficient set to the Defs.Null marker means the plane is not valid, and IsValid, Intersect and
 * Project depend on that state. Values are written and read through an ISerializable pair and a
 * ';'-separated text form.
 */
using System.Diagnostics;
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace TeltaZo {
[Serialize("Plane", null, true, 2147483647, false, 0, false, false, false)]
public partial class Plane: ICopyable<Plane>, System.Runtime.Serialization.ISerializable, ISerializableAsValue
{
	public double a;
	public double b;
	public double c;
	public double d;

	public Plane()
	{
	}
	public Plane(SerializationInfo info, StreamingContext context)
	{
		a = info.GetDouble(sc [945]);
		b = info.GetDouble(sc [948]);
		c = info.GetDouble(sc [951]);
		d = info.GetDouble(sc [954]);
	}

	public Plane(double a, double b, double c, double d)
	{
		this.a = a;
		this.b = b;
		this.c = c;
		this.d = d;
	}
	public Plane(Point3d p1, Point3d p2, Point3d p3 = null)
	{
		Set(p1, p2, p3);
	}
	/// <summary>
	/// The segment direction p2 - p1 becomes the normal, so this gives the plane through p1
	/// perpendicular to the segment; the normal is not scaled to unit length.
	/// </summary>
	public Plane(Line3d l)
	{
		a = l.p2.x - l.p1.x;
		b = l.p2.y - l.p1.y;
		c = l.p2.z - l.p1.z;
		d = -(a * l.p1.x + b * l.p1.y + c * l.p1.z);
	}
	public Plane(Polyg3d polyg)
	{
		Point3d p1, p2, p3;
		polyg.GetPlanePars(out p1, out p2, out p3);
		Set(p1, p2, p3);
	}

	public Plane(Point3d normal, Point3d p)
	{
		a = normal.x;
		b = normal.y;
		c = normal.z;
		// The normal is kept as given rather than normalized, so d is scaled by its length.
		d = -(normal.x * p.x + normal.y * p.y + normal.z * p.z);
	}
	public Plane(Plane obj)
	{
		a = obj.a;
		b = obj.b;
		c = obj.c;
		d = obj.d;
	}

	public void Set(Point3d p1, Point3d p2, Point3d p3 = null)
	{
		// Resetting to the null marker first means that if the points are degenerate, the plane
		// stays invalid instead of keeping stale coefficients.
		this.Assign(Defs.Null);
		Debug.Assert(p1 != null);
		if (p1 != null)
			if (p2 != null) {
				if (p3 == null) { // не все точки заданы
					// With only two points, a third point is derived from the horizontal line
					// through p1 and p2 at p1's height; if the two points nearly coincide in XY,
					// p3 stays null and the plane remains invalid.
					Line2d l = new Line2d(p1, p2);
					Debug.Assert(l.Valid);
					if (l.Valid)
						if (l.Length2d() > 1e-8)
							p3 = new Point3d(l.Mul(100).p2, p1.z);
				}

				if (p1 != null)
					if (p2 != null)
						if (p3 != null)	// все точки заданы (p1, p2, p3)
						{
							Point3d ps = (p3 - p2) % (p1 - p2);		// задано уравнение через три точки
					
							Debug.Assert(ps.Length() >= 1e-8);			
							// Collinear points give a near-zero cross product, so another pair of
							// vectors from the same points is tried; if that is also degenerate,
							// the coefficients keep the null marker.
							if (ps.Length() < 1e-8)
								ps = ((p3 + p1) * 2 - p2) % (p1 - p2);

							if (ps.Length() > 1e-8) {
								Point3d pm = ps.Normalized();	//pm - find normalized normal vector to a plane

								a = pm.x;
								b = pm.y;
								c = pm.z;
								d = -(pm * p1); // find as scalar product of normal vector and p1 point
							}
						}
			}
	}


	public static implicit operator Plane(Defs.TNull dummy)
	{
		Plane pl = new Plane();
		pl.Assign(dummy);
		return pl;
	}
	// -------- Copying ------------------------------------------
	public Plane Copy()
	{ 
		return new Plane(this); 
	}
	public void Assign(Defs.TNull dummy)
	{
		a = dummy;
		b = dummy;
		c = dummy;
		d = dummy;
	}

	public void Assign(Plane obj)
	{
		a = obj.a;
		b = obj.b;
		c = obj.c;
		d = obj.d;
	}
	// -------- Manipulations -------------------------------------
	public bool IsValid { get => !a.IsNull() && !b.IsNull() && !c.IsNull() && !d.IsNull(); }

	/// <summary>
	/// Shifts the plane by p: d drops by p·normal. For example, XY(0) = (0,0,1,0) plus (0,0,5)
	/// gives d = -5, the plane z = 5.
	/// </summary>
	public static Plane operator +(Plane Plane, Point3d p) {
		if (Plane != null) {
			Plane l = new Plane(Plane);
			l.d -= p * Plane.Normal;
			return l;
		}
		return null;
	}

	public static Plane operator -(Plane Plane, Point3d p) {
		if (Plane != null) {
			Plane l = new Plane(Plane);
			l.d += p * Plane.Normal;
			return l;
		}
		return null;
	}
	// - - - - - - - - - -
	public Point3d Normal {
		get => new Point3d(a, b, c);
	}

	/// <summary>
	/// These tests use exact zero, so a normal with tiny leftover components does not count as
	/// axis-aligned.
	/// </summary>
	public bool isXY { get => a == 0 && b == 0; }

	public bool isXZ { get => a == 0 && c == 0; }

	public bool isYZ { get => b == 0 && c == 0; }

	// - - - - - - - - - -
	public void Normalize() {
		// The normal is scaled to unit length; a plane with a zero normal is left unchanged.
		double len = Math.Sqrt(a * a + b * b + c * c);
		if (len != 0) {
			a /= len;
			b /= len;
			c /= len;
			d /= len;
		}
	}

	public Plane Normalized {
		get {
			Plane p = new Plane(this);
			p.Normalize();
			return p;
		}
	}

	[Obsolete("Use X()")]
	public double x(double y, double z)
	{ 
		return X(y, z);
	}
	[Obsolete("Use Y()")]
	public double y(double y, double z)
	{ 
		return Y(y, z);
	}
	[Obsolete("Use Z()")]
	public double z(double y, double z)
	{ 
		return Z(y, z);
	}

	public double X(double y, double z) {
		Debug.Assert(a != 0);
		return -(b * y + c * z + d) / a;
	}

	public double Y(double x, double z) {
		Debug.Assert(b != 0);
		return -(a * x + c * z + d) / b;
	}

	/// <summary>
	/// A near-vertical plane (|c| &lt;= 1e-8) has no single Z for a given x,y, so after the assert
	/// the method returns 0.
	/// </summary>
	public double Z(double x, double y) {
		if (Math.Abs(c) > 1e-8)
			return -(a * x + b * y + d) / c;
		else
			Debug.Assert(false);
		return 0;
	}

	public double Z(Point2d p) { 
		return Z(p.x, p.y); 
	}

	public Point3d Project(Point2d p) {
		return Project(new Point3d(p, Z(p)));
	}
	public Point3d Project(Point3d p) {
		if ((p == null) || p.IsNull())
			return Defs.Null;
		// The plane is solved for the coordinate whose coefficient is largest in magnitude, which
		// avoids dividing by a small number. For (0,0,1,-5), c wins and (2,3,9) maps to (2,3,5).
		// When |c| ties |a| or |b|, control falls through to the b or a branch.
		if (Math.Abs(c) > Math.Abs(a))						// c - наибольший
			if (Math.Abs(c) > Math.Abs(b))
				return new Point3d(p.x, p.y, Z(p.x, p.y));
		if (Math.Abs(b) > Math.Abs(a))						// b - наибольший
			return new Point3d(p.x, Y(p.x, p.z), p.z);
		else							// a - наибольший
			return new Point3d(X(p.y, p.z), p.y, p.z);
	}

	public Polyg3d Project(Polyg2d Polyg) {
		Polyg3d polyg = new Polyg3d();
		int pCount = Polyg.Height;
		for (int i = 0; i < pCount; i++)
			polyg.Add(Project(Polyg [i]));
		polyg.IsRing = Polyg.IsRing;
		return polyg;
	}

	/// <summary>
	/// Direction and ring flags are copied first, so the projected polygon keeps the source's
	/// orientation and closure.
	/// </summary>
	public Polyg3d Project(Polyg3d polyg) {
		Polyg3d rpolyg = new Polyg3d();
		rpolyg.CutDirection = polyg.CutDirection;
		rpolyg.IsRing = polyg.IsRing;
		foreach (Point3d p in polyg)
			rpolyg.Add(Project(p));
		return rpolyg;
	}
	

	// - - - - - - - - - - - -
	public Point3d Intersect(Line3d l) {
		return this.Intersect(l.p1, l.p2);
	}
	public Point3d Intersect(Point3d p1, Point3d p2) {
		double x1 = p1.x;
		double y1 = p1.y;
		double z1 = p1.z;
		double x2 = p2.x;
		double y2 = p2.y;
		double z2 = p2.z;

		Point3d Res = new Point3d();
		// det is normal·(p1 - p2); a value near zero means the line is parallel to the plane, so
		// the result is the null marker. The point is on the infinite line and may lie outside the
		// segment p1–p2.
		double det = a * (x1 - x2) + b * (y1 - y2) + c * (z1 - z2);

		if (IsValid && Math.Abs(det) > 1e-8) {
			Res.x = -(b * (x1 * y2 - x2 * y1) + c * (x1 * z2 - x2 * z1) + d * (x1 - x2)) / (a * (x1 - x2) + b * (y1 - y2) + c * (z1 - z2));
			Res.y = (a * (x1 * y2 - x2 * y1) + c * (y2 * z1 - y1 * z2) + d * (y2 - y1)) / (a * (x1 - x2) + b * (y1 - y2) + c * (z1 - z2));
			Res.z = (a * (x1 * z2 - x2 * z1) + b * (y1 * z2 - y2 * z1) + d * (z2 - z1)) / (a * (x1 - x2) + b * (y1 - y2) + c * (z1 - z2));
		} else
			Res = Defs.Null;
		return Res;
	}

	// - - - - - - - - - -
	public double Substitute(Point3d p) {
		return a * p.x + b * p.y + c * p.z + d;
	}

	// ----------- compare -----------
	// - - - - - - - - - -
	public static bool operator == (Plane plane1, Plane plane2) {
		// Both planes are normalized before comparing, so scaled copies are equal. A plane with
		// every sign flipped normalizes to different coefficients and does not compare equal.
		if (((object)plane1 != null) && ((object)plane2 != null)) {
			Plane pl1 = plane1.Normalized;
			Plane pl2 = plane2.Normalized;
			if (Math.Abs(pl1.a - pl2.a) < 1e-8)
				if (Math.Abs(pl1.b - pl2.b) < 1e-8)
					if (Math.Abs(pl1.c - pl2.c) < 1e-8)
						if (Math.Abs(pl1.d - pl2.d) < 1e-8)
							return true;
		} else if ((object)plane1 == null)
			if ((object)plane2 == null)
				return true;
		return false;
	}

	public static bool operator != (Plane Plane1, Plane Plane2) {
		
		return !(Plane1 == Plane2);
	}
	public override bool Equals(object obj) {
		if ((obj == null) || (obj.GetType() != GetType()))
			return false;
		return (this == (Plane)obj);
	}

	public override int GetHashCode() {
		// A constant hash keeps planes that are equal within tolerance in the same bucket.
		return 0;
	}

	// ------ Unload / upload ------
	// - - - - - - - - - -
	public override string ToString() {
		return sc [932] + a.ToString() + sc [935] + b.ToString() + sc [935] + c.ToString() + sc [935] + d.ToString() + sc [942];
	}
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue(sc [945], a);
		info.AddValue(sc [948], b);
		info.AddValue(sc [951], c);
		info.AddValue(sc [954], d);
	}

	
	// - - - - - - - - - -
	string ISerializableAsValue.SerializableValue {
		get => a.ToSt(false) + sc [782] + b.ToSt(false) + sc [782] + c.ToSt(false) + sc [782] + d.ToSt(false);
		set {
			try {
				// The text is split on ';' and parsed with the invariant culture. Any parse or
				// index error is swallowed, leaving the fields read so far changed and the rest as
				// they were.
				string [] s = value.Split(new char [] {';'});
				int i = 0;
				a = s [i++].ToDouble(CultureInfo.InvariantCulture);
				b = s [i++].ToDouble(CultureInfo.InvariantCulture);
				c = s [i++].ToDouble(CultureInfo.InvariantCulture);
				d = s [i++].ToDouble(CultureInfo.InvariantCulture);
			} catch {
			}
		}
	}
	
	// ------ API -------
	// - - - - - - - - - -
	public double Distance(Point3d p) { 
		return Math.Abs(DistanceSgn(p)); 
	}

	public double DistanceSgn(Point3d p) {
		if ((p == null) || p.IsNull())
			return Defs.Null;
		double A = a;
		double B = b;
		double C = c;
		double D = d;
		// Dividing by the normal's length makes the result a true distance even when the
		// coefficients are not unit length. For XY(0) and the point (0,0,-3) it gives -3.
		return (A * p.x + B * p.y + C * p.z + D) / Math.Sqrt(A * A + B * B + C * C);
	}
	// - - - - - - - - - -
	// Maket methods
	public static Plane YZ(double x) { 
		return new Plane(new Point3d(1, 0, 0), new Point3d(x, 0, 0)); 
	}
	public static Plane XZ(double y) { 
		return new Plane(new Point3d(0, 1, 0), new Point3d(0, y, 0)); 
	}
	/// <summary>
	/// Builds the horizontal plane at height z, with coefficients (0,0,1,-z); YZ and XZ do the same
	/// for x and y.
	/// </summary>
	public static Plane XY(double z) { 
		return new Plane(new Point3d(0, 0, 1), new Point3d(0, 0, z)); 
	}
};

}
