/*
 * Builds the report tables for a bridge and masonry model: damping, masonry material parameters,
 * spectral parameters, modal results, the frequency check, load conditions, load combinations and
 * the vehicle convoy. Each method follows the same order: CreateTab makes the table, one or two
 * AddMainColumn header rows get their spans, an optional unit row follows, then one data row per
 * model item, and finally a legend when showReportLegend is set. The methods read the shared
 * fields _model, _definition, wizard and reportManager. TableModalAnalysis writes NumOfEigenModes
 * and TableFrequencyCheck writes _CheckVelocity as side effects. The two masonry tables return
 * null when the model has no masonry material, and the combination tables are produced lazily by
 * an iterator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventLoggerAndDebug;
using ReportBase;
using IDEcontrols;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using ModelLibrary.Wizard;
using CommonObjectManagement;
using System.Data;
using Objects.ModelProperty;
using Objects.ElementStates;
using Objects.Section;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using UtilityLibrary;
using Objects.Material;
using Objects.Loads;
using Objects.Analyses;
using Objects.Template;
using System.Xml.Linq;
using System.Collections;
using System.Runtime.InteropServices.WindowsRuntime;
using System.ComponentModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.ListView;
using System.Drawing.Design;

namespace ReportLibrary2
{
    partial class ReportHiStrA : ReportBase.ReportBase
    {
        /// <summary>
        /// Builds a single-row, two-column table with the viscous damping and the damping factor
        /// stored in the model's BuildingInfo.
        /// </summary>
        private Table TableSmorzamento()
        {
            int cols = 2;
            Table table = CreateTab(cols, "Smorzamento", "StileTab", "TitoloTab");
            AddMainColumn(ref table, new string[] { "ξ", "η" });
            SetColSpanHeader(ref table, new int[] { 1, 1 });
            // ξ gets the literal unit "%" and η gets null, so η shows no unit. No UnitSet array is
            // passed because neither entry is a DimensionalFigureEnum value.
            AddUnitsColumn(ref table, new object[] { "%", null }, null);

            ModelPropertyClass modelProperty = _model.Collections.ModelProperty;
            Row row = SetRow(ref table, new object[] { modelProperty.BuildingInfo.Damping, modelProperty.BuildingInfo.EtaDamping });
            // Spans of 1 in both directions keep each value in its own cell, matching the
            // single-span header.
            SetRowSpanDataRow(ref row, new int[] { 1, 1 });
            SetColSpanDataRow(ref row, new int[] { 1, 1 });

            if (this.showReportLegend)
            {
                table.legend.AddField("ξ", "coefficiente di smorzamento viscoso;");
                table.legend.AddField("η", "fattore di smorzamento.");
                table.legend.style = "StileLegend";
            }
            return table;
        }

        /// <summary>
        /// Returns null rather than an empty table when MasonryMaterialCount is zero, so the caller
        /// has to accept a null result.
        /// </summary>
        private Table TableMaterialBaseValues()
        {
            if (this.MasonryMaterialCount == 0)
            {
                return null;
            }
            // 17 columns are 8 single-valued parameters followed by 9 yes/no
            // correction-coefficient flags.
            int cols = 17;
            Table table = CreateTab(cols, "Parametri medi elementi in muratura", "StileTab", "TitoloTab");
            AddMainColumn(ref table, new string[] { "Materiale", "Tipologia muraria", "LC", "fm", "τ<sub>0</sub>", "E", "G", "w", "Coefficienti Correttivi" });
            // The header row has only 9 labels. The ninth, "Coefficienti Correttivi", spans 9
            // columns, so the 17 span entries line up as eight 1s, the 9, and trailing 1s for
            // columns covered by that span.
            SetColSpanHeader(ref table, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 9, 1, 1, 1, 1, 1, 1, 1, 1 });
            // This second header row holds the sub-labels of the nine coefficient columns. The
            // eight empty strings sit under the first eight columns, which the row span of 2 on
            // the next line stretches over both header rows.
            AddMainColumn(ref table, new string[] { "", "", "", "", "", "", "", "", "MB", "GS", "CT", "RL", "IM", "IA", "DA", "NS", "RA" });
            SetRowSpanHeader(ref table, new int[] { 2, 2, 2, 2, 2, 2, 2, 2, 1, 1, 1, 1, 1, 1, 1, 1, 1 });
            // Only eight unit entries are given, so the nine flag columns have no unit. fm, τ0, E
            // and G are ForcePerSurface in UnitsNmm, w is ForcePerVolume in UnitsKNm, and name,
            // type and LC have none. Each UnitSet is paired by position with the entry in the
            // first array.
            AddUnitsColumn(ref table, new object[] { null, null, null, DimensionalFigureEnum.ForcePerSurface, DimensionalFigureEnum.ForcePerSurface, DimensionalFigureEnum.ForcePerSurface, DimensionalFigureEnum.ForcePerSurface, DimensionalFigureEnum.ForcePerVolume }, new UnitSet[] { UnitsNm, UnitsNm, UnitsNm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsKNm });
            // Rows follow the order of Templates.Values. Only templates whose PurposeType is
            // MasonryMaterial produce a row, which keeps the row count consistent with the
            // MasonryMaterialCount guard above.
            foreach (TemplateBase template in _model.Collections.Templates.Values)
            {
                if (template.PurposeType == PurposeTypeEnum.MasonryMaterial)
                {
                    // The as cast gives null for a template that is marked MasonryMaterial but is
                    // not a MasonryMaterial, and the next line would then throw.
                    MasonryMaterial masonryMaterial = template as MasonryMaterial;
                    // Each boolean correction option becomes "x" when set and an empty cell
                    // otherwise. The order of the values must match the MB…RA header order.
                    SetRow(ref table, new object[]
                    {
                        masonryMaterial.GetName(),
                        masonryMaterial.Description,
                        masonryMaterial.LC,
                        masonryMaterial.GetFm_base(),
                        masonryMaterial.GetTau0_base(),
                        masonryMaterial.GetE_base(),
                        masonryMaterial.GetG_base(),
                        masonryMaterial.w,
                        masonryMaterial.Malta ? "x" : "",
                        masonryMaterial.Giunti ? "x" : "",
                        masonryMaterial.Connessioni ? "x" : "",
                        masonryMaterial.Ricorsi ? "x" : "",
                        masonryMaterial.Iniezioni ? "x" : "",
                        masonryMaterial.Intonaco ? "x" : "",
                        masonryMaterial.Diatoni ? "x" : "",
                        masonryMaterial.Nucleo ? "x" : "",
                        masonryMaterial.Ristilatura ? "x" : ""
                    });
                }
            }
            // The legend keys must match the header labels, including the "<sub>" markup.
            if (this.showReportLegend)
            {
                table.legend.AddField("Materiale", "nome del materiale;");
                table.legend.AddField("Tipologia muraria", "tipologia del materiale muratura;");
                table.legend.AddField("LC", "livello di conoscenza del materiale;");
                table.legend.AddField("fm", "resistenza media a compressione;");
                table.legend.AddField("τ<sub>0</sub>", "resistenza media tangenziale;");
                table.legend.AddField("E", "modulo di elasticità medio;");
                table.legend.AddField("G", "modulo tangenziale medio;");
                table.legend.AddField("w", "peso specifico;");
                // The keys after this title carry a leading space, which sets them off as entries
                // under the title rather than as main columns.
                table.legend.AddTitle("Coefficienti Correttivi", Alignment.Center, null);
                table.legend.AddField(" MB", "malta buona;");
                table.legend.AddField(" GS", "giunti sottili;");
                table.legend.AddField(" CT", "connessioni trasversali;");
                table.legend.AddField(" RL", "ricorsi o listature;");
                table.legend.AddField(" IM", "iniezioni miscele leganti;");
                table.legend.AddField(" IA", "intonaco armato;");
                table.legend.AddField(" DA", "diatoni artificiali;");
                table.legend.AddField(" NS", "nucleo scadente;");
                table.legend.AddField(" RA", "ristilatura armata.");
                table.legend.style = "StileLegend";
            }
            return table;
        }

        /// <summary>
        /// Same layout and null-on-empty rule as the base-value table, but it shows design values
        /// used for nonlinear analyses plus the four numeric correction coefficients.
        /// </summary>
        private Table TableMaterialDesignValues()
        {
            if (this.MasonryMaterialCount == 0)
            {
                return null;
            }
            // 13 columns are 9 single values and 4 correction coefficients, so the tenth header
            // label spans 4 columns.
            int cols = 13;
            Table table = CreateTab(cols, "Parametri di progetto elementi in muratura per analisi non lineari", "StileTab", "TitoloTab");
            AddMainColumn(ref table, new string[] { "Materiale", "FC", "fm", "ft", "τ<sub>0</sub>", "E", "G", "G<sub>ft</sub>", "G<sub>fc</sub>", "Coefficienti Correttivi" });
            SetColSpanHeader(ref table, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 4, 1, 1, 1 });
            AddMainColumn(ref table, new string[] { "", "", "", "", "", "", "", "", "", "Coeff_Fm", "Coeff_Tau", "Coeff_E", "Coeff_G" });
            SetRowSpanHeader(ref table, new int[] { 2, 2, 2, 2, 2, 2, 2, 2, 2, 1, 1, 1, 1 });
            // Nine unit entries cover every column up to G<sub>fc</sub>. Strengths and moduli are
            // ForcePerSurface, and the two fracture energies are ForcePerLen, all in UnitsNmm. The
            // coefficient columns get no unit.
            AddUnitsColumn(ref table, new object[] { null, null, DimensionalFigureEnum.ForcePerSurface, DimensionalFigureEnum.ForcePerSurface, DimensionalFigureEnum.ForcePerSurface, DimensionalFigureEnum.ForcePerSurface, DimensionalFigureEnum.ForcePerSurface, DimensionalFigureEnum.ForcePerLen, DimensionalFigureEnum.ForcePerLen }, new UnitSet[] { UnitsNm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm });
            foreach (TemplateBase template in _model.Collections.Templates.Values)
            {
                if (template.PurposeType == PurposeTypeEnum.MasonryMaterial)
                {
                    MasonryMaterial masonryMaterial = template as MasonryMaterial;
                    // Every out variable is assigned by CoefficientiCorrettivi before use. The
                    // zero initial values are never shown.
                    float coeffFm = 0f, coeffTau = 0f, coeffE = 0f, coeffG = 0f;
                    // The four correction coefficients are returned through the out arguments in
                    // the order Fm, Tau, E, G. This matches the order of the last four columns.
                    masonryMaterial.CoefficientiCorrettivi(out coeffFm, out coeffTau, out coeffE, out coeffG);
                    // FC is not stored on the material. It is computed from its knowledge level LC
                    // through RegulationNTC08.GetFC. The remaining values follow the header order
                    // fm, ft, τ0, E, G, G_ft, G_fc.
                    SetRow(ref table, new object[] { masonryMaterial.GetName(), RegulationNTC08.GetFC(masonryMaterial.LC), masonryMaterial.FmHor, masonryMaterial.FtmHor, masonryMaterial.fvk0d, masonryMaterial.Ehor, masonryMaterial.Gd, masonryMaterial.Gt, masonryMaterial.Gc, coeffFm, coeffTau, coeffE, coeffG });
                }
            }
            if (this.showReportLegend)
            {
                table.legend.AddField("Materiale", "nome del materiale;");
                table.legend.AddField("FC", "fattore di confidenza del materiale;");
                table.legend.AddField("fm", "resistenza media a compressione di progetto;");
                table.legend.AddField("ft", "resistenza media a trazione di progetto;");
                table.legend.AddField("τ<sub>0</sub>", "resistenza media tangenziale di progetto;");
                table.legend.AddField("E", "modulo di elasticità medio di progetto;");
                table.legend.AddField("G", "modulo tangenziale medio di progetto;");
                table.legend.AddField("G<sub>ft</sub>", "energia di frattura a trazione;");
                table.legend.AddField("G<sub>fc</sub>", "energia di frattura a compressione;");
                table.legend.AddTitle("Coefficienti Correttivi", Alignment.Center, null);
                table.legend.AddField(" Coeff_Fm", "coefficiente correttivo resistenze flessionali;");
                table.legend.AddField(" Coeff_Tau", "coefficiente correttivo resistenza tangenziale;");
                table.legend.AddField(" Coeff_E", "coefficiente correttivo modulo elastico E;");
                table.legend.AddField(" Coeff_G", "coefficiente correttivo modulo elastico G.");
                table.legend.style = "StileLegend";
            }
            return table;
        }

        /// <summary>
        /// One row per Italian 2018 spectral response, giving the reference return period, the site
        /// parameters and the spectrum corner periods.
        /// </summary>
        private Table TableParametrispettrali()
        {
            int cols = 10;
            Table table = CreateTab(cols, "Parametri spettrali di riferimento", "StileTab", "TitoloTab");
            // "Microzonazione" spans three columns (see the spans below). The two empty strings
            // after it are the cells that the span covers.
            AddMainColumn(ref table, new string[] { "Stato limite", "T<sub>r</sub>", "Microzonazione", "", "", "η", "S", "T<sub>B</sub>", "T<sub>C</sub>", "T<sub>D</sub>" });
            SetColSpanHeader(ref table, new int[] { 1, 1, 3, 1, 1, 1, 1, 1, 1, 1 });
            // The second header row fills only the three microzoning columns with ag/g, F0 and
            // TC*. The other columns span both header rows.
            AddMainColumn(ref table, new string[] { "", "", "a<sub>g</sub>/g", "F<sub>0</sub>", "T<sub>C</sub>*", "", "", "", "", "" });
            SetRowSpanHeader(ref table, new int[] { 2, 2, 1, 1, 1, 2, 2, 2, 2, 2 });
            // Tr uses the literal unit "anni". ag/g and F0 are Pure, TC*, TB, TC and TD are Time,
            // and η and S have no unit. Every column uses the UnitsNm set.
            AddUnitsColumn(ref table, new object[] { null, "anni", DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Time, null, null, DimensionalFigureEnum.Time, DimensionalFigureEnum.Time, DimensionalFigureEnum.Time }, new UnitSet[] { UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm });
            foreach (SpectralResponse spectralResponse in _model.Collections.SpectralResponses.Values)
            {
                // Responses of any other type are skipped without a row, so the table can end up
                // with headers only.
                if (spectralResponse is SpectralResponseITA2018)
                {
                    // The is check above guarantees this cast is not null.
                    SpectralResponseITA2018 spectralResponseITA = spectralResponse as SpectralResponseITA2018;
                    Row row = SetRow(ref table, new object[]
                    {
                        spectralResponseITA.NameSmall,
                        spectralResponseITA.Tr,
                        spectralResponseITA.Ag,
                        spectralResponseITA.Fo,
                        spectralResponseITA.TcStar,
                        spectralResponseITA.Eta,
                        spectralResponseITA.S,
                        spectralResponseITA.Tb,
                        spectralResponseITA.Tc,
                        spectralResponseITA.Td
                    });
                    SetRowSpanDataRow(ref row, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 });
                    SetColSpanDataRow(ref row, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 });
                }
            }
            if (this.showReportLegend)
            {
                table.legend.AddField("Stato limite", "nome dello stato limite di riferimento;");
                table.legend.AddField("T<sub>r</sub>", "tempo di ritorno dell’evento sismico di progetto;");
                // Unlike the material legends, these titles pass the "TitoloLegend" style
                // explicitly instead of null.
                table.legend.AddTitle("Microzonazione", Alignment.Center, "TitoloLegend");
                table.legend.AddField("a<sub>g</sub>", "accelerazione massima al suolo con probabilità di superamento del 5% normalizzata rispetto a g;");
                table.legend.AddField("F<sub>0</sub>", "fattore di massima amplificazione spettrale;");
                table.legend.AddField("T<sub>C</sub>*", "periodo di riferimento per l'inizio del tratto a velocità costante dello spettro;");
                table.legend.AddField("η", "fattore di smorzamento;");
                // S is shown as the product of the stratigraphic and topographic factors. The two
                // space-prefixed entries that follow describe those factors under this title.
                table.legend.AddTitle("S = S<sub>S</sub>·S<sub>T</sub>", Alignment.Center, "TitoloLegend");
                table.legend.AddField(" S<sub>S</sub>", "coefficiente di amplificazione stratigrafica (tab. 3.2.IV NTC18);");
                table.legend.AddField(" S<sub>T</sub>", "coefficiente di amplificazione topografica (tab. 3.2.V NTC18);");
                table.legend.AddField("T<sub>B</sub>", "periodo di inizio del tratto dello spettro ad accelerazione costante;");
                table.legend.AddField("T<sub>C</sub>", "periodo di inizio del tratto dello spettro a velocità costante (T<sub>C</sub>=C<sub>C</sub>·T<sub>C</sub>*);");
                table.legend.AddField(" C<sub>C</sub>", "coefficiente di categoria del sottosuolo (tab. 3.2.IV NTC18);");
                table.legend.AddField("T<sub>D</sub>", "periodo di inizio del tratto dello spettro a spostamento costante.");
                table.legend.style = "StileLegend";
            }
            return table;
        }

        /// <summary>
        /// Lists period, frequencies, participation factors and excited masses for each eigenmode
        /// of the first executed modal analysis, with running totals of the mass percentages.
        /// </summary>
        private Table TableModalAnalysis()
        {
            int cols = 19;
            Table table = CreateTab(cols, "Modi e frequenze", "StileTab", "TitoloTab");
            // Each of M_X, M_Y and M_Z is followed by an empty label because the header spans it
            // over two columns: the mass itself and its percentage, as the unit row shows.
            AddMainColumn(ref table, new string[] { "Modo", "Tn", "Fn", "Wn", "Γ" + Sub("X"), "Γ" + Sub("Y"), "Γ" + Sub("Z"), "M" + Sub("X"), "", "M" + Sub("Y"), "", "M" + Sub("Z"), "", "ΣM" + Sub("X"), "ΣM" + Sub("Y"), "ΣM" + Sub("Z"), "M" + Sub("X") + "_Tot", "M" + Sub("Y") + "_Tot", "M" + Sub("Z") + "_Tot" });
            SetColSpanHeader(ref table, new int[] { 1, 1, 1, 1, 1, 1, 1, 2, 1, 2, 1, 2, 1, 1, 1, 1, 1, 1, 1 });
            // The unit row mixes DimensionalFigureEnum values with literal strings such as "rad/s"
            // and "%". SetUnitSetColumn supplies UnitsNm for all 19 columns.
            AddUnitsColumn(ref table, new object[] { null, DimensionalFigureEnum.Time, DimensionalFigureEnum.AngularFrequency, "rad/s", DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Pure, DimensionalFigureEnum.Mass, "%", DimensionalFigureEnum.Mass, "%", DimensionalFigureEnum.Mass, "%", "%", "%", "%", DimensionalFigureEnum.Mass, DimensionalFigureEnum.Mass, DimensionalFigureEnum.Mass }, SetUnitSetColumn(UnitsNm, cols));
            // Only the first entry of this SortedList, the one with the lowest key, is reported.
            // Any other executed modal analysis is ignored.
            SortedList<int, Analysis> modalAnalysesExecuted = _model.Collections.GetModalAnalysesExecuted();
            ModalValues me = new ModalValues();
            // With no executed modal analysis the table keeps its headers and legend but has no
            // data rows, and NumOfEigenModes is left unchanged.
            if (modalAnalysesExecuted.Count > 0)
            {
                // Running sums of the percentage of excited mass in X, Y and Z. For example, modes
                // with Mx% of 60 and then 25 show ΣMx as 60 and then 85.
                double[] cumulativeMass = new double[3] { 0.0, 0.0, 0.0 };
                // NumOfEigenModes is a shared field, so calling this method also sets it for the
                // rest of the report.
                NumOfEigenModes = modalAnalysesExecuted.First().Value.NumberOfEigenModes;
                // Modes are numbered from 1 up to and including NumOfEigenModes, and the same
                // index is used both to query the database and as the "Modo" cell.
                for (int i = 1; i <= NumOfEigenModes; i++)
                {
                    // Reads the stored results of mode i for the analysis key. The out parameter
                    // replaces me on each call, so me holds only the current mode.
                    DBModelManager.dbOutputManager.GetModalValues(modalAnalysesExecuted.First().Key, i, out me);
                    cumulativeMass[0] += me.Mx_pcent;
                    cumulativeMass[1] += me.My_pcent;
                    cumulativeMass[2] += me.Mz_pcent;
                    // The cumulative columns are read after this mode's percentages have been
                    // added, so each row includes its own mode.
                    SetRow(ref table, new object[] { i, me.Tn, me.Fn, me.Wn, me.Gammax, me.Gammay, me.Gammaz, me.Massax, me.Mx_pcent, me.Massay, me.My_pcent, me.Massaz, me.Mz_pcent, cumulativeMass[0], cumulativeMass[1], cumulativeMass[2], me.MtotX, me.MtotY, me.MtotZ });
                }
            }
            if (this.showReportLegend)
            {
                // Table legend
                table.legend.AddField("Modo", "identificativo del modo corrente;");
                table.legend.AddField("Tn", "periodo naturale di vibrazione del modo i-esimo;");
                table.legend.AddField("Fn", "frequenza naturale ciclica di vibrazione del modo i-esimo;");
                table.legend.AddField("Wn", "frequenza naturale angolare di vibrazione del modo i-esimo;");
                table.legend.AddField("Γ" + Sub("X") + ", Γ" + Sub("Y") + ", Γ" + Sub("Z"), "fattore di partecipazione modale in direzione X, Y, Z del modo i-esimo;");
                table.legend.AddField("M" + Sub("X") + ", M" + Sub("Y") + ", M" + Sub("Z"), "massa eccitata in direzione X, Y, Z del modo i-esimo;");
                table.legend.AddField("ΣM" + Sub("X") + ", ΣM" + Sub("Y") + ", ΣM" + Sub("Z"), "valore cumulativo della massa eccitata in direzione X, Y, Z del modo i-esimo;");
                table.legend.AddField("M" + Sub("X") + "_Tot, M" + Sub("Y") + "_Tot, M" + Sub("Z") + "_Tot", "massa totale dell'opera nelle direzioni X, Y, Z.");
                table.legend.style = "StileLegend";
            }
            return table;
        }

        /// <summary>
        /// Builds a one-row table that compares the bridge's main flexural frequency against the
        /// lower and upper limits of the frequency band for the design velocity.
        /// </summary>
        private Table TableFrequencyCheck()
        {
            int cols = 9;
            Table table = CreateTab(cols, "Verifica appartenenza al fuso di normativa della frequenza principale flessionale", "StileTab", "TitoloTab");
            AddMainColumn(ref table, new string[] { "Velocità", "N° Campate", "L" + Sub("L"), "L" + Sub("Φ"), "Frequenza inf", "Frequenza sup", "Frequenza principale", "Verifica", "φ<sub>reale</sub>" });
            // Only the velocity column uses UnitsKNkmh. Every other column uses UnitsNm, and the
            // span count and the verdict have no unit.
            AddUnitsColumn(ref table, new object[] { DimensionalFigureEnum.Velocity, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.AngularFrequency, DimensionalFigureEnum.AngularFrequency, DimensionalFigureEnum.AngularFrequency, null, DimensionalFigureEnum.Pure }, new UnitSet[] { UnitsKNkmh, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm, UnitsNm });
            // A single CheckVelocity call produces every computed cell through out parameters. Its
            // return value is stored in the shared _CheckVelocity field as a side effect of
            // building the table.
            _CheckVelocity = CheckVelocity(out float FrequenzaPrincipale, out string Verifica, out double FrInf, out double FrSup, out float LF, out float phi);
            // L_L comes directly from _definition.LengthLuceR, while L_Φ is the length LF computed
            // by CheckVelocity. The span count is asked of the wizard at the time the table is
            // built.
            SetRow(ref table, new object[] { _definition.Velocity, wizard.CountSpan(), _definition.LengthLuceR, LF, FrInf, FrSup, FrequenzaPrincipale, Verifica, phi });
            if (this.showReportLegend)
            {
                // Table legend
                table.legend.AddField("Velocità", "massima velocità consentita del veicolo;");
                table.legend.AddField("N° Campate", "numero delle campate del ponte;");
                table.legend.AddField("L<sub>L</sub>", "luce in linea;");
                table.legend.AddField("L<sub>Φ</sub>", "luce caratteristica o efficace;");
                table.legend.AddField("Frequenza inf", "frequenza inferiore del fuso;");
                table.legend.AddField("Frequenza sup", "frequenza superiore del fuso;");
                table.legend.AddField("Frequenza principale", "frequenza naturale flessionale del ponte;");
                table.legend.AddField("Verifica", "verifica di appartenenza al fuso;");
                table.legend.AddField("φ<sub>reale</sub>", "coefficiente di amplificazione dinamico.");
                table.legend.style = "StileLegend";
            }
            return table;
        }

        /// <summary>
        /// Builds a table with one row per load condition, showing its partial factors for the EQU,
        /// STR and GEO checks, its mass coefficients and its role flags.
        /// </summary>
        private Table TableCondizionidicarico()
        {
            int cols = 14;
            // There is no unit row here: γ and mass coefficients are shown as plain numbers.
            Table table = CreateTab(cols, "Condizioni di carico", "StileTab", "TitoloTab");
            AddMainColumn(ref table, new string[] { "Nome", "Descrizione", "γ<sub>fav,equ</sub>", "γ<sub>unfav,equ</sub>", "γ<sub>fav,str</sub>", "γ<sub>unfav,str</sub>", "γ<sub>fav,geo</sub>", "γ<sub>unfav,geo</sub>", "M<sub>x</sub>", "M<sub>y</sub>", "M<sub>z</sub>", "Favorevole", "Sfavorevole", "Principale" });
            // Rows follow the key order of the SortedList returned by GetLoadConditions.
            foreach (LoadCondition loadCondition in _model.Collections.GetLoadConditions().Values)
            {
                // Each of the three role flags shows "X" when set and an empty cell otherwise.
                SetRow(ref table, new object[] { loadCondition.Name, loadCondition.Description, loadCondition.GammaFavEQU, loadCondition.GammaUnfavEQU, loadCondition.GammaFavSTR, loadCondition.GammaUnfavSTR, loadCondition.GammaFavGEO, loadCondition.GammaUnfavGEO, loadCondition.MassInDirX, loadCondition.MassInDirY, loadCondition.MassInDirZ, loadCondition.isFavourable ? "X" : "", loadCondition.isUnFavourable ? "X" : "", loadCondition.isMainLoad ? "X" : "" });
            }
            if (this.showReportLegend)
            {
                // Table legend
                table.legend.AddField("Nome", "nome della condizione di carico;");
                table.legend.AddField("Descrizione", "descrizione della condizione di carico;");
                table.legend.AddField("γ<sub>fav,equ</sub>", "valore favorevole EQU del coefficiente γ;");
                table.legend.AddField("γ<sub>unfav,equ</sub>", "valore sfavorevole EQU del coefficiente γ;");
                table.legend.AddField("γ<sub>fav,str</sub>", "valore favorevole A1 STR del coefficiente γ;");
                table.legend.AddField("γ<sub>unfav,str</sub>", "valore sfavorevole A1 STR del coefficiente γ;");
                table.legend.AddField("γ<sub>fav,geo</sub>", "valore favorevole A2 GEO del coefficiente γ;");
                table.legend.AddField("γ<sub>unfav,geo</sub>", "valore sfavorevole A2 GEO del coefficiente γ;");
                table.legend.AddField("M<sub>x</sub>", "coefficiente di massa in direzione X;");
                table.legend.AddField("M<sub>y</sub>", "coefficiente di massa in direzione Y;");
                table.legend.AddField("M<sub>z</sub>", "coefficiente di massa in direzione Z;");
                table.legend.AddField("Favorevole", "indica se la condizione è considerata favorevole;");
                table.legend.AddField("Sfavorevole", "indica se la condizione è considerata sfavorevole;");
                table.legend.AddField("Principale", "indica se la condizione è considerata principale.");
                table.legend.style = "StileLegend";
            }
            return table;
        }

        /// <summary>
        /// An iterator that yields one table per load combination. Nothing runs until the caller
        /// enumerates it, and each table is built when it is requested. Only the first table gets
        /// the title and the legend.
        /// </summary>
        private IEnumerable<Table> TablesCombinazioniNonSismiche()
        {
            int cols = 4;
            bool first = true;
            Table table;
            IEnumerable<LoadCombination> loadCombinations = _model.Collections.GetLoadCombinations();
            foreach (LoadCombination loadCombination in loadCombinations)
            {
                // Tables after the first get an empty title, so in the report they read as
                // continuations of the first one.
                table = CreateTab(cols, first ? "Combinazioni di carico" : "", "StileTab", "TitoloTab");
                AddMainColumn(ref table, new string[] { "Nome", "Schema", "Condizione di carico", "Coefficiente" });
                // The conditions are fetched again for each combination. They are used only to
                // find the condition whose Name equals a coefficient column name.
                SortedList<int, LoadCondition> loadConditions = _model.Collections.GetLoadConditions();
                // Coefficient is a DataTable with one row per scheme. Its columns hold the
                // coefficients per load condition plus bookkeeping columns found by name,
                // "Position" and "Schema".
                for (int i = 0; i < loadCombination.Coefficient.Rows.Count; i++)
                {
                    // Column 0 and the last three columns are skipped, and the columns in between
                    // are read as load conditions. For example, a table of 7 columns gives j = 1,
                    // 2, 3.
                    for (int j = 1; j < loadCombination.Coefficient.Columns.Count - 3; j++)
                    {
                        DataColumn dataColumn = loadCombination.Coefficient.Columns[j];
                        // Only scheme rows whose Position is at most 1 produce output. The cell
                        // must hold a boxed int, because the unboxing cast accepts no other type.
                        if ((int)loadCombination.Coefficient.Rows[i][loadCombination.Coefficient.Columns["Position"].Ordinal] <= 1)
                        {
                            // Each condition cell of the DataTable holds a
                            // CombinationCoefficientData object, which is converted into a number
                            // below.
                            CombinationCoefficientData combinationCoefficientData = (CombinationCoefficientData)loadCombination.Coefficient.Rows[i][j];
                            // Each output row is one combination, scheme and load condition, so a
                            // combination with two schemes and three conditions gives six rows.
                            SetRow(ref table, new object[]
                            {
                                loadCombination.Name,
                                loadCombination.Coefficient.Rows[i][loadCombination.Coefficient.Columns["Schema"].Ordinal],
                                dataColumn.ColumnName,
                                LoadTemplateManager.GetCoefficient(loadConditions.FirstOrDefault((KeyValuePair<int, LoadCondition> x) => x.Value.Name == dataColumn.ColumnName).Value, combinationCoefficientData)
                            });
                        }
                    }
                }
                // The non-short-circuit & evaluates both booleans, which gives the same result
                // here as &&. The legend is attached to the first table only.
                if (this.showReportLegend & first)
                {
                    table.legend.AddField("Nome", "nome della combinazione di carico;");
                    table.legend.AddField("Schema", "nome dello schema associato alla combinazione di carico;");
                    table.legend.AddField("Condizione di carico", "nome della condizione di carico da combinare all'interno della combinazione di carico;");
                    table.legend.AddField("Coefficiente", "valore del coefficiente di combinazione per la condizione di carico indicata.");
                    table.legend.style = "StileLegend";
                }
                // first is cleared before the yield, so the next table requested gets neither a
                // title nor a legend.
                first = false;
                yield return table;
            }
        }

        /// <summary>
        /// Builds a table of the load items that make up the selected vehicle load template, topped
        /// by a heading row with the template's name, description and dynamic coefficient.
        /// </summary>
        private Table TableVehicleLoadPath()
        {
            int cols = 12;
            Table table = CreateTab(cols, "Parametri del convoglio", "StileTab", "TitoloTab");
            AddMainColumn(ref table, new string[] { "Item", "Condizione", "Destinazione", "Direzione", "X", "Y", "L", "W", "Valore", "Ψ" + Sub("0"), "Ψ" + Sub("1"), "Ψ" + Sub("2") });
            // Positions and footprint sizes are Len, and the load value is ForcePerSurface, all in
            // UnitsKNm. The name columns and the Ψ factors have no unit.
            AddUnitsColumn(ref table, new object[] { null, null, null, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.ForcePerSurface, null, null, null }, SetUnitSetColumn(UnitsKNm, cols));
            // Counts the rows written, so the progress bar can report how far the loop has got.
            int count = 0;
            // The selected vehicle load name is looked up by the index stored in
            // _definition.VehicleLoad.
            string vehicleLoadName = _definition.VehicleLoads[_definition.VehicleLoad];
            // The template is matched when its name is contained in the selected string, so when
            // several VehicleLoad templates match, the first in Templates.Values order wins. First
            // throws when none matches, and the cast requires a LoadTemplate.
            LoadTemplate loadTemplate = (LoadTemplate)_model.Collections.Templates.Values.Where((TemplateBase x) => x.PurposeType == PurposeTypeEnum.VehicleLoad && vehicleLoadName.Contains(x.Name)).First();
            // The progress bar is started with the total item count before any rows are written.
            reportManager.OnProgressBar(true, count, loadTemplate.LoadtemplateItemList.Count(), "");
            // The heading row passes a single value, which becomes a single cell.
            Row row = SetRow(ref table, new object[] { loadTemplate.Name + " - " + loadTemplate.Description + " - Φ = " + loadTemplate.DynamicCoefficient.ToString() });
            // The first cell spans all 12 columns, so the heading stretches across the table. The
            // remaining span entries match the column count.
            SetColSpanDataRow(ref row, new int[] { cols, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 });
            foreach (LoadTemplateItem item in loadTemplate.LoadtemplateItemList.Values)
            {
                // The destination shows "Custom" when the item's destination id is not a key in
                // CombinationCoefficients. A negative Ψ is shown as "-", so a Ψ1 of -1 appears as
                // "-" while 0 is printed as a number.
                object[] data = new object[] { item.Name, _model.Collections.LoadConditions[item.IdLoadCondition].Name, _model.Collections.CombinationCoefficients.ContainsKey(item.IdUseDestination) ? _model.Collections.CombinationCoefficients[item.IdUseDestination].Name : "Custom", item.LoadDirection, item.X, item.Y, item.Length, item.Width, item.LoadValue, (item.Psi0 >= 0f) ? item.Psi0 : "-", (item.Psi1 >= 0f) ? item.Psi1 : "-", (item.Psi2 >= 0f) ? item.Psi2 : "-" };
                SetRow(ref table, data);
                // The pre-increment makes the last update report count equal to the total, which
                // marks the bar as complete.
                reportManager.OnProgressBar(false, ++count, loadTemplate.LoadtemplateItemList.Count(), "");
            }
            if (this.showReportLegend)
            {
                // Table legend
                table.legend.AddField("Item", "identificativo delle voci di carico del carico viaggiante;");
                table.legend.AddField("Condizione", "condizione di carico delle voci di carico;");
                table.legend.AddField("Destinazione", "destinazione d'uso delle voci di carico;");
                table.legend.AddField("Direzione", "direzione del carico viaggiante nel riferimento globale;");
                table.legend.AddField("X, Y", "posizione delle voci di carico rispetto al baricentro del veicolo;");
                table.legend.AddField("L, W", "dimensioni dell'impronta delle voci di carico (0,0 - carico concentrato);");
                table.legend.AddField("Valore", "intensità delle voci di carico;");
                table.legend.AddField("Ψ" + Sub("0") + ", Ψ" + Sub("1") + ", Ψ" + Sub("2"), "coefficienti di combinazione delle voci di carico.");
                table.legend.style = "StileLegend";
            }
            return table;
        }
    }
}
