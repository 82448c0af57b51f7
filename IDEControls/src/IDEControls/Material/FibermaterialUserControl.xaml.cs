/*
 * Binds one FiberMaterial and one Model to a WPF form that has four reinforcement panels, shows
 * only the panel for the fiber's reinforcement mode, and copies the fiber's values into that
 * panel's controls. Init(ref fiber, ref model) stores both references and fills the name and
 * description, then InitRinforzo picks the panel and calls that mode's Init method. Each Init
 * method ends in SetReadOnly, which decides what can be edited from the model's lock and from the
 * fiber's preset choices. User edits flow back through event handlers that write straight into the
 * stored fiber object, then either re-run the mode's Init or recompute derived values. A
 * _suspendEvents flag is raised while code fills controls, so that handlers which test it do not
 * write those programmatic changes back.
 */
namespace IDEcontrols.Material
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using CommonIDEControls.CustomStandard;
    using ModelLibrary;
    using Objects.Material;
    using UtilityLibrary.Tipi;

    /// <summary>
    /// Logica di interazione per FiberMaterialUserControl.xaml
    /// </summary>
    public partial class FiberMaterialsUserControl
    {
        /// <summary>
        /// The fiber being edited. Every handler writes user input directly into this object, and
        /// every Init method reads from it, so it is the single state shared by all the code below.
        /// </summary>
        private FiberMaterial     _fiber;
        /// <summary>
        /// True while code is pushing values into controls. Handlers that test it return at once,
        /// so values set by code are not treated as user edits and copied back into _fiber.
        /// </summary>
        private bool              _suspendEvents;
        /// <summary>
        /// Supplies IsLocked to SetReadOnly. SetReadOnly reads it without a null check, so it must
        /// be set before any Init method or the checkbox click handler runs.
        /// </summary>
        private Model             _model;


        public FiberMaterialsUserControl()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Refills the whole form from the fiber and model already stored. It reads _fiber.Name
        /// straight away, so it only works after the two-argument overload has run at least once.
        /// </summary>
        public void Init()
        {
            this.Init(ref _fiber, ref _model);
        }
        /// <summary>
        /// Stores both references first, because InitRinforzo, the panel Init methods and
        /// SetReadOnly all read the fields rather than the parameters. The two text assignments run
        /// with _suspendEvents false, so the TextChanged handlers copy the same strings back into
        /// the fiber.
        /// </summary>
        public void Init(ref FiberMaterial fiber,ref Model model)
        {
            _fiber = fiber;
            _model = model;

            this.tBox01.Text = _fiber.Name;
            this.tBox02.Text = _fiber.Description;

            // The fiber parameter is the same object just stored in _fiber, so the mode read here
            // is the fiber's current Rinforzo value.
            this.InitRinforzo(fiber.Rinforzo);

        }

        /// <summary>
        /// Collapses all four panels before the switch, so at most one panel is visible afterwards.
        /// A Rinforzo value outside the four cases leaves every panel hidden and the combo
        /// selection unchanged. The combo index used for each mode must match the item order in
        /// XAML: 0 Ristruttura, 1 advanced, then 2 and 3 for the two FRP modes.
        /// </summary>
        private void InitRinforzo(RinforzoEnum rinforzo)
        {
            _suspendEvents = true;
            this.DalterenRISTRUTTURA.Visibility =      Visibility.Collapsed;
            this.DalterenFRP.Visibility =              Visibility.Collapsed;
            this.FRP_CNR.Visibility =                  Visibility.Collapsed;
            this.AdvancedMode.Visibility =             Visibility.Collapsed;

            switch (rinforzo)
            {
                // The flag raised above stops ComboBoxRinforzo_SelectionChanged from treating the
                // index change as a user choice and calling InitRinforzo again.
                case RinforzoEnum.DalterenRistruttura:
                    DalterenRISTRUTTURA.Visibility =  Visibility.Visible;
                     this.InitRistruttura();
                     this.ComboBoxRinforzo.SelectedIndex = 0;
                    break;
                case RinforzoEnum.AdvancedMode:
                    AdvancedMode.Visibility = Visibility.Visible;
                    this.InitAdvanced();
                    this.ComboBoxRinforzo.SelectedIndex = 1;
                    break;
                // This FRP mode fills its controls through InitFRP_CNR as well, so both FRP modes
                // share one Init method and the same product, mortar and masonry handling.
                case RinforzoEnum.DalterenFRP:
                    DalterenFRP.Visibility =       Visibility.Visible;
                    this.InitFRP_CNR();
                    this.ComboBoxRinforzo.SelectedIndex = 2;
                    break;
                case RinforzoEnum.FRP_CNR:
                    FRP_CNR.Visibility =           Visibility.Visible;
                    this.InitFRP_CNR();

                    this.ComboBoxRinforzo.SelectedIndex = 3;
                    break;
            }
            _suspendEvents = false;
        }

        /// <summary>
        /// Fills the FRP controls from the fiber. SetFRP runs first with fixed arguments, so every
        /// value shown afterwards is whatever the fiber holds once that call returns. The flag
        /// stays raised while the combos and unit controls are set, so their handlers do not write
        /// the values straight back.
        /// </summary>
        public void InitFRP_CNR()
        {
            _suspendEvents = true;
            _fiber.SetFRP(1f, 1f, 1f, 1f, 1f, 1f, 1f);

            if (_fiber.FRP_Product == FRP_ProductEnum.Custom)
            {
                // Custom sits at combo index 7 whatever its numeric enum value, so it is matched
                // first and not passed through the offset below.
                this.ComboBoxFrp_Product.SelectedIndex = 7;
            }
            else
            {
                // Every other product sits one below its enum value. For example, an FRP_Product
                // of 3 selects item 2, and ComboBoxFrp_Product_SelectionChanged reverses this with
                // +1.
                this.ComboBoxFrp_Product.SelectedIndex = (int)_fiber.FRP_Product - 1;
            }


            this.UnitsControlFrp_bf.Value =              _fiber.FRP_bf;
            this.UnitsControlFrp_b.Value =               _fiber.FRP_b;
            this.UnitsControlFrp_TensileStrength.Value = _fiber.FRP_TensileStrength;
            this.UnitsControlFrp_Ef.Value =              _fiber.FRP_Ef;
            this.UnitsControlFrp_Kb.Value =              _fiber.FRP_Kb;

            // The epoxy product None maps to item 0 and the single listed product maps to item 1.
            // Any other value leaves the current selection as it is.
            switch (_fiber.EpoxyMortarProduct)
            {
                case EpoxyMortarProductEnum.None:
                    this.ComboBoxFrpEpoxyMortarProduct.SelectedIndex = 0;
                    break;
                case EpoxyMortarProductEnum.MAXEPOKOTE_EPM775_04:
                    this.ComboBoxFrpEpoxyMortarProduct.SelectedIndex = 1;
                    break;
            }
            this.UnitsControlFrp_MortarThickness.Value =  _fiber.FRP_Ta;
            this.UnitsControlFrp_MortarG.Value =           _fiber.FRP_Ga;

            // A direct cast, so the masonry combo items must follow FRPMasonryTypeEnum order. For
            // example, an enum value of 2 selects item 2.
            this.ComboBoxFrp_MasonryType.SelectedIndex = (int)_fiber.FRPMasonryType;
            this.UnitsControlFrp_c1.Value =               _fiber.FRP_C1;
            this.UnitsControlFrp_Su.Value =               _fiber.FRP_Su;
            this.UnitsControlFrp_Kg.Value =               _fiber.FRP_Kg;



            // SetReadOnly runs last, so editability reflects the product, epoxy and masonry
            // choices loaded just above.
            this.SetReadOnly();
            _suspendEvents = false;
        }
        /// <summary>
        /// Fills the Ristruttura panel. The checkbox is set from the fiber first because both the
        /// branch below and SetReadOnly key on the same flag.
        /// </summary>
        public void InitRistruttura()
        {
            _suspendEvents = true;

            this.CheckBoxRistrutturaCustomAdvancedParameters.IsChecked = _fiber.RistrutturaCustomAdvancedParameters;

            //Performo il check
            if (!_fiber.RistrutturaCustomAdvancedParameters)
            {
                // Without custom parameters, the fiber recomputes its Ristruttura values here,
                // before they are copied into the controls. With custom parameters on, the stored
                // values are shown unchanged.
                _fiber.SetRistruttura();
            }


            // The net type, mortar type and exposition combos are set by casting the enum to an
            // index, so each combo's item order must match its enum order.
            this.ComboBoxRistrutturaNetType.SelectedIndex = (int)_fiber.RistrutturaNetType;
            this.UnitsControlRistrutturaNetSize.Value = _fiber.RistrutturaNetSize;
            this.UnitsControlRistrutturaNetTensileStrength.Value = _fiber.RistrutturaNetTensileStrength;
            this.UnitsControlRistrutturaNetAxialStiffness.Value = _fiber.RistrutturaNetAxialStiffness;
            this.UnitsControlRistrutturaAf.Value = _fiber.RistrutturaAf;

            this.ComboBoxRistrutturaMortarType.SelectedIndex = (int)_fiber.DalterenMortarType;
            this.UnitsControlThicknessMortar.Value = _fiber.ThicknessMortar;
            this.ComboBoxRistrutturaMortarExpositionCondition.SelectedIndex = (int)_fiber.DalterenMortarExposition;
            this.UnitsControlRistrutturaMortarSafetyFactor.Value = _fiber.DalterenMortarSafetyFactor;
            this.UnitsControlRistrutturaMortarEtaA.Value = _fiber.RistrutturaEtaA;
            this.UnitsControlRistrutturaMortarW.Value = _fiber.DalterenMortarW;
            this.UnitsControlRistrutturaMortarElasticModulus.Value = _fiber.DalterenMortarElasticModulus;
            this.UnitsControlRistrutturaMortarTensileStrength.Value = _fiber.DalterenMortarTensileStrength;
            this.UnitsControlRistrutturaMortarCompressiveStrength.Value = _fiber.DalterenMortarCompressiveStrength;


            // Copies the fiber, flexure and sliding values into the panel after the inputs, so the
            // panel shows what SetRistruttura left on the fiber.
            this.UpdateMechanicalParametersRistruttura();


            this.SetReadOnly();
            _suspendEvents = false;
        }

        /// <summary>
        /// Pushes the fiber, flexure and sliding values of the fiber into the Ristruttura panel's
        /// controls. It runs at the end of InitRistruttura and again after every unit edit made in
        /// Ristruttura mode. These are the same fiber properties, such as E, SigmaF, Kn and Gs,
        /// that the advanced panel edits, so a change made in either panel alters both.
        /// </summary>
        private void UpdateMechanicalParametersRistruttura()
        {
            this.UnitsControlRistrutturaFiberE.Value =                        _fiber.E;
            this.UnitsControlRistrutturaFiberTensileStrength.Value =          _fiber.SigmaF;
            this.UnitsControlRistrutturaFiberDuctility.Value =                _fiber.Ductility;
            this.UnitsControlRistrutturaFiberThickness.Value =                _fiber.Thickness;


            this.UnitsControlRistrutturaNormalStiffness.Value =               _fiber.Kn;
            this.UnitsControlRistrutturaTensileStrength.Value =               _fiber.SigmaT;
            this.UnitsControlRistrutturaGt.Value =                            _fiber.Gt;
            this.UnitsControlRistrutturaCompressiveStrength.Value =           _fiber.SigmaC;
            this.UnitsControlRistrutturaGc.Value =                            _fiber.Gc;

            this.UnitsControlRistrutturaSlidingStiffness.Value =              _fiber.Ks;
            this.UnitsControlRistrutturaSlidingCohesion.Value =               _fiber.c;
            this.UnitsControlRistrutturaSlidingFrictionCoefficient.Value =    _fiber.Mu;
            this.UnitsControlRistrutturaGs.Value =                            _fiber.Gs;
        }


        /// <summary>
        /// Fills the advanced panel. Every time it runs, it first overwrites the fiber's three
        /// constitutive laws with elastic debonding, bilinear delamination and an elastic fiber, so
        /// any other law stored on the fiber is replaced.
        /// </summary>
        public void InitAdvanced()
        {
            _suspendEvents = true;
            _fiber.ConstitutiveLawDebonding =   ConstitutiveLawDebondingEnum.Elastic;
            _fiber.ConstitutiveLawDelamination =ConstitutiveLawDelaminationEnum.Bilinear;
            _fiber.ConstitutiveLawFiber =       ConstitutiveLawFiberEnum.Elastic;

            // UnitsControlW shows and edits Gamma, as the matching case in
            // UnitsControl_ValueChanged confirms.
            UnitsControlW.Value =               _fiber.Gamma;
            UnitsControlE.Value =               _fiber.E;
            UnitsControlDuctility.Value =       _fiber.Ductility;
            UnitsControlDuctilityC.Value =      _fiber.DuctilityC;
            UnitsControlSigmaF.Value =          _fiber.SigmaF;
            UnitsControlSigmaFc.Value =         _fiber.SigmaFc;
            UnitsControlThicknessAdvanced.Value = _fiber.Thickness;
            UnitsControlKn.Value =              _fiber.Kn;
            UnitsControlSigmaT.Value =          _fiber.SigmaT;
            UnitsControlGt.Value =              _fiber.Gt;
            UnitsControlSigmaC.Value =          _fiber.SigmaC;
            UnitsControlGc.Value =              _fiber.Gc;
            UnitsControlKs.Value =              _fiber.Ks;
            UnitsControlC.Value =               _fiber.c;
            UnitsControlMu.Value =              _fiber.Mu;
            UnitsControlGs.Value =              _fiber.Gs;

            this.SetReadOnly();
            _suspendEvents = false;
        }
        /// <summary>
        /// Sets only the editability of controls across all panels, not their values. It is called
        /// again whenever a preset choice or the custom-parameters checkbox changes.
        /// </summary>
        private void SetReadOnly()
        {
            bool isLocked = _model.IsLocked;
            tBox02.IsEnabled = !isLocked;

            // Outside a debugger session the reinforcement-mode combo is always disabled, so the
            // mode cannot be changed from this control. With a debugger attached, the combo
            // follows the lock.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                ComboBoxRinforzo.IsEnabled = false;
            }
            else
            {
                ComboBoxRinforzo.IsEnabled = !isLocked;
            }



            // The advanced panel has no presets, so each of its fields is read-only exactly when
            // the model is locked.
            UnitsControlW.IsReadOnly =           isLocked;
            UnitsControlE.IsReadOnly =           isLocked;
            UnitsControlDuctility.IsReadOnly =   isLocked;
            UnitsControlSigmaF.IsReadOnly =      isLocked;
            UnitsControlSigmaFc.IsReadOnly =     isLocked;
            UnitsControlDuctilityC.IsReadOnly =  isLocked;
            UnitsControlThicknessAdvanced.IsReadOnly = isLocked;
            UnitsControlKn.IsReadOnly =          isLocked;
            UnitsControlSigmaT.IsReadOnly =      isLocked;
            UnitsControlGt.IsReadOnly =          isLocked;
            UnitsControlSigmaC.IsReadOnly =      isLocked;
            UnitsControlGc.IsReadOnly =          isLocked;
            UnitsControlKs.IsReadOnly =          isLocked;
            UnitsControlC.IsReadOnly =           isLocked;
            UnitsControlMu.IsReadOnly =          isLocked;
            UnitsControlGs.IsReadOnly =          isLocked;

            // With custom advanced parameters the fiber, flexure and sliding fields are editable,
            // while the net and mortar inputs are frozen. In this branch a locked model still
            // keeps the fiber, flexure and sliding fields read-only.
            if (_fiber.RistrutturaCustomAdvancedParameters)
            {
                //Rinforzo Dalteren Ristrutturaa
                bool advanced = isLocked; //solo i meccanichi sono editabili
                //adv
                UnitsControlRistrutturaFiberE.IsReadOnly =                         advanced;
                // As a worked case, an unlocked model here gives advanced = false, so these fields
                // accept input, while the net and mortar fields below are forced read-only.
                UnitsControlRistrutturaFiberTensileStrength.IsReadOnly =           advanced;
                UnitsControlRistrutturaFiberDuctility.IsReadOnly =                 advanced;
                UnitsControlRistrutturaFiberThickness.IsReadOnly =                 advanced;

                UnitsControlRistrutturaNormalStiffness.IsReadOnly =                advanced;
                UnitsControlRistrutturaTensileStrength.IsReadOnly =                advanced;
                UnitsControlRistrutturaGt.IsReadOnly =                             advanced;
                UnitsControlRistrutturaCompressiveStrength.IsReadOnly =            advanced;
                UnitsControlRistrutturaGc.IsReadOnly  =                            advanced;

                UnitsControlRistrutturaSlidingStiffness.IsReadOnly =               advanced;
                UnitsControlRistrutturaSlidingCohesion.IsReadOnly =                advanced;
                UnitsControlRistrutturaSlidingFrictionCoefficient.IsReadOnly =     advanced;
                UnitsControlRistrutturaGs.IsReadOnly =                             advanced;

                //net
                advanced = true;
                ComboBoxRistrutturaNetType.IsEnabled =            false;
                UnitsControlRistrutturaNetSize.IsReadOnly =            advanced;
                UnitsControlRistrutturaNetTensileStrength.IsReadOnly = advanced;
                UnitsControlRistrutturaNetAxialStiffness.IsReadOnly =  advanced;
                UnitsControlRistrutturaAf.IsReadOnly =                 advanced;

                //mortar
                ComboBoxRistrutturaMortarType.IsEnabled =                                    !advanced;
                ComboBoxRistrutturaMortarExpositionCondition.IsEnabled =                     !advanced;
                UnitsControlRistrutturaMortarEtaA.IsReadOnly =                                       advanced;
                UnitsControlThicknessMortar.IsReadOnly =                                             advanced;
                UnitsControlRistrutturaMortarW.IsReadOnly =                                          advanced;
                UnitsControlRistrutturaMortarTensileStrength.IsReadOnly =                            advanced;
                UnitsControlRistrutturaMortarCompressiveStrength.IsReadOnly =                        advanced;
                UnitsControlRistrutturaMortarElasticModulus.IsReadOnly =                             advanced;
                UnitsControlRistrutturaMortarSafetyFactor.IsReadOnly =                               advanced;




            }
            else
            {


                //Rinforzo Dalteren Ristrutturaa
                bool advanced = true;
                //adv
                UnitsControlRistrutturaFiberE.IsReadOnly =                         advanced;
                // Without custom parameters, the fiber, flexure and sliding fields are read-only
                // even on an unlocked model.
                UnitsControlRistrutturaFiberTensileStrength.IsReadOnly =           advanced;
                UnitsControlRistrutturaFiberDuctility.IsReadOnly =                 advanced;
                UnitsControlRistrutturaFiberThickness.IsReadOnly =                 advanced;

                UnitsControlRistrutturaNormalStiffness.IsReadOnly =                advanced;
                UnitsControlRistrutturaTensileStrength.IsReadOnly =                advanced;
                UnitsControlRistrutturaGt.IsReadOnly =                             advanced;
                UnitsControlRistrutturaCompressiveStrength.IsReadOnly =            advanced;
                UnitsControlRistrutturaGc.IsReadOnly  =                            advanced;

                UnitsControlRistrutturaSlidingStiffness.IsReadOnly =               advanced;
                UnitsControlRistrutturaSlidingCohesion.IsReadOnly =                advanced;
                UnitsControlRistrutturaSlidingFrictionCoefficient.IsReadOnly =     advanced;
                UnitsControlRistrutturaGs.IsReadOnly =                             advanced;

                //net
                advanced=   isLocked || (_fiber.RistrutturaNetType != RistrutturaNetTypeEnum.Custom);


                // The net type combo follows only the lock. The four net values are editable only
                // when the model is unlocked and the net type is Custom. For example, unlocked
                // with a preset net gives false || true = true, so they are read-only; unlocked
                // with Custom gives false, so they are editable.
                ComboBoxRistrutturaNetType.IsEnabled =                            !isLocked;
                UnitsControlRistrutturaNetSize.IsReadOnly =                            advanced;
                UnitsControlRistrutturaNetTensileStrength.IsReadOnly =                 advanced;
                UnitsControlRistrutturaNetAxialStiffness.IsReadOnly =                  advanced;
                UnitsControlRistrutturaAf.IsReadOnly =                                 advanced;

                //mortar
                advanced = isLocked || (_fiber.DalterenMortarType != DalterenMortarTypeEnum.Custom);
                // The mortar combos follow only the lock, while the derived mortar properties
                // below use the same rule as the net values: editable only when unlocked and the
                // mortar type is Custom.
                ComboBoxRistrutturaMortarType.IsEnabled =                                        !isLocked;
                ComboBoxRistrutturaMortarExpositionCondition.IsEnabled =                         !isLocked;
                // EtaA has its own rule: it is editable only when unlocked and the exposition is
                // EnvironmentalExposure_B_or_C. Any other exposition makes it read-only, whatever
                // the mortar type.
                bool exposition = isLocked || (_fiber.DalterenMortarExposition != DalterenMortarExpositionEnum.EnvironmentalExposure_B_or_C);
                UnitsControlRistrutturaMortarEtaA.IsReadOnly =                                          exposition;  
                // Mortar thickness ignores the mortar type and is read-only only when the model is
                // locked.
                UnitsControlThicknessMortar.IsReadOnly =                                      isLocked;                            
                UnitsControlRistrutturaMortarW.IsReadOnly =                                             advanced;
                UnitsControlRistrutturaMortarTensileStrength.IsReadOnly =                               advanced;
                UnitsControlRistrutturaMortarCompressiveStrength.IsReadOnly =                           advanced;
                UnitsControlRistrutturaMortarElasticModulus.IsReadOnly =                                advanced;
                UnitsControlRistrutturaMortarSafetyFactor.IsReadOnly =                                  advanced;



            }


       



            //-------------------------------------------------------
            //DalterenFRP
            ComboBoxFrp_Product.IsEnabled =              !isLocked;
            // The two width-like FRP inputs depend only on the lock.
            UnitsControlFrp_bf.IsReadOnly =                 isLocked;
            UnitsControlFrp_b.IsReadOnly =                  isLocked;

            // Tensile strength and Ef are editable only for a Custom product on an unlocked model.
            // A listed product always makes them read-only.
            if (_fiber.FRP_Product == FRP_ProductEnum.Custom)
            {
                UnitsControlFrp_TensileStrength.IsReadOnly =    isLocked;
                UnitsControlFrp_Ef.IsReadOnly =                 isLocked;
            }
            else
            {
                UnitsControlFrp_TensileStrength.IsReadOnly =    true;
                UnitsControlFrp_Ef.IsReadOnly =                 true;
            }

            // Kb is always read-only, and so are Su and Kg further down, so these controls only
            // ever display values.
            UnitsControlFrp_Kb.IsReadOnly =                 true;


             ComboBoxFrpEpoxyMortarProduct.IsEnabled =    !isLocked;
            // Mortar thickness and Ga are editable only when no epoxy product is chosen and the
            // model is unlocked. Choosing a product makes them read-only.
            if (_fiber.EpoxyMortarProduct == EpoxyMortarProductEnum.None)
            {
                 UnitsControlFrp_MortarThickness.IsReadOnly =     isLocked;
                 UnitsControlFrp_MortarG.IsReadOnly =             isLocked;
            }
            else
            {
                 UnitsControlFrp_MortarThickness.IsReadOnly =     true;
                 UnitsControlFrp_MortarG.IsReadOnly =             true;
            }

             ComboBoxFrp_MasonryType.IsEnabled =              !isLocked;
             UnitsControlFrp_c1.IsReadOnly =                  isLocked;
             UnitsControlFrp_Su.IsReadOnly =                  true;
             UnitsControlFrp_Kg.IsReadOnly =                  true;

             //imm

            switch (_fiber.FRPMasonryType)
            {
                // Toggles the two masonry images by type, and
                // IrregularExtremeWithStructuralConnections shows both. A type not listed in the
                // switch leaves both images as they were.
                case FRPMasonryTypeEnum.UncoursedStoneMasonry:
                    ImageFrpMuraturaMattoni.Visibility = Visibility.Visible;
                    ImageFrpMuraturaIrregolare.Visibility = Visibility.Collapsed;
                    break;
                case FRPMasonryTypeEnum.IrregularExtreme:
                case FRPMasonryTypeEnum.CourseStoneMasonry:
                    ImageFrpMuraturaMattoni.Visibility = Visibility.Collapsed;
                    ImageFrpMuraturaIrregolare.Visibility = Visibility.Visible;
                    break;
                case FRPMasonryTypeEnum.IrregularExtremeWithStructuralConnections:
                    ImageFrpMuraturaMattoni.Visibility = Visibility.Visible;
                    ImageFrpMuraturaIrregolare.Visibility = Visibility.Visible;
                    break;
            }

        }


        /// <summary>
        /// Renames the fiber and updates the label only. tBox01 is not touched, so the text box
        /// keeps the old name until Init runs again.
        /// </summary>
        public void ChangeNameTemplate(string name)
        {
            _fiber.Name= name;
            this.Lb_Nome.Content =name;
        }
        /// <summary>
        /// Performs no checks and reports the form as valid for every input.
        /// </summary>
        public bool IsValidated()
        {
            return true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Both the suspend test and the null test are needed. Text set by code is skipped, and a
        /// TextChanged raised before Init has stored a fiber is ignored.
        /// </summary>
        private void tBox01_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents)
            {
                return;
            }

            if (_fiber != null)
            {
                _fiber.Name = this.tBox01.Text;
            }
        }
        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents)
            {
                return;
            }

            if (_fiber != null)
            {
                _fiber.Description = this.tBox02.Text;
            }
        }
        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application, so the MouseLeave handler below
        /// must clear it, or the resize cursor would stay everywhere.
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
        /// Tests for a null fiber and for the suspend flag first, so selection changes made during
        /// XAML load or by InitRinforzo are ignored.
        /// </summary>
        private void ComboBoxRinforzo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_fiber == null)
            {
                return;
            }
            if (_suspendEvents)
            {
                return;
            }
            if( this.ComboBoxRinforzo.SelectedItem is ComboBoxItem item)
            {
                // The as cast yields null for a missing or non-string Tag. A null or unknown tag
                // matches no case and keeps the AdvancedMode default.
                string tag = item.Tag as string;
                RinforzoEnum rinforzoType = RinforzoEnum.AdvancedMode;
                switch (tag)
                {
                    case "AdvancedMode":                rinforzoType = RinforzoEnum.AdvancedMode; break;
                    case "DalterenRistruttura":         rinforzoType = RinforzoEnum.DalterenRistruttura; break;
                    case "DalterenFRP":                 rinforzoType = RinforzoEnum.DalterenFRP; break;
                    case "FRP_CNR":                     rinforzoType = RinforzoEnum.FRP_CNR; break;
                }
                // The mode is stored on the fiber before the panel is rebuilt.
                // UnitsControl_ValueChanged later switches on _fiber.Rinforzo, not on the visible
                // panel.
                _fiber.Rinforzo = rinforzoType;
                InitRinforzo(rinforzoType);
            }
        }


       /// <summary>
       /// A single handler shared by every unit control. It routes each value to a fiber property
       /// by the control's Name string.
       /// </summary>
       private void UnitsControl_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents)
            {
                return;
            }

            if (_fiber == null)
            {
                return;
            }

            // The case labels must match the controls' x:Name values exactly. A renamed control
            // matches no case, so its value is silently not stored, though the recompute step
            // below still runs.
            switch ((sender as UnitsControl).Name)
            {
                case "UnitsControlFrp_bf":                                      _fiber.FRP_bf = (sender as UnitsControl).Value; break;
                case "UnitsControlFrp_b":                                       _fiber.FRP_b = (sender as UnitsControl).Value; break;
                case "UnitsControlFrp_TensileStrength":                         _fiber.FRP_TensileStrength = (sender as UnitsControl).Value; break;
                case "UnitsControlFrp_Ef":                                      _fiber.FRP_Ef = (sender as UnitsControl).Value; break;
                case "UnitsControlFrp_Kb":                                      _fiber.FRP_Kb = (sender as UnitsControl).Value; break;
                case "UnitsControlFrp_MortarThickness":                         _fiber.FRP_Ta = (sender as UnitsControl).Value; break;
                case "UnitsControlFrp_MortarG":                                 _fiber.FRP_Ga = (sender as UnitsControl).Value; break;
                case "UnitsControlFrp_c1":                                      _fiber.FRP_C1 = (sender as UnitsControl).Value; break;
                case "UnitsControlFrp_Su":                                      _fiber.FRP_Su = (sender as UnitsControl).Value; break;
                case "UnitsControlFrp_Kg":                                      _fiber.FRP_Kg = (sender as UnitsControl).Value; break;

                // Several of these properties, such as E, SigmaF, Ductility and Thickness, are
                // also written by advanced-panel controls further down, so both panels edit the
                // same fiber values.
                case "UnitsControlRistrutturaFiberE":                           _fiber.E = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaFiberTensileStrength":             _fiber.SigmaF = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaFiberDuctility":                   _fiber.Ductility = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaFiberThickness":                   _fiber.Thickness = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaNormalStiffness":                  _fiber.Kn = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaTensileStrength":                  _fiber.SigmaT = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaGt":                               _fiber.Gt = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaCompressiveStrength":              _fiber.SigmaC = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaGc":                               _fiber.Gc = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaSlidingStiffness":                 _fiber.Ks = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaSlidingCohesion":                  _fiber.c = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaSlidingFrictionCoefficient":       _fiber.Mu = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaGs":                               _fiber.Gs = (sender as UnitsControl).Value; break;

                case "UnitsControlRistrutturaMortarEtaA":                       _fiber.RistrutturaEtaA = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaAf":                               _fiber.RistrutturaAf = (sender as UnitsControl).Value; break;

                case "UnitsControlThicknessAdvanced":                           _fiber.Thickness = (sender as UnitsControl).Value; break;
                case "UnitsControlDuctilityC":                                  _fiber.DuctilityC = (sender as UnitsControl).Value; break;
                case "UnitsControlThicknessMortar":                             _fiber.ThicknessMortar = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaNetSize":                          _fiber.RistrutturaNetSize = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaNetTensileStrength":               _fiber.RistrutturaNetTensileStrength = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaNetAxialStiffness":                _fiber.RistrutturaNetAxialStiffness = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaMortarTensileStrength":            _fiber.DalterenMortarTensileStrength = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaMortarCompressiveStrength":        _fiber.DalterenMortarCompressiveStrength = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaMortarElasticModulus":             _fiber.DalterenMortarElasticModulus = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaMortarSafetyFactor":               _fiber.DalterenMortarSafetyFactor = (sender as UnitsControl).Value; break;
                case "UnitsControlRistrutturaMortarW":                          _fiber.DalterenMortarW = (sender as UnitsControl).Value; break;



                case "UnitsControlW":                                           _fiber.Gamma = (sender as UnitsControl).Value; break;
                case "UnitsControlE":                                           _fiber.E = (sender as UnitsControl).Value; break;
                case "UnitsControlDuctility":                                   _fiber.Ductility = (sender as UnitsControl).Value; break;
                case "UnitsControlSigmaF":                                      _fiber.SigmaF = (sender as UnitsControl).Value; break;
                case "UnitsControlSigmaFc":                                     _fiber.SigmaFc = (sender as UnitsControl).Value; break;
                case "UnitsControlKn":                                          _fiber.Kn = (sender as UnitsControl).Value; break;
                case "UnitsControlSigmaT":                                      _fiber.SigmaT = (sender as UnitsControl).Value; break;
                case "UnitsControlSigmaC":                                      _fiber.SigmaC = (sender as UnitsControl).Value; break;
                case "UnitsControlGc":                                          _fiber.Gc = (sender as UnitsControl).Value; break;
                case "UnitsControlGt":                                          _fiber.Gt = (sender as UnitsControl).Value; break;
                case "UnitsControlKs":                                          _fiber.Ks = (sender as UnitsControl).Value; break;
                case "UnitsControlC":                                           _fiber.c = (sender as UnitsControl).Value; break;
                case "UnitsControlMu":                                          _fiber.Mu = (sender as UnitsControl).Value; break;
                case "UnitsControlGs":                                          _fiber.Gs = (sender as UnitsControl).Value; break;
            }

            // In Ristruttura mode every stored edit triggers SetRistruttura and a refresh of the
            // panel's derived outputs, so changing a net or mortar value updates the display at
            // once. The other modes only store the value.
            switch (_fiber.Rinforzo)
            {
                case RinforzoEnum.DalterenRistruttura:
                    _fiber.SetRistruttura();
                    this.UpdateMechanicalParametersRistruttura();
                    break;
                case RinforzoEnum.AdvancedMode:
                    // Niente di particolare.
                    break;
                case RinforzoEnum.FRP_CNR:
                case RinforzoEnum.DalterenFRP:
                    break;

            }


        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
            {
                return;
            }

            if (_fiber == null)
            {
                return;
            }

            CheckBox checkBox = (CheckBox)sender;

        }

        private void ComboBoxMortarType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_fiber == null)
            {
                return;
            }

            // The cast requires the combo items to follow DalterenMortarTypeEnum order.
            // InitRistruttura then reloads the values and reapplies SetReadOnly, which unlocks the
            // derived mortar fields only for Custom.
            _fiber.DalterenMortarType = (DalterenMortarTypeEnum)this.ComboBoxRistrutturaMortarType.SelectedIndex;
            InitRistruttura();
        }

        private void ComboBoxRistrutturaMortarExpositionCondition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_fiber == null)
            {
                return;
            }

            // The index-to-enum cast relies on the items following DalterenMortarExpositionEnum
            // order. The refresh then re-evaluates whether EtaA is editable.
            _fiber.DalterenMortarExposition = (DalterenMortarExpositionEnum)this.ComboBoxRistrutturaMortarExpositionCondition.SelectedIndex;
            InitRistruttura();
        }

        private void ComboBoxNetType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_fiber == null)
            {
                return;
            }

            // The cast requires the items to follow RistrutturaNetTypeEnum order. The refresh then
            // makes the four net values editable only when Custom is chosen on an unlocked model.
            _fiber.RistrutturaNetType = (RistrutturaNetTypeEnum)this.ComboBoxRistrutturaNetType.SelectedIndex;
            InitRistruttura();
        }
        private void ComboBoxFrp_Product_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_fiber == null)
            {
                return;
            }
            if (_suspendEvents)
            {
                return;
            }
            // Reverses the mapping in InitFRP_CNR. Item 7 means Custom, and every other item is
            // one below its enum value, so for example item 2 stores product 3.
            if(this.ComboBoxFrp_Product.SelectedIndex==7)
            {
                _fiber.FRP_Product = FRP_ProductEnum.Custom;
            }
            else
            {
                _fiber.FRP_Product = (FRP_ProductEnum)(this.ComboBoxFrp_Product.SelectedIndex+1);
            }


            // Reloads the FRP panel so that SetReadOnly can unlock or lock tensile strength and Ef
            // for the new product.
            InitFRP_CNR();
        }
        private void ComboBoxFrpEpoxyMortarProduct_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_fiber == null)
            {
                return;
            }
            if (_suspendEvents)
            {
                return;
            }
            // A direct cast, which relies on None and the single product having the same numeric
            // values as the items 0 and 1 used in InitFRP_CNR.
            _fiber.EpoxyMortarProduct = (EpoxyMortarProductEnum)this.ComboBoxFrpEpoxyMortarProduct.SelectedIndex;
            this.InitFRP_CNR();
        }

        private void ComboBoxFrp_MasonryType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_fiber == null)
            {
                return;
            }
            // The cast follows the masonry item order. InitFRP_CNR then reruns SetReadOnly, which
            // switches the masonry images for the new type.
            _fiber.FRPMasonryType = (FRPMasonryTypeEnum)this.ComboBoxFrp_MasonryType.SelectedIndex;

            InitFRP_CNR();
        }

        private void Pdf_FRP_product_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Maps the selected product to its data-sheet address. Custom, or a product missing
            // from the switch, leaves the address null, so nothing is opened.
            Uri uriToLaunch = null;
            switch (_fiber.FRP_Product)
            {
                case FRP_ProductEnum.Betontex_FB_MULTIAX400_RC02:  uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/Zalsaza-FB-Multiax400-RC02-1.pdf");      break;
                case FRP_ProductEnum.Betontex_FB_GV330U_HT_RC02:  uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/Zalsaza-FB-GV330U-HT-RC02.pdf");          break;
                case FRP_ProductEnum.Betontex_FB_GV420U_HT_RC02:  uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/Zalsaza-FB-GV420U-HT-RC02-1.pdf");       break;
                case FRP_ProductEnum.Betontex_FB_GV620U_HT_RC02:  uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/Zalsaza-FB-GV620U-HT-RC02.pdf");          break;
                case FRP_ProductEnum.Betontex_FB_GV320U_HM_RC02:   uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/Zalsaza-FB-GV320U-HM-RC02.pdf");          break;
                case FRP_ProductEnum.Betontex_FB_GV420U_HM_RC02:   uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/Zalsaza-FB-GV420U-HM-RC02.pdf");          break;
                case FRP_ProductEnum.FB_RC225_TH12_RC02:         uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/Zalsaza-FB-RC225-TH12-RC02-2.pdf");       break;

                case FRP_ProductEnum.Custom:              uriToLaunch = null;     break;
            }

            if (uriToLaunch != null)
            {
                // Passes the absolute address to Process.Start. The event is marked handled only
                // after a launch, so clicks that open nothing keep routing to parent elements.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uriToLaunch.AbsoluteUri));
                    if (e != null)
                {
                    e.Handled = true;
                }
            }
        }
        private void Pdf_FRP_EpoxyProduct_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same pattern as the product handler: only the listed epoxy product has a document,
            // and None opens nothing.
            Uri uriToLaunch = null;
            switch (_fiber.EpoxyMortarProduct)
            {
                case EpoxyMortarProductEnum.MAXEPOKOTE_EPM775_04: uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FB-TEC-03024IT-FB-RC02-rev-1.2.pdf"); break;

                case EpoxyMortarProductEnum.None:                     uriToLaunch = null; break;
            }

            if (uriToLaunch != null)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uriToLaunch.AbsoluteUri));
                if (e != null)
                {
                    e.Handled = true;
                }
            }
        }
        private void PdfNetType_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the five listed net types have a document. Custom, or any other net type,
            // leaves the address null, so the click opens nothing.
            Uri uriToLaunch = null;
            switch (_fiber.RistrutturaNetType)
            {
                case RistrutturaNetTypeEnum.FBMESH33x33T96     : uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FBMESH-33x33T96.pdf");     break;
                case RistrutturaNetTypeEnum.FBMESH66x66T96     : uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FBMESH-66x66T96.pdf");     break;
                case RistrutturaNetTypeEnum.FBMESH99x99T96     : uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FBMESH-99x99T96.pdf");     break;
                case RistrutturaNetTypeEnum.FBMESH66x66T192    : uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FBMESH-66x66T192.pdf");    break;
                case RistrutturaNetTypeEnum.FBMESH99x99T192    : uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FBMESH-99x99T192.pdf");   break;
            }

            if (uriToLaunch != null)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uriToLaunch.AbsoluteUri));
                if (e != null)
                {
                    e.Handled = true;
                }
            }
        }
        private void PdfMortarType_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the six listed mortar types have a document. Custom, or any other mortar type,
            // opens nothing.
            Uri uriToLaunch = null;
            switch (_fiber.DalterenMortarType)
            {
                case DalterenMortarTypeEnum.FBCALCEM10MPa   : uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FBCALCEM10MPa.pdf");   break;
                case DalterenMortarTypeEnum.FBCALCEM15MPa   : uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FBCALCEM15MPa.pdf");   break;
                case DalterenMortarTypeEnum.FBCALCEM20MPa   : uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FBCALCEM20MPa-1.pdf");   break;
                case DalterenMortarTypeEnum.FBNHL5MPa          : uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FBNHL5MPa.pdf");   break;
                case DalterenMortarTypeEnum.FBNHL10MPa         : uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FBNHL10MPa.pdf");   break;
                case DalterenMortarTypeEnum.FBNHL15MPa         : uriToLaunch = new Uri("http://www.vendor-docs.example/dalteren/FBNHL15MPa.pdf");   break;
            }

            if (uriToLaunch != null)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uriToLaunch.AbsoluteUri));
                if (e != null)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// IsChecked.Value requires a two-state checkbox, since a null IsChecked would throw. Only
        /// SetReadOnly runs here, so the Ristruttura values are not recomputed until the next edit
        /// or InitRistruttura.
        /// </summary>
        private void CheckBoxRistrutturaCustomAdvancedParameters_Click(object sender, RoutedEventArgs e)
        {
            _fiber.RistrutturaCustomAdvancedParameters = this.CheckBoxRistrutturaCustomAdvancedParameters.IsChecked.Value;
            this.SetReadOnly();
        }
    }
}
