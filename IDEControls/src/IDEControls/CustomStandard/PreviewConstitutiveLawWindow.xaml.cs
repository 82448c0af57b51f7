/*
 * Plots a five-point piecewise-linear curve from stored strength, stiffness and energy parameters,
 * using a length read from UnitsControlLength. The caller creates the window with labels,
 * dimensions and color, then supplies the parameters through
 * SetMasonryMaterialPropertiesElastoPlasticFracturalEnergyFixed. On Loaded the graph control is
 * configured and Redraw builds the curve, and each length change redraws it. A flag blocks size
 * handling until loading is done.
 */
namespace IDEcontrols.CustomStandard
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using ResourcesManager;
    using LanguageManager;
    using ModelLibrary;
    using EventLoggerAndDebug;
    using UtilityLibrary;
    using Tipi = UtilityLibrary.Tipi;


    public partial class PreviewConstitutiveLawWindow : Window
    {
        double    _fyt;
        double    _fyc;
        double    _E  ;
        double    _Gc ;
        double    _Gt ;

        /// <summary>
        /// Stays true from the constructor until Window_Loaded finishes, so SizeChanged does
        /// nothing before the graph control is set up.
        /// </summary>
        bool _suspendEvents;

        string _xlabel;
        string _ylabel;

        Tipi.DimensionalFigureEnum _dimX;
        Tipi.DimensionalFigureEnum _dimY;

        System.Drawing.Color _color;

        double[] _Xval;
        double[] _Yval;

        public PreviewConstitutiveLawWindow(string title, string xLabel, string yLabel, Tipi.DimensionalFigureEnum DimX, Tipi.DimensionalFigureEnum DimY, System.Drawing.Color color)
        {
            _suspendEvents = true;
            InitializeComponent();
            this.Icon = ResourcesManager.ImageHelper.Icon;

            this.Title    = title ;
            _xlabel       = xLabel;
            _ylabel       = yLabel;
            _dimX         = DimX;
            _dimY         = DimY;
            _color         = color;

            this.Loaded += Window_Loaded;
        }

        #region Life
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The graph control's own Loaded logic must run before Set and AddCurve are called on
            // it.
            GrapichsUserControl1.UserControl_Loaded(sender, e);
            this.Init();
            _suspendEvents = false;
        }

        public void Init()
        {

            GrapichsUserControl1.Set(this.Title,
                                     _xlabel,
                                     _ylabel,
                                     this.Title,
                                     _dimX,
                                     _dimY,
                                     false,
                                     true,
                                     false,
                                     true,
                                     true,
                                     ZedGraph.AxisType.Linear,
                                     ZedGraph.AxisType.Linear,
                                     false,
                                     false,
                                     false);
          
            this.Redraw();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_suspendEvents) return;
            SetSize();
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GrapichsUserControl1.Clear();
        }

        void SetSize()
        {
            GrapichsUserControl1.SetSize(0, 0);
        }

        #endregion

        /// <summary>
        /// Must be called before the window loads, because Redraw divides by fyc, fyt and E.
        /// Setting the length stores it in the control that Redraw reads.
        /// </summary>
        internal void SetMasonryMaterialPropertiesElastoPlasticFracturalEnergyFixed(double fyt, 
                                                                                    double fyc, 
                                                                                    double E, 
                                                                                    double Gt, 
                                                                                    double Gc,
                                                                                    double L)
        {
            _fyt = fyt; 
            _fyc = fyc;
            _E   = E  ;  
            _Gc  = Gc ; 
            _Gt  = Gt ;
            
            this.UnitsControlLength.Value = (float)L;
            
        }

        #region EventHandler
        private void UnitsControlLength_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            Redraw();
        }

        #endregion



        #region Private_Method
        /// <summary>
        /// Builds the curve from left to right. It starts at the compression end −2Gc/fyc, goes to
        /// the compression peak −fyc at −fyc·L/E, then to the origin, then to the tension peak fyt
        /// at fyt·L/E, and ends at 2Gt/fyt. Each softening end lies at 2G/f, so a triangle from the
        /// origin with height f encloses area G. Example: fyt=0.1, E=100, L=10 and Gt=0.05 give a
        /// peak at x=0.01 and an end at x=1.
        /// </summary>
        void Redraw()
        {
            var L = this.UnitsControlLength.Value;
           
            _Xval = new double[]{ -2 *_Gc/_fyc,
                                  -_fyc*L/_E,
                                  0,
                                  _fyt*L/ _E,
                                  2 * _Gt/ _fyt
            };
            _Yval = new double[] { 0,
                                  -_fyc,
                                  0,
                                  _fyt,
                                 0
            };
            // Clearing first replaces the old curve instead of stacking a new one on top.
            GrapichsUserControl1.Clear();
            GrapichsUserControl1.AddCurve(_Xval, _Yval, _color, "", ZedGraph.SymbolType.None, null, true, 2f, 7f, false, false, 1, System.Drawing.Drawing2D.DashStyle.Solid);
            
            this.SetSize();

        }
        #endregion
 
        private void GrapichsUserControl1_MouseClickOnPoint(object sender, GraphichsUserControl.MouseClickOnPointEventArgs e)
        {
            // The displacement and stress units in the tooltip are fixed text and do not follow
            // _dimX or _dimY.
            GrapichsUserControl1.ToolTipInMouseClick = "{Displ.=" + e.MousePosition.X + " cm; Stress=" + e.MousePosition.Y + " kN/cmq}";
        }
    }
}
