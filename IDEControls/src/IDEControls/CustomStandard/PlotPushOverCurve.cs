/*
 * Plots a pushover curve for the analysis control point into a graph control, with displacement on
 * the horizontal axis and λ on the vertical one. Draw maps the requested step to a stored row and
 * picks the control node, falling back to the first model point. It obtains the reference force W
 * from the analysis state or a fallback computation, then reads the curve from the output
 * database. The curve is shifted to start at the origin, converted to display units and drawn with
 * a red marker at the chosen step. The control's Tag records whether the axes were already set up,
 * so the first call configures them and later calls only clear the curves.
 */
using Objects.Analyses;
using System.Windows;
using ModelLibrary;
using DBModelManager;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using System.Linq;
using ZedGraph;
using System.Drawing.Drawing2D;

namespace IDEcontrols.CustomStandard {
    /// <summary>
    /// Classe delegata a disegnare la curva di pushover
    /// </summary>
    public class PlotPushOverCurve {
        public void Draw(Analysis SelectedAnalysis, ref Collections _collections, ref GraphichsUserControl GrapichsUserControl1, string PathSessionDir, bool defaultSettings, int AnalysesKey, int CombinationKey, int Step = -1) {
            if (SelectedAnalysis != null) {
                // Stored output has one row every StepSave increments, so the step is divided down
                // to a row index; e.g. Step 10 with StepSave 5 gives row 2. The value -1 means the
                // last row.
                if (Step != -1) Step /= SelectedAnalysis.StepSave;
                int i;
                int controlPointKey = SelectedAnalysis.GetControlPoint();
                string s = UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Len);
                
                // Falls back to the first stored model point when the control point key is missing
                // or is not a ModelPoint.
                var mainNode = _collections.ModelPoints.Get(controlPointKey) as ModelPoint 
                    ?? _collections.ModelPoints.Collection.First().Value as ModelPoint;
                Symbol shapeOld = null;
                Line lineOld = null;

                // Keeps the symbol and line style of the second curve before clearing, so that
                // styling is copied back onto the new curve after AddCurve.
                if (GrapichsUserControl1.CurveList.Count > 1 && GrapichsUserControl1.CurveList[1].IsLine) {
                    shapeOld = ((LineItem)GrapichsUserControl1.CurveList[1]).Symbol;
                    lineOld = ((LineItem)GrapichsUserControl1.CurveList[1]).Line;
                }
                GrapichsUserControl1.Clear();
                if (mainNode != null)  {
                    GrapichsUserControl1.Visibility = Visibility.Visible;
                    int nodeKey = mainNode.Key;
                    double[] xData, yData;
                    double? W  = SelectedAnalysis.States[CombinationKey].Fo;
                    // A zero or NaN force from the analysis state triggers the fallback
                    // computation of W.
                    if (W == default(double) || double.IsNaN((double)W)) {
                        W = ModelManagement.Analyses.AnalysesDefinitionOperations.GetW_OldWay(_collections, SelectedAnalysis.Key, CombinationKey, PathSessionDir);
                    }
                    // Without any W, zero is used and IsCb is switched off; the axis setup below
                    // then also receives false for W > 0.
                    if (W == null) {
                        W = 0f;
                        GrapichsUserControl1.IsCb = false;
                    }
                    W = UnitsManagement.UnitSetDefault.ConvertFromBase((float)W, DimensionalFigureEnum.Force);
                    System.Drawing.Color color = System.Drawing.Color.Black;
                    // Tag is null only before the first setup; once it holds true or
                    // PushOverCurveType.Result, later calls skip Set and only clear the graph.
                    if (GrapichsUserControl1.Tag != null) {
                        GrapichsUserControl1.Clear();
                    } else {
                        GrapichsUserControl1.Set(string.Empty, "U [" + s + "]", "λ", "", DimensionalFigureEnum.Len, DimensionalFigureEnum.Pure, isAreaGraph: false, ShowAbsButtons: true, ShowClearAll: false, ShowGraphicOptions: false, isYaxisAtXzero: false, AxisType.Linear, AxisType.Linear, (double)W > 0.0, GrapichsUserControl1.IsCb);
                        GrapichsUserControl1.Tag = true;
                    }
                    if (defaultSettings) {
                        GrapichsUserControl1.SetAbsolute(AbsX: true, AbsY: true);
                    }
                    GrapichsUserControl1.ShowLegend(false);


                    DBModelManager.dbOutputManager.GetPushOverDataFromDB(SelectedAnalysis.Key, CombinationKey, nodeKey, SelectedAnalysis.GetDirection(), out xData, out yData);

                    // The curve is plotted only when the database returned data and both arrays
                    // have the same length; otherwise the control is hidden.
                    if (xData.Length != 0 && xData.Length == yData.Length) {
                        double bX, bY;
                        bX = xData[0];
                        bY = yData[0];
                        i = xData.Length;
                        for (int l = 0; l < i; l++) {
                            // Every point is shifted by the first one so the curve starts at
                            // (0,0), then converted from base units; e.g. x values 0.01 and 0.03
                            // become 0 and 0.02 before conversion.
                            yData[l] -= bY;
                            xData[l] -= bX;
                            xData[l] = UnitsManagement.UnitSetDefault.ConvertFromBase(System.Convert.ToSingle(xData[l]), DimensionalFigureEnum.Len);
                            yData[l] = UnitsManagement.UnitSetDefault.ConvertFromBase(System.Convert.ToSingle(yData[l]), DimensionalFigureEnum.Force);
                        }

                        // An unset or out-of-range row selects the last point; e.g. 4 rows with
                        // Step 9 gives Step 3.
                        if (Step == -1 || xData.Length <= Step) {
                            Step = i - 1;
                        }
                        if (Step < xData.Length && xData.Length == yData.Length) {
                            GrapichsUserControl1.AddPoint(xData[Step], yData[Step], System.Drawing.Color.Red, 20f, this, SymbolType.Circle, false, "Point", (double)W);
                        }
                        // The curve label is the analysis name without the "Pushover_" prefix,
                        // followed by "_Node_" and the node's ElementKey.
                        GrapichsUserControl1.AddCurve(xData, yData, color, (SelectedAnalysis.Name.Replace("Pushover_", string.Empty)) + "_Node_" + mainNode.ElementKey, SymbolType.Circle, null, true, 2f, 7f, false, false, (double)W, DashStyle.Solid);
                        if (shapeOld != null && GrapichsUserControl1.CurveList[1].IsLine) {
                            ((LineItem)GrapichsUserControl1.CurveList[1]).Symbol.Type = shapeOld.Type;
                            ((LineItem)GrapichsUserControl1.CurveList[1]).Symbol.Size = shapeOld.Size;
                            ((LineItem)GrapichsUserControl1.CurveList[1]).Line.Width = lineOld.Width;
                            ((LineItem)GrapichsUserControl1.CurveList[1]).Line.Color = lineOld.Color;
                            GrapichsUserControl1.Redraw(this, null);
                        }
                        GrapichsUserControl1.Tag = PushOverCurveType.Result;
                        return;
                    }
                    GrapichsUserControl1.Visibility = Visibility.Hidden;
                    return;
                }
                GrapichsUserControl1.Visibility = Visibility.Hidden;
            }
        }
    }
}
