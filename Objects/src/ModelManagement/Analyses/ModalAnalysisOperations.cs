/*
 * Builds the header row, the units row and one value row per mode for an Excel table of modal
 * analysis results. The three lists line up column for column across nineteen columns. The second
 * group of Mass headers carries percent units and percentage values, and the last three columns
 * hold running totals. GetExcelValuesResponse must be called once per mode, in order, with the
 * same MassSum_pcent array so the totals accumulate.
 */
using ExcelLibrary.Excel;
using Objects.ElementStates;
using Objects.Others;
using System.Collections.Generic;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using static UtilityLibrary.Units.UnitsManagement;

namespace ModelManagement.Analyses
{
    public static class ModalAnalysisOperations
    {
        public static List<ExcelHeader> GetExcelHeadersResponse()
        {
            List<ExcelHeader> li = new List<ExcelHeader>();
            li.Add(new ExcelHeader("Analysis", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("Tn", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("fn", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("Wn", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("GammaX", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("GammaY", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("GammaZ", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("MassTotX", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("MassTotY", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("MassTotZ", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("MassX", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("MassY", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("MassZ", ExcelHeaderTypeEnum.String));
            // These repeat the names above, but the units row and the values show that this group
            // holds the percentage of mass per direction, not kilograms.
            li.Add(new ExcelHeader("MassX", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("MassY", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("MassZ", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("SumMassX", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("SumMassY", ExcelHeaderTypeEnum.String));
            li.Add(new ExcelHeader("SumMassZ", ExcelHeaderTypeEnum.String));
            return li;
        }

        public static List<object> GetExcelHeadersDimensionResponse()
        {
            List<object> li = new List<object>();
            li.Add(DefaultValues.Unitless);
            li.Add("s");
            li.Add("Hz");
            li.Add("rad/s");
            li.Add(DefaultValues.Unitless);
            li.Add(DefaultValues.Unitless);
            li.Add(DefaultValues.Unitless);
            li.Add("kg");
            li.Add("kg");
            li.Add("kg");
            li.Add("kg");
            li.Add("kg");
            li.Add("kg");
            li.Add("%");
            li.Add("%");
            li.Add("%");
            li.Add("%");
            li.Add("%");
            li.Add("%");
            return li;
        }

        public static List<object> GetExcelValuesResponse(TableItem item, ModalValues ModalVal,
            ref double[] MassSum_pcent)
        {
            List<object> li = new List<object>();
            li.Add(item.Name);
            li.Add(ModalVal.Tn);
            li.Add(ModalVal.Fn);
            li.Add(ModalVal.Wn);
            li.Add(ModalVal.Gammax);
            li.Add(ModalVal.Gammay);
            li.Add(ModalVal.Gammaz);
            // Total and modal masses are multiplied by 100000 before output, and the units row
            // labels these six columns kg.
            li.Add(ModalVal.MtotX * 100000d);
            li.Add(ModalVal.MtotY * 100000d);
            li.Add(ModalVal.MtotZ * 100000d);
            li.Add(ModalVal.Massax * 100000d);
            li.Add(ModalVal.Massay * 100000d);
            li.Add(ModalVal.Massaz * 100000d);
            li.Add(ModalVal.Mx_pcent);
            li.Add(ModalVal.My_pcent);
            li.Add(ModalVal.Mz_pcent);

            // The caller passes null for the first mode. The new array starts at zero, and through
            // ref the caller keeps it for the following rows.
            if (MassSum_pcent == null)
            {
                MassSum_pcent = new double[3];
            }

            // Cumulative sum: with Mx_pcent of 60 for the first mode and 25 for the second,
            // SumMassX reads 60 and then 85. The same array must be reset to null before starting
            // another analysis, or its totals carry over.
            MassSum_pcent[0] += ModalVal.Mx_pcent;
            MassSum_pcent[1] += ModalVal.My_pcent;
            MassSum_pcent[2] += ModalVal.Mz_pcent;

            li.Add(MassSum_pcent[0]);
            li.Add(MassSum_pcent[1]);
            li.Add(MassSum_pcent[2]);

            return li;
        }
    }
}
