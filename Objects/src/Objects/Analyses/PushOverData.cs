/*
 * Holds the arrays U and F and a scalar W. It turns them into Excel rows: three float columns from
 * GetExcelHeaders, and one row per index from GetExcelValues.
 */
using ExcelLibrary.Excel;
using System;
using System.Collections.Generic;

namespace Objects.Analyses
{
    public class PushOverData
    {
        double[] _U;
        double[] _F;
        
        double _W;
        public double W { get { return _W; } set { _W = value; } }
        public double[] F { get { return _F; } set { _F = value; } }
        public double[] U { get { return _U; } set { _U = value; } }
        public PushOverData(double[] u, double[] f, double w)
        {
            // The arrays are kept by reference, so later changes the caller makes to them show up
            // here.
            _U = u;
            _F = f;
            _W = w;
        }

        public static List<ExcelHeader> GetExcelHeaders()
        {
            return new List<ExcelHeader>()
            {
                    new ExcelHeader("U_cm",UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                    new ExcelHeader("F_kN",UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
                    new ExcelHeader("λ",UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float),
            };
        }
        public List<object> GetExcelValues(int i)
        {
            // The values follow the header order. U and F need more than i elements, and F[i]/W
            // uses double division, so W of zero gives infinity or NaN. For example, F[i]=50 and
            // W=200 give 0.25.
            return new List<object>()
            {
                U[i], F[i], F[i]/W
            };

        }

    }
}
