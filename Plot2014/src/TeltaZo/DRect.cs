/*
 * Models an axis-aligned rectangle in double coordinates as two corner points, pMin and pMax.
 * In-place modifiers (Set, Normalize, Inflate, Offset, Englobe) change the corners directly, and
 * the copying variants clone the rectangle and then run the in-place method on the clone. Most
 * rectangle-to-rectangle queries and the | and & operators work on normalized copies, while
 * Contains(x, y), Touches, width, height and Englobe read the stored corners as they are. A
 * rectangle counts as null when either corner tests false as a Point2d, and Normalize, Inflate and
 * Offset leave such rectangles unchanged. Values round-trip through ISerializable under four fixed
 * keys and through a semicolon-separated string.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.Serialization;

namespace TeltaZo {
    [Serialize("TeltaZo.DRect", null, true, int.MaxValue, false, 0, false, false, false)]
    [AlternateNames("TeltaZo.TDRect")]
    [System.Xml.Serialization.XmlRoot(ElementName = "TeltaZo.TDRect")]
    public partial class DRect : ICopyable<DRect>, System.Runtime.Serialization.ISerializable, ISerializableAsValue {
        /// <summary>
        /// Corner with the smaller coordinates once Normalize has run; constructors that skip
        /// Normalize (serialization, point with width and height, copy) can leave it larger than
        /// pMax.
        /// </summary>
        [Serialize(null, null, true, int.MaxValue, false, 0, false, false, false)]
        public Point2d pMin = new Point2d();
        /// <summary>
        /// Opposite corner; width and height are pMax minus pMin, so they go negative when the
        /// corners are out of order.
        /// </summary>
        [Serialize(null, null, true, int.MaxValue, false, 0, false, false, false)]
        public Point2d pMax = new Point2d();

        #region Constructors

        //----------------------------------------------------------------------
        // T = {
        //----------------------------------------------------------------------
        //
        //  Costruttori
        //
        //----------------------------------------------------------------------

        public DRect() { }

        /// <summary>
        /// Reads the four keys written by GetObjectData and does not normalize, so the corners come
        /// back exactly as stored; the key strings must match those in GetObjectData.
        /// </summary>
        public DRect(SerializationInfo info, StreamingContext context) {
            pMin.xd = info.GetDouble("TeltaZo.DRect.Min.X");
            pMin.yd = info.GetDouble("TeltaZo.DRect.Min.Y");
            pMax.xd = info.GetDouble("TeltaZo.DRect.Max.X");
            pMax.yd = info.GetDouble("TeltaZo.DRect.Max.Y");
        }

        /// <summary>
        /// Fills all four coordinates with the double value of the null marker; the implicit
        /// conversion from Defs.TNull builds rectangles through this constructor.
        /// </summary>
        public DRect(Defs.TNull Null) {
            pMin.xd = (double)Null;
            pMin.yd = (double)Null;
            pMax.xd = (double)Null;
            pMax.yd = (double)Null;
        }

        /// <summary>
        /// Rectangle.Right and Bottom are Left + Width and Top + Height, so a negative Width or
        /// Height gives swapped edges, which Normalize puts back in order.
        /// </summary>
        public DRect(Rectangle r) {
            Set(r.Left, r.Top, r.Right, r.Bottom);
            Normalize();
        }

        /// <summary>
        /// Corners may be given in any order: (5, 1, 2, 3) is stored as (2, 1)-(5, 3) after
        /// Normalize.
        /// </summary>
        public DRect(double xMin, double yMin, double xMax, double yMax) {
            Set(xMin, yMin, xMax, yMax);
            Normalize();
        }

        /// <summary>
        /// A point that tests true gives a zero-size rectangle on it, which is empty but not null;
        /// otherwise SetEmpty puts the zero-size rectangle at the origin instead of making it null.
        /// </summary>
        public DRect(Point2d p) {
            if (p) {
                pMin = new Point2d(p);
                pMax = new Point2d(p);
            } else SetEmpty();
        }

        /// <summary>
        /// pMax is p shifted by (w, h) with no Normalize, so a negative w or h leaves pMax below
        /// pMin on that axis and width or height negative.
        /// </summary>
        public DRect(Point2d p, double w, double h) {
            pMin = new Point2d(p);
            pMax.xd = pMin.xd + w;
            pMax.yd = pMin.yd + h;
        }

        /// <summary>
        /// Gives the rectangle its own Point2d instances so later in-place changes do not reach the
        /// caller's points, then orders them.
        /// </summary>
        public DRect(Point2d p1, Point2d p2) {
            pMin = new Point2d(p1);
            pMax = new Point2d(p2);

            Normalize();
        }

        /// <summary>
        /// Keeps the corners as they are, ordered or not; Copy is built on this.
        /// </summary>
        public DRect(DRect r) {
            pMin = new Point2d(r.pMin);
            pMax = new Point2d(r.pMax);
        }

        //----------------------------------------------------------------------
        //
        //  Funzioni di conversione - costruzione rapida
        //
        //----------------------------------------------------------------------

        public static new DRect Null() { return Defs.Null; }

        /// <summary>
        /// Lets a Defs.TNull value be used wherever a DRect is expected, through the null-marker
        /// constructor.
        /// </summary>
        public static implicit operator DRect(Defs.TNull Null) { return new DRect(Null); }

        /// <summary>
        /// Size comes from the width and height properties, so a null rectangle converts with zero
        /// width and height; every value is narrowed to float.
        /// </summary>
        public static implicit operator RectangleF(DRect r) {
            return new RectangleF((float)r.pMin.xd, (float)r.pMin.yd, (float)r.width, (float)r.height);
        }

        /// <summary>
        /// Builds the polygon the same way as ToPolyg but without setting Filled afterwards.
        /// </summary>
        public static implicit operator Polyg2d(DRect r) { return new Polyg2d(r, true); }

        //----------------------------------------------------------------------
        //
        //  Copia
        //
        //----------------------------------------------------------------------

        public DRect Copy() { return new DRect(this); }

        //----------------------------------------------------------------------
        //
        // Verifica di rettangolo nullo o no
        //
        //----------------------------------------------------------------------

        public static implicit operator bool(DRect r) { return !r.isNull; }

        //----------------------------------------------------------------------
        // } = T
        //----------------------------------------------------------------------

#endregion //Constructors

        #region Metodi di modifica

        //----------------------------------------------------------------------
        // T = {
        //----------------------------------------------------------------------
        //
        //  Set: imposta i dati di un rettangolo
        //
        //----------------------------------------------------------------------

        public void Set(double xMin, double yMin, double xMax, double yMax) {
            // Stores the values as given; callers that need ordered corners, such as the double
            // and Rectangle constructors, call Normalize next.
            pMin.xd = xMin;
            pMin.yd = yMin;
            pMax.xd = xMax;
            pMax.yd = yMax;
        }

        //----------------------------------------------------------------------
        //
        //  SetEmpty: imposta un rettangolo vuoto
        //
        //----------------------------------------------------------------------

        public void SetEmpty() { pMin.yd = pMin.xd = pMax.xd = pMax.yd = 0; }

        //----------------------------------------------------------------------
        //
        //  Normalize: normalizza un rettangolo
        //             in modo da avere fondato e base minori
        //
        //----------------------------------------------------------------------

        public void Normalize() {
            // A null rectangle is left untouched so its marker coordinates are not reordered.
            if (isNull) return;

            double t;
            // Each axis is swapped on its own, so (5, 3)-(2, 7) becomes (2, 3)-(5, 7) because only
            // x was out of order.
            if (pMin.xd > pMax.xd) {
                t = pMin.xd;
                pMin.xd = pMax.xd;
                pMax.xd = t;
            }
            if (pMin.yd > pMax.yd) {
                t = pMin.yd;
                pMin.yd = pMax.yd;
                pMax.yd = t;
            }
        }

        //----------------------------------------------------------------------
        //
        // Inflate: incrementa un rettangolo in entrambe le direzioni
        //
        //----------------------------------------------------------------------

        public void Inflate(double d) { Inflate(d, d); }

        public void Inflate(double dx, double dy) {
            // Null rectangles stay null instead of having their marker values shifted.
            if (isNull) return;

            // Moves each side outward: (0, 0)-(10, 5) inflated by (2, 1) becomes (-2, -1)-(12, 6).
            // Negative values shrink it, and shrinking by more than half the size leaves pMin
            // above pMax, since nothing normalizes afterward.
            pMin.xd = pMin.xd - dx; pMin.yd = pMin.yd - dy;
            pMax.xd = pMax.xd + dx; pMax.yd = pMax.yd + dy;
        }

        /// <summary>
        /// The point's x and y are used as separate horizontal and vertical growth amounts.
        /// </summary>
        public void Inflate(Point2d delta) { Inflate(delta.xd, delta.yd); }

        //----------------------------------------------------------------------
        //
        // Offset: trasla un rettangolo in entrambe le direzioni
        //
        //----------------------------------------------------------------------

        public void Offset(double dx, double dy) {
            // Null rectangles keep their marker values.
            if (isNull) return;

            // Both corners move by the same amount, so width and height are unchanged: (0, 0)-(10,
            // 5) offset by (3, -1) gives (3, -1)-(13, 4).
            pMin.xd = pMin.xd + dx; pMin.yd = pMin.yd + dy;
            pMax.xd = pMax.xd + dx; pMax.yd = pMax.yd + dy;
        }

        public void Offset(Point2d delta) { Offset(delta.xd, delta.yd); }

        //----------------------------------------------------------------------
        // } = T
        //----------------------------------------------------------------------

#endregion //Metodi di modifica

        #region Metodi di modifica non distruttivi

        //----------------------------------------------------------------------
        // T = {
        //----------------------------------------------------------------------
        //
        // Normalized: restituisce un rettangolo normalizzato
        //
        //----------------------------------------------------------------------

        public DRect Normalized() { DRect r = Copy(); r.Normalize(); return r; }

        //----------------------------------------------------------------------
        //
        // Inflated: restituisce un rettangolo allargato in entrambe le direzioni
        //
        //----------------------------------------------------------------------

        public DRect Inflated(double d) { return Inflated(d, d); }

        /// <summary>
        /// Clones through Copy and applies the in-place method to the clone, so this rectangle is
        /// unchanged while null handling and the lack of normalization match Inflate.
        /// </summary>
        public DRect Inflated(double dx, double dy) {
            DRect r = Copy();
            r.Inflate(dx, dy);
            return r;
        }

        public DRect Inflated(Point2d delta) {
            DRect r = Copy();
            r.Inflate(delta.xd, delta.yd);
            return r;
        }

        //----------------------------------------------------------------------
        //
        // Offsetted: restituisce un rettangolo traslato in entrambe le direzioni
        //
        //----------------------------------------------------------------------

        public DRect Offsetted(double dx, double dy) {
            // Returns a shifted clone built the same way; a null rectangle yields a clone that
            // Offset leaves untouched.
            DRect r = Copy();
            r.Offset(dx, dy);
            return r;
        }

        public DRect Offsetted(Point2d delta) {
            DRect r = Copy();
            r.Offset(delta.xd, delta.yd);
            return r;
        }

        //----------------------------------------------------------------------
        // } = T
        //----------------------------------------------------------------------

#endregion //Metodi di modifica non distruttivi

        #region Funzioni informative

        //----------------------------------------------------------------------
        // T = {
        //----------------------------------------------------------------------
        //
        // isEmpty: verifica se un rettangolo è vuoto
        //
        //----------------------------------------------------------------------

        public bool isEmpty { get { return (pMin.xd == pMax.xd) && (pMin.yd == pMax.yd); } }

        //----------------------------------------------------------------------
        //
        // isNull: verifica se un rettangolo è nullo
        //
        //----------------------------------------------------------------------

        public bool isNull { get { return !pMin || !pMax; } }

        //----------------------------------------------------------------------
        //
        // IsInside: verifica se un rettangolo è interno di un altro
        //
        //----------------------------------------------------------------------

        public bool IsInside(DRect r) {
            // Both sides are compared in normalized form, so corner order in either rectangle does
            // not matter.
            DRect r1 = Normalized();
            DRect r2 = r.Normalized();

            // True when this rectangle lies within r, edges included, with an absolute slack of
            // 1e-8 per side so rounding does not reject a shared edge: (0, 0)-(1, 1) counts as
            // inside (0, 0)-(1, 0.999999999).
            if ((r1.pMin.xd >= r2.pMin.xd - 1e-8) && (r1.pMin.yd >= r2.pMin.yd - 1e-8) &&
                (r1.pMax.xd <= r2.pMax.xd + 1e-8) && (r1.pMax.yd <= r2.pMax.yd + 1e-8)) {
                return true;
            } else return false;
        }

        //----------------------------------------------------------------------
        //
        // Intersect: verifica se due rettangoli si intersecano
        //
        //----------------------------------------------------------------------

        public bool Intersect(DRect r) {
            DRect r1 = Normalized();
            DRect r2 = r.Normalized();

            // Inclusive comparisons with no slack: rectangles that only share an edge or a corner,
            // such as (0, 0)-(1, 1) and (1, 1)-(2, 2), count as intersecting, while (0, 0)-(1, 1)
            // and (1.1, 0)-(2, 1) do not.
            if (((r1.pMax.xd >= r2.pMin.xd) && (r1.pMax.yd >= r2.pMin.yd) &&
                 (r1.pMin.xd <= r2.pMax.xd) && (r1.pMin.yd <= r2.pMax.yd))) {
                return true;
            } else return false;
        }

        //----------------------------------------------------------------------
        //
        // area: restituisce l'area di un rettangolo
        //
        //----------------------------------------------------------------------

        public double area { get { return width * height; } }

        //----------------------------------------------------------------------
        //
        // width: determina la larghezza del rettangolo
        //
        //----------------------------------------------------------------------

        public double width {
            get {
                // Null gives 0; otherwise this is the raw difference, negative for an unnormalized
                // rectangle. area, size and the Rectangle conversions all derive from this and
                // height.
                if (isNull) return 0;
                else return pMax.xd - pMin.xd;
            }
        }

        //----------------------------------------------------------------------
        //
        // height: determina l'altezza del rettangolo
        //
        //----------------------------------------------------------------------

        public double height {
            get {
                // Same rule as width, applied to the y axis.
                if (isNull) return 0;
                else return pMax.yd - pMin.yd;
            }
        }

        //----------------------------------------------------------------------
        //
        // size: estrae le dimensioni di un rettangolo
        //
        //----------------------------------------------------------------------

        public Point2d size { get { return new Point2d(width, height); } }

        //----------------------------------------------------------------------
        //
        // mid: estrae il punto medio di un rettangolo
        //
        //----------------------------------------------------------------------

        public Point2d mid { get { return new Point2d((pMin.xd + pMax.xd) / 2, (pMin.yd + pMax.yd) / 2); } }

        //----------------------------------------------------------------------
        //
        // Contains: verifica se un punto è interno o meno ad un rettangolo
        //
        //----------------------------------------------------------------------

        public bool Contains(double x, double y) {
            // Reads the stored corners without normalizing and with no tolerance, so the test is
            // only meaningful when pMin <= pMax; points on the boundary count as inside.
            return ((x >= pMin.xd) && (x <= pMax.xd) && (y >= pMin.yd) && (y <= pMax.yd));
        }

        public bool Contains(Point2d p) { return Contains(p.xd, p.yd); }

        public bool Contains(DRect r) {
            DRect r1 = Normalized();
            DRect r2 = r.Normalized();

            // Tests whether this rectangle lies within r, the same comparison as IsInside
            // including the 1e-8 slack: (1, 1)-(2, 2).Contains((0, 0)-(5, 5)) is true.
            return ((r1.pMin.xd >= r2.pMin.xd - 1e-8) && (r1.pMin.yd >= r2.pMin.yd - 1e-8) &&
                    (r1.pMax.xd <= r2.pMax.xd + 1e-8) && (r1.pMax.yd <= r2.pMax.yd + 1e-8));
        }

        public bool Touches(DRect r) {
            // True when any corner of r falls inside this rectangle by Contains(x, y); neither
            // rectangle is normalized, and a rectangle crossing this one with all four corners
            // outside, such as a thin bar through its middle, gives false.
            if (Contains(r.pMin.xd, r.pMin.yd) || Contains(r.pMin.xd, r.pMax.yd) ||
                Contains(r.pMax.xd, r.pMin.yd) || Contains(r.pMax.xd, r.pMax.yd))
                return true;
            else
                return false;
        }

        #endregion //Funzioni informative

        #region Operatori +, |, &

        //----------------------------------------------------------------------
        // T = {
        //----------------------------------------------------------------------
        //
        //  Addizione tra rettangoli => Unione di due rettangoli
        //
        //----------------------------------------------------------------------

        public static DRect operator | (DRect r1, DRect r2) {
            // A null operand makes the union a copy of the other one, so a null start can
            // accumulate rectangles; with both null a copy of r2 is returned.
            if (!r1) return r2.Copy();
            if (!r2) return r1.Copy();

            // The result starts as a normalized copy of r1, so neither operand is modified.
            DRect r = r1.Normalized();
            DRect R = r2.Normalized();

            // Takes the smaller min and the larger max on each axis: (0, 0)-(2, 2) | (1, -1)-(3,
            // 1) gives (0, -1)-(3, 2).
            if (r.pMin.xd > R.pMin.xd) r.pMin.xd = R.pMin.xd;
            if (r.pMin.yd > R.pMin.yd) r.pMin.yd = R.pMin.yd;

            if (r.pMax.xd < R.pMax.xd) r.pMax.xd = R.pMax.xd;
            if (r.pMax.yd < R.pMax.yd) r.pMax.yd = R.pMax.yd;

            return r;
        }

        public static DRect operator | (DRect r, Point2d p) {
            // A null rectangle has no content yet, so a first point replaces it; an empty one is
            // already a point and is joined with p.
            if (!r) return new DRect(p);
            // A point that tests false leaves r as it is, and the same instance r is returned, not
            // a copy.
            if (!p) return r;

            DRect d = r.Normalized();

            // Extends the normalized copy just enough to reach p: (0, 0)-(2, 2) | (5, 1) gives (0,
            // 0)-(5, 2).
            if (d.pMin.xd > p.xd) d.pMin.xd = p.xd;
            if (d.pMin.yd > p.yd) d.pMin.yd = p.yd;

            if (d.pMax.xd < p.xd) d.pMax.xd = p.xd;
            if (d.pMax.yd < p.yd) d.pMax.yd = p.yd;

            return d;
        }

        //----------------------------------------------------------------------
        //
        //  Moltiplicazione tra rettangoli => Intersezione di due rettangoli
        //
        //----------------------------------------------------------------------

        public static DRect operator & (DRect r1, DRect r2) {
            // Either operand being null makes the intersection null.
            if (!r1 || !r2) return DRect.Null();

            DRect r = r1.Normalized();
            DRect R = r2.Normalized();

            // Takes the larger min and the smaller max on each axis. Disjoint operands are not
            // detected here: (0, 0)-(1, 1) & (2, 2)-(3, 3) gives pMin (2, 2) and pMax (1, 1), with
            // negative width and height.
            if (r.pMin.xd < R.pMin.xd) r.pMin.xd = R.pMin.xd;
            if (r.pMin.yd < R.pMin.yd) r.pMin.yd = R.pMin.yd;

            if (r.pMax.xd > R.pMax.xd) r.pMax.xd = R.pMax.xd;
            if (r.pMax.yd > R.pMax.yd) r.pMax.yd = R.pMax.yd;

            return r;
        }

        //----------------------------------------------------------------------
        // } = T
        //----------------------------------------------------------------------

        public Polyg2d ToPolyg(bool filled=true) { Polyg2d p=new Polyg2d(this, true); p.Filled=filled;return p; }
        
        public override string ToString() {
            // Uses Point2d.ToString for each corner, joined by an arrow inside parentheses.
            return "(" + pMin.ToString() + "->" + pMax.ToString() + ")";
        }

        #endregion //Operatori +, |, &

        #region Funzioni aggiuntive

        //----------------------------------------------------------------------
        // T = {
        //----------------------------------------------------------------------
        //
        // pMid: estrae il punto medio
        //
        //----------------------------------------------------------------------

        public Point2d pMid { get { return mid; } }

        //----------------------------------------------------------------------
        //
        // Englobe: espande un rettangolo attorno ad un punto
        //
        //----------------------------------------------------------------------

        public void Englobe(double x, double y) {
            // A null rectangle has no extent to grow, so the first point becomes a zero-size
            // rectangle on it and later calls widen it.
            if (isNull) {
                pMin.xd = x; pMin.yd = y;
                pMax.xd = x; pMax.yd = y;
            } else {
                // Compares against the stored corners without normalizing, so it expects pMin <=
                // pMax: englobing (4, 1) into (0, 0)-(2, 2) gives (0, 0)-(4, 2).
                if (pMin.xd > x) pMin.xd = x;
                if (pMin.yd > y) pMin.yd = y;

                if (pMax.xd < x) pMax.xd = x;
                if (pMax.yd < y) pMax.yd = y;
            }
        }

        //----------------------------------------------------------------------
        //
        // Traslazione di un rettangolo di un vettore
        //
        //----------------------------------------------------------------------

        public static DRect operator + (DRect r, Point2d p) {
            // Shifts a copy by p through Point2d's own addition; unlike Offset there is no isNull
            // check here.
            DRect d = r.Copy();
            d.pMin += p;
            d.pMax += p;
            return d;
        }

        /// <summary>
        /// Writes the four coordinates under the keys the serialization constructor reads; renaming
        /// a key stops stored data from being read back.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("TeltaZo.DRect.Min.X", pMin.xd);
            info.AddValue("TeltaZo.DRect.Min.Y", pMin.yd);
            info.AddValue("TeltaZo.DRect.Max.X", pMax.xd);
            info.AddValue("TeltaZo.DRect.Max.Y", pMax.yd);
        }

        //----------------------------------------------------------------------
        // } = T
        //----------------------------------------------------------------------

        #endregion //Funzioni aggiuntive

        #region Metodi speciali per le matrici

        //----------------------------------------------------------------------
        // T = {
        //----------------------------------------------------------------------
        //
        //  Metodi speciali per le matrici
        //
        //----------------------------------------------------------------------

        public static DRect operator * (DRect r, Transform2d t)
        {
            // Only the two stored corners are mapped through t; the result is the box spanned by
            // their images, rebuilt with Min and Max so a mirror or a negative scale still yields
            // ordered corners.
            Point2d p1 = r.pMin * t;
            Point2d p2 = r.pMax * t;

            return new DRect(Math.Min(p1.xd, p2.xd), Math.Min(p1.yd, p2.yd),
                             Math.Max(p1.xd, p2.xd), Math.Max(p1.yd, p2.yd));
        }

        public static DRect operator * (DRect r, double v) {
            // Scales both corners about the origin: (1, 2)-(3, 4) * -1 maps them to (-1, -2) and
            // (-3, -4), stored as (-3, -4)-(-1, -2).
            Point2d p1 = r.pMin * v;
            Point2d p2 = r.pMax * v;

            return new DRect(Math.Min(p1.xd, p2.xd), Math.Min(p1.yd, p2.yd),
                             Math.Max(p1.xd, p2.xd), Math.Max(p1.yd, p2.yd));
        }

        public static DRect operator / (DRect r, double v) {
            // Divides both corners by v with the same reordering, so a negative v also gives
            // ordered corners.
            Point2d p1 = r.pMin / v;
            Point2d p2 = r.pMax / v;

            return new DRect(Math.Min(p1.xd, p2.xd), Math.Min(p1.yd, p2.yd),
                             Math.Max(p1.xd, p2.xd), Math.Max(p1.yd, p2.yd));
        }

        //----------------------------------------------------------------------
        // } = T
        //----------------------------------------------------------------------

        #endregion //Metodi speciali per le matrici

        #region Serializzazione

        public string SerializableValue {
            get {
                // Writes xMin;yMin;xMax;yMax, the order in which the setter parses them.
                return DefaultUtils.DoubleToString(pMin.xd, false) + ";" +
                    DefaultUtils.DoubleToString(pMin.yd, false) + ";" +
                    DefaultUtils.DoubleToString(pMax.xd, false) + ";" +
                    DefaultUtils.DoubleToString(pMax.yd, false);
            }
            set {
                // Any error is swallowed and coordinates assigned before it are kept: "1;2;x;4"
                // sets pMin to (1, 2) and leaves pMax unchanged, fewer than four fields stop at
                // the first missing index, and a null string changes nothing.
                try {
                    string[] p = value.Split(';');
                    // Parsing uses the invariant culture, so the result does not depend on the
                    // machine's locale.
                    pMin.xd = double.Parse(p[0], CultureInfo.InvariantCulture);
                    pMin.yd = double.Parse(p[1], CultureInfo.InvariantCulture);
                    pMax.xd = double.Parse(p[2], CultureInfo.InvariantCulture);
                    pMax.yd = double.Parse(p[3], CultureInfo.InvariantCulture);
                } catch { }
            }
        }

        #endregion //Serializzazione

        #region Metodi aggiunti per compatibilità

        /// <summary>
        /// Each int cast truncates toward zero on its own, so (-1.7, 0.5)-(1.2, 3.9) becomes X -1,
        /// Y 0, Width 2, Height 3.
        /// </summary>
        public Rectangle rectangle { get { return new Rectangle((int)pMin.xd, (int)pMin.yd, (int)width, (int)height); } }

        /// <summary>
        /// Same layout as the implicit RectangleF conversion, narrowing each value to float.
        /// </summary>
        public RectangleF rectangleF { get { return new RectangleF((float)pMin.xd, (float)pMin.yd, (float)width, (float)height); } }

        #endregion //Metodi aggiunti per compatibilità
    }
}
