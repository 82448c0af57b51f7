/*
 * Exports load combinations in two shapes: spreadsheet rows (a header list plus one value row per
 * sub-combination index) and a DataTable with one row per sub-combination of every combination. In
 * both, the fixed columns are followed by one column, or column pair, per load condition taken
 * from LoadConditions.Values in key order. The header method and the value method must therefore
 * receive the same condition list for the cells to line up. Each combination's Coefficient table
 * is read by row index and by condition name. A condition with no column there counts as the
 * number 0, and non-numeric coefficients are resolved through the load template manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.Windows;

using UtilityLibrary;
using ResourcesManager;
using ExcelLibrary.Excel;
using Objects.Loads;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using Objects.Template;
using ModelLibrary;
using Objects;

namespace ModelManagement.Load
{
    public static class LoadCombinationOperations
    {
        #region Static Methods


        /// <summary>
        /// Lettura dell'intestazione per la lista
        /// </summary>
        /// <returns>Lista di intestazioni per le combinazioni di carico</returns>
        public static List<ExcelHeader> GetExcelHeadersInput(SortedList<int, LoadCondition> LoadConditions) {
            List<ExcelHeader> CompleteList = new List<ExcelHeader>();
            CompleteList.Add(new ExcelHeader("Id", ExcelHeaderTypeEnum.String));
            CompleteList.Add(new ExcelHeader("Description", ExcelHeaderTypeEnum.String));
            CompleteList.Add(new ExcelHeader("Type", ExcelHeaderTypeEnum.String));
            CompleteList.Add(new ExcelHeader("SubCombo", ExcelHeaderTypeEnum.String));
            // Condition names become header text with spaces turned into underscores and a
            // trailing underscore appended, e.g. "Dead Load" becomes "Dead_Load_".
            foreach (Objects.Loads.LoadCondition lc in LoadConditions.Values)
                CompleteList.Add(new ExcelHeader(lc.Name.Replace(" ", "_") + "_", ExcelHeaderTypeEnum.String));

            return CompleteList;
        }

        /// <summary>
        /// Lista delle perole associate ad una lista di oggetti
        /// </summary>
        /// <returns>Lista di parole associate alle proprietapi dell'oggetto in input</returns>
        public static List<object> GetExcelInputValues(Collections collections, LoadCombination combo, SortedList<int, Objects.Loads.LoadCondition> LoadConditions, int ii) {
            List<object> CompleteList = new List<object>();
            // A null combination yields an empty list rather than a row of blank cells.
            if (combo != null) {
                CompleteList.Add(combo.Name);
                CompleteList.Add(combo.Description);
                CompleteList.Add(LimitStateMethods.LimitStateEnumToLimitStateString(combo.LimitState));
                // ii selects one row of the combination's Coefficient table, i.e. one
                // sub-combination; it must be a valid row index or the row access throws.
                CompleteList.Add(combo.Coefficient.Rows[ii]["SubComboName"].ToString());
                foreach (Objects.Loads.LoadCondition lc in LoadConditions.Values) {
                    Objects.Loads.CombinationCoefficientData combCoef;
                    if (combo.Coefficient.Columns.Contains(lc.Name))
                        combCoef = (CombinationCoefficientData)combo.Coefficient.Rows[ii][lc.Name];
                    else
                        combCoef = new CombinationCoefficientData(TypeDataEnum.Number, 0, TypeDataEnum.Number);

                    // Numeric coefficients are written as stored; any other type is turned into a
                    // value by GetCoefficient from the condition and the coefficient data.
                    if (combCoef.TypeData == TypeDataEnum.Number)
                        CompleteList.Add(combCoef.Value);
                    else {
                        CompleteList.Add(CommonObjectManagement.LoadTemplateManager.GetCoefficient(lc, combCoef));
                    }
                }
            }
            return CompleteList;
        }


        public static System.Data.DataTable GetDataTableLoadCombinations(SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions) {
            System.Data.DataTable CompleteTable = new System.Data.DataTable("LoadCombination");
            // Column order is Key, Name, SubComboName and Type, then a pair for each condition.
            // The first column of the pair is the condition name, holding the coefficient's data
            // type; the second is that name plus "_Value", holding its value. Two conditions with
            // the same name make Columns.Add throw DuplicateNameException.
            CompleteTable.Columns.Add("Key", typeof(int));
            CompleteTable.Columns.Add("Name", typeof(string));
            CompleteTable.Columns.Add("SubComboName", typeof(string));

            System.Data.DataColumn c = new System.Data.DataColumn("Type", typeof(string));
            c.ReadOnly = false;
            CompleteTable.Columns.Add(c);

            System.Data.DataRow dr;
            foreach (Objects.Loads.LoadCondition item in LoadConditions.Values) {
                CompleteTable.Columns.Add(item.Name, typeof(string));
                CompleteTable.Columns.Add(item.Name + "_Value", typeof(string));
            }
            foreach (LoadCombination combo in LoadCombinations.Values) {
                int NumSubCombo = combo.NumSubCombination();
                // One table row is added per sub-combination, reading row i of Coefficient for
                // each i below NumSubCombination(). A combination reporting zero sub-combinations
                // adds no rows.
                for (int i = 0; i < NumSubCombo; i++) {
                    dr = CompleteTable.NewRow();
                    dr["Key"] = combo.Key;
                    dr["Name"] = combo.Name;
                    dr["Type"] = LimitStateMethods.LimitStateEnumToLimitStateString(combo.LimitState);
                    dr["SubComboName"] = combo.Coefficient.Rows[i]["SubComboName"].ToString();
                    foreach (Objects.Loads.LoadCondition item in LoadConditions.Values) {
                        Objects.Loads.CombinationCoefficientData combCoef;
                        if (combo.Coefficient.Columns.Contains(item.Name))
                            combCoef = (CombinationCoefficientData)combo.Coefficient.Rows[i][item.Name];
                        else
                            combCoef = new CombinationCoefficientData(TypeDataEnum.Number, 0, TypeDataEnum.Number);
                        dr[item.Name] = combCoef.TypeData.ToString();
                        if (combCoef.TypeData == TypeDataEnum.Number)
                            dr[item.Name + "_Value"] = combCoef.Value.ToString().Replace(",", ".");
                        else {
                            dr[item.Name + "_Value"] = CommonObjectManagement.LoadTemplateManager.GetCoefficient(item, combCoef);
                        }
                    }
                    CompleteTable.Rows.Add(dr);
                }
            }
            dr = null;
            return CompleteTable;
        }
        #endregion
    }
}
