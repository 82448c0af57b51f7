/*
 * Shows a label with an optional Greek letter before or after it, a spacer between them, and
 * superscript and subscript text, each with its own brush, font size and alignment. Every setting
 * is a dependency property whose CLR setter stores the value and then calls StampaVideo.
 * StampaVideo rereads all of the properties and writes them onto the named XAML children. Each
 * call is a full redraw, so the order in which properties are set does not matter, but it runs
 * once per setter. A value changed only through SetValue, as by a binding, reaches the children
 * when some CLR setter next runs.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonIDEControls.CustomStandard
{
    /// <summary>
    /// Interaction logic for RichLabel.xaml
    /// </summary>
    public partial class RichLabel : UserControl
    {
        /// <summary>
        /// Metadata defaults used below, in WPF device-independent units: 12 for the label and
        /// symbol font sizes, 11 for the superscript, 16 for the subscript and 10 for the spacer
        /// width.
        /// </summary>
        const double defaultDimensioneEtichetta = 12;
        const double defaultDimensioneApice = 11;
        const double defaultDimensionePedice = 16;
        const double defaultSpazio = 10;
        const double defaultDimensioneSimbolo = 12;
        System.Text.Encoding unicode = System.Text.Encoding.Unicode;
        System.Text.Encoding ascii = System.Text.Encoding.ASCII;
        /// <summary>
        /// StampaVideo is not called here, so the children show what the XAML gives them until the
        /// first property setter runs.
        /// </summary>
        public RichLabel()
        {
            InitializeComponent();
            
        }
        #region properties
        /// <summary>
        /// Destra keeps the symbol after the label and Sinistra puts it before; StampaVideo
        /// compares this with the current child order in the shared panel.
        /// </summary>
        public enum PosizionamentoSimbolo
        {
            Destra,
            Sinistra
        }
        /// <summary>
        /// Every member but Nessuno has a case in StampaVideo's switch mapping it to one character;
        /// a member added without a case shows an empty symbol.
        /// </summary>
        public enum TipoSimbolo
        {
            Nessuno, Alpha, Beta, Chi, Csi,Delta, DeltaUpper, Epsilon, Eta, Gamma, GammaUpper, Iota, Lambda, LambdaUpper, Mu, Ni, Omega, OmegaUpper, Phi, PhiUpper, PiGreco, Psi, PsiUpper, Rho, Sigma, SigmaUpper, Tau, Theta, Upsilon, Zeta
        }
        #region TipoSimbolo
        /// <summary>
        /// Simbolo da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty Simbolo = DependencyProperty.Register("simbolo", typeof(TipoSimbolo), typeof(RichLabel), new FrameworkPropertyMetadata(TipoSimbolo.Nessuno));
        /// <summary>
        /// The registered name "simbolo" differs from the CLR name SimboloVisualizzato, and lookups
        /// by registered name, such as DependencyProperty.FromName, use the former.
        /// </summary>
        [System.ComponentModel.Description("Specifica se visualizzare un simbolo speciale.")]
        [System.ComponentModel.Category("Common Properties")]
        public TipoSimbolo SimboloVisualizzato
        {
            get { return (TipoSimbolo)GetValue(Simbolo); }
            // Only the enum member is stored; StampaVideo turns it into its character on each
            // redraw.
            set { SetValue(Simbolo, value);StampaVideo(); }
        }
        #endregion
        #region PosizioneSimbolo
        /// <summary>
        /// Posizione del simbolo rispetto al label
        /// </summary>
        public static readonly DependencyProperty Posizione = DependencyProperty.Register("posizione", typeof(PosizionamentoSimbolo), typeof(RichLabel), new FrameworkPropertyMetadata(PosizionamentoSimbolo.Destra));
        [System.ComponentModel.Description("Specifica la posizione dove viene visualizzato il simbolo. Prima o dopo l'etichetta")]
        [System.ComponentModel.Category("Common Properties")]
        public PosizionamentoSimbolo PosizioneSimbolo
        {
            get { return (PosizionamentoSimbolo)GetValue(Posizione); }
            // Setting the same position again moves nothing, because StampaVideo swaps the two
            // children only when their order disagrees with this value.
            set { SetValue(Posizione, value);StampaVideo(); }
        }
        #endregion
        #region Label
        /// <summary>
        /// Carattere label da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty EtichettaVisualizzata = DependencyProperty.Register("etichetta", typeof(string), typeof(RichLabel), new FrameworkPropertyMetadata(""));
        [System.ComponentModel.Description("Specifica L'etichetta da visualizzare insieme al simbolo selezionato.")]
        [System.ComponentModel.Category("Common Properties")]
        public string Etichetta
        {
            get { return (string)GetValue(EtichettaVisualizzata); }
            // The default empty string leaves the label blank, while the symbol and the spacer
            // still show.
            set { SetValue(EtichettaVisualizzata, value);StampaVideo(); }
        }
        #endregion
        #region ColoreLabel
        /// <summary>
        /// Colore del testo label da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty ColorEtichetta = DependencyProperty.Register("colorelabel", typeof(Brush), typeof(RichLabel), new FrameworkPropertyMetadata(Brushes.White));
        [System.ComponentModel.Description("Imposta il colore del testo per l'etichetta")]
        [System.ComponentModel.Category("Common Properties")]
        public Brush ColoreEtichetta
        {
            get { return (Brush)GetValue(ColorEtichetta); }
            // All four brushes default to the shared Brushes.White, so every part keeps that
            // colour until its own brush is set.
            set { SetValue(ColorEtichetta, value);StampaVideo(); }
        }
        #endregion
        #region DimesioneLabel
        /// <summary>
        /// Dimensione label da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty DimensEtichetta = DependencyProperty.Register("dimensionelabel", typeof(double), typeof(RichLabel), new FrameworkPropertyMetadata(defaultDimensioneEtichetta));
        [System.ComponentModel.Description("Specifica la dimensione del carattere dell'etichetta visualizzata")]
        [System.ComponentModel.Category("Common Properties")]
        public double DimensioneCarattereEtichetta
        {
            get { return (double)GetValue(DimensEtichetta); }
            // StampaVideo assigns this to Label.FontSize, whose WPF validation rejects zero or
            // negative sizes with an ArgumentException, after the value has already been stored
            // here.
            set { SetValue(DimensEtichetta, value);StampaVideo(); }
        }
        #endregion
        #region StringaApice
        /// <summary>
        /// Testo apice label da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty ApiceEtichetta = DependencyProperty.Register("carrApiceEtichetta", typeof(string), typeof(RichLabel), new FrameworkPropertyMetadata(""));
        [System.ComponentModel.Description("Specifica il testo da visualizzare come apice accanto all'etichetta")]
        [System.ComponentModel.Category("Common Properties")]
        public string EtichettaApice
        {
            get { return (string)GetValue(ApiceEtichetta); }
            // Superscript text goes into a Run with BaselineAlignment Superscript that sits after
            // the label and the symbol in the layout.
            set { SetValue(ApiceEtichetta, value);StampaVideo(); }
        }
        #endregion
        #region StringaPedice
        /// <summary>
        /// Testo pedice label da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty PediceEtichetta = DependencyProperty.Register("carrPedicEtichetta", typeof(string), typeof(RichLabel), new FrameworkPropertyMetadata(""));
        [System.ComponentModel.Description("Specifica il testo da visualizzare come pedice accanto all'etichetta")]
        [System.ComponentModel.Category("Common Properties")]
        public string EtichettaPedice
        {
            get { return (string)GetValue(PediceEtichetta); }
            // Subscript text goes to textBlockPediceEtichetta, an element separate from the
            // superscript's, with its own brush and a default size of 16.
            set { SetValue(PediceEtichetta, value);StampaVideo(); }
        }
        #endregion
        #region ColoreApiceLabel
        /// <summary>
        /// Colore TestoApice label da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty ColorApiceEtichetta = DependencyProperty.Register("coloreapicelabel", typeof(Brush), typeof(RichLabel), new FrameworkPropertyMetadata(Brushes.White));
        [System.ComponentModel.Description("Imposta il colore del testo apice etichetta")]
        [System.ComponentModel.Category("Common Properties")]
        public Brush ColoreApiceEtichetta
        {
            get { return (Brush)GetValue(ColorApiceEtichetta); }
            set { SetValue(ColorApiceEtichetta, value);StampaVideo(); }
        }
        #endregion
        #region ColorePedicelabelx
        /// <summary>
        /// Colore TestoPedice label da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty ColorPediceEtichetta = DependencyProperty.Register("colorepedicelabel", typeof(Brush), typeof(RichLabel), new FrameworkPropertyMetadata(Brushes.White));
        [System.ComponentModel.Description("Imposta il colore del testo pedice etichetta")]
        [System.ComponentModel.Category("Common Properties")]
        public Brush ColorePediceEtichetta
        {
            get { return (Brush)GetValue(ColorPediceEtichetta); }
            set { SetValue(ColorPediceEtichetta, value);StampaVideo(); }
        }
        #endregion
        #region DimensioneApicelabel
        /// <summary>
        /// Carattere TestoApice label da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty DimensApiceEtichetta = DependencyProperty.Register("dimensioneApicelabel", typeof(double), typeof(RichLabel), new FrameworkPropertyMetadata(defaultDimensioneApice));
        [System.ComponentModel.Description("Specifica la dimensione del carattere apice per etichetta visualizzata")]
        [System.ComponentModel.Category("Common Properties")]
        public double DimensioneCarattereEtichettaApice
        {
            get { return (double)GetValue(DimensApiceEtichetta); }
            // The same positive-size rule as the label font size applies when the superscript
            // TextBlock receives this value; the subscript size below is checked the same way.
            set { SetValue(DimensApiceEtichetta, value);StampaVideo(); }
        }
        #endregion
        #region DimensionePedicelabel
        /// <summary>
        /// Carattere TestoPedice label da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty DimensPediceEtichetta = DependencyProperty.Register("dimensionePedicelabel", typeof(double), typeof(RichLabel), new FrameworkPropertyMetadata(defaultDimensionePedice));
        [System.ComponentModel.Description("Specifica la dimensione del carattere pedice per etichetta visualizzata")]
        [System.ComponentModel.Category("Common Properties")]
        public double DimensioneCarattereEtichettaPedice
        {
            get { return (double)GetValue(DimensPediceEtichetta); }
            set { SetValue(DimensPediceEtichetta, value);StampaVideo(); }
        }
        #endregion
        #region Spazio
        /// <summary>
        /// Distanza tra il simbolo e il label
        /// </summary>
        public static readonly DependencyProperty Distanza = DependencyProperty.Register("distanza", typeof(double), typeof(RichLabel), new FrameworkPropertyMetadata(defaultSpazio));
        [System.ComponentModel.Description("Specifica la distanza tra il simbolo e l'etichetta o viceversa")]
        [System.ComponentModel.Category("Common Properties")]
        public double DistanzaCentrale
        {
            get { return (double)GetValue(Distanza); }
            // Becomes bordoSpazio.Width even when no symbol is chosen, so the gap stays; WPF width
            // validation rejects negative values and positive infinity.
            set { SetValue(Distanza, value);StampaVideo(); }
        }
        #endregion
        #region DimensioneSimbolo
        /// <summary>
        /// Carattere Simbolo da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty DimensSimbolo = DependencyProperty.Register("dimensioneSimbolo", typeof(double), typeof(RichLabel), new FrameworkPropertyMetadata(defaultDimensioneSimbolo));
        [System.ComponentModel.Description("Dimensione del carattere riferito al simbolo selezionato")]
        [System.ComponentModel.Category("Common Properties")]
        public double DimensioneSimbolo
        {
            get { return (double)GetValue(DimensSimbolo); }
            // Applied to lblSimbolo.FontSize; the default of 12 matches the label's default size.
            set { SetValue(DimensSimbolo, value);StampaVideo(); }
        }
        #endregion
        #region ColoreSimbolo
        /// <summary>
        /// Colore Simbolo da stampare su schermo
        /// </summary>
        public static readonly DependencyProperty ColorSimbolo = DependencyProperty.Register("coloresimbolo", typeof(Brush), typeof(RichLabel), new FrameworkPropertyMetadata(Brushes.White));
        [System.ComponentModel.Description("Imposta il colore del testo per il simbolo selezionato")]
        [System.ComponentModel.Category("Common Properties")]
        public Brush ColoreSimbolo
        {
            get { return (Brush)GetValue(ColorSimbolo); }
            set { SetValue(ColorSimbolo, value);StampaVideo(); }
        }
        #endregion
        #region AllineamentoOrizzontale
        /// <summary>
        /// Allineamento Orizzontale simbolo
        /// </summary>
        public static readonly DependencyProperty AllineaHsimbolo = DependencyProperty.Register("allineamentoHsimbolo", typeof(HorizontalAlignment), typeof(RichLabel), new FrameworkPropertyMetadata(HorizontalAlignment.Left));
        [System.ComponentModel.Description("Allineamento Orizzontale del simbolo")]
        [System.ComponentModel.Category("Common Properties")]
        public HorizontalAlignment AllineamentoOrizzontaleSimbolo
        {
            get { return (HorizontalAlignment)GetValue(AllineaHsimbolo); }
            // Applied as HorizontalContentAlignment, so it places the letter inside lblSimbolo,
            // not lblSimbolo within its panel; the default is Left.
            set { SetValue(AllineaHsimbolo, value);StampaVideo(); }
        }
        /// <summary>
        /// Allineamento Orizzontale etichetta
        /// </summary>
        public static readonly DependencyProperty AllineaHetichetta = DependencyProperty.Register("allineamentoHetichetta", typeof(HorizontalAlignment), typeof(RichLabel), new FrameworkPropertyMetadata(HorizontalAlignment.Left));
        [System.ComponentModel.Description("Allineamento Orizzontale etichetta")]
        [System.ComponentModel.Category("Common Properties")]
        public HorizontalAlignment AllineamentoOrizzontaleEtichetta
        {
            get { return (HorizontalAlignment)GetValue(AllineaHetichetta); }
            // Likewise places the text inside lblEtichetta rather than moving the label itself.
            set { SetValue(AllineaHetichetta, value);StampaVideo(); }
        }
        #endregion
        #endregion
        /// <summary>
        /// Redraws all parts from the current property values. It picks the symbol character and
        /// puts label and symbol into the requested order inside their shared panel. It then copies
        /// text, brushes, sizes and alignments onto each child and sets the spacer width. Every
        /// value is read with GetValue at call time, and the named children from
        /// InitializeComponent must already exist.
        /// </summary>
        private void StampaVideo()
        {   //testo rappresentante il simbolo
           
            string b;
            // Each member gives one character; the default branch covers Nessuno and any integer
            // cast to TipoSimbolo outside the declared members, so (TipoSimbolo)99 yields an empty
            // string.
            switch((TipoSimbolo)GetValue(Simbolo))
            {
                case TipoSimbolo.Alpha:
                    b= "α";//alfa
                    break;
                case TipoSimbolo.Beta:
                    b= "β";//beta
                    break;
                case TipoSimbolo.Chi:
                    b = "χ";
                    break;
                case TipoSimbolo.Csi:
                    b = "ξ";
                    break;
                case TipoSimbolo.Delta:
                    b = "δ";//delta
                    break;
                case TipoSimbolo.DeltaUpper:
                    b = "Δ";//Delta (se Upper - Maiuscolo)
                    break;
                case TipoSimbolo.Epsilon:
                    b = "ε";//epsilon
                    break;
                case TipoSimbolo.Eta:
                    b = "η";//eta
                    break;
                case TipoSimbolo.Gamma:
                    b = "ɣ";//gamma
                    break;
                case TipoSimbolo.GammaUpper:
                    b = "Γ";//gamma maiuscolo "Upper"
                    break;
                case TipoSimbolo.Iota:
                    b = "ι";//iota
                    break;
                case TipoSimbolo.Lambda:
                    b = "λ";//lambda
                    break;
                case TipoSimbolo.LambdaUpper:
                    b = "Λ";//lambda maiuscolo
                    break;
                case TipoSimbolo.Mu:
                    b = "μ";//mu
                    break;
                case TipoSimbolo.Ni:
                    b = "ν";//ni
                    break;
                case TipoSimbolo.Omega:
                    b = "ω";//omega
                    break;
                case TipoSimbolo.OmegaUpper:
                    b = "Ω";//omega maiuscola
                    break;
                case TipoSimbolo.Phi:
                    b = "ϕ";//phi
                    break;
                case TipoSimbolo.PhiUpper:
                    b = "Φ";//Phi maiuscolo
                    break;
                case TipoSimbolo.PiGreco:
                    b = "π";//Pi greco
                    break;
                case TipoSimbolo.Psi:
                    b = "ψ";//psi
                    break;
                case TipoSimbolo.PsiUpper:
                    b = "Ψ";//psi maiuscolo
                    break;
                case TipoSimbolo.Rho:
                    b = "ρ";//rho
                    break;
                case TipoSimbolo.Sigma:
                    b = "σ";//sigma
                    break;
                case TipoSimbolo.SigmaUpper:
                    b = "Σ";//sigma maiuscolo
                    break;
                case TipoSimbolo.Tau:
                    b = "τ";//tau
                    break;
                case TipoSimbolo.Theta:
                    b = "ϑ";//vartheta indica θ
                    break;
                case TipoSimbolo.Upsilon:
                    b = "υ";//upsilon
                    break;
                case TipoSimbolo.Zeta:
                    b = "ζ";//zeta

                    break;
                default:
                    b = "";
                    break;
            }
            byte[] bytes = unicode.GetBytes(b);
            byte[] array1= System.Text.Encoding.Convert(unicode,ascii,bytes);
            char[] resultArray=new char[ascii.GetCharCount(array1,0,array1.Length)];
            ascii.GetChars(array1, 0, array1.Length, resultArray, 0);
            string a = new string(resultArray);
            // The letter goes into lblSimbolo.Content; with an empty string the label stays in the
            // layout with no content.
            lblSimbolo.Content = b;
            lblSimbolo.Foreground = (Brush)GetValue(ColorSimbolo);
            lblSimbolo.FontSize = (double)GetValue(DimensSimbolo);
            lblSimbolo.HorizontalContentAlignment = (HorizontalAlignment)GetValue(AllineaHsimbolo);
            Label cleAls;
            cleAls = lblEtichetta;
            // The XAML gives the children in the order label, spacer, symbol, then the
            // superscript and subscript text. Label and symbol swap places when the symbol goes first.
            Panel pannello = cleAls.Parent as Panel;
            if (pannello != null && pannello == lblSimbolo.Parent)
            {
                int iEtichetta = pannello.Children.IndexOf(cleAls);
                int iSimbolo = pannello.Children.IndexOf(lblSimbolo);
                bool simboloPrima = (PosizionamentoSimbolo)GetValue(Posizione) == PosizionamentoSimbolo.Sinistra;
                // Swaps only when the current order disagrees with the wanted one. Example: label
                // at 0, symbol at 2, Sinistra: (2 < 0) is false, unequal to true, so they swap. On
                // the next call the symbol is at 0, (0 < 2) is true and matches, so nothing moves.
                if ((iSimbolo < iEtichetta) != simboloPrima)
                {
                    int primo = Math.Min(iEtichetta, iSimbolo);
                    int secondo = Math.Max(iEtichetta, iSimbolo);
                    UIElement elemPrimo = pannello.Children[primo];
                    UIElement elemSecondo = pannello.Children[secondo];
                    // Removing the higher index first keeps the lower index valid. Both elements
                    // leave before either is re-added, because an element that still has a parent
                    // cannot be inserted again. Traced on children label, spacer, symbol (indices
                    // 0 and 2): removing 2 gives label, spacer; removing 0 gives spacer. Inserting
                    // the symbol at 0 and the label at 2 gives symbol, spacer, label, and anything
                    // between or after keeps its place.
                    pannello.Children.RemoveAt(secondo);
                    pannello.Children.RemoveAt(primo);
                    pannello.Children.Insert(primo, elemSecondo);
                    pannello.Children.Insert(secondo, elemPrimo);
                }
            }
            // The label's values are applied after any reorder; cleAls refers to the element
            // object, which moved, so it still points at the label.
            cleAls.Content = (string)GetValue(EtichettaVisualizzata);
            cleAls.Foreground = (Brush)GetValue(ColorEtichetta);
            cleAls.FontSize = (double)GetValue(DimensEtichetta);
            cleAls.HorizontalContentAlignment = (HorizontalAlignment)GetValue(AllineaHetichetta);
            // Superscript and subscript each get their own text, brush and size, independent of
            // the label and of each other.
            textBlockApiceEtichetta.Text=(string)GetValue(ApiceEtichetta);
            textBlockPediceEtichetta.Text =(string)GetValue(PediceEtichetta);
            textBlockApiceEtichetta.Foreground = (Brush)GetValue(ColorApiceEtichetta);
            textBlockPediceEtichetta.Foreground = (Brush)GetValue(ColorPediceEtichetta);
            textBlockApiceEtichetta.FontSize = (double)GetValue(DimensApiceEtichetta);
            textBlockPediceEtichetta.FontSize = (double)GetValue(DimensPediceEtichetta);
            // The spacer width is set last and unconditionally, whatever symbol or position is
            // chosen.
            bordoSpazio.Width = (double)GetValue(Distanza);
        }
    }
}
