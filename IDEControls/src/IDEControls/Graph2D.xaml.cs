using System;
using System.Windows;
using System.Windows.Controls;
using CommonIDEControls.CustomStandard;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for Graph2D.xaml
    /// </summary>
    public partial class Graph2D : Window
    {

        InteractiveGraphicControl controllo;
        #region INIZIALIZZAZIONE -----------------------------------------------------------------------------------
        /// <summary>
        /// inizializza la finestra
        /// </summary>
        public Graph2D()
        {
            InitializeComponent();
            init();
        }

        /// <summary>
        /// Set while the window is built so SizeChanged, which can fire before Loaded, does not
        /// call Redraw before the window has loaded.
        /// </summary>
        private bool _suspendEvents;
        /// <summary>
        /// metodo invocato dal costruttore: effettua tutti i settaggi dei parametri di comportamento della finestra ed effettua il settaggio iniziale della finestra
        /// </summary>
        private void init()
        {
            this.Icon = ResourcesManager.ImageHelper.Icon;

            _suspendEvents = true;
            // The graphic control is created here, so lines drawn before the window has loaded are
            // kept and drawn once it has a size.
            controllo = new CommonIDEControls.CustomStandard.InteractiveGraphicControl();
            controllo.SelectedNothing += new InteractiveGraphicControl.SelectedNothingEventHandler(controllo_SelectedNothing);
            controllo.SelectedTick += new InteractiveGraphicControl.SelectedTickEventHandler(controllo_SelectedTick);
            controllo.SelectedObject += new InteractiveGraphicControl.SelectedObjectEventHandler(controllo_SelectedObject);
            controllo.MouseMoveControl += new InteractiveGraphicControl.MouseMoveControlEventHandler(controllo_MouseMoveControl);
            // Sets up the graph with ranges 0 to 1 on both axes and the shown tick spacing and
            // flags; this must happen before Redraw and before any line is drawn.
            controllo.Init(0, 1, 0, 1, 1, 0.1m, 0.5m, 0.1m, true, true, false, false);
            this.dock.Children.Add(controllo);
        }
        #endregion
        /// <summary>
        /// metodo invocato al caricamento della finestra: disegna il controllo grafico, che ora ha una dimensione
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            controllo.Redraw();

            // Size changes are handled only from here on, once the window has loaded.
            _suspendEvents = false;
        }

        void controllo_MouseMoveControl(Point sender, EventArgs e)
        {

        }

        void controllo_SelectedObject(object sender, EventArgs e)
        {

        }

        void controllo_SelectedTick(object sender, EventArgs e)
        {

        }

        void controllo_SelectedNothing(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// disegna una linea sul controllo grafico
        /// </summary>
        public void DrawLine(double[] X, double[] Y, float thickness)
        {
            // Every line is drawn in black with no extra labels; only the points and thickness
            // vary.
            controllo.DrawLine(X, Y, null, false, "#000000", thickness);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_suspendEvents)
                return;
            controllo.Redraw();
        }
    }


}
