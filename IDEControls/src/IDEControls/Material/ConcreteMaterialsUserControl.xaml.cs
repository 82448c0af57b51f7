/*
 * Edits one concrete material in a WPF panel, with the constitutive laws on offer depending on the
 * active solver. Init stores the material and model, fills the name and description boxes and
 * picks the combo index that matches the material's law. SetUserControls then shows the grid and
 * image for that law and copies the material's values into the editors, and SetReadOnly locks
 * editing when the model is locked. Change handlers write edited values straight back into the
 * shared material, and many of them call SetUserControls so that every editor showing the same
 * quantity is refreshed. The _suspendEvents flag is raised while code fills the editors, so
 * guarded handlers ignore those programmatic changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Objects.Material;
using ModelLibrary;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System.Windows.Controls.Primitives;
using Objects.Template;

namespace IDEcontrols.Material
{
    /// <summary>
    /// Interaction logic for ConcreteMaterialsUserControl.xaml
    /// </summary>
    public partial class ConcreteMaterialsUserControl : UserControl
    {
        /// <summary>
        /// The material being edited; handlers assign into its properties as values change, with no
        /// separate apply step.
        /// </summary>
        private ConcreteMaterial _conc;

        /// <summary>
        /// Raised while code fills controls so that TextChanged and the guarded ValueChanged
        /// handlers return early instead of writing loaded values back into the material. Only
        /// handlers that test it are muted; the ft, Et2 and W handlers, the combo handlers and
        /// every Con11 handler do not test it.
        /// </summary>
        private bool _suspendEvents = false;

        /// <summary>
        /// Read only for IsLocked, which SetReadOnly uses to decide whether editing is allowed.
        /// </summary>
        private Model _model;

        #region init

        public ConcreteMaterialsUserControl()
        {
            // Builds the XAML controls; no material is bound yet, so the handlers that check _conc
            // for null return until Init runs.
            InitializeComponent();
        }

        /// <summary>
        /// Reloads the panel from the material and model already stored. It dereferences _conc, so
        /// calling it before the two-argument Init has set the fields throws a
        /// NullReferenceException.
        /// </summary>
        public void Init()
        {
            Init(ref _conc, ref _model);
        }

        /// <summary>
        /// Binds the panel to a material and model and must run before the editors show anything
        /// meaningful. The parameters are passed by ref but only read here; the method stores them
        /// in fields and never assigns back to them.
        /// </summary>
        public void Init(ref ConcreteMaterial conc, ref Model model)
        {
            // Raised first so that filling tBox01 and tBox02 below does not fire their handlers
            // and write the same text back into the material.
            _suspendEvents = true;

            this._conc = conc;
            this._model = model;

            this.tBox01.Text = this._conc.Name;
            this.tBox02.Text = this._conc.Description;

            // seleziono la comboconstitutive
            ComboBoxConstitutiveLaw.SelectedIndex = -1;
            // Under Histra the notes are hidden and the index follows the order given in the
            // comment below. A law outside those three cases, such as a Bradevia one, leaves the
            // index at -1, and SetUserControls then switches no law grid on or off.
            if (Software.IsHistraSolver())
            {
                Note1.Visibility = Visibility.Collapsed;
                Note2.Visibility = Visibility.Collapsed;
                Note3.Visibility = Visibility.Collapsed;
                // Index order: 0 Concrete01 (bilinear), 1 Concrete02 (Mander-bilinear), 2 Concrete04 (Mander).
                switch (_conc.ConstitutiveLaw)
                {
                    // ComboBoxConstitutiveLaw_SelectionChanged does not test _suspendEvents, so
                    // each SelectedIndex assignment here runs it. Because _conc is already set, it
                    // maps the index back onto the law the material already has.
                    case ConstitutiveLawConcreteEnum.Concrete01:
                        ComboBoxConstitutiveLaw.SelectedIndex = 0;
                        break;
                    case ConstitutiveLawConcreteEnum.Concrete02:
                        ComboBoxConstitutiveLaw.SelectedIndex = 1;
                        break;
                    case ConstitutiveLawConcreteEnum.Concrete04:
                        ComboBoxConstitutiveLaw.SelectedIndex = 2;
                        break;
                }

            }
            else if (Software.Solver == SolverEnum.Bradevia)
            {
                // For Bradevia the combo items are replaced with exactly two entries, so index 0
                // means BradeviaCon1 and index 1 means BradeviaCon11. The selection handler uses
                // the same mapping in reverse. Any other law leaves nothing selected.
                ComboBoxConstitutiveLaw.Items.Clear();
                ComboBoxConstitutiveLaw.Items.Add(new ComboBoxItem() { Content = "Con1" });
                ComboBoxConstitutiveLaw.Items.Add(new ComboBoxItem() { Content = "Con11" });
                switch (_conc.ConstitutiveLaw)
                {
                    case ConstitutiveLawConcreteEnum.BradeviaCon1:
                        ComboBoxConstitutiveLaw.SelectedIndex = 0;
                        break;
                    case ConstitutiveLawConcreteEnum.BradeviaCon11:
                        ComboBoxConstitutiveLaw.SelectedIndex = 1;
                        break;
                }
            }

            // SetUserControls needs the combo index chosen above to pick the visible grid, so it
            // must come after the switch. It also lowers _suspendEvents on return, so the flag is
            // already false while SetReadOnly runs.
            SetUserControls();
            SetReadOnly();

            // From here on, user edits in the text boxes and guarded editors reach the material.
            _suspendEvents = false;
        }

        /// <summary>
        /// Shows the grid and image for the law at the combo's current index and copies every
        /// material value used by the active solver into the editors. It raises _suspendEvents
        /// while copying and always lowers it at the end, even when the caller had it raised. With
        /// index -1 no case matches, so the law grids keep whatever visibility they had.
        /// </summary>
        private void SetUserControls()
        {
            _suspendEvents = true;
            if (Software.Solver == SolverEnum.Bradevia)
            {
                this.GridConcrete01.Visibility = Visibility.Collapsed;
                this.ImmConcrete01.Visibility = Visibility.Collapsed;
                this.GridConcrete02.Visibility = Visibility.Collapsed;
                this.ImmConcrete02.Visibility = Visibility.Collapsed;
                // Index 0 shows the Con1 grid and image and hides Con11; index 1 does the reverse.
                switch (this.ComboBoxConstitutiveLaw.SelectedIndex)
                {
                    case 0:
                        this.GridBradeviaCon1.Visibility = Visibility.Visible;
                        this.ImmBradeviaCon1.Visibility = Visibility.Visible;
                        this.GridBradeviaCon11.Visibility = Visibility.Collapsed;
                        this.ImmBradeviaCon11.Visibility = Visibility.Collapsed;
                        break;
                    case 1:
                        this.GridBradeviaCon1.Visibility = Visibility.Collapsed;
                        this.ImmBradeviaCon1.Visibility = Visibility.Collapsed;
                        this.GridBradeviaCon11.Visibility = Visibility.Visible;
                        this.ImmBradeviaCon11.Visibility = Visibility.Visible;
                        break;
                }
                // Both Bradevia panels are filled whichever is visible, so switching law in the
                // combo shows values that are already loaded. Gamma feeds both W editors and ft
                // feeds both tensile editors, so the two panels share those properties.
                UnitsControlBradeviaCon1Ec1.Value = _conc.Ec1;
                UnitsControlBradeviaCon1fc1.Value = _conc.fc1;
                UnitsControlBradeviaCon1Ec2.Value = _conc.Ec2;
                UnitsControlBradeviaCon1fc2.Value = _conc.fc2;
                UnitsControlBradeviaCon1Et1.Value = _conc.Et1;
                UnitsControlBradeviaCon1ft.Value = _conc.ft;
                UnitsControlBradeviaCon1Et2.Value = _conc.Et2;
                UnitsControlBradeviaCon1Alpha.Value = _conc.Alpha;
                UnitsControlBradeviaCon1W.Value = _conc.Gamma;

                UnitsControlW_Con11.Value = _conc.Gamma;
                UnitsControlE_Con11.Value = _conc.E;
                UnitsControlE_r2_Con11.Value = _conc.E_r2;
                UnitsControlE_T1_Con11.Value = _conc.E_T1;
                UnitsControlE_T2_Con11.Value = _conc.E_T2;
                UnitsControlE_T3_Con11.Value = _conc.E_T3;
                UnitsControlPoisson_Con11.Value = _conc.Poisson;
                UnitsControlPoisson_r2_Con11.Value = _conc.Poisson_r2;
                UnitsControlPoisson_T1_Con11.Value = _conc.Poisson_T1;
                UnitsControlPoisson_T2_Con11.Value = _conc.Poisson_T2;
                UnitsControlPoisson_T3_Con11.Value = _conc.Poisson_T3;
                UnitsControlft_Con11.Value = _conc.ft;
                UnitsControlft_r2_Con11.Value = _conc.ft_r2;
                UnitsControlft_T1_Con11.Value = _conc.ft_T1;
                UnitsControlft_T2_Con11.Value = _conc.ft_T2;
                UnitsControlft_T3_Con11.Value = _conc.ft_T3;
                UnitsControlA_Con11.Value = _conc.a;
                UnitsControlA_r2_Con11.Value = _conc.a_r2;
                UnitsControlA_T1_Con11.Value = _conc.a_T1;
                UnitsControlA_T2_Con11.Value = _conc.a_T2;
                UnitsControlA_T3_Con11.Value = _conc.a_T3;
                UnitsControlEpsTh_Con11.Value = _conc.EpsTh;
                UnitsControlEpsTh_r2_Con11.Value = _conc.EpsTh_r2;
                UnitsControlEpsTh_T1_Con11.Value = _conc.EpsTh_T1;
                UnitsControlEpsTh_T2_Con11.Value = _conc.EpsTh_T2;
                UnitsControlEpsTh_T3_Con11.Value = _conc.EpsTh_T3;
                UnitsControlfc_Con11.Value = _conc.fc;
                UnitsControlfc_r2_Con11.Value = _conc.fc_r2;
                UnitsControlfc_T1_Con11.Value = _conc.fc_T1;
                UnitsControlfc_T2_Con11.Value = _conc.fc_T2;
                UnitsControlfc_T3_Con11.Value = _conc.fc_T3;
                UnitsControlSc_Con11.Value = _conc.Sc;
                UnitsControlRc_Con11.Value = _conc.Rc;
                UnitsControlMc_Con11.Value = _conc.Mc;
                UnitsControlBc_Con11.Value = _conc.Bc;
                UnitsControlBs_Con11.Value = _conc.Bs;
                UnitsControlPhiS_Con11.Value = _conc.PhiS;
                UnitsControlGammaS_Con11.Value = _conc.GammaS;
                
            }
            else if (Software.IsHistraSolver())
            {
                this.GridBradeviaCon1.Visibility = Visibility.Collapsed;
                this.ImmBradeviaCon1.Visibility = Visibility.Collapsed;
                this.GridBradeviaCon11.Visibility = Visibility.Collapsed;
                this.ImmBradeviaCon11.Visibility = Visibility.Collapsed;
                // Indexes 0, 1 and 2 show the Concrete01, Concrete02 and Concrete04 grid and image
                // respectively and hide the other two.
                switch (this.ComboBoxConstitutiveLaw.SelectedIndex)
                {
                    case 0:
                        this.GridConcrete01.Visibility = Visibility.Visible;
                        this.ImmConcrete01.Visibility = Visibility.Visible;
                        this.GridConcrete02.Visibility = Visibility.Collapsed;
                        this.ImmConcrete02.Visibility = Visibility.Collapsed;
                        this.GridConcrete04.Visibility = Visibility.Collapsed;
                        this.ImmConcrete04.Visibility = Visibility.Collapsed;
                        break;
                    case 1:
                        this.GridConcrete01.Visibility = Visibility.Collapsed;
                        this.ImmConcrete01.Visibility = Visibility.Collapsed;
                        this.GridConcrete02.Visibility = Visibility.Visible;
                        this.ImmConcrete02.Visibility = Visibility.Visible;
                        this.GridConcrete04.Visibility = Visibility.Collapsed;
                        this.ImmConcrete04.Visibility = Visibility.Collapsed;
                        break;
                    case 2:
                        this.GridConcrete01.Visibility = Visibility.Collapsed;
                        this.ImmConcrete01.Visibility = Visibility.Collapsed;
                        this.GridConcrete02.Visibility = Visibility.Collapsed;
                        this.ImmConcrete02.Visibility = Visibility.Collapsed;
                        this.GridConcrete04.Visibility = Visibility.Visible;
                        this.ImmConcrete04.Visibility = Visibility.Visible;
                        break;
                }
                // Runs before the editors are filled, so they display the material's values as
                // SetValues leaves them. Many handlers end by calling this method, so SetValues
                // also runs after each of those edits.
                _conc.SetValues();

                // Ec1, fc1, Epsco, Epscu and Gamma appear in all three Histra panels, and fc2
                // appears in two. An edit made through one panel reaches the other panels' editors
                // only when this method runs again.
                UnitsControlCon1Ec1.Value = _conc.Ec1;
                UnitsControlCon1fc1.Value = _conc.fc1;
                UnitsControlCon1fc2.Value = _conc.fc2;
                UnitsControlCon1Epsco.Value = _conc.Epsco;
                UnitsControlCon1Epscu.Value = _conc.Epscu;
                UnitsControlCon1W.Value = _conc.Gamma;

                UnitsControlCon2Ec1.Value = _conc.Ec1;
                UnitsControlCon2fc1.Value = _conc.fc1;
                UnitsControlCon2fc2.Value = _conc.fc2;
                UnitsControlCon2Epsco.Value = _conc.Epsco;
                UnitsControlCon2Epscu.Value = _conc.Epscu;
                UnitsControlCon2ft.Value = _conc.ft;
                // Concrete02 shows Et2 in its Ets editor and Alpha in its Lambda editor;
                // Concrete04 below shows ft in its fct editor.
                UnitsControlCon2Ets.Value = _conc.Et2;
                UnitsControlCon2Lambda.Value = _conc.Alpha;
                UnitsControlCon2W.Value = _conc.Gamma;

                UnitsControlCon4Ec1.Value = _conc.Ec1;
                UnitsControlCon4fc1.Value = _conc.fc1;
                UnitsControlCon4Epsco.Value = _conc.Epsco;
                UnitsControlCon4Epscu.Value = _conc.Epscu;
                UnitsControlCon4fct.Value = _conc.ft;
                UnitsControlCon4Epstu.Value = _conc.Epstu;
                UnitsControlCon4Beta.Value = _conc.Beta;
                UnitsControlCon4W.Value = _conc.Gamma;
                // The Conc4 type combo mirrors IsMander: index 1 when true and 0 when false. This
                // is the reverse of the mapping in ComboBoxConc4TypeLaw_SelectionChanged.
                if (_conc.IsMander)
                {
                    this.ComboBoxConc4TypeLaw.SelectedIndex = 1;
                }
                else
                {
                    this.ComboBoxConc4TypeLaw.SelectedIndex = 0;
                }
            }
            _suspendEvents = false;
        }

        #endregion

        /// <summary>
        /// Locks or unlocks editing from _model.IsLocked: text boxes and combo boxes through
        /// IsEnabled, value editors through IsReadOnly. It covers the editors of every law, visible
        /// or not. The name box tBox01 is not changed here.
        /// </summary>
        private void SetReadOnly()
        {
            var value = _model.IsLocked;

            this.tBox02.IsEnabled = !value;
            this.ComboBoxConstitutiveLaw.IsEnabled = !value;

            
            this.UnitsControlCon1fc1.IsReadOnly = value; 
            this.UnitsControlCon1fc2.IsReadOnly = value;
            this.UnitsControlCon1Epsco.IsReadOnly = value; 
            this.UnitsControlCon1Epscu.IsReadOnly = value; 
            this.UnitsControlCon1W.IsReadOnly = value;
            this.UnitsControlCon1Ec1.IsReadOnly = value;

            this.UnitsControlCon2fc1.IsReadOnly = value; 
            this.UnitsControlCon2fc2.IsReadOnly = value; 
            this.UnitsControlCon2Epsco.IsReadOnly = value; 
            this.UnitsControlCon2Epscu.IsReadOnly = value; 
            this.UnitsControlCon2Lambda.IsReadOnly = value;
            this.UnitsControlCon2ft.IsReadOnly = value;
            this.UnitsControlCon2Ets.IsReadOnly = value;
            this.UnitsControlCon2W.IsReadOnly = value;
            this.UnitsControlCon2Ec1.IsReadOnly = value;

            this.UnitsControlCon4fc1.IsReadOnly = value;
            this.UnitsControlCon4fct.IsReadOnly = value;
            this.UnitsControlCon4Epsco.IsReadOnly = value; 
            this.UnitsControlCon4Epscu.IsReadOnly = value; 
            this.UnitsControlCon4Epstu.IsReadOnly = value; 
            this.UnitsControlCon4Beta.IsReadOnly = value; 
            this.UnitsControlCon4W.IsReadOnly = value;
            this.ComboBoxConc4TypeLaw.IsEnabled = !value;
            // Concrete04's Ec1 editor stays read-only whenever IsMander is set, even on an
            // unlocked model; otherwise it follows the lock. For example, IsLocked false with
            // IsMander true gives a read-only Ec1 while the other Con4 editors accept input.
            if (_conc.IsMander)
            { this.UnitsControlCon4Ec1.IsReadOnly = true; }
            else
            { this.UnitsControlCon4Ec1.IsReadOnly = value; }

            // The Bradevia editors follow the lock as well, whichever solver is active.
            this.UnitsControlBradeviaCon1Ec1.IsReadOnly = value; 
            this.UnitsControlBradeviaCon1fc1.IsReadOnly = value; 
            this.UnitsControlBradeviaCon1Ec2.IsReadOnly = value; 
            this.UnitsControlBradeviaCon1fc2.IsReadOnly = value; 
            this.UnitsControlBradeviaCon1Et1.IsReadOnly = value; 
            this.UnitsControlBradeviaCon1ft.IsReadOnly = value; 
            this.UnitsControlBradeviaCon1Et2.IsReadOnly = value;
            this.UnitsControlBradeviaCon1Alpha.IsReadOnly = value;
            this.UnitsControlBradeviaCon1W.IsReadOnly = value;

            this.UnitsControlW_Con11.IsReadOnly = value;
            this.UnitsControlE_Con11.IsReadOnly = value;
            this.UnitsControlE_r2_Con11.IsReadOnly = value;
            this.UnitsControlE_T1_Con11.IsReadOnly = value;
            this.UnitsControlE_T2_Con11.IsReadOnly = value;
            this.UnitsControlE_T3_Con11.IsReadOnly = value;
            this.UnitsControlPoisson_Con11.IsReadOnly = value;
            this.UnitsControlPoisson_r2_Con11.IsReadOnly = value;
            this.UnitsControlPoisson_T1_Con11.IsReadOnly = value;
            this.UnitsControlPoisson_T2_Con11.IsReadOnly = value;
            this.UnitsControlPoisson_T3_Con11.IsReadOnly = value;
            this.UnitsControlft_Con11.IsReadOnly = value;
            this.UnitsControlft_r2_Con11.IsReadOnly = value;
            this.UnitsControlft_T1_Con11.IsReadOnly = value;
            this.UnitsControlft_T2_Con11.IsReadOnly = value;
            this.UnitsControlft_T3_Con11.IsReadOnly = value;
            this.UnitsControlA_Con11.IsReadOnly = value;
            this.UnitsControlA_r2_Con11.IsReadOnly = value;
            this.UnitsControlA_T1_Con11.IsReadOnly = value;
            this.UnitsControlA_T2_Con11.IsReadOnly = value;
            this.UnitsControlA_T3_Con11.IsReadOnly = value;
            this.UnitsControlEpsTh_Con11.IsReadOnly = value;
            this.UnitsControlEpsTh_r2_Con11.IsReadOnly = value;
            this.UnitsControlEpsTh_T1_Con11.IsReadOnly = value;
            this.UnitsControlEpsTh_T2_Con11.IsReadOnly = value;
            this.UnitsControlEpsTh_T3_Con11.IsReadOnly = value;
            this.UnitsControlfc_Con11.IsReadOnly = value;
            this.UnitsControlfc_r2_Con11.IsReadOnly = value;
            this.UnitsControlfc_T1_Con11.IsReadOnly = value;
            this.UnitsControlfc_T2_Con11.IsReadOnly = value;
            this.UnitsControlfc_T3_Con11.IsReadOnly = value;
            this.UnitsControlSc_Con11.IsReadOnly = value;
            this.UnitsControlRc_Con11.IsReadOnly = value;
            this.UnitsControlMc_Con11.IsReadOnly = value;
            this.UnitsControlBc_Con11.IsReadOnly = value;
            this.UnitsControlBs_Con11.IsReadOnly = value;
            this.UnitsControlPhiS_Con11.IsReadOnly = value;
            this.UnitsControlGammaS_Con11.IsReadOnly = value;

        }

        #region public method

        /// <summary>
        /// Renames the material and updates the Lb_Nome label; tBox01 keeps its old text until Init
        /// runs again.
        /// </summary>
        public void ChangeNameTemplate(string name)
        {
            this._conc.Name = name;
            Lb_Nome.Content = name;
        }

        /// <summary>
        /// Returns true only if every editor belonging to the law currently stored on the material
        /// reports IsValidated. Editors of other laws are ignored even when they hold invalid
        /// input. Because &amp;= evaluates every operand, each IsValidated in the chosen case is
        /// read. A law not listed in the switch returns true.
        /// </summary>
        public bool IsValidated()
        {
            bool ret = true;
            switch (_conc.ConstitutiveLaw)
            {
                // The Ec1 editors of the three Histra laws are not among the editors checked.
                case ConstitutiveLawConcreteEnum.Concrete01:
                    ret &= UnitsControlCon1Epsco.IsValidated;
                    ret &= UnitsControlCon1Epscu.IsValidated;
                    ret &= UnitsControlCon1fc1.IsValidated;
                    ret &= UnitsControlCon1fc2.IsValidated;
                    ret &= UnitsControlCon1W.IsValidated;

                    break;
                case ConstitutiveLawConcreteEnum.Concrete02:
                    ret &= UnitsControlCon2Epsco.IsValidated;
                    ret &= UnitsControlCon2Epscu.IsValidated;
                    ret &= UnitsControlCon2fc1.IsValidated;
                    ret &= UnitsControlCon2fc2.IsValidated;
                    ret &= UnitsControlCon2W.IsValidated;
                    ret &= UnitsControlCon2Lambda.IsValidated;
                    ret &= UnitsControlCon2ft.IsValidated;
                    ret &= UnitsControlCon2Ets.IsValidated;
                    break;
                case ConstitutiveLawConcreteEnum.Concrete04:
                    ret &= UnitsControlCon4Epsco.IsValidated;
                    ret &= UnitsControlCon4Epscu.IsValidated;
                    ret &= UnitsControlCon4fc1.IsValidated;
                    ret &= UnitsControlCon4fct.IsValidated;
                    ret &= UnitsControlCon4Epstu.IsValidated;
                    ret &= UnitsControlCon4Beta.IsValidated;
                    ret &= UnitsControlCon4W.IsValidated;
                    break;
                case ConstitutiveLawConcreteEnum.BradeviaCon1:
                    ret &= UnitsControlBradeviaCon1Ec1.IsValidated;
                    ret &= UnitsControlBradeviaCon1fc1.IsValidated;
                    ret &= UnitsControlBradeviaCon1Ec2.IsValidated;
                    ret &= UnitsControlBradeviaCon1fc2.IsValidated;
                    ret &= UnitsControlBradeviaCon1Et1.IsValidated;
                    ret &= UnitsControlBradeviaCon1ft.IsValidated;
                    ret &= UnitsControlBradeviaCon1Et2.IsValidated;
                    ret &= UnitsControlBradeviaCon1Alpha.IsValidated;
                    ret &= UnitsControlBradeviaCon1W.IsValidated;
                    break;
                case ConstitutiveLawConcreteEnum.BradeviaCon11:
                    ret &= UnitsControlW_Con11.IsValidated;
                    ret &= UnitsControlE_Con11.IsValidated;
                    ret &= UnitsControlE_r2_Con11.IsValidated;
                    ret &= UnitsControlE_T1_Con11.IsValidated;
                    ret &= UnitsControlE_T2_Con11.IsValidated;
                    ret &= UnitsControlE_T3_Con11.IsValidated;
                    ret &= UnitsControlPoisson_Con11.IsValidated;
                    ret &= UnitsControlPoisson_r2_Con11.IsValidated;
                    ret &= UnitsControlPoisson_T1_Con11.IsValidated;
                    ret &= UnitsControlPoisson_T2_Con11.IsValidated;
                    ret &= UnitsControlPoisson_T3_Con11.IsValidated;
                    ret &= UnitsControlft_Con11.IsValidated;
                    ret &= UnitsControlft_r2_Con11.IsValidated;
                    ret &= UnitsControlft_T1_Con11.IsValidated;
                    ret &= UnitsControlft_T2_Con11.IsValidated;
                    ret &= UnitsControlft_T3_Con11.IsValidated;
                    ret &= UnitsControlA_Con11.IsValidated;
                    ret &= UnitsControlA_r2_Con11.IsValidated;
                    ret &= UnitsControlA_T1_Con11.IsValidated;
                    ret &= UnitsControlA_T2_Con11.IsValidated;
                    ret &= UnitsControlA_T3_Con11.IsValidated;
                    ret &= UnitsControlEpsTh_Con11.IsValidated;
                    ret &= UnitsControlEpsTh_r2_Con11.IsValidated;
                    ret &= UnitsControlEpsTh_T1_Con11.IsValidated;
                    ret &= UnitsControlEpsTh_T2_Con11.IsValidated;
                    ret &= UnitsControlEpsTh_T3_Con11.IsValidated;
                    ret &= UnitsControlfc_Con11.IsValidated;
                    ret &= UnitsControlfc_r2_Con11.IsValidated;
                    ret &= UnitsControlfc_T1_Con11.IsValidated;
                    ret &= UnitsControlfc_T2_Con11.IsValidated;
                    ret &= UnitsControlfc_T3_Con11.IsValidated;
                    ret &= UnitsControlSc_Con11.IsValidated;
                    ret &= UnitsControlRc_Con11.IsValidated;
                    ret &= UnitsControlMc_Con11.IsValidated;
                    ret &= UnitsControlBc_Con11.IsValidated;
                    ret &= UnitsControlBs_Con11.IsValidated;
                    ret &= UnitsControlPhiS_Con11.IsValidated;
                    ret &= UnitsControlGammaS_Con11.IsValidated;
                    break;
            }
            // Example: under Concrete01, a single Con1 editor reporting false makes the result
            // false even if all the others are valid.
            return ret;
        }

        #endregion

        #region event handler

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Copies the name into the material on each change, except while _suspendEvents is raised.
        /// The null check skips the write when no material is bound yet.
        /// </summary>
        private void tBox01_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            if (this._conc != null)
            { this._conc.Name = this.tBox01.Text; }
        }

        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            if (this._conc != null)
            { this._conc.Description = this.tBox02.Text; }
        }

        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application, so the resize cursor set here
        /// stays until MouseLeave resets it to null, which restores each element's own cursor.
        /// </summary>
        private void GridSplitter_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.SizeWE;
        }

        private void GridSplitter_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Takes the value from the sender rather than a named editor, so any editor wired to it
        /// writes Ec1. Unlike most handlers below, it does not call SetUserControls, so the other
        /// editors showing Ec1 keep their old value until the next refresh.
        /// </summary>
        private void UnitsControlEc1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            this._conc.Ec1 = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
        }

        /// <summary>
        /// After storing the value it calls SetUserControls, which copies the material back into
        /// every editor so that panels sharing Epsco agree. That call raises _suspendEvents, so
        /// guarded handlers ignore the ValueChanged events caused by the copy.
        /// </summary>
        private void UnitsControlEpsco_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            this._conc.Epsco = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            SetUserControls();
        }

        private void UnitsControlEpscu_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            this._conc.Epscu = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            SetUserControls();
        }

        private void UnitsControlEpstu_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            this._conc.Epstu = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            SetUserControls();
        }

        private void UnitsControlBeta_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            this._conc.Beta = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
        }

        private void UnitsControlfc1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            this._conc.fc1 = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            SetUserControls();
        }

        private void UnitsControlEc2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            this._conc.Ec2 = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            SetUserControls();
        }

        private void UnitsControlfc2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            this._conc.fc2 = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            SetUserControls();
        }

        private void UnitsControlEt1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            this._conc.Et1 = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            SetUserControls();
        }

        private void UnitsControlAlpha_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (this._suspendEvents)
                return;

            this._conc.Alpha = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            SetUserControls();
        }

        /// <summary>
        /// This handler and those for Et2 and W do not test _suspendEvents. They therefore also run
        /// when SetUserControls assigns their editors, writing the loaded value back into the
        /// material.
        /// </summary>
        private void UnitsControlft_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            this._conc.ft = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            SetUserControls();
        }        

        private void UnitsControlEt2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            this._conc.Et2 = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
            SetUserControls();
        }

        /// <summary>
        /// Gamma is what every W editor shows, across all laws and both solvers.
        /// </summary>
        private void UnitsControlW_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            this._conc.Gamma = (sender as CommonIDEControls.CustomStandard.UnitsControl).Value;
        }

        /// <summary>
        /// Index 0 clears IsMander and any other index sets it. SetReadOnly must follow
        /// SetUserControls because it reads IsMander to decide whether Concrete04's Ec1 editor is
        /// editable. The null check returns while no material is bound.
        /// </summary>
        private void ComboBoxConc4TypeLaw_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._conc == null)
                return;

            if (this.ComboBoxConc4TypeLaw.SelectedIndex == 0)
            {
                this._conc.IsMander = false;
            }
            else
            {
                this._conc.IsMander = true;
            }
            SetUserControls();
            SetReadOnly();

        }

        /// <summary>
        /// Maps the combo index onto a law using the active solver's item order, then refreshes the
        /// visible grid. Index -1 matches no case, so the law is left unchanged, but
        /// SetUserControls still runs. It does not test _suspendEvents, so Init's SelectedIndex
        /// assignments also land here once _conc is set.
        /// </summary>
        private void ComboBoxConstitutiveLaw_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._conc == null)
                return;

            if (Software.Solver == SolverEnum.Bradevia)
            {
                switch (this.ComboBoxConstitutiveLaw.SelectedIndex)
                {
                    case 0:
                        this._conc.ConstitutiveLaw = ConstitutiveLawConcreteEnum.BradeviaCon1;
                        break;
                    case 1:
                        this._conc.ConstitutiveLaw = ConstitutiveLawConcreteEnum.BradeviaCon11;
                        break;
                }
            }
            else if (Software.IsHistraSolver())
            {
                switch (this.ComboBoxConstitutiveLaw.SelectedIndex)
                {
                    case 0:
                        this._conc.ConstitutiveLaw = ConstitutiveLawConcreteEnum.Concrete01;
                        break;
                    case 1:
                        this._conc.ConstitutiveLaw = ConstitutiveLawConcreteEnum.Concrete02;
                        break;
                    case 2:
                        this._conc.ConstitutiveLaw = ConstitutiveLawConcreteEnum.Concrete04;
                        break;
                }
            }

            SetUserControls();
        }

        /// <summary>
        /// Each Con11 handler reads e.NewValue rather than the sender and writes one property
        /// straight into the material. None of them tests _suspendEvents or refreshes the other
        /// editors.
        /// </summary>
        private void UnitsControlE_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.E = e.NewValue;
        }

        private void UnitsControlE_r2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.E_r2 = e.NewValue;
        }

        private void UnitsControlE_T1_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.E_T1 = e.NewValue;
        }

        private void UnitsControlE_T2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.E_T2 = e.NewValue;
        }

        private void UnitsControlE_T3_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.E_T3 = e.NewValue;
        }

        private void UnitsControlPoisson_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.Poisson = e.NewValue;
        }

        private void UnitsControlPoisson_r2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.Poisson_r2 = e.NewValue;
        }

        private void UnitsControlPoisson_T1_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.Poisson_T1 = e.NewValue;
        }

        private void UnitsControlPoisson_T2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.Poisson_T2 = e.NewValue;
        }

        private void UnitsControlPoisson_T3_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.Poisson_T3 = e.NewValue;
        }

        /// <summary>
        /// Writes the same ft property that the Concrete02, Concrete04 and Bradevia Con1 tensile
        /// editors display, so those editors show the new value only after SetUserControls next
        /// runs.
        /// </summary>
        private void UnitsControlft_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.ft = e.NewValue;
        }

        private void UnitsControlft_r2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.ft_r2 = e.NewValue;
        }

        private void UnitsControlft_T1_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.ft_T1 = e.NewValue;
        }

        private void UnitsControlft_T2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.ft_T2 = e.NewValue;
        }

        private void UnitsControlft_T3_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.ft_T3 = e.NewValue;
        }

        private void UnitsControlA_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.a = e.NewValue;
        }

        private void UnitsControlA_r2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.a_r2 = e.NewValue;
        }

        private void UnitsControlA_T1_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.a_T1 = e.NewValue;
        }

        private void UnitsControlA_T2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.a_T2 = e.NewValue;
        }

        private void UnitsControlA_T3_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.a_T3 = e.NewValue;
        }

        private void UnitsControlEpsTh_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.EpsTh = e.NewValue;
        }

        private void UnitsControlEpsTh_r2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.EpsTh_r2 = e.NewValue;
        }

        private void UnitsControlEpsTh_T1_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.EpsTh_T1 = e.NewValue;
        }

        private void UnitsControlEpsTh_T2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.EpsTh_T2 = e.NewValue;
        }

        private void UnitsControlEpsTh_T3_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.EpsTh_T3 = e.NewValue;
        }

        private void UnitsControlfc_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.fc = e.NewValue;
        }

        private void UnitsControlfc_r2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.fc_r2 = e.NewValue;
        }

        private void UnitsControlfc_T1_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.fc_T1 = e.NewValue;
        }

        private void UnitsControlfc_T2_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.fc_T2 = e.NewValue;
        }

        private void UnitsControlfc_T3_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.fc_T3 = e.NewValue;
        }

        private void UnitsControlSc_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.Sc = e.NewValue;
        }

        private void UnitsControlRc_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.Rc = e.NewValue;
        }

        private void UnitsControlMC_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.Mc = e.NewValue;
        }

        private void UnitsControlBc_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.Bc = e.NewValue;
        }

        private void UnitsControlBs_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.Bs = e.NewValue;
        }

        private void UnitsControlPhiS_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.PhiS = e.NewValue;
        }

        /// <summary>
        /// Like the other Con11 handlers, it also runs when SetUserControls loads GammaS into its
        /// editor, storing that same value back into the material.
        /// </summary>
        private void UnitsControlGammaS_Con11_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _conc.GammaS = e.NewValue;
        }
        #endregion
    }
}
