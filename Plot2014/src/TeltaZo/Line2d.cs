/*
 * Models a two-dimensional segment between two points, used both as a bounded segment and as the
 * infinite line through it, with transforms, intersections, distances and clipping against
 * rectangles, circles and polygons. Nearly every method first checks validity through the bool
 * conversion, which needs both endpoints non-null, and returns the Defs.Null marker when a result
 * cannot be formed. Line equations come from the a, b and c properties, which feed Substitute,
 * Position, Contains, X, Y and Dist. Clipping builds on Intersect, ClipIntersect and the
 * Cohen-Sutherland outcodes, and polygon clipping orders crossings by position along the segment
 * through the nested SortedPoints helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace TeltaZo
{
    [AlternateNames("TeltaZo.TLine2d")]
    [XmlRoot(ElementName = "TeltaZo.TLine2d")]
    /// <summary>
    /// 2D Line defined by two points.
    /// </summary>
    public partial class Line2d : ICopyable<Line2d>, ICloneable<Line2d>
    {
        /// <summary>
        /// Endpoint storage; the constructors fill these in place, while the p1 and p2 setters and
        /// Assign replace them.
        /// </summary>
        private Point2d _p1;
        private Point2d _p2;

        /// <summary>
        /// Each line starts with two freshly created points so the other constructors can write
        /// coordinates into them.
        /// </summary>
        public Line2d()
        {
            _p1 = new Point2d();
            _p2 = new Point2d();
        }

        /// <summary>
        /// Chains to the default constructor, then writes raw coordinates into the new endpoints.
        /// </summary>
        public Line2d(double p1x, double p1y, double p2x, double p2y) : this()
        {
            _p1.x = p1x;
            _p1.y = p1y;
            _p2.x = p2x;
            _p2.y = p2y;
        }

        /// <summary>
        /// Copies coordinates into the line's own endpoint objects rather than storing the
        /// arguments, so later edits to p1 or p2 passed in do not move this line.
        /// </summary>
        public Line2d(Point2d p1, Point2d p2) : this()
        {
            _p1.x = p1.x;
            _p1.y = p1.y;
            _p2.x = p2.x;
            _p2.y = p2.y;
        }

        /// <summary>
        /// Copy constructor used by Copy and Clone; coordinates are copied one by one into the new
        /// endpoints.
        /// </summary>
        public Line2d(Line2d obj) : this()
        {
            _p1.x = obj.p1.x;
            _p1.y = obj.p1.y;
            _p2.x = obj.p2.x;
            _p2.y = obj.p2.y;
        }

        /// <summary>
        /// Builds the projection of a 3D line onto the XY plane; the z values of the source points
        /// are dropped.
        /// </summary>
        public Line2d(Line3d obj) : this()
        {
            _p1.x = obj.p1.x;
            _p1.y = obj.p1.y;
            _p2.x = obj.p2.x;
            _p2.y = obj.p2.y;
        }

        /// <summary>
        /// Serialized start point; the setter stores the given point as it stands.
        /// </summary>
        [Serialize("p1")]
        /// <summary>
        /// Start point.
        /// </summary>
        public Point2d p1 { get => _p1; set => _p1 = value; }

        /// <summary>
        /// Serialized end point; the setter stores the given point as it stands.
        /// </summary>
        [Serialize("p2")]
        /// <summary>
        /// End point.
        /// </summary>
        public Point2d p2 { get => _p2; set => _p2 = value; }

        /// <summary>
        /// A line counts as null as soon as either endpoint is null, the complement of the bool
        /// conversion.
        /// </summary>
        public bool IsNull()
        {
            return _p1.IsNull() || _p2.IsNull();
        }

        //STATIC OPERATORS
        public static implicit operator Line2d(Defs.TNull dummy)
        {
            // Lets Defs.Null be assigned to a Line2d, producing a line whose two endpoints are
            // both the null marker, so the bool conversion reports it invalid.
            Line2d l = new Line2d();
            l.p1 = Defs.Null;
            l.p2 = Defs.Null;
            return l;
        }

        public static explicit operator Line3d(Line2d l)
        {
            // Converts each endpoint through the Point3d explicit conversion; how z is filled is
            // left to that conversion.
            Line3d l3 = new Line3d();
            l3.p1 = (Point3d)l.p1;
            l3.p2 = (Point3d)l.p2;
            return l3;
        }

        public void Assign(Line2d l)
        {
            // Replaces both endpoints with points built from l's endpoints through the Point2d
            // copy constructor.
            _p1 = new Point2d(l._p1);
            _p2 = new Point2d(l._p2);
        }

        /// <summary>
        /// Direction vector from p1 to p2, not normalized; for (1,1)-(4,5) it is (3,4).
        /// </summary>
        public Point2d vector { get { return _p2 - _p1; } }

        /// <summary>
        /// Unit normal (dy, -dx), which points to the right of the direction: for (0,0)-(1,0) it is
        /// (0,-1).
        /// </summary>
        public Point2d normal { get { return new Point2d(_p2.y - _p1.y, _p1.x - _p2.x).Normalized(); } }

        /// <summary>
        /// Both endpoints receive the same z, so the result lies in a plane parallel to XY; the
        /// default puts it on z = 0.
        /// </summary>
        public Line3d To3d(double z = 0)
        {
            Line3d ret = new Line3d();
            ret.p1 = new Point3d(_p1.x, _p1.y, z);
            ret.p2 = new Point3d(_p2.x, _p2.y, z);
            return ret;
        }

        /// <summary>
        /// Copy and Clone both return a new line through the copy constructor.
        /// </summary>
        public Line2d Copy() { return new Line2d(this); }

        public Line2d Clone() { return new Line2d(this); }

        /// <summary>
        /// Formats as "[p1 p2]" using the points' own ToString.
        /// </summary>
        public override string ToString()
        {
            return "[" + _p1.ToString() + " " + _p2.ToString() + "]";
        }

        /// <summary>
        /// Euclidean distance between the endpoints, recomputed on each read.
        /// </summary>
        public double length { get { return MathUti.Distance(this._p1, this._p2); } }

        /// <summary>
        /// An invalid line is returned as the same instance, not a copy; a valid one is copied and
        /// each endpoint transformed.
        /// </summary>
        public static Line2d operator *(Line2d l, Transform2d t)
        {
            //Controlliamo che il segmento sia valido
            if (l == false) return l;
            //Calcoliamo le trasformazioni dei vertici
            Line2d ret = l.Copy();
            // Only the endpoints are transformed, which holds because the transform is applied
            // point by point and a line stays a line under affine maps.
            ret.p1 = ret.p1 * t;
            ret.p2 = ret.p2 * t;
            return ret;
        }

        /// <summary>
        /// A line is true only when both endpoints convert to true; this conversion drives the
        /// !this and true == line checks throughout the class.
        /// </summary>
        public static implicit operator bool(Line2d l)
        {
            if (true == l.p1) return true == l.p2;
            return false;
        }

        /// <summary>
        /// Matches the implicit bool conversion so the line can be used in conditional operators.
        /// </summary>
        public static bool operator true(Line2d l)
        {
            if (true == l.p1) return true == l.p2;
            return false;
        }

        /// <summary>
        /// Reports false as soon as either endpoint is invalid, the exact complement of operator
        /// true.
        /// </summary>
        public static bool operator false(Line2d l)
        {
            if (true == l.p1) return false == l.p2;
            return true;
        }

        /// <summary>
        /// Translates both endpoints by p; an invalid line comes back as an untouched copy.
        /// </summary>
        public static Line2d operator +(Line2d l, Point2d p)
        {
            Line2d ret = l.Copy();
            //Controllo che il segmento sia valido
            if (true == ret)
            {
                ret.p1 = ret.p1 + p;
                ret.p2 = ret.p2 + p;
            }
            return ret;
        }

        /// <summary>
        /// Translates both endpoints by -p; used by the circle intersection to move the center to
        /// the origin.
        /// </summary>
        public static Line2d operator -(Line2d l, Point2d p)
        {
            Line2d ret = l.Copy();
            //Controllo che il segmento sia valido
            if (true == ret)
            {
                ret.p1 = ret.p1 - p;
                ret.p2 = ret.p2 - p;
            }
            return ret;
        }

        /// <summary>
        /// Scales both endpoints about the origin, so the line moves as well as stretches unless it
        /// passes through the origin.
        /// </summary>
        public static Line2d operator *(Line2d l, double v)
        {
            Line2d ret = l.Copy();
            //Controllo che il segmento sia valido
            if (true == ret)
            {
                ret.p1 = ret.p1 * v;
                ret.p2 = ret.p2 * v;
            }
            return ret;
        }

        /// <summary>
        /// A null divisor turns both endpoints into the null marker, which makes the result
        /// invalid.
        /// </summary>
        public static Line2d operator /(Line2d l, double v)
        {
            Line2d ret = l.Copy();
            //Controlliamo il segmento sia valido e che v sia definito
            if (true == ret)
            {
                if (Defs.IsNull(v)) { ret.p1 = Defs.Null; ret.p2 = Defs.Null; }
                else { ret.p1 = ret.p1 / v; ret.p2 = ret.p2 / v; }
            }
            return ret;
        }

        /// <summary>
        /// Compares the ratios dx/dy of the two lines with a 1E-4 tolerance; e.g. (0,0)-(2,1) and
        /// (0,1)-(4,3) both give 2 and are parallel. Any invalid line gives false.
        /// </summary>
        public bool IsParallel(Line2d l2)
        {
            if (!this || !l2) return false;
            double lx1 = _p2.x - _p1.x;
            double ly1 = _p2.y - _p1.y;
            double lx2 = l2._p2.x - l2._p1.x;
            double ly2 = l2._p2.y - l2._p1.y;
            double absDy1 = Math.Abs(ly1);
            double absDy2 = Math.Abs(ly2);
            // The same tolerance decides when a line is too close to horizontal for the ratio to
            // be used.
            double k = 1E-4;
            // Both lines have a usable dy, so parallelism means equal dx/dy ratios.
            if ((absDy1 > k) && (absDy2 > k)) return Math.Abs(lx1 / ly1 - lx2 / ly2) < k;
            // Otherwise they are parallel only when both are near-horizontal; one horizontal and
            // one not gives false.
            return absDy1 < k && absDy2 < k;
        }

        /// <summary>
        /// Intersects the two infinite lines through the segments, not the segments themselves;
        /// zero-length, invalid or parallel inputs return the null marker.
        /// </summary>
        public Point2d Intersect(Line2d l)
        {
            //Controlliamo che il segmento sia valido e che abbia lunghezza non nulla
            if (!this || vector.length < 1E-8) return Defs.Null;
            //Controlliamo che il segmento l sia valido e che abbia lunghezza non nulla
            if (!l || l.vector.length < 1E-8) return Defs.Null;
            //Controlliamo che se i due segmenti sono paralleli allora non hanno intersezione
            if (this.IsParallel(l)) return Defs.Null;
            //Determiniamo l'intersezione
            double p1x = _p1.x; double p1y = _p1.y;
            double p2x = _p2.x; double p2y = _p2.y;
            double l1x = l._p1.x; double l1y = l._p1.y;
            double l2x = l._p2.x; double l2y = l._p2.y;
            // Denominator is the 2x2 determinant (p1x-p2x)(l1y-l2y)-(p1y-p2y)(l1x-l2x); near zero
            // it means the lines do not meet in one point.
            double d = p1x * (l1y - l2y) + p2x * (l2y - l1y) + (l1x - l2x) * (p2y - p1y);
            if (Math.Abs(d) < 1E-8) return Defs.Null;
            Point2d ret = new Point2d();
            // Closed-form crossing: for (0,0)-(2,2) against (0,2)-(2,0), d = -8 and both
            // numerators are -8, giving (1,1).
            ret.x = (p1x * (l1x * (p2y - l2y) + l2x * (l1y - p2y)) - p2x * (l1x * (p1y - l2y) + l2x * (l1y - p1y))) / d;
            ret.y = (p1x * p2y * (l1y - l2y) + p2x * p1y * (l2y - l1y) + (p2y - p1y) * (l1x * l2y - l2x * l1y)) / d;
            return ret;
        }

        /// <summary>
        /// Yields each crossing of this segment with a polygon edge that lies on both, in outline
        /// order, without removing duplicates at shared vertices.
        /// </summary>
        public IEnumerable<Point2d> Intersections(Polyg2d polyg)
        {
            foreach (Line2d l in polyg.outline)
            {
                Point2d pi = this.ClipIntersect(l);
                if (true == pi) yield return pi;
            }
            yield break;
        }

        /// <summary>
        /// As Intersections but with infinite lines, so points beyond this segment or the edges are
        /// included.
        /// </summary>
        public IEnumerable<Point2d> IntersectionsInfinite(Polyg2d polyg)
        {
            foreach (Line2d l in polyg.outline)
            {
                Point2d pi = this.Intersect(l);
                if (true == pi) yield return pi;
            }
            yield break;
        }

        /// <summary>
        /// Crosses the infinite line with the vertical line at x; vertical segments return the null
        /// marker since they never meet a different vertical line in one point.
        /// </summary>
        public Point2d IntersectX(double x, bool clip = false)
        {
            //Controlliamo che il segmento sia valido e che abbia lunghezza non nulla
            if (!this || vector.length < 1E-8) return Defs.Null;
            //Controlliamo che il segmento non sia parallelo all'asse delle ordinate
            if (true == MathUti.Epsilon(p1.x - p2.x, 0)) return Defs.Null;
            //Determiniamo l'intersezione
            double p1x = _p1.x; double p1y = _p1.y;
            double p2x = _p2.x; double p2y = _p2.y;
            // The vertical line is built from two arbitrary points at heights 0 and 100 so the
            // general formula can be reused.
            double l1x = x; double l1y = 0;
            double l2x = x; double l2y = 100;
            double d = p1x * (l1y - l2y) + p2x * (l2y - l1y) + (l1x - l2x) * (p2y - p1y);
            if (Math.Abs(d) < 1E-8) return Defs.Null;
            Point2d ret = new Point2d();
            ret.x = (p1x * (l1x * (p2y - l2y) + l2x * (l1y - p2y)) - p2x * (l1x * (p1y - l2y) + l2x * (l1y - p1y))) / d;
            ret.y = (p1x * p2y * (l1y - l2y) + p2x * p1y * (l2y - l1y) + (p2y - p1y) * (l1x * l2y - l2x * l1y)) / d;
            // With clip set, x must lie within the segment's x range; e.g. for (0,0)-(4,2), x = 5
            // is rejected while x = 2 gives (2,1).
            if (true == clip)
            {
                //controlliamo che la x del punto intersezione sia compreso tra la x dei due estremi
                double minX = Math.Min(this.p1.x, this.p2.x);
                double maxX = Math.Max(this.p1.x, this.p2.x);
                if (x < minX || x > maxX) return Defs.Null;
            }
            return ret;
        }

        /// <summary>
        /// Crosses the infinite line with the horizontal line at y; horizontal segments return the
        /// null marker.
        /// </summary>
        public Point2d IntersectY(double y, bool clip = false)
        {
            //Controlliamo che il segmento sia valido e che abbia lunghezza non nulla
            if (!this || vector.length < 1E-8) return Defs.Null;
            //Controlliamo che il segmento non sia parallelo all'asse delle ascisse
            if (true == MathUti.Epsilon(p1.y - p2.y, 0)) return Defs.Null;
            //Determiniamo l'intersezione
            double p1x = _p1.x; double p1y = _p1.y;
            double p2x = _p2.x; double p2y = _p2.y;
            double l1x = 0; double l1y = y;
            double l2x = 100; double l2y = y;
            double d = p1x * (l1y - l2y) + p2x * (l2y - l1y) + (l1x - l2x) * (p2y - p1y);
            if (Math.Abs(d) < 1E-8) return Defs.Null;
            Point2d ret = new Point2d();
            ret.x = (p1x * (l1x * (p2y - l2y) + l2x * (l1y - p2y)) - p2x * (l1x * (p1y - l2y) + l2x * (l1y - p1y))) / d;
            ret.y = (p1x * p2y * (l1y - l2y) + p2x * p1y * (l2y - l1y) + (p2y - p1y) * (l1x * l2y - l2x * l1y)) / d;
            // With clip set, y must lie within the segment's y range.
            if (true == clip)
            {
                //controlliamo che la y del punto intersezione sia compreso tra la y dei due estremi
                double minY = Math.Min(this.p1.y, this.p2.y);
                double maxY = Math.Max(this.p1.y, this.p2.y);
                if (y < minY || y > maxY) return Defs.Null;
            }
            return ret;
        }

        /// <summary>
        /// Keeps the crossing of the infinite lines nearest to p1; the null marker in dMin means
        /// nothing has been stored yet.
        /// </summary>
        public Point2d FirstIntersectInfinite(Polyg2d polyg)
        {
            double dMin = Defs.Null;
            Point2d iMin = Defs.Null;
            foreach (Line2d l in polyg.outline)
            {
                Point2d i = this.Intersect(l);
                if (true == i)
                {
                    double d = MathUti.Distance(i, this._p1);
                    if (Defs.IsNull(dMin) || dMin > d) { dMin = d; iMin = i; }
                }
            }
            return iMin;
        }

        /// <summary>
        /// Same search as FirstIntersectInfinite but only with crossings on both the segment and
        /// the edge; used by GetOutsides to find where the segment leaves or enters a polygon.
        /// </summary>
        public Point2d FirstIntersect(Polyg2d polyg)
        {
            double dMin = Defs.Null;
            Point2d iMin = Defs.Null;
            foreach (Line2d l in polyg.outline)
            {
                Point2d i = this.ClipIntersect(l);
                if (true == i)
                {
                    double d = MathUti.Distance(i, this._p1);
                    if (Defs.IsNull(dMin) || dMin > d) { dMin = d; iMin = i; }
                }
            }
            return iMin;
        }

        /// <summary>
        /// Yields the segment's crossings with the rectangle border, nearest to p1 first; a segment
        /// fully inside yields nothing.
        /// </summary>
        public IEnumerable<Point2d> Intersect(DRect r)
        {
            Line2d l = this;
            //***********************
            // COMPUTATION OF REGION
            //***********************
            // Based on Cohen-Sutherland
            byte INSIDE = 0, LEFT = 1, RIGHT = 2, BOTTOM = 4, TOP = 8;
            // Outcode of each endpoint: zero inside, otherwise bits for the sides it lies beyond;
            // the 1E-8 slack counts points on the border as inside.
            byte reg1 = 0;
            byte reg2 = 0;
            if (l.p1.x < r.pMin.x - 1E-8) reg1 |= LEFT;
            else if (l.p1.x > r.pMax.x + 1E-8) reg1 |= RIGHT;
            if (l.p1.y < r.pMin.y - 1E-8) reg1 |= BOTTOM;
            else if (l.p1.y > r.pMax.y + 1E-8) reg1 |= TOP;
            if (l.p2.x < r.pMin.x - 1E-8) reg2 |= LEFT;
            else if (l.p2.x > r.pMax.x + 1E-8) reg2 |= RIGHT;
            if (l.p2.y < r.pMin.y - 1E-8) reg2 |= BOTTOM;
            else if (l.p2.y > r.pMax.y + 1E-8) reg2 |= TOP;
            //***********************
            // INTERSECTIONS:
            //     1 = INSIDE - INSIDE (NO INTERSECTIONS)
            //     2 = INSIDE - OUTSIDE OR OUTSIDE - INSIDE (1 INTERSECTION)
            //     3 = OUTSIDE - OUTSIDE
            //      3.1 = NO INTERSECTIONS
            //      3.2 = 2 INTERSECTIONS
            if (reg1 == INSIDE && reg2 == INSIDE) { yield break; } //CASO 1
            else if ((reg1 & reg2) != 0) { yield break; } //CASO 3.1: NO INTERSECTIONS
            //CASO 2 o 3.2
            byte regSum = (byte)(reg1 | reg2);
            // Only borders whose bit appears in either outcode are tested, since an endpoint must
            // lie beyond a side for the segment to cross it.
            List<Point2d> pIntersections = new List<Point2d>();
            if ((regSum & TOP) != 0) AddIntersection(this, new Line2d(r.pMin.x, r.pMax.y, r.pMax.x, r.pMax.y), pIntersections);
            if ((regSum & BOTTOM) != 0) AddIntersection(this, new Line2d(r.pMin.x, r.pMin.y, r.pMax.x, r.pMin.y), pIntersections);
            if ((regSum & LEFT) != 0) AddIntersection(this, new Line2d(r.pMin.x, r.pMin.y, r.pMin.x, r.pMax.y), pIntersections);
            if ((regSum & RIGHT) != 0) AddIntersection(this, new Line2d(r.pMax.x, r.pMin.y, r.pMax.x, r.pMax.y), pIntersections);
            //Riordiniamo i punti per distanza da p1
            pIntersections.Sort((pa, pb) => MathUti.Distance(pa, this._p1).CompareTo(MathUti.Distance(pb, this._p1)));
            // Sorting by distance from p1 makes the order follow the segment's direction.
            foreach (Point2d p in pIntersections) yield return p;
            yield break;
        }

        /// <summary>
        /// Coefficient a = dy of the line equation a x + b y + c = 0; a degenerate or invalid line
        /// gives the null marker.
        /// </summary>
        public double a
        {
            get
            {
                if (!this || vector.length < 1E-8) return Defs.Null;
                return _p2.y - _p1.y;
            }
        }

        /// <summary>
        /// Coefficient b = -dx; for (0,0)-(2,0) it is -2.
        /// </summary>
        public double b
        {
            get
            {
                if (!this || vector.length < 1E-8) return Defs.Null;
                return _p1.x - _p2.x;
            }
        }

        /// <summary>
        /// Coefficient c chosen so both endpoints satisfy the equation: for (0,0)-(2,0) it is 0.
        /// </summary>
        public double c
        {
            get
            {
                if (!this || vector.length < 1E-8) return Defs.Null;
                return _p2.x * _p1.y - _p1.x * _p2.y;
            }
        }

        /// <summary>
        /// Calcolo della funzione scalare sostituendo le coordinate di un punto p nell'equaione della retta.
        /// </summary>
        public double Substitute(Point2d p)
        {
            // The value is the signed distance times the segment length, not normalized; for
            // (0,0)-(2,0) the point (1,1) gives -2, and points to the left of the direction are
            // negative.
            if (!this || vector.length < 1E-8) return Defs.Null;
            return this.a * p.x + this.b * p.y + this.c;
        }

        /// <summary>
        /// Posizione del punto rispetto al segmento.
        /// </summary>
        public double Position(Point2d p)
        {
            // Returns the parameter t with p = p1 + t(p2 - p1), or the null marker when p is off
            // the line.
            if (!this || vector.length < 1E-8) return Defs.Null;
            // Because Substitute scales with length, this 1E-4 off-line tolerance becomes tighter
            // for longer segments.
            if (Math.Abs(this.Substitute(p)) > 1E-4) return Defs.Null;
            double distX = Math.Abs(p2.x - p1.x);
            double distY = Math.Abs(p2.y - p1.y);
            // Divides along the axis with the larger extent to avoid a near-zero divisor; for
            // (0,0)-(4,2) and p = (2,1) it gives 2/4 = 0.5.
            if (distX > distY) return (p.x - p1.x) / (p2.x - p1.x);
            return (p.y - p1.y) / (p2.y - p1.y);
        }

        /// <summary>
        /// Verifica se il punto pertiene al segmento.
        /// </summary>
        [Obsolete("Usa 'Contains'")]
        public bool IsInside(Point2d p)
        {
            // Forwards with the default, so only points on the bounded segment count.
            return this.Contains(p);
        }

        /// <summary>
        /// Verifica se il punto pertiene al segmento.
        /// </summary>
        public bool Contains(Point2d p, bool infiniteContains = false)
        {
            // Infinite mode only tests the line equation, so any point on the extension is
            // accepted.
            if (true == infiniteContains)
                return MathUti.Epsilon(a * p.x + b * p.y + c, 0);
            else
            {
                double pos = this.Position(p);
                // Segment mode accepts t from 0 to 1 with a 1E-8 slack, so endpoints count as
                // contained.
                return !Defs.IsNull(pos) && pos >= -1E-8 && pos <= (1 + 1E-8);
            }
        }

        /// <summary>
        /// Interseca il segmento con il segmento dato
        /// e verifica se l'intersezione pertiene ad entrambi i segmenti.
        /// </summary>
        /// <param name="l"></param>
        /// <returns>Il punto di intersezione nel caso questo esista, un punto nullo altrimenti</returns>
        public Point2d ClipIntersect(Line2d l)
        {
            // The infinite-line crossing is kept only if it lies in the bounding rectangles of
            // both segments, which for a point already on both lines means it lies on both
            // segments.
            Point2d i = this.Intersect(l);
            if (true == i)
            {
                if (false == i.Belongs(new DRect(this._p1, this._p2)) ||
                    false == i.Belongs(new DRect(l._p1, l._p2))) return Defs.Null;
            }
            return i;
        }

        private static void AddIntersection(Line2d lr1, Line2d lr2, List<Point2d> pIntersections)
        {
            // Shared by the rectangle methods to gather border crossings while skipping repeated
            // ones.
            Point2d p = lr1.ClipIntersect(lr2);
            if (true == p)
            {
                for (int i = 0, counti = pIntersections.Count; i < counti; i++)
                {
                    // A crossing within tolerance of one already stored, such as a corner hit from two edges, is a duplicate.
                    if (true == MathUti.Epsilon(p.distance(pIntersections[i]), 0)) return;
                }
                pIntersections.Add(p);
            }
        }

        /// <summary>
        /// Verifica se il segmento ha intersezione con il rettangolo.
        /// (Cohen-Sutherland Algorithm).
        /// </summary>
        public bool Touchs(DRect r)
        {
            // Returns true unless both endpoints lie beyond the same side; anything not trivially
            // rejected counts as touching without testing the borders.
            Line2d l = this;
            //***********************
            // COMPUTATION OF REGION
            //***********************
            // Based on Cohen-Sutherland
            byte INSIDE = 0, LEFT = 1, RIGHT = 2, BOTTOM = 4, TOP = 8;
            byte reg1 = 0;
            byte reg2 = 0;
            if (l.p1.x < r.pMin.x - 1E-8) reg1 |= LEFT;
            else if (l.p1.x > r.pMax.x + 1E-8) reg1 |= RIGHT;
            if (l.p1.y < r.pMin.y - 1E-8) reg1 |= BOTTOM;
            else if (l.p1.y > r.pMax.y + 1E-8) reg1 |= TOP;
            if (l.p2.x < r.pMin.x - 1E-8) reg2 |= LEFT;
            else if (l.p2.x > r.pMax.x + 1E-8) reg2 |= RIGHT;
            if (l.p2.y < r.pMin.y - 1E-8) reg2 |= BOTTOM;
            else if (l.p2.y > r.pMax.y + 1E-8) reg2 |= TOP;
            if (reg1 == INSIDE && reg2 == INSIDE) return true; //CASO 1
            else if (0 != (reg1 & reg2)) return false; //CASO 3.1: NO INTERSECTIONS
            return true;
        }

        /// <summary>
        /// Ritaglia il segmento con il rettangolo.
        /// (Cohen-Sutherland Algorithm).
        /// </summary>
        public Line2d Clip(DRect r)
        {
            // Returns the part of the segment inside the rectangle; a fully inside segment is
            // returned as this same instance.
            Line2d l = this;
            //***********************
            // COMPUTATION OF REGION
            //***********************
            // Based on Cohen-Sutherland
            byte INSIDE = 0, LEFT = 1, RIGHT = 2, BOTTOM = 4, TOP = 8;
            byte reg1 = 0;
            byte reg2 = 0;
            if (l.p1.x < r.pMin.x - 1E-8) reg1 |= LEFT;
            else if (l.p1.x > r.pMax.x + 1E-8) reg1 |= RIGHT;
            if (l.p1.y < r.pMin.y - 1E-8) reg1 |= BOTTOM;
            else if (l.p1.y > r.pMax.y + 1E-8) reg1 |= TOP;
            if (l.p2.x < r.pMin.x - 1E-8) reg2 |= LEFT;
            else if (l.p2.x > r.pMax.x + 1E-8) reg2 |= RIGHT;
            if (l.p2.y < r.pMin.y - 1E-8) reg2 |= BOTTOM;
            else if (l.p2.y > r.pMax.y + 1E-8) reg2 |= TOP;
            //***********************
            // INTERSECTIONS:
            //     1 = INSIDE - INSIDE (NO INTERSECTIONS)
            //     2 = INSIDE - OUTSIDE OR OUTSIDE - INSIDE (1 INTERSECTION)
            //     3 = OUTSIDE - OUTSIDE
            //      3.1 = NO INTERSECTIONS
            //      3.2 = 2 INTERSECTIONS
            if (reg1 == INSIDE && reg2 == INSIDE) return this; //CASO 1
            else if (0 != (reg1 & reg2)) return Defs.Null; //CASO 3.1
            //CASO 2 o 3.2
            byte regSum = (byte)(reg1 | reg2);
            // Crossings are gathered in border order top, bottom, left, right, not by distance.
            List<Point2d> pIntersections = new List<Point2d>();
            if (0 != (regSum & TOP)) AddIntersection(this, new Line2d(r.pMin.x, r.pMax.y, r.pMax.x, r.pMax.y), pIntersections);
            if (0 != (regSum & BOTTOM)) AddIntersection(this, new Line2d(r.pMin.x, r.pMin.y, r.pMax.x, r.pMin.y), pIntersections);
            if (0 != (regSum & LEFT)) AddIntersection(this, new Line2d(r.pMin.x, r.pMin.y, r.pMin.x, r.pMax.y), pIntersections);
            if (0 != (regSum & RIGHT)) AddIntersection(this, new Line2d(r.pMax.x, r.pMin.y, r.pMax.x, r.pMax.y), pIntersections);
            // p1 inside: keep from p1 to the single exit crossing; if none was found the result
            // has a null p2 and so tests false.
            if (0 == reg1)
            {
                if (pIntersections.Count > 0) return new Line2d(this.p1, pIntersections[0]);
                return new Line2d(this.p1, Defs.Null);
            }
            // p2 inside: keep from the entry crossing to p2, with a null p1 if none was found.
            if (0 == reg2)
            {
                if (pIntersections.Count > 0) return new Line2d(pIntersections[0], this.p2);
                return new Line2d(Defs.Null, this.p2);
            }
            // Both endpoints outside: the segment passes through only if it crosses two borders.
            if (2 == pIntersections.Count) return new Line2d(pIntersections[0], pIntersections[1]);
            return Defs.Null;
        }

        /// <summary>
        /// Velocizzata tramite Cohen-Sutherland Algorithm
        /// </summary>
        /// <param name="r">Finestra di Clip</param>
        /// <returns>Suddivisione del segment rispetto ad un rettangolo, conservando le parti al suo interno o esterno</returns>
        public IEnumerable<Point2d> Split(DRect r)
        {
            // Yields the breakpoints of the segment against the rectangle border: p1, each
            // crossing nearest first, then p2. Consecutive points form alternating inside and
            // outside pieces.
            Line2d l = this;
            byte INSIDE = 0, LEFT = 1, RIGHT = 2, BOTTOM = 4, TOP = 8;
            byte reg1 = 0;
            byte reg2 = 0;
            if (l.p1.x < r.pMin.x - 1E-8) reg1 |= LEFT;
            else if (l.p1.x > r.pMax.x + 1E-8) reg1 |= RIGHT;
            if (l.p1.y < r.pMin.y - 1E-8) reg1 |= BOTTOM;
            else if (l.p1.y > r.pMax.y + 1E-8) reg1 |= TOP;
            if (l.p2.x < r.pMin.x - 1E-8) reg2 |= LEFT;
            else if (l.p2.x > r.pMax.x + 1E-8) reg2 |= RIGHT;
            if (l.p2.y < r.pMin.y - 1E-8) reg2 |= BOTTOM;
            else if (l.p2.y > r.pMax.y + 1E-8) reg2 |= TOP;
            // With no crossing possible the segment is one piece, so only its endpoints are
            // yielded.
            if (reg1 == INSIDE && reg2 == INSIDE) { yield return l.p1; yield return l.p2; yield break; } //CASO 1 'IN' ----> 'IN'
            else if ((reg1 & reg2) != 0) { yield return l.p1; yield return l.p2; yield break; } //CASO 2 'OUT' ----> 'OUT': NO INTERSECTIONS
            //CASO 3: INTERSECTIONS
            byte regSum = (byte)(reg1 | reg2);
            List<Point2d> pIntersections = new List<Point2d>();
            if (0 != (regSum & TOP)) AddIntersection(this, new Line2d(r.pMin.x, r.pMax.y, r.pMax.x, r.pMax.y), pIntersections);
            if (0 != (regSum & BOTTOM)) AddIntersection(this, new Line2d(r.pMin.x, r.pMin.y, r.pMax.x, r.pMin.y), pIntersections);
            if (0 != (regSum & LEFT)) AddIntersection(this, new Line2d(r.pMin.x, r.pMin.y, r.pMin.x, r.pMax.y), pIntersections);
            if (0 != (regSum & RIGHT)) AddIntersection(this, new Line2d(r.pMax.x, r.pMin.y, r.pMax.x, r.pMax.y), pIntersections);
            pIntersections.Sort((pa, pb) => MathUti.Distance(pa, this._p1).CompareTo(MathUti.Distance(pb, this._p1)));
            yield return p1;
            Point2d last = p1;
            foreach (Point2d p in pIntersections)
            {
                // A crossing at the previous point, such as at p1 on the border, is skipped so no
                // zero-length piece appears.
                if (true == MathUti.Epsilon(MathUti.Distance(p, last), 0)) continue;
                yield return p;
                last = p;
            }
            // p2 is left out when the last crossing already coincides with it.
            if (false == MathUti.Epsilon(MathUti.Distance(p2, last), 0)) yield return p2;
            yield break;
        }

        /// <summary>
        /// Calcolo della parallela al segmento ad una distanza data.
        /// </summary>
        public Line2d Parallel(double delta)
        {
            // A zero-length line has no direction, so it is returned unchanged.
            if (true == MathUti.Epsilon(this.p1, this.p2)) return this;
            Line2d ret = new Line2d();
            // Rotates p2 - p1 = (dx,dy) into (-dy,dx) by swapping and negating x, the left-hand
            // normal, then moves p1 by delta along it.
            ret.p1 = this.p2 - this.p1; MathUti.Swap(ref ret._p1._x, ref ret._p1._y); ret.p1.x = -ret.p1.x;
            ret.p1 = new Line2d(this.p1, this.p1 + ret.p1).Direction(delta);
            // From p1 - p2 the same steps give (dy,-dx); moving by -delta along it shifts p2 to
            // the same side, so a positive delta offsets the whole line to the left.
            ret.p2 = this.p1 - this.p2; MathUti.Swap(ref ret._p2._x, ref ret._p2._y); ret.p2.x = -ret.p2.x;
            ret.p2 = new Line2d(this.p2, this.p2 + ret.p2).Direction(-delta);
            return ret;
        }

        /// <summary>
        /// Punto lungo la direzione del segmento a distanza delta da p1.
        /// </summary>
        public Point2d Direction(double delta)
        {
            // Coincident or invalid endpoints give the null marker, which also protects the
            // division by length.
            if (true != this || this.p1 == this.p2) return Defs.Null;
            double dx = this.p2.x - this.p1.x;
            double dy = this.p2.y - this.p1.y;
            double nLine = this.length;
            // Moves delta units along the unit direction; for (0,0)-(3,4), delta 10 gives (6,8),
            // and a negative delta goes behind p1.
            return this.p1 + new Point2d(delta * dx / nLine, delta * dy / nLine);
        }

        /// <summary>
        /// Punto lungo la direzione del segmento, in proporzione alla sua lunghezza.
        /// </summary>
        public Point2d DirectionDimensionless(double delta)
        {
            if (true != this || this.p1 == this.p2) return Defs.Null;
            double dx = this.p2.x - this.p1.x;
            double dy = this.p2.y - this.p1.y;
            // delta is a fraction of the segment: 0 gives p1, 1 gives p2, 0.5 the midpoint.
            return this.p1 + new Point2d(delta * dx, delta * dy);
        }

        public Point2d mid
        {
            get
            {
                // An invalid line has no midpoint, so the null marker is returned.
                if (!this) return Defs.Null;
                Point2d ret = new Point2d();
                ret.x = (this.p1.x + this.p2.x) / 2.0;
                ret.y = (this.p1.y + this.p2.y) / 2.0;
                return ret;
            }
        }

        public Angle angle
        {
            get
            {
                // Direction angle of p2 - p1 in [0, 2π); a zero-length line gives null.
                double dx = this.p2.x - this.p1.x;
                double dy = this.p2.y - this.p1.y;
                double dNorm = Math.Sqrt(dx * dx + dy * dy);
                //Se un punto di riferimento nullo
                if (dNorm <= 1E-8) return null;
                //Se il punto di riferimanto ha dx nullo
                if (Math.Abs(dx) < 1E-8)
                {
                    if (dy > 0) return Angle.Pi * 0.5;
                    return Angle.Pi * 1.5;
                }
                double c = dy / dNorm;
                double s = dx / dNorm;
                double angleSin = Math.Asin(c);
                // Arccosine of dx/length gives 0 to π; when dy is negative the angle is mirrored,
                // so (1,-1) gives π/4, then 2π - π/4 = 7π/4.
                double angleCos = Math.Acos(s);
                if (angleSin < 0) angleCos = 2 * Math.PI - angleCos;
                return new Angle(angleCos, Angle.Rad);
            }
        }

        /// <summary>
        /// Foot of the perpendicular from p onto the infinite line, in closed form; coincident
        /// endpoints give the null marker.
        /// </summary>
        public Point2d Project(Point2d p)
        {
            double x3 = p.x; double y3 = p.y;
            double x1 = _p1.x; double y1 = _p1.y;
            double x2 = _p2.x; double y2 = _p2.y;
            if (Math.Abs(x1 - x2) < 1E-8)
            {
                if (Math.Abs(y1 - y2) < 1E-8) return Defs.Null;
            }
            // k is the squared length; for (0,0)-(2,0) and p = (1,3), k = 4 and the formulas give
            // (1,0).
            double k = x1 * x1 - 2 * x1 * x2 + x2 * x2 + y1 * y1 - 2 * y1 * y2 + y2 * y2;
            if (k == 0) return Defs.Null;
            Point2d ret = new Point2d();
            ret.y = (x1 * x1 * y2 + x1 * (x3 * (y1 - y2) - x2 * (y1 + y2)) + x2 * x2 * y1 - x2 * x3 * (y1 - y2) + y3 * (y1 - y2) * (y1 - y2)) / k;
            ret.x = (x1 * x1 * x3 - x1 * (2 * x2 * x3 + (y2 - y3) * (y1 - y2)) + x2 * (x2 * x3 + y1 * y1 - y1 * (y2 + y3) + y2 * y3)) / k;
            return ret;
        }

        /// <summary>
        /// Perpendicular distance from p to the infinite line, through the projected point.
        /// </summary>
        public double DistAbs(Point2d p)
        {
            Point2d pProj = this.Project(p); ;
            return MathUti.Distance(pProj, p);
        }

        public double DistSgn(Point2d p)
        {
            // Sign comes from the line equation: points to the left of p1→p2 give a negative
            // Substitute and so a positive distance.
            return this.DistAbs(p) * Math.Sign(-this.Substitute(p));
        }

        public double Dist(Line2d l2)
        {
            // Non-parallel lines meet somewhere, so their distance is 0.
            if (false == this.IsParallel(l2)) return 0;
            double v1a = this.a;
            double v1b = this.b;
            double v2a = l2.a;
            double v2b = l2.b;
            double v1c = this.c;
            // Rescales l2's c to this line's coefficients using the larger component as the ratio,
            // so both equations share a and b before the c values are compared.
            double scaledC2 = Math.Abs(v1a) > Math.Abs(v1b) ? v1a / v2a * l2.c : v1b / v2b * l2.c;
            // For (0,0)-(2,0) and (0,1)-(2,1): a = 0, b = -2, c = 0 and scaled c2 = 2, giving |0 -
            // 2| / 2 = 1.
            return Math.Abs(v1c - scaledC2) / Math.Sqrt(v1a * v1a + v1b * v1b);
        }

        /// <summary>
        /// Distance to the bounded segment: the perpendicular distance when the projection falls
        /// between the endpoints, else the distance to the nearer endpoint.
        /// </summary>
        public double ClipDist(Point2d p)
        {
            Point2d pProj = this.Project(p);
            double l = this.length;
            // The projection is inside the segment exactly when it is closer than the length to
            // both ends; for (0,0)-(2,0) and p = (3,1) the projection (3,0) is 3 from p1, so the
            // endpoint distance √2 is used.
            if (pProj.distance(_p1) < l)
            {
                if (pProj.distance(_p2) < l)
                {
                    return p.distance(pProj);
                }
            }
            return Math.Min(MathUti.Distance(p, _p1), MathUti.Distance(p, _p2));
        }

        /// <summary>
        /// Scambia gli estremi del segmento.
        /// </summary>
        public void Invert() { MathUti.Swap(ref _p1, ref _p2); }

        /// <summary>
        /// Returns a reversed copy and leaves this line unchanged.
        /// </summary>
        public Line2d inverted
        {
            get
            {
                Line2d ret = this.Clone();
                ret.Invert();
                return ret;
            }
        }

        /// <summary>
        /// Finds the hit on a polygon outline nearest to p1; closed polygons also test the edge
        /// from the last vertex back to the first.
        /// </summary>
        public Point2d Intersect(Polyg2d polyg)
        {
            //Recuperiamo il numero di edges del poligono
            int nSegments = polyg.Count;
            int loopEnd = polyg.Closed ? nSegments : nSegments - 1;
            //Definiamo la minima distanza dal primo punto e il punto di intersezione corrispettivo
            double dMin = 0;
            Point2d pResult = Defs.Null;
            for (int i = 0; i < loopEnd; i++)
            {
                Line2d l = new Line2d(polyg[i], polyg[(i + 1) % nSegments]);
                Point2d p = Defs.Null;
                //Verifichiamo se gli estremi del segmento giacciono sul lato
                if (true != p)
                {
                    // An endpoint lying on an edge counts as the hit even when the lines cross
                    // elsewhere or not at all.
                    if (l.ClipDist(this._p1) < 1E-8) p = this._p1;
                }
                if (true != p)
                {
                    if (l.ClipDist(this._p2) < 1E-8) p = this._p2;
                }
                //Verifichiamo se il segmento attraversa il lato
                if (true != p)
                {
                    p = l.ClipIntersect(this);
                }
                //Verifichiamo che l'intersezione sia valida ed eventualmente verifichiamo se la distanza è minore di quella già salvata
                if (true == p)
                {
                    double d = MathUti.Distance(this._p1, p);
                    // The null pResult marks that no hit has been stored yet, so the first hit is
                    // always taken.
                    if (false == pResult || dMin > d) { dMin = d; pResult = p; }
                }
            }
            return pResult;
        }

        /// <summary>
        /// Ritaglia il segmento rispetto al poligono dentro o fuori.
        /// </summary>
        /// <param name="polyg">Poligono di clip</param>
        /// <param name="invert">Opzione per ritagliare il segmento dentro o fuori il poligono</param>
        /// <returns>Lista di segmenti ritagliati</returns>
        public List<Line2d> Clip(Polyg2d polyg, bool invert)
        {
            //Preliminary checks
            List<Line2d> lInternals = new List<Line2d>();
            //No vectors
            if (true == MathUti.Epsilon(this.p1.distance(this.p2), 0) || polyg.Count == 0) return lInternals;
            //BoundingBox check
            DRect bbox = polyg.boundingBox;
            // A segment whose bounding box misses the polygon's lies wholly outside it, so it is
            // all kept for invert and dropped otherwise.
            if (true == new DRect(this.p1, this.p2).Intersection(bbox).IsNull()) { if (true == invert) lInternals.Add(this); return lInternals; }
            //Check if the segment crosses the bounding box
            if (!this.Clip(bbox)) { if (true == invert) lInternals.Add(this); return lInternals; }
            //The segment intersects the polygon: we must store all the intersections points sorted by position along the segment
            SortedPoints iPointsFactory = new SortedPoints();
            //The first 'p1' vertex
            iPointsFactory.Add(this.p1, this.Position(this.p1));
            // Each polygon edge, including the closing one from the last vertex to the first, adds
            // its crossing ordered by its position along the segment.
            for (int i = 0; i < polyg.Count(); i++)
            {
                //'i' Edge of the polygon
                Line2d l = new Line2d(polyg[i], polyg[(i + 1) % polyg.Count()]);
                Point2d pi = this.ClipIntersect(l);
                if (true == pi)
                {
                    // When inverting, a crossing at p1 on the first edge or at p2 on the last edge
                    // is not added.
                    if (i == 0 && invert == true && MathUti.Epsilon(this.p1.distance(pi), 0)) { }
                    else if (i == polyg.Count() - 1 && invert == true && MathUti.Epsilon(this.p2.distance(pi), 0)) { }
                    else
                        iPointsFactory.Add(pi, this.Position(pi));
                }
            }
            //The last 'p2' vertex
            iPointsFactory.Add(this.p2, this.Position(this.p2));
            //Build the sub-segments between consecutive points
            for (int it = 1; it < iPointsFactory.points.Count; it++)
            {
                // Consecutive sorted points bound pieces that lie wholly inside or outside, so the
                // midpoint decides; invert false keeps inside pieces, invert true keeps outside
                // ones.
                Line2d l = new Line2d(iPointsFactory.points[it - 1], iPointsFactory.points[it]);
                if (l.mid.Belongs(polyg) != invert) lInternals.Add(l);
            }
            return lInternals;
        }

        /// <summary>
        /// Ritaglia il segmento rispetto la serie di poligoni dentro o fuori.
        /// </summary>
        /// <param name="vPolyg">Lista dei poligoni di clip</param>
        /// <param name="invert">Opzione per ritagliare il segmento dentro o fuori il poligono</param>
        /// <returns>Lista di segmenti ritagliati</returns>
        public List<Line2d> Clip(List<Polyg2d> vPolyg, bool invert = false)
        {
            // With no polygons nothing is inside, so the whole line is outside: kept only when
            // inverting.
            if (vPolyg == null || vPolyg.Count == 0)
            {
                if (true != invert) return new List<Line2d>();
                List<Line2d> l = new List<Line2d>(); l.Add(this); return l;
            }
            // Each polygon clips the pieces left by the previous one, so without invert the result
            // is inside every polygon and with invert outside all of them.
            List<Line2d> ret = new List<Line2d>();
            ret.Add(this);
            foreach (Polyg2d p in vPolyg)
            {
                List<Line2d> internals = new List<Line2d>();
                foreach (Line2d l in ret) internals.AddRange(l.Clip(p, invert));
                ret = internals;
            }
            return ret;
        }

        /// <summary>
        /// Returns the pieces of the segment outside the polygon, judged from which endpoints
        /// belong to it.
        /// </summary>
        public List<Line2d> GetOutsides(Polyg2d polyg)
        {
            List<Line2d> segments = new List<Line2d>();
            if (true == this.p1.Belongs(polyg))
            {
                // Both endpoints inside gives no pieces, even if the segment leaves and re-enters
                // the polygon.
                if (true == this.p2.Belongs(polyg)) return segments;
                // Searching from the reversed line finds the crossing nearest p2, where the
                // segment last exits.
                Point2d pEx = this.inverted.FirstIntersect(polyg);
                if (true == pEx)
                    segments.Add(new Line2d(pEx, this._p2.Clone()));
            }
            else if (true == this.p2.Belongs(polyg))
            {
                Point2d pEx = this.FirstIntersect(polyg);
                if (true == pEx)
                    segments.Add(new Line2d(this._p1.Clone(), pEx));
            }
            else
            {
                // Both endpoints outside: the pieces run from p1 to the first crossing and from
                // the last crossing to p2; anything outside between them is not returned.
                Point2d pEx1 = this.FirstIntersect(polyg);
                Point2d pEx2 = this.inverted.FirstIntersect(polyg);
                if (true == pEx1 && true == pEx2)
                {
                    if (this.p1.distance(this.p2) > 1E-8)
                    {
                        segments.Add(new Line2d(this._p1.Clone(), pEx1));
                        segments.Add(new Line2d(pEx2, this._p2.Clone()));
                    }
                }
            }
            return segments;
        }

        /// <summary>
        /// Solves a x + b y + c = 0 for x; null y, a degenerate line or a ≈ 0 (horizontal line)
        /// give the null marker.
        /// </summary>
        public double X(double y)
        {
            if (Defs.IsNull(y)) return Defs.Null;
            double a = this.a;
            double b = this.b;
            double c = this.c;
            if (Defs.IsNull(a) || MathUti.Epsilon(a, 0)) return Defs.Null;
            // For (0,0)-(2,2): a = 2, b = -2, c = 0, so y = 1 gives x = 1.
            return -(b * y + c) / a;
        }

        /// <summary>
        /// Solves the equation for y; a vertical line has b ≈ 0 and gives the null marker.
        /// </summary>
        public double Y(double x)
        {
            if (Defs.IsNull(x)) return Defs.Null;
            double a = this.a;
            double b = this.b;
            double c = this.c;
            if (Defs.IsNull(a) || MathUti.Epsilon(b, 0)) return Defs.Null;
            return -(a * x + c) / b;
        }

        /// <summary>
        /// Point on the infinite line with the given x, or the null marker when Y gives none.
        /// </summary>
        public Point2d PointByX(double x)
        {
            double y = Y(x);
            if (Defs.IsNull(y)) return Defs.Null;
            return new Point2d(x, y);
        }

        /// <summary>
        /// Point on the infinite line with the given y, or the null marker when X gives none.
        /// </summary>
        public Point2d PointByY(double y)
        {
            double x = X(y);
            if (Defs.IsNull(x)) return Defs.Null;
            return new Point2d(x, y);
        }

        /// <summary>
        /// Builds a perpendicular of the given length on the right of the direction, starting at
        /// p's distance from its projection; with a null p it starts at the midpoint.
        /// </summary>
        public Line2d Perpendicular(Point2d p, double length)
        {
            if (!this) return Defs.Null;
            Point2d pp = p ? this.Project(p) : this.mid;
            double dx = p2.x - p1.x;
            double dy = p2.y - p1.y;
            Line2d ret = new Line2d();
            ret.p1 = pp;
            // (dy,-dx) rotates the direction a quarter turn clockwise, toward the right side.
            ret.p2 = new Point2d(pp.x + dy, pp.y - dx);
            double d0 = false == p ? 0 : MathUti.Distance(p, pp);
            double dd = d0 + length;
            // p2 is set before p1 so both Direction calls still measure from the projected point;
            // reversing them would measure p2 from the moved p1.
            ret.p2 = ret.Direction(dd);
            ret.p1 = ret.Direction(d0);
            return ret;
        }

        /// <summary>
        /// Uses the z of the 2D cross product: for (0,0)-(1,0) and p = (0,-1) it is -1, so p is on
        /// the right; points on the line give false.
        /// </summary>
        public bool IsRight(Point2d p)
        {
            Point3d v1 = (Point3d)(this._p2 - this._p1);
            Point3d v2 = (Point3d)(p - this._p1);
            return Point3d.Cross(v1, v2).z < 0;
        }

        public string ToJS()
        {
            // Emits a JavaScript constructor expression built from each point's ToJS.
            return "new Line2d(" + _p1.ToJS() + "," + p2.ToJS() + ")";
        }

        public void Expand(double value) { this.Expand(value, value); }

        public Line2d Expanded(double value) { return this.Expanded(value, value); }

        /// <summary>
        /// Lengthens by v1 behind p1 and v2 beyond p2; near-zero amounts leave that end alone.
        /// </summary>
        public void Expand(double v1, double v2)
        {
            // The original length is kept before p1 moves, because the new p2 is measured from the
            // moved p1.
            double l = this.length;
            if (false == MathUti.Epsilon(v1, 0))
                this.p1 = this.Direction(-v1);
            // For length 10, v1 = 2 and v2 = 3, p1 moves to -2 and p2 sits 15 from there, 3 beyond
            // its old place.
            if (false == MathUti.Epsilon(v2, 0))
                this.p2 = this.Direction(l + v1 + v2);
        }

        /// <summary>
        /// Non-mutating version of Expand: expands a clone.
        /// </summary>
        public Line2d Expanded(double v1, double v2)
        {
            Line2d ret = this.Clone();
            ret.Expand(v1, v2);
            return ret;
        }

        /// <summary>
        /// Intersezioni della retta con la circonferenza di centro p e raggio dato.
        /// </summary>
        public IEnumerable<Point2d> Intersect(Point2d p, double radius)
        {
            // Translates the line so the circle center is at the origin, which makes the closest
            // point to the center -c(a,b)/n.
            Line2d l = this - p;
            double r = radius;
            double la = l.a;
            double lb = l.b;
            double lc = l.c;
            double n = la * la + lb * lb;
            double x0 = -la * lc / n;
            double y0 = -lb * lc / n;
            // c²/n is the squared distance from the center, so a value beyond r² means the line
            // misses the circle.
            if (lc * lc > r * r * n + 1E-8)
                yield break;
            // A near-zero difference means a tangent line, yielding only the closest point.
            if (Math.Abs(lc * lc - r * r * n) < 1E-8)
            {
                yield return new Point2d(p.x + x0, p.y + y0);
                yield break;
            }
            // t scales the direction (b,-a) to half the chord: for the line y = 1 through
            // (-5,1)-(5,1), r = √2 and center (0,0), t = 0.1 gives (-1,1) and (1,1).
            double t = Math.Sqrt((r * r - lc * lc / n) / n);
            double vx1 = x0 + lb * t;
            double vx2 = x0 - lb * t;
            double vy1 = y0 - la * t;
            double vy2 = y0 + la * t;
            yield return new Point2d(p.x + vx1, p.y + vy1);
            yield return new Point2d(p.x + vx2, p.y + vy2);
            yield break;
        }

        /// <summary>
        /// Keeps points in two parallel lists sorted by their position along the segment, dropping
        /// near-duplicate positions.
        /// </summary>
        private class SortedPoints
        {
            internal List<Point2d> points = new List<Point2d>();
            internal List<double> positions = new List<double>();

            internal bool Add(Point2d point, double position)
            {
                int count = this.points.Count;
                int i = 0;
                for (; i < count; i++)
                {
                    double pos = positions[i];
                    // A position within epsilon of a stored one is rejected and false returned, so
                    // shared polygon vertices add one breakpoint.
                    if (true == MathUti.Epsilon(position - pos, 0)) return false;
                    if (position < pos) break;
                }
                // Both lists get the same index, keeping each point next to its position.
                positions.Insert(i, position);
                points.Insert(i, point);
                return true;
            }
        }
    }
}
