/*
 * Builds the report tables for the seismic vulnerability assessment and for the bridge wizard
 * data, each method returning one finished Table. Every method follows the same sequence:
 * CreateTab sets the column count, caption and styles, AddMainColumn writes the header captions,
 * an array of dimensional figures plus unit sets goes to AddUnitsColumn for the units row, SetRow
 * appends data rows, and a legend is filled only when showReportLegend is set. Values come from
 * the shared _model collections, from _definition and from the wizard abutment getters. Several
 * methods also report progress through reportManager, opening the bar with a true call and
 * advancing it with false calls.
 */
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects.ModelProperty;
using ReportBase;
using System.Collections.Generic;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using System.Linq;

namespace ReportLibrary2
{
    internal partial class ReportHiStrA : ReportBase.ReportBase
    {
        /// <summary>
        /// Produces one row per seismic vulnerability entry with the analysis, control point, shape
        /// source, mode and the equivalent-system values Γ, m*, k* and T*. Rows follow the
        /// enumeration order of the SeismicVulnerability collection's Values.
        /// </summary>
        private Table TableAssessmentGeneralData()
        {
            // columnCount feeds both CreateTab and SetUnitSetColumn, so it has to match the eight
            // header captions below.
            int columnCount = 8;
            Table tab = CreateTab(columnCount, "Dati generali Stime di vulnerabilità", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                "Analisi",
                "Control Point",
                "Φ-Shape",
                "Mode",
                "Γ",
                "m*",
                "k*",
                "T*"]);

            // One entry per header column, in the same order: null for the text and index columns,
            // a DimensionalFigureEnum value for the three physical quantities.
            object[] figures = new object[] {
                null,
                null,
                null,
                null,
                null,
                DimensionalFigureEnum.Mass,
                DimensionalFigureEnum.Pure,
                DimensionalFigureEnum.Time
            };

            // The unit sets for the columns come from SetUnitSetColumn called with UnitsKNm and
            // columnCount, rather than from a hand-written array as in the bridge tables further
            // down.
            AddUnitsColumn(ref tab, figures, SetUnitSetColumn(UnitsKNm, columnCount));

            // Read once and reused for both the count check and the loop.
            var seismicVulnerabilities = _model.Collections.SeismicVulnerability;


            // With no entries the table keeps only its header and units rows.
            if (seismicVulnerabilities.Count > 0)
            {
                foreach (var seismicVulnerability in seismicVulnerabilities.Values)
                {
                    // Analysis and control point are read by direct key lookup. When
                    // ModalAnalysisKey equals TriangularKey the shape does not come from a modal
                    // analysis, so the third cell shows a fixed label and the mode cell shows "+"
                    // instead of a mode. The Analyses lookup is skipped for that key.
                    SetRow(ref tab,
                        [_model.Collections.Analyses[seismicVulnerability.AnalysisKey].Name,
                         _model.Collections.ModelPoints[seismicVulnerability.ControlPoint].ToString(),
                         seismicVulnerability.ModalAnalysisKey == Objects.SeismicVulnerabilityAssessment.SeismicVulnerability.TriangularKey ? "Inverse Triangular" : _model.Collections.Analyses[seismicVulnerability.ModalAnalysisKey].Name,
                         seismicVulnerability.ModalAnalysisKey == Objects.SeismicVulnerabilityAssessment.SeismicVulnerability.TriangularKey ? "+" : seismicVulnerability.Mode,
                         seismicVulnerability.GammaFactor,
                         seismicVulnerability.MassStar,
                         seismicVulnerability.Kstar,
                         seismicVulnerability.Tstar]);
                }
            }

            // The legend keys repeat the header captions so each description lines up with its
            // column.
            if (showReportLegend)
            {
                tab.legend.AddField("Analisi", "identificativo dell'analisi sismica utilizzata per la stima;");
                tab.legend.AddField("Control Point", "punto di controllo utilizzato per tracciare la curva di capacità;");
                tab.legend.AddField("Φ-Shape", "tipo di forma Φ adottata;");
                tab.legend.AddField("Mode", "modo di vibrazione utilizzato per definire la forma Φ;");
                tab.legend.AddField("Γ", "fattore di partecipazione;");
                tab.legend.AddField("m*", "massa efficace;");
                tab.legend.AddField("k*", "rigidezza iniziale della bilatera equivalente;");
                tab.legend.AddField("T*", "periodo della bilatera equivalente.");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }

        /// <summary>
        /// Lists, for each vulnerability entry, a group row with the analysis name, followed by one
        /// row per item holding the analysis step, the capacity and demand displacements, and their
        /// safety factor.
        /// </summary>
        private Table TableAssessmentDisplacement()
        {
            int columnCount = 5;
            Table tab = CreateTab(columnCount, "Stima di vulnerabilità - Verifica di spostamento", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                   "Stato Limite",
                   "Passo",
                   "Disp" + Sub("C"),
                   "Disp" + Sub("D"),
                   "SF",
                ]);

                // The two displacement columns are lengths and SF is pure. They are shown with the
                // UnitsNmm set, whereas the general data table uses UnitsKNm.
                object[] figures = new object[] {
                null,
                null,
                DimensionalFigureEnum.Len,
                DimensionalFigureEnum.Len,
                DimensionalFigureEnum.Pure,
            };

            AddUnitsColumn(ref tab, figures, SetUnitSetColumn(UnitsNmm, columnCount));

            var seismicVulnerabilities = _model.Collections.SeismicVulnerability;


            if (seismicVulnerabilities.Count > 0)
            {
                foreach (var seismicVulnerability in seismicVulnerabilities.Values)
                {
                    // Group row: the analysis name goes in the first cell and the other four cells
                    // stay empty so the span set next can merge them.
                    var row = SetRow(ref tab,
                        [_model.Collections.Analyses[seismicVulnerability.AnalysisKey].Name,
                         "",
                         "",
                         "",
                         ""]);

                        // The first cell spans all columnCount columns, which turns the row into a
                        // caption for the items below it. Example: two entries with three items
                        // each give two caption rows and six data rows.
                        SetColSpanDataRow(ref row, [columnCount, 1, 1, 1, 1]);

                    // Each item becomes one data row, in the order of the item collection's
                    // Values.
                    foreach (var item in seismicVulnerability.SeismicVulnerabilityItems.Values)
                        {
                            SetRow(ref tab,
                                [item.NameSmall,
                                 item.Step,
                                 item.d_capacity,
                                 item.d_demand,
                                 item.SafetyFactorDispl]);
                        }
                }
            }

            if (showReportLegend)
            {
                tab.legend.AddField("Stato Limite", "identificativo dello stato limite utilizzato per la stima;");
                tab.legend.AddField("Passo", "passo dell'analisi corrente al quale si verifica l'evento di capacità dello stato limite;");
                tab.legend.AddField("Disp" + Sub("C"), "spostamento di capacita per lo stato limite;");
                tab.legend.AddField("Disp" + Sub("D"), "spostamento di domanda per lo stato limite;");
                tab.legend.AddField("SF", "fattore di sicurezza per lo stato limite (Disp" + Sub("C") + "/Disp" + Sub("D") + ").");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }

        /// <summary>
        /// Same layout as the displacement table, but the data rows carry the capacity and demand
        /// PGA and the PGA safety factor of each item.
        /// </summary>
        private Table TableAssessmentPGA()
        {
            int columnCount = 5;
            Table tab = CreateTab(columnCount, "Stima di vulnerabilità - Verifica delle PGA", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                   "Stato Limite",
                   "Passo",
                   "PGA" + Sub("C"),
                   "PGA" + Sub("D"),
                   "SF",
                ]);

            // The two PGA columns take the string "g" in place of a DimensionalFigureEnum value,
            // while the SF column stays pure.
            object[] figures = new object[] {
                null,
                null,
                "g",
                "g",
                DimensionalFigureEnum.Pure,
            };

            AddUnitsColumn(ref tab, figures, SetUnitSetColumn(UnitsNm, columnCount));

            var seismicVulnerabilities = _model.Collections.SeismicVulnerability;


            if (seismicVulnerabilities.Count > 0)
            {
                foreach (var seismicVulnerability in seismicVulnerabilities.Values)
                {


                    // Group row with only the analysis name filled in, merged across the table by
                    // the span below.
                    var row = SetRow(ref tab,
                        [_model.Collections.Analyses[seismicVulnerability.AnalysisKey].Name,
                         "",
                         "",
                         "",
                         ""]);

                    // Merges the group row across every column, as in the displacement table.
                    SetColSpanDataRow(ref row, [columnCount, 1, 1, 1, 1]);

                    foreach (var item in seismicVulnerability.SeismicVulnerabilityItems.Values)
                    {
                        SetRow(ref tab,
                            [item.NameSmall,
                             item.Step,
                             item.PGA_capacity,
                             item.PGA_demand,
                             item.SafetyFactorPGA]);
                    }
                }
            }

            if (showReportLegend)
            {
                tab.legend.AddField("Stato Limite", "identificativo dello stato limite utilizzato per la stima;");
                tab.legend.AddField("Passo", "passo dell'analisi corrente al quale si verifica l'evento di capacità dello stato limite;");
                tab.legend.AddField("PGA" + Sub("C"), "PGA di capacita per lo stato limite;");
                tab.legend.AddField("PGA" + Sub("D"), "PGA di domanda per lo stato limite;");
                tab.legend.AddField("SF", "fattore di sicurezza (ζ) per lo stato limite (PGA" + Sub("C") + "/PGA" + Sub("D") + ").");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }


        /// <summary>
        /// Like the two previous tables, but an item is written only when its matching seismic
        /// criterion has ForceCheckEnabled set. A group row may therefore have no data rows below
        /// it.
        /// </summary>
        private Table TableAssessmentForce()
        {
            int columnCount = 5;
            Table tab = CreateTab(columnCount, "Stima di vulnerabilità - Verifica in termini di forza", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                   "Stato Limite",
                    "Passo",
                    "q*",
                    "q*" + Sub("max"),
                    "SF",
                ]);

            object[] figures = new object[] {
                null,
                null,
                DimensionalFigureEnum.Pure,
                DimensionalFigureEnum.Pure,
                DimensionalFigureEnum.Pure
            };

            // All three numeric columns are pure ratios.
            AddUnitsColumn(ref tab, figures, SetUnitSetColumn(UnitsNmm, columnCount));

            var seismicVulnerabilities = _model.Collections.SeismicVulnerability;

            if (seismicVulnerabilities.Count > 0)
            {
                // The criteria are copied to a list and reversed once, before the loop, so every
                // entry indexes the same reversed order.
                List<SeismicCriteria> seismicCriterias = _model.Collections.SeismicCriterias.Values.ToList();
                seismicCriterias.Reverse();

                foreach (var seismicVulnerability in seismicVulnerabilities.Values)
                {
                    var row = SetRow(ref tab,
                        [_model.Collections.Analyses[seismicVulnerability.AnalysisKey].Name,
                         "",
                         "",
                         "",
                         ""]);

                    SetColSpanDataRow(ref row, [columnCount, 1, 1, 1, 1]);

                    foreach (var item in seismicVulnerability.SeismicVulnerabilityItems.Values)
                    {
                        // The criterion index is the item's key minus the key of the first item in
                        // the same entry, counted into the reversed list. Example: item keys 5, 6
                        // and 7 give indices 0, 1 and 2, so the first item reads the last
                        // criterion of SeismicCriterias. This relies on item keys running
                        // consecutively from the first one and on the list holding at least as
                        // many criteria as offsets; otherwise the List indexer throws
                        // ArgumentOutOfRangeException.
                        if (seismicCriterias[item.Key - seismicVulnerability.SeismicVulnerabilityItems.First().Key].ForceCheckEnabled)
                        {
                            SetRow(ref tab,
                                [item.NameSmall,
                                    item.Step,
                                    item.q_star,
                                    item.q_star_max,
                                    item.SafetyFactorQstar]);
                        }
                    }
                }
            }

            if (showReportLegend)
            {
                tab.legend.AddField("Stato Limite", "identificativo dello stato limite utilizzato per la stima;");
                tab.legend.AddField("Passo", "passo dell'analisi corrente al quale si verifica l'evento di capacità dello stato limite;");
                tab.legend.AddField("q*", "rapporto tra la forza di risposta elastica e la forza di snervamento del sistema equivalente (fattore di struttura);");
                tab.legend.AddField("q*" + Sub("max"), "valore massimo ammissibile del fattore di stuttura per lo stato limite corrente;");
                tab.legend.AddField("SF", "fattore di sicurezza per lo stato limite (q*" + Sub("max") + "/q*).");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }


        /// <summary>
        /// Builds a one-row table of the bridge identification data held in _definition: line,
        /// kilometre position, seat, survey, operator and date.
        /// </summary>
        private Table DataBrige()
        {
            int columnCount = 6;
            Table tab = CreateTab(columnCount, "Dati del Ponte", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                   "Linea",
                   "Chilometrica",
                   "Sede",
                   "Rilievo",
                   "Operatore",
                   "Data",
                ]);

            // A second header row of empty captions follows the first. No units row is added to
            // this table.
            AddMainColumn(ref tab,
                [
                   "",
                   "",
                   "",
                   "",
                   "",
                   "",
                ]);

            // Single data row. The six values are written as _definition holds them, with no
            // figure or unit set attached.
            SetRow(ref tab,
                [
                    _definition.LineaName,
                    _definition.Chilometrica,
                    _definition.SedeTechnica,
                    _definition.Rilievo,
                    _definition.OperatoreName,
                    _definition.DataCalcolo,
                ]);

            if (showReportLegend)
            {
                tab.legend.AddField("Linea", "identificativo della linea ferrata;");
                tab.legend.AddField("Chilometrica", "posizione dell'opera all'interno della linea ferrata;");
                tab.legend.AddField("Sede", "sede tecnica di appartenenza dell'opera;");
                tab.legend.AddField("Rilievo", "tecnica di esecuzione del rilievo dell'opera;");
                tab.legend.AddField("Operatore", "nome dell'operatore che ha eseguito il rilievo;");
                tab.legend.AddField("Data", "data della relazione di calcolo.");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }

        /// <summary>
        /// Describes the two masonry walls of the bridge, left then right, with their sizes,
        /// material and whether they are applied as load.
        /// </summary>
        private Table Timpanum()
        {
            int columnCount = 5;
            Table tab = CreateTab(columnCount, "Timpani", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                   "Posizione",
                    "Lt",
                    "Ht",
                    "Materiale",
                    "Carico",
                ]);

            // Only the two size columns carry a length figure. Position, material and load flag
            // are text.
            object[] figures = [
                  null,
                  DimensionalFigureEnum.Len,
                  DimensionalFigureEnum.Len,
                  null,
                  null
                ];

            // Explicit unit sets, one per column in header order.
            UnitSet[] unitSets = [
                    UnitsNm,
                    UnitsNm,
                    UnitsNm,
                    UnitsNcm,
                    UnitsNm,
                ];

            AddUnitsColumn(ref tab, figures, unitSets);

            // Rows are written only when exactly two walls are defined, with index 0 labelled Sx
            // and index 1 labelled Dx. Any other count, including zero, yields a single row of
            // dashes.
            if (_definition.MasonryBridgeWalls.Count == 2)
            {
                for (int i = 0; i <= 1; i++)
                {
                    // The material falls back to "Default" when MaterialKey is not a key of
                    // Templates. AsLoad is rendered as si or no.
                    SetRow(ref tab,
                    [i == 0 ? "Sx" : "Dx",
                     _definition.MasonryBridgeWalls[i].Width,
                     _definition.MasonryBridgeWalls[i].Height,
                     _model.Collections.Templates.ContainsKey(_definition.MasonryBridgeWalls[i].MaterialKey) ? _model.Collections.Templates[_definition.MasonryBridgeWalls[i].MaterialKey].Name : "Default",
                     _definition.MasonryBridgeWalls[i].AsLoad ? "si" : "no"
                     ]);
                }
            }
            else
            {
                SetRow(ref tab,
                    [
                        "-",
                        "-",
                        "-",
                        "-",
                        "-",
                    ]);
            }

            if (showReportLegend)
            {
                tab.legend.AddField("Pp", "pendenza del ponte;");
                tab.legend.AddField("Md", "dimensione massima della mesh;");
                tab.legend.AddField("Wv", "larghezza all'imposta delle volte;");
                tab.legend.AddField("Tb", "spessore del ballast.");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }


        /// <summary>
        /// Lists each lane of _definition.wn with its name, description, size, material and whether
        /// train load is allowed, advancing the progress bar once per lane.
        /// </summary>
        private Table CrossSection()
        {
            int columnCount = 6;
            Table tab = CreateTab(columnCount, "Sezione trasversale", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                   "Nome",
                    "Descrizione",
                    "Larghezza",
                    "Altezza",
                    "Materiale",
                    "Carico da treno",
                ]);

            object[] figures = new object[] {
                  null,
                  null,
                  DimensionalFigureEnum.Len,
                  DimensionalFigureEnum.Len,
                  null,
                  null
            };

            UnitSet[] unitSets = new UnitSet[]
            {
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
            };

            AddUnitsColumn(ref tab, figures, unitSets);

            int progressCounter = 0;
            // Opens the progress bar with a total equal to the lane count. Each lane then advances
            // it, so after the last lane the counter equals that count.
            reportManager.OnProgressBar(true, progressCounter, _definition.wn.Count);
            
            foreach (Corsia lane in _definition.wn)
            {
                int templateKey = lane.MaterialKey;

                // A MaterialKey of zero is treated as unset, so the lane takes the material key
                // resolved from the bridge elevations instead. The other two outputs are
                // discarded.
                if (templateKey == 0)
                {
                    wizard.GetBridgeElevations().GetMaterialKey(4, out templateKey, out _, out _); // 4: the deck, on the top layer (Layer3)
                }

                // The resolved key is looked up directly in Templates. The train-load column shows
                // X when AllowVehicle is set and a blank otherwise.
                SetRow(ref tab,
                       [
                       lane.Name,
                       lane.Description,
                       lane.Width,
                       lane.Height,
                       _model.Collections.Templates[templateKey].Name,
                       lane.AllowVehicle ? "X" : " ",
                       ]);

                // Pre-increment: with three lanes the calls report 1, 2 and 3 of 3.
                reportManager.OnProgressBar(false, ++progressCounter, _definition.wn.Count);
            }

            if (showReportLegend)
            {
                tab.legend.AddField("Nome", "nome della corsia;");
                tab.legend.AddField("Descrizione", "descrizione della tipologia di corsia;");
                tab.legend.AddField("Larghezza", "larghezza della corsia;");
                tab.legend.AddField("Altezza", "altezza della corsia;");
                tab.legend.AddField("Materiale", "materiale della corsia;");
                tab.legend.AddField("Carico da treno", "indica se la corsia è soggetta ad un carico viaggiante.");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }

        /// <summary>
        /// One-row table of the bridge type, deck width, rise, rail level, track count, the two
        /// spans and the inclination angle.
        /// </summary>
        private Table GeometryBridgeDefinition()
        {
            int columnCount = 8;
            Table tab = CreateTab(columnCount, "Definizione Geometrica del Ponte", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                   "Tipo",
                    "W",
                    "f",
                    "Z<sub>f</sub>",
                    "N° binari",
                    "Lr",
                    "Lo",
                    "θ"
                ]);

            // Len figures for the dimensional columns and Angle for θ. The type code and the track
            // count get null.
            object[] figures = new object[] {
                  null,
                  DimensionalFigureEnum.Len,
                  DimensionalFigureEnum.Len,
                  DimensionalFigureEnum.Len,
                  null,
                  DimensionalFigureEnum.Len,
                  DimensionalFigureEnum.Len,
                  DimensionalFigureEnum.Angle,
            };

            UnitSet[] unitSets = new UnitSet[]
            {
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
            };

            AddUnitsColumn(ref tab, figures, unitSets);

            int progressCounter = 0;
            // The bar is opened with a total of 1 because only one row is written.
            reportManager.OnProgressBar(true, progressCounter, 1);
            // Tipologia 0 is shown as MP and any other value as IB. The legend below explains both
            // codes.
            string IdBridge = _definition.Tipologia == 0 ? "MP" : "IB";

            SetRow(ref tab,
                   [
                   IdBridge,
                    _definition.Width,
                    _definition.Freccia,
                    _definition.Zlevel,
                    _definition.NumberBinaries,
                    _definition.LengthLuceR,
                    _definition.LengthLuceO,
                    _definition.InclinationAngle
                   ]);

            reportManager.OnProgressBar(false, ++progressCounter, 1);

            if (showReportLegend)
            {
                // A title line introduces the two type codes before the per-column fields.
                tab.legend.AddTitle("Tipo: tipologia del ponte", Alignment.Left, "TitoloLegend");
                tab.legend.AddField(" MP", "ponte in muratura o in pietra;");
                tab.legend.AddField(" IB", "ponte ibrido con pile, spalle e timpani in muratura o in pietra e volte in cls non armato o debolmente armato;");
                tab.legend.AddField("W", "larghezza dell'impalcato;");
                tab.legend.AddField("f", "freccia delle volte;");
                tab.legend.AddField("Z<sub>f</sub>", "quota del piano del ferro;");
                tab.legend.AddField("N° binari", "numero dei binari;");
                tab.legend.AddField("Lr", "luce retta tra le pile;");
                tab.legend.AddField("Lo", "luce retta tra le pile;");
                tab.legend.AddField("θ", "angolo di inclinazione.");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }

        /// <summary>
        /// One-row table of the advanced wizard parameters: mesh size, angle, slope, the two widths
        /// and the vehicle load settings.
        /// </summary>
        private Table AdvancedParapeters()
        {
            int columnCount = 8;
            Table tab = CreateTab(columnCount, "Parametri avanzati del Ponte", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                   "Md",
                   "Ang",
                   "Pp",
                   "Wb",
                   "Wv",
                   "Carico",
                   "Tipologia",
                   "NumV"
                ]);

            // Figures and unit sets are listed for the five leading numeric columns, in header
            // order.
            object[] figures = new object[] {
                  DimensionalFigureEnum.Len,
                  DimensionalFigureEnum.Angle,
                  DimensionalFigureEnum.Pure,
                  DimensionalFigureEnum.Len,
                  DimensionalFigureEnum.Len,
            };

            UnitSet[] unitSets = new UnitSet[]
            {
                UnitsNm,
                UnitsNcm,
                UnitsNm,
                UnitsNcm,
                UnitsNcm,
            };

            AddUnitsColumn(ref tab, figures, unitSets);

            int progressCounter = 0;
            reportManager.OnProgressBar(true, progressCounter, 1);

            // Carico shows the VehicleLoads element at index VehicleLoad, or "-" when the list is
            // null. When IsVehicleLoad is set, the method column shows Cv and NumV holds
            // NumVehicles; otherwise they show Lc and "-".
            SetRow(ref tab,
                   [
                   _definition.Nl,
                   _definition.InclinationAngle,
                   _definition.Slope,
                   _definition.Width,
                   _definition.Width2,
                   _definition.VehicleLoads != null ? _definition.VehicleLoads[_definition.VehicleLoad].ToString() : "-",
                   _definition.IsVehicleLoad ? "Cv" : "Lc",
                   _definition.IsVehicleLoad ? _definition.NumVehicles : "-",
                   ]);

            reportManager.OnProgressBar(false, ++progressCounter, 1);

            if (showReportLegend)
            {
                tab.legend.AddField("Md", "dimensione massima della mesh;");
                tab.legend.AddField("Ang", "angolo di inclinazione delle spalle rispetto all'asse del ponte;");
                tab.legend.AddField("Pp", "pendenza del ponte;");
                tab.legend.AddField("Wb", "larghezza del ponte;");
                tab.legend.AddField("Wv", "larghezza all'imposta delle volte;");
                tab.legend.AddField("Carico", "tipo di carico da applicare sul ponte;");
                tab.legend.AddField("Tipologia", "metodo di applicazione del carico (Cv= Carico viaggiante; Lc= linea di carico).");
                tab.legend.AddField("NumV", "numero di Carichi viaggianti per ogni corsia. Se pari a -1, si intende un numero di repliche illimitato.");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }

        /// <summary>
        /// Two-level header table of the geometry, alignment, material and passive thrust data of
        /// both abutments, one row each.
        /// </summary>
        private Table Abutments()
        {
            int columnCount = 16;
            Table tab = CreateTab(columnCount, "Parametri Geometrici delle Spalle", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                   "Spalla",
                   "H",
                   "w1",
                   "w2",
                   "w3",
                   "W",
                   "b1",
                   "b2",
                   "b3",
                   "B",
                   "Allineamento",
                   "Materiale",
                   "Spinta Sx",
                   "",
                   "Spinta Dx",
                   ""
                ]
                );

            // Column spans of the first header row: each of the two thrust captions spans two
            // columns so it sits over its height and material sub-captions.
            SetColSpanHeader(ref tab, [
                    1, //"Spalla",
                    1, //"H",
                    1, // "w1",
                    1, //"w2",
                    1, //"w3",
                    1, //"W",
                    1, // "b1",
                    1, //"b2",
                    1, //"b3",
                    1, //"B",
                    1, //"Allineamento",
                    1, //"Materiale",
                    2, //"Spinta Sx",
                    1, //"",
                    2, //"Spinta Dx",
                    1, //""
                ]);

            // Second header row: empty for the twelve single-value columns, with the four thrust
            // sub-captions at the end.
            AddMainColumn(ref tab,
                [
                    "",
                   "",
                   "",
                   "",
                   "",
                   "",
                   "",
                   "",
                   "",
                   "",
                   "",
                   "",
                   "Hsp1",
                   "Materiale geo1",
                   "Hsp2",
                   "Materiale geo2",
                ]
                );

            // Row spans: the twelve single-value captions span both header rows and so cover the
            // empty cells of the second row, while the thrust captions stay on one row.
            SetRowSpanHeader(ref tab, [
                  2, //"Spalla",
                  2, //"H",
                  2, //"w1",
                  2, //"w2",
                  2, //"w3",
                  2, //"W",
                  2, //"b1",
                  2, //"b2",
                  2, //"b3",
                  2, //"B",
                  2, //"Allineamento",
                  2, //"Materiale",
                  1, // "Spinta Sx",
                  1, //"",
                  1, //"Spinta Dx",
                  1, //""
            ]);

            // Len figures for the heights, widths and thrust heights. Kind, alignment and material
            // names get null.
            object[] figures = new object[] {
                null,
                DimensionalFigureEnum.Len,
                DimensionalFigureEnum.Len,
                DimensionalFigureEnum.Len,
                DimensionalFigureEnum.Len,
                DimensionalFigureEnum.Len,
                DimensionalFigureEnum.Len,
                DimensionalFigureEnum.Len,
                DimensionalFigureEnum.Len,
                DimensionalFigureEnum.Len,
                null,
                null,
                DimensionalFigureEnum.Len,
                null,
                DimensionalFigureEnum.Len,
                null
            };

            UnitSet[] unitSets = new UnitSet[]
            {
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm
            };

            AddUnitsColumn(ref tab, figures, unitSets);

            int progressCounter = 0;
            reportManager.OnProgressBar(true, progressCounter, 2);

            // Index 0 reads the left abutment and index 1 the right one from the wizard, so the
            // table always has these two rows in that order.
            for (int i = 0; i <= 1; i++)
            {
                Abutment abutment = i == 0 ? wizard.GetBridgeLeftAbutment() : wizard.GetBridgeRigthAbutment();

                // Kind is written through ToString. The thrust cells are filled only when
                // SpintaPassivaSX or SpintaPassivaDX is set; otherwise they show "-" and the
                // matching geo material key is not looked up in Templates.
                SetRow(ref tab,
                       [
                       abutment.AbutmentKind.ToString(),
                       abutment.H,
                       abutment.w1,
                       abutment.w2,
                       abutment.w3,
                       abutment.W,
                       abutment.b1,
                       abutment.b2,
                       abutment.b3,
                       abutment.B,
                       abutment.VerticalAllignment,
                       _model.Collections.Templates[abutment.MaterialKey].Name,
                       abutment.SpintaPassivaSX ? abutment.Hsp1 : "-",
                       abutment.SpintaPassivaSX ? _model.Collections.Templates[abutment.MaterialGeo1Key].Name : "-",
                       abutment.SpintaPassivaDX ? abutment.Hsp2 : "-",
                       abutment.SpintaPassivaDX ? _model.Collections.Templates[abutment.MaterialGeo2Key].Name : "-"
                       ]);

                // Progress total is 2, one step per abutment.
                reportManager.OnProgressBar(false, ++progressCounter, 2);
            }

            if (showReportLegend)
            {
                tab.legend.AddField("Spalla", "identificativo delle spalle (Sinistra = spalla iniziale, Destra = spalla finale);");
                tab.legend.AddField("H", "altezza della spalla;");
                tab.legend.AddField("w1", "rastremazione laterale sinistra della testa della spalla;");
                tab.legend.AddField("w2", "larghezza della testa della spalla;");
                tab.legend.AddField("w3", "rastremazione laterale destra della testa della spalla;");
                tab.legend.AddField("W", "profondità della spalla;");
                tab.legend.AddField("b1", "rastremazione posteriore della testa della spalla;");
                tab.legend.AddField("b2", "spessore della testa della spalla;");
                tab.legend.AddField("b3", "rastremazione anteriore della testa della spalla;");
                tab.legend.AddField("B", "base della spalla;");
                tab.legend.AddField("Allineamento", "allineamento laterale della spalla;");
                tab.legend.AddField("Materiale", "materiale della spalla;");
                tab.legend.AddField("Spinta", "parametri della spinta passiva esercitata dal terrapieno alla sinistra o alla destra (Sx, Dx) della spalla;");
                tab.legend.AddField(" Hsp", "altezza del terrapieno che insiste sulla spalla;");
                tab.legend.AddField(" Materiale geo", "materiale del terrapieno che insiste sulla spalla.");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }

        /// <summary>
        /// Foundation sizes and material of both abutments, one row each, read through the same
        /// left-then-right wizard getters.
        /// </summary>
        private Table AbutmentsFoundation()
        {
            int columnCount = 7;
            Table tab = CreateTab(columnCount, "Fondazioni delle Spalle", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                   "Spalla",
                   "Hf",
                   "w1f",
                   "w3f",
                   "b1f",
                   "b3f",
                   "Materiale"
                ]
                );

            object[] figures = new object[] {
              null,
              DimensionalFigureEnum.Len,
              DimensionalFigureEnum.Len,
              DimensionalFigureEnum.Len,
              DimensionalFigureEnum.Len,
              DimensionalFigureEnum.Len,
              null
            };

            UnitSet[] unitSets = new UnitSet[]
            {
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm
            };

            AddUnitsColumn(ref tab, figures, unitSets);

            int progressCounter = 0;
            // Same two-step progress as the abutment geometry table.
            reportManager.OnProgressBar(true, progressCounter, 2);

            for (int i = 0; i <= 1; i++)
            {
                Abutment abutment = i == 0 ? wizard.GetBridgeLeftAbutment() : wizard.GetBridgeRigthAbutment();

                // The foundation material name is looked up directly by MaterialFoundationKey in
                // Templates.
                SetRow(ref tab,
                       [
                       abutment.AbutmentKind.ToString(),
                       abutment.Hf,
                       abutment.W1f,
                       abutment.W3f,
                       abutment.B1f,
                       abutment.B3f,
                       _model.Collections.Templates[abutment.MaterialFoundationKey].Name
                       ]);

                reportManager.OnProgressBar(false, ++progressCounter, 2);
            }

            if (showReportLegend)
            {
                tab.legend.AddField("Spalla", "identificativo della spalle (Sinistra = spalla iniziale, Destra = spalla finale);");
                tab.legend.AddField("Hf", "altezza fondazione della spalla;");
                tab.legend.AddField("w1f", "sporgenza laterale sinistra della fondazione della spalla;");
                tab.legend.AddField("w3f", "sporgenza laterale destra della fondazione della spalla;");
                tab.legend.AddField("b1f", "sporgenza posteriore della fondazione della spalla;");
                tab.legend.AddField("b3f", "sporgenza anteriore della fondazione della spalla;");
                tab.legend.AddField("Materiale", "materiale della fondazione della spalla.");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }

        /// <summary>
        /// Reinforcement thickness at the bottom and top, plus material, for the left and right
        /// faces of each abutment.
        /// </summary>
        private Table AbutmentsReinforcement()
        {
            int columnCount = 7;
            Table tab = CreateTab(columnCount, "Rinforzi applicati alle Spalle", "StileTab", "TitoloTab");
            AddMainColumn(ref tab,
                [
                   "Spalla",
                   "Tr1L",
                   "Tr2L",
                   "MaterialeL",
                   "Tr1R",
                   "Tr2R",
                   "MaterialeR"
                ]
                );

            // The thickness columns carry Len figures. The abutment kind and the two material
            // columns get null.
            object[] figures = new object[] {
                        null,
                        DimensionalFigureEnum.Len,
                        DimensionalFigureEnum.Len,
                        null,
                        DimensionalFigureEnum.Len,
                        DimensionalFigureEnum.Len,
                        null
        };

            UnitSet[] unitSets = new UnitSet[]
            {
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm,
                UnitsNm
            };

            AddUnitsColumn(ref tab, figures, unitSets);

            int progressCounter = 0;
            reportManager.OnProgressBar(true, progressCounter, 2);

            for (int i = 0; i <= 1; i++)
            {
                Abutment abutment = i == 0 ? wizard.GetBridgeLeftAbutment() : wizard.GetBridgeRigthAbutment();

                // Each side's three cells show values only when isReinfLeft or isReinfRight is
                // set; otherwise they show "-" and that side's material key is not looked up.
                SetRow(ref tab,
                       [
                       abutment.AbutmentKind.ToString(),
                      abutment.isReinfLeft ? abutment.TreinfBotLeft : "-",
                      abutment.isReinfLeft ? abutment.TreinfTopLeft : "-",
                      abutment.isReinfLeft ? _model.Collections.Templates[abutment.MaterialReinforcementLeftKey].Name : "-",
                      abutment.isReinfRight ? abutment.TreinfBotRight : "-",
                      abutment.isReinfRight ? abutment.TreinfTopRight : "-",
                      abutment.isReinfRight ? _model.Collections.Templates[abutment.MaterialReinforcementRightKey].Name : "-"
                       ]);

                reportManager.OnProgressBar(false, ++progressCounter, 2);
            }

            if (showReportLegend)
            {
                tab.legend.AddField("Spalla", "identificativo della spalle (Sinistra = spalla iniziale, Destra = spalla finale);");
                tab.legend.AddField("Hf", "altezza fondazione della spalla;");
                tab.legend.AddField("Tr1", "spessore al piede del rinforzo applicato alla spalla (L =  lato sinistro, R = lato destro);");
                tab.legend.AddField("Tr2", "spessore in testa del rinforzo applicato alla spalla (L =  lato sinistro, R = lato destro);");
                tab.legend.AddField("Materiale", "materiale del rinforzo applicato alla spalla (L =  lato sinistro, R = lato destro).");
                tab.legend.style = "StileLegend";
            }

            return tab;
        }

    }
}
