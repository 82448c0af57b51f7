/*
 * A WPF panel edits a rectangular frame section template through its input controls. Init copies
 * the template's dimensions, cover, bar counts and diameters, stirrups and fiber grid counts into
 * the controls. It also fills the material and moment-curvature combo boxes from the model's
 * templates and selects the computational model and hinge type. While Init runs, _suspendEvents is
 * true, so the guarded change handlers do not write back. After Init, the handlers write each edit
 * directly into the shared _sec object, and the geometry and reinforcement handlers redraw
 * SectionView. SetEnabledAdvanced shows or hides the fiber and plastic hinge panels to match the
 * template's section type and hinge type.
 */
using ModelLibrary;
using Objects.Section;
using Objects.Template;
using ResourcesManager;
using UtilityLibrary.Tipi;
using CommonIDEControls.CustomStandard;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IDEcontrols.Sections
{
    /// <summary>
    /// Logica di interazione per RectangularFrameSectionUserControl.xaml
    /// </summary>
    public partial class RectangularFrameSectionUserControl : UserControl
    {
        /// <summary>
        /// Model whose Collections.Templates supplies the combo box entries; set by Init.
        /// </summary>
        private Model _model;
        /// <summary>
        /// Template being edited; every handler writes into this object, and SectionView.Init
        /// receives the same reference for drawing.
        /// </summary>
        private RectangularSectionTemplate _sec;
        /// <summary>
        /// True only inside Init. Handlers that test it skip writing, so loading values into
        /// controls does not echo back into _sec. The computational-model, confined-material,
        /// moment-curvature, radio button and moment-curvature check box handlers do not test it
        /// and still run during Init.
        /// </summary>
        private bool _suspendEvents;

        public RectangularFrameSectionUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reloads the controls from the template and model already stored by an earlier Init(ref,
        /// ref) call; without that call _sec is null and loading fails.
        /// </summary>
        public void Init()
        {
            Init(ref _sec, ref _model);
        }

        /// <summary>
        /// Binds the panel to a section template and model, then loads every control from the
        /// template. It can be called again, because the combo boxes are cleared before they are
        /// refilled. The method stores the template in _sec before anything reads it and sets
        /// _suspendEvents first, so that control assignments do not overwrite template fields with
        /// partly loaded values.
        /// </summary>
        public void Init(ref RectangularSectionTemplate sec, ref Model model)
        {
            _sec = sec;
            SectionView.Init(_sec);

            _model = model;

            // Must be set before any control value is assigned; otherwise each value-changed
            // handler would copy one control's value into _sec while the rest are still stale.
            _suspendEvents = true;


            // The cover controls, the unconfined and reinforcement material boxes and the
            // reinforcement tab are enabled only for reinforced sections;
            // CheckBoxIsReinforced_Checked toggles the same set.
            UnitsControlCsup.IsEnabled = _sec.IsReinforced;
            UnitsControlCinf.IsEnabled = _sec.IsReinforced;
            UnitsControlClat.IsEnabled = _sec.IsReinforced;
            UnitsControlCinf.IsEnabled = _sec.IsReinforced;
            comboBoxUnconfinedMaterial.IsEnabled = _sec.IsReinforced;
            comboBoxReinforcementMaterial.IsEnabled = _sec.IsReinforced;
            TabItemReinforcements.IsEnabled = _sec.IsReinforced;
            tBox01.Text = _sec.Name;
            tBox02.Text = _sec.Description;



            // Set while suspended, so CheckBoxIsReinforced_Checked returns early and the enabled
            // states above stay as computed.
            CheckBoxIsReinforced.IsChecked = _sec.IsReinforced;
            unitsControlB.Value = sec.B;
            unitsControlH.Value = sec.H;
            UnitsControlCsup.Value = sec.Csup;
            UnitsControlCinf.Value = sec.Cinf;
            UnitsControlClat.Value = sec.Clat;

            UnitsControlNsup.Value = sec.Nsup;
            UnitsControlDsup.Value = sec.Dsup;
            UnitsControlNinf.Value = sec.Ninf;
            UnitsControlDinf.Value = sec.Dinf;
            UnitsControlNlat.Value = sec.Nlat;
            UnitsControlDlat.Value = sec.Dlat;
            UnitsControlDStirrups.Value = sec.Ds;
            UnitsControlNHStirrups.Value = sec.Nhb;
            UnitsControlNVStirrups.Value = sec.Nvb;
            UnitsControlShStirrups.Value = sec.Sh;

            unitsControlNy.Value = sec.Ny;
            unitsControlNz.Value = sec.Nz;
           
            ComboBoxItem item;

            // Clearing before the refill keeps repeated Init calls from duplicating entries, and
            // it resets each selection.
            comboBoxConfinedMaterial.Items.Clear();
            comboBoxUnconfinedMaterial.Items.Clear();
            comboBoxReinforcementMaterial.Items.Clear();
            comboBoxMomentCurvatureXY.Items.Clear();
            comboBoxMomentCurvatureXZ.Items.Clear();

            // Each item keeps its template in Tag; the selection handlers later read Tag and cast
            // it to TemplateBase to get the Key. The loop selects the item whose Key matches the
            // stored key. If no key matches, nothing is selected; if several match, the last one
            // wins.
            foreach (var template in model.Collections.Templates.Values.Where(x => PurposeTypeManager.SamePurposeTypeGroupForFrameSection(PurposeTypeEnum.ConfinedMaterial, x.PurposeType)))
            {
                item = new System.Windows.Controls.ComboBoxItem();
                item.Content = template.Name;
                item.Tag = template;
                comboBoxConfinedMaterial.Items.Add(item);
                
                if (template.Key ==_sec.MaterialKey)
                {
                    // Items.Count - 1 is the index of the item just added; for example, a match on
                    // the third listed template gives index 2. The confined-material handler has
                    // no suspend guard, so it writes the same key back into MaterialKey.
                    comboBoxConfinedMaterial.SelectedIndex = comboBoxConfinedMaterial.Items.Count - 1;
                }
            }

            foreach (var template in model.Collections.Templates.Values.Where(x => PurposeTypeManager.SamePurposeTypeGroupForFrameSection(PurposeTypeEnum.ConfinedMaterial, x.PurposeType)))
            {
                item = new System.Windows.Controls.ComboBoxItem();

                item.Content = template.Name;
                item.Tag = template;
                comboBoxUnconfinedMaterial.Items.Add(item);
                if (template.Key == _sec.UnconfinedMaterialKey)
                {
                    comboBoxUnconfinedMaterial.SelectedIndex = comboBoxUnconfinedMaterial.Items.Count - 1;
                }
            }

            foreach (var template in model.Collections.Templates.Values.Where(x => PurposeTypeManager.SamePurposeTypeGroupForFrameSection(PurposeTypeEnum.ReinforcementMaterial, x.PurposeType)))
            {
                item = new System.Windows.Controls.ComboBoxItem();

                item.Content = template.Name;
                item.Tag = template;
                comboBoxReinforcementMaterial.Items.Add(item);
                if (template.Key == _sec.ReinforcementMaterialKey)
                {
                    comboBoxReinforcementMaterial.SelectedIndex = comboBoxReinforcementMaterial.Items.Count - 1;
                }
            }

                // The index mapping is 0 Elastic, 1 Plastic, 2 Fiber, the same as in
                // comboBoxComputationalModel_SelectionChanged. A change of index runs that handler
                // during Init; because events are suspended, its Plastic case keeps the stored
                // FrameType instead of resetting it to M.
                switch (_sec.FrameSectionType)
                {
                    case FrameSectionTypeEnum.Elastic:


                        comboBoxComputationalModel.SelectedIndex = 0;

                        break;

                    case FrameSectionTypeEnum.Plastic:

                        comboBoxComputationalModel.SelectedIndex = 1;

                        // The hinge index mapping is 0 M, 1 MM, 2 NM, 3 NMM.
                        // comboBoxPlasticHinge_SelectionChanged ignores these assignments because
                        // events are suspended.
                        switch (_sec.FrameType)
                        {
                            case FrameTypeEnum.Elastic:
                                break;

                            case FrameTypeEnum.M:

                                comboBoxPlasticHinge.SelectedIndex = 0;
                                break;

                            case FrameTypeEnum.MM:
                                comboBoxPlasticHinge.SelectedIndex = 1;

                                break;

                            case FrameTypeEnum.NM:
                                comboBoxPlasticHinge.SelectedIndex = 2;
                                break;

                            case FrameTypeEnum.NMM:
                                comboBoxPlasticHinge.SelectedIndex = 3;
                                break;
                        }
                        break;

                    case FrameSectionTypeEnum.Fiber:

                        comboBoxComputationalModel.SelectedIndex = 2;

                        break;
                }

                // The check box is set only when the flag is true; a false flag leaves the box as
                // it is. Checking it runs its Checked handler, which writes the flag back and
                // calls SetEnabledAdvanced.
                if (sec.IsNonLinearMomentCurvatureXY) CheckBoxMomentCurvetureXY.IsChecked = true;
                // Checking a radio button runs its Checked handler, which writes the same material
                // type back into _sec and refreshes the advanced panels.
                if (sec.MaterialTypeXY == FrameSectionTemplateMaterialTypeEnum.Material)
                {
                    RadioButtonMaterialXY.IsChecked = true;
                }
                else
                {
                    RadioButtonMomentCurvatureXY.IsChecked = true;
                }

                if (sec.MaterialTypeXZ == FrameSectionTemplateMaterialTypeEnum.Material)
                {
                    RadioButtonMaterialXZ.IsChecked = true;
                }
                else
                {
                    RadioButtonMomentCurvatureXZ.IsChecked = true;
                }

                if (sec.IsNonLinearMomentCurvatureXZ) CheckBoxMomentCurvetureXZ.IsChecked = true;


                // Each moment-curvature template gets two separate ComboBoxItem objects because a
                // WPF element can have only one logical parent, so one item cannot sit in both
                // combo boxes.
                foreach (var template in model.Collections.Templates.Values.Where(x => (x.PurposeType == PurposeTypeEnum.MomentCurvature)))
                {
                    item = new System.Windows.Controls.ComboBoxItem();

                    item.Content = template.Name;
                    item.Tag = template;
                    comboBoxMomentCurvatureXY.Items.Add(item);

                    item = new System.Windows.Controls.ComboBoxItem();

                    item.Content = template.Name;
                    item.Tag = template;
                    comboBoxMomentCurvatureXZ.Items.Add(item);


                    // These boxes' handlers guard only against a null selection, so the selection
                    // made here writes the same key back into _sec.
                    if (template.Key == _sec.MomentCurvatureXYKey) comboBoxMomentCurvatureXY.SelectedIndex = comboBoxMomentCurvatureXY.Items.Count - 1;

                    if (template.Key == _sec.MomentCurvatureXZKey) comboBoxMomentCurvatureXZ.SelectedIndex = comboBoxMomentCurvatureXZ.Items.Count - 1;


                }

                switch (sec.MaterialTypeXY)
                {
                    case FrameSectionTemplateMaterialTypeEnum.Material:

                        RadioButtonMaterialXY.IsChecked = true;
                        break;

                    case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:

                        RadioButtonMomentCurvatureXY.IsChecked = true;
                        break;
                }

                switch (sec.MaterialTypeXZ)
                {
                    case FrameSectionTemplateMaterialTypeEnum.Material:

                        RadioButtonMaterialXZ.IsChecked = true;
                        break;

                    case FrameSectionTemplateMaterialTypeEnum.MomentCurvature:

                        RadioButtonMomentCurvatureXZ.IsChecked = true;
                        break;
                }

            // From here on, edits in the guarded controls flow into _sec.
            _suspendEvents = false;
        }

        /// <summary>
        /// Renames the template and shows the new name. tBox01_TextChanged is not suspended here,
        /// so it copies the same text back into _sec.Name.
        /// </summary>
        public void ChangeNameTemplate(string name)
        {
            _sec.Name = name;
            tBox01.Text = _sec.Name;
        }

        /// <summary>
        /// Combines the results with &amp;= rather than &amp;&amp;, so GetIsValid runs on every
        /// listed control even after a failure, and failText is passed by ref through each call.
        /// For example, if B is invalid and H is valid, res becomes false after B and H is still
        /// checked. Cover, bar and stirrup controls count only for reinforced sections, and Ny and
        /// Nz only for fiber sections. The accumulated failText is not returned.
        /// </summary>
        public bool IsValidated()
        {
            bool res = true;

            string failText = "";

            res &= unitsControlB.GetIsValid("B", ref failText);
            res &= unitsControlH.GetIsValid("H", ref failText);

            if (_sec.IsReinforced)
            {
                res &= UnitsControlCsup.GetIsValid("Csup", ref failText);
                res &= UnitsControlCinf.GetIsValid("Cinf", ref failText);
                res &= UnitsControlClat.GetIsValid("Clat", ref failText);

                res &= UnitsControlNsup.GetIsValid("Nsup", ref failText);
                res &= UnitsControlDsup.GetIsValid("", ref failText);
                res &= UnitsControlNinf.GetIsValid("", ref failText);
                res &= UnitsControlDinf.GetIsValid("", ref failText);
                res &= UnitsControlNlat.GetIsValid("", ref failText);
                res &= UnitsControlDlat.GetIsValid("", ref failText);
                res &= UnitsControlDStirrups.GetIsValid("", ref failText);
                res &= UnitsControlNHStirrups.GetIsValid("", ref failText);
                res &= UnitsControlNVStirrups.GetIsValid("", ref failText);
                res &= UnitsControlShStirrups.GetIsValid("", ref failText);
            }

            if (_sec.FrameSectionType == FrameSectionTypeEnum.Fiber)
            {
                res &= unitsControlNy.GetIsValid("", ref failText);
                res &= unitsControlNz.GetIsValid("", ref failText);
            }

            return res;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The null check covers TextChanged events raised before Init has bound a template.
        /// </summary>
        private void tBox01_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents) return;

            if (_sec != null)
            {
                _sec.Name = tBox01.Text;
            }
        }

        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents) return;

            if (_sec != null)
            {
                _sec.Description = tBox02.Text;
            }
        }

        /// <summary>
        /// InvalidateVisual asks WPF for a new render pass, so SectionView redraws with the new
        /// width; the H handler does the same for the height.
        /// </summary>
        private void unitsControlB_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.B = unitsControlB.Value;
            SectionView.InvalidateVisual();
        }

        private void unitsControlH_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.H = unitsControlH.Value;
            SectionView.InvalidateVisual();
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer with halves going to even (2.5 gives 2,
        /// 3.5 gives 4) and throws OverflowException outside the Int32 range. The fiber counts do
        /// not trigger a redraw.
        /// </summary>
        private void unitsControlNy_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Ny = Convert.ToInt32(unitsControlNy.Value);
        }

        private void unitsControlNz_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Nz = Convert.ToInt32(unitsControlNz.Value);
        }

        /// <summary>
        /// Reads the selection from sender rather than a named box, so it works for any combo whose
        /// items carry a template in Tag.
        /// </summary>
        private void comboBoxMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _sec.MaterialKey = ((Objects.Template.TemplateBase)((ComboBoxItem)((ComboBox)sender).SelectedItem).Tag).Key;
        }

        private void comboBoxMomentCurvatureXY_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem becomes null when Init clears the items, so the handler returns then
            // instead of casting null.
            if (((ComboBox)sender).SelectedItem == null) return;
            _sec.MomentCurvatureXYKey = ((Objects.Template.TemplateBase)((ComboBoxItem)((ComboBox)sender).SelectedItem).Tag).Key;
        }

        private void comboBoxMomentCurvatureXZ_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).SelectedItem == null) return;
            _sec.MomentCurvatureXZKey = ((Objects.Template.TemplateBase)((ComboBoxItem)((ComboBox)sender).SelectedItem).Tag).Key;
        }

        /// <summary>
        /// The hinge radio handlers only set FrameType; unlike
        /// comboBoxPlasticHinge_SelectionChanged, they do not call SetEnabledAdvanced.
        /// </summary>
        private void RadioButtonM_Checked(object sender, RoutedEventArgs e)
        {
            _sec.FrameType = FrameTypeEnum.M;
        }

        private void RadioButtonFiber_Checked(object sender, RoutedEventArgs e)
        {
            _sec.FrameSectionType = FrameSectionTypeEnum.Fiber;
            SetEnabledAdvanced();
        }

        private void RadioButtonPlastic_Checked(object sender, RoutedEventArgs e)
        {
            _sec.FrameSectionType = FrameSectionTypeEnum.Plastic;
            SetEnabledAdvanced();
        }

        /// <summary>
        /// FrameType is reset to Elastic together with the section type, so SetEnabledAdvanced and
        /// later code see no hinge.
        /// </summary>
        private void RadioButtonElastic_Checked(object sender, RoutedEventArgs e)
        {
            _sec.FrameSectionType = FrameSectionTypeEnum.Elastic;
            _sec.FrameType = FrameTypeEnum.Elastic;

            SetEnabledAdvanced();
        }

        private void RadioButtonMM_Checked(object sender, RoutedEventArgs e)
        {
            _sec.FrameType = FrameTypeEnum.MM;
        }

        private void RadioButtonNM_Checked(object sender, RoutedEventArgs e)
        {
            _sec.FrameType = FrameTypeEnum.NM;
        }

        private void RadioButtonNMM_Checked(object sender, RoutedEventArgs e)
        {
            _sec.FrameType = FrameTypeEnum.NMM;
        }

        /// <summary>
        /// Casting IsChecked from bool? to bool throws InvalidOperationException when the box is
        /// indeterminate.
        /// </summary>
        private void CheckBoxMomentCurvetureXY_Checked(object sender, RoutedEventArgs e)
        {
            _sec.IsNonLinearMomentCurvatureXY = (bool)CheckBoxMomentCurvetureXY.IsChecked;
            SetEnabledAdvanced();
        }

        private void CheckBoxMomentCurvetureXZ_Checked(object sender, RoutedEventArgs e)
        {
            _sec.IsNonLinearMomentCurvatureXZ = (bool)CheckBoxMomentCurvetureXZ.IsChecked;
            SetEnabledAdvanced();
        }

        /// <summary>
        /// SetEnabledAdvanced may set IsChecked = true on this already checked radio; an unchanged
        /// dependency property raises no new Checked event, so this does not loop.
        /// </summary>
        private void RadioButtonMaterialXY_Checked(object sender, RoutedEventArgs e)
        {
            _sec.MaterialTypeXY = FrameSectionTemplateMaterialTypeEnum.Material;
            SetEnabledAdvanced();
        }

        private void RadioButtonMomentCurvatureXY_Checked(object sender, RoutedEventArgs e)
        {
            _sec.MaterialTypeXY = FrameSectionTemplateMaterialTypeEnum.MomentCurvature;
            SetEnabledAdvanced();
        }

        private void RadioButtonMaterialXZ_Checked(object sender, RoutedEventArgs e)
        {
            _sec.MaterialTypeXZ = FrameSectionTemplateMaterialTypeEnum.Material;
            SetEnabledAdvanced();
        }

        private void RadioButtonMomentCurvatureXZ_Checked(object sender, RoutedEventArgs e)
        {
            _sec.MaterialTypeXZ = FrameSectionTemplateMaterialTypeEnum.MomentCurvature;
            SetEnabledAdvanced();
        }

        /// <summary>
        /// Sets panel visibility from _sec, not from the controls: Elastic hides both panels, Fiber
        /// shows only the fiber panel, and Plastic shows the hinge panel. Only the M hinge shows
        /// GridPlasticM, with one set of controls per plane. For example, with Plastic, M, a true
        /// XY non-linear flag and MaterialTypeXY set to MomentCurvature, both XY radios and the XY
        /// moment-curvature box are enabled. Hidden keeps the layout space, unlike Collapsed.
        /// </summary>
        private void SetEnabledAdvanced()
        {
            switch (_sec.FrameSectionType)
            {
                case FrameSectionTypeEnum.Elastic:
                    borderFiber.Visibility = Visibility.Hidden;
                    borderPlasticHinge.Visibility = Visibility.Hidden;
                    return;
                case FrameSectionTypeEnum.Plastic:
                    borderFiber.Visibility = Visibility.Hidden;
                    borderPlasticHinge.Visibility = Visibility.Visible;

                    switch (_sec.FrameType)
                    {
                        case FrameTypeEnum.Elastic:
                            GridPlasticM.Visibility = Visibility.Hidden;
                            return;
                        case FrameTypeEnum.M:
                            GridPlasticM.Visibility = Visibility.Visible;

                            // With the non-linear flag off, both radios and the combo for that
                            // plane are disabled. With it on, the combo is enabled only when
                            // MomentCurvature is the chosen material type.
                            if (_sec.IsNonLinearMomentCurvatureXY)
                            {
                                RadioButtonMaterialXY.IsEnabled = true;
                                RadioButtonMomentCurvatureXY.IsEnabled = true;
                                if (_sec.MaterialTypeXY == FrameSectionTemplateMaterialTypeEnum.Material)
                                {
                                    RadioButtonMaterialXY.IsChecked = true;
                                    comboBoxMomentCurvatureXY.IsEnabled = false;
                                }
                                else
                                {
                                    RadioButtonMomentCurvatureXY.IsChecked = true;
                                    comboBoxMomentCurvatureXY.IsEnabled = true;
                                }
                            }
                            else
                            {
                                RadioButtonMaterialXY.IsEnabled = false;
                                RadioButtonMomentCurvatureXY.IsEnabled = false;
                                comboBoxMomentCurvatureXY.IsEnabled = false;
                            }
                            if (_sec.IsNonLinearMomentCurvatureXZ)
                            {
                                RadioButtonMaterialXZ.IsEnabled = true;
                                RadioButtonMomentCurvatureXZ.IsEnabled = true;
                                if (_sec.MaterialTypeXZ == FrameSectionTemplateMaterialTypeEnum.Material)
                                {
                                    RadioButtonMaterialXZ.IsChecked = true;
                                    comboBoxMomentCurvatureXZ.IsEnabled = false;
                                }
                                else
                                {
                                    RadioButtonMomentCurvatureXZ.IsChecked = true;
                                    comboBoxMomentCurvatureXZ.IsEnabled = true;
                                }
                            }
                            else
                            {
                                RadioButtonMaterialXZ.IsEnabled = false;
                                RadioButtonMomentCurvatureXZ.IsEnabled = false;
                                comboBoxMomentCurvatureXZ.IsEnabled = false;
                            }
                            return;
                        case FrameTypeEnum.MM:
                            GridPlasticM.Visibility = Visibility.Hidden;
                            return;
                        case FrameTypeEnum.NM:
                            GridPlasticM.Visibility = Visibility.Hidden;
                            return;
                        case FrameTypeEnum.NMM:
                            GridPlasticM.Visibility = Visibility.Hidden;
                            return;
                    }
                    // Reached only when FrameType is none of the listed hinge values.
                    break;
                case FrameSectionTypeEnum.Fiber:
                    borderFiber.Visibility = Visibility.Visible;
                    borderPlasticHinge.Visibility = Visibility.Hidden;
                    return;

            }
        }

        /// <summary>
        /// This handler has no suspend guard, so it also runs when Init sets the index. Elastic and
        /// Fiber force FrameType to Elastic. Plastic resets the hinge to M only for a user change,
        /// so a stored NM survives loading, while a user switching to Plastic starts at M.
        /// </summary>
        private void comboBoxComputationalModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (comboBoxComputationalModel.SelectedIndex)
            {
                case 0:
                    _sec.FrameSectionType = FrameSectionTypeEnum.Elastic;
                    _sec.FrameType = FrameTypeEnum.Elastic;
                    break;

                case 1:
                    _sec.FrameSectionType = FrameSectionTypeEnum.Plastic;
                    if (!_suspendEvents) _sec.FrameType = FrameTypeEnum.M;
                    break;

                case 2:


                    _sec.FrameSectionType = FrameSectionTypeEnum.Fiber;
                    _sec.FrameType = FrameTypeEnum.Elastic;
                    break;
            }

            // Syncs the hinge combo with FrameType. Outside Init, this runs
            // comboBoxPlasticHinge_SelectionChanged, which writes the same FrameType back.
            if (_sec.FrameType != FrameTypeEnum.Elastic)
            {
                switch (_sec.FrameType)
                {
                    case FrameTypeEnum.M:

                        comboBoxPlasticHinge.SelectedIndex = 0;
                        break;

                    case FrameTypeEnum.MM:
                        comboBoxPlasticHinge.SelectedIndex = 1;

                        break;

                    case FrameTypeEnum.NM:
                        comboBoxPlasticHinge.SelectedIndex = 2;
                        break;

                    case FrameTypeEnum.NMM:
                        comboBoxPlasticHinge.SelectedIndex = 3;
                        break;
                }
            }
            SetEnabledAdvanced();
        }

        /// <summary>
        /// A SelectedIndex of -1 matches no case and leaves FrameType unchanged, but the panels are
        /// still refreshed.
        /// </summary>
        private void comboBoxPlasticHinge_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_suspendEvents || _sec == null) return;

            switch (comboBoxPlasticHinge.SelectedIndex)
            {
                case 0:
                    _sec.FrameType = FrameTypeEnum.M;
                    break;
                case 1:
                    _sec.FrameType = FrameTypeEnum.MM;
                    break;

                case 2:
                    _sec.FrameType = FrameTypeEnum.NM;
                    break;

                case 3:
                    _sec.FrameType = FrameTypeEnum.NMM;
                    break;
            }
            
            SetEnabledAdvanced();
        }

        /// <summary>
        /// Not guarded by _suspendEvents, so the selection made during Init writes the loaded key
        /// back into MaterialKey.
        /// </summary>
        private void comboBoxConfinedMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxConfinedMaterial.SelectedItem == null) return;
            _sec.MaterialKey = ((Objects.Template.TemplateBase)((ComboBoxItem)comboBoxConfinedMaterial.SelectedItem).Tag).Key;
        }

        /// <summary>
        /// Guarded by _suspendEvents, so the selection made during Init does not change
        /// UnconfinedMaterialKey.
        /// </summary>
        private void comboBoxUnconfinedMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.UnconfinedMaterialKey = ((Objects.Template.TemplateBase)((ComboBoxItem)comboBoxUnconfinedMaterial.SelectedItem).Tag).Key; 
        }

        private void comboBoxReinforcementMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.ReinforcementMaterialKey = ((Objects.Template.TemplateBase)((ComboBoxItem)comboBoxReinforcementMaterial.SelectedItem).Tag).Key;
        }

        /// <summary>
        /// The count is rounded by Convert.ToInt32 (halves to even) before it is stored, then the
        /// section drawing is refreshed; the other count handlers below work the same way.
        /// </summary>
        private void UnitsControlNsup_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Nsup = Convert.ToInt32(UnitsControlNsup.Value);
            SectionView.InvalidateVisual();
        }

        private void UnitsControlDsup_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Dsup = UnitsControlDsup.Value;
            SectionView.InvalidateVisual();
        }

        private void UnitsControlDlat_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Dlat = UnitsControlDlat.Value;
            SectionView.InvalidateVisual();
        }

        private void UnitsControlNlat_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Nlat = Convert.ToInt32(UnitsControlNlat.Value);
            SectionView.InvalidateVisual();
        }

        private void UnitsControlDStirrups_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Ds = UnitsControlDStirrups.Value;
            SectionView.InvalidateVisual();
        }

        private void UnitsControlShStirrups_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Sh = UnitsControlShStirrups.Value;
            SectionView.InvalidateVisual();
        }

        private void UnitsControlNHStirrups_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Nhb = Convert.ToInt32(UnitsControlNHStirrups.Value);
            SectionView.InvalidateVisual();
        }

        private void UnitsControlNVStirrups_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Nvb = Convert.ToInt32(UnitsControlNVStirrups.Value);
            SectionView.InvalidateVisual();
        }

        private void UnitsControlNinf_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Ninf = Convert.ToInt32(UnitsControlNinf.Value);
            SectionView.InvalidateVisual();
        }

        private void UnitsControlDinf_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Dinf = UnitsControlDinf.Value;
            SectionView.InvalidateVisual();
        }

        private void UnitsControlCsup_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Csup = UnitsControlCsup.Value;
            SectionView.InvalidateVisual();
        }

        private void UnitsControlCinf_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Cinf = UnitsControlCinf.Value;
            SectionView.InvalidateVisual();
        }

        private void UnitsControlClat_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.Clat = UnitsControlClat.Value;
            SectionView.InvalidateVisual();
        }

        /// <summary>
        /// Applies the same enabled set as Init to match the new flag and redraws the section; the
        /// cover and bar values already entered stay in _sec.
        /// </summary>
        private void CheckBoxIsReinforced_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _sec.IsReinforced = (bool)CheckBoxIsReinforced.IsChecked;
            
            UnitsControlCsup.IsEnabled = _sec.IsReinforced;
            UnitsControlCinf.IsEnabled = _sec.IsReinforced;
            UnitsControlClat.IsEnabled = _sec.IsReinforced;
            UnitsControlCinf.IsEnabled = _sec.IsReinforced;
            comboBoxUnconfinedMaterial.IsEnabled = _sec.IsReinforced;
            comboBoxReinforcementMaterial.IsEnabled = _sec.IsReinforced;
            TabItemReinforcements.IsEnabled = _sec.IsReinforced;

            SectionView.InvalidateVisual();
        }

        /// <summary>
        /// Returns the zero-based index of the selected tab in TabControl1, or -1 when no tab is
        /// selected.
        /// </summary>
        internal int GetIdScheda()
        {
            return TabControl1.SelectedIndex;
        }
    }
}
