using EventLoggerAndDebug;
using ModelLibrary;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace CommonIDEControls.CustomStandard
{
	public partial class NumberInputControl : UserControl
	{
		/// <summary>
		/// Converte le unità di misura
		/// </summary>
		private class Conversione
		{
			/// <summary>
			/// Multiplier from the reference unit (id 0 of the same quantity) into this unit;
			/// ConvertiValoreTo applies it when the combo moves to this unit. For "m" it is 0.01,
			/// so a cached 250 cm is shown as 2.5.
			/// </summary>
			public float UP;
			/// <summary>
			/// Multiplier from this unit back into the reference unit; ConvertiValoreAttuale
			/// applies it to the editor's number. For "m" it is 100, so 2.5 typed while "m" is
			/// selected is cached as 250. In every table entry UP and DOWN are approximately
			/// reciprocal.
			/// </summary>
			public float DOWN;
		}
		/// <summary>
		/// Every value from Lunghezza to Angolo (0 to 12) has a symbol list in _sortedUM and its
		/// own conversion table. NumeroPuro (-1) has neither, which is why GetIndexForUM,
		/// ConvertiValoreAttuale, MisuraDefault and the combo-filling methods test for NumeroPuro
		/// before any lookup.
		/// </summary>
		public enum  GrandezzaMisurata {NumeroPuro=-1, Lunghezza=0, Forza=1, Massa=2, Densità=3, Tempo=4, Velocità=5, Accelerazione=6,
			                            Superficie=7, Forza_per_unità_di_lunghezza=8, Forza_per_unità_di_superficie=9, Momento=10, Grammatura=11, Angolo=12
		                               }

		/// <summary>
		/// Regole di validazione applicabili al valore
		/// </summary>
		public enum Policy {Nessuna=0, Positive=1, Negative=2, PositiveOrZero=3, NegativeOrZero=4, Interval=5, OpenInterval=6, IntervalLOpen=7,
			                IntervalROpen=8, Larger=9, Less=10, LargerOrEqual=11, LessOrEqual=12, ZeroToOther=13, LargerThanOther=14,
			                LargerOrEqualThanOther=15, OtherToOther=16, ZeroToValueMinusOther=17
		                   }

		public static readonly DependencyProperty StringValue;

		public static DependencyProperty DecimalValue;

		/// <summary>
		/// Necessaria per gestire i cambiamenti di valore comandati da  componente combox
		/// </summary>
		private bool _numberChangeByComboBox;   
           /// <summary>
		   /// Gestione del Tipo unita di misura da convertire char per char
		   /// </summary>
           Encoding unicode = Encoding.Unicode;
           /// <summary>
           /// Pair read only by ConvertiStringaUniCode: in .NET Encoding.Unicode is UTF-16, and
           /// Encoding.ASCII is the 7-bit target.
           /// </summary>
           Encoding ascii = Encoding.ASCII;

		/// <summary>
		/// Tabelle di conversione da unitamisura richiesta a unità di misura di riferimento per ogni tipologia di unita di misura.
		/// </summary>
		private SortedList<int,Conversione> _sortedTBconversioneLunghezza=new SortedList<int, Conversione>();
		/// <summary>
		/// Like the Lunghezza table, each of these tables is keyed by the idUnitaMisura of the
		/// matching list in _sortedUM and is filled once by CaricaTabelleConversione.
		/// ConvertiValoreAttuale and ConvertiValoreTo choose the table by the current Grandezza.
		/// </summary>
		private SortedList<int,Conversione> _sortedTBconversioneForza=new SortedList<int, Conversione>();
		private SortedList<int,Conversione> _sortedTBconversioneMassa=new SortedList<int, Conversione>();
		private SortedList<int,Conversione> _sortedTBconversioneDensita=new SortedList<int, Conversione>();
		private SortedList<int,Conversione> _sortedTBconversioneTempo=new SortedList<int, Conversione>();
		private SortedList<int,Conversione> _sortedTBconversioneVelocita=new SortedList<int, Conversione>();
		private SortedList<int,Conversione> _sortedTBconversioneAccelerazione=new SortedList<int, Conversione>();
		private SortedList<int,Conversione> _sortedTBconversioneSuperficie=new SortedList<int, Conversione>();
		private SortedList<int,Conversione> _sortedTBconversioneForza_per_unita_di_lunghezza=new SortedList<int, Conversione>();
		private SortedList<int,Conversione> _sortedTBconversioneForza_per_unita_di_superficie=new SortedList<int, Conversione>();
		private SortedList<int,Conversione> _sortedTBconversioneMomento=new SortedList<int, Conversione>();
		private SortedList<int,Conversione> _sortedTBconversioneGrammatura=new SortedList<int, Conversione>();
		private SortedList<int,Conversione> _sortedTBconversioneAngolo=new SortedList<int, Conversione>();

		private string _currentUnit="";

		/// <summary>
		/// Classe che descrive il simbolo dell'unità di misura in uso e i riferimenti per la conversione 
		/// </summary>
		private class UnitaDiMisura
		{
			public GrandezzaMisurata grandezza;
			/// <summary>
			/// Position of the entry in its list, starting at 0 for the reference unit. It is the
			/// key into the matching conversion table and, because symbols are added to the combo
			/// in list order, also the combo's SelectedIndex.
			/// </summary>
			public int idUnitaMisura;
			/// <summary>
			/// Text shown in the combo. GetIndexForUM matches it with Equals, and
			/// CaricaTabelleConversione switches on it, so any change of spelling must be made in
			/// both places or the unit gets no conversion entry.
			/// </summary>
			public string Misura;
		}

		/// <summary>
		/// Lista completa delle unità di misura disponibile
		/// </summary>
		private SortedList<GrandezzaMisurata,List<UnitaDiMisura>> _sortedUM=new SortedList<GrandezzaMisurata,List<UnitaDiMisura>>();
        
		/// <summary>
		/// Lista delle unità di misura attiva quando viene scelto un determinato tipo di grandezza in ingresso 
		/// </summary>
		private List<UnitaDiMisura> _ListaSimboliCorrentiPerGrandezza=new List<UnitaDiMisura>();

		/// <summary>
		/// UM di default per grandezza come selezionato nello schema
		/// </summary>
		private SortedList<GrandezzaMisurata,int> _sortedDefaultPerGrandezza=new SortedList<GrandezzaMisurata, int>();

		/// <summary>
		/// Validazione controllo con presenza bordo rosso .
		/// </summary>
		bool _ValidazioneOK=true;


		/// <summary>
		/// Gestione del DesignMode del control,serve per non generare le chiamate dipendenti dall'ereditarietà del control la prima volta che viene inizializzato, 
		/// con la casistica di il default a crash ad esempio
		/// </summary>
		bool _DesignMode;

		/// <summary>
		/// Valore espresso nell'unità di misura di riferimento della grandezza
		/// </summary>
		private decimal _ValoreEspressoComeDefault;

        /// <summary>
		/// Stabilisce il numero di posizioni decimali impostato a visualizzazione
		/// </summary>
		private int _posizioniDecImpostate = 2;


		/// <summary>
		/// Proprietà per notificare il cambiamento di numero rispetto al precedente cambiamento conservato in un campo private del tipo di dato 
		/// che viene di volta in volta restituito appena generato il cambio di valore o variazione.
		/// </summary>
		public class NumberValueChangeEventArgs : EventArgs
		{
			public NumberValueChangeEventArgs(decimal newnumbervalue)
			{
				NuovoValore=newnumbervalue;
			}
			/// <summary>
			/// Filled by NewNumberValueEventChange from ValoreEspressoComeDefault. Subscribers
			/// therefore get the value in the reference unit of the current Grandezza, or the plain
			/// number for NumeroPuro, not the number as shown.
			/// </summary>
			public decimal NuovoValore;
		}
	
		
		/// <summary>
		/// Dichiara il delegate updateNumberValueEventHandler 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public delegate void updateNumberValueEventHandler(object sender, NumberValueChangeEventArgs e);
		/// <summary>
		/// Dichiara l'evento updateNumberValue
		/// </summary>
		public event updateNumberValueEventHandler updateNumberValue;

		
		/// <summary>
		/// Costruttore del controllo.
		/// </summary>
		///
		public NumberInputControl()
		{
			// Must run first, because it creates the named children (editor, combo, border,
			// button) that every later member touches.
			InitializeComponent();

			

			// Symbols must be loaded before the tables, because CaricaTabelleConversione reads
			// _sortedUM for every quantity and a missing key throws KeyNotFoundException. Both
			// methods use Add, so a second call of either would throw ArgumentException on the
			// repeated keys.
			CaricaSimboliMisuraInSorted();

			CaricaTabelleConversione();
		}

		/// <summary>
		/// Blocca la textbox
		/// </summary>
		/// <param name="x"></param>
		public void IsReadOnly(bool x)
		{
			// Only the editor is locked. The unit combo stays usable, and a unit change still
			// rewrites the editor's value through ConvertiValoreTo.
			txtExtendedNumberInputControl.IsReadOnly = x;
		}

		/// <summary>
		/// True di default se la validazione sul tipo number è andata a buon fine
		/// </summary>
		public bool IsValidazioneOK
		{
			get
			{
				// Reflects the last ControllaValidazione run. It starts true and stays unchanged
				// while PolicyValidatione is Nessuna, because the ValueChanged handler validates
				// only for the other policies.
				return _ValidazioneOK;
			}
		}
		/// <summary>
		/// Valore convertito nell'unità di misura di riferimento.
		/// </summary>
		public decimal ValoreEspressoComeDefault
		{
			get
			{

				// Each read recomputes the reference value from the editor's current number and
				// the selected symbol instead of returning the cached field as it stands. With an
				// empty combo index 0 is used; for NumeroPuro this copies the number unchanged.
				if (comboUnitMisura.Items.Count>0)
				{ ConvertiValoreAttuale(GetIndexForUM(comboUnitMisura.SelectedValue.ToString()));}
				else{ConvertiValoreAttuale(0);}
				return _ValoreEspressoComeDefault;
			}
			set
			{

				// The incoming value is written as the displayed number, which is in the currently
				// selected unit, and the reference value is then derived from it. With Lunghezza
				// and "m" selected, assigning 3 shows 3 and caches 300.
				txtExtendedNumberInputControl.Value=value;

				if (comboUnitMisura.Items.Count>0)
				{ ConvertiValoreAttuale(GetIndexForUM(comboUnitMisura.SelectedValue.ToString()));}
				else{ConvertiValoreAttuale(0);}

			}
		}


		public DateTime CurrentTime
		{
			get { return (DateTime)GetValue(CurrentTimeProperty); }
			set
			{ SetValue(CurrentTimeProperty, value); }
		}

		
		


		/// <summary>
		/// Forza l'aggiornamento del numero e unità di misura a seguito del caricamento del dataset nel datagridview
		/// </summary>
		public void UpgradeNumberControl()
		{
			int x = ((int)GetValue(UnitaMisuraVisualizzata));
			// Recomputes the cached reference value from what the editor shows now, for callers
			// that changed the number or the selection outside the usual events. For NumeroPuro,
			// GetIndexForUM returns 0 whatever the symbol.
			ConvertiValoreAttuale(GetIndexForUM(comboUnitMisura.SelectedValue.ToString()));
		}


		/// <summary>
		/// Specifica il numero di decimali da visualizzare.
		/// </summary>
		[System.ComponentModel.Description("Specifica la precisione dopo la virgola. Se = 0 il numero deve essere intero")]
		[System.ComponentModel.Category("Common Properties")]
		public int PosizioniDecimali
		{
			get { return (int)GetValue(PosizioniDec); }
			// The value is mirrored into _posizioniDecImpostate, which ConvertiValoreTo uses for
			// rounding and for FormatString. Anything that calls SetValue(PosizioniDec) directly,
			// such as a binding, updates only the property and not that field.
			set
			{ SetValue(PosizioniDec, value); _posizioniDecImpostate = value; }
		}
		/// <summary>
		/// Restituisce la stringa relativa all'unita di misura selezionata 
		/// </summary>
		[System.ComponentModel.Description("Restituisce la stringa relativa al testo collegato all'unità di misura selezionata")]
		[System.ComponentModel.Category("Common Properties")]
		public string StringaUnitaMisuraSelezionata
		{
			get
			{
				// With the combo hidden this returns an empty string, even though a unit is still
				// selected and still used for conversion.
				if (((bool)GetValue(ShowUnit)))
				{
					return comboUnitMisura.SelectedValue.ToString();
				}
				return "";
			}
			set { 
            }
		}
		/// <summary>
		/// Specifica la regola di validazione.
		/// </summary>
		[System.ComponentModel.Description("Specifica la regola di validazione")]
		[System.ComponentModel.Category("Common Properties")]
		public Policy PolicyValidatione
		{
			// Read by the ValueChanged handler and by ControllaValidazione on each new value.
			// Changing the policy does not, by itself, revalidate the current value.
			get { return (Policy)GetValue(policyInUse); }
			set
			{ SetValue(policyInUse, value); }
		}

		/// <summary>
		/// Valore iniziale dell'intervallo di validazione
		/// </summary>
		[System.ComponentModel.Description("Valore Iniziale Intervallo")]
		[System.ComponentModel.Category("Common Properties")]
		public decimal ValoreInizialeIntervallo
		{
			// ControllaValidazione compares this bound with the reference-unit value, not the
			// shown number. With Lunghezza, a bound of 100 means 100 cm, so 0.5 m (50 cm) fails
			// Policy.Larger.
			get { return (decimal)GetValue(IntervalloDA); }
			set
			{ SetValue(IntervalloDA, value);}
		}


		/// <summary>
		/// Specifica il valore massimo permesso.
		/// </summary>
		[System.ComponentModel.Description("Max valore permesso")]
		[System.ComponentModel.Category("Common Properties")]
		public decimal MaxValorePermesso
		{
			get { return (decimal)GetValue(MaxValore); }
			// Also pushed to the editor's Maximum, so this limit applies to the shown number in
			// the selected unit, unlike the interval bounds. The editor receives the limit only
			// when this setter runs; the registered default of 999999 is not copied to it.
			set
			{ txtExtendedNumberInputControl.Maximum=value; SetValue(MaxValore, value); }
            
            
		}

		// Using a DependencyProperty as the backing store for MaxValore.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty MaxValore =
			DependencyProperty.Register("maxvalore", typeof(decimal), typeof(NumberInputControl), new FrameworkPropertyMetadata(Convert.ToDecimal(999999)));
		
			
		/// <summary>
		/// Specifica il valore minimo permesso.
		/// </summary>
		[System.ComponentModel.Description("Min valore permesso")]
		[System.ComponentModel.Category("Common Properties")]
		public decimal MinValorePermesso
		{
			get { return (decimal)GetValue(MinValore); }
			// Mirrors MaxValorePermesso: the editor's Minimum is set here, in the displayed unit,
			// and only through this setter.
			set
			{ txtExtendedNumberInputControl.Minimum=value; SetValue(MinValore, value); }
		}
		
			// Using a DependencyProperty as the backing store for MinValore.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty MinValore =
			DependencyProperty.Register("minvalore", typeof(decimal), typeof(NumberInputControl), new FrameworkPropertyMetadata(Convert.ToDecimal(-999999)));

		/// <summary>
		/// DateTime.Now here is evaluated once, when the static field is initialised, so every
		/// instance defaults to that same instant and not to its own creation time.
		/// </summary>
		public static readonly DependencyProperty CurrentTimeProperty =
			DependencyProperty.Register("CurrentTime", typeof(DateTime), typeof(NumberInputControl), new FrameworkPropertyMetadata(DateTime.Now));

		/// <summary>
		/// Its default of 0 differs from the starting value of 2 in _posizioniDecImpostate. Only
		/// the PosizioniDecimali setter brings the two into line.
		/// </summary>
		public static readonly DependencyProperty PosizioniDec =
			DependencyProperty.Register("PosizioniDec", typeof(int), typeof(NumberInputControl), new FrameworkPropertyMetadata(0));

		/// <summary>
		/// Defaults to NumeroPuro. Until Grandezza is set, the combo stays empty, GetIndexForUM
		/// returns 0, the reference value equals the shown number and MisuraDefault assignments are
		/// not stored.
		/// </summary>
		public static readonly DependencyProperty GrandezzaM =
			DependencyProperty.Register("Grandezzadamisurare", typeof(GrandezzaMisurata), typeof(NumberInputControl), new FrameworkPropertyMetadata(GrandezzaMisurata.NumeroPuro));

		public static readonly DependencyProperty ShowUnit =
			DependencyProperty.Register("visualizzaUnitamisura", typeof(bool), typeof(NumberInputControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// The Black default is not applied to BordoControllo by itself. Only the ColoreBordo
		/// setter copies a brush to the border, and a passing ControllaValidazione later replaces
		/// it with its own fixed colour.
		/// </summary>
		public static readonly DependencyProperty ColoreBord =
			DependencyProperty.Register("colorebordo", typeof(Brush), typeof(NumberInputControl), new FrameworkPropertyMetadata(Brushes.Black));

		public static readonly DependencyProperty SfondoBord =
			DependencyProperty.Register("sfondobordo", typeof(Brush), typeof(NumberInputControl), new FrameworkPropertyMetadata(Brushes.Transparent));

		/// <summary>
		/// Holds the id of the unit to select. The Grandezza setter and
		/// ImpostaDefaultvisualizzatoPerGrandezza reset it to 0, the reference unit, and
		/// ImpostaMisuraDefaultSceltaPerGrandezza turns it into the combo's SelectedIndex.
		/// </summary>
		public static readonly DependencyProperty UnitaMisuraVisualizzata =
			DependencyProperty.Register("unitmisurashow", typeof(int), typeof(NumberInputControl), new FrameworkPropertyMetadata(0));

		public static readonly DependencyProperty policyInUse =
			DependencyProperty.Register("policy", typeof(Policy), typeof(NumberInputControl), new FrameworkPropertyMetadata(Policy.Nessuna));

		/// <summary>
		/// Lower bound for the four interval policies, and the only bound read by Larger, Less,
		/// LargerOrEqual and LessOrEqual.
		/// </summary>
		public static readonly DependencyProperty IntervalloDA =
			DependencyProperty.Register("intervalloda", typeof(decimal), typeof(NumberInputControl), new FrameworkPropertyMetadata(decimal.Zero));

		public static readonly DependencyProperty IntervalloA =
			DependencyProperty.Register("intervalloa", typeof(decimal), typeof(NumberInputControl), new FrameworkPropertyMetadata(decimal.Zero));

		/// <summary>
		/// Receives the newly selected symbol in comboUnitMisura_SelectionChanged.
		/// </summary>
		public static readonly DependencyProperty stringaUnitMisura =
			DependencyProperty.Register("stringaUnitMisura", typeof(string), typeof(NumberInputControl), new FrameworkPropertyMetadata(""));

		/// <summary>
		/// False by default, so the ValueChanged handler raises updateNumberValue on every change.
		/// When true, the event waits for btnApprova_MouseDown.
		/// </summary>
		public static readonly DependencyProperty ShowButtonApprove =
			DependencyProperty.Register("visualizzapulsapprova", typeof(bool), typeof(NumberInputControl), new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Intervallo a
		/// </summary>
		[System.ComponentModel.Description("Valore Finale Intervallo")]
		[System.ComponentModel.Category("Common Properties")]
		public decimal ValoreFinaleIntervallo
		{
			// Upper bound, read only by Interval, OpenInterval, IntervalLOpen and IntervalROpen,
			// and expressed in the reference unit like the lower bound.
			get { return (decimal)GetValue(IntervalloA); }
			set
			{ SetValue(IntervalloA, value);}
		}

		/// <summary>
		/// Specifica la grandezza da misurare
		/// </summary>
		[System.ComponentModel.Description("Specifica la grandezza da misurate come input a cui associare il controllo.")]
		[System.ComponentModel.Category("Common Properties")]
		public GrandezzaMisurata Grandezza
		{
			get { return (GrandezzaMisurata)GetValue(GrandezzaM); }
			set
			{
				// _DesignMode makes comboUnitMisura_SelectionChanged skip its work while the combo
				// is cleared and refilled below, so neither the clear nor the selection of index 0
				// converts the shown number.
				this._DesignMode=true;
				SetValue(GrandezzaM, value);
				// Dropping any ItemsSource first lets CambiaSimboliVisualizzatiPerGrandezza use
				// Items.Clear and Items.Add, which WPF rejects with InvalidOperationException
				// while an ItemsSource is set.
				comboUnitMisura.ItemsSource=null;


				CambiaSimboliVisualizzatiPerGrandezza();
				//Ripulisce la misura nel suo complesso
				SetValue(UnitaMisuraVisualizzata, 0);
				// Only the cached reference value is zeroed; the editor keeps its number. The next
				// ValoreEspressoComeDefault read or value change recomputes the cache from that
				// number, using factor 1 because index 0 is now selected.
				_ValoreEspressoComeDefault=0;
				this._DesignMode=false;

			}
		}
		/// <summary>
		/// Specifica il colore di bordo visualizzato
		/// </summary>
		[System.ComponentModel.Description("Specifica il colore del bordo.")]
		[System.ComponentModel.Category("Common Properties")]
		public Brush ColoreBordo
		{
			get { return (Brush)GetValue(ColoreBord); }
			set
			{
				SetValue(ColoreBord, value);
				// Pushed straight to the border, since the dependency property alone does not
				// update it. ControllaValidazione may later overwrite BorderBrush.
				BordoControllo.BorderBrush=value;
				
			}
		}
		/// <summary>
		/// Colore di sfondo
		/// </summary>
		
		[System.ComponentModel.Description("Specifica lo spessore del bordo.")]
		[System.ComponentModel.Category("Common Properties")]
		public Brush SfondoBordo
		{
			get { return (Brush)GetValue(SfondoBord); }
			set
			{
				SetValue(SfondoBord, value);
				// Copied to the border's Background. Unlike the border brush, validation never
				// changes it.
				BordoControllo.Background=value;
				
			}

		}

		/// <summary>
		/// Specifica il numero in formato stringa 
		/// </summary>
		[System.ComponentModel.Description("Restituisce il valore come stringa del numero digitato")]
		[System.ComponentModel.Category("Common Properties")]
		public string ValoreComeStringa
		{
			get
			{
				// Returns the editor's raw text, formatted with the current FormatString and in
				// the selected unit. An empty text reads as "0".
				if (this.txtExtendedNumberInputControl.Text.Length>0)
				{return this.txtExtendedNumberInputControl.Text;}

				return "0";
			}
		}

		/// <summary>
		/// Specifica il numero
		/// </summary>
		[System.ComponentModel.Description("Specifica il valore numerico di tipo decimal")]
		[System.ComponentModel.Category("Common Properties")]
		public decimal ValoreComeDecimal
		{
			get
			{
				// Reads the shown number in the selected unit; ValoreEspressoComeDefault gives the
				// reference-unit value.
				return Convert.ToDecimal(txtExtendedNumberInputControl.Value);
			}
			set
			{
				// Same write-then-recompute path as the ValoreEspressoComeDefault setter: the
				// value is taken as being in the selected unit.
				txtExtendedNumberInputControl.Value=value;

				if (comboUnitMisura.Items.Count>0)
				{ ConvertiValoreAttuale(GetIndexForUM(comboUnitMisura.SelectedValue.ToString()));}
				else{ConvertiValoreAttuale(0);}
			}
		}

		/// <summary>
		/// Specifica il numero
		/// </summary>
		[System.ComponentModel.Description("Specifica il valore numerico di tipo decimal")]
		[System.ComponentModel.Category("Common Properties")]
		public float ValoreComeSingle
		{
			get
			{
				// Convert.ToSingle keeps about seven significant digits, so 1234567.891 reads back
				// as 1234568.
				return Convert.ToSingle(txtExtendedNumberInputControl.Value);
			}
			set
			{
				// Convert.ToDecimal(float) also keeps about seven significant digits before the
				// value reaches the editor.
				txtExtendedNumberInputControl.Value=Convert.ToDecimal(value);

				if (comboUnitMisura.Items.Count>0)
				{ ConvertiValoreAttuale(GetIndexForUM(comboUnitMisura.SelectedValue.ToString()));}
				else{ConvertiValoreAttuale(0);}

			}
		}

		/// <summary>
		/// True per visualizzare il box selezionabile unità di misura o False per ometterlo
		/// </summary>
		[System.ComponentModel.Description("Specifica se Visualizzare o meno il box contenente la selezione dell'unità di misura")]
		[System.ComponentModel.Category("Common Properties")]
		public bool VisualizzaUnitDiMisura
		{
			get { return (bool)GetValue(ShowUnit); }
			set
			{
				SetValue(ShowUnit, value);
				// Only the combo's visibility changes; conversion keeps using its selection
				// whether it is shown or not.
				VisualizzaOnOffUnitMisura(value);

			}
		}
		/// <summary>
		/// True per visualizzare il pulsante approva il valore 
		/// </summary>
		[System.ComponentModel.Description("Specifica se Visualizzare o meno il pulsante approva.")]
		[System.ComponentModel.Category("Common Properties")]
		public bool VisualizzaPulsanteApprova
		{
			get { return (bool)GetValue(ShowButtonApprove); }
			set
			{
				SetValue(ShowButtonApprove, value);
				// Besides the button's visibility, ShowButtonApprove decides in the ValueChanged
				// handler whether updateNumberValue fires on each change or only on a button
				// press.
				VisualizzaOnOffPulsanteApprova(value);

			}
		}
		/// <summary>
		/// Specifica il numero dell'unità di misura di default assegnato al numero in uscita con il default si esegue la trasformazione da unitamisura di default verso tutte le altre 
		/// </summary>
		[System.ComponentModel.Description("Specifica l'id dell'unità di misura di default per la visualizzazione")]
		[System.ComponentModel.Category("Common Properties")]
		public int MisuraDefault
		{
			get { return (int)GetValue(UnitaMisuraVisualizzata); }
			set
			{

				{

					// While Grandezza is NumeroPuro there is no unit list, so the id is not
					// stored. Set Grandezza first.
					if ((GrandezzaMisurata)GetValue(GrandezzaM)!=GrandezzaMisurata.NumeroPuro)
					{
						// Rejects ids that are not in the current quantity's list, for example 5
						// for Forza, whose ids run from 0 to 4.
						if(CheckIfIndexMisuraDefaultIsValid(value))
						{
							int intAttuale=((int)GetValue(UnitaMisuraVisualizzata));


							// The id must be stored before ImpostaMisuraDefaultSceltaPerGrandezza,
							// which reads it back as the combo index.
							this.SetValue(UnitaMisuraVisualizzata, value);
							// Selecting the new index fires comboUnitMisura_SelectionChanged
							// outside _DesignMode, so the shown number is converted from the
							// reference value into the new unit. A cached 250 cm becomes 2.5 when
							// id 1 ("m") of Lunghezza is chosen.
							ImpostaMisuraDefaultSceltaPerGrandezza();

							
						
						}
						else
						{
							this.SetValue(UnitaMisuraVisualizzata, ((int)GetValue(UnitaMisuraVisualizzata)));
							// The current id is written back unchanged and a message box reports
							// that the id was rejected.
							MessageBoxWindow.Show("Indice unità di misura Default non valido", "", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, 0d, 0d);
						}
					}
					else
					{
						// NumeroPuro path: the stored id is written back as it was, so the
						// assignment leaves the control as it was.
						this.SetValue(UnitaMisuraVisualizzata, ((int)GetValue(UnitaMisuraVisualizzata)));
					}

				}

			}

		}

		#region "***********************************Carica in Sorted elenco simboli di misura da visualizzare*********************************************************"

		/// <summary>
		/// Builds one symbol list per quantity and adds it to _sortedUM. Each list gives its
		/// entries ids 0, 1, 2 and so on in the order they are added, so an entry's id equals its
		/// list position and its later combo index. Id 0 is always the reference unit, whose
		/// conversion factors are 1. Symbols must be unique within a list for GetIndexForUM to find
		/// exactly one match.
		/// </summary>
		private void CaricaSimboliMisuraInSorted()
		{

			List<UnitaDiMisura> listaLunghezza=new List<UnitaDiMisura>();
			UnitaDiMisura um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Lunghezza;  
			// Id 0 of each list is the reference unit; its conversion entry has UP and DOWN equal
			// to 1.
			um.idUnitaMisura=0;
			um.Misura="cm";  
			listaLunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Lunghezza;  
			um.idUnitaMisura=1;
			um.Misura="m";  
			listaLunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Lunghezza;  
			um.idUnitaMisura=2;
			um.Misura="mm";  
			listaLunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Lunghezza;  
			um.idUnitaMisura=3;
			um.Misura="in";  
			listaLunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Lunghezza;  
			um.idUnitaMisura=4;
			um.Misura="km";  
			listaLunghezza.Add(um);um=null;

			// SortedList.Add throws ArgumentException on a repeated key, so each quantity can be
			// added only once.
			_sortedUM.Add(GrandezzaMisurata.Lunghezza, listaLunghezza);listaLunghezza=null;

			List<UnitaDiMisura> listaForza=new List<UnitaDiMisura>();

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza;  
			um.idUnitaMisura=0;
			um.Misura="kN";  
			listaForza.Add(um); um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza;  
			um.idUnitaMisura=1;
			um.Misura="N";  
			listaForza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza;  
			um.idUnitaMisura=2;
			um.Misura="kgf";  
			listaForza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza;  
			um.idUnitaMisura=3;
			um.Misura="Tonf";  
			listaForza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza;  
			um.idUnitaMisura=4;
			um.Misura="Lbf";  
			listaForza.Add(um);um=null;

			_sortedUM.Add(GrandezzaMisurata.Forza, listaForza);listaForza=null;

			List<UnitaDiMisura> listaMassa=new List<UnitaDiMisura>();

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=0;
			// For Massa the reference unit is this force·time²/length symbol and not "Kg"; every
			// Massa factor is relative to it.
			um.Misura="kN*s²/cm";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa; 
			um.idUnitaMisura=1;
			um.Misura="Kg";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=2;
			um.Misura="N*s²/cm";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=3;
			um.Misura="N*s²/mm";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=4;
			um.Misura="Ton";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=5;
			um.Misura="kN*s²/mm";  
			listaMassa.Add(um);um=null;


			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=6;
			um.Misura="kN*s²/km";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=7;
			um.Misura="kgf*s²/m";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=8;
			um.Misura="kgf*s²/cm";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=9;
			um.Misura="kgf*s²/mm";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=10;
			um.Misura="Ton*s²/m";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=11;
			um.Misura="Ton*s²/cm";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=12;
			um.Misura="Ton*s²/mm";  
			listaMassa.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Massa;  
			um.idUnitaMisura=13;
			um.Misura="Lb*s²/in";  
			listaMassa.Add(um);um=null;

			_sortedUM.Add(GrandezzaMisurata.Massa, listaMassa);listaMassa=null;

			List<UnitaDiMisura> listaDensità=new List<UnitaDiMisura>();
			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=0;
			um.Misura="kN/cm³";  
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=1;
			um.Misura="N/m³";  
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=2;
			um.Misura="N/cm³";  
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=3;
			um.Misura="N/mm³";  
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=4;
			um.Misura="kN/m³";  
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=5;
			um.Misura="kN/mm³";  
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=6;
			um.Misura="kN/km³";  
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=7;
			um.Misura="kg/m³";  
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=8;
			um.Misura="kg/cm³"; 
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=9;
			um.Misura="kg/mm³";  
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=10;
			um.Misura="Ton/m³";  
			listaDensità.Add(um);um=null;


			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=11;
			um.Misura="Ton/cm³";  
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=12;
			um.Misura="Ton/mm³";  
			listaDensità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Densità;  
			um.idUnitaMisura=13;
			um.Misura="Lb/in³";  
			listaDensità.Add(um);um=null;

			_sortedUM.Add(GrandezzaMisurata.Densità, listaDensità);listaDensità=null;

			List<UnitaDiMisura> listaForza_per_unità_di_lunghezza=new List<UnitaDiMisura>();		
			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=0;
			um.Misura="kN/cm";  
			listaForza_per_unità_di_lunghezza.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=1;
			um.Misura="N/m";  
			listaForza_per_unità_di_lunghezza.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=2;
			um.Misura="N/cm";  
			listaForza_per_unità_di_lunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=3;
			um.Misura="N/mm";  
			listaForza_per_unità_di_lunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=4;
			um.Misura="kN/mm";  
			listaForza_per_unità_di_lunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=5;
			um.Misura="kN/km";  
			listaForza_per_unità_di_lunghezza.Add(um);um=null;
			
			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=6;
			um.Misura="kgf/m";  
			listaForza_per_unità_di_lunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=7;
			um.Misura="kgf/cm";  
			listaForza_per_unità_di_lunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=8;
			um.Misura="kgf/mm";  
			listaForza_per_unità_di_lunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=9;
			um.Misura="Ton/m";  
			listaForza_per_unità_di_lunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=10;
			um.Misura="Ton/cm";  
			listaForza_per_unità_di_lunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=11;
			um.Misura="Ton/mm";  
			listaForza_per_unità_di_lunghezza.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_lunghezza;  
			um.idUnitaMisura=12;
			um.Misura="Lb/in";  
			listaForza_per_unità_di_lunghezza.Add(um);

			_sortedUM.Add(GrandezzaMisurata.Forza_per_unità_di_lunghezza, listaForza_per_unità_di_lunghezza);listaForza_per_unità_di_lunghezza=null;

			List<UnitaDiMisura> listaForza_per_unità_di_superficie=new List<UnitaDiMisura>();
			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=0;
			um.Misura="kN/cm²";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=1;
			um.Misura="N/m²";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=2;
			um.Misura="N/cm²";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=3;
			um.Misura="Mpa";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=4;
			um.Misura="kN/m²";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=5;
			um.Misura="kN/mm²";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=6;
			um.Misura="kN/km²";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=7;
			um.Misura="kgf/m²";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=8;
			um.Misura="kgf/cm²";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=9;
			um.Misura="kgf/mm²";  
			listaForza_per_unità_di_superficie.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=10;
			um.Misura="Ton/m²";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=11;
			um.Misura="Ton/cm²";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=12;
			um.Misura="Ton/mm²";  
			listaForza_per_unità_di_superficie.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Forza_per_unità_di_superficie;  
			um.idUnitaMisura=13;
			um.Misura="Lb/in²";  
			listaForza_per_unità_di_superficie.Add(um);

			_sortedUM.Add(GrandezzaMisurata.Forza_per_unità_di_superficie, listaForza_per_unità_di_superficie);listaForza_per_unità_di_superficie=null;

			List<UnitaDiMisura> listaMomento=new List<UnitaDiMisura>();
			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=0;
			um.Misura="kN*cm"; 
			listaMomento.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=1;
			um.Misura="N*m";  
			listaMomento.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=2;
			um.Misura="N*cm";  
			listaMomento.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=3;
			um.Misura="N*mm";  
			listaMomento.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=4;
			um.Misura="kN*m";  
			listaMomento.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=5;
			um.Misura="kN*mm";  
			listaMomento.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=6;
			um.Misura="kN*km";  
			listaMomento.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=7;
			um.Misura="kgf*m";  
			listaMomento.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=8;
			um.Misura="kgf*cm";  
			listaMomento.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=9;
			um.Misura="kgf*mm";  
			listaMomento.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=10;
			um.Misura="Ton*m";  
			listaMomento.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=11;
			um.Misura="Ton*cm";  
			listaMomento.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=12;
			um.Misura="Ton*mm";  
			listaMomento.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Momento;  
			um.idUnitaMisura=13;
			um.Misura="Lb*in";  
			listaMomento.Add(um);

			_sortedUM.Add(GrandezzaMisurata.Momento, listaMomento);listaMomento=null;

			List<UnitaDiMisura> listaGrammatura=new List<UnitaDiMisura>();
				um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=0;
			um.Misura="kN*s²/cm³";  
			listaGrammatura.Add(um);

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=1;
			um.Misura="N*s²/m³";  
			listaGrammatura.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=2;
			um.Misura="N*s²/cm³";  
			listaGrammatura.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=3;
			um.Misura="N*s²/mm³";  
			listaGrammatura.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=4;
			um.Misura="kN*s²/m³";  
			listaGrammatura.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=5;
			um.Misura="kN*s²/mm³";  
			listaGrammatura.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=6;
			um.Misura="kN*s²/km³";  
			listaGrammatura.Add(um); um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=7;
			um.Misura="kgf*s²/m³";  
			listaGrammatura.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=8;
			um.Misura="kgf*s²/cm³";  
			listaGrammatura.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=9;
			um.Misura="kgf*s²/mm³";  
			listaGrammatura.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=10;
			um.Misura="Ton*s²/m³";  
			listaGrammatura.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=11;
			um.Misura="Ton*s²/cm³";  
			listaGrammatura.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=12;
			um.Misura="Ton*s²/mm³";  
			listaGrammatura.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Grammatura;  
			um.idUnitaMisura=13;
			um.Misura="Lb*s²/in³";  
			listaGrammatura.Add(um);

			_sortedUM.Add(GrandezzaMisurata.Grammatura, listaGrammatura);

			listaGrammatura=null;

			//Inizializza la lista del tempo
			List<UnitaDiMisura> listaTempo=new List<UnitaDiMisura>();

			// Tempo has a single unit, so its combo holds one symbol and no selection change can
			// convert the number.
			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Tempo;  
			um.idUnitaMisura=0;
			um.Misura="s";  
			listaTempo.Add(um);
			um=null;

			_sortedUM.Add(GrandezzaMisurata.Tempo, listaTempo);listaTempo=null;
			//Inizializza la lista della Velocità
			List<UnitaDiMisura> listaVelocità=new List<UnitaDiMisura>();

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Velocità;  
			um.idUnitaMisura=0;
			um.Misura="cm/s";  
			listaVelocità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Velocità;  
			um.idUnitaMisura=1;
			um.Misura="m/s";  
			listaVelocità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Velocità;  
			um.idUnitaMisura=2;
			um.Misura="mm/s";  
			listaVelocità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Velocità;  
			um.idUnitaMisura=3;
			um.Misura="in/s";  
			listaVelocità.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Velocità;  
			um.idUnitaMisura=4;
			um.Misura="km/s";  
			listaVelocità.Add(um);um=null;

			_sortedUM.Add(GrandezzaMisurata.Velocità, listaVelocità);listaVelocità=null;
			//Inizializza la lista della Accelerazione
			List<UnitaDiMisura> listaAccelerazione=new List<UnitaDiMisura>();

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Accelerazione;  
			um.idUnitaMisura=0;
			um.Misura="cm/s²"; 
			listaAccelerazione.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Accelerazione;  
			um.idUnitaMisura=1;
			um.Misura="m/s²"; 
			listaAccelerazione.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Accelerazione;  
			um.idUnitaMisura=2;
			um.Misura="mm/s²";  
			listaAccelerazione.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Accelerazione;  
			um.idUnitaMisura=3;
			um.Misura="in/s²";  
			listaAccelerazione.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Accelerazione;  
			um.idUnitaMisura=4;
			um.Misura="km/s²";  
			listaAccelerazione.Add(um);

			_sortedUM.Add(GrandezzaMisurata.Accelerazione, listaAccelerazione);listaAccelerazione=null;

			//Inizializza la lista della Superficie
			List<UnitaDiMisura> listaSuperficie=new List<UnitaDiMisura>();
			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Superficie;  
			um.idUnitaMisura=0;
			um.Misura="cm²";  
			listaSuperficie.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Superficie;  
			um.idUnitaMisura=1;
			um.Misura="m²";  
			listaSuperficie.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Superficie;  
			um.idUnitaMisura=2;
			um.Misura="mm²";  
			listaSuperficie.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Superficie;  
			um.idUnitaMisura=3;
			um.Misura="in²";  
			listaSuperficie.Add(um);um=null;

			um=new UnitaDiMisura(); 
			um.grandezza=GrandezzaMisurata.Superficie;  
			um.idUnitaMisura=4;
			um.Misura="km²";  
			listaSuperficie.Add(um);um=null;

			_sortedUM.Add(GrandezzaMisurata.Superficie, listaSuperficie);
			listaSuperficie=null;


			//Inizializza la lista dell'unità di misura Angolo
			List<UnitaDiMisura> listaAngolo = new List<UnitaDiMisura>();
			um = new UnitaDiMisura();
			um.grandezza = GrandezzaMisurata.Angolo;
			um.idUnitaMisura = 0;
			um.Misura = "°";
			listaAngolo.Add(um); um = null;

			um = new UnitaDiMisura();
			um.grandezza = GrandezzaMisurata.Angolo;
			um.idUnitaMisura = 1;
			// The C# escape \" makes this symbol °'" (degree, minute and second marks). Its
			// conversion entry is 1/1 like "°", so the number is still treated as decimal degrees
			// and is not split into minutes and seconds.
			um.Misura = "°'\"";
			listaAngolo.Add(um); um = null;

			um = new UnitaDiMisura();
			um.grandezza = GrandezzaMisurata.Angolo;
			um.idUnitaMisura = 2;
			um.Misura = "rad";
			listaAngolo.Add(um); um = null;

			_sortedUM.Add(GrandezzaMisurata.Angolo, listaAngolo);
			listaAngolo = null;

		}

		#endregion


		#region "***********************************Carica Tabelle Conversione*******************************************************"
		/// <summary>
		/// Carica le tabelle di conversione da unitamisura ad unità di misura di riferimento per ogni tipologia di unita di misura.
		/// </summary>
		private void CaricaTabelleConversione()
		{
			//Art.Il singolo numero rappresenta il rapporto di conversione tra le due unità di misura per poterle conversi. Pertanto per convertire
			//l'unità di misura diversa dal riferimento è necessario moltiplicare il numero per 0.3937* oppure dividerlo per 2.54 per fare il percorso
			//inverso. Il percorso inverso è implicito e viene gestito a livello di codice. Il rapporto inverso è applicato per le posizioni
			//decimali definite, quindi ad esempio se imposto 3 decimali 12.56487 la conversione inversa * 2.54 è uguale a 31.803 .

			//Conv da cm a cm lo 0 ha il ruolo di index in quanto non esiste una Unità cm 0 in sequenza alla quale accodarsi.
			Conversione conv;
			

			// Enumerates the Lunghezza symbols in list order. Each symbol picks its factors by
			// string match, and the entry is keyed by that symbol's id, so the table key always
			// agrees with the combo index.
			var Newtx = from gr in _sortedUM[GrandezzaMisurata.Lunghezza]
						select gr;
			if (Newtx !=null)
			{
				foreach (UnitaDiMisura g in Newtx)
				{
				   	// A new Conversione is created for each symbol, so no two table entries share
				   	// an instance.
				   	conv = new Conversione();
				   	// The case labels must match the symbols in CaricaSimboliMisuraInSorted
				   	// character for character. A symbol with no matching case gets no entry, and a
				   	// later lookup with its id throws KeyNotFoundException.
				   	switch (g.Misura)
					{
						case "cm":
									conv.UP=1f;
									conv.DOWN=1f;
									// Keyed by id; Add throws ArgumentException if two symbols of
									// one list share an id.
									_sortedTBconversioneLunghezza.Add(g.idUnitaMisura,conv);
									break;
					    // 1 m is 100 cm, so DOWN is 100 and UP is 0.01.
					    case "m":
									conv.UP=0.01f;
									conv.DOWN=100f;
									_sortedTBconversioneLunghezza.Add(g.idUnitaMisura,conv);
							    	break;
						case "mm": 
									conv.UP=10f;
									conv.DOWN=0.1f;
									_sortedTBconversioneLunghezza.Add(g.idUnitaMisura,conv);
								    break;
						// DOWN 2.54 turns 10 in into 25.4 cm; UP 0.39370078 turns 25.4 cm back
						// into about 10 in.
						case "in":		 
									conv.UP=0.39370078f;
									conv.DOWN=2.54f;
									_sortedTBconversioneLunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "km":		 
									conv.UP=0.00001f;
									conv.DOWN=100000f;
									_sortedTBconversioneLunghezza.Add(g.idUnitaMisura,conv);
								    break;
					}
				}
			}

			//Inizializza la  conversione delle unità di misura della forza kN come unità di misura di riferimento

			var FNewtx = from gr in _sortedUM[GrandezzaMisurata.Forza]
						 select gr;


			if (FNewtx !=null)
			{
				foreach (UnitaDiMisura g in FNewtx)
				{
				   	conv = new Conversione();
				   	switch (g.Misura)
					{
						// Forza uses kN as its reference unit, so N has UP 1000: 2 kN shows as
						// 2000 N.
						case "kN":
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneForza.Add(g.idUnitaMisura,conv);
									break;
					    case "N":
									conv.UP=1000f;
									conv.DOWN=0.001f;
									_sortedTBconversioneForza.Add(g.idUnitaMisura,conv);
							    	break;
						case "kgf": 
									conv.UP=101.9368f;
									conv.DOWN=0.00981f;
									_sortedTBconversioneForza.Add(g.idUnitaMisura,conv);
								    break;
						case "Tonf":		 
									conv.UP=0.101978384f;
									conv.DOWN=9.806f;
									_sortedTBconversioneForza.Add(g.idUnitaMisura,conv);
								    break;
						case "Lbf":		 
									conv.UP=224.82014f;
									conv.DOWN=0.004448f;
									_sortedTBconversioneForza.Add(g.idUnitaMisura,conv);
								    break;
					}
				}	
			}
						
			//Inizializza la  conversione delle unità di misura della massa con kN/s²/cm come unità di misura di riferimento
			var MassNewtx = from gr in _sortedUM[GrandezzaMisurata.Massa]
						 select gr;


			if (MassNewtx !=null)
			{
				foreach (UnitaDiMisura g in MassNewtx)
				{
				   	conv = new Conversione();
				   	switch (g.Misura)
					{
						case "kN*s²/cm":
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
									break;
					    case "Kg":
									conv.UP=100000f;
									conv.DOWN=0.00001f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
							    	break;
						case "N*s²/cm": 
									conv.UP=1000f;
									conv.DOWN=0.001f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
						case "N*s²/mm":		 
									conv.UP=100f;
									conv.DOWN=0.01f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton":		 
									conv.UP=100f;
									conv.DOWN=0.01f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
						case "kN*s²/mm":		 
									conv.UP=0.1f;
									conv.DOWN=10f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
						case "kN*s²/km":		 
									conv.UP=100000f;
									conv.DOWN=0.00001f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf*s²/m":		 
									conv.UP=10000f;
									conv.DOWN=0.0001f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf*s²/cm":		 
									conv.UP=100f;
									conv.DOWN=0.01f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf*s²/mm":		 
									conv.UP=10f;
									conv.DOWN=0.1f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton*s²/m":		 
									conv.UP=10f;
									conv.DOWN=0.1f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton*s²/cm":		 
									conv.UP=0.1f;
									conv.DOWN=10f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton*s²/mm":		 
									conv.UP=0.01f;
									conv.DOWN=100f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
						case "Lb*s²/in":		 
									conv.UP=558.65924f;
									conv.DOWN=0.00179f;
									_sortedTBconversioneMassa.Add(g.idUnitaMisura,conv);
								    break;
					}
				}	
			}

			//Inizializza la conversione delle Densità con kN/cm³ come unità di misura di riferimento
			var DensitàNewtx = from gr in _sortedUM[GrandezzaMisurata.Densità]
						  select gr;


			if (DensitàNewtx !=null)
			{
				foreach (UnitaDiMisura g in DensitàNewtx)
				{
				   	conv = new Conversione();
				   	switch (g.Misura)
					{
						case "kN/cm³":
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
									break;
					    case "N/m³":
									conv.UP=1000000000f;
									conv.DOWN=0.000000001f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
							    	break;
						case "N/cm³": 
									conv.UP=1000f;
									conv.DOWN=0.001f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
						case "N/mm³":		 
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
						case "kN/m³":		 
									conv.UP=1000000f;
									conv.DOWN=0.000001f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
						case "kN/mm³":		 
									conv.UP=0.001f;
									conv.DOWN=1000f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
						case "kN/km³":		 
									// Math.Pow computes 10^15 and 10^-15 in double; the casts
									// round both to the nearest float, so the pair is only
									// approximately reciprocal.
									conv.UP = (float)(Math.Pow(10, 15));
									conv.DOWN = (float)(Math.Pow(10, -15));
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
						case "kg/m³":		 
									conv.UP=100000000f;
									conv.DOWN=0.00000001f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
						case "kg/cm³":		 
									conv.UP=100f;
									conv.DOWN=0.01f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
						case "kg/mm³":		 
									conv.UP=0.1f;
									conv.DOWN=10f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton/m³":		 
									conv.UP=100000f;
									conv.DOWN=0.00001f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton/cm³":		 
									conv.UP=0.1f;
									conv.DOWN=10f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton/mm³":		 
									conv.UP=0.0001f;
									conv.DOWN=10000f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
						case "Lb/in³":		 
									conv.UP=3605.1497f;
									conv.DOWN=0.000277381f;
									_sortedTBconversioneDensita.Add(g.idUnitaMisura,conv);
								    break;
					}
				}	
			}

			//Inizializza la conversione delle forza per unità di lunghezza
			var ForzaPerUnitàLungNewtx = from gr in _sortedUM[GrandezzaMisurata.Forza_per_unità_di_lunghezza]
						  select gr;


			if (ForzaPerUnitàLungNewtx !=null)
			{
				foreach (UnitaDiMisura g in ForzaPerUnitàLungNewtx)
				{
				   	conv = new Conversione();
				   	switch (g.Misura)
					{
						case "kN/cm":
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
									break;
					    case "N/m":
									conv.UP=100000f;
									conv.DOWN=0.00001f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
							    	break;
						case "N/cm": 
									conv.UP=1000f;
									conv.DOWN=0.001f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "N/mm":		 
									conv.UP=100f;
									conv.DOWN=0.01f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "kN/m":		 
									conv.UP=100f;
									conv.DOWN=0.01f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "kN/mm":		 
									conv.UP=0.1f;
									conv.DOWN=10f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "kN/km":		 
									conv.UP=100000f;
									conv.DOWN=0.00001f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf/m":		 
									conv.UP=10000f;
									conv.DOWN=0.0001f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf/cm":		 
									conv.UP=100f;
									conv.DOWN=0.01f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf/mm":		 
									conv.UP=10f;
									conv.DOWN=0.1f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton/m":		 
									conv.UP=10f;
									conv.DOWN=0.1f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton/cm":		 
									conv.UP=0.1f;
									conv.DOWN=10f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton/mm":		 
									conv.UP=0.01f;
									conv.DOWN=100f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
						case "Lb/in":		 
									conv.UP=558.65924f;
									conv.DOWN=0.00179f;
									_sortedTBconversioneForza_per_unita_di_lunghezza.Add(g.idUnitaMisura,conv);
								    break;
					}
				}	
			}

			//Inizializza la conversione della forza per Unità di Superficie con kN/cm² come unità di misura di riferimento
			var ForzaPerUnitàSuperficieNewtx = from gr in _sortedUM[GrandezzaMisurata.Forza_per_unità_di_superficie]
										 select gr;


			if (ForzaPerUnitàSuperficieNewtx !=null)
			{
				foreach (UnitaDiMisura g in ForzaPerUnitàSuperficieNewtx)
				{
				   	conv = new Conversione();
				   	switch (g.Misura)
					{
						case "kN/cm²":
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
									break;
					    case "N/m²":
									conv.UP=10000000f;
									conv.DOWN=0.0000001f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
							    	break;
						case "N/cm²": 
									conv.UP=1000f;
									conv.DOWN=0.001f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
						// Relative to kN/cm²: 1 kN/cm² shows as 10 Mpa (UP 10), and 25 Mpa entered
						// is cached as 2.5 kN/cm² (DOWN 0.1).
						case "Mpa":		 
									conv.UP=10;
									conv.DOWN=0.1f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
						case "kN/m²":		 
									conv.UP=10000f;
									conv.DOWN=0.0001f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
						case "kN/mm²":		 
									conv.UP=0.01f;
									conv.DOWN=100;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
						case "kN/km²":		 
									conv.UP = (float)(Math.Pow(10, 10));
									conv.DOWN = (float)(Math.Pow(10, -10));
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf/m²":		 
									conv.UP=1000000f;
									conv.DOWN=0.000001f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf/cm²":		 
									conv.UP=100f;
									conv.DOWN=0.01f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf/mm²":		 
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton/m²":		 
									conv.UP=1000f;
									conv.DOWN=0.001f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton/cm²":		 
									conv.UP=0.1f;
									conv.DOWN=10f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton/mm²":		 
									conv.UP=0.001f;
									conv.DOWN=1000f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
						case "Lb/in²":		 
									conv.UP=1419.3517f;
									conv.DOWN=0.000704547f;
									_sortedTBconversioneForza_per_unita_di_superficie.Add(g.idUnitaMisura,conv);
								    break;
					}
				}	
			}

			//Inizializza la conversione del Momento con kN*cm come unità di misura di riferimento
			var MomentoNewtx = from gr in _sortedUM[GrandezzaMisurata.Momento]
										 select gr;


			if (MomentoNewtx !=null)
			{
				foreach (UnitaDiMisura g in MomentoNewtx)
				{
				   	conv = new Conversione();
				   	switch (g.Misura)
					{
						case "kN*cm":
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
									break;
					    case "N*m":
									conv.UP=10f;
									conv.DOWN=0.1f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
							    	break;
						case "N*cm": 
									conv.UP=1000f;
									conv.DOWN=0.001f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
						case "N*mm":		 
									conv.UP=10000f;
									conv.DOWN=0.0001f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
						case "kN*m":		 
									conv.UP=0.01f;
									conv.DOWN=100f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
						case "kN*mm":		 
									conv.UP=10f;
									conv.DOWN=0.1f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
						case "kN*km":		 
									conv.UP=0.00001f;
									conv.DOWN=100000f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf*m":		 
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf*cm":		 
									conv.UP=100f;
									conv.DOWN=0.01f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf*mm":		 
									conv.UP=1000f;
									conv.DOWN=0.001f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton*m":		 
									conv.UP=0.001f;
									conv.DOWN=1000f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton*cm":		 
									conv.UP=0.1f;
									conv.DOWN=10f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton*mm":		 
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
						case "Lb*in":		 
									conv.UP=86.61383f;
									conv.DOWN=0.0115455f;
									_sortedTBconversioneMomento.Add(g.idUnitaMisura,conv);
								    break;
					}
				}	
			}

			//Inizializza la conversione della Grammatura con kN*s²/cm³ come unità di misura di riferimento
			var GrammaturaNewtx = from gr in _sortedUM[GrandezzaMisurata.Grammatura]
										 select gr;


			if (GrammaturaNewtx !=null)
			{
				foreach (UnitaDiMisura g in GrammaturaNewtx)
				{
				   	conv = new Conversione();
				   	switch (g.Misura)
					{
						case "kN*s²/cm³":
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
									break;
					    case "N*s²/m³":
									conv.UP=1000000000f;
									conv.DOWN=0.000000001f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
							    	break;
						case "N*s²/cm³": 
									conv.UP=1000f;
									conv.DOWN=0.001f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
						case "N*s²/mm³":		 
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
						case "kN*s²/m³":		 
									conv.UP=1000000f;
									conv.DOWN=0.000001f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
						case "kN*s²/mm³":		 
									conv.UP=0.001f;
									conv.DOWN=1000f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
						case "kN*s²/km³":		 
									conv.UP = (float)(Math.Pow(10, 15));
									conv.DOWN = (float)(Math.Pow(10, -15));
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf*s²/m³":		 
									conv.UP=100000000f;
									conv.DOWN=0.00000001f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf*s²/cm³":		 
									conv.UP=100f;
									conv.DOWN=0.01f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
						case "kgf*s²/mm³":		 
									conv.UP=0.1f;
									conv.DOWN=10f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton*s²/m³":		 
									conv.UP=100000f;
									conv.DOWN=0.00001f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton*s²/cm³":		 
									conv.UP=0.1f;
									conv.DOWN=10f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
						case "Ton*s²/mm³":		 
									conv.UP=0.0001f;
									conv.DOWN=10000f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
						case "Lb*s²/in³":		 
									conv.UP=3605.1497f;
									conv.DOWN=0.000277381f;
									_sortedTBconversioneGrammatura.Add(g.idUnitaMisura,conv);
								    break;
					}
				}	
			}

			//Inizializza la conversione del tempo con s come unità di misura di riferimento
			var tempoNewtx = from gr in _sortedUM[GrandezzaMisurata.Tempo]
							  select gr;


			if (tempoNewtx !=null)
			{
				foreach (UnitaDiMisura g in tempoNewtx)
				{
				   	conv = new Conversione();
				   	switch (g.Misura)
					{
						// s is the only Tempo symbol and also the reference unit, so the Tempo
						// table has a single entry, id 0.
						case "s":
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneTempo.Add(g.idUnitaMisura,conv);
									break;
					}
				}	
			}

			//Inizializza la conversione della velocita con cm/s come unità di misura di riferimento
			var velocitaNewtx = from gr in _sortedUM[GrandezzaMisurata.Velocità]
							  select gr;


			if (velocitaNewtx !=null)
			{
				foreach (UnitaDiMisura g in velocitaNewtx)
				{
				   	conv = new Conversione();
				   	switch (g.Misura)
					{
						case "cm/s":
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneVelocita.Add(g.idUnitaMisura,conv);
									break;
					    case "m/s":
									conv.UP=0.01f;
									conv.DOWN=100f;
									_sortedTBconversioneVelocita.Add(g.idUnitaMisura,conv);
							    	break;
						case "mm/s": 
									conv.UP=10f;
									conv.DOWN=0.1f;
									_sortedTBconversioneVelocita.Add(g.idUnitaMisura,conv);
								    break;
						case "in/s":		 
									conv.UP=0.39370078f;
									conv.DOWN=2.54f;
									_sortedTBconversioneVelocita.Add(g.idUnitaMisura,conv);
								    break;
						case "km/s":		 
									conv.UP=0.00001f;
									conv.DOWN=100000f;
									_sortedTBconversioneVelocita.Add(g.idUnitaMisura,conv);
								    break;
					}
				}	
			}

			//Inizializza la conversione della Accelerazione con cm/s² come unità di misura di riferimento
			var accelerazioneNewtx = from gr in _sortedUM[GrandezzaMisurata.Accelerazione]
								select gr;


			if (accelerazioneNewtx !=null)
			{
				foreach (UnitaDiMisura g in accelerazioneNewtx)
				{
				   	conv = new Conversione();
				   	switch (g.Misura)
					{
						case "cm/s²":
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneAccelerazione.Add(g.idUnitaMisura,conv);
									break;
					    case "m/s²":
									conv.UP=0.01f;
									conv.DOWN=100f;
									_sortedTBconversioneAccelerazione.Add(g.idUnitaMisura,conv);
							    	break;
						case "mm/s²": 
									conv.UP=10f;
									conv.DOWN=0.1f;
									_sortedTBconversioneAccelerazione.Add(g.idUnitaMisura,conv);
								    break;
						case "in/s²":		 
									conv.UP=0.39370078f;
									conv.DOWN=2.54f;
									_sortedTBconversioneAccelerazione.Add(g.idUnitaMisura,conv);
								    break;
						case "km/s²":		 
									conv.UP=0.00001f;
									conv.DOWN=100000f;
									_sortedTBconversioneAccelerazione.Add(g.idUnitaMisura,conv);
								    break;
					}
				}	
			}

			//Inizializza la conversione della Superficie con cm² come unità di misura di riferimento
			var superficieNewtx = from gr in _sortedUM[GrandezzaMisurata.Superficie]
										 select gr;


			if (superficieNewtx !=null)
			{
				foreach (UnitaDiMisura g in superficieNewtx)
				{
				   	conv = new Conversione();
				   	switch (g.Misura)
					{
						case "cm²":
									conv.UP=1f;
									conv.DOWN=1f;
									_sortedTBconversioneSuperficie.Add(g.idUnitaMisura,conv);
									break;
					    case "m²":
									conv.UP=0.0001f;
									conv.DOWN=10000f;
									_sortedTBconversioneSuperficie.Add(g.idUnitaMisura,conv);
							    	break;
						case "mm²": 
									conv.UP=100f;
									conv.DOWN=0.01f;
									_sortedTBconversioneSuperficie.Add(g.idUnitaMisura,conv);
								    break;
						case "in²":		 
									// DOWN 6.4516 is 2.54 squared, so 2 in² is cached as 12.9032
									// cm².
									conv.UP=0.155f;
									conv.DOWN=6.4516f;
									_sortedTBconversioneSuperficie.Add(g.idUnitaMisura,conv);
								    break;
						case "km²":		 
									// 1 km² is 10^10 cm², so UP is 10^-10. A cached 1 cm² converts
									// to 1E-10 km², which at 2 decimals displays as 0.00.
									conv.UP = (float)(Math.Pow(10, -10));
									conv.DOWN = (float)(Math.Pow(10, 10));
									_sortedTBconversioneSuperficie.Add(g.idUnitaMisura,conv);
								    break;
					}
				}	
			}

			//Inizializza la conversione con attenzioe ai gradi sessagesimali 
			var AngoloNewtx = from gr in _sortedUM[GrandezzaMisurata.Angolo]
							  select gr;


			if (AngoloNewtx != null)
			{
				foreach (UnitaDiMisura g in AngoloNewtx)
				{
					conv = new Conversione();
					switch (g.Misura)
					{
						case "°":
							conv.UP = 1f;
							conv.DOWN = 1f;
							_sortedTBconversioneAngolo.Add(g.idUnitaMisura, conv);
							break;
						case "°'\"":
							conv.UP = 1f;
							conv.DOWN = 1f;
							_sortedTBconversioneAngolo.Add(g.idUnitaMisura, conv);
							break;
						case "rad":
							// 90 cached degrees show as 90 × 0.017453292 ≈ 1.5708 rad, and 1.5708
							// rad entered is cached as about 90 degrees through DOWN 57.29578.
							conv.UP = 0.017453292f;
							conv.DOWN = 57.29578f;
							_sortedTBconversioneAngolo.Add(g.idUnitaMisura, conv);
							break;
					}
				}
			}


		}

		#endregion

		#region "*********************************** Caricamenti combo e settind standard per grandezza e Gestione Eventi ****************************************************"
		/// <summary>
		/// True =visualizza
		/// </summary>
		/// <param name="sw"></param>
		private void VisualizzaOnOffUnitMisura(bool sw)
		{
			// Collapsed rather than Hidden, so the combo also gives up its layout space.
			if (sw)
			{
				this.comboUnitMisura.Visibility=Visibility.Visible;
			}
			else
			{
				this.comboUnitMisura.Visibility=Visibility.Collapsed;
			}
		}
		/// <summary>
		/// true =visualizza
		/// </summary>
		/// <param name="sw"></param>
		private void VisualizzaOnOffPulsanteApprova(bool sw)
		{
			// Same Visible/Collapsed switch for the approve button.
			if (sw)
			{this.btnApprova.Visibility=Visibility.Visible;}
			else
			{this.btnApprova.Visibility=Visibility.Collapsed;}
		}
		//Converte una stringa Unicode in ASCII
		private string ConvertiStringaUniCode(string s)
		{
			// convert from unicode to ascii
			byte[] unicodeBytes = this.unicode.GetBytes(s);
			// Encoding.Convert turns the UTF-16 bytes into ASCII. The ASCII encoding replaces each
			// character it cannot represent with '?', so "m²" becomes "m?" and "°" becomes "?".
			byte[] asciiBytes = Encoding.Convert(this.unicode, this.ascii, unicodeBytes);

			// convert from byte[] to char[]
			char[] asciiChars = new char[this.ascii.GetCharCount(asciiBytes, 0, asciiBytes.Length)];
			this.ascii.GetChars(asciiBytes, 0, asciiBytes.Length, asciiChars, 0);
			return new string(asciiChars);
		}
		/// <summary>
		/// Imposta il controllo standard per grandezza con dichiarazione di default sull'unità di misura.
		/// </summary>
		private void CambiaSimboliVisualizzatiPerGrandezza()
		{

			// NumeroPuro has no entry in _sortedUM, so the combo is only collapsed and keeps
			// whatever items it had.
			if ((GrandezzaMisurata)GetValue(GrandezzaM)!=GrandezzaMisurata.NumeroPuro)
			{

				this.comboUnitMisura.Visibility=Visibility.Visible;
				// Shares the list object held in _sortedUM instead of copying it.
				_ListaSimboliCorrentiPerGrandezza=_sortedUM[(GrandezzaMisurata)GetValue(GrandezzaM)];

				// Clearing first keeps one quantity's symbols from being appended after another's.
				// The selection change this can raise is ignored because the Grandezza setter has
				// set _DesignMode.
				comboUnitMisura.Items.Clear();

				var NewtxUM = from gr in _ListaSimboliCorrentiPerGrandezza
							  select gr;



				if (NewtxUM !=null)
				{
					if (NewtxUM.Count()>0)
					{
						foreach (UnitaDiMisura p in NewtxUM)
						{
							// Symbols go in in list order, so each combo index equals the entry's
							// idUnitaMisura.
							comboUnitMisura.Items.Add(p.Misura);
						}
					}
				}

				// Selects index 0, the reference unit, and resets UnitaMisuraVisualizzata.
				ImpostaDefaultvisualizzatoPerGrandezza();


			}
			else
			{
				this.comboUnitMisura.Visibility=Visibility.Collapsed;
			}

		}

		/// <summary>
		/// Imposta i simboli visualizzati sul controllo in relazione alla grandezza impostata.
		/// </summary>
		private void ImpostaDefaultvisualizzatoPerGrandezza()
		{
			// Repeats the caller's NumeroPuro test, so a direct call cannot index _sortedUM with a
			// key it does not have.
			if ((GrandezzaMisurata)GetValue(GrandezzaM)!=GrandezzaMisurata.NumeroPuro)
			{
				List<UnitaDiMisura> NuovaUM=new List<UnitaDiMisura>();

				var GetGrandezzaDefault = from grandezzaDefault in _sortedUM[(GrandezzaMisurata)GetValue(GrandezzaM)]
										  where grandezzaDefault.idUnitaMisura == 0
										  select grandezzaDefault.grandezza;

				string stringa = GetGrandezzaDefault.ToString();
				comboUnitMisura.SelectedItem = stringa;
				// Index 0 is the reference unit, so right after a quantity change the shown number
				// and the reference value coincide (factor 1).
				comboUnitMisura.SelectedIndex=0;
				// Keeps MisuraDefault in step with the selection just made.
				SetValue(UnitaMisuraVisualizzata, 0);

			}



		}

		/// <summary>
		/// Selects in the combo the unit whose id is stored in UnitaMisuraVisualizzata. It relies
		/// on ids being equal to combo indexes, and it is called only by the MisuraDefault setter
		/// after CheckIfIndexMisuraDefaultIsValid has accepted the id.
		/// </summary>
		private void ImpostaMisuraDefaultSceltaPerGrandezza()
		{
			if ((GrandezzaMisurata)GetValue(GrandezzaM)!=GrandezzaMisurata.NumeroPuro)
			{
				List<UnitaDiMisura> NuovaUM=new List<UnitaDiMisura>();

				var GetGrandezzaDefault = from grandezzaDefault in _sortedUM[(GrandezzaMisurata)GetValue(GrandezzaM)]
										  where grandezzaDefault.idUnitaMisura == (int)GetValue(UnitaMisuraVisualizzata)
										  select grandezzaDefault.grandezza;

				string stringa = GetGrandezzaDefault.ToString();
				comboUnitMisura.SelectedItem = stringa;
				// Outside _DesignMode this assignment fires comboUnitMisura_SelectionChanged,
				// which converts the shown number to the new unit. Choosing the index that is
				// already selected raises no selection change and leaves the number as it is.
				comboUnitMisura.SelectedIndex=(int)GetValue(UnitaMisuraVisualizzata);


			}

		}
		/// <summary>
		/// Convalida il nuovo indice unità di misura
		/// </summary>
		/// <param name="nuovoindice"></param>
		private bool CheckIfIndexMisuraDefaultIsValid(int nuovoindice)
		{
			// An id is valid if it appears in the current quantity's list. Since the ids are 0 to
			// count-1, this amounts to 0 <= id < count: Angolo accepts 0, 1 and 2. The caller must
			// have excluded NumeroPuro, or the _sortedUM lookup throws KeyNotFoundException.
			bool valid = false;
			List<UnitaDiMisura> NuovaUM = new List<UnitaDiMisura>();

			NuovaUM = _sortedUM[(GrandezzaMisurata)GetValue(GrandezzaM)];

			var NewtxUM = from gr in _sortedUM[(GrandezzaMisurata)GetValue(GrandezzaM)]
						  select gr;



			if (NewtxUM !=null)
			{
				if (NewtxUM.Count()>0)
				{
					foreach (UnitaDiMisura p in NewtxUM)
					{
						// The loop visits every entry without stopping at the first hit; ids are
						// unique, so the result is the same.
						if (p.idUnitaMisura == nuovoindice)
						{
							valid = true;
						}
					}
				}
			}
			// An empty list would leave the result false.
			return valid;
		}

		/// <summary>
		/// Restituisce l'indice della misuna dell'unità di mkisura selezionata
		/// </summary>
		/// <param name="unitamisura"></param>
		/// <returns></returns>
		private int GetIndexForUM(string unitamisura)
		{
			// -1 means no match. It is not a key in any conversion table, so passing it to
			// ConvertiValoreAttuale or ConvertiValoreTo throws KeyNotFoundException.
			int index=-1;
			if ((GrandezzaMisurata)GetValue(GrandezzaM)!=GrandezzaMisurata.NumeroPuro)
			{
				List<UnitaDiMisura> NuovaUM=new List<UnitaDiMisura>();
				NuovaUM=_sortedUM[(GrandezzaMisurata)GetValue(GrandezzaM)];

				// String.Equals here is ordinal and case-sensitive: "kn" does not match "kN".
				var NewtxUM = from gr in _sortedUM[(GrandezzaMisurata)GetValue(GrandezzaM)]
							  where gr.Misura.Equals(unitamisura)
							  select gr;



				if (NewtxUM !=null)
				{
					// Exactly one match is required. Symbols are unique within each list, so every
					// known symbol passes; for Forza, "kgf" returns 2.
					if (NewtxUM.Count()==1)
					{
						foreach (UnitaDiMisura p in NewtxUM)
						{
							index=p.idUnitaMisura;
						}
					}
				}

			}
			else
			{
				// For NumeroPuro every symbol maps to 0, and ConvertiValoreAttuale's NumeroPuro
				// case does not read the index.
				index=0;
			}

			return index;
		}

		/// <summary>
		/// Modifica il valore del numerico rispetto all'unità di misura per convertire e partire da unità comune
		/// </summary>
		private void ConvertiValoreAttuale(int indexDa)
		{
			// Works from the editor's Value, so the result reflects the shown number in the unit
			// identified by indexDa.
			double valoreattuale  = Convert.ToDouble(txtExtendedNumberInputControl.Value);
			double convertito=0;

			// Each quantity uses its own table, and indexDa must be an idUnitaMisura of that
			// quantity. A missing key, such as -1, throws KeyNotFoundException.
			switch ((GrandezzaMisurata)GetValue(GrandezzaM))
			{
				case GrandezzaMisurata.Lunghezza:
												// Lunghezza with "mm" (id 2): 35 × 0.1 = 3.5, cached
												// as 3.5 cm.
												convertito=valoreattuale*_sortedTBconversioneLunghezza[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Accelerazione:
												convertito=valoreattuale*_sortedTBconversioneAccelerazione[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Angolo:
												convertito=valoreattuale*_sortedTBconversioneAngolo[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Densità:
												convertito=valoreattuale*_sortedTBconversioneDensita[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Forza :
												convertito=valoreattuale*_sortedTBconversioneForza[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Forza_per_unità_di_lunghezza :
												convertito=valoreattuale*_sortedTBconversioneForza_per_unita_di_lunghezza[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Forza_per_unità_di_superficie :
												convertito=valoreattuale*_sortedTBconversioneForza_per_unita_di_superficie[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Grammatura:
												convertito=valoreattuale*_sortedTBconversioneGrammatura[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Massa :
												convertito=valoreattuale*_sortedTBconversioneMassa[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Momento:
												convertito=valoreattuale*_sortedTBconversioneMomento[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Superficie:
												convertito=valoreattuale*_sortedTBconversioneSuperficie[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Tempo:
												convertito=valoreattuale*_sortedTBconversioneTempo[indexDa].DOWN;
												break;
				case GrandezzaMisurata.Velocità :
												convertito=valoreattuale*_sortedTBconversioneVelocita[indexDa].DOWN;
												break;
				// A pure number has no unit, so it is cached as shown.
				case GrandezzaMisurata.NumeroPuro :
												convertito=valoreattuale;
												break;

			}
			// Cached as decimal, the type used by the public value properties and the validation
			// bounds.
			_ValoreEspressoComeDefault=(decimal)convertito;

		}


		/// <summary>
		/// Converte il valore numerico attuale nella unità di misura impostata
		/// </summary>
		/// <param name="indexDa"></param>
		/// <param name="indexA"></param>
		private void ConvertiValoreTo(int indexDa, int indexA)
		{
			// Starts from the cached reference-unit value, so the result does not depend on the
			// number being replaced.
			decimal valoreattuale=_ValoreEspressoComeDefault;
			// The cast to float limits the computation to about seven significant digits, and each
			// product below is taken in float before being widened to double.
			float valoreAConvertito=(float)valoreattuale;
			
			// The source is always the reference unit (id 0), because the cached value is held in
			// it. With indexDa set to 0, each case below multiplies by the target's UP for any
			// target id above 0, and by DOWN only for target id 0, where DOWN is 1.
			indexDa=0;
			double convertito=0;

			switch ((GrandezzaMisurata)GetValue(GrandezzaM))
			{
				case GrandezzaMisurata.Lunghezza:
												// Lunghezza example: cached 250 cm and target "m"
												// (id 1); 0 < 1, so 250 × 0.01 = 2.5 goes to the
												// editor.
												if(indexDa<indexA)
												{convertito = valoreAConvertito * _sortedTBconversioneLunghezza[indexA].UP;}
												else
												{convertito = valoreAConvertito * _sortedTBconversioneLunghezza[indexA].DOWN;}
												break;

				case GrandezzaMisurata.Forza :
												if(indexDa<indexA)
												{convertito = valoreAConvertito * _sortedTBconversioneForza[indexA].UP;}
												else
												{convertito = valoreAConvertito *  _sortedTBconversioneForza[indexA].DOWN;} 
												break;

				case GrandezzaMisurata.Massa : 
												if(indexDa<indexA)
												{convertito = valoreAConvertito * _sortedTBconversioneMassa[indexA].UP;}
												else
												{convertito = valoreAConvertito* _sortedTBconversioneMassa[indexA].DOWN;}
												break;

				case GrandezzaMisurata.Densità:
												if(indexDa<indexA)
												{convertito = valoreAConvertito * _sortedTBconversioneDensita[indexA].UP;}
												else
												{convertito = valoreAConvertito * _sortedTBconversioneDensita[indexA].DOWN;}

												break;

				case GrandezzaMisurata.Forza_per_unità_di_lunghezza :
																	if(indexDa<indexA)
																	{convertito = valoreAConvertito *  _sortedTBconversioneForza_per_unita_di_lunghezza[indexA].UP;}
																	else
																	{convertito = valoreAConvertito *  _sortedTBconversioneForza_per_unita_di_lunghezza[indexA].DOWN;}
																	break;

				case GrandezzaMisurata.Forza_per_unità_di_superficie :
																	 if(indexDa<indexA)
																	 {convertito = valoreAConvertito *  _sortedTBconversioneForza_per_unita_di_superficie[indexA].UP;}
																	 else
																	 {convertito = valoreAConvertito *  _sortedTBconversioneForza_per_unita_di_superficie[indexA].DOWN;}
																	 break;

				case GrandezzaMisurata.Momento:
											  if(indexDa<indexA)
											  {convertito = valoreAConvertito *  _sortedTBconversioneMomento[indexA].UP;}
											  else
											  {convertito = valoreAConvertito *  _sortedTBconversioneMomento[indexA].DOWN;}
											  break;

				case GrandezzaMisurata.Grammatura :
													if(indexDa<indexA)
													{convertito = valoreAConvertito * _sortedTBconversioneGrammatura[indexA].UP;}
													else
													{convertito = valoreAConvertito *  _sortedTBconversioneGrammatura[indexA].DOWN;}
													break;

				case GrandezzaMisurata.Tempo : 
												if(indexDa<indexA)
												{convertito = valoreAConvertito *  _sortedTBconversioneTempo[indexA].UP;}
												else
												{convertito = valoreAConvertito *  _sortedTBconversioneTempo[indexA].DOWN;}
												break;

				case GrandezzaMisurata.Velocità : 
												if(indexDa<indexA)
												{convertito = valoreAConvertito *  _sortedTBconversioneVelocita[indexA].UP;}
												else
												{convertito =valoreAConvertito *  _sortedTBconversioneVelocita[indexA].DOWN;}
												break;

				case GrandezzaMisurata.Accelerazione:
													 if(indexDa<indexA)
													 {convertito = valoreAConvertito *  _sortedTBconversioneAccelerazione[indexA].UP;}
													 else
													 {convertito = valoreAConvertito *  _sortedTBconversioneAccelerazione[indexA].DOWN;}
													 break;

				case GrandezzaMisurata.Superficie:
												  if(indexDa<indexA)
												  {convertito = valoreAConvertito *  _sortedTBconversioneSuperficie[indexA].UP;}
												  else
												  {convertito = valoreAConvertito *  _sortedTBconversioneSuperficie[indexA].DOWN;}
												  break;

				case GrandezzaMisurata.Angolo:
					if (indexDa < indexA)
					{ convertito = valoreAConvertito * _sortedTBconversioneAngolo[indexA].UP; }
					else
					{ convertito = valoreAConvertito * _sortedTBconversioneAngolo[indexA].DOWN; }
					break;


			}

			
			// The check against the set number of decimals runs only when the target is not the
			// reference unit.
			if (indexDa !=indexA)
			{
				// Math.Round accepts 0 to 15 digits, so _posizioniDecImpostate must stay in that
				// range. A result that rounds to 0 at the set decimals, such as 0.004 at 2
				// decimals, passes through ImpostaValoriDopoVirgola first.
				if (Math.Round(convertito,_posizioniDecImpostate)==0)
				{
					ImpostaValoriDopoVirgola(convertito);
					txtExtendedNumberInputControl.Value=(decimal)convertito;
				}
				else
				{
					txtExtendedNumberInputControl.Value=(decimal)convertito;
				}
			}
			else
			{
				txtExtendedNumberInputControl.Value=(decimal)convertito;
			}

			// Standard fixed-point format: "F2" shows 2.5 as 2.50, with the current culture's
			// decimal separator. It is reapplied after each conversion and reads
			// _posizioniDecImpostate, not the PosizioniDec property.
			txtExtendedNumberInputControl.FormatString="F"+this._posizioniDecImpostate.ToString();
		}
		#endregion

		#region "*************************************Gestione validazione del controllo lato blu*************************************************************"
		/// <summary>
		/// Valida il valore secondo la regola impostata ed evidenzia in rosso il bordo se non valido.
		/// </summary>
		private void ControllaValidazione()
		{
			// Starts as valid; any failing case below clears the flag through
			// VisualizzaAlertValidazione.
			_ValidazioneOK=true;

			// Every case compares the cached reference-unit value, not the shown number. Nessuna,
			// and every value from ZeroToOther on, has no case here, so the flag stays true.
			switch ((Policy)GetValue(policyInUse))
			{
				
				// Positive also fails on 0; PositiveOrZero below accepts it.
				case Policy.Positive		:if(_ValoreEspressoComeDefault<=0){VisualizzaAlertValidazione();}
												break;
					
				case Policy.Negative		:if(_ValoreEspressoComeDefault>=0){VisualizzaAlertValidazione();}
												break;

				case Policy.PositiveOrZero	:if(_ValoreEspressoComeDefault<0){VisualizzaAlertValidazione();}
												break;

				case Policy.NegativeOrZero	:if(_ValoreEspressoComeDefault>0){VisualizzaAlertValidazione();}
												break;

				// Closed interval: with bounds 10 and 20, both 10 and 20 pass and 9.99 fails.
				case Policy.Interval		: if((_ValoreEspressoComeDefault <(decimal)GetValue(IntervalloDA)) || (_ValoreEspressoComeDefault >(decimal)GetValue(IntervalloA)))
											{VisualizzaAlertValidazione(); }
											  break;

				// Both bounds fail here; only values with 10 < v < 20 pass.
				case Policy.OpenInterval	: if((_ValoreEspressoComeDefault<=(decimal)GetValue(IntervalloDA)) || (_ValoreEspressoComeDefault >=(decimal)GetValue(IntervalloA)))
											{VisualizzaAlertValidazione(); }
											  break;

				// Passes 10 <= v < 20: the lower bound is accepted and the upper bound rejected.
				case Policy.IntervalLOpen	: if((_ValoreEspressoComeDefault<(decimal)GetValue(IntervalloDA)) || (_ValoreEspressoComeDefault >=(decimal)GetValue(IntervalloA)))
											{VisualizzaAlertValidazione(); }
											  break;

				// Passes 10 < v <= 20: the lower bound is rejected and the upper bound accepted.
				case Policy.IntervalROpen	: if((_ValoreEspressoComeDefault<=(decimal)GetValue(IntervalloDA)) || (_ValoreEspressoComeDefault >(decimal)GetValue(IntervalloA)))
											{VisualizzaAlertValidazione(); }
											  break;

				// The single-bound policies read only IntervalloDA. Larger needs v > DA, so with
				// DA at 10 a value of 10 fails.
				case Policy.Larger			: if(_ValoreEspressoComeDefault<=(decimal)GetValue(IntervalloDA)){VisualizzaAlertValidazione();}
												break;

				case Policy.Less			: if(_ValoreEspressoComeDefault>=(decimal)GetValue(IntervalloDA)){VisualizzaAlertValidazione();}
												break;

				case Policy.LargerOrEqual		: if(_ValoreEspressoComeDefault<(decimal)GetValue(IntervalloDA)){VisualizzaAlertValidazione();}
												break;

				case Policy.LessOrEqual			: if(_ValoreEspressoComeDefault>(decimal)GetValue(IntervalloDA)){VisualizzaAlertValidazione();}
												break;
				
			}



			// Only a pass resets the border; a failure leaves it red from
			// VisualizzaAlertValidazione.
			if (this._ValidazioneOK)
			{
				// A fixed colour parsed from a hex ARGB string. It replaces any brush set through
				// ColoreBordo.
				System.Windows.Media.SolidColorBrush brushBordo=new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF707070"));

				BordoControllo.BorderBrush=brushBordo;

				brushBordo=null;
			}
		}


		private void VisualizzaAlertValidazione()
		{
			// Turns the border red and clears the flag that IsValidazioneOK exposes.
			BordoControllo.BorderBrush=Brushes.Red;
			_ValidazioneOK=false;
		}
		#endregion


		/// <summary>
		/// 
		/// Imposta il numero corretto di valori dopo la virgola 
		/// </summary>

		private void ImpostaValoriDopoVirgola(double valore)
		{
			// ToString uses the current culture and may switch to exponent notation: 0.00001
			// becomes "1E-05", which contains neither separator.
			string text=valore.ToString();
			string dopovirgola="";
			if (text.Contains('.'))
			{
				dopovirgola=text.Split('.')[1];
			}

			// Checked after '.', so if both characters appear, the part after ',' is the one kept.
			if (text.Contains(','))
			{
				dopovirgola=text.Split(',')[1];
			}

			if (dopovirgola.Length==0)
			{
					 _posizioniDecImpostate=_posizioniDecImpostate;
			}
		}

		#region "****************************************Gestione eventi sul controllo - EVENTI************************************************************"






		private void VINumericInputControl_ValueChanged(object sender, VIBlend.WPF.Controls.ValueChangedEditorEventArgs args)
		{

		}

		private void VINumericInputControl_TextChanged(object sender, TextChangedEventArgs e)
		{
		}


		/// <summary>
		/// Path used when the approve button is shown: the value is announced only on this press.
		/// </summary>
		private void btnApprova_MouseDown(object sender, MouseButtonEventArgs e)
		{ NewNumberValueEventChange(this.ValoreEspressoComeDefault); }


		/// <summary>
		/// Notifica il nuovo valore, espresso nell'unità di misura di riferimento, agli iscritti all'evento updateNumberValue.
		/// </summary>
		/// <param name="newnumber"></param>
		protected virtual void NewNumberValueEventChange(decimal newnumber)
		{
            // With no subscribers nothing is raised.
            if (this.updateNumberValue != null)
            {
                // The args are built from ValoreEspressoComeDefault, whose getter recomputes the
                // reference value from the editor and the combo at this moment.
                NumberValueChangeEventArgs e = new NumberValueChangeEventArgs(this.ValoreEspressoComeDefault);
                this.updateNumberValue(this, e);
                e = null;
            }

		}
		/// <summary>
		/// Evento in seguito a mouse click left sulla combo box 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboUnitMisura_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{}
		/// <summary>
		/// Cambio di selezione sulla combo by Mouse che viene rilasciata e viene cambiato il parametro che determina il valore numerico e quindi la conversione , se la combo è piena e quindi sono stati
		/// caricati i tipi di unità di misura attivi per quella unità di misura vuol dire che sto agendo da utente e quindi vuole cambiare unità di misura con relativo calcolo delle nuove posizioni.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboUnitMisura_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

            // Skipped while the Grandezza setter rebuilds the combo, so clearing and reselecting
            // items neither converts the number nor stores a symbol.
            if (!_DesignMode)
            {
                // Rewriting the editor in ConvertiValoreTo raises the editor's ValueChanged. This
                // flag tells that handler not to recompute the cached reference value from the
                // rewritten number.
                _numberChangeByComboBox = true;

                //Acquisisce il nuovo valore passato da utente
                string selezionato = ((ComboBox)e.OriginalSource).SelectedValue.ToString();
                SetValue(stringaUnitMisura, selezionato);

                string valoreprecedente = "";
                // RemovedItems is empty on the first selection, when nothing was selected before.
                // In that case no conversion is made and the shown number keeps its value.
                if (e.RemovedItems.Count > 0)
                {
                    valoreprecedente = e.RemovedItems[0].ToString();
                }


                if (!valoreprecedente.Equals(""))
                {
                    int indexfrom = GetIndexForUM(valoreprecedente);
                    int indexto = GetIndexForUM(selezionato);
                    // Converts the cached reference value into the new unit and writes it to the
                    // editor. The conversion always starts from the reference unit, whatever
                    // indexfrom holds.
                    ConvertiValoreTo(indexfrom, indexto);
                }
                // Cleared afterwards, so later typing updates the reference value again.
                _numberChangeByComboBox = false;
            }



		}
		/// <summary>
		/// Intercetta il cambiamento proprietà e acquisisce il valore a cui è cambiato quindi nuova unità di misura. Molto importante per fare una eventuale action in seguito per gestire e convertire la nuova unità di misura.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void VINumericInputControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
		}

		private void txtNumberInputControl_TextInput(object sender, TextCompositionEventArgs e)
		{
		}

		private void txtNumberInputControl_TextChanged(object sender, TextChangedEventArgs e)
		{
			

		}



		#endregion


        /// <summary>
        /// Runs for every new editor value, whether typed by the user or written by code, including
        /// the rewrite done by a unit switch.
        /// </summary>
        private void txtExtendedNumberInputControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
			// Evento scatenato da DecimalUpDown per gestire il nuovo numero immesso
			if (!_numberChangeByComboBox)
			{
				// Typed or programmatic changes refresh the reference value with the currently
				// selected unit, or with index 0 while the combo is empty.
				if (comboUnitMisura.Items.Count > 0)
				{ ConvertiValoreAttuale(GetIndexForUM(comboUnitMisura.SelectedValue.ToString())); }
				else { ConvertiValoreAttuale(0); }
			}

			// Without an approve button, subscribers hear of every change, including those caused
			// by a unit switch. Whichever branch below runs, the args hold
			// ValoreEspressoComeDefault.
			if (!(bool)GetValue(ShowButtonApprove))
			{
				if (e.NewValue != null)
				{ NewNumberValueEventChange((decimal)e.NewValue); }
				else
				{ NewNumberValueEventChange(Convert.ToDecimal(txtExtendedNumberInputControl.Value)); }
			}

            // Validation runs last, after the reference value has been refreshed, or kept as it
            // was after a unit switch.
            if ((Policy)GetValue(policyInUse) != Policy.Nessuna)
            { ControllaValidazione(); }

		}

		private void txtExtendedNumberInputControl_TextInput(object sender, TextCompositionEventArgs e)
		{
			

		}



	}


}
