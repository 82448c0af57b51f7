using CommonIDEControls.CustomStandard;
using System;
using System.Windows;
using System.Windows.Controls;
using UtilityLibrary.Tipi;

namespace CommonIDEControls
{
    /// <summary>
    /// Logica di interazione per VitaUtile.xaml
    /// </summary>
    public partial class VitaUtile : UserControl
    {
        #region Costruttori
        /// <summary>
        /// Loads the panel from the shared model's service-life settings; the construction type,
        /// the use class and the nominal life are written back through their handlers, attached
        /// once the model's values are shown.
        /// </summary>
        public VitaUtile()
        {
            InitializeComponent();

            // The combos list the enums' members in their order, so the combo index is the
            // member's numeric value.
            ComboBoxTipoCostruzione.ItemsSource = Enum.GetValues(typeof(TipoDiCostruzioneEnum));
            ComboBoxClasseUso.ItemsSource = Enum.GetValues(typeof(ClasseDiUsoEnum));
            ShowValues();

            ComboBoxTipoCostruzione.SelectionChanged += ComboBox_SelectionChanged;
            ComboBoxClasseUso.SelectionChanged += ComboBox_SelectionChanged;
            UnitsControlVitaNominale.ValueChanged += UnitsControlVitaNominale_ValueChanged;
        }
        #endregion

        private void ShowValues()
        {
            // The combo index is the numeric value of the construction-type enum, so the combo
            // items must stay in the same order as the enum members.
            ComboBoxTipoCostruzione.SelectedIndex = (int)ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.TipoDiCostruzione;
            TextBoxDescrizioneTipoCostruzione.Text = ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.DescrizioneTipoDiCostruzione;

            // Same rule as the construction type: the use-class enum value is used directly as the
            // combo index.
            ComboBoxClasseUso.SelectedIndex = (int)ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.ClasseDiUso;
            TextBoxDescrizioneClasseUso.Text = ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.DescrizioneClasseDiUso;

            UnitsControlVitaNominale.Value = ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.VitaNominale;

            // The use coefficient and the reference period follow from the values above
            // (VitaUtile.SetValues); they are shown only.
            TextBoxCoefficienteUso.Text = ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.CoefficienteUso.ToString();
            TextBoxPeriodoRiferimento.Text = ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.PeriodoDiRiferimento.ToString();
        }

        #region Gestione Eventi
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vitaUtile = ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile;
            if (sender == ComboBoxTipoCostruzione) vitaUtile.TipoDiCostruzione = (TipoDiCostruzioneEnum)ComboBoxTipoCostruzione.SelectedItem;
            else vitaUtile.ClasseDiUso = (ClasseDiUsoEnum)ComboBoxClasseUso.SelectedItem;
            // a nominal life that fits the new type is kept
            vitaUtile.SetValues(false);
            ShowValues();
        }

        private void UnitsControlVitaNominale_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            // Copies every change of the nominal life into the shared model; SetValues raises it
            // to its type's least and derives the reference period from it.
            ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.VitaNominale = this.UnitsControlVitaNominale.Value;
            ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.SetValues(false);
            ShowValues();
        }
        #endregion
    }
}
