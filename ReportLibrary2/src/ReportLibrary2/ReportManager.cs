/*
 * Turns a model into a report document built from Word templates. The constructor collects the
 * executed analyses and fills one dictionary of placeholder values: general data for every model,
 * plus bridge data for the bridge wizards. SaveAs and SaveAsOutput map each selected table to a
 * template file name, build a ReportHiStrA for each template that exists, using the shared
 * dictionary, and parse it. The parsed reports are either merged into one Word or PDF file or, in
 * SaveAsOutput, saved one file per analysis step, and the result is then opened. Progress goes to
 * listeners through the Progress and ProgressMax events, and errors are shown in a message box
 * instead of being thrown.
 */
using DBModelManager;
using Objects.Analyses;
using Objects.Material;
using Objects.ModelProperty;
using Objects.SeismicVulnerabilityAssessment;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using ModelLibrary.Wizard.Bridge;
using ModelLibrary.Wizard;
using ModelLibrary;
using ReportBase;
using ReportLibrary2;
using EventLoggerAndDebug;
using IDEcontrols.ToolBarControl;

namespace ReportLibrary2
{
	public class ReportManager
	{
		private Model _model;
		/// <summary>
		/// Placeholder values, built once by the constructor and passed to every report;
		/// SaveAsOutput changes the ANSTEPNAME entry in place for each analysis step.
		/// </summary>
		public Dictionary<string, object> _dict;
		private bool _GeoAddOn;
		private VersionCodeEnum version;
		// Only held, never read: kept as object so that the manager loads where WPF cannot (Mono).
		private object ResponseControl;
		/// <summary>
		/// Executed analyses keyed by analysis key; SetFileName and GetAnalysisHeader look names up
		/// here, and the SortedList indexer throws KeyNotFoundException for a key that is not
		/// present.
		/// </summary>
		private SortedList<int, Analysis> _analysesExecuted;
		private WizardBridge wizard;
		private BridgeDefinition _definition;
		/// <summary>
		/// Holds the report created last; SaveAsOutput saves from this field when it writes one
		/// file per step.
		/// </summary>
		private ReportHiStrA report;

		public ReportManager(Model model, bool GeoAddOn, ResponseControl _responseControl)
		{
			_model = model;
			_GeoAddOn = GeoAddOn;
			// Read once here; it decides whether PDF output goes through a temporary file and a
			// watermark.
			version = Ordering.Version;
			ResponseControl = _responseControl;
			_analysesExecuted = _model.Collections.GetNonLinearAnalysesExecuted();
			// Only the first executed modal analysis is added, and Add throws ArgumentException if
			// its key is already in the list of non-linear analyses.
			if (_model.Collections.GetModalAnalysesExecuted().Count > 0)
			{
				Analysis modalAnalysis = _model.Collections.GetModalAnalysesExecuted().First().Value;
				_analysesExecuted.Add(modalAnalysis.Key, modalAnalysis);
			}
			// Only a bridge model has bridge wizard data; for the others both stay null.
			wizard = Model.wizardBridge;
			_definition = wizard?.GetBridgeDefinition();
			// Built last because GetDictionaryAV and GetDictionaryRFI read _definition and wizard,
			// so both must already be set.
			_dict = GetDictionary();
		}

		public void PrepareReportMaker(ref Dictionary<string, object> dict)
		{
		}

		private Dictionary<string, object> GetDictionary()
		{
			Dictionary<string, object> dictionary;
			// The three bridge wizards all get the "Bridges" label and the extra bridge entries;
			// every other wizard gets only the general entries under "Arches & Voltes".
			switch (_model.Wizard)
			{
				case WizardEnum.RailBridge2:
				case WizardEnum.RoadBridge:
					dictionary = GetDictionaryAV("Bridges");
					GetDictionaryRFI(ref dictionary);
					break;
				case WizardEnum.RailBridge:
					dictionary = GetDictionaryAV("Bridges");
					GetDictionaryRFI(ref dictionary);
					break;
				default:
					dictionary = GetDictionaryAV("Arches & Voltes");
					break;
			}
			return dictionary;
		}

		/// <summary>
		/// Writes a boolean in the report's language, used for the ExistingBuilding entry.
		/// </summary>
		private string ToString(bool val)
		{
			if (!val)
			{
				return "no";
			}
			return "si";
		}

		private Dictionary<string, object> GetDictionaryAV(string Wizard)
		{
			// Each key is added once; Dictionary.Add throws ArgumentException on a duplicate key,
			// so a new entry needs a name not used here or in GetDictionaryRFI.
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "Wizard", Wizard },
				{ "BuildingInfoAddress", _model.Collections.ModelProperty.BuildingInfo.Address },
				{ "BuildingInfoCAP", _model.Collections.ModelProperty.BuildingInfo.CAP },
				{ "BuildingInfoCity", _model.Collections.ModelProperty.BuildingInfo.City },
				{ "BuildingInfoCountry", _model.Collections.ModelProperty.BuildingInfo.Country },
				{ "BuildingInfoExistingBuilding", ToString(_model.Collections.ModelProperty.BuildingInfo.ExistingBuilding) }
			};
			dictionary.Add("BuildingInfoLatitude", _model.Collections.ModelProperty.BuildingInfo.Latitude.ToString());
			dictionary.Add("BuildingInfoLongitude", _model.Collections.ModelProperty.BuildingInfo.Longitude.ToString());
			dictionary.Add("BuildingInfoName", _model.Collections.ModelProperty.BuildingInfo.Name);
			dictionary.Add("BuildingInfoNotes", _model.Collections.ModelProperty.BuildingInfo.Notes);
			dictionary.Add("BuildingInfoOwner", _model.Collections.ModelProperty.BuildingInfo.Owner);
			dictionary.Add("BuildingInfoProvince", _model.Collections.ModelProperty.BuildingInfo.Province);
			dictionary.Add("BuildingInfoQ", _model.Collections.ModelProperty.BuildingInfo.q.ToString());
			dictionary.Add("BuildingInfoRegion", _model.Collections.ModelProperty.BuildingInfo.Region);
			dictionary.Add("BuildingInfoRegulation", _model.Collections.ModelProperty.BuildingInfo.RegulationToString);
			dictionary.Add("BuildingInfoStructureTypology", _model.Collections.ModelProperty.BuildingInfo.StructureTypologyToString);
			dictionary.Add("BuildingInfoKnowledgeLevel", _model.Collections.ModelProperty.BuildingInfo.LC.ToString());
			// Last() throws InvalidOperationException when the model has no spectral responses, so
			// at least one must exist before a report can be built.
			SpectralResponse spectralResponse = _model.Collections.SpectralResponses.Values.Last();
			dictionary.Add("BuildingInfoAg", spectralResponse.AgToString());
			dictionary.Add("BuildingInfoTr", spectralResponse.TrToString());
			dictionary.Add("BuildingInfoPvr", spectralResponse.PvrToString());
			dictionary.Add("TipoCostruzione", _model.Collections.ModelProperty.VitaUtile.TipoDiCostruzioneToString);
			dictionary.Add("ClasseUso", _model.Collections.ModelProperty.VitaUtile.ClasseDiUso.ToString());
			dictionary.Add("VitaNominale", _model.Collections.ModelProperty.VitaUtile.VitaNominale.ToString());
			dictionary.Add("CoeffUso", _model.Collections.ModelProperty.VitaUtile.CoefficienteUso.ToString());
			dictionary.Add("PeriodoRif", _model.Collections.ModelProperty.VitaUtile.PeriodoDiRiferimento.ToString());
			dictionary.Add("CatSuolo", _model.Collections.ModelProperty.Soil.CatSuolo.ToString());
			dictionary.Add("CondTopo", _model.Collections.ModelProperty.Soil.CatTopo.ToString());
			dictionary.Add("Hpendio", _model.Collections.ModelProperty.Soil.SlopeHeight.ToString());
			dictionary.Add("Hedificio", _model.Collections.ModelProperty.Soil.SlopeLevel.ToString());
			dictionary.Add("St", _model.Collections.ModelProperty.Soil.St.ToString());
			dictionary.Add("BuildingInfoEtaDamping", _model.Collections.ModelProperty.BuildingInfo.EtaDamping.ToString());
			dictionary.Add("BuildingInfoDamping", _model.Collections.ModelProperty.BuildingInfo.Damping.ToString());
			dictionary.Add("SoftwareVersion", Software.ReadInstalledVersion());
			dictionary.Add("LicenseUser", Ordering.UserName);
			dictionary.Add("LicenseID", Ordering.IdUser.ToString());
			// Author and Society are turned from null into an empty string; the other text fields
			// are stored as they are, null included.
			dictionary.Add("Author", _model.Collections.ModelProperty.GeneralInfo.Author != null ? _model.Collections.ModelProperty.GeneralInfo.Author : "");
			dictionary.Add("Society", _model.Collections.ModelProperty.GeneralInfo.Society != null ? _model.Collections.ModelProperty.GeneralInfo.Society : "");
			// The rail wording is used only when a bridge definition exists and IsRailBridge
			// returns true; a null definition (non-bridge models) gives the road wording and an
			// empty VelocityCheckDescr.
			dictionary.Add("BridgeType", _definition?.IsRailBridge() == true ? "ferroviario" : "stradale");
			dictionary.Add("VelocityCheckDescr", _definition?.IsRailBridge() == true ? " e analisi statiche non‑lineari di tipo push-down per la verifica di velocizzazione della linea" : "");
			dictionary.Add("TraficType", _definition?.IsRailBridge() == true ? "ferroviario" : "stradale");
			return dictionary;
		}

		/// <summary>
		/// Needs wizard and _definition to be non-null, so it is called only for bridge wizards. It
		/// adds to the same dictionary object it is given, and GetDictionary does not use its
		/// return value.
		/// </summary>
		private Dictionary<string, object> GetDictionaryRFI(ref Dictionary<string, object> dict)
		{
			// Last() throws if DataList is empty; the "as" cast yields null when the last entry is
			// not a BackFill, and then the elevations are tried instead.
			BackFill backFill = Model.wizardBridge.DataList.Last() as BackFill;
			Elevations elevations = wizard.GetBridgeElevations();
			MasonryMaterial fillMaterial = null;
			MasonryMaterial ballastMaterial = null;
			// Backfill material keys take precedence over elevation layers. A template that is not
			// a MasonryMaterial makes the cast throw InvalidCastException.
			if (backFill != null)
			{
				fillMaterial = (MasonryMaterial)_model.Collections.Templates[backFill.MaterialLayer2Key];
				ballastMaterial = (MasonryMaterial)_model.Collections.Templates[backFill.MaterialLayer3Key];
			}
			else if (elevations != null)
			{
				fillMaterial = (MasonryMaterial)_model.Collections.Templates[elevations.Layer2.MaterialKey];
				ballastMaterial = (MasonryMaterial)_model.Collections.Templates[elevations.Layer3.MaterialKey];
			}
			dict.Add("BridgeLength", wizard.getLenghtBridge());
			dict.Add("BridgeNumSpans", wizard.CountSpan());
			dict.Add("Tag1.1.1", _definition.LineaName);
			dict.Add("Tag1.1.2", _definition.Chilometrica);
			dict.Add("Tag1.1.3", _definition.SedeTechnica);
			dict.Add("Tag1.1.4", _definition.Rilievo.ToString());
			dict.Add("Tag1.1.5", _definition.OperatoreName);
			dict.Add("Tag1.1.6", _definition.DataCalcolo);
			// A Tipologia of 0 selects the masonry or stone bridge text; any other value selects
			// the hybrid bridge text.
			if (_definition.Tipologia == 0)
			{
				dict.Add("Tag1.2.1", "Ponte in muratura o in pietra");
			}
			else
			{
				dict.Add("Tag1.2.1", "Ponte ibrido con pile, spalle e timpani in muratura o in pietra e volte in calcestruzzo non armato o debolmente armato");
			}
			// When neither a backfill nor elevations exist, gammariemp and gammamass are left out
			// of the dictionary.
			if (backFill != null || elevations != null)
			{
				// The unit weight w is converted from base units into the kN_m_s_deg unit set as a
				// force per volume.
				dict.Add("gammariemp", UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_m_s_deg).ConvertFromBase(fillMaterial.w, DimensionalFigureEnum.ForcePerVolume).ToString());
				dict.Add("gammamass", UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_m_s_deg).ConvertFromBase(ballastMaterial.w, DimensionalFigureEnum.ForcePerVolume).ToString());
			}
			// The vehicle load category is looked up by the VehicleLoad index; a null VehicleLoads
			// list gives "Not Defined!".
			dict.Add("catconv", _definition.VehicleLoads != null ? _definition.VehicleLoads[_definition.VehicleLoad].ToString() : "Not Defined!");
			dict.Add("velocity", UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_km_h_dec).ConvertFromBase(_definition.Velocity, DimensionalFigureEnum.Velocity).ToString());
			// The ballast thickness comes from the bridge definition when a backfill exists or no
			// elevations are defined, otherwise from the highest layer 3 level of the elevations.
			dict.Add("thmass", backFill != null || elevations == null
				? UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_cm_s_deg).ConvertFromBase(_definition.ThicknessBallast, DimensionalFigureEnum.Len).ToString()
				: UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_cm_s_deg).ConvertFromBase(elevations.getMaxH3(), DimensionalFigureEnum.Len).ToString());
			return dict;
		}

		public event ProgressEventHandler Progress;

		/// <summary>
		/// Sends one progress value with its text to every Progress subscriber, with Sender set to
		/// this manager; nothing happens when there are none.
		/// </summary>
		public virtual void OnProgress(int val, string text)
		{
			if (Progress != null)
			{
				ProgressEventArgs args = new ProgressEventArgs { Sender = this, Value = val, Text = text };
				Progress(this, args);
			}
		}

		public event ProgressEventHandler ProgressMax;

		/// <summary>
		/// Sends the progress maximum in Value; the Text property stays null.
		/// </summary>
		public virtual void OnProgressMax(int val)
		{
			if (ProgressMax != null)
			{
				ProgressEventArgs args = new ProgressEventArgs { Sender = this, Value = val };
				ProgressMax(this, args);
			}
		}

		/// <summary>
		/// At start it sends ct as the value with "0%" and then total as the maximum. Otherwise it
		/// sends ct with the percentage (int)(ct / total * 100). Example: ct 1, total 1, s "Open
		/// file..." gives "100% - Open file...".
		/// </summary>
		public void OnProgressBar(bool start, int ct, int total, string s = "")
		{
			// An empty suffix stays empty; any other text gets the " - " separator in front of it.
			s = s == "" ? s : " - " + s;
			if (start)
			{
				OnProgress(ct, "0%" + s);
				OnProgressMax(total);
				return;
			}
			OnProgress(ct, ((int)((float)ct / total * 100f)).ToString() + "%" + s);
		}

		/// <summary>
		/// The three bridge wizards use the bridge template names; every other wizard uses the
		/// arches and vaults names.
		/// </summary>
		private string GetFileName(ReportTableEnum t)
		{
			switch (_model.Wizard)
			{
				case WizardEnum.RailBridge2:
					return GetFileNameBR(t);
				case WizardEnum.RailBridge:
					return GetFileNameBR(t);
				case WizardEnum.RoadBridge:
					return GetFileNameBR(t);
				default:
					return GetFileNameAV(t);
			}
		}

		/// <summary>
		/// Chapters 11 to 13 share their file names with the other template set. None,
		/// GeneralReport and any value without a case give an empty name, and the callers skip that
		/// table.
		/// </summary>
		private string GetFileNameBR(ReportTableEnum t)
		{
			string fileName = "";
			switch (t)
			{
				case ReportTableEnum.Index:
					fileName = "summaryBR.docx";
					break;
				case ReportTableEnum.Ch1:
					fileName = "01_BR.docx";
					break;
				case ReportTableEnum.Ch2:
					fileName = "02_BR.docx";
					break;
				case ReportTableEnum.Ch3:
					fileName = "03_BR.docx";
					break;
				case ReportTableEnum.Ch4:
					fileName = "04_BR.docx";
					break;
				case ReportTableEnum.Ch5:
					fileName = "05_BR.docx";
					break;
				case ReportTableEnum.Ch6:
					fileName = "06_BR.docx";
					break;
				case ReportTableEnum.Ch7:
					fileName = "07_BR.docx";
					break;
				case ReportTableEnum.Ch8:
					fileName = "08_BR.docx";
					break;
				case ReportTableEnum.Ch9:
					fileName = "09_BR.docx";
					break;
				case ReportTableEnum.Ch10:
					fileName = "10_BR.docx";
					break;
				case ReportTableEnum.Ch11:
					fileName = "11.docx";
					break;
				case ReportTableEnum.Ch12:
					fileName = "12.docx";
					break;
				case ReportTableEnum.Ch13:
					fileName = "13.docx";
					break;
				case ReportTableEnum.Input:
					fileName = "input_BR.docx";
					break;
				case ReportTableEnum.Output:
					fileName = "output_BR.docx";
					break;
				case ReportTableEnum.None:
					break;
				case ReportTableEnum.GeneralReport:
					break;
			}
			return fileName;
		}

		/// <summary>
		/// Each Geo variant maps to the same template as its plain chapter; summary tables and
		/// unlisted values give an empty name, which the callers skip.
		/// </summary>
		private string GetFileNameAV(ReportTableEnum t)
		{
			string fileName = "";
			switch (t)
			{
				case ReportTableEnum.Index:
				case ReportTableEnum.IndexGeo:
					fileName = "summary.docx";
					break;
				case ReportTableEnum.Ch1:
				case ReportTableEnum.Ch1Geo:
					fileName = "01.docx";
					break;
				case ReportTableEnum.Ch2:
				case ReportTableEnum.Ch2Geo:
					fileName = "02.docx";
					break;
				case ReportTableEnum.Ch3:
				case ReportTableEnum.Ch3Geo:
					fileName = "03.docx";
					break;
				case ReportTableEnum.Ch4:
				case ReportTableEnum.Ch4Geo:
					fileName = "04.docx";
					break;
				case ReportTableEnum.Ch5:
				case ReportTableEnum.Ch5Geo:
					fileName = "05.docx";
					break;
				case ReportTableEnum.Ch6:
				case ReportTableEnum.Ch6Geo:
					fileName = "06.docx";
					break;
				case ReportTableEnum.Ch7:
				case ReportTableEnum.Ch7Geo:
					fileName = "07.docx";
					break;
				case ReportTableEnum.Ch8:
				case ReportTableEnum.Ch8Geo:
					fileName = "08.docx";
					break;
				case ReportTableEnum.Ch9:
				case ReportTableEnum.Ch9Geo:
					fileName = "09.docx";
					break;
				case ReportTableEnum.Ch10:
				case ReportTableEnum.Ch10Geo:
					fileName = "10.docx";
					break;
				case ReportTableEnum.Ch11:
				case ReportTableEnum.Ch11Geo:
					fileName = "11.docx";
					break;
				case ReportTableEnum.Ch12:
					fileName = "12.docx";
					break;
				case ReportTableEnum.Ch13:
					fileName = "13.docx";
					break;
				case ReportTableEnum.Input:
					fileName = "input.docx";
					break;
				case ReportTableEnum.Output:
					fileName = "output.docx";
					break;
				case ReportTableEnum.OutOfPlaneChecks:
					fileName = "outofplanechecks.docx";
					break;
				case ReportTableEnum.TabGeo:
					fileName = "tabInOutGeo.docx";
					break;
				case ReportTableEnum.Envelop:
					fileName = "envelop.docx";
					break;
				case ReportTableEnum.CapcityDominium:
					fileName = "capacity.docx";
					break;
				case ReportTableEnum.None:
				case ReportTableEnum.GeneralReport:
				case ReportTableEnum.SLDChecks:
				case ReportTableEnum.SLVChecks:
				case ReportTableEnum.GeneralReportGeo:
				default:
					break;
			}
			return fileName;
		}

		/// <summary>
		/// Deletes any existing output first and resolves templates under the application startup
		/// folder joined with _pathSessionDir. Each envelope list gets a full pass over the
		/// selected tables, so 3 envelopes and 4 tables append up to 12 reports. With EnvelopeLists
		/// null there is one pass with no envelope; with an empty list there are no passes and an
		/// empty document is saved.
		/// </summary>
		public void SaveAs(Model model, List<ReportTableEnum> tabsSelected, string FileName, int FilterIndex, string _pathSessionDir, List<List<object[]>> EnvelopeLists = null)
		{
			try
			{
				if (File.Exists(FileName))
				{
					File.Delete(FileName);
				}
				string templatePath;
				string sessionDir = System.Windows.Forms.Application.StartupPath;
				sessionDir = Path.Combine(sessionDir, _pathSessionDir);
				OnProgressBar(true, 0, 1, "");
				int lastEnvelopeIndex = 0;
				List<object[]> envelope = null;
				if (EnvelopeLists != null)
				{
					lastEnvelopeIndex = EnvelopeLists.Count - 1;
				}
				using (ReportMerger merger = new ReportMerger())
				{
					for (int envelopeIndex = 0; envelopeIndex <= lastEnvelopeIndex; envelopeIndex++)
					{
						if (EnvelopeLists != null)
						{
							envelope = EnvelopeLists[envelopeIndex];
						}
						// Only _model is reset here; _dict is not rebuilt and still holds the
						// values read in the constructor.
						_model = model;
						foreach (ReportTableEnum table in tabsSelected)
						{
							templatePath = GetFileName(table);
							// Tables without a template name are skipped, and so are names whose
							// file does not exist, without any message.
							if (templatePath.Length == 0)
							{
								continue;
							}
							templatePath = Path.Combine(sessionDir, templatePath);
							if (File.Exists(templatePath))
							{
								try
								{
									int envelopeNumber = -1;
									if (envelope != null)
									{
										// The envelope number is the text after the first
										// underscore in the first cell of the envelope's last row,
										// e.g. "Env_3" gives 3; a cell in another format throws,
										// and the catch below skips this report.
										envelopeNumber = Convert.ToInt32(((string)envelope.Last()[0]).Split('_')[1]);
									}
									// The first-report flag is true for every table in the first
									// envelope pass and false in all later passes.
									report = new ReportHiStrA(model, templatePath, _dict, tabsSelected, this, envelopeIndex == 0, envelope, envelopeNumber, false, null);
									// FilterIndex 2 selects Word and 3 selects PDF; any other
									// value keeps the report's own default output type.
									if (FilterIndex == 2)
									{
										report._OutputType = ReportBase.ReportBase.OutputType.Word;
									}
									if (FilterIndex == 3)
									{
										report._OutputType = ReportBase.ReportBase.OutputType.Pdf;
									}
									report.Parse();
									merger.AppendReport(report);
								}
								catch (Exception ex)
								{
									// A failing template shows a warning and the loop goes on with
									// the next table, so the saved document just lacks that part.
									MessageBoxWindow.Show("Warning: " + ex.Message, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, 0d, 0d);
								}
							}
						}
					}
					OnProgressBar(true, 0, 1, "Save in progress...");
					// FilterIndex up to 2 writes Word. FilterIndex 3 writes an intermediate .docx
					// and a PDF, which goes to a _tmp.pdf for the Academy version so that
					// SetWatermark can write the final file.
					if (FilterIndex <= 2)
					{
						merger.SaveWord(FileName);
					}
					if (FilterIndex == 3)
					{
						merger.SaveDocPdf(FileName + ".docx", version == VersionCodeEnum.Academy ? FileName + "_tmp.pdf" : FileName);
						SetWatermark(FileName);
						// Opening the file with DeleteOnClose and closing it at once removes the
						// intermediate .docx.
						File.Create(FileName + ".docx", 1, FileOptions.DeleteOnClose).Close();
					}
					OnProgressBar(false, 1, 1, "Open file...");
				}
				// Runs after the merger has been disposed and opens the saved file with its
				// associated program.
				Process.Start(FileName);
			}
			catch (Exception ex)
			{
				// Any failure, including deleting the old file or saving, ends the export with a
				// warning; nothing is rethrown to the caller.
				MessageBoxWindow.Show("Warning: " + ex.Message, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, 0d, 0d);
			}
		}

		/// <summary>
		/// Each analyses entry must be an object array of AnalysisState, SeismicVulnerabilityItem
		/// and an int step in that order; a different layout makes the casts throw, which the outer
		/// catch turns into a warning that ends the whole export.
		/// </summary>
		public void SaveAsOutput(Model model, List<ReportTableEnum> tabsSelected, List<object[]> analyses, string FileName, int FilterIndex, string _pathSessionDir, bool OneFileForAnStep = false, FolderBrowserDialog FBD = null)
		{
			try
			{
				if (File.Exists(FileName))
				{
					File.Delete(FileName);
				}
				bool isFirst = true;
				string templatePath;
				string sessionDir = System.Windows.Forms.Application.StartupPath;
				sessionDir = Path.Combine(sessionDir, _pathSessionDir);
				using (ReportMerger merger = new ReportMerger())
				{
					foreach (object[] analysisData in analyses)
					{
						AnalysisState analysisState = (AnalysisState)analysisData[0];
						SeismicVulnerabilityItem vulnerabilityItem = (SeismicVulnerabilityItem)analysisData[1];
						int step = (int)analysisData[2];
						// Displacements are enough unless QuadShear or TrussResponce is among the
						// selected tables, which need all response types.
						ResponseTypeEnum responseType = ResponseTypeEnum.Displacements;
						foreach (ReportTableEnum table in tabsSelected)
						{
							if (table == ReportTableEnum.QuadShear || table == ReportTableEnum.TrussResponce)
							{
								responseType = ResponseTypeEnum.All;
							}
						}
						// Requests the object status for this analysis, combination and step
						// before that step's templates are parsed.
						dbOutputManager.GetObjectStatusRequest(analysisState.Key, analysisState.Combination, step, responseType, false, false);
						if (OneFileForAnStep)
						{
							// In per-step mode each analysis entry gets its own path in the chosen
							// folder, replacing FileName.
							FileName = SetFileName(analysisState, vulnerabilityItem, FBD, FilterIndex);
						}
						// ANSTEPNAME is removed and added again because Add throws on an existing
						// key; with a null analysis state the previous header is kept.
						if (analysisState != null && !_dict.ContainsKey("ANSTEPNAME"))
						{
							_dict.Add("ANSTEPNAME", GetAnalysisHeader(analysisState, vulnerabilityItem));
						}
						else if (analysisState != null)
						{
							_dict.Remove("ANSTEPNAME");
							_dict.Add("ANSTEPNAME", GetAnalysisHeader(analysisState, vulnerabilityItem));
						}
						foreach (ReportTableEnum table in tabsSelected)
						{
							templatePath = GetFileName(table);
							if (templatePath.Length == 0)
							{
								continue;
							}
							templatePath = Path.Combine(sessionDir, templatePath);
							if (File.Exists(templatePath))
							{
								// Unlike SaveAs, a failing template is skipped here without any
								// message.
								try
								{
									// isFirst stays true until the first report is merged, so in
									// per-step mode every report is created as the first one.
									report = new ReportHiStrA(model, templatePath, _dict, tabsSelected, this, isFirst, null, -1, false, analysisData);
									if (FilterIndex == 2)
									{
										report._OutputType = ReportBase.ReportBase.OutputType.Word;
									}
									if (FilterIndex == 3)
									{
										report._OutputType = ReportBase.ReportBase.OutputType.Pdf;
									}
									report.Parse();
									// In per-step mode nothing is merged; the report field then
									// holds the report created last, and that is what gets saved
									// below.
									if (!OneFileForAnStep)
									{
										merger.AppendReport(report);
										isFirst = false;
									}
								}
								catch (Exception)
								{
								}
							}
						}
						if (OneFileForAnStep)
						{
							OnProgressBar(true, 0, 1, "Save in progress...");
							if (FilterIndex <= 2)
							{
								report.SaveWord(FileName);
							}
							else if (FilterIndex == 3)
							{
								// The Academy version writes to a temporary PDF that SetWatermark
								// turns into the final file, as in SaveAs.
								report.SavePdf(version == VersionCodeEnum.Academy ? FileName + "_tmp.pdf" : FileName);
								SetWatermark(FileName);
								File.Create(FileName + ".docx", 1, FileOptions.DeleteOnClose).Close();
							}
							OnProgressBar(false, 1, 1, "File saved.");
						}
					}
					if (!OneFileForAnStep)
					{
						OnProgressBar(true, 0, 1, "Save in progress...");
						if (FilterIndex <= 2)
						{
							merger.SaveWord(FileName);
						}
						else if (FilterIndex == 3)
						{
							merger.SaveDocPdf(FileName + ".docx", version == VersionCodeEnum.Academy ? FileName + "_tmp.pdf" : FileName);
							SetWatermark(FileName);
							File.Create(FileName + ".docx", 1, FileOptions.DeleteOnClose).Close();
						}
						OnProgressBar(false, 1, 1, "Open file...");
					}
				}
				// Merged output opens the saved file; per-step output opens the chosen folder
				// instead.
				if (!OneFileForAnStep)
				{
					Process.Start(FileName);
				}
				else
				{
					Process.Start(FBD.SelectedPath);
				}
			}
			catch (Exception ex)
			{
				MessageBoxWindow.Show("Warning: " + ex.Message, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, 0d, 0d);
			}
		}

		/// <summary>
		/// Builds a path without an extension, such as folder\Push_step_5_Top, and adds "_I" until
		/// no file with the output extension exists: if Push_step_5_Top.pdf exists, the result is
		/// Push_step_5_Top_I. Note that the suffix is added when Name is not empty, but it uses
		/// NameSmall.
		/// </summary>
		private string SetFileName(AnalysisState ans, SeismicVulnerabilityItem svi, FolderBrowserDialog fbd, int filterIndex)
		{
			string fileName;
			if (ans != null)
			{
				fileName = fbd.SelectedPath + "\\" + _analysesExecuted[ans.AnalysisKey].Name + "_step_" + svi.Step.ToString() + (svi.Name != "" ? "_" + svi.NameSmall : "");
			}
			else
			{
				fileName = fbd.SelectedPath + "\\FileNameNotFound";
			}
			while (File.Exists(fileName + (filterIndex == 3 ? ".pdf" : ".docx")))
			{
				fileName += "_I";
			}
			return fileName;
		}

		/// <summary>
		/// Example result: Results of Analysis: "Push" at step: 5 of 20, where 20 is the step count
		/// of the analysis state for that combination. It is empty when no analysis state is given.
		/// </summary>
		private string GetAnalysisHeader(AnalysisState ans, SeismicVulnerabilityItem svi)
		{
			string header = "";
			if (ans != null)
			{
				Analysis analysis = _analysesExecuted[ans.AnalysisKey];
				header = "Results of Analysis: \"" + analysis.Name + "\" at step: " + svi.Step.ToString() + " of " + analysis.States[ans.Combination].Step.ToString() + (svi.Name != "" ? "; corresponding to: " + svi.NameSmall : "");
			}
			return header;
		}

		/// <summary>
		/// Only the Academy version gets a watermark: the temporary PDF is stamped into the final
		/// file (with ".pdf" added if the name does not end in "pdf") and then removed. For other
		/// versions the PDF was already written straight to FileName.
		/// </summary>
		private void SetWatermark(string FileName)
		{
			WaterMarkManager waterMarkManager = new WaterMarkManager();
			if (version == VersionCodeEnum.Academy)
			{
				waterMarkManager.Run("Versione Academy. Vietato l'uso professionale.", FileName + "_tmp.pdf", FileName.EndsWith("pdf") ? FileName : FileName + ".pdf");
				File.Create(FileName + "_tmp.pdf", 1, FileOptions.DeleteOnClose).Close();
			}
		}

		/// <summary>
		/// Progress payload; Value is a double although the callers above always pass an int.
		/// </summary>
		public class ProgressEventArgs : EventArgs
		{
			public object Sender { get; set; }

			public double Value { get; set; }

			public string Text { get; set; }
		}

		public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
	}
}
