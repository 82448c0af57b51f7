/*
 * Edits a SlabCompositeSectionTemplate in place through a WPF user control. Init copies the
 * template's name, description, dimensions and N/F/D values into text boxes and units controls. It
 * also fills four material combo boxes from the model's templates and selects the entries whose
 * keys match the section. Each change handler then writes its edited value straight back onto that
 * same template object, so there is no separate save step. The _suspendEvents flag is raised while
 * Init fills the controls, so the change events that filling raises do not write back.
 */
using ModelLibrary;
using Objects.Section;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilityLibrary.Tipi;

namespace IDEcontrols.Sections
{
  public partial class SlabCompositeSectionUserControl : UserControl
  {
    Model _model;
    SlabCompositeSectionTemplate _sec;
    /// <summary>
    /// While true, every change handler returns at once; only Init sets it, around the block that
    /// fills the controls.
    /// </summary>
    bool _suspendEvents = false;

    public SlabCompositeSectionUserControl()
    {
      InitializeComponent();

      // Only these four dimension controls get positive-only validation; the N, F and D controls
      // below are left with their default validation.
      unitsControlT.Validation = ValidationTypeEnum.Positive;
      unitsControlH.Validation = ValidationTypeEnum.Positive;
      UnitsControlR.Validation = ValidationTypeEnum.Positive;
      UnitsControlTd.Validation = ValidationTypeEnum.Positive;
    }

    public void Init()
    {
      // Re-runs Init with the stored section and model, so it needs an earlier Init(ref, ref)
      // call; with _sec still null, reading _sec.Name raises a NullReferenceException.
      Init(ref _sec, ref _model);
    }

    /// <summary>
    /// The ref parameters are only read; the control keeps the same object reference, so every
    /// later edit lands on the caller's template.
    /// </summary>
    public void Init(ref SlabCompositeSectionTemplate sec, ref Model model)
    {
      this._sec = sec;
      this._model = model;

      // Raised before any control is touched, because setting Text, Value or SelectedIndex below
      // raises the change events that would otherwise write partial state back to _sec.
      _suspendEvents = true;

      tBox01.Text = _sec.Name;
      tBox02.Text = _sec.Description;

      unitsControlT.Value = sec.T;
      unitsControlH.Value = sec.H;
      UnitsControlR.Value = sec.R;
      UnitsControlTd.Value = sec.Td;

      //concrete materials
      ComboBoxItem c;
      // Clearing lets Init run again without duplicate entries; clearing can also raise
      // SelectionChanged, which the flag suppresses.
      comboBoxConcreteMaterial.Items.Clear();
      comboBoxDeckOrthoMaterial.Items.Clear();
      comboBoxDeckParallelMaterial.Items.Clear();
      comboBoxReinforcementMaterial.Items.Clear();

      // Beam-group templates feed the concrete and both deck lists. Each list gets its own
      // ComboBoxItem, since one WPF element can sit in only one parent. Tag holds the template so
      // the selection handlers can read its Key.
      foreach (var item in model.Collections.Templates.Values.Where(x => PurposeTypeManager.SamePurposeTypeGroupForFrameSection(PurposeTypeEnum.Beam, x.PurposeType)))
      {
        c = new ComboBoxItem();
        c.Content = item.Name;
        c.Tag = item;
        comboBoxConcreteMaterial.Items.Add(c);
        if (item.Key == _sec.MaterialKey)
        {
          // Count - 1 is the index of the item just added, so a matching key selects it; with no
          // match the box stays unselected, and with several matches the last one wins.
          comboBoxConcreteMaterial.SelectedIndex = comboBoxConcreteMaterial.Items.Count - 1;
        }

        c = new ComboBoxItem();
        c.Content = item.Name;
        c.Tag = item;
        comboBoxDeckOrthoMaterial.Items.Add(c);
        if (item.Key == _sec.DeckOrthoMaterialKey)
        {
          comboBoxDeckOrthoMaterial.SelectedIndex = comboBoxDeckOrthoMaterial.Items.Count - 1;
        }

        c = new ComboBoxItem();
        c.Content = item.Name;
        c.Tag = item;
        comboBoxDeckParallelMaterial.Items.Add(c);
        if (item.Key == _sec.DeckParallelMaterialKey)
        {
          comboBoxDeckParallelMaterial.SelectedIndex = comboBoxDeckParallelMaterial.Items.Count - 1;
        }

      }

      //reinforcement materials
      foreach (var item in model.Collections.Templates.Values.Where(x => PurposeTypeManager.SamePurposeTypeGroupForFrameSection(PurposeTypeEnum.Column, x.PurposeType)))
      {
        // Reinforcement choices come from the Column purpose group rather than the Beam group used
        // above.
        c = new ComboBoxItem();
        c.Content = item.Name;
        c.Tag = item;
        comboBoxReinforcementMaterial.Items.Add(c);
        if (item.Key == _sec.ReinforcementMaterialKey)
        {
          comboBoxReinforcementMaterial.SelectedIndex = comboBoxReinforcementMaterial.Items.Count - 1;
        }
      }


      // Same pattern for four groups: N, F and D values for x1, x2, y1 and y2.
      UnitsControlNx1.Value = sec.Nx1;
      UnitsControlFx1.Value = sec.Fx1;
      UnitsControlDx1.Value = sec.Dx1;


      UnitsControlNx2.Value = sec.Nx2;
      UnitsControlFx2.Value = sec.Fx2;
      UnitsControlDx2.Value = sec.Dx2;


      UnitsControlNy1.Value = sec.Ny1;
      UnitsControlFy1.Value = sec.Fy1;
      UnitsControlDy1.Value = sec.Dy1;


      UnitsControlNy2.Value = sec.Ny2;
      UnitsControlFy2.Value = sec.Fy2;
      UnitsControlDy2.Value = sec.Dy2;

      // Cleared only after every control is filled; if any step above throws, the flag stays true
      // and the handlers keep ignoring edits.
      _suspendEvents = false;
    }

    /// <summary>
    /// Writing tBox01.Text here raises TextChanged with the flag cleared, so tBox01_TextChanged
    /// stores the same name into _sec a second time.
    /// </summary>
    public void ChangeNameTemplate(string name)
    {
      _sec.Name = name;
      tBox01.Text = _sec.Name;
    }

    /// <summary>
    /// Performs no checks and reports success for any state of the controls.
    /// </summary>
    public bool IsValidated()
    {
      return true;
    }


    private void Window_Loaded(object sender, RoutedEventArgs e)
    {

    }

    private void tBox01_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      // Unlike the value and combo handlers, the text handlers skip the write when no section has
      // been set.
      if (_sec != null)
      {
        _sec.Name = tBox01.Text;
      }
    }

    private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      if (_sec != null)
      {
        _sec.Description = tBox02.Text;
      }
    }

    private void unitsControlT_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      // Copies the control's current value, so _sec.T tracks every change made after Init.
      _sec.T = unitsControlT.Value;

    }

    private void unitsControlH_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.H = unitsControlH.Value;
    }

    private void comboBoxConcreteMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      // Stores the Key of the template that Init put into Tag, so the section keeps a key rather
      // than the template object.
      _sec.MaterialKey = ((comboBoxConcreteMaterial.SelectedItem as ComboBoxItem).Tag as Objects.Template.TemplateBase).Key;
    }

    private void comboBoxDeckParallelMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      // The parallel and orthogonal deck boxes hold the same Beam-group list but keep separate
      // keys on the section.
      _sec.DeckParallelMaterialKey = ((comboBoxDeckParallelMaterial.SelectedItem as ComboBoxItem).Tag as Objects.Template.TemplateBase).Key;
    }

    private void comboBoxDeckOrthoMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.DeckOrthoMaterialKey = ((comboBoxDeckOrthoMaterial.SelectedItem as ComboBoxItem).Tag as Objects.Template.TemplateBase).Key;
    }

    private void comboBoxReinforcementMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      // The reinforcement key always comes from the Column-group list built in the second loop of
      // Init.
      _sec.ReinforcementMaterialKey = ((comboBoxReinforcementMaterial.SelectedItem as ComboBoxItem).Tag as Objects.Template.TemplateBase).Key;
    }

    private void UnitsControlNx1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      // Each N, F and D handler writes back only its own property, so the four groups can be
      // edited independently.
      _sec.Nx1 = UnitsControlNx1.Value;
    }

    private void UnitsControlFx1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Fx1 = UnitsControlFx1.Value;
    }

    private void UnitsControlDx1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Dx1 = UnitsControlDx1.Value;
    }

    private void UnitsControlNx2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Nx2 = UnitsControlNx2.Value;
    }

    private void UnitsControlFx2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Fx2 = UnitsControlFx2.Value;
    }

    private void UnitsControlDx2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Dx2 = UnitsControlDx2.Value;
    }

    private void UnitsControlNy1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Ny1 = UnitsControlNy1.Value;
    }

    private void UnitsControlFy1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Fy1 = UnitsControlFy1.Value;
    }

    private void UnitsControlDy1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Dy1 = UnitsControlDy1.Value;
    }

    private void UnitsControlNy2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Ny2 = UnitsControlNy2.Value;
    }

    private void UnitsControlFy2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Fy2 = UnitsControlFy2.Value;
    }

    private void UnitsControlDy2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Dy2 = UnitsControlDy2.Value;
    }

    private void UnitsControlR_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      // R and Td share the positive-only validation set in the constructor.
      _sec.R = UnitsControlR.Value;
    }

    private void UnitsControlTd_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
    {
      if (_suspendEvents)
      {
        return;
      }

      _sec.Td = UnitsControlTd.Value;
    }
  }
}
