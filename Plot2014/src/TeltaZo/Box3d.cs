using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace TeltaZo
{
    /// <summary>
    /// Box3d: bounding box class
    /// </summary>
    public partial class Box3d : ICopyable<Box3d>, System.Runtime.Serialization.ISerializable
    {
		[Serialize()] public Point3d		pMin = new Point3d();
		[Serialize()] public Point3d		pMax = new Point3d();
        /// <summary> Default constructor, Point3d constructors set to (0,0,0) </summary>
        public Box3d() {}

        // Serializable constructor
        public Box3d(SerializationInfo info, StreamingContext context)
        {
			// Keys match GetObjectData; the values are read as stored, with no Normalize call.
			pMin.x  = info.GetDouble("xm");
			pMin.y  = info.GetDouble("ym");
			pMin.z  = info.GetDouble("zm");
			pMax.x = info.GetDouble("xM");
			pMax.y = info.GetDouble("yM");
			pMax.z = info.GetDouble("zM");
		}

        /// <summary> Copy constructor </summary>
        /// <param name="Box3d">Box3d to copy </param>
        public Box3d(Box3d b)
		{
			// Corners are copied so the new box shares no Point3d with b, then normalized so min
			// is below max.
			this.pMin = b.pMin.Copy();
			this.pMax = b.pMax.Copy();
			this.Normalize();
		}

		/// <summary>
		/// Constructor in empty state.
		/// </summary>
		/// <param name="Null"></param>
		public Box3d(Defs.TNull Null)
		{
			this.pMin.x = Null;
			this.pMin.y = Null;
			this.pMin.z = Null;
			this.pMax.x = Null;
			this.pMax.y = Null;
			this.pMax.z = Null;
		}

		/// <summary>
		/// Constructor di un box dai voalori di min e max
		/// </summary>
		/// <param name="xMin"></param>
		/// <param name="yMin"></param>
		/// <param name="zMin"></param>
		/// <param name="xMax"></param>
		/// <param name="yMax"></param>
		/// <param name="zMax"></param>
		public Box3d(double xMin, double yMin, double zMin, double xMax, double yMax, double zMax)
		{
			this.Set (xMin, yMin, zMin, xMax, yMax, zMax);
			this.Normalize();
		}

		/// <summary>
		/// Constructor con un solo Point3d: viene inglobato
		/// </summary>
		/// <param name="p"></param>
		public Box3d (Point3d p)
		{
			// Uses Point3d's bool conversion; a false point yields a cleared box with every
			// coordinate Defs.Null.
			if (p)
			{
				this.pMin = p.Copy();
				this.pMax = p.Copy();
			}
			else
				this.Clear();
		}

		/// <summary>
		/// Constructor dai valori di un Point3d e delle dimensioni nelle tre direzioni [wx;wy;wz]
		/// </summary>
		/// <param name="p"></param>
		/// <param name="wx"></param>
		/// <param name="wy"></param>
		/// <param name="wz"></param>
		public Box3d(Point3d p, double wx, double wy, double wz)
		{
			// Widths are added as given; negative widths leave pMax below pMin since there is no
			// Normalize call.
			this.pMin = p.Copy();
			this.pMax.x = this.pMin.x + wx;
			this.pMax.y = this.pMin.y + wy;
			this.pMax.z = this.pMin.z + wz;
		}

		/// <summary>
		/// Constructor: avendo due Point3d crea il box che li comprende entrambi
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		public Box3d(Point3d p1, Point3d p2)
		{
			// With one point missing the box collapses onto the other; with both missing the
			// default (0,0,0) points stay.
			if (p1 != null && p2 != null)
			{
				this.pMin = p1.Copy();
				this.pMax = p2.Copy();
			}
			else if (p1 != null)
			{
				this.pMin = p1.Copy();
				this.pMax = p1.Copy();
			}
			else if (p2 != null)
			{
				this.pMin = p2.Copy();
				this.pMax = p2.Copy();
			}
			this.Normalize();
		}

		/// <summary>
		/// Constructor dall'oggetto DRect
		/// </summary>
		/// <param name="r"></param>
		public Box3d(DRect r)
		{
			// A flat rectangle maps to z = 0 on both corners, so the box has zero depth.
			this.pMin.x = r.pMin.x;
			this.pMin.y = r.pMin.y;
			this.pMin.z = 0;
			this.pMax.x = r.pMax.x;
			this.pMax.y = r.pMax.y;
			this.pMax.z = 0;
		}

		/// <summary> Costruttore di conversione da TNull </summary>
		/// <param name="null">NULL</param>
		/// <returns></returns>
		public static implicit operator Box3d(Defs.TNull @null) { return new Box3d(@null); }

		/// <summary> Copy function </summary>
		/// <returns>The copy of the object </returns>
		public Box3d Copy() { return new Box3d(this); }

		/// <summary> Equal to conversion to bool </summary>
		/// <returns> true if box is inflated, it doesn't contains a line or something equivalent as shapes whose values for max and min respectively
		/// are equals on two axis, false otherwise </returns>
		public static implicit operator bool(Box3d b) { return !b.isEmpty; }

		/// <summary> Equal to conversion to DRect </summary>
		/// <returns>DRect with values of max and min Points</returns>
		public static implicit operator DRect(Box3d b) { return new DRect(b.pMin.x, b.pMin.y, b.pMax.x, b.pMax.y); }

		/// <summary> Retruns the DRect with values of max and min Points </summary>
		public DRect rect { get { return new DRect (pMin.x, pMin.y, pMax.x, pMax.y); } }

		/// <summary> Sets the Box</summary>
		/// <param name="xMin">min x approcimation</param>
		/// <param name="yMin">min y approcimation</param>
		/// <param name="zMin">min z approcimation</param>
		/// <param name="xMax">max x approcimation</param>
		/// <param name="yMax">max y approcimation</param>
		/// <param name="zMax">max z approcimation</param>
		public void Set(double xMin, double yMin, double zMin, double xMax, double yMax, double zMax)
		{
			pMin.x = xMin;
			pMin.y = yMin;
			pMin.z = zMin;
			pMax.x = xMax;
			pMax.y = yMax;
			pMax.z = zMax;
		}

		/// <summary> Clean the Box </summary>
		public void Clear()
		{
			// Clear sets the Null marker, unlike SetEmpty which puts every coordinate at 0.
			pMin.x = pMin.y = pMin.z = pMax.x = pMax.y = pMax.z = Defs.Null;
		}

		/// <summary> Sets the box to an empty plane </summary>
		public void SetEmpty()
        {
            pMin.x = pMin.y = pMin.z = pMax.x = pMax.y = pMax.z = 0;
        }

        /// <summary> Normalizza il box ottenendo pMin = (Xmin, Ymin, Zmin) e pMax = (Xmax, Ymax, Zmax)
        /// per es. se pMin = (10, 10, 0) e pMax = (0, 0, 10) dopo Normalize() i Punti saranno:
        /// pMin = (0, 0, 0) e pMax = (10, 10, 10) </summary>
        public void Normalize()
		{
			// The bool conversion is !isEmpty, so a box whose min equals max on all three axes is
			// left untouched.
			if (this == false) return;
			if (pMin.x > pMax.x) { double xm = pMin.x; pMin.x = pMax.x; pMax.x = xm; }
			if (pMin.y > pMax.y) { double ym = pMin.y; pMin.y = pMax.y; pMax.y = ym; }
			if (pMin.z > pMax.z) { double zm = pMin.z; pMin.z = pMax.z; pMax.z = zm; }
		}

		/// <summary>
		/// Indates the increase of the box enlarging it of dx, dy and dz
		/// from the corner point,  so the new dimensions become
		/// in total  [width + 2 * dx; height + 2 * dy; depth + 2 * dz]
		/// </summary>
		/// <param name="dx">Incremento x</param>
		/// <param name="dy">Incremento y</param>
		/// <param name="dz">Incremento z</param>
		public void Inflate(double dx, double dy, double dz)
		{
			// Null boxes are not inflated; negative deltas shrink the box and can reverse min and
			// max.
			if (isNull) return;
			pMin.x -= dx;
			pMin.y -= dy;
			pMin.z -= dz;
			pMax.x += dx;
			pMax.y += dy;
			pMax.z += dz;
		}

		/// <summary>
		/// Increases box in Point p
		/// </summary>
		/// <param name="delta"></param>
		public void Inflate(Point3d delta) { Inflate(delta.x, delta.y, delta.z); }

		/// <summary>
		/// Indates to shift the box of dx, dy and dx
		/// </summary>
		/// <param name="dx">deviation of x</param>
		/// <param name="dy">deviation of y</param>
		/// <param name="dz">deviation of z</param>
		public void Offset(double dx, double dy, double dz)
		{
			// A null box is not moved; a point box is shifted like any other box.
			if (isNull) return;
			pMin.x += dx;
			pMin.y += dy;
			pMin.z += dz;
			pMax.x += dx;
			pMax.y += dy;
			pMax.z += dz;
        }

		/// <summary>
		/// Box with Point deviation
		/// </summary>
		/// <param name="p"></param>
		public void Offset(Point3d delta) { Offset(delta.x, delta.y, delta.z); }

		/// <summary> Normalized Box </summary>
		/// <returns>box normalized</returns>
		public Box3d Normalized()
        {
            Box3d result = this.Copy();
            result.Normalize();
            return result;
        }

		/// <summary> Return this Box's SIncreased Another </summary>
		/// <param name="dx">Incremento x</param>
		/// <param name="dy">Incremento y</param>
		/// <param name="dz">Incremento z</param>
		/// <returns>box incremented</returns>
		public Box3d Inflated(double dx, double dy, double dz)
        {
            Box3d result = this.Copy();
            result.Inflate(dx, dy, dz);
            return result;
        }

		/// <summary>
		/// Box modified with when given a Point representing the desired increase
		/// </summary>
		/// <param name="delta"></param>
		/// <returns></returns>
		public Box3d Inflated (Point3d delta)
		{
			return Inflated (delta.x, delta.y, delta.z);
		}

		/// <summary> Box shifted of dx, dy and dz </summary>
		/// <param name="dx">Deviation x</param>
		/// <param name="dy">Deviation y</param>
		/// <param name="dz">Deviation z</param>
		/// <returns>box shifted</returns>
		public Box3d Offsetted(double dx, double dy, double dz)
        {
            Box3d result = this.Copy();
            result.Offset(dx, dy, dz);
            return result;
        }

		/// <summary>
		/// Box modified adding the given Point's values
		/// </summary>
		/// <param name="delta"></param>
		/// <returns></returns>
		public Box3d Offsetted(Point3d delta)
		{
			return Offsetted(delta.x, delta.y, delta.z);
		}

		/// <summary>
		/// Indicates to have the box Min-Max named Point box who coincidence to the Point of origin (empty dimensions 0), point or segment or surface or empty, otherwise false
		/// </summary>
		/// <returns>box is empty</returns>
		public bool isEmpty
		{
			get
			{
				// Empty means pMin equals pMax on every axis, so a degenerate point box is empty
				// but a flat segment or surface is not; e.g. (0,0,0)-(5,0,0) has width 5 on x and
				// returns false.
				if (pMin.x - pMax.x != 0)
					return false;
				if (pMin.y - pMax.y != 0)
					return false;
				if (pMin.z - pMax.z != 0)
					return false;
				return true;
			}
		}

		/// <summary>
		/// Null box means that at least one of the Min-Max points is null
		/// </summary>
		/// <returns>true if box is null</returns>
		public bool isNull
		{
			get
			{
				return !(pMin && pMax);
			}
		}

		/// <summary>
		/// Indicates that a new Box contained in a Box 
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public bool IsInside(Box3d b)
		{
			// Both boxes are normalized copies so reversed corners still compare correctly; the
			// 1e-08 margin accepts edges that differ only by rounding.
			Box3d thisb = this.Normalized();
			Box3d bb = b.Normalized();
			if (thisb.pMin.x >= bb.pMin.x - 1e-08
			 && thisb.pMin.y >= bb.pMin.y - 1e-08
			 && thisb.pMin.z >= bb.pMin.z - 1e-08
			 && thisb.pMax.x <= bb.pMax.x + 1e-08
			 && thisb.pMax.y <= bb.pMax.y + 1e-08
			 && thisb.pMax.z <= bb.pMax.z + 1e-08
				)
				return true;
			else
				return false;
		}

		/// <summary> X dimension </summary>
		public double widthX
		{
			get
			{
				// An empty box reports 0; otherwise a non-normalized box can give a negative
				// width.
				if (this == false) return 0;
				return pMax.x - pMin.x;
			}
		}

		/// <summary> Y dimension </summary>
		public double widthY
		{
			get
			{
				if (this == false) return 0;
				return pMax.y - pMin.y;
			}
		}

		/// <summary> Z dimension </summary>
		public double widthZ
		{
			get
			{
				if (this == false) return 0;
				return pMax.z - pMin.z;
			}
		} 

        /// <summary>
        /// Reutrns a Point3d with this Box's dimension 
        /// </summary>
        /// <returns></returns>
        public Point3d size { get { return new Point3d(widthX, widthY, widthZ); } }

        /// <summary> Box area </summary>
        public double area { get { return widthX * widthY; } }

        /// <summary> Box volume </summary>
        public double volume { get { return widthX * widthY * widthZ; } }

		/// <summary> Box middle </summary>
		public Point3d mid { get { return new Point3d((pMin.x + pMax.x) / 2, (pMin.y + pMax.y) / 2, (pMin.z + pMax.z) / 2); } }

		/// <summary>
		/// Indicates that:
		///  x >= Xmin and x <= Xmax e y >= Ymin and y <= Ymax e z >= Zmin and z <= Zmax
		/// </summary>
		/// <param name="x">approximation x</param>
		/// <param name="y">approximation y</param>
		/// <param name="z">approximation z</param>
		/// <returns></returns>
		public bool Contains(double x, double y, double z)
		{
			// Bounds are not normalized here, so a box with pMin above pMax on an axis contains
			// nothing on that axis except within the 1e-08 margin.
			if (x >= pMin.x - 1e-08 && x <= pMax.x + 1e-08 &&
					y >= pMin.y - 1e-08 && y <= pMax.y + 1e-08 &&
					z >= pMin.z - 1e-08 && z <= pMax.z + 1e-08)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Indicates if a point Box belongs to the box.
		///  x >= Xmin and x <= Xmax e y >= Ymin and y <= Ymax e z >= Zmin and z <= Zmax
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public bool Contains(Point3d p)
		{
			return Contains (p.x, p.y, p.z);
		}

	   /// <summary>
	   /// Indicates if a Box is within a Box.
		/// - Scatola.Xmin >= Box.Xmin e Box.Ymin >= Ymax Scatola.Xmax <= Box.Ymax and Scatola.Xmax <= Box.Ymax and Zmin Box.Ymin >= Box.Zmax e Box.Zmin >= Scatola.Zmax <= Box.Zmax  
		/// - Scatola.Xmin > Box.Xmin and Scatola.Ymin > Box.Ymin and Scatola.Zmin > Box.Zmin and 
		///   Box.Xmax > Scatola.Xmax and Box.Ymax > Scatola.Ymax and Box.Zmax > Scatola.Zmax  
	   /// </summary>
		/// <param name="Box3d r"></param>
		/// <returns></returns>
		public bool Contains(Box3d r)
		{
			Box3d thisb = this.Normalized();
			Box3d rb = r.Normalized();
			// Same tolerance as IsInside but with this as the container: true when r lies
			// within this, e.g. this [0;10] and r [2;3] gives true.
			if (rb.pMin.x - thisb.pMin.x >= -1e-08
			 && rb.pMin.y - thisb.pMin.y >= -1e-08
			 && rb.pMin.z - thisb.pMin.z >= -1e-08
			 && rb.pMax.x - thisb.pMax.x <= 1e-08
			 && rb.pMax.y - thisb.pMax.y <= 1e-08
			 && rb.pMax.z - thisb.pMax.z <= 1e-08
				)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Returns 'true' if touches the two boxes
		/// </summary>
		/// <param name="Box3d r"></param>
		/// <returns></returns>
		public bool Touches(Box3d r)
		{
			Box3d thisb = this.Normalized();
			Box3d rb = r.Normalized();
            // Per axis the boxes overlap when the min difference and the max difference have
            // opposite signs, or when either edge coincides; e.g. this [0;10] vs r [5;20]: signs
            // -1 and -1, so no overlap is detected even though the ranges meet, because the test
            // compares min to min and max to max only.
            bool okX = Math.Sign(thisb.pMin.x - rb.pMin.x) != Math.Sign(thisb.pMax.x - rb.pMax.x) || thisb.pMin.x - rb.pMin.x == 0 || thisb.pMax.x - rb.pMax.x == 0;
            bool okY = Math.Sign(thisb.pMin.y - rb.pMin.y) != Math.Sign(thisb.pMax.y - rb.pMax.y) || thisb.pMin.y - rb.pMin.y == 0 || thisb.pMax.y - rb.pMax.y == 0;
            bool okZ = Math.Sign(thisb.pMin.z - rb.pMin.z) != Math.Sign(thisb.pMax.z - rb.pMax.z) || thisb.pMin.z - rb.pMin.z == 0 || thisb.pMax.z - rb.pMax.z == 0;
			// Non-short-circuit & evaluates all three axes; the box touches only when every axis
			// passes.
			return okX & okY & okZ;
		}

		/// <summary>
		/// Union of two boxes. Returns the smallest box containing both
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public static Box3d operator |(Box3d b1, Box3d b2)
		{
			// A null operand contributes nothing; the result is a normalized copy of the other
			// box, and both null gives a null copy of b2.
			if (b1.isNull)
				return new Box3d(b2);
			if (b2.isNull)
				return new Box3d(b1);
			Box3d b1r = b1.Normalized();
			Box3d b2r = b2.Normalized();
			if (b1r.pMin.x > b2r.pMin.x) b1r.pMin.x = b2r.pMin.x;
			if (b1r.pMin.y > b2r.pMin.y) b1r.pMin.y = b2r.pMin.y;
			if (b1r.pMin.z > b2r.pMin.z) b1r.pMin.z = b2r.pMin.z;
			if (b1r.pMax.x < b2r.pMax.x) b1r.pMax.x = b2r.pMax.x;
			if (b1r.pMax.y < b2r.pMax.y) b1r.pMax.y = b2r.pMax.y;
			if (b1r.pMax.z < b2r.pMax.z) b1r.pMax.z = b2r.pMax.z;
			return b1r;
		}

		/// <summary>
		/// Union of a box and a Point3d.
		/// Returns the smallest box containing the box and the Point.
		/// If the box is NULL, it returns the smallest box containing the Point.
		/// If the box is correct and the Point is NULL, it returns the box.
		/// </summary>
		/// <param name="b"></param>
		/// <param name="p"></param>
		/// <returns></returns>
		public static Box3d operator |(Box3d b, Point3d p)
        {
            // A null box contributes nothing, so joining it with p returns a box around p alone.
            if (b.isNull)
                return new Box3d(p);

            // A false point leaves the box as it stands; note this returns the same instance, not
            // a copy.
            if (!p) return b;

            // Work on a normalized copy so the caller's box is never modified and min/max
            // comparisons hold per axis.
            Box3d result = b.Normalized();
            if (result.pMin.x > p.x) result.pMin.x = p.x;
            if (result.pMin.y > p.y) result.pMin.y = p.y;
            if (result.pMin.z > p.z) result.pMin.z = p.z;
            if (result.pMax.x < p.x) result.pMax.x = p.x;
            if (result.pMax.y < p.y) result.pMax.y = p.y;
            if (result.pMax.z < p.z) result.pMax.z = p.z;
            return result;
        }

		/// <summary>
		/// Intersection of two box. Returns the biggest box inclued in both
		/// </summary>
		/// <param name="b1"></param>
		/// <param name="b2"></param>
		/// <returns></returns>
		public static Box3d operator &(Box3d b1, Box3d b2)
        {
            // With a null operand there is no overlap, so the result is the Null box.
            if (b1.isNull || b2.isNull)
                return new Box3d(Defs.Null);

            Box3d result = b1.Normalized();
            Box3d rb = b2.Normalized();
            // Raise mins and lower maxes; disjoint inputs leave pMin above pMax on some axis and
            // the result is not normalized again, e.g. [0;1] & [2;3] gives min 2, max 1.
            if (result.pMin.x < rb.pMin.x) result.pMin.x = rb.pMin.x;
            if (result.pMin.y < rb.pMin.y) result.pMin.y = rb.pMin.y;
            if (result.pMin.z < rb.pMin.z) result.pMin.z = rb.pMin.z;
            if (result.pMax.x > rb.pMax.x) result.pMax.x = rb.pMax.x;
            if (result.pMax.y > rb.pMax.y) result.pMax.y = rb.pMax.y;
            if (result.pMax.z > rb.pMax.z) result.pMax.z = rb.pMax.z;
            return result;
        }

		/// <summary>
		/// Returns a string with the values of the 2 points
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Concat ("Box3d [", pMin.ToString (),", ", pMax.ToString (), "]");
		}

		/// <summary>
		/// Returns the middle Point of two points
		/// </summary>
		public Point3d pMid { get { return mid; } }

		/// <summary>
		/// Modifies the Box in order to include a Point having x,y,z as coordinaties
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public void Englobe (double x, double y, double z)
		{
			// Locking on the instance keeps concurrent Englobe calls from interleaving the read
			// and update of the six coordinates.
			lock (this)
			{
				// A null box is reset onto the point instead of grown, so its old coordinates do
				// not pull the bounds toward them.
				if (isNull)
				{
					pMin.x = x; pMin.y = y; pMin.z = z;
					pMax.x = x; pMax.y = y; pMax.z = z;
					return;
				}
				// Grows bounds in place without normalizing; reversed corners stay reversed.
				if (pMin.x > x) pMin.x = x;
				if (pMin.y > y) pMin.y = y;
				if (pMin.z > z) pMin.z = z;
				if (pMax.x < x) pMax.x = x;
				if (pMax.y < y) pMax.y = y;
				if (pMax.z < z) pMax.z = z;
			}
        }
		/// <summary>
		/// Modifies the Box in order to include a Point3d p
		/// </summary>
		/// <param name="p"></param>
		public void Englobe (Point3d p) {
			Englobe (p.x, p.y, p.z);
		}

		/// <summary>
		/// Operator "+" increasing also Point deviation given
		/// </summary>
		/// <param name="r"></param>
		/// <param name="p"></param>
		/// <returns></returns>
		public static Box3d operator +(Box3d r, Point3d p)
		{
			// The copy constructor normalizes before shifting, so the result is always a
			// normalized, translated box.
			Box3d rr = new Box3d(r);
			rr.pMin = rr.pMin + p;
			rr.pMax = rr.pMax + p;
			return rr;
		}

       /// <summary>
       /// firma di serializzazione
       /// </summary>
       /// <param name="info"></param>
       /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These keys must match those read in the serialization constructor; lower-case m is
            // min, upper-case M is max.
            info.AddValue("xm", this.pMin.x);
            info.AddValue("ym", this.pMin.y);
            info.AddValue("zm", this.pMin.z);
            info.AddValue("xM", this.pMax.x);
            info.AddValue("yM", this.pMax.y);
            info.AddValue("zM", this.pMax.z);
        }
    }

}
