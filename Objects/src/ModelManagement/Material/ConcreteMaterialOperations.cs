/*
 * Builds Excel rows that describe concrete materials for two constitutive laws, BradeviaCon1 and
 * BradeviaCon11. Each law has three methods: one returns the header names, one returns a matching
 * row of unit labels, and one returns the data row for a single template. The three lists for a
 * law line up by position, so a column is identified only by its index. Adding, removing or
 * reordering an entry in one list without the same change in the other two shifts every later
 * column. The value methods convert stored quantities out of base units into an N-mm unit set,
 * except the unit weight, which uses a kN-m set.
 */
using System;
using System.Collections.Generic;
using ExcelLibrary.Excel;
using ModelLibrary;
using Objects.Material;
using Objects.Section;
using Objects.Template;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;

namespace ModelManagement.Material
{
    /// <summary>
    /// A stateless static helper: every method builds and returns a new list on each call, so
    /// callers may change the returned lists without affecting later calls.
    /// </summary>
    public static class ConcreteMaterialOperations
    {
        /// <summary>
        /// Header row for the BradeviaCon1 law. Every column is declared as a String header type
        /// even though most cells hold numbers, and this order fixes the column order that
        /// GetExcelHeadersDimensionCon1Input and GetExcelCon1InputValues must follow.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersCon1Input()
        {
            return new List<ExcelHeader>()
            {
                new ExcelHeader("Name", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Description", ExcelHeaderTypeEnum.String),
                new ExcelHeader("W", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Ec1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Ec2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Ec1t", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Alpha", ExcelHeaderTypeEnum.String),
                new ExcelHeader("fc1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("fc2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Et1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Et2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("ft", ExcelHeaderTypeEnum.String)
            };
        }
        /// <summary>
        /// Unit-label row for GetExcelHeadersCon1Input, matched position by position. Name,
        /// Description and Alpha get empty strings, W gets the kN-m label with exponent -3, and
        /// every stiffness or strength column gets the N-mm label with exponent -2; UnitSet.GetApex
        /// supplies the exponent text.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionCon1Input()
        {
            return new List<object>()
            {
                "",
                "",
                "kNm" + UnitSet.GetApex(-3),
                "Nmm" + UnitSet.GetApex(-2),
                "Nmm" + UnitSet.GetApex(-2),
                "Nmm" + UnitSet.GetApex(-2),
                "",
                "Nmm" + UnitSet.GetApex(-2),
                "Nmm" + UnitSet.GetApex(-2),
                "Nmm" + UnitSet.GetApex(-2),
                "Nmm" + UnitSet.GetApex(-2),
                "Nmm" + UnitSet.GetApex(-2)
            };
        }

        /// <summary>
        /// Produces one data row for a BradeviaCon1 concrete material. It returns an empty list
        /// when the template's purpose is not ConcreteMaterial, when the cast yields null, or when
        /// the material uses another constitutive law. The template itself is dereferenced without
        /// a check, so a null t throws NullReferenceException.
        /// </summary>
        public static List<object> GetExcelCon1InputValues(Collections collections, TemplateBase t)
        {
            // Both unit sets are fetched on every call: the N-mm set serves all stiffness and
            // strength values, and the kN-m set serves only the unit weight, matching the labels
            // in the dimension row.
            UnitSet usOn = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_mm_s_deg);
            UnitSet usFo = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_m_s_deg);
            List<object> excel = new List<object>();
            //MAT - Concrete
            if (t.PurposeType == PurposeTypeEnum.ConcreteMaterial)
            {
                // The 'as' cast covers a template whose PurposeType says concrete but whose
                // runtime type is not ConcreteMaterial; in that case the row stays empty instead
                // of throwing.
                ConcreteMaterial concreteMaterial = t as ConcreteMaterial;
                if (concreteMaterial != null)
                    if (concreteMaterial.ConstitutiveLaw == ConstitutiveLawConcreteEnum.BradeviaCon1)
                    {
                        // Name and Description are added unconverted and fill the two text
                        // columns.
                        excel.Add(concreteMaterial.Name);
                        excel.Add(concreteMaterial.Description);
                        // Gamma goes under the "W" header and is converted as a force per volume
                        // in the kN-based set, giving a kN/m³ figure.
                        excel.Add(usFo.ConvertFromBase(concreteMaterial.Gamma, DimensionalFigureEnum.ForcePerVolume));
                        // Each ForcePerSurface value is converted by the N-mm set, which is the
                        // unit shown by the Nmm with exponent -2 label in the same column
                        // position.
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Ec1, DimensionalFigureEnum.ForcePerSurface));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Ec2, DimensionalFigureEnum.ForcePerSurface));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Ec1t, DimensionalFigureEnum.ForcePerSurface));
                        // Alpha is converted as Pure, the dimensionless figure, which agrees with
                        // the empty unit label in its column.
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Alpha, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.fc1, DimensionalFigureEnum.ForcePerSurface));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.fc2, DimensionalFigureEnum.ForcePerSurface));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Et1, DimensionalFigureEnum.ForcePerSurface));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Et2, DimensionalFigureEnum.ForcePerSurface));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.ft, DimensionalFigureEnum.ForcePerSurface));
                    }

            }
            // The result is either the full 12-cell row or an empty list, so a caller can tell a
            // non-matching template from a match by checking Count.
            return excel;
        }

        /// <summary>
        /// Header row for BradeviaCon11. After Name, Description and W, each of E, Poisson, ft, a,
        /// EpsTh and fc is followed by its variants _r2, _T1, _T2 and _T3. The row ends with seven
        /// single columns from Sc to GammaS, 40 columns in all.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersCon11Input()
        {
            return new List<ExcelHeader>()
            {
                new ExcelHeader("Name", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Description", ExcelHeaderTypeEnum.String),
                new ExcelHeader("W", ExcelHeaderTypeEnum.String),
                new ExcelHeader("E", ExcelHeaderTypeEnum.String),
                new ExcelHeader("E_r2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("E_T1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("E_T2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("E_T3", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Poisson", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Poisson_r2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Poisson_T1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Poisson_T2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Poisson_T3", ExcelHeaderTypeEnum.String),
                new ExcelHeader("ft", ExcelHeaderTypeEnum.String),
                new ExcelHeader("ft_r2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("ft_T1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("ft_T2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("ft_T3", ExcelHeaderTypeEnum.String),
                new ExcelHeader("a", ExcelHeaderTypeEnum.String),
                new ExcelHeader("a_r2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("a_T1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("a_T2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("a_T3", ExcelHeaderTypeEnum.String),
                new ExcelHeader("EpsTh", ExcelHeaderTypeEnum.String),
                new ExcelHeader("EpsTh_r2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("EpsTh_T1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("EpsTh_T2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("EpsTh_T3", ExcelHeaderTypeEnum.String),
                new ExcelHeader("fc", ExcelHeaderTypeEnum.String),
                new ExcelHeader("fc_r2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("fc_T1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("fc_T2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("fc_T3", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Sc", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Rc", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Mc", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Bc", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Bs", ExcelHeaderTypeEnum.String),
                new ExcelHeader("PhiS", ExcelHeaderTypeEnum.String),
                new ExcelHeader("GammaS", ExcelHeaderTypeEnum.String)
            };
        }
        /// <summary>
        /// Unit labels for the Con11 columns. Apart from W, only the base columns E, ft, a and fc
        /// carry the N-mm label with exponent -2. Every suffixed variant, all Poisson and EpsTh
        /// columns and the seven trailing columns are empty, which agrees with those values being
        /// converted as Pure.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionCon11Input()
        {
            return new List<object>()
            {
                "",
                "",
                "kNm" + UnitSet.GetApex(-3),
                "Nmm" + UnitSet.GetApex(-2),
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "Nmm" + UnitSet.GetApex(-2),
                "",
                "",
                "",
                "",
                "Nmm" + UnitSet.GetApex(-2),
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "Nmm" + UnitSet.GetApex(-2),
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                ""
            };
        }

        /// <summary>
        /// Uses the same matching rules and empty-list result as GetExcelCon1InputValues, but
        /// writes the row only for the BradeviaCon11 law and fills the 40 Con11 columns in header
        /// order.
        /// </summary>
        public static List<object> GetExcelCon11InputValues(Collections collections, TemplateBase t)
        {
            UnitSet usOn = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_mm_s_deg);
            UnitSet usFo = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_m_s_deg);
            List<object> excel = new List<object>();
            //MAT - Concrete
            if (t.PurposeType == PurposeTypeEnum.ConcreteMaterial)
            {
                ConcreteMaterial concreteMaterial = t as ConcreteMaterial;
                if (concreteMaterial != null)
                    if (concreteMaterial.ConstitutiveLaw == ConstitutiveLawConcreteEnum.BradeviaCon11)
                    {
                        excel.Add(concreteMaterial.Name);
                        excel.Add(concreteMaterial.Description);
                        // Unit weight converted as a force per volume in the kN-based set.
                        excel.Add(usFo.ConvertFromBase(concreteMaterial.Gamma, DimensionalFigureEnum.ForcePerVolume));
                        // Each base quantity that has a unit (E here, then ft, a and fc below) is
                        // converted as ForcePerSurface, while the variants that follow it are
                        // converted as Pure, the same figure used for every empty-labelled column.
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.E, DimensionalFigureEnum.ForcePerSurface));                 

                        // The variants follow their base value in the order _r2, _T1, _T2, _T3, as
                        // in the header list. Nothing keys these cells by name, so swapping two of
                        // these lines would silently put values under the wrong headers.
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.E_r2, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.E_T1, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.E_T2, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.E_T3, DimensionalFigureEnum.Pure));

                        // Poisson and all four of its variants are dimensionless, so the whole
                        // group is converted as Pure.
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Poisson, DimensionalFigureEnum.Pure));

                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Poisson_r2, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Poisson_T1, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Poisson_T2, DimensionalFigureEnum.Pure));

                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Poisson_T3, DimensionalFigureEnum.Pure));

                        // ft starts a new group: the base value gets the N-mm stress conversion
                        // and its four variants stay Pure.
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.ft, DimensionalFigureEnum.ForcePerSurface));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.ft_r2, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.ft_T1, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.ft_T2, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.ft_T3, DimensionalFigureEnum.Pure));

                        // Parameter a is converted as ForcePerSurface, consistent with its Nmm
                        // label with exponent -2 in the dimension row.
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.a, DimensionalFigureEnum.ForcePerSurface));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.a_r2, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.a_T1, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.a_T2, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.a_T3, DimensionalFigureEnum.Pure));

                        // EpsTh and every one of its variants are converted as Pure and have empty
                        // unit labels.
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.EpsTh, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.EpsTh_r2, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.EpsTh_T1, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.EpsTh_T2, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.EpsTh_T3, DimensionalFigureEnum.Pure));
                                                                  
                        // fc is the last grouped quantity; the seven ungrouped columns follow its
                        // variants.
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.fc, DimensionalFigureEnum.ForcePerSurface));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.fc_r2, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.fc_T1, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.fc_T2, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.fc_T3, DimensionalFigureEnum.Pure));

                        // Sc, Rc, Mc, Bc, Bs, PhiS and GammaS are all converted as Pure and close
                        // the row at the 40th column.
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Sc, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Rc, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Mc, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Bc, DimensionalFigureEnum.Pure));

                        excel.Add(usOn.ConvertFromBase(concreteMaterial.Bs, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.PhiS, DimensionalFigureEnum.Pure));
                        excel.Add(usOn.ConvertFromBase(concreteMaterial.GammaS, DimensionalFigureEnum.Pure));

                    }

            }
            // Returns either the complete row or an empty list; a partial row is never returned.
            return excel;
        }
    }
}
