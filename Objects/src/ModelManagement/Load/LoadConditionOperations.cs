/*
 * Turns load conditions into spreadsheet rows: a fixed list of fifteen column headers and, for
 * each condition, a fifteen-cell value row in the same order. The row holds the name and
 * description, the six gamma factors, the three directional mass values and four further flags or
 * settings, all copied as stored without unit conversion. A column change must be mirrored in both
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows;

using UtilityLibrary;
using ResourcesManager;
using ExcelLibrary.Excel;
using Objects.Loads;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using Objects.Template;
using ModelLibrary;
using Objects;

namespace ModelManagement.Load {
    public static class LoadConditionOperations {
        #region Static Methods


        /// <summary>
        /// Lettura dell'intestazione per la lista
        /// </summary>
        /// <returns>Lista di intestazioni per le condizioni di carico</returns>
        public static List<ExcelHeader> GetExcelHeadersInput() {
            // Header order is the contract with GetExcelInputValues: cell k of each value row
            // lands under header k.
            return new List<ExcelHeader>(){ new ExcelHeader("Name", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Description", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("GammaFav_EQU", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("GammaFav_GEO", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("GammaFav_STR", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("GammaUnfav_EQU", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("GammaUnfav_GEO", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("GammaUnfav_STR", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Mass_X", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Mass_Y", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Mass_Z", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Main_Load", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Type_Load", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Favourable",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Unfavourable", ExcelHeaderTypeEnum.String) };
        }


        /// <summary>
        /// Lista delle perole associate ad una lista di oggetti
        /// </summary>
        /// <param name="m">Oggetto del quale restituire</param>
        /// <returns>Lista di parole associate alle proprietapi dell'oggetto in input</returns>
        public static List<object> GetExcelInputValues(Collections collections, LoadCondition m) {
            List<object> CompleteList = new List<object>();
            // A null condition gives an empty list, not fifteen blank cells, so callers receive a
            // shorter row for it.
            if (m != null) {
                CompleteList.Add(m.Name);
                CompleteList.Add(m.Description);
                CompleteList.Add(m.GammaFavEQU);
                CompleteList.Add(m.GammaFavGEO);
                CompleteList.Add(m.GammaFavSTR);
                CompleteList.Add(m.GammaUnfavEQU);
                CompleteList.Add(m.GammaUnfavGEO);
                CompleteList.Add(m.GammaUnfavSTR);
                CompleteList.Add(m.MassInDirX);
                CompleteList.Add(m.MassInDirY);
                CompleteList.Add(m.MassInDirZ);
                // The last four cells carry isMainLoad, Action, isFavourable and isUnFavourable in
                // their own types; no conversion to text happens here.
                CompleteList.Add(m.isMainLoad);
                CompleteList.Add(m.Action);
                CompleteList.Add(m.isFavourable);
                CompleteList.Add(m.isUnFavourable);
            }
            return CompleteList;
        }
        #endregion
    }
}
