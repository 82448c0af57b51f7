/*
 * Builds the three parallel pieces of a spreadsheet export of area loads: ten column headers, ten
 * matching unit labels, and one ten-cell value row per load template item. The lists are
 * positional, so cell k of a value row sits under header k and unit label k. Adding, removing or
 * reordering a column therefore means changing all three methods together. Each value row takes
 * the template's name and description, then resolves the item's condition and use destination
 * through the two sorted lists passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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

namespace ModelManagement.Load {
    /// <summary>
    /// Elaborazioni sulle strutture Excel
    /// </summary>
    public static class AreaLoadOperations {
        #region Static Methods


        /// <summary>
        /// Lettura dell'intestazione per la lista
        /// </summary>
        /// <returns>Lista di intestazioni per i carichi superficiali</returns>
        public static List<ExcelHeader> GetExcelHeadersInput() {
            return new List<ExcelHeader>(){ new ExcelHeader("Name", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Description", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Item", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Condition", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Destination", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Direction",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Val",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Psi0",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Psi1",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Psi2",ExcelHeaderTypeEnum.String)};
        }

        /// <summary>
        /// Lettura delle unità di misura delle intestazioni
        /// </summary>
        /// <returns>Lista delle unità di misura delle intestazioni</returns>
        public static List<object> GetExcelHeadersDimensionInput() {
            // Only the seventh entry, under the Val column, carries a unit label; the other
            // entries are empty strings so the list stays ten long like the headers.
            return new List<object>(){  "" ,
                    "",
                    "",
                    "",
                    "",
                    "",
                    "kNm" + UnitSet.GetApex(-2),
                    "",
                    "",
                    ""};
        }


        /// <summary>
        /// Lista delle perole associate ad una lista di oggetti
        /// </summary>
        /// <returns>Lista di parole associate alle proprietapi dell'oggetto in input</returns>
        public static List<object> GetExcelInputValues(Collections collections, LoadTemplate lt, LoadTemplateItem item, SortedList<int, Objects.Loads.CombinationCoefficient> CombCoeffList, SortedList<int, LoadCondition> LoadConditions) {
            UnitSet unitSetLoad = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_cm_s_deg);

            List<object> CompleteList = new List<object>();
            CompleteList.Add(lt.Name);
            CompleteList.Add(lt.Description);
            CompleteList.Add(item.Name);
            // The SortedList indexer throws KeyNotFoundException when the condition id is absent,
            // so every item's IdLoadCondition must be a key of LoadConditions.
            CompleteList.Add(LoadConditions[item.IdLoadCondition].Name);
            // A destination id with no entry in the coefficient list is written as the literal
            // text "Custom" instead of failing.
            if (CombCoeffList.ContainsKey(item.IdUseDestination)) {
                CompleteList.Add(CombCoeffList[item.IdUseDestination].Name);
            } else {
                CompleteList.Add("Custom");
            }

            CompleteList.Add(item.LoadDirection.ToString());
            // The stored value is converted from base units to text through the kN_cm_s_deg unit
            // set, treated as a Tension (force per area) quantity.
            CompleteList.Add(unitSetLoad.ConvertFromBaseToString(item.LoadValue, DimensionalFigureEnum.Tension));

            // A negative Psi is written as "-", while zero or positive values go in as numbers:
            // Psi0 = 0.7 gives 0.7, and Psi0 = -1 gives "-". The same test is repeated for Psi1
            // and Psi2.
            if (item.Psi0 >= 0) {
                CompleteList.Add(item.Psi0);
            } else {
                CompleteList.Add("-");
            }
            if (item.Psi1 >= 0) {
                CompleteList.Add(item.Psi1);
            } else {
                CompleteList.Add("-");
            }
            if (item.Psi2 >= 0) {
                CompleteList.Add(item.Psi2);
            } else {
                CompleteList.Add("-");
            }
            return CompleteList;
        }

        #endregion
    }
}
