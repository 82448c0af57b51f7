using CommonIDEControls.CustomStandard;
using System.Windows;
using System.Windows.Controls;

namespace CommonIDEControls
{
    /// <summary>
    /// Logica di interazione per VitaUtile.xaml
    /// </summary>
    public partial class VitaUtile : UserControl
    {
        #region Costruttori
        /// <summary>
        /// Loads the panel from the shared model's service-life settings; only the nominal life is
        /// written back, through the value-changed handler.
        /// </summary>
        public VitaUtile()
        {
            InitializeComponent();

            // The combo index is the numeric value of the construction-type enum, so the combo
            // items must stay in the same order as the enum members.
            ComboBoxTipoCostruzione.SelectedIndex = (int)ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.TipoDiCostruzione;
            TextBoxDescrizioneTipoCostruzione.Text = ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.DescrizioneTipoDiCostruzione;

            // Same rule as the construction type: the use-class enum value is used directly as the
            // combo index.
            ComboBoxClasseUso.SelectedIndex = (int)ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.ClasseDiUso;
            TextBoxDescrizioneClasseUso.Text = ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.DescrizioneClasseDiUso;

            UnitsControlVitaNominale.Value = ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.VitaNominale;

            // Shows the reference period as text only; this panel never writes it back to the
            // model.
            TextBoxPeriodoRiferimento.Text = ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.PeriodoDiRiferimento.ToString();
        }
        #endregion

        #region Gestione Eventi
        private void UnitsControlVitaNominale_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            // Copies every change of the nominal life straight into the shared model, with no
            // validation here.
            ModelLibrary.Model.GetIstance().Collections.ModelProperty.VitaUtile.VitaNominale = this.UnitsControlVitaNominale.Value;
        }
        #endregion
    }
}
