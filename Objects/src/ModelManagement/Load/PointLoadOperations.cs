/*
 * Builds the spreadsheet rows that export point-load items of a load template. One method gives
 * ten column headers, another gives ten unit labels for those columns, and a third turns one
 * template item into ten cell values in the same order. The three lists line up only by position,
 * so adding or moving a column means changing all three together. Cell values come from the
 * template, the item, and two lookup lists keyed by id that the caller passes in.
 */
using ExcelLibrary.Excel;
using Objects.Loads;
using System.Collections.Generic;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace ModelManagement.Load
{
    public static class PointLoadOperations
    {
        /// <summary>
        /// Every header is typed as a string, including Val and the Psi columns, even though Psi
        /// cells can hold numbers.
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
        /// Only the seventh entry, under Val, carries a unit, since that cell holds a converted
        /// force and the other columns have no dimension.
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
                "kN",
                "",
                "",
                ""
            };
        }

        /// <summary>
        /// The collections parameter is not read. LoadConditions must contain item.IdLoadCondition
        /// or its indexer throws KeyNotFoundException.
        /// </summary>
        public static List<object> GetExcelInputValues(ModelLibrary.Collections collections, LoadTemplate lt, LoadTemplateItem item, SortedList<int, CombinationCoefficient> CombCoeffList, SortedList<int, LoadCondition> LoadConditions)
        {
            //lettura UM
            UnitsManagement.GetUnitSetByUnitSetEnum((UnitSetEnum)3);
            // The value cell is converted with the unit set looked up for this enum value.
            var forceUnitSet = (UnitSetEnum)5;
            var forceUnit = UnitsManagement.GetUnitSetByUnitSetEnum(forceUnitSet);

            List<object> values = new List<object>();
            values.Add(lt.Name);
            values.Add(lt.Description);
            values.Add(item.Name);
            values.Add(LoadConditions[item.IdLoadCondition].Name);
            // A destination id that is missing from the combination coefficients is written as the
            // label "Custom" instead of throwing.
            if (CombCoeffList.ContainsKey(item.IdUseDestination))
                values.Add(CombCoeffList[item.IdUseDestination].Name);
            else
                values.Add("Custom");
            // The direction is written as its enum name. The value that follows is text built by
            // the unit set, which fits its string-typed header.
            values.Add($"{item.LoadDirection.ToString()}");

            //feature:#430: scrittura del valore.
            values.Add($"{forceUnit.ConvertFromBaseToString(item.LoadValue, DimensionalFigureEnum.Force,false, 2,"F")}");

            // A negative Psi is written as "-", while zero or above is written as the number, so
            // one column can mix numbers and strings.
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
