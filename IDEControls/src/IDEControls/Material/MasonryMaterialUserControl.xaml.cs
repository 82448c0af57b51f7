/*
 * Edits one MasonryMaterial through a WPF form that has two modes. In simple mode the user picks a
 * masonry typology, a knowledge level, min/average/max settings and corrective options; each
 * change is written to the material, recomputed with SetValuesInSimpleMode and redrawn by
 * InitSimpleMode. In advanced mode the rocking, shear and sliding inputs write straight into the
 * material. After each such edit the form refreshes which dependent inputs are visible, the
 * pictures of the laws and the strain ranges of the preview graphs. Init must run before anything
 * else, because the handlers use _masonry directly, and _suspendEvents stops guarded handlers from
 * writing back while code fills controls.
 */
using CommonIDEControls.CustomStandard;
using EventLoggerAndDebug;
using IDEcontrols.CustomStandard;
using Objects.Material;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace IDEcontrols.Material
{
    /// <summary>
    /// Interaction logic for MasonryMaterialUserControl.xaml
    /// </summary>
    public partial class MasonryMaterialUserControl : UserControl
    {

        #region Private Variables

        //Dati
        private MasonryMaterial _masonry;

        // variabili di stato
        private bool _suspendEvents;
        /// <summary>
        /// When false, the UpdatePreview methods collapse the graph columns and hide the preview
        /// controls instead of drawing stress-strain curves; Init sets it and Init() passes it back
        /// unchanged.
        /// </summary>
        private bool _showPreview;
        /// <summary>
        /// Set by Init. SetAllReadOnly and the SetControls methods turn it into IsReadOnly or
        /// IsEnabled on the individual inputs, so it has to be stored before those run.
        /// </summary>
        private bool _IsReadOnly;

        #endregion

        #region Init

        /// <summary>
        /// Constructor
        /// </summary>
        public MasonryMaterialUserControl()
        {
            // InitializeComponent only builds the XAML tree. _masonry stays null until Init runs,
            // and the handlers, ChangeNameTemplate and IsValidated all use it without a null
            // check, except tBox02_TextChanged.
            InitializeComponent();
        }

        /// <summary>
        /// Writes the new name to the material and to the name box so the two stay in step;
        /// _masonry must already have been set by Init.
        /// </summary>
        internal void ChangeNameTemplate(string name)
        {
            _masonry.Name = name;
            tBox01.Text = name;
        }

        /// <summary>
        /// Rebuilds the whole form from the stored material and flags. It reopens the tab that is
        /// selected now, through GetIdScheda, instead of the first one.
        /// </summary>
        public void Init()
        {
            // Passing the field by ref hands the same reference to the overload, which then
            // assigns _masonry to itself.
            Init(ref _masonry, _IsReadOnly, GetIdScheda(), _showPreview);

        }

        /// <summary>
        /// Binds the control to a material, and the order of steps matters. The advanced tabs are
        /// filled for every material; only after that does a simple-mode material recompute its
        /// values and switch the view. _suspendEvents is a plain bool, not a counter:
        /// InitAdvancedMode and InitSimpleMode each set it back to false when they return, so from
        /// that point the rest of Init runs with event handlers live.
        /// </summary>
        public void Init(ref MasonryMaterial masonry, bool IsReadOnly, int idScheda, bool showPreview)
        {
            _suspendEvents = true;

            _showPreview = showPreview;

            //Recupera dati
            _masonry = masonry;

            // Must be stored before InitAdvancedMode, because the SetControlsShearEnabled and
            // SetControlsSlidingEnabled calls inside it set IsEnabled from this flag.
            _IsReadOnly = IsReadOnly;
            
            // Setting tBox02.Text raises tBox02_TextChanged, which writes the same text back into
            // Description; the material is already assigned, so its null check passes.
            tBox01.Text = _masonry.Name;
            tBox02.Text = _masonry.Description;

            // MODALITA' ADVANCED:
            InitAdvancedMode(idScheda);

            // se material è stato creato in modalità SemplificataDefinizione
            // modalità semplificata
            if (masonry.SimpleMode)
            {
                // Recomputes the design values from the typology, knowledge level and corrective
                // options, so InitSimpleMode reads derived numbers into the form and not stale
                // advanced ones.
                _masonry.SetValuesInSimpleMode();
                InitSimpleMode();

                // The handler toggles visibility instead of setting it. The
                // corrective-coefficients panel therefore ends up in the opposite state to the one
                // it had before this call. Null sender and args are enough because the handler
                // uses neither.
                ButtonShowCorrectiveCoefficients_Click(null, null);
            }

            if (_IsReadOnly)
            {
                // Reached only for read-only use. The nested Init methods have already cleared
                // _suspendEvents by this point, so the IsEnabled and IsReadOnly changes are made
                // with handlers live.
                SetAllReadOnly();
            }

            // Leaves handlers enabled for user edits, whether or not the nested calls above had
            // already enabled them.
            _suspendEvents = false;
        }


        /// <summary>
        /// Refreshes every simple-mode control from _masonry. Each simple-mode handler calls it
        /// right after SetValuesInSimpleMode. It raises _suspendEvents while it writes, so the
        /// guarded radio, check box and knowledge-level handlers do not write values back and
        /// recurse. It clears the flag at the end, even if the caller had set it.
        /// </summary>
        private void InitSimpleMode()
        {
            _suspendEvents = true;

            // Simple mode hides the advanced tab control and shows the simple panel;
            // InitAdvancedMode does the reverse.
            tabControl1.Visibility = Visibility.Collapsed;
            StackPanelSimpleMode.Visibility = Visibility.Visible;

            // Thickness is shown but locked in simple mode. InitAdvancedMode unlocks it, and
            // SetAllReadOnly overrides both from _IsReadOnly.
            unitsControlW.Value = _masonry.w;
            unitsControlW.IsReadOnly = true;

            // Runs while suspended, so any radio Checked or Unchecked handler this raises returns
            // at once instead of asking for confirmation.
            RadioButtonSimple.IsChecked = true;

            // TIPOLOGIE
            ExistentMasonryTypology tmaterial = _masonry.existentMasonryMaterial;
            // Maps the typology enum to a combo index. Indices 0 to 10 are the NTC08 typologies
            // and 11 to 18 the NTC18 ones; the order must match the reverse table in
            // ComboBoxTypology_SelectionChanged. A typology with no case leaves the combo and
            // description unchanged. Assigning SelectedIndex raises SelectionChanged only when the
            // index really changes. That handler has no _suspendEvents test, so it recomputes,
            // re-enters InitSimpleMode and overwrites Description.
            switch (tmaterial)
            {
                case ExistentMasonryTypology.MuraturaPietrameDisordinataNTC08:
                    ComboBoxTypology.SelectedIndex = 0;
                    TextBlockDescription.Text = "Muratura in pietrame disordinata (ciottoli, pietre erratiche e irregolari)";
                    break;
                case ExistentMasonryTypology.MuraturaConciSbozzatiNTC08:
                    ComboBoxTypology.SelectedIndex = 1;
                    TextBlockDescription.Text = "Muratura a conci sbozzati, con paramento di limitato spessore e nucleo interno";
                    break;
                case ExistentMasonryTypology.MuraturaPietraSpaccoNTC08:
                    ComboBoxTypology.SelectedIndex = 2;
                    TextBlockDescription.Text = "Muratura in pietre a spacco con buona tessitura";
                    break;
                case ExistentMasonryTypology.MuraturaConciPietraTeneraNTC08:
                    ComboBoxTypology.SelectedIndex = 3;
                    TextBlockDescription.Text = "Muratura a conci di pietra tenera (tufo, calcarenite, ecc.)";
                    break;
                case ExistentMasonryTypology.MuraturaBlocchiLapideiNTC08:
                    ComboBoxTypology.SelectedIndex = 4;
                    TextBlockDescription.Text = "Muratura a blocchi lapidei squadrati";
                    break;
                case ExistentMasonryTypology.MuraturaMattoniPieniNTC08:
                    ComboBoxTypology.SelectedIndex = 5;
                    TextBlockDescription.Text = "Muratura in mattoni pieni e malta di calce ";
                    break;
                case ExistentMasonryTypology.MuraturaMattoniSemipieniNTC08:
                    ComboBoxTypology.SelectedIndex = 6;
                    TextBlockDescription.Text = "Muratura in mattoni semipieni con malta cementizia (es.: doppio UNI foratura \u0011< 40%)";
                    break;
                case ExistentMasonryTypology.MuraturaBlocchiLateriziSemipieniNTC08:
                    ComboBoxTypology.SelectedIndex = 7;
                    TextBlockDescription.Text = "Muratura in blocchi laterizi semipieni (perc. foratura < 45%)";
                    break;
                case ExistentMasonryTypology.MuraturaBlocchiLateriziSemipieniGiuntiSeccoNTC08:
                    ComboBoxTypology.SelectedIndex = 8;
                    TextBlockDescription.Text = "Muratura in blocchi laterizi semipieni, con giunti verticali a secco (perc. foratura < 45%) ";
                    break;
                case ExistentMasonryTypology.MuraturaBlocchiCalcestruzzoNTC08:
                    ComboBoxTypology.SelectedIndex = 9;
                    TextBlockDescription.Text = "Muratura in blocchi di calcestruzzo o argilla espansa (perc. foratura tra 45% e 65%)";
                    break;
                case ExistentMasonryTypology.MuraturaBlcocchiCalcestruzzoSemipieniNTC08:
                    ComboBoxTypology.SelectedIndex = 10;
                    TextBlockDescription.Text = "Muratura in blocchi di calcestruzzo semipieni (foratura < 45%)";
                    break;
                // The NTC18 typologies start here, at indices 11 to 18. Several have the same
                // description text as NTC08 entries but map to distinct enum values.
                case ExistentMasonryTypology.MuraturaPietrameDisordinataNTC18:
                    ComboBoxTypology.SelectedIndex = 11;
                    TextBlockDescription.Text = "Muratura in pietrame disordinata (ciottoli, pietre erratiche e irregolari)";
                    break;
                case ExistentMasonryTypology.MuraturaConciSbozzatiNTC18:
                    ComboBoxTypology.SelectedIndex = 12;
                    TextBlockDescription.Text = "Muratura a conci sbozzati, con paramenti di spessore disomogeneo";
                    break;
                case ExistentMasonryTypology.MuraturaPietraSpaccoNTC18:
                    ComboBoxTypology.SelectedIndex = 13;
                    TextBlockDescription.Text = "Muratura in pietre a spacco con buona tessitura";
                    break;
                case ExistentMasonryTypology.MuraturaIrregolarePietraTeneraNTC18:
                    ComboBoxTypology.SelectedIndex = 14;
                    TextBlockDescription.Text = "Muratura irregolare di pietra tenera (tufo, calcarenite, ecc.)";
                    break;
                case ExistentMasonryTypology.MuraturaConciRegolariPietraTeneraNTC18:
                    ComboBoxTypology.SelectedIndex = 15;
                    TextBlockDescription.Text = "Muratura a conci regolari di pietra tenera (tufo, calcarenite, ecc.)";
                    break;
                case ExistentMasonryTypology.MuraturaBlocchiLapideiNTC18:
                    ComboBoxTypology.SelectedIndex = 16;
                    TextBlockDescription.Text = "Muratura a blocchi lapidei squadrati";
                    break;
                case ExistentMasonryTypology.MuraturaMattoniPieniNTC18:
                    ComboBoxTypology.SelectedIndex = 17;
                    TextBlockDescription.Text = "Muratura in mattoni pieni e malta di calce ";
                    break;
                case ExistentMasonryTypology.MuraturaMattoniSemipieniNTC18:
                    ComboBoxTypology.SelectedIndex = 18;
                    TextBlockDescription.Text = "Muratura in mattoni semipieni con malta cementizia (es.: doppio UNI foratura \u0011< 40%)";
                    break;
            }

            // fc LC
            LivelloConoscenza lc = _masonry.LC;
            // Maps the knowledge level to a combo index. Setting it raises
            // ComboBoxLC_SelectionChanged, which returns at once only while _suspendEvents is
            // still true at this point.
            switch (lc)
            {
                case LivelloConoscenza.LC1:
                    ComboBoxLC.SelectedIndex = 0;
                    break;
                case LivelloConoscenza.LC2:
                    ComboBoxLC.SelectedIndex = 1;
                    break;
                case LivelloConoscenza.LC3:
                    ComboBoxLC.SelectedIndex = 2;
                    break;
            }

            // Two separate three-way settings are restored: ValueSetting into the first radio
            // group and ValueSettingStrength into the Strength group. The variable val is reused
            // for both.
            ValueSettingEnum val = _masonry.ValueSetting;
            switch (val)
            {
                case ValueSettingEnum.Min:
                    RadioButtonMinProperties.IsChecked = true;
                    break;
                case ValueSettingEnum.Med:
                    RadioButtonAverageProperties.IsChecked = true;
                    break;
                case ValueSettingEnum.Max:
                    RadioButtonMaxProperties.IsChecked = true;
                    break;
            }


            val = _masonry.ValueSettingStrength;
            switch (val)
            {
                case ValueSettingEnum.Min:
                    RadioButtonMinPropertiesStrength.IsChecked = true;
                    break;
                case ValueSettingEnum.Med:
                    RadioButtonAveragePropertiesStrength.IsChecked = true;
                    break;
                case ValueSettingEnum.Max:
                    RadioButtonMaxPropertiesStrength.IsChecked = true;
                    break;
            }

            // COEFFICIENTI CORRETTIVI
            if (_masonry.MaltaValue < 0) StackPanelMaltaBuona.Visibility = Visibility.Collapsed;
            else StackPanelMaltaBuona.Visibility = Visibility.Visible;
            // All nine corrective options follow the rule started with MaltaValue just above: a
            // value below zero collapses the option's row, and zero or more shows it. The check
            // box and label in a collapsed row are still filled below.
            if (_masonry.GiuntiValue < 0) StackPanelGiuntiSottili.Visibility = Visibility.Collapsed;
            else StackPanelGiuntiSottili.Visibility = Visibility.Visible;
            if (_masonry.RicorsiValue < 0) StackPanelRicorsi.Visibility = Visibility.Collapsed;
            else StackPanelRicorsi.Visibility = Visibility.Visible;
            if (_masonry.ConnessioniValue < 0) StackPanelConnessioniTrasversali.Visibility = Visibility.Collapsed;
            else StackPanelConnessioniTrasversali.Visibility = Visibility.Visible;
            if (_masonry.NucleoValue < 0) StackPanelNucleoScadente.Visibility = Visibility.Collapsed;
            else StackPanelNucleoScadente.Visibility = Visibility.Visible;
            if (_masonry.IniezioniValue < 0) StackPanelIniezione.Visibility = Visibility.Collapsed;
            else StackPanelIniezione.Visibility = Visibility.Visible;
            if (_masonry.IntonacoValue < 0) StackPanelIntonacoArmato.Visibility = Visibility.Collapsed;
            else StackPanelIntonacoArmato.Visibility = Visibility.Visible;
            if (_masonry.DiatoniValue < 0) StackPanelDiatoni.Visibility = Visibility.Collapsed;
            else StackPanelDiatoni.Visibility = Visibility.Visible;
            if (_masonry.RistilaturaValue < 0) StackPanelRistilatura.Visibility = Visibility.Collapsed;
            else StackPanelRistilatura.Visibility = Visibility.Visible;

            // Check box states and coefficient labels come straight from the material. The Checked
            // handlers these assignments raise test _suspendEvents. The labels use ToString, so
            // decimals follow the current culture.
            CheckBoxMaltaBuona.IsChecked = _masonry.Malta;
            LabelMaltaBuonaValue.Content = _masonry.MaltaValue.ToString();
            CheckBoxGiuntiSottili.IsChecked = _masonry.Giunti;
            LabelGiuntiSottili.Content = _masonry.GiuntiValue.ToString();
            // The thin-joints option has a second figure, a shear strength value computed by the
            // material, which is shown in its own label.
            LabelGiuntiSottiliShearStrengthValue.Content = _masonry.GetGiuntiSottiliShearStrengthValue().ToString();
            CheckBoxRicorsi.IsChecked = _masonry.Ricorsi;
            LabelRicorsiValue.Content = _masonry.RicorsiValue.ToString();
            CheckBoxConnessioniTrasversali.IsChecked = _masonry.Connessioni;
            LabelConnessioniTrasversaliValue.Content = _masonry.ConnessioniValue.ToString();
            CheckBoxNucleoScadente.IsChecked = _masonry.Nucleo;
            LabelNucleoScadenteValue.Content = _masonry.NucleoValue.ToString();
            CheckBoxIniezione.IsChecked = _masonry.Iniezioni;
            LabelIniezioneValue.Content = _masonry.IniezioniValue.ToString();
            CheckBoxIntonacoArmato.IsChecked = _masonry.Intonaco;
            LabelIntonacoArmatoValue.Content = _masonry.IntonacoValue.ToString();
            CheckBoxDiatoni.IsChecked = _masonry.Diatoni;
            LabelDiatoniValue.Content = _masonry.DiatoniValue.ToString();
            CheckBoxRistilatura.IsChecked = _masonry.Ristilatura;
            LabelRistilaturaValue.Content = _masonry.RistilaturaValue.ToString();
            // True when the nine coefficient values add up to -9, for example when each of them is
            // -1. In that case the "no corrective coefficients" label is shown.
            bool isDefaultMode = (_masonry.MaltaValue + _masonry.GiuntiValue + _masonry.RicorsiValue + _masonry.ConnessioniValue +
                                  _masonry.NucleoValue + _masonry.IniezioniValue + _masonry.IntonacoValue + _masonry.DiatoniValue +
                                  _masonry.RistilaturaValue == -9);
            if (isDefaultMode) LabelNoCorrectiveCoefficients.Visibility = Visibility.Visible;
            else LabelNoCorrectiveCoefficients.Visibility = Visibility.Collapsed;

            // Rebuilt last, after the material has been recomputed and the controls filled, so the
            // list shows the same values as the form.
            UpdateListViewCoefficients();

            _suspendEvents = false;
        }

        /// <summary>
        /// Switches the corrective-coefficients panel between Collapsed and Visible. Any other
        /// state, such as Hidden, counts as not collapsed and becomes Collapsed.
        /// </summary>
        private void ButtonShowCorrectiveCoefficients_Click(object sender, RoutedEventArgs e)
        {
            if (StackPanelCorrectiveCoefficients.Visibility == Visibility.Collapsed)
            {
                StackPanelCorrectiveCoefficients.Visibility = Visibility.Visible;
            }
            else
            {
                StackPanelCorrectiveCoefficients.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Stores the chosen typology, sets the code reference label and rebuilds the simple view.
        /// There is no _suspendEvents test, so it also runs when InitSimpleMode moves the combo. A
        /// SelectedIndex of -1 matches no case and keeps the previous typology, but the recompute
        /// and redraw still happen.
        /// </summary>
        private void ComboBoxTypology_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The raw index is used, so the item order in the XAML combo defines the mapping.
            int index = ComboBoxTypology.SelectedIndex;

            // Maps the combo index back to the typology enum, the inverse of the switch in
            // InitSimpleMode. A new typology needs the same index in both places.
            switch (index)
            {
                case 0:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaPietrameDisordinataNTC08;
                    break;
                case 1:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaConciSbozzatiNTC08;
                    break;
                case 2:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaPietraSpaccoNTC08;
                    break;
                case 3:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaConciPietraTeneraNTC08;
                    break;
                case 4:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaBlocchiLapideiNTC08;
                    break;
                case 5:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaMattoniPieniNTC08;
                    break;
                case 6:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaMattoniSemipieniNTC08;
                    break;
                case 7:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaBlocchiLateriziSemipieniNTC08;
                    break;
                case 8:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaBlocchiLateriziSemipieniGiuntiSeccoNTC08;
                    break;
                case 9:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaBlocchiCalcestruzzoNTC08;
                    break;
                case 10:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaBlcocchiCalcestruzzoSemipieniNTC08;
                    break;
                case 11:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaPietrameDisordinataNTC18;
                    break;
                case 12:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaConciSbozzatiNTC18;
                    break;
                case 13:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaPietraSpaccoNTC18;
                    break;
                case 14:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaIrregolarePietraTeneraNTC18;
                    break;
                case 15:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaConciRegolariPietraTeneraNTC18;
                    break;
                case 16:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaBlocchiLapideiNTC18;
                    break;
                case 17:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaMattoniPieniNTC18;
                    break;
                case 18:
                    _masonry.existentMasonryMaterial = ExistentMasonryTypology.MuraturaMattoniSemipieniNTC18;
                    break;
            }

            ExistentMasonryTypology tmaterial = _masonry.existentMasonryMaterial;
            // The long test is true exactly for the eleven NTC08 typologies, indices 0 to 10,
            // which get the 2009 circular reference; every other typology gets the 2019 one.
            if ((tmaterial == ExistentMasonryTypology.MuraturaPietrameDisordinataNTC08) || (tmaterial == ExistentMasonryTypology.MuraturaConciSbozzatiNTC08) || (tmaterial == ExistentMasonryTypology.MuraturaPietraSpaccoNTC08)
                || (tmaterial == ExistentMasonryTypology.MuraturaConciPietraTeneraNTC08) || (tmaterial == ExistentMasonryTypology.MuraturaBlocchiLapideiNTC08) || (tmaterial == ExistentMasonryTypology.MuraturaMattoniPieniNTC08)
                || (tmaterial == ExistentMasonryTypology.MuraturaMattoniSemipieniNTC08) || (tmaterial == ExistentMasonryTypology.MuraturaBlocchiLateriziSemipieniNTC08)
                || (tmaterial == ExistentMasonryTypology.MuraturaBlocchiLateriziSemipieniGiuntiSeccoNTC08) || (tmaterial == ExistentMasonryTypology.MuraturaBlocchiCalcestruzzoNTC08)
                || (tmaterial == ExistentMasonryTypology.MuraturaBlcocchiCalcestruzzoSemipieniNTC08))
            {
                LabelCode.Content = "Corrective coefficients of mechanical properties(Circ. 2 / 2 / 2009 n. 617 C.S.LL.PP.)";
            }
            else
            {
                LabelCode.Content = "Corrective coefficients of mechanical properties(Circ. 21 / 1 / 2019 n. 7 C.S.LL.PP.)";
            }

            // Recomputes before redrawing so InitSimpleMode shows the new typology's values. The
            // description is copied afterwards because InitSimpleMode is where
            // TextBlockDescription receives the typology text.
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
            _masonry.Description = TextBlockDescription.Text;
            // Writing tBox02 raises tBox02_TextChanged, which stores the same text in Description
            // again.
            tBox02.Text = _masonry.Description;
        }

        /// <summary>
        /// All six Min/Average/Max handlers follow the same steps: ignore programmatic checks,
        /// store the setting, recompute and redraw. These three write ValueSetting; the three
        /// Strength handlers below write ValueSettingStrength, a separate choice.
        /// </summary>
        private void RadioButtonMinProperties_Checked(object sender, RoutedEventArgs e)
        {
            // InitSimpleMode checks these buttons while suspended; without this test each redraw
            // would recompute and redraw again.
            if (_suspendEvents) return;

            _masonry.ValueSetting = ValueSettingEnum.Min;
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void RadioButtonAverageProperties_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.ValueSetting = ValueSettingEnum.Med;
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void RadioButtonMaxProperties_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.ValueSetting = ValueSettingEnum.Max;
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        /// <summary>
        /// Strength group: the same steps, but only ValueSettingStrength changes and ValueSetting
        /// is left as it was.
        /// </summary>
        private void RadioButtonMinPropertiesStrength_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.ValueSettingStrength = ValueSettingEnum.Min;
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void RadioButtonAveragePropertiesStrength_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.ValueSettingStrength = ValueSettingEnum.Med;
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void RadioButtonMaxPropertiesStrength_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.ValueSettingStrength = ValueSettingEnum.Max;
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }



        /// <summary>
        /// Stores the knowledge level and recomputes. The level also selects the confidence factor
        /// shown in every row of the parameters list.
        /// </summary>
        private void ComboBoxLC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns while InitSimpleMode sets the combo, so redrawing does not trigger another
            // recompute.
            if (_suspendEvents) return;

            // Index 0 to 2 maps to LC1 to LC3. An index of -1, no selection, keeps the current
            // level, though the values are still recomputed.
            switch (ComboBoxLC.SelectedIndex)
            {

                case 0:
                    _masonry.LC = LivelloConoscenza.LC1;
                    break;
                case 1:
                    _masonry.LC = LivelloConoscenza.LC2;
                    break;
                case 2:
                    _masonry.LC = LivelloConoscenza.LC3;
                    break;
            }

            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        /// <summary>
        /// All nine corrective-option handlers follow the same pattern. The check box's own state,
        /// read through sender, becomes the material flag, then values are recomputed and the form
        /// redrawn. Because IsChecked is read rather than assumed true, one handler covers both
        /// checking and unchecking when wired to both. IsChecked.Value throws for a three-state box
        /// left indeterminate.
        /// </summary>
        private void CheckBoxMaltaBuona_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            // The cast assumes the handler is attached to a CheckBox; any other sender throws
            // InvalidCastException.
            _masonry.Malta = ((CheckBox)sender).IsChecked.Value;

            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void CheckBoxGiuntiSottili_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.Giunti = ((CheckBox)sender).IsChecked.Value;
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void CheckBoxRicorsi_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.Ricorsi = ((CheckBox)sender).IsChecked.Value;
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void CheckBoxConnessioniTrasversali_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.Connessioni = ((CheckBox)sender).IsChecked.Value;

            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void CheckBoxNucleoScadente_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.Nucleo = ((CheckBox)sender).IsChecked.Value;
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void CheckBoxIniezione_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.Iniezioni = ((CheckBox)sender).IsChecked.Value;
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void CheckBoxIntonacoArmato_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.Intonaco = ((CheckBox)sender).IsChecked.Value;
            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void CheckBoxDiatoni_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.Diatoni = ((CheckBox)sender).IsChecked.Value;

            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();
        }

        private void CheckBoxRistilatura_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            _masonry.Ristilatura = ((CheckBox)sender).IsChecked.Value;

            _masonry.SetValuesInSimpleMode();

            InitSimpleMode();

        }

        /// <summary>
        /// Popola il ListView in SimpleMode coi parametri meccanici della muratura
        /// </summary>
        private void UpdateListViewCoefficients()
        {
            // The four corrective coefficients come back as out values and are used in this order:
            // KC1 for fm, KC2 for τ0, KC3 for E and KC4 for G.
            _masonry.CoefficientiCorrettivi(out float KC1, out float KC2, out float KC3, out float KC4);

            // One confidence-factor string, looked up from the knowledge level, is shared by all
            // four rows.
            string FC_VALUE = RegulationNTC08.GetFC(_masonry.LC).ToString();

            List<ListViewItemSimpleMode> liv = new List<ListViewItemSimpleMode>();

            // Each row pairs a base value from a Get..._base call with the design value the
            // material holds now. The design fields FmHor, fvk0d, Ehor and Gd are the same ones
            // the advanced tabs edit.
            liv.Add(new ListViewItemSimpleMode() { Parameter = "fm", UnitSetParameter = UnitSetEnum.N_mm_s_deg, BaseValue = _masonry.GetFm_base(), CorrectiveCoeff = KC1, DesignValue = _masonry.FmHor, FC = FC_VALUE });
            liv.Add(new ListViewItemSimpleMode() { Parameter = "τ0", UnitSetParameter = UnitSetEnum.N_mm_s_deg, BaseValue = _masonry.GetTau0_base(), CorrectiveCoeff = KC2, DesignValue = _masonry.fvk0d, FC = FC_VALUE });
            liv.Add(new ListViewItemSimpleMode() { Parameter = "E", UnitSetParameter = UnitSetEnum.N_mm_s_deg, BaseValue = _masonry.GetE_base(), CorrectiveCoeff = KC3, DesignValue = _masonry.Ehor, FC = FC_VALUE });
            liv.Add(new ListViewItemSimpleMode() { Parameter = "G", UnitSetParameter = UnitSetEnum.N_mm_s_deg, BaseValue = _masonry.GetG_base(), CorrectiveCoeff = KC4, DesignValue = _masonry.Gd, FC = FC_VALUE });

            // Clearing ItemsSource first makes the list drop its old rows before the new list is
            // bound.
            lvSimpleParameters.ItemsSource = null;
            lvSimpleParameters.ItemsSource = liv;
        }

        /// <summary>
        /// Fills every advanced input from the material, then updates pictures and visibility and
        /// rebuilds the preview tables. Init calls it for every material, and the mode buttons call
        /// it when switching to advanced. Several handlers have no _suspendEvents test: the curve,
        /// unload, shear and sliding combos and value boxes. They still run while filling, so the
        /// order below matters, because they read values loaded earlier.
        /// </summary>
        private void InitAdvancedMode(int idScheda)
        {
            _suspendEvents = true;

            tabControl1.Visibility = Visibility.Visible;
            StackPanelSimpleMode.Visibility = Visibility.Collapsed;

            RadioButtonAdvanced.IsChecked = true;
            lb_wmm_08.Foreground = Brushes.White;

            // ROCKING DIR-1 and DIR-3
            unitsControlEhor.Value = _masonry.Ehor;
            unitsControlEver.Value = _masonry.Ever;
            unitsControlRatioEtTraction.Value = _masonry.RatioEtTraction;
            unitsControlRatioEtCompression.Value = _masonry.RatioEtCompression;
            unitsControlRatioEtTractionVertical.Value = _masonry.RatioEtTractionVer;
            unitsControlRatioEtCompressionVertical.Value = _masonry.RatioEtCompressionVer;
            unitsControlFmHor.Value = _masonry.FmHor;
            unitsControlFmVer.Value = _masonry.FmVer;
            unitsControlFtmHor.Value = _masonry.FtmHor;
            unitsControlFtmVer.Value = _masonry.FtmVer;
            // The ductility check boxes are inverted: checked means IsDuctTraz is false, and the
            // same holds for compression just below. The Checked and Unchecked handlers keep this
            // inversion.
            CheckBoxTractionDuctility.IsChecked = !_masonry.IsDuctTraz;
            unitsControlTractionDuctilityHor.Value = _masonry.DuctTrazRockingHor;
            unitsControlTractionDuctilityVer.Value = _masonry.DuctTrazRockingVer;
            CheckBoxCompressionDuctility.IsChecked = !_masonry.IsDuctCompr;
            unitsControlCompressionDuctilityHor.Value = _masonry.DuctComprRockingHor;
            unitsControlCompressionDuctilityVer.Value = _masonry.DuctComprRockingVer;
            // The beta values are loaded before the unload combos below. Setting a combo runs its
            // SelectionChanged handler: for FormaC it reads beta back from these boxes, and for
            // Parallel or Serial it overwrites beta with 0 or 1.
            unitsControlBetaUnloadTractionRockingHor.Value = _masonry.BetaUnloadTractionRockingHor;
            unitsControlBetaUnloadTractionRockingVer.Value = _masonry.BetaUnloadTractionRockingVer;
            unitsControlBetaUnloadCompressionRockingHor.Value = _masonry.BetaUnloadCompressionRockingHor;
            unitsControlBetaUnloadCompressionRockingVer.Value = _masonry.BetaUnloadCompressionRockingVer;
            // Enum to index through SetComboBoxHistereticRockingBehaviour. An unknown type gives
            // -1, an empty combo. If that index change raises the handler, it reads -1 as
            // Parallel.
            ComboBoxUnloadTractionRockingHor.SelectedIndex = SetComboBoxHistereticRockingBehaviour(_masonry.UnloadTractionRockingHor);
            ComboBoxUnloadTractionRockingVer.SelectedIndex = SetComboBoxHistereticRockingBehaviour(_masonry.UnloadTractionRockingVer);
            ComboBoxUnloadCompressionRockingHor.SelectedIndex = SetComboBoxHistereticRockingBehaviour(_masonry.UnloadCompressionRockingHor);
            ComboBoxUnloadCompressionRockingVer.SelectedIndex = SetComboBoxHistereticRockingBehaviour(_masonry.UnloadCompressionRockingVer);
            // The curve combos take the enum's integer value directly. Their item order must match
            // the handlers' mapping: 0 Elastic, 1 Elastoplastic, 2 LinearSoftening, 3 Exponential
            // for tensile or Parabolic for compressive. Those handlers have no guard and call the
            // material's SetIsotropic, SetImageRocking and SetControlsRockingEnabled.
            ComboBoxTensileCurveHorizontal.SelectedIndex = Convert.ToInt32(_masonry.TensileCurveType);
            ComboBoxTensileCurveVertical.SelectedIndex = Convert.ToInt32(_masonry.TensileCurveTypeVertical);
            ComboBoxCompressiveCurveHorizontal.SelectedIndex = Convert.ToInt32(_masonry.CompressiveCurveType);
            ComboBoxCompressiveCurveVertical.SelectedIndex = Convert.ToInt32(_masonry.CompressiveCurveTypeVertical);
            unitsControlGt.Value = _masonry.Gt;
            unitsControlGc.Value = _masonry.Gc;
            unitsControlGtVertical.Value = _masonry.GtVer;
            unitsControlGcVertical.Value = _masonry.GcVer;

            // The isotropy radio handlers test _suspendEvents, so this only sets the buttons and
            // does not redo visibility.
            if (_masonry.ortpf)
            {
                radioButtonRockingOrthotropic.IsChecked = true;
            }
            else
            {
                radioButtonRockingIsotropic.IsChecked = true;
            }

            // CheckBoxFlexuralOrthotropyType_Checked has no guard and writes this same value back
            // into the material.
            CheckBoxFlexuralOrthotropyType.IsChecked = _masonry.FlexuralOrthotropyType;
            // Pictures and visibility depend on the curve types and ortpf loaded above, so they
            // have to come after them.
            SetImageRocking();
            SetControlsRockingEnabled();


            // SHEAR
            unitsControlG.Value = _masonry.Gd;
            // The shear inputs start here; the G box just above holds Gd, which is also the
            // denominator of both the shear and the sliding preview ranges.
            unitsControlShearAlfa.Value = _masonry.AlfaShearUser;
            unitsControlShearTau0.Value = _masonry.fvk0d;
            // NotDefined clears the combo with -1. If that raises the domain handler, it has no
            // case for -1 and leaves the material's domain unchanged.
            switch (_masonry.ShearYieldingDomain)
            {
                case ShearYieldingDomainEnum.NotDefined:
                    ComboBoxShearYieldingDomain.SelectedIndex = -1;
                    break;
                case ShearYieldingDomainEnum.Fixed:
                    ComboBoxShearYieldingDomain.SelectedIndex = 0;
                    break;
                case ShearYieldingDomainEnum.Coulomb:
                    ComboBoxShearYieldingDomain.SelectedIndex = 1;
                    break;
            }
            // The index order matches ComboBoxShearConstitutiveLawAdvanced_SelectionChanged. That
            // handler has no guard, so setting the index can change ShearPlasticStiffnessRatio2
            // and the yield domain, and for ElastoPlastic it copies the ultimate strain into the
            // plastic strain.
            switch (_masonry.ConstitutiveLawMasonryShear)
            {
                case ConstitutiveLawMasonryShearEnum.Elastic:
                    ComboBoxShearConstitutiveLaw.SelectedIndex = 0;
                    break;
                case ConstitutiveLawMasonryShearEnum.ElastoPlastic:
                    ComboBoxShearConstitutiveLaw.SelectedIndex = 1;
                    break;
                case ConstitutiveLawMasonryShearEnum.Bilinear:
                    ComboBoxShearConstitutiveLaw.SelectedIndex = 2;
                    break;
                case ConstitutiveLawMasonryShearEnum.ElastoPlasticFractureEnergyFixed:
                    ComboBoxShearConstitutiveLaw.SelectedIndex = 3;
                    break;
                case ConstitutiveLawMasonryShearEnum.ElastoplasticKinematic:
                    ComboBoxShearConstitutiveLaw.SelectedIndex = 4;
                    break;
                case ConstitutiveLawMasonryShearEnum.ElastoplasticFractureEnergyDrivenExponentialSoftening:
                    ComboBoxShearConstitutiveLaw.SelectedIndex = 5;
                    break;
            }
            // If assigning Value raises ValueChanged, the unguarded shear handlers write the same
            // value back into the material and call InitPreviewShear, which returns while
            // _suspendEvents is true.
            unitsControlShearPlasticStrain.Value = _masonry.ShearPlasticStrain;
            unitsControlShearUltimateStrain.Value = _masonry.ShearUltimateStrain;
            unitsControlShearFractureEnergy.Value = _masonry.FractureEnergyShear;
            unitsControlShearFrictionRatio.Value = _masonry.FrictionRatioShear;
            unitsControlShearReloadStiffnessRatio.Value = _masonry.ShearReloadStiffnessRatio;
            unitsControlShearPlasticStiffnessRatio.Value = _masonry.ShearPlasticStiffnessRatio;
            unitsControlMaxTensileRatio.Value = _masonry.ShearMaxTensileRatio;
            unitsControlShearBcacovic.Value = _masonry.Bcacovic;

            SetImageShear();
            SetControlsShearEnabled();



            // SLIDING
            CheckBoxContactArea.IsChecked = _masonry.CheckContactArea;
            // The sliding flags load before the law combos, whose handlers go through
            // SetControlsSlidingEnabled and read ortsc.
            CheckBoxOrthotropicBehavior.IsChecked = _masonry.ortsc;

            // Sliding law combo encoding: 0 means no sliding, 1 sliding without fracture energy, 2
            // sliding with fracture energy. The ComboBoxConstitutiveLawSliding handlers decode the
            // same way.
            if (_masonry.scorrhor)
            {
                if (_masonry.SlidingFractureEnergy) ComboBoxConstitutiveLawSlidingDir1.SelectedIndex = 2;
                else ComboBoxConstitutiveLawSlidingDir1.SelectedIndex = 1;
            }
            else ComboBoxConstitutiveLawSlidingDir1.SelectedIndex = 0;

            if (_masonry.scorrvert)
            {
                if (_masonry.SlidingFractureEnergyVer) ComboBoxConstitutiveLawSlidingDir2.SelectedIndex = 2;
                else ComboBoxConstitutiveLawSlidingDir2.SelectedIndex = 1;
            }
            else ComboBoxConstitutiveLawSlidingDir2.SelectedIndex = 0;

            if (_masonry.scorrDir3)
            {
                if (_masonry.SlidingFractureEnergyDir3) ComboBoxConstitutiveLawSlidingDir3.SelectedIndex = 2;
                else ComboBoxConstitutiveLawSlidingDir3.SelectedIndex = 1;
            }
            else ComboBoxConstitutiveLawSlidingDir3.SelectedIndex = 0;

            // There is no case for NotDefined or any other value, so in that situation each
            // sliding yield combo keeps its previous selection.
            switch (_masonry.SlidingYieldingDomainHor)
            {
                case ShearYieldingDomainEnum.Fixed:
                    ComboBoxYieldingSlidingHor.SelectedIndex = 0;
                    break;
                case ShearYieldingDomainEnum.Coulomb:
                    ComboBoxYieldingSlidingHor.SelectedIndex = 1;
                    break;
            }
            switch (_masonry.SlidingYieldingDomainVert)
            {
                case ShearYieldingDomainEnum.Fixed:
                    ComboBoxYieldingSlidingDir2.SelectedIndex = 0;
                    break;
                case ShearYieldingDomainEnum.Coulomb:
                    ComboBoxYieldingSlidingDir2.SelectedIndex = 1;
                    break;
            }
            switch (_masonry.SlidingYieldingDomainDir3)
            {
                case ShearYieldingDomainEnum.Fixed:
                    ComboBoxYieldingSlidingDir3.SelectedIndex = 0;
                    break;
                case ShearYieldingDomainEnum.Coulomb:
                    ComboBoxYieldingSlidingDir3.SelectedIndex = 1;
                    break;
            }

            // Filled in order: direction 1, then 2, then 3. The unguarded sliding handlers these
            // assignments may raise call SetControlsSlidingEnabled. Its setIsotropic copies values
            // into the Dir2 and Dir3 boxes when ortsc is false.
            unitsControlCohesionHor.Value = _masonry.CohesionSlidingHor;
            unitsControlFrictionRatioHor.Value = _masonry.FrictionRatioSlidingHor;
            unitsControlSlidingPlasticStiffnessRatioHor.Value = _masonry.SlidingPlasticStiffnessRatioHor;


            unitsControlCohesionDir2.Value = _masonry.CohesionSlidingVert;
            unitsControlFrictionRatioDir2.Value = _masonry.FrictionRatioSlidingVert;
            unitsControlSlidingPlasticStiffnessRatioDir2.Value = _masonry.SlidingPlasticStiffnessRatioVer;

            unitsControlCohesionDir3.Value = _masonry.CohesionSlidingDir3;
            unitsControlFrictionRatioDir3.Value = _masonry.FrictionRatioSlidingDir3;
            unitsControlSlidingPlasticStiffnessRatioDir3.Value = _masonry.SlidingPlasticStiffnessRatioDir3;

            unitsControlGsHor.Value = _masonry.Gs;
            unitsControlGsDir2.Value = _masonry.GsVer;
            unitsControlGsDir3.Value = _masonry.GsDir3;

            // Thickness
            unitsControlW.Value = _masonry.w;
            // Thickness can be edited in advanced mode; SetAllReadOnly can lock it again
            // afterwards.
            unitsControlW.IsReadOnly = false;

            // Restores the tab the caller asked for: 0 when switching modes, and the previous tab
            // when Init() rebuilds.
            tabControl1.SelectedIndex = idScheda;

            // Released before the previews, because each InitPreview method returns at once while
            // _suspendEvents is true.
            _suspendEvents = false;

            InitPreviewRocking();
            InitPreviewShear();
            InitPreviewSliding();
        }

        /// <summary>
        /// Applies _IsReadOnly to the mode buttons and to the rocking, shear, sliding and
        /// simple-mode inputs. Init calls it only when the flag is true. Each line is written in
        /// terms of the flag, so running it with the flag false would enable the same controls
        /// again.
        /// </summary>
        private void SetAllReadOnly()
        {

            RadioButtonSimple.IsEnabled = !_IsReadOnly;
            RadioButtonAdvanced.IsEnabled = !_IsReadOnly;

            ComboBoxTensileCurveHorizontal.IsEnabled = !_IsReadOnly;
            ComboBoxTensileCurveVertical.IsEnabled = !_IsReadOnly;
            ComboBoxCompressiveCurveHorizontal.IsEnabled = !_IsReadOnly;
            ComboBoxCompressiveCurveVertical.IsEnabled = !_IsReadOnly;

            radioButtonRockingOrthotropic.IsEnabled = !_IsReadOnly;
            radioButtonRockingIsotropic.IsEnabled = !_IsReadOnly;
            CheckBoxFlexuralOrthotropyType.IsEnabled = !_IsReadOnly;

            unitsControlEhor.IsReadOnly = _IsReadOnly;
            unitsControlEver.IsReadOnly = _IsReadOnly;
            CheckBoxTractionDuctility.IsEnabled = !_IsReadOnly;
            unitsControlRatioEtTraction.IsReadOnly = _IsReadOnly;
            unitsControlRatioEtCompression.IsReadOnly = _IsReadOnly;
            unitsControlRatioEtTractionVertical.IsReadOnly = _IsReadOnly;
            unitsControlRatioEtCompressionVertical.IsReadOnly = _IsReadOnly;

            unitsControlFmHor.IsReadOnly = _IsReadOnly;
            unitsControlFmVer.IsReadOnly = _IsReadOnly;
            unitsControlFtmHor.IsReadOnly = _IsReadOnly;
            unitsControlFtmVer.IsReadOnly = _IsReadOnly;
            unitsControlTractionDuctilityHor.IsReadOnly = _IsReadOnly;
            unitsControlTractionDuctilityVer.IsReadOnly = _IsReadOnly;

            CheckBoxCompressionDuctility.IsEnabled = !_IsReadOnly;
            unitsControlCompressionDuctilityHor.IsReadOnly = _IsReadOnly;
            unitsControlCompressionDuctilityVer.IsReadOnly = _IsReadOnly;
            ComboBoxUnloadTractionRockingHor.IsEnabled = !_IsReadOnly;
            ComboBoxUnloadCompressionRockingHor.IsEnabled = !_IsReadOnly;
            ComboBoxUnloadTractionRockingVer.IsEnabled = !_IsReadOnly;
            ComboBoxUnloadCompressionRockingVer.IsEnabled = !_IsReadOnly;
            unitsControlGt.IsReadOnly = _IsReadOnly;
            unitsControlGc.IsReadOnly = _IsReadOnly;
            unitsControlGtVertical.IsReadOnly = _IsReadOnly;
            unitsControlGcVertical.IsReadOnly = _IsReadOnly;

            unitsControlBetaUnloadTractionRockingHor.IsReadOnly = _IsReadOnly;
            unitsControlBetaUnloadTractionRockingVer.IsReadOnly = _IsReadOnly;
            unitsControlBetaUnloadCompressionRockingHor.IsReadOnly = _IsReadOnly;
            unitsControlBetaUnloadCompressionRockingVer.IsReadOnly = _IsReadOnly;

            SetControlsShearEnabled();
            // The law combo is not handled by SetControlsShearEnabled, so in read-only use both
            // shear combos are disabled here directly.
            if (_IsReadOnly) ComboBoxShearYieldingDomain.IsEnabled = ComboBoxShearConstitutiveLaw.IsEnabled = false;
            unitsControlG.IsReadOnly = _IsReadOnly;
            unitsControlShearAlfa.IsReadOnly = _IsReadOnly;
            unitsControlShearTau0.IsReadOnly = _IsReadOnly;
            unitsControlShearPlasticStrain.IsReadOnly = _IsReadOnly;
            unitsControlShearUltimateStrain.IsReadOnly = _IsReadOnly;
            unitsControlShearFrictionRatio.IsReadOnly = _IsReadOnly;
            unitsControlShearReloadStiffnessRatio.IsReadOnly = _IsReadOnly;
            unitsControlShearPlasticStiffnessRatio.IsReadOnly = _IsReadOnly;
            unitsControlMaxTensileRatio.IsReadOnly = _IsReadOnly;
            unitsControlShearBcacovic.IsReadOnly = _IsReadOnly;

            // Sliding inputs get IsEnabled from _IsReadOnly inside SetControlsSlidingEnabled. That
            // method also re-mirrors isotropic values and rebuilds the sliding picture and
            // preview.
            SetControlsSlidingEnabled();

            // Thickness
            unitsControlW.IsReadOnly = _IsReadOnly;

            // Disabling the simple-mode panel disables every control inside it.
            StackPanelSimpleMode.IsEnabled = !_IsReadOnly;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Check dello user control
        /// </summary>
        /// <returns>True se i dati sono corretti e quindi inseribili</returns>
        public bool IsValidated()
        {
            // Starts true and is ANDed with each relevant UnitsControl check. The & operator does
            // not short-circuit, so every check is read, not just those up to the first failure.
            bool isvalidate = true;

            // Mirrors isotropic values into the vertical and Dir2/Dir3 boxes first, so their
            // checks see the current values.
            setIsotropic();

            // Thickness
            isvalidate &= unitsControlW.IsValidated;

            // Thickness, above, is checked in both modes. Everything else is checked only in
            // advanced mode, because in simple mode the tab control holding these boxes is
            // collapsed.
            if (!_masonry.SimpleMode)
            {

                // Ehor is always checked here; Ever only when rocking is orthotropic.
                isvalidate &= unitsControlEhor.IsValidated;
                if (_masonry.ortpf)
                {
                    isvalidate &= unitsControlEver.IsValidated;
                }

                // The rocking strength, ratio and ductility boxes are checked only when a
                // horizontal curve is not elastic. The vertical set joins only for orthotropic
                // rocking.
                if ((_masonry.TensileCurveType != HystereticTensileCurveTypeEnum.Elastic) || (_masonry.CompressiveCurveType != HystereticCompressiveCurveTypeEnum.Elastic))
                {
                    isvalidate &= unitsControlRatioEtTraction.IsValidated;
                    isvalidate &= unitsControlRatioEtTractionVertical.IsValidated;
                    isvalidate &= unitsControlRatioEtCompression.IsValidated;
                    isvalidate &= unitsControlRatioEtCompressionVertical.IsValidated;
                    isvalidate &= unitsControlFmHor.IsValidated;
                    isvalidate &= unitsControlFtmHor.IsValidated;
                    isvalidate &= unitsControlTractionDuctilityHor.IsValidated;
                    isvalidate &= unitsControlCompressionDuctilityHor.IsValidated;
                    isvalidate &= unitsControlBetaUnloadTractionRockingHor.IsValidated;
                    isvalidate &= unitsControlBetaUnloadCompressionRockingHor.IsValidated;

                    if (_masonry.ortpf)
                    {
                        isvalidate &= unitsControlGcVertical.IsValidated;
                        isvalidate &= unitsControlGtVertical.IsValidated;
                        isvalidate &= unitsControlRatioEtCompressionVertical.IsValidated;
                        isvalidate &= unitsControlRatioEtTractionVertical.IsValidated;
                        isvalidate &= unitsControlFmVer.IsValidated;
                        isvalidate &= unitsControlFtmVer.IsValidated;
                        isvalidate &= unitsControlTractionDuctilityVer.IsValidated;
                        isvalidate &= unitsControlCompressionDuctilityVer.IsValidated;
                        isvalidate &= unitsControlBetaUnloadTractionRockingVer.IsValidated;
                        isvalidate &= unitsControlBetaUnloadCompressionRockingVer.IsValidated;
                    }
                }

                isvalidate &= unitsControlG.IsValidated;
                isvalidate &= unitsControlShearAlfa.IsValidated;
                // The yield parameters matter only once a yield domain is chosen. The two
                // visibility-gated checks follow what SetControlsShearEnabled made visible, so a
                // hidden box never blocks validation.
                if (_masonry.ShearYieldingDomain != ShearYieldingDomainEnum.NotDefined)
                {
                    isvalidate &= unitsControlShearFrictionRatio.IsValidated;
                    isvalidate &= unitsControlShearTau0.IsValidated;
                    if (unitsControlMaxTensileRatio.Visibility == Visibility.Visible) isvalidate &= unitsControlMaxTensileRatio.IsValidated;
                    if (unitsControlShearUltimateStrain.Visibility == Visibility.Visible) isvalidate &= unitsControlShearUltimateStrain.IsValidated;
                }

                // The sliding checks use the same nesting as SetControlsSlidingEnabled. Direction
                // 1 is checked when its sliding is on. Directions 2 and 3 are checked only with
                // orthotropic sliding and their own flag. Gs is checked only when fracture energy
                // is chosen for that direction.
                if (_masonry.scorrhor)
                {
                    isvalidate &= unitsControlCohesionHor.IsValidated;
                    isvalidate &= unitsControlFrictionRatioHor.IsValidated;
                    if (_masonry.SlidingFractureEnergy) isvalidate &= unitsControlGsHor.IsValidated;
                    if (_masonry.ortsc)
                    {
                        if (_masonry.scorrvert)
                        {
                            isvalidate &= unitsControlCohesionDir2.IsValidated;
                            isvalidate &= unitsControlFrictionRatioDir2.IsValidated;
                            if (_masonry.SlidingFractureEnergyVer) isvalidate &= unitsControlGsDir2.IsValidated;
                        }
                        if (_masonry.scorrDir3)
                        {
                            isvalidate &= unitsControlCohesionDir3.IsValidated;
                            isvalidate &= unitsControlFrictionRatioDir3.IsValidated;
                            if (_masonry.SlidingFractureEnergyDir3) isvalidate &= unitsControlGsDir3.IsValidated;
                        }
                    }
                }

            }

            return isvalidate;
        }


        #endregion

        #region Events


        #region GridSplitter

        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application. Setting it to null on leave
        /// brings back each element's normal cursor.
        /// </summary>
        private void GridSplitter_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Column splitter: shows the west-east resize cursor while hovered; the row splitter below
        /// uses north-south.
        /// </summary>
        private void GridSplitterColonna_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.SizeWE;
        }

        private void GridSplitterRiga_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.SizeNS;
        }

        #endregion

        /// <summary>
        /// Confirms before switching to simple mode. On Yes the material is flagged simple and its
        /// values are recomputed, replacing the advanced design values. On No the advanced button
        /// is checked again.
        /// </summary>
        private void RadioButtonSimple_Click(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            if (MessageBoxWindow.Show("Are you sure to change the definition of this material in simple mode? All design values will be changed", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                tabControl1.Visibility = Visibility.Collapsed;
                // The flag is set before the recompute, so SetValuesInSimpleMode and later Init
                // calls treat the material as simple.
                _masonry.SimpleMode = true;
                _masonry.SetValuesInSimpleMode();

                InitSimpleMode();
            }
            else
            {
                // This assignment is not wrapped in _suspendEvents, so the radio Checked and
                // Unchecked handlers react to it as they would to a user click.
                RadioButtonAdvanced.IsChecked = true;
                return;
            }
        }

        /// <summary>
        /// Confirms before switching to advanced mode. On Yes the flag is cleared and the tabs
        /// reload from the material on the first tab, starting from the values simple mode
        /// computed.
        /// </summary>
        private void RadioButtonAdvanced_Click(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            if (MessageBoxWindow.Show("Are you sure to change the definition of this material in advanced mode? All design values adopted will be editable", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                _masonry.SimpleMode = false;

                tabControl1.Visibility = Visibility.Visible;
                InitAdvancedMode(0);
            }
            else
            {
                RadioButtonSimple.IsChecked = true;
            }
        }

        /// <summary>
        /// These Checked handlers change the view but not the SimpleMode flag; only the Click
        /// handlers above set it.
        /// </summary>
        private void RadioButtonSimple_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            if (RadioButtonSimple.IsChecked.Value)
            {
                tabControl1.Visibility = Visibility.Collapsed;
                _masonry.SetValuesInSimpleMode();

                InitSimpleMode();
            }
        }

        private void RadioButtonAdvanced_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            if (RadioButtonAdvanced.IsChecked.Value)
            {
                tabControl1.Visibility = Visibility.Visible;
                InitAdvancedMode(0);
            }
        }

        /// <summary>
        /// Leaving simple mode asks for confirmation. On No it restores the simple selection with
        /// handlers suspended, so the restore does not ask again.
        /// </summary>
        private void RadioButtonSimple_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            if (MessageBoxWindow.Show("Are you sure to change the definition of this material in advanced mode? All design values adopted will be editable", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                _suspendEvents = true;
                RadioButtonSimple.IsChecked = true;
                RadioButtonAdvanced.IsChecked = false;
                InitSimpleMode();
                _suspendEvents = false;
            }
        }
        /// <summary>
        /// Leaving advanced mode: on No only the advanced button is re-checked, under suspension.
        /// </summary>
        private void RadioButtonAdvanced_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;

            if (MessageBoxWindow.Show("Are you sure to change the definition of this material in simple mode? All design values will be changed", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                _suspendEvents = true;
                RadioButtonAdvanced.IsChecked = true;
                _suspendEvents = false;
            }
        }

        #region Changes of Thickness

        private void unitsControlW_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            // Only user edits reach the material; the programmatic fills during Init are skipped
            // by the guard above.
            _masonry.w = e.NewValue;
        }

        #endregion

        #region PressFless

        /// <summary>
        /// Shows pictures of the current tensile and compressive laws. When rocking is orthotropic
        /// it adds a second row for the vertical direction. BitmapImage needs BeginInit and EndInit
        /// around the UriSource assignment. The relative pack URIs point to the Images folder of
        /// the WpfStyle assembly. The method ends by rebuilding the rocking preview table.
        /// </summary>
        private void SetImageRocking()
        {
            BitmapImage DialogBoxImage = new BitmapImage();
            DialogBoxImage.BeginInit();
            switch (_masonry.TensileCurveType)
            {
                case HystereticTensileCurveTypeEnum.Elastic:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/tensile_elastic.png", UriKind.Relative);
                    break;
                case HystereticTensileCurveTypeEnum.Elastoplastic:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/tensile_linear_hardening.png", UriKind.Relative);
                    break;
                case HystereticTensileCurveTypeEnum.LinearSoftening:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/tensile_linear_softening.png", UriKind.Relative);
                    break;
                case HystereticTensileCurveTypeEnum.Exponential:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/tensile_exponential_softening.png", UriKind.Relative);
                    break;
            }
            DialogBoxImage.EndInit();

            // High-quality scaling with Uniform stretch keeps each picture's aspect ratio when the
            // panel is resized.
            RenderOptions.SetBitmapScalingMode(imageTensile, BitmapScalingMode.HighQuality);
            imageTensile.Stretch = Stretch.Uniform;
            imageTensile.Source = DialogBoxImage;

            DialogBoxImage = new BitmapImage();
            DialogBoxImage.BeginInit();
            switch (_masonry.CompressiveCurveType)
            {
                case HystereticCompressiveCurveTypeEnum.Elastic:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/compressive_elastic.png", UriKind.Relative);
                    break;
                case HystereticCompressiveCurveTypeEnum.Elastoplastic:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/compressive_linear_hardening.png", UriKind.Relative);
                    break;
                case HystereticCompressiveCurveTypeEnum.LinearSoftening:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/compressive_linear_softening.png", UriKind.Relative);
                    break;
                case HystereticCompressiveCurveTypeEnum.Parabolic:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/compressive_parabolic.png", UriKind.Relative);
                    break;
            }
            DialogBoxImage.EndInit();

            RenderOptions.SetBitmapScalingMode(imageCompressive, BitmapScalingMode.HighQuality);
            imageCompressive.Stretch = Stretch.Uniform;
            imageCompressive.Source = DialogBoxImage;

            // Se muratura ortopica, aggiungo una riga con i valori dell'anisotropia verticale:
            if (_masonry.ortpf)
            {
                // A 200-pixel row reveals the vertical pictures and a zero-height row hides them.
                // The labels change to say which directions each picture covers.
                RowImageTensileConstLawVertical.Height = new GridLength(200, GridUnitType.Pixel);
                RowImageCompressiveConstLawVertical.Height = new GridLength(200, GridUnitType.Pixel);
                LabelTensileConstitutiveLawImage.Content = "Tensile constitutive law in local Dir-1 and Dir-3";
                LabelCompressiveConstitutiveLawImage.Content = "Compressive constitutive law in local Dir-1 and Dir-3";

                DialogBoxImage = new BitmapImage();
                DialogBoxImage.BeginInit();
                switch (_masonry.TensileCurveTypeVertical)
                {
                    case HystereticTensileCurveTypeEnum.Elastic:
                        DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/tensile_elastic.png", UriKind.Relative);
                        break;
                    case HystereticTensileCurveTypeEnum.Elastoplastic:
                        DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/tensile_linear_hardening.png", UriKind.Relative);
                        break;
                    case HystereticTensileCurveTypeEnum.LinearSoftening:
                        DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/tensile_linear_softening.png", UriKind.Relative);
                        break;
                    case HystereticTensileCurveTypeEnum.Exponential:
                        DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/tensile_exponential_softening.png", UriKind.Relative);
                        break;
                }
                DialogBoxImage.EndInit();

                RenderOptions.SetBitmapScalingMode(imageTensileVertical, BitmapScalingMode.HighQuality);
                imageTensileVertical.Stretch = Stretch.Uniform;
                imageTensileVertical.Source = DialogBoxImage;

                DialogBoxImage = new BitmapImage();
                DialogBoxImage.BeginInit();
                switch (_masonry.CompressiveCurveTypeVertical)
                {
                    case HystereticCompressiveCurveTypeEnum.Elastic:
                        DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/compressive_elastic.png", UriKind.Relative);
                        break;
                    case HystereticCompressiveCurveTypeEnum.Elastoplastic:
                        DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/compressive_linear_hardening.png", UriKind.Relative);
                        break;
                    case HystereticCompressiveCurveTypeEnum.LinearSoftening:
                        DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/compressive_linear_softening.png", UriKind.Relative);
                        break;
                    case HystereticCompressiveCurveTypeEnum.Parabolic:
                        DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/compressive_parabolic.png", UriKind.Relative);
                        break;
                }
                DialogBoxImage.EndInit();

                RenderOptions.SetBitmapScalingMode(imageCompressiveVertical, BitmapScalingMode.HighQuality);
                imageCompressiveVertical.Stretch = Stretch.Uniform;
                imageCompressiveVertical.Source = DialogBoxImage;
            }
            else
            {
                RowImageTensileConstLawVertical.Height = new GridLength(0, GridUnitType.Pixel);
                RowImageCompressiveConstLawVertical.Height = new GridLength(0, GridUnitType.Pixel);
                LabelTensileConstitutiveLawImage.Content = "Tensile constitutive law";
                LabelCompressiveConstitutiveLawImage.Content = "Compressive constitutive law";
            }

            InitPreviewRocking();
        }

        /// <summary>
        /// Raised by the preview control when it wants to redraw; UpdatePreviewRocking supplies the
        /// stresses.
        /// </summary>
        private void PreviewConstitutiveLawRocking_RunEvent(object sender, EventArgs e)
        {
            UpdatePreviewRocking();
        }

        /// <summary>
        /// Works out the strain range for the rocking preview from the horizontal properties.
        /// ey_max is FmHor/Ehor and ey_min is FtmHor/Ehor; the smaller one is the first argument to
        /// UpdateTable. Example: FmHor 0.3, FtmHor 0.03 and Ehor 300 give ey_max 0.001, ey_min
        /// 0.0001 and ey_temp 0.0001. With Ehor at zero, the float divisions give infinity or NaN
        /// instead of throwing.
        /// </summary>
        private void InitPreviewRocking()
        {
            if (_suspendEvents) return;

            float ey_max = (float)_masonry.FmHor / (float)_masonry.Ehor;
            float ey_min = (float)_masonry.FtmHor / (float)_masonry.Ehor;

            float ey_temp = Math.Min(ey_max, ey_min);
            float ey_limit = ey_temp;

            // The tensile law sets a first limit. Continuing the example: Elastic gives 3·0.0001 =
            // 0.0003. Elastoplastic gives 0.0003, or with IsDuctTraz and DuctTrazRockingHor 10 it
            // gives 0.0001 + 0.0001·10·1.2 = 0.0013. The softening laws give ey_min +
            // 2·Gt/100/FtmHor·1.2, where only the Gt term is scaled, so Gt 0.003 gives 0.0001 +
            // 0.0024 = 0.0025.
            switch (_masonry.TensileCurveType)
            {
                case HystereticTensileCurveTypeEnum.Elastic:
                    ey_limit = ey_temp * 3;
                    break;
                case HystereticTensileCurveTypeEnum.Elastoplastic:
                    ey_limit = ey_min * 3;
                    if (_masonry.IsDuctTraz) ey_limit = ey_temp + ey_min * _masonry.DuctTrazRockingHor * 1.2f;
                    break;
                case HystereticTensileCurveTypeEnum.LinearSoftening:
                case HystereticTensileCurveTypeEnum.Exponential:
                    ey_limit = ey_min + 2 * _masonry.Gt / 100 / _masonry.FtmHor * 1.2f;
                    break;
            }

            // The compressive law can only widen the range, through Math.Max. Elastic keeps at
            // least 3·ey_temp. Elastoplastic uses 3·ey_max, or with IsDuctCompr it uses ey_max +
            // ey_max·DuctComprRockingHor·1.2, so 0.001 with ductility 5 gives 0.007. The softening
            // laws scale the whole sum (ey_max + 2·Gc/100/FmHor) by 1.2.
            switch (_masonry.CompressiveCurveType)
            {
                case HystereticCompressiveCurveTypeEnum.Elastic:
                    ey_limit = Math.Max(ey_limit, ey_temp * 3);
                    break;
                case HystereticCompressiveCurveTypeEnum.Elastoplastic:
                    float ey_compression = ey_max * 3;
                    if (_masonry.IsDuctCompr) ey_compression = ey_max + ey_max * _masonry.DuctComprRockingHor * 1.2f;
                    ey_limit = Math.Max(ey_limit, ey_compression);
                    break;
                case HystereticCompressiveCurveTypeEnum.LinearSoftening:
                case HystereticCompressiveCurveTypeEnum.Parabolic:
                    ey_limit = Math.Max(ey_limit, (ey_max + 2 * _masonry.Gc / 100 / _masonry.FmHor) * 1.2f);
                    break;
            }

            int numLoop = PreviewConstitutiveLawRocking.GetNumLoop();
            int numPoints = PreviewConstitutiveLawRocking.GetNumPoints();
            // A loop count of zero means the preview has no settings yet, so it defaults to 3
            // loops of 10 points; otherwise the user's current loop and point counts are kept.
            if (numLoop == 0)
            {
                numLoop = 3;
                numPoints = 10;
            }

            PreviewConstitutiveLawRocking.UpdateTable(ey_temp, ey_limit, numLoop, numPoints);
        }

        /// <summary>
        /// Draws the rocking stress-strain curve. Strains come from the preview control, and
        /// stresses come from the material's GetStress for the same array, so both arrays line up
        /// point by point.
        /// </summary>
        private void UpdatePreviewRocking()
        {
            // With previews switched off, it collapses the two graph columns, including their
            // MinWidth, hides the control and returns before asking the material for anything.
            if (!_showPreview)
            {
                ColumnGraphRocking1.Width = new GridLength(0);
                ColumnGraphRocking2.MinWidth = 0;
                ColumnGraphRocking2.Width = new GridLength(0);
                PreviewConstitutiveLawRocking.Visibility = Visibility.Collapsed;
                return;
            }

            // Calls the graphic's Loaded handler directly when it has not loaded yet, so its setup
            // has run before the curve is drawn.
            if (!PreviewConstitutiveLawRocking.Graphic1.IsLoaded)
            {
                PreviewConstitutiveLawRocking.Graphic1.UserControl_Loaded(null, null);
            }

            PreviewConstitutiveLawRocking.GetStrain(out double[] deformazione);
            double[] sollecitazione = _masonry.GetStress(deformazione);
            PreviewConstitutiveLawRocking.UpdateGraphStressStrain(deformazione, sollecitazione);
        }

        /// <summary>
        /// Decides which rocking inputs are visible and enabled, based on the curve types, ortpf
        /// and the ductility check boxes. Label rows look at both directions whatever ortpf is; the
        /// per-direction boxes add ortpf for the vertical side. IsReadOnly is not touched here;
        /// SetAllReadOnly handles it.
        /// </summary>
        private void SetControlsRockingEnabled()
        {
            if (_masonry.ortpf) CheckBoxFlexuralOrthotropyType.Visibility = Visibility.Visible;
            else CheckBoxFlexuralOrthotropyType.Visibility = Visibility.Hidden;

            // The ductility boxes can be edited only while their check box is checked, that is,
            // while the material's IsDuctTraz is false.
            unitsControlTractionDuctilityHor.IsEnabled = CheckBoxTractionDuctility.IsChecked.Value;
            unitsControlTractionDuctilityVer.IsEnabled = CheckBoxTractionDuctility.IsChecked.Value;

            if (_masonry.ortpf)
            {
                ComboBoxTensileCurveVertical.Visibility = Visibility.Visible;
                ComboBoxCompressiveCurveVertical.Visibility = Visibility.Visible;
                unitsControlEver.Visibility = Visibility.Visible;

                labelHorizontal.Visibility = Visibility.Visible;
                labelVertical.Visibility = Visibility.Visible;
            }
            else
            {
                ComboBoxTensileCurveVertical.Visibility = Visibility.Collapsed;
                ComboBoxCompressiveCurveVertical.Visibility = Visibility.Collapsed;
                unitsControlEver.Visibility = Visibility.Collapsed;

                labelHorizontal.Visibility = Visibility.Collapsed;
                labelVertical.Visibility = Visibility.Collapsed;
            }



            // Ftm and the tensile unloading rows disappear when both tensile curves are elastic.
            // Otherwise each direction shows them for its own non-elastic curve.
            if (_masonry.TensileCurveTypeVertical == HystereticTensileCurveTypeEnum.Elastic && _masonry.TensileCurveType == HystereticTensileCurveTypeEnum.Elastic)
            {
                LabelFtm.Visibility = Visibility.Collapsed;
                unitsControlFtmHor.Visibility = Visibility.Collapsed;
                unitsControlFtmVer.Visibility = Visibility.Collapsed;

                LabelUnloadTractionRocking.Visibility = Visibility.Collapsed;
                ComboBoxUnloadTractionRockingHor.Visibility = Visibility.Collapsed;
                ComboBoxUnloadTractionRockingVer.Visibility = Visibility.Collapsed;
                LabelBetaUnloadTractionRocking.Visibility = Visibility.Collapsed;
                unitsControlBetaUnloadTractionRockingHor.Visibility = Visibility.Collapsed;
                unitsControlBetaUnloadTractionRockingVer.Visibility = Visibility.Collapsed;
            }
            else
            {
                LabelFtm.Visibility = Visibility.Visible;
                LabelUnloadTractionRocking.Visibility = Visibility.Visible;
                LabelBetaUnloadTractionRocking.Visibility = Visibility.Visible;

                if (_masonry.TensileCurveType != HystereticTensileCurveTypeEnum.Elastic)
                {
                    unitsControlFtmHor.Visibility = Visibility.Visible;
                    ComboBoxUnloadTractionRockingHor.Visibility = Visibility.Visible;
                    unitsControlBetaUnloadTractionRockingHor.Visibility = Visibility.Visible;
                    // The beta box is enabled only for the FormaC unloading type. For Parallel and
                    // Serial, SetUnloadRockingBehaviour fixes beta at 0 or 1.
                    if (_masonry.UnloadTractionRockingHor == HystereticTypeEnum.FormaC) unitsControlBetaUnloadTractionRockingHor.IsEnabled = true;
                    else unitsControlBetaUnloadTractionRockingHor.IsEnabled = false;
                }
                else
                {
                    unitsControlFtmHor.Visibility = Visibility.Collapsed;
                    ComboBoxUnloadTractionRockingHor.Visibility = Visibility.Collapsed;
                    unitsControlBetaUnloadTractionRockingHor.Visibility = Visibility.Collapsed;
                }

                // The vertical boxes need orthotropic rocking as well as a non-elastic vertical
                // curve.
                if (_masonry.ortpf && (_masonry.TensileCurveTypeVertical != HystereticTensileCurveTypeEnum.Elastic))
                {
                    unitsControlFtmVer.Visibility = Visibility.Visible;
                    ComboBoxUnloadTractionRockingVer.Visibility = Visibility.Visible;
                    unitsControlBetaUnloadTractionRockingVer.Visibility = Visibility.Visible;
                    if (_masonry.UnloadTractionRockingVer == HystereticTypeEnum.FormaC) unitsControlBetaUnloadTractionRockingVer.IsEnabled = true;
                    else unitsControlBetaUnloadTractionRockingVer.IsEnabled = false;
                }
                else
                {
                    unitsControlFtmVer.Visibility = Visibility.Collapsed;
                    ComboBoxUnloadTractionRockingVer.Visibility = Visibility.Collapsed;
                    unitsControlBetaUnloadTractionRockingVer.Visibility = Visibility.Collapsed;
                }
            }

            // Gt is needed only by the softening laws. The row hides when both curves are Elastic
            // or Elastoplastic, and each box shows only for a curve that is neither.
            if (((_masonry.TensileCurveTypeVertical == HystereticTensileCurveTypeEnum.Elastic) ||
                (_masonry.TensileCurveTypeVertical == HystereticTensileCurveTypeEnum.Elastoplastic)) &&
                (_masonry.TensileCurveType == HystereticTensileCurveTypeEnum.Elastic ||
                _masonry.TensileCurveType == HystereticTensileCurveTypeEnum.Elastoplastic))
            {
                labelGt.Visibility = Visibility.Collapsed;
                unitsControlGt.Visibility = Visibility.Collapsed;
                unitsControlGtVertical.Visibility = Visibility.Collapsed;
            }
            else
            {
                labelGt.Visibility = Visibility.Visible;
                if ((_masonry.TensileCurveType != HystereticTensileCurveTypeEnum.Elastic) &&
                  (_masonry.TensileCurveType != HystereticTensileCurveTypeEnum.Elastoplastic)) unitsControlGt.Visibility = Visibility.Visible;
                else unitsControlGt.Visibility = Visibility.Collapsed;

                if ((_masonry.ortpf) && (_masonry.TensileCurveTypeVertical != HystereticTensileCurveTypeEnum.Elastic) &&
                  (_masonry.TensileCurveTypeVertical != HystereticTensileCurveTypeEnum.Elastoplastic)) unitsControlGtVertical.Visibility = Visibility.Visible;
                else unitsControlGtVertical.Visibility = Visibility.Collapsed;
            }

            // The stiffness ratio and ductility rows belong to the Elastoplastic law. They show
            // when at least one tensile curve is Elastoplastic, and each box follows its own
            // direction.
            if ((_masonry.TensileCurveTypeVertical != HystereticTensileCurveTypeEnum.Elastoplastic) &&
                _masonry.TensileCurveType != HystereticTensileCurveTypeEnum.Elastoplastic)
            {
                labelRatioEtTraction.Visibility = Visibility.Collapsed;
                unitsControlRatioEtTraction.Visibility = Visibility.Collapsed;
                unitsControlRatioEtTractionVertical.Visibility = Visibility.Collapsed;

                LabelTractionDuctility.Visibility = Visibility.Collapsed;
                CheckBoxTractionDuctility.Visibility = Visibility.Collapsed;
                unitsControlTractionDuctilityHor.Visibility = Visibility.Collapsed;
                unitsControlTractionDuctilityVer.Visibility = Visibility.Collapsed;
            }
            else
            {
                labelRatioEtTraction.Visibility = Visibility.Visible;

                LabelTractionDuctility.Visibility = Visibility.Visible;
                CheckBoxTractionDuctility.Visibility = Visibility.Visible;

                // Within the visible rows, each horizontal box appears only for a horizontal
                // Elastoplastic curve and each vertical box only for an orthotropic vertical
                // Elastoplastic curve.
                if (_masonry.TensileCurveType == HystereticTensileCurveTypeEnum.Elastoplastic) unitsControlRatioEtTraction.Visibility = Visibility.Visible;
                else unitsControlRatioEtTraction.Visibility = Visibility.Collapsed;

                if (_masonry.TensileCurveType == HystereticTensileCurveTypeEnum.Elastoplastic) unitsControlTractionDuctilityHor.Visibility = Visibility.Visible;
                else unitsControlTractionDuctilityHor.Visibility = Visibility.Collapsed;

                if (_masonry.ortpf && (_masonry.TensileCurveTypeVertical == HystereticTensileCurveTypeEnum.Elastoplastic)) unitsControlRatioEtTractionVertical.Visibility = Visibility.Visible;
                else unitsControlRatioEtTractionVertical.Visibility = Visibility.Collapsed;

                if (_masonry.ortpf && (_masonry.TensileCurveTypeVertical == HystereticTensileCurveTypeEnum.Elastoplastic)) unitsControlTractionDuctilityVer.Visibility = Visibility.Visible;
                else unitsControlTractionDuctilityVer.Visibility = Visibility.Collapsed;
            }










            // The compression part repeats the tension rules, using Fm, Gc, the compressive
            // unloading type and compression ductility.
            unitsControlCompressionDuctilityHor.IsEnabled = CheckBoxCompressionDuctility.IsChecked.Value;
            unitsControlCompressionDuctilityVer.IsEnabled = CheckBoxCompressionDuctility.IsChecked.Value;

            // Fm and the compressive unloading rows hide only when both compressive curves are
            // Elastic.
            if (_masonry.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Elastic && _masonry.CompressiveCurveTypeVertical == HystereticCompressiveCurveTypeEnum.Elastic)
            {
                LabelFm.Visibility = Visibility.Collapsed;
                unitsControlFmHor.Visibility = Visibility.Collapsed;
                unitsControlFmVer.Visibility = Visibility.Collapsed;

                LabelUnloadCompressionRocking.Visibility = Visibility.Collapsed;
                ComboBoxUnloadCompressionRockingHor.Visibility = Visibility.Collapsed;
                ComboBoxUnloadCompressionRockingVer.Visibility = Visibility.Collapsed;
                LabelBetaUnloadCompressionRocking.Visibility = Visibility.Collapsed;
                unitsControlBetaUnloadCompressionRockingHor.Visibility = Visibility.Collapsed;
                unitsControlBetaUnloadCompressionRockingVer.Visibility = Visibility.Collapsed;
            }
            else
            {
                LabelFm.Visibility = Visibility.Visible;
                LabelUnloadCompressionRocking.Visibility = Visibility.Visible;
                LabelBetaUnloadCompressionRocking.Visibility = Visibility.Visible;

                if (_masonry.CompressiveCurveType != HystereticCompressiveCurveTypeEnum.Elastic)
                {
                    unitsControlFmHor.Visibility = Visibility.Visible;
                    ComboBoxUnloadCompressionRockingHor.Visibility = Visibility.Visible;
                    unitsControlBetaUnloadCompressionRockingHor.Visibility = Visibility.Visible;
                    if (_masonry.UnloadCompressionRockingHor == HystereticTypeEnum.FormaC) unitsControlBetaUnloadCompressionRockingHor.IsEnabled = true;
                    else unitsControlBetaUnloadCompressionRockingHor.IsEnabled = false;
                }
                else
                {
                    unitsControlFmHor.Visibility = Visibility.Collapsed;
                    ComboBoxUnloadCompressionRockingHor.Visibility = Visibility.Collapsed;
                    unitsControlBetaUnloadCompressionRockingHor.Visibility = Visibility.Collapsed;
                }

                if (_masonry.ortpf && (_masonry.CompressiveCurveTypeVertical != HystereticCompressiveCurveTypeEnum.Elastic))
                {
                    unitsControlFmVer.Visibility = Visibility.Visible;
                    ComboBoxUnloadCompressionRockingVer.Visibility = Visibility.Visible;
                    unitsControlBetaUnloadCompressionRockingVer.Visibility = Visibility.Visible;
                    if (_masonry.UnloadCompressionRockingVer == HystereticTypeEnum.FormaC) unitsControlBetaUnloadCompressionRockingVer.IsEnabled = true;
                    else unitsControlBetaUnloadCompressionRockingVer.IsEnabled = false;
                }
                else
                {
                    unitsControlFmVer.Visibility = Visibility.Collapsed;
                    ComboBoxUnloadCompressionRockingVer.Visibility = Visibility.Collapsed;
                    unitsControlBetaUnloadCompressionRockingVer.Visibility = Visibility.Collapsed;
                }
            }

            // Gc shows only for the LinearSoftening and Parabolic compressive laws, per direction.
            if (((_masonry.CompressiveCurveTypeVertical == HystereticCompressiveCurveTypeEnum.Elastic) ||
                (_masonry.CompressiveCurveTypeVertical == HystereticCompressiveCurveTypeEnum.Elastoplastic)) &&
                (_masonry.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Elastic ||
                _masonry.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Elastoplastic))
            {
                labelGc.Visibility = Visibility.Collapsed;
                unitsControlGc.Visibility = Visibility.Collapsed;
                unitsControlGcVertical.Visibility = Visibility.Collapsed;
            }
            else
            {
                labelGc.Visibility = Visibility.Visible;
                if ((_masonry.CompressiveCurveType != HystereticCompressiveCurveTypeEnum.Elastic) &&
                  (_masonry.CompressiveCurveType != HystereticCompressiveCurveTypeEnum.Elastoplastic)) unitsControlGc.Visibility = Visibility.Visible;
                else unitsControlGc.Visibility = Visibility.Collapsed;

                if ((_masonry.ortpf) && (_masonry.CompressiveCurveTypeVertical != HystereticCompressiveCurveTypeEnum.Elastic) &&
                  (_masonry.CompressiveCurveTypeVertical != HystereticCompressiveCurveTypeEnum.Elastoplastic)) unitsControlGcVertical.Visibility = Visibility.Visible;
                else unitsControlGcVertical.Visibility = Visibility.Collapsed;
            }

            // Compressive stiffness ratio and ductility rows follow the Elastoplastic compressive
            // law, as on the tensile side.
            if ((_masonry.CompressiveCurveTypeVertical != HystereticCompressiveCurveTypeEnum.Elastoplastic) &&
                _masonry.CompressiveCurveType != HystereticCompressiveCurveTypeEnum.Elastoplastic)
            {
                labelRatioEtCompression.Visibility = Visibility.Collapsed;
                unitsControlRatioEtCompression.Visibility = Visibility.Collapsed;
                unitsControlRatioEtCompressionVertical.Visibility = Visibility.Collapsed;

                LabelCompressionDuctility.Visibility = Visibility.Collapsed;
                CheckBoxCompressionDuctility.Visibility = Visibility.Collapsed;
                unitsControlCompressionDuctilityHor.Visibility = Visibility.Collapsed;
                unitsControlCompressionDuctilityVer.Visibility = Visibility.Collapsed;
            }
            else
            {
                labelRatioEtCompression.Visibility = Visibility.Visible;

                LabelCompressionDuctility.Visibility = Visibility.Visible;
                CheckBoxCompressionDuctility.Visibility = Visibility.Visible;

                if (_masonry.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Elastoplastic) unitsControlRatioEtCompression.Visibility = Visibility.Visible;
                else unitsControlRatioEtCompression.Visibility = Visibility.Collapsed;

                if (_masonry.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Elastoplastic) unitsControlCompressionDuctilityHor.Visibility = Visibility.Visible;
                else unitsControlCompressionDuctilityHor.Visibility = Visibility.Collapsed;

                if (_masonry.ortpf && (_masonry.CompressiveCurveTypeVertical == HystereticCompressiveCurveTypeEnum.Elastoplastic)) unitsControlRatioEtCompressionVertical.Visibility = Visibility.Visible;
                else unitsControlRatioEtCompressionVertical.Visibility = Visibility.Collapsed;

                if (_masonry.ortpf && (_masonry.CompressiveCurveTypeVertical == HystereticCompressiveCurveTypeEnum.Elastoplastic)) unitsControlCompressionDuctilityVer.Visibility = Visibility.Visible;
                else unitsControlCompressionDuctilityVer.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Maps the combo to the horizontal tensile law, lets the material apply its own isotropy
        /// rules, then refreshes the picture and visibility. There is no _suspendEvents test, so it
        /// also runs when InitAdvancedMode or setIsotropic sets the index. An index of -1 keeps the
        /// current law.
        /// </summary>
        private void ComboBoxTensileCurveHorizontal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ComboBoxTensileCurveHorizontal.SelectedIndex)
            {
                case 0:
                    _masonry.TensileCurveType = HystereticTensileCurveTypeEnum.Elastic;
                    break;
                case 1:
                    _masonry.TensileCurveType = HystereticTensileCurveTypeEnum.Elastoplastic;
                    break;
                case 2:
                    _masonry.TensileCurveType = HystereticTensileCurveTypeEnum.LinearSoftening;
                    break;
                case 3:
                    _masonry.TensileCurveType = HystereticTensileCurveTypeEnum.Exponential;
                    break;
            }
            // This is the material's SetIsotropic, not the control's setIsotropic, so the vertical
            // boxes are not refreshed from here.
            _masonry.SetIsotropic();
            SetImageRocking();
            SetControlsRockingEnabled();
        }

        /// <summary>
        /// Vertical counterpart. When rocking is isotropic, setIsotropic resets this combo to the
        /// horizontal law.
        /// </summary>
        private void ComboBoxTensileCurveVertical_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ComboBoxTensileCurveVertical.SelectedIndex)
            {
                case 0:
                    _masonry.TensileCurveTypeVertical = HystereticTensileCurveTypeEnum.Elastic;
                    break;
                case 1:
                    _masonry.TensileCurveTypeVertical = HystereticTensileCurveTypeEnum.Elastoplastic;
                    break;
                case 2:
                    _masonry.TensileCurveTypeVertical = HystereticTensileCurveTypeEnum.LinearSoftening;
                    break;
                case 3:
                    _masonry.TensileCurveTypeVertical = HystereticTensileCurveTypeEnum.Exponential;
                    break;
            }
            _masonry.SetIsotropic();
            SetImageRocking();
            SetControlsRockingEnabled();
        }

        /// <summary>
        /// Compressive version; index 3 is Parabolic instead of Exponential.
        /// </summary>
        private void ComboBoxCompressiveCurveHorizontal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ComboBoxCompressiveCurveHorizontal.SelectedIndex)
            {
                case 0:
                    _masonry.CompressiveCurveType = HystereticCompressiveCurveTypeEnum.Elastic;
                    break;
                case 1:
                    _masonry.CompressiveCurveType = HystereticCompressiveCurveTypeEnum.Elastoplastic;
                    break;
                case 2:
                    _masonry.CompressiveCurveType = HystereticCompressiveCurveTypeEnum.LinearSoftening;
                    break;
                case 3:
                    _masonry.CompressiveCurveType = HystereticCompressiveCurveTypeEnum.Parabolic;
                    break;
            }
            _masonry.SetIsotropic();
            SetImageRocking();
            SetControlsRockingEnabled();
        }

        private void ComboBoxCompressiveCurveVertical_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ComboBoxCompressiveCurveVertical.SelectedIndex)
            {
                case 0:
                    _masonry.CompressiveCurveTypeVertical = HystereticCompressiveCurveTypeEnum.Elastic;
                    break;
                case 1:
                    _masonry.CompressiveCurveTypeVertical = HystereticCompressiveCurveTypeEnum.Elastoplastic;
                    break;
                case 2:
                    _masonry.CompressiveCurveTypeVertical = HystereticCompressiveCurveTypeEnum.LinearSoftening;
                    break;
                case 3:
                    _masonry.CompressiveCurveTypeVertical = HystereticCompressiveCurveTypeEnum.Parabolic;
                    break;
            }
            _masonry.SetIsotropic();
            SetImageRocking();
            SetControlsRockingEnabled();
        }

        /// <summary>
        /// All the rocking value handlers follow the same steps. They ignore programmatic updates
        /// and store the value. setIsotropic then mirrors it to the vertical boxes when rocking is
        /// isotropic. Finally they rebuild the preview range, which depends on Ehor, FmHor, FtmHor,
        /// the ductilities, Gt and Gc.
        /// </summary>
        private void unitsControlRatioEtTraction_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.RatioEtTraction = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlRatioEtCompression_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.RatioEtCompression = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlRatioEtTractionVertical_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.RatioEtTractionVer = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlRatioEtCompressionVertical_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.RatioEtCompressionVer = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlEhor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.Ehor = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlFmHor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.FmHor = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlFtmHor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.FtmHor = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        /// <summary>
        /// Stores the horizontal rotation limit through the same steps as the other rocking values.
        /// </summary>
        private void unitsControlLimitRotationHor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.RotationLimitRockingHor = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlTractionDuctilityHor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.DuctTrazRockingHor = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlCompressionDuctilityHor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.DuctComprRockingHor = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlEver_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.Ever = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlFmVer_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.FmVer = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlFtmVer_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.FtmVer = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlLimitRotationVer_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.RotationLimitRockingVer = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }
        private void unitsControlTractionDuctilityVer_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.DuctTrazRockingVer = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlCompressionDuctilityVer_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.DuctComprRockingVer = e.NewValue;
            setIsotropic();
            InitPreviewRocking();
        }

        /// <summary>
        /// The fracture-energy handlers read the box's Value, cast to float, instead of e.NewValue.
        /// </summary>
        private void unitsControlGc_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.Gc = (float)unitsControlGc.Value;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlGt_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.Gt = (float)unitsControlGt.Value;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlGtVertical_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.GtVer = (float)unitsControlGtVertical.Value;
            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlGcVertical_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.GcVer = (float)unitsControlGcVertical.Value;
            setIsotropic();
            InitPreviewRocking();
        }

        /// <summary>
        /// Switching isotropy follows a set order. The flag is set first, then setIsotropic copies
        /// the vertical values back into the boxes when rocking is isotropic. Only after that are
        /// visibility, pictures and the preview redone.
        /// </summary>
        private void radioButtonRockingIsotropic_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            // The material's ortpf drives every vertical-direction decision in
            // SetControlsRockingEnabled, SetImageRocking and IsValidated.
            _masonry.ortpf = false;
            setIsotropic();
            SetControlsRockingEnabled();
            SetImageRocking();
            InitPreviewRocking();
        }

        private void radioButtonRockingOrthotropic_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.ortpf = true;
            setIsotropic();
            SetControlsRockingEnabled();
            SetImageRocking();
            InitPreviewRocking();
        }

        /// <summary>
        /// Not guarded, so it also stores the value when InitAdvancedMode sets the box. Because it
        /// reads IsChecked, it serves both states when wired to both.
        /// </summary>
        private void CheckBoxFlexuralOrthotropyType_Checked(object sender, RoutedEventArgs e)
        {
            _masonry.FlexuralOrthotropyType = ((CheckBox)sender).IsChecked.Value;
        }

        /// <summary>
        /// Keeps the controls in step with the material's isotropy. After the material's own
        /// SetIsotropic, non-orthotropic rocking copies each vertical property from the material
        /// into the vertical boxes and combos. Non-orthotropic sliding copies the direction-1 law
        /// into directions 2 and 3. Many of these assignments can raise change handlers that call
        /// this method again, so it can be re-entered.
        /// </summary>
        private void setIsotropic()
        {
            _masonry.SetIsotropic();
            // The vertical controls are overwritten only while rocking is isotropic; in
            // orthotropic mode the user's vertical entries stay as typed.
            if (!_masonry.ortpf)
            {
                unitsControlEver.Value = _masonry.Ever;
                unitsControlGcVertical.Value = _masonry.GcVer;
                unitsControlGtVertical.Value = _masonry.GtVer;
                unitsControlRatioEtCompressionVertical.Value = _masonry.RatioEtCompressionVer;
                unitsControlRatioEtTractionVertical.Value = _masonry.RatioEtTractionVer;
                unitsControlFmVer.Value = _masonry.FmVer;
                unitsControlFtmVer.Value = _masonry.FtmVer;
                unitsControlTractionDuctilityVer.Value = _masonry.DuctTrazRockingVer;
                unitsControlCompressionDuctilityVer.Value = _masonry.DuctComprRockingVer;
                ComboBoxUnloadTractionRockingVer.SelectedIndex = SetComboBoxHistereticRockingBehaviour(_masonry.UnloadTractionRockingVer);
                ComboBoxUnloadCompressionRockingVer.SelectedIndex = SetComboBoxHistereticRockingBehaviour(_masonry.UnloadCompressionRockingVer);
                unitsControlBetaUnloadTractionRockingVer.Value = _masonry.BetaUnloadTractionRockingVer;
                unitsControlBetaUnloadCompressionRockingVer.Value = _masonry.BetaUnloadCompressionRockingVer;
                // The vertical curve combos are set to the horizontal laws by enum integer, which
                // raises their SelectionChanged handlers.
                ComboBoxTensileCurveVertical.SelectedIndex = (int)_masonry.TensileCurveType;
                ComboBoxCompressiveCurveVertical.SelectedIndex = (int)_masonry.CompressiveCurveType;

            }
            // Same idea for sliding: without orthotropic sliding, directions 2 and 3 mirror values
            // instead of keeping their own.
            if (!_masonry.ortsc)
            {
                // Chained assignments run right to left: Dir2 takes direction 1's law index, then
                // Dir3 takes Dir2's. The value boxes for Dir2 and Dir3 receive the material's Vert
                // cohesion, Vert friction ratio and GsVer.
                ComboBoxConstitutiveLawSlidingDir3.SelectedIndex = ComboBoxConstitutiveLawSlidingDir2.SelectedIndex = ComboBoxConstitutiveLawSlidingDir1.SelectedIndex;
                unitsControlCohesionDir3.Value = unitsControlCohesionDir2.Value = _masonry.CohesionSlidingVert;
                unitsControlFrictionRatioDir3.Value = unitsControlFrictionRatioDir2.Value = _masonry.FrictionRatioSlidingVert;
                unitsControlGsDir3.Value = unitsControlGsDir2.Value = _masonry.GsVer;
            }
        }

        /// <summary>
        /// Checked means no traction ductility, so IsDuctTraz becomes false, matching the inverted
        /// load in InitAdvancedMode.
        /// </summary>
        private void CheckBoxTractionDuctility_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.IsDuctTraz = false;
            setIsotropic();
            SetControlsRockingEnabled();
            InitPreviewRocking();
        }

        private void CheckBoxTractionDuctility_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.IsDuctTraz = true;
            setIsotropic();
            SetControlsRockingEnabled();
            InitPreviewRocking();
        }

        /// <summary>
        /// Compression counterpart, with the same inversion: checked sets IsDuctCompr to false.
        /// </summary>
        private void CheckBoxCompressionDuctility_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.IsDuctCompr = false;
            setIsotropic();
            SetControlsRockingEnabled();
            InitPreviewRocking();
        }

        private void CheckBoxCompressionDuctility_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            _masonry.IsDuctCompr = true;
            setIsotropic();
            SetControlsRockingEnabled();
            InitPreviewRocking();
        }

        /// <summary>
        /// Enum to combo index: Parallel 0, Serial 1, FormaC 2. Any other value gives -1, no
        /// selection.
        /// </summary>
        private int SetComboBoxHistereticRockingBehaviour(HystereticTypeEnum value)
        {
            switch (value)
            {
                case HystereticTypeEnum.Parallel:
                    return 0;
                case HystereticTypeEnum.Serial:
                    return 1;
                case HystereticTypeEnum.FormaC:
                    return 2;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Turns a combo index into an unloading type and beta. Indices 0, 1 and 2 give Parallel,
        /// Serial and FormaC. Anything else, such as -1 for no selection, falls back to Parallel.
        /// Parallel and Serial fix beta at 0 and 1 and write it into the beta box. FormaC keeps
        /// whatever the box holds. Example: index 1 gives Serial with beta 1, and the box shows 1.
        /// </summary>
        private void SetUnloadRockingBehaviour(object cbox, UnitsControl UnitsControlBeta, out HystereticTypeEnum HystereticType, out float beta)
        {
            // The cast assumes the sender is a ComboBox; every caller passes its own combo.
            int value = ((ComboBox)cbox).SelectedIndex;

            if (value == 0)
            {
                HystereticType = HystereticTypeEnum.Parallel;
            }
            else if (value == 1)
            {
                HystereticType = HystereticTypeEnum.Serial;
            }
            else if (value == 2)
            {
                HystereticType = HystereticTypeEnum.FormaC;
            }
            else
            {
                HystereticType = HystereticTypeEnum.Parallel;
            }

            // Decides beta from the resolved type, not from the raw index, so the -1 fallback also
            // gets beta 0.
            switch (HystereticType)
            {
                case HystereticTypeEnum.Parallel:
                    beta = 0;
                    UnitsControlBeta.Value = beta;
                    break;
                case HystereticTypeEnum.Serial:
                    beta = 1;
                    UnitsControlBeta.Value = beta;
                    break;
                case HystereticTypeEnum.FormaC:
                    beta = (float)UnitsControlBeta.Value;
                    break;
                default:
                    beta = 0;
                    UnitsControlBeta.Value = beta;
                    break;
            }
        }

        /// <summary>
        /// Stores the chosen type and beta and locks the beta box unless the type is FormaC.
        /// SetControlsRockingEnabled then also sets IsEnabled on that box from the same type.
        /// </summary>
        private void ComboBoxUnloadTractionRockingHor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetUnloadRockingBehaviour(sender, unitsControlBetaUnloadTractionRockingHor, out HystereticTypeEnum tempHyst, out float tempBeta);
            _masonry.UnloadTractionRockingHor = tempHyst;
            _masonry.BetaUnloadTractionRockingHor = tempBeta;

            // IsReadOnly here and IsEnabled in SetControlsRockingEnabled both follow FormaC;
            // SetAllReadOnly can later force IsReadOnly true.
            unitsControlBetaUnloadTractionRockingHor.IsReadOnly = !(tempHyst == HystereticTypeEnum.FormaC);

            setIsotropic();
            InitPreviewRocking();
            SetControlsRockingEnabled();
        }

        /// <summary>
        /// Vertical version: the same steps, with no setIsotropic call.
        /// </summary>
        private void ComboBoxUnloadTractionRockingVer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetUnloadRockingBehaviour(sender, unitsControlBetaUnloadTractionRockingVer, out HystereticTypeEnum tempHyst, out float tempBeta);
            _masonry.UnloadTractionRockingVer = tempHyst;
            _masonry.BetaUnloadTractionRockingVer = tempBeta;
            unitsControlBetaUnloadTractionRockingVer.IsReadOnly = !(tempHyst == HystereticTypeEnum.FormaC);

            InitPreviewRocking();
            SetControlsRockingEnabled();
        }

        private void ComboBoxUnloadCompressionRockingHor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetUnloadRockingBehaviour(sender, unitsControlBetaUnloadCompressionRockingHor, out HystereticTypeEnum tempHyst, out float tempBeta);
            _masonry.UnloadCompressionRockingHor = tempHyst;
            _masonry.BetaUnloadCompressionRockingHor = tempBeta;
            unitsControlBetaUnloadCompressionRockingHor.IsReadOnly = !(tempHyst == HystereticTypeEnum.FormaC);

            setIsotropic();
            InitPreviewRocking();
            SetControlsRockingEnabled();
        }

        private void ComboBoxUnloadCompressionRockingVer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetUnloadRockingBehaviour(sender, unitsControlBetaUnloadCompressionRockingVer, out HystereticTypeEnum tempHyst, out float tempBeta);
            _masonry.UnloadCompressionRockingVer = tempHyst;
            _masonry.BetaUnloadCompressionRockingVer = tempBeta;
            unitsControlBetaUnloadCompressionRockingVer.IsReadOnly = !(tempHyst == HystereticTypeEnum.FormaC);

            InitPreviewRocking();
            SetControlsRockingEnabled();
        }

        /// <summary>
        /// The beta handlers have no _suspendEvents test and read the sender's Value; the
        /// horizontal ones mirror to the vertical side through setIsotropic.
        /// </summary>
        private void unitsControlBetaUnloadTractionRockingHor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.BetaUnloadTractionRockingHor = ((UnitsControl)sender).Value;

            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlBetaUnloadTractionRockingVer_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            // Vertical beta: stored and the preview rebuilt.
            _masonry.BetaUnloadTractionRockingVer = ((UnitsControl)sender).Value;
            InitPreviewRocking();
        }

        private void unitsControlBetaUnloadCompressionRockingHor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.BetaUnloadCompressionRockingHor = ((UnitsControl)sender).Value;

            setIsotropic();
            InitPreviewRocking();
        }

        private void unitsControlBetaUnloadCompressionRockingVer_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.BetaUnloadCompressionRockingVer = ((UnitsControl)sender).Value;
            InitPreviewRocking();
        }

        #endregion

        #region Shear

        /// <summary>
        /// Picks the picture for the shear law. Bilinear and the exponential-softening law fall to
        /// the default and share the kinematic picture. It ends by rebuilding the shear preview
        /// range.
        /// </summary>
        private void SetImageShear()
        {
            BitmapImage DialogBoxImage = new BitmapImage();
            DialogBoxImage.BeginInit();
            switch (_masonry.ConstitutiveLawMasonryShear)
            {
                case ConstitutiveLawMasonryShearEnum.Elastic:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/shear_elastic.png", UriKind.Relative);
                    break;
                case ConstitutiveLawMasonryShearEnum.ElastoPlastic:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/shear_plastic.png", UriKind.Relative);
                    break;
                case ConstitutiveLawMasonryShearEnum.ElastoPlasticFractureEnergyFixed:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/shear_linear_softening.png", UriKind.Relative);
                    break;
                case ConstitutiveLawMasonryShearEnum.ElastoplasticKinematic:
                default:
                    DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/shear_ductility_fixed.png", UriKind.Relative);
                    break;
            }
            DialogBoxImage.EndInit();

            RenderOptions.SetBitmapScalingMode(imageShear, BitmapScalingMode.HighQuality);
            imageShear.Stretch = Stretch.Uniform;
            imageShear.Source = DialogBoxImage;

            InitPreviewShear();
        }

        private void PreviewConstitutiveLawShear_RunEvent(object sender, EventArgs e)
        {
            UpdatePreviewShear();
        }

        /// <summary>
        /// Computes the strain range for the shear preview. ex_max is fvk0d/Gd; the upper limit,
        /// named ex_min, depends on the law. With fvk0d 0.02 and Gd 100, ex_max is 0.0002. Elastic
        /// and ElastoPlastic give 0.0006. Bilinear and ElastoPlasticFractureEnergyFixed, with
        /// DuctilityShear 0.004, give 0.0048. The kinematic law with FractureEnergyShear 0.01 adds
        /// 0.005, giving 0.0052·1.2 = 0.00624.
        /// </summary>
        private void InitPreviewShear()
        {
            if (_suspendEvents) return;

            // Gd at zero makes this float division infinite or NaN rather than throwing, and the
            // limits below inherit that value.
            float ex_max = _masonry.fvk0d / _masonry.Gd;
            float ex_min = (float)Math.Max(_masonry.DuctilityShear, ex_max) * 1.2f;

            switch (_masonry.ConstitutiveLawMasonryShear)
            {
                case ConstitutiveLawMasonryShearEnum.Elastic:
                case ConstitutiveLawMasonryShearEnum.ElastoPlastic:
                    ex_min = ex_max * 3;
                    break;
                case ConstitutiveLawMasonryShearEnum.Bilinear:
                case ConstitutiveLawMasonryShearEnum.ElastoPlasticFractureEnergyFixed:
                    ex_min = (float)Math.Max(_masonry.DuctilityShear, ex_max) * 1.2f;
                    break;
                case ConstitutiveLawMasonryShearEnum.ElastoplasticKinematic:
                    ex_min = (float)Math.Max((_masonry.fvk0d / _masonry.Gd + _masonry.FractureEnergyShear / _masonry.fvk0d / 100), ex_max) * 1.2f;
                    break;
            }

            // The exponential-softening law has no case above and keeps the initial Bilinear-style
            // limit. Shear uses fixed 3 loops and 10 points, unlike rocking, which reads the
            // user's counts.
            PreviewConstitutiveLawShear.UpdateTable(ex_max, ex_min, 3, 10);
        }

        /// <summary>
        /// Follows the same pattern as UpdatePreviewRocking, with stresses from GetShearStress.
        /// </summary>
        private void UpdatePreviewShear()
        {
            if (!_showPreview)
            {
                ColumnGraphShear1.Width = new GridLength(0);
                ColumnGraphShear2.MinWidth = 0;
                ColumnGraphShear2.Width = new GridLength(0);
                PreviewConstitutiveLawShear.Visibility = Visibility.Collapsed;
                return;
            }

            if (!PreviewConstitutiveLawShear.Graphic1.IsLoaded)
            {
                PreviewConstitutiveLawShear.Graphic1.UserControl_Loaded(null, null);
            }

            PreviewConstitutiveLawShear.GetStrain(out double[] strain);
            double[] sollecitazione = _masonry.GetShearStress(strain);
            PreviewConstitutiveLawShear.UpdateGraphStressStrain(strain, sollecitazione);
        }

        private void SetControlsShearEnabled()
        {
            // The local function is named Visibility and hides the inherited Visibility property
            // inside this method, which is why the enum is written out as
            // System.Windows.Visibility.
            System.Windows.Visibility Visibility(bool val)
            {
                if (val == false)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                return System.Windows.Visibility.Visible;
            };

            // Any law other than Elastic shows the yield inputs.
            bool isElastoPlasticOrHigher = _masonry.ConstitutiveLawMasonryShear != ConstitutiveLawMasonryShearEnum.Elastic;

            LabelYieldingDomain.Visibility = Visibility(isElastoPlasticOrHigher);
            ComboBoxShearYieldingDomain.Visibility = Visibility(isElastoPlasticOrHigher);
            // Enabled state follows _IsReadOnly throughout, so this method is also part of making
            // the shear tab read-only.
            ComboBoxShearYieldingDomain.IsEnabled = !_IsReadOnly;

            LabelShearTau0.Visibility = Visibility(isElastoPlasticOrHigher);
            unitsControlShearTau0.Visibility = Visibility(isElastoPlasticOrHigher);
            unitsControlShearTau0.IsEnabled = !_IsReadOnly;

            // The friction ratio belongs to the Fixed domain and Bcacovic to the Coulomb domain;
            // with NotDefined, neither shows.
            labelShearFrictionRatio.Visibility = Visibility(isElastoPlasticOrHigher && _masonry.ShearYieldingDomain == ShearYieldingDomainEnum.Fixed);
            unitsControlShearFrictionRatio.Visibility = Visibility(isElastoPlasticOrHigher && _masonry.ShearYieldingDomain == ShearYieldingDomainEnum.Fixed);
            unitsControlShearFrictionRatio.IsEnabled = !_IsReadOnly;

            // Fracture energy visibility follows the material's isFractureEnergyShear flag rather
            // than the law directly.
            labelShearFractureEnergy.Visibility = Visibility(isElastoPlasticOrHigher && _masonry.isFractureEnergyShear);
            unitsControlShearFractureEnergy.Visibility = Visibility(isElastoPlasticOrHigher && _masonry.isFractureEnergyShear);
            unitsControlShearFractureEnergy.IsEnabled = !_IsReadOnly;

            unitsControlShearAlfa.IsEnabled = !_IsReadOnly;

            // Reload stiffness and maximum tensile ratio are hidden for Elastic and ElastoPlastic
            // and shown for the other laws. IsValidated checks the tensile ratio only while it is
            // visible.
            labelReloadStiffnessRatio.Visibility = Visibility(isElastoPlasticOrHigher && _masonry.ConstitutiveLawMasonryShear != ConstitutiveLawMasonryShearEnum.ElastoPlastic);
            unitsControlShearReloadStiffnessRatio.Visibility = Visibility(isElastoPlasticOrHigher && _masonry.ConstitutiveLawMasonryShear != ConstitutiveLawMasonryShearEnum.ElastoPlastic);
            unitsControlShearReloadStiffnessRatio.IsEnabled = !_IsReadOnly;

            labelMaxTensileRatio.Visibility = Visibility(isElastoPlasticOrHigher && _masonry.ConstitutiveLawMasonryShear != ConstitutiveLawMasonryShearEnum.ElastoPlastic);
            unitsControlMaxTensileRatio.Visibility = Visibility(isElastoPlasticOrHigher && _masonry.ConstitutiveLawMasonryShear != ConstitutiveLawMasonryShearEnum.ElastoPlastic);
            unitsControlMaxTensileRatio.IsEnabled = !_IsReadOnly;



            // Plastic strain shows only for ElastoPlasticFractureEnergyFixed. The ultimate strain,
            // under labelDuctility, shows for that law and for Bilinear. Using & on two bools
            // gives the same result as &&.
            labelShearPlasticStrainRatio.Visibility = Visibility(isElastoPlasticOrHigher && _masonry.ConstitutiveLawMasonryShear == ConstitutiveLawMasonryShearEnum.ElastoPlasticFractureEnergyFixed);
            unitsControlShearPlasticStrain.Visibility = labelShearPlasticStrainRatio.Visibility;
            unitsControlShearPlasticStrain.IsEnabled = !_IsReadOnly;

            bool isElastoplasticFractureEnergyDrivenOrBilinear = _masonry.ConstitutiveLawMasonryShear == ConstitutiveLawMasonryShearEnum.ElastoPlasticFractureEnergyFixed || _masonry.ConstitutiveLawMasonryShear == ConstitutiveLawMasonryShearEnum.Bilinear;

            labelDuctility.Visibility = Visibility(isElastoPlasticOrHigher & isElastoplasticFractureEnergyDrivenOrBilinear);
            unitsControlShearUltimateStrain.Visibility = Visibility(isElastoPlasticOrHigher & isElastoplasticFractureEnergyDrivenOrBilinear);
            unitsControlShearUltimateStrain.IsEnabled = !_IsReadOnly;

            labelShearBcacovic.Visibility = Visibility(isElastoPlasticOrHigher && _masonry.ShearYieldingDomain == ShearYieldingDomainEnum.Coulomb);
            unitsControlShearBcacovic.Visibility = Visibility(isElastoPlasticOrHigher && _masonry.ShearYieldingDomain == ShearYieldingDomainEnum.Coulomb);
            unitsControlShearBcacovic.IsEnabled = !_IsReadOnly;
        }

        /// <summary>
        /// Index 0 is Fixed and 1 is Coulomb. An index of -1, which the law handler sets for
        /// NotDefined, matches neither and keeps the stored domain.
        /// </summary>
        private void ComboBoxShearYieldingDomain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ComboBoxShearYieldingDomain.SelectedIndex)
            {
                case 0:
                    _masonry.ShearYieldingDomain = ShearYieldingDomainEnum.Fixed;
                    break;
                case 1:
                    _masonry.ShearYieldingDomain = ShearYieldingDomainEnum.Coulomb;
                    break;
            }
            SetControlsShearEnabled();
            SetImageShear();
            InitPreviewShear();
        }

        /// <summary>
        /// Stores the shear law and keeps related fields consistent. ShearPlasticStiffnessRatio2 is
        /// 1 for Elastic and ElastoPlastic and -1 for the others.
        /// </summary>
        private void ComboBoxShearConstitutiveLawAdvanced_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ComboBoxShearConstitutiveLaw.SelectedIndex)
            {
                case 0:
                    _masonry.ConstitutiveLawMasonryShear = ConstitutiveLawMasonryShearEnum.Elastic;
                    _masonry.ShearPlasticStiffnessRatio2 = 1;
                    break;
                case 1:
                    _masonry.ConstitutiveLawMasonryShear = ConstitutiveLawMasonryShearEnum.ElastoPlastic;
                    // For ElastoPlastic the plastic strain equals the ultimate strain, in the
                    // material and in its box.
                    _masonry.ShearPlasticStrain = _masonry.ShearUltimateStrain;
                    unitsControlShearPlasticStrain.Value = _masonry.ShearPlasticStrain;
                    _masonry.ShearPlasticStiffnessRatio2 = 1;
                    break;
                case 2:
                    _masonry.ConstitutiveLawMasonryShear = ConstitutiveLawMasonryShearEnum.Bilinear;
                    _masonry.ShearPlasticStiffnessRatio2 = -1;
                    break;
                case 3:
                    _masonry.ConstitutiveLawMasonryShear = ConstitutiveLawMasonryShearEnum.ElastoPlasticFractureEnergyFixed;
                    _masonry.ShearPlasticStiffnessRatio2 = -1;
                    break;
                case 4:
                    _masonry.ConstitutiveLawMasonryShear = ConstitutiveLawMasonryShearEnum.ElastoplasticKinematic;
                    _masonry.ShearPlasticStiffnessRatio2 = -1;
                    break;
                case 5:
                    _masonry.ConstitutiveLawMasonryShear = ConstitutiveLawMasonryShearEnum.ElastoplasticFractureEnergyDrivenExponentialSoftening;
                    _masonry.ShearPlasticStiffnessRatio2 = -1;
                    break;
            }

            // A non-elastic law needs a yield domain, so NotDefined becomes Coulomb; Elastic
            // forces NotDefined. Example: switching from Elastic to Bilinear moves the domain from
            // NotDefined to Coulomb and the combo to index 1.
            if (_masonry.ConstitutiveLawMasonryShear != ConstitutiveLawMasonryShearEnum.Elastic && _masonry.ShearYieldingDomain == ShearYieldingDomainEnum.NotDefined)
            {
                _masonry.ShearYieldingDomain = ShearYieldingDomainEnum.Coulomb;
            }
            else if (_masonry.ConstitutiveLawMasonryShear == ConstitutiveLawMasonryShearEnum.Elastic)
            {
                _masonry.ShearYieldingDomain = ShearYieldingDomainEnum.NotDefined;
            }

            // Syncs the domain combo, which raises its handler; that repeats the visibility and
            // preview work done below.
            switch (_masonry.ShearYieldingDomain)
            {
                case ShearYieldingDomainEnum.NotDefined:
                    ComboBoxShearYieldingDomain.SelectedIndex = -1;
                    break;
                case ShearYieldingDomainEnum.Fixed:
                    ComboBoxShearYieldingDomain.SelectedIndex = 0;
                    break;
                case ShearYieldingDomainEnum.Coulomb:
                    ComboBoxShearYieldingDomain.SelectedIndex = 1;
                    break;
            }
            SetControlsShearEnabled();
            SetImageShear();
            InitPreviewShear();
        }

        /// <summary>
        /// The shear value handlers have no _suspendEvents test. Each stores the new value and
        /// rebuilds the shear preview range, which returns while suspended.
        /// </summary>
        private void unitsControlG_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.Gd = e.NewValue;
            InitPreviewShear();
        }

        private void unitsControlTau0_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.fvk0d = e.NewValue;
            InitPreviewShear();
        }

        private void unitsControlShearFrictionRatio_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.FrictionRatioShear = e.NewValue;
            InitPreviewShear();
        }

        private void unitsControlShearFractureEnergy_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.FractureEnergyShear = e.NewValue;
            InitPreviewShear();
        }

        /// <summary>
        /// For Bilinear the plastic strain follows the ultimate strain, in the material and in its
        /// box.
        /// </summary>
        private void unitsControlUltimateShear_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.ShearUltimateStrain = e.NewValue;
            if (_masonry.ConstitutiveLawMasonryShear == ConstitutiveLawMasonryShearEnum.Bilinear)
            {
                _masonry.ShearPlasticStrain = e.NewValue;
                unitsControlShearPlasticStrain.Value = e.NewValue;
            }
            InitPreviewShear();
        }

        private void unitsControlShearBcacovic_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.Bcacovic = e.NewValue;
            InitPreviewShear();
        }

        private void unitsControlKinematicA_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.AkinCiclShear = e.NewValue;
            InitPreviewShear();
        }

        private void unitsControlCyclicAlpha_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.AlfaCiclShear = e.NewValue;
            InitPreviewShear();
        }

        private void unitsControlPlasticStiffnessRatio_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.ShearPlasticStiffnessRatio = e.NewValue;
            InitPreviewShear();
        }

        private void unitsControlShearPlasticStrain_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.ShearPlasticStrain = e.NewValue;
            InitPreviewShear();
        }

        private void unitsControlPlasticStiffnessRatio2_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.ShearPlasticStiffnessRatio2 = e.NewValue;
            InitPreviewShear();
        }

        private void unitsControlReloadStiffnessRatio_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.ShearReloadStiffnessRatio = e.NewValue;
            InitPreviewShear();
        }

        private void unitsControlMaxTensileRatio_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.ShearMaxTensileRatio = e.NewValue;
            InitPreviewShear();
        }

        private void unitsControlShearAlfa_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.AlfaShearUser = e.NewValue;
            InitPreviewShear();
        }

        /// <summary>
        /// Orthotropic shear flag, set and cleared by the two check box events.
        /// </summary>
        private void cbx_wmm_4_Checked(object sender, RoutedEventArgs e)
        {
            _masonry.orttagl = true;
        }

        private void cbx_wmm_4_Unchecked(object sender, RoutedEventArgs e)
        {
            _masonry.orttagl = false;
        }

        #endregion

        #region Sliding

        /// <summary>
        /// Sliding picture: elastic when direction-1 sliding is off, linear softening when fracture
        /// energy is on, plastic otherwise.
        /// </summary>
        private void SetImageSliding()
        {
            BitmapImage DialogBoxImage = new BitmapImage();
            DialogBoxImage.BeginInit();
            if (!_masonry.scorrhor)
            {
                DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/shear_elastic.png", UriKind.Relative);
            }
            else if (_masonry.SlidingFractureEnergy)
            {
                DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/sliding_linear_softening.png", UriKind.Relative);
            }
            else
            {
                DialogBoxImage.UriSource = new Uri(@"/WpfStyle;component/Images/shear_plastic.png", UriKind.Relative);
            }
            DialogBoxImage.EndInit();

            RenderOptions.SetBitmapScalingMode(imageSliding, BitmapScalingMode.HighQuality);
            imageSliding.Stretch = Stretch.Uniform;
            imageSliding.Source = DialogBoxImage;


            InitPreviewShear();
        }

        private void PreviewConstitutiveLawSliding_RunEvent(object sender, EventArgs e)
        {
            UpdatePreviewSliding();
        }

        /// <summary>
        /// Sliding preview range: direction-1 cohesion over Gd, with an upper limit four times
        /// that. Cohesion 0.01 and Gd 100 give 0.0001 and 0.0004, with 3 loops of 10 points.
        /// </summary>
        private void InitPreviewSliding()
        {
            if (_suspendEvents) return;

            // Only direction-1 values are used here, even when sliding is orthotropic.
            float ex_max = _masonry.CohesionSlidingHor / _masonry.Gd;
            float ex_min = _masonry.CohesionSlidingHor / _masonry.Gd * 4;

            PreviewConstitutiveLawSliding.UpdateTable(ex_max, ex_min, 3, 10);
        }

        /// <summary>
        /// Follows the same pattern as the other previews, with stresses from GetSlidingStress.
        /// </summary>
        private void UpdatePreviewSliding()
        {

            if (!_showPreview)
            {
                ColumnGraphSliding1.Width = new GridLength(0);
                ColumnGraphSliding2.MinWidth = 0;
                ColumnGraphSliding2.Width = new GridLength(0);
                PreviewConstitutiveLawSliding.Visibility = Visibility.Collapsed;
                return;
            }

            if (!PreviewConstitutiveLawSliding.Graphic1.IsLoaded)
            {
                PreviewConstitutiveLawSliding.Graphic1.UserControl_Loaded(null, null);
            }

            PreviewConstitutiveLawSliding.GetStrain(out double[] deformazione);
            double[] Sollecitazione = _masonry.GetSlidingStress(deformazione);
            PreviewConstitutiveLawSliding.UpdateGraphStressStrain(deformazione, Sollecitazione);
        }


        /// <summary>
        /// Sets sliding visibility and enabled state, then mirrors isotropic values, redraws the
        /// picture and rebuilds the preview. Every sliding input handler ends here, so any sliding
        /// edit repeats all three steps.
        /// </summary>
        private void SetControlsSlidingEnabled()
        {
            Visibility visibility(bool val)
            {
                if (val == false)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            };

            // A single enabled flag, from _IsReadOnly, is applied to every editable sliding input
            // below.
            bool isEnabled = !_IsReadOnly;
            bool scorrhor = _masonry.scorrhor;
            // Directions 2 and 3 count as sliding only with orthotropic sliding and their own
            // flag, so turning ortsc off hides their inputs even when the flags are still set.
            bool scorrvert = _masonry.ortsc && _masonry.scorrvert;
            bool scorrDir3 = _masonry.ortsc && _masonry.scorrDir3;

            // FACCE 1-3
            GroupBoxSlidingDir1.Header = (_masonry.ortsc) ? "Faces 1-3 (Local Dir-1)" : "All Faces";
            // Without orthotropic sliding the direction 2 and 3 group boxes are hidden, and
            // direction 1's header reads "All Faces".
            GroupBoxSlidingDir2.Visibility = visibility(_masonry.ortsc);
            GroupBoxSlidingDir3.Visibility = visibility(_masonry.ortsc);
            CheckBoxOrthotropicBehavior.IsEnabled = !_IsReadOnly;

            LabelSlidingTau0.Visibility = visibility(scorrhor);
            LabelSlidingTau0.IsEnabled = isEnabled;
            LabelSlidingTau0Dir2.Visibility = visibility(scorrvert);
            LabelSlidingTau0Dir2.IsEnabled = isEnabled;
            LabelSlidingTau0Dir3.Visibility = visibility(scorrDir3);
            LabelSlidingTau0Dir3.IsEnabled = isEnabled;
            unitsControlCohesionHor.Visibility = visibility(scorrhor);
            unitsControlCohesionHor.IsEnabled = isEnabled;
            unitsControlCohesionDir2.Visibility = visibility(scorrvert);
            unitsControlCohesionDir2.IsEnabled = isEnabled;
            unitsControlCohesionDir3.Visibility = visibility(scorrDir3);
            unitsControlCohesionDir3.IsEnabled = isEnabled;

            // Each direction's friction ratio row belongs to its Fixed yield domain.
            labelSlidingFrictionRatio.Visibility = visibility(scorrhor && _masonry.SlidingYieldingDomainHor == ShearYieldingDomainEnum.Fixed);
            labelSlidingFrictionRatioDir2.Visibility = visibility(scorrvert && _masonry.SlidingYieldingDomainVert == ShearYieldingDomainEnum.Fixed);
            labelSlidingFrictionRatioDir3.Visibility = visibility(scorrDir3 && _masonry.SlidingYieldingDomainDir3 == ShearYieldingDomainEnum.Fixed);
            unitsControlFrictionRatioHor.Visibility = visibility(scorrhor && _masonry.SlidingYieldingDomainHor == ShearYieldingDomainEnum.Fixed);
            unitsControlFrictionRatioHor.IsEnabled = isEnabled;
            unitsControlFrictionRatioDir2.Visibility = visibility(scorrvert && _masonry.SlidingYieldingDomainVert == ShearYieldingDomainEnum.Fixed);
            unitsControlFrictionRatioDir2.IsEnabled = isEnabled;
            unitsControlFrictionRatioDir3.Visibility = visibility(scorrDir3 && _masonry.SlidingYieldingDomainDir3 == ShearYieldingDomainEnum.Fixed);
            unitsControlFrictionRatioDir3.IsEnabled = isEnabled;

            // The plastic stiffness ratio is for sliding without fracture energy and Gs is for
            // sliding with it; for any one direction the two never show together.
            labelSlidingPlasticStiffnessRatio.Visibility = visibility(scorrhor && !_masonry.SlidingFractureEnergy);
            labelSlidingPlasticStiffnessRatioDir2.Visibility = visibility(scorrvert && !_masonry.SlidingFractureEnergyVer);
            labelSlidingPlasticStiffnessRatioDir3.Visibility = visibility(scorrDir3 && !_masonry.SlidingFractureEnergyDir3);
            unitsControlSlidingPlasticStiffnessRatioHor.Visibility = visibility(scorrhor && !_masonry.SlidingFractureEnergy);
            unitsControlSlidingPlasticStiffnessRatioHor.IsEnabled = isEnabled;
            unitsControlSlidingPlasticStiffnessRatioDir2.Visibility = visibility(scorrvert && !_masonry.SlidingFractureEnergyVer);
            unitsControlSlidingPlasticStiffnessRatioDir2.IsEnabled = isEnabled;
            unitsControlSlidingPlasticStiffnessRatioDir3.Visibility = visibility(scorrDir3 && !_masonry.SlidingFractureEnergyDir3);
            unitsControlSlidingPlasticStiffnessRatioDir3.IsEnabled = isEnabled;

            LabelSlidingFractureEnergy.Visibility = visibility(scorrhor && _masonry.SlidingFractureEnergy);
            LabelSlidingFractureEnergyDir2.Visibility = visibility(scorrvert && _masonry.SlidingFractureEnergyVer);
            LabelSlidingFractureEnergyDir3.Visibility = visibility(scorrDir3 && _masonry.SlidingFractureEnergyDir3);
            unitsControlGsHor.Visibility = visibility(scorrhor && _masonry.SlidingFractureEnergy);
            unitsControlGsHor.IsEnabled = isEnabled;
            unitsControlGsDir2.Visibility = visibility(scorrvert && _masonry.SlidingFractureEnergyVer);
            unitsControlGsDir2.IsEnabled = isEnabled;
            unitsControlGsDir3.Visibility = visibility(scorrDir3 && _masonry.SlidingFractureEnergyDir3);
            unitsControlGsDir3.IsEnabled = isEnabled;

            // Each yield label copies its combo's visibility.
            ComboBoxYieldingSlidingHor.Visibility = visibility(scorrhor);
            labelYieldingSliding.Visibility = ComboBoxYieldingSlidingHor.Visibility;
            ComboBoxYieldingSlidingHor.IsEnabled = isEnabled;
            ComboBoxYieldingSlidingDir2.Visibility = visibility(scorrvert);
            labelYieldingSlidingDir2.Visibility = ComboBoxYieldingSlidingDir2.Visibility;
            ComboBoxYieldingSlidingDir2.IsEnabled = isEnabled;
            ComboBoxYieldingSlidingDir3.Visibility = visibility(scorrDir3);
            labelYieldingSlidingDir3.Visibility = ComboBoxYieldingSlidingDir3.Visibility;
            ComboBoxYieldingSlidingDir3.IsEnabled = isEnabled;

            // The contact-area option appears only while direction-1 sliding is on.
            CheckBoxContactArea.Visibility = visibility(scorrhor);
            CheckBoxContactArea.IsEnabled = isEnabled;

            ComboBoxConstitutiveLawSlidingDir2.IsEnabled = isEnabled;
            ComboBoxConstitutiveLawSlidingDir3.IsEnabled = isEnabled;

            // Runs after the visibility updates, so the mirrored Dir2 and Dir3 values land in
            // boxes already in their final state.
            setIsotropic();
            SetImageSliding();
            InitPreviewSliding();
        }

        /// <summary>
        /// The sliding value handlers have no guard; they store the value and redo
        /// SetControlsSlidingEnabled. The Gs handlers read the box's Value rather than e.NewValue.
        /// </summary>
        private void unitsControlGsHor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.Gs = (float)unitsControlGsHor.Value;
            SetControlsSlidingEnabled();
        }

        private void unitsControlGsVer_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.GsVer = (float)unitsControlGsDir2.Value;
            SetControlsSlidingEnabled();
        }

        private void unitsControlGsDir3_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.GsDir3 = (float)unitsControlGsDir3.Value;
            SetControlsSlidingEnabled();
        }

        private void unitsControlCohesionHor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.CohesionSlidingHor = e.NewValue;
            SetControlsSlidingEnabled();
        }

        private void unitsControlCohesionVer_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.CohesionSlidingVert = e.NewValue;
            SetControlsSlidingEnabled();
        }

        private void unitsControlCohesionDir3_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.CohesionSlidingDir3 = e.NewValue;
            SetControlsSlidingEnabled();
        }

        private void unitsControlFrictionRatioHor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.FrictionRatioSlidingHor = e.NewValue;
            SetControlsSlidingEnabled();
        }

        private void unitsControlFrictionRatioVer_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.FrictionRatioSlidingVert = e.NewValue;
            SetControlsSlidingEnabled();
        }

        private void unitsControlFrictionRatioDir3_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.FrictionRatioSlidingDir3 = e.NewValue;
            SetControlsSlidingEnabled();
        }

        private void CheckBoxOrthotropicBehavior_Checked(object sender, RoutedEventArgs e)
        {
            // Casting IsChecked to bool throws for an indeterminate state. The new flag changes
            // which direction groups show.
            _masonry.ortsc = (bool)CheckBoxOrthotropicBehavior.IsChecked;
            SetControlsSlidingEnabled();
        }

        private void CheckBoxSlidingOrthotropyType_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Index 0 turns direction-1 sliding off, 1 turns it on without fracture energy, and 2
        /// turns it on with fracture energy. Directions 2 and 3 below decode the same way.
        /// </summary>
        private void ComboBoxConstitutiveLawSlidingHor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _masonry.scorrhor = ComboBoxConstitutiveLawSlidingDir1.SelectedIndex > 0;
            _masonry.SlidingFractureEnergy = ComboBoxConstitutiveLawSlidingDir1.SelectedIndex == 2;
            SetControlsSlidingEnabled();
        }

        private void ComboBoxConstitutiveLawSlidingVer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _masonry.scorrvert = ComboBoxConstitutiveLawSlidingDir2.SelectedIndex > 0;
            _masonry.SlidingFractureEnergyVer = ComboBoxConstitutiveLawSlidingDir2.SelectedIndex == 2;
            SetControlsSlidingEnabled();
        }

        private void ComboBoxConstitutiveLawSlidingDir3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _masonry.scorrDir3 = ComboBoxConstitutiveLawSlidingDir3.SelectedIndex > 0;
            _masonry.SlidingFractureEnergyDir3 = ComboBoxConstitutiveLawSlidingDir3.SelectedIndex == 2;
            SetControlsSlidingEnabled();
        }

        /// <summary>
        /// 0 is Fixed and 1 is Coulomb; -1 keeps the stored domain.
        /// </summary>
        private void ComboBoxYieldingSlidingHor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ComboBoxYieldingSlidingHor.SelectedIndex)
            {
                case 0:
                    _masonry.SlidingYieldingDomainHor = ShearYieldingDomainEnum.Fixed;
                    break;
                case 1:
                    _masonry.SlidingYieldingDomainHor = ShearYieldingDomainEnum.Coulomb;
                    break;
            }
            SetControlsSlidingEnabled();
        }

        private void ComboBoxYieldingSlidingVert_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ComboBoxYieldingSlidingDir2.SelectedIndex)
            {
                case 0:
                    _masonry.SlidingYieldingDomainVert = ShearYieldingDomainEnum.Fixed;
                    break;
                case 1:
                    _masonry.SlidingYieldingDomainVert = ShearYieldingDomainEnum.Coulomb;
                    break;
            }
            SetControlsSlidingEnabled();
        }

        private void ComboBoxYieldingSlidingDir3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ComboBoxYieldingSlidingDir3.SelectedIndex)
            {
                case 0:
                    _masonry.SlidingYieldingDomainDir3 = ShearYieldingDomainEnum.Fixed;
                    break;
                case 1:
                    _masonry.SlidingYieldingDomainDir3 = ShearYieldingDomainEnum.Coulomb;
                    break;
            }
            SetControlsSlidingEnabled();
        }

        private void unitsControlSlidingPlasticStiffnessRatioHor_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.SlidingPlasticStiffnessRatioHor = e.NewValue;
            SetControlsSlidingEnabled();
        }

        private void unitsControlSlidingPlasticStiffnessRatioVer_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.SlidingPlasticStiffnessRatioVer = e.NewValue;
            SetControlsSlidingEnabled();
        }

        private void unitsControlSlidingPlasticStiffnessRatioDir3_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            _masonry.SlidingPlasticStiffnessRatioDir3 = e.NewValue;
            SetControlsSlidingEnabled();
        }

        private void CheckBoxContactArea_Checked(object sender, RoutedEventArgs e)
        {
            // The contact-area flag; like the other sliding handlers, it ends with a full sliding
            // refresh.
            _masonry.CheckContactArea = (bool)CheckBoxContactArea.IsChecked;
            SetControlsSlidingEnabled();
        }

        #endregion

        /// <summary>
        /// Opens the fracture-energy preview window. The first test returns with a message if
        /// either law is Elastic or Elastoplastic. The second test is therefore reached only when
        /// both laws are softening kinds, and then it holds.
        /// </summary>
        private void buttonRockingShowPreview_Click(object sender, RoutedEventArgs e)
        {
            if (_masonry.TensileCurveType == HystereticTensileCurveTypeEnum.Elastic ||
                _masonry.TensileCurveType == HystereticTensileCurveTypeEnum.Elastoplastic ||
                _masonry.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Elastic ||
                _masonry.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Elastoplastic)
            {
                MessageBoxWindow.Show("Command available when constitutive law is elasto-plastic with fractural energy fixed.",
                    Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                return;
            }

            if (_masonry.TensileCurveType == HystereticTensileCurveTypeEnum.LinearSoftening
                || _masonry.TensileCurveType == HystereticTensileCurveTypeEnum.Exponential ||
                _masonry.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.LinearSoftening
                || _masonry.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Parabolic)
            {
                // Passes the horizontal strengths, Ehor and both fracture energies; vertical
                // values are not used.
                ShowPreviewElastoPlasticFracturalEnergyFixed(_masonry.FtmHor, _masonry.FmHor, _masonry.Ehor, _masonry.Gt, _masonry.Gc);
            }
        }

        private void ShowPreviewElastoPlasticFracturalEnergyFixed(double fyt, double fyc, double E, double Gt, double Gc)
        {
            double eu_temp = 100;

            // apre la finestra
            PreviewConstitutiveLawWindow previewWindow = new PreviewConstitutiveLawWindow("Fractural energy fixed constitutive law", "Displacement [cm]", "Stress [kN/cmq]", DimensionalFigureEnum.Len, DimensionalFigureEnum.Tension, System.Drawing.Color.Black);
            // 100 is passed as the last argument. ShowDialog blocks until the window closes.
            previewWindow.SetMasonryMaterialPropertiesElastoPlasticFracturalEnergyFixed(fyt, fyc, E, Gt, Gc, eu_temp);
            previewWindow.ShowDialog();
        }

        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_masonry == null) return;
            // The null check covers text changes raised before Init has set _masonry.
            _masonry.Description = tBox02.Text;
        }


        #region Assegnazione di Id

        private void tabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Returns the current selected Tab
        /// </summary>
        /// <returns>Actual Tab</returns>
        internal int GetIdScheda()
        {
            // Index of the advanced tab that is open now; Init() uses it to reopen the same tab.
            return tabControl1.SelectedIndex;
        }

        #endregion

        #endregion

        #region Classi secondarie

        /// <summary>
        /// One row of the simple-mode parameter list: the parameter symbol, its unit set, base
        /// value, corrective coefficient, confidence-factor string and design value, filled in by
        /// UpdateListViewCoefficients.
        /// </summary>
        public class ListViewItemSimpleMode
        {
            public string Parameter { get; set; }
            public UnitSetEnum UnitSetParameter { get; set; }
            public float CorrectiveCoeff { get; set; }
            public string FC { get; set; }
            public float BaseValue { get; set; }
            public float DesignValue { get; set; }
        }

        #endregion
    }

}
