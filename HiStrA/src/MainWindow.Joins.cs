using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonIDEControls.CustomStandard;
using DBModelManager;
using IDEcontrols;
using IDEcontrols.ViewOptions;
using ModelManagement;
using UnityServiceClasses;
using UtilityLibrary;
using UtilityLibrary.IO;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using XNALibrary.Geometry;

namespace WindowsHistra
{
  /// <summary>
  /// The parts' editors, tools, views and controls, joined to the main window: menus built from
  /// lists of (text, action), and handlers that hand each event to the part that answers it.
  /// </summary>
  public partial class MainWindow
  {
    LegendWindow legendWindow;

    /// <summary>The templates that colour the elements in each of these colourings, listed in their legend.</summary>
    static readonly Dictionary<ViewColorElementEnum, PurposeTypeEnum> LegendTemplates = new Dictionary<ViewColorElementEnum, PurposeTypeEnum>
    {
      { ViewColorElementEnum.byMaterial, PurposeTypeEnum.MasonryMaterial }, { ViewColorElementEnum.bySection, PurposeTypeEnum.RectangularSection },
      { ViewColorElementEnum.byGroup, PurposeTypeEnum.GroupObjects }, { ViewColorElementEnum.byAreaLoad, PurposeTypeEnum.AreaLoad },
      { ViewColorElementEnum.byLineLoad, PurposeTypeEnum.LineLoad }, { ViewColorElementEnum.byPointLoad, PurposeTypeEnum.PointLoad },
    };

    static void AddItems(ItemsControl menu, params (string text, Action action)[] items)
    {
      foreach (var (text, action) in items)
      {
        var item = new MenuItem { Header = text };
        item.Click += (s, e) => action();
        menu.Items.Add(item);
      }
    }

    /// <summary>Run once by the constructor: the menus of the parts' commands and the controls hosted beside the model.</summary>
    void JoinParts()
    {
      // the editor's pages follow the licensed edition (Ordering): a purpose is offered when the editor's page list holds it
      foreach (var (text, purpose) in new[] {
        ("Masonry materials", PurposeTypeEnum.MasonryMaterial), ("Steel materials", PurposeTypeEnum.SteelMaterial),
        ("Elastic materials", PurposeTypeEnum.ElasticMaterial), ("Fibre materials", PurposeTypeEnum.FiberMaterial),
        ("Concrete materials", PurposeTypeEnum.ConcreteMaterial), ("Geotechnical materials", PurposeTypeEnum.GeotecnicalMaterial),
        ("Moment-curvature", PurposeTypeEnum.MomentCurvature), ("Sections", PurposeTypeEnum.RectangularSection),
        ("Slab sections", PurposeTypeEnum.SlabCompositeSection), ("Beam-column templates", PurposeTypeEnum.BeamColumn),
        ("Area loads", PurposeTypeEnum.AreaLoad), ("Line loads", PurposeTypeEnum.LineLoad), ("Point loads", PurposeTypeEnum.PointLoad),
        ("Vault loads", PurposeTypeEnum.VaultLoad), ("Vehicle loads", PurposeTypeEnum.VehicleLoad),
        ("Dynamic load functions", PurposeTypeEnum.LoadDynamicFunction), ("Spectra", PurposeTypeEnum.AccSpectrum),
        ("Groups", PurposeTypeEnum.GroupObjects), ("Schemes", PurposeTypeEnum.Schema) }.Where(p => PurposeTypeManager.GetPurposeTypeGroup(p.Item2, false).Contains(p.Item2)))
        AddItems(TemplatesMenu, (text, () => EditTemplates(text, purpose)));

      AddItems(ToolsMenu,
        ("Nodes", () => ucm.DrawNodes()), ("Frames", () => ucm.DrawFrame()), ("Trusses", () => ucm.DrawTruss()),
        ("Trusses (advanced)", () => ucm.DrawTrussAdvanced()), ("Steel bars", () => ucm.DrawSteelBar()),
        ("Quads", () => ucm.DrawQuad()), ("Vertices", () => ucm.DrawVertex()),
        ("Slabs", () => ucm.DrawSlab()), ("Geometry slabs", () => ucm.DrawGeometrySlab()), ("Links by 2 points", () => ucm.DrawLinksBy2Points()),
        ("Reference lines by 2 points", () => ucm.DrawLineReferenceBy2Points()),
        ("Geometry panels by 4 points", () => ucm.DrawGeometryPanelBy4Points()), ("Geometry panels by 2 points", () => ucm.DrawGeometryPanelBy2Point()),
        ("Geometry frames by 2 points", () => ucm.DrawGeometryFrameBy2Points()), ("Geometry frames by 1 point", () => ucm.DrawGeometryFrameBy1Points()),
        ("Arches by 2 points", () => ucm.DrawArchBy2Points()), ("Apses by 3 points", () => ucm.DrawAbsideBy3Points()),
        ("Barrel vaults by 3 points", () => ucm.DrawBarrelVaultBy3Points()), ("Barrel vaults by 4 points", () => ucm.DrawBarrelVaultBy4Points()),
        ("Barrel vaults by 8 points", () => ucm.DrawBarrelVaultBy8Points()), ("Domes by 5 points", () => ucm.DrawDomeBy5Points()),
        ("Domes by 4 points", () => ucm.DrawDomeBy4Points()), ("Domes by pentagon", () => ucm.DrawDomeBy4Points2()),
        ("Drums by 3 points", () => ucm.DrawDrumBy3Points()), ("Drums by 4 points", () => ucm.DrawDrumBy4Points()),
        ("Openings by 2 points", () => ucm.DrawOpeningBy2Points()), ("Cylindrical solids", () => ucm.DrawCylindricalSolid()),
        ("Fibres", () => ucm.DrawFiber()), ("Fibres by brush", () => ucm.DrawFiberByBrush()),
        ("Point restraints", () => ucm.DrawPointRestraintBy1Point()), ("Line restraints by 2 points", () => ucm.DrawLineRestraintBy2Points()),
        ("Surface restraints by 4 points", () => ucm.DrawSurfaceRestraintBy4Points()));
      ToolsMenu.Items.Add(new Separator());
      AddItems(ToolsMenu, ("Move", () => ucm.Moving()), ("Copy", () => ucm.Copying()), ("Stretch", () => ucm.Stretching()),
        ("Measure length", () => ucm.LinearMeasurement()), ("Measure area", () => ucm.AreaMeasurement()), ("Deselect", () => ucm.Deselect()));

      // every view and level change shows the current level on the status bar
      foreach (var (text, action) in new (string, Action)[] {
        ("3D view", () => ucm.View3D()), ("XY view", () => ucm.ViewXY()), ("XZ view", () => ucm.ViewXZ()), ("YZ view", () => ucm.ViewYZ()),
        ("3D view from XY", () => ucm.View3D_XY()), ("3D view from XZ", () => ucm.View3D_XZ()), ("3D view from YZ", () => ucm.View3D_YZ()),
        ("Zoom to fit", () => ucm.AutoZoom(ucm.GetCamera().ViewDirection)), ("Centre on the model", () => ucm.SetCenterModelAsViewTarget(null, null)),
        ("One view", () => ucm.SetNumberOfView(1)), ("Two views", () => ucm.SetNumberOfView(2)),
        ("Three views", () => ucm.SetNumberOfView(3)), ("Four views", () => ucm.SetNumberOfView(4)),
        ("Lower level", () => ucm.SetLowerLevel()), ("Upper level", () => ucm.SetUpperLevel()),
        ("Geometric model", () => ucm.DrawUndeformed(ViewTypeEnum.Geometric)), ("Computational model", () => ucm.DrawUndeformed(ViewTypeEnum.Computational)) })
        AddItems(ViewMenu, (text, () => { action(); LevelText.Text = ucm.GetLevelTextCoordinate(); }));
      AddItems(ViewMenu, ("View options...", ShowViewOptions));

      HiStrA.Plugins.Manager.SetPluginMenu(PluginsMenu);
      Closing += (s, e) => HiStrA.Plugins.Manager.Save();

      FindElements.FindElementsEvent += (s, e) => FindElements.ListElementsFound.AddRange(ModelSelector.SelectByName(ref ucm.model.Collections, e.Name));
      FindElements.FindElementsSelectedEvent += (s, e) => ucm.Redraw();
      CoordinateInput.PointCoord += (s, e) => ucm.CoordPointControl(e.V);
      // relative input starts from the last point picked for the drawing tool, as the model control's own typed input does
      CoordinateInput.PreviewMouseDown += (s, e) => { if (ModelDesigner.Nodes.Count > 0) CoordinateInput.SetFirstPoint(ModelDesigner.Nodes.Last().Point); };
      UndoRedoOperations.AddUndoEvent += (key, text) => UndoRedoStates();
      UndoRedoOperations.AddRedoEvent += (key, text) => UndoRedoStates();

      // the external solver's step reaches the model from its result file, the analysis name (+ "_" and the
      // combination from combination 2 on) + ".num" in the results directory, as OutputManager.LoadResultAnalyses names it
      dbOutputManager.LoadResultsBradeviaAnalysisRequestEvent += (analysisKey, combination, step) =>
      {
        SollaRia.OutputManager._resultsDirectory = MVCManager.CreateResultsDirectory(model.UserFilePathAndName);
        string file = Path.Combine(SollaRia.OutputManager._resultsDirectory, SollaRia.Helper.AnalysisFileName(model.Collections.Analyses[analysisKey].Name, combination) + ".num");
        new SollaRia.OutputManager().ReadFileNumPartition(model, analysisKey, combination, ucm.SessionDirPathAbsolute, file, step);
        Redraw();
      };
    }

    static string Length(float value) { return UnitsManagement.ConvertFromBaseToString(value, DimensionalFigureEnum.Len, true, 2); }

    Window Dialog(string title, object content) { return new Window { Owner = this, Title = title, Content = content, Width = 900, Height = 600 }; }

    /// <summary>The template editor of one purpose group; it closes only on valid values.</summary>
    void EditTemplates(string title, PurposeTypeEnum purpose)
    {
      var editor = new IDEcontrols.Template.UserControlEditTemplate(ref ucm.model, ref ucm.model.Collections.Templates, purpose, true);
      var window = Dialog(title, editor);
      window.SizeChanged += editor.Window_SizeChanged;
      window.Closing += (s, e) => e.Cancel = !editor.IsValid();
      window.ShowDialog();
      editor.Dispose();
      propertyManager.TryRefresh(ref ucm.model, PropertyPanel);
      ucm.Redraw();
    }

    /// <summary>The last change recorded by 012's UndoRedoOperations, undone or redone on the model; the selection is dropped, as its elements may be replaced.</summary>
    void Undo_Click(object sender, RoutedEventArgs e) { UndoRedoOperations.ExecuteLastUndo(ref ucm.model.Collections); ucm.Deselect(); UndoRedoStates(); }

    void Redo_Click(object sender, RoutedEventArgs e) { UndoRedoOperations.ExecuteLastRedo(ref ucm.model.Collections); ucm.Deselect(); UndoRedoStates(); }

    /// <summary>Undo and Redo are offered while their register holds a change.</summary>
    void UndoRedoStates() { Dispatcher.BeginInvoke((Action)(() => { UndoItem.IsEnabled = UndoRedoOperations.Undo.Count > 0; RedoItem.IsEnabled = UndoRedoOperations.Redo.Count > 0; })); }

    /// <summary>
    /// The session's textures; the one picked becomes the texture of the material template of the
    /// first selected element, and so of every element of that material.
    /// </summary>
    void Textures_Click(object sender, RoutedEventArgs e)
    {
      var element = ModelSelector.FirstElementSelected() as Objects.Element;
      ucm.model.Collections.Templates.TryGetValue(element?.GetMaterialKey() ?? 0, out Objects.Template.TemplateBase material);
      var window = new TexturesEditWindow(ref ucm.model, ucm.SessionDirPathAbsolute, material?.IdTexture ?? 1) { Owner = this };
      if (material != null) window.TextureSelected += a => material.IdTexture = a.IdTexture;
      window.ShowDialog();
      OpenModelOperations.InitTexture(ucm.SessionDirPathAbsolute, model.Collections, ucm.GetDevice());
      ucm.Redraw();
    }

    void Interactions_Click(object sender, RoutedEventArgs e) { new IDEcontrols.Template.InteractionsUserControl { Owner = this }.ShowDialog(); }

    /// <summary>A fibre of the chosen material on the chosen face of each selected quad and vertex, when the window closes with OK.</summary>
    void Fibers_Click(object sender, RoutedEventArgs e)
    {
      var window = new IDEcontrols.Edit.FibersWindow(model) { Owner = this };
      if (window.ShowDialog() != true || window.FiberKey == 0) return;
      ModelDesigner.FiberMaterialKey = window.FiberKey; // the material the designer gives the fibre it adds
      var selected = ModelSelector.CollectionsDirectSelected;
      foreach (object element in selected.Quads.Collection.Values.Cast<object>().Concat(selected.Vertices.Collection.Values))
        ModelDesigner.TryAddFiber(ref ucm.model.Collections, window.FiberKey, element, window.Face);
      ucm.Redraw();
    }

    /// <summary>Nominal life and use class, and the knowledge level of the building.</summary>
    void ModelData_Click(object sender, RoutedEventArgs e)
    {
      var knowledge = new LCuserControl();
      LivelloConoscenza lc = model.Collections.ModelProperty.BuildingInfo.LC;
      knowledge.LCselected += (s, a) => model.Collections.ModelProperty.BuildingInfo.LC = a.LC;
      knowledge.Init(model, ref lc, false);
      Dialog("Model data", new StackPanel { Children = { new CommonIDEControls.VitaUtile(), knowledge } }).ShowDialog();
    }

    /// <summary>
    /// The bridge wizard's scheme page: the load schemes of each combination. A bridge with no
    /// scheme yet gets the default schemes of its lanes and loads, and their combinations.
    /// </summary>
    void SchemaCombinations_Click(object sender, RoutedEventArgs e)
    {
      if (!ucm.model.Collections.Templates.Values.Any(t => t.PurposeType == PurposeTypeEnum.Schema))
        new IDEcontrolsLibrary.EditTemplateUtility().SetDefaultSchemaTemplate(ucm.model.Collections.Templates, ucm.SessionDirPathAbsolute);
      Dialog("Schemes and combinations", new IDEcontrols.Template.Load.SchemaCombinationAssignmentUserControl(ref ucm.model.Collections.Templates)).ShowDialog();
    }

    /// <summary>The view options of each element type, written to ModelDrawer's settings, with a redraw.</summary>
    void ShowViewOptions()
    {
      var panel = new StackPanel();
      foreach (var (name, settings) in new[] {
        ("Node", ModelDrawer.NodeSettings), ("Frame", ModelDrawer.FrameSettings), ("Truss", ModelDrawer.TrussSettings),
        ("Quad", ModelDrawer.QuadSettings), ("Vertex", ModelDrawer.VertexSettings), ("Fiber", ModelDrawer.FiberSettings),
        ("Interface", ModelDrawer.InterfaceSettings), ("Slab", ModelDrawer.SlabSettings), ("Solid", ModelDrawer.SolidSettings),
        ("Link", ModelDrawer.LinkSettings), ("Restraint", ModelDrawer.RestraintSettings), ("GeometryFrame", ModelDrawer.GeometryFrameSettings),
        ("GeometryPanel", ModelDrawer.GeometryPanelSettings), ("GeometrySlab", ModelDrawer.GeometrySlabSettings), ("Arch", ModelDrawer.ArchiSettings),
        ("BarrelVault", ModelDrawer.BarrelVaultSettings), ("CrossVault", ModelDrawer.CrossVaultSettings), ("CloisterVault", ModelDrawer.CloisterVaultSettings),
        ("SpecchioVault", ModelDrawer.SpecchioVaultSettings), ("DomicalVault", ModelDrawer.DomicalVaultSettings), ("Dome", ModelDrawer.DomeSettings),
        ("Drum", ModelDrawer.DrumSettings), ("Opening", ModelDrawer.OpeningSettings), ("LineRestraint", ModelDrawer.GeometryLineRestraintSettings),
        ("SurfaceRestraint", ModelDrawer.SurfaceRestraintSettings), ("LineReference", ModelDrawer.LineReferenceSettings), ("Bridge", ModelDrawer.BridgeSettings),
        ("PointLoad", ModelDrawer.PointLoadSettings), ("LineLoad", ModelDrawer.LineLoadSettings), ("AreaLoad", ModelDrawer.AreaLoadSettings),
        ("VaultLoad", ModelDrawer.VaultLoadSettings), ("Vehicle", ModelDrawer.VehicleSettings) })
      {
        var options = new ExpanderOptionsWindow { Name = name, DisplayName = name };
        options.SetValues(settings);
        options.InfoVisibleChanged += (s, e) => { settings.IsVisible = e.NewValue; ucm.Redraw(); };
        options.InfoShowForcesChanged += (s, e) => { settings.ShowForces = e.NewValue; ucm.Redraw(); };
        options.InfoShowMomentsChanged += (s, e) => { settings.ShowMoments = e.NewValue; ucm.Redraw(); };
        options.InfoExtrudedChanged += (s, e) => { settings.IsExtruded = e.NewValue; ucm.Redraw(); };
        options.InfoShrinkChanged += (s, e) => { settings.IsShrink = e.NewValue; ucm.Redraw(); };
        options.InfoTrasparencyChanged += (s, e) => { settings.Alpha = e.NewValue; ucm.Redraw(); };
        options.InfoLocalAxesChanged += (s, e) => { settings.LocalAxes = e.NewValue; ucm.Redraw(); };
        options.InfoViewColorChanged += (s, e) => { settings.ViewColorElement = e.NewValue; ucm.Redraw(); };
        options.InfoColorChanged += (s, e) => { settings.Color = e.NewValue; ucm.Redraw(); };
        panel.Children.Add(options);
      }
      var window = Dialog("View options", new ScrollViewer { Content = panel });
      window.Width = 360;
      window.Show();
    }

    /// <summary>
    /// The legend of the model control's colouring: the templates that colour the elements, the
    /// phases of the springs, or the colour map of the response between the drawn limits (none
    /// for the colours of the objects themselves).
    /// </summary>
    void ShowLegend(ViewColorElementEnum colour)
    {
      legendWindow?.Close();
      if (colour == ViewColorElementEnum.byObject) return;
      var legend = new LegendControl(colour.ToString());
      if (LegendTemplates.TryGetValue(colour, out PurposeTypeEnum purpose))
        foreach (var t in model.Collections.Templates.Values.Where(t => PurposeTypeManager.SamePurposeTypeGroup(purpose, t.PurposeType)))
          legend.AddItem(t.Name, t.Color);
      else if (colour.ToString().EndsWith("Phase"))
        foreach (PhaseEnum phase in Enum.GetValues(typeof(PhaseEnum)))
          legend.AddItem(phase, ModelDrawer.ResponseType);
      else if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
        legend.InitColorMap(Patch.MapMaxValue, Patch.MapMinValue, DimensionalFigureEnum.Pure, DefaultValues.GetColorModeEnumByResponseTypeEnum(ModelDrawer.ResponseType));
      legendWindow = new LegendWindow(legend, "Legend") { Owner = this };
      legendWindow.Show();
    }
  }
}
