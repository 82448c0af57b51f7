/*
 * A WPF user control plots lines, polylines, polygons and labels given in logical X-Y units on a
 * canvas framed by up to four rulers, and lets the user select shapes and ruler ticks by clicking
 * them. Each public Draw call widens the running data bounds and the ruler ranges, stores a model
 * shape that keeps logical coordinates in one of the lists, and calls Redraw. Redraw clears the
 * canvas, recomputes the origin and one scale shared by both axes, and rebuilds every visible
 * element from those lists in pixel coordinates. Selection restyles the stored model shapes
 * through the tag's GraphicObj and then redraws, so highlights survive each rebuild. Init must run
 * before the control loads or redraws, because layout and coordinate conversion read the rulers it
 * creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CommonIDEControls.CustomStandard
{
    public partial class InteractiveGraphicControl : UserControl
    {
        /// <summary>
        /// The first parameter carries the mouse position in logical units, not the object that
        /// raised the event.
        /// </summary>
        public delegate void MouseMoveControlEventHandler(Point sender, System.EventArgs e);

        /// <summary>
        /// Raised from the mouse-move handler with the pointer position already converted to
        /// logical coordinates.
        /// </summary>
        public event MouseMoveControlEventHandler MouseMoveControl;

        public delegate void SelectedObjectEventHandler(object sender, System.EventArgs e);

        /// <summary>
        /// Raised after a clicked shape or label has been highlighted; sender is the canvas copy
        /// that was clicked, not the stored model shape.
        /// </summary>
        public event SelectedObjectEventHandler SelectedObject;

        public delegate void SelectedTickEventHandler(object sender, System.EventArgs e);

        /// <summary>
        /// Raised after a ruler tick is clicked and its highlight copy is drawn; sender is the tick
        /// line, and its Tag holds the tick value rounded to two decimals.
        /// </summary>
        public event SelectedTickEventHandler SelectedTick;

        public delegate void SelectedNothingEventHandler(object sender, System.EventArgs e);

        /// <summary>
        /// Raised by the control-level click handler after all highlights are cleared, when no
        /// shape or tick handler had set _suspendEvents for that click.
        /// </summary>
        public event SelectedNothingEventHandler SelectedNothing;

        /// <summary>
        /// Shape and tick click handlers set this so the control-level click handler skips its
        /// deselect for the same click; that handler then resets it. It also starts true and stays
        /// true until Init.
        /// </summary>
        private bool _suspendEvents;
        /// <summary>
        /// Control height captured by UpdateProperties at the start of each Redraw.
        /// </summary>
        private double _height;
        /// <summary>
        /// Control width captured by UpdateProperties at the start of each Redraw.
        /// </summary>
        private double _width;
        /// <summary>
        /// Pixels per logical unit, the same on both axes; Redraw recomputes it from the ruler
        /// lengths and ranges.
        /// </summary>
        private double _scale = 1;
        /// <summary>
        /// Pixel X of the logical X minimum: the right edge of the left ruler band, or 0 when that
        /// ruler is hidden.
        /// </summary>
        private double _xo;
        /// <summary>
        /// Pixel Y of the logical Y minimum: the top edge of the bottom ruler band, or the full
        /// height when that ruler is hidden.
        /// </summary>
        private double _yo;
        /// <summary>
        /// Thickness in pixels of each ruler band, used for plot margins and passed to every Ruler
        /// constructor.
        /// </summary>
        private double _rulerWidth = 40;
        private Ruler _rulerTopX;
        private Ruler _rulerBottomX;
        private Ruler _rulerLeftY;
        private Ruler _rulerRightY;
        /// <summary>
        /// True until the first object is drawn after construction or Clear; that first draw call
        /// reseeds the bounds from its own first point, so the 0 and 1 defaults below do not enter
        /// the bounds.
        /// </summary>
        private bool _firstValue = true;
        /// <summary>
        /// Running bounds of all drawn data in logical units; UpdateRulerProperties uses them to
        /// widen the ruler ranges.
        /// </summary>
        private double _maxValX = 1,_maxValY = 1,_minValX,_minValY;

        public InteractiveGraphicControl()
        {
            // Init sets this back to false.
            _suspendEvents = true;
            InitializeComponent();
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The position is converted before the flag check, so Coord reflects every left click,
            // including clicks consumed by a shape.
            _coord = Mouse.GetPosition(this);
            _coord = ConvertToReferenceSystemCoord(_coord);
            // When a shape or tick handler set the flag for this click, the flag is consumed and
            // the click is not treated as a click on empty space.
            if(_suspendEvents)
            {
                _suspendEvents = false;
                return;
            }

            // Deselect resets the stored shapes and redraws before listeners are told that nothing
            // is selected.
            Deselect();
            if(SelectedNothing != null)
            {
                SelectedNothing(sender,e);
            }
        }

        private void UserControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Uses _xo, _yo and _scale from the last Redraw, so the reported position follows the
            // current layout.
            _coord = Mouse.GetPosition(this);
            _coord = ConvertToReferenceSystemCoord(_coord);
            if(MouseMoveControl != null)
            {
                // The logical point is passed in the sender slot, matching the delegate's Point
                // parameter.
                MouseMoveControl(_coord,e);
            }
        }

        #region OBJECTS MEMORIZED

        /// <summary>
        /// Model labels whose logical position is kept in Margin.Left and Margin.Top; they are
        /// never placed on the canvas themselves, DrawThisLabel adds converted copies.
        /// </summary>
        private List<Label> _labels = new List<Label>();
        /// <summary>
        /// Model polygons holding logical points; Redraw adds converted copies, and each tag's
        /// GraphicObj points back to the model so selection can restyle it.
        /// </summary>
        private List<System.Windows.Shapes.Polygon> _polygons = new List<System.Windows.Shapes.Polygon>();
        /// <summary>
        /// Model polylines holding logical points, handled like the polygons.
        /// </summary>
        private List<System.Windows.Shapes.Polyline> _polyLines = new List<System.Windows.Shapes.Polyline>();

        /// <summary>
        /// Model lines whose X1, Y1, X2, Y2 are logical coordinates; DrawThisLine converts them
        /// into canvas copies.
        /// </summary>
        private List<System.Windows.Shapes.Line> _lines = new List<System.Windows.Shapes.Line>();

        /// <summary>
        /// Highlight copies of clicked ruler ticks, already in pixel coordinates and drawn just
        /// after the rulers; each tick click clears the list first, so it holds at most one line.
        /// </summary>
        private List<System.Windows.Shapes.Line> _ticksSelected = new List<System.Windows.Shapes.Line>();

        #endregion OBJECTS MEMORIZED

        // Events
        #region SELECTION

        private void ObjectSelected(object sender, MouseButtonEventArgs e)
        {
            // Clears all highlights first, then turns the clicked element's stored model shape
            // yellow and thick, along with every other stored shape of the same kind whose tag Obj
            // is the same reference, so shapes drawn with one shared myObj light up together.
            // Styles go onto the stored shapes, not the clicked canvas copy, because Redraw below
            // throws the canvas away and rebuilds it from the lists.
            Deselect();
            if(sender is System.Windows.Shapes.Line)
            {
                // DrawThisLine pointed GraphicObj at the stored line, so these casts restyle the
                // model rather than the sender.
                System.Windows.Shapes.Line l = (System.Windows.Shapes.Line)sender;
                ((System.Windows.Shapes.Line)
                ((TagInGraphicControl)l.Tag).GraphicObj).Stroke = System.Windows.Media.Brushes.Yellow;
                ((System.Windows.Shapes.Line)
                ((TagInGraphicControl)l.Tag).GraphicObj).StrokeThickness = 4;
                // When no Obj was given at draw time, only the clicked shape is highlighted.
                object Obj = (((TagInGraphicControl)l.Tag).Obj);
                if(Obj != null)
                {
                    // The == on object values is reference equality, so a line drawn with the same
                    // myObj instance matches, and the clicked line matches itself.
                    IEnumerable<System.Windows.Shapes.Line> ListSensLine =
                    from x in _lines
                    where ((TagInGraphicControl)x.Tag).Obj == Obj
                    select x;
                    if(ListSensLine.Count() > 0)
                    {
                        foreach(System.Windows.Shapes.Line iter in ListSensLine)
                        {
                            iter.Stroke = System.Windows.Media.Brushes.Yellow;
                            iter.StrokeThickness = 4;
                        }
                    }
                }
            }
            else if(sender is System.Windows.Shapes.Polygon)
            {
                // Same steps as the line branch, with the stored polygons.
                System.Windows.Shapes.Polygon l = (System.Windows.Shapes.Polygon)sender;
                ((System.Windows.Shapes.Polygon)
                ((TagInGraphicControl)l.Tag).GraphicObj).Stroke = System.Windows.Media.Brushes.Yellow;
                ((System.Windows.Shapes.Polygon)
                ((TagInGraphicControl)l.Tag).GraphicObj).StrokeThickness = 4;
                object Obj = (((TagInGraphicControl)l.Tag).Obj);
                if(Obj != null)
                {
                    IEnumerable<System.Windows.Shapes.Polygon> ListSensPolygons =
                    from x in _polygons
                    where ((TagInGraphicControl)x.Tag).Obj == Obj
                    select x;
                    if(ListSensPolygons.Count() > 0)
                    {
                        foreach(System.Windows.Shapes.Polygon iter in ListSensPolygons)
                        {
                            iter.Stroke = System.Windows.Media.Brushes.Yellow;
                            iter.StrokeThickness = 4;
                        }
                    }
                }
            }
            else if(sender is System.Windows.Shapes.Polyline)
            {
                // Here only the stroke colour is set on the clicked shape directly; thickness 4
                // comes from the group loop below, which runs only when Obj is not null.
                System.Windows.Shapes.Polyline l = (System.Windows.Shapes.Polyline)sender;
                ((System.Windows.Shapes.Polyline)
                ((TagInGraphicControl)l.Tag).GraphicObj).Stroke = System.Windows.Media.Brushes.Yellow;
                object Obj = (((TagInGraphicControl)l.Tag).Obj);
                if(Obj != null)
                {
                    IEnumerable<System.Windows.Shapes.Polyline> ListSensPolyline =
                    from x in _polyLines
                    where ((TagInGraphicControl)x.Tag).Obj == Obj
                    select x;
                    if(ListSensPolyline.Count() > 0)
                    {
                        foreach(System.Windows.Shapes.Polyline iter in ListSensPolyline)
                        {
                            iter.Stroke = System.Windows.Media.Brushes.Yellow;
                            iter.StrokeThickness = 4;
                        }
                    }
                }
            }
            else if(sender is System.Windows.Controls.Label)
            {
                ((System.Windows.Controls.Label)
                ((TagInGraphicControl)((System.Windows.Controls.Label)sender).Tag).GraphicObj).FontWeight = FontWeights.Bold;
            }
            else
            {
                // Any other sender only clears highlights again.
                Deselect();
            }

            // Rebuilds the canvas so the changed stored styles appear.
            Redraw();

            if(SelectedObject != null)
            {
                SelectedObject(sender,e);
            }
        }

        /// <summary>
        /// Last mouse position in logical units, updated on every mouse move and left click.
        /// </summary>
        public Point Coord
        {
            get
            {
                return _coord;
            }
        }

        /// <summary>
        /// Backing field written by both mouse handlers.
        /// </summary>
        private Point _coord;

        /// <summary>
        /// Setting a bound only changes the field; the ruler ranges follow at the next Draw call,
        /// which passes the bounds through UpdateRulerProperties.
        /// </summary>
        public double MaxValX
        {
            get
            {
                return _maxValX;
            }
            set
            {
                _maxValX = value;
            }
        }

        public double MaxValY
        {
            get
            {
                return _maxValY;
            }
            set
            {
                _maxValY = value;
            }
        }

        public double MinValX
        {
            get
            {
                return _minValX;
            }
            set
            {
                _minValX = value;
            }
        }

        public double MinValY
        {
            get
            {
                return _minValY;
            }
            set
            {
                _minValY = value;
            }
        }

        /// <summary>
        /// Attached to every tick by DrawThisTick; has no body.
        /// </summary>
        private void tick_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void tick_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Highlights a clicked ruler tick by storing a yellow copy of its pixel endpoints in
        /// _ticksSelected, which Redraw paints over the rulers, then shows the tick's value in a
        /// message box.
        /// </summary>
        private void tick_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stops the control-level click handler from deselecting because of this same click.
            _suspendEvents = true;
            _ticksSelected.Clear();
            // The sender is a canvas tick built by DrawThisTick, so its ends are already pixel
            // coordinates and are copied as they are.
            System.Windows.Shapes.Line l = (System.Windows.Shapes.Line)sender;
            System.Windows.Shapes.Line linea = new System.Windows.Shapes.Line();
            linea.Stroke = System.Windows.Media.Brushes.Yellow;
            linea.StrokeThickness = 4;
            linea.X1 = l.X1;
            linea.Y1 = l.Y1;
            linea.X2 = l.X2;
            linea.Y2 = l.Y2;
            _ticksSelected.Add(linea);
            // Redraw rebuilds the rulers, replacing the clicked tick with a new one; the stored
            // copy is added after the rulers and so sits on top of it.
            Redraw();
            // Equal X ends mean a vertical tick, whose Tag value is reported as an X value.
            if(linea.X1 == linea.X2)
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Hai selezionato il righello in X=" + l.Tag.ToString(),
                         "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk,
                         MessageBoxResult.OK);
            }
            // Equal Y ends mean a horizontal tick, whose Tag value is reported as a Y value.
            if(linea.Y1 == linea.Y2)
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Hai selezionato il righello in Y=" + l.Tag.ToString(),
                         "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk,
                         MessageBoxResult.OK);
            }
            if(SelectedTick != null)
            {
                SelectedTick(sender,e);
            }
        }

        #endregion SELECTION
        /// <summary>
        /// Creates the four rulers, gives the two X rulers and the two Y rulers the same ranges and
        /// tick steps, and sets which rulers show. It must run before the control loads, because
        /// UpdateProperties, Redraw and both coordinate conversions read these rulers. Calling it
        /// again replaces the rulers and drops any range widened by earlier data. With the
        /// defaults, both axes span 0 to 1, only the bottom and left rulers show, and the Y main
        /// tick is 0.5.
        /// </summary>
        public void Init(
            decimal ValMinDirX = 0,
            decimal ValMaxDirX = 1,
            decimal ValMinDirY = 0,
            decimal ValMaxDirY = 1,
            decimal MainTickDirX = 1,
            decimal MinorTickDirX = .1M,
            decimal MainTickDirY = .5M,
            decimal MinorTickDirY = .1M,
            bool IsVisibleRulerBottomX = true,
            bool IsVisibleRulerLeftY = true,
            bool IsVisibleRulerTopX = false,
            bool IsVisibleRulerRightY = false
            )
        {
            // Every ruler gets the same band thickness, _rulerWidth, as a float.
            _rulerTopX = new Ruler((float)_rulerWidth);
            _rulerBottomX = new Ruler((float)_rulerWidth);
            _rulerLeftY = new Ruler((float)_rulerWidth);
            _rulerRightY = new Ruler((float)_rulerWidth);

            // The top ruler shares the bottom ruler's direction and the right shares the left's;
            // the pairs differ only in where they are drawn.
            _rulerTopX.Direction = UtilityLibrary.Tipi.DirectionEnum.XDirPosOfViewXY;
            _rulerBottomX.Direction = UtilityLibrary.Tipi.DirectionEnum.XDirPosOfViewXY;
            _rulerLeftY.Direction = UtilityLibrary.Tipi.DirectionEnum.YDirPosOfViewXY;
            _rulerRightY.Direction = UtilityLibrary.Tipi.DirectionEnum.YDirPosOfViewXY;

            // These ranges are a starting point; UpdateRulerProperties can only widen them as data
            // is drawn.
            _rulerTopX.ValMax = ValMaxDirX;
            _rulerBottomX.ValMax = ValMaxDirX;
            _rulerLeftY.ValMax = ValMaxDirY;
            _rulerRightY.ValMax = ValMaxDirY;

            _rulerTopX.ValMin = ValMinDirX;
            _rulerBottomX.ValMin = ValMinDirX;
            _rulerLeftY.ValMin = ValMinDirY;
            _rulerRightY.ValMin = ValMinDirY;

            _rulerTopX.MainTick = MainTickDirX;
            _rulerBottomX.MainTick = MainTickDirX;
            _rulerLeftY.MainTick = MainTickDirY;
            _rulerRightY.MainTick = MainTickDirY;

            _rulerTopX.MinorTick = MinorTickDirX;
            _rulerBottomX.MinorTick = MinorTickDirX;
            _rulerLeftY.MinorTick = MinorTickDirY;
            _rulerRightY.MinorTick = MinorTickDirY;

            // Only visibility differs within a pair, and it decides the plot margins in
            // UpdateProperties.
            _rulerTopX.IsVisible = IsVisibleRulerTopX;
            _rulerBottomX.IsVisible = IsVisibleRulerBottomX;
            _rulerLeftY.IsVisible = IsVisibleRulerLeftY;
            _rulerRightY.IsVisible = IsVisibleRulerRightY;
            // Clears the flag set in the constructor so the next control-level click is handled
            // normally.
            _suspendEvents = false;
        }
        // Fitting

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Redraw calls before the first layout return early while the size is zero, so this is
            // where the first real drawing happens.
            UpdateProperties();
            Redraw();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Widens the ruler ranges to contain the running data bounds and never narrows them. Only
        /// the bottom and left rulers are compared, and each value is copied to its partner, so the
        /// pairs stay equal as Init left them. Example: X range 0 to 1 and data max 7.5 give both X
        /// rulers a ValMax of 7.5, while a data min of 0.2 leaves ValMin at 0.
        /// </summary>
        private void UpdateRulerProperties()
        {
            // Convert.ToDecimal throws OverflowException for NaN, infinity or magnitudes beyond
            // decimal's range.
            decimal iMax = System.Convert.ToDecimal(_maxValX);
            decimal iMin = System.Convert.ToDecimal(_minValX);
            decimal jMax = System.Convert.ToDecimal(_maxValY);
            decimal jMin = System.Convert.ToDecimal(_minValY);
            if(iMax > _rulerBottomX.ValMax)
            {
                _rulerBottomX.ValMax = iMax;
                _rulerTopX.ValMax = iMax;
            }
            if(iMin < _rulerBottomX.ValMin)
            {
                _rulerBottomX.ValMin = iMin;
                _rulerTopX.ValMin = iMin;
            }
            if(jMax > _rulerLeftY.ValMax)
            {
                _rulerLeftY.ValMax = jMax;
                _rulerRightY.ValMax = jMax;
            }
            if(jMin < _rulerLeftY.ValMin)
            {
                _rulerLeftY.ValMin = jMin;
                _rulerRightY.ValMin = jMin;
            }
        }

        /// <summary>
        /// Recomputes size, origin and ruler lengths from ActualWidth, ActualHeight and ruler
        /// visibility; Redraw calls it first so every later conversion and ruler shape uses the
        /// current layout.
        /// </summary>
        private void UpdateProperties()
        {
            _width = ActualWidth;
            _height = ActualHeight;
            // Example: 500 by 300 with the left and bottom rulers visible gives _xo 40 and _yo
            // 260.
            if(_rulerLeftY.IsVisible)
            {
                _xo = _rulerWidth;
            }
            else
            {
                _xo = 0;
            }
            if(_rulerBottomX.IsVisible)
            {
                _yo = _height - _rulerWidth;
            }
            else
            {
                _yo = _height;
            }

            // Bottom
            int visibleRulers = 0;
            // The X rulers span the width minus one band per visible Y ruler: 500 wide with only
            // the left ruler visible gives 460.
            if(_rulerLeftY.IsVisible)
            {
                visibleRulers++;
            }
            if(_rulerRightY.IsVisible)
            {
                visibleRulers++;
            }
            _rulerTopX.SetProperties(System.Convert.ToSingle(_width - _rulerWidth * visibleRulers));
            _rulerBottomX.SetProperties(System.Convert.ToSingle(_width - _rulerWidth * visibleRulers));

            // Left
            visibleRulers = 0;
            // The Y rulers span the height minus one band per visible X ruler: 300 tall with only
            // the bottom ruler visible gives 260.
            if(_rulerBottomX.IsVisible)
            {
                visibleRulers++;
            }
            if(_rulerTopX.IsVisible)
            {
                visibleRulers++;
            }
            _rulerLeftY.SetProperties(System.Convert.ToSingle(_height - _rulerWidth * visibleRulers));
            _rulerRightY.SetProperties(System.Convert.ToSingle(_height - _rulerWidth * visibleRulers));
        }

        // Graphics
        #region DRAW OBJECTS

        #region FUNCTIONS

        public void Deselect()
        {
            // Sets every stored polygon, polyline and line to a black stroke of thickness 1, which
            // replaces the colour and thickness given when it was drawn, drops any tick highlight
            // and redraws.
            foreach(System.Windows.Shapes.Polygon iter in _polygons)
            {
                iter.Stroke = System.Windows.Media.Brushes.Black;
                iter.StrokeThickness = 1;
            }
            foreach(System.Windows.Shapes.Polyline iter in _polyLines)
            {
                iter.Stroke = System.Windows.Media.Brushes.Black;
                iter.StrokeThickness = 1;
            }
            foreach(System.Windows.Shapes.Line iter in _lines)
            {
                iter.Stroke = System.Windows.Media.Brushes.Black;
                iter.StrokeThickness = 1;
            }

            _ticksSelected.Clear();
            Redraw();
        }

        /// <summary>
        /// Overwrites the running bounds and redraws. Scale and origin come from the ruler ranges,
        /// which change only when a later Draw call passes these bounds through
        /// UpdateRulerProperties, and that can only widen them.
        /// </summary>
        public void Axis(double MinValX,double MaxValX,double MinValY,double MaxValY)
        {
            _minValX = MinValX;_maxValX = MaxValX;
            _minValY = MinValY;_maxValY = MaxValY;
            Redraw();
        }

        /// <summary>
        /// Empties the model lists and re-arms _firstValue so the next drawn object reseeds the
        /// bounds; ruler ranges keep the values they were widened to.
        /// </summary>
        public void Clear()
        {
            _firstValue = true;
            _polygons.Clear();
            _polyLines.Clear();
            _lines.Clear();
            _labels.Clear();
            Redraw();
        }

        /// <summary>
        /// Rebuilds the whole canvas from the model lists, so canvas children are disposable copies
        /// and every lasting change must go to the stored shapes.
        /// </summary>
        public void Redraw()
        {
            // Skipped while either dimension is zero, as before the first layout pass.
            if(ActualWidth * ActualHeight == 0)
            {
                return;
            }

            UpdateProperties();

            CanvasForDrawing.Children.Clear();

            // Using the smaller ratio keeps one unit the same number of pixels on both axes, so
            // shapes are not distorted. Example: Length 460 over X range 0 to 10 gives 46, Length
            // 260 over Y range 0 to 2 gives 130, and the scale is 46, leaving spare height. A
            // zero-width range divides to infinity, so the other axis sets the scale.
            _scale = Math.Min(_rulerBottomX.Length/((double)_rulerBottomX.ValMax-(double)_rulerBottomX.ValMin),
                                _rulerLeftY.Length/((double)_rulerLeftY.ValMax-(double)_rulerLeftY.ValMin));

            // The add order sets stacking, since later canvas children draw on top: rulers lowest,
            // then the tick highlight, polygons, lines, polylines and finally labels.
            DrawRulers();
            DrawTicksSelected();
            DrawPolygons();
            DrawLines();
            DrawPolylines();
            DrawLabels();
        }

        #endregion FUNCTIONS

        #region POLYGON

        /// <summary>
        /// Funzione di disegno poligoni
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="myObj">Oggetto di riferimento da utilizzare in caso di eliminazione/cancellazione</param>
        /// <param name="EventOn">abilita la selezione dell'oggetto</param>
        /// <param name="FillColor">colore di riempimento del poligono dal tipo #FFFFFFFF </param>
        /// <param name="ContourColor"></param>
        /// <param name="ContourThickness"></param>
        /// <param name="Opacity"></param>
        public void DrawPolygon(
            double[] X,

            double[] Y,
            object myObj,
            bool EventOn = false,
            string FillColor = "#FF993300",
            string ContourColor = "#FF000000",
            float ContourThickness = 1,
            float Opacity = 1
            )
        {
            // Arrays of different length are ignored without drawing anything.
            if(X.Length != Y.Length)
            {
                return;
            }
            PointCollection points = new PointCollection();
            Point p = new Point();
            // Point is a struct, so each Add stores a copy and reusing p is fine.
            for(int i = 0;i < X.Length;i++)
            {
                p.X = X[i];
                p.Y = Y[i];
                points.Add(p);
            }
            // The caller's colours, or this overload's defaults, are passed on, overriding the
            // defaults of the other overload.
            DrawPolygon(
             points,

             myObj,
                 EventOn,
             FillColor,
             ContourColor,
             ContourThickness,
             Opacity
                 );
        }

        /// <summary>
        /// Funzione di disegno poligono. Esempi di chiamata:
        /// Passaggio di punti tramite crezione della variabile points di tipo:
        /// PointCollection points = new PointCollection(); 
        /// points.Add(new Point(6 , 1));...
        /// 
        /// Passaggio di punti tramite liste di Point senza definire variabile tipo PointCollection:
        /// 
        /// new PointCollection()
        ///                 {
        ///                     new Point(6 , 1),
        ///                     new Point(10 , 1),
        ///                     new Point(6 , 6),                      
        ///                     new Point(8 , 10),
        //                  },   
        /// </summary>
        /// <param name="points"></param>
        /// <param name="myObj">Oggetto di riferimento da utilizzare in caso di eliminazione/cancellazione</param>
        /// <param name="EventOn">abilita la selezione dell'oggetto</param>
        /// <param name="FillColor">colore di riempimento del poligono dal tipo #FFFFFFFF </param>
        /// <param name="ContourColor"></param>
        /// <param name="ContourThickness"></param>
        /// <param name="Opacity"></param>
        public void DrawPolygon(System.Windows.Media.PointCollection points,
            object myObj = null,
            bool EventOn = false,
            string FillColor = "#B8860B",
            string ContourColor = "#000000",
            float ContourThickness = 1,
            float Opacity = 1)
        {
            // The first object after construction or Clear seeds the bounds from its first point;
            // an empty collection makes First throw at this step.
            if(_firstValue)
            {
                _firstValue = false;
                _maxValY = points.First().Y;
                _minValY = points.First().Y;
                _maxValX = points.First().X;
                _minValX = points.First().X;
            }

            // Example: points (6,1), (10,1), (6,6) and (8,10) drawn first give X bounds 6 to 10
            // and Y bounds 1 to 10.
            foreach(System.Windows.Point p in points)
            {
                _maxValY = Math.Max(_maxValY,p.Y);
                _minValY = Math.Min(_minValY,p.Y);
                _maxValX = Math.Max(_maxValX,p.X);
                _minValX = Math.Min(_minValX,p.X);
            }

            // Order matters: bounds, then ruler ranges, then storing the shape, so the Redraw
            // below scales with the widened ranges.
            UpdateRulerProperties();
            AddThisPolygon(points,
                myObj,
                 EventOn,
           FillColor,
           ContourColor,
           ContourThickness,
           Opacity);
            Redraw();
        }

        /// <summary>
        /// Funzione di disegno polilinee METODO X-Y
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="myObj">Oggetto di riferimento da utilizzare in caso di eliminazione/cancellazione</param>
        /// <param name="EventOn">abilita la selezione dell'oggetto</param>
        /// <param name="ContourColor"></param>
        /// <param name="ContourThickness"></param>
        public void DrawPolyline(double[] X,

           double[] Y,
            object myObj = null,
            bool EventOn = false,
            string ContourColor = "#000000",
            float ContourThickness = 1
            )
        {
            // Arrays of different length are ignored without drawing anything.
            if(X.Length != Y.Length)
            {
                return;
            }
            PointCollection points = new PointCollection();
            Point p = new Point();
            // Builds the PointCollection with the same copy-per-Add pattern as the polygon
            // overload.
            for(int i = 0;i < X.Length;i++)
            {
                p.X = X[i];
                p.Y = Y[i];
                points.Add(p);
            }
            DrawPolyline(
             points,

             myObj,
             EventOn,
             ContourColor,
             ContourThickness
             );
        }

        /// <summary>
        /// Funzione di disegno polilinee
        /// </summary>
        /// <param name="points">insieme dei punti da disegnare</param>
        /// <param name="myObj">Oggetto di riferimento da utilizzare in caso di eliminazione/cancellazione</param>
        /// <param name="EventOn">abilita la selezione dell'oggetto</param>
        /// <param name="ContourColor"></param>
        /// <param name="ContourThickness"></param>
        public void DrawPolyline(System.Windows.Media.PointCollection points,
            object myObj = null,
            bool EventOn = false,
            string ContourColor = "#000000",
            float ContourThickness = 1)
        {
            // Same bounds seeding as DrawPolygon, including the throw on an empty collection when
            // this is the first object.
            if(_firstValue)
            {
                _firstValue = false;
                _maxValY = points.First().Y;
                _minValY = points.First().Y;
                _maxValX = points.First().X;
                _minValX = points.First().X;
            }

            foreach(System.Windows.Point p in points)
            {
                _maxValY = Math.Max(_maxValY,p.Y);
                _minValY = Math.Min(_minValY,p.Y);
                _maxValX = Math.Max(_maxValX,p.X);
                _minValX = Math.Min(_minValX,p.X);

            }

            // Ruler ranges are widened before the polyline is stored and redrawn.
            UpdateRulerProperties();
            AddThisPolyline(points,
            myObj,
           EventOn,
           ContourColor,
           ContourThickness);
            Redraw();
        }

        #endregion POLYGON

        #region LINES

        /// <summary>
        /// Disegna la linea tramite punto iniziale e finale
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="myObj">Oggetto di riferimento da utilizzare in caso di eliminazione/cancellazione</param>
        /// <param name="EventOn">abilita la selezione dell'oggetto</param>
        /// <param name="ContourColor"></param>
        /// <param name="ContourThickness"></param>
        public void DrawLine(
            double[] X,

           double[] Y,
        object myObj = null,
        bool EventOn = false,
           string ContourColor = "#000000",
            float ContourThickness = 1
            )
        {
            // Exactly two values per array are required, start then end; any other length is
            // ignored.
            if(X.Length != 2 || Y.Length != 2)
            {
                return;
            }

            DrawLine(X[0],Y[0],X[1],Y[1],
                 myObj,
            EventOn,
           ContourColor,
           ContourThickness);
        }

        /// <summary>
        /// Disegna la linea tramite punto iniziale e finale
        /// </summary>
        /// <param name="X1"></param>
        /// <param name="Y1"></param>
        /// <param name="X2"></param>
        /// <param name="Y2"></param>
        /// <param name="myObj">Oggetto di riferimento da utilizzare in caso di eliminazione/cancellazione</param>
        /// <param name="EventOn">abilita la selezione dell'oggetto</param>
        /// <param name="ContourColor"></param>
        /// <param name="ContourThickness"></param>
        public void DrawLine(double X1,double Y1,double X2,double Y2,
            object myObj = null,
            bool EventOn = false,
            string ContourColor = "#000000",
            float ContourThickness = 1
            )
        {
            // Only the start point seeds the bounds; the end point is folded in by the Max and Min
            // steps below.
            if(_firstValue)
            {
                _firstValue = false;
                _maxValY = Y1;
                _minValY = Y1;
                _maxValX = X1;
                _minValX = X1;
            }

            // Example: a first line from (0,0) to (4,-2) gives X bounds 0 to 4 and Y bounds -2 to
            // 0.
            _maxValY = Math.Max(_maxValY,Y1);
            _maxValY = Math.Max(_maxValY,Y2);
            _minValY = Math.Min(_minValY,Y1);
            _minValY = Math.Min(_minValY,Y2);
            _maxValX = Math.Max(_maxValX,X1);
            _maxValX = Math.Max(_maxValX,X2);
            _minValX = Math.Min(_minValX,X1);
            _minValX = Math.Min(_minValX,X2);
            UpdateRulerProperties();
            AddThisLine(X1,Y1,X2,Y2,
                myObj,
            EventOn,
           ContourColor,
           ContourThickness);
            Redraw();
        }
        #endregion LINES

        #region LABEL

        /// <summary>
        /// Only the anchor point counts toward the bounds, so a label that extends past it does not
        /// widen the rulers.
        /// </summary>
        public void DrawLabel(double X1,double Y1,
            System.Windows.FontWeight fontWeight,
            double fontSize = 10,
            object myObject = null,
            bool EventOn = false)
        {
            if(_firstValue)
            {
                _firstValue = false;
                _maxValY = Y1;
                _minValY = Y1;
                _maxValX = X1;
                _minValX = X1;
            }

            _maxValY = Math.Max(_maxValY,Y1);
            _minValY = Math.Min(_minValY,Y1);
            _maxValX = Math.Max(_maxValX,X1);
            _minValX = Math.Min(_minValX,X1);
            UpdateRulerProperties();
            // AddThisLabel keeps the logical anchor in the label's Margin until DrawThisLabel
            // converts it.
            AddThisLabel(X1,Y1,
                           fontWeight,
                                   fontSize,
                myObject, EventOn);
            Redraw();
        }
        #endregion LABEL

        #endregion DRAW OBJECTS

        #region DRAW RULERS

        #region STANDARD

        /// <summary>
        /// Bottom, top, left, right; a band drawn later sits over any overlap with an earlier one.
        /// </summary>
        private void DrawRulers()
        {
            DrawRulerBottomX();
            DrawRulerTopX();
            DrawRulerLeftY();
            DrawRulerRightY();
        }

        /// <summary>
        /// Draws the bottom band as a grey rectangle from _yo down to the control's bottom edge,
        /// between the left and right bands when they show, then draws its ticks.
        /// </summary>
        private void DrawRulerBottomX()
        {
            if(_rulerBottomX.IsVisible == false)
            {
                return;
            }

            // Rettangolo esterno
            System.Windows.Media.PointCollection points = new System.Windows.Media.PointCollection();
            System.Windows.Point p; double X = 0; double Y = 0;
            // Example: 500 by 300 with the left ruler visible and the right hidden gives corners
            // (40,300), (500,300), (500,260) and (40,260).
            if(_rulerLeftY.IsVisible)
            {
                X = _xo;
            }
            else
            {
                X = 0;
            }
            Y = _height;
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            if(_rulerRightY.IsVisible)
            {
                X = _width - _rulerRightY.Width;
            }
            else
            {
                X = _width;
            }
            Y = _height;
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            if(_rulerRightY.IsVisible)
            {
                X = _width - _rulerRightY.Width;
            }
            else
            {
                X = _width;
            }
            Y = _yo;
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            if(_rulerLeftY.IsVisible)
            {
                X = _xo;
            }
            else
            {
                X = 0;
            }
            Y = _yo;
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            System.Windows.Shapes.Polygon poly = new System.Windows.Shapes.Polygon();
            poly.Points = points;
            poly.Stroke = System.Windows.Media.Brushes.Black;
            poly.StrokeThickness = 1;
            poly.Fill = System.Windows.Media.Brushes.LightGray;
            // Uses the control's own Opacity property.
            poly.Opacity = Opacity;
            // A Tag of true marks ruler frames, which carry no TagInGraphicControl and no click
            // handler.
            poly.Tag = true;
            CanvasForDrawing.Children.Add(poly);
            points = null;
            poly = null;

            // Tacche
            if(_rulerBottomX.MainTickOn)
            {
                // Each LineReference holds the tick ends in logical units; DrawThisTick converts
                // them and pins them onto this band.
                foreach(Objects.LineReference iterLine in _rulerBottomX.MainTicks.Values)
                {
                    DrawThisTick(iterLine,/*IsMain=*/ true,_rulerBottomX);
                }
            }
            if(_rulerBottomX.MinorTickOn)
            {
                foreach(Objects.LineReference iterLine in _rulerBottomX.MinorTicks.Values)
                {
                    DrawThisTick(iterLine,/*IsMain=*/ false,_rulerBottomX);
                }
            }
        }

        /// <summary>
        /// Same as the bottom band, except it runs from y 0 down to _rulerWidth.
        /// </summary>
        private void DrawRulerTopX()
        {
            if(_rulerTopX.IsVisible == false)
            {
                return;
            }

            // Rettangolo esterno
            System.Windows.Media.PointCollection points = new System.Windows.Media.PointCollection();
            System.Windows.Point p; double X = 0; double Y = 0;
            if(_rulerLeftY.IsVisible)
            {
                X = _xo;
            }
            else
            {
                X = 0;
            }
            // The inner edge of the top band sits at _rulerWidth, where DrawThisTick also starts
            // top ticks.
            Y = _rulerWidth;
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            if(_rulerRightY.IsVisible)
            {
                X = _width - _rulerRightY.Width;
            }
            else
            {
                X = _width;
            }
            Y = _rulerWidth;
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            if(_rulerRightY.IsVisible)
            {
                X = _width - _rulerRightY.Width;
            }
            else
            {
                X = _width;
            }
            Y = 0;
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            if(_rulerLeftY.IsVisible)
            {
                X = _xo;
            }
            else
            {
                X = 0;
            }
            Y = 0;
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            System.Windows.Shapes.Polygon poly = new System.Windows.Shapes.Polygon();
            poly.Points = points;
            poly.Stroke = System.Windows.Media.Brushes.Black;
            poly.StrokeThickness = 1;
            poly.Fill = System.Windows.Media.Brushes.LightGray;
            poly.Opacity = Opacity;
            poly.Tag = true;
            CanvasForDrawing.Children.Add(poly);
            points = null;
            poly = null;

            // Tacche
            if(_rulerTopX.MainTickOn)
            {
                foreach(Objects.LineReference iterLine in _rulerTopX.MainTicks.Values)
                {
                    DrawThisTick(iterLine,/*IsMain=*/ true,_rulerTopX);
                }
            }
            if(_rulerTopX.MinorTickOn)
            {
                foreach(Objects.LineReference iterLine in _rulerTopX.MinorTicks.Values)
                {
                    DrawThisTick(iterLine,/*IsMain=*/ false,_rulerTopX);
                }
            }
        }

        /// <summary>
        /// Draws the left band from x 0 to _xo, between the top and bottom bands when they show,
        /// then its ticks.
        /// </summary>
        private void DrawRulerLeftY()
        {
            if(_rulerLeftY.IsVisible == false)
            {
                return;
            }

            // Rettangolo esterno
            System.Windows.Media.PointCollection points = new System.Windows.Media.PointCollection();
            System.Windows.Point p; double X = 0; double Y = 0;
            points = new System.Windows.Media.PointCollection();
            X = 0;
            if(_rulerBottomX.IsVisible)
            {
                Y = _yo;
            }
            else
            {
                Y = _height;
            }
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            X = _xo;
            if(_rulerBottomX.IsVisible)
            {
                Y = _yo;
            }
            else
            {
                Y = _height;
            }
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            X = _xo;
            if(_rulerTopX.IsVisible)
            {
                // When the top ruler shows, the band starts below it at the top ruler's Width.
                Y = _rulerTopX.Width;
            }
            else
            {
                Y = 0;
            }
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            X = 0;
            if(_rulerTopX.IsVisible)
            {
                Y = _rulerTopX.Width;
            }
            else
            {
                Y = 0;
            }
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            System.Windows.Shapes.Polygon poly = new System.Windows.Shapes.Polygon();
            poly.Points = points;
            poly.Stroke = System.Windows.Media.Brushes.Black;
            poly.StrokeThickness = 1;
            poly.Fill = System.Windows.Media.Brushes.LightGray;
            poly.Opacity = Opacity;
            poly.Tag = true;
            CanvasForDrawing.Children.Add(poly);
            points = null;
            poly = null;

            // Tacche
            if(_rulerLeftY.MainTickOn)
            {
                foreach(Objects.LineReference iterLine in _rulerLeftY.MainTicks.Values)
                {
                    DrawThisTick(iterLine,/*IsMain=*/ true,_rulerLeftY);
                }
            }
            if(_rulerLeftY.MinorTickOn)
            {
                foreach(Objects.LineReference iterLine in _rulerLeftY.MinorTicks.Values)
                {
                    DrawThisTick(iterLine,/*IsMain=*/ false,_rulerLeftY);
                }
            }
        }

        /// <summary>
        /// Draws the right band from the width minus _rulerWidth to the right edge, between the top
        /// and bottom bands, then its ticks.
        /// </summary>
        private void DrawRulerRightY()
        {
            if(_rulerRightY.IsVisible == false)
            {
                return;
            }

            // Rettangolo esterno
            System.Windows.Media.PointCollection points = new System.Windows.Media.PointCollection();
            System.Windows.Point p; double X = 0; double Y = 0;
            points = new System.Windows.Media.PointCollection();
            // Example: a width of 500 puts the band between x 460 and x 500.
            X = _width - _rulerWidth;
            if(_rulerBottomX.IsVisible)
            {
                Y = _yo;
            }
            else
            {
                Y = _height;
            }
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            X = _width;
            if(_rulerBottomX.IsVisible)
            {
                Y = _yo;
            }
            else
            {
                Y = _height;
            }
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            X = _width;
            if(_rulerTopX.IsVisible)
            {
                Y = _rulerTopX.Width;
            }
            else
            {
                Y = 0;
            }
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            X = _width - _rulerWidth;
            if(_rulerTopX.IsVisible)
            {
                Y = _rulerTopX.Width;
            }
            else
            {
                Y = 0;
            }
            p = new System.Windows.Point(X,Y);
            points.Add(p);

            System.Windows.Shapes.Polygon poly = new System.Windows.Shapes.Polygon();
            poly.Points = points;
            poly.Stroke = System.Windows.Media.Brushes.Black;
            poly.StrokeThickness = 1;
            poly.Fill = System.Windows.Media.Brushes.LightGray;
            poly.Opacity = Opacity;
            poly.Tag = true;
            CanvasForDrawing.Children.Add(poly);
            points = null;
            poly = null;

            // Tacche
            if(_rulerRightY.MainTickOn)
            {
                foreach(Objects.LineReference iterLine in _rulerRightY.MainTicks.Values)
                {
                    DrawThisTick(iterLine,/*IsMain=*/ true,_rulerRightY);
                }
            }
            if(_rulerRightY.MinorTickOn)
            {
                foreach(Objects.LineReference iterLine in _rulerRightY.MinorTicks.Values)
                {
                    DrawThisTick(iterLine,/*IsMain=*/ false,_rulerRightY);
                }
            }
        }

        #endregion STANDARD

        #region TICK

        /// <summary>
        /// Builds one tick line: it converts both logical ends to pixels, pins the first end to the
        /// band's inner edge, and offsets the second end by the raw Point2 component across the
        /// band, so tick length is in pixels, not logical units. The rounded logical position goes
        /// into Tag for the click handler and the number label.
        /// </summary>
        private void DrawThisTick(Objects.LineReference l,bool IsMain,Ruler ruler)
        {
            System.Windows.Shapes.Line tick = new System.Windows.Shapes.Line();
            tick.Stroke = System.Windows.Media.Brushes.Black;
            // Main ticks are drawn twice as thick as minor ticks.
            if(IsMain)
            {
                tick.StrokeThickness = 2;
            }
            else
            {
                tick.StrokeThickness = 1;
            }
            // Uses the Vector3 overload, which keeps X and Y and drops Z.
            Point p1 = ConvertToControlCoord(l.Point1);
            Point p2 = ConvertToControlCoord(l.Point2);
            if(ruler == _rulerBottomX)
            {
                // Example: _yo 260 and Point2.Y 10 give a tick from y 260 to 270; Point1.X 2.5
                // with _xo 40, scale 46 and min 0 puts it at x 155, with Tag 2.5.
                p1.Y = _yo;
                p2.Y = p1.Y + l.Point2.Y;
                tick.Tag = Math.Round(l.Point1.X,2);
            }
            else if(ruler == _rulerTopX)
            {
                // Top ticks start on the band's inner edge at _rulerWidth and run Point2.Y pixels
                // upward when that value is positive.
                p1.Y = _rulerWidth;
                p2.Y = p1.Y - l.Point2.Y;
                tick.Tag = Math.Round(l.Point1.X,2);
            }
            else if(ruler == _rulerLeftY)
            {
                // Left ticks start at _xo and end Point2.X pixels to its right when that value is
                // positive.
                p1.X = _xo;
                p2.X = p1.X + l.Point2.X;
                tick.Tag = Math.Round(l.Point1.Y,2);
            }
            else if(ruler == _rulerRightY)
            {
                // Right ticks start on the right band's inner edge and end Point2.X pixels to its
                // left when that value is positive.
                p1.X = _width - _rulerWidth;
                p2.X = p1.X - l.Point2.X;
                tick.Tag = Math.Round(l.Point1.Y,2);
            }
            // Every tick gets click handlers, whatever the EventOn setting of the drawn shapes.
            tick.MouseLeftButtonDown += new MouseButtonEventHandler(tick_MouseLeftButtonDown);
            tick.MouseEnter += new MouseEventHandler(tick_MouseEnter);
            tick.MouseLeave += new MouseEventHandler(tick_MouseLeave);
            tick.X1 = p1.X;
            tick.Y1 = p1.Y;
            tick.X2 = p2.X;
            tick.Y2 = p2.Y;
            CanvasForDrawing.Children.Add(tick);

            // Only main ticks get a number, and only when the ruler enables it; the text is the
            // same rounded value as Tag.
            if(ruler.MainTickNumberOn & IsMain)
            {
                System.Windows.Controls.Label lbl = new System.Windows.Controls.Label();
                lbl.Content = tick.Tag.ToString();
                if(ruler == _rulerBottomX ||
                    ruler == _rulerTopX)
                {
                    // X-ruler numbers sit at the tick's outer end, 10 pixels above it.
                    lbl.Margin = new Thickness(p2.X,p2.Y - 10,0,p2.Y);
                }
                else if(ruler == _rulerLeftY ||
                    ruler == _rulerRightY)
                {
                    // Y-ruler numbers sit 10 pixels left of the tick's outer end.
                    lbl.Margin = new Thickness(p2.X - 10,p2.Y,0,p2.Y + 10);
                }
                CanvasForDrawing.Children.Add(lbl);
                lbl = null;
            }
        }

        /// <summary>
        /// Adds the stored highlight lines as they are, since they already hold pixel coordinates.
        /// </summary>
        private void DrawTicksSelected()
        {
            foreach(System.Windows.Shapes.Line iterLine in _ticksSelected)
            {
                CanvasForDrawing.Children.Add(iterLine);
            }
        }

        #endregion TICK

        #endregion DRAW RULERS

        #region POLYGONS

        /// <summary>
        /// Creates a model polygon in logical coordinates and only stores it; the tag carries
        /// EventOn and the caller's Obj, which selection uses to highlight shapes together.
        /// </summary>
        private void AddThisPolygon(
            System.Windows.Media.PointCollection points,
            object myObject = null,
            bool EventOn = false,
            string FillColor = "#A9A9A9",
            string ContourColor = "#000000",
            float ContourThickness = 1,
            float Opacity = 1
            )
        {
            TagInGraphicControl tagForControl = new TagInGraphicControl();
            tagForControl.EventOn = EventOn;
            tagForControl.Obj = myObject;

            System.Windows.Shapes.Polygon poly = new System.Windows.Shapes.Polygon();
            // The contour and fill strings are turned into brushes by UtilityLibrary's converter,
            // using the format the DrawPolygon documentation describes.
            poly.Stroke = UtilityLibrary.CustomConverter.GetSystemWindowsMediaBrushFromHtmlString(ContourColor);
            poly.StrokeThickness = ContourThickness;
            poly.Fill = UtilityLibrary.CustomConverter.GetSystemWindowsMediaBrushFromHtmlString(FillColor);
            poly.Opacity = Opacity;
            poly.Tag = tagForControl;
            poly.Points = points;
            _polygons.Add(poly);
            poly = null;
        }

        /// <summary>
        /// Copies a model polygon onto the canvas in pixel coordinates. The copy shares the model's
        /// tag, and the tag's GraphicObj is pointed at the model, so ObjectSelected can restyle the
        /// stored polygon from a click on the copy.
        /// </summary>
        private void DrawThisPolygon(System.Windows.Shapes.Polygon p)
        {
            System.Windows.Shapes.Polygon poly = new System.Windows.Shapes.Polygon();
            poly.Stroke = p.Stroke;
            poly.StrokeThickness = p.StrokeThickness;
            poly.Fill = p.Fill;
            // Opacity comes from the control's own Opacity property.
            poly.Opacity = Opacity;
            TagInGraphicControl t = (TagInGraphicControl)p.Tag;
            t.GraphicObj = p;
            // Only shapes drawn with EventOn get a click handler; a click on any other shape is
            // not treated as a selection.
            if(t.EventOn)
            {
                poly.MouseLeftButtonDown += new MouseButtonEventHandler(Polygon_MouseLeftButtonDown);
            }
            poly.Tag = t;
            PointCollection points = new PointCollection();
            Point coordConverted; // conversione da coordinate logiche a coordinate di posizionamento style x,y
            foreach(Point iter in p.Points)
            {
                coordConverted = ConvertToControlCoord(iter);
                points.Add(coordConverted);
            }
            poly.Points = points;
            CanvasForDrawing.Children.Add(poly);
            points = null;
            poly = null;
            t = null;
        }

        /// <summary>
        /// Sets the flag first so the control-level handler does not undo the selection for the
        /// same click.
        /// </summary>
        private void Polygon_MouseLeftButtonDown(object sender,MouseButtonEventArgs e)
        {
            _suspendEvents = true;
            ObjectSelected(sender,e);
        }

        /// <summary>
        /// Draws the polygons in the order they were added, so later ones cover earlier ones.
        /// </summary>
        private void DrawPolygons()
        {
            foreach(System.Windows.Shapes.Polygon iterPoly in _polygons)
            {
                DrawThisPolygon(iterPoly);
            }
        }

        #endregion POLYGONS

        #region LABELS

        /// <summary>
        /// Creates a model label whose logical anchor is kept in Margin.Left and Margin.Top, with
        /// the right and bottom margins at 0, and only stores it.
        /// </summary>
        private void AddThisLabel(
            double X1,double Y1,
            System.Windows.FontWeight fontWeight,
            double fontSize = 10,
            object myObject = null,
            bool EventOn = false)
        {
            TagInGraphicControl tagForControl = new TagInGraphicControl();
            tagForControl.EventOn = EventOn;
            tagForControl.Obj = myObject;
            System.Windows.Controls.Label lbl = new System.Windows.Controls.Label();
            lbl.FontWeight = fontWeight;
            lbl.FontStyle = FontStyles.Normal;
            lbl.FontSize = fontSize;
            lbl.Tag = tagForControl;
            lbl.Margin = new Thickness(X1,Y1,0,0);
            lbl.HorizontalAlignment = HorizontalAlignment.Left;
            _labels.Add(lbl);
            lbl = null;
            tagForControl = null;
        }

        /// <summary>
        /// Copies a model label's font settings onto a new canvas label, links the shared tag back
        /// to the model, and places it at the converted anchor.
        /// </summary>
        private void DrawThisLabel(System.Windows.Controls.Label l)
        {
            System.Windows.Controls.Label lbl = new System.Windows.Controls.Label();
            lbl.FontWeight = l.FontWeight;
            lbl.FontStyle = l.FontStyle;
            lbl.FontSize = l.FontSize;
            TagInGraphicControl t = (TagInGraphicControl)l.Tag;
            t.GraphicObj = l;
            lbl.Tag = t;
            if(t.EventOn)
            {
                lbl.MouseLeftButtonDown += new MouseButtonEventHandler(label_MouseLeftButtonDown);
            }
            // conversione da coordinate logiche a coordinate di posizionamento style x,y
            Point coordConverted = ConvertToControlCoord(l.Margin.Left,l.Margin.Top);
            // The converted point becomes the label's left and top margin; example: logical (2,1)
            // with _xo 40, _yo 260, scale 40 and min 0 gives a margin of (120,220).
            lbl.Margin = new Thickness(coordConverted.X,coordConverted.Y,0,0);
            lbl.HorizontalAlignment = l.HorizontalAlignment;
            CanvasForDrawing.Children.Add(lbl);
            lbl = null;

        }

        /// <summary>
        /// Sets the flag first so the control-level handler does not undo the selection for the
        /// same click.
        /// </summary>
        private void label_MouseLeftButtonDown(object sender,MouseButtonEventArgs e)
        {
            _suspendEvents = true;
            ObjectSelected(sender,e);
        }

        private void DrawLabels()
        {
            foreach(System.Windows.Controls.Label iterLbl in _labels)
            {
                DrawThisLabel(iterLbl);
            }
        }
        #endregion LABELS

        #region LINES

        /// <summary>
        /// Creates a model line whose endpoints stay in logical units and only stores it, with the
        /// tag carrying EventOn and the caller's Obj.
        /// </summary>
        private void AddThisLine(double X1,double Y1,double X2,double Y2,
            object myObject = null,
            bool EventOn = false,
            string ContourColor = "#000000",
            float ContourThickness = 1
            )
        {
            TagInGraphicControl tagForControl = new TagInGraphicControl();
            tagForControl.EventOn = EventOn;
            tagForControl.Obj = myObject;

            System.Windows.Shapes.Line l = new System.Windows.Shapes.Line();

            l.Stroke = UtilityLibrary.CustomConverter.GetSystemWindowsMediaBrushFromHtmlString(ContourColor);
            l.StrokeThickness = ContourThickness;
            l.Tag = tagForControl;
            l.X1 = X1;
            l.Y1 = Y1;
            l.X2 = X2;
            l.Y2 = Y2;
            _lines.Add(l);
            l = null;
            tagForControl = null;
        }

        /// <summary>
        /// Copies a model line onto the canvas with both ends converted to pixels; the shared tag's
        /// GraphicObj is pointed at the model line so selection restyles the stored line.
        /// </summary>
        private void DrawThisLine(System.Windows.Shapes.Line l)
        {
            System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
            line.Stroke = l.Stroke;
            line.StrokeThickness = l.StrokeThickness;
            Point p1 = ConvertToControlCoord(l.X1,l.Y1);	// conversione da coordinate logiche a coordinate di posizionamento style x,y
            Point p2 = ConvertToControlCoord(l.X2,l.Y2);	// conversione da coordinate logiche a coordinate di posizionamento style x,y
            TagInGraphicControl t = (TagInGraphicControl)l.Tag;
            t.GraphicObj = l;
            line.Tag = t;
            if(t.EventOn)
            {
                line.MouseLeftButtonDown += new MouseButtonEventHandler(line_MouseLeftButtonDown);
            }
            line.X1 = p1.X;
            line.Y1 = p1.Y;
            line.X2 = p2.X;
            line.Y2 = p2.Y;
            CanvasForDrawing.Children.Add(line);
            line = null;
        }
        /// <summary>
        /// Sets the flag first so the control-level handler does not undo the selection for the
        /// same click.
        /// </summary>
        private void line_MouseLeftButtonDown(object sender,MouseButtonEventArgs e)
        {
            _suspendEvents = true;
            ObjectSelected(sender,e);
        }

        private void DrawLines()
        {
            foreach(System.Windows.Shapes.Line iterLine in _lines)
            {
                DrawThisLine(iterLine);
            }
        }

        #endregion LINES

        #region POLYLINE

        /// <summary>
        /// Polylines are drawn after lines, so they cover lines where the two overlap.
        /// </summary>
        private void DrawPolylines()
        {
            foreach(System.Windows.Shapes.Polyline iterPolyline in _polyLines)
            {
                DrawThisPolyline(iterPolyline);
            }
        }

        /// <summary>
        /// Creates a model polyline with logical points and stores it, with the tag carrying
        /// EventOn and the caller's Obj.
        /// </summary>
        private void AddThisPolyline(
            System.Windows.Media.PointCollection points,
            object myObject = null,
            bool EventOn = false,
            string ContourColor = "#000000",
            float ContourThickness = 1)
        {
            TagInGraphicControl tagForControl = new TagInGraphicControl();
            tagForControl.EventOn = EventOn;
            tagForControl.Obj = myObject;
            System.Windows.Shapes.Polyline p = new System.Windows.Shapes.Polyline();
            p.Stroke = UtilityLibrary.CustomConverter.GetSystemWindowsMediaBrushFromHtmlString(ContourColor);
            p.StrokeThickness = ContourThickness;
            p.Tag = tagForControl;
            p.Points = points;
            _polyLines.Add(p);
        }

        /// <summary>
        /// Copies a model polyline onto the canvas with every point converted to pixels, linking
        /// the shared tag back to the model as the other shape types do.
        /// </summary>
        private void DrawThisPolyline(System.Windows.Shapes.Polyline p)
        {
            System.Windows.Shapes.Polyline poly = new System.Windows.Shapes.Polyline();
            poly.Stroke = p.Stroke;
            poly.StrokeThickness = p.StrokeThickness;
            TagInGraphicControl t = (TagInGraphicControl)p.Tag;
            t.GraphicObj = p;
            poly.Tag = t;
            if(t.EventOn)
            {
                poly.MouseLeftButtonDown += new MouseButtonEventHandler(polyline_MouseLeftButtonDown);
            }
            PointCollection points = new PointCollection();
            Point coordConverted; // conversione da coordinate logiche a coordinate di posizionamento style x,y
            foreach(Point iter in p.Points)
            {
                coordConverted = ConvertToControlCoord(iter);
                points.Add(coordConverted);
            }
            poly.Points = points;
            CanvasForDrawing.Children.Add(poly);
            points = null;
            poly = null;
            t = null;
        }

        /// <summary>
        /// Sets the flag first so the control-level handler does not undo the selection for the
        /// same click.
        /// </summary>
        private void polyline_MouseLeftButtonDown(object sender,MouseButtonEventArgs e)
        {
            _suspendEvents = true;
            ObjectSelected(sender,e);
        }
        #endregion POLYLINE

        #region POINTS
        // funzione che converte da coordinate logiche a coordinate di posizionamento style x,y
        private Point ConvertToControlCoord(Point p)
        {
            // Shifts by the ruler minimum, scales, and adds the origin; Y is subtracted because
            // canvas Y grows downward. Example: _xo 40, _yo 260, scale 40 and minimums 0 map
            // logical (2,1) to pixel (120,220).
            return new Point()
            {
                X = _xo + _scale * (p.X - (double)_rulerBottomX.ValMin),
                Y = _yo - _scale * (p.Y - (double)_rulerLeftY.ValMin)
            };
        }
        // funzione che converte da coordinate style x,y a coordinate logiche 
        private Point ConvertToReferenceSystemCoord(Point p)
        {
            // Inverse of ConvertToControlCoord with the same layout values: pixel (120,220) gives
            // 0 + 80/40 = 2 and 0 - (220-260)/40 = 1, which is logical (2,1).
            return new Point()
            {
                X = (double)_rulerBottomX.ValMin + (p.X - _xo) / _scale,
                Y = (double)_rulerLeftY.ValMin - (p.Y - _yo) / _scale
            };
        }

        private Point ConvertToControlCoord(Microsoft.Xna.Framework.Vector3 p)
        {
            // The float X and Y of the Vector3 are widened to double, and Z is dropped.
            Point ret = new Point(p.X,p.Y);
            return ConvertToControlCoord(ret);
        }

        private Point ConvertToControlCoord(double X,double Y)
        {
            // Convenience overload for callers holding separate coordinates.
            Point p = new Point(X,Y);
            return ConvertToControlCoord(p);
        }
        #endregion POINTS
    }
}
