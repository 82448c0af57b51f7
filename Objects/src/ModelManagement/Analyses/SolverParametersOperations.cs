/*
 * Builds the Excel input table for analysis solver parameters: a ten-column header row, a matching
 * units row and one value row per analysis. Each value row ends with the analysis's load function,
 * written as text from the matching load function points.
 */
using ExcelLibrary.Excel;
using ModelLibrary;
using Objects.Analyses;
using System.Collections.Generic;
using UtilityLibrary.Tipi;

namespace ModelManagement.Analyses
{
    public static class SolverParametersOperations
    {
        public static List<ExcelHeader> GetExcelHeadersInput()
        {
            return new List<ExcelHeader>
            {
                new ExcelHeader("Name", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Load_Control", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Rate_of_Load", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Target_Displacement", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Control_Point", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Convergence_Tolerance", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Max_Iteration", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Max_Iteration_LineSearch", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Solution_Method", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Load_Function", ExcelHeaderTypeEnum.String)
            };
        }

        /// <summary>
        /// Entries follow the header order. Only Target_Displacement carries a unit, cm, and the
        /// other cells are blank.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionInput()
        {
            return new List<object>
            {
                "",
                "",
                "",
                "cm",
                "",
                "",
                "",
                "",
                "",
                ""
            };
        }

        public static List<object> GetExcelInputValues(
            Collections collections,
            Analysis m,
            SortedList<int, Analysis> Analysis,
            SortedList<int, LoadFunctionItem> LoadFunctionItems)
        {
            List<object> li = new List<object>();
            // A null analysis yields an empty row. Otherwise the row holds ten values in header
            // order.
            if (m != null)
            {
                li.Add(m.Name);
                li.Add(m.ForceControl);
                li.Add(m.Mult);
                li.Add(m.TargetDisplacement);

                // A control point of 0 means none is set and is written as "-". Any other key is
                // looked up in the model points and written through ToString.
                if (m.GetControlPoint() != 0)
                {
                    li.Add(collections.ModelPoints.Get(m.GetControlPoint()).ToString());
                }
                else
                {
                    li.Add("-");
                }

                li.Add(m.ConvergenceTolerance);
                li.Add(m.MaxIterations);
                li.Add(m.LineSearchMaxIterations);
                li.Add(m.Method);

                string loadFunctionStr = "";
                // Collects every point whose load function key matches the analysis, in the list's
                // key order, as "(pseudoTime;multiplier) " with a trailing space. For points (0,
                // 0) and (1, 1), the cell reads "(0;0) (1;1) ". With no matching points, the cell
                // is left empty.
                foreach (LoadFunctionItem lfp in LoadFunctionItems.Values)
                {
                    if (lfp.loadFunctionKey == m.LoadFunctionKey)
                    {
                        loadFunctionStr += "(" + lfp.pseudoTime.ToString() + ";" + lfp.multiplier.ToString() + ") ";
                    }
                }
                li.Add(loadFunctionStr);
            }
            return li;
        }
    }
}
