/*
 * Produces the header row, units row and per-step value rows of an Excel table of pushover
 * results. The columns are analysis name, load factor, force, and then one displacement column per
 * model point. The header and units rows both iterate the same model point collection, so they
 * stay the same length.
 */
using ExcelLibrary.Excel;
using System.Collections.Generic;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using static UtilityLibrary.Units.UnitsManagement;

namespace ModelManagement.Analyses
{
    public static class PushoverOperations
    {
        public static List<ExcelHeader> GetExcelHeadersResponse(ModelLibrary.Collections collections)
        {
            List<ExcelHeader> li = new List<ExcelHeader>();
            li.Add(new ExcelHeader("Analysis", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("λ", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("F", ExcelHeaderTypeEnum.String));

            foreach (Objects.Analyses.ModelPoint mp in collections.ModelPoints.Collection.Values)
            {
                li.Add(new ExcelHeader("U" + mp.Key.ToString(), ExcelHeaderTypeEnum.String));
            }

            return li;
        }

        /// <summary>
        /// Symbols come from the default unit set, matching the conversion applied to the values.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionResponse(ModelLibrary.Collections collections)
        {
            string sF = UnitSetDefault
                .GetSymbol(DimensionalFigureEnum.Force);

            string sL = UnitSetDefault
                .GetSymbol(DimensionalFigureEnum.Len);

            List<object> li = new List<object>();
            li.Add(DefaultValues.Unitless);
            li.Add(DefaultValues.Unitless);
            li.Add(sF);

            foreach (Objects.Analyses.ModelPoint mp in collections.ModelPoints.Collection.Values)
            {
                li.Add(sL);
            }

            return li;
        }

        /// <summary>
        /// Builds row i of the curve. Cb may be null, which writes "-" for the load factor. F and U
        /// are read at index i and converted from base units.
        /// </summary>
        public static List<object> GetExcelResponseValues(
            string analysisName,
            int i,
            double[] Cb,
            double[] F,
            double[,] U)
        {
            List<object> li = new List<object>();
            li.Add(analysisName);

            if (Cb != null)
            {
                li.Add(Cb[i]);
            }
            else
            {
                li.Add("-");
            }

            li.Add(UnitSetDefault.ConvertFromBase(F[i],
                DimensionalFigureEnum.Force));
            // U's second dimension sets the number of displacement columns. It must equal the
            // model point count for the row to line up with the headers.
            for (int j = 0; j < U.GetLength(1); j++)
            {
                li.Add(UnitSetDefault.ConvertFromBase(U[i, j],
                    DimensionalFigureEnum.Len));
            }

            return li;
        }
    }
}
