/*
 * Draws a top-down plan of a vehicle's wheel layout, either on screen or into a report bitmap.
 * SetVehicle stores the wheel list, and DetermineDimensionVehicle derives its extents, padded size
 * and centre. Every drawing helper then turns centimetre model coordinates into pixels through
 * scaleMisure, which fits the padded box into the view and flips Y upward. OnRenderFunction layers
 * street edges, body, wheels, names, dimension labels and axes, and CapturedVehiclePath runs the
 * same drawing off-screen. The fromReport flag switches colours and makes sizing read the W and H
 * fields instead of the laid-out size.
 */
using IDEcontrols.Load;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace IDEcontrols.Load
{
    /// <summary>
    /// Interaction logic for VehicleBridgeGraphicView.xaml
    /// </summary>
    public partial class VehicleBridgeGraphicView : UserControl
    {
        /// <summary>
        /// Wheels in key order. getWheel indexes Values by position, so its index must follow the
        /// same order as the foreach in OnRenderFunction.
        /// </summary>
        private SortedList<int, VehicleLoadTemplateUserControl.GridLoadTemplateItem> _wheels = null;
        /// <summary>
        /// Centre of the padded bounding box in cm; scaleMisure puts this point at the middle of
        /// the view.
        /// </summary>
        private float OriginXVehicle;
        private float OriginYVehicle;
        /// <summary>
        /// Padded length (X span) and width (Y span) in cm; their ratio picks the fitting axis in
        /// scaleMisure.
        /// </summary>
        private float LVehicle;
        private float WVehicle;
        /// <summary>
        /// Extents of the wheel footprints (centre ± half size), used for the padded size and for
        /// the body's Y edges.
        /// </summary>
        private float maxX, maxY;
        private float minX, minY;
        /// <summary>
        /// Extents of the wheel centres only, used for the body's X edges and the d1–d4 dimension
        /// lines.
        /// </summary>
        private float maxXPoint, maxYPoint;
        private float minXPoint, minYPoint;
        public string VehicleName;
        /// <summary>
        /// Report mode gives black instead of yellow labels, a white background, and sizing taken
        /// from W and H.
        /// </summary>
        public bool fromReport;
        /// <summary>
        /// Target size in pixels for report mode, set by CapturedVehiclePath; scaling ignores it
        /// when fromReport is false.
        /// </summary>
        public double W, H;
        /// <summary>
        /// Margins in cm around the wheels: d[0] above max Y, d[1] beyond max X, d[2] below min Y,
        /// d[3] beyond min X, labelled d1–d4. After changing them, call Update to recompute the
        /// extents.
        /// </summary>
        public float[] d = new float[4];

        public void SetVehicle(SortedList<int, VehicleLoadTemplateUserControl.GridLoadTemplateItem> v)
        {
            // Keeps the caller's list itself, so later edits to it appear after Update; a null
            // list throws in DetermineDimensionVehicle.
            _wheels = v;
            this.DetermineDimensionVehicle();
        }

        /// <summary>
        /// Recomputes all extents from the current wheels and d. Every min/max starts at 0, so the
        /// origin always lies inside the box: one wheel at X=100, L=20 leaves minX at 0 and sets
        /// maxX to 110.
        /// </summary>
        private void DetermineDimensionVehicle()
        {
            maxX = 0.0f;
            maxY = 0.0f;
            minX = 0.0f;
            minY = 0.0f;

            maxXPoint = 0.0f;
            maxYPoint = 0.0f;
            minXPoint = 0.0f;
            minYPoint = 0.0f;

            foreach (VehicleLoadTemplateUserControl.GridLoadTemplateItem item in _wheels.Values)
            {
                if (item.X + item.L / 2.0f > maxX)
                {
                    maxX = item.X + item.L / 2.0f;//cm
                }

                if (item.Y + item.W / 2.0f > maxY)
                {
                    maxY = item.Y + item.W / 2.0f;//cm
                }

                if (item.X - item.L / 2.0f < minX)
                {
                    minX = item.X - item.L / 2.0f;//cm
                }

                if (item.Y - item.W / 2.0f < minY)
                {
                    minY = item.Y - item.W / 2.0f;//cm
                }


                if (item.X > maxXPoint)
                {
                    maxXPoint = item.X;
                }

                if (item.Y > maxYPoint)
                {
                    maxYPoint = item.Y;
                }

                if (item.X < minXPoint)
                {
                    minXPoint = item.X;
                }

                if (item.Y < minYPoint)
                {
                    minYPoint = item.Y;
                }
            }

            // Example: wheels at X=±100 with L=20 give minX=-110 and maxX=110; with d[1]=d[3]=10,
            // LVehicle is 240.
            LVehicle = maxX - minX + d[1] + d[3];//lunghezza del veicolo
            WVehicle = maxY - minY + d[0] + d[2];//larghezza del veicolo

            // Midpoint of [minX-d[3], maxX+d[1]]. Unequal margins shift it: with the wheels above,
            // d[1]=30 and d[3]=10 give OriginXVehicle=10.
            OriginXVehicle = (-d[3] + minX + maxX + d[1]) / 2.0f;
            OriginYVehicle = (-d[2] + minY + maxY + d[0]) / 2.0f;
        }

        public VehicleBridgeGraphicView()
        {
            this.InitializeComponent();
        }

        private static bool IsInDesignMode()
        {
            // Reads the default value of the designer flag, which a XAML designer sets to true; at
            // run time it is false.
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }

        /// <summary>
        /// Call after changing wheel values or d. It recomputes the extents, then asks WPF to run
        /// OnRender again.
        /// </summary>
        public void Update()
        {
            this.DetermineDimensionVehicle();
            this.InvalidateVisual();
        }

        //ridimensiona la misura da valori "reali" a valori relativi alle dimensioni di visione
        //QUESTO VALE QUANDO CAMBIANO LE DIMENSIONI DEL VIEWER GRAFICO
        private List<System.Windows.Point> scaleMisure(List<System.Windows.Point> m)
        {
            // Only 70% of the height is used for fitting, which leaves room for labels and street
            // lines; the vertical centre still uses the full height.
            float DW = Convert.ToSingle(this.GetActualWidth);
            float DH = Convert.ToSingle(this.GetActualHeight) * 0.7f;
            float deltad1d2;
            float deltadx;
            float deltady;
            float deltad;
            deltadx = DW;
            deltady = DH;
            deltad = deltady / deltadx;
            deltad1d2 = WVehicle / LVehicle;//1 rappresenta la lunghezza e il 2 la larghezza

            float W_2 = DW / 2;
            float H_2 = Convert.ToSingle(this.GetActualHeight) / 2;
            // Picks the limiting axis. If the vehicle is relatively taller than the 0.7-height
            // view, WVehicle is fitted to DH; otherwise LVehicle is fitted to DW. Example: a
            // 600×400 view gives deltad=280/600≈0.467, and a 240×130 vehicle has a ratio of
            // ≈0.542, so the scale is 280/130≈2.15 px per cm.
            if (deltad1d2 > deltad)
            {
                for (int i = 0; i < m.Count; i++)
                {
                    // Scales, subtracts the scaled origin, then centres; Y is negated so model +Y
                    // points up. With that example and origin (0,0), model (110,0) maps to x≈537,
                    // y=200.
                    m[i] = new System.Windows.Point(m[i].X * (DH / WVehicle) + -(OriginXVehicle * (DH / WVehicle)) + W_2, -(m[i].Y * DH / WVehicle) + OriginYVehicle * (DH / WVehicle) + H_2);
                }
            }
            else
            {
                for (int i = 0; i < m.Count; i++)
                {
                    m[i] = new System.Windows.Point(m[i].X * DW / LVehicle + -(OriginXVehicle * (DW / LVehicle)) + W_2, -(m[i].Y * DW / LVehicle) + OriginYVehicle * (DW / LVehicle) + H_2);
                }
            }
            // The list is overwritten in place and also returned.
            return m;
        }

        /// <summary>
        /// Single-point form of the list overload. Both must keep the same formula, or labels drift
        /// away from shapes.
        /// </summary>
        private System.Windows.Point scaleMisure(System.Windows.Point m)
        {
            float DW = Convert.ToSingle(this.GetActualWidth);
            float DH = Convert.ToSingle(this.GetActualHeight) * 0.7f;
            float deltad1d2;
            float deltadx;
            float deltady;
            float deltad;
            deltadx = DW;
            deltady = DH;
            deltad = deltady / deltadx;
            deltad1d2 = WVehicle / LVehicle;//1 rappresenta la lunghezza e il 2 la larghezza

            float W_2 = DW / 2;
            float H_2 = Convert.ToSingle(this.GetActualHeight) / 2;
            if (deltad1d2 > deltad)
            {
                m = new System.Windows.Point(m.X * (DH / WVehicle) + -(OriginXVehicle * (DH / WVehicle)) + W_2, -(m.Y * DH / WVehicle) + OriginYVehicle * (DH / WVehicle) + H_2);
            }
            else
            {
                m = new System.Windows.Point(m.X * DW / LVehicle + -(OriginXVehicle * (DW / LVehicle)) + W_2, -(m.Y * DW / LVehicle) + OriginYVehicle * (DW / LVehicle) + H_2);
            }
            return m;
        }

        /// <summary>
        /// Fewer than two points draw nothing.
        /// </summary>
        private void renderPolygon(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> points, Brush fillColor, Pen outline)
        {
            // Create line segments
            if (points.Count > 1)
            {
                PathFigure path_figure = new PathFigure();
                path_figure.StartPoint = points[0];

                PathSegmentCollection path_segments = new PathSegmentCollection();
                for (int i = 1; i < points.Count; i++)
                {
                    path_segments.Add(new LineSegment(points[i], true));
                }
                // Closes the outline with a last segment back to the first point.
                path_segments.Add(new LineSegment(points[0], true));
                path_figure.Segments = path_segments;

                PathGeometry path_geometry = new PathGeometry();
                path_geometry.Figures.Add(path_figure);
                dc.DrawGeometry(fillColor, outline, path_geometry);
            }
        }

        /// <summary>
        /// Draws an open polyline through consecutive points; a null list or a single point draws
        /// nothing.
        /// </summary>
        private void renderLine(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> points, Pen outline)
        {
            if (points == null) return;
            for (int i = 0; i < points.Count - 1; i++)
            {
                dc.DrawLine(outline, points[i], points[i + 1]);
            }
        }

        /// <summary>
        /// Axis arrows start at the scaled model origin and are dim pixels long, not cm, so they
        /// keep their size at any zoom.
        /// </summary>
        private void renderReferenceSystem(System.Windows.Media.DrawingContext dc, float dim)
        {

            System.Windows.Media.FormattedText ft;
            System.Windows.Media.FormattedText ft2;
            ft = new FormattedText("x", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface("Calibri"), 10, System.Windows.Media.Brushes.Green);//size=10
            ft2 = new FormattedText("y", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface("Calibri"), 10, System.Windows.Media.Brushes.Red);//size=10

            System.Windows.Point[] xp, yp;
            
            System.Windows.Point PixelPoint = scaleMisure(new System.Windows.Point(0.0, 0.0));
            System.Windows.Point pwp1 = new System.Windows.Point(PixelPoint.X + dim, PixelPoint.Y);
            // Screen Y grows downward, so the Y tip lies dim pixels above the origin.
            System.Windows.Point hwp1 = new System.Windows.Point(PixelPoint.X, PixelPoint.Y-dim);
            xp = new System.Windows.Point[2] { PixelPoint, pwp1 };
            yp = new System.Windows.Point[2] { PixelPoint, hwp1 };

            Microsoft.Xna.Framework.Vector3 shaft = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(xp[0].X), Convert.ToSingle(xp[0].Y), 0.0f);
            Microsoft.Xna.Framework.Vector3 tip = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(xp[1].X), Convert.ToSingle(xp[1].Y), 0.0f);
            Microsoft.Xna.Framework.Vector3 arrowWingLeft, arrowWingLeft2;
            Microsoft.Xna.Framework.Vector3 arrowWingRight, arrowWingRight2;
            {
                Microsoft.Xna.Framework.Vector3 shaftToTip = tip - shaft;
                shaftToTip.Normalize();
                // Rotating the unit direction by ±45° and stepping back from the tip by dim/4
                // gives two head wings 90° apart; with dim=20 each wing is 5 px long.
                Microsoft.Xna.Framework.Vector3 shaftToWing1 = Microsoft.Xna.Framework.Vector3.Transform(shaftToTip, Microsoft.Xna.Framework.Matrix.CreateRotationZ(Convert.ToSingle(Math.PI / 4.0f)));
                Microsoft.Xna.Framework.Vector3 shaftToWing2 = Microsoft.Xna.Framework.Vector3.Transform(shaftToTip, Microsoft.Xna.Framework.Matrix.CreateRotationZ(Convert.ToSingle(-Math.PI / 4.0f)));
                arrowWingLeft = tip - shaftToWing1 * dim / 4.0f;
                arrowWingLeft2 = tip - shaftToWing2 * dim / 4.0f;
            }

            Microsoft.Xna.Framework.Vector3 shaft_2 = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(yp[0].X), Convert.ToSingle(yp[0].Y), 0.0f);
            Microsoft.Xna.Framework.Vector3 tip_2 = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(yp[1].X), Convert.ToSingle(yp[1].Y), 0.0f);
            {
                Microsoft.Xna.Framework.Vector3 shaftToTip = tip_2 - shaft_2;
                shaftToTip.Normalize();
                Microsoft.Xna.Framework.Vector3 shaftToWing1 = Microsoft.Xna.Framework.Vector3.Transform(shaftToTip, Microsoft.Xna.Framework.Matrix.CreateRotationZ(Convert.ToSingle(Math.PI / 4.0f)));
                Microsoft.Xna.Framework.Vector3 shaftToWing2 = Microsoft.Xna.Framework.Vector3.Transform(shaftToTip, Microsoft.Xna.Framework.Matrix.CreateRotationZ(Convert.ToSingle(-Math.PI / 4.0f)));
                arrowWingRight = tip_2 - shaftToWing1 * dim / 4.0f;
                arrowWingRight2 = tip_2 - shaftToWing2 * dim / 4.0f;
            }
            System.Windows.Media.Pen pen;
            pen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Green, 1);
            float DW = Convert.ToSingle(this.GetActualWidth);
            float DH = Convert.ToSingle(this.GetActualHeight);
            dc.DrawLine(pen, xp[0], xp[1]);
            dc.DrawLine(pen, xp[1], new System.Windows.Point(arrowWingLeft.X, arrowWingLeft.Y));
            dc.DrawLine(pen, xp[1], new System.Windows.Point(arrowWingLeft2.X, arrowWingLeft2.Y));
            dc.DrawText(ft, new System.Windows.Point(PixelPoint.X + dim, PixelPoint.Y));

            pen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Red, 2);
            // xp[0] equals yp[0] (both the origin pixel), so the Y axis also starts at the origin.
            dc.DrawLine(pen, xp[0], yp[1]);
            dc.DrawLine(pen, yp[1], new System.Windows.Point(arrowWingRight.X, arrowWingRight.Y));
            dc.DrawLine(pen, yp[1], new System.Windows.Point(arrowWingRight2.X, arrowWingRight2.Y));
            // The label sits two text heights above the Y tip so it clears the arrow head.
            dc.DrawText(ft2, new System.Windows.Point(PixelPoint.X, PixelPoint.Y - dim - 2*ft2.Height));
        }

        private void renderWheelName(System.Windows.Media.DrawingContext dc, Brush brush, string name,float X,float Y,float L,float W, bool drawDowntheWheel)
        {
            System.Windows.Media.FormattedText ft;
            System.Windows.Media.Typeface ft2 = new System.Windows.Media.Typeface("Calibri");
            FontWeight fontWeight = FontWeights.Bold;
            ft2 = new System.Windows.Media.Typeface(ft2.FontFamily, ft2.Style, fontWeight, FontStretches.Normal);

            ft = new System.Windows.Media.FormattedText(name, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, ft2, 18,brush);

            // Only X and Y position the text: the name is centred on the scaled wheel centre in
            // bold Calibri, size 18.
            System.Windows.Point point = scaleMisure(new System.Windows.Point((double)X, (double)Y));

            dc.DrawText(ft, new System.Windows.Point(point.X - ft.Width / 2, point.Y - ft.Height / 2));
        }

        private void renderStreet(System.Windows.Media.DrawingContext dc)
        {
            float streetWidth = 5;
            System.Windows.Media.FormattedText ft = new System.Windows.Media.FormattedText("Vehicle Path", System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface("Calibri"), 20, System.Windows.Media.Brushes.White);
            System.Windows.Media.Pen pen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, streetWidth);
            System.Windows.Media.Pen pen2 = new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, streetWidth);
            pen2.DashStyle = System.Windows.Media.DashStyles.Dash;
            float DW = Convert.ToSingle(this.GetActualWidth);
            float DH = Convert.ToSingle(this.GetActualHeight);
            // Each line is inset by half the pen width, so the whole 5 px stroke stays inside the
            // top and bottom edges.
            dc.DrawLine(pen, new System.Windows.Point(0, streetWidth / 2), new System.Windows.Point(DW, streetWidth / 2));
            dc.DrawLine(pen, new System.Windows.Point(0, DH - streetWidth / 2), new System.Windows.Point(DW, DH - streetWidth / 2));
            // The label is right-aligned 10 px from the edge and centred vertically.
            dc.DrawText(ft, new System.Windows.Point(DW - ft.Width - 10, DH / 2 - ft.Height / 2));
        }        

        /// <summary>
        /// Labels each wheel's size and the four margins. The W and L labels pass
        /// drawlineQuote=false, so Quote draws only their text; the d1–d4 margins get full
        /// dimension lines.
        /// </summary>
        private void renderQuote(System.Windows.Media.DrawingContext dc,System.Windows.Media.Brush brush,Pen outline, float offset)
        {
            string W = "W";
            string L = "L";
            string d1 = "d1";
            string d2 = "d2";
            string d3 = "d3";
            string d4 = "d4";
            float deltaoffset;
            foreach (VehicleLoadTemplateUserControl.GridLoadTemplateItem item in _wheels.Values)
            {
                float x = item.X;
                float y = item.Y;
                float w = item.W;
                float l = item.L;
                // Wheels with zero width or length get no size labels.
                if (item.W * item.L != 0.0)
                {
                    // The W label is placed offset cm beside the wheel on the side facing X=0:
                    // left of a wheel at X≥0, right of one at X<0.
                    if(item.X>=0.0f)
                    {
                        Quote(dc, brush, outline, 0, 0, W, new System.Windows.Point(x - l / 2.0f - offset, y - w / 2.0f), new System.Windows.Point(x - l / 2.0f - offset, y + w / 2.0f), false);
                    }
                    else
                    {
                        Quote(dc, brush, outline, 0, 0, W, new System.Windows.Point(x + l / 2.0f+offset, y - w / 2.0f), new System.Windows.Point(x + l / 2.0f+offset, y + w / 2.0f), false);
                    }
                    // Likewise, the L label goes offset cm below a wheel at Y≥0 and above one at
                    // Y<0.
                    if (item.Y >= 0.0f)
                    {
                        Quote(dc, brush, outline, 0, 0, L, new System.Windows.Point(x - l / 2.0f, y - w / 2.0f- offset), new System.Windows.Point(x + l / 2.0f, y - w / 2.0f- offset), false);
                    }
                    else
                    {
                        Quote(dc, brush, outline, 0, 0, L, new System.Windows.Point(x - l / 2.0f, y + w / 2.0f+ offset), new System.Windows.Point(x + l / 2.0f,y + w / 2.0f + offset),false);
                    }
                }
            }
            // Each margin line runs along X=0 or Y=0, from the outermost wheel centre out by d[k].
            // A zero margin gives a zero-length line, so its label is nudged by fixed pixels (8
            // vertically, 22 horizontally) to stay readable. Values are printed in the current
            // culture.
            deltaoffset = d[0] == 0.0f ? 8 : 0;
            Quote(dc, brush, outline, 8, -deltaoffset, d1+"="+d[0].ToString()+"cm", new System.Windows.Point(0, maxYPoint + d[0]), new System.Windows.Point(0, maxYPoint),true);
            deltaoffset = d[1] == 0.0f ? 22 : 0;
            Quote(dc,brush,outline, 0+deltaoffset, 8, d2 + "=" + d[1].ToString() + "cm", new System.Windows.Point(maxXPoint + d[1], 0), new System.Windows.Point(maxXPoint, 0), true);
            deltaoffset = d[2] == 0.0f ? 8 : 0;
            Quote(dc,brush,outline, 8, 0+deltaoffset, d3 + "=" + d[2].ToString() + "cm", new System.Windows.Point(0, minYPoint - d[2]), new System.Windows.Point(0, minYPoint), true);
            deltaoffset = d[3] == 0.0f ? 22 : 0;
            Quote(dc, brush, outline, 0-deltaoffset, 8, d4 + "=" + d[3].ToString() + "cm", new System.Windows.Point(minXPoint - d[3], 0), new System.Windows.Point(minXPoint, 0), true);
        }

        /// <summary>
        /// Draws a dimension between model points p1 and p2 with a centred label. The tick geometry
        /// is built in cm and then scaled, so ticks grow with the drawing; textOffsetX/Y and the
        /// font size (dimquote+3) are in pixels.
        /// </summary>
        private void Quote(System.Windows.Media.DrawingContext dc, System.Windows.Media.Brush brush, Pen outline,float textOffsetX,float textOffsetY, string s, System.Windows.Point p1, System.Windows.Point p2,bool drawlineQuote,float dimquote=10.0f)
        {
            System.Windows.Media.FormattedText ft;
            ft = new System.Windows.Media.FormattedText(s, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface("Calibri"), dimquote+3,brush);
            Microsoft.Xna.Framework.Vector3 p1_, p2_;
            Microsoft.Xna.Framework.Vector3 arrowWingLeft, arrowWingLeft2;
            Microsoft.Xna.Framework.Vector3 arrowWingRight, arrowWingRight2;
            Microsoft.Xna.Framework.Vector3 arrowWingLeft_2, arrowWingLeft2_2;
            Microsoft.Xna.Framework.Vector3 arrowWingRight_2, arrowWingRight2_2;

            p1_ = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(p1.X), Convert.ToSingle(p1.Y), 0.0f);
            p2_ = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(p2.X), Convert.ToSingle(p2.Y), 0.0f);

            {
                Microsoft.Xna.Framework.Vector3 shaftToTip = p2_ - p1_;
                shaftToTip.Normalize();
                // Cross(UnitZ, dir) turns the direction 90° counter-clockwise, for example (0,1)
                // to (-1,0), which gives end ticks of total length dimquote across the line.
                Microsoft.Xna.Framework.Vector3 shaftToWing1 =Microsoft.Xna.Framework.Vector3.Cross(Microsoft.Xna.Framework.Vector3.UnitZ,shaftToTip);
                arrowWingLeft = p1_ + shaftToWing1 * dimquote / 2.0f;
                arrowWingLeft2 = p1_ - shaftToWing1 * dimquote / 2.0f;
                arrowWingRight = p2_ + shaftToWing1 * dimquote / 2.0f;
                arrowWingRight2 = p2_ - shaftToWing1 * dimquote / 2.0f;
            }

            {
                Microsoft.Xna.Framework.Vector3 shaftToTip = p2_ - p1_;
                shaftToTip.Normalize();
                // A second pair rotated by 45° adds a diagonal slash through each end point.
                Microsoft.Xna.Framework.Vector3 shaftToWing1 = Microsoft.Xna.Framework.Vector3.Transform(shaftToTip, Microsoft.Xna.Framework.Matrix.CreateRotationZ(Convert.ToSingle(Math.PI / 4.0f)));
                arrowWingLeft_2 = p1_ + shaftToWing1 * dimquote / 2.0f;
                arrowWingLeft2_2 = p1_ - shaftToWing1 * dimquote / 2.0f;
                arrowWingRight_2 = p2_ + shaftToWing1 * dimquote / 2.0f;
                arrowWingRight2_2 = p2_ - shaftToWing1 * dimquote / 2.0f;
            }

            System.Windows.Point p1m, p2m;
            p1m = scaleMisure(p1);
            p2m = scaleMisure(p2);

            // When drawlineQuote is false, none of the lines are drawn and only the text below
            // appears.
            if(drawlineQuote) dc.DrawLine(outline, p1m, p2m);

            System.Windows.Point pp1m = scaleMisure(new System.Windows.Point(arrowWingLeft.X, arrowWingLeft.Y));
            System.Windows.Point pp2m = scaleMisure(new System.Windows.Point(arrowWingLeft2.X, arrowWingLeft2.Y));
            System.Windows.Point pp3m, pp4m;
            if(drawlineQuote)  dc.DrawLine(outline, p1m, pp1m);
            if(drawlineQuote)  dc.DrawLine(outline, p1m, pp2m);

            System.Windows.Point pp1m_2 = scaleMisure(new System.Windows.Point(arrowWingLeft_2.X, arrowWingLeft_2.Y));
            System.Windows.Point pp2m_2 = scaleMisure(new System.Windows.Point(arrowWingLeft2_2.X, arrowWingLeft2_2.Y));
            if (drawlineQuote) dc.DrawLine(outline, p1m, pp1m_2);
            if (drawlineQuote) dc.DrawLine(outline, p1m, pp2m_2);

            pp3m = scaleMisure(new System.Windows.Point(arrowWingRight.X, arrowWingRight.Y));
            pp4m = scaleMisure(new System.Windows.Point(arrowWingRight2.X, arrowWingRight2.Y));
            if (drawlineQuote) dc.DrawLine(outline, p2m, pp3m);
            if (drawlineQuote) dc.DrawLine(outline, p2m, pp4m);

            System.Windows.Point pp3m_3 = scaleMisure(new System.Windows.Point(arrowWingRight_2.X, arrowWingRight_2.Y));
            System.Windows.Point pp4m_3 = scaleMisure(new System.Windows.Point(arrowWingRight2_2.X, arrowWingRight2_2.Y));
            if (drawlineQuote) dc.DrawLine(outline, p2m, pp3m_3);
            if (drawlineQuote) dc.DrawLine(outline, p2m, pp4m_3);

            // The midpoint is taken in model units and scaled; the text box is then centred on it
            // and shifted by the pixel offsets.
            System.Windows.Point mP12 = new System.Windows.Point((p2.X+p1.X)/2.0,(p2.Y+p1.Y)/2.0);
            System.Windows.Point mPm12=scaleMisure(mP12);
            mPm12 = new System.Windows.Point(mPm12.X + textOffsetX - ft.Width / 2, mPm12.Y + textOffsetY - ft.Height / 2);

            dc.DrawText(ft, mPm12);
        }

        private List<System.Windows.Point> getWheel(int index)
        {
            // index is a position in Values (key order), not a key.
            float X = _wheels.Values.ElementAt(index).X;
            float Y = _wheels.Values.ElementAt(index).Y;
            float W = _wheels.Values.ElementAt(index).W;//cm
            float L = _wheels.Values.ElementAt(index).L;//cm
            List<System.Windows.Point> points = new List<System.Windows.Point>();
            // Corners run counter-clockwise in model coordinates before scaling.
            points.Add(new System.Windows.Point(X - L / 2.0f, Y - W / 2.0f));
            points.Add(new System.Windows.Point(X + L / 2.0f, Y - W / 2.0f));
            points.Add(new System.Windows.Point(X + L / 2.0f, Y + W / 2.0f));
            points.Add(new System.Windows.Point(X - L / 2.0f, Y + W / 2.0f));
            points = scaleMisure(points);//scaling
            return points;
        }

        private List<System.Windows.Point> getVehicle()
        {
            List<System.Windows.Point> points = new List<System.Windows.Point>();
            // The body's X span comes from the outermost wheel centres plus d[3]/d[1], but its Y
            // span from the footprint edges plus d[2]/d[0].
            points.Add(new System.Windows.Point(minXPoint - d[3], minY - d[2]));
            points.Add(new System.Windows.Point(maxXPoint + d[1], minY - d[2]));
            points.Add(new System.Windows.Point(maxXPoint + d[1], maxY + d[0]));
            points.Add(new System.Windows.Point(minXPoint - d[3], maxY + d[0]));
            points = scaleMisure(points);//scaling
            return points;
        }
        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            // On screen the laid-out size is passed in.
            OnRenderFunction(drawingContext,this.ActualWidth,this.ActualHeight);
        }
        /// <summary>
        /// Draws in this order, later items on top: street, report background, body, wheels, names,
        /// dimensions, axes. The W and H parameters hide the fields of the same names and only
        /// steer the &gt;50 checks and the background rectangle. In report mode scaling reads the
        /// fields, so callers must set them first, as CapturedVehiclePath does.
        /// </summary>
        public void OnRenderFunction(System.Windows.Media.DrawingContext drawingContext,double W, double H)
        {
            // Nothing is drawn inside a designer or before SetVehicle.
            if (IsInDesignMode()) return;
            if (_wheels == null) return;
            Pen pen, pen2;
            pen = new Pen(Brushes.Black, 1);
            // Yellow on screen, black for report output on white.
            pen2 = new Pen(fromReport?Brushes.Black:Brushes.Yellow, 1);

            SolidColorBrush brush = fromReport ? Brushes.Black : Brushes.Yellow;

            int i = 0;
            // At 50 px or less only the body and wheels are drawn; street, names, dimensions and
            // axes are skipped.
            if (H > 50)
            {
                renderStreet(drawingContext);
                // This white rectangle is drawn after the street, so in report mode it covers the
                // street lines.
                if (fromReport)
                    drawingContext.DrawRectangle(Brushes.White, pen, new System.Windows.Rect(0, 0, W, H));
            }

            // SIMULATION FIELD
            renderPolygon(drawingContext, getVehicle(), Brushes.DarkGray, pen);
            foreach (VehicleLoadTemplateUserControl.GridLoadTemplateItem item in _wheels.Values)
            {
                renderPolygon(drawingContext, getWheel(i), Brushes.Gray, pen);
                if (H > 50)
                {
                    if (item.Y > 0)
                        renderWheelName(drawingContext, brush, item.Name, item.X, item.Y, item.L, item.W, true);
                    else
                        renderWheelName(drawingContext, brush, item.Name, item.X, item.Y, item.L, item.W, false);
                }
                // i follows the foreach position so getWheel picks the matching wheel.
                i++;
            }

            if (H > 50)
            {
                // Labels sit 10 cm from each wheel; the axis arrows are 20 px long.
                renderQuote(drawingContext, brush, pen2, 10);
                renderReferenceSystem(drawingContext, 20);
            }
        }

        public void CapturedVehiclePath(double _w, double _h)
        {
            // The fields are set before drawing so report-mode scaling sees the requested size.
            // With fromReport false, scaling still uses the control's laid-out size.
            W = _w;
            H = _h;
            DrawingVisual visual = new DrawingVisual();
            // Drawing goes into an off-screen DrawingVisual; disposing the context at the end of
            // the using block completes it before it is rendered.
            using (DrawingContext context = visual.RenderOpen()) 
            {
                OnRenderFunction(context, W,H);
            }
            // Nothing is saved for a height of 50 px or less.
            if(H>50)
            {
                //then save it off
                RenderTargetBitmap bmpCopied = new RenderTargetBitmap((int)(W),(int) (H), 96, 96, PixelFormats.Pbgra32);
                // The bitmap created above is W×H pixels at 96 DPI, so one device-independent unit
                // equals one pixel; the int casts truncate fractional sizes.
                bmpCopied.Render(visual);
                // The directory is created if it is missing.
                string directory = ModelLibrary.Model.GetImagesReportDir();
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Encodes as BMP into vehicleload.png. The path is built by plain concatenation,
                // so the directory string must end with a separator, and FileMode.Create replaces
                // any earlier file.
                BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bmpCopied));
                //create new filestream
                using (FileStream fs = new FileStream(directory + "vehicleload.png", FileMode.Create))
                {
                    encoder.Save(fs);
                }
            }
        }

        /// <summary>
        /// Width used for scaling: the laid-out width on screen, the W field in report mode.
        /// </summary>
        private double GetActualWidth
        {
            get
            {
                if (!fromReport)
                    return this.ActualWidth;
                return W;
            }
        }

        /// <summary>
        /// Height counterpart: ActualHeight on screen, the H field in report mode.
        /// </summary>
        private double GetActualHeight
        {
            get
            {
                if (!fromReport)
                    return this.ActualHeight;
                return H;
            }
        }
    }
}
