using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TeltaZo
{
    [Serializable()]
    [XmlRoot(ElementName = "TeltaZo.TPoint2d")]
    [AlternateNames("TeltaZo.TPoint2d")]
    [Serialize("TeltaZo.Point2d")]
    public partial class Point2d : ICopyable<Point2d>, ICloneable<Point2d>, ISerializable, ISerializableAsValue, IDeepCopy, System.Runtime.Serialization.ISerializable
    {

        #region CostruttoriECampi
        // campi
        internal double _x, _y;

        // costruttori

        /// <summary>
        /// Inizializza una istanza di classe Point2d in posizione (0,0)
        /// </summary>
        public Point2d() { _x = 0; _y = 0; }

        /// <summary>
        /// Inizializza una istanza nulla di classe Point2d
        /// </summary> 
        public Point2d(Defs.TNull dummy) { _x = Defs.Null; _y = Defs.Null; }

        /// <summary>
        /// Inizializza una istanza di classe Point2d con passati i valori (_x,_y)
        /// </summary>
        public Point2d(double _x, double _y) { this._x = _x; this._y = _y; }
        
        /// <summary>
        /// Inizializza una istanza di classe Point2d con passati i valori dalla classe passata come parametro
        /// </summary>
        public Point2d(Point2d obj) { this._x = obj._x; this._y = obj._y; }

        /// <summary>
        /// Inizializza una istanza di classe Point2d con passati i valori dalla classe passata come parametro
        /// </summary>
        public Point2d(Point3d obj) { _x = obj._x; _y = obj._y; }
        #endregion CostruttoriECampi

        #region Proprietà

        /// <summary>
        /// Coordinata in X del punto
        /// </summary>
        [Serialize]
        public double x
        {
            get { return _x; }
            set { _x = value; }
        }

        /// <summary>
        /// Coordinata in Y del punto
        /// </summary>
        [Serialize]
        public double y
        {
            get { return _y; }
            set { _y = value; }
        }

        #endregion Proprietà

        #region constructor  con segnatura differente

        /// <summary>
        /// Deserialization constructor paired with GetObjectData below; the "x" and "y" keys must
        /// stay identical in both.
        /// </summary>
        protected Point2d(SerializationInfo info, StreamingContext context)
        {
            _x = info.GetDouble("x");
            _y = info.GetDouble("y");
        }


        #endregion

        /// <summary>
        /// Operatore di casting esplicito di un punto 3d in un punto 2d
        /// </summary>
        public static explicit operator Point2d(Point3d p)
        {
            return new Point2d(p._x, p._y);
        }

        /// <summary>
        /// Operatore di casting implicito di un Point in un Point2d
        /// </summary>
        public static implicit operator Point2d(System.Drawing.Point p)
        {
            Point2d pp = new Point2d();
            pp._x = p.X;
            pp._y = p.Y;
            return pp;
        }

        /// <summary>
        /// Operatore di casting implicito di un TNulL in un Point2d
        /// </summary>
        public static implicit operator Point2d(Defs.TNull dummy)
        {
            Point2d pp = new Point2d();
            pp._x = Defs.Null;
            pp._y = Defs.Null;
            return pp;
        }

        #region Copy

        /// <summary>
        /// Copia l´istanza dell´oggetto corrente
        /// </summary>
        public Point2d Copy() { return new Point2d(this); }

        /// <summary>
        /// Clone l´istanza dell´oggetto corrente
        /// </summary>
        public Point2d Clone() { return new Point2d(this); }

        /// <summary>
        /// Imposta una istanza dell´oggetto Point2d con i valori passati come parametro
        /// </summary>
        public Point2d Set(double x, double y)
        {
            _x = x; _y = y;
            return this;
        }

        /// <summary>
        /// Imposta una istanza dell´oggetto Point2d con i valori passati come parametro
        /// </summary>
        public Point2d Set(Point2d p)
        {
            _x = p._x; _y = p._y;
            return this;
        }

        #endregion Copy

        #region Comparazione

        /// <summary>
        /// Operatore di comparazione di due istanze di oggetto Point2d
        /// </summary>
        public static bool operator ==(Point2d p1, Point2d p2)
        {
            // Casting to object forces reference comparison, so this operator does not call itself
            // recursively.
            if (p1 == (object)null)
                return p2 == (object)null;
            if (p2 == (object)null)
                return false;
            // Coordinates are compared within the tolerance of Defs.IsZero, not exactly, so the
            // relation is not transitive.
            return (Defs.IsZero(p1._x - p2._x) && Defs.IsZero(p1._y - p2._y));
        }

        /// <summary>
        /// Operatore di comparazione di due istanze di oggetto Point2d
        /// </summary>
        public static bool operator !=(Point2d p1, Point2d p2) { return !(p1 == p2); }

        /// <summary>
        /// Metodo di override di Equals
        /// </summary>
        public override bool Equals(object obj)
        {

            if (this == (object)null)
                return obj == (object)null;
            if (obj == (object)null)
                return false;
            if (!(obj?.GetType() == this.GetType()))
                return false;
            return this == (Point2d)obj;
        }

        /// <summary>
        /// Metodo di override di GetHashCode
        /// </summary>
        public override int GetHashCode() { return 0; }

        #endregion Comparazione

        #region Metodi assegnazione e stato

        /// <summary>
        /// Imposta una istanza dell´oggetto
        /// </summary> 
        public void Assign(Defs.TNull dummy) { _x = dummy; _y = dummy; }

        /// <summary>
        /// Imposta una istanza dell´oggetto Point2d con i valori passati come parametro
        /// </summary>
        public void Assign(Point2d p) { _x = p._x; _y = p._y; }

        /// <summary>
        /// Imposta una istanza dell´oggetto Point2d con i valori passati come parametro
        /// </summary>
        public void Assign(double x, double y) { _x = x; _y = y; }

        /// <summary>
        /// Restituisce true se l´istanza corrente è oggetto nullo
        /// </summary>
        public bool IsNull() { return Defs.IsNull(_x) || Defs.IsNull(_y); }
        #endregion Metodi assegnazione e stato

        #region Svariati

        /// <summary>
        /// access to coordinates by array index operator
        /// </summary>
        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return _x;
                    case 1: return _y;
                    default: throw new ArgumentOutOfRangeException("Point2d");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: _x = value; break;
                    case 1: _y = value; break;
                    default: throw new ArgumentOutOfRangeException("Point2d");
                }
            }
        }

        /// <summary>
        /// Stringa di descrizione
        /// </summary>
        public override string ToString()
        {
            var s = "[";
            if (Defs.IsNull(_x)) s += ".."; else s += _x.ToString("G", CultureInfo.InvariantCulture);
            s += " ";
            if (Defs.IsNull(_y)) s += ".."; else s += _y.ToString("G", CultureInfo.InvariantCulture);
            s += "]";
            return s;
        }

        /// <summary>
        /// Stringa di descrizione decimals decimali
        /// </summary>
        public string ToString(int decimals)
        {
            var s = "[";
            if (Defs.IsNull(_x)) s += ".."; else s += Converters.ToString(_x, decimals, false);
            s += " ";
            if (Defs.IsNull(_y)) s += ".."; else s += Converters.ToString(_y, decimals, false);
            s += "]";
            return s;
        }

        #endregion Svariati
        #region funzioni vettoriali

        /// <summary>
        /// Lunghezza del vettore
        /// </summary>
        public double length => Math.Sqrt(_x * _x + _y * _y);

        /// <summary>
        /// Distanza di un punto da un altro punto
        /// </summary> 
        public double Dist(Point2d p2) { return Dist(p2._x, p2._y); }

        /// <summary>
        /// Distanza di un punto da un altro punto
        /// </summary> 
        public double Dist(double x, double y) { double dx = _x - x, dy = _y - y; return Math.Sqrt(dx * dx + dy * dy); }

        /// <summary>
        /// Distanza di un punto dall'origine
        /// </summary>
        public double Dist() { return Dist(new Point2d(0, 0)); }

        /// <summary>
        /// Massimo scarto assoluto delle coordinate di un punto dall'origine
        /// </summary>
        public double DistQ() { return DistQ(0, 0); }
        /// <summary>
        /// Massimo scarto assoluto delle coordinate di un punto da un altro punto
        /// </summary>
        public double DistQ(double x, double y) { double dx = _x - x, dy = _y - y; return Math.Max(Math.Abs(dx), Math.Abs(dy)); }

        /// <summary>
        /// Massimo scarto assoluto delle coordinate di un punto da un altro punto
        /// </summary>
        public double DistQ(Point2d p2) { return DistQ(p2._x, p2._y); }


        #endregion funzioni vettoriali
        #region operatoriMoltiplicazioneETrasformazioni

        /// <summary>
        /// Operatore di moltiplicazione tra un punto ed una trasformazione 2d. Restituisce un nuovo punto trasformato
        /// </summary>
        public static Point2d operator *(Point2d p, Transform2d t)
        {
            // A null point comes back as a copy, so the operator always yields a new instance.
            if (!p)
                return p.Copy();

            double pX = p._x,
                    pY = p._y;
            int pId = 1;
            double tX1 = t[0, 0], tY1 = t[0, 1], tP1 = t[0, 2],
                    tX2 = t[1, 0], tY2 = t[1, 1], tP2 = t[1, 2],
                    tX3 = t[2, 0], tY3 = t[2, 1], tP3 = t[2, 2];
            // Row-vector convention: the point [x y 1] is multiplied on the left of the matrix, so
            // row 2 carries the translation and column 2 the projective terms. For an identity
            // matrix with t[2,0]=5, (1,2) becomes (6,2) with weight 1.
            var pqX = pX * tX1 + pY * tX2 + pId * tX3;
            var pqY = pX * tY1 + pY * tY2 + pId * tY3;
            var pqId = pX * tP1 + pY * tP2 + pId * tP3;
            // The third component is the homogeneous weight; coordinates are divided by it only
            // when it is farther than 1e-8 from zero, otherwise the point has no finite image and
            // a null point is returned.
            if (Math.Abs(pqId) > 0.00000001)
            {
                pqX /= pqId;
                pqY /= pqId;
            }
            else
                return new Point2d(Defs.Null);
            return new Point2d(pqX, pqY);
        }

        /// <summary>
        /// Operatore di moltiplicazione tra un punto ed una trasformazione 3d. Restituisce un nuovo punto trasformato
        /// </summary>
        public static Point2d operator *(Point2d p, Transform3d t)
        {
            // Unlike the 2d overload, a null input is returned as the same instance, not a copy,
            // so callers that mutate the result also mutate the input.
            if (!p)
                return p;
            double pX = p._x,
                  pY = p._y;
            int pId = 1;
            // Only rows and columns 0, 1 and 3 of the 4x4 matrix are read, which drops Z entirely
            // and treats the point as lying on the plane z = 0.
            double tX1 = t[0, 0], tY1 = t[0, 1], tP1 = t[0, 3],
                    tX2 = t[1, 0], tY2 = t[1, 1], tP2 = t[1, 3],
                    tX3 = t[3, 0], tY3 = t[3, 1], tP3 = t[3, 3];
            var pqX = pX * tX1 + pY * tX2 + pId * tX3;
            var pqY = pX * tY1 + pY * tY2 + pId * tY3;
            var pqId = pX * tP1 + pY * tP2 + pId * tP3;
            if (Math.Abs(pqId) > 0.00000001)
            {
                pqX /= pqId;
                pqY /= pqId;
            }
            else
                return new Point2d(Defs.Null);
            return new Point2d(pqX, pqY);
        }

        #endregion operatoriMoltiplicazioneETrasformazioni

        #region OperatoriVari
        /// <summary>
        /// Operatore di cast implicito verso un tipo booleano
        /// </summary>
        public static implicit operator bool(Point2d p) { return p != null && !Defs.IsNull(p._x) && !Defs.IsNull(p._y); }

        /// <summary>
        /// Unlike the bool conversion, these operators read the fields without checking for a null
        /// reference.
        /// </summary>
        public static bool operator true(Point2d p) { return !Defs.IsNull(p._x) && !Defs.IsNull(p._y); }

        public static bool operator false(Point2d p) { return Defs.IsNull(p._x) || Defs.IsNull(p._y); }

        /// <summary>
        /// Operatore di addizione tra una istanza di oggetto Point2d e un double
        /// </summary>
        public static Point2d operator +(Point2d p, double v)
        {
            var q = p.Clone();
            // Only a non-null clone is modified, so arithmetic on a null point gives a null point.
            if (q)
            {
                q._x = q._x + v;
                q._y = q._y + v;
            }

            return q;
        }

        /// <summary>
        /// Operatore di sottrrazione tra una istanza di oggetto Point2d e un double
        /// </summary>
        public static Point2d operator -(Point2d p, double v)
        {
            var q = p.Clone();
            if (q)
            {
                q._x = q._x - v;
                q._y = q._y - v;
            }

            return (q);
        }

        /// <summary>
        /// Operatore di moltiplicazione tra una istanza di oggetto Point2d e un double
        /// </summary>
        public static Point2d operator *(Point2d p, double v)
        {
            var q = p.Clone();
            if (q)
            {
                q._x = q._x * v;
                q._y = q._y * v;
            }

            return (q);
        }

        /// <summary>
        /// Operatore di moltiplicazione tra una istanza di oggetto Point2d e Angle
        /// </summary>
        public static Point2d operator *(Point2d p, Angle angle)
        {
            return p.Rotate(angle);
        }

        /// <summary>
        /// Operatore di divisione tra una istanza di oggetto Point2d e un double
        /// </summary>
        public static Point2d operator /(Point2d p, double v)
        {
            var q = p.Clone();
            if (q)
            {
                q._x = q._x / v;
                q._y = q._y / v;
            }

            return (q);
        }

        /// <summary>
        /// Operatore di addizione tra due istanze di oggetto Point2d
        /// </summary>
        public static Point2d operator +(Point2d p, Point2d p2)
        {
            // Only the left operand is checked for null; a null right operand adds its null marker
            // values to the coordinates.
            Point2d q = p.Clone();
            if (q)
            {
                q._x = q._x + p2._x;
                q._y = q._y + p2._y;
            }

            return (q);
        }

        /// <summary>
        /// Operatore di sottrrazione tra due istanze di oggetto Point2d
        /// </summary>
        public static Point2d operator -(Point2d p, Point2d p2)
        {
            Point2d q = p.Clone();
            if (q)
            {
                q._x = q._x - p2._x;
                q._y = q._y - p2._y;
            }

            return (q);
        }

        /// <summary>
        /// Metodo di negazione delle coordinate di un punto
        /// </summary>
        public static Point2d operator -(Point2d p)
        {
            Point2d q = p.Clone();
            if (q)
            {
                q._x = -q._x;
                q._y = -q._y;
            }

            return (q);
        }
        #endregion OperatoriVari

        #region altri metodioperatori    

        /// <summary>
        /// Restituisce true se il punto appartiene al rettangolo passato come parametro
        /// </summary>
        public bool IsInside(DRect r)
        {

            if (!this)
                return false;
            // The rectangle is normalized first so pMin and pMax are ordered whichever corners it
            // was built from; the bounds are then widened by 1e-8 so border points count as
            // inside.
            r.Normalize();
            if (_x < r.pMin._x - 0.00000001 || _y < r.pMin._y - 0.00000001 || _x > r.pMax._x + 0.00000001 || _y > r.pMax._y + 0.00000001)
                return false;
            return true;
        }

        /// <summary>
        /// Restituisce true se il punto appartiene all´insieme di punti passato come parametro
        /// </summary>
        public bool IsInside(IEnumerable<Point2d> points)
        {
            if (points == null) return false;
            // Membership uses Equals, so it inherits the tolerance-based comparison; a null
            // element in the sequence throws.
            foreach (var p in points)
            { if (p.Equals(this)) return true; }
            return false;
        }

        /// <summary>
        /// Restituisce true se il punto appartiene alla linea passata come parametro
        /// </summary>
        public bool IsInside(Line2d l, bool isInfinite = false)
        {
            // The point must lie within 1e-8 of the line; when the line is not infinite, its
            // abscissa along the segment must also fall in [0, 1] with the same tolerance.
            if (Math.Abs(l.Dist(this)) > 0.00000001)
                return false;
            if (!isInfinite)
            {
                var abscissa = l.Abscissa(this);
                if (abscissa < -0.00000001 || abscissa > 1 + 0.00000001)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// restituisce il punto ruotato di un angolo
        /// </summary>
        public Point2d Rotate(Angle angle, Point2d center = null)
        {

            if (IsNull())
                return new Point2d(Defs.Null);
            var cos = angle._cos;
            var sin = angle._sin;
            var cX = center != null ? center.x : 0;
            var cY = center != null ? center.y : 0;

            // Positive angles turn clockwise in a Y-up system: rotating (1,0) by 90 degrees about
            // the origin gives (0,-1). With center null the rotation is about the origin.
            return new Point2d(cos * (x - cX) + sin * (y - cY) + cX,
                               cos * (y - cY) - sin * (x - cX) + cY);
        }




        #endregion

        /// <summary>
        /// Determina se un punto è interno ad un poligono chiuso
        /// </summary>
        public bool IsInside(Polyg2d Polyg)
        {
            bool c = false;
            int i, j;
            int npol = Polyg.Count();
            // j trails i by one, starting from the last vertex, so the closing edge from the last
            // vertex to the first is included without the polygon repeating its first point. An
            // empty polygon runs no iterations and gives false.
            for (i = 0, j = npol - 1; i < npol; j = i++)
            {
                Point2d v1 = Polyg[i];
                Point2d v2 = Polyg[j];
                // Ray-casting parity test: each edge whose Y span straddles the point flips the
                // state when the crossing lies to the right. The half-open test (<= on one end, <
                // on the other) keeps a vertex shared by two edges from being counted twice and
                // excludes horizontal edges, so the division below never sees v2.y == v1.y.
                if ((((v1.y <= this._y) && (this._y < v2.y)) || ((v2.y <= this._y) && (this._y < v1.y))))
                    if (this._x < (v2.x - v1.x) * (this._y - v1.y) / (v2.y - v1.y) + v1.x)
                        c = !c;
            }
            return c;
        }

        /// <summary>
        /// Determina se il punto è interno al PolygBoolean
        /// </summary>
        /// <param name="pb">PolyBoolean</param>
        public bool IsInside(PolygBoolean.PolygBoolean pb)
        {
            return pb.Contains(this);
        }

        /// <summary>
        /// Determina se un punto è interno ad un triangolo specificando
        /// se i punti della frontiera sono considerati appartenenti o meno al poligono
        /// </summary>
        public bool IsInside(Point2d p1, Point2d p2, Point2d p3, bool optimistic = true)
        {
            var v0 = p3 - p1;
            var v1 = p2 - p1;
            var v2 = this - p1;

            var dot00 = v0.DotProduct(v0);
            var dot01 = v0.DotProduct(v1);
            var dot02 = v0.DotProduct(v2);
            var dot11 = v1.DotProduct(v1);
            var dot12 = v1.DotProduct(v2);

            // Barycentric coordinates of the point relative to p1 along p3-p1 (u) and p2-p1 (v). A
            // degenerate triangle with collinear vertices makes the denominator zero, giving an
            // infinite or NaN factor.
            var invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
            var u = (dot11 * dot02 - dot01 * dot12) * invDenom;
            var v = (dot00 * dot12 - dot01 * dot02) * invDenom;

            // optimistic widens the triangle by 1e-8 so that points on the border count as inside;
            // otherwise it shrinks it by the same amount and they count as outside.
            var eps = optimistic ? 0.00000001 : -0.00000001;

            // Inside means u >= 0, v >= 0 and u + v < 1 within the tolerance; for the triangle
            // (0,0),(1,0),(0,1) the point (0.25,0.25) gives u = v = 0.25.
            return u >= -eps && v >= -eps && u + v < 1 + eps;
        }

        #region xJs
        /// <summary>
        /// Crea una istanza della classe Point2d con passati i parametri e ne restituisce il punto
        /// </summary>
        public static Point2d New(double x, double y) { return new Point2d(x, y); }

        public string asJS => "Point2d.New(" + _x.ConvertToString(false) + "," + _y.ConvertToString(false) + ")";
        #endregion

        #region Normalizzatore
        /// <summary>
        /// Normalizza il punto corrente
        /// </summary>
        public void Normalize()
        {
            PointEx.Transform(this, angle);
        }
        /// <summary>
        /// Calcola l'angolo del punto rispetto all'origene degli assi
        /// </summary>
        public Angle angle
        {
            get
            {
                var dist = Math.Sqrt(_x * _x + _y * _y);
                // A point within 1e-8 of the origin has no direction, so the angle is null.
                if (dist <= 0.00000001) return null;

                // Near the Y axis the angle is set directly to 90 or 270 degrees, avoiding
                // Asin/Acos on values at the edge of their domain.
                if (Math.Abs(_x) < 0.00000001)
                {
                    if (_y > 0.0)
                        return new Angle(Math.PI / 2.0, Angle.Rad);
                    else
                        return new Angle(Math.PI / 2.0, Angle.Rad) * 3.0;
                }

                double sin = _y / dist;
                double cos = _x / dist;
                double acsin = Math.Asin(sin);
                double angle = Math.Acos(cos);
                // Acos only yields 0..pi, so when the sine is negative the angle is mirrored to
                // pi..2pi; the result always lies in [0, 2pi). For (1,-1), Acos gives pi/4 and the
                // result is 7pi/4.
                if (acsin < 0)
                    angle = 2 * Math.PI - angle;
                return new Angle(angle, Angle.Rad);
            }
        }
        #endregion

        public Point3d as3d
        {
            get { return new Point3d(_x, _y); }
        }

        public Point3d to3d
        {
            get { return PointEx.ToPoint3d(this); }
        }

        public Point3d To3d(double z = 0)
        {
            return new Point3d(x, y, z);
        }

        public Point2d normalized
        {
            get
            {
                var d = length;
                // A zero-length vector cannot be scaled to unit length, so a copy of it is
                // returned unchanged.
                if (Defs.IsZero(d)) return Copy();
                return this / d;
            }
        }

        // Moltiplicazione scalare
        public double DotProduct(Point2d p) => _x * p._x + _y * p._y;

        public static double operator *(Point2d p1, Point2d p2) => p1._x * p2._x + p1._y * p2._y;

        public double CrossProduct(Point2d p2)
        {
            //moltiplicazione con esternale in 2d si ottiene il valore dell´area del parallelogramma.
            if (this.IsNull() || p2.IsNull()) return double.NaN;
            Point2d p1 = this;
            return p1._x * p2._y - p1._y * p2._x;
        }

        public static double operator ^(Point2d p1, Point2d p2) => p1.CrossProduct(p2);

        public static Point2d Min(Point2d p1, Point2d p2)
        {
            // A null argument is ignored, so a bounding box can be built up starting from a null
            // point; the non-null argument itself is returned, not a copy.
            if (p1.IsNull()) return p2;
            if (p2.IsNull()) return p1;
            return new Point2d(Math.Min(p1._x, p2._x), Math.Min(p1._y, p2._y));
        }

        public static Point2d Max(Point2d p1, Point2d p2)
        {
            if (p1.IsNull()) return p2;
            if (p2.IsNull()) return p1;
            return new Point2d(Math.Max(p1._x, p2._x), Math.Max(p1._y, p2._y));
        }

        #region Serialization/Copy

        /// <summary>
        /// Lettura dal serializzatore
        /// </summary>
        public void Read(ISerializerReader reader) { PointEx.ReadFrom(this, reader); }

        /// <summary>
        /// Scrittura sul serializzatore
        /// </summary>
        public void Write(ISerializerWriter writer) { PointEx.WriteTo(this, writer); }
        #endregion Serialization/Copy


        public string SerializableValue
        {

            get { return x.ConvertToString(false) + ";" + y.ConvertToString(false); }
            set
            {
                // Malformed or incomplete text is ignored: any coordinate already parsed stays
                // assigned and the other keeps its previous value.
                try
                {
                    // The format is "x;y" written with invariant culture, matching the getter
                    // above.
                    string[] vals = value.Split(';');
                    _x = double.Parse(vals[0], CultureInfo.InvariantCulture);
                    _y = double.Parse(vals[1], CultureInfo.InvariantCulture);
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Metodo d readFromJson. Restituisce il punto letti dai dati delle Json
        /// </summary>
        public static Point2d ReadFromJSon(Dictionary<string, object> Data)
        {
            var aPoint = new Point2d();
            foreach (var item in Data.Keys)
            {
                var aValue = Data[item];
                double aDoubleValue = 0d;
                // JSON numbers may come in as int, double or decimal; any other type gives 0. Keys
                // other than "x" and "y" are ignored, and a missing key leaves that coordinate at
                // 0.
                if (aValue is int)
                    aDoubleValue = (int)aValue;
                else if (aValue is double)
                    aDoubleValue = (double)aValue;
                else if (aValue is decimal)
                    aDoubleValue = (double)(decimal)aValue;
                if (item == "x")
                    aPoint._x = aDoubleValue;
                else if (item == "y")
                    aPoint._y = aDoubleValue;
            }
            return aPoint;
        }

        void System.Runtime.Serialization.ISerializable.GetObjectData( SerializationInfo info, StreamingContext context )
        {
            info.AddValue("x", _x);
            info.AddValue("y", _y);
        }
    }
}
