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
      var panel = new DockPanel();
      DockPanel.SetDock(scale, Dock.Top);
      DockPanel.SetDock(bar, Dock.Bottom);
      panel.Children.Add(scale);
      panel.Children.Add(bar);
      panel.Children.Add(log);
      var solverWindow = new Window { Owner = this, Title = Software.NameHiStrA, Width = 600, Height = 400, Content = panel };
      solverWindow.Closed += ucm.WindowSolver_Closed;
      Action<string> onLog = v => Dispatcher.BeginInvoke((Action)(() => log.AppendText(v + Environment.NewLine)));
      Action<double> onProgress = v => Dispatcher.BeginInvoke((Action)(() => bar.Value = v));
      Action<bool> onSaving = done => { if (done) Dispatcher.Invoke((Action)(() => SaveModelOperations.SaveModel(model, ucm.SessionDirPathAbsolute, model.UserFilePathAndName))); };
      ucm.StopRendering = true;
      ModelLibrary.Model m = model;
      var thread = new Thread(() =>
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
          var solver = new SolverRuntime.Program();
          solver.LogAnalysisEvent += v => onLog(v);
          solver.ProgressAnalysisEvent += v => onProgress(v);
          solver.NewAnalysisEvent += name => onLog(name);
          solver.SavingRequestEvent += done => onSaving(done);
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

    /// <summary>Chapters 5 (nonlinear static analyses) and 8 (modes) take 016's pictures.</summary>
    void CaptureFigures(bool ch5, bool ch8, bool ch9, bool ch10)
    {
      var capture = new ReportLibrary.Report.ImageCapture();
      ViewDirectionEnum[] views = { ViewDirectionEnum.View3D };
      if (ch5) capture.SaveImageLastStepAnalysis(model, 1f, new[] { ResponseTypeEnum.Displacements }, views);
      if (ch8) capture.SaveImageModes(model, new[] { ResponseTypeEnum.Displacements }, views);
    }
  }
}
