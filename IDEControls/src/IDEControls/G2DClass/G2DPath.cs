/*
 * Holds a polygon as a list of points and draws it closed into a DrawingContext. Update rebuilds
 * the geometry from the current points on each call, and HitTest tests a point against the fill of
 * the geometry from the last Update. A change to points therefore reaches HitTest only after the
 * next Update.
 */
namespace IDEcontrols.G2DClass
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    internal class G2DPath
    {
        private PathFigure myPathFigure;
        private PathGeometry myPathGeometry;
        public Brush SelectedfillColor;
        public bool isSelectable;
        public bool isSelected;
        public List<Point> points;

        public G2DPath()
        {
            points = new List<Point>();
            isSelectable = false;
            isSelected = false;
            SelectedfillColor = Brushes.OrangeRed;
            myPathGeometry = new PathGeometry();
        }
        /// <summary>
        /// The plain average of the vertices in float precision, not the area centroid. For (0,0),
        /// (2,0), (2,2), (0,2) it gives (1,1). With no points, the float division 0/0 gives NaN for
        /// both coordinates.
        /// </summary>
        public Point Center
        {
            get
            {
                float xS = 0;
                float yS = 0;

                foreach(Point p in points)
                {
                    xS += Convert.ToSingle(p.X);
                    yS += Convert.ToSingle(p.Y);
                }

                xS /= points.Count;
                yS /= points.Count;

                return new Point(xS, yS);

            }
        }

        private void renderPolygon(DrawingContext dc, Brush fillColor, Pen outline)
        {
            // Clearing first leaves only the latest shape in the geometry. With fewer than two
            // points nothing is added or drawn, and HitTest then returns false.
            myPathGeometry.Clear();

            if (points.Count > 1)
            {
                //add a figure to the geometry
                PathFigure myPathFigure = new PathFigure();

                //set the start point of the figure
                myPathFigure.StartPoint = points[0];

                //create the segment collection of the figure
                var PathSegmentCollection = new PathSegmentCollection();

                //add segments to the collection
                for (int i = 1; i < points.Count; i++)
                {
                    PathSegmentCollection.Add(new LineSegment(points[i], true));
                }

                // The final segment back to the first point closes the outline, so the fill covers
                // the full polygon.
                PathSegmentCollection.Add(new LineSegment(points[0], true));

                //set this collection to the newly created patheFigure
                myPathFigure.Segments = PathSegmentCollection;

                myPathGeometry.Figures.Add(myPathFigure);
                dc.DrawGeometry(fillColor, outline, myPathGeometry);
            }
        }

        public void Update(DrawingContext dc, Brush fillColor, Pen outline)
        {
            //update the points geometry
            renderPolygon(dc, fillColor, outline);
        }

        /// <summary>
        /// Tests the fill area, not the outline stroke. Before the first Update the geometry is
        /// empty, so this returns false.
        /// </summary>
        public bool HitTest(Point p)
        {
            return myPathGeometry.FillContains(p);
        }
    }
}
