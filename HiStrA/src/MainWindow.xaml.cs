using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DBModelManager;
using IDEcontrols;
using IDEcontrols.PropertyControl;
using ModelManagement;
using Objects.SeismicVulnerabilityAssessment;
using UnityServiceClasses;
using UtilityLibrary;
using UtilityLibrary.IO;
using UtilityLibrary.Tipi;
using Microsoft.Win32;

namespace WindowsHistra
{
  /// <summary>
  /// The program's main window, opened by HistraMain.Main. It only creates the parts' classes and
  /// joins them: the model control of 001 holds the work.
  /// </summary>
  public partial class MainWindow : Window
  {
    const string ModelFilter = "HiStrA project (*.hsr)|*.hsr|HiStrA binary (*.hsb)|*.hsb|HiStrA xml (*.hsx)|*.hsx";
    userControlModel ucm;
    readonly PropertyControlManager propertyManager = new PropertyControlManager();

    ModelLibrary.Model model { get { return ucm.model; } }

    public MainWindow()
    {
      InitializeComponent();
      Title = Software.NameHiStrA + " - " + Ordering.GetVersion();
      LanguageManager.Language.InitWindow(this);
      DefaultValues.InitColorMapModes();

      foreach (WizardEnum wiz in new[] { WizardEnum.Empty, WizardEnum.Arch, WizardEnum.Dome, WizardEnum.Frame, WizardEnum.RailBridge, WizardEnum.RailBridge2, WizardEnum.RoadBridge })
      {
        var item = new MenuItem { Header = wiz.ToString(), Tag = wiz };
        item.Click += (s, e) => NewModel((WizardEnum)((MenuItem)s).Tag);
        NewMenu.Items.Add(item);
      }

      // log and progress of the model jobs and of the results store
      NewModelOperations.MessageEvent += (s, e) => Log(e.Message);
      NewModelOperations.ValueEvent += (s, e) => Value(e.value);
      OpenModelOperations.MessageEvent += (s, e) => Log(e.Message);
      OpenModelOperations.ValueEvent += (s, e) => Value(e.value);
      SaveModelOperations.MessageEvent += (s, e) => Log(e.Message);
      SaveModelOperations.ValueEvent += (s, e) => Value(e.value);
      DxfIO.ProgressAnalysisEvent += v => Value(v / 100);
      DxfIO.EndingEvent += () => Redraw();
      InpIO.ProgressAnalysisEvent += v => Value(v / 100);
      InpIO.EndingEvent += () => Redraw();
      dbOutputManager.LogAnalysisEvent += v => Log(v);
      dbOutputManager.ProgressAnalysisEvent += v => Value(v);
      // a results load asked with a wait bar runs on a thread that dbOutputManager waits for
      dbOutputManager.GetObjectStatusRequestEvent += (an, comb, step, type, wait, env) =>
      {
        var t = new Thread(() => dbOutputManager.GetObjectStatus(an, comb, step, type, wait, false, env));
        WindowWaitTaskOperations.Threads.Add(t);
        t.Start();
      };
      // rebuild of the computational model, and the redraw at its end
      ModelOperations.UpdateComputationalModelEvent += () => ModelMesher.UpdateComputationalModel(model.Collections);
      ModelMesher.EndTaskEvent += () => Redraw();
      ModelDrawer.UpdateColorMapEvent += (colorMap, limits) => Dispatcher.BeginInvoke((Action)(() => ucm.UpdateColorMap(colorMap, limits)));
      ModelManagement.Load.ModelLoadOperations.LogAnalysisEvent += v => Log(v);
      ModelManagement.Load.ModelLoadOperations.ProgressAnalysisEvent += v => Value(v / 100);

      ResponseBar.StepChangedEvent += (s, e) => ucm.SetResponse();
      ResponseBar.AnalysisChanged += (s, e) => ucm.SetResponse();
      ResponseBar.ScaleFactorChangedEvent += (s, e) => ucm.Redraw();
      LoadBar.ValueChanged += (s, e) => ucm.Redraw();
      KeyDown += (s, e) => ucm.KeyDownEvent(s, e);
      KeyUp += (s, e) => ucm.KeyUpEvent(s, e);
      JoinParts();

      NewModel(WizardEnum.Empty);
    }

    void Log(string text) { Dispatcher.BeginInvoke((Action)(() => { StatusBarControl.StatusText = text; StatusBarControl.AddLogStatus(text); })); }

    /// <summary>-1 is an unknown length; other values are fractions of the whole.</summary>
    void Value(double v) { Dispatcher.BeginInvoke((Action)(() => { Progress.IsIndeterminate = v < 0; if (v >= 0) Progress.Value = v; })); }

    void Redraw() { Dispatcher.BeginInvoke((Action)(() => ucm.Redraw())); }

    /// <summary>Hosts a new model control in a new session folder, and joins its events.</summary>
    void Host(WizardEnum wiz, bool opened, out string session)
    {
      MVCManager.InitSessionDir(out string relative, out session);
      ucm = new userControlModel(wiz, opened) { SessionDirPathRelative = relative, SessionDirPathAbsolute = session };
      ucm.LogStatusEvent += (s, e) => Log(e.Log);
      ucm.updateModeOfUseEvent += (s, e) => { PropertyPanel.ModeOfUse = e.ModeOfUse; propertyManager.TryRefresh(ref ucm.model, PropertyPanel); };
      ucm.updateProperty += (s, e) => propertyManager.TryRefresh(ref ucm.model, PropertyPanel);
      ucm.UpdateComputationalModelEvent += () => ModelMesher.UpdateComputationalModel(model.Collections);
      ucm.ResponseEvent += (s, type) => ShowResults(type);
      ucm.AnalysisExecuted += (s, e) => ShowResults(ResponseTypeEnum.DeformedModel);
      ucm.ShowLegendEvent += (s, e) => ShowLegend(e.ViewColorElement);
      ucm.updateMousePosition += (s, e) => CoordinatesText.Text = "X " + Length(e.Position.X) + "   Y " + Length(e.Position.Y) + "   Z " + Length(e.Position.Z);
      string dir = session;
      ucm.NotifyDeviceIsInitializedEventHandler += (s, e) => { if (e.IsModelOpened) OpenModelOperations.InitTexture(dir, model.Collections, ucm.GetDevice()); };
      ModelHost.Content = ucm;
    }

    void Joined()
    {
      // the undo history (static in 012) starts again with each model
      UndoRedoOperations.Undo.Clear();
      UndoRedoOperations.Redo.Clear();
      UndoRedoStates();
      ucm.InitModelEvents();
      ucm.UserFilePathAndName = model.UserFilePathAndName;
      LoadBar.init(ref ucm.model.Collections, ucm.SessionDirPathAbsolute);
      propertyManager.TryRefresh(ref ucm.model, PropertyPanel);
      SchemaCombinationsItem.IsEnabled = ModelLibrary.Model.wizardBridge != null;
    }

    void NewModel(WizardEnum wiz)
    {
      Host(wiz, false, out string session);
      NewModelOperations.InitWizardSessionDir(wiz, session);
      ModelOperations.Init(model, session, "", true, true);
      model.WizardData?.Init();
      // a bridge model: the wizard's abutments and spans on the default templates, the bridge and its mesh
      if (ModelLibrary.Model.wizardBridge != null)
      {
        ModelLibrary.Model.wizardBridge.Init(model.Collections.Templates, wiz);
        var bridge = new Objects.Bridge();
        bridge.InitFromWizard();
        model.Collections.Bridges.Insert(bridge);
        ModelMesher.UpdateComputationalModel(model.Collections);
      }
      Joined();
    }

    void Open_Click(object sender, RoutedEventArgs e)
    {
      var dialog = new OpenFileDialog { Filter = ModelFilter };
      if (dialog.ShowDialog(this) != true) return;
      Host(WizardEnum.OpenFile, true, out string session);
      if (!OpenModelOperations.OpenModel(ref ucm.model, dialog.FileName, session, false, false))
        Log("Unable to open " + dialog.FileName);
      Joined();
    }

    void Save_Click(object sender, RoutedEventArgs e)
    {
      if (string.IsNullOrEmpty(model.UserFilePathAndName)) SaveAs_Click(sender, e);
      else SaveModelOperations.SaveModel(model, ucm.SessionDirPathAbsolute, model.UserFilePathAndName);
    }

    void SaveAs_Click(object sender, RoutedEventArgs e)
    {
      var dialog = new SaveFileDialog { Filter = ModelFilter };
      if (dialog.ShowDialog(this) != true) return;
      model.UserFilePathAndName = ucm.UserFilePathAndName = dialog.FileName;
      SaveModelOperations.SaveModel(model, ucm.SessionDirPathAbsolute, dialog.FileName);
    }

    void ImportDxf_Click(object sender, RoutedEventArgs e)
    {
      var dialog = new OpenFileDialog { Filter = "DXF (*.dxf)|*.dxf" };
      if (dialog.ShowDialog(this) == true && DxfIO.ReadLayers(model.Collections, dialog.FileName))
        DxfIO.ReadFromFile(model.Collections, dialog.FileName, 1f, new Objects.ReferenceSystem(), DxfNormalEnum.OrthogonalDirection);
    }

    void ExportDxf_Click(object sender, RoutedEventArgs e)
    {
      var dialog = new SaveFileDialog { Filter = "DXF (*.dxf)|*.dxf" };
      if (dialog.ShowDialog(this) == true)
        DxfIO.SaveDxf(model.Collections, dialog.FileName, SaveQuadDxfEnum.Face3D, 1f, netDxf.Header.DxfVersion.AutoCad2000);
    }

    void ImportInp_Click(object sender, RoutedEventArgs e)
    {
      var dialog = new OpenFileDialog { Filter = "Abaqus input (*.inp)|*.inp" };
      if (dialog.ShowDialog(this) == true && InpIO.ReadInstances(model.Collections, dialog.FileName))
        InpIO.ReadFromFile(model.Collections, dialog.FileName, 1f, new Objects.ReferenceSystem(), DxfNormalEnum.OrthogonalDirection);
    }

    void Run_Click(object sender, RoutedEventArgs e) { Solve(false); }

    void ExternalResults_Click(object sender, RoutedEventArgs e) { Solve(true); }

    /// <summary>
    /// Runs the analyses on a thread, with their log and progress in a solver window; the
    /// external solver (Bradevia) gets its input files from SollaRia's InputManager, and its
    /// results are read back by SollaRia's OutputManager.
    /// </summary>
    void Solve(bool readExternalResults)
    {
      if (string.IsNullOrEmpty(model.UserFilePathAndName)) SaveAs_Click(this, null);
      if (string.IsNullOrEmpty(model.UserFilePathAndName)) return;
      var log = new TextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
      var bar = new ProgressBar { Height = 14, Maximum = 1 };
      var scale = new IDEcontrols.ToolBarControl.ResponseControlInSolving();
      scale.RedrawEvent += (s, a) => ucm.Redraw();
      // 007's solver stops at its next check of the flag, leaving the analyses not run to be executed
      var solver = new SolverRuntime.Program();
      var stop = new Button { Content = "Stop", IsEnabled = !readExternalResults && Software.Solver != SolverEnum.Bradevia };
      stop.Click += (s, a) => solver.stop = true;
      var panel = new DockPanel();
      DockPanel.SetDock(scale, Dock.Top);
      DockPanel.SetDock(stop, Dock.Bottom);
      DockPanel.SetDock(bar, Dock.Bottom);
      panel.Children.Add(scale);
      panel.Children.Add(stop);
      panel.Children.Add(bar);
      panel.Children.Add(log);
      var solverWindow = new Window { Owner = this, Title = Software.NameHiStrA, Width = 600, Height = 400, Content = panel };
      Thread thread = null;
      // rendering resumes on closing, so the window stays open until the run has ended
      solverWindow.Closing += (s, a) => a.Cancel = thread.IsAlive;
      solverWindow.Closed += ucm.WindowSolver_Closed;
      Action<string> onLog = v => Dispatcher.BeginInvoke((Action)(() => log.AppendText(v + Environment.NewLine)));
      Action<double> onProgress = v => Dispatcher.BeginInvoke((Action)(() => bar.Value = v));
      Action<bool> onSaving = done => { if (done) Dispatcher.Invoke((Action)(() => SaveModelOperations.SaveModel(model, ucm.SessionDirPathAbsolute, model.UserFilePathAndName))); };
      ucm.StopRendering = true;
      ModelLibrary.Model m = model;
      // the solver's graphs in 001's Graph2D, one window for each kind (capacity curve, time history,
      // convergence error) and title; each new graph of a title starts its line again
      var graphs = new IDEcontrols.Graph2D[3];
      var last = new Point?[3];
      Action<int, string> newGraph = (kind, title) => Dispatcher.BeginInvoke((Action)(() =>
      {
        if (graphs[kind]?.Title != title) { graphs[kind] = new IDEcontrols.Graph2D { Owner = solverWindow, Title = title }; graphs[kind].Show(); }
        last[kind] = null;
      }));
      Action<int, double, double> addPoint = (kind, x, y) => Dispatcher.BeginInvoke((Action)(() =>
      {
        if (last[kind] is Point p) graphs[kind].DrawLine(new[] { p.X, x }, new[] { p.Y, y }, 1);
        last[kind] = new Point(x, y);
      }));
      thread = new Thread(() =>
      {
        if (readExternalResults)
        {
          var output = new SollaRia.OutputManager();
          SollaRia.OutputManager._resultsDirectory = MVCManager.CreateResultsDirectory(m.UserFilePathAndName);
          output.LogAnalysisEvent += v => onLog(v);
          output.ProgressAnalysisEvent += v => onProgress(v / 100);
          output.SavingRequestEvent += done => onSaving(done);
          output.LoadResultAnalyses(ref m, ucm.SessionDirPathAbsolute, m.UserFilePathAndName);
        }
        else if (Software.Solver == SolverEnum.Bradevia)
        {
          var input = new SollaRia.InputManager();
          input.LogAnalysisEvent += v => onLog(v);
          input.ProgressAnalysisEvent += v => onProgress(v / 100);
          input.SavingRequestEvent += (done, gdl, completed, notCompleted, notExecuted) => onSaving(done);
          input.RunAnalyses(ref m, ucm.SessionDirPathAbsolute, m.UserFilePathAndName, 1);
        }
        else
        {
          solver.LogAnalysisEvent += v => onLog(v);
          solver.ProgressAnalysisEvent += v => onProgress(v);
          solver.NewAnalysisEvent += name => onLog(name);
          solver.SavingRequestEvent += done => onSaving(done);
          // the reaction against the last model point's displacement, the size of the control
          // point's displacement in time, and the error of each iteration
          solver.NewGraphStaticAnalysisEvent += (an, combination, name, dir, method) => newGraph(0, name);
          solver.ValueGraphStaticAnalysisEvent += (step, time, values, dir) => addPoint(0, values[values.Length - 1], values[0]);
          solver.NewGraphDynamicAnalysisEvent += (an, combination, name) => newGraph(1, name);
          solver.ValueGraphDynamicAnalysisEvent += (step, time, ux, uy, uz, fx, fy, fz) => addPoint(1, time, Math.Sqrt(ux * ux + uy * uy + uz * uz));
          solver.NewGraphErrorEvent += (name, dof, errors) => newGraph(2, "Error: " + name);
          solver.ValueGraphErrorEvent += (iteration, error, dof, errors) => addPoint(2, iteration, error);
          solver.RunAnalyses(ref m);
        }
        onLog("End");
      });
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      solverWindow.Show();
    }

    void Results_Click(object sender, RoutedEventArgs e) { ShowResults(ResponseTypeEnum.DeformedModel); }

    void ShowResults(ResponseTypeEnum type)
    {
      ResponseBar.init(ref ucm.model.Collections, ucm.SessionDirPathAbsolute, true, type, ucm);
      ModelDrawer.ResponseType = type;
      ucm.SetResponse();
    }

    /// <summary>The assessment of the pushover analysis shown in the response control.</summary>
    void SeismicVulnerability_Click(object sender, RoutedEventArgs e)
    {
      var state = ResponseBar._selectedAnalysisState;
      if (state == null) { Log("Show the results of a pushover analysis first."); return; }
      var sv = model.Collections.SeismicVulnerability.Values.FirstOrDefault(v => v.AnalysisKey == state.Key && v.Combination == state.Combination);
      if (sv == null)
      {
        sv = new SeismicVulnerability { Key = model.Collections.SeismicVulnerability.Keys.DefaultIfEmpty(0).Max() + 1, AnalysisKey = state.Key, Combination = state.Combination };
        model.Collections.SeismicVulnerability.Add(sv.Key, sv);
      }
      var window = new SeismicVulnerabiltyLibrary.SeismicVulnerabilityDetailMethodAWindow(model, MVCManager.GetDBresults(model.UserFilePathAndName), sv) { Owner = this };
      if (window.CanShow) window.ShowDialog();
    }

    /// <summary>017's tables and report; the figures it hands on are captured by 016.</summary>
    void Report_Click(object sender, RoutedEventArgs e)
    {
      ReportLibrary2.frmTab2.CaptureFiguresEvent -= CaptureFigures;
      ReportLibrary2.frmTab2.CaptureFiguresEvent += CaptureFigures;
      var icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetEntryAssembly().Location);
      new ReportLibrary2.frmTab2(model, ucm, icon, ResponseBar).ShowDialog();
    }

    /// <summary>016's report window: the Word report of the model from its template.</summary>
    void WordReport_Click(object sender, RoutedEventArgs e)
    {
      new ReportLibrary.ReportWindow(ModelLibrary.Model.GetPathSessionDir(), UtilityLibrary.DefaultValues.lastUserPath, model) { Owner = this }.ShowDialog();
    }

    /// <summary>
    /// The charts frmTab2's chapters read (it captures the model's views, modes and vehicle loads
    /// itself, chapter 8 among them): chapter 5 the spectra (spectrumgraph.png), 9 the pushover
    /// (capacity) curves, as the response bar draws them, and 10 the assessments' curves, as the
    /// seismic window draws them.
    /// </summary>
    void CaptureFigures(bool ch5, bool ch8, bool ch9, bool ch10)
    {
      string dir = ModelLibrary.Model.GetImagesReportDir();
      System.IO.Directory.CreateDirectory(dir);
      var c = model.Collections;
      if (ch5)
      {
        var graph = new IDEcontrols.CustomStandard.GraphichsUserControl();
        graph.Set("", "T [s]", "Se [g]", "", DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure);
        foreach (var sr in c.SpectralResponses.Values)
        {
          sr.GetData(out double[] T, out double[] A);
          graph.AddCurve(T, A, DefaultValues.Colors[c.SpectralResponses.IndexOfValue(sr)], sr.Name);
        }
        graph.SetSize(800, 500);
        graph.CaptureImage(dir + "spectrumgraph.png", true, ZedGraph.LegendPos.Top);
      }
      if (ch9)
      {
        model.ImageCapacityCurvesInfo = new System.Collections.Generic.List<Objects.Others.ImageInfo>();
        foreach (var an in c.GetNonLinearStaticAnalysesExecuted().Values)
          foreach (var state in an.States.Values.Where(s => s.IsExecuted()))
          {
            var graph = new IDEcontrols.CustomStandard.GraphichsUserControl();
            new IDEcontrols.CustomStandard.PlotPushOverCurve().Draw(an, ref ucm.model.Collections, ref graph, model.PathSessionDir, true, an.Key, state.Combination);
            string name = an.GetName(c.LoadCombinations, state.Combination);
            var info = new Objects.Others.ImageInfo { analysisState = state, Caption = "Curva di capacità - " + name, filePath = dir + "capacityCurve_" + name.Replace(" | ", "_").Replace(" ", "_") + ".png" };
            graph.SetSize(800, 500);
            graph.CaptureImage(info.filePath, false, ZedGraph.LegendPos.Top);
            model.ImageCapacityCurvesInfo.Add(info);
          }
      }
      if (ch10)
      {
        model.ImageVulnerabilityCurvesInfo = new System.Collections.Generic.List<Objects.Others.ImageInfo>();
        var executed = c.GetNonLinearStaticAnalysesExecuted();
        foreach (var sv in c.SeismicVulnerability.Values.Where(v => executed.ContainsKey(v.AnalysisKey) && v.SeismicVulnerabilityItems.Count > 0))
        {
          var window = new SeismicVulnerabiltyLibrary.SeismicVulnerabilityDetailMethodAWindow(model, MVCManager.GetDBresults(model.UserFilePathAndName), sv);
          if (!window.CanShow) continue;
          window.Window_Loaded(window, null);
          model.ImageVulnerabilityCurvesInfo.Add(window.CaptureVulnerabilityCurve(800, 500, executed[sv.AnalysisKey].GetName(c.LoadCombinations, sv.Combination).Replace(" | ", "_")));
          window.Close();
        }
      }
    }
  }
}
