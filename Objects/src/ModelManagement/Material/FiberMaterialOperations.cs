/*
 * Computes post-peak fiber parameters from fracture energy and builds the fiber material's Excel
 * header, unit and value rows. The four fracture-energy methods first divide the energy by a
 * length h and then apply a closed form; the tension and compression variants share the same
 * formula. The row methods follow a position-matched pattern: header names, unit labels and values
 * line up by index. The result is one data row per FiberMaterial template and an empty list
 * otherwise.
 */
using System;
using System.Collections.Generic;
using ExcelLibrary.Excel;
using ModelLibrary;
using ModelManagement.Material;
using Objects.Material;
using Objects.Template;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace ModelManagement.Material
{
    /// <summary>
    /// A stateless static helper; each method works only on its arguments.
    /// </summary>
    public static class FiberMaterialOperations
    {
        /// <summary>
        /// Divides Gt by h, then returns -0.5·fyt²·E/(Gt·E − fyt²). For example, E=30000, fyt=3,
        /// Gt=0.1 and h=10 give Gt=0.01, a denominator of 300−9=291 and Ett ≈ −463.9. The result is
        /// negative whenever Gt·E exceeds fyt². When the two are equal, float division yields an
        /// infinity rather than an exception.
        /// </summary>
        public static float GetEttFromEnergyFracture(float E, float fyt, float Gt, float h)
        {
            Gt = Gt / h;
            float Ett = -0.5f * (fyt * fyt * E) / (Gt * E - fyt * fyt);
            return Ett;
        }
        /// <summary>
        /// Compression counterpart of GetEttFromEnergyFracture with the same formula applied to fyc
        /// and Gc, so the same numbers give the same −463.9.
        /// </summary>
        public static float GetEtcFromEnergyFracture(float E, float fyc, float Gc, float h)
        {
            Gc = Gc / h;
            float Etc = -0.5f * (fyc * fyc * E) / (Gc * E - fyc * fyc);
            return Etc;
        }

        /// <summary>
        /// After the same division of Gt by h, returns Dt = 2·Gt·E/fyt² − 1. With E=30000, fyt=3,
        /// Gt=0.1 and h=10 this is 2·300/9 − 1 ≈ 65.67. A zero fyt produces an infinity or NaN, not
        /// an exception.
        /// </summary>
        public static float GetDuctilityTractionFromEnergyFracture(float E, float fyt, float Gt, float h)
        {
            Gt = Gt / h;
            float Dt = 2 * (Gt * E) / (fyt * fyt) - 1;
            return Dt;
        }
        /// <summary>
        /// Same formula for compression, using fyc and Gc.
        /// </summary>
        public static float GetDuctilityCompressionFromEnergyFracture(float E, float fyc, float Gc, float h)
        {
            Gc = Gc / h;
            float Dc = 2 * (Gc * E) / (fyc * fyc) - 1;
            return Dc;
        }
        /// <summary>
        /// 18 header columns. GetExcelInputValues fills the first column, titled Id, with the
        /// material's Name, and fills FrictionRatio with Mu.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersInput()
        {
            return new List<ExcelHeader>()
            {
                new ExcelHeader("Id", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Description", ExcelHeaderTypeEnum.String),
                new ExcelHeader("ConstitutiveLawFiber", ExcelHeaderTypeEnum.String),
                new ExcelHeader("ConstitutiveLawDebonding", ExcelHeaderTypeEnum.String),
                new ExcelHeader("ConstitutiveLawDelamination", ExcelHeaderTypeEnum.String),
                new ExcelHeader("W", ExcelHeaderTypeEnum.String),
                new ExcelHeader("E", ExcelHeaderTypeEnum.String),
                new ExcelHeader("SigmaF", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Ductility", ExcelHeaderTypeEnum.String),                        
                new ExcelHeader("Kn", ExcelHeaderTypeEnum.String),
                new ExcelHeader("SigmaT", ExcelHeaderTypeEnum.String),                  
                new ExcelHeader("Gt", ExcelHeaderTypeEnum.String),       
                new ExcelHeader("SigmaC", ExcelHeaderTypeEnum.String),             
                new ExcelHeader("Gc", ExcelHeaderTypeEnum.String), 
                new ExcelHeader("Gs", ExcelHeaderTypeEnum.String),
                new ExcelHeader("c", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Ks", ExcelHeaderTypeEnum.String),
                new ExcelHeader("FrictionRatio", ExcelHeaderTypeEnum.String)
            };
        }

        /// <summary>
        /// Unit labels for the fiber headers. They are empty for the text and constitutive-law
        /// columns, Ductility and FrictionRatio, and are N-mm labels with exponent -3, -2 or -1
        /// elsewhere.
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
                "kNm" + UnitSet.GetApex(-3),
                "Nmm" + UnitSet.GetApex(-2),
                "Nmm" + UnitSet.GetApex(-2),
                "",
                "Nmm" + UnitSet.GetApex(-3),
                "Nmm" + UnitSet.GetApex(-2),
                "Nmm" + UnitSet.GetApex(-1),
                "Nmm" + UnitSet.GetApex(-2),
                "Nmm" + UnitSet.GetApex(-1),
                "Nmm" + UnitSet.GetApex(-1),
                "Nmm" + UnitSet.GetApex(-2),
                "Nmm" + UnitSet.GetApex(-3),
                ""
            };
        }

        /// <summary>
        /// Writes one fiber row only when the template's purpose is FiberMaterial and it casts to
        /// FiberMaterial; otherwise it returns an empty list. The order of the Add calls must match
        /// GetExcelHeadersInput.
        /// </summary>
        public static List<object> GetExcelInputValues(Collections collections, TemplateBase t)
        {
            // Gamma is converted with the kN-m set; every other numeric value uses the N-mm set.
            UnitSet usFo = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_m_s_deg);
            UnitSet usOn = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_mm_s_deg);
            UnitSet usLo = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_m_s_deg);
            List<object> excel = new List<object>();
            //MAT - Fiber
            if (t.PurposeType == PurposeTypeEnum.FiberMaterial)
            {
                FiberMaterial fiberMaterial = t as FiberMaterial;
                if (fiberMaterial != null)
                        {
                    excel.Add(fiberMaterial.Name);
                    excel.Add(fiberMaterial.Description);
                    // The three constitutive-law properties are added as they are, without unit
                    // conversion.
                    excel.Add(fiberMaterial.ConstitutiveLawFiber);
                    excel.Add(fiberMaterial.ConstitutiveLawDebonding);
                    excel.Add(fiberMaterial.ConstitutiveLawDelamination);
                    excel.Add(usFo.ConvertFromBase(fiberMaterial.Gamma, DimensionalFigureEnum.ForcePerVolume));
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.E, DimensionalFigureEnum.ForcePerSurface));
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.SigmaF, DimensionalFigureEnum.ForcePerSurface));
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.Ductility, DimensionalFigureEnum.Pure));
                    // The dimension passed to ConvertFromBase and the label in the dimension row
                    // are maintained separately, so changing the unit of a column means editing
                    // both places by hand.
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.Kn, DimensionalFigureEnum.Force));
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.SigmaT, DimensionalFigureEnum.ForcePerSurface));
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.Gt, DimensionalFigureEnum.Moment));
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.SigmaC, DimensionalFigureEnum.ForcePerSurface));
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.Gc, DimensionalFigureEnum.Moment));
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.Gs, DimensionalFigureEnum.Moment));
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.c, DimensionalFigureEnum.ForcePerSurface));
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.Ks, DimensionalFigureEnum.Force));
                    // Mu fills the FrictionRatio column and is converted as Pure.
                    excel.Add(usOn.ConvertFromBase(fiberMaterial.Mu, DimensionalFigureEnum.Pure));
                }
            }//MAT - Fiber
            // Empty when the template is not a fiber material; otherwise the full 18-cell row.
            return excel;
        }
    }
}
