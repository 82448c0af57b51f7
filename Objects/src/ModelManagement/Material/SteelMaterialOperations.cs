/*
 * Exports steel materials to a spreadsheet as eight headers, eight matching unit labels and one
 * eight-cell value row per material, all in the same column order. Weight is converted from base
 * units through the kN_cm_s_deg set as a force per volume. The modulus and the tensile and
 * compressive design strengths go through the N_mm_s_deg set as stresses. The two ductility values
 * are copied unchanged.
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
    public static class SteelMaterialOperations {
        #region Static Methods


        /// <summary>
        /// Lettura dell'intestazione per la lista
        /// </summary>
        /// <returns>Lista di intestazioni per i materiali acciaio</returns>
        public static List<ExcelHeader> GetExcelHeadersInput() {
            return new List<ExcelHeader>(){new ExcelHeader("Name", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Description", ExcelHeaderTypeEnum.String),
                new ExcelHeader("W", ExcelHeaderTypeEnum.String),
                new ExcelHeader("E", ExcelHeaderTypeEnum.String),
                new ExcelHeader("fyd_t", ExcelHeaderTypeEnum.String),
                new ExcelHeader("epsilonu_t",ExcelHeaderTypeEnum.String),
                new ExcelHeader("fyd_c",ExcelHeaderTypeEnum.String),
                new ExcelHeader("epsilonu_c",ExcelHeaderTypeEnum.String)};
        }

        /// <summary>
        /// Lettura delle unità di misura delle intestazioni
        /// </summary>
        /// <returns>Lista delle unità di misura delle intestazioni</returns>
        public static List<object> GetExcelHeadersDimensionInput() {
            // Entries line up with the headers: weight, E and the two strengths get a unit label,
            // while name, description and the two epsilonu columns stay empty.
            return new List<object>(){ "" ,"",
                "kNm" + UnitSet.GetApex(-3),
                "Nmm" + UnitSet.GetApex(-2),
                "Nmm" + UnitSet.GetApex(-2),
                "",
                "Nmm" + UnitSet.GetApex(-2),
                ""};
        }


        /// <summary>
        /// Lista delle perole associate ad una lista di oggetti
        /// </summary>
        /// <param name="t">Oggetto del quale restituire</param>
        /// <returns>Lista di parole associate alle proprietapi dell'oggetto in input</returns>
        public static List<object> GetExcelInputValues(Collections collections, TemplateBase t) {
            UnitSet unitSetStress = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_mm_s_deg);
            UnitSet unitSetBase = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_cm_s_deg);

            List<object> CompleteList = new List<object>();
            // Templates of another purpose, or ones that are not SteelMaterial instances, produce
            // an empty list; t itself must not be null or this line throws.
            if (t.PurposeType == PurposeTypeEnum.SteelMaterial) {
                //Se è un acciaio
                Objects.Material.SteelMaterial m = t as SteelMaterial;
                if (m != null) {
                    CompleteList.Add(m.Name);
                    CompleteList.Add(m.Description);
                    CompleteList.Add(unitSetBase.ConvertFromBase(m.Gamma, DimensionalFigureEnum.ForcePerVolume));
                    CompleteList.Add(unitSetStress.ConvertFromBase(m.E, DimensionalFigureEnum.Tension));
                    CompleteList.Add(unitSetStress.ConvertFromBase(m.fydTraz, DimensionalFigureEnum.Tension));
                    // DuctTraz fills the epsilonu_t column as stored, with no unit conversion;
                    // DuctCompr does the same for epsilonu_c two cells later.
                    CompleteList.Add(m.DuctTraz);
                    CompleteList.Add(unitSetStress.ConvertFromBase(m.fydCompr, DimensionalFigureEnum.Tension));
                    CompleteList.Add(m.DuctCompr);
                }
            }
            return CompleteList;
        }

        #endregion
    }
}
