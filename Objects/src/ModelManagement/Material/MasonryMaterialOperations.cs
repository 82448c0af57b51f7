/*
 * Holds two kinds of masonry helpers: four closed-form conversions from a fracture energy to a
 * softening slope or a ductility ratio, and the spreadsheet export of masonry materials. The
 * export consists of a 25-column header row, a matching unit row and one value row per material.
 * Properties are written in fixed groups (base data, rocking, shear, sliding). When a group is
 * switched off it writes placeholders of the same count, so every row stays 25 cells long and
 * aligned with the headers. Moduli and strengths are converted from base units through two unit
 * sets before export.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows;

using UtilityLibrary;
using ResourcesManager;
using ExcelLibrary.Excel;
using Objects.Material;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using Objects.Template;
using ModelLibrary;
using Objects;

namespace ModelManagement.Material {
    public static class MasonryMaterialOperations {
        #region Static Methods

        /// <summary>
        /// Divides Gt by h, then returns -0.5·fyt²·E/(Gt·E - fyt²), which is negative whenever Gt·E
        /// exceeds fyt². Written with the ductility μ from GetDuctilityTractionFromEnergyFracture,
        /// it equals -E/(μ - 1). Example: E = 1000, fyt = 1, Gt = 2, h = 1 gives -500/1999 ≈ -0.25.
        /// Float division never throws: h = 0, or Gt·E equal to fyt², yields an infinite or NaN
        /// result instead.
        /// </summary>
        public static float GetEttFromEnergyFracture(float E, float fyt, float Gt, float h) {
            Gt /= h;
            return -0.5f * (fyt * fyt * E) / (Gt * E - fyt * fyt);
        }

        /// <summary>
        /// Same formula as the traction slope, applied to the compressive strength fyc and the
        /// compressive energy Gc after dividing it by h.
        /// </summary>
        public static float GetEtcFromEnergyFracture(float E, float fyc, float Gc, float h) {
            Gc /= h;
            return -0.5f * (fyc * fyc * E) / (Gc * E - fyc * fyc);
        }

        /// <summary>
        /// After dividing Gt by h, returns 2·Gt·E/fyt² - 1. Example: E = 1000, fyt = 1, Gt = 2, h =
        /// 1 gives 2·2000 - 1 = 3999. When Gt·E equals fyt² the result is 1, the same point where
        /// the slope methods divide by zero.
        /// </summary>
        public static float GetDuctilityTractionFromEnergyFracture(float E, float fyt, float Gt, float h) {
            Gt /= h;
            return 2 * ((Gt * E) / (fyt * fyt)) - 1;
        }

        /// <summary>
        /// Compression counterpart of the traction ductility, with fyc and Gc in place of fyt and
        /// Gt.
        /// </summary>
        public static float GetDuctilityCompressionFromEnergyFracture(float E, float fyc, float Gc, float h) {
            Gc /= h;
            return 2 * ((Gc * E) / (fyc * fyc)) - 1;
        }

        /// <summary>
        /// Lettura dell'intestazione per la lista
        /// </summary>
        /// <returns>Lista di intestazioni per i materiali muratura</returns>
        public static List<ExcelHeader> GetExcelHeadersInput() {
            return new List<ExcelHeader>(){ new ExcelHeader("Id", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Description", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("W", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("E", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("G", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("NlinRocking", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Fm", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Ftm", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("LimitRotation",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("DuctTrazRocking", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("DuctComprRocking",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("UnloadTractionRocking",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("BetaUnloadTractionRocking", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("UnloadCompressionRocking",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("BetaUnloadCompressionRocking",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("NlinShear", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Tau0", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("YieldCriterion", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("DuctilityShear", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("FrictionRatioShear", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("UnloadShear", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("BetaUnloadShear", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("SlidingActivated", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Cohesion",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("FrictionRatioSliding",ExcelHeaderTypeEnum.String) };
        }

        /// <summary>
        /// Lettura delle unità di misura delle intestazioni
        /// </summary>
        /// <returns>Lista delle unità di misura delle intestazioni</returns>
        public static List<object> GetExcelHeadersDimensionInput() {
            // Twenty-five entries, one per header; only W, E, G, Fm, Ftm, Tau0 and Cohesion carry
            // a unit label, and all other positions are empty strings.
            return new List<object>(){"" ,
                    "",
                    "kNm" + UnitSet.GetApex(-3),
                    "Nmm" + UnitSet.GetApex(-2),
                    "Nmm" + UnitSet.GetApex(-2),
                    "",
                    "Ncm" + UnitSet.GetApex(-2),
                    "Ncm" + UnitSet.GetApex(-2),
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    "Ncm" + UnitSet.GetApex(-2),
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    "Ncm" + UnitSet.GetApex(-2),
                    ""};
        }

        /// <summary>
        /// Lista delle perole associate ad una lista di oggetti
        /// </summary>
        /// <param name="t">Oggetto del quale restituire</param>
        /// <returns>Lista di parole associate alle proprietapi dell'oggetto in input</returns>
        public static List<object> GetExcelInputValues(Collections collections, TemplateBase t) {
            // unitSetForceLenght is built from the same enum as unitSetBase. E and G go through
            // the N_mm set, while weight, Fm, Ftm, Tau0 and cohesion go through the kN_cm set.
            UnitSet unitSetBase = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_cm_s_deg);
            UnitSet unitSetStress = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_mm_s_deg);
            UnitSet unitSetForceLenght = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_cm_s_deg);

            List<object> CompleteList = new List<object>();

            // A template of another purpose, or one that is not a MasonryMaterial instance,
            // returns an empty list; a null t throws a NullReferenceException at this line.
            if (t.PurposeType == PurposeTypeEnum.MasonryMaterial) {
                //Se è una muratura
                Objects.Material.MasonryMaterial m = t as MasonryMaterial;
                if (m != null) {
                    CompleteList.Add(m.Name);
                    CompleteList.Add(m.Description);
                    CompleteList.Add(unitSetBase.ConvertFromBase(m.w, DimensionalFigureEnum.ForcePerVolume));
                    CompleteList.Add(unitSetStress.ConvertFromBase(m.Ehor, DimensionalFigureEnum.Tension));
                    CompleteList.Add(unitSetStress.ConvertFromBase(m.Gd, DimensionalFigureEnum.Tension));
                    CompleteList.Add(m.nnlinpf.ToString());
                    // With non-linear rocking on, nine rocking cells follow. With it off, nine
                    // placeholders (0 or "-") take their place so the shear group still starts at
                    // column sixteen.
                    if (m.nnlinpf) {
                        CompleteList.Add(unitSetForceLenght.ConvertFromBase(m.FmHor,DimensionalFigureEnum.Tension));
                        CompleteList.Add(unitSetForceLenght.ConvertFromBase(m.FtmHor, DimensionalFigureEnum.Tension));
                        CompleteList.Add(m.RotationLimitRockingHor);
                        // A ductility flagged as unlimited is written as the text "Infinity"
                        // instead of its stored number; the same rule applies to compression and
                        // to shear ductility.
                        if (m.IsDuctTraz) {
                            CompleteList.Add("Infinity");
                        } else {
                            CompleteList.Add(m.DuctTrazRockingHor.ToString());
                        }
                        if (m.IsDuctCompr) {
                            CompleteList.Add("Infinity");
                        } else {
                            CompleteList.Add(m.DuctComprRockingHor.ToString());
                        }
                        CompleteList.Add(m.UnloadTractionRockingHor.ToString());
                        CompleteList.Add(m.BetaUnloadTractionRockingHor);
                        CompleteList.Add(m.UnloadCompressionRockingHor.ToString());
                        CompleteList.Add(m.BetaUnloadCompressionRockingHor);
                    } else {
                        CompleteList.Add(0);
                        CompleteList.Add(0);
                        CompleteList.Add(0);
                        CompleteList.Add("-");
                        CompleteList.Add("-");
                        CompleteList.Add("-");
                        CompleteList.Add(0);
                        CompleteList.Add("-");
                        CompleteList.Add(0);
                    }
                    CompleteList.Add(m.ShearYieldingDomain.ToString());
                    // Any non-linear shear domain writes six shear cells, while the Linear domain
                    // writes six placeholders. Within the non-linear branch, only the Coulomb
                    // domain exports FrictionRatioShear; other domains put 0 in that column.
                    if (m.ShearYieldingDomain != ShearYieldingDomainEnum.Linear) {
                        CompleteList.Add(unitSetForceLenght.ConvertFromBase(m.fvk0d, DimensionalFigureEnum.Tension));
                        CompleteList.Add(m.CriterioSnervamento);
                        if (m.IsDuctilityShear()) {
                            CompleteList.Add("Infinity");
                        } else {
                            CompleteList.Add(m.DuctilityShear.ToString());
                        }

                        if (m.ShearYieldingDomain == ShearYieldingDomainEnum.Coulomb) {
                            CompleteList.Add(m.FrictionRatioShear);
                        } else {
                            CompleteList.Add(0);
                        }

                        CompleteList.Add(m.UnloadShear.ToString());
                        CompleteList.Add(m.BetaUnloadShear);

                    } else {
                        CompleteList.Add(0);
                        CompleteList.Add(0);
                        CompleteList.Add("-");
                        CompleteList.Add(0);
                        CompleteList.Add("-");
                        CompleteList.Add(0);
                    }
                    CompleteList.Add(m.scorrhor.ToString());
                    // The sliding flag is always written. Cohesion and friction follow only when
                    // sliding is on, otherwise two zeros, which brings the row to 25 cells.
                    if (m.scorrhor) {
                        CompleteList.Add(unitSetForceLenght.ConvertFromBase(m.CohesionSlidingHor, DimensionalFigureEnum.Tension));
                        CompleteList.Add(m.FrictionRatioSlidingHor);
                    } else {
                        CompleteList.Add(0);
                        CompleteList.Add(0);
                    }
                }
            }
            return CompleteList;
        }

        #endregion
    }
}
