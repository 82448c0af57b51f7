/*
 * Previews a constitutive law: strain histories come from strainControl, and a stress–strain curve
 * is drawn on Graphic1. UpdateTable pushes the strain range and loop settings into strainControl.
 * That control's run notification is relayed outward through RunEvent. GetStrain reads the
 * generated strains back, and UpdateGraphStressStrain redraws the curve from whatever strain and
 * stress arrays it is given.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;
using UtilityLibrary.Matematics;
using System.Drawing;
using static UtilityLibrary.Units.UnitsManagement;
using IDEcontrols.CustomStandard;
using System.Windows.Forms.PropertyGridInternal;

namespace IDEcontrols.ConstitutiveLaw
{
    public partial class PreviewConstitutiveLaw : UserControl
    {

        public event RunEventHandler RunEvent;
        public delegate void RunEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raises RunEvent with empty args; nothing happens when no handler is attached.
        /// </summary>
        protected virtual void onRun()
        {
            //Raises the event
            if (RunEvent != null)
            {
                RunEvent(this, EventArgs.Empty);
            }
        }
        public PreviewConstitutiveLaw()
        {
            this.InitializeComponent();
        }


        public void UpdateTable(float InitialStrain, float FinalStrain, int NumLoop, int NumPointsPerLoop)
        {
            strainControl.Run(InitialStrain, FinalStrain, NumLoop, NumPointsPerLoop);
        }
        /// <summary>
        /// Returns 0 while the control is not loaded, instead of asking strainControl.
        /// </summary>
        public int GetNumPoints()
        {
            if (this.IsLoaded == true)
                return strainControl.GetNumPoints();
            else
                return 0;
        }
        public int GetNumLoop()
        {
            if (this.IsLoaded == true)
                return strainControl.GetNumLoop();
            else
                return 0;
        }

        /// <summary>
        /// Only the strain array is passed out; the second array that GetLoad fills is discarded.
        /// </summary>
        public void GetStrain(out double[] strain )
        {
            double [] N;
            strainControl.GetLoad(out strain, out N);
        }

        /// <summary>
        /// Resets the axes, with the stress label carrying the current tension unit symbol. It then
        /// clears earlier curves and draws one red solid curve of stress against strain.
        /// </summary>
        public void UpdateGraphStressStrain(double[] strain, double[] stress)
        {
            Graphic1.Set("", "Strain" , "Stress " + UnitSetDefault.GetSymbol (DimensionalFigureEnum.Tension)   , "", DimensionalFigureEnum.Pure , DimensionalFigureEnum.Tension , false  , false  , false  , false  , false, ZedGraph.AxisType.Linear, ZedGraph.AxisType.Linear );

            Graphic1.Clear();
            Graphic1.AddCurve(strain, stress, System.Drawing.Color.Red , "", ZedGraph.SymbolType.None, null, true,2,7,false,false,1, System.Drawing.Drawing2D.DashStyle.Solid);
            Graphic1.SetSize(0, 0);
        }
        /// <summary>
        /// Forwards strainControl's run notification as this control's own RunEvent.
        /// </summary>
        private void StrainHistoryControl_RunEvent(object sender, EventArgs e)
        {
            onRun();
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Builds the click tooltip from the clicked point's index, the mouse X as strain and the
        /// mouse Y as stress, with the tension unit symbol appended.
        /// </summary>
        private void Graphic1_MouseClickOnPoint(object sender, GraphichsUserControl.MouseClickOnPointEventArgs e)
        {
            e.Tag = "";
            Graphic1.ToolTipInMouseClick = "{Step = " + e.PointIndex.ToString() + ",  Strain = " + 
                e.MousePosition.X.ToString() + ", Stress = " + 
                e.MousePosition.Y.ToString() + " " + UnitSetDefault.GetSymbol(DimensionalFigureEnum.Tension) + "}";
        }
    }
}
