/*
 * Holds the X and Y of one ZedGraph point and supplies them as an Excel row, with a matching
 * two-column header row from GetExcelHeaders.
 */
using ExcelLibrary.Excel;
using System.Collections.Generic;

namespace IDEcontrols.CustomStandard
{
    public class GraphValuesToExcel
    {
        double _x;
        double _y;

        public GraphValuesToExcel(ZedGraph.PointPair pd)
        {
            _x = pd.X;
            _y = pd.Y;
        }

        public static List<ExcelHeader> GetExcelHeaders(string Xlabel = "X", string Ylabel = "Y")
        {
            // Empty labels become lowercase "x" or "y", while the defaults are uppercase. A null
            // label is passed through unchanged.
            if(Xlabel == "")
            {
                Xlabel = "x";
            }

            if (Ylabel == "")
            {
                Ylabel = "y";
            }

            return new List<ExcelHeader>
            {
                new ExcelHeader(Xlabel),
                new ExcelHeader(Ylabel),
            };
        }

        /// <summary>
        /// Columns are in the same order as the headers: X first, then Y.
        /// </summary>
        public List<object> GetExcelValues()
        {
            return new List<object>
            {
                _x,
                _y,
            };
        }
    }
}
