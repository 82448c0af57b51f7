/*
 * Exports a second kind of template load item to spreadsheet rows. It uses the same ten headers
 * and the same ten-value row as the point-load export, with unit labels that line up by position.
 * Each row takes the template name and description, the item name, and the load condition name. It
 * then adds the destination name or "Custom", the direction, the converted value, and three Psi
 * cells.
 */
using ExcelLibrary.Excel;
using Objects.Loads;
using System.Collections.Generic;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace ModelManagement.Load
{
    /// <summary>
    /// Same row layout as point loads, but the value is converted and labelled as a force per
    /// volume.
    /// </summary>
    public static class VaultLoadOperations
    {
        /// <summary>
        /// Every header is typed as a string, including the Psi columns, which can receive numbers.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersInput()
        {
            return new List<ExcelHeader>()
            {
                new ExcelHeader("Name", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Description", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Item", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Condition", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Destination", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Direction", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Val", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Psi0", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Psi1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Psi2", ExcelHeaderTypeEnum.String),
            };
        }

        /// <summary>
        /// The Val label joins "kNm" with the apex text for -3, which gives kN per cubic metre. The
        /// other nine entries are empty because those columns carry no dimension.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionInput()
        {
            return new List<object>()
            {
                "",
                "",
                "",
                "",
                "",
                "",
                "kNm" + UnitSet.GetApex(-3),
                "",
                "",
                ""
            };
        }

        /// <summary>
        /// The collections parameter is not read. An item whose IdLoadCondition is missing from
        /// LoadConditions makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static List<object> GetExcelInputValues(ModelLibrary.Collections collections, LoadTemplate lt, LoadTemplateItem item, SortedList<int, CombinationCoefficient> CombCoeffList, SortedList<int, LoadCondition> LoadConditions)
        {
            //lettura UM
            UnitsManagement.GetUnitSetByUnitSetEnum((UnitSetEnum)3);
            // This is the same unit set the point-load export uses. Only the DimensionalFigureEnum
            // passed at conversion differs.
            var forceUnitSet = (UnitSetEnum)5;
            var forceUnit = UnitsManagement.GetUnitSetByUnitSetEnum(forceUnitSet);

            List<object> values = new List<object>();
            values.Add(lt.Name);
            values.Add(lt.Description);
            values.Add(item.Name);
            values.Add(LoadConditions[item.IdLoadCondition].Name);
            // Destination ids that are not found fall back to the label "Custom", so the row
            // always keeps ten cells.
            if (CombCoeffList.ContainsKey(item.IdUseDestination))
                values.Add(CombCoeffList[item.IdUseDestination].Name);
            else
                values.Add("Custom");
            values.Add($"{item.LoadDirection.ToString()}");

            //feature:#430: scrittura del valore.
            values.Add($"{forceUnit.ConvertFromBaseToString(item.LoadValue, DimensionalFigureEnum.ForcePerVolume, false, 2,"F")}");

            // Each Psi is checked on its own, so for example Psi0 = 0.7 and Psi1 = -1 give the
            // cells 0.7 and "-".
            if (item.Psi0 >= 0)
                values.Add(item.Psi0);
            else
                values.Add("-");

            if (item.Psi1 >= 0)
                values.Add(item.Psi1);
            else
                values.Add("-");

            if (item.Psi2 >= 0)
                values.Add(item.Psi2);
            else
                values.Add("-");

            return values;
        }
    }
}
