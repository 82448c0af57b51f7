using System;

namespace TeltaZo
{
    /// <summary>
    /// Ñëóæåáíûé êëàññ äëÿ ïîñòîèçìåíèÿäóãè îêðóæíîñòè
    /// </summary>
    public partial class Arc
    {
        /// <summary>
        /// Öåíòð äóãè îêðóæíîñòè
        /// </summary>
        public Point2d center;
        /// <summary>
        /// Ðàäèóñ äóãè îêðóæíîñòè
        /// </summary>
        public double radius;
        /// <summary>
        /// Óãîë íà÷àëà äóãè îêðóæíîñòè
        /// </summary>
        public Angle startAng;
        /// <summary>
        /// Óãëîâîé èíòåðâàë äóãè îêðóæíîñòè
        /// </summary>
        public Angle deltaAng;
        /// <summary>
        /// Êîíñòðóêòîð äóãè îêðóæíîñòè áåç ïàðàìåòðîâ
        /// </summary>
        public Arc()
        {
            SetNull();
        }
        /// <summary>
        /// Êîíñòðóêòîð äóãè îêðóæíîñòè
        /// Öåíòð â íóëå, íóëåâîé ðàäèóñ, íà÷àëî è êîíåö äóãè â íóëå
        /// </summary>
        /// <param name="v"></param>
        public Arc(Defs.TNull v)
        {
            SetNull();
        }
        /// <summary>
        /// Êîíñòðóêòîð äóãè îêðóæíîñòè ïî öåíòðó è ðàäèóñó
        /// ñ íóëåâûì íà÷àëüíûì óãëîì è àäöàëîâîé âåëè÷èíîé óãëà
        /// </summary>
        /// <param name="Center">Öåíòð äóãè ingb</param>
        /// <param name="Radius">Ðàäèóñ äèóãè</param>
        public Arc(Point2d Center, double Radius) : this(Center, Radius, new Angle(), Angle.TWO_PI)
        { }
        /// <summary>
        /// Êîíñòðóêòîð äóãè îêðóæíîñòè
        /// </summary>
        /// <param name="Center">Íà÷àëî äóãè</param>
        /// <param name="Radius">Ðàäèóñ äóãè</param>
        /// <param name="StartAng">Óãîë íà÷àëà äóãè</param>
        /// <param name="DeltaAng">Óãæëîâàÿ âåëè÷èíà äóãè</param>
        public Arc(Point2d Center, double Radius, Angle StartAng, Angle DeltaAng)
        {
            this.center = new Point2d(Center);
            this.radius = Radius;
            this.startAng = new Angle(StartAng);
            this.deltaAng = new Angle(DeltaAng);
        }
        /// <summary>
        /// Êîíñòðóêòîð äóãè îêðóæíîñòè îòíîñèòåëüíî öåíòðà äóãè _p1, ïðîõîäÿùåé ÷åðåç òî÷êó _p3 ñèìåòðè÷íî õîðäû  è áîêîâîé ñòîðîíû óãëà _ang (20 ìàðò 2014)
        /// </summary>
        /// <param name="_p1"></param>
        /// <param name="_p3"></param>
        /// <param name="_Ang"></param>
        public Arc(Point2d _p1, Point2d _p3, Angle _Ang)
        {
            // Right angles, a straight angle and zero are skipped, and in that case the arc is
            // left in the null state set by SetNull.
            SetNull();
            if (_Ang != Angle.HALF_PI && _Ang != Angle.HALF_PI * 3.0 && _Ang != Angle.PI && _Ang != new Angle())
            {
                Point2d pp1 = new Point2d(_p1);
                Point2d v3 = new Point2d(new Line2d(_p1, _p3));
                pp1 = new Point2d( _p1, v3);
                // Scaling the offset by tan(Ang/2 - π/2) puts the built point on the perpendicular
                // through the chord's reference point, at the distance where the chord subtends
                // the given angle; the four angles excluded above are the ones where this tangent
                // is infinite or zero.
                pp1.x = pp1.x * Math.Tan(_Ang / 2.0 - Angle.HALF_PI);
                pp1.y = pp1.y * Math.Tan(_Ang / 2.0 - Angle.HALF_PI);
                pp1 = pp1.Rotate(Angle.HALF_PI);

                pp1 = pp1 + v3;

                // The sign of the angle picks the direction: a positive angle runs from _p1 to
                // _p3, a negative one from _p3 to _p1, because the three-point constructor always
                // sweeps counterclockwise.
                if (_Ang > new Angle())
                    this.Assign(new Arc(pp1, _p1, _p3));
                else
                    this.Assign(new Arc(pp1, _p3, _p1));
            }
        }
        /// <summary>
        /// Êîíñòðóêòîð äóãè îêðóæíîñòè
        /// Äóãà îêðóæíîñòè îãðàíè÷åííàÿ öåíòðîì è äâóìÿ òî÷êàìè â îêðóæíîñòè
        /// </summary>
        /// <param name="Center">Öåíòð äóãè</param>
        /// <param name="p1">Íà÷àëüíàÿ òî÷êà</param>
        /// <param name="p2">Êîíå÷íàÿ òî÷êà</param>
        public Arc(Point2d Center, Point2d p1, Point2d p2)
        {
            center = new Point2d(Center);
            // The radius comes from p1 alone, so p2 only sets the end angle and does not need to
            // lie on the circle.
            radius = p1.GetModule(Center);
            startAng = new Line2d(Center, p1).GetAngle();
            Angle endAng = new Line2d(Center, p2).GetAngle();
            // The sweep is the counterclockwise turn from p1 to p2, kept in [0, 2π). For example,
            // a start of 300° and an end of 30° give -270°, which becomes 90°.
            deltaAng = endAng - startAng;
            if (deltaAng < new Angle())
                deltaAng = deltaAng + Angle.TWO_PI;
        }
        /// <summary>
        /// Êîíñòðóêòîð êîïèðîâàíèÿ
        /// </summary>
        /// <param name="obj">Êîïèðóåìûé îáúåêò</param>
        public Arc(Arc obj)
        {
            this.center = new Point2d(obj.center);
            this.radius = obj.radius;
            this.startAng = new Angle(obj.startAng);
            this.deltaAng = new Angle(obj.deltaAng);
        }
        /// <summary>
        /// Ïðèñâàèâàíèå.
        /// </summary>
        /// <param name="obj">Îáúåêò äëÿ ïðèñâàèâàíèÿ</param>
        public void Assign(Arc obj)
        {
            this.center = new Point2d(obj.center);
            this.radius = obj.radius;
            this.startAng = new Angle(obj.startAng);
            this.deltaAng = new Angle(obj.deltaAng);
        }
        /// <summary>
        /// Ïðîâåðÿåò âîçìîæíîñòü ñóùåñòâîâàíèÿ äóãè
        /// </summary>
        /// <returns>Ðåçóëüòàò ïðîâåðêè</returns>
        public bool IsValid()
        {
            // Angles are not checked. Only a set center and a set, non-negative radius count as
            // valid.
            return ((center.IsValid()) && (!Defs.IsNull(radius) && (radius >= 0)));
        }
        /// <summary>
        /// Ïîäñòàâèòü q âàðèàíòå ÿâëÿåòñÿ ïåðåñå÷åíèåì ñ query x
        /// </summary>
        /// <param name="x">Çíà÷åíèå X</param>
        /// <returns>Òî÷êà ïåðåñå÷åíèÿ</returns>
        public Point2d SubstituteXMin(double x)
        {
            double yMin = 0;
            double yMax = 0;
            SubstituteX(x, out yMin, out yMax);
            return new Point2d(x, yMin);
        }
        /// <summary>
        /// Ïîäñòàâèòü q âàðèàíòå ÿâëÿåòñÿ ïåðåñå÷åíèåì ñ query x
        /// </summary>
        /// <param name="x">Çíà÷åíèå X</param>
        /// <returns>Òî÷êà ïåðåñå÷åíèÿ</returns>
        public Point2d SubstituteXMax(double x)
        {
            double yMin = 0;
            double yMax = 0;
            SubstituteX(x, out yMin, out yMax);
            return new Point2d(x, yMax);
        }
        /// <summary>
        /// Ïîäñòàâèòü q âàðèàíòå ÿâëÿåòñÿ ïåðåñå÷åíèåì ñ query y
        /// </summary>
        /// <param name="y">Çíà÷åíèå Y</param>
        /// <returns>Òî÷êà ïåðåñå÷åíèÿ</returns>
        public Point2d SubstituteYMin(double y)
        {
            double xMin = 0;
            double xMax = 0;
            SubstituteY(y, out xMin, out xMax);
            return new Point2d(xMin, y);
        }
        /// <summary>
        /// Ïîäñòàâèòü q âàðèàíòå ÿâëÿåòñÿ ïåðåñå÷åíèåì ñ query y
        /// </summary>
        /// <param name="y">Çíà÷åíèå Y</param>
        /// <returns>Òî÷êà ïåðåñå÷åíèÿ</returns>
        public Point2d SubstituteYMax(double y)
        {
            double xMin = 0;
            double xMax = 0;
            SubstituteY(y, out xMin, out xMax);
            return new Point2d(xMax, y);
        }
        /// <summary>
        /// Ïîäñòàâèòü q âàðèàíòå ÿâëÿåòñÿ ïåðåñå÷åíèåì ñ query x
        /// </summary>
        /// <param name="x">Çíà÷åíèå X</param>
        /// <param name="yMin">Íèæíåå çíà÷åíèå ïåðåñå÷åíèÿ</param>
        /// <param name="yMax">Âåðõíåå çíà÷åíèå ïåðåñå÷åíèÿ</param>
        public void SubstituteX(double x, out double yMin, out double yMax)
        {
            // The 1e-8 margin treats x at or just inside the circle's left or right edge as a
            // miss. In that case both outputs equal center.y, so a miss cannot be told from a
            // tangent point by the values alone.
            if (x < center.x - radius + 0.00000001 || x > center.x + radius - 0.00000001)
            {
                yMin = yMax = center.y;
                return;
            }
            // This is the circle equation solved for y: center.y ± sqrt(r² - (x - cx)²). It tests
            // the whole circle and ignores startAng and deltaAng.
            yMin = -Math.Sqrt(-x * x + 2 * center.x * x + radius * radius - center.x * center.x) + center.y;
            yMax = Math.Sqrt(-x * x + 2 * center.x * x + radius * radius - center.x * center.x) + center.y;
        }
        /// <summary>
        /// Ïîäñòàâèòü q âàðèàíòå ÿâëÿåòñÿ ïåðåñå÷åíèåì ñ query y
        /// </summary>
        /// <param name="y">Çíà÷åíèå Y</param>
        /// <param name="xMin">Íèæíåå çíà÷åíèå ïåðåñå÷åíèÿ</param>
        /// <param name="xMax">Âåðõíåå çíà÷åíèå ïåðåñå÷åíèÿ</param>
        public void SubstituteY(double y, out double xMin, out double xMax)
        {
            if (y < center.y - radius + 0.00000001 || y > center.y + radius - 0.00000001)
            {
                xMin = xMax = center.x;
                return;
            }
            // This is the same as SubstituteX with the axes swapped: center.x ± sqrt(r² - (y -
            // cy)²). It too tests the full circle, not just the arc.
            xMin = -Math.Sqrt(-y * y + 2 * center.y * y + radius * radius - center.y * center.y) + center.x;
            xMax = Math.Sqrt(-y * y + 2 * center.y * y + radius * radius - center.y * center.y) + center.x;
        }
        /// <summary>
        /// Òî÷êè ïåðåñå÷åíèÿ ñ îòðåçêîì l 
        /// </summary>
        /// <param name="l">Îòðåçîê</param>
        /// <param name="p1">Òî÷êà ïåðåñå÷åíèÿ 1</param>
        /// <param name="p2">Òî÷êà ïåðåñå÷åíèÿ 2</param>
        /// <returns>Èñòèíà åñëè åñòü òî÷êè ïåðåñå÷åíèÿ</returns>
        public bool ClipIntersect(Line2d l, out Point2d p1, out Point2d p2)
        {
            p1 = new Point2d();
            p2 = new Point2d();
            double c1 = center.x;
            double c2 = center.y;


            double qx1 = l.p1.x;
            double qy1 = l.p1.y;

            double qx2 = l.p2.x;
            double qy2 = l.p2.y;

            double a2 = c1 * c1;
            double qx1Square = qx1 * qx1;
            double qx2Square = qx2 * qx2;
            double qy1Square = qy1 * qy1;
            double qy2Square = qy2 * qy2;
            double radi = radius * radius;

            // Phi is the squared length of the segment. A segment of near-zero length, 1e-8 or
            // less, is reported as having no intersection.
            double Phi = qx1Square - 2 * qx1 * qx2 + qx2Square + qy1Square - 2 * qy1 * qy2 + qy2Square;
            // Gamma is the discriminant of the line-circle equation, scaled by Phi. If it is not
            // positive the line misses the circle or only touches it, and both points come back
            // null.
            double gamma = radi * (qx1Square - 2 * qx1 * qx2 + qx2Square + qy1Square - 2 * qy1 * qy2 + qy2Square) - a2 * (qy1Square - 2 * qy1 * qy2 + qy2Square) + (2 * c1 * (qy1 - qy2) + qx1 * (qy2 - c2) + qx2 * (c2 - qy1)) * (qx1 * (c2 - qy2) + qx2 * (qy1 - c2));

            if (Math.Abs(Phi) > 0.00000001)
            {

                if (gamma > 0)
                {
                    // These are the two roots of the infinite line through l, divided by Phi. The
                    // sign of (qx1 - qx2) keeps the pairing of the x and y roots consistent, and a
                    // vertical segment counts as positive.
                    p1.x = (Math.Sqrt(gamma) * Math.Abs(qx1 - qx2) + c1 * (qx1Square - 2 * qx1 * qx2 + qx2Square) + (qy1 - qy2) * (qx1 * (c2 - qy2) + qx2 * (qy1 - c2))) / Phi;
                    p2.x = -(Math.Sqrt(gamma) * Math.Abs(qx1 - qx2) - c1 * (qx1Square - 2 * qx1 * qx2 + qx2Square) + (qy2 - qy1) * (qx1 * (c2 - qy2) + qx2 * (qy1 - c2))) / Phi;
                    p1.y = ((qy1 - qy2) * Math.Sqrt(gamma) * Math.Sign(qx1 == qx2 ? 1 : qx1 - qx2) + c1 * (qx1 - qx2) * (qy1 - qy2) + qx1Square * qy2 - qx1 * qx2 * (qy1 + qy2) + qx2Square * qy1 + c2 * (qy1 - qy2) * (qy1 - qy2)) / Phi;
                    p2.y = -((qy1 - qy2) * Math.Sqrt(gamma) * Math.Sign(qx1 == qx2 ? 1 : qx1 - qx2) + c1 * (qx1 - qx2) * (qy2 - qy1) - qx1Square * qy2 + qx1 * qx2 * (qy1 + qy2) - qx2Square * qy1 - c2 * (qy1 - qy2) * (qy1 - qy2)) / Phi;
                    // The roots lie on the full line, so each one is cleared unless it falls
                    // within the segment's bounding box and the arc's angular range.
                    ValidateBelong(ref p1, l);
                    ValidateBelong(ref p2, l);

                    // After the swap, p1 always holds the valid point whenever only one exists, so
                    // the return value reflects p1 alone.
                    if (!p1.IsValid() && p2.IsValid())
                        MathUti.Swap<Point2d>(ref p1, ref p2);

                    return p1.IsValid();
                }
            }

            // The code reaches this point only when there is no real intersection, so both outputs
            // are null and the method returns false whenever null points are invalid.
            p1 = new Point2d(Defs.Null);
            p2 = new Point2d(Defs.Null);

            return p1.IsValid();
        }
        /// <summary>
        /// Ïîëèãîí îáîáùåííûé äóãîé; 
        /// ìàêñèìàëüíûé óãîë îò öåíòðà ìåæäó îòðåçêàìè, 
        /// ïðåäåëüíûé äëÿ ñæàòèÿ; òî÷åê â ïîëèãîíå
        /// </summary>
        /// <param name="aStep">Øàã óãëà</param>
        /// <returns>Ïîëèãîí</returns>
        public Polyg2d ToPolyg(Angle aStep)
        {
            return MathUti.Arc2Polyg(this, aStep);
        }
        /// <summary>
        /// Àïðîêñèìàòèâíîå ïðåäñòàâëåíèå äóãè ïîëèãîíîì
        /// </summary>
        /// <param name="segments"></param>
        /// <returns></returns>
        public Polyg2d ToPolyg(int segments)
        {
            return MathUti.Arc2Polyg(this, segments);
        }
        /// <summary>
        /// Ïåðåâîäèò äóãó â íóëåâîå ñîñòîÿíèå
        /// </summary>
        public void SetNull()
        {
            // Angles are left unchanged. The null state is marked by the center and radius alone,
            // which is what IsValid checks.
            center = new Point2d(Defs.Null);
            radius = Defs.Null;
        }
        /// <summary>
        /// Îöåíêà òî÷êè íà ïðèíàäëåæíîñòü äóãå
        /// èç ñäåëàåìûõ ñâîáîäíûìè âñåõ òî÷åê, ïðèíàäëåæàùèõ äóãå, ïî òî÷êàì, íå ïðèíàäëåæàùèì äóãå.
        /// Îöåíêà òî÷êè íà ïðèíàäëåæíîñòü äóãå â ñìûñëå îêðóæíîñòè, ñîäåðæàùåé äóãó.
        /// </summary>
        /// <param name="p">Îöåíèâàåìàÿ òî÷êà</param>
        /// <param name="l">Îòðåçîê, êîòîðîìó ïðèíàäëåæèò òî÷êà p</param>
        private void ValidateBelong(ref Point2d p, Line2d l)
        {
            DRect r = new DRect(l.p1, l.p2);
            r.Normalize();
            // The box is padded by 2e-8 so that points exactly on a horizontal or vertical
            // segment, whose box has zero width or height, are not lost to rounding.
            r.ExpandByMax(0.00000002, 0.00000002);

            if (!p.BelongDRect(r))
                p = new Point2d(Defs.Null);
            else
            {
                Angle pAngle = new Line2d(center, p).GetAngle();        // óãîë ñ âåðøèíîé â òî÷êå öåíòðà

                // The angle is lifted by one turn so that an arc crossing the zero direction can
                // be compared as one increasing range. For example, with a start of 350° and a
                // sweep of 40°, a point at 10° becomes 370°, which lies within 350° to 390°.
                if (pAngle < startAng)
                    pAngle = pAngle + Angle.TWO_PI;
                if (pAngle < startAng || pAngle > (startAng + deltaAng))
                {
                    p = new Point2d(Defs.Null);
                    return;
                }
            }
        }
    }
}
