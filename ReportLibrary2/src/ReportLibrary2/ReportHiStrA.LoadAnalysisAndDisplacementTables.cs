/*
 * Builds the report tables for load conditions, load combinations, analysis settings, model
 * points, solver parameters and node and quad displacements. The Tables* iterators check
 * `tableselected` and the matching item count, then yield the builder's table lazily, so nothing
 * is built until the caller enumerates them. Each builder follows one sequence: CreateTab with a
 * fixed column count, one or two header rows from AddMainColumn with optional row and column
 * spans, an optional unit row, then one SetRow per model item. Progress goes through
 * `reportManager.OnProgressBar`, first with true and 0, then with false and a running count. When
 * `showReportLegend` is set, a legend describing the columns is appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ModelLibrary;
using Objects.Object;
using Objects.Template;
using ReportBase;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using CommonObjectManagement;
using TeltaZo;
using UtilityLibrary;
using Objects.Analyses;
using Objects.Loads;
using Objects;

namespace ReportLibrary2
{
	internal partial class ReportHiStrA : ReportBase.ReportBase
	{
		#region JointOutput
		/// <summary>
		/// Yields at most one table. When the model's current node group is empty, the flat table
		/// of every node is built; otherwise the grouped table is built.
		/// </summary>
		private IEnumerable<ReportBase.Table> TablesNodeOutput()
		{
			if (tableselected.Contains(ReportTableEnum.NodeDispl) && NodeCount > 0) yield return _model.currentNodesGroup.Count() == 0 ? NodesDispl() : NodesDisplGroup();
		}

		#endregion
		#region LoadCondition

		/// <summary>
		/// Each table needs both its entry in `tableselected` and a nonzero count, and the order of
		/// these checks sets the order of the tables in the report.
		/// </summary>
		private IEnumerable<ReportBase.Table> TablesLoads()
		{
			if (tableselected.Contains(ReportTableEnum.Arealoads) && AreaLoadCount > 0) yield return TableAreaLoad();
			if (tableselected.Contains(ReportTableEnum.LineLoads) && LineLoadCount > 0) yield return TableLineLoad();
			if (tableselected.Contains(ReportTableEnum.PointLoads) && PointLoadCount > 0) yield return TablePointLoad();
			if (tableselected.Contains(ReportTableEnum.VehicleLoads) && VehicleLoadCount > 0) yield return TableVehicleLoad();
			if (tableselected.Contains(ReportTableEnum.LoadConditions) && LoadConditionCount > 0) yield return TableLoadCondition();
			if (tableselected.Contains(ReportTableEnum.LoadsCombinations) && LoadCombinationCount > 0) yield return TableLoadCombination();
		}
		/// <summary>
		/// Writes one row per load condition, in the order of the LoadConditions collection's
		/// values.
		/// </summary>
		private ReportBase.Table TableLoadCondition()
		{
			var columnCount = 14; //property count
			var t = CreateTab(columnCount, "Condizioni di carico", "StileTab", "TitoloTab");
			// The fourteen header names must stay in step with the fourteen cells built for each
			// row and with `columnCount`.
			AddMainColumn(ref t, new[] { "Nome", "Descrizione", "γ" + Sub("Fav_EQU"), "γ" + Sub("Fav_GEO"), "γ" + Sub("Fav_STR"), "γ" + Sub("Unfav_EQU"), "γ" + Sub("Unfav_GEO"), "γ" + Sub("Unfav_STR"), "M" + Sub("X"), "M" + Sub("Y"), "M" + Sub("Z"), "Main", "Type", "Fav-Sfav" });
			int count = 0;
			reportManager.OnProgressBar(true, count, LoadConditionCount, "");
			foreach (var item in _model.Collections.LoadConditions.Values)
			{
				// The last cell combines two flags: both set gives "F/U", only favourable gives
				// "F", only unfavourable gives "U", and neither gives an empty cell. The Type cell
				// is the name of the ActionTables entry keyed by `item.Action`.
				object[] row = new object[] { item.Name, item.Description, item.GammaFavEQU, item.GammaFavGEO, item.GammaFavSTR, item.GammaUnfavEQU, item.GammaUnfavGEO, item.GammaUnfavSTR, item.MassInDirX, item.MassInDirY, item.MassInDirZ, item.isMainLoad, _model.Collections.ActionTables[item.Action].Name, item.isFavourable? item.isUnFavourable ? "F/U" : "F" : item.isUnFavourable ? "U" : "" };
				SetRow(ref t, row);
				// `count += 1` passes the already incremented value, so with three conditions the
				// calls report 1, 2 and 3 of 3.
				reportManager.OnProgressBar(false, count += 1, LoadConditionCount, "");
			}
			if (showReportLegend)
			{
				t.legend.AddField("Nome", "identificativo della condizione di carico;");
				t.legend.AddField("Descrizione", "descrizione della condizione di carico;");
				t.legend.AddField("γ" + Sub("Fav_EQU"), "coefficiente parziale di sicurezza in condizione favorevole per le verifiche di equilibrio;");
				t.legend.AddField("γ" + Sub("Fav_GEO"), "coefficiente parziale di sicurezza in condizione favorevole per le verifiche geotecniche;");
				t.legend.AddField("γ" + Sub("Fav_STR"), "coefficiente parziale di sicurezza in condizione favorevole per le verifiche strutturali;");
				t.legend.AddField("γ" + Sub("Unfav_EQU"), "coefficiente parziale di sicurezza in condizione sfavorevole per le verifiche di equilibrio;");
				t.legend.AddField("γ" + Sub("Unfav_GEO"), "coefficiente parziale di sicurezza in condizione sfavorevole per le verifiche geotecniche;");
				t.legend.AddField("γ" + Sub("Unfav_STR"), "coefficiente parziale di sicurezza in condizione sfavorevole per le verifiche strutturali;");
				t.legend.AddField("M" + Sub("X") + ", M" + Sub("Y") + ", M" + Sub("Z"), "coefficienti di massa nelle direzioni X, Y e Z nel riferimento globale;");
				t.legend.AddField("Main", "indica se la condizione è principale ai fini delle combinazioni di carico;");
				t.legend.AddField("Type", "tipologia della condizione di carico;");
				t.legend.AddField("Fav-Sfav", "indica se la condizione è favorevole (F), sfavorevole (U) o entrambe (F/U).");
				t.legend.style = "StileLegend";
			}
			return t;
		}
		/// <summary>
		/// Builds two header rows and one data row per sub-combination. Each load condition has its
		/// own coefficient column, so the table grows in width with the number of conditions.
		/// </summary>
		private ReportBase.Table TableLoadCombination()
		{
			// Four fixed columns (name, description, type, sub-combination) plus one per load
			// condition. For example, three conditions give seven columns.
			var columnCount = 4 + LoadConditionCount;//property count
			SortedList<int, LoadCondition> LoadConditions = _model.Collections.LoadConditions;
			var t = CreateTab(columnCount, "Combinazioni di carico", "StileTab", "TitoloTab");
			// The first header row has the four fixed names plus a group title. The blanks added
			// below pad it to `columnCount`: with three conditions, 5 + 2 = 7 names.
			List<string> columnNames1 = new List<string>(new[] { "Nome", "Descrizione", "Tipo", "SubCombo", "Condizioni di carico" });
			for (int i = 0; i < LoadConditionCount - 1; i++)
			{
				columnNames1.Add("");
			}
			AddMainColumn(ref t, columnNames1.ToArray());
			// The four fixed headers span both header rows, and the group title spans every
			// condition column.
			SetRowSpanHeader(ref t, new[] { 2, 2, 2, 2 });
			SetColSpanHeader(ref t, new[] { 1, 1, 1, 1, LoadConditionCount });
			// The four blank cells fall under the fixed headers that were spanned from the row
			// above.
			List<string> columnNames2 = new List<string>(new[] { "", "", "", "" });
			// columnCount - 4 equals LoadConditionCount, so this walks the sorted conditions in key order,
			// the same order the coefficient cells are added below; the two loops must stay
			// aligned or values land under the wrong names.
			for (int i = 0; i < columnCount - 4; i++)//cioè count loadcondition
			{
				// `LoadConditions` is a SortedList, so its Values are indexed in key order. This
				// is the same order that the inner foreach below follows when it adds the
				// coefficient cells.
				columnNames2.Add(LoadConditions.Values[i].Name);
			}
			AddMainColumn(ref t, columnNames2.ToArray());
			
			int count = 0;
			reportManager.OnProgressBar(true, count, LoadCombinationCount, "");
			foreach (var item in _model.Collections.LoadCombinations.Values)
			{
				// isFirstRow marks the first sub-combination row of a combination. Only that row carries
				// name, description and limit state, with a row span equal to the sub-combination
				// count, so the merged cells cover the following rows; later rows put empty cells
				// in those positions and span 1.
				var isFirstRow = true;
				// Each combination gets as many rows as it has sub-combinations, and the SubCombo
				// cell numbers them from 1.
				var subCombinationCount = item.NumSubCombination();
				for (int i = 0; i < subCombinationCount; i++)
				{
					var row = new List<object>(new object[] { isFirstRow ? item.Name : "", isFirstRow ? item.Description : "",isFirstRow? LimitStateMethods.LimitStateEnumToLimitStateString(item.LimitState) : "", i + 1 });
					var mergedRows = new List<int>(new int[] { isFirstRow ? subCombinationCount : 1, isFirstRow ? subCombinationCount : 1, isFirstRow ? subCombinationCount : 1, 1 });

					foreach (var loadCondition in LoadConditions.Values)
					{
						// The coefficient for sub-combination i is read from row i of the
						// combination's Coefficient table, using the load condition's name as the
						// column key.
						var coefficientData = (CombinationCoefficientData)item.Coefficient.Rows[i][loadCondition.Name];
						var coefficient = LoadTemplateManager.GetCoefficient(loadCondition, coefficientData);
						// Text with "Psi" is formatted in two steps. First, the character after
						// the first "i" is replaced with its subscript; then "Psi" becomes "Ψ".
						// The order matters, because once "Psi" is replaced there is no "i" left
						// to find. Example: "1.5*Psi0" has its '0' subscripted and then reads
						// "1.5*Ψ" followed by a subscript 0.
						if (coefficient.Contains("Psi"))
						{
							var i2 = coefficient.IndexOf("i");
							coefficient = StringUti.ReplaceAt(coefficient, i2 + 1, 1, Sub(coefficient[i2 + 1].ToString()));
							coefficient = coefficient.Replace("Psi", "Ψ");
						}
						row.Add(coefficient);
						mergedRows.Add(1);
					}
					// SetRow returns the row's style, and the span array is applied to it. The
					// span array has one entry per cell, so the fixed spans and the 1s added per
					// condition add up to `columnCount`.
					var rowStyle = SetRow(ref t, row.ToArray());
					SetRowSpanDataRow(ref rowStyle, mergedRows.ToArray());
					isFirstRow = false;
				}
				reportManager.OnProgressBar(false, count += 1, LoadCombinationCount, "");
			}
			if (showReportLegend)
			{
				t.legend.AddField("Nome", "identificativo della combinazione di carico;");
				t.legend.AddField("Descrizione", "descrizione della combinazione di carico;");
				t.legend.AddField("Tipo", "tipologia della combinazione di carico;");
				t.legend.AddField("SubCombo", "identificativo della sotto-combinazione generata al variare della posizione del carico viaggiante;");
				t.legend.AddField("Condizioni di carico", "coefficienti moltiplicativi delle condizioni di carico all'interno della combinazione (γ*Ψ).");
				t.legend.style = "StileLegend";
			}
			return t;
		}
		#endregion
		#region Analysis

		/// <summary>
		/// The solver parameters table only needs to be selected; unlike the other two, it is not
		/// gated on a count.
		/// </summary>
		private IEnumerable<ReportBase.Table> TablesAnalysis()
		{
			if (tableselected.Contains(ReportTableEnum.AnalysisDefinition) && AnalysisCount > 0) yield return TableAnalysis();
			if (tableselected.Contains(ReportTableEnum.ModelJoint) && ModeljointCount > 0) yield return TableModelPoint();
			if (tableselected.Contains(ReportTableEnum.SolverParameters)) yield return TableSolverParameters();
		}
		/// <summary>
		/// Writes one row per analysis. Linked analyses, combinations and model points are looked
		/// up by the keys the analysis holds.
		/// </summary>
		private ReportBase.Table TableAnalysis()
		{
			var columnCount = 9; //property count
			var t = CreateTab(columnCount, "Parametri delle Analisi", "StileTab", "TitoloTab");
			AddMainColumn(ref t, new[] { "Nome", "Descrizione", "Base", "Combinazione", "Tipo", "Direzione", "Control point", "Distribuzione", "Stato" });
			int count = 0;
			reportManager.OnProgressBar(true, count, AnalysisCount, "");
			var LoadCombinations = _model.Collections.LoadCombinations;
			foreach (Analysis item in _model.Collections.Analyses.Values)
			{
				// The Base and Combinazione cells show "-" when the referenced key is absent. For
				// Tipo, the seismic flag is tested before the modal type, so a seismic analysis
				// always reads "Sismica". Stato uses `States[1]`, whose short codes are listed in
				// the legend.
				object[] row = new object[] { item.Name, item.Description, _model.Collections.Analyses.ContainsKey(item.InitialAnalysisKey) ? _model.Collections.Analyses[item.InitialAnalysisKey].Name : "-", LoadCombinations.ContainsKey(item.LoadCombinationKey) ? LoadCombinations[item.LoadCombinationKey].Name : "-", item.IsSeismic ? "Sismica" : item.AnalysisTypeEnum == TypeAnalysisEnum.Modal ? "Modale" : "Non Sismica", item.GetDirectionAsString(), _model.Collections.ModelPoints[item.MasterPoint], item.TypeLoadDistribution, item.States[1].AnalysisStateToString(false)};
				SetRow(ref t, row);
				reportManager.OnProgressBar(false, count += 1, AnalysisCount, "");
			}
			if (showReportLegend)
			{
				t.legend.AddField("Nome", "identificativo dell'analisi;");
				t.legend.AddField("Descrizione", "descrizione dell'analisi;");
				t.legend.AddField("Base", "analisi di partenza riferimento per l'analisi corrente;");
				t.legend.AddField("Combinazione", "combinazione di carico adottata;");
				t.legend.AddField("Tipo", "tipologia di analisi (Sismica, Non sismica, Modale);");
				t.legend.AddField("Direzione", "direzione dell'analisi;");
				t.legend.AddField("Control point", "punto di controllo dell'analisi;");
				t.legend.AddField("Distribuzione", "tipologia di distribuzione di carico adottata;");
				t.legend.AddTitle("Stato", Alignment.Justified);
				t.legend.AddField(" E", "eseguita e completata;");
				t.legend.AddField(" I", "eseguita ma non completata;");
				t.legend.AddField(" NS", "non avviata;");
				t.legend.AddField(" NR", "da non eseguire;");
				t.legend.AddField(" NE", "non eseguita.");
				t.legend.style = "StileLegend";
			}
			return t;
		}
		/// <summary>
		/// Writes every model point once for every analysis, so the rows are analyses times points.
		/// For example, two analyses and five points give ten rows, and each analysis name is a
		/// merged cell spanning five rows.
		/// </summary>
		private ReportBase.Table TableModelPoint()
		{
			var columnCount = 6; //property count
			var t = CreateTab(columnCount, "Model Points", "StileTab", "TitoloTab");
			AddMainColumn(ref t, new[] { "Analisi", "Id", "Attivo", "Elemento", "Posizione", "Info"});
			foreach (Analysis analysis in _model.Collections.Analyses.Values)
			{
				// The counter and progress bar restart for each analysis and run up to
				// `ModeljointCount`.
				int count = 0;
				reportManager.OnProgressBar(true, count, ModeljointCount, "");
				// Only the first point row of each analysis carries the analysis name. The empty
				// cells on the following rows sit under its row span.
				var isFirstRow = true;
				foreach (ModelPoint point in _model.Collections.ModelPoints.Collection.Values)
				{
					// Attivo is "Si" or "No" from the analysis's ActiveModelPoints, or "-" when
					// the point has no entry there. For node points whose description is longer
					// than the prefix "Point in (<point>). ", Info shows the description with that
					// prefix removed; otherwise it shows "-". For example, "Point in (<point>).
					// top" becomes "top".
					object[] row = new object[] { isFirstRow ? analysis.Name : "", point.Key,
								analysis.ActiveModelPoints.ContainsKey(point.Key) ? analysis.ActiveModelPoints[point.Key] ? "Si" : "No" : "-", point.GetElement(), point.GetPosition() + " at " + point.Point.ToString(), point.elementType == ElementTypeEnum.Node && point.Description.Length > ("Point in (" + point.Point.ToString() + "). ").Length ? point.Description.Replace("Point in (" + point.Point.ToString() + "). ", "") :"-"};

					var rowStyle = SetRow(ref t, row);
					// The analysis-name cell spans one row for every model point, matching the
					// rows written under the analysis.
					SetRowSpanDataRow(ref rowStyle, new[] { isFirstRow ? _model.Collections.ModelPoints.Collection.Count : 1, 1, 1, 1, 1, 1 });
					isFirstRow = false;
					reportManager.OnProgressBar(false, count += 1, ModeljointCount, "");
				}
			}
			if (showReportLegend)
			{
				t.legend.AddField("Nome", "identificativo dell'analisi;");
				t.legend.AddField("Id", "identificativo del model point;");
				t.legend.AddField("Attivo", "indica se il model point è attivo per l'analisi corrente;");
				t.legend.AddField("Elemento", "elemento a cui appartiene il model point;");
				t.legend.AddField("Posizione", "tipologia e coordinate del model point;");
				t.legend.AddField("Info", "informazioni sul model point.");
				t.legend.style = "StileLegend";
			}
			return t;
		}
		/// <summary>
		/// Writes one row of sixteen cells per analysis. Modal analyses fill only a few cells, and
		/// the other analyses fill the control, iteration-strategy, convergence and load-function
		/// groups.
		/// </summary>
		private ReportBase.Table TableSolverParameters()
		{
			var columnCount = 16; //property count
			var t = CreateTab(columnCount, "Parametri del solutore", "StileTab", "TitoloTab");
			// The first header row holds the group titles. Analisi and Funzione di carico span
			// both header rows. Control spans 3 columns, iteration strategy spans 8 and
			// convergence spans 3; the empty names are the cells these spans cover.
			AddMainColumn(ref t, new[] { "Analisi", "Parametri di Controllo", "", "", "Strategia di Iterazione", "", "", "", "", "", "", "", "Criterio di convergenza", "", "", "Funzione di carico" });
			SetColSpanHeader(ref t, new[] { 1, 3, 1, 1, 8, 1, 1, 1, 1, 1, 1, 1, 3, 1, 1, 1 });
			AddMainColumn(ref t, new[] { "", "Tipo", "Carico", "Disp", "Met_Integr", "Met_Num", "Max_Iter", "Line Search", "Tol", "LS_Max_Iter", "η" + Sub("max"), "η" + Sub("min"), "Tol", "Disp" + Sub("max"), "Tipo", "" });
			SetRowSpanHeader(ref t, new[] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2 });
			// Units apply only to the Carico column (Acceleration) and to the two displacement
			// columns (length), all expressed in `UnitsKNcm`.
			var unitNames = new object[] { null, null, DimensionalFigureEnum.Acceleration, DimensionalFigureEnum.Len, null, null, null, null, null, null, null, null, null, DimensionalFigureEnum.Len, null, null };
			AddUnitsColumn(ref t, unitNames, SetUnitSetColumn(UnitsKNcm, columnCount));
			int count = 0;
			reportManager.OnProgressBar(true, count, AnalysisCount, "");
			foreach (Analysis item in _model.Collections.Analyses.Values)
			{
				// Every row starts as the analysis name followed by fifteen "-" placeholders.
				// Modal analyses keep this array and overwrite only three positions.
				object[] row = new object[] { item.Name, "-", "-", "-", "-", "-", "-", "-", "-", "-", "-", "-", "-", "-", "-", "-" };
				if (item.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
				{
					// Every LoadFunctionItem whose `loadFunctionKey` matches the analysis's key is
					// appended as "(pseudoTime;multiplier) " in collection order. With no match,
					// the cell stays an empty string.
					string loadFunction = "";
					foreach (LoadFunctionItem loadFunctionItem in _model.Collections.LoadFunctionItems.Values)
					{
						if (loadFunctionItem.loadFunctionKey == item.LoadFunctionKey)
						{
							loadFunction += "(" + loadFunctionItem.pseudoTime + ";" + loadFunctionItem.multiplier + ") ";
						}
					}

					// By default the five line-search cells are "-". They are replaced with the
					// method text, tolerance, maximum iterations and the η bounds only when the
					// method's text contains "LineSearch".
					object[] trailingCells = new object[] { "-", "-", "-", "-", "-", item.ConvergenceTolerance, item.maxU, item.ConvergenceCriteria, loadFunction };
					if (ReflectUti.ToText(item.Method).Contains("LineSearch"))
					{
						trailingCells = new object[] { item.GetMethodToString(false), item.LineSearchTolerance, item.LineSearchMaxIterations, item.LineSearchMaxEta, item.LineSearchMinEta, item.ConvergenceTolerance, item.maxU, item.ConvergenceCriteria, loadFunction };

					}

					// For non-modal analyses the row is rebuilt as seven control and strategy
					// cells plus the nine cells in trailingCells, which makes 16 cells to match columnCount. Force
					// control shows the load multiplier and "-" for displacement; displacement
					// control does the reverse.
					row = Enumerable.Concat(new object[] { item.Name, item.ForceControl ? "F" : "S", item.ForceControl ? item.Mult : "-", item.ForceControl ? "-" : item.TargetDisplacement, item.IntegrationMethod, ReflectUti.ToText(item.Method).Contains("Standard") ? "Standard NR" : "Modified NR", item.MaxIterations }, trailingCells).ToArray();
				}
				else
				{
					// The indices are those of Max_Iter (6), the convergence Tol (12) and the
					// convergence Tipo (14) in the sixteen-column layout.
					row[6] = item.MaxIterations;
					row[12] = item.ConvergenceTolerance;
					// Any criterion other than Frquency is shown as "Eigenvector".
					row[14] = item.ModalConvergenceCriteria == ModalConvergenceCriteriaEnum.Frquency ? "Frequency" : "Eigenvector";
				}


				// The row is added only after both branches have finished, so the modal and
				// non-modal rows go through the same SetRow and progress step.
				SetRow(ref t, row);
				reportManager.OnProgressBar(false, count += 1, AnalysisCount, "");
			}
			if (showReportLegend)
			{
				t.legend.AddField("Analisi", "identificativo dell'analisi;");
				t.legend.AddTitle("Parametri di Controllo", Alignment.Justified);
				t.legend.AddField(" Tipo", "metodo di controllo (F=Forza - S=Spostamento);");
				t.legend.AddField(" Carico", "percentuale di carico da adottare nel caso di analisi a controllo di forza;");
				t.legend.AddField(" Disp", "spostamento target da adottare nel caso di analisi a controllo di spostamento;");
				t.legend.AddTitle("Strategia di Iterazione", Alignment.Justified);
				t.legend.AddField(" Met_Integr", "metodo di integrazione adottato (Arc Length, Load Control);");
				t.legend.AddField(" Met_Num", "metodo numerico di iterazione tra Standard o Modified Newton Raphson (NR);");
				t.legend.AddField(" Max_Iter", "massimo numero di iterazioni nel passo;");
				t.legend.AddField(" Line Search", "tipologia di Line search adottata;");
				t.legend.AddField(" Tol", "tolleranza adottata nella strategia di Line search;");
				t.legend.AddField(" LS_Max_Iter", "massimo numero di iterazioni impostato nella strategia di Line search;");
				t.legend.AddField(" η" + Sub("max"), "massimo valore del parametro η impostato nella strategia di Line search;");
				t.legend.AddField(" η" + Sub("min"), "minimo valore del parametro η impostato nella strategia di Line search;");
				t.legend.AddTitle("Criterio di convergenza", Alignment.Justified);
				t.legend.AddField(" Tol", "tolleranza per la convergenza nel passo;");
				t.legend.AddField(" Disp" + Sub("max"), "massimo spostamento ammesso;");
				t.legend.AddField(" Tipo", "tipologia di strategia di convergenza (Forza-Spostamento-Lavoro, Frequenza-Autovettori);");
				t.legend.AddField("Funzione di carico", "elenco dei punti in coordinate (PseudoTempo; Moltiplicatore) definite per la funzione di carico adottata.");
				t.legend.style = "StileLegend";
			}
			return t;
		}
		#endregion 
		#region Templates

		private IEnumerable<ReportBase.Table> TablesTemplates()
		{
			return null;
		}

		#endregion
		#region OutOfPlane

		private IEnumerable<ReportBase.Table> TablesOutOfPlane()
		{
			return null;
		}

		#endregion

        #region NodesDispl

        /// <summary>
        /// Writes one row per node in the Nodes collection. Each displacement comes from
        /// GetDisplacements through the `p` vector, which is reused and overwritten on each pass.
        /// </summary>
        ReportBase.Table NodesDispl()
		{
			var columnCount = 4; //property count
			var t = CreateTab(columnCount, "Spostamenti dei Nodi", "StileTab", "TitoloTab");
			AddMainColumn(ref t, new[] { "Nodo", "Ux", "Uy", "Uz" });
			var unitNames = new object[] { null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len };
			// All four columns are formatted with `UnitsNmm`, so the displacements are shown in
			// that unit set.
			UnitSet[] unitSets = new[] { UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm };
			AddUnitsColumn(ref t, unitNames, unitSets);
			int count = 0;
			reportManager.OnProgressBar(true, count, _model.Collections.Nodes.Count, "");
			Vector3 p = new Vector3();
			foreach (var item in _model.Collections.Nodes.Collection.Values)
			{
				ModelManagement.GeometryElementsOperations.NodeOperations.GetDisplacements(_model.Collections, item, out p);
				SetRow(ref t, new object[] { item.Key, p.X, p.Y, p.Z });
				reportManager.OnProgressBar(false, count += 1, _model.Collections.Nodes.Count, "");
			}
			if (showReportLegend)
			{
				t.legend.AddField("Nodo", "identificativo del Nodo corrente;");
				t.legend.AddField("Ux", "spostamento del Nodo lungo la direzione X globale;");
				t.legend.AddField("Uy", "spostamento del Nodo lungo la direzione Y globale;");
				t.legend.AddField("Uz", "spostamento del Nodo lungo la direzione Z globale.");
				t.legend.style = "StileLegend";
			}
			// This is the only table in this set of builders that sets `multiColumns`, here to 3.
			t.multiColumns = 3;
			return t;
		}

		/// <summary>
		/// Walks the current node group. Only groups whose first element key is of type Node are
		/// written, and each key in such a group is looked up in the Nodes collection.
		/// </summary>
		Table NodesDisplGroup()
		{
			var columnCount = 6; //property count
			var t = CreateTab(columnCount, "Spostamenti dei Nodi", "StileTab", "TitoloTab");
			AddMainColumn(ref t, new[] { "Group", "Nodo", "Coordinate", "Ux", "Uy", "Uz" });
			var unitNames = new object[] { null, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len };
			// The Coordinate column gets `UnitsNcm`, while the displacement columns use
			// `UnitsNmm`.
			UnitSet[] unitSets = new[] { UnitsNmm, UnitsNmm, UnitsNcm, UnitsNmm, UnitsNmm, UnitsNmm };

			AddUnitsColumn(ref t, unitNames, unitSets);
			int count = 0;
			reportManager.OnProgressBar(true, count, _model.currentNodesGroup.Count, "");
			Node n;
			Vector3 p = new Vector3();
			foreach (var item in _model.currentNodesGroup)
			{
				if (item.ElementKeys[0].Value == ElementTypeEnum.Node)
				{
					// `first` is a member, not a local. It is reset for each group so that only
					// the group's first row gets the Group cell spanning all of that group's keys.
					// For example, a group of four nodes gives one Group cell covering four rows.
					first = true;
					foreach (var key in item.ElementKeys)
					{
						n = _model.Collections.Nodes.Collection[key.Key];
						ModelManagement.GeometryElementsOperations.NodeOperations.GetDisplacements(_model.Collections, n, out p);
						// The coordinate cell is the point's ToString text, so it is not converted
						// through a unit column.
						Row r = SetRow(ref t, new object[] { item.Name, n.Key, n.Point.ToString(), p.X, p.Y, p.Z });
						if (first) SetRowSpanDataRow(ref r, new[] { item.ElementKeys.Count(), 1, 1, 1, 1, 1 });
						first = false;
					}
				}
			}
			reportManager.OnProgressBar(false, count += 1, _model.currentNodesGroup.Count, "");
			if (showReportLegend)
			{
				t.legend.AddField("Group", "identificativo del Gruppo di appartenenza del Nodo corrente;");
				t.legend.AddField("Nodo", "identificativo del Nodo corrente;");
				t.legend.AddField("Coordinate", "coordinate del Nodo corrente;");
				t.legend.AddField("Ux", "spostamento del Nodo lungo la direzione X globale;");
				t.legend.AddField("Uy", "spostamento del Nodo lungo la direzione Y globale;");
				t.legend.AddField("Uz", "spostamento del Nodo lungo la direzione Z globale.");
				t.legend.style = "StileLegend";
			}
			return t;
		}




		#endregion
		#region QuadsGDispl

		/// <summary>
		/// Writes one row per quad with its six values `U1` to `U6`. The unit row treats the first
		/// three as lengths and the last three as angles, matching the translation and rotation
		/// headers.
		/// </summary>
		ReportBase.Table QuadsGDispl()
		{
			var columnCount = 7; //property count
			var t = CreateTab(columnCount, "Spostamenti Baricentro Quad", "StileTab", "TitoloTab");
			AddMainColumn(ref t, new[] { "Quad", "Ux", "Uy", "Uz", "Rx", "Ry", "Rz" });
			var unitNames = new object[] { null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Angle, DimensionalFigureEnum.Angle, DimensionalFigureEnum.Angle };
			UnitSet[] unitSets = new[] { UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm };
			AddUnitsColumn(ref t, unitNames, unitSets);
			int count = 0;
			reportManager.OnProgressBar(true, count, _model.Collections.Quads.Count, "");
			
			foreach (var item in _model.Collections.Quads.Values)
			{
				SetRow(ref t, new object[] { item.Key, item.U1, item.U2, item.U3, item.U4, item.U5, item.U6 });
				reportManager.OnProgressBar(false, count += 1, _model.Collections.Quads.Count, "");
			}
			if (showReportLegend)
			{
				t.legend.AddField("Quad", "identificativo Quad corrente;");
				t.legend.AddField("Ux", "spostamento del baricentro lungo la direzione X globale;");
				t.legend.AddField("Uy", "spostamento del baricentro lungo la direzione Y globale;");
				t.legend.AddField("Uz", "spostamento del baricentro lungo la direzione Z globale;");
				t.legend.AddField("Rx", "rotazione del baricentro intorno all'asse X globale;");
				t.legend.AddField("Ry", "rotazione del baricentro intorno all'asse Y globale;");
				t.legend.AddField("Rz", "rotazione del baricentro intorno all'asse Z globale.");
				t.legend.style = "StileLegend";
			}
			return t;
		}
		#endregion
		#region QuadsNodeDispl

		/// <summary>
		/// Writes a row only for quads whose `getNodes` returns exactly four nodes. Other quads are
		/// skipped but still advance the progress count. Each row has the quad key followed by four
		/// blocks of node id and u, v, w displacements.
		/// </summary>
		ReportBase.Table QuadsNodeDispl()
		{
			var columnCount = 17; //property count
			var t = CreateTab(columnCount, "Spostamenti nodi Quad", "StileTab", "TitoloTab");
			AddMainColumn(ref t, new[] { "Quad", "Nodo 1", "", "", "", "Nodo 2", "", "", "", "Nodp 3", "", "", "", "Nodp 4", "", "", "" });
			// Each node title spans its four columns (id and three displacements). The Quad header
			// spans both header rows, as set below.
			SetColSpanHeader(ref t, new[] { 1, 4, 1, 1, 1, 4, 1, 1, 1, 4, 1, 1, 1, 4, 1, 1, 1 });
			AddMainColumn(ref t, new[] { "", "Id", "u", "v", "w", "Id", "u", "v", "w", "Id", "u", "v", "w", "Id", "u", "v", "w" });
			SetRowSpanHeader(ref t, new[] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 });
			var unitNames = new object[] { null, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, null, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len, DimensionalFigureEnum.Len };
			UnitSet[] unitSets = new[] { UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm, UnitsNmm };
			AddUnitsColumn(ref t, unitNames, unitSets);
			int count = 0;
			reportManager.OnProgressBar(true, count, _model.Collections.Quads.Count, "");
			foreach (var q in _model.Collections.Quads.Values)
			{
				var nodes = q.getNodes();
				if (nodes.Count == 4)
				{
					// `nodePoints` collects the current position of each of the four nodes in the
					// order `getNodes` returned them.
					Vector3[] nodePoints = new Vector3[4], d = new Vector3[4];
					for (int i = 0; i < 4; i++)
					{
						nodePoints[i] = nodes[i].Point;
					}

					// Displacements are taken at factor 1 from the current node positions, in the
					// same order as the returned nodes, so d[i] belongs to nodes[i].
					d = q.DisplacementsCurrent(1f, nodePoints);

					// The cell order must match the header: key, then id, X, Y, Z for nodes 0 to
					// 3, which makes seventeen cells to equal `columnCount`.
					SetRow(ref t, new object[] { q.Key, nodes[0].Key, d[0].X, d[0].Y, d[0].Z, nodes[1].Key, d[1].X, d[1].Y, d[1].Z, nodes[2].Key, d[2].X, d[2].Y, d[2].Z, nodes[3].Key, d[3].X, d[3].Y, d[3].Z });
				}
				reportManager.OnProgressBar(false, count += 1, _model.Collections.Quads.Count, "");
			}
			if (showReportLegend)
			{
				t.legend.AddField("Quad", "identificativo Quad corrente;");
				// The legend gives one generic "Nodo i" block instead of repeating the id, u, v
				// and w fields for each of the four nodes.
				t.legend.AddTitle("Nodo i", Alignment.Justified);
				t.legend.AddField(" Id", "identificativo nodo i-esimo;");
				t.legend.AddField(" u", "spostamento del nodo lungo la direzione X globale;");
				t.legend.AddField(" v", "spostamento del nodo lungo la direzione Y globale;");
				t.legend.AddField(" w", "spostamento del nodo lungo la direzione Z globale.");
				t.legend.style = "StileLegend";
			}
			return t;
		}
		#endregion

	}
}
