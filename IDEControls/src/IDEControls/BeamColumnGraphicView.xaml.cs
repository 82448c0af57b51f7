/*
 * Draws a side view of a beam or column template: each segment becomes a rectangle whose width is
 * proportional to its length and whose height is proportional to its section depth. Each rectangle
 * is filled with its section's brush and labelled with its name, and a small x/y axis marker is
 * drawn after them. Init supplies the template collection and the beam and requests a redraw;
 * OnRender does all the drawing. The fields maxL and maxH are shared scale inputs. Each drawing
 * routine sets them before calling transformPoints or transformPoint, which map model-space points
 * to pixels with the y axis flipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xna.Framework;
using Objects.Section;
using Objects.Template;
using Point = System.Windows.Point;
using Matrix = Microsoft.Xna.Framework.Matrix;

using EventLoggerAndDebug;

namespace IDEcontrols
{
    public partial class BeamColumnGraphicView : UserControl
    {
        BeamColumnTemplate _beam;
        /// <summary>
        /// Same list object as _beam.ItemList, so changes made to the beam's items elsewhere appear
        /// at the next render without calling Init again.
        /// </summary>
        SortedList<int, BeamColumnTemplateItem> _itemList;
        SortedList<int, TemplateBase> _Templates;

        /// <summary>
        /// Model-space extents that transformPoint(s) use to pick the scale; both drawing routines
        /// overwrite them before transforming, so their values depend on which routine ran last.
        /// </summary>
        float maxL;
        float maxH;

        public BeamColumnGraphicView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Until this is called, _itemList is null and rectangularSectionDraw draws no segments.
        /// </summary>
        public void Init(SortedList<int, TemplateBase> Templates, BeamColumnTemplate beam)
        {
            _Templates = Templates;
            _beam = beam;
            _itemList = beam.ItemList;

            InvalidateVisual();
        }

        /// <summary>
        /// Returns the largest GetH() among the sections used by the segments, or 0 when there is
        /// no item list or it is empty; every rectangle height is divided by this value.
        /// </summary>
        private float getMaxHeigthSection()
        {
            float max = 0;

            if (_itemList != null)
            {
                foreach (BeamColumnTemplateItem segment in _itemList.Values)
                {
                    // Each segment's SectionKey must be a key of _Templates referring to a
                    // FrameSectionTemplateBase, otherwise t is null and the GetH call throws.
                    FrameSectionTemplateBase t = _Templates[segment.SectionKey] as FrameSectionTemplateBase;

                    if (max < t.GetH()) max = t.GetH();
                }
            }

            return max;
        }

        private static bool IsInDesignMode()
        {
            // Reads the default of the design-mode property from the DependencyObject metadata,
            // which is true inside the designer, so OnRender can skip drawing there.
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }

        /// <summary>
        /// Scales every point by one factor that fits a maxL by maxH box inside the control, adds
        /// the translation newPosSR - oldPosSR, then negates y so larger model y goes up on screen.
        /// If the box is relatively taller than the control (maxH/maxL &gt;
        /// ActualHeight/ActualWidth), height limits the scale; otherwise width does. Example:
        /// control 500x200, maxL 400, maxH 200 gives 0.5 &gt; 0.4, so scale = 200/200 = 1. The list
        /// is changed in place and the same instance is returned.
        /// </summary>
        List<Point> transformPoints(List<Point> m, Point oldPosSR, Point newPosSR)
        {
            float originalW = Convert.ToSingle(ActualWidth);
            float originalH = Convert.ToSingle(ActualHeight);
            float rapportoSchermo = originalH / originalW;
            float RapportoSezioneParziale = maxH / maxL;
            double translationW = newPosSR.X - oldPosSR.X;
            double translationH = newPosSR.Y - oldPosSR.Y;

            float scaleMinimo = 0;
            if (RapportoSezioneParziale > rapportoSchermo)
            {
                scaleMinimo = originalH / maxH;
            }
            else
            {
                scaleMinimo = originalW / maxL;
            }

            for (int i = 0; i < m.Count; i++)
            {
                // The translation is added before the sign flip, so a y translation of
                // -ActualHeight/2 gives screen y = ActualHeight/2 - y·scale, which puts model y =
                // 0 at mid-height.
                m[i] = new Point(m[i].X * scaleMinimo + translationW, -(m[i].Y * scaleMinimo + translationH));
            }

            return m;
        }

        /// <summary>
        /// Single-point form of transformPoints, with the same scale choice and y flip.
        /// </summary>
        Point transformPoint(Point m, Point oldSR, Point newSR)
        {
            float originalW = Convert.ToSingle(ActualWidth);
            float originalH = Convert.ToSingle(ActualHeight);
            float rapportoSchermo = originalH / originalW;
            float RapportoSezioneParziale = maxH / maxL;
            double translationW = newSR.X - oldSR.X;
            double translationH = newSR.Y - oldSR.Y;

            float scaleMinimo = 0;
            if (RapportoSezioneParziale > rapportoSchermo)
            {
                scaleMinimo = originalH / maxH;
            }
            else
            {
                scaleMinimo = originalW / maxL;
            }

            m = new Point(m.X * scaleMinimo + translationW, -(m.Y * scaleMinimo + translationH));

            return m;
        }

        /// <summary>
        /// Draws a green x arrow pointing right and a red y arrow pointing up, each of length dim,
        /// from an origin at the control's left edge and mid-height. Each arrow has a two-line
        /// arrowhead and a letter label.
        /// </summary>
        private void renderReferenceSystem(DrawingContext dc, float dim, Point controlDimension)
        {
            FormattedText formattedTextX = new FormattedText("x", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Calibri"), 10, Brushes.Green);
            FormattedText formattedTextY = new FormattedText("y", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Calibri"), 10, Brushes.Red);

            Vector3 p0, p1, q0, q1;

            // controlDimension carries (width, height), so targetH holds the width and targetW the
            // height.
            float targetH = Convert.ToSingle(controlDimension.X);
            float targetW = Convert.ToSingle(controlDimension.Y);

            // Overwrites the shared scale fields; only the origin is transformed here, and 0 times
            // a finite scale is 0, so the chosen scale does not move the origin.
            maxL = targetH;
            maxH = getMaxHeigthSection();

            // The origin maps to (0, height/2): the y translation of -height/2 becomes +height/2
            // after the sign flip.
            Point center = transformPoint(new Point(0, 0), new Point(0, 0), new Point(0, -targetW / 2));

            Point i = new Point(center.X + dim, center.Y);
            // Screen y grows downward, so subtracting dim makes the y arrow point up.
            Point j = new Point(center.X, center.Y - dim);

            p0 = new Vector3(Convert.ToSingle(center.X), Convert.ToSingle(center.Y), 0);
            Vector3 p1i = new Vector3(Convert.ToSingle(i.X), Convert.ToSingle(i.Y), 0);
            q0 = new Vector3(Convert.ToSingle(j.X), Convert.ToSingle(j.Y), 0);

            Vector3 vectorI = p1i - p0;
            vectorI.Normalize();


            // Rotating the unit direction by +45 and -45 degrees about z gives the two barb
            // directions; stepping back from the tip by dim/4 along each gives the barb ends, e.g.
            // dim 20 gives barbs 5 pixels long.
            Vector3 transformed1I = Vector3.Transform(vectorI, Matrix.CreateRotationZ(Convert.ToSingle(Math.PI / 4)));
            Vector3 transformed2I = Vector3.Transform(vectorI, Matrix.CreateRotationZ(-Convert.ToSingle(Math.PI / 4)));

            p1 = p1i - transformed1I * dim / 4;
            Vector3 p2 = p1i - transformed2I * dim / 4;

            /////////
            Vector3 vectorII = q0 - p0;
            vectorII.Normalize();


            Vector3 transformed1II = Vector3.Transform(vectorII, Matrix.CreateRotationZ(Convert.ToSingle(Math.PI / 4)));
            Vector3 transformed2II = Vector3.Transform(vectorII, Matrix.CreateRotationZ(-Convert.ToSingle(Math.PI / 4)));

            q1 = q0 - transformed1II * dim / 4;
            Vector3 q2 = q0 - transformed2II * dim / 4;

            // x axe
            Pen pen = new Pen(Brushes.Green, 1);
            dc.DrawLine(pen, center, i);
            dc.DrawLine(pen, i, new Point(p1.X, p1.Y));
            dc.DrawLine(pen, i, new Point(p2.X, p2.Y));
            dc.DrawText(formattedTextX, new Point(center.X + dim, center.Y));

            // y axe
            pen = new Pen(Brushes.Red, 2);
            dc.DrawLine(pen, center, j);
            dc.DrawLine(pen, j, new Point(q1.X, q1.Y));
            dc.DrawLine(pen, j, new Point(q2.X, q2.Y));
            // The label is raised by twice the text height above the y arrow's tip, placing it
            // clear of the arrowhead.
            dc.DrawText(formattedTextY, new Point(center.X, center.Y - dim - 2 * formattedTextY.Height));
        }

        /// <summary>
        /// Lays the segments left to right across 80% of the control width, each width proportional
        /// to its L over the sum of all L. Heights are proportional to each section's GetH relative
        /// to the tallest, which fills 80% of the control height. Example: a width of 500 gives 400
        /// pixels, so lengths 1 and 3 (total 4) span 0–100 and 100–400. Section heights 30 and 60
        /// in a 200-pixel-high control give 80 and 160 pixels.
        /// </summary>
        private void rectangularSectionDraw(DrawingContext dc, Brush fillColor, Pen outline)
        {
            float xMin = 0;
            float xMax = 0;

            maxL = Convert.ToSingle(ActualWidth) * 0.8f;
            float maxSectionH = getMaxHeigthSection();
            maxH = Convert.ToSingle(ActualHeight);

            if (_itemList != null)
            {
                float totL = 0;
                foreach (BeamColumnTemplateItem segment in _itemList.Values)
                {
                    totL += segment.L;
                }


                foreach (BeamColumnTemplateItem segment in _itemList.Values)
                {
                    // Each segment starts where the previous one ended, so the rectangles are
                    // contiguous from x = 0.
                    xMin = xMax;
                    xMax = xMax + maxL * segment.L / totL;

                    FrameSectionTemplateBase t = _Templates[segment.SectionKey] as FrameSectionTemplateBase;
                    // The fillColor argument is replaced by the section template's own brush, so
                    // the brush OnRender passes in is not what fills the rectangles.
                    fillColor = _Templates[segment.SectionKey].Brush;

                    // A reference height of zero (no sections, or every GetH zero) gives
                    // zero-height rectangles instead of a division by zero.
                    float H = maxSectionH > 0 ? t.GetH() / maxSectionH * maxH * 0.8f : 0;

                    List<Point> points = new List<Point>();

                    // The rectangle is symmetric about y=0. Both x and H are already in pixels,
                    // and with maxH set to the control height transformPoints uses a scale of 1.
                    points.Add(new Point(xMin, -H / 2));
                    points.Add(new Point(xMax, -H / 2));
                    points.Add(new Point(xMax, H / 2));
                    points.Add(new Point(xMin, H / 2));

                    // draw section
                    G2DClass.G2DPath draw = new G2DClass.G2DPath();
                    draw.points = transformPoints(points,
                                                  new Point(0, 0),
                                                  new Point(0, -(Convert.ToSingle(ActualHeight) / 2)));

                    draw.Update(dc, fillColor, outline);

                    // writing
                    FormattedText formattedText = new FormattedText(segment.Name,
                                                                    System.Globalization.CultureInfo.CurrentCulture,
                                                                    FlowDirection.LeftToRight,
                                                                    new Typeface("Calibri"),
                                                                    15,
                                                                    Brushes.Black);

                    // Names are drawn at the path's centre only when the control is taller than 50
                    // pixels.
                    if (Convert.ToSingle(ActualHeight) > 50)
                    {
                        dc.DrawText(formattedText, draw.Center);
                    }
                }
            }
        } // end rectangularSectionDraw(..)

        #region EVENTS

        /// <summary>
        /// Sections are drawn before the axis marker; each routine sets maxL and maxH itself before
        /// transforming, so neither depends on values left by the other.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (IsInDesignMode() == true) return;

            float h = Convert.ToSingle(ActualWidth);
            // h holds the width and w the height, so the axis marker below appears only when the
            // control is taller than 50 pixels.
            float w = Convert.ToSingle(ActualHeight);

            Pen outline = new Pen(Brushes.Black, 2);

            rectangularSectionDraw(drawingContext, Brushes.LightGray, outline);

            if (w > 50)
            {
                renderReferenceSystem(drawingContext, 20,
                                      new Point(Convert.ToSingle(ActualWidth),
                                                Convert.ToSingle(ActualHeight)));
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Requests a redraw once the control has loaded.
            InvalidateVisual();
        }
        #endregion
    }
}
